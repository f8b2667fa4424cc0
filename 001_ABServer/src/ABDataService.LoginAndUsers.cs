/*
 * Serves tenant-scoped service calls for CRM lead counts and task actions, user logins (general,
 * by email and password, or by mobile number), user create, update and display, project summaries,
 * bank statement extraction through an integration, and master name lookups. Most methods follow
 * one sequence: start from an Error result, resolve the caller's APIExtendedData for enterprise
 * and company, query through FABDataService.GetMisc or DataAccess.GetData, stop on any returned
 * message, then serialize the result into JsonDataTable and finish with
 * AbGeneralFunction.ReturnOK. The CVSS login methods cannot use a session, so they resolve the
 * tenant from a company code, and the two that build a login result call
 * ServerLocalStaticData.ResetAPIExtendedData before returning. Each catch block logs the exception
 * and returns an Error whose message starts with an API label and a newline.
 */
using ABGeneral;
using Integration;
using Microsoft.Win32.SafeHandles;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Web;
using System.Xml.Serialization;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {

        #region ABCRM

        /// <summary>
        /// Forwards a CRM task action to FABCRMService once the caller's context resolves; that
        /// service's result object is returned untouched, so its code and message reach the client
        /// directly.
        /// </summary>
        public ABServiceRetObject ABCRM_AddTask_Action(AbCRM_TaskAction info)
        {
            // This default result is passed to GetExtendedData, and when that call yields null the
            // method returns this same object as the caller's answer.
            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData data1 = APIExtendedData.GetExtendedData(return_object);
                if (data1 == null) return return_object;

                return FABCRMService.ABCRM_AddTask_Action(data1, info);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                // The error message combines a fixed API label, a newline and the exception text;
                // every catch in this file builds its message this way.
                return new ABServiceRetObject(APIReturnCode.Error, "API: ABCRM_Add_Action" + System.Environment.NewLine + e.Message.ToString());
            }


        }

        /// <summary>
        /// Returns one row of lead counts for the caller's enterprise and company, bucketed by the
        /// stage code of each lead.
        /// </summary>
        public ABServiceRetObject ABCRM_GetLeadCount()
        {

            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData data1 = APIExtendedData.GetExtendedData(return_object);
                if (data1 == null) return return_object;

                string sMessage = string.Empty;

                // Each lead counts once in total and in at most one bucket: stage code 2, stage
                // code 3, or anything else. Because of the left outer join, a lead with no
                // matching stage row has a null code_no, and "not in (2, 3)" is not true for null,
                // so such a lead counts only in total. Example: leads with codes 2, 3 and 5 plus
                // one lead with no stage give closed_positive 1, closed_negative 1, open 1 and
                // total 4.
                string Query = " select sum(case when mst_stage.code_no = 2 then 1 else 0 end) as closed_positive, "
                              + " sum(case when mst_stage.code_no = 3 then 1 else 0 end) as closed_negative, "
                              + " sum(case when mst_stage.code_no not in (2, 3) then 1 else 0 end) as open, "
                              + " count(*) as total "
                              + " from abcrm_tr_lead l "
                              + " left outer join mst_common mst_stage on mst_stage.id = l.lead_stage_id "
                              + " where l.enterprise_id = '" + data1.enterprise_id + "' and l.company_id = '" + data1.company_id + "'";

                // GetMisc reports failure through sMessage instead of throwing, so the message is
                // checked before the data set is used.
                DataSet i_data_set = FABDataService.GetMisc(data1, Query, DatabaseType.Online, out sMessage);
                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                // An empty data set yields Success with an empty message and no JsonDataTable, not
                // an error.
                if (ABConvert.IsEmptyDataSet(i_data_set)) return new ABServiceRetObject(APIReturnCode.Success, "");

                // Only the first table is serialized.
                return_object.JsonDataTable = ABConvert.DataTableToJSon(i_data_set.Tables[0]);

                return AbGeneralFunction.ReturnOK(return_object);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: ABCRM_GetLeadCount" + System.Environment.NewLine + e.Message.ToString());
            }

        }

        #endregion

        #region Login

        /// <summary>
        /// Accepts an encrypted JSON payload, decrypts it and parses it into a login id and
        /// password, then runs the same login as LoginUser.
        /// </summary>
        public ABServiceRetObject LoginUserNew(string info)
        {
            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // Only null is rejected here; an empty string still goes on to decryption and parsing.
            if (info == null) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : info");

            string info_decrypted = ABConvert.DecryptWebRequest(info);

            AbILoginInput i_info = ABConvert.JsonToClass(typeof(AbILoginInput), info_decrypted) as AbILoginInput;
            // When the payload does not parse into an AbILoginInput, the method returns invalid
            // input. The trailing period in this message tells it apart from the null-argument
            // message.
            if (i_info == null) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : info.");

            // There is no try/catch in this method, so an exception from decryption, parsing or
            // login propagates to the caller.
            return FABDataService.LoginUser(i_info.login_id, i_info.password);

        }

        /// <summary>
        /// A plain-argument variant; validation and the login itself are left entirely to
        /// FABDataService.LoginUser.
        /// </summary>
        public ABServiceRetObject LoginUser(string login_id, string password)
        {
            return FABDataService.LoginUser(login_id, password);
        }

        /// <summary>
        /// Classifies a mobile number for a company code. It returns "B2B" when the number matches
        /// an active customer party with mobile access, otherwise "B2C" when it matches a POS
        /// customer phone, and otherwise an Error with "Invalid Credential". Both matches return
        /// Success, so callers must tell them apart by Message.
        /// </summary>
        public ABServiceRetObject CheckCVSSMobile(string mobile_no, string company_code)
        {
            if (string.IsNullOrWhiteSpace(mobile_no)) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : mobile_no");
            if (string.IsNullOrWhiteSpace(company_code)) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : company_code");

            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                string sMessage = string.Empty;
                // The tenant context comes from the company code instead of a session, because the
                // caller is not yet logged in; any message from this lookup aborts the call.
                APIExtendedData data1 = APIExtendedData.GetAPIDataForLoginCVSS(company_code, out sMessage);
                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                // The number is escaped because it is placed inside single-quoted SQL literals in
                // both queries below.
                string safe_mobile_no = MySqlHelper.EscapeString(mobile_no);

                // A party matches when either its billing or its shipping phone equals the number.
                // The ifnull calls turn null phones and flags into '' or 0, so those rows never
                // match and never count as enabled. master_type is compared with the integer value
                // of AbMenuMaster.Customer.
                DataSet oDS = FABDataService.GetMisc(data1,
                                                        " select id "
                                                      + " from mst_party "
                                                      + " where enterprise_id = '" + data1.enterprise_id + "' "
                                                      + " and company_id = '" + data1.company_id + "' "
                                                      + " and ifnull(allow_mobile_access, 0) = 1 "
                                                      + " and (ifnull(billing_phone, '') = '" + safe_mobile_no + "' OR ifnull(shipping_phone, '') = '" + safe_mobile_no + "') "
                                                      + " and master_type = " + AbMenuMaster.Customer.GetHashCode() + " and ifnull(inactive, 0) = 0 "
                                                        , DatabaseType.Online, out sMessage);

                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                // When IsNotValidDataSet returns false, a party row is taken as found, and the
                // party check wins over the POS check.
                if (!AbValidateData.IsNotValidDataSet(oDS))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "B2B");
                }

                // Reached only when no party matched; this lookup compares phone exactly, without
                // ifnull.
                oDS = FABDataService.GetMisc(data1,
                                                        " select id from mst_pos_customer "
                                                      + " where enterprise_id = '" + data1.enterprise_id + "' and company_id = '" + data1.company_id + "' "
                                                      + " and phone = '" + safe_mobile_no + "' "
                                                        , DatabaseType.Online, out sMessage);

                if (!AbValidateData.IsNotValidDataSet(oDS))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "B2C");
                }

                // Neither lookup produced a usable data set.
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Credential");

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: CheckCVSSMobile" + System.Environment.NewLine + e.Message.ToString());
            }

        }

        /// <summary>
        /// Logs in a customer by mobile number alone. It resolves the tenant from the company code,
        /// runs the LoginCVSS_B2C stored query with enterprise, company and number, and returns the
        /// first row as an ABUserValidationInfo in plain JSON.
        /// </summary>
        public ABServiceRetObject LoginCVSS_B2C(string mobile_no, string company_code)
        {
            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // Blank or whitespace inputs are rejected before any tenant or database work.
            if (string.IsNullOrWhiteSpace(mobile_no)) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : mobile_no");
            if (string.IsNullOrWhiteSpace(company_code)) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : company_code");

            List<SetDataInfo> lst = new List<SetDataInfo>();
            try
            {
                string sMessage = string.Empty;
                APIExtendedData data1 = APIExtendedData.GetAPIDataForLoginCVSS(company_code, out sMessage);
                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                // Values are passed as typed QueryParamML parameters rather than concatenated into
                // SQL, so no escaping is done in this method.
                DataSet oDS = DataAccess.GetData(data1, DatabaseType.Online, DataAccess.GetQuerySubType.LoginCVSS_B2C, out sMessage,
                                                    new QueryParamML(ParamTypeML.Guid, data1.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, data1.company_id),
                                                    new QueryParamML(ParamTypeML.String, mobile_no));

                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                // No row means the number is unknown for this company, and the result is reported
                // as invalid input rather than as an error.
                if (ABConvert.IsEmptyDataSet(oDS)) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid mobile_no");

                // If several rows match, only the first is used.
                var drLogin = oDS.Tables[0].Rows[0];

                ABUserValidationInfo oResultData = new ABUserValidationInfo();

                // The row must expose id, name, master_type and company_name columns; db_name,
                // enterprise_id and both company ids come from the resolved tenant context
                // instead.
                oResultData.user_id = ABConvert.ToString(drLogin["id"]);
                oResultData.user_name = ABConvert.ToString(drLogin["name"]);

                oResultData.db_name = data1.db_name;
                // The integer column is cast straight to AbMenuMaster with no range check.
                oResultData.master_type = (AbMenuMaster)ABConvert.ToInt32(drLogin["master_type"]);
                // No password takes part in this login, so the field is returned empty.
                oResultData.password = "";
                oResultData.enterprise_id = data1.enterprise_id;
                oResultData.default_company_id = data1.company_id;
                oResultData.company_id = data1.company_id;
                oResultData.company_name = ABConvert.ToString(drLogin["company_name"]);
                oResultData.otp_based_login = false;
                // Called after the result is filled and before it is returned, keyed by the
                // company id and the user id just read from the row.
                ServerLocalStaticData.ResetAPIExtendedData(oResultData.company_id, oResultData.user_id);

                // Unlike LoginCVSS, this path never encrypts the JSON.
                return_object.JsonDataTable = ABConvert.ClassToJson(oResultData);
                return AbGeneralFunction.ReturnOK(return_object);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: LoginCVSS" + System.Environment.NewLine + e.Message.ToString());
            }

        }

        /// <summary>
        /// Email and password login for the same flow, with the same shape as LoginCVSS_B2C; both
        /// credentials are passed to the LoginCVSS stored query as string parameters.
        /// </summary>
        public ABServiceRetObject LoginCVSS(string email, string password, string copmany_code)
        {
            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // IsNullOrWhiteSpace already covers null. Each blank argument yields its own
            // InvaidInputData message, and the parameter name is spelled copmany_code in the text.
            if (email == null || string.IsNullOrWhiteSpace(email)) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : email");
            if (password == null || string.IsNullOrWhiteSpace(password)) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : password");
            if (copmany_code == null || string.IsNullOrWhiteSpace(copmany_code)) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : copmany_code");

            List<SetDataInfo> lst = new List<SetDataInfo>();
            try
            {
                string sMessage = string.Empty;
                APIExtendedData data1 = APIExtendedData.GetAPIDataForLoginCVSS(copmany_code, out sMessage);
                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                DataSet oDS = DataAccess.GetData(data1, DatabaseType.Online, DataAccess.GetQuerySubType.LoginCVSS, out sMessage,
                                                    new QueryParamML(ParamTypeML.Guid, data1.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, data1.company_id),
                                                    new QueryParamML(ParamTypeML.String, email),
                                                    new QueryParamML(ParamTypeML.String, password));

                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                // No row means no match for the email and password pair within this company.
                if (ABConvert.IsEmptyDataSet(oDS)) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Email or password");

                var drLogin = oDS.Tables[0].Rows[0];

                ABUserValidationInfo oResultData = new ABUserValidationInfo();

                oResultData.user_id = ABConvert.ToString(drLogin["id"]);
                oResultData.user_name = ABConvert.ToString(drLogin["name"]);

                oResultData.db_name = data1.db_name;
                oResultData.master_type = (AbMenuMaster)ABConvert.ToInt32(drLogin["master_type"]);
                // The password supplied by the caller is copied into the response object.
                oResultData.password = password;
                oResultData.enterprise_id = data1.enterprise_id;
                oResultData.default_company_id = data1.company_id;
                oResultData.company_id = data1.company_id;
                oResultData.company_name = ABConvert.ToString(drLogin["company_name"]);
                oResultData.otp_based_login = false;

                ServerLocalStaticData.ResetAPIExtendedData(oResultData.company_id, oResultData.user_id);

                // When the tenant's api_key equals this exact literal, the serialized result is
                // sent as plain JSON. For any other key it is wrapped by EncryptWebRequest, which
                // the client has to reverse.
                if (data1.api_key == "YOUR_API_KEY")
                {
                    return_object.JsonDataTable = ABConvert.ClassToJson(oResultData);
                }
                else
                {
                    return_object.JsonDataTable = ABConvert.EncryptWebRequest(ABConvert.ClassToJson(oResultData));
                }

                // The message is cleared explicitly before the result goes through ReturnOK.
                return_object.Message = "";
                return AbGeneralFunction.ReturnOK(return_object);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: LoginCVSS" + System.Environment.NewLine + e.Message.ToString());
            }

        }
        #endregion

        /// <summary>
        /// Creates or updates a user. Both branches only append pending writes to lst, and nothing
        /// is stored until DataAccess.SetData runs that batch; only after a successful save is a
        /// registration email sent, and only for a new user.
        /// </summary>
        public ABServiceRetObject SaveUpdate_User(bool is_new_mode, AbIUserInformation user_info)
        {
            List<SetDataInfo> lst = new List<SetDataInfo>();

            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData data1 = APIExtendedData.GetExtendedData(return_object);
                if (data1 == null) return return_object;

                if (is_new_mode)
                {
                    // A new user gets the tenant's default Employee master id and the offline mode
                    // value from offlineparameters.
                    return_object = FABEnterpriseService.CreateUser(data1, data1.enterprise_id, data1.company_id, FABDataService.GetDefaultMasterID(data1, AbMenuMaster.Employee),
                        user_info, offlineparameters.offlinemode, lst);
                }
                else
                {
                    return_object = FABDataService.SaveUpdate_User(data1, data1.enterprise_id, data1.company_id, is_new_mode, user_info, lst);
                }
                // A failure from either branch returns before any write happens, because lst has
                // not been committed yet.
                if (return_object.ReturnCode != APIReturnCode.Success) return return_object;

                // One call persists every entry collected in lst.
                return_object = DataAccess.SetData(data1, lst);
                if (return_object.ReturnCode != APIReturnCode.Success) return return_object;

                // Mail is attempted only after the save succeeds. An exception from SendEmail is
                // caught below and reported as an Error even though the user data is already
                // stored.
                if (is_new_mode)
                {
                    MailDetail objContactDetails = new MailDetail();
                    objContactDetails.emailAddressTo = user_info.email;
                    objContactDetails.mailtype = mailtypes.NewUserRegistration;
                    // The name joins title, first name and last name with single spaces, so an
                    // empty part leaves an extra space.
                    objContactDetails.name = user_info.title + " " + user_info.first_name + " " + user_info.last_name;
                    ABEmailUtility.SendEmail(data1, objContactDetails, user_info.id);
                }
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_User" + System.Environment.NewLine + e.Message.ToString());
            }
            // On success, the return object from SetData is discarded and a fresh Success with an
            // empty message is returned.
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Builds a project summary from several parts: header details, material cost chosen by the
        /// company's inventory setup rule, three more cost heads from the finance setup, and the
        /// list of purchase orders tied to the project.
        /// </summary>
        public ABServiceRetObject GetProjectInfo(string project_id)
        {
            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (project_id == null) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : project_id");

            try
            {
                APIExtendedData data1 = APIExtendedData.GetExtendedData(return_object);
                if (data1 == null) return return_object;

                // Both setups are read before any query, because the cost branch and the expense
                // group ids below depend on them.
                AbIInventorySetup i_setup = ServerStatic.GetCompanyInventorySetup(data1);
                AbIFinanceSetup i_finance_setup = ServerStatic.GetCompanyFinanceSetup(data1);

                string sMessage = string.Empty;
                // The escaped id is used in the inline SQL, while the raw project_id is what goes
                // to GetProjectCost.
                string safe_project_id = MySqlHelper.EscapeString(project_id);

                AbIProjectInformation oResult = new AbIProjectInformation();

                DataSet oDS = FABDataService.GetMisc(data1, "select mst_party.name as party_name, p.contract_value, p.start_date, p.end_date, mst_employee.name as project_manager_name " 
                                                           + "  from mst_work_project p "
                                                           + "  left outer join mst_party on mst_party.id = p.party_id "
                                                           + "  left outer join mst_employee on mst_employee.id = p.project_manager_id "
                                                           + "  where p.enterprise_id = '" + data1.enterprise_id + "' and p.company_id = '" + data1.company_id + "' and p.id = '" + safe_project_id + "'", DatabaseType.Online, out sMessage);
                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                // An unknown id, or one that belongs to another enterprise or company, returns
                // Error "Invalid Project ID" because the where clause filters on all three.
                if (AbValidateData.IsNotValidDataSet(oDS)) return new ABServiceRetObject(APIReturnCode.Error, "Invalid Project ID");

                var drData = oDS.Tables[0].Rows[0];

                oResult.customer = ABConvert.ToString(drData["party_name"]);
                oResult.manager = ABConvert.ToString(drData["project_manager_name"]);
                oResult.contract_value = ABConvert.ToDouble(drData["contract_value"]);
                oResult.start_date = ABConvert.ToDateTimeString(drData["start_date"]);
                oResult.end_date = ABConvert.ToDateTimeString(drData["end_date"]);

                // The source of material cost depends on the setting. InvoiceIssued sums sales
                // invoice detail amounts tagged with the project, ItemIssued sums material-site
                // detail amounts, and InventorySetting asks GetProjectCost with the
                // cost-of-material group. Any other setting leaves cost_of_material at its
                // default.
                if (i_setup.project_cost_tracking_based_on == ABProjectCostTrackingBasedOn.InvoiceIssued)
                {
                    // The left join to tr_document_extin_detail supplies a project_id for each
                    // detail line; a line without an extension row gets '' from ifnull and so
                    // never matches the project.
                    oDS = FABDataService.GetMisc(data1,
                                                        "select sum(det.amount) as cost "
                                                      + " from tr_order_detail det "
                                                      + " left outer join tr_document_extin_detail ext_det on ext_det.id = det.id "
                                                      + " where det.enterprise_id = '" + data1.enterprise_id + "' and det.company_id = '" + data1.company_id + "' "
                                                      + " and det.vtype = " + AbMenuMaster.SalesInvoice.GetHashCode() + " "
                                                      + " and ifnull(ext_det.project_id, '') = '" + safe_project_id + "' "
                                                      + "  "
                                                        , DatabaseType.Online, out sMessage);

                    // The value read is the single row of the sum aggregate.
                    if (!AbValidateData.IsNotValidDataSet(oDS))
                    {
                        oResult.cost_of_material = ABConvert.ToDouble(oDS.Tables[0].Rows[0]["cost"]);
                    }
                }
                else if (i_setup.project_cost_tracking_based_on == ABProjectCostTrackingBasedOn.ItemIssued)
                {
                    oDS = FABDataService.GetMisc(data1,
                                                        " select sum(det.amount) as cost "
                                                      + " from tr_material_site_detail det "
                                                      + " left outer join tr_document_extin_detail ext_det on ext_det.id = det.id "
                                                      + " where det.enterprise_id = '" + data1.enterprise_id + "' and det.company_id = '" + data1.company_id + "' "
                                                      + " and det.vtype = " + AbMenuMaster.Project_Material_Site.GetHashCode() + " "
                                                      + " and ifnull(ext_det.project_id, '') = '" + safe_project_id + "' "
                                                        , DatabaseType.Online, out sMessage);

                    if (!AbValidateData.IsNotValidDataSet(oDS))
                    {
                        oResult.cost_of_material = ABConvert.ToDouble(oDS.Tables[0].Rows[0]["cost"]);
                    }
                }
                else if (i_setup.project_cost_tracking_based_on == ABProjectCostTrackingBasedOn.InventorySetting)
                {
                    oResult.cost_of_material = FABDataService.GetProjectCost(data1, project_id, i_finance_setup.default_project_expense_group.cost_of_material.id);
                }

                // These three heads are always computed, whatever the material rule, each from its
                // own expense group id in the finance setup.
                oResult.cost_of_service = FABDataService.GetProjectCost(data1, project_id, i_finance_setup.default_project_expense_group.cost_of_service.id);
                oResult.cost_of_manpower = FABDataService.GetProjectCost(data1, project_id, i_finance_setup.default_project_expense_group.cost_of_manpower.id);
                oResult.other_cost = FABDataService.GetProjectCost(data1, project_id, i_finance_setup.default_project_expense_group.other_cost.id);

                // Lists the project's purchase orders with their site names. The join key depends
                // on the DirectMaterialReceipt setting: det.vid is matched to the order id when
                // that setting applies, and to the order's project_id otherwise.
                oDS = FABDataService.GetMisc(data1,
                                                    "select w.vno, w.vdate, w.bill_amount, mst_work_site.name as site_name "
                                                  + " from tr_order w "
                                                  + " left outer join tr_document_extin_detail det on det.vid = "
                                                  +  (ServerStatic.GetCompanyInventorySetup(data1).IsApplicable(AbProjectMaterialCostTracking.DirectMaterialReceipt)  ? "w.id" : "w.project_id")
                                                  + " left outer join mst_work_site on mst_work_site.id = det.site_id "
                                                  + " where w.enterprise_id = '" + data1.enterprise_id + "' and w.company_id = '" + data1.company_id + "' "
                                                  + " and w.vtype = " + AbMenuMaster.PurchaseOrder.GetHashCode() + " "
                                                  + " and w.project_id = '" + safe_project_id + "'"
                                                    , DatabaseType.Online, out sMessage);

                // Each order row becomes one entry in work_order_detail; with no rows the list
                // stays as AbIProjectInformation constructed it.
                if (!AbValidateData.IsNotValidDataSet(oDS))
                {
                    foreach (DataRow dr in oDS.Tables[0].Rows)
                    {
                        AbIProjectWorkOrderInformation wo_detail = new AbIProjectWorkOrderInformation();

                        wo_detail.wo_no = ABConvert.ToString(dr["vno"]);
                        wo_detail.wo_date = ABConvert.ToDateTimeString(dr["vdate"]);
                        wo_detail.wo_value = ABConvert.ToDouble(dr["bill_amount"]);
                        wo_detail.site = ABConvert.ToString(dr["site_name"]);

                        oResult.work_order_detail.Add(wo_detail);
                    }
                }

                return_object.JsonDataTable = ABConvert.ClassToJson(oResult);
                return AbGeneralFunction.ReturnOK(return_object);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetProjectInfo" + System.Environment.NewLine + e.Message.ToString());
            }


        }

        /// <summary>
        /// A thin wrapper: all loading happens in FABDataService.Display_User, which reports
        /// failure through sMessage.
        /// </summary>
        public ABServiceRetObject Display_User(string user_id)
        {
            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (user_id == null) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : user_id");

            try 
            { 
                APIExtendedData data1 = APIExtendedData.GetExtendedData(return_object);
                if (data1 == null) return return_object;

                string sMessage = string.Empty;
                AbIUserInformation oResult = FABDataService.Display_User(data1, user_id, out sMessage);
                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                return_object.JsonDataTable = ABConvert.ClassToJson(oResult);
                return AbGeneralFunction.ReturnOK(return_object);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_User" + System.Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Extracts bank statement entries from an uploaded file through the GeminiAgent
        /// integration. It reads and checks the integration config, decodes the base64 attachment,
        /// writes it under the service directory, and passes the file path to
        /// GeminiIntegration.GetBankStatement.
        /// </summary>
        public ABServiceRetObject GetBankStatementThroughGemini(AbAttachment info)
        {
            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (info == null) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : info");

            try
            {
                APIExtendedData data1 = APIExtendedData.GetExtendedData(return_object);
                if (data1 == null) return return_object;

                // return_object is replaced by the config lookup result, so its JsonDataTable now
                // holds the config JSON parsed next.
                return_object = FABConfigurationService.Display_Integration_Config(data1, "", "", AbIntegrationType.GeminiAgent);

                if (return_object == null || return_object.ReturnCode != APIReturnCode.Success)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Integration Setup not found");
                }

                var cfg_settings = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), return_object.JsonDataTable) as AbIIntegrationConfigResponse;
                if (cfg_settings == null)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Integration Setup not Proper in data");
                }

                // The setup is JSON nested inside config_value, so it is parsed in a second step.
                var setup = ABConvert.JsonToClass(typeof(Integration.GeminiIntegration.Setup), cfg_settings.config_value) as Integration.GeminiIntegration.Setup;
                if (setup == null)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Integration Setup not proper - not converted in class ");
                }

                if (string.IsNullOrWhiteSpace(setup.api_key))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Gemini API Key is blank");
                }

                if (string.IsNullOrWhiteSpace(info.base64string_attachment))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Base 64 Data is blank");
                }

                byte[] file_bits = ABConvert.Base64StringToByteArray(info.base64string_attachment);
                if (file_bits == null)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Unable to cast Base 64 Data is Binary");
                }

                // Path.GetFileName keeps only the last segment of the client's file name, so
                // directory parts in it do not change the target folder.
                string filePath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.ABGeminiServicePath) + "\\" + Path.GetFileName(info.file_name);
                FABUtilityService.SaveFile(filePath, file_bits);

                IntegrationRetObject oResult = GeminiIntegration.GetBankStatement(setup, filePath);

                if (oResult.ReturnCode != IntegrationReturnCode.Success)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, oResult.Message);
                }
                else
                {
                    // The response is parsed into a list of BankStatement only to confirm its
                    // shape; ReturnFromIntegration receives the unparsed integration result.
                    var bankDetail = ABConvert.JsonToClass(typeof(List<Integration.BankIntegration.ICICI.BankStatement>), oResult.JsonDataTable) as List<Integration.BankIntegration.ICICI.BankStatement>;
                    if (bankDetail == null)
                    {
                        return new ABServiceRetObject(APIReturnCode.Error, "Unable to cast response in BankStatement");
                    }

                    return FABDataService.ReturnFromIntegration(oResult);
                }
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetBankStatementThroughGemini" + System.Environment.NewLine + e.Message.ToString());
            }

        }

        /// <summary>
        /// Loads the user's stored image bytes and passes them to GetAttachmentBinary together with
        /// master type User and the user id; the result becomes DocumentFile.
        /// </summary>
        public ABServiceRetObject Display_UserImage(string user_id)
        {
            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (user_id == null) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : user_id");

            try
            {
                APIExtendedData data1 = APIExtendedData.GetExtendedData(return_object);
                if (data1 == null) return return_object;

                string sMessage = string.Empty;

                // user_id is sent as a Guid-typed parameter.
                DataSet oDS = DataAccess.GetData(data1, DatabaseType.Online, DataAccess.GetQuerySubType.GetUserImage, out sMessage, new QueryParamML(ParamTypeML.Guid, user_id));
                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                // A missing user gives UserInformationNotExist rather than a generic Error.
                if (ABConvert.IsEmptyDataSet(oDS)) return new ABServiceRetObject(APIReturnCode.UserInformationNotExist, "UserInformationNotExist");

                DataRow drResult = oDS.Tables[0].Rows[0];

                // The as cast turns a DBNull or non-byte[] image into null instead of throwing.
                return_object.DocumentFile = FABDataService.GetAttachmentBinary(data1, AbMenuMaster.User, user_id, drResult["image"] as byte[], "");

                return AbGeneralFunction.ReturnOK(return_object);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_UserImage" + System.Environment.NewLine + e.Message.ToString());
            }


        }

        /// <summary>
        /// Runs the same kind of lookup as Display_UserImage but returns the user_signature column
        /// directly, without GetAttachmentBinary.
        /// </summary>
        public ABServiceRetObject Display_UserSignature(string user_id)
        {
            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (user_id == null) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : user_id");

            try
            {
                APIExtendedData data1 = APIExtendedData.GetExtendedData(return_object);
                if (data1 == null) return return_object;

                string sMessage = string.Empty;

                DataSet oDS = DataAccess.GetData(data1, DatabaseType.Online, DataAccess.GetQuerySubType.GetUserSignature, out sMessage, new QueryParamML(ParamTypeML.Guid, user_id));
                if (!string.IsNullOrWhiteSpace(sMessage)) return new ABServiceRetObject(APIReturnCode.Error, sMessage);

                if (ABConvert.IsEmptyDataSet(oDS)) return new ABServiceRetObject(APIReturnCode.UserInformationNotExist, "UserInformationNotExist");

                DataRow drResult = oDS.Tables[0].Rows[0];

                // A null or non-binary signature leaves DocumentFile null while the call still
                // succeeds.
                return_object.DocumentFile = drResult["user_signature"] as byte[];
                return AbGeneralFunction.ReturnOK(return_object);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_UserSignature" + System.Environment.NewLine + e.Message.ToString());
            }

        }

        /// <summary>
        /// Resolves the name and code for id within the given master type.
        /// </summary>
        public ABServiceRetObject GetMasterName(AbMenuMaster master_type, string id)
        {
            ABServiceRetObject return_object = new ABServiceRetObject(APIReturnCode.Error, "Error");

            if (string.IsNullOrWhiteSpace(id)) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : id");
            // None is rejected up front, before any context lookup.
            if (master_type == AbMenuMaster.None) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : master_type");

            try
            {
                APIExtendedData data1 = APIExtendedData.GetExtendedData(return_object);
                if (data1 == null) return return_object;

                ABNameCode oResult = FABDataService.GetMasterName(data1, master_type, id);

                // The same master_type message is used for any null result from GetMasterName.
                if (oResult == null) return new ABServiceRetObject(APIReturnCode.InvaidInputData, "Invalid Input : master_type");

                return_object.JsonDataTable = ABConvert.ClassToJson(oResult);
                return AbGeneralFunction.ReturnOK(return_object);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetMasterName" + System.Environment.NewLine + e.Message.ToString());
            }

        }
    }
}
