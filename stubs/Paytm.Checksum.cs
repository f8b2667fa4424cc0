// Stand-in for Paytm's checksum library (Paytm.Checksum), which no registry serves.
// Only what the Integration code calls: generateSignature over a JSON body text, or over a set of
// request fields. The signature is HMAC-SHA256 keyed with the merchant key, in Base64; a receiver
// holding the same key recomputes it from the same text to check the request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Paytm
{
    public static class Checksum
    {
        /// <summary>Signs the exact body text that is sent.</summary>
        public static string generateSignature(string body, string key)
        {
            if (body == null) throw new ArgumentNullException("body");
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("A merchant key is needed to sign.", "key");
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(body)));
            }
        }

        /// <summary>
        /// Signs request fields: the values in the ordinal order of their names, joined by "|"
        /// (a missing value counts as empty), so the order the fields were added in doesn't matter.
        /// </summary>
        public static string generateSignature(Dictionary<string, string> parameters, string key)
        {
            if (parameters == null) throw new ArgumentNullException("parameters");
            string text = string.Join("|", parameters.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Value ?? ""));
            return generateSignature(text, key);
        }
    }
}
