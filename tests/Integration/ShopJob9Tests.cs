/*
 * Runs shop, accounting and lead imports end to end through the host. Each test seeds a
 * StandInRouter with the outside service's records and saves the matching integration config,
 * items, cities or ledgers in the company. It then calls the host's pull and save endpoints while
 * a StandInServer is open. Results are read back with SQL through company.Scalar, often folded by
 * concat and group_concat into one '|'-joined string so that a single Assert.Equal covers several
 * columns and row counts at once. Tags and ids come from a fresh GUID in each test so that rows in
 * the shared company stay apart. Tests that change the company's sales setup restore it in a
 * finally block.
 */
using System;
using System.Collections.Generic;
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
    /// Shop, accounting and lead imports as a new user runs them through the running host against their stand-ins, on
    /// input of their own: Zoho accounts the company has no ledger for, the same day imported twice.
    /// </summary>
    [Collection("Company")]
    public class ShopJob9Tests
    {
        /// <summary>
        /// The company fixture of the xUnit "Company" collection, shared with the other classes of
        /// that collection; every row a test writes stays for the tests after it.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Read when xUnit builds the instance for each test, in the yyyy-MM-dd form the from/to
        /// query parameters take.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd");

        public ShopJob9Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Imports one day of Zoho Books data for a new organization. Bills are imported, then
        /// imported again once the sales account's ledger exists, then imported twice more, and
        /// receipts are imported twice. The checks are that missing sales and purchase ledgers are
        /// never made up, that repeated imports map to the same documents through con_zoho_mapping,
        /// that only the bank account gets a new ledger, and that the Tally day book carries the
        /// posting.
        /// </summary>
        [Fact]
        public void Zoho_import_of_accounts_the_company_lacks_takes_its_default_ledgers_and_makes_the_ledger_of_an_unknown_bank()
        {
            // org is "7" followed by a value from 0 to 99999999 taken from the tag's hash; the
            // token is what the router's organization checks, and it is sent below with the
            // "Zoho-oauthtoken " prefix.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), org = "7" + Math.Abs(tag.GetHashCode()) % 100000000, token = "1000." + tag;
            StandInRouter router = new StandInRouter(TextWriter.Null);
            ZohoBooksStandIn.Organization books = router.ZohoBooks.Organizations[org] = new ZohoBooksStandIn.Organization { Token = token };
            books.Contacts.Add(new JObject
            {
                ["contact_id"] = "C" + tag, ["contact_name"] = "Nair Traders " + tag, ["company_name"] = "Nair Traders " + tag, ["contact_type_formatted"] = "Customer", ["status"] = "active",
                ["billing_address"] = new JObject { ["address"] = "2 Lake Road", ["city"] = "Kochi", ["state"] = "Kerala", ["zip"] = "682001", ["country"] = "India" },
                ["shipping_address"] = new JObject { ["address"] = "2 Lake Road", ["city"] = "Kochi", ["state"] = "Kerala", ["zip"] = "682001", ["country"] = "India" },
            });
            // The item's sales and purchase accounts are named after the tag, and at first the
            // company has no ledger of either name.
            books.Items.Add(new JObject { ["item_id"] = "I" + tag, ["name"] = "Consulting hour " + tag, ["status"] = "active", ["rate"] = 1200, ["unit"] = "HRS", ["tax_percentage"] = 0,
                ["account_id"] = "A1" + tag, ["account_name"] = "Fees " + tag, ["purchase_account_id"] = "A2" + tag, ["purchase_account_name"] = "Costs " + tag,
                ["item_tax_preferences"] = new JArray(new JObject { ["tax_specification"] = "intra", ["tax_percentage"] = 0 }) });
            // Three hours at 1200 give the 3600 sub_total and total; tax is zero, so the bill
            // equals the line.
            books.Invoices.Add(new JObject
            {
                ["invoice_id"] = "V" + tag, ["type"] = "invoice", ["invoice_number"] = "ZB-" + tag, ["date"] = today, ["due_date"] = DateTime.Today.AddDays(15).ToString("yyyy-MM-dd"), ["customer_id"] = "C" + tag,
                ["currency_code"] = "INR", ["exchange_rate"] = 1, ["is_inclusive_tax"] = false, ["sub_total"] = 3600, ["tax_total"] = 0, ["total"] = 3600,
                ["billing_address"] = new JObject { ["address"] = "2 Lake Road" }, ["shipping_address"] = new JObject { ["address"] = "2 Lake Road" },
                ["line_items"] = new JArray(new JObject { ["item_id"] = "I" + tag, ["name"] = "Consulting hour", ["rate"] = 1200, ["quantity"] = 3, ["unit"] = "HRS", ["tax_percentage"] = 0, ["item_total"] = 3600,
                    ["account_id"] = "A1" + tag, ["account_name"] = "Fees " + tag }),
            });
            // The payment of 2000 is applied to that invoice alone, leaving 1600 of its 3600 open,
            // and it lands in a bank account named after the tag.
            books.Payments.Add(new JObject
            {
                ["payment_id"] = "P" + tag, ["payment_number"] = "RC-" + tag, ["date"] = today, ["customer_id"] = "C" + tag, ["customer_name"] = "Nair Traders " + tag, ["amount"] = 2000, ["currency_code"] = "INR", ["exchange_rate"] = 1,
                ["account_id"] = "B" + tag, ["account_name"] = "Federal Bank " + tag, ["unused_amount"] = 0, ["bank_charges"] = 0,
                ["invoices"] = new JArray(new JObject { ["invoice_id"] = "V" + tag, ["invoice_number"] = "ZB-" + tag, ["date"] = today, ["due_date"] = today, ["amount_applied"] = 2000 }),
            });
            using (StandInServer zoho = OutsideServices.Start(company, router, "zoho_books_url"))
            {
                // Uri.EscapeDataString turns the space after the prefix into %20, so the whole
                // token travels as one query value.
                string query = "?from_date=" + today + "&to_date=" + today + "&organization_id=" + org + "&auth_token=" + Uri.EscapeDataString("Zoho-oauthtoken " + token);
                string gstin = OutsideServices.NewGstin("27");
                // The reply of this first import is not checked; the import brings in the item,
                // which the next line finds by name.
                company.Call("ABDataService", "PostZohoBills" + query);
                string item = company.Scalar("select id from mst_item where company_id = @c and name = 'Consulting hour " + tag + "'");
                // Books a purchase invoice of 5 at 800 for the imported item, dated the day
                // before, from a new vendor with a fresh GSTIN built for "27", before the item's
                // ledgers are examined.
                JobDocuments.Invoice(company, "PurchaseInvoice", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Vendor", "Supplier " + tag, gstin, "27"), gstin, AbSalesGSTType.B2B, item, 5, 800, "Purchase");

                // The item's Zoho accounts have no ledger here: the item takes the company's sales and purchase ledgers, no ledger
                // is made without a group, and the invoice line booked to such an account is refused, not posted to nothing.
                Assert.Equal("Sales|Purchase", company.Scalar("select concat(s.name, '|', p.name) from mst_item i inner join mst_ledger s on s.id = i.sales_gl_id inner join mst_ledger p on p.id = i.purchase_gl_id where i.id = '" + item + "'"));
                // The second import must name the missing posting ledger for the item in the
                // reply's JsonDataTable.
                Assert.Contains("Posting ledger Missing for item Consulting hour " + tag, (string)company.Call("ABDataService", "PostZohoBills" + query)["JsonDataTable"]);
                // like '%tag' matches every ledger whose name ends in the tag, such as the two
                // account names and the bank, so none of them may exist at this point.
                Assert.Equal("0", company.Scalar("select count(*) from mst_ledger where company_id = @c and name like '%" + tag + "'"));


                // With a ledger of the account's name the invoice is posted to it; the day imported again updates that invoice.
                string fees = Guid.NewGuid().ToString();
                // The new ledger takes the exact name of the Zoho sales account and sits under the
                // Direct Income group.
                company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = fees, ["name"] = "Fees " + tag, ["code_config"] = new JObject { ["code"] = "F" + tag },
                    ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Direct Income'") });
                // Two imports of the same day; the second must update what the first posted rather
                // than add to it.
                for (int pull = 0; pull < 2; pull++)
                    company.Call("ABDataService", "PostZohoBills" + query);
                // One mapped invoice (count of distinct ids 1) with bill 3600, quantity 3 and
                // posting ledger fees; a second invoice from the repeated import would raise the
                // count.
                Assert.Equal("1|3600.000000|3.000000|" + fees, company.Scalar("select concat(count(distinct i.id), '|', max(i.bill_amount), '|', max(d.qty), '|', max(d.posting_gl_id)) from con_zoho_mapping m "
                    + "inner join tr_invoice i on i.id = m.ab_id inner join tr_invoice_detail d on d.vid = i.id where m.company_id = @c and m.zoho_id = 'V" + tag + "'"));
                // The sum of all postings to the fees ledger is 3600, not 7200, so the repeat did
                // not post the invoice twice.
                Assert.Equal("3600.000000", company.Scalar("select sum(amount) from et_transaction_master where company_id = @c and gl_id = '" + fees + "'"));
                // A payment into a bank account the company has no ledger for makes the account's ledger under cash and bank (23100000), and the part
                // payment is received into it against the invoice, once however often the day is imported.
                for (int pull = 0; pull < 2; pull++)
                    company.Call("ABDataService", "PostZohoReceipt" + query);
                // The bank ledger is looked up by the account's name together with the group code,
                // so its existence and its group are checked at once; an empty result would leave
                // bank null and fail the next check.
                string bank = company.Scalar("select l.id from mst_ledger l inner join mst_ledger_group g on g.id = l.under_ledger_group_id where l.company_id = @c and l.name = 'Federal Bank " + tag + "' and g.code = '23100000'");
                // One mapped receipt of 2000 into that bank ledger, with 2000 of bill outstanding
                // recorded against it; since there is one receipt, max(p.id) in the subquery is
                // that receipt.
                Assert.Equal("1|2000.000000|" + bank + "|2000.000000", company.Scalar("select concat(count(*), '|', max(p.total_fc), '|', max(p.cash_bank_id), '|', (select sum(amount) from et_bill_outstanding o where o.vid = max(p.id))) "
                    + "from con_zoho_mapping m inner join tr_payment p on p.id = m.ab_id where m.company_id = @c and m.zoho_id = 'P" + tag + "'"));
                // The day's export for Tally carries it to that ledger.
                Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetDayBookForTally?from_date=" + today + "&to_date=" + today)), l => (string)l["ledger_name"] == "Fees " + tag && (double)l["amount"] == 3600);
            }
        }

        /// <summary>
        /// Two WooCommerce shops that share a secret and URL return an order with the same id.
        /// Pulling them in turn, and then the first shop again, must keep each shop's lines apart,
        /// and saving one shop's order must take only that shop's lines.
        /// </summary>
        [Fact]
        public void WooCommerce_orders_of_two_shops_are_kept_apart_when_each_shop_is_pulled_again()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // id is 100 plus a value from 0 to 99999999 taken from the tag's hash; both shops use
            // it.
            int id = 100 + Math.Abs(tag.GetHashCode()) % 100000000;
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The builder gives line n product_id 40 + n and quantity n + 1, so the first shop's
            // K1 and K2 lines carry 1 and 2.
            Func<string, string[], JObject> order = (city, skus) => new JObject
            {
                ["id"] = id, ["number"] = id.ToString(), ["status"] = "processing", ["currency"] = "INR", ["date_created"] = DateTime.Today.AddHours(15).ToString("yyyy-MM-ddTHH:mm:ss"),
                ["billing"] = new JObject { ["first_name"] = "Joseph", ["last_name"] = "Mathew", ["city"] = city, ["state"] = "KL", ["postcode"] = "682001", ["country"] = "IN" },
                ["line_items"] = new JArray(skus.Select((sku, n) => new JObject { ["product_id"] = 40 + n, ["sku"] = sku, ["price"] = 90, ["quantity"] = n + 1, ["subtotal"] = "90.00", ["total"] = "90.00" })),
            };
            // The two shops number their orders alike: each has its own order of the same id.
            foreach (string shop in new[] { "kochi", "thrissur" })
            {
                // The shop name is the config's user_id, "kochi-" or "thrissur-" plus the tag; the
                // consumer keys differ while the secret and the URL, taken from the gsp_url
                // setting, are shared.
                company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "-" + tag + "&IntType=WooCommerce",
                    JToken.FromObject(JsonConvert.SerializeObject(new { Consumer_Key = "ck_" + shop + tag, Consumer_secret = "cs_" + tag, URL = OutsideServices.Setting(company, "gsp_url"), posting_option = 0 })));
                // The router knows each shop by its consumer key, the same key saved in that
                // shop's config.
                router.WooCommerce.Shops["ck_" + shop + tag] = new WooCommerceStandIn.Shop { Secret = "cs_" + tag };
            }
            router.WooCommerce.Shops["ck_kochi" + tag].Orders.Add(order("Kochi", new[] { "K1-" + tag, "K2-" + tag }));
            router.WooCommerce.Shops["ck_thrissur" + tag].Orders.Add(order("Thrissur", new[] { "T1-" + tag }));
            using (StandInServer woo = OutsideServices.Start(company, router))
            {
                // Pulling the first shop again after the second checks that a repeat neither
                // duplicates its lines nor overwrites the other shop's order of the same id.
                foreach (string shop in new[] { "kochi", "thrissur", "kochi" })
                    company.CallOk("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "-" + tag + "&created_at_min=" + today + "&created_at_max=" + today);
                JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetWooCommercePendingOrderForProcess?pending_for=eMenu_MOB_Order"));
                // Each row is cut to the part of shop_name before the first '-' plus its SKU and
                // the list is sorted, so the check does not hang on the order rows come back in:
                // three rows, two of one shop and one of the other.
                Assert.Equal(new[] { "kochi:K1-" + tag, "kochi:K2-" + tag, "thrissur:T1-" + tag }, pending.Where(o => (string)o["WooCommerce_id"] == id.ToString())
                    .Select(o => ((string)o["shop_name"]).Split('-')[0] + ":" + (string)o["det_sku"]).OrderBy(x => x).ToArray());

                // Kochi's order is made of Kochi's lines only.
                string unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), group = company.Scalar("select id from mst_item_group where company_id = @c limit 1");
                // The items are saved only after the pull, each mapped by one of the order's SKUs,
                // so the save below can find an item for every line.
                foreach (string sku in new[] { "K1-", "K2-", "T1-" })
                    company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Banana chips " + sku + tag, ["mrp"] = 90, ["sales_rate"] = 90,
                        ["type"] = (int)AbItemType.Service, ["stock_unit_id"] = unit, ["item_group_id"] = group, ["mapping_codes"] = new JArray(new JObject { ["code"] = sku + tag }) });
                // Only the first shop's order is saved, from the Default POS counter, as
                // eMenu_MOB_Order.
                company.CallOk("ABDataService", "SaveWooCommerceOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=kochi-" + tag + "&save_for=eMenu_MOB_Order",
                    new JArray(id.ToString()));
                // round(d.qty) turns 1.000000 into 1; lines are ordered by item name, and a line
                // of the other shop would add a third entry.
                Assert.Equal("Banana chips K1-" + tag + ":1|Banana chips K2-" + tag + ":2", company.Scalar("select group_concat(concat(i.name, ':', round(d.qty)) order by i.name separator '|') from tr_order o "
                    + "inner join tr_order_detail d on d.vid = o.id inner join mst_item i on i.id = d.item_id where o.company_id = @c and o.udf1 = '" + id + "'"));
            }
        }

        /// <summary>
        /// Enquiries of one inbox are pulled twice over overlapping date windows; the second pull
        /// must save only the enquiry the first one did not reach.
        /// </summary>
        [Fact]
        public void IndiaMART_enquiries_pulled_again_for_an_overlapping_week_are_not_made_leads_twice()
        {
            // Both enquiry ids come from the key's hash in separate ranges, 3000000 to 3999999 and
            // 4000000 to 4999999, so they never clash and the first always sorts before the
            // second, as text and as number.
            string key = "kx" + Guid.NewGuid().ToString("N"), first = (3000000 + Math.Abs(key.GetHashCode()) % 1000000).ToString(), second = (4000000 + Math.Abs(key.GetHashCode()) % 1000000).ToString();
            // The key saved as crm_key is the one the router's inbox is filed under below.
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=Indiamart", JToken.FromObject(JsonConvert.SerializeObject(new { crm_key = key })));
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // Each enquiry is dated days_ago days back at 16:00, and its mobile number is built
            // from its id.
            Func<string, int, string, JObject> enquiry = (id, days_ago, name) => new JObject
            {
                ["UNIQUE_QUERY_ID"] = id, ["QUERY_TYPE"] = "B", ["QUERY_TIME"] = DateTime.Today.AddDays(-days_ago).AddHours(16).ToString("yyyy-MM-dd HH:mm:ss"), ["SENDER_NAME"] = name,
                ["SENDER_MOBILE"] = "+91-944" + id, ["SENDER_CITY"] = "Kochi", ["SENDER_STATE"] = "Kerala", ["QUERY_PRODUCT_NAME"] = "Steel Rack", ["QUERY_MESSAGE"] = "12 racks, 5 shelves",
            };
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // One enquiry dated four days back and one dated a day back.
            router.Indiamart.Inbox[key] = new List<JObject> { enquiry(first, 4, "Anil Menon"), enquiry(second, 1, "Divya Pillai") };
            // The window starts five days back; each call below appends its own end date.
            string week = "Indiamart_SaveLead?location_id=" + location + "&from_date=" + DateTime.Today.AddDays(-5).ToString("yyyy-MM-dd") + "&to_date=";
            using (StandInServer indiamart = OutsideServices.Start(company, router, "indiamart_url"))
            {
                // Ending three days back, the window holds only the enquiry from four days back,
                // so one lead is saved.
                Assert.Equal("1 leads saved", (string)company.Call("ABDataService", week + DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"))["Message"]);
                // Ending today, the window holds both; the older one is already a lead, so it is
                // reported as not saved.
                Assert.Equal("1 leads saved, 1 not saved", (string)company.Call("ABDataService", week + today)["Message"]);
                // Leads are joined to their prospects and ordered by from_source_id, so the first
                // enquiry's prospect comes first; a duplicated lead would add a third name.
                Assert.Equal("Anil Menon|Divya Pillai", company.Scalar("select group_concat(p.name order by l.from_source_id separator '|') from abcrm_tr_lead l inner join abcrm_mst_prospect p on p.id = l.contact_id "
                    + "where l.company_id = @c and l.from_source_id in ('" + first + "', '" + second + "')"));
            }
        }

        /// <summary>
        /// Tally voucher types are saved as document categories of the company, and the one whose
        /// parent is Purchase must be listed when the Purchase types are asked for.
        /// </summary>
        [Fact]
        public void Tally_purchase_voucher_types_are_kept_as_purchase_categories()
        {
            // Six hex digits of a fresh GUID tag both voucher names.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // The body is a JSON string that holds the array's compact text, not the array itself.
            company.CallOk("ABDataService", "SaveTallyVoucherType", new JValue(new JArray(new JObject { ["NAME"] = "Local Purchase " + tag, ["PARENT"] = "Purchase" },
                new JObject { ["NAME"] = "Cash Receipt " + tag, ["PARENT"] = "Receipt" }).ToString(Formatting.None)));
            // Ordered by name, the Cash Receipt type comes before the Local Purchase type, so the
            // first number is the receipt type's master_type and the second the purchase type's.
            Assert.Equal((int)AbMenuMaster.Sales_Order + "|" + (int)AbMenuMaster.Purchase, company.Scalar("select group_concat(master_type order by name separator '|') from mst_document_category where company_id = @c and name in ('Local Purchase " + tag + "', 'Cash Receipt " + tag + "')"));
            // Assert.Single requires the Purchase list to hold exactly one entry, and that entry's
            // tally_vtype_name must be this tag's purchase type.
            Assert.Equal("Local Purchase " + tag, (string)Assert.Single(JArray.Parse(company.CallOk("ABDataService", "GetTallyVoucherType?tally_default_vtype=Purchase")))["tally_vtype_name"]);
        }

        /// <summary>
        /// With posting_option 1 in the WooCommerce config, saving the pulled order must produce an
        /// invoice of type eMenu_MOb_Invoice, take it off the pending list, and refuse a second
        /// save of the same order.
        /// </summary>
        [Fact]
        public void WooCommerce_shop_set_to_post_POS_invoices_has_its_order_billed_once()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = "goa-" + tag;
            // id is 200 plus a value from 0 to 99999999 taken from the tag's hash.
            int id = 200 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=WooCommerce",
                JToken.FromObject(JsonConvert.SerializeObject(new { Consumer_Key = "ck_" + tag, Consumer_secret = "cs_" + tag, URL = OutsideServices.Setting(company, "gsp_url"), posting_option = 1 })));
            string item = Guid.NewGuid().ToString();
            // The item's mapping code C-tag is the SKU of the order line below, so the save can
            // find it.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["name"] = "Cashew pack " + tag, ["mrp"] = 450, ["sales_rate"] = 450, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                ["mapping_codes"] = new JArray(new JObject { ["code"] = "C-" + tag }) });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The router's shop is filed under the consumer key saved in the config and checks the
            // same secret.
            router.WooCommerce.Shops["ck_" + tag] = new WooCommerceStandIn.Shop { Secret = "cs_" + tag };
            router.WooCommerce.Shops["ck_" + tag].Orders.Add(new JObject
            {
                ["id"] = id, ["number"] = id.ToString(), ["status"] = "processing", ["currency"] = "INR", ["date_created"] = DateTime.Today.AddHours(11).ToString("yyyy-MM-ddTHH:mm:ss"),
                ["billing"] = new JObject { ["first_name"] = "Maria", ["last_name"] = "Fernandes", ["city"] = "Panaji", ["state"] = "GA", ["postcode"] = "403001", ["country"] = "IN", ["phone"] = "9822012345" },
                ["line_items"] = new JArray(new JObject { ["product_id"] = 7, ["sku"] = "C-" + tag, ["price"] = 450, ["quantity"] = 4, ["subtotal"] = "1800.00", ["total"] = "1800.00" }),
            });
            using (StandInServer woo = OutsideServices.Start(company, router))
            {
                // Only today's orders of this shop are pulled; the order was dated today at 11:00.
                company.CallOk("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today);
                // The save query is kept so the same call can be repeated at the end.
                string save = "SaveWooCommerceOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=eMenu_MOB_Order";
                // The whole reply is kept for the check below instead of only its success.
                JObject saved = company.Call("ABDataService", save, new JArray(id.ToString()));
                // Success with a null JsonDataTable means no order was reported as failed; the
                // reply itself is the assert message, so a failure shows what came back.
                Assert.True((int)saved["ReturnCode"] == (int)APIReturnCode.Success && saved["JsonDataTable"].Type == JTokenType.Null, saved.ToString());
                // One invoice line carrying the eMenu_MOb_Invoice vtype, the mapped item and
                // quantity 4.
                Assert.Equal((int)AbMenuMaster.eMenu_MOb_Invoice + "|" + item + "|4.000000", company.Scalar("select concat(i.vtype, '|', d.item_id, '|', d.qty) from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id where i.company_id = @c and i.udf1 = '" + id + "'"));
                // Once billed, the order leaves the list pending for invoices; ?? "[]" covers an
                // empty reply.
                Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetWooCommercePendingOrderForProcess?pending_for=eMenu_MOb_Invoice") ?? "[]"), o => (string)o["WooCommerce_id"] == id.ToString());
                // The same save again finds nothing pending and says so in Message.
                Assert.Contains("No order is pending", (string)company.Call("ABDataService", save, new JArray(id.ToString()))["Message"]);
            }
        }

        /// <summary>
        /// Two WooCommerce orders of the same taxed item are billed, one for a customer in the
        /// company's state and one from another state; the first must post CGST and SGST, the
        /// second IGST.
        /// </summary>
        [Fact]
        public void WooCommerce_invoice_is_taxed_within_the_state_for_a_customer_of_the_company_state()
        {
            // hsn is the new GST classification's id; its name is "0405" followed by four digits
            // taken from id, eight characters in all.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = "pune-" + tag, hsn = Guid.NewGuid().ToString();
            int id = 600 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=WooCommerce",
                JToken.FromObject(JsonConvert.SerializeObject(new { Consumer_Key = "ck_" + tag, Consumer_secret = "cs_" + tag, URL = OutsideServices.Setting(company, "gsp_url"), posting_option = 1 })));
            // The classification points at the company's 12 % tax code, in effect from a date
            // before the orders.
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", new JObject { ["id"] = hsn, ["name"] = "0405" + (id % 10000).ToString("D4"),
                ["tax_detail"] = new JArray(new JObject { ["effective_from"] = "2024-04-01", ["tax_code"] = new JObject { ["id"] = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12") } }) });
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Ghee tin " + tag, ["mrp"] = 450, ["sales_rate"] = 450, ["type"] = (int)AbItemType.Service,
                ["gst_classification_id"] = hsn, ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"), ["mapping_codes"] = new JArray(new JObject { ["code"] = "GT-" + tag }) });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The router's shop is filed under the consumer key of the config and checks its
            // secret.
            router.WooCommerce.Shops["ck_" + tag] = new WooCommerceStandIn.Shop { Secret = "cs_" + tag };
            // A customer in Maharashtra (the company's state) and one in Gujarat, 4 at 450 with 12 % each.
            foreach (int n in new[] { 0, 1 })
                router.WooCommerce.Shops["ck_" + tag].Orders.Add(new JObject
                {
                    ["id"] = id + n, ["number"] = (id + n).ToString(), ["status"] = "processing", ["currency"] = "INR", ["date_created"] = "2054-05-20T10:00:00", ["customer_id"] = id + n,
                    ["billing"] = new JObject { ["first_name"] = "Asha", ["last_name"] = "Kale " + tag, ["state"] = n == 0 ? "Maharashtra" : "Gujarat", ["country"] = "IN", ["phone"] = "96" + (id + n) % 100000000, ["email"] = n + tag + "@example.com" },
                    ["line_items"] = new JArray(new JObject { ["product_id"] = 17, ["sku"] = "GT-" + tag, ["price"] = 450, ["quantity"] = 4, ["subtotal"] = "1800.00", ["total"] = "1800.00" }),
                });
            using (StandInServer woo = OutsideServices.Start(company, router))
            {
                // Both orders were placed on the same fixed day, so the window is that single day.
                company.CallOk("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "&created_at_min=2054-05-20&created_at_max=2054-05-20");
                // Both ids are saved in one call.
                company.CallOk("ABDataService", "SaveWooCommerceOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=eMenu_MOB_Order",
                    new JArray(id.ToString(), (id + 1).ToString()));
            }
            // For each invoice the GST Output postings are joined as ledger name and rounded
            // amount in name order, and invoices are ordered by udf1 as a number, so id comes
            // first. 4 at 450 is 1800 and 12 % of it is 216: split 108 and 108 within the state,
            // 216 whole across states.
            Assert.Equal("CGST Output:108|SGST Output:108 IGST Output:216", company.Scalar("select group_concat(t order by cast(i.udf1 as unsigned) separator ' ') from tr_invoice i inner join (select t.vid, group_concat(concat(l.name, ':', round(t.amount)) "
                + "order by l.name separator '|') as t from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.company_id = @c and l.name like '%GST Output' group by t.vid) p on p.vid = i.id "
                + "where i.company_id = @c and i.udf1 in ('" + id + "', '" + (id + 1) + "')"));
        }

        /// <summary>
        /// A Shopify store whose config has posting_option 1 has its pulled order billed as an
        /// invoice, and a second save of the same order is refused.
        /// </summary>
        [Fact]
        public void Shopify_store_set_to_post_POS_invoices_has_its_order_billed_once()
        {
            // The store name is the host and port of the gsp_url setting; the router knows the
            // store by the same string.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = new Uri(OutsideServices.Setting(company, "gsp_url")).Authority;
            // Ids start at 7000000000, beyond the range of int, so id is a long; the order_number
            // below is its last four digits.
            long id = 7000000000 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = shop, auth_token = "shpat_" + tag, posting_option = 1 })));
            string item = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["name"] = "Coffee beans " + tag, ["mrp"] = 640, ["sales_rate"] = 640, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                ["mapping_codes"] = new JArray(new JObject { ["code"] = "CB-" + tag }) });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The store's access token is the auth_token saved in the config.
            ShopifyStandIn.Store store = router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            // The line's price of 600 differs from the item's rate of 640; only vtype, item and
            // quantity are checked.
            store.Orders.Add(new JObject
            {
                ["id"] = id, ["order_number"] = id % 10000, ["created_at"] = DateTime.Today.AddHours(14).ToString("yyyy-MM-ddTHH:mm:ss"), ["phone"] = "9845012345", ["gateway"] = "manual",
                ["customer"] = new JObject { ["id"] = id + 3, ["first_name"] = "Kiran", ["last_name"] = "Shetty" },
                ["billing_address"] = new JObject { ["address1"] = "3 Beach Road", ["city"] = "Mangaluru", ["province"] = "Karnataka", ["zip"] = "575001", ["country_code"] = "IN" },
                ["line_items"] = new JArray(new JObject { ["sku"] = "CB-" + tag, ["name"] = "Coffee beans", ["quantity"] = 5, ["price"] = "600.00", ["total_discount"] = "0.00" }),
            });
            using (StandInServer shopify = OutsideServices.Start(company, router))
            {
                // Only today's orders of the store are pulled; the order was dated today at 14:00.
                company.CallOk("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=" + today + "&created_at_max=" + today);
                // save_for is Order, yet the check below expects an Invoice, as posting_option 1
                // gives.
                string save = "SaveShopifyOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=Order";
                JObject saved = company.Call("ABDataService", save, new JArray(id.ToString()));
                // Success with a null JsonDataTable means no order was reported as failed; the
                // reply is the assert message.
                Assert.True((int)saved["ReturnCode"] == (int)APIReturnCode.Success && saved["JsonDataTable"].Type == JTokenType.Null, saved.ToString());
                // One invoice line with the Invoice vtype, the mapped item and quantity 5.
                Assert.Equal((int)AbMenuMaster.Invoice + "|" + item + "|5.000000", company.Scalar("select concat(i.vtype, '|', d.item_id, '|', d.qty) from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id where i.company_id = @c and i.udf1 = '" + id + "'"));
                // The same save again finds nothing pending.
                Assert.Contains("No order is pending", (string)company.Call("ABDataService", save, new JArray(id.ToString()))["Message"]);
            }
        }

        /// <summary>
        /// An EasyEcom order saved through SaveShopifyOrder with shop_name EasyEcom goes by the
        /// Shopify config filed under that name, which sets no posting_option, and must become an
        /// Order.
        /// </summary>
        [Fact]
        public void EasyEcom_order_is_saved_as_the_Shopify_setup_of_the_shop_EasyEcom_says()
        {
            // The order id is 93000000 plus a value from 0 to 999999 taken from the tag's hash,
            // kept as text; long.Parse puts it into the router as a number.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), key = "ee" + tag, id = (93000000 + Math.Abs(tag.GetHashCode()) % 1000000).ToString();
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=EasyEcom",
                JToken.FromObject(JsonConvert.SerializeObject(new { api_key = key, email = "shop@example.com", password = "pw" + tag, location_key = "ne" + tag })));
            // The Shopify config whose user_id and shop_name are both "EasyEcom" is the setup the
            // save below reads.
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=EasyEcom&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = "EasyEcom", auth_token = "shpat_easyecom_token" })));
            string item = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["name"] = "Soap " + tag, ["mrp"] = 55, ["sales_rate"] = 55, ["mapping_codes"] = new JArray(new JObject { ["code"] = "E-" + tag }),
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.EasyEcom.Accounts[key] = new EasyEcomStandIn.Account { Email = "shop@example.com", Password = "pw" + tag, LocationKey = "ne" + tag };
            router.EasyEcom.Accounts[key].Orders.Add(new JObject
            {
                ["order_id"] = long.Parse(id), ["reference_code"] = "R-" + tag, ["order_date"] = DateTime.Today.AddHours(11).ToString("yyyy-MM-dd HH:mm:ss"), ["customer_name"] = "Kiran Shah", ["contact_num"] = "9811122233",
                ["city"] = "Pune", ["state"] = "Maharashtra", ["pin_code"] = "411002", ["suborders"] = new JArray(new JObject { ["sku"] = "E-" + tag, ["productName"] = "Soap 75 g", ["item_quantity"] = 3, ["selling_price"] = "55.00", ["discount"] = "0" }),
            });
            using (StandInServer easyecom = OutsideServices.Start(company, router, "easyecom_url"))
            {
                // The window is today from 00:00:00 to 23:59:59, %20 standing for the space.
                company.CallOk("ABDataService", "PulleShopOrderFromEasycom?created_at_min=" + today + "%2000:00:00&created_at_max=" + today + "%2023:59:59");
                JObject saved = company.Call("ABDataService", "SaveShopifyOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=EasyEcom&save_for=Order", new JArray(id));
                // Success with a null JsonDataTable means no order was reported as failed.
                Assert.True((int)saved["ReturnCode"] == (int)APIReturnCode.Success && saved["JsonDataTable"].Type == JTokenType.Null, saved.ToString());
                // One order line with the Order vtype, the mapped item and quantity 3.
                Assert.Equal((int)AbMenuMaster.Order + "|" + item + "|3.000000", company.Scalar("select concat(o.vtype, '|', d.item_id, '|', d.qty) from tr_order o inner join tr_order_detail d on d.vid = o.id where o.company_id = @c and o.udf1 = '" + id + "'"));
            }
        }

        /// <summary>
        /// Each EasyEcom line sold below its item's MRP keeps the MRP as rate and carries the
        /// shortfall times the quantity as a negative misc1_value, so taxable is what the buyer
        /// paid.
        /// </summary>
        [Fact]
        public void EasyEcom_order_line_sold_under_the_MRP_takes_the_difference_off_every_unit()
        {
            // The order id is 94000000 plus a value from 0 to 999999 taken from the tag's hash.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), key = "ee" + tag, id = (94000000 + Math.Abs(tag.GetHashCode()) % 1000000).ToString();
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=EasyEcom",
                JToken.FromObject(JsonConvert.SerializeObject(new { api_key = key, email = "shop@example.com", password = "pw" + tag, location_key = "ne" + tag })));
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=EasyEcom&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = "EasyEcom", auth_token = "shpat_easyecom_token" })));
            // S has an MRP of 60 and C an MRP of 50; both have a sales rate of 60, which the saved
            // lines do not use.
            foreach (string sku in new[] { "S", "C" })
                company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = sku + " " + tag, ["mrp"] = sku == "S" ? 60 : 50, ["sales_rate"] = 60,
                    ["mapping_codes"] = new JArray(new JObject { ["code"] = sku + "-" + tag }), ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                    ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.EasyEcom.Accounts[key] = new EasyEcomStandIn.Account { Email = "shop@example.com", Password = "pw" + tag, LocationKey = "ne" + tag };
            // The order is placed on a fixed day, which the pull window below matches.
            router.EasyEcom.Accounts[key].Orders.Add(new JObject
            {
                ["order_id"] = long.Parse(id), ["reference_code"] = "R-" + tag, ["order_date"] = "2053-03-10 11:00:00", ["customer_name"] = "Kiran Shah", ["contact_num"] = "9811122233", ["city"] = "Pune", ["state"] = "Maharashtra",
                ["pin_code"] = "411002", ["suborders"] = new JArray(new JObject { ["sku"] = "S-" + tag, ["productName"] = "Soap 75 g", ["item_quantity"] = 3, ["selling_price"] = "55.00", ["discount"] = "0" },
                    new JObject { ["sku"] = "C-" + tag, ["productName"] = "Comb", ["item_quantity"] = 1, ["selling_price"] = "45.00", ["discount"] = "0" }),
            });
            using (StandInServer easyecom = OutsideServices.Start(company, router, "easyecom_url"))
            {
                company.CallOk("ABDataService", "PulleShopOrderFromEasycom?created_at_min=2053-03-10%2000:00:00&created_at_max=2053-03-10%2023:59:59");
                // The comb at 45 under its MRP of 50 becomes 1 x 50 with -5 off, taxable 45; lines
                // are ordered by quantity, so it comes first.
                company.CallOk("ABDataService", "SaveShopifyOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=EasyEcom&save_for=Order", new JArray(id));
                // 3 soaps at 55 under the MRP of 60 are 165 (5 off each); the comb of one unit, 45.
                Assert.Equal("1 x 50 -5 = 45|3 x 60 -15 = 165", company.Scalar("select group_concat(concat(round(d.qty), ' x ', round(d.rate), ' ', round(d.misc1_value), ' = ', round(d.taxable)) order by d.qty separator '|') "
                    + "from tr_order o inner join tr_order_detail d on d.vid = o.id where o.company_id = @c and o.udf1 = '" + id + "'"));
            }
        }

        /// <summary>
        /// Three EasyEcom orders from two buyers are saved together; each buyer becomes one
        /// customer with his name and address, and the buyer who ordered twice is matched to the
        /// customer made for his first order.
        /// </summary>
        [Fact]
        public void EasyEcom_orders_of_two_buyers_are_saved_each_under_his_own_customer_and_a_returning_buyer_found_again()
        {
            // The phone is "97" and seven digits from the tag's hash; each buyer adds one more
            // digit, 0 or 1, giving ten digits.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), key = "ee" + tag, phone = "97" + (Math.Abs(tag.GetHashCode()) % 10000000).ToString("D7");
            // id is 95000000 plus a value from 0 to 999999 taken from the tag's hash, so id to id
            // + 2 keep eight digits and sort as text the way they sort as numbers.
            long id = 95000000 + Math.Abs(tag.GetHashCode()) % 1000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=EasyEcom",
                JToken.FromObject(JsonConvert.SerializeObject(new { api_key = key, email = "shop@example.com", password = "pw" + tag, location_key = "ne" + tag })));
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=EasyEcom&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = "EasyEcom", auth_token = "shpat_easyecom_token" })));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Soap " + tag, ["mrp"] = 55, ["sales_rate"] = 55, ["mapping_codes"] = new JArray(new JObject { ["code"] = "E-" + tag }),
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.EasyEcom.Accounts[key] = new EasyEcomStandIn.Account { Email = "shop@example.com", Password = "pw" + tag, LocationKey = "ne" + tag };
            // The third entry repeats the first buyer with the same phone digit. order_id is id
            // plus the count of orders already added, so the orders get id, id + 1 and id + 2.
            foreach (string[] b in new[] { new[] { "Meena Joshi", "0", "Nashik" }, new[] { "Harish Patel", "1", "Surat" }, new[] { "Meena Joshi", "0", "Nashik" } })
                router.EasyEcom.Accounts[key].Orders.Add(new JObject
                {
                    ["order_id"] = id + router.EasyEcom.Accounts[key].Orders.Count, ["reference_code"] = "R-" + tag + router.EasyEcom.Accounts[key].Orders.Count, ["order_date"] = "2053-03-19 11:00:00", ["customer_name"] = b[0], ["contact_num"] = phone + b[1],
                    ["city"] = b[2], ["state"] = b[2] == "Surat" ? "Gujarat" : "Maharashtra", ["suborders"] = new JArray(new JObject { ["sku"] = "E-" + tag, ["productName"] = "Soap 75 g", ["item_quantity"] = 1, ["selling_price"] = "55.00", ["discount"] = "0" }),
                });
            using (StandInServer easyecom = OutsideServices.Start(company, router, "easyecom_url"))
            {
                // The window covers the orders' fixed day.
                company.CallOk("ABDataService", "PulleShopOrderFromEasycom?created_at_min=2053-03-19%2000:00:00&created_at_max=2053-03-19%2023:59:59");
                // All three ids are saved in one call; the check after the block reads only the
                // company's tables, and a count of 2 distinct customers shows the repeated buyer
                // was matched.
                company.CallOk("ABDataService", "SaveShopifyOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=EasyEcom&save_for=Order",
                    new JArray(id.ToString(), (id + 1).ToString(), (id + 2).ToString()));
            }
            // Each buyer (known by his contact number) is his own customer, with his name and address; the one who ordered twice is found again.
            Assert.Equal("Meena Joshi, Nashik Maharashtra|Harish Patel, Surat Gujarat|Meena Joshi, Nashik Maharashtra|2", company.Scalar("select concat(group_concat(concat(trim(c.name), ', ', trim(c.address)) order by o.udf1 separator '|'), '|', "
                + "count(distinct c.id)) from tr_order o inner join mst_pos_customer c on c.id = o.pos_party_id where o.company_id = @c and o.udf1 in ('" + id + "', '" + (id + 1) + "', '" + (id + 2) + "')"));
        }

        /// <summary>
        /// An EasyEcom buyer made a customer from an order takes the city record of the company's
        /// city master whose name is the order's city, along with its state.
        /// </summary>
        [Fact]
        public void EasyEcom_buyer_made_a_customer_of_an_order_takes_his_city_from_the_city_master()
        {
            // The city name carries the tag so exactly one city of the master bears it.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), key = "ee" + tag, city = "Miraj " + tag;
            // id is 96000000 plus a value from 0 to 999999 taken from the tag's hash.
            long id = 96000000 + Math.Abs(tag.GetHashCode()) % 1000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=EasyEcom",
                JToken.FromObject(JsonConvert.SerializeObject(new { api_key = key, email = "shop@example.com", password = "pw" + tag, location_key = "ne" + tag })));
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=EasyEcom&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = "EasyEcom", auth_token = "shpat_easyecom_token" })));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Soap " + tag, ["mrp"] = 55, ["sales_rate"] = 55, ["mapping_codes"] = new JArray(new JObject { ["code"] = "E-" + tag }),
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            // The city is saved under the state named Maharashtra, the state the order gives.
            company.CallOk("ABDataService", "SaveUpdate_City?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = city,
                ["parent"] = company.Scalar("select id from mst_state where company_id = @c and name = 'Maharashtra'") });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.EasyEcom.Accounts[key] = new EasyEcomStandIn.Account { Email = "shop@example.com", Password = "pw" + tag, LocationKey = "ne" + tag };
            // The contact is "98" followed by id, since id is below 100000000.
            router.EasyEcom.Accounts[key].Orders.Add(new JObject
            {
                ["order_id"] = id, ["reference_code"] = "R-" + tag, ["order_date"] = "2053-03-21 11:00:00", ["customer_name"] = "Sakshi Pawar", ["contact_num"] = "98" + id % 100000000,
                ["address_line_1"] = "4 Market Yard", ["city"] = city, ["state"] = "Maharashtra", ["suborders"] = new JArray(new JObject { ["sku"] = "E-" + tag, ["productName"] = "Soap 75 g", ["item_quantity"] = 1, ["selling_price"] = "55.00", ["discount"] = "0" }),
            });
            using (StandInServer easyecom = OutsideServices.Start(company, router, "easyecom_url"))
            {
                company.CallOk("ABDataService", "PulleShopOrderFromEasycom?created_at_min=2053-03-21%2000:00:00&created_at_max=2053-03-21%2023:59:59");
                // The check after the block uses left joins with ifnull, so a customer without a
                // city or state yields an empty part instead of turning the whole concat null.
                company.CallOk("ABDataService", "SaveShopifyOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=EasyEcom&save_for=Order", new JArray(id.ToString()));
            }
            // The customer made for the order has the city of the master that bears the order's city, as the invoice path gives it.
            Assert.Equal(city + "|Maharashtra", company.Scalar("select concat(ifnull(ci.name, ''), '|', ifnull(s.name, '')) from tr_order o inner join mst_pos_customer c on c.id = o.pos_party_id "
                + "left outer join mst_city ci on ci.id = c.city_id left outer join mst_state s on s.id = c.state_id where o.company_id = @c and o.udf1 = '" + id + "'"));
        }

        /// <summary>
        /// Three WooCommerce guest orders (customer_id 0) from two buyers are saved together; each
        /// buyer is told apart by phone, takes his city from the master, and the buyer who ordered
        /// twice reuses his customer.
        /// </summary>
        [Fact]
        public void WooCommerce_guest_orders_of_two_buyers_are_saved_each_under_his_own_customer_with_his_city()
        {
            // The phone is "93" and seven digits from the tag's hash; each buyer adds a digit, 0
            // or 1.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = "guest-" + tag, phone = "93" + (Math.Abs(tag.GetHashCode()) % 10000000).ToString("D7");
            // id is 900 plus a value from 0 to 99999999 taken from the tag's hash.
            int id = 900 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=WooCommerce",
                JToken.FromObject(JsonConvert.SerializeObject(new { Consumer_Key = "ck_" + tag, Consumer_secret = "cs_" + tag, URL = OutsideServices.Setting(company, "gsp_url"), posting_option = 0 })));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Jaggery " + tag, ["mrp"] = 120, ["sales_rate"] = 120, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                ["mapping_codes"] = new JArray(new JObject { ["code"] = "J-" + tag }) });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The router's shop is filed under the consumer key of the config and checks its
            // secret.
            router.WooCommerce.Shops["ck_" + tag] = new WooCommerceStandIn.Shop { Secret = "cs_" + tag };
            // Guest checkouts (customer_id 0) of Sneha of Lonavala, Irfan of Vapi and Sneha again, their cities in the city master.
            foreach (string[] b in new[] { new[] { "Sneha", "0", "Lonavala", "Maharashtra" }, new[] { "Irfan", "1", "Vapi", "Gujarat" }, new[] { "Sneha", "0", "Lonavala", "Maharashtra" } })
            {
                // Cities are saved only while fewer than two orders exist, that is for the first
                // two buyers; the third entry reuses the first buyer's city.
                if (router.WooCommerce.Shops["ck_" + tag].Orders.Count < 2)
                    company.CallOk("ABDataService", "SaveUpdate_City?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = b[2] + " " + tag,
                        ["parent"] = company.Scalar("select id from mst_state where company_id = @c and name = '" + b[3] + "'") });
                // Order ids are id plus the count of orders already added, so id, id + 1 and id +
                // 2, with numbers G0 to G2.
                router.WooCommerce.Shops["ck_" + tag].Orders.Add(new JObject
                {
                    ["id"] = id + router.WooCommerce.Shops["ck_" + tag].Orders.Count, ["number"] = "G" + router.WooCommerce.Shops["ck_" + tag].Orders.Count, ["status"] = "processing", ["currency"] = "INR",
                    ["date_created"] = "2054-06-11T10:00:00", ["customer_id"] = 0, ["billing"] = new JObject { ["first_name"] = b[0], ["last_name"] = tag, ["city"] = b[2] + " " + tag, ["state"] = b[3], ["country"] = "IN", ["phone"] = phone + b[1] },
                    ["line_items"] = new JArray(new JObject { ["product_id"] = 21, ["sku"] = "J-" + tag, ["price"] = 120, ["quantity"] = 1, ["subtotal"] = "120.00", ["total"] = "120.00" }),
                });
            }
            using (StandInServer woo = OutsideServices.Start(company, router))
            {
                // The window covers the orders' fixed day.
                company.CallOk("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "&created_at_min=2054-06-11&created_at_max=2054-06-11");
                // The check after the block reads the first word of the customer's name and of the
                // city's name, with '-' where the customer has no city; a count of 2 distinct
                // customers shows the repeated buyer was matched.
                company.CallOk("ABDataService", "SaveWooCommerceOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=eMenu_MOB_Order",
                    new JArray(id.ToString(), (id + 1).ToString(), (id + 2).ToString()));
            }
            // Each guest (known by his phone) is his own customer, of his city; the one who ordered twice is found again.
            Assert.Equal("Sneha, Lonavala|Irfan, Vapi|Sneha, Lonavala|2", company.Scalar("select concat(group_concat(concat(substring_index(c.name, ' ', 1), ', ', ifnull(substring_index(ci.name, ' ', 1), '-')) order by o.udf1 separator '|'), '|', "
                + "count(distinct c.id)) from tr_order o inner join mst_pos_customer c on c.id = o.pos_party_id left join mst_city ci on ci.id = c.city_id where o.company_id = @c and o.udf1 in ('" + id + "', '" + (id + 1) + "', '" + (id + 2) + "')"));
        }

        /// <summary>
        /// A WooCommerce buyer made a customer from an order keeps his own billing lines as the
        /// customer address, while the order keeps full billing and shipping addresses.
        /// </summary>
        [Fact]
        public void WooCommerce_buyer_made_a_customer_of_an_order_keeps_his_billing_and_shipping_address_lines()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = "lines-" + tag;
            // id is 700 plus a value from 0 to 99999999 taken from the tag's hash; customer_id
            // uses the same value.
            int id = 700 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=WooCommerce",
                JToken.FromObject(JsonConvert.SerializeObject(new { Consumer_Key = "ck_" + tag, Consumer_secret = "cs_" + tag, URL = OutsideServices.Setting(company, "gsp_url"), posting_option = 0 })));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Kokum syrup " + tag, ["mrp"] = 150, ["sales_rate"] = 150, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                ["mapping_codes"] = new JArray(new JObject { ["code"] = "KS-" + tag }) });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The router's shop is filed under the consumer key of the config and checks its
            // secret.
            router.WooCommerce.Shops["ck_" + tag] = new WooCommerceStandIn.Shop { Secret = "cs_" + tag };
            router.WooCommerce.Shops["ck_" + tag].Orders.Add(new JObject
            {
                ["id"] = id, ["number"] = id.ToString(), ["status"] = "processing", ["currency"] = "INR", ["date_created"] = "2054-06-13T10:00:00", ["customer_id"] = id,
                ["billing"] = new JObject { ["first_name"] = "Nitin", ["last_name"] = tag, ["address_1"] = "14 Shivaji Road", ["address_2"] = "Rajarampuri", ["city"] = "Kolhapur", ["state"] = "Maharashtra", ["postcode"] = "416008", ["country"] = "IN", ["phone"] = "97" + id % 100000000 },
                ["shipping"] = new JObject { ["address_1"] = "Gala 3 Shiroli MIDC", ["address_2"] = "Pulachi Shiroli", ["city"] = "Kolhapur", ["state"] = "Maharashtra", ["postcode"] = "416122" },
                ["line_items"] = new JArray(new JObject { ["product_id"] = 23, ["sku"] = "KS-" + tag, ["price"] = 150, ["quantity"] = 1, ["subtotal"] = "150.00", ["total"] = "150.00" }),
            });
            using (StandInServer woo = OutsideServices.Start(company, router))
            {
                // The window covers the order's fixed day.
                company.CallOk("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "&created_at_min=2054-06-13&created_at_max=2054-06-13");
                company.CallOk("ABDataService", "SaveWooCommerceOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=eMenu_MOB_Order",
                    new JArray(id.ToString()));
            }
            // The customer address is billing address_1 and address_2 joined by a space; the
            // order's billing address adds city, state and postcode, and its shipping address is
            // built the same way from the shipping block.
            Assert.Equal("14 Shivaji Road Rajarampuri|14 Shivaji Road Rajarampuri Kolhapur Maharashtra 416008|Gala 3 Shiroli MIDC Pulachi Shiroli Kolhapur Maharashtra 416122", company.Scalar(
                "select concat(c.address, '|', o.billing_address, '|', o.shipping_address) from tr_order o inner join mst_pos_customer c on c.id = o.pos_party_id where o.company_id = @c and o.udf1 = '" + id + "'"));
        }

        /// <summary>
        /// WooCommerce lines are saved at the MRP with the shortfall off each unit when the item
        /// has an MRP, and at the shop's price with nothing off when its MRP is 0.
        /// </summary>
        [Fact]
        public void WooCommerce_order_line_of_an_item_without_an_MRP_is_saved_at_the_shop_price()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = "pune-" + tag;
            // id is 300 plus a value from 0 to 99999999 taken from the tag's hash.
            int id = 300 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=WooCommerce",
                JToken.FromObject(JsonConvert.SerializeObject(new { Consumer_Key = "ck_" + tag, Consumer_secret = "cs_" + tag, URL = OutsideServices.Setting(company, "gsp_url"), posting_option = 0 })));
            // N has an MRP of 0 and S an MRP of 60, both with a sales rate of 60.
            foreach (string sku in new[] { "N", "S" })
                company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = sku + " " + tag, ["mrp"] = sku == "S" ? 60 : 0, ["sales_rate"] = 60,
                    ["mapping_codes"] = new JArray(new JObject { ["code"] = sku + "-" + tag }), ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                    ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The router's shop is filed under the consumer key of the config and checks its
            // secret.
            router.WooCommerce.Shops["ck_" + tag] = new WooCommerceStandIn.Shop { Secret = "cs_" + tag };
            router.WooCommerce.Shops["ck_" + tag].Orders.Add(new JObject
            {
                ["id"] = id, ["number"] = id.ToString(), ["status"] = "processing", ["currency"] = "INR", ["date_created"] = "2053-03-11T10:00:00",
                ["billing"] = new JObject { ["first_name"] = "Nisha", ["last_name"] = "Patil", ["city"] = "Pune", ["state"] = "MH", ["postcode"] = "411001", ["country"] = "IN" },
                ["line_items"] = new JArray(new JObject { ["product_id"] = 13, ["sku"] = "N-" + tag, ["price"] = 85, ["quantity"] = 2, ["subtotal"] = "170.00", ["total"] = "170.00" },
                    new JObject { ["product_id"] = 14, ["sku"] = "S-" + tag, ["price"] = 55, ["quantity"] = 3, ["subtotal"] = "165.00", ["total"] = "165.00" }),
            });
            using (StandInServer woo = OutsideServices.Start(company, router))
            {
                // The window covers the order's fixed day.
                company.CallOk("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "&created_at_min=2053-03-11&created_at_max=2053-03-11");
                // amount holds quantity times rate before the shortfall, so the check adds
                // misc1_value to get the net: 180 - 15 = 165 for S, 170 + 0 for N; lines are
                // ordered by quantity.
                company.CallOk("ABDataService", "SaveWooCommerceOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=eMenu_MOB_Order",
                    new JArray(id.ToString()));
                // 2 of the item without an MRP at 85 are 170, no discount; 3 at 55 under the MRP of 60, 165.
                Assert.Equal("2 x 85 0 = 170|3 x 60 -15 = 165", company.Scalar("select group_concat(concat(round(d.qty), ' x ', round(d.rate), ' ', round(d.misc1_value), ' = ', round(d.amount + d.misc1_value)) order by d.qty separator '|') "
                    + "from tr_order o inner join tr_order_detail d on d.vid = o.id where o.company_id = @c and o.udf1 = '" + id + "'"));
            }
        }

        /// <summary>
        /// A Shopify line discount on an item without an MRP comes off the line both when the order
        /// is saved as an order and when it is saved as an invoice.
        /// </summary>
        [Fact]
        public void Shopify_line_discount_of_an_item_without_an_MRP_is_taken_off_the_order_and_the_invoice()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = new Uri(OutsideServices.Setting(company, "gsp_url")).Authority;
            // id is 7100000000 plus a value from 0 to 99999999 taken from the tag's hash, so it
            // needs a long.
            long id = 7100000000 + Math.Abs(tag.GetHashCode()) % 100000000;
            // The item's MRP is 0 and its sales rate 80; the saved rate comes from the shop's
            // price of 75.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Napkin " + tag, ["mrp"] = 0, ["sales_rate"] = 80, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                ["mapping_codes"] = new JArray(new JObject { ["code"] = "N-" + tag }) });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            ShopifyStandIn.Store store = router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            // Two orders, id and id + 1, carry the same line: 3 at 75 with 15 off.
            foreach (long order in new[] { id, id + 1 })
                store.Orders.Add(new JObject
                {
                    ["id"] = order, ["order_number"] = order % 10000, ["created_at"] = "2053-03-12T10:00:00", ["gateway"] = "manual", ["customer"] = new JObject { ["id"] = id + 3, ["first_name"] = "Asha", ["last_name"] = "Rao" },
                    ["billing_address"] = new JObject { ["address1"] = "4 Hill Road", ["city"] = "Pune", ["province"] = "Maharashtra", ["zip"] = "411001", ["country_code"] = "IN" },
                    ["line_items"] = new JArray(new JObject { ["sku"] = "N-" + tag, ["name"] = "Napkin", ["quantity"] = 3, ["price"] = "75.00", ["total_discount"] = "15.00" }),
                });
            using (StandInServer shopify = OutsideServices.Start(company, router))
            {
                // The config is saved inside the loop: the first round sets posting_option 0 and
                // saves order id, the second sets 1 and saves id + 1. Each round pulls both orders
                // again.
                foreach (int posting_option in new[] { 0, 1 })
                {
                    // The anonymous member takes the loop variable's name, which is why it is
                    // spelled posting_option.
                    company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=Shopify",
                        JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = shop, auth_token = "shpat_" + tag, posting_option })));
                    company.CallOk("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=2053-03-12&created_at_max=2053-03-12");
                    company.CallOk("ABDataService", "SaveShopifyOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=Order",
                        new JArray((id + posting_option).ToString()));
                }
                // 3 at 75 with 15 off the line are 210, as an order and as an invoice.
                Assert.Equal("3 x 75 -15 = 210", company.Scalar("select concat(round(d.qty), ' x ', round(d.rate), ' ', round(d.misc1_value), ' = ', round(d.taxable)) "
                    + "from tr_order o inner join tr_order_detail d on d.vid = o.id where o.company_id = @c and o.udf1 = '" + id + "'"));
                // The invoice from id + 1 is checked against its bill_amount, where the order from
                // id was checked against taxable.
                Assert.Equal("3 x 75 -15 = 210", company.Scalar("select concat(round(d.qty), ' x ', round(d.rate), ' ', round(d.misc1_value), ' = ', round(i.bill_amount)) "
                    + "from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id where i.company_id = @c and i.udf1 = '" + (id + 1) + "'"));
            }
        }

        /// <summary>
        /// A WooCommerce order discount and shipping charge are spread over the lines as document
        /// values, and their line shares must add up to exactly the order's totals.
        /// </summary>
        [Fact]
        public void WooCommerce_order_discount_and_shipping_taxed_with_the_lines_are_shared_out_to_no_more_than_the_order_gives()
        {
            // setup_query names the logged-in enterprise and the company, as
            // Update_CompanySalesSetup takes them.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = "nashik-" + tag, setup_query = "?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // id is 500 plus a value from 0 to 99999999 taken from the tag's hash.
            int id = 500 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=WooCommerce",
                JToken.FromObject(JsonConvert.SerializeObject(new { Consumer_Key = "ck_" + tag, Consumer_secret = "cs_" + tag, URL = OutsideServices.Setting(company, "gsp_url"), posting_option = 0 })));
            // G has an MRP of 650 and N an MRP of 0, both with a sales rate of 650.
            foreach (string sku in new[] { "G", "N" })
                company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = sku + " " + tag, ["mrp"] = sku == "G" ? 650 : 0, ["sales_rate"] = 650,
                    ["mapping_codes"] = new JArray(new JObject { ["code"] = sku + "-" + tag }), ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                    ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.WooCommerce.Shops["ck_" + tag] = new WooCommerceStandIn.Shop { Secret = "cs_" + tag };
            // The lines are 2 at 600 (1200) and 3 at 70 (210), 1410 in all, with 25 off the order
            // and 40 of shipping.
            router.WooCommerce.Shops["ck_" + tag].Orders.Add(new JObject
            {
                ["id"] = id, ["number"] = id.ToString(), ["status"] = "processing", ["currency"] = "INR", ["date_created"] = "2053-03-12T10:00:00", ["discount_total"] = "25.00", ["shipping_total"] = "40.00",
                ["billing"] = new JObject { ["first_name"] = "Sunil", ["last_name"] = "Pawar", ["city"] = "Nashik", ["state"] = "MH", ["postcode"] = "422001", ["country"] = "IN" },
                ["line_items"] = new JArray(new JObject { ["product_id"] = 15, ["sku"] = "G-" + tag, ["price"] = 600, ["quantity"] = 2, ["subtotal"] = "1200.00", ["total"] = "1200.00" },
                    new JObject { ["product_id"] = 16, ["sku"] = "N-" + tag, ["price"] = 70, ["quantity"] = 3, ["subtotal"] = "210.00", ["total"] = "210.00" }),
            });
            // The sales setup counts the document discount and the shipping for tax while the order is saved, and is put back after.
            string kept = company.CallOk("ABConfigurationService", "Display_CompanySalesSetup?company_id=" + company.CompanyId);
            // setup is a separate object parsed from kept, so changing it leaves kept as read.
            JObject setup = JObject.Parse(kept);
            // Merge sets caption, tax_behaviour and add_deduct on the first two document-wise
            // entries and keeps their other fields; the setup needs at least two such entries.
            // Entry 0 deducts the discount and entry 1 adds the shipping.
            for (int n = 0; n < 2; n++)
                ((JObject)setup["billing_setup_document_wise"][n]).Merge(new JObject { ["caption"] = n == 0 ? "Discount" : "Shipping", ["tax_behaviour"] = (int)ABTaxBehaviourType.Normal,
                    ["add_deduct"] = (int)(n == 0 ? ABBillSetupAddDeduct.Deduct : ABBillSetupAddDeduct.Add) });
            // The changed setup must be in place before the order is saved.
            company.CallOk("ABConfigurationService", "Update_CompanySalesSetup" + setup_query, setup);
            // The finally block puts the setup back even when the pull or save throws, since later
            // tests in the collection read the same company setup.
            try
            {
                using (StandInServer woo = OutsideServices.Start(company, router))
                {
                    company.CallOk("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "&created_at_min=2053-03-12&created_at_max=2053-03-12");
                    // The check after the restore reads only the sums of the line shares, -25.00
                    // and 40.00, so rounding of the single shares must not leave a remainder.
                    company.CallOk("ABDataService", "SaveWooCommerceOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=eMenu_MOB_Order",
                        new JArray(id.ToString()));
                }
            }
            finally
            {
                // kept is parsed afresh, so the restored setup is the one read before any change.
                company.CallOk("ABConfigurationService", "Update_CompanySalesSetup" + setup_query, JObject.Parse(kept));
            }
            // 1200 and 210 at the shop's prices share the 25 off and the 40 of shipping as 21.28 + 3.72 and 34.04 + 5.96.
            Assert.Equal("-25.00|40.00", company.Scalar("select concat(round(sum(d.document_misc1_value), 2), '|', round(sum(d.document_misc2_value), 2)) "
                + "from tr_order o inner join tr_order_detail d on d.vid = o.id where o.company_id = @c and o.udf1 = '" + id + "'"));
        }

        /// <summary>
        /// A Shopify order that includes tax keeps that flag as its tax style, and its order
        /// discount and shipping line are spread over the lines and added to the bill.
        /// </summary>
        [Fact]
        public void Shopify_order_discount_shipping_and_tax_inclusive_flag_are_kept_and_shared_out_as_the_order_gives()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = new Uri(OutsideServices.Setting(company, "gsp_url")).Authority, setup_query = "?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // id is 7200000000 plus a value from 0 to 99999999 taken from the tag's hash.
            long id = 7200000000 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = shop, auth_token = "shpat_" + tag, posting_option = 0 })));
            foreach (string sku in new[] { "G", "N" })
                company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = sku + " " + tag, ["mrp"] = sku == "G" ? 650 : 0, ["sales_rate"] = 650,
                    ["mapping_codes"] = new JArray(new JObject { ["code"] = sku + "-" + tag }), ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                    ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            // taxes_included, total_discounts and the price of the shipping line are the order
            // fields this test depends on.
            router.Shopify.Stores[shop].Orders.Add(new JObject
            {
                ["id"] = id, ["order_number"] = id % 10000, ["created_at"] = "2053-03-14T10:00:00", ["gateway"] = "manual", ["total_discounts"] = "25.00", ["taxes_included"] = true,
                ["shipping_lines"] = new JArray(new JObject { ["title"] = "Standard", ["price"] = "40.00" }), ["customer"] = new JObject { ["id"] = id + 3, ["first_name"] = "Meena", ["last_name"] = "Joshi" },
                ["billing_address"] = new JObject { ["address1"] = "7 College Road", ["city"] = "Nashik", ["province"] = "Maharashtra", ["zip"] = "422005", ["country_code"] = "IN" },
                ["line_items"] = new JArray(new JObject { ["sku"] = "G-" + tag, ["name"] = "Ghee", ["quantity"] = 2, ["price"] = "600.00", ["total_discount"] = "0.00" },
                    new JObject { ["sku"] = "N-" + tag, ["name"] = "Napkin", ["quantity"] = 3, ["price"] = "70.00", ["total_discount"] = "0.00" }),
            });
            // The sales setup deducts the document discount and adds the shipping, both counted for tax, while the order is saved, and is put back after.
            string kept = company.CallOk("ABConfigurationService", "Display_CompanySalesSetup?company_id=" + company.CompanyId);
            JObject setup = JObject.Parse(kept);
            // Same change as for WooCommerce, but both entries are set to ExclusiveforTax.
            for (int n = 0; n < 2; n++)
                ((JObject)setup["billing_setup_document_wise"][n]).Merge(new JObject { ["caption"] = n == 0 ? "Discount" : "Shipping", ["tax_behaviour"] = (int)ABTaxBehaviourType.ExclusiveforTax,
                    ["add_deduct"] = (int)(n == 0 ? ABBillSetupAddDeduct.Deduct : ABBillSetupAddDeduct.Add) });
            company.CallOk("ABConfigurationService", "Update_CompanySalesSetup" + setup_query, setup);
            // The finally block puts the setup back even when the pull or save throws.
            try
            {
                using (StandInServer shopify = OutsideServices.Start(company, router))
                {
                    company.CallOk("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=2053-03-14&created_at_max=2053-03-14");
                    // The check after the restore groups by o.id to get one row, and compares
                    // tax_style with the Inclusive value as a number.
                    company.CallOk("ABDataService", "SaveShopifyOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=Order",
                        new JArray(id.ToString()));
                }
            }
            finally
            {
                company.CallOk("ABConfigurationService", "Update_CompanySalesSetup" + setup_query, JObject.Parse(kept));
            }
            // Tax-inclusive; 1200 and 210 at the shop's prices share the 25 off as 21.28 + 3.72 and the 40 of shipping as 34.04 + 5.96; the bill 1410 - 25 + 40.
            Assert.Equal((int)ABTaxStyle.Inclusive + "|-25.00|40.00|1425.00", company.Scalar("select concat(o.tax_style, '|', round(sum(d.document_misc1_value), 2), '|', round(sum(d.document_misc2_value), 2), '|', round(o.bill_amount, 2)) "
                + "from tr_order o inner join tr_order_detail d on d.vid = o.id where o.company_id = @c and o.udf1 = '" + id + "' group by o.id"));
        }

        /// <summary>
        /// A Shopify invoice posts the order's discount and shipping, so the bill and the
        /// customer's debit both hold the net.
        /// </summary>
        [Fact]
        public void Shopify_invoice_posts_the_order_discount_and_shipping_its_bill_holds()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = new Uri(OutsideServices.Setting(company, "gsp_url")).Authority;
            // id is 7300000000 plus a value from 0 to 99999999 taken from the tag's hash.
            long id = 7300000000 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = shop, auth_token = "shpat_" + tag, posting_option = 1 })));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Jaggery " + tag, ["mrp"] = 0, ["sales_rate"] = 600, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                ["mapping_codes"] = new JArray(new JObject { ["code"] = "J-" + tag }) });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            // Shipping is read from total_shipping_price_set.shop_money.amount and the discount
            // from total_discounts; 5 at 600 is 3000.
            router.Shopify.Stores[shop].Orders.Add(new JObject
            {
                ["id"] = id, ["order_number"] = id % 10000, ["created_at"] = "2053-03-15T10:00:00", ["gateway"] = "manual", ["total_discounts"] = "120.00",
                ["total_shipping_price_set"] = new JObject { ["shop_money"] = new JObject { ["amount"] = "75.00" } }, ["customer"] = new JObject { ["id"] = id + 3, ["first_name"] = "Sunita", ["last_name"] = "Patil" },
                ["billing_address"] = new JObject { ["city"] = "Nashik", ["province"] = "Maharashtra", ["zip"] = "422013", ["country_code"] = "IN" },
                ["line_items"] = new JArray(new JObject { ["sku"] = "J-" + tag, ["name"] = "Jaggery", ["quantity"] = 5, ["price"] = "600.00", ["total_discount"] = "0.00" }),
            });
            using (StandInServer shopify = OutsideServices.Start(company, router))
            {
                company.CallOk("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=2053-03-15&created_at_max=2053-03-15");
                // The check after the block sums only debit postings that name a party or POS
                // party, that is the customer's debit, leaving out the debit of the discount
                // ledger.
                company.CallOk("ABDataService", "SaveShopifyOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=Order",
                    new JArray(id.ToString()));
            }
            // 3000 less 120 off and 75 of shipping: the bill and the customer's debit alike (a discount ledger in the setup debits beside it).
            Assert.Equal("2955.00|2955.00", company.Scalar("select concat(round(i.bill_amount, 2), '|', round(sum(t.amount), 2)) from tr_invoice i inner join et_transaction_master t on t.vid = i.id and t.debit_credit = "
                + (int)AbDebitCredit.Debit + " and coalesce(t.party_id, t.pos_party_id) is not null where i.company_id = @c and i.udf1 = '" + id + "' group by i.id"));
        }

        /// <summary>
        /// The same as the Shopify invoice above, for a WooCommerce order, which carries its
        /// discount and shipping as discount_total and shipping_total.
        /// </summary>
        [Fact]
        public void WooCommerce_invoice_posts_the_order_discount_and_shipping_its_bill_holds()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = "satara-" + tag;
            // id is 700 plus a value from 0 to 99999999 taken from the tag's hash.
            int id = 700 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=WooCommerce",
                JToken.FromObject(JsonConvert.SerializeObject(new { Consumer_Key = "ck_" + tag, Consumer_secret = "cs_" + tag, URL = OutsideServices.Setting(company, "gsp_url"), posting_option = 1 })));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Kokum " + tag, ["mrp"] = 0, ["sales_rate"] = 600, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                ["mapping_codes"] = new JArray(new JObject { ["code"] = "K-" + tag }) });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // The router's shop is filed under the consumer key of the config and checks its
            // secret.
            router.WooCommerce.Shops["ck_" + tag] = new WooCommerceStandIn.Shop { Secret = "cs_" + tag };
            router.WooCommerce.Shops["ck_" + tag].Orders.Add(new JObject
            {
                ["id"] = id, ["number"] = id.ToString(), ["status"] = "processing", ["currency"] = "INR", ["date_created"] = "2053-03-16T10:00:00", ["discount_total"] = "120.00", ["shipping_total"] = "75.00",
                ["billing"] = new JObject { ["first_name"] = "Vasant", ["last_name"] = "Jadhav", ["city"] = "Satara", ["state"] = "Maharashtra", ["postcode"] = "415001", ["country"] = "IN" },
                ["line_items"] = new JArray(new JObject { ["product_id"] = 19, ["sku"] = "K-" + tag, ["price"] = 600, ["quantity"] = 5, ["subtotal"] = "3000.00", ["total"] = "3000.00" }),
            });
            using (StandInServer woo = OutsideServices.Start(company, router))
            {
                company.CallOk("ABDataService", "PullOrderFromWooCommerce?shop_name=" + shop + "&created_at_min=2053-03-16&created_at_max=2053-03-16");
                // The check after the block sums only the customer's debit postings, those that
                // name a party or POS party.
                company.CallOk("ABDataService", "SaveWooCommerceOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=eMenu_MOB_Order",
                    new JArray(id.ToString()));
            }
            // 3000 less 120 off and 75 of shipping: the bill and the customer's debit alike (a discount ledger in the setup debits beside it).
            Assert.Equal("2955.00|2955.00", company.Scalar("select concat(round(i.bill_amount, 2), '|', round(sum(t.amount), 2)) from tr_invoice i inner join et_transaction_master t on t.vid = i.id and t.debit_credit = "
                + (int)AbDebitCredit.Debit + " and coalesce(t.party_id, t.pos_party_id) is not null where i.company_id = @c and i.udf1 = '" + id + "' group by i.id"));
        }

        /// <summary>
        /// Shopify orders without a customer object are saved under a customer found by phone or,
        /// when the phone is empty, by email; the buyer who ordered twice reuses his customer.
        /// </summary>
        [Fact]
        public void Shopify_orders_without_a_customer_are_saved_each_under_the_buyer_of_his_phone_or_email()
        {
            // The phone is "95" and eight digits from the tag's hash, ten digits in all.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), shop = new Uri(OutsideServices.Setting(company, "gsp_url")).Authority, phone = "95" + (Math.Abs(tag.GetHashCode()) % 100000000).ToString("D8");
            // id is 7400000000 plus a value from 0 to 99999999 taken from the tag's hash.
            long id = 7400000000 + Math.Abs(tag.GetHashCode()) % 100000000;
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=" + shop + "&IntType=Shopify",
                JToken.FromObject(JsonConvert.SerializeObject(new { shop_name = shop, auth_token = "shpat_" + tag, posting_option = 0 })));
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Tea " + tag, ["mrp"] = 200, ["sales_rate"] = 200, ["type"] = (int)AbItemType.Service,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
                ["mapping_codes"] = new JArray(new JObject { ["code"] = "T-" + tag }) });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // Each buyer below is given as first name, phone, email and city; the second has an
            // email and an empty phone. Ids are id plus the count of orders already added.
            router.Shopify.Stores[shop] = new ShopifyStandIn.Store { AccessToken = "shpat_" + tag };
            // Guests without a customer: Lata of Mumbai with a phone, Vivek of Surat with only an email, and Lata again.
            foreach (string[] b in new[] { new[] { "Lata", phone, "", "Mumbai" }, new[] { "Vivek", "", "vivek" + tag + "@example.com", "Surat" }, new[] { "Lata", phone, "", "Mumbai" } })
                router.Shopify.Stores[shop].Orders.Add(new JObject
                {
                    ["id"] = id + router.Shopify.Stores[shop].Orders.Count, ["order_number"] = 4100 + router.Shopify.Stores[shop].Orders.Count, ["created_at"] = "2053-03-22T10:00:00", ["gateway"] = "manual", ["phone"] = b[1], ["email"] = b[2],
                    ["billing_address"] = new JObject { ["first_name"] = b[0], ["last_name"] = tag, ["address1"] = "3 Hill Road", ["city"] = b[3], ["province"] = b[3] == "Surat" ? "Gujarat" : "Maharashtra", ["country_code"] = "IN" },
                    ["line_items"] = new JArray(new JObject { ["sku"] = "T-" + tag, ["name"] = "Tea", ["quantity"] = 1, ["price"] = "200.00", ["total_discount"] = "0.00" }),
                });
            using (StandInServer shopify = OutsideServices.Start(company, router))
            {
                // The window covers the orders' fixed day.
                company.CallOk("ABDataService", "PullOrderFromShopify?shop_name=" + shop + "&created_at_min=2053-03-22&created_at_max=2053-03-22");
                // The check after the block reads the first word of the customer's name and the
                // last two words of the trimmed address, city and state; a count of 2 distinct
                // customers shows the repeated buyer was matched.
                company.CallOk("ABDataService", "SaveShopifyOrder?counter_id=" + company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default'") + "&shop_name=" + shop + "&save_for=Order",
                    new JArray(id.ToString(), (id + 1).ToString(), (id + 2).ToString()));
            }
            // Each buyer is his own customer, of his city; the one who ordered twice is found again.
            Assert.Equal("Lata, Mumbai Maharashtra|Vivek, Surat Gujarat|Lata, Mumbai Maharashtra|2", company.Scalar("select concat(group_concat(concat(substring_index(c.name, ' ', 1), ', ', substring_index(trim(c.address), ' ', -2)) order by o.udf1 separator '|'), '|', "
                + "count(distinct c.id)) from tr_order o inner join mst_pos_customer c on c.id = o.pos_party_id where o.company_id = @c and o.udf1 in ('" + id + "', '" + (id + 1) + "', '" + (id + 2) + "')"));
        }

        /// <summary>
        /// A pulled Vinculum invoice saved as the company's invoice keeps the tax amount of its
        /// line and posts that tax beside the sales.
        /// </summary>
        [Fact]
        public void Vinculum_invoice_keeps_the_tax_of_its_line_and_posts_it()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The invoice's orderLocationName below must match this mapping's Vinculum warehouse
            // name.
            company.CallOk("ABDataService", "SaveVinculumWarehouseMapping", new JArray(new JObject { ["ab_warehouse"] = new JObject { ["id"] = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1") }, ["vinculum_warehouse"] = "Pune DC" }));
            // The party's name is the customerName of the invoice below; its state is the one
            // whose code_no is '27'.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new AbIPartyMaster { id = Guid.NewGuid().ToString(), name = "Meera Iyer " + tag, id_name = "Meera Iyer " + tag, shipping_address_same = true,
                billing_address = new ABAddressInfo { address = "5 Hill Road", pin = "411001", country = "IN", state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } });
            string hsn = Guid.NewGuid().ToString();
            // The classification points at the company's 18 % tax code; its name is "0902"
            // followed by up to four digits from the tag's hash.
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", new JObject { ["id"] = hsn, ["name"] = "0902" + Math.Abs(tag.GetHashCode()) % 10000,
                ["tax_detail"] = new JArray(new JObject { ["effective_from"] = "2024-04-01", ["tax_code"] = new JObject { ["id"] = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 18") } }) });
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Tea V-" + tag, ["mrp"] = 300, ["sales_rate"] = 300, ["type"] = (int)AbItemType.Service,
                ["gst_classification_id"] = hsn, ["mapping_codes"] = new JArray(new JObject { ["code"] = "V-" + tag }), ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // 2 at 250 is 500, and 18 % of it is the 90 of tax on the line.
            OutsideServices.Vinculum(company, router, tag).Invoices.Add(new JObject
            {
                ["orderId"] = "T" + tag, ["orderNo"] = "SO-T" + tag, ["orderLocationName"] = "Pune DC", ["status"] = "Shipped complete", ["orderDate"] = DateTime.Today.AddHours(12).ToString("yyyy-MM-dd HH:mm:ss"),
                ["orderAmount"] = 590, ["orderCurrency"] = "INR", ["conversionRate"] = 1, ["customerName"] = "Meera Iyer " + tag, ["billState"] = "Maharashtra",
                ["items"] = new JArray(new JObject { ["lineno"] = "1", ["sku"] = "V-" + tag, ["status"] = "Shipped complete", ["orderQty"] = 2, ["shippedQty"] = 2, ["unitPrice"] = 250, ["taxAmount"] = 90, ["gstRt"] = 18, ["igstAmt"] = 90, ["igstRt"] = 18 }),
            });
            using (StandInServer vinculum = OutsideServices.Start(company, router))
            {
                // The invoice was dated today at noon, inside the today-to-today window.
                company.CallOk("ABDataService", "PullFromVinculum?vtype=Invoice&from_date=" + today + "&to_date=" + today);
                // The header id found by order_id is the body of the save, done at the company's
                // default location.
                JObject saved = company.Call("ABDataService", "SaveVinculumInvoice?branch_id=" + company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"),
                    new JArray(company.Scalar("select id from vinculum_header where company_id = @c and order_id = 'T" + tag + "'")));
                // The check below groups by the detail id; with one detail line the sums run over
                // every posting of the invoice.
                Assert.True((int)saved["ReturnCode"] == (int)APIReturnCode.Success && saved["JsonDataTable"].Type == JTokenType.Null, saved.ToString());
                // The line keeps Vinculum's tax of 90, and its GST is posted beside the sales of 500.
                Assert.Equal("90.000000|500.000000|90.000000", company.Scalar("select concat(d.tax_amount, '|', sum(if(l.name = 'Sales', t.amount, 0)), '|', sum(if(l.name like '%GST%', t.amount, 0))) from tr_invoice i "
                    + "inner join tr_invoice_detail d on d.vid = i.id inner join et_transaction_master t on t.vid = i.id inner join mst_ledger l on l.id = t.gl_id where i.company_id = @c and i.udf1 = 'T" + tag + "' group by d.id"));
            }
        }

        /// <summary>
        /// A day with more invoices than one page holds must have every invoice pulled, not only
        /// the first page.
        /// </summary>
        [Fact]
        public void Vinculum_invoices_of_a_day_past_the_first_page_are_all_pulled()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // All 51 invoices go into the one account, dated on the same fixed day.
            VinculumStandIn.Account account = OutsideServices.Vinculum(company, router, tag);
            // Vinculum lists 50 a page: 51 invoices take two.
            for (int n = 0; n < 51; n++)
                account.Invoices.Add(new JObject
                {
                    ["orderId"] = "P" + n + tag, ["orderNo"] = "SO-P" + n + tag, ["orderLocationName"] = "Pune DC", ["status"] = "Shipped complete", ["orderDate"] = "2053-05-12 12:00:00",
                    ["orderAmount"] = 295, ["orderCurrency"] = "INR", ["conversionRate"] = 1, ["customerName"] = "Meera Iyer " + tag,
                    ["items"] = new JArray(new JObject { ["lineno"] = "1", ["sku"] = "V-" + tag, ["status"] = "Shipped complete", ["orderQty"] = 1, ["shippedQty"] = 1, ["unitPrice"] = 250, ["taxAmount"] = 45 }),
                });
            // The using has no braces, so the server lives only for the pull.
            using (StandInServer vinculum = OutsideServices.Start(company, router))
                company.CallOk("ABDataService", "PullFromVinculum?vtype=Invoice&from_date=2053-05-12&to_date=2053-05-12");
            // order_id like 'P%tag' matches the "P" + n + tag ids of all 51 invoices.
            Assert.Equal("51", company.Scalar("select count(*) from vinculum_header where company_id = @c and order_id like 'P%" + tag + "'"));
        }
    }
}
