/*
 * Drives two tax reporting calls through the running host while OutsideServices sends the host's
 * outside calls to a router that records what it receives. The e-invoice test posts a GST invoice,
 * matches the answer to the acknowledgement number the router issued, and expects a duplicate IRN
 * refusal on a repeat. The CBMS test sets the company's PAN, address and CBMS login, reports a
 * sales invoice, and expects a repeat to be answered as already posted with still one bill at the
 * router.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Tax authority jobs through the running host against their stand-ins: an invoice of the LANRERIA ERP registered for
    /// its IRN with LANRERIA's e-invoice login, and a sales bill reported to Nepal's CBMS.
    /// </summary>
    [Collection("Company")]
    public class TaxPortalJob5Tests
    {
        private readonly CompanyFixture company;

        public TaxPortalJob5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void LANRERIA_invoice_gets_its_IRN_once()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The invoice number takes five characters of the seller GSTIN made for this test; the
            // router's IRN record is found by this DocNo.
            string seller = OutsideServices.NewGstin("27"), buyer = OutsideServices.NewGstin("29"), no = "LN/" + seller.Substring(2, 5);
            var invoice = new JObject
            {
                ["Version"] = "1.1", ["TranDtls"] = new JObject { ["TaxSch"] = "GST", ["SupTyp"] = "B2B" },
                ["DocDtls"] = new JObject { ["Typ"] = "INV", ["No"] = no, ["Dt"] = System.DateTime.Today.ToString("dd/MM/yyyy") },
                ["SellerDtls"] = new JObject { ["Gstin"] = seller, ["LglNm"] = "Asha Traders", ["Addr1"] = "1 Mill Road", ["Loc"] = "Pune", ["Pin"] = 411001, ["Stcd"] = "27" },
                ["BuyerDtls"] = new JObject { ["Gstin"] = buyer, ["LglNm"] = "Lake Stores", ["Pos"] = "29", ["Addr1"] = "2 Lake Road", ["Loc"] = "Bengaluru", ["Pin"] = 560001, ["Stcd"] = "29" },
                ["ItemList"] = new JArray(new JObject { ["SlNo"] = "1", ["IsServc"] = "Y", ["HsnCd"] = "847130", ["Qty"] = 2, ["UnitPrice"] = 5000, ["TotAmt"] = 10000,
                    ["AssAmt"] = 10000, ["GstRt"] = 12, ["IgstAmt"] = 1200, ["TotItemVal"] = 11200 }),
                ["ValDtls"] = new JObject { ["AssVal"] = 10000, ["IgstVal"] = 1200, ["TotInvVal"] = 11200 },
            };
            string call = "GSPGenerateEInvoiceForLANRERIA?user_gstin=" + seller + "&company_name=Asha%20Traders&mail_to=&lanreria_einv_user_name=lanreria_einv&lanreria_einv_password=secret";
            // The body is one JSON string whose text is the invoice array: the array is serialized
            // first and that text wrapped as a string token, which Send writes out quoted.
            JToken body = JToken.FromObject(new JArray(invoice).ToString(Formatting.None));
            using (OutsideServices.Start(company, router))
            {
                JToken made = JArray.Parse(company.CallOk("ABDataService", call, body)).Single();
                Assert.Equal(no, (string)made["bill_no"]);
                // The response text must end with the acknowledgement number the router stored for
                // this DocNo, tying the host's answer to what the router issued.
                Assert.EndsWith("acknowledgement " + router.Gsp.Irns.Values.Single(i => (string)i["DocNo"] == no)["AckNo"], (string)made["response"]);
                // The same call and body again; Call rather than CallOk, since this answer is only
                // checked for the duplicate IRN text.
                JObject again = company.Call("ABDataService", call, body);
                Assert.Contains("Duplicate IRN", again.ToString());
            }
        }

        [Fact]
        public void Sales_bill_is_reported_to_CBMS_once()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The router gets the user ird_api with the same password the integration config below
            // saves for the company.
            router.NepalCbms.Users["ird_api"] = "cbms#1";
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            // The basic setup is read, changed in PAN, street address and email, and saved back
            // whole.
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
                // The repeat is told in its data that the bill is already posted, and the router
                // still holds one bill.
                Assert.Contains("Already posted", (string)again["JsonDataTable"]);
                Assert.Single(router.NepalCbms.Bills);
            }
        }
    }
}
