/*
 * Holds one row of item-line import data whose header adds optional production values to the usual
 * members: production_floor, finish_item, bom and finish_qty. Each object carries those header
 * strings next to one line of detail_ members, so a header that covers several lines travels by
 * being set on each of those objects. All members are text, unparsed, and null when missing.
 */
using System;
using System.Runtime.Serialization;

namespace ABServer
{
    /// <summary>
    /// No Order is set, so DataContractSerializer emits these members alphabetically rather than
    /// grouped as header then detail the way they are declared.
    /// </summary>
    [DataContract]
    public class AbIMaterialRecIssProdImport
    {
        /// <summary>
        /// This constructor is not run when a DataContract serializer creates an instance from
        /// input.
        /// </summary>
        public AbIMaterialRecIssProdImport()
        {
        }

        [DataMember(IsRequired = false)]
        public String company_id { get; set; }

        [DataMember]
        public String branch { get; set; }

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

        //header fields
        [DataMember(IsRequired = false)]
        public String production_floor { get; set; }

        /// <summary>
        /// finish_item, bom and finish_qty are all optional, so a record without production values
        /// still deserializes, with them null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String finish_item { get; set; }

        [DataMember(IsRequired = false)]    
        public String bom { get; set; }

        /// <summary>
        /// finish_qty is text; a value such as "25" is not compared with any detail_qty here.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String finish_qty { get; set; }

       
        //detail fields

        [DataMember]
        public String detail_sequence { get; set; }

        /// <summary>
        /// detail_item and detail_sub_item are separate strings; this class checks no link between
        /// them.
        /// </summary>
        [DataMember]
        public String detail_item { get; set; }

        [DataMember]
        public String detail_sub_item { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_print_description { get; set; }

        [DataMember]
        public String detail_unit { get; set; }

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

        [DataMember]
        public String detail_posting_gl { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_remark { get; set; }

        /// <summary>
        /// detail_receipt_issue is an optional string, and the class enforces no set of allowed
        /// values.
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
        /// serial_detail has no detail_ prefix even though it is declared among the line members,
        /// and its wire name follows that spelling exactly.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String serial_detail { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_line_level_barcode { get; set; }

        /// <summary>
        /// Null members are still written on output, because EmitDefaultValue is left at its
        /// default of true.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String detail_sales_rate { get; set; }
        
    }
}
