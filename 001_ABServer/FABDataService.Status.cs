using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    using SetQuerySubType = DataAccess.SetQuerySubType;

    /// <summary>
    /// Changes to saved documents and prices: cancelling and restoring a document, the taxes of
    /// lines taken into another company, rate lists of an item, the cost of goods sold, the
    /// country names of printed documents and the rate master display.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Document status

        /// <summary>
        /// Cancels or restores a document (queued; the caller commits). Cancelling needs the
        /// cancel right and a document no later document (not itself cancelled) was made from; its postings (ledgers,
        /// stock, serials, bills, batches, links) are turned round by entries marked cancelled.
        /// Restoring takes those entries away again, so the document's own postings stand. Other
        /// statuses (hold, close, complete) only change the status. The document row gets the
        /// status and remark (UpdateDocumentStatus: the document's table, document_status,
        /// remark, updated_at, company_id, id); the edit log records it unless skip_log.
        /// </summary>
        internal static ABServiceRetObject UpdateDocumentStatus(APIExtendedData apiData, AbMenuMaster vtype, string vid, string vno, string remark, AbDocumentStatus status, bool skip_log, List<SetDataInfo> lstSetData)
        {
            if (!AbValidateData.IsValidGUID(vid))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : voucher_id");
            }
            string table = FABUtilityService.GetTableName(vtype);
            string error;
            Func<string, bool> holds = t => !ABConvert.IsEmptyDataSet(GetMiscParam(apiData, "select id from " + t + " where company_id = @1 and id = @2",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
            // A document saved under a menu GetTableName does not name (a sales invoice saved as
            // SalesInvoice), or names with another table (a party's payment saved as Payment, the
            // type of the cash/bank vouchers), is found by its id in the document tables.
            if (string.IsNullOrWhiteSpace(table) || !holds(table))
            {
                table = DataAccess.DocumentHeaderTables.FirstOrDefault(holds) ?? table;
            }
            if (string.IsNullOrWhiteSpace(table))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidVType, "Invalid vtype : " + vtype.GetHashCode());
            }
            ABServiceRetObject ret = FABConfigurationService.CheckForUserPermission(apiData, vtype,
                status == AbDocumentStatus.Cancelled ? AbDocumentRightBasedAction.Cancel : AbDocumentRightBasedAction.Edit);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;

            DataSet ds = GetMiscParam(apiData, "select document_status from " + table + " where company_id = @1 and id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "Document not found : " + vno);
            AbDocumentStatus current = (AbDocumentStatus)ABConvert.ToInt32(ds.Tables[0].Rows[0]["document_status"]);

            if (status == AbDocumentStatus.Cancelled)
            {
                if (current == AbDocumentStatus.Cancelled)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Document " + vno + " is already cancelled");
                }
                DataSet dsUsed = GetMiscParam(apiData, "select vno from tr_linkage where company_id = @1 and parent_vid = @2 and vid <> @2 and vid not in (select c.vid from tr_linkage c where c.company_id = @1 and c.cancel_flag = 1) limit 1", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
                if (!ABConvert.IsEmptyDataSet(dsUsed))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Document " + vno + " is used in " + ABConvert.ToString(dsUsed.Tables[0].Rows[0]["vno"]) + " and cannot be cancelled");
                }
                ReversePosting(apiData, vtype, vid, lstSetData);
                // The assets the document made are cancelled with it (the asset lists leave cancelled ones out).
                lstSetData.Add(MiscSet(DatabaseType.Online, "update et_asset_detail set cancel_flag = 1 where company_id = @1 and vid = @2",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
            }
            else if (current == AbDocumentStatus.Cancelled && status == AbDocumentStatus.Restored)
            {
                // The cancelling entries go; the stock balance takes the document's own rows back.
                foreach (string posting_table in new[] { "et_transaction_master", "et_stock_multi_detail", "et_bill_outstanding", "et_batch", "tr_linkage" })
                {
                    if (!HasColumn(apiData, posting_table, "cancel_flag")) continue;
                    lstSetData.Add(MiscSet(DatabaseType.Online, "delete from " + posting_table + " where company_id = @1 and vid = @2 and cancel_flag = 1",
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
                }
                lstSetData.Add(MiscSet(DatabaseType.Online, "delete from et_stock where company_id = @1 and vid = @2 and cancel_flag = 1",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
                FABStockPosting.ReverseStockBalance(apiData, vid, false, lstSetData);
                lstSetData.Add(MiscSet(DatabaseType.Online, "update et_asset_detail set cancel_flag = 0 where company_id = @1 and vid = @2",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
            }

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDocumentStatus,
                new QueryParamML(ParamTypeML.ReplaceInQuery, table),
                new QueryParamML(ParamTypeML.Int, status.GetHashCode()),
                new QueryParamML(ParamTypeML.String, remark, 250),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, vid)));
            if (!skip_log)
            {
                SaveEditLog(apiData, vtype, vid, vno, status == AbDocumentStatus.Cancelled ? ABTransactionActionType.Delete : ABTransactionActionType.Modify,
                    (status == AbDocumentStatus.Cancelled ? "Cancelled: " : current == AbDocumentStatus.Cancelled && status == AbDocumentStatus.Restored ? "Restored: " : status + ": ") + remark, "", lstSetData);
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        #endregion

        #region Lines and prices

        /// <summary>
        /// Lines taken into this company from another company's document carry the other
        /// company's tax codes: each line takes its item's tax code here, the rate of that code,
        /// the tax on its taxable value and this company's item information.
        /// </summary>
        internal static void UpdateTaxInfoInDisplay(APIExtendedData apiData, AbMenuMaster VType, string vid, string vdate, List<AbItemDetail> item_detail)
        {
            if (item_detail == null || item_detail.Count == 0) return;
            string error;
            DataSet ds = GetMisc(apiData, "select i.id, i.vat_tax_id, t.name as tax_name, t.rate from mst_item i left outer join mst_tax_code t on t.id = i.vat_tax_id where i.id in ("
                + GuidInList(item_detail.Where(d => d != null && d.item != null).Select(d => d.item.id)) + ")", DatabaseType.Online, out error);
            if (ABConvert.IsEmptyDataSet(ds)) return;
            foreach (AbItemDetail line in item_detail)
            {
                if (line == null || line.item == null) continue;
                DataRow dr = ds.Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => ABConvert.ToGuid(r["id"]) == ABConvert.ToGuid(line.item.id));
                if (dr == null || !AbValidateData.IsValidGUID(ABConvert.ToString(dr["vat_tax_id"]))) continue;
                line.tax = new AbIIDValue(dr["vat_tax_id"], dr["tax_name"]);
                line.tax_rate = ABConvert.ToDouble(dr["rate"]);
                line.tax_amount = Math.Round(line.taxable * line.tax_rate / 100, 2);
                line.cess_amount = Math.Round(line.taxable * line.cess_rate / 100, 2);
                line.state_cess_amount = Math.Round(line.taxable * line.state_cess_rate / 100, 2);
            }
            SetItemPropertyOnSave(apiData, VType, item_detail, vdate, null);
        }

        /// <summary>
        /// The prices of one item (and sub item) in the rate lists given: the item's row of each
        /// rate list effective from its date is replaced (the rate master's row:
        /// Save_Rate_Master), sales lists for ITEM_PRICE_SALES and purchase lists otherwise.
        /// </summary>
        internal static ABServiceRetObject UpdateRateList(APIExtendedData apiData, string item_id, string sub_item_id, List<AbIItemMasterRateList> rate_list, AbMenuMaster master_type, List<SetDataInfo> lstSetData)
        {
            if (!AbValidateData.IsValidGUID(item_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            }
            string error;
            foreach (AbIItemMasterRateList r in rate_list ?? new List<AbIItemMasterRateList>())
            {
                if (r == null || !AbValidateData.IsValidGUID(r.rate_list_id)) continue;
                DataSet dsList = GetMiscParam(apiData, "select price_category_id, brand_id, location_id, description from mst_rate where company_id = @1 and master_id = @2 limit 1", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, r.rate_list_id));
                DataRow rateListRow = ABConvert.IsEmptyDataSet(dsList) ? null : dsList.Tables[0].Rows[0];
                lstSetData.Add(MiscSet(DatabaseType.Online, "delete from mst_rate where company_id = @1 and master_id = @2 and item_id = @3 and ifnull(subitem_id, '') = @4 and master_type = @5",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, r.rate_list_id), new QueryParamML(ParamTypeML.Guid, item_id),
                    new QueryParamML(ParamTypeML.String, AbValidateData.IsValidGUID(sub_item_id) ? ABConvert.ToGuid(sub_item_id).ToString() : ""), new QueryParamML(ParamTypeML.Int, master_type.GetHashCode())));
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.Save_Rate_Master,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, r.rate_list_id),
                    new QueryParamML(ParamTypeML.String, rateListRow == null ? r.rate_list_name : ABConvert.ToString(rateListRow["description"]), 50),
                    new QueryParamML(ParamTypeML.Guid, rateListRow == null ? "" : ABConvert.ToString(rateListRow["price_category_id"])),
                    new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                    new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(r.effective_from) ? ABConvert.ToDateTimeString(DateTime.Today) : r.effective_from),
                    new QueryParamML(ParamTypeML.Guid, item_id),
                    new QueryParamML(ParamTypeML.Decimal, r.rate),
                    new QueryParamML(ParamTypeML.Decimal, r.mrp),
                    new QueryParamML(ParamTypeML.Decimal, r.misc1),
                    new QueryParamML(ParamTypeML.Decimal, r.misc2),
                    new QueryParamML(ParamTypeML.Decimal, r.misc3),
                    new QueryParamML(ParamTypeML.Decimal, r.min_rate),
                    new QueryParamML(ParamTypeML.Guid, rateListRow == null ? "" : ABConvert.ToString(rateListRow["brand_id"])),
                    new QueryParamML(ParamTypeML.Guid, sub_item_id),
                    new QueryParamML(ParamTypeML.Decimal, r.wholesale_rate),
                    new QueryParamML(ParamTypeML.Decimal, r.dealer_rate),
                    new QueryParamML(ParamTypeML.Guid, rateListRow == null ? "" : ABConvert.ToString(rateListRow["location_id"]))));
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// The rates of a rate list (a master of rate lists by price category and brand) with
        /// each item's rates (DisplayMstRate: enterprise_id, company_id, master_id, master_type,
        /// brand_id; the Save_Rate_Master columns).
        /// </summary>
        internal static ABServiceRetObject Display_Price(AbMenuMaster master_type, string master_id, string brand_id)
        {
            if (master_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : master_id");
            }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null) return ret;
                ret = FABConfigurationService.CheckForUserPermission(apiData, master_type, AbDocumentRightBasedAction.View);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                string error;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstRate, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, master_id),
                    new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()), new QueryParamML(ParamTypeML.Guid, brand_id));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                DataRow head = ds.Tables[0].Rows[0];
                AbRateMaster rate_master = new AbRateMaster();
                rate_master.master_id = ABConvert.ToString(head["master_id"]);
                rate_master.description = ABConvert.ToString(ColumnValue(head, "description"));
                rate_master.price_category_id = ABConvert.ToString(ColumnValue(head, "price_category_id"));
                rate_master.effective_from = ABConvert.ToDateTimeString(ColumnValue(head, "effective_from"));
                rate_master.brand_id = ABConvert.ToString(ColumnValue(head, "brand_id"));
                rate_master.location_id = ABConvert.ToString(ColumnValue(head, "location_id"));
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbRateMasterDetail d = new AbRateMasterDetail();
                    d.item_id = ABConvert.ToString(dr["item_id"]);
                    d.subitem_id = ABConvert.ToString(ColumnValue(dr, "subitem_id"));
                    d.rate = ABConvert.ToDouble(ColumnValue(dr, "rate"));
                    d.mrp = ABConvert.ToDouble(ColumnValue(dr, "mrp"));
                    d.misc1 = ABConvert.ToDouble(ColumnValue(dr, "misc1"));
                    d.misc2 = ABConvert.ToDouble(ColumnValue(dr, "misc2"));
                    d.misc3 = ABConvert.ToDouble(ColumnValue(dr, "misc3"));
                    d.min_rate = ABConvert.ToDouble(ColumnValue(dr, "min_rate"));
                    d.wholesale_rate = ABConvert.ToDouble(ColumnValue(dr, "wholesale_rate"));
                    d.dealer_rate = ABConvert.ToDouble(ColumnValue(dr, "dealer_rate"));
                    rate_master.rate_detail.Add(d);
                }
                ret.JsonDataTable = ABConvert.ClassToJson(rate_master);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_Price" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Data maintenance: the cost of what was sold (cost_price of the issues in et_stock) is
        /// worked out again from the valuation in force, for every issue since the books start, in
        /// date order.
        /// </summary>
        internal static ABServiceRetObject UpdateCostPriceInSales(APIExtendedData apiData, ABDataMaintenanceInfo info)
        {
            AbICompanyGeneralSetup general = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup inventory = ServerStatic.GetCompanyInventorySetup(apiData);
            DateTime from = ABConvert.ToDateTimeFromString(general.book_start_date);
            string error;
            DataSet ds = GetMiscParam(apiData, "select id, item_id, branch_id, warehouse_id, vid, vdate, qty from et_stock where company_id = @1 and ri_tag = @2" + DataAccess.NotCancelled("et_stock", "et_stock") + "and vdate >= @3 order by vdate",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, AbReceiptIssue.Issue.GetHashCode()), new QueryParamML(ParamTypeML.Date, from));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            int count = 0;
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                // The averages of receipts (weighted average) cost every issue at the receipts' average to this day, at which the valuation values what is left.
                bool by_period = inventory.stock_valuation_method != ABStockValuationMethod.FIFO && inventory.stock_valuation_method != ABStockValuationMethod.LIFO
                    && inventory.stock_valuation_method != ABStockValuationMethod.MovingAverage;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    double cost = GetStockValuation(apiData, apiData.enterprise_id, apiData.company_id, ABConvert.ToString(dr["item_id"]), ABConvert.ToString(dr["branch_id"]),
                        ABConvert.ToString(dr["warehouse_id"]), "", ABConvert.ToString(dr["vid"]), from, by_period ? DateTime.Today : ABConvert.ToDateTime(dr["vdate"]), inventory.stock_valuation_method,
                        0, false, ABConvert.ToDouble(dr["qty"]), ABConvert.ToString(dr["id"]));
                    lstSetData.Add(MiscSet(DatabaseType.Online, "update et_stock set cost_price = @1 where id = @2",
                        new QueryParamML(ParamTypeML.Decimal, cost), new QueryParamML(ParamTypeML.Guid, dr["id"])));
                    count++;
                }
            }
            if (lstSetData.Count == 0) return new ABServiceRetObject(APIReturnCode.Success, "0 issues updated");
            ABServiceRetObject ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.Message = count + " issues updated";
            return ret;
        }

        /// <summary>
        /// Printed documents show country names: each column named (id) holding a country code
        /// gets the country's name in the column named (name), added when missing.
        /// </summary>
        internal static void UpdateCountryInfo(DataSet ds, List<AbIIDValue> columns)
        {
            if (AbValidateData.IsNotValidDataSet(ds) || columns == null) return;
            foreach (DataTable dt in ds.Tables)
            {
                foreach (AbIIDValue c in columns)
                {
                    if (c == null || !dt.Columns.Contains(c.id)) continue;
                    if (!dt.Columns.Contains(c.name)) dt.Columns.Add(c.name, typeof(string));
                    dt.Columns[c.name].ReadOnly = false;
                    dt.Columns[c.name].MaxLength = -1;
                    foreach (DataRow dr in dt.Rows)
                    {
                        string code = ABConvert.ToString(dr[c.id]);
                        if (!string.IsNullOrWhiteSpace(code)) dr[c.name] = FABUtilityService.GetCountryInfo(code).name;
                    }
                }
            }
        }

        #endregion
    }
}
