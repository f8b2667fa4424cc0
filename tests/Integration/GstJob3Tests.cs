/*
 * Runs GST portal jobs end to end on the shared company. Each test sets a company GSTIN and makes
 * its documents through JobDocuments, then starts the portal server for its router with
 * OutsideServices.Start. It then calls the host's report and data services through the fixture and
 * checks either the request bodies the server recorded or the rows the host wrote. Returns and
 * statements need an OTP first: a GenerateOTP call makes the router hold one under the GSTIN
 * followed by "|gstuser", and the test reads it back and passes it on. The logistic test uses the
 * host alone, with no portal.
 */
using System;
using System.IO;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// GST return jobs through the running host against the GST stand-in: GSTR-4 uploaded and filed, and a
    /// buyer's GSTR-2A and GSTR-2B (what its supplier's GSTR-1 names it in) taken into the company's books.
    /// A company of its own: its returns carry only its own documents (an intra-state purchase of another class
    /// would enter GSTR-4 with the place of supply of the branch's Default state, which the portal refuses).
    /// </summary>
    public class GstJob3Tests : IClassFixture<CompanyFixture>
    {
        /// <summary>
        /// IClassFixture gives every test of this class the same CompanyFixture, so earlier tests'
        /// documents stay in its books. The asserts therefore pick out their own rows by new
        /// GSTINs, ids and voucher numbers.
        /// </summary>
        private readonly CompanyFixture company;

        public GstJob3Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Builds the query text of one calendar month from its first day. to_date is the next
        /// month's first less one day, so a first of a 31-day month runs to the 31st and a first of
        /// a 30-day month to the 30th.
        /// </summary>
        private static string Month(DateTime first)
        {
            return "&from_date=" + first.ToString("yyyy-MM-dd") + "&to_date=" + first.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
        }

        [Fact]
        public void GSTR4_is_uploaded_and_filed_with_the_OTP_sent()
        {
            // The router takes the portal's OTPs and state, read back through Gsp. Its log goes to
            // TextWriter.Null.
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The company GSTIN has state prefix 27 and the buyer's has 29, so the sale is across
            // states.
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27"));
            JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // The GSTR-4 calls take the GSTIN and the current month in one query string, reused
            // for upload and filing.
            string period = "gstin=" + gstin + Month(first);
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                // The OTP is generated through the GSTR-1 call and then read from the router by
                // GSTIN plus "|gstuser". The same OTP is passed to both upload and filing.
                company.CallOk("ABReportService", "GenerateOTPGSTR1?gstin=" + gstin);
                string otp = router.Gsp.Otps[gstin + "|gstuser"];
                company.CallOk("ABReportService", "UploadGSTR4?" + period + "&otp=" + otp);
                // The last RETSAVE request the server recorded is the upload's save body.
                JObject saved = JObject.Parse(portal.Requests.Last(r => r.Query.Contains("action=RETSAVE")).Body);
                // The turnover of the first item must be at least 10000, and the whole save body
                // is the failure message.
                Assert.True((double)saved["txos"]["itms"][0]["trnovr"] >= 10000, saved.ToString());
                // Call rather than CallOk: the whole answer is read so its Message can be checked
                // for the ARN.
                JObject filed = company.Call("ABDataService", "SubmitAndFileGSTR4?" + period + "&otp=" + otp);
                Assert.Contains("ARN", (string)filed["Message"]);
            }
        }

        [Fact]
        public void GSTR2A_and_GSTR2B_of_the_buyer_are_taken_from_the_suppliers_GSTR1()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string seller = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("29");
            // The second element of SalesInvoice's answer is the voucher number, later matched
            // against inum in the statement tables.
            string vno = JobDocuments.SalesInvoice(company, buyer)[1];
            DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            string month = "&month=" + first.Month + "&year=" + first.Year;
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                company.CallOk("ABReportService", "GenerateOTPGSTR1?gstin=" + seller);
                // GSTR-1 must be uploaded before the buyer's GSTR-2A and GSTR-2B calls, because
                // those statements are read back from what was uploaded under the seller's GSTIN.
                company.CallOk("ABReportService", "UploadGSTR1?gstin=" + seller + Month(first) + "&gt=1000000&cur_gt=250000&otp=" + router.Gsp.Otps[seller + "|gstuser"] + "&use_iff=false");

                // The company now books as the buyer: the sale comes back as its inward supply.
                JobDocuments.CompanyGstin(company, buyer);
                company.CallOk("ABReportService", "GenerateOTPGSTR1?gstin=" + buyer);
                company.CallOk("ABDataService", "GetGSTR2A?gst_no=" + buyer + month + "&otp=" + router.Gsp.Otps[buyer + "|gstuser"]);
                // Narrows the rows to this company (the @c parameter), this buyer and seller, and
                // this voucher number, so other tests' rows do not enter the sums.
                string where = " where company_id = @c and gstin = '" + buyer + "' and ctin = '" + seller + "' and inum = '" + vno + "'";
                // Expects the sale's 10000 taxable and 1200 integrated tax, which is 12 % of
                // 10000; the tax is integrated because the states are 27 and 29.
                Assert.Equal("10000|1200", company.Scalar("select concat(round(sum(txval)), '|', round(sum(iamt))) from taxpro_gstr2a" + where));

                company.CallOk("ABReportService", "GenerateOTPGSTR2B?gstin=" + buyer);
                company.CallOk("ABDataService", "GetGSTR2B?gst_no=" + buyer + month + "&otp=" + router.Gsp.Otps[buyer + "|gstuser"]);
                // GSTR-2B also marks the credit as available: max(itcavl) must be Y.
                Assert.Equal("10000|1200|Y", company.Scalar("select concat(round(sum(txval)), '|', round(sum(iamt)), '|', max(itcavl)) from taxpro_gstr2b" + where));

                // A wrong OTP gets no statement.
                JObject refused = company.Call("ABDataService", "GetGSTR2A?gst_no=" + OutsideServices.NewGstin("29") + month + "&otp=000000");
                // The GSTIN is a new one that was never given an OTP.
                Assert.NotEqual((int)APIReturnCode.Success, (int)refused["ReturnCode"]);
            }
        }

        [Fact]
        public void EInvoice_info_of_an_invoice_is_fetched_back_from_the_portal()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("29");
            // Two invoices to the same buyer; only the first is sent for an IRN, so the second is
            // the one the portal knows nothing of.
            string[] invoice = JobDocuments.SalesInvoice(company, buyer), other = JobDocuments.SalesInvoice(company, buyer);
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                // bill_ids takes a quoted id list, here one quoted id, escaped for the query. The
                // answer is an array with a single entry holding the Irn.
                string irn = (string)JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice[0] + "'"))).Single()["Irn"];
                string info = company.CallOk("ABDataService", "GSPUpdateEInvoiceInfo?bill_ids=" + Uri.EscapeDataString("'" + invoice[0] + "'"));
                Assert.Contains(irn, info);
                // The info call looks the IRN up by document details; the request's query must
                // carry the invoice number.
                Assert.Contains(portal.Requests, r => r.Path == "/eicore/v1.03/Invoice/irnbydocdetails" && r.Query.Contains(invoice[1]));
                // An invoice the portal has no IRN for gets none.
                JObject none = company.Call("ABDataService", "GSPUpdateEInvoiceInfo?bill_ids=" + Uri.EscapeDataString("'" + other[0] + "'"));
                // The answer must carry the error code 2283 in its text.
                Assert.Contains("2283", none.ToString());
            }
        }

        [Fact]
        public void Logistic_details_of_invoices_are_updated_in_bulk_and_listed()
        {
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            // The listing period is today alone, with an empty location_id.
            string day = "&from_date=" + DateTime.Today.ToString("yyyy-MM-dd") + "&to_date=" + DateTime.Today.ToString("yyyy-MM-dd") + "&location_id=";
            // The bulk update takes an array of rows by invoice id; here there is one row with
            // vehicle number and mode.
            company.CallOk("ABDataService", "UpdateLogistic?VType=SalesInvoice", new JArray(new JObject { { "id", invoice[0] }, { "vehicle_no", "KA01XY9876" }, { "document_through", "Road" } }));
            JToken listed = JArray.Parse(company.CallOk("ABDataService", "GetLogisticBulkUpdateData?VType=SalesInvoice" + day)).Single(r => (string)r["id"] == invoice[0]);
            // The listed row must show the voucher number with the vehicle and mode just saved.
            Assert.Equal(new[] { invoice[1], "KA01XY9876", "Road" }, new[] { (string)listed["vno"], (string)listed["vehicle_no"], (string)listed["document_through"] });
            // No voucher type: refused.
            Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "GetLogisticBulkUpdateData?VType=FormName_Default" + day)["ReturnCode"]);
        }
    }
}
