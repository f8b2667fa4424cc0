/*
 * Drives stock, production, project, asset, job card, job work and point-of-sale behaviour of a
 * running server end to end through a shared company fixture. Tests create their own items,
 * parties and masters under fresh GUID ids, save documents through ABDataService calls, and read
 * the outcome back through display, list or report calls, or through SQL on the stock, ledger and
 * bill tables. The constructor looks up the company's default location, warehouse, NOS unit and
 * Default POS counter. The private helpers at the end build every item, party, line and document
 * payload on top of those four ids.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Inventory, production, project, asset, job card and POS jobs a new user does that the earlier
    /// classes (InventoryJobsTests, InventoryJobs2Tests, StockJobsTests) leave out, through the running host.
    /// </summary>
    [Collection("Company")]
    public class StockJobs7Tests
    {
        /// <summary>
        /// Shared fixture: CallOk returns a call's body as a string, Call returns an object read
        /// for "Message" (error text) or "IDValue" (the id a save assigned), and Scalar runs a
        /// single-value query.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// today is fixed once per instance in yyyy-MM-dd form and serves both as document date and
        /// as from/to filter, so what a test saves and what it then reports on fall on the same
        /// day.
        /// </summary>
        private readonly string location, warehouse, unit, counter, today = DateTime.Today.ToString("yyyy-MM-dd");

        public StockJobs7Tests(CompanyFixture company)
        {
            this.company = company;
            // Each lookup takes limit 1, so several matching rows still yield one id; every later
            // payload depends on these four values.
            location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            counter = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1");
        }

        /// <summary>
        /// Tests that a process issue request moves raw material for the quantity produced now,
        /// read from the bill of material, out of stock and onto the floor.
        /// </summary>
        [Fact]
        public void A_process_issue_request_sends_the_materials_of_what_is_made_to_the_production_floor()
        {
            // Names throughout carry the first six characters of their GUID, so repeated runs
            // against the same company never clash on names.
            string floor = NewId(), material = Item("Plank"), product = Item("Stool");
            company.CallOk("ABDataService", "SaveUpdate_ProductionFloor?is_new_mode=true", new JObject { ["id"] = floor, ["name"] = "Floor " + floor.Substring(0, 6) });
            Assert.Equal("Floor " + floor.Substring(0, 6), (string)JObject.Parse(company.CallOk("ABDataService", "Display_ProductionFloor?id=" + floor))["name"]);
            // Ten planks in stock, so the issue below has something to draw from.
            Purchase(material, 10);
            // One stool (finish_qty 1) takes two planks (rm_qty 2); the issue is computed from
            // this ratio.
            company.CallOk("ABDataService", "SaveUpdate_BillOfMaterial?is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["name"] = "Stool " + floor.Substring(0, 6), ["finish_item"] = Id(product), ["finish_qty"] = 1,
                ["rm_detail"] = new JArray(new JObject { ["rm_item"] = Id(material), ["rm_qty"] = 2 }),
            });

            // Two stools made now take four planks from the store to the floor.
            company.CallOk("ABDataService", "SaveProcessIssueRequest?for_date=" + today + "&category_id=",
                new JArray(new JObject { ["child_item"] = Id(product), ["qty"] = 3, ["produced_now"] = 2 }));
            // produced_now, not qty, drives the issue: 2 stools × 2 planks = 4 taken, and 10 − 4 =
            // 6 left; qty 3 would have meant 6 taken.
            Assert.Equal(6, Balance(material));
            // The request saves no id the test knows, so the issue is found by its fixed ref_no
            // and today's date.
            string issue = company.Scalar("select id from tr_production_floor_material where company_id = @c and ref_no = 'AutoProcessIssueRequest' and date(vdate) = curdate()");
            JToken line = JObject.Parse(company.CallOk("ABDataService", "Display_ProductionFloorMaterial?vtype=ProductionFloorIssue&id=" + issue))["item_detail"]
                .Single(l => (string)l["item"]["id"] == material);
            Assert.Equal(4.0, (double)line["qty"]);
        }

        /// <summary>
        /// Tests that each project master saves and displays, and that a work order's activities
        /// are listed per site.
        /// </summary>
        [Fact]
        public void Project_masters_are_displayed_and_a_work_order_lists_the_activities_of_its_site()
        {
            string category = NewId(), project = NewId(), stage = NewId(), activity = NewId(), site = NewId(), customer = Party("Customer"), service = Item("Piling", 1);
            // The revenue category links the Sales ledger by id; Display returns the ledger as an
            // object, whose name is checked.
            company.CallOk("ABDataService", "SaveUpdate_ProjectRevenueCategory?is_new_mode=true", new JObject
            {
                ["id"] = category, ["name"] = "Civil " + category.Substring(0, 6), ["sales_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1")),
            });
            Assert.Equal("Sales", (string)JObject.Parse(company.CallOk("ABDataService", "Display_ProjectRevenueCategory?id=" + category))["sales_gl"]["name"]);
            company.CallOk("ABDataService", "SaveUpdate_WorkProject?is_new_mode=true", new JObject { ["id"] = project, ["name"] = "Bridge " + project.Substring(0, 6), ["customer"] = Id(customer) });
            // Short lists key their rows by "ID" rather than "id"; the new customer owns exactly
            // one project, so Single holds.
            Assert.Equal(project, (string)JArray.Parse(company.CallOk("ABDataService", "ShortList_WorkProject?new_id=&party_id=" + customer)).Single()["ID"]);
            company.CallOk("ABDataService", "SaveUpdate_WorkProjectStage?is_new_mode=true", new JObject { ["id"] = stage, ["name"] = "Footing", ["project"] = Id(project), ["sequence"] = 1 });
            Assert.Equal(project, (string)JObject.Parse(company.CallOk("ABDataService", "Display_WorkProjectStage?id=" + stage))["project"]["id"]);
            company.CallOk("ABDataService", "SaveUpdate_WorkActivity?is_new_mode=true", new JObject
            {
                ["id"] = activity, ["name"] = "Drive piles " + activity.Substring(0, 6), ["project"] = Id(project), ["stage"] = Id(stage), ["item"] = Id(service),
            });
            Assert.Equal("Footing", (string)JObject.Parse(company.CallOk("ABDataService", "Display_WorkActivity?id=" + activity))["stage"]["name"]);
            // Unlike the other links, a site's parent is sent and returned as a plain id string,
            // not an {id} object.
            company.CallOk("ABDataService", "SaveUpdate_WorkSite?is_new_mode=true", new JObject { ["id"] = site, ["name"] = "East " + site.Substring(0, 6), ["parent"] = project });
            Assert.Equal(project, (string)JObject.Parse(company.CallOk("ABDataService", "Display_WorkSite?id=" + site))["parent"]);

            string order = NewId();
            // Four units at 250 make an amount and taxable value of 1000, which Document copies
            // into the totals.
            JObject line = Line(service, 4, 250);
            line["project"] = Id(project);
            line["site"] = Id(site);
            line["project_activity"] = Id(activity);
            JObject work = Document(order, customer, line);
            work["project"] = Id(project);
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=WorkOrder&is_new_mode=true", work);
            // The activity is reached through the order line that names both the site and the
            // activity.
            Assert.Equal("Drive piles " + activity.Substring(0, 6),
                (string)JArray.Parse(company.CallOk("ABDataService", "GetWorkActivityList?work_order_id=" + order + "&site_id=" + site)).Single()["name"]);
            // A site the order does not use gives a null body, not an empty array.
            Assert.Null(company.CallOk("ABDataService", "GetWorkActivityList?work_order_id=" + order + "&site_id=" + NewId()));
            // Call rather than CallOk, because a missing id is answered with a message instead of
            // a record.
            Assert.Equal("No Record Found", (string)company.Call("ABDataService", "Display_WorkActivity?id=" + NewId())["Message"]);
        }

        /// <summary>
        /// Tests that a counter return becomes a credit note and that a later bill can spend part
        /// of it as a tender.
        /// </summary>
        [Fact]
        public void Goods_returned_at_the_counter_are_a_credit_note_the_customer_spends_on_a_later_bill()
        {
            string item = Item("Kurti"), customer = PosCustomer();
            Purchase(item, 5);
            // The return is a line of negative quantity marked as a return.
            JObject returned = Line(item, -1, 100);
            returned["sales_return"] = (int)ABPOSSalesReturn.Return;
            JObject slip = PosBill(customer, returned);
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", slip);
            // Five bought plus one returned gives 6 in stock.
            Assert.Equal(6, Balance(item));
            Assert.Equal(-1.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_POSInvoice?id=" + slip["id"]))["item_detail"].Single()["qty"]);
            // The trailing vid= is left empty here and filled with a bill id further down, which
            // changes what is counted.
            string credit = "GetPOSCreditNote?pos_party_id=" + customer + "&tender_id=&as_on=" + today + "&vid=";
            Assert.Equal(100.0, (double)JArray.Parse(company.CallOk("ABDataService", credit)).Single()["balance"]);

            // A later bill takes 60 of it; the bill itself, when edited, still sees all of it.
            JObject bill = PosBill(customer, Line(item, 1, 100));
            // The bill is 1 × 100; 60 is paid from the credit note through credit_note_id and 40
            // by card, so tenders match the bill.
            bill["tender_detail"] = new JArray(
                new JObject { ["tender"] = Id(Tender("Cash")), ["amount"] = 60, ["credit_note_id"] = slip["id"] },
                new JObject { ["tender"] = Id(Tender("Credit Card")), ["amount"] = 40 });
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
            // 100 − 60 spent leaves 40 on the note.
            Assert.Equal(40.0, (double)JArray.Parse(company.CallOk("ABDataService", credit)).Single()["balance"]);
            // Passing the bill's own id as vid leaves its 60 out of the count, so editing that
            // bill still sees the full 100.
            Assert.Equal(100.0, (double)JArray.Parse(company.CallOk("ABDataService", credit + bill["id"])).Single()["balance"]);
        }

        /// <summary>
        /// Tests that a counter with a POS customer but no party of its own posts returns and
        /// alteration charges to the Default counter's party.
        /// </summary>
        [Fact]
        public void A_counter_saved_without_a_party_posts_its_returns_and_alteration_charges_to_the_party_of_a_counter()
        {
            string customer = PosCustomer(), bare = NewId();
            // The payload sets pos_party but no party, which is the case under test.
            company.CallOk("ABDataService", "SaveUpdate_POS_Counter?is_new_mode=true", new JObject
            {
                ["id"] = bare, ["counter_no"] = "N-" + bare.Substring(0, 4), ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["pos_party"] = Id(customer),
            });
            JObject returned = Line(Item("Dupatta"), -1, 100);
            returned["sales_return"] = (int)ABPOSSalesReturn.Return;
            JObject slip = PosBill(customer, returned);
            slip["counter"] = Id(bare);
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", slip);
            // No id is sent, so the new delivery's id is read from the IDValue of the response.
            string delivery = (string)company.Call("ABDataService", "SaveUpdate_POSAlterationDelivery?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["counter"] = Id(bare), ["pos_party"] = Id(customer), ["item_description"] = "Hem", ["alteration_description"] = "taken in", ["charges"] = 80,
            })["IDValue"];
            // Both on the ledger of the Default counter's party (the only counter with one), for the customer.
            string owed = "select concat(gl_id, '|', party_id, '|', pos_party_id, '|', round(amount)) from et_transaction_master where party_id is not null and vid = '";
            string party = company.Scalar("select party_id from mst_pos_counter where company_id = @c and counter_no = 'Default'");
            // The expected gl_id is the ledger the party sits under, followed by the party and the
            // POS customer.
            string ledger = company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'") + "|" + party + "|" + customer + "|";
            // Both expectations and both results are joined into one string, so a single assertion
            // shows both vouchers: the return posts 100, the alteration 80.
            Assert.Equal(ledger + "100|" + ledger + "80", company.Scalar(owed + slip["id"] + "'") + "|" + company.Scalar(owed + delivery + "'"));
        }

        /// <summary>
        /// Tests that an OTP is sent for a ten-digit mobile number and not for a short one.
        /// </summary>
        [Fact]
        public void A_loyalty_redemption_OTP_is_sent_to_a_full_mobile_number_only()
        {
            // A ten-digit number is answered with six digits.
            Assert.Matches("^[0-9]{6}$", company.CallOk("ABDataService", "LoyalityPoints_GetOTPForReedem?mobile_no=9876543210"));
            // A five-digit number may be answered with an empty or a null body; ?? "" makes both
            // compare equal to "".
            Assert.Equal("", company.CallOk("ABDataService", "LoyalityPoints_GetOTPForReedem?mobile_no=98765") ?? "");
        }

        /// <summary>
        /// Tests a POS order from booking through delivery, plus the alteration, tender and
        /// credit-tender lists that go with it.
        /// </summary>
        [Fact]
        public void A_POS_order_is_displayed_listed_for_its_customer_with_its_address_and_marked_delivered_from_the_phone()
        {
            string customer = PosCustomer(), order = NewId();
            JObject booked = PosBill(customer, Line(Item("Sherwani"), 1, 900));
            // PosBill assigns its own id; replacing it lets the test look the order up.
            booked["id"] = order;
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", booked);
            Assert.Equal(customer, (string)JObject.Parse(company.CallOk("ABDataService", "Display_POSOrder?id=" + order))["pos_party"]["id"]);
            // The new customer has exactly one order, so the short list has a single row.
            Assert.Equal(order, (string)JArray.Parse(company.CallOk("ABDataService", "ShortList_POSOrder?new_id=&party_id=" + customer)).Single()["ID"]);
            // The customer's delivery address is offered for the customer only.
            string home = NewId(), shipping = "ShortList_ShippingAddressPOS?new_id=&vtype=POSInvoice&under_party_id=";
            company.CallOk("ABDataService", "SaveUpdate_DispatchShippingAddress?is_new_mode=true", new JObject
            {
                ["id"] = home, ["name"] = "Home " + home.Substring(0, 6), ["address"] = "12 Lake Road", ["pin"] = "422001", ["country"] = "IN", ["under_party"] = Id(customer),
            });
            // The address is filed under the customer through under_party and is the only one it
            // has.
            Assert.Equal(home, (string)JArray.Parse(company.CallOk("ABDataService", shipping + customer)).Single()["ID"]);
            // Another new POS customer gets a null body rather than an empty list.
            Assert.Null(company.CallOk("ABDataService", shipping + PosCustomer()));

            // status is left last so each call can append the status name it filters on.
            string manage = "GetPOSManageOrder?from_date=" + today + "&to_date=" + today + "&apply_company_filter=true&status=";
            // Before the status change the order is not listed as delivered; an empty answer may
            // be null, hence ?? "[]".
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", manage + "Delivered") ?? "[]"), o => (string)o["id"] == order);
            // The status is sent as the integer of the enum, along with receiver details as taken
            // on a phone.
            company.CallOk("ABDataService", "UpdatePOSOrderStatusMobile?order_id=" + order + "&status=" + (int)POSOrderStatus.Delivered +
                "&remark=handed&received_by=Asha&receiver_mobile=9800000000&receiver_id=&receiver_signature=");
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", manage + "Delivered")), o => (string)o["id"] == order);

            // This alteration uses the Default counter, which has a party, unlike the bare counter
            // in the test before.
            string delivery = (string)company.Call("ABDataService", "SaveUpdate_POSAlterationDelivery?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["counter"] = Id(counter), ["pos_party"] = Id(customer), ["item_description"] = "Sleeve", ["alteration_description"] = "shortened", ["charges"] = 80,
            })["IDValue"];
            Assert.Equal(delivery, (string)JArray.Parse(company.CallOk("ABDataService", "ShortList_POSAlterationDelivery?new_id=&party_id=" + customer + "&vid=")).Single()["ID"]);
            // The built-in Cash tender posts to a ledger named Cash.
            Assert.Equal("Cash", (string)JArray.Parse(company.CallOk("ABDataService", "GetAllTenderInfo")).Single(t => (string)t["name"] == "Cash")["posting_gl_name"]);

            // A tender of the credit kind is offered where a credit tender is chosen; cash is not.
            string credit = NewId();
            // The tender is saved with the Credit type as an integer.
            company.CallOk("ABDataService", "SaveUpdate_TenderType?is_new_mode=true", new JObject { ["id"] = credit, ["name"] = "On credit " + credit.Substring(0, 6), ["type"] = (int)ABTenderType.Credit });
            JArray offered = JArray.Parse(company.CallOk("ABDataService", "ShortList_TenderCreditType?new_id="));
            Assert.Contains(offered, t => (string)t["ID"] == credit);
            Assert.DoesNotContain(offered, t => (string)t["name"] == "Cash");
        }

        /// <summary>
        /// Tests that asset masters save and display, and that a physical stock count keeps its
        /// date, description and lines.
        /// </summary>
        [Fact]
        public void Asset_masters_are_displayed_and_a_stock_count_is_kept_for_its_date()
        {
            string attribute = NewId(), group = NewId(), asset = NewId();
            company.CallOk("ABDataService", "SaveUpdate_FixedAssetAttribute?is_new_mode=true", new JObject { ["id"] = attribute, ["name"] = "Colour " + attribute.Substring(0, 6) });
            Assert.Equal("Colour " + attribute.Substring(0, 6), (string)JObject.Parse(company.CallOk("ABDataService", "Display_FixedAssetAttribute?id=" + attribute))["name"]);
            company.CallOk("ABDataService", "SaveUpdate_AssetItemGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Plant " + group.Substring(0, 6) });
            // Asset items take plain id strings for unit and group, and are displayed by item_id.
            company.CallOk("ABDataService", "SaveUpdate_AssetItem?is_new_mode=true", new JObject
            {
                ["id"] = asset, ["name"] = "Lathe " + asset.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = group,
            });
            Assert.Equal(group, (string)JObject.Parse(company.CallOk("ABDataService", "Display_AssetItem?item_id=" + asset))["item_group_id"]);

            string soap = Item("Soap"), count = NewId();
            // The count is keyed by master_id and takes location and warehouse as plain ids.
            company.CallOk("ABDataService", "SaveUpdate_PhysicalStockTacking?is_new_mode=true", new JObject
            {
                ["master_id"] = count, ["as_on"] = today, ["location_id"] = location, ["warehouse_id"] = warehouse, ["description"] = "Year end",
                ["detail"] = new JArray(new JObject { ["item"] = Id(soap), ["qty"] = 8 }),
            });
            JObject counted = JObject.Parse(company.CallOk("ABDataService", "Display_PhysicalStockTacking?master_id=" + count));
            // Description, item id and quantity are joined, so one assertion covers all three.
            Assert.Equal("Year end|" + soap + "|8", (string)counted["description"] + "|" + counted["detail"].Single()["item"]["id"] + "|" + (double)counted["detail"].Single()["qty"]);
        }

        /// <summary>
        /// Tests barcode numbering from an item's barcode prefix, barcode and serial balances, and
        /// the serial checks used for wastage.
        /// </summary>
        [Fact]
        public void Line_barcodes_follow_the_item_prefix_and_barcodes_and_serials_give_their_balance()
        {
            // The prefix is "T" plus five upper-cased GUID characters, set as the item's own
            // barcode.
            string prefix = "T" + NewId().Substring(0, 5).ToUpper(), shirt = Item("Tee", 0, new JObject { ["barcode"] = prefix });
            // With no barcode used yet, the next line barcode is the prefix followed by 1.
            string first = company.CallOk("ABDataService", "GetLineLevelBarcode?item_id=" + shirt);
            Assert.Equal(prefix + "1", first);
            // Buying three under that barcode uses it up, so the next offered becomes prefix +
            // "2".
            string bought = Purchase(shirt, 3, new JObject { ["line_level_barcode"] = first, ["barcode"] = first });
            Assert.Equal(prefix + "2", company.CallOk("ABDataService", "GetLineLevelBarcode?item_id=" + shirt));
            // All three units bought sit on the one barcode.
            JToken balance = JArray.Parse(company.CallOk("ABDataService", "GetBarcodeBalance?item_ids=" + shirt + "&vid=&location_id=" + location + "&warehouse_id=" + warehouse)).Single();
            Assert.Equal(first + "|3", (string)balance["barcode"] + "|" + (double)balance["balance"]);
            Assert.Equal(first, (string)JArray.Parse(company.CallOk("ABDataService", "GetVoucherDetailList?voucher_type=InvoiceSupplier&voucher_ids=" + bought)).Single()["line_level_barcode"]);
            // The item moved today only by this purchase, so its receipt quantity is 3.
            Assert.Equal(3.0, (double)JArray.Parse(company.CallOk("ABDataService", "GetMovedOnlyStock?from_date=" + today + "&to_date=" + today)).Single(r => (string)r["item_id"] == shirt)["receipt_qty"]);
            Assert.Equal("Item not found", (string)company.Call("ABDataService", "GetLineLevelBarcode?item_id=" + NewId())["Message"]);

            // The batch barcode still starts at prefix + "1" after the line barcode has been used.
            Assert.Equal(prefix + "1", company.CallOk("ABDataService", "GetBatchBarcode?item_id=" + shirt));

            // Serials bought under the item's prefix: the next one to give follows the highest.
            string serial = "S" + NewId().Substring(0, 4).ToUpper(), phone = Item("Handset", 0, new JObject { ["barcode"] = serial });
            // Each serial line carries its number and prefix apart from the full value, here 700
            // and 701 with qty 1 each.
            Purchase(phone, 2, new JObject { ["multi_details"] = new JArray(new JObject { ["imei1"] = serial + "700", ["qty"] = 1, ["num"] = 700, ["prefix"] = serial },
                new JObject { ["imei1"] = serial + "701", ["qty"] = 1, ["num"] = 701, ["prefix"] = serial }) });
            // The next serial follows the highest taken: 701 + 1 = 702.
            Assert.Equal(702, (int)JObject.Parse(company.CallOk("ABDataService", "GetSerialNoItemBased?item_id=" + phone))["start_from"]);
            JArray serials = JArray.Parse(company.CallOk("ABDataService", "GetMultiDetailBalance?item_id=" + phone + "&sub_item_id=&vid=&location_id=" + location + "&warehouse_id=" + warehouse));
            // Both values are sorted before comparing, so the order of the returned rows does not
            // matter.
            Assert.Equal(new[] { serial + "700", serial + "701" }, serials.Select(s => (string)s["value_1"]).OrderBy(s => s));
            Assert.Equal(phone, (string)JObject.Parse(company.CallOk("ABDataService", "GetMultiDetailInfo?multi_detail=" + serial + "701&location_id=" + location + "&warehouse_id=" + warehouse +
                "&item_id=" + phone + "&sub_item_id=&vdate=" + today + "&vid=&is_return=false"))["item_id"]);
            // CallOk succeeding is the check that serial 700 is accepted.
            company.CallOk("ABDataService", "IsWastageSerialNoValid?item_id=" + phone + "&serial_no=700");
            Assert.Equal("Serial No cannot be zero", (string)company.Call("ABDataService", "IsWastageSerialNoValid?item_id=" + phone + "&serial_no=0")["Message"]);
        }

        /// <summary>
        /// Tests that jewellery lines bought are tagged as the item barcode plus a running number,
        /// and that a tag reads back its weight.
        /// </summary>
        [Fact]
        public void Jewellery_bought_is_tagged_from_the_item_barcode_and_a_tag_is_read_back()
        {
            string mark = "J" + NewId().Substring(0, 4).ToUpper(), ring = Item("Ring", 0, new JObject { ["barcode"] = mark });
            // Two pieces, in this order: 5.5 g and 4.25 g.
            Purchase(ring, 2, new JObject { ["jwellery_details"] = new JArray(new JObject { ["gross_weight"] = 5.5, ["rate"] = 6000, ["mrp"] = 40000 },
                new JObject { ["gross_weight"] = 4.25, ["rate"] = 6000, ["mrp"] = 30000 }) });
            string tag = "GetJwelleryTagInfo?item_id=" + ring + "&vdate=" + today + "&vid=&tag_no=";
            // Tag mark-2 is the second piece, so its gross weight is 4.25.
            Assert.Equal(4.25, (double)JObject.Parse(company.CallOk("ABDataService", tag + mark + "-2"))["gross_weight"]);
            // Only two pieces were bought, so mark-3 does not exist.
            Assert.Equal("Jwellery Tag info not found", (string)company.Call("ABDataService", tag + mark + "-3")["Message"]);
        }

        /// <summary>
        /// Tests that a job card sent up as desktop table rows yields billing info from its lines
        /// and waits to be closed.
        /// </summary>
        [Fact]
        public void A_job_card_synced_up_from_the_desktop_is_billed_from_its_lines_and_waits_to_be_closed()
        {
            string item = Item("Compressor"), card = NewId(), customer = Party("Customer");
            // Every synced row carries the logged-in enterprise id and the fixture's company id.
            JObject Row(JObject parts) { parts["enterprise_id"] = company.LoggedIn["enterprise_id"]; parts["company_id"] = company.CompanyId; return parts; }
            // Each table is a JSON object keyed "demo.<table>.PRI.", encrypted with
            // ABConvert.Encrypt and sent as a JSON string; the card row goes before its detail
            // row, whose vid points to it (2 × 300 = 600).
            foreach (var table in new[] {
                new JObject { ["demo.tr_jobcard.PRI."] = new JArray(Row(new JObject { ["id"] = card, ["vtype"] = (int)AbMenuMaster.JobCard, ["vno"] = "JC7", ["vdate"] = today,
                    ["branch_id"] = location, ["customer_id"] = customer, ["issue_reported"] = "Noisy" })) },
                new JObject { ["demo.tr_jobcard_detail.PRI."] = new JArray(Row(new JObject { ["id"] = NewId(), ["vid"] = card, ["sr_no"] = 1, ["item_id"] = item, ["qty"] = 2, ["rate"] = 300, ["amount"] = 600 })) } })
                company.CallOk("ABUtilityService", "UpdateServerFromClient?enterprise_id=&company_id=", new JValue(ABConvert.Encrypt(table.ToString())));
            JObject billing = JObject.Parse(company.CallOk("ABDataService", "GetJobCardBillingInfo?id=" + card));
            // Customer, item and quantity come back as sent in the card and detail rows.
            Assert.Equal(customer + "|" + item + "|2", (string)billing["customer"]["id"] + "|" + billing["detail"].Single()["item"]["id"] + "|" + (double)billing["detail"].Single()["qty"]);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetPendingJobcardForClosed?from_date=" + today + "&to_date=" + today + "&location_ids=" + location)),
                j => (string)j["id"] == card);
        }

        /// <summary>
        /// Tests that a synced job work issue stays pending until received, and that its receipt
        /// stays pending until billed.
        /// </summary>
        [Fact]
        public void Job_work_synced_up_from_the_desktop_waits_for_its_receipt_and_the_receipt_for_its_bill()
        {
            string worker = Party("Vendor"), process = Item("Dyeing", 1), issue = NewId(), receipt = NewId();
            JObject Row(JObject parts) { parts["enterprise_id"] = company.LoggedIn["enterprise_id"]; parts["company_id"] = company.CompanyId; return parts; }
            // Sends a single row of a single table in the same encrypted form as the job card
            // test.
            void Sync(string table, JObject row) =>
                company.CallOk("ABUtilityService", "UpdateServerFromClient?enterprise_id=&company_id=", new JValue(ABConvert.Encrypt(new JObject { ["demo." + table + ".PRI."] = new JArray(Row(row)) }.ToString())));
            Sync("tr_jobwork", new JObject { ["id"] = issue, ["vtype"] = (int)AbMenuMaster.AbJobWorkIssue, ["vno"] = "JW1", ["vdate"] = today, ["branch_id"] = location, ["party_id"] = worker, ["process_id"] = process });
            Sync("tr_jobwork_detail", new JObject { ["id"] = NewId(), ["vid"] = issue, ["item_id"] = Item("Cloth"), ["qty"] = 10 });
            string issued = "GetPendingJobworkIssueVNo?party_id=" + worker + "&process_id=" + process + "&vid=";
            // Ten pieces of cloth were issued and none received yet.
            Assert.Equal(10.0, (double)JArray.Parse(company.CallOk("ABDataService", issued)).Single()["balance_qty"]);

            // The receipt refers to its issue through issue_no_id.
            Sync("tr_jobwork", new JObject { ["id"] = receipt, ["vtype"] = (int)AbMenuMaster.JOBWORK_RECEIVE, ["vno"] = "JR1", ["vdate"] = today, ["branch_id"] = location, ["party_id"] = worker,
                ["process_id"] = process, ["issue_no_id"] = issue });
            Sync("tr_jobwork_detail", new JObject { ["id"] = NewId(), ["vid"] = receipt, ["item_id"] = Item("Dyed cloth"), ["qty"] = 4 });
            // Four pieces received against ten issued leave 10 − 4 = 6 pending, though the receipt
            // names a different item.
            Assert.Equal(6.0, (double)JArray.Parse(company.CallOk("ABDataService", issued)).Single()["balance_qty"]);
            // The receipt itself waits for its bill with all four pieces.
            Assert.Equal(receipt + "|4", string.Join("|", JArray.Parse(company.CallOk("ABDataService", "GetPendingJobworkReceivedVNo?party_id=" + worker + "&process_id=" + process + "&vid="))
                .Select(r => (string)r["id"] + "|" + (double)r["balance_qty"])));
            // Another worker has nothing pending.
            Assert.Equal("GetPendingJobworkIssueVNo", (string)company.Call("ABDataService", "GetPendingJobworkIssueVNo?party_id=" + Party("Vendor") + "&process_id=&vid=")["Message"]);
        }

        /// <summary>
        /// Tests that ten job order and job work voucher types, saved through the invoice call,
        /// make stock rows but no ledger rows and no bills.
        /// </summary>
        [Fact]
        public void Job_order_and_job_work_issues_and_receipts_saved_as_invoices_move_goods_but_post_no_ledger_and_open_no_bill()
        {
            string gear = Item("Gear blank"), worker = Party("Vendor");
            Purchase(gear, 20);
            // Select is lazy: the ten saves run only when string.Join enumerates this once, so a
            // second enumeration would save ten more documents.
            var vids = new[] { "JOB_ORDER_ISSUE", "JOB_ORDER_RECEIPT", "JobWorkChallanIssue", "JobWorkChallanReceipt", "AbJobWorkIssue", "JOBWORK_RECEIVE", "JobworkReceipt",
                "ReceivedForJobWork", "MaterialIssueAfterJobWork", "MaterialReceivedAfterJobWork" }.Select(vtype =>
            {
                JObject line = Line(gear, 2, 80);
                // A posting ledger is given, so any ledger entry the server made would have an
                // account to go to.
                line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1"));
                JObject document = Document(NewId(), worker, line);
                // A far-future date keeps these documents apart from those of the other tests.
                document["vdate"] = "2099-07-21";
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", document);
                // Each id is quoted so that the joined list forms a SQL in-list.
                return "'" + document["id"] + "'";
            });
            string these = "(" + string.Join(", ", vids) + ")";
            // Before, each posted as a bill: Purchase Cr 160 / the worker Dr 160, and a bill of 160 for the worker.
            Assert.Equal("10 0 0", company.Scalar("select count(*) from et_stock where vid in " + these + " and ifnull(with_jobber, 0) = 0") + " " +
                company.Scalar("select count(*) from et_transaction_master where vid in " + these) + " " + company.Scalar("select count(*) from et_bill_outstanding where vid in " + these));
        }

        /// <summary>
        /// Tests that a job order receipt and a job work challan receipt bring goods into stock.
        /// </summary>
        [Fact]
        public void Goods_received_back_by_a_job_order_receipt_and_a_job_work_challan_receipt_come_into_stock()
        {
            string worker = Party("Vendor"), bracket = Item("Bracket");
            // A job order's receipt takes back off the job worker what its issue sent him.
            Purchase(bracket, 5);
            // The issue sends all five brackets bought to the worker.
            JObject issue = Document(NewId(), worker, Line(bracket, 5, 120));
            issue["vdate"] = "2099-07-22";
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=JOB_ORDER_ISSUE&is_new_mode=true", issue);
            // ToArray runs the two saves right away and in order.
            string[] received = new[] { "JOB_ORDER_RECEIPT", "JobWorkChallanReceipt" }.Select(vtype =>
            {
                // The job order receipt takes back the same brackets; the challan receipt uses a
                // new item never bought.
                JObject document = Document(NewId(), worker, Line(vtype == "JOB_ORDER_RECEIPT" ? bracket : Item("Bracket"), 5, 120));
                document["vdate"] = "2099-07-22";
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", document);
                // Net quantity for the voucher's own stock: rows with ri_tag 0 add and the rest
                // subtract, so 5 means five came in.
                return company.Scalar("select sum(if(ri_tag = 0, qty, -qty)) from et_stock where vid = '" + document["id"] + "' and ifnull(with_jobber, 0) = 0");
            }).ToArray();
            // Before, each was refused 'Insufficient Item Balance' (the brackets, never bought, taken out).
            Assert.Equal(new[] { "5.000000", "5.000000" }, received);
        }

        /// <summary>
        /// Tests that a bill of job charges to an SEZ customer books integrated tax as a sale
        /// would.
        /// </summary>
        [Fact]
        public void A_bill_of_job_charges_to_an_SEZ_unit_books_integrated_tax_as_a_sale_does()
        {
            // JobDocuments builds the party, and later the invoice, outside this class.
            string sez = Integration.JobDocuments.Party(company, "Customer", "SEZ unit " + NewId().Substring(0, 6), "", "27"), charges = Item("Stitching charges", (int)AbItemType.Service);
            // Ten units of the service at 50 make a taxable value of 500, posted to Sales.
            string bill = Integration.JobDocuments.Invoice(company, "JobWorkOutwardInvoice", "2099-07-24", sez, "", AbSalesGSTType.GST_SEZ_WithIGST, charges, 10, 50, "Sales");
            // Before, the job charges' bill was taken for a document of production, whose SEZ supply is split by states: CGST 30 and SGST 30.
            Assert.Equal("IGST Output 60", company.Scalar("select group_concat(concat(l.name, ' ', round(t.amount)) order by l.name separator '|') from et_transaction_master t " +
                "join mst_ledger l on l.id = t.gl_id where t.vid = '" + bill + "' and l.name like '%GST%'"));
        }

        /// <summary>
        /// Tests that a job worker's bill books input tax and the purchase on one side of the
        /// entry, leaving the vendor on the other.
        /// </summary>
        [Fact]
        public void A_job_workers_bill_books_input_tax_and_owes_the_vendor_as_a_purchase_does()
        {
            string worker = Integration.JobDocuments.Party(company, "Vendor", "Job worker " + NewId().Substring(0, 6), "", "27"), charges = Item("Dyeing charges", (int)AbItemType.Service);
            // Ten at 50 make 500, a local supply posted to Purchase.
            string bill = Integration.JobDocuments.Invoice(company, "JobWorkInwardInvoice", "2099-07-25", worker, "", AbSalesGSTType.Local, charges, 10, 50, "Purchase");
            // Before, the job worker's bill (95) was read as a sale by its 'invoice': CGST/SGST Output, Purchase credited and the vendor debited.
            Assert.Equal("CGST Input 30 0|Purchase 500 0|SGST Input 30 0", company.Scalar("select group_concat(concat(l.name, ' ', round(t.amount), ' ', t.debit_credit) order by l.name separator '|') from et_transaction_master t " +
                "join mst_ledger l on l.id = t.gl_id where t.vid = '" + bill + "' and t.debit_credit = 0"));
        }

        /// <summary>
        /// GUID strings in the hyphenated form; their first characters make the name and prefix
        /// suffixes used above.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Linked masters are sent as {"id": ...} objects.
        /// </summary>
        private static JObject Id(string id)
        {
            return new JObject { ["id"] = id };
        }

        /// <summary>
        /// Finds a tender type by exact name within the company.
        /// </summary>
        private string Tender(string name)
        {
            return company.Scalar("select id from mst_tender_type where company_id = @c and name = '" + name + "'");
        }

        /// <summary>
        /// Creates an item with the NOS unit and the company's first item group; parts are merged
        /// over these defaults, which is how barcodes are added.
        /// </summary>
        private string Item(string name, int type = 0, JObject parts = null)
        {
            string id = NewId();
            var item = new JObject
            {
                ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["stock_unit_id"] = unit, ["type"] = type,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            };
            if (parts != null) item.Merge(parts);
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", item);
            return id;
        }

        /// <summary>
        /// kind is the master type, Customer or Vendor, and also begins the party's name.
        /// </summary>
        private string Party(string kind)
        {
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + kind + "&is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = kind + " " + id.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "1 Mill Road", ["country"] = "IN" },
            });
            return id;
        }

        /// <summary>
        /// The phone is "96" plus a random eight-digit number, ten digits in all, so customers
        /// rarely share one.
        /// </summary>
        private string PosCustomer()
        {
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = "Nisha " + id.Substring(0, 6), ["address"] = new JObject { ["phone"] = "96" + new Random().Next(10000000, 99999999) },
            });
            return id;
        }

        /// <summary>
        /// One line in the default warehouse; amount and taxable are both qty × rate, so a negative
        /// qty gives a negative amount.
        /// </summary>
        private JObject Line(string item, double qty, double rate)
        {
            return new JObject
            {
                ["id"] = NewId(), ["item"] = Id(item), ["qty"] = qty, ["rate"] = rate, ["amount"] = qty * rate, ["taxable"] = qty * rate, ["unit"] = Id(unit), ["warehouse"] = Id(warehouse),
            };
        }

        /// <summary>
        /// Totals repeat the line amount with no tax added; a null party leaves the party field
        /// out, as POS documents do.
        /// </summary>
        private JObject Document(string id, string party, JObject line)
        {
            double amount = (double)line["amount"];
            var document = new JObject
            {
                ["id"] = id, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["item_detail"] = new JArray(line),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = amount, ["bill_value"] = amount, ["bill_amount"] = amount },
            };
            if (party != null) document["party"] = Id(party);
            return document;
        }

        /// <summary>A counter bill (or order) of one line for a POS customer.</summary>
        private JObject PosBill(string customer, JObject line)
        {
            // No party; the POS customer and counter take its place.
            JObject bill = Document(NewId(), null, line);
            // The Default counter, unless the caller replaces it.
            bill["counter"] = Id(counter);
            bill["pos_party"] = Id(customer);
            return bill;
        }

        /// <summary>A purchase invoice of qty at 50 from a new supplier, the line taking the given parts; its id.</summary>
        private string Purchase(string item, double qty, JObject parts = null)
        {
            JObject line = Line(item, qty, 50);
            // Rate 50 is fixed and the line posts to the Purchase ledger; parts then add barcodes,
            // serials or jewellery details.
            line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1"));
            if (parts != null) line.Merge(parts);
            string id = NewId();
            // A new vendor for every purchase.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=PurchaseInvoice&is_new_mode=true", Document(id, Party("Vendor"), line));
            return id;
        }

        /// <summary>The item's stock in the location and warehouse (GetItemBalanceForList); 0 where it has none.</summary>
        private double Balance(string item)
        {
            // Lists balances of every item in the default location and warehouse.
            JArray rows = JArray.Parse(company.CallOk("ABDataService", "GetItemBalanceForList?branch_id=" + location + "&warehouse_id=" + warehouse));
            // SingleOrDefault gives 0 when the item has no row, and throws if it has two.
            return rows.Where(r => (string)r["item_id"] == item).Select(r => (double)r["balance"]).SingleOrDefault();
        }
    }
}
