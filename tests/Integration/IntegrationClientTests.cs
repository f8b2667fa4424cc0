/*
 * Tests one client each for an SBI bank transfer, a PayTM payment link and Amazon report requests.
 * Each test points the client's static base URL at a StandInServer whose handler builds its reply
 * from the request it receives. It then checks both the recorded request and the
 * IntegrationRetObject the client returned. The base URLs are shared static state, so the fields
 * copy them when the class is built and Dispose puts them back after each test. The Amazon handler
 * also keeps a dictionary that belongs to one test, so that a later status call finds the report
 * created earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Integration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// One client of each kind (a bank, a payment gateway, a marketplace) called through the given
    /// code against a stand-in server on 127.0.0.1 that answers from what it receives.
    /// </summary>
    public class IntegrationClientTests : IDisposable
    {
        readonly string sbiBase = BankIntegration.SBI.BaseURL;
        readonly string paytmStaging = IntegrationBaseURL.PayTMStaging;
        readonly string amazonSpApi = IntegrationBaseURL.AmazonSellingPartner;

        /// <summary>
        /// xUnit builds one instance for each test and disposes it afterwards, so this restores
        /// every base URL the test changed.
        /// </summary>
        public void Dispose()
        {
            BankIntegration.SBI.BaseURL = sbiBase;
            IntegrationBaseURL.PayTMStaging = paytmStaging;
            IntegrationBaseURL.AmazonSellingPartner = amazonSpApi;
        }

        static JObject Parse(string json)
        {
            // DateParseHandling.None keeps date strings exactly as sent, so 2024-04-01T00:00:00Z
            // is compared as text and not turned into a DateTime.
            return JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        /// <summary>
        /// Serializes any object as the reply body, with status 200 unless another is given.
        /// </summary>
        static Reply Json(object o, int status = 200)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(o) };
        }

        // ---- Bank: SBI funds transfer. The bank refuses a transfer without a debit account and
        // otherwise issues a token naming the request reference and amount.
        static Reply SbiBank(Received r)
        {
            // Any other method or path gets a 404, so a request sent to the wrong place fails the
            // test.
            if (r.Method != "POST" || r.Path != "/makeFormPayment") return Json(new { errors = "no such API " + r.Path }, 404);
            JObject b = Parse(r.Body);
            // The refusal comes back with status 200 and the reason in errors, so the client must
            // detect it from the body.
            if (string.IsNullOrEmpty((string)b["debitAccountNumber"])) return Json(new { errors = "debitAccountNumber is required" });
            // With the request from Transfer this gives TOKEN-REF7-100.50.
            return Json(new { access_token = "TOKEN-" + b["reqRefNumber"] + "-" + b["creditMap"][0]["creditAmount"] });
        }

        /// <summary>
        /// Builds the transfer request, where only the debit account varies between the success and
        /// refusal tests.
        /// </summary>
        static BankIntegration.SBI.PaymentTransactionRequest Transfer(string debitAccount)
        {
            return new BankIntegration.SBI.PaymentTransactionRequest
            {
                aggregator_id = "AGG1", debit_Account_Number = debitAccount, credit_Amount = "100.50", req_Refno = "REF7",
                credit_Account_Number = "2222", IFSC = "SBIN0000001", beneficiary_Name = "A Supplier", remarks = "bill 7",
            };
        }

        [Fact]
        public void Bank_transfer_is_posted_to_the_bank_and_its_token_returned()
        {
            using (StandInServer bank = new StandInServer(SbiBank))
            {
                BankIntegration.SBI.BaseURL = bank.BaseUrl + "/";
                IntegrationRetObject ret = BankIntegration.SBI.OtpRequest(Transfer("1111"));

                Received sent = bank.Requests.Single();
                Assert.Equal("POST", sent.Method);
                Assert.StartsWith("application/json", sent.Headers["Content-Type"]);
                JObject body = Parse(sent.Body);
                // The client renames the fields and nests each credit under creditMap[0], and it
                // always asks for an OTP with oTPEnabled Y.
                Assert.Equal("FUNDS_TRANSFER", (string)body["paymentType"]);
                Assert.Equal("1111", (string)body["debitAccountNumber"]);
                Assert.Equal("Y", (string)body["oTPEnabled"]);
                Assert.Equal("2222", (string)body["creditMap"][0]["creditAccountNumber"]);
                Assert.Equal("SBIN0000001", (string)body["creditMap"][0]["IFSCCode"]);
                Assert.Equal("100.50", (string)body["creditMap"][0]["creditAmount"]);

                Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
                // The bank's token comes back in JsonDataTable.
                Assert.Equal("TOKEN-REF7-100.50", ret.JsonDataTable);
            }
        }

        [Fact]
        public void Bank_refusal_comes_back_as_error_with_the_banks_reason()
        {
            using (StandInServer bank = new StandInServer(SbiBank))
            {
                BankIntegration.SBI.BaseURL = bank.BaseUrl + "/";
                IntegrationRetObject ret = BankIntegration.SBI.OtpRequest(Transfer(""));

                Assert.Equal(IntegrationReturnCode.Error, ret.ReturnCode);
                // The message is Error: followed by the bank's errors text, and no data comes
                // back.
                Assert.Equal("Error: debitAccountNumber is required", ret.Message);
                Assert.Null(ret.JsonDataTable);
            }
        }

        // ---- Payment gateway: PayTM payment link. The gateway knows each merchant's key, checks
        // the signature over the body it received, refuses a non-positive amount, and otherwise
        // creates a link named after the merchant's request id.
        const string MerchantId = "MID01", MerchantKey = "k3y-0123456789ab";

        /// <summary>
        /// Checks the merchant id and signature before the amount, so a bad signature is reported
        /// even when the amount is also invalid.
        /// </summary>
        static Reply PayTMGateway(Received r)
        {
            if (r.Path != "/link/create") return Json(new { errors = "no such API " + r.Path }, 404);
            JObject req = Parse(r.Body);
            JObject body = (JObject)req["body"];
            string expected;
            using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes(MerchantKey)))
                expected = Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(body.ToString(Formatting.None))));
            // resultStatus is SUCCESS only for code 200; every other code gives FAILURE.
            Func<string, string, object> result = (code, msg) => new { resultStatus = code == "200" ? "SUCCESS" : "FAILURE", resultCode = code, resultMessage = msg };
            if ((string)body["mid"] != MerchantId || (string)req["head"]["signature"] != expected)
                return Json(new { head = new { }, body = new { resultInfo = result("330", "Checksum provided is invalid") } });
            // The amount arrives as a string and is parsed with the invariant culture, so 250.5
            // reads the same under any locale.
            double amount = double.Parse((string)body["amount"], System.Globalization.CultureInfo.InvariantCulture);
            // Zero or a negative amount is refused with code 400 inside resultInfo, while the HTTP
            // status stays 200.
            if (amount <= 0)
                return Json(new { head = new { }, body = new { resultInfo = result("400", "Invalid amount") } });
            // The link id comes from the merchant request id, so bill B-42 gives LNK-B-42.
            string id = (string)body["merchantRequestId"];
            return Json(new
            {
                head = new { },
                body = new { resultInfo = result("200", "Payment link is created successfully"), linkId = "LNK-" + id, merchantRequestId = id, amount = amount, shortUrl = "http://127.0.0.1/l/" + id, linkType = (string)body["linkType"] }
            });
        }

        static IntegrationRetObject GenerateLink(StandInServer gateway, double amount)
        {
            IntegrationBaseURL.PayTMStaging = gateway.BaseUrl;
            PayTMIntegration.IntegrationSetup setup = new PayTMIntegration.IntegrationSetup { merchant_id = MerchantId, merchant_key = MerchantKey, is_production = false };
            PayTMIntegration.LinkGenerationInput info = new PayTMIntegration.LinkGenerationInput { bill_id = "B-42", amount = amount, linkName = "Bill B-42", customer_mobile = "9000000001" };
            return PayTMIntegration.GenerateLink(setup, info);
        }

        [Fact]
        public void Payment_link_is_signed_sent_and_the_gateways_link_returned()
        {
            using (StandInServer gateway = new StandInServer(PayTMGateway))
            {
                IntegrationRetObject ret = GenerateLink(gateway, 250.5);

                JObject body = (JObject)Parse(gateway.Requests.Single().Body)["body"];
                // The amount is sent as the string 250.5; the flags go as the strings true and
                // false.
                Assert.Equal("250.5", (string)body["amount"]);
                Assert.Equal("FIXED", (string)body["linkType"]);
                Assert.Equal("true", (string)body["sendSms"]);
                Assert.Equal("false", (string)body["sendEmail"]);
                Assert.Equal("B-42", (string)body["invoiceId"]);
                Assert.Equal("9000000001", (string)body["customerContact"]["customerMobile"]);

                Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
                // Message holds the link object, while JsonDataTable holds the gateway's whole
                // reply with head and body.
                JObject link = Parse(ret.Message);
                Assert.Equal("LNK-B-42", (string)link["linkId"]);
                Assert.Equal("http://127.0.0.1/l/B-42", (string)link["shortUrl"]);
                Assert.Equal(250.5, (double)link["amount"]);
                Assert.Equal("LNK-B-42", (string)Parse(ret.JsonDataTable)["body"]["linkId"]);
            }
        }

        [Fact]
        public void Payment_link_refused_by_the_gateway_comes_back_as_error()
        {
            using (StandInServer gateway = new StandInServer(PayTMGateway))
            {
                // An amount of 0 reaches the 400 branch, and the client reports Error: followed by
                // the resultMessage.
                IntegrationRetObject ret = GenerateLink(gateway, 0);

                Assert.Equal(IntegrationReturnCode.Error, ret.ReturnCode);
                Assert.Equal("Error: Invalid amount", ret.Message);
            }
        }

        // ---- Marketplace: Amazon report requests. The marketplace takes a report request with a
        // report type and an array of marketplace ids, and reports it DONE once its start time has
        // passed (queued before that).
        static Reply AmazonReports(Received r, Dictionary<string, JObject> reports)
        {
            // This root serves POST for creating a report and GET root/{id} for its status.
            const string root = "/reports/2021-06-30/reports";
            if (r.Method == "POST" && r.Path == root)
            {
                JObject b = Parse(r.Body);
                // A body without a reportType, or whose marketplaceIds is not a JSON array, is
                // refused with 400.
                if (!(b["marketplaceIds"] is JArray) || string.IsNullOrEmpty((string)b["reportType"]))
                    return Json(new { errors = new[] { new { code = "InvalidInput", message = "reportType and marketplaceIds (array) are required" } } }, 400);
                // Ids count up within the test's dictionary, so the first B2B request gives
                // R1-GET_GST_MTR_B2B_CUSTOM.
                string id = "R" + (reports.Count + 1) + "-" + (string)b["reportType"];
                reports[id] = b;
                return Json(new { reportId = id }, 202);
            }
            if (r.Method == "GET" && r.Path.StartsWith(root + "/"))
            {
                // The report id is the part of the path after the root and its slash.
                string id = r.Path.Substring(root.Length + 1);
                if (!reports.ContainsKey(id)) return Json(new { errors = new[] { new { code = "NotFound", message = id } } }, 404);
                // A report is DONE once its dataStartTime, read as UTC, is at or before now; a
                // start time in the future keeps it IN_QUEUE.
                bool started = DateTime.Parse((string)reports[id]["dataStartTime"], System.Globalization.CultureInfo.InvariantCulture).ToUniversalTime() <= DateTime.UtcNow;
                return started
                    ? Json(new { reportId = id, processingStatus = "DONE", reportDocumentId = "DOC-" + id })
                    : Json(new { reportId = id, processingStatus = "IN_QUEUE" });
            }
            return Json(new { errors = "no such API " + r.Path }, 404);
        }

        [Fact]
        public void Marketplace_report_is_requested_then_found_done()
        {
            // A new dictionary for each test means report numbering starts at R1.
            Dictionary<string, JObject> reports = new Dictionary<string, JObject>();
            using (StandInServer amazon = new StandInServer(r => AmazonReports(r, reports)))
            {
                IntegrationBaseURL.AmazonSellingPartner = amazon.BaseUrl;
                IntegrationRetObject req = AmazonIntegrationNew.ReportRequest(AmazonIntegration.AmazonReportRequestMode.B2B_SalesReport, "2024-04-01T00:00:00Z", "");

                JObject sent = Parse(amazon.Requests.Single().Body);
                Assert.Equal("GET_GST_MTR_B2B_CUSTOM", (string)sent["reportType"]);
                Assert.Equal("2024-04-01T00:00:00Z", (string)sent["dataStartTime"]);
                // With an empty end time the body carries no dataEndTime at all.
                Assert.Null(sent["dataEndTime"]);
                Assert.Equal(new[] { AmazonIntegration.m_MarketPlaceID }, sent["marketplaceIds"].Select(t => (string)t));
                Assert.Equal(IntegrationReturnCode.Ok, req.ReturnCode);
                // The report id comes back in JsonDataTable and is passed unchanged to the status
                // call.
                Assert.Equal("R1-GET_GST_MTR_B2B_CUSTOM", req.JsonDataTable);

                IntegrationRetObject status = AmazonIntegrationNew.GetRequestStatus(req.JsonDataTable);
                // The status call is the second recorded request and uses GET.
                Assert.Equal("GET", amazon.Requests[1].Method);
                Assert.Equal(IntegrationReturnCode.Ok, status.ReturnCode);
                Assert.Equal("DOC-R1-GET_GST_MTR_B2B_CUSTOM", status.JsonDataTable);
            }
        }

        [Fact]
        public void Marketplace_report_not_yet_processed_is_pending_not_ok()
        {
            Dictionary<string, JObject> reports = new Dictionary<string, JObject>();
            using (StandInServer amazon = new StandInServer(r => AmazonReports(r, reports)))
            {
                IntegrationBaseURL.AmazonSellingPartner = amazon.BaseUrl;
                // A start one day ahead, written in UTC with a trailing Z, keeps the report
                // IN_QUEUE when the status is asked.
                string start = DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
                IntegrationRetObject req = AmazonIntegrationNew.ReportRequest(AmazonIntegration.AmazonReportRequestMode.B2C_SalesReport, start, "");
                IntegrationRetObject status = AmazonIntegrationNew.GetRequestStatus(req.JsonDataTable);

                // An unfinished report gives Pending rather than Ok or Error, and its
                // processingStatus comes back as the message.
                Assert.Equal(IntegrationReturnCode.Pending, status.ReturnCode);
                Assert.Equal("IN_QUEUE", status.Message);
            }
        }

        [Fact]
        public void Marketplace_reply_that_is_not_json_is_an_error_not_an_exception()
        {
            // Every request gets an HTML page that repeats its path, so the reply cannot be parsed
            // as JSON.
            using (StandInServer page = new StandInServer(r => new Reply { ContentType = "text/html", Body = "<html><body>Down for maintenance: " + r.Path + "</body></html>" }))
            {
                IntegrationBaseURL.AmazonSellingPartner = page.BaseUrl;
                IntegrationRetObject ret = AmazonIntegrationNew.ReportRequest(AmazonIntegration.AmazonReportRequestMode.B2B_SalesReport, "2024-04-01T00:00:00Z", "");

                Assert.Equal(IntegrationReturnCode.Error, ret.ReturnCode);
                // The message is a fixed prefix followed by the raw reply, and since the reply
                // repeats the path, the next check shows the request reached the reports root.
                Assert.StartsWith("unable to cast in response, Response is <html>", ret.Message);
                Assert.Contains("/reports/2021-06-30/reports", ret.Message);
            }
        }
    }
}
