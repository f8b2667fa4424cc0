/*
 * Runs POS, purchase, sales, inter-branch, job-work, production, asset and stock-adjustment
 * documents through the host's data, configuration, import and report services, then checks the
 * stock, barcode, batch, serial, ledger and bill figures they leave. Each test makes its own
 * items, parties and warehouses, with GUID ids and names ending in six characters of the id, so
 * its rows can be picked out of a company that other classes share. Line builds a document line,
 * PosBill wraps one line in a document from the default counter, Sale turns that into a sales
 * document, Purchase saves a purchase-side document of any vtype, and From links a new line to a
 * document's first line. Figures are read back through service calls or by SQL through
 * company.Scalar. Tests that change the company's inventory or general setup restore it in a
 * finally block.
 */
using System;
using System.Linq;
using System.Threading;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// POS bills, production and barcodes as a new user runs them, through the running host:
    /// what a bill shows, posts and earns, an order billed from its advance, packing, production and
    /// process issues, barcodes taken back and repriced, a purchase's barcode labels, and the names the displays give; the stock of
    /// bills, of goods received or sent and billed and of challans and GRNs made from bills, as registration leaves
    /// the stock posting; goods receipts shown, offered to their bills and billed once; goods issued to another branch,
    /// received there and offered and listed at each branch, approved; a cancelled purchase out of what an item's analysis, balance and pick lists read;
    /// a sales return valued at its cost; a part-received issue pulled for what is pending, the stock reports of a warehouse, and of its batch; a line's own warehouse and salesman displayed (a material receipt's too), a sale with the opening stock in, sales recosted by FIFO, then by moving average, an issue recosted by weighted average and one by LIFO; a stock transfer in posted, and its party's bill left, the other way round from one out; goods at a job worker out of the pick lists, the serial lists and the stock moved; a goods return note, jobber challans and a stock adjustment post no ledger, the note pulls from purchase bills; a jobber challan's return shows what the job worker consumed, so saved back it keeps it; a material addition, subtraction, consumption and adjustment saved as a material receipt is, each line of an adjustment moved by its own tag.
    /// </summary>
    [Collection("Company")]
    public class StockJobs10Tests
    {
        private readonly CompanyFixture company;
        /// <summary>
        /// Ids of the company's default location, default warehouse, NOS unit and Default POS
        /// counter, read in the constructor. xUnit builds a new instance for each test, so they are
        /// read again for every test. today, as yyyy-MM-dd, is the date that documents and queries
        /// take when a test fixes no day of its own.
        /// </summary>
        private readonly string location, warehouse, unit, counter, today = DateTime.Today.ToString("yyyy-MM-dd");

        public StockJobs10Tests(CompanyFixture company)
        {
            this.company = company;
            // limit 1 takes a single row if several match. This warehouse is the one Line puts on
            // each line and the one Balance reads stock in.
            location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            // The NOS unit is given to each item that Item makes and to each line that Line makes.
            unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            // The counter named Default is put on each bill and order by PosBill; its party_id is
            // also the party of the POS receipt saved further down.
            counter = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1");
        }

        [Fact]
        public void A_POS_bill_shows_the_tenders_it_was_paid_by_and_earns_the_loyalty_card_its_points()
        {
            // The card's id also supplies six characters of its name, so each run's card has a
            // name of its own.
            string card = NewId(), shirt = Item("Shirt");
            // The card earns no_of_point points per per_amount billed: here 1 point per 100.
            company.CallOk("ABDataService", "SaveUpdate_LoyaltyCard?is_new_mode=true", new JObject { ["id"] = card, ["name"] = "Gold " + card.Substring(0, 6), ["per_amount"] = 100, ["no_of_point"] = 1 });
            // The customer carries the card: PosCustomer merges loyalty_card_type over its default
            // fields.
            string customer = PosCustomer(new JObject { ["loyalty_card_type"] = Id(card) });
            Purchase(shirt, 5);
            JObject bill = PosBill(customer, Line(shirt, 2, 670));
            // Two tenders, 1000 and 340, pay the 2 × 670 = 1340 line exactly. Tender ids are
            // looked up by name in the company's tender types.
            bill["tender_detail"] = new JArray(new JObject { ["tender"] = Id(Tender("Cash")), ["amount"] = 1000 }, new JObject { ["tender"] = Id(Tender("PayTM")), ["amount"] = 340 });
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
            JToken tenders = JObject.Parse(company.CallOk("ABDataService", "Display_POSInvoice?id=" + bill["id"]))["tender_detail"];
            // Each tender becomes "name:amount" and the strings are sorted, so the check holds
            // whatever order the display returns them in. The double amounts print without
            // decimals, giving "Cash:1000".
            Assert.Equal("Cash:1000|PayTM:340", string.Join("|", tenders.Select(t => (string)t["tender"]["name"] + ":" + (double)t["amount"]).OrderBy(t => t)));
            // 1 point per 100 of the 1,340 billed (no opening points: they are kept only under the user's default counter, which another class may clear).
            Assert.Equal(13.4, (double)JObject.Parse(company.CallOk("ABDataService", "GetPOSCustomerLookupInfo?lookup_value=" + customer + "&vid="))["balance_points"]);
        }

        [Fact]
        public void A_promotion_discount_lowers_the_sale_of_a_POS_bill_and_is_not_owed_by_the_customer()
        {
            string buttons = Item("Button");
            Purchase(buttons, 10);
            // 5 buttons at 10: Line sets both amount and taxable to 50.
            JObject line = Line(buttons, 5, 10);
            line["promo_discount_value"] = 7.5;
            JObject bill = PosBill(null, line);
            // The charges state the promotion: taxable total and bill value 50 and a promo
            // discount of 7.5, so the amount billed is 50 − 7.5 = 42.5. A single cash tender pays
            // that in full.
            bill["document_billing_charges"] = new JObject { ["taxable_total"] = 50, ["bill_value"] = 50, ["item_PromoDiscount_total"] = 7.5, ["bill_amount"] = 42.5 };
            bill["tender_detail"] = new JArray(new JObject { ["tender"] = Id(Tender("Cash")), ["amount"] = 42.5 });
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
            // Postings come as "ledger:side:amount", sorted by ledger name, with side 0 debit and
            // 1 credit. Cash is debited 42.5 against Sales credited 42.5, so the sale is the
            // discounted amount and no line is left for the customer to owe.
            Assert.Equal("Cash:0:42.5|Sales:1:42.5", Postings((string)bill["id"]));
        }

        [Fact]
        public void A_POS_order_with_part_of_it_paid_in_advance_is_billed_and_the_customer_owes_the_rest()
        {
            // order is the id the POS order is saved under; it is kept so the bill made from the
            // order can be found afterwards.
            string kurta = Item("Kurta"), customer = PosCustomer(), order = NewId();
            Purchase(kurta, 5);
            // The order is built like a bill: 2 kurtas at 710, 1420 in all.
            JObject booked = PosBill(customer, Line(kurta, 2, 710));
            booked["id"] = order;
            // 500 of the 1420 is paid in advance in cash; the rest, 920, is what the customer
            // should owe once the order is billed.
            booked["advance"] = 500;
            booked["advance_tender"] = Id(Tender("Cash"));
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", booked);
            // The conversion answers null and returns no bill id. The bill is found on the next
            // line through the tender row that carries this order as advance_order_id and an
            // amount of 500.
            Assert.Null(company.CallOk("ABDataService", "ConvertBulkPOSOrderToInvoice", new JArray(order)));
            string bill = company.Scalar("select vid from et_tender where advance_order_id = '" + order + "' and amount = 500");
            // The bill posts the full 1420 to Cash Customer (debit) and Sales (credit); the
            // advance does not reduce the posting.
            Assert.Equal("Cash Customer:0:1420|Sales:1:1420", Postings(bill));
            // The pending-for-payment list holds this customer at 1420 − 500 = 920. Single fails
            // the test if the customer is missing from the list or listed twice.
            Assert.Equal(920.0, (double)JArray.Parse(company.CallOk("ABDataService", "ShortList_POSCustomerPendingForPayment?voucher_id=")).Single(c => (string)c["ID"] == customer)["balance"]);
        }

        [Fact]
        public void A_POS_bill_packed_for_dispatch_is_batched_under_the_packers_alias()
        {
            string shirt = Item("Shirt");
            Purchase(shirt, 5);
            JObject bill = PosBill(PosCustomer(), Line(shirt, 1, 300));
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
            // No operation sets a user's alias; the packer's is written by hand.
            company.Scalar("update ent_user set alias = 'RK' where id = '" + company.LoggedIn["user_id"] + "'");
            // Packs one shirt of the bill's first line, naming the bill and the line by id, with
            // batch prefix PK, today's dispatch date and an empty transporter.
            company.CallOk("ABDataService", "UpdatePOSInvoicePackingDetail", new JArray(new JObject
            {
                ["vid"] = bill["id"], ["detail_id"] = bill["item_detail"][0]["id"], ["item"] = Id(shirt), ["qty"] = 1, ["batch_prefix"] = "PK", ["dispatch_date"] = today,
                ["transporter"] = new JObject(),
            }));
            // The dispatch batch number starts with the packer's alias and then the prefix, "RK" +
            // "PK". Whatever follows it is not checked.
            Assert.StartsWith("RKPK", company.Scalar("select batch_no from tr_invoice_dispatch where vid = '" + bill["id"] + "'"));
        }

        [Fact]
        public void A_production_shows_its_material_lines_and_a_process_issue_takes_them_from_the_default_warehouse()
        {
            string cloth = Item("Cloth"), buttons = Item("Button"), bag = Item("Bag"), production = NewId();
            Purchase(cloth, 10);
            Purchase(buttons, 10);
            // A BOM-based production of 3 bags that consumes 2 cloth and 4 buttons. The default
            // warehouse is both the finished-goods store and the raw-material store.
            company.CallOk("ABDataService", "SaveUpdate_BOMBasedProduction?vtype=BomProduction&is_new_mode=true", new JObject
            {
                ["id"] = production, ["vdate"] = today, ["location"] = Id(location), ["finish_item"] = Id(bag), ["finish_produced_qty"] = 3,
                ["finish_warehouse"] = Id(warehouse), ["rm_warehouse"] = Id(warehouse), ["item_detail"] = new JArray(Line(cloth, 2, 50), Line(buttons, 4, 2)),
            });
            JToken lines = JObject.Parse(company.CallOk("ABDataService", "Display_BOMBasedProduction?vtype=BomProduction&id=" + production))["item_detail"];
            // Lines are compared as sorted "item id:qty" strings, so the order in which the
            // display returns them does not matter.
            Assert.Equal(new[] { cloth + ":2", buttons + ":4" }.OrderBy(l => l), lines.Select(l => (string)l["item"]["id"] + ":" + (double)l["qty"]).OrderBy(l => l));

            // Two bags made now take two more cloths and four buttons to the floor, from the company's default warehouse.
            company.CallOk("ABDataService", "SaveUpdate_ProductionFloor?is_new_mode=true", new JObject { ["id"] = NewId(), ["name"] = "Floor " + production.Substring(0, 6) });
            // A bill of material for one bag: 1 cloth and 2 buttons. The process issue below is
            // sized from it.
            company.CallOk("ABDataService", "SaveUpdate_BillOfMaterial?is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["name"] = "Bag " + production.Substring(0, 6), ["finish_item"] = Id(bag), ["finish_qty"] = 1,
                ["rm_detail"] = new JArray(new JObject { ["rm_item"] = Id(cloth), ["rm_qty"] = 1 }, new JObject { ["rm_item"] = Id(buttons), ["rm_qty"] = 2 }),
            });
            // A process issue for 2 bags produced now: by the bill of material it takes 2 × 1 = 2
            // cloth and 2 × 2 = 4 buttons.
            company.CallOk("ABDataService", "SaveProcessIssueRequest?for_date=" + today + "&category_id=", new JArray(new JObject { ["child_item"] = Id(bag), ["qty"] = 2, ["produced_now"] = 2 }));
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "ShortList_ItemWithBalance?vdate=" + today + "&location_id=" + location + "&warehouse_id=" + warehouse));
            // Both the production and the issue take from the default warehouse: cloth 10 − 2 − 2
            // = 6, buttons 10 − 4 − 4 = 2.
            Assert.Equal("6|2", (double)listed.Single(i => (string)i["ID"] == cloth)["balance"] + "|" + (double)listed.Single(i => (string)i["ID"] == buttons)["balance"]);
            // No balance row of either item may lack a warehouse, which shows the issue named the
            // warehouse it took its goods from.
            Assert.Equal("0", company.Scalar("select count(*) from et_stock_balance where item_id in ('" + cloth + "', '" + buttons + "') and warehouse_id is null"));
        }

        [Fact]
        public void A_barcode_taken_back_at_the_counter_is_in_stock_again_and_its_label_prints_its_new_rate()
        {
            // The barcode is "KUR-" plus six GUID characters, new each run. One customer is used
            // for both the sale and the return.
            string kurti = Item("Kurti"), barcode = "KUR-" + NewId().Substring(0, 6), customer = PosCustomer();
            JObject bought = Line(kurti, 4, 900);
            // The purchase line carries the code both as its line-level barcode and as barcode,
            // together with a selling rate of 1499 that the labels print.
            bought["line_level_barcode"] = bought["barcode"] = barcode;
            bought["sales_rate"] = 1499;
            // 4 kurtis bought at 900 on the line given; Purchase keeps the rate and amount of a
            // line passed to it.
            Purchase(kurti, 4, bought);
            JObject sold = Line(kurti, 2, 1499);
            sold["line_level_barcode"] = barcode;
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", PosBill(customer, sold));
            // A counter return is a POS line of qty −1 marked as a sales return. On the barcode: 4
            // bought − 2 sold + 1 back = 3.
            JObject back = Line(kurti, -1, 1499);
            back["line_level_barcode"] = barcode;
            back["sales_return"] = (int)ABPOSSalesReturn.Return;
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", PosBill(customer, back));
            // The item has only this barcode, so Single reads its one row in the default location
            // and warehouse.
            JToken balance = JArray.Parse(company.CallOk("ABDataService", "GetBarcodeBalance?item_ids=" + kurti + "&vid=&location_id=" + location + "&warehouse_id=" + warehouse)).Single();
            Assert.Equal(barcode + "|3", (string)balance["barcode"] + "|" + (double)balance["balance"]);

            // The rate change names the item, the barcode, its current 1499 and the new 1299, with
            // all five attribute ids empty.
            company.CallOk("ABDataService", "UpdateBarcodeRate", new JArray(new JObject
            {
                ["item_id"] = kurti, ["barcode"] = barcode, ["sales_rate"] = 1499, ["new_sales_rate"] = 1299,
                ["attrib_id_1"] = "", ["attrib_id_2"] = "", ["attrib_id_3"] = "", ["attrib_id_4"] = "", ["attrib_id_5"] = "",
            }));
            // Asks for one label of the purchase line itself (the detail id is the line's id),
            // under the default barcode type and no format.
            JObject labels = JObject.Parse(company.CallOk("ABDataService", "GetBarcodePrintData", new JObject
            {
                ["voucher_type"] = (int)AbMenuMaster.PurchaseInvoice, ["barcode_type"] = (int)AbBarcodeTypeNew.DEFAULT, ["format_id"] = "",
                ["detail"] = new JArray(new JObject { ["id"] = bought["id"], ["nos"] = 1 }),
            }));
            // The label prints 1299, the rate after the update, not the 1499 the purchase line was
            // saved with.
            Assert.Equal(1299.0, (double)labels["MainData"].Single()["sales_rate"]);
        }

        [Fact]
        public void A_purchase_invoice_printed_as_barcodes_has_a_label_for_each_piece()
        {
            // 3 shirts on one line, with a pack quantity of 3.
            JObject line = Line(Item("Shirt"), 3, 50);
            line["pack_qty"] = 3;
            // Purchase takes the item from the line given, so null is passed for it.
            string bill = (string)Purchase(null, 3, line)["id"];
            // rows counts the rows of print data for one print type: 0 is the plain print and
            // BARCODE the label print.
            Func<int, int> rows = print_type => JArray.Parse(company.CallOk("ABUtilityService", "GetDocumentPrintData?vtype=PURCHASE_INVOICE&voucher_id=" + bill +
                "&print_type=" + print_type + "&with_schema=false")).Count;
            // The plain print gives one row for the invoice; the barcode print gives one row for
            // each of the 3 pieces.
            Assert.Equal("1|3", rows(0) + "|" + rows((int)ABPrintType.BARCODE));
        }

        [Fact]
        public void Displays_name_the_ledger_stage_and_asset_attributes_their_ids_point_at()
        {
            // A POS receipt's cash ledger.
            string customer = PosCustomer();
            // The receipt is sent without an id; the id it is saved under comes back as IDValue.
            // Its party is the default counter's own party, and its contra ledger is the company's
            // Cash.
            string receipt = (string)company.Call("ABDataService", "SaveUpdate_POSPaymentReceipt?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["location"] = Id(location), ["pos_party"] = Id(customer), ["amount"] = 50,
                ["contra_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash' limit 1")),
                ["party"] = Id(company.Scalar("select party_id from mst_pos_counter where id = '" + counter + "'")),
            })["IDValue"];
            // The display turns the contra_gl id back into the ledger's name.
            Assert.Equal("Cash", (string)JObject.Parse(company.CallOk("ABDataService", "Display_POSPaymentReceipt?id=" + receipt))["contra_gl"]["name"]);

            // A project stage under another stage as its category.
            string project = NewId(), civil = NewId(), footing = NewId();
            company.CallOk("ABDataService", "SaveUpdate_WorkProject?is_new_mode=true", new JObject { ["id"] = project, ["name"] = "Bridge " + project.Substring(0, 6) });
            // Civil is the project's first stage. Footing, at sequence 2, names Civil as its
            // category.
            company.CallOk("ABDataService", "SaveUpdate_WorkProjectStage?is_new_mode=true", new JObject { ["id"] = civil, ["name"] = "Civil", ["project"] = Id(project), ["sequence"] = 1 });
            company.CallOk("ABDataService", "SaveUpdate_WorkProjectStage?is_new_mode=true", new JObject
            {
                ["id"] = footing, ["name"] = "Footing", ["project"] = Id(project), ["sequence"] = 2, ["category"] = Id(civil),
            });
            // Displaying Footing names its category, the stage Civil.
            Assert.Equal("Civil", (string)JObject.Parse(company.CallOk("ABDataService", "Display_WorkProjectStage?id=" + footing))["category"]["name"]);

            // An asset made from stock and taken back, in the attribute it was given.
            string laptop = Item("Laptop"), asset_item = NewId(), attribute = NewId(), to_asset = NewId(), to_stock = NewId();
            // One laptop is bought so that the conversion to an asset has one to take out of
            // stock.
            Purchase(laptop, 1);
            company.CallOk("ABDataService", "SaveUpdate_AssetItem?is_new_mode=true", new JObject
            {
                ["id"] = asset_item, ["name"] = "Laptop asset " + asset_item.Substring(0, 6), ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            company.CallOk("ABDataService", "SaveUpdate_FixedAssetAttribute?is_new_mode=true", new JObject { ["id"] = attribute, ["name"] = "Desk " + attribute.Substring(0, 6) });
            // One laptop is converted at a cost of 500 into asset number 0001, and its single
            // detail row is given the new attribute as attribute1.
            company.CallOk("ABDataService", "SaveUpdate_InventoryToAsset?is_new_mode=true", new JObject
            {
                ["id"] = to_asset, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["inventory_item"] = Id(laptop), ["asset_item"] = Id(asset_item),
                ["quantity"] = 1, ["cost"] = 500, ["detail"] = new JArray(new JObject { ["id"] = NewId(), ["asset_no"] = new JObject { ["vno"] = "0001", ["num"] = 1 }, ["attribute1"] = Id(attribute) }),
            });
            // The display names attribute1 of the single detail row.
            Assert.Equal("Desk " + attribute.Substring(0, 6), (string)JObject.Parse(company.CallOk("ABDataService", "Display_InventoryToAsset?id=" + to_asset))["detail"].Single()["attribute1"]["name"]);
            // Asset 0001 is taken back into stock as a laptop, from the attribute the conversion
            // gave it.
            company.CallOk("ABDataService", "SaveUpdate_AssetToInventory?is_new_mode=true", new JObject
            {
                ["id"] = to_stock, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["asset_item"] = Id(asset_item), ["asset_no"] = "0001",
                ["inventory_item"] = Id(laptop), ["from_attribute1"] = Id(attribute),
            });
            // The display names from_attribute1, the attribute the asset was taken from.
            Assert.Equal("Desk " + attribute.Substring(0, 6), (string)JObject.Parse(company.CallOk("ABDataService", "Display_AssetToInventory?id=" + to_stock))["from_attribute1"]["name"]);
        }

        [Fact]
        public void A_sale_refused_for_stock_names_the_item_never_bought()
        {
            string lamp = Item("Lamp");
            // The lamp was never bought, so the stock check refuses a bill for 2 of it.
            JObject refused = company.Call("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", PosBill(null, Line(lamp, 2, 100)));
            // The refusal names the item in full (its name plus six characters of its id) and the
            // voucher quantity, with two spaces before "Voucher".
            Assert.Contains("Item : Lamp " + lamp.Substring(0, 6) + "  Voucher Qty: 2", (string)refused["Message"]);
        }

        [Fact]
        public void A_second_challan_of_a_sales_order_already_delivered_is_refused()
        {
            string kurta = Item("Kurta"), customer = NewId();
            Purchase(kurta, 5);
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject { ["id"] = customer, ["name"] = "Buyer " + customer.Substring(0, 6) });
            // The sales order reuses the POS bill's shape: one line of 3 kurtas at 700, for the
            // customer made above.
            JObject order = PosBill(null, Line(kurta, 3, 700));
            order["party"] = Id(customer);
            company.CallOk("ABDataService", "SaveUpdate_SalesOrder?is_new_mode=true", order);
            // challan builds and saves a fresh delivery challan on each call: a new line for the
            // full 3, linked to the order's first line, with empty category and salesman.
            Func<JObject> challan = () =>
            {
                JObject line = Line(kurta, 3, 700);
                line["parent"] = new JObject { ["vid"] = order["id"], ["vtype"] = (int)AbMenuMaster.SalesOrder, ["detail_id"] = order["item_detail"][0]["id"] };
                JObject c = PosBill(null, line);
                c["party"] = Id(customer);
                c["category"] = c["salesman"] = new JObject();
                return company.Call("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", c);
            };
            // The first challan takes all 3 pending on the order.
            Assert.Equal(APIReturnCode.Success, (APIReturnCode)(int)challan()["ReturnCode"]);
            // The second asks for 3 more from a line with 0 pending and is refused.
            Assert.Contains("Quantity exceeds pending quantity of parent document", (string)challan()["Message"]);
            // Only the first challan left a linkage row to the order.
            Assert.Equal("1", company.Scalar("select count(*) from tr_linkage where parent_vid = '" + order["id"] + "'"));
        }

        [Fact]
        public void A_cancelled_POS_bill_is_no_longer_owed_nor_its_single_use_coupon_used_and_an_opening_is_owed()
        {
            // The coupon code is "S" plus eight GUID characters, a new code each run.
            string shirt = Item("Shirt"), customer = PosCustomer(), code = "S" + NewId().Substring(0, 8);
            Purchase(shirt, 5);
            // An opening of 425 owed by the customer, entered at the default counter.
            company.CallOk("ABDataService", "SavePOSCustomerOpening", new JObject { ["id"] = NewId(), ["counter"] = Id(counter), ["pos_party"] = Id(customer), ["amount"] = 425, ["vdate"] = today });
            // A single-use coupon with a value of 10, capped at 50.
            company.CallOk("ABDataService", "SaveUpdate_Coupon?is_new_mode=true", new JObject { ["id"] = NewId(), ["code"] = code, ["valid_upto"] = "2030-12-31", ["usage"] = (int)ABCouponUsage.SingleUse, ["calculate_on"] = 1, ["value"] = 10, ["max_amount"] = 50 });
            JObject bill = PosBill(customer, Line(shirt, 1, 300));
            bill["coupon"] = code;
            // The 300 bill with the coupon is paid 100 in cash, leaving 200 of it owed.
            bill["tender_detail"] = new JArray(new JObject { ["tender"] = Id(Tender("Cash")), ["amount"] = 100 });
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
            // owed reads the customer's balance in two places, the pending-for-payment list and
            // the lookup's outstanding, joined by "|".
            Func<string> owed = () => (double)JArray.Parse(company.CallOk("ABDataService", "ShortList_POSCustomerPendingForPayment?voucher_id=")).Single(c => (string)c["ID"] == customer)["balance"]
                + "|" + (double)JObject.Parse(company.CallOk("ABDataService", "GetPOSCustomerLookupInfo?lookup_value=" + customer + "&vid="))["outstanding"];
            // 425 of opening + 200 unpaid on the bill = 625 in both places.
            Assert.Equal("625|625", owed());
            // The bill used the single-use coupon, so applying it again is refused with that
            // message.
            Assert.Equal("Coupon Code Already Used", (string)company.Call("ABDataService", "Apply_Coupon?coupon_code=" + code + "&amount=300&vid=", new JArray())["Message"]);

            // Cancelling the bill takes its 200 off the balance and frees the coupon.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=POSInvoice&voucher_id=" + bill["id"] + "&voucher_no=&remark=wrong");
            // Back to the 425 of the opening alone.
            Assert.Equal("425|425", owed());
            // The freed coupon applies again: on an amount of 300 its answer is 30, within the cap
            // of 50.
            Assert.Equal("30", (string)company.Call("ABDataService", "Apply_Coupon?coupon_code=" + code + "&amount=300&vid=", new JArray())["IDValue"]);
        }

        [Fact]
        public void A_barcode_sold_keeps_the_purchase_rate_it_was_bought_at()
        {
            string kurti = Item("Kurti"), barcode = "PUR-" + NewId().Substring(0, 6);
            // 4 kurtis bought at 700 under the code; the sale below is at 1499.
            JObject bought = Line(kurti, 4, 700);
            bought["line_level_barcode"] = barcode;
            Purchase(kurti, 4, bought);
            JObject sold = Line(kurti, 1, 1499);
            sold["line_level_barcode"] = barcode;
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", PosBill(PosCustomer(), sold));
            JToken balance = JArray.Parse(company.CallOk("ABDataService", "GetBarcodeBalance?item_ids=" + kurti + "&vid=&location_id=" + location + "&warehouse_id=" + warehouse)).Single();
            // The barcode keeps 4 − 1 = 3, and its purchase rate stays at 700: the sale's 1499
            // does not replace it.
            Assert.Equal("3|700", (double)balance["balance"] + "|" + (double)balance["pur_rate"]);
        }

        [Fact]
        public void A_cancelled_purchase_is_out_of_the_item_s_balance_last_rate_batches_and_barcodes()
        {
            string syrup = Item("Syrup"), batch = "B" + NewId().Substring(0, 6), barcode = "SYR-" + NewId().Substring(0, 6);
            // The first purchase, 10 at 50, is the one that stays.
            Purchase(syrup, 10);
            JObject bought = Line(syrup, 6, 45);
            // The second purchase, 6 at 45, carries a batch with an MRP of 90 and a barcode, so
            // its cancellation can be seen in batch and barcode lookups as well as in stock.
            bought["batch_detail"] = new JObject { ["batch_no"] = batch, ["batch_qty"] = 6, ["mrp"] = 90, ["item_id"] = syrup };
            bought["line_level_barcode"] = bought["barcode"] = barcode;
            // Saved and cancelled in one line: Purchase returns the document, and the cancel takes
            // its id.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=PurchaseInvoice&voucher_id=" + Purchase(syrup, 6, bought)["id"] + "&voucher_no=&remark=wrong");

            JArray analysis = JArray.Parse(company.CallOk("ABDataService", "GetItemAnalysis?item_id=" + syrup + "&vdate=" + today));
            // Item info for a sales invoice at the default location and warehouse; Single expects
            // exactly one row.
            JToken jobber = JArray.Parse(company.CallOk("ABDataService", "GetItemInfoJobber?item_id=" + syrup + "&location_id=" + location + "&party_id=&warehouse_id=" + warehouse +
                "&voucher_id=&voucher_date=" + today + "&vtype=SalesInvoice")).Single();
            // A last purchase rate of 50 and a balance of 10 are both the first purchase's: the
            // cancelled 6 at 45 counts in neither.
            Assert.Equal("50|10", (double)analysis.Single(r => (string)r["description"] == "Last Purchase Rate")["value"] + "|" + (double)jobber["bal_qty"]);
            // Looking up the cancelled batch number answers "Item Not found".
            Assert.Equal("Item Not found", (string)company.Call("ABDataService", "GetLookupInfo?lookup_value=" + batch + "&vtype=0&location_id=" + location + "&warehouse_id=" + warehouse +
                "&vdate=" + today + "&vid=&party_id=&is_return=false&parent_document_id=&payment_stage=None")["Message"]);
            // No barcode of the item is left, so the barcode balance answer is empty.
            Assert.True(string.IsNullOrEmpty(company.CallOk("ABDataService", "GetBarcodeBalance?item_ids=" + syrup + "&vid=&location_id=" + location + "&warehouse_id=" + warehouse)));
        }

        [Fact]
        public void Stock_moved_in_a_day_leaves_a_cancelled_issue_out_of_its_receipts_and_issues()
        {
            // A fixed day of its own: GetMovedOnlyStock is read for that one day, and the row is
            // picked by the new item's id.
            string steel = Item("Steel"), day = "2047-05-14";
            Purchase(steel, 84, vdate: day);
            Purchase(steel, 38, null, "MaterialIssue", vdate: day);
            // A second issue, of 8, saved and then cancelled the same day.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=MaterialIssue&voucher_id=" + Purchase(steel, 8, null, "MaterialIssue", vdate: day)["id"] + "&voucher_no=&remark=wrong");
            // Single fails if the item has no row for the day, or more than one.
            JToken moved = JArray.Parse(company.CallOk("ABDataService", "GetMovedOnlyStock?from_date=" + day + "&to_date=" + day)).Single(r => (string)r["item_id"] == steel);
            // Before, the cancelled issue and its reversal were both counted: 92 in, 46 out.
            Assert.Equal("84|38|46", (double)moved["receipt_qty"] + "|" + (double)moved["issue_qty"] + "|" + (double)moved["balance"]);
        }

        [Fact]
        public void Stock_moved_in_a_day_leaves_goods_sent_to_a_job_worker_out_of_its_receipts_and_balance()
        {
            string plate = Item("Plate"), day = "2047-05-15";
            Purchase(plate, 40, vdate: day);
            // 12 plates sent to a job worker by a jobber challan on the same day.
            Purchase(plate, 12, null, "JOBBER_CHALLAN", vdate: day);
            // Only the purchase's 40 count as received and the 12 sent as issued: the balance is
            // 40 − 12 = 28.
            JToken moved = JArray.Parse(company.CallOk("ABDataService", "GetMovedOnlyStock?from_date=" + day + "&to_date=" + day)).Single(r => (string)r["item_id"] == plate);
            // Before, the receipt at the job worker was counted too: 52 in, 40 left.
            Assert.Equal("40|12|28", (double)moved["receipt_qty"] + "|" + (double)moved["issue_qty"] + "|" + (double)moved["balance"]);
        }

        [Fact]
        public void The_valuation_detail_and_the_category_wise_valuation_price_the_stock_without_a_cancelled_purchase()
        {
            // Two consecutive days: the purchase that stays is on the first, the cancelled one on
            // the second, and both fall inside the report period.
            string hinge = Item("Hinge"), day = "2048-02-11", next = "2048-02-12";
            // 10 hinges at 20, on the line given.
            Purchase(hinge, 10, Line(hinge, 10, 20), vdate: day);
            // 10 at 50 (Purchase's default rate) saved and cancelled on the next day.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=PurchaseInvoice&voucher_id=" + Purchase(hinge, 10, vdate: next)["id"] + "&voucher_no=&remark=wrong");
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = day;
            filter["period_to"]["value"] = next;
            filter["item"]["value"] = hinge;
            // value reads one column of the first row that a report gives for the hinge over both
            // days.
            Func<AbMenuMaster, string, double> value = (report, column) => (double)JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)report, filter)).First()[column];
            // The ten left were bought at 20 (before, the cancelled purchase at 50 priced them: the detail 500, the category-wise at the average 35, 350).
            Assert.Equal(new[] { 200.0, 200.0 }, new[] { value(AbMenuMaster.STOCK_VALUATION_DETAIL, "item_value"), value(AbMenuMaster.Rpt_StockValuationNew_CategoryWise, "amount") });
        }

        [Fact]
        public void An_asset_transfer_names_its_warehouse_and_POS_order_and_alteration_lists_their_customer()
        {
            string asset_item = NewId(), transfer = NewId(), vendor = NewId(), shirt = Item("Shirt"), customer = PosCustomer();
            company.CallOk("ABDataService", "SaveUpdate_AssetItem?is_new_mode=true", new JObject
            {
                ["id"] = asset_item, ["name"] = "Printer asset " + asset_item.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new JObject { ["id"] = vendor, ["name"] = "Dealer " + vendor.Substring(0, 6) });
            // An asset transfer of 4800 to a vendor, out of the default warehouse.
            company.CallOk("ABDataService", "SaveUpdate_AssetTransfer?is_new_mode=true", new JObject
            {
                ["id"] = transfer, ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["asset_item"] = Id(asset_item), ["party"] = Id(vendor), ["amount"] = 4800,
            });
            // The display must name the transfer's warehouse, compared here with its name in
            // mst_warehouse.
            Assert.Equal(company.Scalar("select name from mst_warehouse where id = '" + warehouse + "'"), (string)JObject.Parse(company.CallOk("ABDataService", "Display_AssetTransfer?id=" + transfer))["warehouse"]["name"]);

            Purchase(shirt, 1);
            // One POS order and one alteration order for the same customer. The alteration's save
            // answer is not checked.
            company.CallOk("ABDataService", "SaveUpdate_POSOrder?is_new_mode=true", PosBill(customer, Line(shirt, 1, 300)));
            company.Call("ABDataService", "SaveUpdate_POSAlterationOrder?is_new_mode=true", new JObject
            {
                ["vdate"] = today, ["counter"] = Id(counter), ["pos_party"] = Id(customer), ["item_description"] = "Hem", ["qty"] = 1, ["charges"] = 50, ["trial_date"] = today,
            });
            // The name PosCustomer gives: its fixed first word plus six characters of the id.
            string name = "Meera " + customer.Substring(0, 6);
            // Listed by party, each list holds only this customer's one document and names its
            // customer.
            Assert.Equal(name, (string)JArray.Parse(company.CallOk("ABDataService", "ShortList_POSOrder?new_id=&party_id=" + customer)).Single()["party_name"]);
            Assert.Equal(name, (string)JArray.Parse(company.CallOk("ABDataService", "ShortList_POSAlterationOrder?new_id=&party_id=" + customer)).Single()["party_name"]);
        }

        [Fact]
        public void A_sales_bill_and_a_purchase_bill_move_their_stock_on_a_company_as_registered()
        {
            // The sales and purchase setups' stock posting as registration leaves it (0).
            string fan = Item("Fan"), customer = NewId();
            // 10 fans bought by a document of vtype Purchase rather than PurchaseInvoice.
            Purchase(fan, 10, vtype: "Purchase");
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject { ["id"] = customer, ["name"] = "Buyer " + customer.Substring(0, 6) });
            JObject sale = PosBill(null, Line(fan, 3, 900));
            sale["party"] = Id(customer);
            // The sales line posts to the Sales ledger; the sale itself is saved through
            // SaveUpdate_SalesInvoice.
            sale["item_detail"][0]["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
            company.CallOk("ABDataService", "SaveUpdate_SalesInvoice?is_new_mode=true", sale);
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "ShortList_ItemWithBalance?vdate=" + today + "&location_id=" + location + "&warehouse_id=" + warehouse));
            // 10 bought − 3 sold = 7 in the default warehouse.
            Assert.Equal(7.0, (double)listed.Single(i => (string)i["ID"] == fan)["balance"]);
        }

        [Fact]
        public void Goods_received_by_a_goods_receipt_or_purchase_challan_are_shown_and_billed_from_it_once_in_stock_and_owed_once()
        {
            // Each of the three receipt types runs the same steps on a new rod.
            foreach (string receipt_type in new[] { "GRN", "MaterialReceipt", "PurchaseChallan" })
            {
                string rod = Item("Rod");
                // 10 rods received from a new vendor at 50.
                JObject receipt = Purchase(rod, 10, vtype: receipt_type);
                Assert.Equal(10.0, (double)JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=" + receipt_type + "&id=" + receipt["id"]))["item_detail"][0]["qty"]);
                string vendor = (string)receipt["party"]["id"];
                // A purchase invoice billing all 10 from the receipt's first line, to the same
                // vendor.
                Purchase(rod, 10, From(receipt, receipt_type, 10), "PurchaseInvoice", vendor);
                // A bill of 1 more from the same line is refused: its message names 0 pending.
                Purchase(rod, 1, From(receipt, receipt_type, 1), "Purchase", vendor, "Pending: 0");
                // Stock 10, the vendor's open bills 500 and the vendor's ledger rows 500, that is
                // 10 × 50 counted once though both a receipt and a bill exist. The receipt type is
                // prefixed so that a failure names the loop's case.
                Assert.Equal(receipt_type + " 10|500|500", receipt_type + " " + company.Scalar("select concat(round((select sum(qty) from et_stock where item_id = '" + rod + "')), '|', "
                    + " round((select sum(amount) from et_bill_outstanding where party_id = '" + vendor + "')), '|', round((select sum(amount) from et_transaction_master where party_id = '" + vendor + "')))"));
            }
        }

        [Fact]
        public void A_goods_receipt_is_offered_to_its_bills_for_what_they_have_not_taken()
        {
            foreach (string receipt_type in new[] { "GRN", "PurchaseChallan", "MaterialReceiptNote" })
            {
                string rod = Item("Rod");
                JObject receipt = Purchase(rod, 10, vtype: receipt_type);
                string vendor = (string)receipt["party"]["id"];
                // A bill of 6 of the 10 received.
                Purchase(rod, 6, From(receipt, receipt_type, 6), "PurchaseInvoice", vendor);
                // The receipts of this type pending for a Purchase of the vendor at the default
                // location.
                JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetLinkage?current_vtype=Purchase&parent_document=" + receipt_type + "&location_id=" + location + "&party_id=" + vendor
                    + "&voucher_date=" + today + "&voucher_id=&warehouse_id=&to_location_id=&to_warehouse_id=&process_id="));
                // 10 − 6 = 4 still pending on the one receipt.
                Assert.Equal(4.0, (double)pending.Single()["balance_qty"]);
                // A bill of 5 is refused, its message naming the 4 pending.
                Purchase(rod, 5, From(receipt, receipt_type, 5), "Purchase", vendor, "Pending: 4");
            }
        }

        [Fact]
        public void A_GRN_made_from_a_purchase_bill_does_not_take_its_goods_in_again_under_either_of_its_names()
        {
            foreach (string receipt_type in new[] { "GRN", "GOODS_RECEIPT_NOTE" })
            {
                string sink = Item("Sink");
                JObject bill = Purchase(sink, 4);
                // The goods receipt, under either vtype name, is made from the bill's line for the
                // same vendor.
                Purchase(sink, 4, From(bill, "PurchaseInvoice", 4), receipt_type, (string)bill["party"]["id"]);
                // Stock stays at the bill's 4.
                Assert.Equal(receipt_type + " 4", receipt_type + " " + Balance(sink));
            }
        }

        [Fact]
        public void A_goods_return_note_sends_the_goods_back_and_a_purchase_return_made_from_it_not_again()
        {
            string tap = Item("Tap"), day = "2044-03-09";
            // The first purchase's new vendor is reused for the note and the return.
            string vendor = (string)Purchase(tap, 10, vdate: day)["party"]["id"];
            JObject note = Purchase(tap, 2, null, "GOOD_RETURN_NOTES", vendor, vdate: day);
            // stock nets receipts (ri_tag 0) against issues; after_note is read right after the
            // note is saved.
            string stock = "select round(sum(if(ri_tag = 0, qty, -qty))) from et_stock where item_id = '" + tap + "'", after_note = company.Scalar(stock);
            // A purchase return of the note's 2, made from the note.
            Purchase(tap, 2, From(note, "GOOD_RETURN_NOTES", 2), "PurchaseReturn", vendor, vdate: day);
            // Before, the note took the goods in (12) and the return issued them (10).
            Assert.Equal("8 8", after_note + " " + company.Scalar(stock));
        }

        [Fact]
        public void A_goods_return_note_jobber_challans_and_a_stock_adjustment_move_goods_but_post_no_ledger_and_open_no_bill()
        {
            string nut = Item("Nut"), day = "2099-06-11";
            string vendor = (string)Purchase(nut, 20, vdate: day)["party"]["id"];
            JObject note = Purchase(nut, 2, null, "GOOD_RETURN_NOTES", vendor, vdate: day);
            Purchase(nut, 2, From(note, "GOOD_RETURN_NOTES", 2), "PurchaseReturn", vendor, vdate: day);
            // Four documents that only move goods, all on the same day: the note of 2, a jobber
            // challan and a jobber challan return of 3 each, and a stock adjustment of 1 with an
            // empty vendor.
            var moved = new[] { note, Purchase(nut, 3, null, "JOBBER_CHALLAN", vendor, vdate: day), Purchase(nut, 3, null, "JOBBER_CHALLAN_RETURN", vendor, vdate: day),
                Purchase(nut, 1, null, "STOCK_ADJUSTMENT", "", vdate: day) };
            // Their ids quoted and comma-joined for the SQL in-lists below.
            string vids = "'" + string.Join("', '", moved.Select(d => (string)d["id"])) + "'";
            // Before, each posted as a bill (the vendor owed 1000 after the return of the note's goods) and the adjustment of no party was refused.
            Assert.Equal("900 0 0", company.Scalar("select round(sum(if(debit_credit = 1, amount, -amount))) from et_transaction_master where party_id = '" + vendor + "'") + " " +
                company.Scalar("select count(*) from et_transaction_master where vid in (" + vids + ")") + " " + company.Scalar("select count(*) from et_bill_outstanding where vid in (" + vids + ")"));
        }

        [Fact]
        public void A_stock_adjustment_displayed_and_saved_back_keeps_its_shortage_an_issue()
        {
            string plank = Item("Plank"), day = "2052-07-14";
            Purchase(plank, 77, vdate: day);
            JObject shortage = Line(plank, 4, 50);
            // ri_tag 1 marks the line as an issue: 4 planks short.
            shortage["ri_tag"] = 1;
            string id = (string)Purchase(plank, 4, shortage, "STOCK_ADJUSTMENT", "", vdate: day)["id"];
            // The adjustment as the display gives it, then saved back unchanged in edit mode.
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=STOCK_ADJUSTMENT&id=" + id));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=STOCK_ADJUSTMENT&is_new_mode=false", shown);
            // Before, the line was kept and shown as a receipt, so the save took the 4 planks in: '0|81'.
            Assert.Equal("1|73", (int)shown["item_detail"][0]["ri_tag"] + "|" + company.Scalar("select round(sum(if(ri_tag = 0, qty, -qty))) from et_stock where item_id = '" + plank + "'"));
        }

        [Fact]
        public void A_stock_adjustment_s_shortage_of_a_batch_is_issued_from_the_batch()
        {
            string glue = Item("Glue"), day = "2052-07-15";
            // 20 bought into batch GL-9, then 6 of the same batch found short.
            JObject bought = Line(glue, 20, 50), shortage = Line(glue, 6, 50);
            bought["batch_detail"] = new JObject { ["batch_no"] = "GL-9", ["batch_qty"] = 20, ["item_id"] = glue };
            Purchase(glue, 20, bought, vdate: day);
            shortage["ri_tag"] = 1;
            shortage["batch_detail"] = new JObject { ["batch_no"] = "GL-9", ["batch_qty"] = 6, ["item_id"] = glue };
            // The shortage saved as a stock adjustment without a party.
            Purchase(glue, 6, shortage, "STOCK_ADJUSTMENT", "", vdate: day);
            // Before, the stock went to 14 but the batch took the shortage in as a receipt: '26|14'.
            Assert.Equal("14|14", company.Scalar("select round(sum(if(ri_tag = 0, qty, -qty))) from et_batch where item_id = '" + glue + "'") + "|" +
                company.Scalar("select round(sum(if(ri_tag = 0, qty, -qty))) from et_stock where item_id = '" + glue + "'"));
        }

        [Fact]
        public void A_stock_adjustment_displayed_and_saved_back_keeps_its_barcodes_issued()
        {
            string tee = Item("Tee"), code = "TEE-" + NewId().Substring(0, 6), day = "2052-07-16";
            JObject bought = Line(tee, 6, 350), shortage = Line(tee, 2, 350);
            // 6 tees bought under one barcode detail, then 2 of that code found short.
            bought["barcode_details"] = new JArray(new JObject { ["barcode"] = code, ["qty"] = 6 });
            Purchase(tee, 6, bought, vdate: day);
            shortage["ri_tag"] = 1;
            shortage["barcode_details"] = new JArray(new JObject { ["barcode"] = code, ["qty"] = 2 });
            string id = (string)Purchase(tee, 2, shortage, "STOCK_ADJUSTMENT", "", vdate: day)["id"];
            // The adjustment displayed, then saved back as shown, in edit mode.
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=STOCK_ADJUSTMENT&id=" + id));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=STOCK_ADJUSTMENT&is_new_mode=false", shown);
            // Before, the line was shown without its barcode, so the save took it back into stock: '0|6'.
            Assert.Equal("2|4", shown["item_detail"][0]["barcode_details"].Sum(b => (double)b["qty"]) + "|" +
                company.Scalar("select round(sum(if(ri_tag = 0, qty, -qty))) from et_barcode where barcode = '" + code + "'"));
        }

        [Fact]
        public void A_serial_a_stock_adjustment_found_short_is_taken_back_in_when_found()
        {
            string meter = Item("Meter"), day = "2052-07-17";
            // serial makes one serial detail of qty 1, with prefix EM and number n.
            Func<int, JObject> serial = n => new JObject { ["imei1"] = "EM" + n, ["qty"] = 1, ["prefix"] = "EM", ["num"] = n };
            JObject bought = Line(meter, 5, 1800), shortage = Line(meter, 1, 1800), found = Line(meter, 1, 1800);
            // Serials EM500 to EM504 bought.
            bought["multi_details"] = new JArray(Enumerable.Range(500, 5).Select(serial));
            // EM502 goes out short, and the same EM502 comes back in when found.
            shortage["multi_details"] = new JArray(serial(502));
            found["multi_details"] = new JArray(serial(502));
            shortage["ri_tag"] = 1;
            Purchase(meter, 5, bought, vdate: day);
            Purchase(meter, 1, shortage, "STOCK_ADJUSTMENT", "", vdate: day);
            // The inventory setup as displayed, and a deep copy of it that the finally block saves
            // back whatever the test does.
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                // With duplicate inward serials checked, taking EM502 in again must not be
                // refused, since it left by the shortage.
                inventory["check_duplicate_serial_inward"] = true;
                setup(inventory);
                // Before, the purchase's run EM500-EM504 counted whole against it: "Serial range EM502 - EM502 of Meter ... is already in stock".
                Purchase(meter, 1, found, "STOCK_ADJUSTMENT", "", vdate: day);
            }
            finally
            {
                setup(before);
            }
            // 5 − 1 + 1 = 5.
            Assert.Equal("5", company.Scalar("select round(sum(if(ri_tag = 0, qty, -qty))) from et_stock where item_id = '" + meter + "'"));
        }

        [Fact]
        public void A_serial_a_cancelled_return_took_out_can_be_returned_again()
        {
            string phone = Item("Phone"), day = "2052-07-18";
            // serial makes one serial detail of qty 1, with prefix LV and number n.
            Func<int, JObject> serial = n => new JObject { ["imei1"] = "LV" + n, ["qty"] = 1, ["prefix"] = "LV", ["num"] = n };
            JObject bought = Line(phone, 3, 900), sent = Line(phone, 1, 900), again = Line(phone, 1, 900);
            bought["multi_details"] = new JArray(Enumerable.Range(200, 3).Select(serial));
            sent["multi_details"] = new JArray(serial(201));
            again["multi_details"] = new JArray(serial(201));
            Purchase(phone, 3, bought, vdate: day);
            // A return of LV201, saved and then cancelled.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=PurchaseReturn&voucher_id=" + Purchase(phone, 1, sent, "PurchaseReturn", vdate: day)["id"] + "&voucher_no=&remark=wrong");
            // Before, the cancelled return's serial range still counted: "Serial range LV201 - LV201 of Phone ... is not in stock".
            Purchase(phone, 1, again, "PurchaseReturn", vdate: day);
            // 3 bought − 1 returned by the second return = 2: the cancelled return counts for
            // nothing.
            Assert.Equal("2", company.Scalar("select round(sum(if(ri_tag = 0, qty, -qty))) from et_stock where item_id = '" + phone + "'"));
        }

        [Fact]
        public void A_cancelled_purchase_and_stock_adjustment_deleted_leave_the_item_s_balance_where_the_cancel_left_it()
        {
            string latch = Item("Latch"), day = "2052-07-19";
            Purchase(latch, 21, vdate: day);
            JObject shortage = Line(latch, 3, 50);
            shortage["ri_tag"] = 1;
            // Two documents, each cancelled and then deleted: a purchase of 7 and a shortage of 3.
            // Before the cancels the balance is 21 + 7 − 3 = 25; the cancels bring it back to 21.
            foreach (var cancelled in new[] { Tuple.Create("PurchaseInvoice", Purchase(latch, 7, vdate: day)), Tuple.Create("STOCK_ADJUSTMENT", Purchase(latch, 3, shortage, "STOCK_ADJUSTMENT", "", vdate: day)) })
            {
                // Cancel first, then delete with a remark.
                company.CallOk("ABDataService", "CancelDocument?voucher_type=" + cancelled.Item1 + "&voucher_id=" + cancelled.Item2["id"] + "&voucher_no=&remark=wrong");
                company.CallOk("ABDataService", "Delete_Document?master_type=" + cancelled.Item1 + "&id=" + cancelled.Item2["id"] + "&remark=entered%20twice");
            }
            // Before, each delete took the cancelled document's stock off the balance again: 17 (21 - 7 + 3).
            Assert.Equal(21, (double)JArray.Parse(company.CallOk("ABDataService", "GetItemBalanceForList?branch_id=&warehouse_id=")).Single(r => (string)r["item_id"] == latch)["balance"]);
        }

        [Fact]
        public void A_purchase_bill_made_from_a_GRN_carries_its_serial_and_barcode_without_taking_them_in_again()
        {
            // Six characters of the phone's id give the serial, the barcode and the item's name.
            string phone = NewId(), serial = "RN" + phone.Substring(0, 6), code = "PH-" + phone.Substring(0, 6), day = "2052-07-20";
            // A serial-tracked phone item.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = phone, ["name"] = "Phone " + serial, ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"), ["serial_tracking"] = true });
            JObject received = Line(phone, 1, 50);
            received["multi_details"] = new JArray(new JObject { ["imei1"] = serial, ["qty"] = 1 });
            received["barcode_details"] = new JArray(new JObject { ["barcode"] = code, ["qty"] = 1 });
            // A GRN of one phone with its serial and barcode, then a bill line of 1 made from it.
            JObject grn = Purchase(phone, 1, received, "GRN", vdate: day), billed = From(grn, "GRN", 1);
            // The bill line carries the GRN's serial and barcode, as copies.
            billed["multi_details"] = received["multi_details"].DeepClone();
            billed["barcode_details"] = received["barcode_details"].DeepClone();
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                // Both serial checks on: the serial balance and duplicate inward serials.
                inventory["check_serial_balance"] = true; inventory["check_duplicate_serial_inward"] = true;
                setup(inventory);
                // Before, the bill checked the GRN's serial as its own receipt: "Serial No. RN... is already in stock" (without it, the barcode was taken in again: '2|1').
                Purchase(phone, 1, billed, vendor: (string)grn["party"]["id"], vdate: day);
            }
            finally
            {
                setup(before);
            }
            // The barcode stands at 1 and stock at 1: the bill added neither.
            Assert.Equal("1|1", BarcodeBalance(phone, code) + "|" + company.Scalar("select round(sum(if(ri_tag = 0, qty, -qty))) from et_stock where item_id = '" + phone + "'"));
        }

        [Fact]
        public void Goods_sent_by_challan_and_billed_from_it_are_found_sold_to_the_party_when_returned()
        {
            // The barcode is "SH-" plus six characters of the shirt's id.
            string shirt = Item("Shirt"), customer = Customer(), code = "SH-" + shirt.Substring(0, 6);
            JObject bought = Line(shirt, 4, 50), sent = Line(shirt, 1, 90), billed = Line(shirt, 1, 90);
            bought["barcode_details"] = new JArray(new JObject { ["barcode"] = code, ["qty"] = 4 });
            Purchase(shirt, 4, bought);
            sent["barcode_details"] = new JArray(new JObject { ["barcode"] = code, ["qty"] = 1 });
            // A delivery challan of one shirt under the barcode.
            JObject challan = Sale(customer, sent);
            company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", challan);
            billed["barcode_details"] = sent["barcode_details"].DeepClone();
            // The bill line names the challan's line (sent) as its parent and carries its barcode.
            billed["parent"] = new JObject { ["vid"] = challan["id"], ["vtype"] = (int)AbMenuMaster.DeliveryChallan, ["detail_id"] = sent["id"] };
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Sale(customer, billed));
            // Before, the bill kept no barcode of the challan's line: "This barcode not sold to This Party".
            JObject found = JObject.Parse(company.CallOk("ABDataService", "GetReturnBarcodeInfo", new JObject { ["barcode"] = code, ["item_id"] = shirt, ["party_id"] = customer, ["vtype"] = (int)AbMenuMaster.SalesReturn }));
            // The return lookup finds 1 sold to the party, and the barcode holds 4 − 1 = 3.
            Assert.Equal("1|3", (double)found["qty"] + "|" + BarcodeBalance(shirt, code));
        }


        [Fact]
        public void A_service_bought_by_barcode_is_sold_by_it_within_its_barcode_balance()
        {
            string voucher = NewId(), code = "GV-" + voucher.Substring(0, 6);
            // An item of the Service type, bought and sold by its barcode.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = voucher, ["name"] = "Gift voucher " + voucher.Substring(0, 6), ["stock_unit_id"] = unit, ["type"] = (int)AbItemType.Service,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            JObject bought = Line(voucher, 4, 50), sold = Line(voucher, 2, 90);
            bought["barcode_details"] = new JArray(new JObject { ["barcode"] = code, ["qty"] = 4 });
            Purchase(voucher, 4, bought);
            sold["barcode_details"] = new JArray(new JObject { ["barcode"] = code, ["qty"] = 2 });
            // Before, a service moves no stock, so its barcode counted in no balance: "Insufficient Barcode Balance ... Balance: 0".
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Sale(Customer(), sold));
            // 4 bought − 2 sold = 2 on the barcode.
            Assert.Equal(2, BarcodeBalance(voucher, code));
        }

        [Fact]
        public void A_sale_by_a_line_s_own_barcode_is_refused_beyond_its_barcode_balance()
        {
            string kurta = Item("Kurta"), code = "KR-" + NewId().Substring(0, 6);
            JObject bought = Line(kurta, 3, 700), sold = Line(kurta, 4, 900);
            // 2 kurtas bought without the barcode, then 3 under it: stock 5, barcode 3.
            Purchase(kurta, 2);
            bought["line_level_barcode"] = sold["line_level_barcode"] = code;
            Purchase(kurta, 3, bought);
            // Before, only barcode_details were checked: the sale saved and the barcode went to -1 (stock 5 allowed it).
            JObject answer = company.Call("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Sale(Customer(), sold));
            // 4 on a line-level code holding 3 is refused on the barcode balance, though stock
            // holds 5.
            Assert.StartsWith("Insufficient Barcode Balance", (string)answer["Message"]);
            // The barcode stays at 3.
            Assert.Equal(3, BarcodeBalance(kurta, code));
        }

        [Fact]
        public void A_bill_made_from_an_order_of_an_item_scanned_by_its_own_barcode_is_not_held_to_a_barcode_balance()
        {
            string soap = NewId(), code = "SP-" + soap.Substring(0, 6);
            // The item itself carries the barcode.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = soap, ["name"] = "Soap " + code, ["barcode"] = code, ["stock_unit_id"] = unit, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            Purchase(soap, 3);
            JObject ordered = Line(soap, 2, 40);
            // The order line carries the item's barcode.
            ordered["barcode"] = code;
            JObject order = Sale(Customer(), ordered);
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            // The bill carries the order line's barcode as its line_level_barcode: it was refused "Insufficient Barcode Balance ... Balance: 0".
            Assert.Equal("[]", company.CallOk("ABDataService", "GenerateBulkDocument?PendingType=bulk_invoice_from_sales_order&for_date=" + today + "&posting_warehouse_id=" + warehouse, new JArray((string)order["id"])));
            // 3 bought − 2 billed from the order = 1.
            Assert.Equal(1, Balance(soap));
        }
        [Fact]
        public void A_jobber_challan_s_return_takes_the_goods_back_off_the_job_worker_s_stock()
        {
            string hinge = Item("Hinge"), day = "2052-07-21";
            // The new vendor of the purchase acts as the job worker.
            string jobber = (string)Purchase(hinge, 10, vdate: day)["party"]["id"];
            Purchase(hinge, 5, null, "JOBBER_CHALLAN", jobber, vdate: day);
            Purchase(hinge, 3, null, "JOBBER_CHALLAN_RETURN", jobber, vdate: day);
            // Item info for the job worker with no warehouse given. The job worker holds 5 − 3 =
            // 2, the warehouses 10 − 5 + 3 = 8.
            JToken held = JArray.Parse(company.CallOk("ABDataService", "GetItemInfoJobber?item_id=" + hinge + "&location_id=" + location + "&party_id=" + jobber +
                "&warehouse_id=&voucher_id=&voucher_date=" + day + "&vtype=JOBBER_CHALLAN_RETURN")).Single();
            // Before, the return only took the goods into the warehouse: the job worker still held 5.
            Assert.Equal("2|8", (double)held["jobber_qty"] + "|" + (double)held["bal_qty"]);
        }

        [Fact]
        public void A_jobber_challan_s_return_displayed_and_saved_back_keeps_what_the_job_worker_consumed()
        {
            string brass = Item("Brass"), copper = Item("Copper"), day = "2052-07-28";
            string jobber = (string)Purchase(brass, 10, vdate: day)["party"]["id"];
            // Copper bought from the same party.
            Purchase(copper, 10, null, "PurchaseInvoice", jobber, vdate: day);
            // 6 brass and 5 copper sent to the job worker.
            Purchase(brass, 6, null, "JOBBER_CHALLAN", jobber, vdate: day);
            Purchase(copper, 5, null, "JOBBER_CHALLAN", jobber, vdate: day);
            JObject back = Line(brass, 4, 50);
            // The return of 4 brass records 2 copper consumed at 50, with five empty attribute
            // entries.
            back["jobber_consumption_details"] = new JArray(new JObject
            {
                ["item"] = Id(copper), ["qty"] = 2, ["rate"] = 50, ["amount"] = 100, ["unit"] = Id(unit), ["attribute_list"] = new JArray(new JObject(), new JObject(), new JObject(), new JObject(), new JObject()),
            });
            string id = (string)Purchase(brass, 4, back, "JOBBER_CHALLAN_RETURN", jobber, vdate: day)["id"];
            // Displayed, then saved back as shown.
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=JOBBER_CHALLAN_RETURN&id=" + id));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=JOBBER_CHALLAN_RETURN&is_new_mode=false", shown);
            // held reads what the job worker holds of an item. Copper is 5 − 2 consumed = 3, and
            // the brass stays at the 6 sent.
            Func<string, double> held = item => (double)JArray.Parse(company.CallOk("ABDataService", "GetItemInfoJobber?item_id=" + item + "&location_id=" + location + "&party_id=" + jobber +
                "&warehouse_id=&voucher_id=&voucher_date=" + day + "&vtype=JOBBER_CHALLAN_RETURN")).Single()["jobber_qty"];
            // Before, the display listed no consumption, so the save took the brass off the job worker in place of the copper: 2 brass and 5 copper.
            Assert.Equal("6|3", held(brass) + "|" + held(copper));
        }

        [Fact]
        public void A_job_worker_holds_what_came_back_into_another_warehouse_less_whichever_warehouse_is_asked()
        {
            string rod = Item("Rod"), day = "2052-08-04", annex = NewId();
            // A second warehouse, the annex.
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = annex, ["name"] = "Annex " + annex.Substring(0, 6) });
            string jobber = (string)Purchase(rod, 10, vdate: day)["party"]["id"];
            Purchase(rod, 6, null, "JOBBER_CHALLAN", jobber, vdate: day);
            JObject back = Line(rod, 4, 50);
            // The 4 come back into the annex, not the default warehouse.
            back["warehouse"] = Id(annex);
            Purchase(rod, 4, back, "JOBBER_CHALLAN_RETURN", jobber, vdate: day);
            // held gives "held by the job worker|bal_qty" for the warehouse asked.
            Func<string, string> held = store =>
            {
                JToken row = JArray.Parse(company.CallOk("ABDataService", "GetItemInfoJobber?item_id=" + rod + "&location_id=" + location + "&party_id=" + jobber +
                    "&warehouse_id=" + store + "&voucher_id=&voucher_date=" + day + "&vtype=JOBBER_CHALLAN_RETURN")).Single();
                // The job worker holds 6 − 4 = 2 whichever warehouse is asked; bal_qty comes out 4
                // in both: the default's 10 − 6 and the annex's 4 received.
                return (double)row["jobber_qty"] + "|" + (double)row["bal_qty"];
            };
            // Before, each warehouse gave only its own rows of the job worker: 6 sent from the default one, -4 back into the annex.
            Assert.Equal("2|4 2|4", held(warehouse) + " " + held(annex));
        }

        [Fact]
        public void A_goods_return_note_pulls_from_the_vendor_s_purchase_bills_and_is_no_debit_note_in_GSTR2()
        {
            string bolt = Item("Bolt"), day = "2099-06-12";
            // 10 bolts bought by a Purchase document; its vendor is reused for the note.
            JObject bill = Purchase(bolt, 10, null, "Purchase", vdate: day);
            // A goods return note of 2, made from the bill's line.
            string vendor = (string)bill["party"]["id"], note = (string)Purchase(bolt, 2, From(bill, "Purchase", 2), "GOOD_RETURN_NOTES", vendor, vdate: day)["id"];
            // Before, the note was of no side: asked for its invoices it read the sales bills and found none.
            JArray pending = JArray.Parse(company.CallOk("ABDataService", "GetLinkage?current_vtype=GOOD_RETURN_NOTES&parent_document=Invoice&location_id=" + location + "&party_id=" + vendor
                + "&voucher_date=" + day + "&voucher_id=&warehouse_id=&to_location_id=&to_warehouse_id=&process_id=") ?? "[]");
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = filter["period_to"]["value"] = day;
            // The GSTR-2 credit and debit note rows for the day, with a null answer read as none.
            JArray notes = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.GSTR2_ExcelDownload_CreditDebitNotes, filter) ?? "[]");
            // 10 − 2 = 8 left on the bill, and the note absent from the GSTR-2 notes.
            Assert.Equal("8 False", string.Join(",", pending.Select(r => (double)r["balance_qty"])) + " " + notes.Any(r => (string)r["voucher_id"] == note));
        }

        [Fact]
        public void A_purchase_challan_made_from_a_purchase_bill_neither_takes_its_goods_in_again_nor_is_offered_to_a_bill()
        {
            string hasp = Item("Hasp"), day = "2047-08-19";
            JObject bill = Purchase(hasp, 5, vdate: day);
            string vendor = (string)bill["party"]["id"];
            // A purchase challan of 3 made from the bill. Stock must stay 5, and the challan must
            // not be offered as a purchase bill's parent.
            Purchase(hasp, 3, From(bill, "PurchaseInvoice", 3), "PurchaseChallan", vendor, vdate: day);
            // Before, 8 in stock and the challan's 3 offered to a purchase bill by the line pull.
            Assert.Equal("5|LinkageDataNotExist", company.Scalar("select round(sum(qty)) from et_stock where item_id = '" + hasp + "'") + "|" + company.Call("ABDataService",
                "GetLinkage?current_vtype=PurchaseInvoice&parent_document=PurchaseChallan&location_id=" + location + "&party_id=" + vendor + "&voucher_date=" + day +
                "&voucher_id=&warehouse_id=&to_location_id=&to_warehouse_id=&process_id=")["Message"]);
        }

        [Fact]
        public void Goods_sent_by_challan_and_billed_from_it_leave_the_stock_once_and_are_owed_once()
        {
            string fan = Item("Fan"), customer = Customer();
            Purchase(fan, 10);
            JObject challan = Sale(customer, Line(fan, 4, 90));
            // A delivery challan of 4 fans to the customer.
            company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", challan);
            // Two bills, one of each sales type, each of 2 from the challan's line.
            foreach (string vtype in new[] { "SalesInvoice", "Sales" })
            {
                JObject line = Line(fan, 2, 90);
                line["parent"] = new JObject { ["vid"] = challan["id"], ["vtype"] = (int)AbMenuMaster.DeliveryChallan, ["detail_id"] = challan["item_detail"][0]["id"] };
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", Sale(customer, line));
            }
            // 10 − 4 = 6: the bills take nothing more out.
            Assert.Equal(6.0, Balance(fan));
            // The customer owes 2 × 2 × 90 = 360: each bill once, and nothing for the challan.
            Assert.Equal("360", company.Scalar("select round(sum(amount)) from et_bill_outstanding where party_id = '" + customer + "'"));
        }

        [Fact]
        public void A_challan_made_from_sales_bills_does_not_take_their_goods_again()
        {
            string fan = Item("Fan"), customer = Customer();
            Purchase(fan, 10);
            // Two sales documents: 2 fans through SaveUpdate_SalesInvoice and 1 through
            // SaveUpdate_Invoice as a SalesInvoice.
            JObject sales = Sale(customer, Line(fan, 2, 90)), invoice = Sale(customer, Line(fan, 1, 90));
            company.CallOk("ABDataService", "SaveUpdate_SalesInvoice?is_new_mode=true", sales);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", invoice);
            JObject challan = Sale(customer, Line(fan, 2, 90));
            // The challan's first line comes from the first document's line, linked with vtype
            // Sales.
            challan["item_detail"][0]["parent"] = new JObject { ["vid"] = sales["id"], ["vtype"] = (int)AbMenuMaster.Sales, ["detail_id"] = sales["item_detail"][0]["id"] };
            JObject line = Line(fan, 1, 90);
            // Its second line comes from the invoice's line.
            line["parent"] = new JObject { ["vid"] = invoice["id"], ["vtype"] = (int)AbMenuMaster.SalesInvoice, ["detail_id"] = invoice["item_detail"][0]["id"] };
            ((JArray)challan["item_detail"]).Add(line);
            company.CallOk("ABDataService", "SaveUpdate_Challan?vtype=DeliveryChallan&is_new_mode=true", challan);
            // 10 − 2 − 1 = 7: the challan takes nothing more.
            Assert.Equal(7.0, Balance(fan));
        }

        [Fact]
        public void Goods_issued_to_another_branch_are_received_there_by_the_receipt_pulled_from_the_issue_and_each_posts_the_other_branch()
        {
            // office becomes the party of the default location in BranchIssue.
            string kettle = Item("Kettle"), toaster = Item("Toaster"), office = Customer();
            Purchase(kettle, 5);
            Purchase(toaster, 3);
            // An issue of 2 kettles at 800 and 1 toaster at 1200, 2800 in all, to the new depot,
            // and the receipt pulled from it.
            JObject issue = BranchIssue(office, Line(kettle, 2, 800), Line(toaster, 1, 1200)), receipt = BranchReceipt(issue);
            company.CallOk("ABDataService", "SaveUpdate_InterBranch?vtype=InterBranchReceipt&is_new_mode=true", receipt);

            // The default warehouse: 5 − 2 = 3 kettles and 3 − 1 = 2 toasters.
            Assert.Equal("3|2", Balance(kettle) + "|" + Balance(toaster));
            // The depot's store holds what arrived.
            JArray at_depot = JArray.Parse(company.CallOk("ABDataService", "ShortList_ItemWithBalance?vdate=" + today + "&location_id=" + issue["to_location"]["id"] + "&warehouse_id=" + issue["to_warehouse"]["id"]));
            Assert.Equal("2|1", string.Join("|", new[] { kettle, toaster }.Select(i => (double)at_depot.Single(r => (string)r["ID"] == i)["balance"])));
            // The issue posts the 2800 as a sale, debit Cash Customer and credit Sales; the
            // receipt posts it the other way round, against Purchase.
            Assert.Equal("Cash Customer:0:2800|Sales:1:2800", Postings((string)issue["id"]));
            Assert.Equal("Cash Customer:1:2800|Purchase:0:2800", Postings((string)receipt["id"]));
            // The depot owes the issue, the office is owed the receipt.
            Assert.Equal(office + "|" + issue["party"]["id"], company.Scalar("select group_concat(party_id order by vtype separator '|') from et_transaction_master where vid in ('" + issue["id"] + "', '" + receipt["id"] + "') and party_id is not null"));
            // ShowFinancialPosting, given each document as a JSON string, previews two posting
            // lines for each.
            Assert.Equal("2|2", string.Join("|", new[] { "InterBranchIssue", "InterBranchReceipt" }.Zip(new[] { issue, receipt },
                (vtype, doc) => JArray.Parse(company.CallOk("ABDataService", "ShowFinancialPosting?VType=" + vtype, new JValue(doc.ToString()))).Count)));
        }

        [Fact]
        public void Goods_issued_to_another_branch_and_received_there_are_approved_and_counted_in_the_items_analysis()
        {
            string kettle = Item("Kettle");
            Purchase(kettle, 5);
            // One issue of 2 kettles, received at the depot.
            JObject issue = BranchIssue(Customer(), Line(kettle, 2, 800)), receipt = BranchReceipt(issue);
            company.CallOk("ABDataService", "SaveUpdate_InterBranch?vtype=InterBranchReceipt&is_new_mode=true", receipt);
            // The issue and the receipt both stand at approval status 1.
            Assert.Equal("1|1", company.Scalar("select group_concat(approval_status separator '|') from tr_interbranch where id in ('" + issue["id"] + "', '" + receipt["id"] + "')"));
            JArray analysis = JArray.Parse(company.CallOk("ABDataService", "GetItemAnalysis?item_id=" + kettle + "&vdate=" + today));
            // Total in 5 bought + 2 received = 7, out 2, balance 5 over both branches.
            Assert.Equal(new[] { 7.0, 2, 5 }, new[] { "Total In", "Total Out", "Item Balance" }.Select(d => (double)analysis.Single(r => (string)r["description"] == d)["value"]));
        }

        [Fact]
        public void A_sales_return_comes_back_into_stock_at_its_cost_not_at_its_selling_price()
        {
            string bag = Item("Laptop bag"), customer = Customer();
            Purchase(bag, 3);
            // A sale of one bag at 90, then a return of one at 90, for the same customer.
            foreach (string vtype in new[] { "SalesInvoice", "SalesReturn" })
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", Sale(customer, Line(bag, 1, 90)));
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = filter["period_to"]["value"] = today;
            filter["item"]["value"] = bag;
            // row reads the bag's single report row for today.
            Func<AbMenuMaster, JToken> row = report => JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)report, filter)).Single();
            // Bought at 50: the valuation's three left and the summary's four received (the return one of them) are at 50.
            Assert.Equal(new[] { 150.0, 200.0 }, new[] { (double)row(AbMenuMaster.RPT_STOCK_VALUATION)["amount"], (double)row(AbMenuMaster.RPT_Stock_Summary_AE)["received_value"] });
        }

        [Fact]
        public void A_sale_is_costed_with_the_opening_stock_in()
        {
            string cloth = Item("Cloth");
            // The opening names the item by its full name, "Cloth " plus six characters of its id.
            CompanyFixture.Ok(company.Call("ABImportService", "Import_Transaction?vtype=OPENING_STOCK&format=&from_date=&to_date=",
                new JValue(new JArray(new JObject { ["Item"] = "Cloth " + cloth.Substring(0, 6), ["Qty"] = "10", ["Rate"] = "20" }).ToString())));
            Purchase(cloth, 10);
            // 4 cloths sold, after the 10 bought at 50.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Sale(Customer(), Line(cloth, 4, 90)));
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = filter["period_to"]["value"] = today;
            filter["item"]["value"] = cloth;
            // By the weighted average of the opening's 10 at 20 and the purchase's 10 at 50, 35 (not the purchase's 50): the four sold 140, the sixteen left 560.
            Assert.Equal(new[] { 140.0, 560.0 }, new[] { (double)JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_Stock_Summary_AE, filter)).Single()["issued_value"],
                (double)JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_STOCK_VALUATION, filter)).Single()["amount"] });
        }

        [Fact]
        public void Opening_stock_posts_its_value_against_profit_and_loss_and_entered_again_replaces_it()
        {
            string bolt = Item("Bolt"), tin = Item("Tin");
            // posted imports the rows under a layout, then reads back the approved postings of the
            // given vtype at the default location whose detail_id is the store given, as
            // "ledger:side:amount" sorted by ledger.
            Func<JArray, string, AbMenuMaster, string, string> posted = (rows, layout, vtype, store) =>
            {
                CompanyFixture.Ok(company.Call("ABImportService", "Import_Transaction?vtype=" + layout + "&format=&from_date=&to_date=", new JValue(rows.ToString())));
                // The approved postings of the opening (what the trial balance and balance sheet read) at the default location and the warehouse.
                return company.Scalar("select group_concat(concat(l.name, ':', t.debit_credit, ':', trim(trailing '.' from trim(trailing '0' from t.amount))) order by l.name separator '|') " +
                    " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.company_id = @c and t.vtype = " + (int)vtype +
                    " and t.approval_status = " + (int)AbApprovalStatus.Approved + " and t.branch_id = '" + location + "' and t.detail_id = '" + store + "'");
            };
            Func<JArray, string> open = rows => posted(rows, "OPENING_STOCK", AbMenuMaster.OpeningStock, warehouse);
            // 100 × 5 + 20 × 6 + an amount of 650 given for the tin = 1270, debited to Opening
            // Stock and credited to Profit and Loss.
            Assert.Equal("Opening Stock:0:1270|Profit and Loss Account:1:1270", open(new JArray(new JObject { ["Item"] = "Bolt " + bolt.Substring(0, 6), ["Qty"] = "100", ["Rate"] = "5" },
                new JObject { ["Item"] = "Bolt " + bolt.Substring(0, 6), ["Qty"] = "20", ["Rate"] = "6" }, new JObject { ["Item"] = "Tin " + tin.Substring(0, 6), ["Qty"] = "3", ["Amount"] = "650" })));
            // A second import, of 1 tin at 300, leaves only 300 posted for the warehouse.
            Assert.Equal("Opening Stock:0:300|Profit and Loss Account:1:300", open(new JArray(new JObject { ["Item"] = "Tin " + tin.Substring(0, 6), ["Qty"] = "1", ["Rate"] = "300" })));
            // A barcode opening (in a store of its own) posts its value too, and entered again replaces it there (before, nothing).
            string store = NewId(), name = "Store " + store.Substring(0, 6);
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = store, ["name"] = name });
            // labelled imports one barcode opening line of the tin at 40 into the new store and
            // reads its postings there.
            Func<string, string> labelled = qty => posted(new JArray(new JObject { ["Item"] = "Tin " + tin.Substring(0, 6), ["Qty"] = qty, ["Rate"] = "40", ["MRP"] = "60",
                ["Barcode"] = "TB" + store.Substring(0, 8), ["Warehouse"] = name }), "OPENING_STOCK_BARCODE", AbMenuMaster.EntryBarcodeOpeningStock, store);
            // 5 × 40 = 200.
            Assert.Equal("Opening Stock:0:200|Profit and Loss Account:1:200", labelled("5"));
            // Entered again, 2 × 40 = 80 replaces the 200.
            Assert.Equal("Opening Stock:0:80|Profit and Loss Account:1:80", labelled("2"));
        }

        [Fact]
        public void An_item_s_analysis_counts_its_opening_stock()
        {
            string rod = Item("Rod"), store = NewId(), name = "Store " + store.Substring(0, 6);
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = store, ["name"] = name });
            CompanyFixture.Ok(company.Call("ABImportService", "Import_Transaction?vtype=OPENING_STOCK&format=&from_date=&to_date=",
                new JValue(new JArray(new JObject { ["Item"] = "Rod " + rod.Substring(0, 6), ["Qty"] = "80", ["Rate"] = "45" }).ToString())));
            Purchase(rod, 30);
            // 30 bought, then 12 transferred out of the default warehouse and 12 transferred into
            // the new store.
            Purchase(rod, 12, null, "StockTransferOut");
            JObject line = Line(rod, 12, 50);
            line["warehouse"] = Id(store);
            Purchase(rod, 12, line, "StockTransferIn");
            // In 80 + 30 + 12 = 122; balance 122 − 12 = 110; the default warehouse 80 + 30 − 12 =
            // 98; the store 12.
            JArray analysis = JArray.Parse(company.CallOk("ABDataService", "GetItemAnalysis?item_id=" + rod + "&vdate=" + today));
            // The opening's 80 in, in the default warehouse (before, left out: 42 in, 30 left, 18 there).
            Assert.Equal(new[] { 122.0, 110.0, 98.0, 12.0 }, new[] { "Total In", "Item Balance", company.Scalar("select name from mst_warehouse where id = '" + warehouse + "'"), name }
                .Select(d => (double)analysis.Single(r => (string)r["description"] == d)["value"]));
        }

        [Fact]
        public void A_stock_transfer_in_posts_the_party_the_other_way_round_from_the_transfer_out()
        {
            string rod = Item("Rod"), store = NewId(), day = "2045-03-10";
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = store, ["name"] = "Store " + store.Substring(0, 6) });
            // The purchase's vendor is the party of both transfers.
            string vendor = (string)Purchase(rod, 10, vdate: day)["party"]["id"];
            JObject line = Line(rod, 10, 50);
            line["warehouse"] = Id(store);
            // Out of the default warehouse and into the new store, both 10 at 50 = 500.
            string sent = (string)Purchase(rod, 10, null, "StockTransferOut", vendor, vdate: day)["id"], received = (string)Purchase(rod, 10, line, "StockTransferIn", vendor, vdate: day)["id"];
            // The pair nets to nothing (before, the In posted as the Out: the party debited 500 twice).
            Assert.Equal("Purchase:1:500|Sundry Creditors:0:500 / Purchase:0:500|Sundry Creditors:1:500", Postings(sent) + " / " + Postings(received));
        }

        [Fact]
        public void A_stock_transfer_in_leaves_the_party_a_bill_the_other_way_round_from_the_transfer_out()
        {
            string wire = Item("Wire"), store = NewId(), day = "2046-08-21";
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = store, ["name"] = "Yard " + store.Substring(0, 6) });
            string vendor = (string)Purchase(wire, 8, vdate: day)["party"]["id"];
            JObject line = Line(wire, 8, 50);
            line["warehouse"] = Id(store);
            // 8 out and 8 into the yard, same vendor, 400 each.
            Purchase(wire, 8, null, "StockTransferOut", vendor, vdate: day);
            Purchase(wire, 8, line, "StockTransferIn", vendor, vdate: day);
            // The party owes what its ledger does, the purchase (before, the In stood debit as the Out: the vendor owed 400 back).
            JArray bills = JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=Payment&party_id=" + vendor + "&cur_code=&vdate=" + day + "&vid=&location_id="));
            // Open bills sorted by vtype as "vtype:side:amount": three of 400, one per document,
            // two of them credit and one debit.
            Assert.Equal("10:1:400|491:1:400|492:0:400", string.Join("|", bills.OrderBy(b => (int)b["vtype"]).Select(b => b["vtype"] + ":" + b["debit_credit"] + ":" + (double)b["outstanding_amount_lc"])));
        }

        [Fact]
        public void The_stock_details_feed_counts_each_batch_of_an_opening_line_once()
        {
            // The company's code, read from the enterprise schema, for the feed's login below.
            string coil = NewId(), code = company.Scalar("select code from enterprise.ent_company where id = @c");
            // A coil item kept batch-wise.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = coil, ["name"] = "Coil " + coil.Substring(0, 6), ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"), ["batch_wise_inventory"] = true });
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                // Batch-wise inventory switched on for the company while the opening is imported.
                inventory["batch_wise_inventory"] = true;
                setup(inventory);
                // One opening of 20 in CC-1 and 7 in CC-2.
                CompanyFixture.Ok(company.Call("ABImportService", "Import_Transaction?vtype=OPENING_STOCK&format=&from_date=&to_date=", new JValue(new JArray(
                    new JObject { ["Item"] = "Coil " + coil.Substring(0, 6), ["Qty"] = "20", ["Rate"] = "45", ["batch_no"] = "CC-1" },
                    new JObject { ["Item"] = "Coil " + coil.Substring(0, 6), ["Qty"] = "7", ["Rate"] = "45", ["batch_no"] = "CC-2" }).ToString())));
                // The feed is called with the user's email, the fixture's password and the company
                // code, for the STOCK_DETAILS master type. Its coil rows are compared as sorted
                // "batch:qty".
                JArray stock = JArray.Parse(company.CallOk("ABDataService", "GetDataForMagenta", new JObject { ["user_name"] = company.Email, ["password"] = CompanyFixture.Password,
                    ["company_code"] = code, ["master_type"] = (int)AbMenuMaster.STOCK_DETAILS }));
                // The opening's one line of 27 in its two batches (before, 27 in each).
                Assert.Equal("CC-1:20|CC-2:7", string.Join("|", stock.Where(r => (string)r["Item_ID"] == coil).Select(r => r["batch_name"] + ":" + (double)r["Qty"]).OrderBy(r => r)));
            }
            finally
            {
                setup(before);
            }
        }

        [Fact]
        public void Sales_recosted_by_FIFO_take_the_earliest_receipts_and_then_by_moving_average_the_average()
        {
            string pens = Item("Pens"), customer = Customer();
            // A second apart: the ledger keeps the time to the second, and the documents of one second stand in no set order.
            Purchase(pens, 10);
            Thread.Sleep(1000);
            // The second 10 at 80, a second after the first 10 at 50.
            Purchase(pens, 10, Line(pens, 10, 80));
            Thread.Sleep(1000);
            // Two sales of 4; the first one's stock row is the one whose cost is read.
            JObject sale = Sale(customer, Line(pens, 4, 90));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", sale);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", Sale(customer, Line(pens, 4, 90)));
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            // recost sets the valuation method, runs the cost price maintenance over sales, and
            // reads the first sale's cost rounded to two places.
            Func<ABStockValuationMethod, string> recost = method =>
            {
                inventory["stock_valuation_method"] = (int)method;
                setup(inventory);
                company.CallOk("ABDataService", "DataMaintenance", new JObject { ["type"] = (int)AbDataMaintenanceType.UpdateCostPriceInSales });
                return company.Scalar("select round(cost_price, 2) from et_stock where vid = '" + sale["id"] + "'");
            };
            // Both methods run one after the other on the same setup object; the finally block
            // saves the copy taken before the first change.
            try
            {
                // The four of the first ten at 50 (before, at 80: the stock before the sale was taken as the four sold, the latest receipts).
                Assert.Equal("50.00", recost(ABStockValuationMethod.FIFO));
                // Then in one run the average of the twenty, 65 (before, 68.75: the other sale was taken out at its stored FIFO cost, 50).
                Assert.Equal("65.00", recost(ABStockValuationMethod.MovingAverage));
            }
            finally
            {
                setup(before);
            }
        }

        [Fact]
        public void Issues_recosted_by_weighted_average_and_the_stock_left_add_up_to_what_came_in()
        {
            string cloth = Item("Cloth"), east = NewId();
            CompanyFixture.Ok(company.Call("ABImportService", "Import_Transaction?vtype=OPENING_STOCK&format=&from_date=&to_date=",
                new JValue(new JArray(new JObject { ["Item"] = "Cloth " + cloth.Substring(0, 6), ["Qty"] = "10", ["Rate"] = "20" }).ToString())));
            // Issued yesterday (today on the day the books start: the recost takes the issues from then), bought today.
            string yesterday = DateTime.Today.AddDays(-1) < DateTime.Parse(company.Scalar("select book_start_date from con_setup_general where company_id = @c")) ? today : DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            // An issue of 4 at rate 0, shaped as a sale to a new customer.
            JObject issue = Sale(Customer(), Line(cloth, 4, 0));
            issue["vdate"] = yesterday;
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=MaterialIssue&is_new_mode=true", issue);
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = east, ["name"] = "Godown East " + east.Substring(0, 6) });
            JObject line = Line(cloth, 10, 50);
            line["warehouse"] = Id(east);
            // 10 bought at 50 into the east godown, today.
            Purchase(cloth, 10, line);
            // The cost price maintenance recosts the issue.
            company.CallOk("ABDataService", "DataMaintenance", new JObject { ["type"] = (int)AbDataMaintenanceType.UpdateCostPriceInSales });
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = yesterday;
            filter["period_to"]["value"] = today;
            filter["item"]["value"] = cloth;
            // The summary's single row for yesterday through today.
            JToken summary = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_Stock_Summary_AE, filter)).Single();
            // The company's weighted average by item: the four issued at the average of the 10 at 20 and the 10 at 50 (in another warehouse), 35, as the sixteen left
            // (before, at 20: the summary closed at 620; and the valuation took each warehouse's receipts: 6 at 20 and 10 at 50, 620).
            Assert.Equal(new[] { 560.0, 560.0 }, new[] { (double)summary["opening_value"] + (double)summary["received_value"] - (double)summary["issued_value"],
                JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_STOCK_VALUATION, filter)).Sum(r => (double)r["amount"]) });
        }

        [Fact]
        public void An_issue_recosted_by_LIFO_takes_the_latest_receipts_still_held_and_the_summary_closes_at_the_valuation()
        {
            string rivets = Item("Rivets");
            DateTime start = DateTime.Parse(company.Scalar("select date_format(book_start_date, '%Y-%m-%d') from con_setup_general where company_id = @c"));
            // later is today, or the day after the book start when today is not after it.
            string first = start.ToString("yyyy-MM-dd"), later = (DateTime.Today > start ? DateTime.Today : start.AddDays(1)).ToString("yyyy-MM-dd");
            // An opening of 10 at 20, 6 of them issued on the first day of the books, then 10 bought at 50 and 8 and 4 issued, a second apart.
            CompanyFixture.Ok(company.Call("ABImportService", "Import_Transaction?vtype=OPENING_STOCK&format=&from_date=&to_date=",
                new JValue(new JArray(new JObject { ["Item"] = "Rivets " + rivets.Substring(0, 6), ["Qty"] = "10", ["Rate"] = "20" }).ToString())));
            // 6 of the opening's 10 issued on the first day: 4 left at 20.
            Purchase(rivets, 6, null, "MaterialIssue", vdate: first);
            Purchase(rivets, 10, vdate: later);
            Thread.Sleep(1000);
            // The 8 issued, whose cost is read, a second apart from the purchase and from the next
            // issue.
            JObject issue = Purchase(rivets, 8, null, "MaterialIssue", vdate: later);
            Thread.Sleep(1000);
            Purchase(rivets, 4, null, "MaterialIssue", vdate: later);
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                inventory["stock_valuation_method"] = (int)ABStockValuationMethod.LIFO;
                setup(inventory);
                company.CallOk("ABDataService", "DataMaintenance", new JObject { ["type"] = (int)AbDataMaintenanceType.UpdateCostPriceInSales });
                JObject filter = JObject.FromObject(new AbIReportFilter());
                filter["period_from"]["value"] = filter["period_to"]["value"] = later;
                filter["item"]["value"] = rivets;
                // The summary row over the later day.
                JToken summary = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_Stock_Summary_AE, filter)).Single();
                // The 8 of the 10 at 50, then the 4 of 2 at 50 and 2 at 20, the stock left 2 at 20 by both reports (before, 35 as 4 at 20 and 4 at 50, the stock taken as the earliest receipts;
                // then 42.50, the 4 of the same day taken as issued before it: the summary 100, the valuation 40).
                Assert.Equal(new[] { 50.0, 40.0, 40.0 }, new[] { double.Parse(company.Scalar("select round(cost_price, 2) from et_stock where vid = '" + issue["id"] + "'")),
                    (double)summary["opening_value"] + (double)summary["received_value"] - (double)summary["issued_value"],
                    (double)JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_STOCK_VALUATION, filter)).Single()["amount"] });
            }
            finally
            {
                setup(before);
            }
        }

        [Fact]
        public void A_second_receipt_of_an_issue_takes_only_what_the_first_left()
        {
            string kettle = Item("Kettle"), screws = Item("Screws");
            Purchase(kettle, 5);
            Purchase(screws, 3);
            // An issue of 4 kettles at 800 and 3 screws at 50, and two receipts pulled from it
            // before either is saved.
            JObject issue = BranchIssue(Customer(), Line(kettle, 4, 800), Line(screws, 3, 50)), first = BranchReceipt(issue), second = BranchReceipt(issue);
            // The first receipt takes 3 kettles (2400) and all 3 screws.
            first["item_detail"][0]["qty"] = 3;
            first["item_detail"][0]["amount"] = 2400;
            company.CallOk("ABDataService", "SaveUpdate_InterBranch?vtype=InterBranchReceipt&is_new_mode=true", first);
            // The second, still asking the full 4 kettles, is refused: 4 − 3 = 1 pending.
            Assert.Contains("Qty: 4  Pending: 1", (string)company.Call("ABDataService", "SaveUpdate_InterBranch?vtype=InterBranchReceipt&is_new_mode=true", second)["Message"]);
            // Pulled again, the issue offers what is pending: one kettle, and the screws, all received, not at all.
            JToken pending = BranchReceipt(issue)["item_detail"].Single();
            // One kettle at 800.
            Assert.Equal(kettle + ":1:800", pending["item"]["id"] + ":" + pending["qty"] + ":" + pending["amount"]);
        }

        [Fact]
        public void A_second_receipt_of_an_issue_of_a_batch_is_offered_what_is_pending_of_the_batch()
        {
            string pills = Item("Paracetamol"), batch = "PCM-" + NewId().Substring(0, 6);
            // 10 bought into a batch, and 8 of it sent at 80.
            JObject bought = Line(pills, 10, 50), sent = Line(pills, 8, 80);
            bought["batch_detail"] = new JObject { ["batch_no"] = batch, ["batch_qty"] = 10, ["item_id"] = pills };
            sent["batch_detail"] = new JObject { ["batch_no"] = batch, ["batch_qty"] = 8, ["item_id"] = pills };
            Purchase(pills, 10, bought);
            JObject issue = BranchIssue(Customer(), sent), first = BranchReceipt(issue);
            // The first receipt takes 5 of the 8, at 80 = 400.
            first["item_detail"][0]["qty"] = first["item_detail"][0]["batch_detail"]["batch_qty"] = 5;
            first["item_detail"][0]["amount"] = 400;
            company.CallOk("ABDataService", "SaveUpdate_InterBranch?vtype=InterBranchReceipt&is_new_mode=true", first);
            JToken pending = BranchReceipt(issue)["item_detail"].Single();
            // 8 − 5 = 3 pending, both on the line and in its batch.
            Assert.Equal("3|3", (double)pending["qty"] + "|" + (double)pending["batch_detail"]["batch_qty"]);
            // Sent from lines in the default warehouse, the batch received stands in the receipt's (the depot's store).
            Assert.Equal(batch + "|5", string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + pills + "&sub_item_id=&vid=&location_id=" + issue["to_location"]["id"]
                + "&warehouse_id=" + issue["to_warehouse"]["id"]) ?? "[]").Select(b => b["batch_no"] + "|" + (double)b["balance"])));
        }

        [Fact]
        public void The_stock_reports_narrow_to_the_warehouse_chosen()
        {
            string screws = Item("Screws"), east = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = east, ["name"] = "Godown East " + east.Substring(0, 6) });
            // 9 into the default warehouse, 5 into the east godown.
            Purchase(screws, 9);
            JObject line = Line(screws, 5, 50);
            line["warehouse"] = Id(east);
            Purchase(screws, 5, line);
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = filter["period_to"]["value"] = today;
            filter["item"]["value"] = screws;
            // The filter narrows to the east godown.
            filter["warehouse"]["value"] = east;
            Func<AbMenuMaster, string, double> closing = (report, column) => JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)report, filter)).Sum(r => (double)r[column]);
            // Both reports close at the east godown's 5, not 14.
            Assert.Equal(new[] { 5.0, 5.0 }, new[] { closing(AbMenuMaster.STOCK_DETAILS, "closing"), closing(AbMenuMaster.RPT_STOCK_VALUATION, "closing_qty") });
        }

        [Fact]
        public void A_material_receipt_line_in_another_warehouse_is_displayed_in_it()
        {
            string pails = Item("Pails"), east = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = east, ["name"] = "Godown East " + east.Substring(0, 6) });
            JObject line = Line(pails, 4, 100);
            line["warehouse"] = Id(east);
            // 4 pails received by a material receipt into the east godown named on the line, while
            // the header names the default warehouse.
            JObject receipt = Purchase(pails, 4, line, "MaterialReceipt");
            // Before, the header's (default) warehouse: the line's was not kept, and saving the document as displayed moved the stock there.
            Assert.Equal(east, (string)JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=MaterialReceipt&id=" + receipt["id"]))["item_detail"][0]["warehouse"]["id"]);
        }

        [Fact]
        public void A_material_addition_takes_its_items_into_stock_and_a_subtraction_consumption_or_adjustment_out_with_no_party_or_posting()
        {
            string bolts = Item("Bolts"), nuts = Item("Nuts"), ledger = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1");
            // Four documents built as POS bills: an addition of 5 bolts and 3 nuts, a subtraction
            // of 2 bolts, a consumption of 1 bolt and an adjustment of 1 nut.
            JObject addition = PosBill(null, Line(bolts, 5, 10)), subtraction = PosBill(null, Line(bolts, 2, 10)), consumption = PosBill(null, Line(bolts, 1, 10)), adjustment = PosBill(null, Line(nuts, 1, 20));
            ((JArray)addition["item_detail"]).Add(Line(nuts, 3, 20));
            // The adjustment's line is an issue.
            adjustment["item_detail"][0]["ri_tag"] = 1;
            // Each line of the four documents posts to the Purchase ledger.
            foreach (JToken line in new[] { addition, subtraction, consumption, adjustment }.SelectMany(d => d["item_detail"])) line["posting_gl"] = Id(ledger);
            // Before, each was saved as a bill: "Ledger missing for the party" (a consumption or adjustment since f7179db).
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=MaterialAddition_Insert&is_new_mode=true", addition);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=MaterialSubtraction_Insert&is_new_mode=true", subtraction);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=MaterialConsumption&is_new_mode=true", consumption);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=MaterialAdjustment&is_new_mode=true", adjustment);
            // The subtraction as displayed, to check that it shows its line as an issue.
            JToken shown = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=MaterialSubtraction_Insert&id=" + subtraction["id"]))["item_detail"][0];
            string ids = "'" + string.Join("', '", new[] { addition, subtraction, consumption, adjustment }.Select(d => (string)d["id"])) + "'";
            // Ledger rows of the four documents, and their rows in tr_material_adjustment.
            string postings = company.Scalar("select count(*) from et_transaction_master where vid in (" + ids + ")") + "|" + company.Scalar("select count(*) from tr_material_adjustment where id in (" + ids + ")");
            // Bolts 5 − 2 − 1 = 2, nuts 3 − 1 = 2, the subtraction shown as an issue of 2, no
            // ledger rows and four adjustment rows.
            Assert.Equal("2|2|issue 2|0|4", Balance(bolts) + "|" + Balance(nuts) + "|" + ((int)shown["ri_tag"] == 1 ? "issue " : "receipt ") + (double)shown["qty"] + "|" + postings);
        }

        [Fact]
        public void A_material_adjustment_takes_its_receipt_lines_in_and_its_issue_lines_out_and_turns_each_back_by_its_own_tag()
        {
            // Pegs and hooks are plain items, glue is kept batch-wise and the lamp is
            // serial-tracked; every document is on one fixed day.
            string pegs = Item("Pegs"), hooks = Item("Hooks"), glue = NewId(), lamp = NewId(), east = NewId(), day = "2062-05-14", group = company.Scalar("select id from mst_item_group where company_id = @c limit 1");
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = east, ["name"] = "Godown East " + east.Substring(0, 6) });
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = glue, ["name"] = "Glue " + glue.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = group, ["batch_wise_inventory"] = true });
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = lamp, ["name"] = "Lamp " + lamp.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = group, ["serial_tracking"] = true });
            JObject bought = Line(pegs, 10, 50), taken_in = Line(pegs, 4, 50), taken_out = Line(hooks, 1, 50), batch = Line(glue, 2, 30), lit = Line(lamp, 1, 900);
            bought["warehouse"] = taken_in["warehouse"] = Id(east);
            Purchase(pegs, 10, bought, vdate: day);
            Purchase(hooks, 5, vdate: day);
            // Pegs 4 in (to the east godown), glue 2 in by batch, one lamp in by serial, and one
            // hook out.
            taken_in["ri_tag"] = batch["ri_tag"] = lit["ri_tag"] = 0;
            taken_out["ri_tag"] = 1;
            batch["batch_detail"] = new JObject { ["batch_no"] = "GL-" + glue.Substring(0, 4), ["batch_qty"] = 2, ["mrp"] = 40, ["item_id"] = glue };
            lit["multi_details"] = new JArray(new JObject { ["imei1"] = "LM-" + lamp.Substring(0, 6), ["qty"] = 1 });
            JObject adjustment = PosBill(null, taken_in);
            adjustment["vdate"] = day;
            foreach (JObject line in new[] { taken_out, batch, lit }) ((JArray)adjustment["item_detail"]).Add(line);
            // save is completed with "true" for a new save and "false" for saving back.
            string id = (string)adjustment["id"], save = "SaveUpdate_Invoice?vtype=MaterialAdjustment&is_new_mode=";
            // pegs in the east godown, hooks, glue, lamps; the glue batch; the lamp serial
            Func<string, string> moved = item => "(select ifnull(round(sum(if(ri_tag = 0, qty, -qty))), 0) from et_stock where item_id = '" + item + "')";
            // stock gives six figures: pegs in the east godown, the net stock of hooks, glue and
            // lamp, the glue batch, and the lamp's serial rows.
            Func<string> stock = () => company.Scalar("select concat_ws(',', (select round(sum(if(ri_tag = 0, qty, -qty))) from et_stock where item_id = '" + pegs + "' and warehouse_id = '" + east + "'), "
                + moved(hooks) + ", " + moved(glue) + ", " + moved(lamp) + ", (select ifnull(round(sum(if(ri_tag = 0, qty, -qty))), 0) from et_batch where item_id = '" + glue + "'), "
                + "(select ifnull(round(sum(if(md.ri_tag = 0, md.qty, -md.qty))), 0) from et_stock_multi_detail md inner join et_stock s on s.id = md.stock_id where s.item_id = '" + lamp + "'))");
            // Before, every line went out: the save was refused "Insufficient Item Balance ... Voucher Qty: 2 Balance: 0" (without the glue and lamp lines, pegs 10 -> 6).
            company.CallOk("ABDataService", save + "true", adjustment);
            // After the first save: pegs 10 + 4 = 14, hooks 5 − 1 = 4, glue 2 (batch 2), lamp 1
            // (serial 1).
            string seen = stock();
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=MaterialAdjustment&id=" + id));
            // Saved back as displayed, nothing moves.
            company.CallOk("ABDataService", save + "false", shown);
            seen += " " + stock();
            // Edited: pegs in 6 (300), hooks out 2 (100), giving pegs 16 and hooks 3.
            shown["item_detail"][0]["qty"] = 6; shown["item_detail"][0]["amount"] = 300;
            shown["item_detail"][1]["qty"] = 2; shown["item_detail"][1]["amount"] = 100;
            company.CallOk("ABDataService", save + "false", shown);
            seen += " " + stock();
            // Cancelled: each line is turned back by its own tag, so pegs 10, hooks 5 and the rest
            // 0.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=MaterialAdjustment&voucher_id=" + id + "&voucher_no=&remark=wrong");
            seen += " " + stock();
            // Restored: the edited figures again.
            company.CallOk("ABDataService", "RestoreDocument?voucher_type=MaterialAdjustment&voucher_id=" + id + "&voucher_no=x&remark=right");
            seen += " " + stock();
            // Deleted: back to the purchases alone.
            company.CallOk("ABDataService", "Delete_Document?master_type=MaterialAdjustment&id=" + id + "&remark=entered%20twice");
            seen += " " + stock();
            Assert.Equal("14,4,2,1,2,1 14,4,2,1,2,1 16,3,2,1,2,1 10,5,0,0,0,0 16,3,2,1,2,1 10,5,0,0,0,0", seen);
        }

        [Fact]
        public void A_line_in_another_warehouse_is_displayed_with_that_warehouse_name()
        {
            string sacks = Item("Sacks"), north = NewId(), name = "Godown North " + north.Substring(0, 6), rep = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = north, ["name"] = name });
            company.CallOk("ABDataService", "SaveUpdate_SalesExecutive?is_new_mode=true", new JObject { ["id"] = rep, ["name"] = "Line Rep " + rep.Substring(0, 4) });
            JObject bought = Line(sacks, 5, 50), sold = Line(sacks, 2, 70);
            // Both lines are in the north godown, and the POS line has its own salesman.
            bought["warehouse"] = sold["warehouse"] = Id(north);
            sold["salesman"] = Id(rep);
            JObject invoice = Purchase(sacks, 5, bought), bill = PosBill(null, sold);
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
            // shown reads the name of a master on the first line of a display.
            Func<string, string, string> shown = (op, master) => (string)JObject.Parse(company.CallOk("ABDataService", op))["item_detail"][0][master]["name"];
            Assert.Equal(name + "|" + name, shown("Display_Invoice?vtype=PurchaseInvoice&id=" + invoice["id"], "warehouse") + "|" + shown("Display_POSInvoice?id=" + bill["id"], "warehouse"));
            // and its own salesman's name
            Assert.Equal("Line Rep " + rep.Substring(0, 4), shown("Display_POSInvoice?id=" + bill["id"], "salesman"));
        }

        [Fact]
        public void A_serial_sold_on_a_POS_bill_sent_without_a_location_is_no_longer_in_stock()
        {
            string tab = NewId(), serial = "TB-" + tab.Substring(0, 6);
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = tab, ["name"] = "Tablet " + serial, ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"), ["serial_tracking"] = true });
            // line makes a tablet line with one serial detail per serial given, its qty their
            // count.
            Func<string[], JObject> line = serials => { JObject l = Line(tab, serials.Length, 900); l["multi_details"] = new JArray(serials.Select(s => new JObject { ["imei1"] = s, ["qty"] = 1 })); return l; };
            // Two serials bought.
            Purchase(tab, 2, line(new[] { serial, serial + "B" }));
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                // Serial balance checked and negative stock forbidden; both are restored in
                // finally.
                inventory["check_serial_balance"] = true; inventory["allow_negative_stock"] = false;
                setup(inventory);
                // bill builds a POS bill of the first serial with no location.
                Func<JObject> bill = () => { JObject b = PosBill(null, line(new[] { serial })); b.Remove("location"); return b; };
                // The first sale of the serial saves.
                company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill());
                // Before, the bill's stock stood at no location, so its serial was still in stock there and sold again.
                Assert.Contains("Serial No. " + serial + " is not in stock", (string)company.Call("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill())["Message"]);
            }
            finally
            {
                setup(before);
            }
        }

        [Fact]
        public void A_POS_bill_sent_with_its_counter_alone_takes_its_stock_from_the_counter_s_warehouse()
        {
            string item = Item("Jaggery");
            Purchase(item, 5);
            JObject line = Line(item, 2, 60), bill = PosBill(null, line);
            // line is the very object inside the bill's item_detail (it had no parent when added,
            // so it was not copied), so removing its warehouse changes the bill. The header loses
            // its location and warehouse.
            bill.Remove("location"); bill.Remove("warehouse"); line.Remove("warehouse");
            // Only the counter is left on the bill.
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
            // Before, its stock left no warehouse: the counter's (the default) still held 5.
            Assert.Equal(3, Balance(item));
        }

        [Fact]
        public void The_receipt_at_the_receiving_branch_is_offered_the_issue_sent_there()
        {
            string kettle = Item("Kettle");
            Purchase(kettle, 5);
            JObject issue = BranchIssue(Customer(), Line(kettle, 2, 800));
            // The depot's location and store, as query text for the lists.
            string at_depot = "location_id=" + issue["to_location"]["id"] + "&voucher_id=&warehouse_id=" + issue["to_warehouse"]["id"];
            // With several locations the lists are of the location given: the receipt's, where the issue sent the goods.
            string query = "enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + query));
            // multi_location sets is_multi_location in the general setup and saves it; the finally
            // block switches it off.
            Action<bool> multi_location = on => { general["is_multi_location"] = on; company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", general); };
            multi_location(true);
            try
            {
                JArray lines = JArray.Parse(company.CallOk("ABDataService", "GetLinkage?current_vtype=InterBranchReceipt&parent_document=InterBranchIssue&party_id=&voucher_date=" + today
                    + "&to_location_id=&to_warehouse_id=&process_id=&" + at_depot));
                // The issue's 2 are pending at the depot.
                Assert.Equal(2.0, (double)lines.Single(l => (string)l["parent_vid"] == (string)issue["id"])["balance_qty"]);
                // The pull list at the depot offers the issue.
                Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetPendingListForPullData?current_vtype=InterBranchReceipt&payment_stage=None&" + at_depot)), p => (string)p["id"] == (string)issue["id"]);
            }
            finally
            {
                multi_location(false);
            }
        }

        [Fact]
        public void The_issue_and_its_receipt_are_listed_each_at_its_branch_naming_the_other()
        {
            string kettle = Item("Kettle");
            Purchase(kettle, 5);
            JObject issue = BranchIssue(Customer(), Line(kettle, 2, 800)), receipt = BranchReceipt(issue);
            company.CallOk("ABDataService", "SaveUpdate_InterBranch?vtype=InterBranchReceipt&is_new_mode=true", receipt);
            // listed lists one document at its own location for today and gives "branch id>name of
            // the other location".
            Func<AbMenuMaster, JObject, string> listed = (vtype, doc) =>
            {
                JToken row = JArray.Parse(company.CallOk("ABDataService", "List_Document", new JObject
                {
                    ["master_type"] = (int)vtype, ["branch_id"] = doc["location"]["id"], ["from_date"] = today, ["to_date"] = today, ["master_id"] = doc["id"],
                })).Single();
                return row["branch_id"] + ">" + row["to_location_name"];
            };
            Func<string, string> name = id => company.Scalar("select name from mst_location where id = '" + id + "'");
            string depot = (string)issue["to_location"]["id"];
            // The issue, at the default location, names the depot; the receipt, at the depot,
            // names the default location.
            Assert.Equal(location + ">" + name(depot) + "|" + depot + ">" + name(location), listed(AbMenuMaster.InterBranchIssue, issue) + "|" + listed(AbMenuMaster.InterBranchReceipt, receipt));
        }

        [Fact]
        public void Goods_sent_to_a_job_worker_are_out_of_the_warehouse_s_pick_lists()
        {
            string sheet = Item("Sheet");
            Purchase(sheet, 41);
            // 6 of the 41 sent to a job worker.
            Purchase(sheet, 6, vtype: "JOBBER_CHALLAN");
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "GetItemBalanceForList?branch_id=" + location + "&warehouse_id=" + warehouse));
            // 41 − 6 = 35 both in the short list and in the pick list of the default location and
            // warehouse.
            Assert.Equal("35|35", Balance(sheet) + "|" + (double)listed.Single(i => (string)i["item_id"] == sheet)["balance"]);
        }

        [Fact]
        public void A_serial_sent_to_a_job_worker_is_out_of_the_warehouse_s_serial_list()
        {
            string drill = Item("Drill"), serial = "DR" + NewId().Substring(0, 6);
            // line makes a drill line with one serial detail per serial.
            Func<string[], JObject> line = serials => { JObject l = Line(drill, serials.Length, 900); l["multi_details"] = new JArray(serials.Select(s => new JObject { ["imei1"] = s, ["qty"] = 1 })); return l; };
            Purchase(drill, 2, line(new[] { serial + "1", serial + "2" }));
            // The second serial is sent to a job worker.
            Purchase(drill, 1, line(new[] { serial + "2" }), "JOBBER_CHALLAN");
            // The serials left in the default location and warehouse.
            JArray serials = JArray.Parse(company.CallOk("ABDataService", "GetMultiDetailBalance?item_id=" + drill + "&sub_item_id=&vid=&location_id=" + location + "&warehouse_id=" + warehouse));
            // Before, the job worker's receipt of the serial kept it listed: '...1,...2'.
            Assert.Equal(serial + "1", string.Join(",", serials.Select(s => (string)s["value_1"])));
        }

        [Fact]
        public void A_sales_credit_or_debit_note_moves_no_stock_as_a_purchase_note_does_not()
        {
            string tumbler = Item("Tumbler"), customer = Customer();
            Purchase(tumbler, 20);
            JObject sale = Sale(customer, Line(tumbler, 10, 50));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", sale);
            // A credit note of 3 and a debit note of 7, both made from the sale's line.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=CreditNote&is_new_mode=true", Sale(customer, From(sale, "SalesInvoice", 3)));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=DebitNote&is_new_mode=true", Sale(customer, From(sale, "SalesInvoice", 7)));
            // Purchase debit and credit notes of 1 each.
            Purchase(tumbler, 1, vtype: "PurchaseDebitNote");
            // 20 − 10 = 10, and no stock row of any of the four note vtypes listed by number.
            Purchase(tumbler, 1, vtype: "PurchaseCreditNote");
            // Before, the credit note took 3 in and the debit note 7 out: '6 2'.
            Assert.Equal("10 0", Balance(tumbler) + " " + company.Scalar("select count(*) from et_stock where item_id = '" + tumbler + "' and vtype in (16, 17, 66, 67)"));
        }

        [Fact]
        public void Jewellery_of_an_item_whose_barcode_has_a_hyphen_is_tagged_on_from_the_whole_barcode()
        {
            // The item's barcode has a hyphen: "J-" plus four upper-case GUID characters.
            string mark = "J-" + NewId().Substring(0, 4).ToUpper(), ring = NewId(), vdate = "2097-03-10";
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = ring, ["name"] = "Ring " + ring.Substring(0, 6), ["stock_unit_id"] = unit, ["barcode"] = mark,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            JObject line = Line(ring, 2, 50);
            // Two jewellery pieces, of 5.5 and 4.25 gross weight, on one line of 2. The second
            // piece's tag is the whole barcode plus "-2".
            line["jwellery_details"] = new JArray(new JObject { ["gross_weight"] = 5.5, ["rate"] = 6000, ["mrp"] = 40000 }, new JObject { ["gross_weight"] = 4.25, ["rate"] = 6000, ["mrp"] = 30000 });
            Purchase(ring, 2, line, vdate: vdate);
            // Before, the second tag was cut at the barcode's hyphen ("J-1") and no tag "<barcode>-2" was found.
            Assert.Equal(4.25, (double)JObject.Parse(company.CallOk("ABDataService", "GetJwelleryTagInfo?item_id=" + ring + "&vdate=" + vdate + "&vid=&tag_no=" + mark + "-2"))["gross_weight"]);
        }

        [Fact]
        public void A_bulk_update_of_a_customer_deleted_meanwhile_says_it_was_not_updated()
        {
            string customer = Customer();
            // The customer is deleted before the bulk update names it.
            company.CallOk("ABDataService", "Delete_Document?master_type=Customer&remark=x&id=" + customer);
            JObject answer = company.Call("ABDataService", "MasterBulkUpdate?master_type=Customer",
                new JArray(new JObject { ["id"] = customer, ["updated_values"] = new JArray(new JObject { ["id"] = "facebook", ["name"] = "buyer.page" }) }));
            // Before, the row was skipped and the batch answered OK.
            Assert.NotEqual(0, (int)answer["ReturnCode"]);
            // The message starts with the customer's id.
            Assert.StartsWith(customer + " has error", (string)answer["Message"]);
        }

        [Fact]
        public void A_negative_opening_of_an_item_kept_in_its_stock_unit_alone_takes_out_as_many_packs_as_pieces()
        {
            string nut = NewId();
            // An item kept in its stock unit only.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = nut, ["name"] = "Nut " + nut.Substring(0, 6), ["stock_unit_id"] = unit,
                ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"), ["unit_option"] = (int)ABUnitOption.OnlyStockUnit });
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                // Negative stock is allowed while the opening is imported, and restored in
                // finally.
                inventory["allow_negative_stock"] = true;
                setup(inventory);
                // An opening of −5.
                CompanyFixture.Ok(company.Call("ABImportService", "Import_Transaction?vtype=OPENING_STOCK&format=&from_date=&to_date=",
                    new JValue(new JArray(new JObject { ["Item"] = "Nut " + nut.Substring(0, 6), ["Qty"] = "-5", ["Rate"] = "20" }).ToString())));
                // Five pieces and five packs out (before, the issue kept the minus on its packs: five packs in).
                Assert.Equal("-5|-5", company.Scalar("select concat(round(sum(case when ri_tag = 0 then qty else -qty end)), '|', round(sum(case when ri_tag = 0 then pack_qty else -pack_qty end))) " +
                    "from et_stock where item_id = '" + nut + "'"));
            }
            finally
            {
                setup(before);
            }
        }

        [Fact]
        public void A_purchase_line_split_by_its_attributes_takes_the_line_s_value_in_once()
        {
            string shirt = Item("Shirt");
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                // Attributes are entered as a line-level distribution.
                inventory["item_document_attribute_input_as"] = (int)ABItemDocumentAttributeInputAs.LineLevelAttributeDistribution;
                setup(inventory);
                JObject line = Line(shirt, 10, 50);
                // 10 shirts at 50, split by two new attribute ids into 4 and 6.
                line["barcode_details"] = new JArray(new JObject { ["attrib1"] = Id(NewId()), ["qty"] = 4 }, new JObject { ["attrib1"] = Id(NewId()), ["qty"] = 6 });
                // Purchase takes the item from the line, and the day is fixed.
                Purchase(null, 10, line, vdate: "2098-06-15");
                // The line's 500 in as 200 and 300 (before, 500 for each split: 1,000 in).
                Assert.Equal("200|300", company.Scalar("select group_concat(round(amount) order by amount separator '|') from et_stock where item_id = '" + shirt + "'"));
            }
            finally
            {
                setup(before);
            }
        }

        [Fact]
        public void A_jobber_challan_s_return_in_two_lines_of_all_the_job_worker_holds_is_not_refused_for_stock()
        {
            string wire = Item("Wire"), day = "2098-08-24";
            string jobber = (string)Purchase(wire, 10, vdate: day)["party"]["id"];
            // 3.3 of wire sent to the job worker.
            Purchase(wire, 3.3, null, "JOBBER_CHALLAN", jobber, vdate: day);
            // Returned in two lines, of 1.1 and 2.2, both posting to Purchase.
            JObject back = Line(wire, 1.1, 50), rest = Line(wire, 2.2, 50);
            back["posting_gl"] = rest["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1"));
            // 1.1 and 2.2 add up to 3.3000000000000003 as doubles (before, more than the 3.3 held: refused).
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=JOBBER_CHALLAN_RETURN&is_new_mode=true", new JObject
            {
                ["id"] = NewId(), ["vdate"] = day, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["party"] = Id(jobber), ["item_detail"] = new JArray(back, rest),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 165, ["bill_value"] = 165, ["bill_amount"] = 165 },
            });
            // What the job worker holds afterwards.
            JToken held = JArray.Parse(company.CallOk("ABDataService", "GetItemInfoJobber?item_id=" + wire + "&location_id=" + location + "&party_id=" + jobber +
                "&warehouse_id=&voucher_id=&voucher_date=" + day + "&vtype=JOBBER_CHALLAN_RETURN")).Single();
            // Rounded to 3 places, what the job worker holds is 0.
            Assert.Equal(0.0, Math.Round((double)held["jobber_qty"], 3));
        }

        /// <summary>
        /// Goods of the lines given (on the Sales ledger) issued from the default location to a new branch, its store and its
        /// party the issue's (SaveUpdate_InterBranch). Each branch stands in the other's books under the party of its location
        /// (the default location's: office); the receipt's setup names the issue its parent, pulled with its lines.
        /// </summary>
        private JObject BranchIssue(string office, params JObject[] lines)
        {
            // depot_party stands for the depot in the books; depot and store are the ids of the
            // new location and warehouse.
            string depot_party = Customer(), depot = NewId(), store = NewId();
            // The default location is displayed, given office as its party and saved back; the
            // same object then becomes the new depot.
            JObject branch = JObject.Parse(company.CallOk("ABDataService", "Display_Location?location_id=" + location));
            branch["party"] = Id(office);
            company.CallOk("ABDataService", "SaveUpdate_Location?is_new_mode=false", branch);
            // New id and name, an empty code config, and the depot's own party.
            branch["id"] = depot; branch["name"] = "Depot " + depot.Substring(0, 6); branch["code_config"] = new JObject { ["code"] = "" }; branch["party"] = Id(depot_party);
            company.CallOk("ABDataService", "SaveUpdate_Location?is_new_mode=true", branch);
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = store, ["name"] = "Store " + store.Substring(0, 6) });
            // The inter-branch receipt's setup names the issue as its parent document, pulled
            // partially and from several.
            company.CallOk("ABConfigurationService", "SaveUpdate_DocumentGeneralSetup?voucher_type=" + (int)AbMenuMaster.InterBranchReceipt,
                new JObject { ["parent_document"] = (int)AbMenuMaster.InterBranchIssue, ["pull_document_option"] = (int)AbPullDocumentOption.PartialMulti });

            // Sale makes the issue for the depot party from the first line and sets that line's
            // posting to Sales; the other lines take the same ledger.
            JObject issue = Sale(depot_party, lines[0]);
            foreach (JObject line in lines.Skip(1))
            {
                line["posting_gl"] = lines[0]["posting_gl"];
                ((JArray)issue["item_detail"]).Add(line);
            }
            // The billing charges that Sale built from one line are dropped.
            issue.Remove("document_billing_charges");
            // The goods are sent to the depot's store.
            issue["to_location"] = Id(depot); issue["to_warehouse"] = Id(store);
            company.CallOk("ABDataService", "SaveUpdate_InterBranch?vtype=InterBranchIssue&is_new_mode=true", issue);
            // The document as sent, from which callers pull receipts by id.
            return issue;
        }

        /// <summary>The receipt pulled from the inter-branch issue, not saved.</summary>
        private JObject BranchReceipt(JObject issue)
        {
            // The parsed pull data is a receipt ready to be saved or edited.
            return JObject.Parse(company.CallOk("ABDataService", "GetPullDocumentData?current_vtype=InterBranchReceipt&parent_id=" + issue["id"] + "&payment_stage=None"));
        }

        /// <summary>The document's postings, "ledger:side:amount" in ledger order (side 0 debit, 1 credit).</summary>
        private string Postings(string vid)
        {
            // Trailing zeros are trimmed, then a trailing point: 42.500 becomes 42.5 and 1420.000
            // becomes 1420.
            return company.Scalar("select group_concat(concat(l.name, ':', t.debit_credit, ':', trim(trailing '.' from trim(trailing '0' from t.amount))) order by l.name separator '|') " +
                " from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id where t.company_id = @c and t.vid = '" + vid + "'");
        }

        private static string NewId()
        {
            // A GUID string; its first six characters end master names, so each run's names
            // differ.
            return Guid.NewGuid().ToString();
        }

        private static JObject Id(string id)
        {
            return new JObject { ["id"] = id };
        }

        private string Tender(string name)
        {
            // The id of the company's tender type of that name.
            return company.Scalar("select id from mst_tender_type where company_id = @c and name = '" + name + "'");
        }

        private string Item(string name)
        {
            // Each item is new and named with six characters of its id.
            string id = NewId();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["stock_unit_id"] = unit, ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return id;
        }

        private string PosCustomer(JObject parts = null)
        {
            string id = NewId();
            // The phone number is 95 followed by eight random digits; any parts given override or
            // add fields through Merge.
            var customer = new JObject { ["id"] = id, ["name"] = "Meera " + id.Substring(0, 6), ["address"] = new JObject { ["phone"] = "95" + new Random().Next(10000000, 99999999) } };
            if (parts != null) customer.Merge(parts);
            company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", customer);
            return id;
        }

        private JObject Line(string item, double qty, double rate)
        {
            // amount and taxable are qty × rate, for example 2 × 670 = 1340; the unit and
            // warehouse are the defaults.
            return new JObject
            {
                ["id"] = NewId(), ["item"] = Id(item), ["qty"] = qty, ["rate"] = rate, ["amount"] = qty * rate, ["taxable"] = qty * rate, ["unit"] = Id(unit), ["warehouse"] = Id(warehouse),
            };
        }

        private string Customer()
        {
            string id = NewId();
            // A plain customer party.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=true", new JObject { ["id"] = id, ["name"] = "Buyer " + id.Substring(0, 6) });
            return id;
        }

        /// <summary>A sales document (bill or challan) of the line given to the customer, its lines to the Sales ledger.</summary>
        private JObject Sale(string customer, JObject line)
        {
            // PosBill gives the shape; the party replaces the POS customer, and category and
            // salesman are empty.
            JObject sale = PosBill(null, line);
            sale["party"] = Id(customer);
            sale["category"] = sale["salesman"] = new JObject();
            // line is the object inside the sale's item_detail, so setting its posting ledger here
            // changes the sale as well.
            line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1"));
            return sale;
        }

        /// <summary>The balance of the item's barcode (GetBarcodeBalance, every branch).</summary>
        private double BarcodeBalance(string item, string code)
        {
            // The warehouse is left empty; the rows of the code are summed, giving 0 if there are
            // none.
            return JArray.Parse(company.CallOk("ABDataService", "GetBarcodeBalance?item_ids=" + item + "&vid=&location_id=" + location + "&warehouse_id=")).Where(b => (string)b["barcode"] == code).Sum(b => (double)b["balance"]);
        }

        /// <summary>The item's stock in the default warehouse today.</summary>
        private double Balance(string item)
        {
            // Single fails if the item is not listed.
            JArray listed = JArray.Parse(company.CallOk("ABDataService", "ShortList_ItemWithBalance?vdate=" + today + "&location_id=" + location + "&warehouse_id=" + warehouse));
            return (double)listed.Single(i => (string)i["ID"] == item)["balance"];
        }

        /// <summary>A bill (or order) of one line from the default counter, for the POS customer given.</summary>
        private JObject PosBill(string customer, JObject line)
        {
            // The bill's totals are the line's amount, with no tax.
            double amount = (double)line["amount"];
            var bill = new JObject
            {
                ["id"] = NewId(), ["vdate"] = today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["counter"] = Id(counter), ["item_detail"] = new JArray(line),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = amount, ["bill_value"] = amount, ["bill_amount"] = amount },
            };
            // pos_party is set only when a customer is given.
            if (customer != null) bill["pos_party"] = Id(customer);
            return bill;
        }

        /// <summary>qty of the item bought at 50 from a new supplier (or the line given, from the vendor given) by a purchase invoice (or the vtype given), today (or on the date given); the document
        /// (refused with the message given, if any).</summary>
        private JObject Purchase(string item, double qty, JObject line = null, string vtype = "PurchaseInvoice", string vendor = null, string refusal = null, string vdate = null)
        {
            // When no vendor is given, a new one is made, with a billing address.
            if (vendor == null)
            {
                vendor = NewId();
                company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Vendor&is_new_mode=true", new JObject
                {
                    ["id"] = vendor, ["name"] = "Weaver " + vendor.Substring(0, 6), ["shipping_address_same"] = true, ["billing_address"] = new JObject { ["address"] = "2 Loom Lane", ["country"] = "IN" },
                });
            }
            // A line of the item at 50, unless a line is given.
            line = line ?? Line(item, qty, 50);
            // Each line, given or made, posts to Purchase.
            line["posting_gl"] = Id(company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase' limit 1"));
            double amount = (double)line["amount"];
            var bill = new JObject
            {
                ["id"] = NewId(), ["vdate"] = vdate ?? today, ["location"] = Id(location), ["warehouse"] = Id(warehouse), ["party"] = Id(vendor), ["item_detail"] = new JArray(line),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = amount, ["bill_value"] = amount, ["bill_amount"] = amount },
            };
            // Saved with Call rather than CallOk, so that a refusal can be checked.
            JObject answer = company.Call("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", bill);
            // With no refusal expected, ReturnCode must be 0; otherwise the message must contain
            // the refusal text. The answer is the failure message.
            Assert.True(refusal == null ? (int)answer["ReturnCode"] == 0 : ((string)answer["Message"]).Contains(refusal), answer.ToString());
            // The document as sent, refused or not.
            return bill;
        }

        /// <summary>A line of qty at 50 made from the first line of the document (of the type named).</summary>
        private JObject From(JObject document, string vtype, double qty)
        {
            // From takes the first line's item at rate 50.
            JObject line = Line((string)document["item_detail"][0]["item"]["id"], qty, 50);
            // The vtype name is parsed as AbMenuMaster, and the new line links to the document's
            // first line.
            line["parent"] = new JObject { ["vid"] = document["id"], ["vtype"] = (int)Enum.Parse(typeof(AbMenuMaster), vtype), ["detail_id"] = document["item_detail"][0]["id"] };
            return line;
        }
    }
}
