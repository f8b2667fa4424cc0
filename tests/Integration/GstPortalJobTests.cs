using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// The GST portal jobs through the running host against the GST provider stand-in: a month's GSTR-1 saved,
    /// its OTP given and filed; a sales invoice's IRN taken from the e-invoice portal. The company's GSTIN and
    /// portal user are saved through the server's own setup operations.
    /// </summary>
    [Collection("Company")]
    public class GstPortalJobTests
    {
        private readonly CompanyFixture company;

        public GstPortalJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void GSTR1_of_the_month_is_saved_at_the_portal_and_filed_with_the_OTP_sent()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The seller's GSTIN starts with state code 27 and the buyer's with 29, so the sale
            // crosses states and the expected tax is IGST only: 1200 on a taxable 10000.
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("29");
            // Element 1 of the array returned for the invoice is its number, which the saved
            // return carries as inum.
            string vno = JobDocuments.SalesInvoice(company, buyer)[1];
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                company.CallOk("ABReportService", "GenerateOTPGSTR1?gstin=" + gstin);
                string otp = router.Gsp.Otps[gstin + "|gstuser"];
                DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                // The period runs from the first of the current month to
                // first.AddMonths(1).AddDays(-1), which is the month's last day whether the month
                // has 28, 29, 30 or 31 days; gt and cur_gt are passed unchanged.
                string period = "gstin=" + gstin + "&from_date=" + first.ToString("yyyy-MM-dd") + "&to_date=" + first.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd") + "&gt=1000000&cur_gt=250000";

                // A successful save answers with a reference whose first three characters are REF.
                Assert.Equal("REF", company.CallOk("ABReportService", "UploadGSTR1?" + period + "&otp=" + otp + "&use_iff=false").Substring(0, 3));
                JObject saved = JObject.Parse(portal.Requests.Single(r => r.Query.Contains("action=RETSAVE")).Body);
                // The buyer's b2b entry must hold exactly one invoice; Single throws if there are
                // none or several.
                JToken sale = saved["b2b"].Single(p => (string)p["ctin"] == buyer)["inv"].Single();
                // fp is the period as MMyyyy, and pos is the buyer's state code taken from the
                // GSTIN.
                Assert.Equal(new object[] { first.ToString("MMyyyy"), vno, "29", 10000.0, 1200.0 },
                    new object[] { (string)saved["fp"], (string)sale["inum"], (string)sale["pos"], (double)sale["itms"][0]["itm_det"]["txval"], (double)sale["itms"][0]["itm_det"]["iamt"] });

                // Filing with an OTP the portal did not send is refused; with the one sent it is filed.
                JObject refused = company.Call("ABDataService", "SubmitAndFileGSTR1?" + period + "&otp=" + (otp == "111111" ? "222222" : "111111"));
                // The wrong OTP was chosen to differ from the one sent, whatever that was, so this
                // check only needs a non-success code and a message that names the OTP.
                Assert.NotEqual((int)APIReturnCode.Success, (int)refused["ReturnCode"]);
                Assert.Contains("OTP", (string)refused["Message"]);
                JObject filed = company.Call("ABDataService", "SubmitAndFileGSTR1?" + period + "&otp=" + otp);
                // The ARN checked here starts with AA, the seller's state code 27 and the filed
                // period.
                Assert.StartsWith("GSTR1 filed for " + first.ToString("MMyyyy") + ", ARN AA27" + first.ToString("MMyyyy"), (string)filed["Message"]);
            }
        }

        [Fact]
        public void EInvoice_IRN_of_a_sales_invoice_is_taken_from_the_portal_once()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string gstin = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("29");
            string[] invoice = JobDocuments.SalesInvoice(company, buyer);
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                // The server answers with one entry for each bill id, so a single quoted id gives
                // exactly one entry.
                JToken answer = JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice[0] + "'"))).Single();
                JObject sent = JObject.Parse(portal.Requests.Single(r => r.Path == "/eicore/v1.03/Invoice").Body);
                Assert.Equal(new object[] { gstin, buyer, invoice[1], "29", 10000.0, 1200.0, 11200.0 },
                    new object[] { (string)sent["SellerDtls"]["Gstin"], (string)sent["BuyerDtls"]["Gstin"], (string)sent["DocDtls"]["No"], (string)sent["BuyerDtls"]["Pos"],
                        (double)sent["ValDtls"]["AssVal"], (double)sent["ValDtls"]["IgstVal"], (double)sent["ValDtls"]["TotInvVal"] });
                DateTime today = DateTime.Today;
                // The financial year runs from April to March. For a year Y, a run from April
                // onwards gives Y-(Y+1 mod 100), and a January to March run gives (Y-1)-(Y mod
                // 100).
                string fy = today.Month >= 4 ? today.Year + "-" + (today.Year + 1) % 100 : (today.Year - 1) + "-" + today.Year % 100;
                string irn;
                using (SHA256 sha = SHA256.Create())
                    irn = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(gstin + fy + "INV" + invoice[1])).Select(b => b.ToString("x2")));
                Assert.Equal(irn, (string)answer["Irn"]);

                // The IRN is kept with the invoice: asking again is refused without asking the portal.
                JObject again = company.Call("ABDataService", "GSPGenerateEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice[0] + "'"));
                Assert.Equal((int)APIReturnCode.Error, (int)again["ReturnCode"]);
                Assert.Contains("IRN already generated: " + irn, (string)again["Message"]);
                // There is still exactly one request on the invoice path, so the server refused
                // the second call on its own.
                Assert.Single(portal.Requests.Where(r => r.Path == "/eicore/v1.03/Invoice"));
            }
        }
    }
}
