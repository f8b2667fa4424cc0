/*
 * Flat input records for master and opening-balance imports, with each class holding one row of an
 * import. Every value, including quantities, rates, dates and yes/no style settings, is held as a
 * string, so conversion and validation happen wherever a row is consumed. Related data sits in
 * numbered or prefixed fields of the same row rather than in nested objects. DataMember(IsRequired
 * = false) declares a field optional to serializers that read data-contract attributes, and fields
 * without it carry no such marking.
 */
using System.Runtime.Serialization;
namespace ABServer
{
//Input Types
    public class AbIJobworkRateImport
    {
        public string Process;
        public string FinishItem;
        public string Rate;
    }

    /// <summary>
    /// Attribute row where Name and code identify the attribute and parent refers to another entry.
    /// Member casing is mixed, and any name-based mapping sees these exact spellings.
    /// </summary>
    public class AbIAttributeImport
    {
        public string Name;
        public string code;
        public string parent;
    }

    /// <summary>
    /// Opening-balance row for a POS counter holding the customer, the tender used, a contra
    /// ledger, a debit_credit marker and the amount, all as text.
    /// </summary>
    public class AbIOpeningPOSCustomerImport
    {
        public string counter;
        public string contra_ledger;
        public string customer;
        public string tender;
        public string debit_credit;
        public string amount;
    }

    /// <summary>
    /// Opening stock row placed by Branch and Warehouse and identified down to item, code,
    /// sub-item, unit and up to five attributes, with its own barcode and pack levels. Qty, the
    /// several rates and Amount are separate text fields, so no relation such as Qty times Rate is
    /// enforced here.
    /// </summary>
    public class AbIOpeningStockBarcodeImport
    {
        public string Branch;
        public string Warehouse;
        public string Item;
        public string Code;
        public string SubItem;
        public string Unit;
        public string Attribute1;
        public string Attribute2;
        public string Attribute3;
        public string Attribute4;
        public string Attribute5;
        public string Barcode;
        public string Pack;
        public string GPack;
        public string Qty;
        public string Rate;
        public string MRP;
        public string WholesaleRate;
        public string SalesRate;
        public string Amount;
    }
    /// <summary>
    /// Opening stock row with no branch or warehouse fields. Besides item, pack and amount data, it
    /// can carry one batch and up to three serial values per row.
    /// </summary>
    public class AbIOpeningStockImport
    {
        public string Item;
        public string Code;
        public string SubItem;
        public string Gpack;
        public string Pack;
        public string Qty;
        public string Rate;
        public string Amount;
        /// <summary>
        /// The fields from batch_no through batch_remark describe the batch the quantity belongs
        /// to: its barcode, dates, manufacturer, markups, rates and scheme quantities, all as
        /// unparsed text.
        /// </summary>
        public string batch_no;
        public string batch_barcode;
        public string batch_mrp;
        public string batch_manufacturing_date;
        public string batch_expiry_date;
        public string batch_manufacturer;
        public string batch_retailer_markup;
        public string batch_sales_rate;
        public string batch_wholesale_markup;
        public string batch_wholesale_rate;
        public string batch_dealer_markup;
        public string batch_dealer_rate;
        public string batch_purchase_rate;
        public string batch_cost_price;
        public string batch_scheme_on;
        public string batch_scheme_free_qty;
        public string batch_free_qty;
        public string batch_remark;
        /// <summary>
        /// At most three serial values fit in one row.
        /// </summary>
        public string Serial1;
        public string Serial2;
        public string Serial3;
    }

    /// <summary>
    /// Opening row for one fixed asset, with asset_no beside asset_prefix and asset_num. Purchase
    /// details, cost, opening_dep and bal_dep_month are kept as text alongside five attributes.
    /// </summary>
    public class AbIOpeningStockFixedAssetImport
    {
        public string Branch;
        public string asset_item;
        public string asset_no;
        public string asset_prefix;
        public string asset_num;
        public string purchase_date;
        public string purchase_bill_no;
        public string vendor;
        public string cost;
        public string opening_dep;
        public string bal_dep_month;
        public string attribute1;
        public string attribute2;
        public string attribute3;
        public string attribute4;
        public string attribute5;
    }

    /// <summary>
    /// Lead row where the first seven fields have no DataMember marking, while the address,
    /// classification and source fields after them are marked optional.
    /// </summary>
    public class AbIPartnerLeadImport
    {
        public string dated;
        public string company_name;
        public string title;
        public string first_name;
        public string last_name;
        public string phone_no;
        public string email_id;
        [DataMember(IsRequired = false)]
        public string address;
        [DataMember(IsRequired = false)]
        public string city;
        [DataMember(IsRequired = false)]
        public string state;
        [DataMember(IsRequired = false)]
        public string country;
        [DataMember(IsRequired = false)]
        public string business_type;
        [DataMember(IsRequired = false)]
        public string industry_name;
        [DataMember(IsRequired = false)]
        public string current_solution_name;
        [DataMember(IsRequired = false)]
        public string source_name;
        /// <summary>
        /// The campaign fields and partner_code are initialised to an empty string, so an instance
        /// created with new starts with these empty rather than null, unlike the other fields of
        /// this class.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string utm_source = string.Empty;
        [DataMember(IsRequired = false)]
        public string utm_medium = string.Empty;
        [DataMember(IsRequired = false)]
        public string utm_campaign = string.Empty;
        [DataMember(IsRequired = false)]
        public string utm_creative = string.Empty;
        [DataMember(IsRequired = false)]
        public string partner_code = string.Empty;
    }
    /// <summary>
    /// One specification value for one item, so an item with several specifications takes several
    /// rows.
    /// </summary>
    public class AbIItemSpecificationImport
    {
        public string item;
        public string specification;
        public string value;
    }
    /// <summary>
    /// Bill-of-material row mixing bill-level fields with the fields of a single raw-material line.
    /// The bill-level fields are name, the finished item and its quantity, and the by-product and
    /// its quantity. The raw-material fields carry the rm_ prefix, so one row holds one raw
    /// material.
    /// </summary>
    public class AbIBillOfMaterialImport
    {
        public string name;
        public string finish_item_name;
        public string finish_qty;
        public string byproduct_item_name;
        public string byproduct_qty;
        public string rm_item_name;
        public string rm_subitem_name;
        public string rm_qty;
        public string rm_unit_name;
        public string rm_attribute1;
        public string rm_attribute2;
        public string rm_attribute3;
        public string rm_attribute4;
        public string rm_attribute5;
        public string rm_rate;
        public string rm_amount;
        public string rm_remark;
        public string rm_print_description;
        public string rm_packunit_name;
        public string rm_gpackunit_name;
        public string rm_pack_qty;
        /// <summary>
        /// The rm_item_master_udf fields and rm_item_barcode carry item-master values for the raw
        /// material named in the same row.
        /// </summary>
        public string rm_item_master_udf1;
        public string rm_item_master_udf2;
        public string rm_item_master_udf3;
        public string rm_item_master_udf4;
        public string rm_item_master_udf5;
        public string rm_item_barcode;
    }

    /// <summary>
    /// Attendance row for one employee, identified by name and Code, on ForDate, with in and out
    /// times as text.
    /// </summary>
    public class AbIAttendanceImport
    {
        public string Employee;
        public string Code;
        public string ForDate;
        public string InTime;
        public string OutTime;
    }
    /// <summary>
    /// GST classification row. cess_rate, the sales and purchase tax codes and effective_from are
    /// unmarked, while the state cess settings and the threshold price with its tax code are marked
    /// optional.
    /// </summary>
    public class AbIGSTClassificationImport
    {
        public string name;
        public string code;
        public string cess_rate;
        public string effective_from;
        public string tax_code;
        public string tax_code_purchase;
        [DataMember(IsRequired = false)]
        public string state_cess_rate;
        [DataMember(IsRequired = false)]
        public string state_cess_cal;
        [DataMember(IsRequired = false)]
        public string cess_cal;
        [DataMember(IsRequired = false)]
        public string state_cess_on;
        [DataMember(IsRequired = false)]
        public string threshold_price;
        [DataMember(IsRequired = false)]
        public string threshold_tax_code;
    }
    /// <summary>
    /// Item master row in which blank lines split the fields into identity and units, sales,
    /// purchase, attributes and inventory settings. Unmarked fields such as type, stock_unit,
    /// pack_unit, procurement, gst_classification, both descriptions and both GL fields lack the
    /// optional marking that most others carry.
    /// </summary>
    public class AbIItemMasterImport
    {
        public string name;
        public string code;
        public string group;
        [DataMember(IsRequired = false)]
        public string item_category;
        [DataMember(IsRequired = false)]
        public string mapping_codes;
        [DataMember(IsRequired = false)]
        public string brand;
        public string type;
        [DataMember(IsRequired = false)]
        public string drug_type;
        [DataMember(IsRequired = false)]
        public string project_attribute;
        public string garment_item_type;
        public string ask_udf_in_document;
        public string SubItemApplicable;
        [DataMember(IsRequired = false)]
        public string print_barcode;
        public string gst_input_not_applicable;
        public string stock_unit;
        public string vat_tax_id;
        public string pack_unit;
        [DataMember(IsRequired = false)]
        public string gpack_unit;
        /// <summary>
        /// stock_vs_pack is unmarked, while pack_vs_gpack, like gpack_unit, is marked optional.
        /// </summary>
        public string stock_vs_pack;
        [DataMember(IsRequired = false)]
        public string pack_vs_gpack;

        public string procurement;
        public string gst_classification;
        [DataMember(IsRequired = false)]
        public string gst_classification_tax_code;
        public string sales_description;
        [DataMember(IsRequired = false)]
        public string sales_rate;
        [DataMember(IsRequired = false)]
        public string packet_barcode;
        [DataMember(IsRequired = false)]
        public string weigh_scale_barcode;
        [DataMember(IsRequired = false)]
        public string mrp;
        [DataMember(IsRequired = false)]
        public string wholesale_rate;
        [DataMember(IsRequired = false)]
        public string dealer_rate;
        [DataMember(IsRequired = false)]
        public string min_rate;
        [DataMember(IsRequired = false)]
        public string sales_misc_1;
        [DataMember(IsRequired = false)]
        public string sales_misc_2;
        [DataMember(IsRequired = false)]
        public string sales_misc_3;
        public string sales_gl;
        [DataMember(IsRequired = false)]
        public string salesman;

        public string purchase_description;
        [DataMember(IsRequired = false)]
        public string salt;
        [DataMember(IsRequired = false)]
        public string rack_box;
        [DataMember(IsRequired = false)]
        public string purchase_rate;
        [DataMember(IsRequired = false)]
        public string purchase_misc_1;
        [DataMember(IsRequired = false)]
        public string barcode;
        [DataMember(IsRequired = false)]
        public string barcode_prefix;
        [DataMember(IsRequired = false)]
        public string purchase_misc_2;
        [DataMember(IsRequired = false)]
        public string purchase_misc_3;
        public string purchase_gl;

        [DataMember(IsRequired = false)]
        public string attribute_1;
        [DataMember(IsRequired = false)]
        public string attribute_2;
        [DataMember(IsRequired = false)]
        public string attribute_3;
        [DataMember(IsRequired = false)]
        public string attribute_4;
        [DataMember(IsRequired = false)]
        public string attribute_5;
        [DataMember(IsRequired = false)]
        public string minimum_level;

        [DataMember(IsRequired = false)]
        public string item_mode;
        [DataMember(IsRequired = false)]
        public string rate_per;
        [DataMember(IsRequired = false)]
        public string rate_per_purchase;
        [DataMember(IsRequired = false)]
        public string inventory_gl;
        /// <summary>
        /// Unlike the fields around them, batch_wise_inventory and serial_tracking have no optional
        /// marking.
        /// </summary>
        public string batch_wise_inventory;
        public string serial_tracking;
        [DataMember(IsRequired = false)]
        public string input_dimension;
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
        [DataMember(IsRequired = false)]
        public string batch_wise_rate;
        [DataMember(IsRequired = false)]
        public string depreciation_gl;
        [DataMember(IsRequired = false)]
        public string markup_percentage;
    }
    /// <summary>
    /// Asset item master row with identity, group, unit and two GL references, none marked
    /// optional.
    /// </summary>
    public class AbIAssetItemMasterImport
    {
        public string name;
        public string code;
        public string group;
        public string unit;
        public string posting_gl;
        public string depreciation_gl;
    }

    /// <summary>
    /// Links one item, given by name and code, to a code in a named mapping master. Several
    /// mappings for one item take several rows.
    /// </summary>
    public class AbIItemMasterMappingCodeImport
    {
        public string name;
        public string code;
        public string mapping_master;
        public string mapping_code;
    }

    /// <summary>
    /// Brand row with an associated salesman.
    /// </summary>
    public class AbIBrandMasterImport
    {
        public string name;
        public string code;
        public string salesman;
    }

    /// <summary>
    /// Shipping address row belonging to the party named in under_party, with its own legal name
    /// and GSTN.
    /// </summary>
    public class AbIShippingAddressMasterImport
    {
        public string name;
        public string code;
        public string address;
        public string state;
        public string city;
        public string pin;
        public string phone;
        public string email;
        public string legal_name;
        public string gstn;
        public string under_party;
    }
    /// <summary>
    /// Bundle item row that combines item-master style identity, pricing and GST fields with
    /// bundle_item, bundle_qty and bundle_cost_per, which name one component per row.
    /// </summary>
    public class AbIItemMasterBundleImport
    {
        public string name;
        public string code;
        public string group;
        [DataMember(IsRequired = false)]
        public string barcode;
        [DataMember(IsRequired = false)]
        public string packet_barcode;
        [DataMember(IsRequired = false)]
        public string item_category;
        [DataMember(IsRequired = false)]
        public string brand;
        public string stock_unit;
        public string mapping_codes;
        public string gst_classification;
        public string gst_classification_tax_code;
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

        public string bundle_item;
        public string bundle_qty;
        public string bundle_cost_per;

        [DataMember(IsRequired = false)]
        public string mrp;
        [DataMember(IsRequired = false)]
        public string min_rate;
        [DataMember(IsRequired = false)]
        public string sales_misc_1;
        [DataMember(IsRequired = false)]
        public string sales_misc_2;
        [DataMember(IsRequired = false)]
        public string sales_misc_3;
        [DataMember(IsRequired = false)]
        public string sales_rate;

        [DataMember(IsRequired = false)]
        public string purchase_rate;
        [DataMember(IsRequired = false)]
        public string purchase_misc_1;
        [DataMember(IsRequired = false)]
        public string purchase_misc_2;
        [DataMember(IsRequired = false)]
        public string purchase_misc_3;
    }
}
