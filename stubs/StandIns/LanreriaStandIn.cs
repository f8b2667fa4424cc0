// Stand-in for the LANRERIA ERP's service (at lanreria_service_url: <url>FWDataService.SVC/<operation>, or
// <url>FWDataService/<operation> on localhost), where the server hands the bank deposits ICICI and Axis notify:
// LoginUser (userName, userPassword) gives a session (ID, DefCompany, Division, DataServiceSessionID);
// SaveBankReceipt_FromICICI ({"input": the deposit}) with that session's headers books a bank receipt for a deposit
// with a UTR not booked before and answers ICICI's codes (11 booked, 06 a duplicate UTR). Answers are LANRERIA's
// ServiceRetObject: ReturnCode 8000 (success) or 0, Message, JsonDataTable.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class LanreriaStandIn
    {
        /// <summary>Users (name: password).</summary>
        public readonly Dictionary<string, string> Users = new Dictionary<string, string>();
        /// <summary>The bank receipts booked (the deposits as the server sent them).</summary>
        public readonly List<JObject> Receipts = new List<JObject>();
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();   // session id -> user

        public static bool Asks(string path)
        {
            return path.StartsWith("/FWDataService.SVC/") || path.StartsWith("/FWDataService/");
        }

        private static Reply Answer(bool success, string message, object data = null)
        {
            return new Reply { Body = JsonConvert.SerializeObject(new { ReturnCode = success ? 8000 : 0, Message = message, JsonDataTable = data == null ? null : JsonConvert.SerializeObject(data) }) };
        }

        public Reply Handle(Received r)
        {
            string operation = r.Path.Substring(r.Path.LastIndexOf('/') + 1);
            JObject q = string.IsNullOrEmpty(r.Body) ? new JObject() : JObject.Parse(r.Body);
            if (operation == "LoginUser")
            {
                string password;
                if (!Users.TryGetValue((string)q["userName"] ?? "", out password) || password != (string)q["userPassword"])
                    return Answer(false, "Invalid user name or password");
                string session = Guid.NewGuid().ToString();
                sessions[session] = (string)q["userName"];
                return Answer(true, "", new { ID = Guid.NewGuid(), DefCompany = new { id = Guid.NewGuid() }, Division = new { id = Guid.NewGuid() }, DataServiceSessionID = session });
            }
            if (!sessions.ContainsKey(r.Headers["session_id"] ?? ""))
                return Answer(false, "Session expired, login again");
            if (operation == "SaveBankReceipt_FromICICI")
            {
                JObject deposit = q["input"] as JObject;
                double amount;
                if (deposit == null || string.IsNullOrWhiteSpace((string)deposit["UTR"]) || !double.TryParse((string)deposit["Amount"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out amount) || amount <= 0)
                    return Answer(false, "A deposit needs its UTR and amount");
                if (Receipts.Any(x => (string)x["UTR"] == (string)deposit["UTR"]))
                    return Answer(true, "", new { Response = "Duplicate UTR", Code = "06" });
                Receipts.Add(deposit);
                return Answer(true, "", new { Response = "Success", Code = "11" });
            }
            return new Reply { Status = 404, ContentType = "text/plain", Body = "No LANRERIA operation " + operation };
        }
    }
}
