/*
 * Serves endpoints for GST classifications, WABA campaigns, authorization matrices, scopes and
 * overrides, tax lookups, several voucher types and ledger groups, and every endpoint returns an
 * ABServiceRetObject. Most endpoints first get an APIExtendedData caller context. Some then hand
 * that context to FABAuthorization or FABDataService. The display and ledger-group endpoints
 * written out here instead check a menu permission, query the online database scoped by the
 * context's enterprise_id and company_id, and turn the rows into JSON. Nearly every endpoint wraps
 * its work in a try/catch that logs the exception and returns a Failed result naming the endpoint,
 * while a few plain forwarders fetch no context at all.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;
using ABServer;
using System.Net;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {        
        /// <summary> Display GSTClassification </summary>
        public ABServiceRetObject Display_GSTClassification(string id)
        {
            // Default result handed to GetExtendedData. It is what gets returned if the context
            // comes back null, because the permission check below replaces it on every other path.
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            #region "Validation"
            // Only a null id is rejected, and before the try block. An empty or non-GUID string
            // still goes on to the query as a Guid-typed parameter.
            if (id == null) { return new ABServiceRetObject(APIReturnCode.BadRequest, "Invalid Input : id"); }
            #endregion
            #region Variables
            AbIGSTClassification data_info = new AbIGSTClassification();
            #endregion
            try
            {
                #region "Get ExtendedData"
                // The context supplies the enterprise and company ids used by the query below.
                // When it is null, the method returns serv_ret_value as it stands after this call,
                // with no query and no permission check.
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region "Validate User"
                // Asks for the Select right on the GST classification master menu. The returned
                // object replaces serv_ret_value, so on success that same object later carries the
                // JSON payload.
                serv_ret_value = FABConfigurationService.CheckForUserPermission(extendedData, AbMenuMaster.SUP_GST_CLASSIFICATION_MASTER, AbDocumentRightBasedAction.Select);
                if (serv_ret_value.ReturnCode != APIReturnCode.OK) { return serv_ret_value; }
                #endregion
                #region "Get DataSet"
                string error_string = string.Empty;
                // The three Guid parameters are positional: enterprise, company, then record id.
                // The DisplayGSTClassification query must expect that order, and swapping them
                // would scope the lookup wrongly.
                DataSet ds_data = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayGSTClassification, out error_string, new QueryParamML[]{new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                                                                                                                                                                                       new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                                                                                                                                                                                                       new QueryParamML(ParamTypeML.Guid, id)});
                // The data-layer error string is tested before emptiness, so a failed query is
                // reported as Failed with its own message rather than as NotFound.
                if (!string.IsNullOrWhiteSpace(error_string)) { return new ABServiceRetObject(APIReturnCode.Failed, error_string); }
                // An empty dataset means no record with this id under the caller's enterprise and
                // company, which gives NotFound.
                if (ABConvert.IsEmptyDataSet(ds_data)) { return new ABServiceRetObject(APIReturnCode.NotFound, "No Record Found"); }
                #endregion
                #region "Get Specific values"
                // Header fields are read once from the first row. Each row of the first table
                // carries both header columns and one set of tax-detail columns.
                DataRow mst_row = ds_data.Tables[0].Rows[0];
                // Round-tripping through ToGuid makes the returned id the standard Guid text form
                // instead of the raw column text.
                data_info.id = ABConvert.ToGuid(mst_row["id"]).ToString();
                data_info.name = ABConvert.ToString(mst_row["name"]);
                // The stored integer is cast directly to AbGSTMasterType. Other integer columns
                // below are handled the same way for their enums.
                data_info.type = (AbGSTMasterType)ABConvert.ToInt32(mst_row["type"]);
                data_info.id_name = ABConvert.ToString(mst_row["id_name"]);
                // DisplayCode fills code_config in place from the same row, which is why the field
                // is passed by ref.
                FABDataService.DisplayCode(ref data_info.code_config, mst_row);
                data_info.inactive = ABConvert.ToBoolean(mst_row["inactive"]);
                // Every row, including the first, becomes one detail line in row order. For
                // example, a query returning three rows gives one header and three entries in
                // tax_detail.
                foreach (DataRow mst_det in ds_data.Tables[0].Rows)
                {
                    var itemln = new AbIGSTClassificationDetail();
                    // SetValue pairs an id with a display name. The sales, purchase and
                    // below-threshold tax codes each take their own id and name columns from the
                    // same row.
                    itemln.tax_code.SetValue(ABConvert.ToString(mst_det["tax_id"]), ABConvert.ToString(mst_det["tax_name"]));
                    itemln.tax_code_purchase.SetValue(ABConvert.ToString(mst_det["purchase_tax_id"]), ABConvert.ToString(mst_det["purchase_tax_name"]));
                    itemln.cess_rate = ABConvert.ToDouble(mst_det["cess_rate"]);
                    itemln.cess_calculation = (AbCessCalculation)ABConvert.ToInt32(mst_det["cess_calculation"]);
                    // threshold_price and tax_code_below_threshold are read from the same row, so
                    // each detail line carries its own threshold together with the tax code tied
                    // to it.
                    itemln.threshold_price = ABConvert.ToDouble(mst_det["threshold_price"]);
                    itemln.tax_code_below_threshold.SetValue(ABConvert.ToString(mst_det["tax_code_id_below_threshold"]), ABConvert.ToString(mst_det["tax_code_name_below_threshold"]));
                    itemln.state_cess_rate = ABConvert.ToDouble(mst_det["state_cess_rate"]);
                    itemln.state_cess_calculation = (AbCessCalculation)ABConvert.ToInt32(mst_det["state_cess_calculation"]);
                    itemln.state_cess_on = (AbStateCessOn)ABConvert.ToInt32(mst_det["state_cess_on"]);
                    // effective_from is stored on the detail as the text produced by
                    // ToDateTimeString, not as a DateTime.
                    itemln.effective_from = ABConvert.ToDateTimeString(mst_det["effective_from"]);
                    data_info.tax_detail.Add(itemln);
                }
                #endregion
                // The filled object is serialized into JsonDataTable on the permission-check
                // result, and ReturnOK turns that object into the success response.
                serv_ret_value.JsonDataTable = ABConvert.ClassToJson(data_info);
                return AbGeneralFunction.ReturnOK(serv_ret_value);
            }
            catch (Exception ex)
            {
                // Any exception is caught here, including a missing column name or a failed
                // conversion while building the object. It is logged with the current method's
                // metadata.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                // The message is the endpoint name, a newline, then the exception text, for
                // example "API: Display_GSTClassification" followed by the message on the next
                // line.
                return new ABServiceRetObject(APIReturnCode.Failed, "API: Display_GSTClassification" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary> SaveUpdate_WabaCampaign </summary>
        public ABServiceRetObject SaveUpdate_WabaCampaign(Boolean is_new_mode, AbIWABA_CampaignInfo info)
        {
            List<SetDataInfo> sql_info_list = new List<SetDataInfo>();
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                // Only the caller context is fetched here. This method does no input or permission
                // check of its own before calling FABDataService.
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                // The mode flag and info go to FABDataService.SaveUpdate_WabaCampaign as received,
                // and its result is returned unchanged.
                return FABDataService.SaveUpdate_WabaCampaign(extendedData, is_new_mode, info);
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the delegate also arrive here, so callers get the same
                // logged Failed result whether the error came from this method or from
                // FABDataService.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_WabaCampaign" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary> Display WabaCampaign </summary>
        public ABServiceRetObject Display_WabaCampaign(string id)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            #region "Validation"
            // A null id gives BadRequest before any context or database work. Other strings
            // continue to the query.
            if (id == null) { return new ABServiceRetObject(APIReturnCode.BadRequest, "Invalid Input : id"); }
            #endregion
            #region Variables
            AbIWABA_CampaignInfo data_info = new AbIWABA_CampaignInfo();
            #endregion
            try
            {
                #region "Get ExtendedData"
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region "Validate User"
                // Asks for the Select right on the WABA campaigns menu. A non-OK result goes
                // straight back to the caller.
                serv_ret_value = FABConfigurationService.CheckForUserPermission(extendedData, AbMenuMaster.SUP_WABA_CAMPAIGNS, AbDocumentRightBasedAction.Select);
                if (serv_ret_value.ReturnCode != APIReturnCode.OK) { return serv_ret_value; }
                #endregion
                #region "Get DataSet"
                string error_string = string.Empty;
                // Uses the same positional order as the other display queries: enterprise,
                // company, record id.
                DataSet ds_data = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayWabaCampaign, out error_string, new QueryParamML[]{new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                                                                                                                                                                                       new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                                                                                                                                                                                                       new QueryParamML(ParamTypeML.Guid, id)});
                if (!string.IsNullOrWhiteSpace(error_string)) { return new ABServiceRetObject(APIReturnCode.Failed, error_string); }
                if (ABConvert.IsEmptyDataSet(ds_data)) { return new ABServiceRetObject(APIReturnCode.NotFound, "No Record Found"); }
                #endregion
                #region "Get Specific values"
                DataRow mst_row = ds_data.Tables[0].Rows[0];
                // The id is normalised through ToGuid, the same as in the GST classification
                // display.
                data_info.id = ABConvert.ToGuid(mst_row["id"]).ToString();
                data_info.name = ABConvert.ToString(mst_row["name"]);
                data_info.campaign_id = ABConvert.ToString(mst_row["campaign_id"]);
                FABDataService.DisplayCode(ref data_info.code_config, mst_row);
                data_info.inactive = ABConvert.ToBoolean(mst_row["inactive"]);
                // The column is read under the name "paramaters" and split on commas. For example,
                // a stored value of "2,5" gives the entries "2" and "5".
                string[] strarray_item_ids_del = ABConvert.ToString(mst_row["paramaters"]).Split(',');

                foreach (string item_del in strarray_item_ids_del)
                {
                    // Each entry is converted to an integer and compared with None's integer
                    // value. Matching entries are skipped, so None never appears in parameters,
                    // while the other entries keep their order and duplicates.
                    if (ABConvert.ToInt32(item_del) != ABConvert.ToInt32(AbWABA_Campaign_Param.None))
                    {
                        data_info.parameters.Add((AbWABA_Campaign_Param)ABConvert.ToInt32(item_del));
                    }
                }
                #endregion
                // Only one header row is read here, so any further rows in the table do not affect
                // the result.
                serv_ret_value.JsonDataTable = ABConvert.ClassToJson(data_info);
                return AbGeneralFunction.ReturnOK(serv_ret_value);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: Display_WabaCampaign" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #region "Authorization"
        #region " RangeMatrix "
        /// <summary>
        /// Fetches the caller context and passes it, with is_new_mode and info, to
        /// FABAuthorization.SaveUpdate_RangeLevelMatrix, returning that result unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_RangeLevelMatrix(Boolean is_new_mode, AbAuthRangeLevelMatrixInfo info)
        {
            List<SetDataInfo> sql_info_list = new List<SetDataInfo>();

            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                // When the context is null, serv_ret_value is returned and FABAuthorization is
                // never called.
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                return FABAuthorization.SaveUpdate_RangeLevelMatrix(extendedData, is_new_mode, info);
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions from the FABAuthorization call are logged here and returned as
                // Failed, with the endpoint name prefixed to the message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_RangeLevelMatrix" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Rejects a null id, then passes the caller context and id to
        /// FABAuthorization.Display_RangeLevelMatrix, whose result is returned as is.
        /// </summary>
        public ABServiceRetObject Display_RangeLevelMatrix(string id)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            #region "Validation"
            if (id == null) { return new ABServiceRetObject(APIReturnCode.BadRequest, "Invalid Input : id"); }
            #endregion
            #region Variables
            AbAuthRangeLevelMatrixInfo data_info = new AbAuthRangeLevelMatrixInfo();
            #endregion
            try
            {
                #region "Get ExtendedData"
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                return FABAuthorization.Display_RangeLevelMatrix(extendedData, id);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: Display_RangeLevelMatrix" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion  
        #region " MatrixLevelUserGroup "
        /// <summary>
        /// Same wrapper pattern as the range matrix save: fetch the context, forward the mode flag
        /// and info, and return the FABAuthorization result.
        /// </summary>
        public ABServiceRetObject SaveUpdate_AuthLevelUserGroupMatrix(Boolean is_new_mode, AbAuthLevelUserGroupMatrixInfo info)
        {
            List<SetDataInfo> sql_info_list = new List<SetDataInfo>();

            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                return FABAuthorization.SaveUpdate_AuthLevelUserGroupMatrix(extendedData, is_new_mode, info);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_AuthLevelUserGroupMatrix" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Rejects a null id with BadRequest, then forwards the context and id to
        /// FABAuthorization.Display_AuthLevelUserGroupMatrix.
        /// </summary>
        public ABServiceRetObject Display_AuthLevelUserGroupMatrix(string id)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            #region "Validation"
            if (id == null) { return new ABServiceRetObject(APIReturnCode.BadRequest, "Invalid Input : id"); }
            #endregion
            #region Variables
            AbAuthLevelUserGroupMatrixInfo data_info = new AbAuthLevelUserGroupMatrixInfo();
            #endregion
            try
            {
                #region "Get ExtendedData"
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                // The response, including any permission or not-found outcome, comes entirely from
                // the FABAuthorization call.
                return FABAuthorization.Display_AuthLevelUserGroupMatrix(extendedData, id);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: Display_AuthLevelUserGroupMatrix" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #region " AuthScopeMatrix "
        /// <summary>
        /// Forwards the context, mode flag and info to
        /// FABAuthorization.SaveUpdate_AuthUserScopeMatrix and returns its result unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_AuthUserScopeMatrix(Boolean is_new_mode, AbAuthUserScopeMatrixInfo info)
        {
            List<SetDataInfo> sql_info_list = new List<SetDataInfo>();

            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                return FABAuthorization.SaveUpdate_AuthUserScopeMatrix(extendedData, is_new_mode, info);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_AuthUserScopeMatrix" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// In this method, id is passed on without a null check. A null id reaches
        /// FABAuthorization.Display_AuthUserScopeMatrix as null.
        /// </summary>
        public ABServiceRetObject Display_AuthUserScopeMatrix(string id)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            #region Variables
            #endregion
            try
            {
                #region "Get ExtendedData"
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                return FABAuthorization.Display_AuthUserScopeMatrix(extendedData, id);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: Display_AuthUserScopeMatrix" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #region " AuthScope "
        /// <summary>
        /// Fetches the context and forwards the mode flag and scope info to
        /// FABAuthorization.SaveUpdate_AuthScope.
        /// </summary>
        public ABServiceRetObject SaveUpdate_AuthScope(Boolean is_new_mode, AbAuthorizationScopeInfo info)
        {
            List<SetDataInfo> sql_info_list = new List<SetDataInfo>();

            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                return FABAuthorization.SaveUpdate_AuthScope(extendedData, is_new_mode, info);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_AuthScope" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// A null id gives BadRequest. Any other value goes, with the context, to
        /// FABAuthorization.Display_AuthScope.
        /// </summary>
        public ABServiceRetObject Display_AuthScope(string id)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            #region "Validation"
            if (id == null) { return new ABServiceRetObject(APIReturnCode.BadRequest, "Invalid Input : id"); }
            #endregion
            #region Variables
            AbAuthorizationScopeInfo data_info = new AbAuthorizationScopeInfo();
            #endregion
            try
            {
                #region "Get ExtendedData"
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                return FABAuthorization.Display_AuthScope(extendedData, id);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: Display_AuthScope" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion
        #region " AuthScopeOverride "
        /// <summary>
        /// Fetches the context and forwards the mode flag and override info to
        /// FABAuthorization.SaveUpdate_AuthOverride.
        /// </summary>
        public ABServiceRetObject SaveUpdate_AuthOverride(Boolean is_new_mode, AbAuthorizationOverrideInfo info)
        {
            List<SetDataInfo> sql_info_list = new List<SetDataInfo>();

            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                return FABAuthorization.SaveUpdate_AuthOverride(extendedData, is_new_mode, info);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_AuthOverride" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Passes only the id. No caller context is fetched and there is no try/catch here, so an
        /// exception from FABAuthorization.Display_AuthOverride reaches the caller of this method
        /// directly.
        /// </summary>
        public ABServiceRetObject Display_AuthOverride(string id)
        {
            return FABAuthorization.Display_AuthOverride(id);
        }
        #endregion
        #endregion
        #region " GetItemTaxInfo "
        /// <summary>
        /// Forwards all four strings to FABDataService.GetItemTaxInfo as received. voucher_date
        /// stays a string, and this method adds no context, validation or exception handling.
        /// </summary>
        public ABServiceRetObject GetItemTaxInfo(string item_id, string location_id, string party_id, string voucher_date)
        {
            return FABDataService.GetItemTaxInfo(item_id, location_id, party_id, voucher_date);
        }
        #endregion
        #region " GetTaxInfo "
        /// <summary>
        /// Forwards the tax id, party id and menu type to FABDataService.GetTaxInfo without any
        /// context or exception handling.
        /// </summary>
        public ABServiceRetObject GetTaxInfo(string tax_id, string party_id, AbMenuMaster vtype)
        {
            return FABDataService.GetTaxInfo(tax_id, party_id, vtype);
        }
        #endregion
        #region " JournalVoucher "
        /// <summary>
        /// Passes ACC_JOURNAL as the menu argument to the shared display routine.
        /// </summary>
        public ABServiceRetObject Display_JournalVoucher(string id)
        {
            return FABDataService.Display_JournalVoucher(id, AbMenuMaster.ACC_JOURNAL);
        }
        public ABServiceRetObject SaveUpdate_JournalVoucher(Boolean is_new_mode, AbIJournalVoucher journal_voucher)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                // Uses the same ACC_JOURNAL constant as the display endpoint, so saving and
                // reading both work against the same menu.
                return FABDataService.SaveUpdate_JournalVoucher(extendedData, AbMenuMaster.ACC_JOURNAL, is_new_mode, journal_voucher);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_JournalVoucher" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion
        #region " SPJournal Voucher "
        /// <summary>
        /// Here the menu type comes from the caller, unlike the journal endpoints, so one pair of
        /// endpoints covers whichever vtype is sent.
        /// </summary>
        public ABServiceRetObject Display_SPJournal(AbMenuMaster vtype, string id)
        {
            return FABDataService.Display_SPJournal(vtype, id);
        }
        public ABServiceRetObject SaveUpdate_SPJournal(AbMenuMaster vtype, Boolean is_new_mode, AbISalesPurchaseJournal info)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                // Passes vtype, the mode flag and info in the same order they arrive, after the
                // caller context.
                return FABDataService.SaveUpdate_SPJournal(extendedData, vtype, is_new_mode, info);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_SPJournal" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #region "MYM"
        public ABServiceRetObject Display_MYMAdjustmentEntry(string id)
        {
            // Fixes the menu argument to MYM_ADJUSTMENT_ENTRY for the shared display routine.
            return FABDataService.Display_MYMAdjustmentEntry(id, AbMenuMaster.MYM_ADJUSTMENT_ENTRY);
        }
        public ABServiceRetObject SaveUpdate_MYMAdjustmentEntry(Boolean is_new_mode, AbIMYMAdjustmentEntry info)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                // Saving uses the same MYM_ADJUSTMENT_ENTRY constant as the display endpoint
                // above.
                return FABDataService.SaveUpdate_MYMAdjustmentEntry(extendedData, AbMenuMaster.MYM_ADJUSTMENT_ENTRY, is_new_mode, info);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_MYMAdjustmentEntry" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #region "ITC Reverse"
        public ABServiceRetObject Display_GSTITCReverse(string id)
        {
            // Fixes the menu argument to VOU_ITC_REVERSAL for the shared display routine.
            return FABDataService.Display_GSTITCReverse(id, AbMenuMaster.VOU_ITC_REVERSAL);
        }
        public ABServiceRetObject SaveUpdate_GSTITCReverse(Boolean is_new_mode, AbIGSTITCReverseVoucher voucher)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                // Uses the same VOU_ITC_REVERSAL constant as the display endpoint, and the
                // callee's result is returned unchanged.
                return FABDataService.SaveUpdate_GSTITCReverse(extendedData, AbMenuMaster.VOU_ITC_REVERSAL, is_new_mode, voucher);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_GSTITCReverse" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #region "MstLedgerGroup"
        public ABServiceRetObject Display_LedgerGroup(string id)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            #region "Validation"
            if (id == null) { return new ABServiceRetObject(APIReturnCode.BadRequest, "Invalid Input : id"); }
            #endregion
            #region Variables
            AbILedgerGroup data_info = new AbILedgerGroup();
            #endregion
            try
            {
                #region "Get ExtendedData"
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region "Validate User"
                // Asks for the Select right on PREDEFINED_LEDGER_GROUP. The same menu with the
                // Delete right guards DeleteAll_LedgerGroup below.
                serv_ret_value = FABConfigurationService.CheckForUserPermission(extendedData, AbMenuMaster.PREDEFINED_LEDGER_GROUP, AbDocumentRightBasedAction.Select);
                if (serv_ret_value.ReturnCode != APIReturnCode.OK) { return serv_ret_value; }
                #endregion
                #region "Get DataSet"
                string error_string = string.Empty;
                // Positional Guid parameters in the order enterprise, company, record id.
                DataSet ds_data = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstLedgerGroup, out error_string, new QueryParamML[]{new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                                                                                                                                                                            new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                                                                                                                                                                                            new QueryParamML(ParamTypeML.Guid, id)});
                if (!string.IsNullOrWhiteSpace(error_string)) { return new ABServiceRetObject(APIReturnCode.Failed, error_string); }
                if (ABConvert.IsEmptyDataSet(ds_data)) { return new ABServiceRetObject(APIReturnCode.NotFound, "No Record Found"); }
                #endregion
                #region "Get Specific values"
                DataRow mst_row = ds_data.Tables[0].Rows[0];
                // Unlike the GST and WABA displays, the id is copied as plain text with no Guid
                // normalisation.
                data_info.id = ABConvert.ToString(mst_row["id"]);
                data_info.name = ABConvert.ToString(mst_row["name"]);
                data_info.parent_id = ABConvert.ToString(mst_row["parent_id"]);
                FABDataService.DisplayCode(ref data_info.code_config, mst_row);
                // nature_type is kept as a plain int, not cast to an enum.
                data_info.nature_type = ABConvert.ToInt32(mst_row["nature_type"]);
                data_info.predefined = ABConvert.ToBoolean(mst_row["predefined"]);
                data_info.inactive = ABConvert.ToBoolean(mst_row["inactive"]);
                // The names come from a separate GetFLNames call keyed by the request id, not the
                // row's id. That call also receives serv_ret_value, which at this point holds the
                // permission-check result.
                data_info.fl_names = FABDataService.GetFLNames(extendedData, serv_ret_value, extendedData.enterprise_id, extendedData.company_id, id);
                #endregion
                // The header row is the only row read, so any extra rows in the table do not
                // affect the response.
                serv_ret_value.JsonDataTable = ABConvert.ClassToJson(data_info);
                return AbGeneralFunction.ReturnOK(serv_ret_value);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: Display_LedgerGroup" + Environment.NewLine + ex.Message.ToString());
            }
        }
        public ABServiceRetObject SaveUpdate_LedgerGroup(Boolean is_new_mode, AbILedgerGroup ledger_group)
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region
                 // Passes the context, mode flag and ledger group to
                 // FABDataService.SaveUpdate_LedgerGroup. This method makes no permission check of
                 // its own.
                 return FABDataService.SaveUpdate_LedgerGroup(extendedData, is_new_mode, ledger_group);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: SaveUpdate_LedgerGroup" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the entire first table of the GetReservedLedgerGroup query as JSON, scoped only
        /// by the caller's enterprise and company, with no record id and no permission check here.
        /// </summary>
        public ABServiceRetObject GetReservedLedgerGroup()
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region "Get DataSet"
                string error_string = string.Empty;
                DataSet ds_data = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReservedLedgerGroup, out error_string, new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id), new QueryParamML(ParamTypeML.Guid, extendedData.company_id)});
                if (!string.IsNullOrWhiteSpace(error_string)) { return new ABServiceRetObject(APIReturnCode.Failed, error_string); }
                // An empty result becomes NotFound rather than OK with an empty table.
                if (ABConvert.IsEmptyDataSet(ds_data)) { return new ABServiceRetObject(APIReturnCode.NotFound, "No Record Found"); }
                #endregion
                // DataTableToJSon serializes the rows as returned, so the JSON fields are whatever
                // columns the query selects.
                serv_ret_value.JsonDataTable = ABConvert.DataTableToJSon(ds_data.Tables[0]);
                return AbGeneralFunction.ReturnOK(serv_ret_value);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: GetReservedLedgerGroup" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Same shape as GetReservedLedgerGroup but runs the GetAllLedgerGroup query. The two
        /// differ only in the query subtype and the endpoint name in errors.
        /// </summary>
        public ABServiceRetObject GetAllLedgerGroup()
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region "Get DataSet"
                string error_string = string.Empty;
                DataSet ds_data = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetAllLedgerGroup, out error_string, new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id), new QueryParamML(ParamTypeML.Guid, extendedData.company_id)});
                if (!string.IsNullOrWhiteSpace(error_string)) { return new ABServiceRetObject(APIReturnCode.Failed, error_string); }
                // Callers that list ledger groups must treat NotFound as "none defined" rather
                // than as a failure.
                if (ABConvert.IsEmptyDataSet(ds_data)) { return new ABServiceRetObject(APIReturnCode.NotFound, "No Record Found"); }
                #endregion
                serv_ret_value.JsonDataTable = ABConvert.DataTableToJSon(ds_data.Tables[0]);
                return AbGeneralFunction.ReturnOK(serv_ret_value);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: GetAllLedgerGroup" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Runs the DeleteAll_LedgerGroup statement for the caller's enterprise and company in one
        /// SetData call, after a Delete permission check.
        /// </summary>
        public ABServiceRetObject DeleteAll_LedgerGroup()
        {
            ABServiceRetObject serv_ret_value = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serv_ret_value, false);
                if (extendedData == null) { return serv_ret_value; }
                #endregion
                #region "Validate User"
                // The Delete right on PREDEFINED_LEDGER_GROUP is required. Without it the method
                // returns before any statement is queued.
                serv_ret_value = FABConfigurationService.CheckForUserPermission(extendedData, AbMenuMaster.PREDEFINED_LEDGER_GROUP, AbDocumentRightBasedAction.Delete);
                if (serv_ret_value.ReturnCode != APIReturnCode.OK) { return serv_ret_value; }
                #endregion
                #region
                // SetData takes a list of statements. Here the list holds one entry, scoped by
                // enterprise and company and with no record id, so it is not limited to a single
                // ledger group.
                List<SetDataInfo> sql_info_list = new List<SetDataInfo>();
                sql_info_list.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteAll_LedgerGroup, 
                                                                            new QueryParamML[]{
                                                                                new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id), 
                                                                                new QueryParamML(ParamTypeML.Guid, extendedData.company_id)}));
                // The SetData result is returned directly, so its return code and message reach
                // the caller unchanged.
                return DataAccess.SetData(extendedData, sql_info_list);
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions from building the statement or from SetData are logged and returned
                // as Failed, with the endpoint name ahead of the message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: DeleteAll_LedgerGroup" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
    }
}
