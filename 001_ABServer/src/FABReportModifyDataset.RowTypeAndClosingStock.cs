/*
 * Post-processes the first table of a report DataSet in place and computes a closing stock figure.
 * UpdateGSTR2 folds running tax totals into B2B rows, grouped by consecutive gst_no. UpdateRowType
 * marks rows for display according to the report kind. GetClosingStockFromGP sums row amounts into
 * fixed account-code buckets and derives closing stock from a gross profit percentage. The methods
 * share no state, and the nested classes are plain field holders.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace ABServer
{
    internal static partial class FABReportModifyDataset
    {
        /// <summary>
        /// Rows must be ordered so that rows sharing a gst_no are adjacent. A B2B row receives the
        /// sum of every counted row since the last reset, including itself. Example: an invoice row
        /// with taxable 100, then a Credit/Debit Note row with taxable 30, then a B2B row with
        /// taxable 50, all with one gst_no, gives the B2B row a taxable of 100 - 30 + 50 = 120.
        /// </summary>
        private static void UpdateGSTR2(DataSet ds)
        {
            var rowCount = ds.Tables[0].Rows.Count;

            double t = 0;
            double ta = 0, tt = 0, i = 0, c = 0, s = 0;

            var invoice = "--------";
            for (int i1 = 0; i1 < rowCount; i1++)
            {
                var dr = ds.Tables[0].Rows[i1];

                // Skipped rows neither add to the totals nor reset them when their gst_no differs.
                if (ABConvert.ToString(dr["type"]) == "HSN/SAC Summary") continue ;
                if (ABConvert.ToString(dr["type"]) == "Reverse Charge Liability") continue;

                // Credit/debit notes are subtracted from the running totals, so a note larger than
                // the invoices can leave a negative total on the B2B row.
                var multiplier = ABConvert.ToString(dr["type"]) == "Credit/Debit Note" ? -1 : 1;

                // A new gst_no discards any totals not yet written to a B2B row.
                if(ABConvert.ToString(dr["gst_no"]) != invoice)
                {
                    t = 0;
                    ta = 0; tt = 0; i = 0; c=0;s = 0;
                    invoice = ABConvert.ToString(dr["gst_no"]);
                }

                t = t + multiplier * ABConvert.ToDouble(dr["taxable"]);
                ta = ta + multiplier * ABConvert.ToDouble(dr["amount"]);
                tt = tt + multiplier * ABConvert.ToDouble(dr["tax_amount"]);
                i = i + multiplier * ABConvert.ToDouble(dr["igst_tax_amount"]);
                c = c + multiplier * ABConvert.ToDouble(dr["cgst_tax_amount"]);
                s = s + multiplier * ABConvert.ToDouble(dr["sgst_tax_amount"]);

                // The B2B row's own values are overwritten with the accumulated totals. Clearing
                // the totals afterwards makes the next B2B row under the same gst_no start from
                // zero.
                if (ABConvert.ToInt32(dr["ZoomType"]) == (int)AbMenuMaster.B2B)
                {
                    dr["taxable"] = t;
                    dr["amount"] = ta;
                    dr["tax_amount"] = tt;
                    dr["igst_tax_amount"] = i;
                    dr["cgst_tax_amount"] = c;
                    dr["sgst_tax_amount"] = s;
                    t = 0;
                    ta = 0; tt = 0; i = 0; c = 0; s = 0;

                }
            }

        }
        /// <summary>
        /// The branches are exclusive, so only the first matching report kind is processed. Rows no
        /// branch touches keep their existing RowType. Each branch reads columns by name, so a
        /// missing column throws ArgumentException.
        /// </summary>
        private static void UpdateRowType(AbMenuMaster ReportType, DataSet ds)
        {
            // For these group reports, only COA rows are changed. The four listed codes are marked
            // Filled, and every other COA code becomes a header line.
            if (ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.BalanceSheetStatement) || ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.ProfitLossStatement) || ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.TrialBalance))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (ABConvert.ToInt32(dr["master_type"]) == AbMenuMaster.COA.GetHashCode())
                    {
                        if (ABConvert.ToString(dr["code"]) == "20000000" || ABConvert.ToString(dr["code"]) == "10000000" || ABConvert.ToString(dr["code"]) == "40000000" || ABConvert.ToString(dr["code"]) == "30000000")
                            dr["RowType"] = AbReportRowType.Filled.GetHashCode();
                        else
                            dr["RowType"] = AbReportRowType.HeaderLine.GetHashCode();
                    }

                }
            }
            else if (ReportType == AbMenuMaster.BalanceSheet || ReportType == AbMenuMaster.ProfitLossA)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (ABConvert.ToString(dr["type"]) == "Total")
                        dr["RowType"] = AbReportRowType.Filled.GetHashCode();

                }
            }
            else if (ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.BalanceSheetStatementV) || ABConvertBusiness.IsGroupReport(ReportType, AbMenuMaster.ProfitLossStatementV)
                || ReportType == AbMenuMaster.ProfitLossFullStatement)
            {
                // The same rule is applied separately to the left and right halves of each row, so
                // both sides are classified independently within one DataRow.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (ABConvert.ToInt32(dr["master_type"]) == AbMenuMaster.COA.GetHashCode())
                    {
                        if (ABConvert.ToString(dr["code"]) == "20000000" || ABConvert.ToString(dr["code"]) == "10000000" || ABConvert.ToString(dr["code"]) == "40000000" || ABConvert.ToString(dr["code"]) == "30000000")
                            dr["RowType"] = AbReportRowType.Filled.GetHashCode();
                        else
                            dr["RowType"] = AbReportRowType.HeaderLine.GetHashCode();
                    }

                    if (ABConvert.ToInt32(dr["master_type_Right"]) == AbMenuMaster.COA.GetHashCode())
                    {
                        if (ABConvert.ToString(dr["code_Right"]) == "20000000" || ABConvert.ToString(dr["code_Right"]) == "10000000" || ABConvert.ToString(dr["code_Right"]) == "40000000" || ABConvert.ToString(dr["code_Right"]) == "30000000")
                            dr["RowType_Right"] = AbReportRowType.Filled.GetHashCode();
                        else
                            dr["RowType_Right"] = AbReportRowType.HeaderLine.GetHashCode();
                    }

                }
            }
            else if (ds.Tables[0].Columns.Contains("document_status"))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (ABConvert.ToString(dr["document_status"]) == AbDocumentStatus.Hold.ToString())
                        dr["RowType"] = AbReportRowType.HighLight.GetHashCode();

                }
            }

        }

        /// <summary>
        /// Rows from a null or empty DataSet leave every bucket at zero. Because Dictionary.Add
        /// throws on a repeated key, each code may be listed only once.
        /// </summary>
        internal static double GetClosingStockFromGP(DataSet ds,double gp_percentage)
        {
            // The percentage is negated, so the income factor becomes 1 - gp/100. A gp_percentage
            // of 25 gives 0.75.
            gp_percentage = -1 * gp_percentage;
            Dictionary<string, double> balanceDict = new Dictionary<string, double>();
            balanceDict.Add("11000000", 0); //TOP
            balanceDict.Add("13000000", 0);
            balanceDict.Add("23000000", 0);
            balanceDict.Add("23100000", 0);
            balanceDict.Add("23200000", 0);
            balanceDict.Add("13100000", 0); //Closing Stock

            balanceDict.Add("12000000", 0); //balance Sheet item 'Right' Exppense       
            balanceDict.Add("31000000", 0); //balance Sheet item 'Right'  Income

            balanceDict.Add("41140000", 0); // Pack/Form/Transport/1c/Comp/Ent/Project/Service  Purchase
            balanceDict.Add("41150000", 0);
            balanceDict.Add("41160000", 0);
            balanceDict.Add("41210000", 0);
            balanceDict.Add("42000000", 0);

            balanceDict.Add("41110000", 0); //Sales
            balanceDict.Add("41120000", 0);
            balanceDict.Add("41130000", 0);
            balanceDict.Add("41310000", 0);
            balanceDict.Add("41320000", 0);
            balanceDict.Add("41330000", 0);
            balanceDict.Add("41340000", 0);
            balanceDict.Add("41350000", 0);
            balanceDict.Add("41360000", 0);
            balanceDict.Add("41370000", 0);
            balanceDict.Add("41380000", 0);

            balanceDict.Add("41170000", 0); //Other Charges
            balanceDict.Add("41180000", 0);
            balanceDict.Add("41190000", 0);

            balanceDict.Add("41400000", 0); //Direct Expense
            balanceDict.Add("32000000", 0); //Direct Income

            if (!ABConvert.IsEmptyDataSet(ds))
            {
                // A row's amount is added once for each of its p1 to p5 codes found in the
                // dictionary, so one row can feed several buckets at different levels. Codes that
                // are not listed are ignored.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string code = ABConvert.ToString(dr["p5_code"]);
                    if (!string.IsNullOrWhiteSpace(code) && balanceDict.ContainsKey(code))
                    {
                        balanceDict[code] += ABConvert.ToDouble(dr["amount"]);
                    }
                    code = ABConvert.ToString(dr["p4_code"]);
                    if (!string.IsNullOrWhiteSpace(code) && balanceDict.ContainsKey(code))
                    {
                        balanceDict[code] += ABConvert.ToDouble(dr["amount"]);
                    }
                    code = ABConvert.ToString(dr["p3_code"]);
                    if (!string.IsNullOrWhiteSpace(code) && balanceDict.ContainsKey(code))
                    {
                        balanceDict[code] += ABConvert.ToDouble(dr["amount"]);
                    }
                    code = ABConvert.ToString(dr["p2_code"]);
                    if (!string.IsNullOrWhiteSpace(code) && balanceDict.ContainsKey(code))
                    {
                        balanceDict[code] += ABConvert.ToDouble(dr["amount"]);
                    }
                    code = ABConvert.ToString(dr["p1_code"]);
                    if (!string.IsNullOrWhiteSpace(code) && balanceDict.ContainsKey(code))
                    {
                        balanceDict[code] += ABConvert.ToDouble(dr["amount"]);
                    }
                }

            }
            
            // GetKeyFigure derives each figure from the filled buckets under a label. Only
            // 41400000 is read directly.
            var OpeningStock = GetKeyFigure(balanceDict, "Opening Stock");
            var ExpenseA = GetKeyFigure(balanceDict, "Purchase Accounts");
            var IncomeA = GetKeyFigure(balanceDict, "Sales Accounts");

            // Example: opening stock 1000, purchases 5000, 41400000 at 500, sales 8000 and a
            // gp_percentage of 25 give 1000 + 5000 + 500 - 8000 * 0.75 = 500.
            return OpeningStock + ExpenseA + balanceDict["41400000"] - IncomeA * (1 + gp_percentage / 100);
        }

        /// <summary>
        /// This is a plain holder with no behaviour; each field is set and read directly.
        /// from_range and to_range are stored as ints, and qty is kept independently of them.
        /// </summary>
        class SerialRangeBasedStockBalanceRow
        {
            internal string location_name;
            internal string warehouse_name;
            internal string item_name;
            internal string item_code;

            internal int from_range;
            internal int to_range;
            internal int qty;
            internal double rate;
            internal double amount;
        }
        /// <summary>
        /// This is a plain holder for quantities, levels and pending figures keyed by
        /// FinishItemCode. No field is validated or derived here.
        /// </summary>
        class RMInfo
        {
            internal double Qty;
            internal double StockQty;
            internal double MinLevel;
            internal string Description;
            internal string FinishItemCode;
            internal double Pending_Order_Value;
            internal double Pending_Requisition_qty;
        }

        /// <summary>
        /// Pairs a column to read values from with the column to write a result into.
        /// </summary>
        internal class BalanceColumn
        {
            internal string ValueColumn;
            internal string ResultColumn;
            internal BalanceColumn(string _ValueColumn,string _ResultColumn)
            {
                ValueColumn = _ValueColumn;
                ResultColumn = _ResultColumn;
            }
        }
        /// <summary>
        /// Holds one DataRow reference per section, so each section's row can be reached directly
        /// by name. Unassigned fields stay null.
        /// </summary>
        private class GSTR1Block
        {
            internal DataRow B2BInv;
            internal DataRow B2CLarge;
            internal DataRow B2CSmall;
            internal DataRow NillRated;
            internal DataRow Export;
            internal DataRow CrDrNote;
            internal DataRow CrDrNoteUnReg;
            internal DataRow TaxLiaAdv;
            internal DataRow AdvAdj;
            internal DataRow Total;
            internal DataRow HSNSumm;
            internal DataRow DocSumm;
        }
    }
}
