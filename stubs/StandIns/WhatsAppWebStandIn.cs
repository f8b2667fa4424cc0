// Stand-in for the WhatsApp sender's account service the product sells (the host's whatsapp_web_url, JSON posts under
// /api/customer/): /register opens an account (name, email, mobile, password; its username the email, else the mobile)
// with a channel and a week's trial, answered as the account (id, username, roles with activeUpto, channelIds);
// /channel/link gives the code a mobile scans to link the account's channel (qr_code, empty once a mobile is linked);
// /status gives the account's state (active while its validity lasts, linked, activeUpto); /plan buys a plan for the
// account (customerUsername, plan, note): a billing step, refused as unpaid (402) unless the plan was paid for that user,
// which only a test's own call (Pay) does; a paid plan is used once and extends the account's validity by its days. An
// unknown user, a channel not the account's or an account already open is refused ({"success": false, "message"}).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class WhatsAppWebStandIn
    {
        public sealed class Account
        {
            public string Id, Password, Name, Email, Mobile, ChannelId;
            /// <summary>The last day the account may send (yyyy-MM-dd).</summary>
            public string ActiveUpto;
            /// <summary>Whether a mobile has scanned the channel's code.</summary>
            public bool Linked;
        }

        /// <summary>Accounts by username.</summary>
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        /// <summary>The days of each plan paid, by user and plan; set only by Pay (no path or data file reaches it).</summary>
        private readonly Dictionary<string, int> paid = new Dictionary<string, int>();

        /// <summary>A test's own call: the user has paid for the plan, of so many days.</summary>
        public void Pay(string username, string plan, int days)
        {
            paid[username + "\n" + plan] = days;
        }

        public static bool Asks(string path)
        {
            return path == "/api/customer/register" || path == "/api/customer/channel/link" || path == "/api/customer/status" || path == "/api/customer/plan";
        }

        private static Reply Refused(int status, string message)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(new { success = false, message }) };
        }

        public Reply Handle(Received r)
        {
            JObject q;
            try { q = JObject.Parse(r.Body ?? ""); }
            catch (JsonException) { return Refused(400, "JSON body expected"); }
            Func<string, string> s = name => ((string)q[name] ?? "").Trim();
            Account account;
            if (r.Path == "/api/customer/register")
            {
                string username = s("email") != "" ? s("email") : s("mobile");
                if (username == "" || s("password") == "")
                    return Refused(400, "email or mobile, and password are required");
                if (Accounts.ContainsKey(username))
                    return Refused(409, "An account of " + username + " is already open");
                account = Accounts[username] = new Account
                {
                    Id = Guid.NewGuid().ToString("N"), Password = s("password"), Name = s("name"), Email = s("email"), Mobile = s("mobile"),
                    ChannelId = "ch" + Guid.NewGuid().ToString("N").Substring(0, 10), ActiveUpto = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd"),
                };
                return new Reply
                {
                    Body = JsonConvert.SerializeObject(new
                    {
                        success = true, id = account.Id, username, name = account.Name,
                        roles = new[] { new { name = "CUSTOMER", activeUpto = account.ActiveUpto } }, channelIds = new[] { account.ChannelId },
                    })
                };
            }
            if (!Accounts.TryGetValue(s("customerUsername"), out account))
                return Refused(404, "No customer " + s("customerUsername"));
            if (r.Path == "/api/customer/channel/link")
            {
                if (s("channelId") != account.ChannelId)
                    return Refused(400, "Channel " + s("channelId") + " is not the customer's");
                return new Reply { Body = JsonConvert.SerializeObject(new { success = true, qr_code = account.Linked ? "" : "2@" + account.ChannelId + "," + account.Id }) };
            }
            DateTime upto;
            if (r.Path == "/api/customer/plan")
            {
                int days;
                if (s("plan") == "")
                    return Refused(400, "plan is required");
                string key = s("customerUsername") + "\n" + s("plan");
                if (!paid.TryGetValue(key, out days))
                    return Refused(402, "Plan " + s("plan") + " of " + s("customerUsername") + " is unpaid");
                paid.Remove(key);
                if (!DateTime.TryParseExact(account.ActiveUpto ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out upto) || upto < DateTime.Today)
                    upto = DateTime.Today;
                account.ActiveUpto = upto.AddDays(days).ToString("yyyy-MM-dd");
                return new Reply { Body = JsonConvert.SerializeObject(new { success = true, message = "Plan " + s("plan") + " active until " + account.ActiveUpto }) };
            }
            bool active = DateTime.TryParseExact(account.ActiveUpto ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out upto) && upto >= DateTime.Today;
            return new Reply { Body = JsonConvert.SerializeObject(new { success = true, status = new { active, linked = account.Linked, activeUpto = account.ActiveUpto } }) };
        }
    }
}
