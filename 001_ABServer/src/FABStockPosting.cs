/*
 * Turns opening-stock entries and voucher item lines into stock posting rows, checks issues
 * against stock balances, and queues the database writes that record stock movements and their
 * running balances. Opening stock enters through OpeningStock or OpeningStockBarcode, and document
 * lines through AddItemDetailInPosting, which first asks AvoidPosting whether each line should
 * post; all of these append AbIStockPosting objects to a list the caller owns. GetItemProperties
 * rewrites that list by expanding bundle items into their children and returns the item property
 * set. CheckItemBalanceNew refuses issues that exceed the balance unless negative stock is
 * allowed, and Save turns each posting into queued SetDataInfo writes with a cost price. The
 * Reverse and UpdateAll methods queue balance-table corrections for existing et_stock rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Has no fields. Every method is static and reads only its arguments, the company setups from
    /// ServerStatic and the database, so results pass between calls only through the posting and
    /// SetDataInfo lists the caller hands in.
    /// </summary>
    static internal class FABStockPosting
    {
        #region For Opening Stock

        /// <summary>
        /// Merges barcode opening-stock lines that share an id into one receipt posting per id and
        /// appends these postings to lstStockPosting. Quantities, amounts and grand pack quantities
        /// add up across the merged lines, and the effective rate is recomputed after each line as
        /// total amount over total quantity: lines of 4 worth 100 and 6 worth 150 under one id give
        /// qty 10, amount 250 and effective rate 25. A null or empty item_detail adds nothing, and
        /// the method returns Success in every case.
        /// </summary>
        internal static ABServiceRetObject OpeningStockBarcode(APIExtendedData apiData,
            AbIBarcodeOpeningStock BarcodeOpeningStock, string warehouse_id, List<AbIStockPosting> lstStockPosting)
        {
            // Keyed by the detail line id. Each key's posting collects every line with that id,
            // and the first line seen supplies the item, unit, attributes, barcode and rates.
            Dictionary<string, AbIStockPosting> dicPosting = new Dictionary<string, AbIStockPosting>();

            if (BarcodeOpeningStock.item_detail != null && BarcodeOpeningStock.item_detail.Count > 0)
            {
                AbIStockPosting StockPosting = new AbIStockPosting();
                foreach (AbIBarcodeOpeningItemDetail det in BarcodeOpeningStock.item_detail)
                {
                    // Only the first line for an id builds the posting. Later lines with the same
                    // id add to its totals below, but their item, attribute, barcode and rate
                    // fields are never read.
                    if (!dicPosting.ContainsKey(det.id))
                    {
                        StockPosting = new AbIStockPosting();

                        StockPosting.detail_id  = det.id;
                        StockPosting.item_id    = det.item_id;
                        // Every posting takes the warehouse passed in, not one from the line.
                        StockPosting.warehouse_id = warehouse_id;
                        StockPosting.sub_item_id = det.sub_item_id;
                        StockPosting.unit_id    = det.unit_id;
                        // Barcode opening stock is posted only as a receipt. Unlike OpeningStock,
                        // a negative quantity here lowers the receipt total rather than becoming
                        // an issue.
                        StockPosting.ri_tag     = AbReceiptIssue.Receipt;

                        StockPosting.attribute1_id = det.attrib_id_1;
                        StockPosting.attribute2_id = det.attrib_id_2;
                        StockPosting.attribute3_id = det.attrib_id_3;
                        StockPosting.attribute4_id = det.attrib_id_4;
                        StockPosting.attribute5_id = det.attrib_id_5;

                        // The barcode travels on the posting, and Save writes it cut to 50
                        // characters.
                        StockPosting.line_level_barcode = det.barcode;

                        StockPosting.rate               = det.rate;
                        StockPosting.sales_rate         = det.sales_rate;
                        StockPosting.mrp                = det.mrp;
                        StockPosting.wholesale_rate     = det.wholesale_rate;
                        StockPosting.dealer_rate        = det.dealer_rate;

                        // This remark text is written to et_stock by Save, cut to 250 characters.
                        StockPosting.remark             = "Opening Barcode";

                        dicPosting.Add(det.id, StockPosting);
                    }
                    
                    dicPosting[det.id].qty          += det.qty;

                    dicPosting[det.id].amount       += det.amount;

                    // Recomputed after every merged line, so it always reflects the running
                    // totals. A total of zero, as when +5 and -5 cancel, gives rate 0 instead of
                    // dividing by zero.
                    if (dicPosting[det.id].qty != 0)
                    {
                        dicPosting[det.id].effective_rate   = dicPosting[det.id].amount / dicPosting[det.id].qty;
                    }
                    else
                    {
                        dicPosting[det.id].effective_rate = 0;
                    }

                    // Without a pack unit, the pack quantity is set equal to the running stock
                    // quantity, so it keeps matching after each line. With a pack unit, each
                    // line's own pack_qty is added. If the lines under one id disagree on the
                    // flag, the current line's flag decides that step.
                    if (det.pack_unit_applicable == false)
                    {
                        dicPosting[det.id].pack_qty     = dicPosting[det.id].qty;
                    }
                    else
                    {
                        dicPosting[det.id].pack_qty     += det.pack_qty;
                    }

                    dicPosting[det.id].grand_pack_qty   += det.gpack_qty;
                }
            }

            // Postings are appended only after all lines are merged, so each id adds exactly one
            // posting to the caller's list.
            foreach (string key in dicPosting.Keys)
            {
                lstStockPosting.Add(dicPosting[key]);
            }

            // Returns Success with an empty message whatever was merged. The results reach the
            // caller only through lstStockPosting.
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Builds one posting per non-zero opening line for info.warehouse_id and appends it to
        /// lstStockPosting. Each posting carries the serial (multi-detail), batch and range rows
        /// that belong to its item. A null info returns DataReceivedFromClientNotValid and adds
        /// nothing; otherwise the method returns Success. Each posting gets a fresh GUID as its
        /// detail_id, so two lines for the same item stay as separate postings.
        /// </summary>
        internal static ABServiceRetObject OpeningStock(APIExtendedData apiData, AbIOpeningStock info, string vid,
            List<AbIStockPosting> lstStockPosting)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.DataReceivedFromClientNotValid, "info is null");
            }

            // Groups the multi-detail rows under an "item_id|sub_item_id" key. This is the same
            // form built for each line below, so every line whose item and sub item match gets the
            // whole list.
            Dictionary<string, List<AbIMultiDetailRow>>     dicMultiDetail      = new Dictionary<string, List<AbIMultiDetailRow>>();
            if (info.multi_details != null && info.multi_details.Count > 0)
            {
                foreach (AbIMultiDetailRow row in info.multi_details)
                {
                    // The sub item goes through ABConvert.ToString so that the key is built the
                    // same way as the line key further down.
                    string key = row.item_id + "|" + ABConvert.ToString(row.sub_item_id);
                    if (!dicMultiDetail.ContainsKey(key))
                    {
                        dicMultiDetail.Add(key, new List<AbIMultiDetailRow>());
                    }
                    dicMultiDetail[key].Add(row);
                }
            }

            // Groups the batch rows by the same item|sub key. The rows are changed in place inside
            // info.batch_details before they are grouped.
            Dictionary<string, List<AbBatchInfo>>           dicBatchDetail      = new Dictionary<string, List<AbBatchInfo>>();
            if (info.batch_details != null && info.batch_details.Count > 0)
            {
                foreach (AbBatchInfo row in info.batch_details)
                {
                    string key = row.item_id + "|" + ABConvert.ToString(row.sub_item_id);
                    if (!dicBatchDetail.ContainsKey(key))
                    {
                        dicBatchDetail.Add(key, new List<AbBatchInfo>());
                    }
                    // A batch with a blank or whitespace batch_no takes its MRP, as text, as the
                    // batch number. This happens before SetDefaultValuesAndCleanData runs, so that
                    // call sees the filled value.
                    if (string.IsNullOrWhiteSpace(row.batch_no))
                    {
                        row.batch_no = row.mrp.ToString();
                    }
                    row.SetDefaultValuesAndCleanData();
                    dicBatchDetail[key].Add(row);
                }
            }

            // Range rows are keyed by item only. Every line of that item gets them whatever its
            // sub item, unlike the serial and batch lists.
            Dictionary<string, List<AbIMultiDetailRangeRow>> dicMultiDetailRange = new Dictionary<string, List<AbIMultiDetailRangeRow>>();
            if (info.multi_details_range != null && info.multi_details_range.Count > 0)
            {
                foreach (AbIMultiDetailRangeRow row in info.multi_details_range)
                {
                    string key = row.item_id;
                    if (!dicMultiDetailRange.ContainsKey(key))
                    {
                        dicMultiDetailRange.Add(key, new List<AbIMultiDetailRangeRow>());
                    }
                    dicMultiDetailRange[key].Add(row);
                }
            }

            AbIStockPosting StockPosting                     = null;
            // info.item_detail is read without a null check, so a non-null info must come with a
            // list, even an empty one.
            foreach (AbIOpeningItemDetail det in info.item_detail)
            {
                // Zero-quantity lines post nothing. This also keeps the effective-rate division
                // below from dividing by zero.
                if (det.qty == 0)
                {
                    continue;
                }

                StockPosting                            = new AbIStockPosting();
                // Each line gets a new GUID as its id. Save writes it as the posting's detail id
                // and ties its serial, range and batch rows to it.
                StockPosting.detail_id                   = Guid.NewGuid().ToString();

                StockPosting.item_id                     = det.item_id;
                StockPosting.warehouse_id              = info.warehouse_id;
                StockPosting.sub_item_id                 = det.sub_item_id;
                StockPosting.unit_id                     = det.unit_id;
                // Opening stock has no attribute values, so all five attribute ids are empty
                // strings.
                StockPosting.attribute1_id              = "";
                StockPosting.attribute2_id              = "";
                StockPosting.attribute3_id              = "";
                StockPosting.attribute4_id              = "";
                StockPosting.attribute5_id              = "";

                // The sign of the entered quantity chooses the direction: -8 becomes an issue of
                // 8, and +8 a receipt of 8. The stored qty is never negative.
                if (det.qty < 0)
                {
                    StockPosting.ri_tag = AbReceiptIssue.Issue;
                    StockPosting.qty = -1 * det.qty;
                }
                else
                {
                    StockPosting.ri_tag    = AbReceiptIssue.Receipt;
                    StockPosting.qty    = det.qty;
                }

                if (det.unit_option == ABUnitOption.OnlyStockUnit)
                {
                    // With only a stock unit, pack_qty takes the absolute quantity set above.
                    StockPosting.pack_qty = StockPosting.qty;
                }
                else
                {
                    StockPosting.pack_qty = det.pack_qty;
                }

                // Grand pack quantity comes from the line only when all three units are used.
                // Otherwise it copies pack_qty. So with only a stock unit, qty, pack_qty and
                // grand_pack_qty are all equal: a receipt of 8 gives 8, 8 and 8.
                if (det.unit_option == ABUnitOption.AllThreeUnits)
                {
                    StockPosting.grand_pack_qty = det.gpack_qty;
                }
                else
                {
                    StockPosting.grand_pack_qty = StockPosting.pack_qty;
                }
                StockPosting.rate                      = det.rate;
                StockPosting.amount                   = det.amount;
                // Divides by the entered quantity with its sign kept: an amount of 500 over qty 10
                // gives 50. The zero-quantity skip above keeps the divisor non-zero.
                StockPosting.effective_rate            = det.amount / det.qty;
                StockPosting.remark                     = "Opening";

                // Uses the same key form as the multi-detail and batch lookups. When several lines
                // share an item and sub item, all their postings get the same list object, so each
                // of them carries all of that item's rows.
                string key = det.item_id + "|" + ABConvert.ToString(det.sub_item_id);
                if (dicMultiDetail.ContainsKey(key))
                {
                    StockPosting.multi_detail           = dicMultiDetail[key];
                }
                
                if (dicBatchDetail.ContainsKey(key))
                {
                    StockPosting.batch_detail           = dicBatchDetail[key];
                }

                if (dicMultiDetailRange.ContainsKey(det.item_id))
                {
                    // The range lookup uses the bare item id, matching how those rows were
                    // grouped.
                    StockPosting.multi_detail_range     = dicMultiDetailRange[det.item_id];
                }

                StockPosting.sales_rate                 = det.sales_rate;
                StockPosting.wholesale_rate             = det.wholesale_rate;
                StockPosting.dealer_rate                = det.dealer_rate;
                // Opening lines supply their own cost price. Save replaces it with the effective
                // rate, because these postings are receipts on a non-sales-return voucher.
                StockPosting.cost_price                 = det.cost_price;
                StockPosting.mrp                        = det.mrp;

                lstStockPosting.Add(StockPosting);
            }

            return new ABServiceRetObject(APIReturnCode.Success, "");
        }
        #endregion

        
        #region For Receipt Issue posting from DOcuments

        /// <summary>
        /// Checks that issue postings do not take stock below the balance available as of vdate. If
        /// any do, it returns InsufficientItemBalance with one message line per short item. Issue
        /// quantities are summed per item, per sub item when sub-item checking is on, and per
        /// warehouse when warehouses are managed. Lines held at a jobber are checked separately,
        /// against the jobber balance for party_id. When every line passes, the balance tables that
        /// were fetched come back as JSON on the result object so the caller can reuse them.
        /// </summary>
        internal static ABServiceRetObject CheckItemBalanceNew(APIExtendedData apiData, AbMenuMaster VType, string location_id,
            string vid, string vdate, string party_id, DataSet dsItem, List<AbIStockPosting> lstStockPosting)
        {
            // The inventory setup decides three things: whether checking runs at all, whether sub
            // items are kept apart, and whether warehouses are kept apart.
            AbIInventorySetup info                              = ServerStatic.GetCompanyInventorySetup(apiData);
            // When the company allows negative stock, nothing is checked and no balance tables are
            // returned.
            if (info.allow_negative_stock == true)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }

            // Holds issue quantities per key, for ordinary stock and for stock held at a jobber.
            // The two are compared against separate balance queries.
            Dictionary<string, double> dicItemQty               = new Dictionary<string, double>();
            Dictionary<string, double> dicJobberItemQty         = new Dictionary<string, double>();

            foreach (AbIStockPosting info2 in lstStockPosting)
            {
                // Receipts only add stock, so only issues need a balance.
                if (info2.ri_tag == AbReceiptIssue.Receipt)
                {
                    continue;
                }

                // Lines whose item is missing from dsItem are not checked at all.
                DataRow[] dr = dsItem.Tables[0].Select("id = '" + info2.item_id + "'");
                if (dr == null || dr.Length == 0)
                {
                    continue;
                }
                DataRow row = dr[0];

                // Service items, composition-based items and raw-material-based items get no stock
                // check. GetHashCode on these int-based enums gives their underlying number, which
                // is compared with the stored column.
                if (ABConvert.ToInt32(row["type"]) == AbItemType.Service.GetHashCode())
                {
                    continue;
                }

                if (ABConvert.ToInt32(row["item_mode"]) == AbItemMode.CompositionBasedItem.GetHashCode())
                {
                    continue;
                }

                if (ABConvert.ToInt32(row["item_mode"]) == AbItemMode.RawMaterialBasedItem.GetHashCode())
                {
                    continue;
                }

                //IF ITEM IS PRODUCED FROM RAW MATERIAL
                if (VType != AbMenuMaster.Production_Without_consumption &&
                    ABConvertBusiness.ProcurementForRM((ABItemProcurementType)ABConvert.ToInt32(row["procurement"])) &&
                    AbValidateData.IsValidGUID(row["rm_item_id"]))
                {
                    // An item made from a raw material is skipped, except on
                    // Production_Without_consumption. AddItemDetailInPosting pairs the issue of
                    // such an item with a production receipt of the same quantity and an issue of
                    // the raw material's item.
                    continue;
                }

                // The key always has the form "item|sub|warehouse", with a part left empty when
                // that dimension is not checked. For item A, sub item S and warehouse W, with
                // sub-item checking on and warehouses managed, the key is "A|S|W"; with both off
                // it is "A||".
                string key = info2.item_id;

                if (info.subitem_wise_stock_checking == true)
                {
                    key += "|" + ABConvert.ToGuid(info2.sub_item_id);
                }
                else
                {
                    key += "|";
                }

                // Jobber stock is matched per party in GetItemBalance, not per warehouse, so a
                // jobber key leaves the warehouse part empty.
                if (info.manage_warehouse_option != ABWarehouseOption.None && !info2.with_joober)
                {
                    key += "|" + ABConvert.ToGuid(info2.warehouse_id);
                }
                else
                {
                    key += "|";
                }

                if (info2.with_joober)
                {
                    if (!dicJobberItemQty.ContainsKey(key))
                    {
                        dicJobberItemQty.Add(key, 0);
                    }
                    // Several issue lines with the same key add up: issues of 3 and 4 of one item
                    // in one warehouse are checked as 7.
                    dicJobberItemQty[key] += info2.qty;
                }
                else
                {
                    if (!dicItemQty.ContainsKey(key))
                    {
                        dicItemQty.Add(key, 0);
                    }
                    dicItemQty[key] += info2.qty;
                }
            }

            // When there is nothing to check, as when every line is a receipt or is skipped, the
            // method returns Success with no tables.
            if (dicItemQty.Count == 0 && dicJobberItemQty.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }

            string item_ids                                     = string.Empty;

            DataTable dtBalance                = null;
            DataTable dtBalanceJobber      = null;

            if (dicItemQty.Count > 0)
            {
                item_ids                                        = string.Empty;
                // Builds a quoted, comma-separated list such as 'id1','id2' for the balance query.
                // GuidText turns an id that is not a GUID into an empty quoted string. The list
                // has one entry per key, so with sub-item checking an item may appear more than
                // once.
                foreach (string key in dicItemQty.Keys)
                {
                    string[] arrKey                             = key.Split('|');
                    item_ids                                    += "'" + GuidText(arrKey[0]) + "',";
                }
                // Drops the trailing comma. The list is never empty here, because dicItemQty has
                // at least one key.
                item_ids                            = item_ids.Remove(item_ids.Length - 1);

                string errorMessage                                 = string.Empty;

                // with_jobber 0 limits the balance to stock not held at a jobber. The empty party
                // argument has no effect on this query.
                dtBalance                     = GetItemBalance(apiData, item_ids, location_id, "", vid, vdate, 0);

                foreach (string key in dicItemQty.Keys)
                {
                    // These are reset for every key, so names and balances never carry over from
                    // one item to the next.
                    double balance                                      = 0;
                    string item_name                                    = string.Empty;
                    string sub_item_name                                = string.Empty;

                    string[] arrKey                                     = key.Split('|');
                    string item_id                                      = arrKey[0];
                    string sub_item_id                                  = arrKey[1];
                    string warehouse_id                                 = arrKey[2];

                    if (dtBalance != null)
                    {
                        // Filters the balance rows for this key only on the dimensions being
                        // checked. An empty sub item or warehouse therefore matches every row of
                        // the item, and their balances add up: rows of 3 and 4 in two warehouses
                        // give 7 when warehouses are not managed.
                        string qry                                      = "item_id = '" + item_id + "'";
                        if (info.subitem_wise_stock_checking == true && ABConvert.ToGuid(sub_item_id) != Guid.Empty)
                        {
                            qry                                         += " And sub_item_id = '" + sub_item_id + "'";
                        }

                        if (info.manage_warehouse_option != ABWarehouseOption.None && ABConvert.ToGuid(warehouse_id) != Guid.Empty)
                        {
                            qry                                         += " And warehouse_id = '" + warehouse_id + "'";
                        }

                        DataRow[] dr                                    = dtBalance.Select(qry);
                        // When no balance row matches, balance stays 0 and the names stay empty,
                        // so any issue above zero fails with a blank item name.
                        if (dr != null && dr.Length > 0)
                        {
                            foreach (DataRow row in dr)
                            {
                                balance                                 += ABConvert.ToDouble(row["balance"]);
                            }
                            // The names come from the first matching row and are used only in the
                            // error text.
                            item_name                                   = ABConvert.ToString(dr[0]["item_name"]);
                            sub_item_name                               = ABConvert.ToString(dr[0]["sub_item_name"]);
                        }
                    }

                    // Both sides are rounded to 3 decimals, so differences below that do not fail
                    // a line. Issuing 5.0004 against a balance of 5.0001 compares 5 with 5 and
                    // passes, while 5.002 against 5 fails.
                    if (Math.Round(dicItemQty[key], 3) > Math.Round(balance, 3))
                    {
                        errorMessage                                    += "Item : " + item_name;

                        if (info.subitem_wise_stock_checking == true && ABConvert.ToGuid(sub_item_id) != Guid.Empty)
                        {
                            errorMessage                                += ", SubItem: " + sub_item_name;
                        }

                        // Each short key adds one line to the message, e.g. "Item : Pen  Voucher
                        // Qty: 12    Balance: 10", ending in a newline.
                        errorMessage                                    += "  Voucher Qty: " + Math.Round(dicItemQty[key], 3) +
                                                                            "    Balance: " + Math.Round(balance, 3) + Environment.NewLine;
                    }
                }

                // Failures in ordinary stock return before the jobber check runs, so a voucher
                // short in both places reports only its ordinary shortage.
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    errorMessage                                        = "Insufficient Item Balance " + Environment.NewLine
                                                                            + Environment.NewLine + errorMessage;
                    return new ABServiceRetObject(APIReturnCode.InsufficientItemBalance, errorMessage);
                }
            }

            if (dicJobberItemQty.Count > 0)
            {   // Execute this code when at least one item line having the ticked Joobworker option. 
                // Builds the same kind of id list as above, this time over the jobber keys.
                item_ids                                        = string.Empty;
                foreach (string key in dicJobberItemQty.Keys)
                {
                    string[] arrKey                             = key.Split('|');
                    item_ids                                    += "'" + GuidText(arrKey[0]) + "',";
                }
                item_ids                            = item_ids.Remove(item_ids.Length - 1);

                string errorMessage                                 = string.Empty;

                // with_jobber 1 reads stock held at jobbers, limited to party_id when it is a
                // non-empty GUID.
                dtBalanceJobber               = GetItemBalance(apiData, item_ids, location_id, party_id, vid, vdate, 1);

                foreach (string key in dicJobberItemQty.Keys)
                {
                    double balance                                      = 0;
                    string item_name                                    = string.Empty;
                    string sub_item_name                                = string.Empty;

                    string[] arrKey                                     = key.Split('|');
                    string item_id                                      = arrKey[0];
                    // The warehouse part of a jobber key is always empty, so it is not read. Rows
                    // are matched on item and, when checked, on sub item.
                    string sub_item_id                                  = arrKey[1];

                    if (dtBalanceJobber != null)
                    {
                        string qry                                      = "item_id = '" + item_id + "'";
                        if (info.subitem_wise_stock_checking == true && ABConvert.ToGuid(sub_item_id) != Guid.Empty)
                        {
                            qry                                         += " And sub_item_id = '" + sub_item_id + "'";
                        }

                        DataRow[] dr                                    = dtBalanceJobber.Select(qry);
                        if (dr != null && dr.Length > 0)
                        {
                            foreach (DataRow row in dr)
                            {
                                balance                                 += ABConvert.ToDouble(row["balance"]);
                            }
                            item_name                                   = ABConvert.ToString(dr[0]["item_name"]);
                            sub_item_name                               = ABConvert.ToString(dr[0]["sub_item_name"]);
                        }
                    }

                    // Both sides are rounded to 3 decimals before comparing, as in the
                    // ordinary-stock check above.
                    if (Math.Round(dicJobberItemQty[key], 3) > Math.Round(balance, 3))
                    {
                        errorMessage                                    += "Item : " + item_name;

                        if (info.subitem_wise_stock_checking == true && ABConvert.ToGuid(sub_item_id) != Guid.Empty)
                        {
                            errorMessage                                += ", SubItem: " + sub_item_name;
                        }

                        errorMessage                                    += "  Voucher Qty: " + Math.Round(dicJobberItemQty[key], 3) +
                                                                            "    Balance: " + Math.Round(balance, 3) + Environment.NewLine;
                    }
                }

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    // Uses its own heading, so a jobber shortage can be told apart from an
                    // ordinary one.
                    errorMessage                                        = "Insufficient Item Balance in Jobber Warehouse " + Environment.NewLine
                                                                            + Environment.NewLine + errorMessage;
                    return new ABServiceRetObject(APIReturnCode.InsufficientItemBalance, errorMessage);
                }
            }

            // Reached only when every checked key passes. A table is attached only if its query
            // ran and returned data, since GetItemBalance gives null for an empty result.
            ABServiceRetObject ret                  = new ABServiceRetObject(APIReturnCode.Success, "");
            if (dtBalance != null)
            {
                ret.JsonDataTable                   = ABConvert.DataTableToJSon(dtBalance);
            }
            if (dtBalanceJobber != null)
            {
                ret.JsonDataTableExtn               = ABConvert.DataTableToJSon(dtBalanceJobber);
            }

            return ret;
        }

        /// <summary>
        /// Fetches item properties for every item in lstStockPosting as of vdate and rewrites the
        /// list in place. Bundle items are replaced by one posting per non-zero child, and postings
        /// whose item has no property row are dropped. When a bundle was expanded, the properties
        /// are fetched again so the returned set covers the child items. On failure it returns null
        /// with error set: the query's own error, "Invalid item_ids" when no properties come back,
        /// or "Bundle Item Quantity not Set".
        /// </summary>
        internal static DataSet GetItemProperties(APIExtendedData apiData, List<AbIStockPosting> lstStockPosting, string vdate,
            out string error)
        {
            //-------------------------GET CONFIGURATION
            AbICompanyGeneralSetup info                 = ServerStatic.GetCompanyGeneralSetup(apiData);
            string item_ids                             = string.Empty;
            // Collects each distinct item once. The Contains test looks for the quoted id followed
            // by its comma, so one id cannot match as part of a longer entry.
            foreach (AbIStockPosting StockPosting in lstStockPosting)
            {
                if (!item_ids.Contains("'" + GuidText(StockPosting.item_id) + "',"))
                {
                    item_ids                                    = item_ids + "'" + GuidText(StockPosting.item_id) + "',";
                }
            }
            // Drops the trailing comma from the id list.
            item_ids                            = item_ids.Remove(item_ids.Length - 1);

            //-------------------------GET ITEM PROPERTIGES

            error                                       = "";

            // The query receives the enterprise, the company, the parent-company chain from
            // GetRecursiveParentCompany, the id list and the voucher date.
            DataSet dsProperty                          = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemProperty,
                out error,
                new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                              0),
                        new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                                 0),
                        new QueryParamML(ParamTypeML.ReplaceInQuery,    FABDataService.GetRecursiveParentCompany(apiData, info.parent_company_id),   0),
                        new QueryParamML(ParamTypeML.ReplaceInQuery,    item_ids,                                   0),
                        new QueryParamML(ParamTypeML.Date,      vdate,                                              0)
                        });
            // A query error returns null with the query's own error text left in error.
            if (!string.IsNullOrWhiteSpace(error))
            {
                return null;
            }

            if (ABConvert.IsEmptyDataSet(dsProperty))
            {
                error                                       = "Invalid item_ids";
                return null;
            }

            //-------------------------FOR BUNDLE ITEM

            bool bundle_item_available                          = false;
            {   
                // Works from a copy and refills the original list. The caller's own list object
                // ends up holding the postings in their original order, with each bundle's
                // children in the bundle's place.
                List<AbIStockPosting> lstStockPostingOld        = new List<AbIStockPosting>(lstStockPosting);
                lstStockPosting.Clear();

                foreach (AbIStockPosting StockPosting in lstStockPostingOld)
                {
                    // For a bundle item the code reads one property row per child, taking the
                    // child item, unit, quantity, stock-to-pack factor and cost percentage from
                    // each row. For any other item only the first row's item_mode is read.
                    DataRow[] dr        = dsProperty.Tables[0].Select("id = '"
                                            + StockPosting.item_id + "'");
                    // An item with no property row is neither kept nor expanded, so it leaves the
                    // list.
                    if (dr == null || dr.Length == 0)
                    {
                        continue;
                    }
                    if (ABConvert.ToInt32(dr[0]["item_mode"]) == AbItemMode.BundleItem.GetHashCode())
                    {   // for item mode Bundle Item.
                        bundle_item_available       = true;
                        // Remembers the list size, so the check after the loop can tell whether
                        // this bundle added any child.
                        int count_before_bundle     = lstStockPosting.Count;
                        foreach (DataRow row in dr)
                        {
                            // Child rows with a zero quantity are skipped.
                            double row_qty                                  = ABConvert.ToDouble(row["child_qty"]);
                            if (row_qty != 0)
                            {
                                AbIStockPosting newPosting              = new AbIStockPosting();

                                //OUT QTY STOCK
                                newPosting.detail_id                    = StockPosting.detail_id;
                                // The children keep the parent's detail id, warehouse, party,
                                // attributes, remark and direction, so Save writes them under the
                                // parent's line.
                                newPosting.item_id                      = ABConvert.ToString(row["child_item_id"]);
                                newPosting.unit_id                      = ABConvert.ToString(row["child_unit_id"]);
                                newPosting.sub_item_id                  = "";                   // No need SubItem for Bundle Items child
                                newPosting.warehouse_id               = StockPosting.warehouse_id;
                                newPosting.party_id                     = StockPosting.party_id;
                                newPosting.attribute1_id              = StockPosting.attribute1_id;
                                newPosting.attribute2_id              = StockPosting.attribute2_id;
                                newPosting.attribute3_id              = StockPosting.attribute3_id;
                                newPosting.attribute4_id              = StockPosting.attribute4_id;
                                newPosting.attribute5_id              = StockPosting.attribute5_id;

                                // Child quantity is the parent's quantity times the child factor:
                                // a parent of 2 with child_qty 3 gives 6. With
                                // child_item_stock_vs_pack 12 the pack quantity is 0.5, and a
                                // factor of 0 leaves pack equal to qty.
                                newPosting.qty                          = StockPosting.qty * row_qty;
                                double child_item_stock_vs_pack         = ABConvert.ToDouble(row["child_item_stock_vs_pack"]);
                                if (child_item_stock_vs_pack == 0)
                                {
                                    newPosting.pack_qty                 = newPosting.qty;
                                }
                                else
                                {
                                    newPosting.pack_qty                 = newPosting.qty / child_item_stock_vs_pack;
                                }

                                // The parent amount is shared out by child_cost_percentage: an
                                // amount of 1000 at 40 gives 400, so the rate is 400 / 6 = 66.67.
                                // The rate falls back to the amount itself only when the child
                                // quantity is 0, which happens when the parent qty is 0.
                                newPosting.amount                       = StockPosting.amount * ABConvert.ToDouble(row["child_cost_percentage"]) / 100;
                                if (newPosting.qty != 0)
                                {
                                    newPosting.rate                     = newPosting.amount / newPosting.qty;
                                }
                                else
                                {
                                    newPosting.rate                     = newPosting.amount;
                                }

                                // Effective rate is shared out the same way and then spread over
                                // each unit of child. A parent effective rate of 500 at 40 percent
                                // with child_qty 3 gives 500 * 40 / 100 / 3 = 66.67. This matches
                                // the rate above when the parent's effective rate is its amount
                                // over its quantity (1000 / 2).
                                newPosting.effective_rate               = StockPosting.effective_rate * ABConvert.ToDouble(row["child_cost_percentage"]) / 100 / row_qty;
                                newPosting.remark                       = StockPosting.remark;
                                newPosting.ri_tag                       = StockPosting.ri_tag;

                                lstStockPosting.Add(newPosting);
                            }
                        }
                        // The list has not grown past its count before this bundle only if this
                        // bundle had no non-zero child row.
                        if (lstStockPosting.Count <= count_before_bundle)
                        {
                            // A bundle with no usable child ends the whole call, and the caller
                            // gets null with this message.
                            error                                       = "Bundle Item Quantity not Set";
                            return null;
                        }
                    }
                    else
                    {
                        // Postings that are not bundles pass through as the same objects.
                        lstStockPosting.Add(StockPosting);
                    }
                }
            }

            // The properties are fetched again over the expanded list, so the returned set also
            // has rows for the child items now in the list.
            if (bundle_item_available)
            {
                item_ids                            = string.Empty;
                foreach (AbIStockPosting StockPosting in lstStockPosting)
                {
                    if (!item_ids.Contains("'" + GuidText(StockPosting.item_id) + "',"))
                    {
                        item_ids                                    = item_ids + "'" + GuidText(StockPosting.item_id) + "',";
                    }
                }
                // TrimEnd removes the trailing comma. The list is not empty, since every bundle
                // that got this far added at least one child.
                item_ids                            = item_ids.TrimEnd(',');

                //-------------------------GET ITEM PROPERTIGES

                dsProperty                          = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemProperty,
                    out error,
                    new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                              0),
                        new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                                 0),
                        new QueryParamML(ParamTypeML.ReplaceInQuery,    FABDataService.GetRecursiveParentCompany(apiData, info.parent_company_id),   0),
                        new QueryParamML(ParamTypeML.ReplaceInQuery,    item_ids,                                   0),
                        new QueryParamML(ParamTypeML.Date,      vdate,                                              0)
                        });
            }

            // With no bundle this is the set from the first query. After a second query it is that
            // query's result, with error holding that query's error text.
            return dsProperty;
        }

        /// <summary>
        /// Returns the Guid's standard text form for a valid GUID, or an empty string otherwise.
        /// This way only GUID text, or nothing, goes between the quotes of the queries built in
        /// this file.
        /// </summary>
        private static string GuidText(string value)
        {
            return AbValidateData.IsValidGUID(value) ? ABConvert.ToGuid(value).ToString() : "";
        }

        /// <summary>
        /// Runs the GetItemBalanceNew query for the quoted id list as of vdate and returns its
        /// first table, or null when nothing comes back. Extra conditions are built as a text
        /// fragment starting with " and": a branch filter for multi-location companies, the
        /// with_jobber flag (0 for ordinary stock, 1 for jobber stock) and, for jobber stock, the
        /// party. The query's error text is not passed back to the caller.
        /// </summary>
        private static DataTable GetItemBalance(APIExtendedData apiData, string item_ids, string location_id,
            string party_id, string vid, string vdate, int with_jobber)
        {
            string error                                    = string.Empty;

            string qry = "";

            // Branch filtering applies only in multi-location companies and only when a location
            // was given. Otherwise rows from all branches come back and callers add them up.
            if (ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location == true && ABConvert.ToGuid(location_id) != Guid.Empty)
            {
                qry                                         = qry + " and branch_id = '" + GuidText(location_id) + "'";
            }

            if (offlineparameters.isMDBDataModeforService() == true)
            {   //ON OLE DB-MS-ACCESS NUMERIC VALUES CAN NOT BE TESTED WITH "IS NULL" QUERY
                // val(x & '') turns a missing value into 0 before comparing, matching ifnull(x,0)
                // in the other branch. A row with no with_jobber value therefore counts as
                // with_jobber 0.
                qry                                         = qry + " and val(st.with_jobber & '') = " + with_jobber;
            }
            else
            {
                qry                                         = qry + " and ifnull(st.with_jobber,0) = " + with_jobber;
            }

            // The party narrows jobber stock to one jobber. With with_jobber 0 the party is
            // ignored, which is why Save can pass party_id to both of its balance calls.
            if (with_jobber == 1 && ABConvert.ToGuid(party_id) != Guid.Empty)
            {
                qry                                         = qry + " and party_id = '" + GuidText(party_id) + "'";
            }


            DataSet dsTemp                                  = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemBalanceNew, out error,
                new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                  0),
                    new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                     0),
                    new QueryParamML(ParamTypeML.ReplaceInQuery,    item_ids,                               0),
                    new QueryParamML(ParamTypeML.Date,      vdate,                                  0),
                    new QueryParamML(ParamTypeML.Guid,      vid,                                    0),
                    new QueryParamML(ParamTypeML.ReplaceInQuery,    qry,                                    0)
                    });
            // An empty result gives null, which callers treat as a balance of zero.
            if (ABConvert.IsEmptyDataSet(dsTemp))
            {
                return null;
            }
            return dsTemp.Tables[0];
        }

        private static DataTable GetSubItemBalance(APIExtendedData apiData, string item_ids, string location_id,
            string warehouse_id, string vid, string vdate, int with_jobber, bool warehouse_at_detail_level)
        {
            string error                                    = string.Empty;
            warehouse_id                                    = ABConvert.ToGuid(warehouse_id).ToString();

            //"If WithJoober=0 Then WarehouseID=BlankGUID" and so that "WarehouseID='' Or WarehouseID Is Null" is not required to add in the query.
            //Hence the flow will never enter into first "with_jobber==1"

            string qry                                  = "";

            DataAccess.GetQuerySubType subtype      = DataAccess.GetQuerySubType.GetSubItemBalance;

            if (with_jobber == 1)
            {
                subtype     = DataAccess.GetQuerySubType.GetSubItemBalance_WithJoober;
                if (offlineparameters.isMDBDataModeforService() == true)
                {
                    qry                                 = qry + " and (st.party_id & '') = '" + warehouse_id + "' ";
                }
                else
                {
                    qry                                 = qry + " and ifnull(st.party_id, '') = '" + warehouse_id + "' ";
                }
            }

            if (warehouse_at_detail_level)
            {
                subtype                                 = DataAccess.GetQuerySubType.GetSubItemBalanceWithWarehouse;
            }

            if (subtype == DataAccess.GetQuerySubType.GetSubItemBalance && AbValidateData.IsValidGUID(warehouse_id))
            {
                if (offlineparameters.isMDBDataModeforService() == true)
                {
                    qry                                     = qry + " and (st.warehouse_id & '') = '" + warehouse_id + "' ";
                }
                else
                {
                    qry                                     = qry + " and ifnull(st.warehouse_id, '') = '" + warehouse_id + "' ";
                }
            }

            DataSet dsTemp                              = DataAccess.GetData(apiData, DatabaseType.Online, subtype, out error,
                new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                  0),
                    new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                     0),
                    new QueryParamML(ParamTypeML.ReplaceInQuery,    item_ids,                               0),
                    new QueryParamML(ParamTypeML.Guid,      location_id,                            0),
                    new QueryParamML(ParamTypeML.ReplaceInQuery,    qry,                                    0),
                    new QueryParamML(ParamTypeML.Guid,      vid,                                    0),
                    new QueryParamML(ParamTypeML.Date,      vdate,                                  0)
                    });
            if (ABConvert.IsEmptyDataSet(dsTemp))
            {
                return null;
            }
            return dsTemp.Tables[0];
        }

        /// <summary>
        /// Queues a balance-table entry that cancels every ordinary (non-jobber) et_stock row of
        /// this voucher type, limited to the opening's branch and warehouse when the company uses
        /// them. For OPENING_STOCK, data must be an AbIOpeningStock; for OPENING_STOCK_BARCODE, an
        /// AbIBarcodeOpeningStock. Any other vtype adds no branch or warehouse condition. Nothing
        /// is written here; the entries only go into lstSetData.
        /// </summary>
        internal static void ReverseStockBalanceOpening(APIExtendedData apiData, AbMenuMaster vtype, Object data,
            List<SetDataInfo> lstSetData)
        {
            // The general setup decides the branch filter, and the inventory setup decides the
            // warehouse filter.
            AbICompanyGeneralSetup info                                     = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup info1                                         = ServerStatic.GetCompanyInventorySetup(apiData);

            string error                                                        = "";
            // The voucher type's number limits the rows to this kind of opening entry.
            string where_clause                                                 = " and vtype = " + vtype.GetHashCode();

            if (vtype == AbMenuMaster.OPENING_STOCK)
            {
                AbIOpeningStock info2                  = data as AbIOpeningStock;

                // The branch condition is added only in multi-location companies. Otherwise rows
                // from every branch of this voucher type are included.
                if (info.is_multi_location == true)
                {
                    where_clause                                                += " And branch_ID IN ('" + GuidText(info2.location_id) + "')";
                }

                // The warehouse condition is added only when warehouses are managed. Otherwise
                // rows from all warehouses are reversed.
                if (info1.manage_warehouse_option != ABWarehouseOption.None)
                {
                    where_clause                    += " And warehouse_ID IN ('" + GuidText(info2.warehouse_id) + "')";
                }
            }
            else if(vtype == AbMenuMaster.OPENING_STOCK_BARCODE)
            {
                AbIBarcodeOpeningStock info2            = data as AbIBarcodeOpeningStock;

                if (info.is_multi_location == true)
                {
                    where_clause                        += " And branch_ID IN ('" + GuidText(info2.location_id) + "')";
                }

                if (info1.manage_warehouse_option != ABWarehouseOption.None)
                {
                    where_clause                        += " And warehouse_ID IN ('" + GuidText(info2.warehouse_id) + "')";
                }
            }

            // Reads each row's branch, warehouse, item, quantity and direction. Jobber rows are
            // excluded, just as Save never writes a balance entry for them.
            DataSet dsTemp                          = FABDataService.GetMisc(apiData,
                "select branch_id, warehouse_id, item_id, qty, ri_tag " +
                " from et_stock " +
                " where company_id = '" + apiData.company_id + "' and ifnull(with_jobber, 0) = 0 " + where_clause, DatabaseType.Online, out error, true);
            // With no rows, nothing is queued.
            if (AbValidateData.IsNotValidDataSet(dsTemp))
            {
                return;
            }

            foreach (DataRow row in dsTemp.Tables[0].Rows)
            {
                double balance_qty                                              = 0;
                // Each row is undone by its opposite: a receipt of 5 queues -5, and an issue of 5
                // queues +5.
                if (ABConvert.ToInt32(row["ri_tag"]) == AbReceiptIssue.Receipt.GetHashCode())
                {
                    balance_qty                                                 = -1 * ABConvert.ToDouble(row["qty"]);
                }
                else
                {
                    balance_qty                                                 = ABConvert.ToDouble(row["qty"]);
                }

                // Each balance entry gets a new id, the current time, the enterprise and company,
                // and the row's branch, warehouse and item. This is the same parameter order Save
                // uses for SaveEtStockBalance.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtStockBalance,
                                    new QueryParamML[]{
                                                new QueryParamML(ParamTypeML.Guid,      Guid.NewGuid(),                             0),
                                                new QueryParamML(ParamTypeML.DateTime,  System.DateTime.Now,                        0),
                                                new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                      0),
                                                new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                         0),
                                                new QueryParamML(ParamTypeML.Guid,      ABConvert.ToGuid(row["branch_id"]),         0),
                                                new QueryParamML(ParamTypeML.Guid,      ABConvert.ToGuid(row["warehouse_id"]),      0),
                                                new QueryParamML(ParamTypeML.Guid,      ABConvert.ToGuid(row["item_id"]),           0),
                                                new QueryParamML(ParamTypeML.Decimal,   balance_qty,                                0)
                    }));
            }
        }

        /// <summary>
        /// Queues balance-table entries for every ordinary (non-jobber), not-cancelled et_stock row
        /// of voucher vid. With Reverse true, each row's effect is negated. With Reverse false, the
        /// row's own effect is queued again, so a receipt of 5 adds +5. The Query holds two texts,
        /// and the second uses the val(x &amp; '') form that the file uses for the MDB data mode.
        /// </summary>
        internal static void ReverseStockBalance(APIExtendedData apiData, string vid, bool Reverse,
            List<SetDataInfo> lstSetData)
        {
            // UpdateStockBalanceTableApplicable returns true, so this guard always passes.
            if (!UpdateStockBalanceTableApplicable())
            {
                return;
            }

            string error                                = "";
            DataSet dsTemp                              = FABDataService.GetMisc(apiData,
                new Query("select branch_id, warehouse_id, item_id, qty, ri_tag " +
                            " from et_stock " +
                            " where company_id = '" + apiData.company_id + "' and vid = '" + GuidText(vid) + "' and ifnull(cancel_flag, 0) = 0 and ifnull(with_jobber, 0) = 0 ",

                            " select branch_id, warehouse_id, item_id, qty, ri_tag " +
                            " from et_stock " +
                            " where company_id = '" + apiData.company_id + "' and vid = '" + GuidText(vid) + "' and val(cancel_flag & '') = 0 and val(with_jobber & '') = 0 "),

                DatabaseType.Online, out error, true);
            // When the voucher has no live rows, nothing is queued.
            if (AbValidateData.IsNotValidDataSet(dsTemp))
            {
                return;
            }

            foreach (DataRow row in dsTemp.Tables[0].Rows)
            {
                double balance_qty                      = 0;
                if (Reverse)
                {   //WHILE CANCELLING (WHEN ONLINE)
                    // A receipt of 5 becomes -5 and an issue of 5 becomes +5, which takes the
                    // voucher's effect out of the balances.
                    if (ABConvert.ToInt32(row["ri_tag"]) == AbReceiptIssue.Receipt.GetHashCode())
                    {
                        balance_qty                     = -1 * ABConvert.ToDouble(row["qty"]);
                    }
                    else
                    {
                        balance_qty                     = ABConvert.ToDouble(row["qty"]);
                    }
                }
                else
                {   //WHILE UNDO CODE RUNNING (WHEN OFFLINE)
                    // These are the same signs as Save's balance entry, receipt +qty and issue
                    // -qty, which puts the voucher's effect back.
                    if (ABConvert.ToInt32(row["ri_tag"]) == AbReceiptIssue.Receipt.GetHashCode())
                    {
                        balance_qty                     = ABConvert.ToDouble(row["qty"]);
                    }
                    else
                    {
                        balance_qty                     = -1 * ABConvert.ToDouble(row["qty"]);
                    }
                }

                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtStockBalance,
                                new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,      Guid.NewGuid(),                             0),
                                        new QueryParamML(ParamTypeML.DateTime,  System.DateTime.Now,                        0),
                                        new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                      0),
                                        new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                         0),
                                        new QueryParamML(ParamTypeML.Guid,      ABConvert.ToGuid(row["branch_id"]),         0),
                                        new QueryParamML(ParamTypeML.Guid,      ABConvert.ToGuid(row["warehouse_id"]),      0),
                                        new QueryParamML(ParamTypeML.Guid,      ABConvert.ToGuid(row["item_id"]),           0),
                                        new QueryParamML(ParamTypeML.Decimal,   balance_qty,                                0)
                                }));
            }
        }

        /// <summary>
        /// Rebuilds the company's balance table. It queues a delete of all the company's balance
        /// rows, then one row for each branch, warehouse and item whose summed non-jobber stock is
        /// not zero. Because the delete is queued ahead of the inserts, running the list in order
        /// leaves only the new sums.
        /// </summary>
        internal static void UpdateAllStockBalance(APIExtendedData apiData, List<SetDataInfo> lstSetData)
        {
            if (!UpdateStockBalanceTableApplicable())
            {
                return;
            }

            // Queued before the query runs, so the delete stays in the list even when the query
            // returns no rows and no new rows follow.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtStockBalanceForCompany,
                new QueryParamML[]{
                                new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                         0)
                }));

            string error                                                    = "";
            DataSet dsTemp                                  = FABDataService.GetMisc(apiData,
                new Query("select branch_id, warehouse_id, item_id, " +
                    " sum(case when ri_tag = 0 then qty else -qty end) as balance " +
                    " from et_stock " +
                    " where company_id = '" + apiData.company_id + "' and ifnull(with_jobber, 0) = 0 " +
                    " group by branch_id, warehouse_id, item_id " +
                    " having sum(case when ri_tag = 0 then qty else -qty end) <> 0 ",

                    " select branch_id, warehouse_id, item_id, " +
                    " sum(iif(ri_tag = 0, qty, -qty)) as balance " +
                    " from et_stock " +
                    " where company_id = '" + apiData.company_id + "' and val(with_jobber & '') = 0 " +
                    " group by branch_id, warehouse_id, item_id " +
                    " having sum(iif(ri_tag = 0, qty, -qty)) <> 0 "),

                DatabaseType.Online, out error, true);
            if (AbValidateData.IsNotValidDataSet(dsTemp))
            {
                return;
            }

            foreach (DataRow row in dsTemp.Tables[0].Rows)
            {
                // Each remaining group becomes one balance row holding its net sum, with a new id
                // and the current time.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtStockBalance,
                                    new QueryParamML[]{
                                                new QueryParamML(ParamTypeML.Guid,      Guid.NewGuid(),                             0),
                                                new QueryParamML(ParamTypeML.DateTime,  System.DateTime.Now,                        0),
                                                new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                      0),
                                                new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                         0),
                                                new QueryParamML(ParamTypeML.Guid,      ABConvert.ToGuid(row["branch_id"]),         0),
                                                new QueryParamML(ParamTypeML.Guid,      ABConvert.ToGuid(row["warehouse_id"]),      0),
                                                new QueryParamML(ParamTypeML.Guid,      ABConvert.ToGuid(row["item_id"]),           0),
                                                new QueryParamML(ParamTypeML.Decimal,   ABConvert.ToDouble(row["balance"]),         0)
                    }));
            }
        }

        /// <summary>
        /// Returns true, so every balance-table step guarded by this method runs.
        /// </summary>
        internal static bool UpdateStockBalanceTableApplicable()
        {
            return true;
        }
        #endregion


        #region Save / Bridge code
        /// <summary>
        /// Queues the writes for every stock posting of voucher vid. Each posting gets one et_stock
        /// row with a cost price, a matching balance-table entry when it is not jobber stock, and
        /// its serial (multi-detail), range and batch rows. Balance tables passed in are used as
        /// they are; a null table is fetched here. Postings whose item is missing from dsItem, or
        /// is a service, composition-based or raw-material-based item, are skipped entirely. The
        /// method always returns Success, and nothing is written until the caller runs lstSetData.
        /// </summary>
        internal static ABServiceRetObject Save(APIExtendedData apiData, AbMenuMaster VType, string location_id,
            string warehouse_id, string vid, string vno, string vdate, string party_id, double conv_rate,
            AbApprovalStatus approval_status, DataSet dsItem, List<AbIStockPosting> lstStockPosting, 
            List<SetDataInfo> lstSetData, string ref_no, string ref_date, DataTable dtBalance,
            DataTable dtBalanceJobber, ABPaymentStageOption payment_stage)
        {
            //-------------------------GET CONFIGURATION
            AbICompanyGeneralSetup info1                            = ServerStatic.GetCompanyGeneralSetup(apiData);
            // The inventory setup supplies the warehouse option and the valuation method used to
            // cost issues.
            AbIInventorySetup info2                                 = ServerStatic.GetCompanyInventorySetup(apiData);


            // Only items that will need a valuation go into the id list: issues, and receipts on a
            // sales return, that are ordinary (non-jobber) stock.
            if(dtBalance == null)
            {
                string item_ids                                     = "";
                foreach (AbIStockPosting sp in lstStockPosting)
                {   //-------------------------IMPORTANT
                    //IF VOUCHER IS SALES RETURN OR PURCHASE THEN STOCK BALANCE NOT REQUIRED
                    //IF ITEM IS "COMPOSITION BASED ITEM" OR "RAW MATERIAL BASED ITEM" THEN STOCK BALANCE NOT REQUIRED
                    //-------------------------
                    DataRow[] dr            = dsItem.Tables[0].Select("id = '" + sp.item_id + "'");
                    if (dr == null || dr.Length == 0)
                    {
                        continue;
                    }
                    DataRow row             = dr[0];
                    AbItemMode Mode         = (AbItemMode)ABConvert.ToInt32(row["item_mode"]);
                    if (ABConvert.ToInt32(row["type"]) == AbItemType.Service.GetHashCode() ||
                        Mode == AbItemMode.CompositionBasedItem ||
                        Mode == AbItemMode.RawMaterialBasedItem)
                    {
                        continue;
                    }
                    // Receipts are valued at their own effective rate below, so they need no
                    // balance. Receipts on SALES_RETURN are the exception, because they are costed
                    // from stock.
                    if (sp.ri_tag == AbReceiptIssue.Receipt &&
                        VType != AbMenuMaster.SALES_RETURN)
                    {
                        continue;
                    }

                    if (sp.with_joober == true)
                    {
                        continue;
                    }

                    // An item issued on several lines is listed once per line; the balance rows
                    // come back either way.
                    item_ids                    = item_ids + "'" + GuidText(sp.item_id) + "',";
                }
                item_ids                = item_ids.TrimEnd(',');

                if (!string.IsNullOrWhiteSpace(item_ids))
                {
                    // party_id is passed, but GetItemBalance applies it only to jobber stock.
                    dtBalance         = GetItemBalance(apiData, item_ids, location_id, party_id, vid, vdate, 0);
                }
            }

            // Uses the same selection as above but keeps only jobber lines, which are read with
            // with_jobber 1 and so limited to party_id.
            if (dtBalanceJobber == null)
            {
                string item_ids                                     = "";
                foreach (AbIStockPosting sp in lstStockPosting)
                {   //-------------------------IMPORTANT
                    //IF VOUCHER IS SALES RETURN OR PURCHASE THEN STOCK BALANCE NOT REQUIRED
                    //IF ITEM IS "COMPOSITION BASED ITEM" OR "RAW MATERIAL BASED ITEM" THEN STOCK BALANCE NOT REQUIRED
                    //-------------------------
                    DataRow[] dr            = dsItem.Tables[0].Select("id = '" + sp.item_id + "'");
                    if (dr == null || dr.Length == 0)
                    {
                        continue;
                    }
                    DataRow row             = dr[0];
                    AbItemMode Mode         = (AbItemMode)ABConvert.ToInt32(row["item_mode"]);

                    if (ABConvert.ToInt32(row["type"]) == AbItemType.Service.GetHashCode() ||
                        Mode == AbItemMode.CompositionBasedItem ||
                        Mode == AbItemMode.RawMaterialBasedItem)
                    {
                        continue;
                    }

                    if (sp.ri_tag == AbReceiptIssue.Receipt &&
                        VType != AbMenuMaster.SALES_RETURN)
                    {
                        continue;
                    }

                    if (sp.with_joober == true)
                    {
                        item_ids                            = item_ids + "'" + GuidText(sp.item_id) + "',";
                    }
                }
                item_ids                            = item_ids.TrimEnd(',');
                
                if (!string.IsNullOrWhiteSpace(item_ids))
                {
                    dtBalanceJobber   = GetItemBalance(apiData, item_ids, location_id, party_id, vid, vdate, 1);
                }
            }

            foreach (AbIStockPosting StockPosting in lstStockPosting)
            {
                DataRow[] dr                                = dsItem.Tables[0].Select("id = '"
                                                            + StockPosting.item_id + "'");
                if (dr == null || dr.Length == 0)
                {
                    continue;
                }
                DataRow row                                 = dr[0];
                AbItemMode Mode                             = (AbItemMode)ABConvert.ToInt32(row["item_mode"]);
                if (ABConvert.ToInt32(row["type"]) == AbItemType.Service.GetHashCode() ||
                    Mode == AbItemMode.CompositionBasedItem ||
                    Mode == AbItemMode.RawMaterialBasedItem)
                {   // for item mode Bundle Item is not handled here, because it is handled before.
                    continue;
                }

                //---------------------------------------

                string warehouseid                                   = (ABConvert.ToGuid(StockPosting.warehouse_id) == Guid.Empty) ? warehouse_id
                                                                       :
                                                                       StockPosting.warehouse_id;
                // A posting with no warehouse of its own takes the voucher's warehouse_id. A
                // receipt, other than on a sales return, is costed at its own effective rate;
                // issues and sales-return receipts are costed from current stock.
                if (StockPosting.ri_tag == AbReceiptIssue.Receipt && VType != AbMenuMaster.SALES_RETURN)
                {
                    StockPosting.cost_price            = StockPosting.effective_rate;
                }
                else
                {
                    double item_balance_qty                     = 0;

                    if (!StockPosting.with_joober)
                    {
                        // Adds up every balance row for the item, narrowed to the posting's
                        // warehouse only when warehouses are managed. Unlike the balance check,
                        // sub items are not separated here.
                        if (dtBalance != null && dtBalance.Rows.Count > 0)
                        {
                            string qry                          = "item_id = '" + StockPosting.item_id + "'";
                            if (info2.manage_warehouse_option != ABWarehouseOption.None &&
                                ABConvert.ToGuid(warehouseid) != Guid.Empty)
                            {
                                qry                             += " and warehouse_id = '" + warehouseid + "'";
                            }

                            DataRow[] dr2                       = dtBalance.Select(qry);
                            if (dr2 != null && dr2.Length > 0)
                            {
                                foreach (DataRow row2 in dr2)
                                {
                                    item_balance_qty            += ABConvert.ToDouble(row2["balance"]);
                                }
                            }
                        }

                        // Zero or negative stock gives a cost of 0 instead of a valuation.
                        if (item_balance_qty <= 0)
                        {
                            StockPosting.cost_price         = 0;
                        }
                        else
                        {
                            // A positive balance is valued by GetStockValuation from the book
                            // start date to vdate, under the company's valuation method, using
                            // both the balance and this posting's quantity.
                            StockPosting.cost_price         = FABDataService.GetStockValuation(apiData, apiData.enterprise_id, apiData.company_id,
                                StockPosting.item_id,
                                location_id, warehouseid, "", vid, ABConvert.ToDateTimeFromString(info1.book_start_date), ABConvert.ToDateTimeFromString(vdate),
                                info2.stock_valuation_method, item_balance_qty, false, StockPosting.qty);
                        }
                    }
                    else
                    {
                        // Jobber balance is matched on item only, because its table was already
                        // limited to party_id. The valuation call gets party_id and, unlike the
                        // ordinary call, no posting quantity.
                        if (dtBalanceJobber != null && dtBalanceJobber.Rows.Count > 0)
                        {
                            DataRow[] dr2                       = dtBalanceJobber.Select("item_id = '" + StockPosting.item_id + "'");
                            if (dr2 != null && dr2.Length > 0)
                            {
                                foreach (DataRow row2 in dr2)
                                {
                                    item_balance_qty            += ABConvert.ToDouble(row2["balance"]);
                                }
                            }
                        }
                        
                        if (item_balance_qty <= 0)
                        {
                            StockPosting.cost_price         = 0;
                        }
                        else
                        {
                            StockPosting.cost_price         = FABDataService.GetStockValuation(apiData, apiData.enterprise_id, apiData.company_id,
                                StockPosting.item_id,
                                location_id, warehouseid, party_id, vid, ABConvert.ToDateTimeFromString(info1.book_start_date), ABConvert.ToDateTimeFromString(vdate),
                                info2.stock_valuation_method, item_balance_qty, false);
                        }
                    }
                    
                }

                // This id links the serial rows queued below to their et_stock row.
                Guid et_stock_detail_id                     = Guid.NewGuid();
                // The parameter order must match the SaveEtStock statement. The unit falls back to
                // the item's stock_unit_id when the posting's unit is not a GUID. Rate and amount
                // go through ToBaseCurrency with conv_rate, while effective rate, cost price and
                // the sales rates are written as given. The remark is cut to 250 characters and
                // the barcode to 50.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtStock,
                    new QueryParamML[] {
                                                new QueryParamML(ParamTypeML.Guid,      et_stock_detail_id.ToString(),                      0),
                                                new QueryParamML(ParamTypeML.DateTime,  System.DateTime.Now,                                0),
                                                new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                              0),
                                                new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                                 0),
                                                new QueryParamML(ParamTypeML.Guid,      location_id,                                        0),
                                                new QueryParamML(ParamTypeML.Guid,      warehouseid,                                        0),
                                                new QueryParamML(ParamTypeML.Int,       VType.GetHashCode(),                                0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.party_id,                              0),
                                                new QueryParamML(ParamTypeML.Guid,      vid,                                                0),
                                                new QueryParamML(ParamTypeML.String,    vno,                                                0),
                                                new QueryParamML(ParamTypeML.Date,      vdate,                                              0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.item_id,                               0),
                                                new QueryParamML(ParamTypeML.Guid,      (AbValidateData.IsValidGUID(StockPosting.unit_id))
                                                                                            ? StockPosting.unit_id
                                                                                            :
                                                                                            ABConvert.ToString(row["stock_unit_id"]),   0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.attribute1_id,                         0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.attribute2_id,                         0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.attribute3_id,                         0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.attribute4_id,                         0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.attribute5_id,                         0),
                                                new QueryParamML(ParamTypeML.Decimal,   StockPosting.qty,                                   0),
                                                new QueryParamML(ParamTypeML.Decimal,   StockPosting.pack_qty,                              0),
                                                new QueryParamML(ParamTypeML.Decimal,   ABConvert.ToBaseCurrency(StockPosting.rate, conv_rate), 0),
                                                new QueryParamML(ParamTypeML.Decimal,   StockPosting.effective_rate,                        0),
                                                new QueryParamML(ParamTypeML.Decimal,   StockPosting.cost_price,                            0),
                                                new QueryParamML(ParamTypeML.Int,       StockPosting.ri_tag.GetHashCode(),                  0),
                                                new QueryParamML(ParamTypeML.String,    ABConvert.LeftString(StockPosting.remark, 250),     0),
                                                new QueryParamML(ParamTypeML.Int,       approval_status.GetHashCode(),                      0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.sub_item_id,                           0),
                                                new QueryParamML(ParamTypeML.Decimal,   ABConvert.ToBaseCurrency(StockPosting.amount, conv_rate),   0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.detail_id,                             0),
                                                new QueryParamML(ParamTypeML.Int,       (StockPosting.with_joober==true) ? 1 : 0,           0),
                                                new QueryParamML(ParamTypeML.Int,       0,                                                  0),
                                                new QueryParamML(ParamTypeML.String,    ABConvert.LeftString(StockPosting.line_level_barcode, 50),     0),
                                                new QueryParamML(ParamTypeML.Decimal,   StockPosting.sales_rate,                                   0),
                                                new QueryParamML(ParamTypeML.Decimal,   StockPosting.wholesale_rate,                               0),
                                                new QueryParamML(ParamTypeML.Decimal,   StockPosting.grand_pack_qty,                                      0),
                                                new QueryParamML(ParamTypeML.Decimal,   StockPosting.mrp,                                         0),
                                                new QueryParamML(ParamTypeML.String,    ref_no,                                          45),
                                                new QueryParamML(ParamTypeML.Date,      ref_date,                                         0),
                                                new QueryParamML(ParamTypeML.Decimal,   StockPosting.dealer_rate,                                 0),                                              new QueryParamML(ParamTypeML.Guid,      StockPosting.project_id,                                   0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.work_order_id,                                0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.site_id,                                      0),
                                                new QueryParamML(ParamTypeML.Guid,      StockPosting.project_activity_id,                          0)
                    }));

                // The balance delta is positive for a receipt and negative for an issue, which
                // keeps the balance table in step with the row just queued. A row held at a
                // jobber is left out, as the stock summary leaves it.
                if(UpdateStockBalanceTableApplicable() && !StockPosting.with_joober)
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtStockBalance,
                        new QueryParamML[]{
                                            new QueryParamML(ParamTypeML.Guid,      Guid.NewGuid(),                             0),
                                            new QueryParamML(ParamTypeML.DateTime,  System.DateTime.Now,                  0),
                                            new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                      0),
                                            new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                         0),
                                            new QueryParamML(ParamTypeML.Guid,      location_id,                                0),
                                            new QueryParamML(ParamTypeML.Guid,      warehouseid,                                0),
                                            new QueryParamML(ParamTypeML.Guid,      StockPosting.item_id,                       0),
                                            new QueryParamML(ParamTypeML.Decimal,   (StockPosting.ri_tag == AbReceiptIssue.Receipt)
                                                                                    ? StockPosting.qty
                                                                                    :
                                                                                    -StockPosting.qty,   0)
                        }));
                }


                // Serial rows are queued only when the posting has some.
                if (StockPosting.multi_detail != null && StockPosting.multi_detail.Count > 0)
                {
                    // The continue moves straight to the next posting, so for these jobber
                    // postings the range and batch rows below are not queued either.
                    if ( (VType == AbMenuMaster.JOB_ORDER_ISSUE || VType == AbMenuMaster.JOB_ORDER_RECEIPT || VType == AbMenuMaster.JOBBER_CHALLAN_RETURN) &&
                        StockPosting.with_joober == true)
                    {   //FOR JOB-ORDER-ISSUE, JOB-ORDER-RECEIPT, JOBBER-CHALLAN-RETURN "WARENHOSE-WISE-MULTI-DETAIL" WILL NOT BE POSTED
                        continue;
                    }
                    foreach (AbIMultiDetailRow mdrow in StockPosting.multi_detail)
                    {
                        double qty = mdrow.qty;
                        double pack_qty = mdrow.pack_qty;
                        double grand_pack_qty = mdrow.grand_pack_qty;
                        // A negative posting quantity makes all of each serial row's quantities
                        // negative, whatever sign they came with: qty 2 on a posting of -2 is
                        // written as -2.
                        if (StockPosting.qty < 0)
                        {
                            qty                                                 = -1 * Math.Abs(qty);
                            pack_qty                                            = -1 * Math.Abs(pack_qty);
                            grand_pack_qty                                      = -1 * Math.Abs(grand_pack_qty);
                        }

                        // Each serial row stores the voucher, the detail id and
                        // et_stock_detail_id, so it can be found from any of them. The IMEI texts
                        // are trimmed and sent with sizes 180, 45 and 45.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtStockMultiDetail,
                            new QueryParamML[] 
                        {
                                new QueryParamML(ParamTypeML.Guid,      Guid.NewGuid().ToString(),   0),
                                new QueryParamML(ParamTypeML.DateTime,  System.DateTime.Now,                  0),
                                new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                      0),
                                new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                         0),
                                new QueryParamML(ParamTypeML.Int,       VType.GetHashCode(),                        0),
                                new QueryParamML(ParamTypeML.Guid,      vid,                                        0),
                                new QueryParamML(ParamTypeML.Guid,      StockPosting.detail_id,                     0),
                                new QueryParamML(ParamTypeML.Guid,      StockPosting.item_id,                       0),
                                new QueryParamML(ParamTypeML.Guid,      StockPosting.sub_item_id,                   0),
                                new QueryParamML(ParamTypeML.String,    ABConvert.ToString(mdrow.imei1).Trim(),     180),
                                new QueryParamML(ParamTypeML.String,    ABConvert.ToString(mdrow.imei2).Trim(),     45),
                                new QueryParamML(ParamTypeML.String,    ABConvert.ToString(mdrow.imei3).Trim(),     45),
                                new QueryParamML(ParamTypeML.Int,       StockPosting.ri_tag.GetHashCode(),          0),
                                new QueryParamML(ParamTypeML.Decimal,   qty,                                        0),
                                new QueryParamML(ParamTypeML.Decimal,   pack_qty,                                   0),
                                new QueryParamML(ParamTypeML.Guid,      et_stock_detail_id,                         0),
                                new QueryParamML(ParamTypeML.Int,       0,                                          0),
                                new QueryParamML(ParamTypeML.Decimal,   grand_pack_qty,                             0),
                                new QueryParamML(ParamTypeML.Decimal,   mdrow.MRP,                                     0),
                                new QueryParamML(ParamTypeML.Decimal,   mdrow.sales_price,                                     0)
                        }));
                    }
                }

                // Range rows are queued for every posting that has them. Each row covers
                // mdrow.from to mdrow.to, with the count from GetQty, negated like the serial rows
                // when the posting quantity is negative.
                if (StockPosting.multi_detail_range != null && StockPosting.multi_detail_range.Count > 0)
                {
                    foreach (AbIMultiDetailRangeRow mdrow in StockPosting.multi_detail_range)
                    {
                        double qty = mdrow.qty;
                        if (StockPosting.qty < 0)
                        {
                            qty                                                 = -1 * Math.Abs(qty);
                        }

                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtMultiDetailRange,
                            new QueryParamML[] 
                        {
                                new QueryParamML(ParamTypeML.Guid,      Guid.NewGuid().ToString(),   0),
                                new QueryParamML(ParamTypeML.DateTime,  System.DateTime.Now,                  0),
                                new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                      0),
                                new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                         0),
                                new QueryParamML(ParamTypeML.Int,       VType.GetHashCode(),                        0),
                                new QueryParamML(ParamTypeML.Guid,      vid,                                        0),
                                new QueryParamML(ParamTypeML.Guid,      StockPosting.detail_id,                     0),
                                new QueryParamML(ParamTypeML.Guid,      StockPosting.item_id,                       0),
                                new QueryParamML(ParamTypeML.String,    mdrow.from,                                 30),
                                new QueryParamML(ParamTypeML.String,    mdrow.to,                                   30),
                                new QueryParamML(ParamTypeML.Int,       (StockPosting.qty < 0) ? -1 * Math.Abs(mdrow.GetQty()) : mdrow.GetQty(), 0),
                                new QueryParamML(ParamTypeML.Int,       StockPosting.ri_tag.GetHashCode(),          0),
                                new QueryParamML(ParamTypeML.DateTime,  vdate,                              0),
                                new QueryParamML(ParamTypeML.Guid,      location_id,                                0),
                                new QueryParamML(ParamTypeML.Guid,      warehouseid,                              0)
                        }));
                    }
                }

                

                // Each batch row is saved through SaveBatchDetail with the posting's detail id,
                // direction and resolved warehouse. The last argument is true only for the first
                // row in the list, compared by reference.
                if (StockPosting.batch_detail != null && StockPosting.batch_detail.Count>0)
                {
                    foreach (AbBatchInfo binfo in StockPosting.batch_detail)
                    {
                        FABDataService.SaveBatchDetail(apiData, VType, vid.ToString(), StockPosting.detail_id, binfo.item_id,
                            binfo.sub_item_id, vno, vdate, location_id, warehouseid, binfo,
                            StockPosting.ri_tag, binfo.free_qty, null, approval_status,
                            binfo.sale_rate, binfo.sale_rate, payment_stage, lstSetData, binfo == StockPosting.batch_detail[0]);
                    }
                }
            }

            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        private static double GetLastPurchaseRate(APIExtendedData apiData, string item_id, string sub_item_id, string vdate)
        {
            string error                                    = string.Empty;

            string qry                                      = "";
            if (ABConvert.ToGuid(sub_item_id) != Guid.Empty)
            {
                if (offlineparameters.isMDBDataModeforService() == false)
                {
                    qry                                         = qry + " and ifnull(det.sub_item_id, '') = '" + GuidText(sub_item_id) + "'";
                }
                else
                {
                    qry                                         = qry + " and (det.sub_item_id & '') = '" + GuidText(sub_item_id) + "'";
                }
            }

            DataSet dsTemp                                  = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetLastPurchaseRate, out error,
                new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid,      apiData.enterprise_id,                  0),
                    new QueryParamML(ParamTypeML.Guid,      apiData.company_id,                     0),
                    new QueryParamML(ParamTypeML.Guid,      item_id,                                0),
                    new QueryParamML(ParamTypeML.Date,      vdate,                                  0),
                    new QueryParamML(ParamTypeML.ReplaceInQuery,    qry,                                0)
                    });
            if (ABConvert.IsEmptyDataSet(dsTemp))
            {
                return 0;
            }
            return ABConvert.ToDouble(dsTemp.Tables[0].Rows[0]["effective_rate"]);
        }

        /// <summary>
        /// Replaces the target's contents with the source's item objects. The objects themselves
        /// are shared, not cloned.
        /// </summary>
        private static void Copy(List<AbItemDetail> item_detail_from, List<AbItemDetail> item_detail_to)
        {
            item_detail_to.Clear();
            foreach (AbItemDetail detail in item_detail_from)
            {
                item_detail_to.Add(detail);
            }
        }
        #endregion

        /// <summary>
        /// Decides whether a document line should be left out of stock posting, returning true to
        /// skip it. For each listed voucher type, one value of the company's stock-posting setting
        /// skips every line of that type. Where the setting is Both, a line is skipped only if it
        /// was made from a line of the counterpart document, meaning its parent has that voucher
        /// type and a valid detail id. Voucher types not listed, and settings that match no test,
        /// return false, so the line is posted.
        /// </summary>
        internal static bool AvoidPosting(APIExtendedData apiData, AbMenuMaster VType, AbItemDetail detail, AbISalesSetup SalesSetup, AbIPurchaseSetup PurchaseSetup,
            AbIDocumentGeneralConfiguration DocumentSetup, ABPaymentStageOption payment_stage)
        {
            AbMenuMaster parentVType                            = FABDataService.GetParentDocument(apiData, VType, payment_stage);

            switch (VType)
            {
                case AbMenuMaster.SALES:
                case AbMenuMaster.AbMenuTaxInvoiceSales:
                    {
                        // On a sales or tax-invoice bill, the SalesVoucher setting skips every
                        // line.
                        if (SalesSetup.stock_posting == ABSalesStockPostingOn.SalesVoucher)
                        {
                            return true;
                        }
                        // The line's own parent: a new company's setups name none for a bill (for a challan, Invoice).
                        if (SalesSetup.stock_posting == ABSalesStockPostingOn.Both &&
                            detail.parent != null && detail.parent.vtype == (int)AbMenuMaster.SALES_CHALLAN &&
                            AbValidateData.IsValidGUID(detail.parent.detail_id))
                        {
                            return true;
                        }
                        break;
                    }
                case AbMenuMaster.SALES_CHALLAN:
                    {
                        // On a delivery challan, the DeliveryChallan setting skips every line.
                        if (SalesSetup.stock_posting == ABSalesStockPostingOn.DeliveryChallan)
                        {
                            return true;
                        }
                        // With Both, a challan line made from a sales or tax-invoice bill line is
                        // skipped, mirroring the sales case. Of a bill and a challan linked line
                        // to line, the later one posts nothing.
                        if (SalesSetup.stock_posting == ABSalesStockPostingOn.Both &&
                            detail.parent != null && (detail.parent.vtype == (int)AbMenuMaster.SALES || detail.parent.vtype == (int)AbMenuMaster.AbMenuTaxInvoiceSales) &&
                            AbValidateData.IsValidGUID(detail.parent.detail_id))
                        {
                            return true;
                        }
                        break;
                    }
                case AbMenuMaster.PURCHASE:
                case AbMenuMaster.AbMenuTaxInvoicePurchase:
                    {
                        // On a purchase or tax-invoice purchase bill, the PurchaseVoucher setting
                        // skips every line.
                        if (PurchaseSetup.stock_posting == ABPurchaseStockPostingOn.PurchaseVoucher)
                        {
                            return true;
                        }
                        // A bill's line made from a goods receipt's (GRN, purchase challan, material or goods receipt): the receipt posted the goods.
                        if (PurchaseSetup.stock_posting == ABPurchaseStockPostingOn.Both &&
                            detail.parent != null && ABConvertBusiness.GetMenuGroup((AbMenuMaster)detail.parent.vtype) == AbMenuGroup.Delivery &&
                            AbValidateData.IsValidGUID(detail.parent.detail_id))
                        {
                            return true;
                        }
                        break;
                    }
                case AbMenuMaster.GRN:
                case AbMenuMaster.PurchaseChallan:
                case AbMenuMaster.AbMenuTaxInvoicePurchaseReceipt:
                    {
                        // On a GRN, a purchase challan or a purchase receipt invoice, the
                        // GoodReceiptNotes setting skips every line.
                        if (PurchaseSetup.stock_posting == ABPurchaseStockPostingOn.GoodReceiptNotes)
                        {
                            return true;
                        }
                        // The line's own parent, as the sales challan's: a GRN's or purchase challan's line made from a purchase bill's, which posted the goods.
                        if (PurchaseSetup.stock_posting == ABPurchaseStockPostingOn.Both &&
                            detail.parent != null && (detail.parent.vtype == (int)AbMenuMaster.PURCHASE || detail.parent.vtype == (int)AbMenuMaster.AbMenuTaxInvoicePurchase) &&
                            AbValidateData.IsValidGUID(detail.parent.detail_id))
                        {
                            return true;
                        }
                        break;
                    }
                case AbMenuMaster.AbMenuSalesReturn:
                    {
                        // Only the setting decides here; a credit-note return has no parent check.
                        if (SalesSetup.sales_return_stock_posting == ABSalesReturnStockPostingOn.CreditNote)
                        {
                            return true;
                        }
                        break;
                    }
                case AbMenuMaster.SALES_RETURN:
                    {
                        // On a sales return, the SalesReturn setting skips every line.
                        if (SalesSetup.sales_return_stock_posting == ABSalesReturnStockPostingOn.SalesReturn)
                        {
                            return true;
                        }
                        // The line's own parent, as the sales cases': a return's line made from a return challan's, which took the goods in.
                        if (SalesSetup.sales_return_stock_posting == ABSalesReturnStockPostingOn.Both &&
                            detail.parent != null && detail.parent.vtype == (int)AbMenuMaster.InventoryDeliveryReturn &&
                            AbValidateData.IsValidGUID(detail.parent.detail_id))
                        {
                            return true;
                        }
                        break;
                    }
                case AbMenuMaster.PURCHASE_RETURN:
                    {
                        // On a purchase return, the PurchaseReturn setting skips every line.
                        if (PurchaseSetup.purchase_return_stock_posting == ABPurchaseReturnStockPostingOn.PurchaseReturn)
                        {
                            return true;
                        }
                        // The line's own parent, as SALES_RETURN's: a return's line made from a goods return note's, which issued the goods.
                        if (PurchaseSetup.purchase_return_stock_posting == ABPurchaseReturnStockPostingOn.Both &&
                            detail.parent != null && detail.parent.vtype == (int)AbMenuMaster.GOOD_RETURN_NOTES &&
                            AbValidateData.IsValidGUID(detail.parent.detail_id))
                        {
                            return true;
                        }
                        break;
                    }
                case AbMenuMaster.GOOD_RETURN_NOTES:
                    {
                        // Only the setting decides here; no Both case is tested.
                        if (PurchaseSetup.purchase_return_stock_posting == ABPurchaseReturnStockPostingOn.GoodReturnNotes)
                        {
                            return true;
                        }
                        break;
                    }
            }

            // Any other voucher type, or a setting that matched no test above, posts the line.
            return false;
        }

        /// <summary>
        /// Turns a voucher's item lines into stock postings and appends them to lstStockPosting.
        /// Lines that AvoidPosting rejects are dropped. Under line-level barcode distribution,
        /// GenericMRP lines are split into one line per attribute-and-barcode combination. Each
        /// remaining line is then posted posting_count times, counting from pass 1; pass 2 is the
        /// second side of a two-sided voucher, such as the jobber receipt of a jobber challan, the
        /// destination of a production or site move, or consumption issued at a jobber. Nothing is
        /// added when item_detail is null or empty, or when every line is skipped.
        /// </summary>
        internal static void AddItemDetailInPosting(APIExtendedData apiData, AbMenuMaster VType,
            List<AbItemDetail> item_detail, int posting_count, string warehouse_id, string to_warehouse_id, string party_id,
            string header_narration,
            string to_project_id, string to_work_order_id, string to_site_id, string to_project_activity_id, List<AbIStockPosting> lstStockPosting,
            ABPaymentStageOption payment_stage)
        {
            if (item_detail == null || item_detail.Count <= 0)
            {
                return;
            }

            List<AbItemDetail> items_for_posting               = new List<AbItemDetail>();

            // The setups are read once per call and shared by every line.
            AbICompanyGeneralSetup       GeneralSetup           = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup            InventorySetup         = ServerStatic.GetCompanyInventorySetup(apiData);
            AbISalesSetup                SalesSetup             = ServerStatic.GetCompanySalesSetup(apiData);
            AbIPurchaseSetup             PurchaseSetup          = ServerStatic.GetCompanyPurchaseSetup(apiData);
            AbIDocumentGeneralConfiguration DocumentSetup       = ServerStatic.GetDocumentSetup(apiData, VType);

            foreach (AbItemDetail detail in item_detail)
            {
                // AvoidPosting is given the line, so its parent link can decide the skip.
                if (AvoidPosting(apiData, VType, detail, SalesSetup, PurchaseSetup, DocumentSetup, payment_stage))
                {
                    continue;
                }

                items_for_posting.Add(detail);
            }

            if (items_for_posting.Count <= 0)
            {
                return;
            }

            //FOR TRANSACTIONS WHICH HAS ATTRIBUTE DETAILS INSIDE ITEM DETAILS -- START
            List<AbItemDetail> items_for_posting_after_barcode_split      = new List<AbItemDetail>();
            // The split happens only under the two LineLevelBarcodeDistribution settings. Under
            // any other setting, the filtered lines are copied over unchanged.
            if (InventorySetup.item_document_attribute_input_as == ABItemDocumentAttributeInputAs.LineLevelBarcodeDistribution ||
                InventorySetup.item_document_attribute_input_as == ABItemDocumentAttributeInputAs.LineLevelBarcodeDistributionWithoutAmountCalculation)
            {	//SPLIT ITEM DETAIL ON LINE LEVEL BARCODE BASIS
                foreach (AbItemDetail detail in items_for_posting)
                {
                    // Only GenericMRP items that have barcode details are split; other lines pass
                    // through as they are.
                    if (detail.item_info.garment_item_type != ABBusinessItemType.GenericMRP ||
                        detail.barcode_details == null || detail.barcode_details.Count <= 0)
                    {
                        items_for_posting_after_barcode_split.Add(detail);
                    }
                    else
                    {
                        Dictionary<string, AbItemDetail> dicItemDetail       = new Dictionary<string, AbItemDetail>();

                        foreach (AbIBarcode bd in detail.barcode_details)
                        {
                            // Barcode rows with the same line, item, sub item, unit, five
                            // attributes and barcode merge into one clone. Two rows of 3 and 2 for
                            // one barcode become a single line of 5.
                            string key                                          = detail.id + "|" + detail.item.id + "|"
                                                                                    + detail.sub_item.id + "|" + detail.unit.id + "|"
                                                                                    + bd.attrib1.id + "|" + bd.attrib2.id + "|" + bd.attrib3.id + "|" + bd.attrib4.id + "|" + bd.attrib5.id + "|"
                                                                                    + bd.barcode;
                                                                                
                            if (!dicItemDetail.ContainsKey(key))
                            {
                                dicItemDetail.Add(key, new AbItemDetail());
                                // The JSON round trip gives an independent copy of the line, so
                                // setting the clone's attributes, quantities and amount leaves the
                                // original line and the other clones untouched.
                                dicItemDetail[key]                                  = ABConvert.JsonToClass(typeof(AbItemDetail), ABConvert.ClassToJson(detail)) as AbItemDetail;
                                
                                dicItemDetail[key].attribute_list[0].id                  = bd.attrib1.id;
                                dicItemDetail[key].attribute_list[1].id                  = bd.attrib2.id;
                                dicItemDetail[key].attribute_list[2].id                  = bd.attrib3.id;
                                dicItemDetail[key].attribute_list[3].id                  = bd.attrib4.id;
                                dicItemDetail[key].attribute_list[4].id                  = bd.attrib5.id;

                                dicItemDetail[key].line_level_barcode               = bd.barcode;

                                // The clone keeps the line's rate, and its amount is the share
                                // of the line amount for its quantity.
                                dicItemDetail[key].qty                              = bd.qty;
                                dicItemDetail[key].pack_qty                         = bd.pack_qty;
                                dicItemDetail[key].grand_pack_qty                   = bd.gpack_qty;
                                // A line of qty 10 and amount 500 split into barcode rows of 4 and
                                // 6 gives clones with amounts 200 and 300. With a line qty of 0,
                                // the first clone for a key takes the whole amount, and later rows
                                // for that key add nothing.
                                dicItemDetail[key].amount                           = (detail.qty != 0) ? detail.amount * bd.qty / detail.qty : detail.amount;
                            }
                            else
                            {
                                dicItemDetail[key].qty                              += bd.qty;
                                dicItemDetail[key].pack_qty                         += bd.pack_qty;
                                dicItemDetail[key].grand_pack_qty                   += bd.gpack_qty;
                                dicItemDetail[key].amount                           += (detail.qty != 0) ? detail.amount * bd.qty / detail.qty : 0;
                            }
                        }

                        foreach (string key in dicItemDetail.Keys)
                        {
                            // The clones take the original line's place in the list that is
                            // posted.
                            items_for_posting_after_barcode_split.Add(dicItemDetail[key]);
                        }
                    }
                }
            }
            else
            {
                Copy(items_for_posting, items_for_posting_after_barcode_split);
            }
            //FOR TRANSACTIONS WHICH HAS ATTRIBUTE DETAILS INSIDE ITEM DETAILS -- END

            AbIStockPosting StockPosting             = null;
            foreach (AbItemDetail detail in items_for_posting_after_barcode_split)
            {
                // posting_count sets how many passes each line gets. Each pass appends its own
                // postings, and pass 2 is turned around or moved as chosen below.
                for (int i = 1; i <= posting_count; i++)
                {
                    // When the voucher type, under the issue-to-floor setting, needs the jobber
                    // consumption panel, pass 2 issues stock at the jobber instead of repeating
                    // the line. It issues one posting per consumption row, or the line itself when
                    // there are no rows.
                    if (AbGeneralFunction.IsJobberConsumptionPanelRequired(VType, InventorySetup.issue_to_floor_treat_as) && i == 2)
                    {
                        if(detail.jobber_consumption_details != null && detail.jobber_consumption_details.Count > 0)
                        {
                            foreach (AbIJobberConsumptionDetailRow jRow in detail.jobber_consumption_details)
                            {
                                StockPosting                        = new AbIStockPosting();

                                StockPosting.detail_id              = detail.id;
                                StockPosting.item_id                = jRow.item.id;

                                // Production_Without_consumption_Adjustment issues its consumption
                                // from to_warehouse_id and not at a jobber. Every other type uses
                                // the line's warehouse, or the voucher's warehouse if the line has
                                // none, and marks the issue as jobber stock of party_id.
                                if (VType == AbMenuMaster.Production_Without_consumption_Adjustment)
                                {
                                    StockPosting.warehouse_id         = to_warehouse_id;
                                }
                                else
                                {
                                    StockPosting.warehouse_id         = ABConvert.ToGuid(detail.warehouse.id) != Guid.Empty
                                                                        ? detail.warehouse.id
                                                                        : warehouse_id;
                                }

                                StockPosting.sub_item_id            = jRow.sub_item.id;
                                StockPosting.attribute1_id          = jRow.attribute_list[0].id;
                                StockPosting.attribute2_id          = jRow.attribute_list[1].id;
                                StockPosting.attribute3_id          = jRow.attribute_list[2].id;
                                StockPosting.attribute4_id          = jRow.attribute_list[3].id;
                                StockPosting.attribute5_id          = jRow.attribute_list[4].id;
                                StockPosting.unit_id                = jRow.unit.id;

                                StockPosting.grand_pack_qty         = jRow.gpack_qty;
                                StockPosting.pack_qty               = jRow.pack_qty;
                                StockPosting.qty                    = jRow.qty;
                                StockPosting.rate                   = jRow.rate;
                                StockPosting.amount                 = jRow.amount;

                                StockPosting.ri_tag                 = AbReceiptIssue.Issue;
                                if (VType != AbMenuMaster.Production_Without_consumption_Adjustment)
                                {
                                    StockPosting.with_joober    = true;
                                    StockPosting.party_id       = party_id;
                                }

                                // A consumption row's effective rate is its plain rate. No project
                                // fields are set on these issues.
                                StockPosting.effective_rate         = jRow.rate;

                                StockPosting.remark                 = header_narration + " " + detail.remark;

                                // Every consumption issue gets the parent line's serial list, and
                                // all of them share that same list object.
                                StockPosting.multi_detail           = detail.multi_details;

                                lstStockPosting.Add(StockPosting);
                            }
                        }
                        else
                        {
                            // With no consumption rows, the line itself is issued at the jobber,
                            // with its own project fields and effective rate. In this branch
                            // with_joober and party_id are set for every voucher type, including
                            // the adjustment type.
                            StockPosting                        = new AbIStockPosting();

                            StockPosting.detail_id              = detail.id;
                            if (VType == AbMenuMaster.Production_Without_consumption_Adjustment)
                            {
                                StockPosting.warehouse_id         = to_warehouse_id;
                            }
                            else
                            {
                                StockPosting.warehouse_id         = ABConvert.ToGuid(detail.warehouse.id) != Guid.Empty
                                                                    ? detail.warehouse.id
                                                                    : warehouse_id;
                            }
                            StockPosting.item_id                = detail.item.id;
                            StockPosting.sub_item_id            = detail.sub_item.id;
                            StockPosting.unit_id                = detail.unit.id;
                            StockPosting.attribute1_id          = detail.attribute_list[0].id;
                            StockPosting.attribute2_id          = detail.attribute_list[1].id;
                            StockPosting.attribute3_id          = detail.attribute_list[2].id;
                            StockPosting.attribute4_id          = detail.attribute_list[3].id;
                            StockPosting.attribute5_id          = detail.attribute_list[4].id;

                            StockPosting.project_id = detail.project.id;
                            StockPosting.work_order_id = detail.work_order.id;
                            StockPosting.site_id = detail.site.id;
                            StockPosting.project_activity_id = detail.project_activity.id;

                            StockPosting.qty                    = detail.qty;
                            StockPosting.pack_qty               = detail.pack_qty;
                            StockPosting.grand_pack_qty         = detail.grand_pack_qty;
                            StockPosting.rate                   = detail.rate;
                            StockPosting.amount                 = detail.amount;

                            StockPosting.ri_tag                 = AbReceiptIssue.Issue;
                            StockPosting.with_joober            = true;
                            StockPosting.party_id               = party_id;
                            StockPosting.effective_rate         = detail.effective_rate;

                            StockPosting.remark                 = header_narration + " " + detail.remark;

                            StockPosting.multi_detail           = detail.multi_details;

                            lstStockPosting.Add(StockPosting);
                        }
                    }
                    else
                    {
                        List<AbIBarcode> lstAbIBarcode          = null;
                        bool batch_or_serial_active             = false;

                        // Under line-level attribute distribution, barcode rows are merged by
                        // their five attributes, without the barcode, into one posting each, and
                        // the free quantity is then shared out in proportion. Without barcode
                        // rows, or under any other setting, the line becomes a single posting with
                        // its own attributes and quantity.
                        if (InventorySetup.item_document_attribute_input_as == ABItemDocumentAttributeInputAs.LineLevelAttributeDistribution ||
                            InventorySetup.item_document_attribute_input_as == ABItemDocumentAttributeInputAs.LineLevelAttributeDistributionWithoutAmountCalculation)
                        {	//IF LINE LEVEL ATTRIBUTE DISTRIBUTION IS ON BUT AUTO BARCODE AND EXTRA BARCODE LICENSE NOT ON
                            if(detail.barcode_details != null && detail.barcode_details.Count > 0)
                            {
                                Dictionary<string, AbIBarcode> dicBarcodes = new Dictionary<string, AbIBarcode>();

                                foreach(AbIBarcode bd in detail.barcode_details)
                                {
                                    string key                                          = detail.id + "|" + detail.item.id + "|"
                                                                                        + detail.sub_item.id + "|" + detail.unit.id + "|"
                                                                                        + bd.attrib1.id + "|" + bd.attrib2.id + "|" + bd.attrib3.id + "|" + bd.attrib4.id + "|" + bd.attrib5.id;

                                    if (!dicBarcodes.ContainsKey(key))
                                    {
                                        dicBarcodes.Add(key, new AbIBarcode());
                                        dicBarcodes[key].attrib1.id             = bd.attrib1.id;
                                        dicBarcodes[key].attrib2.id             = bd.attrib2.id;
                                        dicBarcodes[key].attrib3.id             = bd.attrib3.id;
                                        dicBarcodes[key].attrib4.id             = bd.attrib4.id;
                                        dicBarcodes[key].attrib5.id             = bd.attrib5.id;
                                    }

                                    // Quantities add up across rows with the same attributes: two
                                    // rows of 2 and 3 for the same attribute values become one of
                                    // 5.
                                    dicBarcodes[key].qty                        += bd.qty;
                                    dicBarcodes[key].pack_qty                   += bd.pack_qty;
                                    dicBarcodes[key].gpack_qty                  += bd.gpack_qty;
                                }

                                lstAbIBarcode = new List<AbIBarcode>();
                                foreach (string key in dicBarcodes.Keys)
                                {
                                    lstAbIBarcode.Add(dicBarcodes[key]);
                                }
                                // Marks that the quantities came from distribution rows, so the
                                // pack quantities are recomputed from the stock quantity below.
                                batch_or_serial_active  = true;
                            }
                            else
                            {
                                AbIBarcode bd = new AbIBarcode();
                                bd.attrib1.id       = detail.attribute_list[0].id;
                                bd.attrib2.id       = detail.attribute_list[1].id;
                                bd.attrib3.id       = detail.attribute_list[2].id;
                                bd.attrib4.id       = detail.attribute_list[3].id;
                                bd.attrib5.id       = detail.attribute_list[4].id;

                                bd.qty              = detail.qty;

                                lstAbIBarcode = new List<AbIBarcode>();
                                lstAbIBarcode.Add(bd);
                            }
                        }
                        else
                        {
                            AbIBarcode bd   = new AbIBarcode();
                            bd.attrib1.id   = detail.attribute_list[0].id;
                            bd.attrib2.id   = detail.attribute_list[1].id;
                            bd.attrib3.id   = detail.attribute_list[2].id;
                            bd.attrib4.id   = detail.attribute_list[3].id;
                            bd.attrib5.id   = detail.attribute_list[4].id;

                            bd.qty          = detail.qty;

                            lstAbIBarcode   = new List<AbIBarcode>();
                            lstAbIBarcode.Add(bd);
                        }

                        foreach (AbIBarcode bd in lstAbIBarcode)
                        {
                            StockPosting                        = new AbIStockPosting();
                            // Starts with an empty batch list; only the production and
                            // jobber-challan-return types fill it below.
                            StockPosting.batch_detail           = new List<AbBatchInfo>();

                            StockPosting.detail_id              = detail.id;
                            StockPosting.item_id                = detail.item.id;
                            StockPosting.warehouse_id           = ABConvert.ToGuid(detail.warehouse.id) != Guid.Empty
                                                                    ? detail.warehouse.id
                                                                    : warehouse_id;
                            StockPosting.sub_item_id            = detail.sub_item.id;
                            StockPosting.unit_id                = detail.unit.id;
                            StockPosting.attribute1_id          = bd.attrib1.id;
                            StockPosting.attribute2_id          = bd.attrib2.id;
                            StockPosting.attribute3_id          = bd.attrib3.id;
                            StockPosting.attribute4_id          = bd.attrib4.id;
                            StockPosting.attribute5_id          = bd.attrib5.id;

                            if (batch_or_serial_active)
                            {
                                // Free quantity is spread in the ratio of the line's free quantity
                                // to its billed quantity: a row of 4 on a line of 10 with 2 free
                                // posts 4 + 4 * 0.2 = 4.8. With stock_vs_pack 12 that is 0.4
                                // packs, and pack_vs_gpack 2 makes it 0.2 grand packs. A zero
                                // factor means that field is not set.
                                StockPosting.qty                = bd.qty + (bd.qty * (detail.free_qty / detail.qty));

                                if (detail.item_info.stock_vs_pack != 0)
                                {
                                    StockPosting.pack_qty       = StockPosting.qty / (detail.item_info.stock_vs_pack);
                                }
                                if (detail.item_info.pack_vs_gpack != 0)
                                {
                                    StockPosting.grand_pack_qty = StockPosting.pack_qty / (detail.item_info.pack_vs_gpack);
                                }
                            }
                            else
                            {
                                // A single posting gets the whole free quantity: 10 billed and 2
                                // free post 12. Pack quantities are recomputed from 12 only when
                                // there is free stock; otherwise the line's own pack and grand
                                // pack quantities stand.
                                StockPosting.qty                = bd.qty + detail.free_qty;

                                if (detail.free_qty != 0)
                                {
                                    if (detail.item_info.stock_vs_pack != 0)
                                    {
                                        StockPosting.pack_qty   = StockPosting.qty / (detail.item_info.stock_vs_pack);
                                    }
                                    if (detail.item_info.pack_vs_gpack != 0)
                                    {
                                        StockPosting.grand_pack_qty = StockPosting.pack_qty / (detail.item_info.pack_vs_gpack);
                                    }
                                }
                                else
                                {
                                    StockPosting.pack_qty       = detail.pack_qty;
                                    StockPosting.grand_pack_qty = detail.grand_pack_qty;
                                }
                            }

                            StockPosting.rate              = detail.rate;
                            // Every split keeps the line rate and takes its share of the line amount.
                            StockPosting.amount           = (detail.qty != 0) ? detail.amount * bd.qty / detail.qty : detail.amount;

                            StockPosting.line_level_barcode = detail.line_level_barcode;
                            StockPosting.sales_rate         = detail.sales_rate;
                            StockPosting.mrp                = detail.mrp;
                            StockPosting.wholesale_rate     = detail.wholesale_rate;
                            StockPosting.dealer_rate        = detail.dealer_rate;

                            // Picks the direction. A stock adjustment takes each line's own
                            // ri_tag. Pass 2 of a jobber challan or a job order issue is a receipt
                            // marked as jobber stock. Pass 2 of a site reconciliation is a receipt
                            // into the destination project, work order, site and activity.
                            if (VType == AbMenuMaster.STOCK_ADJUSTMENT)
                            {
                                StockPosting.ri_tag = detail.ri_tag;
                            }
                            else if (VType == AbMenuMaster.JOBBER_CHALLAN && i == 2)
                            {
                                StockPosting.ri_tag = AbReceiptIssue.Receipt;
                                StockPosting.with_joober = true;
                            }
                            else if (VType == AbMenuMaster.JOB_ORDER_ISSUE && i == 2)
                            {
                                StockPosting.ri_tag = AbReceiptIssue.Receipt;
                                StockPosting.with_joober = true;
                            }
                            else if (VType == AbMenuMaster.Site_Reconciliation && i == 2)
                            {
                                StockPosting.ri_tag = AbReceiptIssue.Receipt;

                                StockPosting.project_id = to_project_id;
                                StockPosting.work_order_id = to_work_order_id;
                                StockPosting.site_id = to_site_id;
                                StockPosting.project_activity_id = to_project_activity_id;

                            }
                            else
                            {
                                // Other types take their direction from the voucher type (a material
                                // adjustment's line its own, as a stock adjustment's), and the
                                // project fields from the line.
                                StockPosting.ri_tag         = VType == AbMenuMaster.MaterialAdjustment ? detail.ri_tag : AbGeneralFunction.GetReceiptIssueMode(VType);

                                StockPosting.project_id = detail.project.id;
                                StockPosting.work_order_id = detail.work_order.id;
                                StockPosting.site_id = detail.site.id;
                                StockPosting.project_activity_id = detail.project_activity.id;
                            }

                            StockPosting.warehouse_id   = ABConvert.ToGuid(detail.warehouse.id) != Guid.Empty ? detail.warehouse.id : warehouse_id;
                            // For production without consumption and its adjustment, pass 2 gets
                            // the opposite direction to pass 1 and goes to to_warehouse_id.
                            if (VType == AbMenuMaster.Production_Without_consumption || VType == AbMenuMaster.Production_Without_consumption_Adjustment)
                            {
                                if (i == 2)
                                {
                                    StockPosting.warehouse_id = to_warehouse_id;
                                    StockPosting.ri_tag = ABConvertBusiness.ReverseReceiptIssue(StockPosting.ri_tag);
                                }
                            }

                            if (VType == AbMenuMaster.Production_Without_consumption || VType == AbMenuMaster.Production_Without_consumption_Adjustment ||
                                VType == AbMenuMaster.JOBBER_CHALLAN_RETURN)
                            {
                                // These types copy the line's batch entry into the posting's batch
                                // list, which Save writes through SaveBatchDetail.
                                if (detail.batch_detail != null)
                                {
                                    StockPosting.batch_detail.Add(detail.batch_detail);
                                }
                            }

                            // Party, effective rate, remark and serial rows are set on every pass,
                            // so pass 2 of an ordinary line carries the same serial list object as
                            // pass 1.
                            StockPosting.party_id       = party_id;
                            StockPosting.effective_rate = detail.effective_rate;

                            StockPosting.remark         = header_narration + " " + detail.remark;

                            StockPosting.multi_detail   = detail.multi_details;

                            lstStockPosting.Add(StockPosting);
                            //START OF FOR BOM-PRODUCTION
                            if (detail.misc_item_properties != null &&
                                VType != AbMenuMaster.Production_Without_consumption &&
                                ABConvertBusiness.ProcurementForRM(detail.misc_item_properties.procurement) &&
                                AbValidateData.IsValidGUID(detail.misc_item_properties.rm_item_id))
                            {
                                // A line whose item is produced from a raw material gets two more
                                // postings after each of its postings, except on
                                // Production_Without_consumption: a receipt of the same item, and
                                // an issue of the raw-material item. Both are remarked
                                // "Production". This matches the balance check, which skips such
                                // items except on that voucher type.
                                AbIStockPosting StockPostingNew =      new AbIStockPosting();

                                //// Prod Qty Posting
                                StockPostingNew.CopyFrom(StockPosting);
                                // CopyFrom starts from the posting just added, and only the
                                // direction and remark are set after it.
                                StockPostingNew.ri_tag                        = AbReceiptIssue.Receipt;
                                StockPostingNew.remark                        = "Production";

                                lstStockPosting.Add(StockPostingNew);

                                //// RM Qty Posting
                                StockPostingNew                             = new AbIStockPosting();
                                
                                StockPostingNew.CopyFrom(StockPosting);
                                StockPostingNew.ri_tag                      = AbReceiptIssue.Issue;
                                StockPostingNew.remark                      = "Production";

                                // After CopyFrom, only the item id, the direction and the remark
                                // are set here, so the raw-material issue keeps every other value
                                // copied from the produced item's posting.
                                StockPostingNew.item_id                     = detail.misc_item_properties.rm_item_id;

                                lstStockPosting.Add(StockPostingNew);
                            }
                            //END OF FOR BOM-PRODUCTION
                        }
                    }
                }
            }
        }
    }
}
