// Stand-in for a Shopify store's Admin API (GET http://<shop>/admin/api/2023-01/orders.json?created_at_min=..&
// created_at_max=..&limit=.., Basic auth with the app's API key and the shop's access token): the store's orders
// created within the period, as Shopify lists them ({"orders": [...]} with id, order_number, created_at, email,
// gateway, line_items with sku, name, quantity, price, total_discount); a wrong token is refused. The app's install:
// POST http://<shop>/admin/oauth/access_token?client_id=..&client_secret=..&code=.. exchanges the code the store gave
// the app (once, with the app's key and secret) for the store's access token ({"access_token", "scope"}). Before it,
// GET http://<shop>/admin/oauth/authorize?client_id=..&scope=..&redirect_uri=..&state=.. shows the store's owner the
// app (a client id Shopify knows) asking for the scopes; approving it (the page's link) sends the owner to the
// redirect URI with a new install code, the shop, the state, a timestamp and their HMAC-SHA256 with the app's secret.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class ShopifyStandIn
    {
        public sealed class Store
        {
            public string AccessToken;
            /// <summary>The code the store handed the app at install, until it is exchanged.</summary>
            public string InstallCode;
            public readonly List<JObject> Orders = new List<JObject>();
        }

        /// <summary>Stores by the host name a request is sent to (the shop's name).</summary>
        public readonly Dictionary<string, Store> Stores = new Dictionary<string, Store>();
        /// <summary>The apps Shopify knows: API key (client id) to secret.</summary>
        public readonly Dictionary<string, string> Apps = new Dictionary<string, string>();
        /// <summary>The approval link of each store's latest authorize request (what its owner clicks), by shop.</summary>
        public readonly Dictionary<string, string> Approvals = new Dictionary<string, string>();

        private static Dictionary<string, string> Query(Received r)
        {
            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string p in (r.Query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = p.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? p : p.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(p.Substring(eq + 1).Replace('+', ' '));
            }
            return q;
        }

        /// <summary>The install's code exchanged for the store's token: the code once, with the app's key and secret.</summary>
        public Reply AccessToken(Received r)
        {
            Store store;
            Dictionary<string, string> q = Query(r);
            string code, id, secret;
            if (!Stores.TryGetValue(r.Headers["Host"] ?? "", out store) || !q.TryGetValue("code", out code) || code != store.InstallCode || store.InstallCode == null
                || !q.TryGetValue("client_id", out id) || !q.TryGetValue("client_secret", out secret) || id == "" || secret == "")
                return new Reply { Status = 400, Body = JsonConvert.SerializeObject(new { error = "invalid_request", error_description = "The authorization code was not found or was already used" }) };
            store.InstallCode = null;
            return new Reply { Body = JsonConvert.SerializeObject(new { access_token = store.AccessToken, scope = "write_products,read_products,read_customers" }) };
        }

        /// <summary>The app's install asked of a store: the page its owner approves it on (the link back to the app with the install code).</summary>
        public Reply Authorize(Received r)
        {
            Store store;
            Dictionary<string, string> q = Query(r);
            string shop = r.Headers["Host"] ?? "", id, secret, redirect;
            if (!Stores.TryGetValue(shop, out store))
                return new Reply { Status = 404, ContentType = "text/plain", Body = "There is no store at " + shop };
            if (!q.TryGetValue("client_id", out id) || !Apps.TryGetValue(id, out secret))
                return new Reply { Status = 400, ContentType = "text/plain", Body = "Oauth error invalid_request: The client_id is invalid" };
            if (!q.TryGetValue("redirect_uri", out redirect) || !Uri.IsWellFormedUriString(redirect, UriKind.Absolute) || !q.ContainsKey("scope"))
                return new Reply { Status = 400, ContentType = "text/plain", Body = "Oauth error invalid_request: The redirect_uri and scope are required" };
            store.InstallCode = Guid.NewGuid().ToString("N");
            string back = "code=" + store.InstallCode + "&host=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(shop + "/admin"))) + "&shop=" + Uri.EscapeDataString(shop) + "&state=" + Uri.EscapeDataString(q.ContainsKey("state") ? q["state"] : "")
                + "&timestamp=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds(), hmac;
            using (System.Security.Cryptography.HMACSHA256 h = new System.Security.Cryptography.HMACSHA256(Encoding.UTF8.GetBytes(secret)))
                hmac = string.Concat(h.ComputeHash(Encoding.UTF8.GetBytes(back)).Select(b => b.ToString("x2")));
            Approvals[shop] = redirect + (redirect.Contains("?") ? "&" : "?") + back + "&hmac=" + hmac;
            return new Reply { ContentType = "text/html", Body = "<html><body><p>Install app " + id + " on " + shop + "? It asks to " + q["scope"] + ".</p><a href=\"" + Approvals[shop] + "\">Install app</a></body></html>" };
        }

        public Reply Handle(Received r)
        {
            Store store;
            string auth = r.Headers["Authorization"] ?? "";
            string[] pair = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
            if (!Stores.TryGetValue(r.Headers["Host"] ?? "", out store) || pair.Length != 2 || pair[1] != store.AccessToken)
                return new Reply { Status = 401, Body = JsonConvert.SerializeObject(new { errors = "[API] Invalid API key or access token (unrecognized login or wrong password)" }) };
            Dictionary<string, string> q = Query(r);
            DateTime min = DateTime.MinValue, max = DateTime.MaxValue;
            if ((q.ContainsKey("created_at_min") && !DateTime.TryParse(q["created_at_min"], CultureInfo.InvariantCulture, DateTimeStyles.None, out min))
                || (q.ContainsKey("created_at_max") && !DateTime.TryParse(q["created_at_max"], CultureInfo.InvariantCulture, DateTimeStyles.None, out max)))
                return new Reply { Status = 400, Body = JsonConvert.SerializeObject(new { errors = new { created_at_min = "must be a date" } }) };
            int limit;
            if (!q.ContainsKey("limit") || !int.TryParse(q["limit"], out limit)) limit = 50;
            return new Reply
            {
                Body = new JObject
                {
                    ["orders"] = new JArray(store.Orders.Where(o =>
                    {
                        DateTime at = DateTime.Parse((string)o["created_at"], CultureInfo.InvariantCulture);
                        return at >= min && at <= max;
                    }).Take(Math.Min(limit, 250)))
                }.ToString(Formatting.None)
            };
        }
    }
}
