// Stand-in for Pine Labs' Plutus cloud service for card terminals (POST <pinelab_uat_url or pinelab_production_url>
// /API/CloudBasedIntegration/V1/<op>, JSON with the merchant's MerchantID and SecurityToken in the body):
// UploadBilledTransaction sends a bill to one of the merchant's terminals (its store POS code and IMEI) and gives
// its PlutusTransactionReferenceID; the customer pays it on the terminal (Pay: GET /pinelab/terminal?imei=<IMEI> lists
// the bills waiting on that terminal, with &ref=<PlutusTransactionReferenceID>&mode=<payment mode, CARD if none> pays
// one, as the customer does at the terminal); GetCloudBasedTxnStatus answers the
// transaction's state (1001 "TXN UPLOADED" while it waits, 0 "TXN APPROVED" with the terminal's TransactionData
// tags once paid, "TXN CANCELLED" after a cancel); CancelTransaction takes a waiting bill off the terminal (the
// amount must be the bill's; a paid one can't be). Every answer is HTTP 200 with ResponseCode (0 is success) and
// ResponseMessage, as Plutus answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class PineLabStandIn
    {
        public sealed class Merchant
        {
            public string SecurityToken;
            /// <summary>The merchant's terminals: store POS code to the terminal's IMEI.</summary>
            public readonly Dictionary<string, string> Terminals = new Dictionary<string, string>();
        }

        /// <summary>Merchants by MerchantID.</summary>
        public readonly Dictionary<int, Merchant> Merchants = new Dictionary<int, Merchant>();
        /// <summary>Bills sent to terminals, by PlutusTransactionReferenceID.</summary>
        public readonly Dictionary<int, JObject> Transactions = new Dictionary<int, JObject>();
        private int next = 100000 + new Random().Next(800000);

        public static bool Asks(string path)
        {
            return path.StartsWith("/API/CloudBasedIntegration/V1/");
        }

        private static Reply Answer(int code, string message, JObject more = null)
        {
            JObject body = new JObject { ["ResponseCode"] = code, ["ResponseMessage"] = message };
            if (more != null) body.Merge(more);
            return new Reply { Body = body.ToString(Formatting.None) };
        }

        /// <summary>The customer pays a waiting bill on its terminal (by card, UPI, ...); gives the approval code.</summary>
        public string Pay(int reference, string payment_mode)
        {
            JObject t = Transactions[reference];
            t["Status"] = "TXN APPROVED";
            t["PaymentMode"] = payment_mode;
            t["ApprovalCode"] = (reference % 1000000).ToString("D6");
            t["RRN"] = DateTime.Now.ToString("yyMMdd") + (reference % 1000000).ToString("D6");
            return (string)t["ApprovalCode"];
        }

        /// <summary>The terminal (by its IMEI): the bills waiting on it, or one of them paid (ref, mode).</summary>
        public Reply Terminal(Received r)
        {
            Dictionary<string, string> query = GspStandIn.Query(r.Query);
            Func<string, string> get = key => query.ContainsKey(key) ? query[key] : null;
            Func<JObject, bool> here = t => Merchants.ContainsKey((int)t["MerchantID"]) && Merchants[(int)t["MerchantID"]].Terminals.TryGetValue((string)t["MerchantStorePosCode"], out string imei) && imei == get("imei");
            if (get("ref") == null)
                return new Reply { Body = new JArray(Transactions.Where(t => here(t.Value) && (string)t.Value["Status"] == "TXN UPLOADED").Select(t => new JObject
                {
                    ["PlutusTransactionReferenceID"] = t.Key, ["TransactionNumber"] = t.Value["TransactionNumber"], ["Amount"] = t.Value["Amount"],
                })).ToString(Formatting.None) };
            int reference;
            if (!int.TryParse(get("ref"), out reference) || !Transactions.ContainsKey(reference) || !here(Transactions[reference]))
                return new Reply { Status = 404, ContentType = "text/plain", Body = "No such bill on this terminal" };
            if ((string)Transactions[reference]["Status"] != "TXN UPLOADED")
                return new Reply { Status = 400, ContentType = "text/plain", Body = "This bill is " + Transactions[reference]["Status"] };
            string mode = string.IsNullOrEmpty(get("mode")) ? "CARD" : get("mode");
            return new Reply { ContentType = "text/plain", Body = "Paid " + ((int)Transactions[reference]["Amount"] / 100.0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
                + " by " + mode + ": approval code " + Pay(reference, mode) };
        }

        public Reply Handle(Received r)
        {
            string op = r.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Last();
            JObject q;
            try { q = JObject.Parse(r.Body ?? ""); }
            catch (JsonException) { return Answer(1, "INVALID REQUEST"); }
            Merchant merchant;
            if (!Merchants.TryGetValue((int?)q["MerchantID"] ?? 0, out merchant) || merchant.SecurityToken != (string)q["SecurityToken"])
                return Answer(1, "INVALID MERCHANT OR SECURITY TOKEN");
            string pos = (string)q["MerchantStorePosCode"] ?? "", imei;
            if (!merchant.Terminals.TryGetValue(pos, out imei) || imei != (string)q["IMEI"])
                return Answer(1, "INVALID STORE POS CODE OR IMEI");
            if (op == "UploadBilledTransaction")
            {
                int amount = (int?)q["Amount"] ?? 0;
                if (amount <= 0)
                    return Answer(1, "INVALID AMOUNT");
                if (string.IsNullOrWhiteSpace((string)q["TransactionNumber"]))
                    return Answer(1, "INVALID TRANSACTION NUMBER");
                if (Transactions.Values.Any(t => (int)t["MerchantID"] == (int)q["MerchantID"] && (string)t["TransactionNumber"] == (string)q["TransactionNumber"] && (string)t["Status"] != "TXN CANCELLED"))
                    return Answer(1, "DUPLICATE TRANSACTION NUMBER");
                int reference = next++;
                Transactions[reference] = new JObject
                {
                    ["MerchantID"] = q["MerchantID"], ["MerchantStorePosCode"] = pos, ["TransactionNumber"] = q["TransactionNumber"], ["Amount"] = amount,
                    ["AllowedPaymentMode"] = q["AllowedPaymentMode"], ["Status"] = "TXN UPLOADED", ["UploadedAt"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                };
                return Answer(0, "APPROVED", new JObject { ["PlutusTransactionReferenceID"] = reference, ["AdditionalInfo"] = null });
            }
            JObject txn;
            int id = (int?)q["PlutusTransactionReferenceID"] ?? 0;
            if (!Transactions.TryGetValue(id, out txn) || (int)txn["MerchantID"] != (int)q["MerchantID"] || (string)txn["MerchantStorePosCode"] != pos)
                return Answer(1, "INVALID PLUTUS TXN REF ID");
            string status = (string)txn["Status"];
            if (op == "GetCloudBasedTxnStatus")
            {
                if (status == "TXN UPLOADED")
                    return Answer(1001, status, new JObject { ["PlutusTransactionReferenceID"] = id });
                if (status == "TXN CANCELLED")
                    return Answer(1, status, new JObject { ["PlutusTransactionReferenceID"] = id });
                JArray data = new JArray(new[] { "TID", "PaymentMode", "Amount", "ApprovalCode", "RRN", "Transaction Date" }.Select(tag => new JObject
                {
                    ["Tag"] = tag, ["Value"] = tag == "TID" ? imei.Substring(Math.Max(0, imei.Length - 8)) : tag == "Transaction Date" ? (string)txn["UploadedAt"] : (string)txn[tag],
                }));
                return Answer(0, status, new JObject { ["PlutusTransactionReferenceID"] = id, ["TransactionData"] = data });
            }
            if (op == "CancelTransaction")
            {
                if (status == "TXN APPROVED")
                    return Answer(1, "TXN ALREADY APPROVED, CANNOT BE CANCELLED");
                if (status == "TXN CANCELLED")
                    return Answer(1, "TXN ALREADY CANCELLED");
                if ((int?)q["Amount"] != (int)txn["Amount"])
                    return Answer(1, "AMOUNT DOES NOT MATCH THE TRANSACTION");
                txn["Status"] = "TXN CANCELLED";
                return Answer(0, "TXN CANCELLED");
            }
            return Answer(1, "INVALID REQUEST " + op);
        }
    }
}
