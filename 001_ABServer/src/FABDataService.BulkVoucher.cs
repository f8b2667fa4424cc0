/*
 * Saves a company's opening stock, copies selected sales invoices or sales orders of another
 * company into new purchase bills or purchase orders, and queues deletion of budget allocations.
 * The saving methods do not write directly. They add SetDataInfo entries to a shared list that is
 * handed to DataAccess.SetData in one call. Filter fragments are built as strings and passed in as
 * ReplaceInQuery parameters, and text values are quoted through EscapeSqlValue. Setup objects come
 * from ServerStatic for the company in apiData, and they decide which checks and filters apply.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;

namespace ABServer
{
    internal static partial class FABDataService
    {
        #region Opening Stock
        /// <summary>
        /// Validates the input, rejects duplicate serials and serial or batch quantity mismatches,
        /// and builds the branch and warehouse filters. It then queues a reversal and deletion of
        /// the existing opening stock and its ledger entries, queues the new stock and finance
        /// postings, and commits everything with a single SetData call. On success the returned
        /// message is SetData's message followed by the finance posting message.
        /// </summary>
        internal static ABServiceRetObject SaveOpeningStock(AbIOpeningStock info, APIExtendedData apiData)
        {

            // A null input, a null item list or an empty item list is rejected with
            // ValidationFailed before any setup is read or any query runs.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.General_ValidationFailed, "Invalid Input : info");
            }
            if (info.item_detail == null)
            {
                return new ABServiceRetObject(APIReturnCode.General_ValidationFailed, "Invalid Input : info.item_detail");
            }
            if (info.item_detail.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.General_ValidationFailed, "Invalid Input : Nothing to save");
            }
            // This is only a placeholder; the duplicate serial check replaces it before it can be
            // returned.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.General_Error, "Error");

            // This setup decides only whether the batch and serial quantity check below runs.
            AbIInventorySetup inv_setup = ServerStatic.GetCompanyInventorySetup(apiData);
            try
            {
                // The duplicate serial check runs before anything is queued, and any non-success
                // result is returned unchanged.
                ret = CheckDuplicateSerialNoInOpening(apiData, info);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                string db_err = "";

                // The quantity check runs only when batch inventory is on with batch balance
                // checking, or when serial numbers are required with serial balance checking. The
                // enterprise's item table is loaded once and filtered in memory for each line.
                if ((inv_setup.batch_wise_inventory && inv_setup.check_batch_balance) || (inv_setup.item_serialno_required && inv_setup.check_serial_balance))
                {
                    //check batch/serial qty
                    DataSet ds = GetMisc(apiData, "select id, name, serial_tracking, batch_wise_inventory from mst_item " +
                            "where enterprise_id = '" + apiData.enterprise_id + "' "
                            , DatabaseType.Online, out db_err);
                    foreach (AbIOpeningItemDetail detail in info.item_detail)
                    {
                        // EscapeSqlValue doubles quotes so the id can sit inside the
                        // DataTable.Select literal. A line whose item is not found is not checked
                        // at all.
                        DataRow[] rows = ds.Tables[0].Select("id = '" + EscapeSqlValue(detail.item_id) + "'");
                        if (rows != null && rows.Length > 0)
                        {
                            //serial check
                            if (ABConvert.ToInt32(rows[0]["serial_tracking"]) == 1)
                            {
                                // For example, a line of qty 5 with matching serial rows of 2 and
                                // 3 sums to 5 and passes, while rows of 2 and 2 sum to 4 and the
                                // save stops. Sub item ids go through ABConvert.ToGuid on both
                                // sides before they are compared, and the totals are compared as
                                // doubles with exact equality.
                                double qty = 0;
                                foreach (AbIMultiDetailRow multirec in info.multi_details)
                                {
                                    if (multirec.item_id == detail.item_id && ABConvert.ToGuid(multirec.sub_item_id) == ABConvert.ToGuid(detail.sub_item_id))
                                    {
                                        qty += multirec.qty;
                                    }
                                }
                                if (qty != detail.qty)
                                {
                                    return new ABServiceRetObject(APIReturnCode.General_Error, "Serial qty mismatch in item " + ABConvert.ToString(rows[0]["name"]));
                                }
                            }
                            //batch check
                            if (ABConvert.ToInt32(rows[0]["batch_wise_inventory"]) == 1)
                            {
                                // The batch check mirrors the serial check but sums batch_qty over
                                // batch_details. An item with both flags set must pass both
                                // checks.
                                double qty = 0;
                                foreach (AbBatchInfo batch_info in info.batch_details)
                                {
                                    if (batch_info.item_id == detail.item_id && ABConvert.ToGuid(batch_info.sub_item_id) == ABConvert.ToGuid(detail.sub_item_id))
                                    {
                                        qty += batch_info.batch_qty;
                                    }
                                }
                                if (qty != detail.qty)
                                {
                                    return new ABServiceRetObject(APIReturnCode.General_Error, "Batch qty mismatch in item " + ABConvert.ToString(rows[0]["name"]));
                                }
                            }
                        }

                    }
                }

                // These three setups are read again here for the location, warehouse and ledger
                // filters used by the delete steps.
                AbICompanyGeneralSetup com_gen_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
                AbIInventorySetup comp_inv_setup = ServerStatic.GetCompanyInventorySetup(apiData);
                AbIFinanceSetup fin_setup = ServerStatic.GetCompanyFinanceSetup(apiData);

                List<SetDataInfo> lstStock = new List<SetDataInfo>();


                // Two filters are built side by side. The inventory filter narrows stock rows by
                // branch_ID and warehouse_ID, while the financial filter uses branch_ID and, for
                // the warehouse, detail_id.
                string inv_branch_filter_exp = string.Empty, financial_branch_filter_exp = string.Empty;

                // With multi-location on, a location is required and narrows both filters.
                // Otherwise info.location_id is overwritten with the company default, so the later
                // postings use that default.
                if (com_gen_setup.is_multi_location)
                {
                    if (ABConvert.ToGuid(info.location_id) == Guid.Empty)
                    {
                        return new ABServiceRetObject(APIReturnCode.General_Error, "Location can not be left blank");
                    }
                    inv_branch_filter_exp += " And branch_ID IN ('" + EscapeSqlValue(info.location_id) + "')";
                    financial_branch_filter_exp += " And branch_ID IN ('" + EscapeSqlValue(info.location_id) + "')";
                }
                else
                {
                    info.location_id = com_gen_setup.company_default_location_id;
                }
                // The warehouse is handled the same way: it is required and filtered when
                // warehouses are managed, otherwise replaced by the company default. When neither
                // applies, no branch or warehouse condition is added to either filter.
                if (comp_inv_setup.manage_warehouse_option != ABWarehouseOption.None)
                {
                    if (ABConvert.ToGuid(info.warehouse_id) == Guid.Empty)
                    {
                        return new ABServiceRetObject(APIReturnCode.General_Error, "Warehouse can not be left blank");
                    }
                    inv_branch_filter_exp += " And warehouse_ID IN ('" + EscapeSqlValue(info.warehouse_id) + "')";
                    financial_branch_filter_exp += " And detail_id IN ('" + EscapeSqlValue(info.warehouse_id) + "')";
                }
                else
                {
                    info.warehouse_id = com_gen_setup.company_default_warehouse_id;
                }
                // Entries go into lstStock in this order: the reversal of existing opening
                // balances, the deletion of opening stock rows, the deletion of their ledger rows,
                // and then whatever the two save calls below append.
                FABStockPosting.ReverseStockBalanceOpening(apiData, AbMenuMaster.OPENING_STOCK, info, lstStock);
                lstStock.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtOpeningStock,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.ReplaceInQuery, inv_branch_filter_exp)));

                // The ledger delete is limited to three default ledgers: the opening stock
                // account, the older opening stock account and net profit/loss. Rows in other
                // ledgers at the same branch are not included.
                financial_branch_filter_exp += " And gl_id in ('" + fin_setup.GetDefaultLedger(ABDefaultLedger.OpeningStockAccount).id
                    + "', '" + fin_setup.GetDefaultLedger(ABDefaultLedger.OpeningStockAccount_OLD).id
                    + "', '" + fin_setup.GetDefaultLedger(ABDefaultLedger.NetProfitLoss).id + "') ";
                lstStock.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteFinancialOfOpeningStock,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.ReplaceInQuery, financial_branch_filter_exp)));

                // The same generated id is passed to both the stock posting and the financial
                // posting, which ties the two postings of this save together.
                Guid inv_dist_id = Guid.NewGuid();
                // If the stock posting fails, its result is returned at once; SetData has not run
                // yet at this point.
                ret = SaveStockPosting(apiData, AbMenuMaster.OpeningStock, inv_dist_id.ToString(), false, info, AbApprovalStatus.Approved, lstStock);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }
                //financial posting calling
                ABServiceRetObject retFin = FABFinancePosting.SaveFinancialPosting(apiData, AbMenuMaster.OpeningStock, false, inv_dist_id.ToString(), info
                    , AbApprovalStatus.Approved, lstStock, false);
                if (retFin.ReturnCode != APIReturnCode.Success)
                {
                    return retFin;
                }
                // This is where the queued reversal, deletes and postings are committed, all in
                // one call.
                ret = DataAccess.SetData(apiData, lstStock);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }
                // SetData's message comes first and the finance posting message is appended to it.
                ret.Message += retFin.Message;
                return ret;
            }
            catch (Exception ex)
            {
                // Any exception is logged and returned as General_Error with the method name and
                // the exception message.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.General_Error, "API: SaveOpeningStock" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Generate Bulk Voucher - Pull From Other Company
        /// <summary>
        /// Reads each selected voucher from the source company, deep-copies it, and re-points its
        /// party, location, category, items, units, tax codes and ledgers to this company. It saves
        /// the copy as a purchase bill or purchase order with a blank voucher number. Problems with
        /// one voucher are collected as messages and the loop moves on, so earlier vouchers may
        /// already be saved when the call ends with an error.
        /// </summary>
        internal static ABServiceRetObject GenerateBulkVoucher_PullFromOtherCompany(AbIGenerateBulkVoucher_PullFromOtherCompany info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.General_ValidationFailed, "Invalid Input : info");
            }
            if (info.voucher_ids == null)
            {
                return new ABServiceRetObject(APIReturnCode.General_ValidationFailed, "Invalid Input : info.voucher_ids");
            }
            if (info.voucher_ids.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.General_ValidationFailed, "No voucher is selected");
            }
            // A date is required only when the copy does not keep the parent document's date. A
            // string that cannot be parsed becomes DBMinimumDate and is rejected here.
            if (!info.date_from_parent_document && ABConvert.ToDateTimeFromString(info.vdate, "") == ABConvert.DBMinimumDate)
            {
                return new ABServiceRetObject(APIReturnCode.General_ValidationFailed, "Invalid date: " + info.vdate);
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.General_Error, "Error");

            string db_err = "";
            try
            {
                // The caller's context is read into apiData. When it is null, ret is returned as
                // it stands.
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                {
                    return ret;
                }
                if (IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                // The source company is looked up in the Static database to get its enterprise,
                // online database name, offline database name and display name. No row means an
                // invalid source company.
                DataSet ds = GetMisc(null,
                    @"select c.enterprise_id, ent_enterprise.db_name, c.offline_db_name, c.company_name as from_company_name " +
                    " from ent_company c " +
                    " left outer join ent_enterprise on ent_enterprise.id = c.enterprise_id " +
                    " where c.id = '" + EscapeSqlValue(info.from_company_id) + "'", DatabaseType.Static, out db_err);
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.General_Error, "Invalid From Company Code");
                }
                DataRow dr = ds.Tables[0].Rows[0];
                string from_comp_name = ABConvert.ToString(dr["from_company_name"]);


                // A second context points reads at the source company's database and reuses the
                // caller's api key. Only the fetch of source vouchers uses it; every lookup and
                // save below uses apiData.
                APIExtendedData fromApiData = new APIExtendedData();
                fromApiData.api_key = apiData.api_key;
                fromApiData.company_id = info.from_company_id;
                fromApiData.offline_db_name = ABConvert.ToString(dr["offline_db_name"]);
                fromApiData.db_name = ABConvert.ToString(dr["db_name"]);
                fromApiData.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);

                // Tracks the ids already handled so a repeated id is processed once. For example,
                // ["A","B","A"] copies A and B once each.
                List<string> lstVoucherId = new List<string>();
                // Collects every per-voucher and per-item problem. A database error in an item
                // lookup returns immediately instead and drops the messages gathered so far.
                string allErrorMessages = "";


                // Sales invoices become purchase bills here. A pull_type that matches neither
                // branch does nothing and ends as Success with an empty message.
                if (info.pull_type == AbMenuMaster.BulkPurchaseBill)
                {
                    foreach (string vou_id in info.voucher_ids)
                    {
                        if (!lstVoucherId.Contains(vou_id))
                        {
                            lstVoucherId.Add(vou_id);
                            // Any text in db_err marks the voucher as failed and moves to the next
                            // id.
                            AbIInvoice invoice = GetInvoice(fromApiData, vou_id, AbMenuMaster.SalesInvoice, ret, out db_err);
                            if (!String.IsNullOrWhiteSpace(db_err))
                            {
                                allErrorMessages += "Error in Pull Sales Invoice: " + db_err + Environment.NewLine;
                                continue;
                            }
                            // A JSON round trip deep-copies the invoice, so edits to the copy
                            // leave the source invoice intact; its gst_type, number and date are
                            // still read below.
                            AbIInvoice newInvoice = ABConvert.JsonToClass(typeof(AbIInvoice), ABConvert.ClassToJson(invoice)) as AbIInvoice;
                            // The copy gets a fresh id and takes the location, category, warehouse
                            // and party chosen by the caller.
                            newInvoice.id = Guid.NewGuid().ToString();
                            newInvoice.location.id = info.location.id;
                            newInvoice.category.id = info.category.id;
                            newInvoice.warehouse.id = info.warehouse.id;
                            newInvoice.party.id = info.party.id;
                            if (!info.date_from_parent_document)
                            {
                                newInvoice.vdate = info.vdate;
                            }

                            //voucher number must be blank
                            newInvoice.voucher_number = new AbIVoucherNumbering();

                            // Sales GST exclusive and GST inclusive both map to purchase GST
                            // inclusive; every other sales type maps to None.
                            if (invoice.gst_type == (int)AbSalesGSTType.GST_Exclude || invoice.gst_type == (int)AbSalesGSTType.GST_Include)
                            {
                                newInvoice.gst_type = (int)AbPurchaseGSTType.GST_Include;
                            }
                            else
                            {
                                newInvoice.gst_type = (int)AbPurchaseGSTType.None;
                            }

                            // Party contact, address, state and GST number come from this
                            // company's party record, replacing the values copied from the source
                            // invoice.
                            AbIPartyInfo newPartyInfo = GetPartyInfoInImport(apiData, newInvoice.party.id);
                            newInvoice.party_email = newPartyInfo.billing_email;
                            newInvoice.party_state_id = newPartyInfo.state.id;
                            newInvoice.billing_address = newPartyInfo.billing_address;
                            newInvoice.party_gst_no = newPartyInfo.gst;
                            newInvoice.party_contact_person = newPartyInfo.contact_person;
                            newInvoice.shipping_address = newPartyInfo.shipping_address;
                            newInvoice.payment_term.id = "";
                            // The payment term is cleared and the due date equals the bill date,
                            // which is already final here because vdate was set above.
                            newInvoice.due_date = newInvoice.vdate;
                            newInvoice.remark = "Auto Pull From Sales Invoice of Company: " + from_comp_name;
                            newInvoice.pick_pack_id = "";
                            // Rate info is fetched for the purchase bill menu using the final
                            // party and date, so it must come after both are assigned.
                            newInvoice.party_rate_info = GetPartyRateInfo(apiData, AbMenuMaster.PurchaseBill, newInvoice.vdate, newInvoice.party.id);
                            newInvoice.logistic = new AbILogistic();
                            // The five blank UDF slots and five empty attribute slots reset the
                            // copied values to empty ones.
                            newInvoice.udf_list = new List<string>() { "", "", "", "", "" };
                            newInvoice.ledger_attribute_list = new List<AbIIDValue>() { new AbIIDValue(), new AbIIDValue(), new AbIIDValue(), new AbIIDValue(), new AbIIDValue() };
                            newInvoice.tds_info = new AbITDSInfo();
                            newInvoice.attachments = null;
                            newInvoice.salesman.id = "";
                            newInvoice.cash_bank_gl.id = "";
                            // The source invoice's number and date are kept as the bill's
                            // reference, which is the only link back to the source document.
                            newInvoice.ref_no = invoice.voucher_number.vno;
                            newInvoice.ref_date = invoice.vdate;
                            newInvoice.agent.id = "";

                            newInvoice.item_detail = new List<AbItemDetail>();
                            // If any single line cannot be mapped to an item here, the whole
                            // voucher is skipped and nothing is saved for it.
                            bool skip = false;
                            foreach (AbItemDetail invRow in invoice.item_detail)
                            {
                                // Each line is deep-copied and given a fresh id. Its warehouse is
                                // cleared, so only the header warehouse is set.
                                AbItemDetail newDetail = ABConvert.JsonToClass(typeof(AbItemDetail), ABConvert.ClassToJson(invRow)) as AbItemDetail;
                                newDetail.id = Guid.NewGuid().ToString();
                                newDetail.warehouse.id = "";
                                // The target item is the one mapped from the source item id in
                                // map_item_across_company. Units are matched by name and the tax
                                // code by rate, and each subquery takes its first match. The same
                                // lookup is written twice, once with LIMIT and once with TOP, so
                                // it fits either SQL dialect.
                                DataSet dsItemMat = GetMisc(apiData, new Query("select mst_item.id, mst_item.purchase_gl_id, " +
"(select id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.unit.name) + "' limit 1) as unit_id, " +
"(select id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.pack_unit.name) + "' limit 1) as pack_unit_id, " +
"(select id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.grand_pack_unit.name) + "' limit 1) as gpack_unit_id, " +
" (select id from mst_tax_code where company_id = mst_item.company_id and rate = " + invRow.tax_rate + " limit 1) as taxcode_id " +
" from mst_item " +
" where mst_item.company_id = '" + apiData.company_id + "' " +
" and mst_item.id in (select item_id from map_item_across_company where from_item_id = '" + EscapeSqlValue(invRow.item.id) + "') "
                                , " select mst_item.id, mst_item.purchase_gl_id, " +
"(select top 1 id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.unit.name) + "') as unit_id, " +
"(select top 1 id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.pack_unit.name) + "') as pack_unit_id, " +
"(select top 1 id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.grand_pack_unit.name) + "') as gpack_unit_id, " +
" (select top 1 id from mst_tax_code where company_id = mst_item.company_id and rate = " + invRow.tax_rate + ") as taxcode_id " +
" from mst_item " +
" where mst_item.company_id = '" + apiData.company_id + "' " +
" and mst_item.id in (select item_id from map_item_across_company where from_item_id = '" + EscapeSqlValue(invRow.item.id) + "') "),
                                 DatabaseType.Online, out db_err);
                                // A database error ends the whole call immediately, even when
                                // earlier vouchers in this loop were already saved.
                                if (!String.IsNullOrWhiteSpace(db_err))
                                {
                                    return new ABServiceRetObject(APIReturnCode.General_Error, db_err);
                                }
                                // An empty result records the item code, marks the voucher to
                                // skip, and stops reading its remaining lines.
                                if (AbValidateData.IsNotValidDataSet(dsItemMat))
                                {
                                    skip = true;
                                    allErrorMessages += "Item with code: " + invRow.item_info.item_code + " not found." + Environment.NewLine;
                                    break;
                                }
                                else
                                {
                                    // Only the first matching row is used when several target
                                    // items map to the same source item.
                                    DataRow dtIM = dsItemMat.Tables[0].Rows[0];
                                    newDetail.item.id = ABConvert.ToString(dtIM["id"]);
                                    newDetail.sub_item.id = "";
                                    newDetail.unit.id = ABConvert.ToString(dtIM["unit_id"]);
                                    newDetail.pack_unit.id = ABConvert.ToString(dtIM["pack_unit_id"]);
                                    newDetail.grand_pack_unit.id = ABConvert.ToString(dtIM["gpack_unit_id"]);
                                    newDetail.line_level_barcode = "";
                                    newDetail.tax.id = ABConvert.ToString(dtIM["taxcode_id"]);
                                    newDetail.attribute_list = new List<AbIIDValue>() { new AbIIDValue(), new AbIIDValue(), new AbIIDValue(), new AbIIDValue(), new AbIIDValue() };
                                    newDetail.salesman.id = "";
                                    newDetail.posting_gl.id = ABConvert.ToString(dtIM["purchase_gl_id"]);
                                    newDetail.item_master_udf1 = "";
                                    newDetail.item_master_udf2 = "";
                                    newDetail.item_master_udf3 = "";
                                    newDetail.item_master_udf4 = "";
                                    newDetail.item_master_udf5 = "";
                                    newDetail.barcode = "";

                                    // Nested batch, serial, dimension, optical and jewellery
                                    // records keep their copied values but are re-pointed to the
                                    // target item, with the sub item blank.
                                    if (newDetail.batch_detail != null)
                                    {
                                        newDetail.batch_detail.item_id = newDetail.item.id;
                                        newDetail.batch_detail.sub_item_id = newDetail.sub_item.id;
                                    }
                                    // The parent linkage is cleared so the new bill is not linked
                                    // to any document of the source company.
                                    newDetail.parent = new AbLinkageRow();
                                    if (newDetail.multi_details != null)
                                    {
                                        foreach (AbIMultiDetailRow multi_row in newDetail.multi_details)
                                        {
                                            multi_row.item_id = newDetail.item.id;
                                            multi_row.sub_item_id = newDetail.sub_item.id;
                                        }
                                    }
                                    if (newDetail.dimension_details != null)
                                    {
                                        foreach (AbDimensionInfo dim in newDetail.dimension_details)
                                        {
                                            dim.item_id = newDetail.item.id;
                                        }
                                    }
                                    if (newDetail.optical_detail != null)
                                    {
                                        newDetail.optical_detail.item_id = newDetail.item.id;
                                    }
                                    if (newDetail.jwellery_details != null)
                                    {
                                        foreach (AbJwelleryInfo jwel_row in newDetail.jwellery_details)
                                        {
                                            jwel_row.item_id = newDetail.item.id;
                                        }
                                    }
                                    newDetail.barcode_details = new List<AbIBarcode>();
                                    newDetail.remark = "Auto Pull From Sales Invoice of Company: " + from_comp_name;
                                    // Tax display info is recomputed in the purchase bill context
                                    // with the new id and date, for the lines collected so far.
                                    UpdateTaxInfoInDisplay(apiData, AbMenuMaster.PurchaseBill, newInvoice.id, newInvoice.vdate, newInvoice.item_detail);


                                    newInvoice.item_detail.Add(newDetail);
                                }
                            }
                            // Only a voucher whose lines all mapped is saved. A failed save
                            // appends its message with the source invoice number and lets the loop
                            // continue.
                            if (skip == false)
                            {
                                ret = SaveUpdate_Invoice(apiData, AbMenuMaster.PurchaseBill, true, newInvoice, "", 0);
                                if (ret.ReturnCode != APIReturnCode.Success)
                                {
                                    allErrorMessages += "Error in Saving Purchase Bill, Against Sales Invoice No: " + invoice.voucher_number.vno + " " + ret.Message;
                                }
                            }
                        }
                    }
                }
                else if (info.pull_type == AbMenuMaster.BulkPurchaseOrder)
                {
                    // Sales orders become purchase orders here with the same dedupe, copy and skip
                    // rules. The differences are that no warehouse is set, items are matched by
                    // item code rather than the cross-company map, MRP is zeroed, and nested
                    // details are replaced with empty ones.
                    foreach (string vou_id in info.voucher_ids)
                    {
                        if (!lstVoucherId.Contains(vou_id))
                        {
                            lstVoucherId.Add(vou_id);
                            AbOrder order = GetOrder(fromApiData, vou_id, AbMenuMaster.SalesOrder, ret, out db_err);
                            if (!String.IsNullOrWhiteSpace(db_err))
                            {
                                allErrorMessages += "Error in Pull Sales Invoice: " + db_err + Environment.NewLine;
                                continue;
                            }
                            // The deep copy keeps the source order's gst_type, number and date
                            // readable after the copy is edited.
                            AbOrder newOrder = ABConvert.JsonToClass(typeof(AbOrder), ABConvert.ClassToJson(order)) as AbOrder;
                            newOrder.id = Guid.NewGuid().ToString();
                            newOrder.location.id = info.location.id;
                            newOrder.category.id = info.category.id;
                            newOrder.party.id = info.party.id;
                            if (!info.date_from_parent_document)
                            {
                                newOrder.vdate = info.vdate;
                            }

                            //voucher number must be blank
                            newOrder.voucher_number = new AbIVoucherNumbering();

                            if (order.gst_type == (int)AbSalesGSTType.GST_Exclude || order.gst_type == (int)AbSalesGSTType.GST_Include)
                            {
                                newOrder.gst_type = (int)AbPurchaseGSTType.GST_Include;
                            }
                            else
                            {
                                newOrder.gst_type = (int)AbPurchaseGSTType.None;
                            }

                            AbIPartyInfo newPartyInfo = GetPartyInfoInImport(apiData, newOrder.party.id);
                            newOrder.party_email = newPartyInfo.billing_email;
                            newOrder.party_state_id = newPartyInfo.state.id;
                            newOrder.billing_address = newPartyInfo.billing_address;
                            newOrder.party_gst_no = newPartyInfo.gst;
                            newOrder.party_contact_person = newPartyInfo.contact_person;
                            newOrder.shipping_address = newPartyInfo.shipping_address;
                            newOrder.payment_term.id = "";
                            newOrder.remark = "Auto Pull From Sales Invoice of Company: " + from_comp_name;
                            // Rate info is fetched for the purchase order menu after the party and
                            // date are final.
                            newOrder.party_rate_info = GetPartyRateInfo(apiData, AbMenuMaster.PurchaseOrder, newOrder.vdate, newOrder.party.id);
                            newOrder.udf_list = new List<string>() { "", "", "", "", "" };
                            newOrder.attachments = null;
                            newOrder.salesman.id = "";
                            newOrder.ref_no = order.voucher_number.vno;
                            newOrder.ref_date = order.vdate;
                            newOrder.agent.id = "";

                            newOrder.item_detail = new List<AbItemDetail>();
                            bool skip = false;
                            foreach (AbItemDetail invRow in order.item_detail)
                            {
                                AbItemDetail newDetail = ABConvert.JsonToClass(typeof(AbItemDetail), ABConvert.ClassToJson(invRow)) as AbItemDetail;
                                newDetail.id = Guid.NewGuid().ToString();
                                // The item is matched by code within this company. The units and
                                // tax code are resolved by name and rate, and the lookup is
                                // written in both LIMIT and TOP forms.
                                DataSet dsItemMat = GetMisc(apiData, new Query("select mst_item.id, mst_item.purchase_gl_id, " +
"(select id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.unit.name) + "' limit 1) as unit_id, " +
"(select id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.pack_unit.name) + "' limit 1) as pack_unit_id, " +
"(select id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.grand_pack_unit.name) + "' limit 1) as gpack_unit_id, " +
" (select id from mst_tax_code where company_id = mst_item.company_id and rate = " + invRow.tax_rate + " limit 1) as taxcode_id " +
" from mst_item " +
" where mst_item.company_id = '" + apiData.company_id + "' " +
" and mst_item.code = '" + EscapeSqlValue(invRow.item_info.item_code) + "'"
                                , "select mst_item.id, mst_item.purchase_gl_id, " +
"(select top 1 id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.unit.name) + "') as unit_id, " +
"(select top 1 id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.pack_unit.name) + "') as pack_unit_id, " +
"(select top 1 id from mst_item_unit where company_id = mst_item.company_id and name = '" + EscapeSqlValue(invRow.grand_pack_unit.name) + "') as gpack_unit_id, " +
" (select top 1 id from mst_tax_code where company_id = mst_item.company_id and rate = " + invRow.tax_rate + ") as taxcode_id " +
" from mst_item " +
" where mst_item.company_id = '" + apiData.company_id + "' " +
" and mst_item.code = '" + EscapeSqlValue(invRow.item_info.item_code) + "'"),
                                 DatabaseType.Online, out db_err);
                                if (!String.IsNullOrWhiteSpace(db_err))
                                {
                                    return new ABServiceRetObject(APIReturnCode.General_Error, db_err);
                                }
                                if (AbValidateData.IsNotValidDataSet(dsItemMat))
                                {
                                    skip = true;
                                    allErrorMessages += "Item with code: " + invRow.item_info.item_code + " not found." + Environment.NewLine;
                                    break;
                                }
                                else
                                {
                                    DataRow dtIM = dsItemMat.Tables[0].Rows[0];
                                    newDetail.item.id = ABConvert.ToString(dtIM["id"]);
                                    newDetail.sub_item.id = "";
                                    newDetail.unit.id = ABConvert.ToString(dtIM["unit_id"]);
                                    newDetail.pack_unit.id = ABConvert.ToString(dtIM["pack_unit_id"]);
                                    newDetail.grand_pack_unit.id = ABConvert.ToString(dtIM["gpack_unit_id"]);
                                    newDetail.line_level_barcode = "";
                                    // MRP is reset to zero for each copied order line.
                                    newDetail.mrp = 0;
                                    newDetail.tax.id = ABConvert.ToString(dtIM["taxcode_id"]);
                                    newDetail.attribute_list = new List<AbIIDValue>() { new AbIIDValue(), new AbIIDValue(), new AbIIDValue(), new AbIIDValue(), new AbIIDValue() };
                                    newDetail.salesman.id = "";
                                    newDetail.posting_gl.id = ABConvert.ToString(dtIM["purchase_gl_id"]);
                                    newDetail.item_master_udf1 = "";
                                    newDetail.item_master_udf2 = "";
                                    newDetail.item_master_udf3 = "";
                                    newDetail.item_master_udf4 = "";
                                    newDetail.item_master_udf5 = "";
                                    newDetail.barcode = "";
                                    // Instead of re-pointing nested details as the bill branch
                                    // does, every nested detail is replaced with a new empty
                                    // object.
                                    newDetail.batch_detail = new AbBatchInfo();
                                    newDetail.parent = new AbLinkageRow();
                                    newDetail.multi_details = new List<AbIMultiDetailRow>();
                                    newDetail.dimension_details = new List<AbDimensionInfo>();
                                    newDetail.optical_detail = new AbOpticalInfo();
                                    newDetail.production_detail = new AbProductionExtraDetail();
                                    newDetail.jwellery_details = new List<AbJwelleryInfo>();
                                    newDetail.barcode_details = new List<AbIBarcode>();
                                    newDetail.remark = "Auto Pull From Sales Invoice of Company: " + from_comp_name;
                                    UpdateTaxInfoInDisplay(apiData, AbMenuMaster.PurchaseOrder, newOrder.id, newOrder.vdate, newOrder.item_detail);
                                    
                                    newOrder.item_detail.Add(newDetail);
                                }
                            }
                            if (skip == false)
                            {
                                // A failed order save appends its message with the source order
                                // number and the loop continues.
                                ret = SaveUpdate_Order(apiData, AbMenuMaster.PurchaseOrder, true, newOrder);
                                if (ret.ReturnCode != APIReturnCode.Success)
                                {
                                    allErrorMessages += "Error in Saving Sales Order, Against Purchase Order No: " + order.voucher_number.vno + " " + ret.Message;
                                }
                            }
                        }
                    }
                }
                // Any collected message turns the whole result into General_Error with all
                // messages joined, even when other vouchers saved. For example, with three
                // vouchers where one has an unmapped item, two are saved and the error lists that
                // item.
                if (!string.IsNullOrWhiteSpace(allErrorMessages))
                {
                    ret.Message = allErrorMessages;
                    ret.ReturnCode = APIReturnCode.General_Error;
                }
                else
                {
                    ret.Message = "";
                    ret.ReturnCode = APIReturnCode.Success;
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Any exception is logged and returned as General_Error with the method name and
                // the exception message.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.General_Error, "API: GenerateBulkVoucher_PullFromOtherCompany" + Environment.NewLine + ex.Message.ToString());
            }

        }
        #endregion


        #region Deletion of Budget Allocation  for Sales Invoice and Sales Return
        /// <summary>
        /// Only queues a budget allocation delete onto the caller's list; the caller commits it.
        /// The filter depends on the budget exceed control mode. The result is Success in every
        /// case except an invalid location under account-wise control with multi-location.
        /// </summary>
        internal static ABServiceRetObject DeleteBudgetAllocation(APIExtendedData apiData, List<SetDataInfo> lstSetData, string location_id
            , int for_year, string project_id, string site_id)
        {

            AbICompanyGeneralSetup com_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIFinanceSetup com_fin_setup = ServerStatic.GetCompanyFinanceSetup(apiData);
            AbIInventorySetup comp_inv_setup = ServerStatic.GetCompanyInventorySetup(apiData);

            string filterExp = string.Empty;

            // Account-wise control narrows the delete to the given year, and also to the given
            // branch when multi-location is on. In that case location_id must be a valid GUID.
            if (com_fin_setup.budget_exceed_control == ABBudgetExceedControl.ControlAccountwise)
            {
                filterExp += " and for_year = " + for_year;
                if (com_setup.is_multi_location)
                {
                    if (!AbValidateData.IsValidGUID(location_id))
                    {
                        return new ABServiceRetObject(APIReturnCode.General_ValidationFailed, "Invalid Input: location_id");
                    }
                    filterExp += " And branch_ID IN ('" + location_id + "')";
                }
            }
            else if (com_fin_setup.budget_exceed_control == ABBudgetExceedControl.ControlProjectwise
                || com_fin_setup.budget_exceed_control == ABBudgetExceedControl.ControlProjectSitewise)
            {
                filterExp += " And project_id is not null and project_id = '" + EscapeSqlValue(project_id) + "'";
                if (comp_inv_setup.IsApplicable(AbProjectMaterialCostTracking.ProjectSite) && com_fin_setup.budget_exceed_control == ABBudgetExceedControl.ControlProjectSitewise)
                {
                    filterExp += " And site_id is not null and site_id = '" + EscapeSqlValue(site_id) + "'";
                }
            }

            // For any other mode filterExp stays empty, so only the enterprise and company
            // parameters narrow the delete.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteBudgetAllocation,
               new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
               new QueryParamML(ParamTypeML.Guid, apiData.company_id),
               new QueryParamML(ParamTypeML.ReplaceInQuery, filterExp)));

            return new ABServiceRetObject(APIReturnCode.Success, "");

        }
        #endregion

        /// <summary>
        /// Turns the value into a string and doubles each single quote so it can sit inside a
        /// quoted SQL or DataTable filter literal. For example, a'b becomes a''b, and a null value
        /// becomes an empty string.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
