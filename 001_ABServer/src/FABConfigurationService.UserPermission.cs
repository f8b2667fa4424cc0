/*
 * Reads user permissions and configuration rows from the Online database and turns them into
 * objects for the caller. Display_UserPermission first resolves the user id, then either returns a
 * ready-made permission set or maps the stored rows, merges data-skip settings and applies
 * super-admin rights. The attendance connection read and save methods form a pair, with file paths
 * converted to tokens on read and back on save. The billing, ledger and custom-field helpers fill
 * or return lists and pad them to fixed sizes. In every query, a non-empty out string from
 * DataAccess is treated as the error text.
 */
using System;
using System.Web;
using System.ServiceModel.Web;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using ABGeneral;


using System.Security;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Xml.Serialization;

using System.Reflection;

namespace ABServer
	{
    internal static partial class FABConfigurationService
	{
        /// <summary>
        /// Returns the permissions of user_id in company_id, serialized as JSON into JsonDataTable
        /// on success.
        /// </summary>
        internal static ABServiceRetObject Display_UserPermission(APIExtendedData apiData, string user_id, string company_id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.APIInternalError, "Error");
            // GetDefaultCVESSUserID may swap the incoming id for another one. On success the id to
            // use is carried in Message, and any failure is returned unchanged.
            retObject = GetDefaultCVESSUserID(apiData, user_id);
            if (retObject.ReturnCode != APIReturnCode.APISuccessful) return retObject;
            user_id = retObject.Message;

            String qry = "";

            // An id that converts to Guid.Empty is rejected before any query runs.
            if (ABConvert.ToGuid(user_id) == Guid.Empty) return new ABServiceRetObject(APIReturnCode.InvalidInput_user_id, "Invalid Input: user_id");
          

            try
            {
                AbIUserPermission userPermission = new AbIUserPermission();

                // Ids that fail GUID validation skip the database entirely. For CVCRM and CVSS
                // masters, the permission object is built by GetCVSSPermission and returned at
                // once.
                if (!AbValidateData.IsValidGUID(user_id.ToString()))
                {
                    if (apiData.master_type == AbMenuMaster.CVCRM || apiData.master_type == AbMenuMaster.CVSS)
                    {
                        userPermission = GetCVSSPermission(apiData);
                        retObject.JsonDataTable = ABConvert.ClassToJson(userPermission);
                        return AbGeneralFunction.ReturnOK(retObject);
                    }
                }

                // This is the same short-circuit for the ESS master, using GetESSPermission. Other
                // master types with such an id fall through to the query.
                if (!AbValidateData.IsValidGUID(user_id.ToString()) && apiData.master_type == AbMenuMaster.ESS)
                {
                    userPermission = GetESSPermission(apiData);
                    retObject.JsonDataTable = ABConvert.ClassToJson(userPermission);
                    return AbGeneralFunction.ReturnOK(retObject);
                }



                DataSet dsUserPermission = DataAccess.GetData(
                    apiData,
                    DatabaseType.Online,
                    DataAccess.GetQuerySubType.Display_UserPermission,
                    out qry,
                    new QueryParamML(ParamTypeML.Guid, user_id),
                    new QueryParamML(ParamTypeML.Guid, company_id)
                    );

                // The out string holds error text rather than SQL. Any non-blank value is returned
                // as an internal error.
                if (!String.IsNullOrWhiteSpace(qry)) return new ABServiceRetObject(APIReturnCode.APIInternalError, qry);
                // With no rows there is nothing to map, so a distinct UserPermissionNotExist code
                // tells the caller the user has no stored permissions.
                if (ABConvert.IsEmptyDataSet(dsUserPermission)) return new ABServiceRetObject(APIReturnCode.UserPermissionNotExist, "UserPermissionNotExist");

                Boolean isSuperAdmin = false;

                // When the requested user is the caller, the super-admin flag comes from the
                // request data. Otherwise it is looked up through the user_role_id of the first
                // permission row.
                if (apiData.user_id == user_id) //If logged in as Administrator
                {
                    isSuperAdmin = apiData.is_super_admin;
                }
                else
                {
                    DataSet objData = FABDataService.GetMisc(
                        apiData,
                        "select is_super_admin from mst_user_role where id = '" + ABConvert.ToGuid(dsUserPermission.Tables[0].Rows[0]["user_role_id"]) + "'",
                        DatabaseType.Online,
                        out qry,
                        true
                        );

                    // The flag is set only when the role row exists and its is_super_admin value
                    // is 1. Any other value, or a missing row, leaves it false.
                    if (!AbValidateData.IsNotValidDataSet(objData)) isSuperAdmin = ABConvert.ToInt32(objData.Tables[0].Rows[0]["is_super_admin"]) == 1;
                }


                // The scalar settings are read from the first row only. The loop further down
                // reads the Type and action columns of every row.
                DataRow drwPermission = dsUserPermission.Tables[0].Rows[0];
                if (drwPermission != null)
                {
                    userPermission.allow_backdays = ABConvert.ToInt32(drwPermission["allow_backdate"]);
                    // Stored back days are capped at the business limit. For example, with a limit
                    // of 30, a stored 45 becomes 30.
                    if (userPermission.allow_backdays > ABConvertBusiness.BackPostDaysRights()) userPermission.allow_backdays = ABConvertBusiness.BackPostDaysRights();
                    // The boolean is derived from the capped count, so 0 days means back-dating is
                    // off.
                    userPermission.allow_backdate = userPermission.allow_backdays > 0;

                    userPermission.allow_backdays_view = ABConvert.ToInt32(drwPermission["allow_backdays_view"]);
                    userPermission.auto_logout_timer = ABConvert.ToInt32(drwPermission["auto_logout_timer"]);

                    // Post days get the same cap and derived flag as back days.
                    userPermission.allow_postdays = ABConvert.ToInt32(drwPermission["allow_postdate"]);
                    if (userPermission.allow_postdays > ABConvertBusiness.BackPostDaysRights()) userPermission.allow_postdays = ABConvertBusiness.BackPostDaysRights();
                    userPermission.allow_postdate = userPermission.allow_postdays > 0;
                    
                    userPermission.multiple_financial_period = ABConvert.ToBool(drwPermission["multiple_financial_period"]);
                    userPermission.access_main_dashboard = ABConvert.ToBool(drwPermission["access_main_dashboard"]);
                    userPermission.access_opening_transaction = ABConvert.ToBool(drwPermission["access_opening_transaction"]);
                    userPermission.disallow_desktop_access = ABConvert.ToBool(drwPermission["disallow_desktop_access"]);
                    userPermission.disallow_web_access = ABConvert.ToBool(drwPermission["disallow_web_access"]);
                    userPermission.disallow_mobile_access = ABConvert.ToBool(drwPermission["disallow_mobile_access"]);
                    userPermission.disallow_ui_config = ABConvert.ToBool(drwPermission["disallow_ui_config"]);
                    userPermission.disallow_widget = ABConvert.ToBool(drwPermission["disallow_widget"]);
                    userPermission.allow_digital_signature = ABConvert.ToBool(drwPermission["allow_digital_signature"]);

                    userPermission.user_role.id = ABConvert.ToString(drwPermission["user_role_id"]);
                    userPermission.master_modification = ABConvert.ToBool(drwPermission["master_modification"]);
                    userPermission.allow_change_in_sales_rate = ABConvert.ToBool(drwPermission["allow_change_in_sales_rate"]);
                    userPermission.allow_voucher_configuration = ABConvert.ToBool(drwPermission["allow_voucher_configuration"]);
                    userPermission.allow_change_in_sales_discount = ABConvert.ToBool(drwPermission["allow_change_in_sales_discount"]);

                    userPermission.is_admin = ABConvert.ToBool(drwPermission["is_admin"]);
                    userPermission.user_creation_type = (AbUserCreationType)ABConvert.ToInt32(drwPermission["user_creation_type"]);
                    userPermission.access_type = (AbUserAccessType)ABConvert.ToInt32(drwPermission["access_type"]);

                    userPermission.allowed_transaction_modules = new List<AbModules>();
                    userPermission.allowed_report_modules = new List<AbModules>();

                    userPermission.allowed_dashboard_modules = new List<AbMenuMaster>();
                    userPermission.allowed_document_action = new List<AbDocumentRightBasedAction>();
                    userPermission.allowed_report_action = new List<AbReportRightBasedAction>();

                    userPermission.company_name = ABConvert.ToString(drwPermission["company_name"]);

                    userPermission.mobile_dashboard_type = (AbMobileDashBoardType)ABConvert.ToInt32(drwPermission["mobile_dashboard_type"]);

                    userPermission.restrict_for_timing = ABConvert.ToInt32(drwPermission["restrict_for_timing"])==1;
                    userPermission.allowed_from_hour = ABConvert.ToInt32(drwPermission["allowed_from_hour"]);
                    userPermission.allowed_upto_hour = ABConvert.ToInt32(drwPermission["allowed_upto_hour"]);

                    // The weekday column holds digit characters. For example, "023" yields [true,
                    // false, true, true, false, false, false].
                    String weekdays = ABConvert.ToString(drwPermission["allwed_weekdays"]);
                              
                    // The list always has seven entries. Entry i is true when the digit i appears
                    // anywhere in the string, which mirrors how SaveUserPermission writes indices
                    // 0 to 6.
                    userPermission.allowed_weekdays=new List<bool>();
                    userPermission.allowed_weekdays.Add(weekdays.Contains("0"));
                    userPermission.allowed_weekdays.Add(weekdays.Contains("1"));
                    userPermission.allowed_weekdays.Add(weekdays.Contains("2"));
                    userPermission.allowed_weekdays.Add(weekdays.Contains("3"));
                    userPermission.allowed_weekdays.Add(weekdays.Contains("4"));
                    userPermission.allowed_weekdays.Add(weekdays.Contains("5"));
                    userPermission.allowed_weekdays.Add(weekdays.Contains("6"));



                    // Each row adds its action value to the list that matches its Type. Rows of
                    // any other type are ignored, and duplicate actions are kept.
                    foreach (DataRow dr in dsUserPermission.Tables[0].Rows)
                    {
                        UserActionType type = (UserActionType)ABConvert.ToInt32(dr["Type"]);
                        if (type == UserActionType.Transaction)
                            userPermission.allowed_transaction_modules.Add((AbModules)ABConvert.ToInt32(dr["action"]));
                        else if (type == UserActionType.Report)
                            userPermission.allowed_report_modules.Add((AbModules)ABConvert.ToInt32(dr["action"]));
                        else if (type == UserActionType.Dashboard)
                            userPermission.allowed_dashboard_modules.Add((AbMenuMaster)ABConvert.ToInt32(dr["action"]));
                        else if (type == UserActionType.DocumentAction)
                            userPermission.allowed_document_action.Add((AbDocumentRightBasedAction)ABConvert.ToInt32(dr["action"]));
                        else if (type == UserActionType.ReportAction)
                            userPermission.allowed_report_action.Add((AbReportRightBasedAction)ABConvert.ToInt32(dr["action"]));
                    }
                    // Data-skip settings come from a separate call. They are used only when it
                    // succeeds.
                    ABServiceRetObject objRetDataSkip = FABDataService.Display_UserPermissionDataSkip(apiData, user_id);
                    if (objRetDataSkip.ReturnCode == APIReturnCode.APISuccessful)
                        userPermission.data_access = ABConvert.JsonToClass(typeof(ABUserPermissionDataSkip), objRetDataSkip.JsonDataTable) as ABUserPermissionDataSkip;

                    // Whether the call failed or the JSON did not deserialize, data_access ends up
                    // as an empty object rather than null.
                    if (userPermission.data_access == null) userPermission.data_access = new ABUserPermissionDataSkip();
                }

                // This runs after all row mapping, so SetAsAdministrator overrides whatever the
                // rows granted.
                if (isSuperAdmin)
                {
                    userPermission.SetAsAdministrator();
                    // The user id is stamped on the data-access settings for a super admin.
                    userPermission.data_access.user_id = user_id;
                }

                retObject.JsonDataTable = ABConvert.ClassToJson(userPermission);
                return AbGeneralFunction.ReturnOK(retObject);
             }
            catch (Exception ex)
            {
                // Any exception is logged and returned as an internal error that carries the
                // method name and the exception message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.APIInternalError, "API: " + MethodBase.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the attendance connection settings for the request's enterprise and company as
        /// JSON.
        /// </summary>
        internal static ABServiceRetObject Display_AttendanceIntegrationConnection(APIExtendedData apiData)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.APIInternalError, "Error");

            try
            {
                String qry = string.Empty; 
                ABAttendanceDBConnectionInfo objData = new ABAttendanceDBConnectionInfo();

                DataSet dsAttendanceInteConn = DataAccess.GetData(
                    apiData,
                    DatabaseType.Online,
                    DataAccess.GetQuerySubType.Display_AttendanceIntegrationConnection,
                    out qry,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                    );


                if (!String.IsNullOrWhiteSpace(qry)) return new ABServiceRetObject(APIReturnCode.APIInternalError, qry);

                // With no stored row, an empty ABAttendanceDBConnectionInfo is still serialized
                // and returned as a success.
                if (!ABConvert.IsEmptyDataSet(dsAttendanceInteConn))
                {
                    DataRow dr = dsAttendanceInteConn.Tables[0].Rows[0];
                    objData.db_type = (ABAttendanceIntegrationDBType)ABConvert.ToInt32(dr["db_type"]);
                    objData.server_name = ABConvert.ToString(dr["server_name"]);
                    objData.user_name = ABConvert.ToString(dr["user_name"]);
                    objData.password = ABConvert.ToString(dr["db_password"]);
                    objData.db_name = ABConvert.ToString(dr["db_name"]);
                    objData.port = ABConvert.ToString(dr["port_no"]);
                    // Backslashes become "AB_FW" and forward slashes become "AB_BW".
                    // SaveUpdate_AttendanceIntegrationConnection reverses this mapping before
                    // storing the path.
                    objData.file_path = ABConvert.ToString(dr["file_path"]).Replace("\\", "AB_FW").Replace("/", "AB_BW");
                    objData.query = ABConvert.ToString(dr["query"]);
                }

                retObject.JsonDataTable = ABConvert.ClassToJson(objData);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.APIInternalError, "API: " + MethodBase.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Queues a single insert-or-update of the attendance connection and runs it immediately
        /// through DataAccess.SetData.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_AttendanceIntegrationConnection(APIExtendedData apiData, ABAttendanceDBConnectionInfo info)
        {
            // The checks run in order: a null info, then a null apiData (which gets the generic
            // error object), then an expired subscription.
            if (info == null) return new ABServiceRetObject(APIReturnCode.InvalidInput_info, "Invalid Input : info");

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.APIInternalError, "Error");
            if (apiData == null) return retObject;

            if (FABDataService.IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

            List<SetDataInfo> setData = new List<SetDataInfo>();
            // Each save gets a fresh id and the current time. The trailing numbers are the maximum
            // lengths passed with each string parameter.
            setData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_AttendanceIntegrationConnection, new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Int, (int)info.db_type),
                new QueryParamML(ParamTypeML.String, info.server_name, 50),
                new QueryParamML(ParamTypeML.String, info.user_name, 50),
                new QueryParamML(ParamTypeML.String, info.password, 50),
                new QueryParamML(ParamTypeML.String, info.db_name, 50),
                new QueryParamML(ParamTypeML.String, info.port, 50),
                new QueryParamML(ParamTypeML.String, info.file_path.Replace("AB_FW", "\\").Replace("AB_BW", "/"), 200),
                new QueryParamML(ParamTypeML.String, info.query, 1000)

                ));

            return DataAccess.SetData(apiData, setData);
        }
        /// <summary>
        /// Appends billing setup rows to the two caller-supplied lists and reports any query error
        /// by changing retObject.
        /// </summary>
        internal static void GetBillingSetup(APIExtendedData apiData, ABServiceRetObject retObject, string company_id, ABBillingSetupType SetupType, List<ABBillingSetup> billing_setup_document_wise, List<ABBillingSetup> billing_setup_item_wise)
        {
            string errorMsg = string.Empty;

            DataSet dsObj = DataAccess.GetData(
                apiData,
                DatabaseType.Online,
                DataAccess.GetQuerySubType.GetBillingSetup,
                out errorMsg,
                new QueryParamML(ParamTypeML.Guid, company_id),
                new QueryParamML(ParamTypeML.Int, (int)SetupType)
                );

            // On a query error the lists are left untouched and are not padded.
            if (!String.IsNullOrWhiteSpace(errorMsg))
            {
                retObject.ReturnCode = APIReturnCode.APIInternalError;
                retObject.Message = errorMsg;
                return;
            }

            

            if (!ABConvert.IsEmptyDataSet(dsObj))
            {
                // Rows are split with DataTable.Select on is_item_wise. A value of 0 goes to the
                // document-wise list and 1 goes to the item-wise list.
                DataRow[] dtBillingSetup = dsObj.Tables[0].Select("is_item_wise = 0 ");

                if (dtBillingSetup != null && dtBillingSetup.Length > 0)
                {
                    foreach(DataRow dr in dtBillingSetup)
                    {
                        ABBillingSetup objBillSetup = new ABBillingSetup();

                        objBillSetup.calculate_on = (ABBillingSetupCalculateOn)ABConvert.ToInt32(dr["calculate_on"]);
                        objBillSetup.calculation_type = (ABBillingSetupCalculationType)ABConvert.ToInt32(dr["calculation_type"]);
                        objBillSetup.caption = ABConvert.ToString(dr["caption"]);
                        objBillSetup.posting_gl = ABConvert.ToString(dr["posting_gl"]);
                        objBillSetup.tax_behaviour = (ABTaxBehaviourType)ABConvert.ToInt32(dr["tax_behaviour"]);
                        objBillSetup.add_deduct = (ABBillSetupAddDeduct)ABConvert.ToInt32(dr["add_deduct"]);
                        objBillSetup.slab_based_on = (ABItemMiscSlabBasedOn)ABConvert.ToInt32(dr["slab_based_on"]);
                        objBillSetup.rate_based_on = (ABBillingSetupRateBasedOn)ABConvert.ToInt32(dr["rate_based_on"]);
                        objBillSetup.rate = ABConvert.ToDouble(dr["rate"]);
                        // Every loaded setup is marked applicable. The blank padding entries added
                        // below keep their default values.
                        objBillSetup.is_applicable = true;
                        billing_setup_document_wise.Add(objBillSetup);
                    }
                }

                dtBillingSetup = dsObj.Tables[0].Select("is_item_wise = 1 ");

                if (dtBillingSetup != null && dtBillingSetup.Length > 0)
                {
                    foreach (DataRow dr in dtBillingSetup)
                    {
                        ABBillingSetup objBillSetup = new ABBillingSetup();

                        objBillSetup.calculate_on = (ABBillingSetupCalculateOn)ABConvert.ToInt32(dr["calculate_on"]);
                        objBillSetup.calculation_type = (ABBillingSetupCalculationType)ABConvert.ToInt32(dr["calculation_type"]);
                        objBillSetup.caption = ABConvert.ToString(dr["caption"]);
                        objBillSetup.posting_gl = ABConvert.ToString(dr["posting_gl"]);
                        objBillSetup.tax_behaviour = (ABTaxBehaviourType)ABConvert.ToInt32(dr["tax_behaviour"]);
                        objBillSetup.add_deduct = (ABBillSetupAddDeduct)ABConvert.ToInt32(dr["add_deduct"]);
                        objBillSetup.slab_based_on = (ABItemMiscSlabBasedOn)ABConvert.ToInt32(dr["slab_based_on"]);
                        objBillSetup.rate_based_on = (ABBillingSetupRateBasedOn)ABConvert.ToInt32(dr["rate_based_on"]);
                        objBillSetup.rate = ABConvert.ToDouble(dr["rate"]);
                        objBillSetup.is_applicable = true;
                        billing_setup_item_wise.Add(objBillSetup);
                    }
                }
            }

            // Each list is padded to at least three entries, counting anything the caller had
            // already put in it. For example, one document-wise row gets two blank setups
            // appended.
            for (int intfor = billing_setup_document_wise.Count; intfor < 3; intfor++)
            {
                billing_setup_document_wise.Add(new ABBillingSetup());
            }

            for (int intfor = billing_setup_item_wise.Count; intfor < 3; intfor++)
            {
                billing_setup_item_wise.Add(new ABBillingSetup());
            }
        }
        /// <summary>
        /// Builds a lookup with one key for every defined ABDefaultLedger value.
        /// </summary>
        internal static Dictionary<ABDefaultLedger, AbIIDValue> GetDefaultLedgerDictionary(List<AbIDefaultLedger> lstDefLedger)
        {
            Dictionary<ABDefaultLedger, AbIIDValue> dicDefLedger = new Dictionary<ABDefaultLedger, AbIIDValue>();
            foreach (AbIDefaultLedger objDef in lstDefLedger)
            {
                // When a type appears more than once in the list, the first entry wins and later
                // ones are skipped.
                if (!dicDefLedger.ContainsKey(objDef.type))
                    dicDefLedger.Add(objDef.type, new AbIIDValue(objDef.gl.id, objDef.gl.name));
            }
            // Types with no configured ledger are filled with an empty AbIIDValue, so a lookup by
            // any enum value finds a key.
            foreach (ABDefaultLedger ldrType in Enum.GetValues(typeof(ABDefaultLedger)))
            {
                if (!dicDefLedger.ContainsKey(ldrType))
                    dicDefLedger.Add(ldrType, new AbIIDValue());
            }
            return dicDefLedger;
        }

        /// <summary>
        /// Loads the configured default ledgers of a company in stored row order.
        /// </summary>
        internal static List<AbIDefaultLedger> GetDefaultLedger(APIExtendedData apiData, ABServiceRetObject retObject, string company_id)
        {
            
            string errorMsg = string.Empty;

            DataSet dsObj = DataAccess.GetData(
                apiData,
                DatabaseType.Online,
                DataAccess.GetQuerySubType.GetFinanceSetupDefLedger,
                out errorMsg,
                new QueryParamML(ParamTypeML.Guid, company_id)
                );

            List<AbIDefaultLedger> ledgerList = new List<AbIDefaultLedger>();
            // On a query error, retObject is marked as failed and an empty list is returned, not
            // null.
            if (!String.IsNullOrWhiteSpace(errorMsg))
            {
                retObject.ReturnCode = APIReturnCode.APIInternalError;
                retObject.Message = errorMsg;
                return ledgerList;
            }
            if (!ABConvert.IsEmptyDataSet(dsObj))
            {
                foreach (DataRow dr in dsObj.Tables[0].Rows)
                {
                    ledgerList.Add(new AbIDefaultLedger(
                        (ABDefaultLedger)ABConvert.ToInt32(dr["type"]),
                        new AbIIDValue(dr["gl_id"], dr["gl_name"])));
                }
            }

            return ledgerList;
        
        }

        /// <summary>
        /// Loads the custom field definitions of the given type for a company, padded to at least
        /// five entries.
        /// </summary>
        internal static List<ABCustomFields> GetCustomField(APIExtendedData apiData, ABServiceRetObject retObject, string company_id, ABCustomFieldsType type)
        {
            List<ABCustomFields> listCustomFields = new List<ABCustomFields>();

            string errorMsg = string.Empty;

            DataSet dsCustomField = DataAccess.GetData(
              apiData,
              DatabaseType.Online,
              DataAccess.GetQuerySubType.GetCustomFieldsConfiguration,
              out errorMsg,
              new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
              new QueryParamML(ParamTypeML.Guid, company_id),
              new QueryParamML(ParamTypeML.Int,(int)type),
              new QueryParamML(ParamTypeML.ReplaceInQuery, "")
              );

            // Unlike GetDefaultLedger, a query error here returns null and leaves retObject
            // unchanged.
            if (!String.IsNullOrWhiteSpace(errorMsg)) return null;

            if (!ABConvert.IsEmptyDataSet(dsCustomField))
            {

                foreach (DataRow dr in dsCustomField.Tables[0].Rows)
                {
                    ABCustomFields objCFields = new ABCustomFields();

                    objCFields.caption=ABConvert.ToString(dr["caption"]);
                    objCFields.field_type=(ABCustomFieldValueType)ABConvert.ToInt32(dr["field_type"]);
                    objCFields.allow_blank=ABConvert.ToBool(dr["allow_blank"]);
                    objCFields.ask_in_document=ABConvert.ToBool(dr["ask_in_document"]);
                    objCFields.decimal_digit=ABConvert.ToInt32(dr["digits"]);
                    // Decimal digits are capped at 5. For example, a stored 8 becomes 5.
                    if (objCFields.decimal_digit > 5)
                        objCFields.decimal_digit = 5;
                    objCFields.is_applicable=ABConvert.ToBool(dr["is_applicable"]);
                    objCFields.field_master_type = (ABAttributeMasterType)ABConvert.ToInt32(dr["field_master_type"]);
                    objCFields.sequence = ABConvert.ToInt32(dr["sequence"]);
                    objCFields.type = type;
                    listCustomFields.Add(objCFields);
                }
            }

            // Blank, non-applicable fields are appended until five exist. For example, two stored
            // rows get three placeholders. The placeholders do not have type or sequence set.
            for (int i = listCustomFields.Count; i < 5; i++)
            {
                ABCustomFields objCFields = new ABCustomFields();

                objCFields.caption = string.Empty;
                objCFields.field_type = ABCustomFieldValueType.AttributeValue;
                objCFields.allow_blank = false;
                objCFields.ask_in_document = false;
                objCFields.decimal_digit = 0;
                objCFields.is_applicable = false;
                objCFields.field_master_type = ABAttributeMasterType.None;
                listCustomFields.Add(objCFields);
            }

            return listCustomFields;
        }
	}
}
