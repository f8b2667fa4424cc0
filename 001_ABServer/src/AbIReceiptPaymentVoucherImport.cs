/*
 * Holds one row of import data. Its header members include tender_posting_type, voucher_type,
 * cash_bank, numbering, currency and ref_no, and it has one detail_ entry with ledger, party, fc
 * and lc amounts, debit_credit, bank values and attribute slots. Every member is a string kept as
 * received and null when missing.
 */
using System;
using System.Runtime.Serialization;

namespace ABServer
{
    /// <summary>
    /// Contract name and namespace are taken from the class name and ABServer, so a rename changes
    /// the shape senders must use.
    /// </summary>
    [DataContract]
    public class AbIReceiptPaymentVoucherImport
    {
        /// <summary>
        /// DataContract deserialization does not call this constructor, so it cannot set defaults
        /// for incoming objects.
        /// </summary>
        public AbIReceiptPaymentVoucherImport()
        {
        }

        [DataMember]
        public String branch { get; set; }

        [DataMember]
        public String category { get; set; }

        [DataMember]
        public String tender_posting_type { get; set; }

        [DataMember]
        public String voucher_type { get; set; }

        [DataMember]
        public String cash_bank { get; set; }

        [DataMember]
        public String prefix { get; set; }

        [DataMember]
        public String num { get; set; }

        [DataMember]
        public String suffix { get; set; }

        [DataMember]
        public String vno { get; set; }

        [DataMember]
        public String vdate { get; set; }

        [DataMember]
        public String currency_code { get; set; }

        [DataMember]
        public String conv_rate { get; set; }

        [DataMember(IsRequired = false)]
        public String narration { get; set; }

        [DataMember(IsRequired = false)]
        public String ref_no { get; set; }

        [DataMember]
        public String detail_sequence { get; set; }

        [DataMember]
        public String detail_ledger { get; set; }

        [DataMember]
        public String detail_party { get; set; }

        /// <summary>
        /// detail_amount_fc and detail_amount_lc are independent, and conv_rate is not applied to
        /// either, so "100" and "8300" are stored as given whatever conv_rate holds.
        /// </summary>
        [DataMember]
        public String detail_amount_fc { get; set; }

        [DataMember]
        public String detail_amount_lc { get; set; }

        /// <summary>
        /// detail_debit_credit is free text, and the class enforces no allowed values.
        /// </summary>
        [DataMember]
        public String detail_debit_credit { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_remark { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_tender_no { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_bank { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_bank_date { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_benificiery { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_on_behalf_of_branch { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_attribute1 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_attribute2 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_attribute3 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_attribute4 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_attribute5 { get; set; }
    }
}
