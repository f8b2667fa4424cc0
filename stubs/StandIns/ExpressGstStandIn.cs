// Stand-in for Express GST, the GST return preparation service (the host's expressgst_url, paths under
// /expressgst/api/v1 so that they stay apart from ExpressTDS's on the same address): a sign-up OTP sent to the
// mobile, its verification and the sign-up, a login that gives a bearer token (these as ExpressTDS's: ExpressSignUp.cs),
// a GST portal captcha, the account's company made from the taxpayer's portal login and the captcha read, a search of a
// PAN's registrations, and the sales books (GSTR-1) and purchase books (GSTR-2) of a month imported from an Excel
// workbook (a multipart form). Replies are {"status":1,"data":...} or {"status":0,"errors":[...]}, both with HTTP 200.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class ExpressGstStandIn
    {
        public sealed class Account : ExpressAccount
        {
            /// <summary>Companies made on the account: company_id -> the GST portal user name.</summary>
            public readonly Dictionary<string, string> Companies = new Dictionary<string, string>();
            /// <summary>Books imported: kind (sale or gst2a), company, year, month and each sheet's rows (header first).</summary>
            public readonly List<JObject> Imports = new List<JObject>();
        }

        private readonly ExpressSignUp<Account> signUp = new ExpressSignUp<Account>("Express GST", new Dictionary<string, string[]>
        {
            ["/auth/send-otp-signup"] = new[] { "email" }, ["/auth/signup"] = new[] { "organization_name" },
        }, Ok, (status, error) => Error(error));
        public Dictionary<string, Account> Accounts { get { return signUp.Accounts; } }
        /// <summary>The OTP last sent to each mobile (what its holder would read).</summary>
        public Dictionary<string, string> SentOtp { get { return signUp.SentOtp; } }
        /// <summary>The text of each captcha shown (what a person would read).</summary>
        public readonly Dictionary<string, string> Captchas = new Dictionary<string, string>();
        public Action<string> Notify { set { signUp.Notify = value; } }
        private readonly Random random = new Random();

        private static Reply Ok(object data)
        {
            return new Reply { Body = JsonConvert.SerializeObject(new { status = 1, data }) };
        }

        /// <summary>A refusal: status 0 with the reasons, as the client reads it.</summary>
        private static Reply Error(string error)
        {
            return new Reply { Body = JsonConvert.SerializeObject(new { status = 0, errors = new[] { error } }) };
        }

        public void AddAccount(string mobile, string password)
        {
            Accounts[mobile] = new Account { Mobile = mobile, Password = password };
        }

        public Reply Handle(Received r)
        {
            string path = r.Path.Substring("/expressgst/api/v1".Length);
            Dictionary<string, string> form = Form(r);
            JObject body = form != null || string.IsNullOrWhiteSpace(r.Body) ? new JObject() : JObject.Parse(r.Body);
            Func<string, string> s = name => form != null ? (form.ContainsKey(name) ? form[name] : "") : (string)body[name] ?? "";
            Account user;
            Reply auth = signUp.Handle(path, s, r, out user);
            if (auth != null)
                return auth;
            if (path == "/gstportal/captcha")
            {
                string id = ExpressSignUp<Account>.NewId(), text = new string(Enumerable.Range(0, 6).Select(i => "ABCDEFGHJKMNPQRSTUVWXYZ23456789"[random.Next(31)]).ToArray());
                Captchas[id] = text;
                string svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"120\" height=\"40\"><text x=\"10\" y=\"28\" font-size=\"22\">" + text + "</text></svg>";
                return Ok(new { gpc_id = id, captcha_image = "data:image/svg+xml;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(svg)) });
            }
            if (path.TrimEnd('/') == "/company")
            {
                string shown;
                if (!Captchas.TryGetValue(s("gpc_id"), out shown) || !string.Equals(shown, s("captcha_text"), StringComparison.OrdinalIgnoreCase))
                    return Error("Invalid captcha");
                Captchas.Remove(s("gpc_id"));
                if (s("gstportal_username") == "" || s("gstportal_password") == "")
                    return Error("gstportal_username and gstportal_password are required");
                string company = user.Companies.FirstOrDefault(c => c.Value == s("gstportal_username")).Key ?? ExpressSignUp<Account>.NewId();
                user.Companies[company] = s("gstportal_username");
                return Ok(new { company_id = company });
            }
            if (path == "/gstportal/search/pan")
            {
                string pan = s("pan").ToUpperInvariant(), gstin = s("company_gst_number").ToUpperInvariant();
                if (!Regex.IsMatch(pan, "^[A-Z]{5}[0-9]{4}[A-Z]$"))
                    return Error("Invalid PAN");
                if (gstin != "" && (!Regex.IsMatch(gstin, "^[0-9]{2}[A-Z0-9]{13}$") || gstin.Substring(2, 10) != pan))
                    return Error("company_gst_number is not a registration of the PAN");
                return Ok(gstin == "" ? new JArray() : new JArray(new JObject { ["gstin"] = gstin, ["pan"] = pan, ["state_code"] = gstin.Substring(0, 2), ["status"] = "Active" }));
            }
            if (path == "/books/sale/import-books" || path == "/gst2a/import-books")
            {
                int year, month;
                if (form == null || !user.Companies.ContainsKey(s("company_id")))
                    return Error("No such company");
                if (!int.TryParse(s("year"), out year) || !int.TryParse(s("month"), out month) || month < 1 || month > 12)
                    return Error("year and month are required");
                JObject sheets;
                try { sheets = Workbook(files[r]); }
                catch (Exception ex) { return Error("file is not an Excel workbook: " + ex.Message); }
                user.Imports.Add(new JObject { ["kind"] = path.Split('/')[1], ["company_id"] = s("company_id"), ["year"] = year, ["month"] = month, ["sheets"] = sheets });
                return Ok(new { company_id = s("company_id"), year, month, rows = new JObject(sheets.Properties().Select(p => new JProperty(p.Name, ((JArray)p.Value).Count - 1))) });
            }
            return new Reply { Status = 404, Body = "No such path " + r.Path };
        }

        private readonly Dictionary<Received, byte[]> files = new Dictionary<Received, byte[]>();

        /// <summary>The fields of a multipart form (its file kept in files); null for another body.</summary>
        private Dictionary<string, string> Form(Received r)
        {
            Match boundary = Regex.Match(r.Headers == null ? "" : r.Headers["Content-Type"] ?? "", "multipart/form-data.*boundary=\"?([^\";]+)\"?");
            if (!boundary.Success || r.Bytes == null)
                return null;
            Dictionary<string, string> form = new Dictionary<string, string>();
            Encoding latin = Encoding.GetEncoding("ISO-8859-1");
            string text = latin.GetString(r.Bytes);
            foreach (string part in text.Split(new[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None))
            {
                int head = part.IndexOf("\r\n\r\n");
                Match name = Regex.Match(part, "name=\"([^\"]+)\"");
                if (head < 0 || !name.Success)
                    continue;
                string value = part.Substring(head + 4);
                value = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
                if (part.Substring(0, head).Contains("filename="))
                    files[r] = latin.GetBytes(value);
                else
                    form[name.Groups[1].Value] = Encoding.UTF8.GetString(latin.GetBytes(value));
            }
            return form;
        }

        /// <summary>Each sheet of an .xlsx workbook by name, as rows of cell texts (header first).</summary>
        private static JObject Workbook(byte[] file)
        {
            Dictionary<string, XElement> parts = Unzip(file);
            List<string> shared = !parts.ContainsKey("xl/sharedStrings.xml") ? new List<string>()
                : parts["xl/sharedStrings.xml"].Descendants("si").Select(si => string.Concat(si.Descendants("t").Select(t => t.Value))).ToList();
            Dictionary<string, string> rels = parts["xl/_rels/workbook.xml.rels"].Descendants("Relationship").ToDictionary(e => (string)e.Attribute("Id"), e => (string)e.Attribute("Target"));
            JObject sheets = new JObject();
            foreach (XElement sheet in parts["xl/workbook.xml"].Descendants("sheet"))
            {
                string target = rels[(string)sheet.Attribute("id")];
                sheets[(string)sheet.Attribute("name")] = new JArray(parts[target.StartsWith("/") ? target.TrimStart('/') : "xl/" + target].Descendants("row")
                    .Select(row => new JArray(row.Elements("c").Select(c => (string)c.Attribute("t") == "s" ? shared[int.Parse(c.Element("v").Value)]
                        : c.Element("v") != null ? c.Element("v").Value : string.Concat(c.Descendants("t").Select(t => t.Value))))));
            }
            return sheets;
        }

        /// <summary>The XML parts of a zip file by name (read from its central directory), their namespaces dropped.</summary>
        private static Dictionary<string, XElement> Unzip(byte[] z)
        {
            Dictionary<string, XElement> parts = new Dictionary<string, XElement>();
            int end = z.Length - 22;
            while (end > 0 && BitConverter.ToInt32(z, end) != 0x06054b50)
                end--;
            int count = BitConverter.ToUInt16(z, end + 10), at = BitConverter.ToInt32(z, end + 16);
            for (int i = 0; i < count; i++)
            {
                int method = BitConverter.ToUInt16(z, at + 10), size = BitConverter.ToInt32(z, at + 20), name_length = BitConverter.ToUInt16(z, at + 28);
                int local = BitConverter.ToInt32(z, at + 42), data = local + 30 + BitConverter.ToUInt16(z, local + 26) + BitConverter.ToUInt16(z, local + 28);
                string name = Encoding.UTF8.GetString(z, at + 46, name_length);
                Stream content = new MemoryStream(z, data, size);
                if (method == 8)
                    content = new DeflateStream(content, CompressionMode.Decompress);
                if (name.EndsWith(".xml") || name.EndsWith(".rels"))
                {
                    XElement root = XElement.Load(content);
                    foreach (XElement e in root.DescendantsAndSelf())
                    {
                        e.Name = e.Name.LocalName;
                        e.ReplaceAttributes(e.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => new XAttribute(a.Name.LocalName, a.Value)).ToList());
                    }
                    parts[name] = root;
                }
                at += 46 + name_length + BitConverter.ToUInt16(z, at + 30) + BitConverter.ToUInt16(z, at + 32);
            }
            return parts;
        }
    }
}
