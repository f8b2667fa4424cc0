/*
 * Generates voucher numbers and saves three kinds of opening-style records: jobwork rates,
 * fixed-asset opening stock and barcode opening stock. It also holds an in-memory check for
 * repeated serial numbers. Each save method validates its input, resolves APIExtendedData, rejects
 * expired subscriptions, then queues SetDataInfo entries in one list, deletes first and inserts
 * after. It submits that list with a single DataAccess.SetData call. The barcode save also passes
 * the same list through stock-reversal, stock-posting and finance-posting helpers before
 * submitting. GetVoucherNumber either takes a freshly generated number or checks and adjusts a
 * supplied one, falling back to a fresh number on a duplicate in an automatic series.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using ABServer;
using ABGeneral;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Returns the voucher number to use, with its prefix, num, suffix and combined form set. A
        /// num of 0 asks for the next generated number. Any other num is checked: trade vouchers
        /// may have it adjusted, and it is then tested for duplicates. Problems are reported
        /// through error while a numbering object is still returned.
        /// </summary>
        private static ABGeneral.AbIVoucherNumbering GetVoucherNumber(APIExtendedData apiData, AbMenuMaster VType, string vid, string location_id, string counter_id, string category_id, string vdate, string prefix, int num, bool is_new_mode,out string error)
        {
            error = "";
            // The numbering configuration for this menu type supplies digits, separator, prefix
            // mode and numeric-series mode, and every branch below reads from it.
            AbIVoucherConfiguration sconfig = ServerStatic.GetVoucherNumberingSetup(apiData, VType);
            AbIVoucherNumbering info = new AbIVoucherNumbering();
            info.digits = sconfig.digits;

            AbICompanyGeneralSetup s = ServerStatic.GetCompanyGeneralSetup(apiData);
            // The suffix depends on the voucher date and on whether the series re-initialises. It
            // is computed once so that every path returns the same suffix.
            string voucherSuffix = FABUtilityService.GetVoucherSuffix(apiData, ABConvert.ToDateTime(vdate), sconfig.re_initialize_series);
            ABServiceRetObject srn = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // num 0 means the caller has no number yet, so the next one is generated and returned
            // at once, without the trade adjustment or duplicate check below.
            if (num == 0)
            {
                srn = FABUtilityService.GetVoucherNumber(apiData, VType, location_id, counter_id,
                    ABConvert.ToString(category_id),
                    vid, vdate, prefix, sconfig);
                // The generated result arrives as JSON and is deserialised. Digits and suffix are
                // then set from the configuration so SetCombinedVNo formats it the same way as the
                // other paths.
                info = ABConvert.JsonToClass(typeof(AbIVoucherNumbering), srn.JsonDataTable) as AbIVoucherNumbering;
                info.digits = sconfig.digits;
                info.suffix = voucherSuffix;
                info.SetCombinedVNo(sconfig.seperator);
                return info;
            }
            else
            {
                // The caller's prefix and num are kept as given. The combined number is built now
                // so the object is complete even if the import check below returns early.
                info.prefix = prefix;
                info.num = num;
                info.suffix = voucherSuffix;
                info.SetCombinedVNo(sconfig.seperator);
            }
            // While importing, the supplied number is accepted as is, with no trade adjustment and
            // no duplicate check.
            if (ServerStatic.is_import)
                return info;
            bool isDuplicate = false;
            bool is_trade_voucher = false;
            // Only the four trade voucher types reach the prefix and number adjustments. Other
            // types go straight to the duplicate check.
            switch (VType)
            {
                case AbMenuMaster.AllSalesInvoice:
                case AbMenuMaster.AllSalesReturn:
                case AbMenuMaster.AllPurchaseInvoice:
                case AbMenuMaster.AllPurchaseReturn:
                    is_trade_voucher = true;
                    // For a new entry whose prefix mode is Range, the prefix is worked out by
                    // SetVoucherPrefix, which receives info together with the location, counter,
                    // category and date.
                    if (is_new_mode && sconfig.prefix == AbVoucherPrefix.Range)
                    {
                        FABUtilityService.SetVoucherPrefix(apiData, sconfig, info, VType, prefix, location_id, counter_id, category_id, vdate);
                    }
                    break;
            }
            if (is_trade_voucher)
            {
                // Editing a saved trade voucher in an automatic series: the number stored in
                // log_transaction for this vid is compared with the one supplied.
                if (!is_new_mode && sconfig.numeric_series == AbVoucherNumericSeries.Auto
                    && AbValidateData.IsValidGUID(vid)
                    )
                {
                    DataSet dsMisc = GetMisc(apiData, "select prefix, num, suffix from log_transaction where vid = '" + vid + "'", DatabaseType.Online, out error);
                    if(!AbValidateData.IsNotValidDataSet(dsMisc))
                    {
                        DataRow dr = dsMisc.Tables[0].Rows[0];
                        // Same prefix as stored: the stored num wins, so editing does not renumber
                        // the voucher. For example, stored prefix A with num 12 and a supplied num
                        // of 15 gives num 12.
                        if(info.prefix == ABConvert.ToString(dr["prefix"]))
                        {
                            info.num = ABConvert.ToInt32(dr["num"]);
                        }
                        else
                        if (info.prefix != ABConvert.ToString(dr["prefix"])
                            && info.num == ABConvert.ToInt32(dr["num"]))
                        {
                            // The prefix changed but num still equals the stored one, so num is
                            // taken as one past the highest number held under the new prefix and
                            // suffix.
                            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online,
                                DataAccess.GetQuerySubType.GetVoucherNumber, out error,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                                new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.prefix).Trim()),
                                new QueryParamML(ParamTypeML.String, info.suffix),
                                new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(vid))
                                );
                            // With no rows for that prefix and suffix the series starts at 1. A
                            // max_num of 40, for example, yields 41.
                            int max_num = 1;
                            if (!ABConvert.IsEmptyDataSet(ds))
                            {
                                max_num = ABConvert.ToInt32(ds.Tables[0].Rows[0]["max_num"]) + 1;
                            }
                            info.num = max_num;
                        }
                    }
                }
                else if(is_new_mode && sconfig.numeric_series == AbVoucherNumericSeries.Auto
                    && sconfig.prefix == AbVoucherPrefix.DateTime)
                {
                    // A new entry in an automatic series with a DateTime prefix always takes the
                    // highest existing number under its prefix and suffix plus one, ignoring the
                    // supplied num.
                    DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online,
                                DataAccess.GetQuerySubType.GetVoucherNumber, out error,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                                new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.prefix).Trim()),
                                new QueryParamML(ParamTypeML.String, info.suffix),
                                new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(vid))
                                );
                    int max_num = 1;
                    if (!ABConvert.IsEmptyDataSet(ds))
                    {
                        max_num = ABConvert.ToInt32(ds.Tables[0].Rows[0]["max_num"]) + 1;
                    }
                    info.num = max_num;
                }
                // The combined number is rebuilt because prefix or num may have changed above.
                info.SetCombinedVNo(sconfig.seperator);
            }
            // The duplicate check uses the prefix and num held in info, after any adjustment
            // above.
            DataSet dsm = DataAccess.GetData(apiData, DatabaseType.Online,
                DataAccess.GetQuerySubType.IsVoucherNumberDuplicate, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.String, info.prefix),
                new QueryParamML(ParamTypeML.String, info.suffix),
                new QueryParamML(ParamTypeML.Int, info.num)
                );
            if (!ABConvert.IsEmptyDataSet(dsm))
            {
                // A DuplicateCount above zero means the prefix, suffix and num of info are already
                // held for this type, as counted by the query, which is also given vid. An empty
                // result counts as not duplicate.
                isDuplicate = ABConvert.ToInt32(dsm.Tables[0].Rows[0]["DuplicateCount"]) > 0;
            }
            if (!isDuplicate)
                return info;
            // In a manual series the duplicate is not replaced. The number comes back unchanged
            // with error set, so callers must check error and not only the returned object.
            if (sconfig.numeric_series == AbVoucherNumericSeries.Manual)
            {
                error = "Voucher number already exist (Manual Case) ";
                return info;
            }

            // In an automatic series the duplicate is replaced by a newly generated number. The
            // new number is returned without a second duplicate check.
            srn = FABUtilityService.GetVoucherNumber(apiData, VType, location_id, counter_id, category_id,
                    vid, vdate, prefix, sconfig);
            info = ABConvert.JsonToClass(typeof(AbIVoucherNumbering), srn.JsonDataTable) as AbIVoucherNumbering;
            info.digits = sconfig.digits;
            info.suffix = voucherSuffix;
            info.SetCombinedVNo(sconfig.seperator);
            return info;
        }
        #region JobworkRate
        /// <summary>
        /// Replaces the whole set of jobwork rates for info.vtype with the supplied rows, after
        /// rejecting blank ids and any repeated process and finish-item pair.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveJobworkRate(ABGeneral.AbIJobworkRateInfo info)
        {
            if (info == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            if (info.rate_detail == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info.rate_detail");
            if (info.rate_detail.Count == 0)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Nothing to save");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                    return ret;
                if (IsSubscriptionExpired(apiData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                string error = "";
                List<string> lst = new List<string>();
                int row = 1;
                // Each row needs valid GUIDs for both process and finish item. The first failing
                // row ends the save with an error, and nothing is written.
                foreach (AbIJobworkRateDetail d in info.rate_detail)
                {
                    if (!AbValidateData.IsValidGUID(d.process_id))
                        return new ABServiceRetObject(APIReturnCode.Error, "Process cannot be left blank");
                    if (!AbValidateData.IsValidGUID(d.finish_item_id))
                        return new ABServiceRetObject(APIReturnCode.Error, "Finish Item cannot be left blank");
                    // The pair key is process_id and finish_item_id joined by a bar, so one
                    // process may appear with many finish items but not twice with the same one.
                    string dups = d.process_id + "|" + d.finish_item_id;
                    if (lst.Contains(dups))
                    {
                        // Both names are looked up in mst_item only to word the repeat error
                        // message.
                        string finish_item_name = ABConvert.ToString(GetMisc(apiData,
                            "select name from mst_item where id = '" + d.finish_item_id + "'",
                            DatabaseType.Online, out error).Tables[0].Rows[0]["name"]);
                        string process_name = ABConvert.ToString(GetMisc(apiData,
                            "select name from mst_item where id = '" + d.process_id + "'"
                            , DatabaseType.Online, out error).Tables[0].Rows[0]["name"]);
                        return new ABServiceRetObject(APIReturnCode.Error, "Process: " + process_name
                            + " and Finish Item: " + finish_item_name + " repeats ");
                    }
                    row++;
                    lst.Add(dups);
                }
                List<SetDataInfo> infoset = new List<SetDataInfo>();
                // All existing rates for this company and vtype are deleted first, so the rows
                // queued after it become the complete rate list.
                infoset.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteJobworkRate,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),                    
                    new QueryParamML(ParamTypeML.Int, info.vtype.GetHashCode())
                    ));
                foreach (AbIJobworkRateDetail r in info.rate_detail)
                {
                    // Every rate row gets a new id and the current time, and all rows share the
                    // header's vtype.
                    infoset.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveJobworkRateDetail,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, r.process_id),
                        new QueryParamML(ParamTypeML.Guid, r.finish_item_id),                        
                        new QueryParamML(ParamTypeML.Decimal, r.rate),
                        new QueryParamML(ParamTypeML.Int, info.vtype)
                        ));
                }
                return DataAccess.SetData(apiData, infoset);
            }
            catch (Exception exp)
            {
                // Any exception is logged and returned as an error carrying its message, so
                // callers always get a result object back.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), exp, exp.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "API: SaveJobworkRate" + Environment.NewLine + exp.Message.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the fixed-asset opening stock: old opening rows are deleted, then each asset
        /// gets a detail row, a hand-position row and one depreciation row per remaining month.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveFixedAssetOpeningStock(ABGeneral.AbIFixedAssetOpeningStock info)
        {
            if (info == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            if (info.item_detail == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info.item_detail");
            if (info.item_detail.Count == 0)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Nothing to save");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                    return ret;
                if (IsSubscriptionExpired(apiData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                // The user needs Add rights on this entry type, and any non-success result from
                // the permission check is returned as is.
                ret = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.EntryFixedAssetOpeningStock, AbDocumentRightBasedAction.Add);
                if (ret.ReturnCode != APIReturnCode.Success)
                    return ret;
                AbICompanyGeneralSetup s = ServerStatic.GetCompanyGeneralSetup(apiData);
                ServerStatic.GetCompanyInventorySetup(apiData);
                List<SetDataInfo> infoset = new List<SetDataInfo>();
                string filter1 = string.Empty;
                // With several locations the delete is limited to the chosen branch. Otherwise the
                // location is forced to the company default and the filter stays empty, so the
                // delete is not narrowed by branch.
                if (s.is_multi_location)
                {
                    filter1 = filter1 + " And branch_ID IN ('" + ABConvert.ToGuid(info.location_id) + "')";
                }
                else
                    info.location_id = s.company_default_location_id;
                infoset.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtFixedAssetOpeningStock,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, filter1)
                    ));
                // One vid and the fixed number Opening/0001 are shared by every asset saved in
                // this call.
                Guid vid = Guid.NewGuid();
                // Opening entries are dated the day before the books start. A book start of 1
                // April, for example, gives 31 March.
                string date1 = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(s.book_start_date).AddDays(-1));
                string vno = "Opening/0001";
                foreach (AbIFixedAssetOpeningItemDetail d in info.item_detail)
                {
                    // The same rowid is written to the detail row and to the hand-position row,
                    // which links the two.
                    Guid rowid = Guid.NewGuid();
                    infoset.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtAssetDetail,
                        new QueryParamML(ParamTypeML.Guid, rowid),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.EntryFixedAssetOpeningStock.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, vno, 30),
                        new QueryParamML(ParamTypeML.Date, date1),
                        new QueryParamML(ParamTypeML.String, d.asset_code, 20),
                        new QueryParamML(ParamTypeML.String, d.asset_prefix),
                        new QueryParamML(ParamTypeML.Int, d.asset_num),
                        new QueryParamML(ParamTypeML.Guid, d.asset_item_id),
                        new QueryParamML(ParamTypeML.Decimal, d.cost),
                        new QueryParamML(ParamTypeML.Decimal, d.opening_dep),
                        new QueryParamML(ParamTypeML.Int, d.bal_dep_month),
                        new QueryParamML(ParamTypeML.Guid, info.location_id),
                        new QueryParamML(ParamTypeML.String, d.purchase_no),
                        new QueryParamML(ParamTypeML.Date, d.purchase_date),
                        new QueryParamML(ParamTypeML.Guid, d.vendor_id)
                        ));
                    infoset.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtAssetHandPosition,
                        new QueryParamML(ParamTypeML.Guid, rowid),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, vid),
                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.EntryFixedAssetOpeningStock.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, vno, 30),
                        new QueryParamML(ParamTypeML.Date, date1),
                        new QueryParamML(ParamTypeML.String, d.asset_code, 20),
                        new QueryParamML(ParamTypeML.Guid, d.asset_item_id),
                        new QueryParamML(ParamTypeML.Guid, d.attribute1_id),
                        new QueryParamML(ParamTypeML.Guid, d.attribute2_id),
                        new QueryParamML(ParamTypeML.Guid, d.attribute3_id),
                        new QueryParamML(ParamTypeML.Guid, d.attribute4_id),
                        new QueryParamML(ParamTypeML.Guid, d.attribute5_id)
                        ));
                    // Monthly depreciation spreads the undepreciated cost evenly over the
                    // remaining months. For example, cost 12000, opening depreciation 2000 and 10
                    // months give 1000 a month.
                    double dep_month = (d.cost - d.opening_dep) / d.bal_dep_month;
                    // The next three steps move mon_end to the last day of date1's month. Adding a
                    // month and then subtracting the new day of month lands on the previous
                    // month's end. For example, 31 March becomes 30 April and then 31 March.
                    DateTime mon_end = ABConvert.ToDateTimeFromString(date1);
                    mon_end = mon_end.AddMonths(1);
                    mon_end = mon_end.AddDays(-1 * mon_end.Day);
                    // One depreciation row is queued for each remaining month, each dated at a
                    // month end.
                    for (int m = 1; m <= d.bal_dep_month; m++)
                    {
                        infoset.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtAssetDepreciation,
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Guid, vid),
                            new QueryParamML(ParamTypeML.Int, AbMenuMaster.EntryFixedAssetOpeningStock.GetHashCode()),
                            new QueryParamML(ParamTypeML.String, d.asset_code, 20),
                            new QueryParamML(ParamTypeML.Guid, d.asset_item_id),
                            new QueryParamML(ParamTypeML.Decimal, dep_month),
                            new QueryParamML(ParamTypeML.Date, mon_end)
                            ));
                        // Moves to the next month end: add a day to reach the 1st, add a month,
                        // then step back to the last day. For example, 30 April becomes 1 May,
                        // then 1 June, then 31 May.
                        mon_end = mon_end.AddDays(1);
                        mon_end = mon_end.AddMonths(1);
                        mon_end = mon_end.AddDays(-1 * mon_end.Day);
                    }
                }
                return DataAccess.SetData(apiData, infoset);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), exp, exp.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "API: SaveFixedAssetOpeningStock" + Environment.NewLine + exp.Message.ToString());
            }
        }
        /// <summary>
        /// Replaces the barcode opening stock for one location and warehouse and posts its stock
        /// and finance effects. apiData may be passed in by a caller that already has it; otherwise
        /// it is resolved from the request.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveBarcodeOpeningStock(ABGeneral.AbIBarcodeOpeningStock info, APIExtendedData apiData = null)
        {
            if (info == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            if (info.item_detail == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info.item_detail");
            if (info.item_detail.Count == 0)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Nothing to save");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                if (apiData == null)
                    apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null)
                    return ret;
                if (IsSubscriptionExpired(apiData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                AbICompanyGeneralSetup gsetup = ServerStatic.GetCompanyGeneralSetup(apiData);
                AbIInventorySetup isetup = ServerStatic.GetCompanyInventorySetup(apiData);
                ServerStatic.GetCompanyFinanceSetup(apiData);


                List<SetDataInfo> infoset = new List<SetDataInfo>();
                string filter1 = string.Empty;
                string filter2 = string.Empty;
                // With several locations the filters are limited to the chosen branch. Otherwise
                // the location falls back to the company default.
                if (gsetup.is_multi_location)
                {
                    filter1 = filter1 + " And branch_ID IN ('" + ABConvert.ToGuid(info.location_id) + "')";
                    filter2 = filter2 + " And branch_ID IN ('" + ABConvert.ToGuid(info.location_id) + "')";
                }
                else
                    info.location_id = gsetup.company_default_location_id;

                // The warehouse filter applies only when warehouses are managed. Otherwise the
                // company default warehouse is used, so later rows and postings still carry a
                // warehouse id.
                if (isetup.manage_warehouse_option != ABWarehouseOption.NotApplicable)
                {
                    filter1 = filter1 + " And warehouse_ID IN ('" + ABConvert.ToGuid(info.warehouse_id) + "')";
                    filter2 = filter2 + " And detail_id IN ('" + ABConvert.ToGuid(info.warehouse_id) + "')";
                }
                else
                    info.warehouse_id = gsetup.company_default_warehouse_id;


                // The reversal of the previous opening balance is queued into infoset before the
                // delete and the new rows, so it runs ahead of them in the batch.
                FABStockPosting.ReverseStockBalanceOpening(apiData, AbMenuMaster.EntryBarcodeOpeningStock, info, infoset);
                // Removes the stock items of this entry type that match the branch and warehouse
                // filter before the new ones are inserted.
                infoset.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteStockItems,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, AbMenuMaster.EntryBarcodeOpeningStock.GetHashCode()),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, filter1)
                    ));
                // Its postings too (SaveFinancialPosting posts them at the location with the warehouse as the detail).
                infoset.Add(MiscSet(DatabaseType.Online, "delete from et_transaction_master where company_id = @1 and vtype = @2 and branch_id = @3 and detail_id = @4",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, AbMenuMaster.EntryBarcodeOpeningStock.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, info.location_id), new QueryParamML(ParamTypeML.Guid, info.warehouse_id)));
                // Every stock item queued below, the stock posting and the finance posting share
                // this single vid.
                Guid opening_vid = Guid.NewGuid();
                string batchids = string.Empty;
                // Builds a quoted, comma-separated list of item ids for the Stock-type rows only.
                // These are the rows whose barcode comes from the item itself.
                foreach (AbIBarcodeOpeningItemDetail d in info.item_detail)
                {
                    if (d.garment_item_type == ABBusinessItemType.Stock)
                    {
                        batchids = batchids + "'" + ABConvert.ToGuid(d.item_id) + "',";
                    }
                }
                DataSet ds = null;
                string error = "";
                if (!string.IsNullOrWhiteSpace(batchids))
                {
                    // Removes the trailing comma, so 'a','b', becomes 'a','b' before it is placed
                    // into the query.
                    batchids = batchids.Remove(batchids.Length - 1);
                    ds = DataAccess.GetData(apiData, DatabaseType.Online,
                        DataAccess.GetQuerySubType.GetItemBarcode, out error,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, batchids)
                        );
                }

                // Generated barcodes continue from the highest existing one. A max_barcode of 120,
                // for example, makes the first generated code 00000121.
                int max_barcode = ABConvert.ToInt32(DataAccess.GetData(apiData, DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.GetMaxBarcode,
                                                            out error, 
                                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                                                            ).Tables[0].Rows[0]["max_barcode"]) + 1;
                // Rows with the same item, sub item, five attributes and mrp share one id. For
                // example, two rows for the same item and attributes at mrp 499 get the same id,
                // while mrp 599 gets a new one.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                foreach (AbIBarcodeOpeningItemDetail d in info.item_detail)
                {
                    string key = ABConvert.ToGuid(d.item_id) + "|" + ABConvert.ToGuid(d.sub_item_id) + "|"
                        + ABConvert.ToGuid(d.attrib_id_1) + "|" + ABConvert.ToGuid(d.attrib_id_2) + "|" + ABConvert.ToGuid(d.attrib_id_3) + "|"
                        + ABConvert.ToGuid(d.attrib_id_4) + "|" + ABConvert.ToGuid(d.attrib_id_5) + "|" + d.mrp;
                    if (!dict.ContainsKey(key))
                    {
                        d.id = Guid.NewGuid().ToString();
                        dict.Add(key, d.id);
                    }
                    else
                        d.id = dict[key];
                    if (d.garment_item_type == ABBusinessItemType.Stock)
                    {
                        // A Stock-type item takes the barcode found for it in the item lookup. If
                        // that is blank it uses the item code instead.
                        DataRow[] drr = ds.Tables[0].Select("id = '" + d.item_id + "'");
                        d.barcode = ABConvert.ToString(drr[0]["barcode"]);
                        if (string.IsNullOrWhiteSpace(d.barcode))
                        {
                            d.barcode = d.item_code;
                        }
                    }
                    else
                    {
                        // Other items keep any barcode supplied. Blank ones get the next
                        // eight-digit number, and the counter advances only when a number is used.
                        if (string.IsNullOrWhiteSpace(d.barcode))
                        {
                            d.barcode = max_barcode.ToString("D8");
                            max_barcode += 1;
                        }
                    }
                    int inbounditem = 0;
                    infoset.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveStockItem,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, info.location_id),
                        new QueryParamML(ParamTypeML.Guid, info.warehouse_id),
                        new QueryParamML(ParamTypeML.Guid, opening_vid),
                        new QueryParamML(ParamTypeML.Guid, d.id),
                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.EntryBarcodeOpeningStock.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, d.barcode, 45),
                        new QueryParamML(ParamTypeML.Guid, d.item_id),
                        new QueryParamML(ParamTypeML.Guid, d.attrib_id_1),
                        new QueryParamML(ParamTypeML.Guid, d.attrib_id_2),
                        new QueryParamML(ParamTypeML.Guid, d.attrib_id_3),
                        new QueryParamML(ParamTypeML.Guid, d.attrib_id_4),
                        new QueryParamML(ParamTypeML.Guid, d.attrib_id_5),
                        new QueryParamML(ParamTypeML.Decimal, d.qty),
                        new QueryParamML(ParamTypeML.Int, d.garment_item_type.GetHashCode()),
                        new QueryParamML(ParamTypeML.Decimal, d.sales_rate),
                        new QueryParamML(ParamTypeML.Decimal, d.wholesale_rate),
                        new QueryParamML(ParamTypeML.Decimal, d.mrp),
                        new QueryParamML(ParamTypeML.DateTime, ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(gsetup.book_start_date).AddDays(-1))),
                        new QueryParamML(ParamTypeML.Decimal, 0),
                        new QueryParamML(ParamTypeML.Int, inbounditem),
                        new QueryParamML(ParamTypeML.Decimal, d.pack_qty),
                        new QueryParamML(ParamTypeML.Decimal, d.gpack_qty),
                        new QueryParamML(ParamTypeML.Decimal, d.dealer_rate),
                        new QueryParamML(ParamTypeML.Decimal, d.rate),
                        new QueryParamML(ParamTypeML.Decimal, 0),
                        new QueryParamML(ParamTypeML.Decimal, 0)
                        ));
                }
                // Stock posting and then finance posting add their entries to the same infoset. A
                // failure in either returns before SetData, so nothing queued is written.
                ret = SaveStockPosting(apiData, AbMenuMaster.EntryBarcodeOpeningStock, opening_vid.ToString(), false, info, AbApprovalStatus.Approved, infoset);
                if (ret.ReturnCode != APIReturnCode.Success)
                    return ret;
                ABServiceRetObject fret = FABFinancePosting.SaveFinancialPosting(apiData, AbMenuMaster.EntryBarcodeOpeningStock, false, opening_vid.ToString(), info, AbApprovalStatus.Approved, infoset, as_reference_adjust_separately: false);
                if (fret.ReturnCode != APIReturnCode.Success)
                    return fret;

                // All queued reversals, deletes, stock rows and postings are submitted together in
                // one call.
                return DataAccess.SetData(apiData, infoset);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), exp, exp.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "API: SaveBarcodeOpeningStock" + Environment.NewLine + exp.Message.ToString());
            }
        }
        /// <summary>
        /// Reports serial numbers that appear more than once within the opening entry's
        /// multi-detail rows. It runs only when the inventory setup asks for serial balances to be
        /// checked.
        /// </summary>
        private static ABGeneral.ABServiceRetObject CheckDuplicateSerialNoInOpening(APIExtendedData apiData, AbIOpeningStock info)
        {
            if (!ServerStatic.GetCompanyInventorySetup(apiData).check_serial_balance)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Success, "");
            List<string> matches = new List<string>();
            List<string> duplicates = new List<string>();
            // With no multi-detail rows there is nothing to compare, so the result is success.
            if (info.multi_details == null || info.multi_details.Count <= 0)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Success, "");
            // imei1, imei2 and imei3 share one list, so a value repeated across different columns
            // or rows counts as a duplicate. Blank values are skipped.
            foreach (AbIMultiDetailRow detail in info.multi_details)
            {
                string imeino = detail.imei1;
                if (!string.IsNullOrWhiteSpace(imeino))
                {
                    // Each duplicate is recorded once, however often it repeats. For example, A in
                    // three rows appears once in the message.
                    if (matches.Contains(imeino))
                    {
                        if (!duplicates.Contains(imeino))
                            duplicates.Add(imeino);
                    }
                    else
                        matches.Add(imeino);
                }
                imeino = detail.imei2;
                if (!string.IsNullOrWhiteSpace(imeino))
                {
                    if (matches.Contains(imeino))
                    {
                        if (!duplicates.Contains(imeino))
                            duplicates.Add(imeino);
                    }
                    else
                        matches.Add(imeino);
                }
                imeino = detail.imei3;
                if (!string.IsNullOrWhiteSpace(imeino))
                {
                    if (matches.Contains(imeino))
                    {
                        if (!duplicates.Contains(imeino))
                            duplicates.Add(imeino);
                    }
                    else
                        matches.Add(imeino);
                }
            }
            // The message lists each duplicate followed by a comma. Duplicates A and B, for
            // example, give "Duplicate Serial No.: A,B,".
            if (duplicates.Count > 0)
            {
                string dups = string.Empty;
                foreach (string s in duplicates)
                {
                    dups = dups + s + ",";
                }
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "Duplicate Serial No.: " + dups);
            }
            return new ABGeneral.ABServiceRetObject(APIReturnCode.Success, "");
        }
    }
}
