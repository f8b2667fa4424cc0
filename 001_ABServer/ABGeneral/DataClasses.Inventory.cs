/*
 * Defines the inventory-side data contracts the server exchanges: masters such as items, brands,
 * locations, bills of material and specifications, and vouchers such as asset transfers, BOM
 * production, job cards, job work and the cashew production stages. Every class is a
 * [DataContract] whose public fields are [DataMember]s, so field names and types make up the wire
 * format. Classes that implement IABAPIClasses expose SetDefaultValuesAndCleanData, IsValid and
 * GetVoucherDetail, and each one passes the whole object to AbDataClassHelper or AbVoucherHelper.
 * No class here checks, derives or totals any value itself; callers fill every field, related ones
 * included.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.Serialization;

namespace ABGeneral
{
    [DataContract]
    public partial class ABAddressInfo
    {
        /// <summary>
        /// Every address member is a string, latitude, longitude and pin included, so
        /// deserialization applies no numeric or format check; any parsing falls to the code that
        /// reads them.
        /// </summary>
        [DataMember]
        public string address;
        [DataMember]
        public string city;
        /// <summary>
        /// city and state sit beside city_name and state_name, and nothing here keeps each id and
        /// its name in step, so whoever fills the object must set both.
        /// </summary>
        [DataMember]
        public string city_name;
        [DataMember]
        public string country;
        [DataMember]
        public string email;
        [DataMember]
        public string latitude;
        [DataMember]
        public string longitude;
        [DataMember]
        public string phone;
        [DataMember]
        public string pin;
        [DataMember]
        public string state;
        [DataMember]
        public string state_name;
    }

    [DataContract]
    public partial class AbBatchInfo
    {
        /// <summary>
        /// Passes this batch to AbDataClassHelper.Clean. The class does not implement
        /// IABAPIClasses, so it offers no IsValid or GetVoucherDetail of its own.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public string barcode;
        /// <summary>
        /// batch_gpack_qty, batch_pack_qty and batch_qty are three independent doubles; nothing in
        /// the class converts between them, and an absent member deserializes as 0.
        /// </summary>
        [DataMember]
        public double batch_gpack_qty;
        [DataMember]
        public string batch_no;
        [DataMember]
        public double batch_pack_qty;
        [DataMember]
        public double batch_qty;
        /// <summary>
        /// expiry_date and manufacturing_date are strings, not DateTime, so comparing or sorting
        /// them depends on the text format the sender used.
        /// </summary>
        [DataMember]
        public string expiry_date;
        [DataMember]
        public double free_qty;
        [DataMember]
        public string item_id;
        [DataMember]
        public string manufacturer_name;
        [DataMember]
        public string manufacturing_date;
        /// <summary>
        /// mrp and sale_rate are binary doubles, so a sum such as 0.1 + 0.2 comes out as
        /// 0.30000000000000004; any rounding to currency precision is left to the code that uses
        /// these values.
        /// </summary>
        [DataMember]
        public double mrp;
        [DataMember]
        public double sale_rate;
        [DataMember]
        public string sub_item_id;
        [DataMember]
        public string warehouse_id;
    }

    [DataContract]
    public partial class AbBatchRateInfo
    {
        /// <summary>
        /// A rate and three misc rates, all doubles that default to 0 when a member is absent from
        /// the payload.
        /// </summary>
        [DataMember]
        public double misc1_rate;
        [DataMember]
        public double misc2_rate;
        [DataMember]
        public double misc3_rate;
        [DataMember]
        public double rate;
    }

    [DataContract]
    public partial class AbBOMInfo
    {
        /// <summary>
        /// Field initializers only run when the object is built in code. The data-contract
        /// serializers skip constructors and initializers, so a member missing from an incoming
        /// payload leaves this reference null, not an empty AbIIDValue.
        /// </summary>
        [DataMember]
        public AbIIDValue byproduct_item = new AbIIDValue();
        [DataMember]
        public AbIIDValue finish_item = new AbIIDValue();
        [DataMember]
        public double finish_qty;
        /// <summary>
        /// Raw materials here are AbItemDetail rows, while AbIBillOfMaterial keeps its lines as
        /// AbIBillOfMaterialDetail, so the two shapes cannot be assigned to each other directly.
        /// </summary>
        [DataMember]
        public List<AbItemDetail> rm_detail = new List<AbItemDetail>();
    }

    [DataContract]
    public partial class ABBrand
    {
        /// <summary>
        /// The image bytes travel inline, base64-encoded by the data-contract serializers, next to
        /// image_url; both can be set at once and nothing here chooses between them.
        /// </summary>
        [DataMember]
        public byte[] brand_image;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        /// <summary>
        /// fl_names starts as an empty list for objects created in code, but is null after
        /// deserialization if the payload omits it.
        /// </summary>
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id;
        [DataMember]
        public string image_url;
        /// <summary>
        /// A bool that defaults to false, so a brand arriving without this member counts as active.
        /// </summary>
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name;
        [DataMember]
        public string salesman_id;
    }

    [DataContract]
    public partial class AbBrandStatus
    {
        /// <summary>
        /// status is a bare int with no enum, so the meaning of each value is not defined in this
        /// class.
        /// </summary>
        [DataMember]
        public string id;
        [DataMember]
        public int status;
    }

    [DataContract]
    public partial class ABBundle
    {
        /// <summary>
        /// One component line of an item's bundles list. Nothing here checks cost_percentage across
        /// lines: two lines at 60 and 50 stay as given even though they total 110.
        /// </summary>
        [DataMember]
        public double cost_percentage;
        [DataMember]
        public string item_id;
        [DataMember]
        public double qty;
    }

    [DataContract]
    public partial class AbGroupStatus
    {
        /// <summary>
        /// Same id/status shape as AbBrandStatus, plus hsn_id carried with the group.
        /// </summary>
        [DataMember]
        public string hsn_id;
        [DataMember]
        public string id;
        [DataMember]
        public int status;
    }

    [DataContract]
    public partial class AbIAssetInfo
    {
        /// <summary>
        /// Five fixed attribute slots, numbered 1 to 5. The same layout recurs as
        /// from_attribute1–5, finish_attribute_1–5 and attrib1–5 in the classes below.
        /// </summary>
        [DataMember]
        public AbIIDValue attribute1 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attribute2 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attribute3 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attribute4 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attribute5 = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIAssetToInventory : IABAPIClasses
    {
        /// <summary>
        /// Passes the whole voucher to AbDataClassHelper.Clean; this call takes no vtype, unlike
        /// IsValid and GetVoucherDetail.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        /// <summary>
        /// The voucher carries two item references, asset_item and inventory_item further down,
        /// each as its own AbIIDValue.
        /// </summary>
        [DataMember]
        public AbIIDValue asset_item = new AbIIDValue();
        [DataMember]
        public string asset_no;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        /// <summary>
        /// The from_attribute1–5 slots mirror the five slots of AbIAssetInfo, but here they sit
        /// flat on the voucher rather than inside a nested object.
        /// </summary>
        [DataMember]
        public AbIIDValue from_attribute1 = new AbIIDValue();
        [DataMember]
        public AbIIDValue from_attribute2 = new AbIIDValue();
        [DataMember]
        public AbIIDValue from_attribute3 = new AbIIDValue();
        [DataMember]
        public AbIIDValue from_attribute4 = new AbIIDValue();
        [DataMember]
        public AbIIDValue from_attribute5 = new AbIIDValue();
        [DataMember]
        public string id;
        [DataMember]
        public AbIIDValue inventory_item = new AbIIDValue();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        /// <summary>
        /// vdate is a string, so its format is whatever sender and AbVoucherHelper agree on;
        /// nothing here parses it.
        /// </summary>
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();

        /// <summary>
        /// Forwards this voucher, the menu type and the delete flag to AbVoucherHelper.IsValid and
        /// returns its ABServiceRetObject unchanged. The same entry point serves save and delete
        /// checks, and is_delete tells the helper which one applies.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        /// <summary>
        /// Forwards to AbVoucherHelper.GetVoucherDetail with the menu type and returns its
        /// AbIVoucherApprovalInfo as is.
        /// </summary>
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public partial class AbIAssetTransfer : IABAPIClasses
    {
        /// <summary>
        /// amount is stored as given; nothing here derives it from the asset or the party.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public AbIIDValue asset_item = new AbIIDValue();
        /// <summary>
        /// attachments starts empty for objects made in code and is null after deserialization when
        /// the payload omits it.
        /// </summary>
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        /// <summary>
        /// id, remark and vdate start as empty strings here, unlike most vouchers in this file
        /// where they start null. That default holds only for objects built in code, because
        /// deserialization skips initializers.
        /// </summary>
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public string remark = "";
        /// <summary>
        /// udf_list holds bare values with no names, so each value is told apart only by its
        /// position in the list.
        /// </summary>
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        /// <summary>
        /// Same forwarding as the other vouchers. Declaring these methods after the fields changes
        /// nothing in the contract, since methods are not data members.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }
        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public partial class AbIBarcode
    {
        /// <summary>
        /// Passes this barcode row to AbDataClassHelper.Clean; the class has no IsValid of its own.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        /// <summary>
        /// The attrib1–5 slots are AbIIDValue references, while AbIBarcodeOpeningItemDetail carries
        /// the same five as plain string ids.
        /// </summary>
        [DataMember]
        public AbIIDValue attrib1 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attrib2 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attrib3 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attrib4 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attrib5 = new AbIIDValue();
        [DataMember]
        public string barcode;
        /// <summary>
        /// Each markup percentage sits beside its rate, and the class recomputes neither from the
        /// other. With pur_rate 100 and markup_per 20, sales_rate stays whatever the sender put in;
        /// it does not become 120 here.
        /// </summary>
        [DataMember]
        public double dealer_markup_per;
        [DataMember]
        public double dealer_rate;
        /// <summary>
        /// gpack_qty, pack_qty and qty are separate doubles; no conversion between the three levels
        /// happens in this class.
        /// </summary>
        [DataMember]
        public double gpack_qty;
        [DataMember]
        public double markup_per;
        [DataMember]
        public double mrp;
        [DataMember]
        public double pack_qty;
        [DataMember]
        public double pur_rate;
        [DataMember]
        public double qty;
        [DataMember]
        public double sales_rate;
        [DataMember]
        public double wholesale_rate;
        [DataMember]
        public double wholesales_markup_per;
    }

    [DataContract]
    public partial class AbIBarcodeOpeningItemDetail
    {
        /// <summary>
        /// amount is stored, not computed: a row with qty 10 and rate 5 keeps whatever amount it
        /// was sent rather than 50.
        /// </summary>
        [DataMember]
        public double amount;
        /// <summary>
        /// attrib_id_1–5 are plain id strings, unlike the AbIIDValue attrib slots on AbIBarcode.
        /// </summary>
        [DataMember]
        public string attrib_id_1;
        [DataMember]
        public string attrib_id_2;
        [DataMember]
        public string attrib_id_3;
        [DataMember]
        public string attrib_id_4;
        [DataMember]
        public string attrib_id_5;
        [DataMember]
        public string barcode;
        [DataMember]
        public double dealer_rate;
        /// <summary>
        /// An enum field; when the member is absent it deserializes to the enum's zero value.
        /// </summary>
        [DataMember]
        public ABBusinessItemType garment_item_type;
        [DataMember]
        public double gpack_qty;
        [DataMember]
        public string id;
        [DataMember]
        public string item_code;
        [DataMember]
        public string item_id;
        [DataMember]
        public double mrp;
        [DataMember]
        public double pack_qty;
        /// <summary>
        /// pack_unit_applicable is a plain flag beside pack_qty and gpack_qty; the class does not
        /// link the flag to those quantities.
        /// </summary>
        [DataMember]
        public bool pack_unit_applicable;
        [DataMember]
        public double qty;
        [DataMember]
        public double rate;
        [DataMember]
        public double sales_rate;
        [DataMember]
        public string sub_item_id;
        [DataMember]
        public string unit_id;
        [DataMember]
        public double wholesale_rate;
    }

    [DataContract]
    public partial class AbIBarcodeOpeningStock
    {
        /// <summary>
        /// One location_id and one warehouse_id apply to every row in item_detail, since the rows
        /// themselves carry neither.
        /// </summary>
        [DataMember]
        public List<AbIBarcodeOpeningItemDetail> item_detail = new List<AbIBarcodeOpeningItemDetail>();
        [DataMember]
        public string location_id;
        [DataMember]
        public string warehouse_id;
    }

    [DataContract]
    public partial class AbIBillOfMaterial
    {
        /// <summary>
        /// rm_detail is declared first, but members without an Order are written in alphabetical
        /// order, so on the wire it follows name and comes before vdate.
        /// </summary>
        [DataMember]
        public List<AbIBillOfMaterialDetail> rm_detail = new List<AbIBillOfMaterialDetail>();
        [DataMember]
        public AbIIDValue finish_item = new AbIIDValue();
        /// <summary>
        /// finish_qty is a double kept apart from the rm_qty values; nothing here scales
        /// raw-material quantities by it.
        /// </summary>
        [DataMember]
        public double finish_qty;
        [DataMember]
        public AbIIDValue finish_sub_item = new AbIIDValue();
        [DataMember]
        public AbIIDValue finish_unit = new AbIIDValue();
        [DataMember]
        public string id = "";
        /// <summary>
        /// inactive defaults to false, so a bill of material arriving without the member counts as
        /// active.
        /// </summary>
        [DataMember]
        public bool inactive;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string name = "";
        [DataMember]
        public string vdate = "";
    }

    [DataContract]
    public partial class AbIBillOfMaterialDetail
    {
        /// <summary>
        /// id and remark start as empty strings in code-built objects and are null after
        /// deserialization if omitted.
        /// </summary>
        [DataMember]
        public string id = "";
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue rm_item = new AbIIDValue();
        [DataMember]
        public double rm_qty;
        [DataMember]
        public AbIIDValue rm_sub_item = new AbIIDValue();
        [DataMember]
        public AbIIDValue rm_unit = new AbIIDValue();
        /// <summary>
        /// sequence is an int kept next to the row's position in rm_detail; nothing here sorts rows
        /// by it or keeps the two in step.
        /// </summary>
        [DataMember]
        public int sequence;
    }

    [DataContract]
    public partial class ABIBomProduction : IABAPIClasses
    {
        /// <summary>
        /// Passes the production voucher to AbDataClassHelper.Clean before IsValid or
        /// GetVoucherDetail would look at it; the call order itself is up to the caller.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        /// <summary>
        /// bom refers to a bill of material by AbIIDValue, but the finish and raw-material values
        /// below are carried on the voucher itself, not looked up from it here.
        /// </summary>
        [DataMember]
        public AbIIDValue bom = new AbIIDValue();
        /// <summary>
        /// The by-product has its own item, sub-item, qty and pack qty, kept separate from the
        /// finish item's fields.
        /// </summary>
        [DataMember]
        public AbIIDValue byproduct_item = new AbIIDValue();
        [DataMember]
        public double byproduct_pack_qty;
        [DataMember]
        public double byproduct_qty;
        [DataMember]
        public AbIIDValue byproduct_sub_item = new AbIIDValue();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        /// <summary>
        /// Five fixed attribute slots for the finished item, the same 1–5 layout as AbIAssetInfo.
        /// </summary>
        [DataMember]
        public AbIIDValue finish_attribute_1 = new AbIIDValue();
        [DataMember]
        public AbIIDValue finish_attribute_2 = new AbIIDValue();
        [DataMember]
        public AbIIDValue finish_attribute_3 = new AbIIDValue();
        [DataMember]
        public AbIIDValue finish_attribute_4 = new AbIIDValue();
        [DataMember]
        public AbIIDValue finish_attribute_5 = new AbIIDValue();
        [DataMember]
        public string finish_barcode;
        /// <summary>
        /// The finished item carries both a single finish_barcode string and a list of AbIBarcode
        /// rows, and the class does not tie one to the other.
        /// </summary>
        [DataMember]
        public List<AbIBarcode> finish_barcode_details = new List<AbIBarcode>();
        [DataMember]
        public AbBatchInfo finish_batch_detail = new AbBatchInfo();
        /// <summary>
        /// finish_cost, total_rm_amount and overhead_amount are stored separately; nothing here
        /// adds them up. A total_rm_amount of 1000 and an overhead_amount of 200 leave finish_cost
        /// at whatever value was sent.
        /// </summary>
        [DataMember]
        public double finish_cost;
        [DataMember]
        public AbIIDValue finish_item = new AbIIDValue();
        [DataMember]
        public List<AbIMultiDetailRow> finish_multi_details = new List<AbIMultiDetailRow>();
        [DataMember]
        public double finish_produced_pack_qty;
        /// <summary>
        /// finish_produced_qty and finish_produced_pack_qty sit beside finish_qty as independent
        /// doubles; no comparison between planned and produced amounts happens in this class.
        /// </summary>
        [DataMember]
        public double finish_produced_qty;
        [DataMember]
        public double finish_qty;
        /// <summary>
        /// Finished goods and raw materials each have their own warehouse reference,
        /// finish_warehouse here and rm_warehouse below.
        /// </summary>
        [DataMember]
        public AbIIDValue finish_warehouse = new AbIIDValue();
        [DataMember]
        public string id;
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        /// <summary>
        /// ledger_attribute_list is a variable-length list of AbIIDValue rather than fixed numbered
        /// slots.
        /// </summary>
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public double overhead_amount;
        [DataMember]
        public AbIIDValue overhead_gl = new AbIIDValue();
        [DataMember]
        public AbIIDValue production_floor = new AbIIDValue();
        [DataMember]
        public string remark;
        [DataMember]
        public AbIIDValue rm_warehouse = new AbIIDValue();
        [DataMember]
        public double total_rm_amount;
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        /// <summary>
        /// Forwards the voucher, menu type and delete flag to AbVoucherHelper.IsValid and returns
        /// its result.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public partial class ABICashewProductionBoiling
    {
        /// <summary>
        /// The cashew stage classes carry voucher_number and common_property like other vouchers,
        /// but none of them implements IABAPIClasses or declares SetDefaultValuesAndCleanData,
        /// IsValid or GetVoucherDetail.
        /// </summary>
        [DataMember]
        public AbIIDValue boiler = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id;
        [DataMember]
        public string item_id;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        /// <summary>
        /// lot_qty, open_rcn_per and output_qty are independent doubles; nothing here derives the
        /// output from the lot.
        /// </summary>
        [DataMember]
        public double lot_qty;
        [DataMember]
        public string narration;
        [DataMember]
        public double open_rcn_per;
        [DataMember]
        public double output_qty;
        /// <summary>
        /// parent_detail_id is a plain string that appears on every cashew stage class in this
        /// file.
        /// </summary>
        [DataMember]
        public string parent_detail_id;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class ABICashewProductionCutting
    {
        [DataMember]
        public AbIIDValue boiler = new AbIIDValue();
        /// <summary>
        /// boys, ladies and ladies2 are ints, while every quantity on this class is a double.
        /// </summary>
        [DataMember]
        public int boys;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id;
        [DataMember]
        public double issue_qty;
        [DataMember]
        public string item_id;
        /// <summary>
        /// kernel_per is stored as sent; it is not computed from the kernel output and input
        /// fields.
        /// </summary>
        [DataMember]
        public double kernel_per;
        [DataMember]
        public int ladies;
        [DataMember]
        public int ladies2;
        [DataMember]
        public double lbs;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string narration;
        /// <summary>
        /// net_lot_qty, total_input, total_output and total_kernal_output are stored totals, not
        /// sums worked out from whole, split, shell and the other parts.
        /// </summary>
        [DataMember]
        public double net_lot_qty;
        /// <summary>
        /// opening_uncut and opening_unscoop share their names with the two members of
        /// AbICashewProductionInfo.
        /// </summary>
        [DataMember]
        public double opening_uncut;
        [DataMember]
        public double opening_unscoop;
        [DataMember]
        public string parent_detail_id;
        [DataMember]
        public double rejection;
        [DataMember]
        public double shell;
        [DataMember]
        public double split;
        [DataMember]
        public double total_input;
        [DataMember]
        public double total_kernal_output;
        [DataMember]
        public double total_output;
        [DataMember]
        public double uncut;
        [DataMember]
        public double unscoop;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public double whole;
    }

    [DataContract]
    public partial class ABICashewProductionHumidityBorma
    {
        /// <summary>
        /// Split and whole each get input, output, shortage and shortage_per, all stored as given.
        /// An input of 100 with an output of 97 does not set shortage to 3 or shortage_per to 3
        /// here.
        /// </summary>
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id;
        [DataMember]
        public string item_id;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string narration;
        [DataMember]
        public string parent_detail_id;
        [DataMember]
        public double split;
        [DataMember]
        public double split_input;
        [DataMember]
        public double split_output;
        [DataMember]
        public double split_shortage;
        [DataMember]
        public double split_shortage_per;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public double whole;
        [DataMember]
        public double whole_input;
        [DataMember]
        public double whole_output;
        [DataMember]
        public double whole_shortage;
        [DataMember]
        public double whole_shortage_per;
    }

    [DataContract]
    public partial class AbICashewProductionInfo
    {
        /// <summary>
        /// Holds only the two opening balances, with the same member names as on
        /// ABICashewProductionCutting.
        /// </summary>
        [DataMember]
        public double opening_uncut;
        [DataMember]
        public double opening_unscoop;
    }

    [DataContract]
    public partial class ABICashewProductionNanoGrading
    {
        /// <summary>
        /// Eight fixed bins, each a _per/_qty pair. Adding a ninth bin means adding a new pair of
        /// members, which changes the data contract.
        /// </summary>
        [DataMember]
        public double bin1_per;
        [DataMember]
        public double bin1_qty;
        [DataMember]
        public double bin2_per;
        [DataMember]
        public double bin2_qty;
        [DataMember]
        public double bin3_per;
        [DataMember]
        public double bin3_qty;
        [DataMember]
        public double bin4_per;
        [DataMember]
        public double bin4_qty;
        [DataMember]
        public double bin5_per;
        [DataMember]
        public double bin5_qty;
        [DataMember]
        public double bin6_per;
        [DataMember]
        public double bin6_qty;
        [DataMember]
        public double bin7_per;
        [DataMember]
        public double bin7_qty;
        [DataMember]
        public double bin8_per;
        [DataMember]
        public double bin8_qty;
        /// <summary>
        /// chura, husk, loss and split follow the same _per/_qty pairing as the bins, and nothing
        /// here checks that the percentages add up to any total.
        /// </summary>
        [DataMember]
        public double chura_per;
        [DataMember]
        public double chura_qty;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double husk_per;
        [DataMember]
        public double husk_qty;
        [DataMember]
        public string id;
        [DataMember]
        public string item_id;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public double loss_per;
        [DataMember]
        public double loss_qty;
        [DataMember]
        public string narration;
        [DataMember]
        public string parent_detail_id;
        [DataMember]
        public double split_per;
        [DataMember]
        public double split_qty;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        /// <summary>
        /// whole_input is the single input figure; the class divides nothing from it into bins.
        /// </summary>
        [DataMember]
        public double whole_input;
    }

    [DataContract]
    public partial class ABICashewProductionPeeling
    {
        /// <summary>
        /// Members come in split_ and whole_ groups, each with an input and chura, husk and split
        /// results plus their _per values, all stored as sent.
        /// </summary>
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id;
        [DataMember]
        public string item_id;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string narration;
        [DataMember]
        public string parent_detail_id;
        [DataMember]
        public double split_chura;
        [DataMember]
        public double split_chura_per;
        [DataMember]
        public double split_husk;
        [DataMember]
        public double split_husk_per;
        [DataMember]
        public double split_input;
        [DataMember]
        public double split_split;
        [DataMember]
        public double split_split_per;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public double whole_chura;
        [DataMember]
        public double whole_chura_per;
        [DataMember]
        public double whole_husk;
        [DataMember]
        public double whole_husk_per;
        [DataMember]
        public double whole_input;
        [DataMember]
        public double whole_split;
        [DataMember]
        public double whole_split_per;
        [DataMember]
        public double whole_whole;
        [DataMember]
        public double whole_whole_per;
    }

    [DataContract]
    public partial class ABICashewProductionPlanning
    {
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        /// <summary>
        /// cutting_section_pcs and peeling_section_pcs are ints, while the quantities and
        /// percentages are doubles.
        /// </summary>
        [DataMember]
        public int cutting_section_pcs;
        [DataMember]
        public double husk_percentage;
        [DataMember]
        public string id;
        [DataMember]
        public string item_id;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string narration;
        [DataMember]
        public string parent_detail_id;
        [DataMember]
        public int peeling_section_pcs;
        [DataMember]
        public double planned_qty;
        /// <summary>
        /// The projected out-turn values, shortage and planned_qty are all stored as given; no
        /// projection is computed in this class.
        /// </summary>
        [DataMember]
        public double project_out_turn_cutting;
        [DataMember]
        public double project_out_turn_final;
        [DataMember]
        public double shortage;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public double whites_percentage;
    }

    [DataContract]
    public partial class AbIFixedAssetOpeningItemDetail
    {
        /// <summary>
        /// asset_code, asset_prefix and asset_num are stored separately; nothing here builds the
        /// code from the prefix and number.
        /// </summary>
        [DataMember]
        public string asset_code;
        [DataMember]
        public string asset_item_id;
        [DataMember]
        public int asset_num;
        [DataMember]
        public string asset_prefix;
        [DataMember]
        public string attribute1_id;
        [DataMember]
        public string attribute2_id;
        [DataMember]
        public string attribute3_id;
        [DataMember]
        public string attribute4_id;
        [DataMember]
        public string attribute5_id;
        /// <summary>
        /// bal_dep_month is a double, unlike depreciation_month on AbIInventoryToAsset, which is an
        /// int.
        /// </summary>
        [DataMember]
        public double bal_dep_month;
        [DataMember]
        public double cost;
        [DataMember]
        public double opening_dep;
        /// <summary>
        /// purchase_date is the only DateTime member in this file; when absent it deserializes to
        /// DateTime.MinValue, not null.
        /// </summary>
        [DataMember]
        public DateTime purchase_date;
        [DataMember]
        public string purchase_no;
        [DataMember]
        public string vendor_id;
    }

    [DataContract]
    public partial class AbIFixedAssetOpeningStock
    {
        /// <summary>
        /// The fixed-asset opening stock names a location but no warehouse, unlike
        /// AbIBarcodeOpeningStock.
        /// </summary>
        [DataMember]
        public List<AbIFixedAssetOpeningItemDetail> item_detail = new List<AbIFixedAssetOpeningItemDetail>();
        [DataMember]
        public string location_id;
    }

    [DataContract]
    public partial class ABIFreeItemTemplate
    {
        /// <summary>
        /// A named template whose detail rows each pair an item reference with a qty.
        /// </summary>
        [DataMember]
        public List<ABIFreeItemTemplateDetail> detail = new List<ABIFreeItemTemplateDetail>();
        [DataMember]
        public string id;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class ABIFreeItemTemplateDetail
    {
        [DataMember]
        public string id;
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        [DataMember]
        public double qty;
    }

    [DataContract]
    public partial class AbIInventoryToAsset : IABAPIClasses
    {
        /// <summary>
        /// Passes the voucher to AbDataClassHelper.Clean; the detail rows have their own
        /// SetDefaultValuesAndCleanData, and whether this call reaches them depends on the helper.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public AbIIDValue asset_item = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        /// <summary>
        /// cost, depreciation_month, opening_depreciation and quantity are stored as given. The
        /// class does not check quantity against the number of detail rows, so a quantity of 3 with
        /// two rows is kept as is.
        /// </summary>
        [DataMember]
        public double cost;
        [DataMember]
        public int depreciation_month;
        [DataMember]
        public List<AbIInventoryToAssetDetail> detail = new List<AbIInventoryToAssetDetail>();
        [DataMember]
        public string id;
        [DataMember]
        public AbIIDValue inventory_item = new AbIIDValue();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public double opening_depreciation;
        [DataMember]
        public double quantity;
        [DataMember]
        public string remark;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();

        /// <summary>
        /// Forwards to AbVoucherHelper.IsValid with the menu type and delete flag and returns its
        /// result.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public partial class AbIInventoryToAssetDetail
    {
        /// <summary>
        /// Passes one detail row to AbDataClassHelper.Clean.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        /// <summary>
        /// asset_no is an AbIVoucherNumbering object, not a string, so each detail row carries its
        /// own numbering data.
        /// </summary>
        [DataMember]
        public AbIVoucherNumbering asset_no = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue attribute1 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attribute2 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attribute3 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attribute4 = new AbIIDValue();
        [DataMember]
        public AbIIDValue attribute5 = new AbIIDValue();
        /// <summary>
        /// bill_date is a string, unlike purchase_date on AbIFixedAssetOpeningItemDetail, which is
        /// a DateTime.
        /// </summary>
        [DataMember]
        public string bill_date;
        [DataMember]
        public string bill_no;
        [DataMember]
        public string id;
        [DataMember]
        public string product_description;
        [DataMember]
        public string remark;
        [DataMember]
        public AbIIDValue vendor = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIIssueReceiptAgainstJobcard : IABAPIClasses
    {
        /// <summary>
        /// Passes the voucher to AbDataClassHelper.Clean.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        /// <summary>
        /// jobcard links this issue or receipt to a job card by AbIIDValue; the job card's own rows
        /// are not copied here.
        /// </summary>
        [DataMember]
        public AbIIDValue jobcard = new AbIIDValue();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        /// <summary>
        /// ref_date and ref_no are free strings and are not checked against vdate or
        /// voucher_number.
        /// </summary>
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string remark;
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();

        /// <summary>
        /// Forwards to AbVoucherHelper.IsValid with the menu type and delete flag and returns its
        /// result.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public partial class AbIItemInfo
    {
        /// <summary>
        /// cgst, sgst, igst and tax_rate are separate doubles with nothing linking them, so a row
        /// with 9, 9 and a tax_rate of 12 is carried unchanged.
        /// </summary>
        [DataMember]
        public AbCessCalculation cess_calculation;
        [DataMember]
        public double cess_rate;
        [DataMember]
        public double cgst_tax_rate;
        [DataMember]
        public double dealer_rate;
        [DataMember]
        public double igst_tax_rate;
        [DataMember]
        public double misc1;
        [DataMember]
        public double misc2;
        [DataMember]
        public double misc3;
        [DataMember]
        public double mrp;
        [DataMember]
        public double other_cess_rate;
        /// <summary>
        /// Ids travel with their display names (posting_gl_id/_name, tax_code_id/_name); the class
        /// does not keep each pair in step.
        /// </summary>
        [DataMember]
        public string posting_gl_id;
        [DataMember]
        public string posting_gl_name;
        [DataMember]
        public string print_description;
        [DataMember]
        public double rate;
        [DataMember]
        public double rate_per;
        [DataMember]
        public string salesman_id;
        [DataMember]
        public double sgst_tax_rate;
        [DataMember]
        public AbCessCalculation state_cess_calculation;
        [DataMember]
        public AbStateCessOn state_cess_on;
        [DataMember]
        public double state_cess_rate;
        [DataMember]
        public string stock_unit_id;
        [DataMember]
        public double stock_vs_pack;
        [DataMember]
        public string tax_code_id;
        [DataMember]
        public string tax_code_name;
        [DataMember]
        public double tax_rate;
        [DataMember]
        public double wholesale_rate;
    }

    [DataContract]
    public partial class AbIItemInfoInDisplay
    {
        /// <summary>
        /// serial_tracking is an int here but a bool on AbIItemMaster, so a value copied between
        /// the two classes needs an explicit conversion.
        /// </summary>
        [DataMember]
        public bool ask_udf_in_document;
        [DataMember]
        public bool batch_wise_inventory;
        [DataMember]
        public bool batch_wise_rate;
        [DataMember]
        public string brand;
        [DataMember]
        public AbCessCalculation cess_calculation;
        [DataMember]
        public ABBusinessItemType garment_item_type;
        [DataMember]
        public bool input_dimension;
        [DataMember]
        public string item_barcode;
        [DataMember]
        public string item_code;
        /// <summary>
        /// item_group is an AbIIDValue here, while AbIItemMaster stores only item_group_id as a
        /// string.
        /// </summary>
        [DataMember]
        public AbIIDValue item_group = new AbIIDValue();
        [DataMember]
        public string item_name;
        [DataMember]
        public string master_taxcode_id;
        /// <summary>
        /// minLevel is camelCase, unlike the other members, and the member name is the wire name,
        /// so renaming it changes the contract.
        /// </summary>
        [DataMember]
        public double minLevel;
        [DataMember]
        public double pack_vs_gpack;
        [DataMember]
        public double rate_per;
        [DataMember]
        public int serial_tracking;
        [DataMember]
        public bool skip_multi_mrp;
        [DataMember]
        public AbCessCalculation state_cess_calculation;
        [DataMember]
        public AbStateCessOn state_cess_on;
        [DataMember]
        public double state_cess_rate;
        [DataMember]
        public double stock_vs_pack;
        [DataMember]
        public bool sub_item_applicable;
        [DataMember]
        public ABUnitOption unit_option;
    }

    [DataContract]
    public partial class AbIItemMaster
    {
        /// <summary>
        /// Passes the item master to AbDataClassHelper.Clean. The class does not implement
        /// IABAPIClasses, so no IsValid is declared here.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public bool ask_udf_in_document;
        [DataMember]
        public string barcode;
        [DataMember]
        public bool batch_wise_inventory;
        [DataMember]
        public bool batch_wise_rate;
        [DataMember]
        public string brand_id;
        /// <summary>
        /// bundles, fl_names, mapping_codes and udf_list start as empty lists in code-built objects
        /// but are null after deserialization if omitted.
        /// </summary>
        [DataMember]
        public List<ABBundle> bundles = new List<ABBundle>();
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string depreciation_gl_id;
        [DataMember]
        public string einvoice_description;
        [DataMember]
        public bool exclude_in_cvss;
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string free_template_id;
        [DataMember]
        public ABBusinessItemType garment_item_type;
        [DataMember]
        public string grand_pack_unit_id;
        [DataMember]
        public string gst_classification_id;
        [DataMember]
        public bool gst_input_not_applicable;
        [DataMember]
        public string id;
        [DataMember]
        public string image_url;
        [DataMember]
        public bool inactive;
        [DataMember]
        public bool input_dimension;
        [DataMember]
        public string inventory_gl_id;
        [DataMember]
        public bool is_import_mode;
        [DataMember]
        public string item_category_id;
        [DataMember]
        public string item_group_id;
        /// <summary>
        /// item_image is carried inline as base64 by the data-contract serializers, alongside
        /// image_url.
        /// </summary>
        [DataMember]
        public byte[] item_image;
        /// <summary>
        /// item_mode and type are bare ints with no enum, so the meaning of each value is not set
        /// in this class.
        /// </summary>
        [DataMember]
        public int item_mode;
        [DataMember]
        public string lanreria_mdb_id;
        [DataMember]
        public List<ABMappingCode> mapping_codes = new List<ABMappingCode>();
        [DataMember]
        public double markup_percentage;
        [DataMember]
        public int maximum_level;
        [DataMember]
        public double metal_purity;
        [DataMember]
        public double min_rate;
        [DataMember]
        public double minimum_level;
        [DataMember]
        public double mrp;
        [DataMember]
        public string name;
        [DataMember]
        public string pack_unit_id;
        /// <summary>
        /// stock_unit_id, pack_unit_id and grand_pack_unit_id name three units; stock_vs_pack and
        /// pack_vs_gpack are the doubles kept beside them, and this class does no unit conversion
        /// with them.
        /// </summary>
        [DataMember]
        public double pack_vs_gpack;
        [DataMember]
        public string packet_barcode;
        [DataMember]
        public string weigh_scale_barcode;
        [DataMember]
        public bool predefined;
        [DataMember]
        public bool print_barcode;
        [DataMember]
        public ABItemProcurementType procurement;
        [DataMember]
        public string purchase_description;
        [DataMember]
        public string purchase_gl_id;
        [DataMember]
        public double purchase_misc_1;
        [DataMember]
        public double purchase_misc_2;
        [DataMember]
        public double purchase_misc_3;
        /// <summary>
        /// Purchase and sales each have a rate, three misc values and a description; rate_per and
        /// rate_per_purchase are kept as separate members.
        /// </summary>
        [DataMember]
        public double purchase_rate;
        [DataMember]
        public string rack_box;
        [DataMember]
        public double rate_per;
        [DataMember]
        public string rm_item_id;
        [DataMember]
        public string sales_description;
        [DataMember]
        public string sales_gl_id;
        [DataMember]
        public double sales_misc_1;
        [DataMember]
        public double sales_misc_2;
        [DataMember]
        public double sales_misc_3;
        [DataMember]
        public double sales_rate;
        [DataMember]
        public string salesman_id;
        [DataMember]
        public string salt;
        /// <summary>
        /// serial_tracking is a bool here; AbIItemInfoInDisplay carries it as an int.
        /// </summary>
        [DataMember]
        public bool serial_tracking;
        [DataMember]
        public bool skip_multi_mrp;
        [DataMember]
        public string specification_template_id;
        [DataMember]
        public string stock_unit_id;
        [DataMember]
        public double stock_vs_pack;
        [DataMember]
        public bool sub_item_applicable;
        [DataMember]
        public string suggested_template_id;
        [DataMember]
        public int type;
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public ABUnitOption unit_option;
        [DataMember]
        public string vat_tax_id;
        [DataMember]
        public double wholesale_rate;
        /// <summary>
        /// The members from dealer_rate down are declared out of alphabetical order, but without an
        /// Order the contract still writes them alphabetically, so attribute1_id goes out right
        /// after ask_udf_in_document.
        /// </summary>
        [DataMember]
        public double dealer_rate;
        [DataMember]
        public string attribute1_id;
        [DataMember]
        public string attribute2_id;
        [DataMember]
        public string attribute3_id;
        [DataMember]
        public string attribute4_id;
        [DataMember]
        public string attribute5_id;
        [DataMember]
        public double rate_per_purchase;
        [DataMember]
        public string barcode_prefix;
    }

    [DataContract]
    public partial class AbIItemMasterRateList
    {
        /// <summary>
        /// A rate-list row; effective_from is a string, so any ordering by date depends on its text
        /// format.
        /// </summary>
        [DataMember]
        public double dealer_rate;
        [DataMember]
        public string effective_from;
        [DataMember]
        public double min_rate;
        [DataMember]
        public double misc1;
        [DataMember]
        public double misc2;
        [DataMember]
        public double misc3;
        [DataMember]
        public double mrp;
        [DataMember]
        public string price_category_name;
        [DataMember]
        public double rate;
        [DataMember]
        public string rate_list_id;
        [DataMember]
        public string rate_list_name;
        [DataMember]
        public double wholesale_rate;
    }

    [DataContract]
    public partial class ABIItemSpecification
    {
        /// <summary>
        /// All string members start as empty strings in code-built objects and are null after
        /// deserialization if omitted.
        /// </summary>
        [DataMember]
        public string id = "";
        [DataMember]
        public string item_id = "";
        [DataMember]
        public int sequence;
        [DataMember]
        public string specification_id = "";
        /// <summary>
        /// value and value_id are both carried; the class does not fill one from the other.
        /// </summary>
        [DataMember]
        public string value = "";
        [DataMember]
        public string value_id = "";
    }

    [DataContract]
    public partial class ABIItemSpecificationGroup
    {
        [DataMember]
        public string id;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class ABIItemSpecificationTemplate
    {
        /// <summary>
        /// A named template whose detail rows each point to a specification through an AbIIDValue.
        /// </summary>
        [DataMember]
        public List<ABIItemSpecificationTemplateDetail> detail = new List<ABIItemSpecificationTemplateDetail>();
        [DataMember]
        public string id;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class ABIItemSpecificationTemplateDetail
    {
        [DataMember]
        public string id;
        [DataMember]
        public AbIIDValue specification = new AbIIDValue();
        /// <summary>
        /// specification_group is a plain string rather than an AbIIDValue reference.
        /// </summary>
        [DataMember]
        public string specification_group;
    }

    [DataContract]
    public partial class ABIItemSpecificationType
    {
        [DataMember]
        public string id;
        /// <summary>
        /// input_type is an ABSpecificationInputType enum and deserializes to its zero value when
        /// absent.
        /// </summary>
        [DataMember]
        public ABSpecificationInputType input_type;
        [DataMember]
        public string name;
        /// <summary>
        /// parent starts as an empty AbIIDValue in code-built objects, so a specification created
        /// without a parent still has a non-null reference.
        /// </summary>
        [DataMember]
        public AbIIDValue parent = new AbIIDValue();
    }

    [DataContract]
    public partial class ABIItemSpecificationValue
    {
        [DataMember]
        public string id;
        [DataMember]
        public string name;
        [DataMember]
        public AbIIDValue specification = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIJobberConsumptionDetailRow
    {
        /// <summary>
        /// Passes the consumption row to AbDataClassHelper.Clean.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public double amount;
        /// <summary>
        /// Attributes come as a variable-length attribute_list here, not the five fixed slots used
        /// by the asset and production classes.
        /// </summary>
        [DataMember]
        public List<AbIIDValue> attribute_list = new List<AbIIDValue>();
        [DataMember]
        public double gpack_qty;
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        /// <summary>
        /// item_master_udf1–5 are five fixed string slots, separate from any udf_list.
        /// </summary>
        [DataMember]
        public string item_master_udf1;
        [DataMember]
        public string item_master_udf2;
        [DataMember]
        public string item_master_udf3;
        [DataMember]
        public string item_master_udf4;
        [DataMember]
        public string item_master_udf5;
        [DataMember]
        public double pack_qty;
        [DataMember]
        public double qty;
        [DataMember]
        public double rate;
        [DataMember]
        public AbIIDValue sub_item = new AbIIDValue();
        [DataMember]
        public AbIIDValue unit = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIJobcard : IABAPIClasses
    {
        /// <summary>
        /// Passes the job card to AbDataClassHelper.Clean.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public string accessories_received;
        [DataMember]
        public AbIIDValue account_manager = new AbIIDValue();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        /// <summary>
        /// closed defaults to false, so a job card arriving without the member counts as open.
        /// </summary>
        [DataMember]
        public bool closed;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public AbIIDValue customer = new AbIIDValue();
        [DataMember]
        public string description_of_item;
        /// <summary>
        /// estimation_given and estimation_labour are stored as given and are not totalled from
        /// item_detail.
        /// </summary>
        [DataMember]
        public double estimation_given;
        [DataMember]
        public double estimation_labour;
        /// <summary>
        /// expected_delivery_datetime is a string, so its format is not enforced here.
        /// </summary>
        [DataMember]
        public string expected_delivery_datetime;
        [DataMember]
        public string issue_reported;
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string remark;
        [DataMember]
        public string remark_on_item_condition;
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        /// <summary>
        /// service_item is an AbIIDValue here but a plain string on AbIJobcardInfo.
        /// </summary>
        [DataMember]
        public AbIIDValue service_item = new AbIIDValue();
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        /// <summary>
        /// Forwards to AbVoucherHelper.IsValid with the menu type and delete flag and returns its
        /// result.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public partial class AbIJobcardInfo
    {
        /// <summary>
        /// A reduced view of a job card; its rows are named detail rather than item_detail.
        /// </summary>
        [DataMember]
        public AbIIDValue account_manager = new AbIIDValue();
        [DataMember]
        public AbIIDValue customer = new AbIIDValue();
        [DataMember]
        public string description_of_item;
        [DataMember]
        public List<AbItemDetail> detail = new List<AbItemDetail>();
        [DataMember]
        public string issue_reported;
        [DataMember]
        public AbIIDValue salesman = new AbIIDValue();
        [DataMember]
        public string service_item;
    }

    [DataContract]
    public partial class AbIJobcardServiceItem : IABAPIClasses
    {
        /// <summary>
        /// A service-item master that still implements IABAPIClasses and so goes through the same
        /// AbVoucherHelper calls as the vouchers.
        /// </summary>
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public AbIIDValue customer = new AbIIDValue();
        /// <summary>
        /// Five fixed description slots, all plain strings.
        /// </summary>
        [DataMember]
        public string description1;
        [DataMember]
        public string description2;
        [DataMember]
        public string description3;
        [DataMember]
        public string description4;
        [DataMember]
        public string description5;
        [DataMember]
        public string id;
        [DataMember]
        public string name;

        /// <summary>
        /// Passes the service item to AbDataClassHelper.Clean.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public partial class AbIJobwork : IABAPIClasses
    {
        /// <summary>
        /// Passes the job-work voucher to AbDataClassHelper.Clean.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public string billing_address;
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string id;
        /// <summary>
        /// issue_no refers to another document by AbIIDValue; its rows are not copied here.
        /// </summary>
        [DataMember]
        public AbIIDValue issue_no = new AbIIDValue();
        [DataMember]
        public List<AbItemDetail> item_detail = new List<AbItemDetail>();
        /// <summary>
        /// jobwork_type is an AbJobWorkType enum and deserializes to its zero value when absent.
        /// </summary>
        [DataMember]
        public AbJobWorkType jobwork_type;
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbILogistic logistic = new AbILogistic();
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        [DataMember]
        public AbIIDValue process = new AbIIDValue();
        /// <summary>
        /// process_rate is a single double on the voucher, separate from any
        /// AbIJobworkRateDetail.rate.
        /// </summary>
        [DataMember]
        public double process_rate;
        [DataMember]
        public string ref_date;
        [DataMember]
        public string ref_no;
        [DataMember]
        public string remark;
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue warehouse = new AbIIDValue();

        /// <summary>
        /// Forwards to AbVoucherHelper.IsValid with the menu type and delete flag and returns its
        /// result.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    [DataContract]
    public partial class AbIJobworkRateDetail
    {
        /// <summary>
        /// Each rate row is identified by finish_item_id and process_id together, and nothing here
        /// stops two rows from sharing the same pair.
        /// </summary>
        [DataMember]
        public string finish_item_id;
        [DataMember]
        public string process_id;
        [DataMember]
        public double rate;
    }

    [DataContract]
    public partial class AbIJobworkRateInfo
    {
        [DataMember]
        public List<AbIJobworkRateDetail> rate_detail = new List<AbIJobworkRateDetail>();
        /// <summary>
        /// vtype is an int here, while IsValid elsewhere takes a vtype of type AbMenuMaster.
        /// </summary>
        [DataMember]
        public int vtype;
    }

    [DataContract]
    public partial class AbILocationInformation
    {
        /// <summary>
        /// address is a nested ABAddressInfo created by the initializer, but it is null after
        /// deserialization if the payload omits it.
        /// </summary>
        [DataMember]
        public ABAddressInfo address = new ABAddressInfo();
        /// <summary>
        /// allowed_warehouse_ids is one string, not a list, and this class sets no separator format
        /// for it.
        /// </summary>
        [DataMember]
        public string allowed_warehouse_ids;
        [DataMember]
        public string bank_account_no;
        [DataMember]
        public string bank_benificiery;
        [DataMember]
        public string bank_branch;
        [DataMember]
        public string bank_name;
        [DataMember]
        public string bank_rtgs_no;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string eway_password;
        [DataMember]
        public string eway_user_name;
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string gst_no;
        [DataMember]
        public string gstn_password;
        [DataMember]
        public string gstn_user_name;
        [DataMember]
        public string id;
        [DataMember]
        public string image_url;
        [DataMember]
        public bool inactive;
        /// <summary>
        /// location_image is carried inline as base64 alongside image_url.
        /// </summary>
        [DataMember]
        public byte[] location_image;
        [DataMember]
        public string name;
        [DataMember]
        public string other_license_1;
        [DataMember]
        public string other_license_2;
        [DataMember]
        public AbIIDValue party = new AbIIDValue();
        /// <summary>
        /// predefined is a bool that defaults to false when absent.
        /// </summary>
        [DataMember]
        public bool predefined;
    }
}
