// Stand-in for the WhatsApp sending service the server posts its messages to (POST /message/new under
// messageautosender_url or a company's own WhatsApp URL: a multipart form with username, password,
// receiverMobileNo, message and files): a message is taken when the account's user and password are given and
// the number is a mobile number with its country code, and is kept with its number, text and file names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace StandIns
{
    public sealed class WhatsAppMessage
    {
        public string User, Number, Text;
        public List<string> Files = new List<string>();
    }

    public sealed class WhatsAppStandIn
    {
        public readonly List<WhatsAppMessage> Messages = new List<WhatsAppMessage>();

        private static Reply Answer(bool success, string message, int status = 200)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(new { success, message }) };
        }

        public Reply Handle(Received r)
        {
            Match boundary = Regex.Match(r.Headers["Content-Type"] ?? "", "boundary=\"?([^\";]+)\"?");
            if (!boundary.Success)
                return Answer(false, "multipart/form-data expected", 400);
            Dictionary<string, string> fields = new Dictionary<string, string>();
            WhatsAppMessage message = new WhatsAppMessage();
            foreach (string part in r.Body.Split(new[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None))
            {
                int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (head < 0) continue;
                Match name = Regex.Match(part.Substring(0, head), "name=\"([^\"]*)\"(; filename=\"([^\"]*)\")?");
                if (!name.Success) continue;
                if (name.Groups[3].Success) { message.Files.Add(name.Groups[3].Value); continue; }
                string value = part.Substring(head + 4);
                fields[name.Groups[1].Value] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
            }
            string user, password, number, text;
            fields.TryGetValue("username", out user); fields.TryGetValue("password", out password);
            fields.TryGetValue("receiverMobileNo", out number); fields.TryGetValue("message", out text);
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                return Answer(false, "Invalid username or password", 401);
            if (number == null || !Regex.IsMatch(number, "^[1-9][0-9]{10,13}$"))
                return Answer(false, "Invalid receiverMobileNo " + number);
            if (string.IsNullOrWhiteSpace(text) && message.Files.Count == 0)
                return Answer(false, "Nothing to send");
            message.User = user; message.Number = number; message.Text = text;
            lock (Messages) Messages.Add(message);
            return Answer(true, "Message queued for " + number);
        }
    }
}
