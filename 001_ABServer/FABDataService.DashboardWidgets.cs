/*
 * Builds the data for each dashboard widget. It composes one SQL text per widget type, runs it
 * through GetMiscParam with three positional parameters (company, start date, end date) and turns
 * the first result table into JSON. The approved-posting filter, the ledger join, the
 * signed-amount expression and the invoice filter are built once per call, and the switch cases
 * reuse them. Some cases narrow the date range by replacing parameters @2 and @3. The
 * year-analysis case calls the method again for four child widgets. Alongside sit the HR cost
 * figure, the financial-year start and a per-day cache of figures that is saved by delete then
 * insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Dashboard widgets worked out from the postings (et_transaction_master: gl_id, party_id,
    /// amount, debit_credit, vdate, branch_id, approval_status), the stock ledger (et_stock) and
    /// the invoices (tr_invoice, tr_invoice_detail), and the cache of key figures.
    /// </summary>
    internal static partial class FABDataService
    {
        /// <summary>
        /// Integer voucher codes from AbMenuMaster, matched against tr_invoice.vtype, that decide
        /// which invoices the sales, return and purchase widgets count.
        /// </summary>
        private static readonly int[] SalesVTypes = { AbMenuMaster.Invoice.GetHashCode(), AbMenuMaster.Sales.GetHashCode(), AbMenuMaster.SalesInvoice.GetHashCode() };
        private static readonly int[] SalesReturnVTypes = { AbMenuMaster.SalesReturn.GetHashCode(), AbMenuMaster.CreditNote.GetHashCode() };
        private static readonly int[] PurchaseVTypes = { AbMenuMaster.PurchaseInvoice.GetHashCode(), AbMenuMaster.Purchase.GetHashCode() };

        private static string InList(IEnumerable<int> values)
        {
            // Builds the body of an SQL IN list with duplicates removed, so {5, 7, 5} becomes "5,
            // 7".
            return string.Join(", ", values.Distinct());
        }

        /// <summary>
        /// One widget of the dashboard: its title, kind of data and the rows as JSON. skip_branch_ids
        /// (quoted, for NOT IN) leaves out the locations the user may not see; error is set when the
        /// figures cannot be read.
        /// </summary>
        internal static AbDashboardItem GetDashboardWidgetDataNew(APIExtendedData apiData, AbDashboardWidgetType widget_type, AbIDashboardFilter filter, string skip_branch_ids, out string error)
        {
            error = string.Empty;
            filter = filter ?? new AbIDashboardFilter();
            AbDashboardItem item = new AbDashboardItem();
            // With no dates in the filter, the range runs from the start of the financial year
            // holding today up to today. For example, with an April start and a to_date in August,
            // from_date is 1 April of the same year.
            DateTime to_date = string.IsNullOrWhiteSpace(filter.YTDEndDate) ? DateTime.Today : ABConvert.ToDateTime(filter.YTDEndDate);
            DateTime from_date = string.IsNullOrWhiteSpace(filter.YTDStartDate) ? FinancialYearStart(apiData, to_date) : ABConvert.ToDateTime(filter.YTDStartDate);
            // This is a format template: {0} is replaced by a table alias (tm, i or st) through
            // string.Format below, so one exclusion serves every table. It is empty when no branch
            // is skipped.
            string branch = string.IsNullOrWhiteSpace(skip_branch_ids) ? "" : " and {0}.branch_id not in (" + skip_branch_ids + ") ";
            // The party criterion is also used as a template: the alias is filled in later with
            // string.Format, as "tm" or "i".
            string parties = filter.GetCrit(filter.party_ids, "{0}.party_id");
            // The calendar month before to_date's month. A to_date anywhere in March gives 1
            // February through the last day of February, so the day within the month does not
            // matter.
            DateTime last_month_start = new DateTime(to_date.Year, to_date.Month, 1).AddMonths(-1);
            DateTime last_month_end = new DateTime(to_date.Year, to_date.Month, 1).AddDays(-1);
            string sql;
            // Each query refers to these by position: @1 is the company, @2 the start and @3 the
            // end. Cases change the range by overwriting values[1] and values[2], so this order
            // must stay.
            List<QueryParamML> values = new List<QueryParamML> { new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Date, from_date), new QueryParamML(ParamTypeML.Date, to_date) };
            // Limits postings to approved entries of the company and applies the branch exclusion
            // on the tm alias.
            string posted = " tm.company_id = @1 and tm.approval_status = " + AbApprovalStatus.Approved.GetHashCode() + string.Format(branch, "tm");
            string ledger_join = " from et_transaction_master tm left outer join mst_ledger l on l.id = tm.gl_id left outer join mst_ledger_group g on g.id = l.under_ledger_group_id ";
            string month = " date_format(tm.vdate, '%Y-%m') ";
            // Debits count positive and credits negative, so a sum gives a debit balance. A
            // credit-balance ledger comes out negative.
            string sign = " (case when tm.debit_credit = " + AbDebitCredit.Debit.GetHashCode() + " then tm.amount else -tm.amount end) ";
            // Cancelled invoices are left out. A null document_status is read as 0 and so is kept.
            string invoice_where = " i.company_id = @1 and i.vdate >= @2 and i.vdate <= @3 and ifnull(i.document_status, 0) <> " + AbDocumentStatus.Cancelled.GetHashCode() + string.Format(branch, "i") + string.Format(parties, "i");

            switch (widget_type)
            {
                case AbDashboardWidgetType.CashInflowOutflowLast6Month:
                    item.DataType = AbDashboardWidgetDataType.Graph;
                    // The start moves to the first day of the month five months before to_date's
                    // month, so six calendar months are covered, including to_date's own. A
                    // to_date in June starts on 1 January. Only ledgers with a cash_bank_type
                    // other than None count; debits are summed as inflow and credits as outflow,
                    // per year-month.
                    values[1] = new QueryParamML(ParamTypeML.Date, new DateTime(to_date.Year, to_date.Month, 1).AddMonths(-5));
                    sql = "select " + month + " as month, sum(case when tm.debit_credit = " + AbDebitCredit.Debit.GetHashCode() + " then tm.amount else 0 end) as inflow, sum(case when tm.debit_credit = "
                        + AbDebitCredit.Credit.GetHashCode() + " then tm.amount else 0 end) as outflow" + ledger_join + " where " + posted + " and tm.vdate >= @2 and tm.vdate <= @3 and l.cash_bank_type <> "
                        + AbCashBankType.None.GetHashCode() + " group by " + month + " order by month";
                    break;
                case AbDashboardWidgetType.LastMonthAnalysisDirectExpense:
                case AbDashboardWidgetType.LastMonthAnalysisOperatingExpenses:
                    // Both expense analyses share one query over last month and differ only in the
                    // ledger group nature. The having clause drops ledgers whose postings net to
                    // zero.
                    bool direct = widget_type == AbDashboardWidgetType.LastMonthAnalysisDirectExpense;
                    item.DataType = AbDashboardWidgetDataType.Graph;
                    values[1] = new QueryParamML(ParamTypeML.Date, last_month_start);
                    values[2] = new QueryParamML(ParamTypeML.Date, last_month_end);
                    sql = "select l.name, sum(" + sign + ") as amount" + ledger_join + " where " + posted + " and tm.vdate >= @2 and tm.vdate <= @3 and g.nature_type = "
                        + (direct ? AbLedgerNature.DirectExpenses : AbLedgerNature.IndirectExpenses).GetHashCode() + " group by l.name having sum(" + sign + ") <> 0 order by amount desc";
                    break;
                case AbDashboardWidgetType.Top15Expenses:
                    item.DataType = AbDashboardWidgetDataType.Grid;
                    // Uses the whole from/to range and a fixed main_parent_code on the ledger
                    // group. It keeps the 15 ledgers with the largest signed totals.
                    sql = "select l.name, sum(" + sign + ") as amount" + ledger_join + " where " + posted + " and tm.vdate >= @2 and tm.vdate <= @3 and g.main_parent_code = '40000000' group by l.name having sum("
                        + sign + ") <> 0 order by amount desc limit 15";
                    break;
                case AbDashboardWidgetType.FinancialYearAnalysis:
                    // The year's analysis is a whole dashboard output (GetDashboardDataNew reads it so): its cash flow, expenses and top items.
                    AbIDashboardOutput output = new AbIDashboardOutput
                    {
                        cash_inflow_outflow_last_6_month = GetDashboardWidgetDataNew(apiData, AbDashboardWidgetType.CashInflowOutflowLast6Month, filter, skip_branch_ids, out error),
                        last_6_month_direct_expense = GetDashboardWidgetDataNew(apiData, AbDashboardWidgetType.LastMonthAnalysisDirectExpense, filter, skip_branch_ids, out error),
                        last_6_month_operational_expense = GetDashboardWidgetDataNew(apiData, AbDashboardWidgetType.LastMonthAnalysisOperatingExpenses, filter, skip_branch_ids, out error),
                        top_6_item_sold = GetDashboardWidgetDataNew(apiData, AbDashboardWidgetType.Top6ItemSold, filter, skip_branch_ids, out error),
                    };
                    item.DataType = AbDashboardWidgetDataType.Graph;
                    // Returns before the shared query step at the end, because the data has
                    // already been built from the child widgets.
                    item.Data = ABConvert.ClassToJson(output);
                    return item;
                case AbDashboardWidgetType.Invoice_Sales:
                case AbDashboardWidgetType.ReportBills:
                case AbDashboardWidgetType.Purchases:
                case AbDashboardWidgetType.Sales_Return_Invoice:
                case AbDashboardWidgetType.AreaChart:
                case AbDashboardWidgetType.BarVertical:
                case AbDashboardWidgetType.SplineArea:
                case AbDashboardWidgetType.StackedLines:
                case AbDashboardWidgetType.UpDownBar:
                    // Purchases uses the purchase codes and Sales_Return_Invoice uses the return
                    // codes. Every other case in this group uses the sales codes and gives a
                    // monthly bill count and bill_amount total.
                    int[] types = widget_type == AbDashboardWidgetType.Purchases ? PurchaseVTypes : (widget_type == AbDashboardWidgetType.Sales_Return_Invoice ? SalesReturnVTypes : SalesVTypes);
                    item.DataType = AbDashboardWidgetDataType.Last12Month;
                    sql = "select date_format(i.vdate, '%Y-%m') as month, count(*) as bills, sum(i.bill_amount) as amount from tr_invoice i where " + invoice_where + " and i.vtype in (" + InList(types)
                        + ") group by date_format(i.vdate, '%Y-%m') order by month";
                    break;
                case AbDashboardWidgetType.Top6ItemSold:
                    item.DataType = AbDashboardWidgetDataType.Graph;
                    // Sums quantity and amount per item name across the lines of sales invoices in
                    // range. Lines are joined to their invoice through d.vid, and the six largest
                    // by amount are kept.
                    sql = "select it.name, sum(d.qty) as qty, sum(d.amount) as amount from tr_invoice_detail d inner join tr_invoice i on i.id = d.vid left outer join mst_item it on it.id = d.item_id where "
                        + invoice_where + " and i.vtype in (" + InList(SalesVTypes) + ") group by it.name order by amount desc limit 6";
                    break;
                case AbDashboardWidgetType.TopSellingRecovering:
                case AbDashboardWidgetType.CVSS_RetailerPerforming:
                    item.DataType = AbDashboardWidgetDataType.Grid;
                    // Both widget types give the same result: the ten parties with the highest
                    // sales totals in range, with their bill counts.
                    sql = "select p.name, count(*) as bills, sum(i.bill_amount) as amount from tr_invoice i left outer join mst_party p on p.id = i.party_id where " + invoice_where + " and i.vtype in ("
                        + InList(SalesVTypes) + ") group by p.name order by amount desc limit 10";
                    break;
                case AbDashboardWidgetType.Top5TerritorySellers:
                    item.DataType = AbDashboardWidgetDataType.Graph;
                    // Sales are grouped by the territory of the invoice party, and the five
                    // largest totals are kept.
                    sql = "select t.name, sum(i.bill_amount) as amount from tr_invoice i left outer join mst_party p on p.id = i.party_id left outer join mst_territory t on t.id = p.territory_id where "
                        + invoice_where + " and i.vtype in (" + InList(SalesVTypes) + ") group by t.name order by amount desc limit 5";
                    break;
                case AbDashboardWidgetType.CVSS_ExecutiveProductivity:
                    item.DataType = AbDashboardWidgetDataType.Grid;
                    // Sales are totalled per sales executive through salesman_id, with no row
                    // limit.
                    sql = "select s.name, count(*) as bills, sum(i.bill_amount) as amount from tr_invoice i left outer join mst_sales_executive s on s.id = i.salesman_id where " + invoice_where
                        + " and i.vtype in (" + InList(SalesVTypes) + ") group by s.name order by amount desc";
                    break;
                case AbDashboardWidgetType.InteractiveMap:
                    item.DataType = AbDashboardWidgetDataType.Grid;
                    // Sales are totalled per billing state of the invoice party, for a map view.
                    sql = "select st.name as state, sum(i.bill_amount) as amount from tr_invoice i left outer join mst_party p on p.id = i.party_id left outer join mst_state st on st.id = p.billing_state_id where "
                        + invoice_where + " and i.vtype in (" + InList(SalesVTypes) + ") group by st.name order by amount desc";
                    break;
                case AbDashboardWidgetType.Debtors:
                case AbDashboardWidgetType.Payables:
                case AbDashboardWidgetType.CustomsOnWatch:
                    // Balances run up to @3 with no lower date bound, so @2 is passed but not
                    // used. For Payables the sign is negated, which turns vendor credit balances
                    // positive. Only positive balances remain. CustomsOnWatch is the customer
                    // query cut to ten rows.
                    bool payable = widget_type == AbDashboardWidgetType.Payables;
                    item.DataType = AbDashboardWidgetDataType.Grid;
                    sql = "select p.name, " + (payable ? "-" : "") + "sum(" + sign + ") as balance from et_transaction_master tm inner join mst_party p on p.id = tm.party_id where " + posted
                        + " and tm.vdate <= @3 and p.master_type = " + (payable ? AbMenuMaster.Vendor : AbMenuMaster.Customer).GetHashCode() + string.Format(parties, "tm") + " group by p.name having "
                        + (payable ? "-" : "") + "sum(" + sign + ") > 0 order by balance desc" + (widget_type == AbDashboardWidgetType.CustomsOnWatch ? " limit 10" : "");
                    break;
                case AbDashboardWidgetType.CVSS_PendingPayment:
                    // The customers' balance in one figure (CVSS_Dashboard reads the first row's outstanding).
                    item.DataType = AbDashboardWidgetDataType.Grid;
                    // ifnull makes a company with no customer postings give 0 instead of null.
                    sql = "select ifnull(sum(" + sign + "), 0) as outstanding from et_transaction_master tm inner join mst_party p on p.id = tm.party_id where " + posted
                        + " and tm.vdate <= @3 and p.master_type = " + AbMenuMaster.Customer.GetHashCode() + string.Format(parties, "tm");
                    break;
                case AbDashboardWidgetType.CashBankLedger:
                    item.DataType = AbDashboardWidgetDataType.Grid;
                    // Every cash or bank ledger with its balance up to @3, in name order,
                    // including zero balances, since there is no having clause.
                    sql = "select l.name, sum(" + sign + ") as balance" + ledger_join + " where " + posted + " and tm.vdate <= @3 and l.cash_bank_type <> " + AbCashBankType.None.GetHashCode() + " group by l.name order by l.name";
                    break;
                case AbDashboardWidgetType.ItemStockAgeingWiseCounts:
                    item.DataType = AbDashboardWidgetDataType.Graph;
                    // For each item, age is the number of days from @3 back to its latest ri_tag 0
                    // movement. The balance adds ri_tag 0 quantities and subtracts all others.
                    // Items with a positive balance are counted per age bucket. Ordering by
                    // min(age) lists the buckets from youngest to oldest.
                    sql = "select (case when age <= 30 then '0-30' when age <= 60 then '31-60' when age <= 90 then '61-90' else 'Above 90' end) as bucket, count(*) as items from "
                        + "(select st.item_id, datediff(@3, max(case when st.ri_tag = 0 then st.vdate end)) as age, sum(case when st.ri_tag = 0 then st.qty else -st.qty end) as balance from et_stock st where st.company_id = @1 and st.vdate <= @3"
                        + string.Format(branch, "st") + " group by st.item_id) b where b.balance > 0 group by bucket order by min(age)";
                    break;
                case AbDashboardWidgetType.ExportCumulativeData:
                    // A widget of the default configuration that no given query fills: it comes without data, as GetDynamicDashboardWidgets gives it.
                    return item;
                default:
                    // Unknown widget types return an item without data, with the error text set
                    // and no query run.
                    error = "Widget " + widget_type + " is not available";
                    return item;
            }
            // If the read fails, the item is returned with its error and no Data. An empty result
            // becomes "[]" instead of a JSON table.
            DataSet ds = GetMiscParam(apiData, sql, DatabaseType.Online, out error, values.ToArray());
            if (!string.IsNullOrWhiteSpace(error)) return item;
            item.Data = ABConvert.IsEmptyDataSet(ds) ? "[]" : ABConvert.DataTableToJSon(ds.Tables[0]);
            return item;
        }

        /// <summary>
        /// The HR cost key figures: the CTC of the structures in force today (the rule of
        /// DisplayEmployeeSalary) of the employees in service, all of them, the salaried or the wage
        /// earners (salary_wages other than Salary, as the payroll posts them to Wages).
        /// </summary>
        internal static DataSet GetManPowerCost(APIExtendedData apiData, AbDashboardKeyFigures figure, out string error)
        {
            // CurrentManPowerCost applies no filter. CurrentManPowerSalary keeps salary_wages
            // equal to Salary, and any other figure keeps the rest. A null salary_wages counts as
            // 0, so it falls among the non-salaried.
            string kind = figure == AbDashboardKeyFigures.CurrentManPowerCost ? "" : " and ifnull(e.salary_wages, 0) " + (figure == AbDashboardKeyFigures.CurrentManPowerSalary ? "=" : "<>") + " " + ABSalaryWages.Salary.GetHashCode();
            // For each employee, the subquery picks one structure. Structures effective by today,
            // or with no effective_from, sort first, then by the latest effective_from. If all of
            // them are future-dated, the latest future one is taken. Employees with no structure
            // drop out through the inner join, and ifnull turns an empty sum into 0.
            return GetMiscParam(apiData, "select ifnull(sum(s.ctc), 0) as value from mst_employee e inner join mst_employee_salary s on s.id = (select s2.id from mst_employee_salary s2 where s2.emp_id = e.id "
                + "order by (s2.effective_from is null or s2.effective_from <= @2) desc, s2.effective_from desc limit 1) where e.company_id = @1 and e.left_date is null" + kind,
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Date, DateTime.Today));
        }

        /// <summary>
        /// The first day of the company's financial year that holds the date (from the book start
        /// date's month; April when none).
        /// </summary>
        private static DateTime FinancialYearStart(APIExtendedData apiData, DateTime date)
        {
            DateTime book_start = ABConvert.ToDateTime(ServerStatic.GetCompanyGeneralSetup(apiData).book_start_date);
            // An unset book start, read as the database minimum or DateTime.MinValue, falls back
            // to April. Only the month of the book start is used.
            int start_month = book_start == ABConvert.DBMinimumDate || book_start == DateTime.MinValue ? 4 : book_start.Month;
            DateTime start = new DateTime(date.Year, start_month, 1);
            // The year start is placed in the date's own year and moved back a year if it falls
            // after the date. With an April start, a February date gives April of the previous
            // year.
            return start > date ? start.AddYears(-1) : start;
        }

        /// <summary>
        /// The cached figures of a dashboard area (key figures) for the locations the user sees (and
        /// the parties and dates the key names, where chosen), as saved the same day; empty when none
        /// or older.
        /// </summary>
        internal static string GetDashboardStaticData(APIExtendedData apiData, AbDashboardWidgetArea area, int type, string skip_branch_ids)
        {
            string error;
            // The branch list must match the saved string exactly, with null read as "". data_date
            // must be today, so a row saved on an earlier day is not found. Read errors are
            // ignored and lead to an empty result.
            DataSet ds = GetMiscParam(apiData, "select data from con_dashboard_static_data where company_id = @1 and area = @2 and type = @3 and skip_branch_ids = @4 and data_date = @5",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, area.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, type), new QueryParamML(ParamTypeML.String, skip_branch_ids ?? ""), new QueryParamML(ParamTypeML.Date, DateTime.Today));
            // Only the first matching row's data column is returned.
            return ABConvert.IsEmptyDataSet(ds) ? string.Empty : ABConvert.ToString(ds.Tables[0].Rows[0]["data"]);
        }

        /// <summary>
        /// Replaces the cached figures for one key. It first deletes every row with the same
        /// company, area, type and branch list, whatever its date, then inserts one row dated
        /// today, so GetDashboardStaticData finds it the same day. Both statements go to
        /// DataAccess.SetData together, in that order.
        /// </summary>
        internal static void SaveDashboardStaticData(APIExtendedData apiData, AbDashboardWidgetArea area, int type, string skip_branch_ids, string data)
        {
            // This key fills @1 to @4 of the delete. Only key[0] is reused in the insert; the
            // area, type and branch parameters are built again.
            QueryParamML[] key = { new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, area.GetHashCode()), new QueryParamML(ParamTypeML.Int, type), new QueryParamML(ParamTypeML.String, skip_branch_ids ?? "") };
            DataAccess.SetData(apiData, new List<SetDataInfo> {
                MiscSet(DatabaseType.Online, "delete from con_dashboard_static_data where company_id = @1 and area = @2 and type = @3 and skip_branch_ids = @4", key),
                MiscSet(DatabaseType.Online, "insert into con_dashboard_static_data (id, updated_at, enterprise_id, company_id, area, type, skip_branch_ids, data_date, data) values (@5, @6, @7, @1, @2, @3, @4, @8, @9)",
                    key[0], new QueryParamML(ParamTypeML.Int, area.GetHashCode()), new QueryParamML(ParamTypeML.Int, type), new QueryParamML(ParamTypeML.String, skip_branch_ids ?? ""),
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Date, DateTime.Today), new QueryParamML(ParamTypeML.Text, data)) });
        }
    }
}
