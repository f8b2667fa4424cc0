/*
 * Defines eleven flat data contract shapes for importing transaction rows, one per transaction
 * kind: sales order, job card, requisition, lead, marketplace settlement, dispatch, leave
 * application, leave adjustment, timesheet, tender transfer and inter-branch fund transfer. Each
 * class is only a set of public string fields, with no methods, constructors or shared state.
 * There is therefore no call order to keep: a data contract serializer writes the fields directly,
 * and consumers read them afterwards. Every class declares the same five numbering fields (prefix,
 * num, suffix, vno and vdate), and all parsing, validation and grouping of rows happens outside
 * these types.
 */
using System.Runtime.Serialization;
using ABGeneral;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using StackExchange.Redis;

namespace ABServer
{
    /// <summary>
    /// Import shape for one sales order line. Each instance carries the full header plus a single
    /// detail line, so a multi-line order arrives as several records with the same header fields
    /// repeated. Every field is text, so numbers and dates are parsed by whatever consumes the
    /// record, not here.
    /// </summary>
    [DataContract]
    public class AbIOrderImport
    {
        /// <summary>
        /// With no Name set on DataMember, the field name is the wire name. Renaming any field in
        /// these classes changes the contract and silently drops that value for clients still
        /// sending the old name.
        /// </summary>
        [DataMember]
        public string prefix;
        /// <summary>
        /// Kept as text like every field here, so a value with leading zeros or a non-digit
        /// character survives deserialization unchanged. Whether it must be numeric is decided by
        /// whatever consumes the record, not by the contract.
        /// </summary>
        [DataMember]
        public string num;
        [DataMember]
        public string suffix;
        [DataMember]
        public string vno;
        [DataMember]
        public string vdate;
        [DataMember]
        public string branch;
        [DataMember]
        public string category;
        /// <summary>
        /// A record without a party still deserializes, with this field left null. Any check that
        /// an order names a party has to happen after deserialization.
        /// </summary>
        [DataMember]
        public string party;
        /// <summary>
        /// IsRequired = false is the same as the DataMember default, so deserialization never
        /// rejects a message for leaving any field out. Fields without the flag are optional too,
        /// and an absent field stays null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string party_email;
        [DataMember(IsRequired = false)]
        public string tally_id;
        /// <summary>
        /// An absent currency arrives as null, not as some default code, so code reading the record
        /// must decide what a null currency means.
        /// </summary>
        [DataMember]
        public string currency_code;
        [DataMember]
        public string salesman;
        [DataMember(IsRequired = false)]
        public string ref_no;
        [DataMember(IsRequired = false)]
        public string ref_date;
        [DataMember(IsRequired = false)]
        public string agent;

        [DataMember(IsRequired = false)]
        public string payment_stage;
        [DataMember(IsRequired = false)]
        public string progress_milestone;
        [DataMember(IsRequired = false)]
        public string billing_address;
        [DataMember(IsRequired = false)]
        public string party_gst_no;
        [DataMember(IsRequired = false)]
        public string party_contact_person;
        [DataMember(IsRequired = false)]
        public string shipping_address;
        [DataMember(IsRequired = false)]
        public string payment_term;
        [DataMember(IsRequired = false)]
        public string narration;
        /// <summary>
        /// Header totals repeat on every line record of the same order: bill_value, the misc rate
        /// and value pairs, round_off and bill_amount. Nothing in the class keeps these copies
        /// equal, so two records of one order may disagree, and the consumer decides which copy it
        /// uses.
        /// </summary>
        [DataMember]
        public string bill_value;
        /// <summary>
        /// The three misc slots are parallel rate and value pairs. The contract does not link them,
        /// so a record may carry a rate without a value, or a value without a rate.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string misc1_rate;
        [DataMember(IsRequired = false)]
        public string misc1_value;
        [DataMember(IsRequired = false)]
        public string misc2_rate;
        [DataMember(IsRequired = false)]
        public string misc2_value;
        [DataMember(IsRequired = false)]
        public string misc3_rate;
        [DataMember(IsRequired = false)]
        public string misc3_value;
        [DataMember(IsRequired = false)]
        public string round_off;
        [DataMember]
        public string bill_amount;
        /// <summary>
        /// The five udf fields are free text slots. Their content and meaning are not constrained
        /// here in any way.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string udf1;
        [DataMember(IsRequired = false)]
        public string udf2;
        [DataMember(IsRequired = false)]
        public string udf3;
        [DataMember(IsRequired = false)]
        public string udf4;
        [DataMember(IsRequired = false)]
        public string udf5;
      
        /// <summary>
        /// An absent conversion rate deserializes as null, not as one. A consumer that multiplies
        /// by it must supply its own default.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string conv_rate;
        [DataMember(IsRequired = false)]
        public string tax_style;
        [DataMember(IsRequired = false)]
        public string advance;
        /// <summary>
        /// Like the other header fields, advance, cash_bank_gl and cheque_no repeat on each line
        /// record. An advance carried on a three-line order therefore appears three times, and
        /// summing it across the records would count it three times.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string cash_bank_gl;
        [DataMember(IsRequired = false)]
        public string cheque_no;
        [DataMember(IsRequired = false)]
        public string place_of_supply;
        /// <summary>
        /// The detail_ prefix marks per-line fields; everything above belongs to the header. No
        /// Order is given, so the serializer writes members alphabetically, not in source order,
        /// and moving fields around here does not change the wire layout.
        /// </summary>
        [DataMember]
        public string detail_sequence;
        /// <summary>
        /// Three item fields sit side by side: detail_item here, and the optional detail_item_code
        /// and detail_item_barcode. The contract accepts any combination of them, including all
        /// three null.
        /// </summary>
        [DataMember]
        public string detail_item;
        [DataMember(IsRequired = false)]
        public string detail_item_code;
        [DataMember(IsRequired = false)]
        public string detail_item_barcode;
        [DataMember]
        public string detail_subitem;
        [DataMember(IsRequired = false)]
        public string detail_print_description;
        [DataMember]
        public string detail_unit;
        /// <summary>
        /// Project, work order, site and activity on an order line carry the detail_ prefix. The
        /// timesheet shape declares the same four without that prefix, so their wire names differ
        /// between the two classes.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string detail_project;
        [DataMember(IsRequired = false)]
        public string detail_work_order;
        [DataMember(IsRequired = false)]
        public string detail_site;
        [DataMember(IsRequired = false)]
        public string detail_project_activity;
        /// <summary>
        /// Quantity, pack quantity, rate and amount are separate strings. Nothing here checks that
        /// amount equals qty times rate, so a line with qty 2 and rate 50 may carry an amount other
        /// than 100 and it passes through untouched.
        /// </summary>
        [DataMember]
        public string detail_qty;
        [DataMember]
        public string detail_pack_unit;
        [DataMember(IsRequired = false)]
        public string detail_grand_pack_unit;
        [DataMember]
        public string detail_pack_qty;
        [DataMember]
        public string detail_rate;
        [DataMember(IsRequired = false)]
        public string detail_mrp;
        [DataMember]
        public string detail_amount;
        /// <summary>
        /// detail_tax, detail_taxable, detail_tax_amount and detail_tax_rate are four independent
        /// strings. The rate and amount can be inconsistent with the taxable value without any
        /// error at this layer.
        /// </summary>
        [DataMember]
        public string detail_tax;
        [DataMember]
        public string detail_taxable;
        [DataMember]
        public string detail_tax_amount;
        [DataMember]
        public string detail_tax_rate;
        /// <summary>
        /// Line-level misc slots mirror the header ones by name but are separate members. A header
        /// misc1_value and the detail_misc1_value fields of its lines are not reconciled here.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string detail_misc1_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc1_value;
        [DataMember(IsRequired = false)]
        public string detail_misc2_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc2_value;
        [DataMember(IsRequired = false)]
        public string detail_misc3_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc3_value;
        [DataMember(IsRequired = false)]
        public string detail_effective_rate;
        /// <summary>
        /// Attributes one to five are positional free text. Every class in this document that has
        /// detail_attribute fields uses the same five names, so code copying them between these
        /// shapes can map them one to one.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string detail_attribute1;
        [DataMember(IsRequired = false)]
        public string detail_attribute2;
        [DataMember(IsRequired = false)]
        public string detail_attribute3;
        [DataMember(IsRequired = false)]
        public string detail_attribute4;
        [DataMember(IsRequired = false)]
        public string detail_attribute5;
        /// <summary>
        /// Service and delivery dates on the line are text, like the header dates. A blank or
        /// unparseable value is not rejected during deserialization.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string detail_service_date;
        [DataMember(IsRequired = false)]
        public string detail_service_location;
        [DataMember]
        public string detail_posting_gl;
        [DataMember(IsRequired = false)]
        public string detail_remark;
        [DataMember(IsRequired = false)]
        public string detail_delivery_date;
        [DataMember(IsRequired = false)]
        public string detail_free_qty;
        /// <summary>
        /// The item_master_udf fields sit on the line record, so two lines naming the same item may
        /// carry different values. The contract does not make them agree.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string item_master_udf1;
        [DataMember(IsRequired = false)]
        public string item_master_udf2;
        [DataMember(IsRequired = false)]
        public string item_master_udf3;
        [DataMember(IsRequired = false)]
        public string item_master_udf4;
        [DataMember(IsRequired = false)]
        public string item_master_udf5;
    }

    /// <summary>
    /// Import shape for one service job card line, with the header repeated per detail row. All
    /// members are plain DataMember, so none is enforced as present on the wire even where the
    /// header looks mandatory.
    /// </summary>
    [DataContract]
    public class AbIJobcardImport
    {
        [DataMember]
        public string prefix;
        [DataMember]
        public string num;
        [DataMember]
        public string suffix;
        [DataMember]
        public string vno;
        [DataMember]
        public string vdate;
        [DataMember]
        public string branch;
        [DataMember]
        public string account_manager;
        /// <summary>
        /// This shape names its counterparty customer, while the order and dispatch shapes use
        /// party. Mapping code therefore cannot read one field name across all of them.
        /// </summary>
        [DataMember]
        public string customer;
        [DataMember]
        public string category;
        [DataMember]
        public string salesman;
        /// <summary>
        /// The service item and its description are header fields, so every line record of one job
        /// card repeats them.
        /// </summary>
        [DataMember]
        public string service_item;
        [DataMember]
        public string description_of_item;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string ref_date;
        [DataMember]
        public string issue_reported;
        [DataMember]
        public string remark_on_item_condition;
        [DataMember]
        public string accessories_received;
        /// <summary>
        /// Date and time share one string with no format fixed here, so a date-only value
        /// deserializes just as well as a full date and time.
        /// </summary>
        [DataMember]
        public string expected_delivery_datetime;
        /// <summary>
        /// Estimates are text. An omitted estimate arrives as null and an empty one as an empty
        /// string, and the contract does not treat either as zero.
        /// </summary>
        [DataMember]
        public string estimation_given;
        [DataMember]
        public string estimation_labour;
        /// <summary>
        /// A flag carried as text, so any string is accepted. How an empty string or an
        /// unrecognised word is read is left to the consumer.
        /// </summary>
        [DataMember]
        public string closed;
        [DataMember]
        public string narration;
        [DataMember]
        public string udf1;
        [DataMember]
        public string udf2;
        [DataMember]
        public string udf3;
        [DataMember]
        public string udf4;
        [DataMember]
        public string udf5;
        /// <summary>
        /// Unlike the order shape, job card lines have no detail_item_code, detail_item_barcode,
        /// detail_mrp or detail_free_qty. Code moving lines between the two shapes has nothing to
        /// copy into or out of those fields.
        /// </summary>
        [DataMember]
        public string detail_sequence;
        [DataMember]
        public string detail_item;
        [DataMember]
        public string detail_subitem;
        [DataMember(IsRequired = false)]
        public string detail_print_description;
        [DataMember]
        public string detail_unit;
        [DataMember]
        public string detail_qty;
        [DataMember]
        public string detail_pack_unit;
        [DataMember(IsRequired = false)]
        public string detail_grand_pack_unit;
        [DataMember]
        public string detail_pack_qty;
        [DataMember]
        public string detail_rate;
        [DataMember]
        public string detail_amount;
        [DataMember]
        public string detail_tax;
        [DataMember]
        public string detail_taxable;
        [DataMember]
        public string detail_tax_amount;
        [DataMember]
        public string detail_tax_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc1_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc1_value;
        [DataMember(IsRequired = false)]
        public string detail_misc2_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc2_value;
        [DataMember(IsRequired = false)]
        public string detail_misc3_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc3_value;
        [DataMember(IsRequired = false)]
        public string detail_effective_rate;
        [DataMember(IsRequired = false)]
        public string detail_attribute1;
        [DataMember(IsRequired = false)]
        public string detail_attribute2;
        [DataMember(IsRequired = false)]
        public string detail_attribute3;
        [DataMember(IsRequired = false)]
        public string detail_attribute4;
        [DataMember(IsRequired = false)]
        public string detail_attribute5;
        [DataMember(IsRequired = false)]
        public string detail_service_date;
        [DataMember(IsRequired = false)]
        public string detail_service_location;
        [DataMember]
        public string detail_posting_gl;
        [DataMember(IsRequired = false)]
        public string detail_remark;
        [DataMember(IsRequired = false)]
        public string detail_delivery_date;
    }

    /// <summary>
    /// Import shape for one requisition line. It carries no party or currency; the requester field
    /// stands in the party's place.
    /// </summary>
    [DataContract]
    public class AbIRequisitionImport
    {
        [DataMember]
        public string prefix;
        [DataMember]
        public string num;
        [DataMember]
        public string suffix;
        [DataMember]
        public string vno;
        [DataMember]
        public string vdate;
        [DataMember]
        public string branch;
        [DataMember]
        public string requester;
        [DataMember]
        public string category;
        [DataMember(IsRequired = false)]
        public string narration;
        [DataMember(IsRequired = false)]
        public string udf1;
        [DataMember(IsRequired = false)]
        public string udf2;
        [DataMember(IsRequired = false)]
        public string udf3;
        [DataMember(IsRequired = false)]
        public string udf4;
        [DataMember(IsRequired = false)]
        public string udf5;
        [DataMember]
        public string detail_sequence;
        [DataMember]
        public string detail_item;
        [DataMember]
        public string detail_subitem;
        [DataMember(IsRequired = false)]
        public string detail_print_description;
        [DataMember]
        public string detail_unit;
        [DataMember]
        public string detail_qty;
        [DataMember]
        public string detail_pack_unit;
        [DataMember(IsRequired = false)]
        public string detail_grand_pack_unit;
        [DataMember]
        public string detail_pack_qty;
        /// <summary>
        /// Rate, amount and tax fields are present even though this header carries no currency or
        /// bill total. Any line totals have to be summed by the consumer from these text values.
        /// </summary>
        [DataMember]
        public string detail_rate;
        [DataMember]
        public string detail_amount;
        [DataMember]
        public string detail_tax;
        [DataMember]
        public string detail_taxable;
        [DataMember]
        public string detail_tax_amount;
        [DataMember]
        public string detail_tax_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc1_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc1_value;
        [DataMember(IsRequired = false)]
        public string detail_misc2_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc2_value;
        [DataMember(IsRequired = false)]
        public string detail_misc3_rate;
        [DataMember(IsRequired = false)]
        public string detail_misc3_value;
        [DataMember(IsRequired = false)]
        public string detail_effective_rate;
        [DataMember(IsRequired = false)]
        public string detail_attribute1;
        [DataMember(IsRequired = false)]
        public string detail_attribute2;
        [DataMember(IsRequired = false)]
        public string detail_attribute3;
        [DataMember(IsRequired = false)]
        public string detail_attribute4;
        [DataMember(IsRequired = false)]
        public string detail_attribute5;
        [DataMember(IsRequired = false)]
        public string detail_service_date;
        [DataMember(IsRequired = false)]
        public string detail_service_location;
        [DataMember(IsRequired = false)]
        public string detail_remark;
        [DataMember(IsRequired = false)]
        public string detail_delivery_date;
        /// <summary>
        /// Declared last in source, but with alphabetical wire ordering it is written between
        /// detail_pack_unit and detail_print_description. That is because "posting" sorts after
        /// "pack" and before "print".
        /// </summary>
        [DataMember]
        public string detail_posting_gl;
    }

    /// <summary>
    /// Import shape for one sales lead line, with a single item per record. Fields such as
    /// collaborators are a single string, so any list they hold must be packed into that text by
    /// the sender.
    /// </summary>
    [DataContract]
    public class AbICRMLeadImport
    {
        [DataMember]
        public string prefix;
        [DataMember]
        public string num;
        [DataMember]
        public string suffix;
        [DataMember]
        public string vno;
        [DataMember]
        public string vdate;
        [DataMember]
        public string branch;
        
        /// <summary>
        /// The wire name is exactly this spelling. Correcting it would break every client that
        /// sends the field under this name.
        /// </summary>
        [DataMember]
        public string prosepect;
        [DataMember]
        public string description;
        /// <summary>
        /// The deal value is text, and this shape has no currency field beside it.
        /// </summary>
        [DataMember]
        public string expected_deal_value;
        [DataMember]
        public string expected_closure_date;
        /// <summary>
        /// Nothing links lead_stage to closure_reason or closure_reason_remark, so a record may
        /// carry any of them without the others.
        /// </summary>
        [DataMember]
        public string lead_stage;
        [DataMember]
        public string closure_reason;
        [DataMember]
        public string closure_reason_remark;
        [DataMember]
        public string source;
        [DataMember]
        public string partner;
        [DataMember]
        public string owner;
        [DataMember]
        public string collaborators;
        /// <summary>
        /// Lead lines carry a reduced set: sequence, item, unit, subitem, five attributes,
        /// quantity, rate, amount and remark. There are no pack units, tax or misc slots.
        /// </summary>
        [DataMember]
        public string detail_sequence;
        [DataMember]
        public string detail_item;
        [DataMember]
        public string detail_unit;
        [DataMember]
        public string detail_subitem;
        [DataMember(IsRequired = false)]
        public string detail_attribute1;
        [DataMember(IsRequired = false)]
        public string detail_attribute2;
        [DataMember(IsRequired = false)]
        public string detail_attribute3;
        [DataMember(IsRequired = false)]
        public string detail_attribute4;
        [DataMember(IsRequired = false)]
        public string detail_attribute5;
        /// <summary>
        /// Here too, detail_amount is not derived from detail_qty and detail_rate. A record with
        /// qty 3 and rate 10 may carry an amount of 30, 0 or an empty string, and all three
        /// deserialize.
        /// </summary>
        [DataMember]
        public string detail_qty;
        [DataMember]
        public string detail_rate;
        [DataMember]
        public string detail_amount;
        [DataMember(IsRequired = false)]
        public string detail_remark;
    }

    /// <summary>
    /// Import shape for one marketplace settlement row. The det_ prefix here plays the role of
    /// detail_ in the other classes, so each record ties one order or invoice to one settlement.
    /// </summary>
    [DataContract]
    public class AbIMarketPlacePaymentImport
    {
        [DataMember]
        public string branch;
        [DataMember]
        public string prefix;
        [DataMember]
        public string num;
        [DataMember]
        public string suffix;
        [DataMember]
        public string vno;
        [DataMember]
        public string vdate;
        [DataMember(IsRequired = false)]
        public string ref_no;
        [DataMember(IsRequired = false)]
        public string ref_date;
        /// <summary>
        /// The marketplace and the cash or bank account are header fields, repeated on each
        /// settlement row. Nothing else in the record ties rows of one batch together.
        /// </summary>
        [DataMember]
        public string market_place;
        [DataMember]
        public string cash_bank;
        [DataMember]
        public string narration;
        /// <summary>
        /// Per-row settlement fields. The amounts are text, so a blank or non-numeric value passes
        /// deserialization and only fails, if at all, when the consumer parses it.
        /// </summary>
        [DataMember]
        public string det_order_id;
        [DataMember]
        public string det_invoice_no;
        [DataMember]
        public string det_payment_type;
        [DataMember]
        public string det_fa_type;
        [DataMember]
        public string det_invoice_date;
        /// <summary>
        /// Bill amount, settlement amount and the charge and fee fields below are separate strings.
        /// The contract does not check any arithmetic between them, so a row with a bill of 1000,
        /// charges of 150 and a settlement of 900 deserializes without complaint.
        /// </summary>
        [DataMember]
        public string det_bill_amount;
        [DataMember]
        public string det_settlement_amount;
        [DataMember]
        public string det_reimbursement;
        /// <summary>
        /// det_total_charges sits beside the individual fa, marketing, collection, courier,
        /// commission and misc fees. Nothing here requires it to equal their sum.
        /// </summary>
        [DataMember]
        public string det_total_charges;
        [DataMember]
        public string det_service_tax;
        [DataMember]
        public string det_fa_fee;
        [DataMember]
        public string det_marketing_fee;
        [DataMember]
        public string det_collection_fee;
        [DataMember]
        public string det_courier_fee;
        [DataMember]
        public string det_commission;
        [DataMember]
        public string det_misc;
        [DataMember]
        public string det_self_offer_value;
        [DataMember]
        public string det_mp_offer_value;
        [DataMember]
        public string det_tcs;
        [DataMember]
        public string det_bill_id;
        [DataMember]
        public string det_remark;
        /// <summary>
        /// None of the det_ fields is marked IsRequired = false, which changes nothing: every one
        /// remains optional and defaults to null when absent.
        /// </summary>
        [DataMember]
        public string det_tds_reimbursement;   
    }

    /// <summary>
    /// Import shape for one dispatch line, with the header repeated per detail row. Party and
    /// shipping fields sit beside customs and freight fields, so one shape serves both local and
    /// import or export dispatches.
    /// </summary>
    [DataContract]
    public class AbIDispatchImport
    {
        
        [DataMember]
        public string branch;

        /// <summary>
        /// Dispatch is the only shape in this document with a warehouse field.
        /// </summary>
        [DataMember]
        public string warehouse;

        [DataMember]
        public string category;

        [DataMember]
        public string party;

        /// <summary>
        /// This is a plain DataMember here but flagged IsRequired = false in the order shape. Both
        /// forms are optional, so the difference has no effect on deserialization.
        /// </summary>
        [DataMember]
        public string party_email;

        [DataMember(IsRequired = false)]
        public string salesman;

        [DataMember]
        public string prefix;

        [DataMember]
        public string num;

        [DataMember]
        public string suffix;

        [DataMember]
        public string vno;

        [DataMember]
        public string vdate;

        [DataMember(IsRequired = false)]
        public string ref_no;

        [DataMember(IsRequired = false)]
        public string ref_date;

        [DataMember(IsRequired = false)]
        public string agent;

        [DataMember(IsRequired = false)]
        public string billing_address;

        [DataMember(IsRequired = false)]
        public string party_gst_no;

        /// <summary>
        /// The export and shipment details below are all optional strings. A dispatch that does not
        /// need them can leave them out, and they arrive as null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string destination;

        [DataMember(IsRequired = false)]
        public string document_through;

        [DataMember(IsRequired = false)]
        public string port_of_discharge;

        /// <summary>
        /// Counts and measures such as no_of_packet and weight are text, so the contract fixes
        /// neither units nor decimal format.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string no_of_packet;

        [DataMember(IsRequired = false)]
        public string port_of_landing;

        [DataMember(IsRequired = false)]
        public string buyer_gst_in;

        [DataMember(IsRequired = false)]
        public string shipping_charges;

        [DataMember(IsRequired = false)]
        public string shipping_charge_type;

        [DataMember(IsRequired = false)]
        public string shipping_company;

        [DataMember(IsRequired = false)]
        public string place_of_supply;

        [DataMember(IsRequired = false)]
        public string shipping_mode;

        [DataMember(IsRequired = false)]
        public string shipping_tracking_no;

        [DataMember(IsRequired = false)]
        public string shipping_date;

        [DataMember(IsRequired = false)]
        public string bill_of_entry_no;

        [DataMember(IsRequired = false)]
        public string bill_of_entry_date;

        [DataMember(IsRequired = false)]
        public string vehicle_no;

        [DataMember(IsRequired = false)]
        public string weight;

        [DataMember(IsRequired = false)]
        public string cha;

        [DataMember(IsRequired = false)]
        public string custom_duty;

        [DataMember(IsRequired = false)]
        public string freight;

        [DataMember(IsRequired = false)]
        public string other_overhead_exp;

        [DataMember]
        public string bill_value;

        [DataMember(IsRequired = false)]
        public string misc1_rate;

        [DataMember(IsRequired = false)]
        public string misc1_value;

        [DataMember(IsRequired = false)]
        public string misc2_rate;

        [DataMember(IsRequired = false)]
        public string misc2_value;

        [DataMember(IsRequired = false)]
        public string misc3_rate;

        [DataMember(IsRequired = false)]
        public string misc3_value;

        [DataMember(IsRequired = false)]
        public string round_off;

        /// <summary>
        /// This taxable and rate pair exists only on the dispatch shape; no other class here
        /// declares it.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string gst_tds_taxable;

        [DataMember(IsRequired = false)]
        public string gst_tds_tax_rate;

        [DataMember]
        public string bill_amount;

        [DataMember(IsRequired = false)]
        public string party_contact_person;

        [DataMember(IsRequired = false)]
        public string shipping_address;

        [DataMember(IsRequired = false)]
        public string narration;

        [DataMember(IsRequired = false)]
        public string gst_type;

        [DataMember(IsRequired = false)]
        public string udf1;

        [DataMember(IsRequired = false)]
        public string udf2;

        [DataMember(IsRequired = false)]
        public string udf3;

        [DataMember(IsRequired = false)]
        public string udf4;

        [DataMember(IsRequired = false)]
        public string udf5;

        /// <summary>
        /// Dispatch lines have no detail_tax or detail_tax_rate, which the order shape has. They do
        /// keep detail_taxable and detail_tax_amount further down.
        /// </summary>
        [DataMember]
        public string detail_sequence;

        [DataMember]
        public string detail_item;

        /// <summary>
        /// This class uses detail_sub_item where the others use detail_subitem. These are different
        /// wire names, and code that maps between the classes has to translate them.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string detail_sub_item;

        [DataMember(IsRequired = false)]
        public string detail_print_description;

        [DataMember]
        public string detail_unit;

        [DataMember]
        public string detail_qty;

        [DataMember]
        public string detail_rate;

        [DataMember]
        public string detail_amount;
     
        [DataMember]
        public string detail_pack_unit;
     
        [DataMember(IsRequired = false)]
        public string detail_grand_pack_unit;
     
        [DataMember]
        public string detail_pack_qty;

        /// <summary>
        /// Batch number, batch barcode, expiry and manufacturing dates travel per line, so two
        /// batches of the same item arrive as two records. The contract does not check that expiry
        /// comes after manufacture.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string detail_batch_no;

        [DataMember(IsRequired = false)]
        public string detail_batch_barcode;

        [DataMember(IsRequired = false)]
        public string detail_expiry_date;

        [DataMember(IsRequired = false)]
        public string detail_manufacturing_date;

        [DataMember(IsRequired = false)]
        public string detail_mrp;

        [DataMember(IsRequired = false)]
        public string detail_batch_sale_rate;

        [DataMember(IsRequired = false)]
        public string detail_attribute1;

        [DataMember(IsRequired = false)]
        public string detail_attribute2;

        [DataMember(IsRequired = false)]
        public string detail_attribute3;

        [DataMember(IsRequired = false)]
        public string detail_attribute4;

        [DataMember(IsRequired = false)]
        public string detail_attribute5;

        [DataMember(IsRequired = false)]
        public string detail_service_date;

        [DataMember(IsRequired = false)]
        public string detail_service_location;

        [DataMember(IsRequired = false)]
        public string detail_remark;

        /// <summary>
        /// Serial numbers for the line arrive as one string. Any list structure inside it is up to
        /// the sender and consumer to agree on.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string serial_detail;

        /// <summary>
        /// Free quantity is a separate string from detail_qty, and nothing here relates it to
        /// detail_amount.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string detail_free_qty;

        [DataMember(IsRequired = false)]
        public string detail_line_level_barcode;

        /// <summary>
        /// detail_sales_rate, detail_batch_sale_rate and detail_rate are three distinct members. A
        /// value sent under one name is never read into the others.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string detail_sales_rate;

        [DataMember(IsRequired = false)]
        public string detail_misc1_rate;

        [DataMember(IsRequired = false)]
        public string detail_misc1_value;

        [DataMember(IsRequired = false)]
        public string detail_misc2_rate;

        [DataMember(IsRequired = false)]
        public string detail_misc2_value;

        [DataMember(IsRequired = false)]
        public string detail_misc3_rate;

        [DataMember(IsRequired = false)]
        public string detail_misc3_value;

        [DataMember(IsRequired = false)]
        public string detail_taxable;

        [DataMember(IsRequired = false)]
        public string detail_tax_amount;

        [DataMember(IsRequired = false)]
        public string item_master_udf1;

        [DataMember(IsRequired = false)]
        public string item_master_udf2;

        [DataMember(IsRequired = false)]
        public string item_master_udf3;

        [DataMember(IsRequired = false)]
        public string item_master_udf4;

        [DataMember(IsRequired = false)]
        public string item_master_udf5;
    }

    /// <summary>
    /// Import shape for one leave application row, with one leave code and date range per record.
    /// </summary>
    [DataContract]
    public class AbILeaveApplicationImport
    {
        [DataMember]
        public string prefix;
        [DataMember]
        public string num;
        [DataMember]
        public string suffix;
        [DataMember]
        public string vno;
        [DataMember]
        public string vdate;
        [DataMember]
        public string resume_date;
        /// <summary>
        /// This shape has no branch field, so the employee field is the only person or place the
        /// record names besides its narration and remarks.
        /// </summary>
        [DataMember]
        public string employee;
        [DataMember]
        public string narration;
        [DataMember]
        public string remark_to_finance;
      
        [DataMember]
        public string leave_code;
        [DataMember]
        public string leave_in;
        /// <summary>
        /// from_date, to_date and resume_date are independent strings. The contract does not check
        /// that to_date falls on or after from_date, or that the resume date follows them.
        /// </summary>
        [DataMember]
        public string from_date;
        [DataMember]
        public string to_date;
        /// <summary>
        /// rate and amount are separate text values. The contract does not derive amount from rate
        /// and the leave dates.
        /// </summary>
        [DataMember]
        public string rate;
        [DataMember]
        public string amount;
        [DataMember]
        public string reason;
    }

    /// <summary>
    /// Import shape for one leave balance adjustment row. Whether the days are accrued or deducted
    /// travels as text in accrued_deduct, not as a signed value.
    /// </summary>
    [DataContract]
    public class AbILeaveAdjustmentImport
    {
        [DataMember]
        public string prefix;
        [DataMember]
        public string num;
        [DataMember]
        public string suffix;
        [DataMember]
        public string vno;
        [DataMember]
        public string vdate;
        [DataMember]
        public string employee;
        [DataMember]
        public string leave_code;
        /// <summary>
        /// The day count is text, so a fractional or signed value deserializes exactly as written.
        /// A signed value alongside accrued_deduct is not rejected here.
        /// </summary>
        [DataMember]
        public string days;
        [DataMember]
        public string accrued_deduct;
        [DataMember]
        public string remark;

    }

    /// <summary>
    /// Import shape for one timesheet row: hours booked by one employee for one customer on one
    /// date.
    /// </summary>
    [DataContract]
    public class AbITimesheetImport
    {
        [DataMember]
        public string prefix;
        [DataMember]
        public string num;
        [DataMember]
        public string suffix;
        [DataMember]
        public string vno;
        [DataMember]
        public string vdate;
        /// <summary>
        /// The record carries vdate and timesheet_date as separate strings, so the booked date need
        /// not match the voucher date.
        /// </summary>
        [DataMember]
        public string timesheet_date;
        [DataMember]
        public string branch;
        [DataMember]
        public string narration;
        [DataMember]
        public string employee;
        [DataMember]
        public string customer;
        /// <summary>
        /// These attributes lack the detail_ prefix the other shapes use, so their wire names
        /// differ from detail_attribute1 through detail_attribute5.
        /// </summary>
        [DataMember]
        public string attribute1;
        [DataMember]
        public string attribute2;
        [DataMember]
        public string attribute3;
        [DataMember]
        public string attribute4;
        [DataMember]
        public string attribute5;
        /// <summary>
        /// Project, work order, site and activity are flagged optional, while the attributes above
        /// are plain DataMember. Both forms are optional on the wire.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string project;
        [DataMember(IsRequired = false)]
        public string work_order;
        [DataMember(IsRequired = false)]
        public string site;
        [DataMember(IsRequired = false)]
        public string project_activity;
        /// <summary>
        /// Hours are text, so the contract itself rejects neither a value such as 7.5 nor one above
        /// 24. Any such rule is applied by the consumer.
        /// </summary>
        [DataMember]
        public string hours;
        [DataMember]
        public string detail_remark;
    }

    /// <summary>
    /// Import shape for a transfer between two tenders within a branch. Exactly one amount moves
    /// from from_tender to to_tender per record.
    /// </summary>
    [DataContract]
    public class AbITransferJournalImport
    {
        [DataMember]
        public string branch;
        [DataMember]
        public string category;
        /// <summary>
        /// Nothing here stops from_tender and to_tender from holding the same value.
        /// </summary>
        [DataMember]
        public string from_tender;
        [DataMember]
        public string to_tender;
        [DataMember]
        public string prefix;
        [DataMember]
        public string num;
        [DataMember]
        public string suffix;
        [DataMember]
        public string vno;
        [DataMember]
        public string vdate;
        /// <summary>
        /// tender_no, dated and bank_ref describe the instrument as text. dated is a second date
        /// string beside vdate, and the contract does not require the two to match.
        /// </summary>
        [DataMember]
        public string tender_no;
        [DataMember]
        public string dated;
        [DataMember]
        public string bank_ref;
        /// <summary>
        /// The amount is a string, so a negative, zero or empty value passes deserialization.
        /// Direction comes only from which tender is named in from_tender and which in to_tender.
        /// </summary>
        [DataMember]
        public string amount;
        [DataMember(IsRequired = false)]
        public string narration;
    }

    /// <summary>
    /// Import shape for a fund transfer from a tender at this branch to another location.
    /// </summary>
    [DataContract]
    public class AbInterBranchFundTransferImport
    {
        [DataMember]
        public string branch;
        [DataMember]
        public string category;
        /// <summary>
        /// One tender and a destination location take the place of the from and to tender pair in
        /// the transfer journal shape. The remaining fields match that shape by name.
        /// </summary>
        [DataMember]
        public string tender;
        [DataMember]
        public string to_location;
        [DataMember]
        public string prefix;
        [DataMember]
        public string num;
        [DataMember]
        public string suffix;
        [DataMember]
        public string vno;
        [DataMember]
        public string vdate;
        [DataMember]
        public string tender_no;
        [DataMember]
        public string dated;
        [DataMember]
        public string bank_ref;
        [DataMember]
        public string amount;
        /// <summary>
        /// This field has no DataMember, so a data contract class does not serialize it. It stays
        /// null on every instance received over the service, and setting it on the sending side has
        /// no effect on the other end.
        /// </summary>
        public string ReceiptPayment;
        /// <summary>
        /// This is the only member in this class flagged IsRequired = false. Like the others,
        /// omitting it leaves the field null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string narration;
    }
}
