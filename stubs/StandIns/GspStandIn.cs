// Stand-in for the GST Suvidha Provider (TaxPro) and the portals behind it, as the Integration
// client GSPIntegrationService calls them: return sessions (OTP, token), saving a return and the
// portal's processing of it, the summary and filing, GSTR-2A/2B (from the suppliers' GSTR-1s kept), and e-way bills. Every answer is worked out
// from the request: GSTINs are checked by their check digit, each item's tax against its rate,
// e-way bill validity from the distance (a day per 200 km begun). Also the e-invoice registration
// portal (IRP): sessions, IRNs (the SHA-256 of seller GSTIN, financial year, document type and
// number), signed invoice and QR code, an e-way bill made with the IRN, lookup and cancelling.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class GspStandIn
    {
        const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>The OTP sent for each GSTIN|user, as the taxpayer would read it on the phone.</summary>
        public readonly Dictionary<string, string> Otps = new Dictionary<string, string>();
        /// <summary>E-way bill logins: GSTIN to user|password.</summary>
        public readonly Dictionary<string, string> EWayUsers = new Dictionary<string, string>();
        /// <summary>A GSTIN's first e-way login enrols its user and password (as registering on the portal would).</summary>
        public bool EnrolOnFirstLogin;
        /// <summary>Told what the taxpayer would read on the phone (the OTP sent).</summary>
        public Action<string> Notify;
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        readonly Dictionary<string, JObject> saves = new Dictionary<string, JObject>();
        readonly Dictionary<string, JArray> reports = new Dictionary<string, JArray>();
        readonly Dictionary<string, string> latest = new Dictionary<string, string>();
        readonly Dictionary<string, DateTime> ewayBills = new Dictionary<string, DateTime>();
        /// <summary>E-invoice logins: GSTIN to user|password.</summary>
        public readonly Dictionary<string, string> EInvoiceUsers = new Dictionary<string, string>();
        /// <summary>IRNs registered: IRN to the answer given (and the document it was made for).</summary>
        public readonly Dictionary<string, JObject> Irns = new Dictionary<string, JObject>();
        /// <summary>
        /// Signatures here are HMAC-SHA256 (HS256) under a key made fresh for each instance, so no
        /// one outside can check them; the IRP signs the signed invoice and QR code with RS256
        /// under its private key, which a client verifies with the IRP's public key.
        /// </summary>
        readonly byte[] signingKey = Guid.NewGuid().ToByteArray();
        long nextAck = 112010000000001;
        readonly Random random = new Random();
        long nextEwb = 331000000001;
        int nextRef;

        /// <summary>The check character a GSTIN's first 14 characters call for.</summary>
        public static char CheckChar(string first14)
        {
            int sum = 0;
            for (int i = 0; i < 14; i++)
            {
                int product = Digits.IndexOf(first14[i]) * (i % 2 == 0 ? 1 : 2);
                sum += product / 36 + product % 36;
            }
            return Digits[(36 - sum % 36) % 36];
        }

        public static bool ValidGstin(string gstin)
        {
            // A GSTIN passes here by its character set and check character alone; the GST portals
            // and the IRP also look a GSTIN up among registered taxpayers and refuse one that is
            // not registered, however right its check digit.
            return gstin != null && gstin.Length == 15 && gstin.Take(14).All(c => Digits.IndexOf(c) >= 0) && CheckChar(gstin) == gstin[14];
        }

        internal static Dictionary<string, string> Query(string query)
        {
            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string pair in (query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return q;
        }

        static string Get(Dictionary<string, string> q, string key)
        {
            string value;
            return q.TryGetValue(key, out value) ? value : null;
        }

        static Reply Json(object o, int status = 200)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(o) };
        }

        static Reply Refuse(string code, string message)
        {
            return Json(new { status_cd = "0", error = new { error_cd = code, message } });
        }

        public Reply Handle(Received r)
        {
            Dictionary<string, string> q = Query(r.Query);
            string action = Get(q, "action"), gstin = Get(q, "gstin");
            if (r.Path == "/taxpayerapi/v1.0/authenticate")
                return Authenticate(action, gstin, Get(q, "username"), Get(q, "otp"));
            if (r.Path.StartsWith("/taxpayerapi/"))
            {
                string user;
                if (!sessions.TryGetValue(r.Headers["auth-token"] ?? "", out user) || user != gstin + "|" + r.Headers["username"])
                    return Refuse("AUTH4033", "Invalid session");
                string rtn = r.Path.Substring(r.Path.LastIndexOf('/') + 1);
                string key = gstin + "|" + rtn + "|" + Get(q, "ret_period");
                switch (action)
                {
                    case "RETSAVE": return Save(key, gstin, Get(q, "ret_period"), r.Body);
                    case "RETSTATUS":
                        JArray report;
                        if (!reports.TryGetValue(Get(q, "ref_id") ?? "", out report))
                            return Refuse("RET11416", "No such reference id");
                        // The status is settled when the return is saved, so a status lookup right
                        // after a save already answers P, PE or ER; the portal answers IP (in
                        // progress) while it is still processing a save, and this stub never gives
                        // it.
                        string status = report.Count == 0 ? "P" : (saves.ContainsKey(Get(q, "ref_id")) ? "PE" : "ER");
                        return Json(new { status_cd = "1", data = new { status_cd = status, error_report = report.Count == 0 ? null : report } });
                    case "RETSUM": return Summary(key);
                    case "B2B": case "CDN": case "GET2B": return Inward(rtn, action, gstin, Get(q, "ret_period"));
                    case "RETSUBMIT": return latest.ContainsKey(key) ? Json(new { status_cd = "1", data = new { reference_id = "SUB" + (++nextRef) } }) : Refuse("RET191106", "Nothing saved");
                    case "RETFILE":
                        if (!latest.ContainsKey(key))
                            return Refuse("RET191106", "Nothing saved");
                        // The EVC checked here is the OTP of the login session; on the portal an
                        // EVC for filing is a separate OTP, asked for and sent for that filing.
                        if (Get(q, "otp") != Otps[gstin + "|" + r.Headers["username"]] || Get(q, "pan") != gstin.Substring(2, 10))
                            return Refuse("RET11402", "EVC OTP or PAN does not match");
                        return Json(new { status_cd = "1", data = new { ack_num = "AA" + gstin.Substring(0, 2) + Get(q, "ret_period") + (++nextRef).ToString("D6") } });
                }
                return Refuse("RET404", "Unknown action " + action);
            }
            if (r.Path == "/ewaybillapi/v1.03/authenticate")
            {
                string login;
                if (EnrolOnFirstLogin && ValidGstin(gstin) && !EWayUsers.ContainsKey(gstin))
                    EWayUsers[gstin] = Get(q, "username") + "|" + Get(q, "ewbpwd");
                if (!EWayUsers.TryGetValue(gstin ?? "", out login) || login != Get(q, "username") + "|" + Get(q, "ewbpwd"))
                    return Json(new { status = "0", error = new { errorCodes = "108", message = "Invalid login credentials" } });
                string token = Guid.NewGuid().ToString("N");
                sessions[token] = "EWB|" + gstin;
                return Json(new { status = "1", authtoken = token });
            }
            if (r.Path == "/ewaybillapi/v1.03/ewayapi")
            {
                string who;
                if (!sessions.TryGetValue(r.Headers["authtoken"] ?? "", out who) || who != "EWB|" + gstin)
                    return Json(new { status = "0", error = new { errorCodes = "238", message = "Invalid auth token" } });
                JObject bill = JObject.Parse(r.Body);
                return action == "GENEWAYBILL" ? GenerateEWayBill(gstin, bill) : CancelEWayBill(bill);
            }
            if (r.Path.StartsWith("/eivital/") || r.Path.StartsWith("/eicore/"))
                return EInvoice(r, q);
            return Json(new { status_cd = "0", error = new { message = "No such API " + r.Path } }, 404);
        }

        static Reply EInvoiceError(string code, string message)
        {
            return Json(new { Status = "0", ErrorDetails = new[] { new { ErrorCode = code, ErrorMessage = message } } });
        }

        Reply EInvoice(Received r, Dictionary<string, string> q)
        {
            string gstin = Get(q, "Gstin");
            if (r.Path == "/eivital/v1.04/gstin/allowed")
                return Json(new { Status = "1", Data = new { Allowed = ValidGstin(gstin) } });
            if (r.Path == "/eivital/v1.04/auth")
            {
                string user = Get(q, "user_name") + "|" + Get(q, "eInvPwd"), known;
                if (!ValidGstin(gstin))
                    return EInvoiceError("3028", "GSTIN is invalid");
                if (EnrolOnFirstLogin && !EInvoiceUsers.ContainsKey(gstin))
                    EInvoiceUsers[gstin] = user;
                if (!EInvoiceUsers.TryGetValue(gstin, out known) || known != user)
                    return EInvoiceError("3002", "Invalid login credentials");
                string token = Guid.NewGuid().ToString("N");
                sessions[token] = "EINV|" + gstin;
                return Json(new { Status = "1", Data = new { AuthToken = token, TokenExpiry = DateTime.Now.AddHours(6).ToString("yyyy-MM-dd HH:mm:ss") } });
            }
            string who;
            if (!sessions.TryGetValue(Get(q, "AuthToken") ?? "", out who) || who != "EINV|" + gstin)
                return EInvoiceError("1005", "Invalid Token");
            if (r.Path == "/eicore/v1.03/Invoice")
                return RegisterInvoice(gstin, JObject.Parse(r.Body));
            if (r.Path == "/eicore/v1.03/Invoice/irnbydocdetails")
            {
                JObject found = Irns.Values.FirstOrDefault(i => (string)i["SellerGstin"] == gstin && (string)i["DocTyp"] == Get(q, "doctype") && (string)i["DocNo"] == Get(q, "docnum") && (string)i["DocDt"] == Get(q, "docdate"));
                return found == null ? EInvoiceError("2283", "IRN details cannot be provided as it is generated more than 3 days prior") : Json(new { Status = "1", Data = found });
            }
            if (r.Path == "/eicore/v1.03/Invoice/Cancel")
            {
                // Only Irn is read from the body; the IRP also requires a cancellation reason code
                // and remark (CnlRsn, CnlRem), which this stub neither checks nor needs.
                JObject body = JObject.Parse(r.Body);
                JObject made;
                if (!Irns.TryGetValue((string)body["Irn"] ?? "", out made) || (string)made["SellerGstin"] != gstin)
                    return EInvoiceError("2140", "The IRN does not exist");
                if ((string)made["Status"] == "CNL")
                    return EInvoiceError("9999", "Invoice is cancelled already");
                if (DateTime.Now - DateTime.ParseExact((string)made["AckDt"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) > TimeSpan.FromHours(24))
                    return EInvoiceError("2270", "The allowed cancellation time limit is crossed");
                if (made["EwbNo"] != null && made["EwbNo"].Type != JTokenType.Null && ewayBills.ContainsKey((string)made["EwbNo"]))
                    return EInvoiceError("2271", "E-way bill is generated for this IRN, cancel it first");
                made["Status"] = "CNL";
                return Json(new { Status = "1", Data = new { Irn = body["Irn"], CancelDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") } });
            }
            return EInvoiceError("404", "No such API " + r.Path);
        }

        /// <summary>
        /// Registers an invoice as the IRP does: the seller is the logged in GSTIN, the buyer's GSTIN
        /// passes its check digit, the items' assessable values add up to the total, each item's tax
        /// follows its rate (integrated when the place of supply is another state), and a document
        /// is registered once.
        /// </summary>
        Reply RegisterInvoice(string gstin, JObject inv)
        {
            List<string> errors = new List<string>();
            string seller = (string)inv.SelectToken("SellerDtls.Gstin"), buyer = (string)inv.SelectToken("BuyerDtls.Gstin");
            string typ = (string)inv.SelectToken("DocDtls.Typ"), no = (string)inv.SelectToken("DocDtls.No"), dt = (string)inv.SelectToken("DocDtls.Dt");
            if (seller != gstin)
                errors.Add("2258: Supplier GSTIN is not the logged in GSTIN");
            if (buyer != "URP" && (!ValidGstin(buyer) || buyer == seller))
                errors.Add("3028: Buyer GSTIN is invalid");
            DateTime date;
            if (string.IsNullOrEmpty(no) || !DateTime.TryParseExact(dt ?? "", "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                errors.Add("2174: Document number or date (dd/mm/yyyy) is missing");
            else if (date > DateTime.Today)
                errors.Add("2163: The document date should not be a future date");
            JArray items = inv["ItemList"] as JArray;
            bool inter = (string)inv.SelectToken("BuyerDtls.Pos") != (seller ?? "").Substring(0, Math.Min(2, (seller ?? "").Length));
            if (items == null || items.Count == 0)
                errors.Add("2194: No item");
            else
            {
                foreach (JToken i in items)
                {
                    double ass = (double?)i["AssAmt"] ?? 0, rt = (double?)i["GstRt"] ?? 0;
                    double booked = inter ? (double?)i["IgstAmt"] ?? 0 : ((double?)i["CgstAmt"] ?? 0) + ((double?)i["SgstAmt"] ?? 0);
                    if (Math.Abs(ass * rt / 100 - booked) > 1)
                        errors.Add("2189: Item " + i["SlNo"] + ": tax " + booked + " is not " + rt + "% of " + ass);
                }
                if (Math.Abs(items.Sum(i => (double?)i["AssAmt"] ?? 0) - ((double?)inv.SelectToken("ValDtls.AssVal") ?? 0)) > 1)
                    errors.Add("2182: Total assessable value is not the sum of the items'");
            }
            if (errors.Count > 0)
                return Json(new { Status = "0", ErrorDetails = errors.Select(e => new { ErrorCode = e.Substring(0, e.IndexOf(':')), ErrorMessage = e.Substring(e.IndexOf(':') + 2) }) });

            DateTime d = DateTime.ParseExact(dt, "dd/MM/yyyy", CultureInfo.InvariantCulture);
            string fy = d.Month >= 4 ? d.Year + "-" + (d.Year + 1) % 100 : (d.Year - 1) + "-" + d.Year % 100;
            string irn;
            using (SHA256 sha = SHA256.Create())
                irn = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seller + fy + typ + no.ToUpperInvariant())).Select(b => b.ToString("x2")));
            JObject existing;
            if (Irns.TryGetValue(irn, out existing) && (string)existing["Status"] != "CNL")
                return Json(new { Status = "0", ErrorDetails = new[] { new { ErrorCode = "2150", ErrorMessage = "Duplicate IRN" } },
                    InfoDtls = new[] { new { InfCd = "DUPIRN", Desc = new { AckNo = existing["AckNo"], AckDt = existing["AckDt"], Irn = irn } } } });

            DateTime now = DateTime.Now;
            JObject answer = new JObject
            {
                { "AckNo", nextAck++ }, { "AckDt", now.ToString("yyyy-MM-dd HH:mm:ss") }, { "Irn", irn }, { "Status", "ACT" },
                { "SellerGstin", seller }, { "DocTyp", typ }, { "DocNo", no }, { "DocDt", dt }
            };
            answer["SignedInvoice"] = Sign(new JObject { { "data", inv.ToString(Formatting.None) }, { "iss", "NIC" } });
            answer["SignedQRCode"] = Sign(new JObject
            {
                { "data", new JObject { { "SellerGstin", seller }, { "BuyerGstin", buyer }, { "DocNo", no }, { "DocTyp", typ }, { "DocDt", dt },
                    { "TotInvVal", inv.SelectToken("ValDtls.TotInvVal") }, { "ItemCnt", items.Count }, { "MainHsnCode", items[0]["HsnCd"] }, { "Irn", irn }, { "IrnDt", answer["AckDt"] } }.ToString(Formatting.None) },
                { "iss", "NIC" }
            });
            JToken ewb = inv["EwbDtls"];
            if (ewb != null && ewb.Type == JTokenType.Object && ((int?)ewb["Distance"] ?? 0) > 0)
            {
                int distance = (int)ewb["Distance"];
                string number = (nextEwb++).ToString();
                ewayBills[number] = now;
                answer["EwbNo"] = long.Parse(number);
                answer["EwbDt"] = now.ToString("yyyy-MM-dd HH:mm:ss");
                answer["EwbValidTill"] = now.Date.AddDays((distance + 199) / 200).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
            }
            Irns[irn] = answer;
            return Json(new { Status = "1", Data = answer.ToString(Formatting.None) });
        }

        /// <summary>A signed token of the payload (header.payload.signature, HMAC-SHA256 with the stand-in's own key).</summary>
        string Sign(JObject payload)
        {
            Func<byte[], string> b64 = b => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            string head = b64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + b64(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)));
            using (HMACSHA256 h = new HMACSHA256(signingKey))
                return head + "." + b64(h.ComputeHash(Encoding.UTF8.GetBytes(head)));
        }

        Reply Authenticate(string action, string gstin, string user, string otp)
        {
            if (!ValidGstin(gstin))
                return Refuse("AUTH4001", "Invalid GSTIN");
            string key = gstin + "|" + user;
            if (action == "OTPREQUEST")
            {
                Otps[key] = random.Next(100000, 999999).ToString();
                Notify?.Invoke("OTP for GSTIN " + gstin + ", user " + user + ": " + Otps[key]);
                return Json(new { status_cd = "1" });
            }
            string sent;
            if (!Otps.TryGetValue(key, out sent) || sent != otp)
                return Refuse("AUTH4034", "Invalid OTP");
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = key;
            // The expiry of 360 minutes is only reported and never enforced here; the portal
            // refuses a session token once that expiry has passed.
            return Json(new { status_cd = "1", auth_token = token, expiry = 360 });
        }

        /// <summary>
        /// Takes the return and checks it as the portal does later: every recipient GSTIN by its
        /// check digit, every item's tax against its rate (integrated tax when the place of
        /// supply is another state, or to a SEZ with tax). The findings are the error report of the save.
        /// </summary>
        Reply Save(string key, string gstin, string period, string body)
        {
            JObject ret;
            try { ret = JObject.Parse(body); }
            catch (JsonException) { return Refuse("RET191100", "Invalid JSON"); }
            string id = "REF" + (++nextRef).ToString("D8");
            JArray report = new JArray();
            // GSTR-3B names its period ret_period, the other returns fp.
            if ((string)ret["gstin"] != gstin || (string)(ret["fp"] ?? ret["ret_period"]) != period)
                report.Add(new JObject { { "section", "header" }, { "error_msg", "gstin or fp does not match the request" } });
            foreach (string section in new[] { "b2b", "cdnr" })
            {
                foreach (JToken party in ret[section] as JArray ?? new JArray())
                {
                    string ctin = (string)party["ctin"];
                    foreach (JToken doc in (JArray)(party["inv"] ?? party["nt"]))
                    {
                        string number = (string)(doc["inum"] ?? doc["nt_num"]);
                        if (!ValidGstin(ctin) || ctin == gstin)
                            report.Add(new JObject { { "section", section }, { "ctin", ctin }, { "inum", number }, { "error_msg", "Invalid recipient GSTIN" } });
                        bool inter = (string)doc["pos"] != gstin.Substring(0, 2) || (string)doc["inv_typ"] == "SEWP";
                        foreach (JToken itm in (JArray)doc["itms"])
                        {
                            JToken d = itm["itm_det"];
                            double tax = (double)d["txval"] * (double)d["rt"] / 100;
                            double booked = inter ? (double?)d["iamt"] ?? 0 : ((double?)d["camt"] ?? 0) + ((double?)d["samt"] ?? 0);
                            if (Math.Abs(tax - booked) > 1)
                                report.Add(new JObject { { "section", section }, { "ctin", ctin }, { "inum", number }, { "error_msg", "Tax " + booked + " does not match rate " + d["rt"] + " on " + d["txval"] } });
                        }
                    }
                }
            }
            reports[id] = report;
            // A file with errors in every record is refused; otherwise it is kept.
            if (report.Count == 0 || report.Count < CountDocuments(ret))
            {
                saves[id] = ret;
                latest[key] = id;
            }
            return Json(new { status_cd = "1", data = new { reference_id = id } });
        }

        /// <summary>
        /// GSTR-2A (B2B or CDN part) and GSTR-2B of a GSTIN: the invoices and notes its suppliers'
        /// GSTR-1s of the period (as kept) name it as recipient of.
        /// </summary>
        Reply Inward(string rtn, string action, string gstin, string period)
        {
            JArray b2b = new JArray(), cdn = new JArray();
            foreach (var kept in latest.Where(k => k.Key.EndsWith("|gstr1|" + period) && !k.Key.StartsWith(gstin + "|")))
            {
                JObject ret = saves[kept.Value];
                foreach (string section in new[] { "b2b", "cdnr" })
                    foreach (JToken party in (ret[section] as JArray ?? new JArray()).Where(p => (string)p["ctin"] == gstin))
                    {
                        string docs = section == "b2b" ? "inv" : "nt";
                        JArray list = new JArray(party[docs].Select(d => rtn == "gstr2b" ? (JToken)Statement(d, section) : d));
                        (section == "b2b" ? b2b : cdn).Add(new JObject { { "ctin", ret["gstin"] }, { docs, list } });
                    }
            }
            if (rtn == "gstr2b")
                return Json(new { status_cd = "1", data = new { gstin, rtnprd = period, docdata = new { b2b, cdnr = cdn } } });
            return Json(new { status_cd = "1", data = action == "B2B" ? new JObject { { "b2b", b2b } } : new JObject { { "cdn", cdn } } });
        }

        /// <summary>A document as GSTR-2B shows it: its figures summed by rate, credit available.</summary>
        static JObject Statement(JToken d, string section)
        {
            JObject doc = new JObject { { "dt", d["idt"] ?? d["nt_dt"] }, { "val", d["val"] }, { "pos", d["pos"] }, { "rev", d["rchrg"] }, { "typ", d["inv_typ"] ?? d["ntty"] }, { "itcavl", "Y" } };
            doc[section == "b2b" ? "inum" : "ntnum"] = d["inum"] ?? d["nt_num"];
            doc["items"] = new JArray(d["itms"].Select(i => i["itm_det"]).GroupBy(t => (double)t["rt"]).Select(g => new JObject
            {
                { "rt", g.Key }, { "txval", g.Sum(t => (double?)t["txval"] ?? 0) }, { "igst", g.Sum(t => (double?)t["iamt"] ?? 0) },
                { "cgst", g.Sum(t => (double?)t["camt"] ?? 0) }, { "sgst", g.Sum(t => (double?)t["samt"] ?? 0) }, { "cess", g.Sum(t => (double?)t["csamt"] ?? 0) }
            }));
            return doc;
        }

        static int CountDocuments(JObject ret)
        {
            return new[] { "b2b", "cdnr" }.Sum(s => (ret[s] as JArray ?? new JArray()).Sum(p => ((JArray)(p["inv"] ?? p["nt"])).Count)) + 1;
        }

        Reply Summary(string key)
        {
            string id;
            if (!latest.TryGetValue(key, out id))
                return Json(new { status_cd = "1", data = new JObject() });
            JObject sum = new JObject();
            foreach (JProperty section in saves[id].Properties().Where(p => p.Value.Type == JTokenType.Array))
            {
                var dets = section.Value.SelectTokens("$..itm_det").Concat(section.Value.Where(t => t["txval"] != null)).ToList();
                sum[section.Name] = new JObject
                {
                    { "records", ((JArray)section.Value).Count },
                    { "txval", Math.Round(dets.Sum(t => (double?)t["txval"] ?? 0), 2) },
                    { "tax", Math.Round(dets.Sum(t => ((double?)t["iamt"] ?? 0) + ((double?)t["camt"] ?? 0) + ((double?)t["samt"] ?? 0)), 2) }
                };
            }
            // GSTR-3B's sections are tables (objects) of figures: their values and taxes added up.
            foreach (JProperty section in saves[id].Properties().Where(p => p.Value.Type == JTokenType.Object))
            {
                Func<string, double> total = name => Math.Round(section.Value.SelectTokens("$.." + name).Where(t => t.Type == JTokenType.Float || t.Type == JTokenType.Integer).Sum(t => (double)t), 2);
                sum[section.Name] = new JObject { { "txval", total("txval") }, { "tax", total("iamt") + total("camt") + total("samt") } };
            }
            return Json(new { status_cd = "1", data = sum });
        }

        Reply GenerateEWayBill(string gstin, JObject bill)
        {
            List<string> errors = new List<string>();
            if ((string)bill["fromGstin"] != gstin)
                errors.Add("fromGstin is not the logged in GSTIN");
            string to = (string)bill["toGstin"];
            if (to != "URP" && !ValidGstin(to))
                errors.Add("Invalid toGstin");
            int distance = (int)bill["transDistance"];
            if (distance <= 0 || distance > 4000)
                errors.Add("transDistance must be 1 to 4000");
            foreach (string pin in new[] { "fromPincode", "toPincode" })
                if ((int)bill[pin] < 100000 || (int)bill[pin] > 999999)
                    errors.Add("Invalid " + pin);
            JArray items = (JArray)bill["itemList"];
            if (items == null || items.Count == 0)
                errors.Add("No item");
            else if (Math.Abs(items.Sum(i => (double)i["taxableAmount"]) - (double)bill["totalValue"]) > 1)
                errors.Add("totalValue is not the sum of the items' taxable amounts");
            if (errors.Count > 0)
                return Json(new { status = "0", error = new { errorCodes = "400", message = string.Join("; ", errors) } });

            // Every bill gets the validity of regular cargo; the e-way bill portal gives
            // over-dimensional cargo one day per 20 km, and this stub does not tell such cargo
            // apart.
            DateTime now = DateTime.Now;
            string number = (nextEwb++).ToString();
            ewayBills[number] = now;
            // Regular cargo: one day of validity per 200 km begun, ending at midnight.
            DateTime valid = now.Date.AddDays((distance + 199) / 200).AddSeconds(-1);
            return Json(new
            {
                status = "1",
                data = new
                {
                    ewayBillNo = long.Parse(number),
                    ewayBillDate = now.ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture),
                    validUpto = valid.ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture),
                    alert = ""
                }
            });
        }

        Reply CancelEWayBill(JObject body)
        {
            // Only ewbNo is read, and the bill is not tied to the logged in GSTIN, so any e-way
            // session here can cancel any bill; the portal requires a cancellation reason code and
            // remark, and lets only the bill's generator cancel it.
            string number = (string)body["ewbNo"];
            DateTime made;
            if (!ewayBills.TryGetValue(number, out made))
                return Json(new { status = "0", error = new { errorCodes = "312", message = "No such e-way bill" } });
            if (DateTime.Now - made > TimeSpan.FromHours(24))
                return Json(new { status = "0", error = new { errorCodes = "315", message = "Cancellable only within 24 hours" } });
            ewayBills.Remove(number);
            return Json(new { status = "1", data = new { ewayBillNo = long.Parse(number), cancelDate = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture) } });
        }
    }
}
