/*
 * Drives the GST filing service jobs end to end through the company fixture's host. A purchase
 * bill and a sales invoice are saved first, then the outside services, a second host and the relay
 * are opened in nested using blocks. The signup, login, captcha, mapping and upload calls must run
 * in this order, because each reads what the one before left in the router's records: sent OTPs,
 * captchas, accounts and imports. Relay is the relay server's handler, and Purchase seeds the bill
 * the GSTR-2 upload must carry. After the blocks close, one more call checks the failure path with
 * nothing listening.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Express GST jobs through the running host against its stand-in: the account signed up with the OTP sent to the
    /// mobile, logged in, a GST portal captcha read to make the Express GST company, the company mapped to the GSTIN,
    /// and the month's GSTR-1 and GSTR-2 workbooks uploaded. This server is not the hosted one, so it relays the
    /// account's calls through the online service (service_url): that service is this same program, here a second
    /// host started from the same build, to which the relay's address hands them on (a host answers one call at a
    /// time on Mono, so the host under test cannot answer its own relay).
    /// </summary>
    [Collection("Company")]
    public class ExpressGstJob5Tests
    {
        private readonly CompanyFixture company;
        /// <summary>
        /// One client is shared by every relayed call; the five-minute timeout leaves the second
        /// host room to finish a slow job before the relay gives up.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        public ExpressGstJob5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Forwards a received call to the second host as a POST with its body as UTF-8 JSON,
        /// keeping path and query. The leading slash is trimmed so the path joins onto BaseUrl. The
        /// host's status code and body come back unchanged as the relay's reply, blocking on
        /// .Result because the handler returns a Reply synchronously.
        /// </summary>
        private static Reply Relay(HostFixture online, Received r)
        {
            HttpResponseMessage answer = Client.PostAsync(online.BaseUrl + r.Path.TrimStart('/') + r.Query, new StringContent(r.Body, Encoding.UTF8, "application/json")).Result;
            return new Reply { Status = (int)answer.StatusCode, Body = answer.Content.ReadAsStringAsync().Result };
        }

        /// <summary>A bill of a registered supplier in Karnataka for one of the laptop services the sales invoice made.</summary>
        private void Purchase(string supplier, string bill)
        {
            // A fresh GUID per call keeps each supplier distinct, and its first six characters
            // make the name readable.
            string vendor = Guid.NewGuid().ToString();
            // The address state is looked up by code 29 in this company's state master, so the
            // bill is inter-state from the company's state 27 GSTIN.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new AbIPartyMaster { id = vendor, name = "Supplier " + vendor.Substring(0, 6), gst = supplier,
                shipping_address_same = true, billing_address = new ABAddressInfo { address = "3 Hill Road", pin = "560001", country = "IN",
                state = company.Scalar("select id from mst_state where company_id = @c and code_no = '29'") } });
            // The bill passed in is stored as ref_no, which is what the GSTR-2 sheet is later
            // searched for; both dates are today so the bill falls in the uploaded month.
            var purchase = new AbIInvoice { id = Guid.NewGuid().ToString(), vdate = DateTime.Today.ToString("yyyy-MM-dd"), ref_no = bill, ref_date = DateTime.Today.ToString("yyyy-MM-dd"), party_gst_no = supplier, gst_type = (int)AbSalesGSTType.B2B };
            purchase.party.id = vendor;
            purchase.warehouse.id = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            purchase.location.id = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // Totals follow the single line below: 5000 taxable at 12% gives 600 tax, so bill
            // value and amount are 5600.
            purchase.document_billing_charges.taxable_total = 5000; purchase.document_billing_charges.tax_amount_total = 600;
            purchase.document_billing_charges.bill_value = purchase.document_billing_charges.bill_amount = 5600;
            var detail = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = 1, rate = 5000, amount = 5000, taxable = 5000 };
            detail.item.id = company.Scalar("select id from mst_item where company_id = @c and name like 'Laptop %' limit 1");
            detail.unit.id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            // The 12% tax code matches the 600 tax set in the totals.
            detail.tax.id = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12");
            detail.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase'");
            detail.warehouse.id = purchase.warehouse.id;
            purchase.item_detail.Add(detail);
            // Dates are serialized in Microsoft date format for this save call.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", JObject.FromObject(purchase,
                new Newtonsoft.Json.JsonSerializer { DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat }));
        }

        [Fact]
        public void Account_signed_up_company_mapped_and_GSTR1_GSTR2_uploaded()
        {
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The mobile is "9" plus the time to the millisecond, ten digits, so each run signs up
            // a new account.
            string gstin = OutsideServices.NewGstin("27"), mobile = "9" + DateTime.Now.ToString("HHmmssfff");
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            // The GSTIN and portal user name go into the basic setup before any outside call,
            // since every later call runs under this company.
            basic["vat_gst_no"] = gstin; basic["gstn_user_name"] = "gstuser"; basic["address"]["address"] = "1 Mill Road"; basic["address"]["email"] = "";
            company.CallOk("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, basic);
            // The second element SalesInvoice returns is kept to find in the GSTR-1 sheet; the
            // bill reference takes the mobile's last six characters so it is unique too.
            string invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"))[1], bill = "SB-" + mobile.Substring(4);
            Purchase(OutsideServices.NewGstin("29"), bill);
            // The usings dispose in reverse order: the relay closes first, then the second host,
            // then the outside services.
            using (OutsideServices.Start(company, router, "expressgst_url"))
            using (HostFixture online = new HostFixture())
            using (new StandInServer(r => Relay(online, r), OutsideServices.Setting(company, "service_url")))
            {
                string id = company.CallOk("ABDataService", "ExpressGST_GetOTPForSignup?mobile_no=" + mobile + "&email=asha%40example.com");
                var setup = new JObject { ["mobile_no"] = mobile, ["email"] = "asha@example.com", ["full_name"] = "Asha Rao", ["password"] = "Secret#123" };
                // A wrong OTP must be refused with a message rather than create the account; Call
                // is used here so the reply's Message can be read.
                JObject wrong = company.Call("ABDataService", "ExpressGST_Signup?otp=000000&otp_verification_id=" + id, setup);
                Assert.Contains("Invalid OTP", (string)wrong["Message"]);
                // The right OTP is read from what the router recorded as sent to this mobile.
                company.CallOk("ABDataService", "ExpressGST_Signup?otp=" + router.ExpressGst.SentOtp[mobile] + "&otp_verification_id=" + id, setup);
                Assert.Equal("Asha Traders", router.ExpressGst.Accounts[mobile].Organization);
                Assert.False(string.IsNullOrEmpty(company.CallOk("ABDataService", "ExpressGST_Login")));

                // JsonDataTable carries the captcha's id and JsonDataTableExtn2 the login token;
                // the captcha text is then looked up by that id in the router.
                JObject captcha = company.Call("ABDataService", "ExpressGST_GetCaptcha");
                string gpc = (string)captcha["JsonDataTable"];
                string express_company = company.CallOk("ABDataService", "ExpressGST_GetCompanyID?gstn_user_name=gstuser&gstn_password=portal1&gpc_id=" + gpc
                    + "&captcha_text=" + router.ExpressGst.Captchas[gpc] + "&login_token=" + captcha["JsonDataTableExtn2"]);
                company.CallOk("ABDataService", "SaveExpressGSTCompanyMapping", new JArray(new JObject { ["express_company"] = express_company, ["gstn"] = gstin }));
                Assert.Contains(express_company, company.CallOk("ABDataService", "GetExpressGSTCompanyMapping"));

                string month = "GSTN=" + gstin + "&year=" + DateTime.Today.Year + "&month=" + DateTime.Today.Month;
                company.CallOk("ABDataService", "ExpressGST_UploadGSTR1?" + month + "&use_iff=false");
                // Single requires the GSTR-1 upload to have made exactly one books import, and it
                // must be filed under the mapped company.
                JObject sales = router.ExpressGst.Accounts[mobile].Imports.Single(i => (string)i["kind"] == "books");
                Assert.Equal(express_company, (string)sales["company_id"]);
                Assert.Contains(sales["sheets"]["b2b"], row => row.Any(cell => (string)cell == invoice));
                company.CallOk("ABDataService", "ExpressGST_UploadGSTR2?" + month);
                // The GSTR-2 upload lands as a gst2a import whose B2B sheet must carry the bill
                // reference.
                JObject purchases = router.ExpressGst.Accounts[mobile].Imports.Single(i => (string)i["kind"] == "gst2a");
                Assert.Contains(purchases["sheets"]["B2B"], row => row.Any(cell => (string)cell == bill));

                // Characters 2 to 11 of a GSTIN are the PAN.
                string pan = gstin.Substring(2, 10);
                Assert.Contains("\"state_code\":\"27\"", company.CallOk("ABDataService", "ExpressGST_GetGSTInfo?pan=" + pan + "&company_gst_number=" + gstin));
            }
            // With the service out of reach the captcha comes back as an Error, not as an exception.
            global::Integration.IntegrationBaseURL.ExpressGST = OutsideServices.Setting(company, "expressgst_url");
            // The servers are disposed by now, so the captcha call finds nothing answering at the
            // configured address.
            Assert.StartsWith("Error: ", global::Integration.ExpressGSTIntegration.Captcha("token").Message);
        }
    }
}
