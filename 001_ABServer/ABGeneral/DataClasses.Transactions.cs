/*
 * Data contracts for transaction and master payloads: vouchers with their item and ledger lines,
 * opening balances, POS documents, promotions, rate masters and lookup inputs. The classes that
 * implement IABAPIClasses send cleaning to AbDataClassHelper.Clean, and send their save or delete
 * check and their approval summary to AbVoucherHelper. AbVoucherHelper reads each voucher's fields
 * by name through reflection, so a field's name decides whether IsValid and GetVoucherDetail see
 * it. A few types hold their own logic: counting a serial range, the stock effective rate of an
 * item line, formatting a voucher number, checking a search or a metal rate, and copying a stock
 * posting field by field.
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
    /// A material adjustment voucher. It declares no amount, net_amount, bill_amount or
    /// total_amount field, so AbVoucherHelper sums the amount of each item_detail line for the
    /// approval amount: lines of 120 and 80 give 200. The approval summary also takes location,
    /// party, category and warehouse. The party's name followed by remark becomes voucher_detail.
    /// </summary>
    [DataContract]
    public class AbIMaterialAdjustment : IABAPIClasses
    {
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id = "";
        /// <summary>
        /// A save needs at least one line here. AbVoucherHelper.IsValid refuses an empty list, a
        /// line whose item id isn't a GUID, and a line whose qty, free_qty and amount are all zero.
        /// </summary>
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public string tally_id = "";
        [DataMember]
        public List<string> udf_list = new List<string>();
        /// <summary>
        /// On a save (is_delete false), AbVoucherHelper.IsValid checks this with
        /// AbDataClassHelper.IsDate. A null value skips the check. The value is also copied as-is
        /// into the approval summary's vdate.
        /// </summary>
        [DataMember]
        public string vdate = "";
        /// <summary>
        /// The approval summary reads only vno from here. vno is not refreshed when prefix, num or
        /// suffix change; SetCombinedVNo rebuilds it from those parts.
        /// </summary>
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();

        /// <summary>
        /// Cleaning is left to AbDataClassHelper.Clean on this object. This method assigns no id of
        /// its own; in this file, AbItemDetail's version is the one that gives a blank id a new
        /// GUID.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        /// <summary>
        /// is_delete switches what is checked. A delete looks only at whether id is a GUID. A save
        /// looks at vdate and the item_detail lines.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        /// <summary>
        /// The summary is built by reading this object's fields by name. Renaming party, warehouse,
        /// category or location drops that value from the summary without an error, because a field
        /// that isn't found reads as an empty string.
        /// </summary>
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// Material moved between sites, carrying a from and a to project, activity, site and work
    /// order. The approval summary takes project, location, category and warehouse. site,
    /// work_order and every to_ field are outside the names AbVoucherHelper reads. There is no
    /// party or employee field, so voucher_detail is the trimmed remark alone. The approval amount
    /// is the sum of the item_detail amounts.
    /// </summary>
    [DataContract]
    public class AbIMaterialSite : IABAPIClasses
    {
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id = "";
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        /// <summary>
        /// Becomes project_id in the approval summary. to_project and to_project_activity are not
        /// read there.
        /// </summary>
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public AbIIDValue project_activity = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue site = new AbIIDValue();
        [DataMember]
        public string tally_id = "";
        [DataMember]
        public AbIIDValue to_project = new AbIIDValue();
        [DataMember]
        public AbIIDValue to_project_activity = new AbIIDValue();
        [DataMember]
        public AbIIDValue to_site = new AbIIDValue();
        [DataMember]
        public AbIIDValue to_work_order = new AbIIDValue();
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();
        [DataMember]
        public AbIIDValue work_order = new AbIIDValue();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// One range of serial values for an item: from and to are its ends, and qty is the count given
    /// with them. GetQty counts the range from the numbers at the end of from and to.
    /// </summary>
    [DataContract]
    public class AbIMultiDetailRangeRow
    {
        /// <summary>
        /// GetQty reads the digits at the end as the first number of the range. The text before
        /// those digits must equal the text before to's digits, or the range isn't counted.
        /// </summary>
        [DataMember]
        public string from = "";
        [DataMember]
        public string item_id = "";
        [DataMember]
        public double qty;
        [DataMember]
        public string to = "";

        /// <summary>Count of serials in the range from..to (their numeric ends); the given qty when the range can't be read.</summary>
        public int GetQty()
        {
            long first, last;
            // Both ends need between 1 and 18 trailing digits, last must not be below first, and
            // the text before the digits must match. For SN0098..SN0102 the prefixes are SN and SN
            // and the numbers 98 and 102, so the count is 102 - 98 + 1 = 5. SN9..SN10 also counts,
            // giving 2, because only the prefix text has to match, not the digit width. A..B,
            // SN5..SN3 and SN1..XY4 all fall back to qty.
            if (TrailingNumber(from, out first) && TrailingNumber(to, out last) && last >= first
                && (from ?? "").Substring(0, (from ?? "").Length - DigitCount(from)) == (to ?? "").Substring(0, (to ?? "").Length - DigitCount(to)))
                return (int)(last - first + 1);
            // Fallback count. The sign is dropped and the value rounded with the default to-even
            // rule, so -3 gives 3, 2.4 gives 2 and 2.5 gives 2.
            return (int)Math.Round(Math.Abs(qty));
        }

        /// <summary>
        /// Counts the run of digits at the end of s, walking back from the last character and
        /// stopping at the first non-digit. SN0098 gives 4, 12A gives 0 and null gives 0.
        /// char.IsDigit also accepts decimal digits from other scripts.
        /// </summary>
        private static int DigitCount(string s)
        {
            int n = 0;
            for (int i = (s ?? "").Length - 1; i >= 0 && char.IsDigit(s[i]); i--) n++;
            return n;
        }

        /// <summary>
        /// Reads the run of digits at the end of s as a long. Capping the run at 18 digits keeps
        /// every value below long.MaxValue, which has 19 digits, so TryParse can't overflow.
        /// NumberStyles.None admits digits only, with no sign, spaces or separators. Digits that
        /// char.IsDigit accepts but the invariant parse rejects make this return false.
        /// </summary>
        private static bool TrailingNumber(string s, out long value)
        {
            value = 0;
            int n = DigitCount(s);
            // A null or digit-free s gives a count of 0, so the && stops before s.Substring is
            // ever reached.
            return n > 0 && n < 19 && long.TryParse(s.Substring(s.Length - n), NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }
    }

    /// <summary>
    /// One row of an item's multi-detail list: num, prefix, up to three imei values, quantities and
    /// prices. It is the element type of AbItemDetail.multi_details, AbIStockPosting.multi_detail
    /// and AbIOpeningStock.multi_details.
    /// </summary>
    [DataContract]
    public class AbIMultiDetailRow
    {
        /// <summary>
        /// DataMember uses the field name as the serialized name, so this member travels as MRP in
        /// upper case, unlike the mrp fields elsewhere. Renaming the field changes the payload.
        /// </summary>
        [DataMember]
        public double MRP;
        [DataMember]
        public double grand_pack_qty;
        [DataMember]
        public string imei1 = "";
        [DataMember]
        public string imei2 = "";
        [DataMember]
        public string imei3 = "";
        [DataMember]
        public string item_id = "";
        [DataMember]
        public int num;
        [DataMember]
        public double pack_qty;
        [DataMember]
        public string prefix = "";
        [DataMember]
        public double qty;
        [DataMember]
        public double sales_price;
        [DataMember]
        public string sub_item_id = "";
    }

    /// <summary>
    /// An adjustment entry made of ledger lines. It has a top-level amount, so AbVoucherHelper
    /// returns that value as the approval amount, zero included, and never sums ledger_detail. With
    /// no item_detail, a save is checked on vdate alone. party, location and category feed the
    /// summary.
    /// </summary>
    [DataContract]
    public class AbIMYMAdjustmentEntry : IABAPIClasses
    {
        /// <summary>
        /// Lines of the entry. AbVoucherHelper doesn't total them for this class, because amount is
        /// found first.
        /// </summary>
        [DataMember]
        public List<AbLedgerDetail> ledger_detail = new List<AbLedgerDetail>();
        /// <summary>
        /// Taken as-is for the approval amount. Nothing here compares it with the debit or credit
        /// totals of ledger_detail.
        /// </summary>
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

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    // Money sent from a tender of one location to another (tr_interbranch_fund_transfer): the
    // members of the import shape (AbInterBranchFundTransferImport), the parts the voucher save
    // checks (category, common properties, attachments) and the ledger lines it posts.
    [DataContract]
    public class AbInterBranchFundTransfer : IABAPIClasses
    {
        /// <summary>
        /// AbVoucherHelper looks for a top-level amount before summing any lines, so this value is
        /// the transfer's approval amount directly.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public string bank_ref = "";
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public string currency_code = "";
        /// <summary>
        /// Not date-checked. AbVoucherHelper.IsValid reads only the field named vdate.
        /// </summary>
        [DataMember]
        public string dated = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public List<AbLedgerDetail> ledger_detail = new List<AbLedgerDetail>();
        /// <summary>
        /// Becomes location_id in the approval summary. to_location, tender and tender_no are not
        /// read there.
        /// </summary>
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue tender = new AbIIDValue();
        [DataMember]
        public string tender_no = "";
        [DataMember]
        public AbIIDValue to_location = new AbIIDValue();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        /// <summary>
        /// The class declares no party or employee field, so the summary's voucher_detail is just
        /// the trimmed remark.
        /// </summary>
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// Names a source company, a source period and voucher type, and a target period and voucher
    /// type for moving documents between companies. It has no methods and no check of its own.
    /// </summary>
    [DataContract]
    public class AbInterCompanyDocumentTransferInfo
    {
        [DataMember]
        public AbIIDValue from_company = new AbIIDValue();
        [DataMember]
        public string from_period = "";
        [DataMember]
        public AbMenuMaster from_vtype;
        [DataMember]
        public string to_period = "";
        [DataMember]
        public AbMenuMaster to_vtype;
    }

    /// <summary>
    /// One opening outstanding bill of a party. Dates are held as strings and debit_credit gives
    /// its side.
    /// </summary>
    [DataContract]
    public class AbIOpeningBillsOutstanding
    {
        [DataMember]
        public AbIIDValue agent = new AbIIDValue();
        [DataMember]
        public string bill_date = "";
        [DataMember]
        public string bill_id = "";
        [DataMember]
        public string bill_no = "";
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public string currency = "";
        [DataMember]
        public AbDebitCredit debit_credit;
        [DataMember]
        public string due_date = "";
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        /// <summary>
        /// The foreign-currency and local-currency outstanding are both stored beside
        /// conversion_rate. This class derives neither from the other.
        /// </summary>
        [DataMember]
        public double outstanding_fc;
        [DataMember]
        public double outstanding_lc;
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public string vdate = "";
    }

    /// <summary>
    /// One opening balance row keyed by plain string ids (ledger, location, party and five
    /// attributes) instead of AbIIDValue, with the side given by debit_credit.
    /// </summary>
    [DataContract]
    public class AbIOpeningFinancial
    {
        [DataMember]
        public double amount;
        [DataMember]
        public string attrib_id_1 = "";
        [DataMember]
        public string attrib_id_2 = "";
        [DataMember]
        public string attrib_id_3 = "";
        [DataMember]
        public string attrib_id_4 = "";
        [DataMember]
        public string attrib_id_5 = "";
        [DataMember]
        public AbDebitCredit debit_credit;
        /// <summary>
        /// A boolean flag stored with the row; nothing in this file reads it.
        /// </summary>
        [DataMember]
        public bool is_ar_ap;
        [DataMember]
        public string ledger_id = "";
        [DataMember]
        public string location_id = "";
        [DataMember]
        public string party_id = "";
    }

    /// <summary>
    /// Opening quantity, pack quantities and rates of one item. It is the element type of
    /// AbIOpeningStock.item_detail. It has no id and no cleaning method.
    /// </summary>
    [DataContract]
    public class AbIOpeningItemDetail
    {
        [DataMember]
        public double amount;
        [DataMember]
        public double cost_price;
        [DataMember]
        public double dealer_rate;
        [DataMember]
        public double gpack_qty;
        [DataMember]
        public string item_id = "";
        [DataMember]
        public double mrp;
        [DataMember]
        public double pack_qty;
        [DataMember]
        public double qty;
        [DataMember]
        public double rate;
        [DataMember]
        public double sales_rate;
        [DataMember]
        public string sub_item_id = "";
        [DataMember]
        public string unit_id = "";
        [DataMember]
        public ABUnitOption unit_option;
        [DataMember]
        public double wholesale_rate;
    }

    /// <summary>
    /// Opening balance of one POS customer at a counter, with its side in debit_credit.
    /// </summary>
    [DataContract]
    public class AbIOpeningPOSCustomer
    {
        [DataMember]
        public double amount;
        [DataMember]
        public AbIIDValue counter = new AbIIDValue();
        [DataMember]
        public AbDebitCredit debit_credit;
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue pos_party = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public string vdate = "";
    }

    /// <summary>
    /// Opening stock of one location and warehouse: item lines, batch rows, and multi-detail rows
    /// both one by one and as ranges. The class doesn't implement IABAPIClasses, so
    /// AbVoucherHelper's checks don't apply to it.
    /// </summary>
    [DataContract]
    public class AbIOpeningStock
    {
        [DataMember]
        public List<AbBatchInfo> batch_details = new List<AbBatchInfo>();
        /// <summary>
        /// Holds AbIOpeningItemDetail rows, not AbItemDetail. Even if passed to AbVoucherHelper, it
        /// wouldn't match the List&lt;AbItemDetail&gt; cast that triggers the line checks.
        /// </summary>
        [DataMember]
        public List<AbIOpeningItemDetail> item_detail = new List<AbIOpeningItemDetail>();
        [DataMember]
        public string location_id = "";
        [DataMember]
        public List<AbIMultiDetailRow> multi_details = new List<AbIMultiDetailRow>();
        /// <summary>
        /// Range rows of AbIMultiDetailRangeRow. GetQty on each row gives the count that a range
        /// stands for.
        /// </summary>
        [DataMember]
        public List<AbIMultiDetailRangeRow> multi_details_range = new List<AbIMultiDetailRangeRow>();
        [DataMember]
        public string warehouse_id = "";
    }

    /// <summary>
    /// A receipt or payment against a party's bills, with each money figure held as an _fc and an
    /// _lc pair beside conversion_rate. The top-level amount is the approval amount, so
    /// payment_detail rows are never summed. The summary takes party, salesman, location and
    /// category. agent, cash_bank and bank_ref are not read.
    /// </summary>
    [DataContract]
    public class AbIPartyPayment : IABAPIClasses
    {
        [DataMember]
        public AbIIDValue agent = new AbIIDValue();
        /// <summary>
        /// Returned directly by AbVoucherHelper for the approval amount. The _fc and _lc totals
        /// below play no part in it.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public double bank_charges_fc;
        [DataMember]
        public double bank_charges_lc;
        [DataMember]
        public AbIIDValue bank_ref = new AbIIDValue();
        [DataMember]
        public string bank_ref_date = "";
        [DataMember]
        public AbIIDValue cash_bank = new AbIIDValue();
        [DataMember]
        public double cash_discount_fc;
        [DataMember]
        public double cash_discount_lc;
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public string cheque_no = "";
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public string currency_code = "";
        [DataMember]
        public double delay_interest_fc;
        [DataMember]
        public double delay_interest_lc;
        [DataMember]
        public double fluctuation;
        [DataMember]
        public string id = "";
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public double net_bank_receipt_fc;
        [DataMember]
        public double net_bank_receipt_lc;
        [DataMember]
        public double net_receipt_fc;
        [DataMember]
        public double net_receipt_lc;
        [DataMember]
        public double on_account_fc;
        [DataMember]
        public double on_account_lc;
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string party_email = "";
        /// <summary>
        /// Bill-by-bill split of the payment. The list name isn't among item_detail, ledger_detail
        /// and detail, so the helper never walks it.
        /// </summary>
        [DataMember]
        public List<AbIPartyPaymentDetail> payment_detail = new List<AbIPartyPaymentDetail>();
        [DataMember]
        public AbPaymentStatus payment_status;
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public double tds_fc;
        [DataMember]
        public AbITDSInfo tds_info = new AbITDSInfo();
        [DataMember]
        public double tds_lc;
        [DataMember]
        public double total_fc;
        [DataMember]
        public double total_lc;
        [DataMember]
        public double total_receipt_fc;
        [DataMember]
        public double total_receipt_lc;
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// One bill line of AbIPartyPayment.payment_detail, with bill amounts, outstanding amounts and
    /// the amount settled now.
    /// </summary>
    [DataContract]
    public class AbIPartyPaymentDetail
    {
        [DataMember]
        public double adjust_now;
        [DataMember]
        public double bill_amount_fc;
        [DataMember]
        public double bill_amount_lc;
        [DataMember]
        public string bill_date = "";
        [DataMember]
        public string bill_id = "";
        [DataMember]
        public string bill_location_id = "";
        [DataMember]
        public string bill_no = "";
        [DataMember]
        public double cash_discount;
        [DataMember]
        public double conv_rate;
        /// <summary>
        /// A plain int here, where most other classes use the AbDebitCredit enum for the same kind
        /// of field.
        /// </summary>
        [DataMember]
        public int debit_credit;
        [DataMember]
        public string due_date = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public bool is_bill;
        [DataMember]
        public string location_name = "";
        [DataMember]
        public double net_receipt;
        [DataMember]
        public double outstanding_amount_fc;
        [DataMember]
        public double outstanding_amount_lc;
        [DataMember]
        public string party_id = "";
        [DataMember]
        public string ref_date = "";
        [DataMember]
        public string ref_no = "";
        [DataMember]
        public string salesman_id = "";
        [DataMember]
        public string sub_party_id = "";
        [DataMember]
        public string sub_party_name = "";

        /// <summary>
        /// Cleans the line through AbDataClassHelper.Clean. Unlike AbItemDetail, it gives a blank
        /// id no new GUID.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
    }

    /// <summary>
    /// Party rate settings held in AbOrder.party_rate_info: a price category and three misc
    /// charges, each with a doc and an item value. AbPartywiseChargesMasterDetail uses the same
    /// misc1..3 doc/item pairs.
    /// </summary>
    [DataContract]
    public class AbIPartyRateInfo
    {
        [DataMember]
        public string charges_master_id = "";
        [DataMember]
        public double misc1_doc;
        [DataMember]
        public double misc1_item;
        [DataMember]
        public double misc2_doc;
        [DataMember]
        public double misc2_item;
        [DataMember]
        public double misc3_doc;
        [DataMember]
        public double misc3_item;
        [DataMember]
        public AbIIDValue price_category = new AbIIDValue();
    }

    /// <summary>
    /// A payment stage master: code configuration, names in fl_names, an inactive flag and a
    /// sequence number.
    /// </summary>
    [DataContract]
    public class AbIPaymentStage
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string description = "";
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
        [DataMember]
        public int sequence;
    }

    /// <summary>
    /// A payment terms master: credit days, an advance requirement and a default flag.
    /// </summary>
    [DataContract]
    public class AbIPaymentTerms
    {
        [DataMember]
        public bool advance_required;
        /// <summary>
        /// An int, so only whole-number values fit.
        /// </summary>
        [DataMember]
        public int advance_per;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public int credit_days;
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public bool is_default;
        [DataMember]
        public string name = "";
    }

    /// <summary>
    /// A payment voucher made of ledger lines. It declares no top-level amount field, so
    /// AbVoucherHelper sums amount_lc over the debit lines of ledger_detail: lines of Debit 500,
    /// Debit 300 and Credit 800 give 800. There is neither a party nor a remark field, so
    /// voucher_detail comes out empty. location and category feed the summary.
    /// </summary>
    [DataContract]
    public class AbIPaymentVoucher : IABAPIClasses
    {
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public string currency_code = "";
        [DataMember]
        public string id = "";
        /// <summary>
        /// Credit lines and amount_fc are left out when the approval amount is summed from these
        /// lines.
        /// </summary>
        [DataMember]
        public List<AbLedgerDetail> ledger_detail = new List<AbLedgerDetail>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        /// <summary>
        /// Not read into voucher_detail, which takes only a field named remark.
        /// </summary>
        [DataMember]
        public string narration = "";
        [DataMember]
        public AbPaymentVoucherType payment_voucher_type;
        [DataMember]
        public string ref_no = "";
        [DataMember]
        public AbIIDValue tender = new AbIIDValue();
        [DataMember]
        public int tender_posting_type;
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A batch of cheques. It has no top-level amount, so the approval amount is the sum of each
    /// AbIPDCDetail.amount: 1000 and 2500 give 3500. Parties sit on the lines, so party_id is empty
    /// and voucher_detail comes from remark alone. A save checks only vdate.
    /// </summary>
    [DataContract]
    public class AbIPDC : IABAPIClasses
    {
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        /// <summary>
        /// Walked by AbVoucherHelper because the field is named detail, and each row's amount field
        /// is a double.
        /// </summary>
        [DataMember]
        public List<AbIPDCDetail> detail = new List<AbIPDCDetail>();
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// One cheque of a PDC batch, with its own party, bank, cheque number and date string.
    /// </summary>
    [DataContract]
    public class AbIPDCDetail
    {
        /// <summary>
        /// The value AbVoucherHelper adds up for the batch's approval amount.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public AbIIDValue bank = new AbIIDValue();
        [DataMember]
        public string cheque_no = "";
        [DataMember]
        public string dated = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string remark = "";

        /// <summary>
        /// Cleans the line through AbDataClassHelper.Clean. It assigns no id.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
    }

    /// <summary>
    /// A POS alteration delivery. It declares no id, location, party or amount field, so
    /// AbVoucherHelper fills vid, location_id and party_id with empty strings and the amount with
    /// 0. charges is not a name the helper reads. With no item_detail, a save checks only vdate.
    /// pos_party and counter are not read.
    /// </summary>
    [DataContract]
    public class AbIPOSAlterationDelivery : IABAPIClasses
    {
        [DataMember]
        public string alteration_description = "";
        [DataMember]
        public double charges;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public AbIIDValue counter = new AbIIDValue();
        [DataMember]
        public string item_description = "";
        [DataMember]
        public AbIIDValue pos_party = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// Same shape as the alteration delivery, plus qty and trial_date. For the same reason, the
    /// helper finds no id, location or amount here.
    /// </summary>
    [DataContract]
    public class AbIPOSAlterationOrder : IABAPIClasses
    {
        [DataMember]
        public double charges;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public AbIIDValue counter = new AbIIDValue();
        [DataMember]
        public string item_description = "";
        [DataMember]
        public AbIIDValue pos_party = new AbIIDValue();
        [DataMember]
        public double qty;
        [DataMember]
        public string remark = "";
        /// <summary>
        /// Held as a string and not date-checked. IsValid looks only at vdate.
        /// </summary>
        [DataMember]
        public string trial_date = "";
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A POS counter setup rather than a dated voucher. With no vdate and no item_detail, a save
    /// passes AbVoucherHelper.IsValid with no further checks, and a delete needs id to be a GUID.
    /// location, party, salesman and warehouse are read into the summary; the approval amount is 0.
    /// </summary>
    [DataContract]
    public class AbIPOSCounterMaster : IABAPIClasses
    {
        [DataMember]
        public bool HideAttrPanel;
        [DataMember]
        public bool HideTaxDiscPanel;
        [DataMember]
        public string counter_no = "";
        [DataMember]
        public bool day_start_close_required;
        [DataMember]
        public AbIIDValue default_print_format = new AbIIDValue();
        /// <summary>
        /// The helper reads the category from a field named category, so this one leaves
        /// document_category_id empty.
        /// </summary>
        [DataMember]
        public AbIIDValue document_category = new AbIIDValue();
        [DataMember]
        public ABPOSExchange exchange;
        [DataMember]
        public string id = "";
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public double max_allowed_discount_per;
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public AbIIDValue pos_party = new AbIIDValue();
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public ABTaxStyle tax_style;
        [DataMember]
        public AbIIDValue tender = new AbIIDValue();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// POS customer details returned with loyalty figures, outstanding balance and text fields
    /// (formatted_info_string, last_bill_detail) that nothing in this file builds.
    /// </summary>
    [DataContract]
    public class AbIPOSCustomerInfo
    {
        [DataMember]
        public ABAddressInfo address = new ABAddressInfo();
        [DataMember]
        public string anniversary = "";
        [DataMember]
        public double balance_points;
        [DataMember]
        public string card_no = "";
        [DataMember]
        public string dob = "";
        [DataMember]
        public string formatted_info_string = "";
        [DataMember]
        public int gender;
        [DataMember]
        public string gst_no = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string last_bill_detail = "";
        [DataMember]
        public AbIIDValue loyalty_card_type = new AbIIDValue();
        [DataMember]
        public double minimum_redeem_points;
        [DataMember]
        public string name = "";
        [DataMember]
        public double outstanding;
        [DataMember]
        public string pick_pack_list = "";
        [DataMember]
        public double redeem_amount_per_point;
        [DataMember]
        public string spouse_name = "";
        [DataMember]
        public string state_id = "";
    }

    /// <summary>
    /// A POS customer master. It has no vdate, voucher_number, location, party, remark or amount
    /// field, so a save passes the helper's check unchanged and the summary carries only vtype and
    /// vid. A delete is refused unless id is a GUID.
    /// </summary>
    [DataContract]
    public class AbIPOSCustomerMaster : IABAPIClasses
    {
        [DataMember]
        public string account_no = "";
        [DataMember]
        public ABAddressInfo address = new ABAddressInfo();
        [DataMember]
        public string anniversary = "";
        [DataMember]
        public string bank_name = "";
        [DataMember]
        public string card_no = "";
        [DataMember]
        public string code = "";
        [DataMember]
        public string dob = "";
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public int gender;
        [DataMember]
        public string gst_no = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string ifsc_code = "";
        [DataMember]
        public AbIIDValue loyalty_card_type = new AbIIDValue();
        [DataMember]
        public int marital_status;
        [DataMember]
        public string name = "";
        [DataMember]
        public double opening_loyality_points;
        [DataMember]
        public string other_area = "";
        [DataMember]
        public string password = "";
        [DataMember]
        public string referal_code = "";
        [DataMember]
        public string shipping_address = "";
        [DataMember]
        public string spouse_name = "";
        [DataMember]
        public string territory_id = "";
        [DataMember]
        public List<string> udf_list = new List<string>();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A POS sale. The approval amount is the sum of the item_detail amounts. party, salesman,
    /// location, category and warehouse go into the summary; pos_party and agent do not. The item
    /// lines face the usual save checks: at least one line, a GUID item, and some nonzero quantity
    /// or amount.
    /// </summary>
    [DataContract]
    public class AbIPOSInvoice : IABAPIClasses
    {
        [DataMember]
        public AbIIDValue agent = new AbIIDValue();
        [DataMember]
        public string billing_address = "";
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public AbIIDValue counter = new AbIIDValue();
        [DataMember]
        public string coupon = "";
        [DataMember]
        public string currency_code = "";
        [DataMember]
        public AbPOSDeliveryType delivery_type;
        [DataMember]
        public AbIDocumentBillingCharges document_billing_charges = new AbIDocumentBillingCharges();
        [DataMember]
        public AbSalesGSTType gst_type;
        [DataMember]
        public string id = "";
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
        public AbIIDValue pos_party = new AbIIDValue();
        [DataMember]
        public string pos_party_gst_no = "";
        [DataMember]
        public string ref_date = "";
        [DataMember]
        public string ref_no = "";
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public string shipping_address = "";
        [DataMember]
        public ABTaxStyle tax_style;
        /// <summary>
        /// How the sale was paid, split by tender. AbVoucherHelper doesn't read this list, so the
        /// approval amount comes from the item lines only.
        /// </summary>
        [DataMember]
        public List<AbITenderDetail> tender_detail = new List<AbITenderDetail>();
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A POS order. item_detail drives both the save check and the approval amount. party,
    /// salesman, location and category are read. It declares no warehouse field, so warehouse_id
    /// stays empty.
    /// </summary>
    [DataContract]
    public class AbIPOSOrder : IABAPIClasses
    {
        /// <summary>
        /// Not among the names AbVoucherHelper looks for, so an advance never stands in for the
        /// item-line total.
        /// </summary>
        [DataMember]
        public double advance;
        [DataMember]
        public AbIIDValue advance_tender = new AbIIDValue();
        [DataMember]
        public string billing_address = "";
        [DataMember]
        public AbIIDValue cash_bank = new AbIIDValue();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public string cheque_no = "";
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public AbIIDValue counter = new AbIIDValue();
        [DataMember]
        public string coupon = "";
        [DataMember]
        public string currency_code = "";
        [DataMember]
        public string delivery_date = "";
        [DataMember]
        public AbPOSOrderDeliveryOption delivery_option;
        [DataMember]
        public AbIDocumentBillingCharges document_billing_charges = new AbIDocumentBillingCharges();
        [DataMember]
        public string id = "";
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public string latitude = "";
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbILogistic logistic = new AbILogistic();
        [DataMember]
        public string longitude = "";
        /// <summary>
        /// Extra party and balance figures shown with the order; the helper doesn't read them.
        /// </summary>
        [DataMember]
        public AbIPOSOrderMiscInfo misc_info = new AbIPOSOrderMiscInfo();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public AbPOSOrderPaymentMode payment_mode;
        [DataMember]
        public AbIIDValue pos_party = new AbIIDValue();
        [DataMember]
        public string ref_date = "";
        [DataMember]
        public string ref_no = "";
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public string shipping_address = "";
        [DataMember]
        public ABTaxStyle tax_style;
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A POS receipt or payment. Its top-level amount is the approval amount, and party and
    /// location are read. It declares no id, so vid is empty in the summary. pos_party, bank and
    /// contra_gl are not read.
    /// </summary>
    [DataContract]
    public class AbIPOSPayment : IABAPIClasses
    {
        /// <summary>
        /// Found first by AbVoucherHelper.Amount and returned whatever its value.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public AbIIDValue bank = new AbIIDValue();
        [DataMember]
        public string cheque_no = "";
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public AbIIDValue contra_gl = new AbIIDValue();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public AbIIDValue pos_party = new AbIIDValue();
        [DataMember]
        public AbPOSReceiptPayment rec_pay;
        [DataMember]
        public string remark = "";
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A POS tender settlement. The top-level amount is found first, so the tender_detail rows are
    /// never summed even though each row has an amount. location and remark feed the summary.
    /// </summary>
    [DataContract]
    public class AbIPOSTenderSettlement : IABAPIClasses
    {
        /// <summary>
        /// Rows of AbIPOSTenderSettlementDetail. Nothing in this file adds their amounts up or
        /// compares them with amount.
        /// </summary>
        [DataMember]
        public List<AbIPOSTenderSettlementDetail> tender_detail = new List<AbIPOSTenderSettlementDetail>();
        [DataMember]
        public double amount;
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// One settled tender: its amount, a remark and a plain string reference in tender_detail_id.
    /// </summary>
    [DataContract]
    public class AbIPOSTenderSettlementDetail
    {
        [DataMember]
        public double amount;
        [DataMember]
        public string id = "";
        [DataMember]
        public string remark = "";
        [DataMember]
        public string tender_detail_id = "";
    }

    /// <summary>
    /// Material issued to a production floor against a BOM and a finished item. The approval amount
    /// sums the item_detail amounts; location, category and warehouse are read. bom, finish_item
    /// and production_floor are not read. There is no party field, and no remark is present either,
    /// so voucher_detail is the remark alone.
    /// </summary>
    [DataContract]
    public class AbIProductionFloorMaterial : IABAPIClasses
    {
        [DataMember]
        public AbIIDValue bom = new AbIIDValue();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public AbIIDValue finish_item = new AbIIDValue();
        [DataMember]
        public double finish_qty;
        [DataMember]
        public string id = "";
        [DataMember]
        public bool is_closed;
        [DataMember]
        public string issue_no_id = "";
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbIIDValue production_floor = new AbIIDValue();
        [DataMember]
        public string ref_date = "";
        [DataMember]
        public string ref_no = "";
        [DataMember]
        public string remark = "";
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A progress milestone master whose detail rows each name a payment stage with a percentage.
    /// </summary>
    [DataContract]
    public class AbIProgressMilestonePayment
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public List<AbIProgressMilestonePaymentDetail> detail = new List<AbIProgressMilestonePaymentDetail>();
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
    }

    [DataContract]
    public class AbIProgressMilestonePaymentDetail
    {
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue payment_stage = new AbIIDValue();
        [DataMember]
        public double percentage;
        [DataMember]
        public string remark = "";
    }

    [DataContract]
    public class AbIProjectMaterialBOQ
    {
        [DataMember]
        public string id = "";
        [DataMember]
        public List<AbIProjectMaterialBOQDetail> item_detail = new List<AbIProjectMaterialBOQDetail>();
        [DataMember]
        public string vdate = "";
    }

    [DataContract]
    public class AbIProjectMaterialBOQDetail
    {
        [DataMember]
        public string id = "";
    }

    [DataContract]
    public class AbIProjectWorkOrderInformation
    {
        [DataMember]
        public string site = "";
        [DataMember]
        public string wo_date = "";
        [DataMember]
        public string wo_no = "";
        [DataMember]
        public double wo_value;
    }

    /// <summary>
    /// Maps an X item and quantity to a Y item and quantity for a promotion's free_item_mapping.
    /// </summary>
    [DataContract]
    public class AbIPromotionFreeItemMapping
    {
        /// <summary>
        /// Serialized under the field name as written, XItem, in contrast with the lower-case
        /// members of most contracts.
        /// </summary>
        [DataMember]
        public AbIIDValue XItem = new AbIIDValue();
        [DataMember]
        public double XQty;
        [DataMember]
        public AbIIDValue YItem = new AbIIDValue();
        [DataMember]
        public double YQty;
    }

    /// <summary>
    /// A promotion master with four discount/upto pairs, a date and time window held as strings, X
    /// and Y item lists with their levels and quantities, and per-item free mappings. The ids to
    /// skip are single strings. No method here evaluates a promotion.
    /// </summary>
    [DataContract]
    public class AbIPromotionMaster
    {
        [DataMember]
        public bool all_item;
        [DataMember]
        public double discount1;
        [DataMember]
        public double discount2;
        [DataMember]
        public double discount3;
        [DataMember]
        public double discount4;
        [DataMember]
        public AbPromotionDiscountOn discount_on;
        [DataMember]
        public double discount_rate;
        [DataMember]
        public List<AbIPromotionFreeItemMapping> free_item_mapping = new List<AbIPromotionFreeItemMapping>();
        [DataMember]
        public string from_date = "";
        [DataMember]
        public string from_time = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name = "";
        [DataMember]
        public AbPromotionType promo_type;
        [DataMember]
        public int sequence;
        [DataMember]
        public string skip_company_ids = "";
        [DataMember]
        public string skip_location_ids = "";
        [DataMember]
        public string to_date = "";
        [DataMember]
        public string to_time = "";
        [DataMember]
        public double upto1;
        [DataMember]
        public double upto2;
        [DataMember]
        public double upto3;
        [DataMember]
        public double upto4;
        [DataMember]
        public List<string> x_item_detail = new List<string>();
        [DataMember]
        public AbPromotionItemLevel x_item_level;
        [DataMember]
        public double x_qty;
        [DataMember]
        public List<string> y_item_detail = new List<string>();
        [DataMember]
        public AbPromotionItemLevel y_item_level;
        [DataMember]
        public double y_qty;
    }

    /// <summary>
    /// A requisition. The approval amount sums the item_detail amounts, and location and category
    /// are read. requester is neither party nor employee, so the summary gets no party and
    /// voucher_detail is the remark alone.
    /// </summary>
    [DataContract]
    public class AbIRequisition : IABAPIClasses
    {
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id = "";
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string remark = "";
        /// <summary>
        /// Not read by AbVoucherHelper, which looks only for fields named party or employee.
        /// </summary>
        [DataMember]
        public AbIIDValue requester = new AbIIDValue();
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A sales or purchase journal built from ledger lines. The top-level amount is returned as the
    /// approval amount, so ledger_detail isn't summed. party, location and category are read.
    /// </summary>
    [DataContract]
    public class AbISalesPurchaseJournal : IABAPIClasses
    {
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

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// Criteria for a voucher search: a text value, a date window held as strings, an integer
    /// amount window and a voucher type number.
    /// </summary>
    [DataContract]
    public class AbISearchVoucher
    {
        /// <summary>
        /// An int, so the bound is a whole amount. 0 here and in amount_to means no amount
        /// criterion.
        /// </summary>
        [DataMember]
        public int amount_from;
        [DataMember]
        public int amount_to;
        [DataMember]
        public string date_from = "";
        [DataMember]
        public string date_to = "";
        [DataMember]
        public string search_value = "";
        [DataMember]
        public int voucher_type;

        /// <summary>
        /// The checks run in order and the first failure is returned, so one call reports one
        /// problem.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete)
        {
            // A blank date is allowed; a non-blank one must pass AbDataClassHelper.IsDate.
            if (!string.IsNullOrWhiteSpace(date_from) && !AbDataClassHelper.IsDate(date_from)) return AbDataClassHelper.Invalid("date_from");
            if (!string.IsNullOrWhiteSpace(date_to) && !AbDataClassHelper.IsDate(date_to)) return AbDataClassHelper.Invalid("date_to");
            // The order is compared only when both are dates. The test is a strict >, so equal
            // dates pass and a from date later than the to date fails.
            if (AbDataClassHelper.IsDate(date_from) && AbDataClassHelper.IsDate(date_to)
                && ABConvert.ToDateTimeFromString(date_from, "") > ABConvert.ToDateTimeFromString(date_to, "")) return AbDataClassHelper.Invalid("date_from after date_to");
            // An amount_to of 0 counts as no upper bound: 500..0 passes, 500..100 fails, and a
            // negative bound fails.
            if (amount_from < 0 || amount_to < 0 || (amount_to > 0 && amount_from > amount_to)) return AbDataClassHelper.Invalid("amount range");
            // At least one criterion is needed: a non-blank search_value, a valid date_from or a
            // nonzero amount bound. date_to on its own doesn't count, so a search with only
            // date_to set fails here.
            if (string.IsNullOrWhiteSpace(search_value) && !AbDataClassHelper.IsDate(date_from) && amount_from == 0 && amount_to == 0)
                return AbDataClassHelper.Invalid("search_value, a date or an amount");
            return AbDataClassHelper.Valid();
        }
    }

    /// <summary>
    /// One stock movement row keyed by plain string ids, with quantities, rates, batch rows and
    /// multi-detail rows. The class doesn't implement IABAPIClasses; its only behaviour is
    /// CopyFrom.
    /// </summary>
    [DataContract]
    public class AbIStockPosting
    {
        [DataMember]
        public double amount;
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
        [DataMember]
        public List<AbBatchInfo> batch_detail = new List<AbBatchInfo>();
        [DataMember]
        public double cost_price;
        [DataMember]
        public double dealer_rate;
        [DataMember]
        public string detail_id = "";
        [DataMember]
        public double effective_rate;
        [DataMember]
        public double grand_pack_qty;
        [DataMember]
        public string item_id = "";
        [DataMember]
        public string line_level_barcode = "";
        [DataMember]
        public double mrp;
        /// <summary>
        /// Single rows here, ranges in multi_detail_range. CopyFrom shares both lists with the copy
        /// instead of duplicating them.
        /// </summary>
        [DataMember]
        public List<AbIMultiDetailRow> multi_detail = new List<AbIMultiDetailRow>();
        [DataMember]
        public List<AbIMultiDetailRangeRow> multi_detail_range = new List<AbIMultiDetailRangeRow>();
        [DataMember]
        public double pack_qty;
        [DataMember]
        public string party_id = "";
        [DataMember]
        public string project_activity_id = "";
        [DataMember]
        public string project_id = "";
        [DataMember]
        public double qty;
        [DataMember]
        public double rate;
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbReceiptIssue ri_tag;
        [DataMember]
        public double sales_rate;
        [DataMember]
        public string site_id = "";
        [DataMember]
        public string sub_item_id = "";
        [DataMember]
        public string unit_id = "";
        [DataMember]
        public string warehouse_id = "";
        [DataMember]
        public double wholesale_rate;
        [DataMember]
        public bool with_joober;
        [DataMember]
        public string work_order_id = "";

        /// <summary>
        /// Copies every public instance field from another posting by reflection, so any public
        /// field declared on the class, new ones included, is copied without editing this method.
        /// The copy is shallow: batch_detail, multi_detail and multi_detail_range become the same
        /// list objects in both postings, so a row added through one shows in the other. A null
        /// source leaves this object unchanged.
        /// </summary>
        public void CopyFrom(AbIStockPosting from)
        {
            if (from == null) return;
            foreach (System.Reflection.FieldInfo f in typeof(AbIStockPosting).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                f.SetValue(this, f.GetValue(from));
        }
    }

    /// <summary>
    /// One item line of a voucher. AbVoucherHelper reads item (its GUID id and name), qty, free_qty
    /// and amount for the save check, and amount for the approval total. SetEffectiveRate derives
    /// effective_rate from the value, charge and tax fields.
    /// </summary>
    [DataContract]
    public class AbItemDetail
    {
        [DataMember]
        public double advance_amount;
        /// <summary>
        /// Added into the voucher's approval amount. SetEffectiveRate also falls back to it when
        /// taxable is 0.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public List<AbIIDValue> attribute_list = new List<AbIIDValue>();
        [DataMember]
        public string barcode = "";
        [DataMember]
        public List<AbIBarcode> barcode_details = new List<AbIBarcode>();
        [DataMember]
        public AbBatchInfo batch_detail = new AbBatchInfo();
        [DataMember]
        public string bundle_parent_id = "";
        [DataMember]
        public double bundle_qty;
        [DataMember]
        public double cess_amount;
        [DataMember]
        public double cess_rate;
        [DataMember]
        public AbIIDValue cgst_ledger = new AbIIDValue();
        [DataMember]
        public double cgst_tax_amount;
        [DataMember]
        public double cgst_tax_rate;
        [DataMember]
        public int dealer_markup_per;
        [DataMember]
        public double dealer_rate;
        [DataMember]
        public List<AbDimensionInfo> dimension_details = new List<AbDimensionInfo>();
        /// <summary>
        /// The document-level charges spread onto this line. SetEffectiveRate pairs misc1, misc2
        /// and misc3 by position with the document-wise billing setups.
        /// </summary>
        [DataMember]
        public double document_misc1_value;
        [DataMember]
        public double document_misc2_value;
        [DataMember]
        public double document_misc3_value;
        /// <summary>
        /// Output of SetEffectiveRate: a per-unit value in base currency, rounded to six decimals.
        /// </summary>
        [DataMember]
        public double effective_rate;
        [DataMember]
        public string einvoice_description = "";
        /// <summary>
        /// Counts in the divisor of SetEffectiveRate. It also lets a line with zero qty pass the
        /// save check.
        /// </summary>
        [DataMember]
        public double free_qty;
        [DataMember]
        public double grand_pack_qty;
        [DataMember]
        public AbIIDValue grand_pack_unit = new AbIIDValue();
        [DataMember]
        public double gross;
        /// <summary>
        /// Given a new GUID by SetDefaultValuesAndCleanData when blank, so every cleaned line has
        /// one.
        /// </summary>
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue igst_ledger = new AbIIDValue();
        [DataMember]
        public double igst_tax_amount;
        [DataMember]
        public double igst_tax_rate;
        /// <summary>
        /// Its id must be a GUID for the line to pass IsValid. The first such line in the voucher
        /// gives the approval summary's item_id, and item.name appears in the quantity error
        /// message.
        /// </summary>
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        [DataMember]
        public AbIItemInfoInDisplay item_info = new AbIItemInfoInDisplay();
        [DataMember]
        public string item_master_udf1 = "";
        [DataMember]
        public string item_master_udf2 = "";
        [DataMember]
        public string item_master_udf3 = "";
        [DataMember]
        public string item_master_udf4 = "";
        [DataMember]
        public string item_master_udf5 = "";
        [DataMember]
        public List<AbIJobberConsumptionDetailRow> jobber_consumption_details = new List<AbIJobberConsumptionDetailRow>();
        [DataMember]
        public List<AbJwelleryInfo> jwellery_details = new List<AbJwelleryInfo>();
        [DataMember]
        public double less_adv_claimed_amt;
        [DataMember]
        public string line_level_barcode = "";
        [DataMember]
        public double markup_percentage;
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
        public AbIItemMaster misc_item_properties = new AbIItemMaster();
        [DataMember]
        public double mrp;
        [DataMember]
        public List<AbIMultiDetailRow> multi_details = new List<AbIMultiDetailRow>();
        [DataMember]
        public AbOpticalInfo optical_detail = new AbOpticalInfo();
        [DataMember]
        public double other_cess_amount;
        [DataMember]
        public double other_cess_rate;
        [DataMember]
        public double pack_qty;
        [DataMember]
        public AbIIDValue pack_unit = new AbIIDValue();
        /// <summary>
        /// A link to the line this one comes from. AbLinkageRow holds its vtype as a plain int.
        /// </summary>
        [DataMember]
        public AbLinkageRow parent = new AbLinkageRow();
        [DataMember]
        public AbIIDValue posting_gl = new AbIIDValue();
        [DataMember]
        public string print_description = "";
        /// <summary>
        /// Starts with cashew_detail set to null, since AbProductionExtraDetail doesn't initialise
        /// that member.
        /// </summary>
        [DataMember]
        public AbProductionExtraDetail production_detail = new AbProductionExtraDetail();
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public AbIIDValue project_activity = new AbIIDValue();
        [DataMember]
        public double promo_discount_qty;
        [DataMember]
        public double promo_discount_value;
        /// <summary>
        /// Taken as an absolute value in SetEffectiveRate, so a negative qty still adds to the
        /// units.
        /// </summary>
        [DataMember]
        public double qty;
        [DataMember]
        public double rate;
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue rev_cgst_ledger = new AbIIDValue();
        [DataMember]
        public double rev_cgst_tax_amount;
        [DataMember]
        public AbIIDValue rev_igst_ledger = new AbIIDValue();
        [DataMember]
        public double rev_igst_tax_amount;
        [DataMember]
        public AbIIDValue rev_sgst_ledger = new AbIIDValue();
        [DataMember]
        public double rev_sgst_tax_amount;
        [DataMember]
        public AbReceiptIssue ri_tag;
        [DataMember]
        public double sales_rate;
        [DataMember]
        public ABPOSSalesReturn sales_return;
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public string service_date = "";
        [DataMember]
        public string service_location = "";
        [DataMember]
        public AbIIDValue sgst_ledger = new AbIIDValue();
        [DataMember]
        public double sgst_tax_amount;
        [DataMember]
        public double sgst_tax_rate;
        [DataMember]
        public AbIIDValue site = new AbIIDValue();
        [DataMember]
        public double state_cess_amount;
        [DataMember]
        public double state_cess_rate;
        [DataMember]
        public AbIIDValue sub_item = new AbIIDValue();
        [DataMember]
        public double tare;
        [DataMember]
        public AbIIDValue tax = new AbIIDValue();
        [DataMember]
        public double tax_amount;
        [DataMember]
        public double tax_rate;
        /// <summary>
        /// The base of SetEffectiveRate. When this is zero but amount isn't, the value is rebuilt
        /// from amount.
        /// </summary>
        [DataMember]
        public double taxable;
        [DataMember]
        public AbIIDValue unit = new AbIIDValue();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();
        [DataMember]
        public int wholesale_markup_per;
        [DataMember]
        public double wholesale_rate;
        [DataMember]
        public AbIIDValue work_order = new AbIIDValue();

        /// <summary>
        /// Clean runs first, then the id step. A line that already has an id keeps it, and a blank
        /// or whitespace-only id gets Guid.NewGuid, so a second call doesn't change the id.
        /// </summary>
        public void SetDefaultValuesAndCleanData()
        {
            AbDataClassHelper.Clean(this);
            if (string.IsNullOrWhiteSpace(id)) id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The cost of one unit in base currency, as stock is valued: the taxable value of the line,
        /// the document charges put on it (added or taken off as their setup says) and, where the
        /// tax can't be claimed back (a company not registered, or under the composition scheme, or an item without input credit), the tax;
        /// over the quantity received including free quantity.
        /// </summary>
        public void SetEffectiveRate(List<ABBillingSetup> billing_setup_item_wise, List<ABBillingSetup> billing_setup_document_wise,
            ABTaxStyle tax_style, double conversion_rate, AbVATGSTStatus vat_gst_status, bool gst_input_not_applicable)
        {
            double value = taxable;
            // Fallback when taxable wasn't filled. For an inclusive tax style, an amount of 1180
            // with tax 180 and no cess gives 1000; for any other style the amount is taken whole.
            // A zero amount leaves the value at 0.
            if (value == 0 && amount != 0)
                value = tax_style == ABTaxStyle.Inclusive ? amount - tax_amount - cess_amount - state_cess_amount - other_cess_amount : amount;
            // misc1, misc2 and misc3 in that order, so index 0 pairs with the first document-wise
            // setup, index 1 with the second, and so on.
            double[] document_charges = { document_misc1_value, document_misc2_value, document_misc3_value };
            for (int i = 0; i < document_charges.Length; i++)
            {
                // A null or shorter setup list, a null entry, or an entry with is_applicable false
                // leaves that charge out of the cost.
                ABBillingSetup setup = billing_setup_document_wise != null && billing_setup_document_wise.Count > i ? billing_setup_document_wise[i] : null;
                if (setup == null || !setup.is_applicable) continue;
                // The stored sign of a charge is ignored, because Math.Abs is applied and the
                // setup's add_deduct decides the direction. Charges of 50 (Add) and 20 (Deduct) on
                // a taxable value of 1000 give 1030.
                value += setup.add_deduct == ABBillSetupAddDeduct.Deduct ? -Math.Abs(document_charges[i]) : Math.Abs(document_charges[i]);
            }
            // Tax and every cess join the cost here. With tax 180 and no cess, 1030 becomes 1210.
            // A registered company with input credit skips this step and keeps 1030.
            if (vat_gst_status != AbVATGSTStatus.Registered || gst_input_not_applicable)
                value += tax_amount + cess_amount + state_cess_amount + other_cess_amount;
            // Free quantity is costed too: 10 billed plus 2 free make 12 units.
            double units = Math.Abs(qty) + Math.Abs(free_qty);
            // A rate of 0 is replaced by 1, so an unset conversion rate leaves the value unscaled.
            double rate_in_base = conversion_rate == 0 ? 1 : conversion_rate;
            // 1030 over 12 units gives 85.833333, and 1210 over 12 gives 100.833333. Zero units
            // give 0 instead of a division by zero.
            effective_rate = units == 0 ? 0 : Math.Round(value * rate_in_base / units, 6);
        }
    }

    /// <summary>
    /// One payment line of a POS sale: tender, type, amount, the amount given, card or approval
    /// details, and loyalty points with their rate.
    /// </summary>
    [DataContract]
    public class AbITenderDetail
    {
        [DataMember]
        public AbIIDValue advance_order = new AbIIDValue();
        [DataMember]
        public double amount;
        [DataMember]
        public string approval_code = "";
        [DataMember]
        public AbIIDValue bank = new AbIIDValue();
        [DataMember]
        public int card_type;
        [DataMember]
        public string credit_note_id = "";
        [DataMember]
        public double given;
        [DataMember]
        public double loyalty_point;
        [DataMember]
        public double loyalty_rate;
        [DataMember]
        public string name_on_card = "";
        [DataMember]
        public AbIIDValue tender = new AbIIDValue();
        [DataMember]
        public string tender_date = "";
        [DataMember]
        public string tender_no = "";
        [DataMember]
        public ABTenderType type;
    }

    /// <summary>
    /// A tender type master. It has no vdate or item_detail, so a save passes
    /// AbVoucherHelper.IsValid unchanged and a delete needs a GUID id. The approval amount is 0,
    /// and only vid is filled from its own fields.
    /// </summary>
    [DataContract]
    public class AbITenderTypeMaster : IABAPIClasses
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
        public bool pine_lab_verification;
        [DataMember]
        public AbIIDValue posting_gl = new AbIIDValue();
        [DataMember]
        public ABTenderType type;

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A transfer between two tenders. The top-level amount is the approval amount; location and
    /// category are read. from_tender, to_tender and narration are not, and with no party or remark
    /// field, voucher_detail is empty.
    /// </summary>
    [DataContract]
    public class AbITransferJournalVoucher : IABAPIClasses
    {
        [DataMember]
        public double amount;
        [DataMember]
        public AbIIDValue bank_ref = new AbIIDValue();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string dated = "";
        [DataMember]
        public AbIIDValue from_tender = new AbIIDValue();
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string narration = "";
        [DataMember]
        public string tender_no = "";
        [DataMember]
        public AbIIDValue to_tender = new AbIIDValue();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// Logistic and e-invoice details sent to update an existing document by id. Dates are kept as
    /// strings.
    /// </summary>
    [DataContract]
    public class AbIUpdateLogistic
    {
        [DataMember]
        public string ack_date = "";
        [DataMember]
        public string ack_no = "";
        [DataMember]
        public string document_through = "";
        [DataMember]
        public string eway_bill_date = "";
        [DataMember]
        public string eway_bill_no = "";
        [DataMember]
        public string eway_valid_upto = "";
        [DataMember]
        public string gstn_no = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string irn = "";
        /// <summary>
        /// An int, so charges are carried as whole amounts only.
        /// </summary>
        [DataMember]
        public int shipping_charges;
        [DataMember]
        public string shipping_company_id = "";
        [DataMember]
        public string shipping_date = "";
        [DataMember]
        public string shipping_tracking_no = "";
        [DataMember]
        public string sign_qr_code = "";
        [DataMember]
        public string udf1 = "";
        [DataMember]
        public string udf2 = "";
        [DataMember]
        public string udf3 = "";
        [DataMember]
        public string udf4 = "";
        [DataMember]
        public string udf5 = "";
        [DataMember]
        public string vehicle_no = "";
    }

    /// <summary>
    /// The summary that AbVoucherHelper.GetVoucherDetail fills. That method sets vtype, vid, vdate,
    /// vno, amount, item_id, voucher_detail and the location, party, salesman, category, project,
    /// warehouse and employee ids. approver_remark, auth_id, brand_id, code, current_level, the
    /// item category, item group and party category ids, and status keep their defaults there.
    /// </summary>
    [DataContract]
    public class AbIVoucherApprovalInfo
    {
        [DataMember]
        public double amount;
        [DataMember]
        public string approver_remark = "";
        [DataMember]
        public string auth_id = "";
        [DataMember]
        public string brand_id = "";
        [DataMember]
        public string code = "";
        [DataMember]
        public int current_level;
        [DataMember]
        public string document_category_id = "";
        [DataMember]
        public string employee_id = "";
        [DataMember]
        public string item_category_id = "";
        [DataMember]
        public string item_group_id = "";
        /// <summary>
        /// Taken from the first item line whose item id is a GUID; the other items on the voucher
        /// aren't reported.
        /// </summary>
        [DataMember]
        public string item_id = "";
        [DataMember]
        public string location_id = "";
        [DataMember]
        public string party_category_id = "";
        [DataMember]
        public string party_id = "";
        [DataMember]
        public string project_id = "";
        [DataMember]
        public string salesman_id = "";
        [DataMember]
        public AbApprovalStatus status;
        [DataMember]
        public string vdate = "";
        [DataMember]
        public string vid = "";
        [DataMember]
        public string vno = "";
        /// <summary>
        /// Party name and remark joined with a space and trimmed, then passed through
        /// ABConvert.LeftString with 200.
        /// </summary>
        [DataMember]
        public string voucher_detail = "";
        [DataMember]
        public AbMenuMaster vtype;
        [DataMember]
        public string warehouse_id = "";
    }

    /// <summary>
    /// Numbering settings for a voucher type. seperator is the same kind of value that
    /// AbIVoucherNumbering.SetCombinedVNo turns into text.
    /// </summary>
    [DataContract]
    public class AbIVoucherConfiguration
    {
        [DataMember]
        public AbVoucherAutoPrefixBasedOn auto_prefix_based_on;
        [DataMember]
        public string default_prefix = "";
        [DataMember]
        public int digits;
        [DataMember]
        public AbVoucherNumericSeries numeric_series;
        [DataMember]
        public AbVoucherPrefix prefix;
        [DataMember]
        public List<AbIIDValue> prefix_mapping = new List<AbIIDValue>();
        [DataMember]
        public AbVoucherReIntializeSeries re_initialize_series;
        [DataMember]
        public AbVoucherSeperator seperator;
    }

    /// <summary>
    /// A voucher number kept both in parts and combined. vno is what approval summaries show.
    /// Changing prefix, num, digits or suffix doesn't refresh vno until SetCombinedVNo runs.
    /// </summary>
    [DataContract]
    public class AbIVoucherNumbering
    {
        [DataMember]
        public int digits;
        [DataMember]
        public int num;
        [DataMember]
        public string prefix = "";
        [DataMember]
        public string suffix = "";
        [DataMember]
        public string vno = "";

        /// <summary>
        /// Copies all five fields, vno included, so the copy needs no SetCombinedVNo afterwards. A
        /// null source changes nothing.
        /// </summary>
        public void CopyFrom(AbIVoucherNumbering from)
        {
            if (from == null) return;
            prefix = from.prefix;
            num = from.num;
            suffix = from.suffix;
            digits = from.digits;
            vno = from.vno;
        }

        /// <summary>The voucher number as shown: prefix, number (padded to digits) and suffix, joined by the separator.</summary>
        public void SetCombinedVNo(AbVoucherSeperator seperator)
        {
            string sep = SeperatorText(seperator);
            // digits sets zero padding: num 7 with digits 4 gives 0007, and digits of 0 or below
            // give plain 7. A number longer than digits isn't cut, so 12345 with digits 4 stays
            // 12345.
            string number = num.ToString(digits > 0 ? "D" + digits : "D", CultureInfo.InvariantCulture);
            // Null or empty parts are dropped along with their separator. Prefix INV, number 0007
            // and no suffix with a slash separator give INV/0007, not INV/0007/.
            vno = string.Join(sep, new[] { prefix, number, suffix }.Where(p => !string.IsNullOrEmpty(p)));
        }

        /// <summary>
        /// Matches the enum value by its name, lower-cased, so several spellings map to one
        /// character. A name not listed, or an undefined value whose ToString is its number, gives
        /// no separator and the parts run together, as in INV0007.
        /// </summary>
        private static string SeperatorText(AbVoucherSeperator seperator)
        {
            // ToLowerInvariant keeps the match free of the current culture's casing rules.
            switch (seperator.ToString().ToLowerInvariant())
            {
                case "slash": case "forwardslash": return "/";
                case "backslash": return "\\";
                case "hyphen": case "dash": case "minus": return "-";
                case "dot": case "period": return ".";
                case "underscore": return "_";
                case "space": return " ";
                default: return "";
            }
        }
    }

    /// <summary>
    /// Asks for an action on one voucher, identified by vtype and vid, optionally at the time held
    /// in schedule_on.
    /// </summary>
    [DataContract]
    public class AbIVoucherPostInfo
    {
        [DataMember]
        public AbDocumentPostAction post_action;
        [DataMember]
        public string schedule_on = "";
        [DataMember]
        public string vid = "";
        [DataMember]
        public AbMenuMaster vtype;
    }

    [DataContract]
    public class AbJwelleryDiamondDetail
    {
        [DataMember]
        public double carat;
        [DataMember]
        public string certificate_no = "";
        [DataMember]
        public string clarity = "";
        [DataMember]
        public string color = "";
        [DataMember]
        public string cut = "";
        [DataMember]
        public string description = "";
        [DataMember]
        public int nos;
        [DataMember]
        public double purchase_amount;
        [DataMember]
        public double purchase_rate;
        [DataMember]
        public double sales_amount;
        [DataMember]
        public double sales_rate;
        [DataMember]
        public string size = "";
        [DataMember]
        public double weight;
    }

    /// <summary>
    /// One jewellery piece: weights, charges, hallmark, tag, up to three images as URL or base64
    /// text, and its diamond rows. The diamond_total_ fields are held beside diamond_detail; this
    /// class doesn't add the rows up into them.
    /// </summary>
    [DataContract]
    public class AbJwelleryInfo
    {
        [DataMember]
        public double cost;
        [DataMember]
        public List<AbJwelleryDiamondDetail> diamond_detail = new List<AbJwelleryDiamondDetail>();
        [DataMember]
        public double diamond_total_carat;
        [DataMember]
        public int diamond_total_nos;
        [DataMember]
        public double diamond_total_purchase_amount;
        [DataMember]
        public double diamond_total_sales_amount;
        [DataMember]
        public double diamond_total_weight;
        [DataMember]
        public double gross_weight;
        [DataMember]
        public string hallmark = "";
        [DataMember]
        public string image1_base64 = "";
        [DataMember]
        public string image1_url = "";
        [DataMember]
        public string image2_base64 = "";
        [DataMember]
        public string image2_url = "";
        [DataMember]
        public string image3_base64 = "";
        [DataMember]
        public string image3_url = "";
        [DataMember]
        public string item_id = "";
        [DataMember]
        public double making_charges;
        [DataMember]
        public double metal_weight;
        [DataMember]
        public double mrp;
        [DataMember]
        public double other_charges;
        [DataMember]
        public double other_weight;
        [DataMember]
        public double rate;
        [DataMember]
        public string tag_no = "";

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
    }

    /// <summary>
    /// One ledger line. It has no field named amount, so AbVoucherHelper.Amount handles it in its
    /// own branch and counts only the amount_lc of debit lines.
    /// </summary>
    [DataContract]
    public class AbLedgerDetail
    {
        [DataMember]
        public List<AbIAdvancePayment> advance_payment_detail = new List<AbIAdvancePayment>();
        /// <summary>
        /// Not used for the approval amount, which takes amount_lc.
        /// </summary>
        [DataMember]
        public double amount_fc;
        [DataMember]
        public double amount_lc;
        [DataMember]
        // One entry per ledger attribute (1..5): a line made in code sets them by index.
        public List<AbIIDValue> attribute_list = new List<AbIIDValue> { new AbIIDValue(), new AbIIDValue(), new AbIIDValue(), new AbIIDValue(), new AbIIDValue() };
        [DataMember]
        public string bank_date = "";
        [DataMember]
        public AbIIDValue bank_ref = new AbIIDValue();
        [DataMember]
        public string benificiery = "";
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public string currency_code = "";
        /// <summary>
        /// When a voucher's lines are summed, only Debit lines count toward its approval amount.
        /// </summary>
        [DataMember]
        public AbDebitCredit debit_credit;
        [DataMember]
        public string id = "";
        [DataMember]
        public List<AbILedgerInvestmentDetail> investment_detail = new List<AbILedgerInvestmentDetail>();
        [DataMember]
        public AbIIDValue ledger = new AbIIDValue();
        [DataMember]
        public AbILedgerInfo ledger_info = new AbILedgerInfo();
        [DataMember]
        public AbIIDValue on_behalf_of_branch = new AbIIDValue();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public AbPaymentStatus payment_status;
        [DataMember]
        public AbIIDValue pdc_detail = new AbIIDValue();
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public AbIIDValue project_activity = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue site = new AbIIDValue();
        [DataMember]
        public AbITDSInfo tds_info = new AbITDSInfo();
        [DataMember]
        public string tender_no = "";
        [DataMember]
        public AbIIDValue work_order = new AbIIDValue();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
    }

    [DataContract]
    public class ABLinkageForceCloseInfo
    {
        [DataMember]
        public string detail_id = "";
        [DataMember]
        public double qty;
        [DataMember]
        public string vdate = "";
        [DataMember]
        public string vid = "";
        [DataMember]
        public string vno = "";
    }

    [DataContract]
    public class ABLinkageInput
    {
        [DataMember]
        public AbMenuMaster current_vtype;
        [DataMember]
        public string location_id = "";
        [DataMember]
        public AbMenuMaster parent_document;
        [DataMember]
        public string party_id = "";
        [DataMember]
        public string process_id = "";
        [DataMember]
        public string project_activity_id = "";
        [DataMember]
        public string project_id = "";
        [DataMember]
        public string site_id = "";
        [DataMember]
        public string to_location_id = "";
        [DataMember]
        public string to_warehouse_id = "";
        [DataMember]
        public string voucher_date = "";
        [DataMember]
        public string voucher_id = "";
        [DataMember]
        public string warehouse_id = "";
        [DataMember]
        public string work_order_id = "";
    }

    /// <summary>
    /// Points a line at the document row it comes from. vtype is a plain int here, unlike the
    /// AbMenuMaster vtype fields elsewhere. AbItemDetail.parent holds one.
    /// </summary>
    [DataContract]
    public class AbLinkageRow
    {
        [DataMember]
        public string bom_detail_id = "";
        [DataMember]
        public string date = "";
        [DataMember]
        public string detail_id = "";
        [DataMember]
        public string ref_date = "";
        [DataMember]
        public string ref_no = "";
        [DataMember]
        public string vid = "";
        [DataMember]
        public string vno = "";
        [DataMember]
        public int vtype;
    }

    /// <summary>
    /// A status change for a POS order, with courier, team and docket references. status is an int,
    /// while AbOrderStatus uses the POSOrderStatus enum.
    /// </summary>
    [DataContract]
    public class AbManagePOSOrderStatus
    {
        [DataMember]
        public string courier_company_id = "";
        [DataMember]
        public string delivery_team_id = "";
        [DataMember]
        public string docket_no = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string remark = "";
        [DataMember]
        public int status;
    }

    /// <summary>
    /// Gold and silver rates effective from a date. Unlike the voucher classes, it runs its own
    /// IsValid instead of AbVoucherHelper's.
    /// </summary>
    [DataContract]
    public class AbMetalRate
    {
        [DataMember]
        public string effective_from = "";
        [DataMember]
        public double gold_rate;
        [DataMember]
        public string id = "";
        [DataMember]
        public double silver_rate;

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete)
        {
            // A delete is checked on id alone; the rates and date don't matter.
            if (is_delete) return AbValidateData.IsValidGUID(id) ? AbDataClassHelper.Valid() : AbDataClassHelper.Invalid("id");
            // A save needs effective_from to be a date; this class has no vdate.
            if (!AbDataClassHelper.IsDate(effective_from)) return AbDataClassHelper.Invalid("effective_from");
            // NaN is tested separately because NaN < 0 is false and would pass the sign check.
            if (gold_rate < 0 || silver_rate < 0 || double.IsNaN(gold_rate) || double.IsNaN(silver_rate)) return AbDataClassHelper.Invalid("rates cannot be negative");
            // At least one rate must be set: gold 0 with silver 0 fails, and gold 5200 with silver
            // 0 passes.
            if (gold_rate == 0 && silver_rate == 0) return AbDataClassHelper.Invalid("gold_rate or silver_rate");
            return AbDataClassHelper.Valid();
        }
    }

    /// <summary>
    /// Left and right eye values kept as text, so no numeric range or format is enforced on them
    /// here.
    /// </summary>
    [DataContract]
    public class AbOpticalInfo
    {
        [DataMember]
        public string item_id = "";
        [DataMember]
        public string left_add = "";
        [DataMember]
        public string left_axis = "";
        [DataMember]
        public string left_cva = "";
        [DataMember]
        public string left_cyl = "";
        [DataMember]
        public string left_prism = "";
        [DataMember]
        public string left_sph = "";
        [DataMember]
        public string left_ucva = "";
        [DataMember]
        public string right_add = "";
        [DataMember]
        public string right_axis = "";
        [DataMember]
        public string right_cva = "";
        [DataMember]
        public string right_cyl = "";
        [DataMember]
        public string right_prism = "";
        [DataMember]
        public string right_sph = "";
        [DataMember]
        public string right_ucva = "";
    }

    /// <summary>
    /// A sales or purchase order. It declares no top-level amount (advance_amount isn't one of the
    /// names looked for), so the approval amount is the sum of the item_detail amounts. party,
    /// salesman, project, location and category are read; agent isn't, and there's no warehouse
    /// field. gst_type and tax_style are plain ints here.
    /// </summary>
    [DataContract]
    public class AbOrder : IABAPIClasses
    {
        [DataMember]
        public double advance_amount;
        [DataMember]
        public AbIIDValue advance_gl = new AbIIDValue();
        [DataMember]
        public AbIIDValue agent = new AbIIDValue();
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public string billing_address = "";
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double conversion_rate;
        [DataMember]
        public string currency_code = "";
        [DataMember]
        public string delivery_date = "";
        [DataMember]
        public AbIDocumentBillingCharges document_billing_charges = new AbIDocumentBillingCharges();
        [DataMember]
        public AbIDocumentExtin document_extin = new AbIDocumentExtin();
        [DataMember]
        public int gst_type;
        [DataMember]
        public string id = "";
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string location_state_id = "";
        [DataMember]
        public AbILogistic logistic = new AbILogistic();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string party_contact_person = "";
        [DataMember]
        public string party_email = "";
        [DataMember]
        public string party_gst_no = "";
        [DataMember]
        public AbIPartyRateInfo party_rate_info = new AbIPartyRateInfo();
        [DataMember]
        public string party_state_id = "";
        [DataMember]
        public AbIIDValue payment_stage = new AbIIDValue();
        [DataMember]
        public AbIIDValue payment_term = new AbIIDValue();
        [DataMember]
        public AbIIDValue progress_milestone = new AbIIDValue();
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public string ref_date = "";
        [DataMember]
        public string ref_no = "";
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public string shipping_address = "";
        [DataMember]
        public AbIIDValue shipping_address_master = new AbIIDValue();
        [DataMember]
        public int tax_style;
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// Pairs an order id with a POSOrderStatus value.
    /// </summary>
    [DataContract]
    public class AbOrderStatus
    {
        [DataMember]
        public string order_id = "";
        [DataMember]
        public POSOrderStatus status;
    }

    /// <summary>
    /// Brand-wise charges per party from an effective date. The rows are held both as detail and as
    /// the detail_json string, and neither is derived from the other in this class.
    /// </summary>
    [DataContract]
    public class AbPartyBrandwiseChargesMaster
    {
        [DataMember]
        public string description = "";
        [DataMember]
        public List<AbPartyBrandwiseChargesMasterDetail> detail = new List<AbPartyBrandwiseChargesMasterDetail>();
        [DataMember]
        public string detail_json = "";
        [DataMember]
        public string effective_from = "";
        [DataMember]
        public string master_id = "";
        [DataMember]
        public int master_type;
    }

    [DataContract]
    public class AbPartyBrandwiseChargesMasterDetail
    {
        [DataMember]
        public string brand_id = "";
        [DataMember]
        public double misc1_item;
        [DataMember]
        public double misc2_item;
        [DataMember]
        public double misc3_item;
        [DataMember]
        public string party_id = "";
    }

    [DataContract]
    public class AbPartywiseChargesMaster
    {
        [DataMember]
        public string description = "";
        [DataMember]
        public List<AbPartywiseChargesMasterDetail> detail = new List<AbPartywiseChargesMasterDetail>();
        [DataMember]
        public string effective_from = "";
        [DataMember]
        public string master_id = "";
    }

    [DataContract]
    public class AbPartywiseChargesMasterDetail
    {
        [DataMember]
        public double misc1_doc;
        [DataMember]
        public double misc1_item;
        [DataMember]
        public double misc2_doc;
        [DataMember]
        public double misc2_item;
        [DataMember]
        public double misc3_doc;
        [DataMember]
        public double misc3_item;
        [DataMember]
        public string party_id = "";
    }

    [DataContract]
    public class AbPaymentDunes
    {
        [DataMember]
        public string bill_date = "";
        [DataMember]
        public string bill_id = "";
        [DataMember]
        public string bill_no = "";
        [DataMember]
        public string cheque_no = "";
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string ref_date = "";
        [DataMember]
        public string ref_no = "";
        [DataMember]
        public double settle_now;
    }

    /// <summary>
    /// New payment status for one transaction. ChequeNo keeps its capitalised name on the wire,
    /// because DataMember uses the field name.
    /// </summary>
    [DataContract]
    public class AbPaymentStatusUpdateInfo
    {
        [DataMember]
        public string ChequeNo = "";
        [DataMember]
        public AbPaymentStatus payment_status;
        [DataMember]
        public string transaction_id = "";
    }

    /// <summary>
    /// A physical stock count. It declares no id (master_id), no vdate (as_on) and no location
    /// field (location_id), so the helper's save check passes unchanged and the summary gets empty
    /// vid, vdate and location_id. Its detail rows have no amount field, so the approval amount is
    /// 0.
    /// </summary>
    [DataContract]
    public class AbPhysicalStockTaking : IABAPIClasses
    {
        [DataMember]
        public string as_on = "";
        [DataMember]
        public string description = "";
        [DataMember]
        public List<AbPhysicalStockTakingDetail> detail = new List<AbPhysicalStockTakingDetail>();
        [DataMember]
        public string location_id = "";
        [DataMember]
        public string master_id = "";
        [DataMember]
        public string warehouse_id = "";

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public class AbPhysicalStockTakingDetail
    {
        [DataMember]
        public double gpack_qty;
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        [DataMember]
        public double pack_qty;
        [DataMember]
        public double qty;
        [DataMember]
        public string serial_no = "";
        [DataMember]
        public AbIIDValue sub_item = new AbIIDValue();
    }

    [DataContract]
    public class ABPickPack
    {
        [DataMember]
        public string email = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public bool inactive;
        [DataMember]
        public double lot_qty;
        [DataMember]
        public List<ABPickPackDetail> lst_detail = new List<ABPickPackDetail>();
        [DataMember]
        public string name = "";
        [DataMember]
        public string party_id = "";
        [DataMember]
        public string phone_no = "";
    }

    [DataContract]
    public class ABPickPackDetail
    {
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        [DataMember]
        public double pack_qty;
        [DataMember]
        public bool pack_unit_applicable;
        [DataMember]
        public double qty;
        [DataMember]
        public double stock_vs_pack;
        [DataMember]
        public AbIIDValue sub_item = new AbIIDValue();
        [DataMember]
        public bool sub_item_applicable;
    }

    [DataContract]
    public class AbPOSInvForDispatchBatchDetail
    {
        [DataMember]
        public string batch_no = "";
        [DataMember]
        public int batch_num;
        [DataMember]
        public string batch_prefix = "";
        [DataMember]
        public string detail_id = "";
        [DataMember]
        public string dispatch_date = "";
        [DataMember]
        public bool is_dispatch;
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        [DataMember]
        public string lr_no = "";
        [DataMember]
        public double qty;
        [DataMember]
        public string remark = "";
        [DataMember]
        public string shipping_address = "";
        [DataMember]
        public string shipping_city = "";
        [DataMember]
        public string shipping_name = "";
        [DataMember]
        public string shipping_phone = "";
        [DataMember]
        public string shipping_state = "";
        [DataMember]
        public AbIIDValue transporter = new AbIIDValue();
        [DataMember]
        public string vid = "";
    }

    [DataContract]
    public class AbProcessIssueRequestChildItemInfo
    {
        [DataMember]
        public AbIIDValue child_item = new AbIIDValue();
        [DataMember]
        public double produced_now;
        [DataMember]
        public double qty;
    }

    /// <summary>
    /// cashew_detail has no initializer, so unlike most members it is null until set; anything
    /// reading it must allow for that.
    /// </summary>
    [DataContract]
    public class AbProductionExtraDetail
    {
        [DataMember]
        public AbCashewProductionDetail cashew_detail;
    }

    [DataContract]
    public class ABPromotionInput
    {
        [DataMember]
        public string counter_id = "";
        [DataMember]
        public List<ABPromotionInputDetail> detail = new List<ABPromotionInputDetail>();
        [DataMember]
        public string vdate = "";
    }

    [DataContract]
    public class ABPromotionInputDetail
    {
        [DataMember]
        public string item_id = "";
        [DataMember]
        public double item_value;
        [DataMember]
        public double promo_discount_qty;
        [DataMember]
        public double promo_discount_value;
        [DataMember]
        public string promotion_id = "";
        [DataMember]
        public string promotion_name = "";
        [DataMember]
        public double qty;
        [DataMember]
        public double taxable;
    }

    [DataContract]
    public class AbRateMaster
    {
        [DataMember]
        public string brand_id = "";
        [DataMember]
        public string description = "";
        [DataMember]
        public string effective_from = "";
        [DataMember]
        public string location_id = "";
        [DataMember]
        public string master_id = "";
        [DataMember]
        public string price_category_id = "";
        [DataMember]
        public List<AbRateMasterDetail> rate_detail = new List<AbRateMasterDetail>();
    }

    /// <summary>
    /// Rates of one item or sub-item in a rate master, with three misc charges, each carrying a
    /// value, a slab list and an options list.
    /// </summary>
    [DataContract]
    public class AbRateMasterDetail
    {
        [DataMember]
        public double dealer_rate;
        [DataMember]
        public string item_id = "";
        [DataMember]
        public double min_rate;
        [DataMember]
        public double misc1;
        [DataMember]
        public List<AbSlabInfo> misc1_options = new List<AbSlabInfo>();
        [DataMember]
        public List<AbSlabInfo> misc1_slab = new List<AbSlabInfo>();
        [DataMember]
        public double misc2;
        [DataMember]
        public List<AbSlabInfo> misc2_options = new List<AbSlabInfo>();
        [DataMember]
        public List<AbSlabInfo> misc2_slab = new List<AbSlabInfo>();
        [DataMember]
        public double misc3;
        [DataMember]
        public List<AbSlabInfo> misc3_options = new List<AbSlabInfo>();
        [DataMember]
        public List<AbSlabInfo> misc3_slab = new List<AbSlabInfo>();
        [DataMember]
        public double mrp;
        [DataMember]
        public double rate;
        [DataMember]
        public string subitem_id = "";
        [DataMember]
        public double wholesale_rate;

        /// <summary>
        /// Cleans the row through AbDataClassHelper.Clean; the row has no id to fill.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
    }

    [DataContract]
    public class AbReturnBarcodeInput
    {
        [DataMember]
        public string barcode = "";
        [DataMember]
        public string item_id = "";
        [DataMember]
        public string party_id = "";
        [DataMember]
        public AbMenuMaster vtype;
    }

    /// <summary>
    /// Upper-case field names are also the serialized member names, since DataMember takes the
    /// field name when none is given.
    /// </summary>
    [DataContract]
    public class AbTallyLedgerDetail
    {
        [DataMember]
        public double AMOUNT;
        [DataMember]
        public string LEDGERNAME = "";
        [DataMember]
        public string PARENT = "";
    }

    [DataContract]
    public class AbUpdateBarcodeRate
    {
        [DataMember]
        public string attrib_id_1 = "";
        [DataMember]
        public string attrib_id_2 = "";
        [DataMember]
        public string attrib_id_3 = "";
        [DataMember]
        public string attrib_id_4 = "";
        [DataMember]
        public string attrib_id_5 = "";
        [DataMember]
        public string barcode = "";
        [DataMember]
        public string item_id = "";
        [DataMember]
        public double new_sales_rate;
        [DataMember]
        public double sales_rate;
    }

    [DataContract]
    public class AbWithholdTaxCertificateUpdate
    {
        [DataMember]
        public string bill_id = "";
        [DataMember]
        public double certificate_amount;
        [DataMember]
        public string certificate_date = "";
        [DataMember]
        public string certificate_no = "";
        [DataMember]
        public string receipt_date = "";
        [DataMember]
        public string receipt_id = "";
    }

    [DataContract]
    public class FixBarcodeInfo
    {
        [DataMember]
        public int qty;
        [DataMember]
        public string value = "";
    }

    [DataContract]
    public class RentalItemBookingDateInfo
    {
        [DataMember]
        public string delivery_date = "";
        [DataMember]
        public List<RentalItemBookingDetail> event_list = new List<RentalItemBookingDetail>();
    }

    [DataContract]
    public class RentalItemBookingDetail
    {
        [DataMember]
        public string Location = "";
        [DataMember]
        public int ZoomType;
        [DataMember]
        public string attribute1_name = "";
        [DataMember]
        public string delivery_date = "";
        [DataMember]
        public string group_name = "";
        [DataMember]
        public string item_name = "";
        [DataMember]
        public string party_name = "";
        [DataMember]
        public string vdate = "";
        [DataMember]
        public string voucher_id = "";
    }

    [DataContract]
    public class RentalItemBookingInfo
    {
        [DataMember]
        public List<RentalItemBookingDateInfo> delivery_date_list = new List<RentalItemBookingDateInfo>();
        [DataMember]
        public string group_name = "";
    }

    /// <summary>Party and balance details shown with a POS order.</summary>
    [DataContract]
    public class AbIPOSOrderMiscInfo
    {
        [DataMember]
        public double balance;
        [DataMember]
        public double bill_qty;
        [DataMember]
        public string pos_party_city = "";
        [DataMember]
        public string pos_party_phone = "";
        [DataMember]
        public string pos_party_state = "";
    }

    /// <summary>
    /// What the voucher classes share for IABAPIClasses: the check of a voucher before it is
    /// saved or deleted, and the summary the approval rules read (FABAuthorization).
    /// Fields are found by their names (id, vdate, voucher_number, location, party, ...).
    /// </summary>
    internal static class AbVoucherHelper
    {
        /// <summary>
        /// Looks up a public field of the runtime type by its exact, case-sensitive name. A missing
        /// field, or a property of that name, gives null rather than an error. That lets the same
        /// helper work on classes that lack a member.
        /// </summary>
        private static object Field(object data, string name)
        {
            System.Reflection.FieldInfo f = data.GetType().GetField(name);
            return f == null ? null : f.GetValue(data);
        }

        /// <summary>
        /// An AbIIDValue field gives its id, or an empty string when the id is null. A string field
        /// gives itself, and anything else, a missing field included, gives an empty string.
        /// </summary>
        private static string Id(object data, string name)
        {
            object v = Field(data, name);
            if (v is AbIIDValue) return ((AbIIDValue)v).id ?? "";
            return v as string ?? "";
        }

        /// <summary>
        /// Works in two passes. The first returns a double field named amount, net_amount,
        /// bill_amount or total_amount, in that order. Only when none exists are the rows of
        /// item_detail, ledger_detail and detail summed.
        /// </summary>
        private static double Amount(object data)
        {
            foreach (string name in new[] { "amount", "net_amount", "bill_amount", "total_amount" })
            {
                object v = Field(data, name);
                // A zero amount still ends the search here, so a class with an amount field never
                // has its lines totalled.
                if (v is double) return (double)v;
            }
            double total = 0;
            foreach (string name in new[] { "item_detail", "ledger_detail", "detail" })
            {
                // Any enumerable field with these names is walked; a missing field or a null list
                // is skipped.
                System.Collections.IEnumerable rows = Field(data, name) as System.Collections.IEnumerable;
                if (rows == null) continue;
                foreach (object row in rows)
                {
                    // A row with a double field named amount adds that value, which covers
                    // AbItemDetail, AbIPDCDetail and AbIPOSTenderSettlementDetail rows. Null rows
                    // add nothing.
                    if (row != null && Field(row, "amount") is double) total += (double)Field(row, "amount");
                    // A ledger line: the voucher's amount is what its debit lines take.
                    else if (row is AbLedgerDetail && ((AbLedgerDetail)row).debit_credit == AbDebitCredit.Debit) total += ((AbLedgerDetail)row).amount_lc;
                }
            }
            return total;
        }

        /// <summary>
        /// A delete needs the voucher id; a save needs a voucher date and, where the voucher
        /// has item lines, at least one line with an item and a quantity.
        /// </summary>
        internal static ABServiceRetObject IsValid(object data, AbMenuMaster vtype, bool is_delete)
        {
            if (is_delete)
                return AbValidateData.IsValidGUID(Id(data, "id")) ? AbDataClassHelper.Valid() : AbDataClassHelper.Invalid("id");
            // vdate is checked only when the class has a string field with that name. Classes
            // without one, or with dated or as_on instead, skip the check.
            string vdate = Field(data, "vdate") as string;
            if (vdate != null && !AbDataClassHelper.IsDate(vdate)) return AbDataClassHelper.Invalid("vdate");
            // Only a List<AbItemDetail> named item_detail triggers the line checks. ledger_detail,
            // detail and payment_detail lines are not checked here.
            List<AbItemDetail> lines = Field(data, "item_detail") as List<AbItemDetail>;
            if (lines != null)
            {
                // An empty list is refused outright, so a voucher that has item_detail can't be
                // saved without a line.
                if (lines.Count == 0) return AbDataClassHelper.Invalid("item_detail (no line)");
                foreach (AbItemDetail line in lines)
                {
                    // A null line or null item fails the same way as an item whose id isn't a
                    // GUID.
                    if (line == null || line.item == null || !AbValidateData.IsValidGUID(line.item.id)) return AbDataClassHelper.Invalid("item_detail.item");
                    // A line passes when any one of qty, free_qty or amount is nonzero. So a
                    // free-only line (qty 0, free_qty 2) or a value-only line (amount 50) is
                    // accepted. The message names the item by item.name.
                    if (line.qty == 0 && line.free_qty == 0 && line.amount == 0) return AbDataClassHelper.Invalid("item_detail.qty of " + line.item.name);
                }
            }
            return AbDataClassHelper.Valid();
        }

        internal static AbIVoucherApprovalInfo GetVoucherDetail(object data, AbMenuMaster vtype)
        {
            AbIVoucherApprovalInfo info = new AbIVoucherApprovalInfo();
            // Each value is read by field name. A class without the field gets an empty string or
            // 0, so one method serves every voucher shape.
            info.vtype = vtype;
            info.vid = Id(data, "id");
            info.vdate = Field(data, "vdate") as string ?? "";
            AbIVoucherNumbering number = Field(data, "voucher_number") as AbIVoucherNumbering;
            info.vno = number == null ? "" : number.vno;
            info.amount = Amount(data);
            info.location_id = Id(data, "location");
            info.party_id = Id(data, "party");
            info.salesman_id = Id(data, "salesman");
            info.document_category_id = Id(data, "category");
            info.project_id = Id(data, "project");
            info.warehouse_id = Id(data, "warehouse");
            info.employee_id = Id(data, "employee");
            List<AbItemDetail> lines = Field(data, "item_detail") as List<AbItemDetail>;
            // Skips null lines and lines whose item id isn't a GUID; the first remaining line
            // gives item_id, and later items are ignored.
            AbItemDetail first = lines == null ? null : lines.FirstOrDefault(l => l != null && l.item != null && AbValidateData.IsValidGUID(l.item.id));
            if (first != null) info.item_id = first.item.id;
            // party is used whenever the field holds an AbIIDValue. employee is the fallback only
            // when it doesn't, for example when the class has no party field.
            AbIIDValue party = Field(data, "party") as AbIIDValue ?? Field(data, "employee") as AbIIDValue;
            string remark = Field(data, "remark") as string ?? "";
            // Party name North Store and remark urgent give "North Store urgent". With no party it
            // is just the remark, and with neither it is empty. The text is then passed through
            // ABConvert.LeftString with 200.
            info.voucher_detail = ABConvert.LeftString(((party == null ? "" : party.name) + " " + remark).Trim(), 200);
            return info;
        }
    }

    /// <summary>Cashew figures of a production line: nut count, moisture of the raw nuts and out-turns.</summary>
    [DataContract]
    public class AbCashewProductionDetail
    {
        [DataMember]
        public int nut_count;
        [DataMember]
        public double rcn_moisture;
        [DataMember]
        public double rbs_out_turn;
        [DataMember]
        public double projected_out_turn;
    }
}
