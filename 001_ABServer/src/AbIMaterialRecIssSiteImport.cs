/*
 * Holds one row of item-line import data whose header adds project, work_order, site and
 * project_activity to the branch, party, warehouse, category and numbering members, followed by
 * the detail_ members of one line. Every property is a string taken as received, with no parsing
 * of quantities, rates or dates, and any member the input omits is null. A document with several
 * lines becomes several objects, each repeating whatever header values it needs.
 */
using System;
using System.Runtime.Serialization;

namespace ABServer
{
    /// <summary>
    /// The contract name and namespace come from the class name and ABServer, so renaming or moving
    /// the class breaks callers that send the current names.
    /// </summary>
    [DataContract]
    public class AbIMaterialRecIssSiteImport
    {
        /// <summary>
        /// DataContract deserialization bypasses constructors, so default values for incoming data
        /// cannot be set here.
        /// </summary>
        public AbIMaterialRecIssSiteImport()
        {
        }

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

        /// <summary>
        /// project, work_order, site and project_activity are unmarked DataMember entries, which
        /// still leaves them optional, since IsRequired defaults to false.
        /// </summary>
        [DataMember]
        public String project { get; set; }

        [DataMember]
        public String work_order { get; set; }

        [DataMember]
        public String site { get; set; }

        [DataMember]
        public String project_activity { get; set; }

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
        /// tally_id is optional text stored as sent, with no format applied.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String tally_id { get; set; }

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
        /// Quantities stay text, so "1,000" and "1000" are different values to this class and are
        /// passed on exactly as received.
        /// </summary>
        [DataMember]
        public String detail_qty { get; set; }

        [DataMember]
        public String detail_pack_unit { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_grand_pack_unit { get; set; }

        [DataMember]
        public String detail_pack_qty { get; set; }

        /// <summary>
        /// detail_batch_sale_rate, detail_rate, detail_effective_rate and detail_sales_rate are
        /// four independent strings, and none is computed from another here.
        /// </summary>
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
        /// detail_receipt_issue is optional, and its value is not checked.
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
        /// Unlike the members near it, serial_detail has no detail_ prefix, and that exact name is
        /// what the serializer matches.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String serial_detail { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_line_level_barcode { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_sales_rate { get; set; }
    }
}
