/*
 * These tests drive the masters operations of the data and utility services through the shared
 * CompanyFixture, checking each result both in the service's own Display, ShortList and List
 * replies and directly in the database through Scalar queries. Each test makes its own records
 * under fresh GUIDs, and most names carry a slice of that GUID, so tests that share one company
 * never meet a name already taken. The Item and Party helpers create the items and parties other
 * records point at. Refused checks that an operation is turned down, and Body turns the typed
 * document classes into request bodies. No test depends on another having run first.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// More masters jobs through the running host, on the company of the "Company" collection:
    /// duplicate names of customers, locations and units, tax codes and TDS sections, item
    /// specifications and item templates, prices and charges, the other masters, places, party
    /// masters, a dispatch's shipping address, merge and delete.
    /// </summary>
    [Collection("Company")]
    public class MasterJobs2Tests
    {
        /// <summary>
        /// A date in the Microsoft JSON "/Date(ms)/" form, sent as effective_from and valid_upto.
        /// Body writes dates in this same form.
        /// </summary>
        private const string December = "/Date(1796083200000)/";
        /// <summary>
        /// xUnit passes the fixture in through the constructor. The fixture holds the company every
        /// call and query below works on.
        /// </summary>
        private readonly CompanyFixture company;

        public MasterJobs2Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Besides giving record ids, the first four or six characters of each GUID are added to
        /// names. Without them a second run would collide with names saved before, because
        /// duplicate names are refused.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Each of these three properties runs its query again on every read, because nothing is
        /// cached. Where several rows match, "limit 1" takes one of them.
        /// </summary>
        private string Unit => company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
        private string Location => company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
        private string Warehouse => company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");

        /// <summary>
        /// Creates an item and returns its id. The name gets a GUID suffix, so Item("Shirt") saves
        /// a name like "Shirt" plus a space and six id characters. Tests that need the exact name
        /// read it back from the database.
        /// </summary>
        private string Item(string name)
        {
            string id = NewId();
            // is_new_mode=true makes the call an insert under the given id. Group and stock unit
            // are any row that matches the queries.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["stock_unit_id"] = Unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            // Callers use the returned id, not the name, to point documents and lines at this
            // item.
            return id;
        }

        /// <summary>
        /// Creates a party of the given master_type ("Customer" or "Vendor" below) with both
        /// addresses filled, and returns its id.
        /// </summary>
        private string Party(string type, string name)
        {
            string id = NewId();
            // The state is looked up by its code number in the company's state table. DeepClone
            // gives the shipping address a copy of its own instead of the same token as the
            // billing address.
            var address = new JObject { ["address"] = "4 Station Road", ["country"] = "IN", ["pin"] = "411001",
                ["state"] = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") };
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + type + "&is_new_mode=true",
                new JObject { ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["billing_address"] = address, ["shipping_address"] = address.DeepClone() });
            return id;
        }

        /// <summary>
        /// Unlike CallOk, Call does not require success. This helper asserts that the return code
        /// is anything but Success, then returns the whole answer so callers can check its Message.
        /// </summary>
        private JObject Refused(string operation, JObject body)
        {
            JObject answer = company.Call("ABDataService", operation, body);
            Assert.NotEqual((int)APIReturnCode.Success, (int)answer["ReturnCode"]);
            return answer;
        }

        [Fact]
        public void A_customer_location_or_unit_under_a_name_taken_is_refused()
        {
            // Creates a customer to get a name that is certain to be taken.
            string customer = Party("Customer", "Konkan Foods");
            // Reads the stored name, suffix included, so the second save below repeats it exactly.
            string name = company.Scalar("select name from mst_party where id = '" + customer + "'");
            string again = NewId();
            // A new customer under the same name is refused with a message that contains "already
            // exist".
            Assert.Contains("already exist", (string)Refused("SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject { ["id"] = again, ["name"] = name })["Message"]);
            // A count of "0" shows the refused save left no row under the new id behind.
            Assert.Equal("0", company.Scalar("select count(*) from mst_party where id = '" + again + "'"));
            // The same name as a vendor is another master.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = name });

            // The two units differ only in id and sequence, so the refusal of the second one comes
            // from the name alone.
            company.CallOk("ABDataService", "SaveUpdate_ItemUnit?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "CTN9", ["sequence"] = 0 });
            Refused("SaveUpdate_ItemUnit?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "CTN9", ["sequence"] = 2 });

            // Starts from the default location as the service shows it, so every field a save
            // needs is already present.
            JObject branch = JObject.Parse(company.CallOk("ABDataService", "Display_Location?location_id=" + Location));
            // A fresh id plus is_new_mode=true make the copy a new location. Its name changes, its
            // code is cleared and predefined is set to false.
            branch["id"] = NewId();
            branch["name"] = "Nagpur Depot";
            branch["code_config"] = new JObject { ["code"] = "" };
            branch["predefined"] = false;
            company.CallOk("ABDataService", "SaveUpdate_Location?is_new_mode=true", branch);
            // The new location must show up in the short list under its name.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_Location?new_id=")), l => (string)l["name"] == "Nagpur Depot");
            // The same body under yet another id repeats the name just saved, so this save is
            // refused.
            branch["id"] = NewId();
            Refused("SaveUpdate_Location?is_new_mode=true", branch);
        }

        [Fact]
        public void Tax_codes_keep_their_code_and_TDS_sections_and_HSN_codes_are_listed()
        {
            string id = NewId();
            // A tax code sent with name and rate only.
            company.CallOk("ABDataService", "SaveUpdate_TaxCode?is_new_mode=true", new JObject { ["id"] = id, ["name"] = "GST 40", ["rate"] = 40 });
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_TaxCode?id=" + id));
            // The service gives the code a number of its own, which must not be 0.
            Assert.NotEqual(0, (int)shown["code_config"]["code_no"]);
            // The number shown must match the code_no column stored in the database.
            Assert.Equal((string)shown["code_config"]["code_no"], company.Scalar("select code_no from mst_tax_code where id = '" + id + "'"));
            // Short lists carry their key as "ID" in capitals, while Display replies use "id".
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_TaxCode?new_id=")), t => (string)t["ID"] == id);

            // With party_id left empty, the rate comes back as the code's own 40.
            JObject tax = JObject.Parse(company.CallOk("ABDataService", "GetTaxInfo?tax_id=" + id + "&party_id=&vtype=SalesInvoice"));
            Assert.Equal(40.0, (double)tax["tax_rate"]);

            // Section 194C must already be in the company's list, since this test never saves one.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_TDSSection?new_id=")), s => (string)s["name"] == "194C");

            // Each HSN classification saved here is found by id in GetAllHSNInfo.
            string hsn = NewId();
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", new JObject { ["id"] = hsn, ["name"] = "0910" });
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetAllHSNInfo")), h => (string)h["id"] == hsn);
        }

        [Fact]
        public void An_item_takes_a_specification_of_a_template()
        {
            // Every id is made before any save, because each later record points at an earlier
            // one: type to group, value to type, template line to type. The item's specification
            // then points at both type and value.
            string group = NewId(), type = NewId(), value = NewId(), template = NewId(), item = Item("Shirt");
            company.CallOk("ABDataService", "SaveUpdate_ItemSpecificationGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Look" });
            company.CallOk("ABDataService", "SaveUpdate_ItemSpecificationType?is_new_mode=true", new JObject { ["id"] = type, ["name"] = "Colour", ["parent"] = new JObject { ["id"] = group } });
            company.CallOk("ABDataService", "SaveUpdate_ItemSpecificationValue?is_new_mode=true", new JObject { ["id"] = value, ["name"] = "Indigo", ["specification"] = new JObject { ["id"] = type } });
            company.CallOk("ABDataService", "SaveUpdate_ItemSpecificationTemplate?is_new_mode=true", new JObject
            {
                ["id"] = template, ["name"] = "Shirts",
                ["detail"] = new JArray { new JObject { ["id"] = NewId(), ["specification"] = new JObject { ["id"] = type } } },
            });
            // Display replaces a stored reference with the referenced record, so the type's parent
            // comes back with the group's name.
            Assert.Equal("Look", (string)JObject.Parse(company.CallOk("ABDataService", "Display_ItemSpecificationType?id=" + type))["parent"]["name"]);
            Assert.Equal("Colour", (string)JObject.Parse(company.CallOk("ABDataService", "Display_ItemSpecificationValue?id=" + value))["specification"]["name"]);
            // The template's first detail line keeps the specification type it was saved with.
            Assert.Equal(type, (string)JObject.Parse(company.CallOk("ABDataService", "Display_ItemSpecificationTemplate?id=" + template))["detail"][0]["specification"]["id"]);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_ItemSpecificationTemplate?new_id=")), t => (string)t["ID"] == template);

            // Links the item to the type and value, with sequence 1.
            company.CallOk("ABDataService", "Save_ItemSpecification", new JObject { ["id"] = NewId(), ["item_id"] = item, ["specification_id"] = type, ["value_id"] = value, ["value"] = "Indigo", ["sequence"] = 1 });
            // Single() fails unless the fresh item has exactly one specification row. The row
            // carries the names of both value and type.
            JToken spec = JArray.Parse(company.CallOk("ABDataService", "Display_ItemSpecification?item_id=" + item)).Single();
            Assert.Equal("Indigo", (string)spec["value_name"]);
            Assert.Equal("Colour", (string)spec["specification_name"]);
        }

        [Fact]
        public void Free_suggested_similar_and_set_templates_keep_their_items()
        {
            string item = Item("Soap");
            // All four template kinds take the same body shape, and each gets the same save, show
            // and failed-update checks.
            foreach (string kind in new[] { "FreeItemTemplate", "SuggestedItemTemplate", "SimilarItemTemplate", "ItemSetTemplate" })
            {
                string id = NewId(), line = NewId();
                company.CallOk("ABDataService", "SaveUpdate_" + kind + "?is_new_mode=true", new JObject
                {
                    ["id"] = id, ["name"] = kind,
                    ["detail"] = new JArray { new JObject { ["id"] = line, ["item"] = new JObject { ["id"] = item }, ["qty"] = 2, ["rate"] = 5 } },
                });
                // After the insert, the first detail line points at the item.
                Assert.Equal(item, (string)JObject.Parse(company.CallOk("ABDataService", "Display_" + kind + "?id=" + id))["detail"][0]["item"]["id"]);
                // A change that cannot be saved (its line twice under one id) leaves the line kept before.
                JObject twice = new JObject { ["id"] = line, ["item"] = new JObject { ["id"] = item }, ["qty"] = 3, ["rate"] = 5 };
                // is_new_mode=false makes this an update of the saved template. It must not
                // succeed.
                Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABDataService", "SaveUpdate_" + kind + "?is_new_mode=false", new JObject { ["id"] = id, ["name"] = kind, ["detail"] = new JArray { twice, twice.DeepClone() } })["ReturnCode"]);
                // The line saved by the insert is still shown, so the refused update removed
                // nothing.
                Assert.Equal(item, (string)JObject.Parse(company.CallOk("ABDataService", "Display_" + kind + "?id=" + id))["detail"][0]["item"]["id"]);
            }
            // Only two of the four kinds are checked in their short lists.
            Assert.NotEmpty(JArray.Parse(company.CallOk("ABDataService", "ShortList_FreeItemTemplate?new_id=")));
            Assert.NotEmpty(JArray.Parse(company.CallOk("ABDataService", "ShortList_SuggestedItemTemplate?new_id=")));
        }

        [Fact]
        public void A_price_list_of_a_category_gives_the_item_its_rate_and_metal_rates_and_party_charges_are_the_latest()
        {
            // The category must exist before the price list that names it is saved.
            string category = NewId(), list = NewId(), item = Item("Rice");
            company.CallOk("ABDataService", "SaveUpdate_PriceCategory?master_type=PRICE_CATEGORY&is_new_mode=true", new JObject { ["id"] = category, ["name"] = "Wholesale" });
            // A price list is keyed by master_id rather than id, and its item rates go in
            // rate_detail.
            company.CallOk("ABDataService", "SaveUpdate_Price?master_type=ITEM_PRICE_SALES&is_new_mode=true", new JObject
            {
                ["master_id"] = list, ["description"] = "December", ["effective_from"] = December, ["price_category_id"] = category,
                ["rate_detail"] = new JArray { new JObject { ["item_id"] = item, ["rate"] = 120, ["mrp"] = 150 } },
            });
            // Display_Price takes the same master_type. An empty brand_id still returns the list's
            // 120.
            Assert.Equal(120.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_Price?master_type=ITEM_PRICE_SALES&master_id=" + list + "&brand_id="))["rate_detail"][0]["rate"]);
            // DisplayItemPrice returns every price list that holds the item, so the one saved here
            // is picked out by rate_list_id.
            JObject prices = JObject.Parse(company.CallOk("ABDataService", "DisplayItemPrice?item_id=" + item + "&sub_item_id="));
            JToken sales = prices["sales_rate_list"].Single(r => (string)r["rate_list_id"] == list);
            Assert.Equal(120.0, (double)sales["rate"]);
            // The category comes back by name, joined in from the category saved above.
            Assert.Equal("Wholesale", (string)sales["price_category_name"]);

            company.CallOk("ABDataService", "SaveUpdate_MetalRate?is_new_mode=true", new JObject { ["id"] = NewId(), ["effective_from"] = December, ["gold_rate"] = 6100, ["silver_rate"] = 76 });
            // The latest rate on or before the asked date is expected to be the 6100 just saved.
            Assert.Equal(6100.0, (double)JObject.Parse(company.CallOk("ABDataService", "GetLatestMetalRate?effective_from=2026-12-31"))["gold_rate"]);

            string party = Party("Customer", "Malabar Stores");
            // Charges, like prices, are keyed by master_id, and each detail row holds one party's
            // amounts.
            company.CallOk("ABDataService", "SaveUpdate_PartywiseCharges?master_type=FormPartywiseChargesFlat&is_new_mode=true", new JObject
            {
                ["master_id"] = NewId(), ["description"] = "Freight", ["effective_from"] = December,
                ["detail"] = new JArray { new JObject { ["party_id"] = party, ["misc1_item"] = 3 } },
            });
            // GetLatestCharges lists rows for all parties, so this test's row is found by
            // party_id.
            JToken charge = JArray.Parse(company.CallOk("ABDataService", "GetLatestCharges?master_type=FormPartywiseChargesFlat&effective_from=2026-12-31")).Single(c => (string)c["party_id"] == party);
            Assert.Equal(3.0, (double)charge["misc1_item"]);

            string rates = NewId();
            // A currency is created from query parameters alone, with no body.
            company.CallOk("ABDataService", "SaveUpdate_Currency?is_new_mode=true&code=EUR&decimal_digit=2");
            company.CallOk("ABDataService", "SaveUpdate_CurrencyConversionRate?is_new_mode=true", new JObject
            {
                ["master_id"] = rates, ["description"] = "December", ["effective_from"] = December,
                ["rate_detail"] = new JArray { new JObject { ["currency_code"] = "EUR", ["rate"] = 90.5 } },
            });
            // Single() fails unless GetCurrencyConversionRate returns exactly one EUR row.
            Assert.Equal(90.5, (double)JArray.Parse(company.CallOk("ABDataService", "GetCurrencyConversionRate?currency_code=EUR&effective_from=2026-12-31")).Single()["rate"]);
            // rate_detail_json is a string that holds JSON, so it is parsed a second time before
            // its rows can be read.
            JArray listed = JArray.Parse((string)JObject.Parse(company.CallOk("ABDataService", "DisplayCurrencyConversionRate?master_id=" + rates))["rate_detail_json"]);
            Assert.Equal(90.5, (double)listed.Single(r => (string)r["currency_code"] == "EUR")["rate"]);
        }

        [Fact]
        public void Terms_stages_categories_heads_and_common_masters_are_saved_and_shown()
        {
            // The five kinds share one body shape of id and name. The suffix keeps names unique
            // across runs.
            foreach (string kind in new[] { "PaymentTerms", "PaymentStage", "ProgressMilestonePayment", "BankRef", "ExpenseHeadMaster" })
            {
                string id = NewId();
                company.CallOk("ABDataService", "SaveUpdate_" + kind + "?is_new_mode=true", new JObject { ["id"] = id, ["name"] = kind + " " + id.Substring(0, 4) });
                JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_" + kind + "?id=" + id));
                Assert.Equal(kind + " " + id.Substring(0, 4), (string)shown["name"]);
                // Only these two kinds are checked for a nonzero code number.
                if (kind == "BankRef" || kind == "PaymentTerms") Assert.NotEqual(0, (int)shown["code_config"]["code_no"]);
            }
            string category = NewId(), common = NewId();
            // Document categories take their master_type in the query string both when saved and
            // when shown.
            company.CallOk("ABDataService", "SaveUpdate_DocumentCategory?master_type=doc_category_master&is_new_mode=true", new JObject { ["id"] = category, ["name"] = "Contracts" });
            Assert.Equal("Contracts", (string)JObject.Parse(company.CallOk("ABDataService", "Display_DocumentCategory?master_type=doc_category_master&id=" + category))["name"]);
            // A common master takes its type in the body as the AbMenuMaster number, but Display
            // takes the same type by name in the query.
            company.CallOk("ABDataService", "SaveUpdate_CommonMaster?is_new_mode=true", new JObject { ["id"] = common, ["name"] = "On hold", ["master_type"] = (int)AbMenuMaster.TICKET_STATUS });
            Assert.Equal("On hold", (string)JObject.Parse(company.CallOk("ABDataService", "Display_CommonMaster?master_type=TICKET_STATUS&id=" + common))["name"]);

            string coupon = NewId();
            // The coupon code gets a suffix like the names elsewhere, and it is valid up to the
            // December constant.
            company.CallOk("ABDataService", "SaveUpdate_Coupon?is_new_mode=true", new JObject { ["id"] = coupon, ["code"] = "FEST" + coupon.Substring(0, 4), ["value"] = 10, ["valid_upto"] = December });
            // List_Document takes the master type in the body, and an empty master_id lists every
            // coupon.
            JArray coupons = JArray.Parse(company.CallOk("ABDataService", "List_Document", new JObject { ["master_type"] = (int)AbMenuMaster.FormCoupon, ["master_id"] = "" }));
            // The value saved as "value" comes back as "cvalue".
            Assert.Equal(10.0, (double)coupons.Single(c => (string)c["id"] == coupon)["cvalue"]);
        }

        [Fact]
        public void Places_are_saved_shown_and_a_port_deleted()
        {
            string state = NewId(), city = NewId(), port = NewId(), warehouse = NewId();
            string country = NewId();
            // A country is saved by code alone and shown with that code.
            company.CallOk("ABDataService", "SaveUpdate_Country?is_new_mode=true", new JObject { ["id"] = country, ["code"] = "JP" });
            Assert.Equal("JP", (string)JObject.Parse(company.CallOk("ABDataService", "Display_Country?id=" + country))["code"]);
            // The state's parent is given as the country code, not a record id.
            company.CallOk("ABDataService", "SaveUpdate_State?is_new_mode=true", new JObject { ["id"] = state, ["name"] = "Lakeland", ["misc1"] = "IN", ["parent"] = "IN" });
            Assert.Equal("Lakeland", (string)JObject.Parse(company.CallOk("ABDataService", "Display_State?id=" + state))["name"]);
            // The city's parent is the state's id, and Display returns it as a plain id string.
            company.CallOk("ABDataService", "SaveUpdate_City?is_new_mode=true", new JObject { ["id"] = city, ["name"] = "Lake City", ["parent"] = state });
            Assert.Equal(state, (string)JObject.Parse(company.CallOk("ABDataService", "Display_City?id=" + city))["parent"]);
            // Warehouses are shown through warehouse_id, not id.
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = warehouse, ["name"] = "Cold Store" });
            Assert.Equal("Cold Store", (string)JObject.Parse(company.CallOk("ABDataService", "Display_Warehouse?warehouse_id=" + warehouse))["name"]);

            // The port's address carries only a country.
            company.CallOk("ABDataService", "SaveUpdate_Port?is_new_mode=true", new JObject { ["id"] = port, ["name"] = "Kandla", ["address"] = new JObject { ["country"] = "IN" } });
            // Delete takes a remark along with the id. Afterwards the row is gone from mst_port.
            company.CallOk("ABDataService", "Delete_Port?id=" + port + "&remark=closed");
            Assert.Equal("0", company.Scalar("select count(*) from mst_port where id = '" + port + "'"));
        }

        [Fact]
        public void Agents_executives_transporters_categories_and_dispatch_addresses_are_saved_and_shown()
        {
            // The three kinds share one body shape, and each is shown back under its saved name.
            foreach (string kind in new[] { "Agent", "SalesExecutive", "Transporter" })
            {
                string id = NewId();
                company.CallOk("ABDataService", "SaveUpdate_" + kind + "?is_new_mode=true", new JObject { ["id"] = id, ["name"] = kind + " " + id.Substring(0, 4) });
                Assert.Equal(kind + " " + id.Substring(0, 4), (string)JObject.Parse(company.CallOk("ABDataService", "Display_" + kind + "?id=" + id))["name"]);
            }
            string category = NewId(), dock = NewId();
            // Party categories take the party kind as master_type in both save and display.
            company.CallOk("ABDataService", "SaveUpdate_PartyCategory?master_type=CustomerCategory&is_new_mode=true", new JObject { ["id"] = category, ["name"] = "Retail" });
            Assert.Equal("Retail", (string)JObject.Parse(company.CallOk("ABDataService", "Display_PartyCategory?master_type=CustomerCategory&id=" + category))["name"]);
            // This address is saved with no under_party.
            company.CallOk("ABDataService", "SaveUpdate_DispatchShippingAddress?is_new_mode=true", new JObject { ["id"] = dock, ["name"] = "Dock 4", ["address"] = "Dock 4, JNPT" });
            // Display needs a vtype as well as the id, and returns the address text as saved.
            Assert.Equal("Dock 4, JNPT", (string)JObject.Parse(company.CallOk("ABDataService", "Display_DispatchShippingAddress?vtype=SalesInvoice&id=" + dock))["address"]);
            // A purchase may be shipped to the company's dispatch addresses.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList_ShippingAddress?new_id=&under_party_id=" + Party("Vendor", "Dock Supplier") + "&vtype=PurchaseOrder")),
                a => (string)a["ID"] == dock);
        }

        [Fact]
        public void A_dispatch_is_saved_and_its_shipping_address_listed()
        {
            string item = Item("Jaggery"), customer = Party("Customer", "Ghats Traders"), vendor = Party("Vendor", "Cane Mills");
            // The purchase is dated the day before the dispatch and goes to the same warehouse.
            // Dates are strings, so Body sends them as they are.
            var purchase = new AbIInvoice { id = NewId(), vdate = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), gst_type = (int)AbSalesGSTType.B2B };
            purchase.party.id = vendor;
            purchase.location.id = Location;
            purchase.warehouse.id = Warehouse;
            // A chained assignment sets all three totals to 500, which equals the single line's 10
            // × 50.
            purchase.document_billing_charges.taxable_total = purchase.document_billing_charges.bill_value = purchase.document_billing_charges.bill_amount = 500;
            var line = new AbItemDetail { id = NewId(), qty = 10, rate = 50, amount = 500, taxable = 500 };
            line.item.id = item; line.warehouse.id = Warehouse; line.unit.id = Unit;
            // The line posts to the ledger named "Purchase".
            line.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1");
            purchase.item_detail.Add(line);
            // Body serializes the typed invoice into the request body.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", Body(purchase));

            // The dispatch's shipping address is free text, not a reference to a saved address.
            var dispatch = new AbIDelivery { id = NewId(), vdate = DateTime.Today.ToString("yyyy-MM-dd"), shipping_address = "9 Ghat Road, Kolhapur" };
            dispatch.party.id = customer;
            dispatch.location.id = Location;
            dispatch.warehouse.id = Warehouse;
            // 2 × 80 gives the line's 160 for both amount and taxable.
            var sold = new AbItemDetail { id = NewId(), qty = 2, rate = 80, amount = 160, taxable = 160 };
            sold.item.id = item; sold.warehouse.id = Warehouse; sold.unit.id = Unit;
            dispatch.item_detail.Add(sold);
            // Dispatches are saved through SaveUpdate_Challan with vtype DISPATCH.
            company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DISPATCH&is_new_mode=true", Body(dispatch));

            JArray addresses = JArray.Parse(company.CallOk("ABDataService", "GetShippingAddressList?voucher_type=DISPATCH"));
            // The list must pair this customer with the exact address text given on the dispatch.
            Assert.Contains(addresses, a => (string)a["party_id"] == customer && (string)a["shipping_address"] == "9 Ghat Road, Kolhapur");
        }

        [Fact]
        public void Parties_are_merged_and_a_pick_pack_list_deleted()
        {
            // "from" is only an id so far and is saved below under its own ledger. "to" is made by
            // the Party helper.
            string from = NewId(), to = Party("Customer", "New Name"), ledger = NewId(), fee = NewId();
            // The old customer sits under a ledger of its own, and has a bill posted on it.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = ledger, ["name"] = "Debtors " + ledger.Substring(0, 6),
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Sundry Debtors'") });
            // The ledger must exist before the party that names it as under_ledger_id.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject { ["id"] = from, ["name"] = "Old Name " + from.Substring(0, 6), ["under_ledger_id"] = ledger });
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = fee, ["name"] = "Fee " + fee.Substring(0, 6), ["stock_unit_id"] = Unit, ["type"] = 1,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            // The bill carries no gst_type, unlike the purchase in the dispatch test.
            var bill = new AbIInvoice { id = NewId(), vdate = DateTime.Today.ToString("yyyy-MM-dd") };
            bill.party.id = from;
            bill.location.id = Location;
            bill.warehouse.id = Warehouse;
            // 1 × 300 gives 300, which the chained assignment sets on all three totals.
            bill.document_billing_charges.taxable_total = bill.document_billing_charges.bill_value = bill.document_billing_charges.bill_amount = 300;
            var line = new AbItemDetail { id = NewId(), qty = 1, rate = 300, amount = 300, taxable = 300 };
            line.item.id = fee; line.warehouse.id = Warehouse; line.unit.id = Unit;
            line.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1");
            bill.item_detail.Add(line);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Body(bill));
            // The merge moves the bill from "from" onto "to", and the next two asserts show "from"
            // is deleted while "to" stays.
            company.CallOk("ABDataService", "Merge_Master?master_type=PARTY_MASTER&from_master_id=" + from + "&to_master_id=" + to);
            Assert.Equal("0", company.Scalar("select count(*) from mst_party where id = '" + from + "'"));
            Assert.Equal("1", company.Scalar("select count(*) from mst_party where id = '" + to + "'"));
            // The bill's party and contra rows move to the new customer's ledger (before, both kept the deleted customer's).
            string under = company.Scalar("select under_ledger_id from mst_party where id = '" + to + "'");
            // max(if(...)) picks the gl_id of the row whose party is "to" and the contra_glid of
            // the row whose contra party is "to". concat_ws skips nulls, so if either row were
            // missing, the result would be a single id and would not equal "under under".
            Assert.Equal(under + " " + under, company.Scalar("select concat_ws(' ', max(if(party_id = '" + to + "', gl_id, null)), max(if(contra_party_id = '" + to + "', contra_glid, null))) " +
                "from et_transaction_master where vid = '" + bill.id + "'"));

            string pack = NewId(), item = Item("Biscuit");
            // A pick-pack list keeps its item lines in lst_detail.
            company.CallOk("ABDataService", "SaveUpdate_PickPack?is_new_mode=true", new JObject
            {
                ["id"] = pack, ["name"] = "Route 7", ["lst_detail"] = new JArray { new JObject { ["item_id"] = item, ["qty"] = 4 } },
            });
            Assert.Equal("Route 7", (string)JObject.Parse(company.CallOk("ABDataService", "Display_PickPack?id=" + pack))["name"]);
            // Deleting the list by id with a remark removes the list row.
            company.CallOk("ABDataService", "Delete_PickPack?id=" + pack + "&remark=done");
            Assert.Equal("0", company.Scalar("select count(*) from mst_pick_pack where id = '" + pack + "'"));
            // Detail rows are tied to their list by vid, and the delete removes them too.
            Assert.Equal("0", company.Scalar("select count(*) from mst_pick_pack_detail where vid = '" + pack + "'"));
        }

        [Fact]
        public void Item_attributes_categories_sub_items_and_statuses_are_kept()
        {
            // Each of the five kinds is saved with sequence 1, so the attribute kinds get a valid
            // attribute number.
            foreach (string kind in new[] { "ItemAttribute", "ItemMasterAttribute", "SubItemMasterAttribute", "ItemCategory", "LedgerAttribute" })
            {
                string id = NewId();
                company.CallOk("ABDataService", "SaveUpdate_" + kind + "?is_new_mode=true", new JObject { ["id"] = id, ["name"] = kind + " " + id.Substring(0, 4), ["sequence"] = 1 });
                Assert.Equal(kind + " " + id.Substring(0, 4), (string)JObject.Parse(company.CallOk("ABDataService", "Display_" + kind + "?id=" + id))["name"]);
            }
            string item = Item("Tea"), sub = NewId(), brand = NewId();
            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = sub, ["name"] = "Tea 250 g", ["item_id"] = item });
            // A sub item is shown with the item it belongs to.
            Assert.Equal(item, (string)JObject.Parse(company.CallOk("ABDataService", "Display_SubItem?id=" + sub))["item_id"]);
            // Without item_id, the save is refused with this exact message.
            Assert.Equal("Item cannot be left blank", (string)Refused("SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "Loose" })["Message"]);

            // UpdateItemStatus takes an array, so many items can be set in one call. It sets
            // status 1 together with rate and mrp.
            company.CallOk("ABDataService", "UpdateItemStatus", new JArray { new JObject { ["id"] = item, ["status"] = 1, ["rate"] = 40, ["mrp"] = 45 } });
            // Empty group and brand filters leave only the status filter in GetItemStatus. The
            // updated mrp comes back with it.
            JToken status = JArray.Parse(company.CallOk("ABDataService", "GetItemStatus?group_ids=&brand_ids=&status=1")).Single(i => (string)i["id"] == item);
            Assert.Equal(45.0, (double)status["mrp"]);

            company.CallOk("ABDataService", "SaveUpdate_Brand?is_new_mode=true", new JObject { ["id"] = brand, ["name"] = "Hill Estate" });
            // Brand status takes the same array form as item status.
            company.CallOk("ABDataService", "UpdateItemBrandStatus", new JArray { new JObject { ["id"] = brand, ["status"] = 1 } });
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetItemBrandStatus?status=1")), b => (string)b["id"] == brand);
        }

        [Fact]
        public void A_withholding_tax_certificate_is_kept_for_its_receipt()
        {
            string party = Party("Customer", "Deductor"), receipt = NewId();
            // Party and period go in the query string, and the certificate rows go in an array
            // body. The receipt id is new and is stored on the certificate row.
            company.CallOk("ABDataService", "UpdateWithholdTaxCertificate?party_id=" + party + "&from_date=2026-04-01&to_date=2027-03-31", new JArray { new JObject
            {
                ["receipt_id"] = receipt, ["receipt_date"] = "2026-12-10", ["certificate_no"] = "TDS-7", ["certificate_date"] = "2026-12-11", ["certificate_amount"] = 150,
            } });
            // The certificate number is stored against its receipt id.
            Assert.Equal("TDS-7", company.Scalar("select certificate_no from tr_withhold_tax_certificate where receipt_id = '" + receipt + "'"));
            // An empty array is turned down with this message.
            Assert.Equal("Invalid Input: lstDetail", (string)company.Call("ABDataService", "UpdateWithholdTaxCertificate?party_id=" + party + "&from_date=2026-04-01&to_date=2027-03-31", new JArray())["Message"]);
        }

        [Fact]
        public void A_group_and_its_ledgers_are_numbered_within_the_chart()
        {
            // Ledger codes below are built from the parent group's code prefix.
            string indirect = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'");
            string prefix = company.Scalar("select code_prefix from mst_ledger_group where id = '" + indirect + "'");
            string group = NewId(), ledger = NewId();
            company.CallOk("ABDataService", "SaveUpdate_LedgerGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Travel", ["parent_id"] = indirect });
            JObject code = (JObject)JObject.Parse(company.CallOk("ABDataService", "Display_LedgerGroup?id=" + group))["code_config"];
            string own = (string)code["code_prefix"];
            // A new group's prefix is its parent's prefix plus two characters. For a parent prefix
            // of "0301", for example, the child's prefix would be "0301" plus two more characters,
            // six in all.
            Assert.Equal(prefix.Length + 2, own.Length);
            Assert.StartsWith(prefix, own);
            // The group's own code is its prefix padded with zeros to eight characters, so a
            // six-character prefix "030105" gives "03010500".
            Assert.Equal(own.PadRight(8, '0'), (string)code["code"]);

            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = ledger, ["name"] = "Taxi", ["under_ledger_group_id"] = group });
            // The first ledger under the group gets the group's prefix followed by "0001".
            Assert.Equal(own + "0001", (string)JObject.Parse(company.CallOk("ABDataService", "Display_Ledger?id=" + ledger))["code_config"]["code"]);
            // GetMasterCode reports the next code under the group without saving anything, so
            // after one ledger it gives the prefix followed by "0002".
            Assert.Equal(own + "0002", (string)JObject.Parse(company.CallOk("ABUtilityService", "GetMasterCode?master_type=" + (int)AbMenuMaster.Ledger + "&parent_id=" + group + "&is_subledger=false"))["code"]);
            // A group saved without parent_id is refused with this message.
            Assert.Equal("Parent group cannot be left blank", (string)Refused("SaveUpdate_LedgerGroup?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "Loose" })["Message"]);
        }

        [Fact]
        public void A_master_code_and_name_are_looked_up()
        {
            string item = Item("Salt");
            // With no parent, GetMasterCode for items returns a positive code number.
            JObject code = JObject.Parse(company.CallOk("ABUtilityService", "GetMasterCode?master_type=" + (int)AbMenuMaster.Item + "&parent_id=&is_subledger=false"));
            Assert.True((int)code["code_no"] > 0);
            JObject name = JObject.Parse(company.CallOk("ABDataService", "GetMasterName?master_type=Item&id=" + item));
            // The name starts with "Salt" because the Item helper adds an id suffix after it.
            Assert.StartsWith("Salt", (string)name["name"]);
        }

        /// <summary>
        /// Serializes a typed document to a JObject. The serializer writes any DateTime member in
        /// the Microsoft "/Date(ms)/" form, the same form as the December constant.
        /// </summary>
        private static JObject Body(object data)
        {
            return JObject.FromObject(data, new Newtonsoft.Json.JsonSerializer { DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat });
        }
    }
}
