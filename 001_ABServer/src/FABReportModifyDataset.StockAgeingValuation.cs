/*
 * Reworks report datasets in place after they are loaded. It ages closing stock against receipt
 * rows, spreads outstanding bills over twelve monthly columns, and adds consumed material and
 * service cost to budget rows. It also values closing stock by the company's valuation method and
 * folds per-location valuation rows into one row per item. Each method reads the company setups
 * through ServerStatic, and most of them return early on an empty dataset. Stock valuation queries
 * et_stock once, caches the result rows per item, and for LIFO and FIFO hands each report row's
 * matching receipts to GetStockValuation.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace ABServer
{
    internal static partial class FABReportModifyDataset
    {
        /// <summary>
        /// For each stock row in table 0, finds receipts with the same item and all five attribute
        /// ids. It then uses up the closing quantity and the closing pack quantity separately
        /// against those receipts, in the order of the Receiving table. Each used portion goes to
        /// PlaceAgeing with its age in days at to_date. Example: closing 12 against receipts of 5
        /// (40 days old) and 10 (10 days old) puts 5 at 40 days and 7 at 10 days, leaving closing
        /// at 0.
        /// </summary>
        private static void ModifyDatasetStockAgeingAttributeWise(APIExtendedData apiData, DataSet ds, DateTime to_date)
        {
            if (ABConvert.IsEmptyDataSet(ds)) { return; }

            // The day limits from the general setup are passed unchanged to PlaceAgeing with every
            // placed quantity.
            List<int> ageingDays = ServerStatic.GetCompanyGeneralSetup(apiData).stock_ageing;

            // The dataset must carry a table named Receiving next to the stock rows in table 0.
            DataTable dtReceiving = ds.Tables["Receiving"];
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // All buckets are zeroed first, so a row with no matching receipt ends with zeros
                // rather than whatever it was loaded with.
                dr["AgeingDays"] = 0;
                dr["Ageing1"] = 0;
                dr["Ageing2"] = 0;
                dr["Ageing3"] = 0;
                dr["Ageing4"] = 0;
                dr["Ageing5"] = 0;
                dr["Ageing6"] = 0;
                dr["Ageing7"] = 0;

                dr["AgeingPack1"] = 0;
                dr["AgeingPack2"] = 0;
                dr["AgeingPack3"] = 0;
                dr["AgeingPack4"] = 0;
                dr["AgeingPack5"] = 0;
                dr["AgeingPack6"] = 0;
                dr["AgeingPack7"] = 0;

                // isnull turns a receipt's null attribute into Guid.Empty, so receipts without
                // that attribute are compared as the empty Guid. Without it, the null comparison
                // would drop them from every match.
                string filter = "item_id = '" + ABConvert.ToGuid(dr["item_id"]) + "'" +
                    " and isnull(attrib_id_1, '" + Guid.Empty + "') = '" + ABConvert.ToGuid(dr["attrib_id_1"]) + "'" +
                    " and isnull(attrib_id_2, '" + Guid.Empty + "') = '" + ABConvert.ToGuid(dr["attrib_id_2"]) + "'" +
                    " and isnull(attrib_id_3, '" + Guid.Empty + "') = '" + ABConvert.ToGuid(dr["attrib_id_3"]) + "'" +
                    " and isnull(attrib_id_4, '" + Guid.Empty + "') = '" + ABConvert.ToGuid(dr["attrib_id_4"]) + "'" +
                    " and isnull(attrib_id_5, '" + Guid.Empty + "') = '" + ABConvert.ToGuid(dr["attrib_id_5"]) + "' ";
                DataRow[] drReceivingTmp = dtReceiving.Select(filter);
                // With no matching receipt, the row keeps the zeroed buckets.
                if ((drReceivingTmp == null) || (drReceivingTmp.Length == 0)) { continue; }

                // Both values are running remainders; each receipt lowers them independently, so
                // quantity and pack can run out at different receipts.
                double closing = ABConvert.ToDouble(dr["closing"]);
                double closingPack = ABConvert.ToDouble(dr["closing_pack"]);

                int ageing = 0;

                foreach (DataRow drRec in drReceivingTmp)
                {
                    // Whole days from the receipt date to to_date. A receipt 30 days before
                    // to_date gives 30, and a receipt dated after to_date is clamped to 0.
                    ageing = to_date.Subtract(ABConvert.ToDateTime(drRec["vdate"])).Days;
                    if (ageing < 0) { ageing = 0; }

                    double qty = ABConvert.ToDouble(drRec["qty"]);
                    // A zero quantity skips placement for quantity only; the pack quantity of the
                    // same receipt is still checked below.
                    if (qty != 0)
                    {
                        // A receipt that fits in the remaining closing is aged whole; a larger one
                        // is aged only up to what remains, and the remainder drops to 0.
                        if (qty <= closing)
                        {
                            PlaceAgeing(dr, ageing, qty, ageingDays, false, "Ageing");
                            closing -= qty;
                        }
                        else
                        {
                            PlaceAgeing(dr, ageing, closing, ageingDays, false, "Ageing");
                            closing = 0;
                        }
                    }

                    // Pack quantities follow the same rule against closingPack and fill the
                    // AgeingPack columns instead of Ageing.
                    double packQty = ABConvert.ToDouble(drRec["pack_qty"]);
                    if (packQty != 0)
                    {
                        if (packQty <= closingPack)
                        {
                            PlaceAgeing(dr, ageing, packQty, ageingDays, false, "AgeingPack");
                            closingPack -= packQty;
                        }
                        else
                        {
                            PlaceAgeing(dr, ageing, closingPack, ageingDays, false, "AgeingPack");
                            closingPack = 0;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Same ageing walk as the attribute-wise method, but matching on item and sub item and
        /// filling only the quantity buckets. It also stops at the first receipt larger than the
        /// remaining closing. Example: closing 12 against receipts of 5, 10 and 3 places 5 and then
        /// 7, and the loop breaks, so the 3 is never looked at.
        /// </summary>
        private static void ModifyDatasetStockAgeing(APIExtendedData apiData, DataSet ds, DateTime to_date)
        {
            if (ABConvert.IsEmptyDataSet(ds)) { return; }

            List<int> ageingDays = ServerStatic.GetCompanyGeneralSetup(apiData).stock_ageing;

            DataTable dtReceiving = ds.Tables["Receiving"];
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Buckets are zeroed before matching, so rows without receipts report zeros.
                dr["AgeingDays"] = 0;
                dr["Ageing1"] = 0;
                dr["Ageing2"] = 0;
                dr["Ageing3"] = 0;
                dr["Ageing4"] = 0;
                dr["Ageing5"] = 0;
                dr["Ageing6"] = 0;
                dr["Ageing7"] = 0;

                // isnull maps a receipt with no sub item to Guid.Empty so it can still be compared
                // with the stock row's converted sub_item_id.
                string filter = "item_id = '" + ABConvert.ToGuid(dr["item_id"]) + "'" +
                    " and isnull(sub_item_id, '" + Guid.Empty + "') = '" + ABConvert.ToGuid(dr["sub_item_id"]) + "'";
                DataRow[] drReceivingTmp = dtReceiving.Select(filter);
                if ((drReceivingTmp == null) || (drReceivingTmp.Length == 0)) { continue; }

                double closing = ABConvert.ToDouble(dr["closing"]);

                int ageing = 0;

                foreach (DataRow drRec in drReceivingTmp)
                {
                    // Age is whole days to to_date, clamped to 0 for receipts dated later.
                    ageing = to_date.Subtract(ABConvert.ToDateTime(drRec["vdate"])).Days;
                    if (ageing < 0) { ageing = 0; }

                    double qty = ABConvert.ToDouble(drRec["qty"]);
                    if (qty != 0)
                    {
                        // Receipts are used in the order the Receiving table holds them; a receipt
                        // with zero quantity is passed over without placing anything.
                        if (qty <= closing)
                        {
                            PlaceAgeing(dr, ageing, qty, ageingDays, false, "Ageing");
                            closing -= qty;
                        }
                        else
                        {
                            PlaceAgeing(dr, ageing, closing, ageingDays, false, "Ageing");
                            // The remainder is used up by this partial placement, so later
                            // receipts for the row are not examined.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Optionally drops bills with a negative amount and adds debit and credit columns. It then
        /// places each bill's outstanding amount by due date into not_due, AgeingOther, or one of
        /// Ageing1 to Ageing12. Ageing1 is the as_on month and Ageing12 is eleven months earlier.
        /// The returned string holds the twelve month labels in the same order, joined by a pipe.
        /// </summary>
        private static string ModifyDatasetCustomerVendorAgeingAnalysesMonthwise_BilltoBill(APIExtendedData apiData,  AbMenuMaster ReportType, DataSet ds, bool skip_negative_bill, DateTime as_on)
        {
            if (ABConvert.IsEmptyDataSet(ds)) { return string.Empty; }
            
            if (skip_negative_bill)
            {
                // Copy keeps the schema and rows, and Rows.Clear leaves the schema, so the loop
                // refills the copy with only the kept rows.
                DataTable dt = ds.Tables[0].Copy();
                dt.Rows.Clear();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Only strictly negative bills are dropped; a zero bill amount is kept.
                    if (ABConvert.ToDouble(dr["bill_amount"]) < 0) { continue; }
                    DataRow drNew = dt.NewRow();
                    drNew.ItemArray = dr.ItemArray;
                    dt.Rows.Add(drNew);
                }
                // Clearing ds.Tables removes every table, so afterwards the dataset holds only the
                // filtered copy as table 0.
                ds.Tables.Clear();
                ds.Tables.Add(dt.Copy());
            }

            // Columns.Add throws a DuplicateNameException if table 0 already has any of these
            // names, so the dataset must arrive without them.
            ds.Tables[0].Columns.Add("bill_amount_debit", typeof(double));
            ds.Tables[0].Columns.Add("bill_amount_fc_debit", typeof(double));
            ds.Tables[0].Columns.Add("bill_amount_credit", typeof(double));
            ds.Tables[0].Columns.Add("bill_amount_fc_credit", typeof(double));
            ds.Tables[0].Columns.Add("outstanding_amount_debit", typeof(double));
            ds.Tables[0].Columns.Add("outstanding_amount_fc_debit", typeof(double));
            ds.Tables[0].Columns.Add("outstanding_amount_credit", typeof(double));
            ds.Tables[0].Columns.Add("outstanding_amount_fc_credit", typeof(double));

            // otherDate is the first day of the month after the as_on month one year back, which
            // is also the first day of the oldest monthly column. Example: as_on in month 3 of
            // year Y gives otherDate as the 1st of month 4 of year Y-1. Ageing1 is then month 3 of
            // Y and Ageing12 month 4 of Y-1.
            DateTime lastYear = as_on.AddYears(-1);
            DateTime otherDate = new DateTime(lastYear.Year, lastYear.Month, 1).AddMonths(1);
            DateTime dyn = new DateTime(as_on.Year, as_on.Month, 1);
            Dictionary<string, string> dynFields = new Dictionary<string, string>();

            string colNamesTotal = "";
            for (int i = 1; i <= 12; i++)
            {
                // Keys use yyyyMM so that a due date's month can be looked up directly to find its
                // column name.
                dynFields.Add(dyn.ToString("yyyyMM"), "Ageing" + i);
                // The labels use the month abbreviation of the current culture.
                colNamesTotal += dyn.ToString("yyyy-MMM") + "|";
                dyn = dyn.AddMonths(-1);
            }
            // The loop always adds twelve labels, so there is always a trailing pipe to remove.
            colNamesTotal = colNamesTotal.Remove(colNamesTotal.Length - 1);

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Table 0 must already have not_due, AgeingOther and Ageing1 to Ageing12; they are
                // zeroed so each row shows its amount in one column only.
                dr["not_due"] = 0;
                dr["AgeingOther"] = 0;
                dr["Ageing1"] = 0;
                dr["Ageing2"] = 0;
                dr["Ageing3"] = 0;
                dr["Ageing4"] = 0;
                dr["Ageing5"] = 0;
                dr["Ageing6"] = 0;
                dr["Ageing7"] = 0;
                dr["Ageing8"] = 0;
                dr["Ageing9"] = 0;
                dr["Ageing10"] = 0;
                dr["Ageing11"] = 0;
                dr["Ageing12"] = 0;

                DateTime billDueDate = ABConvert.ToDateTime(dr["bill_due_date"]);
                // Due after as_on counts as not due; due before otherDate falls outside the twelve
                // months. A date reaching the last branch lies between otherDate and as_on, so its
                // month is one of the twelve keys.
                if (billDueDate > as_on)
                {
                    dr["not_due"] = ABConvert.ToDouble(dr["outstanding_amount"]);
                }
                else if (billDueDate < otherDate)
                {
                    dr["AgeingOther"] = ABConvert.ToDouble(dr["outstanding_amount"]);
                }
                else
                {
                    string ag_month = billDueDate.ToString("yyyyMM");
                    if (dynFields.ContainsKey(ag_month))
                    {
                        // The bucket was just zeroed, so adding the row's outstanding amount sets
                        // it to that amount.
                        dr[dynFields[ag_month]] = ABConvert.ToDouble(dr[dynFields[ag_month]]) + ABConvert.ToDouble(dr["outstanding_amount"]);
                    }
                }
                    
                //inclusion of group if reporttype is LedgerWise report and not accountwise/userwise
                if (ReportType == AbMenuMaster.CustomerAgeingAnalysisMonthWiseBilltoBillLedgerWise ||
                    ReportType == AbMenuMaster.AgeingSundryDebtorsMonthWiseBilltoBillLedgerWise)
                {
                    // For customer and debtor ledger-wise reports, an outstanding of zero or less
                    // goes to debit as an absolute value and a positive one goes to credit.
                    // Example: -250 gives debit 250; 250 gives credit 250.
                    if (ABConvert.ToDouble(dr["outstanding_amount"]) <= 0)
                    {
                        dr["outstanding_amount_debit"] = Math.Abs(ABConvert.ToDouble(dr["outstanding_amount"]));
                        dr["outstanding_amount_fc_debit"] = Math.Abs(ABConvert.ToDouble(dr["outstanding_amount_fc"]));
                    }
                    else
                    {
                        dr["outstanding_amount_credit"] = dr["outstanding_amount"];
                        dr["outstanding_amount_fc_credit"] = dr["outstanding_amount_fc"];
                    }
                }
                else if (ReportType == AbMenuMaster.VendorAgeingDueonAnalysesMonthWiseBilltoBillLedgerWise ||
                    ReportType == AbMenuMaster.AgeingSundryCreditorsMonthWiseBilltoBillLedgerWise)
                {
                    // Vendor and creditor ledger-wise reports use the opposite sign rule. For any
                    // other report type, the eight added columns are left unset.
                    if (ABConvert.ToDouble(dr["outstanding_amount"]) >= 0)
                    {
                        dr["outstanding_amount_debit"] = dr["outstanding_amount"];
                        dr["outstanding_amount_fc_debit"] = dr["outstanding_amount_fc"];
                    }
                    else
                    {
                        dr["outstanding_amount_credit"] = Math.Abs(ABConvert.ToDouble(dr["outstanding_amount"]));
                        dr["outstanding_amount_fc_credit"] = Math.Abs(ABConvert.ToDouble(dr["outstanding_amount_fc"]));
                    }
                }
            }

            // The labels match the column order Ageing1 to Ageing12.
            return colNamesTotal;
        }

        /// <summary>
        /// Adds material and service usage to budget rows, summed per project (and per site when
        /// budget control is WithSite) from item lines priced at qty times effective_rate. It does
        /// this only when budget control is WithProject or WithSite. The company must also be an
        /// EPC project-with-site business that does not track project cost by Task. Each row takes
        /// the first cost row that matches its key.
        /// </summary>
        private static void ModifyDataset_BudgetVsActual_ProjectSite(APIExtendedData apiData, DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds)) { return; }

            AbIFinanceSetup fSetup = ServerStatic.GetCompanyFinanceSetup(apiData);
            AbICompanyGeneralSetup gSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup iSetup = ServerStatic.GetCompanyInventorySetup(apiData);

            // The checks run in order, and any failing one returns before the two usage columns
            // are added, leaving the dataset unchanged.
            if (fSetup.budget_exceed_control == ABBudgetExceedControl.No_Control ||
                           fSetup.budget_exceed_control == ABBudgetExceedControl.Display_on_Alert)
            { return; }
            if (gSetup.business_type != ABBusinessType.EPCProjectWithProjectSite) 
            { return; }

            // withSite adds site_id to the query grouping and to the row match, so both must
            // change together.
            bool withSite = fSetup.budget_exceed_control == ABBudgetExceedControl.WithSite;

            if (fSetup.budget_exceed_control != ABBudgetExceedControl.WithProject && !withSite) 
            { return; }

            if (iSetup.project_cost_tracking_based_on == ABProjectCostTrackingBasedOn.Task) { return; }

            // The usage columns are added before the cost query, so they exist even when no cost
            // row matches a project.
            ds.Tables[0].Columns.Add("material_used", typeof(double));
            ds.Tables[0].Columns.Add("service_used", typeof(double));

            DataSet ds_cost = null;
            String strCmd = "";
            string withSiteFields = "";
            if (withSite)
            {
                withSiteFields = ", ext_det.site_id ";
            }

            if (iSetup.project_cost_tracking_based_on == ABProjectCostTrackingBasedOn.Activity)
            {
                // Activity tracking sums material request lines. An item whose mode is Serviceable
                // counts as service and every other known mode as material. With the left join, a
                // line with no item record has a null mode and adds 0 to both sums.
                ds_cost = FABDataService.GetMisc(apiData, @" 
                    select ext_det.project_id " + withSiteFields + @", 
                    sum(case when mst_item.item_mode = " + AbItemMode.Serviceable.GetHashCode() + @" 
                        then det.qty * det.effective_rate else 0 end) as service_used, 
                    sum(case when mst_item.item_mode <> " + AbItemMode.Serviceable.GetHashCode() + @" 
                        then det.qty * det.effective_rate else 0 end) as material_used 
                    from tr_order_detail det 
                    left outer join mst_item on mst_item.id = det.item_id 
                    left outer join tr_document_extin_detail ext_det on ext_det.id = det.id 
                    where det.company_id = '" + apiData.company_id +
                    @"' and det.vtype = " + AbMenuMaster.ABMaterialRequest.GetHashCode() + " group by ext_det.project_id " + withSiteFields, DatabaseType.Online, out strCmd, true);
            }
            else if (iSetup.project_cost_tracking_based_on == ABProjectCostTrackingBasedOn.Workorder)
            {

                // Work order tracking runs the same sums over material site lines of the site
                // material request type.
                ds_cost = FABDataService.GetMisc(apiData, @" 
                    select ext_det.project_id " + withSiteFields + @",
                    sum(case when mst_item.item_mode = " + AbItemMode.Serviceable.GetHashCode() + @" 
                        then det.qty * det.effective_rate else 0 end) as service_used,
                    sum(case when mst_item.item_mode <> " + AbItemMode.Serviceable.GetHashCode() + @" 
                        then det.qty * det.effective_rate else 0 end) as material_used 
                    from tr_material_site_detail det 
                    left outer join mst_item on mst_item.id = det.item_id 
                    left outer join tr_document_extin_detail ext_det on ext_det.id = det.id 
                    where det.company_id = '" + apiData.company_id +
                    @"' and det.vtype = " + AbMenuMaster.ABMaterialRequestSite.GetHashCode() + " group by ext_det.project_id " + withSiteFields, DatabaseType.Online, out strCmd, true);

            }

            if (AbValidateData.IsNotValidDataSet(ds_cost)) { return; }

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Project and site are matched through their string form. Grouping yields one cost
                // row per key, so only the first match is read.
                string filter = "project_id = '" + ABConvert.ToString(dr["project_id"]) + "'";
                if (withSite)
                {
                    filter = filter + " and site_id = '" + ABConvert.ToString(dr["site_id"]) + "'";
                }
                DataRow[] tmpDataRows = ds_cost.Tables[0].Select(filter);
                if (tmpDataRows == null || tmpDataRows.Length == 0) { continue; }

                dr["material_used"] = tmpDataRows[0]["material_used"];
                dr["service_used"] = tmpDataRows[0]["service_used"];
            }
        }

        /// <summary>
        /// Adds rate and amount, plus a nested detail table when chk_misc_1 is ticked, then queries
        /// et_stock up to period_to according to the valuation method. Each report row then gets
        /// the query rows for its item, narrowed to its location and warehouse. Weighted and moving
        /// average take the grouped rate times closing_stk_qty. LIFO and FIFO hand the matching
        /// receipt lines to GetStockValuation.
        /// </summary>
        private static void ModifyDatasetStockValuationNew(APIExtendedData apiData, DataSet ds, AbMenuMaster ReportType, AbIReportFilter filter_data)
        {
            bool extraCost = ABConvert.ToBool(filter_data.chk_misc_1.value);

            // Columns are added before the empty check, so callers get the same schema even for an
            // empty result.
            ds.Tables[0].Columns.Add("rate", typeof(double));
            ds.Tables[0].Columns.Add("amount", typeof(double));

            if (extraCost)
            {
                ds.Tables[0].Columns.Add("detail", typeof(DataTable));
            }

            if (ABConvert.IsEmptyDataSet(ds)) { return; }

            AbIInventorySetup iSetup = ServerStatic.GetCompanyInventorySetup(apiData);
            AbICompanyGeneralSetup gSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIFinanceSetup fSetup = ServerStatic.GetCompanyFinanceSetup(apiData);
            bool withSubItem = iSetup.sub_item != ABSubItem.None;
            withSubItem = false;
            // withLocation and withWarehouse decide both the grouped query fields and the per-row
            // filter below, so the two places stay in step.
            bool withLocation = gSetup.is_multi_location &&
                (iSetup.stock_valuation_level == ABStockValuationLevel.Item ||
                iSetup.stock_valuation_level == ABStockValuationLevel.ItemLocation);
            bool withWarehouse = iSetup.manage_warehouse_option != ABWarehouseOption.None &&
                (iSetup.stock_valuation_level == ABStockValuationLevel.Item ||
                iSetup.stock_valuation_level == ABStockValuationLevel.ItemWarehouse);

            // Extra cost is applied only when an attribute is configured for it and the
            // ImportPurchase default ledger is set.
            ABAttributeBasedExtraCost abec = iSetup.attribute_based_extra_cost;
            Guid gl_id = ABConvert.ToGuid(fSetup.GetDefaultLedger(ABDefaultLedger.ImportPurchase).id);
            bool extraCostEnforce = abec != ABAttributeBasedExtraCost.None && gl_id != Guid.Empty;

            String strCmd = "";
            DataSet ds_stock = null;

            // Stock up to and including this day is read; the query compares vdate with it
            // formatted as yyyy-MM-dd.
            DateTime to_date = ABConvert.ToDateTimeFromString(filter_data.period_to.value, "");

            string mainQry = "";
            string strFields1 = "";
            string strFields2 = "";
            List<string> refFields = new List<string> { "item_id", "sub_item_id", "branch_id", "warehouse_id" };

            string strFilter = "";
            // Each helper returns an AND clause or nothing, so strFilter is a string of conditions
            // appended after the fixed WHERE terms.
            strFilter += FABReportService.AddFilter(apiData, ReportType, filter_data.location, " And st.branch_ID IN ({0}) ");
            strFilter += FABReportService.AddFilter(apiData, ReportType, filter_data.warehouse, " And st.warehouse_id IN ({0}) ");
            strFilter += FABReportService.AddFilter(apiData, ReportType, filter_data.sub_item, " And st.sub_item_id IN ({0})");
            strFilter += FABReportService.AddFilterItemMaster(apiData, ReportType, filter_data, "mst_item");
            // Cancelled documents are left out, as from the balances valued (Rpt_StockValuationNew_ItemBalanceLocationWarehouseWise).
            strFilter += DataAccess.NotCancelled("st", "et_stock");

            // Unless the setup allows it, sales return entries are left out of every valuation
            // method.
            if (!iSetup.allow_salesreturn_in_stockval)
            {
                strFilter = strFilter + " and st.vtype not in (" + AbMenuMaster.ABSalesReturn.GetHashCode() + ") ";
            }

            // strFields1 carries the select list with aliases and strFields2 the same columns for
            // GROUP BY; an edit to one needs the same edit to the other.
            if (withSubItem)
            {
                strFields1 = ",st.sub_item_id,mst_sub_item.name as sub_item_name";
                strFields2 = ",st.sub_item_id,mst_sub_item.name";
            }

            if (withLocation & withWarehouse)
            {
                strFields1 = strFields1 + ", st.branch_id, st.warehouse_id,mst_location.name as branch_name, mst_warehouse.name as warehouse_name";
                strFields2 = strFields2 + ", st.branch_id, st.warehouse_id,mst_location.name, mst_warehouse.name";
            }
            else if (withLocation)
            {
                strFields1 = strFields1 + ", st.branch_id,mst_location.name as branch_name";
                strFields2 = strFields2 + ", st.branch_id,mst_location.name";
            }
            else if (withWarehouse)
            {
                strFields1 = strFields1 + ", st.warehouse_id, mst_warehouse.name as warehouse_name";
                strFields2 = strFields2 + ", st.warehouse_id, mst_warehouse.name";
            }

            if (iSetup.stock_valuation_method == ABStockValuationMethod.WeightedAverage)
            {
                //Note: do not include Closing Stock in below strCmd for CFX remote connection flat on off.
                mainQry += (@" select st.item_id " + strFields1 + @",  sum(qty * cost_price) / sum(qty) as rate, sum(qty * cost_price) as amount 
                        from et_stock st 
                        left outer join mst_location on mst_location.id = st.branch_id 
                        left outer join mst_warehouse on mst_warehouse.id = st.warehouse_id 
                        left outer join mst_item on mst_item.id = st.item_id 
                        left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id 
                        where st.enterprise_id = '" + apiData.enterprise_id + @"' 
                        and st.company_id = '" + apiData.company_id + @"' 
                        and vdate <= '" + to_date.ToString("yyyy-MM-dd") + @"' 
                        and ri_tag = 0 " + strFilter + @" Group By st.item_id" + strFields2 + @"");

                ds_stock = FABDataService.GetMisc(apiData, mainQry, DatabaseType.Online, out strCmd, true);
            }
            else if (iSetup.stock_valuation_method == ABStockValuationMethod.MovingAverage)
            {
                // Moving average counts receipts as positive and every other ri_tag as negative.
                // Example: receive 10 at 5 and issue 4 at 5 gives (50 - 20) / (10 - 4) = 5.
                mainQry += (@" select st.item_id " + strFields1 + @",  sum(case when ri_tag = 0 then qty * cost_price else -qty * cost_price end) / sum(case when ri_tag = 0 then qty else -qty end) as rate, sum(case when ri_tag = 0 then qty * cost_price else -qty * cost_price end) as amount 
                        from et_stock st 
                        left outer join mst_location on mst_location.id = st.branch_id 
                        left outer join mst_warehouse on mst_warehouse.id = st.warehouse_id 
                        left outer join mst_item on mst_item.id = st.item_id 
                        left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id 
                        where st.enterprise_id = '" + apiData.enterprise_id + @"' 
                        and st.company_id = '" + apiData.company_id + @"' 
                        and vdate <= '" + to_date.ToString("yyyy-MM-dd") + @"' " + strFilter +
                        @" Group By st.item_id" + strFields2 + @"");

                ds_stock = FABDataService.GetMisc(apiData, mainQry, DatabaseType.Online, out strCmd, true);
            }
            else if (iSetup.stock_valuation_method == ABStockValuationMethod.LIFO || 
                iSetup.stock_valuation_method == ABStockValuationMethod.FIFO)
            {
                // LIFO and FIFO read individual receipt lines rather than grouped totals, because
                // GetStockValuation has to use them up one by one.
                mainQry += @" select st.item_id, st.sub_item_id, st.branch_id, mst_location.name as branch_name, 
                        st.warehouse_id, mst_warehouse.name as warehouse_name, 
                        st.vdate, st.vno, st.effective_rate, st.qty ";
                if (extraCostEnforce)
                {
                    // When the invoice carries the attribute, extra_cost is the debit-minus-credit
                    // total of transactions with the same attribute id, leaving out the
                    // ImportPurchase ledger. Otherwise extra_cost is 0. The column names are built
                    // from the attribute setting's number.
                    mainQry += @" ,inv.bill_value, det.amount as item_value,
                        (case when inv.ledger_attribute" + abec.GetHashCode() + @"_id is null then 0 else 
                        (select sum(case when tm.debit_credit = 0 then tm.amount else -tm.amount end) 
                        from et_transaction_master 
                        tm where tm.company_id = '" + apiData.company_id + @"'
                        and tm.attribute" + abec.GetHashCode() + @"_id is not null and tm.attribute" + abec.GetHashCode() + @"_id = inv.ledger_attribute" + abec.GetHashCode() + @"_id 
                        and tm.gl_id <> '" + gl_id + @"') end) as extra_cost ";
                }

                // ifnull maps a null approval status to 0, so only lines with status 1 take part.
                mainQry = mainQry + @"
                        from et_stock st 
                        left outer join mst_location on mst_location.id = st.branch_id 
                        left outer join mst_warehouse on mst_warehouse.id = st.warehouse_id 
                        left outer join mst_item on mst_item.id = st.item_id 
                        left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id 
                        left outer join tr_invoice_detail det on det.id = st.detail_id 
                        left outer join tr_invoice inv on inv.id = det.vid 
                        where st.enterprise_id = '" + apiData.enterprise_id + @"' 
                        and st.company_id = '" + apiData.company_id +
                        @"' and st.vdate <= '" + to_date.ToString("yyyy-MM-dd") + @"' " +
                        @" and ri_tag = 0 " +
                        @" and ifnull(st.approval_status, 0) = 1 " + strFilter;

                // The per-row Select below sorts the cached rows again with the same keys, and
                // that sort is the order GetStockValuation uses them in.
                if (iSetup.stock_valuation_method == ABStockValuationMethod.LIFO)
                {
                    mainQry += @" Order By vdate, vno ";
                }
                else if (iSetup.stock_valuation_method == ABStockValuationMethod.FIFO)
                {
                    mainQry += @" Order By vdate desc, vno desc ";
                }

                ds_stock = FABDataService.GetMisc(apiData, mainQry, DatabaseType.Online, out strCmd, true);
            }

            if (AbValidateData.IsNotValidDataSet(ds_stock)) { return; }

            // Every location and warehouse row of an item reuses that item's rows, so ds_stock is
            // filtered once per item.
            Dictionary<string, DataTable> Cache = new Dictionary<string, DataTable>();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Each row is valued inside its own try, so an exception stops work on that row
                // only and the loop goes on.
                try
                {
                    string item_id = ABConvert.ToString(dr["item_id"]);
                    DataTable dtTmp = null;
                    if (Cache.ContainsKey(item_id))
                    {
                        dtTmp = Cache[item_id];
                    }
                    else
                    {
                        DataRow[] drsTmp = null;

                        drsTmp = ds_stock.Tables[0].Select("item_id = '" + ABConvert.ToString(dr["item_id"]) + "'");

                        // An item with no stock rows is not cached, leaving rate and amount of
                        // that report row unset.
                        if (drsTmp == null || drsTmp.Length == 0) { continue; }

                        dtTmp = ABConvert.ToDataTable(drsTmp);
                        Cache.Add(item_id, dtTmp);
                    }

                    DataRow[] rows = null;

                    // 1=1 lets each dimension clause be appended with a leading and.
                    string strFltr = " 1=1 ";

                    if (withSubItem)
                    {
                        strFltr = strFltr + " and sub_item_id = '" + ABConvert.ToString(dr["sub_item_id"]) + "'";
                    }

                    if (withLocation & withWarehouse)
                    {
                        strFltr = strFltr + " and branch_id = '" + ABConvert.ToString(dr["branch_id"]) + "'";
                        strFltr = strFltr + " and warehouse_id = '" + ABConvert.ToString(dr["warehouse_id"]) + "'";
                    }
                    else if (withLocation)
                    {
                        strFltr = strFltr + " and branch_id = '" + ABConvert.ToString(dr["branch_id"]) + "'";
                    }
                    else if (withWarehouse)
                    {
                        strFltr = strFltr + " and warehouse_id = '" + ABConvert.ToString(dr["warehouse_id"]) + "'";
                    }

                    string strSort = "";
                    if (iSetup.stock_valuation_method == ABStockValuationMethod.LIFO)
                    {
                        strSort = "vdate, vno";
                    }
                    else if (iSetup.stock_valuation_method == ABStockValuationMethod.FIFO)
                    {
                        strSort = "vdate desc, vno desc";
                    }

                    // For the averages strSort stays empty, and grouping gives one row per
                    // dimension key, so only rows[0] is read.
                    rows = dtTmp.Select(strFltr, strSort);

                    if (rows == null || rows.Length == 0) { continue; }

                    if ((iSetup.stock_valuation_method == ABStockValuationMethod.WeightedAverage) ||
                        (iSetup.stock_valuation_method == ABStockValuationMethod.MovingAverage))
                    {
                        // Amount comes from the report's closing quantity, not the query's amount.
                        // Example: rate 6.5 with closing 12 gives 78.
                        dr["rate"] = ABConvert.ToDouble(rows[0]["rate"]);
                        dr["amount"] = ABConvert.ToDouble(dr["closing_stk_qty"]) * ABConvert.ToDouble(rows[0]["rate"]);

                        // The matched rows become the detail table after their reference id
                        // columns are removed.
                        DataTable dt = ABConvert.ToDataTable(rows);
                        foreach (string str in refFields)
                        {
                            if (dt.Columns.Contains(str))
                            {
                                dt.Columns.Remove(str);
                            }
                        }
                        if (extraCost)
                        {
                            dr["detail"] = dt;
                        }
                    }
                    else
                    {
                        // GetStockValuation writes amount and rate onto dr, and the detail table
                        // when extraCost is set.
                        GetStockValuation(dr, ABConvert.ToDouble(dr["closing_stk_qty"]), rows, extraCostEnforce, extraCost);
                    }

                }
                catch (Exception)
                {

                }
            }

        }
        
        /// <summary>
        /// Folds per-location and per-warehouse valuation rows into one row per item and skips the
        /// work when valuation is by location and warehouse. The new row sums amount, closing
        /// quantity and pack quantity, and takes rate as total amount over total quantity. Example:
        /// 10 at amount 50 and 30 at amount 210 give 40, 260 and 6.5. With WithDetail, the
        /// per-location lines are attached as a nested table.
        /// </summary>
        private static void ModifyDatasetStockValuationNew_ItemSummary(APIExtendedData apiData, DataSet ds, bool WithDetail)
        {
            AbIInventorySetup iSetup = ServerStatic.GetCompanyInventorySetup(apiData);
            if (iSetup.stock_valuation_level == ABStockValuationLevel.LocationWarehouse) { return; }

            AbICompanyGeneralSetup gSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            bool withSubItem = iSetup.sub_item != ABSubItem.None;
            withSubItem = false;
            bool withLocation = gSetup.is_multi_location &&
                (iSetup.stock_valuation_level == ABStockValuationLevel.Item ||
                iSetup.stock_valuation_level == ABStockValuationLevel.ItemLocation);
            bool withWarehouse = iSetup.manage_warehouse_option != ABWarehouseOption.None &&
                (iSetup.stock_valuation_level == ABStockValuationLevel.Item ||
                iSetup.stock_valuation_level == ABStockValuationLevel.ItemWarehouse);

            // The copy is taken before columns are removed, so dt keeps location and warehouse
            // values for the detail lines while table 0 loses them.
            DataTable dt = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();

            //in full summary report location & warehouse fields dont have  any scope. so remove them.
            List<string> colNames=new List<string>();
            colNames.Add("location_name");
            colNames.Add("warehouse_name");
            colNames.Add("branch_id");
            colNames.Add("warehouse_id");

            foreach (string str in colNames)
            {
                if (ds.Tables[0].Columns.Contains(str))
                {
                    ds.Tables[0].Columns.Remove(str);
                }
            }

            // Stores each item's filter text once it has been folded, so later rows of the same
            // item are skipped.
            List<string> newRows = new List<string>();

            foreach (DataRow dr in dt.Rows)
            {

                string key = "item_id = '" + ABConvert.ToString(dr["item_id"]) + "'";
                if (withSubItem)
                {
                    key = key + " and sub_item_id = '" + ABConvert.ToString(dr["sub_item_id"]) + "'";
                }

                if (newRows.Contains(key)) { continue; }

                newRows.Add(key);

                // The selection always includes dr itself, and the descriptive fields are taken
                // from the first row met for the item.
                DataRow[] dr1 = dt.Select(key);

                if (dr1 != null && dr1.Length != 0)
                {
                    DataRow drNew = ds.Tables[0].NewRow();
                    drNew["group_name"] = dr["group_name"];
                    drNew["category_name"] = dr["category_name"];
                    drNew["item_type"] = dr["item_type"];
                    drNew["item_name"] = dr["item_name"];
                    drNew["item_code"] = dr["item_code"];
                    drNew["sales_description"] = dr["sales_description"];
                    drNew["barcode"] = dr["barcode"];
                    drNew["rack_box"] = dr["rack_box"];
                    drNew["rate_per"] = dr["rate_per"];
                    drNew["stock_vs_pack"] = dr["stock_vs_pack"];

                    DataTable detailTable = null;
                    if (WithDetail)
                    {
                        detailTable = dr["detail"] as DataTable;
                    }

                    DataTable dtNew = new DataTable();
                    if (withLocation) { dtNew.Columns.Add("location_name"); }
                    if (withWarehouse) { dtNew.Columns.Add("warehouse_name"); }
                    // One line per location or warehouse row, holding that row's quantity, rate
                    // and amount.
                    dtNew.Columns.Add("qty", typeof(double));
                    dtNew.Columns.Add("rate", typeof(double));
                    dtNew.Columns.Add("amount", typeof(double));
                    if (WithDetail) { dtNew.Columns.Add("sub_detail", typeof(DataTable)); }

                    double sumAmount = 0;
                    double sumQty = 0;
                    double sumPack = 0;

                    foreach (DataRow drDetail in dr1)
                    {
                        sumAmount += ABConvert.ToDouble(drDetail["amount"]);
                        sumQty += ABConvert.ToDouble(drDetail["closing_stk_qty"]);
                        sumPack += ABConvert.ToDouble(drDetail["closing_pack_qty"]);

                        DataRow drD = dtNew.NewRow();
                        if (withLocation) { drD["location_name"] = drDetail["location_name"]; }
                        if (withWarehouse) { drD["warehouse_name"] = drDetail["warehouse_name"]; }
                        drD["qty"] = ABConvert.ToDouble(drDetail["closing_stk_qty"]);
                        drD["rate"] = ABConvert.ToDouble(drDetail["rate"]);
                        drD["amount"] = ABConvert.ToDouble(drDetail["amount"]);
                        // Every location line of an item gets the detail table of its own row.
                        if (WithDetail) { drD["sub_detail"] = drDetail["detail"] as DataTable; }
                        dtNew.Rows.Add(drD);
                    }

                    drNew["amount"] = sumAmount;
                    drNew["closing_stk_qty"] = sumQty;
                    drNew["closing_pack_qty"] = sumPack;

                    // Double division does not throw, so a total quantity of zero leaves rate as
                    // NaN or infinity.
                    drNew["rate"] = sumAmount / sumQty;
                    if (WithDetail)
                    {
                        // With WithDetail set, table 0 must already have a detail column to hold
                        // the nested table.
                        drNew["detail"] = dtNew;
                    }

                    ds.Tables[0].Rows.Add(drNew);
                }
            }

        }

        /// <summary>
        /// Walks the stock receipts in the order given (oldest first for LIFO, newest first for
        /// FIFO) and consumes them until ItemBalance is covered. Example: balance 15 against
        /// receipts 10 at 5 and 8 at 6 gives 10*5 + 5*6 = 80, so the rate is 80 / 15 = 5.33.
        /// </summary>
        private static void GetStockValuation(DataRow dr, double ItemBalance, DataRow[] dsStock, bool WithExtraCost, bool WithDetail)
        {
            // qtyToCount is the balance still to be covered, and netvalue the value built up so
            // far.
            double netvalue = 0;
            double qtyToCount = ItemBalance;

            int countDataRow = dsStock.Length;

            // dstmp keeps the schema of the input rows and collects only the receipts actually
            // used.
            DataTable dstmp = ABConvert.ToDataTable(dsStock);
            dstmp.Rows.Clear();

            for (int i = 0; i < countDataRow; i++)
            {
                // A zero or negative balance uses nothing, leaving amount 0 and rate 0 divided by
                // that balance.
                if (qtyToCount <= 0) { break; }
                DataRow dr1 = dsStock[i];
                double qty = ABConvert.ToDouble(dr1["qty"]);
                double rate = ABConvert.ToDouble(dr1["effective_rate"]);

                // Adds the receipt's share of invoice extra cost per unit. Example: extra_cost
                // 100, item_value 400, bill_value 1000 and qty 20 add 100 * 400 / 1000 / 20 = 2 to
                // the rate.
                if (WithExtraCost && (ABConvert.ToDouble(dr1["bill_value"]) != 0) && qty != 0)
                {
                    rate = rate + (ABConvert.ToDouble(dr1["extra_cost"]) * ABConvert.ToDouble(dr1["item_value"]) 
                        / ABConvert.ToDouble(dr1["bill_value"]) / qty);
                }

                // A receipt within the remaining balance is used whole.
                if (qty <= qtyToCount)
                {
                    netvalue += (qty * rate);
                    DataRow d1 = dstmp.NewRow();
                    d1.ItemArray = dr1.ItemArray;
                    dstmp.Rows.Add(d1);
                    qtyToCount -= qty;
                }
                else
                {
                    netvalue += (qtyToCount * rate);
                    // The partial quantity is written into the passed-in row before it is copied,
                    // so the detail line shows only the used part. The row's own table also keeps
                    // the reduced qty.
                    dr1["qty"] = qtyToCount;
                    DataRow d1 = dstmp.NewRow();
                    d1.ItemArray = dr1.ItemArray;
                    dstmp.Rows.Add(d1);
                    qtyToCount = 0;
                    break;
                }
            }

            // The rate is spread over the full balance even if the receipts cover less. Example:
            // balance 20 against receipts worth 80 for 15 units gives rate 4.
            dr["amount"] = netvalue;
            dr["rate"] = netvalue / ItemBalance;

            // The reference ids are removed so the detail table shows receipt data only.
            List<string> refFields = new List<string> { "item_id", "sub_item_id", "branch_id", "warehouse_id" };
            foreach (string str in refFields)
            {
                if (dstmp.Columns.Contains(str))
                {
                    dstmp.Columns.Remove(str);
                }
            }

            if (WithDetail)
            {
                // The detail column must exist on dr's table when WithDetail is set.
                dr["detail"] = dstmp;
            }
        }
    }
}
