// Stand-in for an SMS gateway of the kind the server's SMS settings name (an HTTP GET whose query carries the
// number, the text and the DLT template id: the vendor's gateway at sms_gateway_url/smsaspx with PhNo, Text and
// TemplateID, or a company's own gateway URL with to/text/template): each message is checked (a ten-digit mobile
// number, a text) and kept with its number, text and template.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
    public sealed class SmsMessage
    {
        public string Number, Text, TemplateId;
    }

    public sealed class SmsGatewayStandIn
    {
        public readonly List<SmsMessage> Messages = new List<SmsMessage>();
        private int next;

        private static string Value(Dictionary<string, string> q, params string[] names)
        {
            foreach (string n in names)
            {
                string v = q.Where(p => string.Equals(p.Key, n, StringComparison.OrdinalIgnoreCase)).Select(p => p.Value).FirstOrDefault();
                if (v != null) return v;
            }
            return null;
        }

        public Reply Handle(Received r)
        {
            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string pair in (r.Query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                q[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            string number = Value(q, "PhNo", "to", "mobile", "number") ?? "", text = Value(q, "Text", "text", "message") ?? "";
            string digits = new string(number.Where(char.IsDigit).ToArray());
            if (digits.Length < 10)
                return new Reply { Status = 400, ContentType = "text/plain", Body = "Invalid mobile number " + number };
            if (text.Trim().Length == 0)
                return new Reply { Status = 400, ContentType = "text/plain", Body = "Empty message" };
            lock (Messages)
                Messages.Add(new SmsMessage { Number = number, Text = text, TemplateId = Value(q, "TemplateID", "template") ?? "" });
            return new Reply { ContentType = "text/plain", Body = "Message accepted for " + number + ", id SMS" + (++next).ToString("D6") };
        }
    }
}
