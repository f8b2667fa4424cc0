/*
 * Declares the data-contract classes the service exchanges for accounting documents and masters.
 * These include adjustments, bank reconciliation, charges and ledger masters, several voucher
 * kinds, invoices, deliveries, estimates, external POS orders and invoices, GST adjustment and
 * reversal, logistics and marketplace payments. Each [DataMember] field has no Name, so it goes on
 * the wire under its own field name, and renaming one changes the format. List and AbIIDValue
 * members start as new objects, but DataContractSerializer builds objects without running
 * initializers, so a member missing from incoming data stays null there. The classes implementing
 * IABAPIClasses, and a few others, pass cleaning, checks and approval detail to AbDataClassHelper
 * and AbVoucherHelper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.Serialization;

namespace ABGeneral
{
    [DataContract]
    public partial class ABAdhocAdjustment
    {
        /// <summary>
        /// Both bill lists hold AbIPartyPaymentDetail and start empty, so a new adjustment sends
        /// two empty lists rather than nil.
        /// </summary>
        [DataMember]
        public List<AbIPartyPaymentDetail> credit_bills = new List<AbIPartyPaymentDetail>();
        [DataMember]
        public string currency_code;
        [DataMember]
        public List<AbIPartyPaymentDetail> debit_bills = new List<AbIPartyPaymentDetail>();
        /// <summary>
        /// A value type with no initializer: 0 when it is not sent.
        /// </summary>
        [DataMember]
        public double fluctuation;
        [DataMember]
        public string party_id;
    }

    [DataContract]
    public partial class ABAdhocAdjustmentSelectedBill
    {
        /// <summary>
        /// No initializer, unlike selected_ids, so this is null on a new object until it is set.
        /// </summary>
        [DataMember]
        public AbUnadjustBillPayment bill_payment;
        [DataMember]
        public string party_id;
        /// <summary>
        /// A List&lt;string&gt; keeps ids in the order sent, duplicates included. Nothing here
        /// checks their form.
        /// </summary>
        [DataMember]
        public List<string> selected_ids = new List<string>();
    }

    [DataContract]
    public partial class ABBankReconciliation
    {
        [DataMember]
        public double amount;
        [DataMember]
        public string cheque_no;
        /// <summary>
        /// A DateTime, not a string like the vdate members elsewhere. When unset it is
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime clearing_date;
        [DataMember]
        public string contra_glid;
        [DataMember]
        public string contra_party_id;
        /// <summary>
        /// An int, not an enum, so any number passes through serialization unchanged.
        /// </summary>
        [DataMember]
        public int debit_credit;
        [DataMember]
        public string gl_id;
        [DataMember]
        public string vid;
    }

    [DataContract]
    public partial class ABBankReconciliationByStatement
    {
        /// <summary>
        /// Two string ids and nothing more. Both are null on a new object.
        /// </summary>
        [DataMember]
        public string bank_statement_id;
        [DataMember]
        public string trans_id;
    }

    [DataContract]
    public partial class ABBankStatementVoucherInfo
    {
        /// <summary>
        /// Every string member of this class starts as "" and every object member as a new
        /// instance, so a new voucher has no null parts.
        /// </summary>
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id = "";
        [DataMember]
        public List<AbLedgerDetail> ledger_detail = new List<AbLedgerDetail>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string narration = "";
        /// <summary>
        /// An enum member. When unset it holds the enum's zero value, which is sent like any other
        /// value.
        /// </summary>
        [DataMember]
        public TransactionSubType sub_type;
        /// <summary>
        /// The date is kept as text, "" on a new object. This class never parses it, so its format
        /// is whatever writer and reader use.
        /// </summary>
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class AbBrandwiseChargesMaster
    {
        [DataMember]
        public string description;
        /// <summary>
        /// Starts empty. Each entry carries its own brand_id, so one master holds many brands.
        /// </summary>
        [DataMember]
        public List<AbBrandwiseChargesMasterDetail> detail = new List<AbBrandwiseChargesMasterDetail>();
        /// <summary>
        /// A DateTime that defaults to DateTime.MinValue when it is not sent.
        /// </summary>
        [DataMember]
        public DateTime effective_from;
        [DataMember]
        public string master_id;
    }

    [DataContract]
    public partial class AbBrandwiseChargesMasterDetail
    {
        /// <summary>
        /// Nine doubles in a three-by-three grid: misc1 to misc3, each with a plain, a _dealer and
        /// a _wholesales value. All are 0 when not sent, and a fourth misc would need three new
        /// members.
        /// </summary>
        [DataMember]
        public string brand_id;
        [DataMember]
        public double misc1_item;
        [DataMember]
        public double misc1_item_dealer;
        [DataMember]
        public double misc1_item_wholesales;
        [DataMember]
        public double misc2_item;
        [DataMember]
        public double misc2_item_dealer;
        [DataMember]
        public double misc2_item_wholesales;
        [DataMember]
        public double misc3_item;
        [DataMember]
        public double misc3_item_dealer;
        [DataMember]
        public double misc3_item_wholesales;
    }

    [DataContract]
    public partial class ABChartOfAccount
    {
        [DataMember]
        public AbCashBankType cash_bank_type;
        /// <summary>
        /// code is a string, code_no an int and code_prefix a string. Nothing in this class ties
        /// them together, so changing one leaves the others as they are.
        /// </summary>
        [DataMember]
        public string code;
        [DataMember]
        public int code_no;
        [DataMember]
        public string code_prefix;
        /// <summary>
        /// A list of bare ABDefaultLedger values, empty on a new object. AbIDefaultLedger pairs one
        /// such value with a ledger.
        /// </summary>
        [DataMember]
        public List<ABDefaultLedger> default_ledger_types = new List<ABDefaultLedger>();
        [DataMember]
        public AbMenuMaster master_type;
        [DataMember]
        public string name;
        /// <summary>
        /// Typed as the AbLedgerNature enum here, while AbILedgerGroup carries nature_type as a
        /// plain int, so moving a value between them needs a cast.
        /// </summary>
        [DataMember]
        public AbLedgerNature nature_type;
        [DataMember]
        public string parent_code;
        [DataMember]
        public bool predefined;
    }

    [DataContract]
    public partial class AbChequeReturnInfo : IABAPIClasses
    {
        /// <summary>
        /// Declared ahead of the other members, but DataContractSerializer orders members that have
        /// no Order alphabetically. Declaration order does not change the wire order.
        /// </summary>
        [DataMember]
        public List<AbLedgerDetail> ledger_detail = new List<AbLedgerDetail>();
        [DataMember]
        public double amount;
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        /// <summary>
        /// Each IABAPIClasses method passes this object on. Cleaning goes to
        /// AbDataClassHelper.Clean, and checks and approval detail go to AbVoucherHelper with the
        /// menu kind the caller gives.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        /// <summary>
        /// is_delete is passed on unchanged, so the helper decides what a delete needs.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public partial class AbDispatchQty
    {
        /// <summary>
        /// vtype has the same AbMenuMaster type that the IABAPIClasses methods take as their menu
        /// kind. disp_qty is a double, so fractional quantities pass.
        /// </summary>
        [DataMember]
        public string detail_id;
        [DataMember]
        public double disp_qty;
        [DataMember]
        public string item_id;
        [DataMember]
        public string shipp_comp_id;
        [DataMember]
        public string shipp_doc_no;
        [DataMember]
        public string vid;
        [DataMember]
        public AbMenuMaster vtype;
    }

    [DataContract]
    public partial class AbEstimate
    {
        /// <summary>
        /// Has a cleaning method but does not implement IABAPIClasses. It has no IsValid or
        /// GetVoucherDetail, and code that takes an IABAPIClasses cannot accept an estimate.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public AbIIDValue agent = new AbIIDValue();
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public string billing_address;
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        /// <summary>
        /// A double that is 0 when not sent, beside currency_code.
        /// </summary>
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public string currency_code;
        [DataMember]
        public AbIDocumentBillingCharges document_billing_charges = new AbIDocumentBillingCharges();
        [DataMember]
        public AbIDocumentExtin document_extin = new AbIDocumentExtin();
        /// <summary>
        /// gst_type and tax_style are plain ints, not enums, so any number is carried unchanged.
        /// </summary>
        [DataMember]
        public int gst_type;
        [DataMember]
        public string id;
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string location_state_id;
        [DataMember]
        public AbILogistic logistic = new AbILogistic();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string party_contact_person;
        [DataMember]
        public string party_email;
        [DataMember]
        public string party_gst_no;
        /// <summary>
        /// No initializer, unlike the AbIIDValue members around it: null on a new estimate, as
        /// payment_link is too.
        /// </summary>
        [DataMember]
        public AbIPartyRateInfo party_rate_info;
        [DataMember]
        public string party_state_id;
        [DataMember]
        public AbPaymentLink payment_link;
        [DataMember]
        public AbIIDValue payment_term = new AbIIDValue();
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string remark;
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public string shipping_address;
        [DataMember]
        public AbIIDValue shipping_address_master = new AbIIDValue();
        [DataMember]
        public int tax_style;
        /// <summary>
        /// User fields as an unkeyed list of strings. An entry can be found only by its position.
        /// </summary>
        [DataMember]
        public List<string> udf_list = new List<string>();
        /// <summary>
        /// Null on a new estimate, unlike the "" that ABBankStatementVoucherInfo starts with.
        /// </summary>
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class ABExternalInvoice
    {
        /// <summary>
        /// Masters are named by plain strings here (customer, location, salesman, warehouse, state)
        /// rather than AbIIDValue as in AbIInvoice.
        /// </summary>
        [DataMember]
        public string billing_address;
        [DataMember]
        public string customer;
        /// <summary>
        /// Shares its line type with ABExternalPOSOrder.
        /// </summary>
        [DataMember]
        public List<ABExternalPOSOrderDetail> details = new List<ABExternalPOSOrderDetail>();
        [DataMember]
        public double doc_amount;
        [DataMember]
        public double doc_discount;
        [DataMember]
        public string gst_no;
        [DataMember]
        public string location;
        [DataMember]
        public string narration;
        [DataMember]
        public string num;
        [DataMember]
        public string prefix;
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string salesman;
        [DataMember]
        public string shipping_address;
        [DataMember]
        public string state;
        /// <summary>
        /// A string here, while AbIInvoice carries tax_style as an int.
        /// </summary>
        [DataMember]
        public string tax_style;
        /// <summary>
        /// Five fixed user fields, udf1 to udf5, instead of the udf_list other classes use, so a
        /// sixth would need a new member.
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
        [DataMember]
        public string vdate;
        [DataMember]
        public string warehouse;
    }

    [DataContract]
    public partial class ABExternalPOSOrder
    {
        /// <summary>
        /// Has the members of ABExternalInvoice except location, warehouse and tax_style, and adds
        /// two tender name and amount pairs.
        /// </summary>
        [DataMember]
        public string billing_address;
        [DataMember]
        public string customer;
        [DataMember]
        public List<ABExternalPOSOrderDetail> details = new List<ABExternalPOSOrderDetail>();
        [DataMember]
        public double doc_amount;
        [DataMember]
        public double doc_discount;
        [DataMember]
        public string gst_no;
        [DataMember]
        public string narration;
        [DataMember]
        public string num;
        [DataMember]
        public string prefix;
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string salesman;
        [DataMember]
        public string shipping_address;
        [DataMember]
        public string state;
        /// <summary>
        /// Room for two tenders only. A third would need new members.
        /// </summary>
        [DataMember]
        public double tender1_amount;
        [DataMember]
        public string tender1_name;
        [DataMember]
        public double tender2_amount;
        [DataMember]
        public string tender2_name;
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
        [DataMember]
        public string vdate;
    }

    [DataContract]
    public partial class ABExternalPOSOrderDetail
    {
        /// <summary>
        /// Numbers are doubles that are 0 when not sent, and item is a string. No line total is
        /// worked out in this class.
        /// </summary>
        [DataMember]
        public double discount;
        [DataMember]
        public string item;
        [DataMember]
        public double qty;
        [DataMember]
        public double rate;
        [DataMember]
        public string remark;
    }

    [DataContract]
    public partial class AbIAdvancePayment
    {
        /// <summary>
        /// Tax is split into cgst, sgst, igst, cess and state_cess beside taxable and amount. This
        /// class only holds the parts and adds nothing up.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public double cess;
        [DataMember]
        public double cgst;
        [DataMember]
        public string group_name;
        [DataMember]
        public double igst;
        [DataMember]
        public string item_code;
        [DataMember]
        public string item_id;
        [DataMember]
        public string item_name;
        [DataMember]
        public double sgst;
        [DataMember]
        public double state_cess;
        [DataMember]
        public double taxable;
    }

    [DataContract]
    public partial class AbIAgent_Broker
    {
        /// <summary>
        /// amount_type and rate_on use the ABSalesmanCommission enums, and commission_rate is a
        /// plain double.
        /// </summary>
        [DataMember]
        public ABSalesmanCommissionAmountType amount_type;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public double commission_rate;
        /// <summary>
        /// Starts empty, like the fl_names lists of the other master classes.
        /// </summary>
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id;
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name;
        [DataMember]
        public bool predefined;
        [DataMember]
        public ABSalesmanCommissionRateOn rate_on;
    }

    [DataContract]
    public partial class AbIBudgetAllocation
    {
        /// <summary>
        /// Strings start as "" and objects as new instances here. for_year is an int, 0 when unset,
        /// held beside the from_date and to_date strings.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public AbIIDValue branch = new AbIIDValue();
        [DataMember]
        public int for_year;
        [DataMember]
        public string from_date = "";
        [DataMember]
        public AbIIDValue gl = new AbIIDValue();
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public AbIIDValue site = new AbIIDValue();
        [DataMember]
        public string to_date = "";
    }

    [DataContract]
    public partial class AbICouponItemDetail
    {
        /// <summary>
        /// One amount per item id. Nothing here sums the amounts.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public string item_id;
    }

    [DataContract]
    public partial class AbICouponMaster : IABAPIClasses
    {
        /// <summary>
        /// Implements IABAPIClasses, so coupons go through the same AbVoucherHelper calls as the
        /// voucher classes.
        /// </summary>
        [DataMember]
        public ABCouponCalculateOn calculate_on;
        [DataMember]
        public string code;
        [DataMember]
        public string id;
        [DataMember]
        public AbIIDValue item_set_template = new AbIIDValue();
        [DataMember]
        public double max_amount;
        [DataMember]
        public bool selected_item;
        [DataMember]
        public ABCouponUsage usage;
        /// <summary>
        /// A date held as text, null on a new coupon, and never parsed in this class.
        /// </summary>
        [DataMember]
        public string valid_upto;
        [DataMember]
        public double value;

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public partial class AbIDefaultLedger
    {
        /// <summary>
        /// Pairs one ABDefaultLedger kind with a ledger as an AbIIDValue.
        /// </summary>
        [DataMember]
        public AbIIDValue gl = new AbIIDValue();
        [DataMember]
        public ABDefaultLedger type;
    }

    [DataContract]
    public partial class AbIDelivery : IABAPIClasses
    {
        /// <summary>
        /// Same three pass-on methods as the other IABAPIClasses types, with the menu kind given by
        /// the caller.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }

        [DataMember]
        public AbIIDValue agent = new AbIIDValue();
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public string billing_address;
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public string currency_code;
        [DataMember]
        public AbIDocumentBillingCharges document_billing_charges = new AbIDocumentBillingCharges();
        [DataMember]
        public AbIDocumentExtin document_extin = new AbIDocumentExtin();
        [DataMember]
        public int gst_type;
        [DataMember]
        public string id;
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        /// <summary>
        /// A list of AbIIDValue, empty on a new delivery. AbIInterBranch and AbIInvoice carry the
        /// same member.
        /// </summary>
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbILogistic logistic = new AbILogistic();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string party_contact_person;
        [DataMember]
        public string party_email;
        [DataMember]
        public string party_gst_no;
        [DataMember]
        public AbIPartyRateInfo party_rate_info;
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string remark;
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public string shipping_address;
        [DataMember]
        public AbIIDValue shipping_address_master = new AbIIDValue();
        /// <summary>
        /// A plain string, null when not sent. AbIInvoice has a member of the same name.
        /// </summary>
        [DataMember]
        public string tally_id;
        [DataMember]
        public int tax_style;
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIDispatchFromInformation
    {
        /// <summary>
        /// Every string starts as "". latitude and longitude are strings too, so no number is
        /// parsed or checked here.
        /// </summary>
        [DataMember]
        public string address = "";
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string city = "";
        [DataMember]
        public string contact_person = "";
        [DataMember]
        public string country = "";
        [DataMember]
        public string email = "";
        [DataMember]
        public string gst_no = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string latitude = "";
        [DataMember]
        public string longitude = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public string phone = "";
        [DataMember]
        public string pin = "";
        [DataMember]
        public string state = "";
        /// <summary>
        /// An AbIIDValue that starts as a new object, so it is never null on a new instance.
        /// </summary>
        [DataMember]
        public AbIIDValue under_party = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIExpenseJournalVoucher : IABAPIClasses
    {
        /// <summary>
        /// Cleaning goes to AbDataClassHelper.Clean. The IsValid below returns
        /// AbDataClassHelper.Valid() at once when item_detail is null or empty, so a null list
        /// counts as empty, and only a journal with items reaches AbVoucherHelper.IsValid.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        // An expense journal's items are optional (its lines are ledgers).
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return item_detail == null || item_detail.Count == 0 ? AbDataClassHelper.Valid() : AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }

        /// <summary>
        /// Amounts come in _fc and _lc pairs (bill, net, round_off, tax, taxable) beside
        /// conversion_rate and currency_code. No member here works one out from the other.
        /// </summary>
        [DataMember]
        public double bill_amount_fc;
        [DataMember]
        public double bill_amount_lc;
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        /// <summary>
        /// cgst, sgst and igst are single doubles for the whole voucher, apart from the tax of each
        /// line.
        /// </summary>
        [DataMember]
        public double cgst_amount;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public string currency_code;
        [DataMember]
        public string id;
        [DataMember]
        public double igst_amount;
        /// <summary>
        /// One item as an AbIIDValue, held apart from the item_detail list.
        /// </summary>
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public List<AbLedgerDetail> ledger_detail = new List<AbLedgerDetail>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string narration;
        [DataMember]
        public double net_amount_fc;
        [DataMember]
        public double net_amount_lc;
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public double round_off_fc;
        [DataMember]
        public double round_off_lc;
        [DataMember]
        public double sgst_amount;
        [DataMember]
        public double tax_amount_fc;
        [DataMember]
        public double tax_amount_lc;
        [DataMember]
        public AbIIDValue tax_code = new AbIIDValue();
        [DataMember]
        public double taxable_fc;
        [DataMember]
        public double taxable_lc;
        /// <summary>
        /// Starts as a new AbITDSInfo, as in AbIInvoice.
        /// </summary>
        [DataMember]
        public AbITDSInfo tds_info = new AbITDSInfo();
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class AbIGhanaTaxcodeMapping
    {
        /// <summary>
        /// An int code carried beside its name string. Both are sent, and nothing here keeps them
        /// in step.
        /// </summary>
        [DataMember]
        public int mapping_type;
        [DataMember]
        public string mapping_type_name;
        [DataMember]
        public AbIIDValue taxcode = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIGSTAdjustmentDetail
    {
        /// <summary>
        /// Thirteen doubles, 0 when not sent. total_adjusted and total_tax_payable are held like
        /// the others and are not worked out here.
        /// </summary>
        [DataMember]
        public double interest;
        [DataMember]
        public double itc_central_tax;
        [DataMember]
        public double itc_cess;
        [DataMember]
        public double itc_integrated_tax;
        [DataMember]
        public double itc_state_tax;
        [DataMember]
        public double late_fee;
        [DataMember]
        public double paid_in_cash;
        [DataMember]
        public double reverse_charge_paid_in_cash;
        [DataMember]
        public double reverse_charge_payable;
        [DataMember]
        public double tax_paid;
        [DataMember]
        public double tax_payable;
        [DataMember]
        public double total_adjusted;
        [DataMember]
        public double total_tax_payable;
    }

    [DataContract]
    public partial class AbIGSTAdjustmentVoucher : IABAPIClasses
    {
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }

        /// <summary>
        /// Four available_ doubles match the four AbIGSTAdjustmentDetail members: central_tax,
        /// cess, integrated_tax and state_tax.
        /// </summary>
        [DataMember]
        public double available_central_tax;
        [DataMember]
        public double available_cess;
        [DataMember]
        public double available_integrated_tax;
        [DataMember]
        public double available_state_tax;
        /// <summary>
        /// Each tax head gets its own new instance, so writing to one never changes another.
        /// </summary>
        [DataMember]
        public AbIGSTAdjustmentDetail central_tax = new AbIGSTAdjustmentDetail();
        [DataMember]
        public AbIGSTAdjustmentDetail cess = new AbIGSTAdjustmentDetail();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string gstn_no;
        [DataMember]
        public string id;
        [DataMember]
        public AbIGSTAdjustmentDetail integrated_tax = new AbIGSTAdjustmentDetail();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        /// <summary>
        /// month and year are ints, both 0 when not sent.
        /// </summary>
        [DataMember]
        public int month;
        [DataMember]
        public string narration;
        [DataMember]
        public AbIGSTAdjustmentDetail state_tax = new AbIGSTAdjustmentDetail();
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public int year;
    }

    [DataContract]
    public partial class AbIGSTClassification
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id;
        [DataMember]
        public string id_name;
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name;
        /// <summary>
        /// Starts empty. Each entry has its own effective_from, so one classification holds several
        /// dated rates.
        /// </summary>
        [DataMember]
        public List<AbIGSTClassificationDetail> tax_detail = new List<AbIGSTClassificationDetail>();
        [DataMember]
        public AbGSTMasterType type;
    }

    [DataContract]
    public partial class AbIGSTClassificationDetail
    {
        [DataMember]
        public AbCessCalculation cess_calculation;
        [DataMember]
        public double cess_rate;
        /// <summary>
        /// A date kept as text. Nothing here orders or picks entries by it.
        /// </summary>
        [DataMember]
        public string effective_from;
        [DataMember]
        public AbCessCalculation state_cess_calculation;
        [DataMember]
        public AbStateCessOn state_cess_on;
        [DataMember]
        public double state_cess_rate;
        [DataMember]
        public AbIIDValue tax_code = new AbIIDValue();
        /// <summary>
        /// Sits beside threshold_price. Nothing in this class chooses between it and tax_code.
        /// </summary>
        [DataMember]
        public AbIIDValue tax_code_below_threshold = new AbIIDValue();
        [DataMember]
        public AbIIDValue tax_code_purchase = new AbIIDValue();
        [DataMember]
        public double threshold_price;
    }

    [DataContract]
    public partial class AbIGSTITCReverseVoucher : IABAPIClasses
    {
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }

        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public AbIIDValue debit_ledger = new AbIIDValue();
        [DataMember]
        public string id;
        /// <summary>
        /// input_cess, input_cgst, input_igst and input_sgst are doubles that are 0 when not sent.
        /// </summary>
        [DataMember]
        public double input_cess;
        [DataMember]
        public double input_cgst;
        [DataMember]
        public double input_igst;
        [DataMember]
        public double input_sgst;
        /// <summary>
        /// Each int_ amount is paired with its own ledger AbIIDValue.
        /// </summary>
        [DataMember]
        public double int_expense_debit_amount;
        [DataMember]
        public AbIIDValue int_expense_debit_gl = new AbIIDValue();
        [DataMember]
        public double int_payable_credit_amount;
        [DataMember]
        public AbIIDValue int_payable_credit_gl = new AbIIDValue();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        /// <summary>
        /// Spelled with a capital R, so it goes on the wire as "Remarks", unlike the lower-case
        /// remark elsewhere.
        /// </summary>
        [DataMember]
        public string Remarks;
        /// <summary>
        /// An enum that holds its zero value when not sent.
        /// </summary>
        [DataMember]
        public ABGSTITCReversalReason reversal_reason;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class AbIInterBranch : IABAPIClasses
    {
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }

        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        /// <summary>
        /// A due date kept as text, null on a new instance.
        /// </summary>
        [DataMember]
        public string due_date;
        [DataMember]
        public string id;
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbILogistic logistic = new AbILogistic();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string party_email;
        [DataMember]
        public string party_state_id;
        [DataMember]
        public AbIIDValue payment_term = new AbIIDValue();
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string remark;
        [DataMember]
        public int tax_style;
        /// <summary>
        /// to_location, to_party and to_warehouse mirror location, party and warehouse. Each starts
        /// as its own new AbIIDValue.
        /// </summary>
        [DataMember]
        public AbIIDValue to_location = new AbIIDValue();
        [DataMember]
        public AbIIDValue to_party = new AbIIDValue();
        [DataMember]
        public AbIIDValue to_warehouse = new AbIIDValue();
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIInvestmentMaster
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string id;
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name;
        /// <summary>
        /// An enum member. Like inactive, it holds its zero value on a new master.
        /// </summary>
        [DataMember]
        public AbInvestmentType type;
    }

    [DataContract]
    public partial class AbIInvoice : IABAPIClasses
    {
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }

        [DataMember]
        public string ag_bill_date;
        [DataMember]
        public string ag_bill_no;
        [DataMember]
        public AbIIDValue agent = new AbIIDValue();
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public string billing_address;
        /// <summary>
        /// A ledger as an AbIIDValue that starts as a new object, like the same member of
        /// AbIMarketPlacePayment.
        /// </summary>
        [DataMember]
        public AbIIDValue cash_bank_gl = new AbIIDValue();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public string currency_code;
        [DataMember]
        public AbIDocumentBillingCharges document_billing_charges = new AbIDocumentBillingCharges();
        [DataMember]
        public AbIDocumentExtin document_extin = new AbIDocumentExtin();
        [DataMember]
        public string due_date;
        /// <summary>
        /// Three doubles for the gst_tds figures: amount, rate and taxable. None is worked out from
        /// the others here.
        /// </summary>
        [DataMember]
        public double gst_tds_tax_amount;
        [DataMember]
        public double gst_tds_tax_rate;
        [DataMember]
        public double gst_tds_taxable;
        [DataMember]
        public int gst_type;
        [DataMember]
        public string id;
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public AbIIDValue jobcard = new AbIIDValue();
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string location_state_id;
        [DataMember]
        public AbILogistic logistic = new AbILogistic();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string party_contact_person;
        [DataMember]
        public string party_email;
        [DataMember]
        public string party_gst_no;
        /// <summary>
        /// No initializer: null on a new invoice, as payment_link is. The AbIIDValue members around
        /// it start as new objects.
        /// </summary>
        [DataMember]
        public AbIPartyRateInfo party_rate_info;
        [DataMember]
        public string party_state_id;
        [DataMember]
        public AbPaymentLink payment_link;
        /// <summary>
        /// An enum, as are reason_for_issue_note and type. Each holds its zero value when not sent.
        /// </summary>
        [DataMember]
        public ABPaymentStageOption payment_stage;
        [DataMember]
        public AbIIDValue payment_term = new AbIIDValue();
        [DataMember]
        public string pick_pack_id;
        [DataMember]
        public AbIIDValue process = new AbIIDValue();
        /// <summary>
        /// A bool, false unless the sender sets it.
        /// </summary>
        [DataMember]
        public bool rcm_applicable;
        [DataMember]
        public ABReasonForIssueNote reason_for_issue_note;
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        /// <summary>
        /// A separate string from ref_no, and both are sent.
        /// </summary>
        [DataMember]
        public string ref_vno;
        [DataMember]
        public string remark;
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public string shipping_address;
        [DataMember]
        public AbIIDValue shipping_address_master = new AbIIDValue();
        [DataMember]
        public string tally_id;
        [DataMember]
        public int tax_style;
        [DataMember]
        public AbITDSInfo tds_info = new AbITDSInfo();
        /// <summary>
        /// Unset, it is AbInvoiceType's zero value, so an invoice read without this member takes
        /// that kind.
        /// </summary>
        [DataMember]
        public AbInvoiceType type;
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIJobcardBillingInfo
    {
        /// <summary>
        /// Both customer and salesman start as new AbIIDValue objects, and detail and udf_list
        /// start empty.
        /// </summary>
        [DataMember]
        public AbIIDValue customer = new AbIIDValue();
        [DataMember]
        public List<AbItemDetail> detail = new List<AbItemDetail>();
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public List<string> udf_list = new List<string>();
    }

    [DataContract]
    public partial class AbIJournalVoucher : IABAPIClasses
    {
        /// <summary>
        /// Has the same members as ABBankStatementVoucherInfo, but its strings start null rather
        /// than "", and it implements IABAPIClasses.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }

        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id;
        [DataMember]
        public List<AbLedgerDetail> ledger_detail = new List<AbLedgerDetail>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string narration;
        [DataMember]
        public TransactionSubType sub_type;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class AbILedgerGroup
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id;
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name;
        /// <summary>
        /// A plain int here, while ABChartOfAccount and AbILedgerGroupInfo use the AbLedgerNature
        /// enum.
        /// </summary>
        [DataMember]
        public int nature_type;
        /// <summary>
        /// The parent is a string id, not an AbIIDValue, and is null when not sent.
        /// </summary>
        [DataMember]
        public string parent_id;
        [DataMember]
        public bool predefined;
    }

    [DataContract]
    public partial class AbILedgerGroupInfo
    {
        /// <summary>
        /// A list of AbIIDValue that starts empty. nature holds the enum value.
        /// </summary>
        [DataMember]
        public List<AbIIDValue> applicable_nature_type = new List<AbIIDValue>();
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public AbLedgerNature nature;
    }

    [DataContract]
    public partial class AbILedgerInfo
    {
        /// <summary>
        /// One bool per position, with no keys, so a flag is found only by its index. The list is
        /// empty on a new object.
        /// </summary>
        [DataMember]
        public List<bool> attribute_applicable = new List<bool>();
        [DataMember]
        public double balance;
        /// <summary>
        /// balance and budget are doubles, 0 when not sent. check_budget is a separate bool.
        /// </summary>
        [DataMember]
        public double budget;
        [DataMember]
        public AbCashBankType cash_bank_type;
        [DataMember]
        public bool check_budget;
        [DataMember]
        public string code;
        [DataMember]
        public bool is_investment;
        [DataMember]
        public bool is_party;
        [DataMember]
        public AbLedgerNature nature_type;
        [DataMember]
        public bool project_attribute_tracking;
        [DataMember]
        public bool tds_applicable;
        [DataMember]
        public double tds_rate;
        [DataMember]
        public string tds_section_id;
    }

    [DataContract]
    public partial class AbILedgerInformation
    {
        /// <summary>
        /// Has a cleaning method but does not implement IABAPIClasses, so it has no IsValid here.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public string acc_dep_gl_id;
        [DataMember]
        public List<bool> attribute_applicable = new List<bool>();
        [DataMember]
        public string bank_acct_no;
        [DataMember]
        public AbCashBankType cash_bank_type;
        [DataMember]
        public bool check_budget;
        [DataMember]
        public string classification;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id;
        [DataMember]
        public bool inactive;
        [DataMember]
        public bool is_subledger;
        [DataMember]
        public string lanreria_mdb_id;
        /// <summary>
        /// Starts as a new LoanInfo, so loan_info is not null on a new ledger.
        /// </summary>
        [DataMember]
        public LoanInfo loan_info = new LoanInfo();
        [DataMember]
        public string name;
        [DataMember]
        public bool predefined;
        [DataMember]
        public bool project_attribute_tracking;
        [DataMember]
        public string rtgs_no;
        [DataMember]
        public bool tds_applicable;
        [DataMember]
        public string tds_section_id;
        /// <summary>
        /// under_ledger_group_id and under_ledger_id are separate strings. Both can be sent
        /// together, and nothing here keeps only one.
        /// </summary>
        [DataMember]
        public string under_ledger_group_id;
        [DataMember]
        public string under_ledger_id;
    }

    [DataContract]
    public partial class AbILedgerInvestmentDetail
    {
        [DataMember]
        public double amount;
        /// <summary>
        /// Spelled with a capital C, so it goes on the wire as "Charges".
        /// </summary>
        [DataMember]
        public double Charges;
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        [DataMember]
        public double qty;
        [DataMember]
        public double rate;
    }

    [DataContract]
    public partial class AbILogistic
    {
        /// <summary>
        /// Dates here (bill of entry, einv_, eway_, shipping) are held as strings and never parsed
        /// in this class.
        /// </summary>
        [DataMember]
        public string bill_of_entry_date;
        [DataMember]
        public string bill_of_entry_no;
        [DataMember]
        public string buyer_gst_in;
        [DataMember]
        public double cha;
        [DataMember]
        public double custom_duty;
        [DataMember]
        public double custom_expense;
        [DataMember]
        public string destination;
        [DataMember]
        public double distance;
        [DataMember]
        public string document_through;
        [DataMember]
        public string einv_ack_date;
        [DataMember]
        public string einv_ack_no;
        [DataMember]
        public string einv_cancel_date;
        [DataMember]
        public string einv_cancel_reason;
        [DataMember]
        public string einv_irn;
        [DataMember]
        public string einv_qrcode;
        [DataMember]
        public string eway_bill_date;
        [DataMember]
        public string eway_bill_no;
        [DataMember]
        public string eway_cancel_date;
        [DataMember]
        public string eway_valid_upto;
        [DataMember]
        public double freight;
        [DataMember]
        public double insurance;
        [DataMember]
        public double loading;
        /// <summary>
        /// no_of_packet, shipping_charge_type and shipping_mode are plain ints, 0 when not sent.
        /// </summary>
        [DataMember]
        public int no_of_packet;
        [DataMember]
        public double other_expense;
        /// <summary>
        /// place_of_supply, port and shipping_company are the only object members here. Each starts
        /// as a new AbIIDValue.
        /// </summary>
        [DataMember]
        public AbIIDValue place_of_supply = new AbIIDValue();
        [DataMember]
        public AbIIDValue port = new AbIIDValue();
        [DataMember]
        public string port_address;
        [DataMember]
        public string port_of_discharge;
        [DataMember]
        public string port_of_landing;
        [DataMember]
        public double pur_bank_charges;
        [DataMember]
        public double pur_documentation;
        [DataMember]
        public double pur_handling;
        [DataMember]
        public int shipping_charge_type;
        [DataMember]
        public double shipping_charges;
        [DataMember]
        public AbIIDValue shipping_company = new AbIIDValue();
        [DataMember]
        public string shipping_company_address;
        [DataMember]
        public string shipping_date;
        [DataMember]
        public int shipping_mode;
        [DataMember]
        public string shipping_tracking_no;
        [DataMember]
        public string vehicle_no;
        [DataMember]
        public double weight;
    }

    [DataContract]
    public partial class ABILoyaltyCardMaster
    {
        /// <summary>
        /// Every number in this master is a double, points included, so fractional points pass. The
        /// class has no methods.
        /// </summary>
        [DataMember]
        public double anniversary_discount;
        [DataMember]
        public double birthday_discount;
        [DataMember]
        public AbLoyalityCalculateOn calculate_on;
        [DataMember]
        public string id;
        [DataMember]
        public double minimum_redeem_points;
        [DataMember]
        public string name;
        [DataMember]
        public double no_of_point;
        [DataMember]
        public double per_amount;
        [DataMember]
        public double redeem_amount_per_point;
    }

    [DataContract]
    public partial class AbIMarketPlacePayment : IABAPIClasses
    {
        /// <summary>
        /// Implements IABAPIClasses like the voucher classes and passes the same three calls on.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }

        [DataMember]
        public double amount;
        [DataMember]
        public AbIIDValue cash_bank_gl = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id;
        /// <summary>
        /// Its lines are AbIMarketPlacePaymentDetail, not the AbItemDetail of the invoice classes.
        /// </summary>
        [DataMember]
        public List<AbIMarketPlacePaymentDetail> item_detail = new List<AbIMarketPlacePaymentDetail>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string remark;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class AbIMarketPlacePaymentDetail
    {
        /// <summary>
        /// Has its own cleaning method but does not implement IABAPIClasses.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public double bill_amount;
        [DataMember]
        public string bill_id;
        [DataMember]
        public double collection_fee;
        [DataMember]
        public double commission;
        [DataMember]
        public double courier_fee;
        [DataMember]
        public double fa_fee;
        /// <summary>
        /// fa_type and payment_type are enums that hold their zero values when not sent.
        /// </summary>
        [DataMember]
        public MarketPlaceFAType fa_type;
        [DataMember]
        public string id;
        [DataMember]
        public string invoice_date;
        [DataMember]
        public string invoice_no;
        [DataMember]
        public double marketing_fee;
        [DataMember]
        public double misc;
        [DataMember]
        public double mp_offer_value;
        [DataMember]
        public string order_id;
        [DataMember]
        public MarketPlacePaymentType payment_type;
        [DataMember]
        public double reimbursement;
        [DataMember]
        public string remark;
        [DataMember]
        public double self_offer_value;
        [DataMember]
        public double service_tax;
        [DataMember]
        public double settlement_amount;
        [DataMember]
        public double tcs;
        [DataMember]
        public double tds_reimbursement;
        /// <summary>
        /// Held as sent beside the separate fee doubles. Nothing here adds the fees into it.
        /// </summary>
        [DataMember]
        public double total_charges;
    }
}
