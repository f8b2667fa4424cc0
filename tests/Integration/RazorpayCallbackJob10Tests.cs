using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using ABGeneral;
using Integration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Where a paid Razorpay link sends the payer: the callback the server gives the link is our own host (the
    /// razorpay_callback_url setting) at ABDataService.SVC, which the host answers, and the link is then paid; an
    /// invoice made by the library's GenerateInvoice sends the payer to the same service's invoice callback.
    /// </summary>
    [Collection("Company")]
    public class RazorpayCallbackJob10Tests
    {
        private readonly CompanyFixture company;

        public RazorpayCallbackJob10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Paid_link_redirects_the_payer_to_the_hosts_SVC_callback()
        {
            string bank = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "Razorpay Callbacks", ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "RZP10" },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=RazorPay",
                JToken.FromObject(JsonConvert.SerializeObject(new { merchant_id = "M1", api_key = "rzp_test_key", secret_api_key = "rzp_secret", bank_id = bank })));
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "payer@example.com");
            string party = (string)JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice[0]))["party"]["id"];
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (StandInServer razorpay = OutsideServices.Start(company, router, "razorpay_url"))
            using (HttpClient browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                string id = company.CallOk("ABDataService", "GenerateRazorPayPaymentLink", new JObject { ["bill_id"] = invoice[0], ["vtype"] = (int)AbMenuMaster.SalesInvoice, ["amount"] = 730.0, ["customer_id"] = party });
                JObject made = router.Razorpay.Links.Values.Single(l => (string)l["id"] == id);
                string location = browser.GetAsync((string)made["short_url"]).GetAwaiter().GetResult().Headers.Location.OriginalString;
                // The redirect names our host (the setting) at ABDataService.SVC; the test's host runs on its own port, so the
                // browser's next request goes to it with the redirect's path and query.
                string host = OutsideServices.Setting(company, "razorpay_callback_url");
                Assert.StartsWith(host + "ABDataService.SVC/RazorPayPaymentLinkPaidCallBack?abid=", location);
                Assert.True(browser.GetAsync(company.Host.BaseUrl + location.Substring(host.Length).Replace("|", "%7C")).GetAwaiter().GetResult().IsSuccessStatusCode);
                Assert.Equal((string)made["payment_id"], company.Scalar("select payment_received_id from log_payment_link where company_id = @c and vid = '" + invoice[0] + "' and payment_received = 1"));
            }
        }

        [Fact]
        public void Paid_invoice_redirects_the_payer_to_the_hosts_invoice_callback_which_logs_it()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), secret = "inv-secret-" + tag;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=RazorPay",
                JToken.FromObject(JsonConvert.SerializeObject(new { merchant_id = "M1", api_key = "rzp_inv_" + tag, secret_api_key = secret, bank_id = "" })));
            string abid = company.CompanyId + "|" + (string)company.LoggedIn["user_id"] + "|" + company.Scalar("select database()") + "|" + (int)AbMenuMaster.SalesInvoice;
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (OutsideServices.Start(company, router, "razorpay_url"))
            using (HttpClient browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                RazorPayIntegration.LinkResponse invoice = RazorPayIntegration.GenerateInvoice(abid, "rzp_inv_" + tag, secret, "", "INV-" + tag, 410.0, "Bill INV-" + tag);
                string location = browser.GetAsync(invoice.short_url).GetAwaiter().GetResult().Headers.Location.OriginalString;
                Assert.StartsWith(RazorPayIntegration.m_RazorPayCallback + "ABDataService.SVC/RazorPayInvoicePaidCallBack?abid=", location);
                // The host's operation takes the company from abid and checks Razorpay's signature with the company's secret; the
                // invoice is no bill's link of the company (none is logged for it), and the paid invoice is kept in the day's log.
                Assert.Equal("\"Invoice not found\"", browser.GetStringAsync(company.Host.BaseUrl + location.Substring(RazorPayIntegration.m_RazorPayCallback.Length).Replace("|", "%7C")).GetAwaiter().GetResult());
                string log = Path.Combine(Path.GetDirectoryName(company.Host.Exe), "ABMainServiceErrorLogFilePath", "InfoLogFilePath" + DateTime.Now.ToString("ddMMyyyy") + ".txt"),
                    line = "RazorPayInvoicePaidCallBack ##  ## ****RazorPay-Invoice-CallBack**** PayID:" + router.Razorpay.Invoices[invoice.id]["payment_id"] + " INV:" + invoice.id;
                for (int i = 0; i < 50 && !(File.Exists(log) && File.ReadAllText(log).Contains(line)); i++) Thread.Sleep(100);
                Assert.Contains(line, File.ReadAllText(log));
            }
        }
    }
}
