/*
 * Answers permission and configuration questions for the server's API, each wrapped in an
 * ABServiceRetObject whose JSON payload carries the result. CheckForUserPermission decides whether
 * one action on one menu may proceed. It checks the user-permission profile first and then the
 * per-menu object-rights dictionary. GetObjectRights builds the full menu-by-right matrix that
 * such a dictionary describes, combining the same profile with the menu-rights rows stored for the
 * user and role. GetPasswordPolicy returns fixed password rules. Display_PrintConfiguration reads
 * a voucher type's print settings and digital-signature placements, and falls back to
 * getDefaultPrintConfig whenever data is missing or a step throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using ABGeneral;
using Integration;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static partial class FABConfigurationService
    {

        /// <summary>
        /// Reads only the is_admin flag of the cached user permission, with no menu or action
        /// context.
        /// </summary>
        internal static bool IsAdmin(APIExtendedData apiData)
        {
            return ServerStatic.GetUserPermission(apiData).is_admin;
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns on the first decision. Super admins and
        /// OnlySuperAdmin profiles pass at once, and so does any menu whose module is CommonMaster.
        /// A profile failure returns API_UserPermission_ErrID, while a failure against the
        /// object-rights dictionary returns API_OtherError.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject CheckForUserPermission(APIExtendedData apiData, AbMenuMaster master_type, AbDocumentRightBasedAction check_for_action)
        {
            // A super admin skips every later check, including the object-rights dictionary.
            if (apiData.is_super_admin)
                return new ABServiceRetObject(APIReturnCode.OK, "");
            else
            {
                AbIUserPermission user_permission = ServerStatic.GetUserPermission(apiData);
                // A missing profile is the only denial that happens before the module checks.
                if (user_permission == null)
                    return new ABServiceRetObject(APIReturnCode.API_UserPermission_ErrID, "User Permission Not Exist");
                if (user_permission.user_creation_type == AbUserCreationType.OnlySuperAdmin) // super admin check
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                else
                {
                    AbModules module_type = ABConvertBusiness.ToModuleType(master_type);
                    // CommonMaster menus pass before the module list is consulted, so they need no
                    // entry in allowed_transaction_modules.
                    if (module_type == AbModules.CommonMaster)
                        return new ABServiceRetObject(APIReturnCode.OK, "");
                    if (!user_permission.allowed_transaction_modules.Contains(module_type))
                        return new ABServiceRetObject(APIReturnCode.API_UserPermission_ErrID, "User Permission for " + module_type.ToString() + " module in transaction Not Exist");
                    // The workflow type is looked up from the enum's hash code, so Document and
                    // Master menus each get their own extra checks below. Other workflow types go
                    // straight to the object-rights stage.
                    AbMenuWorkFlowType menu_type = ABConvertBusiness.ToWorkFlowType(master_type.GetHashCode());

                    if (menu_type == AbMenuWorkFlowType.Document) // document 
                    {
                        // For document menus, every action, including Display-type actions, must
                        // appear in allowed_document_action.
                        if (!user_permission.allowed_document_action.Contains(check_for_action)) // check all document actions
                            return new ABServiceRetObject(APIReturnCode.API_UserPermission_ErrID, "User Permission for transaction " + check_for_action + " action Not Exist");
                    }
                    else if (menu_type == AbMenuWorkFlowType.Master)    // master
                    {
                        // For master menus, New and Edit depend only on the master_modification
                        // flag, not on allowed_document_action.
                        if (check_for_action == AbDocumentRightBasedAction.New || check_for_action == AbDocumentRightBasedAction.Edit)
                        {
                            if (!user_permission.master_modification)
                                return new ABServiceRetObject(APIReturnCode.API_UserPermission_ErrID, "User Permission for Master Modification does not exist");
                        }
                        // Delete and BulkDelete on a master menu still need their own entries in
                        // allowed_document_action, whatever the master_modification flag says.
                        if (check_for_action == AbDocumentRightBasedAction.Delete && !user_permission.allowed_document_action.Contains(AbDocumentRightBasedAction.Delete))
                            return new ABServiceRetObject(APIReturnCode.API_UserPermission_ErrID, "User Permission for Delete does not exist");
                        if (check_for_action == AbDocumentRightBasedAction.BulkDelete && !user_permission.allowed_document_action.Contains(AbDocumentRightBasedAction.BulkDelete))
                            return new ABServiceRetObject(APIReturnCode.API_UserPermission_ErrID, "User Permission for Bulk Delete does not exist");
                    }

                    // This dictionary maps each menu to its rights, in the same shape that
                    // GetObjectRights produces.
                    Dictionary<AbMenuMaster, Dictionary<ABRightTypeMaster, ABObjectRightInfo>> obj_rights_info = ServerStatic.GetObjectRights(apiData);
                    if (obj_rights_info != null) // if no dict, it means user_permission is not over-riden
                    {
                        // Once a dictionary exists, a menu absent from it is denied outright, even
                        // if the profile checks above passed.
                        if (!obj_rights_info.ContainsKey(master_type) )
                            return new ABServiceRetObject(APIReturnCode.API_OtherError, "User has no rights for Menu " + master_type.ToString());

                        // Documents_Display is the default, so any action not listed in the switch
                        // is checked as a display right.
                        ABMainRightTypeMaster main_right_type = ABMainRightTypeMaster.Documents_Display;
                        // Each action maps to its Documents_* main right, which ToRightType then
                        // turns into the concrete right for this menu. For example, Print on a
                        // master menu becomes Documents_Print and is converted for that menu type.
                        switch (check_for_action)
                        {
                            case AbDocumentRightBasedAction.Cancel:
                                main_right_type = ABMainRightTypeMaster.Documents_Cancel;
                                break;
                            case AbDocumentRightBasedAction.New:
                                main_right_type = ABMainRightTypeMaster.Documents_New;
                                break;
                            case AbDocumentRightBasedAction.Edit:
                                main_right_type = ABMainRightTypeMaster.Documents_Edit;
                                break;
                            case AbDocumentRightBasedAction.Delete:
                                main_right_type = ABMainRightTypeMaster.Documents_Delete;
                                break;
                            case AbDocumentRightBasedAction.Print:
                                main_right_type = ABMainRightTypeMaster.Documents_Print;
                                break;
                            case AbDocumentRightBasedAction.Export:
                                main_right_type = ABMainRightTypeMaster.Documents_Export;
                                break;
                            case AbDocumentRightBasedAction.Schedule:
                                main_right_type = ABMainRightTypeMaster.Documents_Schedule;
                                break;
                            case AbDocumentRightBasedAction.BulkDelete:
                                main_right_type = ABMainRightTypeMaster.Documents_BulkDelete;
                                break;
                        }

                        ABRightTypeMaster rightType = ABConvertBusiness.ToRightType(master_type, main_right_type);
                        // A right with no entry for the menu is denied; an entry that is present
                        // but not Allowed is denied with its stored reason appended.
                        if (!obj_rights_info[master_type].ContainsKey(rightType))
                            return new ABServiceRetObject(APIReturnCode.API_OtherError, "User has no rights for Menu " + master_type.ToString() + " and Right " + main_right_type.ToString());
                        else if (!obj_rights_info[master_type][rightType].Allowed)
                            return new ABServiceRetObject(APIReturnCode.API_OtherError, "User has no rights for Menu " + master_type.ToString() + " and Right " + main_right_type.ToString() + ", Reason: " + obj_rights_info[master_type][rightType].NotAllowedReason);
                    }
                    // Reached when the profile checks pass and either no dictionary exists or the
                    // mapped right is allowed.
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }
            }
        }


        /// <summary>
        /// Builds one ABObjectRightInfo per applicable menu and right pair and returns the list as
        /// JSON. Any missing company setup stops the method with an error before the matrix is
        /// built. Exceptions are logged and returned as API_OtherError with the method name
        /// prefixed.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject GetObjectRights(APIExtendedData apiData)
        {
            // Starts as an error object; the success path fills its JSON and passes it through
            // ReturnOK.
            ABGeneral.ABServiceRetObject rt = new ABServiceRetObject(APIReturnCode.API_OtherError, "Error");
            try
            {
                // Each setup below is required by GetObjectList, so a null one returns an error
                // naming that setup.
                ABGeneral.AbICompanyGeneralSetup general_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
                if (general_setup == null)
                    return new ABServiceRetObject(APIReturnCode.API_OtherError, "GeneralSetup is NULL");

                ABGeneral.AbIInventorySetup inventory_setup = ServerStatic.GetCompanyInventorySetup(apiData);
                if (inventory_setup == null)
                    return new ABServiceRetObject(APIReturnCode.API_OtherError, "InventorySetup is NULL");

                ABGeneral.AbIFinanceSetup finance_setup = ServerStatic.GetCompanyFinanceSetup(apiData);
                if (finance_setup == null)
                    return new ABServiceRetObject(APIReturnCode.API_OtherError, "FinanceSetup is NULL");

                ABGeneral.AbIHRPayrollOthers hr_payroll_others = ServerStatic.GetHRPayrollOthersSetup(apiData);
                if (hr_payroll_others == null)
                    return new ABServiceRetObject(APIReturnCode.API_OtherError, "HRPayrollOthersSetup is NULL");

                ABGeneral.AbICompanyBasicInformation basicSetup = ServerStatic.GetCompanyBasicSetup(apiData);
                if (basicSetup == null)
                    return new ABServiceRetObject(APIReturnCode.API_OtherError, "BasicSetup(Company Info) is NULL");


                // If Display_UserPermission does not return OK, this default-constructed profile
                // is used, and the switch then grants only what that default allows.
                AbIUserPermission userPermission = new AbIUserPermission();
                ABServiceRetObject UserPermission = Display_UserPermission(apiData, apiData.user_id, apiData.company_id);

                if (UserPermission.ReturnCode == APIReturnCode.OK)
                    userPermission = ABConvert.JsonToClass(typeof(AbIUserPermission), UserPermission.JsonDataTable) as AbIUserPermission;

                // The country flags from the company address decide which menus GetObjectList
                // includes.
                bool isMiddleEastCase = ABConvertBusiness.IsMiddleEastCase(basicSetup.address.country);
                bool isNepalCase = FABDataService.IsNepalCase(basicSetup.address.country);
                bool isGhanaCase = FABDataService.IsGhanaCase(basicSetup.address.country);
                bool isNigeriaCase = FABDataService.IsNigeriaCase(basicSetup.address.country);
                ABLicenseMode license_mode = offlineparameters.GetLicenseMode();
                Dictionary<AbMenuMaster, string> schedule_date_fields = new Dictionary<AbMenuMaster, string>();
                // The menu list depends on product type, the setups, the country flags, the
                // license mode, the permission profile and the custom reports, so the matrix
                // covers only the menus this company can show.
                List<AbMenuMaster> obj_list = ABConvertBusiness.GetObjectList(apiData.product_type, general_setup, inventory_setup, finance_setup, hr_payroll_others, 
                    isMiddleEastCase, isNepalCase, isGhanaCase, isNigeriaCase, license_mode, userPermission, AbUserDataRightBasedOn.All, FABReportService.DisplayCustomReport(apiData, 0), schedule_date_fields,
                    apiData.enterprise_id, basicSetup.address.country, apiData.is_super_admin);
                List<ABGeneral.ABObjectRightInfo> mnu_rights = new List<ABObjectRightInfo>();
                // Distinct removes enum members that share a value, so each right value is
                // evaluated only once per menu.
                Array rightTypeMasters = Enum.GetValues(typeof(ABRightTypeMaster)).Cast<ABRightTypeMaster>().Distinct().ToArray();
                // When false, the matrix comes only from the permission profile, and stored
                // menu-rights rows are not consulted.
                bool checkUserRights = false;
                DataSet objectRightsDs=null;
                string error=string.Empty;
                if (apiData.is_super_admin) // if super admin - skip the menu rights check
                {
                    checkUserRights = false;
                }
                else
                {
                    // Fetches the stored menu rights for this enterprise, company, user and role;
                    // super admins never reach this query.
                    objectRightsDs = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayUserMenuRights2, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(apiData.user_id)),
                    new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(apiData.user_role_id)));
                    // A query error stops the whole method rather than falling back to the
                    // profile.
                    if (!string.IsNullOrWhiteSpace(error))
                        return new ABServiceRetObject(APIReturnCode.API_OtherError, error);
                    // An empty or invalid result is treated as "not overridden": the profile alone
                    // decides, and a missing row does not deny anything.
                    if (AbValidateData.IsNotValidDataSet(objectRightsDs))
                    {
                        checkUserRights = false;
                    }
                    else
                        checkUserRights = true;

                }
                foreach (AbMenuMaster master_type in obj_list)
                {
                    AbMenuWorkFlowType menu_type = ABConvertBusiness.ToWorkFlowType(master_type.GetHashCode());
                    // Every right value is tried against every menu; the switch filters out the
                    // ones that do not fit the menu's workflow type.
                    foreach (ABRightTypeMaster right_type in rightTypeMasters)
                    {
                        bool allowed = false;
                        string not_allowed_reason = "";
                        switch (right_type)
                        {
                            // Common_MasterSkip is granted on every menu.
                            case ABRightTypeMaster.Common_MasterSkip:
                                allowed = true;
                                break;
                            case ABRightTypeMaster.Common_DataRight:
                                // Common_DataRight is added for every menu but is allowed only on
                                // Transaction menus.
                                allowed = menu_type == AbMenuWorkFlowType.Transaction;
                                break;
                            case ABRightTypeMaster.Master_New:
                                // The continue skips to the next right, so no entry is added for
                                // this pair. CheckForUserPermission then finds no key for it and
                                // denies the right.
                                if (menu_type != AbMenuWorkFlowType.Master) continue;
                                // All five Master_* rights, including Print and Import, depend
                                // only on the master_modification flag.
                                allowed = (menu_type == AbMenuWorkFlowType.Master && userPermission.master_modification);
                                if (!allowed && !userPermission.master_modification)
                                    not_allowed_reason = "User Permission Master Modification Not Allowed";
                                break;
                            case ABRightTypeMaster.Master_Edit:
                                if (menu_type != AbMenuWorkFlowType.Master) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Master && userPermission.master_modification);
                                if (!allowed && !userPermission.master_modification)
                                    not_allowed_reason = "User Permission Master Modification Not Allowed";
                                break;
                            case ABRightTypeMaster.Master_Delete:
                                if (menu_type != AbMenuWorkFlowType.Master) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Master && userPermission.master_modification);
                                if (!allowed && !userPermission.master_modification)
                                    not_allowed_reason = "User Permission Master Modification Not Allowed";
                                break;
                            case ABRightTypeMaster.Master_Print:
                                if (menu_type != AbMenuWorkFlowType.Master) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Master && userPermission.master_modification);
                                if (!allowed && !userPermission.master_modification)
                                    not_allowed_reason = "User Permission Master Modification Not Allowed";
                                break;
                            case ABRightTypeMaster.Master_Import:
                                if (menu_type != AbMenuWorkFlowType.Master) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Master && userPermission.master_modification);
                                if (!allowed && !userPermission.master_modification)
                                    not_allowed_reason = "User Permission Master Modification Not Allowed";
                                break;



                            case ABRightTypeMaster.Documents_New:
                                // Each Documents_* right applies only to Document menus and is
                                // allowed only if the matching action is in
                                // allowed_document_action.
                                if (menu_type != AbMenuWorkFlowType.Document) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Document && userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.New));
                                // The reason is set only when the profile lacks the action, so a
                                // right that is later refused by missing menu rights gets a
                                // different reason.
                                if (!allowed && !userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.New))
                                    not_allowed_reason = "User Permission Not Allowed Document Action New";
                                break;
                            case ABRightTypeMaster.Documents_Edit:
                                if (menu_type != AbMenuWorkFlowType.Document) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Document && userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.Edit));
                                if (!allowed && !userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.Edit))
                                    not_allowed_reason = "User Permission Not Allowed Document Action Edit";
                                break;
                            case ABRightTypeMaster.Documents_Delete:
                                if (menu_type != AbMenuWorkFlowType.Document) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Document && userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.Delete));
                                if (!allowed && !userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.Delete))
                                    not_allowed_reason = "User Permission Not Allowed Document Action Delete";
                                break;
                            case ABRightTypeMaster.Documents_Print:
                                if (menu_type != AbMenuWorkFlowType.Document) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Document && userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.Print));
                                if (!allowed && !userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.Print))
                                    not_allowed_reason = "User Permission Not Allowed Document Action Print";
                                break;
                            case ABRightTypeMaster.Documents_Export:
                                if (menu_type != AbMenuWorkFlowType.Document) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Document && userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.Export));
                                if (!allowed && !userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.Export))
                                    not_allowed_reason = "User Permission Not Allowed Document Action Export";
                                break;
                            case ABRightTypeMaster.Documents_Schedule:
                                if (menu_type != AbMenuWorkFlowType.Document) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Document && userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.Schedule));
                                if (!allowed && !userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.Schedule))
                                    not_allowed_reason = "User Permission Not Allowed Document Action Schedule";
                                break;
                            case ABRightTypeMaster.Documents_BulkDelete:
                                if (menu_type != AbMenuWorkFlowType.Document) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Document && userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.BulkDelete));
                                if (!allowed && !userPermission.allowed_document_action.Contains(AbDocumentRightBasedAction.BulkDelete))
                                    not_allowed_reason = "User Permission Not Allowed Document Action Bulk Delete";
                                break;




                            case ABRightTypeMaster.Report_Print:
                                // Report_* rights apply only to Report menus and check
                                // allowed_report_action rather than the document actions.
                                if (menu_type != AbMenuWorkFlowType.Report) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Report && userPermission.allowed_report_action.Contains(AbReportRightBasedAction.Print));
                                if (!allowed && !userPermission.allowed_report_action.Contains(AbReportRightBasedAction.Print))
                                    not_allowed_reason = "User Permission Not Allowed Report Action Print";
                                break;
                            case ABRightTypeMaster.Report_Export:
                                if (menu_type != AbMenuWorkFlowType.Report) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Report && userPermission.allowed_report_action.Contains(AbReportRightBasedAction.Export));
                                if (!allowed && !userPermission.allowed_report_action.Contains(AbReportRightBasedAction.Export))
                                    not_allowed_reason = "User Permission Not Allowed Report Action Export";
                                break;
                            case ABRightTypeMaster.Report_Schedule:
                                if (menu_type != AbMenuWorkFlowType.Report) continue;
                                allowed = (menu_type == AbMenuWorkFlowType.Report && userPermission.allowed_report_action.Contains(AbReportRightBasedAction.Schedule));
                                if (!allowed && !userPermission.allowed_report_action.Contains(AbReportRightBasedAction.Schedule))
                                    not_allowed_reason = "User Permission Not Allowed Report Action Schedule";
                                break;

                        }
                        // Stored rows can only take rights away: a right the profile already
                        // refused stays refused, and nothing is checked when checkUserRights is
                        // false.
                        if (allowed & checkUserRights)
                        {
                            // All four workflow types listed here are checked against the stored
                            // rows; any other type keeps its profile result.
                            if (menu_type == AbMenuWorkFlowType.Transaction || menu_type == AbMenuWorkFlowType.Master ||
                                menu_type == AbMenuWorkFlowType.Document || menu_type == AbMenuWorkFlowType.Report)
                            {

                                // The filter matches the menu and right by numeric value. For
                                // example, a menu with value 12 and right 3 becomes "menu_id = 12
                                // and right_type = 3", and at least one row must match.
                                DataRow[] objRightsRow = objectRightsDs.Tables[0].Select("menu_id = " + master_type.GetHashCode() + " and right_type = " + right_type.GetHashCode());
                                if (objRightsRow == null || objRightsRow.Length == 0)
                                {
                                        allowed = false;
                                        not_allowed_reason = "User Menu Rights Not Available";
                                }
                            }
                        }

                        // Every pair that was not skipped is recorded, allowed or not, so the
                        // client can show the reason next to a refused right.
                        mnu_rights.Add(new ABObjectRightInfo(master_type, right_type, allowed, not_allowed_reason));
                    }
                }
                // This entry is appended unconditionally after the loop, so the administrator
                // password change is allowed for every user, super admin or not.
                mnu_rights.Add(new ABObjectRightInfo(AbMenuMaster.AdministratorPasswordChange, ABRightTypeMaster.Common_DataRight, true, ""));
                rt.JsonDataTable = ABConvert.ClassToJson(mnu_rights);
                return AbGeneralFunction.ReturnOK(rt);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.API_OtherError, "API: GetObjectRights" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns fixed rules rather than reading a stored policy. JsonDataTableExtn carries a
        /// readable summary, which with these values is "Minimum 8 Character, 1 Numeric, 1 Special,
        /// 1 Upper ".
        /// </summary>
        internal static ABGeneral.ABServiceRetObject GetPasswordPolicy()
        {
            ABGeneral.ABServiceRetObject rt = new ABServiceRetObject(APIReturnCode.API_OtherError, "Error");
            try
            {
                ABPasswordPolicy pp = new ABPasswordPolicy();
                pp.minimum_character_allowed =8;
                pp.minimum_numeric_allowed =1;
                pp.minimum_special_symbol_allowed =1;
                pp.minimum_upper_case_allowed =1;
                rt.JsonDataTable = ABConvert.ClassToJson(pp);
                rt.JsonDataTableExtn = "Minimum " + pp.minimum_character_allowed + " Character, " + pp.minimum_numeric_allowed + " Numeric, " + pp.minimum_special_symbol_allowed +
                     " Special, " + pp.minimum_upper_case_allowed + " Upper ";
                return AbGeneralFunction.ReturnOK(rt);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.API_OtherError, "API: GetPasswordPolicy" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// The fallback print configuration has blank texts and links, an empty default format, one
        /// copy and every flag false. Display_PrintConfiguration returns it whenever no stored row
        /// is used.
        /// </summary>
        static AbIPrintConfiguration getDefaultPrintConfig()
        {
            return new AbIPrintConfiguration()
            {
                header_remark1 = "",
                header_remark2 = "",
                header_remark3 = "",
                footer_remark1 = "",
                footer_remark2 = "",
                footer_remark3 = "",
                default_format = new AbIIDValue("", ""),
                default_no_of_copies = 1,
                print_branch_address = false,
                print_branch_name = false,
                print_branch_logo = false,
                print_on_letter_head = false,
                skip_signature_section = false,
                skip_format_selection = false,
                print_document_attachment = false,
                term_condition1 = "",
                term_condition2 = "",
                term_condition3 = "",
                term_condition4 = "",
                term_condition5 = "",
                term_condition6 = "",
                bank_detail1 = "",
                bank_detail2 = "",
                bank_detail3 = "",
                bank_detail4 = "",
                bank_detail5 = "",
                payment_link1 = "",
                payment_link2 = ""
            };
        }

        /// <summary>
        /// Returns the print configuration for one voucher type, and it always returns OK. A query
        /// error, an empty set, a missing row or an exception all yield getDefaultPrintConfig
        /// instead. The caller may pass a preloaded ds, which is then searched without querying.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject Display_PrintConfiguration(APIExtendedData apiData, int voucher_type,DataSet ds)
        {
            ABServiceRetObject rt = new ABServiceRetObject((APIReturnCode.API_OtherError), "Error");
            try
            {
                string error = string.Empty;                
                // Only a null ds triggers the query; this condition is substituted into the query
                // text to limit it to this object_id.
                if (ds == null)
                {
                    string condition = "and object_id = " + voucher_type;
                    ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPrintConfiguration, out error,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, condition));
                    // A failed query is not reported to the caller, who receives the default
                    // configuration with OK.
                    if (!string.IsNullOrWhiteSpace(error)) // ignore error, send default print config
                    {
                        rt.JsonDataTable = ABConvert.ClassToJson(getDefaultPrintConfig());
                        return AbGeneralFunction.ReturnOK(rt);
                    }
                }
                // A null result from the query and an empty preloaded set both lead to the
                // default.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    rt.JsonDataTable = ABConvert.ClassToJson(getDefaultPrintConfig());
                    return AbGeneralFunction.ReturnOK(rt);
                }
                // The filter is applied again here because a preloaded ds may contain rows for
                // several voucher types; only the first matching row is used.
                DataRow[] rtDR = ds.Tables[0].Select("object_id = " + voucher_type);
                if (rtDR == null || rtDR.Length == 0)
                {
                    rt.JsonDataTable = ABConvert.ClassToJson(getDefaultPrintConfig());
                    return AbGeneralFunction.ReturnOK(rt);
                }
                DataRow rtRow = rtDR[0];
                AbIPrintConfiguration eCon = new AbIPrintConfiguration();
                eCon.header_remark1 = ABConvert.ToString(rtRow["header_remark1"]);
                eCon.header_remark2 = ABConvert.ToString(rtRow["header_remark2"]);
                eCon.header_remark3 = ABConvert.ToString(rtRow["header_remark3"]);
                eCon.footer_remark1 = ABConvert.ToString(rtRow["footer_remark1"]);
                eCon.footer_remark2 = ABConvert.ToString(rtRow["footer_remark2"]);
                eCon.footer_remark3 = ABConvert.ToString(rtRow["footer_remark3"]);
                // The format id is used as both the id and the value, so no format name is
                // resolved here.
                eCon.default_format = new AbIIDValue(rtRow["default_format_id"], rtRow["default_format_id"]);
                eCon.default_no_of_copies = ABConvert.ToInt32(rtRow["default_no_of_copies"]);
                eCon.print_branch_address = ABConvert.ToBoolean(rtRow["print_branch_address"]);
                eCon.print_branch_name = ABConvert.ToBoolean(rtRow["print_branch_name"]);
                eCon.print_branch_logo = ABConvert.ToBoolean(rtRow["print_branch_logo"]);
                eCon.skip_signature_section = ABConvert.ToBoolean(rtRow["skip_signature_section"]);
                eCon.skip_format_selection = ABConvert.ToBoolean(rtRow["skip_format_selection"]);
                eCon.print_on_letter_head = ABConvert.ToBoolean(rtRow["print_on_letter_head"]);
                eCon.print_document_attachment = ABConvert.ToBoolean(rtRow["print_document_attachment"]);
                eCon.term_condition1 = ABConvert.ToString(rtRow["term_condition1"]);
                eCon.term_condition2 = ABConvert.ToString(rtRow["term_condition2"]);
                eCon.term_condition3 = ABConvert.ToString(rtRow["term_condition3"]);
                eCon.term_condition4 = ABConvert.ToString(rtRow["term_condition4"]);
                eCon.term_condition5 = ABConvert.ToString(rtRow["term_condition5"]);
                eCon.term_condition6 = ABConvert.ToString(rtRow["term_condition6"]);
                eCon.bank_detail1 = ABConvert.ToString(rtRow["bank_detail1"]);
                eCon.bank_detail2 = ABConvert.ToString(rtRow["bank_detail2"]);
                eCon.bank_detail3 = ABConvert.ToString(rtRow["bank_detail3"]);
                eCon.bank_detail4 = ABConvert.ToString(rtRow["bank_detail4"]);
                eCon.bank_detail5 = ABConvert.ToString(rtRow["bank_detail5"]);
                eCon.payment_link1 = ABConvert.ToString(rtRow["payment_link1"]);
                eCon.payment_link2 = ABConvert.ToString(rtRow["payment_link2"]);
                
                // The digital-signature setting on the company setup decides whether placement
                // rows are added below.
                ABGeneral.AbICompanyGeneralSetup General_setup = ServerStatic.GetCompanyGeneralSetup(apiData);

                // With ABDigitalSignature.None, digi_sign_mapping is left as AbIPrintConfiguration
                // constructs it.
                if(General_setup.digital_signature_required != ABDigitalSignature.None)
                {
                    // The mapping rows are read for this enterprise, company and voucher type. The
                    // ids are escaped with MySqlHelper.EscapeString and placed in quotes, and
                    // voucher_type is an int inserted directly.
                    string sql = "select m.format_id, f.name as format_name, m.xlocation, m.ylocation, m.d_height, m.d_width " +
                        " from con_print_configuration_digi_sign m " +
                        " left outer join ab_print_format f on f.id = m.format_id " +
                        " where m.enterprise_id = '" + MySqlHelper.EscapeString(ABConvert.ToString(apiData.enterprise_id)) + "' and m.company_id = '" + MySqlHelper.EscapeString(ABConvert.ToString(apiData.company_id)) + "' and m.object_id = " + voucher_type;
                    

                    // A query error here is not checked; an invalid result simply skips the
                    // mappings.
                    DataSet digiSignMapping = FABDataService.GetMisc(apiData, sql, DatabaseType.Online, out error);
                    if (AbValidateData.IsNotValidDataSet(digiSignMapping) == false)
                    {
                        // Format names missing from the online join are looked up in the static
                        // ab_print_format table for this voucher type. This lookup runs once,
                        // before the loop.
                        DataSet digiSignStaticFormat = FABDataService.GetMisc(null, "select id, name from ab_print_format where vtype = " + voucher_type, DatabaseType.Static, out error);
                        foreach (DataRow row in digiSignMapping.Tables[0].Rows)
                        {
                            var item = new AbIPrintConfigDigiSignMapping();
                            string name = ABConvert.ToString(row["format_name"]);
                            // The static lookup is used only when the join gave no name; if it
                            // also finds nothing, the name stays empty.
                            if(string.IsNullOrWhiteSpace(name) && digiSignStaticFormat != null)
                            {
                                DataRow[] dRow = digiSignStaticFormat.Tables[0].Select("id = '" + ABConvert.ToString(row["format_id"]) + "'");
                                if(dRow != null && dRow.Length > 0)
                                {
                                    name = ABConvert.ToString(dRow[0]["name"]);
                                }
                            }
                            // Each mapping row becomes one placement holding the format id and
                            // name, x and y location, height and width.
                            item.format.SetValue(ABConvert.ToString(row["format_id"]), name);
                            item.xlocation = ABConvert.ToInt32(row["xlocation"]);
                            item.ylocation = ABConvert.ToInt32(row["ylocation"]);
                            item.height= ABConvert.ToInt32(row["d_height"]);
                            item.width = ABConvert.ToInt32(row["d_width"]);
                            eCon.digi_sign_mapping.Add(item);
                        }
                    }
                }
                

                // The resulting configuration combines the stored row with any signature
                // placements.
                rt.JsonDataTable = ABConvert.ClassToJson(eCon);
                return AbGeneralFunction.ReturnOK(rt);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the setup or signature lookups, is logged and
                // answered with the default configuration and OK rather than an error code.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                rt.JsonDataTable = ABConvert.ClassToJson(getDefaultPrintConfig());
                return AbGeneralFunction.ReturnOK(rt);
            }
        }

    }
}
