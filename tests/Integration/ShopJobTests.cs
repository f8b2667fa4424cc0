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
    /// Shop and marketplace jobs through the running host against their stand-ins: a WooCommerce shop's and a Shopify
    /// store's pulled orders made into POS orders at a counter, with their items found by the SKU kept as the item's
    /// mapping code.
    /// </summary>
    [Collection("Company")]
    public class ShopJobTests
    {
        /// <summary>
        /// Shared through the "Company" xUnit collection, so tests of that collection see one
        /// company's data and do not run in parallel with each other.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Run date as yyyy-MM-dd, used as both bounds of each pull period and as voucher dates;
        /// xUnit builds a new instance per test, so each test takes it at its own start.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public ShopJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>An item sold at the MRP given, with the shop's SKU as its mapping code.</summary>
        private string Item(string sku, double mrp, AbItemType type = AbItemType.None)
        {
            string id = Guid.NewGuid().ToString();
            // Sales rate is set equal to MRP, so a shop price below it can only show up as a
            // discount. The unit is the company's first NOS unit and the group its first group,
            // whichever row the database returns first. The single mapping code holds the SKU.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = "Tea " + sku, ["mrp"] = mrp, ["sales_rate"] = mrp, ["type"] = (int)type,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                ["mapping_codes"] = new JArray(new JObject { ["code"] = sku }),
            });
            // The generated id is returned so callers can compare it with order and invoice lines.
            return id;
        }

        /// <summary>Stock of an item: a purchase of qty at 50 from a new supplier.</summary>
        private void Stock(string item, double qty)
        {
            // A new vendor per call, named from the first six characters of its GUID.
            string vendor = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new AbIPartyMaster { id = vendor, name = "Supplier " + vendor.Substring(0, 6),
                shipping_address_same = true, billing_address = new ABAddressInfo { address = "1 Mill Road", pin = "411001", country = "IN",
                    state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } });
            // Dated the day before the run, so the stock is booked earlier than the same-day sales
            // the tests post.
            var purchase = new AbIInvoice { id = Guid.NewGuid().ToString(), vdate = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), gst_type = (int)AbSalesGSTType.B2B };
            purchase.party.id = vendor;
            purchase.location.id = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            purchase.warehouse.id = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            // The chained assignment sets all three totals to qty × 50 with no tax; for example,
            // qty 5 gives 250 each.
            purchase.document_billing_charges.taxable_total = purchase.document_billing_charges.bill_value = purchase.document_billing_charges.bill_amount = qty * 50;
            var line = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = qty, rate = 50, amount = qty * 50, taxable = qty * 50 };
            line.item.id = item; line.warehouse.id = purchase.warehouse.id;
            line.unit.id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            line.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1");
            purchase.item_detail.Add(line);
            // With MicrosoftDateFormat, any DateTime values in the model are written in the
            // \/Date(ticks)\/ form rather than as ISO strings; vdate is already a string.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", JObject.FromObject(purchase,
                new JsonSerializer { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat }));
        }

        /// <summary>
        /// Runs its query again on every use and relies on the company having a counter numbered
        /// 'Default'.
        /// </summary>
        private string Counter => company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'");

        [Fact]
        public void WooCommerce_orders_become_POS_orders_with_their_items_by_SKU()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = "shop-" + tag, key = "ck_" + tag;
            string item = Item("W-" + tag, 300);
            // SerializeObject followed by JToken.FromObject sends the settings as one JSON string
            // value, not as a JSON object. The shop URL is the gsp_url setting, the same value the
            // Shopify tests take their shop host from.
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=WooCommerce",
                JToken.FromObject(JsonConvert.SerializeObject(new { Consumer_Key = key, Consumer_secret = "cs_" + tag, URL = OutsideServices.Setting(company, "gsp_url"), posting_option = 0 })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The chained assignment registers the shop under the consumer key and keeps a
            // reference to it for adding orders; its secret matches the config's Consumer_secret.
            WooCommerceStandIn.Shop store = router.WooCommerce.Shops[key] = new WooCommerceStandIn.Shop { Secret = "cs_" + tag };
            // The tag's hash is folded into 0 to 99,999,999, so first + 1 still fits an int;
            // string hashes can differ between processes, so the ids differ from run to run as
            // well as by tag.
            int first = Math.Abs(tag.GetHashCode()) % 100000000;
            // Each order is "processing" with one line of 3 at price 250 for an item whose MRP is
            // 300, plus 40 shipping; both orders use first as their customer_id.
            Func<int, string, JObject> order = (id, sku) => new JObject
            {
                ["id"] = id, ["number"] = "W" + id, ["status"] = "processing", ["currency"] = "INR", ["date_created"] = DateTime.Today.AddHours(10).ToString("yyyy-MM-ddTHH:mm:ss"),
                ["discount_total"] = "0.00", ["shipping_total"] = "40.00", ["prices_include_tax"] = true, ["customer_id"] = first, ["payment_method_title"] = "Cash on delivery",
                ["billing"] = new JObject { ["first_name"] = "Ravi", ["last_name"] = "Kumar", ["city"] = "Pune", ["state"] = "MH", ["postcode"] = "411001", ["country"] = "IN", ["email"] = "ravi@example.com", ["phone"] = "9812345678" },
                ["shipping"] = new JObject { ["city"] = "Pune", ["state"] = "MH", ["postcode"] = "411001" },
                ["line_items"] = new JArray(new JObject { ["product_id"] = 93, ["variation_id"] = 0, ["sku"] = sku, ["price"] = 250, ["quantity"] = 3, ["subtotal"] = "750.00", ["total"] = "750.00" }),
            };
            // The first order's SKU maps to the item made above; the second uses an SKU no item
            // carries.
            store.Orders.Add(order(first, "W-" + tag));
            store.Orders.Add(order(first + 1, "W-UNKNOWN"));
            using (StandInServer woo = OutsideServices.Start(company, router))
            {
                // Pulls today's orders into the host's pending list, from which the save call
                // below picks orders by their outside ids.
                company.CallOk("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today);
                // Call, not CallOk, so the reply's ReturnCode and JsonDataTable can be checked;
                // the reply as a whole is expected to succeed even though one of the two orders is
                // refused.
                JObject saved = company.Call("ABDataService", "SaveWooCommerceOrder?counter_id=" + Counter + "&shop_name=" + shop + "&save_for=eMenu_MOB_Order",
                    new JArray(first.ToString(), (first + 1).ToString()));
                Assert.True((int)saved["ReturnCode"] == (int)APIReturnCode.Success, saved.ToString());

                // The order is made at the counter, its line at the item's MRP with the shop's lower price as its discount.
                string made = company.Scalar("select id from tr_order where company_id = @c and udf1 = '" + first + "'");
                // ref_no carries the shop's order number, here "W" plus the id, and the POS
                // customer is named from the billing first and last names.
                Assert.Equal("W" + first + "|Ravi Kumar", company.Scalar("select concat(o.ref_no, '|', c.name) from tr_order o inner join mst_pos_customer c on c.id = o.pos_party_id where o.id = '" + made + "'"));
                // Worked from the order: qty 3, rate 300 (the MRP, not the 250 price), and
                // misc1_value (250 − 300) × 3 = −150.
                Assert.Equal(item + "|3.000000|300.000000|-150.000000", company.Scalar("select concat(item_id, '|', qty, '|', rate, '|', misc1_value) from tr_order_detail where vid = '" + made + "'"));

                // The order with an SKU the company has no item for is not made, and says why; a made order is no longer pending.
                Assert.Contains("Invalid SKU W-UNKNOWN", (string)saved["JsonDataTable"]);
                // Pending orders for the eMenu_MOB_Order form, matched by WooCommerce_id compared
                // as a string.
                JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetWooCommercePendingOrderForProcess?pending_for=eMenu_MOB_Order"));
                Assert.DoesNotContain(pending, o => (string)o["WooCommerce_id"] == first.ToString());
                Assert.Contains(pending, o => (string)o["WooCommerce_id"] == (first + 1).ToString());

                // Cleared, it is pending no more.
                company.CallOk("ABDataService", "ClearWooCommerceOrder", new JArray((first + 1).ToString()));
                // ?? "[]" treats a null reply as an empty list, so the check still runs once
                // nothing is pending.
                Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetWooCommercePendingOrderForProcess?pending_for=eMenu_MOB_Order") ?? "[]"), o => (string)o["WooCommerce_id"] == (first + 1).ToString());
            }
        }

        [Fact]
        public void Shopify_orders_become_POS_orders_once_and_only_once()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = new Uri(OutsideServices.Setting(company, "gsp_url")).Authority;
            string item = Item("S-" + tag, 200);
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = shop, auth_token = "shpat_" + tag, posting_option = 0 })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            ShopifyStandIn.Store store = router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            // The id is 6,000,000,000 plus up to 99,999,999, beyond int range, hence long. The
            // order number is its last four digits; for example, 6012345678 gives 5678.
            long id = 6000000000 + Math.Abs(tag.GetHashCode()) % 100000000;
            // One line of 2 at 180 against an item whose MRP is 200.
            store.Orders.Add(new JObject
            {
                ["id"] = id, ["order_number"] = id % 10000, ["created_at"] = DateTime.Today.AddHours(9).ToString("yyyy-MM-ddTHH:mm:ss"), ["email"] = "asha@example.com", ["phone"] = "9812345678", ["gateway"] = "manual",
                ["customer"] = new JObject { ["id"] = id + 7, ["first_name"] = "Asha", ["last_name"] = "Rao" },
                ["billing_address"] = new JObject { ["address1"] = "4 Hill Road", ["city"] = "Pune", ["province"] = "Maharashtra", ["zip"] = "411001", ["country_code"] = "IN" },
                ["line_items"] = new JArray(new JObject { ["sku"] = "S-" + tag, ["name"] = "Tea 500 g", ["quantity"] = 2, ["price"] = "180.00", ["total_discount"] = "0.00" }),
            });
            using (StandInServer shopify = OutsideServices.Start(company, router))
            {
                company.CallOk("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today);
                // Held in a variable so that the second send repeats exactly the same operation.
                string operation = "SaveShopifyOrder?counter_id=" + Counter + "&shop_name=" + shop + "&save_for=Order";
                JObject saved = company.Call("ABDataService", operation, new JArray(id.ToString()));
                // Success with a null JsonDataTable is taken as the order being saved with no
                // per-order messages.
                Assert.True((int)saved["ReturnCode"] == (int)APIReturnCode.Success && saved["JsonDataTable"].Type == JTokenType.Null, saved.ToString());

                // udf1 on the order holds the outside order id, which is how the made order is
                // found.
                string made = company.Scalar("select id from tr_order where company_id = @c and udf1 = '" + id + "'");
                Assert.Equal("Asha Rao|4 Hill Road  Pune Maharashtra 411001", company.Scalar("select concat(c.name, '|', o.billing_address) from tr_order o inner join mst_pos_customer c on c.id = o.pos_party_id where o.id = '" + made + "'"));
                // Worked from the order: qty 2, rate 200 (the MRP), misc1_value (180 − 200) × 2 =
                // −40.
                Assert.Equal(item + "|2.000000|200.000000|-40.000000", company.Scalar("select concat(item_id, '|', qty, '|', rate, '|', misc1_value) from tr_order_detail where vid = '" + made + "'"));
                Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetShopifyPendingOrderForProcess?pending_for=Order&hosting_type=1") ?? "[]"), o => (string)o["shopify_id"] == id.ToString());

                // Sent again, the order is not made twice.
                Assert.Contains("No order is pending", (string)company.Call("ABDataService", operation, new JArray(id.ToString()))["Message"]);
                // Scalar returns the count as text, so "1" shows the second send made no new
                // order.
                Assert.Equal("1", company.Scalar("select count(*) from tr_order where company_id = @c and udf1 = '" + id + "'"));
            }
        }

        [Fact]
        public void A_Shopify_order_of_no_province_has_no_place_of_supply()
        {
            // Same shop host as the test above, but with a new tag, so the config is saved again
            // with a different token.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = new Uri(OutsideServices.Setting(company, "gsp_url")).Authority;
            // A service item; unlike the goods item in the Zoho test, no stock is bought for it.
            Item("P-" + tag, 100, AbItemType.Service);
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = shop, auth_token = "shpat_" + tag, posting_option = 0 })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            // The base here is 5,000,000,000. The phone is "98" plus id % 100000000; for example,
            // id 5012345678 gives 9812345678.
            long id = 5000000000 + Math.Abs(tag.GetHashCode()) % 100000000;
            // The billing address has blank city, province and zip, which is the case under test.
            router.Shopify.Stores[shop].Orders.Add(new JObject
            {
                ["id"] = id, ["order_number"] = id % 10000, ["created_at"] = DateTime.Today.AddHours(10).ToString("yyyy-MM-ddTHH:mm:ss"), ["phone"] = "98" + id % 100000000, ["gateway"] = "manual",
                ["customer"] = new JObject { ["id"] = id + 5, ["first_name"] = "Ravi", ["last_name"] = "Kale" },
                ["billing_address"] = new JObject { ["address1"] = "9 Mall Road", ["city"] = "", ["province"] = "", ["zip"] = "", ["country_code"] = "IN" },
                ["line_items"] = new JArray(new JObject { ["sku"] = "P-" + tag, ["name"] = "Tea", ["quantity"] = 1, ["price"] = "100.00", ["total_discount"] = "0.00" }),
            });
            using (StandInServer shopify = OutsideServices.Start(company, router))
            {
                company.CallOk("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today);
                JObject saved = company.Call("ABDataService", "SaveShopifyOrder?counter_id=" + Counter + "&shop_name=" + shop + "&save_for=Order", new JArray(id.ToString()));
                // The same success check as the Shopify test above: success and no per-order
                // messages.
                Assert.True((int)saved["ReturnCode"] == (int)APIReturnCode.Success && saved["JsonDataTable"].Type == JTokenType.Null, saved.ToString());
            }
            // Before, a blank province was registration's "Default" state (99): the order's place of supply and its new customer's state.
            Assert.Equal("-|-", company.Scalar("select concat(ifnull((select name from mst_state where id = o.place_of_supply_id), '-'), '|', ifnull((select name from mst_state where id = c.state_id), '-')) " +
                " from tr_order o join mst_pos_customer c on c.id = o.pos_party_id where o.company_id = @c and o.udf1 = '" + id + "'"));
        }

        [Fact]
        public void Zoho_invoices_and_payments_of_a_day_are_posted_with_their_customers_items_and_ledgers()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), org = "6" + Math.Abs(tag.GetHashCode()) % 100000000, token = "1000." + tag;
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The organization holds the contacts, items, invoices and payments the host pulls.
            ZohoBooksStandIn.Organization books = router.ZohoBooks.Organizations[org] = new ZohoBooksStandIn.Organization { Token = token };
            books.Contacts.Add(new JObject
            {
                ["contact_id"] = "C" + tag, ["contact_name"] = "Zoho Buyer " + tag, ["company_name"] = "Zoho Buyer " + tag, ["contact_type_formatted"] = "Customer", ["status"] = "active", ["email"] = "buyer@example.com",
                ["billing_address"] = new JObject { ["address"] = "9 Park Street", ["city"] = "Pune", ["state"] = "Maharashtra", ["zip"] = "411001", ["country"] = "India" },
                ["shipping_address"] = new JObject { ["address"] = "9 Park Street", ["city"] = "Pune", ["state"] = "Maharashtra", ["zip"] = "411001", ["country"] = "India" },
            });
            // Rate 500 with zero tax, so the invoice below comes to 2 × 500 = 1000.
            books.Items.Add(new JObject { ["item_id"] = "I" + tag, ["name"] = "Zoho Tea " + tag, ["status"] = "active", ["rate"] = 500, ["unit"] = "NOS", ["tax_percentage"] = 0, ["account_id"] = "A1" + tag, ["account_name"] = "Sales",
                ["item_tax_preferences"] = new JArray(new JObject { ["tax_specification"] = "intra", ["tax_percentage"] = 0 }) });
            books.Invoices.Add(new JObject
            {
                ["invoice_id"] = "V" + tag, ["type"] = "invoice", ["invoice_number"] = "INV-" + tag, ["date"] = today, ["due_date"] = today, ["customer_id"] = "C" + tag, ["customer_name"] = "Zoho Buyer " + tag,
                ["currency_code"] = "INR", ["exchange_rate"] = 1, ["is_inclusive_tax"] = false, ["sub_total"] = 1000, ["tax_total"] = 0, ["total"] = 1000,
                ["billing_address"] = new JObject { ["address"] = "9 Park Street" }, ["shipping_address"] = new JObject { ["address"] = "9 Park Street" },
                ["line_items"] = new JArray(new JObject { ["item_id"] = "I" + tag, ["name"] = "Zoho Tea " + tag, ["rate"] = 500, ["quantity"] = 2, ["unit"] = "NOS", ["tax_percentage"] = 0, ["item_total"] = 1000, ["account_id"] = "A1" + tag, ["account_name"] = "Sales" }),
            });
            // The payment applies the whole 1000 to the invoice, leaving no unused amount; its
            // account_name is what the bank ledger below is matched by.
            books.Payments.Add(new JObject
            {
                ["payment_id"] = "P" + tag, ["payment_number"] = "PAY-" + tag, ["date"] = today, ["customer_id"] = "C" + tag, ["customer_name"] = "Zoho Buyer " + tag, ["amount"] = 1000, ["currency_code"] = "INR", ["exchange_rate"] = 1,
                ["account_id"] = "B" + tag, ["account_name"] = "Zoho Bank " + tag, ["unused_amount"] = 0, ["bank_charges"] = 0,
                ["invoices"] = new JArray(new JObject { ["invoice_id"] = "V" + tag, ["invoice_number"] = "INV-" + tag, ["date"] = today, ["due_date"] = today, ["amount_applied"] = 1000 }),
            });
            using (StandInServer zoho = OutsideServices.Start(company, router, "zoho_books_url"))
            {
                // The token goes as "Zoho-oauthtoken <token>", escaped because it contains a
                // space.
                string query = "?from_date=" + today + "&to_date=" + today + "&organization_id=" + org + "&auth_token=" + Uri.EscapeDataString("Zoho-oauthtoken " + token);
                // A blank organization_id is refused with a message before anything is pulled.
                Assert.Contains("Organization ID can not be blank", (string)company.Call("ABDataService", "PostZohoBills?from_date=" + today + "&to_date=" + today + "&organization_id=&auth_token=" + token)["Message"]);

                // The customer and the item are made and linked; the invoice of goods not in stock is not posted, and says why.
                JObject bills = company.Call("ABDataService", "PostZohoBills" + query);
                // The first post refuses the invoice because the item has no stock yet.
                Assert.Contains("Insufficient Item Balance", (string)bills["JsonDataTable"]);
                // The item made by that first post is found by its name.
                string item = company.Scalar("select id from mst_item where company_id = @c and name = 'Zoho Tea " + tag + "'");
                // Buys 5 at 50, enough for the invoice's 2.
                Stock(item, 5);

                // Posting the same period again now makes the invoice; con_zoho_mapping links the
                // outside invoice id to the company's invoice id.
                bills = company.Call("ABDataService", "PostZohoBills" + query);
                string party = company.Scalar("select id from mst_party where company_id = @c and name = 'Zoho Buyer " + tag + "'");
                string invoice = company.Scalar("select ab_id from con_zoho_mapping where company_id = @c and zoho_id = 'V" + tag + "'");
                // The invoice is to the made customer for 1000, with the pulled item on its line.
                Assert.Equal(party + "|1000.000000|" + item, company.Scalar("select concat(i.party_id, '|', i.bill_amount, '|', d.item_id) from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id where i.id = '" + invoice + "'"));

                // The bank account the payments go to is the company's bank ledger of the same name.
                string bank = Guid.NewGuid().ToString();
                // Made before the receipts are posted, with the same name as the payment's
                // account_name, as a Bank-type ledger under the Bank Accounts group.
                company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
                {
                    ["id"] = bank, ["name"] = "Zoho Bank " + tag, ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "ZB" + tag },
                    ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
                });
                JObject receipts = company.Call("ABDataService", "PostZohoReceipt" + query);
                // Success, and the result table holds no "Payment" entry.
                Assert.True((int)receipts["ReturnCode"] == (int)APIReturnCode.Success && !((string)receipts["JsonDataTable"]).Contains("\"Payment\""), receipts.ToString());
                // The payment is received from the customer into that bank, against the invoice.
                string payment = company.Scalar("select ab_id from con_zoho_mapping where company_id = @c and zoho_id = 'P" + tag + "'");
                // total_fc is 1000 and on_account_fc is 0, because the whole amount is applied to
                // the invoice.
                Assert.Equal(party + "|1000.000000|0.000000|" + bank, company.Scalar("select concat(party_id, '|', total_fc, '|', on_account_fc, '|', cash_bank_id) from tr_payment where id = '" + payment + "'"));
                // The 1000 is applied against the invoice's bill.
                Assert.Equal("1000.000000", company.Scalar("select sum(amount) from et_bill_outstanding where vid = '" + payment + "' and bill_id = '" + invoice + "'"));
                // Received, not paid out: the bank debited, the customer credited, and the invoice's bill cleared.
                Assert.Equal("1|" + bank + " 0 1000|" + party + " 1 1000|0", company.Scalar("select concat((select debit_credit from tr_payment where id = '" + payment + "'), '|', "
                    + "(select group_concat(concat(ifnull(nullif(party_id, ''), gl_id), ' ', debit_credit, ' ', round(amount)) order by debit_credit separator '|') from et_transaction_master where vid = '" + payment + "'), '|', "
                    + "(select round(sum(case when debit_credit = 0 then amount else -amount end)) from et_bill_outstanding where bill_id = '" + invoice + "'))"));
            }
        }

        [Fact]
        public void LANRERIA_sends_an_item_its_sub_item_a_purchase_bill_and_an_order_status()
        {
            // Ids of the item, sub-item and bill are made by the test and read back by those same
            // ids.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), item = Guid.NewGuid().ToString(), sub = Guid.NewGuid().ToString(), bill = Guid.NewGuid().ToString();
            JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            // The item comes with its group, unit and HSN by name; it is kept with the company's sales ledger.
            company.CallOk("ABDataService", "SaveUpdate_ItemFromLANRERIA?is_new_mode=true", new JObject
            {
                ["id"] = item, ["name"] = "Lan Shirt " + tag, ["item_group_id"] = "Default", ["stock_unit_id"] = "NOS", ["gst_classification_id"] = "847130", ["code_config"] = new JObject { ["code"] = "L" + tag },
            });
            // Group and unit were sent as names and the HSN as its code; the stored ids join back
            // to "Default", "NOS" and the Sales ledger.
            Assert.Equal("Default|NOS|Sales", company.Scalar("select concat(g.name, '|', u.name, '|', l.name) from mst_item i inner join mst_item_group g on g.id = i.group_id inner join mst_item_unit u on u.id = i.stock_unit_id inner join mst_ledger l on l.id = i.sales_gl_id where i.id = '" + item + "'"));

            // An empty list is refused with this message.
            Assert.Contains("Invalid Input: sub_item_list", (string)company.Call("ABDataService", "SaveUpdate_SubItemFromLANRERIA", new JArray())["Message"]);
            // Each entry is item id, sub-item id and name joined by pipes, as the row read back
            // shows.
            company.CallOk("ABDataService", "SaveUpdate_SubItemFromLANRERIA", new JArray(item + "|" + sub + "|Size M"));
            Assert.Equal(item + "|Size M", company.Scalar("select concat(item_id, '|', name) from mst_sub_item where id = '" + sub + "'"));

            // The purchase bill's line takes the item's unit and tax and the company's purchase ledger.
            string vendor = Guid.NewGuid().ToString(), warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            // A new vendor for the bill, set up the same way as in Stock.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new AbIPartyMaster { id = vendor, name = "Lan Vendor " + tag, shipping_address_same = true,
                billing_address = new ABAddressInfo { address = "1 Mill Road", pin = "411001", country = "IN", state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } });
            // The line leaves unit, tax and posting_gl as empty objects for the host to fill. Its
            // figures are 4 × 150 = 600 taxable and 12% tax = 72, so the bill is 672.
            company.CallOk("ABDataService", "SaveUpdate_PurchaseBillFromLANRERIA?is_new_mode=true", new JObject
            {
                ["id"] = bill, ["type"] = (int)AbMenuMaster.PurchaseBill, ["vdate"] = today, ["party"] = new JObject { ["id"] = vendor },
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") }, ["warehouse"] = new JObject { ["id"] = warehouse },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["document_billing_charges"] = new JObject { ["bill_amount"] = 672, ["bill_value"] = 600, ["taxable_total"] = 600, ["tax_amount_total"] = 72 },
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject(), ["pack_unit"] = new JObject(), ["grand_pack_unit"] = new JObject(), ["posting_gl"] = new JObject(),
                    ["tax"] = new JObject(), ["warehouse"] = new JObject { ["id"] = warehouse }, ["qty"] = 4, ["rate"] = 150, ["amount"] = 600, ["taxable"] = 600, ["tax_rate"] = 12, ["tax_amount"] = 72,
                }),
            });
            // vtype is the PurchaseBill enum value; the tax code TAX@12% and the Purchase ledger
            // are what the host filled in for the empty objects.
            Assert.Equal((int)AbMenuMaster.PurchaseBill + "|672.000000|TAX@12%|Purchase", company.Scalar("select concat(i.vtype, '|', i.bill_amount, '|', t.name, '|', l.name) from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id "
                + "inner join mst_tax_code t on t.id = d.tax_id inner join mst_ledger l on l.id = d.posting_gl_id where i.id = '" + bill + "'"));

            // An order's status sent by LANRERIA is kept on the order, with its log.
            string order = Guid.NewGuid().ToString(), counter = Counter;
            // An order at the Default counter, taking its party and POS party from the counter's
            // own row; one line of 1 at 300.
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", new JObject
            {
                ["id"] = order, ["vdate"] = today, ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["counter"] = new JObject { ["id"] = counter }, ["party"] = new JObject { ["id"] = company.Scalar("select party_id from mst_pos_counter where id = '" + counter + "'") },
                ["pos_party"] = new JObject { ["id"] = company.Scalar("select pos_party_id from mst_pos_counter where id = '" + counter + "'") },
                ["item_detail"] = new JArray(new JObject { ["id"] = Guid.NewGuid().ToString(), ["item"] = new JObject { ["id"] = item }, ["qty"] = 1, ["rate"] = 300, ["amount"] = 300, ["taxable"] = 300 }),
                ["document_billing_charges"] = new JObject { ["bill_amount"] = 300, ["bill_value"] = 300, ["taxable_total"] = 300 },
            });
            // The status arrives as a list of order id and status pairs.
            company.CallOk("ABDataService", "UpdateOrderStatusFromLANRERIA", new JArray(new JObject { ["order_id"] = order, ["status"] = 1 }));
            Assert.Equal("1|Update Order From LANRERIA", company.Scalar("select concat(o.order_status, '|', l.remark) from tr_order o inner join log_pos_order_status l on l.order_id = o.id where o.id = '" + order + "'"));
        }

        [Fact]
        public void Vinculum_invoices_shipped_in_the_period_are_pulled_and_made_into_invoices()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), owner = "owner" + tag;
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The helper sets up the account for this tag; its Invoices and Key are changed below.
            VinculumStandIn.Account account = OutsideServices.Vinculum(company, router, tag);
            // Each invoice ships 2 at 250 with 90 IGST, so orderAmount is 500 + 90 = 590;
            // orderLocationName is what the warehouse mapping below matches.
            Func<string, DateTime, string, JObject> invoice = (id, at, status) => new JObject
            {
                ["orderId"] = id, ["orderNo"] = "SO-" + id, ["orderLocation"] = "WH1", ["orderLocationName"] = "Pune DC", ["channelName"] = "Web", ["paymentMethod"] = "Prepaid", ["status"] = status,
                ["orderDate"] = at.ToString("yyyy-MM-dd HH:mm:ss"), ["orderAmount"] = 590, ["orderCurrency"] = "INR", ["conversionRate"] = 1, ["customerName"] = "Meera Iyer", ["billName"] = "Meera Iyer",
                ["billCity"] = "Pune", ["billState"] = "Maharashtra", ["billPincode"] = "411001", ["invoice_no"] = "VIN-" + id,
                ["items"] = new JArray(new JObject { ["lineno"] = "1", ["sku"] = "V-" + tag, ["status"] = status, ["orderQty"] = 2, ["shippedQty"] = 2, ["unitPrice"] = 250, ["taxAmount"] = 90, ["gstRt"] = 18, ["igstAmt"] = 90, ["igstRt"] = 18 }),
            };
            // A is shipped today, B is dated today but Pending, and C is shipped six days back;
            // only A is expected after pulling today.
            account.Invoices.Add(invoice("A" + tag, DateTime.Today.AddHours(12), "Shipped complete"));
            account.Invoices.Add(invoice("B" + tag, DateTime.Today.AddHours(13), "Pending"));
            account.Invoices.Add(invoice("C" + tag, DateTime.Today.AddDays(-6), "Shipped complete"));
            using (StandInServer vinculum = OutsideServices.Start(company, router))
            {
                company.CallOk("ABDataService", "PullFromVinculum?vtype=Invoice&from_date=" + today + "&to_date=" + today);
                JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetVinculumPendingInvoiceForProcess"));
                // Single fails unless exactly one pending header ends with this test's tag, which
                // shows B and C were left out.
                JObject pulled = (JObject)pending.Single(h => ((string)h["order_id"]).EndsWith(tag));
                // Amount and quantity are compared as doubles inside object arrays.
                Assert.Equal(new object[] { "A" + tag, "SO-A" + tag, 590.0, 2.0 }, new object[] { (string)pulled["order_id"], (string)pulled["order_no"], (double)pulled["order_amount"], (double)pulled["order_qty"] });

                // Invoiced at a branch: the warehouse mapped to Vinculum's location, the customer by name, the item by SKU.
                string warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1"), customer = Guid.NewGuid().ToString();
                // Maps the company's default warehouse to the outside location name "Pune DC".
                company.CallOk("ABDataService", "SaveVinculumWarehouseMapping", new JArray(new JObject { ["ab_warehouse"] = new JObject { ["id"] = warehouse }, ["vinculum_warehouse"] = "Pune DC" }));
                company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster { id = customer, name = "Meera Iyer " + tag, id_name = "Meera Iyer " + tag, shipping_address_same = true,
                    billing_address = new ABAddressInfo { address = "5 Hill Road", pin = "411001", country = "IN", state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } });
                // A service item whose mapping code is the invoice line's SKU.
                string item = Item("V-" + tag, 300, AbItemType.Service);
                // Renames A's customer to the party just made, then pulls again so the order names
                // that party.
                account.Invoices[0]["customerName"] = "Meera Iyer " + tag;
                company.CallOk("ABDataService", "PullFromVinculum?vtype=Invoice&from_date=" + today + "&to_date=" + today);
                string header = company.Scalar("select id from vinculum_header where company_id = @c and order_id = 'A" + tag + "'");
                // Saves the header as an invoice at the default location.
                JObject saved = company.Call("ABDataService", "SaveVinculumInvoice?branch_id=" + company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), new JArray(header));
                Assert.True((int)saved["ReturnCode"] == (int)APIReturnCode.Success && saved["JsonDataTable"].Type == JTokenType.Null, saved.ToString());
                // udf1 carries the outside order id; the invoice is to the made customer at the
                // mapped warehouse, for 2 of the item.
                Assert.Equal(customer + "|" + warehouse + "|" + item + "|2.000000", company.Scalar("select concat(i.party_id, '|', i.warehouse_id, '|', d.item_id, '|', d.qty) from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id where i.company_id = @c and i.udf1 = 'A" + tag + "'"));
                Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetVinculumPendingInvoiceForProcess") ?? "[]"), h => (string)h["order_id"] == "A" + tag);

                // With a key that is not the account's, nothing is pulled.
                account.Key = "changed";
                // With the account's key changed, the pull is refused with this message.
                Assert.Contains("Invalid ApiOwner or ApiKey", (string)company.Call("ABDataService", "PullFromVinculum?vtype=Invoice&from_date=" + today + "&to_date=" + today)["Message"]);
            }
        }

        [Fact]
        public void Amazon_settlement_report_is_requested_for_the_period_and_kept_pending()
        {
            // Nothing is seeded; the router records the report requests the host makes.
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (StandInServer amazon = OutsideServices.Start(company, router, "amazon_selling_partner_url"))
            {
                company.CallOk("ABDataService", "AmazonReportRequestManual?report_type=Settlement&from_date=" + today + "&to_date=" + today);
                // Single fails unless exactly one report was requested.
                JObject made = router.AmazonReports.Reports.Values.Single();
                // The settlement type maps to this report type, and the period start goes out as
                // the run date.
                Assert.Equal(new object[] { "GET_V2_SETTLEMENT_REPORT_DATA_FLAT_FILE_V2", today }, new object[] { (string)made["reportType"], (string)made["dataStartTime"] });
                // The request is kept by its reportId with status Pending.
                Assert.Equal("GET_V2_SETTLEMENT_REPORT_DATA_FLAT_FILE_V2|Pending", company.Scalar("select concat(report_type, '|', status) from amazon_report_request where company_id = @c and request_id = '" + (string)made["reportId"] + "'"));

                // A report the company never asked for is not fetched.
                Assert.Contains("not available", (string)company.Call("ABDataService", "AmazonGetReportManual?request_id=999")["Message"]);
            }
        }
    }
}
