/*
 * Describes one estimate import record as a data contract. Every member is a public string field
 * marked [DataMember], so amounts, rates, quantities and dates arrive as text, and any parsing
 * happens outside this class. Header values and detail_ line values sit side by side on one flat
 * object, and nothing here groups several lines under one header. No member sets a Name, so each
 * field name is also its serialized key, and renaming a field changes the payload a sender must
 * produce.
 */
using System.Runtime.Serialization;

namespace ABServer {
	/// <summary>
	/// Under [DataContract], only members that carry [DataMember] are read and written. A new field
	/// added without the attribute is ignored in both directions, even though it is public.
	/// </summary>
	[DataContract]
	public class AbIEstimateImport {

		[DataMember] public string prefix;
		[DataMember] public string num;
		[DataMember] public string suffix;
		[DataMember] public string vno;
		[DataMember] public string vdate;
		[DataMember] public string branch;
		[DataMember] public string category;
		[DataMember] public string party;
		/// <summary>
		/// IsRequired = false is the attribute's default, so these members behave exactly like the
		/// plain [DataMember] fields around them. A value missing from the payload is left null
		/// after deserialization, never an empty string.
		/// </summary>
		[DataMember(IsRequired = false)] public string party_email;
		[DataMember] public string currency_code;
        [DataMember(IsRequired = false)] public string conv_rate;
        [DataMember] public string salesman;
        [DataMember(IsRequired = false)] public string payment_term;
		[DataMember(IsRequired = false)] public string project;
		[DataMember(IsRequired = false)] public string ref_no;
		[DataMember(IsRequired = false)] public string ref_date;
		[DataMember(IsRequired = false)] public string agent;
		[DataMember(IsRequired = false)] public string billing_address;
		[DataMember(IsRequired = false)] public string party_gst_no;
		[DataMember(IsRequired = false)] public string party_contact_person;
		[DataMember(IsRequired = false)] public string shipping_address;
		[DataMember(IsRequired = false)] public string tax_style;
		/// <summary>
		/// bill_amount, bill_value and the misc rate and value pairs are independent strings. This
		/// class computes none of them from the others, so any totals mismatch passes through
		/// untouched.
		/// </summary>
		[DataMember] public string bill_amount;
		[DataMember] public string bill_value;
		[DataMember] public string misc1_rate;
		[DataMember] public string misc1_value;
		[DataMember] public string misc2_rate;
		[DataMember] public string misc2_value;
		[DataMember] public string misc3_rate;
		[DataMember] public string misc3_value;
		[DataMember] public string round_off;
		[DataMember] public string narration;
		[DataMember] public string udf1;
		[DataMember] public string udf2;
		[DataMember] public string udf3;
		[DataMember] public string udf4;
		[DataMember] public string udf5;


        /// <summary>
        /// With no Order set, data contract serializers write members sorted by name rather than in
        /// declaration order. Moving the detail_ group around here does not change the wire layout.
        /// </summary>
        [DataMember] public string detail_sequence;
		[DataMember] public string detail_item;
		[DataMember] public string detail_subitem;
		[DataMember(IsRequired = false)] public string detail_print_description;
		[DataMember] public string detail_unit;
		[DataMember] public string detail_qty;

        [DataMember] public string detail_pack_unit;
        [DataMember(IsRequired = false)] public string detail_grand_pack_unit;

        [DataMember] public string detail_pack_qty;

        [DataMember] public string detail_rate;

        [DataMember] public string detail_amount;
		[DataMember] public string detail_tax;
		[DataMember] public string detail_taxable;
		[DataMember(IsRequired = false)] public string detail_misc1_rate;
		[DataMember(IsRequired = false)] public string detail_misc1_value;
		[DataMember(IsRequired = false)] public string detail_misc2_rate;
		[DataMember(IsRequired = false)] public string detail_misc2_value;
		[DataMember(IsRequired = false)] public string detail_misc3_rate;
		[DataMember(IsRequired = false)] public string detail_misc3_value;
		[DataMember] public string detail_tax_amount;
		[DataMember] public string detail_cess_amount;
		[DataMember] public string detail_tax_rate;
		[DataMember(IsRequired = false)] public string detail_effective_rate;
		[DataMember(IsRequired = false)] public string detail_attribute1;
		[DataMember(IsRequired = false)] public string detail_attribute2;
		[DataMember(IsRequired = false)] public string detail_attribute3;
		[DataMember(IsRequired = false)] public string detail_attribute4;
		[DataMember(IsRequired = false)] public string detail_attribute5;
		[DataMember(IsRequired = false)] public string detail_remark;
		[DataMember(IsRequired = false)] public string detail_service_location;
		[DataMember] public string detail_posting_gl;
		[DataMember(IsRequired = false)] public string detail_service_date;

        [DataMember(IsRequired = false)] public string detail_mrp;

        /// <summary>
        /// item_master_udf1 to item_master_udf5 are optional text like the rest, and their names
        /// are their keys in the payload.
        /// </summary>
        [DataMember(IsRequired = false)] public string item_master_udf1;
        [DataMember(IsRequired = false)] public string item_master_udf2;
        [DataMember(IsRequired = false)] public string item_master_udf3;
        [DataMember(IsRequired = false)] public string item_master_udf4;
        [DataMember(IsRequired = false)] public string item_master_udf5;

        /// <summary>
        /// Fields appended at the end are optional, so payloads written before they existed still
        /// deserialize and leave them null.
        /// </summary>
        [DataMember(IsRequired = false)] public string detail_cess_rate;
        [DataMember(IsRequired = false)] public string detail_free_qty;
    }
}
