// Stand-in for SBI's YONO Business aggregator payments (at sbi_url): POST makeFormPayment takes a funds transfer an
// aggregator's corporate makes from its debit account (aggregatorID, debitAccountNumber, creditAmount, reqRefNumber and
// its creditMap of beneficiaries with account, IFSC and amount) and answers the access_token with which the corporate
// approves it on the bank's page (with the OTP when oTPEnabled is Y); a request the bank can't take is answered
// with its errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class SbiStandIn
    {
        /// <summary>The corporates' debit accounts each aggregator may pay from, by aggregator id.</summary>
        public readonly Dictionary<string, HashSet<string>> Aggregators = new Dictionary<string, HashSet<string>>();
        /// <summary>Payments waiting for the corporate's approval, by access token.</summary>
        public readonly Dictionary<string, JObject> Payments = new Dictionary<string, JObject>();

        private static Reply Errors(string message)
        {
            return new Reply { Body = JsonConvert.SerializeObject(new { errors = message }) };
        }

        public Reply Handle(Received r)
        {
            JObject q;
            try { q = JObject.Parse(r.Body); }
            catch (Exception) { return new Reply { Status = 400, Body = JsonConvert.SerializeObject(new { errors = "The request is not JSON" }) }; }
            HashSet<string> accounts;
            if (!Aggregators.TryGetValue((string)q["aggregatorID"] ?? "", out accounts))
                return Errors("Invalid aggregatorID");
            if (!accounts.Contains((string)q["debitAccountNumber"] ?? ""))
                return Errors("debitAccountNumber is not mapped to the aggregator");
            string reference = (string)q["reqRefNumber"];
            if (string.IsNullOrWhiteSpace(reference))
                return Errors("reqRefNumber is required");
            if (Payments.Values.Any(p => (string)p["aggregatorID"] == (string)q["aggregatorID"] && (string)p["reqRefNumber"] == reference))
                return Errors("Duplicate reqRefNumber " + reference);
            double amount, credits = 0;
            if (!double.TryParse((string)q["creditAmount"], NumberStyles.Float, CultureInfo.InvariantCulture, out amount) || amount <= 0)
                return Errors("Invalid creditAmount");
            JArray map = q["creditMap"] as JArray;
            if (map == null || map.Count == 0)
                return Errors("creditMap is required");
            foreach (JToken credit in map)
            {
                double part;
                if (string.IsNullOrWhiteSpace((string)credit["creditAccountNumber"]) || !Regex.IsMatch((string)credit["IFSCCode"] ?? "", "^[A-Z]{4}0[A-Z0-9]{6}$"))
                    return Errors("creditAccountNumber and a valid IFSCCode are required");
                if (!double.TryParse((string)credit["creditAmount"], NumberStyles.Float, CultureInfo.InvariantCulture, out part) || part <= 0)
                    return Errors("Invalid creditAmount of " + (string)credit["creditAccountNumber"]);
                credits += part;
            }
            if (Math.Abs(credits - amount) > 0.005)
                return Errors("creditAmount " + amount.ToString(CultureInfo.InvariantCulture) + " is not the sum of the creditMap");
            string token = Guid.NewGuid().ToString("N");
            q["status"] = (string)q["oTPEnabled"] == "Y" ? "PENDING_OTP" : "PENDING_APPROVAL";
            Payments[token] = q;
            return new Reply { Body = JsonConvert.SerializeObject(new { access_token = token, reqRefNumber = reference, status = (string)q["status"] }) };
        }
    }
}
