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
    /// More GST provider jobs through the running host against the GST stand-in: an e-invoice's IRN cancelled at the
    /// portal (once), an e-way bill cancelled, and a GSTIN checked for e-invoicing.
    /// </summary>
    [Collection("Company")]
    public class GspJob2Tests
    {
        private readonly CompanyFixture company;

        public GspJob2Tests(CompanyFixture company)
        {
            this.company = company;
        }

        private string SetGstin()
        {
            string gstin = OutsideServices.NewGstin("27");
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            basic["vat_gst_no"] = gstin; basic["gstn_user_name"] = "gstuser"; basic["eway_user_name"] = "ewbuser"; basic["eway_password"] = "secret";
            basic["address"]["address"] = "1 Mill Road"; basic["address"]["email"] = "";
            company.CallOk("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, basic);
            return gstin;
        }

        [Fact]
        public void EInvoice_IRN_and_EWay_bill_are_cancelled_at_the_portal()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            string gstin = SetGstin(), buyer = OutsideServices.NewGstin("29");
            router.Gsp.EWayUsers[gstin] = "ewbuser|secret";
            string[] invoice = JobDocuments.SalesInvoice(company, buyer);
            string[] shipped = JobDocuments.SalesInvoice(company, buyer, "", "", sale =>
            {
                sale.logistic.distance = 840; sale.logistic.vehicle_no = "MH12AB1234"; sale.logistic.shipping_mode = (int)AbShippingMode.ByRoad; sale.logistic.destination = "Bengaluru";
            });
            using (StandInServer portal = OutsideServices.Start(company, router))
            {
                Assert.Equal((int)APIReturnCode.Success, (int)company.Call("ABDataService", "GSTNAllowedForEInvoice?user_gstin=" + gstin)["ReturnCode"]);

                string irn = (string)JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice[0] + "'"))).Single()["Irn"];
                string cancel = "GSPCancelEInvoice?bill_ids=" + Uri.EscapeDataString("'" + invoice[0] + "'") + "&CancelReason=" + Uri.EscapeDataString("Wrong entry");
                company.CallOk("ABDataService", cancel);
                Assert.Equal("CNL", (string)router.Gsp.Irns[irn]["Status"]);
                // Cancelled already: the portal refuses it again.
                JObject again = company.Call("ABDataService", cancel);
                Assert.Contains("cancelled already", again.ToString());

                string ewb = (string)JArray.Parse(company.CallOk("ABDataService", "GSPGenerateEWayBill?bill_ids=" + Uri.EscapeDataString("'" + shipped[0] + "'")))[0]["eway_bill_no"];
                company.CallOk("ABDataService", "GSPCancelEWayBill?bill_ids=" + Uri.EscapeDataString("'" + shipped[0] + "'"));
                Assert.Contains(portal.Requests, r => r.Query.Contains("action=CANEWB") && r.Body.Contains(ewb));
            }
        }
    }
}
