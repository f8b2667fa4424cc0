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
    /// A Razorpay payment link of a sales invoice through the running host: the company's Razorpay setup (keys and
    /// the bank its receipts go to) saved through the server, the link made at the Razorpay stand-in, paid there,
    /// and Razorpay's callback (where the paid link sends the customer) marking the bill's link paid with the payment's id
    /// and posting the receipt, as the user who made the link, from the buyer into that bank.
    /// </summary>
    [Collection("Company")]
    public class RazorpayJobTests
    {
        private readonly CompanyFixture company;

        public RazorpayJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Payment_link_is_made_at_razorpay_and_marked_paid_by_its_callback()
        {
            string bank = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = "Razorpay Settlements", ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "RZP01" },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=RazorPay",
                JToken.FromObject(JsonConvert.SerializeObject(new { merchant_id = "M1", api_key = "rzp_test_key", secret_api_key = "rzp_secret", bank_id = bank })));
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "payer@example.com");
            string party = (string)JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice[0]))["party"]["id"];
            Func<double, JObject> link = amount => new JObject { ["bill_id"] = invoice[0], ["vtype"] = (int)AbMenuMaster.SalesInvoice, ["amount"] = amount, ["customer_id"] = party };

            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (StandInServer razorpay = OutsideServices.Start(company, router, "razorpay_url"))
            {
                // Razorpay takes no link under one rupee.
                JObject refused = company.Call("ABDataService", "GenerateRazorPayPaymentLink", link(0.5));
                Assert.NotEqual((int)APIReturnCode.Success, (int)refused["ReturnCode"]);
                Assert.Contains("INR 1.00", (string)refused["Message"]);

                string id = company.CallOk("ABDataService", "GenerateRazorPayPaymentLink", link(11200));
                JObject made = router.Razorpay.Links.Values.Single(l => (string)l["id"] == id);
                Assert.Equal(new object[] { 1120000L, invoice[0], "payer@example.com" }, new object[] { (long)made["amount"], (string)made["reference_id"], (string)made["customer"]["email"] });

                // The customer pays on the link's page and is sent back to the callback, which the server answers.
                using (HttpClient browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    HttpResponseMessage paid = browser.GetAsync((string)made["short_url"]).GetAwaiter().GetResult();
                    string callback = paid.Headers.Location.OriginalString;
                    string query = callback.Substring(callback.IndexOf("RazorPayPaymentLinkPaidCallBack?", StringComparison.Ordinal));
                    Assert.True(browser.GetAsync(company.Host.BaseUrl + "ABDataService.svc/" + query.Replace("|", "%7C")).GetAwaiter().GetResult().IsSuccessStatusCode);
                }
                Assert.Equal((string)made["payment_id"], company.Scalar("select payment_received_id from log_payment_link where company_id = @c and vid = '" + invoice[0] + "' and payment_received = 1"));
                // The payment is received from the buyer into the Razorpay setup's bank, against the invoice.
                Assert.Equal(party + "|" + bank + "|11200.000000", company.Scalar("select concat(party_id, '|', cash_bank_id, '|', total_fc) from tr_payment where company_id = @c and cheque_no = '" + (string)made["payment_id"] + "'"));
            }
        }
    }
}
