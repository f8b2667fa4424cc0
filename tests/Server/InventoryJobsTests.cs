/*
 * Tests that drive inventory, POS, project, promotion, asset and production services of the
 * running host through the shared company fixture, then check results in the service answers or in
 * database rows read with SQL. Item, Stock, Body and the Location and Warehouse lookups build the
 * master data and request bodies that the tests share. Stock buys an item before any test that
 * later sells, dispatches, relabels or consumes it. Every record gets a fresh GUID, and names
 * carry part of it, because tests share one company and its data builds up across them.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Inventory, production, project and POS jobs through the running host, on the
    /// company of the "Company" collection, each sent as a client sends it: parts it has no use for
    /// left out of the body.
    /// </summary>
    [Collection("Company")]
    public class InventoryJobsTests
    {
        private readonly CompanyFixture company;

        public InventoryJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// A fresh GUID string. Its first six or eight characters are used as short suffixes that
        /// keep names and codes distinct.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Saves a new item in the company's 'NOS' unit and first item group, and returns its id so
        /// the tests can buy, sell or consume it.
        /// </summary>
        private string Item(string name)
        {
            string id = NewId();
            // The name gets six characters of the id, so calling Item("Shirt") in several tests
            // never gives two items the same name.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = name + " " + id.Substring(0, 6),
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return id;
        }

        /// <summary>Stock of an item: a purchase of qty at 50 from a new supplier (with its barcode and first attribute, if given).</summary>
        private void Stock(string item, double qty, string barcode = "", string attribute = "")
        {
            // Each purchase gets its own new supplier, so no vendor has to exist beforehand.
            string vendor = NewId();
            // The billing address state is the company's state with code_no '27', and
            // shipping_address_same is set, so the supplier needs no second address.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", Body(new AbIPartyMaster { id = vendor, name = "Supplier " + vendor.Substring(0, 6),
                shipping_address_same = true, billing_address = new ABAddressInfo { address = "1 Mill Road", pin = "411001", country = "IN",
                    state = company.Scalar("select id from mst_state where company_id = @c and code_no = '27' limit 1") } }));
            // Dated yesterday, so the stock is already in hand on the day the tests post their
            // sales, dispatches and productions.
            var purchase = new AbIInvoice { id = NewId(), vdate = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), gst_type = (int)AbSalesGSTType.B2B };
            purchase.party.id = vendor;
            purchase.location.id = Location;
            purchase.warehouse.id = Warehouse;
            // The three bill totals are all qty × 50 and match the single line, for example 4 × 50
            // = 200 for Stock(material, 4).
            purchase.document_billing_charges.taxable_total = purchase.document_billing_charges.bill_value = purchase.document_billing_charges.bill_amount = qty * 50;
            var line = new AbItemDetail { id = NewId(), qty = qty, rate = 50, amount = qty * 50, taxable = qty * 50 };
            // sales_rate is always 99 here, and the barcode rate test sends 99 as the old rate. An
            // empty barcode means the line carries no barcode of its own.
            line.item.id = item; line.warehouse.id = Warehouse; line.line_level_barcode = barcode; line.sales_rate = 99;
            // Only a non-empty attribute is added, so an attribute list is sent only when one is
            // asked for.
            if (attribute != "") line.attribute_list.Add(new AbIIDValue { id = attribute });
            line.unit.id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            // The line is posted to the ledger named 'Purchase'.
            line.posting_gl.id = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1");
            purchase.item_detail.Add(line);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", Body(purchase));
        }

        /// <summary>
        /// Serializes a model object into a request body. DateTime members are written in the
        /// "\/Date(ticks)\/" form, and string dates pass through unchanged.
        /// </summary>
        private static JObject Body(object data)
        {
            return JObject.FromObject(data, new Newtonsoft.Json.JsonSerializer { DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat });
        }

        /// <summary>
        /// A property, so each use runs the query again and returns the company's default location.
        /// </summary>
        private string Location => company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
        /// <summary>
        /// The default warehouse, looked up again on each use. The stock, sales, counters and
        /// productions all use this one warehouse.
        /// </summary>
        private string Warehouse => company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");

        [Fact]
        public void A_POS_order_becomes_an_invoice_that_is_dispatched_in_two_parts()
        {
            // Five shirts are bought at 50, and the order later sells two of them at 125.
            string item = Item("Shirt"), order = NewId();
            Stock(item, 5);
            // The 'Default' POS counter supplies the order's party and POS party, read from its
            // row by the counter id.
            string counter = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1");
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", new JObject
            {
                ["id"] = order, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = Location },
                ["counter"] = new JObject { ["id"] = counter },
                ["party"] = new JObject { ["id"] = company.Scalar("select party_id from mst_pos_counter where id = '" + counter + "'") },
                ["pos_party"] = new JObject { ["id"] = company.Scalar("select pos_party_id from mst_pos_counter where id = '" + counter + "'") },
                ["item_detail"] = new JArray(new JObject { ["id"] = NewId(), ["item"] = new JObject { ["id"] = item }, ["qty"] = 2, ["rate"] = 125, ["amount"] = 250, ["taxable"] = 250 }),
                ["document_billing_charges"] = new JObject { ["bill_amount"] = 250, ["bill_value"] = 250, ["taxable_total"] = 250 },
            });

            // The conversion takes an array of order ids. The test expects no content back.
            Assert.Null(company.CallOk("ABDataService", "ConvertBulkPOSOrderToInvoice", new JArray(order)));
            // The invoice is found through tr_linkage, whose parent_vid is the order it came from.
            string invoice = company.Scalar("select i.id from tr_invoice i inner join tr_linkage l on l.vid = i.id where l.parent_vid = '" + order + "' limit 1");
            // The invoice is a POS sales entry and keeps the order's bill, 2 × 125 = 250, shown in
            // the database's six-decimal form.
            Assert.Equal((int)AbMenuMaster.POSSalesEntry + "|250.000000", company.Scalar("select concat(vtype, '|', bill_amount) from tr_invoice where id = '" + invoice + "'"));

            // The order's status is kept for the order; the invoice's id is no order.
            foreach (string id in new[] { order, invoice })
            {
                // The same status update goes to both ids. Only the order's call is expected to
                // leave a trace.
                company.CallOk("ABDataService", "UpdatePOSOrderStatus?order_id=" + id + "&status=1&remark=packed&received_by=Asha&receiver_mobile=98&receiver_id=7", new JArray());
            }
            // Order status 1 and exactly one log row. This shows the status was recorded once, for
            // the order.
            Assert.Equal("1|1", company.Scalar("select concat(o.order_status, '|', (select count(*) from log_pos_order_status l where l.order_id = o.id)) from tr_order o where o.id = '" + order + "'"));
            Assert.Equal("0", company.Scalar("select count(*) from log_pos_order_status where order_id = '" + invoice + "'"));

            // Each dispatch adds to what the line has dispatched.
            string line = company.Scalar("select id from tr_invoice_detail where vid = '" + invoice + "'");
            // Two dispatches of 1 each on the same invoice line, whose quantity is 2.
            for (int i = 0; i < 2; i++)
            {
                company.CallOk("ABDataService", "UpdatePOSDispatch", new JArray(new JObject
                {
                    ["detail_id"] = line, ["vid"] = invoice, ["item_id"] = item, ["disp_qty"] = 1, ["vtype"] = (int)AbMenuMaster.POSSalesEntry,
                }));
            }
            string day = DateTime.Today.ToString("yyyy-MM-dd");
            // A summary listing for today across all counters. Single picks this invoice's row out
            // of any rows left by other tests.
            JToken row = JArray.Parse(company.CallOk("ABDataService", "GetPOSInvPendingForDispatch?fromDate=" + day + "&toDate=" + day + "&counter_id=&is_summary=true" +
                "&pending_option=1&search_option=0&search_value=")).Single(r => (string)r["vid"] == invoice);
            // Ordered quantity 2, dispatched 1 + 1 = 2, and nothing pending.
            Assert.Equal(new[] { 2.0, 2.0, 0.0 }, new[] { (double)row["qty"], (double)row["dispatched_qty"], (double)row["pending_qty"] });
        }

        [Fact]
        public void A_barcode_bought_with_an_attribute_gets_its_new_sales_rate()
        {
            // The barcode is "L" plus eight characters of the attribute id, so it is unique for
            // this test.
            string item = Item("Kurta"), attribute = NewId(), barcode = "L" + attribute.Substring(0, 8);
            Stock(item, 3, barcode, attribute);
            // The old rate 99 matches the one Stock puts on the purchase line. The attribute sits
            // in the first of five slots, and the rest are empty.
            company.CallOk("ABDataService", "UpdateBarcodeRate", new JArray(new JObject
            {
                ["item_id"] = item, ["barcode"] = barcode, ["sales_rate"] = 99, ["new_sales_rate"] = 120,
                ["attrib_id_1"] = attribute, ["attrib_id_2"] = "", ["attrib_id_3"] = "", ["attrib_id_4"] = "", ["attrib_id_5"] = "",
            }));
            // The item is new, so exactly one barcode rate row is expected for it.
            JToken rate = JArray.Parse(company.CallOk("ABDataService", "GetBarcodeRate?item_ids=" + item)).Single();
            // The barcode now carries 120 in place of 99.
            Assert.Equal(barcode + "|120", (string)rate["barcode"] + "|" + (double)rate["sales_rate"]);

            // The purchase line's label data (its batch figures read from tr_batch).
            JObject labels = JObject.Parse(company.CallOk("ABDataService", "GetBarcodePrintData", new JObject
            {
                ["voucher_type"] = (int)AbMenuMaster.PurchaseInvoice, ["barcode_type"] = (int)AbBarcodeTypeNew.DEFAULT, ["format_id"] = "",
                ["detail"] = new JArray(new JObject { ["id"] = company.Scalar("select detail_id from et_barcode where barcode = '" + barcode + "'"), ["nos"] = 1 }),
            }));
            // The et_barcode row for this barcode gives the purchase detail id. One label (nos 1)
            // is asked for, and the first row of MainData must belong to the item.
            Assert.Equal(item, (string)labels["MainData"].First["item_id"]);
        }

        [Fact]
        public void A_project_with_a_stage_and_an_activity_tracks_what_is_completed()
        {
            // The project, stage and activity ids are made up front because later requests link to
            // each other by them.
            string project = NewId(), stage = NewId(), activity = NewId();
            // No project manager given: the project is saved without one.
            company.CallOk("ABDataService", "SaveUpdate_WorkProject?is_new_mode=true", new JObject
            {
                ["id"] = project, ["name"] = "Bridge " + project.Substring(0, 6), ["contract_value"] = 5000, ["start_date"] = "2026-04-01", ["end_date"] = "2026-12-31",
            });
            // A revenue category is saved alongside. Nothing later in the test reads it.
            company.CallOk("ABDataService", "SaveUpdate_ProjectRevenueCategory?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "Civil " + stage.Substring(0, 6) });
            // The stage points to the project. The activity then points to both project and stage.
            company.CallOk("ABDataService", "SaveUpdate_WorkProjectStage?is_new_mode=true", new JObject { ["id"] = stage, ["name"] = "Piling", ["project"] = new JObject { ["id"] = project }, ["sequence"] = 1 });
            company.CallOk("ABDataService", "SaveUpdate_WorkActivity?is_new_mode=true", new JObject
            {
                ["id"] = activity, ["name"] = "Drilling", ["project"] = new JObject { ["id"] = project }, ["stage"] = new JObject { ["id"] = stage },
            });
            // Two completion entries on the same date, 4 and then 3, with an empty site.
            foreach (int qty in new[] { 4, 3 })
            {
                company.CallOk("ABDataService", "UpdateProjectActivityCompletion", new JObject
                {
                    ["project"] = new JObject { ["id"] = project }, ["stage"] = new JObject { ["id"] = stage }, ["activity"] = new JObject { ["id"] = activity },
                    ["site"] = new JObject { ["id"] = "" }, ["date"] = "2026-12-10", ["qty"] = qty, ["remark"] = "day",
                });
            }

            // An empty site_id, matching the completions. One tracking row is expected for the
            // single activity.
            JToken tracked = JArray.Parse(company.CallOk("ABDataService", "GetProjectTracking?project_id=" + project + "&site_id=")).Single();
            // Completed quantities add up: 4 + 3 = 7 under Piling and Drilling.
            Assert.Equal("Piling|Drilling|7", (string)tracked["stage_name"] + "|" + tracked["activity_name"] + "|" + (double)tracked["activity_completed"]);
            JObject info = JObject.Parse(company.CallOk("ABDataService", "GetProjectInfo?project_id=" + project));
            // The contract value saved with the project comes back unchanged.
            Assert.Equal(5000.0, (double)info["contract_value"]);
        }

        [Fact]
        public void A_promotion_and_a_coupon_are_applied_at_billing()
        {
            string item = Item("Trouser");
            // A 10% discount on all items, valid from a fixed start date until a year from today,
            // across the whole day.
            company.CallOk("ABDataService", "SaveUpdate_Promotion?is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["name"] = "Ten off", ["promo_type"] = (int)AbPromotionType.Discount, ["all_item"] = true, ["discount_rate"] = 10,
                ["from_date"] = "2026-01-01", ["to_date"] = DateTime.Today.AddYears(1).ToString("yyyy-MM-dd"), ["from_time"] = "00:00", ["to_time"] = "23:59",
            });
            // Two lines of the same item at the default counter. Each line is discounted on its
            // own item_value.
            JObject applied = JObject.Parse(company.CallOk("ABDataService", "ApplyPromotion", new JObject
            {
                ["counter_id"] = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1"), ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"),
                ["detail"] = new JArray(new JObject { ["item_id"] = item, ["qty"] = 1, ["item_value"] = 125 }, new JObject { ["item_id"] = item, ["qty"] = 1, ["item_value"] = 80 }),
            }));
            // 10% of 125 is 12.5 and 10% of 80 is 8.0, in line order.
            Assert.Equal(new[] { 12.5, 8.0 }, applied["detail"].Select(d => (double)d["promo_discount_value"]));

            // 10 % of the bill, at most 50; the coupon master without an item set template.
            string coupon = NewId(), code = "C" + coupon.Substring(0, 8);
            // usage 1 and calculate_on 1, with value 10 and max_amount 50. The existing comment
            // reads these as 10% of the bill, capped at 50.
            company.CallOk("ABDataService", "SaveUpdate_Coupon?is_new_mode=true", new JObject
            {
                ["id"] = coupon, ["code"] = code, ["valid_upto"] = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd"), ["usage"] = 1, ["calculate_on"] = 1, ["value"] = 10, ["max_amount"] = 50,
            });
            // Displaying the coupon by id returns the code it was saved with.
            Assert.Equal(code, (string)JObject.Parse(company.CallOk("ABDataService", "Display_Coupon?id=" + coupon))["code"]);
            // 10% of 300 is 30, which is below the cap. The discount comes back in IDValue as a
            // string.
            Assert.Equal("30", (string)company.Call("ABDataService", "Apply_Coupon?coupon_code=" + code + "&amount=300&vid=", new JArray())["IDValue"]);
            // 10% of 800 would be 80, so the cap of 50 applies.
            Assert.Equal("50", (string)company.Call("ABDataService", "Apply_Coupon?coupon_code=" + code + "&amount=800&vid=", new JArray())["IDValue"]);
        }

        [Fact]
        public void A_second_coupon_with_a_code_in_use_is_refused_and_not_saved()
        {
            // The code is "D" plus eight GUID characters, kept apart from the "C" codes of the
            // coupon test.
            string code = "D" + NewId().Substring(0, 8), second = NewId();
            JObject coupon = new JObject { ["id"] = NewId(), ["code"] = code, ["valid_upto"] = "2030-12-31", ["value"] = 20 };
            company.CallOk("ABDataService", "SaveUpdate_Coupon?is_new_mode=true", coupon);
            // The same body is reused with only a new id, so the second coupon repeats the first
            // one's code.
            coupon["id"] = second;
            // Call rather than CallOk, because this answer is expected to be a refusal, and its
            // Message and ReturnCode are read.
            JObject answer = company.Call("ABDataService", "SaveUpdate_Coupon?is_new_mode=true", coupon);
            Assert.Equal("Coupon code already exists", (string)answer["Message"]);
            Assert.NotEqual((int)APIReturnCode.Success, (int)answer["ReturnCode"]);
            // No row exists under the second id, so the refused coupon left nothing behind.
            Assert.Equal("0", company.Scalar("select count(*) from mst_coupon where id = '" + second + "'"));
        }

        [Fact]
        public void Inventory_turned_into_assets_keeps_each_asset_number_and_its_holder()
        {
            // The laptop item is what gets bought. asset_item is a separate asset master that the
            // stock is turned into.
            string item = Item("Laptop"), asset_item = NewId(), attribute = NewId(), doc = NewId();
            // Two laptops are bought, matching the quantity 2 converted into assets below.
            Stock(item, 2);
            company.CallOk("ABDataService", "SaveUpdate_AssetItem?is_new_mode=true", new JObject
            {
                ["id"] = asset_item, ["name"] = "Laptop asset " + asset_item.Substring(0, 6),
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            company.CallOk("ABDataService", "SaveUpdate_FixedAssetAttribute?is_new_mode=true", new JObject { ["id"] = attribute, ["name"] = "Floor " + attribute.Substring(0, 6) });
            // Asks for two numbers for the new asset item. For an item with no assets yet they
            // start at 0001.
            JArray numbers = JArray.Parse(company.CallOk("ABDataService", "GenerateAssetNo?asset_item_id=" + asset_item + "&qty=2"));
            Assert.Equal(new[] { "0001", "0002" }, numbers.Select(n => (string)n["AssetCode"]));

            // Two units at a cost of 500, depreciated over 36 months. Each detail row uses one
            // generated number (its code as vno and its Num) and the Floor attribute as
            // attribute1.
            company.CallOk("ABDataService", "SaveUpdate_InventoryToAsset?is_new_mode=true", new JObject
            {
                ["id"] = doc, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = Location }, ["warehouse"] = new JObject { ["id"] = Warehouse },
                ["inventory_item"] = new JObject { ["id"] = item }, ["asset_item"] = new JObject { ["id"] = asset_item }, ["quantity"] = 2, ["cost"] = 500, ["depreciation_month"] = 36,
                ["detail"] = new JArray(numbers.Select(n => new JObject
                {
                    ["id"] = NewId(), ["asset_no"] = new JObject { ["vno"] = n["AssetCode"], ["num"] = (int)n["Num"] }, ["attribute1"] = new JObject { ["id"] = attribute },
                })),
            });

            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_InventoryToAsset?id=" + doc));
            // Sorted, because the order of the displayed detail rows is not relied on.
            Assert.Equal(new[] { "0001", "0002" }, shown["detail"].Select(d => (string)d["asset_no"]["vno"]).OrderBy(v => v));
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "ShortList_AssetNo?asset_item_id=" + asset_item + "&new_id="));
            // The short list for the asset item holds both numbers, in order.
            Assert.Equal(new[] { "0001", "0002" }, listed.Select(a => (string)a["asset_no"]));
            // The asset numbered 0002 reports the attribute given to it as its holder.
            JObject holder = JObject.Parse(company.CallOk("ABDataService", "GetAssetInfo?asset_no=0002"));
            Assert.Equal(attribute, (string)holder["attribute1"]["id"]);
        }

        [Fact]
        public void POS_masters_and_stock_taking_are_saved_without_their_optional_parts()
        {
            // A POS customer with no udf_list is found at the counter by phone.
            string customer = NewId(), phone = "98" + new Random().Next(10000000, 99999999);
            // The address carries only the phone, and udf_list is left out.
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", new JObject { ["id"] = customer, ["name"] = "Asha Rao", ["address"] = new JObject { ["phone"] = phone } });
            // An empty vid, so the lookup is not tied to any voucher.
            JObject found = JObject.Parse(company.CallOk("ABDataService", "GetPOSCustomerLookupInfo?lookup_value=" + phone + "&vid="));
            Assert.Equal(customer + "|Asha Rao", (string)found["id"] + "|" + found["name"]);

            // A counter with no ledger attributes; its display names its POS customer.
            string counter = NewId();
            // The counter number is "C-" plus four id characters. It names the new customer as its
            // POS party and sends no ledger attributes.
            company.CallOk("ABDataService", "SaveUpdate_POS_Counter?is_new_mode=true", new JObject
            {
                ["id"] = counter, ["counter_no"] = "C-" + counter.Substring(0, 4), ["location"] = new JObject { ["id"] = Location }, ["warehouse"] = new JObject { ["id"] = Warehouse },
                ["pos_party"] = new JObject { ["id"] = customer },
            });
            // The display resolves the pos_party id to the customer's name.
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_POS_Counter?id=" + counter));
            Assert.Equal("Asha Rao", (string)shown["pos_party"]["name"]);
            // The Default counter's warehouse is still the default warehouse after another counter
            // is saved.
            Assert.Equal(Warehouse, company.Scalar("select warehouse_id from mst_pos_counter where company_id = @c and counter_no = 'Default'"));

            // A tender type without its posting ledger.
            string tender = NewId();
            // Only an id and a name are sent. The name is checked by prefix because it ends in id
            // characters.
            company.CallOk("ABDataService", "SaveUpdate_TenderType?is_new_mode=true", new JObject { ["id"] = tender, ["name"] = "Voucher " + tender.Substring(0, 6) });
            Assert.StartsWith("Voucher ", (string)JObject.Parse(company.CallOk("ABDataService", "Display_TenderType?id=" + tender))["name"]);

            // A stock-taking line without a sub-item.
            string count = NewId(), item = Item("Socks");
            // The master id goes in master_id, not id. The single detail line has an item and
            // quantity but no sub-item.
            company.CallOk("ABDataService", "SaveUpdate_PhysicalStockTacking?is_new_mode=true", new JObject
            {
                ["master_id"] = count, ["description"] = "Year end", ["as_on"] = DateTime.Today.ToString("yyyy-MM-dd"),
                ["detail"] = new JArray(new JObject { ["item"] = new JObject { ["id"] = item }, ["qty"] = 3 }),
            });
            // The summed quantity comes back in the database's six-decimal form.
            Assert.Equal("3.000000", company.Scalar("select sum(qty) from tr_physical_stock where master_id = '" + count + "'"));
        }

        [Fact]
        public void A_bill_of_materials_drives_a_BOM_production_at_material_cost_plus_overhead()
        {
            // Cloth is the material and the bag is the finished item.
            string material = Item("Cloth"), finished = Item("Bag"), bom = NewId(), production = NewId();
            // Four cloth are bought, exactly what two bags need.
            Stock(material, 4);
            // One bag takes 2 cloth.
            company.CallOk("ABDataService", "SaveUpdate_BillOfMaterial?is_new_mode=true", new JObject
            {
                ["id"] = bom, ["name"] = "Bag " + bom.Substring(0, 6), ["finish_item"] = new JObject { ["id"] = finished }, ["finish_qty"] = 1,
                ["rm_detail"] = new JArray(new JObject { ["rm_item"] = new JObject { ["id"] = material }, ["rm_qty"] = 2 }),
            });
            // Two bags need what the bill names for one, twice.
            JToken need = JArray.Parse(company.CallOk("ABDataService", "Get_BillOfMaterial?master_id=" + bom + "&finish_qty=2&location_id=" + Location + "&warehouse_id=" + Warehouse +
                "&vid=&as_on=" + DateTime.Today.ToString("yyyy-MM-dd") + "&party_id=&vtype=BomProduction")).Single();
            // 2 cloth per bag × 2 bags = 4, for the only raw material.
            Assert.Equal(material + "|4", (string)need["rm_item_id"] + "|" + (double)need["req_qty"]);

            // The material line uses the required quantity 4 at 25, so 4 × 25 = 100, with an
            // overhead of 10.
            company.CallOk("ABDataService", "SaveUpdate_BOMBasedProduction?vtype=BomProduction&is_new_mode=true", new JObject
            {
                ["id"] = production, ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = Location }, ["bom"] = new JObject { ["id"] = bom },
                ["finish_item"] = new JObject { ["id"] = finished }, ["finish_produced_qty"] = 2, ["finish_warehouse"] = new JObject { ["id"] = Warehouse }, ["overhead_amount"] = 10,
                ["item_detail"] = new JArray(new JObject
                {
                    ["id"] = NewId(), ["item"] = new JObject { ["id"] = material }, ["qty"] = (double)need["req_qty"], ["rate"] = 25, ["amount"] = 100, ["warehouse"] = new JObject { ["id"] = Warehouse },
                }),
            });
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_BOMBasedProduction?vtype=BomProduction&id=" + production));
            Assert.Equal(finished, (string)shown["finish_item"]["id"]);
            // The finish cost is material plus overhead: 100 + 10 = 110.
            Assert.Equal(110.0, (double)shown["finish_cost"]);
        }
    }
}
