// Stand-in for CCAvenue's (HDFC's payment gateway) order status API (POST ccavenue_url/apis/servlet/DoWebTrans, form
// fields enc_request, access_code, command=orderStatusTracker, request_type/response_type JSON): enc_request is the
// JSON {reference_no, order_no} encrypted with the merchant's working key (AES-128-CBC, key the MD5 of the working key,
// IV 0..15, hex, as the merchant kit does); the answer is "status=0&enc_response=<the order's status, encrypted the same
// way>", or status=1 with the reason for an unknown access code or order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class CcavenueStandIn
    {
        /// <summary>The working key of each merchant's access code.</summary>
        public readonly Dictionary<string, string> WorkingKeys = new Dictionary<string, string>();
        /// <summary>Orders paid through the gateway, by order number: amount, bank reference, status.</summary>
        public readonly Dictionary<string, JObject> Orders = new Dictionary<string, JObject>();

        private static Aes Cipher(string working_key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (MD5 md5 = MD5.Create())
                aes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(working_key));
            aes.IV = Enumerable.Range(0, 16).Select(i => (byte)i).ToArray();
            return aes;
        }

        private static string Encrypt(string text, string working_key)
        {
            using (Aes aes = Cipher(working_key))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return string.Concat(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length).Select(b => b.ToString("x2")));
            }
        }

        private static string Decrypt(string hex, string working_key)
        {
            byte[] data = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            using (Aes aes = Cipher(working_key))
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }

        public Reply Handle(Received r)
        {
            Dictionary<string, string> form = (r.Body ?? "").Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First()[1]));
            string key, request;
            if (!form.TryGetValue("access_code", out request) || !WorkingKeys.TryGetValue(request, out key))
                return new Reply { ContentType = "text/plain", Body = "status=1&enc_response=Access code not recognised" };
            JObject q;
            try { q = JObject.Parse(Decrypt(form["enc_request"], key)); }
            catch (Exception) { return new Reply { ContentType = "text/plain", Body = "status=1&enc_response=Request not encrypted with the working key" }; }
            JObject order;
            if (form.ContainsKey("command") && form["command"] != "orderStatusTracker" || !Orders.TryGetValue((string)q["order_no"] ?? "", out order))
                return new Reply { ContentType = "text/plain", Body = "status=1&enc_response=No order " + (string)q["order_no"] };
            JObject status = new JObject { ["status"] = 0, ["order_no"] = q["order_no"], ["reference_no"] = order["reference_no"], ["order_amt"] = order["amount"], ["order_status"] = order["status"] ?? "Shipped", ["order_currncy"] = "INR" };
            return new Reply { ContentType = "text/plain", Body = "status=0&enc_response=" + Encrypt(status.ToString(Formatting.None), key) };
        }
    }
}
