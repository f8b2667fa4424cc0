// Stand-in for PhonePe's enterprise (offline merchant) API at phonepe_url/enterprise-sandbox: POST /v3/charge
// (a collect request to a customer's mobile) and /v3/qr/init (a dynamic QR code) take {"request": base64 of the
// JSON}, checked by X-VERIFY = sha256(base64 + API path + merchant key) + "###" + key index; GET
// /v3/transaction/{merchantId}/{transactionId}/status (X-VERIFY over the path) gives the transaction's state.
// A transaction is paid by Pay (the customer paying): a collect request from the customer's UPI app (GET
// /upi/collect?mobile=<mobile> lists the requests pending to that mobile, with &tr=<transactionId> approves one), a QR
// by a UPI app paying its data (GET /upi/pay?<the query of qrString>: pa, am and tr must be those of the QR).
// Answers: success, code, message, data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class PhonePeStandIn
    {
        /// <summary>The key of each merchant id.</summary>
        public readonly Dictionary<string, string> Keys = new Dictionary<string, string>();
        /// <summary>Transactions by id: merchantId, amount, mobile, qrString, providerReferenceId once paid.</summary>
        public readonly Dictionary<string, JObject> Transactions = new Dictionary<string, JObject>();

        public string Pay(string transaction_id)
        {
            JObject t = Transactions[transaction_id];
            t["providerReferenceId"] = "T" + DateTime.Now.ToString("yyMMddHHmmss") + Math.Abs(transaction_id.GetHashCode() % 100000).ToString("D5");
            return (string)t["providerReferenceId"];
        }

        /// <summary>The customer approves a collect request to their mobile, or pays a QR's data (pa, am, tr), from a UPI app.</summary>
        public Reply Page(Received r)
        {
            Dictionary<string, string> query = GspStandIn.Query(r.Query);
            Func<string, string> upi = key => query.ContainsKey(key) ? query[key] : null;
            string id = upi("tr") ?? "";
            if (r.Path == "/upi/collect" && upi("tr") == null)
                return new Reply { Body = new JArray(Transactions.Where(t => (string)t.Value["mobile"] == upi("mobile") && t.Value["providerReferenceId"] == null)
                    .Select(t => new JObject { ["transactionId"] = t.Key, ["merchantId"] = t.Value["merchantId"], ["amount"] = t.Value["amount"] })).ToString(Formatting.None) };
            JObject t;
            double amount;
            if (!Transactions.TryGetValue(id, out t) || (r.Path == "/upi/collect" ? (string)t["mobile"] != upi("mobile") : (string)t["qrString"] == null || upi("pa") != t["merchantId"] + "@ybl"
                || !double.TryParse(upi("am"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out amount) || amount != (double)t["amount"]))
                return new Reply { Status = 404, ContentType = "text/plain", Body = "No such collect request or QR code" };
            if (t["providerReferenceId"] != null)
                return new Reply { Status = 400, ContentType = "text/plain", Body = "This is already paid" };
            return new Reply { ContentType = "text/plain", Body = "Paid " + t["amount"] + ": reference " + Pay(id) };
        }

        private static string Sha256(string text)
        {
            using (SHA256 sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        private static Reply Answer(bool success, string code, string message, object data = null)
        {
            return new Reply { Body = JsonConvert.SerializeObject(new { success = success, code = code, message = message, data = data }) };
        }

        public Reply Handle(Received r)
        {
            string api = r.Path.Substring("/enterprise-sandbox".Length), verify = r.Headers["X-VERIFY"] ?? "";
            if (r.Method == "GET")
            {
                string[] parts = api.Split('/');   // "", v3, transaction, merchant, id, status
                string key;
                if (parts.Length != 6 || parts[2] != "transaction" || !Keys.TryGetValue(parts[3], out key))
                    return Answer(false, "BAD_REQUEST", "Unknown merchant or path");
                if (verify != Sha256(api + key) + "###1")
                    return Answer(false, "AUTHORIZATION_FAILED", "X-VERIFY header is incorrect");
                JObject t;
                if (!Transactions.TryGetValue(parts[4], out t) || (string)t["merchantId"] != parts[3])
                    return Answer(false, "TRANSACTION_NOT_FOUND", "No transaction with this id");
                if (t["providerReferenceId"] == null)
                    return Answer(false, "PAYMENT_PENDING", "Payment is pending");
                return Answer(true, "PAYMENT_SUCCESS", "Your payment is successful.", new { transactionId = parts[4], merchantId = parts[3], amount = t["amount"], providerReferenceId = t["providerReferenceId"], paymentState = "COMPLETED" });
            }
            string body = (string)JObject.Parse(r.Body)["request"] ?? "";
            JObject q = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(body)));
            string merchant_key;
            if (!Keys.TryGetValue((string)q["merchantId"] ?? "", out merchant_key))
                return Answer(false, "BAD_REQUEST", "Unknown merchant");
            if (verify != Sha256(body + api + merchant_key) + "###1")
                return Answer(false, "AUTHORIZATION_FAILED", "X-VERIFY header is incorrect");
            string id = (string)q["transactionId"];
            double amount = (double?)q["amount"] ?? 0;
            if (string.IsNullOrWhiteSpace(id) || amount <= 0)
                return Answer(false, "BAD_REQUEST", "A transaction id and an amount are required");
            if (Transactions.ContainsKey(id))
                return Answer(false, "TRANSACTION_ID_DUPLICATE", "Transaction id already used");
            if (string.IsNullOrWhiteSpace((string)q["storeId"]) || string.IsNullOrWhiteSpace((string)q["terminalId"]))
                return Answer(false, "BAD_REQUEST", "Store and terminal are required");
            switch (api)
            {
                case "/v3/charge":
                    if (string.IsNullOrWhiteSpace((string)q["instrumentReference"]))
                        return Answer(false, "BAD_REQUEST", "The customer's mobile number is required");
                    Transactions[id] = new JObject { ["merchantId"] = q["merchantId"], ["amount"] = amount, ["mobile"] = q["instrumentReference"] };
                    return Answer(true, "SUCCESS", "Collect request sent to " + q["instrumentReference"], new { transactionId = id, amount = amount, merchantId = q["merchantId"], providerReferenceId = (string)null });
                case "/v3/qr/init":
                    string qr = "upi://pay?pa=" + q["merchantId"] + "@ybl&am=" + amount + "&tr=" + id;
                    Transactions[id] = new JObject { ["merchantId"] = q["merchantId"], ["amount"] = amount, ["qrString"] = qr };
                    return Answer(true, "SUCCESS", "QR code generated", new { transactionId = id, amount = amount, merchantId = q["merchantId"], qrString = qr });
            }
            return Answer(false, "NOT_FOUND", "No PhonePe API " + api);
        }
    }
}
