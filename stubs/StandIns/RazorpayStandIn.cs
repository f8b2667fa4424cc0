// Stand-in for Razorpay's payment links (POST /payment_links under razorpay_url, Basic auth with the merchant's key
// and secret) and the page a customer pays a link on (GET /i/<code>): a link is made from the request (amount in
// paise, at least one rupee; reference, customer, callback), and paying it sends the customer back to the link's
// callback with the payment id, link id, reference, status "paid" and the signature Razorpay computes
// (HMAC-SHA256 with the merchant's secret of link id|reference|status|payment id).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class RazorpayStandIn
    {
        /// <summary>Links made: code of the short URL to the link (with the secret it was made under).</summary>
        public readonly Dictionary<string, JObject> Links = new Dictionary<string, JObject>();
        private readonly Random random = new Random();

        private static Reply Error(int status, string description)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(new { error = new { code = "BAD_REQUEST_ERROR", description } }) };
        }

        private string Id(string prefix)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return prefix + new string(Enumerable.Range(0, 14).Select(i => chars[random.Next(chars.Length)]).ToArray());
        }

        public Reply Handle(Received r)
        {
            if (r.Path.EndsWith("/payment_links") && r.Method == "POST")
            {
                string auth = r.Headers["Authorization"] ?? "";
                string[] pair = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
                if (pair.Length != 2 || pair[0] == "" || pair[1] == "")
                    return Error(401, "The api key provided is invalid");
                JObject req = JObject.Parse(r.Body);
                long amount = (long?)req["amount"] ?? 0;
                if (amount < 100)
                    return Error(400, "The amount must be atleast INR 1.00");
                string code = Id("").Substring(0, 8);
                JObject link = new JObject
                {
                    { "id", Id("plink_") }, { "amount", amount }, { "currency", "INR" }, { "reference_id", req["reference_id"] }, { "description", req["description"] },
                    { "customer", req["customer"] }, { "callback_url", req["callback_url"] }, { "callback_method", req["callback_method"] }, { "status", "created" },
                    { "short_url", "http://" + r.Headers["Host"] + "/i/" + code }, { "created_at", DateTimeOffset.UtcNow.ToUnixTimeSeconds() }
                };
                Links[code] = link;
                JObject answer = (JObject)link.DeepClone();
                link["secret"] = pair[1];
                return new Reply { Body = answer.ToString(Formatting.None) };
            }
            if (r.Path.StartsWith("/i/"))
            {
                JObject link;
                if (!Links.TryGetValue(r.Path.Substring(3), out link))
                    return new Reply { Status = 404, ContentType = "text/plain", Body = "No such payment link" };
                if ((string)link["status"] == "paid")
                    return new Reply { Status = 400, ContentType = "text/plain", Body = "This payment link is already paid" };
                string payment = Id("pay_");
                link["status"] = "paid";
                link["payment_id"] = payment;
                string message = link["id"] + "|" + link["reference_id"] + "|paid|" + payment, signature;
                using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes((string)link["secret"])))
                    signature = string.Concat(h.ComputeHash(Encoding.UTF8.GetBytes(message)).Select(b => b.ToString("x2")));
                string callback = (string)link["callback_url"];
                string location = callback + (callback.Contains("?") ? "&" : "?") + "razorpay_payment_id=" + payment + "&razorpay_payment_link_id=" + link["id"]
                    + "&razorpay_payment_link_reference_id=" + Uri.EscapeDataString((string)link["reference_id"] ?? "") + "&razorpay_payment_link_status=paid&razorpay_signature=" + signature;
                return new Reply { Status = 302, ContentType = "text/plain", Body = location, Location = location };
            }
            return Error(404, "No such API " + r.Path);
        }
    }
}
