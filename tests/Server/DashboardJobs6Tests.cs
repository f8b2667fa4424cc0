/*
 * Checks, through the running host, that the dashboard's widgets and key figures follow the
 * documents posted to a company shared by the whole "Company" test collection. Each fact reads a
 * widget or some figures with Refresh set, posts invoices, vouchers, employees or items through
 * JobDocuments or direct service calls, reads again, and asserts on the difference. Differences
 * are used because other facts post into the same company, so absolute values are not fixed. Key
 * figures arrive as display text with a unit suffix, so Figures turns them into numbers, and the
 * asserts allow a tolerance that matches the precision lost in that display.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// The widgets and key figures of a new user's default dashboard, through the host.
    /// </summary>
    [Collection("Company")]
    public class DashboardJobs6Tests
    {
        /// <summary>
        /// The fixture is shared by every class in the collection, so its data accumulates across
        /// facts.
        /// </summary>
        private readonly CompanyFixture company;

        /// <summary>
        /// xUnit supplies the collection's single fixture instance here.
        /// </summary>
        public DashboardJobs6Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>This month's row of a widget of invoices (no bills when it has none).</summary>
        private JToken Month(AbDashboardWidgetType widget) => JArray.Parse((string)JObject.Parse(company.CallOk("ABDataService", "GetDashboardWidgetDataNew?widget_type=" + widget,
            new JObject { ["Refresh"] = true }))["Data"]).SingleOrDefault(r => (string)r["month"] == DateTime.Today.ToString("yyyy-MM")) ?? new JObject { ["bills"] = 0, ["amount"] = 0 };

        /// <summary>Key figures read afresh, their values as numbers (1.7 K is 1700).</summary>
        private double[] Figures(params AbDashboardKeyFigures[] figures) => JArray.Parse(company.CallOk("ABDataService", "GetDashboardKeyFiguresDataList?type_list="
            + Uri.EscapeDataString("[" + string.Join(",", figures.Select(f => (int)f)) + "]"), new JObject { ["Refresh"] = true })).Select(f =>
            {
                // The text is a number, possibly negative, followed by optional spaces and an
                // optional unit suffix.
                Match m = Regex.Match((string)f["Value"], @"^(-?[\d.]+)\s*(K|L|Cr|M|B)?$");
                // The suffix's position in the second array picks the multiplier at the same
                // position in the first. For example, "1.7 K" is 1.7 × 1,000 = 1,700 and "2.5 L"
                // is 2.5 × 100,000 = 250,000. No suffix matches "" at index 0, which gives a
                // multiplier of 1.
                return double.Parse(m.Groups[1].Value) * new[] { 1.0, 1e3, 1e5, 1e7, 1e6, 1e9 }[Array.IndexOf(new[] { "", "K", "L", "Cr", "M", "B" }, m.Groups[2].Value)];
            }).ToArray();

        [Fact]
        public void The_bills_widget_counts_a_new_sales_invoice_in_its_month()
        {
            // The month's row is read before and after, and only the change is compared.
            JToken before = Month(AbDashboardWidgetType.ReportBills);
            JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            JToken after = Month(AbDashboardWidgetType.ReportBills);
            // The test expects the invoice made by JobDocuments.SalesInvoice to add one bill and
            // 11,200 to the amount. The amount difference is rounded to two decimals to drop
            // floating-point noise.
            Assert.Equal(new[] { 1.0, 11200.0 }, new[] { (double)after["bills"] - (double)before["bills"], Math.Round((double)after["amount"] - (double)before["amount"], 2) });
        }

        [Fact]
        public void The_default_widgets_come_in_one_list_the_export_widget_without_data()
        {
            // The widget types come from the logged-in user's own dashboard configuration, in its
            // order.
            int[] widgets = JObject.Parse(company.CallOk("ABDataService", "DisplayDashboardConfiguration?user_id=" + company.LoggedIn["user_id"]))["widgets"].Select(w => (int)w["widget_type"]).ToArray();
            JArray items = JArray.Parse(company.CallOk("ABDataService", "GetDashboardWidgetDataList?widget_type_list=" + Uri.EscapeDataString("[" + string.Join(",", widgets) + "]"), new JObject { ["Refresh"] = true }));
            // One item comes back per requested widget, in the same order, so a widget's index in
            // widgets also finds its item.
            Assert.Equal(widgets.Length, items.Count);
            // The cumulative-export widget is listed, but its Data is JSON null.
            Assert.Equal(JTokenType.Null, items[Array.IndexOf(widgets, (int)AbDashboardWidgetType.ExportCumulativeData)]["Data"].Type);
        }

        [Fact]
        public void The_HR_cost_figures_add_an_employee_s_CTC_to_the_salaried_or_the_wage_earners()
        {
            // Reads total cost, salaried cost and wages, in that order, which the expected amounts
            // below follow.
            Func<double[]> read = () => Figures(AbDashboardKeyFigures.CurrentManPowerCost, AbDashboardKeyFigures.CurrentManPowerSalary, AbDashboardKeyFigures.CurrentManPowerWages);
            double[] before = read();
            // The clock to hundredths of a second gives employee codes that differ between runs.
            string code = "D" + DateTime.Now.ToString("HHmmssff");
            string rows = new JArray(
                new JObject { ["name"] = "Salaried " + code, ["code"] = code + "S", ["joining_date"] = "01/11/2026", ["salary_wages"] = "0", ["sal_ctc"] = "700000" },
                new JObject { ["name"] = "Wage earner " + code, ["code"] = code + "W", ["joining_date"] = "01/11/2026", ["salary_wages"] = "1", ["sal_ctc"] = "300000" }).ToString(Newtonsoft.Json.Formatting.None);
            // Import_Master takes the rows as one JSON string value. IDValue is expected to be the
            // number of rows imported, and the answer is printed if it is not.
            JObject answer = company.Call("ABImportService", "Import_Master?master_type=EmployeeMaster&format=", new JValue(rows));
            Assert.True((string)answer["IDValue"] == "2", answer.ToString());
            double[] after = read();
            // Total cost must rise by 700,000 + 300,000 = 1,000,000, the salaried figure by
            // 700,000 and wages by 300,000, each within 1,000.
            Assert.All(new[] { 1000000.0, 700000.0, 300000.0 }.Select((d, i) => after[i] - before[i] - d), diff => Assert.InRange(diff, -1000, 1000));
        }

        /// <summary>The name of the capital account of the chart (as a receipt's other side).</summary>
        private string Capital => company.Scalar("select l.name from mst_ledger l inner join con_setup_def_ledger d on d.gl_id = l.id where d.company_id = @c and d.type = "
            + (int)ABDefaultLedger.Capital).Replace("'", "''");

        /// <summary>A figure moved by the amount, within its rounding when shown in K or L (a fiftieth of the figure).</summary>
        private static void AssertMoved(double amount, double moved, double figure) => Assert.InRange(moved, amount - Math.Max(1000, Math.Abs(figure) / 50), amount + Math.Max(1000, Math.Abs(figure) / 50));

        [Fact]
        public void The_capital_figure_takes_the_capital_brought_in()
        {
            double before = Figures(AbDashboardKeyFigures.capital_investment)[0];
            // The other side of the receipt is the ledger set as the company's default capital
            // account.
            JobDocuments.CashBankVoucher(company, "Receipt", "Cash", Capital, 2500000);
            // before − after is taken because the receipt lowers this figure. AssertMoved allows
            // the greater of 1,000 and a fiftieth of the figure, so a figure of 5,000,000 may be
            // off by 100,000.
            double after = Figures(AbDashboardKeyFigures.capital_investment)[0];
            // The capital account's debits less its credits.
            AssertMoved(2500000, before - after, after);
        }

        [Fact]
        public void The_cash_and_bank_figures_take_a_receipt_into_cash_and_one_into_the_bank()
        {
            // Cash, cash-or-bank and bank balance, in the order of the expected amounts below.
            AbDashboardKeyFigures[] cash = { AbDashboardKeyFigures.curr_cash, AbDashboardKeyFigures.curr_cashorbank, AbDashboardKeyFigures.bank_balance };
            double[] before = Figures(cash);
            JobDocuments.CashBankVoucher(company, "Receipt", "Cash", Capital, 400000);
            // The second receipt goes into a bank ledger supplied by JobDocuments.BankLedger, so
            // it should move the bank figure and not cash.
            JobDocuments.CashBankVoucher(company, "Receipt", JobDocuments.BankLedger(company, "Receipts bank"), Capital, 700000);
            double[] after = Figures(cash);
            // Cash should rise by 400,000, the combined figure by 400,000 + 700,000 = 1,100,000,
            // and the bank by 700,000.
            for (int i = 0; i < 3; i++) AssertMoved(new[] { 400000.0, 1100000.0, 700000.0 }[i], after[i] - before[i], after[i]);
        }

        [Fact]
        public void The_stock_valuation_figure_adds_a_purchase_at_its_rate()
        {
            // Two figures are requested, but only the first one, the stock value, is used.
            double before = Figures(AbDashboardKeyFigures.inventory_value, AbDashboardKeyFigures.sales_cnt_ytd)[0];
            // The purchase is 10 units at 1,500. The asserted rise of 16,800 is that 15,000 plus
            // 12 % tax.
            JobDocuments.TaxedItem(company, "8414", "Valued fan " + DateTime.Now.Ticks, DateTime.Today.ToString("yyyy-MM-dd"), OutsideServices.NewGstin("27"), 10, 1500);
            double after = Figures(AbDashboardKeyFigures.inventory_value)[0];
            // 10 at 1,500 and 12 % tax, which a company not registered for GST (as registered here) cannot claim back.
            Assert.InRange(after - before, 16800 - Math.Max(1000, after / 50), 16800 + Math.Max(1000, after / 50));
        }

        [Fact]
        public void A_cancelled_sale_leaves_the_sales_widgets()
        {
            JToken before = Month(AbDashboardWidgetType.Invoice_Sales);
            // SalesInvoice returns ids, and the first is the sale's id. It is used both to cancel
            // the sale and to find its item.
            string sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"))[0];
            company.CallOk("ABDataService", "CancelDocument?voucher_type=SalesInvoice&voucher_id=" + sale + "&voucher_no=&remark=wrong");
            JToken after = Month(AbDashboardWidgetType.Invoice_Sales);
            // Bills and amount must equal the values read before the sale, as if the sale had
            // never been made.
            Assert.Equal(new[] { (double)before["bills"], (double)before["amount"] }, new[] { (double)after["bills"], (double)after["amount"] });
            string item = company.Scalar("select i.name from tr_invoice_detail d inner join mst_item i on i.id = d.item_id where d.vid = '" + sale + "'");
            // The cancelled sale's item name must not appear in the top-items widget's answer.
            Assert.DoesNotContain(item, company.CallOk("ABDataService", "GetDashboardWidgetDataNew?widget_type=" + AbDashboardWidgetType.Top6ItemSold, new JObject { ["Refresh"] = true }));
        }

        [Fact]
        public void A_return_counts_among_the_returns_not_as_money_received_or_paid_nor_does_a_journal()
        {
            // Sales returns for year, month and day to date come first, then collections and
            // payments to date, in the order of the expected changes below.
            AbDashboardKeyFigures[] figures = { AbDashboardKeyFigures.salesreturn_ytd, AbDashboardKeyFigures.salesreturn_mtd, AbDashboardKeyFigures.salesreturn_ftd,
                AbDashboardKeyFigures.coll_ftd, AbDashboardKeyFigures.coll_mtd, AbDashboardKeyFigures.pay_ftd, AbDashboardKeyFigures.pay_mtd };
            double[] before = Figures(figures);
            // A short tag keeps party and item names apart between runs. The cash ledger is the
            // first ledger whose cash_bank_type is 1.
            string today = DateTime.Today.ToString("yyyy-MM-dd"), tag = Guid.NewGuid().ToString().Substring(0, 6), item = Guid.NewGuid().ToString(), cash = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = 1 limit 1");
            string customer = JobDocuments.Party(company, "Customer", "Returning buyer " + tag, "", "27"), vendor = JobDocuments.Party(company, "Vendor", "Returned seller " + tag, "", "27");
            // A service item is used, so the purchases and returns need no stock.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = item, ["type"] = (int)AbItemType.Service, ["name"] = "Returned service " + tag,
                ["stock_unit_id"] = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            // Builds a ledger line with the party attached. A null party posts to the cash ledger;
            // otherwise the line posts to the ledger the party sits under.
            Func<string, int, double, JObject> line = (party, side, amount) => new JObject { ["id"] = Guid.NewGuid().ToString(), ["debit_credit"] = side, ["amount_fc"] = amount, ["amount_lc"] = amount,
                ["ledger"] = new JObject { ["id"] = party == null ? cash : company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'") }, ["party"] = new JObject { ["id"] = party } };
            // Builds a voucher dated today at the default location, in INR at rate 1, with empty
            // number, property and category objects and the given lines.
            Func<JObject[], JObject> voucher = lines => new JObject { ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1") },
                ["conversion_rate"] = 1, ["currency_code"] = "INR", ["voucher_number"] = new JObject(), ["common_property"] = new JObject(), ["category"] = new JObject(), ["ledger_detail"] = new JArray(lines) };
            // A sale of 10,000 and a return of 2,100 of it, a receipt of 5,000; a purchase of 12,000 and a return of 1,620, a payment of 12,000; a journal crediting the customer 3,000.
            JobDocuments.Invoice(company, "SalesInvoice", today, customer, "", AbSalesGSTType.Local, item, 1, 10000, "Sales");
            JobDocuments.Invoice(company, "SalesReturn", today, customer, "", AbSalesGSTType.Local, item, 1, 2100, "Sales");
            // The receipt of 5,000 pairs a cash line with a customer line. It is the only
            // collection the figures should gain.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", voucher(new[] { line(null, 0, 5000), line(customer, 1, 5000) }));
            JobDocuments.Invoice(company, "PurchaseInvoice", today, vendor, "", AbSalesGSTType.Local, item, 1, 12000, "Purchase");
            JobDocuments.Invoice(company, "PurchaseReturn", today, vendor, "", AbSalesGSTType.Local, item, 1, 1620, "Purchase");
            // The payment of 12,000 is the only payment the figures should gain.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Payment&is_new_mode=true", voucher(new[] { line(vendor, 0, 12000), line(null, 1, 12000) }));
            JObject journal = voucher(new[] { line(customer, 1, 3000), line(null, 0, 3000) });
            // The journal's other line is moved from cash to the Sales ledger. No cash or bank
            // account is then involved, so the 3,000 credit must not show as a collection.
            journal["ledger_detail"][1]["ledger"]["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1");
            company.CallOk("ABDataService", "SaveUpdate_JournalVoucher?is_new_mode=true", journal);
            double[] after = Figures(figures);
            // Each figure shown to two decimals of its unit (10 in K, 1,000 in L).
            for (int i = 0; i < figures.Length; i++) Assert.InRange(after[i] - before[i] - new[] { 2100.0, 2100, 2100, 5000, 5000, 12000, 12000 }[i], after[i] >= 1e5 ? -1000 : -10, after[i] >= 1e5 ? 1000 : 10);
        }

        /// <summary>A key figure's value as shown for the filter, read afresh or not.</summary>
        private string Shown(AbDashboardKeyFigures figure, bool refresh, JObject filter)
        {
            // The filter object is changed in place, so a caller that reuses it carries over the
            // last Refresh value.
            filter["Refresh"] = refresh;
            return (string)JArray.Parse(company.CallOk("ABDataService", "GetDashboardKeyFiguresDataList?type_list=" + Uri.EscapeDataString("[" + (int)figure + "]"), filter))[0]["Value"];
        }

        [Fact]
        public void A_figure_asked_for_other_parties_or_dates_is_not_the_one_shown_before()
        {
            // The buyer is the party of a fresh sales invoice, so it has a balance, while the
            // other party has been billed nothing.
            string buyer = company.Scalar("select party_id from tr_invoice where id = '" + JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"))[0] + "'");
            string other = JobDocuments.Party(company, "Customer", "Unbilled buyer " + Guid.NewGuid().ToString().Substring(0, 6), "", "27");
            string buyers = Shown(AbDashboardKeyFigures.party_balance, true, new JObject { ["party_ids"] = buyer });
            // This read skips Refresh right after the buyer's figure was read. Differing from that
            // figure shows the value shown before is not reused for another party.
            string others = Shown(AbDashboardKeyFigures.party_balance, false, new JObject { ["party_ids"] = other });
            Assert.NotEqual(buyers, others);
            // A refreshed read gives the same text, so the unrefreshed value was already correct
            // for that party.
            Assert.Equal(others, Shown(AbDashboardKeyFigures.party_balance, true, new JObject { ["party_ids"] = other }));
            // The sales of a year long past, not this year's shown just before.
            string year = Shown(AbDashboardKeyFigures.sales_ytd, true, new JObject());
            // Even without Refresh, asking for a long-past year must give a figure different from
            // the current year's.
            Assert.NotEqual(year, Shown(AbDashboardKeyFigures.sales_ytd, false, new JObject { ["YTDStartDate"] = "2001-04-01", ["YTDEndDate"] = "2002-03-31" }));
        }

        [Fact]
        public void The_sales_count_takes_a_bill_of_the_sales_interface_and_a_POS_bill()
        {
            double before = Figures(AbDashboardKeyFigures.sales_cnt_ytd)[0];
            string location = company.Scalar("select id from mst_location where company_id = @c and is_default = 1 limit 1");
            // A bill of 2 at 700 for a new customer at the default location, dated today.
            JObject bill = JobDocuments.Document(company, JobDocuments.Party(company, "Customer", "Counted buyer " + Guid.NewGuid().ToString().Substring(0, 6), "", "27"), location, 2, 700,
                DateTime.Today.ToString("yyyy-MM-dd"));
            JToken line = bill["item_detail"][0];
            // The assignment inside the initializer gives the bill's line and the new item the
            // same id.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new JObject { ["id"] = line["item"]["id"] = Guid.NewGuid().ToString(), ["type"] = (int)AbItemType.Service,
                ["name"] = "Counted service " + DateTime.Now.Ticks, ["stock_unit_id"] = line["unit"]["id"], ["item_group_id"] = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            // The line posts to the Sales ledger.
            line["posting_gl"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Sales' limit 1") };
            company.CallOk("ABDataService", "SaveUpdate_SalesInvoice?is_new_mode=true", bill);
            // The same bill is sent again as a POS bill, which needs new bill and line ids and a
            // counter.
            bill["id"] = Guid.NewGuid().ToString(); line["id"] = Guid.NewGuid().ToString();
            bill["counter"] = new JObject { ["id"] = company.Scalar("select id from mst_pos_counter where company_id = @c and counter_no = 'Default' limit 1") };
            company.CallOk("ABDataService", "SaveUpdate_POSInvoice?is_new_mode=true", bill);
            // The year's count must rise by exactly 2, one for each bill, with no tolerance.
            Assert.Equal(before + 2, Figures(AbDashboardKeyFigures.sales_cnt_ytd)[0]);
        }
    }
}
