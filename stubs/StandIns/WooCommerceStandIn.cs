// Stand-in for a WooCommerce shop's REST API (GET <shop URL>/wp-json/wc/v3/orders?after=..&before=.., Basic auth with
// the shop's consumer key and secret): the shop's orders created within the period, as WooCommerce lists them
// (id, number, date_created, currency, totals, billing and shipping, line_items with product, SKU, price, quantity).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class WooCommerceStandIn
    {
        public sealed class Shop
        {
            public string Secret;
            public readonly List<JObject> Orders = new List<JObject>();
        }

        /// <summary>Shops by consumer key.</summary>
        public readonly Dictionary<string, Shop> Shops = new Dictionary<string, Shop>();

        private static Reply Error(int status, string code, string message)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(new { code = code, message = message, data = new { status = status } }) };
        }

        public Reply Handle(Received r)
        {
            string auth = r.Headers["Authorization"] ?? "";
            string[] pair = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
            Shop shop;
            // This stub reads the key and secret only from the Authorization header, while
            // WooCommerce also accepts them as consumer_key and consumer_secret in the query.
            if (pair.Length != 2 || !Shops.TryGetValue(pair[0], out shop) || shop.Secret != pair[1])
                return Error(401, "woocommerce_rest_cannot_view", "Sorry, you cannot list resources.");
            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string p in (r.Query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = p.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? p : p.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(p.Substring(eq + 1).Replace('+', ' '));
            }
            DateTime after = DateTime.MinValue, before = DateTime.MaxValue;
            if ((q.ContainsKey("after") && !DateTime.TryParse(q["after"], CultureInfo.InvariantCulture, DateTimeStyles.None, out after))
                || (q.ContainsKey("before") && !DateTime.TryParse(q["before"], CultureInfo.InvariantCulture, DateTimeStyles.None, out before)))
                return Error(400, "rest_invalid_param", "Invalid parameter(s): after, before");
            // Every matching order comes back in one array with no page or per_page read.
            // WooCommerce pages the list, 10 a page by default.
            return new Reply
            {
                Body = new JArray(shop.Orders.Where(o =>
                {
                    DateTime at = DateTime.Parse((string)o["date_created"], CultureInfo.InvariantCulture);
                    return at > after && at < before;
                })).ToString(Formatting.None)
            };
        }
    }
}
