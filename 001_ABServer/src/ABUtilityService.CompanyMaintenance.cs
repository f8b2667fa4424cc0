/*
 * Exposes service endpoints for company maintenance and general utilities: bulk generic email,
 * company delete, backup and restore, forgot-password OTP and password change, voucher and master
 * code lookups, menu linkage, database compaction, favourite menus, holidays and UI crash reports.
 * Most endpoints first call APIExtendedData.GetExtendedData with a prepared GenericError result,
 * and return that object unchanged when it yields null. The maintenance endpoints build enterprise
 * and company connection strings for the active data mode (Access files or SQL) and hand them to
 * DataMaintenance. Reads go through DataAccess.GetData, which reports query failure through an out
 * message rather than an exception, and writes queue SetDataInfo entries for DataAccess.SetData.
 * Methods with a try block log exceptions through ABLogger and convert them to GenericError
 * results carrying the exception text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABGeneral;
using System.Data;
using Newtonsoft.Json;
using System.Reflection;
using System.IO;
using Microsoft.Office.Interop.Access.Dao;
using System.Runtime.InteropServices;

namespace ABServer
{
    public partial class ABUtilityService : IABUtilityService
    {
        /// <summary>
        /// Sends each entry of email_list as a separate generic mail, in list order. If any send
        /// throws, the loop stops at that point. Entries already sent stay sent, later ones are
        /// skipped, and the caller gets GenericError with the exception text.
        /// </summary>
        public ABGeneral.ABServiceRetObject SendGenericEmail(List<ABGeneral.ABEmailInfo> email_list)
        {
            // Input Parameter
            if ((email_list == null) || (email_list.Count <= 0))
            {
                // A null or empty list is rejected before extended data is read, so nothing is
                // sent and no context is needed.
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : email_list");
            }

            // The result starts as GenericError so that an early return on missing extended data
            // reports failure. It is switched to OK only after the loop completes.
            ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");
            try
            {
                // Check Extended Data
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
                if (ext_data == null)
                {
                    return ret_val;
                }
                // Send Email
                foreach (ABEmailInfo email_info in email_list)
                {
                    // Each entry gets its own MailDetail with the mail type fixed to Generic. Only
                    // the display name, recipient, subject, message and attachment list are copied
                    // from the input.
                    MailDetail mdetail = new MailDetail();
                    mdetail.emailfromDisplayName = email_info.from_display_name;
                    mdetail.emailAddressTo = email_info.email_address_to;
                    mdetail.mailtype = mailtypes.Generic;
                    mdetail.strSubject = email_info.subject;
                    mdetail.strMessage = email_info.message;
                    mdetail.lstAttachmentData = email_info.attachment_list;

                    ABEmailUtility.SendGenericMail(ext_data, mdetail);
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, ex.Message);
            }

            // This is reached only when every SendGenericMail call returned without throwing.
            ret_val.ReturnCode = APIReturnCode.OK;
            return ret_val;
        }

        /// <summary>
        /// Deletes a company by resolving both connection strings for the current data mode and
        /// passing them, with company_id and user_id, to DataMaintenance.DeleteCompany. That call's
        /// result is returned as is. Neither id is checked here.
        /// </summary>
        public ABGeneral.ABServiceRetObject DeleteCompany(string company_id, string user_id)
        {
            ABGeneral.ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");
            try
            {
                // Check Extended Data
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
                if (ext_data == null)
                {
                    return ret_val;
                }

                bool data_access_is_sql = false;
                string enterprise_connectstring = string.Empty;
                string company_connectstring = string.Empty;
                // In Access mode the company connection is built from ext_data.offline_db_name. In
                // SQL mode it is built from ext_data.db_name.
                if (ABGeneral.offlineparameters.isMDBDataModeforService())
                {
                    data_access_is_sql = false;

                    enterprise_connectstring = DataAccessMDB.GetConnectionString("enterprise");
                    company_connectstring = DataAccessMDB.GetConnectionString(ext_data.offline_db_name);
                }
                else
                {
                    data_access_is_sql = true;
                    // The enterprise connection uses the Static database type and the company
                    // connection uses the Online type. Both are requested with
                    // ReadWriteMode.ReadOnly.
                    enterprise_connectstring = DataAccess.GetConnectionString(DatabaseType.Static, "enterprise", ReadWriteMode.ReadOnly);
                    company_connectstring = DataAccess.GetConnectionString(DatabaseType.Online, ext_data.db_name, ReadWriteMode.ReadOnly);
                }

                // data_access_is_sql tells DataMaintenance which kind of connection strings it
                // received. It must match the branch that built them.
                return DataMaintenance.DeleteCompany(company_id, user_id, enterprise_connectstring, company_connectstring, data_access_is_sql);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, ex.Message);
            }
        }

        /// <summary>
        /// Restores a company from script lines through DataMaintenance.RestoreCompanyScript. The
        /// enterprise and user ids come from the caller's extended data, not from parameters.
        /// db_type and binary_data are forwarded unchanged.
        /// </summary>
        public ABGeneral.ABServiceRetObject RestoreCompanyScript(string company_id, string[] script_lines, DatabaseType db_type, bool binary_data)
        {
            ABGeneral.ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");
            try
            {
                // Check Extended Data
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
                if (ext_data == null)
                {
                    return ret_val;
                }

                bool data_access_is_sql = false;
                string enterprise_connectstring = string.Empty;
                string company_connectstring = string.Empty;
                // This is the same mode switch as in DeleteCompany, except that the Access company
                // file here is named by db_name.
                if (ABGeneral.offlineparameters.isMDBDataModeforService())
                {
                    data_access_is_sql = false;

                    enterprise_connectstring = DataAccessMDB.GetConnectionString("enterprise");
                    company_connectstring = DataAccessMDB.GetConnectionString(ext_data.db_name);
                }
                else
                {
                    data_access_is_sql = true;
                    enterprise_connectstring = DataAccess.GetConnectionString(DatabaseType.Static, "enterprise", ReadWriteMode.ReadOnly);
                    company_connectstring = DataAccess.GetConnectionString(DatabaseType.Online, ext_data.db_name, ReadWriteMode.ReadOnly);
                }

                // The callee's result, including its return code and any payload, is handed back
                // without inspection.
                return DataMaintenance.RestoreCompanyScript(ext_data.enterprise_id, company_id, ext_data.user_id, enterprise_connectstring, company_connectstring, data_access_is_sql, script_lines, db_type, binary_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, ex.Message);
            }
        }

        /// <summary>
        /// Builds a backup script for company_id through DataMaintenance. data_access_is_sql
        /// describes where the data is read from, while for_sql and key are separate inputs passed
        /// alongside it.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetCompanyBackupScript(string company_id, bool for_sql, string key)
        {
            ABGeneral.ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");
            try
            {
                // Check Extended Data
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
                if (ext_data == null)
                {
                    return ret_val;
                }

                bool data_access_is_sql = false;
                string enterprise_connectstring = string.Empty;
                string company_connectstring = string.Empty;
                if (ABGeneral.offlineparameters.isMDBDataModeforService())
                {
                    data_access_is_sql = false;

                    enterprise_connectstring = DataAccessMDB.GetConnectionString("enterprise");
                    company_connectstring = DataAccessMDB.GetConnectionString(ext_data.db_name);
                }
                else
                {
                    data_access_is_sql = true;
                    enterprise_connectstring = DataAccess.GetConnectionString(DatabaseType.Static, "enterprise", ReadWriteMode.ReadOnly);
                    company_connectstring = DataAccess.GetConnectionString(DatabaseType.Online, ext_data.db_name, ReadWriteMode.ReadOnly);
                }

                // The script comes back inside the callee's result object, which this method
                // returns directly.
                return DataMaintenance.GetCompanyBackupScript(company_id, enterprise_connectstring, company_connectstring, data_access_is_sql, for_sql, key);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, ex.Message);
            }
        }

        /// <summary>
        /// Builds an enterprise backup script for the enterprise_id parameter. The company
        /// connection string is still built from the caller's own db_name and passed along.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetEnterpriseBackupScript(string enterprise_id, bool for_sql, string key)
        {
            ABGeneral.ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");
            try
            {
                // Check Extended Data
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
                if (ext_data == null)
                {
                    return ret_val;
                }

                bool data_access_is_sql = false;
                string enterprise_connectstring = string.Empty;
                string company_connectstring = string.Empty;
                if (ABGeneral.offlineparameters.isMDBDataModeforService())
                {
                    data_access_is_sql = false;

                    enterprise_connectstring = DataAccessMDB.GetConnectionString("enterprise");
                    company_connectstring = DataAccessMDB.GetConnectionString(ext_data.db_name);
                }
                else
                {
                    data_access_is_sql = true;
                    enterprise_connectstring = DataAccess.GetConnectionString(DatabaseType.Static, "enterprise", ReadWriteMode.ReadOnly);
                    company_connectstring = DataAccess.GetConnectionString(DatabaseType.Online, ext_data.db_name, ReadWriteMode.ReadOnly);
                }

                // Like the company variant, this returns the DataMaintenance result unchanged.
                // Exceptions are caught below.
                return DataMaintenance.GetEnterpriseBackupScript(enterprise_id, enterprise_connectstring, company_connectstring, data_access_is_sql, for_sql, key);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, ex.Message);
            }
        }

        /// <summary>
        /// Looks the login up in the Static database and generates one OTP. It sends the OTP by SMS
        /// when a usable phone number exists, and always by email. It then returns the OTP with the
        /// enterprise and user ids as encrypted JSON in JsonDataTable. No extended data is read;
        /// GetData and the send helpers receive null in its place.
        /// </summary>
        public ABGeneral.ABServiceRetObject SendForgotPasswordOTP(string login_id)
        {
            ABGeneral.ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");
            try
            {
                // Start of GetData
                string query_return_msg = string.Empty;
                // The login is matched through the VerifyLoginUser query with login_id as a string
                // parameter. A failing query fills query_return_msg instead of throwing.
                DataSet ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.VerifyLoginUser, out query_return_msg,
                    new QueryParamML(ParamTypeML.String, login_id)
                    );
                if (!string.IsNullOrWhiteSpace(query_return_msg))
                {
                    // A non-blank query message means the lookup failed. It is returned as
                    // GenericError and nothing is sent.
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, query_return_msg);
                }

                // An unknown login returns ValidationFailedloginCode with "Invalid Login ID"
                // before any OTP is generated or sent.
                if (ds.IsEmptyDataSet())
                {
                    ret_val.ReturnCode = APIReturnCode.ValidationFailedloginCode;
                    ret_val.Message = "Invalid Login ID";
                    return ret_val;
                }
                // END GetData

                DataRow dr = ds.Tables[0].Rows[0];

                // One OTP is generated per call and reused in the SMS, the email and the encrypted
                // payload.
                string otp = FABUtilityService.GenerateOTP();

                #region Send SMS
                // SMS is Optional ( If phone no is avaliable)
                if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["phone_no"])) && (ABConvert.ToString(dr["phone_no"]).Length >= 10))
                {
                    // The SMS branch runs only when phone_no converts to a non-blank string of at
                    // least 10 characters. For example, "98765" has 5 characters, so the SMS is
                    // skipped while the email is still sent. GetSMSString fills sms_lang_code
                    // through its out parameter, which is then passed to SendGenericSMS.
                    string sms_lang_code = "";
                    string sms_text = ABEmailUtility.GetSMSString(ABSMSType.ForgotPasswordOTP, out sms_lang_code, otp);
                    ABEmailUtility.SendGenericSMS(null, ABConvert.ToString(dr["phone_no"]), sms_text, ABMessageType.PartnerNotification, sms_lang_code, true);
                }
                #endregion END SMS

                #region Send Email
                // Start of Email
                MailDetail mdetail = new MailDetail();
                // The email goes to the row's email_id with mail type ForgotPasswordLoginId and
                // the OTP as the message. The row's id is passed as the third argument to
                // SendEmail.
                mdetail.emailAddressTo = ABConvert.ToString(dr["email_id"]);
                mdetail.mailtype = mailtypes.ForgotPasswordLoginId;
                mdetail.strMessage = otp;
                // Send Email
                ABEmailUtility.SendEmail(null, mdetail, ABConvert.ToString(dr["id"]));
                // END Email
                #endregion END Email

                #region Set Json Data Table
                string encrypted_text = ABConvert.EncryptWebRequest(ABConvert.ClassToJson(new ABGeneral.ABForgotPasswordInfo()
                {
                    old_password = string.Empty,
                    otp = otp,
                    enterprise_id = ABConvert.ToString(dr["enterprise_id"]),
                    user_id = ABConvert.ToString(dr["id"])
                }));
                // The payload holds an empty old_password, the OTP, and the enterprise and user
                // ids from the looked-up row. It is serialised to JSON and then passed through
                // EncryptWebRequest before being stored.
                ret_val.JsonDataTable = encrypted_text;
                #endregion END Set Json Data Table
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, ex.Message);
            }
            // OK is set only when the lookup, both sends and the encryption all completed without
            // throwing.
            ret_val.ReturnCode = APIReturnCode.OK;
            return ret_val;
        }

        /// <summary>
        /// Thin pass-through: the policy check's result is returned unchanged.
        /// </summary>
        public ABGeneral.ABServiceRetObject ValidatePasswordPolicy(string password)
        {
            return FABUtilityService.ValidatePasswordPolicy(password);
        }

        /// <summary>
        /// Validates the inputs and the password policy, then writes one SaveUserPassword entry to
        /// the Static database. The ids come from parameters, not extended data, and are only
        /// checked for null, so empty strings reach the query.
        /// </summary>
        public ABGeneral.ABServiceRetObject ChangePassword(string enterprise_id, string user_id, string new_password)
        {
            //Input Parameter
            if (enterprise_id == null)
            {
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : enterprise_id");
            }
            if (user_id == null)
            {
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : user_id");
            }
            //Input Parameter
            if ((new_password == null) || (string.IsNullOrWhiteSpace(new_password)))
            {
                // IsNullOrWhiteSpace already covers null, so blank and whitespace-only passwords
                // are rejected here along with null.
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : new_password");
            }

            ABGeneral.ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");
            List<SetDataInfo> lstQuery = new List<SetDataInfo>();

            #region Validate Password Policy
            // ret_val is replaced by the policy result. Any non-OK code is returned as is, before
            // a query is built.
            ret_val = FABUtilityService.ValidatePasswordPolicy(new_password);
            if (ret_val.ReturnCode != APIReturnCode.OK)
            {
                return ret_val;
            }
            #endregion

            try
            {
                #region Change Password
                // The parameter order must match the SaveUserPassword query: new row id,
                // timestamp, enterprise id, user id, second timestamp, and the password with a
                // size argument of 50. The two DateTime.Now calls are evaluated separately.
                lstQuery.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveUserPassword
                    , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString())
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                    , new QueryParamML(ParamTypeML.Guid, enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, user_id)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                    , new QueryParamML(ParamTypeML.String, new_password, 50)
                    ));

                // SetData receives null extended data. Its result is returned directly as the
                // method's result.
                return DataAccess.SetData(null, lstQuery);
                #endregion
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GenericError, "API: ChangePassword" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Converts vdate with ABConvert.ToDateTime and asks FABUtilityService for the suffix under
        /// the given re-initialisation rule. The suffix is returned in IDValue.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetVoucherSuffix(string vdate, AbVoucherReIntializeSeries re_initialize_series, int book_start_month)
        {
            // Input Parameter
            if (vdate == null)
            {
                // Only null is rejected here; a malformed date string is passed on to
                // ABConvert.ToDateTime.
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : vdate");
            }

            // Unlike the other endpoints, this result object starts with return code OK and an
            // empty message.
            ABServiceRetObject ret_val = new ABServiceRetObject(APIReturnCode.OK, "");
        
            // Check Extended Data
            APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
            if (ext_data == null)
            {
                return ret_val;
            }

            ret_val.IDValue = FABUtilityService.GetVoucherSuffix(ext_data, ABConvert.ToDateTime(vdate), re_initialize_series);

            return ret_val;
        }

        /// <summary>
        /// Delegates entirely to FABUtilityService.GetVoucherNumber with the caller's extended data
        /// and the voucher settings. Its result is returned unchanged.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetVoucherNumber(AbMenuMaster voucher_type, string location_id, string counter_id, string document_category_id, string vid, string vdate, string prefix, int book_start_month, AbIVoucherConfiguration voucher_number_config)
        {
            ABGeneral.ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");

            // Check Extended Data
            APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
            if (ext_data == null)
            {
                return ret_val;
            }

            return FABUtilityService.GetVoucherNumber(ext_data, voucher_type, location_id, counter_id, document_category_id, vid, vdate, prefix, voucher_number_config);
        }

        /// <summary>
        /// Delegates master code generation to FABUtilityService.GetMasterCode with the caller's
        /// extended data. Its result is returned unchanged.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetMasterCode(int master_type, string parent_id, bool is_subledger)
        {
            ABGeneral.ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");

            // Check Extended Data
            APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
            if (ext_data == null)
            {
                return ret_val;
            }

            return FABUtilityService.GetMasterCode(ext_data, master_type, parent_id, is_subledger);
        }

        /// <summary>
        /// Returns, as a JSON integer array, the menu ids linked to the menu id vtype. GetHashCode
        /// on an enum value yields its underlying integer, so each entry is an AbMenuMaster value.
        /// For example, vtype equal to ChartOfAccounts gives Default, UserCreation, UserGroups,
        /// LedgerCreation and ItemCreationStock, in that order.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetLinkageParent(int vtype)
        {
            List<int> LinkageList = new List<int>();

            // Default is added before the switch, so it is the first element of every result,
            // including for unknown ids.
            LinkageList.Add(AbMenuMaster.Default.GetHashCode());
            // Casting an int to the enum does not validate it. An id with no matching case leaves
            // the list holding only Default.
            switch ((AbMenuMaster)vtype)
            {
                case AbMenuMaster.UserCreation:
                    LinkageList.Add(AbMenuMaster.UserRights.GetHashCode());
                    break;

                case AbMenuMaster.UserGroups:
                    LinkageList.Add(AbMenuMaster.UserCreation.GetHashCode());
                    break;

                case AbMenuMaster.ChartOfAccounts:
                    // The order of the Add calls sets the order of the JSON array.
                    LinkageList.Add(AbMenuMaster.UserCreation.GetHashCode());
                    LinkageList.Add(AbMenuMaster.UserGroups.GetHashCode());
                    LinkageList.Add(AbMenuMaster.LedgerCreation.GetHashCode());
                    LinkageList.Add(AbMenuMaster.ItemCreationStock.GetHashCode());
                    break;

                case AbMenuMaster.LedgerCreation:
                    LinkageList.Add(AbMenuMaster.UserCreation.GetHashCode());
                    LinkageList.Add(AbMenuMaster.UserGroups.GetHashCode());
                    LinkageList.Add(AbMenuMaster.ChartOfAccounts.GetHashCode());
                    LinkageList.Add(AbMenuMaster.TaxRegion.GetHashCode());
                    break;

                case AbMenuMaster.BankCashPolicies:
                    LinkageList.Add(AbMenuMaster.LedgerCreation.GetHashCode());
                    break;

                case AbMenuMaster.CostCenterDefinition:
                    LinkageList.Add(AbMenuMaster.Projects.GetHashCode());
                    break;

                case AbMenuMaster.Warehouses:
                    LinkageList.Add(AbMenuMaster.LedgerCreation.GetHashCode());
                    break;

                case AbMenuMaster.CostCentres:
                    LinkageList.Add(AbMenuMaster.FinancialPeriods.GetHashCode());
                    LinkageList.Add(AbMenuMaster.LedgerCreation.GetHashCode());
                    break;

                case AbMenuMaster.TaxGroups:
                    LinkageList.Add(AbMenuMaster.MasterCode.GetHashCode());
                    LinkageList.Add(AbMenuMaster.UserGroups.GetHashCode());
                    break;

                case AbMenuMaster.ItemCreationStock:
                    LinkageList.Add(AbMenuMaster.TaxGroups.GetHashCode());
                    LinkageList.Add(AbMenuMaster.TaxRegion.GetHashCode());
                    break;

                case AbMenuMaster.TaxRegion:
                    LinkageList.Add(AbMenuMaster.TaxGroups.GetHashCode());
                    LinkageList.Add(AbMenuMaster.ItemCreationStock.GetHashCode());
                    LinkageList.Add(AbMenuMaster.LedgerCreation.GetHashCode());
                    break;

                case AbMenuMaster.PriceGroups:
                    LinkageList.Add(AbMenuMaster.TaxRegion.GetHashCode());
                    LinkageList.Add(AbMenuMaster.ServiceItemCreation.GetHashCode());
                    break;

                case AbMenuMaster.TaxPolicies:
                    LinkageList.Add(AbMenuMaster.TaxRegion.GetHashCode());
                    break;

                case AbMenuMaster.Partners:
                    LinkageList.Add(AbMenuMaster.ServiceItemCreation.GetHashCode());
                    LinkageList.Add(AbMenuMaster.TaxRegion.GetHashCode());
                    LinkageList.Add(AbMenuMaster.CostCentres.GetHashCode());
                    break;

                case AbMenuMaster.ItemCategoryDefinition:
                    LinkageList.Add(AbMenuMaster.ItemRelatedDefinition.GetHashCode());
                    break;

                case AbMenuMaster.ItemSubCategoryDefinition:
                    LinkageList.Add(AbMenuMaster.ItemCategoryDefinition.GetHashCode());
                    break;

                case AbMenuMaster.ItemImport:
                    LinkageList.Add(AbMenuMaster.ImportMaster.GetHashCode());
                    break;

                case AbMenuMaster.Designations:
                    LinkageList.Add(AbMenuMaster.Departments.GetHashCode());
                    break;

                case AbMenuMaster.Employees:
                    LinkageList.Add(AbMenuMaster.Designations.GetHashCode());
                    break;

                case AbMenuMaster.MultipleCodes:
                    LinkageList.Add(AbMenuMaster.UnitGroups.GetHashCode());
                    break;

                case AbMenuMaster.Projects:
                    LinkageList.Add(AbMenuMaster.ProjectCreation.GetHashCode());
                    break;

                case AbMenuMaster.PartnerBankImport:
                    LinkageList.Add(AbMenuMaster.BankBranch.GetHashCode());
                    break;

                case AbMenuMaster.BankBranch:
                    LinkageList.Add(AbMenuMaster.BankMaster.GetHashCode());
                    break;

                case AbMenuMaster.PrinterMapping:
                    LinkageList.Add(AbMenuMaster.PrinterGroups.GetHashCode());
                    break;

                case AbMenuMaster.PrinterGroups:
                    LinkageList.Add(AbMenuMaster.Printers.GetHashCode());
                    break;

                // The table is not symmetric. FinancialPeriods lists ChartOfAccounts, but the
                // ChartOfAccounts case does not list FinancialPeriods, so each direction has to be
                // edited on its own.
                case AbMenuMaster.FinancialPeriods:
                    LinkageList.Add(AbMenuMaster.ChartOfAccounts.GetHashCode());
                    break;

                case AbMenuMaster.ServiceItemCreation:
                    LinkageList.Add(AbMenuMaster.ItemCreationStock.GetHashCode());
                    LinkageList.Add(AbMenuMaster.TaxRegion.GetHashCode());
                    break;

                case AbMenuMaster.MasterCode:
                    LinkageList.Add(AbMenuMaster.UserGroups.GetHashCode());
                    break;
            }

            // The result is always OK. The list is serialised with ClassToJson into JsonDataTable.
            return new ABGeneral.ABServiceRetObject(APIReturnCode.OK, "") { JsonDataTable = ABConvert.ClassToJson(LinkageList) };
        }
        
        /// <summary>
        /// In Access mode, backs up the company file, compacts a copy with DAO, and copies the
        /// compacted file over the original. In SQL mode it calls
        /// FABUtilityService.OptimizeMySQLDatabase, unless a hosted-mode check refuses.
        /// </summary>
        public ABServiceRetObject CompactAndRepairDatabase(string db_name)
        {
            ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");
            
            try
            {
                // Check Extended Data
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
                if (ext_data == null)
                {
                    return ret_val;
                }

                if (offlineparameters.isMDBDataModeforService())
                {
                    // The folder path is concatenated directly with file names, so MDBPath has to
                    // end with a directory separator for the files to resolve inside it.
                    string mdb_file_path = offlineparameters.MDBPath;
                    string mdb_file_name = ext_data.offline_db_name;
                    // A non-blank db_name overrides the caller's offline_db_name as the file to
                    // compact.
                    if (!string.IsNullOrWhiteSpace(db_name))
                    {
                        mdb_file_name = db_name;
                    }

                    DateTime saved_date = System.DateTime.Now;
                    // This builds the year followed by two-digit month, day, hour, minute and
                    // second, 14 characters for a four-digit year. The first + is int plus string,
                    // so the year is converted to text and joined, not added.
                    string full_format = ((((saved_date.Year + saved_date.Month.ToString("D2")) + saved_date.Day.ToString("D2")) + saved_date.Hour.ToString("D2")) + saved_date.Minute.ToString("D2")) + saved_date.Second.ToString("D2");

                    // The working copy _Copy is overwritten if present. The timestamped backup is
                    // copied without the overwrite flag, so a second run within the same second
                    // throws IOException, which the catch below reports.
                    System.IO.File.Copy(mdb_file_path + mdb_file_name + ".accdb", mdb_file_path + mdb_file_name + "_Copy.accdb", true);
                    System.IO.File.Copy(mdb_file_path + mdb_file_name + ".accdb", mdb_file_path + mdb_file_name + "_" + full_format + ".accdb");
                    if (System.IO.File.Exists(mdb_file_path + mdb_file_name + "_Copy.accdb"))
                    {
                        // DAO compacts the working copy into TargetDB.accdb in the same folder
                        // while the original file stays untouched. The last argument is a ;pwd=
                        // connect string used to open the copy.
                        DBEngine dbEngine = new DBEngine();
                        dbEngine.CompactDatabase(mdb_file_path + mdb_file_name + "_Copy.accdb", mdb_file_path + "TargetDB.accdb", null, null, ";pwd=" + "ACCESS_DB_PASSWORD");
                        
                        if (System.IO.File.Exists(mdb_file_path + "TargetDB.accdb"))
                        {
                            // The working copy is removed only once the compacted target exists.
                            // If compaction produced nothing, the original file and the
                            // timestamped backup remain and OK is still returned.
                            System.IO.File.Delete(mdb_file_path + mdb_file_name + "_Copy.accdb");

                            // Remove from Connection
                            string connect_entry_idx = DatabaseType.Online.ToString() + ABConvert.ToString(ext_data.company_id);
                            // The cache key is "Online" followed by the caller's company_id, even
                            // when db_name chose another file. Any cached Access connection for it
                            // is closed and removed before the original is overwritten, so later
                            // requests open a fresh connection.
                            if (ServerLocalStaticData.AbDictionaryMDBConnection.ContainsKey(connect_entry_idx))
                            {
                                ServerLocalStaticData.AbDictionaryMDBConnection[connect_entry_idx].Close();
                                ServerLocalStaticData.AbDictionaryMDBConnection.Remove(connect_entry_idx);
                            }

                            // The compacted file replaces the original and the target is deleted.
                            // If the copy throws, TargetDB stays on disk and the catch returns
                            // GenericError.
                            System.IO.File.Copy(mdb_file_path + "TargetDB.accdb", mdb_file_path + mdb_file_name + ".accdb", true);
                            System.IO.File.Delete(mdb_file_path + "TargetDB.accdb");
                        }
                    }
                }
                else
                { 
                    // Prevent User to Use this
                    if (FABDataService.IsCalveriaHostedMode())
                    {
                        // In SQL mode the hosted-mode check returns an error before any
                        // optimisation is attempted.
                        return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Cannot optimized in Fentemex hosted mode");
                    }

                    // The optimisation call returns nothing that is checked here; only an
                    // exception changes the outcome.
                    FABUtilityService.OptimizeMySQLDatabase(ext_data);
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GenericError, "API: GetMenuObject" + Environment.NewLine + ex.Message.ToString());
            }

            // OK is returned after either branch, including when the Access branch skipped steps
            // because an expected file was missing.
            return ABGeneral.AbGeneralFunction.ReturnOK(ret_val);
        }        
        
        #region Favourite Menu
        /// <summary>
        /// Reads the user's favourite menus for the caller's enterprise, fills in display names,
        /// and returns the table as JSON.
        /// </summary>
        public ABServiceRetObject GetFavouriteMenu(string user_id)
        {
            ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");

            // Input Parameter
            if (user_id == null)
            {
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : user_id");
            }

            try
            {
                // Check Extended Data
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
                if (ext_data == null)
                {
                    return ret_val;
                }

                // Start of GetData
                string query_return_msg = string.Empty;
                // The rows are filtered by user_id and the caller's enterprise_id; no company id
                // is passed to this query.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetFavouriteMenuObject, out query_return_msg
                    , new QueryParamML(ParamTypeML.Guid, user_id)
                    , new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id)
                );
                // END GetData
                if (!string.IsNullOrWhiteSpace(query_return_msg))
                {
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, query_return_msg);
                }

                // No Data Return Normal
                if (ds.IsEmptyDataSet())
                {
                    // An empty result is OK with "Data Not Exist" and no JsonDataTable, so callers
                    // have to treat OK without data as an empty list.
                    return new ABServiceRetObject(APIReturnCode.OK, "Data Not Exist");
                }

                // Replace Container Menus
                FABUtilityService.UpdateMenuString(ext_data, ds.Tables[0], "Name", "ID");

                // Replace Empty Menu String With Default
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // This loop runs after UpdateMenuString. Rows whose Name is still blank get
                    // the default full name derived from their ID cast to AbMenuMaster.
                    if (String.IsNullOrWhiteSpace(ABGeneral.ABConvert.ToString(dr["Name"])))
                    {
                        dr["Name"] = ABConvertBusiness.ToMenuString((AbMenuMaster)ABGeneral.ABConvert.ToInt32(dr["ID"])).full_name;
                    }
                }

                // The serialised table includes the names set by both passes.
                ret_val.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return ABGeneral.AbGeneralFunction.ReturnOK(ret_val);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "API: GetFavouriteMenu" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion END Favourite Menu

        #region Holidays
        /// <summary>
        /// Returns the holidays between two date strings for the caller's enterprise and company as
        /// JSON. Only null dates are rejected; their format is left to the Date query parameters.
        /// </summary>
        public ABServiceRetObject GetHolidaysForPeriod(string from_date,string to_date)
        {
            ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");

            if (from_date == null)
            {
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : from_date");
            }

            if (to_date == null)
            {
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : to_date");
            }

            try
            {
                // Check Extended Data
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
                if (ext_data == null)
                {
                    return ret_val;
                }
                
                // Start of GetData
                string query_return_msg = string.Empty;
                // The parameter order must match the GetHolidaysForPeriod query: enterprise id,
                // company id, from date, to date.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetHolidaysForPeriod, out query_return_msg
                    , new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, ext_data.company_id)
                    , new QueryParamML(ParamTypeML.Date, from_date)
                    , new QueryParamML(ParamTypeML.Date, to_date)
                );
                // END GetData
                if (!string.IsNullOrWhiteSpace(query_return_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.GenericError, query_return_msg);
                }

                // No Data Return Normal
                if (ds.IsEmptyDataSet())
                {
                    // An empty period is still OK, with "Data Not Exist" and no JsonDataTable.
                    return new ABServiceRetObject(APIReturnCode.OK, "Data Not Exist");
                }

                ret_val.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return ABGeneral.AbGeneralFunction.ReturnOK(ret_val);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "API: GetHolidaysForPeriod" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion END Holidays
        

        #region Favourite Menu
        /// <summary>
        /// Adds one favourite menu entry for user_id under the caller's enterprise and company.
        /// object_id is the integer menu id stored as is.
        /// </summary>
        public ABServiceRetObject SaveFavouriteMenu(string user_id, int object_id)
        {
            // Input Parameter
            if (user_id == null)
            {
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : user_id");
            }

            ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");

            // Setdata
            List<SetDataInfo> lstQuery = new List<SetDataInfo>();
            try
            {
                // Check Extended Data
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret_val);
                if (ext_data == null)
                {
                    return ret_val;
                }

                // The parameter order must match the SaveFavouriteMenu query: new row id,
                // timestamp, enterprise id, company id, menu id, user id.
                lstQuery.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveFavouriteMenu
                    , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString())
                    , new QueryParamML(ParamTypeML.DateTime, System.DateTime.Now)
                    , new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, ext_data.company_id)
                    , new QueryParamML(ParamTypeML.Int, object_id)
                    , new QueryParamML(ParamTypeML.Guid, user_id)
                    ));

                // Passing ext_data sends the write to the caller's Online database. SetData's
                // result becomes the method's result.
                return DataAccess.SetData(ext_data, lstQuery);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GenericError, "API: SaveFavouriteMenu" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion END Favourite Menu



        /// <summary>
        /// Records one client crash report in the Static database. No extended data is needed, so
        /// this works without a company context.
        /// </summary>
        public ABServiceRetObject ReportUICrash(ABUICrashInfo info)
        {
            if ((info == null))
            {
                // Only a null info object is rejected; its individual fields are passed as they
                // are.
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid Input : info");
            }

            ABServiceRetObject ret_val = new ABGeneral.ABServiceRetObject(APIReturnCode.GenericError, "Error");

            List<SetDataInfo> lstQuery = new List<SetDataInfo>();
            
            try
            {
                // Each string field has a size argument of 50 or 500. Two times are stored: the
                // server's DateTime.Now when the record is written, and the client-supplied
                // info.date_time.
                lstQuery.Add(new SetDataInfo(
                DatabaseType.Static, DataAccess.SetQuerySubType.SaveReportUICrash,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.String, info.model, 50),
                    new QueryParamML(ParamTypeML.String, info.exception, 500),
                    new QueryParamML(ParamTypeML.String, info.ui_name, 50),
                    new QueryParamML(ParamTypeML.String, info.function_name, 50),
                    new QueryParamML(ParamTypeML.DateTime, info.date_time),
                    new QueryParamML(ParamTypeML.String, info.value_on_watch, 500)
                ));

                // null ext_data = sent to Service Settings DB
                return DataAccess.SetData(null, lstQuery);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GenericError, "API: ReportUICrash" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
