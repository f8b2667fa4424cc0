using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using ABGeneral;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// A GST job of the server through the running host: a registered company's sales invoice to a
    /// buyer in another state gets its e-way bill (ABDataService.GSPGenerateEWayBill) from the GST
    /// provider stand-in, listening where the host's gsp_url setting points. The company, its GSTIN
    /// and e-way login, the HSN, item, buyer and invoice are all made through the server's own
    /// operations; only the ids of the masters registration made are read from the database.
    /// </summary>
    public class GstJobTests : IClassFixture<HostFixture>
    {
        private const string ApiKey = "WEB-API-KEY-PLACEHOLDER", Password = "secret123";
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
        private readonly HostFixture host;
        private JObject headers;
        private string last;

        public GstJobTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void EWay_bill_of_a_sales_invoice_is_made_at_the_portal_and_kept_on_the_invoice()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(), email = "gst." + tag + "@example.com";
            // A GSTIN of its own each run: the server keeps portal sessions by GSTIN in Redis.
            string letters = new string(tag.Take(3).Select(c => (char)('A' + c % 26)).ToArray());
            string own = Gstin("27", "AA" + letters + (1000 + Math.Abs(tag.GetHashCode()) % 9000) + "F");
            string buyer = Gstin("29", "AAACC9999C");
            JObject made = JObject.Parse(Ok(Send("RegistrationService", "RegisterUser", new JObject
            {
                ["email_user_id"] = email, ["password"] = Password, ["title"] = "Ms", ["first_name"] = "Asha", ["last_name"] = "Rao", ["enterprise_name"] = "Seller " + tag,
                ["business_name"] = "Seller Pvt Ltd", ["business_type"] = 1, ["contact_number"] = "9876543210", ["city"] = "Pune", ["state"] = "Maharashtra", ["country"] = "IN",
                ["pincode"] = "411001", ["enterprise_creation_mode"] = (int)ABEnterpriseCreationMode.NORMAL, ["coa_template"] = (int)AbCOATemplate.PROPRIETARY,
            })));
            JObject login = JObject.Parse(ABConvert.DecryptWebRequest(Ok(Send("ABDataService", "LoginUser?login_id=" + Uri.EscapeDataString(email) + "&password=" + Password, null,
                new JObject { ["apikey"] = ApiKey, ["username"] = email, ["password"] = ABConvert.EncryptPassword(Password) }))));
            headers = new JObject { ["apikey"] = ApiKey, ["username"] = email, ["password"] = ABConvert.EncryptPassword(Password), ["enterprise_id"] = login["enterprise_id"],
                ["company_id"] = login["company_id"], ["user_id"] = login["user_id"], ["client_date_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            string company = (string)made["company_id"];

            // The company's GSTIN and e-way login in its basic setup (no e-mail: no mail is sent).
            JObject basic = JObject.Parse(Ok(Send("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company)));
            basic["vat_gst_no"] = own; basic["eway_user_name"] = "ewbuser"; basic["eway_password"] = "secret"; basic["address"]["address"] = "1 Mill Road"; basic["address"]["email"] = "";
            Ok(Send("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + made["enterprise_id"] + "&company_id=" + company, basic));

            string hsn = Guid.NewGuid().ToString(), item = Guid.NewGuid().ToString(), party = Guid.NewGuid().ToString(), invoice = Guid.NewGuid().ToString();
            string tax = Id(company, "select id from mst_tax_code where company_id = @c and rate = 12"), unit = Id(company, "select id from mst_item_unit where company_id = @c and uqc = 'NOS'");
            var classification = new AbIGSTClassification { id = hsn, name = "847130" };
            classification.tax_detail.Add(new AbIGSTClassificationDetail { effective_from = "2024-04-01", tax_code = new AbIIDValue { id = tax } });
            Ok(Send("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", Body(classification)));
            Ok(Send("ABDataService", "SaveUpdate_Item?is_new_mode=true", Body(new AbIItemMaster { id = item, name = "Laptop", stock_unit_id = unit, gst_classification_id = hsn,
                item_group_id = Id(company, "select id from mst_item_group where company_id = @c limit 1") })));
            Ok(Send("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", Body(new AbIPartyMaster { id = party, name = "Buyer Ltd", gst = buyer, shipping_address_same = true,
                billing_address = new ABAddressInfo { address = "2 Lake Road", pin = "560001", country = "IN", state = Id(company, "select id from mst_state where company_id = @c and code_no = '29'") } })));
            var sale = new AbIInvoice { id = invoice, vdate = DateTime.Today.ToString("yyyy-MM-dd"), party_gst_no = buyer, gst_type = (int)AbSalesGSTType.B2B };
            sale.party.id = party;
            sale.location.id = Id(company, "select id from mst_location where company_id = @c and is_default = 1 limit 1");
            sale.logistic.distance = 840; sale.logistic.vehicle_no = "MH12AB1234"; sale.logistic.shipping_mode = (int)AbShippingMode.ByRoad; sale.logistic.destination = "Bengaluru";
            sale.document_billing_charges.taxable_total = 10000; sale.document_billing_charges.tax_amount_total = 1200;
            sale.document_billing_charges.bill_value = sale.document_billing_charges.bill_amount = 11200;
            var detail = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = 2, rate = 5000, amount = 10000, taxable = 10000 };
            detail.item.id = item; detail.unit.id = unit; detail.tax.id = tax;
            detail.posting_gl.id = Id(company, "select id from mst_ledger where company_id = @c and name = 'Sales'");
            sale.item_detail.Add(detail);
            // The laptops are bought first: a sale takes stock, and the company allows no negative stock.
            string vendor = Guid.NewGuid().ToString();
            Ok(Send("ABDataService", "SaveUpdate_Party?master_type=Supplier&is_new_mode=true", Body(new AbIPartyMaster { id = vendor, name = "Vendor Ltd", shipping_address_same = true,
                billing_address = new ABAddressInfo { address = "1 Mill Road", country = "IN" } })));
            var purchase = new AbIInvoice { id = Guid.NewGuid().ToString(), vdate = sale.vdate };
            purchase.party.id = vendor; purchase.location.id = sale.location.id;
            var bought = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = 2, rate = 4000, amount = 8000, taxable = 8000 };
            bought.item.id = item; bought.unit.id = unit; bought.warehouse.id = Id(company, "select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            bought.posting_gl.id = Id(company, "select id from mst_ledger where company_id = @c and name = 'Purchase'");
            purchase.item_detail.Add(bought);
            Ok(Send("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", Body(purchase)));
            Ok(Send("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Body(sale)));

            GspStandIn portal = new GspStandIn();
            portal.EWayUsers[own] = "ewbuser|secret";
            using (StandInServer server = StandInAtGspUrl(portal))
            {
                JObject answer = Send("ABDataService", "GSPGenerateEWayBill?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"));
                string number = (string)JArray.Parse(Ok(answer))[0]["eway_bill_no"];

                // Sent: the login of the company's GSTIN, then the invoice as the portal takes it.
                Assert.Contains("username=ewbuser&ewbpwd=secret", server.Requests[0].Query);
                JObject sent = JObject.Parse(server.Requests.Single(r => r.Query.Contains("action=GENEWAYBILL")).Body);
                JObject shown = JObject.Parse(Ok(Send("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice)));
                Assert.Equal(new object[] { "INV", (string)shown["voucher_number"]["vno"], own, 27, buyer, 29, 560001, 840, "MH12AB1234" },
                    new object[] { (string)sent["docType"], (string)sent["docNo"], (string)sent["fromGstin"], (int)sent["fromStateCode"], (string)sent["toGstin"],
                        (int)sent["toStateCode"], (int)sent["toPincode"], (int)sent["transDistance"], (string)sent["vehicleNo"] });
                Assert.Equal(new[] { 10000.0, 1200.0, 0.0, 11200.0 }, new[] { (double)sent["totalValue"], (double)sent["igstValue"], (double)sent["cgstValue"], (double)sent["totInvValue"] });
                JToken line = sent["itemList"].Single();
                Assert.Equal("847130|NOS|2|12", line["hsnCode"] + "|" + line["qtyUnit"] + "|" + (double)line["quantity"] + "|" + (double)line["igstRate"]);

                // Made of the answer: the bill's number and validity (840 km: five days) kept on the
                // invoice, so a second request is refused without asking the portal.
                shown = JObject.Parse(Ok(Send("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice)));
                Assert.Equal(number, (string)shown["logistic"]["eway_bill_no"]);
                Assert.Equal(DateTime.Today.AddDays(4), DateTime.Parse((string)shown["logistic"]["eway_valid_upto"], System.Globalization.CultureInfo.InvariantCulture).Date);
                answer = Send("ABDataService", "GSPGenerateEWayBill?bill_ids=" + Uri.EscapeDataString("'" + invoice + "'"));
                Assert.Equal((int)APIReturnCode.Error, (int)answer["ReturnCode"]);
                Assert.Contains("E-Way Bill " + number + " already generated", (string)answer["Message"]);
                Assert.Equal(2, server.Requests.Count);
            }
        }

        /// <summary>A whole data class as the client sends it (dates in the service's JSON form).</summary>
        private static JObject Body(object data)
        {
            return JObject.FromObject(data, new Newtonsoft.Json.JsonSerializer { DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat });
        }

        private static string Gstin(string state, string pan)
        {
            return state + pan + "1Z" + GspStandIn.CheckChar(state + pan + "1Z");
        }

        /// <summary>The stand-in where the host's gsp_url points (waiting while another run holds the port).</summary>
        private StandInServer StandInAtGspUrl(GspStandIn portal)
        {
            string config = host.Exe + ".config";
            string url = XDocument.Load(config).Descendants("add").Single(a => (string)a.Attribute("key") == "gsp_url").Attribute("value").Value;
            for (int tries = 0; ; tries++)
            {
                try { return new StandInServer(portal.Handle, url); }
                catch (Exception) when (tries < 60) { Thread.Sleep(5000); }
            }
        }

        /// <summary>The id of a master the company's registration made.</summary>
        private static string Id(string company, string sql)
        {
            using (var con = new MySqlConnection("server=127.0.0.1;user id=abserver;password=abserver;database=ab038;SslMode=None"))
            using (var cmd = new MySqlCommand(sql, con))
            {
                con.Open();
                cmd.Parameters.AddWithValue("@c", company);
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        private JObject Send(string service, string operation, JObject body = null, JObject with = null)
        {
            last = operation;
            var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, host.BaseUrl + service + ".svc/" + operation);
            foreach (var header in with ?? headers ?? new JObject())
            {
                request.Headers.Add(header.Key, (string)header.Value);
            }
            if (body != null)
            {
                request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
            }
            HttpResponseMessage response = Client.SendAsync(request).GetAwaiter().GetResult();
            string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            Assert.True(response.IsSuccessStatusCode, operation + ": HTTP " + (int)response.StatusCode + " " + text);
            return JObject.Parse(text);
        }

        private string Ok(JObject answer)
        {
            Assert.True((int)answer["ReturnCode"] == (int)APIReturnCode.Success, last + ": " + answer);
            return (string)answer["JsonDataTable"];
        }
    }
}
