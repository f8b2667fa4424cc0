// Stand-in for the GST Suvidha Provider (TaxPro) and the portals behind it, as the Integration
// client GSPIntegrationService calls them: return sessions (OTP, token), saving a return and the
// portal's processing of it, the summary and filing, and e-way bills. Every answer is worked out
// from the request: GSTINs are checked by their check digit, each item's tax against its rate,
// e-way bill validity from the distance (a day per 200 km begun).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
            return gstin != null && gstin.Length == 15 && gstin.Take(14).All(c => Digits.IndexOf(c) >= 0) && CheckChar(gstin) == gstin[14];
        }

        static Dictionary<string, string> Query(string query)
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
                        string status = report.Count == 0 ? "P" : (saves.ContainsKey(Get(q, "ref_id")) ? "PE" : "ER");
                        return Json(new { status_cd = "1", data = new { status_cd = status, error_report = report.Count == 0 ? null : report } });
                    case "RETSUM": return Summary(key);
                    case "RETSUBMIT": return latest.ContainsKey(key) ? Json(new { status_cd = "1", data = new { reference_id = "SUB" + (++nextRef) } }) : Refuse("RET191106", "Nothing saved");
                    case "RETFILE":
                        if (!latest.ContainsKey(key))
                            return Refuse("RET191106", "Nothing saved");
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
            return Json(new { status_cd = "0", error = new { message = "No such API " + r.Path } }, 404);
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
            return Json(new { status_cd = "1", auth_token = token, expiry = 360 });
        }

        /// <summary>
        /// Takes the return and checks it as the portal does later: every recipient GSTIN by its
        /// check digit, every item's tax against its rate (integrated tax when the place of
        /// supply is another state). The findings are the error report of the save.
        /// </summary>
        Reply Save(string key, string gstin, string period, string body)
        {
            JObject ret;
            try { ret = JObject.Parse(body); }
            catch (JsonException) { return Refuse("RET191100", "Invalid JSON"); }
            string id = "REF" + (++nextRef).ToString("D8");
            JArray report = new JArray();
            if ((string)ret["gstin"] != gstin || (string)ret["fp"] != period)
                report.Add(new JObject { { "section", "header" }, { "error_msg", "gstin or fp does not match the request" } });
            foreach (string section in new[] { "b2b", "cdnr" })
            {
                foreach (JToken party in (JArray)ret[section] ?? new JArray())
                {
                    string ctin = (string)party["ctin"];
                    foreach (JToken doc in (JArray)(party["inv"] ?? party["nt"]))
                    {
                        string number = (string)(doc["inum"] ?? doc["nt_num"]);
                        if (!ValidGstin(ctin) || ctin == gstin)
                            report.Add(new JObject { { "section", section }, { "ctin", ctin }, { "inum", number }, { "error_msg", "Invalid recipient GSTIN" } });
                        bool inter = (string)doc["pos"] != gstin.Substring(0, 2);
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

        static int CountDocuments(JObject ret)
        {
            return new[] { "b2b", "cdnr" }.Sum(s => ((JArray)ret[s] ?? new JArray()).Sum(p => ((JArray)(p["inv"] ?? p["nt"])).Count)) + 1;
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
