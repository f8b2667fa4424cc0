/*
 * Reshapes report result sets in place: each method reads the rows of the DataSet's first table,
 * clears them and writes back regrouped or derived rows, so callers see the changed ds rather than
 * a return value. The raw-material requisition summary is the longest path. It merges pending
 * sales-order lines into one row per finished item and expands each through bill-of-materials
 * data. It then sums raw-material needs and nets them against stock, pending purchase orders,
 * pending requisitions and minimum levels, escaping every id it puts into SQL with EscapeSqlText.
 * The pending sales-order summary merges lines per item and sub-item, and the profit and loss
 * method lays ledger rows out in two sides, main_parent_code 40000000 and 30000000, with padding
 * and totals.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;

namespace ABServer
{
    internal static partial class FABReportModifyDataset
    {
        #region Requisition Report

        /// <summary>
        /// Changes ds.Tables[0] in two passes: first one row per finished item, then, after
        /// clearing, one row per raw material still to be requested. Rows are keyed by text joined
        /// with '|' and read back with Split('|'), so each field keeps its position in the key.
        /// </summary>
        private static void ModifyDataset_PendingSalesOrderRMRequisitionSummary(APIExtendedData apiData, DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return;
            }
            // Order-level columns are dropped because rows are about to be merged per item; Vno
            // stays until the grouping loop has read it.
            ds.Tables[0].Columns.Remove("order_id");
            ds.Tables[0].Columns.Remove("order_amount");
            ds.Tables[0].Columns.Remove("detail_id");
            ds.Tables[0].Columns.Remove("Location");
            ds.Tables[0].Columns.Remove("vdate");
            ds.Tables[0].Columns.Remove("Ord_Ref_no");
            ds.Tables[0].Columns.Remove("Ord_Ref_Date");
            ds.Tables[0].Columns.Remove("delivery_date");
            ds.Tables[0].Columns.Remove("Party");
            ds.Tables[0].Columns.Remove("Sequence");
            ds.Tables[0].Columns.Remove("sales_man");
            ds.Tables[0].Columns.Add("description");
            ds.Tables[0].Columns.Add("finish_item_code");

            string base_currency = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;

            // Grouped by item id, sub-item id, item name, item code and sub-item name together, so
            // rows with the same ids but different names stay apart.
            Dictionary<string, RMInfo> finish_item = new Dictionary<string, RMInfo>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string fItemKey = ABConvert.ToGuid(dr["item_id"]) + "|" + ABConvert.ToGuid(dr["sub_item_id"]) + "|" + ABConvert.ToString(dr["item_name"]) + "|" + ABConvert.ToString(dr["item_code"]) + "|" + ABConvert.ToString(dr["sub_item_name"]);
                RMInfo rInfo;
                // Stock and minimum level come from the first row of a group; later rows only add
                // to quantities and text.
                if (finish_item.ContainsKey(fItemKey) == false)
                {
                    rInfo = new RMInfo();
                    rInfo.Qty = 0;
                    rInfo.StockQty = ABConvert.ToDouble(dr["stock_qty"]);
                    rInfo.MinLevel = ABConvert.ToDouble(dr["minimum_level"]);
                    finish_item.Add(fItemKey, rInfo);
                }
                // Example: two lines of one item, pending_qty 3 at rate 10 and 2 at rate 10.5,
                // give Qty 5, Pending_Order_Value 51, two description lines with amounts 30 and
                // 21, and the item code twice in FinishItemCode.
                finish_item[fItemKey].Qty += ABConvert.ToDouble(dr["pending_qty"]);
                finish_item[fItemKey].Pending_Order_Value += (ABConvert.ToDouble(dr["pending_qty"]) * ABConvert.ToDouble(dr["rate"]));
                finish_item[fItemKey].Description += "# " + ABConvert.ToString(dr["Vno"]) + ",  Item: " + ABConvert.ToString(dr["item_name"]) + ",  Qty: " + ABConvert.ToDouble(dr["pending_qty"])+",  Amt: "+Math.Round((ABConvert.ToDouble(dr["pending_qty"]) * ABConvert.ToDouble(dr["rate"])),2) + Environment.NewLine;
                finish_item[fItemKey].FinishItemCode += (ABConvert.ToString(dr["item_code"]) + ", " + Environment.NewLine);
            }
            // Vno goes only after the loop has read it; the old rows are cleared so the grouped
            // ones replace them.
            ds.Tables[0].Columns.Remove("Vno");
            ds.Tables[0].Rows.Clear();
            foreach (string key in finish_item.Keys)
            {
                // Groups whose pending quantities sum to zero or less are left out.
                if (finish_item[key].Qty > 0)
                {
                    DataRow newRow = ds.Tables[0].NewRow();
                    newRow["item_id"] = (key.Split('|')[0]);
                    newRow["sub_item_id"] = (key.Split('|')[1]);
                    newRow["item_name"] = (key.Split('|')[2]);
                    newRow["item_code"] = (key.Split('|')[3]);
                    newRow["sub_item_name"] = (key.Split('|')[4]);
                    newRow["minimum_level"] = (finish_item[key].MinLevel);
                    newRow["stock_qty"] = (finish_item[key].StockQty);
                    newRow["pending_qty"] = (finish_item[key].Qty);
                    newRow["description"] = (finish_item[key].Description);
                    newRow["finish_item_code"] = (finish_item[key].FinishItemCode);
                    // Merged rows get an empty voucher_id and ZoomType 0 rather than the values of
                    // any one order line.
                    newRow["voucher_id"] = (Guid.Empty);
                    newRow["ZoomType"] = (0);
                    ds.Tables[0].Rows.Add(newRow);
                }
            }

            string errorMsg = "";
            // Loads every BOM line of the enterprise and company with the raw item's name, code,
            // udf1 to udf5 and minimum level, plus bal_qty, a stock balance where ri_tag 0 rows
            // add qty and all others subtract it. The Query holds two forms of the statement: CASE
            // WHEN with escaping for mdbMode false, and IIF with parenthesised joins for mdbMode
            // true.
            DataSet dsBOM = FABDataService.GetMisc(apiData, new Query(" select tr_bom.finish_item_id, tr_bom.finish_qty, tr_bom.rm_item_id, rm_item.name as rm_item_name, rm_item.code as rm_item_code, rm_item.udf1 as rm_item_master_udf1, rm_item.udf2 as rm_item_master_udf2, rm_item.udf3 as rm_item_master_udf3, rm_item.udf4 as rm_item_master_udf4, rm_item.udf5 as rm_item_master_udf5, rm_item.minimum_level as rm_item_min_level, tr_bom.rm_sub_item_id, rm_sub_item.name as rm_sub_item_name, tr_bom.rm_qty, 0.1 as req_qty,  (select sum(case when ri_tag = 0 then qty else -qty end) from et_stock where enterprise_id = '" + EscapeSqlText(apiData.enterprise_id, false) + "' and company_id = '" + EscapeSqlText(apiData.company_id, false) + "' and item_id = tr_bom.rm_item_id) as bal_qty  from tr_bom  left outer join mst_item rm_item on rm_item.id = tr_bom.rm_item_id  left outer join mst_sub_item rm_sub_item on rm_sub_item.id = tr_bom.rm_sub_item_id  where tr_bom.enterprise_id = '" + EscapeSqlText(apiData.enterprise_id, false) + "' and tr_bom.company_id = '" + EscapeSqlText(apiData.company_id, false) + "' ", " select tr_bom.finish_item_id, tr_bom.finish_qty, tr_bom.rm_item_id, rm_item.name as rm_item_name, rm_item.code as rm_item_code, rm_item.udf1 as rm_item_master_udf1, rm_item.udf2 as rm_item_master_udf2, rm_item.udf3 as rm_item_master_udf3, rm_item.udf4 as rm_item_master_udf4, rm_item.udf5 as rm_item_master_udf5, rm_item.minimum_level as rm_item_min_level, tr_bom.rm_sub_item_id, rm_sub_item.name as rm_sub_item_name, tr_bom.rm_qty, 0.1 as req_qty,  (select sum(iif(ri_tag = 0, qty, -qty)) from et_stock where enterprise_id = '" + EscapeSqlText(apiData.enterprise_id, true) + "' and company_id = '" + EscapeSqlText(apiData.company_id, true) + "' and item_id = tr_bom.rm_item_id) as bal_qty  from ((tr_bom  left outer join mst_item rm_item on rm_item.id = tr_bom.rm_item_id)  left outer join mst_sub_item rm_sub_item on rm_sub_item.id = tr_bom.rm_sub_item_id)  where tr_bom.enterprise_id = '" + EscapeSqlText(apiData.enterprise_id, true) + "' and tr_bom.company_id = '" + EscapeSqlText(apiData.company_id, true) + "' "), DatabaseType.Online, out errorMsg, true);

            #region Pending PO and Req Data

            string sqlCmd = string.Empty;
            AbMenuMaster abVType = AbMenuMaster.None;
            // abVType is the voucher type whose tr_linkage rows count as taken from a purchase
            // order: purchase requisition if its setup names the purchase order as parent, else
            // material requisition if that does, else None.
            if (ServerStatic.GetDocumentSetup(apiData, AbMenuMaster.rPurchaseRequisition).parent_document == AbMenuMaster.sPurchaseOrder.GetHashCode())
            {
                abVType = AbMenuMaster.rPurchaseRequisition;
            }
            else if (ServerStatic.GetDocumentSetup(apiData, AbMenuMaster.rMaterialRequisition).parent_document == AbMenuMaster.sPurchaseOrder.GetHashCode())
            {
                abVType = AbMenuMaster.rMaterialRequisition;
            }
            // The two forms differ in turning a missing linkage sum into 0, ifnull versus val,
            // with the escaping flag to match.
            if (offlineparameters.isMDBDataModeforService() == false) 
            {
                sqlCmd = @" Select det.item_id, det.sub_item_id, mst_item.minimum_level,  det.qty - ifnull((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = det.id and linkage.vtype = " + abVType.GetHashCode() + @"),0) as pending_qty   From tr_order_detail det LEFT OUTER JOIN mst_item on mst_item.id = det.item_id  where det.enterprise_id = '" + EscapeSqlText(apiData.enterprise_id, false) + "' and det.company_id = '" + EscapeSqlText(apiData.company_id, false) + "' and det.vtype = " + AbMenuMaster.sPurchaseOrder.GetHashCode();
            }
            else
            {
                sqlCmd = @" Select det.item_id, det.sub_item_id, mst_item.minimum_level,  det.qty - val((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = det.id and linkage.vtype = " + abVType.GetHashCode() + @"),0) as pending_qty   From tr_order_detail det LEFT OUTER JOIN mst_item on mst_item.id = det.item_id  where det.enterprise_id = '" + EscapeSqlText(apiData.enterprise_id, true) + "' and det.company_id = '" + EscapeSqlText(apiData.company_id, true) + "' and det.vtype = " + AbMenuMaster.sPurchaseOrder.GetHashCode() ;
            }

            // Pending PO per line is the ordered qty less what abVType vouchers have linked to it;
            // e.g. 50 ordered with 20 linked gives 30.
            DataSet dsPendingPO = FABDataService.GetMisc(apiData, sqlCmd, DatabaseType.Online, out errorMsg, true);
            if (offlineparameters.isMDBDataModeforService() == false) 
            {
                // Pending requisition per line is the purchase-requisition qty less what purchase
                // orders have already linked to it.
                sqlCmd = @" Select det.item_id, det.sub_item_id, mst_item.minimum_level,  det.qty - ifnull((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = det.id and linkage.vtype = " + AbMenuMaster.sPurchaseOrder.GetHashCode() + @"),0) as pending_qty   From tr_requisition_detail det LEFT OUTER JOIN mst_item on mst_item.id = det.item_id  where det.enterprise_id = '" + EscapeSqlText(apiData.enterprise_id, false) + "' and det.company_id = '" + EscapeSqlText(apiData.company_id, false) + "' and det.vtype = " + AbMenuMaster.sPurchaseRequisition.GetHashCode() ;
             }
            else
            {
                sqlCmd = @" Select det.item_id, det.sub_item_id, mst_item.minimum_level,  det.qty - val((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = det.id and linkage.vtype = " + AbMenuMaster.sPurchaseOrder.GetHashCode() + @"),0) as pending_qty   From tr_requisition_detail det LEFT OUTER JOIN mst_item on mst_item.id = det.item_id  where det.enterprise_id = '" + EscapeSqlText(apiData.enterprise_id, true) + "' and det.company_id = '" + EscapeSqlText(apiData.company_id, true) + "' and det.vtype = " + AbMenuMaster.sPurchaseRequisition.GetHashCode();
            }



            DataSet dsPendingReq = FABDataService.GetMisc(apiData, sqlCmd, DatabaseType.Online, out errorMsg, true);
            // Keyed by item_id alone, so pending figures of all sub-items of an item are pooled:
            // Qty collects pending PO quantity, Pending_Requisition_qty pending requisition
            // quantity, and MinLevel is overwritten by each row.
            Dictionary<string, RMInfo> dPendingPOReqRM = new Dictionary<string, RMInfo>();
            if (AbValidateData.IsNotValidDataSet(dsPendingPO) == false)
            {
                foreach (DataRow dr in dsPendingPO.Tables[0].Rows)
                {
                    string itemKey = ABConvert.ToString(dr["item_id"]);
                    if (dPendingPOReqRM.ContainsKey(itemKey) == false)
                    {
                        dPendingPOReqRM.Add(itemKey, new RMInfo());
                        
                    }
                    dPendingPOReqRM[itemKey].Qty += ABConvert.ToDouble(dr["pending_qty"]);
                    dPendingPOReqRM[itemKey].MinLevel = ABConvert.ToDouble(dr["minimum_level"]);
                }
            }
            if (AbValidateData.IsNotValidDataSet(dsPendingReq) == false)
            {
                foreach (DataRow dr in dsPendingReq.Tables[0].Rows)
                {
                    string itemKey = ABConvert.ToString(dr["item_id"]);
                    if (dPendingPOReqRM.ContainsKey(itemKey) == false)
                    {
                        dPendingPOReqRM.Add(itemKey, new RMInfo());
                       
                    }
                    dPendingPOReqRM[itemKey].Pending_Requisition_qty += ABConvert.ToDouble(dr["pending_qty"]);
                    dPendingPOReqRM[itemKey].MinLevel = ABConvert.ToDouble(dr["minimum_level"]);
                }
            }

            #endregion

            // Keyed by item_id and sub_item_id only, coarser than the grouping key above, so two
            // earlier groups can meet here.
            Dictionary<string, AbBOMInfo> dFinishItemBOM = new Dictionary<string, AbBOMInfo>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string itemKey = ABConvert.ToString(dr["item_id"]);
                string bomKey = itemKey + "|" + ABConvert.ToString(dr["sub_item_id"]);
                if (dFinishItemBOM.ContainsKey(bomKey) == false)
                {
                    // The BOM is expanded once per item_id and sub-item, using the pending_qty of
                    // that row.
                    AbBOMInfo bomInfo = GetBOM(itemKey, ABConvert.ToDouble(dr["pending_qty"]), dsBOM != null ? dsBOM.Tables[0] : null, 0, dr, "item_name", "item_code");
                    dFinishItemBOM.Add(bomKey, bomInfo);
                }
                // byproduct_item's name and id carry the order descriptions and finished item
                // codes; they are appended for every row, also when the BOM entry already existed.
                dFinishItemBOM[bomKey].byproduct_item.name += ABConvert.ToString(dr["description"]);
                dFinishItemBOM[bomKey].byproduct_item.id += ABConvert.ToString(dr["finish_item_code"]);
            }

            // The key joins item id, name, code, sub-item id and name and udf1 to udf5, so needs
            // are summed across all finished items sharing a material and the ten parts are read
            // back by position.
            Dictionary<string, RMInfo> dNeededRM = new Dictionary<string, RMInfo>();
            foreach (string key in dFinishItemBOM.Keys)
            {
                foreach (AbItemDetail detail in dFinishItemBOM[key].rm_detail)
                {
                    string rmKey = detail.item.id + "|" + detail.item.name + "|" + detail.item_info.item_code + "|" + detail.sub_item.id + "|" + detail.sub_item.name + "|" + detail.item_master_udf1 + "|" + detail.item_master_udf2 + "|" + detail.item_master_udf3 + "|" + detail.item_master_udf4 + "|" + detail.item_master_udf5;
                    if (dNeededRM.ContainsKey(rmKey) == false)
                    {
                        dNeededRM.Add(rmKey, new RMInfo());
                    }
                    // Qty accumulates, while StockQty, read from promo_discount_qty, and MinLevel
                    // are overwritten, so the last BOM line for a material wins.
                    dNeededRM[rmKey].Qty += detail.qty;
                    dNeededRM[rmKey].StockQty = detail.promo_discount_qty;
                    dNeededRM[rmKey].MinLevel = detail.item_info.minLevel;
                    dNeededRM[rmKey].Description += dFinishItemBOM[key].byproduct_item.name;
                    dNeededRM[rmKey].FinishItemCode += dFinishItemBOM[key].byproduct_item.id;
                }
            }

            ds.Tables[0].Copy();
            // Clear drops the finished-item rows but keeps their columns; the new raw-material
            // rows leave those finished-item fields empty.
            ds.Tables[0].Clear();
            ds.Tables[0].Columns.Add("rm_item_id");
            ds.Tables[0].Columns.Add("rm_item_name");
            ds.Tables[0].Columns.Add("rm_item_code");
            ds.Tables[0].Columns.Add("rm_sub_item_id");
            ds.Tables[0].Columns.Add("rm_sub_item_name");
            ds.Tables[0].Columns.Add("rm_item_master_udf1");
            ds.Tables[0].Columns.Add("rm_item_master_udf2");
            ds.Tables[0].Columns.Add("rm_item_master_udf3");
            ds.Tables[0].Columns.Add("rm_item_master_udf4");
            ds.Tables[0].Columns.Add("rm_item_master_udf5");
            // The quantity columns are typed double; the columns added above without a type hold
            // strings.
            ds.Tables[0].Columns.Add("req_qty", typeof(double));
            ds.Tables[0].Columns.Add("pending_po", typeof(double));
            ds.Tables[0].Columns.Add("pending_requisition", typeof(double));
            ds.Tables[0].Columns.Add("rm_min_level", typeof(double));
            ds.Tables[0].Columns.Add("pending_req_qty", typeof(double));

            foreach (string key in dNeededRM.Keys)
            {
                // Only materials whose summed need exceeds stock get a row; need 40 with stock 40
                // is skipped.
                if ((dNeededRM[key].Qty - dNeededRM[key].StockQty) > 0)
                {
                    string itemKey = key.Split('|')[0];
                    DataRow newRow = ds.Tables[0].NewRow();
                    newRow["rm_item_id"] = itemKey;
                    newRow["rm_item_name"] = (key.Split('|')[1]);
                    newRow["rm_item_code"] = (key.Split('|')[2]);
                    newRow["rm_sub_item_id"] = (key.Split('|')[3]);
                    newRow["rm_sub_item_name"] = (key.Split('|')[4]);
                    newRow["rm_item_master_udf1"] = (key.Split('|')[5]);
                    newRow["rm_item_master_udf2"] = (key.Split('|')[6]);
                    newRow["rm_item_master_udf3"] = (key.Split('|')[7]);
                    newRow["rm_item_master_udf4"] = (key.Split('|')[8]);
                    newRow["rm_item_master_udf5"] = (key.Split('|')[9]);
                    newRow["req_qty"] = (dNeededRM[key].Qty);
                    newRow["rm_min_level"] = (dNeededRM[key].MinLevel);
                    newRow["stock_qty"] = (dNeededRM[key].StockQty);
                    newRow["description"] = (dNeededRM[key].Description);
                    newRow["finish_item_code"] = (dNeededRM[key].FinishItemCode);
                    // Matched by item_id alone, so pending quantities are pooled over sub-items;
                    // with no match both columns stay unset.
                    if (dPendingPOReqRM.ContainsKey(itemKey))
                    {
                        newRow["pending_po"] = (dPendingPOReqRM[itemKey].Qty);
                        newRow["pending_requisition"] = (dPendingPOReqRM[itemKey].Pending_Requisition_qty);
                    }
                    // Still to request = shortage less pending PO less pending requisition plus
                    // minimum level; e.g. need 100, stock 30, PO 20, requisition 10, minimum 5
                    // give 70 - 20 - 10 + 5 = 45.
                    newRow["pending_req_qty"] = ((dNeededRM[key].Qty - dNeededRM[key].StockQty) - ABConvert.ToDouble(newRow["pending_po"]) - ABConvert.ToDouble(newRow["pending_requisition"])) + ABConvert.ToDouble(newRow["rm_min_level"]);
                    // The row was never added to the table, so skipping Rows.Add discards it.
                    if (ABConvert.ToDouble(newRow["pending_req_qty"]) <= 0)
                    {
                        continue;
                    }
                    newRow["voucher_id"] = (Guid.Empty);
                    newRow["ZoomType"] = (0);
                    ds.Tables[0].Rows.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Escapes a value for a single-quoted SQL literal: quotes are always doubled, backslashes
        /// only when mdbMode is false. Example: a'b\c becomes a''b\\c with mdbMode false and a''b\c
        /// with mdbMode true; Convert.ToString turns null into an empty string.
        /// </summary>
        private static string EscapeSqlText(object value, bool mdbMode)
        {
            string text = Convert.ToString(value);
            if (!mdbMode)
            {
                text = text.Replace("\\", "\\\\");
            }
            return text.Replace("'", "''");
        }
        #endregion
       
      
        /// <summary>
        /// Merges pending sales-order lines into one row per item_id and sub_item_id, keeping the
        /// first line's other values and replacing Qty and pending_qty with sums over all lines of
        /// that pair.
        /// </summary>
        private static void ModifyDataset_PendingSalesOrderSummary(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return;
            }
            // Works from a copy because ds.Tables[0] is cleared and refilled; the copy also serves
            // the Select lookups.
            DataTable dt = ds.Tables[0].Copy();
            ds.Tables[0].Clear();
            List<string> itemKeys = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                // itemKeys holds pairs already written, so only the first line of a pair creates a
                // row.
                string itemKey = ABConvert.ToString(dr["item_id"]) + "|" + ABConvert.ToString(dr["sub_item_id"]);
                if (itemKeys.Contains(itemKey) == false)
                {
                    itemKeys.Add(itemKey);
                    DataRow newRow = ds.Tables[0].NewRow();
                    // ItemArray copies by position, which needs both tables to have the same
                    // columns; columns are removed only after this loop.
                    newRow.ItemArray = dr.ItemArray;
                    // Merged rows open the rSOPendingDetails view, with voucher_id set to '|'
                    // followed by the item id.
                    newRow["ZoomType"] = ((int)AbMenuMaster.rSOPendingDetails);
                    newRow["voucher_id"] = "|" + ABConvert.ToString(dr["item_id"]);

                    // A null sub_item_id is compared as Guid.Empty, so lines without a sub-item
                    // match each other.
                    DataRow[] drAll = dt.Select("item_id = '" + ABConvert.ToString(dr["item_id"]) + @"' and isnull(sub_item_id, '" + Guid.Empty + "') = '" + ABConvert.ToGuid(dr["sub_item_id"]) + "'");
                    double qty = 0;
                    double pending_qty = 0;
                    double stockqty = 0;
                    foreach (DataRow selDr in drAll)
                    {
                        qty += ABConvert.ToDouble(selDr["Qty"]);
                        pending_qty += ABConvert.ToDouble(selDr["pending_qty"]);
                        // stock_qty is not summed; the last matching line's value is kept.
                        stockqty = ABConvert.ToDouble(selDr["stock_qty"]);
                    }
                    newRow["Qty"] = (qty);
                    newRow["pending_qty"] = (pending_qty);
                    newRow["stock_qty"] = (stockqty);
                    ds.Tables[0].Rows.Add(newRow);
                }
            }
            ds.Tables[0].Columns.Remove("order_id");
            ds.Tables[0].Columns.Remove("detail_id");
            ds.Tables[0].Columns.Remove("Location");
            ds.Tables[0].Columns.Remove("Vno");
            ds.Tables[0].Columns.Remove("vdate");
            ds.Tables[0].Columns.Remove("Ord_Ref_no");
            ds.Tables[0].Columns.Remove("Ord_Ref_Date");
            ds.Tables[0].Columns.Remove("delivery_date");
            ds.Tables[0].Columns.Remove("Party");
            ds.Tables[0].Columns.Remove("Sequence");
            ds.Tables[0].Columns.Remove("sales_man");
        }
        /// <summary>
        /// Builds two sides of rows, 40000000 and 30000000: a trading part from accounts coded 41
        /// and 31, then a profit and loss part from the rest, each closed by a Gross Profit or
        /// Gross Loss line, padding rows and a Total pair.
        /// </summary>
        private static void ModifyDataset_ProfitLossStatement_WithTrading(DataSet ds)
        {
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return;
            }
            // Every account row is re-added from this copy in a new order after the table is
            // cleared.
            DataTable dt = ds.Tables[0].Copy();
            ds.Tables[0].Clear();
            DataRow dr = null;
            // Trading rows are picked by code prefix: 41 codes feed TotalFinalCreditBalance and 31
            // codes TotalFinalDebitBalance.
            DataRow[] drTradingCR = dt.Select("code like '41%'");
            DataRow[] drTradingDR = dt.Select("code like '31%'");
            // The titled heading sits under 40000000 with a blank partner under 30000000, so both
            // sides start level.
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("Trading Account");
            dr["main_parent_code"] = ("40000000");
            dr["RowType"] = (AbReportRowType.HeadingOnly.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("");
            dr["main_parent_code"] = ("30000000");
            dr["RowType"] = (AbReportRowType.HeadingOnly.GetHashCode());
            double TotalTradingDebit = 0;
            double TotalFinalCreditBalance = 0;
            double TotalFinalDebitBalance = 0;
            double TotalPLCR = 0;
            double TotalPLDR = 0;
            // tradingDrCount receives the number of 41 rows and tradingCrCount the number of 31
            // rows; only their difference is used.
            int tradingDrCount = 0, tradingCrCount = 0, plBlankRow = 0;
            if (drTradingCR != null && drTradingCR.Length > 0)
            {
                tradingDrCount = drTradingCR.Length;
                foreach (DataRow parentDr in drTradingCR)
                {
                    dr = ds.Tables[0].NewRow();
                    dr.ItemArray = parentDr.ItemArray;
                    ds.Tables[0].Rows.Add(dr);
                    // Only mLedgerTop rows feed the totals; other rows are shown but not summed,
                    // and TotalTradingDebit ends as the 31 total less the 41 total.
                    if (ABConvert.ToInt32(parentDr["master_type"]) == AbMenuMaster.mLedgerTop.GetHashCode())
                    {
                        TotalTradingDebit -= ABConvert.ToDouble(parentDr["closing"]);
                        TotalFinalCreditBalance += ABConvert.ToDouble(parentDr["closing"]);
                    }
                }
            }
            if (drTradingDR != null && drTradingDR.Length > 0)
            {
                tradingCrCount = drTradingDR.Length;
                foreach (DataRow parentDr in drTradingDR)
                {
                    dr = ds.Tables[0].NewRow();
                    dr.ItemArray = parentDr.ItemArray;
                    ds.Tables[0].Rows.Add(dr);
                    if (ABConvert.ToInt32(parentDr["master_type"]) == AbMenuMaster.mLedgerTop.GetHashCode())
                    {
                        TotalTradingDebit += ABConvert.ToDouble(parentDr["closing"]);
                        TotalFinalDebitBalance += ABConvert.ToDouble(parentDr["closing"]);
                    }
                }
            }
            // Pads the shorter side: five 41 rows and three 31 rows give two blank rows under
            // 30000000.
            int tradingBlankRow = tradingDrCount - tradingCrCount;
            if (tradingBlankRow != 0)
            {
                for (int bCount = 1; bCount <= Math.Abs(tradingBlankRow); bCount++)
                {
                    dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
                    dr["main_parent_code"] = (tradingBlankRow > 0) ? "30000000" : "40000000";
                }
            }
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            // Example: 31 total 1000 and 41 total 700 give 300, shown as Gross Profit 300 under
            // 40000000; at -300 it reads Gross Loss 300 under 30000000. A blank row follows on the
            // other side.
            dr["name"] = TotalTradingDebit >= 0 ? "Gross Profit" : "Gross Loss";
            dr["main_parent_code"] = TotalTradingDebit >= 0 ? "40000000" : "30000000";
            dr["closing"] = Math.Round(Math.Abs(TotalTradingDebit), 3);
            dr["RowType"] = (AbReportRowType.Normal.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("");
            dr["main_parent_code"] = TotalTradingDebit >= 0 ? "30000000" : "40000000";
            dr["RowType"] = (AbReportRowType.Normal.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("Total");
            dr["main_parent_code"] = ("40000000");
            // Both trading Total rows show the larger side total, absolute and rounded to three
            // places.
            dr["closing"] = Math.Round(Math.Abs((TotalFinalDebitBalance >= TotalFinalCreditBalance) ? TotalFinalDebitBalance : TotalFinalCreditBalance), 3);
            dr["RowType"] = (AbReportRowType.TotalLine.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("");
            dr["main_parent_code"] = ("30000000");
            dr["closing"] = Math.Round(Math.Abs((TotalFinalDebitBalance >= TotalFinalCreditBalance) ? TotalFinalDebitBalance : TotalFinalCreditBalance), 3);
            dr["RowType"] = (AbReportRowType.TotalLine.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("");
            dr["main_parent_code"] = ("40000000");
            dr["RowType"] = (AbReportRowType.Normal.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("");
            dr["main_parent_code"] = ("30000000");
            dr["RowType"] = (AbReportRowType.Normal.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("Profit & Loss Account");
            dr["main_parent_code"] = ("40000000");
            dr["RowType"] = (AbReportRowType.HeadingOnly.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("");
            dr["main_parent_code"] = ("30000000");
            dr["RowType"] = (AbReportRowType.HeadingOnly.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = TotalTradingDebit >= 0 ? "Gross Profit" : "Gross Loss";
            // The gross figure moves to the opposite side in the profit and loss part and counts
            // in that side's total.
            if (TotalTradingDebit >= 0)
            {
                TotalPLDR += Math.Round(Math.Abs(TotalTradingDebit), 3);
            }
            else
            {
                TotalPLCR += Math.Round(Math.Abs(TotalTradingDebit), 3);
            }
            dr["main_parent_code"] = TotalTradingDebit >= 0 ? "30000000" : "40000000";
            dr["closing"] = Math.Round(Math.Abs(TotalTradingDebit), 3);
            dr["RowType"] = (AbReportRowType.Normal.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("");
            dr["main_parent_code"] = TotalTradingDebit >= 0 ? "40000000" : "30000000";
            dr["RowType"] = (AbReportRowType.Normal.GetHashCode());
            foreach (DataRow parentDr in dt.Rows)
            {
                string parentCode = ABConvert.ToString(parentDr["code"]);
                if (!parentCode.StartsWith("31") && !parentCode.StartsWith("41"))
                {
                    dr = ds.Tables[0].NewRow();
                    dr.ItemArray = parentDr.ItemArray;
                    // Group rows 30000000 and 40000000 have the trading totals taken off their
                    // closing, and the reduced values join the side totals; e.g. 5000 less
                    // TotalFinalDebitBalance 3000 shows 2000.
                    if (parentCode == "30000000")
                    {
                        dr["closing"] = ABConvert.ToDouble(dr["closing"]) - TotalFinalDebitBalance;
                        if (parentCode == "30000000")
                        {
                            TotalPLDR += ABConvert.ToDouble(dr["closing"]);
                        }
                    }
                    else if (parentCode == "40000000")
                    {
                        dr["closing"] = ABConvert.ToDouble(dr["closing"]) - TotalFinalCreditBalance;
                        if (parentCode == "40000000")
                        {
                            TotalPLCR += ABConvert.ToDouble(dr["closing"]);
                        }
                    }
                    ds.Tables[0].Rows.Add(dr);
                    // Left rows less right rows (income, and a loss, go right), for the padding below.
                    plBlankRow += ABConvert.ToString(dr["main_parent_code"]) == "30000000" || ABConvert.ToString(dr["main_parent_code"]) == "50000000" && ABConvert.ToDouble(dr["closing"]) < 0 ? -1 : 1;
                }
            }
            // As in the trading part, so that the two Total rows meet on the last row.
            for (int bCount = 1; bCount <= Math.Abs(plBlankRow); bCount++)
            {
                // Example: eight rows counted +1 and five counted -1 give plBlankRow 3, so three
                // blank rows go under 30000000.
                dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
                dr["main_parent_code"] = (plBlankRow > 0) ? "30000000" : "40000000";
            }
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("Total");
            dr["main_parent_code"] = ("40000000");
            // The P&L Total shows the larger of TotalPLDR and TotalPLCR; its partner under
            // 30000000 gets no closing here.
            dr["closing"] = Math.Round(Math.Abs((TotalPLDR >= TotalPLCR) ? TotalPLDR : TotalPLCR), 3);
            dr["RowType"] = (AbReportRowType.TotalLine.GetHashCode());
            dr = GetNewRow_ProfitLossStatement_WithTrading(ds);
            dr["name"] = ("");
            dr["main_parent_code"] = ("30000000");
            dr["RowType"] = (AbReportRowType.TotalLine.GetHashCode());
        }
    }
}
