// The sign-up part that the Express GST and ExpressTDS stand-ins share (ExpressGstStandIn.cs, ExpressTdsStandIn.cs),
// the two services sharing that protocol: a sign-up OTP sent to the mobile, its verification, the sign-up of an account,
// a login that gives a bearer token, and the account a later call's bearer token stands for.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
    /// <summary>What every account of the two services holds.</summary>
    public class ExpressAccount
    {
        public string Mobile, Password, Name, Organization;
    }

    public sealed class ExpressSignUp<TAccount> where TAccount : ExpressAccount, new()
    {
        /// <summary>Accounts by mobile number.</summary>
        public readonly Dictionary<string, TAccount> Accounts = new Dictionary<string, TAccount>();
        /// <summary>The OTP last sent to each mobile (what its holder would read).</summary>
        public readonly Dictionary<string, string> SentOtp = new Dictionary<string, string>();
        public Action<string> Notify = text => { };
        private readonly Dictionary<string, string[]> otps = new Dictionary<string, string[]>();   // verification id -> mobile, otp
        private readonly Dictionary<string, string> verified = new Dictionary<string, string>();   // verified id -> mobile
        private readonly Dictionary<string, TAccount> tokens = new Dictionary<string, TAccount>();
        private readonly Random random = new Random();
        private readonly string service;
        private readonly Dictionary<string, string[]> required;
        private readonly Func<object, Reply> ok;
        private readonly Func<int, string, Reply> error;

        /// <param name="service">The service's name in the OTP message.</param>
        /// <param name="required">Fields the service requires on a path (the OTP request, the sign-up) besides the mobile and the password.</param>
        /// <param name="ok">The service's answer with data.</param>
        /// <param name="error">The service's refusal (an HTTP status and the reason).</param>
        public ExpressSignUp(string service, Dictionary<string, string[]> required, Func<object, Reply> ok, Func<int, string, Reply> error)
        {
            this.service = service;
            this.required = required;
            this.ok = ok;
            this.error = error;
        }

        /// <summary>
        /// The answer to a sign-up or login path, or the refusal of another path without a known bearer token; null for
        /// another path of a known token, whose account is then in user.
        /// </summary>
        public Reply Handle(string path, Func<string, string> s, Received r, out TAccount user)
        {
            user = null;
            string missing = required.ContainsKey(path) ? required[path].FirstOrDefault(f => s(f) == "") : null;
            if (path == "/auth/send-otp-signup")
            {
                string mobile = s("mobile_no");
                if (mobile.Length != 10 || !mobile.All(char.IsDigit) || missing != null)
                    return error(422, "mobile_no (10 digits)" + (missing == null ? "" : " and " + missing) + " are required");
                if (Accounts.ContainsKey(mobile))
                    return error(422, "mobile_no is already registered");
                string id = NewId(), otp = random.Next(100000, 1000000).ToString();
                otps[id] = new[] { mobile, otp };
                SentOtp[mobile] = otp;
                Notify(service + " sign-up OTP to " + mobile + ": " + otp);
                return ok(new { otp_verification_id = id });
            }
            if (path == "/auth/verify-otp")
            {
                string[] sent;
                if (!otps.TryGetValue(s("otp_verification_id"), out sent) || sent[0] != s("mobile_no") || sent[1] != s("otp"))
                    return error(422, "Invalid OTP");
                otps.Remove(s("otp_verification_id"));
                string id = NewId();
                verified[id] = sent[0];
                return ok(new { otp_verification_id = id });
            }
            if (path == "/auth/signup")
            {
                string mobile;
                if (!verified.TryGetValue(s("otp_verification_id"), out mobile) || mobile != s("mobile_no"))
                    return error(422, "Mobile number not verified");
                if (s("password") == "" || s("password") != s("password_confirmation") || missing != null)
                    return error(422, "password and password_confirmation (the same)" + (missing == null ? "" : " and " + missing) + " are required");
                verified.Remove(s("otp_verification_id"));
                TAccount account = new TAccount { Mobile = mobile, Password = s("password"), Name = s("full_name"), Organization = s("organization_name") };
                Accounts[mobile] = account;
                return ok(new { token = Token(account) });
            }
            if (path == "/auth/login")
            {
                TAccount account;
                if (!Accounts.TryGetValue(s("mobile_no"), out account) || account.Password != s("password"))
                    return error(401, "Invalid mobile number or password");
                return ok(new { token = Token(account) });
            }
            string bearer = (r.Headers == null ? null : r.Headers["Authorization"]) ?? "";
            if (!bearer.StartsWith("Bearer ") || !tokens.TryGetValue(bearer.Substring(7), out user))
                return error(401, "Unauthenticated");
            return null;
        }

        private string Token(TAccount account)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = account;
            return token;
        }

        public static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 12);
        }
    }
}
