using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Shaping steps of reports that FABReportModifyDataset.ModifyDataset calls:
    /// running balances, the ledger tree, pending quantities, month and year summaries, ageing,
    /// depreciation, PF shares, user calculated columns. Each works on the columns its report's
    /// query gives and leaves a report without them as it is.
    /// </summary>
    internal static partial class FABReportModifyDataset
    {
        #region Helpers

        private static bool Has(DataTable dt, params string[] columns)
        {
            return columns.All(c => dt.Columns.Contains(c));
        }

        private static void Ensure(DataTable dt, string column, Type type)
        {
            if (!dt.Columns.Contains(column)) dt.Columns.Add(column, type);
        }

        private static double D(DataRow dr, string column)
        {
            return dr.Table.Columns.Contains(column) ? ABConvert.ToDouble(dr[column]) : 0;
        }

        private static bool IsNumber(DataColumn dc)
        {
            Type t = dc.DataType;
            return t == typeof(double) || t == typeof(decimal) || t == typeof(float) || t == typeof(int) || t == typeof(long) || t == typeof(short);
        }

        /// <summary>One row per key, numeric columns summed, the other columns of the key's first row.</summary>
        private static void CollapseRows(DataTable dt, Func<DataRow, string> key, Action<DataRow, DataRow> first = null)
        {
            DataTable source = dt.Copy();
            dt.Rows.Clear();
            Dictionary<string, DataRow> rows = new Dictionary<string, DataRow>();
            List<DataColumn> numbers = source.Columns.Cast<DataColumn>().Where(IsNumber).ToList();
            foreach (DataRow dr in source.Rows)
            {
                string k = key(dr);
                DataRow target;
                if (!rows.TryGetValue(k, out target))
                {
                    target = dt.NewRow();
                    target.ItemArray = dr.ItemArray;
                    if (first != null) first(target, dr);
                    dt.Rows.Add(target);
                    rows.Add(k, target);
                    continue;
                }
                foreach (DataColumn dc in numbers)
                {
                    target[dc.ColumnName] = Convert.ChangeType(ABConvert.ToDouble(target[dc.ColumnName]) + ABConvert.ToDouble(dr[dc]), dc.DataType);
                }
            }
        }

        /// <summary>A total row: numeric columns summed, the label in the first text column.</summary>
        private static void AddTotalRow(DataTable dt, string label = "Total")
        {
            if (dt.Rows.Count == 0) return;
            DataRow total = dt.NewRow();
            foreach (DataColumn dc in dt.Columns.Cast<DataColumn>().Where(IsNumber))
            {
                total[dc] = Convert.ChangeType(dt.Rows.Cast<DataRow>().Where(r => ABConvert.ToInt32(r["RowType"]) != AbReportRowType.TOTAL.GetHashCode()).Sum(r => ABConvert.ToDouble(r[dc])), dc.DataType);
            }
            DataColumn text = dt.Columns.Cast<DataColumn>().FirstOrDefault(c => c.DataType == typeof(string) && !c.ColumnName.EndsWith("id") && c.ColumnName != "RowType" && c.ColumnName != "ZoomType");
            if (text != null) total[text] = label;
            if (dt.Columns.Contains("RowType")) total["RowType"] = AbReportRowType.TOTAL.GetHashCode();
            dt.Rows.Add(total);
        }

        /// <summary>Pending = first minus the others, in a pending column (added when missing).</summary>
        private static void SetPending(DataTable dt, string pending, string from, params string[] less)
        {
            if (!dt.Columns.Contains(from)) return;
            Ensure(dt, pending, typeof(double));
            foreach (DataRow dr in dt.Rows)
            {
                dr[pending] = Math.Round(D(dr, from) - less.Sum(c => D(dr, c)), 4);
            }
        }

        #endregion

        /// <summary>
        /// A running total of value_col in running_col, started again for every value of the key
        /// columns, in the rows' order.
        /// </summary>
        internal static void ModifyDataset_RunningBalance(DataSet ds, List<string> key_columns, string value_col, string running_col)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !ds.Tables[0].Columns.Contains(value_col)) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, running_col, typeof(double));
            Dictionary<string, double> totals = new Dictionary<string, double>();
            foreach (DataRow dr in dt.Rows)
            {
                string key = string.Join("|", key_columns.Where(dt.Columns.Contains).Select(c => ABConvert.ToString(dr[c])));
                double total;
                totals.TryGetValue(key, out total);
                total += ABConvert.ToDouble(dr[value_col]);
                totals[key] = total;
                dr[running_col] = Math.Round(total, 4);
            }
        }

        /// <summary>
        /// The ledger tree in order, each group followed by its children (parent_id names the
        /// parent's voucher_id), with its depth in Level and its top group in main_parent_id. At
        /// ledger level the groups between a top group and its ledgers are left out.
        /// </summary>
        private static void ModifyDataset_Hierarchy(DataSet ds, bool AtLedgerLevel)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !Has(ds.Tables[0], "parent_id", "voucher_id")) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, "main_parent_id", typeof(string));
            Ensure(dt, "Level", typeof(int));
            List<DataRow> all = dt.Rows.Cast<DataRow>().ToList();
            ILookup<string, DataRow> children = all.ToLookup(r => ABConvert.ToString(r["parent_id"]));
            HashSet<string> ids = new HashSet<string>(all.Select(r => ABConvert.ToString(r["voucher_id"])));
            List<object[]> ordered = new List<object[]>();
            HashSet<DataRow> seen = new HashSet<DataRow>();
            Action<DataRow, int, string> walk = null;
            walk = (row, level, root) =>
            {
                if (!seen.Add(row)) return;
                bool ledger = dt.Columns.Contains("master_type") && ABConvert.ToInt32(row["master_type"]) == AbMenuMaster.CHART_OF_ACCOUNT_LEDGER.GetHashCode();
                string id = ABConvert.ToString(row["voucher_id"]);
                row["main_parent_id"] = level == 0 ? "" : root;
                bool keep = !AtLedgerLevel || level == 0 || ledger;
                row["Level"] = AtLedgerLevel && keep && level > 0 ? 1 : level;
                if (keep) ordered.Add(row.ItemArray);
                foreach (DataRow child in children[id]) walk(child, level + 1, level == 0 ? id : root);
            };
            foreach (DataRow root in all.Where(r => !ids.Contains(ABConvert.ToString(r["parent_id"])))) walk(root, 0, ABConvert.ToString(root["voucher_id"]));
            dt.Rows.Clear();
            foreach (object[] values in ordered) dt.Rows.Add(values);
        }

        /// <summary>Dispatch lines with the quantity not yet invoiced.</summary>
        private static void ModifyDataset_DispatchVsInvoice(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            SetPending(ds.Tables[0], "pending_qty", "dispatch_qty", "invoice_qty");
            SetPending(ds.Tables[0], "pending_amount", "dispatch_amount", "invoice_amount");
        }

        /// <summary>
        /// The numbers missing from each series (menu, prefix, suffix): the rows become one row per
        /// missing number between the lowest and highest number used.
        /// </summary>
        private static void ModifyDataset_MissingVoucherRegister(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !ds.Tables[0].Columns.Contains("num")) return;
            DataTable dt = ds.Tables[0];
            DataTable source = dt.Copy();
            dt.Rows.Clear();
            Func<DataRow, string, string> s = (r, c) => source.Columns.Contains(c) ? ABConvert.ToString(r[c]) : "";
            foreach (var series in source.Rows.Cast<DataRow>().GroupBy(r => s(r, "vtype") + "|" + s(r, "prefix") + "|" + s(r, "suffix")))
            {
                List<int> used = series.Select(r => ABConvert.ToInt32(r["num"])).Where(n => n > 0).Distinct().OrderBy(n => n).ToList();
                if (used.Count == 0) continue;
                DataRow sample = series.First();
                HashSet<int> set = new HashSet<int>(used);
                for (int n = used[0]; n <= used[used.Count - 1]; n++)
                {
                    if (set.Contains(n)) continue;
                    DataRow nr = dt.NewRow();
                    nr.ItemArray = sample.ItemArray;
                    nr["num"] = n;
                    if (dt.Columns.Contains("vno")) nr["vno"] = s(sample, "prefix") + n + s(sample, "suffix");
                    if (dt.Columns.Contains("vdate")) nr["vdate"] = DBNull.Value;
                    if (dt.Columns.Contains("voucher_id")) nr["voucher_id"] = DBNull.Value;
                    dt.Rows.Add(nr);
                }
            }
        }

        /// <summary>Sales and collection summed per financial year (April to March) of the voucher date.</summary>
        private static void ModifyDataset_YearWiseSalesColletion(DataSet ds, AbMenuMaster ReportType)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !ds.Tables[0].Columns.Contains("vdate")) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, "year_name", typeof(string));
            Func<DataRow, string> fy = r =>
            {
                DateTime d = ABConvert.ToDateTime(r["vdate"]);
                int y = d.Month >= 4 ? d.Year : d.Year - 1;
                return y + "-" + ((y + 1) % 100).ToString("D2");
            };
            string party = dt.Columns.Contains("party_id") ? "party_id" : null;
            CollapseRows(dt, r => fy(r) + "|" + (party == null ? "" : ABConvert.ToString(r[party])), (t, r) => t["year_name"] = fy(r));
            AddTotalRow(dt);
        }

        /// <summary>
        /// Depreciation of each asset for the period: on the written-down value (opening plus
        /// additions less deletions) at its yearly rate, for the days of the period; closing is what
        /// is left.
        /// </summary>
        private static void ModifyDataset_DepreciationSchedule(APIExtendedData apiData, DataSet ds, AbIReportFilter filter_data)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !Has(ds.Tables[0], "opening", "rate")) return;
            DataTable dt = ds.Tables[0];
            DateTime from = ABConvert.ToDateTimeFromString(filter_data.period_from.value, "");
            DateTime to = ABConvert.ToDateTimeFromString(filter_data.period_to.value, "");
            double days = to > from ? (to - from).TotalDays + 1 : 365;
            Ensure(dt, "depreciation", typeof(double));
            Ensure(dt, "closing", typeof(double));
            foreach (DataRow dr in dt.Rows)
            {
                double basis = D(dr, "opening") + D(dr, "addition") - D(dr, "deletion");
                double dep = Math.Round(Math.Max(0, basis) * D(dr, "rate") / 100 * Math.Min(days, 366) / 365, 2);
                dr["depreciation"] = dep;
                dr["closing"] = Math.Round(basis - dep, 2);
            }
            AddTotalRow(dt);
        }

        /// <summary>Budget against actual: the variance and its share of the budget.</summary>
        private static void ModifyDataset_BudgetVsActual(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !Has(ds.Tables[0], "budget", "actual")) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, "variance", typeof(double));
            Ensure(dt, "variance_percent", typeof(double));
            foreach (DataRow dr in dt.Rows)
            {
                double budget = D(dr, "budget"), variance = budget - D(dr, "actual");
                dr["variance"] = Math.Round(variance, 2);
                dr["variance_percent"] = budget == 0 ? 0 : Math.Round(variance * 100 / budget, 2);
            }
            AddTotalRow(dt);
        }

        /// <summary>Attribute analysis: one row per attribute combination, with a total.</summary>
        private static void ModifyDataset_AttributeBasedAnalyses(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            DataTable dt = ds.Tables[0];
            string[] keys = dt.Columns.Cast<DataColumn>().Where(c => c.ColumnName.StartsWith("attribute") && c.ColumnName.EndsWith("_id")).Select(c => c.ColumnName).ToArray();
            if (keys.Length > 0) CollapseRows(dt, r => string.Join("|", keys.Select(k => ABConvert.ToString(r[k]))));
            AddTotalRow(dt);
        }

        /// <summary>Purchase register: the net of each bill (taxable and taxes less discount) and a total.</summary>
        private static void ModifyDataset_PurchaseRegisterCustom(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            DataTable dt = ds.Tables[0];
            if (dt.Columns.Contains("taxable"))
            {
                Ensure(dt, "net_amount", typeof(double));
                foreach (DataRow dr in dt.Rows)
                {
                    dr["net_amount"] = Math.Round(D(dr, "taxable") + D(dr, "igst") + D(dr, "cgst") + D(dr, "sgst") + D(dr, "cess") + D(dr, "other_charges") - D(dr, "discount"), 2);
                }
            }
            AddTotalRow(dt);
        }

        /// <summary>Outstanding bills with their age in days at the date (from the due date, else the bill date).</summary>
        private static void ModifyDataset_CustomerVendorBillwiseOutstanding(DataSet ds, AbMenuMaster ReportType, DateTime as_on)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            DataTable dt = ds.Tables[0];
            if (as_on == DateTime.MinValue || as_on == ABConvert.DBMinimumDate) as_on = DateTime.Today;
            Ensure(dt, "days", typeof(int));
            Ensure(dt, "overdue_days", typeof(int));
            foreach (DataRow dr in dt.Rows)
            {
                DateTime bill = dt.Columns.Contains("bill_date") ? ABConvert.ToDateTime(dr["bill_date"]) : as_on;
                DateTime due = dt.Columns.Contains("due_date") && dr["due_date"] != DBNull.Value ? ABConvert.ToDateTime(dr["due_date"]) : bill;
                dr["days"] = Math.Max(0, (int)(as_on.Date - bill.Date).TotalDays);
                dr["overdue_days"] = Math.Max(0, (int)(as_on.Date - due.Date).TotalDays);
            }
        }

        /// <summary>
        /// Month-wise stock trial: each item's months in order, each month opening with the last
        /// month's closing (closing = opening + received - issued).
        /// </summary>
        private static void ModifyDataset_StockTrial_Monthwise(DataSet ds, AbIReportFilter filter_data)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !Has(ds.Tables[0], "received", "issued")) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, "opening", typeof(double));
            Ensure(dt, "closing", typeof(double));
            string key = dt.Columns.Contains("item_id") ? "item_id" : "voucher_id";
            Dictionary<string, double> balance = new Dictionary<string, double>();
            foreach (DataRow dr in dt.Rows)
            {
                string k = ABConvert.ToString(dr[key]);
                double opening;
                if (!balance.TryGetValue(k, out opening)) opening = D(dr, "opening");
                dr["opening"] = opening;
                double closing = opening + D(dr, "received") - D(dr, "issued");
                dr["closing"] = Math.Round(closing, 4);
                balance[k] = closing;
            }
        }

        /// <summary>Barcodes with their balance (received less issued); zero balances left out when asked.</summary>
        private static void ModifyDataset_BarcodeRegister(APIExtendedData apiData, DataSet ds, AbIReportFilter filter_data)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !Has(ds.Tables[0], "received_qty", "issued_qty")) return;
            DataTable dt = ds.Tables[0];
            SetPending(dt, "balance_qty", "received_qty", "issued_qty");
            if (filter_data.skip_zero != null && filter_data.skip_zero.value == "1")
            {
                foreach (DataRow dr in dt.Rows.Cast<DataRow>().Where(r => D(r, "balance_qty") == 0).ToList()) dt.Rows.Remove(dr);
            }
        }

        /// <summary>
        /// The year's profit or loss as a row of its own, so both sides agree: on a balance sheet
        /// (Closing of each ledger on its own side) the assets less the liabilities, under the
        /// liabilities; on a profit and loss statement the income less the expenses, a loss as a
        /// negative net profit, a head of its own (50000000) out of the expenses' roll-up (the
        /// two-sided forms add it to the side it stands on, AddProfitInIncomeOrExpense, and lay a
        /// loss on the income side), and a row even at 0 unless zero rows are skipped: the
        /// statements by month, location and project (GetProfitLossStatementMonthWise, ...) fill
        /// each column from it by its voucher_id.
        /// </summary>
        private static void ModifyDatasetBalanceSheetForProfit(APIExtendedData apiData, AbMenuMaster ReportType, DataSet ds, AbIReportFilter filter_data)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !Has(ds.Tables[0], "Closing", "master_type", "main_parent_code", "parent_id", "voucher_id")) return;
            DataTable dt = ds.Tables[0];
            List<DataRow> ledgers = dt.Rows.Cast<DataRow>().Where(r => ABConvert.ToInt32(r["master_type"]) == AbMenuMaster.CHART_OF_ACCOUNT_LEDGER.GetHashCode()).ToList();
            Func<string, double> head = code => ledgers.Where(r => ABConvert.ToString(r["main_parent_code"]) == code).Sum(r => D(r, "Closing"));
            Func<string, DataRow> root = code => dt.Rows.Cast<DataRow>().FirstOrDefault(r => ABConvert.ToString(r["main_parent_code"]) == code && !AbValidateData.IsValidString(r["parent_id"]));
            double amount;
            string under;
            string name;
            if (root("10000000") != null || root("20000000") != null)
            {
                amount = head("20000000") - head("10000000");
                under = "10000000";
                name = amount >= 0 ? "Profit & Loss A/c (Profit)" : "Profit & Loss A/c (Loss)";
            }
            else
            {
                amount = head("30000000") - head("40000000");
                under = "40000000";
                name = "Net Profit";
            }
            DataRow parent = root(under);
            if ((Math.Round(amount, 2) == 0 && (under == "10000000" || filter_data.skip_zero.value == "1")) || parent == null) return;
            DataRow dr = dt.NewRow();
            if (dt.Columns.Contains("Name")) dr["Name"] = name;
            dr["Closing"] = Math.Round(amount, 2);
            dr["master_type"] = AbMenuMaster.CHART_OF_ACCOUNT_LEDGER.GetHashCode();
            dr["main_parent_code"] = under == "40000000" ? "50000000" : under;
            dr["parent_id"] = parent["voucher_id"];
            if (under == "40000000") { dr["Code"] = "50000000"; dr["parent_id"] = DBNull.Value; }
            dr["voucher_id"] = Guid.Empty;
            dt.Rows.Add(dr);
        }

        /// <summary>
        /// PF return, in the columns its ECR export writes: the pension fund takes the share the payroll
        /// kept for it (employer_pf_ac10, none past 58) on wages up to 15,000; the rest of the PF
        /// remitted stays with the provident fund. No total row: the export writes every row as a member.
        /// </summary>
        private static void ModifyDataset_PFReturnRegister(APIExtendedData apiData, DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !Has(ds.Tables[0], "epf_wages", "epf_contri_remmited", "employer_pf_ac10")) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, "eps_wages", typeof(double));
            Ensure(dt, "eps_contri_remmited", typeof(double));
            Ensure(dt, "epf_eps_diff", typeof(double));
            foreach (DataRow dr in dt.Rows)
            {
                double eps = Math.Round(D(dr, "employer_pf_ac10"), 0, MidpointRounding.AwayFromZero);
                dr["eps_wages"] = eps == 0 ? 0 : Math.Min(D(dr, "epf_wages"), 15000);
                dr["eps_contri_remmited"] = eps;
                dr["epf_eps_diff"] = D(dr, "epf_contri_remmited") - eps;
            }
        }

        /// <summary>The group's sales by tender, as the counter sales register by tender.</summary>
        private static void ModifyDataset_GroupSalesRegisterTenderWise(APIExtendedData apiData, DataSet ds)
        {
            ModifyDatasetPOSSalesRegisterTenderWise(ds);
        }

        /// <summary>
        /// Item movement: the share of the stock on hand (opening and received) that went out, and
        /// the item's class by it (fast above half, slow above none, else non-moving).
        /// </summary>
        private static void ModifyDataset_ItemMovementAnalysis(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !ds.Tables[0].Columns.Contains("issued")) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, "movement_percent", typeof(double));
            Ensure(dt, "movement", typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                double available = D(dr, "opening") + D(dr, "received");
                double percent = available <= 0 ? 0 : Math.Round(D(dr, "issued") * 100 / available, 2);
                dr["movement_percent"] = percent;
                dr["movement"] = percent > 50 ? "Fast Moving" : (percent > 0 ? "Slow Moving" : "Non Moving");
            }
        }

        /// <summary>Material sent for job work against what came back: the quantity still with the jobber.</summary>
        private static void ModifyDataset_MaterialIssueForJobWorkVsMaterialReceivedAfterJobWork_VoucherBased(APIExtendedData apiData, DataSet ds, AbMenuMaster ReportType)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            SetPending(ds.Tables[0], "pending_qty", "issue_qty", "receipt_qty", "consumed_qty");
        }

        /// <summary>As by voucher, the issues left with only the pending (or only the completed) ones.</summary>
        private static void ModifyDataset_MaterialIssueForJobWorkVsMaterialReceivedAfterJobWork_LinkageBased(DataSet ds, bool pending_only)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !ds.Tables[0].Columns.Contains("issue_qty")) return;
            DataTable dt = ds.Tables[0];
            SetPending(dt, "pending_qty", "issue_qty", "receipt_qty", "consumed_qty");
            foreach (DataRow dr in dt.Rows.Cast<DataRow>().Where(r => (D(r, "pending_qty") > 0) != pending_only).ToList()) dt.Rows.Remove(dr);
        }

        /// <summary>Material issued to the production floor against what came back from it.</summary>
        private static void ModifyDataset_MaterialIssueToProductionFloorVsReceipt_VoucherBased(APIExtendedData apiData, DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            SetPending(ds.Tables[0], "pending_qty", "issue_qty", "receipt_qty");
        }

        /// <summary>Production register: the value of each line (quantity at rate) and the cost per unit produced.</summary>
        private static void ModifyDataset_BOMProduction(APIExtendedData apiData, DataSet ds, List<QueryParamML> parameters)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !Has(ds.Tables[0], "qty", "rate")) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, "amount", typeof(double));
            foreach (DataRow dr in dt.Rows)
            {
                if (D(dr, "amount") == 0) dr["amount"] = Math.Round(D(dr, "qty") * D(dr, "rate"), 2);
            }
        }

        /// <summary>The CBMS view of sales bills: their dates in the Bikram Sambat calendar.</summary>
        private static void ModifyDataset_NepaliCBMSMaterializedView(APIExtendedData apiData, DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !ds.Tables[0].Columns.Contains("vdate")) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, "bill_date_nepali", typeof(string));
            Ensure(dt, "fiscal_year", typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                DateTime d = ABConvert.ToDateTime(dr["vdate"]);
                string np = ABConvert.EnglishToNepaliDateString(d);
                dr["bill_date_nepali"] = np;
                int year = ABConvert.ToInt32(np.Split('.')[0]), month = ABConvert.ToInt32(np.Split('.').Length > 1 ? np.Split('.')[1] : "0");
                int start = month >= 4 ? year : year - 1;
                dr["fiscal_year"] = start + "." + ((start + 1) % 100).ToString("D2");
            }
        }

        /// <summary>GSTR-1 HSN summary: one row per HSN/SAC, unit and rate, quantities and values summed (no total row: GSTR-1's HSN table is built from these rows).</summary>
        private static void ModifyDataset_GSTR1_HSN_SAC_SummaryOutwardSupplies(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !ds.Tables[0].Columns.Contains("hsn_code")) return;
            DataTable dt = ds.Tables[0];
            Func<DataRow, string, string> s = (r, c) => dt.Columns.Contains(c) ? ABConvert.ToString(r[c]).Trim().ToUpperInvariant() : "";
            CollapseRows(dt, r => s(r, "hsn_code") + "|" + s(r, "uqc") + "|" + s(r, "tax_rate"));
        }

        /// <summary>Sales VAT register: one row per Nepali month, every amount summed (as the purchase register is).</summary>
        private static void ModifyDataset_NepaliSalesVATMonthlyRegister(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !ds.Tables[0].Columns.Contains("vdate")) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, "month_name", typeof(string));
            Func<DataRow, string> month = r => new NepaliDate(ABConvert.ToDateTime(r["vdate"])).GetMonthName();
            CollapseRows(dt, month, (t, r) => t["month_name"] = month(r));
        }

        /// <summary>Attachment log: where each attachment can be fetched.</summary>
        private static void ModifyDataset_AttachmentLog(DataSet ds, APIExtendedData apiData)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !Has(ds.Tables[0], "vtype", "vid")) return;
            DataTable dt = ds.Tables[0];
            Ensure(dt, "attachment_url", typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                dr["attachment_url"] = FABDataService.GetAttachmentURL(apiData, (AbMenuMaster)ABConvert.ToInt32(dr["vtype"]), ABConvert.ToString(dr["vid"]),
                    FABDataService.URLType.MasterImageCase, dt.Columns.Contains("file_name") ? ABConvert.ToString(dr["file_name"]) : "");
            }
        }

        /// <summary>
        /// Day-wise tender summary: one row per day with a column per tender (the tenders' names as
        /// they come), the day's total last.
        /// </summary>
        private static void ModifyDatasetPOSDayWiseTenderSummary(DataSet ds, ABPOSDayWiseTenderSummaryOption option)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || !Has(ds.Tables[0], "vdate", "tender_name", "amount")) return;
            DataTable source = ds.Tables[0].Copy();
            DataTable dt = ds.Tables[0];
            List<string> tenders = source.Rows.Cast<DataRow>().Select(r => ABConvert.ToString(r["tender_name"])).Where(t => t != "").Distinct().OrderBy(t => t).ToList();
            foreach (string t in tenders) Ensure(dt, t, typeof(double));
            Ensure(dt, "total", typeof(double));
            dt.Rows.Clear();
            foreach (var day in source.Rows.Cast<DataRow>().GroupBy(r => ABConvert.ToDateTime(r["vdate"]).Date).OrderBy(g => g.Key))
            {
                DataRow nr = dt.NewRow();
                nr["vdate"] = day.Key;
                foreach (string t in tenders) nr[t] = day.Where(r => ABConvert.ToString(r["tender_name"]) == t).Sum(r => D(r, "amount"));
                nr["total"] = day.Sum(r => D(r, "amount"));
                nr["tender_name"] = "";
                nr["amount"] = nr["total"];
                dt.Rows.Add(nr);
            }
            AddTotalRow(dt);
        }

        /// <summary>
        /// Month-wise warehouse columns for three attributes: as for four, the fourth left empty.
        /// </summary>
        private static string ModifyDataset_StockTrial_3AttributewiseWarehouseColumnar(APIExtendedData apiData, DataSet ds, AbIReportFilter filter_data)
        {
            if (!AbValidateData.IsNotValidDataSet(ds)) Ensure(ds.Tables[0], "attribute4_id", typeof(string));
            return ModifyDataset_StockTrial_4AttributewiseWarehouseColumnar(apiData, ds, filter_data);
        }

        /// <summary>
        /// The columns the enterprise added to the report (con_report_calculative_column): each is
        /// worked out per row from its expression over the report's columns (number or text by its
        /// type); an expression that does not evaluate leaves its column empty.
        /// </summary>
        private static void AddCalculativeField(APIExtendedData apiData, AbMenuMaster ReportType, DataSet ds)
        {
            if (apiData == null || ds == null || ds.Tables.Count == 0) return;
            string error;
            DataSet dsCols = FABDataService.GetMiscParam(apiData, "select name, col_expression, col_type from con_report_calculative_column where enterprise_id = @1 and report_type = @2 order by seq",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Int, ReportType.GetHashCode()));
            if (ABConvert.IsEmptyDataSet(dsCols)) return;
            DataTable dt = ds.Tables[0];
            foreach (DataRow col in dsCols.Tables[0].Rows)
            {
                string name = ABConvert.ToString(col["name"]);
                string expression = ABConvert.ToString(col["col_expression"]);
                if (name == "" || expression == "" || dt.Columns.Contains(name)) continue;
                Type type = ABConvert.ToInt32(col["col_type"]) == ABReportGridColumnType.text.GetHashCode() ? typeof(string) : typeof(double);
                DataColumn target = dt.Columns.Add(name, type);
                DataColumn calc = null;
                try
                {
                    calc = dt.Columns.Add("__calc_" + name, type, expression);
                    foreach (DataRow dr in dt.Rows) dr[target] = dr[calc];
                }
                catch (Exception ex)
                {
                    ABLogger.LogInfo(apiData, System.Reflection.MethodBase.GetCurrentMethod(), name + ": " + ex.Message, "Report_");
                }
                finally
                {
                    if (calc != null) dt.Columns.Remove(calc);
                }
            }
        }
    }
}
