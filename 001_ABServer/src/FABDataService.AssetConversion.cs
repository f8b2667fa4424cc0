/*
 * Checks and fills warehouses on inventory item rows, and turns inventory-to-asset,
 * asset-to-inventory, post-dated cheque and GST adjustment vouchers into a list of database write
 * entries. Each SaveUpdate method follows the same path. It rejects a null input, then runs
 * DataValidationTransaction, which may change the mode, location, approval status and voucher
 * number through ref arguments and receives the list so it can add entries of its own. It then
 * appends master and detail entries to a local List<SetDataInfo> and hands that list to
 * SaveTransactionList, calling SaveStockPosting or FABFinancePosting.SaveFinancialPosting first
 * where the voucher type needs it. Any non-success result along the way is returned at once, and
 * the entries built so far go with the local list. The warehouse helpers change AbItemDetail rows
 * in place and read the company inventory, sales and purchase setup through ServerStatic.
 */
using System;
using System.Collections.Generic;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Returns an error for the first row it finds with a blank warehouse that the setup does
        /// not allow, or SUCCESS. A row whose warehouse converts to a non-empty GUID is never
        /// examined. For a blank row, sales types read the sales stock_posting and purchase types
        /// read the purchase stock_posting. The row is accepted when the setting names this same
        /// document type and refused when it names the paired document. Under FIRST_DOCUMENT it is
        /// accepted only when it links to a detail of the paired parent document. A setting value
        /// that no branch names leaves the row unchecked.
        /// </summary>
        internal static ABServiceRetObject ValidateForWarehouse(
            APIExtendedData apiData, AbMenuMaster vtype,
            List<AbItemDetail> item_detail, ABPaymentStageOption payment_stage)
        {
            // if company option is set to Do not manage warehouse, then skip
            if (ServerStatic.GetCompanyInventorySetup(apiData).manage_warehouse_option ==
                ABWarehouseOption.DO_NOT_MANAGE_WAREHOUSE)
            {
                // Warehouse rules are off for the company, so no row is inspected and item_detail
                // may even be empty.
                return new ABServiceRetObject(APIReturnCode.SUCCESS);
            }
            // validate transaction to be audit, only if vtype to Audit
            if (vtype != AbMenuMaster.TAX_INVOICE && vtype != AbMenuMaster.PACKING_LIST &&
                vtype != AbMenuMaster.GRN && vtype != AbMenuMaster.PURCHASE_INVOICE)
            {
                // Only tax invoices, packing lists, GRNs and purchase invoices carry this rule;
                // every other voucher type passes without looking at its rows.
                return new ABServiceRetObject(APIReturnCode.SUCCESS);
            }

            // parent menu, can vary if manage warehouse setup is second doc
            var parent_menu = GetParentDocument(apiData, vtype, payment_stage);
            // get configuration
            var vo_sales = ServerStatic.GetCompanySalesSetup(apiData).stock_posting;
            // Both settings are read up front even though each branch uses only one: tax invoice
            // and packing list rows read vo_sales, purchase invoice and GRN rows read vo_purchase.
            var vo_purchase = ServerStatic.GetCompanyPurchaseSetup(apiData).stock_posting;

            // item level loops
            foreach (var item in item_detail)
            {
                // if warehouse is given, nothing to check
                if (ABConvert.ToGuid(item.warehouse.id) != Guid.Empty) continue;

                // Tax invoice row with no warehouse. Example: with sales posting on PACKING_LIST
                // the row fails at once. With TAX_INVOICE it is accepted. With FIRST_DOCUMENT it
                // is accepted only when the parent document is a packing list and the row carries
                // a non-empty parent.detail_id.
                if (vtype == AbMenuMaster.TAX_INVOICE)
                {
                    // if configure setting Packing List
                    if (vo_sales == ABSalesStockPostingOn.PACKING_LIST)
                    {
                        // The loop stops at the first failing row, so later rows are not examined
                        // and only one error comes back to the caller.
                        return new ABServiceRetObject(APIReturnCode.WAREHOUSE_CANNOT_BE_LEFT_BLANK,
                            "Warehouse cannot be left blank as Posting on Packing List");
                    }
                    // if configure setting Tax Invoice
                    else if (vo_sales == ABSalesStockPostingOn.TAX_INVOICE) continue;
                    else if (vo_sales == ABSalesStockPostingOn.FIRST_DOCUMENT)
                    {
                        // if first doc selected then, revert back to tax invoice, th create parent is not cpl
                        if (parent_menu == AbMenuMaster.PACKING_LIST
                            && ABConvert.ToGuid(item.parent.detail_id) != Guid.Empty) continue;

                        // Reached under FIRST_DOCUMENT when the parent document is not a packing
                        // list or this row's parent.detail_id converts to Guid.Empty.
                        return new ABServiceRetObject(APIReturnCode.WAREHOUSE_CANNOT_BE_LEFT_BLANK,
                            "Warehouse cannot be left blank as Posting on First Document");
                    }
                }
                else if (vtype == AbMenuMaster.PACKING_LIST)
                {
                    // if configure setting Packing List
                    if (vo_sales == ABSalesStockPostingOn.PACKING_LIST) continue;

                    // if configure setting Tax Invoice
                    if (vo_sales == ABSalesStockPostingOn.TAX_INVOICE)
                    {
                        // Mirror of the tax invoice case: a blank packing list row is accepted
                        // under PACKING_LIST posting and refused under TAX_INVOICE posting.
                        return new ABServiceRetObject(APIReturnCode.WAREHOUSE_CANNOT_BE_LEFT_BLANK,
                            "Warehouse cannot be left blank as Posting on Invoice");
                    }
                    else if (vo_sales == ABSalesStockPostingOn.FIRST_DOCUMENT)
                    {
                        // if first doc selected then, revert back to tax invoice, th create parent is not cpl
                        if (parent_menu == AbMenuMaster.TAX_INVOICE &&
                            ABConvert.ToGuid(item.parent.detail_id) != Guid.Empty)
                        {
                            // The row links to a detail of a tax invoice parent, so under
                            // FIRST_DOCUMENT it passes without a warehouse.
                            continue;
                        }
                        // Reached under FIRST_DOCUMENT when the parent is not a tax invoice or the
                        // row has no parent detail id.
                        return new ABServiceRetObject(APIReturnCode.WAREHOUSE_CANNOT_BE_LEFT_BLANK,
                            "Warehouse cannot be left blank as Posting on First Document");
                    }
                }
                else if (vtype == AbMenuMaster.PURCHASE_INVOICE)
                {
                    // if configure setting GRN
                    if (vo_purchase == ABPurchaseStockPostingOn.GRN)
                    {
                        // The purchase side follows the sales pattern, with GRN in the place of
                        // packing list. A blank purchase invoice row is refused when posting is on
                        // GRN and accepted when posting is on INVOICE.
                        return new ABServiceRetObject(APIReturnCode.WAREHOUSE_CANNOT_BE_LEFT_BLANK,
                            "Warehouse cannot be left blank as Posting on GRN");
                    }
                    // if configure setting Invoice
                    else if (vo_purchase == ABPurchaseStockPostingOn.INVOICE) continue;
                    else if (vo_purchase == ABPurchaseStockPostingOn.FIRST_DOCUMENT)
                    {
                        // if first doc selected then, revert back to tax invoice, th create parent is not cpl
                        if (parent_menu == AbMenuMaster.GRN
                            && ABConvert.ToGuid(item.parent.detail_id) != Guid.Empty) continue;

                        // Under FIRST_DOCUMENT only a row whose parent is a GRN and whose
                        // parent.detail_id is non-empty escapes this error.
                        return new ABServiceRetObject(APIReturnCode.WAREHOUSE_CANNOT_BE_LEFT_BLANK,
                            "Warehouse cannot be left blank as Posting on First Document");
                    }
                }
                else if (vtype == AbMenuMaster.GRN)
                {
                    // if configure setting GRN
                    if (vo_purchase == ABPurchaseStockPostingOn.GRN) continue;

                    // if configure setting Invoice
                    if (vo_purchase == ABPurchaseStockPostingOn.INVOICE)
                    {
                        // A blank GRN row is accepted under GRN posting and refused here under
                        // INVOICE posting.
                        return new ABServiceRetObject(APIReturnCode.WAREHOUSE_CANNOT_BE_LEFT_BLANK,
                            "Warehouse cannot be left blank as Posting on Invoice");
                    }
                    else if (vo_purchase == ABPurchaseStockPostingOn.FIRST_DOCUMENT)
                    {
                        // if first doc selected then, revert back to tax invoice, th create parent is not cpl
                        if (parent_menu == AbMenuMaster.PURCHASE_INVOICE &&
                            ABConvert.ToGuid(item.parent.detail_id) != Guid.Empty)
                        {
                            // The parent is a purchase invoice and the row carries a parent detail
                            // id, so the blank warehouse is allowed.
                            continue;
                        }
                        return new ABServiceRetObject(APIReturnCode.WAREHOUSE_CANNOT_BE_LEFT_BLANK,
                            "Warehouse cannot be left blank as Posting on First Document");
                    }
                }
            }

            // Reached when every row had a warehouse, was allowed blank, or fell under a setting
            // value no branch names; an empty item_detail also ends here.
            return new ABServiceRetObject(APIReturnCode.SUCCESS);
        }

        /// <summary>
        /// Copies the header warehouse into the item rows, changing the AbItemDetail objects in
        /// place and returning nothing. A header id that ABConvert.ToGuid turns into Guid.Empty
        /// leaves every row as it is. It writes the same item.warehouse.id that
        /// ValidateForWarehouse reads, so a row filled here no longer counts as blank there.
        /// </summary>
        internal static void UpdateWarehouseInDetail(APIExtendedData apiData,
                string header_warehouse_id, List<AbItemDetail> item_detail)
        {
            // if not pass header warehouse, no need to decide, could be sales module
            if (ABConvert.ToGuid(header_warehouse_id) == Guid.Empty) return;
            
            // Only two warehouse options change rows; any other option, DO_NOT_MANAGE_WAREHOUSE
            // among them, leaves item_detail untouched.
            var manage_warehouse_option =
                ServerStatic.GetCompanyInventorySetup(apiData).manage_warehouse_option;

            if (manage_warehouse_option == ABWarehouseOption.ALL_TRANSACTION_SAME_WAREHOUSE)
            {
                // In single-warehouse mode every row is overwritten, even a row that already names
                // a different warehouse.
                foreach (var item in item_detail)
                {
                    item.warehouse.id = header_warehouse_id;
                }
            }
            else if (manage_warehouse_option == ABWarehouseOption.ALLOW_TO_CHANGE_WAREHOUSE__ROW_WISE)
            {
                // Row-wise mode keeps any warehouse already on a row and fills only rows whose id
                // converts to Guid.Empty. Example: rows holding W2 and a blank id become W2 and
                // the header id.
                foreach (var item in item_detail)
                {
                    if(ABConvert.ToGuid(item.warehouse.id) == Guid.Empty)
                        item.warehouse.id = header_warehouse_id;
                }
            }
        }


        /// <summary>
        /// Builds an inventory-to-asset voucher. It queues one master row, then for each entry in
        /// asset.detail three rows sharing that entry's id plus a monthly depreciation schedule.
        /// Stock posting and the transaction list follow. In edit mode a delete entry for the
        /// voucher comes before the master row. Cost, opening depreciation, depreciation months,
        /// location and asset item come from the master and are repeated in every detail row.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_InventoryToAsset(APIExtendedData apiData,
                AbMenuMaster VType, bool is_new_mode, AbIInventoryToAsset asset)
        {
            if (asset == null)
            {
                // A null voucher is refused before any field is read, because the validation call
                // below dereferences asset.location and asset.voucher_number.
                return new ABServiceRetObject(APIReturnCode.INVALID_INPUT, "Invalid Input : asset");
            }
            #region update data

            var lstSetData = new List<SetDataInfo>();

            // validate transactions in all new mode and edit mode
            var approval_status = AbApprovalStatus.NA;
            // ai is passed by ref and may be rewritten by the validation call; this method does
            // not read it again.
            var ai = "NotApplicable";
            #region data validation
            // Besides checking, this call can change is_new_mode, asset.location.id, ai,
            // approval_status and asset.voucher_number through ref, and it receives lstSetData for
            // its own entries. Everything queued below uses those possibly updated values.
            var ret = DataValidationTransaction(apiData, VType, ref is_new_mode, asset,
                asset.vdate, asset.id, 0, ref asset.location.id, "", "NotApplicable", "", "", "",
                ref ai, asset.remark, asset.common_property,
                ref approval_status, ref asset.voucher_number,
                null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.SUCCESS)
            {
                // Returning here drops every entry built so far, since lstSetData is local to this
                // call.
                return ret;
            }
            #endregion

            // Edit mode, as decided after the validation call: the delete entry goes into the list
            // ahead of the master and detail save entries.
            if (!is_new_mode) lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.Delete_InventoryToAsset_OnSave,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, asset.id)));

            #region master data
            // Master row. Its approval_status and voucher number parts are the values left by the
            // validation call.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.SaveEtInventoryToAsset,
                new QueryParamML(ParamTypeML.Guid, asset.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, asset.location.id),
                new QueryParamML(ParamTypeML.Guid, asset.warehouse.id),
                new QueryParamML(ParamTypeML.Int, (int)VType),
                new QueryParamML(ParamTypeML.Guid, asset.inventory_item.id),
                new QueryParamML(ParamTypeML.Guid, asset.asset_item.id),
                new QueryParamML(ParamTypeML.String, asset.voucher_number.prefix),
                new QueryParamML(ParamTypeML.Int, asset.voucher_number.num),
                new QueryParamML(ParamTypeML.String, asset.voucher_number.suffix),
                new QueryParamML(ParamTypeML.String, asset.voucher_number.vno),
                new QueryParamML(ParamTypeML.Date, asset.vdate),
                new QueryParamML(ParamTypeML.Decimal, asset.cost),
                new QueryParamML(ParamTypeML.Decimal, asset.opening_depreciation),
                new QueryParamML(ParamTypeML.Int, asset.depreciation_month),
                new QueryParamML(ParamTypeML.Decimal, asset.quantity),
                new QueryParamML(ParamTypeML.String, asset.remark, 100),
                new QueryParamML(ParamTypeML.Int, (int)approval_status)
            ));
            #endregion

            #region Details

            // No Validation

            foreach (var d in asset.detail)
            {
                // Defaults and cleanup run before the id check and before any detail field is
                // copied into parameters.
                d.SetDefaultValuesAndCleanData();
                // A detail without a valid GUID id gets a fresh one, and that id then keys all
                // three rows queued below for this asset.
                if (!AbValidateData.IsValidGUID(d.id))
                {
                    d.id = Guid.NewGuid().ToString();
                }

                // et_?_detail
                lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                    DataAccess.SetQuerySubType.SaveEtInventoryToAssetDetail,
                    new QueryParamML(ParamTypeML.Guid, d.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, asset.id),
                    new QueryParamML(ParamTypeML.Guid, asset.asset_item.id),
                    new QueryParamML(ParamTypeML.String, d.asset_no.prefix),
                    new QueryParamML(ParamTypeML.Int, d.asset_no.num),
                    new QueryParamML(ParamTypeML.String, d.asset_no.vno, 50),
                    new QueryParamML(ParamTypeML.Guid, d.attribute1.id),
                    new QueryParamML(ParamTypeML.Guid, d.attribute2.id),
                    new QueryParamML(ParamTypeML.Guid, d.attribute3.id),
                    new QueryParamML(ParamTypeML.Guid, d.attribute4.id),
                    new QueryParamML(ParamTypeML.Guid, d.attribute5.id),
                    new QueryParamML(ParamTypeML.String, d.bill_no, 50),
                    new QueryParamML(ParamTypeML.Date, d.bill_date),
                    new QueryParamML(ParamTypeML.Guid, d.vendor.id),
                    new QueryParamML(ParamTypeML.Guid, asset.location.id),
                    new QueryParamML(ParamTypeML.Decimal, asset.cost),
                    new QueryParamML(ParamTypeML.Decimal, asset.opening_depreciation),
                    new QueryParamML(ParamTypeML.Int, asset.depreciation_month),
                    new QueryParamML(ParamTypeML.Int, (int)VType),
                    new QueryParamML(ParamTypeML.Date, asset.vdate),
                    new QueryParamML(ParamTypeML.String, d.product_description, 200),
                    new QueryParamML(ParamTypeML.String, d.remark, 100)
                ));


                // Second row for the same asset, keyed by d.id. It repeats the voucher number,
                // date, cost and depreciation figures from the master.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                    DataAccess.SetQuerySubType.SaveEtAssetDetail,
                    new QueryParamML(ParamTypeML.Guid, d.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, asset.id),
                    new QueryParamML(ParamTypeML.Int, (int)VType),
                    new QueryParamML(ParamTypeML.String, asset.voucher_number.vno, 30),
                    new QueryParamML(ParamTypeML.Date, asset.vdate),
                    new QueryParamML(ParamTypeML.String, d.asset_no.vno, 20),
                    new QueryParamML(ParamTypeML.String, d.asset_no.prefix),
                    new QueryParamML(ParamTypeML.Int, d.asset_no.num),
                    new QueryParamML(ParamTypeML.Guid, asset.asset_item.id),
                    new QueryParamML(ParamTypeML.Decimal, asset.cost),
                    new QueryParamML(ParamTypeML.Decimal, asset.opening_depreciation),
                    new QueryParamML(ParamTypeML.Int, asset.depreciation_month),
                    new QueryParamML(ParamTypeML.Guid, asset.location.id),
                    new QueryParamML(ParamTypeML.String, d.bill_no),
                    new QueryParamML(ParamTypeML.Date, d.bill_date),
                    new QueryParamML(ParamTypeML.Guid, d.vendor.id)
                ));

                // Third row keyed by d.id, carrying the voucher reference and the asset's five
                // attributes.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                    DataAccess.SetQuerySubType.SaveEtAssetHandPosition,
                    new QueryParamML(ParamTypeML.Guid, d.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, asset.id),
                    new QueryParamML(ParamTypeML.Int, (int)VType),
                    new QueryParamML(ParamTypeML.String, asset.voucher_number.vno, 30),
                    new QueryParamML(ParamTypeML.Date, asset.vdate),
                    new QueryParamML(ParamTypeML.String, d.asset_no.vno, 20),
                    new QueryParamML(ParamTypeML.Guid, asset.asset_item.id),
                    new QueryParamML(ParamTypeML.Guid, d.attribute1.id),
                    new QueryParamML(ParamTypeML.Guid, d.attribute2.id),
                    new QueryParamML(ParamTypeML.Guid, d.attribute3.id),
                    new QueryParamML(ParamTypeML.Guid, d.attribute4.id),
                    new QueryParamML(ParamTypeML.Guid, d.attribute5.id)
                ));

                // insert depreciation details
                var dep_value = (asset.cost - asset.opening_depreciation) / asset.depreciation_month;
                // dep_value spreads cost less opening depreciation evenly over depreciation_month
                // months. Example: cost 1200, opening 200 and 10 months give 100 per month. The
                // first schedule date is worked out with the same add-a-month, subtract-the-day
                // arithmetic as GetLastDate.
                DateTime mdt = ABConvert.ToDateTimeFromString(asset.vdate, ""); // internal role : no UI etxt_ctrl to change format
                mdt = mdt.AddMonths(1);
                // Subtracting the new day number steps back to the last day of the voucher's
                // month. A day-31 date before a 30-day month is clamped by AddMonths to day 30,
                // and subtracting 30 still lands on day 31 of the original month.
                mdt = mdt.AddDays(-1 * mdt.Day);
                // One entry per month, so depreciation_month entries in all for this asset. Each
                // gets a new GUID and carries asset.id, the asset number, the asset item,
                // dep_value and the month-end date.
                for (int i = 1; i <= asset.depreciation_month; i++)
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                        DataAccess.SetQuerySubType.SaveEtAssetDepreciation,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, asset.id),
                        new QueryParamML(ParamTypeML.Int, (int)VType),
                        new QueryParamML(ParamTypeML.String, d.asset_no.vno, 20),
                        new QueryParamML(ParamTypeML.Guid, asset.asset_item.id),
                        new QueryParamML(ParamTypeML.Decimal, dep_value),
                        new QueryParamML(ParamTypeML.Date, mdt)
                    ));
                    // Moves to the next month end. Adding a day reaches the first of the following
                    // month, and the next two steps give that month's last day. Without this step
                    // a short month's end would repeat: 28 plus one month minus 28 days returns to
                    // the same date.
                    mdt = mdt.AddDays(1);
                    mdt = mdt.AddMonths(1);
                    mdt = mdt.AddDays(-1 * mdt.Day);
                }
            }

            #endregion

            #region Stock Posting

            // Stock posting receives the same list and the asset object after all voucher rows are
            // queued; a failure returns before SaveTransactionList.
            ret = SaveStockPosting(apiData, VType, asset.id, is_new_mode, asset,
                approval_status, lstSetData);
            if (ret.ReturnCode != APIReturnCode.SUCCESS)
            {
                return ret;
            }

            #endregion

            // including financial posting and transaction log
            return SaveTransactionList(apiData, VType, is_new_mode, asset.id, approval_status, lstSetData);


            #endregion
        }


        /// <summary>
        /// Builds an asset-to-inventory voucher: validation, then one master row, then stock
        /// posting and the transaction list. The master row names the asset by asset item and
        /// asset_no, with its five from-attributes and the target inventory item. This path queues
        /// no detail rows and no delete entry for edit mode.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_AssetToInventory(APIExtendedData apiData,
            AbMenuMaster VType, bool is_new_mode, AbIAssetToInventory info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.INVALID_INPUT, "Invalid Input : asset_transfer");
            }
            #region update data

            var lstSetData = new List<SetDataInfo>();

            // validate transactions in all new mode and edit mode
            var approval_status = AbApprovalStatus.NA;
            // ai is only a ref slot for the validation call and is not read afterwards.
            var ai = "NotApplicable";
            #region data validation
            // Same validation call as the inventory-to-asset path, but the remark is fixed to
            // NotApplicable and no attachments are passed. The location, approval status and
            // voucher number may come back changed.
            var ret = DataValidationTransaction(apiData, VType, ref is_new_mode, info,
                info.vdate, info.id, 0, ref info.location.id, "", "NotApplicable", "", "", "",
                ref ai, "NotApplicable", info.common_property,
                ref approval_status, ref info.voucher_number,
                null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.SUCCESS)
            {
                return ret;
            }
            #endregion

            #region master data
            // Master row; approval_status and the voucher number parts reflect the validation
            // call.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.SaveEtAssetToInventory,
                new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.location.id),
                new QueryParamML(ParamTypeML.Guid, info.warehouse.id),
                new QueryParamML(ParamTypeML.Date, info.vdate),
                new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                new QueryParamML(ParamTypeML.Int, (int)VType),
                new QueryParamML(ParamTypeML.Guid, info.asset_item.id),
                new QueryParamML(ParamTypeML.String, info.asset_no, 20),
                new QueryParamML(ParamTypeML.Guid, info.inventory_item.id),
                new QueryParamML(ParamTypeML.Guid, info.from_attribute1.id),
                new QueryParamML(ParamTypeML.Guid, info.from_attribute2.id),
                new QueryParamML(ParamTypeML.Guid, info.from_attribute3.id),
                new QueryParamML(ParamTypeML.Guid, info.from_attribute4.id),
                new QueryParamML(ParamTypeML.Guid, info.from_attribute5.id),
                new QueryParamML(ParamTypeML.Int, (int)approval_status)
            ));
            #endregion

            #region Stock Posting

            // Stock entries are appended after the master row; a failing result returns before
            // SaveTransactionList runs.
            ret = SaveStockPosting(apiData, VType, info.id, is_new_mode, info,
                approval_status, lstSetData);
            if (ret.ReturnCode != APIReturnCode.SUCCESS)
            {
                return ret;
            }

            #endregion

            // including financial posting and transaction log
            return SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);


            #endregion
        }
        /// <summary>
        /// Builds a post-dated cheque voucher. It totals the cheque amounts and picks a party for
        /// validation, then queues the master row and one detail row per cheque in list order. The
        /// list goes straight to SaveTransactionList with no stock or financial posting call in
        /// this method.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_PDC(APIExtendedData apiData,
            AbMenuMaster VType, bool is_new_mode, AbIPDC pdc)
        {
            if (pdc == null)
            {
                return new ABServiceRetObject(APIReturnCode.INVALID_INPUT, "Invalid Input : pdc");
            }
            #region update data

            var lstSetData = new List<SetDataInfo>();

            // validate transactions in all new mode and edit mode
            var approval_status = AbApprovalStatus.NA;
            var ai = "NotApplicable";
            // net_amount and party_id are computed before validation because
            // DataValidationTransaction takes them as arguments. Example: amounts 100, 250 and 50,
            // with a party only on the second row, give net_amount 400 and that row's party id.
            double net_amount = 0;
            var party_id = "";
            foreach (var d in pdc.detail)
            {
                net_amount += d.amount;
                // Only the first row with a non-empty party GUID sets party_id; later parties are
                // ignored, and with none it stays an empty string.
                if (string.IsNullOrWhiteSpace(party_id) && ABConvert.ToGuid(d.party.id) != Guid.Empty)
                    party_id = d.party.id;
            }
            #region data validation
            // Unlike the asset vouchers, this call passes the cheque total, the chosen party and
            // pdc.attachments.
            var ret = DataValidationTransaction(apiData, VType, ref is_new_mode, pdc,
                pdc.vdate, pdc.id, net_amount, ref pdc.location.id, "", "NotApplicable", party_id, "", "",
                ref ai, pdc.remark, pdc.common_property,
                ref approval_status, ref pdc.voucher_number,
                pdc.attachments, lstSetData);
            if (ret.ReturnCode != APIReturnCode.SUCCESS)
            {
                return ret;
            }
            #endregion

            #region master data

            // details
            if (!is_new_mode) lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.DeleteEtPDCDetail,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, pdc.id)));

            // In edit mode the delete entry for stored cheque rows sits ahead of this master row
            // and the new detail rows in the list.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.SaveEtPDC,
                new QueryParamML(ParamTypeML.Guid, pdc.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, pdc.location.id),
                new QueryParamML(ParamTypeML.Int, (int)VType),
                new QueryParamML(ParamTypeML.String, pdc.voucher_number.prefix),
                new QueryParamML(ParamTypeML.Int, pdc.voucher_number.num),
                new QueryParamML(ParamTypeML.String, pdc.voucher_number.suffix),
                new QueryParamML(ParamTypeML.String, pdc.voucher_number.vno),
                new QueryParamML(ParamTypeML.Date, pdc.vdate),
                new QueryParamML(ParamTypeML.String, pdc.remark, 250),
                new QueryParamML(ParamTypeML.Int, (int)approval_status)
            ));
            // row_no numbers the cheques 1, 2, 3 and so on in the order of pdc.detail, independent
            // of each row's id.
            var row_no = 1;
            foreach (var d in pdc.detail)
            {
                // Defaults are applied per row before its fields are read; net_amount was already
                // summed in the loop above, before this cleanup ran.
                d.SetDefaultValuesAndCleanData();

                // et_?_detail
                lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                    DataAccess.SetQuerySubType.SaveEtPDCDetail,
                    new QueryParamML(ParamTypeML.Guid, d.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, pdc.id),
                    new QueryParamML(ParamTypeML.Guid, pdc.location.id),
                    new QueryParamML(ParamTypeML.Int, (int)VType),
                    new QueryParamML(ParamTypeML.Int, row_no),
                    new QueryParamML(ParamTypeML.Guid, d.party.id),
                    new QueryParamML(ParamTypeML.Guid, d.bank.id),
                    new QueryParamML(ParamTypeML.String, d.cheque_no, 50),
                    new QueryParamML(ParamTypeML.Date, d.dated),
                    new QueryParamML(ParamTypeML.Decimal, d.amount),
                    new QueryParamML(ParamTypeML.String, d.remark, 250)
                ));
                // Incremented after the entry is added, so the first cheque is stored as row 1.
                row_no++;
            }

            #endregion

            // including financial posting and transaction log
            return SaveTransactionList(apiData, VType, is_new_mode, pdc.id, approval_status, lstSetData);


            #endregion
        }

        /// <summary>
        /// Builds a GST adjustment voucher in this order: validation, a master row with the
        /// available tax credits, four detail rows through SaveGSTAdjustmentDetail, financial
        /// posting, then the transaction list. On success the returned message is the transaction
        /// list message followed by the financial posting message.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_GSTAdjustmentVoucher(APIExtendedData apiData,
            AbMenuMaster VType, bool is_new_mode, AbIGSTAdjustmentVoucher adjustment_voucher)
        {
            if (adjustment_voucher == null)
            {
                return new ABServiceRetObject(APIReturnCode.INVALID_INPUT, "Invalid Input : expense_claim");
            }

            var lstSetData = new List<SetDataInfo>();

            // validate transactions in all new mode and edit mode
            var approval_status = AbApprovalStatus.NA;
            var ai = "NotApplicable";
            #region data validation
            // Narration is passed in the remark position, the amount is 0 and no attachments are
            // sent; ref values such as the voucher number may change.
            var ret = DataValidationTransaction(apiData, VType, ref is_new_mode, adjustment_voucher,
                adjustment_voucher.vdate, adjustment_voucher.id, 0, ref adjustment_voucher.location.id,
                "", "NotApplicable", "", "",
                "", ref ai, adjustment_voucher.narration, adjustment_voucher.common_property,
                ref approval_status, ref adjustment_voucher.voucher_number,
                null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.SUCCESS)
            {
                return ret;
            }
            #endregion

            #region update data

            // In edit mode the stored detail rows are queued for deletion before the new ones.
            // Each new detail row gets a fresh GUID in SaveGSTAdjustmentDetail rather than reusing
            // an earlier id.
            if (!is_new_mode) lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.DeleteEtGSTAdjustmentDetail,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, adjustment_voucher.id)));

            #region master data
            // master table
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.SaveEtGSTAdjustment,
                new QueryParamML(ParamTypeML.Guid, adjustment_voucher.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Int, (int)VType),
                new QueryParamML(ParamTypeML.Guid, adjustment_voucher.location.id),
                new QueryParamML(ParamTypeML.Int, adjustment_voucher.month),
                new QueryParamML(ParamTypeML.Int, adjustment_voucher.year),
                new QueryParamML(ParamTypeML.String, adjustment_voucher.voucher_number.prefix),
                new QueryParamML(ParamTypeML.Int, adjustment_voucher.voucher_number.num),
                new QueryParamML(ParamTypeML.String, adjustment_voucher.voucher_number.suffix),
                new QueryParamML(ParamTypeML.String, adjustment_voucher.voucher_number.vno),
                new QueryParamML(ParamTypeML.Date, adjustment_voucher.vdate),
                new QueryParamML(ParamTypeML.Decimal, adjustment_voucher.available_integrated_tax),
                new QueryParamML(ParamTypeML.Decimal, adjustment_voucher.available_central_tax),
                new QueryParamML(ParamTypeML.Decimal, adjustment_voucher.available_state_tax),
                new QueryParamML(ParamTypeML.Decimal, adjustment_voucher.available_cess),
                new QueryParamML(ParamTypeML.String, adjustment_voucher.narration, 100),
                new QueryParamML(ParamTypeML.Int, (int)approval_status),
                new QueryParamML(ParamTypeML.String, adjustment_voucher.gstn_no, 50)
            ));

            // the master form will take this info and properly save as we have not any kind of slave data sheet
            SaveGSTAdjustmentDetail(apiData, adjustment_voucher.id, GSTAdjustmentRowType.IGST, 
                adjustment_voucher.integrated_tax, lstSetData);
            // Together with the IGST call above, exactly four detail rows are queued per voucher,
            // one per row type, each from its own AbIGSTAdjustmentDetail on the voucher.
            SaveGSTAdjustmentDetail(apiData, adjustment_voucher.id, GSTAdjustmentRowType.CGST,
                adjustment_voucher.central_tax, lstSetData);
            SaveGSTAdjustmentDetail(apiData, adjustment_voucher.id, GSTAdjustmentRowType.SGST_UGST,
                adjustment_voucher.state_tax, lstSetData);
            SaveGSTAdjustmentDetail(apiData, adjustment_voucher.id, GSTAdjustmentRowType.CESS,
                adjustment_voucher.cess, lstSetData);

            #endregion


            #region Financial Posting
            // Financial posting is built from the same voucher and list after the detail rows. A
            // failure returns before SaveTransactionList; on success its message is kept for the
            // final result.
            var frret = FABFinancePosting.SaveFinancialPosting(apiData, VType, is_new_mode, adjustment_voucher.id,
                adjustment_voucher, approval_status, lstSetData);
            if (frret.ReturnCode != APIReturnCode.SUCCESS)
            {
                return frret;
            }
            #endregion

            // including financial posting and transaction log
            var ret1 = SaveTransactionList(apiData, VType, is_new_mode, adjustment_voucher.id, approval_status, lstSetData);
            if (ret1.ReturnCode != APIReturnCode.SUCCESS)
            {
                return ret1;
            }

            // The caller gets the transaction list message followed directly by the financial
            // posting message, with no separator added here.
            ret1.Message += frret.Message;

            return ret1;
            #endregion
        }

        /// <summary>
        /// Appends one detail row under a new GUID, tied to the voucher by vid and to its tax head
        /// by the integer value of row_type. The thirteen amounts are copied as they stand, and
        /// nothing is returned.
        /// </summary>
        private static void SaveGSTAdjustmentDetail(APIExtendedData apiData, string vid, GSTAdjustmentRowType row_type,
            AbIGSTAdjustmentDetail detail, List<SetDataInfo> lstSetData)
        {
            // No validation
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.SaveEtGSTAdjustmentDetail,
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.Int, (int)row_type),
                new QueryParamML(ParamTypeML.Decimal, detail.tax_payable),
                new QueryParamML(ParamTypeML.Decimal, detail.interest),
                new QueryParamML(ParamTypeML.Decimal, detail.late_fee),
                new QueryParamML(ParamTypeML.Decimal, detail.total_tax_payable),
                new QueryParamML(ParamTypeML.Decimal, detail.itc_integrated_tax),
                new QueryParamML(ParamTypeML.Decimal, detail.itc_central_tax),
                new QueryParamML(ParamTypeML.Decimal, detail.itc_state_tax),
                new QueryParamML(ParamTypeML.Decimal, detail.itc_cess),
                new QueryParamML(ParamTypeML.Decimal, detail.tax_paid),
                new QueryParamML(ParamTypeML.Decimal, detail.paid_in_cash),
                new QueryParamML(ParamTypeML.Decimal, detail.total_adjusted),
                new QueryParamML(ParamTypeML.Decimal, detail.reverse_charge_payable),
                new QueryParamML(ParamTypeML.Decimal, detail.reverse_charge_paid_in_cash)
            ));
        }

        /// <summary>
        /// Returns the last day of dt's month, keeping its time of day. A day-15 date moves to day
        /// 15 of the next month, and subtracting 15 days gives the original month's final day. For
        /// day 31 before a 30-day month, AddMonths clamps to day 30, and subtracting 30 still gives
        /// day 31.
        /// </summary>
        internal static DateTime GetLastDate(DateTime dt)
        {
            // add 1 month
            dt = dt.AddMonths(1);
            // delete one day
            dt = dt.AddDays(-1 * dt.Day);
            return dt;
        }
    }
}
