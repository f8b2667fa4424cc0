/*
 * Carries one row of import data: header members such as branch, party and category, five udf and
 * five ledger_attribute slots, optional process values, and the detail_ members of one item line.
 * All of them are strings left exactly as received. The class does no validation, so neither
 * presence nor format is checked here. Only one set of detail_ members exists per object, so input
 * with several lines arrives as several objects.
 */
using System;
using System.Runtime.Serialization;

namespace ABServer
{
    /// <summary>
    /// No DataMember sets a Name, so each property name is also its wire name, and the snake_case
    /// spellings here are part of the contract.
    /// </summary>
    [DataContract]
    public class AbIJobworkImport
    {
        /// <summary>
        /// Contract deserializers bypass this constructor, so fields would not be initialised by
        /// code placed here.
        /// </summary>
        public AbIJobworkImport()
        {
        }

        [DataMember]
        public String branch { get; set; }

        [DataMember]
        public String warehouse { get; set; }

        [DataMember]
        public String party { get; set; }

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

        [DataMember(IsRequired = false)]
        public String narration { get; set; }

        /// <summary>
        /// The udf1 to udf5 slots are free text whose meaning this class does not fix; when omitted
        /// they arrive as null, not as empty strings.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String udf1 { get; set; }

        [DataMember(IsRequired = false)]
        public String udf2 { get; set; }

        [DataMember(IsRequired = false)]
        public String udf3 { get; set; }

        [DataMember(IsRequired = false)]
        public String udf4 { get; set; }

        [DataMember(IsRequired = false)]
        public String udf5 { get; set; }

        [DataMember(IsRequired = false)]
        public String ledger_attribute1 { get; set; }

        [DataMember(IsRequired = false)]
        public String ledger_attribute2 { get; set; }

        [DataMember(IsRequired = false)]
        public String ledger_attribute3 { get; set; }

        [DataMember(IsRequired = false)]
        public String ledger_attribute4 { get; set; }

        [DataMember(IsRequired = false)]
        public String ledger_attribute5 { get; set; }

        [DataMember(IsRequired = false)]
        public String process { get; set; }

        [DataMember(IsRequired = false)]
        public String process_rate { get; set; }

        /// <summary>
        /// detail_sequence is text, so "10" sorts before "9" when compared as a string; numeric
        /// ordering needs the value converted first.
        /// </summary>
        [DataMember]
        public String detail_sequence { get; set; }

        [DataMember]
        public String detail_item { get; set; }

        [DataMember]
        public String detail_sub_item { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_print_description { get; set; }

        [DataMember]
        public String detail_unit { get; set; }

        /// <summary>
        /// A quantity such as "2.500" is kept character for character; decimal separators and
        /// culture rules only matter where the text is turned into a number.
        /// </summary>
        [DataMember]
        public String detail_qty { get; set; }

        [DataMember]
        public String detail_pack_unit { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_grand_pack_unit { get; set; }

        [DataMember]
        public String detail_pack_qty { get; set; }

        [DataMember]
        public String detail_rate { get; set; }

        [DataMember]
        public String detail_amount { get; set; }

        [DataMember]
        public String detail_effective_rate { get; set; }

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
        /// With no Order on any member, DataContractSerializer writes members alphabetically rather
        /// than in declaration order, and its XML reader expects that same order, so elements sent
        /// out of order can go unread.
        /// </summary>
        [DataMember]
        public String detail_posting_gl { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_remark { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_mrp { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_item_master_udf1 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_item_master_udf2 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_item_master_udf3 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_item_master_udf4 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_item_master_udf5 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_batch_no { get; set; }

        /// <summary>
        /// The three date-like members at the end are optional strings with no format imposed, so
        /// any text, including an empty string, is accepted as is.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String detail_expiry_date { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_manufacturing_date { get; set; }
    }
}
