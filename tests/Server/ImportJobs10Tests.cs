/*
 * Drives the import service end to end through the running host by way of a CompanyFixture. Each
 * test downloads import formats, or posts sheets as JSON text to Import_Master, Import_Transaction
 * and the column-mapping calls, then reads back what was stored with company.Scalar or a
 * data-service call. Most tests mint a six-character tag so the masters and documents they create
 * can be told apart from those of other tests in the same company. Helpers build the masters a
 * sheet names (ServiceItemAndCustomer, GoodsItemAndVendor), a one-line invoice row (Line), a saved
 * mapping with its sheet (Mapping) and the import call itself (ImportedSale). Tests that change
 * company setup put it back in a finally block, and a second class runs the period split on a
 * fixture of its own.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Server
{
    /// <summary>Import formats and saved column mappings, imported parties' cities, opening stock and fixed asset openings and the other import-side jobs (a company's queries traced), through the running host;
    /// an imported line's unit, salesman, project and TDS section where it names none, an imported cash sale.</summary>
    [Collection("Company")]
    public class ImportJobs10Tests
    {
        private readonly CompanyFixture company;

        /// <summary>
        /// xUnit passes in the fixture of the "Company" collection, so what one test writes stays
        /// in the company for the next. Names therefore carry a random tag.
        /// </summary>
        public ImportJobs10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Decodes the base64 text into bytes, opens them as a zip (an xlsx file) and returns the
        /// whole XML text of the first worksheet, not only its first row. Callers search that text
        /// for a header cell written as an inline string, "&lt;t&gt;column&lt;/t&gt;". Both readers
        /// are disposed once the text is read.
        /// </summary>
        private static string FirstRow(string base64)
        {
            // If the archive has no such entry, GetEntry returns null and the Open call throws, so
            // the test fails there.
            using (var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String(base64))))
            using (var sheet = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
                return sheet.ReadToEnd();
        }

        [Fact]
        public void The_supplier_item_and_ledger_import_formats_are_handed_out()
        {
            // CallOk answers with a JSON string that holds the base64 file. JToken.Parse turns it
            // into a string token, and ToString gives its bare text. An empty format parameter
            // asks for the built-in format of the master type.
            Assert.Contains("<t>billing_city</t>", FirstRow(JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=Vendor&format=")).ToString()));
            // The item format must offer a stock_unit column, the column the item rows further
            // down fill.
            Assert.Contains("<t>stock_unit</t>", FirstRow(JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=Item&format=")).ToString()));
            // The ledger format uses its own capitalised headers, such as LedgerName, which the
            // ledger imports below use as keys.
            Assert.Contains("<t>LedgerName</t>", FirstRow(JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=Ledger&format=")).ToString()));
        }

        [Fact]
        public void Customers_imported_with_billing_cities_are_stored_with_the_city_masters_of_those_names()
        {
            // Takes the first six hex digits of a new Guid, since the "N" format drops the
            // hyphens. The names built from it are unlikely to clash with names from earlier runs
            // in the same company.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // The sheet is a JSON array of row objects keyed by column header, the shape every
            // import call in this class takes.
            var rows = new JArray();
            // Nashik is named twice, so a second party naming a city already used in the same
            // sheet is checked too. Each party name ends with its row index, read from rows.Count
            // before the row is added: 0, 1, 2.
            foreach (string city in new[] { "Nashik", "Pune", "Nashik" })
                rows.Add(new JObject { ["name"] = "City " + tag + " " + rows.Count, ["billing_city"] = city, ["billing_state"] = "Maharashtra", ["billing_country"] = "IN" });

            // The sheet is sent as one JSON string wrapped in a JValue. Call returns the whole
            // answer and does not stop on an error code, so the message can be compared.
            JObject answer = company.Call("ABImportService", "Import_Master?master_type=Customer&format=", new JValue(rows.ToString()));
            // The message counts the rows saved: all three here.
            Assert.Equal("Customer Import Result: Success 3", (string)answer["Message"]);
            // Each party is joined to its billing city, and that city to a state named
            // Maharashtra. A city linked to a state of any other name gives null, and the
            // comparison fails.
            foreach (int i in new[] { 0, 1, 2 })
                Assert.Equal((string)rows[i]["billing_city"], company.Scalar("select c.name from mst_party p join mst_city c on c.id = p.billing_city_id " +
                    " join mst_state s on s.id = c.state_id and s.name = 'Maharashtra' where p.company_id = @c and p.name = 'City " + tag + " " + i + "'"));
        }

        [Fact]
        public void A_customer_imported_in_its_format_keeps_its_territory_category_credit_limit_udf_ledger_and_GST_date()
        {
            // The ids are chosen here so the displayed party can be compared with them. Only the
            // tag is used in names.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), ledger = Guid.NewGuid().ToString(), territory = Guid.NewGuid().ToString(), category = Guid.NewGuid().ToString();
            // The ledger is placed under Sundry Debtors, so the customer row can name it as its
            // under_ledger.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = ledger, ["name"] = "Debtors " + tag,
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Sundry Debtors'") });
            company.CallOk("ABDataService", "SaveUpdate_Territory?is_new_mode=true", new JObject { ["id"] = territory, ["name"] = "West " + tag });
            // The category is saved as a customer category, the kind the customer row's
            // party_category must be looked up in.
            company.CallOk("ABDataService", "SaveUpdate_PartyCategory?master_type=CustomerCategory&is_new_mode=true", new JObject { ["id"] = category, ["name"] = "Chain " + tag });
            // Every master is named by text in the row (territory, category, ledger), so the
            // import has to find each one among the masters just saved. GSTEffectiveFrom is
            // written day first.
            var rows = new JArray(new JObject { ["name"] = "Sai " + tag, ["territory"] = "West " + tag, ["party_category"] = "Chain " + tag, ["credit_limit"] = "50000", ["udf1"] = "Blue", ["under_ledger"] = "Debtors " + tag, ["GSTEffectiveFrom"] = "25/04/2026" });
            Assert.Equal("Customer Import Result: Success 1", (string)company.Call("ABImportService", "Import_Master?master_type=Customer&format=", new JValue(rows.ToString()))["Message"]);
            // The party's id is found by its tagged name, then the party is read back through
            // Display_Party, not straight from the table.
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Party?master_type=Customer&id=" + company.Scalar("select id from mst_party where company_id = @c and name = 'Sai " + tag + "'")));
            // The display fields are joined with spaces: the territory and category ids saved
            // above, the credit limit, the first user field, the ledger id and the GST date. For
            // example, "25/04/2026" is expected back as 2026-04-25 at midnight.
            Assert.Equal(territory + " " + category + " 50000 Blue " + ledger + " 2026-04-25 00:00:00", string.Join(" ", shown["territory_id"], shown["party_category_id"], shown["credit_limit"], shown["udf_list"][0], shown["under_ledger_id"], shown["gst_effective_from"]));
        }

        [Fact]
        public void Items_and_ledgers_are_imported_from_their_formats()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // Two items in one sheet, neither naming a group. The second is checked, so a row
            // after the first is also shown to be stored.
            var items = new JArray(new JObject { ["name"] = "Rusk " + tag + " 200g", ["code"] = "R" + tag + "A", ["stock_unit"] = "NOS", ["sales_rate"] = "40" },
                new JObject { ["name"] = "Rusk " + tag + " 300g", ["code"] = "R" + tag + "B", ["stock_unit"] = "NOS", ["sales_rate"] = "55" });
            // The item import's message uses "Item" for the kind.
            Assert.Equal("Item Import Result: Success 2", (string)company.Call("ABImportService", "Import_Master?master_type=Item&format=", new JValue(items.ToString()))["Message"]);
            // An item without a group is expected under the group named Default whose master_type
            // is the item-group menu number. The rate is kept to six decimals, so 55 becomes
            // 55.000000.
            Assert.Equal("R" + tag + "B 55.000000 Default " + (int)AbMenuMaster.ItemGroup, company.Scalar("select concat_ws(' ', i.code, i.sales_rate, g.name, g.master_type) from mst_item i " +
                " join mst_item_group g on g.id = i.group_id where i.company_id = @c and i.name = 'Rusk " + tag + " 300g'"));

            // Rows use the ledger format's headers (LedgerID, LedgerName, AccountsType), and no
            // row names a ledger group.
            var ledgers = new JArray(new JObject { ["LedgerID"] = "1", ["LedgerName"] = "Canteen " + tag, ["AccountsType"] = "2" },
                new JObject { ["LedgerID"] = "2", ["LedgerName"] = "Uniforms " + tag, ["AccountsType"] = "2" });
            // The ledger import's message uses the kind "GL Ledger".
            Assert.Equal("GL Ledger Import Result: Success 2", (string)company.Call("ABImportService", "Import_Master?master_type=Ledger&format=", new JValue(ledgers.ToString()))["Message"]);
            // With no group in its row, the second ledger is expected under the ledger group named
            // Default.
            Assert.Equal("Default", company.Scalar("select g.name from mst_ledger l join mst_ledger_group g on g.id = l.under_ledger_group_id where l.company_id = @c and l.name = 'Uniforms " + tag + "'"));
        }

        [Fact]
        public void An_item_imported_under_a_group_named_as_an_asset_group_goes_under_the_item_group()
        {
            // As "Default" names both an item group and an asset group of a new company; the asset group's id sorts first.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), asset_group = "00000000" + Guid.NewGuid().ToString().Substring(8), group = "ffffffff" + Guid.NewGuid().ToString().Substring(8);
            // The asset group and the item group are given one name. Their ids are built so the
            // asset group's sorts first, so a lookup by name that takes the first id it finds
            // would pick the asset group.
            company.CallOk("ABDataService", "SaveUpdate_AssetItemGroup?is_new_mode=true", new JObject { ["id"] = asset_group, ["name"] = "Teas " + tag });
            company.CallOk("ABDataService", "SaveUpdate_ItemGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Teas " + tag });
            // The row names its group only by that shared name.
            var items = new JArray(new JObject { ["name"] = "Darjeeling " + tag, ["group"] = "Teas " + tag, ["stock_unit"] = "NOS", ["sales_rate"] = "220" });
            Assert.Equal("Item Import Result: Success 1", (string)company.Call("ABImportService", "Import_Master?master_type=Item&format=", new JValue(items.ToString()))["Message"]);
            // The item must carry the item group's id, not the asset group's.
            Assert.Equal(group, company.Scalar("select group_id from mst_item where company_id = @c and name = 'Darjeeling " + tag + "'"));
        }

        [Fact]
        public void Opening_stock_with_batches_and_fixed_asset_openings_are_imported_from_their_formats_a_row_of_no_item_reported()
        {
            // GoodsItemAndVendor makes the goods item "Linen roll " + tag. No item named "Glue " +
            // tag exists, so the third row is meant to fail.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = GoodsItemAndVendor(tag), group = Guid.NewGuid().ToString(), asset = Guid.NewGuid().ToString();
            // Two batches of one item: 25 at 10 (250) and 15 at 12 (180). Only the first has an
            // expiry date, written day first.
            var rows = new JArray(new JObject { ["Item"] = "Linen roll " + tag, ["Qty"] = "25", ["Rate"] = "10", ["batch_no"] = "PB-01", ["batch_expiry_date"] = "31/12/2027" },
                new JObject { ["Item"] = "Linen roll " + tag, ["Qty"] = "15", ["Rate"] = "12", ["batch_no"] = "PB-02" }, new JObject { ["Item"] = "Glue " + tag, ["Qty"] = "3" });
            // The opening stock kind needs no date range, so from_date and to_date are left empty.
            JObject answer = company.Call("ABImportService", "Import_Transaction?vtype=OPENING_STOCK&format=&from_date=&to_date=", new JValue(rows.ToString()));
            // The message and the single failure row's text are joined with "|". Single throws
            // unless JsonDataTable holds exactly one failure.
            Assert.Equal("Opening Stock Import Result: Success 2 Failed 1|Item not found", (string)answer["Message"] + "|" + (string)JArray.Parse((string)answer["JsonDataTable"]).Single()["message"]);
            // The first subquery needs exactly one et_stock row for the item: 25 + 15 = 40 units
            // worth 250 + 180 = 430. The batches follow in batch order. PB-02 has no expiry, so
            // ifnull gives an empty date and a trailing space.
            Assert.Equal("40.000000 430.000000|PB-01 25.000000 2027-12-31,PB-02 15.000000 ", company.Scalar("select concat((select concat_ws(' ', qty, amount) from et_stock where item_id = '" + item +
                "'), '|', (select group_concat(concat_ws(' ', batch_no, qty, ifnull(date(expiry_date), '')) order by batch_no) from et_batch where item_id = '" + item + "'))"));

            // An asset group and an asset item are saved first, because the fixed asset rows name
            // the asset item and the import must find it.
            company.CallOk("ABDataService", "SaveUpdate_AssetItemGroup?is_new_mode=true", new JObject { ["id"] = group, ["name"] = "Office " + tag });
            // The asset item's unit is the NOS unit, picked by its UQC; limit 1 takes one of them
            // if several share it.
            company.CallOk("ABDataService", "SaveUpdate_AssetItem?is_new_mode=true", new JObject { ["id"] = asset, ["name"] = "Copier " + tag, ["item_group_id"] = group,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1") });
            // The first row gives a cost of 6000, an opening depreciation of 1000 and ten months
            // of depreciation left. The second names an asset item that was never saved.
            rows = new JArray(new JObject { ["asset_item"] = "Copier " + tag, ["asset_no"] = "C1", ["cost"] = "6000", ["opening_dep"] = "1000", ["bal_dep_month"] = "10", ["purchase_date"] = "15/06/2025" },
                new JObject { ["asset_item"] = "Lathe " + tag, ["cost"] = "500" });
            // The fixed asset opening is a transaction kind of its own, imported like the opening
            // stock above.
            answer = company.Call("ABImportService", "Import_Transaction?vtype=OPENING_STOCK_FIXED_ASSET&format=&from_date=&to_date=", new JValue(rows.ToString()));
            // The failed row is reported as an asset item not found, and the saved row is still
            // counted.
            Assert.Equal("Opening Stock Fixed Asset Import Result: Success 1 Failed 1|Asset item not found", (string)answer["Message"] + "|" + (string)JArray.Parse((string)answer["JsonDataTable"]).Single()["message"]);
            // The expected detail holds the asset number, the cost, the purchase date and a count
            // of depreciation rows equal to the ten months in bal_dep_month.
            Assert.Equal("C1 6000.000000 2025-06-15 10", company.Scalar("select concat_ws(' ', d.asset_no, d.cost, date(d.bill_date), (select count(*) from et_asset_depreciation x where x.vid = d.vid)) " +
                " from et_asset_detail d where d.asset_item_id = '" + asset + "'"));
        }

        [Fact]
        public void Opening_bills_of_a_customer_and_a_supplier_are_imported_as_their_opening_bills_a_row_of_no_party_reported()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // Both opening-bill formats must offer the outstanding_lc column the rows below fill.
            foreach (string kind in new[] { "SALES_OPENING_BILL_OUTSTANDING", "PURCHASE_OPENING_BILL_OUTSTANDING" })
                Assert.Contains("<t>outstanding_lc</t>", FirstRow(JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=" + kind + "&format=")).ToString()));
            // Party, an integration helper, saves a party of the given type and name and returns
            // its id. The ids are used below to list each party's bills.
            string customer = Tests.Integration.JobDocuments.Party(company, "Customer", "Laxmi " + tag, "", "27"), vendor = Tests.Integration.JobDocuments.Party(company, "Vendor", "Om Sai " + tag, "", "27");
            // Imports a sheet of the given kind and returns its message, then "|", then each
            // failed row as "row_no message", comma separated. With no failures only the trailing
            // "|" is left.
            Func<string, JArray, string> import = (vtype, rows) =>
            {
                JObject answer = company.Call("ABImportService", "Import_Transaction?vtype=" + vtype + "&format=&from_date=&to_date=", new JValue(rows.ToString()));
                return (string)answer["Message"] + "|" + string.Join(",", JArray.Parse((string)answer["JsonDataTable"]).Select(f => f["row_no"] + " " + f["message"]));
            };
            // The first row is marked Dr. The second names a customer that was never saved, so it
            // is reported under its row number, 2.
            Assert.Equal("Sales Opening Bill Outstanding Import Result: Success 1 Failed 1|2 Party not found", import("SALES_OPENING_BILL_OUTSTANDING", new JArray(
                new JObject { ["party"] = "Laxmi " + tag, ["bill_no"] = "OB-501", ["bill_date"] = "20/03/2040", ["outstanding_lc"] = "12500", ["debit_credit"] = "Dr" },
                new JObject { ["party"] = "Ganesh " + tag, ["bill_no"] = "OB-503", ["bill_date"] = "20/03/2040", ["outstanding_lc"] = "900" })));
            // The supplier's row gives no debit_credit, so the lists below show which side it is
            // given by default.
            Assert.Equal("Purchase Opening Bill Outstanding Import Result: Success 1|", import("PURCHASE_OPENING_BILL_OUTSTANDING", new JArray(
                new JObject { ["party"] = "Om Sai " + tag, ["bill_no"] = "OB-502", ["bill_date"] = "20/03/2040", ["outstanding_lc"] = "8200" })));
            // List_OpeningBillsOutstanding answers for the party with its bill count and total.
            // The amount is cast to double so a stored 12500.000000 prints as 12500.
            Func<string, string, string> list = (kind, party) => string.Join(" ", JArray.Parse(company.CallOk("ABDataService", "List_OpeningBillsOutstanding?voucher_type=" + kind + "&master_id=" + party))
                .Select(o => o["bills"] + " " + (double)o["amount"]));
            // The receivable shows one bill of 12500. The payable shows one bill with a negative
            // total, as the expected "1 -8200" shows.
            Assert.Equal("1 12500|1 -8200", list("FormOO_Receivable", customer) + "|" + list("FormOO_Payable", vendor));
            // GetBillOutstanding lists the party's open bills as at the given date. 2040-12-31
            // falls after the bills' 20/03/2040 date, so both bills are in range.
            Func<string, string, string> open = (kind, party) => string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=" + kind + "&party_id=" + party +
                "&cur_code=&vdate=2040-12-31&vid=&location_id=")).Select(b => b["bill_no"] + " " + b["debit_credit"] + " " + (double)b["outstanding_amount_lc"]));
            // The customer's Dr bill comes back with debit_credit 0 and the supplier's bill with
            // 1, each still open for its full amount.
            Assert.Equal("OB-501 0 12500|OB-502 1 8200", open("Receipt", customer) + "|" + open("Payment", vendor));
        }

        [Fact]
        public void An_imported_opening_bill_takes_the_side_of_a_Cr_written_in_small_letters()
        {
            // A customer of its own, so its list holds only the two bills below.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), customer = Tests.Integration.JobDocuments.Party(company, "Customer", "Sagar " + tag, "", "27");
            // A Dr bill of 2000 and a Cr advance of 700 for the same customer; the advance's side
            // is written "cr" in small letters.
            JArray rows = new JArray(new JObject { ["party"] = "Sagar " + tag, ["bill_no"] = "SB-1", ["bill_date"] = "20/03/2099", ["outstanding_lc"] = "2000", ["debit_credit"] = "Dr" },
                new JObject { ["party"] = "Sagar " + tag, ["bill_no"] = "ADV-1", ["bill_date"] = "21/03/2099", ["outstanding_lc"] = "700", ["debit_credit"] = "cr" });
            // Both rows are saved. The list check after this call expects two bills totalling 2000
            // − 700 = 1300, which holds only if the advance offsets the bill.
            Assert.Equal("Sales Opening Bill Outstanding Import Result: Success 2", (string)company.Call("ABImportService", "Import_Transaction?vtype=SALES_OPENING_BILL_OUTSTANDING&format=&from_date=&to_date=",
                new JValue(rows.ToString()))["Message"]);
            // Before: 'cr' read as a debit, the advance saved as a bill of 700 owed (2 2700 in the list).
            Assert.Equal("2 1300", string.Join(" ", JArray.Parse(company.CallOk("ABDataService", "List_OpeningBillsOutstanding?voucher_type=FormOO_Receivable&master_id=" + customer))
                .Select(o => o["bills"] + " " + (double)o["amount"])));
        }

        [Fact]
        public void Opening_bills_of_a_supplier_imported_at_one_location_and_then_at_another_are_both_open()
        {
            // A supplier of its own, so its open bills are only the two imported below.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), vendor = Tests.Integration.JobDocuments.Party(company, "Vendor", "Krishna " + tag, "", "27");
            // The new location is copied from the displayed default one. Its id, name and code are
            // replaced and predefined is cleared, so it is saved as a new, ordinary location.
            JObject depot = JObject.Parse(company.CallOk("ABDataService", "Display_Location?location_id=" + company.Scalar("select id from mst_location where company_id = @c and is_default = 1")));
            depot["id"] = Guid.NewGuid().ToString(); depot["name"] = "Depot " + tag; depot["code_config"] = new JObject { ["code"] = "" }; depot["predefined"] = false;
            company.CallOk("ABDataService", "SaveUpdate_Location?is_new_mode=true", depot);
            // The configuration calls take the enterprise and company ids in the query string.
            string query = "enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + query));
            // Sets the multi-location flag on the setup fetched once above and saves the whole
            // object back. Switching it off again writes the other fields back as they were
            // fetched.
            Action<bool> multi_location = on => { general["is_multi_location"] = on; company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", general); };
            // Multi-location is turned on before the imports, so each row's location column is
            // read. The finally block turns it off again for the other tests in the company.
            multi_location(true);
            try
            {
                // Each entry is [location name, bill number, amount]. The default location's bill
                // and the depot's bill are imported in two separate calls, so the second import
                // runs while the first bill already exists.
                foreach (string[] bill in new[] { new[] { company.Scalar("select name from mst_location where company_id = @c and is_default = 1"), "KT-1", "6400" }, new[] { "Depot " + tag, "KT-2", "3300" } })
                    company.CallOk("ABImportService", "Import_Transaction?vtype=PURCHASE_OPENING_BILL_OUTSTANDING&format=&from_date=&to_date=", new JValue(new JArray(new JObject
                        { ["party"] = "Krishna " + tag, ["location"] = bill[0], ["bill_no"] = bill[1], ["bill_date"] = "01/03/2040", ["outstanding_lc"] = bill[2] }).ToString()));
                // Both bills are expected open, in this order, with the first one still there
                // after the second import.
                Assert.Equal("KT-1 6400,KT-2 3300", string.Join(",", JArray.Parse(company.CallOk("ABDataService", "GetBillOutstanding?voucher_type=Payment&party_id=" + vendor +
                    "&cur_code=&vdate=2040-12-31&vid=&location_id=")).Select(b => b["bill_no"] + " " + (double)b["outstanding_amount_lc"])));
            }
            finally
            {
                // Runs even if an import or the check fails, so the flag never stays on.
                multi_location(false);
            }
        }

        [Fact]
        public void Opening_bills_are_imported_by_a_saved_column_mapping_whose_default_side_the_sheet_has_no_column_for()
        {
            // format is a new id under which the column mapping is saved.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), customer = Tests.Integration.JobDocuments.Party(company, "Customer", "Advance " + tag, "", "27"), format = Guid.NewGuid().ToString();
            // The default mapping of the sales opening-bill kind must list debit_credit, the field
            // the saved mapping below gives only a default for.
            Assert.Contains(JArray.Parse(company.CallOk("ABImportService", "Display_ExcelColumnMapping?vtype=SALES_OPENING_BILL_OUTSTANDING&format_id=")), c => (string)c["ab_col_name"] == "debit_credit");
            // Columns A, B and C carry the party, the bill number and the amount. debit_credit has
            // no column, only the default Cr.
            company.CallOk("ABImportService", "Save_ExcelColumnMapping?vtype=SALES_OPENING_BILL_OUTSTANDING&format_id=" + format + "&format_name=Advances&enterprise_specific=true", new JArray(
                new JObject { ["ab_col_name"] = "party", ["excel_col_name"] = "A" }, new JObject { ["ab_col_name"] = "bill_no", ["excel_col_name"] = "B" },
                new JObject { ["ab_col_name"] = "outstanding_lc", ["excel_col_name"] = "C" }, new JObject { ["ab_col_name"] = "debit_credit", ["default_value"] = "Cr" }));
            // The sheet's headers (Customer, Receipt, Amount) are not field names, so the import
            // can find the values only through the mapped columns. No bill date is given at all.
            Assert.Equal("Sales Opening Bill Outstanding Import Result: Success 1", (string)company.Call("ABImportService", "Import_Transaction?vtype=SALES_OPENING_BILL_OUTSTANDING&format=" + format +
                "&from_date=&to_date=", new JValue(new JArray(new JObject { ["Customer"] = "Advance " + tag, ["Receipt"] = "ADV-41", ["Amount"] = "3300" }).ToString()))["Message"]);
            // debit_credit 1 is the same code the GetBillOutstanding check in the earlier
            // opening-bill test shows for the credit side.
            Assert.Equal("ADV-41 1 3300.000000", company.Scalar("select concat_ws(' ', bill_no, debit_credit, outstanding_lc) from tr_opening_bills_outstanding where party_id = '" + customer + "'"));
        }

        [Fact]
        public void Receipts_are_imported_by_a_saved_column_mapping_as_vouchers_of_the_cash_against_the_party_a_row_of_no_party_reported()
        {
            // A mapping id of its own, saved under the format name Receipts.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), format = Guid.NewGuid().ToString();
            // The party the first voucher names. The check at the end of the test finds the
            // voucher through this id.
            string customer = Tests.Integration.JobDocuments.Party(company, "Customer", "Tailor " + tag, "", "27");
            // narration must be one of the receipt's mappable fields before a default can be given
            // for it.
            Assert.Contains(JArray.Parse(company.CallOk("ABImportService", "Display_ExcelColumnMapping?vtype=RECEIPT&format_id=")), c => (string)c["ab_col_name"] == "narration");
            // Only the voucher number has a column (A). narration and cash_bank come from
            // defaults, so every voucher in the sheet gets "Mapped " + tag and the Cash account.
            company.CallOk("ABImportService", "Save_ExcelColumnMapping?vtype=RECEIPT&format_id=" + format + "&format_name=Receipts&enterprise_specific=true", new JArray(new JObject { ["ab_col_name"] = "vno", ["excel_col_name"] = "A" },
                new JObject { ["ab_col_name"] = "narration", ["default_value"] = "Mapped " + tag }, new JObject { ["ab_col_name"] = "cash_bank", ["default_value"] = "Cash" }));
            // Rows 1 and 2 share a voucher number and make one receipt: a party line of 380, and a
            // Rent line of 20 marked Cr. Row 3 is a second voucher, for a party that was never
            // saved. The test expects the unmapped columns, such as vdate, to be read under their
            // own names.
            JArray rows = new JArray(new JObject { ["Receipt No"] = tag, ["vdate"] = "12/03/2041", ["detail_party"] = "Tailor " + tag, ["detail_amount_lc"] = "380" },
                new JObject { ["Receipt No"] = tag, ["vdate"] = "12/03/2041", ["detail_ledger"] = "Rent", ["detail_amount_lc"] = "20", ["detail_debit_credit"] = "Cr" },
                new JObject { ["Receipt No"] = tag + "b", ["vdate"] = "12/03/2041", ["detail_party"] = "Nobody " + tag, ["detail_amount_lc"] = "5" });
            // The answer is kept so both its message and its failure table can be read.
            JObject answer = company.Call("ABImportService", "Import_Transaction?vtype=RECEIPT&format=" + format + "&from_date=&to_date=", new JValue(rows.ToString()));
            // The counts are per voucher. The two-line receipt succeeds; the third row's voucher
            // fails and is reported with its row number, 3.
            Assert.Equal("Receipt Import Result: Success 1 Failed 1|3 Party not found", (string)answer["Message"] + "|" + string.Join(",", JArray.Parse((string)answer["JsonDataTable"]).Select(f => f["row_no"] + " " + f["message"])));
            // The two Cr lines of 380 and 20 must balance one Cash Dr line of 380 + 20 = 400.
            // Lines are ordered by side, then by amount from largest. The party line is shown as
            // "party" rather than its ledger name, and the narration comes from the mapping's
            // default.
            Assert.Equal("Mapped " + tag + "|Cash 0 400.000000,party 1 380.000000,Rent 1 20.000000", company.Scalar("select concat(h.narration, '|', group_concat(concat_ws(' ', if(d.party_id = '" + customer +
                "', 'party', l.name), d.debit_credit, d.amount_lc) order by d.debit_credit, d.amount_lc desc)) from tr_cash_bank h join tr_cash_bank_detail d on d.vid = h.id join mst_ledger l on l.id = d.gl_id" +
                " where h.id = (select vid from tr_cash_bank_detail where party_id = '" + customer + "') group by h.id"));
        }

        [Fact]
        public void Receipts_payments_and_journals_hand_out_their_formats_and_sheets_filled_in_them_are_imported_as_vouchers()
        {
            // A customer for the receipt, and a supplier for both the payment and the journal.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), customer = Tests.Integration.JobDocuments.Party(company, "Customer", "Kirana " + tag, "", "27"),
                vendor = Tests.Integration.JobDocuments.Party(company, "Vendor", "Mills " + tag, "", "27");
            // The main SpreadsheetML namespace, needed to find the worksheet's t elements.
            XNamespace x = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            // Before: 5002, no RECEIPT.xlsx, PAYMENT.xlsx, JournalVoucher.xlsx. Each row is sent as the filled format: its columns, blank where not filled.
            Func<string, JObject[], string> import = (kind, rows) =>
            {
                // The format's header cells become the column list: the text of every t element in
                // sheet1, in document order.
                var columns = XDocument.Parse(FirstRow(JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=" + kind + "&format=")).ToString())).Descendants(x + "t").Select(t => t.Value).ToList();
                // Each row is rebuilt to carry exactly those columns. A column the row does not
                // set is sent as an empty string, because a missing key casts to null and ?? turns
                // it into "".
                var sheet = new JArray(rows.Select(r => new JObject(columns.Select(c => new JProperty(c, (string)r[c] ?? "")))));
                // The import uses the default format, so the column names must match the fields
                // the import reads.
                return (string)company.Call("ABImportService", "Import_Transaction?vtype=" + kind + "&format=&from_date=&to_date=", new JValue(sheet.ToString()))["Message"];
            };
            // One voucher of each kind: a receipt of 640 from the customer, a payment of 410 to
            // the supplier, and a journal of 75 with Rent Dr against the supplier Cr. The three
            // messages are joined with "|".
            Assert.Equal("Receipt Import Result: Success 1|Payment Import Result: Success 1|Journal Voucher Import Result: Success 1", string.Join("|",
                import("RECEIPT", new[] { new JObject { ["cash_bank"] = "Cash", ["vno"] = tag, ["vdate"] = "14/03/2042", ["detail_party"] = "Kirana " + tag, ["detail_amount_lc"] = "640" } }),
                import("PAYMENT", new[] { new JObject { ["cash_bank"] = "Cash", ["vno"] = tag, ["vdate"] = "14/03/2042", ["detail_party"] = "Mills " + tag, ["detail_amount_lc"] = "410" } }),
                import("JOURNAL_VOUCHER", new[] { new JObject { ["vno"] = tag, ["vdate"] = "14/03/2042", ["detail_ledger"] = "Rent", ["detail_debit_credit"] = "Dr", ["detail_amount_lc"] = "75" },
                    new JObject { ["vno"] = tag, ["vdate"] = "14/03/2042", ["detail_party"] = "Mills " + tag, ["detail_debit_credit"] = "Cr", ["detail_amount_lc"] = "75" } })));
            // Party lines from the cash/bank details and from the journal details are gathered and
            // ordered by amount: 640, 410, 75. The receipt's party line is on side 1 and the
            // payment's on side 0, and the journal's supplier line, marked Cr, is on side 1. The
            // vtype numbers are compared as they stand.
            Assert.Equal("69 1 640.000000,62 0 410.000000,118 1 75.000000", company.Scalar("select group_concat(concat_ws(' ', vtype, debit_credit, amount_lc) order by amount_lc desc) from " +
                "(select vtype, debit_credit, amount_lc from tr_cash_bank_detail where party_id in ('" + customer + "', '" + vendor + "') union all select vtype, debit_credit, amount_lc from tr_journal_detail where party_id = '" + vendor + "') v"));
        }

        [Fact]
        public void An_imported_receipt_takes_the_side_of_a_Dr_or_Cr_written_in_capitals_or_small_letters()
        {
            // A customer of its own, so its only cash/bank line is the one this receipt makes.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), customer = Tests.Integration.JobDocuments.Party(company, "Customer", "Stores " + tag, "", "27");
            // One voucher with two lines: the party line written "CR" and a Bank Charges line
            // written "dr".
            JArray rows = new JArray(new JObject { ["cash_bank"] = "Cash", ["vno"] = tag, ["vdate"] = "21/06/2099", ["detail_party"] = "Stores " + tag, ["detail_amount_lc"] = "500", ["detail_debit_credit"] = "CR" },
                new JObject { ["cash_bank"] = "Cash", ["vno"] = tag, ["vdate"] = "21/06/2099", ["detail_ledger"] = "Bank Charges", ["detail_amount_lc"] = "10", ["detail_debit_credit"] = "dr" });
            // The check after this call expects, in sr_no order, Cash Dr 490, party Cr 500 and
            // Bank Charges Dr 10. The cash line is 500 − 10 = 490, which holds only if each
            // written side is read whatever its letter case.
            Assert.Equal("Receipt Import Result: Success 1", (string)company.Call("ABImportService", "Import_Transaction?vtype=RECEIPT&format=&from_date=&to_date=", new JValue(rows.ToString()))["Message"]);
            // Before: 'CR' read as a debit, the receipt saved as Cash Cr 510 against the party Dr 500.
            Assert.Equal("Cash 0 490.000000,party 1 500.000000,Bank Charges 0 10.000000", company.Scalar("select group_concat(concat_ws(' ', if(d.party_id = '" + customer + "', 'party', l.name), d.debit_credit, d.amount_lc) " +
                " order by d.sr_no) from tr_cash_bank_detail d join mst_ledger l on l.id = d.gl_id where d.vid = (select vid from tr_cash_bank_detail where party_id = '" + customer + "')"));
        }

        [Fact]
        public void An_imported_receipt_in_a_currency_with_its_rate_and_one_amount_opens_the_bill_its_ledger_line_posts()
        {
            // A customer of its own, so et_bill_outstanding holds a single row for it.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), customer = Tests.Integration.JobDocuments.Party(company, "Customer", "Exports " + tag, "", "27");
            // detail_amount_lc is in local currency. At 83.25 per dollar, 4162.50 is 50 dollars.
            JArray rows = new JArray(new JObject { ["cash_bank"] = "Cash", ["vno"] = tag, ["vdate"] = "07/04/2099", ["currency_code"] = "USD", ["conv_rate"] = "83.25", ["detail_party"] = "Exports " + tag, ["detail_amount_lc"] = "4162.50" });
            // The check after this call expects the bill to keep 4162.50 as its amount, and
            // 4162.50 ÷ 83.25 = 50.00 as its currency amount.
            Assert.Equal("Receipt Import Result: Success 1", (string)company.Call("ABImportService", "Import_Transaction?vtype=RECEIPT&format=&from_date=&to_date=", new JValue(rows.ToString()))["Message"]);
            // Before: the dollars taken as the rupees, a bill of 346528.13 (4162.50 x 83.25) for a ledger line of 4162.50.
            Assert.Equal("4162.50 50.00", company.Scalar("select concat(round(amount, 2), ' ', round(cur_amount, 2)) from et_bill_outstanding where party_id = '" + customer + "'"));
        }

        [Fact]
        public void Sales_invoices_imported_find_their_items_by_name()
        {
            // The item's id is chosen here, so its invoice lines can be found afterwards.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = Guid.NewGuid().ToString();
            // The item is sent as an AbIItemMaster. It is a service item, so no stock rows are
            // involved, and it goes under the first item group of the item-group master type.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, name = "Rusk delivery " + tag, type = (int)AbItemType.Service,
                stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                item_group_id = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1") });
            // The customer the rows name; its id is not needed.
            Tests.Integration.JobDocuments.Party(company, "Customer", "Bakery " + tag, "", "27");
            var rows = new JArray();
            // Two invoices, numbered tag + "2" and tag + "3", of quantity 2 and 3 at 40, so their
            // amounts are 80 and 120.
            foreach (int qty in new[] { 2, 3 })
                rows.Add(new JObject { ["vno"] = tag + qty, ["vdate"] = DateTime.Today.ToString("dd/MM/yyyy"), ["party"] = "Bakery " + tag, ["detail_item"] = "Rusk delivery " + tag,
                    ["detail_qty"] = qty.ToString(), ["detail_rate"] = "40", ["detail_amount"] = (qty * 40).ToString() });

            // The sales invoice kind is named SalesInvoice in the query, while the message spells
            // it "Sales Invoice".
            JObject answer = company.Call("ABImportService", "Import_Transaction?vtype=SalesInvoice&format=&from_date=&to_date=", new JValue(rows.ToString()));
            Assert.Equal("Sales Invoice Import Result: Success 2", (string)answer["Message"]);
            // Both lines must point to the item, found by its name, on invoices of the sales
            // invoice type. The quantities are listed in ascending order.
            Assert.Equal("2.000000,3.000000", company.Scalar("select group_concat(d.qty order by d.qty) from tr_invoice_detail d join tr_invoice i on i.id = d.vid " +
                " where d.item_id = '" + item + "' and i.vtype = " + (int)AbMenuMaster.SalesInvoice));
        }

        /// <summary>A service item of the Default group and a customer, both named with the tag; the item's id.</summary>
        private string ServiceItemAndCustomer(string tag)
        {
            // The id the caller uses to find the lines and documents an import makes with this
            // item.
            string item = Guid.NewGuid().ToString();
            // A service item with the NOS unit, placed under the first group of the item-group
            // master type.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, name = "Linen " + tag, type = (int)AbItemType.Service,
                stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                item_group_id = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1") });
            // Saves the customer "Tailor " + tag that the rows built by Line name.
            Tests.Integration.JobDocuments.Party(company, "Customer", "Tailor " + tag, "", "27");
            return item;
        }

        /// <summary>
        /// Builds a one-unit invoice row dated today for the customer and item that
        /// ServiceItemAndCustomer made with the same tag. The rate and the amount are both the
        /// given amount.
        /// </summary>
        private JObject Line(string tag, string amount) => new JObject { ["vno"] = tag, ["vdate"] = DateTime.Today.ToString("dd/MM/yyyy"), ["party"] = "Tailor " + tag,
            ["detail_item"] = "Linen " + tag, ["detail_qty"] = "1", ["detail_rate"] = amount, ["detail_amount"] = amount };

        [Fact]
        public void Sales_invoices_imported_find_a_line_s_sub_item_under_its_item()
        {
            // A second item (tag + "b") gets a sub item with the same name, "XL " + tag, so a
            // lookup by name alone could find either. Only the one under the line's item is
            // correct.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = ServiceItemAndCustomer(tag), other = ServiceItemAndCustomer(tag + "b"), sub = Guid.NewGuid().ToString();
            // The other item's sub item is saved first.
            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "XL " + tag, ["item_id"] = other });
            company.CallOk("ABDataService", "SaveUpdate_SubItem?is_new_mode=true", new JObject { ["id"] = sub, ["name"] = "XL " + tag, ["item_id"] = item });
            JObject line = Line(tag, "620");
            // The line names its sub item by name only.
            line["detail_sub_item"] = "XL " + tag;
            Assert.Equal("Sales Invoice Import Result: Success 1", (string)company.Call("ABImportService", "Import_Transaction?vtype=SalesInvoice&format=&from_date=&to_date=", new JValue(new JArray(line).ToString()))["Message"]);
            // The line must carry the sub item saved under its own item.
            Assert.Equal(sub, company.Scalar("select sub_item_id from tr_invoice_detail where item_id = '" + item + "'"));
        }

        [Fact]
        public void Sales_invoices_imported_without_a_ledger_post_their_lines_to_the_item_s_sales_ledger()
        {
            // Line leaves out the ledger, so the posting has to come from the item.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = ServiceItemAndCustomer(tag);
            Assert.Equal("Sales Invoice Import Result: Success 1", (string)company.Call("ABImportService", "Import_Transaction?vtype=SalesInvoice&format=&from_date=&to_date=", new JValue(new JArray(Line(tag, "570")).ToString()))["Message"]);
            // Reads the credit-side posting of the invoice together with its ledger. The left join
            // keeps the row even if no ledger is set; concat_ws then drops the name, and the text
            // no longer matches "Sales 570.000000".
            Assert.Equal("Sales 570.000000", company.Scalar("select concat_ws(' ', l.name, t.amount) from et_transaction_master t join tr_invoice_detail d on d.vid = t.vid and d.item_id = '" + item + "' " +
                " left join mst_ledger l on l.id = t.gl_id where t.debit_credit = 1"));
        }

        [Fact]
        public void A_customer_s_credit_note_is_imported_against_the_customer()
        {
            // The customer and item are saved before the supplier, so the company has parties of
            // both kinds.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = ServiceItemAndCustomer(tag);
            // A company with suppliers: their list is searched, not every party's table (as with none).
            Tests.Integration.JobDocuments.Party(company, "Vendor", "Mill " + tag, "", "27");
            // The credit note uses the same Line row as a sale, naming the customer.
            Assert.Equal("Credit Note Import Result: Success 1", (string)company.Call("ABImportService", "Import_Transaction?vtype=CreditNote&format=&from_date=&to_date=", new JValue(new JArray(Line(tag, "900")).ToString()))["Message"]);
            // The saved document must be of the credit note type and belong to the customer named
            // in the row.
            Assert.Equal("Tailor " + tag, company.Scalar("select p.name from tr_invoice i join tr_invoice_detail d on d.vid = i.id join mst_party p on p.id = i.party_id where d.item_id = '" + item + "' and i.vtype = " + (int)AbMenuMaster.CreditNote));
        }

        /// <summary>Saves a column mapping of a row's fields in their order (columns A, B, ...); its id, and the row as the sheet gives it, under headers of its own.</summary>
        private string Mapping(string vtype, JObject row, out JValue sheet)
        {
            // A new id for each mapping, so one test's mapping never replaces another's.
            string format = Guid.NewGuid().ToString();
            // The i-th property of the row is mapped to the letter 'A' + i, in property order. A
            // row of up to 26 fields fits single-letter columns.
            company.CallOk("ABImportService", "Save_ExcelColumnMapping?vtype=" + vtype + "&format_id=" + format + "&format_name=Sheet&enterprise_specific=true",
                new JArray(row.Properties().Select((p, i) => new JObject { ["ab_col_name"] = p.Name, ["excel_col_name"] = ((char)('A' + i)).ToString() })));
            // The sheet names its columns "Column 1", "Column 2" and so on, in the same order.
            // None of these matches a field name, so values can reach their fields only through
            // the saved letters.
            sheet = new JValue(new JArray(new JObject(row.Properties().Select((p, i) => new JProperty("Column " + (i + 1), p.Value)))).ToString());
            return format;
        }

        [Fact]
        public void Customers_and_sales_invoices_are_imported_by_a_saved_column_mapping()
        {
            // ServiceItemAndCustomer is needed for the invoice row further down.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = ServiceItemAndCustomer(tag);
            JValue sheet;
            // A customer row mapped field by field. Its city must be found through the mapping, as
            // in the unmapped import above.
            string format = Mapping("Customer", new JObject { ["name"] = "Mapped " + tag, ["billing_city"] = "Nashik", ["billing_state"] = "Maharashtra", ["billing_country"] = "IN" }, out sheet);
            // For masters the mapping id goes in the format parameter of Import_Master.
            Assert.Equal("Customer Import Result: Success 1", (string)company.Call("ABImportService", "Import_Master?master_type=Customer&format=" + format, sheet)["Message"]);
            // format and sheet are reused for the invoice row built by Line.
            format = Mapping("SalesInvoice", Line(tag, "450"), out sheet);
            Assert.Equal("Sales Invoice Import Result: Success 1", (string)company.Call("ABImportService", "Import_Transaction?vtype=SalesInvoice&format=" + format + "&from_date=&to_date=", sheet)["Message"]);
            // One string holds the mapped customer's city and the mapped invoice line's amount,
            // separated by a space.
            Assert.Equal("Nashik 450.000000", company.Scalar("select concat_ws(' ', (select c.name from mst_party p join mst_city c on c.id = p.billing_city_id where p.company_id = @c and p.name = 'Mapped " + tag + "'), " +
                " (select amount from tr_invoice_detail where item_id = '" + item + "'))"));
        }

        /// <summary>A goods item of the Default group (of an HSN classification, if one is given) and a supplier, both named with the tag; the item's id.</summary>
        private string GoodsItemAndVendor(string tag, string hsn = "")
        {
            string item = Guid.NewGuid().ToString();
            // gst_classification_id stays empty unless a classification id is passed, in which
            // case the item is under that classification.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, name = "Linen roll " + tag, gst_classification_id = hsn,
                stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                item_group_id = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " limit 1") });
            // Saves the supplier "Mill " + tag that the purchase rows name.
            Tests.Integration.JobDocuments.Party(company, "Vendor", "Mill " + tag, "", "27");
            return item;
        }

        [Fact]
        public void Purchase_invoices_imported_with_a_warehouse_take_it_on_their_lines()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = GoodsItemAndVendor(tag);
            var rows = new JArray();
            // Two rows with one voucher number make a single invoice of two lines, 50 and 30 units
            // at 50 each.
            foreach (int qty in new[] { 50, 30 })
                rows.Add(new JObject { ["vno"] = tag, ["vdate"] = DateTime.Today.ToString("dd/MM/yyyy"), ["party"] = "Mill " + tag, ["warehouse"] = "Default",
                    ["detail_item"] = "Linen roll " + tag, ["detail_qty"] = qty.ToString(), ["detail_rate"] = "50", ["detail_amount"] = (qty * 50).ToString() });
            // The message counts one invoice, not two lines.
            Assert.Equal("Purchase Invoice Import Result: Success 1", (string)company.Call("ABImportService", "Import_Transaction?vtype=PurchaseInvoice&format=&from_date=&to_date=", new JValue(rows.ToString()))["Message"]);
            // Each line's stock row must stand in the warehouse named Default. Ordered by
            // quantity, 30 comes before 50.
            Assert.Equal("30.000000 Default,50.000000 Default", company.Scalar("select group_concat(concat_ws(' ', s.qty, w.name) order by s.qty) from et_stock s " +
                " join mst_warehouse w on w.id = s.warehouse_id where s.item_id = '" + item + "'"));
        }

        [Fact]
        public void A_line_imported_without_a_sub_item_has_none_on_the_line_nor_in_stock()
        {
            // A goods item, so the purchase writes stock rows as well as the invoice line.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = GoodsItemAndVendor(tag);
            var row = new JObject { ["vno"] = tag, ["vdate"] = DateTime.Today.ToString("dd/MM/yyyy"), ["party"] = "Mill " + tag, ["detail_item"] = "Linen roll " + tag,
                ["detail_qty"] = "4", ["detail_rate"] = "50", ["detail_amount"] = "200" };
            // The row has no sub item column. The check that follows expects one row in each of
            // tr_invoice_detail and et_stock, neither with a sub item.
            Assert.Equal("Purchase Invoice Import Result: Success 1", (string)company.Call("ABImportService", "Import_Transaction?vtype=PurchaseInvoice&format=&from_date=&to_date=", new JValue(new JArray(row).ToString()))["Message"]);
            // One row each, with no sub item (count(sub_item_id) counts those that name one).
            foreach (string table in new[] { "tr_invoice_detail", "et_stock" })
                Assert.Equal(table + " 1 0", company.Scalar("select concat_ws(' ', '" + table + "', count(*), count(sub_item_id)) from " + table + " where item_id = '" + item + "'"));
        }

        [Fact]
        public void A_line_imported_without_a_tax_code_takes_its_item_s_tax()
        {
            // The classification's id is chosen here so the item can be put under it.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), hsn = Guid.NewGuid().ToString();
            // The classification carries the company's tax code of rate 18, effective from
            // 2024-04-01, which is before today, the date the line uses.
            company.CallOk("ABDataService", "SaveUpdate_GSTClassification?is_new_mode=true", new JObject { ["id"] = hsn, ["name"] = "5309", ["tax_detail"] = new JArray(new JObject
                { ["effective_from"] = "2024-04-01", ["tax_code"] = new JObject { ["id"] = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 18 limit 1") } }) });
            // The item is created under that classification.
            string item = GoodsItemAndVendor(tag, hsn);
            var row = new JObject { ["vno"] = tag, ["vdate"] = DateTime.Today.ToString("dd/MM/yyyy"), ["party"] = "Mill " + tag, ["detail_item"] = "Linen roll " + tag,
                ["detail_qty"] = "40", ["detail_rate"] = "50", ["detail_amount"] = "2000" };
            // The row names no tax code. The check that follows expects 2000 taxable at 18 %,
            // which gives 2000 × 0.18 = 360 as the line's tax.
            Assert.Equal("Purchase Invoice Import Result: Success 1", (string)company.Call("ABImportService", "Import_Transaction?vtype=PurchaseInvoice&format=&from_date=&to_date=", new JValue(new JArray(row).ToString()))["Message"]);
            // A registered company's default tax code is an id of no tax code: a line naming none takes its item's.
            Assert.Equal("2000.000000 18.000000 360.000000", company.Scalar("select concat_ws(' ', taxable, tax_rate, tax_amount) from tr_invoice_detail where item_id = '" + item + "'"));
        }

        /// <summary>The answer of a sales invoice import (or of the kind given) of the row given.</summary>
        private string ImportedSale(JObject row, string vtype = "SalesInvoice") => (string)company.Call("ABImportService", "Import_Transaction?vtype=" + vtype + "&format=&from_date=&to_date=", new JValue(new JArray(row).ToString()))["Message"];

        [Fact]
        public void Lines_imported_naming_a_tax_code_are_taxed_by_it()
        {
            // GoodsItemAndVendor saves the item and the supplier "Mill " + tag.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = GoodsItemAndVendor(tag);
            // A customer with the same tag, so the sales row's party can be found.
            Tests.Integration.JobDocuments.Party(company, "Customer", "Tailor " + tag, "", "27");
            // Each entry is [vtype, the kind's name in the message, party prefix]: a purchase from
            // the supplier and a sale to the customer, both 10 at 100 and both naming TAX@18%.
            // Afterwards both lines must carry that tax code with 1000 × 18 % = 180 as tax.
            foreach (string[] doc in new[] { new[] { "PurchaseInvoice", "Purchase Invoice", "Mill " }, new[] { "SalesInvoice", "Sales Invoice", "Tailor " } })
                Assert.Equal(doc[1] + " Import Result: Success 1", ImportedSale(new JObject { ["vno"] = tag, ["vdate"] = DateTime.Today.ToString("dd/MM/yyyy"), ["party"] = doc[2] + tag,
                    ["detail_item"] = "Linen roll " + tag, ["detail_qty"] = "10", ["detail_rate"] = "100", ["detail_amount"] = "1000", ["detail_tax"] = "TAX@18%",
                    ["detail_taxable"] = "1000", ["detail_tax_amount"] = "180" }, doc[0]));
            // Registration's tax codes are the list the import's tax code is looked up in (before: none found, the item's 0 %).
            Assert.Equal("TAX@18% 180.000000,TAX@18% 180.000000", company.Scalar("select group_concat(concat_ws(' ', t.name, d.tax_amount)) from tr_invoice_detail d " +
                " left join mst_tax_code t on t.id = d.tax_id where d.item_id = '" + item + "'"));
        }

        [Fact]
        public void A_ledger_imported_keeps_its_name_among_its_names_by_language()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // One ledger row in the ledger format's headers.
            var ledgers = new JArray(new JObject { ["LedgerID"] = "1", ["LedgerName"] = "Courier " + tag, ["AccountsType"] = "2" });
            // The check that follows expects exactly one language description row for the ledger:
            // in the default language, holding the ledger's name.
            Assert.Equal("GL Ledger Import Result: Success 1", (string)company.Call("ABImportService", "Import_Master?master_type=Ledger&format=", new JValue(ledgers.ToString()))["Message"]);
            // Before: the name list made for the ledger was a new one of the import's own, the ledger's stayed empty and no name was kept.
            Assert.Equal((int)AbLanguage.Default + " Courier " + tag, company.Scalar("select group_concat(concat_ws(' ', d.language, d.name)) from mst_language_description d " +
                " join mst_ledger l on l.id = d.master_id where l.company_id = @c and l.name = 'Courier " + tag + "'"));
        }

        [Fact]
        public void A_line_imported_without_a_unit_takes_the_default_unit()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = ServiceItemAndCustomer(tag);
            // Line names no unit. The check that follows expects the line's unit to be the one
            // named Default.
            Assert.Equal("Sales Invoice Import Result: Success 1", ImportedSale(Line(tag, "480")));
            // Registration's units and their "Default" are the unit list the import reads.
            Assert.Equal("Default", company.Scalar("select u.name from tr_invoice_detail d join mst_item_unit u on u.id = d.unit_id where d.item_id = '" + item + "'"));
        }

        [Fact]
        public void A_line_imported_without_a_salesman_or_TDS_section_has_none_and_without_a_project_the_Default_one()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = ServiceItemAndCustomer(tag);
            // Line names no salesman, TDS section or project. In the check that follows, count of
            // a column counts only non-null values, so "0 0 0" means no salesman and no TDS
            // section on the invoice, and no salesman on its line. The last part lists the
            // distinct project names in the invoice's extra detail rows.
            Assert.Equal("Sales Invoice Import Result: Success 1", ImportedSale(Line(tag, "530")));
            // Registration's Default project is the default master of the project list (before: of another menu number, and none taken).
            Assert.Equal("0 0 0 Default", company.Scalar("select concat_ws(' ', count(i.salesman_id), count(i.tds_section_id), count(d.salesman_id), (select group_concat(distinct p.name) " +
                " from tr_document_extin_detail x join mst_work_project p on p.id = x.project_id where x.vid = i.id)) from tr_invoice i join tr_invoice_detail d on d.vid = i.id where d.item_id = '" + item + "'"));
        }

        [Fact]
        public void A_cash_sale_imported_is_paid_into_its_cash_ledger()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = ServiceItemAndCustomer(tag);
            // Starts from the plain Line row and adds the cash-sale fields.
            JObject row = Line(tag, "640");
            // cctype Cash, the Cash ledger and a bill amount equal to the line turn the row into a
            // cash sale.
            row["cctype"] = "Cash"; row["cash_bank_gl"] = "Cash"; row["bill_amount"] = "640";
            // The check that follows expects Cash on side 0 at 640 and Sales on side 1 at 640,
            // joined by '|', then the invoice's count of outstanding bills, 0.
            Assert.Equal("Sales Invoice Import Result: Success 1", ImportedSale(row));
            // No bill is left owed by the customer.
            Assert.Equal("Cash 0 640|Sales 1 640 0", company.Scalar("select concat(group_concat(concat_ws(' ', l.name, t.debit_credit, round(t.amount)) order by t.debit_credit separator '|'), ' ', " +
                " (select count(*) from et_bill_outstanding b where b.vid = t.vid)) from et_transaction_master t join mst_ledger l on l.id = t.gl_id " +
                " where t.vid = (select vid from tr_invoice_detail where item_id = '" + item + "')"));
        }

        [Fact]
        public void An_imported_sale_and_POS_bill_keep_the_masters_their_rows_name()
        {
            // The default location's id, used to copy its display into a new location.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = ServiceItemAndCustomer(tag), location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1");
            // The location is read through Display_Location, so the copy has every field a save
            // expects.
            JObject depot = JObject.Parse(company.CallOk("ABDataService", "Display_Location?location_id=" + location));
            depot["id"] = Guid.NewGuid().ToString(); depot["name"] = "Depot " + tag; depot["code_config"] = new JObject { ["code"] = "" }; depot["predefined"] = false;
            // The depot is the branch the sale row names.
            company.CallOk("ABDataService", "SaveUpdate_Location?is_new_mode=true", depot);
            // Each entry is [setup section, attribute list field, caption, master kind, name
            // prefix]. The first ledger attribute and the first item attribute are switched on,
            // allowed to be blank and given a caption, and then a master of each attribute is
            // saved.
            foreach (string[] setup in new[] { new[] { "Finance", "ledger_document_attribute", "Zone", "LedgerAttribute", "Wholesale " }, new[] { "Inventory", "item_document_attribute", "Colour", "ItemAttribute", "Red " } })
            {
                // Display_CompanyFinanceSetup or Display_CompanyInventorySetup, chosen by the
                // first entry of setup.
                JObject fields = JObject.Parse(company.CallOk("ABConfigurationService", "Display_Company" + setup[0] + "Setup?company_id=" + company.CompanyId));
                // Only the first entry of the attribute list is changed, and the rest of the
                // fetched setup is written back as it was.
                fields[setup[1]][0]["caption"] = setup[2]; fields[setup[1]][0]["is_applicable"] = true; fields[setup[1]][0]["allow_blank"] = true;
                company.CallOk("ABConfigurationService", "Update_Company" + setup[0] + "Setup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
                company.CallOk("ABDataService", "SaveUpdate_" + setup[3] + "?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = setup[4] + tag, ["sequence"] = 1 });
            }
            // The transporter the sale row names as its shipping company.
            company.CallOk("ABDataService", "SaveUpdate_Transporter?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Carrier " + tag });
            // The work site sits under the project named Default.
            company.CallOk("ABDataService", "SaveUpdate_WorkSite?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = "Site " + tag,
                ["parent"] = company.Scalar("select id from mst_work_project where company_id = @c and name = 'Default'") });

            // Two one-line rows with the same tag: the sale, of 500, and the POS bill, of 300.
            JObject sale = Line(tag, "500"), bill = Line(tag, "300");
            // Each "field:prefix" pair sets that field of the sale to the prefix followed by the
            // tag.
            foreach (var field in new[] { "branch:Depot ", "shipping_company:Carrier ", "ledger_attribute1:Wholesale ", "detail_attribute1:Red ", "detail_site:Site " }) sale[field.Split(':')[0]] = field.Split(':')[1] + tag;
            // The place of supply is named by its state name.
            sale["place_of_supply"] = "Karnataka";
            // The POS bill names its counter Default, a ledger attribute, a posting ledger for its
            // line, and bill totals equal to the line.
            bill["counter"] = "Default"; bill["ledger_attribute1"] = "Wholesale " + tag; bill["detail_posting_gl"] = "Interest Received"; bill["bill_amount"] = bill["bill_value"] = "300";
            Assert.Equal("Sales Invoice Import Result: Success 1", ImportedSale(sale));
            // The check that follows gives one text per invoice, joined by ';' with the sale first
            // (vtype descending). Each text is built with concat_ws, so null masters drop out and
            // only the masters the invoice has are listed. Replace strips " " + tag from names
            // before the comparison.
            Assert.Equal("POS Invoice Import Result: Success 1", ImportedSale(bill, "POSInvoice"));
            // Before, the lists these rows are looked up in (SYSTEM, Shipper, CountryState, LedgerAttribute1, PurchaseAttribute1, SiteMaster; SalesCounter,
            // LedgerAttribute1Master, GeneralLedger) answered "Data Not Exist" and none was kept.
            Assert.Equal("Depot|Carrier|Karnataka|Wholesale|Red|Site|Sales;Default|Wholesale|Interest Received|Default", company.Scalar("select group_concat(concat_ws('|', " +
                " (select name from mst_location where id = i.branch_id), (select name from mst_transporter where id = i.shipping_company_id), (select name from mst_state where id = i.place_of_supply_id), " +
                " (select name from mst_ledger_attributes where id = i.ledger_attribute1_id), (select name from mst_item_attributes where id = d.attribute1_id), " +
                " (select w.name from tr_document_extin_detail e join mst_work_site w on w.id = e.site_id where e.id = d.id), (select name from mst_ledger where id = d.posting_gl_id), " +
                " (select counter_no from mst_pos_counter where id = i.pos_counter_id)) order by i.vtype desc separator ';') from tr_invoice i join tr_invoice_detail d on d.vid = i.id " +
                " where d.item_id = '" + item + "'").Replace(" " + tag, ""));
        }

        [Fact]
        public void A_POS_return_sent_to_SAP_names_as_its_original_the_last_sale_of_its_item_before_it()
        {
            // The NOS unit is used on every bill line.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = ServiceItemAndCustomer(tag), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            // Saves a one-line POS bill for the item at 100 a unit. A negative quantity marks the
            // line as a return with ABPOSSalesReturn.Return and makes every total negative.
            Action<string, string, int> bill = (vdate, ref_no, qty) => company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = vdate, ["ref_no"] = ref_no, ["ref_date"] = vdate, ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1") },
                ["counter"] = new JObject { ["id"] = company.Scalar("select id from mst_pos_counter where company_id = @c limit 1") },
                ["item_detail"] = new JArray(new JObject { ["id"] = Guid.NewGuid().ToString(), ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject { ["id"] = unit },
                    ["qty"] = qty, ["rate"] = 100, ["amount"] = 100 * qty, ["taxable"] = 100 * qty, ["sales_return"] = qty < 0 ? (int)ABPOSSalesReturn.Return : 0 }),
                ["document_billing_charges"] = new JObject { ["taxable_total"] = 100 * qty, ["bill_value"] = 100 * qty, ["bill_amount"] = 100 * qty },
            });
            // A sale, its return two days later and a later sale of the same item.
            bill("2091-04-01", "S1-" + tag, 1);
            // The return, two days after the first sale.
            bill("2091-04-03", "R-" + tag, -1);
            // A later sale of the same item, after the return.
            bill("2091-04-05", "S2-" + tag, 1);
            // The date range covers only the return's day, so the data should hold the return
            // alone. JsonDataTableExtn is a JSON string and is parsed here. The check that follows
            // expects S1, the sale dated 2091-04-01, to be named as the original, with its date
            // written as month, day and two-digit year.
            JObject sent = JObject.Parse((string)company.Call("ABImportService", "ImportFromSAP?master_type=AbPOSReturnInvoice&from_date=2091-04-03&to_date=2091-04-03")["JsonDataTableExtn"]);
            // Before, the latest bill of the item was taken, the later sale (S2, 04/05/91).
            Assert.Equal("S1-" + tag + " 04/01/91", (string)sent["data"][0]["OriginalRefNo"] + " " + (string)sent["data"][0]["OriginalRefDate"]);
        }

        [Fact]
        public void A_POS_bill_imported_issues_its_stock_and_batch_from_its_counter_s_warehouse_where_batch_balances_are_checked()
        {
            // A warehouse id of its own, so the stock at this warehouse can be told apart from
            // stock at Default.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = GoodsItemAndVendor(tag), store = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveUpdate_Warehouse?is_new_mode=true", new JObject { ["id"] = store, ["name"] = "West store " + tag });
            // The counter is bound to that warehouse and saved with five empty ledger attribute
            // entries.
            company.CallOk("ABDataService", "SaveUpdate_POS_Counter?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["counter_no"] = "W" + tag,
                ["warehouse"] = new JObject { ["id"] = store }, ["ledger_attribute_list"] = new JArray(new JObject(), new JObject(), new JObject(), new JObject(), new JObject()) });
            // A deep copy of the setup as first read. It is written back in the finally block, so
            // the company's inventory flags return to what they were.
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            // Saves the given setup object as the company's inventory setup.
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                // Batch-wise inventory with batch balance checks and no negative stock. Under
                // these settings the POS issue below goes through only if batch AMX-04 is found
                // with enough balance where it is looked up.
                inventory["batch_wise_inventory"] = inventory["check_batch_balance"] = true; inventory["allow_negative_stock"] = false;
                // The new flags are saved before any import runs.
                setup(inventory);
                // The purchase brings 10 of batch AMX-04 into the new warehouse.
                var row = new JObject { ["vno"] = tag, ["vdate"] = DateTime.Today.ToString("dd/MM/yyyy"), ["party"] = "Mill " + tag, ["warehouse"] = "West store " + tag,
                    ["detail_item"] = "Linen roll " + tag, ["detail_qty"] = "10", ["detail_rate"] = "20", ["detail_amount"] = "200", ["detail_batch_no"] = "AMX-04" };
                Assert.Equal("Purchase Invoice Import Result: Success 1", ImportedSale(row, "PurchaseInvoice"));
                // The same row becomes a POS bill: it names the counter, issues 2 of the batch,
                // and its line amount, bill amount and bill value are all 2 × 20 = 40. The checks
                // that follow expect two rows in both et_stock and et_batch, ordered by ri_tag:
                // the purchase's 10 first and the bill's 2 second, both in West store.
                row["counter"] = "W" + tag; row["detail_qty"] = "2"; row["detail_amount"] = row["bill_amount"] = row["bill_value"] = "40";
                // Before, refused "Insufficient Batch Balance ... Batch: AMX-04  Voucher Qty: 2  Balance: 0": the balance was looked up at no location.
                Assert.Equal("POS Invoice Import Result: Success 1", ImportedSale(row, "POSInvoice"));
                // Before, the bill's stock row stood in no warehouse.
                foreach (string table in new[] { "et_stock", "et_batch" })
                    Assert.Equal("0 10 West store,1 2 West store", company.Scalar("select group_concat(concat_ws(' ', b.ri_tag, round(b.qty), w.name) order by b.ri_tag) from " + table + " b " +
                        " left join mst_warehouse w on w.id = b.warehouse_id where b.item_id = '" + item + "'").Replace(" " + tag, ""));
            }
            finally
            {
                // Runs even if an import or a check fails, so batch checking does not stay on.
                setup(before);
            }
        }

        [Fact]
        public void A_line_imported_with_serial_numbers_keeps_each_numbers_fields()
        {
            // A goods item and a supplier, so a purchase line with serial numbers can be imported.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = GoodsItemAndVendor(tag);
            // serial_detail separates serial numbers with '|' and a serial's fields with ','; the
            // first serial has two fields and the second three. The check that follows orders them
            // by their first field and removes "-" + tag. The first serial's third field comes
            // back empty, which leaves a trailing space, because concat_ws keeps empty strings.
            Assert.Equal("Purchase Invoice Import Result: Success 1", ImportedSale(new JObject { ["vno"] = tag, ["vdate"] = DateTime.Today.ToString("dd/MM/yyyy"), ["party"] = "Mill " + tag,
                ["detail_item"] = "Linen roll " + tag, ["detail_qty"] = "2", ["detail_rate"] = "50", ["detail_amount"] = "100", ["serial_detail"] = "SN1-" + tag + ",IM1-" + tag + "|SN2-" + tag + ",IM2-" + tag + ",IM3-" + tag }, "PurchaseInvoice"));
            // Before, the second and third fields were written over the first: the serials kept were IM1 and IM3.
            Assert.Equal("SN1 IM1 ,SN2 IM2 IM3", company.Scalar("select group_concat(concat_ws(' ', value_1, value_2, value_3) order by value_1) from tr_multi_detail where item_id = '" + item + "'").Replace("-" + tag, ""));
        }

        [Fact]
        public void Items_of_the_default_group_are_exported_with_its_name()
        {
            // A tagged name, so the item's row can be picked out of an export that also lists
            // every other item.
            string name = "Exported rusk " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The item is put under the item group named Default.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = Guid.NewGuid().ToString(), name = name,
                stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"),
                item_group_id = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " and name = 'Default'") });

            // Items are exported with no date range.
            JObject answer = company.Call("ABImportService", "ExportVoucherToExcel?master_type=Item&from_date=&to_date=");
            // Fails the test unless the answer reports success.
            CompanyFixture.Ok(answer);
            XNamespace x = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            // DocumentFile arrives as a JSON array of numbers, and each is turned back into a byte
            // to rebuild the xlsx. The rows read next map column letters to cell text; a letter
            // comes from a cell reference such as "B12" with its digits trimmed.
            using (var zip = new ZipArchive(new MemoryStream(answer["DocumentFile"].Select(b => (byte)b).ToArray())))
            {
                // A row's cells by their column letters (an empty cell is left out).
                var rows = XDocument.Load(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).Descendants(x + "row")
                    .Select(r => r.Elements(x + "c").ToDictionary(c => ((string)c.Attribute("r")).TrimEnd("0123456789".ToCharArray()), c => c.Value)).ToList();
                // The first row holds the headers, and the column letter of the "group" header is
                // found there. Single throws unless exactly one header says group.
                string group = rows[0].Single(c => c.Value == "group").Key;
                // The item's row is the one holding its name. If its group cell were empty it
                // would be missing from the dictionary, "" would be compared, and the test would
                // fail.
                Assert.Equal("Default", rows.Single(r => r.ContainsValue(name)).TryGetValue(group, out string value) ? value : "");
            }
        }

        [Fact]
        public void The_import_kinds_hand_out_their_formats_and_customers_POS_bills_and_orders_of_a_day_are_exported()
        {
            // Before: 5002, no format under the name GetExcelFileName gives.
            foreach (string kind in new[] { "OPENING_STOCK:batch_no", "OPENING_STOCK_FIXED_ASSET:asset_item", "OPENING_STOCK_BARCODE:Barcode", "POSInvoice:tender_detail",
                "Item_Bundle:bundle_item", "SERVICE_JOBWORK_RECEIPT_SERVICE:FinishItem", "DebitNote:detail_item", "SalesReturn:return_reason", "LeaveApplication:leave_code" })
                Assert.Contains("<t>" + kind.Split(':')[1] + "</t>", FirstRow(JToken.Parse(company.CallOk("ABImportService", "DownloadExcelImportFormat?master_type=" + kind.Split(':')[0] + "&format=")).ToString()));

            // today is written as yyyy-MM-dd, the form the export's date range takes.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), today = DateTime.Today.ToString("yyyy-MM-dd");
            // Makes the item "Linen " + tag and the customer "Tailor " + tag that both the POS
            // bill and the order use.
            ServiceItemAndCustomer(tag);
            // A POS bill dated today, so the POS export of today finds it.
            Assert.Equal("POS Invoice Import Result: Success 1", ImportedSale(Line(tag, "300"), "POSInvoice"));
            // Document, an integration helper, builds an order document for the customer at the
            // default location, dated today.
            JObject order = Tests.Integration.JobDocuments.Document(company, company.Scalar("select id from mst_party where company_id = @c and name = 'Tailor " + tag + "'"),
                company.Scalar("select id from mst_location where company_id = @c and is_default = 1"), 3, 40, today);
            // The order is then saved as a sales order.
            company.CallOk("ABDataService", "SaveUpdate_Order?vtype=SalesOrder&is_new_mode=true", order);
            // Before: "Import file format not exist"; then no rows (the kinds' numbers were no vtype) or a column the query has not.
            foreach (string kind in new[] { "Party:Tailor " + tag, "POSInvoice:Linen " + tag, "SalesOrder:Item " + ((string)order["item_detail"][0]["item"]["id"]).Substring(0, 6) })
            {
                // Each kind is exported for today only: the customer, the POS bill and the sales
                // order. The text after the colon is what a cell must hold; for the order it is
                // "Item " followed by the first six characters of the order's item id.
                JObject answer = company.Call("ABImportService", "ExportVoucherToExcel?master_type=" + kind.Split(':')[0] + "&from_date=" + today + "&to_date=" + today);
                CompanyFixture.Ok(answer);
                // The text must appear as a whole cell value, between > and <.
                using (var zip = new ZipArchive(new MemoryStream(answer["DocumentFile"].Select(b => (byte)b).ToArray())))
                    Assert.Contains(">" + kind.Split(':')[1] + "<", new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).ReadToEnd());
            }
        }

        [Fact]
        public void The_item_group_lists_give_the_item_groups_only()
        {
            // The id of one asset group, and the id of the item group named Default.
            string assets = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ASSET_GROUP + " limit 1"),
                items = company.Scalar("select id from mst_item_group where company_id = @c and master_type = " + (int)AbMenuMaster.ItemGroup + " and name = 'Default'");
            // Two short lists and a group search. Each raw answer must contain the Default item
            // group's id and no asset group's id.
            foreach (string list in new[] { "ShortList?master_list_type=ItemGroup&new_id=", "ShortList?master_list_type=ItemGroupParent&new_id=", "GetItemGroupInfo?search_value=Default" })
            {
                // The answers are compared as raw text, so an id anywhere in them counts.
                string rows = company.CallOk("ABDataService", list);
                Assert.Contains(items, rows);
                Assert.DoesNotContain(assets, rows);
            }
        }

        [Fact]
        public void Queries_of_a_traced_company_are_shown()
        {
            // The company's code keys the tracing calls. The prospect's tagged name is what the
            // trace must show.
            string code = company.Scalar("select code from ent_company where id = @c"), name = "Traced prospect " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Tracing is started for the company. Call is used, not CallOk, so the return code can
            // be compared directly.
            Assert.Equal((int)APIReturnCode.Success, (int)company.Call("GenericService", "StartQueryTracing?company_code=" + code)["ReturnCode"]);
            try
            {
                // A save runs while tracing is on, and its query carries the prospect's name.
                company.CallOk("ABDataService", "ABCRM_SaveUpdate_ProspectCustomer?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = name });
                JObject shown = company.Call("GenericService", "ShowQueryTracing?company_code=" + code);
                // ShowQueryTracing must report success before its Message is read.
                Assert.Equal((int)APIReturnCode.Success, (int)shown["ReturnCode"]);
                // The traced queries come back as text in Message.
                Assert.Contains(name, (string)shown["Message"]);
            }
            finally
            {
                // Tracing is stopped whatever happened in the test.
                company.Call("GenericService", "StopQueryTracing?company_code=" + code);
            }
        }
    }

    /// <summary>A company split at a date, in a company of its own (the split moves the company's documents away).</summary>
    public class ImportJobs10SplitTests : IClassFixture<CompanyFixture>
    {
        /// <summary>
        /// This class's own fixture, through IClassFixture, so the split moves documents of that
        /// company and not of the company the tests above share.
        /// </summary>
        private readonly CompanyFixture company;

        public ImportJobs10SplitTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void A_split_moves_an_edited_invoice_of_the_period_with_its_lines()
        {
            // SalesInvoice, an integration helper, saves a sales invoice and returns strings whose
            // first element is the invoice's id.
            string[] invoice = Tests.Integration.JobDocuments.SalesInvoice(company, "");
            // The invoice is read back through Display_Invoice, so it can be saved in its
            // displayed form.
            JObject shown = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + invoice[0]));
            // The displayed invoice is saved back unchanged in edit mode, so the invoice the split
            // later moves is an edited one.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=false", shown);

            // null marks that no call has been made yet, which lets the loop's condition start the
            // first attempt.
            JObject answer = null;
            // Up to four attempts: the first call, then another only while the message names the
            // unique index ux_ent_company_code. ?? "" covers an answer that has no message.
            for (int attempt = 0; attempt < 4 && (answer == null || ((string)answer["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
                answer = company.Call("ABUtilityService", "SplitMySQLFinancialPeriodWise?company_id=" + company.CompanyId + "&split_upto=" + DateTime.Today.ToString("yyyy-MM-dd"));
            // The last answer must report success.
            CompanyFixture.Ok(answer);
            // After a split up to today, the invoice must belong to a different company id.
            string split = company.Scalar("select company_id from tr_invoice where id = '" + invoice[0] + "'");
            Assert.NotEqual(company.CompanyId, split);
            // All of the invoice's lines must carry that same id: group_concat distinct gives one
            // id only if every line agrees.
            Assert.Equal(split, company.Scalar("select group_concat(distinct company_id) from tr_invoice_detail where vid = '" + invoice[0] + "'"));
        }
    }
}
