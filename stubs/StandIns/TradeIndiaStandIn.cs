// Stand-in for TradeIndia's inquiry API for sellers (GET <tradeindia_url>/utils/my_inquiry.html?userid=..&profile_id=..
// &key=..&from_date=yyyy-MM-dd&to_date=yyyy-MM-dd): the inquiries buyers sent to a seller's profile that were
// generated within the period asked, as a JSON array (rfi_id, subject, message, product_name, sender_name,
// sender_mobile, sender_email, sender_co, sender_city, sender_state, sender_country, generated_date, generated_time);
// none in the period is "[]". A wrong user, profile or key, or dates that are not dates or end before they start, are
// answered with TradeIndia's {"Error_Message": ...}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class TradeIndiaStandIn
    {
        public sealed class Seller
        {
            public string ProfileId, Key;
            /// <summary>Inquiries received (fields as above; generated_date yyyy-MM-dd).</summary>
            public readonly List<JObject> Inquiries = new List<JObject>();
        }

        /// <summary>Sellers by userid.</summary>
        public readonly Dictionary<string, Seller> Sellers = new Dictionary<string, Seller>();

        private static Reply Error(string message)
        {
            return new Reply { Body = JsonConvert.SerializeObject(new { Error_Message = message }) };
        }

        public Reply Handle(Received r)
        {
            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string pair in (r.Query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            Func<string, string> get = name => q.ContainsKey(name) ? q[name] : "";
            Seller seller;
            if (!Sellers.TryGetValue(get("userid"), out seller) || seller.ProfileId != get("profile_id") || seller.Key != get("key"))
                return Error("Invalid userid, profile_id or key");
            DateTime from, to;
            if (!DateTime.TryParseExact(get("from_date"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out from)
                || !DateTime.TryParseExact(get("to_date"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out to) || to < from)
                return Error("from_date and to_date must be dates (yyyy-MM-dd), from_date not after to_date");
            return new Reply
            {
                Body = new JArray(seller.Inquiries.Where(i =>
                {
                    DateTime at = DateTime.ParseExact((string)i["generated_date"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    return at >= from && at <= to;
                })).ToString(Formatting.None)
            };
        }
    }
}
