/*
 * Defines the shapes of data exchanged with outside systems, such as marketplace uploads,
 * warehouse mapping, bank deposit and payment-status callbacks, and a family of SAP-named document
 * batches. It also declares IABAPIClasses, the clean/validate/approval contract that the voucher
 * classes elsewhere implement. Each SAP batch follows the same layout: a *MainInfo wrapper holds a
 * data list of documents, each document holds a list of lines, and each line can hold its own list
 * of serial entries. Because these are data contracts keyed by field name, the unusual and mixed
 * casing of the members is part of the exchanged format and must be kept as written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace ABGeneral
{
    /// <summary>
    /// A request for master data of master_type within a from_date to to_date range, together with
    /// company_code, lastUpdatedat and login strings. Every member except master_type is a string.
    /// </summary>
    [DataContract]
    public class AbMagentaDataInfo
    {
        [DataMember]
        public string company_code = "";
        [DataMember]
        public string from_date = "";
        [DataMember]
        public string lastUpdatedat = "";
        [DataMember]
        public AbMenuMaster master_type;
        /// <summary>
        /// The password travels as a plain string member, alongside user_name, in whatever this
        /// contract is serialized into.
        /// </summary>
        [DataMember]
        public string password = "";
        [DataMember]
        public string to_date = "";
        [DataMember]
        public string user_name = "";
    }

    /// <summary>
    /// Names an invoice by id together with the batch information used to generate it.
    /// </summary>
    [DataContract]
    public class ABMarketPlaceGenerateInvoiceDetail
    {
        [DataMember]
        public AbBatchInfo batch_detail = new AbBatchInfo();
        [DataMember]
        public string id = "";
    }

    /// <summary>
    /// An uploaded sheet passed on as json_data. date_format is carried with it so the receiver can
    /// read the date strings. upload_type and vendor_type choose how the data is treated.
    /// </summary>
    [DataContract]
    public class ABUploadAmazonExcelInfo
    {
        [DataMember]
        public string date_format = "";
        [DataMember]
        public string from_date = "";
        [DataMember]
        public string json_data = "";
        [DataMember]
        public string to_date = "";
        [DataMember]
        public AbUploadAmazonExcelType upload_type;
        [DataMember]
        public AbECommerceVendorType vendor_type;
    }

    /// <summary>
    /// Maps one internal warehouse, held as an id/value pair, to the name string used by the
    /// external warehouse system.
    /// </summary>
    [DataContract]
    public class ABVinculumWarehouseMapping
    {
        [DataMember]
        public AbIIDValue ab_warehouse = new AbIIDValue();
        [DataMember]
        public string vinculum_warehouse = "";
    }

    /// <summary>
    /// A deposit notification made up entirely of strings. Amount and date-time arrive unparsed, so
    /// any conversion and its failure handling belong to the receiver.
    /// </summary>
    [DataContract]
    public class Deposite_Callback_input2
    {
        [DataMember]
        public string client_account_number = "";
        [DataMember]
        public string client_code = "";
        [DataMember]
        public string informational_message = "";
        [DataMember]
        public string payment_mode = "";
        [DataMember]
        public string sender_account_number = "";
        [DataMember]
        public string sender_ifsc_code = "";
        [DataMember]
        public string sender_name = "";
        [DataMember]
        public string transaction_amount = "";
        [DataMember]
        public string transaction_datetime = "";
        [DataMember]
        public string unique_reference_number = "";
        [DataMember]
        public string virtual_account_number = "";
    }

    /// <summary>
    /// The two identifiers, order number and reference number, used to ask for the status of a
    /// payment.
    /// </summary>
    [DataContract]
    public class HDFCCCAvenuePayStatusInput
    {
        [DataMember]
        public string order_no = "";
        [DataMember]
        public string reference_no = "";
    }

    /// <summary>
    /// The contract shared by transaction classes: normalize the data, validate it, and describe it
    /// for approval. AbITimesheet, AbLeaveAdjustment, AbLeaveApplication and AbLeaveEncashment
    /// implement it by delegating to shared helpers.
    /// </summary>
    public interface IABAPIClasses
    {
        /// <summary>
        /// Normalizes the object's own fields in place; it returns nothing, so any problem it
        /// cannot fix has to surface through IsValid.
        /// </summary>
        void SetDefaultValuesAndCleanData();

        /// <summary>
        /// Returns a result object instead of throwing. is_delete lets an implementation limit the
        /// checks for a delete to what identifies the record.
        /// </summary>
        ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete);

        /// <summary>
        /// Builds the approval information for this voucher under the given menu type.
        /// </summary>
        AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype);
    }

    /// <summary>
    /// One line of a goods receipt. Quantity, price and discount are strings, and the odd casing of
    /// DIscount, QUantity and similar members is part of the serialized names.
    /// </summary>
    [DataContract]
    public class SAPGRNDetail
    {
        [DataMember]
        public string Barcode = "";
        [DataMember]
        public string DIscount = "";
        [DataMember]
        public string ITemDescription = "";
        [DataMember]
        public string QUantity = "";
        [DataMember]
        public List<SAPGRNSerialDetail> SerialDic = new List<SAPGRNSerialDetail>();
        [DataMember]
        public string TaxCode = "";
        [DataMember]
        public string UNitPrice = "";
        [DataMember]
        public string Warehouse = "";
    }

    /// <summary>
    /// A goods-receipt header. VoucherDate and Voucherdate are two separate members that differ
    /// only in case; a sender may fill either one, so a consumer should not assume which.
    /// </summary>
    [DataContract]
    public class SAPGRNInfo
    {
        [DataMember]
        public string BUyer = "";
        [DataMember]
        public string Branch = "";
        [DataMember]
        public string ContactPErson = "";
        [DataMember]
        public string DUeDate = "";
        /// <summary>
        /// Doctotal and RoundingAmount are doubles, while every other header value is a string.
        /// </summary>
        [DataMember]
        public double Doctotal;
        [DataMember]
        public string DocumnentRemarks = "";
        [DataMember]
        public string INR = "";
        [DataMember]
        public List<SAPGRNDetail> Item = new List<SAPGRNDetail>();
        [DataMember]
        public string PAyTo = "";
        [DataMember]
        public string PAymentTerms = "";
        [DataMember]
        public string PLaceofSupply = "";
        [DataMember]
        public string PartyRefNo = "";
        [DataMember]
        public double RoundingAmount;
        [DataMember]
        public string SHipFrom = "";
        [DataMember]
        public string SHipTo = "";
        [DataMember]
        public string SupplierCode = "";
        [DataMember]
        public string SupplierName = "";
        [DataMember]
        public string VoucherDate = "";
        [DataMember]
        public string Voucherdate = "";
    }

    /// <summary>
    /// Wraps a batch of goods receipts under the member name data, which the other SAP wrappers
    /// here also use.
    /// </summary>
    [DataContract]
    public class SAPGRNMainInfo
    {
        [DataMember]
        public List<SAPGRNInfo> data = new List<SAPGRNInfo>();
    }

    /// <summary>
    /// One serial entry of a goods-receipt line. Each SAP serial class has its own spelling of the
    /// member, and these are distinct serialized names, not interchangeable ones.
    /// </summary>
    [DataContract]
    public class SAPGRNSerialDetail
    {
        [DataMember]
        public string serialies = "";
    }

    [DataContract]
    public class SAPIBISerialDetail
    {
        [DataMember]
        public string serialie = "";
    }

    /// <summary>
    /// One inter-branch transfer line with from and to warehouses, a string quantity and its
    /// serials.
    /// </summary>
    [DataContract]
    public class SAPInterBranchIssueDetailInfo
    {
        [DataMember]
        public string FromWarehouse = "";
        [DataMember]
        public string ItemCode = "";
        [DataMember]
        public string ItemDescription = "";
        [DataMember]
        public string Quantity = "";
        [DataMember]
        public List<SAPIBISerialDetail> SerialDic = new List<SAPIBISerialDetail>();
        [DataMember]
        public string ToWarehouse = "";
    }

    /// <summary>
    /// A transfer header. Its Fromwarehouse and Towarehouse are spelled differently from the
    /// line-level FromWarehouse and ToWarehouse, so the two levels serialize under different names.
    /// </summary>
    [DataContract]
    public class SAPInterBranchIssueInfo
    {
        [DataMember]
        public List<SAPInterBranchIssueDetailInfo> DetailPart = new List<SAPInterBranchIssueDetailInfo>();
        [DataMember]
        public string DocumentDate = "";
        [DataMember]
        public string FromBranch = "";
        [DataMember]
        public string Fromwarehouse = "";
        [DataMember]
        public string PostingDate = "";
        [DataMember]
        public string Remarks = "";
        [DataMember]
        public string Towarehouse = "";
    }

    [DataContract]
    public class SAPInterBranchIssueMainInfo
    {
        [DataMember]
        public List<SAPInterBranchIssueInfo> data = new List<SAPInterBranchIssueInfo>();
    }

    [DataContract]
    public class SAPInvSerialDetail
    {
        [DataMember]
        public string serialiEs = "";
    }

    /// <summary>
    /// A customer master record with matching Bill* and Ship* address sets. EmailID and EmailId are
    /// two separate members that differ only in case.
    /// </summary>
    [DataContract]
    public class SAPPOSCustomerInfo
    {
        [DataMember]
        public string Address = "";
        [DataMember]
        public string BPCode = "";
        [DataMember]
        public string BPGroup = "";
        [DataMember]
        public string BPName = "";
        [DataMember]
        public string BPType = "";
        [DataMember]
        public string BillAddressId = "";
        [DataMember]
        public string BillBuildingFloorRoom = "";
        [DataMember]
        public string BillCity = "";
        [DataMember]
        public string BillCountry = "";
        [DataMember]
        public string BillGSTIN = "";
        [DataMember]
        public string BillGstType = "";
        [DataMember]
        public string BillState = "";
        [DataMember]
        public string BillStreetNoBlock = "";
        [DataMember]
        public string BillStreetPoBox = "";
        [DataMember]
        public string BillZipCode = "";
        [DataMember]
        public string ContactID = "";
        [DataMember]
        public string Currency = "";
        [DataMember]
        public string EmailID = "";
        [DataMember]
        public string EmailId = "";
        [DataMember]
        public string MobileNo = "";
        [DataMember]
        public string Name = "";
        [DataMember]
        public string PANNO = "";
        [DataMember]
        public string Position = "";
        [DataMember]
        public string Series = "";
        [DataMember]
        public string ShipAddressId = "";
        [DataMember]
        public string ShipBuildingFloorRoom = "";
        [DataMember]
        public string ShipCity = "";
        [DataMember]
        public string ShipCountry = "";
        [DataMember]
        public string ShipGSTIN = "";
        [DataMember]
        public string ShipGstType = "";
        [DataMember]
        public string ShipState = "";
        [DataMember]
        public string ShipStreetNoBlock = "";
        [DataMember]
        public string ShipStreetPoBox = "";
        [DataMember]
        public string ShipZipCode = "";
    }

    [DataContract]
    public class SAPPOSCustomerMainInfo
    {
        [DataMember]
        public List<SAPPOSCustomerInfo> data = new List<SAPPOSCustomerInfo>();
    }

    /// <summary>
    /// One line of a point-of-sale invoice. Its serial list is named serialDic, whereas the
    /// goods-receipt line uses SerialDic.
    /// </summary>
    [DataContract]
    public class SAPPOSInvoiceDetailInfo
    {
        [DataMember]
        public string Discount = "";
        [DataMember]
        public string GLAccount = "";
        [DataMember]
        public string ItemCode = "";
        [DataMember]
        public string ItemDescription = "";
        [DataMember]
        public string QUANTITY = "";
        [DataMember]
        public string TaxCode = "";
        [DataMember]
        public string UnitPrice = "";
        [DataMember]
        public string Warehouse = "";
        [DataMember]
        public List<SAPPOSSerialDetail> serialDic = new List<SAPPOSSerialDetail>();
    }

    /// <summary>
    /// A point-of-sale invoice header, with cash and bank settlement amounts and accounts held as
    /// strings.
    /// </summary>
    [DataContract]
    public class SAPPOSInvoiceInfo
    {
        [DataMember]
        public string BRANCH = "";
        [DataMember]
        public string BankAMOUNT = "";
        [DataMember]
        public string BankAccount = "";
        [DataMember]
        public string BillTO = "";
        [DataMember]
        public string CardCode = "";
        [DataMember]
        public string CardName = "";
        [DataMember]
        public string CashAccount = "";
        [DataMember]
        public string CashAmount = "";
        [DataMember]
        public string ContactPersoN = "";
        [DataMember]
        public string Currency = "";
        [DataMember]
        public string CustomerRefNo = "";
        [DataMember]
        public string DocumentDate = "";
        [DataMember]
        public string DueDate = "";
        /// <summary>
        /// Despite its name, this list holds SAPPOSInvoiceDetailInfo item lines, the same type as
        /// the invoice lines.
        /// </summary>
        [DataMember]
        public List<SAPPOSInvoiceDetailInfo> PaymentItems = new List<SAPPOSInvoiceDetailInfo>();
        [DataMember]
        public string PlaceofSupplY = "";
        [DataMember]
        public string PostingDate = "";
        [DataMember]
        public string RemarkS = "";
        [DataMember]
        public string ShipTO = "";
        [DataMember]
        public string TransferDate = "";
    }

    /// <summary>
    /// Wraps a batch of point-of-sale invoices.
    /// </summary>
    [DataContract]
    public class SAPPOSInvoiceMainInfo
    {
        [DataMember]
        public List<SAPPOSInvoiceInfo> data = new List<SAPPOSInvoiceInfo>();
    }

    [DataContract]
    public class SAPPOSSerialDetail
    {
        [DataMember]
        public string serialiE = "";
    }

    [DataContract]
    public class SAPSalesInvoiceDetailInfo
    {
        [DataMember]
        public string Barcode = "";
        [DataMember]
        public string Discount = "";
        [DataMember]
        public string GLAccount = "";
        [DataMember]
        public string ItemDescription = "";
        [DataMember]
        public string Qty = "";
        [DataMember]
        public string TaxCode = "";
        [DataMember]
        public string UnitPrice = "";
        [DataMember]
        public string WarehouseCode = "";
        [DataMember]
        public List<SAPInvSerialDetail> serialDic = new List<SAPInvSerialDetail>();
    }

    /// <summary>
    /// A sales invoice header. It has three voucher-date members, VOucherDate, VoucherDate and
    /// voucherDate, which differ only in case and serialize separately.
    /// </summary>
    [DataContract]
    public class SAPSalesInvoiceInfo
    {
        [DataMember]
        public string BillTo = "";
        [DataMember]
        public string Branch = "";
        [DataMember]
        public string ContactPerson = "";
        [DataMember]
        public string INR = "";
        [DataMember]
        public string Invoiceno = "";
        [DataMember]
        public List<SAPSalesInvoiceDetailInfo> Items = new List<SAPSalesInvoiceDetailInfo>();
        [DataMember]
        public string PlaceofSupply = "";
        [DataMember]
        public string Remarks = "";
        [DataMember]
        public string ShipTo = "";
        [DataMember]
        public string StoreCode = "";
        [DataMember]
        public string StoreName = "";
        [DataMember]
        public string VOucherDate = "";
        [DataMember]
        public string VoucherDate = "";
        [DataMember]
        public string voucherDate = "";
    }

    [DataContract]
    public class SAPSalesInvoiceMainInfo
    {
        [DataMember]
        public List<SAPSalesInvoiceInfo> data = new List<SAPSalesInvoiceInfo>();
    }

    /// <summary>
    /// A sales-return line. Unlike the other SAP line classes, DisCount, QuanTity and Unitprice are
    /// doubles, so they must arrive as numbers rather than strings.
    /// </summary>
    [DataContract]
    public class SAPSalesReturnDetailInfo
    {
        [DataMember]
        public double DisCount;
        [DataMember]
        public string IteMDescription = "";
        [DataMember]
        public string Itemcode = "";
        [DataMember]
        public double QuanTity;
        [DataMember]
        public List<SAPSalesReturnSerialInfo> SerialDiC = new List<SAPSalesReturnSerialInfo>();
        [DataMember]
        public string Taxcode = "";
        [DataMember]
        public double Unitprice;
        [DataMember]
        public string WareHouse = "";
    }

    /// <summary>
    /// A sales-return header that refers to the original document through OriginalRefNo and
    /// OriginalRefDate, with a reason text and a list of return lines.
    /// </summary>
    [DataContract]
    public class SAPSalesReturnInfo
    {
        [DataMember]
        public string Billto = "";
        [DataMember]
        public string Branch = "";
        [DataMember]
        public string Cardcode = "";
        [DataMember]
        public string Cardname = "";
        [DataMember]
        public string Contactperson = "";
        [DataMember]
        public string CurrencY = "";
        [DataMember]
        public string CustomerReFNo = "";
        [DataMember]
        public List<SAPSalesReturnDetailInfo> Details = new List<SAPSalesReturnDetailInfo>();
        [DataMember]
        public string DocumenTDate = "";
        [DataMember]
        public string Duedate = "";
        [DataMember]
        public string OriginalRefDate = "";
        [DataMember]
        public string OriginalRefNo = "";
        [DataMember]
        public string PlaceofSupplY = "";
        [DataMember]
        public string Postingdate = "";
        [DataMember]
        public string ReasonIssuingNote = "";
        [DataMember]
        public string RemarkS = "";
        [DataMember]
        public string Shipto = "";
    }

    /// <summary>
    /// Wraps a batch of sales returns.
    /// </summary>
    [DataContract]
    public class SAPSalesReturnMainInfo
    {
        [DataMember]
        public List<SAPSalesReturnInfo> data = new List<SAPSalesReturnInfo>();
    }

    /// <summary>
    /// One serial entry of a sales-return line, under yet another spelling of the member.
    /// </summary>
    [DataContract]
    public class SAPSalesReturnSerialInfo
    {
        [DataMember]
        public string SErialieS = "";
    }
}
