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
    /// A GST job of the server through the running host: a registered company's sales invoice to a
    /// buyer in another state gets its e-way bill (ABDataService.GSPGenerateEWayBill) from the GST
    /// provider stand-in, listening where the host's gsp_url setting points. The company's GSTIN
    /// and e-way login, the HSN, item, buyer and invoice are all made through the server's own
    /// operations; only the ids of the masters registration made are read from the database.
    /// </summary>
    [Collection("Company")]
    public class GstJobTests
    {
        private readonly CompanyFixture company;

        public GstJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void EWay_bill_of_a_sales_invoice_is_made_at_the_portal_and_kept_on_the_invoice()
        {
            // A GSTIN of its own each run: the server keeps portal sessions by GSTIN in Redis.
            // The company's GSTIN and e-way login in its basic setup (no e-mail: no mail is sent).
            string own = JobDocuments.CompanyGstin(company, OutsideServices.NewGstin("27")), buyer = OutsideServices.NewGstin("29");
            string invoice = JobDocuments.SalesInvoice(company, buyer, "", "", sale =>
            {
                sale.logistic.distance = 840; sale.logistic.vehicle_no = "MH12AB1234"; sale.logistic.shipping_mode = (int)AbShippingMode.ByRoad; sale.logistic.destination = "Bengaluru";
            })[0];

            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Gsp.EWayUsers[own] = "ewbuser|secret";
            using (StandInServer server = OutsideServices.Start(company, router, "gsp_url"))
            {
                JObject answer = company.Call("ABDataService", "GSPGenerateEWayBill?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"));
                string number = (string)JArray.Parse(CompanyFixture.Ok(answer))[0]["eway_bill_no"];

                // Sent: the login of the company's GSTIN, then the invoice as the portal takes it.
                Assert.Contains("username=ewbuser&ewbpwd=secret", server.Requests[0].Query);
                JObject sent = JObject.Parse(server.Requests.Single(r => r.Query.Contains("action=GENEWAYBILL")).Body);
                JObject shown = JObject.Parse(CompanyFixture.Ok(company.Call("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice)));
                Assert.Equal(new object[] { "INV", (string)shown["voucher_number"]["vno"], own, 27, buyer, 29, 560001, 840, "MH12AB1234" },
                    new object[] { (string)sent["docType"], (string)sent["docNo"], (string)sent["fromGstin"], (int)sent["fromStateCode"], (string)sent["toGstin"],
                        (int)sent["toStateCode"], (int)sent["toPincode"], (int)sent["transDistance"], (string)sent["vehicleNo"] });
                Assert.Equal(new[] { 10000.0, 1200.0, 0.0, 11200.0 }, new[] { (double)sent["totalValue"], (double)sent["igstValue"], (double)sent["cgstValue"], (double)sent["totInvValue"] });
                JToken line = sent["itemList"].Single();
                Assert.Equal("847130|NOS|2|12", line["hsnCode"] + "|" + line["qtyUnit"] + "|" + (double)line["quantity"] + "|" + (double)line["igstRate"]);

                // Made of the answer: the bill's number and validity (840 km: five days) kept on the
                // invoice, so a second request is refused without asking the portal.
                shown = JObject.Parse(CompanyFixture.Ok(company.Call("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice)));
                Assert.Equal(number, (string)shown["logistic"]["eway_bill_no"]);
                Assert.Equal(DateTime.Today.AddDays(4), DateTime.Parse((string)shown["logistic"]["eway_valid_upto"], System.Globalization.CultureInfo.InvariantCulture).Date);
                answer = company.Call("ABDataService", "GSPGenerateEWayBill?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"));
                Assert.Equal((int)APIReturnCode.Error, (int)answer["ReturnCode"]);
                Assert.Contains("E-Way Bill " + number + " already generated", (string)answer["Message"]);
                Assert.Equal(2, server.Requests.Count);
            }
        }
    }
}
