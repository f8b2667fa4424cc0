/*
 * Defines one invoice import record as a data contract. Every member is a public string
 * [DataMember] field, so values that look numeric or date-like arrive as unparsed text. Header
 * data, shipping details, einv_ and eway_ values, tds_ values and detail_ line values all live on
 * one flat object, with no nesting and no collection of lines. Because no member sets a Name, each
 * field name is its serialized key, and renaming one breaks payloads that use the old key. Whether
 * or not a member says IsRequired = false, every field here is optional on read and defaults to
 * null when absent.
 */
using System.Runtime.Serialization;

namespace ABServer
{
    /// <summary>
    /// [DataContract] limits serialization to members carrying [DataMember]. An unattributed field
    /// added later is skipped when reading and writing.
    /// </summary>
    [DataContract]
    public class AbIInvoiceImport
    {
        [DataMember] public string branch;
        [DataMember] public string warehouse;
        /// <summary>
        /// With no Order set, data contract serializers emit members sorted by name. The
        /// declaration order of cctype and its neighbours therefore has no effect on the wire
        /// layout.
        /// </summary>
        [DataMember] public string cctype;
        [DataMember(IsRequired = false)] public string return_reason;
        [DataMember] public string category;
        [DataMember(IsRequired = false)] public string process;
        [DataMember] public string party;
        [DataMember(IsRequired = false)] public string party_email;
        [DataMember] public string currency_code;
        [DataMember(IsRequired = false)] public string salesman;
        [DataMember] public string prefix;
        [DataMember] public string num;
        [DataMember] public string suffix;
        [DataMember] public string vno;
        [DataMember] public string vdate;
        [DataMember] public string ref_no;
        [DataMember] public string ref_date;
        /// <summary>
        /// ag_bill_no and ag_bill_date are optional and independent. One may be present without the
        /// other, and nothing here ties them together.
        /// </summary>
        [DataMember(IsRequired = false)] public string ag_bill_no;
        [DataMember(IsRequired = false)] public string ag_bill_date;
        [DataMember(IsRequired = false)] public string agent;
        [DataMember(IsRequired = false)] public string billing_address;
        [DataMember(IsRequired = false)] public string party_gst_no;

        /// <summary>
        /// The shipping and customs block is entirely optional text. For example, weight or
        /// custom_duty can hold any string the sender wrote, because no numeric check happens in
        /// this class.
        /// </summary>
        [DataMember(IsRequired = false)] public string destination;
        [DataMember(IsRequired = false)] public string document_through;
        [DataMember(IsRequired = false)] public string port_of_discharge;
        [DataMember(IsRequired = false)] public string no_of_packet;
        [DataMember(IsRequired = false)] public string port_of_landing;
        [DataMember(IsRequired = false)] public string buyer_gst_in;
        [DataMember(IsRequired = false)] public string shipping_charges;
        [DataMember(IsRequired = false)] public string shipping_charge_type;
        [DataMember(IsRequired = false)] public string shipping_company;
        [DataMember(IsRequired = false)] public string place_of_supply;
        [DataMember(IsRequired = false)] public string shipping_mode;
        [DataMember(IsRequired = false)] public string shipping_tracking_no;
        [DataMember(IsRequired = false)] public string shipping_date;
        [DataMember(IsRequired = false)] public string bill_of_entry_no;
        [DataMember(IsRequired = false)] public string bill_of_entry_date;
        [DataMember(IsRequired = false)] public string vehicle_no;
        [DataMember(IsRequired = false)] public string weight;
        [DataMember(IsRequired = false)] public string cha;
        [DataMember(IsRequired = false)] public string custom_duty;
        [DataMember(IsRequired = false)] public string freight;
        [DataMember(IsRequired = false)] public string other_overhead_exp;

        /// <summary>
        /// einv_ values are stored as plain strings. einv_ack_date and einv_cancel_date are not
        /// parsed, so an absent value is null and a malformed date passes through unchanged.
        /// </summary>
        [DataMember(IsRequired = false)] public string einv_ack_date;
        [DataMember(IsRequired = false)] public string einv_ack_no;
        [DataMember(IsRequired = false)] public string einv_cancel_date;
        [DataMember(IsRequired = false)] public string einv_cancel_reason;
        [DataMember(IsRequired = false)] public string einv_irn;

        /// <summary>
        /// eway_bill_date and eway_valid_upto are unrelated strings to this class. No ordering
        /// between the two dates is checked.
        /// </summary>
        [DataMember(IsRequired = false)] public string eway_bill_date;
        [DataMember(IsRequired = false)] public string eway_valid_upto;
        [DataMember(IsRequired = false)] public string eway_bill_no;
        [DataMember(IsRequired = false)] public string party_contact_person;
        [DataMember(IsRequired = false)] public string shipping_address;
        [DataMember(IsRequired = false)] public string payment_term;
        [DataMember(IsRequired = false)] public string due_date;
        [DataMember(IsRequired = false)] public string narration;
        /// <summary>
        /// bill_value and bill_amount have no IsRequired flag but are not enforced on read either.
        /// A payload without them leaves both null.
        /// </summary>
        [DataMember] public string bill_value;
        [DataMember(IsRequired = false)] public string misc1_rate;
        [DataMember(IsRequired = false)] public string misc1_value;
        [DataMember(IsRequired = false)] public string misc2_rate;
        [DataMember(IsRequired = false)] public string misc2_value;
        [DataMember(IsRequired = false)] public string misc3_rate;
        [DataMember(IsRequired = false)] public string misc3_value;
        [DataMember(IsRequired = false)] public string round_off;
        /// <summary>
        /// gst_tds_taxable and gst_tds_tax_rate are separate strings, and no product or percentage
        /// of them is computed in this class.
        /// </summary>
        [DataMember(IsRequired = false)] public string gst_tds_taxable;
        [DataMember(IsRequired = false)] public string gst_tds_tax_rate;
        [DataMember] public string bill_amount;
        [DataMember(IsRequired = false)] public string udf1;
        [DataMember(IsRequired = false)] public string udf2;
        [DataMember(IsRequired = false)] public string udf3;
        [DataMember(IsRequired = false)] public string udf4;
        [DataMember(IsRequired = false)] public string udf5;
        [DataMember(IsRequired = false)] public string conv_rate;
        [DataMember(IsRequired = false)] public string tax_style;


        /// <summary>
        /// ledger_attribute1 to ledger_attribute5 are optional free text, each null when missing.
        /// </summary>
        [DataMember(IsRequired = false)] public string ledger_attribute1;
        [DataMember(IsRequired = false)] public string ledger_attribute2;
        [DataMember(IsRequired = false)] public string ledger_attribute3;
        [DataMember(IsRequired = false)] public string ledger_attribute4;
        [DataMember(IsRequired = false)] public string ledger_attribute5;

        /// <summary>
        /// tds_gross_amount, tds_rate and tds_amount are stored independently. This class does not
        /// derive one from the others, so inconsistent values from the sender reach later code as
        /// they came.
        /// </summary>
        [DataMember(IsRequired = false)] public string tds_section;
        [DataMember(IsRequired = false)] public string tds_gl;
        [DataMember(IsRequired = false)] public string tds_gross_amount;
        [DataMember(IsRequired = false)] public string tds_rate;
        [DataMember(IsRequired = false)] public string tds_amount;
        [DataMember(IsRequired = false)] public string cash_bank_gl;
        [DataMember(IsRequired = false)] public string gst_type;


        /// <summary>
        /// The detail_ fields describe a single line and share the object with the header fields
        /// above. Several lines would need several instances of this class.
        /// </summary>
        [DataMember(IsRequired = false)] public string detail_sequence;
        [DataMember] public string detail_item;
        [DataMember(IsRequired = false)] public string detail_sub_item;
        [DataMember(IsRequired = false)] public string detail_hsn_code;
        [DataMember(IsRequired = false)] public string detail_print_description;
        /// <summary>
        /// einvoice_description sits beside detail_print_description as a separate optional string.
        /// Neither falls back to the other here.
        /// </summary>
        [DataMember(IsRequired = false)] public string einvoice_description;


        [DataMember(IsRequired = false)] public string item_master_udf1;
        [DataMember(IsRequired = false)] public string item_master_udf2;
        [DataMember(IsRequired = false)] public string item_master_udf3;
        [DataMember(IsRequired = false)] public string item_master_udf4;
        [DataMember(IsRequired = false)] public string item_master_udf5;
        [DataMember] public string detail_unit;
        [DataMember] public string detail_qty;

        /// <summary>
        /// detail_attribute_barcode and detail_line_level_barcode further down are distinct
        /// members. Each is read only from its own key.
        /// </summary>
        [DataMember(IsRequired = false)] public string detail_attribute_barcode;

        [DataMember] public string detail_pack_unit;
        [DataMember(IsRequired = false)] public string detail_grand_pack_unit;

        /// <summary>
        /// detail_gpack_qty is optional while detail_pack_qty below has no IsRequired flag. Both
        /// are still optional on read, and both stay null if omitted.
        /// </summary>
        [DataMember(IsRequired = false)] public string detail_gpack_qty;

        [DataMember] public string detail_pack_qty;
        [DataMember] public string detail_rate;
        [DataMember] public string detail_amount;
        [DataMember] public string detail_tax;
        [DataMember] public string detail_taxable;
        [DataMember(IsRequired = false)] public string detail_project;
        [DataMember(IsRequired = false)] public string detail_work_order;
        [DataMember(IsRequired = false)] public string detail_site;
        [DataMember(IsRequired = false)] public string detail_project_activity;
        /// <summary>
        /// detail_tax_amount, detail_tax_rate, detail_taxable and the cess pair are kept as given.
        /// No tax amount is recalculated from rate and taxable value in this class.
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
        /// <summary>
        /// detail_salesman is held alongside the header salesman. This class does not merge them or
        /// copy one into the other.
        /// </summary>
        [DataMember(IsRequired = false)] public string detail_salesman;
        [DataMember(IsRequired = false)] public string detail_remark;
        [DataMember(IsRequired = false)] public string detail_batch_no;
        [DataMember(IsRequired = false)] public string detail_expiry_date;
        [DataMember(IsRequired = false)] public string detail_manufacturing_date;
        [DataMember(IsRequired = false)] public string detail_mrp;
        [DataMember(IsRequired = false)] public string detail_batch_sale_rate;
        /// <summary>
        /// serial_detail is one string per record, and any inner layout is outside this contract.
        /// </summary>
        [DataMember(IsRequired = false)] public string serial_detail;

        /// <summary>
        /// tally_id and ref_vno are declared after the detail fields, which does not affect how
        /// they are serialized since member order comes from names.
        /// </summary>
        [DataMember(IsRequired = false)] public string tally_id;

        [DataMember(IsRequired = false)] public string ref_vno;

        /// <summary>
        /// The trailing optional fields let older payloads without them still deserialize, with
        /// each left null.
        /// </summary>
        [DataMember(IsRequired = false)] public string detail_free_qty;
        [DataMember(IsRequired = false)] public string detail_gross;
        [DataMember(IsRequired = false)] public string detail_tare;
        [DataMember(IsRequired = false)] public string detail_line_level_barcode;
        [DataMember(IsRequired = false)] public string detail_sales_rate;
        [DataMember(IsRequired = false)] public string detail_wholesale_rate;
        [DataMember(IsRequired = false)] public string detail_dealer_rate;

    }
}
