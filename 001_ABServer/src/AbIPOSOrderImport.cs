/*
 * Describes one point-of-sale order import record as a data contract. Every member is a public
 * string [DataMember] field, so amounts, rates, quantities and dates are carried as text and
 * parsed, if at all, outside this class. Order header fields, including the counter, customer and
 * coupon fields, share one flat object with detail_ line fields. Field names are the serialized
 * keys because no Name is set.
 */
using System.Runtime.Serialization;

namespace ABServer {
	/// <summary>
	/// Only [DataMember] fields are serialized under [DataContract]. Anything added without the
	/// attribute is ignored.
	/// </summary>
	[DataContract]
	public class AbIPOSOrderImport
	{

		[DataMember] public string prefix;
		[DataMember] public string num;
		[DataMember] public string suffix;
		[DataMember] public string vno;
		[DataMember] public string vdate;
		/// <summary>
		/// counter, customer, customer_phone and customer_state have no IsRequired flag. That
		/// defaults to false, so an order without them still deserializes with these fields null.
		/// </summary>
		[DataMember] public string counter;
		[DataMember] public string customer;
		[DataMember] public string customer_phone;
		[DataMember] public string customer_state;
		[DataMember] public string salesman;

		[DataMember(IsRequired = false)] public string narration;
		/// <summary>
		/// coupon is plain text, and no lookup or validation of it happens in this class.
		/// </summary>
		[DataMember] public string coupon;

		[DataMember(IsRequired = false)] public string ref_no;
		[DataMember(IsRequired = false)] public string ref_date;

		[DataMember] public string udf1;
		[DataMember] public string udf2;
		[DataMember] public string udf3;
		[DataMember] public string udf4;
		[DataMember] public string udf5;

		/// <summary>
		/// The bill totals, misc rates, misc values and round_off are independent strings. For
		/// example, misc1_value is not derived from misc1_rate here.
		/// </summary>
		[DataMember] public string bill_amount;
		[DataMember] public string bill_value;
		[DataMember] public string misc1_rate;
		[DataMember] public string misc2_rate;
		[DataMember] public string misc3_rate;
		[DataMember] public string misc1_value;
		[DataMember] public string misc2_value;
		[DataMember] public string misc3_value;
		[DataMember] public string round_off;

		[DataMember] public string tax_style;
		


		/// <summary>
		/// With no Order set, members are serialized by name order, so this detail_ grouping is
		/// only for reading the source.
		/// </summary>
		[DataMember(IsRequired = false)] public string detail_sequence;
		[DataMember] public string detail_item;
        [DataMember(IsRequired = false)] public string detail_sub_item;
        [DataMember(IsRequired = false)] public string detail_print_description;

        [DataMember(IsRequired = false)] public string item_master_udf1;
        [DataMember(IsRequired = false)] public string item_master_udf2;
        [DataMember(IsRequired = false)] public string item_master_udf3;
        [DataMember(IsRequired = false)] public string item_master_udf4;
        [DataMember(IsRequired = false)] public string item_master_udf5;

        [DataMember] public string detail_unit;
		[DataMember] public string detail_qty;

        [DataMember] public string detail_pack_unit;
        [DataMember(IsRequired = false)] public string detail_grand_pack_unit;

        [DataMember] public string detail_pack_qty;

        [DataMember] public string detail_rate;

		[DataMember] public string detail_amount;
        [DataMember] public string detail_tax;
		[DataMember] public string detail_taxable;

        /// <summary>
        /// detail_tax_amount and detail_tax_rate are stored as received. No check ties them to
        /// detail_taxable.
        /// </summary>
        [DataMember] public string detail_tax_amount;
		[DataMember(IsRequired = false)] public string detail_cess_amount;
		[DataMember(IsRequired = false)] public string detail_cess_rate;
		[DataMember] public string detail_tax_rate;
		[DataMember(IsRequired = false)] public string detail_misc1_rate;
		[DataMember(IsRequired = false)] public string detail_misc1_value;
		[DataMember(IsRequired = false)] public string detail_misc2_rate;
		[DataMember(IsRequired = false)] public string detail_misc2_value;
		[DataMember(IsRequired = false)] public string detail_misc3_rate;
		[DataMember(IsRequired = false)] public string detail_misc3_value;
		[DataMember(IsRequired = false)] public string detail_effective_rate;
        [DataMember(IsRequired = false)] public string detail_attribute1;
		[DataMember(IsRequired = false)] public string detail_attribute2;
		[DataMember(IsRequired = false)] public string detail_attribute3;
		[DataMember(IsRequired = false)] public string detail_attribute4;
		[DataMember(IsRequired = false)] public string detail_attribute5;
        [DataMember(IsRequired = false)] public string detail_service_date;
		[DataMember(IsRequired = false)] public string detail_service_location;
		[DataMember] public string detail_posting_gl;
        [DataMember(IsRequired = false)] public string detail_remark;
		/// <summary>
		/// Batch and date fields are optional text, with no date parsing or format check.
		/// </summary>
		[DataMember(IsRequired = false)] public string detail_batch_no;
		[DataMember(IsRequired = false)] public string detail_expiry_date;
		[DataMember(IsRequired = false)] public string detail_manufacturing_date;
		[DataMember(IsRequired = false)] public string detail_mrp;
		[DataMember(IsRequired = false)] public string detail_batch_sale_rate;
        /// <summary>
        /// serial_detail and detail_free_qty are optional, so payloads lacking them leave both
        /// null.
        /// </summary>
        [DataMember(IsRequired = false)] public string serial_detail;
        [DataMember(IsRequired = false)] public string detail_free_qty;

    }
}
