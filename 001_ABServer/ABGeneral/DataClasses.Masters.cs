/*
 * Defines the serializable master records the service exchanges: parties, projects and their
 * parts, sales executives, items and item groups, tax codes, transporters, warehouses, ports and
 * sales targets. Nearly every class is a field bag marked [DataContract], so only [DataMember]
 * members belong to its wire form. Many classes nest the same shared pieces, such as
 * ABMasterCodeConfig, AbIIDValue and ABAddressInfo. The four IABAPIClasses implementers hold no
 * rules of their own. Each passes itself to AbDataClassHelper.Clean for cleaning and to
 * AbVoucherHelper for validation and approval detail. Apart from ABMappingCode's constructor, the
 * only logic written here is ABMasterApprovalConfiguration.IsAutoApproved and
 * ABMasterCodeConfig.CopyFrom.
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
    /// One contact entry; a party holds any number of them in AbIPartyMaster.contact_detail, each
    /// with its own id, while AbIPartyMaster.contact_person stays a separate single string.
    /// </summary>
    [DataContract]
    public class AbIPartyContactPersonInfo
    {
        /// <summary>
        /// String fields start as empty strings, so an instance made with new has no null strings.
        /// A serializer that builds objects without running field initializers, as
        /// DataContractSerializer does, can still leave null in members missing from the input.
        /// </summary>
        [DataMember]
        public string designation = "";
        [DataMember]
        public string email = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public string phone = "";
    }

    /// <summary>
    /// A party summary whose links to other records are AbIIDValue objects, where AbIPartyMaster
    /// stores bare id strings for the same kinds of link. Each link starts as a new AbIIDValue, so
    /// on a fresh instance its members can be read without a null check.
    /// </summary>
    [DataContract]
    public class AbIPartyInfo
    {
        [DataMember]
        public AbIIDValue agent = new AbIIDValue();
        [DataMember]
        public double balance;
        [DataMember]
        public double balance_credit_limit;
        [DataMember]
        public string billing_address = "";
        [DataMember]
        public string billing_email = "";
        [DataMember]
        public string contact_person = "";
        [DataMember]
        public string destination = "";
        [DataMember]
        public double distance;
        [DataMember]
        public string gst = "";
        /// <summary>
        /// Bool and number fields carry no initializer and start at false or 0; an enum field such
        /// as gst_category starts at its type's zero value.
        /// </summary>
        [DataMember]
        public bool gst_based_tds;
        [DataMember]
        public AbPartyGSTCategory gst_category;
        [DataMember]
        public AbIIDValue payment_term = new AbIIDValue();
        [DataMember]
        public string phone_no = "";
        [DataMember]
        public string pick_pack_list = "";
        [DataMember]
        public AbIIDValue price_category = new AbIIDValue();
        [DataMember]
        public string print_name = "";
        [DataMember]
        public AbIPartyRateInfo rate_info = new AbIPartyRateInfo();
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public string shipping_address = "";
        [DataMember]
        public AbIIDValue state = new AbIIDValue();
        [DataMember]
        public bool tax_from_party;
        [DataMember]
        public ABTaxStyle tax_style;
        [DataMember]
        public bool tcs_required;
        [DataMember]
        public bool tds_applicable;
        [DataMember]
        public double tds_rate;
        [DataMember]
        public AbIIDValue tds_section = new AbIIDValue();
        [DataMember]
        public AbIIDValue transporter = new AbIIDValue();
    }

    /// <summary>
    /// The full party record for creating or editing a party. Links to agent, payment term, price
    /// category, sales executive, TDS section, territory, transporter, ledger and parent party are
    /// plain id strings here, with no checks on their form in this class.
    /// </summary>
    [DataContract]
    public class AbIPartyMaster
    {
        [DataMember]
        public string agent_id = "";
        [DataMember]
        public bool allow_mobile_access;
        [DataMember]
        public bool allow_mobile_access_old;
        /// <summary>
        /// Lists start empty rather than null, so callers can add to a new instance directly.
        /// </summary>
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public string bank_account_no = "";
        [DataMember]
        public string bank_branch = "";
        [DataMember]
        public string bank_name = "";
        [DataMember]
        public string bank_rtgs_no = "";
        [DataMember]
        public AbBatchRateCategory barcode_rate;
        /// <summary>
        /// Billing and shipping addresses each get their own ABAddressInfo. shipping_address_same
        /// is only a flag: nothing in this class copies billing into shipping when it is set.
        /// </summary>
        [DataMember]
        public ABAddressInfo billing_address = new ABAddressInfo();
        [DataMember]
        public string cin = "";
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        /// <summary>
        /// Carries the status and import flag shared with transactions. is_import_mode also exists
        /// directly on this class, and the two flags are separate fields that nothing here keeps in
        /// step.
        /// </summary>
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public List<AbIPartyContactPersonInfo> contact_detail = new List<AbIPartyContactPersonInfo>();
        [DataMember]
        public string contact_person = "";
        [DataMember]
        public double credit_limit;
        [DataMember]
        public bool customer_on_watch;
        [DataMember]
        public double distance;
        [DataMember]
        public string dl_no = "";
        [DataMember]
        public string facebook = "";
        [DataMember]
        public int firm_type;
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public AbServiceGoodsType goods_service;
        [DataMember]
        public string gst = "";
        [DataMember]
        public bool gst_based_tds;
        [DataMember]
        public AbPartyGSTCategory gst_category;
        [DataMember]
        public string gst_effective_from = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string id_name = "";
        /// <summary>
        /// Unlike the string fields, the image bytes have no initializer and stay null until set;
        /// image_url is an independent field.
        /// </summary>
        [DataMember]
        public byte[] image;
        [DataMember]
        public string image_url = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public bool inactive_gstn;
        [DataMember]
        public double interest_rate;
        [DataMember]
        public bool is_common;
        [DataMember]
        public bool is_import_mode;
        [DataMember]
        public bool is_subparty;
        [DataMember]
        public string lanreria_mdb_id = "";
        [DataMember]
        public string linkedin = "";
        [DataMember]
        public AbMenuMaster master_type;
        [DataMember]
        public int max_credit_days;
        [DataMember]
        public string mobile_access_password = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public string pan = "";
        [DataMember]
        public string party_category_id = "";
        [DataMember]
        public string payment_term_id = "";
        [DataMember]
        public string price_category_id = "";
        [DataMember]
        public string print_name = "";
        [DataMember]
        public string root_map_id = "";
        [DataMember]
        public string sales_executive_id = "";
        [DataMember]
        public ABAddressInfo shipping_address = new ABAddressInfo();
        [DataMember]
        public bool shipping_address_same;
        [DataMember]
        public string skype = "";
        [DataMember]
        public bool tax_from_party;
        [DataMember]
        public ABTaxStyle tax_style;
        [DataMember]
        public bool tds_applicable;
        [DataMember]
        public string tds_section_id = "";
        [DataMember]
        public string territory_id = "";
        [DataMember]
        public string transporter_id = "";
        [DataMember]
        public string twitter = "";
        /// <summary>
        /// Each entry is only a string with no key, so which value is which rests on its position
        /// in the list.
        /// </summary>
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string under_ledger_id = "";
        [DataMember]
        public string under_party_id = "";
        [DataMember]
        public string website = "";
    }

    /// <summary>
    /// Records a completed quantity against an activity, project, site and stage. The date is a
    /// string, not a DateTime, so its format is whatever the sender supplies; the same holds for
    /// every date field in this file.
    /// </summary>
    [DataContract]
    public class AbIProjectActivityCompletion
    {
        [DataMember]
        public AbIIDValue activity = new AbIIDValue();
        [DataMember]
        public string date = "";
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public double qty;
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue site = new AbIIDValue();
        [DataMember]
        public AbIIDValue stage = new AbIIDValue();
    }

    /// <summary>
    /// The four cost parts are kept as separate fields with no total field. Costs of 100, 50, 20
    /// and 10 are stored as given, and any 180 total is worked out outside this class.
    /// </summary>
    [DataContract]
    public class AbIProjectInformation
    {
        [DataMember]
        public double contract_value;
        [DataMember]
        public double cost_of_manpower;
        [DataMember]
        public double cost_of_material;
        [DataMember]
        public double cost_of_service;
        [DataMember]
        public string customer = "";
        [DataMember]
        public string end_date = "";
        [DataMember]
        public string manager = "";
        [DataMember]
        public double other_cost;
        [DataMember]
        public string start_date = "";
        [DataMember]
        public List<AbIProjectWorkOrderInformation> work_order_detail = new List<AbIProjectWorkOrderInformation>();
    }

    /// <summary>
    /// A revenue category names four separate general ledger links: sales, inter-company sales,
    /// sales return and unbilled sales. Each link is its own AbIIDValue.
    /// </summary>
    [DataContract]
    public class AbIProjectRevenueCategoryMaster : IABAPIClasses
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
        [DataMember]
        public AbIIDValue sales_gl = new AbIIDValue();
        [DataMember]
        public AbIIDValue sales_inter_company_gl = new AbIIDValue();
        [DataMember]
        public AbIIDValue sales_return_gl = new AbIIDValue();
        [DataMember]
        public AbIIDValue unbilled_sales_gl = new AbIIDValue();

        /// <summary>
        /// Each of the three methods hands this object to a shared helper, so the cleaning,
        /// validation and approval rules live in AbDataClassHelper and AbVoucherHelper.
        /// AbIWorkActivityMaster, AbProject and AbProjectStage repeat these same one-line bodies.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        /// <summary>
        /// is_delete is passed through unchanged, so the helper, not this class, decides what a
        /// delete requires compared with a save.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        /// <summary>
        /// vtype is forwarded as given; this class never inspects it.
        /// </summary>
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// Commission data sits as three separate fields: the rate, the amount type and what the rate
    /// is applied on. No code here combines them into an amount.
    /// </summary>
    [DataContract]
    public class AbISalesExecutive
    {
        [DataMember]
        public ABSalesmanCommissionAmountType amount_type;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public double commission_rate;
        [DataMember]
        public string email = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
        [DataMember]
        public string phone = "";
        [DataMember]
        public ABSalesmanCommissionRateOn rate_on;
        /// <summary>
        /// reporting_to is an AbIIDValue link whose target kind this class does not restrict.
        /// </summary>
        [DataMember]
        public AbIIDValue reporting_to = new AbIIDValue();
    }

    [DataContract]
    public class AbISerialAutoGenerateInfo
    {
        /// <summary>
        /// item_prefix and start_from are stored side by side; nothing here builds a serial from
        /// them.
        /// </summary>
        [DataMember]
        public string item_prefix = "";
        [DataMember]
        public int start_from;
    }

    /// <summary>
    /// A named template whose detail rows each carry their own id plus an item link; rows start as
    /// an empty list.
    /// </summary>
    [DataContract]
    public class ABISimilarItemTemplate
    {
        [DataMember]
        public List<ABISimilarItemTemplateDetail> detail = new List<ABISimilarItemTemplateDetail>();
        [DataMember]
        public string id = "";
        [DataMember]
        public string name = "";
    }

    [DataContract]
    public class ABISimilarItemTemplateDetail
    {
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
    }

    /// <summary>
    /// One class serves several kinds of simple master, told apart by master_type. parent is a
    /// plain string and sequence an int starting at 0, and neither is checked here.
    /// </summary>
    [DataContract]
    public class AbISingleLineMaster
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string description = "";
        [DataMember]
        public string id = "";
        /// <summary>
        /// image_data has no initializer and stays null until set, unlike image_url.
        /// </summary>
        [DataMember]
        public byte[] image_data;
        [DataMember]
        public string image_url = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public AbMenuMaster master_type;
        [DataMember]
        public string misc1 = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public string parent = "";
        [DataMember]
        public int sequence;
    }

    /// <summary>
    /// Like ABISimilarItemTemplate, but each detail row also carries a quantity and a rate.
    /// </summary>
    [DataContract]
    public class ABISuggestedItemTemplate
    {
        [DataMember]
        public List<ABISuggestedItemTemplateDetail> detail = new List<ABISuggestedItemTemplateDetail>();
        [DataMember]
        public string id = "";
        [DataMember]
        public string name = "";
    }

    [DataContract]
    public class ABISuggestedItemTemplateDetail
    {
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        [DataMember]
        public double qty;
        [DataMember]
        public double rate;
    }

    /// <summary>
    /// Pairs the input used to pick targets (filter) with the allocated rows (detail).
    /// </summary>
    [DataContract]
    public class AbITargetAllocation
    {
        [DataMember]
        public List<AbITargetAllocationRow> detail = new List<AbITargetAllocationRow>();
        [DataMember]
        public ABTargetAllocationInput filter = new ABTargetAllocationInput();
    }

    /// <summary>
    /// Each row carries its own period and slab index. The detail list is therefore flat, not
    /// nested by period or slab: two periods and three slabs for one pairing give six rows.
    /// </summary>
    [DataContract]
    public class AbITargetAllocationRow
    {
        [DataMember]
        public double incentive;
        [DataMember]
        public int period_index;
        [DataMember]
        public int slab_index;
        [DataMember]
        public double target;
        [DataMember]
        public string target_for_id = "";
        [DataMember]
        public string target_on_id = "";
    }

    /// <summary>
    /// Display switches and captions for a target template screen; the two target kinds are enums
    /// with free-text captions next to them.
    /// </summary>
    [DataContract]
    public class AbITargetTemplateFilterInfo
    {
        [DataMember]
        public bool show_period;
        [DataMember]
        public bool show_year;
        [DataMember]
        public AbMasterListType target_for;
        [DataMember]
        public string target_for_caption = "";
        [DataMember]
        public AbMasterListType target_on;
        [DataMember]
        public string target_on_caption = "";
    }

    /// <summary>
    /// target_for is a plain int while the sibling target_of and target_on are enums, so a
    /// target_for value is not checked against any enum type here.
    /// </summary>
    [DataContract]
    public class AbITargetTemplateInfo
    {
        [DataMember]
        public string branch_id = "";
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public bool common_target_for_all;
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public AbIncentiveCalculation incentive_calculation;
        [DataMember]
        public bool is_branch_specific;
        [DataMember]
        public string name = "";
        /// <summary>
        /// no_of_slab is a plain int; this class does not tie it to the slab_index values in
        /// AbITargetAllocationRow.
        /// </summary>
        [DataMember]
        public int no_of_slab;
        [DataMember]
        public AbTargetPeriodicity periodicity;
        [DataMember]
        public int target_for;
        [DataMember]
        public AbTargetOf target_of;
        [DataMember]
        public AbTargetOn target_on;
    }

    /// <summary>
    /// A tax code keeps its overall rate and its parts (central, state, cess and three further
    /// rates) as independent fields. Ledgers are linked separately for input, output and reverse
    /// charge.
    /// </summary>
    [DataContract]
    public class AbITaxCode
    {
        [DataMember]
        public double central_gst_rate;
        [DataMember]
        public double cess_rate;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public double gh_covid_rate;
        [DataMember]
        public double gh_get_fund_rate;
        [DataMember]
        public double gh_nhil_rate;
        [DataMember]
        public bool gst_applicable;
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public AbIIDValue input_central_gst_ledger = new AbIIDValue();
        [DataMember]
        public AbIIDValue input_cess_ledger = new AbIIDValue();
        [DataMember]
        public AbIIDValue input_igst_ledger = new AbIIDValue();
        [DataMember]
        public AbIIDValue input_state_gst_ledger = new AbIIDValue();
        [DataMember]
        public string name = "";
        [DataMember]
        public AbIIDValue output_central_gst_ledger = new AbIIDValue();
        [DataMember]
        public AbIIDValue output_cess_ledger = new AbIIDValue();
        [DataMember]
        public AbIIDValue output_igst_ledger = new AbIIDValue();
        [DataMember]
        public AbIIDValue output_state_gst_ledger = new AbIIDValue();
        /// <summary>
        /// rate is not derived. Setting central_gst_rate to 9 and state_gst_rate to 9 leaves rate
        /// at whatever it held before.
        /// </summary>
        [DataMember]
        public double rate;
        [DataMember]
        public AbIIDValue rev_charge_central_gst_ledger = new AbIIDValue();
        [DataMember]
        public AbIIDValue rev_charge_igst_ledger = new AbIIDValue();
        [DataMember]
        public AbIIDValue rev_charge_state_gst_ledger = new AbIIDValue();
        [DataMember]
        public double state_gst_rate;
        [DataMember]
        public int tax_type;
    }

    /// <summary>
    /// Holds the TDS figures for one document: section, ledger, rate and amounts.
    /// </summary>
    [DataContract]
    public class AbITDSInfo
    {
        [DataMember]
        public double gross_amount;
        [DataMember]
        public AbIIDValue ledger = new AbIIDValue();
        [DataMember]
        public double rate;
        [DataMember]
        public AbIIDValue section = new AbIIDValue();
        /// <summary>
        /// tds_amount is stored, not computed. With gross_amount 10000 and rate 2 it stays 0 until
        /// something sets it.
        /// </summary>
        [DataMember]
        public double tds_amount;

        /// <summary>
        /// The class has this method without implementing IABAPIClasses, and cleaning again goes to
        /// the shared helper.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
    }

    /// <summary>
    /// An item group with a parent_id, so groups form a tree through plain id strings. Units are
    /// kept as pack, grand pack and stock ids with two ratio fields between them.
    /// </summary>
    [DataContract]
    public class ABItemGroup
    {
        [DataMember]
        public bool batch_wise_inventory;
        [DataMember]
        public bool batch_wise_rate;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string description = "";
        [DataMember]
        public AbItemDrugType drug_type;
        [DataMember]
        public bool exclude_in_cvss;
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public ABBusinessItemType garment_item_type;
        [DataMember]
        public string grand_pack_unit_id = "";
        /// <summary>
        /// group_image is the one binary field here and stays null until set.
        /// </summary>
        [DataMember]
        public byte[] group_image;
        [DataMember]
        public string gst_classification_id = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string image_url = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public bool input_dimension;
        [DataMember]
        public string inventory_gl_id = "";
        [DataMember]
        public AbItemMode item_mode;
        [DataMember]
        public double markup_dealer_per;
        [DataMember]
        public double markup_per;
        [DataMember]
        public double minimum_level;
        [DataMember]
        public string name = "";
        [DataMember]
        public string pack_unit_id = "";
        /// <summary>
        /// Both conversion ratios, pack_vs_gpack and stock_vs_pack, start at 0 on a new instance,
        /// so code dividing by them must see them set first.
        /// </summary>
        [DataMember]
        public double pack_vs_gpack;
        [DataMember]
        public string parent_id = "";
        [DataMember]
        public bool predefined;
        [DataMember]
        public string purchase_gl_id = "";
        [DataMember]
        public double rate_per;
        [DataMember]
        public double rate_per_purchase;
        [DataMember]
        public string sales_gl_id = "";
        [DataMember]
        public bool serial_tracking;
        [DataMember]
        public string stock_unit_id = "";
        [DataMember]
        public double stock_vs_pack;
        [DataMember]
        public int type;
        [DataMember]
        public ABUnitOption unit_option;
        [DataMember]
        public string vat_tax_id = "";
    }

    /// <summary>
    /// Per-item status values. status is an int, not an enum, and misc1 is a double, unlike the
    /// string misc1 in AbISingleLineMaster.
    /// </summary>
    [DataContract]
    public class AbItemStatus
    {
        [DataMember]
        public string free_template_id = "";
        [DataMember]
        public string hsn_id = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public double markup_percentage;
        [DataMember]
        public double min_level;
        [DataMember]
        public double misc1;
        [DataMember]
        public double mrp;
        [DataMember]
        public double rate;
        [DataMember]
        public string specification_template_id = "";
        [DataMember]
        public int status;
        [DataMember]
        public string suggested_template_id = "";
    }

    /// <summary>
    /// With [DataContract] on the class, Newtonsoft.Json serializes only opted-in members. The
    /// JsonProperty attribute opts unitNumberInfo into JSON, while DataContract-based serializers
    /// still skip it.
    /// </summary>
    [DataContract]
    public class AbItemUnitFormatInfo
    {
        [DataMember]
        public string id = "";
        // Written by the setup display and read back from the cache only: the service reader cannot build a NumberFormatInfo
        // from the JSON a client sends back, so it is left out of the contract.
        [Newtonsoft.Json.JsonProperty]
        public NumberFormatInfo unitNumberInfo;
    }

    /// <summary>
    /// No DataMember here sets a Name, so each serialized member name is the field name as written,
    /// including the PascalCase TransactionStatMode. Renaming a field in this file changes its name
    /// on the wire.
    /// </summary>
    [DataContract]
    public class AbITransactionCommonPorperies
    {
        [DataMember]
        public int TransactionStatMode;
        [DataMember]
        public AbApprovalStatus approval_status;
        [DataMember]
        public AbDocumentStatus document_status;
        [DataMember]
        public string edit_remark = "";
        [DataMember]
        public bool is_import_mode;
        [DataMember]
        public string readonly_reason = "";
    }

    /// <summary>
    /// A transporter with a GST number, a website and a predefined flag.
    /// </summary>
    [DataContract]
    public class AbITransporter
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string gst_no = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
        [DataMember]
        public bool predefined;
        [DataMember]
        public string website_url = "";
    }

    /// <summary>
    /// One row pairing an item from another company (from_* fields) with the item it maps to here.
    /// An unmapped row can carry the mapped_* fields as empty strings.
    /// </summary>
    [DataContract]
    public class AbIUnmappedtemAccrossCompany
    {
        [DataMember]
        public string from_item_barcode = "";
        [DataMember]
        public string from_item_code = "";
        [DataMember]
        public string from_item_id = "";
        [DataMember]
        public string from_item_name = "";
        [DataMember]
        public string mapped_item_id = "";
        [DataMember]
        public string mapped_item_name = "";
    }

    /// <summary>
    /// A warehouse with its own address and an optional party link; type is an int with no enum
    /// attached here.
    /// </summary>
    [DataContract]
    public class AbIWarehouseInformation
    {
        [DataMember]
        public ABAddressInfo address = new ABAddressInfo();
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public bool predefined;
        [DataMember]
        public int type;
    }

    /// <summary>
    /// A work activity tied to an item, a project and a stage, each through an AbIIDValue.
    /// </summary>
    [DataContract]
    public class AbIWorkActivityMaster : IABAPIClasses
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        [DataMember]
        public string name = "";
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public AbIIDValue stage = new AbIIDValue();

        /// <summary>
        /// Delegates like AbIProjectRevenueCategoryMaster, so changing these rules means changing
        /// the helpers.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// Links a master id to a name and a code.
    /// </summary>
    [DataContract]
    public class ABMappingCode
    {
        [DataMember]
        public string code = "";
        [DataMember]
        public string master_id = "";
        [DataMember]
        public string name = "";

        /// <summary>
        /// Declaring the three-argument constructor removes the implicit parameterless one. This
        /// one is written out so an empty instance can still be created and filled field by field.
        /// </summary>
        public ABMappingCode() { }

        /// <summary>
        /// The argument order (master_id, name, code) differs from the field declaration order, so
        /// callers must follow the parameter list, not the fields.
        /// </summary>
        public ABMappingCode(string master_id, string name, string code)
        {
            this.master_id = master_id;
            this.name = name;
            this.code = code;
        }
    }

    /// <summary>
    /// Names an approver and an alternate for one master type.
    /// </summary>
    [DataContract]
    public class ABMasterApprovalConfiguration
    {
        [DataMember]
        public AbIIDValue alternate_user = new AbIIDValue();
        [DataMember]
        public AbMenuMaster master_type;
        [DataMember]
        public AbIIDValue user = new AbIIDValue();

        /// <summary>A master needs no approval when no approver is named, or when the approver (or the alternate) saves it.</summary>
        public bool IsAutoApproved(string user_id)
        {
            // A null user or alternate_user is read as naming nobody, so the checks below never
            // touch a null object.
            string approver = user == null ? "" : user.id;
            string alternate = alternate_user == null ? "" : alternate_user.id;
            // When neither entry holds a valid GUID, no approver is configured and every save
            // passes, even one with no user id.
            if (!AbValidateData.IsValidGUID(approver) && !AbValidateData.IsValidGUID(alternate)) return true;
            // Otherwise the saving user must hold a valid GUID that matches one entry, compared
            // case-insensitively. For example, if the approver's id is a GUID in lowercase and
            // user_id is the same GUID in uppercase, the result is true. A different user, or an
            // invalid user_id, gives false.
            return AbValidateData.IsValidGUID(user_id)
                && (string.Equals(approver, user_id, StringComparison.OrdinalIgnoreCase) || string.Equals(alternate, user_id, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The code of a master, stored as the full code plus a numeric part and a prefix, all
    /// independent fields.
    /// </summary>
    [DataContract]
    public class ABMasterCodeConfig
    {
        [DataMember]
        public string code = "";
        [DataMember]
        public int code_no;
        [DataMember]
        public string code_prefix = "";

        public void CopyFrom(ABMasterCodeConfig from)
        {
            // A null source leaves the current values as they are, with no exception.
            if (from == null) return;
            // All three fields are overwritten together, so a partial source (say code_no 5 with
            // the other two empty) replaces existing values rather than merging with them.
            code = from.code;
            code_no = from.code_no;
            code_prefix = from.code_prefix;
        }
    }

    /// <summary>
    /// A port with its own address and code.
    /// </summary>
    [DataContract]
    public class AbPort
    {
        [DataMember]
        public ABAddressInfo address = new ABAddressInfo();
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
    }

    /// <summary>
    /// A project record whose customer and manager are AbIIDValue links. stage is an enum field
    /// here, separate from the AbProjectStage records.
    /// </summary>
    [DataContract]
    public class AbProject : IABAPIClasses
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double contract_value;
        [DataMember]
        public string currency_code = "";
        [DataMember]
        public AbIIDValue customer = new AbIIDValue();
        [DataMember]
        public string end_date = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
        [DataMember]
        public AbIIDValue project_manager = new AbIIDValue();
        [DataMember]
        public AbProjectStageOption stage;
        [DataMember]
        public string start_date = "";
        [DataMember]
        public string tender_no = "";

        /// <summary>
        /// Delegates like the other IABAPIClasses implementers.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A stage belonging to one project through an AbIIDValue link, with a category link and an int
    /// sequence starting at 0.
    /// </summary>
    [DataContract]
    public class AbProjectStage : IABAPIClasses
    {
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public int sequence;

        /// <summary>
        /// Delegates like the other IABAPIClasses implementers.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A pair of doubles, upto and value, both starting at 0.
    /// </summary>
    [DataContract]
    public class AbSlabInfo
    {
        [DataMember]
        public double upto;
        [DataMember]
        public double value;
    }

    /// <summary>
    /// A sub item of an item (item_id), with its own barcode, three rates and up to five attribute
    /// ids. Unused attribute slots stay as empty strings.
    /// </summary>
    [DataContract]
    public class ABSubItem
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string item_id = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public string barcode = "";
        [DataMember]
        public double sales_rate;
        [DataMember]
        public double purchase_rate;
        [DataMember]
        public double mrp;
        [DataMember]
        public string attribute1_id = "";
        [DataMember]
        public string attribute2_id = "";
        [DataMember]
        public string attribute3_id = "";
        [DataMember]
        public string attribute4_id = "";
        [DataMember]
        public string attribute5_id = "";

        /// <summary>ABSubItem.None is read as the "no sub item" setting of the inventory setup.</summary>
        public const AbSubItemSetup None = AbSubItemSetup.None;
    }

    /// <summary>
    /// Selects targets both by for_year and by a from_date/to_date string range. Nothing here links
    /// the year to the two dates.
    /// </summary>
    [DataContract]
    public class ABTargetAllocationInput
    {
        [DataMember]
        public int for_year;
        [DataMember]
        public string from_date = "";
        [DataMember]
        public AbMenuMaster master_type;
        [DataMember]
        public string target_for_id = "";
        [DataMember]
        public string target_on_id = "";
        [DataMember]
        public string template_id = "";
        [DataMember]
        public string to_date = "";
    }

    /// <summary>
    /// Three discount rates for one record id, all starting at 0.
    /// </summary>
    [DataContract]
    public class AbUpdateDiscountOnBill
    {
        [DataMember]
        public string id = "";
        [DataMember]
        public double misc_rate1;
        [DataMember]
        public double misc_rate2;
        [DataMember]
        public double misc_rate3;
    }

    /// <summary>
    /// Carries new purchase and sales rate lists for one item and, through sub_item_id, optionally
    /// one sub item. Both lists start empty, so an update built with new sends no rates until rows
    /// are added.
    /// </summary>
    [DataContract]
    public class AbUpdateItemPrice
    {
        [DataMember]
        public string item_id = "";
        [DataMember]
        public List<AbIItemMasterRateList> purchase_rate_list = new List<AbIItemMasterRateList>();
        [DataMember]
        public List<AbIItemMasterRateList> sales_rate_list = new List<AbIItemMasterRateList>();
        [DataMember]
        public string sub_item_id = "";
    }

    [DataContract]
    public class Product
    {
    }
}
