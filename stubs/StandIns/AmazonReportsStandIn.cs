// Stand-in for the Amazon Selling Partner API's reports (POST <amazon_selling_partner_url>/reports/2021-06-30/reports with
// reportType, dataStartTime, dataEndTime and marketplaceIds; GET /reports/2021-06-30/reports/<reportId>): a report is
// made for the type, period and marketplaces asked and given its id ({"reportId"}); asked about, it answers its
// type, period and processing status, DONE with its reportDocumentId once made. A request without a report type or
// marketplace is refused with Amazon's error list. A made report's document (GET /reports/2021-06-30/documents/DOC-<id>)
// names the url of its file: a zip holding the seller's GST sales report of the period as CSV
// (GST_MTR_B2B_CUSTOM-<seller>-<from yyyy_MM_dd>-<to>.csv, B2C likewise), the lines given whose Invoice Date
// (dd-MM-yyyy) falls in the period, with the B2B lines those with a Buyer Name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class AmazonReportsStandIn
    {
        /// <summary>Reports made, by reportId.</summary>
        public readonly Dictionary<string, JObject> Reports = new Dictionary<string, JObject>();
        /// <summary>The seller whose account the reports are of, and its sales lines (columns as the GST report names them).</summary>
        public string SellerId = "A1SELLER";
        public readonly List<JObject> SalesLines = new List<JObject>();
        private long next = 50000 + new Random().Next(1000000);

        private static Reply Error(int status, string code, string message)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(new { errors = new[] { new { code, message } } }) };
        }

        /// <summary>A report's file: the zip of its CSV, named as the seller's report of the period.</summary>
        private byte[] File(JObject report)
        {
            return SalesReport((string)report["reportType"], SellerId, DateTime.Parse((string)report["dataStartTime"], CultureInfo.InvariantCulture).Date,
                DateTime.Parse((string)report["dataEndTime"], CultureInfo.InvariantCulture).Date, SalesLines);
        }

        /// <summary>A seller's GST sales report (B2B or B2C) of a period, as the zip of its CSV (MWS's reports are the same files).</summary>
        internal static byte[] SalesReport(string type, string seller, DateTime from, DateTime to, List<JObject> sales)
        {
            List<JObject> lines = sales.Where(l =>
            {
                DateTime at = DateTime.ParseExact((string)l["Invoice Date"], "dd-MM-yyyy", CultureInfo.InvariantCulture);
                return at >= from && at <= to && (type == "GET_GST_MTR_B2B_CUSTOM") == !string.IsNullOrEmpty((string)l["Buyer Name"]);
            }).ToList();
            List<string> columns = lines.SelectMany(l => l.Properties().Select(p => p.Name)).Distinct().ToList();
            // A business report names its buyers' column even when it holds no sale.
            if (type == "GET_GST_MTR_B2B_CUSTOM" && !columns.Contains("Buyer Name"))
                columns.Add("Buyer Name");
            StringBuilder csv = new StringBuilder(string.Join(",", columns.Select(c => "\"" + c + "\"")) + "\n");
            foreach (JObject l in lines)
                csv.Append(string.Join(",", columns.Select(c => "\"" + (string)l[c] + "\"")) + "\n");
            string name = type.Replace("GET_", "").Replace("GST_MTR_B2B_CUSTOM", "GST_MTR_B2B_CUSTOM-").Replace("GST_MTR_B2C_CUSTOM", "GST_MTR_B2C_CUSTOM-");
            name = (name.EndsWith("-") ? name : "") + seller + "-" + from.ToString("yyyy_MM_dd") + "-" + to.ToString("yyyy_MM_dd") + ".csv";
            return Zip(name, Encoding.UTF8.GetBytes(csv.ToString()));
        }

        /// <summary>A zip of one file, stored (not compressed): its local header and data, the central directory and its end.</summary>
        private static byte[] Zip(string name, byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            byte[] file = Encoding.ASCII.GetBytes(name);
            using (MemoryStream zip = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(zip))
            {
                Action<uint, bool> header = (signature, central) =>
                {
                    w.Write(signature);
                    if (central) w.Write((ushort)20);
                    w.Write((ushort)20); w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0x21);
                    w.Write(crc); w.Write((uint)data.Length); w.Write((uint)data.Length); w.Write((ushort)file.Length); w.Write((ushort)0);
                    if (central) { w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0); w.Write((uint)0); w.Write((uint)0); }
                    w.Write(file);
                };
                header(0x04034b50, false);
                w.Write(data);
                long directory = zip.Position;
                header(0x02014b50, true);
                long end = zip.Position;
                w.Write(0x06054b50u); w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)1); w.Write((ushort)1);
                w.Write((uint)(end - directory)); w.Write((uint)directory); w.Write((ushort)0);
                w.Flush();
                return zip.ToArray();
            }
        }

        public Reply Handle(Received r)
        {
            JObject made;
            if (r.Method == "GET" && r.Path.StartsWith("/reports/2021-06-30/documents/DOC-"))
            {
                string doc = r.Path.Substring("/reports/2021-06-30/documents/DOC-".Length), id = doc.EndsWith("/file") ? doc.Substring(0, doc.Length - 5) : doc;
                if (!Reports.TryGetValue(id, out made))
                    return Error(404, "NotFound", "Report document " + doc + " not found");
                if (doc.EndsWith("/file"))
                    return new Reply { ContentType = "application/zip", Bytes = File(made) };
                return new Reply { Body = new JObject { ["reportDocumentId"] = id, ["url"] = "http://" + r.Headers["Host"] + r.Path + "/file" }.ToString(Formatting.None) };
            }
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
                    ["marketplaceIds"] = marketplaces, ["processingStatus"] = "DONE", ["reportDocumentId"] = id, ["createdTime"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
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
