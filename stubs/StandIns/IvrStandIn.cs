// Stand-in for the cloud telephony (IVR) provider of a CRM user's click-to-call (the host's ivr_url: POST
// /v1/Accounts/<sid>/Calls/connect, Basic auth with the account's API key and token, a form of From (the agent's phone,
// rung first), To (the number then connected), CallerId (the account's number the call shows), CallType and
// StatusCallback): the call is placed and kept, and answered in the provider's XML, <Response><Call> with Sid,
// ParentCallSid, DateCreated, DateUpdated, AccountSid, To, From, PhoneNumberSid, Status (in-progress), StartTime, EndTime,
// Duration, Price, Direction, AnsweredBy, ForwardedFrom, CallerName, Uri, RecordingUrl. An unknown account or a wrong key
// or token is refused 401, a missing number or a caller id not the account's 400 (<RestException> with the reason).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace StandIns
{
    public sealed class IvrCall
    {
        public string Sid, AccountSid, From, To, CallerId, StatusCallback;
    }

    public sealed class IvrStandIn
    {
        public sealed class Account
        {
            public string ApiKey, ApiToken, CallerId;
        }

        /// <summary>Accounts by their sid.</summary>
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public readonly List<IvrCall> Calls = new List<IvrCall>();

        public static bool Asks(string path)
        {
            return path.StartsWith("/v1/Accounts/") && path.EndsWith("/Calls/connect");
        }

        private static Reply Refused(int status, string message)
        {
            return new Reply { Status = status, ContentType = "application/xml", Body = new XElement("Response", new XElement("RestException",
                new XElement("Status", status), new XElement("Message", message))).ToString(SaveOptions.DisableFormatting) };
        }

        public Reply Handle(Received r)
        {
            string sid = Uri.UnescapeDataString(r.Path.Substring("/v1/Accounts/".Length, r.Path.Length - "/v1/Accounts/".Length - "/Calls/connect".Length));
            string auth = r.Headers["Authorization"] ?? "";
            string[] pair = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
            Account account;
            if (!Accounts.TryGetValue(sid, out account) || pair.Length != 2 || pair[0] != account.ApiKey || pair[1] != account.ApiToken)
                return Refused(401, "Authentication failed for account " + sid);
            Dictionary<string, string> form = (r.Body ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')), p => p.Length < 2 ? "" : Uri.UnescapeDataString(p[1].Replace('+', ' ')));
            Func<string, string> f = name => form.ContainsKey(name) ? form[name].Trim() : "";
            if (f("From") == "" || f("To") == "")
                return Refused(400, "From and To are required");
            if (f("CallerId") != account.CallerId)
                return Refused(400, "CallerId " + f("CallerId") + " is not a number of account " + sid);
            IvrCall call = new IvrCall { Sid = Guid.NewGuid().ToString("N"), AccountSid = sid, From = f("From"), To = f("To"), CallerId = f("CallerId"), StatusCallback = f("StatusCallback") };
            Calls.Add(call);
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            XElement answer = new XElement("Response", new XElement("Call",
                new XElement("Sid", call.Sid), new XElement("ParentCallSid", ""), new XElement("DateCreated", now), new XElement("DateUpdated", now),
                new XElement("AccountSid", sid), new XElement("To", call.To), new XElement("From", call.From), new XElement("PhoneNumberSid", call.CallerId),
                new XElement("Status", "in-progress"), new XElement("StartTime", now), new XElement("EndTime", ""), new XElement("Duration", ""),
                new XElement("Price", ""), new XElement("Direction", "outbound-api"), new XElement("AnsweredBy", ""), new XElement("ForwardedFrom", ""),
                new XElement("CallerName", ""), new XElement("Uri", "/v1/Accounts/" + sid + "/Calls/" + call.Sid), new XElement("RecordingUrl", "")));
            return new Reply { ContentType = "application/xml", Body = answer.ToString(SaveOptions.DisableFormatting) };
        }
    }
}
