/*
 * Tests that drive the running host through a company fixture shared by the "Company" collection:
 * each test creates its own items, parties, warehouses and sub items with fresh GUID ids, saves or
 * imports documents, then reads the stock back through service endpoints and direct SQL. Line
 * builds a row at a fixed rate of 100, Invoice wraps a header around one such row plus any extra
 * rows and saves it as new, and Balance reads the default location and warehouse. Tests that
 * change the company inventory setup restore the saved option in a finally block so later tests in
 * the shared company see the original setting. Bring posts rows to ImportFromLANRERIA and returns
 * what the import sends back.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Documents that move stock, through the running host: their stock rows, the
    /// balance table beside them, and the balance operations and stock summary that read them;
    /// stock taken back when a document is cancelled, edited or deleted; a POS sale and a
    /// production by bill of materials; a barcode opening entered again (also where warehouses are
    /// not managed) and an item opening of two batches brought from LANRERIA entered again; the items, ledgers,
    /// parties and journals brought from LANRERIA.
    /// </summary>
    [Collection("Company")]
    public class StockJobsTests
    {
        /// <summary>
        /// Shared across the collection, so every row a test creates stays in the same company for
        /// later tests; the GUID suffixes on names keep lookups by name from matching another
        /// test's rows.
        /// </summary>
        private readonly CompanyFixture company;
        /// <summary>
        /// Read once in the constructor; xUnit builds a new instance for each test, so each test
        /// looks them up afresh. today, in yyyy-MM-dd form, is the vdate of every document and the
        /// date passed to every balance query.
        /// </summary>
        private readonly string location, warehouse, unit, today = DateTime.Today.ToString("yyyy-MM-dd");

        public StockJobsTests(CompanyFixture company)
        {
            this.company = company;
            // limit 1 takes a single row even if the company has several defaults. Balance, the
            // short lists and the batch queries all read this location and the warehouse below.
            location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            warehouse = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1");
            // Every line and every created item uses this NOS unit, so quantities go into stock
            // one for one with no conversion between units.
            unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
        }

        [Fact]
        public void Purchase_of_ten_and_sale_of_three_leave_seven_in_the_balances_and_the_stock_summary()
        {
            // The sale posts to the existing "Sales" ledger and the purchase to "Purchase"; both
            // are found by name through Ledger.
            string item = Item("Bolt"), ledger = Ledger("Sales");
            Invoice("PurchaseInvoice", Party("Supplier"), item, 10, Ledger("Purchase"));
            Invoice("SalesInvoice", Party("Customer"), item, 3, ledger);

            // Stock of 10 in and 3 out: 10 - 3 = 7, checked here and then through three more
            // readers of the same stock.
            Assert.Equal(7, Balance(item));
            // ShortList_ItemWithBalance filters by date, location and warehouse; Single fails the
            // test if the item is missing from the list or listed twice.
            JArray short_list = JArray.Parse(company.CallOk("ABDataService", "ShortList_ItemWithBalance?vdate=" + today + "&location_id=" + location + "&warehouse_id=" + warehouse));
            Assert.Equal(7, (double)short_list.Single(i => (string)i["ID"] == item)["balance"]);
            JArray analysis = JArray.Parse(company.CallOk("ABDataService", "GetItemAnalysis?item_id=" + item + "&vdate=" + today));
            // GetItemAnalysis returns description/value rows, and three of them are picked by
            // description in a fixed order, so the expected array lines up as in 10, out 3,
            // balance 7.
            Assert.Equal(new[] { 10.0, 3, 7 }, new[] { "Total In", "Total Out", "Item Balance" }.Select(d => (double)analysis.Single(r => (string)r["description"] == d)["value"]));

            // Only the period filters are switched on. A period from yesterday to today keeps
            // today's documents inside it and leaves no earlier movement, so received and issued
            // come only from this test's purchase and sale.
            var filter = new AbIReportFilter();
            filter.period_from.applicable = filter.period_to.applicable = true;
            filter.period_from.value = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            filter.period_to.value = today;
            // The report is chosen by the integer of its menu entry and filtered here to the one
            // row of this item.
            JToken summary = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_Stock_Summary_AE, filter)).Single(r => (string)r["item_id"] == item);
            Assert.Equal(new[] { 10.0, 3, 7 }, new[] { (double)summary["received"], (double)summary["issued"], (double)summary["closing"] });
        }

        [Fact]
        public void A_cancelled_edited_or_deleted_sale_gives_its_stock_back()
        {
            // A single customer and sales ledger are reused by the first sale and by the sale
            // saved again later.
            string item = Item("Nut"), customer = Party("Customer"), ledger = Ledger("Sales");
            Invoice("PurchaseInvoice", Party("Supplier"), item, 10, Ledger("Purchase"));
            AbIInvoice sale = Invoice("SalesInvoice", customer, item, 3, ledger);

            // The same URL is sent twice, so the second call repeats exactly the cancel that
            // already succeeded. voucher_no is left empty and the document is named by its id.
            string cancel = "CancelDocument?voucher_type=SalesInvoice&voucher_id=" + sale.id + "&voucher_no=&remark=wrong";
            company.CallOk("ABDataService", cancel);
            // Cancelling gives back the 3 sold, so the stock returns to the 10 purchased.
            Assert.Equal(10, Balance(item));
            JArray analysis = JArray.Parse(company.CallOk("ABDataService", "GetItemAnalysis?item_id=" + item + "&vdate=" + today));
            Assert.Equal(10, (double)analysis.Single(r => (string)r["description"] == "Item Balance")["value"]);
            // Cancelled once only.
            Assert.Equal((int)APIReturnCode.InvalidInputParameter, (int)company.Call("ABDataService", cancel)["ReturnCode"]);

            // A new sale with a new id takes 3 again: 10 - 3 = 7.
            sale = Invoice("SalesInvoice", customer, item, 3, ledger);
            Assert.Equal(7, Balance(item));
            // The same object is saved again with is_new_mode=false, so the stored sale with this
            // id is updated. Only the line quantity changes, and the header totals stay as they
            // were.
            sale.item_detail[0].qty = 4;
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=false", sale);
            // 10 - 4 = 6 shows the edited sale's stock replaced the old rows; added on top of them
            // it would read 3.
            Assert.Equal(6, Balance(item));
            // Deleting takes the sale's 4 out of the outward stock, so the balance is back at 10.
            company.CallOk("ABDataService", "Delete_Document?master_type=SalesInvoice&id=" + sale.id + "&remark=x");
            Assert.Equal(10, Balance(item));
        }

        [Fact]
        public void A_POS_sale_and_a_production_by_bill_of_materials_move_stock()
        {
            // Sheet is the raw material, bought 10 at the start; Box is the finished item and has
            // no stock before the production.
            string item = Item("Sheet"), finished = Item("Box");
            Invoice("PurchaseInvoice", Party("Supplier"), item, 10, Ledger("Purchase"));

            // The POS header is built by hand because Invoice makes an AbIInvoice; it uses the
            // same default location and warehouse.
            var pos = new AbIPOSInvoice { id = Guid.NewGuid().ToString(), vdate = today };
            pos.location.id = location; pos.warehouse.id = warehouse;
            // The POS sale is booked on the counter numbered 'Default'.
            pos.counter.id = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1");
            // Line(item, 2, null) is 2 × 100 = 200, so the taxable total, bill value and bill
            // amount are all 200, and the cash tender below settles exactly that.
            pos.document_billing_charges.taxable_total = pos.document_billing_charges.bill_value = pos.document_billing_charges.bill_amount = 200;
            pos.item_detail.Add(Line(item, 2, null));
            var tender = new AbITenderDetail { amount = 200 };
            tender.tender.id = company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'");
            pos.tender_detail.Add(tender);
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", pos);
            // The POS sale of 2 leaves 10 - 2 = 8.
            Assert.Equal(8, Balance(item));

            // One Box is produced from two Sheets. The raw material comes out of rm_warehouse and
            // the Box goes into finish_warehouse, both set to the default warehouse that Balance
            // reads.
            var production = new ABIBomProduction { id = Guid.NewGuid().ToString(), vdate = today, finish_produced_qty = 1 };
            production.location.id = location; production.rm_warehouse.id = warehouse;
            production.finish_item.id = finished; production.finish_warehouse.id = warehouse;
            production.item_detail.Add(Line(item, 2, null));
            company.CallOk("ABDataService", "SaveUpdate_BOMBasedProduction?vtype=BomProduction&is_new_mode=true", production);
            // The two Sheets consumed leave 8 - 2 = 6, and the single Box produced stands at 1.
            Assert.Equal(6, Balance(item));
            Assert.Equal(1, Balance(finished));
        }

        [Fact]
        public void A_barcode_opening_entered_again_replaces_the_earlier_one_in_the_balances()
        {
            // The import names the item by the name Item built, "Shirt " plus the first six
            // characters of the id, so the rows resolve to this item.
            string item = Item("Shirt");
            // The opening is imported twice for the same item and barcode, first 4 and then 7.
            // JValue wraps the row array's JSON text, so the body sent is a JSON string holding
            // the array.
            foreach (string qty in new[] { "4", "7" })
            {
                company.CallOk("ABImportService", "Import_Transaction?vtype=OPENING_STOCK_BARCODE&format=&from_date=&to_date=", new JValue(new JArray(
                    new JObject { ["Item"] = "Shirt " + item.Substring(0, 6), ["Qty"] = qty, ["Rate"] = "300", ["Barcode"] = "SH" + item.Substring(0, 8) }).ToString()));
            }
            // 7 rather than 4 + 7 = 11 shows the second opening replaced the first.
            Assert.Equal(7, Balance(item));
            JArray short_list = JArray.Parse(company.CallOk("ABDataService", "ShortList_ItemWithBalance?vdate=" + today + "&location_id=" + location + "&warehouse_id=" + warehouse));
            Assert.Equal(7, (double)short_list.Single(i => (string)i["ID"] == item)["balance"]);
        }

        [Fact]
        public void A_barcode_opening_of_one_warehouse_entered_again_without_warehouses_managed_keeps_the_balances_of_its_stock()
        {
            // annex is a second warehouse, named in the jeans row of the opening. setup is the URL
            // that reads the company inventory setup.
            string shirt = Item("Shirt"), jeans = Item("Jeans"), annex = Guid.NewGuid().ToString(), setup = "Display_CompanyInventorySetup?company_id=" + company.CompanyId;
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = annex, ["name"] = "Annex " + annex.Substring(0, 6) });
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", setup));
            // The current option is kept so the finally block can put it back.
            int option = (int)inventory["manage_warehouse_option"];
            // Writes the whole setup object back with only manage_warehouse_option changed, so the
            // other settings are saved again as they were read.
            Action<int> manage = value =>
            {
                inventory["manage_warehouse_option"] = value;
                company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, inventory);
            };
            try
            {
                // Warehouses are not managed while the three openings are imported.
                manage((int)ABWarehouseOption.None);
                // Shirt 4 with no warehouse, jeans 6 in the annex, then shirt 7 again: the jeans
                // row comes between the two shirt openings.
                foreach (var opening in new[] { new { item = shirt, qty = "4", place = "" }, new { item = jeans, qty = "6", place = "Annex " + annex.Substring(0, 6) }, new { item = shirt, qty = "7", place = "" } })
                {
                    // The item name is read back from mst_item because Item added an id suffix.
                    // The barcode is the first ten characters of the item id, so shirt and jeans
                    // get different barcodes.
                    company.CallOk("ABImportService", "Import_Transaction?vtype=OPENING_STOCK_BARCODE&format=&from_date=&to_date=", new JValue(new JArray(new JObject { ["Item"] = company.Scalar(
                        "select name from mst_item where id = '" + opening.item + "'"), ["Qty"] = opening.qty, ["Rate"] = "300", ["Barcode"] = opening.item.Substring(0, 10), ["Warehouse"] = opening.place }).ToString()));
                }
                // Shirt stands at 7, the second opening, rather than 4 + 7.
                Assert.Equal(7, Balance(shirt));
            }
            finally
            {
                manage(option);
            }
        }

        [Fact]
        public void A_batch_bought_and_sold_on_a_line_of_a_second_warehouse_stands_in_that_warehouse()
        {
            // Same setup as the test above: a new annex warehouse, and the inventory setup read so
            // its option can be restored.
            string item = Item("Amoxil"), annex = Guid.NewGuid().ToString(), setup = "Display_CompanyInventorySetup?company_id=" + company.CompanyId;
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = annex, ["name"] = "Annex " + annex.Substring(0, 6) });
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", setup));
            int option = (int)inventory["manage_warehouse_option"];
            Action<int> manage = value =>
            {
                inventory["manage_warehouse_option"] = value;
                company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, inventory);
            };
            // Builds a line for the annex in batch AMX-02 whose batch quantity equals the line
            // quantity, on top of the default line from Line.
            Func<double, string, AbItemDetail> annexed = (qty, ledger) =>
            {
                AbItemDetail line = Line(item, qty, ledger);
                line.warehouse.id = annex; line.batch_detail.batch_no = "AMX-02"; line.batch_detail.batch_qty = qty;
                return line;
            };
            try
            {
                // Headers in the default warehouse: a line of batch AMX-02 bought (12) and then sold (5) in the annex.
                manage((int)ABWarehouseOption.ALLOW_TO_CHANGE_WAREHOUSE__ROW_WISE);
                // The header line of 20 has no batch and stays in the default warehouse. The
                // header total is 20 × 100 + 1200 from the annex line = 3200.
                Invoice("PurchaseInvoice", Party("Supplier"), item, 20, Ledger("Purchase"), annexed(12, Ledger("Purchase")));
                // The sale takes 1 from the default warehouse and 5 of AMX-02 from the annex.
                Invoice("SalesInvoice", Party("Customer"), item, 1, Ledger("Sales"), annexed(5, Ledger("Sales")));
                // Lists each batch of the item in one warehouse as "batch|balance", joined by
                // commas. The ?? "[]" turns a null response into an empty list.
                Func<string, string> batches = place => string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + item + "&sub_item_id=&vid=&location_id=" +
                    location + "&warehouse_id=" + place) ?? "[]").Select(b => (string)b["batch_no"] + "|" + (double)b["balance"]));
                // The annex holds AMX-02 at 12 - 5 = 7. The default warehouse lists no batch
                // because its lines carried none.
                Assert.Equal("AMX-02|7;", batches(annex) + ";" + batches(warehouse));
            }
            finally
            {
                manage(option);
            }
        }

        [Fact]
        public void A_batch_received_on_a_material_receipt_line_of_a_second_warehouse_stands_in_that_warehouse_and_a_material_issue_takes_it_out()
        {
            // Satpur is a new warehouse that receives the batch line.
            string item = Item("Forest Honey"), satpur = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = satpur, ["name"] = "Satpur " + satpur.Substring(0, 6) });
            AbItemDetail line = Line(item, 20, null), issue = Line(item, 5, null);
            line.warehouse.id = issue.warehouse.id = satpur; line.batch_detail.batch_no = issue.batch_detail.batch_no = "FH-31"; line.batch_detail.batch_qty = 20; issue.batch_detail.batch_qty = 5;
            // The material receipt has no party and no ledger. Invoice still adds its own
            // default-warehouse line of 1 ahead of the Satpur line.
            Invoice("MaterialReceipt", null, item, 1, null, line);
            Func<string, string> batches = place => string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + item + "&sub_item_id=&vid=&location_id=" +
                location + "&warehouse_id=" + place) ?? "[]").Select(b => (string)b["batch_no"] + "|" + (double)b["balance"]));
            // Before, the batch stood in the header's (default) warehouse, away from the line's stock: ";FH-31|20".
            Assert.Equal("FH-31|20;", batches(satpur) + ";" + batches(warehouse));
            // Saved under the vtype tr_production_adjustment_out, and again with Invoice's extra
            // default-warehouse line of 1.
            Invoice("tr_production_adjustment_out", null, item, 1, null, issue);
            // Before, 'FH-31|25;': the issue's batch was kept as a receipt (the line's ri_tag as sent), while its stock went out.
            Assert.Equal("FH-31|15;", batches(satpur) + ";" + batches(warehouse));
        }

        [Fact]
        public void A_barcode_opening_of_rows_naming_sub_items_puts_each_row_under_its_sub_item()
        {
            // The import names the item by the name Item built. The XL sub item's id is kept for
            // the barcode lookup at the end.
            string item = Item("Shirt"), name = "Shirt " + item.Substring(0, 6), xl = Guid.NewGuid().ToString();
            foreach (string size in new[] { "M", "XL" })
            {
                company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = size == "XL" ? xl : Guid.NewGuid().ToString(), ["name"] = size, ["item_id"] = item });
            }
            // One import carries two rows of the same item that differ only in sub item, quantity,
            // rate and barcode.
            company.CallOk("ABImportService", "Import_Transaction?vtype=OPENING_STOCK_BARCODE&format=&from_date=&to_date=", new JValue(new JArray(
                new JObject { ["Item"] = name, ["SubItem"] = "M", ["Qty"] = "5", ["Rate"] = "300", ["Barcode"] = "M" + item.Substring(0, 8) },
                new JObject { ["Item"] = name, ["SubItem"] = "XL", ["Qty"] = "3", ["Rate"] = "350", ["Barcode"] = "X" + item.Substring(0, 8) }).ToString()));
            // Each et_stock row of the item is shown as the sub item name and its quantity as
            // stored, six decimals, ordered by name: M holds 5 and XL holds 3.
            Assert.Equal("M 5.000000,XL 3.000000", company.Scalar("select group_concat(concat_ws(' ', u.name, s.qty) order by u.name) from et_stock s " +
                " left join mst_sub_item u on u.id = s.sub_item_id where s.item_id = '" + item + "'"));
            // The XL barcode scanned on a sale is the XL sub item's.
            Assert.Equal(xl, (string)JArray.Parse(company.CallOk("ABDataService", "GetLookupInfo?vtype=" + (int)AbMenuMaster.Sales + "&location_id=" + location + "&warehouse_id=" + warehouse +
                "&vdate=" + today + "&vid=&party_id=&is_return=false&parent_document_id=&payment_stage=None&lookup_value=X" + item.Substring(0, 8)))[0]["sub_item_id"]);
        }

        [Fact]
        public void An_item_opening_of_two_batches_brought_from_LANRERIA_keeps_both_and_entered_again_replaces_the_earlier_one()
        {
            // The old id starts with "M" and is later used to find the item through
            // lanreria_mdb_id.
            string old_id = "M" + Guid.NewGuid().ToString().Substring(0, 8);
            // The item row has no GST classification; the opening rows name the item only by this
            // old id.
            Bring("ITEM_MASTER_IMPORT_LANRERIA", LanreriaItem(old_id, ""));
            // Imported twice: B1 is 5 and then 8, and B2 is 3 both times.
            foreach (string qty in new[] { "5", "8" })
            {
                // Description carries the batch number, and SQty and PQty are equal because the
                // stock-to-pack conversion factor is 1.
                Bring("TRANSACTION_STOCK_OPENING", new[] { new[] { "B1", qty }, new[] { "B2", "3" } }.Select(b => new JObject { ["ItemID"] = old_id, ["SQty"] = b[1], ["PQty"] = b[1],
                    ["ItemStockUnits"] = "NOS", ["ItemConversionFactorStockVsPack"] = "1", ["MediSRate"] = "20", ["Description"] = b[0], ["ExpDate"] = "", ["MfgDate"] = "" }).ToArray());
            }
            // The import gives the item a new id, found back through the old id.
            string item = company.Scalar("select id from mst_item where company_id = @c and lanreria_mdb_id = '" + old_id + "'");
            // 8 + 3 = 11, not 5 + 3 + 8 + 3 = 19, so the second opening replaced the first as a
            // whole.
            Assert.Equal(11, Balance(item));
            // The batch list is sorted so the check does not depend on the order the service
            // returns. After that, the query below trims trailing zeros and the dot, so 165.000000
            // reads 165: 11 × 15 = 165 in et_stock and once on each side, debit 0 and credit 1, of
            // the Opening Stock entries for this location and warehouse.
            Assert.Equal(new[] { "B1|8", "B2|3" }, JArray.Parse(company.CallOk("ABDataService", "GetBatchDetailBalance?item_id=" + item + "&sub_item_id=&vid=&location_id=" + location +
                "&warehouse_id=" + warehouse)).Select(b => (string)b["batch_no"] + "|" + (double)b["balance"]).OrderBy(b => b));
            // Valued at three quarters of the sale rate (15 a piece), in the stock and the Opening Stock ledger (before, 0 and nothing posted).
            Assert.Equal("165|0:165|1:165", company.Scalar("select concat(trim(trailing '.' from trim(trailing '0' from s.amount)), '|', (select group_concat(concat(t.debit_credit, ':', " +
                " trim(trailing '.' from trim(trailing '0' from t.amount))) order by t.debit_credit separator '|') from et_transaction_master t where t.company_id = @c and t.vtype = " +
                (int)AbMenuMaster.OpeningStock + " and t.branch_id = '" + location + "' and t.detail_id = '" + warehouse + "')) from et_stock s where s.item_id = '" + item + "'"));
        }

        [Fact]
        public void An_item_brought_from_LANRERIA_takes_the_tax_code_its_class_names_and_none_for_no_class()
        {
            // The name of a tax code with rate 18 is sent as the GST classification, so the import
            // has to find the code by that name.
            string old_id = Guid.NewGuid().ToString().Substring(0, 8), tax = company.Scalar("select name from mst_tax_code where company_id = @c and rate = 18 limit 1");
            // Two items in one import: "T" names the tax code and "N" names none.
            Bring("ITEM_MASTER_IMPORT_LANRERIA", LanreriaItem("T" + old_id, tax), LanreriaItem("N" + old_id, ""));
            // max() folds the two joined items into one row, and ifnull turns their empty values
            // into ''. The expected string is the T item's tax code name, a bar, and nothing at
            // all from the N item's classification and tax.
            Assert.Equal(tax + "|", company.Scalar("select concat(ifnull(max(t.name), ''), '|', ifnull(max(n.gst_classification_id), ''), ifnull(max(n.vat_tax_id), '')) from mst_item i " +
                " left join mst_tax_code t on t.id = i.vat_tax_id join mst_item n on n.lanreria_mdb_id = 'N" + old_id + "' where i.lanreria_mdb_id = 'T" + old_id + "'"));
            // A row of a group the company has not is not saved and stands in the fail table (before, the import had none).
            Assert.Contains("Item group cannot be left blank", Bring("ITEM_MASTER_IMPORT_LANRERIA", new JObject(LanreriaItem("G" + old_id, "")) { ["SubGroupName"] = "No group " + old_id }));
        }

        [Fact]
        public void A_journal_brought_from_LANRERIA_is_posted_on_the_ledger_and_party_brought_before_it()
        {
            // Ledger L, party P and the journal rows all share this suffix, so the journal can
            // name the ledger and party by their old ids.
            string old_id = Guid.NewGuid().ToString().Substring(0, 8);
            // Creates the ledger "Rent …" with the old id "L" + old_id.
            Bring("LEDGER_MASTER_IMPORT_LANRERIA", LanreriaLedger(old_id, ""));
            Bring("PARTY_MASTER_MDB", LanreriaParty("P" + old_id));
            // The debit side (DebitCredit 0) of 500 on the imported Rent ledger, with no party.
            var rent = new JObject { ["TransactionID"] = old_id, ["VoucherType"] = "JV", ["Prefix"] = "", ["VoucherNo"] = "1", ["Suffix"] = "", ["VoucherDate"] = today, ["Amount"] = "500",
                ["ChequeNo"] = "", ["DebitCredit"] = "0", ["AccountsLedgerID"] = "L" + old_id, ["AccountsCVID"] = "", ["Narration"] = "rent " + old_id, ["CashBankID"] = "0" };
            // DeepClone gives a separate row, so changing the tenant side leaves rent as it was.
            var tenant = (JObject)rent.DeepClone();
            // The credit side names a receivable ledger plus the party, and both rows share the
            // TransactionID that makes them one journal.
            tenant["DebitCredit"] = "1"; tenant["AccountsLedgerID"] = "DefaultAccountsReceivable"; tenant["AccountsCVID"] = "P" + old_id;
            Bring("JOURNAL_VOUCHER", rent, tenant);
            // Both postings are found by the narration, stored as the remark. The party name is
            // shown where the row has a party, and the ledger name otherwise: debit on Rent,
            // credit on Tenant.
            Assert.Equal("0 Rent " + old_id + "|1 Tenant P" + old_id, company.Scalar("select group_concat(t.debit_credit, ' ', ifnull(p.name, l.name) order by t.debit_credit separator '|') " +
                " from et_transaction_master t join mst_ledger l on l.id = t.gl_id left join mst_party p on p.id = t.party_id where t.company_id = @c and t.remark = 'rent " + old_id + "'"));
        }

        [Fact]
        public void Parties_brought_from_LANRERIA_are_offered_among_the_customers_and_the_vendors()
        {
            string old_id = Guid.NewGuid().ToString().Substring(0, 8);
            // The two parties come in through two different master types of the same import.
            Bring("PARTY_MASTER_MDB", LanreriaParty("C" + old_id));
            Bring("PARTY_MASTER_IMPORT_LANRERIA", LanreriaParty("V" + old_id));
            // The customer list must offer the party from PARTY_MASTER_MDB, and the vendor list
            // the party from PARTY_MASTER_IMPORT_LANRERIA.
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=Customer&new_id=&master_type=SLD_HOMEPAGE")), p => (string)p["name"] == "Tenant C" + old_id);
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "ShortList?master_list_type=Vendor&new_id=&master_type=SLD_HOMEPAGE")), p => (string)p["name"] == "Tenant V" + old_id);
        }

        [Fact]
        public void A_ledger_and_a_party_brought_from_LANRERIA_keep_their_old_ids_when_saved_from_their_forms()
        {
            string old_id = Guid.NewGuid().ToString().Substring(0, 8);
            Bring("LEDGER_MASTER_IMPORT_LANRERIA", LanreriaLedger(old_id, ""));
            Bring("PARTY_MASTER_MDB", LanreriaParty("P" + old_id));
            // The new ids are found through the old ids the import stored.
            string ledger = company.Scalar("select id from mst_ledger where company_id = @c and lanreria_mdb_id = 'L" + old_id + "'"),
                party = company.Scalar("select id from mst_party where company_id = @c and lanreria_mdb_id = 'P" + old_id + "'");
            // Each record is read from its form endpoint and saved back unchanged, a round trip
            // through the edit path.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=false", JObject.Parse(company.CallOk("ABDataService", "Display_Ledger?id=" + ledger)));
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=Customer&is_new_mode=false", JObject.Parse(company.CallOk("ABDataService", "Display_Party?master_type=Customer&id=" + party)));
            // Both old ids are still stored after the save.
            Assert.Equal("L" + old_id + " P" + old_id, company.Scalar("select concat_ws(' ', l.lanreria_mdb_id, p.lanreria_mdb_id) from mst_ledger l, mst_party p where l.id = '" + ledger + "' and p.id = '" + party + "'"));
        }

        [Fact]
        public void A_sub_ledger_brought_from_LANRERIA_is_saved_under_its_ledger()
        {
            string old_id = Guid.NewGuid().ToString().Substring(0, 8);
            // A non-empty sub ledger name makes the import create "Ravi …" as well as "Rent …".
            Bring("LEDGER_MASTER_IMPORT_LANRERIA", LanreriaLedger(old_id, "Ravi " + old_id));
            // The sub ledger's under_ledger_id points at the Rent ledger created by the same row.
            Assert.Equal("Rent " + old_id, company.Scalar("select p.name from mst_ledger l join mst_ledger p on p.id = l.under_ledger_id where l.company_id = @c and l.name = 'Ravi " + old_id + "'"));
        }

        /// <summary>Rows brought from LANRERIA through ImportFromLANRERIA, which must succeed; its fail table.</summary>
        private string Bring(string master_type, params JObject[] rows)
        {
            // The rows travel as JSON text inside a JSON string, as in the barcode imports. CallOk
            // fails the test if the call does not succeed, and its text is returned for checks
            // such as the item group message.
            return company.CallOk("ABImportService", "ImportFromLANRERIA?master_type=" + master_type + "&import_type=IMPORT_LANRERIA", new JValue(new JArray(rows).ToString()));
        }

        /// <summary>A LANRERIA item row of the old id (its name "Syrup " and the id) and GST classification given.</summary>
        private static JObject LanreriaItem(string old_id, string gst_classification)
        {
            // ItemCode equals the old id, and the empty SubGroupName leaves the group to the
            // import. This item has one unit, NOS, and a factor of 1.
            return new JObject { ["ItemID"] = old_id, ["ItemDescription"] = "Syrup " + old_id, ["SubGroupName"] = "", ["ItemCode"] = old_id, ["GSTClassification"] = gst_classification,
                ["TarrifHeading"] = "", ["PackApplicable"] = "0", ["ItemStockUnits"] = "NOS", ["ItemConversionFactorStockVsPack"] = "1", ["ItemType"] = "0", ["batch_applicable"] = "0" };
        }

        /// <summary>A LANRERIA ledger row "Rent " of the old id "L" and the id (under the group "Default"), with the sub ledger named if any.</summary>
        private JObject LanreriaLedger(string old_id, string sub_ledger)
        {
            // SubLedgerID is always "S" + old id, and it only matters when sub_ledger is not
            // empty.
            return new JObject { ["LedgerID"] = "L" + old_id, ["LedgerName"] = "Rent " + old_id, ["AccountsType"] = "2", ["SubLedgerName"] = sub_ledger, ["SubLedgerID"] = "S" + old_id };
        }

        /// <summary>A LANRERIA party row "Tenant " and the old id given, with no ledger, address or sub party.</summary>
        private static JObject LanreriaParty(string old_id)
        {
            // CreditLimit is "0", and the empty ledger and address fields leave those to the
            // import.
            return new JObject { ["PartyID"] = old_id, ["PartyName"] = "Tenant " + old_id, ["LedgerName"] = "", ["Address1"] = "", ["Address2"] = "", ["Address3"] = "", ["Pan"] = "",
                ["CreditLimit"] = "0", ["SubPartyName"] = "", ["SubPartyID"] = "" };
        }

        /// <summary>The item's stock in the location and warehouse (GetItemBalanceForList).</summary>
        private double Balance(string item)
        {
            // Reads every item's balance for the default location and warehouse. Single fails if
            // the item has no row or more than one.
            JArray rows = JArray.Parse(company.CallOk("ABDataService", "GetItemBalanceForList?branch_id=" + location + "&warehouse_id=" + warehouse));
            return (double)rows.Single(r => (string)r["item_id"] == item)["balance"];
        }

        /// <summary>
        /// party and ledger may be null, as for the material documents. Any extra rows follow the
        /// first row, and the object is returned so a test can change it and save it again under
        /// the same id.
        /// </summary>
        private AbIInvoice Invoice(string vtype, string party, string item, double qty, string ledger, params AbItemDetail[] more)
        {
            var invoice = new AbIInvoice { id = Guid.NewGuid().ToString(), vdate = today };
            invoice.party.id = party; invoice.location.id = location; invoice.warehouse.id = warehouse;
            // The header totals are the first line's qty × 100 plus the amounts of the extra rows,
            // so the taxable total, bill value and bill amount agree with the lines. For example,
            // 3 sold gives 300.
            invoice.document_billing_charges.taxable_total = invoice.document_billing_charges.bill_value = invoice.document_billing_charges.bill_amount = qty * 100 + more.Sum(l => l.amount);
            invoice.item_detail.Add(Line(item, qty, ledger));
            invoice.item_detail.AddRange(more);
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", invoice);
            return invoice;
        }

        private AbItemDetail Line(string item, double qty, string ledger)
        {
            // Rate 100 with no tax: qty 2 gives amount and taxable 200. The default warehouse is
            // set here, and callers may change it afterwards.
            var line = new AbItemDetail { id = Guid.NewGuid().ToString(), qty = qty, rate = 100, amount = qty * 100, taxable = qty * 100 };
            line.item.id = item; line.unit.id = unit; line.warehouse.id = warehouse;
            // With no ledger, posting_gl keeps its id unset.
            if (ledger != null) line.posting_gl.id = ledger;
            return line;
        }

        private string Item(string name)
        {
            string id = Guid.NewGuid().ToString();
            // The name is given the first six characters of the id so names stay unique in the
            // shared company; tests rebuild the name from the id this way. The item takes the
            // first item group found.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = id, name = name + " " + id.Substring(0, 6), stock_unit_id = unit,
                item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            return id;
        }

        private string Party(string kind)
        {
            string id = Guid.NewGuid().ToString();
            // kind is both the master type sent to the service and the start of the name. The
            // billing address is the minimum given, and the shipping address is marked the same as
            // the billing one.
            company.CallOk("ABDataService", "SaveUpdate_Party?master_type=" + kind + "&is_new_mode=true", new AbIPartyMaster { id = id, name = kind + " " + id.Substring(0, 6),
                shipping_address_same = true, billing_address = new ABAddressInfo { address = "1 Mill Road", country = "IN" } });
            return id;
        }

        private string Ledger(string name)
        {
            // Finds a ledger the company already has, by its exact name.
            return company.Scalar("select id from mst_ledger where company_id = @c and name = '" + name + "'");
        }
    }
}
