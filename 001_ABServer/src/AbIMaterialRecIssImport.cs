/*
 * Holds one row of item-line import data. The header part has company_id, branch, party,
 * warehouse, category, the numbering members, narration, tally_id and the udf and ledger_attribute
 * slots. After it come the detail_ members of one line, covering units, quantities, rates, batch
 * values and serial_detail. Every property is a string kept as received, so numbers and dates are
 * not parsed. Members missing from the input remain null, since the class sets no defaults.
 */
using System;
using System.Runtime.Serialization;

namespace ABServer
{

    /// <summary>
    /// Every member is optional to the serializer, so input carrying only a few fields still
    /// produces an object; checking that the needed ones are present falls to whoever reads it.
    /// </summary>
    [DataContract]
    public class AbIMaterialRecIssImport
    {
        /// <summary>
        /// Contract deserializers create instances without running this constructor.
        /// </summary>
        public AbIMaterialRecIssImport()
        {
        }

        /// <summary>
        /// company_id is marked optional and branch below is unmarked, yet both end up optional,
        /// because DataMember's IsRequired defaults to false.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String company_id { get; set; }

        [DataMember]
        public String branch { get; set; }

        [DataMember(IsRequired = false)]
        public String party { get; set; }

        [DataMember]
        public String warehouse { get; set; }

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

        [DataMember(IsRequired = false)]
        public String tally_id { get; set; }

        /// <summary>
        /// The udf and ledger_attribute slots come in fixed runs of five; a sixth needs a new
        /// property, and its name becomes a new wire name.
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
        /// detail_qty and detail_pack_qty are separate strings and neither is derived from the
        /// other, so a qty of "12" with a pack_qty of "1" is stored unchanged.
        /// </summary>
        [DataMember]
        public String detail_qty { get; set; }

        [DataMember]
        public String detail_pack_unit { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_grand_pack_unit { get; set; }

        [DataMember]
        public String detail_pack_qty { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_batch_sale_rate { get; set; }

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

        [DataMember]
        public String detail_posting_gl { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_remark { get; set; }

        /// <summary>
        /// detail_receipt_issue is free text; the class enforces no set of allowed values.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String detail_receipt_issue { get; set; }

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

        [DataMember(IsRequired = false)]
        public String detail_expiry_date { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_manufacturing_date { get; set; }

        /// <summary>
        /// serial_detail lacks the detail_ prefix of its neighbours, and since names are not
        /// overridden its wire name is exactly serial_detail.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String serial_detail { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_line_level_barcode { get; set; }

        /// <summary>
        /// detail_sales_rate and detail_batch_sale_rate above are distinct members with distinct
        /// wire names, both optional strings.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String detail_sales_rate { get; set; }
    }
}
