// Stand-in for HDFC Bank's payout API (at hdfc_uat_url / hdfc_url): POST /oauth/token (Basic auth with the corporate
// user's name and password, form grant_type=client_credentials and scope) gives an access token; POST
// /api/payments/v1/transfer with it as bearer takes a customer's payments (transactions: transaction_id,
// debit_account, credit_account, beneficiary_name, ifsc, amount, payment_mode) and answers each with its status, the
// UTR of those made and the reason of those refused (no beneficiary account or IFSC, an amount under one paisa).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class HdfcStandIn
    {
        /// <summary>Corporate users (name: password).</summary>
        public readonly Dictionary<string, string> Users = new Dictionary<string, string>();
        /// <summary>The payments made: transaction id, the request's line and its UTR.</summary>
        public readonly List<JObject> Payments = new List<JObject>();
        private readonly HashSet<string> tokens = new HashSet<string>();

        public Reply Handle(Received r)
        {
            if (r.Path == "/oauth/token")
            {
                string auth = r.Headers["Authorization"] ?? "", password;
                string[] pair = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
                if (pair.Length != 2 || !Users.TryGetValue(pair[0], out password) || password != pair[1] || !(r.Body ?? "").Contains("grant_type=client_credentials"))
                    return new Reply { Status = 401, Body = JsonConvert.SerializeObject(new { error = "invalid_client", error_description = "Bad credentials" }) };
                string token = Guid.NewGuid().ToString("N");
                tokens.Add(token);
                return new Reply { Body = JsonConvert.SerializeObject(new { access_token = token, token_type = "bearer", expires_in = 1800 }) };
            }
            string bearer = r.Headers["Authorization"] ?? "";
            if (!bearer.StartsWith("Bearer ") || !tokens.Contains(bearer.Substring(7)))
                return new Reply { Status = 401, Body = JsonConvert.SerializeObject(new { message = "Invalid access token" }) };
            JArray answers = new JArray();
            foreach (JObject t in (JArray)JObject.Parse(r.Body)["transactions"])
            {
                string id = (string)t["transaction_id"];
                double amount = (double?)t["amount"] ?? 0;
                string refused = string.IsNullOrWhiteSpace((string)t["credit_account"]) || string.IsNullOrWhiteSpace((string)t["ifsc"]) ? "Beneficiary account number and IFSC are required"
                    : amount < 0.01 ? "Invalid amount" : Payments.Any(p => (string)p["transaction_id"] == id) ? "Duplicate transaction id" : null;
                if (refused != null)
                {
                    answers.Add(new JObject { ["transaction_id"] = id, ["status"] = "FAILED", ["message"] = refused });
                    continue;
                }
                string utr = "HDFC" + ((string)t["payment_mode"] == "RTGS" ? "R" : "N") + DateTime.Today.ToString("yyyyMMdd") + (Payments.Count + 1).ToString("D6");
                Payments.Add(new JObject { ["transaction_id"] = id, ["line"] = t, ["utr_no"] = utr });
                answers.Add(new JObject { ["transaction_id"] = id, ["status"] = "SUCCESS", ["utr_no"] = utr, ["amount"] = amount.ToString("0.00", CultureInfo.InvariantCulture) });
            }
            return new Reply { Body = JsonConvert.SerializeObject(new { message = "Processed", transactions = answers }) };
        }
    }
}
