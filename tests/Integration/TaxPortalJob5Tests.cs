using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>Tax authority jobs through the running host against their stand-ins: a sales bill reported to Nepal's CBMS.</summary>
    [Collection("Company")]
    public class TaxPortalJob5Tests
    {
        private readonly CompanyFixture company;

        public TaxPortalJob5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Sales_bill_is_reported_to_CBMS_once()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.NepalCbms.Users["ird_api"] = "cbms#1";
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            basic["pan"] = "301234567"; basic["address"]["address"] = "1 Mill Road"; basic["address"]["email"] = "";
            company.CallOk("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, basic);
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=NepalCBMS",
                JToken.FromObject(JsonConvert.SerializeObject(new { username = "ird_api", password = "cbms#1" })));
            string[] invoice = JobDocuments.SalesInvoice(company, "");
            using (OutsideServices.Start(company, router, "nepal_cbms_url"))
            {
                company.CallOk("ABDataService", "NepalCBMS?vtype=Sales&bill_ids=" + invoice[0]);
                JObject bill = router.NepalCbms.Bills.Single();
                Assert.Equal(invoice[1], (string)bill["invoice_number"]);
                Assert.Equal(11200, (double)bill["total_sales"]);
                JObject again = company.Call("ABDataService", "NepalCBMS?vtype=Sales&bill_ids=" + invoice[0]);
                Assert.Contains("Already posted", (string)again["JsonDataTable"]);
                Assert.Single(router.NepalCbms.Bills);
            }
        }
    }
}
