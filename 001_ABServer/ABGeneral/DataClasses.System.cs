/*
 * Serializable data contracts that a server exchanges with its clients: users, permissions, sales
 * and purchase setup, schedules, notifications, periods, subscriptions, licences, tracking and
 * backup scripts. Most classes only carry fields, with strings starting as "" and lists as empty
 * lists, so a newly built object holds no nulls in those members. A few classes add behaviour. The
 * setup classes run IsValid and hand cleaning and comparison to AbDataClassHelper.
 * AbIUserPermission fills lists of rights from enum values and calls ABUserPermissionDataSkip for
 * the data part, and ABPeriod computes inclusive day counts and coverage of a moment. Validation
 * returns the first failure found, as an ABServiceRetObject built by AbDataClassHelper.Invalid, or
 * AbDataClassHelper.Valid when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace ABGeneral
{
    /// <summary>
    /// A message addressed from one user id to another; all three members are plain strings with no
    /// checks.
    /// </summary>
    [DataContract]
    public class AbINotification
    {
        [DataMember]
        public string from_user_id = "";
        [DataMember]
        public string message = "";
        [DataMember]
        public string to_user_id = "";
    }

    /// <summary>
    /// A partner's contact and location data; latitude and longitude are kept as text, not numbers.
    /// </summary>
    [DataContract]
    public class AbIPartnerExtension
    {
        [DataMember]
        public string city = "";
        [DataMember]
        public string company_name = "";
        [DataMember]
        public string country = "";
        [DataMember]
        public string email = "";
        [DataMember]
        public string first_name = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string last_name = "";
        [DataMember]
        public string latitude = "";
        [DataMember]
        public string longitude = "";
        [DataMember]
        public string pincode = "";
        [DataMember]
        public string primary_phone = "";
        [DataMember]
        public string state = "";
    }

    /// <summary>
    /// A period held as two date strings, unlike ABPeriod, which holds DateTime values.
    /// </summary>
    [DataContract]
    public class AbIPeriod
    {
        [DataMember]
        public string from_date = "";
        [DataMember]
        public string to_date = "";

        /// <summary>
        /// Null arguments become "", so neither field is null after this call, whatever the caller
        /// passes.
        /// </summary>
        public void SetValue(string from, string to)
        {
            from_date = from ?? "";
            to_date = to ?? "";
        }
    }

    /// <summary>
    /// Purchase-side configuration. IsValid checks it, SetDefaultValuesAndCleanData hands it to
    /// AbDataClassHelper.Clean, and CompareWith produces the helper's text comparing it with an
    /// earlier copy. Its checks match AbISalesSetup.IsValid.
    /// </summary>
    [DataContract]
    public class AbIPurchaseSetup
    {
        [DataMember]
        public string Vendor_label = "";
        /// <summary>
        /// IsValid allows at most three entries here, counted whether or not they are applicable.
        /// </summary>
        [DataMember]
        public List<ABBillingSetup> billing_setup_document_wise = new List<ABBillingSetup>();
        [DataMember]
        public List<ABBillingSetup> billing_setup_item_wise = new List<ABBillingSetup>();
        [DataMember]
        public bool document_classification;
        [DataMember]
        public bool input_billing_charges_on_grn;
        [DataMember]
        public bool input_logistic;
        [DataMember]
        public AbSalePurchasePostingGLBasedOn posting_gl_based_on;
        [DataMember]
        public List<ABCustomFields> purchase_document_udf = new List<ABCustomFields>();
        [DataMember]
        public ABInvoiceAgainstContract purchase_invoice_against_contract;
        [DataMember]
        public ABPurchaseReturnStockPostingOn purchase_return_stock_posting;
        [DataMember]
        public bool required_agent;
        /// <summary>
        /// IsValid accepts 0 to 6; for example, 7 or -1 returns Invalid("round_off (0 to 6)").
        /// </summary>
        [DataMember]
        public int round_off;
        [DataMember]
        public bool select_rate_category_on_document;
        [DataMember]
        public ABPurchaseStockPostingOn stock_posting;
        [DataMember]
        public ABTaxConfiguration tax_configuration;
        [DataMember]
        public List<ABCustomFields> vendor_master_udf = new List<ABCustomFields>();

        /// <summary>
        /// Checks run in a fixed order and the first failure returns. round_off comes first, then
        /// the item-wise charges, then the document-wise charges. An object with round_off 2 and
        /// empty lists is valid.
        /// </summary>
        public ABServiceRetObject IsValid()
        {
            if (round_off < 0 || round_off > 6) return AbDataClassHelper.Invalid("round_off (0 to 6)");
            // Item-wise charges are checked before document-wise ones, so when both lists are bad,
            // the item-wise fault is the one reported.
            foreach (List<ABBillingSetup> list in new[] { billing_setup_item_wise, billing_setup_document_wise })
            {
                // A null list counts as having no charges and passes.
                if (list == null) continue;
                // The count includes null and non-applicable entries, so four charges fail even if
                // only one is applicable.
                if (list.Count > 3) return AbDataClassHelper.Invalid("billing setup (at most 3 charges)");
                // Only applicable, non-null charges need a caption and a rate of zero or more. For
                // example, an applicable charge captioned "Freight" with rate -1 returns
                // Invalid("billing setup Freight"). A non-applicable charge with no caption
                // passes.
                foreach (ABBillingSetup b in list)
                    if (b != null && b.is_applicable && (string.IsNullOrWhiteSpace(b.caption) || b.rate < 0)) return AbDataClassHelper.Invalid("billing setup " + b.caption);
            }
            return AbDataClassHelper.Valid();
        }

        /// <summary>
        /// All cleaning is done by AbDataClassHelper.Clean; this class adds nothing of its own.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        /// <summary>
        /// This object is passed as the current value and previous as the older one; the text
        /// returned is whatever the helper builds.
        /// </summary>
        public string CompareWith(AbIPurchaseSetup previous) { return AbDataClassHelper.CompareWith(this, previous); }
    }

    /// <summary>
    /// Sales-side configuration, with the same validate, clean and compare calls as
    /// AbIPurchaseSetup plus many extra switches that have no checks.
    /// </summary>
    [DataContract]
    public class AbISalesSetup
    {
        [DataMember]
        public List<ABBillingSetup> billing_setup_document_wise = new List<ABBillingSetup>();
        [DataMember]
        public List<ABBillingSetup> billing_setup_item_wise = new List<ABBillingSetup>();
        [DataMember]
        public AbCalculatePurchaseMarkup calculate_purchase_markup;
        [DataMember]
        public string customer_label = "";
        [DataMember]
        public List<ABCustomFields> customer_master_udf = new List<ABCustomFields>();
        [DataMember]
        public ABDisplayLastRate display_last_rate_in_pos;
        [DataMember]
        public bool document_classification;
        [DataMember]
        public bool input_billing_charges_on_delivery;
        [DataMember]
        public bool input_logistic;
        [DataMember]
        public bool manage_party_credit_control;
        [DataMember]
        public bool markup_based_sales_rate;
        [DataMember]
        public AbRoundOffOption markup_roundoff;
        [DataMember]
        public List<ABCustomFields> pos_customer_master_udf = new List<ABCustomFields>();
        [DataMember]
        public AbSalePurchasePostingGLBasedOn posting_gl_based_on;
        [DataMember]
        public bool required_agent;
        /// <summary>
        /// IsValid accepts 0 to 6, as in the purchase setup.
        /// </summary>
        [DataMember]
        public int round_off;
        [DataMember]
        public List<ABCustomFields> sales_document_udf = new List<ABCustomFields>();
        [DataMember]
        public ABSalesExecutiveOption sales_executive_option;
        [DataMember]
        public ABInvoiceAgainstContract sales_invoice_against_contract;
        [DataMember]
        public bool sales_rate_based_on_parent_company;
        [DataMember]
        public ABSalesReturnStockPostingOn sales_return_stock_posting;
        [DataMember]
        public bool select_rate_category_on_document;
        [DataMember]
        public ABLastSalesRateOption show_last_sales_rate;
        [DataMember]
        public bool show_purchase_rate;
        [DataMember]
        public ABSalesStockPostingOn stock_posting;
        [DataMember]
        public ABTaxConfiguration tax_configuration;
        [DataMember]
        public bool use_multiple_mrp;
        [DataMember]
        public bool use_promotion_on_b2b;
        [DataMember]
        public bool use_suggested_item;

        /// <summary>
        /// The same rules as AbIPurchaseSetup.IsValid, written out separately, so a change to one
        /// does not reach the other. round_off comes first, then at most three charges per list,
        /// then caption and rate of each applicable charge.
        /// </summary>
        public ABServiceRetObject IsValid()
        {
            if (round_off < 0 || round_off > 6) return AbDataClassHelper.Invalid("round_off (0 to 6)");
            foreach (List<ABBillingSetup> list in new[] { billing_setup_item_wise, billing_setup_document_wise })
            {
                if (list == null) continue;
                if (list.Count > 3) return AbDataClassHelper.Invalid("billing setup (at most 3 charges)");
                foreach (ABBillingSetup b in list)
                    if (b != null && b.is_applicable && (string.IsNullOrWhiteSpace(b.caption) || b.rate < 0)) return AbDataClassHelper.Invalid("billing setup " + b.caption);
            }
            return AbDataClassHelper.Valid();
        }

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        public string CompareWith(AbISalesSetup previous) { return AbDataClassHelper.CompareWith(this, previous); }
    }

    /// <summary>
    /// A schedule tied to a voucher type (vtype) and a voucher id (vid). Dates are kept as strings
    /// and checked by IsValid.
    /// </summary>
    [DataContract]
    public class AbIScheduleConfiguration
    {
        /// <summary>
        /// IsValid allows values from 0 through 31 here.
        /// </summary>
        [DataMember]
        public int day_of_month;
        [DataMember]
        public DayOfWeek day_of_week;
        [DataMember]
        public string description = "";
        [DataMember]
        public string end_date = "";
        [DataMember]
        public AbScheduleInterval interval;
        /// <summary>
        /// IsValid allows values from 0 through 12 here.
        /// </summary>
        [DataMember]
        public int month;
        [DataMember]
        public string start_date = "";
        [DataMember]
        public string vid = "";
        [DataMember]
        public AbMenuMaster vtype;

        /// <summary>A schedule names its voucher type and, to be saved, a start date, an end not before it and days and months in range.</summary>
        public ABServiceRetObject IsValid(bool for_save)
        {
            // A missing voucher type fails in both modes, before anything else is looked at.
            if (vtype == AbMenuMaster.None) return AbDataClassHelper.Invalid("vtype");
            // When not saving, only vid is checked, and it must be a GUID; dates, days and month
            // are not examined. When saving, vid is not checked at all.
            if (!for_save) return AbValidateData.IsValidGUID(vid) ? AbDataClassHelper.Valid() : AbDataClassHelper.Invalid("vid");
            if (!AbDataClassHelper.IsDate(start_date)) return AbDataClassHelper.Invalid("start_date");
            // An empty or blank end_date passes, leaving the schedule open-ended; a non-empty one
            // must parse and must not fall before start_date.
            if (!string.IsNullOrWhiteSpace(end_date))
            {
                if (!AbDataClassHelper.IsDate(end_date)) return AbDataClassHelper.Invalid("end_date");
                // The dates are compared only after IsDate has accepted both strings. The
                // comparison is strict, so an end_date equal to start_date is valid.
                if (ABConvert.ToDateTimeFromString(end_date, "") < ABConvert.ToDateTimeFromString(start_date, "")) return AbDataClassHelper.Invalid("end_date before start_date");
            }
            // Both bounds include 0.
            if (day_of_month < 0 || day_of_month > 31) return AbDataClassHelper.Invalid("day_of_month (1 to 31)");
            if (month < 0 || month > 12) return AbDataClassHelper.Invalid("month (1 to 12)");
            return AbDataClassHelper.Valid();
        }
    }

    [DataContract]
    public class AbIUserEmpSalesmanInfo
    {
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
        [DataMember]
        public string phone = "";
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public AbIIDValue user = new AbIIDValue();
    }

    /// <summary>
    /// A user's profile as sent and received. IsValid checks it for save or delete.
    /// </summary>
    [DataContract]
    public class AbIUserInformation
    {
        [DataMember]
        public string address = "";
        [DataMember]
        public string city = "";
        [DataMember]
        public string city_name = "";
        [DataMember]
        public List<string> company_id_list = new List<string>();
        [DataMember]
        public string country = "";
        [DataMember]
        public string default_company_id = "";
        [DataMember]
        public string email = "";
        [DataMember]
        public string first_name = "";
        [DataMember]
        public string id = "";
        /// <summary>
        /// Unlike the string members, this has no initializer and is null unless set.
        /// </summary>
        [DataMember]
        public byte[] image;
        [DataMember]
        public bool inactive;
        [DataMember]
        public string last_name = "";
        [DataMember]
        public string mobile_number = "";
        [DataMember]
        public bool otp_based_login;
        [DataMember]
        public ABPartnerType partner_type;
        [DataMember]
        public string password = "";
        [DataMember]
        public string pin = "";
        [DataMember]
        public AbIIDValue reporting_to = new AbIIDValue();
        [DataMember]
        public string state = "";
        [DataMember]
        public string state_name = "";
        [DataMember]
        public string title = "";
        [DataMember]
        public string user_name = "";
        /// <summary>
        /// Like image, this is null unless set.
        /// </summary>
        [DataMember]
        public byte[] user_signature;
        [DataMember]
        public AbUserType user_type;

        // A client leaves out the company list and reporting_to of a user who has none: they stay empty, as the initialisers make them.
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // The data-contract serializers create the object without running field initializers.
            // Without these two lines, a payload that leaves out these members would deserialize
            // them as null rather than empty.
            company_id_list = new List<string>();
            reporting_to = new AbIIDValue();
        }

        /// <summary>
        /// When is_delete is set, only id is checked. Otherwise, checks run in order and return the
        /// first failure: user_name, first_name, e-mail format, mobile format, an OTP contact,
        /// password length, then the default company.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete)
        {
            if (is_delete) return AbValidateData.IsValidGUID(id) ? AbDataClassHelper.Valid() : AbDataClassHelper.Invalid("id");
            // Blank or whitespace-only names fail, not just empty ones.
            if (string.IsNullOrWhiteSpace(user_name)) return AbDataClassHelper.Invalid("user_name");
            if (string.IsNullOrWhiteSpace(first_name)) return AbDataClassHelper.Invalid("first_name");
            if (!string.IsNullOrWhiteSpace(email) && !AbICreateEnterprise.IsEmail(email)) return AbDataClassHelper.Invalid("email");
            // After trimming, the number must be 7 to 15 digits with an optional leading plus. For
            // example, "+1234567" passes, while "12-3456" and "123456" fail. A blank number
            // passes.
            if (!string.IsNullOrWhiteSpace(mobile_number) && !System.Text.RegularExpressions.Regex.IsMatch(mobile_number.Trim(), @"^\+?[0-9]{7,15}$")) return AbDataClassHelper.Invalid("mobile_number");
            // OTP login needs somewhere to send the code, so either a mobile number or an e-mail
            // is enough.
            if (otp_based_login && string.IsNullOrWhiteSpace(mobile_number) && string.IsNullOrWhiteSpace(email)) return AbDataClassHelper.Invalid("mobile_number or email for OTP login");
            // An empty password passes; a password of 1 to 5 characters fails.
            if (!string.IsNullOrEmpty(password) && password.Length < 6) return AbDataClassHelper.Invalid("password (at least 6 characters)");
            // The default company is checked only when both it and the list are non-empty. For
            // example, list {A, B} with default C fails, while an empty list accepts any default.
            if (default_company_id != "" && company_id_list != null && company_id_list.Count > 0 && !company_id_list.Contains(default_company_id))
                return AbDataClassHelper.Invalid("default_company_id not among company_id_list");
            return AbDataClassHelper.Valid();
        }
    }

    /// <summary>
    /// A user's rights: which modules, actions and dashboards they may use, when and from which
    /// clients, and how far back or ahead dates may go. SetAsAdministrator grants all of them.
    /// </summary>
    [DataContract]
    public class AbIUserPermission
    {
        [DataMember]
        public bool access_main_dashboard;
        [DataMember]
        public bool access_opening_transaction;
        [DataMember]
        public AbUserAccessType access_type;
        [DataMember]
        public bool allow_backdate;
        /// <summary>
        /// SetDefaultValuesAndCleanData sets allow_backdate from this value: any count above 0
        /// turns it on.
        /// </summary>
        [DataMember]
        public int allow_backdays;
        [DataMember]
        public int allow_backdays_view;
        [DataMember]
        public bool allow_change_in_sales_discount;
        [DataMember]
        public bool allow_change_in_sales_rate;
        [DataMember]
        public bool allow_digital_signature;
        [DataMember]
        public bool allow_postdate;
        /// <summary>
        /// A double, unlike allow_backdays. Any value above 0 turns allow_postdate on in
        /// SetDefaultValuesAndCleanData.
        /// </summary>
        [DataMember]
        public double allow_postdays;
        [DataMember]
        public bool allow_voucher_configuration;
        [DataMember]
        public List<AbMenuMaster> allowed_dashboard_modules = new List<AbMenuMaster>();
        [DataMember]
        public List<AbDocumentRightBasedAction> allowed_document_action = new List<AbDocumentRightBasedAction>();
        /// <summary>
        /// SetAsAdministrator sets this to 0 and allowed_upto_hour to 24, so the range spans the
        /// whole day.
        /// </summary>
        [DataMember]
        public int allowed_from_hour;
        [DataMember]
        public List<AbReportRightBasedAction> allowed_report_action = new List<AbReportRightBasedAction>();
        [DataMember]
        public List<AbModules> allowed_report_modules = new List<AbModules>();
        [DataMember]
        public List<AbModules> allowed_transaction_modules = new List<AbModules>();
        [DataMember]
        public int allowed_upto_hour;
        /// <summary>
        /// One flag per weekday; SetDefaultValuesAndCleanData pads the list to seven entries.
        /// </summary>
        [DataMember]
        public List<bool> allowed_weekdays = new List<bool>();
        [DataMember]
        public int auto_logout_timer;
        [DataMember]
        public string company_name = "";
        [DataMember]
        public ABUserPermissionDataSkip data_access = new ABUserPermissionDataSkip();
        [DataMember]
        public bool disallow_desktop_access;
        [DataMember]
        public bool disallow_mobile_access;
        [DataMember]
        public bool disallow_ui_config;
        [DataMember]
        public bool disallow_web_access;
        [DataMember]
        public bool disallow_widget;
        [DataMember]
        public bool is_admin;
        [DataMember]
        public bool master_modification;
        [DataMember]
        public AbMobileDashBoardType mobile_dashboard_type;
        [DataMember]
        public bool multiple_financial_period;
        [DataMember]
        public bool restrict_for_timing;
        [DataMember]
        public AbUserCreationType user_creation_type;
        [DataMember]
        public AbIIDValue user_role = new AbIIDValue();

        /// <summary>
        /// Cleans the object first, then pads weekdays and derives the two date flags, so flags
        /// sent by a client are replaced.
        /// </summary>
        public void SetDefaultValuesAndCleanData()
        {
            AbDataClassHelper.Clean(this);
            while (allowed_weekdays.Count < 7) allowed_weekdays.Add(true);
            // The flags follow the counts. For example, allow_backdays 0 gives allow_backdate
            // false, and allow_postdays 0.5 gives allow_postdate true.
            allow_backdate = allow_backdays > 0;
            allow_postdate = allow_postdays > 0;
        }

        /// <summary>Every right: all modules, actions and dashboards, any day and hour, any date, from every client.</summary>
        public void SetAsAdministrator()
        {
            // Every switch is set explicitly, whatever its previous value, so the result does not
            // depend on what the object held before.
            is_admin = true;
            user_creation_type = AbUserCreationType.Administrator;
            access_main_dashboard = true;
            access_opening_transaction = true;
            allow_change_in_sales_discount = true;
            allow_change_in_sales_rate = true;
            allow_digital_signature = true;
            allow_voucher_configuration = true;
            master_modification = true;
            multiple_financial_period = true;
            restrict_for_timing = false;
            disallow_desktop_access = false;
            disallow_mobile_access = false;
            disallow_web_access = false;
            disallow_ui_config = false;
            disallow_widget = false;
            allowed_from_hour = 0;
            allowed_upto_hour = 24;
            // 36500 days is 100 years of 365 days, far enough back or ahead to act as no limit.
            allow_backdays = 36500;
            allow_postdays = 36500;
            allow_backdays_view = 36500;
            allow_backdate = true;
            allow_postdate = true;
            // A new seven-entry list replaces any shorter or longer one.
            allowed_weekdays = Enumerable.Repeat(true, 7).ToList();
            // Enum.GetValues returns one entry per named member, so two names sharing a value
            // appear twice; Distinct keeps one of each.
            allowed_document_action = Enum.GetValues(typeof(AbDocumentRightBasedAction)).Cast<AbDocumentRightBasedAction>().Distinct().ToList();
            allowed_report_action = Enum.GetValues(typeof(AbReportRightBasedAction)).Cast<AbReportRightBasedAction>().Distinct().ToList();
            allowed_transaction_modules = Enum.GetValues(typeof(AbModules)).Cast<AbModules>().Distinct().ToList();
            allowed_report_modules = Enum.GetValues(typeof(AbModules)).Cast<AbModules>().Distinct().ToList();
            // This includes every AbMenuMaster value, AbMenuMaster.None among them.
            allowed_dashboard_modules = Enum.GetValues(typeof(AbMenuMaster)).Cast<AbMenuMaster>().Distinct().ToList();
            // data_access may have been deserialized as null, so it is created before the call on
            // it.
            if (data_access == null) data_access = new ABUserPermissionDataSkip();
            data_access.SetAsAdministrator();
        }
    }

    [DataContract]
    public class AbIUserRoleMaster
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
    }

    [DataContract]
    public class AbIUserTracking
    {
        [DataMember]
        public string latitude = "";
        [DataMember]
        public string location = "";
        [DataMember]
        public string longitude = "";
        [DataMember]
        public string party_id = "";
        [DataMember]
        public string timestamp = "";
        [DataMember]
        public string user_id = "";
    }

    [DataContract]
    public class AbIUserTrackingMobile
    {
        [DataMember]
        public AbIMobileLocation location = new AbIMobileLocation();
        [DataMember]
        public string party_id = "";
        [DataMember]
        public string user_id = "";
    }

    [DataContract]
    public class AbIWABA_CampaignInfo
    {
        [DataMember]
        public string campaign_id = "";
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
        [DataMember]
        public List<AbWABA_Campaign_Param> parameters = new List<AbWABA_Campaign_Param>();
    }

    /// <summary>
    /// A string key and its value.
    /// </summary>
    [DataContract]
    public class ABKeyValue
    {
        [DataMember]
        public string key = "";
        [DataMember]
        public string value = "";

        public ABKeyValue() { }

        /// <summary>
        /// Both arguments are stored as given, null included; the defaults apply only to the
        /// parameterless constructor.
        /// </summary>
        public ABKeyValue(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }

    [DataContract]
    public class ABMenuOjectInfo
    {
        [DataMember]
        public string full_name = "";
    }

    /// <summary>
    /// One column of a table in a backup script: its name, type text and whether it accepts null.
    /// </summary>
    [DataContract]
    public class ABMySQLBackupScriptColumnInfo
    {
        [DataMember]
        public bool allow_null;
        [DataMember]
        public string data_type = "";
        [DataMember]
        public string name = "";
    }

    /// <summary>
    /// The schema of the tables, with the backup data as a single byte array that is null unless
    /// set.
    /// </summary>
    [DataContract]
    public class ABMySQLBackupScriptInfo
    {
        [DataMember]
        public byte[] data;
        [DataMember]
        public List<ABMySQLBackupScriptTableInfo> schema = new List<ABMySQLBackupScriptTableInfo>();
    }

    /// <summary>
    /// A table's name and its columns.
    /// </summary>
    [DataContract]
    public class ABMySQLBackupScriptTableInfo
    {
        [DataMember]
        public List<ABMySQLBackupScriptColumnInfo> columns = new List<ABMySQLBackupScriptColumnInfo>();
        [DataMember]
        public string table_name = "";
    }

    [DataContract]
    public class ABNameCode
    {
        [DataMember]
        public string code = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string name = "";

        public ABNameCode() { }

        /// <summary>
        /// Only name and code are set; id stays "".
        /// </summary>
        public ABNameCode(string name, string code)
        {
            this.name = name;
            this.code = code;
        }
    }

    /// <summary>
    /// How a voucher is sent by e-mail, SMS and WhatsApp, with a switch for each channel and a part
    /// for each channel's settings.
    /// </summary>
    [DataContract]
    public class AbNotificationConfiguration
    {
        [DataMember]
        public AbNotificationConfiguration_Email email_config = new AbNotificationConfiguration_Email();
        [DataMember]
        public string print_format_id = "";
        [DataMember]
        public bool send_SMS;
        [DataMember]
        public bool send_WhatsApp;
        [DataMember]
        public bool send_digitally_signed_document;
        [DataMember]
        public bool send_mail;
        [DataMember]
        public AbNotificationConfiguration_SMS sms_config = new AbNotificationConfiguration_SMS();
        [DataMember]
        public AbNotificationConfiguration_WhatsApp whatsapp_config = new AbNotificationConfiguration_WhatsApp();

        /// <summary>
        /// Used by serialization and callers that fill the parts themselves; every part starts
        /// empty.
        /// </summary>
        public AbNotificationConfiguration() { }

        /// <summary>The e-mail, SMS and WhatsApp parts of a configured notification of a voucher type.</summary>
        public AbNotificationConfiguration(AbEmail_SMSConfiguration configuration)
        {
            // With no configuration, the object keeps its empty parts and all switches off.
            if (configuration == null) return;
            // The constructor copies only the channel settings. send_mail, send_SMS, send_WhatsApp
            // and print_format_id keep their defaults.
            send_digitally_signed_document = configuration.send_digitally_signed_document;
            // The flat email_* members of the source map one-to-one into the nested e-mail part.
            email_config.send_to = configuration.email_send_to;
            email_config.cc = configuration.email_cc;
            email_config.bcc = configuration.email_bcc;
            email_config.subject = configuration.email_subject;
            email_config.message = configuration.email_message;
            email_config.send_voucher_attachment = configuration.email_send_voucher_attachment;
            email_config.printout_attachment_option = configuration.email_attachment_option;
            sms_config.send_to = configuration.sms_send_to;
            sms_config.fix_number = configuration.sms_fix_number;
            sms_config.template_id = configuration.sms_template_id;
            whatsapp_config.send_to = configuration.whatsapp_send_to;
            whatsapp_config.message = configuration.whatsapp_message;
            whatsapp_config.send_type = configuration.whatsapp_send_type;
            whatsapp_config.send_voucher_attachment = configuration.whatsapp_send_print_doc_attachment;
            // A missing campaign becomes an empty AbIIDValue, so the WhatsApp part never holds
            // null here.
            whatsapp_config.waba_campaign = configuration.waba_campaign ?? new AbIIDValue();
        }
    }

    /// <summary>
    /// E-mail settings: recipients as text (send_to, cc, bcc) and as a list, subject, message and
    /// attachment choices.
    /// </summary>
    [DataContract]
    public class AbNotificationConfiguration_Email
    {
        [DataMember]
        public string bcc = "";
        [DataMember]
        public string cc = "";
        [DataMember]
        public List<AttachmentInfo> lstAttachment = new List<AttachmentInfo>();
        [DataMember]
        public string message = "";
        [DataMember]
        public AbEmail_AttachmentOption printout_attachment_option;
        [DataMember]
        public string send_to = "";
        [DataMember]
        public List<ABNotificationSendTo> send_to_list = new List<ABNotificationSendTo>();
        [DataMember]
        public bool send_voucher_attachment;
        [DataMember]
        public string subject = "";
    }

    /// <summary>
    /// SMS settings: recipients, a fixed number, template and DLT approval ids, and the message
    /// text.
    /// </summary>
    [DataContract]
    public class AbNotificationConfiguration_SMS
    {
        [DataMember]
        public string dlt_approval_id = "";
        [DataMember]
        public string fix_number = "";
        [DataMember]
        public string message = "";
        [DataMember]
        public bool send_printout_attachment_as_link;
        [DataMember]
        public string send_to = "";
        [DataMember]
        public List<ABNotificationSendTo> send_to_list = new List<ABNotificationSendTo>();
        [DataMember]
        public string template_id = "";
    }

    [DataContract]
    public class AbNotificationConfiguration_WhatsApp
    {
        [DataMember]
        public List<AttachmentInfo> lstAttachment = new List<AttachmentInfo>();
        [DataMember]
        public string message = "";
        [DataMember]
        public AbEmail_AttachmentOption printout_attachment_option;
        [DataMember]
        public string send_to = "";
        [DataMember]
        public List<ABNotificationSendTo> send_to_list = new List<ABNotificationSendTo>();
        [DataMember]
        public ABWhatsAppSendType send_type;
        [DataMember]
        public bool send_voucher_attachment;
        [DataMember]
        public AbIIDValue waba_campaign = new AbIIDValue();
    }

    /// <summary>
    /// Whether one right on one object is allowed, with the reason when it is not.
    /// </summary>
    [DataContract]
    public class ABObjectRightInfo
    {
        [DataMember]
        public bool Allowed;
        [DataMember]
        public string NotAllowedReason = "";
        [DataMember]
        public AbMenuMaster ObjectID;
        [DataMember]
        public ABRightTypeMaster RightType;

        public ABObjectRightInfo() { }

        public ABObjectRightInfo(AbMenuMaster object_id, ABRightTypeMaster right_type, bool allowed, string not_allowed_reason)
        {
            ObjectID = object_id;
            RightType = right_type;
            Allowed = allowed;
            // An allowed right never carries a reason, even if one was passed.
            NotAllowedReason = allowed ? "" : not_allowed_reason;
        }
    }

    [DataContract]
    public class ABPartnerInfo
    {
        [DataMember]
        public ABAddressInfo address = new ABAddressInfo();
        [DataMember]
        public int category;
        [DataMember]
        public string code = "";
        [DataMember]
        public string enterprise_id = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public int partner_type;
        [DataMember]
        public int rated_by_user_count;
        [DataMember]
        public double rating;
    }

    [DataContract]
    public class ABPasswordPolicy
    {
        [DataMember]
        public int minimum_character_allowed;
        [DataMember]
        public int minimum_numeric_allowed;
        [DataMember]
        public int minimum_special_symbol_allowed;
        [DataMember]
        public int minimum_upper_case_allowed;
    }

    /// <summary>
    /// A period of whole days. Days and IsCover read it inclusively at both ends.
    /// </summary>
    [DataContract]
    public class ABPeriod
    {
        [DataMember]
        public DateTime FromDate;
        [DataMember]
        public DateTime ToDate;

        public ABPeriod() { }

        /// <summary>
        /// Times are dropped, so both ends hold midnight of their day.
        /// </summary>
        public ABPeriod(DateTime from_date, DateTime to_date)
        {
            FromDate = from_date.Date;
            ToDate = to_date.Date;
        }

        /// <summary>Days in the period, both ends counted.</summary>
        [DataMember]
        public double Days
        {
            // Both ends count. For example, a period from a day to the next day gives 2, a single
            // day gives 1, and an end before the start gives 0. Only the day parts are used, so
            // times set on the fields directly have no effect.
            get { return ToDate < FromDate ? 0 : (ToDate.Date - FromDate.Date).TotalDays + 1; }
            // The value is sent to clients but always computed, so anything received for it is
            // discarded.
            set { }
        }

        /// <summary>True when the date lies in the period (by day only when date_only).</summary>
        public bool IsCover(DateTime date, bool date_only)
        {
            // By day, a moment at any time on the first or last day is covered.
            if (date_only) return date.Date >= FromDate.Date && date.Date <= ToDate.Date;
            // Without date_only, the whole last day is covered up to its final tick, while the
            // start counts at FromDate's exact time. For example, 23:59:59 on the last day is
            // covered, but midnight after it is not.
            return date >= FromDate && date <= ToDate.Date.AddDays(1).AddTicks(-1);
        }
    }

    [DataContract]
    public class ABSalesPartnerLoginedInfo
    {
        [DataMember]
        public string city = "";
        [DataMember]
        public string company_name = "";
        [DataMember]
        public string email = "";
        [DataMember]
        public string fullname = "";
        [DataMember]
        public string office_address = "";
        [DataMember]
        public string phone = "";
    }

    /// <summary>
    /// A shortcut: a Windows Forms key with its modifier keys, bound to an object id.
    /// </summary>
    [DataContract]
    public class ABShortcutKeyInfo
    {
        [DataMember]
        public System.Windows.Forms.Keys keys;
        [DataMember]
        public System.Windows.Forms.Keys modifier;
        [DataMember]
        public int object_id;
    }

    /// <summary>
    /// Counts a subscription allows for partners, customers, employees, items and locations.
    /// </summary>
    [DataContract]
    public class ABSubscriptionAllowed
    {
        [DataMember]
        public int allowed_b2b;
        [DataMember]
        public int allowed_b2c;
        [DataMember]
        public int allowed_customer;
        [DataMember]
        public int allowed_employee;
        [DataMember]
        public int allowed_item;
        [DataMember]
        public int allowed_location;

        /// <summary>
        /// Used by serialization; every count starts at 0.
        /// </summary>
        public ABSubscriptionAllowed() { }

        /// <summary>
        /// The counts a new subscription of the product allows (0: no limit, 1: not allowed, as
        /// GetTransactionStats reads them). The code holds no per-product limits, so a new
        /// subscription starts with none; limits are set on the subscription row.
        /// </summary>
        public ABSubscriptionAllowed(ABSubscriptionProductType product_type)
        {
            allowed_b2b = 0;
            allowed_b2c = 0;
            allowed_customer = 0;
            allowed_item = 0;
            allowed_employee = 0;
            allowed_location = 0;
        }
    }

    [DataContract]
    public class ABSubscriptionInfo
    {
        [DataMember]
        public bool subscription_expired;
        [DataMember]
        public string subscription_from = "";
    }

    [DataContract]
    public class ABSubscriptionInformation
    {
        [DataMember]
        public int allowed_users;
        [DataMember]
        public string from_period = "";
        [DataMember]
        public bool is_trial;
        [DataMember]
        public string partner_code = "";
        [DataMember]
        public ABSubscriptionProductType product_type;
        [DataMember]
        public string to_period = "";
    }

    /// <summary>
    /// One voucher's summary figures: amount, date, status, numbering and the party, employee,
    /// salesman and ledger ids it touches.
    /// </summary>
    [DataContract]
    public class AbTransactionStat
    {
        [DataMember]
        public double amount;
        [DataMember]
        public string branch_id = "";
        [DataMember]
        public string category_id = "";
        [DataMember]
        public AbDocumentStatus document_status;
        [DataMember]
        public string employee_id = "";
        [DataMember]
        public string gl_id = "";
        [DataMember]
        public int mode;
        [DataMember]
        public string party_id = "";
        [DataMember]
        public string pos_party_id = "";
        [DataMember]
        public string remark = "";
        [DataMember]
        public string salesman_id = "";
        [DataMember]
        public string suffix = "";
        [DataMember]
        public string vdate = "";
        [DataMember]
        public string vid = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public int vtype;
    }

    /// <summary>
    /// A client crash report: when it happened, where (UI and function), the device model, the
    /// exception text and the watched value.
    /// </summary>
    [DataContract]
    public class ABUICrashInfo
    {
        [DataMember]
        public string date_time = "";
        [DataMember]
        public string exception = "";
        [DataMember]
        public string function_name = "";
        [DataMember]
        public string model = "";
        [DataMember]
        public string ui_name = "";
        [DataMember]
        public string value_on_watch = "";
    }

    /// <summary>
    /// One menu's rights for a user, flag by flag, for masters, transactions and reports.
    /// </summary>
    [DataContract]
    public class AbUserMenuRightDetail
    {
        [DataMember]
        public bool AdminAllowed;
        [DataMember]
        public bool MasterDelete;
        [DataMember]
        public bool MasterExport;
        [DataMember]
        public bool MasterModify;
        [DataMember]
        public bool MasterNew;
        [DataMember]
        public bool MasterPrint;
        [DataMember]
        public bool MenuAvailable;
        [DataMember]
        public bool ReportExport;
        [DataMember]
        public bool ReportPrint;
        [DataMember]
        public bool ReportSchedule;
        [DataMember]
        public bool TransactionBulkDelete;
        [DataMember]
        public bool TransactionDelete;
        [DataMember]
        public bool TransactionExport;
        [DataMember]
        public bool TransactionModify;
        [DataMember]
        public bool TransactionNew;
        [DataMember]
        public bool TransactionPrint;
        [DataMember]
        public bool TransactionSchedule;
        [DataMember]
        public string group_name = "";
        [DataMember]
        public AbMenuMaster menu_id;
        [DataMember]
        public string menu_name = "";
        [DataMember]
        public AbMenuWorkFlowType menu_type;
    }

    /// <summary>
    /// The data limits of a user: locations kept from them and a default location and counter.
    /// </summary>
    [DataContract]
    public class ABUserPermissionDataSkip
    {
        [DataMember]
        public string default_counter_id = "";
        [DataMember]
        public string default_location_id = "";
        [DataMember]
        public List<string> skip_location_ids = new List<string>();
        [DataMember]
        public string user_id = "";

        /// <summary>An administrator is kept from no location and has no default counter or location forced.</summary>
        public void SetAsAdministrator()
        {
            // A new empty list replaces the old one, so no earlier skipped location survives.
            skip_location_ids = new List<string>();
            default_location_id = "";
            default_counter_id = "";
        }
    }

    /// <summary>
    /// A user's tracked positions, one entry per point.
    /// </summary>
    [DataContract]
    public class ABUserTrackingDetail
    {
        [DataMember]
        public List<ABUserTrackingLocationDetail> location_detail = new List<ABUserTrackingLocationDetail>();
        [DataMember]
        public string user_id = "";
        [DataMember]
        public string user_name = "";
    }

    [DataContract]
    public class ABUserTrackingLocationDetail
    {
        [DataMember]
        public string latitude = "";
        [DataMember]
        public string location = "";
        [DataMember]
        public string longitude = "";
        [DataMember]
        public string time = "";
    }

    /// <summary>
    /// What a login returns to the client: the user, company and enterprise ids, first-time flags,
    /// OTP details, KYC state and sales-partner data.
    /// </summary>
    [DataContract]
    public class ABUserValidationInfo
    {
        [DataMember]
        public ABKYCDetail KYCDetail = new ABKYCDetail();
        [DataMember]
        public bool KYCPending;
        [DataMember]
        public string api_key = "";
        [DataMember]
        public bool company_first_time;
        [DataMember]
        public string company_id = "";
        [DataMember]
        public string company_name = "";
        [DataMember]
        public string db_name = "";
        [DataMember]
        public string default_company_id = "";
        [DataMember]
        public bool enterprise_first_time;
        [DataMember]
        public string enterprise_id = "";
        [DataMember]
        public AbMenuMaster master_type;
        [DataMember]
        public AbMobileDashBoardType mobile_dashboard_type;
        [DataMember]
        public string otp = "";
        [DataMember]
        public bool otp_based_login;
        [DataMember]
        public string password = "";
        [DataMember]
        public ABSalesPartnerLoginedInfo sales_partner_detail = new ABSalesPartnerLoginedInfo();
        [DataMember]
        public int survey_done;
        [DataMember]
        public string user_id = "";
        [DataMember]
        public string user_name = "";
    }

    [DataContract]
    public class ABVersion
    {
        [DataMember]
        public string app_id = "";
        [DataMember]
        public string file_name = "";
        [DataMember]
        public string release_note = "";
        [DataMember]
        public string version_no = "";
    }

    /// <summary>
    /// Carries no members; it serializes as an empty object.
    /// </summary>
    [DataContract]
    public class AbWhatsAppOperatorCampaign
    {
    }

    /// <summary>
    /// A licence answer: the enterprise, its mode, the machine text, an AMC date and per-company
    /// periods and user counts.
    /// </summary>
    [DataContract]
    public class LicenseResponse
    {
        [DataMember]
        public string amc_upto = "";
        [DataMember]
        public List<LicenseResponseComapnyInfo> company_detail = new List<LicenseResponseComapnyInfo>();
        [DataMember]
        public string enterprise_id = "";
        [DataMember]
        public ABLicenseMode license_mode;
        [DataMember]
        public string machine_info = "";
    }

    [DataContract]
    public class LicenseResponseComapnyInfo
    {
        [DataMember]
        public int allowed_user;
        [DataMember]
        public string company_id = "";
        [DataMember]
        public string from_period = "";
        [DataMember]
        public ABSubscriptionProductType product_type;
        [DataMember]
        public string to_period = "";
    }

    /// <summary>Contact given for KYC of an enterprise.</summary>
    [DataContract]
    public class ABKYCDetail
    {
        [DataMember]
        public string enterprise_id = "";
        [DataMember]
        public string contact_name = "";
        [DataMember]
        public string contact_email = "";
        [DataMember]
        public string contact_phone = "";
    }

    /// <summary>A position sent by the mobile app: coordinates and the time they were taken.</summary>
    [DataContract]
    public class AbIMobileLocation
    {
        /// <summary>
        /// Latitude and longitude as numbers, unlike the text members of AbIUserTracking.
        /// </summary>
        [DataContract]
        public class Coords
        {
            [DataMember]
            public double latitude;
            [DataMember]
            public double longitude;
        }

        [DataMember]
        public Coords coords = new Coords();
        /// <summary>When the position was taken, as ISO text (yyyy-MM-ddTHH:mm:ss...).</summary>
        [DataMember]
        public string timestamp = "";
    }
}
