using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Shop jobs through the running host: a Shopify store installed from the app's screen, whose pulled orders are
    /// cleared; POS orders kept by the older Shopify screen; a WooCommerce shop connected by its callback, and its new
    /// order webhook.
    /// </summary>
    [Collection("Company")]
    public class ShopJob5Tests
    {
        /// <summary>
        /// Shared by every class in the "Company" collection, so data one test saves is visible to
        /// the others.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// ISO date used as both ends of the Shopify pull window, so only orders created today are
        /// fetched.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public ShopJob5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Pipe-joined enterprise id, company id, user id and "ab038", escaped for a query string;
        /// it is rebuilt on each read.
        /// </summary>
        private string State => Uri.EscapeDataString(company.LoggedIn["enterprise_id"] + "|" + company.CompanyId + "|" + company.LoggedIn["user_id"] + "|ab038");

        [Fact]
        public void Shopify_store_installed_from_the_app_screen_has_its_pulled_orders_cleared()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = new Uri(OutsideServices.Setting(company, "gsp_url")).Authority;
            StandInRouter router = new StandInRouter(TextWriter.Null);
            ShopifyStandIn.Store store = router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            router.Shopify.Apps["DEFAULT_API_KEY"] = "DEFAULT_API_SECRET";
            // Keeps the order id in 8000000000 to 8099999999. For example, a hash of -123456789
            // gives 123456789 % 100000000 = 23456789, so the id is 8023456789 and the order number
            // is 6789.
            long id = 8000000000 + Math.Abs(tag.GetHashCode()) % 100000000;
            store.Orders.Add(new JObject
            {
                ["id"] = id, ["order_number"] = id % 10000, ["created_at"] = DateTime.Today.AddHours(9).ToString("yyyy-MM-ddTHH:mm:ss"), ["email"] = "asha@example.com", ["gateway"] = "manual",
                ["line_items"] = new JArray(new JObject { ["sku"] = "S-" + tag, ["name"] = "Tea 500 g", ["quantity"] = 1, ["price"] = "180.00", ["total_discount"] = "0.00" }),
            });
            using (StandInServer shopify = OutsideServices.Start(company, router))
            {
                // The Host header names the store being approved. Approvals[shop] then holds the
                // callback URL, and its query (split at the first '?' only) is what the UI
                // callback receives.
                router.Shopify.Authorize(new Received { Query = "client_id=DEFAULT_API_KEY&scope=read_products&redirect_uri=http%3A%2F%2F127.0.0.1%2Fcallback&state=" + State, Headers = new NameValueCollection { ["Host"] = shop } });
                company.CallOk("ABDataService", "ShopifyAlignbookIntUICallback?" + router.Shopify.Approvals[shop].Split(new[] { '?' }, 2)[1]);
                company.CallOk("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today);
            }
            // A null result is read as an empty array, so DoesNotContain still works once nothing
            // is pending.
            Func<JArray> pending = () => JArray.Parse(company.CallOk("ABDataService", "GetShopifyPendingOrderForProcess?pending_for=Order&hosting_type=1") ?? "[]");
            Assert.Contains(pending(), o => (string)o["shopify_id"] == id.ToString());

            // An empty id list is refused with a message naming lstOrders.
            Assert.Contains("lstOrders", (string)company.Call("ABDataService", "ClearShopifyOrder", new JArray())["Message"]);
            // Orders are cleared by their Shopify ids given as strings.
            company.CallOk("ABDataService", "ClearShopifyOrder", new JArray(id.ToString()));
            Assert.DoesNotContain(pending(), o => (string)o["shopify_id"] == id.ToString());
        }

        [Fact]
        public void POS_orders_of_the_older_Shopify_screen_are_made_once_and_then_updated()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The Default counter also supplies the party and pos_party of each order.
            string counter = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1");
            // An item of its own: another test's item may be a bundle, whose order takes its parts too.
            string item = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["name"] = "Tea " + tag, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            Func<int, JObject> order = qty => new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["remark"] = "Shopify #" + tag, ["voucher_number"] = new JObject(),
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["counter"] = new JObject { ["id"] = counter },
                ["party"] = new JObject { ["id"] = company.Scalar("select party_id from mst_pos_counter where id = '" + counter + "'") },
                ["pos_party"] = new JObject { ["id"] = company.Scalar("select pos_party_id from mst_pos_counter where id = '" + counter + "'") },
                ["item_detail"] = new JArray(new JObject { ["id"] = Guid.NewGuid().ToString(), ["item"] = new JObject { ["id"] = item }, ["qty"] = qty, ["rate"] = 100, ["amount"] = 100 * qty, ["taxable"] = 100 * qty }),
                ["document_billing_charges"] = new JObject { ["bill_amount"] = 100 * qty, ["bill_value"] = 100 * qty, ["taxable_total"] = 100 * qty },
            };
            // An empty list is refused with a message naming lstDetail.
            Assert.Contains("lstDetail", (string)company.Call("ABDataService", "SaveShopifyOrderOld", new JArray())["Message"]);
            company.CallOk("ABDataService", "SaveShopifyOrderOld", new JArray(order(2)));
            // Holds "id|vno" of the first save, to compare with the row after the second send.
            string made = company.Scalar("select concat(id, '|', vno) from tr_order where company_id = @c and remark = 'Shopify #" + tag + "'");

            // Sent again under the same remark, the order keeps its id and number and takes the new lines.
            company.CallOk("ABDataService", "SaveShopifyOrderOld", new JArray(order(3)));
            // group_concat would join a second order with a comma, so equality proves one row. Its
            // bill amount is 3 × 100 = 300.
            Assert.Equal(made + "|300.000000", company.Scalar("select group_concat(concat(id, '|', vno, '|', bill_amount)) from tr_order where company_id = @c and remark = 'Shopify #" + tag + "'"));
            // Only the qty-3 line remains on the order; the first send's qty-2 line is gone.
            Assert.Equal("3.000000", company.Scalar("select group_concat(qty) from tr_order_detail where vid = '" + made.Split('|')[0] + "'"));
        }

        [Fact]
        public void WooCommerce_shop_connected_by_its_callback_and_its_new_order_webhook_kept_in_the_log()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The shop value is stored as the row's user_id and as Consumer_Key in its config
            // JSON.
            company.CallOk("ABDataService", "WooCommerceFentemexIntergrationCallback?code=c&hmac=h&shop=ck_" + tag + "&state=" + State + "&timestamp=1700000000");
            // The UI variant of the callback also saves exactly one setup row for its shop value.
            company.CallOk("ABDataService", "WooCommerceFentemexIntUICallback?code=c&hmac=h&shop=ck_ui" + tag + "&state=" + State + "&timestamp=1700000000");
            Assert.Equal("ck_" + tag, (string)JObject.Parse(company.Scalar("select config_value from con_setup_integration where company_id = @c and user_id = 'ck_" + tag + "' and int_type = " + (int)global::Integration.AbIntegrationType.WooCommerce))["Consumer_Key"]);
            Assert.Equal("1", company.Scalar("select count(*) from con_setup_integration where company_id = @c and user_id = 'ck_ui" + tag + "'"));
            // A callback whose state names no company is refused.
            Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "WooCommerceFentemexIntergrationCallback?code=c&hmac=h&shop=ck_x" + tag + "&state=broken&timestamp=1")["ReturnCode"]);

            // The shop's new order, posted as WooCommerce posts it, is kept in the day's WooCommerce log.
            string log = Path.Combine(Path.GetDirectoryName(company.Host.Exe), "ABMainServiceErrorLogFilePath", "WooComInfoLogFilePath" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
            // A plain client posts straight to the service URL, as the shop itself would, rather
            // than through the fixture's call.
            using (HttpClient shop = new HttpClient())
            {
                HttpResponseMessage answer = shop.PostAsync(company.Host.BaseUrl + "ABDataService.svc/ABWooComNewOrderWebhook",
                    new StringContent("{\"id\":" + tag.GetHashCode() + ",\"number\":\"W" + tag + "\"}", Encoding.UTF8, "application/json")).Result;
                // The webhook answers with an empty JSON string.
                Assert.Equal("\"\"", answer.Content.ReadAsStringAsync().Result);
            }
            // Polls up to 50 times, 100 ms apart, about 5 seconds, until the day's log holds the
            // order number.
            for (int i = 0; i < 50 && !(File.Exists(log) && File.ReadAllText(log).Contains("W" + tag)); i++) Thread.Sleep(100);
            // The log line is the method name, "##  ##", then the raw posted body.
            Assert.Contains("ABWooComNewOrderWebhook ##  ## {\"id\":" + tag.GetHashCode() + ",\"number\":\"W" + tag + "\"}", File.ReadAllText(log));
        }
    }
}
