/*
 * Turns a user's permission settings into a batch of database write entries, one settings row plus
 * one row per allowed action for each target company, appended to the caller's lstSetData list.
 * The method only queues these entries; it does not run them, and the caller owns and executes the
 * list. Before queuing, the user's role can overwrite the submitted flags and action lists. In
 * edit mode it first queues a delete of action rows, scoped by the companies the user is mapped to
 * outside the edited one. After queuing, it clears the cached permissions and object rights for
 * each valid company.
 */
using System;
using ABGeneral;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;


using RestSharp;
using System.Data.SqlClient;


namespace ABServer
{
    static partial class FABConfigurationService
    {
        /// <summary>
        /// In new mode the rows go to every company in company_id_list; in edit mode only
        /// edit_company_id is used. Entries are appended to lstSetData in order: the optional
        /// delete first, then a settings row and its action rows for each company. On any early
        /// failure return, entries already appended stay in the list.
        /// </summary>
        internal static ABServiceRetObject SaveUserPermission(bool is_new_mode, APIExtendedData apiData, string enterprise_id, List<string> company_id_list, string edit_company_id,
            string user_id, AbIUserPermission user_permission, List<SetDataInfo> lstSetData)
        {
            // Checked before anything is touched, so an expired subscription queues nothing and
            // changes no input.
            if (FABDataService.IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }

            if (!is_new_mode)
            {
                // In edit mode any passed list is discarded and replaced by the single edited
                // company.
                company_id_list = new List<string> { edit_company_id };
            }

            if (company_id_list == null || company_id_list.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.CriticalError, "company_id_list");
            }

            // Runs before the role branches below, so any role-specific overrides win over the
            // defaults it sets.
            user_permission.SetDefaultValuesAndCleanData();

            string company_id_list_str = string.Empty;

            foreach (string com in company_id_list)
            {
                company_id_list_str += "'" + EscapeSqlValue(com) + "',";
            }

            // Drops the trailing comma; the check above guarantees at least one entry, e.g.
            // ["a","b"] builds "'a','b'," and becomes "'a','b'".
            company_id_list_str = company_id_list_str.Remove(company_id_list_str.Length - 1);

            if (!is_new_mode)
            {
                string strErrorMsg = "";
                // Finds the companies this user is mapped to other than the one being edited, read
                // from the Static database rather than the Online one the writes target.
                var leftOutCompanies = FABDataService.GetMisc(null, "select company_id  from ent_user_company_mapping " +
                                                                    " where user_id = '" + EscapeSqlValue(user_id) + "' and company_id not in ("
                                                                    + company_id_list_str + ")", DatabaseType.Static, out strErrorMsg);

                if (!string.IsNullOrEmpty(strErrorMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.CriticalError, strErrorMsg);
                }

                // The string is rebuilt from the query result, so the delete below is given the
                // other mapped companies, not the edited one.
                company_id_list_str = "";

                if (!AbValidateData.IsNotValidDataSet(leftOutCompanies))
                {
                    foreach (DataRow row in leftOutCompanies.Tables[0].Rows)
                    {
                        company_id_list_str += "'" + EscapeSqlValue(ABConvert.ToString(row["company_id"])) + "',";
                    }
                    company_id_list_str = company_id_list_str.Remove(company_id_list_str.Length - 1);
                }

                if (company_id_list_str == "")
                {
                    // Keeps the replaced text a quoted value even when the user has no other
                    // mapped companies.
                    company_id_list_str = "'" + Guid.Empty + "'";
                }

                // Appended before any settings rows, so when the list runs in order this delete
                // comes ahead of the new action rows.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteUserAction, new QueryParamML[]{
                                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, user_id),
                                new QueryParamML(ParamTypeML.ReplaceInQuery,company_id_list_str)}));
            }



            // Five buckets of integer action codes, one per action type; each code later becomes
            // one row per company, and a bucket left empty produces no rows.
            Dictionary<UserActionType, List<int>> dict_action = new Dictionary<UserActionType, List<int>>();
            dict_action.Add(UserActionType.TransactionRights, new List<int>());
            dict_action.Add(UserActionType.ReportRights, new List<int>());
            dict_action.Add(UserActionType.DashboardList, new List<int>());
            dict_action.Add(UserActionType.DocumentRightBasedAction, new List<int>());
            dict_action.Add(UserActionType.ReportRightBasedAction, new List<int>());

            // Administrators ignore the submitted action lists: they get every module as
            // transaction and report rights and every document and report action, but no dashboard
            // entries.
            if (user_permission.user_creation_type == AbUserCreationType.Administrator)
            {
                user_permission.SetAsAdministrator();

                // Distinct removes repeated enum values, and GetHashCode on an enum yields its
                // underlying integer, which is the stored code.
                foreach (AbModules enu in Enum.GetValues(typeof(AbModules)).Cast<AbModules>().Distinct())
                {
                    dict_action[UserActionType.TransactionRights].Add(enu.GetHashCode());

                }

                foreach (AbDocumentRightBasedAction enu in Enum.GetValues(typeof(AbDocumentRightBasedAction)).Cast<AbDocumentRightBasedAction>().Distinct())
                {
                    dict_action[UserActionType.DocumentRightBasedAction].Add(enu.GetHashCode());
                }

                foreach (AbModules enu in Enum.GetValues(typeof(AbModules)).Cast<AbModules>().Distinct())
                {
                    dict_action[UserActionType.ReportRights].Add(enu.GetHashCode());
                }

                foreach (AbReportRightBasedAction enu in Enum.GetValues(typeof(AbReportRightBasedAction)).AsQueryable())
                {
                    dict_action[UserActionType.ReportRightBasedAction].Add(enu.GetHashCode());
                }

            }
            else if (user_permission.user_creation_type == AbUserCreationType.Accountant)
            {
                // Accountants have all these limits and flags reset, including every disallow
                // flag, so the three-way access check below never stops an accountant.
                user_permission.allow_backdays = 0;
                user_permission.allow_backdays_view = 0;
                user_permission.allow_postdays = 0;
                user_permission.auto_logout_timer = 0;
                user_permission.is_admin = false;
                user_permission.multiple_financial_period = false;
                user_permission.access_main_dashboard = false;
                user_permission.access_opening_transaction = false;
                user_permission.master_modification = false;
                user_permission.allow_change_in_sales_rate = false;
                user_permission.allow_voucher_configuration = false;
                user_permission.allow_change_in_sales_discount = false;
                user_permission.disallow_desktop_access = false;
                user_permission.disallow_web_access = false;
                user_permission.disallow_mobile_access = false;
                user_permission.disallow_ui_config = false;
                user_permission.disallow_widget = false;
                user_permission.allow_digital_signature = false;

                // Accountants get these three dashboards, every module as a report right and every
                // report action, but no transaction rights or document actions.
                dict_action[UserActionType.DashboardList].Add(AbMenuMaster.DashAccounting.GetHashCode());
                dict_action[UserActionType.DashboardList].Add(AbMenuMaster.DashReport.GetHashCode());
                dict_action[UserActionType.DashboardList].Add(AbMenuMaster.DashTextbook.GetHashCode());
                foreach (AbModules enu in Enum.GetValues(typeof(AbModules)).Cast<AbModules>().Distinct())
                {
                    dict_action[UserActionType.ReportRights].Add(enu.GetHashCode());
                }

                foreach (AbReportRightBasedAction enu in Enum.GetValues(typeof(AbReportRightBasedAction)).AsQueryable())
                {
                    dict_action[UserActionType.ReportRightBasedAction].Add(enu.GetHashCode());
                }

            }
            else
            {
                // Other user types keep exactly the lists submitted in user_permission.
                foreach (AbModules enu in user_permission.allowed_transaction_modules)
                {
                    dict_action[UserActionType.TransactionRights].Add(enu.GetHashCode());

                }

                foreach (AbModules enu in user_permission.allowed_report_modules)
                {
                    dict_action[UserActionType.ReportRights].Add(enu.GetHashCode());
                }

                foreach (AbMenuMaster enu in user_permission.allowed_dashboard_modules)
                {
                    dict_action[UserActionType.DashboardList].Add(enu.GetHashCode());
                }

                foreach (AbDocumentRightBasedAction enu in user_permission.allowed_document_action)
                {
                    dict_action[UserActionType.DocumentRightBasedAction].Add(enu.GetHashCode());
                }

                foreach (AbReportRightBasedAction enu in user_permission.allowed_report_action)
                {
                    dict_action[UserActionType.ReportRightBasedAction].Add(enu.GetHashCode());
                }

            }

            // Evaluated after the role overrides, so it sees the final flags. In edit mode the
            // delete entry is already in lstSetData when this returns.
            if (user_permission.disallow_desktop_access && user_permission.disallow_web_access &&
                    user_permission.disallow_mobile_access)
            {
                return new ABServiceRetObject(APIReturnCode.Failed, "Disallow in Desktop, Web and Mobile. Cannot save");
            }

            foreach (string comm in company_id_list)
            {
                // Entries that are not valid GUIDs are skipped silently: they get no rows here and
                // no cache reset below.
                if (AbValidateData.IsValidGUID(comm))
                {
                    string _backdays = "";

                    // Encodes the allowed weekdays as the digits of their indexes, looking only at
                    // the first seven entries; e.g. [true,false,true,false,false,false,true] gives
                    // "026". A null list gives an empty string.
                    if (user_permission.allowed_weekdays != null)
                        for (int i = 0; i < user_permission.allowed_weekdays.Count; i++)
                        {
                            if (i > 6)
                                break;
                            if (user_permission.allowed_weekdays[i])
                            {
                                _backdays += i.ToString();
                            }
                        }

                    // Both limits are capped at BackPostDaysRights(), and the capped value is
                    // written back onto user_permission, so it stays changed after this call.
                    // allow_backdays_view is not capped.
                    if (user_permission.allow_backdays > ABConvertBusiness.BackPostDaysRights())
                        user_permission.allow_backdays = ABConvertBusiness.BackPostDaysRights();

                    if (user_permission.allow_postdays > ABConvertBusiness.BackPostDaysRights())
                        user_permission.allow_postdays = ABConvertBusiness.BackPostDaysRights();

                    // The parameter order must match the UserPermission_others query. Booleans are
                    // sent as 1 or 0 and enums as their integer values, and each company's row
                    // gets a new id and the current time.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UserPermission_others, new QueryParamML[]{
                                    new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                    new QueryParamML(ParamTypeML.Guid, user_id),
                                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                    new QueryParamML(ParamTypeML.Guid, comm),
                                    new QueryParamML(ParamTypeML.Int, user_permission.allow_backdays),
                                    new QueryParamML(ParamTypeML.Int, user_permission.allow_postdays),
                                    new QueryParamML(ParamTypeML.Int,(user_permission.is_admin? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int, (user_permission.multiple_financial_period? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int, (user_permission.access_main_dashboard? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int, (user_permission.access_opening_transaction? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int, (user_permission.master_modification? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int, (user_permission.user_creation_type).GetHashCode()),
                                    new QueryParamML(ParamTypeML.Int,(user_permission.allow_change_in_sales_rate? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int, (user_permission.access_type).GetHashCode()),
                                    new QueryParamML(ParamTypeML.Int, (user_permission.allow_change_in_sales_discount? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int,(user_permission.mobile_dashboard_type).GetHashCode()),
                                    new QueryParamML(ParamTypeML.Int, (user_permission.restrict_for_timing? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int, user_permission.allowed_from_hour),
                                    new QueryParamML(ParamTypeML.Int, user_permission.allowed_upto_hour),
                                    new QueryParamML(ParamTypeML.String, _backdays),
                                    new QueryParamML(ParamTypeML.Int,(user_permission.allow_voucher_configuration? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int,(user_permission.disallow_desktop_access? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int,(user_permission.disallow_web_access? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Int,(user_permission.disallow_mobile_access? 1 : 0)),
                                    new QueryParamML(ParamTypeML.Guid, user_permission.user_role.id),
                                    new QueryParamML(ParamTypeML.Int,(user_permission.allow_digital_signature? 1 : 0)),
                                     new QueryParamML(ParamTypeML.Int,(user_permission.disallow_ui_config? 1 : 0)),
                                     new QueryParamML(ParamTypeML.Int,(user_permission.disallow_widget? 1 : 0)),
                                     new QueryParamML(ParamTypeML.Int,(user_permission.allow_backdays_view)),
                                      new QueryParamML(ParamTypeML.Int,user_permission.auto_logout_timer)}));

                    // Writes one row per action code per type for this company; e.g. two companies
                    // with three dashboard codes each give six dashboard rows in total.
                    foreach (UserActionType type in dict_action.Keys)
                    {
                        foreach (int action in dict_action[type])
                        {
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.MstAddNewSubscribingUser_UserAction, new QueryParamML[]{
                                new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, comm),
                                new QueryParamML(ParamTypeML.Guid, user_id),
                                new QueryParamML(ParamTypeML.Int, type.GetHashCode()),
                                new QueryParamML(ParamTypeML.Int, action)}));
                        }
                    }

                }
            }

            // Runs only after every company has been queued, and only for the same valid-GUID
            // companies.
            foreach (string comm in company_id_list)
            {
                if (AbValidateData.IsValidGUID(comm))
                {
                    ServerStatic.ResetUserPermission(comm, user_id);
                    ServerStatic.ResetObjectRights(comm, user_id);
                }
            }
            // Success carries an empty message.
            return new ABServiceRetObject(APIReturnCode.Success, "");

        }

        /// <summary>
        /// Doubles backslashes and single quotes so a value can sit inside single-quoted SQL text;
        /// e.g. O'Ne\il becomes O''Ne\\il. A null input is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
