/*
 * The partial service class exposes the CRM endpoints for contacts, prospect customers and leads.
 * Most methods first resolve the caller's enterprise and company context through
 * APIExtendedData.GetExtendedData, then hand the work to FABCRMService or to the generic
 * FABDataService helpers. The refresh endpoint rebuilds the contact table in a fixed order. It
 * first deletes every contact except those of type Other and those referenced by
 * abcrm_collaborators. It then reads six source tables for the same enterprise and company, maps
 * each row into an AbCRM_Contact and saves it in new mode. Errors come back as ABServiceRetObject
 * codes, and exceptions are logged instead of being rethrown.
 */
namespace ABServer
{
    using ABGeneral;
    using System;
    using System.Data;
    using System.Reflection;

    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Returns the display data for one contact. If no request context can be resolved, the
        /// preset ErrorInFrameWork result that was handed to GetExtendedData is returned. There is
        /// no try/catch here, so any exception raised by the display call reaches the caller.
        /// </summary>
        public ABServiceRetObject ABCRM_Display_Contact(string id)
        {
            ABServiceRetObject __result = new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "Error");
            APIExtendedData __extended_data = APIExtendedData.GetExtendedData(__result);
            if (__extended_data == null) { return __result; }

            return FABCRMService.ABCRM_Display_Contact(__extended_data, AbMenuMaster.m_abcrm_contact, id);
        }

        public ABServiceRetObject ABCRM_Delete_Contact(string id, string remark)
        {
            // Deletion goes through the generic Delete_Document routine, keyed by the contact
            // menu, with the caller's remark passed along.
            return FABDataService.Delete_Document(AbMenuMaster.m_abcrm_contact, id, remark);
        }

        /// <summary>
        /// Rebuilds the CRM contact list from the master tables and returns OK once all six
        /// sections have run. Any exception stops the remaining sections and returns
        /// ErrorInFrameWork with the message.
        /// </summary>
        public ABServiceRetObject ABCRM_Refresh_Contact()
        {
            ABServiceRetObject __result = new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "Error");
            try
            {
                APIExtendedData __extended_data = APIExtendedData.GetExtendedData(__result);
                if (__extended_data == null) { return __result; }

                string __msg = "";

                // Runs before any re-insert, so each contact that comes from a source table is
                // recreated from current data. Contacts of type Other and contacts whose id
                // appears in abcrm_collaborators for this enterprise and company are left in
                // place.
                FABDataService.ExecuteMisc(__extended_data, "Delete from abcrm_mst_contact " +
                            " where enterprise_id = '" + __extended_data.enterprise_id + "' and company_id = '" + __extended_data.company_id + "' " +
                            " and contact_type <> " + ABCRM_ContactType.Other.GetHashCode() +
                            " and id not in (select distinct contact_id from abcrm_collaborators where enterprise_id = '" + __extended_data.enterprise_id + "' and company_id = '" + __extended_data.company_id + "') ");

                #region Supplier Customer
                // Each section below follows the same pattern. It queries one table filtered by
                // enterprise_id and company_id, skips itself if the dataset fails validation, maps
                // every row and saves it with is_new_mode set to true.
                DataSet __supplier_customer_returned_data = FABDataService.GetMisc(__extended_data
                                , "select *  from mst_party " +
                                    " where enterprise_id = '" + __extended_data.enterprise_id + "' and company_id = '" + __extended_data.company_id + "'"
                                , DatabaseType.Online, out __msg, true);
                // An empty or invalid dataset skips the whole section without raising an error.
                if (!AbValidateData.IsNotValidDataSet(__supplier_customer_returned_data))
                {
                    foreach (DataRow __dr in __supplier_customer_returned_data.Tables[0].Rows)
                    {
                        AbCRM_Contact __contact = new AbCRM_Contact();
                        // The source row's id becomes the contact id, so each contact carries the
                        // key of the record it was built from.
                        __contact.id = ABConvert.ToString(__dr[nameof(AbCRM_Contact.id)]);
                        __contact.title = ""; //Not Available
                        __contact.name = ABConvert.ToString(__dr[nameof(AbCRM_Contact.name)]);
                        __contact.code_config = new ABMasterCodeConfig();
                        // DisplayCode fills the fresh code_config, passed by ref, from the code
                        // columns of the same row.
                        FABDataService.DisplayCode(ref __contact.code_config, __dr);
                        // A party whose master_type matches the customer menu's hash code becomes
                        // a Customer, and any other value becomes a Vendor. For example, a row
                        // stored with the m_customer value maps to Customer, while a supplier row
                        // maps to Vendor.
                        __contact.contact_type = (ABConvert.ToInt32(__dr[nameof(AbCRM_Contact.master_type)]) == AbMenuMaster.m_customer.GetHashCode() ? ABCRM_ContactType.Customer : ABCRM_ContactType.Vendor);
                        // The billing columns feed the residential fields and the shipping columns
                        // feed the office fields.
                        __contact.res_address = ABConvert.ToString(__dr["billing_address"]);
                        __contact.res_phone = ABConvert.ToString(__dr["billing_phone"]);
                        __contact.res_email = ABConvert.ToString(__dr["billing_email"]);
                        __contact.off_address = ABConvert.ToString(__dr["shipping_address"]);
                        __contact.off_phone = ABConvert.ToString(__dr["shipping_phone"]);
                        __contact.off_email = ABConvert.ToString(__dr["shipping_email"]);
                        __contact.mailing_address_preference = ABCRM_MailingPreference.NotSelected;
                        __contact.dob = "";
                        __contact.anniversary = "";
                        __contact.whatsapp_no = "";
                        __contact.spouse_name = "";
                        __contact.spouse_dob = "";
                        __contact.image_link = "";
                        // The stored integer is cast straight back into AbMenuMaster, so each
                        // contact records which master table it came from.
                        __contact.master_type = (AbMenuMaster)ABConvert.ToInt32(__dr[nameof(AbCRM_Contact.master_type)]);
                        // Only a stored value of exactly 1 marks the contact inactive. A value of
                        // 0, or any other value, leaves it active.
                        __contact.inactive = ABConvert.ToInt32(__dr[nameof(AbCRM_Contact.inactive)]) == 1;

                        // Each row is saved on its own in new mode through the same service method
                        // that the public save endpoint uses.
                        FABCRMService.ABCRM_SaveUpdate_Contact(__extended_data, true, __contact);
                    }
                }
                #endregion

                #region Employees
                // Employees become contacts of type Employee, with master_type m_employee.
                DataSet __employees_returned_data = FABDataService.GetMisc(__extended_data
                                , "select *  from mst_employee " +
                                    " where enterprise_id = '" + __extended_data.enterprise_id + "' and company_id = '" + __extended_data.company_id + "'"
                                , DatabaseType.Online, out __msg, true);
                if (!AbValidateData.IsNotValidDataSet(__employees_returned_data))
                {
                    foreach (DataRow __dr in __employees_returned_data.Tables[0].Rows)
                    {
                        AbCRM_Contact __contact = new AbCRM_Contact();
                        __contact.id = ABConvert.ToString(__dr[nameof(AbCRM_Contact.id)]);
                        __contact.title = ""; //Not Available
                        __contact.name = ABConvert.ToString(__dr[nameof(AbCRM_Contact.name)]);
                        __contact.code_config = new ABMasterCodeConfig();
                        FABDataService.DisplayCode(ref __contact.code_config, __dr);
                        __contact.contact_type = ABCRM_ContactType.Employee;
                        // The permanent address, phone and email fill the residential fields, and
                        // the current ones fill the office fields.
                        __contact.res_address = ABConvert.ToString(__dr["permanent_address"]);
                        __contact.res_phone = ABConvert.ToString(__dr["permanent_phone"]);
                        __contact.res_email = ABConvert.ToString(__dr["permanent_email"]);
                        __contact.off_address = ABConvert.ToString(__dr["current_address"]);
                        __contact.off_phone = ABConvert.ToString(__dr["current_phone"]);
                        __contact.off_email = ABConvert.ToString(__dr["current_email"]);
                        __contact.mailing_address_preference = ABCRM_MailingPreference.NotSelected;
                        // The dates are converted to DateTime first and then formatted with the
                        // project's standard date-string conversion.
                        __contact.dob = ABConvert.ToDateTimeString(ABConvert.ToDateTime(__dr["dob"]));
                        __contact.anniversary = ABConvert.ToDateTimeString(ABConvert.ToDateTime(__dr["anniversary"]));
                        __contact.whatsapp_no = "";
                        __contact.spouse_name = ABConvert.ToString(__dr["spouse_name"]);
                        __contact.spouse_dob = "";
                        __contact.image_link = "";
                        __contact.master_type = AbMenuMaster.m_employee;
                        // An employee counts as inactive once left_date differs from
                        // DBMinimumDate. A row whose left_date converts to DBMinimumDate therefore
                        // stays active.
                        __contact.inactive = ABConvert.ToDateTime(__dr["left_date"]) != ABConvert.DBMinimumDate;

                        FABCRMService.ABCRM_SaveUpdate_Contact(__extended_data, true, __contact);
                    }
                }
                #endregion

                #region Prospects
                // Prospects have a single address, phone and email, which are copied into both the
                // residential and the office fields.
                DataSet __prospects_returned_data = FABDataService.GetMisc(__extended_data
                                , "select *  from abcrm_mst_prospect " +
                                    " where enterprise_id = '" + __extended_data.enterprise_id + "' and company_id = '" + __extended_data.company_id + "'"
                                , DatabaseType.Online, out __msg, true);
                if (!AbValidateData.IsNotValidDataSet(__prospects_returned_data))
                {
                    foreach (DataRow __dr in __prospects_returned_data.Tables[0].Rows)
                    {
                        AbCRM_Contact __contact = new AbCRM_Contact();
                        __contact.id = ABConvert.ToString(__dr[nameof(AbCRM_Contact.id)]);
                        __contact.title = ""; //Not Available
                        __contact.name = ABConvert.ToString(__dr[nameof(AbCRM_Contact.name)]);
                        __contact.code_config = new ABMasterCodeConfig();
                        FABDataService.DisplayCode(ref __contact.code_config, __dr);
                        __contact.contact_type = ABCRM_ContactType.Prospect;
                        __contact.res_address = ABConvert.ToString(__dr["address"]);
                        __contact.res_phone = ABConvert.ToString(__dr["phone"]);
                        __contact.res_email = ABConvert.ToString(__dr["email"]);
                        __contact.off_address = ABConvert.ToString(__dr["address"]);
                        __contact.off_phone = ABConvert.ToString(__dr["phone"]);
                        __contact.off_email = ABConvert.ToString(__dr["email"]);
                        __contact.mailing_address_preference = ABCRM_MailingPreference.NotSelected;
                        __contact.dob = "";
                        __contact.anniversary = "";
                        __contact.whatsapp_no = "";
                        __contact.spouse_name = "";
                        __contact.spouse_dob = "";
                        __contact.image_link = "";
                        __contact.master_type = AbMenuMaster.m_abcrm_prospect;
                        // As with parties, only an inactive value of 1 marks the prospect
                        // inactive.
                        __contact.inactive = ABConvert.ToInt32(__dr[nameof(AbCRM_Contact.inactive)]) == 1;

                        FABCRMService.ABCRM_SaveUpdate_Contact(__extended_data, true, __contact);
                    }
                }
                #endregion

                #region Sales Executives
                // Sales executives get contact_type Employee but master_type
                // m_abcrm_sales_executive. Only master_type tells them apart from real employees.
                DataSet __sales_executives_returned_data = FABDataService.GetMisc(__extended_data
                                , "select *  from mst_sales_executive " +
                                    " where enterprise_id = '" + __extended_data.enterprise_id + "' and company_id = '" + __extended_data.company_id + "'"
                                , DatabaseType.Online, out __msg, true);
                if (!AbValidateData.IsNotValidDataSet(__sales_executives_returned_data))
                {
                    foreach (DataRow __dr in __sales_executives_returned_data.Tables[0].Rows)
                    {
                        AbCRM_Contact __contact = new AbCRM_Contact();
                        __contact.id = ABConvert.ToString(__dr[nameof(AbCRM_Contact.id)]);
                        __contact.title = ""; //Not Available
                        __contact.name = ABConvert.ToString(__dr[nameof(AbCRM_Contact.name)]);
                        __contact.code_config = new ABMasterCodeConfig();
                        FABDataService.DisplayCode(ref __contact.code_config, __dr);
                        __contact.contact_type = ABCRM_ContactType.Employee;
                        // No address column is read for sales executives, so both address fields
                        // are left empty. The phone and email are used for both residential and
                        // office.
                        __contact.res_address = "";
                        __contact.res_phone = ABConvert.ToString(__dr["phone"]);
                        __contact.res_email = ABConvert.ToString(__dr["email"]);
                        __contact.off_address = "";
                        __contact.off_phone = ABConvert.ToString(__dr["phone"]);
                        __contact.off_email = ABConvert.ToString(__dr["email"]);
                        __contact.mailing_address_preference = ABCRM_MailingPreference.NotSelected;
                        __contact.dob = "";
                        __contact.anniversary = "";
                        __contact.whatsapp_no = "";
                        __contact.spouse_name = "";
                        __contact.spouse_dob = "";
                        __contact.image_link = "";
                        __contact.master_type = AbMenuMaster.m_abcrm_sales_executive;
                        __contact.inactive = ABConvert.ToInt32(__dr[nameof(AbCRM_Contact.inactive)]) == 1;

                        FABCRMService.ABCRM_SaveUpdate_Contact(__extended_data, true, __contact);
                    }
                }
                #endregion

                #region Users
                // Users are stored with contact_type Employee and master_type m_user.
                DataSet __users_returned_data = FABDataService.GetMisc(__extended_data
                                , "select *  from ent_user " +
                                    " where enterprise_id = '" + __extended_data.enterprise_id + "' and company_id = '" + __extended_data.company_id + "'"
                                , DatabaseType.Online, out __msg, true);
                if (!AbValidateData.IsNotValidDataSet(__users_returned_data))
                {
                    foreach (DataRow __dr in __users_returned_data.Tables[0].Rows)
                    {
                        AbCRM_Contact __contact = new AbCRM_Contact();
                        __contact.id = ABConvert.ToString(__dr[nameof(AbCRM_Contact.id)]);
                        // This is the only section that reads a title from the source row. The
                        // others set title to an empty string.
                        __contact.title = ABConvert.ToString(__dr[nameof(AbCRM_Contact.title)]);
                        // The name joins first_name and last_name with one space. For example, "A"
                        // and "B" give "A B". An empty last_name leaves a trailing space.
                        __contact.name = ABConvert.ToString(__dr["first_name"]) + ' ' + ABConvert.ToString(__dr["last_name"]);
                        // Unlike the other sections, this one neither assigns a new
                        // ABMasterCodeConfig nor calls DisplayCode. It only sets the code text to
                        // "User" on whatever code_config the new contact already holds.
                        __contact.code_config.code = "User";
                        __contact.contact_type = ABCRM_ContactType.Employee;
                        __contact.res_address = ABConvert.ToString(__dr["address"]);
                        __contact.res_phone = ABConvert.ToString(__dr["phone_no"]);
                        __contact.res_email = ABConvert.ToString(__dr["email"]);
                        __contact.off_address = ABConvert.ToString(__dr["address"]);
                        __contact.off_phone = ABConvert.ToString(__dr["phone_no"]);
                        __contact.off_email = ABConvert.ToString(__dr["email"]);
                        __contact.mailing_address_preference = ABCRM_MailingPreference.NotSelected;
                        __contact.dob = "";
                        __contact.anniversary = "";
                        __contact.whatsapp_no = "";
                        __contact.spouse_name = "";
                        __contact.spouse_dob = "";
                        __contact.image_link = "";
                        __contact.master_type = AbMenuMaster.m_user;
                        __contact.inactive = ABConvert.ToInt32(__dr[nameof(AbCRM_Contact.inactive)]) == 1;

                        FABCRMService.ABCRM_SaveUpdate_Contact(__extended_data, true, __contact);
                    }
                }
                #endregion

                #region POS Customer
                // POS customers become contacts of type POS_Customer, with master_type
                // m_pos_customer.
                DataSet __pos_customer_returned_data = FABDataService.GetMisc(__extended_data
                                , "select *  from mst_pos_customer " +
                                    " where enterprise_id = '" + __extended_data.enterprise_id + "' and company_id = '" + __extended_data.company_id + "'"
                                , DatabaseType.Online, out __msg, true);
                if (!AbValidateData.IsNotValidDataSet(__pos_customer_returned_data))
                {
                    foreach (DataRow __dr in __pos_customer_returned_data.Tables[0].Rows)
                    {
                        AbCRM_Contact __contact = new AbCRM_Contact();
                        __contact.id = ABConvert.ToString(__dr[nameof(AbCRM_Contact.id)]);
                        __contact.title = ""; //Not Available
                        __contact.name = ABConvert.ToString(__dr[nameof(AbCRM_Contact.name)]);
                        __contact.code_config = new ABMasterCodeConfig();
                        FABDataService.DisplayCode(ref __contact.code_config, __dr);
                        __contact.contact_type = ABCRM_ContactType.POS_Customer;
                        __contact.res_address = ABConvert.ToString(__dr["address"]);
                        __contact.res_phone = ABConvert.ToString(__dr["phone"]);
                        __contact.res_email = ABConvert.ToString(__dr["email"]);
                        // The office address comes from shipping_address. The office phone and
                        // email repeat the residential ones.
                        __contact.off_address = ABConvert.ToString(__dr["shipping_address"]);
                        __contact.off_phone = ABConvert.ToString(__dr["phone"]);
                        __contact.off_email = ABConvert.ToString(__dr["email"]);
                        __contact.mailing_address_preference = ABCRM_MailingPreference.NotSelected;
                        __contact.dob = ABConvert.ToDateTimeString(ABConvert.ToDateTime(__dr["dob"]));
                        __contact.anniversary = ABConvert.ToDateTimeString(ABConvert.ToDateTime(__dr["anniversary"]));
                        __contact.whatsapp_no = "";
                        __contact.spouse_name = ABConvert.ToString(__dr["spouse_name"]);
                        __contact.spouse_dob = "";
                        __contact.image_link = "";
                        __contact.master_type = AbMenuMaster.m_pos_customer;
                        // POS customers are always marked active, because no inactive column is
                        // read for them.
                        __contact.inactive = false;

                        FABCRMService.ABCRM_SaveUpdate_Contact(__extended_data, true, __contact);
                    }
                }
                #endregion

                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception __ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), __ex, __ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "API: ABCRM_Refresh_Contact" + System.Environment.NewLine + __ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves a single contact through the same FABCRMService call that the refresh uses.
        /// Exceptions are caught, logged and returned as ErrorInFrameWork with the method name.
        /// </summary>
        public ABServiceRetObject ABCRM_SaveUpdate_Contact(bool is_new_mode, AbCRM_Contact master)
        {
            ABServiceRetObject __result = new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "Error");
            try
            {
                APIExtendedData __extended_data = APIExtendedData.GetExtendedData(__result);
                if (__extended_data == null) { return __result; }
                return FABCRMService.ABCRM_SaveUpdate_Contact(__extended_data, is_new_mode, master);

            }
            catch (Exception __ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), __ex, __ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "API: ABCRM_SaveUpdate_Contact" + System.Environment.NewLine + __ex.Message.ToString());
            }
        }

        public ABServiceRetObject ABCRM_List_Contact(string master_id)
        {
            // A null master_id is rejected, but an empty string is passed on unchanged to
            // GetEditList.
            if (master_id == null) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : master_id"); }

            return FABDataService.GetEditList(AbMenuMaster.m_abcrm_contact, "", "", "", master_id, 0);
        }
        
        public ABServiceRetObject ABCRM_ShortList_Contact_NotInInternalTeam(string new_id)
        {
            if (new_id == null) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : new_id"); }

            // The short list type ABCRM_Contact_NotInInternalTeam selects the query. new_id is the
            // only value supplied, and no menu is attached.
            return FABDataService.GetShortList(
                null,
                AbMasterListType.ABCRM_Contact_NotInInternalTeam,
                new_id, AbMenuMaster.m_no_menu, "", "", "");
        }

        /// <summary>
        /// Returns the contact management grid as a JSON data table.
        /// </summary>
        public ABServiceRetObject ABCRM_ManageContact(ABCRMManageFilter filter)
        {
            ABServiceRetObject __result = new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "Error");
            try
            {
                APIExtendedData __extended_data = APIExtendedData.GetExtendedData(__result);
                if (__extended_data == null) { return __result; }

                string __msg;
                string criteria = "";

                // The territory skip filter for party alias "P" becomes text that GetData
                // substitutes directly into the named query through the ReplaceInQuery parameter.
                criteria += FABDataService.GetPartySkipForTerritoryFilter(__extended_data, "P");

                DataSet __returned_data = DataAccess.GetData(__extended_data
                    , DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_ManageContact, out __msg
                    , new QueryParamML(ParamTypeML.Guid, __extended_data.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, __extended_data.company_id)
                    , new QueryParamML(ParamTypeML.ReplaceInQuery, criteria)
                    );
                // A non-blank message from GetData is treated as a failure. An empty dataset is
                // treated as success with no data table attached.
                if (!String.IsNullOrWhiteSpace(__msg)) { return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, __msg); }
                if (ABConvert.IsEmptyDataSet(__returned_data)) { return new ABServiceRetObject(APIReturnCode.OK, ""); }

                __result.JsonDataTable = ABConvert.DataTableToJSon(__returned_data.Tables[0]);
                return AbGeneralFunction.ReturnOK(__result);
            }
            catch (Exception __ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), __ex, __ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "API: ABCRM_ManageContact" + System.Environment.NewLine + __ex.Message.ToString());
            }
        }

        public ABServiceRetObject ABCRM_Display_ProspectCustomer(string id)
        {
            // Displays a prospect customer under the prospect menu.
            return FABCRMService.ABCRM_Display_ProspectCustomer(AbMenuMaster.m_abcrm_prospect, id);
        }

        public ABServiceRetObject ABCRM_SaveUpdate_ProspectCustomer(bool is_new_mode, ABCRM_ProspectCustomer info)
        {
            ABServiceRetObject __result = new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "Error");

            try
            {
                APIExtendedData __extended_data = APIExtendedData.GetExtendedData(__result);
                if (__extended_data == null) { return __result; }

                // The prospect menu is fixed here, so callers only choose between new and update
                // mode.
                return FABCRMService.ABCRM_SaveUpdate_ProspectCustomer(__extended_data, AbMenuMaster.m_abcrm_prospect, is_new_mode, info);
            }
            catch (Exception __ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), __ex, __ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "API: ABCRM_SaveUpdate_ProspectCustomer" + System.Environment.NewLine + __ex.Message.ToString());
            }
        }

        public ABServiceRetObject ABCRM_Delete_ProspectCustomer(string id, string remark)
        {
            // Deleting a prospect customer uses the same generic routine as contacts, keyed by the
            // prospect menu.
            return FABDataService.Delete_Document(AbMenuMaster.m_abcrm_prospect, id, remark);
        }

        public ABServiceRetObject ABCRM_List_ProspectCustomer(string master_id)
        {
            // As with contacts, only a null master_id is rejected.
            if (master_id == null) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : master_id"); }

            return FABDataService.GetEditList(AbMenuMaster.m_abcrm_prospect, "", "", "", master_id, 0);
        }

        public ABServiceRetObject ABCRM_SaveUpdate_Lead(bool is_new_mode, ABCRMLead info)
        {
            ABServiceRetObject __result = new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "Error");
            try
            {
                APIExtendedData __extended_data = APIExtendedData.GetExtendedData(__result);
                if (__extended_data == null) { return __result; }

                // Saves a lead under the lead menu. Exceptions are logged and returned as
                // ErrorInFrameWork.
                return FABCRMService.ABCRM_SaveUpdate_Lead(__extended_data, AbMenuMaster.m_abcrm_lead, is_new_mode, info);
            }
            catch (Exception __ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), __ex, __ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "API: ABCRM_SaveUpdate_Lead" + System.Environment.NewLine + __ex.Message.ToString());
            }
        }

        public ABServiceRetObject ABCRM_Display_Lead(string id)
        {
            // FABCRMService.ABCRM_Display_Lead takes the id first and the menu second, the reverse
            // of ABCRM_Display_ProspectCustomer.
            return FABCRMService.ABCRM_Display_Lead(id, AbMenuMaster.m_abcrm_lead);
        }

        public ABServiceRetObject ABCRM_Delete_Lead(string id, string remark)
        {
            // Lead deletion uses the generic document delete, keyed by the lead menu.
            return FABDataService.Delete_Document(AbMenuMaster.m_abcrm_lead, id, remark);
        }
    }
}
