/*
 * Represents one row of import data: shared header members such as branch, category, numbering,
 * currency_code and conv_rate, then a single detail_ entry with ledger, party, debit_credit,
 * paired fc and lc amounts, bank values and optional tds values. Every member is text held exactly
 * as received, and null when absent from the input.
 */
using System;
using System.Runtime.Serialization;

namespace ABServer
{
    /// <summary>
    /// The contract name and namespace default to the class name and the CLR namespace ABServer, so
    /// both are part of what a sender must match.
    /// </summary>
    [DataContract]
    public class AbIJournalVoucherImport
    {
        /// <summary>
        /// Deserialization through DataContract serializers skips this constructor, so it cannot
        /// give members defaults.
        /// </summary>
        public AbIJournalVoucherImport()
        {
        }

        [DataMember]
        public String branch { get; set; }

        [DataMember]
        public String category { get; set; }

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

        [DataMember]
        public String detail_sequence { get; set; }

        [DataMember]
        public String detail_ledger { get; set; }

        [DataMember]
        public String detail_party { get; set; }

        [DataMember]
        public String detail_debit_credit { get; set; }

        /// <summary>
        /// detail_amount_fc and detail_amount_lc are independent strings; nothing here ties them
        /// together through conv_rate, so with a conv_rate of "2", an fc of "100" and an lc of
        /// "150" are both stored unchanged.
        /// </summary>
        [DataMember]
        public String detail_amount_fc { get; set; }

        [DataMember]
        public String detail_amount_lc { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_remark { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_tender_no { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_bank { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_on_behalf_of_branch { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_bank_date { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_benificiery { get; set; }

        /// <summary>
        /// All five tds members are optional, so a line without tax values deserializes with these
        /// left null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String detail_tds_section { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_tds_ledger { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_tds_gross_amount { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_tds_rate { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_tds_amount { get; set; }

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

        /// <summary>
        /// tally_id is declared after the detail members, but declaration order does not set the
        /// wire order, which follows alphabetical member names.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String tally_id { get; set; }
    }
}
