// Stand-in for Amazon MWS Reports (POST <amazon_mws_url>/ with Action, Merchant and MWSAuthToken in the signed form) and
// FBA Inventory (POST /FulfillmentInventory/2010-10-01, SellerId), for the sellers of AmazonOrdersStandIn (one MWS
// account across its sections): RequestReport takes a request for a GST sales report (GET_GST_MTR_B2B_CUSTOM or
// _B2C_, with or without MWS's enclosing underscores) of StartDate..EndDate, _SUBMITTED_; the report is made when the
// request is next listed (_DONE_, its GeneratedReportId). Settlement reports (GET_V2_SETTLEMENT_REPORT_DATA_FLAT_FILE_V2)
// are not requested: Amazon makes one at the end of each of the seller's settlements. GetReportRequestList lists the
// requests by id, type and the period they were made in (RequestedFromDate..RequestedToDate), ten a page with a
// NextToken (GetReportRequestListByNextToken); GetReport answers a made report: the sales report's zip (as the Selling
// Partner stand-in makes it: the lines of the period), or the settlement's tab-separated flat file (its summary line,
// then each order's amounts). ListInventorySupply answers the seller's FBA stock updated since QueryStartDateTime.
// An unknown seller or a wrong token is refused (401 AccessDenied), a bad parameter with 400 InvalidParameterValue.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class AmazonMwsStandIn
    {
        const string Settlement = "GET_V2_SETTLEMENT_REPORT_DATA_FLAT_FILE_V2", B2B = "GET_GST_MTR_B2B_CUSTOM", B2C = "GET_GST_MTR_B2C_CUSTOM";
        private readonly Dictionary<string, AmazonOrdersStandIn.Seller> sellers;
        /// <summary>Report requests (ReportRequestId, Merchant, ReportType as asked, StartDate, EndDate, SubmittedDate, ReportProcessingStatus, GeneratedReportId).</summary>
        public readonly List<JObject> Requests = new List<JObject>();
        private readonly Dictionary<string, List<JObject>> pages = new Dictionary<string, List<JObject>>();
        private long next = 50000000000 + new Random().Next(100000000);

        public AmazonMwsStandIn(Dictionary<string, AmazonOrdersStandIn.Seller> sellers)
        {
            this.sellers = sellers;
        }

        public static bool Asks(string path)
        {
            return path == "/" || path == "/FulfillmentInventory/2010-10-01";
        }

        private static Reply Error(int status, string code, string message)
        {
            return new Reply { Status = status, ContentType = "text/xml", Body = new XDocument(new XElement("ErrorResponse", new XElement("Error", new XElement("Type", "Sender"),
                new XElement("Code", code), new XElement("Message", message)))).ToString() };
        }

        private static Reply Xml(string action, params object[] result)
        {
            return new Reply { ContentType = "text/xml", Body = new XDocument(new XElement(action + "Response", new XElement(action + "Result", result),
                new XElement("ResponseMetadata", new XElement("RequestId", Guid.NewGuid().ToString())))).ToString() };
        }

        private static string Time(DateTime at)
        {
            return at.ToString("yyyy-MM-dd'T'HH:mm:ss'+00:00'", CultureInfo.InvariantCulture);
        }

        private static DateTime Day(JToken value)
        {
            return DateTime.ParseExact((string)value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static DateTime Submitted(JObject request)
        {
            return DateTime.Parse((string)request["SubmittedDate"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        private static XElement Info(JObject request)
        {
            return new XElement("ReportRequestInfo", new[] { "ReportRequestId", "ReportType", "StartDate", "EndDate", "Scheduled", "SubmittedDate", "ReportProcessingStatus", "GeneratedReportId" }
                .Where(f => request[f] != null).Select(f => new XElement(f, (string)request[f])));
        }

        public Reply Handle(Received r)
        {
            Dictionary<string, string> form = (r.Body ?? "").Split('&').Where(p => p.Contains("="))
                .ToDictionary(p => Uri.UnescapeDataString(p.Substring(0, p.IndexOf('='))), p => Uri.UnescapeDataString(p.Substring(p.IndexOf('=') + 1)));
            Func<string, string> get = name => form.ContainsKey(name) ? form[name] : null;
            Func<string, DateTime?> time = name => get(name) == null ? (DateTime?)null : DateTime.Parse(get(name), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            string merchant = r.Path == "/" ? get("Merchant") : get("SellerId"), action = get("Action");
            AmazonOrdersStandIn.Seller seller;
            // Only the seller and its MWSAuthToken are checked. The form's Signature,
            // AWSAccessKeyId and Timestamp are ignored, unlike MWS, which refuses a request whose
            // signature does not match (SignatureDoesNotMatch).
            if (merchant == null || !sellers.TryGetValue(merchant, out seller) || seller.AuthToken != get("MWSAuthToken"))
                return Error(401, "AccessDenied", "Access denied for seller " + merchant);
            if (action == "ListInventorySupply")
            {
                if (string.IsNullOrEmpty(get("MarketplaceId")))
                    return Error(400, "InvalidParameterValue", "MarketplaceId is required");
                DateTime since = time("QueryStartDateTime") ?? DateTime.MinValue;
                // With neither SellerSkus nor QueryStartDateTime given, all of the seller's stock
                // is answered, while MWS asks for one of the two. SellerSkus and ResponseGroup are
                // not read at all.
                return Xml(action, new XElement("InventorySupplyList", seller.Inventory.Where(i => i["LastUpdated"] == null
                    || DateTime.Parse((string)i["LastUpdated"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) >= since).Select(i => new XElement("member",
                    new XElement("SellerSKU", (string)i["SellerSKU"]), new XElement("FNSKU", (string)i["FNSKU"]), new XElement("ASIN", (string)i["ASIN"]), new XElement("Condition", "NewItem"),
                    new XElement("TotalSupplyQuantity", (string)i["InStockSupplyQuantity"]), new XElement("InStockSupplyQuantity", (string)i["InStockSupplyQuantity"]),
                    new XElement("EarliestAvailability", new XElement("TimepointType", "Immediately"))))));
            }
            // Amazon's settlements of this seller that have ended are reports made (once each, when they ended).
            foreach (JObject s in seller.Settlements.Where(s => s["ReportRequestId"] == null && Day(s["settlement-end-date"]) < DateTime.UtcNow))
            {
                s["ReportRequestId"] = (next++).ToString();
                Requests.Add(new JObject { ["ReportRequestId"] = s["ReportRequestId"], ["Merchant"] = merchant, ["ReportType"] = "_" + Settlement + "_", ["Scheduled"] = "true",
                    ["StartDate"] = Time(Day(s["settlement-start-date"])), ["EndDate"] = Time(Day(s["settlement-end-date"])), ["SubmittedDate"] = Time(Day(s["settlement-end-date"]).AddHours(1)),
                    ["ReportProcessingStatus"] = "_DONE_", ["GeneratedReportId"] = (next++).ToString(), ["Settlement"] = s["settlement-id"] });
            }
            List<JObject> mine = Requests.Where(q => (string)q["Merchant"] == merchant).ToList();
            if (action == "RequestReport")
            {
                string type = (get("ReportType") ?? "").Trim('_');
                if (type == Settlement)
                    return Error(400, "InvalidParameterValue", "Report type " + get("ReportType") + " cannot be requested: Amazon makes settlement reports");
                if (type != B2B && type != B2C)
                    return Error(400, "InvalidParameterValue", "Invalid ReportType " + get("ReportType"));
                DateTime start = time("StartDate") ?? DateTime.UtcNow.AddDays(-30), end = time("EndDate") ?? DateTime.UtcNow;
                if (end < start)
                    return Error(400, "InvalidParameterValue", "StartDate must be before EndDate");
                JObject request = new JObject { ["ReportRequestId"] = (next++).ToString(), ["Merchant"] = merchant, ["ReportType"] = get("ReportType"), ["StartDate"] = Time(start),
                    ["EndDate"] = Time(end), ["Scheduled"] = "false", ["SubmittedDate"] = Time(DateTime.UtcNow), ["ReportProcessingStatus"] = "_SUBMITTED_" };
                Requests.Add(request);
                return Xml(action, Info(request));
            }
            if (action == "GetReportRequestList" || action == "GetReportRequestListByNextToken")
            {
                List<JObject> listed;
                if (action == "GetReportRequestList")
                {
                    List<string> ids = form.Where(p => p.Key.StartsWith("ReportRequestIdList.Id.")).Select(p => p.Value).ToList();
                    List<string> types = form.Where(p => p.Key.StartsWith("ReportTypeList.Type.")).Select(p => p.Value.Trim('_')).ToList();
                    DateTime from = time("RequestedFromDate") ?? DateTime.UtcNow.AddDays(-90), to = time("RequestedToDate") ?? DateTime.MaxValue;
                    listed = mine.Where(q => (ids.Count == 0 || ids.Contains((string)q["ReportRequestId"])) && (types.Count == 0 || types.Contains(((string)q["ReportType"]).Trim('_'))))
                        .Where(q => ids.Count > 0 || (Submitted(q) >= from && Submitted(q) <= to)).ToList();
                }
                else if (!pages.TryGetValue(get("NextToken") ?? "", out listed))
                    return Error(400, "InvalidParameterValue", "Invalid NextToken");
                // A request is made into its report when it is next looked at.
                foreach (JObject q in listed.Where(q => (string)q["ReportProcessingStatus"] == "_SUBMITTED_"))
                {
                    // A request goes straight from _SUBMITTED_ to _DONE_ the first time it is
                    // listed. MWS processes requests asynchronously, passing through _IN_PROGRESS_
                    // (or ending _CANCELLED_ or _DONE_NO_DATA_).
                    q["ReportProcessingStatus"] = "_DONE_";
                    q["GeneratedReportId"] = (next++).ToString();
                }
                List<object> result = new List<object>();
                // Pages are fixed at ten and any MaxCount in the form is ignored, unlike MWS,
                // whose MaxCount defaults to ten but can go up to a hundred.
                if (listed.Count > 10)
                {
                    string token = Guid.NewGuid().ToString("N");
                    pages[token] = listed.Skip(10).ToList();
                    result.Add(new XElement("NextToken", token));
                }
                result.Add(new XElement("HasNext", listed.Count > 10 ? "true" : "false"));
                result.AddRange(listed.Take(10).Select(Info));
                return Xml(action, result.ToArray());
            }
            if (action == "GetReport")
            {
                JObject made = mine.FirstOrDefault(q => (string)q["GeneratedReportId"] == get("ReportId") && get("ReportId") != null);
                if (made == null)
                    return Error(400, "InvalidParameterValue", "Report " + get("ReportId") + " not found");
                string type = ((string)made["ReportType"]).Trim('_');
                if (type != Settlement)
                    return new Reply { ContentType = "application/octet-stream", Bytes = AmazonReportsStandIn.SalesReport(type, merchant,
                        DateTime.Parse((string)made["StartDate"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).Date,
                        DateTime.Parse((string)made["EndDate"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).Date, seller.SalesLines) };
                return new Reply { ContentType = "text/plain", Body = SettlementFile(seller.Settlements.First(s => (string)s["settlement-id"] == (string)made["Settlement"])) };
            }
            return Error(400, "InvalidParameterValue", "Unknown Action " + action);
        }

        /// <summary>A settlement's flat file: the header, its summary line (dates dd-MM-yyyy, the total of its amounts), then a line for each amount.</summary>
        private static string SettlementFile(JObject s)
        {
            string[] columns = { "settlement-id", "settlement-start-date", "settlement-end-date", "deposit-date", "total-amount", "currency", "transaction-type", "order-id",
                "shipment-id", "marketplace-name", "amount-type", "amount-description", "amount", "posted-date" };
            Func<string, string> date = f => Day(s[f]).ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " UTC";
            JArray lines = s["Lines"] as JArray ?? new JArray();
            decimal total = lines.Sum(l => (decimal)l["amount"]);
            StringBuilder file = new StringBuilder(string.Join("\t", columns) + "\n");
            file.Append(string.Join("\t", (string)s["settlement-id"], date("settlement-start-date"), date("settlement-end-date"), date("deposit-date"),
                total.ToString(CultureInfo.InvariantCulture), "INR", "", "", "", "", "", "", "", "") + "\n");
            foreach (JObject l in lines)
                file.Append(string.Join("\t", (string)s["settlement-id"], "", "", "", "", "INR", (string)l["order-id"] == "" ? "other-transaction" : "Order", (string)l["order-id"],
                    "", "Amazon.in", (string)l["amount-type"], (string)l["amount-description"], ((decimal)l["amount"]).ToString(CultureInfo.InvariantCulture), date("settlement-end-date")) + "\n");
            return file.ToString();
        }
    }
}
