using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Item lookups of the document screens (a scanned or typed value to an item, one kind of
    /// value at a time), the latest rates and charges, an item's information for a line, bills
    /// of material, bill outstanding, barcodes made for a line, and the POS, GST and bill
    /// calculations the services hand over to FABDataService.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Lookup of a scanned or typed value

        /// <summary>
        /// One step of GetLookupInfo: runs the lookup query of its kind and gives OK with the rows
        /// found (JsonDataTable), OK without JsonDataTable when nothing matched (the service then
        /// tries the next kind) or the query's error. Each query takes @0 enterprise_id, @1 the
        /// companies whose masters the company uses (ReplaceInQuery, a quoted list: the company and
        /// its parent companies) and @2 the looked-up value, then the parameters of its kind; it
        /// gives a row per match with at least item_id (and sub_item_id, batch_id, ... where the
        /// kind has them). The rows carry lookup_on, the kind that found them.
        /// </summary>
        private static ABServiceRetObject LookupStep(APIExtendedData apiData, DataAccess.GetQuerySubType query, string lookup_value, Action<DataTable> complete, params QueryParamML[] extra)
        {
            string companies = GetRecursiveParentCompany(apiData, ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id);
            List<QueryParamML> values = new List<QueryParamML>
            {
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.ReplaceInQuery, companies),
                new QueryParamML(ParamTypeML.String, (lookup_value ?? "").Trim())
            };
            if (extra != null) values.AddRange(extra);
            string error;
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, query, out error, values.ToArray());
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return ret;
            }
            DataTable dt = ds.Tables[0];
            string kind = query.ToString().Replace("GetItemIDFromLookup_", "");
            if (!dt.Columns.Contains("lookup_on")) dt.Columns.Add("lookup_on", typeof(string));
            dt.Columns["lookup_on"].ReadOnly = false;
            dt.Columns["lookup_on"].MaxLength = -1;
            foreach (DataRow dr in dt.Rows) dr["lookup_on"] = kind;
            if (complete != null) complete(dt);
            ret.JsonDataTable = ABConvert.DataTableToJSon(dt);
            return AbGeneralFunction.ReturnOK(ret);
        }

        private static void SetLookupColumn(DataTable dt, string column, Type type, Func<DataRow, object> value)
        {
            if (!dt.Columns.Contains(column)) dt.Columns.Add(column, type);
            dt.Columns[column].ReadOnly = false;
            foreach (DataRow dr in dt.Rows) dr[column] = value(dr) ?? DBNull.Value;
        }

        /// <summary>
        /// The barcode of a sub item (mst_sub_item.barcode): the sub item and its item.
        /// </summary>
        internal static ABServiceRetObject GetLookupInfo_SubItemCode(APIExtendedData apiData, string lookup_value)
        {
            return LookupStep(apiData, DataAccess.GetQuerySubType.GetItemIDFromLookup_SubItemBarcode, lookup_value, null);
        }

        /// <summary>
        /// The code of an item (mst_item.code; @3 is the column list the service orders by the
        /// company's lookup order, " mst_item.code, mst_item.barcode " or the other way round,
        /// @4 vtype, @5 location).
        /// A weigh-scale label was already turned into the item's code by the service: the
        /// weight read from the label is the line's qty. Looked up against a parent document (an
        /// order the document is made from), each row tells the parent line of the item and what
        /// of it is still pending for this kind of document and payment stage.
        /// </summary>
        internal static ABServiceRetObject GetLookupInfo_ItemCode(APIExtendedData apiData, string lookup_value, bool ws_format_done, double ws_term_qty, AbMenuMaster vtype, string location_id,
            string return_heads, string parent_document_id, ABPaymentStageOption payment_stage)
        {
            string error = "";
            Action<DataTable> complete = dt =>
            {
                if (ws_format_done)
                {
                    SetLookupColumn(dt, "qty", typeof(double), dr => ws_term_qty);
                }
                if (AbValidateData.IsValidGUID(parent_document_id) && dt.Columns.Contains("item_id"))
                {
                    error = AddParentPending(apiData, dt, vtype, parent_document_id, payment_stage);
                }
            };
            ABServiceRetObject ret = LookupStep(apiData, DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemCode, lookup_value, complete,
                new QueryParamML(ParamTypeML.ReplaceInQuery, string.IsNullOrWhiteSpace(return_heads) ? " mst_item.code, mst_item.barcode " : return_heads),
                new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, location_id));
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }
            return ret;
        }

        /// <summary>
        /// The lines of the parent document with the found items: parent_detail_id, parent_vtype
        /// and parent_pending_qty (the line's qty less what documents of this type have taken from
        /// it, tr_linkage). A found item the parent document does not hold keeps them empty.
        /// </summary>
        private static string AddParentPending(APIExtendedData apiData, DataTable dt, AbMenuMaster vtype, string parent_document_id, ABPaymentStageOption payment_stage)
        {
            string error;
            DataSet dsParent = GetMiscParam(apiData, "select vtype from log_transaction where vid = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, parent_document_id));
            if (!string.IsNullOrWhiteSpace(error)) return error;
            if (ABConvert.IsEmptyDataSet(dsParent)) return "";
            AbMenuMaster parent_vtype = (AbMenuMaster)ABConvert.ToInt32(dsParent.Tables[0].Rows[0]["vtype"]);
            string parent_table = FABUtilityService.GetTableName(parent_vtype, true);
            if (string.IsNullOrWhiteSpace(parent_table) || !HasColumn(apiData, parent_table, "item_id") || !HasColumn(apiData, parent_table, "qty")) return "";
            string order = HasColumn(apiData, parent_table, "sr_no") ? " order by p.sr_no" : "";
            DataSet dsLines = GetMiscParam(apiData, "select p.id, p.item_id, abs(p.qty) - (select ifnull(sum(abs(l.qty)), 0) from tr_linkage l where l.company_id = @1 and l.parent_detail_id = p.id and l.vtype = @3 "
                + "and ifnull(l.cancel_flag, 0) = 0 and ifnull(l.payment_stage, 0) = @4) as pending_qty from " + parent_table + " p where p.company_id = @1 and p.vid = @2" + order,
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, parent_document_id),
                new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()), new QueryParamML(ParamTypeML.Int, payment_stage.GetHashCode()));
            if (!string.IsNullOrWhiteSpace(error)) return error;
            List<DataRow> lines = ABConvert.IsEmptyDataSet(dsLines) ? new List<DataRow>() : dsLines.Tables[0].Rows.Cast<DataRow>().ToList();
            Func<DataRow, DataRow> line = dr => lines.Where(l => ABConvert.ToGuid(l["item_id"]) == ABConvert.ToGuid(dr["item_id"])).OrderByDescending(l => ABConvert.ToDouble(l["pending_qty"]) > 0).FirstOrDefault();
            SetLookupColumn(dt, "parent_detail_id", typeof(string), dr => line(dr) == null ? "" : ABConvert.ToString(line(dr)["id"]));
            SetLookupColumn(dt, "parent_vtype", typeof(int), dr => parent_vtype.GetHashCode());
            SetLookupColumn(dt, "parent_pending_qty", typeof(double), dr => line(dr) == null ? 0 : ABConvert.ToDouble(line(dr)["pending_qty"]));
            return "";
        }

        /// <summary>
        /// A mapping code of an item (the codes other parties or marketplaces give the item,
        /// mst_item_mapping_code).
        /// </summary>
        internal static ABServiceRetObject GetLookupInfo_ItemMappingCode(APIExtendedData apiData, string lookup_value)
        {
            return LookupStep(apiData, DataAccess.GetQuerySubType.GetItemIDFromLookup_ItemMappingCode, lookup_value, null);
        }

        /// <summary>
        /// An item's own barcode or pack barcode, or a barcode printed for received goods
        /// (et_barcode, with the attributes and rates it was printed with). @3 party, @4 location,
        /// @5 warehouse, @6 vtype, @7 the document being entered (its own barcodes are left out of
        /// the balance).
        /// </summary>
        internal static ABServiceRetObject GetLookupInfo_Barcode(APIExtendedData apiData, string lookup_value, AbMenuMaster vtype, string vid, string party_id, string location_id, string warehouse_id)
        {
            return LookupStep(apiData, DataAccess.GetQuerySubType.GetItemIDFromLookup_Barcode, lookup_value, null,
                new QueryParamML(ParamTypeML.Guid, party_id),
                new QueryParamML(ParamTypeML.Guid, location_id),
                new QueryParamML(ParamTypeML.Guid, warehouse_id),
                new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, vid));
        }

        /// <summary>
        /// A batch number (et_batch): the batch with its item, expiry and rates and its balance at
        /// the location and warehouse on the document date (@3 location, @4 warehouse, @5 date,
        /// @6 vtype). Batches whose balance is gone come last, so the first row is the one to
        /// take.
        /// </summary>
        internal static ABServiceRetObject GetLookupInfo_Batch(APIExtendedData apiData, AbMenuMaster vtype, string lookup_value, string location_id, string warehouse_id, DateTime vdate)
        {
            Action<DataTable> complete = dt =>
            {
                if (!dt.Columns.Contains("balance") || dt.Rows.Count < 2) return;
                DataTable sorted = dt.Clone();
                foreach (DataRow r in dt.Rows.Cast<DataRow>().OrderByDescending(r => ABConvert.ToDouble(r["balance"]) > 0)) sorted.ImportRow(r);
                dt.Rows.Clear();
                foreach (DataRow r in sorted.Rows) dt.ImportRow(r);
            };
            return LookupStep(apiData, DataAccess.GetQuerySubType.GetItemIDFromLookup_Batch, lookup_value, complete,
                new QueryParamML(ParamTypeML.Guid, location_id),
                new QueryParamML(ParamTypeML.Guid, warehouse_id),
                new QueryParamML(ParamTypeML.Date, vdate == DateTime.MinValue ? DateTime.Today : vdate),
                new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()));
        }

        /// <summary>
        /// A jewellery tag: the tagged piece (its item, weights and rates) not yet sold by another
        /// document (@3 date, @4 the document being entered).
        /// </summary>
        internal static ABServiceRetObject GetLookupInfo_JwelleryTag(APIExtendedData apiData, string lookup_value, string vdate, string vid)
        {
            return LookupStep(apiData, DataAccess.GetQuerySubType.GetItemIDFromLookup_JwelleryTag, lookup_value, null,
                new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(vdate) ? ABConvert.ToDateTimeString(DateTime.Today) : vdate),
                new QueryParamML(ParamTypeML.Guid, vid));
        }

        /// <summary>
        /// A barcode made for one received line (et_stock.line_level_barcode): the item, its
        /// attributes and rates as received, and its balance (@3 party).
        /// </summary>
        internal static ABServiceRetObject GetLookupInfo_LineLevelBarcode(APIExtendedData apiData, string lookup_value, string party_id)
        {
            return LookupStep(apiData, DataAccess.GetQuerySubType.GetItemIDFromLookup_LineLevelBarcode, lookup_value, null,
                new QueryParamML(ParamTypeML.Guid, party_id));
        }

        /// <summary>
        /// A serial (IMEI) of a multi-detail line (tr_multi_detail): the item and the serial, in
        /// stock at the location and warehouse for a sale, or sold for a return (@3 vtype,
        /// @4 location, @5 warehouse, @6 date, @7 the document being entered, @8 is_return).
        /// </summary>
        internal static ABServiceRetObject GetLookupInfo_MultiDetail(APIExtendedData apiData, AbMenuMaster vtype, string lookup_value, string location_id, string warehouse_id, string vdate, string vid, bool is_return)
        {
            return LookupStep(apiData, DataAccess.GetQuerySubType.GetItemIDFromLookup_MultiDetail, lookup_value, null,
                new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, location_id),
                new QueryParamML(ParamTypeML.Guid, warehouse_id),
                new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(vdate) ? ABConvert.ToDateTimeString(DateTime.Today) : vdate),
                new QueryParamML(ParamTypeML.Guid, vid),
                new QueryParamML(ParamTypeML.Int, is_return ? 1 : 0));
        }

        #endregion

        #region Latest rates and charges

        /// <summary>
        /// The rates in force on a date for a price category, brand and location (rate lists of
        /// this master type whose effective_from is on or before the date, the latest per item and
        /// sub item), as a rate list to start a new one from. GetLatestRateItemList and
        /// GetLatestRateSubItemList take @0 enterprise_id, @1 company_id, @2 master_type, @3 date,
        /// @4 price_category_id, @5 brand_id, @6 location_id and give item_id (and subitem_id)
        /// with the Save_Rate_Master columns (rate, mrp, misc1..3, min_rate, wholesale_rate,
        /// dealer_rate).
        /// </summary>
        internal static ABServiceRetObject GetLatestRate(string effective_from, string price_category_id, string brand_id, string location_id, AbMenuMaster master_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null) return ret;
                ret = FABConfigurationService.CheckForUserPermission(apiData, master_type, AbDocumentRightBasedAction.View);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                if (string.IsNullOrWhiteSpace(effective_from)) effective_from = ABConvert.ToDateTimeString(DateTime.Today);

                AbRateMaster rate_master = new AbRateMaster();
                rate_master.effective_from = effective_from;
                rate_master.price_category_id = price_category_id ?? "";
                rate_master.brand_id = brand_id ?? "";
                rate_master.location_id = location_id ?? "";
                foreach (DataAccess.GetQuerySubType query in new[] { DataAccess.GetQuerySubType.GetLatestRateItemList, DataAccess.GetQuerySubType.GetLatestRateSubItemList })
                {
                    string error;
                    DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, query, out error,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()), new QueryParamML(ParamTypeML.Date, effective_from),
                        new QueryParamML(ParamTypeML.Guid, price_category_id), new QueryParamML(ParamTypeML.Guid, brand_id), new QueryParamML(ParamTypeML.Guid, location_id));
                    if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                    if (ABConvert.IsEmptyDataSet(ds)) continue;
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
                }
                if (rate_master.rate_detail.Count == 0) return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                ret.JsonDataTable = ABConvert.ClassToJson(rate_master);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetLatestRate" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The charges in force on a date of a party-, brand- or party-and-brand-wise charges
        /// master type (Save_PartywiseCharges rows of this master type whose effective_from is on
        /// or before the date, the latest per party or brand), as the lines of a new charges list.
        /// GetLatestPartywiseCharges takes @0 enterprise_id, @1 company_id, @2 master_type,
        /// @3 date and gives party_id (or brand_id) with misc1_item..misc3_item and
        /// misc1_doc..misc3_doc.
        /// </summary>
        internal static ABServiceRetObject GetLatestPartywiseCharges(string effective_from, AbMenuMaster master_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null) return ret;
                ret = FABConfigurationService.CheckForUserPermission(apiData, master_type, AbDocumentRightBasedAction.View);
                if (ret.ReturnCode != APIReturnCode.Success) return ret;
                if (string.IsNullOrWhiteSpace(effective_from)) effective_from = ABConvert.ToDateTimeString(DateTime.Today);
                string error;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetLatestPartywiseCharges, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()), new QueryParamML(ParamTypeML.Date, effective_from));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetLatestCharges" + Environment.NewLine + ex.Message);
            }
        }

        #endregion

        #region Item information, bills of material and outstanding bills

        /// <summary>
        /// What a line of a sub item takes (the AbIItemInfo an item line gets, with the sub item's
        /// own rates): GetSubItemInfo takes @0 enterprise_id, @1 company_id, @2 item_id,
        /// @3 sub item id, @4 party, @5 date, @6 vtype, @7 POS customer, @8 rate category
        /// (price category), @9 gst_type, @10 is_return, and gives one row whose columns carry
        /// the AbIItemInfo field names (rate, mrp, misc1..3, wholesale_rate, dealer_rate,
        /// rate_per, stock_unit_id, stock_vs_pack, ...); the tax code, rate and posting ledger
        /// are the item's.
        /// The rate is the sales rate for a sales document and the purchase rate for a purchase
        /// one when the query gives both (sales_rate, purchase_rate) and no rate of a list.
        /// </summary>
        internal static ABServiceRetObject GetSubItemInfo(APIExtendedData apiData, string item_id, string subitem_id, int gst_type, string party_id, string voucher_id, string voucher_date,
            AbMenuMaster vtype, string pos_party_id, int is_return, string rate_category_id)
        {
            if (!AbValidateData.IsValidGUID(item_id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            if (!AbValidateData.IsValidGUID(subitem_id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : subitem_id");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string error;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetSubItemInfo, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, item_id), new QueryParamML(ParamTypeML.Guid, subitem_id), new QueryParamML(ParamTypeML.Guid, party_id),
                    new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(voucher_date) ? ABConvert.ToDateTimeString(DateTime.Today) : voucher_date),
                    new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()), new QueryParamML(ParamTypeML.Guid, pos_party_id), new QueryParamML(ParamTypeML.Guid, rate_category_id),
                    new QueryParamML(ParamTypeML.Int, gst_type), new QueryParamML(ParamTypeML.Int, is_return));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "Sub item not found");
                DataRow dr = ds.Tables[0].Rows[0];
                AbIItemInfo info = new AbIItemInfo();
                ColumnsToRecord(dr, "", info);
                // The sub item's row of the price list in force for the price category (the one chosen, else the party's), as GetItemInfo takes an item's.
                string price_category_id = GuidOrEmpty(rate_category_id);
                DataRow party = price_category_id == "" && AbValidateData.IsValidGUID(party_id) ? FirstRow(GetMiscParam(apiData, "select price_category_id from mst_party where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, party_id))) : null;
                if (party != null) price_category_id = GuidOrEmpty(party["price_category_id"]);
                DataRow rateRow = ItemRateInForce(apiData, item_id, vtype.GetSalesOrPurchase(), voucher_date, price_category_id, "", subitem_id);
                if (rateRow != null && ABConvert.ToDouble(rateRow["rate"]) != 0) info.rate = ABConvert.ToDouble(rateRow["rate"]);
                if (rateRow != null && ABConvert.ToDouble(rateRow["mrp"]) != 0) info.mrp = ABConvert.ToDouble(rateRow["mrp"]);
                if (info.rate == 0)
                {
                    string side = vtype.GetSalesOrPurchase() == AbSalesPurchase.Purchase ? "purchase_rate" : "sales_rate";
                    info.rate = ABConvert.ToDouble(ColumnValue(dr, side));
                }
                if (info.rate_per == 0) info.rate_per = 1;
                if (info.stock_vs_pack == 0) info.stock_vs_pack = 1;
                // The item's tax code in force, its split for the party, and its posting ledger, as GetItemInfo gives them.
                DataRow item = ItemMasterRow(apiData, item_id, out error);
                AbSalesPurchase item_side = vtype.GetSalesOrPurchase();
                if (item != null && TaxApplicable(apiData)) SetTaxSplit(apiData, info, SetItemTax(apiData, item, voucher_date, item_side, info.rate, info), "", party_id, InterStateGSTType(vtype, gst_type));
                AbIIDValue gl = ItemPostingLedger(apiData, item, item_side, DefaultSalesPurchaseLedger(apiData, item_side));
                info.posting_gl_id = gl.id;
                info.posting_gl_name = gl.name;
                ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetSubItemInfo" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// An item on a job work document: its stock at the location and warehouse and what of
        /// it the job worker (the party) holds, on the document date, leaving out the document
        /// itself. GetItemInfoJobber takes @0 enterprise_id, @1 company_id, @2 item_id,
        /// @3 location, @4 party, @5 warehouse, @6 vid, @7 date, @8 vtype; its rows go to the
        /// caller as they are.
        /// </summary>
        internal static ABServiceRetObject GetItemInfoJobber(string item_id, string location_id, string party_id, string warehouse_id, string voucher_id, string voucher_date, AbMenuMaster vtype)
        {
            if (!AbValidateData.IsValidGUID(item_id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false, "");
                if (apiData == null) return ret;
                if (!ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location) location_id = "";
                string error;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemInfoJobber, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, item_id), new QueryParamML(ParamTypeML.Guid, location_id), new QueryParamML(ParamTypeML.Guid, party_id),
                    new QueryParamML(ParamTypeML.Guid, warehouse_id), new QueryParamML(ParamTypeML.Guid, voucher_id),
                    new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(voucher_date) ? ABConvert.ToDateTimeString(DateTime.Today) : voucher_date),
                    new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetItemInfoJobber" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The materials of a bill of materials (tr_bom rows of the master: finish_item_id,
        /// finish_qty, rm_item_id, rm_sub_item_id, rm_qty) for a quantity of the finished item:
        /// req_qty is rm_qty in the proportion of the quantity asked to the bill's finish_qty.
        /// Get_BillOfMaterial takes @0 enterprise_id, @1 company_id, @2 master_id, @3 location,
        /// @4 warehouse, @5 date, @6 the document being entered, @7 party (the job worker whose
        /// stock counts on job work documents), @8 vtype, and gives the rows with bal_qty, the
        /// material's balance there.
        /// </summary>
        internal static ABServiceRetObject Get_BillOfMaterial(string master_id, double finish_qty, string location_id, string warehouse_id, string vid, string as_on, string party_id, AbMenuMaster vtype)
        {
            if (!AbValidateData.IsValidGUID(master_id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : master_id");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false, "");
                if (apiData == null) return ret;
                if (!ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location) location_id = "";
                string error;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Get_BillOfMaterial, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, master_id), new QueryParamML(ParamTypeML.Guid, location_id), new QueryParamML(ParamTypeML.Guid, warehouse_id),
                    new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(as_on) ? ABConvert.ToDateTimeString(DateTime.Today) : as_on),
                    new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.Guid, party_id), new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                DataTable dt = ds.Tables[0];
                if (!dt.Columns.Contains("req_qty")) dt.Columns.Add("req_qty", typeof(double));
                dt.Columns["req_qty"].ReadOnly = false;
                foreach (DataRow dr in dt.Rows)
                {
                    double bom_qty = ABConvert.ToDouble(ColumnValue(dr, "finish_qty"));
                    double rm_qty = ABConvert.ToDouble(ColumnValue(dr, "rm_qty"));
                    dr["req_qty"] = Math.Round(bom_qty == 0 ? rm_qty * finish_qty : rm_qty * finish_qty / bom_qty, 6);
                }
                ret.JsonDataTable = ABConvert.DataTableToJSon(dt);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Get_BillOfMaterial" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The bills of a party still open on a date, for settling them in a receipt or payment:
        /// each bill with what is left of it, leaving out what the voucher being entered settles
        /// (so an edited voucher shows its bills again). A company of one location sees the bills
        /// of all. GetBillOutstanding takes @0 enterprise_id, @1 company_id, @2 party_id,
        /// @3 currency code, @4 date, @5 vid, @6 location; its rows go to the caller as they are.
        /// </summary>
        internal static ABServiceRetObject GetBillOutstanding(string party_id, string cur_code, string vdate, string vid, string location_id)
        {
            if (!AbValidateData.IsValidGUID(party_id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : party_id");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false, "");
                if (apiData == null) return ret;
                AbICompanyGeneralSetup general = ServerStatic.GetCompanyGeneralSetup(apiData);
                if (!general.is_multi_location) location_id = "";
                if (string.IsNullOrWhiteSpace(cur_code)) cur_code = general.base_currency_code;
                string error;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetBillOutstanding, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, party_id), new QueryParamML(ParamTypeML.String, cur_code ?? ""),
                    new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(vdate) ? ABConvert.ToDateTimeString(DateTime.Today) : vdate),
                    new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.Guid, location_id));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetBillOutstanding" + Environment.NewLine + ex.Message);
            }
        }

        #endregion

        #region Barcodes made for a line, a batch or a weigh scale

        /// <summary>
        /// The next number after the prefix among the values given: the highest number that
        /// follows the prefix in a value made of the prefix and digits, plus one (1 when none).
        /// </summary>
        private static long NextNumberAfterPrefix(DataSet ds, string column, string prefix)
        {
            long max = 0;
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string value = ABConvert.ToString(dr[column]);
                    if (value.Length <= prefix.Length || !value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) continue;
                    string digits = value.Substring(prefix.Length);
                    long n;
                    if (digits.All(char.IsDigit) && long.TryParse(digits, out n) && n > max) max = n;
                }
            }
            return max + 1;
        }

        /// <summary>
        /// A new code for one piece of an item: the item's barcode prefix (its barcode, then its
        /// code, when it has none) and the next number after it among the values of the column
        /// of the table (for this company), with at least as many digits as the inventory setup's
        /// serial digits. JsonDataTable carries the code itself.
        /// </summary>
        private static ABServiceRetObject NextItemPieceCode(APIExtendedData apiData, string item_id, string table, string column)
        {
            if (!AbValidateData.IsValidGUID(item_id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            string error;
            DataSet dsItem = GetMiscParam(apiData, "select code, barcode, barcode_prefix from mst_item where enterprise_id = @1 and id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, item_id));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            if (ABConvert.IsEmptyDataSet(dsItem)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "Item not found");
            DataRow item = dsItem.Tables[0].Rows[0];
            string prefix = ABConvert.ToString(item["barcode_prefix"]).Trim();
            if (prefix.Length == 0) prefix = ABConvert.ToString(item["barcode"]).Trim();
            if (prefix.Length == 0) prefix = ABConvert.ToString(item["code"]).Trim();
            DataSet dsUsed = GetMiscParam(apiData, "select " + column + " from " + table + " where company_id = @1 and " + column + " like @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.String, prefix.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%"));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            int digits = Math.Max(1, ServerStatic.GetCompanyInventorySetup(apiData).serial_generation_digit);
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            ret.JsonDataTable = prefix + NextNumberAfterPrefix(dsUsed, column, prefix).ToString("D" + digits);
            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// A barcode for one line of received goods (the document line's line_level_barcode, kept
        /// in et_stock): the next one after the item's barcode prefix.
        /// </summary>
        internal static ABServiceRetObject GetLineLevelBarcode(APIExtendedData apiData, string item_id)
        {
            return NextItemPieceCode(apiData, item_id, "et_stock", "line_level_barcode");
        }

        /// <summary>
        /// A batch number for a new batch of the item (et_batch.batch_no): the next one after the
        /// item's barcode prefix.
        /// </summary>
        internal static ABServiceRetObject GetBatchBarcode(APIExtendedData apiData, string item_id)
        {
            return NextItemPieceCode(apiData, item_id, "et_batch", "batch_no");
        }

        /// <summary>
        /// The code a weigh-scale label carries for the item (mst_item.weigh_scale_barcode, the
        /// code part of the label, code_start_length characters long in the inventory setup): the
        /// item's own one, or else the next free number of that length after the highest numeric
        /// code the company's items have. JsonDataTable carries the code.
        /// </summary>
        internal static ABServiceRetObject GetItemWeighmentCode(APIExtendedData apiData, string item_id)
        {
            if (!AbValidateData.IsValidGUID(item_id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            AbIInventorySetup inventory = ServerStatic.GetCompanyInventorySetup(apiData);
            int length = inventory.weigh_scale == null ? 0 : inventory.weigh_scale.code_start_length;
            if (length <= 0) return new ABServiceRetObject(APIReturnCode.ValidationFailed, "Weigh scale barcode format is not set in the inventory setup");
            string error;
            DataSet ds = GetMiscParam(apiData, "select id, weigh_scale_barcode from mst_item where enterprise_id = @1 and company_id = @2 and ifnull(weigh_scale_barcode, '') <> ''", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                DataRow own = ds.Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => ABConvert.ToGuid(r["id"]) == ABConvert.ToGuid(item_id));
                if (own != null)
                {
                    ret.JsonDataTable = ABConvert.ToString(own["weigh_scale_barcode"]);
                    return AbGeneralFunction.ReturnOK(ret);
                }
            }
            long next = NextNumberAfterPrefix(ds, "weigh_scale_barcode", "");
            string code = next.ToString("D" + length);
            if (code.Length > length) return new ABServiceRetObject(APIReturnCode.ValidationFailed, "No free weigh scale code of " + length + " digits is left");
            ret.JsonDataTable = code;
            return AbGeneralFunction.ReturnOK(ret);
        }

        #endregion

        #region Bill amount and bill-wise charges

        /// <summary>
        /// A document charge signed as its setup says: added as it is, or deducted (a return,
        /// whose bill value is negative, turns both forced signs round), as the bill calculation
        /// of the screens does.
        /// </summary>
        private static double SignedBillCharge(ABBillingSetup setup, double amount, double bill_value)
        {
            if (setup == null) return amount;
            double sign = bill_value < 0 ? -1 : 1;
            if (setup.add_deduct == ABBillSetupAddDeduct.Add) return amount;
            if (setup.add_deduct == ABBillSetupAddDeduct.Deduct) return -1 * Math.Abs(amount) * sign;
            return Math.Abs(amount) * sign;
        }

        /// <summary>
        /// The amount of a bill: the value of its lines with the item-level charges, the document
        /// charges signed by their setup, and the taxes (in the document's currency) unless the
        /// bill is tax exempt or made to an SEZ unit. It is rounded as the sales or purchase setup
        /// of the document says (round_off: 0 keeps paise, 1 rounds to the whole unit, a larger
        /// number to the nearest multiple of it); round_off gives back what the rounding added.
        /// </summary>
        internal static double CalculateBillAmount(APIExtendedData apiData, AbMenuMaster voucher_type, List<ABBillingSetup> document_wise_Charge, double bill_value,
            double item_misc1_total, double item_misc2_total, double item_misc3_total, double misc1_value, double misc2_value, double misc3_value,
            ABTaxStyle tax_style, int gst_type, double tax_amount_total, double cess_amount_total, double state_cess_amount_total, double other_cess_amount_total,
            double conversion_rate, out double round_off)
        {
            List<ABBillingSetup> setup = document_wise_Charge ?? new List<ABBillingSetup>();
            Func<int, ABBillingSetup> charge = i => setup.Count > i ? setup[i] : null;

            double bill_amount = bill_value + item_misc1_total + item_misc2_total + item_misc3_total;
            bill_amount += SignedBillCharge(charge(0), misc1_value, bill_value);
            bill_amount += SignedBillCharge(charge(1), misc2_value, bill_value);
            bill_amount += SignedBillCharge(charge(2), misc3_value, bill_value);
            if (tax_style != ABTaxStyle.Exempted && gst_type != AbSalesGSTType.SEZ_UNIT.GetHashCode())
            {
                bill_amount += ABConvert.ToDocumentCurrency(tax_amount_total, conversion_rate);
                bill_amount += ABConvert.ToDocumentCurrency(cess_amount_total, conversion_rate);
                bill_amount += ABConvert.ToDocumentCurrency(state_cess_amount_total, conversion_rate);
                bill_amount += ABConvert.ToDocumentCurrency(other_cess_amount_total, conversion_rate);
            }
            bill_amount = Math.Round(bill_amount, 2, MidpointRounding.AwayFromZero);

            int rounding = 0;
            if (apiData != null)
            {
                rounding = voucher_type.ToModuleType() == AbModules.Sales ? ServerStatic.GetCompanySalesSetup(apiData).round_off : ServerStatic.GetCompanyPurchaseSetup(apiData).round_off;
            }
            double rounded = bill_amount;
            if (rounding > 0)
            {
                rounded = Math.Round(bill_amount / rounding, 0, MidpointRounding.AwayFromZero) * rounding;
            }
            round_off = Math.Round(rounded - bill_amount, 2);
            return Math.Round(rounded, 2);
        }

        /// <summary>
        /// The three document charges of a bill spread over its lines (document_misc1_value ..
        /// document_misc3_value, which the effective rate of a line and its stock value take in):
        /// each line's share is in proportion to its taxable value (its amount when it has none),
        /// rounded to paise, the last line taking what rounding leaves. Lines of a bundle's items
        /// (bundle_parent_id set) carry no value of their own and take no share. The logistic
        /// overhead of a purchase is posted to its own ledgers by the finance posting; the lines
        /// have no field for a share of it.
        /// </summary>
        internal static void DistributeBillWiseCharges(APIExtendedData apiData, AbMenuMaster VType, double misc1_value, double misc2_value, double misc3_value, double overhead, List<AbItemDetail> item_detail)
        {
            if (item_detail == null || item_detail.Count == 0) return;
            List<AbItemDetail> lines = item_detail.Where(d => d != null && string.IsNullOrWhiteSpace(d.bundle_parent_id)).ToList();
            foreach (AbItemDetail d in item_detail.Where(d => d != null))
            {
                d.document_misc1_value = 0;
                d.document_misc2_value = 0;
                d.document_misc3_value = 0;
            }
            if (lines.Count == 0) return;
            Func<AbItemDetail, double> basis = d => Math.Abs(d.taxable != 0 ? d.taxable : d.amount);
            double total = lines.Sum(basis);
            double[] charges = { misc1_value, misc2_value, misc3_value };
            for (int c = 0; c < charges.Length; c++)
            {
                double left = charges[c];
                for (int i = 0; i < lines.Count; i++)
                {
                    double share;
                    if (i == lines.Count - 1) share = Math.Round(left, 2);
                    else if (total == 0) share = Math.Round(charges[c] / lines.Count, 2, MidpointRounding.AwayFromZero);
                    else share = Math.Round(charges[c] * basis(lines[i]) / total, 2, MidpointRounding.AwayFromZero);
                    left -= share;
                    if (c == 0) lines[i].document_misc1_value = share;
                    else if (c == 1) lines[i].document_misc2_value = share;
                    else lines[i].document_misc3_value = share;
                }
            }
        }

        #endregion

        #region POS orders

        /// <summary>
        /// A POS invoice made from a POS order: the order's customer, counter, location,
        /// salesman, currency, addresses, charges and lines (each line taken from its order line,
        /// the order as its parent), dated today with a new number; the order's number is the
        /// invoice's reference. An advance paid on the order is the invoice's first tender
        /// (against the order). The warehouse is the counter's; a customer with a GST number
        /// makes it a B2B sale.
        /// </summary>
        internal static AbIPOSInvoice GetPOSInvoiceFromOrder(APIExtendedData apiData, AbIPOSOrder order)
        {
            AbIPOSInvoice invoice = new AbIPOSInvoice();
            if (order == null) return invoice;
            invoice.id = "";
            invoice.vdate = ABConvert.ToDateTimeString(DateTime.Today);
            invoice.voucher_number = new AbIVoucherNumbering();
            invoice.category = order.category ?? new AbIIDValue();
            invoice.counter = order.counter ?? new AbIIDValue();
            invoice.location = order.location ?? new AbIIDValue();
            invoice.party = order.party ?? new AbIIDValue();
            invoice.pos_party = order.pos_party ?? new AbIIDValue();
            invoice.salesman = order.salesman ?? new AbIIDValue();
            invoice.currency_code = order.currency_code;
            invoice.conversion_rate = order.conversion_rate == 0 ? 1 : order.conversion_rate;
            invoice.billing_address = order.billing_address;
            invoice.shipping_address = order.shipping_address;
            invoice.coupon = order.coupon;
            invoice.remark = order.remark;
            invoice.tax_style = order.tax_style;
            invoice.udf_list = order.udf_list ?? new List<string>();
            invoice.document_billing_charges = order.document_billing_charges ?? new AbIDocumentBillingCharges();
            invoice.logistic = order.logistic ?? new AbILogistic();
            invoice.ref_no = order.voucher_number == null ? order.ref_no : order.voucher_number.vno;
            invoice.ref_date = order.vdate;
            invoice.delivery_type = AbPOSDeliveryType.DIRECT;

            string order_vno = order.voucher_number == null ? "" : order.voucher_number.vno;
            invoice.item_detail = new List<AbItemDetail>();
            foreach (AbItemDetail line in order.item_detail ?? new List<AbItemDetail>())
            {
                if (line == null) continue;
                AbItemDetail d = ABConvert.JsonToClass(typeof(AbItemDetail), ABConvert.ClassToJson(line)) as AbItemDetail ?? line;
                d.parent = new AbLinkageRow { vid = order.id, detail_id = line.id, vno = order_vno, date = order.vdate, ref_no = order.ref_no, ref_date = order.ref_date, vtype = AbMenuMaster.POSOrderEntry.GetHashCode() };
                d.id = "";
                invoice.item_detail.Add(d);
            }

            invoice.tender_detail = new List<AbITenderDetail>();
            if (order.advance != 0)
            {
                AbITenderDetail t = new AbITenderDetail();
                t.advance_order = new AbIIDValue(order.id, order_vno);
                t.tender = order.advance_tender ?? new AbIIDValue();
                t.amount = order.advance;
                t.tender_date = order.vdate;
                invoice.tender_detail.Add(t);
            }

            string error;
            if (AbValidateData.IsValidGUID(invoice.counter.id))
            {
                DataSet ds = GetMiscParam(apiData, "select warehouse_id from mst_pos_counter where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, invoice.counter.id));
                if (!ABConvert.IsEmptyDataSet(ds)) invoice.warehouse = new AbIIDValue(ABConvert.ToString(ds.Tables[0].Rows[0]["warehouse_id"]), "");
            }
            if (AbValidateData.IsValidGUID(invoice.pos_party.id))
            {
                DataSet ds = GetMiscParam(apiData, "select gst_no from mst_pos_customer where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, invoice.pos_party.id));
                if (!ABConvert.IsEmptyDataSet(ds)) invoice.pos_party_gst_no = ABConvert.ToString(ds.Tables[0].Rows[0]["gst_no"]);
            }
            invoice.gst_type = string.IsNullOrWhiteSpace(invoice.pos_party_gst_no) ? AbSalesGSTType.B2C : AbSalesGSTType.B2B;
            return invoice;
        }

        /// <summary>
        /// The POS invoices of a period still to be dispatched, one row per invoice with its
        /// totals (GetPOSInvPendingForDispatchSummary: @0 enterprise_id, @1 company_id, @2 from,
        /// @3 to, @4 the counter condition, @5 the pending option, @6 the search option, @7 the
        /// value searched for).
        /// </summary>
        internal static ABServiceRetObject GetPOSInvPendingForDispatchSummary(APIExtendedData apiData, string fromDate, string toDate, string counter_id, AbPOSInvPendingOption pending_option,
            AbPOSInvSearchOption search_option, string search_value)
        {
            string fil = "";
            if (ABConvert.ToGuid(counter_id) != Guid.Empty) fil = " and inv.pos_counter_id = '" + ABConvert.ToGuid(counter_id) + "' ";
            string error;
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPOSInvPendingForDispatchSummary, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Date, fromDate), new QueryParamML(ParamTypeML.Date, toDate), new QueryParamML(ParamTypeML.ReplaceInQuery, fil),
                new QueryParamML(ParamTypeML.Int, pending_option.GetHashCode()), new QueryParamML(ParamTypeML.Int, search_option.GetHashCode()),
                new QueryParamML(ParamTypeML.String, (search_value ?? "").Trim()));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            if (ABConvert.IsEmptyDataSet(ds)) return ret;
            ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
            return AbGeneralFunction.ReturnOK(ret);
        }

        #endregion

        #region GST

        /// <summary>
        /// The sales or purchase invoices of a period of one GSTIN (the GST number of the
        /// company's location) of one kind of the GST portal's return (b2b, b2cl, credit notes,
        /// exports, ... : the GSPGSTR1InvoiceType or GSPGSTR2InvoiceType number), for sending them
        /// to the portal. GetGSTInterationInvoiceList takes @0 enterprise_id, @1 company_id,
        /// @2 vtype, @3 the kind, @4 from, @5 to, @6 GSTIN; its rows go to the caller as they are.
        /// </summary>
        internal static ABServiceRetObject GetGSTInterationInvoiceList(AbMenuMaster vtype, int invoice_type, string from_date, string to_date, string gst_no)
        {
            if (string.IsNullOrWhiteSpace(from_date)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : from_date");
            if (string.IsNullOrWhiteSpace(to_date)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : to_date");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false);
                if (apiData == null) return ret;
                if (IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                string error;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetGSTInterationInvoiceList, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()), new QueryParamML(ParamTypeML.Int, invoice_type),
                    new QueryParamML(ParamTypeML.Date, from_date), new QueryParamML(ParamTypeML.Date, to_date),
                    new QueryParamML(ParamTypeML.String, (gst_no ?? "").Trim().ToUpperInvariant()));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetGSTInterationInvoiceList" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The GST returns of a GSTIN over a financial year (fy is the year it starts in, April to
        /// March): one row per month, or per quarter for a quarterly filer, with the day each
        /// return (GSTR-1, GSTR-3B, GSTR-4) was filed from here (gstr_filing, kept by the filings)
        /// and whether it is filed, pending (its period is over) or not yet due.
        /// </summary>
        internal static DataTable GetGSTRDashboard(APIExtendedData apiData, string gstin, int fy, int return_type)
        {
            DataTable dt = new DataTable("GSTRDashboard");
            dt.Columns.Add("period", typeof(string));
            dt.Columns.Add("from_date", typeof(DateTime));
            dt.Columns.Add("to_date", typeof(DateTime));
            Dictionary<string, int> returns = new Dictionary<string, int>
            {
                { "gstr1", Integration.GSPIntegrationService.GSTRFilingType.GSTR1.GetHashCode() },
                { "gstr3b", Integration.GSPIntegrationService.GSTRFilingType.GSTR3B.GetHashCode() },
                { "gstr4", Integration.GSPIntegrationService.GSTRFilingType.GSTR4.GetHashCode() }
            };
            foreach (string r in returns.Keys)
            {
                dt.Columns.Add(r + "_filed_on", typeof(string));
                dt.Columns.Add(r + "_status", typeof(string));
            }
            if (fy < 100) fy += 2000;
            if (fy < 2017 || fy > 9000) return dt;

            DateTime fy_start = new DateTime(fy, 4, 1);
            string error;
            DataSet ds = GetMiscParam(apiData, "select filing_type, from_date, to_date, updated_at from gstr_filing where enterprise_id = @1 and company_id = @2 and gstn = @3 and from_date >= @4 and from_date < @5",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, (gstin ?? "").Trim().ToUpperInvariant()), new QueryParamML(ParamTypeML.Date, fy_start), new QueryParamML(ParamTypeML.Date, fy_start.AddYears(1)));
            List<DataRow> filings = ABConvert.IsEmptyDataSet(ds) ? new List<DataRow>() : ds.Tables[0].Rows.Cast<DataRow>().ToList();

            int months = return_type == AbCourierGSTRType.Quarterly.GetHashCode() ? 3 : 1;
            for (DateTime from = fy_start; from < fy_start.AddYears(1); from = from.AddMonths(months))
            {
                DateTime to = from.AddMonths(months).AddDays(-1);
                DataRow dr = dt.NewRow();
                dr["period"] = months == 1 ? from.ToString("MMM-yyyy") : "Q" + ((from.Month - 4 + 12) % 12 / 3 + 1) + " (" + from.ToString("MMM") + "-" + to.ToString("MMM yyyy") + ")";
                dr["from_date"] = from;
                dr["to_date"] = to;
                foreach (KeyValuePair<string, int> r in returns)
                {
                    DataRow filed = filings.Where(f => ABConvert.ToInt32(f["filing_type"]) == r.Value && ABConvert.ToDateTime(f["from_date"]).Date >= from && ABConvert.ToDateTime(f["to_date"]).Date <= to)
                        .OrderByDescending(f => ABConvert.ToDateTime(f["updated_at"])).FirstOrDefault();
                    dr[r.Key + "_filed_on"] = filed == null ? "" : ABConvert.ToDateTimeString(filed["updated_at"]);
                    dr[r.Key + "_status"] = filed != null ? "Filed" : (to < DateTime.Today ? "Pending" : "Not Due");
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        #endregion

        #region EasyEcom

        /// <summary>
        /// The product master of the company's EasyEcom account as a table: sku, name, mrp, cost,
        /// barcode and HSN of each product, with item_id, the company's item whose code or
        /// barcode is the product's sku (empty when none), so the products can be matched or
        /// made into items.
        /// </summary>
        internal static ABServiceRetObject GetItemFromEasyCom()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false);
                if (apiData == null) return ret;
                string error;
                Integration.EasyEcomIntegration.Setup setup = ABGSPIntegrationService.EasyEcom.GetSetup(apiData, out error);
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                Integration.IntegrationRetObject products = Integration.EasyEcomIntegration.GetProducts(setup);
                if (products.ReturnCode != Integration.IntegrationReturnCode.Success) return new ABServiceRetObject(APIReturnCode.Error, products.Message);
                List<string> pages = ABConvert.JsonToClass(typeof(List<string>), products.JsonDataTable) as List<string> ?? new List<string>();

                DataTable dt = new DataTable("EasyEcomProducts");
                foreach (string c in new[] { "sku", "name", "mrp", "cost", "barcode", "hsn", "item_id" }) dt.Columns.Add(c, c == "mrp" || c == "cost" ? typeof(double) : typeof(string));
                foreach (string page in pages)
                {
                    Newtonsoft.Json.Linq.JObject o = Newtonsoft.Json.Linq.JObject.Parse(page);
                    Newtonsoft.Json.Linq.JToken data = o["data"];
                    if (data == null || data.Type != Newtonsoft.Json.Linq.JTokenType.Array) continue;
                    foreach (Newtonsoft.Json.Linq.JToken p in data)
                    {
                        DataRow dr = dt.NewRow();
                        dr["sku"] = ABConvert.ToString((string)p["sku"]);
                        dr["name"] = ABConvert.ToString((string)(p["product_name"] ?? p["name"]));
                        dr["mrp"] = ABConvert.ToDouble((string)p["mrp"]);
                        dr["cost"] = ABConvert.ToDouble((string)p["cost"]);
                        dr["barcode"] = ABConvert.ToString((string)(p["ean"] ?? p["barcode"]));
                        dr["hsn"] = ABConvert.ToString((string)(p["hsn_code"] ?? p["hsn"]));
                        dr["item_id"] = "";
                        dt.Rows.Add(dr);
                    }
                }
                if (dt.Rows.Count == 0) return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");

                DataSet dsItems = GetMiscParam(apiData, "select id, code, barcode from mst_item where enterprise_id = @1 and company_id = @2", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (!ABConvert.IsEmptyDataSet(dsItems))
                {
                    Dictionary<string, string> by_code = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (DataRow it in dsItems.Tables[0].Rows)
                    {
                        foreach (string key in new[] { ABConvert.ToString(it["code"]).Trim(), ABConvert.ToString(it["barcode"]).Trim() })
                        {
                            if (key.Length > 0 && !by_code.ContainsKey(key)) by_code[key] = ABConvert.ToString(it["id"]);
                        }
                    }
                    foreach (DataRow dr in dt.Rows)
                    {
                        string id;
                        if (by_code.TryGetValue(ABConvert.ToString(dr["sku"]).Trim(), out id)) dr["item_id"] = id;
                    }
                }
                ret.JsonDataTable = ABConvert.DataTableToJSon(dt);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetItemFromEasyCom" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The orders of the company's EasyEcom account created in the period of the upload
        /// (from_date .. to_date): those kept before for the period are replaced by the ones read
        /// now, kept as shop orders of the shop "EasyEcom" (the rows the order and invoice making
        /// of shop orders reads), in one transaction.
        /// </summary>
        internal static ABServiceRetObject GetOrderFromEasyCom(ABUploadAmazonExcelInfo info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false);
                if (apiData == null) return ret;
                if (IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                DateTime from = ABConvert.ToDateTimeFromString(info.from_date).Date;
                DateTime to = ABConvert.ToDateTimeFromString(info.to_date).Date;
                if (from == DateTime.MinValue || to == DateTime.MinValue || to < from) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : from_date / to_date");
                string error;
                Integration.EasyEcomIntegration.Setup setup = ABGSPIntegrationService.EasyEcom.GetSetup(apiData, out error);
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                Integration.IntegrationRetObject orders = Integration.EasyEcomIntegration.GetOrder(setup, from.ToString("yyyy-MM-dd 00:00:00"), to.ToString("yyyy-MM-dd 23:59:59"), false);
                if (orders.ReturnCode != Integration.IntegrationReturnCode.Success) return new ABServiceRetObject(APIReturnCode.Error, orders.Message);
                List<string> pages = ABConvert.JsonToClass(typeof(List<string>), orders.JsonDataTable) as List<string> ?? new List<string>();

                List<SetDataInfo> lstSetData = new List<SetDataInfo>();
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteShopifyOrder,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.String, "EasyEcom"), new QueryParamML(ParamTypeML.Date, from), new QueryParamML(ParamTypeML.Date, to)));
                foreach (string page in pages)
                {
                    dynamic resp = Integration.IntegrationConvert.JsonToDynamicObject(page);
                    if (resp == null || resp.data == null || resp.data.orders == null) continue;
                    SaveShopifyOrder(apiData, resp.data.orders, lstSetData);
                }
                return DataAccess.SetData(apiData, lstSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetOrderFromEasyCom" + Environment.NewLine + ex.Message);
            }
        }

        #endregion

        #region Power BI

        /// <summary>
        /// The data of a Power BI report of the caller's company (its code must be the one asked
        /// for), the latest max_rec rows (at most 60000): the sales or purchase invoices (number,
        /// date, kind, party, location, taxable, tax and bill amount), the stock balance of each
        /// item at each location, or the ledger postings (date, voucher, ledger, party, debit,
        /// credit), cancelled documents left out. The subscription must be in force.
        /// </summary>
        internal static ABServiceRetObject GetPowerBIReportData(string comapny_code, PowerBIReportType report_type, int max_rec)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false);
                if (apiData == null) return ret;
                if (IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                string own_code = ServerStatic.GetCompanyBasicSetup(apiData).code;
                if (string.IsNullOrWhiteSpace(comapny_code) || !string.Equals(comapny_code.Trim(), (own_code ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : comapny_code");
                }
                int limit = max_rec <= 0 || max_rec > 60000 ? 60000 : max_rec;
                string query;
                switch (report_type)
                {
                    case PowerBIReportType.SalesRegister:
                    case PowerBIReportType.PurchaseRegister:
                        AbSalesPurchase side = report_type == PowerBIReportType.SalesRegister ? AbSalesPurchase.Sales : AbSalesPurchase.Purchase;
                        List<int> vtypes = Enum.GetValues(typeof(AbMenuMaster)).Cast<AbMenuMaster>().Distinct()
                            .Where(v => FABUtilityService.GetTableName(v) == "tr_invoice" && v.GetSalesOrPurchase() == side).Select(v => v.GetHashCode()).Distinct().ToList();
                        if (vtypes.Count == 0) return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                        query = "select i.vno, i.vdate, i.vtype, p.name as party_name, l.name as location_name, i.currency_code, i.taxable_total, i.tax_amount_total, i.bill_amount "
                            + "from tr_invoice i left outer join mst_party p on p.id = i.party_id left outer join mst_location l on l.id = i.branch_id "
                            + "where i.company_id = @1 and i.vtype in (" + string.Join(", ", vtypes) + ") and ifnull(i.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " order by i.vdate desc, i.vno desc limit @2";
                        break;
                    case PowerBIReportType.StockBalance:
                        query = "select it.code as item_code, it.name as item_name, l.name as location_name, sum(case when st.ri_tag = " + AbReceiptIssue.Receipt.GetHashCode() + " then st.qty else -st.qty end) as balance "
                            + "from et_stock st inner join mst_item it on it.id = st.item_id left outer join mst_location l on l.id = st.branch_id "
                            + "where st.company_id = @1 and st.vid not in (select vid from et_stock where company_id = @1 and ifnull(cancel_flag, 0) = 1) group by it.code, it.name, l.name order by it.name, l.name limit @2";
                        break;
                    case PowerBIReportType.LedgerTransactions:
                        query = "select t.vdate, t.vno, t.vtype, g.name as ledger_name, p.name as party_name, "
                            + "case when t.debit_credit = " + AbDebitCredit.Debit.GetHashCode() + " then t.amount else 0 end as debit, case when t.debit_credit = " + AbDebitCredit.Debit.GetHashCode() + " then 0 else t.amount end as credit, t.remark "
                            + "from et_transaction_master t left outer join mst_ledger g on g.id = t.gl_id left outer join mst_party p on p.id = t.party_id "
                            + "where t.company_id = @1 and t.vid not in (select vid from et_transaction_master where company_id = @1 and ifnull(cancel_flag, 0) = 1) order by t.vdate desc limit @2";
                        break;
                    default:
                        return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : report_type");
                }
                string error;
                DataSet ds = GetMiscParam(apiData, query, DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, limit));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetPowerBIReportData" + Environment.NewLine + ex.Message);
            }
        }

        #endregion

        #region Promotions

        /// <summary>
        /// Applies one promotion to the lines of a POS bill, in place: each line it gives a
        /// discount gets promo_discount_value (and promo_discount_qty, the units it gives free),
        /// promotion_id and promotion_name. A line an earlier promotion of the bill already
        /// discounted is left as it is. The rows are those of the promotion (GetPromotionFullDetail:
        /// the SavePromotionMaster columns repeated on each row, with item_id and item_role (0 an
        /// X item or group, 1 a Y one) of its item list, and map_x_item_id, map_x_qty,
        /// map_y_item_id, map_y_qty of its free item mapping). By its type:
        /// Discount: discount_rate percent of the lines of its X items (all items with all_item);
        /// BuyXGetY: for every x_qty units of X items bought, y_qty units of Y items free, the
        /// cheapest first; BillValueSlab: the rate of the first slab (upto1..upto4, 0 for no upper
        /// limit) the value of the X lines falls in (discount1..discount4 percent) on each of
        /// them; FreeItemMapping: for every XQty of an X item, YQty of its Y item free. The
        /// percentage is taken on the line's value or on its taxable (discount_on). X and Y lists
        /// name items, item groups, categories or brands (x_item_level, y_item_level). Amounts are
        /// rounded to the decimals of the base currency.
        /// </summary>
        internal static void ApplyPromotion(APIExtendedData apiData, ABPromotionInput input, DataRow[] rows, string base_currency_code)
        {
            if (input == null || input.detail == null || rows == null || rows.Length == 0) return;
            DataRow p = rows[0];
            Func<DataRow, string, object> col = (dr, c) => dr.Table.Columns.Contains(c) ? dr[c] : null;
            AbPromotionType type = (AbPromotionType)ABConvert.ToInt32(col(p, "promo_type"));
            AbPromotionDiscountOn discount_on = (AbPromotionDiscountOn)ABConvert.ToInt32(col(p, "discount_on"));
            bool all_item = ABConvert.ToBool(col(p, "all_item"));
            string promotion_id = ABConvert.ToString(col(p, "id"));
            string promotion_name = ABConvert.ToString(col(p, "name"));
            int decimals = ABConvert.GetCurrencyInfo(base_currency_code).CurrencyFormatInfo.CurrencyDecimalDigits;

            List<ABPromotionInputDetail> open = input.detail.Where(d => d != null && d.qty > 0 && d.promo_discount_value == 0 && AbValidateData.IsValidGUID(d.item_id)).ToList();
            if (open.Count == 0) return;

            // The group, category and brand of each item of the bill, for lists at those levels.
            Dictionary<Guid, DataRow> items = new Dictionary<Guid, DataRow>();
            string ids = string.Join(", ", open.Select(d => "'" + ABConvert.ToGuid(d.item_id) + "'").Distinct());
            string error;
            DataSet dsItems = GetMiscParam(apiData, "select id, group_id, item_category_id, brand_id from mst_item where id in (" + ids + ")", DatabaseType.Online, out error);
            if (!ABConvert.IsEmptyDataSet(dsItems))
            {
                foreach (DataRow dr in dsItems.Tables[0].Rows) items[ABConvert.ToGuid(dr["id"])] = dr;
            }
            Func<ABPromotionInputDetail, AbPromotionItemLevel, Guid> key = (d, level) =>
            {
                DataRow it;
                if (level == AbPromotionItemLevel.Item || !items.TryGetValue(ABConvert.ToGuid(d.item_id), out it)) return ABConvert.ToGuid(d.item_id);
                string c = level == AbPromotionItemLevel.ItemGroup ? "group_id" : level == AbPromotionItemLevel.ItemCategory ? "item_category_id" : "brand_id";
                return ABConvert.ToGuid(it[c]);
            };
            Func<int, HashSet<Guid>> list = role => new HashSet<Guid>(rows.Where(r => AbValidateData.IsValidGUID(ABConvert.ToString(col(r, "item_id"))) && ABConvert.ToInt32(col(r, "item_role")) == role)
                .Select(r => ABConvert.ToGuid(r["item_id"])));
            AbPromotionItemLevel x_level = (AbPromotionItemLevel)ABConvert.ToInt32(col(p, "x_item_level"));
            AbPromotionItemLevel y_level = (AbPromotionItemLevel)ABConvert.ToInt32(col(p, "y_item_level"));
            HashSet<Guid> x_list = list(0);
            HashSet<Guid> y_list = list(1);
            List<ABPromotionInputDetail> x_lines = open.Where(d => all_item || x_list.Contains(key(d, x_level))).ToList();
            List<ABPromotionInputDetail> y_lines = open.Where(d => (y_list.Count == 0 && all_item) || y_list.Contains(key(d, y_level))).ToList();

            Dictionary<ABPromotionInputDetail, double> discount = new Dictionary<ABPromotionInputDetail, double>();
            Dictionary<ABPromotionInputDetail, double> free_qty = new Dictionary<ABPromotionInputDetail, double>();
            Func<ABPromotionInputDetail, double> basis = d => discount_on == AbPromotionDiscountOn.Taxable ? d.taxable : d.item_value;
            Action<ABPromotionInputDetail, double, double> give = (d, value, units) =>
            {
                discount[d] = (discount.ContainsKey(d) ? discount[d] : 0) + value;
                free_qty[d] = (free_qty.ContainsKey(d) ? free_qty[d] : 0) + units;
            };
            // Free units go to the cheapest lines first, as many as each line has.
            Action<List<ABPromotionInputDetail>, double> give_free = (lines, units) =>
            {
                foreach (ABPromotionInputDetail d in lines.OrderBy(l => l.item_value / l.qty))
                {
                    if (units <= 0) break;
                    double taken = Math.Min(units, d.qty - (free_qty.ContainsKey(d) ? free_qty[d] : 0));
                    if (taken <= 0) continue;
                    give(d, basis(d) / d.qty * taken, taken);
                    units -= taken;
                }
            };

            switch (type)
            {
                case AbPromotionType.Discount:
                    double rate = ABConvert.ToDouble(col(p, "discount_rate"));
                    foreach (ABPromotionInputDetail d in x_lines) give(d, basis(d) * rate / 100, 0);
                    break;
                case AbPromotionType.BillValueSlab:
                    double value = x_lines.Sum(basis);
                    double slab_rate = 0;
                    for (int i = 1; i <= 4; i++)
                    {
                        double upto = ABConvert.ToDouble(col(p, "upto" + i));
                        double rate_i = ABConvert.ToDouble(col(p, "discount" + i));
                        if (rate_i == 0 && upto == 0) continue;
                        slab_rate = rate_i;
                        if (upto == 0 || value <= upto) break;
                    }
                    foreach (ABPromotionInputDetail d in x_lines) give(d, basis(d) * slab_rate / 100, 0);
                    break;
                case AbPromotionType.BuyXGetY:
                    double x_qty = ABConvert.ToDouble(col(p, "x_qty"));
                    double y_qty = ABConvert.ToDouble(col(p, "y_qty"));
                    if (x_qty <= 0 || y_qty <= 0) break;
                    // With one list for both, the free units are part of what is bought: buy 2
                    // get 1 on 3 units gives 1 free.
                    bool same = y_lines.Count == 0 || y_lines.All(x_lines.Contains) && x_lines.All(y_lines.Contains);
                    double bought = x_lines.Sum(d => d.qty);
                    double sets = Math.Floor(same ? bought / (x_qty + y_qty) : bought / x_qty);
                    give_free(same ? x_lines : y_lines, sets * y_qty);
                    break;
                case AbPromotionType.FreeItemMapping:
                    var mappings = rows.Where(r => AbValidateData.IsValidGUID(ABConvert.ToString(col(r, "map_x_item_id"))))
                        .Select(r => new { x = ABConvert.ToGuid(r["map_x_item_id"]), xq = ABConvert.ToDouble(col(r, "map_x_qty")), y = ABConvert.ToGuid(col(r, "map_y_item_id")), yq = ABConvert.ToDouble(col(r, "map_y_qty")) })
                        .Distinct().ToList();
                    foreach (var m in mappings)
                    {
                        if (m.xq <= 0 || m.yq <= 0) continue;
                        double x_bought = open.Where(d => ABConvert.ToGuid(d.item_id) == m.x).Sum(d => d.qty);
                        give_free(open.Where(d => ABConvert.ToGuid(d.item_id) == m.y).ToList(), Math.Floor(x_bought / m.xq) * m.yq);
                    }
                    break;
            }

            foreach (KeyValuePair<ABPromotionInputDetail, double> kv in discount)
            {
                double amount = Math.Round(Math.Min(kv.Value, Math.Abs(basis(kv.Key))), decimals, MidpointRounding.AwayFromZero);
                if (amount <= 0) continue;
                kv.Key.promo_discount_value = amount;
                kv.Key.promo_discount_qty = free_qty.ContainsKey(kv.Key) ? free_qty[kv.Key] : 0;
                kv.Key.promotion_id = promotion_id;
                kv.Key.promotion_name = promotion_name;
            }
        }

        #endregion
    }
}
