// Stand-in for Paytm's card terminals (EDC) of a merchant's shop, driven from the billing counter (ECR, at
// paytm_edc_production_url, or paytm_staging_url for a merchant not in production): POST /ecr/payment/request pushes a
// sale (paytmMid, paytmTid, merchantTransactionId, transactionAmount in paise) to the merchant's terminal, where the
// customer pays with the card the terminal reads; /ecr/V2/payment/status gives that transaction (its amount, card,
// RRN, auth code). Each request is {"head": {..., "checksum"}, "body": {...}} with the checksum an HMAC-SHA256 of the
// body's values in the order of their names, keyed with the merchant's key (as Paytm.Checksum in stubs). Answers carry
// body.resultInfo (resultCode S, A or F, resultStatus, resultMsg).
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
    public sealed class PaytmEdcStandIn
    {
        public sealed class Card
        {
            public string MaskedNumber, Bank, Scheme, Type;
        }

        public sealed class Merchant
        {
            public string Key;
            /// <summary>The merchant's terminals (TID) and the card the customer at each pays with.</summary>
            public readonly Dictionary<string, Card> Terminals = new Dictionary<string, Card>();
            /// <summary>Transactions by merchantTransactionId.</summary>
            public readonly Dictionary<string, JObject> Transactions = new Dictionary<string, JObject>();
        }

        /// <summary>Merchants by MID.</summary>
        public readonly Dictionary<string, Merchant> Merchants = new Dictionary<string, Merchant>();

        public static bool Asks(string path)
        {
            return path == "/ecr/payment/request" || path == "/ecr/V2/payment/status";
        }

        private static Reply Answer(JObject body, string code, string status, string message)
        {
            body["resultInfo"] = new JObject { ["resultCode"] = code, ["resultCodeId"] = code == "F" ? "F-1" : code + "-0", ["resultStatus"] = status, ["resultMsg"] = message };
            return new Reply { Body = new JObject { ["head"] = new JObject { ["responseTimestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["channelId"] = "EDC", ["version"] = "3.1" }, ["body"] = body }.ToString(Formatting.None) };
        }

        public Reply Handle(Received r)
        {
            JObject q;
            try { q = JObject.Parse(r.Body); }
            catch (Exception) { return new Reply { Status = 400, Body = "{\"error\":\"The request is not JSON\"}" }; }
            JObject body = q["body"] as JObject ?? new JObject();
            string mid = (string)body["paytmMid"] ?? "", tid = (string)body["paytmTid"] ?? "", id = (string)body["merchantTransactionId"];
            JObject reply = new JObject { ["paytmMid"] = mid, ["paytmTid"] = tid, ["merchantTransactionId"] = id };
            Merchant merchant;
            if (!Merchants.TryGetValue(mid, out merchant))
                return Answer(reply, "F", "FAILURE", "Invalid paytmMid");
            string text = string.Join("|", body.Properties().OrderBy(p => p.Name, StringComparer.Ordinal).Select(p => (string)p.Value ?? ""));
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(merchant.Key)))
                if ((string)q["head"]?["checksum"] != Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))))
                    return Answer(reply, "F", "FAILURE", "Checksum provided is invalid");
            Card card;
            if (!merchant.Terminals.TryGetValue(tid, out card))
                return Answer(reply, "F", "FAILURE", "Terminal " + tid + " is not mapped to the merchant");
            JObject transaction;
            if (r.Path == "/ecr/V2/payment/status")
            {
                if (id == null || !merchant.Transactions.TryGetValue(id, out transaction) || (string)transaction["paytmTid"] != tid)
                    return Answer(reply, "F", "FAILURE", "No transaction " + id + " on terminal " + tid);
                return Answer((JObject)transaction.DeepClone(), "S", "SUCCESS", "Transaction successful");
            }
            long paise;
            if (!long.TryParse((string)body["transactionAmount"], NumberStyles.None, CultureInfo.InvariantCulture, out paise) || paise <= 0)
                return Answer(reply, "F", "FAILURE", "transactionAmount must be a positive amount in paise");
            if (string.IsNullOrWhiteSpace(id) || merchant.Transactions.ContainsKey(id))
                return Answer(reply, "F", "FAILURE", "merchantTransactionId is missing or already used");
            // The sale is shown on the terminal and paid there with the customer's card.
            int n = merchant.Transactions.Count + 1;
            merchant.Transactions[id] = new JObject
            {
                ["paytmMid"] = mid, ["paytmTid"] = tid, ["transactionDateTime"] = body["transactionDateTime"], ["merchantTransactionId"] = id, ["merchantReferenceNo"] = body["merchantReferenceNo"],
                ["transactionAmount"] = paise.ToString(CultureInfo.InvariantCulture), ["originalAmount"] = paise.ToString(CultureInfo.InvariantCulture),
                ["acquirementId"] = DateTime.Now.ToString("yyyyMMdd") + tid + n.ToString("D6"), ["retrievalReferenceNo"] = DateTime.Now.ToString("yyMMdd") + n.ToString("D6"),
                ["authCode"] = (Math.Abs((mid + id).GetHashCode()) % 1000000).ToString("D6"), ["issuerMaskCardNo"] = card.MaskedNumber, ["issuingBankName"] = card.Bank,
                ["bankResponseCode"] = "00", ["bankResponseMessage"] = "APPROVED", ["payMethod"] = card.Type == "DEBIT" ? "DEBIT_CARD" : "CREDIT_CARD", ["cardType"] = card.Type, ["cardScheme"] = card.Scheme,
            };
            return Answer(reply, "A", "ACCEPTED_SUCCESS", "Payment request sent to terminal " + tid);
        }
    }
}
