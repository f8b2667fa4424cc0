// Stand-in for MobiKwik's dynamic QR for merchants (at mobikwik_test_url / mobikwik_production_url): POST
// /walletapis/merchant/testdqr/generate (test: plain JSON) makes the UPI QR of an order (orderId, mid, smid = the store,
// amount) for the merchant's API client (header clientId) and gives its qrData; /walletapis/merchant/dqr/generate and
// /walletapis/merchant/dqr/txnstatus (production, and the status in both) take the request AES-encrypted under a key the
// client sends RSA-encrypted with MobiKwik's public key (header key): the stand-in does not hold MobiKwik's private key,
// so it refuses those as a request it cannot open (HTTP 400), as MobiKwik refuses a request without a readable key. A QR
// request it refuses is answered with its statusCode and statusMessage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class MobikwikStandIn
    {
        public sealed class Merchant
        {
            public string ClientId, Name, Vpa;
            /// <summary>The merchant's stores (smid).</summary>
            public readonly HashSet<string> Stores = new HashSet<string>();
            /// <summary>QR orders made, by order id.</summary>
            public readonly Dictionary<string, JObject> Orders = new Dictionary<string, JObject>();
        }

        /// <summary>Merchants by MID.</summary>
        public readonly Dictionary<string, Merchant> Merchants = new Dictionary<string, Merchant>();

        public static bool Asks(string path)
        {
            return path.StartsWith("/walletapis/merchant/");
        }

        private static Reply Json(int status, string message, object more = null)
        {
            JObject o = new JObject { ["statusCode"] = status, ["statusMessage"] = message };
            if (more != null)
                o.Merge(JObject.FromObject(more));
            return new Reply { Body = o.ToString(Formatting.None) };
        }

        public Reply Handle(Received r)
        {
            if (r.Path != "/walletapis/merchant/testdqr/generate")
                return new Reply { Status = 400, Body = JsonConvert.SerializeObject(new { statusCode = 400, statusMessage = r.Headers["key"] == null ? "Missing key header: the request cannot be decrypted" : "The key could not be decrypted with MobiKwik's key" }) };
            JObject q;
            try { q = JObject.Parse(r.Body); }
            catch (Exception) { return Json(400, "The request is not JSON"); }
            Merchant merchant;
            if (!Merchants.TryGetValue((string)q["mid"] ?? "", out merchant) || merchant.ClientId != r.Headers["clientId"])
                return Json(401, "Invalid mid or clientId");
            string store = (string)q["smid"] ?? "", order = (string)q["orderId"];
            if (!merchant.Stores.Contains(store))
                return Json(400, "Unknown smid " + store);
            double amount;
            if (!double.TryParse((string)q["amount"], NumberStyles.Float, CultureInfo.InvariantCulture, out amount) || amount <= 0)
                return Json(400, "Invalid amount");
            if (string.IsNullOrWhiteSpace(order) || merchant.Orders.ContainsKey(order))
                return Json(409, "orderId is missing or already used");
            string data = "upi://pay?pa=" + Uri.EscapeDataString(merchant.Vpa) + "&pn=" + Uri.EscapeDataString(merchant.Name) + "&tr=" + Uri.EscapeDataString(order)
                + "&am=" + amount.ToString("0.00", CultureInfo.InvariantCulture) + "&cu=INR&tn=" + Uri.EscapeDataString(store);
            merchant.Orders[order] = new JObject { ["orderId"] = order, ["smid"] = store, ["amount"] = amount, ["qrData"] = data, ["status"] = "PENDING" };
            return Json(200, "SUCCESS", new { orderId = order, qrData = data });
        }
    }
}
