/*
 * Turns pending issue-request rows into a raw-material requisition summary, working in place on
 * the first table. First it collapses that table to one row per finished item, summing pending
 * quantity and stock across branch and location and keeping a text trail in a new description
 * column. Next it reads bill-of-materials rows, open purchase-order quantities and pending
 * requisition quantities from the online database, and expands each finished item through GetBOM.
 * Last it clears the table and refills it with one row per raw material still needed after stock,
 * open orders, pending requisitions and minimum level are taken into account.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABReportModifyDataset
    {
        /// <summary>
        /// Callers get back a first table whose columns and rows differ from what they passed in.
        /// When the data set fails the validity check, it is returned untouched.
        /// </summary>
        private static void ModifyDataset_PendingIssueRequestRMRequisitionSummary(APIExtendedData apiData, DataSet ds)
        {
            string myScript = "";
            string myQuery = "";
            string myQueryMDB = "";

            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return;
            }


            // Filled for each grouped item below, then carried as text into each raw-material row.
            ds.Tables[0].Columns.Add("description");

            // Dictionary structure fItemID + SubItemID + "|" + fOrderDetails [Branch + "|" + Loc + Qty] + Description 
            Dictionary<string, Dictionary<string, RMInfo>> fItemRMSummary = new Dictionary<string, Dictionary<string, RMInfo>>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Grouping key of item and sub-item ids plus their display names. It is split on
                // '|' when the rows are rebuilt, so the order of these five parts must match the
                // indexes used there.
                string fKey = ABConvert.ToGuid(dr["item_id"]) + "|" + ABConvert.ToGuid(dr["sub_item_id"]) + "|" + ABConvert.ToString(dr["Item"]) + "|" + ABConvert.ToString(dr["ItemCode"]) + "|" + ABConvert.ToString(dr["sub_item_name"]);
                string fKey2 = ABConvert.ToGuid(dr["branch_id"]) + "|" + ABConvert.ToString(dr["FromLocation"]);

                if (!fItemRMSummary.ContainsKey(fKey)) fItemRMSummary.Add(fKey, new Dictionary<string, RMInfo>());

                if (!fItemRMSummary[fKey].ContainsKey(fKey2))
                {
                    // Stock and minimum level come from the first row seen for a branch and
                    // location. Later rows with the same pair only add to quantity and value.
                    RMInfo rmInfo = new RMInfo();
                    rmInfo.Qty = 0;
                    rmInfo.StockQty = ABConvert.ToDouble(dr["stock_qty"]);
                    rmInfo.MinLevel = ABConvert.ToDouble(dr["minimum_level"]);
                    fItemRMSummary[fKey].Add(fKey2, rmInfo);
                }
                fItemRMSummary[fKey][fKey2].Qty += ABConvert.ToDouble(dr["pending_qty"]);
                fItemRMSummary[fKey][fKey2].Pending_Order_Value += (ABConvert.ToDouble(dr["pending_qty"]) * ABConvert.ToDouble(dr["rate"]));
                // The description is rebuilt on every row from the running totals, so after the
                // loop it shows the full figures for the branch and location. Example: rows of 5
                // at rate 10 and 3 at rate 20 leave Qty 8 and Amt 110.
                fItemRMSummary[fKey][fKey2].Description = "# " + ABConvert.ToString(dr["FromLocation"]) + ",  Item: " + ABConvert.ToString(dr["Item"]) + ",  Qty: " + fItemRMSummary[fKey][fKey2].Qty + ",  Amt: " + Math.Round(fItemRMSummary[fKey][fKey2].Pending_Order_Value, 2) + Environment.NewLine;
            }

            // These columns vary per location, so they are dropped before the rows are replaced by
            // one summary row per item key.
            ds.Tables[0].Columns.Remove("voucher_number");
            ds.Tables[0].Columns.Remove("FromLocation");
            ds.Tables[0].Rows.Clear();

            foreach (string key in fItemRMSummary.Keys)
            {
                DataRow dr = ds.Tables[0].NewRow();
                // Each part is read back by position from the grouping key.
                dr["item_id"] = key.Split('|')[0];
                dr["sub_item_id"] = key.Split('|')[1];
                dr["Item"] = key.Split('|')[2];
                dr["ItemCode"] = key.Split('|')[3];
                dr["sub_item_name"] = key.Split('|')[4];
                // Starts at zero so the loop below can add each location's stock to it.
                dr["stock_qty"] = 0;
                foreach (string branchLocationKey in fItemRMSummary[key].Keys)
                {
                    // Minimum level is overwritten, so the last branch and location wins. Stock,
                    // pending quantity and description are summed or appended across all of them.
                    dr["minimum_level"] = fItemRMSummary[key][branchLocationKey].MinLevel;
                    dr["stock_qty"] = ABConvert.ToDouble(dr["stock_qty"]) + fItemRMSummary[key][branchLocationKey].StockQty;
                    dr["pending_qty"] = ABConvert.ToDouble(dr["pending_qty"]) + fItemRMSummary[key][branchLocationKey].Qty;
                    dr["description"] = ABConvert.ToString(dr["description"]) + Environment.NewLine + fItemRMSummary[key][branchLocationKey].Description;

                }
                // Every summary row sets these columns. Because of that they survive the later
                // pruning of empty columns, and the raw-material rows can write to them.
                dr["voucher_id"] = Guid.Empty;
                dr["ZoomType"] = 0;
                ds.Tables[0].Rows.Add(dr);
            }


            DataSet dsBOMDetail;
            DataSet dsPOQuery;
            DataSet dsRequisition;
            string strFetchBOMColumnList;

            // ================== Start obtaining BOM Information ===============		
            myQuery = " select tr_bom.finish_item_id, tr_bom.finish_qty, tr_bom.rm_item_id, rm_item.name as rm_item_name, rm_item.code as rm_item_code, " +
                      " rm_item.udf1 as rm_item_master_udf1, rm_item.udf2 as rm_item_master_udf2, rm_item.udf3 as rm_item_master_udf3, rm_item.udf4 as rm_item_master_udf4, rm_item.udf5 as rm_item_master_udf5, " +
                      " rm_item.minimum_level as rm_item_min_level, tr_bom.rm_sub_item_id, " +
                      " rm_sub_item.name as rm_sub_item_name, tr_bom.rm_qty, 0.1 as req_qty, " +
                      " (select sum(case when ri_tag = 0 then qty else -qty end) from et_stock where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and item_id = tr_bom.rm_item_id) as bal_qty " +
                      " from tr_bom " +
                      " left outer join mst_item rm_item on rm_item.id = tr_bom.rm_item_id " +
                      " left outer join mst_sub_item rm_sub_item on rm_sub_item.id = tr_bom.rm_sub_item_id " +
							 " where tr_bom.enterprise_id = '" + apiData.enterprise_id + "' and tr_bom.company_id = '" + apiData.company_id + "' ";
            // The same query in the Jet/Access dialect, using iif and parenthesised joins. In both
            // versions bal_qty nets stock movements for the raw material, adding qty where ri_tag
            // is 0 and subtracting it otherwise.
            myQueryMDB = " select tr_bom.finish_item_id, tr_bom.finish_qty, tr_bom.rm_item_id, rm_item.name as rm_item_name, rm_item.code as rm_item_code," +
                      " rm_item.udf1 as rm_item_master_udf1, rm_item.udf2 as rm_item_master_udf2, rm_item.udf3 as rm_item_master_udf3, rm_item.udf4 as rm_item_master_udf4, rm_item.udf5 as rm_item_master_udf5," +
                      " rm_item.minimum_level as rm_item_min_level, tr_bom.rm_sub_item_id," +
                      " rm_sub_item.name as rm_sub_item_name, tr_bom.rm_qty, 0.1 as req_qty, " +
                      " (select sum(iif(ri_tag = 0, qty, -qty)) from et_stock where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and item_id = tr_bom.rm_item_id) as bal_qty " +
                      " from ((tr_bom " +
                      " left outer join mst_item rm_item on rm_item.id = tr_bom.rm_item_id) " +
                      " left outer join mst_sub_item rm_sub_item on rm_sub_item.id = tr_bom.rm_sub_item_id) " +
                      " where tr_bom.enterprise_id = '" + apiData.enterprise_id + "' and tr_bom.company_id = '" + apiData.company_id + "' ";
            // Only the first table of this result is used, and only as the BOM source handed to
            // GetBOM.
            dsBOMDetail = FABDataService.GetMisc(apiData, new Query(myQuery, myQueryMDB), DatabaseType.Online, out strFetchBOMColumnList, true);
            // ================== End Obtaining BOM Information ===============

            // ================== Start obtaining pending PO Information ============						  
            myScript = string.Empty;
            // Stays at the enum's default value if neither goods receipt nor purchase invoice has
            // the purchase order as its parent document.
            AbMenuMaster vPOType = default(AbMenuMaster);

            // GetHashCode on an enum returns its underlying integer. That integer is compared with
            // parent_document and written into the SQL below. Goods receipt is checked first, so
            // it wins when both documents follow the purchase order.
            if (ServerStatic.GetDocumentSetup(apiData, AbMenuMaster.MENU_MST_GOODS_RECEIPT_PURCHASE).parent_document == AbMenuMaster.MENU_MST_PURCHASE_ORDER.GetHashCode())
            {
                vPOType = AbMenuMaster.MENU_MST_GOODS_RECEIPT_PURCHASE;
            }
            else if (ServerStatic.GetDocumentSetup(apiData, AbMenuMaster.MENU_MST_PURCHASE_INVOICE).parent_document == AbMenuMaster.MENU_MST_PURCHASE_ORDER.GetHashCode())
            {
                vPOType = AbMenuMaster.MENU_MST_PURCHASE_INVOICE;
            }


            // Both versions compute order quantity minus the quantity already linked by documents
            // of vPOType. Only the null-handling function differs between the database modes.
            if (!offlineparameters.isMDBDataModeforService())
            {
                myScript = " Select det.item_id, det.sub_item_id, mst_item.minimum_level, " +
                           " det.qty - ifnull((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = det.id and linkage.vtype = " + vPOType.GetHashCode() + "),0) as pending_qty " +
                           "  From tr_order_detail det LEFT OUTER JOIN mst_item on mst_item.id = det.item_id " +
                           " where det.enterprise_id = '" + apiData.enterprise_id + "' and det.company_id = '" + apiData.company_id + "' and det.vtype = " + AbMenuMaster.MENU_MST_PURCHASE_ORDER.GetHashCode();
            }
            else
            {

                myScript = " Select det.item_id, det.sub_item_id, mst_item.minimum_level, " +
                " det.qty - val((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = det.id and linkage.vtype = " + vPOType.GetHashCode() + "),0) as pending_qty " +
                "  From tr_order_detail det LEFT OUTER JOIN mst_item on mst_item.id = det.item_id " +
                " where det.enterprise_id = '" + apiData.enterprise_id + "' and det.company_id = '" + apiData.company_id + "' and det.vtype = " + AbMenuMaster.MENU_MST_PURCHASE_ORDER.GetHashCode();
            }

            // The column-list out value is reused by every fetch here and never read.
            dsPOQuery = FABDataService.GetMisc(apiData, myScript, DatabaseType.Online, out strFetchBOMColumnList, true);
            // ================== End Obtaining pending PO Information ===============



            // ================== Start obtaining pending Requisition Information ============						  
            if (!offlineparameters.isMDBDataModeforService())
            {
                // Pending requisition quantity is the requisition quantity minus what purchase
                // orders have already linked to each line.
                myScript = " Select det.item_id, det.sub_item_id, mst_item.minimum_level, " +
                           " det.qty - ifnull((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = det.id and linkage.vtype = " + AbMenuMaster.MENU_MST_PURCHASE_ORDER.GetHashCode() + "),0) as pending_qty " +
                           "  From tr_requisition_detail det LEFT OUTER JOIN mst_item on mst_item.id = det.item_id " +
                           " where det.enterprise_id = '" + apiData.enterprise_id + "' and det.company_id = '" + apiData.company_id + "' and det.vtype = " + AbMenuMaster.MENU_MST_REQUISITION.GetHashCode();
            }
            else
            {
                myScript = " Select det.item_id, det.sub_item_id, mst_item.minimum_level, " +
                " det.qty - val((select sum(linkage.qty) from tr_linkage linkage where linkage.parent_detail_id = det.id and linkage.vtype = " + AbMenuMaster.MENU_MST_PURCHASE_ORDER.GetHashCode() + "),0) as pending_qty " +
                "  From tr_requisition_detail det LEFT OUTER JOIN mst_item on mst_item.id = det.item_id " +
                " where det.enterprise_id = '" + apiData.enterprise_id + "' and det.company_id = '" + apiData.company_id + "' and det.vtype = " + AbMenuMaster.MENU_MST_REQUISITION.GetHashCode();
            }

            dsRequisition = FABDataService.GetMisc(apiData, myScript, DatabaseType.Online, out strFetchBOMColumnList, true);
            // ================== End Obtaining pending Requisition Information ===============


            // Item Wise, OpenPO and Pending Requisition Sum
            Dictionary<string, RMInfo> fItemRMPurchaseSummary = new Dictionary<string, RMInfo>();
            // Open orders and pending requisitions are keyed by item id alone, so sub-items of one
            // item share a single total. Minimum level keeps the last row's value.
            if (!AbValidateData.IsNotValidDataSet(dsPOQuery))
            {
                foreach (DataRow drPO in dsPOQuery.Tables[0].Rows)
                {
                    string fItemID = ABConvert.ToString(drPO["item_id"]);
                    if (!fItemRMPurchaseSummary.ContainsKey(fItemID))
                    {
                        fItemRMPurchaseSummary.Add(fItemID, new RMInfo());
                    }

                    fItemRMPurchaseSummary[fItemID].Qty += ABConvert.ToDouble(drPO["pending_qty"]);
                    fItemRMPurchaseSummary[fItemID].MinLevel = ABConvert.ToDouble(drPO["minimum_level"]);
                }
            }

            if (!AbValidateData.IsNotValidDataSet(dsRequisition))
            {
                foreach (DataRow drRequisition in dsRequisition.Tables[0].Rows)
                {
                    string fItemID = ABConvert.ToString(drRequisition["item_id"]);
                    if (!fItemRMPurchaseSummary.ContainsKey(fItemID))
                    {
                        fItemRMPurchaseSummary.Add(fItemID, new RMInfo());
                    }

                    fItemRMPurchaseSummary[fItemID].Pending_Requisition_qty += ABConvert.ToDouble(drRequisition["pending_qty"]);
                    fItemRMPurchaseSummary[fItemID].MinLevel = ABConvert.ToDouble(drRequisition["minimum_level"]);
                }
            }

            // Item wise BOM calculation
            Dictionary<string, AbBOMInfo> fItemWiseBOMInfo = new Dictionary<string, AbBOMInfo>();
            // By this point the table holds one row per finished item key, so the pending quantity
            // read here is already summed across locations.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string fItemID = ABConvert.ToString(dr["item_id"]);
                string fBOMKey = fItemID + "|" + ABConvert.ToString(dr["sub_item_id"]);
                // The BOM is expanded once per item id and sub-item, using the pending quantity
                // of that row.
                if (!fItemWiseBOMInfo.ContainsKey(fBOMKey))
                {
                    // The row's summed pending quantity is the quantity to expand. When the BOM
                    // fetch returned nothing, a null table is passed.
                    AbBOMInfo bomInfo = GetBOM(fItemID, ABConvert.ToDouble(dr["pending_qty"]), dsBOMDetail != null ? dsBOMDetail.Tables[0] : null, 0, dr, "Item", "ItemCode");
                    fItemWiseBOMInfo.Add(fBOMKey, bomInfo);
                }

                // byproduct_item.name serves as a text accumulator for the finished item's
                // description, which is later appended to every raw material it uses.
                fItemWiseBOMInfo[fBOMKey].byproduct_item.name += ABConvert.ToString(dr["description"]);
            }


            // Summarized RM Information
            Dictionary<string, RMInfo> fSummRMReq = new Dictionary<string, RMInfo>();
            foreach (string key in fItemWiseBOMInfo.Keys)
            {
                foreach (AbItemDetail aRItem in fItemWiseBOMInfo[key].rm_detail)
                {
                    // Raw materials are merged across all finished items by id and names, so a
                    // material used by several items gets one requirement.
                    string fKey = aRItem.item.id + "|" + aRItem.item.name + "|" + aRItem.item_info.item_code + "|" + aRItem.sub_item.id + "|" + aRItem.sub_item.name;
                    if (!fSummRMReq.ContainsKey(fKey))
                    {
                        fSummRMReq.Add(fKey, new RMInfo());
                    }
                    // Quantity is summed across finished items. Stock and minimum level keep the
                    // values from the last BOM line seen, with stock taken from promo_discount_qty
                    // of the expanded line.
                    fSummRMReq[fKey].Qty += aRItem.qty;
                    fSummRMReq[fKey].StockQty = aRItem.promo_discount_qty;
                    fSummRMReq[fKey].MinLevel = aRItem.item_info.minLevel;
                    // Description and FinishItemCode concatenate the contributing finished items'
                    // text and ids without a separator.
                    fSummRMReq[fKey].Description += fItemWiseBOMInfo[key].byproduct_item.name;
                    fSummRMReq[fKey].FinishItemCode += fItemWiseBOMInfo[key].byproduct_item.id;
                }
            }


            // Add RM Information
            DataRow drForRM = ds.Tables[0].Rows[0];
            // Any column that is empty in the first summary row is removed. This drops input
            // columns the summary rows left blank, while stock_qty, description, voucher_id and
            // ZoomType stay because every summary row fills them.
            List<string> colNamesToRemove = new List<string>();
            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (drForRM[dc.ColumnName] == null || (drForRM[dc.ColumnName] == DBNull.Value))
                {
                    colNamesToRemove.Add(dc.ColumnName);
                }
            }
            foreach (string i1 in colNamesToRemove)
            {
                ds.Tables[0].Columns.Remove(i1);
            }
            ds.Tables[0].Copy();
            // Clear removes all rows but keeps the pruned columns, which the raw-material rows
            // below reuse.
            ds.Tables[0].Clear();

            // New raw-material columns. The quantity columns are typed as double so the arithmetic
            // below can read them back as numbers.
            ds.Tables[0].Columns.Add("rm_item_id");
            ds.Tables[0].Columns.Add("rm_item_name");
            ds.Tables[0].Columns.Add("rm_item_code");
            ds.Tables[0].Columns.Add("rm_sub_item_id");
            ds.Tables[0].Columns.Add("rm_sub_item_name");
            ds.Tables[0].Columns.Add("req_qty", typeof(double));
            ds.Tables[0].Columns.Add("pending_po", typeof(double));
            ds.Tables[0].Columns.Add("pending_requisition", typeof(double));
            ds.Tables[0].Columns.Add("rm_min_level", typeof(double));
            ds.Tables[0].Columns.Add("pending_req_qty", typeof(double));

            foreach (string key in fSummRMReq.Keys)
            {
                // Only materials whose BOM requirement exceeds current stock are considered for a
                // row.
                if (fSummRMReq[key].Qty - fSummRMReq[key].StockQty > 0)
                {
                    string fItemID = key.Split('|')[0];
                    DataRow dr = ds.Tables[0].NewRow();
                    dr["rm_item_id"] = fItemID;
                    dr["rm_item_name"] = key.Split('|')[1];
                    dr["rm_item_code"] = key.Split('|')[2];
                    dr["rm_sub_item_id"] = key.Split('|')[3];
                    dr["rm_sub_item_name"] = key.Split('|')[4];
                    dr["req_qty"] = fSummRMReq[key].Qty;
                    dr["rm_min_level"] = fSummRMReq[key].MinLevel;
                    dr["stock_qty"] = fSummRMReq[key].StockQty;
                    dr["description"] = fSummRMReq[key].Description;
                    if (fItemRMPurchaseSummary.ContainsKey(fItemID))
                    {
                        dr["pending_po"] = fItemRMPurchaseSummary[fItemID].Qty;
                        dr["pending_requisition"] = fItemRMPurchaseSummary[fItemID].Pending_Requisition_qty;
                    }
                    // Example: requirement 100, stock 30, open orders 20, pending requisitions 10
                    // and minimum level 15 give 100 - 30 - 20 - 10 + 15 = 55, so a row is kept.
                    // With 50 on order instead, the result is 25.
                    dr["pending_req_qty"] = fSummRMReq[key].Qty - fSummRMReq[key].StockQty - ABConvert.ToDouble(dr["pending_po"]) - ABConvert.ToDouble(dr["pending_requisition"]) + ABConvert.ToDouble(dr["rm_min_level"]);

                    // Materials already covered by orders and requisitions are dropped here, even
                    // though they passed the stock test above.
                    if (ABConvert.ToDouble(dr["pending_req_qty"]) <= 0) continue;

                    // Raw-material rows point to no voucher and use zoom type 0, the same values
                    // as the summary rows.
                    dr["voucher_id"] = Guid.Empty;
                    dr["ZoomType"] = 0;
                    ds.Tables[0].Rows.Add(dr);
                }
            }
        }
    }
}
