// Stand-in for Vinculum's order invoice API (POST <the account's api_url>/RestWS/api/eretail/v3/order/orderInvoice,
// headers ApiOwner and ApiKey, body the filter: fromDate, toDate, statuses, pageNumber): the account's invoiced
// orders dated within the period and of a status asked, as Vinculum lists them ({"responseCode": 0, "responseMessage":
// "Success", "totalOrders", "totalPages", "currentPage", "orderInvoiceList": {<orderId>: invoice}}, 50 a page); a
// wrong owner or key answers responseCode 1 with the reason.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class VinculumStandIn
    {
        public sealed class Account
        {
            public string Key;
            public readonly List<JObject> Invoices = new List<JObject>();
        }

        /// <summary>Accounts by ApiOwner.</summary>
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();

        private static Reply Answer(int code, string message, JObject more = null)
        {
            JObject body = new JObject { ["responseCode"] = code, ["responseMessage"] = message };
            if (more != null) body.Merge(more);
            return new Reply { Body = body.ToString(Formatting.None) };
        }

        private static bool Date(JToken value, out DateTime at)
        {
            return DateTime.TryParse((string)value ?? "", CultureInfo.InvariantCulture, DateTimeStyles.None, out at);
        }

        public Reply Handle(Received r)
        {
            Account account;
            if (!Accounts.TryGetValue(r.Headers["ApiOwner"] ?? "", out account) || account.Key != r.Headers["ApiKey"])
                return Answer(1, "Invalid ApiOwner or ApiKey");
            JObject filter;
            try { filter = JObject.Parse(r.Body ?? ""); }
            catch (JsonException) { return Answer(1, "Invalid request"); }
            DateTime from, to;
            if (!Date(filter["fromDate"], out from) || !Date(filter["toDate"], out to))
                return Answer(1, "fromDate and toDate are required");
            List<string> statuses = (filter["statuses"] as JArray ?? new JArray()).Select(s => (string)s).ToList();
            int page;
            if (!int.TryParse((string)filter["pageNumber"] ?? "1", out page) || page < 1) page = 1;
            List<JObject> found = account.Invoices.Where(i =>
            {
                DateTime at;
                return Date(i["orderDate"], out at) && at >= from && at <= to && (statuses.Count == 0 || statuses.Contains((string)i["status"]));
            }).ToList();
            JObject list = new JObject();
            foreach (JObject invoice in found.Skip((page - 1) * 50).Take(50))
                list[(string)invoice["orderId"]] = invoice;
            return Answer(0, "Success", new JObject
            {
                ["totalOrders"] = found.Count, ["totalPages"] = (found.Count + 49) / 50, ["currentPage"] = page, ["orderInvoiceList"] = list,
            });
        }
    }
}
