/*
 * Reshapes report DataSets for financial statements in place, working on ds.Tables[0] and usually
 * copying the table, clearing its rows and re-adding them in a new order. Rows are picked out by
 * fixed account code strings such as 10000000, 20000000 and 50000000 in the Code or
 * main_parent_code columns. UpdateLedgerGroupBalance fills group totals by starting GetChildTotal
 * at each root group. Other methods add or relabel rows: a two-sided layout, Total and difference
 * rows, sub-ledger and party detail, running balances, ageing buckets, HTML descriptions and
 * converted date columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using ABGeneral;


namespace ABServer
{
    internal static partial class FABReportModifyDataset
    {
        /// <summary>
        /// Splits one list of rows into a two-column layout. Every original column gets a twin
        /// named with "_Right". Rows that match the rules below fill the right-hand columns and all
        /// others fill the left. Both sides are packed upward side by side, so row n holds the nth
        /// entry of each side.
        /// </summary>
        private static void ModifyDataset_Horizontal(AbMenuMaster ReportType, DataSet ds)
        {
            // The columns are copied into an array first so that the loop below sees only the
            // original columns while it adds the _Right twins to the same collection.
            DataColumn[] columnCollection = new DataColumn[ds.Tables[0].Columns.Count];
            ds.Tables[0].Columns.CopyTo(columnCollection, 0);
            if (columnCollection == null)
                return;
            // columnList keeps only the original names; each _Right twin is reached by appending
            // the suffix to one of them.
            List<string> columnList = new List<string>();
            foreach (DataColumn dc in columnCollection)
            {
                DataColumn c = new DataColumn();
                c.ColumnName = dc.ColumnName + "_Right";
                c.DataType = dc.DataType;
                ds.Tables[0].Columns.Add(c);
                columnList.Add(dc.ColumnName);
            }

            // A ZoomType column marks a ledger-group report. Its drill-down types are switched to
            // the group and with-child variants on the copied source row, before that row is
            // written to either side.
            bool ledger_group_report = columnList.Contains("ZoomType");
            // The copy, which already carries the empty _Right columns, becomes the source, and
            // the original table is cleared to be refilled in paired order.
            DataTable dt = ds.Tables[0].Copy();

            ds.Tables[0].Rows.Clear();
            // left_index and right_index count how many rows each side has filled. Example: the
            // sides L, L, R create row 0 and row 1 for the two left entries. R then finds
            // right_index 0 below left_index 2 and fills the right half of row 0.
            int left_index = 0;
            int right_index = 0;
            foreach (DataRow dr_source in dt.Rows)
            {
                DataRow dr = null;
                if (ledger_group_report)
                {
                    if (ABConvert.ToInt32(dr_source["ZoomType"]) == AbMenuMaster.PROFIT_LOSS.GetHashCode()) { dr_source["ZoomType"] = AbMenuMaster.PROFIT_LOSS_GROUP.GetHashCode(); }
                    if (ABConvert.ToInt32(dr_source["ZoomType"]) == AbMenuMaster.BANK_BOOK.GetHashCode()) { dr_source["ZoomType"] = AbMenuMaster.BANK_BOOK_WITH_CHILD.GetHashCode(); }
                }

                // Right-hand rows: balance-sheet forms take main_parent_code 20000000. Two-sided
                // profit and loss and INCOME_EXPENS take 30000000, plus 50000000 only when its
                // Closing is negative. The complete lists go by debit_credit: 1 for
                // LEDGER_COMPLETE_LIST and 0 for GROUP_COMPLETE_LIST. Everything else goes left,
                // including a 50000000 row whose Closing is zero or more.
                if (ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.BALANCE_SHEET_GROUP) && ABConvert.ToString(dr_source["main_parent_code"]) == "20000000"
                    || (ReportType == AbMenuMaster.BALANCE_SHEET_HORIZONTAL || ReportType == AbMenuMaster.Rpt_OpeningBalanceSheet_VerticalHorizontal) && ABConvert.ToString(dr_source["main_parent_code"]) == "20000000"
                    || IsProfitLossHorizontal(ReportType) && ABConvert.ToString(dr_source["main_parent_code"]) == "30000000"
                    || IsProfitLossHorizontal(ReportType) && ABConvert.ToString(dr_source["main_parent_code"]) == "50000000" && ABConvert.ToDouble(dr_source["Closing"]) < 0
                    || ReportType == AbMenuMaster.INCOME_EXPENS && ABConvert.ToString(dr_source["main_parent_code"]) == "30000000"
                    || ReportType == AbMenuMaster.INCOME_EXPENS && ABConvert.ToString(dr_source["main_parent_code"]) == "50000000" && ABConvert.ToDouble(dr_source["Closing"]) < 0
                    || ReportType == AbMenuMaster.LEDGER_COMPLETE_LIST && ABConvert.ToInt32(dr_source["debit_credit"]) == 1
                    || ReportType == AbMenuMaster.GROUP_COMPLETE_LIST && ABConvert.ToInt32(dr_source["debit_credit"]) == 0)
                {
                    // A new row is needed only when the right side has caught up with the left.
                    // Its left-hand string columns are set to empty, so those text cells are blank
                    // rather than null.
                    if (right_index >= left_index)
                    {
                        dr = ds.Tables[0].NewRow();
                        foreach (string c in columnList)
                        {
                            if (ds.Tables[0].Columns[c].DataType == typeof(string))
                                dr[c] = string.Empty;
                        }
                        ds.Tables[0].Rows.Add(dr);
                    }
                    else
                        dr = ds.Tables[0].Rows[right_index];
                    right_index++;
                    foreach (string c in columnList)
                    {
                        dr[c + "_Right"] = dr_source[c];
                    }
                    // A 50000000 row reaches the right only with a negative Closing, so its amount
                    // is made positive and it is labelled a loss. The same kind of row on the left
                    // is labelled profit below.
                    if ((IsProfitLossHorizontal(ReportType) || ReportType == AbMenuMaster.INCOME_EXPENS) && ABConvert.ToString(dr_source["main_parent_code"]) == "50000000")
                    {
                        dr["Closing_Right"] = Math.Abs(ABConvert.ToDouble(dr["Closing_Right"]));
                        dr["Name_Right"] = "        Loss for the year";
                    }
                }
                else
                {
                    // Mirror of the right-side branch: a new row is added only when the left side
                    // is not behind, and its right-hand string columns are emptied.
                    if (left_index >= right_index)
                    {
                        dr = ds.Tables[0].NewRow();
                        foreach (string c in columnList)
                        {
                            if (ds.Tables[0].Columns[c].DataType == typeof(string))
                                dr[c + "_Right"] = string.Empty;
                        }
                        ds.Tables[0].Rows.Add(dr);
                    }
                    else
                        dr = ds.Tables[0].Rows[left_index];
                    left_index++;
                    foreach (string c in columnList)
                    {
                        dr[c] = dr_source[c];
                    }
                    if ((IsProfitLossHorizontal(ReportType) || ReportType == AbMenuMaster.INCOME_EXPENS) && ABConvert.ToString(dr_source["main_parent_code"]) == "50000000")
                    {
                        dr["Closing"] = Math.Abs(ABConvert.ToDouble(dr["Closing"]));
                        dr["Name"] = "        Profit for the year";
                    }
                }
            }
            // The Total row copies Closing and Closing_Right from row 0. This relies on the first
            // row of each side being the top-level group whose Closing already holds that side's
            // total (skip-zero keeps the heads).
            if (ReportType != AbMenuMaster.INCOME_EXPENS && ds.Tables[0].Columns.Contains("Closing") && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].NewRow();
                dr["Name"] = "Total";
                dr["Closing"] = ABConvert.ToDouble(ds.Tables[0].Rows[0]["Closing"]);
                dr["Name_Right"] = "Total";
                dr["Closing_Right"] = ABConvert.ToDouble(ds.Tables[0].Rows[0]["Closing_Right"]);
                dr["RowType"] = AbReportRowType.TOTAL.GetHashCode();
                ds.Tables[0].Rows.Add(dr);
            }
        }
        /// <summary>
        /// The two-sided profit and loss forms the dispatch lays out by ModifyDataset_Horizontal:
        /// 3257 and its group form, 3054, 3277 and 3278 (income on the right).
        /// </summary>
        private static bool IsProfitLossHorizontal(AbMenuMaster ReportType)
        {
            return ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.PROFIT_LOSS_GROUP) || ReportType == AbMenuMaster.Rpt_GroupBalanceSheetProfit
                || ReportType == AbMenuMaster.Rpt_ProfitLossComparativeStatment_VerticalHorizontal || ReportType == AbMenuMaster.Rpt_ProfitLossStatmentWithTrading_VerticalHorizontal;
        }
        /// <summary>
        /// Returns the ratio of two figures as a positive value rounded to two places. It returns 0
        /// when either figure is zero, which also avoids dividing by zero. Example: a = -150 and b
        /// = 100 give 1.5.
        /// </summary>
        private static double GetRatio(double a, double b)
        {
            if (b == 0 || a == 0)
                return 0;
            return Math.Round(Math.Abs(a / b), 2);
        }
        /// <summary>
        /// For each DateTime column of the first table, adds a string column named N_ plus that
        /// column's name, filled by EnglishToNepaliDateString. It does nothing for an invalid data
        /// set or when the company country fails IsNepalCase.
        /// </summary>
        internal static void AddColumnForNepaliDate(APIExtendedData apiData, DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds))
                return;
            if (!FABDataService.IsNepalCase(ServerStatic.GetCompanyBasicSetup(apiData).address.country))
                return;
            // Date columns are collected first so that adding the N_ columns does not change the
            // collection the search loop is walking.
            List<string> date_field_list = new List<string>();
            foreach (DataColumn col in ds.Tables[0].Columns)
            {
                if (col.DataType == typeof(DateTime))
                    date_field_list.Add(col.ColumnName);
            }
            if (date_field_list.Count <= 0)
                return;
            foreach (string c in date_field_list)
            {
                ds.Tables[0].Columns.Add("N_" + c, typeof(string));
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Rows holding DBMinimumDate are skipped, so their N_ cell stays null and
                    // shows no converted placeholder date.
                    if (ABConvert.ToDateTime(dr[c]) == ABConvert.DBMinimumDate) continue;
                    DateTime a = ABConvert.ToDateTime(dr[c]);
                    dr["N_" + c] = ABConvert.EnglishToNepaliDateString(a);
                }
            }
        }

        /// <summary>
        /// Rewrites one text column per row into an HTML fragment: the ledger name in bold, then
        /// the party, then the remark in brackets. Each part sits on its own line and appears only
        /// when it is not blank. Example: ContraLedger "Cash", an empty ContraParty and Remark
        /// "Rent" give "&lt;b&gt;Cash&lt;/b&gt;&lt;br&gt;(Rent)". Report types not listed are left
        /// untouched.
        /// </summary>
        internal static void UpdateDescriptionColumn(AbMenuMaster ReportType, DataSet ds, bool without_narration)
        {
            if (AbValidateData.IsNotValidDataSet(ds))
                return;
            string ledgers = "";
            if (ReportType == AbMenuMaster.LEDGER
                 || ReportType == AbMenuMaster.MASTER_SUB_LEDGER
                 || ReportType == AbMenuMaster.LEDGER_BANK
                 || ReportType == AbMenuMaster.LEDGER_COST_CENTER
                 || ReportType == AbMenuMaster.LEDGER_LOT
                 || ReportType == AbMenuMaster.MASTER_FINANCE_PARTY
                 || ReportType == AbMenuMaster.MASTER_PARTY

                 || ReportType == AbMenuMaster.LEDGER_TAX
                 || ReportType == AbMenuMaster.LEDGER_TAX_LOCATION_WISE
                 || ReportType == AbMenuMaster.LEDGER_TAX_AGAINST_BILL)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Each value is HTML-encoded before the tags are added, so characters such as
                    // < in a name are shown as text and not read as markup. The string is rebuilt
                    // from scratch for each row.
                    ledgers = "<b>" + WebUtility.HtmlEncode(ABConvert.ToString(dr["ContraLedger"])) + "</b>";
                    if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["ContraParty"])))
                        ledgers += "<br>" + WebUtility.HtmlEncode(ABConvert.ToString(dr["ContraParty"]));
                    // without_narration drops the remark only for the ledger-style reports; the
                    // cheque and day book branches always include it.
                    if (!without_narration && !string.IsNullOrWhiteSpace(ABConvert.ToString(dr["Remark"])))
                        ledgers += "<br>(" + WebUtility.HtmlEncode(ABConvert.ToString(dr["Remark"])) + ")";
                    dr["ContraLedger"] = ledgers;
                }
            }
            else if (ReportType == AbMenuMaster.CHEQUE_PRINT)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    ledgers = "<b>" + WebUtility.HtmlEncode(ABConvert.ToString(dr["ledger_name"])) + "</b>";
                    if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["Party"])))
                        ledgers += "<br>" + WebUtility.HtmlEncode(ABConvert.ToString(dr["Party"]));
                    if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["voucher_remark"])))
                        ledgers += "<br>(" + WebUtility.HtmlEncode(ABConvert.ToString(dr["voucher_remark"])) + ")";
                    dr["ledger_name"] = ledgers;
                }
            }
            else if (ReportType == AbMenuMaster.DAY_BOOK)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    ledgers = "<b>" + WebUtility.HtmlEncode(ABConvert.ToString(dr["ledger_name"])) + "</b>";
                    if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["party_name"])))
                        ledgers += "<br>" + WebUtility.HtmlEncode(ABConvert.ToString(dr["party_name"]));
                    if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["remark"])))
                        ledgers += "<br>(" + WebUtility.HtmlEncode(ABConvert.ToString(dr["remark"])) + ")";
                    dr["ledger_name"] = ledgers;
                }
            }
        }

        /// <summary>
        /// Writes a running balance into update_on_field. The balance restarts at zero whenever the
        /// key differs from the previous row's key. The key is reinit_total_field, with
        /// reinit_total_field_secvalue appended when given, so rows must arrive grouped by that
        /// key. Example: key A with 100 and -30, then key B with 50, gives balances 100, 70 and 50.
        /// </summary>
        internal static void UpdateBalanceColumn(DataSet ds, string reinit_total_field, string total_on_field, string update_on_field, string reinit_total_field_secvalue = "")
        {
            if (AbValidateData.IsNotValidDataSet(ds))
                return;
            double total = 0;
            string _lastVal = "";
            string _ledgerId = "";
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                _ledgerId = ABConvert.ToString(dr[reinit_total_field]);
                if (reinit_total_field_secvalue != "")
                {
                    _ledgerId += ABConvert.ToString(dr[reinit_total_field_secvalue]);
                }

                if (_ledgerId != _lastVal) total = 0;
                _lastVal = ABConvert.ToString(dr[reinit_total_field]);
                if (reinit_total_field_secvalue != "")
                {
                    _lastVal += ABConvert.ToString(dr[reinit_total_field_secvalue]);
                }
                // The signed amount feeds the running total first. Only then is the cell
                // overwritten with its absolute value, so -30 shows as 30 while the balance still
                // falls to 70.
                total += ABConvert.ToDouble(dr[total_on_field]);

                dr[total_on_field] = Math.Abs(ABConvert.ToDouble(dr[total_on_field]));
                // The stored balance is rounded to four places, but the unrounded total carries on
                // to the next row.
                dr[update_on_field] = Math.Round(total, 4);
            }
        }

        /// <summary>
        /// Adds amount to one ageing bucket of the row. A negative date_diff goes to not_due.
        /// Otherwise it goes to the first column AgeingPrefix plus n, counting n from 1, whose
        /// bound in ageing is at least date_diff. Example: with bounds 30, 60 and 90, a diff of 45
        /// goes to Ageing2. A zero amount changes nothing.
        /// </summary>
        private static void PlaceAgeing(DataRow dr, int date_diff, double amount, List<int> ageing, bool with_not_due = true, string AgeingPrefix = "Ageing")
        {
            if (amount == 0)
                return;
            if (date_diff < 0)//Due date is not overdue
                dr["not_due"] = ABConvert.ToDouble(dr["not_due"]) + amount;
            else
            {
                int index = 1;
                foreach (int a in ageing)
                {
                    if (date_diff <= a)
                    {
                        dr[AgeingPrefix + index] = ABConvert.ToDouble(dr[AgeingPrefix + index]) + amount;
                        break;
                    }
                    index++;
                }
                // A diff past every bound leaves index at ageing.Count + 1. With six bounds that
                // is 7, and the amount goes to the overflow column Ageing7.
                if (index == 7)
                    dr[AgeingPrefix + index] = ABConvert.ToDouble(dr[AgeingPrefix + index]) + amount;
            }
        }

        /// <summary>
        /// For every row that is not a ledger (master_type other than CHART_OF_ACCOUNT_LEDGER),
        /// nets the opening and closing debit and credit pairs so that only one side of each pair
        /// holds a value. Example: OpeningDebit 500 and OpeningCredit 200 become 300 and 0; 200 and
        /// 500 become 0 and 300.
        /// </summary>
        private static void UpdateTrialBalanceOpeningClosing(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
                return;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (ABConvert.ToInt32(dr["master_type"]) != AbMenuMaster.CHART_OF_ACCOUNT_LEDGER.GetHashCode())
                {
                    double a = ABConvert.ToDouble(dr["OpeningDebit"]) - ABConvert.ToDouble(dr["OpeningCredit"]);
                    // A net of exactly zero takes the else branch and leaves both sides at zero.
                    if (a > 0)
                    {
                        dr["OpeningDebit"] = a;
                        dr["OpeningCredit"] = 0;
                    }
                    else
                    {
                        dr["OpeningDebit"] = 0;
                        dr["OpeningCredit"] = -1 * a;
                    }
                    a = ABConvert.ToDouble(dr["ClosingDebit"]) - ABConvert.ToDouble(dr["ClosingCredit"]);
                    if (a > 0)
                    {
                        dr["ClosingDebit"] = a;
                        dr["ClosingCredit"] = 0;
                    }
                    else
                    {
                        dr["ClosingDebit"] = 0;
                        dr["ClosingCredit"] = -1 * a;
                    }
                }
            }
        }

        /// <summary>
        /// Adds sub-ledger rows, party rows or both under each ledger row of a trial balance, taken
        /// from a second query over the filter's period. cmb_misc_1 chooses which kinds are added;
        /// NONE leaves the table untouched.
        /// </summary>
        private static void InsertSubLedgerLevelInTrialBalance(APIExtendedData apiData, DataSet ds, AbIReportFilter filter_data)
        {
            if (AbValidateData.IsNotValidDataSet(ds))
                return;
            TrialSubLedgerDetail subledger = (TrialSubLedgerDetail)ABConvert.ToInt32(filter_data.cmb_misc_1.value);
            if (subledger == TrialSubLedgerDetail.NONE)
                return;
            DateTime from_date = ABConvert.ToDateTimeFromString(filter_data.period_from.value);
            DateTime to_date = ABConvert.ToDateTimeFromString(filter_data.period_to.value);

            string errormsg = "";
            string ReplaceInQuery = "";
            // The fragment is passed as ReplaceInQuery to narrow the query to rows that carry a
            // sub-ledger, a party, or either.
            if (subledger == TrialSubLedgerDetail.SUB_LEDGER)
                ReplaceInQuery += " and tm.sl_id is not null ";
            else if (subledger == TrialSubLedgerDetail.PARTY)
                ReplaceInQuery += " and tm.party_id is not null ";
            else if (subledger == TrialSubLedgerDetail.SUB_LEDGER_PARTY)
                ReplaceInQuery += " and (tm.sl_id is not null or tm.party_id is not null) ";
            DataSet dsLedger = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_TrialBalanceSubLedgerLevel, out errormsg,
                new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.DateTime, from_date),
                    new QueryParamML(ParamTypeML.DateTime, to_date),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, ReplaceInQuery)
                });
            if (AbValidateData.IsNotValidDataSet(dsLedger))
                return;
            // The table is copied and cleared so that rows can be re-added with detail rows placed
            // directly after their ledger. The original order is otherwise kept.
            DataTable dtr = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();
            foreach (DataRow dr in dtr.Rows)
            {
                DataRow dr1 = ds.Tables[0].NewRow();
                dr1.ItemArray = dr.ItemArray;
                ds.Tables[0].Rows.Add(dr1);
                if (ABConvert.ToInt32(dr["master_type"]) != AbMenuMaster.CLOUD10.GetHashCode() && ABConvert.ToInt32(dr["master_type"]) == AbMenuMaster.CHART_OF_ACCOUNT_LEDGER.GetHashCode())
                {
                    // Detail rows are matched to the ledger by comparing gl_id with the ledger
                    // row's voucher_id.
                    DataRow[] subdatalist = dsLedger.Tables[0].Select("gl_id = '" + ABConvert.ToString(dr["voucher_id"]) + "'");
                    if (subdatalist != null && subdatalist.Length > 0)
                    {
                        string messValue = ABConvert.ToString(dr["name"]);
                        string messValue2 = "";
                        // Counts the leading spaces of the ledger name and adds four more, so
                        // detail rows are indented one step deeper. Example: the name "  Cash",
                        // with two spaces, gives a six-space prefix.
                        foreach (char c in messValue)
                        {
                            if (c != ' ')
                            {
                                break;
                            }
                            messValue2 += " ";
                        }
                        //messValue2 becomes the text to be added as left padding
                        messValue2 += "    ";

                        // In SUB_LEDGER_PARTY mode the detail rows are scanned twice: all
                        // sub-ledger rows are placed first, then all party rows. Rows with an
                        // empty id for that kind are skipped.
                        if (subledger == TrialSubLedgerDetail.SUB_LEDGER
                            || subledger == TrialSubLedgerDetail.SUB_LEDGER_PARTY)
                        {
                            foreach (DataRow dr2 in subdatalist)
                            {
                                if (ABConvert.ToGuid(dr2["sl_id"]) == Guid.Empty)
                                    continue;
                                // Only the listed columns are set; every other column of the new
                                // row stays null. Sub-ledger rows get master_type CLOUD11 and
                                // drill into MASTER_SUB_LEDGER.
                                DataRow dr3 = ds.Tables[0].NewRow();
                                dr3["voucher_id"] = dr2["sl_id"];
                                dr3["master_type"] = AbMenuMaster.CLOUD11.GetHashCode();
                                dr3["ZoomType"] = AbMenuMaster.MASTER_SUB_LEDGER.GetHashCode();
                                dr3["name"] = messValue2 + dr2["sub_ledger_name"];
                                dr3["code"] = dr2["sub_ledger_code"];
                                dr3["OpeningDebit"] = dr2["OpeningDebit"];
                                dr3["OpeningCredit"] = dr2["OpeningCredit"];
                                dr3["ClosingDebit"] = dr2["ClosingDebit"];
                                dr3["ClosingCredit"] = dr2["ClosingCredit"];
                                dr3["DuringDebit"] = dr2["DuringDebit"];
                                dr3["DuringCredit"] = dr2["DuringCredit"];
                                ds.Tables[0].Rows.Add(dr3);
                            }
                        }
                        if (subledger == TrialSubLedgerDetail.PARTY
                            || subledger == TrialSubLedgerDetail.SUB_LEDGER_PARTY)
                        {
                            foreach (DataRow dr2 in subdatalist)
                            {
                                if (ABConvert.ToGuid(dr2["party_id"]) == Guid.Empty)
                                    continue;
                                DataRow dr3 = ds.Tables[0].NewRow();
                                dr3["voucher_id"] = dr2["party_id"];
                                // Party rows keep their source master_type. That type also picks
                                // the drill-down: MASTER_FINANCE_PARTY for finance parties and
                                // MASTER_PARTY for all others.
                                dr3["master_type"] = dr2["master_type"];
                                if (ABConvert.ToInt32(dr2["master_type"]) == AbMenuMaster.CHART_OF_ACCOUNT_FINANCE_PARTY.GetHashCode())
                                    dr3["ZoomType"] = AbMenuMaster.MASTER_FINANCE_PARTY.GetHashCode();
                                else
                                    dr3["ZoomType"] = AbMenuMaster.MASTER_PARTY.GetHashCode();
                                dr3["name"] = messValue2 + dr2["party_name"];
                                dr3["code"] = dr2["party_code"];
                                dr3["OpeningDebit"] = dr2["OpeningDebit"];
                                dr3["OpeningCredit"] = dr2["OpeningCredit"];
                                dr3["ClosingDebit"] = dr2["ClosingDebit"];
                                dr3["ClosingCredit"] = dr2["ClosingCredit"];
                                dr3["DuringDebit"] = dr2["DuringDebit"];
                                dr3["DuringCredit"] = dr2["DuringCredit"];
                                ds.Tables[0].Rows.Add(dr3);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the ledgers returned by the without-transaction query to the end of the table.
        /// Only identity and hierarchy columns are set, so their amount columns stay null.
        /// </summary>
        private static void InsertLedgerWithoutTransaction(APIExtendedData apiData, DataSet ds)
        {
            string errormsg = "";
            DataSet dsLedger = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_TrialBalanceLedgerWithoutTransaction, out errormsg,
                new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id) });
            if (ABConvert.IsEmptyDataSet(dsLedger))
                return;
            bool useMDBModeForService = ABGeneral.offlineparameters.isMDBDataModeforService();
            foreach (DataRow lrow in dsLedger.Tables[0].Rows)
            {
                // Ledgers already present (same voucher_id, non-zero ZoomType) are skipped only in
                // MDB service mode; otherwise every returned ledger is appended.
                if (useMDBModeForService)
                {
                    DataRow[] ledgers_rows = ds.Tables[0].Select("ZoomType <> 0 and voucher_id = '" + ABConvert.ToGuid(lrow["id"]) + "'");
                    if (ledgers_rows != null && ledgers_rows.Length > 0)
                        continue;
                }
                DataRow r1 = ds.Tables[0].NewRow();
                r1["name"] = lrow["name"];
                r1["code"] = lrow["code"];
                r1["master_type"] = lrow["master_type"];
                r1["parent_id"] = lrow["parent_id"];
                r1["ZoomType"] = lrow["ZoomType"];
                r1["voucher_id"] = lrow["voucher_id"];
                r1["main_parent_name"] = lrow["main_parent_name"];
                r1["main_parent_id"] = lrow["main_parent_id"];
                r1["has_child"] = lrow["has_child"];
                ds.Tables[0].Rows.Add(r1);
            }
        }
        /// <summary>
        /// Balances the two sides when the Difference in Opening Balance default ledger is set. If
        /// the rows coded 20000000 and 10000000 differ in Closing, the smaller side's head is
        /// raised by the gap. A row named after that ledger is then added at the end of that side.
        /// </summary>
        private static void AddDifferenceInAssetOrLiability(AbMenuMaster ReportType, DataSet ds, APIExtendedData apiData)
        {
            if (AbValidateData.IsNotValidDataSet(ds))
                return;
            AbIIDValue diff_account = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.DIFFERENCE_IN_OPENING_BALANCE_ACCOUNT);
            if (!AbValidateData.IsValidGUID(diff_account.id))
                return;
            // total is the Closing of code 20000000 minus the Closing of code 10000000. Example:
            // 1000 and 900 give 100. The 10000000 head then becomes 1000, and a row of 100 follows
            // the 10000000 rows.
            double total = 0;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (ABConvert.ToString(dr["Code"]).Trim() == "20000000")
                    total = total + ABConvert.ToDouble(dr["Closing"]);
                else if (ABConvert.ToString(dr["Code"]).Trim() == "10000000")
                    total = total - ABConvert.ToDouble(dr["Closing"]);
            }
            if (total == 0)
                return;

            // The table is rebuilt as all rows with main_parent_code 10000000, followed by all
            // rows with 20000000. Rows under any other main_parent_code are not re-added.
            DataTable tbl_liability = ds.Tables[0].Copy();
            DataTable tbl_asset = ds.Tables[0].Copy();

            ds.Tables[0].Rows.Clear();
            DataRow[] liability_rows = tbl_liability.Select("main_parent_code = '20000000'");

            foreach (DataRow dr in tbl_asset.Select("main_parent_code = '10000000'"))
            {
                DataRow dr1 = ds.Tables[0].NewRow();
                dr1.ItemArray = dr.ItemArray;
                if (total > 0)
                    if (ABConvert.ToString(dr["code"]) == "10000000")
                        dr1["Closing"] = Math.Round(ABConvert.ToDouble(dr1["Closing"]) + total, 3);
                ds.Tables[0].Rows.Add(dr1);
            }
            if (total > 0)
            {
                DataRow dr1 = ds.Tables[0].NewRow();
                // The difference row clones the last row just added, so it inherits that row's ids
                // and codes. Only name, Closing and, for balance-sheet group reports, RowType are
                // changed.
                dr1.ItemArray = ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1].ItemArray;
                dr1["name"] = diff_account.name;
                dr1["Closing"] = Math.Round(total, 3);
                if (ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.BALANCE_SHEET))
                {
                    dr1["RowType"] = AbReportRowType.GROUP_TOTAL.GetHashCode();
                }
                ds.Tables[0].Rows.Add(dr1);
            }

            foreach (DataRow dr in liability_rows)
            {
                DataRow dr1 = ds.Tables[0].NewRow();
                dr1.ItemArray = dr.ItemArray;
                if (total < 0)
                    if (ABConvert.ToString(dr["code"]) == "20000000")
                        dr1["Closing"] = Math.Round(ABConvert.ToDouble(dr1["Closing"]) - total, 3);
                ds.Tables[0].Rows.Add(dr1);
            }
            if (total < 0)
            {
                DataRow dr1 = ds.Tables[0].NewRow();
                dr1.ItemArray = ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1].ItemArray;
                dr1["name"] = diff_account.name;
                // Here total is negative, so it is negated to store a positive amount. Example:
                // total -40 adds 40 to the 20000000 head and adds a row of 40.
                dr1["Closing"] = Math.Round(-1 * total, 3);
                if (ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.BALANCE_SHEET))
                {
                    dr1["RowType"] = AbReportRowType.GROUP_TOTAL.GetHashCode();
                }
                ds.Tables[0].Rows.Add(dr1);
            }
        }

        /// <summary>
        /// Moves the year's result into one side. The first row with code 50000000 picks the
        /// target: 40000000 when its Closing is positive and 30000000 otherwise. Its absolute
        /// Closing is added to the first row with that code. Example: a Closing of -120 adds 120 to
        /// the 30000000 row. Nothing changes when there is no 50000000 row.
        /// </summary>
        private static void AddProfitInIncomeOrExpense(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds))
                return;
            string code = "";
            double amt = 0;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (ABConvert.ToString(dr["Code"]).Trim() == "50000000")
                {
                    if (ABConvert.ToDouble(dr["Closing"]) > 0)
                        code = "40000000";
                    else
                        code = "30000000";
                    amt = Math.Abs(ABConvert.ToDouble(dr["Closing"]));
                    break;
                }
            }
            if (code == "")
                return;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (ABConvert.ToString(dr["Code"]).Trim() == code)
                {
                    dr["Closing"] = Math.Round(ABConvert.ToDouble(dr["Closing"]) + amt, 3);
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the table with Total rows. Just before each row coded 20000000 or 40000000, it
        /// inserts a Total carrying the latest Closing seen on a 10000000 or 30000000 row. A final
        /// Total carries the latest 20000000 or 40000000 Closing. Example: 10000000 (500), its
        /// children, 20000000 (500), its children give Total 500 before 20000000 and Total 500 at
        /// the end.
        /// </summary>
        private static void AddTotalInBalanceSheetVertical(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds))
                return;
            double asset = 0;
            double liability = 0;
            DataRow dr1 = null;
            DataTable tbl_all = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();
            foreach (DataRow dr in tbl_all.Rows)
            {
                if (ABConvert.ToString(dr["Code"]) == "10000000"
                    || ABConvert.ToString(dr["Code"]) == "30000000")
                {
                    asset = ABConvert.ToDouble(dr["Closing"]);
                }
                if (ABConvert.ToString(dr["Code"]) == "20000000"
                    || ABConvert.ToString(dr["Code"]) == "40000000")
                {
                    // Total rows get only RowType, Name and Closing; their other columns stay
                    // null.
                    dr1 = ds.Tables[0].NewRow();
                    dr1["RowType"] = AbReportRowType.TOTAL.GetHashCode();
                    dr1["Name"] = "Total";
                    dr1["Closing"] = asset;
                    ds.Tables[0].Rows.Add(dr1);
                    liability = ABConvert.ToDouble(dr["Closing"]);
                }
                dr1 = ds.Tables[0].NewRow();
                dr1.ItemArray = dr.ItemArray;
                ds.Tables[0].Rows.Add(dr1);
            }
            dr1 = ds.Tables[0].NewRow();
            dr1["RowType"] = AbReportRowType.TOTAL.GetHashCode();
            dr1["Name"] = "Total";
            dr1["Closing"] = liability;
            ds.Tables[0].Rows.Add(dr1);
        }

        /// <summary>
        /// Fills group totals from the leaf ledgers, optionally turns them into positive amounts
        /// with a debit/credit flag, and optionally drops rows that are all zero, other than the
        /// heads (no parent_id): the two-sided layout takes its totals from them.
        /// </summary>
        private static void UpdateLedgerGroupBalance(DataSet ds, bool skip_zero, bool AtLedgerLevel, List<string> update_column_list, string debit_credit_column = "")
        {
            // total_row is taken once. The loops below only read or update rows in place, so the
            // count stays valid until removal starts.
            ModifyDataset_Hierarchy(ds, AtLedgerLevel);
            Int64 total_row = ds.Tables[0].Rows.Count;
            for (int a = 0; a < total_row; a++)
            {
                DataRow dr = ds.Tables[0].Rows[a];
                // Only root groups, which have no parent_id, start the recursion. GetChildTotal then
                // writes every nested group total along the way. A ledger at the root (the year's
                // profit of a profit and loss statement) keeps its own Closing.
                if (!AbValidateData.IsValidString(dr["parent_id"]) && ABConvert.ToInt32(dr["master_type"]) != AbMenuMaster.CHART_OF_ACCOUNT_LEDGER.GetHashCode())
                {
                    foreach (string o in update_column_list)
                    {
                        dr[o] = GetChildTotal(ds, ABConvert.ToString(dr["voucher_id"]), o, debit_credit_column, AtLedgerLevel);
                    }
                }
            }
            // With a flag column, each non-ledger row's amount is made positive. The flag is set
            // to 0 when the amount was positive and 1 otherwise. Example: -250 becomes 250 with
            // flag 1, and zero also gets flag 1. With several columns, the flag left behind comes
            // from the last column.
            if (!string.IsNullOrWhiteSpace(debit_credit_column))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (ABConvert.ToInt32(dr["master_type"]) != AbMenuMaster.CHART_OF_ACCOUNT_LEDGER.GetHashCode())
                    {
                        foreach (string o in update_column_list)
                        {
                            if (ABConvert.ToDouble(dr[o]) > 0)
                                dr[debit_credit_column] = 0;
                            else
                            {
                                dr[o] = -1 * ABConvert.ToDouble(dr[o]);
                                dr[debit_credit_column] = 1;
                            }
                        }
                    }
                }
            }

            if (skip_zero)
            {
                // Indices are collected in ascending order and removed from the highest down. Each
                // removal therefore leaves the earlier indices pointing at the right rows.
                List<int> row_to_remove = new List<int>();
                for (int a = 0; a < total_row; a++)
                {
                    DataRow dr = ds.Tables[0].Rows[a];
                    bool isZero = true;
                    foreach (string o in update_column_list)
                    {
                        if (ABConvert.ToDouble(dr[o]) != 0)
                        {
                            isZero = false;
                            break;
                        }
                    }
                    if (isZero && AbValidateData.IsValidString(dr["parent_id"]))
                        row_to_remove.Add(a);
                }
                for (Int64 a = row_to_remove.Count - 1; a >= 0; a--)
                {
                    ds.Tables[0].Rows.RemoveAt(row_to_remove[(int)a]);
                }
            }
        }

        /// <summary>
        /// Sums the rows whose parent column equals parent_id, recursing into child groups and
        /// writing each group's total into its own row on the way. A ledger adds its value; with a
        /// flag column it adds when flagged DEBIT and subtracts otherwise. Example: a root holding
        /// a debit ledger of 100 and a subgroup with a credit ledger of 40 gives the subgroup -40
        /// and the root 60.
        /// </summary>
        private static double GetChildTotal(DataSet ds, string parent_id, string col, string debit_credit_column, bool AtLedgerLevel)
        {
            double total = 0;
            Int64 total_row = ds.Tables[0].Rows.Count;
            // At ledger level the parent link is main_parent_id instead of parent_id.
            string parent_column = AtLedgerLevel ? "main_parent_id" : "parent_id";
            for (int a = 0; a < total_row; a++)
            {
                DataRow dr = ds.Tables[0].Rows[a];
                // Each call scans the whole table, so the work grows with the number of groups
                // times the number of rows.
                if (ABConvert.ToString(dr[parent_column]) == parent_id)
                {
                    if (ABConvert.ToInt32(dr["master_type"]) == AbMenuMaster.CHART_OF_ACCOUNT_LEDGER.GetHashCode())
                    {
                        if (string.IsNullOrWhiteSpace(debit_credit_column))
                            total += ABConvert.ToDouble(dr[col]);
                        else if (ABConvert.ToInt32(dr[debit_credit_column]) == AbDebitCredit.DEBIT.GetHashCode())
                            total += ABConvert.ToDouble(dr[col]);
                        else
                            total -= ABConvert.ToDouble(dr[col]);
                    }
                    else
                    {
                        double child_total = GetChildTotal(ds, ABConvert.ToString(dr["voucher_id"]), col, debit_credit_column, AtLedgerLevel);
                        dr[col] = child_total;
                        total += child_total;
                    }
                }
            }
            return total;
        }
    }
}
