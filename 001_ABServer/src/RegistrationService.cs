/*
 * Handles self-registration of a subscribing user and the service calls for each stage of cashew
 * production. RegisterUser rejects null or invalid input and refuses an email already held by a
 * subscribing or registered user. It then either creates the enterprise at once or saves the
 * changes prepared by the verification-mail step. Each cashew SaveUpdate method resolves the
 * caller's APIExtendedData and hands FABCustomService a fixed AbMenuMaster stage value; the
 * Display methods pass that stage value straight through. GetGRNPendingForCashewProduction builds
 * SQL that lists source rows still holding quantity the next stage has not consumed, so each
 * stage's stage value must match what its records are saved under.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Declares no fields. Each call gets its enterprise, company and logging context from
    /// APIExtendedData.GetExtendedData(ret), which also binds that context to the return object.
    /// </summary>
    public class RegistrationService :IRegistrationService
    {
        #region Self Registration
        /// <summary>
        /// Self Registration
        /// </summary>
        /// <param name="subscribing_user">sub user object with propeties</param>
        /// <returns>ABServiceRetObject</returns>
        public ABServiceRetObject RegisterUser(AbICreateEnterprise subscribing_user)
        {
            // Starts as FieldsRequired/"Error". Only the duplicate-subscribing-user branch below
            // reuses it, changing code and message; every other exit builds a fresh object.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.FieldsRequired, "Error");
            // Checked before GetExtendedData, so a null argument returns without any context being
            // resolved or anything being logged.
            if (subscribing_user == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameterValue, "Invalid Input : subscribing_user");

            // xData scopes both user-name lookups, the verification step and the final write, and
            // is passed to the logger on failure.
            APIExtendedData xData = APIExtendedData.GetExtendedData(ret);
            string message = string.Empty;
            try
            {
                // Clean-up runs before IsValid, so validation sees defaulted, cleaned values
                // rather than the raw input.
                subscribing_user.SetDefaultValuesAndCleanData();
                if (!subscribing_user.IsValid())
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameterValue, "Incorrect data.");

                subscribing_user.SetDefaultValuesAndCleanData();

                // The lookup reports database errors through message and not through an exception,
                // so a non-blank message is returned as OperationalError before the data set is
                // examined.
                DataSet ds = DataAccess.GetData(xData, DatabaseType.Static, DataAccess.GetQuerySubType.MstSelectSubscribingUserForUserName, out message, new QueryParamML[] { new QueryParamML(ParamTypeML.String, subscribing_user.email_user_id) });
                if (!string.IsNullOrWhiteSpace(message))
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, message);
                // Any row already using this email in the subscribing-user table ends registration
                // with FieldValueReapeting.
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    ret.ReturnCode = APIReturnCode.FieldValueReapeting;
                    ret.Message = "User name already exists";
                    return ret;
                }
                // A second check against already registered users returns the same code with a
                // different message, so the caller can tell a pending subscription from a finished
                // registration.
                ds = DataAccess.GetData(xData, DatabaseType.Static, DataAccess.GetQuerySubType.MstSelectRegisteredUserForUserName, out message, new QueryParamML[] { new QueryParamML(ParamTypeML.String, subscribing_user.email_user_id) });
                if (!string.IsNullOrWhiteSpace(message))
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, message);
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.FieldValueReapeting, "User name already registered");
                }

                // The verification step can append pending writes to this list; its Count
                // afterwards decides which of the two paths below runs.
                List<SetDataInfo> setList = new List<SetDataInfo>();
                FABCustomService.SendSubscriptionEmailForVerification(xData, string.Empty, subscribing_user.email_user_id, setList);
                // No verification mail is queued: the enterprise, company, user and trial subscription are made now.
                if (setList.Count == 0)
                    return FABEnterpriseService.CreateFentemexEnterprise(subscribing_user);
                // Otherwise the entries the verification step added to setList are written in a
                // single SetData call, and its result is returned unchanged.
                return DataAccess.SetData(xData, setList);
            }
            catch (Exception ex)
            {
                // The exception is logged with the request context, while the caller gets only a
                // generic message without exception details.
                ABLogger.LogException(xData, MethodBase.GetCurrentMethod(), ex, "");
                return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "Unable to register subscribing_user. Please try after some time or contact system administrator");
            }
        }
        #endregion

        #region cashew Production
        /// <summary>
        /// Returns opening uncut and unscoop balances for a cutting entry as serialized
        /// AbICashewProductionInfo. Only the ABPOP_ObProductionCutting stage runs a query; any
        /// other vtype returns the object with its fields as constructed.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetCashewProductionInfo(AbMenuMaster vtype, string location_id, string vid, string boiler_id, string vdate, string id)
        {
            ABGeneral.ABServiceRetObject ret = new ABGeneral.ABServiceRetObject(APIReturnCode.FieldsRequired, "Error");
            try
            {
                APIExtendedData xData;
                xData = APIExtendedData.GetExtendedData(ret);
                // With no request context, the initial FieldsRequired/"Error" object is returned.
                if (xData == null)
                {
                    return ret;
                }
                // In a multi-location company, location_id must convert to a non-empty Guid. In a
                // single-location company it is cleared, so no branch filter is added below.
                if (ServerStatic.GetCompanyGeneralSetup(xData).is_multi_location)
                {
                    if (ABConvert.ToGuid(location_id) == Guid.Empty)
                    {
                        return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "Invalid Input: location_id");
                    }
                }
                else
                {
                    location_id = "";
                }
                DataSet ds = null;
                string message = "";
                string qry_extra = "";
                AbICashewProductionInfo info = new ABGeneral.AbICashewProductionInfo();
                if (vtype == AbMenuMaster.ABPOP_ObProductionCutting)
                {
                    
                    // The branch filter is appended only after the multi-location check above has
                    // kept location_id.
                    if (!string.IsNullOrWhiteSpace(location_id))
                    {
                        qry_extra = qry_extra + " and branch_id = '" + location_id + "'";
                    }
                    // Sums the difference between recorded and opening quantities over the
                    // boiler's other cutting records. The id <> vid test leaves out the record
                    // being edited, so its own figures do not count toward its opening balance.
                    ds = FABDataService.GetMisc(xData, " select  sum(uncut_qty - opening_uncut) as opening_uncut, " +
               " sum(unscoop_qty - opening_unscoop) as opening_unscoop " +
               " from pbp_rcn_tr_prod_cutting " +
               " where enterprise_id = '" + xData.enterprise_id + "' and company_id = '" + xData.company_id + "' " +
               " " + qry_extra + " and boiler_id = '" + ABConvert.ToGuid(boiler_id) + "' " +
               " and id <> '" + ABGeneral.ABConvert.ToGuid(vid) + "'", DatabaseType.Online, out message);
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, message);
                    }
                    // Fields are read from the first row only when the data set passes validation;
                    // otherwise the info object is returned unchanged.
                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        DataRow dr = ds.Tables[0].Rows[0];
                        info.opening_uncut=ABConvert.ToDouble(dr["opening_uncut"]);
                        info.opening_unscoop=ABConvert.ToDouble(dr["opening_unscoop"]);

                    }
                }
                ret.JsonDataTable = ABConvert.ClassToJson(info);
                return ABGeneral.AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                // Logged with a null context, and the exception message goes back to the caller
                // after the method name.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "API: GetCashewProductionInfo" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Lists source rows for a production stage whose quantity is not yet fully used by that
        /// stage. The vtype selects the source table and the consuming table, the row is kept only
        /// while its pending quantity is above zero, and the result is returned as a JSON table.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetGRNPendingForCashewProduction(AbMenuMaster vtype, string location_id, string vid, string boiler_id, string vdate)
        {
            ABGeneral.ABServiceRetObject ret = new ABGeneral.ABServiceRetObject(APIReturnCode.FieldsRequired, "Error");
            try
            {
                APIExtendedData xData;
                xData = APIExtendedData.GetExtendedData(ret);
                if (xData == null)
                {
                    return ret;
                }
                // Same location rule as GetCashewProductionInfo: multi-location needs a valid
                // branch Guid, and single-location drops the branch filter.
                if (ServerStatic.GetCompanyGeneralSetup(xData).is_multi_location)
                {
                    if (ABConvert.ToGuid(location_id) == Guid.Empty)
                    {
                        return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "Invalid Input: location_id");
                    }
                }
                else
                {
                    location_id = "";
                }
                string message = string.Empty;
                string condition = "";
                DataSet ds = null;
                string pending_qty_col = "";
                // Planning draws on goods-receipt and purchase-invoice stock rows of cashew items.
                // Pending is the stock qty minus planned_qty already recorded against that detail
                // line.
                if (vtype == AbMenuMaster.ABPOP_ObProductionPlanning)
                {
                    // Both branches yield the same expression: the consumed total becomes 0 when
                    // no rows exist. ifnull serves the normal mode, and val(x & '') turns a null
                    // sum into 0 in the dialect used when isMDBDataModeforService is true.
                    if (!offlineparameters.isMDBDataModeforService())
                    {
                        // The subquery counts only consuming rows whose vtype is this stage,
                        // matched through parent_detail_id, and it excludes the record being
                        // edited (vid). For example, a GRN line of 100 with 60 planned elsewhere
                        // and 30 in the open plan gives 100 - 60 = 40 pending, so the line is
                        // still offered.
                        pending_qty_col = " st.qty - ifnull((select sum(planned_qty) " +
                                    " from pbp_rcn_tr_prod_plan " +
                                    " where vtype = " + vtype.GetHashCode() + " and parent_detail_id = st.detail_id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "'), 0) ";
                    }
                    else
                    {
                        pending_qty_col = " st.qty - val((select sum(planned_qty) " +
                               " from pbp_rcn_tr_prod_plan " +
                               " where vtype = " + vtype.GetHashCode() + " and parent_detail_id = st.detail_id " +
                               " and id <> '" + ABConvert.ToGuid(vid) + "') & '') ";
                    }
                    // The whole pending expression is repeated in the WHERE clause, so rows with
                    // zero or negative balance are filtered out in the database.
                    condition = condition + " and " + pending_qty_col + " > 0 ";
                    if (!string.IsNullOrWhiteSpace(location_id))
                    {
                        condition = condition + " and st.branch_id = '" + location_id + "'";
                    }
                    // stock detail_id is exposed as id, the value a consuming row stores in
                    // parent_detail_id. The joins add item and party names and the party's billing
                    // country.
                    ds = FABDataService.GetMisc(xData, "select st.vid, st.detail_id as id, st.vno, st.vdate, st.item_id, " +
                        " mst_item.name as item_name, mst_item.code as item_code, " +
                   " mst_party.name as party_name, mst_party.billing_country as country_name, " +
                    " st.qty, " +
                    pending_qty_col + " as pending_qty " +
                    " from et_stock st " +
                    " left outer join mst_item on mst_item.id = st.item_id " +
                    " left outer join mst_party on mst_party.id = st.party_id " +
                   " where st.enterprise_id = '" + xData.enterprise_id + "' and st.company_id = '" + xData.company_id + "' " +
                   " and st.vtype in (" + AbMenuMaster.ABACC_GoodsReceiptNote.GetHashCode() + ", " +
                   " " + AbMenuMaster.ABACC_PurchaseInvoice.GetHashCode() + ") " +
                   " and mst_item.garment_item_type = " + ABBusinessItemType.Cashew.GetHashCode() + ""
                   + condition, DatabaseType.Online, out message);
                }
                else if (vtype == AbMenuMaster.ABPOP_ObProductionBoiling)
                {
                    if (!offlineparameters.isMDBDataModeforService())
                    {
                        pending_qty_col = " st.qty - ifnull((select sum(lot_qty) " +
                                    " from pbp_rcn_tr_prod_boil " +
                                    " where vtype = " + vtype.GetHashCode() + " and parent_detail_id = st.detail_id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "'), 0) ";
                    }
                    else
                    {
                        pending_qty_col = " st.qty - val((select sum(lot_qty) " +
                                    " from pbp_rcn_tr_prod_boil " +
                                    " where vtype = " + vtype.GetHashCode() + " and parent_detail_id = st.detail_id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "') & '') ";
                    }
                    condition = condition + " and " + pending_qty_col + " > 0 ";
                    if (!string.IsNullOrWhiteSpace(location_id))
                    {
                        condition = condition + " and st.branch_id = '" + location_id + "'";
                    }
                    ds = FABDataService.GetMisc(xData, "select st.vid, st.detail_id as id, st.vno, st.vdate, st.item_id, " +
                     " mst_item.name as item_name, mst_item.code as item_code, " +
                    " mst_party.name as party_name, mst_party.billing_country as country_name, " +
                     " st.qty, " +
                     pending_qty_col + " as pending_qty " +
                     " from et_stock st " +
                     " left outer join mst_item on mst_item.id = st.item_id " +
                     " left outer join mst_party on mst_party.id = st.party_id " +
                    " where st.enterprise_id = '" + xData.enterprise_id + "' and st.company_id = '" + xData.company_id + "' " +
                    " and st.vtype in (" + AbMenuMaster.ABACC_GoodsReceiptNote.GetHashCode() + ", " +
                    " " + AbMenuMaster.ABACC_PurchaseInvoice.GetHashCode() + ") " +
                    " and mst_item.garment_item_type = " + ABBusinessItemType.Cashew.GetHashCode() + ""
                    + condition, DatabaseType.Online, out message);
                }
                else if(vtype == AbMenuMaster.ABPOP_ObProductionCutting)
                {
                    if (!offlineparameters.isMDBDataModeforService())
                    {
                        pending_qty_col = " b.output_qty - ifnull((select sum(issue_qty) " +
                                    " from pbp_rcn_tr_prod_cutting " +
                                    " where vtype = " + vtype.GetHashCode() + " and parent_detail_id = b.id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "'), 0) ";
                    }
                    else
                    {
                        pending_qty_col = " b.output_qty - val((select sum(issue_qty) " +
                                    " from pbp_rcn_tr_prod_cutting " +
                                    " where vtype = " + vtype.GetHashCode() + " and parent_detail_id = b.id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "') & '') ";
                    }
                    condition = condition + " and " + pending_qty_col + " > 0 ";
                    if (!string.IsNullOrWhiteSpace(location_id))
                    {
                        condition = condition + " and b.branch_id = '" + location_id + "'";
                    }
                    // The boil number is returned as lot_no. There is no party join here, because
                    // the source is a production record and not a stock line.
                    ds = FABDataService.GetMisc(xData, "select b.id, " +
                    " b.vno as lot_no, b.vdate, b.item_id, " +
            " mst_item.name as item_name, mst_item.code as item_code, " +
            " b.output_qty as qty, " +
            "  " + pending_qty_col + " as pending_qty " +
            " from pbp_rcn_tr_prod_boil b " +
            " left outer join mst_item on mst_item.id = b.item_id " +
            " where b.enterprise_id = '" + xData.enterprise_id + "' and b.company_id = '" + xData.company_id + "' " +
            " and b.boiler_id = '" + ABConvert.ToGuid(boiler_id) + "'" + condition, DatabaseType.Online, out message);
                }
                else if (vtype == AbMenuMaster.ABPOP_ObProductionNormalPeeling)
                {
                    string pending_split_qty_column = "";
                    if (!offlineparameters.isMDBDataModeforService())
                    {
                        pending_qty_col = " c.whole_qty - ifnull((select sum(whole_input) " +
                                	" from pbp_rcn_tr_prod_humidity " +
                                	" where vtype = " + vtype.GetHashCode() + " and parent_detail_id = c.id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "'), 0) ";
                    }
                    else
                    {
                        pending_qty_col = " c.whole_qty - val((select sum(whole_input) " +
                          " from pbp_rcn_tr_prod_humidity " +
                          " where vtype = " + vtype.GetHashCode() + " and parent_detail_id = c.id " +
                          " and id <> '" + ABConvert.ToGuid(vid) + "') & '') ";
                    }
                    if (!offlineparameters.isMDBDataModeforService())
                    {
                        pending_split_qty_column = " c.split_qty - ifnull((select sum(split_input) " +
                                	" from pbp_rcn_tr_prod_humidity " +
                                	" where vtype = " + vtype.GetHashCode() + " and parent_detail_id = c.id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "'), 0) ";
                    }
                    else
                    {
                        pending_split_qty_column = " c.split_qty - val((select sum(split_input) " +
                          " from pbp_rcn_tr_prod_humidity " +
                          " where vtype = " + vtype.GetHashCode() + " and parent_detail_id = c.id " +
                          " and id <> '" + ABConvert.ToGuid(vid) + "') & '') ";
                    }
                    // The OR keeps a row whose whole quantity is used up while split quantity
                    // remains, and the reverse. For example, whole 50 fully used with split 20
                    // partly used at 5 still shows, with pending_split_qty 15.
                    condition = condition + " and (" + pending_qty_col + " > 0 OR " + pending_split_qty_column + " > 0) ";
                    if (!string.IsNullOrWhiteSpace(location_id))
                    {
                        condition = condition + " and c.branch_id = '" + location_id + "'";
                    }
                    ds = FABDataService.GetMisc(xData, "select c.id, " +
              " pbp_rcn_tr_prod_boil.vno as lot_no, pbp_rcn_tr_prod_boil.vdate as lot_date, c.item_id, " +
              " mst_item.name as item_name, mst_item.code as item_code, " +
              " c.whole_qty, c.split_qty, " +
              " " + pending_qty_col + " as pending_whole_qty, " +
              " " + pending_split_qty_column + " as pending_split_qty " +
              " from pbp_rcn_tr_prod_cutting c " +
              " left outer join mst_item on mst_item.id = c.item_id " +
              " left outer join pbp_rcn_tr_prod_boil on pbp_rcn_tr_prod_boil.id = c.parent_detail_id " +
              " where c.enterprise_id = '" + xData.enterprise_id + "' and c.company_id = '" + xData.company_id + "'" + condition, DatabaseType.Online, out message);
                }
                else if (vtype == AbMenuMaster.ABPOP_ObProductionUnsoakingNormalPeeling)
                {
                    string pending_split_qty_column = "";
                    if (!offlineparameters.isMDBDataModeforService())
                    {
                        pending_qty_col = " h.whole_output - ifnull((select sum(whole_input) " +
                                	" from pbp_rcn_tr_prod_peeling " +
                                	" where vtype = " + vtype.GetHashCode() + " and parent_detail_id = h.id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "'), 0) ";
                    }
                    else
                    {
                        pending_qty_col = " h.whole_output - val((select sum(whole_input) " +
                                 	" from pbp_rcn_tr_prod_peeling " +
                                 	" where vtype = " + vtype.GetHashCode() + " and parent_detail_id = h.id " +
                                     " and id <> '" + ABConvert.ToGuid(vid) + "') & '') ";
                    }
                    if (!offlineparameters.isMDBDataModeforService())
                    {
                        pending_split_qty_column = " h.split_output - ifnull((select sum(split_input) " +
                                	" from pbp_rcn_tr_prod_peeling " +
                                	" where vtype = " + vtype.GetHashCode() + " and parent_detail_id = h.id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "'), 0) ";
                    }
                    else
                    {
                        pending_split_qty_column = " h.split_output - val((select sum(split_input) " +
                                 	" from pbp_rcn_tr_prod_peeling " +
                                 	" where vtype = " + vtype.GetHashCode() + " and parent_detail_id = h.id " +
                                     " and id <> '" + ABConvert.ToGuid(vid) + "') & '') ";
                    }
                    condition = condition + " and (" + pending_qty_col + " > 0 OR " + pending_split_qty_column + " > 0) ";
                    if (!string.IsNullOrWhiteSpace(location_id))
                    {
                        condition = condition + " and h.branch_id = '" + location_id + "'";
                    }
                    ds = FABDataService.GetMisc(xData, "select h.id, " +
              " pbp_rcn_tr_prod_boil.vno as lot_no, pbp_rcn_tr_prod_boil.vdate as lot_date, h.item_id, " +
              " mst_item.name as item_name, mst_item.code as item_code, " +
              " " + pending_qty_col + " as pending_whole_qty, " +
              " " + pending_split_qty_column + " as pending_split_qty " +
              " from pbp_rcn_tr_prod_humidity h " +
              " left outer join mst_item on mst_item.id = h.item_id " +
              " left outer join pbp_rcn_tr_prod_boil on pbp_rcn_tr_prod_boil.id = h.lot_id " +
              " where h.enterprise_id = '" + xData.enterprise_id + "' and h.company_id = '" + xData.company_id + "'" + condition, DatabaseType.Online, out message);
                }
                else if (vtype == AbMenuMaster.ABPOP_ObProductionUnsoakingSteamPeeling)
                {
                    if (!offlineparameters.isMDBDataModeforService())
                    {
                        pending_qty_col = " p.whole_whole - ifnull((select sum(whole_input) " +
                                	" from pbp_rcn_tr_prod_grading " +
                                    " where vtype = " + vtype.GetHashCode() + " and parent_detail_id = p.id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "'), 0) ";
                    }
                    else
                    {
                        pending_qty_col = " p.whole_whole - val((select sum(whole_input) " +
                                  	" from pbp_rcn_tr_prod_grading " +
                                    " where vtype = " + vtype.GetHashCode() + " and parent_detail_id = p.id " +
                                    " and id <> '" + ABConvert.ToGuid(vid) + "') & '') ";
                    }
                    condition = condition + " and " + pending_qty_col + " > 0 ";
                    if (!string.IsNullOrWhiteSpace(location_id))
                    {
                        condition = condition + " and p.branch_id = '" + location_id + "'";
                    }
                    ds = FABDataService.GetMisc(xData, "select p.id, " +
              " pbp_rcn_tr_prod_boil.vno as lot_no, pbp_rcn_tr_prod_boil.vdate as lot_date, p.item_id, " +
              " mst_item.name as item_name, mst_item.code as item_code, " +
              " " + pending_qty_col + " as pending_whole_qty " +
              " from pbp_rcn_tr_prod_peeling p " +
              " left outer join mst_item on mst_item.id = p.item_id " +
              " left outer join pbp_rcn_tr_prod_boil on pbp_rcn_tr_prod_boil.id = p.lot_id " +
              " where p.enterprise_id = '" + xData.enterprise_id + "' and p.company_id = '" + xData.company_id + "'" + condition, DatabaseType.Online, out message);
                }
                // message is checked after the branch chain. A vtype matching no branch leaves ds
                // null and message empty, and then reaches the empty-data check.
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, message);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    // An empty result is a success code with no data, not an error, so callers can
                    // show an empty list.
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationSuccessfulNoData, "No Record Found");
                }
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return ABGeneral.AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "API: GetGRNPendingForCashewProduction" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Display methods have no try/catch or context lookup; they pass the id and the stage
        /// value FABCustomService reads the record with.
        /// </summary>
        public ABGeneral.ABServiceRetObject Display_CashewProductionPlanning(string id)
        {
            return FABCustomService.Display_CashewProductionPlanning(id, AbMenuMaster.ABPOP_ObProductionPlanning);
        }
        public ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionPlanning(bool is_new_mode, ABGeneral.ABICashewProductionPlanning info)
        {
            ABGeneral.ABServiceRetObject ret = new ABGeneral.ABServiceRetObject(APIReturnCode.FieldsRequired, "Error");
            try
            {
                APIExtendedData xData;
                xData = APIExtendedData.GetExtendedData(ret);
                if (xData == null)
                {
                    return ret;
                }
                // The planning stage value passed here must match the vtype used in the planning
                // pending subquery, or saved plans would not reduce the pending GRN quantity.
                return FABCustomService.SaveUpdate_CashewProductionPlanning(xData, AbMenuMaster.ABPOP_ObProductionPlanning, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "API: SaveUpdate_CashewProductionPlanning" + Environment.NewLine + ex.Message.ToString());
            }
        }
        public ABGeneral.ABServiceRetObject Display_CashewProductionBoiling(string id)
        {
            return FABCustomService.Display_CashewProductionBoiling(id, AbMenuMaster.ABPOP_ObProductionBoiling);
        }
        public ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionBoiling(bool is_new_mode, ABGeneral.ABICashewProductionBoiling info)
        {
            ABGeneral.ABServiceRetObject ret = new ABGeneral.ABServiceRetObject(APIReturnCode.FieldsRequired, "Error");
            try
            {
                APIExtendedData xData;
                xData = APIExtendedData.GetExtendedData(ret);
                if (xData == null)
                {
                    return ret;
                }
                // Saved under ABPOP_ObProductionBoiling, which the boiling and cutting queries
                // above filter on.
                return FABCustomService.SaveUpdate_CashewProductionBoiling(xData, AbMenuMaster.ABPOP_ObProductionBoiling, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "API: SaveUpdate_CashewProductionBoiling" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject Display_CashewProductionCutting(string id)
        {
            return FABCustomService.Display_CashewProductionCutting(id, AbMenuMaster.ABPOP_ObProductionCutting);
        }
        public ABGeneral.ABServiceRetObject Display_CashewProductionHumidityBorma(string id)
        {
            // Humidity/borma records use the ABPOP_ObProductionNormalPeeling stage value, the same
            // one under which the pending query reads cutting output.
            return FABCustomService.Display_CashewProductionHumidityBorma(id, AbMenuMaster.ABPOP_ObProductionNormalPeeling);
        }
        public ABGeneral.ABServiceRetObject Display_CashewProductionPeeling(string id)
        {
            // Peeling records use ABPOP_ObProductionUnsoakingNormalPeeling, matching the pending
            // query that reads humidity output.
            return FABCustomService.Display_CashewProductionPeeling(id, AbMenuMaster.ABPOP_ObProductionUnsoakingNormalPeeling);
        }
        public ABGeneral.ABServiceRetObject Display_CashewProductionNanoGrading(string id)
        {
            // Grading records use ABPOP_ObProductionUnsoakingSteamPeeling, matching the pending
            // query over peeling output.
            return FABCustomService.Display_CashewProductionNanoGrading(id, AbMenuMaster.ABPOP_ObProductionUnsoakingSteamPeeling);
        }
        public ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionCutting(bool is_new_mode, ABGeneral.ABICashewProductionCutting info)
        {
            ABGeneral.ABServiceRetObject ret = new ABGeneral.ABServiceRetObject(APIReturnCode.FieldsRequired, "Error");
            try
            {
                APIExtendedData xData;
                xData = APIExtendedData.GetExtendedData(ret);
                if (xData == null)
                {
                    return ret;
                }
                // Cutting is saved under the same stage value that GetCashewProductionInfo and the
                // cutting pending query filter on.
                return FABCustomService.SaveUpdate_CashewProductionCutting(xData, AbMenuMaster.ABPOP_ObProductionCutting, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "API: SaveUpdate_CashewProductionCutting" + Environment.NewLine + ex.Message.ToString());
            }
        }
        public ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionHumidityBorma(bool is_new_mode, ABGeneral.ABICashewProductionHumidityBorma info)
        {
            ABGeneral.ABServiceRetObject ret = new ABGeneral.ABServiceRetObject(APIReturnCode.FieldsRequired, "Error");
            try
            {
                APIExtendedData xData;
                xData = APIExtendedData.GetExtendedData(ret);
                if (xData == null)
                {
                    return ret;
                }
                // The stage value must stay ABPOP_ObProductionNormalPeeling so that whole_input
                // and split_input saved here are subtracted from cutting balances.
                return FABCustomService.SaveUpdate_CashewProductionHumidityBorma(xData, AbMenuMaster.ABPOP_ObProductionNormalPeeling, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "API: SaveUpdate_CashewProductionHumidityBorma" + Environment.NewLine + ex.Message.ToString());
            }
        }
        public ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionPeeling(bool is_new_mode, ABGeneral.ABICashewProductionPeeling info)
        {
            ABGeneral.ABServiceRetObject ret = new ABGeneral.ABServiceRetObject(APIReturnCode.FieldsRequired, "Error");
            try
            {
                APIExtendedData xData;
                xData = APIExtendedData.GetExtendedData(ret);
                if (xData == null)
                {
                    return ret;
                }
                // Saved with the stage value whose pending query subtracts peeling whole_input and
                // split_input from humidity output.
                return FABCustomService.SaveUpdate_CashewProductionPeeling(xData, AbMenuMaster.ABPOP_ObProductionUnsoakingNormalPeeling, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "API: SaveUpdate_CashewProductionPeeling" + Environment.NewLine + ex.Message.ToString());
            }
        }
        public ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionNanoGrading(bool is_new_mode, ABGeneral.ABICashewProductionNanoGrading info)
        {
            ABGeneral.ABServiceRetObject ret = new ABGeneral.ABServiceRetObject(APIReturnCode.FieldsRequired, "Error");
            try
            {
                APIExtendedData xData;
                xData = APIExtendedData.GetExtendedData(ret);
                if (xData == null)
                {
                    return ret;
                }
                // Saved with the stage value whose pending query subtracts grading whole_input
                // from peeling whole_whole.
                return FABCustomService.SaveUpdate_CashewProductionNanoGrading(xData, AbMenuMaster.ABPOP_ObProductionUnsoakingSteamPeeling, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.OperationalError, "API: SaveUpdate_CashewProductionNanoGrading" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

    }
}
