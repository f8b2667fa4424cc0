/*
 * Describes one row of import data with several parts. It holds the numbering and branch members,
 * rm_warehouse and finish_warehouse, production_floor, the finished item with its quantities,
 * pricing and barcode values, bom, overhead values, one byproduct and the header attribute slots.
 * After these come the detail_ members of one item line. All members are strings held as received,
 * with no parsing, and any member the input leaves out stays null. Several detail lines mean
 * several objects, each carrying its own copy of the finish and byproduct values.
 */
using System;
using System.Runtime.Serialization;

namespace ABServer
{
    /// <summary>
    /// Each member's wire name is its property name, and no Order is set, so XML written by
    /// DataContractSerializer lists members alphabetically, with bom ahead of branch and
    /// byproduct_item ahead of category.
    /// </summary>
    [DataContract]
    public class AbIProdAssemblingImport
    {
        /// <summary>
        /// DataContract serializers do not invoke this constructor while building objects from
        /// input.
        /// </summary>
        public AbIProdAssemblingImport()
        {
        }

        [DataMember(IsRequired = false)]
        public String company_id { get; set; }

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
        public String branch { get; set; }

        /// <summary>
        /// rm_warehouse is marked optional, but the unmarked finish_warehouse after it is optional
        /// too, because IsRequired defaults to false.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String rm_warehouse { get; set; }

        [DataMember]
        public String production_floor { get; set; }

        [DataMember]
        public String category { get; set; }

        [DataMember]
        public String finish_warehouse { get; set; }

        [DataMember]
        public String finish_item { get; set; }

        /// <summary>
        /// finish_qty, finish_produced_qty and finish_produced_pack_qty are three separate strings;
        /// a finish_qty of "100" with a finish_produced_qty of "98" is kept unchanged, since no
        /// relation between them is checked here.
        /// </summary>
        [DataMember]
        public String finish_qty { get; set; }

        [DataMember]
        public String finish_produced_qty { get; set; }

        [DataMember]
        public String finish_produced_pack_qty { get; set; }

        [DataMember]
        public String finish_line_level_barcode { get; set; }

        [DataMember]
        public String finish_sales_rate { get; set; }

        [DataMember]
        public String finish_barcode { get; set; }

        [DataMember]
        public String finish_sub_item { get; set; }

        [DataMember]
        public String finish_mrp { get; set; }

        /// <summary>
        /// finish_cost and finish_mrp are text, and no value is computed from the detail_amount
        /// members.
        /// </summary>
        [DataMember]
        public String finish_cost { get; set; }

        [DataMember]
        public String bom { get; set; }

        /// <summary>
        /// overhead_amount and overhead_gl are separate members, and this class does not match the
        /// amount against the ledger value.
        /// </summary>
        [DataMember]
        public String overhead_amount { get; set; }

        /// <summary>
        /// Only one byproduct fits in each object, through byproduct_item, byproduct_sub_item,
        /// byproduct_qty and byproduct_pack_qty.
        /// </summary>
        [DataMember]
        public String byproduct_item { get; set; }

        [DataMember(IsRequired = false)]
        public String byproduct_sub_item { get; set; }

        [DataMember]
        public String byproduct_qty { get; set; }

        [DataMember]
        public String byproduct_pack_qty { get; set; }

        [DataMember]
        public String overhead_gl { get; set; }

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

        /// <summary>
        /// detail_sequence is text, so ordering lines by it as strings puts "10" before "2";
        /// numeric order needs a conversion first.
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
        /// detail_receipt_issue is optional free text, and the class enforces no allowed values.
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
        /// serial_detail has no detail_ prefix, and that spelling is its wire name.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String serial_detail { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_line_level_barcode { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_sales_rate { get; set; }
    }
}
