/*
 * Posts fresh sales, purchases, vouchers, ledgers and items into the shared company, then asks
 * ABReportService (and a few ABDataService calls) for reports, PDFs, workbooks and mails and
 * checks the figures the test's own documents must produce. Rows are picked out by voucher_id,
 * party, item or GSTIN, since other tests' data lives in the same company. Filters start from a
 * serialized default AbIReportFilter and are narrowed by period, party, item or ledger. Tests that
 * change company setup restore it in finally blocks. Several post on days years ahead so a day's
 * profit and loss holds only their own vouchers.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Reports of the registered company through the host: exports with their amounts, the stock summary's average
    /// rates, the dashboard's figures kept for the day, a cancelled sale left out of the stock summary and the Power BI data, the GSTR-2 dashboard, the cost of a GST-registered company's purchase,
    /// the account confirmation mailed to a customer, and a calculated column in the report's view; the sales registers without the documents that only move goods.
    /// </summary>
    [Collection("Company")]
    public class ReportJobs10Tests
    {
        /// <summary>
        /// The collection fixture shared by every test class in the "Company" collection; its
        /// company keeps all their documents.
        /// </summary>
        private readonly CompanyFixture company;

        /// <summary>
        /// xUnit passes in the collection's single fixture instance.
        /// </summary>
        public ReportJobs10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Each call builds a fresh filter, so a test can change it without touching another
        /// call's. The period runs from the first of the current month to today; for example, on
        /// the 17th it covers the 1st to the 17th.
        /// </summary>
        private static JObject ThisMonth()
        {
            JObject filter = JObject.FromObject(new AbIReportFilter());
            // The chained assignment marks both period bounds applicable in one statement.
            filter["period_from"]["applicable"] = filter["period_to"]["applicable"] = true;
            filter["period_from"]["value"] = DateTime.Today.ToString("yyyy-MM-01"); filter["period_to"]["value"] = DateTime.Today.ToString("yyyy-MM-dd");
            return filter;
        }

        /// <summary>
        /// DocumentFile arrives as a JSON array of numbers, each turned into one byte. ISO-8859-1
        /// maps every byte to exactly one character, so the whole file decodes as text that regular
        /// expressions can search.
        /// </summary>
        private static string Pdf(JObject answer)
        {
            return System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(answer["DocumentFile"].Select(b => (byte)b).ToArray());
        }

        /// <summary>The cells of the rows of a workbook's sheet (by its name), as text, each in its column.</summary>
        private static string[][] Sheet(JObject answer, string name)
        {
            // x is the SpreadsheetML main namespace of sheet elements; r is the relationships
            // namespace that the workbook's sheet ids are qualified with.
            XNamespace x = "http://schemas.openxmlformats.org/spreadsheetml/2006/main", r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            // An .xlsx file is a zip package, so its bytes are opened as an archive held in
            // memory.
            using (var zip = new ZipArchive(new MemoryStream(answer["DocumentFile"].Select(b => (byte)b).ToArray())))
            {
                // Loads an XML part of the package by its path inside the zip.
                Func<string, XDocument> part = path => XDocument.Load(zip.GetEntry(path).Open());
                // The workbook lists each sheet by name with an r:id. Single requires the named
                // sheet to exist exactly once.
                string id = (string)part("xl/workbook.xml").Descendants(x + "sheet").Single(e => (string)e.Attribute("name") == name).Attribute(r + "id");
                // The workbook's relationships file maps that r:id to the sheet's part path in
                // Target.
                string target = (string)part("xl/_rels/workbook.xml.rels").Root.Elements().Single(e => (string)e.Attribute("Id") == id).Attribute("Target");
                // Turns a cell reference's letters into a zero-based column: "C5" gives 3 − 1 = 2,
                // and "AB7" gives 1 × 26 + 2 − 1 = 27.
                Func<XElement, int> column = c => ((string)c.Attribute("r")).TakeWhile(char.IsLetter).Aggregate(0, (n, l) => n * 26 + l - 'A' + 1) - 1;
                // Target may be absolute (/xl/worksheets/…) or relative to xl/, and the trim and
                // replace bring both to one form. Each row is spread over 200 slots, with "" where
                // a cell is absent, so the column indexes of every row match the header row. Cells
                // beyond column 200 are dropped.
                return part("xl/" + target.TrimStart('/').Replace("xl/", "")).Descendants(x + "row")
                    .Select(row => Enumerable.Range(0, 200).Select(i => row.Elements(x + "c").Where(c => column(c) == i).Select(c => c.Value).FirstOrDefault() ?? "").ToArray()).ToArray();
            }
        }

        /// <summary>A fan (12 % GST) bought from a supplier in Maharashtra: 10 at 1,500; its id and the supplier's GSTIN.</summary>
        private string[] Fans()
        {
            // tag[0] is a hex digit; its character code mod 90 plus 5100 gives the last four
            // digits of the HSN. For example, 'a' (97) gives 7 and "84145107". The supplier's
            // GSTIN begins with state code 27.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), supplier = OutsideServices.NewGstin("27");
            // The item id comes first and the supplier's GSTIN second; callers take one or the
            // other by index.
            return new[] { JobDocuments.TaxedItem(company, "8414" + (5100 + tag[0] % 90), "Fan " + tag, DateTime.Today.ToString("yyyy-MM-dd"), supplier, 10, 1500), supplier };
        }

        [Fact]
        public void Report_PDFs_and_the_GSTR1_workbook_carry_their_amounts()
        {
            // The buyer's GSTIN has state code 29, so the sale appears among the B2B rows of
            // GSTR-1.
            string buyer = OutsideServices.NewGstin("29");
            // The returned array holds the invoice's id first and its number second; both are used
            // below.
            string[] sale = JobDocuments.SalesInvoice(company, buyer);
            JObject filter = ThisMonth();
            string trial = Pdf(company.Call("ABReportService", "GetReportPrintPDF?report_type=" + AbMenuMaster.RPT_TRIAL_BALANCE + "&view_id=", filter));
            // The trial balance PDF must show the Sales ledger's line with an amount carrying
            // thousands and two decimals. The second check requires that no "Level(" text appears
            // in the PDF.
            Assert.Matches(@"\( +Sales +31000001 .*\d,\d{3}\.\d\d", trial);
            Assert.DoesNotContain(@"Level\(", trial);
            // Narrowing the filter to the invoice's party makes the sales register show this
            // invoice.
            filter["party"]["value"] = company.Scalar("select party_id from tr_invoice where id = '" + sale[0] + "'");
            // The register PDF line carries the invoice number and 11,200.00: the 10,000 taxable
            // plus 1,200 tax checked in the workbook below.
            Assert.Matches(@"Sales Invoice +" + sale[1] + " .*11,200\\.00", Pdf(company.Call("ABReportService", "GetReportPrintPDF?report_type=" + AbMenuMaster.RPT_SALES_REGISTER + "&view_id=", filter)));

            // The GSTR-1 export gets its own fresh month filter, so the party filter set above
            // does not apply to it.
            string[][] b2b = Sheet(company.Call("ABReportService", "GetReportPrintExportDetailToExcel?report_type=" + AbMenuMaster.RPT_GSTR1_Dashboard + "&view_id=", ThisMonth()), "b2b,sez,de");
            // Finds the buyer's row, then the column whose header begins with the caption followed
            // by "(", so a caption that merely starts another header's name does not match.
            Func<string, string> cell = caption => b2b.Single(row => row.Contains(buyer))[Array.FindIndex(b2b[0], c => c.StartsWith(caption + "("))];
            // A taxable 10,000 at 12 % gives tax 1,200.
            Assert.Equal(new[] { "10000", "1200" }, new[] { cell("Taxable"), cell("Tax Amount") });
        }

        [Fact]
        public void Stock_summaries_give_the_average_purchase_and_sales_rate()
        {
            // The fan was bought 10 at 1,500, which gives the average purchase rate.
            string item = Fans()[0];
            // Selling 5 fans at 2,140 to a new customer gives the average sales rate.
            JobDocuments.Invoice(company, "SalesInvoice", DateTime.Today.ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Customer", "Fan buyer " + item.Substring(0, 6), "", "27"), "",
                AbSalesGSTType.B2C, item, 5, 2140, "Sales");
            JObject filter = ThisMonth();
            filter["item"]["value"] = item;
            // Both stock reports must give the same averages for the item.
            foreach (AbMenuMaster report in new[] { AbMenuMaster.STOCK_DETAILS, AbMenuMaster.RPT_Stock_Summary_AE })
            {
                // The item filter leaves one row, the new fan's.
                JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)report, filter)).Single();
                Assert.Equal(new[] { 1500.0, 2140.0 }, new[] { (double)row["avg_purchase_rate"], (double)row["avg_sales_rate"] });
            }
        }

        [Fact]
        public void A_cancelled_sale_is_left_out_of_the_stock_summarys_receipts_issues_and_rates()
        {
            // The buyer is a new customer with state code 27; the same buyer takes both sales.
            string item = Fans()[0], buyer = JobDocuments.Party(company, "Customer", "Fan returner " + item.Substring(0, 6), "", "27"), today = DateTime.Today.ToString("yyyy-MM-dd");
            // This sale of 5 at 2,400 is cancelled below, so none of its quantity or rate should
            // count.
            string cancelled = JobDocuments.Invoice(company, "SalesInvoice", today, buyer, "", AbSalesGSTType.B2C, item, 5, 2400, "Sales");
            JobDocuments.Invoice(company, "SalesInvoice", today, buyer, "", AbSalesGSTType.B2C, item, 2, 2200, "Sales");
            // Cancelling takes the invoice id; voucher_no is left empty.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=SalesInvoice&voucher_id=" + cancelled + "&voucher_no=&remark=wrong");
            JObject filter = ThisMonth();
            filter["item"]["value"] = item;
            JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.STOCK_DETAILS, filter)).Single();
            // Received 10 from the purchase and issued only the 2 of the kept sale, so closing is
            // 10 − 2 = 8. The sales rate is the kept sale's 2,200, and the 5 at 2,400 are left
            // out.
            Assert.Equal(new[] { 10.0, 2.0, 8.0, 1500.0, 2200.0 }, new[] { (double)row["received"], (double)row["issued"], (double)row["closing"], (double)row["avg_purchase_rate"], (double)row["avg_sales_rate"] });
        }

        [Fact]
        public void Dashboard_key_figures_are_kept_for_the_day_and_shown_again_until_refreshed()
        {
            // type_list is a JSON array of one key figure's enum value, escaped for the query
            // string.
            string list = "GetDashboardKeyFiguresDataList?type_list=" + Uri.EscapeDataString("[" + (int)AbDashboardKeyFigures.YTDSales + "]");
            // Refresh true works the figure out afresh and stores it; Single requires one entry
            // for the one type asked.
            string worked = (string)JArray.Parse(company.CallOk("ABDataService", list, new JObject { ["Refresh"] = true })).Single()["Value"];
            // The stored row is the company's entry with no branches skipped; its data holds the
            // figure as a quoted string.
            Assert.Contains("\"" + worked + "\"", company.Scalar("select data from con_dashboard_static_data where company_id = @c and skip_branch_ids = '' and type = " + (int)AbDashboardKeyFigures.YTDSales));
            // A new sale changes this year's sales, so a fresh calculation would differ from the
            // stored value.
            JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            // With Refresh false the stored value comes back unchanged even though a sale was
            // added.
            Assert.Equal(worked, (string)JArray.Parse(company.CallOk("ABDataService", list, new JObject { ["Refresh"] = false })).Single()["Value"]);
        }

        [Fact]
        public void The_GSTR2_dashboard_lists_a_purchase_from_a_registered_supplier()
        {
            string supplier = Fans()[1];
            // The dashboard row is found by the supplier's GSTIN from Fans; Single requires
            // exactly one row for it.
            JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_GSTR2_Dashboard, ThisMonth())).Single(r => (string)r["gst_no"] == supplier);
            // 10 fans at 1,500 give a taxable 15,000; 12 % GST split into two halves of 6 % gives
            // 900 central and 900 state tax.
            Assert.Equal(new object[] { "B2B Invoice", 15000.0, 900.0, 900.0 }, new object[] { (string)row["type"], (double)row["taxable"], (double)row["cgst_tax_amount"], (double)row["sgst_tax_amount"] });
        }

        [Fact]
        public void A_GST_registered_company_keeps_its_purchase_cost_without_the_tax_it_claims()
        {
            // The company gets a GSTIN first, since a registered status needs one.
            JobDocuments.CompanyGstin(company);
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            string update = "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // The current status is kept so the finally block can restore it whatever happens in
            // between.
            int status = (int)basic["vat_gst_status"];
            basic["vat_gst_status"] = (int)AbVATGSTStatus.Registered;
            // Switching the company to Registered makes the purchase tax claimable from this point
            // on.
            company.CallOk("ABConfigurationService", update, basic);
            try
            {
                string item = Fans()[0];
                // Only purchases made after the switch count, so the fan is bought inside the try.
                // Its effective rate stays 1,500, without the 12 % tax added; the column reads
                // back as text with six decimals.
                Assert.Equal("1500.000000", company.Scalar("select effective_rate from tr_invoice_detail where item_id = '" + item + "'"));
                JObject filter = ThisMonth();
                filter["item"]["value"] = item;
                JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_STOCK_VALUATION, filter)).Single();
                // The stock value is 10 × 1,500 = 15,000; with the 12 % tax it is 16,800.
                Assert.Equal(new[] { 15000.0, 16800.0 }, new[] { (double)row["amount"], (double)row["value_with_tax"] });
            }
            finally
            {
                // Restores the saved status through the same update call, so later tests see the
                // company as it was.
                basic["vat_gst_status"] = status;
                company.CallOk("ABConfigurationService", update, basic);
            }
        }

        [Fact]
        public void A_cancelled_sale_is_left_out_of_the_Power_BI_register_stock_and_ledger()
        {
            // The company code read from the enterprise schema is what the Power BI data call
            // takes to pick the company.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), item = Fans()[0], today = DateTime.Today.ToString("yyyy-MM-dd"), code = company.Scalar("select code from enterprise.ent_company where id = @c");
            // The customer name carries a tag so the rows of this test can be found in the Power
            // BI lists.
            string buyer = JobDocuments.Party(company, "Customer", "BI buyer " + tag, "", "27"), cancelled = JobDocuments.Invoice(company, "SalesInvoice", today, buyer, "", AbSalesGSTType.B2C, item, 5, 2400, "Sales");
            JobDocuments.Invoice(company, "SalesInvoice", today, buyer, "", AbSalesGSTType.B2C, item, 2, 2200, "Sales");
            // The first sale of 5 is cancelled, leaving only the sale of 2 at 2,200.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=SalesInvoice&voucher_id=" + cancelled + "&voucher_no=&remark=wrong");
            // The query parameter is spelled comapny_code as the service reads it; max_rec caps
            // the rows returned.
            Func<string, JArray> data = report => JArray.Parse(company.CallOk("ABDataService", "GetPowerBIReportData?comapny_code=" + code + "&report_type=" + report + "&max_rec=60000"));
            // Only the kept sale is listed: 2 × 2,200 = 4,400 plus 12 % tax of 528 gives 4,928.
            Assert.Equal(new[] { 4928.0 }, data("SalesRegister").Where(r => (string)r["party_name"] == "BI buyer " + tag).Select(r => (double)r["bill_amount"]));
            // The stock balance is matched by item name, read from mst_item, and is 10 bought − 2
            // sold = 8.
            Assert.Equal(8.0, (double)data("StockBalance").Single(r => (string)r["item_name"] == company.Scalar("select name from mst_item where id = '" + item + "'"))["balance"]);
            // The customer's ledger nets to the kept bill's 4,928 debit; the cancelled bill adds
            // nothing.
            Assert.Equal(new[] { 4928.0 }, data("LedgerTransactions").Where(r => (string)r["party_name"] == "BI buyer " + tag).Select(r => (double)r["debit"] - (double)r["credit"]));
        }

        [Fact]
        public void A_customers_account_confirmation_is_mailed_to_the_customer()
        {
            // The third argument gives the new customer an email address, which the confirmation
            // is sent to.
            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "confirm@example.com");
            string party = company.Scalar("select party_id from tr_invoice where id = '" + sale[0] + "'"), today = DateTime.Today.ToString("yyyy-MM-dd");
            StandInServer mail_service;
            using (SmtpStandIn smtp = OutsideServices.StartMail(company, new StandInRouter(TextWriter.Null), out mail_service))
            using (mail_service)
            {
                // customer_vendor=0 chooses customers, and action=SendEmail mails the confirmation
                // rather than returning a file. The period is today only.
                company.CallOk("ABReportService", "GeneratePartyAccountConfirmation?period_from=" + today + "&period_to=" + today + "&party_ids=" + party +
                    "&customer_vendor=0&view_id=&print_type=1&action=SendEmail&branch_ids=");
                // Exactly one message must be captured, addressed to the customer alone.
                SmtpMessage mail = smtp.Messages.Single();
                Assert.Equal("confirm@example.com", mail.To.Single());
                Assert.StartsWith("Party Account Confirmation", mail.Header("Subject"));
            }
        }

        [Fact]
        public void The_account_confirmation_report_gives_the_balance_of_the_party_chosen()
        {
            // The sale is of 11,200 including tax to a new customer, so that customer's balance is
            // the invoice's total.
            string sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"))[0];
            JObject filter = ThisMonth();
            filter["party"]["value"] = company.Scalar("select party_id from tr_invoice where id = '" + sale + "'");
            // The party filter leaves a single row, the chosen customer's.
            JObject row = (JObject)JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_Party_Account_Confirmation, filter)).Single();
            // The closing balance is 11,200 on the debit side, in INR.
            Assert.Equal(new object[] { 11200.0, "Dr", "INR" }, new object[] { (double)row["Closing"], (string)row["ClosingDrCr"], (string)row["currency_code"] });
        }

        [Fact]
        public void The_cash_flow_gives_what_each_ledger_took_out_of_cash_and_the_cash_and_bank_balance_as_its_closing()
        {
            // The repairs ledger's id is made here so the payment can post to it and its row can
            // be found in the report.
            string repairs = Guid.NewGuid().ToString(), cash = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'");
            // A ledger needs a unique code in code_config; it goes under Indirect Expenses.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = repairs, ["name"] = "Repairs " + repairs.Substring(0, 6),
                ["code_config"] = new JObject { ["code"] = "RP" + repairs.Substring(0, 6) }, ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Indirect Expenses'") });
            // Pays 75 cash for repairs: repairs debited (side 0), cash credited (side 1).
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1") },
                ["narration"] = "repairs", ["conversion_rate"] = 1, ["currency_code"] = "INR", ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = repairs }, ["debit_credit"] = 0, ["amount_fc"] = 75.0, ["amount_lc"] = 75.0 },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = cash }, ["debit_credit"] = 1, ["amount_fc"] = 75.0, ["amount_lc"] = 75.0 }),
            });
            // The report covers this month; the cash flow rows carry the ledger's id in
            // voucher_id.
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_CASH_FLOW, ThisMonth()));
            // The last row is the closing, which the second assertion reads.
            JToken row = rows.Single(r => (string)r["voucher_id"] == repairs), closing = rows.Last();
            // The repairs row shows 75 on the credit side (1), the cash that went out for it.
            Assert.Equal(new[] { 1.0, 75.0 }, new[] { (double)row["debit_credit"], (double)row["amount"] });
            // The expected closing sums all approved transactions on cash or bank ledgers up to
            // today, debits positive and credits negative. The closing row's amount is taken as
            // positive when its debit_credit is 1 and negative otherwise, and the two are compared
            // to two decimals.
            Assert.Equal(double.Parse(company.Scalar("select sum(case when t.debit_credit = 0 then t.amount else -t.amount end) from et_transaction_master t inner join mst_ledger l on l.id = t.gl_id " +
                "where t.company_id = @c and l.cash_bank_type <> 0 and t.approval_status = 1 and t.vdate <= current_date()")), ((int)closing["debit_credit"] == 1 ? 1 : -1) * (double)closing["amount"], 2);
        }

        /// <summary>A bill (a sale, or the kind given booked to the ledger named) of a new untaxed service to the party from the default location, of the date and due date given; its id.</summary>
        private string Bill(string party, DateTime vdate, DateTime due, double amount, string vtype = "SalesInvoice", string ledger = "Sales")
        {
            // Document builds the bill's JSON with its own GUID id, which is returned below
            // without reading the save's answer.
            JObject bill = JobDocuments.Document(company, party, company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), 1, amount, vdate.ToString("yyyy-MM-dd"));
            // The due date is what the ageing reports age from, separately from the bill's date.
            bill["due_date"] = due.ToString("yyyy-MM-dd");
            // The posting ledger is looked up by name, so the same helper books sales to Sales and
            // purchases to Purchase.
            bill["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = '" + ledger + "' limit 1") };
            // vtype in the query picks the kind of document, sale or purchase.
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", bill);
            return (string)bill["id"];
        }

        /// <summary>A new party of the kind given (Customer, Vendor) with a bill of 800 dated 75 days ago and due 45 days ago (a sale to a customer, a purchase from a vendor; dated
        /// before last month, whose GSTR-1 GstJob9Tests checks: the bill's service has no HSN); the party's id and the bill's.</summary>
        private string[] Overdue(string kind)
        {
            string party = JobDocuments.Party(company, kind, "Overdue " + kind + " " + Guid.NewGuid().ToString().Substring(0, 6), "", "27");
            // Due 45 days ago puts the bill in the second band of 30-day steps (31 to 60 days).
            DateTime due = DateTime.Today.AddDays(-45), dated = DateTime.Today.AddDays(-75);
            // Returns the party id first and the bill id second.
            return new[] { party, kind == "Vendor" ? Bill(party, dated, due, 800, "PurchaseInvoice", "Purchase") : Bill(party, dated, due, 800) };
        }

        /// <summary>An ageing report of this month for the party given.</summary>
        private JObject Ageing(AbMenuMaster report, string party)
        {
            JObject filter = ThisMonth();
            filter["party"]["value"] = party;
            return company.Call("ABReportService", "GetReportData?report_type=" + (int)report, filter);
        }

        /// <summary>A column of a bill's row (by its id) of a report's answer.</summary>
        private static double Cell(JObject answer, string bill, string column)
        {
            return (double)JArray.Parse(CompanyFixture.Ok(answer)).Single(r => (string)r["voucher_id"] == bill)[column];
        }

        [Fact]
        public void The_customer_ageing_by_month_puts_an_open_bill_in_the_month_it_fell_due_and_one_not_yet_due_apart()
        {
            string customer = JobDocuments.Party(company, "Customer", "Ageing buyer " + Guid.NewGuid().ToString().Substring(0, 6), "", "27");
            // AddDays(1 − Day) goes back to the first of this month, and AddMonths(−2) then goes
            // two months further. For example, on the 17th it goes back 16 days to the 1st, then
            // to the 1st two months earlier.
            DateTime two_back = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-2);
            // The old bill is dated and due on that first day, at 1,000; the fresh one is dated
            // today and due in 30 days, at 500.
            string old = Bill(customer, two_back, two_back, 1000), fresh = Bill(customer, DateTime.Today, DateTime.Today.AddDays(30), 500);
            JObject answer = Ageing(AbMenuMaster.Rpt_CustomerVendorAgeingAnalysesMonthwise_Customerwise, customer);
            // JsonDataTableExtn is a pipe-separated list of captions; its third entry labels the
            // month the old bill fell due, as "yyyy-MMM".
            Assert.Equal(two_back.ToString("yyyy-MMM"), ((string)answer["JsonDataTableExtn"]).Split('|')[2]);
            // The old bill sits entirely in the third month column; the fresh one is wholly not
            // due and has nothing in the first.
            Assert.Equal(new[] { 1000.0, 0.0, 500.0, 0.0 }, new[] { Cell(answer, old, "Ageing3"), Cell(answer, old, "not_due"), Cell(answer, fresh, "not_due"), Cell(answer, fresh, "Ageing1") });
        }

        [Fact]
        public void The_customer_ageing_puts_an_open_bill_in_its_band_of_days_past_due_and_one_not_yet_due_apart()
        {
            string[] customer = Overdue("Customer");
            string fresh = Bill(customer[0], DateTime.Today, DateTime.Today.AddDays(30), 300);
            // The overdue bill of 800 and the fresh one of 300 belong to the same customer, so one
            // report answer holds both.
            JObject answer = Ageing(AbMenuMaster.Rpt_CustomerVendorAgeingAnalyses_Customerwise, customer[0]);
            // The company's bands of days are the default 30, 60, 90, 120, 150 and 180: 45 days past due is the second.
            Assert.Equal(new[] { 800.0, 0.0, 300.0, 0.0 }, new[] { Cell(answer, customer[1], "Ageing2"), Cell(answer, customer[1], "not_due"), Cell(answer, fresh, "not_due"), Cell(answer, fresh, "Ageing1") });
        }

        [Fact]
        public void The_vendor_ageing_puts_a_purchase_bill_owed_in_its_band_of_days_past_due()
        {
            string[] vendor = Overdue("Vendor");
            // The vendor's purchase bill of 800, 45 days past due, goes to the second band with
            // nothing not due.
            JObject answer = Ageing(AbMenuMaster.Rpt_CustomerVendorAgeingAnalyses_Vendorwise, vendor[0]);
            Assert.Equal(new[] { 800.0, 0.0 }, new[] { Cell(answer, vendor[1], "Ageing2"), Cell(answer, vendor[1], "not_due") });
        }

        [Fact]
        public void The_customer_bill_to_bill_ageing_puts_an_open_bill_owed_in_its_band_and_on_the_debit_side()
        {
            string[] customer = Overdue("Customer");
            // Bill to bill, the customer's 800 is both in its band and owed on the debit side.
            JObject answer = Ageing(AbMenuMaster.ReportCustomeAgeingAnalysesBilltoBill, customer[0]);
            Assert.Equal(new[] { 800.0, 800.0 }, new[] { Cell(answer, customer[1], "Ageing2"), Cell(answer, customer[1], "outstanding_amount_debit") });
        }

        [Fact]
        public void The_payable_bill_to_bill_ageing_puts_a_purchase_bill_owed_in_its_band_and_on_the_credit_side()
        {
            string[] vendor = Overdue("Vendor");
            // Payable bill to bill, the vendor's 800 is both in its band and on the credit side.
            JObject answer = Ageing(AbMenuMaster.ReportCustomerVendor_AgeingAnalyses_BilltoBill_Payable, vendor[0]);
            Assert.Equal(new[] { 800.0, 800.0 }, new[] { Cell(answer, vendor[1], "Ageing2"), Cell(answer, vendor[1], "outstanding_amount_credit") });
        }

        [Fact]
        public void The_ageing_of_customers_and_vendors_shows_an_opening_bill_with_its_amount()
        {
            // Saves one opening bill for a new party and returns the party id and the bill id.
            // side is 0 (debit) for the customer and 1 (credit) for the vendor; the bill is in INR
            // at rate 1.
            Func<string, int, double, string[]> opening = (kind, side, amount) =>
            {
                string party = JobDocuments.Party(company, kind, "Opening " + kind + " " + Guid.NewGuid().ToString().Substring(0, 6), "", "27"), bill = Guid.NewGuid().ToString();
                // master_id is the party and voucher_type its kind; the body is an array, here of
                // one bill.
                company.CallOk("ABDataService", "SaveOpeningBillsOutstanding?is_new_mode=true&master_id=" + party + "&voucher_type=" + kind, new JArray(new JObject
                {
                    ["bill_id"] = bill, ["bill_no"] = "OB-" + side, ["bill_date"] = "2026-03-31", ["debit_credit"] = side, ["outstanding_fc"] = amount, ["outstanding_lc"] = amount,
                    ["conversion_rate"] = 1, ["currency"] = "INR", ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1") },
                    ["party"] = new JObject { ["id"] = party },
                }));
                return new[] { party, bill };
            };
            // The customer's opening bill is 15,000 on the debit side; the vendor's is 22,750 on
            // the credit side.
            string[] customer = opening("Customer", 0, 15000), vendor = opening("Vendor", 1, 22750);
            // Each opening bill must show its full amount both in the party's ageing and in the
            // outstanding report.
            Assert.Equal(new[] { 15000.0, 15000.0, 22750.0, 22750.0 }, new[] { Cell(Ageing(AbMenuMaster.Rpt_CustomerVendorAgeingAnalyses_Customerwise, customer[0]), customer[1], "bill_amount"),
                Cell(Ageing(AbMenuMaster.RPT_OUTSTANDING, customer[0]), customer[1], "bill_amount"), Cell(Ageing(AbMenuMaster.Rpt_CustomerVendorAgeingAnalyses_Vendorwise, vendor[0]), vendor[1], "bill_amount"),
                Cell(Ageing(AbMenuMaster.RPT_OUTSTANDING, vendor[0]), vendor[1], "bill_amount") });
        }

        [Fact]
        public void The_outstanding_report_ages_an_opening_bill_from_its_own_date()
        {
            // This opening bill carries no location, only its party, so the outstanding report
            // must age it without one.
            string customer = JobDocuments.Party(company, "Customer", "Aged opening " + Guid.NewGuid().ToString().Substring(0, 6), "", "27"), bill = Guid.NewGuid().ToString();
            company.CallOk("ABDataService", "SaveOpeningBillsOutstanding?is_new_mode=true&master_id=" + customer + "&voucher_type=Customer", new JArray(new JObject
            {
                ["bill_id"] = bill, ["bill_no"] = "OB-AGE", ["bill_date"] = "2025-12-15", ["debit_credit"] = 0, ["outstanding_fc"] = 7300, ["outstanding_lc"] = 7300,
                ["conversion_rate"] = 1, ["currency"] = "INR", ["party"] = new JObject { ["id"] = customer },
            }));
            // The days shown are today minus the bill's own date, so the age counts from the bill
            // date and not from the period's start.
            Assert.Equal((DateTime.Today - new DateTime(2025, 12, 15)).Days, Cell(Ageing(AbMenuMaster.RPT_OUTSTANDING, customer), bill, "days"));
        }

        /// <summary>A new ledger under the group named, with the loan details given; its id.</summary>
        private string NewLedger(string group, JObject loan_info = null)
        {
            // The id is made here so the caller can post to the ledger at once.
            string id = Guid.NewGuid().ToString();
            // Name and code both carry a GUID fragment so they are unique. An absent loan_info is
            // sent as an empty object rather than null.
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject { ["id"] = id, ["name"] = group + " " + id.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "NL" + id.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = '" + group + "'"), ["loan_info"] = loan_info ?? new JObject() });
            return id;
        }

        /// <summary>A payment or receipt of the date given from the default location, the amount debited to one ledger and credited to the other (by id), the party given on the credit; its id.</summary>
        private string Voucher(string vtype, DateTime vdate, string debit, string credit, double amount, string party = null)
        {
            // Each voucher gets its own GUID id, which is returned.
            string id = Guid.NewGuid().ToString();
            // Builds one ledger line of the given side (0 debit, 1 credit), with the same amount
            // in foreign and local currency.
            Func<string, int, JObject> line = (ledger, side) => new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = ledger }, ["debit_credit"] = side,
                ["amount_fc"] = amount, ["amount_lc"] = amount };
            JObject credit_line = line(credit, 1);
            // Only the credit line carries the party, which is how a receipt from a customer is
            // tied to them.
            if (party != null) credit_line["party"] = new JObject { ["id"] = party };
            // vtype picks payment or receipt; both go through the same save call.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=" + vtype + "&is_new_mode=true", new JObject
            {
                ["id"] = id, ["vdate"] = vdate.ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["conversion_rate"] = 1, ["currency_code"] = "INR", ["ledger_detail"] = new JArray(line(debit, 0), credit_line),
            });
            return id;
        }

        [Fact]
        public void The_customer_ageing_takes_a_receipt_off_the_oldest_bill_and_bands_what_is_left_a_cancelled_receipt_taking_nothing()
        {
            // The customer owes 800, due 45 days ago.
            string[] customer = Overdue("Customer");
            // A second bill of 300, not due for 30 days, is owed beside it.
            Bill(customer[0], DateTime.Today, DateTime.Today.AddDays(30), 300);
            // A receipt debits Cash and credits the customer's own ledger (its under_ledger_id),
            // naming the customer on the credit.
            Func<DateTime, double, string> receipt = (vdate, amount) => Voucher("Receipt", vdate, company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'"),
                company.Scalar("select under_ledger_id from mst_party where id = '" + customer[0] + "'"), amount, customer[0]);
            // A receipt of 200 today comes off the oldest bill first.
            receipt(DateTime.Today, 200);
            // A receipt of 500 twenty days ago, then cancelled, takes nothing off.
            company.CallOk("ABDataService", "CancelDocument?voucher_type=Receipt&voucher_id=" + receipt(DateTime.Today.AddDays(-20), 500) + "&voucher_no=&remark=bounced");
            // This ageing gives a single row per customer, so Single takes it.
            JToken row = JArray.Parse(CompanyFixture.Ok(Ageing(AbMenuMaster.FormRptCustomerAgeing, customer[0]))).Single();
            // 800 − 200 leaves 600 in the second band, 300 is not due, and 900 is outstanding; the
            // cancelled 500 took nothing off.
            Assert.Equal(new[] { 600.0, 300.0, 900.0 }, new[] { (double)row["Ageing2"], (double)row["not_due"], (double)row["outstanding"] });
        }

        [Fact]
        public void The_ledger_wise_ageing_by_month_puts_a_customers_open_bill_on_the_debit_side_and_a_vendors_on_the_credit_side()
        {
            string[] customer = Overdue("Customer"), vendor = Overdue("Vendor");
            // The customer's open bill of 800 is on the debit side.
            Assert.Equal(800.0, Cell(Ageing(AbMenuMaster.AgeingSundryDebtorsMonthWiseBilltoBillLedgerWise, customer[0]), customer[1], "outstanding_amount_debit"));
            // The vendor's open bill of 800 is on the credit side.
            Assert.Equal(800.0, Cell(Ageing(AbMenuMaster.VendorAgeingDueonAnalysesMonthWiseBilltoBillLedgerWise, vendor[0]), vendor[1], "outstanding_amount_credit"));
        }

        [Fact]
        public void The_loan_interest_summary_works_out_a_loans_interest_to_the_periods_end_and_the_loan_confirmation_lists_the_loan()
        {
            // A loan ledger with a 12 % rate of interest and no other loan settings.
            string loan = NewLedger("Loans and Advances (Asset)", new JObject { ["is_loan_account"] = true, ["roi"] = 12 });
            // Paying 10,000 out of cash 29 days ago debits the loan ledger, so the loan stands on
            // the debit side.
            Voucher("Payment", DateTime.Today.AddDays(-29), loan, company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'"), 10000);
            JObject filter = ThisMonth();
            // The period starts 60 days back, so it covers the payment.
            filter["period_from"]["value"] = DateTime.Today.AddDays(-60).ToString("yyyy-MM-dd");
            filter["ledger"]["value"] = loan;
            // 30 days at 12 % simple: 10,000 x 0.12 x 30 / 365.
            JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_LoanInterestSummary_DebtorsCreditors, filter)).Single();
            // From the payment 29 days ago to today, both counted, is 30 days: 10,000 × 0.12 × 30
            // ÷ 365 = 98.630…, rounded to 98.63.
            Assert.Equal(new object[] { 10000.0, "Dr.", 98.63 }, new object[] { (double)row["Amount"], (string)row["drcr"], Math.Round((double)row["int_amount"], 2) });
            // The loan confirmation lists the 10,000 as a debit.
            Assert.Equal(10000.0, (double)JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.RPT_Loan_Account_Confirmation, filter)).Single()["debit"]);
        }

        [Fact]
        public void The_company_budget_against_actual_and_the_profit_and_loss_forms_show_a_ledgers_spending()
        {
            string travel = NewLedger("Indirect Expenses");
            // A budget of 5,000 for the travel ledger over this month to date.
            company.CallOk("ABDataService", "SaveBudgetAllocation", new JObject { ["id"] = Guid.NewGuid().ToString(), ["amount"] = 5000, ["for_year"] = DateTime.Today.Year,
                ["from_date"] = DateTime.Today.ToString("yyyy-MM-01"), ["to_date"] = DateTime.Today.ToString("yyyy-MM-dd"), ["gl"] = new JObject { ["id"] = travel } });
            // A payment of 1,200 today from cash is the ledger's actual spending.
            Voucher("Payment", DateTime.Today, travel, company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'"), 1200);
            // Picks the row whose key column holds the travel ledger's id; Single requires exactly
            // one.
            Func<AbMenuMaster, JObject, string, JToken> row = (menu, filter, key) =>
                JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)menu, filter)).Single(r => (string)r[key] == travel);
            JToken budget = row(AbMenuMaster.Rpt_CompanyWiseBudgetVsActual, ThisMonth(), "gl_id");
            // Variance is budget − actual: 5,000 − 1,200 = 3,800.
            Assert.Equal(new[] { 5000.0, 1200.0, 3800.0 }, new[] { (double)budget["budget"], (double)budget["actual"], (double)budget["variance"] });
            // The three profit and loss forms each list the ledger, keyed by voucher_id, with
            // 1,200 closing.
            foreach (AbMenuMaster menu in new[] { AbMenuMaster.Rpt_GroupBalanceSheetProfit, AbMenuMaster.Rpt_ProfitLossStatmentWithTrading_VerticalHorizontal, AbMenuMaster.Rpt_ProfitLossComparativeStatment_VerticalHorizontal })
                Assert.Equal(1200.0, (double)row(menu, ThisMonth(), "voucher_id")["Closing"]);
            JObject tomorrow = ThisMonth();
            // On tomorrow, today's 1,200 is part of the opening balance.
            tomorrow["period_from"]["value"] = tomorrow["period_to"]["value"] = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            Assert.Equal(1200.0, (double)row(AbMenuMaster.Rpt_OpeningBalanceSheet_VerticalHorizontal, tomorrow, "voucher_id")["amount"]);
        }

        [Fact]
        public void The_two_sided_profit_and_loss_skipping_zero_rows_of_a_day_with_nothing_posted_keeps_its_heads_and_totals()
        {
            JObject filter = ThisMonth();
            // A day three years ahead, on which the test itself posts nothing.
            filter["period_from"]["value"] = filter["period_to"]["value"] = DateTime.Today.AddYears(3).ToString("yyyy-MM-dd");
            // skip_zero 1 asks the report to leave out rows whose balance is zero.
            filter["skip_zero"]["value"] = "1";
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_BalanceSheetProfit_VerticalHorizontal, filter));
            // Only the heads and the totals are left, all at zero, with Expenses on the left and
            // Income on the right.
            Assert.Equal(new[] { "Expenses|0|Income|0", "Total|0|Total|0" }, rows.Select(r => r["Name"] + "|" + (double)r["Closing"] + "|" + r["Name_Right"] + "|" + (double)r["Closing_Right"]));
        }

        [Fact]
        public void The_two_sided_profit_and_loss_shows_a_loss_for_the_year_on_the_income_side()
        {
            // A day four years and eleven days ahead, unlike the other tests' days, so the 200 is
            // the only posting this test makes on it.
            DateTime day = DateTime.Today.AddYears(4).AddDays(11);
            // A payment debiting Purchase and crediting Cash of 200: an expense with no income, so
            // a loss of 200.
            Voucher("Payment", day, company.Scalar("select id from mst_ledger where company_id = @c and name = 'Purchase'"), company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'"), 200);
            JObject filter = ThisMonth();
            filter["period_from"]["value"] = filter["period_to"]["value"] = day.ToString("yyyy-MM-dd");
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_BalanceSheetProfit_VerticalHorizontal, filter));
            // Names may carry padding, so they are trimmed before matching the loss row on the
            // right side.
            Assert.Equal(200.0, (double)rows.Single(r => ((string)r["Name_Right"]).Trim() == "Loss for the year")["Closing_Right"]);
        }

        [Fact]
        public void Each_two_sided_profit_and_loss_lays_the_loss_or_profit_on_its_side_and_totals_each_side()
        {
            // The loss day and the profit day follow each other, so each day is checked on its
            // own.
            DateTime loss = DateTime.Today.AddYears(5).AddDays(23), profit = loss.AddDays(1);
            Func<string, string> ledger = name => company.Scalar("select id from mst_ledger where company_id = @c and name = '" + name + "'");
            // 400 paid for purchases on the loss day.
            Voucher("Payment", loss, ledger("Purchase"), ledger("Cash"), 400);
            // 900 received for sales on the profit day.
            Voucher("Receipt", profit, ledger("Cash"), ledger("Sales"), 900);
            foreach (AbMenuMaster menu in new[] { AbMenuMaster.Rpt_BalanceSheetProfit_VerticalHorizontal, AbMenuMaster.Rpt_GroupBalanceSheetProfit_VerticalHorizontal, AbMenuMaster.Rpt_GroupBalanceSheetProfit,
                AbMenuMaster.Rpt_ProfitLossComparativeStatment_VerticalHorizontal, AbMenuMaster.Rpt_ProfitLossStatmentWithTrading_VerticalHorizontal, AbMenuMaster.Rpt_ProfitLossStatmentWithTrading_OffsetLedger })
                foreach (string skip in new[] { "0", "1" })
                    foreach (DateTime day in new[] { loss, profit })
                    {
                        // Each run has a filter of its own for one day with the skip_zero setting
                        // under test.
                        JObject filter = ThisMonth();
                        filter["period_from"]["value"] = filter["period_to"]["value"] = day.ToString("yyyy-MM-dd");
                        filter["skip_zero"]["value"] = skip;
                        JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)menu, filter));
                        // The loss on the income (right) side, a profit on the expenses side; the Total row last, each side's sum.
                        string side = day == loss ? "_Right" : "", result = day == loss ? "Loss for the year" : "Profit for the year";
                        // A side's name may be null where the other side has more rows, so null
                        // becomes "" before trimming.
                        double amount = (double)rows.Single(r => ((string)r["Name" + side] ?? "").Trim() == result)["Closing" + side];
                        // The menu and skip_zero lead the compared text so a failure names its
                        // case. Loss day: 400 of expense on the left, a 400 loss on the right,
                        // both totals 400. Profit day: 900 of income on the right, a 900 profit on
                        // the left, both totals 900.
                        Assert.Equal(menu + " " + skip + (day == loss ? " 400 400|400" : " 900 900|900"), menu + " " + skip + " " + amount + " " + (double)rows.Last["Closing"] + "|" + (double)rows.Last["Closing_Right"]);
                    }
        }

        [Fact]
        public void The_two_sided_opening_balance_sheet_lays_the_liabilities_and_the_assets_each_on_its_side()
        {
            // A day six years and forty-one days ahead, so this journal is the only posting the
            // test makes there.
            DateTime day = DateTime.Today.AddYears(6).AddDays(41);
            // Two liability ledgers come first, then three asset ledgers; the order fixes which
            // lines are credits.
            string[] ledgers = { NewLedger("Capital Account"), NewLedger("Sundry Creditors"), NewLedger("Bank Accounts"), NewLedger("Fixed Assets"), NewLedger("Sundry Debtors") };
            // The credits total 14,000 + 3,500 = 17,500 and the debits 6,000 + 9,000 + 2,500 =
            // 17,500, so the journal balances.
            double[] amounts = { 14000, 3500, 6000, 9000, 2500 };
            // The first two lines (i < 2) are credits and the rest debits, with empty nested
            // objects for the parts this journal doesn't use.
            company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = day.ToString("yyyy-MM-dd"), ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1") },
                ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(), ["ledger_detail"] = new JArray(ledgers.Select((l, i) => new JObject { ["id"] = Guid.NewGuid().ToString(),
                    ["ledger"] = new JObject { ["id"] = l }, ["party"] = new JObject(), ["debit_credit"] = i < 2 ? 1 : 0, ["amount_fc"] = amounts[i], ["amount_lc"] = amounts[i] })),
            });
            // Returns the opening balance sheet as of the given day with the given skip_zero
            // value.
            Func<DateTime, string, JArray> sheet = (on, skip) =>
            {
                JObject filter = ThisMonth();
                filter["period_from"]["value"] = filter["period_to"]["value"] = on.ToString("yyyy-MM-dd");
                filter["skip_zero"]["value"] = skip;
                return JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_OpeningBalanceSheet_VerticalHorizontal, filter));
            };
            // A head's balance, debit less credit, by its amount and its Dr/Cr (other tests' postings may leave a head's balance on its other side).
            Func<JArray, string, double> head = (on, side) => (double)on[0]["amount" + side] * ((int)on[0]["debit_credit" + side] == 1 ? -1 : 1);
            // Both skip_zero values must give the same heads and ledger rows.
            foreach (string skip in new[] { "0", "1" })
            {
                // The opening sheet on the journal's day does not include it yet, and the one a
                // day later does. The difference between them is the journal's own effect, so
                // postings already there cancel out.
                JArray before = sheet(day, skip), rows = sheet(day.AddDays(1), skip);
                // Capital and the creditor under the liabilities (left), the bank, the machine and the debtor under the assets (right); each head grown by its side's 17,500.
                Assert.Equal(skip + " Liabilities 17500|Assets 17500 14000|3500|R6000|R9000|R2500", skip + " " + rows[0]["name"] + " " + (head(before, "") - head(rows, "")) + "|" + rows[0]["name_Right"] + " "
                    + (head(rows, "_Right") - head(before, "_Right")) + " " + string.Join("|", ledgers.Select(l => rows.Any(r => (string)r["voucher_id"] == l)
                    ? "" + (double)rows.Single(r => (string)r["voucher_id"] == l)["amount"] : "R" + (double)rows.Single(r => (string)r["voucher_id_Right"] == l)["amount_Right"])));
            }
        }

        [Fact]
        public void The_primary_ledger_and_account_group_outstanding_list_a_customers_open_bill()
        {
            string[] customer = Overdue("Customer");
            // Five outstanding reports each give the customer's open bill as 800 outstanding in
            // local currency.
            foreach (AbMenuMaster menu in new[] { AbMenuMaster.ACCOUNT_GROUP_WISE_OUTSTANDING, AbMenuMaster.LEDGER_OUTSTANDING, AbMenuMaster.LEDGER_OUTSTANDING_PRIMARY,
                AbMenuMaster.PARTY_OUTSTANDING_PRIMARY, AbMenuMaster.PRIMARY_OUTSTANDING })
                Assert.Equal(800.0, Cell(Ageing(menu, customer[0]), customer[1], "outstanding_lc"));
        }

        [Fact]
        public void A_bundle_sold_and_bought_lists_its_items_under_the_bundle_in_the_bundle_sales_and_purchase_production_registers()
        {
            // The inventory setup is read, changed in show_bundle_detail only and written back, so
            // bundle items are shown in the registers.
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId));
            inventory["show_bundle_detail"] = true;
            company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, inventory);
            // The kit is a bundle of 1 ink at 40 % of its cost and 2 pens at 60 %; all three are
            // services, so no stock is needed.
            string ink = Service("Ink"), pen = Service("Pen"), kit = Service("Kit", new JArray(new JObject { ["item_id"] = ink, ["qty"] = 1, ["cost_percentage"] = 40 },
                new JObject { ["item_id"] = pen, ["qty"] = 2, ["cost_percentage"] = 60 }));
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // 3 kits sold at 100 is a bundle line of 300.
            string sale = JobDocuments.Invoice(company, "SalesInvoice", today, JobDocuments.Party(company, "Customer", "School " + kit.Substring(0, 6), "", "27"), "", AbSalesGSTType.B2C, kit, 3, 100, "Sales");
            // 5 kits bought at 80 is a bundle line of 400.
            string purchase = JobDocuments.Invoice(company, "PurchaseInvoice", today, JobDocuments.Party(company, "Vendor", "Maker " + kit.Substring(0, 6), "", "27"), "", AbSalesGSTType.B2C, kit, 5, 80, "Purchase");
            // Each bundle item's share of the bundle's amount (40 % and 60 %), beside the bundle line.
            Func<AbMenuMaster, string, string> listed = (report, vid) => string.Join("|", JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)report, ThisMonth()))
                .Where(r => (string)r["voucher_id"] == vid).Select(r => r["item_name"].ToString().Substring(0, 3) + ":" + (double)r["amount"] + ":" + r["main_item_name"] + ":" + (double)r["main_amount"]).OrderBy(r => r));
            // The bundle's stored name includes its GUID fragment, so it is read from the table
            // rather than built.
            string bundle = company.Scalar("select name from mst_item where id = '" + kit + "'");
            // Sale: 40 % of 300 is 120 for ink and 60 % is 180 for pens, each beside the bundle's
            // 300. Rows are sorted, and item names are cut to three letters.
            Assert.Equal("Ink:120:" + bundle + ":300|Pen:180:" + bundle + ":300", listed(AbMenuMaster.SALES_BY_CUSTOM_BUNDLE, sale));
            // Purchase: 40 % of 400 is 160 and 60 % is 240, beside the bundle's 400.
            Assert.Equal("Ink:160:" + bundle + ":400|Pen:240:" + bundle + ":400", listed(AbMenuMaster.PURCHASE_PRODUCTION_REGISTER, purchase));
        }

        [Fact]
        public void The_serial_matrix_sales_register_sets_a_lines_sizes_across_and_colours_down_with_their_quantities()
        {
            // A sale of quantity 10 at 100 to a new customer.
            JObject sale = JobDocuments.Document(company, JobDocuments.Party(company, "Customer", "Tailor " + Guid.NewGuid().ToString("N").Substring(0, 6), "", "27"),
                company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), 10, 100, DateTime.Today.ToString("yyyy-MM-dd"));
            sale["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1") };
            // Each entry is size:colour:quantity, carried as imei1, imei2 and qty; the quantities
            // 2 + 3 + 1 + 4 add up to the line's 10.
            sale["item_detail"][0]["multi_details"] = new JArray(new[] { "S:Red:2", "M:Red:3", "S:Blue:1", "L:Blue:4" }.Select(s => s.Split(':'))
                .Select(s => new JObject { ["imei1"] = s[0], ["imei2"] = s[1], ["qty"] = double.Parse(s[2]) }));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", sale);
            // The register with labels must lay the matrix out the same way.
            foreach (AbMenuMaster report in new[] { AbMenuMaster.Rpt_SalesRegisterSerialMatrixWise, AbMenuMaster.Rpt_SalesRegisterSerialMatrixWise_WithLabel })
            {
                // The first row holds the size headers L, S and M; then one row per colour with
                // each size's quantity, empty where none was sold. Blue has L 4 and S 1; Red has S
                // 2 and M 3.
                Assert.Equal(new[] { ":L:S:M", "Blue:4:1:", "Red::2:3" }, JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)report, ThisMonth()))
                    .Where(r => (string)r["voucher_id"] == (string)sale["id"]).Select(r => string.Join(":", new[] { "md_value2_col", "md_value1_col1", "md_value1_col2", "md_value1_col3" }.Select(c => r[c]))));
            }
        }

        [Fact]
        public void The_sales_registers_list_the_sales_bills_and_returns_and_not_a_goods_return_note_a_jobber_challan_or_a_stock_adjustment()
        {
            // One vendor takes every document, so the registers must tell the documents apart by
            // type alone.
            string party = JobDocuments.Party(company, "Vendor", "Works " + Guid.NewGuid().ToString("N").Substring(0, 6), "", "27"), today = DateTime.Today.ToString("yyyy-MM-dd");
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // Each of the six types is saved through SaveUpdate_Invoice with 2 at 50 booked to
            // Sales; the dictionary maps each type to its document's id. In the expected texts,
            // each begins with the report's enum number followed by the types it lists, sorted and
            // joined by commas.
            var saved = new[] { "SalesInvoice", "SalesReturn", "GOOD_RETURN_NOTES", "JOBBER_CHALLAN", "JOBBER_CHALLAN_RETURN", "STOCK_ADJUSTMENT" }.ToDictionary(v => v, vtype =>
            {
                JObject document = JobDocuments.Document(company, party, location, 2, 50, today);
                document["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1") };
                company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=" + vtype + "&is_new_mode=true", document);
                return (string)document["id"];
            });
            // Before, the register listed the challan and the adjustment as sales, the return register the note and the challan's return as returns.
            Assert.Equal(new[] { "3228 SalesInvoice", "3229 SalesReturn", "3271 SalesInvoice,SalesReturn" }, new[] { AbMenuMaster.RPT_SALES_REGISTER, AbMenuMaster.RPT_SALES_RETURN_REGISTER,
                AbMenuMaster.Rpt_NepaliSalesRegister }.Select(report => (int)report + " " + string.Join(",", JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)report, ThisMonth()))
                .Select(r => saved.FirstOrDefault(s => s.Value == (string)r["voucher_id"]).Key).Where(k => k != null).Distinct().OrderBy(k => k))));
        }

        /// <summary>A new service item (a bundle of the items given); its id.</summary>
        private string Service(string name, JArray bundles = null)
        {
            // The id is made here and returned to the caller.
            string id = Guid.NewGuid().ToString();
            // type Service means no stock is kept. item_mode becomes BundleItem only when bundle
            // parts are given; a plain service gets 0 and null bundles.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject
            {
                ["id"] = id, ["name"] = name + " " + id.Substring(0, 6), ["type"] = (int)AbItemType.Service, ["item_mode"] = bundles == null ? 0 : (int)AbItemMode.BundleItem, ["bundles"] = bundles,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1"),
            });
            return id;
        }

        [Fact]
        public void A_saved_calculated_column_is_listed_in_the_reports_view()
        {
            // The view of the purchase register with an empty view_id.
            string view = "GetReportView?report_type=" + (int)AbMenuMaster.RPT_PURCHASE_REGISTER + "&view_id=";
            // The column must not be listed before it is saved.
            Assert.DoesNotContain("tax_share", company.CallOk("ABReportService", view));
            // The calculated column has a constant expression and a number type; the body is an
            // array of columns.
            company.CallOk("ABReportService", "SaveUserReportCalculativeColumn?report_type=" + (int)AbMenuMaster.RPT_PURCHASE_REGISTER,
                new JArray(JObject.FromObject(new AbIReportCalculativeColumn { name = "tax_share", expression = "18", seq = 1, col_type = (int)ABReportGridColumnType.number })));
            // The saved column now appears among the view's column_detail by name.
            Assert.Contains(JObject.Parse(company.CallOk("ABReportService", view))["column_detail"], c => (string)c["name"] == "tax_share");
        }

        [Fact]
        public void The_target_evaluation_pays_the_highest_slab_reached_and_gives_an_overall_target_no_target_on_code()
        {
            // The template and the salesman get their ids here so the allocation and the
            // evaluation can name them.
            string template = Guid.NewGuid().ToString(), salesman = Guid.NewGuid().ToString();
            // The salesman's overall target is on the taxable amount, monthly, in two slabs.
            company.CallOk("ABDataService", "SaveUpdate_TargetTemplate?is_new_mode=true", new JObject
            {
                ["id"] = template, ["name"] = "Slab monthly " + template.Substring(0, 6), ["code_config"] = new JObject { ["code"] = "SL" + template.Substring(0, 6) },
                ["target_for"] = (int)AbTargetForSales.Salesman, ["target_on"] = (int)AbTargetOn.Overall, ["target_of"] = (int)AbTargetOf.Taxable_Amount,
                ["periodicity"] = (int)AbTargetPeriodicity.Monthly, ["no_of_slab"] = 2,
            });
            // A new sales executive with a unique code, who is the target's subject.
            company.CallOk("ABDataService", "SaveUpdate_SalesExecutive?is_new_mode=true", new JObject { ["id"] = salesman, ["name"] = "Slab Rep " + salesman.Substring(0, 4),
                ["code_config"] = new JObject { ["code"] = "SR" + salesman.Substring(0, 6) } });
            // November 2061: 8,000 earns 500, 15,000 earns 1,200; his sale of 10,000 reaches the first slab only.
            company.CallOk("ABDataService", "SaveTargetAllocation", new JObject
            {
                ["filter"] = new JObject { ["template_id"] = template, ["master_type"] = (int)AbMenuMaster.Target_Sales, ["for_year"] = 2061 },
                ["detail"] = new JArray(new JObject { ["period_index"] = 8, ["slab_index"] = 1, ["target"] = 8000, ["incentive"] = 500, ["target_for_id"] = salesman },
                                        new JObject { ["period_index"] = 8, ["slab_index"] = 2, ["target"] = 15000, ["incentive"] = 1200, ["target_for_id"] = salesman }),
            });
            // The sale is dated in the evaluated month and credited to the salesman on its line;
            // its taxable amount is 10,000.
            JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "", "", sale => { sale.vdate = "2061-11-16"; sale.item_detail[0].salesman.id = salesman; });
            // The evaluation covers that month, and Single picks the salesman's row.
            JToken evaluated = JArray.Parse(company.CallOk("ABDataService", "DisplayTargetEvaluation", new JObject
            {
                ["template_id"] = template, ["master_type"] = (int)AbMenuMaster.Target_Evaluation_Sales, ["from_date"] = "2061-11-01", ["to_date"] = "2061-11-30",
            })).Single(e => (string)e["target_for_id"] == salesman);
            // 10,000 reaches the 8,000 slab but not 15,000, so the 500 of the first slab is both
            // the rate and the amount.
            Assert.Equal(new[] { 10000.0, 8000.0, 500.0, 500.0 }, new[] { (double)evaluated["actual"], (double)evaluated["target"], (double)evaluated["incentive_rate"], (double)evaluated["incentive_amount"] });
            // An overall target has no target-on code, so it comes back as an empty string.
            Assert.Equal("", (string)evaluated["target_on_code"]);
        }

        [Fact]
        public void Tally_voucher_types_sent_without_their_parents_leave_the_saved_ones_in_place()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // The body is one JSON string value holding the serialized array, not the array
            // itself.
            company.CallOk("ABDataService", "SaveTallyVoucherType", new JValue(new JArray(new JObject { ["NAME"] = "Kept Sales " + tag, ["PARENT"] = "Sales" }).ToString(Newtonsoft.Json.Formatting.None)));
            // A voucher type without PARENT is refused with a code other than OK.
            Assert.NotEqual((int)APIReturnCode.OK, (int)company.Call("ABDataService", "SaveTallyVoucherType", new JValue(new JArray(new JObject { ["NAME"] = "No Parent " + tag }).ToString(Newtonsoft.Json.Formatting.None)))["ReturnCode"]);
            // Single requires exactly one voucher type back, and it must be the one saved with its
            // parent.
            Assert.Equal("Kept Sales " + tag, (string)Assert.Single(JArray.Parse(company.CallOk("ABDataService", "GetTallyVoucherType?tally_default_vtype=")))["tally_vtype_name"]);
        }

        [Fact]
        public void A_purchase_bill_from_LANRERIA_of_a_company_of_several_locations_stays_at_the_location_it_names()
        {
            // depot is the new location's id and bill the purchase bill's id, both made here for
            // the checks below.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6), depot = Guid.NewGuid().ToString(), bill = Guid.NewGuid().ToString();
            // The item is taken from the detail of a fresh sales invoice, so it exists and has a
            // stock history.
            string item = company.Scalar("select item_id from tr_invoice_detail where vid = '" + JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"))[0] + "'");
            // The default location's display is copied as the base of the new one.
            JObject branch = JObject.Parse(company.CallOk("ABDataService", "Display_Location?location_id=" + company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1")));
            // The copy gets a new id, a tagged name and an empty code.
            branch["id"] = depot; branch["name"] = "Depot " + tag; branch["code_config"] = new JObject { ["code"] = "" };
            // The new location has a party of its own.
            branch["party"] = new JObject { ["id"] = JobDocuments.Party(company, "Customer", "Depot party " + tag, "", "27") };
            company.CallOk("ABDataService", "SaveUpdate_Location?is_new_mode=true", branch);
            // The enterprise and company ids the general setup calls need.
            string query = "enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + query));
            // Switching multi-location writes the whole general setup back with the flag changed;
            // country=IN goes with the update.
            Action<bool> multi_location = on => { general["is_multi_location"] = on; company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", general); };
            // Multi-location is on while the bill is saved; the finally below turns it off again.
            multi_location(true);
            try
            {
                // The bill names the depot as its location: 4 at 150 is 600, plus 12 % tax of 72,
                // for 672.
                company.CallOk("ABDataService", "SaveUpdate_PurchaseBillFromLANRERIA?is_new_mode=true", new JObject
                {
                    ["id"] = bill, ["type"] = (int)AbMenuMaster.PurchaseBill, ["vdate"] = "2061-11-20", ["party"] = new JObject { ["id"] = JobDocuments.Party(company, "Vendor", "Lan Vendor " + tag, "", "27") },
                    ["location"] = new JObject { ["id"] = depot }, ["warehouse"] = new JObject { ["id"] = company.Scalar("select id from mst_warehouse where company_id = @c and is_default = 1 limit 1") },
                    ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["document_billing_charges"] = new JObject { ["bill_amount"] = 672, ["bill_value"] = 600, ["taxable_total"] = 600, ["tax_amount_total"] = 72 },
                    ["item_detail"] = new JArray(new JObject
                    {
                        ["id"] = Guid.NewGuid().ToString(), ["item"] = new JObject { ["id"] = item }, ["unit"] = new JObject(), ["pack_unit"] = new JObject(), ["grand_pack_unit"] = new JObject(), ["posting_gl"] = new JObject(),
                        ["tax"] = new JObject(), ["warehouse"] = new JObject(), ["qty"] = 4, ["rate"] = 150, ["amount"] = 600, ["taxable"] = 600, ["tax_rate"] = 12, ["tax_amount"] = 72,
                    }),
                });
            }
            finally
            {
                // Multi-location is switched off even if the save failed.
                multi_location(false);
            }
            // The bill's branch_id is the depot it named.
            Assert.Equal(depot, company.Scalar("select branch_id from tr_invoice where id = '" + bill + "'"));
        }

        [Fact]
        public void The_serial_matrix_sales_register_lays_a_line_of_eleven_sizes_out_in_its_ten_columns()
        {
            // A day far ahead, used for the sale and the filter's period.
            string day = "2063-04-14";
            // A line of quantity 11, one for each size below.
            JObject sale = JobDocuments.Document(company, JobDocuments.Party(company, "Customer", "Outfitter " + Guid.NewGuid().ToString("N").Substring(0, 6), "", "27"),
                company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1"), 11, 100, day);
            sale["item_detail"][0]["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1") };
            // Eleven sizes of one each, all in Red, so the Red row alone holds them.
            sale["item_detail"][0]["multi_details"] = new JArray(new[] { "XS", "S", "M", "L", "XL", "2XL", "3XL", "4XL", "5XL", "6XL", "7XL" }.Select(size => new JObject { ["imei1"] = size, ["imei2"] = "Red", ["qty"] = 1.0 }));
            company.CallOk("ABDataService", "SaveUpdate_Invoice?vtype=SalesInvoice&is_new_mode=true", sale);
            // The period is that day alone.
            JObject filter = ThisMonth();
            filter["period_from"]["value"] = filter["period_to"]["value"] = day;
            // Before, the eleventh size had no column to go to and the register failed (KeyNotFoundException).
            JToken red = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_SalesRegisterSerialMatrixWise, filter))
                .Single(r => (string)r["voucher_id"] == (string)sale["id"] && (string)r["md_value2_col"] == "Red");
            // Each of the ten size columns holds 1.
            Assert.Equal(Enumerable.Repeat("1", 10), Enumerable.Range(1, 10).Select(i => (string)red["md_value1_col" + i]));
        }

        [Fact]
        public void The_loan_interest_summary_compounds_a_compound_loans_interest_daily()
        {
            // A compound loan (calculation 1, Simple being 0) compounded daily (the first choice).
            string loan = NewLedger("Loans and Advances (Asset)", new JObject { ["is_loan_account"] = true, ["roi"] = 12, ["calculation"] = 1, ["compounding_on"] = (int)AbLoanCompoundingOn.Daily });
            // The 10,000 loan paid out in the period.
            Voucher("Payment", new DateTime(2064, 3, 2), loan, company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'"), 10000);
            JObject filter = ThisMonth();
            // The period runs over the quarter and covers the payment.
            filter["period_from"]["value"] = "2064-01-01";
            filter["period_to"]["value"] = "2064-03-31";
            filter["ledger"]["value"] = loan;
            // 30 days at 12 % compounded daily: 10,000 x ((1 + 0.12 / 365) ^ 30 - 1) (before, twice a year: 96.24).
            JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.Rpt_LoanInterestSummary_DebtorsCreditors, filter)).Single();
            // From the payment to the period's end, both days counted, is 30 days: 0.12 ÷ 365 =
            // 0.000328767, and 1.000328767^30 − 1 = 0.0099102, times 10,000 gives 99.10.
            Assert.Equal(99.10, Math.Round((double)row["int_amount"], 2));
        }

        [Fact]
        public void The_stock_valuation_detail_values_the_stock_left_at_the_latest_receipts_by_FIFO_and_at_the_earliest_by_LIFO()
        {
            // The supplier's GSTIN has state code 27; the tag makes the HSN and the names unique.
            string supplier = OutsideServices.NewGstin("27"), tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // The first receipt is 10 coolers at 20.
            string item = JobDocuments.TaxedItem(company, "8415" + (5100 + tag[0] % 90), "Cooler " + tag, "2065-01-10", supplier, 10, 20);
            // The second receipt is 10 at 50 from the same supplier, a B2B purchase.
            JobDocuments.Invoice(company, "PurchaseInvoice", "2065-01-20", JobDocuments.Party(company, "Vendor", "Cooler maker " + tag, supplier, "27"), supplier,
                AbSalesGSTType.B2B, item, 10, 50, "Purchase");
            // Selling 12 leaves 8 of the 20 received.
            JobDocuments.Invoice(company, "SalesInvoice", "2065-01-25", JobDocuments.Party(company, "Customer", "Cooler buyer " + tag, "", "27"), "", AbSalesGSTType.B2C, item, 12, 70, "Sales");
            // Reads the effective rate of the receipt (ri_tag 0) on the given day from the stock
            // entries.
            Func<string, double> rate = day => double.Parse(company.Scalar("select effective_rate from et_stock where item_id = '" + item + "' and ri_tag = 0 and date(vdate) = '" + day + "'"));
            // A fresh default filter with only the period and the item set.
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = "2065-01-01";
            filter["period_to"]["value"] = "2065-01-31";
            filter["item"]["value"] = item;
            // A deep copy of the setup is kept so the finally block can write it back unchanged.
            JObject inventory = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyInventorySetup?company_id=" + company.CompanyId)), before = (JObject)inventory.DeepClone();
            // Writes the given inventory setup back.
            Action<JObject> setup = fields => company.CallOk("ABConfigurationService", "Update_CompanyInventorySetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, fields);
            try
            {
                // The 8 left of 10 at 20 and 10 at 50 after 12 sold: by FIFO of the second receipt, by LIFO of the first (before, the other way round).
                foreach (var method in new[] { new { method = ABStockValuationMethod.FIFO, day = "2065-01-20" }, new { method = ABStockValuationMethod.LIFO, day = "2065-01-10" } })
                {
                    // The valuation method is switched and saved before each report call.
                    inventory["stock_valuation_method"] = (int)method.method;
                    setup(inventory);
                    // The expected value is 8 × the chosen receipt's effective rate. By FIFO the
                    // 12 sold take all 10 at 20 and 2 at 50, leaving 8 from the second receipt. By
                    // LIFO they take 10 at 50 and 2 at 20, leaving 8 from the first. The method
                    // leads both texts so a failure names it.
                    Assert.Equal(method.method + " " + 8 * rate(method.day), method.method + " "
                        + (double)JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.STOCK_VALUATION_DETAIL, filter)).First()["item_value"]);
                }
            }
            finally
            {
                // The saved setup is written back, so the valuation method goes back to what it
                // was.
                setup(before);
            }
        }
    }
}
