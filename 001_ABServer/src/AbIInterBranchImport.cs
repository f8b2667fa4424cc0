/*
 * Carries one inter-branch import record as a data contract. Each member is a public string
 * [DataMember] field, so quantities, rates, amounts and dates stay as text until code outside this
 * class parses them. The record pairs source and destination values (branch with to_branch,
 * warehouse with to_warehouse), followed by document header fields, a shipping block and detail_
 * line fields, all on one flat object. Member names double as serialized keys because no Name is
 * given.
 */
using System.Runtime.Serialization;

namespace ABServer
{
    /// <summary>
    /// Only attributed members take part in serialization under [DataContract]. Public visibility
    /// alone does not include a field.
    /// </summary>
    [DataContract]
    public class AbIInterBranchImport
    {
        /// <summary>
        /// These four fields have no IsRequired setting, which defaults to false. A payload that
        /// lacks them still deserializes and leaves them null, so any presence check happens
        /// outside this class.
        /// </summary>
        [DataMember] public string branch;
        [DataMember] public string to_branch;
        [DataMember] public string warehouse;
        [DataMember] public string to_warehouse;
        [DataMember] public string category;
        [DataMember] public string prefix;
        [DataMember] public string num;
        [DataMember] public string suffix;
        [DataMember] public string vno;
        [DataMember] public string vdate;
        [DataMember(IsRequired = false)] public string payment_term;
        [DataMember] public string ref_no;
        [DataMember] public string ref_date;
        [DataMember(IsRequired = false)] public string due_date;
        [DataMember(IsRequired = false)] public string tax_style;
        [DataMember(IsRequired = false)] public string narration;
        [DataMember(IsRequired = false)] public string udf1;
        [DataMember(IsRequired = false)] public string udf2;
        [DataMember(IsRequired = false)] public string udf3;
        [DataMember(IsRequired = false)] public string udf4;
        [DataMember(IsRequired = false)] public string udf5;

        /// <summary>
        /// ledger_attribute1 to ledger_attribute5 and the shipping fields below are all optional.
        /// Each missing one comes back null, which code reading them has to tolerate.
        /// </summary>
        [DataMember(IsRequired = false)] public string ledger_attribute1;
        [DataMember(IsRequired = false)] public string ledger_attribute2;
        [DataMember(IsRequired = false)] public string ledger_attribute3;
        [DataMember(IsRequired = false)] public string ledger_attribute4;
        [DataMember(IsRequired = false)] public string ledger_attribute5;
        [DataMember(IsRequired = false)] public string party_email;

        /// <summary>
        /// The shipping, charge and overhead values are free text. For example, shipping_charges or
        /// freight may hold any string the sender wrote, because nothing here checks that it is
        /// numeric.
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
        /// detail_sequence is optional here, and when absent it is null. Nothing in this class
        /// assigns a default sequence.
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
        /// <summary>
        /// detail_unit, detail_qty, detail_pack_unit, detail_pack_qty, detail_rate and
        /// detail_amount are plain [DataMember] fields and are still optional on read. No relation
        /// such as quantity times rate equalling amount is enforced here.
        /// </summary>
        [DataMember] public string detail_unit;
        [DataMember] public string detail_qty;

        [DataMember] public string detail_pack_unit;
        [DataMember(IsRequired = false)] public string detail_grand_pack_unit;

        [DataMember] public string detail_pack_qty;
        [DataMember] public string detail_rate;
        [DataMember] public string detail_amount;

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
        /// Batch number, expiry date, manufacturing date and mrp are optional text. The dates are
        /// not parsed or validated in this class, so their format is whatever the sender supplied.
        /// </summary>
        [DataMember(IsRequired = false)] public string detail_batch_no;
        [DataMember(IsRequired = false)] public string detail_expiry_date;
        [DataMember(IsRequired = false)] public string detail_manufacturing_date;
        [DataMember(IsRequired = false)] public string detail_mrp;
        /// <summary>
        /// serial_detail is a single string. Any structure inside it is not described by this
        /// contract.
        /// </summary>
        [DataMember(IsRequired = false)] public string serial_detail;
    }
}
