/*
 * Declares serializable data contracts for several kinds of payload: setup, authorization,
 * approval, billing, document, dashboard and enterprise creation. Each class is a set of public
 * fields and has no behaviour beyond field defaults. Most links to other records use AbIIDValue,
 * an id and name pair, and collections are List fields that start empty when an object is built in
 * code. ABICompanySetup gathers the basic, finance, general, HR payroll and inventory sections
 * into one object, and AbICompanyBasicInformation extends ABCompanyBasicSetup. Two OnDeserializing
 * hooks restore defaults for incoming data, and one NumberFormatInfo field travels through
 * Newtonsoft.Json only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.Serialization;

namespace ABGeneral
{
    /// <summary>The ledger groups a project's costs are summed under (finance setup): material, service, manpower, other.</summary>
    [DataContract]
    public partial class AbIProjectExpenseGroup
    {
        /// <summary>
        /// No DataMember here or elsewhere in the file sets a Name, so each field name is also its
        /// member name on the wire. Renaming any field changes the contract that clients must
        /// match.
        /// </summary>
        [DataMember]
        public AbIIDValue cost_of_manpower = new AbIIDValue();
        /// <summary>
        /// These initialisers give a newly built object four empty pairs. DataContractSerializer
        /// skips constructors and initialisers when it deserializes, so a slot left out of incoming
        /// data arrives as null unless a hook resets it.
        /// </summary>
        [DataMember]
        public AbIIDValue cost_of_material = new AbIIDValue();
        [DataMember]
        public AbIIDValue cost_of_service = new AbIIDValue();
        [DataMember]
        public AbIIDValue other_cost = new AbIIDValue();
    }

    [DataContract]
    public partial class ABApprovalAdvancement
    {
        /// <summary>
        /// ABDocumentApprovalConfiguration holds two of these, approval_advanacement_1 and
        /// approval_advanacement_2, one per approval level.
        /// </summary>
        [DataMember]
        public AbApprovalType approval_type;
        [DataMember]
        public AbIIDValue default_approver = new AbIIDValue();
        /// <summary>
        /// A plain int with no range check in this type. Zero is its value both in a new object and
        /// when incoming data leaves it out.
        /// </summary>
        [DataMember]
        public int level;
        /// <summary>
        /// Entries keep the order they were sent in, and the type allows two entries with the same
        /// location_id, so any reader that maps entries by location decides which one wins.
        /// </summary>
        [DataMember]
        public List<ABApprovalAdvancementLocationInfo> locationwise_users = new List<ABApprovalAdvancementLocationInfo>();
        [DataMember]
        public AbMenuMaster vtype;
    }

    [DataContract]
    public partial class ABApprovalAdvancementLocationInfo
    {
        /// <summary>
        /// Carries only the location's id string, unlike user beside it, which carries both an id
        /// and a name.
        /// </summary>
        [DataMember]
        public string location_id;
        [DataMember]
        public AbIIDValue user = new AbIIDValue();
    }

    [DataContract]
    public partial class AbAttachment
    {
        /// <summary>
        /// The content can travel as raw bytes here or as text in base64string_attachment. The
        /// class does not convert one form into the other, so a sender has to fill the form its
        /// reader expects.
        /// </summary>
        [DataMember]
        public byte[] attachment;
        [DataMember]
        public string base64string_attachment;
        [DataMember]
        public ABAttachmentCategory category;
        [DataMember]
        public string description;
        [DataMember]
        public string file_name;
        [DataMember]
        public string id;
        [DataMember]
        public string url;
        /// <summary>
        /// The date is held as text and is never parsed by this type, so its format is whatever the
        /// sender and the reader agree on.
        /// </summary>
        [DataMember]
        public string vdate;
    }

    [DataContract]
    public partial class AbAuthLevelUserGroupMatrixInfo
    {
        /// <summary>
        /// A named matrix. Its user_group_list holds an id and name pair for each group and starts
        /// empty in a new object.
        /// </summary>
        [DataMember]
        public string id;
        [DataMember]
        public string name;
        [DataMember]
        public List<AbIIDValue> user_group_list = new List<AbIIDValue>();
    }

    [DataContract]
    public partial class AbAuthorizationOverrideInfo
    {
        /// <summary>
        /// Names two users, approver and assigned_to, each as its own id and name pair.
        /// </summary>
        [DataMember]
        public AbIIDValue approver = new AbIIDValue();
        [DataMember]
        public AbIIDValue assigned_to = new AbIIDValue();
        /// <summary>
        /// from_date and to_date are plain strings. This type does not parse or order them, so an
        /// empty or reversed range is passed on unchanged.
        /// </summary>
        [DataMember]
        public string from_date;
        [DataMember]
        public string id;
        [DataMember]
        public string to_date;
    }

    [DataContract]
    public partial class AbAuthorizationScopeInfo
    {
        /// <summary>
        /// Each dimension is an all flag plus a list of ids. A scope combines nine such dimensions
        /// with one module value and a name.
        /// </summary>
        [DataMember]
        public AbAuthRuleMappingItemDetail branch = new AbAuthRuleMappingItemDetail();
        [DataMember]
        public AbAuthRuleMappingItemDetail brand = new AbAuthRuleMappingItemDetail();
        [DataMember]
        public AbAuthRuleMappingItemDetail document_category = new AbAuthRuleMappingItemDetail();
        [DataMember]
        public string id;
        [DataMember]
        public AbAuthRuleMappingItemDetail item_category = new AbAuthRuleMappingItemDetail();
        [DataMember]
        public AbAuthRuleMappingItemDetail item_group = new AbAuthRuleMappingItemDetail();
        /// <summary>
        /// An enum member. If incoming data leaves it out, it stays at the enum's zero value.
        /// </summary>
        [DataMember]
        public AbModules module;
        [DataMember]
        public string name;
        [DataMember]
        public AbAuthRuleMappingItemDetail party_category = new AbAuthRuleMappingItemDetail();
        [DataMember]
        public AbAuthRuleMappingItemDetail project = new AbAuthRuleMappingItemDetail();
        [DataMember]
        public AbAuthRuleMappingItemDetail salesman = new AbAuthRuleMappingItemDetail();
        [DataMember]
        public AbAuthRuleMappingItemDetail warehouse = new AbAuthRuleMappingItemDetail();

        // A dimension the client leaves out has no mappings and not "all", as the initialisers make it.
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // DataContractSerializer calls this hook before it reads any member, and it never runs
            // the field initialisers. Without these assignments, an omitted dimension would stay
            // null. Dimensions that are present in the payload overwrite these empty objects.
            branch = new AbAuthRuleMappingItemDetail(); brand = new AbAuthRuleMappingItemDetail(); document_category = new AbAuthRuleMappingItemDetail();
            item_category = new AbAuthRuleMappingItemDetail(); item_group = new AbAuthRuleMappingItemDetail(); party_category = new AbAuthRuleMappingItemDetail();
            // All nine dimensions are reset here. A dimension field added to the class later needs
            // its own line in this hook, or it will arrive as null whenever a client leaves it
            // out.
            project = new AbAuthRuleMappingItemDetail(); salesman = new AbAuthRuleMappingItemDetail(); warehouse = new AbAuthRuleMappingItemDetail();
        }
    }

    [DataContract]
    public partial class AbAuthRageLevelMatrixDetailInfo
    {
        /// <summary>
        /// Pairs a band from from_value to to_value with a level_matrix id and name. Both bounds
        /// are plain doubles, and the type sets no order between them and does not say whether
        /// either end is inclusive.
        /// </summary>
        [DataMember]
        public double from_value;
        [DataMember]
        public AbIIDValue level_matrix = new AbIIDValue();
        [DataMember]
        public double to_value;
    }

    [DataContract]
    public partial class AbAuthRangeLevelMatrixInfo
    {
        /// <summary>
        /// Bands keep the order they were received in. The type neither sorts them nor relates one
        /// band to the next.
        /// </summary>
        [DataMember]
        public List<AbAuthRageLevelMatrixDetailInfo> detail = new List<AbAuthRageLevelMatrixDetailInfo>();
        [DataMember]
        public string id;
        [DataMember]
        public AbModules module;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class AbAuthRuleMappingItemDetail
    {
        /// <summary>
        /// all and ids are independent members. When all is true, ids may still hold entries, and
        /// the type gives neither one precedence.
        /// </summary>
        [DataMember]
        public bool all;
        /// <summary>
        /// Bare id strings with no names attached. Duplicate ids are kept as sent.
        /// </summary>
        [DataMember]
        public List<string> ids = new List<string>();

        /// <summary>
        /// Runs before members are read, so an omitted ids arrives as an empty list rather than
        /// null. all keeps the zero value of an uninitialised object, which is false.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context) { ids = new List<string>(); }
    }

    [DataContract]
    public partial class AbAuthUserScopeMatrixInfo
    {
        /// <summary>
        /// A named matrix of detail rows. Each row carries its own id, so rows can be addressed one
        /// by one inside the matrix.
        /// </summary>
        [DataMember]
        public List<AbAuthUserScopeMatrixInfoDetail> detail = new List<AbAuthUserScopeMatrixInfoDetail>();
        [DataMember]
        public string id;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class AbAuthUserScopeMatrixInfoDetail
    {
        /// <summary>
        /// Each row pairs a user with a criteria pair and an alternate_user pair. All three start
        /// as empty pairs in a new object.
        /// </summary>
        [DataMember]
        public AbIIDValue alternate_user = new AbIIDValue();
        [DataMember]
        public AbIIDValue criteria = new AbIIDValue();
        [DataMember]
        public string id;
        /// <summary>
        /// The three notification flags are independent booleans, so the type accepts any
        /// combination of them, including none set.
        /// </summary>
        [DataMember]
        public bool send_email;
        [DataMember]
        public bool send_sms;
        [DataMember]
        public bool send_whats_app;
        [DataMember]
        public AbIIDValue user = new AbIIDValue();
    }

    [DataContract]
    public partial class ABBillingSetup
    {
        /// <summary>
        /// One billing charge made of enum choices plus a caption, a posting_gl id and a rate. The
        /// rate is a plain double with no range check here.
        /// </summary>
        [DataMember]
        public ABBillSetupAddDeduct add_deduct;
        [DataMember]
        public ABBillingSetupCalculateOn calculate_on;
        [DataMember]
        public ABBillingSetupCalculationType calculation_type;
        [DataMember]
        public string caption;
        [DataMember]
        public bool is_applicable;
        /// <summary>
        /// A bare id string, unlike most references in this file, which use AbIIDValue.
        /// </summary>
        [DataMember]
        public string posting_gl;
        [DataMember]
        public double rate;
        [DataMember]
        public ABBillingSetupRateBasedOn rate_based_on;
        [DataMember]
        public ABItemMiscSlabBasedOn slab_based_on;
        [DataMember]
        public ABTaxBehaviourType tax_behaviour;
    }

    [DataContract]
    public partial class AbBlanScriptInfo
    {
        /// <summary>
        /// Holds one create_database string and three lists of script text for functions, tables
        /// and views. Each list keeps the order it was filled in.
        /// </summary>
        [DataMember]
        public string create_database;
        [DataMember]
        public List<string> create_functions = new List<string>();
        [DataMember]
        public List<string> create_tables = new List<string>();
        [DataMember]
        public List<string> create_views = new List<string>();
    }

    [DataContract]
    public partial class AbBulkUpdate
    {
        /// <summary>
        /// id names the record. Each entry in updated_values reuses the id and name pair type, and
        /// this type gives the two strings no further meaning.
        /// </summary>
        [DataMember]
        public string id;
        [DataMember]
        public List<AbIIDValue> updated_values = new List<AbIIDValue>();
    }

    [DataContract]
    public partial class ABCompanyAccountingPeriod
    {
        /// <summary>
        /// A list of periods stored next to one book_period pair. The type does not tie book_period
        /// to any entry in the list.
        /// </summary>
        [DataMember]
        public List<AbIPeriod> accounting_period = new List<AbIPeriod>();
        [DataMember]
        public AbIIDValue book_period = new AbIIDValue();
    }

    [DataContract]
    public partial class ABCompanyBasicSetup
    {
        /// <summary>
        /// The base of AbICompanyBasicInformation. DataContractSerializer writes base members
        /// before the derived type's members, so company_name comes first and is inherited rather
        /// than repeated in the derived class.
        /// </summary>
        [DataMember]
        public string company_name;
    }

    [DataContract]
    public partial class ABCopyCompanyInfo
    {
        /// <summary>
        /// company_code, copy_mode, a date range held as text, and login strings. None of them is
        /// parsed or checked by this type.
        /// </summary>
        [DataMember]
        public string company_code;
        [DataMember]
        public AbCopyCompanyMode copy_mode;
        [DataMember]
        public string from_date;
        [DataMember]
        public string password;
        [DataMember]
        public string to_date;
        [DataMember]
        public string user_name;
    }

    [DataContract]
    public partial class AbCurrency
    {
        /// <summary>
        /// decimal_digit is a plain int. An omitted member becomes zero.
        /// </summary>
        [DataMember]
        public string code;
        [DataMember]
        public string currency_symbol;
        [DataMember]
        public int decimal_digit;
        [DataMember]
        public string id;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class AbCurrencyConversionRate
    {
        /// <summary>
        /// The rates can travel twice: as the rate_detail list and as rate_detail_json text. The
        /// class does not derive one from the other, so a sender whose readers use both must fill
        /// both.
        /// </summary>
        [DataMember]
        public string description;
        [DataMember]
        public string effective_from;
        [DataMember]
        public string master_id;
        [DataMember]
        public List<AbCurrencyConversionRateDetail> rate_detail = new List<AbCurrencyConversionRateDetail>();
        [DataMember]
        public string rate_detail_json;
    }

    [DataContract]
    public partial class AbCurrencyConversionRateDetail
    {
        [DataMember]
        public string currency_code;
        /// <summary>
        /// One currency_code with its rate as a double. The enclosing list allows the same code to
        /// appear twice.
        /// </summary>
        [DataMember]
        public double rate;
    }

    [DataContract]
    public partial class AbCurrencyFormatInfo
    {
        /// <summary>
        /// code and currency_style are ordinary contract members that go to clients.
        /// </summary>
        [DataMember]
        public string code;
        [DataMember]
        public AbCurrencyStyle currency_style;
        // Written by the setup display and read back from the cache only: the service reader cannot build a NumberFormatInfo
        // from the JSON a client sends back, so it is left out of the contract.
        [Newtonsoft.Json.JsonProperty]
        public NumberFormatInfo CurrencyFormatInfo;
        /// <summary>
        /// Unlike CurrencyFormatInfo just above, this string is a DataMember, so it does travel
        /// with the contract.
        /// </summary>
        [DataMember]
        public string HundredSymbol;
    }

    [DataContract]
    public partial class AbCurrencyInfo
    {
        /// <summary>
        /// Has the same members as AbCurrency except id. Converting between the two copies code,
        /// currency_symbol, decimal_digit and name, and drops or adds id.
        /// </summary>
        [DataMember]
        public string code;
        [DataMember]
        public string currency_symbol;
        [DataMember]
        public int decimal_digit;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class ABCustomFields
    {
        /// <summary>
        /// Defines one configurable field. AbIFinanceSetup and AbIInventorySetup keep several lists
        /// of these.
        /// </summary>
        [DataMember]
        public bool allow_blank;
        [DataMember]
        public bool ask_in_document;
        [DataMember]
        public string caption;
        [DataMember]
        public int decimal_digit;
        [DataMember]
        public ABAttributeMasterType field_master_type;
        [DataMember]
        public ABCustomFieldValueType field_type;
        [DataMember]
        public bool is_applicable;
        /// <summary>
        /// A plain int. The type does not keep sequence values unique across a list, so ties are
        /// left to whoever orders the fields.
        /// </summary>
        [DataMember]
        public int sequence;
        [DataMember]
        public ABCustomFieldsType type;
    }

    [DataContract]
    public partial class ABCustomReportInfo
    {
        /// <summary>
        /// The report query is held as separate clause strings: select, where, group by, having and
        /// order by, plus primary_table_alias. This type does not combine them or check them.
        /// </summary>
        [DataMember]
        public List<AbIReportFilterItem> filter_list = new List<AbIReportFilterItem>();
        [DataMember]
        public string group_by_clause;
        [DataMember]
        public string having_clause;
        [DataMember]
        public AbModules module;
        [DataMember]
        public string name;
        [DataMember]
        public string order_by_clause;
        [DataMember]
        public string primary_table_alias;
        [DataMember]
        public AbMenuMaster report_type;
        [DataMember]
        public string select_clause;
        /// <summary>
        /// view starts as an empty AbIReportView, while view_type is an enum that defaults to its
        /// zero value.
        /// </summary>
        [DataMember]
        public AbIReportView view = new AbIReportView();
        [DataMember]
        public ReportViewType view_type;
        [DataMember]
        public string where_clause;
    }

    [DataContract]
    public partial class AbDashboardFilter
    {
        /// <summary>
        /// Held as one string rather than a list, unlike the List members used elsewhere in this
        /// file.
        /// </summary>
        [DataMember]
        public string ManagerIDs;
        [DataMember]
        public ABCRMPartnerDigital partner_digital;
        [DataMember]
        public ABCRMUserType user_type;
    }

    [DataContract]
    public partial class AbDashboardItem
    {
        [DataMember]
        public ABChartPallet AbPallette;
        /// <summary>
        /// The widget data travels as a single string, next to a DataType enum and a palette.
        /// </summary>
        [DataMember]
        public string Data;
        [DataMember]
        public AbDashboardWidgetDataType DataType;
    }

    [DataContract]
    public partial class AbDashboardKeyFigureGroupItem
    {
        /// <summary>
        /// KeyFigureGroupType and ZoomInfo use the same types as group_type and zoom_info on
        /// ABIDashboardConfigKeyFigureGroupDetail, so values can be copied across directly.
        /// </summary>
        [DataMember]
        public AbDashboardKeyFigureGroup KeyFigureGroupType;
        [DataMember]
        public List<AbDashboardKeyFigureItem> KeyFigures = new List<AbDashboardKeyFigureItem>();
        [DataMember]
        public string Title;
        [DataMember]
        public ABIDashboardConfigWidgetDetail ZoomInfo = new ABIDashboardConfigWidgetDetail();
    }

    [DataContract]
    public partial class AbDashboardKeyFigureItem
    {
        [DataMember]
        public string Caption;
        [DataMember]
        public AbDashboardKeyFigures KeyFigureType;
        /// <summary>
        /// The figure is a string, so it reaches the client as text rather than as a number.
        /// </summary>
        [DataMember]
        public string Value;
    }

    [DataContract]
    public partial class ABDataMaintenanceInfo
    {
        /// <summary>
        /// Carries only the maintenance type.
        /// </summary>
        [DataMember]
        public AbDataMaintenanceType type;
    }

    [DataContract]
    public partial class AbDayStartCloseInfo
    {
        /// <summary>
        /// One record type covers both cases, told apart by the is_close flag. The cash amounts are
        /// plain doubles with no sign check.
        /// </summary>
        [DataMember]
        public double cash_expense;
        [DataMember]
        public double closing_cash;
        [DataMember]
        public AbIIDValue counter = new AbIIDValue();
        /// <summary>
        /// id, remark and vdate start as empty strings in a new object. Incoming data that leaves
        /// them out still yields null under DataContractSerializer, because initialisers do not
        /// run.
        /// </summary>
        [DataMember]
        public string id = "";
        [DataMember]
        public bool is_close;
        [DataMember]
        public double opening_cash;
        [DataMember]
        public string remark = "";
        [DataMember]
        public string vdate = "";
    }

    [DataContract]
    public partial class ABDigitalSignatureSetup
    {
        /// <summary>
        /// A list of attachments, each carrying the two content forms described on AbAttachment,
        /// next to one password string.
        /// </summary>
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public string password;
    }

    [DataContract]
    public partial class AbDimensionInfo
    {
        /// <summary>
        /// length, breadth, height, nos and qty are independent doubles. qty is stored as given and
        /// is not computed from the others here.
        /// </summary>
        [DataMember]
        public double breadth;
        [DataMember]
        public string description;
        [DataMember]
        public double height;
        [DataMember]
        public string item_id;
        [DataMember]
        public double length;
        [DataMember]
        public double nos;
        [DataMember]
        public double qty;
    }

    [DataContract]
    public partial class ABDocumentApprovalConfiguration
    {
        /// <summary>
        /// Approval is modelled as two fixed slots and two user-id lists, one per level, rather
        /// than as a list of levels. A third level would need new members and a contract change.
        /// </summary>
        [DataMember]
        public ABApprovalAdvancement approval_advanacement_1 = new ABApprovalAdvancement();
        [DataMember]
        public ABApprovalAdvancement approval_advanacement_2 = new ABApprovalAdvancement();
        [DataMember]
        public ABApprovalRequiredAt approval_required_at;
        /// <summary>
        /// A double with no sign or range check. Zero is its default.
        /// </summary>
        [DataMember]
        public double auto_approval_amount_limit;
        [DataMember]
        public string skip_vouchers;
        [DataMember]
        public List<string> users_at_level_1 = new List<string>();
        [DataMember]
        public List<string> users_at_level_2 = new List<string>();
        /// <summary>
        /// Held as an int, whereas the other vtype members in this file are typed AbMenuMaster.
        /// </summary>
        [DataMember]
        public int vtype;
        [DataMember]
        public string work_flow_id;
    }

    [DataContract]
    public partial class ABDocumentCategory
    {
        [DataMember]
        public string id;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class AbDocumentHeaderInfo
    {
        /// <summary>
        /// Each of the three misc charges is stored as a rate and a value. The type keeps both as
        /// given and does not derive one from the other.
        /// </summary>
        [DataMember]
        public double advance;
        [DataMember]
        public double bill_amount;
        [DataMember]
        public AbILogistic logistic = new AbILogistic();
        [DataMember]
        public double misc1_rate;
        [DataMember]
        public double misc1_value;
        [DataMember]
        public double misc2_rate;
        [DataMember]
        public double misc2_value;
        [DataMember]
        public double misc3_rate;
        [DataMember]
        public double misc3_value;
        [DataMember]
        public string payment_term_id;
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string salesman_id;
        [DataMember]
        public string shipping_address;
        [DataMember]
        public string shipping_address_id;
        [DataMember]
        public ABTaxStyle tax_style;
        /// <summary>
        /// Five fixed free-text slots. A sixth would need a new member.
        /// </summary>
        [DataMember]
        public string udf1;
        [DataMember]
        public string udf2;
        [DataMember]
        public string udf3;
        [DataMember]
        public string udf4;
        [DataMember]
        public string udf5;
    }

    [DataContract]
    public partial class ABDocumentMiscConfiguration
    {
        [DataMember]
        public int vtype;
    }

    [DataContract]
    public partial class AbDocumentTemplate
    {
        /// <summary>
        /// id, name and template_data start as empty strings in a new object. template_data holds
        /// the whole template as one string.
        /// </summary>
        [DataMember]
        public string id = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public string template_data = "";
        [DataMember]
        public AbMenuMaster vtype;
    }

    [DataContract]
    public partial class ABExcelColumnMapping
    {
        /// <summary>
        /// Pairs excel_col_name with ab_col_name and a default_value, all plain text.
        /// </summary>
        [DataMember]
        public string ab_col_name;
        [DataMember]
        public string default_value;
        [DataMember]
        public string excel_col_name;
    }

    [DataContract]
    public partial class ABExpressGSTCompanyMapping
    {
        /// <summary>
        /// Pairs express_company with a gstn string, one pair per object.
        /// </summary>
        [DataMember]
        public string express_company;
        [DataMember]
        public string gstn;
    }

    [DataContract]
    public partial class ABGenerateScriptInput
    {
        /// <summary>
        /// db_type and for_mysql are independent members, and the type does not reconcile them when
        /// they disagree.
        /// </summary>
        [DataMember]
        public DatabaseType db_type;
        [DataMember]
        public bool for_mysql;
        [DataMember]
        public bool with_print_format;
    }

    [DataContract]
    public partial class AbGetBarcodePrintDataInput
    {
        [DataMember]
        public AbBarcodeMultiplier barcode_for;
        [DataMember]
        public AbBarcodeTypeNew barcode_type;
        /// <summary>
        /// Each detail row carries an id, a description and a count. fix_detail is a separate list
        /// of FixBarcodeInfo.
        /// </summary>
        [DataMember]
        public List<AbGetBarcodePrintDataInputDetail> detail = new List<AbGetBarcodePrintDataInputDetail>();
        [DataMember]
        public List<FixBarcodeInfo> fix_detail = new List<FixBarcodeInfo>();
        [DataMember]
        public string format_id;
        [DataMember]
        public AbMenuMaster voucher_type;
    }

    [DataContract]
    public partial class AbGetBarcodePrintDataInputDetail
    {
        [DataMember]
        public string barcode_description;
        [DataMember]
        public string id;
        /// <summary>
        /// An int, so counts are whole numbers. The type does not reject zero or negative values.
        /// </summary>
        [DataMember]
        public int nos;
    }

    [DataContract]
    public partial class AbIAuditRemark
    {
        /// <summary>
        /// AbIAuditRemarkAction below carries the same remark and status members, plus an audit_id
        /// that ties it to a remark.
        /// </summary>
        [DataMember]
        public string remark;
        [DataMember]
        public ABAccountsTaskStatus status;
        [DataMember]
        public string subject;
        [DataMember]
        public ABAuditRemarkType type;
        [DataMember]
        public string user_id;
    }

    [DataContract]
    public partial class AbIAuditRemarkAction
    {
        [DataMember]
        public string audit_id;
        [DataMember]
        public string remark;
        [DataMember]
        public ABAccountsTaskStatus status;
    }

    [DataContract]
    public partial class AbICompanyBasicInformation : ABCompanyBasicSetup
    {
        /// <summary>
        /// Extends ABCompanyBasicSetup, so company_name comes from the base. address starts as an
        /// empty ABAddressInfo and company_fl_names as an empty list.
        /// </summary>
        [DataMember]
        public ABAddressInfo address = new ABAddressInfo();
        /// <summary>
        /// business_type and partner_type are ints here, while AbICompanyGeneralSetup types its
        /// business_type as ABBusinessType.
        /// </summary>
        [DataMember]
        public int business_type;
        [DataMember]
        public string cin;
        [DataMember]
        public AbCOATemplate coa_template;
        [DataMember]
        public string code;
        [DataMember]
        public List<AbIFLName> company_fl_names = new List<AbIFLName>();
        /// <summary>
        /// Raw bytes. The type records no format or size limit for them.
        /// </summary>
        [DataMember]
        public byte[] company_logo;
        [DataMember]
        public string custom_license_no;
        [DataMember]
        public string default_counter_id;
        [DataMember]
        public string drug_license_no;
        [DataMember]
        public string esi_no;
        [DataMember]
        public string establishment_code;
        [DataMember]
        public string eway_password;
        [DataMember]
        public string eway_user_name;
        [DataMember]
        public string facebook;
        [DataMember]
        public bool generate_einv_for_approved_voucher_only;
        [DataMember]
        public string gstn_password;
        [DataMember]
        public string gstn_user_name;
        [DataMember]
        public string linkedin;
        [DataMember]
        public string market_place_url;
        [DataMember]
        public string offline_db_name;
        [DataMember]
        public string online_db_name;
        [DataMember]
        public string other_license_caption1;
        [DataMember]
        public string other_license_caption2;
        [DataMember]
        public string other_license_value1;
        [DataMember]
        public string other_license_value2;
        [DataMember]
        public string pan;
        [DataMember]
        public int partner_type;
        [DataMember]
        public string pf_no;
        [DataMember]
        public string print_address;
        [DataMember]
        public string print_name;
        [DataMember]
        public double rate_of_tax;
        [DataMember]
        public AbServiceGoodsType service_goods_type;
        [DataMember]
        public string short_name;
        [DataMember]
        public string skype;
        [DataMember]
        public string tan;
        [DataMember]
        public string tds_person;
        [DataMember]
        public bool turnover_lessthan_5cr;
        [DataMember]
        public string twitter;
        [DataMember]
        public string vat_gst_no;
        [DataMember]
        public AbVATGSTStatus vat_gst_status;
        [DataMember]
        public string website;
    }

    [DataContract]
    public partial class AbICompanyGeneralSetup
    {
        [DataMember]
        public ABAccountingMethod accounting_method;
        [DataMember]
        public string attachment_path;
        /// <summary>
        /// The base currency code and symbol are stored side by side. The symbol is not looked up
        /// from the code here.
        /// </summary>
        [DataMember]
        public string base_currency_code;
        [DataMember]
        public string base_currency_symbol;
        [DataMember]
        public string book_start_date;
        [DataMember]
        public ABBusinessType business_type;
        [DataMember]
        public ABCessApplicable cess_applicable;
        [DataMember]
        public List<AbIGeneralChildCompany> child_company_list = new List<AbIGeneralChildCompany>();
        [DataMember]
        public bool coa_from_parent_company;
        [DataMember]
        public AbCOATemplate coa_type;
        [DataMember]
        public string company_default_location_id;
        [DataMember]
        public string company_default_warehouse_id;
        /// <summary>
        /// Each entry's CurrencyFormatInfo is kept only by Newtonsoft.Json. A list that comes in
        /// through DataContractSerializer has that member null in every entry.
        /// </summary>
        [DataMember]
        public List<AbCurrencyFormatInfo> currency_format_info_list = new List<AbCurrencyFormatInfo>();
        /// <summary>
        /// customer_ageing, stock_ageing and vendor_ageing are three separate int lists that start
        /// empty. The type does not sort them or keep them the same length.
        /// </summary>
        [DataMember]
        public List<int> customer_ageing = new List<int>();
        [DataMember]
        public ABDashboardFigure dashboard_figures_in;
        [DataMember]
        public string data_lock_upto;
        [DataMember]
        public string default_approval;
        [DataMember]
        public ABDigitalSignature digital_signature_required;
        [DataMember]
        public EmailConfig email_config = new EmailConfig();
        [DataMember]
        public bool excel_import_stop_at_error;
        /// <summary>
        /// Unlike most object members in this class, this one has no initialiser, so a newly built
        /// setup leaves it at its default value.
        /// </summary>
        [DataMember]
        public AbIPeriod financial_period;
        [DataMember]
        public string google_api_key;
        [DataMember]
        public bool is_multi_currency;
        [DataMember]
        public bool is_multi_location;
        [DataMember]
        public bool is_parent_company;
        [DataMember]
        public List<AbItemUnitFormatInfo> item_unit_format_info_list = new List<AbItemUnitFormatInfo>();
        [DataMember]
        public string location_label;
        [DataMember]
        public bool manage_document_history;
        [DataMember]
        public string mobile_default_cvess_user_id;
        [DataMember]
        public string mobile_default_ess_user_id;
        [DataMember]
        public ABMobItemSelectionMode mobile_item_selection_mode;
        [DataMember]
        public string parent_company_id;
        [DataMember]
        public bool print_location_address;
        [DataMember]
        public bool print_location_name;
        [DataMember]
        public bool remove_currency_symbol_in_report;
        [DataMember]
        public bool show_sample_company;
        [DataMember]
        public string sms_url;
        [DataMember]
        public List<int> stock_ageing = new List<int>();
        [DataMember]
        public ABTaxInSalesPurchase tax_applicable_in_sales_purchase;
        [DataMember]
        public List<int> vendor_ageing = new List<int>();
        /// <summary>
        /// Starts as an empty pair, like the email_config and waba_info objects in this class.
        /// </summary>
        [DataMember]
        public AbIIDValue vendor_for_parent_company = new AbIIDValue();
        [DataMember]
        public WabaInfo waba_info = new WabaInfo();
        /// <summary>
        /// The whatsapp members are independent strings. whatsapp_active_Upto holds a date as text,
        /// like the other dates in this file.
        /// </summary>
        [DataMember]
        public string whatsapp_active_Upto;
        [DataMember]
        public string whatsapp_channel_id;
        [DataMember]
        public string whatsapp_id;
        [DataMember]
        public string whatsapp_password;
        [DataMember]
        public string whatsapp_url;
        [DataMember]
        public string whatsapp_user_name;
    }

    [DataContract]
    public partial class ABICompanySetup
    {
        /// <summary>
        /// Most sections start as empty objects. PurchaseSetup and SalesSetup have no initialiser,
        /// so code that builds a setup must set them, or check them, before use.
        /// </summary>
        [DataMember]
        public AbICompanyBasicInformation Basic = new AbICompanyBasicInformation();
        [DataMember]
        public AbIFinanceSetup FinanceSetup = new AbIFinanceSetup();
        [DataMember]
        public AbICompanyGeneralSetup GeneralSetup = new AbICompanyGeneralSetup();
        [DataMember]
        public AbIHRPayrollOthers HRPayrollOthers = new AbIHRPayrollOthers();
        [DataMember]
        public AbIHRPayrollOvertime HRPayrollOvertime = new AbIHRPayrollOvertime();
        [DataMember]
        public List<AbIHRPayrollSalary> HRPayrollSalary = new List<AbIHRPayrollSalary>();
        [DataMember]
        public AbIHRPayrollStatutory HRPayrollStatutory = new AbIHRPayrollStatutory();
        [DataMember]
        public AbIInventorySetup InventorySetup = new AbIInventorySetup();
        /// <summary>
        /// A DateTime, unlike the string dates elsewhere. A new object holds DateTime.MinValue
        /// until the field is set.
        /// </summary>
        [DataMember]
        public DateTime last_used_time;
        [DataMember]
        public List<ABMenuOjectInfo> lstMenuObjectInfo = new List<ABMenuOjectInfo>();
        [DataMember]
        public AbIPurchaseSetup PurchaseSetup;
        [DataMember]
        public AbISalesSetup SalesSetup;
    }

    [DataContract]
    public partial class AbICountry
    {
        [DataMember]
        public string code;
        [DataMember]
        public string id;
    }

    [DataContract]
    public partial class AbICreateEnterprise
    {
        /// <summary>
        /// Enterprise creation input made mostly of plain strings, including the utm_ members.
        /// schedule_datetime is text and is not parsed here.
        /// </summary>
        [DataMember]
        public string business_name;
        /// <summary>
        /// An int here, as in AbICompanyBasicInformation, even though coa_template beside it is
        /// typed.
        /// </summary>
        [DataMember]
        public int business_type;
        [DataMember]
        public string city;
        [DataMember]
        public AbCOATemplate coa_template;
        [DataMember]
        public string contact_number;
        [DataMember]
        public string country;
        [DataMember]
        public string email_user_id;
        [DataMember]
        public int enterprise_creation_mode;
        [DataMember]
        public string enterprise_name;
        [DataMember]
        public string first_name;
        [DataMember]
        public string last_name;
        [DataMember]
        public int partner_ab_category;
        [DataMember]
        public string partner_code;
        [DataMember]
        public int partner_type;
        [DataMember]
        public string password;
        [DataMember]
        public string pincode;
        [DataMember]
        public ABRegisterFor register_for;
        [DataMember]
        public string schedule_datetime;
        [DataMember]
        public string state;
        [DataMember]
        public ABSubscriptionProductType subscription_product_type;
        [DataMember]
        public string title;
        [DataMember]
        public string utm_campaign;
        [DataMember]
        public string utm_creative;
        [DataMember]
        public string utm_medium;
        [DataMember]
        public string utm_source;
    }

    [DataContract]
    public partial class ABIDashboardConfig
    {
        /// <summary>
        /// Each group and widget carries an int seq. The lists are not sorted by seq here, so a
        /// reader that needs the order must sort them itself.
        /// </summary>
        [DataMember]
        public List<ABIDashboardConfigKeyFigureGroupDetail> key_figure_groups = new List<ABIDashboardConfigKeyFigureGroupDetail>();
        [DataMember]
        public List<ABIDashboardConfigWidgetDetail> widgets = new List<ABIDashboardConfigWidgetDetail>();
    }

    [DataContract]
    public partial class ABIDashboardConfigKeyFigureGroupDetail
    {
        [DataMember]
        public AbDashboardKeyFigureGroup group_type;
        [DataMember]
        public int seq;
        [DataMember]
        public ABIDashboardConfigWidgetDetail zoom_info = new ABIDashboardConfigWidgetDetail();
    }

    [DataContract]
    public partial class ABIDashboardConfigWidgetDetail
    {
        /// <summary>
        /// Used both as a widget entry and as zoom_info on a key figure group, so any change to
        /// this type affects both uses.
        /// </summary>
        [DataMember]
        public ABChartPallet color_pallet;
        [DataMember]
        public int seq;
        [DataMember]
        public AbDashboardWidgetDataType view_type;
        [DataMember]
        public AbDashboardWidgetType widget_type;
    }

    [DataContract]
    public partial class AbIDashboardFilter
    {
        /// <summary>
        /// The dates are strings that are not parsed here. party_ids is one string, not a list.
        /// </summary>
        [DataMember]
        public string FinPeriod_EndDate;
        [DataMember]
        public string party_ids;
        [DataMember]
        public bool Refresh;
        [DataMember]
        public string YTDEndDate;
        [DataMember]
        public string YTDStartDate;
    }

    [DataContract]
    public partial class AbIDashboardOutput
    {
        /// <summary>
        /// Four fixed chart slots, each starting as an empty AbDashboardItem. A fifth chart would
        /// need a new member.
        /// </summary>
        [DataMember]
        public AbDashboardItem cash_inflow_outflow_last_6_month = new AbDashboardItem();
        [DataMember]
        public AbDashboardItem last_6_month_direct_expense = new AbDashboardItem();
        [DataMember]
        public AbDashboardItem last_6_month_operational_expense = new AbDashboardItem();
        [DataMember]
        public AbDashboardItem top_6_item_sold = new AbDashboardItem();
    }

    [DataContract]
    public partial class AbIDocumentBillingCharges
    {
        /// <summary>
        /// Every total is an independent double. The type does not compute bill_amount from
        /// taxable_total, the tax and cess totals, the misc values or round_off, so a sender fills
        /// each one itself.
        /// </summary>
        [DataMember]
        public double bill_amount;
        [DataMember]
        public double bill_value;
        [DataMember]
        public double cess_amount_total;
        [DataMember]
        public double item_misc1_total;
        [DataMember]
        public double item_misc2_total;
        [DataMember]
        public double item_misc3_total;
        [DataMember]
        public double item_PromoDiscount_total;
        [DataMember]
        public double less_adv_claimed_amt;
        [DataMember]
        public double less_ret1_claimed_amt;
        [DataMember]
        public double less_ret2_claimed_amt;
        [DataMember]
        public double less_ret3_claimed_amt;
        /// <summary>
        /// These rate and value pairs repeat the misc members of AbDocumentHeaderInfo under the
        /// same names.
        /// </summary>
        [DataMember]
        public double misc1_rate;
        [DataMember]
        public double misc1_value;
        [DataMember]
        public double misc2_rate;
        [DataMember]
        public double misc2_value;
        [DataMember]
        public double misc3_rate;
        [DataMember]
        public double misc3_value;
        [DataMember]
        public double other_cess_amount_total;
        [DataMember]
        public double round_off;
        [DataMember]
        public double state_cess_amount_total;
        [DataMember]
        public double tax_amount_total;
        [DataMember]
        public double taxable_total;
    }

    [DataContract]
    public partial class AbIDocumentExtin
    {

    }

    [DataContract]
    public partial class AbIDocumentGeneralConfiguration
    {
        /// <summary>
        /// additional_financial_posting and allowed_item_types are single strings rather than
        /// lists.
        /// </summary>
        [DataMember]
        public string additional_financial_posting;
        [DataMember]
        public string allowed_item_types;
        [DataMember]
        public bool check_balance_on_pull;
        [DataMember]
        public AbCheckUniqueRefNo check_unique_ref_no;
        [DataMember]
        public bool create_rm_on_save;
        [DataMember]
        public AbItemListOption item_list_option;
        [DataMember]
        public AbParentDetailLevel parent_detail_level;
        /// <summary>
        /// parent_document and parent_document_auto_expiring_days are ints that are zero in a new
        /// object and when incoming data leaves them out.
        /// </summary>
        [DataMember]
        public int parent_document;
        [DataMember]
        public int parent_document_auto_expiring_days;
        [DataMember]
        public AbParentDocumentPartyFilterBasedOn party_filter_based_on;
        [DataMember]
        public AbProductionLinkedTo production_linked_to;
        [DataMember]
        public AbPullDocumentOption pull_document_option;
        [DataMember]
        public AbRatePreference rate_preference;
        [DataMember]
        public bool skip_location_filter;
        [DataMember]
        public bool validate_parent_qty;
    }

    [DataContract]
    public partial class AbIDocumentURLInfo
    {
        /// <summary>
        /// Identifies a document by company_id, enterprise_id, vid, vno and file_name, all strings.
        /// This type does not assemble them into anything.
        /// </summary>
        [DataMember]
        public string company_id;
        [DataMember]
        public string enterprise_id;
        [DataMember]
        public string file_name;
        [DataMember]
        public string vid;
        [DataMember]
        public string vno;
    }

    [DataContract]
    public partial class AbIEnterpriseCompany
    {
        [DataMember]
        public string company_id;
        [DataMember]
        public string parent_company_id;
    }

    [DataContract]
    public partial class AbIEnterpriseCreateResponse
    {
        /// <summary>
        /// Returns the three created ids as bare strings, with no names attached.
        /// </summary>
        [DataMember]
        public string company_id;
        [DataMember]
        public string enterprise_id;
        [DataMember]
        public string user_id;
    }

    [DataContract]
    public partial class AbIFinanceSetup
    {
        /// <summary>
        /// Flags and enum choices for finance, plus lists of default ledgers, depreciation rows and
        /// ledger document attributes. Each list starts empty in a new object.
        /// </summary>
        [DataMember]
        public bool allow_negative_cash;
        [DataMember]
        public ABBankReconciallationOption bank_reconciallation_option;
        [DataMember]
        public ABBudgetActionType budget_action;
        [DataMember]
        public ABBudgetExceedControl budget_exceed_control;
        [DataMember]
        public ABCashBankReceiptPaymentOption cash_bank_receipt_payment;
        [DataMember]
        public ABContractRevenueRecognition contract_revenue_recognition;
        [DataMember]
        public List<AbIDefaultLedger> default_ledger = new List<AbIDefaultLedger>();
        /// <summary>
        /// Starts as an AbIProjectExpenseGroup whose four pairs are empty.
        /// </summary>
        [DataMember]
        public AbIProjectExpenseGroup default_project_expense_group = new AbIProjectExpenseGroup();
        [DataMember]
        public List<AbIFinanceSetup_DepericiationDetail> depericiation_detail = new List<AbIFinanceSetup_DepericiationDetail>();
        [DataMember]
        public bool document_classification;
        [DataMember]
        public List<ABCustomFields> ledger_document_attribute = new List<ABCustomFields>();
        [DataMember]
        public ABManageOutstandingAt manage_outstanding_at;
        [DataMember]
        public bool on_behalf_branch;
        [DataMember]
        public bool tds_applicable;
        [DataMember]
        public ABZoomLevelFromFinStatement zoom_level_from_fin_statement;
    }

    [DataContract]
    public partial class AbIFinanceSetup_DepericiationDetail
    {
        /// <summary>
        /// CompanyRate_SLM, CompanyRate_WD, ITRate_SLM and ITRate_WD are four independent doubles
        /// for the single GL pair. The type ties no rate to another.
        /// </summary>
        [DataMember]
        public double CompanyRate_SLM;
        [DataMember]
        public double CompanyRate_WD;
        [DataMember]
        public AbIIDValue GL = new AbIIDValue();
        [DataMember]
        public double ITRate_SLM;
        [DataMember]
        public double ITRate_WD;
    }

    [DataContract]
    public partial class AbIGeneralChildCompany
    {
        /// <summary>
        /// Links a child_company pair to a customer pair. AbICompanyGeneralSetup keeps a list of
        /// these in child_company_list.
        /// </summary>
        [DataMember]
        public AbIIDValue child_company = new AbIIDValue();
        [DataMember]
        public AbIIDValue customer = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIGenerateBulkVoucher_PullFromOtherCompany
    {
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        /// <summary>
        /// vdate may carry a value even when date_from_parent_document is set, and the type gives
        /// neither one precedence.
        /// </summary>
        [DataMember]
        public bool date_from_parent_document;
        /// <summary>
        /// from_company_id is a bare string, while party, location, warehouse and category are id
        /// and name pairs. voucher_ids lists bare id strings.
        /// </summary>
        [DataMember]
        public string from_company_id;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public AbMenuMaster pull_type;
        [DataMember]
        public string vdate;
        [DataMember]
        public List<string> voucher_ids = new List<string>();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIIDValue
    {
        /// <summary>
        /// The id and name pair used throughout this file. Both are strings, both are null in a new
        /// instance, and name is never derived from id here.
        /// </summary>
        [DataMember]
        public string id;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class AbIIntegrationConfigResponse
    {
        /// <summary>
        /// A status enum paired with one string value. The type does not tie the string's format to
        /// the status.
        /// </summary>
        [DataMember]
        public string config_value;
        [DataMember]
        public AbIntegrationConfigStatus status;
    }

    [DataContract]
    public partial class AbIIntegrationWithOtherCompany
    {
        /// <summary>
        /// Maps another company, by its other_company_code, to a customer pair and a vendor pair.
        /// </summary>
        [DataMember]
        public AbIIDValue customer = new AbIIDValue();
        [DataMember]
        public string other_company_code;
        [DataMember]
        public AbIIDValue vendor = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIInventorySetup
    {
        /// <summary>
        /// The largest setup section: booleans, enum choices and several ABCustomFields lists, each
        /// list starting empty in a new object.
        /// </summary>
        [DataMember]
        public bool allow_change_rate_per_unit;
        [DataMember]
        public bool allow_negative_stock;
        [DataMember]
        public bool allow_salesreturn_in_stockval;
        [DataMember]
        public ABAttributeBasedExtraCost attribute_based_extra_cost;
        [DataMember]
        public ABBarcodeValidation barcode_validation;
        /// <summary>
        /// batch_detail_attributes and dimension_attributes are single strings, unlike the
        /// ABCustomFields lists in this class.
        /// </summary>
        [DataMember]
        public string batch_detail_attributes;
        [DataMember]
        public bool batch_wise_inventory;
        [DataMember]
        public bool check_batch_balance;
        [DataMember]
        public ABCheckBatchExpiryInSales check_batch_expiry_in_sales;
        [DataMember]
        public bool check_duplicate_serial_inward;
        [DataMember]
        public ABCheckItemDuplicityBasedOn check_item_duplicity_based_on;
        [DataMember]
        public bool check_serial_balance;
        [DataMember]
        public ABDeliveryDateInOrder delivery_date_in_order;
        [DataMember]
        public string dimension_attributes;
        [DataMember]
        public bool disallow_unit_change;
        [DataMember]
        public bool document_classification;
        [DataMember]
        public ABExpManDateFormat exp_man_date_format;
        [DataMember]
        public List<ABCustomFields> fixed_asset_attribute = new List<ABCustomFields>();
        [DataMember]
        public ABFreeQtyOption free_qty;
        [DataMember]
        public bool input_service_date;
        [DataMember]
        public ABInterBranchIssueRateBasedOn interbranch_issue_rate_based_on;
        [DataMember]
        public List<ABCustomFields> inventory_document_udf = new List<ABCustomFields>();
        [DataMember]
        public ABIssueToProdFloorTreatAs issue_to_floor_treat_as;
        [DataMember]
        public bool item_dimension_required;
        [DataMember]
        public List<ABCustomFields> item_document_attribute = new List<ABCustomFields>();
        [DataMember]
        public ABItemDocumentAttributeInputAs item_document_attribute_input_as;
        [DataMember]
        public string item_label;
        [DataMember]
        public List<ABCustomFields> item_master_attribute = new List<ABCustomFields>();
        [DataMember]
        public List<ABCustomFields> item_master_udf = new List<ABCustomFields>();
        [DataMember]
        public int item_rate_decimal;
        [DataMember]
        public ABItemSelection item_selection;
        [DataMember]
        public bool item_serialno_required;
        /// <summary>
        /// No initialiser, so a newly built setup leaves this member at its default value.
        /// </summary>
        [DataMember]
        public ABItemCodingConfiguration ItemCodingConfiguration;
        [DataMember]
        public AbLookupOn lookup_on;
        [DataMember]
        public bool maintain_gross_tare_weight;
        [DataMember]
        public bool maintain_packing_unit;
        [DataMember]
        public bool manage_minimum_stock;
        [DataMember]
        public bool manage_product_brandwise;
        [DataMember]
        public bool manage_warehouse;
        [DataMember]
        public ABWarehouseOption manage_warehouse_option;
        [DataMember]
        public bool multidetail_item_property_as_matrix;
        /// <summary>
        /// The count and the three caption strings, serial_1_caption to serial_3_caption, are
        /// stored independently of each other.
        /// </summary>
        [DataMember]
        public int no_of_serial_fields;
        [DataMember]
        public ABPickAndPackOption pick_and_pack_option;
        [DataMember]
        public bool print_description_on_document;
        [DataMember]
        public ABProductionProcessBasedOn production_process;
        [DataMember]
        public ABProjectCostTrackingBasedOn project_cost_tracking_based_on;
        [DataMember]
        public string project_material_cost_tracking;
        [DataMember]
        public ABRateBasedOn rate_based_on;
        [DataMember]
        public int sales_days;
        [DataMember]
        public string serial_1_caption;
        [DataMember]
        public string serial_2_caption;
        [DataMember]
        public string serial_3_caption;
        [DataMember]
        public ABSerialGenerationBasedOn serial_generation_based_on;
        [DataMember]
        public int serial_generation_digit;
        [DataMember]
        public ABSerialInputAs serial_input_as;
        [DataMember]
        public bool serial_wise_MRP_SalesPrice;
        /// <summary>
        /// A plain list of strings that starts empty and keeps the order in which entries were
        /// added.
        /// </summary>
        [DataMember]
        public List<string> service_item_description = new List<string>();
        [DataMember]
        public bool service_location;
        [DataMember]
        public bool show_bundle_detail;
        [DataMember]
        public int stock_days;
        [DataMember]
        public ABStockValuationLevel stock_valuation_level;
        [DataMember]
        public ABStockValuationMethod stock_valuation_method;
        [DataMember]
        public ABStockValueInBS stock_value_in_balance_sheet;
        [DataMember]
        public AbSubItemSetup sub_item;
        [DataMember]
        public List<ABCustomFields> sub_item_master_attribute = new List<ABCustomFields>();
        [DataMember]
        public bool subitem_wise_stock_checking;
        [DataMember]
        public bool treat_dispatch_as_challan_for_eway;
        [DataMember]
        public ABTreatMultidetailAs treat_multidetail_as;
        [DataMember]
        public ABUnitOption unit_option;
        [DataMember]
        public bool use_barcode_lookup;
        [DataMember]
        public bool use_line_level_barcode;
        /// <summary>
        /// Starts as an empty WeighScale in a new object.
        /// </summary>
        [DataMember]
        public WeighScale weigh_scale = new WeighScale();
    }

    [DataContract]
    public partial class AbIItemMasterExcelInfo
    {
        /// <summary>
        /// Pairs an item master with an AbIItemInfo, and both start as empty objects in a new
        /// instance.
        /// </summary>
        [DataMember]
        public AbIItemMaster item_master = new AbIItemMaster();
        [DataMember]
        public AbIItemInfo tax_gl_info = new AbIItemInfo();
    }

    [DataContract]
    public partial class AbILoginInput
    {
        /// <summary>
        /// Two strings with no checks in this type. Members left out of incoming data arrive as
        /// null.
        /// </summary>
        [DataMember]
        public string login_id;
        [DataMember]
        public string password;
    }
}
