// Stand-in for ShopSe's merchant transaction enquiry (GET <shopse_staging_url or shopse_production_url>
// /merchant/secure/api/v1/transactions/<orderId>, headers Authorization "Basic <client secret>" and x-api-key): the
// merchant's order (its EMI transaction: status, consumer, product, charge, payment) answered as ShopSe does, in an
// envelope {"encryptedResponse": ...}: the JSON AES-GCM encrypted with the merchant's key (base64) and IV (its UTF-8
// bytes), the 16-byte tag after the cipher text, base64. A wrong key or secret is refused (401), an order the
// merchant does not have is not found (404).
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace StandIns
{
    public sealed class ShopseStandIn
    {
        public sealed class Merchant
        {
            public string ClientSecret, AesKey, AesIv;
            /// <summary>Orders by orderId, as ShopSe names their fields (shopSeTxnId, status, statusCode, consumer, product, charge, payment, ...).</summary>
            public readonly Dictionary<string, JObject> Orders = new Dictionary<string, JObject>();
        }

        /// <summary>Merchants by x-api-key.</summary>
        public readonly Dictionary<string, Merchant> Merchants = new Dictionary<string, Merchant>();

        public static bool Asks(string path)
        {
            return path.StartsWith("/merchant/secure/api/v1/transactions/");
        }

        private static Reply Error(int status, string message)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(new { status = "FAILED", statusCode = status, message }) };
        }

        /// <summary>AES-GCM with a 128-bit tag appended, base64.</summary>
        public static string Encrypt(string text, string key, string iv)
        {
            GcmBlockCipher cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(true, new AeadParameters(new KeyParameter(Convert.FromBase64String(key)), 128, Encoding.UTF8.GetBytes(iv)));
            byte[] plain = Encoding.UTF8.GetBytes(text), output = new byte[cipher.GetOutputSize(plain.Length)];
            cipher.DoFinal(output, cipher.ProcessBytes(plain, 0, plain.Length, output, 0));
            return Convert.ToBase64String(output);
        }

        public Reply Handle(Received r)
        {
            Merchant merchant;
            if (r.Method != "GET")
                return Error(405, "Method not allowed");
            if (!Merchants.TryGetValue(r.Headers["x-api-key"] ?? "", out merchant) || r.Headers["Authorization"] != "Basic " + merchant.ClientSecret)
                return Error(401, "Unauthorized");
            string id = Uri.UnescapeDataString(r.Path.Substring("/merchant/secure/api/v1/transactions/".Length));
            JObject order;
            if (!merchant.Orders.TryGetValue(id, out order))
                return Error(404, "No transaction found for order " + id);
            JObject answer = (JObject)order.DeepClone();
            answer["orderId"] = id;
            answer["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
            return new Reply { Body = new JObject { ["encryptedResponse"] = Encrypt(answer.ToString(Formatting.None), merchant.AesKey, merchant.AesIv) }.ToString(Formatting.None) };
        }
    }
}
