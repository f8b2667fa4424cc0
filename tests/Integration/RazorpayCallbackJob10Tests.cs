using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Where a paid Razorpay link sends the payer: the callback the server gives the link is our own host (the
    /// razorpay_callback_url setting) at ABDataService.SVC, which the host answers, and the link is then paid.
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
    }
}
