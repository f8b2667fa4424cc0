// Stand-in for the EasyEcom order management API (<easyecom_url>, header x-api-key): POST /access/token with the
// account's e-mail, password and location key gives a token ({"code": 200, "data": {"token": {"jwt_token"}}}); with it
// (Authorization: Bearer) GET /orders/V2/getAllOrders?created_after=..&created_before=.. lists the account's orders
// created within the period ({"code": 200, "data": {"orders": [...], "nextUrl"}}, 25 a page) and GET
// /Products/GetProductMaster its products ({"code": 200, "data": [...], "nextUrl"}). A wrong key, login or token is
// refused with EasyEcom's error ({"code": 400/401, "message"}).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class EasyEcomStandIn
    {
        public sealed class Account
        {
            public string Email, Password, LocationKey;
            public readonly List<JObject> Orders = new List<JObject>(), Products = new List<JObject>();
            public readonly HashSet<string> Tokens = new HashSet<string>();
        }

        /// <summary>Accounts by API key.</summary>
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();

        public static bool Asks(string path)
        {
            return path == "/access/token" || path == "/orders/V2/getAllOrders" || path == "/Products/GetProductMaster";
        }

        private static Reply Answer(int code, string message, JToken data = null)
        {
            JObject body = new JObject { ["code"] = code, ["message"] = message };
            if (data != null) body["data"] = data;
            return new Reply { Status = code, Body = body.ToString(Formatting.None) };
        }

        public Reply Handle(Received r)
        {
            Account account;
            if (!Accounts.TryGetValue(r.Headers["x-api-key"] ?? "", out account))
                return Answer(401, "Invalid x-api-key");
            if (r.Path == "/access/token")
            {
                JObject login;
                try { login = JObject.Parse(r.Body ?? ""); }
                catch (JsonException) { return Answer(400, "Invalid request"); }
                if ((string)login["email"] != account.Email || (string)login["password"] != account.Password || (string)login["location_key"] != account.LocationKey)
                    return Answer(400, "Invalid credentials");
                string token = Guid.NewGuid().ToString("N");
                account.Tokens.Add(token);
                // The token is a random GUID that stays in the account's set for good, so it keeps
                // working past the expires_in it announces.
                return Answer(200, "Successful", new JObject { ["token"] = new JObject { ["jwt_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 7776000 } });
            }
            string auth = r.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !account.Tokens.Contains(auth.Substring(7)))
                return Answer(401, "Invalid token");
            if (r.Path == "/Products/GetProductMaster")
                return new Reply { Body = new JObject { ["code"] = 200, ["message"] = "Successful", ["data"] = new JArray(account.Products), ["nextUrl"] = null }.ToString(Formatting.None) };

            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string p in (r.Query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = p.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? p : p.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(p.Substring(eq + 1).Replace('+', ' '));
            }
            DateTime after, before;
            string text;
            if (!q.TryGetValue("created_after", out text) || !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out after)
                || !q.TryGetValue("created_before", out text) || !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out before))
                return Answer(400, "created_after and created_before are required");
            int page;
            if (!q.TryGetValue("page", out text) || !int.TryParse(text, out page) || page < 1) page = 1;
            List<JObject> found = account.Orders.Where(o =>
            {
                DateTime at = DateTime.Parse((string)o["order_date"], CultureInfo.InvariantCulture);
                return at >= after && at <= before;
            }).ToList();
            string next = found.Count > page * 25 ? "/orders/V2/getAllOrders?created_after=" + Uri.EscapeDataString(q["created_after"])
                + "&created_before=" + Uri.EscapeDataString(q["created_before"]) + "&page=" + (page + 1) : null;
            return Answer(200, "Successful", new JObject { ["orders"] = new JArray(found.Skip((page - 1) * 25).Take(25)), ["nextUrl"] = next });
        }
    }
}
