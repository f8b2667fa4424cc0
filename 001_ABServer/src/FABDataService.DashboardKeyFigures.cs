/*
 * Computes one dashboard key figure for the caller's company and returns it as a captioned item.
 * The figure can be a net sales or purchase total, a collection or payment total, a receivable,
 * payable or ledger balance, a stock value or a simple count. The method first derives date bounds
 * and a cache key from the filter. When Refresh is false, it returns a previously saved item for
 * the same figure and key without touching the ledger tables. Otherwise one switch branch sets the
 * caption, builds a SQL statement (or, for manpower figures, fetches a dataset directly) and
 * chooses whether the value is money or a plain number. A shared tail runs the query, formats the
 * first row's value column, saves the item under the same cache key and returns it; any exception
 * is logged and turns into a null result with the message in error.
 */
using System;
using System.Web;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Reflection;
using System.Text.RegularExpressions;

using ABGeneral;

namespace ABServer
{
    // TRANSACTION SERVICE
    internal static partial class FABDataService
    {
        // DASHBOARD METHODS ==========================================================================================
        internal static AbDashboardKeyFigureItem GetDashboardKeyFiguresData(APIExtendedData apiData, AbDashboardKeyFigures keyfigure_type, AbIDashboardFilter filter, string SkipBranchIDs, out string error)
        {
            // error starts empty so the shared tail can tell whether any step below reported a
            // failure; the final query only runs while it is still empty.
            error = string.Empty;
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.error, "Error");

            // The financial period containing the current moment; it is used only to give both the
            // caller's filter and a fresh reference filter the same defaults.
            ABPeriod period = FABUtilityService.GetFinancialPeriodForDate(apiData, DateTime.Now);
            string ReceiptInvoiceInDN = ServerStatic.GetCompanyGeneralSetup(apiData).coa_type.ToString();

            // Everything that touches the filter, the cache or the database sits inside this try,
            // so any exception ends in the catch below, which returns null rather than a partly
            // filled item.
            try
            {
                // Defaults must be filled before anything reads the filter: the cache key compares
                // these dates with a freshly defaulted filter, and the YTD cases pass
                // filter.YTDStartDate and filter.YTDEndDate straight into GetDate.
                filter.SetDefault(period);

                // SQL fragment appended to the WHERE clause of the chosen statement. It starts
                // empty on every call, and each case adds the AddBranchCrit condition written for
                // its own table alias (bill., tm., TM. or ST.). Some cases also add a ledger
                // nature condition after it.
                string branch = "";
                // KeyFigureType is set up front so a freshly computed item carries the requested
                // figure; a cached item replaces this object entirely.
                AbDashboardKeyFigureItem ret = new AbDashboardKeyFigureItem();
                ret.KeyFigureType = keyfigure_type;

                // Either a case fills ds directly (the manpower figures) and leaves oQuery null,
                // or it builds oQuery and leaves ds null so the shared tail runs the query.
                DataSet ds = null;
                Query oQuery = null;

                #region // common vtypes
                // Comma-separated list of vtype codes for an SQL IN clause: casting the enum to
                // int and calling GetHashCode yields the int itself. It holds the sales bill, cash
                // sale, debit note and POS codes, which count as positive sales and are the only
                // types the sales count figures read.
                string sales_vtypes = "" + ((int)AbMenuMaster.sales_bill).GetHashCode() + ", " + ((int)AbMenuMaster.sales_cash).GetHashCode() + ", " + ((int)AbMenuMaster.debit_note).GetHashCode() + ", " + ((int)AbMenuMaster.pos).GetHashCode();
                // All sales-side documents the sales sums read: the four codes above plus sales
                // invoice and both sales return kinds. Any vtype here that is not in
                // sales_vtypes_idlist enters the sum with a minus sign.
                string sales_all_vtypes = sales_vtypes + "," + ((int)AbMenuMaster.sales_invoice).GetHashCode() + "," + ((int)AbMenuMaster.sales_return_cash).GetHashCode() + "," + ((int)AbMenuMaster.sales_return_bill).GetHashCode();
                // Documents added with a positive sign in the sales sums. The two return types are
                // the only members of sales_all_vtypes missing here, so they subtract. Example: a
                // 1,000 sales bill and a 200 cash return in range give 800.
                string sales_vtypes_idlist = sales_vtypes + "," + ((int)AbMenuMaster.sales_invoice).GetHashCode();

                // All purchase-side documents read by the purchase sums, including both purchase
                // return kinds.
                string purchase_vtypes = "" + ((int)AbMenuMaster.purchase_bill).GetHashCode() + "," + ((int)AbMenuMaster.purchase_cash).GetHashCode() + "," + ((int)AbMenuMaster.purchase_return_cash).GetHashCode() + "," + ((int)AbMenuMaster.purchase_invoice).GetHashCode() + "," + ((int)AbMenuMaster.credit_note).GetHashCode() + "," + ((int)AbMenuMaster.purchase_return_bill).GetHashCode();
                // Built piecewise, this list holds the purchase documents that count positive:
                // purchase bill, cash purchase, purchase invoice and credit note.
                // purchase_return_cash and purchase_return_bill appear only in purchase_vtypes, so
                // they are subtracted.
                string purchase_vtypes_idlist = "" + ((int)AbMenuMaster.purchase_bill).GetHashCode() + ",";
                purchase_vtypes_idlist += "" + ((int)AbMenuMaster.purchase_cash).GetHashCode() + ",";
                purchase_vtypes_idlist += "" + ((int)AbMenuMaster.purchase_invoice).GetHashCode() + ",";
                purchase_vtypes_idlist += "" + ((int)AbMenuMaster.credit_note).GetHashCode();
                #endregion

                // Numeric is the fallback. Cases that never set figuretype, such as the employee
                // counts, keep their value as unformatted text.
                FigureType figuretype = FigureType.Numeric;

                // date criteria
                string DateFormat = "yyyy-MM-dd HH:mm:ss";
                // In this mode the date strings use month/day/year order, the form that fits the
                // #-delimited date literals in the second SQL variant of each statement; otherwise
                // they are written year first.
                if (offlineparameters.isMDBDataModeforService())
                {
                    DateFormat = "MM/dd/yyyy HH:mm:ss";
                }
                // Despite the name, this is the start of today (the day start of DateTime.Now),
                // not of a year. The FTD cases use it as their lower bound, while the YTD cases
                // use the filter's own dates instead.
                string YTDStartDate = ABConvert.ToDateTime_DayStart(DateTime.Now).ToString(DateFormat);
                // End of today. It is the upper bound for every FTD and MTD range and for the
                // month employee counts, so those ranges always run up to the current day.
                string YTDEndDate = ABConvert.ToDateTime_DayEnd(DateTime.Now).ToString(DateFormat);
                // Midnight on the first day of the current calendar month, the lower bound of
                // every MTD range and of the employee joined/left counts.
                string MTDStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1, 0, 0, 0).ToString(DateFormat);
                // Cutoff for the receivables, payables and cash/bank balances. It starts as the
                // end of today and is moved back only when the filter's period ends earlier.
                string FinPeriodEndDate = ABConvert.ToDateTime_DayEnd(DateTime.Now).ToString(DateFormat);
                // Parses the filter's period end, which SetDefault has already had a chance to
                // fill; the comparison below treats it as a full date-time.
                DateTime finPeriodEnd = ABConvert.ToDateTimeFromString(filter.FinPeriod_EndDate, "");
                // The cutoff ends up as the earlier of the two moments. If the parsed period end
                // lies before now, balances stop at that moment; a period ending later than now
                // leaves the cutoff at the end of today.
                if (finPeriodEnd < DateTime.Now)
                {
                    FinPeriodEndDate = finPeriodEnd.ToString(DateFormat);
                }


                // A figure is cached per location set and, where the caller chose them, per parties
                // and dates, so a request for other parties or dates is not given another's figure.
                AbIDashboardFilter default_filter = new AbIDashboardFilter(); default_filter.SetDefault(period);
                // Example: with SkipBranchIDs empty, party_ids "P1,P2" and untouched dates, the
                // key is " parties P1,P2"; changing only the YTD end date also appends " dates "
                // and the three date strings. The branch list always forms the prefix, so
                // different location sets never share an entry.
                string cache_key = SkipBranchIDs + (string.IsNullOrWhiteSpace(filter.party_ids) ? "" : " parties " + filter.party_ids)
                    + (filter.YTDStartDate == default_filter.YTDStartDate && filter.YTDEndDate == default_filter.YTDEndDate && filter.FinPeriod_EndDate == default_filter.FinPeriod_EndDate ? "" : " dates " + filter.YTDStartDate + " " + filter.YTDEndDate + " " + filter.FinPeriod_EndDate);

                // Refresh true skips this read but not the save at the end, so a refresh both
                // recomputes the figure and overwrites the saved copy.
                if (filter.Refresh == false)
                {
                    // Saved items are looked up by widget area, the figure's numeric enum value
                    // and the cache key, the same three parts SaveDashboardStaticData receives at
                    // the end.
                    string retData = GetDashboardStaticData(apiData, AbDashboardWidgetArea.keyfigures, keyfigure_type.GetHashCode(), cache_key);
                    if (string.IsNullOrWhiteSpace(retData) == false)
                    {
                        // The stored text is the JSON written by ClassToJson below. If it does not
                        // turn back into an item, the code falls through and recomputes rather
                        // than failing.
                        ret = ABConvert.JsonToClass(typeof(AbDashboardKeyFigureItem), retData) as AbDashboardKeyFigureItem;
                        if (ret != null)
                        {
                            // Returning here skips every query, so both the caption and the value
                            // come from the saved copy.
                            return ret;
                        }
                        else
                        {
                            // Unreadable cache text leads to a fresh item and a full recompute,
                            // whose result then overwrites the entry.
                            ret = new AbDashboardKeyFigureItem();
                        }
                    }
                }

                // Exactly one case runs for the requested figure. A typical case sets the caption,
                // extends branch, picks figuretype and builds oQuery. Most Query objects get two
                // renderings of one statement: the first uses CASE, ifnull and quoted dates; the
                // second uses Access-style iif, val(x & '') and #-delimited dates.
                switch (keyfigure_type)
                {
                    // Net sales over the filter's YTD range: invoice-table rows of any sales type
                    // that are not cancelled, summed with a sign taken from sales_vtypes_idlist.
                    case AbDashboardKeyFigures.sales_ytd:
                        #region // ...
                        ret.Caption = "Sales YTD";
                        // Limits rows by the invoice row's branch column; the fragment is placed
                        // right after the date range.
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        // Each row contributes taxable_total when it is non-zero and bill_amount
                        // otherwise: a bill with taxable_total 0 and bill_amount 500 adds 500, one
                        // with taxable_total 420 adds 420. Cancelled documents are dropped. The
                        // first variant maps a null status to 0 with ifnull; the second turns the
                        // status into text and back with val, giving 0 for null.
                        oQuery = new Query(
                            " select " +
                            "  Sum(Case when vtype in (" + sales_vtypes_idlist + ") then " +
                            "         (Case when taxable_total <> 0 then taxable_total else bill_amount end) " +
                            "      else " +
                            "        -(Case when taxable_total <> 0 then taxable_total else bill_amount end) end) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_all_vtypes + ") " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= " + GetDate(filter.YTDStartDate) + " and bill.vdate <= " + GetDate(filter.YTDEndDate) + " " + branch + " " +
                            " and ifnull(bill.document_status,0) not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select " +
                            "  Sum(iif(vtype in (" + sales_vtypes_idlist + "), iif(taxable_total <> 0, taxable_total, bill_amount), " +
                            "        -iif(taxable_total <> 0, taxable_total, bill_amount) )) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_all_vtypes + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= " + GetDate(filter.YTDStartDate) + " and bill.vdate <= " + GetDate(filter.YTDEndDate) + " " + branch + " " +
                            " and val(bill.document_status & '') not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ");
                        // Money figures are passed through GetThousandFormat in the shared tail
                        // instead of being shown as raw digits.
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Same net sales sum as YTD, but bounded by the start of the month and the end
                    // of today. The bounds are written straight into the text as quoted strings
                    // (first variant) or #-delimited literals (second) rather than through
                    // GetDate.
                    case AbDashboardKeyFigures.sales_mtd:
                        #region // ...
                        ret.Caption = "Sales MTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        // Only the date bounds differ from the YTD statement; the signed sum and
                        // the cancellation test are the same. A change to how sales are counted
                        // therefore has to be made in all three sales statements and in both
                        // variants of each.
                        oQuery = new Query(
                            " select " +
                            "  Sum(Case when vtype in (" + sales_vtypes_idlist + ") then " +
                            "         (Case when taxable_total <> 0 then taxable_total else bill_amount end) " +
                            "      else " +
                            "        -(Case when taxable_total <> 0 then taxable_total else bill_amount end) end) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_all_vtypes + ") " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= '" + MTDStartDate + "' and bill.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and ifnull(bill.document_status,0) not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select " +
                            "  Sum(iif(vtype in (" + sales_vtypes_idlist + "), iif(taxable_total <> 0, taxable_total, bill_amount), " +
                            "        -iif(taxable_total <> 0, taxable_total, bill_amount) )) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_all_vtypes + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= #" + MTDStartDate + "# and bill.vdate <=#" + YTDEndDate + "# " + branch + " " +
                            " and val(bill.document_status & '') not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ");
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Net sales for the current day only: the range runs from today's day start to
                    // its day end, the values held in YTDStartDate and YTDEndDate.
                    case AbDashboardKeyFigures.sales_ftd:
                        #region // ...
                        ret.Caption = "Sales FTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        // Example: a 1,000 cash sale and a 150 return bill dated today give 850;
                        // the same documents dated yesterday fall outside the range and contribute
                        // nothing.
                        oQuery = new Query(
                            " select " +
                            "  Sum(Case when vtype in (" + sales_vtypes_idlist + ") then " +
                            "         (Case when taxable_total <> 0 then taxable_total else bill_amount end) " +
                            "      else " +
                            "        -(Case when taxable_total <> 0 then taxable_total else bill_amount end) end) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_all_vtypes + ") " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= '" + YTDStartDate + "' and bill.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and ifnull(bill.document_status,0) not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select " +
                            "  Sum(iif(vtype in (" + sales_vtypes_idlist + "), iif(taxable_total <> 0, taxable_total, bill_amount), " +
                            "        -iif(taxable_total <> 0, taxable_total, bill_amount) )) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_all_vtypes + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= #" + YTDStartDate + "# and bill.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and val(bill.document_status & '') not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ");
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Net purchases over the filter's YTD range. Bills, cash purchases, invoices
                    // and credit notes add, the two purchase return kinds subtract, and cancelled
                    // documents are ignored.
                    case AbDashboardKeyFigures.purchase_ytd:
                        #region // ...
                        ret.Caption = "Purchase YTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        // Example: a purchase bill with bill_amount 2,000 and taxable_total 1,800,
                        // plus a 300 purchase return in range, yield 1,800 - 300 = 1,500, because
                        // taxable_total wins whenever it is non-zero.
                        oQuery = new Query(
                            " select " +
                            "  Sum(Case when vtype in (" + purchase_vtypes_idlist + ") then " +
                            "         (Case when taxable_total <> 0 then taxable_total else bill_amount end) " +
                            "      else " +
                            "        -(Case when taxable_total <> 0 then taxable_total else bill_amount end) end) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + purchase_vtypes + ") " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= " + GetDate(filter.YTDStartDate) + " and bill.vdate <= " + GetDate(filter.YTDEndDate) + " " + branch + " " +
                            " and ifnull(bill.document_status,0) not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select " +
                            "  Sum(iif(vtype in (" + purchase_vtypes_idlist + "), iif(taxable_total <> 0, taxable_total, bill_amount), " +
                            "        -iif(taxable_total <> 0, taxable_total, bill_amount))) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + purchase_vtypes + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= " + GetDate(filter.YTDStartDate) + " and bill.vdate <= " + GetDate(filter.YTDEndDate) + " " + branch + " " +
                            " and val(bill.document_status & '') not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") "
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Net purchases from the first of the month to the end of today.
                    case AbDashboardKeyFigures.purchase_mtd:
                        #region // ...
                        ret.Caption = "Purchase MTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        // Example: purchase invoices of 4,000 and 1,000 and a 500 purchase return
                        // dated this month, none cancelled, yield 4,500.
                        oQuery = new Query(
                            " select " +
                            "  Sum(Case when vtype in (" + purchase_vtypes_idlist + ") then " +
                            "         (Case when taxable_total <> 0 then taxable_total else bill_amount end) " +
                            "      else " +
                            "        -(Case when taxable_total <> 0 then taxable_total else bill_amount end) end) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + purchase_vtypes + ") " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= '" + MTDStartDate + "' and bill.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and ifnull(bill.document_status,0) not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select " +
                            "  Sum(iif(vtype in (" + purchase_vtypes_idlist + "), iif(taxable_total <> 0, taxable_total, bill_amount), " +
                            "        -iif(taxable_total <> 0, taxable_total, bill_amount))) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + purchase_vtypes + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= #" + MTDStartDate + "# and bill.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and val(bill.document_status & '') not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") "
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Net purchases dated today, from day start to day end.
                    case AbDashboardKeyFigures.purchase_ftd:
                        #region // ...
                        ret.Caption = "Purchase FTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        oQuery = new Query(
                            " select " +
                            "  Sum(Case when vtype in (" + purchase_vtypes_idlist + ") then " +
                            "         (Case when taxable_total <> 0 then taxable_total else bill_amount end) " +
                            "      else " +
                            "        -(Case when taxable_total <> 0 then taxable_total else bill_amount end) end) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + purchase_vtypes + ") " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= '" + YTDStartDate + "' and bill.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and ifnull(bill.document_status,0) not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select " +
                            "  Sum(iif(vtype in (" + purchase_vtypes_idlist + "), iif(taxable_total <> 0, taxable_total, bill_amount), " +
                            "        -iif(taxable_total <> 0, taxable_total, bill_amount))) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + purchase_vtypes + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= #" + YTDStartDate + "# and bill.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and val(bill.document_status & '') not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") "
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Gross sales returns over the YTD range, taken from return bills only. Unlike
                    // the net sales sum there is no sign flip, so ordinary returns show as a
                    // positive amount, and cash returns are not included.
                    case AbDashboardKeyFigures.salesreturn_ytd:
                        #region // ...
                        ret.Caption = "SalesReturn YTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        // The amount rule is the same as in the sales sums (taxable_total when
                        // non-zero, else bill_amount), so this figure equals the part those sums
                        // subtract for return bills over the same range.
                        oQuery = new Query(
                            " select " +
                            " Sum(Case when taxable_total <> 0 then taxable_total else bill_amount end) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + AbMenuMaster.sales_return_bill.GetHashCode() + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= " + GetDate(filter.YTDStartDate) + " and bill.vdate <= " + GetDate(filter.YTDEndDate) + " " + branch + " " +
                            " and ifnull(bill.document_status,0) not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select Sum(iif(taxable_total <> 0, taxable_total, bill_amount)) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + AbMenuMaster.sales_return_bill.GetHashCode() + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= " + GetDate(filter.YTDStartDate) + " and bill.vdate <= " + GetDate(filter.YTDEndDate) + " " + branch + " " +
                            " and val(bill.document_status & '') not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") ");
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Return bills from the first of the month to the end of today.
                    case AbDashboardKeyFigures.salesreturn_mtd:
                        #region // ...
                        ret.Caption = "SalesReturn MTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        // Cancelled return bills are excluded, so a return voided after entry no
                        // longer adds to this figure.
                        oQuery = new Query(
                            " select Sum(Case when taxable_total <> 0 then taxable_total else bill_amount end) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + AbMenuMaster.sales_return_bill.GetHashCode() + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= '" + MTDStartDate + "' and bill.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and ifnull(bill.document_status,0) not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select Sum(iif(taxable_total <> 0, taxable_total, bill_amount)) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + AbMenuMaster.sales_return_bill.GetHashCode() + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= #" + MTDStartDate + "# and bill.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and val(bill.document_status & '') not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") ");
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Return bills dated today.
                    case AbDashboardKeyFigures.salesreturn_ftd:
                        #region // ...
                        ret.Caption = "SalesReturn FTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        // Example: two return bills today of 120 and 80 give 200; a cash return
                        // today is not counted because only the return bill type is listed.
                        oQuery = new Query(
                            " select Sum(Case when taxable_total <> 0 then taxable_total else bill_amount end) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + AbMenuMaster.sales_return_bill.GetHashCode() + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= '" + YTDStartDate + "' and bill.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and ifnull(bill.document_status,0) not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select Sum(iif(taxable_total <> 0, taxable_total, bill_amount)) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + AbMenuMaster.sales_return_bill.GetHashCode() + ") " +
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= #" + YTDStartDate + "# and bill.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and val(bill.document_status & '') not in(" + AbDocumentStatus.Cancelled.GetHashCode() + ") ");
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Total owed by debtor parties at the balance cutoff: approved entries dated
                    // up to FinPeriodEndDate on ledgers whose group nature is Debtors, netted per
                    // party.
                    case AbDashboardKeyFigures.receivables:
                        #region // ...
                        ret.Caption = "Receivables";
                        // The branch fragment names the same lowercase tm alias the FROM clause
                        // uses for the entry table.
                        branch += AddBranchCrit(SkipBranchIDs, "tm.branch_id");

                        // The inner query nets each party (debits add, credits subtract); the
                        // outer one keeps only non-negative results, so a party in credit does not
                        // reduce the total. Example: party A at +500 and party B at -200 give 500,
                        // not 300. Entries without a party are excluded before grouping.
                        oQuery = new Query(
                            " Select " +
                            " Sum(case when A.receivable_due >= 0 then A.receivable_due else 0 end) as value " +
                            " from ( " +
                            " Select " +
                            " tm.party_id, " +
                            " Sum(case when tm.debit_credit = 0 then tm.amount else -tm.amount end) as receivable_due" +
                            " from et_transaction_master tm " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = tm.gl_id" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where tm.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and tm.company_id = '" + apiData.company_id + "' " +
                            " and tm.party_id is not null" +
                            " and ifnull(tm.approval_status,0) = " + AbApprovalStatus.APPROVED.GetHashCode() + " and tm.vdate <= '" + FinPeriodEndDate + "' " + branch + " " + // Fin period end date
                            " and mst_ledger_group.nature_type in (" + AbLedgerNature.Debtors.GetHashCode() + ") " +
                            " group by tm.party_id " +
                            " ) as A ",
                            " Select " +
                            " Sum(iif(A.receivable_due >= 0, A.receivable_due, 0)) as [value] " +
                            " from ( " +
                            " Select " +
                            " tm.party_id, " +
                            " Sum(iif(tm.debit_credit = 0, tm.amount, -tm.amount)) as receivable_due" +
                            " from ((et_transaction_master tm " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = tm.gl_id)" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where tm.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and tm.company_id = '" + apiData.company_id + "' " +
                            " and tm.party_id is not null" +
                            " and val(tm.approval_status & '') = " + AbApprovalStatus.APPROVED.GetHashCode() + " and tm.vdate <= #" + FinPeriodEndDate + "# " + branch + " " +  // Fin period end date
                            " and mst_ledger_group.nature_type in (" + AbLedgerNature.Debtors.GetHashCode() + ") " +
                            " group by tm.party_id " +
                            " ) as A "
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Money received today from debtor parties: approved credit-side entries
                    // (debit_credit 1) on Debtors ledgers that carry a party.
                    case AbDashboardKeyFigures.coll_ftd:
                        #region // ...
                        ret.Caption = "Collection FTD";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");

                        // Journals, both sales return kinds, pur_expense_bill and return_note are
                        // excluded by vtype, so credits raised by those documents do not count as
                        // collections. The approval test here is a plain equality, so an entry
                        // whose status is null fails it in both variants.
                        oQuery = new Query(
                            " Select " +
                            " Sum(TM.amount) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.party_id is not null" +
                            " and TM.vdate >= '" + YTDStartDate + "' and TM.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and TM.debit_credit = 1" +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger_group.nature_type = " + AbLedgerNature.Debtors.GetHashCode() +
                            " and TM.vtype not in (" + AbMenuMaster.journal.GetHashCode() + ", " + AbMenuMaster.sales_return_bill.GetHashCode() + ", " +
                                                        AbMenuMaster.sales_return_cash.GetHashCode() + ", " + AbMenuMaster.pur_expense_bill.GetHashCode() + ", " + AbMenuMaster.return_note.GetHashCode() + ")",
                            " Select " +
                            " Sum(TM.amount) as [value] " +
                            " from ((et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.party_id is not null" +
                            " and TM.vdate >= #" + YTDStartDate + "# and TM.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and TM.debit_credit = 1" +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger_group.nature_type = " + AbLedgerNature.Debtors.GetHashCode() +
                            " and TM.vtype not in (" + AbMenuMaster.journal.GetHashCode() + ", " + AbMenuMaster.sales_return_bill.GetHashCode() + ", " +
                                                        AbMenuMaster.sales_return_cash.GetHashCode() + ", " + AbMenuMaster.pur_expense_bill.GetHashCode() + ", " + AbMenuMaster.return_note.GetHashCode() + ")"
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // The same collection sum, from the first of the month through the end of
                    // today.
                    case AbDashboardKeyFigures.coll_mtd:
                        #region // ...
                        ret.Caption = "Collection MTD";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");

                        // Example: receipts of 700 and 300 this month against customer ledgers
                        // give 1,000; a 200 sales return credit on the same ledger is excluded by
                        // its vtype.
                        oQuery = new Query(
                            " Select Sum(TM.amount) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.party_id is not null" +
                            " and TM.vdate >= '" + MTDStartDate + "' and TM.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and TM.debit_credit = 1" +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger_group.nature_type = " + AbLedgerNature.Debtors.GetHashCode() +
                            " and TM.vtype not in (" + AbMenuMaster.journal.GetHashCode() + ", " + AbMenuMaster.sales_return_bill.GetHashCode() + ", " +
                                                    AbMenuMaster.sales_return_cash.GetHashCode() + ", " + AbMenuMaster.pur_expense_bill.GetHashCode() + ", " + AbMenuMaster.return_note.GetHashCode() + ")",
                            " Select Sum(TM.amount) as [value] " +
                            " from ((et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.party_id is not null" +
                            " and TM.vdate >= #" + MTDStartDate + "# and TM.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and TM.debit_credit = 1" +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger_group.nature_type = " + AbLedgerNature.Debtors.GetHashCode() +
                            " and TM.vtype not in (" + AbMenuMaster.journal.GetHashCode() + ", " + AbMenuMaster.sales_return_bill.GetHashCode() + ", " +
                                                    AbMenuMaster.sales_return_cash.GetHashCode() + ", " + AbMenuMaster.pur_expense_bill.GetHashCode() + ", " + AbMenuMaster.return_note.GetHashCode() + ")"
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Mirror of receivables for Creditors ledgers: per party, credits add and
                    // debits subtract, and only parties with a non-negative result are summed.
                    case AbDashboardKeyFigures.payables:
                        #region // ...
                        ret.Caption = "Payables";
                        branch += AddBranchCrit(SkipBranchIDs, "tm.branch_id");

                        // Example: vendor X owed 900 and vendor Y overpaid by 100 give 900. The
                        // cutoff is the same FinPeriodEndDate as for receivables, so both balances
                        // are measured at the same moment.
                        oQuery = new Query(
                            " Select " +
                            " Sum(case when A.payable_due >= 0 then A.payable_due else 0 end) as value " +
                            " from ( " +
                            " Select " +
                            " tm.party_id, " +
                            " Sum(case when tm.debit_credit = 1 then tm.amount else -tm.amount end) as payable_due" +
                            " from et_transaction_master tm " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = tm.gl_id" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where tm.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and tm.company_id = '" + apiData.company_id + "' " +
                            " and tm.party_id is not null" +
                            " and ifnull(tm.approval_status,0) = " + AbApprovalStatus.APPROVED.GetHashCode() + " and tm.vdate <= '" + FinPeriodEndDate + "' " + branch + " " + // Fin period end date
                            " and mst_ledger_group.nature_type in (" + AbLedgerNature.Creditors.GetHashCode() + ") " +
                            " group by tm.party_id " +
                            " ) as A ",
                            " Select " +
                            " Sum(iif(A.payable_due >= 0, A.payable_due, 0)) as [value] " +
                            " from ( " +
                            " Select " +
                            " tm.party_id, " +
                            " Sum(iif(tm.debit_credit = 1, tm.amount, -tm.amount)) as payable_due" +
                            " from ((et_transaction_master tm " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = tm.gl_id)" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where tm.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and tm.company_id = '" + apiData.company_id + "' " +
                            " and tm.party_id is not null" +
                            " and val(tm.approval_status & '') = " + AbApprovalStatus.APPROVED.GetHashCode() + " and tm.vdate <= #" + FinPeriodEndDate + "# " + branch + " " + // Fin period end date
                            " and mst_ledger_group.nature_type in (" + AbLedgerNature.Creditors.GetHashCode() + ") " +
                            " group by tm.party_id " +
                            " ) as A "
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Payments made today to creditor parties: approved debit-side entries
                    // (debit_credit 0) on Creditors ledgers. Journals, both purchase return kinds,
                    // pur_expense_bill and return_note are excluded.
                    case AbDashboardKeyFigures.pay_ftd:
                        #region // ...
                        ret.Caption = "Payment FTD";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");

                        // Here the branch fragment follows the nature test instead of the date
                        // range; every condition is ANDed, so its position does not change which
                        // rows match.
                        oQuery = new Query(
                            " Select " +
                            " Sum(TM.amount) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.debit_credit = 0" +
                            " and TM.party_id is not null" +
                            " and TM.vdate >= '" + YTDStartDate + "' and TM.vdate <='" + YTDEndDate + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger_group.nature_type = " + AbLedgerNature.Creditors.GetHashCode() + " " + branch +
                            " and TM.vtype not in (" + AbMenuMaster.journal.GetHashCode() + ", " + AbMenuMaster.purchase_return_bill.GetHashCode() + ", " + AbMenuMaster.purchase_return_cash.GetHashCode() + ", " +
                                                AbMenuMaster.pur_expense_bill.GetHashCode() + ", " + AbMenuMaster.return_note.GetHashCode() + ")",
                            " Select " +
                            " Sum(TM.amount) as [value] " +
                            " from ((et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.debit_credit = 0" +
                            " and TM.party_id is not null" +
                            " and TM.vdate >= #" + YTDStartDate + "# and TM.vdate <= #" + YTDEndDate + "# " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger_group.nature_type = " + AbLedgerNature.Creditors.GetHashCode() + " " + branch +
                            " and TM.vtype not in (" + AbMenuMaster.journal.GetHashCode() + ", " + AbMenuMaster.purchase_return_bill.GetHashCode() + ", " + AbMenuMaster.purchase_return_cash.GetHashCode() + ", " +
                                                AbMenuMaster.pur_expense_bill.GetHashCode() + ", " + AbMenuMaster.return_note.GetHashCode() + ")"
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Payments from the first of the month through the end of today, with the same
                    // vtype exclusions.
                    case AbDashboardKeyFigures.pay_mtd:
                        #region // ...
                        ret.Caption = "Payment MTD";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");

                        // Example: two supplier payments of 1,200 and 800 this month give 2,000; a
                        // purchase return debit on a supplier ledger is filtered out by its vtype.
                        oQuery = new Query(
                            " Select Sum(TM.amount) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.party_id is not null" +
                            " and TM.vdate >= '" + MTDStartDate + "' and TM.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and TM.debit_credit = 0" +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger_group.nature_type = " + AbLedgerNature.Creditors.GetHashCode() +
                            " and TM.vtype not in (" + AbMenuMaster.journal.GetHashCode() + ", " + AbMenuMaster.purchase_return_bill.GetHashCode() + ", " + AbMenuMaster.purchase_return_cash.GetHashCode() + ", " +
                                                AbMenuMaster.pur_expense_bill.GetHashCode() + ", " + AbMenuMaster.return_note.GetHashCode() + ")",
                            " Select Sum(TM.amount) as [value] " +
                            " from ((et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIn mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.party_id is not null" +
                            " and TM.vdate >= #" + MTDStartDate + "# and TM.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and TM.debit_credit = 0" +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger_group.nature_type = " + AbLedgerNature.Creditors.GetHashCode() +
                            " and TM.vtype not in (" + AbMenuMaster.journal.GetHashCode() + ", " + AbMenuMaster.purchase_return_bill.GetHashCode() + ", " + AbMenuMaster.purchase_return_cash.GetHashCode() + ", " +
                                                AbMenuMaster.pur_expense_bill.GetHashCode() + ", " + AbMenuMaster.return_note.GetHashCode() + ")"
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Counts documents, not amounts. Only the four types in sales_vtypes are
                    // counted, so sales invoices and returns are left out, and cancelled documents
                    // are skipped.
                    case AbDashboardKeyFigures.sales_cnt_ytd:
                        #region // ...
                        ret.Caption = "Sales Count YTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        // Example: three cash sales and one debit note in the YTD range, plus a
                        // return bill, count as 4.
                        oQuery = new Query(
                            " select count(*) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_vtypes + ") " + // SALES BILL, SALES CASH, DEBIT NOTE, POS
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= " + GetDate(filter.YTDStartDate) + " and bill.vdate <= " + GetDate(filter.YTDEndDate) + " " + branch + " " +
                            " and ifnull(bill.document_status,0) not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select count(*) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_vtypes + ") " + // SALES BILL, SALES CASH, DEBIT NOTE, POS
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= " + GetDate(filter.YTDStartDate) + " and bill.vdate <= " + GetDate(filter.YTDEndDate) + " "  + branch + " " +
                            " and val(bill.document_status & '') not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ");
                        // Numeric leaves the count as plain text, with no thousand formatting.
                        figuretype = FigureType.Numeric;
                        #endregion
                        break;

                    // The same document count from the first of the month to the end of today.
                    case AbDashboardKeyFigures.sales_cnt_mtd:
                        #region // ...
                        ret.Caption = "Sales Count MTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        // Example: two POS sales this month and one last month count as 2, because
                        // the lower bound is the first of the current month.
                        oQuery = new Query(
                            " select count(*) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_vtypes + ") " + // SALES BILL, SALES CASH, DEBIT NOTE, POS
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= '" + MTDStartDate + "' and bill.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and ifnull(bill.document_status,0) not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select count(*) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_vtypes + ") " + // SALES BILL, SALES CASH, DEBIT NOTE, POS
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= #" + MTDStartDate + "# and bill.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and val(bill.document_status & '') not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ");
                        figuretype = FigureType.Numeric;
                        #endregion
                        break;

                    // The same document count for today only.
                    case AbDashboardKeyFigures.sales_cnt_ftd:
                        #region // ...
                        ret.Caption = "Sales Count FTD";
                        branch += AddBranchCrit(SkipBranchIDs, "bill.branch_id");

                        oQuery = new Query(
                            " select count(*) as value " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_vtypes + ") " + // SALES BILL, SALES CASH, DEBIT NOTE, POS
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= '" + YTDStartDate + "' and bill.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and ifnull(bill.document_status,0) not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ",
                            " select count(*) as [value] " +
                            " from tr_invoice bill " +
                            " where bill.vtype in (" + sales_vtypes + ") " + // SALES BILL, SALES CASH, DEBIT NOTE, POS
                            " and bill.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and bill.company_id = '" + apiData.company_id + "' " +
                            " and bill.vdate >= #" + YTDStartDate + "# and bill.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and val(bill.document_status & '') not in (" + AbDocumentStatus.Cancelled.GetHashCode() + ") ");
                        figuretype = FigureType.Numeric;
                        #endregion
                        break;

                    // Active customers: party master rows of customer type whose inactive flag is
                    // null or 0. No date or branch filter applies, so branch is never extended
                    // here.
                    case AbDashboardKeyFigures.customer_cnt:
                        #region // ...
                        ret.Caption = "Customer Count";

                        // In the Access-style variant, val(inactive & '') turns a null flag into
                        // 0, matching what ifnull does in the first variant.
                        oQuery = new Query(
                            "select count(*) as value " +
                            " from mst_party " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and company_id = '" + apiData.company_id + "' " +
                            " and master_type = " + AbMenuMaster.customer.GetHashCode() + " and ifnull(inactive, 0) = 0 ",
                            " select count(*) as [value] " +
                            " from mst_party " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and company_id = '" + apiData.company_id + "' " +
                            " and master_type = " + AbMenuMaster.customer.GetHashCode() + " and val(inactive & '') = 0 ");
                        figuretype = FigureType.Numeric;
                        #endregion
                        break;

                    // The same active-row count as for customers, but for vendor-type party rows.
                    case AbDashboardKeyFigures.vendor_cnt:
                        #region // ...
                        ret.Caption = "Vendor Count";

                        oQuery = new Query(
                            "select count(*) as value " +
                            " from mst_party " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and company_id = '" + apiData.company_id + "' " +
                            " and master_type = " + AbMenuMaster.vendor.GetHashCode() + " and ifnull(inactive, 0) = 0 ",
                            " select count(*) as [value] " +
                            " from mst_party " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and company_id = '" + apiData.company_id + "' " +
                            " and master_type = " + AbMenuMaster.vendor.GetHashCode() + " and val(inactive & '') = 0 ");
                        figuretype = FigureType.Numeric;
                        #endregion
                        break;

                    // Active rows of item type in the item master; like the party counts, it
                    // ignores branches and dates.
                    case AbDashboardKeyFigures.item_cnt:
                        #region // ...
                        ret.Caption = "Item Count";

                        oQuery = new Query(
                            "select count(*) as value " +
                            " from mst_item " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and company_id = '" + apiData.company_id + "' " +
                            " and master_type = " + AbMenuMaster.item.GetHashCode() + " and ifnull(inactive, 0) = 0 ",
                            " select count(*) as [value] " +
                            " from mst_item " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and company_id = '" + apiData.company_id + "' " +
                            " and master_type = " + AbMenuMaster.item.GetHashCode() + " and val(inactive & '') = 0 ");
                        figuretype = FigureType.Numeric;
                        #endregion
                        break;

                    // Expenses over the filter's YTD range on ledger groups of the three expense
                    // natures, computed as debits minus credits.
                    case AbDashboardKeyFigures.expense_ytd:
                        #region // ...
                        ret.Caption = "Expense YTD";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        // The nature condition rides on branch, so it lands after the approval
                        // test together with the branch condition. That is why both ledger joins
                        // are needed by this statement.
                        branch += " and mst_ledger_group.nature_type in (" +
                                                                        AbLedgerNature.DirectExpenses.GetHashCode() + ", " +
                                                                        AbLedgerNature.Expense.GetHashCode() + ", " +
                                                                        AbLedgerNature.IndirectExpenses.GetHashCode() + ") ";

                        // Example: 5,000 of expense debits and a 400 credit reversal in range give
                        // 4,600. With LEFT joins, an entry whose ledger or group is missing has a
                        // null nature and fails the IN test, so it drops out.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= " + GetDate(filter.YTDStartDate) + " and TM.vdate <= " + GetDate(filter.YTDEndDate) + " " + // YTD START, YTD END
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= " + GetDate(filter.YTDStartDate) + " and TM.vdate <= " + GetDate(filter.YTDEndDate) + " " + // YTD START, YTD END
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Direct expense uses only the DirectExpenses and Expense natures; together
                    // with the indirect figure it covers the same natures as expense_ytd.
                    case AbDashboardKeyFigures.expense_direct_ytd:
                        #region // ...
                        ret.Caption = "Direct Expense YTD";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        // Nature list for this figure; the branch condition from AddBranchCrit
                        // stays in front of it in the same fragment.
                        branch += " and mst_ledger_group.nature_type in (" +
                                                                        AbLedgerNature.DirectExpenses.GetHashCode() + ", " +
                                                                        AbLedgerNature.Expense.GetHashCode() + ") ";

                        // Example: 3,000 debited to direct-expense ledgers and 1,000 to indirect
                        // ones give 3,000 here and 1,000 in the indirect figure, which add up to
                        // the 4,000 of expense_ytd.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= " + GetDate(filter.YTDStartDate) + " and TM.vdate <= " + GetDate(filter.YTDEndDate) + " " + // YTD START, YTD END
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= " + GetDate(filter.YTDStartDate) + " and TM.vdate <= " + GetDate(filter.YTDEndDate) + " " + // YTD START, YTD END
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Indirect expense over the YTD range, limited to the IndirectExpenses nature.
                    case AbDashboardKeyFigures.expense_indirect_ytd:
                        #region // ...
                        ret.Caption = "Indirect Expense YTD";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        // A single-nature list keeps the same IN form as the other expense cases,
                        // so the statement text stays identical apart from this fragment.
                        branch += " and mst_ledger_group.nature_type in (" +
                                                                        AbLedgerNature.IndirectExpenses.GetHashCode() + ") ";

                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= " + GetDate(filter.YTDStartDate) + " and TM.vdate <= " + GetDate(filter.YTDEndDate) + " " + // YTD START, YTD END
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= " + GetDate(filter.YTDStartDate) + " and TM.vdate <= " + GetDate(filter.YTDEndDate) + " " + // YTD START, YTD END
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Month-to-date expense with the same three natures as expense_ytd, from the
                    // first of the month to the end of today.
                    case AbDashboardKeyFigures.expense_mtd:
                        #region // ...
                        ret.Caption = "Expense MTD";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        branch += " and mst_ledger_group.nature_type in (" +
                                                                        AbLedgerNature.DirectExpenses.GetHashCode() + ", " +
                                                                        AbLedgerNature.Expense.GetHashCode() + ", " +
                                                                        AbLedgerNature.IndirectExpenses.GetHashCode() + ") ";

                        // The branch string here carries both the branch and the nature condition,
                        // and the month bounds are inserted as pre-formatted text instead of going
                        // through GetDate.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= '" + MTDStartDate + "' and TM.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= #" + MTDStartDate + "# and TM.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Month-to-date direct expense: the DirectExpenses and Expense natures only.
                    case AbDashboardKeyFigures.expense_direct_mtd:
                        #region // ...
                        ret.Caption = "Direct Expense MTD";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        branch += " and mst_ledger_group.nature_type in (" +
                                                                        AbLedgerNature.DirectExpenses.GetHashCode() + ", " +
                                                                        AbLedgerNature.Expense.GetHashCode() + ") ";

                        // Example: this month's direct-expense debits of 2,500 and a 500 credit
                        // give 2,000.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= '" + MTDStartDate + "' and TM.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= #" + MTDStartDate + "# and TM.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Month-to-date indirect expense: the IndirectExpenses nature only.
                    case AbDashboardKeyFigures.expense_indirect_mtd:
                        #region // ...
                        ret.Caption = "Indirect Expense MTD";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        branch += " and mst_ledger_group.nature_type in (" +
                                                                        AbLedgerNature.IndirectExpenses.GetHashCode() + ") ";

                        // The statement text is the same as for the other MTD expense figures;
                        // only the nature list carried in branch differs.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= '" + MTDStartDate + "' and TM.vdate <='" + YTDEndDate + "' " + branch + " " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= #" + MTDStartDate + "# and TM.vdate <= #" + YTDEndDate + "# " + branch + " " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Net debits over the YTD range on ledgers whose group id appears in the list
                    // GetRecursiveLedgerGroupIDs returns. Only mst_ledger is joined, because the
                    // test is on the ledger's group id rather than on a nature.
                    case AbDashboardKeyFigures.capital_investment:
                        #region // ...
                        ret.Caption = "Capital Investment";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");

                        // GetRecursiveLedgerGroupIDs is called once per variant, so building this
                        // query costs two lookups; the returned text is inserted verbatim as the
                        // IN list.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= " + GetDate(filter.YTDStartDate) + " and TM.vdate <= " + GetDate(filter.YTDEndDate) + " " + // YTD START, YTD END
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger.under_ledger_group_id in (" + GetRecursiveLedgerGroupIDs(apiData, "11000000") + ") " + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.vdate >= " + GetDate(filter.YTDStartDate) + " and TM.vdate <= " + GetDate(filter.YTDEndDate) + " " + // YTD START, YTD END
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger.under_ledger_group_id in (" + GetRecursiveLedgerGroupIDs(apiData, "11000000") + ") " + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;
                    
                    // Current assets as debits minus credits over every approved entry on
                    // CurrentAsset ledger groups, with no date bound.
                    case AbDashboardKeyFigures.curr_asset:
                        #region // ...
                        ret.Caption = "Current Asset";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        branch += " and mst_ledger_group.nature_type in (" + AbLedgerNature.CurrentAsset.GetHashCode() + ") ";

                        // Example: 50,000 debited and 20,000 credited across current asset ledgers
                        // give 30,000. The figure ignores FinPeriodEndDate, so entries dated after
                        // today are included.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM" +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Current liabilities on CurrentLiability groups, over all approved entries
                    // with no date bound.
                    case AbDashboardKeyFigures.curr_liability:
                        #region // ...
                        ret.Caption = "Current Liability";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        branch += " and mst_ledger_group.nature_type in (" + AbLedgerNature.CurrentLiability.GetHashCode() + ") ";

                        // The sign is reversed, credits minus debits, so a normal credit balance
                        // shows as a positive amount. Example: 3,000 credited and 1,000 paid off
                        // gives 2,000.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 1 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch,
                            " Select " +
                            " sum(iif(debit_credit = 1, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM" +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Cash in hand: CashOrBank groups narrowed by the ledger's cash_bank_type to
                    // the Cash kind, computed as debits minus credits with no date bound.
                    case AbDashboardKeyFigures.curr_cash:
                        #region // ...
                        ret.Caption = "Cash Balance";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        branch += " and mst_ledger_group.nature_type in (" + AbLedgerNature.CashOrBank.GetHashCode() + ") ";

                        // A row must meet both tests, the CashOrBank nature carried in branch and
                        // the Cash kind here, to count.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger.cash_bank_type = " + AbCashBankType.Cash.GetHashCode() + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM" +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger.cash_bank_type = " + AbCashBankType.Cash.GetHashCode() + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;
                    
                    // All CashOrBank ledgers, cash and bank together, up to FinPeriodEndDate, the
                    // same cutoff used for receivables and payables.
                    case AbDashboardKeyFigures.curr_cashorbank:
                        #region // ...
                        ret.Caption = "Cash/Bank Balance";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        branch += " and mst_ledger_group.nature_type in (" + AbLedgerNature.CashOrBank.GetHashCode() + ") ";

                        // Example: 10,000 deposited and 2,500 withdrawn before the cutoff give
                        // 7,500; entries dated after the cutoff are ignored.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where 1=1 " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and TM.vdate <= '" + FinPeriodEndDate + "' " + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM" +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and TM.vdate <= #" + FinPeriodEndDate + "# " + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Bank balance keeps CashOrBank ledgers whose cash_bank_type is anything but
                    // Cash. A null cash_bank_type fails the <> test, so such a ledger is left out.
                    case AbDashboardKeyFigures.bank_balance:
                        #region // ...
                        ret.Caption = "Bank Balance";
                        branch += AddBranchCrit(SkipBranchIDs, "TM.branch_id");
                        branch += " and mst_ledger_group.nature_type in (" + AbLedgerNature.CashOrBank.GetHashCode() + ") ";

                        // Example: bank ledgers holding 40,000 and 15,000 give 55,000, while the
                        // cash ledger's balance is excluded. No date bound applies.
                        oQuery = new Query(
                            " Select " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as value " +
                            " from et_transaction_master TM " +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id" +
                            " where 1=1 " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger.cash_bank_type <> " + AbCashBankType.Cash.GetHashCode() + branch,
                            " Select " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as [value] " +
                            " from ((et_transaction_master TM" +
                            " LEFT OUTER JOIN mst_ledger ON mst_ledger.id = TM.gl_id)" +
                            " LEFT OUTER JOIN mst_ledger_group ON mst_ledger_group.id = mst_ledger.under_ledger_group_id)" +
                            " where TM.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and TM.company_id = '" + apiData.company_id + "' " +
                            " and TM.approval_status = " + AbApprovalStatus.APPROVED.GetHashCode() +
                            " and mst_ledger.cash_bank_type <> " + AbCashBankType.Cash.GetHashCode() + branch
                            );
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Stock value at the filter's YTD end date, or a constant 0 when the company
                    // has more than 6000 items.
                    case AbDashboardKeyFigures.inventory_value:
                        #region // ...
                        ret.Caption = "Stock Valuation";
                        // The item count is read first through GetMisc. This call can set error,
                        // and a non-empty error later stops the main query from running.
                        ds = GetMisc(apiData, "select count(*) as cnt " +
                                                " from mst_item " +
                                                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'", DatabaseType.Online, out error, true);
                        // Example: 6000 items still get a full valuation, 6001 get the constant 0.
                        // An unreadable count dataset fails the first test and so also leads to
                        // the full valuation.
                        if (AbValidateData.IsNotValidDataSet(ds) == false && ABConvert.ToInt32(ds.Tables[0].Rows[0]["cnt"]) > 6000)
                        {
                            // A fixed select returning 0 keeps the shared tail unchanged: it still
                            // runs a query and formats a value column.
                            oQuery = new Query("select 0 as value");
                        }
                        else
                        {
                            // The stock table is aliased ST, so the branch fragment is built for
                            // ST.branch_id.
                            branch += AddBranchCrit(SkipBranchIDs, "ST.branch_id");
                            // The innermost query groups by item, branch and warehouse; inward
                            // rows (ri_tag 0) add and other rows subtract to give the closing
                            // quantity. The middle query rates each group with
                            // GetStockValuationFinal, using the company's valuation method and the
                            // YTD end date, with null mapped to 0. The outer query sums quantity
                            // times rate. Example: 10 units at 25 plus 4 units at 50 give 450.
                            oQuery = new Query(
                                " Select " +
                                " Sum(closing_stk_qty * rate_valuation) as value " +
                                " From (  Select  A.closing_stk_qty, ifnull(GetStockValuationFinal('" + apiData.enterprise_id + "', '" + apiData.company_id + "', A.id, '', A.branch_id, A.warehouse_id, '', 0, '" + Guid.Empty + "', " + GetDate(filter.YTDEndDate) + ", " + ServerStatic.GetCompanyInventorySetup(apiData).stock_valuation_method.GetHashCode() + ", 0, A.closing_stk_qty),0) as rate_valuation  " +
                                " from ( " +
                                    " Select mst_item.id, ST.branch_id, ST.warehouse_id, " +
                                    " sum(case when ST.ri_tag = 0  then ST.qty else -ST.qty end) as closing_stk_qty  " +
                                    " from et_stock ST " +
                                    " LEFT OUTER JOIN mst_item ON mst_item.id = ST.item_id " +
                                    " Where ST.enterprise_id = '" + apiData.enterprise_id + "' and ST.company_id = '" + apiData.company_id + "' " + branch +
                                    " Group by mst_item.id, ST.branch_id, ST.warehouse_id  " +
                                " ) as A  " +
                                " ) as B "
                                );
                        }
                        // Clears the item-count dataset so the shared tail runs oQuery; if it
                        // stayed set, the tail would read the count row instead of the valuation.
                        ds = null;
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Employees without a left date. figuretype is not set, so the count keeps the
                    // Numeric default.
                    case AbDashboardKeyFigures.emp_active:
                        #region // ...
                        ret.Caption = "Active Employee";

                        // Neither variant filters by branch or date. The only test is a null
                        // left_date, so an employee with any left date, even a future one, is not
                        // counted as active.
                        oQuery = new Query(
                            "select count(*) as value " +
                            " from mst_employee " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                            " and left_date is null ",
                            " select count(*) as [value] " +
                            " from mst_employee " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                            " and left_date is null ");
                        #endregion
                        break;

                    // Employees whose left date falls between the first of the month and the end
                    // of today.
                    case AbDashboardKeyFigures.emp_left_thismonth:
                        #region // ...
                        ret.Caption = "Employee Left In Month";

                        // A left date later than today's end is not counted, even if it falls
                        // within the current month.
                        oQuery = new Query(
                            "select count(*) as value " +
                            " from mst_employee " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                            " and left_date is not null and left_date >= '" + MTDStartDate + "' and left_date <= '" + YTDEndDate + "'",
                            " select count(*) as [value] " +
                            " from mst_employee " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                            " and left_date is not null and left_date >= #" + MTDStartDate + "# and left_date <= #" + YTDEndDate + "#");
                        #endregion
                        break;

                    // The same range test applied to joining_date: employees who joined since the
                    // first of the month.
                    case AbDashboardKeyFigures.emp_join_thismonth:
                        #region // ...
                        ret.Caption = "Employee Joined In Month";

                        // Example: joins on the 2nd and on today's date both count; a join entered
                        // for later this month does not, because the upper bound is the end of
                        // today.
                        oQuery = new Query(
                            "select count(*) as value " +
                            " from mst_employee " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                            " and joining_date is not null and joining_date >= '" + MTDStartDate + "' and joining_date <= '" + YTDEndDate + "'",
                            " select count(*) as [value] " +
                            " from mst_employee " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                            " and joining_date is not null and joining_date >= #" + MTDStartDate + "# and joining_date <= #" + YTDEndDate + "#");
                        #endregion
                        break;

                    // The three manpower figures share one branch. The caption is chosen from the
                    // enum value, and the data comes from GetManPowerCost as a finished dataset,
                    // so oQuery stays null.
                    case AbDashboardKeyFigures.CurrentManPowerCost:
                    case AbDashboardKeyFigures.CurrentManPowerSalary:
                    case AbDashboardKeyFigures.CurrentManPowerWages:
                        ret.Caption = keyfigure_type == AbDashboardKeyFigures.CurrentManPowerCost ? "Current Manpower CTC" : (keyfigure_type == AbDashboardKeyFigures.CurrentManPowerSalary ? "Current Manpower CTC Salary" : "Current Manpower CTC Wages");
                        // When this returns a dataset or reports an error, the shared query call
                        // below is skipped, and the tail reads the value column from this dataset.
                        ds = GetManPowerCost(apiData, keyfigure_type, out error);
                        figuretype = FigureType.BaseCurrency;
                        break;

                    // Balance of the selected parties over all approved entries, with no date
                    // bound.
                    case AbDashboardKeyFigures.party_balance:
                        #region // ...
                        ret.Caption = "Party Balance";
                        branch += AddBranchCrit(SkipBranchIDs, "tm.branch_id");
                        // filter.GetCrit adds the party restriction built from party_ids. Because
                        // party_ids is also part of the cache key, each party selection is cached
                        // separately.
                        branch += filter.GetCrit(filter.party_ids, "tm.party_id");

                        // The sign depends on the party type. For customers, or entries whose
                        // party has no master row, debits add and credits subtract; for any other
                        // type, credits add. Example: a customer debited 1,000 and credited 300
                        // contributes 700, and a vendor credited 800 and debited 100 also
                        // contributes 700, so a mixed selection adds both.
                        oQuery = new Query(
                            " select " +
                            " sum(case when tm.debit_credit = (" +
                            "   case when mst_party.master_type is null or mst_party.master_type = " + AbMenuMaster.customer.GetHashCode() + " " +
                            "   then 0 else 1 end) " +
                            "   then tm.amount else -tm.amount end) as value " +
                            " from et_transaction_master tm " +
                            " left outer join mst_party on mst_party.id = tm.party_id" +
                            " where tm.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and tm.company_id = '" + apiData.company_id + "' " +
                            " and tm.party_id is not null " +
                            " and ifnull(tm.approval_status,0) = " + AbApprovalStatus.APPROVED.GetHashCode() + branch,
                            " select " +
                            " sum(iif(tm.debit_credit = " +
                            "   iif(mst_party.master_type is null or mst_party.master_type = " + AbMenuMaster.customer.GetHashCode() + ", 0, 1), " +
                            "   tm.amount, -tm.amount)) as [value] " +
                            " from et_transaction_master tm " +
                            " left join mst_party on mst_party.id = tm.party_id" +
                            " where tm.enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and tm.company_id = '" + apiData.company_id + "' " +
                            " and tm.party_id is not null " +
                            " and val(tm.approval_status & '') = " + AbApprovalStatus.APPROVED.GetHashCode() + branch);
                        figuretype = FigureType.BaseCurrency;
                        #endregion
                        break;

                    // Counts item-type rows that have a positive minimum_level and a current
                    // balance below it. There is no branch filter, and each item's balance comes
                    // from GetItemBalance at now().
                    case AbDashboardKeyFigures.items_below_min_level:
                        #region // ...
                        ret.Caption = "Items Below Minimum Level";

                        // Example: minimum 10 and balance 4 leaves 6 > 0, so the item is counted;
                        // a balance of 10 or more gives 0 or less and is not. A null balance
                        // becomes 0, so any item with a minimum and no balance is counted.
                        oQuery = new Query(
                            " select Count(*) as value " +
                            " from mst_item " +
                            " where enterprise_id = '" + apiData.enterprise_id + "' " +
                            " and company_id = '" + apiData.company_id + "' " +
                            " and ifnull(minimum_level, 0) > 0 " +
                            " 	and minimum_level - ifnull(GetItemBalance('" + apiData.enterprise_id + "', '" + apiData.company_id + "', mst_item.id, '', '', '" + Guid.Empty.ToString() + "', now()), 0) > 0 " +
                            " and master_type = " + AbMenuMaster.item.GetHashCode() + ""
                            );
                        figuretype = FigureType.Numeric;
                        #endregion
                        break;
                }

                // The shared query runs only when no case supplied a dataset and no earlier step
                // reported an error; GetMisc's own failures come back through error too.
                if (ds == null && string.IsNullOrEmpty(error)) ds = GetMisc(apiData, oQuery, DatabaseType.Online, out error, true);
                // An invalid dataset leaves ret.Value unset, but the item is still saved and
                // returned below, with any message left in error.
                if (AbValidateData.IsNotValidDataSet(ds) == false)
                {
                    // Each statement yields a single row with a column named value (bracketed in
                    // the Access-style variant), so only the first row is read.
                    DataRow dr = ds.Tables[0].Rows[0];

                    switch (figuretype)
                    {
                        case FigureType.BaseCurrency:
                            ret.Value = GetThousandFormat(apiData, ABConvert.ToDouble(dr["value"]));
                            break;

                        default:
                            // Counts and other Numeric figures are converted to text as they are;
                            // a count of 42 becomes "42".
                            ret.Value = ABConvert.ToString(dr["value"]);
                            break;
                    }
                }

                // The item is saved as JSON under the same area, figure id and cache key read at
                // the top, so the next call with Refresh false and the same filter returns it
                // unchanged.
                SaveDashboardStaticData(apiData, AbDashboardWidgetArea.keyfigures, keyfigure_type.GetHashCode(), cache_key, ABConvert.ClassToJson(ret));
                return ret;
            }
            catch (Exception ex)
            {
                // The log entry carries the figure type, so a failure can be traced to one case of
                // the switch.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, "keyfigure_type: " + keyfigure_type.ToString() + ex.Message, "");
                // Callers receive null plus this text. Unlike the non-exception path, nothing is
                // saved to the cache here.
                error = "API: GetDashboardKeyFiguresData keyfigure_type " + keyfigure_type.ToString() + Environment.NewLine + ex.Message.ToString();
                return null;
            }
        }

    }
}
