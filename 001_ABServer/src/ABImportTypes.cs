using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace ABServer {
    #region Classes

    /// <summary>
    /// Holds one row of a sub-item master import as plain public string fields, with no
    /// constructor, properties or logic. Rates, percentages and codes all stay text, so a value
    /// such as "12.50", an empty string or null is stored exactly as given; any parsing or range
    /// checking happens wherever these objects are read.
    /// </summary>
    public class AbISubItemMasterImport {

        /// <summary>
        /// The four leading fields (name, code, item_name, item_code) carry no DataMember
        /// attribute, unlike every field after them; like all fields here they default to null when
        /// nothing sets them.
        /// </summary>
        public String name;
        public String code;
        public String item_name;
        public String item_code;
        /// <summary>
        /// IsRequired = false means a DataContractSerializer reading this member accepts input
        /// where it is absent and leaves the field at null instead of failing.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String barcode;
        [DataMember(IsRequired = false)]
        public String mapping_code;
        [DataMember(IsRequired = false)]
        public String attribute_1;
        [DataMember(IsRequired = false)]
        public String attribute_2;
        [DataMember(IsRequired = false)]
        public String attribute_3;
        [DataMember(IsRequired = false)]
        public String attribute_4;
        [DataMember(IsRequired = false)]
        public String attribute_5;
        /// <summary>
        /// The sales and purchase pricing fields are strings, so no number format, currency or
        /// decimal separator is enforced by this type.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String sales_rate;
        [DataMember(IsRequired = false)]
        public String rate_per;
        [DataMember(IsRequired = false)]
        public String mrp;
        [DataMember(IsRequired = false)]
        public String min_rate;
        [DataMember(IsRequired = false)]
        public String purchase_rate;
        [DataMember(IsRequired = false)]
        public String rate_per_purchase;
        [DataMember(IsRequired = false)]
        public String markup_percentage;
        /// <summary>
        /// The three purchase and three sales misc fields are all plain optional strings.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String purchase_misc_1;
        [DataMember(IsRequired = false)]
        public String purchase_misc_2;
        [DataMember(IsRequired = false)]
        public String purchase_misc_3;
        [DataMember(IsRequired = false)]
        public String sales_misc_1;
        [DataMember(IsRequired = false)]
        public String sales_misc_2;
        [DataMember(IsRequired = false)]
        public String sales_misc_3;
    }

    /// <summary>
    /// Holds one bank statement line. Every field is marked DataMember with no arguments, so
    /// IsRequired keeps its default of false and any field may be missing on input, leaving it
    /// null.
    /// </summary>
    public class AbIBankStatementImport {
        [DataMember]
        public String txn_date;
        [DataMember]
        public String debit_credit;
        /// <summary>
        /// Both a single amount with a debit_credit marker and separate debit_amount and
        /// credit_amount fields exist. Nothing in the type ties them together, so a row may fill
        /// either form, both or neither.
        /// </summary>
        [DataMember]
        public String amount;
        [DataMember]
        public String debit_amount;
        [DataMember]
        public String credit_amount;
        [DataMember]
        public String cheque_no;
        /// <summary>
        /// value_date sits beside txn_date as a second date, and both are raw text with no format
        /// fixed here.
        /// </summary>
        [DataMember]
        public String value_date;
        [DataMember]
        public String remark;
        [DataMember]
        public String trans_id;
        [DataMember]
        public String type;

    }

    /// <summary>
    /// Holds one point-of-sale customer record as string fields: identity and loyalty data, a
    /// single address block, map coordinates and five user-defined fields. Only gst_no, territory
    /// and udf1 to udf5 carry the optional DataMember marker.
    /// </summary>
    public class AbIPOSPartyMasterImport {
        public String name;
        public String code;
        public String gender;
        public String dob;
        public String loyalty_card_type;
        public String card_no;
        [DataMember(IsRequired = false)]
        public String gst_no;
        /// <summary>
        /// Opening loyalty points are text, so a value like "150" is not checked as a number in
        /// this type.
        /// </summary>
        public String opening_loyality_points;
        public String marital_status;
        public String anniversary;
        public String spouse_name;
        public String password;
        public String referal_code;
        public String other_area;
        public String address;
        public String country;
        public String state;
        public String city;
        [DataMember(IsRequired = false)]
        public String territory;
        public String pin;
        public String phone;
        public String email;
        /// <summary>
        /// longitude and latitude are separate strings, so nothing here keeps them paired or within
        /// coordinate ranges.
        /// </summary>
        public String longitude;
        public String latitude;
        [DataMember(IsRequired = false)]
        public String udf1;
        [DataMember(IsRequired = false)]
        public String udf2;
        [DataMember(IsRequired = false)]
        public String udf3;
        [DataMember(IsRequired = false)]
        public String udf4;
        [DataMember(IsRequired = false)]
        public String udf5;
    }
    /// <summary>
    /// Holds one prospect record: contact and address fields, tax identifiers, bank details, social
    /// links, size figures and five user-defined fields, all as strings.
    /// </summary>
    public class AbIProspectMasterImport {
        public String name;
        public String code;
        public String contact_person;
        [DataMember(IsRequired = false)]
        public String address;
        /// <summary>
        /// country has no attribute while state, city and pin below are marked optional.
        /// </summary>
        public String country;
        [DataMember(IsRequired = false)]
        public String state;
        [DataMember(IsRequired = false)]
        public String city;
        [DataMember(IsRequired = false)]
        public String pin;
        [DataMember(IsRequired = false)]
        public String phone;
        [DataMember(IsRequired = false)]
        public String email;
        [DataMember(IsRequired = false)]
        public String longitude;
        [DataMember(IsRequired = false)]
        public String latitude;
        [DataMember(IsRequired = false)]
        public String category;
        /// <summary>
        /// gst, cin and pan carry no attribute, unlike the optional contact fields above them.
        /// </summary>
        public String gst;
        public String cin;
        public String pan;

        public String bank_name;
        public String bank_branch;
        public String bank_account_no;
        public String bank_rtgs_no;

        public String website;
        public String facebook;
        public String skype;
        public String twitter;
        public String linkedin;
        /// <summary>
        /// turn_over and no_of_employee are text, so a figure such as "250" is not read as a number
        /// here.
        /// </summary>
        public String turn_over;
        public String no_of_employee;

        [DataMember(IsRequired = false)]
        public String udf1;
        [DataMember(IsRequired = false)]
        public String udf2;
        [DataMember(IsRequired = false)]
        public String udf3;
        [DataMember(IsRequired = false)]
        public String udf4;
        [DataMember(IsRequired = false)]
        public String udf5;
    }
    /// <summary>
    /// Holds one party master record with separate billing and shipping address blocks, tax and
    /// payment terms, pricing and sales links, bank details, social links, user-defined fields and
    /// mobile-access settings. Every field except name, code, print_name and billing_country is
    /// marked optional.
    /// </summary>
    public class AbIPartyMasterImport {
        public String name;
        public String code;
        public String print_name;
        [DataMember(IsRequired = false)]
        public String under_party;
        [DataMember(IsRequired = false)]
        public String firm_type;
        [DataMember(IsRequired = false)]
        public String territory;
        [DataMember(IsRequired = false)]
        public String contact_person;
        [DataMember(IsRequired = false)]
        public String id_name;
        [DataMember(IsRequired = false)]
        public String dl_no;

        /// <summary>
        /// The billing block mirrors the shipping block field for field, from address through
        /// latitude.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String billing_address;
        public String billing_country;
        [DataMember(IsRequired = false)]
        public String billing_state;
        [DataMember(IsRequired = false)]
        public String billing_city;
        [DataMember(IsRequired = false)]
        public String billing_pin;
        [DataMember(IsRequired = false)]
        public String billing_phone;
        [DataMember(IsRequired = false)]
        public String billing_email;
        [DataMember(IsRequired = false)]
        public String billing_longitude;
        [DataMember(IsRequired = false)]
        public String billing_latitude;

        /// <summary>
        /// shipping_address_same is a string rather than a bool, so which text counts as yes is
        /// decided by the code reading it; the shipping fields below are kept regardless of its
        /// value.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String shipping_address_same;
        [DataMember(IsRequired = false)]
        public String shipping_address;
        [DataMember(IsRequired = false)]
        public String shipping_country;
        [DataMember(IsRequired = false)]
        public String shipping_state;
        [DataMember(IsRequired = false)]
        public String shipping_city;
        [DataMember(IsRequired = false)]
        public String shipping_pin;
        [DataMember(IsRequired = false)]
        public String shipping_phone;
        [DataMember(IsRequired = false)]
        public String shipping_email;
        [DataMember(IsRequired = false)]
        public String shipping_longitude;
        [DataMember(IsRequired = false)]
        public String shipping_latitude;

        [DataMember(IsRequired = false)]
        public String gst;
        [DataMember(IsRequired = false)]
        public String gst_category;
        /// <summary>
        /// With no Name set on DataMember, the serialized member name follows this exact PascalCase
        /// spelling, unlike the snake_case names around it.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String GSTEffectiveFrom;
        [DataMember(IsRequired = false)]
        public String cin;
        [DataMember(IsRequired = false)]
        public String pan;

        [DataMember(IsRequired = false)]
        public String tds_section;
        [DataMember(IsRequired = false)]
        public String payment_term;

        [DataMember(IsRequired = false)]
        public String price_category;
        [DataMember(IsRequired = false)]
        public String barcode_rate;
        [DataMember(IsRequired = false)]
        public String sales_executive;
        [DataMember(IsRequired = false)]
        public String agent;
        [DataMember(IsRequired = false)]
        public String transporter;
        [DataMember(IsRequired = false)]
        public String root_map;
        /// <summary>
        /// credit_limit is text, so a value like "50000" is not parsed or bounded in this type.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String credit_limit;

        [DataMember(IsRequired = false)]
        public String bank_name;
        [DataMember(IsRequired = false)]
        public String bank_branch;
        [DataMember(IsRequired = false)]
        public String bank_account_no;
        [DataMember(IsRequired = false)]
        public String bank_rtgs_no;
        /// <summary>
        /// This attribute applies to party_category across the blank line, since an attribute
        /// attaches to the next declaration.
        /// </summary>
        [DataMember(IsRequired = false)]

        public String party_category;

        [DataMember(IsRequired = false)]
        public String website;
        [DataMember(IsRequired = false)]
        public String facebook;
        [DataMember(IsRequired = false)]
        public String skype;
        [DataMember(IsRequired = false)]
        public String twitter;
        [DataMember(IsRequired = false)]
        public String linkedin;

        [DataMember(IsRequired = false)]
        public String under_ledger;

        [DataMember(IsRequired = false)]
        public String udf1;
        [DataMember(IsRequired = false)]
        public String udf2;
        [DataMember(IsRequired = false)]
        public String udf3;
        [DataMember(IsRequired = false)]
        public String udf4;
        [DataMember(IsRequired = false)]
        public String udf5;

        /// <summary>
        /// allow_mobile_access and mobile_access_password are both strings held side by side.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String allow_mobile_access;
        [DataMember(IsRequired = false)]
        public String mobile_access_password;
        [DataMember(IsRequired = false)]
        public String customer_on_watch;
        /// <summary>
        /// customer_on_watch and is_common are flag-like values stored as text, not bool.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String is_common;
    }
    /// <summary>
    /// Holds one employee record: personal details, current and permanent address blocks, an
    /// emergency contact, employment dates, identity document numbers, bank details, user-defined
    /// fields, and salary settings with salary component amounts. All values are strings.
    /// </summary>
    public class AbIEmployeeMasterImport {
        public String name;
        public String code;
        public String father_name;
        public String mother_name;
        public String marital_status;
        public String dob;
        public String spouse_name;
        public String sex;
        public String anniversary;
        public String blood_group;
        public String religion;
        public String nationality;
        public String current_address;
        public String current_country;
        public String current_state;
        public String current_city;
        public String current_pin;
        public String current_phone;
        public String current_email;
        public String current_longitude;
        public String current_latitude;
        public String permanent_address;
        public String permanent_country;
        public String permanent_state;
        public String permanent_city;
        public String permanent_pin;
        public String permanent_phone;
        public String permanent_email;
        public String permanent_longitude;
        public String permanent_latitude;
        public String emergency_contact_name;
        public String relation;
        public String cell_no;
        public String phone_no;
        public String email;
        public String city_type;
        /// <summary>
        /// joining_date, confirmation_date and left_date are raw text with no date format or order
        /// enforced here.
        /// </summary>
        public String joining_date;
        public String confirmation_date;
        public String left_date;
        /// <summary>
        /// probation_months and notice_days are counts held as strings.
        /// </summary>
        public String probation_months;
        public String notice_days;
        public String salary_wages;
        public String sourcing;
        public String skill_set;
        /// <summary>
        /// billing_item is the only field in this upper block marked optional.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String billing_item;
        public String pan_no;
        public String uan_no;
        public String voter_card_no;
        public String civil_id_no;
        public String aadhar_card_no;
        public String passport_no;
        public String dl_no;
        public String visa_valid_upto;
        public String passport_valid_upto;
        public String dl_valid_upto;
        public String esi_no;
        public String esi_start_date;
        public String pf_no;
        public String pf_start_date;
        public String bank;
        public String bank_banrch;
        public String bank_ac_no;
        public String swift_code;
        public String ac_holder_name;
        public String allow_mobile_access;
        public String mobile_access_password;
        public String card_no;
        public String udf1;
        public String udf2;
        public String udf3;
        public String udf4;
        public String udf5;

        // Salary Details
        public String prof_tax_applicable;
        /// <summary>
        /// The applicability flags and assignment fields after the salary heading carry no
        /// attribute, while the sal_ amounts below are all optional.
        /// </summary>
        public String lwf_applicable;
        public String overtime_applicable;
        public String effective_from;
        public String branch;
        public String department;
        public String designation;
        public String category;
        public String shift;
        public String late_in_rule;
        public String early_out_rule;

        /// <summary>
        /// Each sal_ field is one salary component kept as text, so the fields are not summed or
        /// cross-checked here.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String sal_ctc;
        [DataMember(IsRequired = false)]
        public String sal_esi_employee;
        [DataMember(IsRequired = false)]
        public String sal_esi_employer;
        [DataMember(IsRequired = false)]
        public String sal_in_hand;
        [DataMember(IsRequired = false)]
        public String sal_lwf_employee;
        [DataMember(IsRequired = false)]
        public String sal_lwf_employer;
        [DataMember(IsRequired = false)]
        public String sal_misc1;
        [DataMember(IsRequired = false)]
        public String sal_misc2;
        [DataMember(IsRequired = false)]
        public String sal_misc3;
        [DataMember(IsRequired = false)]
        public String sal_misc4;
        [DataMember(IsRequired = false)]
        public String sal_misc5;
        [DataMember(IsRequired = false)]
        public String sal_misc6;
        [DataMember(IsRequired = false)]
        public String sal_misc7;
        [DataMember(IsRequired = false)]
        public String sal_misc8;
        [DataMember(IsRequired = false)]
        public String sal_misc9;
        [DataMember(IsRequired = false)]
        public String sal_misc10;
        [DataMember(IsRequired = false)]
        public String sal_pf_employee;
        [DataMember(IsRequired = false)]
        public String sal_vpf;
        [DataMember(IsRequired = false)]
        public String sal_pf_employer;
        [DataMember(IsRequired = false)]
        public String sal_professional_tax;
        [DataMember(IsRequired = false)]
        public String sal_tds;
    }
    /// <summary>
    /// Holds one flat point-of-sale invoice record: header fields (voucher number parts, date,
    /// customer, salesman, tax style, totals and misc charges) and detail fields (item, quantities,
    /// rates, tax, batch data) share a single object. Each instance therefore carries one header
    /// together with one set of detail values.
    /// </summary>
    public class AbIPOSInvoiceImport {

        /// <summary>
        /// prefix, num, suffix and vno are stored separately, and this type does not derive one
        /// from the others.
        /// </summary>
        public String prefix;
        public String num;
        public String suffix;
        public String vno;
        public String vdate;
        public String counter;
        public String customer;
        public String customer_phone;
        public String customer_state;

        public String salesman;
        [DataMember(IsRequired = false)]
        public String agent;

        public String narration;
        public String coupon;

        [DataMember(IsRequired = false)]
        public String pos_party_gst_no;

        [DataMember(IsRequired = false)]
        public String ref_no;
        [DataMember(IsRequired = false)]
        public String billing_address;
        [DataMember(IsRequired = false)]
        public String shipping_address;
        [DataMember(IsRequired = false)]
        public String ref_date;

        /// <summary>
        /// The five user-defined fields sit between blank lines and carry no attribute.
        /// </summary>
        public String udf1;

        public String udf2;

        public String udf3;

        public String udf4;

        public String udf5;

        /// <summary>
        /// bill_amount and bill_value are distinct text fields, and nothing here checks them
        /// against the detail amounts.
        /// </summary>
        public String gst_type;
        public String bill_amount;
        public String bill_value;

        /// <summary>
        /// Each misc charge has a rate and a value field at header level, and detail_misc fields
        /// below repeat the pair per detail.
        /// </summary>
        public String misc1_rate;
        public String misc2_rate;
        public String misc3_rate;

        public String misc1_value;

        public String misc2_value;

        public String misc3_value;

        public String round_off;
        public String tax_style;
        [DataMember(IsRequired = false)]
        public String delivery_type;

        public String ledger_attribute1;
        public String ledger_attribute2;
        public String ledger_attribute3;
        public String ledger_attribute4;
        public String ledger_attribute5;

        /// <summary>
        /// Fields from here on carry the detail_ prefix; detail_item has no attribute while
        /// sequence, sub-item and description are optional.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String detail_sequence;
        public String detail_item;
        [DataMember(IsRequired = false)]
        public String detail_sub_item;
        [DataMember(IsRequired = false)]
        public String detail_print_description;

        /// <summary>
        /// item_master_udf1 to udf5 are optional and kept next to the detail fields.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String item_master_udf1;
        [DataMember(IsRequired = false)]
        public String item_master_udf2;
        [DataMember(IsRequired = false)]
        public String item_master_udf3;
        [DataMember(IsRequired = false)]
        public String item_master_udf4;
        [DataMember(IsRequired = false)]
        public String item_master_udf5;

        /// <summary>
        /// Unit, quantity and pack fields are kept apart as text; no conversion between unit and
        /// pack quantity happens here.
        /// </summary>
        public String detail_unit;

        public String detail_qty;

        public String detail_pack_unit;

        [DataMember(IsRequired = false)]
        public String detail_grand_pack_unit;

        public String detail_pack_qty;

        public String detail_rate;

        public String detail_amount;

        public String detail_tax;

        public String detail_taxable;

        public String detail_tax_amount;

        /// <summary>
        /// Cess amount and rate are optional, while detail_tax_rate just below carries no
        /// attribute.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String detail_cess_amount;
        [DataMember(IsRequired = false)]
        public String detail_cess_rate;
        public String detail_tax_rate;

        [DataMember(IsRequired = false)]
        public String detail_misc1_rate;
        [DataMember(IsRequired = false)]
        public String detail_misc1_value;
        [DataMember(IsRequired = false)]
        public String detail_misc2_rate;
        [DataMember(IsRequired = false)]
        public String detail_misc2_value;
        [DataMember(IsRequired = false)]
        public String detail_misc3_rate;
        [DataMember(IsRequired = false)]
        public String detail_misc3_value;

        [DataMember(IsRequired = false)]
        public String detail_effective_rate;

        [DataMember(IsRequired = false)]
        public String detail_attribute1;
        [DataMember(IsRequired = false)]
        public String detail_attribute2;
        [DataMember(IsRequired = false)]
        public String detail_attribute3;
        [DataMember(IsRequired = false)]
        public String detail_attribute4;
        [DataMember(IsRequired = false)]
        public String detail_attribute5;
        [DataMember(IsRequired = false)]
        public String detail_service_date;
        [DataMember(IsRequired = false)]
        public String detail_service_location;
        /// <summary>
        /// detail_posting_gl is the only unmarked field among the later detail fields.
        /// </summary>
        public String detail_posting_gl;
        [DataMember(IsRequired = false)]
        public String detail_remark;
        /// <summary>
        /// Batch number, expiry and manufacturing dates, MRP and batch sale rate are all optional
        /// strings.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String detail_batch_no;
        [DataMember(IsRequired = false)]
        public String detail_expiry_date;
        [DataMember(IsRequired = false)]
        public String detail_manufacturing_date;
        [DataMember(IsRequired = false)]
        public String detail_mrp;
        [DataMember(IsRequired = false)]
        public String detail_batch_sale_rate;

        /// <summary>
        /// serial_detail is a single string per record rather than a list.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String serial_detail;
        // Free Qty
        [DataMember(IsRequired = false)]
        public String detail_free_qty;

        /// <summary>
        /// tender_detail is also one optional string, the last field of the invoice record.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String tender_detail;
    }
    #endregion
}
