// Stand-in for ExpressTDS, the TDS return filing service (the host's express_tds_url, paths under /api/v1): a sign-up
// OTP sent to the mobile, its verification and the sign-up of an account, a login that gives a bearer token (these as
// Express GST's: ExpressSignUp.cs), the account's deductors by TAN, a deductor's returns (listed by year, quarter and
// form, or made), its deductees and the deductions posted into a return. Replies are {"status":1,"data":...} or
// {"status":0,"errors":...}, as ExpressTDS's.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class ExpressTdsStandIn
    {
        public sealed class Account : ExpressAccount
        {
            /// <summary>The deductors the account holds (id, tan, name), as the user adds them on ExpressTDS.</summary>
            public readonly List<JObject> Deductors = new List<JObject>();
            public readonly List<JObject> Returns = new List<JObject>();
            public readonly List<JObject> Deductees = new List<JObject>();
            public readonly List<JObject> Transactions = new List<JObject>();
        }

        private readonly ExpressSignUp<Account> signUp = new ExpressSignUp<Account>("ExpressTDS", new Dictionary<string, string[]>(), Ok, Error);
        /// <summary>Accounts by mobile number.</summary>
        public Dictionary<string, Account> Accounts { get { return signUp.Accounts; } }
        /// <summary>The OTP last sent to each mobile (what its holder would read).</summary>
        public Dictionary<string, string> SentOtp { get { return signUp.SentOtp; } }
        public Action<string> Notify { set { signUp.Notify = value; } }

        private static Reply Ok(object data)
        {
            return new Reply { Body = JsonConvert.SerializeObject(new { status = 1, data }) };
        }

        private static Reply Error(int status, string error)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(new { status = 0, errors = new[] { error } }) };
        }

        public Reply Handle(Received r)
        {
            string path = r.Path.Substring("/api/v1".Length);
            JObject body = string.IsNullOrWhiteSpace(r.Body) ? new JObject() : JObject.Parse(r.Body);
            Func<string, string> s = name => (string)body[name] ?? "";
            Account user;
            Reply auth = signUp.Handle(path, s, r, out user);
            if (auth != null)
                return auth;
            Dictionary<string, string> q = Query(r.Query);
            string[] part = path.Trim('/').Split('/');
            if (part.Length == 1 && part[0] == "deductors")
                return Ok(new JArray(user.Deductors.Where(d => !q.ContainsKey("tan") || (string)d["tan"] == q["tan"])));
            if (part.Length < 3 || part[0] != "deductors" || !user.Deductors.Any(d => (string)d["id"] == part[1]))
                return Error(404, "No such deductor");
            string deductor = part[1];
            if (part.Length == 3 && part[2] == "returns" && r.Method == "GET")
                return Ok(new JArray(user.Returns.Where(x => (string)x["deductor_id"] == deductor
                    && new[] { "financial_year", "quarter", "form_type" }.All(k => !q.ContainsKey(k) || (string)x[k] == q[k]))));
            if (part.Length == 3 && part[2] == "returns" && r.Method == "POST")
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(s("financial_year"), @"^\d{4}-\d{2}$") || !new[] { "Q1", "Q2", "Q3", "Q4" }.Contains(s("quarter"))
                    || !new[] { "24Q", "26Q", "27Q", "27EQ" }.Contains(s("form_type")))
                    return Error(422, "financial_year (yyyy-yy), quarter (Q1..Q4) and form_type are required");
                JObject made = new JObject { ["id"] = ExpressSignUp<Account>.NewId(), ["deductor_id"] = deductor, ["financial_year"] = s("financial_year"), ["quarter"] = s("quarter"), ["form_type"] = s("form_type") };
                user.Returns.Add(made);
                return Ok(made);
            }
            if (part.Length >= 3 && part[2] == "deductees")
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(s("pan"), "^[A-Z]{5}[0-9]{4}[A-Z]$"))
                    return Error(422, "Invalid PAN");
                JObject deductee = part.Length == 4 ? user.Deductees.FirstOrDefault(d => (string)d["id"] == part[3]) : new JObject { ["id"] = ExpressSignUp<Account>.NewId(), ["deductor_id"] = deductor };
                if (deductee == null)
                    return Error(404, "No such deductee");
                foreach (string k in new[] { "name", "pan", "reference_id", "deductee_type" })
                    deductee[k] = s(k);
                if (part.Length == 3)
                    user.Deductees.Add(deductee);
                return Ok(deductee);
            }
            if (part.Length == 5 && part[2] == "returns" && part[4] == "transactions")
            {
                if (!user.Returns.Any(x => (string)x["id"] == part[3] && (string)x["deductor_id"] == deductor))
                    return Error(404, "No such return");
                if (!user.Deductees.Any(d => (string)d["id"] == s("deductee_id") && (string)d["deductor_id"] == deductor))
                    return Error(422, "No such deductee");
                if ((long?)body["paid_amtp"] <= 0 || (long?)body["tds_amtp"] < 0)
                    return Error(422, "paid_amtp must be above nothing");
                JObject made = new JObject(body) { ["id"] = ExpressSignUp<Account>.NewId(), ["return_id"] = part[3] };
                user.Transactions.Add(made);
                return Ok(made);
            }
            return Error(404, "No such path " + r.Path);
        }

        private static Dictionary<string, string> Query(string query)
        {
            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string pair in (query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return q;
        }
    }
}
