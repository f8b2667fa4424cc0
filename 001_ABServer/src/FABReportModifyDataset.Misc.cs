/*
 * Reworks report datasets in place after their queries run. Each private static method takes a
 * DataSet whose first table holds the raw rows and adds derived columns. It then either fills
 * those columns row by row, or copies the table, clears it and re-adds reshaped rows. Several
 * methods group rows under composite string keys, held in a list or dictionary, so each group is
 * handled once. Some methods run further queries through FABDataService.GetMisc and merge the
 * results in by matching keys. The methods share no state; all results land in the DataSet passed
 * in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;
using System.ServiceModel.Web;
using ABServer;
using System.Web;
using RestSharp;

namespace ABServer
{
    static partial class FABReportModifyDataset
    {
        #region Modify Dataset
        /// <summary>
        /// Splits bill-level landed costs down to each line in proportion to its amount, then
        /// derives totals and a per-unit cost. For example, amount 200 on a bill_amount of 1000
        /// gives ratio 0.2, so freight 50 becomes 10 on that row.
        /// </summary>
        private static void ModifyDataset_ConsignmentWiseProductCosting(DataSet ds)
        {
            // Returns without change when AbValidateData.IsNotValidDataSet rejects the dataset, so
            // the column adds below never run on it.
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            // These columns are new, but the charge columns below already exist and are
            // overwritten with the line's share.
            ds.Tables[0].Columns.Add("net_basic", typeof(decimal));
            ds.Tables[0].Columns.Add("total_addnl", typeof(decimal));
            ds.Tables[0].Columns.Add("total_non_addnl", typeof(decimal));
            ds.Tables[0].Columns.Add("net_amount", typeof(decimal));
            ds.Tables[0].Columns.Add("cost_rate", typeof(decimal));
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                row["net_basic"] = ABConvert.ToDouble(row["amount"]) + ABConvert.ToDouble(row["misc_total"]);
                // The ratio is the line's share of the bill. A bill_amount of zero is not checked
                // here.
                var ratio = ABConvert.ToDouble(row["amount"]) / ABConvert.ToDouble(row["bill_amount"]);
                row["import_duty"] = ABConvert.ToDouble(row["import_duty"]) * ratio;
                row["freight"] = ABConvert.ToDouble(row["freight"]) * ratio;
                row["insurance"] = ABConvert.ToDouble(row["insurance"]) * ratio;
                row["pur_handling"] = ABConvert.ToDouble(row["pur_handling"]) * ratio;
                row["pur_documentation"] = ABConvert.ToDouble(row["pur_documentation"]) * ratio;
                row["pur_bank_charges"] = ABConvert.ToDouble(row["pur_bank_charges"]) * ratio;
                row["custom_expense"] = ABConvert.ToDouble(row["custom_expense"]) * ratio;
                row["loading"] = ABConvert.ToDouble(row["loading"]) * ratio;
                row["other_expense"] = ABConvert.ToDouble(row["other_expense"]) * ratio;

                // This runs after the apportioning above, so the total adds the already-scaled
                // values rather than the bill-level ones.
                row["total_addnl"] =
                    ABConvert.ToDouble(row["import_duty"]) +
                    ABConvert.ToDouble(row["freight"]) +
                    ABConvert.ToDouble(row["insurance"]) +
                    ABConvert.ToDouble(row["pur_handling"]) +
                    ABConvert.ToDouble(row["pur_documentation"]) +
                    ABConvert.ToDouble(row["pur_bank_charges"]) +
                    ABConvert.ToDouble(row["custom_expense"]) +
                    ABConvert.ToDouble(row["loading"]) +
                    ABConvert.ToDouble(row["other_expense"]);
                // Always zero, so net_amount equals net_basic plus total_addnl.
                row["total_non_addnl"] = 0;
                row["net_amount"] = ABConvert.ToDouble(row["net_basic"]) + ABConvert.ToDouble(row["total_addnl"]) + ABConvert.ToDouble(row["total_non_addnl"]);
                // When qty is zero, cost_rate is left unset (DBNull) rather than divided.
                if (ABConvert.ToDouble(row["qty"]) != 0)
                    row["cost_rate"] = ABConvert.ToDouble(row["net_amount"]) / ABConvert.ToDouble(row["qty"]);
            }
        }
        /// <summary>
        /// Pivots one row per employee per day into one row per employee with columns Day1 to
        /// Day31. Each day cell holds a text summary of times and status, and present_count holds
        /// the days with both punches.
        /// </summary>
        private static void ModifyDataset_AttendanceRegisterForMonth(DataSet ds, AbIReportFilter filter_data)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            ds.Tables[0].Columns.Add("present_count", typeof(int));
            // All 31 day columns are added whatever the month's length. Days with no input row
            // stay empty. DaysInMonth is computed below but not used to limit them.
            for (int j = 1; j <= 31; j++)
            {
                ds.Tables[0].Columns.Add("Day" + j);
            }
            List<string> listEmpId = new List<string>();
            var month = ABConvert.ToInt32(filter_data.month.value);
            var DaysInMonth = DateTime.DaysInMonth(ABConvert.ToInt32(filter_data.year.value), month);
            // Rows are read from a copy because the original table is cleared and refilled with
            // pivoted rows.
            DataTable dtNew = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();
            foreach (DataRow row in dtNew.Rows)
            {
                string emp_id = ABConvert.ToString(row["emp_id"]);
                // Only the first row seen for an employee starts an output row. Its fields seed
                // the pivoted row, and later rows for the same emp_id are reached through the
                // Select below.
                if (listEmpId.Contains(emp_id) == false)
                {
                    listEmpId.Add(emp_id);
                    // The emp_id is placed in quotes inside the filter expression, so a value
                    // holding a quote would break the filter.
                    DataRow[] allDays = dtNew.Select("emp_id = '" + emp_id + "'");
                    DataRow row2 = ds.Tables[0].NewRow();
                    row2.ItemArray = row.ItemArray;
                    int PresentCount = 0;
                    foreach (DataRow dr in allDays)
                    {
                        int forDay = ABConvert.ToInt32(dr["for_day"]);
                        DateTime in_time = ABConvert.ToDateTime(dr["in_time"]);
                        DateTime out_time = ABConvert.ToDateTime(dr["out_time"]);
                        AbPayDayType daytype = (AbPayDayType)ABConvert.ToInt32(dr["day_type"]);
                        AbPayAttendenceType AttendenceType = (AbPayAttendenceType)ABConvert.ToInt32(dr["attendence_type"]);
                        string finalstring = "";
                        // Times equal to ABConvert.DBMinimumDate count as not punched. For
                        // example, in 09:05 and out 18:00 give "09:05 - 18:00", and only out 18:00
                        // gives "Missing - 18:00".
                        if (in_time != ABConvert.DBMinimumDate) finalstring += in_time.ToString("HH:mm");
                        else if (out_time != ABConvert.DBMinimumDate) finalstring += "Missing";

                        if (out_time != ABConvert.DBMinimumDate) finalstring += " - " + out_time.ToString("HH:mm");
                        else if (in_time != ABConvert.DBMinimumDate) finalstring += " - Missing";

                        // A day counts as present only when both punches exist. A single punch
                        // shows "Missing" but does not add to PresentCount.
                        if (in_time != ABConvert.DBMinimumDate && out_time != ABConvert.DBMinimumDate) PresentCount++;

                        // Day type wins over attendance type: the Absent, UnPaidLeave and Leave
                        // labels are only checked when the day is neither an off day nor a working
                        // day.
                        if (daytype == AbPayDayType.OffDay)
                        {
                            finalstring += " - Off";
                        }
                        else if (daytype == AbPayDayType.WorkingDay)
                        {
                            // Late-in and early-out together produce one combined "LI/EO" tag
                            // instead of two separate tags.
                            if (ABConvert.ToInt32(dr["late_in_minute"]) != 0 && ABConvert.ToInt32(dr["early_out_minute"]) != 0)
                            {
                                finalstring += " - LI/EO";
                            }
                            else if (ABConvert.ToInt32(dr["late_in_minute"]) != 0)
                            {
                                finalstring += " - LI";
                            }
                            else if (ABConvert.ToInt32(dr["early_out_minute"]) != 0)
                            {
                                finalstring += " - EO";
                            }
                        }
                        else if (AttendenceType == AbPayAttendenceType.Absent)
                        {
                            finalstring += " - AB";
                        }
                        else if (AttendenceType == AbPayAttendenceType.UnPaidLeave)
                        {
                            finalstring += " - UL";
                        }
                        else if (AttendenceType == AbPayAttendenceType.Leave)
                        {
                            finalstring += " - Leave";
                        }

                        // Point tags are added after any status tag. For example, late_in_points 2
                        // appends " - LI Pt(2)".
                        if (ABConvert.ToInt32(dr["late_in_points"]) != 0)
                        {
                            finalstring += " - LI Pt(" + ABConvert.ToInt32(dr["late_in_points"]) + ")";
                        }
                        if (ABConvert.ToInt32(dr["early_out_points"]) != 0)
                        {
                            finalstring += " - EO Pt(" + ABConvert.ToInt32(dr["early_out_points"]) + ")";
                        }
                        var unpaidLeaveTyp = (AbPayUnpaidLeaveType)ABConvert.ToInt32(dr["unpaid_leave_type"]);
                        if (unpaidLeaveTyp == AbPayUnpaidLeaveType.ByAttendence)
                        {
                            finalstring += " - UL Type: AB";
                        }
                        else if (unpaidLeaveTyp == AbPayUnpaidLeaveType.ByLiEo)
                        {
                            finalstring += " - UL Type: LI/EO";
                        }
                        else if (unpaidLeaveTyp == AbPayUnpaidLeaveType.ByLeave)
                        {
                            finalstring += " - UL Type: Leave";
                        }
                        else if (unpaidLeaveTyp == AbPayUnpaidLeaveType.ByCount)
                        {
                            finalstring += " - UL Type: Suppress WO";
                        }
                        // When there were no punches the text starts with " - ". Trimming spaces
                        // and leading dashes turns " - Off" into "Off". A second row for the same
                        // day overwrites the first.
                        row2["Day" + forDay] = finalstring.Trim().TrimStart('-').Trim();
                    }
                    row2["present_count"] = PresentCount;
                    ds.Tables[0].Rows.Add(row2);
                }
            }
        }
        /// <summary>
        /// Estimates a purchase requirement per item by blending current-period and previous-year
        /// usage, adding pending sales orders, and subtracting pending purchase orders and closing
        /// stock. It also sets stock_value to valuation_rate times closing.
        /// </summary>
        private static void ModifyDataset_MaterialReqPlanningCustom(AbIReportFilter filter_data, DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            ds.Tables[0].Columns.Add("requirement", typeof(decimal));
            ds.Tables[0].Columns.Add("stock_value", typeof(decimal));

            // The weight comes from a free-text filter with single quotes stripped, and is clamped
            // to the range 0 to 1. The remainder goes to previous-year sales, so the two weights
            // always sum to 1.
            var with_percent = ABConvert.ToDouble(ABConvert.ToString(filter_data.txt_misc_1.value).Replace("'", ""));
            if (with_percent < 0)
                with_percent = 0;
            else if (with_percent > 1)
                with_percent = 1;
            var without_percent = 1 - with_percent;

            var fromDate = ABConvert.ToDateTimeFromString(filter_data.period_from.value, "");
            var toDate = ABConvert.ToDateTimeFromString(filter_data.period_to.value, "");
            // When the checkbox value is 1, sales_fy replaces during_issue as the current-period
            // usage.
            var MonthlySale = ABConvert.ToInt32(filter_data.chk_misc_1.value) == 1;

            // Period length in whole days. A period starting and ending on the same day gives 0,
            // and that divisor is not checked below.
            var totalDays = Math.Round(toDate.Subtract(fromDate).TotalDays, 0);
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                var Req = 0.0;
                var During_issue = MonthlySale ? ABConvert.ToDouble(row["sales_fy"]) : ABConvert.ToDouble(row["during_issue"]);
                // Example: weight 0.6, usage 300 over 90 days, and prior-year sales 730 give
                // 0.6*300*45/90 = 90 plus 0.4*730*45/365 = 36. Adding pending_so 10 and
                // subtracting pending_po 20 and closing 50 gives 66.
                Req = (with_percent * During_issue * 45.0 / totalDays) + (without_percent * ABConvert.ToDouble(row["sales_prev_fy"]) * 45.0 / 365.0) + ABConvert.ToDouble(row["pending_so"]) - ABConvert.ToDouble(row["pending_po"]) - ABConvert.ToDouble(row["closing"]);
                // A negative result is kept; only the rounding to two places is applied.
                row["requirement"] = Math.Round(Req, 2);
                row["stock_value"] = ABConvert.ToDouble(row["valuation_rate"]) * ABConvert.ToDouble(row["closing"]);
            }

        }
        /// <summary>
        /// Pairs each inward serial-number row with the outward rows that share its item and three
        /// serial values. The sale details go into extra columns on a copy of the purchase row.
        /// When sold_only is true, purchases with no sale are dropped.
        /// </summary>
        private static void ModifyDataset_SerialNoInwardVsOutward(APIExtendedData apiData, DataSet ds, bool sold_only)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            ds.Tables[0].Columns.Add("out_party_name");
            ds.Tables[0].Columns.Add("sales_no");
            ds.Tables[0].Columns.Add("sales_date", typeof(DateTime));
            ds.Tables[0].Columns.Add("sales_rate", typeof(double));
            ds.Tables[0].Columns.Add("sales_amount", typeof(double));

            // Inward and outward rows both come from the source table. It is copied before
            // clearing, and only purchase-based rows are written back, so outward rows never
            // appear on their own.
            DataTable dtNew = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();

            // ri_tag 0 marks inward and 1 marks outward. Sales use the purchase_* columns for
            // their own document fields, which is why those names are read as sale data below.
            DataRow[] purchases = dtNew.Select("ri_tag = 0", "purchase_date,purchase_no");
            DataRow[] sales = dtNew.Select("ri_tag = 1", "purchase_date,purchase_no");
            var dicSales = new Dictionary<string, List<DataRow>>();
            foreach (DataRow s in sales)
            {
                // The key joins item_id and value_1..3 with "|". All sales with the same key are
                // gathered in date and number order.
                var str = ABConvert.ToString(s["item_id"]) + "|" + ABConvert.ToString(s["value_1"]) + "|" + ABConvert.ToString(s["value_2"]) + "|" + ABConvert.ToString(s["value_3"]);
                if (dicSales.ContainsKey(str) == false)
                    dicSales.Add(str, new List<DataRow>());
                dicSales[str].Add(s);
            }

            foreach (DataRow p in purchases)
            {
                var str = ABConvert.ToString(p["item_id"]) + "|" + ABConvert.ToString(p["value_1"]) + "|" + ABConvert.ToString(p["value_2"]) + "|" + ABConvert.ToString(p["value_3"]);
                if (sold_only == true && dicSales.ContainsKey(str) == false)
                    continue;
                // The purchase row is added first. The first matching sale then fills it, and each
                // further sale gets a fresh copy. For example, two sales for one serial give two
                // rows with identical purchase data and different sale columns.
                DataRow newRow = ds.Tables[0].NewRow();
                newRow.ItemArray = p.ItemArray;
                ds.Tables[0].Rows.Add(newRow);
                if (dicSales.ContainsKey(str))
                {
                    for (int i = 0; i < dicSales[str].Count; i++)
                    {
                        if (i > 0)
                        {
                            newRow = ds.Tables[0].NewRow();
                            newRow.ItemArray = p.ItemArray;
                            ds.Tables[0].Rows.Add(newRow);
                        }
                        DataRow s = dicSales[str][i];
                        newRow["out_party_name"] = s["party_name"];
                        newRow["sales_no"] = s["purchase_no"];
                        newRow["sales_date"] = s["purchase_date"];
                        newRow["sales_rate"] = s["purchase_rate"];
                        newRow["sales_amount"] = s["purchase_amount"];
                    }
                }
            }
        }
        /// <summary>
        /// Sets pending_value to effective_rate times pending_qty. The column must already exist in
        /// the query result, since it is not added here.
        /// </summary>
        private static void ModifyDataset_PendingOrder(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                row["pending_value"] = ABConvert.ToDouble(row["effective_rate"]) * ABConvert.ToDouble(row["pending_qty"]);
            }
        }
        /// <summary>
        /// Finds vouchers whose date goes backwards compared with the previous voucher number in
        /// the same series. For each break, it outputs the earlier voucher together with the number
        /// and date of the one that follows it.
        /// </summary>
        private static void ModifyDataset_MismatchReport_VoucherNoMismatch(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;

            ds.Tables[0].Columns.Add("voucher_heading");
            ds.Tables[0].Columns.Add("next_vno");
            ds.Tables[0].Columns.Add("next_vdate", typeof(DateTime));

            // The table is cleared after copying, so the result holds only mismatch rows, not the
            // full voucher list.
            DataTable dtNew = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();
            List<string> lstVoucherTypes = new List<string>();
            foreach (DataRow row in dtNew.Rows)
            {
                // A series is identified by vtype, suffix and prefix. The filter string also
                // serves as the de-duplication key, so each series is scanned once.
                var strFilter = "vtype = " + ABConvert.ToInt32(row["vtype"]) + " and suffix = '" + ABConvert.ToString(row["suffix"]) + "' and prefix = '" + ABConvert.ToString(row["prefix"]) + "'";
                if (lstVoucherTypes.Contains(strFilter) == false)
                {
                    lstVoucherTypes.Add(strFilter);
                    // Sorting by num and then vdate lets adjacent pairs be compared. For example,
                    // num 10 dated the 5th followed by num 11 dated the 3rd yields one row for 10
                    // with next_vno taken from 11.
                    DataRow[] allRows = dtNew.Select(strFilter, "num, vdate");
                    // A series with a single voucher produces no pairs and no output.
                    for (int j = 0; j < allRows.Length - 1; j++)
                    {
                        DataRow row1 = allRows[j];
                        DataRow row2 = allRows[j + 1];
                        if (ABConvert.ToDateTime(row2["vdate"]) < ABConvert.ToDateTime(row1["vdate"]))
                        {
                            DataRow newRow = ds.Tables[0].NewRow();
                            newRow.ItemArray = row1.ItemArray;
                            // The voucher heading is the AbMenuMaster enum name for the vtype with
                            // the "Et_" prefix removed.
                            newRow["voucher_heading"] = ((AbMenuMaster)ABConvert.ToInt32(row["vtype"])).ToString().Replace("Et_", "");
                            newRow["next_vno"] = row2["vno"];
                            newRow["next_vdate"] = row2["vdate"];
                            ds.Tables[0].Rows.Add(newRow);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Expands project order lines into material lines and merges duplicates. Lines with a BOQ
        /// are split into their BOQ items, or expanded as BOMs through
        /// FABDataService.AddBOMInProjectMRP. Lines with a BOM are expanded, and the rest are
        /// copied as is. The rows are then consolidated by item, sub-item, project, work order,
        /// site and stage.
        /// </summary>
        private static void ModifyDataset_ProjectMRP(APIExtendedData apiData, DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            DataTable dtNew = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();
            List<string> listOrderDetails = new List<string>();
            // The inventory setup is fetched once and passed to every BOM expansion instead of
            // being fetched per call.
            AbIInventorySetup CompanyInventorySetup = ServerStatic.GetCompanyInventorySetup(apiData);
            foreach (DataRow row in dtNew.Rows)
            {
                string order_detail_id = ABConvert.ToString(row["order_detail_id"]);
                // Each order_detail_id is processed only on its first row. For BOQ lines the other
                // rows are reached through the Select below.
                if (listOrderDetails.Contains(order_detail_id) == false)
                {
                    listOrderDetails.Add(order_detail_id);
                    // A BOQ takes precedence over bom_master_id when both are set.
                    if (ABConvert.ToGuid(row["boq_id"]) != Guid.Empty)
                    {
                        DataRow[] allRows = dtNew.Select("order_detail_id = '" + order_detail_id + "'");
                        foreach (DataRow row3 in allRows)
                        {
                            if (ABConvert.ToGuid((row3["boq_bom_master_id"])) != Guid.Empty)
                            {
                                // The group's first row, not row3, is passed as the template row
                                // to the BOM expansion, along with the BOQ entry's BOM id.
                                FABDataService.AddBOMInProjectMRP(apiData, ABConvert.ToGuid((row3["boq_bom_master_id"])), ds, row, 0, CompanyInventorySetup);
                            }
                            else
                            {
                                DataRow row2 = ds.Tables[0].NewRow();
                                row2.ItemArray = row3.ItemArray;
                                // A BOQ entry with no BOM keeps the order row's other fields but
                                // replaces the item and qty with the BOQ's own.
                                row2["item_id"] = row3["boq_item_id"];
                                row2["item_name"] = row3["boq_item_name"];
                                row2["qty"] = row3["boq_qty"];
                                ds.Tables[0].Rows.Add(row2);
                            }
                        }
                    }
                    else if (ABConvert.ToGuid(row["bom_master_id"]) != Guid.Empty)
                    {
                        FABDataService.AddBOMInProjectMRP(apiData, ABConvert.ToGuid(row["bom_master_id"]), ds, row, 0, CompanyInventorySetup);
                    }
                    else
                    {
                        DataRow row2 = ds.Tables[0].NewRow();
                        row2.ItemArray = row.ItemArray;
                        // Plain lines are costed from stock_val. For example, qty 4 at stock_val
                        // 25 gives cost_amount 100.
                        row2["cost_price"] = row["stock_val"];
                        row2["cost_amount"] = ABConvert.ToDouble(row["qty"]) * ABConvert.ToDouble(row["stock_val"]);
                        ds.Tables[0].Rows.Add(row2);
                    }
                }
            }
            // Merged rows are built with NewRow but kept detached in the dictionary. This lets the
            // table be enumerated here without rows being added to it mid-loop.
            var dicRows = new Dictionary<string, DataRow>();
            foreach (DataRow row3 in ds.Tables[0].Rows)
            {

                string key = ABConvert.ToString(row3["item_id"]) + "|" + ABConvert.ToString(row3["sub_item_id"]) + "|" + ABConvert.ToString(row3["project_id"]) + "|" + ABConvert.ToString(row3["work_order_id"]) + "|" + ABConvert.ToString(row3["site_id"]) + "|" + ABConvert.ToString(row3["stage_id"]);
                if (dicRows.ContainsKey(key) == false)
                {
                    DataRow newrow = ds.Tables[0].NewRow();
                    newrow.ItemArray = row3.ItemArray;
                    dicRows.Add(key, newrow);
                }
                else
                {
                    // Duplicates add up qty and cost_amount, and cost_price becomes the weighted
                    // average. For example, 2 at 100 plus 3 at 160 gives qty 5, amount 260 and
                    // price 52. A key seen only once keeps its original cost_price.
                    dicRows[key]["qty"] = ABConvert.ToDouble(dicRows[key]["qty"]) + ABConvert.ToDouble(row3["qty"]);
                    dicRows[key]["cost_amount"] = ABConvert.ToDouble(dicRows[key]["cost_amount"]) + ABConvert.ToDouble(row3["cost_amount"]);
                    if (ABConvert.ToDouble(dicRows[key]["qty"]) != 0)
                        dicRows[key]["cost_price"] = ABConvert.ToDouble(dicRows[key]["cost_amount"]) / ABConvert.ToDouble(dicRows[key]["qty"]);
                }
            }
            // The original rows are cleared and the merged detached rows are attached in their
            // place, one per key.
            ds.Tables[0].Rows.Clear();
            foreach (var key in dicRows.Keys)
            {
                ds.Tables[0].Rows.Add(dicRows[key]);
            }
        }
        /// <summary>
        /// Fills mapping_code on item rows with every mapping name and code pair for that item,
        /// joined as "name = code" separated by commas. This only happens when the service runs in
        /// MDB data mode; otherwise the method returns unchanged.
        /// </summary>
        private static void ModifyDataset_ItemMaster(APIExtendedData apiData, DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            if (offlineparameters.isMDBDataModeforService() == false) return;

            string SQL = "";
            String strOuter = " ";
            strOuter = "select map.item_id, map_master.name, map.mapping_code  from mst_item_mapping_code map  left outer join mst_mapping_code_master map_master on map_master.id = map.map_master_id  where map.enterprise_id = '" + apiData.enterprise_id + "' ";
            DataSet dsmap = FABDataService.GetMisc(apiData, strOuter, DatabaseType.Online, out SQL, true);
            if (AbValidateData.IsNotValidDataSet(dsmap) == false)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // The item rows carry the item id in voucher_id, which is matched against
                    // item_id in the mapping result.
                    DataRow[] rows = dsmap.Tables[0].Select("item_id = '" + ABConvert.ToString(row["voucher_id"]) + "'");
                    if (rows != null && rows.Length > 0)
                    {
                        var map = "";
                        foreach (DataRow row2 in rows)
                        {
                            map += ABConvert.ToString(row2["name"]) + " = " + ABConvert.ToString(row2["mapping_code"]) + ",";
                        }
                        // The trailing comma is removed. Items with no mapping keep whatever
                        // mapping_code they already had.
                        row["mapping_code"] = map.TrimEnd(',');
                    }
                }
            }
        }

        /// <summary>
        /// Adds profit_per as profit divided by purchase_value times 100. For example, profit 25 on
        /// 200 gives 12.5. Rows with zero purchase_value are left null.
        /// </summary>
        private static void ModifyDataset_LocationMonthWiseProfitability(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            ds.Tables[0].Columns.Add("profit_per", typeof(double));
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (ABConvert.ToDouble(row["purchase_value"]) != 0)
                    row["profit_per"] = (ABConvert.ToDouble(row["profit"]) / ABConvert.ToDouble(row["purchase_value"])) * 100;
            }
        }
        /// <summary>
        /// Adds a running message balance in row order: Debit rows subtract message_count and all
        /// other rows add it. The result therefore depends on the order in which the query returns
        /// rows.
        /// </summary>
        private static void ModifyDataset_SMSLog(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds)) return;
            ds.Tables[0].Columns.Add("balance", typeof(double));

            int bal = 0;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // Only the exact text "Debit" subtracts; any other value, including empty, adds.
                if (ABConvert.ToString(row["debit_credit"]) == "Debit")
                    bal -= ABConvert.ToInt32(row["message_count"]);
                else
                    bal += ABConvert.ToInt32(row["message_count"]);
                row["balance"] = bal;
            }
        }
        /// <summary>
        /// Adds pending-quotation quantities and stock figures to a sales order pending report.
        /// Rows are matched by location_name and barcode, and any quotation item not already
        /// present is appended. It then computes the pack quantity still needed after stock, never
        /// below zero.
        /// </summary>
        private static void ModifyDataset_GroupPendingDisp(APIExtendedData apiData, DataSet dsOrder)
        {
            // The extra columns are added only when dsOrder has a table. The rest of the method
            // writes to dsOrder.Tables[0] without repeating that check.
            if (dsOrder != null && dsOrder.Tables.Count > 0)
            {
                dsOrder.Tables[0].Columns.Add("pending_disp_qty", typeof(double));
                dsOrder.Tables[0].Columns.Add("pending_disp_pack_qty", typeof(double));
                dsOrder.Tables[0].Columns.Add("stock_qty", typeof(double));
                dsOrder.Tables[0].Columns.Add("stock_pack_qty", typeof(double));
                dsOrder.Tables[0].Columns.Add("required_pack_qty", typeof(double));
                dsOrder.Tables[0].Columns.Add("packing_material");
                dsOrder.Tables[0].Columns.Add("packing_material_stock", typeof(double));
            }

            string SQL = "";
            // Sums, per item and location, enquiry/quotation detail quantities not yet linked to
            // sales orders. Closed documents and fully linked lines are excluded. In the pack
            // figure, linked qty is divided by stock_vs_pack, with 0 or null treated as 1.
            DataSet ds = FABDataService.GetMisc(apiData, "select item_name,branch_id, location_name, barcode, item_id, sum(pending_qty) as pending_qty, sum(pending_pack_qty) as pending_pack_qty  from("
                                                       + "  select inv.branch_id, mst_location.name as location_name, mst_item.barcode, mst_item.name as item_name, inv_det.item_id,"
                                                       + "  inv_det.qty - ifnull((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = inv_det.id and linkage.vtype = " + AbMenuMaster.Et_SalesOrder.GetHashCode() + "),0) as pending_qty,"
                                                       + "  inv_det.pack_qty - ifnull((select sum((linkage.qty/(case when ifnull(mst_item.stock_vs_pack, 1) = 0 then 1 else ifnull(mst_item.stock_vs_pack, 1) end))) from tr_linkage linkage where linkage.parent_detail_id = inv_det.id and linkage.vtype = " + AbMenuMaster.Et_SalesOrder.GetHashCode() + "),0) as pending_pack_qty"
                                                       + "  from tr_invoice inv "
                                                       + "  LEFT OUTER JOIN mst_location ON mst_location.id = inv.branch_id "
                                                       + "  left outer join tr_invoice_detail inv_det on inv_det.vid = inv.id "
                                                       + "  left outer join mst_item on mst_item.id = inv_det.item_id "
                                                       + "  where inv.enterprise_id = '" + apiData.enterprise_id + "' and inv.company_id = '" + apiData.company_id + "' and inv.vtype = " + AbMenuMaster.Et_EnquiryAndQuotation.GetHashCode() + " and ifnull(inv.document_status, 0) not in (" + AbDocumentStatus.Close.GetHashCode() + ")"
                                                       + "  and inv_det.qty - ifnull((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = inv_det.id and linkage.vtype = " + AbMenuMaster.Et_SalesOrder.GetHashCode() + "),0) > 0 "
                                                       + "  ) As A "
                                                       + "  Group By item_name,branch_id, location_name, barcode, item_id ", DatabaseType.Online, out SQL, true);
            if (AbValidateData.IsNotValidDataSet(ds)) return;

            var is_dsOrderExists = (AbValidateData.IsNotValidDataSet(dsOrder) == false);
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                DataRow row2 = null;
                if (is_dsOrderExists == true)
                {
                    // Order rows are matched on location name and barcode text. The first match
                    // receives the quotation figures; with no match, an empty row is appended.
                    DataRow[] rows = dsOrder.Tables[0].Select("location_name = '" + ABConvert.ToString(row["location_name"]) + "' and barcode = '" + ABConvert.ToString(row["barcode"]) + "'");
                    if (rows != null && rows.Length > 0)
                    {
                        row2 = rows[0];
                    }
                    else
                    {
                        row2 = dsOrder.Tables[0].NewRow();
                        dsOrder.Tables[0].Rows.Add(row2);
                    }
                }
                else
                {
                    row2 = dsOrder.Tables[0].NewRow();
                    dsOrder.Tables[0].Rows.Add(row2);
                }

                // Identity fields are copied only when the order row has them blank, so existing
                // order values are not overwritten.
                if (string.IsNullOrWhiteSpace(ABConvert.ToString(row2["barcode"])))
                    row2["barcode"] = row["barcode"];
                if (string.IsNullOrWhiteSpace(ABConvert.ToString(row2["location_name"])))
                    row2["location_name"] = row["location_name"];
                if (string.IsNullOrWhiteSpace(ABConvert.ToString(row2["item_name"])))
                    row2["item_name"] = row["item_name"];

                row2["pending_disp_qty"] = ABConvert.ToDouble(row["pending_qty"]);
                row2["pending_disp_pack_qty"] = ABConvert.ToDouble(row["pending_pack_qty"]);
            }

            // Net stock per barcode, salt and location counts ri_tag 0 as inward and every other
            // ri_tag as outward, for approval_status 1 only. packing_material_stock is the net
            // stock at the same location of the item whose code equals this item's salt, and is
            // only computed when salt is not blank.
            DataSet dsStock = FABDataService.GetMisc(apiData, " Select A.*, (select sum(case when ri_tag = 0 then qty else -qty end) " +
                                                              " from et_stock st "
                                                              + "  LEFT OUTER JOIN mst_location ON mst_location.id = st.branch_id "
                                                              + "  left outer join mst_item on mst_item.id = st.item_id "
                                                              + "  where ifnull(A.salt,'')<>'' and st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' and st.approval_status IN (1) "
                                                              + "  and mst_location.name = A.location_name "
                                                              + "  and mst_item.code = A.salt "
                                                              + "  ) as packing_material_stock "
                                                              + "  From ("
                                                              + "  Select mst_item.barcode, mst_item.salt, mst_location.name as location_name, "
                                                              + "  sum(case when ri_tag = 0 then qty else -qty end) as stock_qty, "
                                                              + "  sum(case when ri_tag = 0 then pack_qty else -pack_qty end) as stock_pack_qty "
                                                              + "  from et_stock st "
                                                              + "  LEFT OUTER JOIN mst_location ON mst_location.id = st.branch_id "
                                                              + "  left outer join mst_item on mst_item.id = st.item_id "
                                                              + "  where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' and st.approval_status IN (1) "
                                                              + "  Group By mst_item.barcode, mst_item.salt, mst_location.name "
                                                              + "  ) As A ", DatabaseType.Online, out SQL, true);
            if (AbValidateData.IsNotValidDataSet(dsStock) == false)
            {
                foreach (DataRow row in dsOrder.Tables[0].Rows)
                {
                    // Every dsOrder row is looked up here, including those appended from
                    // quotations above.
                    DataRow[] rows = dsStock.Tables[0].Select("location_name = '" + ABConvert.ToString(row["location_name"]) + "' and barcode = '" + ABConvert.ToString(row["barcode"]) + "'");
                    if (rows != null && rows.Length > 0)
                    {
                        row["stock_qty"] = ABConvert.ToDouble(rows[0]["stock_qty"]);
                        row["stock_pack_qty"] = ABConvert.ToDouble(rows[0]["stock_pack_qty"]);
                        // Required packs equal pending order packs plus pending quotation packs
                        // minus stock packs. For example, 10 + 5 - 12 = 3.
                        row["required_pack_qty"] = ABConvert.ToDouble(row["pending_pack_qty"]) + ABConvert.ToDouble(row["pending_disp_pack_qty"]) - ABConvert.ToDouble(row["stock_pack_qty"]);
                        row["packing_material"] = ABConvert.ToString(rows[0]["salt"]);
                        row["packing_material_stock"] = ABConvert.ToDouble(rows[0]["packing_material_stock"]);
                    }
                    else
                    {
                        row["stock_qty"] = 0;
                        row["stock_pack_qty"] = 0;
                        // With no stock row, stock_pack_qty was just set to 0, so the requirement
                        // is the two pending figures added together.
                        row["required_pack_qty"] = ABConvert.ToDouble(row["pending_pack_qty"]) + ABConvert.ToDouble(row["pending_disp_pack_qty"]) - ABConvert.ToDouble(row["stock_pack_qty"]);
                        row["packing_material"] = "";
                        row["packing_material_stock"] = 0;
                    }

                    // A stock surplus would make the requirement negative, so it is floored at
                    // zero. For example, 10 + 0 - 20 = -10 becomes 0.
                    if (ABConvert.ToDouble(row["required_pack_qty"]) < 0)
                    {
                        row["required_pack_qty"] = 0;
                    }
                }
            }
        }

        #endregion  
    }
}
