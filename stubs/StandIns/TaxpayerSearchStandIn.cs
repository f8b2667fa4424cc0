// Stand-in for the GST portal's public taxpayer search through the GST provider (GET gsp_url/commonapi/v1.1/search
// ?action=TP&gstin=...): the registration of a GSTIN from the register of taxpayers it holds (a test puts them in:
// legal and trade name, status, registration date dd/MM/yyyy, principal address), answered as the portal does
// (status_cd 1 and data); a GSTIN that fails its check character, or is not registered, is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class TaxpayerSearchStandIn
    {
        /// <summary>Registered taxpayers by GSTIN: lgnm, tradeNam, sts, rgdt, pradr.addr.</summary>
        public readonly Dictionary<string, JObject> Taxpayers = new Dictionary<string, JObject>();

        private static Reply Refuse(string code, string message)
        {
            return new Reply { Body = JsonConvert.SerializeObject(new { status_cd = "0", error = new { error_cd = code, message = message } }) };
        }

        public Reply Handle(Received r)
        {
            Dictionary<string, string> q = (r.Query ?? "").TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First()[1]));
            string gstin;
            if (!q.TryGetValue("action", out gstin) || gstin != "TP")
                return Refuse("SWEB_9035", "Invalid action");
            gstin = q.ContainsKey("gstin") ? q["gstin"] : "";
            if (!GspStandIn.ValidGstin(gstin))
                return Refuse("SWEB_9035", "Invalid GSTIN / UID");
            JObject found;
            if (!Taxpayers.TryGetValue(gstin, out found))
                return Refuse("FO8000", "No records found for the provided GSTIN");
            JObject data = (JObject)found.DeepClone();
            data["gstin"] = gstin;
            return new Reply { Body = new JObject { ["status_cd"] = "1", ["data"] = data }.ToString(Formatting.None) };
        }
    }
}
