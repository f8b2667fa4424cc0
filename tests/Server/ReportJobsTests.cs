/*
 * Integration tests that save sales and purchase documents for the shared company through
 * JobDocuments and read them back through GST return, dashboard, print, and standard and custom
 * report endpoints. SaveSales creates a unique HSN, item, buyers and invoices for each test, and
 * dates them on Day so the amounts expected in each answer can be worked out from quantities and
 * prices. Custom reports are saved under report types offset from CustomReport, so the tests here
 * use different slots, and Offered reads which filters the host marks applicable for a report. Tax
 * totals from the GST returns are compared through Tax, which adds whichever tax components are
 * present.
 */
using System;
using System.Collections.Generic;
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
    /// Reports, dashboards, prints and GST returns of the registered company, from documents saved
    /// through the host: a sales invoice to a registered buyer in Karnataka and one to an
    /// unregistered buyer in Tamil Nadu, of an HSN of their own.
    /// </summary>
    [Collection("Company")]
    public class ReportJobsTests
    {
        /// <summary>
        /// The shared company fixture of the "Company" collection, through which every host call
        /// and SQL lookup is made.
        /// </summary>
        private readonly CompanyFixture company;

        /// <summary>
        /// xUnit passes the collection's single fixture to each test instance.
        /// </summary>
        public ReportJobsTests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>The day the documents are dated: the first of last month (a month other tests leave alone), today in April (a new year).</summary>
        private static readonly DateTime Day = DateTime.Today.Month == 4 ? DateTime.Today : new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);

        /// <summary>
        /// Holds what SaveSales created: GSTINs, the unique HSN, item and buyer name, and the ids
        /// of the B2B and, when asked for, B2C invoices.
        /// </summary>
        private class Sales
        {
            public string Gstin, Buyer, Supplier, Hsn, Item, Party, B2B, B2C;
        }

        /// <summary>
        /// The company's GSTIN (set in its basic setup when it has none), an HSN, item and its
        /// purchase, the buyers and the invoices (the one to Tamil Nadu where asked: the only one
        /// of the month that way).
        /// </summary>
        private Sales SaveSales(bool b2c = false)
        {
            // tag is eight upper-case hex characters from a new Guid and makes every name created
            // here unique. vdate is Day, which every document here carries.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(), vdate = Day.ToString("yyyy-MM-dd");
            // Each of the first four tag characters becomes one digit, its character code mod 10.
            // For example, 'A' (65) gives '5' and '3' (51) gives '1', so the HSN is always "8471"
            // followed by four digits.
            Sales s = new Sales { Hsn = "8471" + string.Concat(tag.Take(4).Select(c => (char)('0' + c % 10))), Buyer = OutsideServices.NewGstin("29"), Supplier = OutsideServices.NewGstin("27"),
                Gstin = JobDocuments.CompanyGstin(company), Item = "Laptop " + tag, Party = "Buyer " + tag };
            // A purchase of 10 × 2000 from the supplier brings the item into stock before it is
            // sold, and gives the 20000 taxable and 2400 tax the GSTR-2 check expects.
            string item = JobDocuments.TaxedItem(company, s.Hsn, s.Item, vdate, s.Supplier, 10, 2000);
            // The walk-in customer has no GSTIN and is created on every call, even when no B2C
            // invoice is made.
            string buyer = JobDocuments.Party(company, "Customer", s.Party, s.Buyer, "29", "560001"), walk_in = JobDocuments.Party(company, "Customer", "Walk-in " + tag, "", "33", "600001");
            // The B2B sale is 2 × 5000 = 10000 taxable. At 12% that is 1200 tax, and 11200 billed.
            s.B2B = JobDocuments.Invoice(company, "SalesInvoice", vdate, buyer, s.Buyer, AbSalesGSTType.B2B, item, 2, 5000, "Sales");
            // The B2C sale is 1 × 3000, which gives 360 tax at 12%.
            if (b2c) s.B2C = JobDocuments.Invoice(company, "SalesInvoice", vdate, walk_in, "", AbSalesGSTType.B2C, item, 1, 3000, "Sales");
            return s;
        }

        /// <summary>
        /// Adds integrated tax to central and state tax where present, rounded to two places. A
        /// missing camt or samt counts as 0, so the same helper fits inter-state rows (iamt only)
        /// and intra-state rows.
        /// </summary>
        private static double Tax(JToken amounts)
        {
            return Math.Round((double)amounts["iamt"] + (double)(amounts["camt"] ?? 0) + (double)(amounts["samt"] ?? 0), 2);
        }

        [Fact]
        public void GSTR1_and_GSTR3B_json_of_the_month_carry_place_of_supply_hsn_and_totals()
        {
            Sales s = SaveSales(true);
            // The period runs from the first to the last day of Day's month. For Day = 1 May, that
            // is 2024-05-01 to 2024-05-31: the first of the next month minus one day.
            string period = "gstin=" + s.Gstin + "&from_date=" + Day.ToString("yyyy-MM-01") + "&to_date=" + new DateTime(Day.Year, Day.Month, 1).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");

            // gt and cur_gt are sent as 0 and use_iff as false. These are the only values this
            // test passes for them.
            JObject r1 = JObject.Parse(company.CallOk("ABReportService", "GetGSTR1Json?" + period + "&gt=0&cur_gt=0&use_iff=false"));
            Assert.Equal(s.Gstin, (string)r1["gstin"]);
            // Single on both the buyer and its invoices checks that the unique buyer has exactly
            // one invoice in the month's return.
            JToken b2b = r1["b2b"].Single(x => (string)x["ctin"] == s.Buyer)["inv"].Single();
            Assert.Equal(new object[] { "29", 11200.0, 10000.0, 1200.0 }, new object[] { (string)b2b["pos"], (double)b2b["val"], (double)b2b["itms"][0]["itm_det"]["txval"], Tax(b2b["itms"][0]["itm_det"]) });
            JToken b2cs = r1["b2cs"].Single(x => (string)x["pos"] == "33");
            // The walk-in sale appears in the small-B2C section under place of supply 33 as an
            // INTER supply at rate 12, with 3000 taxable and 360 tax.
            Assert.Equal(new object[] { "INTER", 12.0, 3000.0, 360.0 }, new object[] { (string)b2cs["sply_ty"], (double)b2cs["rt"], (double)b2cs["txval"], Tax(b2cs) });
            JToken hsn = r1["hsn"]["data"].Single(x => (string)x["hsn_sc"] == s.Hsn);
            // The HSN row adds up both sales of the unique item: quantity 2 + 1 = 3, taxable 10000
            // + 3000 = 13000, tax 1200 + 360 = 1560, and value 14560.
            Assert.Equal(new object[] { "NOS", 3.0, 13000.0, 1560.0, 14560.0 }, new object[] { (string)hsn["uqc"], (double)hsn["qty"], (double)hsn["txval"], Tax(hsn), (double)hsn["val"] });

            // GSTR-3B of the same month: its outward supplies are those of GSTR-1, the supply to
            // Tamil Nadu stands in 3.2, and the tax is set off by the purchase's credit and in cash.
            JObject answer = company.Call("ABReportService", "GetGSTR3BJson?" + period);
            // The GSTR-3B body is the payload returned by CompanyFixture.Ok. The tax payment
            // section arrives separately in JsonDataTableExtn.
            JObject r3 = JObject.Parse(CompanyFixture.Ok(answer)), offset = JObject.Parse((string)answer["JsonDataTableExtn"]);
            // Collects the item details of every B2B, small-B2C and large-B2C entry of the month's
            // GSTR-1, including other tests' sales. A missing section counts as empty, so the 3B
            // outward totals can be compared with the whole month.
            var outward = r1["b2b"].SelectMany(x => x["inv"]).SelectMany(x => x["itms"]).Select(x => x["itm_det"]).Concat(r1["b2cs"] ?? new JArray()).Concat((r1["b2cl"] ?? new JArray()).SelectMany(x => x["inv"]).SelectMany(x => x["itms"]).Select(x => x["itm_det"])).ToList();
            JToken osup = r3["sup_details"]["osup_det"];
            Assert.Equal(Math.Round(outward.Sum(x => (double)x["txval"]), 2), (double)osup["txval"]);
            Assert.Equal(Math.Round(outward.Sum(Tax), 2), Tax(osup));
            JToken tn = r3["inter_sup"]["unreg_details"].Single(x => (string)x["pos"] == "33");
            Assert.Equal(new[] { 3000.0, 360.0 }, new[] { (double)tn["txval"], (double)tn["iamt"] });
            // Each payment row's cash part plus its credits against integrated, central and state
            // tax, summed over all rows, must equal the total outward tax.
            Assert.Equal(Tax(osup), Math.Round(offset["pdcash"].Sum(x => (double)x["cash"] + (double)x["i_pdi"] + (double)x["c_pdc"] + (double)x["s_pds"]), 2));

            // GSTR-2: the purchase stands among the invoices of registered suppliers.
            JObject filter = JObject.FromObject(new AbIReportFilter());
            // Each entry is "name|value". It is split once to mark the filter applicable and again
            // to set its value.
            foreach (var f in new[] { "period_from|" + Day.ToString("yyyy-MM-01"), "period_to|" + Day.ToString("yyyy-MM-dd"), "gstin|" + s.Gstin })
            {
                filter[f.Split('|')[0]]["applicable"] = true; filter[f.Split('|')[0]]["value"] = f.Split('|')[1];
            }
            JToken bought = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.GSTR2_ExcelDownload_B2BInvoice, filter)).Single(x => (string)x["gst"] == s.Supplier);
            // Single on the supplier's GSTIN finds the purchase SaveSales made: 10 × 2000 = 20000
            // taxable and 2400 tax.
            Assert.Equal(new[] { 20000.0, 2400.0 }, new[] { (double)bought["TotalTaxableValue"], (double)bought["tax_amount"] });
        }

        [Fact]
        public void Dashboard_shows_what_customers_owe_and_the_whole_output()
        {
            Sales s = SaveSales();
            JObject filter = new JObject { ["Refresh"] = true };
            // The widget list takes a JSON array of widget types. Asking for only Debtors means
            // Single can pick the one answer.
            JArray widgets = JArray.Parse(company.CallOk("ABDataService", "GetDashboardWidgetDataList?widget_type_list=" + Uri.EscapeDataString("[" + (int)AbDashboardWidgetType.Debtors + "]"), filter));
            JArray owed = JArray.Parse((string)widgets.Single()["Data"]);
            // The unique buyer owes the whole B2B invoice of 11200, since no receipt was saved
            // against it.
            Assert.Equal(11200.0, (double)owed.Single(x => (string)x["name"] == s.Party)["balance"]);

            JObject output = JObject.Parse(company.CallOk("ABDataService", "GetDashboardDataNew", filter));
            // Each of these four parts must hold a Data string that parses to a JSON array
            // (possibly empty), not just that the part exists.
            Assert.All(new[] { "cash_inflow_outflow_last_6_month", "last_6_month_direct_expense", "last_6_month_operational_expense", "top_6_item_sold" },
                part => Assert.Equal(JTokenType.Array, JToken.Parse((string)output[part]["Data"]).Type));
            JArray figures = JArray.Parse(company.CallOk("ABDataService", "GetDashboardKeyFiguresDataList?type_list=" + Uri.EscapeDataString("[" + (int)AbDashboardKeyFigures.YTDSales + "," + (int)AbDashboardKeyFigures.Receivables + "]"), filter));
            // The captions must come back in the order the key figures were asked for.
            Assert.Equal(new[] { "Sales YTD", "Receivables" }, figures.Select(x => (string)x["Caption"]));
        }

        [Fact]
        public void Print_data_of_a_sales_invoice_holds_its_party_lines_and_totals()
        {
            Sales s = SaveSales();
            // print_type 0 and with_schema false are sent, and the answer is an array parsed as
            // rows. The invoice has one item line, so exactly one row is expected.
            JObject row = (JObject)JArray.Parse(company.CallOk("ABUtilityService", "GetDocumentPrintData?vtype=SALES_INVOICE&voucher_id=" + s.B2B + "&print_type=0&with_schema=false")).Single();
            // The row carries header, line and total values together: quantity 2, amount 10000,
            // tax 1200 and bill 11200.
            Assert.Equal(new object[] { s.Party, s.Buyer, s.Item, s.Hsn, 2.0, 10000.0, 1200.0, 11200.0 }, new object[] { (string)row["party_name"], (string)row["party_gst"], (string)row["item_name"],
                (string)row["hsn_code"], (double)row["det_qty"], (double)row["det_amount"], (double)row["tax_amount"], (double)row["bill_amount"] });
        }

        [Fact]
        public void A_saved_custom_report_runs_on_the_documents_of_the_period_the_user_saved()
        {
            Sales s = SaveSales();
            // The where clause narrows invoices to the company, sales vouchers, the chosen period,
            // and documents the signed-in user logged in log_transaction. Grouping by party name
            // gives one amount per buyer.
            company.CallOk("ABReportService", "SaveCustomReport", new JObject
            {
                ["report_type"] = (int)AbMenuMaster.CustomReport, ["name"] = "Sales by party",
                ["select_clause"] = "select p.name as party_name, sum(i.bill_amount) as amount from tr_invoice i left outer join mst_party p on p.id = i.party_id",
                ["where_clause"] = " and i.company_id = @company_id and i.vtype = " + (int)AbMenuMaster.SalesInvoice + " and i.vdate >= @period_from and i.vdate <= @period_to" +
                    " and i.id in (select t.vid from log_transaction t where t.user_id = @user_id)",
                ["group_by_clause"] = "group by p.name", ["having_clause"] = "", ["order_by_clause"] = "order by p.name", ["primary_table_alias"] = "i",
                ["filter_list"] = new JArray(new JObject { ["name"] = "period_from", ["caption"] = "From", ["applicable"] = true, ["sequence"] = 1 },
                    new JObject { ["name"] = "period_to", ["caption"] = "To", ["applicable"] = true, ["sequence"] = 2 }),
            });
            JObject filter = JObject.FromObject(new AbIReportFilter());
            // The period is the single day Day, on which the sale was saved.
            filter["period_from"]["value"] = Day.ToString("yyyy-MM-dd"); filter["period_to"]["value"] = Day.ToString("yyyy-MM-dd");
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.CustomReport, filter));
            Assert.Equal(11200.0, (double)rows.Single(x => (string)x["party_name"] == s.Party)["amount"]);
            // Only the two filters named in filter_list are offered as applicable for this report.
            Assert.Equal(new[] { "period_from", "period_to" }, Offered((int)AbMenuMaster.CustomReport).OrderBy(n => n));
        }

        [Fact]
        public void A_custom_report_of_a_period_left_unset_runs_for_today()
        {
            // CustomReport plus 4 is its own report slot, kept apart from the slots the other
            // custom-report tests save into.
            int slot = (int)AbMenuMaster.CustomReport + 4;
            company.CallOk("ABReportService", "SaveCustomReport", new JObject
            {
                ["report_type"] = slot, ["name"] = "Period used", ["select_clause"] = "select @PeriodFrom as from_used, @PeriodTo as to_used from dual",
                ["where_clause"] = "", ["group_by_clause"] = "", ["having_clause"] = "", ["order_by_clause"] = "", ["primary_table_alias"] = "dual",
            });
            // The filter is sent with all defaults and no period, and the host is expected to use
            // today for both @PeriodFrom and @PeriodTo.
            JObject row = (JObject)JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + slot, JObject.FromObject(new AbIReportFilter())))[0];
            Assert.Equal(new[] { DateTime.Today, DateTime.Today }, new[] { (DateTime)row["from_used"], (DateTime)row["to_used"] });
        }

        [Fact]
        public void A_custom_report_of_period_blocks_shows_the_columns_of_its_query()
        {
            int slot = (int)AbMenuMaster.CustomReport + 5;
            company.CallOk("ABReportService", "SaveCustomReport", new JObject
            {
                ["report_type"] = slot, ["name"] = "Bills in period", ["select_clause"] = "select i.vno, i.bill_amount from tr_invoice i",
                ["where_clause"] = " and i.company_id = @company_id {and i.vdate >= @PeriodFrom} {and i.vdate <= @PeriodTo}",
                ["group_by_clause"] = "", ["having_clause"] = "", ["order_by_clause"] = "", ["primary_table_alias"] = "i",
            });
            JToken report = JArray.Parse(company.CallOk("ABReportService", "DisplayCustomReport?report_type=" + slot)).Single();
            // The displayed view lists exactly the two selected columns, in select order.
            Assert.Equal(new[] { "vno", "bill_amount" }, report["view"]["column_detail"].Select(c => (string)c["name"]));
        }

        /// <summary>The filters GetReportFilter answers applicable for a report.</summary>
        private string[] Offered(int report_type)
        {
            JObject offered = JObject.Parse(company.CallOk("ABReportService", "GetReportFilter?report_type=" + report_type));
            return offered.Properties().Where(p => p.Value is JObject && (bool)p.Value["applicable"]).Select(p => p.Name).ToArray();
        }

        [Fact]
        public void A_report_of_items_offers_the_period_and_the_item_filters()
        {
            // The returned filters must include all six of these names. Other applicable filters
            // are allowed.
            Assert.Superset(new HashSet<string> { "period_from", "period_to", "item", "item_group", "item_category", "item_type" },
                new HashSet<string>(Offered((int)AbMenuMaster.RPT_SALES_BY_ITEM)));
            // The day book must not offer the item filter.
            Assert.DoesNotContain("item", Offered((int)AbMenuMaster.RPT_DAY_BOOK));
        }

        [Fact]
        public void A_custom_report_runs_for_the_period_and_item_group_chosen_under_any_name_of_their_controls_and_offers_them()
        {
            Sales s = SaveSales();
            // Reuses the buyer and item from SaveSales so the extra invoices below fall under the
            // same party and item group.
            string buyer = company.Scalar("select party_id from tr_invoice where id = '" + s.B2B + "'"), item = company.Scalar("select id from mst_item where company_id = @c and name = '" + s.Item + "'");
            // The extra sales are one unit at 5000 on Day+1 (5600 with 12% tax) and one at 4000 on
            // Day+2 (4480).
            JobDocuments.Invoice(company, "SalesInvoice", Day.AddDays(1).ToString("yyyy-MM-dd"), buyer, s.Buyer, AbSalesGSTType.B2B, item, 1, 5000, "Sales");
            JobDocuments.Invoice(company, "SalesInvoice", Day.AddDays(2).ToString("yyyy-MM-dd"), buyer, s.Buyer, AbSalesGSTType.B2B, item, 1, 4000, "Sales");
            int slot = (int)AbMenuMaster.CustomReport + 2;
            company.CallOk("ABReportService", "SaveCustomReport", new JObject
            {
                ["report_type"] = slot, ["name"] = "Bills of a buyer", ["select_clause"] = "select i.vdate, i.bill_amount from tr_invoice i",
                ["where_clause"] = " and i.company_id = @company_id and i.party_id = '" + buyer + "' and i.vdate >= @PERIOD_FROM and i.vdate <= @PERIOD_TO" +
                    " {and i.id in (select d.vid from tr_invoice_detail d inner join mst_item x on x.id = d.item_id where x.group_id in (@ITEM_GROUP))}",
                ["group_by_clause"] = "", ["having_clause"] = "", ["order_by_clause"] = "order by i.vdate", ["primary_table_alias"] = "i",
                ["filter_list"] = new JArray(new[] { "PERIOD_FROM", "PERIOD_TO", "ITEM_GROUP", "ModuleProjectLookup" }.Select((n, k) => new JObject { ["name"] = n, ["caption"] = n, ["applicable"] = true, ["sequence"] = k + 1 })),
            });
            JObject filter = JObject.FromObject(new AbIReportFilter());
            // The period is Day to Day+1, so the Day+2 invoice is left out. Ordered by date, the
            // rows are 11200 then 5600.
            filter["period_from"]["value"] = Day.ToString("yyyy-MM-dd"); filter["period_to"]["value"] = Day.AddDays(1).ToString("yyyy-MM-dd");
            filter["item_group"]["value"] = company.Scalar("select group_id from mst_item where id = '" + item + "'");
            JArray rows = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + slot, filter));
            Assert.Equal(new[] { 11200.0, 5600.0 }, rows.Select(r => (double)r["bill_amount"]));
            // A random group id matches no item, so the braced item-group condition leaves no
            // rows.
            filter["item_group"]["value"] = Guid.NewGuid().ToString();
            Assert.Empty(JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + slot, filter)));
            // ModuleProjectLookup is offered under the filter name "project". Sorting makes the
            // comparison independent of the order the host answers.
            Assert.Equal(new[] { "item_group", "period_from", "period_to", "project" }, Offered(slot).OrderBy(n => n));

            // A text control outside a block takes the names chosen as they are: one with an apostrophe, a list of two (one with a comma), none.
            string tag = Guid.NewGuid().ToString().Substring(0, 6), obrien = "O'Brien Tools " + tag, kumar = "Kumar, Sons " + tag;
            foreach (string name in new[] { obrien, kumar })
                company.CallOk("ABDataService", "SaveUpdate_ItemGroup?is_new_mode=true", new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = name });
            company.CallOk("ABReportService", "SaveCustomReport", new JObject
            {
                ["report_type"] = slot + 1, ["name"] = "Groups by name", ["select_clause"] = "select g.name from mst_item_group g",
                ["where_clause"] = " and g.company_id = @company_id and g.name in (@TXT_MISC_1)",
                ["group_by_clause"] = "", ["having_clause"] = "", ["order_by_clause"] = "order by g.name", ["primary_table_alias"] = "g",
            });
            // Each case is the raw text sent for txt_misc_1, followed by the names expected in
            // name order. "Kumar, Sons" sorts before "O'Brien Tools". The empty text is expected
            // to give no rows, and a null answer is read as an empty array.
            foreach (string[] chosen in new[] { new[] { "'" + obrien + "'", obrien }, new[] { "'" + kumar + "','" + obrien + "'", kumar, obrien }, new[] { "" } })
            {
                filter = JObject.FromObject(new AbIReportFilter());
                filter["txt_misc_1"]["value"] = chosen[0];
                Assert.Equal(chosen.Skip(1), JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (slot + 1), filter) ?? "[]").Select(r => (string)r["name"]));
            }
        }

        [Fact]
        public void A_report_of_items_keeps_the_items_of_the_type_and_the_item_attribute_chosen()
        {
            Sales s = SaveSales();
            string fan = Guid.NewGuid().ToString(), white = Guid.NewGuid().ToString(), vdate = Day.ToString("yyyy-MM-dd");
            company.CallOk("ABDataService", "SaveUpdate_ItemMasterAttribute?is_new_mode=true", new JObject { ["id"] = white, ["name"] = "White " + white.Substring(0, 6) });
            // The fan is a Trading item with the new attribute as attribute1. It takes the
            // laptop's GST classification and the company's first unit and group.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = fan, ["name"] = "Fan " + fan.Substring(0, 6), ["type"] = (int)AbItemType.Trading, ["attribute1_id"] = white,
                ["gst_classification_id"] = company.Scalar("select gst_classification_id from mst_item where company_id = @c and name = '" + s.Item + "'"), ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            // The purchase of 5 units puts the fan in stock before the sale of 1 unit to the
            // existing buyer, both on the same day.
            JobDocuments.Invoice(company, "PurchaseInvoice", vdate, JobDocuments.Party(company, "Vendor", "Supplier " + fan, s.Supplier, s.Supplier.Substring(0, 2)), s.Supplier, AbSalesGSTType.B2B, fan, 5, 1000, "Purchase");
            JobDocuments.Invoice(company, "SalesInvoice", vdate, company.Scalar("select party_id from tr_invoice where id = '" + s.B2B + "'"), s.Buyer, AbSalesGSTType.B2B, fan, 1, 1500, "Sales");
            // Each report is run twice: once filtered by item type Trading and once by the new
            // attribute. Both runs must list the fan and not the laptop sold by SaveSales.
            foreach (int report in new[] { (int)AbMenuMaster.RPT_SALES_BY_ITEM, (int)AbMenuMaster.STOCK_DETAILS })
                foreach (string[] chosen in new[] { new[] { "item_type", ((int)AbItemType.Trading).ToString() }, new[] { "item_master_attribute1", white } })
                {
                    JObject filter = JObject.FromObject(new AbIReportFilter());
                    filter["period_from"]["value"] = vdate; filter["period_to"]["value"] = vdate; filter[chosen[0]]["value"] = chosen[1];
                    string[] items = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + report, filter)).Select(r => (string)r["item_name"]).ToArray();
                    Assert.Contains("Fan " + fan.Substring(0, 6), items);
                    Assert.DoesNotContain(s.Item, items);
                }
        }

        [Fact]
        public void A_mistyped_GSTIN_or_an_unknown_report_is_refused()
        {
            // A GSTIN far shorter than a full one is refused with "Invalid GSTIN" and a ReturnCode
            // other than Success.
            JObject answer = company.Call("ABReportService", "GetGSTR3BJson?gstin=27AAPFU&from_date=2024-04-01&to_date=2024-04-30");
            Assert.NotEqual((int)APIReturnCode.Success, (int)answer["ReturnCode"]);
            Assert.Contains("Invalid GSTIN", (string)answer["Message"]);
            // A report type with no report behind it is refused with "Report not available".
            answer = company.Call("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.TICKET_STATUS, new AbIReportFilter());
            Assert.Contains("Report not available", (string)answer["Message"]);
        }
    }
}
