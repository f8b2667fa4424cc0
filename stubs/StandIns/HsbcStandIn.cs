// Stand-in for HSBC India's corporate API (at hsbc_url / hsbc_test_url): every request carries the client's login
// (x-hsbc-client-id, x-hsbc-client-secret) and an HMAC-SHA256 of its body keyed with the client's key, in Base64
// (x-hsbc-signature). POST /payments/v1/rtgs books an RTGS payment on the debit account (a beneficiary account and
// IFSC are needed) and answers its transaction reference and UTR; POST /payments/v1/status gives a payment's status
// by that reference; POST /accounts/v1/statement the account's entries of a period. Answers: status, message, data.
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
    public sealed class HsbcStandIn
    {
        public sealed class Client
        {
            public string Secret, Key;
        }

        /// <summary>Clients by login id.</summary>
        public readonly Dictionary<string, Client> Clients = new Dictionary<string, Client>();
        /// <summary>The payments booked: reference, account, amount, UTR, beneficiary, date.</summary>
        public readonly List<JObject> Payments = new List<JObject>();

        private static Reply Answer(int http, string status, string message, object data = null)
        {
            return new Reply { Status = http, Body = JsonConvert.SerializeObject(new { status = status, message = message, data = data }) };
        }

        private static DateTime Date(JToken value)
        {
            DateTime d;
            string[] forms = { "yyyy-MM-dd", "dd-MM-yyyy", "dd/MM/yyyy", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
            return DateTime.TryParseExact((string)value ?? "", forms, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d.Date : DateTime.Today;
        }

        public Reply Handle(Received r)
        {
            Client client;
            string id = r.Headers["x-hsbc-client-id"] ?? "";
            if (!Clients.TryGetValue(id, out client) || client.Secret != r.Headers["x-hsbc-client-secret"])
                return Answer(401, "REJECTED", "Client id and secret not recognised");
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(client.Key ?? "")))
                if (Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(r.Body ?? ""))) != r.Headers["x-hsbc-signature"])
                    return Answer(401, "REJECTED", "Signature does not match the body");
            JObject q = string.IsNullOrEmpty(r.Body) ? new JObject() : JObject.Parse(r.Body);
            switch (r.Path)
            {
                case "/payments/v1/rtgs":
                    {
                        if (string.IsNullOrWhiteSpace((string)q["beneficiary_account_number"]) || string.IsNullOrWhiteSpace((string)q["beneficiary_ifsc_code"]))
                            return Answer(400, "REJECTED", "Beneficiary account number and IFSC are required");
                        double amount = (double?)q["amount"] ?? 0;
                        if (amount <= 0)
                            return Answer(400, "REJECTED", "Invalid amount");
                        string reference = "HSBC" + DateTime.Today.ToString("yyMMdd") + (Payments.Count + 1).ToString("D6");
                        string utr = "HSBCR" + DateTime.Today.ToString("yyyyMMdd") + (Payments.Count + 1).ToString("D8");
                        JObject payment = new JObject
                        {
                            ["transaction_reference"] = reference, ["utr"] = utr, ["account_number"] = q["debit_account_id"], ["amount"] = amount,
                            ["beneficiary_name"] = q["beneficiary_name"], ["te_name"] = q["te_name"], ["date"] = Date(q["transaction_date"]).ToString("yyyy-MM-dd"),
                        };
                        Payments.Add(payment);
                        return Answer(200, "ACCEPTED", "RTGS payment accepted", new { transaction_reference = reference, utr = utr });
                    }
                case "/payments/v1/status":
                    {
                        JObject payment = Payments.FirstOrDefault(p => (string)p["transaction_reference"] == (string)q["transaction_reference"]);
                        if (payment == null)
                            return Answer(404, "FAILED", "No payment with this reference");
                        return Answer(200, "PROCESSED", "Payment credited to the beneficiary", new { transaction_reference = payment["transaction_reference"], utr = payment["utr"], amount = payment["amount"] });
                    }
                case "/accounts/v1/statement":
                    {
                        DateTime from = Date(q["from_date"]), to = Date(q["to_date"]);
                        if (from > to)
                            return Answer(400, "REJECTED", "From date is after to date");
                        var lines = Payments.Where(p => (string)p["account_number"] == (string)q["account_number"] && Date(p["date"]) >= from && Date(p["date"]) <= to)
                            .Select(p => new { value_date = p["date"], debit_credit = "DR", amount = p["amount"], utr = p["utr"], narration = "RTGS/" + p["utr"] + "/" + p["beneficiary_name"] });
                        return Answer(200, "SUCCESS", "Statement", new { account_number = q["account_number"], transactions = lines });
                    }
            }
            return Answer(404, "FAILED", "No HSBC API " + r.Path);
        }
    }
}
