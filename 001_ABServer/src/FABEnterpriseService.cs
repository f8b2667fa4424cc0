/*
 * Sets up new tenants and their supporting records. An enterprise signup is checked, then turned
 * into queued writes for the enterprise, its CRM account, subscription, company, role, user and
 * permissions, and finally committed in one DataAccess.SetData batch before welcome messages are
 * sent. Most helpers here take a shared List<SetDataInfo> and only append parameterised writes to
 * it, so what they queue reaches a database only when the caller runs SetData; direct reads and
 * calls that are not given the list run at once. The class also builds a sales invoice in a fixed
 * billing company from a license order, places click-to-call requests and logs their XML replies,
 * and answers small lookups such as partner ids, URL status and mapped company lists. Several
 * hand-built SQL strings wrap text in EscapeSql before quoting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABGeneral;
using System.Data;
using System.Reflection;

namespace ABServer
{
    /// <summary>
    /// Holds no fields. Each method works only from its arguments, the databases it queries and the
    /// services it calls, so no state carries over between calls.
    /// </summary>
    internal static class FABEnterpriseService
    {
        /// <summary>
        /// Creates a complete enterprise from a signup request and returns the outcome. On success
        /// the result's JsonDataTable holds an AbIEnterpriseCreateResponse with the three new ids,
        /// and IDValue is the enterprise id. Any failed step returns that step's error object
        /// instead. The method also writes back into the request object: partner_type,
        /// partner_ab_category, the utm fields and schedule_datetime may be changed. Later code
        /// such as the mail and partner-extension steps reads those changed values.
        /// </summary>
        internal static ABServiceRetObject CreateFentemexEnterprise(AbICreateEnterprise enterprise)
        {
            // Rejects a missing request before any field is touched, so every later dereference of
            // enterprise can assume an object.
            if (enterprise == null) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : enterprise"); }

            // The nine required fields are checked in a fixed order, and only the first blank one
            // is reported. City, contact_number and title are not required here, so they can reach
            // the saved rows as null or blank.
            if (string.IsNullOrWhiteSpace(enterprise.business_name)) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Business Name cannot be left blank"); }
            if (string.IsNullOrWhiteSpace(enterprise.country)) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Country cannot be left blank"); }
            if (string.IsNullOrWhiteSpace(enterprise.email_user_id)) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Email cannot be left blank"); }
            if (string.IsNullOrWhiteSpace(enterprise.enterprise_name)) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Enterprise Name cannot be left blank"); }
            if (string.IsNullOrWhiteSpace(enterprise.first_name)) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : First Name cannot be left blank"); }
            if (string.IsNullOrWhiteSpace(enterprise.last_name)) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Last Name cannot be left blank"); }
            if (string.IsNullOrWhiteSpace(enterprise.password)) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Password cannot be left blank"); }
            if (string.IsNullOrWhiteSpace(enterprise.pincode)) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Pincode cannot be left blank"); }
            if (string.IsNullOrWhiteSpace(enterprise.state)) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : State cannot be left blank"); }
            
            //Check for Email already exist
            string strError = string.Empty;
            // Email uniqueness is checked in the Static database before anything is built. A query
            // error is returned as is. Any returned row means the email is already in use, and the
            // method stops before any id is generated or any write is queued.
            DataSet ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.IsEmailExist, out strError, new QueryParamML(ParamTypeML.String, enterprise.email_user_id, 0));
            if (!string.IsNullOrWhiteSpace(strError))
            { return new ABServiceRetObject(APIReturnCode.Error, strError); }
            if (!ABConvert.IsEmptyDataSet(ds)) { return new ABServiceRetObject(APIReturnCode.Error, "Email already exist"); }

            // Starts as a generic error so that a path which never reassigns it still reports
            // failure. It is overwritten by SaveAB_Accounts, CreateCompany and later steps.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // All three ids are generated up front, so every queued row (enterprise, subscription,
            // company, user, permissions) can refer to them even though none of them is written
            // until SetData runs.
            string enterprise_id = Guid.NewGuid().ToString();
            string company_id = Guid.NewGuid().ToString();
            string user_id = Guid.NewGuid().ToString();
            // Defaults apply to every mode unless the chain below changes them: a trial product
            // that runs from now until 15 days later. Both bounds go through
            // ABConvert.ToDateTimeString, so they travel as strings to CreateSubscription.
            ABSubscriptionProductType sub_product_type = ABSubscriptionProductType.Trial;
            string from_period = ABConvert.ToDateTimeString(DateTime.Now);
            string to_period = ABConvert.ToDateTimeString(DateTime.Now.AddDays(15));
            // Serves as the one address template for the signup. It is copied into the company
            // information and read again for the CRM account and the partner extension, so a
            // change here affects all three. Address, latitude and longitude start blank.
            ABAddressInfo basic_address = new ABAddressInfo();
            basic_address.address = string.Empty;
            basic_address.country = enterprise.country;
            basic_address.state_name = enterprise.state;
            basic_address.city_name = enterprise.city;
            basic_address.email = enterprise.email_user_id;
            basic_address.phone = enterprise.contact_number;
            basic_address.latitude = string.Empty;
            basic_address.longitude = string.Empty;
            basic_address.pin = enterprise.pincode;
            // Before the mode chain runs, the request is forced to customer type and customer
            // category; GetHashCode is used to get each enum's integer code for these int fields.
            // Only the partner type is changed again below; the category stays customer for every
            // mode.
            enterprise.partner_type = ABPartnerType.customer.GetHashCode();            
            enterprise.partner_ab_category = ABPartnerCategory.customer.GetHashCode();
            // Each creation mode picks the product and partner type. For example,
            // CHARTERD_ACCOUNTANT gives CA_SUBSCRIPTION for three years and type ca; DOCTOR,
            // EVENT_ORGANIZER and PARTNER keep the trial but set their own type; NORMAL stays a
            // trial customer; CUSTOM casts the caller's subscription_product_type. A mode outside
            // these values keeps the trial, customer defaults.
            if (enterprise.enterprise_creation_mode == ABEnterpriseCreationMode.CHARTERD_ACCOUNTANT.GetHashCode())
            { sub_product_type = ABSubscriptionProductType.CA_SUBSCRIPTION; to_period = ABConvert.ToDateTimeString(DateTime.Now.AddYears(3)); enterprise.partner_type = ABPartnerType.ca.GetHashCode(); }
            else if (enterprise.enterprise_creation_mode == ABEnterpriseCreationMode.DOCTOR.GetHashCode())
            { sub_product_type = ABSubscriptionProductType.Trial; enterprise.partner_type = ABPartnerType.doctor.GetHashCode(); }
            else if (enterprise.enterprise_creation_mode == ABEnterpriseCreationMode.EVENT_ORGANIZER.GetHashCode())
            { sub_product_type = ABSubscriptionProductType.Trial; enterprise.partner_type = ABPartnerType.event_organizer.GetHashCode(); }
            else if (enterprise.enterprise_creation_mode == ABEnterpriseCreationMode.PARTNER.GetHashCode())
            { sub_product_type = ABSubscriptionProductType.Trial; enterprise.partner_type = ABPartnerType.normal.GetHashCode(); }
            else if (enterprise.enterprise_creation_mode == ABEnterpriseCreationMode.NORMAL.GetHashCode())
            { sub_product_type = ABSubscriptionProductType.Trial; }
            else if (enterprise.enterprise_creation_mode == ABEnterpriseCreationMode.CUSTOM.GetHashCode())
            { sub_product_type = (ABSubscriptionProductType)enterprise.subscription_product_type; }

            // Company record for the new enterprise. Almost every licence, tax and social field
            // starts blank or false, and the registration status starts Unregistered. The object
            // is passed by reference to CreateCompany, which also writes into it (for example the
            // company code).
            AbICompanyBasicInformation cbi = new AbICompanyBasicInformation();
            cbi.address = new ABAddressInfo();
            // Copies the template into a fresh ABAddressInfo instead of assigning the same
            // instance, so later edits to one address object do not show in the other.
            cbi.address.Copy(basic_address);
            cbi.business_type = enterprise.business_type;
            cbi.vat_gst_status = AbVATGSTStatus.Unregistered;
            cbi.service_goods_type = AbServiceGoodsType.Both;
            cbi.cin = string.Empty;
            cbi.company_name = enterprise.business_name;
            cbi.custom_license_no = string.Empty;
            cbi.eway_user_name = string.Empty;
            cbi.eway_password = string.Empty;
            cbi.gstn_user_name = string.Empty;
            cbi.gstn_password = string.Empty;
            cbi.drug_license_no = string.Empty;
            cbi.other_license_caption1 = string.Empty;
            cbi.other_license_caption2 = string.Empty;
            cbi.other_license_value1 = string.Empty;
            cbi.other_license_value2 = string.Empty;
            cbi.turnover_lessthan_5cr = false;
            cbi.generate_einv_for_approved_voucher_only = false;
            cbi.esi_no = string.Empty;
            cbi.establishment_code = string.Empty;
            cbi.facebook = string.Empty;
            cbi.linkedin = string.Empty;
            cbi.print_address = string.Empty;
            cbi.market_place_url = string.Empty;
            cbi.pan = string.Empty;
            cbi.rate_of_tax = 0;
            cbi.pf_no = string.Empty;
            // company_name comes from business_name while print_name comes from enterprise_name,
            // so the two can differ on printed documents.
            cbi.print_name = enterprise.enterprise_name;
            cbi.skype = string.Empty;
            cbi.tan = string.Empty;
            cbi.tds_person = string.Empty;
            cbi.twitter = string.Empty;
            cbi.vat_gst_no = string.Empty;
            cbi.website = string.Empty;
            // The partner type decided by the mode chain is carried into the company row and,
            // below, into the user row, so all three agree.
            cbi.partner_type = enterprise.partner_type;
            cbi.coa_template = enterprise.coa_template;
            // Picks the online database by mode: PARTNER signups go to a separate database name
            // and all other modes share one. The same name is put into apiData and into the
            // enterprise row, so later reads find the company in the database where it was
            // created.
            if (enterprise.enterprise_creation_mode == ABEnterpriseCreationMode.PARTNER.GetHashCode())            
            { cbi.online_db_name = "ab_partner"; }
            else
            { cbi.online_db_name = "ab038"; }
            // Set explicitly here. CreateCompany only falls back to its own lowercase default when
            // this is blank.
            cbi.offline_db_name = "MainDB001";

            // Context object passed to every downstream save. It carries the chosen database and
            // the three new ids, so helpers write into the new tenant and not into the caller's
            // session.
            APIExtendedData apiData = new APIExtendedData();
            apiData.db_name = cbi.online_db_name;
            apiData.enterprise_id = enterprise_id;
            apiData.company_id = company_id;
            apiData.user_id = user_id;

            // User record for the first login. user_name is the email, so CreateUser's login-name
            // uniqueness query checks the email a second time, this time against ent_user.
            AbIUserInformation ui = new AbIUserInformation();
            ui.id = user_id;
            ui.address = string.Empty;
            ui.city_name = enterprise.city;
            ui.state_name = enterprise.state;
            ui.country = enterprise.country;
            ui.user_name = enterprise.email_user_id;
            ui.email = enterprise.email_user_id;
            ui.first_name = enterprise.first_name;
            ui.image = null;
            ui.user_signature = null;
            ui.last_name = enterprise.last_name;
            ui.mobile_number = enterprise.contact_number;
            ui.password = enterprise.password;
            // Casts the stored int back to ABPartnerType. Any value set by the mode chain is a
            // defined enum member.
            ui.partner_type = (ABPartnerType)enterprise.partner_type;
            ui.title = enterprise.title;
            ui.inactive = false;
            ui.otp_based_login = false;
            // The first user is mapped only to the new company, and that company is also the
            // default.
            ui.company_id_list = new List<string> { company_id };
            ui.default_company_id = company_id;

            #region Create User Rights
            // Administrator rights for the founding user. Every access channel is open, is_admin
            // is true, and modification and sales-rate changes are allowed. The object is not
            // saved until the role id is attached after CreateUser.
            AbIUserPermission up = new AbIUserPermission();
            // The back-posting and post-dating limits both come from the same shared
            // ABConvertBusiness default.
            up.allow_backdays = ABConvertBusiness.BackPostDaysRights();
            up.allow_postdays = ABConvertBusiness.BackPostDaysRights();
            up.allow_backdays_view = 0;
            up.auto_logout_timer = 0;
            up.multiple_financial_period = true;
            up.access_main_dashboard = true;
            up.access_opening_transaction = true;
            up.master_modification = true;
            up.allow_change_in_sales_rate = true;
            up.allow_voucher_configuration = true;
            up.disallow_desktop_access = false;
            up.disallow_web_access = false;
            up.disallow_mobile_access = false;
            up.disallow_ui_config = false;
            up.disallow_widget = false;
            up.allow_digital_signature = false;
            up.allow_change_in_sales_discount = true;
            up.is_admin = true;
            up.allowed_transaction_modules = new List<AbModules>();
            up.allowed_transaction_modules.Add(AbModules.Retail);
            up.allowed_transaction_modules.Add(AbModules.Sales);
            up.allowed_transaction_modules.Add(AbModules.Inventory);
            up.allowed_transaction_modules.Add(AbModules.Purchase);
            up.allowed_transaction_modules.Add(AbModules.m_FixedAssets);
            up.allowed_transaction_modules.Add(AbModules.Production);
            up.allowed_transaction_modules.Add(AbModules.Financial);
            up.allowed_transaction_modules.Add(AbModules.HR_Payroll);
            up.user_creation_type = AbUserCreationType.Business;
            up.access_type = AbUserAccessType.Custom;
            // Taxation is added to the transaction list after the access settings. That makes nine
            // transaction modules in total, the same nine that SetUserForCompany grants in a
            // different order.
            up.allowed_transaction_modules.Add(AbModules.Taxation);
            up.allowed_report_modules = new List<AbModules>();
            up.allowed_report_modules.Add(AbModules.Retail);
            up.allowed_report_modules.Add(AbModules.Sales);
            up.allowed_report_modules.Add(AbModules.Taxation);
            up.allowed_report_modules.Add(AbModules.Inventory);
            up.allowed_report_modules.Add(AbModules.Purchase);
            up.allowed_report_modules.Add(AbModules.m_FixedAssets);
            up.allowed_report_modules.Add(AbModules.Production);
            up.allowed_report_modules.Add(AbModules.Financial);
            up.allowed_report_modules.Add(AbModules.HR_Payroll);
            // Three dashboard widgets are enabled by default. The report action list below has
            // four entries and omits WhatsApp and Download, which the document action list
            // includes.
            up.allowed_dashboard_modules = new List<AbMenuMaster>();
            up.allowed_dashboard_modules.Add(AbMenuMaster.zzFinanceDashboardLedger);
            up.allowed_dashboard_modules.Add(AbMenuMaster.zzCommonDashboardEInvoice);
            up.allowed_dashboard_modules.Add(AbMenuMaster.zzCommonDashboardManualAnnotation);
            up.allowed_document_action = new List<AbDocumentRightBasedAction>();
            up.allowed_document_action.Add(AbDocumentRightBasedAction.Save);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.Cancel);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.Print);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.SMS);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.Email);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.WhatsApp);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.Download);
            up.allowed_report_action = new List<AbReportRightBasedAction>();
            up.allowed_report_action.Add(AbReportRightBasedAction.Preview);
            up.allowed_report_action.Add(AbReportRightBasedAction.Print);
            up.allowed_report_action.Add(AbReportRightBasedAction.Email);
            up.allowed_report_action.Add(AbReportRightBasedAction.SMS);
            #endregion

            // Everything from here to the end runs in one try. An exception anywhere, including in
            // the messaging steps, is logged and returned as an error carrying the exception
            // message. If SetData has not run yet, none of the queued rows are written.
            try
            {
                #region Get Partner Information
                string referred_by = string.Empty;
                string referred_by_id = string.Empty;
                string manager_id = string.Empty;
                // Looks up the referring partner only for a code that does not start with "#". A
                // "#" code is read later as a numeric CRM account code instead. A blank code
                // leaves referred_by, referred_by_id and manager_id empty.
                if (!string.IsNullOrWhiteSpace(enterprise.partner_code) && !enterprise.partner_code.StartsWith("#"))
                {
                    // The code is escaped and quoted, and the query runs on the Support database.
                    // strError from this read is not checked, so a failed query behaves like no
                    // match.
                    ds = FABDataService.GetMisc(null, "select id, partner_code, manager_id from partner_onboarding where partner_code = '" + EscapeSql(enterprise.partner_code) + "'", DatabaseType.Support, out strError);
                    // The double negative means "the data set has rows". Only the first matching
                    // partner row is used.
                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        DataRow dr = ds.Tables[0].Rows[0];
                        referred_by = ABConvert.ToString(dr["partner_code"]);
                        referred_by_id = ABConvert.ToString(dr["id"]);
                        manager_id = ABConvert.ToString(dr["manager_id"]);
                    }
                }
                #endregion
                // Queues the ent_enterprise insert first, with each argument paired to its
                // parameter type and size. The partner code goes through ABConvert.LeftString with
                // length 6. referred_by_id may be an empty string passed as a Guid parameter when
                // no partner matched.
                lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.ent_enterprise, new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)
                        , new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0)
                        , new QueryParamML(ParamTypeML.String, enterprise.enterprise_name, 100)
                        , new QueryParamML(ParamTypeML.Int, enterprise.enterprise_creation_mode, 0)
                        , new QueryParamML(ParamTypeML.String, enterprise.title, 10)
                        , new QueryParamML(ParamTypeML.String, enterprise.first_name, 50)
                        , new QueryParamML(ParamTypeML.String, enterprise.last_name, 50)
                        , new QueryParamML(ParamTypeML.String, enterprise.email_user_id, 50)
                        , new QueryParamML(ParamTypeML.String, enterprise.contact_number, 50)
                        , new QueryParamML(ParamTypeML.String, enterprise.city, 50)
                        , new QueryParamML(ParamTypeML.String, enterprise.state, 50)
                        , new QueryParamML(ParamTypeML.String, enterprise.country, 50)
                        , new QueryParamML(ParamTypeML.String, enterprise.pincode, 10)
                        , new QueryParamML(ParamTypeML.String, enterprise.business_name, 100)
                        , new QueryParamML(ParamTypeML.Int, enterprise.business_type, 0)
                        , new QueryParamML(ParamTypeML.String, cbi.online_db_name, 20)
                        , new QueryParamML(ParamTypeML.Int, sub_product_type.GetHashCode(), 0)
                        , new QueryParamML(ParamTypeML.String, ABConvert.LeftString(enterprise.partner_code, 6), 0)
                        , new QueryParamML(ParamTypeML.Int, enterprise.partner_type, 0)
                        , new QueryParamML(ParamTypeML.Int, enterprise.partner_ab_category, 0)
                        , new QueryParamML(ParamTypeML.Int, enterprise.register_for.GetHashCode(), 0)
                        , new QueryParamML(ParamTypeML.String, referred_by, 10)
                        , new QueryParamML(ParamTypeML.Guid, referred_by_id, 0)));

                #region Save AB Accounts
                // Clears the earlier error text so that only the result of this Support-database
                // lookup is tested. The lookup decides between creating a new CRM account and
                // updating an existing one.
                strError = string.Empty;
                ds = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.IsEmailExistsInABAccounts, out strError, new QueryParamML(ParamTypeML.String, basic_address.email, 0));
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    // Logs the name, phone and email before returning, so a failed signup can be
                    // traced. The same pattern repeats at each failing step below.
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "****Enterprise Creation Failed: Error in IsEmailExistsInABAccounts, Name: " + enterprise.enterprise_name + ", Phone: " + enterprise.contact_number + ", Email: " + enterprise.email_user_id, "");
                    return new ABServiceRetObject(APIReturnCode.Error, strError);
                }
                // No CRM account exists for the email, so a new one is built and handed to
                // SaveAB_Accounts along with the shared batch.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    ABAccountsInfo aa = new ABAccountsInfo();
                    aa.dated = ABConvert.ToDateTimeString(DateTime.Now);
                    aa.title = enterprise.title;
                    aa.first_name = enterprise.first_name;
                    aa.last_name = enterprise.last_name;
                    aa.address = basic_address.address;
                    aa.city = basic_address.city_name;
                    aa.state = basic_address.state_name;
                    aa.country = basic_address.country;
                    aa.phone_no = basic_address.phone;
                    aa.email_id = basic_address.email;
                    aa.enterprise_id = enterprise_id;
                    aa.business_type = (ABBusinessType)enterprise.business_type;
                    aa.company_name = cbi.company_name;
                    aa.current_solution = ABAccountsCurrentSolution.Others;
                    aa.current_solution_name = ABAccountsCurrentSolution.Others.ToString();
                    aa.industry = ABAccountsIndustry.Others;
                    // industry is fixed to Others, but industry_name takes the business type's
                    // enum name. For example, if business_type is Retail, industry_name is
                    // "Retail" even though industry is Others.
                    aa.industry_name = aa.business_type.ToString();
                    aa.source = ABAccountsSource.Internal;
                    aa.source_emp_id = "";
                    aa.source_name = ABAccountsSource.Internal.ToString();
                    aa.status = ABAccountsStatus.Open;
                    aa.accounts_manager_id = manager_id;
                    // ABConvert.ToString guards against a null partner_code here, because
                    // enterprise.partner_code.StartsWith would be called directly otherwise.
                    if (ABConvert.ToString(enterprise.partner_code).StartsWith("#"))
                    {
                        // A "#" code names an existing CRM account. For example, "#123" becomes
                        // the integer 123 and selects that account's utm values. The found values
                        // overwrite the request's utm fields, and the creative is set to
                        // "Regenerated". If no account matches, the request's own utm values are
                        // kept.
                        DataSet dsUTM = FABDataService.GetMisc(null, "Select utm_source,utm_medium,utm_campaign from ab_accounts where code=" + ABConvert.ToInt32(enterprise.partner_code.Replace("#", "")), DatabaseType.Support, out strError);
                        if (!AbValidateData.IsNotValidDataSet(dsUTM))
                        {
                            enterprise.utm_source = ABConvert.ToString(dsUTM.Tables[0].Rows[0]["utm_source"]);
                            enterprise.utm_medium = ABConvert.ToString(dsUTM.Tables[0].Rows[0]["utm_medium"]);
                            enterprise.utm_campaign = ABConvert.ToString(dsUTM.Tables[0].Rows[0]["utm_campaign"]);
                            enterprise.utm_creative = "Regenerated";
                        }
                        // The CRM account keeps the full "#" code, not the partner code resolved
                        // above.
                        aa.partner_code = enterprise.partner_code;
                    }
                    else
                    {
                        // For a normal partner code this is the code confirmed by
                        // partner_onboarding, or empty if none matched. An unmatched code is
                        // therefore not stored on the account.
                        aa.partner_code = referred_by; ;
                    }
                    aa.closure_remark = "";
                    aa.reg_date = ABConvert.ToDateTimeString(DateTime.Now);
                    aa.subsc_date = "";
                    aa.closure_date = "";
                    aa.utm_source = enterprise.utm_source;
                    aa.utm_medium = enterprise.utm_medium;
                    aa.utm_campaign = enterprise.utm_campaign;
                    aa.utm_creative = enterprise.utm_creative;
                    // The referrer id is passed along with the account, and any writes the call
                    // adds go into the same batch. A non-success result aborts signup with that
                    // result.
                    ret = FABInternalCRMService.SaveAB_Accounts(referred_by_id, aa, lstSetData);
                    if (ret.ReturnCode != APIReturnCode.Success)
                    {
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "****Enterprise Creation Failed: Error in SaveAB_Accounts, Name: " + enterprise.enterprise_name + ", Phone: " + enterprise.contact_number + ", Email: " + enterprise.email_user_id, "");
                        return ret;
                    }
                }
                else
                {
                    // An account already exists for the email. Instead of creating a new one, an
                    // update is queued that links the account's integer code to the new enterprise
                    // id. The account row is therefore not rebuilt and its utm data is left as it
                    // is.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.UpdateABAccountsAtEnterpriseCreation
                        , new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(ds.Tables[0].Rows[0]["code"]), 0)
                        , new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)
                        ));
                }
                #endregion

                #region Create Subscription
                // Queues the subscription for the new company. is_trial is false only in CA mode,
                // the user cap is 5, and the product and period come from the mode chain.
                // CreateSubscription logs its own exceptions and returns nothing, so nothing here
                // can detect a failure.
                CreateSubscription(enterprise_id, company_id, false, new ABSubscriptionInformation
                {
                    from_period = from_period,
                    to_period = to_period,
                    product_type = sub_product_type,
                    partner_code = enterprise.partner_code,
                    is_trial = (enterprise.enterprise_creation_mode != ABEnterpriseCreationMode.CHARTERD_ACCOUNTANT.GetHashCode()),
                    allowed_users = 5,
                }, lstSetData);
                #endregion

                // Queues the company and all its default setup into the batch. On failure the
                // method returns at once; the local lstSetData is dropped and SetData never runs.
                ret = CreateCompany(apiData, enterprise_id, company_id, user_id, cbi, lstSetData);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "****Enterprise Creation Failed: Error in CreateCompany, Name: " + enterprise.enterprise_name + ", Phone: " + enterprise.contact_number + ", Email: " + enterprise.email_user_id, "");
                    return ret;
                }

                #region Create Role
                // Creates the Super Admin role with code "0001" and number 1. SaveUpdate_UserRole
                // is not given lstSetData and its result is not read, so this step runs outside
                // the batch that is committed below.
                AbIUserRoleMaster role = new AbIUserRoleMaster();
                role.id = System.Guid.NewGuid().ToString();
                role.inactive = false;
                role.name = "Super Admin";
                role.code_config.code = "0001";
                role.code_config.code_no = 1;
                FABDataService.SaveUpdate_UserRole(apiData, true, role, true);
                #endregion
                // cbi.default_counter_id is read after CreateCompany has run with the same cbi
                // object. The offline argument is true only when the signup registers for
                // Business, and CreateUser uses it to set the enterprise user row's mode flag.
                ret = CreateUser(apiData, enterprise_id, company_id, cbi.default_counter_id, ui, enterprise.register_for == ABRegisterFor.Business, lstSetData);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "****Enterprise Creation Failed: Error in CreateUser, Name: " + enterprise.enterprise_name + ", Phone: " + enterprise.contact_number + ", Email: " + enterprise.email_user_id, "");
                    return ret;
                }
                // The permission set is tied to the role created above, so the role id must exist
                // before SaveUserPermission queues its rows.
                up.user_role.id = role.id;
                ret = FABConfigurationService.SaveUserPermission(true, apiData, enterprise_id, new List<string> { company_id }, "", user_id, up, lstSetData);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "****Enterprise Creation Failed: Error in SaveUserPermission, Name: " + enterprise.enterprise_name + ", Phone: " + enterprise.contact_number + ", Email: " + enterprise.email_user_id, "");
                    return ret;
                }

                #region Create Partner Otherinfo
                // Only non-customer types get a partner extension record: ca, doctor, event
                // organizer and the normal partner type set by PARTNER mode. It is keyed by the
                // enterprise id.
                if (enterprise.partner_type != ABPartnerType.customer.GetHashCode())
                {
                    ret = FABInternalCRMService.SavePartnerExtendedInfo(new AbIPartnerExtension
                    {
                        id = enterprise_id,
                        first_name = enterprise.first_name,
                        last_name = enterprise.last_name,
                        email = enterprise.email_user_id,
                        primary_phone = enterprise.contact_number,
                        company_name = enterprise.business_name,
                        city = basic_address.city_name,
                        state = basic_address.state_name,
                        country = basic_address.country,
                        pincode = basic_address.pin,
                        longitude = basic_address.longitude,
                        latitude = basic_address.latitude
                    }, lstSetData);
                    if (ret.ReturnCode != APIReturnCode.Success)
                    {
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "****Enterprise Creation Failed: Error in SavePartnerExtendedInfo, Name: " + enterprise.enterprise_name + ", Phone: " + enterprise.contact_number + ", Email: " + enterprise.email_user_id, "");
                        return ret;
                    }
                }
                #endregion
                // Writes every queued row in one call using the new tenant's context. The result
                // replaces ret, so a failed write is what the method returns, and none of the
                // messages below are sent.
                ret = DataAccess.SetData(apiData, lstSetData);
                if (ret.ReturnCode == APIReturnCode.Success)
                {
                    AbIEnterpriseCreateResponse resp = new AbIEnterpriseCreateResponse();
                    resp.enterprise_id = enterprise_id;
                    resp.company_id = company_id;
                    resp.user_id = user_id;
                    // The response JSON is what callers read to learn the new ids. IDValue repeats
                    // the enterprise id on its own.
                    ret.JsonDataTable = ABConvert.ClassToJson(resp);
                    ret.IDValue = enterprise_id;
                    ret.ReturnCode = APIReturnCode.Success;
                    // A welcome email goes out after every successful commit, whatever the mode.
                    // The mail type is fixed, and the partner type is passed along with it. The
                    // greeting joins title, first name and last name with spaces, so a blank title
                    // leaves a leading space.
                    MailDetail m = new MailDetail();
                    m.emailAddressTo = ui.email;
                    m.partnerType = enterprise.partner_type;
                    m.mailtype = mailtypes.User_Welcome_CA;
                    m.name = ui.title + " " + ui.first_name + " " + ui.last_name;
                    ABEmailUtility.SendEmail(apiData, m, ui.id);

                    #region Send Welcome Email
                    // CA signups also get two marketing WhatsApp messages on contact_number, each
                    // with brochure attachments. These are sent after the email and inside the
                    // outer try, so an exception here turns a committed signup into an error
                    // result.
                    if (enterprise.enterprise_creation_mode == ABEnterpriseCreationMode.CHARTERD_ACCOUNTANT.GetHashCode())
                    {
                        string strMessage = "Hi there," + System.Environment.NewLine + "Thanks for joining FenteMexs! Your free 3 years CA Subscription is ready at solution.product.example " + System.Environment.NewLine + "Login with: " + System.Environment.NewLine + " - *Username:* " + ui.email + System.Environment.NewLine + " - *Password:* 123456" + System.Environment.NewLine + "Explore and enjoy!" + System.Environment.NewLine + "Best," + System.Environment.NewLine + "Team FenteMexs" + System.Environment.NewLine;
                        List<string> summary_attachment = new List<string>();
                        summary_attachment.Add("https://product.example/assets/images/pdf/brochure.pdf");

                        ABEmailUtility.SendWhatsAppMessage(apiData, enterprise.contact_number, strMessage, ABMessageType.Marketing, summary_attachment);

                        strMessage = "Hi there," + System.Environment.NewLine + "Dive Deeper with FenteMexs " + System.Environment.NewLine + "Ready to explore more? Check out our videos and brochure to unleash the power of FenteMexs!" + System.Environment.NewLine + "🎥 Videos:" + System.Environment.NewLine + "📄 Brochure:" + System.Environment.NewLine + "Explore and enjoy!" + System.Environment.NewLine + "Best," + System.Environment.NewLine + "Team FenteMexs" + System.Environment.NewLine + "https://www.youtube.com/shorts/rHWnhlmhpLk?feature=share";
                        summary_attachment = new List<string>();
                        summary_attachment.Add("https://product.example/assets/images/pdf/brochure.pdf");
                        summary_attachment.Add("D:\\ISHosting\\AlignBooks\\WebSite\\assets\\images\\pdf\\brochure.pdf");

                        ABEmailUtility.SendWhatsAppMessage(apiData, enterprise.contact_number, strMessage, ABMessageType.Marketing, summary_attachment);
                    }
                    #endregion

                    #region Send Other Messages (Whatapp Schedule on Leads)
                    // Scheduling a follow-up is best effort. Any exception is logged and
                    // swallowed, so a malformed schedule string never changes the success result.
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(ABConvert.ToString(enterprise.schedule_datetime)))
                        {
                            // The string is expected in the form "date|hour-hour". Removing every
                            // space and uppercasing first makes " 3 pm - 4 pm" read as "3PM-4PM".
                            // Only the start hour is used.
                            enterprise.schedule_datetime = enterprise.schedule_datetime.Replace(" ", "").ToUpper();
                            string[] ar = enterprise.schedule_datetime.Split('|');
                            DateTime dt = ABConvert.ToDateTimeFromString(ar[0], "");
                            // A value with no '|' makes ar[1] throw an IndexOutOfRangeException,
                            // which the inner catch logs.
                            string[] ar2 = ar[1].Split('-');
                            // The AM/PM suffix is stripped before conversion, so "3PM" gives 3 and
                            // "11AM" gives 11.
                            int hr = ABConvert.ToInt32(ar2[0].Replace("AM", "").Replace("PM", ""));
                            // Converts to a 24-hour clock. "12AM" becomes 0, "3PM" becomes 15,
                            // "12PM" stays 12, and a bare "9" with no suffix stays 9.
                            if (ar2[0].Contains("AM") && hr == 12) { hr = 0; }
                            if (ar2[0].Contains("PM") && hr < 12) { hr = hr + 12; }
                            // Caps out-of-range hours at the last hour of the day. For example
                            // "23PM" stays 23 and "25" becomes 23. Only values of 24 or more are
                            // changed.
                            if (hr >= 24) { hr = 23; }
                            // Rebuilds the date at the parsed hour with zero minutes and seconds,
                            // discarding any time ABConvert parsed from the date part.
                            dt = new DateTime(dt.Year, dt.Month, dt.Day, hr, 0, 0);
                            // Reads the CRM account code now linked to the new enterprise. It was
                            // written by the batch above, either as a new account or as the update
                            // to an existing one.
                            DataSet dsAccountCode = FABDataService.GetMisc(apiData, "Select code from ab_accounts where enterprise_id = '" + enterprise_id + "'", DatabaseType.Support, out strError);
                            if (!AbValidateData.IsNotValidDataSet(dsAccountCode))
                            {
                                // Records a scheduled WhatsApp follow-up on that account. Outcome,
                                // probability and reasons are fixed defaults, and the CRM user id
                                // is hard-coded. Its result is not read.
                                FABInternalCRMService.SaveAccountCommunication(new ABAccountsCommunication
                                {
                                    accounts_id = ABConvert.ToInt32(dsAccountCode.Tables[0].Rows[0]["code"]),
                                    closure_reason = ABAccountsClosureReason.None,
                                    comm_mode = ABAccountsCommunicationMode.Whatsapp,
                                    comm_outcome = ABAccountsCommunicationOutcome.Busy,
                                    dated = ABConvert.ToDateTimeString(DateTime.Now),
                                    id = Guid.NewGuid().ToString(),
                                    not_contactable_reason = ABAccountsCommunicationNotContactableReason.None,
                                    probablity = ABAccountsProbablity.Low,
                                    schedule_date = ABConvert.ToDateTimeString(dt),
                                    remark = "",
                                    user_id = "00006d29-ee85-4cb4-8fff-d8bd437b101a",
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                    }
                    #endregion
                }

                // The SMS text is built for every path that reaches here. It is sent only when the
                // commit succeeded and contact_number converts through ABConvert.ToInt64 to a
                // non-zero value with at least 10 characters. For example, "12345" is skipped for
                // being too short.
                string strTemplateID = "";
                string strSMSContent = ABEmailUtility.GetSMSString(ABSMSType.Enterprise_TrialCreation, out strTemplateID, enterprise.first_name, enterprise.email_user_id);
                if (ret.ReturnCode == APIReturnCode.Success && ABConvert.ToInt64(enterprise.contact_number) != 0 && enterprise.contact_number.Length >= 10)
                {
                    ABEmailUtility.SendGenericSMS(null, enterprise.contact_number, strSMSContent, ABMessageType.Registration, strTemplateID, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and a traceable summary of the signup, then returns the
                // message prefixed with the method name.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "****Enterprise Creation Failed: Error in CreateFentemexEnterprise, Name: " + enterprise.enterprise_name + ", Phone: " + enterprise.contact_number + ", Email: " + enterprise.email_user_id, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: CreateFentemexEnterprise" + Environment.NewLine + ex.Message.ToString());
            }
            // On the normal path this is SetData's result, with the response JSON attached when
            // that result was a success.
            return ret;
        }

        /// <summary>
        /// Sends a WhatsApp template message to phone_no with the given template parameters and a
        /// fixed user name. An empty string is passed as the integration's first argument.
        /// </summary>
        internal static void SendWhatsAppOperatorPromotion(AbWhatsAppOperatorCampaign campaign, string phone_no, List<string> templateParams)
        {
            Integration.WhatsAppIntegration.MyOperatorInfo info = new Integration.WhatsAppIntegration.MyOperatorInfo();
            info.destination = phone_no;
            info.userName = "Test User";
            info.templateParams = templateParams;

            Integration.IntegrationRetObject ret = Integration.WhatsAppIntegration.MyOperator(string.Empty, info);
        }
        /// <summary>
        /// Writes one row to the support misc log at once instead of adding it to a caller's batch.
        /// The optional parameters default to empty ids, zero counts and empty text.
        /// </summary>
        internal static void InsertLogMisc(AbMiscLogType_Support LogType, string crm_user_id, string from_manager_id = "", string to_manager_id = "", int accounts_code = 0, string company_code = "", int for_days = 0, string remark = "")
        {
            //Insert in Log
            List<SetDataInfo> lstSetData1 = new List<SetDataInfo>();
            // Parameter order must match the InsertSupportLogMisc statement: a new id, the current
            // time, the log type's integer code, the three user ids, the account code, the company
            // code (size 10), days, and the remark (size 200).
            lstSetData1.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.InsertSupportLogMisc
                , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0)
                , new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0)
                , new QueryParamML(ParamTypeML.Int, LogType.GetHashCode(), 0)
                , new QueryParamML(ParamTypeML.Guid, crm_user_id, 0)
                , new QueryParamML(ParamTypeML.Guid, from_manager_id, 0)
                , new QueryParamML(ParamTypeML.Guid, to_manager_id, 0)
                , new QueryParamML(ParamTypeML.Int, accounts_code, 0)
                , new QueryParamML(ParamTypeML.String, company_code, 10)
                , new QueryParamML(ParamTypeML.Int, for_days, 0)
                , new QueryParamML(ParamTypeML.String, remark, 200)
                ));
            // Called with a null context on a private one-item list. The result is not returned,
            // so callers cannot see whether the row was written.
            DataAccess.SetData(null, lstSetData1);
        }
        /// <summary>
        /// Turns a paid license order into a B2B sales invoice inside a fixed billing company. The
        /// steps are: read the order lines and upgrade lines, find or create the buyer as a party,
        /// then build one invoice line per product or upgrade, roll up the totals and save.
        /// Progress and failures are written to the "ABAutoBill" log in numbered stages. The method
        /// returns nothing.
        /// </summary>
        internal static void GenerateAutoInvoiceFromLicenseOrder(string order_id)
        {
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "****** Auto Invoice : ID :  " + order_id + "  " + DateTime.Now.ToString(), "ABAutoBill");

            string strError = "";
            // Every query and save below runs under this fixed enterprise, company, user and
            // database, not the caller's context.
            APIExtendedData apiData = new APIExtendedData();
            apiData.enterprise_id = "cc45d13c-790c-4c30-b3a6-56da162207c0";
            apiData.company_id = "66f72e5d-2a47-455a-9929-6f23bd2164bf";
            apiData.user_id = "797642af-0344-5737-98c3-b8080b047c46";
            apiData.username = "Billing User";
            apiData.db_name = "ab003";
            apiData.api_key = "<API_KEY>";
            DataSet dsData = null;

            #region Email and GST
            // Left-joins the order to its detail lines, so there is one row per product line and
            // the order columns repeat on each row. company_code and company_name come from the
            // line's company and are null when it has none.
            DataSet dsOrder = FABDataService.GetMisc(null, "select O.*" +
                ", ent_company.code as company_code, ent_company.company_name" +
                ", OD.product_type, OD.amount as det_amount " +
                " from lic_order O " +
                " left outer join lic_order_detail OD on OD.order_id = O.id " +
                " left outer join ent_company on ent_company.id = OD.company_id " +
                " where O.id = '" + EscapeSql(order_id) + "'", DatabaseType.Static, out strError);
            // The header fields (email, GST, dates, amounts, payment id) are taken from the first
            // row, because they are identical on every row of the join.
            DataRow dr = dsOrder.Tables[0].Rows[0];
            // Upgrade lines are read separately with their own company columns. They are appended
            // after the product lines below.
            DataSet dsUpgradeList = FABDataService.GetMisc(null, "Select u.upgrade_type, u.amount" +
                ", ent_company.code as company_code, ent_company.company_name" +
                " from lic_order_upgrade_detail u " +
                " left outer join ent_company on ent_company.id = u.company_id " +
                " Where u.order_id = '" + EscapeSql(order_id) + "'", DatabaseType.Static, out strError);
            #endregion

            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Stage 1 - Order DS Fired", "ABAutoBill");

            #region Invoice Header
            AbIInvoice car = new AbIInvoice();
            // Starts as an original B2B invoice with no issue-note reason, no reverse charge and a
            // fixed location.
            car.common_property.TransactionStatMode = AbTransactionStatMode.Original.GetHashCode();
            car.id = System.Guid.NewGuid().ToString();
            car.type = AbInvoiceType.B2B;
            car.reason_for_issue_note = ABReasonForIssueNote.None;
            car.gst_type = 0;
            car.rcm_applicable = false;
            car.location.id = "936ee55b-add1-6d13-e692-40d42ee01568";

            string party_id = "";
            // Looks for an existing party in the billing company that matches either the order's
            // GST number (non-empty and compared case-insensitively) or its billing email, taking
            // the first match. Both values are escaped after uppercasing.
            dsData = FABDataService.GetMisc(apiData, "select id from mst_party "
                + " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'"
                + " and ((ucase(gst) <> '' and ucase(gst) = '" + EscapeSql(ABConvert.ToString(dr["gst_no"]).ToUpper()) + "') Or ucase(billing_email) = '" + EscapeSql(ABConvert.ToString(dr["email"]).ToUpper()) + "')"
                + " limit 1 ", DatabaseType.Online, out strError);
            if (!AbValidateData.IsNotValidDataSet(dsData))
            {
                party_id = ABConvert.ToString(dsData.Tables[0].Rows[0]["id"]);
            }
            else
            {
                // No match, so a new party is built under a fresh GUID. An existing party is
                // reused as it is and never updated from the order.
                AbIPartyMaster p = new AbIPartyMaster();
                party_id = System.Guid.NewGuid().ToString();
                string gst = ABConvert.ToString(dr["gst_no"]);
                // A GST number is kept only when it is exactly 15 characters. Otherwise it is
                // cleared, and the party is later marked Unregistered.
                if (gst.Length == 15)
                {
                    p.gst = ABConvert.ToString(dr["gst_no"]);
                }
                else
                {
                    gst = "";
                    p.gst = "";
                }

                p.billing_address = new ABAddressInfo();
                bool taxpro = false;
                // With a kept GST number, the taxpayer search fills name, address, state, pin, PAN
                // and registration date. taxpro is set only when the reply parses, so a failed
                // search falls back to the order's own fields.
                if (p.gst != "" && p.gst.Length == 15)
                {
                    ABServiceRetObject ret3 = ABGSPIntegrationService.TaxPro.SearchTaxPayer(apiData, p.gst);
                    if (ret3 != null && ret3.ReturnCode == APIReturnCode.Success)
                    {
                        Integration.GSPIntegrationService.SearchTaxPayerResponse ar = ABConvert.JsonToClass(typeof(Integration.GSPIntegrationService.SearchTaxPayerResponse), ret3.JsonDataTableExtn) as Integration.GSPIntegrationService.SearchTaxPayerResponse;
                        if (ar != null)
                        {
                            taxpro = true;
                            p.billing_address.city_name = ar.city;
                            p.billing_address.state = FABImportService.GetID(apiData, AbMenuMaster.GSTState, ar.state_code);
                            p.billing_address.state_name = ar.state_code;
                            p.billing_address.address = ar.address;
                            p.billing_address.pin = ar.pincode;
                            p.pan = ar.pan;
                            // Uses the registered company name, or the contact person when that
                            // name is blank.
                            if (!string.IsNullOrWhiteSpace(ar.company_name))
                            {
                                p.name = ar.company_name;
                            }
                            else { p.name = ar.contact_person; }
                            p.contact_person = ar.contact_person;
                            p.gst_effective_from = ar.reg_date;
                        }
                    }
                }

                p.id = party_id;
                // Without taxpayer data the order supplies name, contact, address and state text,
                // and the GST start date falls back to a fixed value.
                if (!taxpro)
                {
                    p.name = ABConvert.ToString(dr["enterprise_name"]);
                    p.contact_person = ABConvert.ToString(dr["contact_person"]);
                    p.billing_address.address = ABConvert.ToString(dr["billing_address"]);
                    p.billing_address.state_name = ABConvert.ToString(dr["billing_state"]);
                    p.gst_effective_from = ABConvert.ToDateTimeString(new DateTime(2017, 07, 01));
                }
                // The state id is resolved from state_name through FABImportService.GetID. This
                // runs on both paths and overwrites the id set from the taxpayer reply.
                p.billing_address.state = FABImportService.GetID(apiData, AbMenuMaster.Country, p.billing_address.state_name);
                p.billing_address.email = ABConvert.ToString(dr["email"]);
                p.billing_address.phone = ABConvert.ToString(dr["cell_no"]);
                // Every auto-created party is given country "IN" and the same fixed parent ledger.
                // The shipping address is copied from the billing address after these fields are
                // set.
                p.billing_address.country = "IN";
                p.under_ledger_id = "12ab80e0-4b2a-11e7-9a20-14187750bc0e";
                p.code_config = new ABMasterCodeConfig();
                p.is_subparty = false;
                p.is_common = false;
                p.inactive = false;
                p.under_party_id = "";
                p.firm_type = (int)Integration.AbFirmType.Small_Business;
                p.territory_id = "";
                p.fl_names = new List<AbIFLName>();
                p.fl_names.Add(new AbIFLName(AbLanguage.Original, p.name));
                p.print_name = p.name;
                p.shipping_address_same = true;
                p.shipping_address = new ABAddressInfo();
                p.shipping_address.Copy(p.billing_address);
                // Uses the trimmed local gst value: a kept 15-character number makes the party GST
                // Registered, and anything else makes it Unregistered.
                p.gst_category = gst != "" ? AbPartyGSTCategory.GSTRegistered : AbPartyGSTCategory.Unregistered;
                p.tax_style = ABTaxStyle.ExTax;
                p.distance = 0;
                p.cin = "";
                p.tds_applicable = false;
                p.gst_based_tds = false;
                p.tds_section_id = "";
                p.payment_term_id = "";
                p.price_category_id = "";
                p.party_category_id = "";
                p.sales_executive_id = "";
                p.agent_id = "";
                p.transporter_id = "";
                p.root_map_id = "";
                p.credit_limit = 0;
                p.max_credit_days = 0;
                p.interest_rate = 0;
                p.bank_name = "";
                p.bank_branch = "";
                p.bank_account_no = "";
                p.bank_rtgs_no = "";
                p.website = "";
                p.facebook = "";
                p.skype = "";
                p.twitter = "";
                p.linkedin = "";
                p.allow_mobile_access = false;
                p.mobile_access_password = "";
                p.customer_on_watch = false;
                p.image = null;

                // Latitude and longitude are filled only when a pin is known and the coordinates
                // lookup succeeds. Otherwise they stay unset.
                if (!string.IsNullOrWhiteSpace(p.billing_address.pin))
                {
                    Integration.IntegrationRetObject ret2 = Integration.GoogleIntegration.GetCoodinates(ABConvert.ToString(p.billing_address.pin));
                    if (ret2.ReturnCode == Integration.IntegrationReturnCode.Success)
                    {
                        p.billing_address.latitude = ret2.JsonDataTable;
                        p.billing_address.longitude = ret2.JsonDataTableExtn;
                    }
                }
                // A failed or throwing party save is only logged. The method goes on with
                // party_id, which is already set to the new GUID.
                try
                {
                    ABServiceRetObject ret = FABDataService.SaveUpdate_Party(apiData, AbMenuMaster.Party, true, p); ;
                    if (ret.ReturnCode != APIReturnCode.Success)
                    {
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Stage 2 - Party Not Created : " + ret.Message, "ABAutoBill");
                    }
                }
                catch (Exception ex)
                {
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Stage 2 - Party Creation Error : " + p.name + " " + ex.Message, "ABAutoBill");
                }
            }
            // Stops the invoice when the party id is not a GUID. An id found by the query must
            // therefore also be a valid GUID.
            if (AbValidateData.IsValidGUID(party_id) == false)
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Stage 2 - Party Creation Error : Invalid Party ID ", "ABAutoBill");
                return;
            }
            car.party.id = party_id;

            try
            {
                car.party_email = ABConvert.ToString(dr["email"]);
                car.currency_code = "INR";
                car.conversion_rate = 1;
                car.voucher_number = new AbIVoucherNumbering();
                // The order date is used for the invoice date, the reference date and the due
                // date, so the invoice is due on the day it is issued.
                DateTime dt = ABConvert.ToDateTime(dr["vdate"]);
                car.voucher_number.prefix = "N";
                car.vdate = ABConvert.ToDateTimeString(dt);
                car.ref_no = ABConvert.ToString(dr["vno"]);
                car.ref_date = ABConvert.ToDateTimeString(dt);
                // Picks between two cash/bank ledgers. A blank payment id, or one containing
                // "OFFLINEMODE" in any letter case, uses the first. Any other payment id uses the
                // second.
                if (ABConvert.ToString(dr["pay_uq_id"]) == "" || ABConvert.ToString(dr["pay_uq_id"]).ToUpper().Contains("OFFLINEMODE"))
                { car.cash_bank_gl.id = "5bc476da-1d21-74f6-12ba-74b5a1f62bb7"; }
                else
                { car.cash_bank_gl.id = "fd7c5198-8be5-707e-7517-1edab38fc9c6"; }
                car.due_date = ABConvert.ToDateTimeString(dt);
                car.billing_address = ABConvert.ToString(dr["billing_address"]);
                car.party_gst_no = ABConvert.ToString(dr["gst_no"]);
                car.party_contact_person = ABConvert.ToString(dr["contact_person"]);
                car.shipping_address = ABConvert.ToString(dr["billing_address"]);
                car.tax_style = ABTaxStyle.ExTax.GetHashCode();
                car.remark = "";
                car.logistic = new AbILogistic();
                car.udf_list = new List<string>();
                // Five blank user-defined slots are created so that index 0 can be assigned the
                // payment id. The other four stay empty.
                car.udf_list.Add(""); car.udf_list.Add(""); car.udf_list.Add(""); car.udf_list.Add(""); car.udf_list.Add("");
                car.udf_list[0] = ABConvert.ToString(dr["pay_uq_id"]);
                car.item_detail = new List<AbItemDetail>();
                car.document_billing_charges = new AbIDocumentBillingCharges();
                #endregion

                #region Invoice Detail
                // Gathers the lines to bill. There is one entry per order detail row, which
                // carries the order-level promo discount, total and discount, then one entry per
                // upgrade row, where only the amount is known.
                List<AutoInvoiceDetail> aidl = new List<AutoInvoiceDetail>();
                foreach (DataRow dr2 in dsOrder.Tables[0].Rows)
                {
                    AutoInvoiceDetail aid = new AutoInvoiceDetail();
                    aid.ProductType = (ABSubscriptionProductType)ABConvert.ToInt32(dr2["product_type"]);
                    aid.promo_discount = ABConvert.ToDouble(dr2["promo_discount"]);
                    aid.total = ABConvert.ToDouble(dr2["total"]);
                    aid.discount = ABConvert.ToDouble(dr2["discount"]);
                    aid.company_code = ABConvert.ToString(dr2["company_code"]);
                    aid.company_name = ABConvert.ToString(dr2["company_name"]);
                    aid.IsUpgrade = false;
                    aidl.Add(aid);

                }
                if (!AbValidateData.IsNotValidDataSet(dsUpgradeList))
                {
                    foreach (DataRow dr2 in dsUpgradeList.Tables[0].Rows)
                    {
                        AutoInvoiceDetail aid = new AutoInvoiceDetail();
                        aid.IsUpgrade = true;
                        aid.UpgradeType = (AbLicenseUpgradeType)ABConvert.ToInt32(dr2["upgrade_type"]);
                        aid.company_code = ABConvert.ToString(dr2["company_code"]);
                        aid.company_name = ABConvert.ToString(dr2["company_name"]);
                        aid.total = ABConvert.ToDouble(dr2["amount"]);
                        aidl.Add(aid);
                    }
                }
                foreach (AutoInvoiceDetail aid in aidl)
                {
                    AbItemDetail item_detail = new AbItemDetail();
                    item_detail.id = System.Guid.NewGuid().ToString();
                    // Starts from a default item id. Trial products and any product or upgrade
                    // type missing from the switches keep it. Some different types map to the same
                    // item id.
                    item_detail.item.id = "5dafb6b1-2acc-d7c2-da62-957f4f0e58a6";
                    if (!aid.IsUpgrade)
                    {
                        switch (aid.ProductType)
                        {
                            case ABSubscriptionProductType.Trial: break;
                            case ABSubscriptionProductType.BASIC: item_detail.item.id = "01d438f7-7672-c1f7-58df-e77dc67c93ca"; break;
                            case ABSubscriptionProductType.STARTER: item_detail.item.id = "81abc4a8-7391-ec0c-cbf3-afd8926ad143"; break;
                            case ABSubscriptionProductType.ADVANCED: item_detail.item.id = "c61114d8-a842-4a3d-71bc-cf9b5dc69df6"; break;
                            case ABSubscriptionProductType.Mobile_App_Add_On: item_detail.item.id = "5230508c-0a4c-3b11-3979-07739babdb23"; break;
                            case ABSubscriptionProductType.Mobile_App: item_detail.item.id = "790b486c-9da7-a790-ca5e-56763d812966"; break;
                            case ABSubscriptionProductType.PARTNER: item_detail.item.id = "fd7fe30c-10ea-a838-94e3-9cc83c317434"; break;
                            case ABSubscriptionProductType.PARTNER_ADVANCED: item_detail.item.id = "ed9df273-5c54-8d5b-872c-3d671a63485a"; break;
                            case ABSubscriptionProductType.PARTNER_INSTANT: item_detail.item.id = "ed9df273-5c54-8d5b-872c-3d671a63485a"; break;
                            case ABSubscriptionProductType.CUSTOMER_SAP: item_detail.item.id = "36f654cc-6e06-9278-d557-91904e8e82a1"; break;
                            case ABSubscriptionProductType.ENTERPRISE: item_detail.item.id = "7316fe81-fd86-d2da-2d83-7385ddefff30"; break;
                        }
                    }
                    else
                    {
                        switch (aid.UpgradeType)
                        {
                            case AbLicenseUpgradeType.ClearTax: item_detail.item.id = "88ca0a67-e033-c9cb-f986-235eb0f06893"; break;
                            case AbLicenseUpgradeType.Eway: item_detail.item.id = "e0df93dd-1182-4010-9f84-93b3d3afdd2b"; break;
                            case AbLicenseUpgradeType.Schedule: item_detail.item.id = "555de337-8e50-a247-7e02-caba899897cd"; break;
                            case AbLicenseUpgradeType.TaxPro: item_detail.item.id = "6998b3a6-584d-23a7-047a-88fe6cdb3ba0"; break;
                            case AbLicenseUpgradeType.IRIS: item_detail.item.id = "35a657a0-0f0f-fd6e-0117-42a432f47f3c"; break;
                            case AbLicenseUpgradeType.Scan2CA: item_detail.item.id = "eb688253-0e83-17cf-1efc-62366bfbd0ba"; break;
                            case AbLicenseUpgradeType.BankReconciliation: item_detail.item.id = "26d5780a-cfbc-b316-a857-2da496ee90b1"; break;
                            case AbLicenseUpgradeType.IndianShipping: item_detail.item.id = "b6806e47-677f-4c0e-a408-5722e40aa7db"; break;
                            case AbLicenseUpgradeType.FBR: item_detail.item.id = "1dbff1c2-f514-89e9-46b6-17f171b13f38"; break;
                            case AbLicenseUpgradeType.DigiO: item_detail.item.id = "d693809e-eac7-4d74-be79-32f33c78b9c6"; break;
                            case AbLicenseUpgradeType.Advanced: item_detail.item.id = "dcf7d71c-6e47-096a-3b3b-2ea135a6ef18"; break;
                            case AbLicenseUpgradeType.EnterpriseWorkFlow: item_detail.item.id = "9e03dd3b-9774-b1b5-3178-baf605e3d177"; break;
                            case AbLicenseUpgradeType.EnterpriseSecurity: item_detail.item.id = "a5116bbc-0f60-f7cb-97aa-fcb8c473e8da"; break;
                            case AbLicenseUpgradeType.Enterprise: item_detail.item.id = "dcf7d71c-6e47-096a-3b3b-2ea135a6ef18"; break;
                            case AbLicenseUpgradeType.Billmitra: item_detail.item.id = "e7f30f43-de72-41f5-9be8-41c7f1d72b15"; break;
                            case AbLicenseUpgradeType.HR: item_detail.item.id = "fdf78f80-abcd-c375-69e0-d4240a16ffba"; break;
                            case AbLicenseUpgradeType.F_Marine: item_detail.item.id = "e965938d-834d-4790-bbd8-278f1baa7109"; break;
                            case AbLicenseUpgradeType.MobileAccess: item_detail.item.id = "e9e791d4-14fb-7552-173f-a8603bdab5dc"; break;
                            case AbLicenseUpgradeType.AddOnUser: item_detail.item.id = "69bbba93-4483-0065-a4c0-478a2a13b11d"; break;
                            case AbLicenseUpgradeType.AddOnLocation: item_detail.item.id = "c3b9dc99-1896-4297-c4a3-58076e764e7b"; break;
                            case AbLicenseUpgradeType.POS: item_detail.item.id = "6aebd0d8-66c7-c04e-2291-d4c569c82a8a"; ; break;
                            case AbLicenseUpgradeType.Karvy: item_detail.item.id = "536eec49-54a7-6315-0def-8e763c817be3"; break;
                            case AbLicenseUpgradeType.KotakSec: item_detail.item.id = "83ea6f48-443b-87db-c366-ebc96c6f2bd6"; break;
                            case AbLicenseUpgradeType.AngelSec: item_detail.item.id = "688d4ccf-be97-83f1-d761-94015469d05d"; break;
                            case AbLicenseUpgradeType.AddOnCompany: item_detail.item.id = "2bd7bd1e-96e2-8261-e19d-5d72fb213027"; break;
                            case AbLicenseUpgradeType.SAP: item_detail.item.id = "3b1ade6c-ec23-1066-598b-98e9830ac454"; break;
                            case AbLicenseUpgradeType.Campaign_Zoho: item_detail.item.id = "a1d0032f-9c4b-c7a3-99b1-11b4a1eecb14"; break;
                            case AbLicenseUpgradeType.TeamHead: item_detail.item.id = "ed503865-a6e1-d1e4-c41d-513ff0f4bef5"; break;
                            case AbLicenseUpgradeType.Pin_Code_Tag: item_detail.item.id = "83ea6f48-443b-87db-c366-ebc96c6f2bd6"; break;
                            case AbLicenseUpgradeType.SQL_MULTI_USER: item_detail.item.id = "9151ffe0-6c9f-f168-ecd0-f695c9c4ccd1"; break;
                            case AbLicenseUpgradeType.HR_LICENSE: item_detail.item.id = "6cf5413d-e713-bbfc-378c-53b32c004e67"; break;
                        }
                    }
                    // Fetches rate, tax code, unit, description, ledger and salesman for the item,
                    // priced for this party, location and date.
                    ABServiceRetObject ret = FABDataService.GetItemInfo(apiData, item_detail.item.id, 0, car.location.id, car.party.id, "", car.id, car.vdate, AbMenuMaster.Invoice, car.process.id, "", 0, "", "", AbGetItemInfoCallingFrom.StandardMethod); ;
                    AbIItemInfo item_Info = new AbIItemInfo();
                    if (ret != null && ret.ReturnCode == APIReturnCode.Success)
                    {
                        item_Info = ABConvert.JsonToClass(typeof(AbIItemInfo), ret.JsonDataTable) as AbIItemInfo;
                    }
                    else
                    {
                        // When the lookup fails, item_Info stays a new empty object. Its rate is
                        // then zero, so the line is priced from the order amount below.
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Stage 4 - Error Getting Item Info  " + ret.Message, "ABAutoBill");
                    }
                    // Upgrade lines always bill at the ordered amount. Product lines keep the
                    // item's own rate unless that rate is zero.
                    if (item_Info.rate == 0 || aid.IsUpgrade)
                    {
                        item_Info.rate = aid.total;
                    }

                    item_detail.sales_return = ABPOSSalesReturn.SalesReceipts;
                    item_detail.item_info.CopyFrom(item_Info);
                    item_detail.ri_tag = AbReceiptIssue.Issue;
                    item_detail.sub_item.id = "";
                    item_detail.unit.id = item_Info.stock_unit_id;
                    item_detail.gross = 0;
                    item_detail.tare = 0;
                    item_detail.qty = 1;
                    item_detail.free_qty = 0;
                    item_detail.pack_unit.id = "";
                    item_detail.grand_pack_unit.id = "";
                    item_detail.pack_qty = 1;
                    item_detail.rate = item_Info.rate;
                    // Each line is a single unit, so amount equals rate.
                    item_detail.amount = item_detail.qty * item_detail.rate;
                    item_detail.tax.id = item_Info.tax_code_id;
                    // Spreads the order's discounts over the line in proportion to its share. For
                    // example, with amount 1000, total 1000, promo 100 and discount 90: the promo
                    // part is round(1000 × 100 / 1000) = 100, and the allocable part is
                    // round((1000 − 100) × 90 / 900) = 90. Both are rounded to whole units.
                    double discountAmountOnPromoItem = Math.Round(item_detail.amount * (aid.promo_discount / aid.total), 0);
                    double discountAmountOnAllocable = Math.Round((item_detail.amount - discountAmountOnPromoItem) * (aid.discount / (aid.total - aid.promo_discount)), 0);
                    item_detail.tax_rate = item_Info.tax_rate;
                    // Continuing the example, taxable = 1000 − 90 − 100 = 810, and at an 18
                    // percent tax rate tax_amount = 145.8. The tax amount itself is not rounded.
                    item_detail.taxable = item_detail.amount - discountAmountOnAllocable - discountAmountOnPromoItem;
                    item_detail.tax_amount = item_detail.taxable * (item_detail.tax_rate / 100);
                    item_detail.markup_percentage = 0;
                    item_detail.wholesale_markup_per = 0;
                    item_detail.dealer_markup_per = 0;
                    item_detail.advance_amount = 0;
                    item_detail.cess_rate = 0;
                    item_detail.cess_amount = 0;
                    item_detail.state_cess_rate = 0;
                    item_detail.state_cess_amount = 0;
                    item_detail.other_cess_rate = 0;
                    item_detail.other_cess_amount = 0;
                    item_detail.promo_discount_qty = 0;
                    item_detail.promo_discount_value = 0;
                    // Both discounts are carried together as a negative misc1 adjustment; in the
                    // example misc1_value is −190.
                    item_detail.misc1_value = -1 * (discountAmountOnPromoItem + discountAmountOnAllocable);
                    item_detail.misc2_value = 0;
                    item_detail.misc3_value = 0;
                    // The adjustment is restated as a positive percentage of the amount. In the
                    // example, 190 × 100 / 1000 gives a misc1_rate of 19.
                    item_detail.misc1_rate = Math.Abs(item_detail.misc1_value * 100 / item_detail.amount);
                    item_detail.misc2_rate = 0;
                    item_detail.misc3_rate = 0;
                    item_detail.print_description = item_Info.print_description;
                    item_detail.posting_gl.id = item_Info.posting_gl_id;
                    item_detail.salesman.id = item_Info.salesman_id;
                    item_detail.remark = "";
                    // The line records which company it bills for, so a multi-company order stays
                    // traceable per line.
                    item_detail.item_master_udf1 = aid.company_code;
                    item_detail.item_master_udf2 = aid.company_name;
                    item_detail.item_master_udf3 = "";
                    item_detail.item_master_udf4 = "";
                    item_detail.item_master_udf5 = "";

                    // Header totals are running sums over the lines. The cess and promo values
                    // added here are all zero, as set above.
                    car.document_billing_charges.bill_value += item_detail.amount;
                    car.document_billing_charges.cess_amount_total += item_detail.cess_amount;
                    car.document_billing_charges.state_cess_amount_total += item_detail.state_cess_amount;
                    car.document_billing_charges.other_cess_amount_total += item_detail.other_cess_amount;
                    car.document_billing_charges.item_misc1_total += item_detail.misc1_value;
                    car.document_billing_charges.item_misc2_total += item_detail.misc2_value;
                    car.document_billing_charges.item_misc3_total += item_detail.misc3_value;
                    car.document_billing_charges.item_PromoDiscount_total += item_detail.promo_discount_value;
                    car.document_billing_charges.taxable_total += item_detail.taxable;
                    car.document_billing_charges.tax_amount_total += item_detail.tax_amount;
                    car.item_detail.Add(item_detail);
                }

                #endregion

                #region Invoice Footer
                car.document_billing_charges.misc1_value = 0;
                car.document_billing_charges.misc1_rate = 0;
                // The order's stored bill amount is the figure the invoice must reach. Any
                // difference is pushed into round_off rather than into the lines.
                car.document_billing_charges.bill_amount = ABConvert.ToDouble(dr["bill_amount"]);

                // round_off = bill_value + item_misc1_total + tax_amount_total − bill_amount. For
                // example, 1000 − 190 + 145.8 − 956 gives −0.2, and a bill amount of 955 gives
                // 0.8.
                car.document_billing_charges.round_off = (car.document_billing_charges.bill_value + car.document_billing_charges.item_misc1_total
                            + car.document_billing_charges.tax_amount_total - car.document_billing_charges.bill_amount);
                car.agent.id = "";
                car.process.id = "";
                car.jobcard.id = "";
                car.salesman.id = "";
                car.payment_term.id = "";
                car.common_property.edit_remark = "";
                car.warehouse.id = "";
                car.category.id = "";
                car.gst_tds_tax_rate = 0;
                car.gst_tds_taxable = 0;
                car.gst_tds_tax_amount = 0;
                car.attachments = null;
                #endregion

                // Saves the invoice as new in the billing company. A failure is only logged.
                ABServiceRetObject retsi = FABDataService.SaveUpdate_Invoice(apiData, AbMenuMaster.Invoice, true, car, "");
                if (retsi.ReturnCode != APIReturnCode.Success)
                {
                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Stage 3 - Invoice Creation Error  " + retsi.Message, "ABAutoBill");
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Stage 3 - Invoice Creation Error  " + ex.Message, "ABAutoBill");
            }
        }

        #region IVR Call
        /// <summary>
        /// Places a click-to-call from the signed-in user's own phone through the company's
        /// configured IVR integration, then logs the provider's XML reply into ivr_call_log in the
        /// tenant's online database. Returns "Connected" on success and an error object at each
        /// failed step.
        /// </summary>
        internal static ABServiceRetObject ABCRM_IVR_ClickToCall(string from_phone_no, string to_phone_no, string callback_url)
        {
            // The destination is required. from_phone_no as passed in is later replaced by the
            // user's stored phone.
            if (string.IsNullOrWhiteSpace(to_phone_no)) { return new ABServiceRetObject(APIReturnCode.Error, "Phone No Missing"); }
            ABServiceRetObject retC = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                // Builds the tenant context from the current request, passing retC. The user id
                // used in the query comes from that context.
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retC, false);
                string strError = string.Empty;
                DataSet dsU = null;
                dsU = FABDataService.GetMisc(apiData, "select phone_no "
                    + " from ent_user "
                    + " where id = '" + apiData.user_id + "' ", DatabaseType.Online, out strError);
                if (ABConvert.IsEmptyDataSet(dsU)) { return new ABServiceRetObject(APIReturnCode.Error, "User Not found in database"); }
                // The stored phone must be non-empty and at least 10 characters. For example,
                // "98765" is rejected even though it is non-empty.
                if (ABConvert.ToString(dsU.Tables[0].Rows[0]["phone_no"]) == "" || ABConvert.ToString(dsU.Tables[0].Rows[0]["phone_no"]).Length < 10) { return new ABServiceRetObject(APIReturnCode.Error, "User Phone number is missing"); }
                from_phone_no = ABConvert.ToString(dsU.Tables[0].Rows[0]["phone_no"]);

                if (string.IsNullOrWhiteSpace(from_phone_no))
                {
                    from_phone_no = ServerStatic.GetCompanyBasicSetup(apiData).address.phone;
                }
                if (string.IsNullOrWhiteSpace(from_phone_no)) { return new ABServiceRetObject(APIReturnCode.Error, "From Phone No Missing"); }

                // Reads the IVR integration settings for the current company. A missing or failed
                // configuration stops the call before anything is dialled.
                retC = FABConfigurationService.Display_Integration_Config(apiData, "", "", Integration.AbIntegrationType.IVR);
                if (retC == null || retC.ReturnCode != APIReturnCode.Success) { return new ABServiceRetObject(APIReturnCode.Error, "Integration Setup not found"); }

                // The configuration is JSON nested in JSON. The outer response holds config_value,
                // which itself parses into the IVR Setup, and each level is checked for a failed
                // parse.
                AbIIntegrationConfigResponse resp = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), retC.JsonDataTable) as AbIIntegrationConfigResponse;
                if (resp == null) { return new ABServiceRetObject(APIReturnCode.Error, "Integration Setup not Proper in data"); }
                Integration.IVRIntegration.Setup setup = ABConvert.JsonToClass(typeof(Integration.IVRIntegration.Setup), resp.config_value) as Integration.IVRIntegration.Setup;
                if (setup == null) { return new ABServiceRetObject(APIReturnCode.Error, "Integration Setup not proper - not converted in class "); }

                Integration.IntegrationRetObject ret = Integration.IVRIntegration.ABCRM_ClickToCall(setup, from_phone_no, to_phone_no, callback_url);
                if (ret.ReturnCode != Integration.IntegrationReturnCode.Success) { return new ABServiceRetObject(APIReturnCode.Error, ret.Message); }

                // The provider answers in XML. ReadXml turns each element group into a table, and
                // a "Call" table holds the call details.
                System.IO.StringReader xmlSR = new System.IO.StringReader(ret.Message);
                dsU = new DataSet();
                dsU.ReadXml(xmlSR);
                // Only the first Call row is logged. Text fields are escaped, dates are formatted
                // as "yyyy-MM-dd HH:mm:ss", end_time is null, and duration and price are written
                // as numbers. The tenant columns record which enterprise, company and user placed
                // the call.
                if (dsU.Tables.Contains("Call"))
                {
                    DataRow drCall = dsU.Tables["Call"].Rows[0];
                    FABDataService.ExecuteMisc(apiData, ""
                    + " INSERT INTO ivr_call_log(id,updated_at, "
                    + "enterprise_id, "
                    + "company_id, "
                    + "user_id, "
                    + "Sid,"
                                + ("parent_call_sid") + ","
                                + ("date_created") + ","
                                + ("date_updated") + ","
                                + ("to_phone") + ","
                                + ("from_phone") + ","
                                + ("phone_number_sid") + ","
                                + ("status") + ","
                                + ("start_time") + ","
                                + ("end_time") + ","
                                + ("duration") + ","
                                + ("price") + ","
                                + ("direction") + ","
                                + ("answered_by") + ","
                                + ("forwarded_from") + ","
                                + ("caller_name") + ","
                                + ("uri") + ","
                                + ("recording_url") + ") " +
                      " VALUES(uuid(), now(), '"
                        + apiData.enterprise_id + "', '"
                        + apiData.company_id + "', '"
                        + apiData.user_id + "', '"
                              + EscapeSql(drCall["Sid"]) + "','"
                              + EscapeSql(drCall["ParentCallSid"]) + "','"
                              + ABConvert.ToDateTime(drCall["DateCreated"]).ToString("yyyy-MM-dd HH:mm:ss") + "','"
                              + ABConvert.ToDateTime(drCall["DateUpdated"]).ToString("yyyy-MM-dd HH:mm:ss") + "', '"
                              + EscapeSql(drCall["To"]) + "','"
                              + EscapeSql(drCall["From"]) + "','"
                              + EscapeSql(drCall["PhoneNumberSid"]) + "','"
                              + EscapeSql(drCall["Status"]) + "','"
                              + ABConvert.ToDateTime(drCall["StartTime"]).ToString("yyyy-MM-dd HH:mm:ss") + "',"
                              + "null" + ","
                              + ABConvert.ToInt32(drCall["Duration"]) + ", "
                              + ABConvert.ToDouble(drCall["Price"]) + ",'"
                              + EscapeSql(drCall["Direction"]) + "','"
                              + EscapeSql(drCall["AnsweredBy"]) + "','"
                              + EscapeSql(drCall["ForwardedFrom"]) + "','"
                              + EscapeSql(drCall["CallerName"]) + "','"
                              + EscapeSql(drCall["Uri"]) + "','"
                              + EscapeSql(drCall["RecordingUrl"]) + "') "
                        , DatabaseType.Online, null);
                }
                // Returned whenever the integration call succeeded, even when the reply has no
                // Call table and nothing was logged.
                return new ABServiceRetObject(APIReturnCode.Success, "Connected");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
            }
        }
        /// <summary>
        /// Places a click-to-call for a support agent instead of a tenant user. The agent's phone
        /// comes from crm_user in the Support database, and the call is logged there without tenant
        /// columns.
        /// </summary>
        internal static ABServiceRetObject IVR_ClickToCall(string user_id, string from_phone_no, string to_phone_no, string callback_url)
        {
            if (string.IsNullOrWhiteSpace(to_phone_no)) { return new ABServiceRetObject(APIReturnCode.Error, "Phone No Missing"); }

            try
            {
                string strError = string.Empty;
                DataSet ds = null;
                // A GUID user id means the agent's stored phone is used, and it must exist and be
                // at least 10 characters. Without a valid id, the caller's from number is used. If
                // that is blank too, a fixed default number is used.
                if (AbValidateData.IsValidGUID(user_id))
                {
                    ds = FABDataService.GetMisc(null, "select phone from crm_user "
                        + " where id = '" + user_id + "' ", DatabaseType.Support, out strError);
                    if (ABConvert.IsEmptyDataSet(ds)) { return new ABServiceRetObject(APIReturnCode.Error, "Agent Not found in database"); }
                    if (ABConvert.ToString(ds.Tables[0].Rows[0]["phone"]) == "" || ABConvert.ToString(ds.Tables[0].Rows[0]["phone"]).Length < 10) { return new ABServiceRetObject(APIReturnCode.Error, "Agent Phone number is missing"); }
                    from_phone_no = ABConvert.ToString(ds.Tables[0].Rows[0]["phone"]);
                }
                else if (string.IsNullOrWhiteSpace(from_phone_no))
                {
                    from_phone_no = "5550100000";
                }

                // Uses the integration's own setup, not per-company settings as in
                // ABCRM_IVR_ClickToCall.
                Integration.IntegrationRetObject ret = Integration.IVRIntegration.ClickToCall(from_phone_no, to_phone_no, callback_url);
                if (ret.ReturnCode != Integration.IntegrationReturnCode.Success) { return new ABServiceRetObject(APIReturnCode.Error, ret.Message); }

                System.IO.StringReader xmlSR = new System.IO.StringReader(ret.Message);
                ds = new DataSet();
                ds.ReadXml(xmlSR);
                if (ds.Tables.Contains("Call"))
                {
                    DataRow drCall = ds.Tables["Call"].Rows[0];
                    // Same log insert as the tenant version minus the enterprise, company and user
                    // columns, written through the Support database with a null context.
                    FABDataService.ExecuteMisc(null, ""
                    + " INSERT INTO ivr_call_log(id,updated_at, "
                    + "Sid,"
                                + ("parent_call_sid") + ","
                                + ("date_created") + ","
                                + ("date_updated") + ","
                                + ("to_phone") + ","
                                + ("from_phone") + ","
                                + ("phone_number_sid") + ","
                                + ("status") + ","
                                + ("start_time") + ","
                                + ("end_time") + ","
                                + ("duration") + ","
                                + ("price") + ","
                                + ("direction") + ","
                                + ("answered_by") + ","
                                + ("forwarded_from") + ","
                                + ("caller_name") + ","
                                + ("uri") + ","
                                + ("recording_url") + ") " +
                      " VALUES(uuid(), now(), '"
                              + EscapeSql(drCall["Sid"]) + "','"
                              + EscapeSql(drCall["ParentCallSid"]) + "','"
                              + ABConvert.ToDateTime(drCall["DateCreated"]).ToString("yyyy-MM-dd HH:mm:ss") + "','"
                              + ABConvert.ToDateTime(drCall["DateUpdated"]).ToString("yyyy-MM-dd HH:mm:ss") + "', '"
                              + EscapeSql(drCall["To"]) + "','"
                              + EscapeSql(drCall["From"]) + "','"
                              + EscapeSql(drCall["PhoneNumberSid"]) + "','"
                              + EscapeSql(drCall["Status"]) + "','"
                              + ABConvert.ToDateTime(drCall["StartTime"]).ToString("yyyy-MM-dd HH:mm:ss") + "',"
                              + "null" + ","
                              + ABConvert.ToInt32(drCall["Duration"]) + ", "
                              + ABConvert.ToDouble(drCall["Price"]) + ",'"
                              + EscapeSql(drCall["Direction"]) + "','"
                              + EscapeSql(drCall["AnsweredBy"]) + "','"
                              + EscapeSql(drCall["ForwardedFrom"]) + "','"
                              + EscapeSql(drCall["CallerName"]) + "','"
                              + EscapeSql(drCall["Uri"]) + "','"
                              + EscapeSql(drCall["RecordingUrl"]) + "') "
                        , DatabaseType.Support, null);
                }
                return new ABServiceRetObject(APIReturnCode.Success, "Connected");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
            }
        }
        #endregion


        #region Upgrade Subscription Section
        /// <summary>
        /// One line to bill on an auto invoice. For a product line, ProductType and the three order
        /// amounts are used. For an upgrade, IsUpgrade is true, UpgradeType chooses the item, and
        /// total holds the upgrade amount.
        /// </summary>
        private class AutoInvoiceDetail
        {
            internal ABSubscriptionProductType ProductType = ABSubscriptionProductType.Trial;
            internal double promo_discount = 0;
            internal double total = 0;
            internal double discount = 0;
            internal string company_code = "";
            internal string company_name = "";
            internal bool IsUpgrade = false;
            /// <summary>
            /// Left at its default for product lines, where the invoice code does not read it.
            /// </summary>
            internal AbLicenseUpgradeType UpgradeType;
        }
        /// <summary>
        /// Allows an upgrade only from the exact current product and only to a different one. For
        /// example, a company on BASIC may go from BASIC to ADVANCED. Success carries an empty
        /// message.
        /// </summary>
        internal static ABServiceRetObject ValidateUpgrade(string company_name, ABSubscriptionProductType already_product_type, ABSubscriptionProductType from_type, ABSubscriptionProductType to_type)
        {
            // The product name in the message has underscores turned into spaces, so CUSTOMER_SAP
            // prints as "CUSTOMER SAP".
            if (already_product_type != from_type) { return new ABServiceRetObject(APIReturnCode.Error, company_name + " is not subscribed as " + from_type.ToString().Replace("_", " ") + ", so cannot upgrade"); }
            // Reached only when the current product equals from_type, so this rejects a from_type
            // equal to to_type.
            if (already_product_type == to_type) { return new ABServiceRetObject(APIReturnCode.Error, company_name + " is already subscribed as " + to_type.ToString().Replace("_", " ") + ", so cannot upgrade"); }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }
        #endregion


        #region Company Partner Subscription
        /// <summary>
        /// Resolves a partner code to its id. A blank code or no match gives an empty string;
        /// strError is not read, so a failed query gives the same empty result.
        /// </summary>
        internal static string GetPartnerIDFromCode(string partner_code)
        {
            if (string.IsNullOrWhiteSpace(partner_code)) { return string.Empty; }
            string strError = string.Empty;
            DataSet ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetPartnerIDFromCode, out strError, new QueryParamML(ParamTypeML.String, partner_code, 0));
            if (ABConvert.IsEmptyDataSet(ds)) { return ""; }
            return ABConvert.ToString(ds.Tables[0].Rows[0]["id"]);
        }
        /// <summary>
        /// Checks a URL token and returns its owner details as JSON while it is still pending.
        /// url_type 1 and 2 mean it was already accepted or rejected.
        /// </summary>
        internal static ABServiceRetObject ValidateURL(string url_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false);
                string strError = string.Empty;
                // The token is passed as a Guid parameter. A query error is returned as its own
                // message, and no row gives "Invalid URL".
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Static, DataAccess.GetQuerySubType.GetURLInfo, out strError, new QueryParamML(ParamTypeML.Guid, url_id, 0));
                if (!string.IsNullOrWhiteSpace(strError)) { return new ABServiceRetObject(APIReturnCode.Error, strError); }
                if (ABConvert.IsEmptyDataSet(ds)) { return new ABServiceRetObject(APIReturnCode.Error, "Invalid URL"); }
                DataRow dr = ds.Tables[0].Rows[0];
                int url_type = ABConvert.ToInt32(dr["url_type"]);
                // Only types 1 and 2 stop here. Type 0 and any other value fall through and return
                // the info.
                switch (url_type)
                {
                    case 0:  break;
                    case 1: return new ABServiceRetObject(APIReturnCode.Error, "URL Already accepted");
                    case 2: return new ABServiceRetObject(APIReturnCode.Error, "URL Already rejected");
                }
                ABUrlInfo val = new ABUrlInfo();
                val.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
                val.company_id = ABConvert.ToString(dr["company_id"]);
                val.user_id = ABConvert.ToString(dr["user_id"]);
                // status repeats url_type, so a returned object carries the same value in both
                // fields.
                val.status = url_type;
                val.url_type = ABConvert.ToInt32(dr["url_type"]);
                val.partner_type = ABConvert.ToInt32(dr["partner_type"]);
                ret.JsonDataTable = ABConvert.ClassToJson(val);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
            }
        }
        #endregion

        internal static void DeleteOtherCompanyData(string company_id)
        {

        }
        /// <summary>
        /// Queues one subscription row for a company with limits derived from the product type,
        /// plus a flag saying whether international rates apply. The row only reaches the database
        /// when the caller runs SetData on lstSetData. A null SubscriptionInformation queues
        /// nothing, and any exception is logged and swallowed.
        /// </summary>
        internal static void CreateSubscription(string enterprise_id, string company_id, bool buy_now, ABSubscriptionInformation SubscriptionInformation, List<SetDataInfo> lstSetData)
        {
            if (SubscriptionInformation == null) { return; }
            string strSubscriptionGuidID = Guid.NewGuid().ToString();
            try
            {
                // Per-product limits (B2B and B2C documents, items, customers, employees,
                // locations) come from this object and are written into the same row.
                ABSubscriptionAllowed sa = new ABSubscriptionAllowed(SubscriptionInformation.product_type);

                string strError = "";
                // The enterprise's country is read at once from ent_enterprise. If no row comes
                // back, isInternational stays false.
                DataSet ds = FABDataService.GetMisc(null, "select country from ent_enterprise where id = '" + enterprise_id + "'", DatabaseType.Static, out strError);
                bool isInternational = false;
                if (AbValidateData.IsNotValidDataSet(ds) == false)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    // A country code outside the eight listed marks the subscription
                    // international. A listed country is still marked international when its
                    // partner code's rate_type is International. Without a partner code it stays
                    // domestic.
                    if (ABConvert.ToString(dr["country"]) != "IN" &&
                        ABConvert.ToString(dr["country"]) != "AF" &&
                        ABConvert.ToString(dr["country"]) != "BD" &&
                        ABConvert.ToString(dr["country"]) != "BT" &&
                        ABConvert.ToString(dr["country"]) != "MV" &&
                        ABConvert.ToString(dr["country"]) != "NP" &&
                        ABConvert.ToString(dr["country"]) != "PK" &&
                        ABConvert.ToString(dr["country"]) != "LK")
                    {
                        isInternational = true;
                    }
                    else if (!string.IsNullOrWhiteSpace(SubscriptionInformation.partner_code))
                    {
                        ds = FABDataService.GetMisc(null, "select rate_type from partner_onboarding where partner_code = '" + EscapeSql(SubscriptionInformation.partner_code) + "'", DatabaseType.Support, out strError);
                        if (AbValidateData.IsNotValidDataSet(ds) == false)
                        {
                            if (ABConvert.ToInt32(ds.Tables[0].Rows[0]["rate_type"]) == AbPartnerRateType.International.GetHashCode())
                            {
                                isInternational = true;
                            }
                        }
                    }
                }

                // Parameter order must match SaveSubscription: the new row id, the current time,
                // the enterprise and company ids, the period bounds as Date values, the product's
                // integer code, the partner code (size 50), the trial flag, the user cap, the six
                // allowed limits, then 1 or 0 for international.
                lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveSubscription
                    , new QueryParamML(ParamTypeML.Guid, strSubscriptionGuidID, 0)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0)
                    , new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)
                    , new QueryParamML(ParamTypeML.Guid, company_id, 0)
                    , new QueryParamML(ParamTypeML.Date, SubscriptionInformation.from_period, 0)
                    , new QueryParamML(ParamTypeML.Date, SubscriptionInformation.to_period, 0)
                    , new QueryParamML(ParamTypeML.Int, SubscriptionInformation.product_type.GetHashCode(), 0)
                    , new QueryParamML(ParamTypeML.String, SubscriptionInformation.partner_code, 50)
                    , new QueryParamML(ParamTypeML.Bool, SubscriptionInformation.is_trial, 0)
                    , new QueryParamML(ParamTypeML.Int, SubscriptionInformation.allowed_users, 0)
                    , new QueryParamML(ParamTypeML.Int, sa.allowed_b2b, 0)
                    , new QueryParamML(ParamTypeML.Int, sa.allowed_item, 0)
                    , new QueryParamML(ParamTypeML.Int, sa.allowed_customer, 0)
                    , new QueryParamML(ParamTypeML.Int, sa.allowed_b2c, 0)
                    , new QueryParamML(ParamTypeML.Int, sa.allowed_employee, 0)
                    , new QueryParamML(ParamTypeML.Int, sa.allowed_location, 0)
                    , new QueryParamML(ParamTypeML.Int, (isInternational) ? 1 : 0, 0)
                    ));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
            }
        }

        /// <summary>
        /// Returns the user's companies in the enterprise as a quoted, comma-separated list for an
        /// SQL IN clause. For example, two rows a and b give "'a','b'". No rows or a query error
        /// give an empty string.
        /// </summary>
        internal static string GetMappedCompanies(string user_id, string enterprise_id)
        {
            string strError = string.Empty;
            DataSet ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetUserMappingCompany, out strError,
                new QueryParamML(ParamTypeML.Guid, user_id, 0),
                new QueryParamML(ParamTypeML.Guid, enterprise_id, 0));
            if (!string.IsNullOrWhiteSpace(strError)) { return string.Empty; }

            String guest_companies = string.Empty;
            if (ABConvert.IsEmptyDataSet(ds) == false)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                { guest_companies = guest_companies + "'" + dr["company_id"] + "',"; }
                // Drops the trailing comma left by the loop. The data set was checked to have
                // rows, so the string is never empty at this point.
                guest_companies = guest_companies.Remove(guest_companies.Length - 1);
            }
            return guest_companies;
        }
        /// <summary>
        /// Gives an existing user access to one company. It queues the user-company mapping, a
        /// restricted admin permission set and a 15-day trial subscription into the caller's batch.
        /// It returns the permission save's error if that fails, otherwise success.
        /// </summary>
        internal static ABServiceRetObject SetUserForCompany(APIExtendedData apiData, string enterprise_id, string user_id, string company_id, List<SetDataInfo> lstSetData)
        {
            string enterpriseID = enterprise_id;
            string userID = user_id;
            bool guest = false;
            List<string> companyIDList = new List<string>();
            companyIDList.Add(company_id);
            // From_Company_Create is true, so the user's other mappings are not deleted. The
            // default company argument is Guid.Empty, so no default-company update is queued.
            MapUserVsCompany(enterpriseID, userID, guest, companyIDList, Guid.Empty.ToString(), true, lstSetData);

            // Same module and action lists as the founding user's, but opening transactions,
            // master changes, sales rate and discount changes and multiple financial periods are
            // all off.
            AbIUserPermission up = new AbIUserPermission();
            up.allow_backdays = ABConvertBusiness.BackPostDaysRights();
            up.allow_postdays = ABConvertBusiness.BackPostDaysRights();
            up.allow_backdays_view = 0;
            up.auto_logout_timer = 0;
            up.multiple_financial_period = false;
            up.access_main_dashboard = false;
            up.access_opening_transaction = false;
            up.master_modification = false;
            up.allow_change_in_sales_rate = false;
            up.allow_change_in_sales_discount = false;
            up.allow_voucher_configuration = true;
            up.disallow_desktop_access = false;
            up.disallow_web_access = false;
            up.disallow_mobile_access = false;
            up.disallow_ui_config = false;
            up.disallow_widget = false;
            up.allow_digital_signature = false;
            up.is_admin = true;
            up.user_creation_type = AbUserCreationType.Business;
            up.access_type = AbUserAccessType.Custom;
            up.allowed_transaction_modules = new List<AbModules>();
            up.allowed_transaction_modules.Add(AbModules.Retail);
            up.allowed_transaction_modules.Add(AbModules.Sales);
            up.allowed_transaction_modules.Add(AbModules.Inventory);
            up.allowed_transaction_modules.Add(AbModules.Purchase);
            up.allowed_transaction_modules.Add(AbModules.m_FixedAssets);
            up.allowed_transaction_modules.Add(AbModules.Production);
            up.allowed_transaction_modules.Add(AbModules.Financial);
            up.allowed_transaction_modules.Add(AbModules.Taxation);
            up.allowed_transaction_modules.Add(AbModules.HR_Payroll);
            up.allowed_report_modules = new List<AbModules>();
            up.allowed_report_modules.Add(AbModules.Retail);
            up.allowed_report_modules.Add(AbModules.Sales);
            up.allowed_report_modules.Add(AbModules.Taxation);
            up.allowed_report_modules.Add(AbModules.Inventory);
            up.allowed_report_modules.Add(AbModules.Purchase);
            up.allowed_report_modules.Add(AbModules.m_FixedAssets);
            up.allowed_report_modules.Add(AbModules.Production);
            up.allowed_report_modules.Add(AbModules.Financial);
            up.allowed_report_modules.Add(AbModules.HR_Payroll);
            up.allowed_dashboard_modules = new List<AbMenuMaster>();
            up.allowed_dashboard_modules.Add(AbMenuMaster.zzFinanceDashboardLedger);
            up.allowed_dashboard_modules.Add(AbMenuMaster.zzCommonDashboardEInvoice);
            up.allowed_dashboard_modules.Add(AbMenuMaster.zzCommonDashboardManualAnnotation);
            up.allowed_document_action = new List<AbDocumentRightBasedAction>();
            up.allowed_document_action.Add(AbDocumentRightBasedAction.Save);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.Cancel);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.Print);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.SMS);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.Email);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.WhatsApp);
            up.allowed_document_action.Add(AbDocumentRightBasedAction.Download);
            up.allowed_report_action = new List<AbReportRightBasedAction>();
            up.allowed_report_action.Add(AbReportRightBasedAction.Preview);
            up.allowed_report_action.Add(AbReportRightBasedAction.Print);
            up.allowed_report_action.Add(AbReportRightBasedAction.Email);
            up.allowed_report_action.Add(AbReportRightBasedAction.SMS);
            ABServiceRetObject ret = FABConfigurationService.SaveUserPermission(true, apiData, enterprise_id,
                new List<string> { company_id }, "", user_id, up, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) { return ret; }

            // Trial terms match CreateFentemexEnterprise's defaults: 15 days from now, 5 users.
            // The partner code is taken from the caller's context.
            string strFromPeriod = ABConvert.ToDateTimeString(DateTime.Now);
            string strToPeriod = ABConvert.ToDateTimeString(DateTime.Now.AddDays(15));
            ABSubscriptionInformation si = new ABSubscriptionInformation();
            si.from_period = strFromPeriod;
            si.to_period = strToPeriod;
            si.product_type = ABSubscriptionProductType.Trial;
            si.partner_code = apiData.partner_code;
            si.is_trial = true;
            si.allowed_users = 5;
            CreateSubscription(enterprise_id, company_id, false, si, lstSetData);
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Queues the rows that map a user to companies. When the call is not part of company
        /// creation, the user's existing mappings in the enterprise are deleted first, so the list
        /// replaces them instead of adding to them. A null or empty list queues nothing, not even
        /// the delete.
        /// </summary>
        internal static void MapUserVsCompany(string enterprise_id, string user_id, bool is_guest, List<string> company_id_list, string default_company_id, bool From_Company_Create, List<SetDataInfo> lstSetData)
        {
            if (company_id_list == null || company_id_list.Count <= 0) { return; }
            try
            {
                bool verified = false;
                // Only guests are checked for email verification. Any returned row counts as
                // verified, and that flag goes into the guest's mapping rows.
                if (is_guest)
                {
                    string strError = string.Empty;
                    DataSet ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetEmailVerificationForGuestUser, out strError,
                        new QueryParamML(ParamTypeML.Guid, user_id, 0));
                    if (!ABConvert.IsEmptyDataSet(ds))
                    { verified = true; }
                }
                if (!From_Company_Create)
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.Delete_map_user_company
                        , new QueryParamML(ParamTypeML.Guid, user_id, 0)
                        , new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)));
                }

                // One mapping per company, each with a new id. The two fixed ints 1 and 0 are
                // followed by the guest flag and, for guests only, the verified flag.
                foreach (string strCompanyID in company_id_list)
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.MstAddNewSubscribingUser_map_user_company
                    , new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid(), 0)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0)
                    , new QueryParamML(ParamTypeML.Guid, user_id, 0)
                    , new QueryParamML(ParamTypeML.Guid, strCompanyID, 0)
                    , new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)
                    , new QueryParamML(ParamTypeML.Int, 1, 0)
                    , new QueryParamML(ParamTypeML.Int, 0, 0)
                    , new QueryParamML(ParamTypeML.Int, (is_guest) ? 1 : 0, 0)
                    , new QueryParamML(ParamTypeML.Int, (is_guest) ? ABConvert.ToInt32(verified) : 0, 0)
                ));
                }
                // An empty, unparsable or all-zero default company id skips the default update.
                // This is what happens for SetUserForCompany's Guid.Empty argument.
                if (ABConvert.ToGuid(default_company_id) != Guid.Empty)
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.UpdateDefaultCompany
                        , new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)
                        , new QueryParamML(ParamTypeML.Guid, user_id, 0)
                        , new QueryParamML(ParamTypeML.Guid, default_company_id, 0)));
                }

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
            }
        }
        /// <summary>
        /// Queues the rows for a new login. In order: the enterprise user row, whatever
        /// SaveUpdate_User adds, the password row, and the permission data-skip record holding the
        /// default counter. A duplicate login name or a failed user save returns an error, and an
        /// exception returns its message.
        /// </summary>
        internal static ABServiceRetObject CreateUser(APIExtendedData apiData, string enterprise_id, string company_id, string default_counter_id, AbIUserInformation user_info, bool offline, List<SetDataInfo> lstSetData)
        {
            string strError = "";
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                // Login names are unique across the Static database. Any existing match, in any
                // enterprise, rejects the new user before anything is queued.
                DataSet ds = FABDataService.GetMisc(apiData, "select id from ent_user where login_name = '" + EscapeSql(user_info.user_name) + "'", DatabaseType.Static, out strError);
                if (AbValidateData.IsNotValidDataSet(ds) == false)
                { return new ABServiceRetObject(APIReturnCode.Error, "Login Name already exist"); }

                // OnlineMode is true only when the server is not in offline mode and not in the
                // hosted mode. The mode flag written below is 1 when the caller's offline argument
                // or OnlineMode is true. For example, with offline false on an offline-mode server
                // the flag is 0.
                bool OnlineMode = !offlineparameters.offlinemode && FABDataService.IsCalveriaHostedMode() == false;
                lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveUserInEnterprise
                    , new QueryParamML(ParamTypeML.Guid, user_info.id, 0)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0)
                    , new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)
                    , new QueryParamML(ParamTypeML.String, user_info.user_name.Trim(), 50)
                    , new QueryParamML(ParamTypeML.String, user_info.email, 50)
                    , new QueryParamML(ParamTypeML.String, user_info.title, 10)
                    , new QueryParamML(ParamTypeML.String, user_info.first_name, 50)
                    , new QueryParamML(ParamTypeML.String, user_info.last_name, 50)
                    , new QueryParamML(ParamTypeML.String, user_info.mobile_number, 50)
                    , new QueryParamML(ParamTypeML.Int, user_info.partner_type, 0)
                    , new QueryParamML(ParamTypeML.Int, (user_info.inactive) ? 1 : 0, 0)
                    , new QueryParamML(ParamTypeML.Int, (offline | OnlineMode) ? 1 : 0, 0)));

                ret = FABDataService.SaveUpdate_User(apiData, enterprise_id, company_id, true, user_info, lstSetData);
                if (ret.ReturnCode != APIReturnCode.Success) { return ret; }

                // The password row has its own id. The current time is written twice, as the row
                // time and as a second DateTime parameter.
                lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveUserPassword
                    , new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid(), 0)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0)
                    , new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)
                    , new QueryParamML(ParamTypeML.Guid, user_info.id, 0)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0)
                    , new QueryParamML(ParamTypeML.String, user_info.password, 50)));

                ABUserPermissionDataSkip user = new ABUserPermissionDataSkip();
                user.user_id = user_info.id;
                user.default_counter_id = default_counter_id;
                FABDataService.Save_UserPermissionDataSkip(apiData, user, lstSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: CreateUser" + Environment.NewLine + ex.Message.ToString());
            }

            return new ABServiceRetObject(APIReturnCode.Success, "");
        }
        /// <summary>
        /// Copies the sample company's favourite reports to a new user by queuing one insert per
        /// favourite, keeping report type and caption (size 70). An empty or unreadable list is a
        /// success that queues nothing.
        /// </summary>
        internal static ABServiceRetObject AddFavouriteReport(APIExtendedData apiDataSample, string to_enterprise_id, string to_company_id, string to_user_id, List<SetDataInfo> lstSetData)
        {
            ABServiceRetObject ret = FABReportService.GetFavouriteReportMenu(apiDataSample);
            if (ret.ReturnCode != APIReturnCode.Success) { return ret; }

            DataTable dt = ABConvert.JsonToDataTable(ret.JsonDataTable);
            if (dt == null || dt.Rows.Count <= 0) { return new ABServiceRetObject(APIReturnCode.Success, ""); }
            foreach (DataRow dr in dt.Rows)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveReportInFavourite
                    , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0)
                    , new QueryParamML(ParamTypeML.Guid, to_enterprise_id, 0)
                    , new QueryParamML(ParamTypeML.Guid, to_company_id, 0)
                    , new QueryParamML(ParamTypeML.Guid, to_user_id, 0)
                    , new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["report_type"]), 0)
                    , new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["caption"]), 70)
                    ));
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }
        /// <summary>
        /// Copies the sales, purchase and inventory setup from the sample company into the target
        /// company, in that order. It stops at the first failed read or save and returns that
        /// result. Each save is only queued in lstSetData.
        /// </summary>
        internal static ABServiceRetObject CopySetup(APIExtendedData apiDataSample, string to_enterprise_id, string to_company_id, bool AllSetup, List<SetDataInfo> lstSetData)
        {
            ABServiceRetObject ret = FABConfigurationService.Display_CompanySalesSetup(apiDataSample, apiDataSample.company_id);
            if (ret.ReturnCode != APIReturnCode.Success) { return ret; }
            AbISalesSetup ss = ABConvert.JsonToClass(typeof(AbISalesSetup), ret.JsonDataTable) as AbISalesSetup;
            ret = FABConfigurationService.SaveCompanySalesSetup(apiDataSample, to_enterprise_id, to_company_id, ss, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) { return ret; }

            ret = FABConfigurationService.Display_CompanyPurchaseSetup(apiDataSample, apiDataSample.company_id);
            if (ret.ReturnCode != APIReturnCode.Success) { return ret; }
            AbIPurchaseSetup ps = ABConvert.JsonToClass(typeof(AbIPurchaseSetup), ret.JsonDataTable) as AbIPurchaseSetup;
            ret = FABConfigurationService.SaveCompanyPurchaseSetup(apiDataSample, to_enterprise_id, to_company_id, ps, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) { return ret; }

            ret = FABConfigurationService.Display_CompanyInventorySetup(apiDataSample, apiDataSample.company_id);
            if (ret.ReturnCode != APIReturnCode.Success) { return ret; }
            AbIInventorySetup inv = ABConvert.JsonToClass(typeof(AbIInventorySetup), ret.JsonDataTable) as AbIInventorySetup;
            ret = FABConfigurationService.Update_CompanyInventorySetup(apiDataSample, to_enterprise_id, to_company_id, inv, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) { return ret; }

            return new ABServiceRetObject(APIReturnCode.Success, "");
        }
        /// <summary>
        /// Queues a new company with all its defaults. That covers the company row, the basic
        /// information, general and finance setup, sales, purchase and inventory setup (copied from
        /// a sample company or filled with built-in defaults), payroll, per-document configuration,
        /// favourites, default records and an SMS credit. It returns the first failed checked step,
        /// or an exception's message.
        /// </summary>
        internal static ABServiceRetObject CreateCompany(APIExtendedData apiData, string enterprise_id, string company_id, string user_id, AbICompanyBasicInformation CompanyBasicInfo, List<SetDataInfo> lstSetData)
        {
            string strError = string.Empty;
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            AbCurrency currency = new AbCurrency();
            try
            {
                #region Currency Info
                // The currency comes from the company country's currency code. For example, a
                // country whose currency code is INR takes its name, symbol and decimal digits
                // from that code's entry.
                AbCurrencyInfo ci = FABUtilityService.GetCurrencyInfo(FABUtilityService.GetCountryInfo(CompanyBasicInfo.address.country).currency_code);
                currency.code = ci.code;
                currency.name = ci.name;
                currency.currency_symbol = ci.currency_symbol;
                currency.decimal_digit = ci.decimal_digit;
                #endregion

                #region Calc Code
                // The code is cleared first so that a stale value on the passed object is never
                // kept. An existing company code is reused; otherwise a new one is derived.
                CompanyBasicInfo.code = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Static, DataAccess.GetQuerySubType.GetCompanyCode, out strError, new QueryParamML(ParamTypeML.Guid, company_id, 0));
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    CompanyBasicInfo.code = ABConvert.ToString(dr["company_code"]);
                    if (string.IsNullOrWhiteSpace(CompanyBasicInfo.code))
                    {
                        // A new code is the current maximum plus one, zero-padded to six digits.
                        // For example, a maximum of 41 gives "000042".
                        int code_no = ABConvert.ToInt32(dr["max_company_code"]) + 1;
                        CompanyBasicInfo.code = code_no.ToString("D6");
                    }
                }
                else
                {
                    // No row at all gives the first code, "000001".
                    CompanyBasicInfo.code = 1.ToString("D6");
                }
                #endregion

                // Only a blank offline database name is defaulted, so CreateFentemexEnterprise's
                // explicit value is kept as it is.
                if (string.IsNullOrWhiteSpace(CompanyBasicInfo.offline_db_name)) { CompanyBasicInfo.offline_db_name = "maindb001"; }

                // The company row is queued before its basic information, with the code (size 10)
                // and the offline database name (size 20) calculated above.
                lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveEntCompanyInEnterpriseDB
                    , new QueryParamML(ParamTypeML.Guid, company_id, 0)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0)
                    , new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)
                    , new QueryParamML(ParamTypeML.String, CompanyBasicInfo.company_name, 100)
                    , new QueryParamML(ParamTypeML.Int, CompanyBasicInfo.business_type, 0)
                    , new QueryParamML(ParamTypeML.Int, CompanyBasicInfo.partner_type, 0)
                    , new QueryParamML(ParamTypeML.String, CompanyBasicInfo.code, 10)
                    , new QueryParamML(ParamTypeML.String, CompanyBasicInfo.offline_db_name, 20)
                    , new QueryParamML(ParamTypeML.Int, 0, 0)
                    ));

                ret = FABConfigurationService.SaveUpdateCompanyBasicInformation(apiData, enterprise_id, company_id, CompanyBasicInfo, lstSetData);
                if (ret.ReturnCode != APIReturnCode.Success) { return ret; }

                #region Save GeneralSetup
                // Single-currency, single-location setup with a "Branch" label and the sample
                // company shown. The book start date first defaults to the start of the current
                // calendar year.
                AbICompanyGeneralSetup GeneralSetupInfo = new AbICompanyGeneralSetup();
                GeneralSetupInfo.is_multi_currency = false;
                GeneralSetupInfo.is_multi_location = false;
                GeneralSetupInfo.location_label = "Branch";
                GeneralSetupInfo.manage_document_history = false;
                GeneralSetupInfo.remove_currency_symbol_in_report = false;
                GeneralSetupInfo.show_sample_company = true;
                GeneralSetupInfo.parent_company_id = "";
                GeneralSetupInfo.default_approval = "";
                GeneralSetupInfo.business_type = (ABBusinessType)CompanyBasicInfo.business_type;
                GeneralSetupInfo.mobile_item_selection_mode = ABMobItemSelectionMode.Default;
                GeneralSetupInfo.dashboard_figures_in = ABDashboardFigure.Actual;
                GeneralSetupInfo.book_start_date = ABConvert.ToDateTimeString(new DateTime(DateTime.Now.Year, 1, 1));
                // For country code IN the books start in April. When the current month is January
                // to March the start is April of the previous year, otherwise April of this year.
                // IN also uses manual tax and cess entry and party-wise accounting.
                if (CompanyBasicInfo.address.country.ToUpper().Trim() == "IN")
                {
                    if (DateTime.Now.Month <= 3)
                    {
                        GeneralSetupInfo.book_start_date = ABConvert.ToDateTimeString(new DateTime(DateTime.Now.Year - 1, 4, 1));
                    }
                    else
                    {
                        GeneralSetupInfo.book_start_date = ABConvert.ToDateTimeString(new DateTime(DateTime.Now.Year, 4, 1));
                    }
                    GeneralSetupInfo.tax_applicable_in_sales_purchase = ABTaxInSalesPurchase.Manual;
                    GeneralSetupInfo.accounting_method = ABAccountingMethod.Partywise;
                    GeneralSetupInfo.cess_applicable = ABCessApplicable.Manual;
                }
                else if (FABDataService.IsNepalCase(CompanyBasicInfo.address.country))
                {
                    // For the Nepal case the year turns over at the end of 14 July. On or before
                    // that moment the books start on 15 July of the previous year, otherwise on 15
                    // July of this year. Tax is automatic and cess is off.
                    if (DateTime.Now <= new DateTime(DateTime.Now.Year, 7, 14, 23, 59, 59))
                    {
                        GeneralSetupInfo.book_start_date = ABConvert.ToDateTimeString(new DateTime(DateTime.Now.Year - 1, 7, 15));
                    }
                    else
                    {
                        GeneralSetupInfo.book_start_date = ABConvert.ToDateTimeString(new DateTime(DateTime.Now.Year, 7, 15));
                    }
                    GeneralSetupInfo.tax_applicable_in_sales_purchase = ABTaxInSalesPurchase.Automatic;
                    GeneralSetupInfo.cess_applicable = ABCessApplicable.None;
                    GeneralSetupInfo.accounting_method = ABAccountingMethod.Partywise;
                }
                else
                {
                    // Other countries keep the calendar-year start, with automatic tax, no cess
                    // and payment-adjusted accounting.
                    GeneralSetupInfo.tax_applicable_in_sales_purchase = ABTaxInSalesPurchase.Automatic;
                    GeneralSetupInfo.accounting_method = ABAccountingMethod.PaymentAdjusted;
                    GeneralSetupInfo.cess_applicable = ABCessApplicable.None;
                }

                GeneralSetupInfo.base_currency_code = currency.code;
                GeneralSetupInfo.sms_url = "";
                GeneralSetupInfo.whatsapp_url = "";
                GeneralSetupInfo.whatsapp_user_name = "";
                GeneralSetupInfo.whatsapp_password = "";
                GeneralSetupInfo.google_api_key = "";

                // Default ageing buckets are filled into the three ageing lists of the setup
                // object before it is saved.
                GeneralSetupInfo.SetDefaultAgeing(GeneralSetupInfo.customer_ageing);
                GeneralSetupInfo.SetDefaultAgeing(GeneralSetupInfo.vendor_ageing);
                GeneralSetupInfo.SetDefaultAgeing(GeneralSetupInfo.stock_ageing);

                ret = FABConfigurationService.SaveCompanyGeneralSetup(apiData, enterprise_id, company_id, GeneralSetupInfo, lstSetData);
                if (ret.ReturnCode != APIReturnCode.Success) { return ret; }
                #endregion

                #region Save FinanceSetup
                AbIFinanceSetup FinanceSetupInfo = new AbIFinanceSetup();
                FinanceSetupInfo.budget_exceed_control = ABBudgetExceedControl.AsPerGLSetting;
                FinanceSetupInfo.budget_action = ABBudgetActionType.Thrw_No_Warn_OnBudgetAbove;
                FinanceSetupInfo.bank_reconciallation_option = ABBankReconciallationOption.Date;
                FinanceSetupInfo.zoom_level_from_fin_statement = ABZoomLevelFromFinStatement.Voucher;
                FinanceSetupInfo.manage_outstanding_at = ABManageOutstandingAt.Voucher;

                FinanceSetupInfo.document_classification = false;
                FinanceSetupInfo.allow_negative_cash = true;

                FinanceSetupInfo.tds_applicable = false;
                // TDS is switched on only for country code IN. The finance save's result is not
                // read, so it does not stop company creation.
                if (CompanyBasicInfo.address.country.ToUpper().Trim() == "IN")
                {
                    FinanceSetupInfo.tds_applicable = true;
                }

                FABConfigurationService.SaveCompanyFinanceSetup(apiData, enterprise_id, company_id, FinanceSetupInfo, lstSetData);
                #endregion

                #region Copy Sample Data In Case of Retail and HO, Default data in all other cases
                // The business type selects a sample company. A valid GUID here means setups,
                // favourites and the email, SMS and print templates are copied from that sample,
                // under a fixed sample enterprise and user.
                string sample_company_id = ABConvertBusiness.GetSampleCompany((ABBusinessType)CompanyBasicInfo.business_type);
                APIExtendedData apiSampleData = new APIExtendedData();
                bool default_data_filled = false;
                if (AbValidateData.IsValidGUID(sample_company_id))
                {
                    apiSampleData.enterprise_id = "18901e78-f539-4a80-8b2c-36690c99246a";
                    apiSampleData.company_id = sample_company_id;
                    apiSampleData.user_id = "4cceafbe-c414-428a-b30c-2036c2b0f862";
                    apiSampleData.db_name = FABDataService.GetDBName(apiSampleData, apiSampleData.enterprise_id);
                    try
                    {
                        // A sample copy that fails or throws is ignored, and the built-in defaults
                        // below are used instead. A partial copy may already have queued some rows
                        // before the failure.
                        if (CopySetup(apiSampleData, enterprise_id, company_id, false, lstSetData).ReturnCode == APIReturnCode.Success)
                        { default_data_filled = true; }
                    }
                    catch (Exception) { }
                }
                // Built-in purchase, sales and inventory defaults are used when no sample was
                // copied, each saved in turn. A failed save returns at once.
                if (!default_data_filled)
                {
                    AbIPurchaseSetup PPS = new AbIPurchaseSetup();
                    PPS.billing_setup_document_wise = new List<ABBillingSetup>();
                    PPS.billing_setup_item_wise = new List<ABBillingSetup>();
                    PPS.document_classification = false;
                    PPS.input_logistic = true;
                    PPS.required_agent = true;
                    PPS.input_billing_charges_on_grn = false;
                    PPS.select_rate_category_on_document = false;
                    PPS.purchase_document_udf = new List<ABCustomFields>();
                    PPS.vendor_master_udf = new List<ABCustomFields>();
                    PPS.Vendor_label = "Vendor";
                    ret = FABConfigurationService.SaveCompanyPurchaseSetup(apiData, enterprise_id, company_id, PPS, lstSetData);
                    if (ret.ReturnCode != APIReturnCode.Success) { return ret; }

                    //Save SalesSetup
                    AbISalesSetup PSS = new AbISalesSetup();
                    PSS.billing_setup_document_wise = new List<ABBillingSetup>();
                    PSS.billing_setup_item_wise = new List<ABBillingSetup>();
                    PSS.customer_master_udf = new List<ABCustomFields>();
                    PSS.pos_customer_master_udf = new List<ABCustomFields>();
                    PSS.markup_based_sales_rate = false;
                    PSS.input_billing_charges_on_delivery = false;
                    PSS.sales_rate_based_on_parent_company = false;
                    PSS.use_multiple_mrp = false;
                    PSS.customer_label = "Customer";
                    PSS.document_classification = false;
                    PSS.input_logistic = false;
                    PSS.manage_party_credit_control = true;
                    PSS.sales_document_udf = new List<ABCustomFields>();
                    ret = FABConfigurationService.SaveCompanySalesSetup(apiData, enterprise_id, company_id, PSS, lstSetData);
                    if (ret.ReturnCode != APIReturnCode.Success) { return ret; }

                    //Save Inventory Setup
                    AbIInventorySetup InvSetup = new AbIInventorySetup();
                    InvSetup.batch_wise_inventory = false;
                    InvSetup.check_batch_balance = false;
                    InvSetup.use_line_level_barcode = false;
                    InvSetup.disallow_unit_change = false;
                    InvSetup.allow_salesreturn_in_stockval = false;
                    InvSetup.allow_change_rate_per_unit = false;
                    // Attribute lists are stored as comma-joined integer codes of the enum
                    // members, for example the expiry-date and manufacture-date codes joined with
                    // a comma.
                    InvSetup.batch_detail_attributes = ((int)AbBatchDetailAttribute.ExpDate).ToString() + "," + ((int)AbBatchDetailAttribute.ManDate).ToString();
                    InvSetup.dimension_attributes = ((int)AbDimensionAttribute.Size).ToString() + "," + ((int)AbDimensionAttribute.Color).ToString() + "," + ((int)AbDimensionAttribute.Grade).ToString() + "," + ((int)AbDimensionAttribute.Brand).ToString();
                    InvSetup.document_classification = false;
                    InvSetup.item_label = "Item";
                    InvSetup.item_serialno_required = false;
                    InvSetup.item_dimension_required = false;
                    InvSetup.check_serial_balance = false;
                    InvSetup.check_duplicate_serial_inward = false;
                    InvSetup.show_bundle_detail = false;
                    InvSetup.subitem_wise_stock_checking = false;
                    InvSetup.maintain_packing_unit = false;
                    InvSetup.unit_option = ABUnitOption.SingleStockingUnit;
                    InvSetup.maintain_gross_tare_weight = false;
                    InvSetup.item_document_attribute_input_as = ABItemDocumentAttributeInputAs.SelectionBox;
                    InvSetup.manage_minimum_stock = true;
                    InvSetup.manage_warehouse_option = ABWarehouseOption.Item_detail;
                    InvSetup.no_of_serial_fields = ABNoOfSrFields.One.GetHashCode();
                    InvSetup.sales_days = 30;
                    InvSetup.stock_days = 15;
                    InvSetup.free_qty = ABFreeQtyOption.Plus;
                    InvSetup.issue_to_floor_treat_as = ABIssueToProdFloorTreatAs.IssueOfMaterials;
                    InvSetup.stock_value_in_balance_sheet = ABStockValueInBS.Seperate_WIP_AccountInBS;
                    InvSetup.exp_man_date_format = ABExpManDateFormat.MM_YYYY;
                    InvSetup.check_batch_expiry_in_sales = ABCheckBatchExpiryInSales.NoCheck;
                    InvSetup.stock_valuation_method = ABStockValuationMethod.WeightedAverage;
                    InvSetup.ItemCodingConfiguration = ABItemCodingConfiguration.Manual;
                    InvSetup.item_selection = ABItemSelection.Description;
                    InvSetup.attribute_based_extra_cost = ABAttributeBasedExtraCost.None;
                    InvSetup.check_item_duplicity_based_on = ABCheckItemDuplicityBasedOn.StyleColorSize;
                    InvSetup.item_rate_decimal = 2;
                    InvSetup.allow_negative_stock = false;
                    InvSetup.sub_item = AbSubItemSetup.NA;
                    InvSetup.use_barcode_lookup = false;
                    InvSetup.lookup_on = AbLookupOn.Barcode;
                    InvSetup.item_master_udf = new List<ABCustomFields>();
                    InvSetup.item_document_attribute = new List<ABCustomFields>();
                    InvSetup.fixed_asset_attribute = new List<ABCustomFields>();
                    InvSetup.item_master_attribute = new List<ABCustomFields>();
                    InvSetup.sub_item_master_attribute = new List<ABCustomFields>();
                    InvSetup.inventory_document_udf = new List<ABCustomFields>();
                    InvSetup.print_description_on_document = false;
                    InvSetup.input_service_date = false;
                    InvSetup.service_location = false;
                    InvSetup.service_item_description = new List<string>();
                    // Five blank service item descriptions, one per slot.
                    for (int i = 1; i <= 5; i++)
                    {
                        InvSetup.service_item_description.Add("");
                    }
                    ret = FABConfigurationService.Update_CompanyInventorySetup(apiData, enterprise_id, company_id, InvSetup, lstSetData);
                    if (ret.ReturnCode != APIReturnCode.Success) { return ret; }
                }
                #endregion

                #region Save HRPayrollSetup
                // Payroll starts with a single taxable Basic component, which is
                // attendance-dependent and not editable.
                List<AbIHRPayrollSalary> sal = new List<AbIHRPayrollSalary>();
                AbIHRPayrollSalary ss = new AbIHRPayrollSalary();
                ss.add_deduct = ABBillSetupAddDeduct.Add;
                ss.alias = "B";
                ss.seq = 1;
                ss.description = "Basic";
                ss.editable = false;
                ss.presence_dependent = true;
                ss.roundoff = AbRoundOffTypes.Absolute;
                ss.salary_component = ABSalaryComoponentType.Basic;
                ss.taxable = true;
                sal.Add(ss);
                ret = FABConfigurationService.SaveUpdate_HRSalarySetup(apiData, enterprise_id, company_id, sal, lstSetData);

                AbIHRPayrollStatutory ss1 = new AbIHRPayrollStatutory();
                ss1.esi_applicable = true;
                ss1.esi_calculation = "B";
                ss1.pf_applicable = true;
                ss1.pf_calculation = "B";
                ss1.lwf_applicable = true;
                ss1.tds_applicable = true;
                ss1.tds_roundoff = 0;
                ss1.pt_applicable = true;
                ss1.pt_roundoff = 0;
                ss1.pt_calculation = "B";
                // The statutory rates and limits come from the rule for today and the company's
                // country. Every ESI, PF and LWF figure below is copied field by field from that
                // rule.
                ABHR_PFRule rule = FABHRPayroll.GetHR_PFRule(DateTime.Now, CompanyBasicInfo.address.country);
                ss1.esi_max_amount = rule.esi_max_amount;
                ss1.esi_roundoff = rule.esi_roundoff;
                ss1.esi_rate_employee_per = rule.esi_rate_employee_per;
                ss1.esi_rate_employer_per = rule.esi_rate_employer_per;
                ss1.esi_rate_minimum = rule.esi_rate_minimum;
                ss1.pf_max_amount = rule.pf_max_amount;
                ss1.pf_roundoff = rule.pf_roundoff;
                ss1.pf_rate_accno1_employee_per = rule.pf_rate_accno1_employee_per;
                ss1.pf_rate_accno1_employer_per = rule.pf_rate_accno1_employer_per;
                ss1.pf_rate_accno1_minimum = rule.pf_rate_accno1_minimum;
                ss1.pf_rate_accno2_employer_per = rule.pf_rate_accno2_employer_per;
                ss1.pf_rate_accno2_minimum = rule.pf_rate_accno2_minimum;
                ss1.pf_rate_accno10_employer_per = rule.pf_rate_accno10_employer_per;
                ss1.pf_rate_accno10_minimum = rule.pf_rate_accno10_minimum;
                ss1.pf_rate_accno21_employer_per = rule.pf_rate_accno21_employer_per;
                ss1.pf_rate_accno21_minimum = rule.pf_rate_accno21_minimum;
                ss1.pf_rate_accno22_employer_per = rule.pf_rate_accno22_employer_per;
                ss1.pf_rate_accno22_minimum = rule.pf_rate_accno22_minimum;
                ss1.lwf_max_amount = rule.lwf_max_amount;
                FABConfigurationService.SaveUpdate_HRStatutorySetup(apiData, enterprise_id, company_id, ss1, lstSetData);

                AbIHRPayrollOvertime ss2 = new AbIHRPayrollOvertime();
                FABConfigurationService.SaveUpdate_HROvertimeSetup(apiData, enterprise_id, company_id, ss2, lstSetData);

                AbIHRPayrollOthers ss3 = new AbIHRPayrollOthers();
                ss3.payroll_cutoff_date = 32;
                ss3.first_weekly_off = ABDayOfWeek.Sunday;
                FABConfigurationService.SaveUpdate_HROtherSetup(apiData, enterprise_id, company_id, ss3, lstSetData);
                #endregion

                #region Document Setup and SMS Credit
                // Runs in every case. When no sample exists, apiSampleData has no company id, so
                // every document gets built-in templates instead of copied ones.
                SaveDefaultDocumentSetup(apiSampleData, apiData, enterprise_id, company_id, lstSetData);
                if (AbValidateData.IsValidGUID(sample_company_id))
                {
                    // Favourites are copied only from a real sample company.
                    AddFavouriteReport(apiSampleData, enterprise_id, company_id, user_id, lstSetData);
                }
                #endregion
                FABConfigurationService.InsertDefaultRecords(apiData, enterprise_id, company_id, CompanyBasicInfo, currency, lstSetData);

                // In offline mode the 100-credit SMS top-up is posted as JSON to the utility
                // service at once. Otherwise it is queued into the batch with the rest.
                if (offlineparameters.offlinemode)
                {
                    dynamic jsonMechineuseData = new Newtonsoft.Json.Linq.JObject();
                    jsonMechineuseData.company_id = company_id;
                    jsonMechineuseData.count = 100;
                    string postData = jsonMechineuseData.ToString(Newtonsoft.Json.Formatting.None);
                    FABDataService.postData("CreditSMS", postData, "ABUtilityService", false);
                }
                else
                {
                    FABUtilityService.CreditSMS(apiData, 100, lstSetData);
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: CreateCompany" + Environment.NewLine + ex.Message.ToString());
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }
        /// <summary>
        /// Maps a product type to its SMS allowance, for example 300 for BASIC and 3600 for
        /// ENTERPRISE and CUSTOMER_SAP. Any other type gives 0.
        /// </summary>
        internal static int GetSMSCount(ABSubscriptionProductType product_type)
        {
            switch (product_type)
            {
                case ABSubscriptionProductType.Trial: return 100;
                case ABSubscriptionProductType.BASIC: return 300;
                case ABSubscriptionProductType.STARTER: return 600;
                case ABSubscriptionProductType.ADVANCED: return 1200;
                case ABSubscriptionProductType.ENTERPRISE: return 3600;
                case ABSubscriptionProductType.CUSTOMER_SAP: return 3600;
            }
            return 0;
        }

        /// <summary>
        /// Queues the default configuration for every transaction-type document: numbering, parent
        /// document, email, SMS and WhatsApp templates, approval and print layout. Templates and
        /// print settings are copied from the sample company when one is set, otherwise built-in
        /// defaults are used.
        /// </summary>
        private static void SaveDefaultDocumentSetup(APIExtendedData apiDataSample, APIExtendedData apiData, string enterprise_id, string company_id, List<SetDataInfo> lstSetData)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            string strError = "";
            DataSet dsSample = null;
            DataSet dsPrintSample = null;
            { //Copy All Parameters from Sample Company
                // The sample's email/SMS and print settings are each read once here and then
                // handed to the display calls inside the loop, so there is not one query per
                // document.
                if (AbValidateData.IsValidGUID(apiDataSample.company_id))
                {
                    dsSample = DataAccess.GetData(apiDataSample, DatabaseType.Online, DataAccess.GetQuerySubType.Display_EmailSMSSetup, out strError
                        , new QueryParamML(ParamTypeML.Guid, apiDataSample.enterprise_id, 0)
                        , new QueryParamML(ParamTypeML.Guid, apiDataSample.company_id, 0)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, "", 0));
                    dsPrintSample = DataAccess.GetData(apiDataSample, DatabaseType.Online, DataAccess.GetQuerySubType.GetPrintConfiguration, out strError
                                    , new QueryParamML(ParamTypeML.Guid, apiDataSample.enterprise_id, 0)
                                    , new QueryParamML(ParamTypeML.Guid, apiDataSample.company_id, 0)
                                    , new QueryParamML(ParamTypeML.ReplaceInQuery, "", 0));
                }
            }

            // Distinct keeps one pass per enum value even when several AbMenuMaster names share a
            // value. The foreach casts each value to int for the setup calls.
            foreach (int intDocID in Enum.GetValues(typeof(AbMenuMaster)).Cast<AbMenuMaster>().Distinct())
            {
                // Only transaction documents get configuration. Masters, reports and other menu
                // entries are skipped.
                if (ABConvertBusiness.ToWorkFlowType(intDocID) == AbMenuWorkFlowType.Transaction)
                {
                    AbMenuMaster abDocID = (AbMenuMaster)intDocID;
                    string strDocumentName = abDocID.ToString();
                    #region Save Voucher Configuration
                    // Numbering is enterprise-wide, uses five digits, and has no prefix and no
                    // re-initialisation.
                    AbIVoucherConfiguration VoucherConfiguration = new AbIVoucherConfiguration();
                    VoucherConfiguration.auto_prefix_based_on = AbVoucherAutoPrefixBasedOn.NothingUsesPrefixOnly;
                    VoucherConfiguration.numeric_series = AbVoucherNumericSeries.EnterpriseWise;
                    VoucherConfiguration.prefix = AbVoucherPrefix.NA;
                    VoucherConfiguration.digits = 5;
                    VoucherConfiguration.re_initialize_series = AbVoucherReIntializeSeries.NoRenitialization;
                    FABConfigurationService.SaveUpdate_DocumentNumberingSetup(apiData, intDocID, VoucherConfiguration, lstSetData);
                    #endregion

                    #region Save General Document Configuration
                    AbIDocumentGeneralConfiguration DocGenConfiguration = new AbIDocumentGeneralConfiguration();
                    // Sets the document each type is normally created from, for example Invoice
                    // from PickList and GRN from PurchaseOrder. Document types not listed keep the
                    // parent value of a new AbIDocumentGeneralConfiguration.
                    switch (abDocID)
                    {
                        case AbMenuMaster.PickList: DocGenConfiguration.parent_document = AbMenuMaster.SalesOrder.GetHashCode(); break;
                        case AbMenuMaster.DeliveryNote: DocGenConfiguration.parent_document = AbMenuMaster.PickList.GetHashCode(); break;
                        case AbMenuMaster.Invoice: DocGenConfiguration.parent_document = AbMenuMaster.PickList.GetHashCode(); break;
                        case AbMenuMaster.Marketing: DocGenConfiguration.parent_document = AbMenuMaster.Invoice.GetHashCode(); break;
                        case AbMenuMaster.ProformaInvoice: DocGenConfiguration.parent_document = AbMenuMaster.Invoice.GetHashCode(); break;
                        case AbMenuMaster.DeliveryChallan: DocGenConfiguration.parent_document = AbMenuMaster.Invoice.GetHashCode(); break;
                        case AbMenuMaster.GRN: DocGenConfiguration.parent_document = AbMenuMaster.PurchaseOrder.GetHashCode(); break;
                        case AbMenuMaster.InspectionNote: DocGenConfiguration.parent_document = AbMenuMaster.GRN.GetHashCode(); break;
                        case AbMenuMaster.MaterialReceiptNote: DocGenConfiguration.parent_document = AbMenuMaster.GRN.GetHashCode(); break;
                        case AbMenuMaster.GSTPurchase: DocGenConfiguration.parent_document = AbMenuMaster.MaterialReceiptNote.GetHashCode(); break;
                        case AbMenuMaster.PurchaseReturn: DocGenConfiguration.parent_document = AbMenuMaster.MaterialReceiptNote.GetHashCode(); break;
                        case AbMenuMaster.UploadIRN: DocGenConfiguration.parent_document = AbMenuMaster.MaterialReceiptNote.GetHashCode(); break;
                        case AbMenuMaster.JobCardPlanning: DocGenConfiguration.parent_document = AbMenuMaster.TransferOut.GetHashCode(); break;
                        case AbMenuMaster.JobCard: DocGenConfiguration.parent_document = AbMenuMaster.JobCardPlanning.GetHashCode(); break;
                        case AbMenuMaster.InspectionReport: DocGenConfiguration.parent_document = AbMenuMaster.Stitch.GetHashCode(); break;
                        case AbMenuMaster.MaterialReceipt: DocGenConfiguration.parent_document = AbMenuMaster.StitchOut.GetHashCode(); break;
                        case AbMenuMaster.Transfer: DocGenConfiguration.parent_document = AbMenuMaster.MaterialReceipt.GetHashCode(); break;
                        case AbMenuMaster.MaterialConsumptionNote: DocGenConfiguration.parent_document = AbMenuMaster.MaterialConsumptionPlanning.GetHashCode(); break;
                        case AbMenuMaster.ReturnReceipt: DocGenConfiguration.parent_document = AbMenuMaster.RetailSales.GetHashCode(); break;
                        case AbMenuMaster.RetailSales: DocGenConfiguration.parent_document = AbMenuMaster.RetailDiscount.GetHashCode(); break;
                        case AbMenuMaster.PaymentReceived: DocGenConfiguration.parent_document = AbMenuMaster.PaymentRequest.GetHashCode(); break;
                        case AbMenuMaster.PaymentRequest: DocGenConfiguration.parent_document = AbMenuMaster.PaymentSchedule.GetHashCode(); break;
                    }
                    FABConfigurationService.SaveUpdate_DocumentGeneralSetup(apiData, intDocID, DocGenConfiguration, lstSetData);
                    #endregion

                    #region Save EmailSMS
                    AbEmail_SMSConfiguration EmailSMS = null;
                    // With a sample, the sample's settings for this document type are converted
                    // and retagged with this document's type so they save under the new company.
                    if (AbValidateData.IsValidGUID(apiDataSample.company_id))
                    {
                        ret = FABConfigurationService.Display_EmailSMSSetup(apiDataSample, intDocID, dsSample);
                        EmailSMS = ABConvert.JsonToClass(typeof(AbEmail_SMSConfiguration), ret.JsonDataTable) as AbEmail_SMSConfiguration;
                        EmailSMS.vtype = intDocID;
                    }
                    else
                    {
                        // Without a sample, every channel is off (send-on None) and the email and
                        // WhatsApp texts carry the document name with the <Party_Name>,
                        // <Document_No> and <Company_Name> placeholders.
                        EmailSMS = new AbEmail_SMSConfiguration();
                        EmailSMS.vtype = intDocID;
                        EmailSMS.notification_system = ABNotificationSystem.First_System;
                        EmailSMS.email_send_on = ABDocumentEvent.None;
                        EmailSMS.email_subject = strDocumentName + " No. <Document_No>";
                        EmailSMS.email_message = "Dear <Party_Name>" + System.Environment.NewLine + "Enclosed with kindly find " + strDocumentName + " No. <Document_No>" + System.Environment.NewLine + "For <Company_Name>";
                        EmailSMS.email_attachment_option = AbEmail_AttachmentOption.PDF;
                        EmailSMS.email_bcc = "";
                        EmailSMS.email_cc = "";
                        EmailSMS.email_send_voucher_attachment = false;
                        EmailSMS.email_send_to = "";
                        EmailSMS.sms_send_on = ABDocumentEvent.None;
                        EmailSMS.sms_fix_number = "";
                        EmailSMS.sms_send_to = "";
                        EmailSMS.sms_template_id = "";
                        EmailSMS.whatsapp_send_on = ABDocumentEvent.None;
                        EmailSMS.whatsapp_send_type = ABWhatsAppSendType.Normal;
                        EmailSMS.whatsapp_message = "Dear <Party_Name>" + System.Environment.NewLine + "Enclosed with kindly find " + strDocumentName + " No. <Document_No>" + System.Environment.NewLine + "For <Company_Name>";
                        EmailSMS.whatsapp_send_to = "";
                    }
                    if (EmailSMS != null) { FABConfigurationService.SaveEmail_SMSConfiguration(apiData, EmailSMS, lstSetData); }
                    #endregion
                    #region Save Document Approval Configuration
                    // Approval is off. Each level list holds one all-zero id and no real user.
                    ABDocumentApprovalConfiguration DocApp = new ABDocumentApprovalConfiguration();
                    DocApp.approval_required_at = ABApprovalRequiredAt.NoApproval;
                    DocApp.auto_approval_amount_limit = 0;
                    DocApp.vtype = intDocID;
                    DocApp.users_at_level_1 = new List<string> { Guid.Empty.ToString() };
                    DocApp.users_at_level_2 = new List<string> { Guid.Empty.ToString() };
                    FABConfigurationService.SaveDocumentApprovalConfiguration(apiData, DocApp, lstSetData);
                    #endregion
                    #region Print Configuration 
                    AbIPrintConfiguration PrintConfig = null;
                    // With a sample, its print layout for this document is copied. Otherwise a
                    // one-copy default with three fixed footer remarks and blank terms, bank
                    // details and payment links is used.
                    if (AbValidateData.IsValidGUID(apiDataSample.company_id))
                    {
                        ret = FABConfigurationService.Display_PrintConfiguration(apiDataSample, intDocID, dsPrintSample);
                        PrintConfig = ABConvert.JsonToClass(typeof(AbIPrintConfiguration), ret.JsonDataTable) as AbIPrintConfiguration;
                    }
                    else
                    {
                        PrintConfig = new AbIPrintConfiguration();
                        PrintConfig.header_remark1 = "";
                        PrintConfig.header_remark2 = "";
                        PrintConfig.header_remark3 = "";
                        PrintConfig.footer_remark1 = "1. All Payments should be made direct to the company or its authorised representative by cheque/RTGS/NEFT/DD only.";
                        PrintConfig.footer_remark2 = "2. All disputes subject to ________________________ Jurisdiction.";
                        PrintConfig.footer_remark3 = "3. Goods once sold will not be taken back.";
                        PrintConfig.default_no_of_copies = 1;
                        PrintConfig.print_branch_address = false;
                        PrintConfig.print_branch_name = false;
                        PrintConfig.print_branch_logo = false;
                        PrintConfig.skip_signature_section = false;
                        PrintConfig.skip_format_selection = false;
                        PrintConfig.print_on_letter_head = false;
                        PrintConfig.term_condition1 = "";
                        PrintConfig.term_condition2 = "";
                        PrintConfig.term_condition3 = "";
                        PrintConfig.term_condition4 = "";
                        PrintConfig.term_condition5 = "";
                        PrintConfig.term_condition6 = "";
                        PrintConfig.bank_detail1 = "";
                        PrintConfig.bank_detail2 = "";
                        PrintConfig.bank_detail3 = "";
                        PrintConfig.bank_detail4 = "";
                        PrintConfig.bank_detail5 = "";
                        PrintConfig.payment_link1 = "";
                        PrintConfig.payment_link2 = "";
                    }
                    if (PrintConfig != null) { FABConfigurationService.SaveUpdate_PrintConfiguration(apiData, intDocID, PrintConfig, lstSetData); }
                    #endregion
                }
            }
        }
        /// <summary>
        /// Returns the IVR agent id of a support user as the success message. An unknown user or a
        /// blank agent id gives an error.
        /// </summary>
        internal static ABServiceRetObject VerifyUserAgentID(string user_id)
        {
            string strError = "";

            try
            {
                DataSet ds = FABDataService.GetMisc(null, "Select ivr_agent_id "
                + " from crm_user "
                + " where id = '" + EscapeSql(user_id) + "' ", DatabaseType.Support, out strError);
                if (AbValidateData.IsNotValidDataSet(ds)) { return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: user_id"); }

                DataRow dr = ds.Tables[0].Rows[0];
                if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["ivr_agent_id"]))) { return new ABServiceRetObject(APIReturnCode.Error, "User does not have IVR Agent ID"); }
                return new ABServiceRetObject(APIReturnCode.Success, ABConvert.ToString(dr["ivr_agent_id"]));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: VerifyUserAgentID" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Escapes text for a MySQL string literal, after ABConvert.ToString has turned the value
        /// into text. It does not add quotes, so callers wrap the result in single quotes
        /// themselves.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return MySql.Data.MySqlClient.MySqlHelper.EscapeString(ABConvert.ToString(value));
        }
    }
}
