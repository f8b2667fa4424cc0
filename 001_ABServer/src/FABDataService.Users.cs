/*
 * Handles users and several small masters: validating input, queueing database writes and reading
 * records back into DTOs. Most save methods validate first, then add SetDataInfo statements to a
 * list in the order they must run. They either pass that list to DataAccess.SetData themselves or
 * leave it in the caller's list for the caller to run later. Display methods read one or more
 * DataSets through DataAccess.GetData and copy the columns field by field onto the return object.
 * Errors come back as an ABServiceRetObject with a return code, or as an out error string with a
 * null result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

using ABGeneral;
using System.Dynamic;
using System.ServiceModel.Web;
using System.Web;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Validates a user and queues its writes into the caller's lstSetData without running
        /// them, so the caller must pass the list to DataAccess.SetData afterwards. The order is:
        /// input checks, subscription check, display name, user_info.IsValid, per-company
        /// user-count check, user rows, company mapping, then a CRM contact that mirrors the user.
        /// Any failed check returns before anything is added to lstSetData. The CRM contact save is
        /// the one step here that is called directly instead of being queued.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_User(APIExtendedData apiData, string enterprise_id,
            string company_id, bool is_new_mode, AbIUserInformation user_info, List<SetDataInfo> lstSetData)
        {
            // Null ids or a null user are rejected one by one, so the message names the first
            // missing input.
            if (enterprise_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : enterprise_id");
            }
            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : company_id");
            }
            if (user_info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : user_info");
            }
            // At least one mapped company is required. A null list and an empty list give the same
            // message.
            if (user_info.company_id_list == null || user_info.company_id_list.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : Atleast one company should mapped");
            }
            // Counts entries that convert to a non-empty Guid. A list where every entry converts
            // to Guid.Empty is treated like an empty list. Other entries stay in the list and are
            // still passed on below.
            int valid_company_id_count = 0;
            foreach (string company_id_loop in user_info.company_id_list)
            {
                if (ABConvert.ToGuid(company_id_loop) != Guid.Empty)
                {
                    ++valid_company_id_count;
                }
            }
            if (valid_company_id_count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : Atleast one company should mapped");
            }
            // Only Enterprise users need a default company, and it must be a real Guid that also
            // appears in company_id_list. The Contains check compares the raw strings, not parsed
            // Guids, so the two must match exactly as text.
            if (user_info.user_type == AbUserType.Enterprise)
            {
                if (ABConvert.ToGuid(user_info.default_company_id) == Guid.Empty)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : Default Company not selected");
                }
                if (!user_info.company_id_list.Contains(user_info.default_company_id))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : Default Company should be within allowed companies");
                }
            }
            // The subscription check comes after the cheap input checks, so bad input is reported
            // before subscription state is looked at.
            if (IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }
            // Builds the display name from the optional title, the first name and the optional
            // last name, joined by single spaces. Example: title "Mr", first "X", last "Y" gives
            // "Mr X Y". With no title and no last name, only the first name is left.
            string user_name = "";
            if (!string.IsNullOrWhiteSpace(user_info.title))
            {
                user_name = user_name + user_info.title + " ";
            }
            user_name = user_name + user_info.first_name;
            if (!string.IsNullOrWhiteSpace(user_info.last_name))
            {
                user_name = user_name + " " + user_info.last_name;
            }


            // The placeholder is overwritten by IsValid on the next line. From here on, result
            // only matters when it is not OK.
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");

            result = user_info.IsValid(AbMenuMaster.User, false);
            if (result.ReturnCode != APIReturnCode.OK)
            {
                return result;
            }

            // The seat check runs only for active Enterprise users. Inactive or Private users skip
            // it and are never blocked by company user counts.
            if (!user_info.inactive && user_info.user_type==AbUserType.Enterprise && user_info.company_id_list != null && user_info.company_id_list.Count > 0)
            {
                // Builds a quoted, comma-separated Guid list that is spliced into the query text.
                // Example: ids A and B give "'A','B'," and the trailing comma is then removed,
                // giving "'A','B'". Each entry goes through ABConvert.ToGuid first, so the query
                // only ever sees Guid text.
                string companies_comma_seperated = string.Empty;
                foreach (string company_id_loop in user_info.company_id_list)
                {
                    companies_comma_seperated = companies_comma_seperated + "'" + ABConvert.ToGuid(company_id_loop).ToString() + "',";
                }
                // Only the Remove is controlled by this if. The braced block below is a plain
                // scope and always runs.
                if (companies_comma_seperated.Length > 0)
                    companies_comma_seperated = companies_comma_seperated.Remove(companies_comma_seperated.Length - 1);
                {
                    string error = String.Empty;
                    // Any returned row marks a company where this user would go over the allowed
                    // count. The user id is passed as a separate Guid parameter.
                    DataSet ds_user_count = DataAccess.GetData(apiData, DatabaseType.Static, DataAccess.GetQuerySubType.UserCountForCompany, out error,
                    new QueryParamML(ParamTypeML.ReplaceInQuery, companies_comma_seperated),
                    new QueryParamML(ParamTypeML.Guid, user_info.id));
                    if (!ABConvert.IsEmptyDataSet(ds_user_count))
                    {
                        // The failure message has a heading line, then each returned company_name
                        // appended directly with no separator. It comes back as UnknownError, not
                        // InvalidData.
                        string fail_msg = "User count exceed in the following company" + System.Environment.NewLine;
                        foreach (DataRow dr in ds_user_count.Tables[0].Rows)
                        {
                            fail_msg += ABConvert.ToString(dr["company_name"]);
                        }
                        return new ABServiceRetObject(APIReturnCode.UnknownError, fail_msg);
                    }
                }
            }

            // Only Enterprise and Private users get their own user rows. Any other user type goes
            // straight on to company mapping and the CRM contact.
            if (user_info.user_type == AbUserType.Enterprise || user_info.user_type == AbUserType.Private)
            {
                // The insert goes to the Online database. String limits are passed beside the
                // values, for example 50 for names and 100 for address and email. The login name
                // is trimmed here but not in the update branch.
                if (is_new_mode)
                {
                    // The image is only sent to the database when IsAttachmentSaveInDatabase is
                    // true. Otherwise a null binary is stored and the image is left to
                    // SaveBinaryToPath below.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserInDataDB,
                    new QueryParamML(ParamTypeML.Guid, user_info.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                    new QueryParamML(ParamTypeML.String, user_info.user_name.Trim(), 50),
                    new QueryParamML(ParamTypeML.String, user_info.title, 10),
                    new QueryParamML(ParamTypeML.String, user_info.first_name, 50),
                    new QueryParamML(ParamTypeML.String, user_info.last_name, 50),
                    new QueryParamML(ParamTypeML.String, user_info.mobile_number, 45),
                    new QueryParamML(ParamTypeML.Guid, user_info.city),
                    new QueryParamML(ParamTypeML.String, user_info.city_name, 50),
                    new QueryParamML(ParamTypeML.Guid, user_info.state),
                    new QueryParamML(ParamTypeML.String, user_info.state_name, 50),
                    new QueryParamML(ParamTypeML.String, user_info.country),
                    new QueryParamML(ParamTypeML.String, user_info.address, 100),
                    new QueryParamML(ParamTypeML.Binary, IsAttachmentSaveInDatabase() ? user_info.image : null),
                    new QueryParamML(ParamTypeML.String, user_info.email, 100),
                    new QueryParamML(ParamTypeML.Int, user_info.user_type),
                    new QueryParamML(ParamTypeML.Int, user_info.partner_type),
                    new QueryParamML(ParamTypeML.String, user_name, 50),
                    new QueryParamML(ParamTypeML.Int, user_info.inactive ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, user_info.otp_based_login ? 1 : 0),
                    new QueryParamML(ParamTypeML.Binary, user_info.user_signature),
                    new QueryParamML(ParamTypeML.Guid, user_info.reporting_to.id),
                    new QueryParamML(ParamTypeML.String, user_info.pin, 10),
                    new QueryParamML(ParamTypeML.Guid, company_id)));

                    // Called straight after queueing, with the raw image, whatever the database
                    // setting is. It does not wait for the queued insert to run.
                    SaveBinaryToPath(apiData, AbMenuMaster.User, user_info.id, user_info.image, "", false, is_new_mode, "");
                }
                else
                {
                    // An update writes two statements: the full row in the Online database, then a
                    // smaller set of contact fields and the inactive flag in the enterprise
                    // (Static) database. The Online update does not send address, city, state,
                    // country, image, email limits, signature or company, so those columns are not
                    // set by this statement.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateUserInDataDB,
                    new QueryParamML(ParamTypeML.Guid, user_info.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.String, user_info.user_name),
                    new QueryParamML(ParamTypeML.String, user_info.title),
                    new QueryParamML(ParamTypeML.String, user_info.first_name),
                    new QueryParamML(ParamTypeML.String, user_info.last_name),
                    new QueryParamML(ParamTypeML.String, user_info.mobile_number),
                    new QueryParamML(ParamTypeML.String, user_info.email),
                    new QueryParamML(ParamTypeML.Int, user_info.user_type),
                    new QueryParamML(ParamTypeML.Int, user_info.partner_type),
                    new QueryParamML(ParamTypeML.String, user_name),
                    new QueryParamML(ParamTypeML.Int, user_info.inactive ? 1 : 0),
                    new QueryParamML(ParamTypeML.Int, user_info.otp_based_login ? 1 : 0),
                    new QueryParamML(ParamTypeML.Guid, user_info.reporting_to.id),
                    new QueryParamML(ParamTypeML.String, user_info.pin, 10)));

                    // Keeps the enterprise-level copy of name, phone, email and inactive state in
                    // line with the Online row. Both statements sit in the same list, so they run
                    // together with the caller's other statements.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.UpdateUserInEnterpriseDB,
                    new QueryParamML(ParamTypeML.Guid, user_info.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.String, user_info.title),
                    new QueryParamML(ParamTypeML.String, user_info.first_name),
                    new QueryParamML(ParamTypeML.String, user_info.last_name),
                    new QueryParamML(ParamTypeML.String, user_info.mobile_number),
                    new QueryParamML(ParamTypeML.String, user_info.email),
                    new QueryParamML(ParamTypeML.Int, user_info.inactive ? 1 : 0)));
                    
                }
            }
            // Company mapping is queued for every user type, with a flag set only for Private
            // users. It takes the full company_id_list and the default company.
            FABEnterpriseService.MapUserVsCompany(enterprise_id, user_info.id, user_info.user_type == AbUserType.Private, user_info.company_id_list, user_info.default_company_id, false, lstSetData);
            // Builds a CRM contact that shares the user's id. The user's address, phone and email
            // fill both the residential and the office fields. Fields the user has no data for are
            // set to empty strings.
            AbCRM_Contact contact_info = new AbCRM_Contact();
            contact_info.id = user_info.id;
            contact_info.title = user_info.title;
            contact_info.name = user_info.first_name + " " + user_info.last_name;
            contact_info.code_config.code = "User";
            contact_info.contact_type = ABCRM_ContactType.DomesticIndividual;
            contact_info.res_address = user_info.address;
            contact_info.res_phone = user_info.mobile_number;
            contact_info.res_email = user_info.email;
            contact_info.off_address = user_info.address;
            contact_info.off_phone = user_info.mobile_number;
            contact_info.off_email = user_info.email;
            contact_info.mailing_address_preference = ABCRM_MailingPreference.ResidentialAddress;
            contact_info.dob = "";
            contact_info.anniversary = "";
            contact_info.whatsapp_no = "";
            contact_info.spouse_name = "";
            contact_info.spouse_dob = "";
            contact_info.image_link = "";

            contact_info.master_type = AbMenuMaster.User;
            contact_info.inactive = user_info.inactive;
            
            // Uses the same is_new_mode as the user, so a new user creates its contact and an edit
            // updates the one with the same id. Its return value is not checked.
            FABCRMService.ABCRM_SaveUpdate_Contact(apiData, is_new_mode, contact_info);

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }
        /// <summary>
        /// Loads a user for display from three reads: the Online user row, the enterprise row for
        /// password and default company, and the company mappings. It returns null with error set
        /// on any failure, and also when the first read finds nothing, with error
        /// "UserInformationNotExist". An exception is logged and turned into an error string, so
        /// callers must always check error or null instead of catching.
        /// </summary>
        internal static AbIUserInformation Display_User(APIExtendedData apiData, string user_id, out string error)
        {
            try
            {
                error = "";
                // The id is first passed through GetDefaultCVESSUserID, and its Message replaces
                // user_id. All three reads below use that resolved id, not the one the caller
                // gave.
                ABServiceRetObject impersonateResult = FABConfigurationService.GetDefaultCVESSUserID(apiData, user_id);
                if (impersonateResult.ReturnCode != APIReturnCode.OK)
                {
                    error = impersonateResult.Message;
                    return null;
                }
                user_id = impersonateResult.Message;

                // GetData reports failure through the error string, so a blank error with an empty
                // DataSet means no such user, not a fault.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetUserInformation, out error,
                new QueryParamML(ParamTypeML.Guid, user_id));
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return null;
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    error = "UserInformationNotExist";
                    return null;
                }

                // Only the first row is used if the query returns several.
                DataRow dr = ds.Tables[0].Rows[0];

                // A missing enterprise row is not an error. Password and default_company_id then
                // keep their default values from the new object.
                DataSet enterprise_ds = DataAccess.GetData(apiData, DatabaseType.Static, DataAccess.GetQuerySubType.GetUserInformationFromEnterpriseDB, out error,
                    new QueryParamML(ParamTypeML.Guid, user_id));
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return null;
                }

                AbIUserInformation retInfo = new AbIUserInformation();
                retInfo.title = ABConvert.ToString(dr["title"]);
                retInfo.id = ABConvert.ToString(dr["id"]);
                retInfo.first_name = ABConvert.ToString(dr["first_name"]);
                retInfo.last_name = ABConvert.ToString(dr["last_name"]);
                retInfo.user_name = ABConvert.ToString(dr["login_name"]);
                retInfo.address = ABConvert.ToString(dr["address"]);
                // City and state go through ToGuid and back to string, so they come back in Guid
                // format and not as the stored text.
                retInfo.city = ABConvert.ToGuid(dr["city"]).ToString();
                retInfo.city_name = ABConvert.ToString(dr["city_name"]);
                retInfo.state = ABConvert.ToGuid(dr["state"]).ToString();
                retInfo.state_name = ABConvert.ToString(dr["state_name"]);
                retInfo.country = ABConvert.ToString(dr["country"]);
                retInfo.email = ABConvert.ToString(dr["email"]);
                retInfo.mobile_number = ABConvert.ToString(dr["phone_no"]);
                retInfo.pin = ABConvert.ToString(dr["pin"]);
                // Flags are stored as integers, and only the value 1 reads as true.
                retInfo.inactive = ABConvert.ToInt32(dr["inactive"]) == 1;
                retInfo.otp_based_login = ABConvert.ToInt32(dr["otp_based_login"]) == 1;
                retInfo.reporting_to.id = ABConvert.ToString(dr["reporting_to_id"]);
                retInfo.reporting_to.name = ABConvert.ToString(dr["reporting_to_name"]);
                if (!ABConvert.IsEmptyDataSet(enterprise_ds))
                {
                    dr = enterprise_ds.Tables[0].Rows[0];
                    retInfo.password = ABConvert.ToString(dr["user_password"]);
                    retInfo.default_company_id = ABConvert.ToString(dr["default_company_id"]);
                }

                // Mappings are filtered by the resolved user and the caller's enterprise_id, so
                // companies from other enterprises are not listed. No rows leaves company_id_list
                // as created, with no entries added.
                ds = DataAccess.GetData(apiData, DatabaseType.Static, DataAccess.GetQuerySubType.GetUserMappingCompany, out error,
                new QueryParamML(ParamTypeML.Guid, user_id),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id));
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return null;
                }
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        retInfo.company_id_list.Add(ABConvert.ToString(row["company_id"]));
                    }
                }

                return retInfo;
            }
            catch (Exception ex)
            {
                // The message that reaches the caller is prefixed with the method name on its own
                // line, followed by the exception text.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                error = "API: Display_User" + System.Environment.NewLine + ex.Message.ToString();
            }
            return null;
        }
        /// <summary>
        /// Saves a country as applicable to the current enterprise and company. It checks the Add
        /// right for new records and the Edit right otherwise, then runs its own two statements
        /// through DataAccess.SetData.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Country(APIExtendedData apiData, bool is_new_mode, AbICountry country)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");

            if (country == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : country");
            }

            if (IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }

            result = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.CountryMaster, (is_new_mode) ? AbDocumentRightBasedAction.Add : AbDocumentRightBasedAction.Edit);
            if (result.ReturnCode != APIReturnCode.OK)
            {
                return result;
            }
            List<SetDataInfo> theList = new List<SetDataInfo>();

            // The delete by enterprise, company and country code runs before the insert in the
            // same list. Saving the same code again replaces its row instead of adding a second
            // one.
            theList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteApplicableCountry,
            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
            new QueryParamML(ParamTypeML.String, country.code)));
            // The insert uses country.id with a code limited to 20 characters. The company and
            // enterprise come from apiData, not from the country object.
            theList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveApplicableCountries,
            new QueryParamML(ParamTypeML.Guid, country.id),
            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
            new QueryParamML(ParamTypeML.String, country.code, 20),
            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)));

            return DataAccess.SetData(apiData, theList);
        }
        /// <summary>
        /// Shared master pattern: DataValidationMaster checks the record and can fill code_config
        /// by ref and add its own statements to lstSetData. The save row is appended after those
        /// statements, and the whole list runs in one SetData call.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_JobcardServiceItem(APIExtendedData apiData, bool is_new_mode, AbIJobcardServiceItem info)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // The approval status is required by the validation signature but is ignored
            // afterwards.
            AbApprovalStatus dummy_approval_status = AbApprovalStatus.Pending;
            ABServiceRetObject result = DataValidationMaster(apiData, AbMenuMaster.JobcardServiceItem, is_new_mode, info, ref info.code_config, ref dummy_approval_status, info.id, info.name, null, lstSetData);
            if (result.ReturnCode != APIReturnCode.OK)
            {
                return result;
            }

            // The code is stored twice: as text limited to 4 characters, and as an integer from
            // ABConvert.ToInt32. For example, code "0012" would give 12 in the numeric column,
            // which allows numeric ordering.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_JobcardServiceItem,
            new QueryParamML(ParamTypeML.Guid, info.id),
            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
            new QueryParamML(ParamTypeML.String, info.name, 50),
            new QueryParamML(ParamTypeML.String, info.code_config.code, 4),
            new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(info.code_config.code)),
            new QueryParamML(ParamTypeML.Int, (int)AbMenuMaster.JobcardServiceItem),
            new QueryParamML(ParamTypeML.Guid, info.customer.id),
            new QueryParamML(ParamTypeML.String, info.description1, 50),
            new QueryParamML(ParamTypeML.String, info.description2, 50),
            new QueryParamML(ParamTypeML.String, info.description3, 50),
            new QueryParamML(ParamTypeML.String, info.description4, 50),
            new QueryParamML(ParamTypeML.String, info.description5, 50)
            ));

            return DataAccess.SetData(apiData, lstSetData);
        }
        /// <summary>
        /// Reads one target template for the current enterprise and company, and returns it
        /// serialized to JSON in JsonDataTable with an OK code. A query error gives UnknownError
        /// with the error text. No rows gives NoDataFound. An exception is logged and returned as
        /// UnknownError.
        /// </summary>
        internal static ABServiceRetObject Display_TargetTemplate(APIExtendedData apiData, string id)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");

            AbITargetTemplateInfo retInfo = new AbITargetTemplateInfo();

            try
            {
                string error = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_TargetTemplate, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.UnknownError, error);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoDataFound, "No Record Found");
                }

                DataRow dr = ds.Tables[0].Rows[0];
                retInfo.id = ABConvert.ToString(dr["id"]);
                retInfo.name = ABConvert.ToString(dr["name"]);
                // DisplayCode fills code_config from the same row, so the row must carry the code
                // columns DisplayCode reads.
                DisplayCode(ref retInfo.code_config, dr);
                retInfo.inactive = ABConvert.ToInt32(dr["inactive"]) == 1;
                retInfo.target_for = ABConvert.ToInt32(dr["target_for"]);
                retInfo.common_target_for_all = ABConvert.ToInt32(dr["common_target_for_all"]) == 1;
                // Integer columns are cast straight to their enums. A stored value with no
                // matching enum member still casts, with no error.
                retInfo.target_on = (AbTargetOn)ABConvert.ToInt32(dr["target_on"]);
                retInfo.target_of = (AbTargetOf)ABConvert.ToInt32(dr["target_of"]);
                retInfo.periodicity = (AbTargetPeriodicity)ABConvert.ToInt32(dr["periodicity"]);
                // The slab count is read from the fix_slab column into no_of_slab.
                retInfo.no_of_slab = ABConvert.ToInt32(dr["fix_slab"]);
                retInfo.incentive_calculation = (AbIncentiveCalculation)ABConvert.ToInt32(dr["incentive_calculation"]);

                retInfo.is_branch_specific = ABConvert.ToInt32(dr["is_branch_specific"]) == 1;
                retInfo.branch_id = ABConvert.ToString(dr["branch_id"]);


                result.JsonDataTable = ABConvert.ClassToJson(retInfo);

                return AbGeneralFunction.ReturnOK(result);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: Display_SchemeTemplate" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Same validate-then-append pattern as the other masters, but the caller chooses
        /// master_type. That type is passed to validation and stored in the row, so one method
        /// serves every template kind.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_TargetTemplate(APIExtendedData apiData, bool is_new_mode, AbMenuMaster master_type, AbITargetTemplateInfo info)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus dummy_approval_status = AbApprovalStatus.Pending;
            ABServiceRetObject result = DataValidationMaster(apiData, master_type, is_new_mode, info, ref info.code_config, ref dummy_approval_status, info.id, info.name, null, lstSetData);
            if (result.ReturnCode != APIReturnCode.OK)
            {
                return result;
            }

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_TargetTemplate,
            new QueryParamML(ParamTypeML.Guid, info.id),
            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
            new QueryParamML(ParamTypeML.String, info.name, 50),
            new QueryParamML(ParamTypeML.String, info.code_config.code, 50),
            new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(info.code_config.code)),
            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
            new QueryParamML(ParamTypeML.Int, info.inactive ? 1 : 0),
            new QueryParamML(ParamTypeML.Int, info.target_for),
            new QueryParamML(ParamTypeML.Int, info.common_target_for_all ? 1 : 0),
            new QueryParamML(ParamTypeML.Int, (int)info.target_on),
            new QueryParamML(ParamTypeML.Int, (int)info.target_of),
            new QueryParamML(ParamTypeML.Int, (int)info.periodicity),
            new QueryParamML(ParamTypeML.Int, info.no_of_slab),
            new QueryParamML(ParamTypeML.Int, (int)info.incentive_calculation),

            new QueryParamML(ParamTypeML.Int, info.is_branch_specific ? 1 : 0),
            new QueryParamML(ParamTypeML.Guid, info.branch_id)
            ));

            return DataAccess.SetData(apiData, lstSetData);
        }


        /// <summary>
        /// Saves an agent or broker. Validation comes first, then the main row, then the names from
        /// SaveFLNames, and everything runs in one SetData call.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Agent(APIExtendedData apiData, bool is_new_mode, AbIAgent_Broker agent_broker)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus dummy_approval_status = AbApprovalStatus.Pending;
            ABServiceRetObject result = DataValidationMaster(apiData, AbMenuMaster.AgentInformation, is_new_mode, agent_broker, ref agent_broker.code_config, ref dummy_approval_status, agent_broker.id, agent_broker.name, null, lstSetData);
            if (result.ReturnCode != APIReturnCode.OK)
            {
                return result;
            }

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveAgent_Broker,
            new QueryParamML(ParamTypeML.Guid, agent_broker.id),
            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
            new QueryParamML(ParamTypeML.String, agent_broker.name, 50),
            new QueryParamML(ParamTypeML.String, agent_broker.code_config.code, 4),
            new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(agent_broker.code_config.code)),
            new QueryParamML(ParamTypeML.Int, AbMenuMaster.AgentInformation.GetHashCode()),
            new QueryParamML(ParamTypeML.Bool, agent_broker.inactive),
            new QueryParamML(ParamTypeML.Bool, agent_broker.predefined),
            new QueryParamML(ParamTypeML.Decimal, agent_broker.commission_rate),
            new QueryParamML(ParamTypeML.Int, (int)agent_broker.rate_on),
            new QueryParamML(ParamTypeML.Int, (int)agent_broker.amount_type)));

            // The fl_names rows are queued after the agent row, keyed by the agent id as a string
            // and by the AgentInformation menu.
            SaveFLNames(agent_broker.fl_names, apiData.enterprise_id, apiData.company_id, agent_broker.id.ToString(), AbMenuMaster.AgentInformation, lstSetData);
            
            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Saves a prefix record. It is checked for null before validation, which here gets a null
        /// code_config because prefixes have no code.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Prefix(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster prefix)
        {
            if(prefix==null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: prefix");
            }

            ABMasterCodeConfig code_config = null;
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus stub = AbApprovalStatus.Pending; 
            ABServiceRetObject retValidate = DataValidationMaster(apiData, AbMenuMaster.HsnPrefix, is_new_mode, prefix, ref code_config, ref stub,
            prefix.id, prefix.name, null, lstSetData);
            if (retValidate.ReturnCode != APIReturnCode.OK)
            {
                return retValidate;
            }
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePrefix,
            new QueryParamML(ParamTypeML.Guid, prefix.id),
            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
            new QueryParamML(ParamTypeML.Int, prefix.master_type.GetHashCode()),
            new QueryParamML(ParamTypeML.String, prefix.name.Replace(" ", ""), 15),
            new QueryParamML(ParamTypeML.Int, prefix.inactive ? 1 : 0)));
            

            return DataAccess.SetData(apiData, lstSetData);
        }


        /// <summary>
        /// Queues a physical stock count into the caller's lstSetData and returns OK without
        /// running it. The caller has to run the list, as with SaveUpdate_User.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_PhysicalStockTacking(APIExtendedData apiData,
            bool is_new_mode, AbPhysicalStockTaking info, List<SetDataInfo> lstSetData)
        {
            ABMasterCodeConfig code_config = null;
            AbApprovalStatus stub = AbApprovalStatus.Pending;
            ABServiceRetObject retValidate = DataValidationMaster(apiData, AbMenuMaster.WarehouseStockSIR, is_new_mode, info, ref code_config, ref stub,
            info.master_id, info.description, null, lstSetData);
            if (retValidate.ReturnCode != APIReturnCode.OK)
            {
                return retValidate;
            }

            // The company setup is read even when the location is valid, since it is only needed
            // for the fallback below.
            AbICompanyGeneralSetup company_info = ServerStatic.GetCompanyGeneralSetup(apiData);

            // A missing or invalid location falls back to the company's default location before
            // any rows are queued, so every detail row gets a usable location.
            if (!AbValidateData.IsValidGUID(info.location_id))
            {
                info.location_id = company_info.company_default_location_id;
            }

            // Deletes every stored row for this master_id and menu type before the inserts. A save
            // therefore replaces the whole count. An empty detail list queues only the delete and
            // leaves no rows.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeletePhysicalStockTaking,
            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
            new QueryParamML(ParamTypeML.String, info.master_id),
            new QueryParamML(ParamTypeML.Int, AbMenuMaster.WarehouseStockSIR.GetHashCode())));

            // Each detail line becomes its own row with a fresh Guid. The header fields
            // (description, location, warehouse and as_on date) are repeated on every row, because
            // the count has no separate header row.
            foreach (AbPhysicalStockTakingDetail detail_info in info.detail)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_PhysicalStockTaking,
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.master_id),
                new QueryParamML(ParamTypeML.String, info.description, 50),
                new QueryParamML(ParamTypeML.Guid, info.location_id),
                new QueryParamML(ParamTypeML.Guid, info.warehouse_id),
                new QueryParamML(ParamTypeML.Int, (int)AbMenuMaster.WarehouseStockSIR),
                new QueryParamML(ParamTypeML.Date, info.as_on),
                new QueryParamML(ParamTypeML.Guid, detail_info.item.id),
                new QueryParamML(ParamTypeML.Guid, detail_info.sub_item.id),
                new QueryParamML(ParamTypeML.String, detail_info.serial_no, 50),
                new QueryParamML(ParamTypeML.Decimal, detail_info.qty),
                new QueryParamML(ParamTypeML.Decimal, detail_info.pack_qty),
                new QueryParamML(ParamTypeML.Decimal, detail_info.gpack_qty)));
            }

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }
    }
}
