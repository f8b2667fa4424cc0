// Stand-in for Razorpay's IFSC lookup (GET razorpay_ifsc_url/{IFSC}): the branch of a bank's IFSC code from the
// directory of branches it holds (a test puts the branches in), with the bank's name from the code's first four
// letters; a code not in the directory, or not shaped as an IFSC (four letters, a zero, six letters or digits),
// is answered 404 {"error": "Not Found"}.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class IfscStandIn
    {
        private static readonly Dictionary<string, string> banks = new Dictionary<string, string>
        {
            { "HDFC", "HDFC Bank" }, { "ICIC", "ICICI Bank" }, { "SBIN", "State Bank of India" }, { "UTIB", "Axis Bank" }, { "HSBC", "HSBC Bank" }, { "KKBK", "Kotak Mahindra Bank" }, { "PUNB", "Punjab National Bank" },
        };

        /// <summary>Branches by IFSC: BRANCH, ADDRESS, CITY, DISTRICT, STATE, MICR, CONTACT.</summary>
        public readonly Dictionary<string, JObject> Branches = new Dictionary<string, JObject>();

        public static bool Asks(string path)
        {
            return Regex.IsMatch(path, "^/[A-Za-z]{4}0[A-Za-z0-9]{6}$");
        }

        public Reply Handle(Received r)
        {
            string code = r.Path.Substring(1).ToUpperInvariant();
            JObject branch;
            if (!Branches.TryGetValue(code, out branch))
                return new Reply { Status = 404, Body = JsonConvert.SerializeObject(new { error = "Not Found" }) };
            JObject answer = (JObject)branch.DeepClone();
            string bank;
            answer["IFSC"] = code;
            answer["BANKCODE"] = code.Substring(0, 4);
            answer["BANK"] = banks.TryGetValue(code.Substring(0, 4), out bank) ? bank : code.Substring(0, 4);
            foreach (string service in new[] { "NEFT", "RTGS", "IMPS", "UPI" })
                if (answer[service] == null) answer[service] = true;
            return new Reply { Body = answer.ToString(Formatting.None) };
        }
    }
}
