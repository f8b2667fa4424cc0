// Stand-in for Cashfree Payouts (v1, at cashfree_production_url): /payout/v1/authorize gives a bearer token for a
// client id and secret (X-Client-Id, X-Client-Secret); with it, /getBalance gives the account's balance,
// /addBeneficiary registers a payee (a bank account and IFSC, or a VPA), /getBeneId finds a payee by account and IFSC, /requestTransfer pays a registered payee
// from the balance with a reference id and UTR, /selfWithdrawal takes money back to the account's own bank.
// Answers as Cashfree's: status SUCCESS or ERROR, subCode, message, data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class CashfreeStandIn
    {
        public sealed class Account
        {
            public string Secret;
            public double Balance;
            public readonly Dictionary<string, JObject> Beneficiaries = new Dictionary<string, JObject>();
            public readonly List<JObject> Transfers = new List<JObject>();
        }

        /// <summary>Payout accounts by client id.</summary>
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        private static Reply Answer(string status, string sub_code, string message, object data = null)
        {
            return new Reply { Body = JsonConvert.SerializeObject(new { status = status, subCode = sub_code, message = message, data = data }) };
        }

        private static Reply Error(string sub_code, string message)
        {
            return Answer("ERROR", sub_code, message);
        }

        public Reply Handle(Received r)
        {
            string api = r.Path.Substring("/payout/v1/".Length);
            Account account;
            if (api == "authorize")
            {
                string id = r.Headers["X-Client-Id"], secret = r.Headers["X-Client-Secret"];
                if (id == null || !Accounts.TryGetValue(id, out account) || account.Secret != secret)
                    return Error("401", "Invalid clientId and clientSecret combination");
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = id;
                return Answer("SUCCESS", "200", "Token generated", new { token = token, expiry = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds() });
            }
            string auth = r.Headers["Authorization"] ?? "", client;
            // Tokens are kept for the life of this object and are never checked against the
            // five-minute expiry that authorize reports, so an old token keeps working here,
            // whereas Cashfree refuses a token once it has expired.
            if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth.Substring(7), out client))
                return Error("403", "Token is not valid");
            account = Accounts[client];
            JObject q = string.IsNullOrEmpty(r.Body) ? new JObject() : JObject.Parse(r.Body);
            switch (api)
            {
                case "getBalance":
                    return Answer("SUCCESS", "200", "Ledger balance for the account", new { balance = account.Balance.ToString("0.00", CultureInfo.InvariantCulture), availableBalance = account.Balance.ToString("0.00", CultureInfo.InvariantCulture) });
                case "addBeneficiary":
                    {
                        string bene = (string)q["beneId"];
                        if (string.IsNullOrWhiteSpace(bene) || string.IsNullOrWhiteSpace((string)q["name"]))
                            return Error("422", "Please provide a valid beneId and name");
                        if ((string.IsNullOrWhiteSpace((string)q["bankAccount"]) || string.IsNullOrWhiteSpace((string)q["ifsc"])) && string.IsNullOrWhiteSpace((string)q["vpa"]))
                            return Error("422", "Please provide a valid Bank Account and IFSC or a VPA");
                        if (account.Beneficiaries.ContainsKey(bene))
                            return Error("409", "Beneficiary Id already exists");
                        account.Beneficiaries[bene] = q;
                        return Answer("SUCCESS", "200", "Beneficiary added successfully");
                    }
                case "getBeneId":
                    {
                        // GET with the bank account and IFSC in the query.
                        string[] pairs = (r.Query ?? "").TrimStart('?').Split('&');
                        Func<string, string> arg = n => pairs.Where(p => p.StartsWith(n + "=")).Select(p => Uri.UnescapeDataString(p.Substring(n.Length + 1))).FirstOrDefault();
                        JObject found = account.Beneficiaries.Values.FirstOrDefault(b => (string)b["bankAccount"] == arg("bankAccount") && (string)b["ifsc"] == arg("ifsc"));
                        if (string.IsNullOrWhiteSpace(arg("bankAccount")) || string.IsNullOrWhiteSpace(arg("ifsc")))
                            return Error("422", "Please provide a valid bankAccount and ifsc");
                        if (found == null)
                            return Error("404", "Beneficiary does not exist");
                        return Answer("SUCCESS", "200", "Beneficiary Id retrieved", new { beneId = (string)found["beneId"] });
                    }
                case "requestTransfer":
                case "selfWithdrawal":
                    {
                        double amount = (double?)q["amount"] ?? 0;
                        string reference = api == "selfWithdrawal" ? (string)q["withdrawalId"] : (string)q["transferId"];
                        JObject bene = null;
                        if (api == "requestTransfer" && (q["beneId"] == null || !account.Beneficiaries.TryGetValue((string)q["beneId"], out bene)))
                            return Error("404", "Beneficiary does not exist");
                        if (string.IsNullOrWhiteSpace(reference) || account.Transfers.Any(t => (string)t["reference"] == reference))
                            return Error("409", "Transfer Id already exists or is missing");
                        if (amount < 1)
                            return Error("422", "Transfer amount must be at least 1.00");
                        if (amount > account.Balance)
                            return Error("403", "Not enough available balance in the account");
                        account.Balance -= amount;
                        string utr = "CF" + DateTime.Today.ToString("yyMMdd") + (account.Transfers.Count + 1).ToString("D8");
                        JObject done = new JObject { ["reference"] = reference, ["referenceId"] = (account.Transfers.Count + 1000001).ToString(), ["utr"] = utr, ["acknowledged"] = 1, ["amount"] = amount, ["beneId"] = bene == null ? null : bene["beneId"] };
                        account.Transfers.Add(done);
                        return Answer("SUCCESS", "200", api == "selfWithdrawal" ? "Withdrawal request successful" : "Transfer completed successfully",
                            api == "selfWithdrawal" ? null : new { referenceId = (string)done["referenceId"], utr = utr, acknowledged = 1 });
                    }
            }
            return new Reply { Status = 404, ContentType = "text/plain", Body = "No Cashfree API " + api };
        }
    }
}
