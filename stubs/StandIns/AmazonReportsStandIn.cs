// Stand-in for the Amazon Selling Partner API's reports (POST <amazon_selling_partner_url>/reports/2021-06-30/reports with
// reportType, dataStartTime, dataEndTime and marketplaceIds; GET /reports/2021-06-30/reports/<reportId>): a report is
// made for the type, period and marketplaces asked and given its id ({"reportId"}); asked about, it answers its
// type, period and processing status, DONE with its reportDocumentId once made. A request without a report type or
// marketplace is refused with Amazon's error list.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class AmazonReportsStandIn
    {
        /// <summary>Reports made, by reportId.</summary>
        public readonly Dictionary<string, JObject> Reports = new Dictionary<string, JObject>();
        private long next = 50000 + new Random().Next(1000000);

        private static Reply Error(int status, string code, string message)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(new { errors = new[] { new { code, message } } }) };
        }

        public Reply Handle(Received r)
        {
            string rest = r.Path.Substring("/reports/2021-06-30/reports".Length).Trim('/');
            if (r.Method == "POST" && rest == "")
            {
                JObject asked;
                try { asked = JObject.Parse(r.Body ?? ""); }
                catch (JsonException) { return Error(400, "InvalidInput", "Request body is not JSON"); }
                JArray marketplaces = asked["marketplaceIds"] as JArray;
                if (string.IsNullOrWhiteSpace((string)asked["reportType"]) || marketplaces == null || marketplaces.Count == 0)
                    return Error(400, "InvalidInput", "reportType and marketplaceIds are required");
                string id = (next++).ToString();
                Reports[id] = new JObject
                {
                    ["reportId"] = id, ["reportType"] = asked["reportType"], ["dataStartTime"] = asked["dataStartTime"], ["dataEndTime"] = asked["dataEndTime"],
                    ["marketplaceIds"] = marketplaces, ["processingStatus"] = "DONE", ["reportDocumentId"] = "DOC-" + id, ["createdTime"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                };
                return new Reply { Status = 202, Body = new JObject { ["reportId"] = id }.ToString(Formatting.None) };
            }
            JObject report;
            if (r.Method == "GET" && Reports.TryGetValue(rest, out report))
                return new Reply { Body = report.ToString(Formatting.None) };
            return Error(404, "NotFound", "Report " + rest + " not found");
        }
    }
}
