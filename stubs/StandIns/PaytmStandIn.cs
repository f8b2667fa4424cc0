// Stand-in for Paytm's payment gateway (at paytm_production_url / paytm_staging_url): each request is
// {"body": {...}, "head": {"signature": ...}} with the signature an HMAC-SHA256 of the body's JSON text keyed with the
// merchant's key (as Paytm.Checksum in stubs). POST /link/create makes a payment link for an amount (its linkId and
// URL), /v3/link/fetchTransaction (or /link/fetchTransaction) gives the transactions on a link (paid or declined),
// /paymentservices/qr/create makes a UPI QR code for an order, /v3/order/status gives an order's payment. A link or
// order is paid by Pay (the customer paying): on the link's page (GET /paytm/link/<linkId> or /paytm/p/<linkId>, the
// URLs the link is made with, at the stand-in's own address) or by a UPI app paying the QR's data (GET /upi/pay?<the
// query of qrData>: the merchant's pa, the amount am and the order tr must be those of the QR). Answers carry
// body.resultInfo (resultCode, resultStatus, resultMessage/resultMsg).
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
    public sealed class PaytmStandIn
    {
        public sealed class Merchant
        {
            public string Key;
            /// <summary>Links and QR orders by their id (linkId or orderId): amount, paid transaction id.</summary>
            public readonly Dictionary<string, JObject> Payables = new Dictionary<string, JObject>();
        }

        /// <summary>Merchants by MID.</summary>
        public readonly Dictionary<string, Merchant> Merchants = new Dictionary<string, Merchant>();

        /// <summary>The customer pays a link or QR order in full; gives the transaction id.</summary>
        public string Pay(string id)
        {
            JObject payable = Merchants.Values.Select(m => m.Payables.ContainsKey(id) ? m.Payables[id] : null).First(p => p != null);
            payable["txnId"] = "PTM" + DateTime.Now.ToString("yyyyMMddHHmmss") + Math.Abs(id.GetHashCode() % 10000).ToString("D4");
            return (string)payable["txnId"];
        }

        /// <summary>The customer's payment of a link is declined (listed among the link's transactions as failed); gives its transaction id.</summary>
        public string Decline(string id)
        {
            JObject payable = Merchants.Values.Select(m => m.Payables.ContainsKey(id) ? m.Payables[id] : null).First(p => p != null);
            string txn = "PTF" + DateTime.Now.ToString("yyyyMMddHHmmss") + Math.Abs(id.GetHashCode() % 10000).ToString("D4");
            payable["declined"] = new JArray(((JArray)payable["declined"] ?? new JArray()).Concat(new[] { new JValue(txn) }));
            return txn;
        }

        /// <summary>The customer pays a link on its page (or has the payment declined there, ?declined), or a QR's order from a UPI app (pa, am, tr of the QR's data).</summary>
        public Reply Page(Received r)
        {
            Dictionary<string, string> query = GspStandIn.Query(r.Query);
            Func<string, string> upi = key => query.ContainsKey(key) ? query[key] : null;
            string id = r.Path == "/upi/pay" ? upi("tr") ?? "" : r.Path.Substring(r.Path.LastIndexOf('/') + 1), mid = (upi("pa") ?? "").Replace("@paytm", "");
            JObject payable = Merchants.Where(m => r.Path != "/upi/pay" || m.Key == mid).Select(m => m.Value.Payables.ContainsKey(id) ? m.Value.Payables[id] : null).FirstOrDefault(p => p != null);
            double amount;
            if (payable == null || (r.Path == "/upi/pay" && (!double.TryParse(upi("am"), NumberStyles.Float, CultureInfo.InvariantCulture, out amount) || amount != (double)payable["amount"])))
                return new Reply { Status = 404, ContentType = "text/plain", Body = "No such payment link or QR code" };
            if (payable["txnId"] != null)
                return new Reply { Status = 400, ContentType = "text/plain", Body = "This is already paid" };
            if (r.Path != "/upi/pay" && query.ContainsKey("declined"))
                return new Reply { ContentType = "text/plain", Body = "Declined: transaction " + Decline(id) };
            return new Reply { ContentType = "text/plain", Body = "Paid " + ((double)payable["amount"]).ToString("0.00", CultureInfo.InvariantCulture) + ": transaction " + Pay(id) };
        }

        private static Reply Answer(JObject body)
        {
            return new Reply { Body = new JObject { ["head"] = new JObject { ["responseTimestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() }, ["body"] = body }.ToString(Formatting.None) };
        }

        private static JObject Result(string code, string status, string message)
        {
            return new JObject { ["resultCode"] = code, ["resultStatus"] = status, ["resultMessage"] = message, ["resultMsg"] = message };
        }

        public Reply Handle(Received r)
        {
            JObject request = JObject.Parse(r.Body);
            JObject q = (JObject)request["body"];
            Merchant merchant;
            if (q == null || !Merchants.TryGetValue((string)q["mid"] ?? "", out merchant))
                return Answer(new JObject { ["resultInfo"] = Result("501", "FAILURE", "Merchant not found") });
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(merchant.Key)))
                if (Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(q.ToString(Formatting.None)))) != (string)request["head"]?["signature"])
                    return Answer(new JObject { ["resultInfo"] = Result("2005", "FAILURE", "Checksum provided is invalid") });
            double amount;
            double.TryParse((string)q["amount"], NumberStyles.Float, CultureInfo.InvariantCulture, out amount);
            switch (r.Path)
            {
                case "/link/create":
                    {
                        if (amount <= 0)
                            return Answer(new JObject { ["resultInfo"] = Result("501", "FAILED", "Amount should be greater than 0") });
                        string id = (10000000 + merchant.Payables.Count + 1).ToString();
                        merchant.Payables[id] = new JObject { ["amount"] = amount, ["order"] = q["merchantRequestId"], ["notes"] = q["linkNotes"] };
                        return Answer(new JObject
                        {
                            ["resultInfo"] = Result("200", "SUCCESS", "Payment link is created successfully"), ["linkId"] = id, ["merchantRequestId"] = q["merchantRequestId"],
                            ["longUrl"] = "http://" + r.Headers["Host"] + "/paytm/link/" + id, ["shortUrl"] = "http://" + r.Headers["Host"] + "/paytm/p/" + id, ["linkType"] = q["linkType"], ["amount"] = amount, ["IsActive"] = true,
                            ["expiryDate"] = DateTime.Today.AddDays(30).ToString("dd/MM/yyyy HH:mm:ss"), ["createdDate"] = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), ["status"] = "ACTIVE",
                            ["notificationDetails"] = new JArray(new JObject { ["customerName"] = q["customerContact"]?["customerName"], ["contact"] = q["customerContact"]?["customerMobile"], ["notifyStatus"] = "SENT" }),
                        });
                    }
                case "/link/fetchTransaction":
                case "/v3/link/fetchTransaction":
                    {
                        JObject link;
                        if (!merchant.Payables.TryGetValue((string)q["linkId"] ?? "", out link))
                            return Answer(new JObject { ["resultInfo"] = Result("404", "FAILED", "Link not found") });
                        // Declined attempts are listed as failed, before the payment.
                        JArray orders = new JArray(((JArray)link["declined"] ?? new JArray()).Select(t => new JObject { ["txnId"] = t, ["orderId"] = link["order"], ["txnAmount"] = link["amount"], ["orderStatus"] = "FAILURE" }));
                        if (link["txnId"] != null)
                            orders.Add(new JObject { ["txnId"] = link["txnId"], ["orderId"] = link["order"], ["txnAmount"] = link["amount"], ["orderStatus"] = "SUCCESS" });
                        if (orders.Count == 0)
                            return Answer(new JObject { ["resultInfo"] = Result("4004", "FAILED", "No transaction found for this link") });
                        return Answer(new JObject { ["resultInfo"] = Result("200", "SUCCESS", "Transaction fetched successfully"), ["orders"] = orders });
                    }
                case "/paymentservices/qr/create":
                    {
                        string order = (string)q["orderId"];
                        if (amount <= 0 || string.IsNullOrWhiteSpace(order))
                            return Answer(new JObject { ["resultInfo"] = Result("QR_1001", "FAILURE", "Invalid order id or amount") });
                        merchant.Payables[order] = new JObject { ["amount"] = amount, ["order"] = order };
                        string data = "upi://pay?pa=" + q["mid"] + "@paytm&pn=" + Uri.EscapeDataString((string)q["displayName"] ?? "") + "&am=" + amount.ToString("0.00", CultureInfo.InvariantCulture) + "&tr=" + order;
                        return Answer(new JObject
                        {
                            ["resultInfo"] = new JObject { ["resultStatus"] = "SUCCESS", ["resultCode"] = "QR_0001", ["resultMsg"] = "SUCCESS", ["resultMessage"] = "SUCCESS" },
                            ["qrCodeId"] = "QR" + Math.Abs(order.GetHashCode()).ToString("D10"), ["qrData"] = data, ["image"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(data)),
                        });
                    }
                case "/v3/order/status":
                    {
                        JObject order;
                        if (!merchant.Payables.TryGetValue((string)q["orderId"] ?? "", out order))
                            return Answer(new JObject { ["resultInfo"] = new JObject { ["resultStatus"] = "TXN_FAILURE", ["resultCode"] = "334", ["resultMsg"] = "Invalid Order Id." } });
                        if (order["txnId"] == null)
                            return Answer(new JObject { ["resultInfo"] = new JObject { ["resultStatus"] = "PENDING", ["resultCode"] = "402", ["resultMsg"] = "Looks like the payment is not complete." } });
                        return Answer(new JObject
                        {
                            ["resultInfo"] = new JObject { ["resultStatus"] = "TXN_SUCCESS", ["resultCode"] = "01", ["resultMsg"] = "Txn Success" },
                            ["txnId"] = order["txnId"], ["orderId"] = q["orderId"], ["txnAmount"] = ((double)order["amount"]).ToString("0.00", CultureInfo.InvariantCulture),
                        });
                    }
            }
            return new Reply { Status = 404, ContentType = "text/plain", Body = "No Paytm API " + r.Path };
        }
    }
}
