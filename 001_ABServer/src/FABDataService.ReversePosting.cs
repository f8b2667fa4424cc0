/*
 * Cancels a posted voucher by reading its stored postings and turning every returned row into a
 * queued save entry for a mirrored row. Control passes through one read-then-queue block per
 * posting kind. In each block, DataAccess.GetData fetches the voucher's rows and each row becomes
 * a SetDataInfo whose parameters are copied from the row, with either the direction column flipped
 * or the quantity negated. The caller's list is shared across all blocks, and the reused dsTrans
 * variable is overwritten by each block before it is read. FABStockPosting.ReverseStockBalance
 * runs partway through and appends to the same list.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Queues opposite entries for every posting of one voucher, in this order: ledger lines,
        /// stock movements, stock balances, stock detail lines, outstanding bills, batches,
        /// document links, and leave records for leave vouchers only. Nothing is written here. Each
        /// entry is appended to lstSetData, so the caller must run the list for the cancellation to
        /// take effect, and the list order is the order the entries are queued. The originals are
        /// never touched. Each copy gets a new id, the current time and the status "Cancelled", so
        /// the original and its copy net to zero. Nothing here checks whether the voucher is
        /// already cancelled, so calling this twice for the same voucher queues a second set of
        /// opposite entries.
        /// </summary>
        private static void ReversePosting(APIExtendedData apiData, AbMenuMaster voucher_type, string voucher_id, List<SetDataInfo> lstSetData)
        {
            // The starting value is never used, because each GetData call assigns transData
            // through its out parameter before anything could read it.
            string transData = string.Empty;

            // Every read below is limited to the caller's enterprise and company and to this one
            // voucher. transData is reused for each call and never read.
            DataSet dsTrans = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReverseTransactionMaster, out transData,
         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
         new QueryParamML(ParamTypeML.Guid, apiData.company_id),
         new QueryParamML(ParamTypeML.Guid, voucher_id)
         );

            // An empty result adds nothing and moves on to the next kind of posting, so a voucher
            // that never posted stock, bills or batches still gets its other reversals.
            if (!ABConvert.IsEmptyDataSet(dsTrans))
            {
                // Only the first table of the data set is read. Rows are queued in the order the
                // query returns them, one copy per row, so a voucher with three ledger lines adds
                // three entries here.
                foreach (DataRow dr in dsTrans.Tables[0].Rows)
                {
                    // The copy keeps the voucher_id argument as its voucher id and takes vtype,
                    // vno and vdate from the row, so it stays filed under the same voucher.
                    // debit_credit is flipped by Math.Abs(value - 1): a stored 1 becomes 0 and a
                    // stored 0 becomes 1. DateTime.Now is read again for each row, so copies
                    // queued in one call can carry slightly different times. cheque_no, bank_ref
                    // and beneficiary are passed with sizes 20, 45 and 45.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTransactionMaster,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, dr["branch_id"]),
                        new QueryParamML(ParamTypeML.Int, dr["vtype"]),
                        new QueryParamML(ParamTypeML.Guid, voucher_id),
                        new QueryParamML(ParamTypeML.Guid, dr["detail_id"]),
                        new QueryParamML(ParamTypeML.String, dr["vno"]),
                        new QueryParamML(ParamTypeML.Date, dr["vdate"]),
                        new QueryParamML(ParamTypeML.Guid, dr["gl_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["sl_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["party_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["sub_party_id"]),
                        new QueryParamML(ParamTypeML.String, dr["currency_code"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["amount"]),
                        new QueryParamML(ParamTypeML.Int, Math.Abs(ABConvert.ToInt32(dr["debit_credit"])-1)),
                        new QueryParamML(ParamTypeML.String, "Cancelled"),
                        new QueryParamML(ParamTypeML.Guid, dr["attribute1_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["attribute2_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["attribute3_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["attribute4_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["attribute5_id"]),
                        new QueryParamML(ParamTypeML.String, dr["cheque_no"], 20),
                        new QueryParamML(ParamTypeML.Date, dr["clearing_date"]),
                        new QueryParamML(ParamTypeML.String, dr["bank_ref"], 45),
                        new QueryParamML(ParamTypeML.String, dr["beneficiary"], 45),
                        new QueryParamML(ParamTypeML.Decimal, dr["conv_rate"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["cur_amount"]),
                        new QueryParamML(ParamTypeML.Guid, dr["contra_glid"]),
                        new QueryParamML(ParamTypeML.Guid, dr["contra_sl_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["contra_party_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["contra_sub_party_id"]),
                        new QueryParamML(ParamTypeML.String, dr["ref_doc_no"]),
                        new QueryParamML(ParamTypeML.Date, dr["ref_doc_date"]),
                        new QueryParamML(ParamTypeML.Int, dr["approval_status"]),
                        new QueryParamML(ParamTypeML.Guid, dr["pos_party_id"]),
                        new QueryParamML(ParamTypeML.Int, dr["sub_type"]),
                        new QueryParamML(ParamTypeML.Int, 1),
                        new QueryParamML(ParamTypeML.Guid, dr["bank_statement_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["salesman_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["agent_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["project_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["work_order_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["site_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["project_activity_id"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["cons_conv_rate"])
                        ));
                }
            }

             // dsTrans is overwritten here, so the ledger rows read above are no longer reachable.
             // The ledger copies already sit in lstSetData and do not depend on the data set.
             dsTrans = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReverseStockTransaction, out transData,
         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
         new QueryParamML(ParamTypeML.Guid, apiData.company_id),
         new QueryParamML(ParamTypeML.Guid, voucher_id)
         );

            // This is the same empty check as above. A voucher with no stock movement adds nothing
            // here and goes straight on to the balance reversal.
            if (!ABConvert.IsEmptyDataSet(dsTrans))
            {
                // Each movement row gives one copy. Its rate is settled before the entry is built,
                // because the copy needs a single value for the effective rate parameter.
                foreach (DataRow dr in dsTrans.Tables[0].Rows)
                {
                    // The stored rate is read as a double and later passed as the Decimal
                    // effective rate parameter, unless the purchase challan case below replaces
                    // it.
                    double effective_rate = ABConvert.ToDouble(dr["effective_rate"]);
                    // For a purchase challan the copy takes cost_price as its effective rate, not
                    // the stored effective_rate. The copy then has the same rate as cost_price,
                    // which is passed a few lines below. Other voucher types keep the
                    // effective_rate of the original row.
                    if (ABConvert.ToInt32(dr["vtype"]) == (int)AbMenuMaster.PurChallan)
                    {
                        // The check reads vtype from the row, not the voucher_type argument. For
                        // example, a row with effective_rate 12.5 and cost_price 10 gets 10 for
                        // both rates in its copy when its vtype is a purchase challan. The same
                        // row under any other vtype keeps 12.5 as its effective rate.
                        effective_rate = ABConvert.ToDouble(dr["cost_price"]);
                    }
                    // ri_tag is flipped the same way as debit_credit, 1 to 0 and 0 to 1, while
                    // qty, pack_qty and amount are copied as stored. The copy carries the row's
                    // vid and detail_id, so it is tied to the same voucher line as the original.
                    // line_level_barcode goes through ABConvert.ToString instead of being passed
                    // as the raw row value.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtStock,
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Guid, dr["branch_id"]),
                                new QueryParamML(ParamTypeML.Guid, dr["warehouse_id"]),
                                new QueryParamML(ParamTypeML.Int, dr["vtype"]),
                                new QueryParamML(ParamTypeML.Guid, dr["party_id"]),
                                new QueryParamML(ParamTypeML.Guid, dr["vid"]),
                                new QueryParamML(ParamTypeML.String, dr["vno"]),
                                new QueryParamML(ParamTypeML.Date, dr["vdate"]),
                                new QueryParamML(ParamTypeML.Guid, dr["item_id"]),
                                new QueryParamML(ParamTypeML.Guid, dr["unit_id"]),
                                new QueryParamML(ParamTypeML.Guid, dr["attribute1_id"]),
                                new QueryParamML(ParamTypeML.Guid, dr["attribute2_id"]),
                                new QueryParamML(ParamTypeML.Guid, dr["attribute3_id"]),
                                new QueryParamML(ParamTypeML.Guid, dr["attribute4_id"]),
                                new QueryParamML(ParamTypeML.Guid, dr["attribute5_id"]),
                                new QueryParamML(ParamTypeML.Decimal, dr["qty"]),
                                new QueryParamML(ParamTypeML.Decimal, dr["pack_qty"]),
                                new QueryParamML(ParamTypeML.Decimal, dr["doc_rate"]),
                                new QueryParamML(ParamTypeML.Decimal, effective_rate),
                                new QueryParamML(ParamTypeML.Decimal, dr["cost_price"]),
                                new QueryParamML(ParamTypeML.Int, Math.Abs(ABConvert.ToInt32(dr["ri_tag"]) - 1)),
                                new QueryParamML(ParamTypeML.String, "Cancelled"),
                                new QueryParamML(ParamTypeML.Int, dr["approval_status"]),
                                new QueryParamML(ParamTypeML.Guid, dr["sub_item_id"]),
                                new QueryParamML(ParamTypeML.Decimal, dr["amount"]),
                                new QueryParamML(ParamTypeML.Guid, dr["detail_id"]),
                                new QueryParamML(ParamTypeML.Int, dr["with_jobber"]),
                                new QueryParamML(ParamTypeML.Int, 1),
                                new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["line_level_barcode"])),
                                new QueryParamML(ParamTypeML.Decimal, dr["sales_rate"]),
                                new QueryParamML(ParamTypeML.Decimal, dr["wholesale_rate"]),
                                new QueryParamML(ParamTypeML.Decimal, dr["gpack_qty"]),
                                new QueryParamML(ParamTypeML.Decimal, dr["mrp"]),
                                new QueryParamML(ParamTypeML.String, dr["ref_no"]),
                                new QueryParamML(ParamTypeML.Date, dr["ref_date"]),
                                new QueryParamML(ParamTypeML.Decimal, dr["dealer_rate"]),
                                new QueryParamML(ParamTypeML.Guid, dr["project_id"]),
                                new QueryParamML(ParamTypeML.Guid, dr["work_order_id"]),
                                new QueryParamML(ParamTypeML.Guid, dr["site_id"]),
                               new QueryParamML(ParamTypeML.Guid, dr["project_activity_id"])
                            ));
                }
            }
            // Stock balances are reversed between the stock movements and the detail lines. Its
            // entries land in lstSetData at exactly this point, after the movement copies, so
            // moving this call changes the order in which the caller runs them.
            FABStockPosting.ReverseStockBalance(apiData, voucher_id, true, lstSetData);
             // The detail lines keep the stock_id of the original movement row, not the id of the
             // new stock copy queued above.
             dsTrans = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReverseStockTransactionMultiDetail, out transData,
         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
         new QueryParamML(ParamTypeML.Guid, apiData.company_id),
         new QueryParamML(ParamTypeML.Guid, voucher_id)
         );

            // An empty result adds no detail-line entries, and the method moves on to the
            // outstanding bills.
            if (!ABConvert.IsEmptyDataSet(dsTrans))
            {
                // Rows are copied one for one. Nothing here groups them by the movement they
                // belong to or checks them against the movement copies queued earlier.
                foreach (DataRow dr in dsTrans.Tables[0].Rows)
                {
                    // The three value columns are converted with ABConvert.ToString and trimmed,
                    // then passed with sizes 180, 45 and 45, so a stored " A1 " is queued as "A1".
                    // ri_tag is flipped as in the movement copies, and qty, pack_qty and
                    // grand_pack_qty keep their stored values.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtStockMultiDetail,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, dr["vtype"]),
                        new QueryParamML(ParamTypeML.Guid, dr["vid"]),
                        new QueryParamML(ParamTypeML.Guid, dr["detail_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["item_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["sub_item_id"]),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["value_1"]).Trim(), 180),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["value_2"]).Trim(), 45),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["value_3"]).Trim(), 45),
                        new QueryParamML(ParamTypeML.Int, Math.Abs(ABConvert.ToInt32(dr["ri_tag"]) - 1)),
                        new QueryParamML(ParamTypeML.Decimal, dr["qty"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["pack_qty"]),
                        new QueryParamML(ParamTypeML.Guid, dr["stock_id"]),
                        new QueryParamML(ParamTypeML.Int, 1),
                        new QueryParamML(ParamTypeML.Decimal, dr["grand_pack_qty"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["MRP"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["sales_price"])
                       ));
                }
            }
             // Bills are read after the stock detail lines, so in the caller's list every
             // stock-related entry comes before any bill entry.
             dsTrans = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReverseBillOutstanding, out transData,
         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
         new QueryParamML(ParamTypeML.Guid, apiData.company_id),
         new QueryParamML(ParamTypeML.Guid, voucher_id)
         );

            // A voucher that left no outstanding bill rows skips this block and adds nothing.
            if (!ABConvert.IsEmptyDataSet(dsTrans))
            {
                // The due date is decided for each row before its entry is built, because it is
                // passed as the last parameter of the save.
                foreach (DataRow dr in dsTrans.Tables[0].Rows)
                {
                    // ABConvert.ToDateTime turns the stored value into a DateTime so that it can
                    // be compared with ABConvert.DBMinimumDate below.
                    DateTime due_date = ABConvert.ToDateTime(dr["due_date"]);
                    // When the original due date holds the minimum database date, which is how an
                    // empty date reads here, the bill date takes its place. For example, a bill
                    // dated on the 10th with no due date gets the 10th as the due date of its
                    // copy.
                    if (due_date == ABConvert.DBMinimumDate)
                    {
                        // The fallback is tried only once. If bill_date also reads as the minimum
                        // date, the due date of the copy stays at that minimum.
                        due_date = ABConvert.ToDateTime(dr["bill_date"]);
                    }
                    // debit_credit is flipped as in the ledger copies, so a bill row stored with 0
                    // is queued with 1. bill_id, bill_no and bill_date are copied unchanged, so
                    // the copy refers to the same bill as the original. amount, cur_amount,
                    // cash_discount and fluctuation keep their stored signs, and only the
                    // direction column changes.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtBillOfstg,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, dr["vid"]),
                        new QueryParamML(ParamTypeML.Guid, dr["detail_id"]),
                        new QueryParamML(ParamTypeML.String, dr["vno"]),
                        new QueryParamML(ParamTypeML.Date, dr["vdate"]),
                        new QueryParamML(ParamTypeML.Int, dr["vtype"]),
                        new QueryParamML(ParamTypeML.Guid, dr["location_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["party_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["sub_party_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["bill_id"]),
                        new QueryParamML(ParamTypeML.String, dr["bill_no"]),
                        new QueryParamML(ParamTypeML.Date, dr["bill_date"]),
                        new QueryParamML(ParamTypeML.Int, Math.Abs(ABConvert.ToInt32(dr["debit_credit"]) - 1)),
                        new QueryParamML(ParamTypeML.Decimal, dr["amount"]),
                        new QueryParamML(ParamTypeML.String, dr["cur_code"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["conv_rate"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["cur_amount"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["cash_discount"]),
                        new QueryParamML(ParamTypeML.Int, dr["type"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["fluctuation"]),
                        new QueryParamML(ParamTypeML.String, "Cancelled"),
                        new QueryParamML(ParamTypeML.Int, dr["approval_status"]),
                        new QueryParamML(ParamTypeML.Int, 1),
                        new QueryParamML(ParamTypeML.Guid, dr["salesman_id"]),
                        new QueryParamML(ParamTypeML.Date, due_date)
                        ));
                }
            }
             // Batches are read after the bills, so their entries follow every bill entry in
             // lstSetData.
             dsTrans = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReverseBatch, out transData,
         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
         new QueryParamML(ParamTypeML.Guid, apiData.company_id),
         new QueryParamML(ParamTypeML.Guid, voucher_id)
         );

            // When no batch rows come back, nothing is queued here and the document links are read
            // next.
            if (!ABConvert.IsEmptyDataSet(dsTrans))
            {
                // One copy is queued per batch row, in the order the query returned the rows.
                foreach (DataRow dr in dsTrans.Tables[0].Rows)
                {
                    // ri_tag flips as in the stock copies. batch_no, manufacturing_date,
                    // expiry_date and the rates are copied unchanged, so the copy points at the
                    // same batch as the original. vno is passed with size 45, and batch_no,
                    // barcode and manufacturer_name with size 50. barcode and manufacturer_name go
                    // through ABConvert.ToString first. Free and scheme quantities are copied as
                    // stored.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtBatch,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, dr["vid"]),
                        new QueryParamML(ParamTypeML.Guid, dr["branch_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["warehouse_id"]),
                        new QueryParamML(ParamTypeML.Int, dr["vtype"]),
                        new QueryParamML(ParamTypeML.String, dr["vno"], 45),
                        new QueryParamML(ParamTypeML.Date, dr["vdate"]),
                        new QueryParamML(ParamTypeML.Guid, dr["item_id"]),
                        new QueryParamML(ParamTypeML.Guid, dr["sub_item_id"]),
                        new QueryParamML(ParamTypeML.String, dr["batch_no"], 50),
                        new QueryParamML(ParamTypeML.Date, dr["manufacturing_date"]),
                        new QueryParamML(ParamTypeML.Date, dr["expiry_date"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["mrp"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["sales_rate"]),
                        new QueryParamML(ParamTypeML.Guid, dr["detail_id"]),
                        new QueryParamML(ParamTypeML.Int, Math.Abs(ABConvert.ToInt32(dr["ri_tag"]) - 1)),
                        new QueryParamML(ParamTypeML.Decimal, dr["qty"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["pack_qty"]),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["barcode"]), 50),
                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["manufacturer_name"]), 50),
                        new QueryParamML(ParamTypeML.Decimal, dr["retailer_markup"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["wholesale_markup"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["wholesale_rate"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["dealer_markup"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["dealer_rate"]),
                        new QueryParamML(ParamTypeML.String, "Cancelled"),
                        new QueryParamML(ParamTypeML.Decimal, dr["scheme_on"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["free_qty"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["cost_price"]),
                        new QueryParamML(ParamTypeML.Int, dr["approval_status"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["pur_price"]),
                        new QueryParamML(ParamTypeML.Int, 1),
                        new QueryParamML(ParamTypeML.Decimal, dr["free_pack_qty"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["gpack_qty"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["free_gpack_qty"]),
                        new QueryParamML(ParamTypeML.Decimal, dr["scheme_free_qty"])
                       ));
                }
            }
             // Document links are the last kind of posting read for every voucher type. Only the
             // leave check follows.
             dsTrans = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReverseLinkage, out transData,
         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
         new QueryParamML(ParamTypeML.Guid, apiData.company_id),
         new QueryParamML(ParamTypeML.Guid, voucher_id)
         );

            // An empty result leaves no link entries, and the leave check below still runs.
            if (!ABConvert.IsEmptyDataSet(dsTrans))
            {
                // Each link row yields one entry, so a line linked to two parent documents yields
                // two.
                foreach (DataRow dr in dsTrans.Tables[0].Rows)
                {
                    // No direction column is flipped for link rows. The copy carries the negated
                    // quantity instead, so a row with qty 4 is queued with -4 and the original and
                    // copy sum to 0. The parent columns are copied unchanged, so the copy points
                    // at the same parent line. qty, vtype and payment_stage go through ABConvert
                    // first. parent_bom_detail_id is passed as an MD5ID parameter, not a Guid.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtTransLinkage,
                         new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, dr["vid"]),
                        new QueryParamML(ParamTypeML.String, dr["vno"]),
                        new QueryParamML(ParamTypeML.Date, dr["vdate"]),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["vtype"])),
                        new QueryParamML(ParamTypeML.Guid, dr["detail_id"]),
                        new QueryParamML(ParamTypeML.Decimal, -1 * ABConvert.ToDouble(dr["qty"])),
                        new QueryParamML(ParamTypeML.Guid, dr["parent_vid"]),
                        new QueryParamML(ParamTypeML.String, dr["parent_vno"]),
                        new QueryParamML(ParamTypeML.Date, dr["parent_vdate"]),
                        new QueryParamML(ParamTypeML.Int, dr["parent_vtype"]),
                        new QueryParamML(ParamTypeML.Guid, dr["parent_detail_id"]),
                        new QueryParamML(ParamTypeML.String, dr["parent_refno"]),
                        new QueryParamML(ParamTypeML.Date, dr["parent_refdate"]),
                        new QueryParamML(ParamTypeML.Int, 1),
                        new QueryParamML(ParamTypeML.MD5ID, dr["parent_bom_detail_id"]),
                        new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["payment_stage"]))
                       ));
                }
            }
            // Leave records are reversed only when the voucher being cancelled is itself a leave
            // voucher. For any other type no leave query is run.
            if (voucher_type == AbMenuMaster.Leave)
            {
                 // The read is limited to the caller's enterprise, company and voucher, like the
                 // other reads. Its result again replaces dsTrans.
                 dsTrans = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReverseLeaveTransaction, out transData,
                 new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                 new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                 new QueryParamML(ParamTypeML.Guid, voucher_id)
                 );

                // A leave voucher with no leave rows adds nothing, and the method ends with the
                // entries already queued.
                if (!ABConvert.IsEmptyDataSet(dsTrans))
                {
                    // Each leave row yields one copy, in the order returned.
                    foreach (DataRow dr in dsTrans.Tables[0].Rows)
                    {
                        // Every column is converted through ABConvert before it is queued. emp_id,
                        // leave_code_id and vid are turned into strings for their Guid parameters.
                        // nos is copied as stored while debit_credit flips, so a row with nos 2
                        // and debit_credit 1 is queued with nos 2 and debit_credit 0.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveTransaction,
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                           new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                           new QueryParamML(ParamTypeML.Guid, ABConvert.ToString(dr["emp_id"])),
                           new QueryParamML(ParamTypeML.Guid, ABConvert.ToString(dr["leave_code_id"])),
                           new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTime(dr["vdate"])),
                           new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["vtype"])),
                           new QueryParamML(ParamTypeML.Guid, ABConvert.ToString(dr["vid"])),
                           new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["vno"])),
                           new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(dr["nos"])),
                           new QueryParamML(ParamTypeML.Int, Math.Abs(ABConvert.ToInt32(dr["debit_credit"]) - 1)),
                           new QueryParamML(ParamTypeML.Int, 1),
                           new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["approval_status"]))
                           ));
                    }
                }
            }
        }
    }
}
