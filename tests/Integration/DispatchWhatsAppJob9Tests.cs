/*
 * Saves packing details for a fresh sales invoice and checks that exactly one WhatsApp message
 * reaches the buyer's number, naming the invoice number, the dispatch batch and the LR number. It
 * then checks that ResendWhatsAppForBatch for the same day sends that same text again. Messages
 * are caught by the router of the local server started under messageautosender_url.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// The dispatch of an invoice's goods told to its buyer on WhatsApp (against the WhatsApp stand-in) when its packing is
    /// saved, and told again for every batch of the day.
    /// </summary>
    [Collection("Company")]
    public class DispatchWhatsAppJob9Tests
    {
        private readonly CompanyFixture company;

        public DispatchWhatsAppJob9Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void A_dispatch_batch_is_told_to_the_buyer_on_WhatsApp_and_told_again_for_the_day()
        {
            // A random 10-digit number starting with 98 lets this buyer's messages be picked out
            // by EndsWith from those of other tests.
            string phone = "98" + new Random().Next(10000000, 99999999), today = DateTime.Today.ToString("yyyy-MM-dd");
            string[] invoice = JobDocuments.SalesInvoice(company, "", "", phone);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (OutsideServices.Start(company, router, "messageautosender_url"))
            {
                company.CallOk("ABDataService", "UpdatePOSInvoicePackingDetail", new JArray(new JObject
                {
                    ["detail_id"] = company.Scalar("select id from tr_invoice_detail where vid = '" + invoice[0] + "'"), ["vid"] = invoice[0], ["qty"] = 2,
                    ["item"] = new JObject { ["id"] = company.Scalar("select item_id from tr_invoice_detail where vid = '" + invoice[0] + "'") },
                    ["lr_no"] = "LR-" + phone, ["transporter"] = new JObject { ["id"] = "" }, ["batch_prefix"] = "W", ["dispatch_date"] = today,
                }));
                // Single also asserts that saving the packing sent exactly one message to this
                // number.
                WhatsAppMessage told = router.WhatsApp.Messages.Single(m => m.Number.EndsWith(phone));
                string batch = company.Scalar("select batch_no from tr_invoice_dispatch where vid = '" + invoice[0] + "'");
                Assert.Contains("invoice " + invoice[1], told.Text);
                Assert.Contains("batch " + batch + ", tracking no LR-" + phone, told.Text);

                company.CallOk("ABDataService", "ResendWhatsAppForBatch?for_date=" + today);
                // The two identical messages are the one sent on save and the resend.
                Assert.Equal(2, router.WhatsApp.Messages.Count(m => m.Number.EndsWith(phone) && m.Text == told.Text));
            }
        }
    }
}
