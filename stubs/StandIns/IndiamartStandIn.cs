// Stand-in for IndiaMART's lead manager API (GET /wservce/crm/crmListing/v2/ with glusr_crm_key, start_time and
// end_time as dd-MMM-yyyyHH:mm:ss): the enquiries buyers sent to a seller's CRM key are kept in its inbox, and a
// listing gives those received within the period asked, as IndiaMART answers (CODE, STATUS, MESSAGE, TOTAL_RECORDS,
// RESPONSE); a period over seven days or ending before it starts is refused, as IndiaMART does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class IndiamartStandIn
    {
        /// <summary>Enquiries received for each CRM key (UNIQUE_QUERY_ID, QUERY_TIME yyyy-MM-dd HH:mm:ss, SENDER_..., QUERY_...).</summary>
        public readonly Dictionary<string, List<JObject>> Inbox = new Dictionary<string, List<JObject>>();

        private static Reply Answer(int code, string message, JArray leads = null)
        {
            return new Reply
            {
                Body = JsonConvert.SerializeObject(new { CODE = code, STATUS = code == 200 ? "SUCCESS" : "FAILURE", MESSAGE = message, TOTAL_RECORDS = leads == null ? 0 : leads.Count, RESPONSE = leads ?? new JArray() })
            };
        }

        public Reply Handle(Received r)
        {
            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string pair in (r.Query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            string key;
            List<JObject> inbox;
            if (!q.TryGetValue("glusr_crm_key", out key) || !Inbox.TryGetValue(key, out inbox))
                return Answer(401, "Invalid CRM key");
            DateTime from, to;
            string[] format = { "dd-MMM-yyyyHH:mm:ss" };
            if (!q.ContainsKey("start_time") || !q.ContainsKey("end_time")
                || !DateTime.TryParseExact(q["start_time"], format, CultureInfo.InvariantCulture, DateTimeStyles.None, out from)
                || !DateTime.TryParseExact(q["end_time"], format, CultureInfo.InvariantCulture, DateTimeStyles.None, out to))
                return Answer(400, "start_time and end_time must be dd-MMM-yyyyHH:mm:ss");
            if (to < from || to - from > TimeSpan.FromDays(7))
                return Answer(400, "It is advised to keep the difference between start_time and end_time within 7 days");
            JArray leads = new JArray(inbox.Where(l =>
            {
                DateTime at = DateTime.ParseExact((string)l["QUERY_TIME"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                return at >= from && at <= to;
            }));
            return Answer(200, leads.Count == 0 ? "There are no leads in the given time duration" : "", leads);
        }
    }
}
