// Stand-in for Google's Gemini model (POST gemini_url/v1beta/models/<model>:generateContent?key=<API key>) as the
// server asks it to read a bank statement: the file comes inline (base64) beside the prompt. This stand-in reads a
// statement given as text, one transaction a line: date, CR or DR, amount, cheque no., narration, reference
// (comma-separated; a header line or a line without an amount is passed over), and answers the transactions as the
// prompt asks, a JSON array in candidates[0].content.parts[0].text. A key it does not hold is refused (400
// INVALID_ARGUMENT), and so is a file that is not text.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class GeminiStandIn
    {
        /// <summary>The API keys it takes.</summary>
        public readonly HashSet<string> Keys = new HashSet<string>();

        public static bool Asks(string path)
        {
            return path.StartsWith("/v1beta/models/") && path.EndsWith(":generateContent");
        }

        private static Reply Error(string message)
        {
            return new Reply { Status = 400, Body = JsonConvert.SerializeObject(new { error = new { code = 400, message, status = "INVALID_ARGUMENT" } }) };
        }

        public Reply Handle(Received r)
        {
            string key = (r.Query ?? "").TrimStart('?').Split('&').Where(p => p.StartsWith("key=")).Select(p => System.Uri.UnescapeDataString(p.Substring(4))).FirstOrDefault();
            if (string.IsNullOrEmpty(key) || !Keys.Contains(key))
                return Error("API key not valid. Please pass a valid API key.");
            JToken file = JObject.Parse(r.Body).SelectTokens("contents[*].parts[*].inline_data").FirstOrDefault();
            if (file == null || ((string)file["mime_type"] != "text/plain" && (string)file["mime_type"] != "text/csv"))
                return Error("The file of the request cannot be read.");
            JArray lines = new JArray();
            foreach (string line in Encoding.UTF8.GetString(System.Convert.FromBase64String((string)file["data"])).Split('\n'))
            {
                string[] f = line.Split(',').Select(p => p.Trim()).ToArray();
                double amount;
                if (f.Length < 3 || !double.TryParse(f[2], NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
                    continue;
                lines.Add(new JObject
                {
                    ["txn_date"] = f[0], ["value_date"] = f[0], ["type"] = f[1].ToUpperInvariant() == "CR" ? "CR" : "DR", ["amount"] = amount,
                    ["cheque_no"] = f.Length > 3 ? f[3] : "", ["remark"] = f.Length > 4 ? f[4] : "", ["trans_id"] = f.Length > 5 ? f[5] : "",
                });
            }
            JObject answer = new JObject
            {
                ["candidates"] = new JArray(new JObject { ["content"] = new JObject { ["parts"] = new JArray(new JObject { ["text"] = lines.ToString(Formatting.None) }), ["role"] = "model" }, ["finishReason"] = "STOP" }),
            };
            return new Reply { Body = answer.ToString(Formatting.None) };
        }
    }
}
