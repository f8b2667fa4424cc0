/*
 * Runs three shop jobs through the host's ABDataService and ABConfigurationService calls, with a
 * StandInRouter holding the outside records each job reads. Each test makes its own
 * eight-character tag so its rows stay apart from those of the other tests sharing the company. It
 * seeds the router, runs the host call while a StandInServer is open, and checks the result
 * through later host calls or through SQL read with company.Scalar. The order of steps matters:
 * configuration and items are saved before the pull, and the pull comes before any check of
 * pending or stored rows.
 */
using System;
using System.IO;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Shop jobs through the running host against their stand-ins: the Vinculum warehouse mapping shown; a pulled Vinculum
    /// invoice cleared; an EasyEcom account's products matched to items and its orders pulled as shop orders.
    /// </summary>
    [Collection("Company")]
    public class ShopJob6Tests
    {
        /// <summary>
        /// Shared through the xUnit "Company" collection, so the company and its data outlive a
        /// single test; this is why names and ids carry a per-test tag.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test reads the date when it starts;
        /// the yyyy-MM-dd form is what the from/to query parameters take.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public ShopJob6Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Vinculum_locations_mapped_to_warehouses_are_shown()
        {
            // The first eight hex digits of a fresh GUID tag the mapping's name; the mapped
            // warehouse is the company's default one.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            company.CallOk("ABDataService", "SaveVinculumWarehouseMapping", new JArray(new JObject { ["ab_warehouse"] = new JObject { ["id"] = warehouse }, ["vinculum_warehouse"] = "DC " + tag }));
            JArray shown = JArray.Parse(company.CallOk("ABDataService", "DisplayVinculumWarehouseMapping"));
            // Single throws unless exactly one mapping carries this tag's name, so a duplicated
            // save also fails the test.
            JToken mapped = shown.Single(m => (string)m["VinculumWarehouse"] == "DC " + tag);
            // Id and name are joined with '|' so that one Assert.Equal checks both against the
            // warehouse master.
            Assert.Equal(warehouse + "|" + company.Scalar("select name from mst_warehouse where id = '" + warehouse + "'"), (string)mapped["ABWarehouseID"] + "|" + (string)mapped["ABWarehouseName"]);
        }

        [Fact]
        public void Vinculum_invoice_cleared_by_its_id_is_gone_from_the_pending_list()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // TextWriter.Null discards whatever the router writes to it.
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The time of noon today keeps the invoice inside the today-to-today window of the
            // pull below.
            OutsideServices.Vinculum(company, router, tag).Invoices.Add(new JObject
            {
                ["orderId"] = "K" + tag, ["orderNo"] = "SO-K" + tag, ["status"] = "Shipped complete", ["orderDate"] = DateTime.Today.AddHours(12).ToString("yyyy-MM-dd HH:mm:ss"), ["orderAmount"] = 590,
                ["items"] = new JArray(new JObject { ["lineno"] = "1", ["sku"] = "V-" + tag, ["status"] = "Shipped complete", ["orderQty"] = 2, ["shippedQty"] = 2, ["unitPrice"] = 295 }),
            });
            // The using has no braces, so the server lives only for the pull; the pending-list and
            // clear calls after it go to the host alone.
            using (StandInServer vinculum = OutsideServices.Start(company, router))
                company.CallOk("ABDataService", "PullFromVinculum?vtype=Invoice&from_date=" + today + "&to_date=" + today);
            string header = company.Scalar("select id from vinculum_header where company_id = @c and order_id = 'K" + tag + "'");
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetVinculumPendingInvoiceForProcess")), h => (string)h["id"] == header);

            // The body is an array of header ids, here just the one pulled above.
            company.CallOk("ABDataService", "ClearVinculumInvoice", new JArray(header));
            // The ?? "[]" lets a null reply parse as an empty list, so DoesNotContain still runs
            // when nothing is pending.
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetVinculumPendingInvoiceForProcess") ?? "[]"), h => (string)h["id"] == header);
            // Clearing also removes the header's detail rows, which are looked up by its id in
            // vid.
            Assert.Equal("0", company.Scalar("select count(*) from vinculum_detail where vid = '" + header + "'"));
        }

        [Fact]
        public void EasyEcom_products_are_matched_to_items_and_its_orders_pulled_as_shop_orders()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), key = "ee" + tag;
            // The config is sent as a JSON string that holds the serialized object, not as an
            // object. The router account set up below must carry the same email, password and
            // location key for the login to pass.
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=EasyEcom",
                JToken.FromObject(JsonConvert.SerializeObject(new { api_key = key, email = "shop@example.com", password = "pw" + tag, location_key = "ne" + tag })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The router finds the account by the api_key saved in the config.
            EasyEcomStandIn.Account account = router.EasyEcom.Accounts[key] = new EasyEcomStandIn.Account { Email = "shop@example.com", Password = "pw" + tag, LocationKey = "ne" + tag };
            string item = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = item, ["name"] = "Soap " + tag, ["mrp"] = 60, ["code_config"] = new JObject { ["code"] = "E-" + tag },
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            account.Products.Add(new JObject { ["sku"] = "E-" + tag, ["product_name"] = "Soap 75 g", ["mrp"] = "60.00", ["cost"] = "35.00", ["ean"] = "890" + tag, ["hsn_code"] = "3401" });
            account.Products.Add(new JObject { ["sku"] = "F-" + tag, ["product_name"] = "Shampoo", ["mrp"] = "120.00", ["cost"] = "70.00" });
            // order_id is 91000 plus a value from 0 to 999 taken from the tag's hash.
            account.Orders.Add(new JObject
            {
                ["order_id"] = 91000 + Math.Abs(tag.GetHashCode()) % 1000, ["reference_code"] = "R-" + tag, ["order_date"] = DateTime.Today.AddHours(11).ToString("yyyy-MM-dd HH:mm:ss"),
                ["customer_name"] = "Kiran Shah", ["contact_num"] = "9811122233", ["address_line_1"] = "2 Lake Road", ["city"] = "Pune", ["state"] = "Maharashtra", ["pin_code"] = "411002", ["payment_mode"] = "COD",
                ["suborders"] = new JArray(new JObject { ["sku"] = "E-" + tag, ["productName"] = "Soap 75 g", ["item_quantity"] = 3, ["selling_price"] = "55.00", ["discount"] = "0" }),
            });
            using (StandInServer easyecom = OutsideServices.Start(company, router, "easyecom_url"))
            {
                // The account's products, the one whose SKU is an item's code matched to that item.
                JArray products = JArray.Parse(company.CallOk("ABDataService", "GetItemFromEasyCom"));
                // The matched product reports the item's id, its MRP as a whole number and its EAN
                // as barcode.
                Assert.Equal(item + "|60|890" + tag, (string)products.Single(p => (string)p["sku"] == "E-" + tag)["item_id"] + "|" + (string)products.Single(p => (string)p["sku"] == "E-" + tag)["mrp"] + "|" + (string)products.Single(p => (string)p["sku"] == "E-" + tag)["barcode"]);
                // A product whose SKU is no item's code comes back with an empty item_id rather
                // than being dropped.
                Assert.Equal("", (string)products.Single(p => (string)p["sku"] == "F-" + tag)["item_id"]);

                // The day's orders are kept as shop orders of EasyEcom, pending for an order; pulled again, not twice.
                string period = "?created_at_min=" + today + "%2000:00:00&created_at_max=" + today + "%2023:59:59";
                company.CallOk("ABDataService", "PulleShopOrderFromEasycom" + period);
                company.CallOk("ABDataService", "PulleShopOrderFromEasycom" + period);
                string id = (string)account.Orders[0]["order_id"];
                // After two pulls there must be one row: group_concat would join a second copy
                // with a comma and break the expected text. Decimal columns come back with six
                // places, hence 3.000000.
                Assert.Equal("R-" + tag + "|Kiran Shah|E-" + tag + "|3.000000|55.000000", company.Scalar("select group_concat(concat(order_number, '|', customer_first_name, '|', det_sku, '|', det_fulfillable_quantity, '|', det_price)) from shopify_order where company_id = @c and shop_name = 'EasyEcom' and shopify_id = '" + id + "'"));
                Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetShopifyPendingOrderForProcess?pending_for=Order&hosting_type=Easyecom") ?? "[]"), o => (string)o["shopify_id"] == id);

                // With a login the account does not know, nothing is pulled.
                account.Password = "changed";
                // The failure reply is still returned, and its Message must name the bad
                // credentials: only the router account's password changed, while the saved config
                // keeps the old one.
                Assert.Contains("Invalid credentials", (string)company.Call("ABDataService", "PulleShopOrderFromEasycom" + period)["Message"]);
            }
        }
    }
}
