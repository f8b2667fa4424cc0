/*
 * Checks how the shared test company taxes, prints and reports invoices through its data, utility
 * and report services. Item buys ten units of a 12 % item from a supplier of state code 27, Party
 * and Invoice save a customer or vendor and an invoice dated today, and most tests then read those
 * documents back from one report or return. Rows are matched by the new documents' ids or tagged
 * names, or totals are compared before and after a sale, so documents of other tests in the same
 * company do not change the result. Report runs any report over today through GetReportData.
 */
using System;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Taxes, prints and returns of the registered company (in Maharashtra) left open by
    /// ReportJobsTests and ReportJobs2Tests: sales within and across the state, document prints
    /// of a new company, and the remaining returns and reports its menus reach.
    /// </summary>
    [Collection("Company")]
    public class ReportJobs3Tests
    {
        /// <summary>
        /// The same fixture as the other classes of the "Company" collection, so their documents
        /// are present here too.
        /// </summary>
        private readonly CompanyFixture company;

        public ReportJobs3Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Today's date in the yyyy-MM-dd form the filters and query strings take, fixed when the
        /// class is first used.
        /// </summary>
        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        private string Tag()
        {
            // Eight upper-case hex characters of a fresh GUID; tests put it in item and party
            // names so rows can be found by name.
            return Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        }

        /// <summary>A taxed (12 %) item of an HSN of its own, ten of them bought from a supplier of the state ("Supplier Scanner " + tag); its id.</summary>
        private string Item(string tag, string supplier = null)
        {
            // 8471 and four digits from the tag, each character's code modulo 10: a tag starting
            // "A3F0" gives 'A' 65 → 5, '3' 51 → 1, 'F' 70 → 0, '0' 48 → 8, so 84715108.
            string hsn = "8471" + string.Concat(tag.Take(4).Select(c => (char)('0' + c % 10)));
            // With no supplier given, a new GSTIN of state code 27, the company's own state, keeps
            // the purchase local. Ten at 600 is 6,000 taxable and 6,720 with tax, the figures the
            // outstanding, GSTR-4 and purchase-list tests expect.
            return JobDocuments.TaxedItem(company, hsn, "Scanner " + tag, Today, supplier ?? OutsideServices.NewGstin("27"), 10, 600);
        }

        private string Party(string master_type, string name, string gstin, string state)
        {
            return JobDocuments.Party(company, master_type, name, gstin, state);
        }

        private string Invoice(string vtype, string party, string gstin, string item, double qty, double rate, string ledger)
        {
            // Only an empty GSTIN makes the sale B2C; any other value, null included, makes it
            // B2B.
            return JobDocuments.Invoice(company, vtype, Today, party, gstin, gstin == "" ? AbSalesGSTType.B2C : AbSalesGSTType.B2B, item, qty, rate, ledger);
        }

        /// <summary>The central, state and integrated tax of a saved invoice's line, as Display_Invoice gives it.</summary>
        private double[] LineTaxes(string vtype, string id)
        {
            // The saved invoice is read back as JSON and only its first line is used, which fits
            // the one-line invoices these tests save.
            JObject doc = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=" + vtype + "&id=" + id));
            JToken line = doc["item_detail"][0];
            // Central, state and integrated tax, in that order.
            return new[] { (double)line["cgst_tax_amount"], (double)line["sgst_tax_amount"], (double)line["igst_tax_amount"] };
        }

        [Fact]
        public void A_sale_within_the_company_state_takes_central_and_state_tax_and_one_to_another_state_integrated_tax()
        {
            string tag = Tag(), item = Item(tag);
            string local = OutsideServices.NewGstin("27"), away = OutsideServices.NewGstin("29");
            // The same item, quantity and rate sold to a buyer of the company's state and to one
            // of state code 29.
            string within = Invoice("SalesInvoice", Party("Customer", "Pune buyer " + tag, local, "27"), local, item, 1, 1000, "Sales");
            string across = Invoice("SalesInvoice", Party("Customer", "Bengaluru buyer " + tag, away, "29"), away, item, 1, 1000, "Sales");
            // At 12 % on 1,000 the local sale splits 120 into 60 central and 60 state tax; the
            // sale across states carries all 120 as integrated tax.
            Assert.Equal(new[] { 60.0, 60.0, 0 }, LineTaxes("SalesInvoice", within));
            Assert.Equal(new[] { 0, 0, 120.0 }, LineTaxes("SalesInvoice", across));
        }

        [Fact]
        public void A_new_company_prints_a_sales_invoice_in_the_default_format_of_its_document_type()
        {
            string tag = Tag(), buyer = OutsideServices.NewGstin("27");
            string sale = Invoice("SalesInvoice", Party("Customer", "Nashik buyer " + tag, buyer, "27"), buyer, Item(tag), 2, 1500, "Sales");
            // An empty format_id leaves the choice of format to the document type's default.
            JObject answer = company.Call("ABUtilityService", "GetDocumentPrint?voucher_id=" + sale + "&format_id=&vtype=SALES_INVOICE&copies=1&fileType=PDF&digital_signature_selected=false");
            CompanyFixture.Ok(answer);
            // DocumentFile is a JSON array of bytes; each byte becomes one char so the PDF header
            // and text can be searched as a string.
            string pdf = new string(answer["DocumentFile"].Select(b => (char)(int)b).ToArray());
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("Nashik buyer " + tag, pdf);
            // A format id that matches nothing must be answered with DataNotFound.
            Assert.Equal(DataNotFound, (int)company.Call("ABUtilityService", "GetDocumentPrint?voucher_id=" + sale + "&format_id=" + Guid.NewGuid() + "&vtype=SALES_INVOICE&copies=1&fileType=PDF&digital_signature_selected=false")["ReturnCode"]);
        }

        [Fact]
        public void Gulf_VAT_return_of_a_period_without_documents_is_a_return_of_zeros()
        {
            JObject filter = JObject.FromObject(new AbIReportFilter());
            // January 2019 is expected to hold no documents of the company.
            filter["period_from"]["value"] = "2019-01-01"; filter["period_to"]["value"] = "2019-01-31";
            string xml = company.CallOk("ABReportService", "GetVATReturn_MiddleEastJson", filter);
            Assert.Contains("<vatReturnPeriod>Jan 2019</vatReturnPeriod>", xml);
            Assert.Contains("<standardRateRecoverableVAT>0</standardRateRecoverableVAT>", xml);
            // Fails on any element whose name ends in Amount and whose text begins with a digit 1
            // to 9, signed or not, so "0" and "0.00" pass while "12" or "-5" fail.
            Assert.DoesNotMatch("Amount>-?[1-9]", xml);
        }

        [Fact]
        public void Bank_stock_statement_values_the_stock_and_lists_what_customers_and_vendors_are_owed()
        {
            string tag = Tag(), buyer = OutsideServices.NewGstin("27"), item = Item(tag);
            // Four of the ten bought units are sold at 1,000, which leaves six in stock and a
            // receivable of 4,000 plus 12 %, 4,480.
            Invoice("SalesInvoice", Party("Customer", "Bank buyer " + tag, buyer, "27"), buyer, item, 4, 1000, "Sales");
            // The answer carries the stock rows and the customer and vendor outstanding rows as
            // JSON strings, and the PDF in DocumentFile.
            JObject answer = company.Call("ABReportService", "GetStockStatementForBank?from_date=" + Today + "&to_date=" + Today + "&view_id=&action=SendEmail");
            CompanyFixture.Ok(answer);
            JToken stock = JArray.Parse((string)answer["JsonDataTable"]).Single(r => (string)r["item_name"] == "Scanner " + tag);
            Assert.Equal(6, (double)stock["closing_qty"]);
            Assert.Equal(4480, (double)JArray.Parse((string)answer["JsonDataTableExtn"]).Single(r => (string)r["Party"] == "Bank buyer " + tag)["outstanding_lc"]);
            // The supplier is owed the whole purchase, ten at 600 with tax, 6,720; its name is the
            // one Item gives.
            Assert.Equal(6720, (double)JArray.Parse((string)answer["JsonDataTableExtn2"]).Single(r => (string)r["Party"] == "Supplier Scanner " + tag)["outstanding_lc"]);
            string pdf = new string(answer["DocumentFile"].Select(b => (char)(int)b).ToArray());
            Assert.Contains("Bank buyer " + tag, pdf);
        }

        [Fact]
        public void The_category_wise_stock_valuation_values_an_items_closing_stock_at_its_cost()
        {
            string tag = Tag(), buyer = OutsideServices.NewGstin("27"), item = Item(tag);
            Invoice("SalesInvoice", Party("Customer", "Valuation buyer " + tag, buyer, "27"), buyer, item, 4, 1000, "Sales");
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = filter["period_to"]["value"] = Today;
            filter["item"]["value"] = item;
            JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_StockValuationNew_CategoryWise, filter)).Single();
            // The expected rate is the cost price stored in the item's et_stock row with ri_tag 0,
            // read from the table, so the test does not depend on how that cost is worked out.
            double cost = double.Parse(company.Scalar("select cost_price from et_stock where item_id = '" + item + "' and ri_tag = 0"));
            Assert.Equal("Scanner " + tag, (string)row["item_name"]);
            // Quantity, rate and amount of the row must be six, that cost and six times it.
            Assert.Equal(new[] { 6, cost, 6 * cost }, new[] { "closing_stk_qty", "rate", "amount" }.Select(c => (double)row[c]));
        }

        [Fact]
        public void GSTR9_of_the_year_counts_a_sale_within_the_state_under_4B_and_its_purchase_credit_under_6B()
        {
            // The financial year runs April to March: in February 2025 fy is 2024 and the period
            // 2024-04-01 to 2025-03-31; from April 2025 it is 2025.
            int fy = DateTime.Today.Month >= 4 ? DateTime.Today.Year : DateTime.Today.Year - 1;
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = fy + "-04-01"; filter["period_to"]["value"] = (fy + 1) + "-03-31";
            // Reads the 4B row (taxable in data2, tax in data3 and data4) and the 6B Inputs row
            // (credit in data3 and data4) of the annual return; Single fails if either row is
            // missing or repeated.
            Func<double[]> figures = () =>
            {
                JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.gstr9_report, filter));
                JToken b2b = rows.Single(r => (string)r["seq"] == "4B"), inputs = rows.Single(r => (string)r["seq"] == "6B" && (string)r["data2"] == "Inputs");
                return new[] { (double)b2b["data2"], (double)b2b["data3"], (double)b2b["data4"], (double)inputs["data3"], (double)inputs["data4"] };
            };
            // Figures are taken before and after, so only this test's documents make the
            // difference.
            double[] before = figures();
            string tag = Tag(), buyer = OutsideServices.NewGstin("27");
            // The new item's purchase (6,000 and 720 tax) and the sale of two at 1,500 both fall
            // in the year.
            Invoice("SalesInvoice", Party("Customer", "Annual buyer " + tag, buyer, "27"), buyer, Item(tag), 2, 1500, "Sales");
            double[] after = figures();
            // Sale 3,000 with 180 central and 180 state tax; purchase credit 720 split 360 and
            // 360. Differences are rounded to two places to absorb floating-point error.
            Assert.Equal(new[] { 3000, 180, 180, 360, 360.0 }, after.Zip(before, (a, b) => Math.Round(a - b, 2)).ToArray());
        }

        [Fact]
        public void GST_portal_invoice_lists_give_a_registered_sale_and_its_purchase_under_B2B_only()
        {
            string tag = Tag(), buyer = OutsideServices.NewGstin("27");
            string sale = Invoice("SalesInvoice", Party("Customer", "Portal buyer " + tag, buyer, "27"), buyer, Item(tag), 1, 2000, "Sales");
            // Each portal list is asked for today with no GSTIN filter; a null answer is read as
            // an empty list.
            Func<string, string, JArray> list = (op, section) => JArray.Parse(company.CallOk("ABDataService", op + "?invoice_type=" + section + "&from_date=" + Today + "&to_date=" + Today + "&gst_no=") ?? "[]");
            JToken row = list("GetGSTInterationSaleInvoiceList", "B2B").Single(r => (string)r["voucher_id"] == sale);
            // One at 2,000 gives 240 tax, split into central and state and summed here.
            Assert.Equal(new object[] { buyer, 2000.0, 240.0 }, new object[] { (string)row["gst_no"], (double)row["taxable"], (double)row["cgst"] + (double)row["sgst"] });
            Assert.DoesNotContain(list("GetGSTInterationSaleInvoiceList", "B2CS"), r => (string)r["voucher_id"] == sale);
            // The item's purchase of ten at 600 must stand in the purchase B2B list under the
            // supplier's name.
            Assert.Contains(list("GetGSTInterationPurchaseInvoiceList", "B2B"), r => (string)r["party_name"] == "Supplier Scanner " + tag && (double)r["taxable"] == 6000);
        }

        [Fact]
        public void GSTR4_json_carries_a_purchase_from_a_registered_supplier_under_b2b()
        {
            string gstin = JobDocuments.CompanyGstin(company), tag = Tag(), supplier = OutsideServices.NewGstin("27");
            // The item is bought from this new supplier, so its purchase is the only b2b invoice
            // expected under that ctin.
            Item(tag, supplier);
            JObject json = JObject.Parse(company.CallOk("ABReportService", "GetGSTR4Json?gstin=" + gstin + "&from_date=" + Today + "&to_date=" + Today));
            JToken inv = json["b2b"].Single(b => (string)b["ctin"] == supplier)["inv"].Single();
            JToken item = inv["itms"].Single()["itm_det"];
            // Ten at 600 with 12 % tax within the state: value 6,720, taxable 6,000, 360 central
            // and 360 state, no integrated tax, no reverse charge, place of supply 27.
            Assert.Equal(new object[] { 6720.0, "N", "27", 6000.0, 360.0, 360.0, 0.0 },
                new object[] { (double)inv["val"], (string)inv["rchrg"], (string)inv["pos"], (double)item["txval"], (double)item["camt"], (double)item["samt"], (double)item["iamt"] });
        }

        /// <summary>The rows of a report of today.</summary>
        private JArray Report(AbMenuMaster menu)
        {
            // Only the period values are set on a default filter; both ends are today.
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = filter["period_to"]["value"] = Today;
            return JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)menu, filter));
        }

        [Fact]
        public void GSTR4_summary_counts_a_reverse_charge_purchase_under_4B_and_its_row_zooms_to_the_purchase()
        {
            // The summary's taxable text is cut to digits and dots and prefixed with "0", so
            // "1,000.00" becomes 01000.00, that is 1000, and a missing value becomes 0.
            Func<double> reverse_charge = () => double.Parse("0" + System.Text.RegularExpressions.Regex.Replace((string)Report(AbMenuMaster.menu_gstr4_filing)
                .Single(r => (string)r["description"] == "02.Summary of 4-B(B2B)")["taxable"] ?? "", "[^0-9.]", ""));
            double before = reverse_charge();
            string tag = Tag(), supplier = OutsideServices.NewGstin("27");
            // A reverse-charge purchase of two at 500, 1,000 taxable and 1,120 with tax, from a
            // new vendor; Item(tag), evaluated as an argument, saves the item's own purchase
            // first.
            JobDocuments.Invoice(company, "PurchaseInvoice", Today, Party("Vendor", "Carrier " + tag, supplier, "27"), supplier, AbSalesGSTType.B2B, Item(tag), 2, 500, "Purchase",
                edit: p => p.rcm_applicable = true);
            // The summary must grow by this purchase's 1,000 alone.
            Assert.Equal(1000, reverse_charge() - before);
            // The vendor's GSTIN is new, so Single finds the one row of this purchase.
            JToken row = Report(AbMenuMaster.menu_gstr4_b2b).Single(r => (string)r["gst"] == supplier);
            Assert.Equal(new object[] { "Yes", 1120.0, 1000.0 }, new object[] { (string)row["reverse_charge"], (double)row["bill_value"], (double)row["taxable"] });
        }

        [Fact]
        public void GSTR1_json_carries_an_advance_received_with_its_tax_and_the_part_a_sale_adjusts()
        {
            // Kerala: no other test's advances are of that state.
            string gstin = JobDocuments.CompanyGstin(company), tag = Tag(), buyer = OutsideServices.NewGstin("32"), item = Item(tag);
            string party = Party("Customer", "Advance buyer " + tag, buyer, "32");
            // An advance receipt of 2,240: the cash or bank ledger (debit_credit 0) and the
            // party's ledger (debit_credit 1) take the same amount, and the advance is tied to the
            // item as 2,000 taxable with 240 integrated tax, 12 % across states.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = Today, ["payment_voucher_type"] = (int)AbPaymentVoucherType.AdvanceReceipt, ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = 1 limit 1") },
                        ["debit_credit"] = 0, ["amount_fc"] = 2240.0, ["amount_lc"] = 2240.0 },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'") },
                        ["party"] = new JObject { ["id"] = party }, ["debit_credit"] = 1, ["amount_fc"] = 2240.0, ["amount_lc"] = 2240.0,
                        ["advance_payment_detail"] = new JArray(new JObject { ["item_id"] = item, ["amount"] = 2240.0, ["taxable"] = 2000.0, ["igst"] = 240.0 }) }),
            });
            // The sale of two at 1,000 (2,000 and 240 tax) sets off 1,120 of the advance, which is
            // 1,000 taxable and 120 tax.
            JobDocuments.Invoice(company, "SalesInvoice", Today, party, buyer, AbSalesGSTType.B2B, item, 2, 1000, "Sales", edit: s => s.item_detail[0].advance_amount = 1120);
            JObject r1 = JObject.Parse(company.CallOk("ABReportService", "GetGSTR1Json?gstin=" + gstin + "&from_date=" + Today + "&to_date=" + Today + "&gt=0&cur_gt=0&use_iff=false"));
            // For place of supply 32 the advance section (at) must hold rate 12, 2,000 and 240,
            // and the adjusted section (txpd) rate 12, 1,000 and 120, each with exactly one item
            // entry.
            Assert.Equal(new[] { 12, 2000, 240, 12, 1000, 120.0 }, new[] { "at", "txpd" }.Select(section => r1[section].Single(x => (string)x["pos"] == "32")["itms"].Single())
                .SelectMany(i => new[] { (double)i["rt"], (double)i["ad_amt"], (double)i["iamt"] }));
        }

        [Fact]
        public void GSTR1_B2CS_files_a_POS_bill_under_its_POS_customers_state_within_it_or_across()
        {
            // The company's NOS unit, used for the one POS line.
            string tag = Tag(), item = Item(tag), unit = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1");
            Func<string, string> bill = state =>
            {
                string customer = Guid.NewGuid().ToString(), id = Guid.NewGuid().ToString();
                // The phone is "98" and a number from 10,000,000 to 99,999,999 taken from the
                // customer id's hash: a remainder of 12,345 gives 9810012345.
                var address = new JObject { ["phone"] = "98" + (10000000 + Math.Abs(customer.GetHashCode()) % 90000000) };
                // With no state code the customer gets no country or state; otherwise the
                // company's state row of that code.
                if (state != null) { address["country"] = "IN"; address["state"] = company.Scalar("select id from mst_state where company_id = @c and code_no = '" + state + "' limit 1"); }
                company.CallOk("ABDataService", "SaveUpdate_POS_Customer?is_new_mode=true", new JObject { ["id"] = customer, ["name"] = "Counter buyer " + tag, ["address"] = address });
                // One item at 1,000 with the 12 % tax code and a bill of 1,120 paid in full in
                // cash; gst_type is Local for both bills, so only the customer's state differs.
                company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", new JObject
                {
                    ["id"] = id, ["vdate"] = Today, ["gst_type"] = (int)AbSalesGSTType.Local, ["pos_party"] = new JObject { ["id"] = customer },
                    ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                    ["counter"] = new JObject { ["id"] = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1") },
                    ["item_detail"] = new JArray(new JObject { ["id"] = Guid.NewGuid().ToString(), ["item"] = new JObject { ["id"] = item }, ["qty"] = 1, ["rate"] = 1000, ["amount"] = 1000,
                        ["taxable"] = 1000, ["unit"] = new JObject { ["id"] = unit }, ["tax"] = new JObject { ["id"] = company.Scalar("select id from mst_tax_code where company_id = @c and rate = 12 limit 1") } }),
                    ["document_billing_charges"] = new JObject { ["taxable_total"] = 1000, ["bill_value"] = 1120, ["bill_amount"] = 1120 },
                    ["tender_detail"] = new JArray(new JObject { ["tender"] = new JObject { ["id"] = company.Scalar("select id from mst_tender_type where company_id = @c and name = 'Cash'") }, ["amount"] = 1120 }),
                });
                return id;
            };
            // A customer of name and phone (the location's state, Maharashtra), then one from Gujarat.
            string local = bill(null), away = bill("24");
            // Expected place of supply, supply type and central, state and integrated tax of each
            // bill, which must give exactly one row in the B2C small report.
            Assert.Equal(new[] { "27-Maharashtra INTRA 60 60 0", "24-Gujarat INTER 0 0 120" }, new[] { local, away }.Select(id => Report(AbMenuMaster.ABGST_GSTR1_B2CSmall)
                .Where(r => (string)r["voucher_id"] == id).Select(r => r["place_of_supply"] + " " + r["supply_type"] + " " + r["cgst_tax_amount"] + " " + r["sgst_tax_amount"] + " " + r["igst_tax_amount"]).Single()));
        }

        [Fact]
        public void GSTR1_files_the_return_of_a_large_B2C_sale_under_CDNUR_as_B2CL_and_not_under_B2CS()
        {
            // A customer of state code 29 with no GSTIN, so the sale and its return are B2C.
            string tag = Tag(), item = Item(tag), party = Party("Customer", "Mysuru buyer " + tag, "", "29");
            // Eight at 13,000; the return below ties its line to this sale through the sale's id,
            // number, date and line id.
            string sale = Invoice("SalesInvoice", party, "", item, 8, 13000, "Sales");
            // One of the eight back (13,000 + 1,560, under the limit itself), against the sale of 116,480 to a buyer in Karnataka.
            string back = JobDocuments.Invoice(company, "SalesReturn", Today, party, "", AbSalesGSTType.B2C, item, 1, 13000, "Sales", edit: r => r.item_detail[0].parent = new AbLinkageRow
            {
                vid = sale, vno = company.Scalar("select vno from tr_invoice where id = '" + sale + "'"), date = Today, vtype = (int)AbMenuMaster.SalesInvoice,
                detail_id = company.Scalar("select id from tr_invoice_detail where vid = '" + sale + "'"),
            });
            // The note must stand once in the unregistered credit and debit note report as B2CL
            // with integrated tax, and be absent from the B2C small report.
            JToken note = Report(AbMenuMaster.RPT_GSTR1_CDNUR).Single(r => (string)r["voucher_id"] == back);
            Assert.Equal("B2CL 29-Karnataka 13000 1560", note["ur_type"] + " " + note["place_of_supply"] + " " + note["taxable"] + " " + note["igst_tax_amount"]);
            Assert.DoesNotContain(Report(AbMenuMaster.ABGST_GSTR1_B2CSmall), r => (string)r["voucher_id"] == back);
        }

        [Fact]
        public void The_sales_register_of_the_VAT_books_gives_a_sale_and_its_return_less_as_taxable_sales()
        {
            string tag = Tag(), buyer = OutsideServices.NewGstin("27"), item = Item(tag), party = Party("Customer", "Register buyer " + tag, buyer, "27");
            Invoice("SalesInvoice", party, buyer, item, 2, 1000, "Sales");
            Invoice("SalesReturn", party, buyer, item, 1, 1000, "Sales");
            // Rows of the party ordered by ZoomType, each written as ZoomType, quantity, taxable
            // sales and tax: the sale of two at 1,000 and the return of one, which enters
            // negative.
            Assert.Equal(new[] { "6 2 2000 240", "15 0 -1000 -120" }, Report(AbMenuMaster.Rpt_NepaliSalesRegister).Where(r => (string)r["party_id"] == party).OrderBy(r => (int)r["ZoomType"])
                .Select(r => string.Join(" ", new[] { "ZoomType", "qty", "taxable_sales", "tax_amount_sales" }.Select(c => (double)r[c]))));
        }

        [Fact]
        public void An_import_of_services_under_reverse_charge_stands_once_on_the_GSTR2_screen_among_the_imports()
        {
            string tag = Tag(), item = Item(tag);
            // A vendor with no GSTIN; the helper's purchase is switched to an import of services
            // under reverse charge before it is saved.
            string bought = JobDocuments.Invoice(company, "PurchaseInvoice", Today, Party("Vendor", "Overseas studio " + tag, "", "27"), "", AbSalesGSTType.B2B, item, 1, 2000, "Purchase",
                edit: p => { p.gst_type = (int)AbPurchaseGSTType.Import_Service; p.rcm_applicable = true; });
            // Comparing with a one-element array fails whether the purchase is missing, listed
            // twice or given another type.
            Assert.Equal(new[] { "Import" }, Report(AbMenuMaster.GSTR2).Where(r => (string)r["voucher_id"] == bought).Select(r => (string)r["type"]));
        }

        [Fact]
        public void Voucher_lists_of_the_item_wise_registers_offer_the_sales_and_purchase_invoices()
        {
            string tag = Tag(), buyer = OutsideServices.NewGstin("27");
            string sale = Invoice("SalesInvoice", Party("Customer", "Register buyer " + tag, buyer, "27"), buyer, Item(tag), 1, 1000, "Sales");
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = Today; filter["period_to"]["value"] = Today;
            // Both lists cover today: the sale is found by its id, the item's purchase by the
            // supplier name Item gives.
            Assert.Contains(JArray.Parse(company.CallOk("ABReportService", "GetVoucerListForFilter?report_type=Sales_Item", filter)), r => (string)r["voucher_id"] == sale);
            Assert.Contains(JArray.Parse(company.CallOk("ABReportService", "GetVoucerListForFilter?report_type=Purchase_Item", filter)), r => (string)r["party_name"] == "Supplier Scanner " + tag);
        }

        /// <summary>
        /// Return code expected for an unknown print format; as a static field it is set before any
        /// test uses it.
        /// </summary>
        private static readonly int DataNotFound = (int)APIReturnCode.DataNotFound;
    }
}
