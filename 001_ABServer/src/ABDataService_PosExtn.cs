/*
 * Provides the POS-facing operations of the data service: applying promotions to a basket, pending
 * tender settlements, loyalty redemption OTPs, short lists, item, price list, item group and
 * barcode lookups, and return-barcode checks. Most methods follow the same path. They start from a
 * Failed "Error" result, reject bad input, fetch the request's extended data, and run a query
 * through DataAccess.GetData or FABDataService.GetMisc. A non-blank error string from the query
 * becomes a Failed result; otherwise rows are turned into JSON and returned through ReturnOK.
 * Where SQL text is built here, the syntax switches on
 * offlineparameters.isMDBDataModeforService(), and user text goes through EscapePosSqlValue.
 * Exceptions are logged and returned as Failed with the method name and message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;


namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Promotions

        /// <summary>
        /// Reads every promotion valid on input.vdate for this company and its parent chain, drops
        /// those skipped at the counter's location, and keeps only those whose daily time window
        /// covers the current server time. It then applies each distinct promotion id once through
        /// FABDataService.ApplyPromotion, passing input each time. The input, as it stands after
        /// all those calls, is what comes back as JSON.
        /// </summary>
        public ABServiceRetObject ApplyPromotion(ABPromotionInput input)
        {
            // ret is handed to GetExtendedData below and is returned by this method when that call
            // yields null, so this Failed "Error" value is the fallback result.
            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");

            if (input == null)
            {
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : input");
            }
            if (input.detail == null || input.detail.Count <= 0)
            {
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : input.detail");
            }

            // Stays true only when no line has a positive qty. For quantities -2 and 0 it stays
            // true; for -2 and 1 it turns false at the second line. An empty detail list never
            // gets here because of the Count check above.
            bool isAllNegativesAndZero = true;

            foreach (ABPromotionInputDetail item in input.detail)
            {
                if (item.qty > 0)
                {
                    isAllNegativesAndZero = false;
                    break;
                }
            }
            //#Changes1 - All Quantities Negative all Quantity, Taxable, and Item Value converted to Positive
            if (isAllNegativesAndZero)
            {
                // Only a basket whose lines are all zero or negative is flipped. For example, qty
                // -3, item_value -300 and taxable -270 become 3, 300 and 270. A mixed basket keeps
                // its signs. The change is made in place on the caller's detail objects, so the
                // JSON returned at the end carries the positive values.
                foreach (ABPromotionInputDetail item in input.detail)
                {
                    item.qty = Math.Abs(item.qty);
                    item.item_value = Math.Abs(item.item_value);
                    item.taxable = Math.Abs(item.taxable);
                }
            }


            try
            {
                // ext_data supplies the enterprise and company ids that scope every query below;
                // on null, ret is returned as described above.
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }
                AbICompanyGeneralSetup company_setup = ServerStatic.GetCompanyGeneralSetup(ext_data);

                // The parent company chain is spliced into the promotion query as text
                // (ReplaceInQuery), so promotions defined higher in the chain can be picked up.
                string recursiveParentCompany = FABDataService.GetRecursiveParentCompany(ext_data, company_setup.parent_company_id);
                string sql_cond = string.Empty;
                string cond_1 = "";
                // The location filter is added only for a valid GUID counter_id; otherwise cond_1
                // stays empty and no promotion is excluded by location.
                if (AbValidateData.IsValidGUID(input.counter_id))
                {
                    if (!offlineparameters.isMDBDataModeforService())    //#Note00021
                    {
                        // Excludes promotions listed in the skip table for the branch that owns
                        // this counter, where is_company is 0 or null. ifnull maps the null
                        // promtion_id produced by the left join to '', because a NULL inside a NOT
                        // IN list makes the test match no rows at all.
                        cond_1 = cond_1 + " and p.id not in (select ifnull(skip_loc.promtion_id,'')                    from mst_pos_counter                    left outer join mst_pos_promotion_skip_location skip_loc on skip_loc.branch_id = mst_pos_counter.location_id                    where mst_pos_counter.id = '" + input.counter_id + "' and ifnull(skip_loc.is_company, 0) = 0) ";
                    }
                    else
                    {
                        // The same filter in Access syntax: & '' turns a Null into an empty
                        // string, and val() turns is_company into a number before comparing with
                        // 0.
                        cond_1 = cond_1 + " and p.id not in (select (skip_loc.promtion_id & '')                    from mst_pos_counter                    left outer join mst_pos_promotion_skip_location skip_loc on skip_loc.branch_id = mst_pos_counter.location_id                    where mst_pos_counter.id = '" + input.counter_id + "' and val(skip_loc.is_company & '') = 0) ";
                    }

                }
                // The five parameters are positional for the GetPromotionFullDetail query.
                // sql_cond is reused here only as the out slot for the query error text and has
                // nothing to do with cond_1.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetPromotionFullDetail, out sql_cond,
                    new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, recursiveParentCompany),
                    new QueryParamML(ParamTypeML.Date, input.vdate),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, cond_1));
                // A non-blank error text from the query is returned as the Failed message.
                if (!string.IsNullOrWhiteSpace(sql_cond)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, sql_cond); }

                // With no promotion rows the result is OK with a message but no JSON, so the
                // caller does not receive the sign-flipped input in this case.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((APIReturnCode)APIReturnCode.OK, "No Promotion for the period");
                }

                // The query can return several rows for one promotion id, and the Select below
                // already gathers all of them, so this list stops a promotion from being applied
                // once per row.
                List<string> addedPromotions = new List<string>();
                string basecurrcode = company_setup.base_currency_code;

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Only the hour and minute of from_time and to_time are used, laid on today's
                    // date from the server clock, not on input.vdate. Seconds are forced to 0 and
                    // both ends are inclusive. For example, a window of 09:30 to 18:00 matches at
                    // 18:00:00 but not at 18:00:30.
                    DateTime f = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, ABConvert.ToDateTime(dr["from_time"]).Hour, ABConvert.ToDateTime(dr["from_time"]).Minute, 0);
                    DateTime t = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, ABConvert.ToDateTime(dr["to_time"]).Hour, ABConvert.ToDateTime(dr["to_time"]).Minute, 0);

                    if (DateTime.Now >= f && DateTime.Now <= t)
                    {
                        string secondary_promotion_id = ABConvert.ToString(dr["id"]);

                        if (!addedPromotions.Contains(secondary_promotion_id))
                        {
                            addedPromotions.Add(secondary_promotion_id);

                            // Passes every row of the result that carries this promotion id,
                            // together with the shared input and the company's base currency code.
                            FABDataService.ApplyPromotion(ext_data, input, ds.Tables[0].Select("id = '" + secondary_promotion_id + "'"), basecurrcode);
                        }
                    }
                }

                // The result JSON is the whole input after every matching promotion has been
                // applied.
                ret.JsonDataTable = ABConvert.ClassToJson(input);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                // The log call gets no extended data; the caller receives "API: <method>", a
                // newline and the exception message as a Failed result.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: ApplyPromotion" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion



        #region Tender Settlement

        /// <summary>
        /// Returns the pending settlement rows for one tender on one date. tender_id and vdate are
        /// not checked here and go straight in as Guid and Date parameters; the empty
        /// ReplaceInQuery fills the query's extra-condition slot with nothing.
        /// </summary>
        public ABServiceRetObject GetPendingTenderSettlement(string tender_id, string vdate)
        {
            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");
            try
            {

                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }

                string sql_cond = string.Empty;

                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingTenderSettlement, out sql_cond,
                    new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, tender_id),
                    new QueryParamML(ParamTypeML.Date, vdate),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, ""));
                if (!string.IsNullOrWhiteSpace(sql_cond)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, sql_cond); }

                // An empty result is OK with an empty message and no JSON, so callers must treat a
                // missing JsonDataTable as "nothing pending".
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((APIReturnCode)APIReturnCode.OK, "");
                }

                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: GetPendingTenderSettlement" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion




        #region LoyaltyPoints

        /// <summary>
        /// Only a null mobile_no is rejected; an empty string still reaches SendOTP.
        /// </summary>
        public ABServiceRetObject LoyalityPoints_GetOTPForReedem(string mobile_no)
        {
            if (mobile_no == null) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input: mobile_no"); }
            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }

                // The subscription check runs before any OTP is sent, so an expired company gets
                // SubscriptionExpired and no message goes out.
                if (FABDataService.IsSubscriptionExpired(ext_data))
                {
                    return new ABServiceRetObject((APIReturnCode)APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                // The token id returned by SendOTP is placed in JsonDataTable as a plain string,
                // not as serialized JSON.
                string otp_token_id = ABEmailUtility.SendOTP(ext_data, mobile_no, AbOTPFor.RedeemPoints, "", "");
                ret.JsonDataTable = otp_token_id;

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: LoyalityPoints_GetOTPForReedem" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion




        #region ShortList

        /// <summary>
        /// The ShortList_* wrappers check only new_id for null and forward party_id unchecked. They
        /// pass null in the position where other calls pass ext_data, 0 as the fourth argument and
        /// empty strings for the text slots; only the master list type differs.
        /// </summary>
        public ABServiceRetObject ShortList_POSOrder(string new_id, string party_id)
        {
            if (new_id == null) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : new_id"); }
            return FABDataService.GetShortList(null, AbMasterListType.POSOrder, new_id, 0, party_id, "", "", false);
        }

        public ABServiceRetObject ShortList_WorkProject(string new_id, string party_id)
       {
            if (new_id == null) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : new_id"); }
            return FABDataService.GetShortList(null, AbMasterListType.WorkProject, new_id, 0, party_id, "", "", false);
        }

        public ABServiceRetObject ShortList_POSAlterationOrder(string new_id, string party_id)
        {
            if (new_id == null) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : new_id"); }
            return FABDataService.GetShortList(null, AbMasterListType.POSAlterationOrder, new_id, 0, party_id, "", "", false);
        }

        /// <summary>
        /// The only short list that forwards a third value: vid goes into the slot the other
        /// wrappers fill with an empty string.
        /// </summary>
        public ABServiceRetObject ShortList_POSAlterationDelivery(string new_id, string party_id, string vid)
        {
            if (new_id == null) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : new_id"); }
            return FABDataService.GetShortList(null, AbMasterListType.POSAlterationDelivery, new_id, 0, party_id, vid, "", false);
        }

        /// <summary>
        /// Lists what is pending for payment against one voucher; an empty result is OK with "No
        /// Record Found" and no JSON.
        /// </summary>
        public ABServiceRetObject ShortList_POSCustomerPendingForPayment(string voucher_id)
        {
            if (voucher_id == null) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : voucher_id"); }
            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }

                string sql_cond = string.Empty;

                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.ShortList_POSCustomerPendingForPayment, out sql_cond,
                    new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, voucher_id));
                if (!string.IsNullOrWhiteSpace(sql_cond)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, sql_cond); }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((APIReturnCode)APIReturnCode.OK, "No Record Found");
                }

                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: ShortList_POSCustomerPendingForPayment" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion




        #region Item

        /// <summary>
        /// Looks up item details by code; null, empty and whitespace-only codes are all rejected
        /// before any data access, and the code goes in as a String parameter.
        /// </summary>
        public ABServiceRetObject GetItemInfoByCode(string code)
        {
            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");
            if (code == null || string.IsNullOrWhiteSpace(code)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : code"); }
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }

                string sql_cond = string.Empty;

                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemInfoByCode, out sql_cond,
                    new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.String, code));
                if (!string.IsNullOrWhiteSpace(sql_cond)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, sql_cond); }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((APIReturnCode)APIReturnCode.OK, "Data Not Exist");
                }

                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: GetItemInfoByCode" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion



        #region Price list

        /// <summary>
        /// Returns, for one item, its rate in the latest version of each rate list, split into
        /// sales and purchase lists.
        /// </summary>
        public ABServiceRetObject DisplayItemPrice(string item_id, string sub_item_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");

            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }

                string sql_cond = "";
                AbIInventorySetup invsetup = ServerStatic.GetCompanyInventorySetup(ext_data);

                // The sub-item filter is added only when sub items are enabled, rates are set per
                // sub item, and sub_item_id is a valid GUID. Otherwise r1 can match the item's
                // rate rows for any sub item.
                if (invsetup.sub_item != AbSubItemSetup.None && invsetup.rate_based_on == ABRateBasedOn.SubItem && AbValidateData.IsValidGUID(sub_item_id))
                {
                    if (!offlineparameters.isMDBDataModeforService())    //#Note00021
                    {
                        // ifnull lets a null subitem_id compare as '' rather than as NULL.
                        sql_cond = sql_cond + " and ifnull(subitem_id, '') = '" + sub_item_id + "'";
                    }
                    else
                    {
                        // Access form of the same test: & '' turns a Null subitem_id into ''.
                        sql_cond = sql_cond + " and (subitem_id & '') = '" + sub_item_id + "'";
                    }
                }

                string sql_err = string.Empty;

                // A is the distinct price-category and master-type pairs of this company. For each
                // pair, the subquery picks the mst_rate id with the latest effective_from, which
                // names a rate list (master_id). r1 then brings that rate list's rows for this
                // item. The joins are left outer, so a rate list with no rate for the item still
                // yields a row with empty rate columns.
                DataSet ds = FABDataService.GetMisc(ext_data,
                    "select A.master_type, " +
                    " mst_price_category.name as price_category_name, mst_rate.effective_from, mst_rate.master_id, mst_rate.description, " +
                    " r1.rate, r1.misc1, r1.misc2, r1.misc3, r1.mrp, r1.wholesale_rate, r1.dealer_rate, r1.min_rate " +
                    " from " +
                    " ( select distinct price_category_id, master_type " +
                    " from mst_rate " +
                    " where enterprise_id = '" + ext_data.enterprise_id + "' " +
                    " and company_id = '" + ext_data.company_id + "' " +
                    " ) as A " +
                    " left outer join mst_price_category on mst_price_category.id = A.price_category_id " +
                    " left outer join mst_rate on mst_rate.id = " +
                    "(select id from mst_rate r where r.price_category_id = A.price_category_id and r.master_type = A.master_type order by effective_from desc limit 1) " +
                    " left outer join mst_rate r1 on (r1.master_id = mst_rate.master_id and r1.item_id = '" + EscapePosSqlValue(item_id) + "' " + sql_cond + ") " +
                    " order by mst_rate.description "
               , DatabaseType.Online, out sql_err, true);
                if (!string.IsNullOrWhiteSpace(sql_err)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, sql_err); }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((APIReturnCode)APIReturnCode.OK, "Data Not Exist");
                }



                // The result echoes item_id and sub_item_id exactly as passed, even when the
                // sub-item filter was not applied.
                AbUpdateItemPrice itemdata = new AbUpdateItemPrice();

                itemdata.item_id = item_id;
                itemdata.sub_item_id = sub_item_id;

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbIItemMasterRateList itemlist = new AbIItemMasterRateList();

                    // The date is read as DateTime and written back as text, so every list entry
                    // carries the same string format.
                    itemlist.effective_from = ABConvert.ToDateTimeString(ABConvert.ToDateTime(dr["effective_from"]));
                    itemlist.price_category_name = ABConvert.ToString(dr["price_category_name"]);
                    itemlist.rate_list_id = ABConvert.ToString(dr["master_id"]);
                    itemlist.rate_list_name = ABConvert.ToString(dr["description"]);


                    itemlist.rate = ABConvert.ToDouble(dr["rate"]);
                    itemlist.misc1 = ABConvert.ToDouble(dr["misc1"]);
                    itemlist.misc2 = ABConvert.ToDouble(dr["misc2"]);
                    itemlist.misc3 = ABConvert.ToDouble(dr["misc3"]);
                    itemlist.mrp = ABConvert.ToDouble(dr["mrp"]);
                    itemlist.wholesale_rate = ABConvert.ToDouble(dr["wholesale_rate"]);
                    itemlist.dealer_rate = ABConvert.ToDouble(dr["dealer_rate"]);
                    itemlist.min_rate = ABConvert.ToDouble(dr["min_rate"]);


                    // Only rows whose master_type equals RateListSalesPrice go to the sales list;
                    // any other master_type lands in the purchase list.
                    if (ABConvert.ToInt32(dr["master_type"]) == (int)ABGeneral.AbMenuMaster.RateListSalesPrice)
                    {
                        itemdata.sales_rate_list.Add(itemlist);
                    }
                    else
                    {
                        itemdata.purchase_rate_list.Add(itemlist);
                    }
                }

                ret.JsonDataTable = ABConvert.ClassToJson(itemdata);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: DisplayItemPrice" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Same latest-rate-list query as DisplayItemPrice without the item join, so it returns one
        /// header row per price category and master type, with no rates.
        /// </summary>
        public ABServiceRetObject GetLatestPriceList()
        {
            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");

            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }
                
                string sql_err = string.Empty;

                DataSet ds = FABDataService.GetMisc(ext_data, 
                    "select A.master_type, " +
                    " mst_price_category.name as price_category_name, mst_rate.effective_from, mst_rate.master_id, mst_rate.description " +
                    " from " +
                    " ( select distinct price_category_id, master_type " +
                    " from mst_rate " +
                    " where enterprise_id = '" + ext_data.enterprise_id + "' " +
                    " and company_id = '" + ext_data.company_id + "' " +
                    " ) as A " +
                    " left outer join mst_price_category on mst_price_category.id = A.price_category_id " +
                    " left outer join mst_rate on mst_rate.id = " +
                    "(select id from mst_rate r where r.price_category_id = A.price_category_id and r.master_type = A.master_type order by effective_from desc limit 1) " +
                    " order by mst_rate.description "
                , DatabaseType.Online, out sql_err, true);
                if (!string.IsNullOrWhiteSpace(sql_err)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, sql_err); }

                List<AbIItemMasterRateList> sales_rate_list = new List<AbIItemMasterRateList>();
                List<AbIItemMasterRateList> purchase_rate_list = new List<AbIItemMasterRateList>();

                // The empty check comes after the lists are made; an empty result returns OK with
                // "Data Not Exist" and neither JSON field set.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((APIReturnCode)APIReturnCode.OK, "Data Not Exist");
                }
                
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbIItemMasterRateList items = new AbIItemMasterRateList();

                    items.effective_from = ABConvert.ToDateTimeString(ABConvert.ToDateTime(dr["effective_from"]));
                    items.price_category_name = ABConvert.ToString(dr["price_category_name"]);
                    items.rate_list_id = ABConvert.ToString(dr["master_id"]);
                    items.rate_list_name = ABConvert.ToString(dr["description"]);
                    
                    if (ABConvert.ToInt32(dr["master_type"]) == (int)ABGeneral.AbMenuMaster.RateListSalesPrice)
                    {
                        sales_rate_list.Add(items);
                    }
                    else
                    {
                        purchase_rate_list.Add(items);
                    }
                }

                // Sales lists go in JsonDataTable and purchase lists in JsonDataTableExtn, so
                // callers must read both fields.
                ret.JsonDataTable = ABConvert.ClassToJson(sales_rate_list);
                ret.JsonDataTableExtn = ABConvert.ClassToJson(purchase_rate_list);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: GetLatestPriceList" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion



        #region Barcode

        #region GetLineLevelBarcode

        /// <summary>
        /// Rejects a blank item_id, then hands the work to FABDataService.GetLineLevelBarcode and
        /// returns its result unchanged.
        /// </summary>
        public ABServiceRetObject GetLineLevelBarcode(string item_id)
        {
            if (string.IsNullOrWhiteSpace(item_id)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : item_id"); }
            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }

                return FABDataService.GetLineLevelBarcode(ext_data, item_id);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: GetLineLevelBarcode" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion



        #region GetBatchBarcode
        /// <summary>
        /// Same pattern as GetLineLevelBarcode, delegating to FABDataService.GetBatchBarcode.
        /// </summary>
        public ABServiceRetObject GetBatchBarcode(string item_id)
        {
            if (string.IsNullOrWhiteSpace(item_id)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : item_id"); }
            ABServiceRetObject retRwet = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(retRwet, false, "");
                if (extData == null) { return retRwet; }

                return FABDataService.GetBatchBarcode(extData, item_id);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: GetBatchBarcode" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #region Item Group
        /// <summary>
        /// search_value is escaped and spliced into the query text (ReplaceInQuery), not bound as a
        /// parameter.
        /// </summary>
        public ABServiceRetObject GetItemGroupInfo(string search_value)
        {
            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");
            if (string.IsNullOrWhiteSpace(search_value)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : search_value"); }
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }

                string sql_cond = string.Empty;

                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemGroupInfo, out sql_cond,
                    new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, EscapePosSqlValue(search_value)));
                if (!string.IsNullOrWhiteSpace(sql_cond)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, sql_cond); }

                // Unlike most lookups here, an empty result is returned as Failed ("No Data
                // Exist"), not OK.
                if(AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "No Data Exist");
                }

                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: GetItemGroupInfo" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion



        /// <summary>
        /// Checks that a barcode of an item was sold to a party and not yet fully returned, then
        /// returns its stored attributes, quantities and rates for a new return line.
        /// </summary>
        public ABServiceRetObject GetReturnBarcodeInfo(AbReturnBarcodeInput info)
        {
            if (info == null) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : info"); }
            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");
            string sql_err = "";
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }



                string sql_cond = "";

                // The voucher type sets which rows count. A POS return looks only at service
                // delivery invoices and POS returns, and a sales return looks only at invoices (saved
                // as Invoice, Sales or SalesInvoice) and sales returns. For any other vtype no filter is added, so every voucher type for
                // this barcode and party is read.
                if(info.vtype == AbMenuMaster.POSSalesReturn)
                {
                    sql_cond += " and b.vtype in (" + AbMenuMaster.ServiceDeliveryInvoice.GetHashCode() + ", " + AbMenuMaster.POSSalesReturn.GetHashCode() + ") ";
                }
                else if (info.vtype == AbMenuMaster.SalesReturn)
                {
                    sql_cond += " and b.vtype in (" + AbMenuMaster.Invoice.GetHashCode() + ", " + AbMenuMaster.Sales.GetHashCode() + ", " + AbMenuMaster.SalesInvoice.GetHashCode() + ", " + AbMenuMaster.SalesReturn.GetHashCode() + ") ";
                }



                // The where clause on inv.party_id drops barcode rows with no matching invoice, so
                // the left join acts as an inner join. Ordering by vtype decides which row becomes
                // bdr below.
                DataSet ds = FABDataService.GetMisc(ext_data,
                    "select b.* " +
                    " from et_barcode b " +
                    " left outer join tr_invoice inv on inv.id = b.vid " +
                    " where b.enterprise_id = '" + ext_data.enterprise_id + "' and b.company_id = '" + ext_data.company_id + "'" +
                    " and b.item_id = '" + EscapePosSqlValue(info.item_id) + "' and b.barcode = '" + EscapePosSqlValue(info.barcode) + "' and inv.party_id = '" + EscapePosSqlValue(info.party_id) + "'" + sql_cond +
                    " order by b.vtype "
                    , DatabaseType.Online, out sql_err, true);
                if (!string.IsNullOrWhiteSpace(sql_err)) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, sql_err); }
                
                // No row means this barcode was never recorded for this item and party, so the
                // check fails here.
                if(AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "This barcode not sold to This Party");
                }



                // Net quantity still with the party. Rows of the four sale voucher types add
                // |qty|, and every other row subtracts |qty|. Sold 2 and returned 1 gives 1, which
                // passes; sold 1 and returned 1 gives 0, which is refused.
                double return_qty = 0;

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (ABConvert.ToInt32(dr["vtype"]) == (int)AbMenuMaster.ServiceDeliveryInvoice || ABConvert.ToInt32(dr["vtype"]) == (int)AbMenuMaster.Invoice
                        || ABConvert.ToInt32(dr["vtype"]) == (int)AbMenuMaster.Sales || ABConvert.ToInt32(dr["vtype"]) == (int)AbMenuMaster.SalesInvoice)
                    {
                        return_qty = return_qty + Math.Abs(ABConvert.ToDouble(dr["qty"]));
                    }
                    else
                    {
                        return_qty = return_qty - Math.Abs(ABConvert.ToDouble(dr["qty"]));
                    }
                }

                // Zero or less means nothing is left to return.
                if (return_qty <= 0)
                {
                    return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "This barcode is already Return");
                }



                // Details come from the first row in vtype order, not from a sale row chosen on
                // purpose. Quantities from that row are made positive, while rates and markups
                // keep their stored sign.
                DataRow bdr = ds.Tables[0].Rows[0];

                AbIBarcode item_info = new AbIBarcode();

                item_info.barcode = ABConvert.ToString(bdr["barcode"]);
                item_info.attrib1.id = ABConvert.ToString(bdr["attrib_id_1"]);
                item_info.attrib2.id = ABConvert.ToString(bdr["attrib_id_2"]);
                item_info.attrib3.id = ABConvert.ToString(bdr["attrib_id_3"]);
                item_info.attrib4.id = ABConvert.ToString(bdr["attrib_id_4"]);
                item_info.attrib5.id = ABConvert.ToString(bdr["attrib_id_5"]);
                // qty is that row's own quantity, not the net return_qty worked out above.
                item_info.qty = Math.Abs(ABConvert.ToDouble(bdr["qty"]));
                item_info.pack_qty = Math.Abs(ABConvert.ToDouble(bdr["pack_qty"]));
                item_info.gpack_qty = Math.Abs(ABConvert.ToDouble(bdr["gpack_qty"]));
                item_info.sales_rate = ABConvert.ToDouble(bdr["sales_rate"]);
                item_info.wholesale_rate = ABConvert.ToDouble(bdr["wholesale_rate"]);
                item_info.dealer_rate = ABConvert.ToDouble(bdr["dealer_rate"]);
                item_info.pur_rate = ABConvert.ToDouble(bdr["pur_rate"]);
                item_info.mrp = ABConvert.ToDouble(bdr["mrp"]);
                item_info.markup_per = ABConvert.ToDouble(bdr["markup_per"]);
                item_info.wholesales_markup_per = ABConvert.ToDouble(bdr["wholesales_markup_per"]);
                item_info.dealer_markup_per = ABConvert.ToDouble(bdr["dealer_markup_per"]);
                                
                // The result is built directly with JSON in the third argument rather than through
                // ReturnOK.
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.OK, "", ABConvert.ClassToJson(item_info), "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: GetReturnBarcodeInfo" + Environment.NewLine + ex.Message.ToString());
            }            
        }

        /// <summary>
        /// Rejects a null input, then returns FABUtilityService.GetBarcodePrintData's result
        /// unchanged.
        /// </summary>
        public ABServiceRetObject GetBarcodePrintData(AbGetBarcodePrintDataInput info)
        {
            if (info == null) { return new ABServiceRetObject((APIReturnCode)APIReturnCode.InValidInput, "Invalid Input : info"); }

            ABServiceRetObject ret = new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "Error");

            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null) { return ret; }
                return FABUtilityService.GetBarcodePrintData(ext_data, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((APIReturnCode)APIReturnCode.Failed, "API: GetBarcodePrintData" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Turns null into "" and doubles single quotes in both modes; backslashes are doubled only
        /// outside MDB mode. For example, a'b\c becomes a''b\\c online and a''b\c in MDB mode.
        /// </summary>
        private static string EscapePosSqlValue(string value)
        {
            string escaped = (value ?? "").Replace("'", "''");
            return offlineparameters.isMDBDataModeforService() ? escaped : escaped.Replace("\\", "\\\\");
        }
    }
}
