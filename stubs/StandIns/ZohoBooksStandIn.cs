// Stand-in for the Zoho Books API v3 (GET <zoho_books_url>/api/v3/..., header Authorization with the organisation's
// OAuth token, with or without its "Zoho-oauthtoken " prefix): the organisations the token reaches, and of the
// organisation named by organization_id its invoices and customer payments of a period (date_start..date_end on their
// date), its contacts and items, and each of these by its id, as Zoho Books answers them ({"code": 0, "message":
// "success", "invoices": [...]} / {"code": 0, "invoice": {...}}, ...). A wrong token or organisation is refused with
// Zoho's error ({"code": 57, "message": ...}, 401) and an unknown id with code 1002 (404).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class ZohoBooksStandIn
    {
        public sealed class Organization
        {
            public string Token, Name = "Books";
            public readonly List<JObject> Contacts = new List<JObject>(), Items = new List<JObject>(), Invoices = new List<JObject>(), Payments = new List<JObject>();
        }

        /// <summary>Organisations by organization_id.</summary>
        public readonly Dictionary<string, Organization> Organizations = new Dictionary<string, Organization>();

        private static Reply Answer(int status, int code, string message, string key = null, JToken data = null)
        {
            JObject body = new JObject { ["code"] = code, ["message"] = message };
            if (key != null) body[key] = data;
            return new Reply { Status = status, Body = body.ToString(Formatting.None) };
        }

        public Reply Handle(Received r)
        {
            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string p in (r.Query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = p.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? p : p.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(p.Substring(eq + 1).Replace('+', ' '));
            }
            string auth = (r.Headers["Authorization"] ?? "").Trim();
            string token = auth.StartsWith("Zoho-oauthtoken ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(16).Trim() : auth;
            string[] parts = r.Path.Substring("/api/v3/".Length).Trim('/').Split('/');
            // Only GET is answered here. Zoho Books also takes POST, PUT and DELETE on these
            // resources to create, change and remove records, which this stub refuses with 405.
            if (r.Method != "GET")
                return Answer(405, 37, "The HTTP method " + r.Method + " is not allowed for the requested resource");
            if (parts[0] == "organizations" && parts.Length == 1)
            {
                var reached = Organizations.Where(o => token != "" && o.Value.Token == token).Select(o => new JObject { ["organization_id"] = o.Key, ["name"] = o.Value.Name }).ToList();
                return reached.Count == 0 ? Answer(401, 57, "You are not authorized to perform this operation") : Answer(200, 0, "success", "organizations", new JArray(reached));
            }
            Organization org;
            string organization_id;
            if (!q.TryGetValue("organization_id", out organization_id) || !Organizations.TryGetValue(organization_id, out org) || token == "" || org.Token != token)
                return Answer(401, 57, "You are not authorized to perform this operation");

            string one;
            List<JObject> list;
            string idField;
            switch (parts[0])
            {
                case "invoices": list = org.Invoices; one = "invoice"; idField = "invoice_id"; break;
                case "customerpayments": list = org.Payments; one = "payment"; idField = "payment_id"; break;
                case "contacts": list = org.Contacts; one = "contact"; idField = "contact_id"; break;
                case "items": list = org.Items; one = "item"; idField = "item_id"; break;
                default: return Answer(404, 5, "Invalid URL Passed");
            }
            if (parts.Length == 2)
            {
                JObject found = list.FirstOrDefault(x => (string)x[idField] == parts[1]);
                return found == null ? Answer(404, 1002, one + " does not exist.") : Answer(200, 0, "success", one, found);
            }
            DateTime start = DateTime.MinValue, end = DateTime.MaxValue;
            if ((q.ContainsKey("date_start") && !DateTime.TryParseExact(q["date_start"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
                || (q.ContainsKey("date_end") && !DateTime.TryParseExact(q["date_end"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out end)))
                return Answer(400, 2, "Invalid value passed for date");
            List<JObject> listed = list.Where(x =>
            {
                if (x["date"] == null) return true;
                DateTime at = DateTime.ParseExact((string)x["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                return at >= start && at <= end;
            }).ToList();
            // The whole filtered list comes back at once without page_context. Zoho Books pages
            // its lists through page and per_page, 200 a page by default, and reports that paging
            // in page_context.
            return Answer(200, 0, "success", parts[0], new JArray(listed));
        }
    }
}
