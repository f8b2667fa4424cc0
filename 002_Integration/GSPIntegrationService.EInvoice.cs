/*
 * Builds e-invoices from the company's sales vouchers, and registers, looks up and cancels them on
 * the GST invoice registration portal through the provider's REST endpoints. GetEInvoice checks
 * each voucher and maps it onto the portal's schema classes, writing a refusal row to a result
 * table for each voucher it cannot use. GetToken opens a session; its token, with the GSTIN and
 * user name, goes through Session into each later call. GenerateEInvoice, GetEInvoiceInfo and
 * CancelEInvoice send one portal request per document and read each reply through
 * ParseEInvoiceReply. Their results go back as lists of EWayResponse, one per document, serialized
 * to JSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        /// <summary>
        /// A reply of the e-invoice service: {"Status":1,"Data":...} for success,
        /// {"Status":0,"ErrorDetails":[{"ErrorCode","ErrorMessage"}]} for a refusal. Data may
        /// come as an object or as JSON text. Returns Data, or null with the reason.
        /// </summary>
        internal static JToken ParseEInvoiceReply(string reply, string error, string what, out string message)
        {
            // message starts as the transport error that Send reported, so a null reply returns
            // that error unchanged.
            message = error;
            if (reply == null)
                return null;
            // A reply that is not a JSON object is reported together with its raw text.
            JObject obj = ParseObject(reply);
            if (obj == null)
            {
                message = "E-Invoice " + what + ": unable to read the response: " + reply;
                return null;
            }
            if (IntegrationConvert.ToString(obj["Status"]) != "1")
            {
                // Each ErrorDetails entry becomes "code: text", and the entries are joined with ";
                // "; when there are no usable details, the raw reply is the message.
                List<string> errors = new List<string>();
                JToken details = obj["ErrorDetails"];
                if (details != null && details.Type == JTokenType.Array)
                {
                    foreach (JToken e in details)
                        errors.Add(IntegrationConvert.ToString(e["ErrorCode"]) + ": " + IntegrationConvert.ToString(e["ErrorMessage"]));
                }
                message = "E-Invoice " + what + ": " + (errors.Count > 0 ? string.Join("; ", errors) : reply);
                return null;
            }
            message = string.Empty;
            JToken data = obj["Data"];
            // Data sent as JSON text is parsed once more; text that is not an object stays as the
            // string token.
            if (data != null && data.Type == JTokenType.String)
                data = ParseObject(data.ToString()) ?? data;
            // A success without Data returns the whole reply, so success never yields null.
            return data ?? obj;
        }

        public static partial class TaxPro
        {
            public static class EInvoice
            {
                /// <summary>
                /// Category of supply: Outward is a regular B2B supply.
                /// </summary>
                public enum SupplyType
                {
                    Outward,
                    SEZWPAY,
                    SEZWOPAY,
                    /// <summary>
                    /// Export is the only type that skips the buyer's GSTIN and PIN checks and adds
                    /// export details; SupplyCode splits it by IGST.
                    /// </summary>
                    Export,
                    DEXP
                }

                /// <summary>
                /// Kind of document; IMPORT is a tax invoice, CHALLAN a document the e-invoice
                /// system does not take.
                /// </summary>
                public enum InvType
                {
                    IMPORT,
                    CREDIT_NOTE,
                    DEBIT_NOTE,
                    /// <summary>
                    /// DocCode has no code for CHALLAN, which is why GetEInvoice refuses a voucher
                    /// of this type.
                    /// </summary>
                    CHALLAN
                }

                /// <summary>
                /// A sales voucher as the company books it, from which one e-invoice is made.
                /// </summary>
                public class EInvoiceDataInput
                {
                    /// <summary>
                    /// Carried into UploadMain.bill_id and from there into each response's bill_id.
                    /// </summary>
                    public string vid;
                    /// <summary>
                    /// Must have 1 to 16 characters; it becomes the document number on the portal.
                    /// </summary>
                    public string vno;
                    public DateTime vdate;
                    public bool approved;
                    /// <summary>
                    /// A voucher with an IRN is refused unless cancel_dt is set, so a cancelled
                    /// invoice can be registered again.
                    /// </summary>
                    public string irn;
                    public DateTime cancel_dt;
                    public SupplyType supply_type;
                    public InvType invoice_type;
                    public bool rcm_applicable;
                    public bool e_commerce_supply;
                    public string e_comm_party_gst;
                    public bool export_case;
                    public bool inclusive_case;
                    public bool tax_charge_from_party;
                    public string location_name;
                    /// <summary>
                    /// Must have 15 characters after trimming; it is sent trimmed and upper-cased.
                    /// </summary>
                    public string location_gst_no;
                    public string location_address_1;
                    public string location_state_name;
                    /// <summary>
                    /// State codes are sent as two digits, so 7 goes as "07".
                    /// </summary>
                    public int location_state_code;
                    public int location_pin;
                    public string location_phone;
                    public string location_email;
                    public string dispatch_from_name;
                    public string dispatch_from_gst_no;
                    public string dispatch_from_address_1;
                    public string dispatch_from_city_name;
                    public string dispatch_from_state_name;
                    public int dispatch_from_state_code;
                    public int dispatch_from_pin;
                    public string party_name;
                    /// <summary>
                    /// Must have 15 characters unless the supply type is Export.
                    /// </summary>
                    public string party_gst_no;
                    public string party_address_1;
                    public string party_state_name;
                    public int party_state_code;
                    public int party_pin;
                    public string party_phone;
                    public string party_email;
                    /// <summary>
                    /// For an export, this is the buyer's location text, and its first two
                    /// characters become the country code.
                    /// </summary>
                    public string party_country;
                    public string party_shipping_gst_no;
                    public string party_shipping_name;
                    public string party_shipping_address_1;
                    public string party_shipping_city_name;
                    public string party_shipping_state_name;
                    public int party_shipping_state_code;
                    public int party_shipping_pin;
                    /// <summary>
                    /// Zero means not given, in which case the buyer's state code is used as the
                    /// place of supply.
                    /// </summary>
                    public int place_of_supply_state_code;
                    public string transporter_doc_no;
                    public DateTime transporter_doc_date;
                    public string export_transporter_doc_no;
                    public DateTime export_transporter_doc_date;
                    public string port_of_discharge;
                    public string currency_code;
                    public string transporter_gstn;
                    public string transporter_name;
                    /// <summary>
                    /// Its numeric value is sent as TransMode; zero sends no mode.
                    /// </summary>
                    public EWay.TransMode trans_mode;
                    public string vehicle_no;
                    /// <summary>
                    /// The e-way bill details go with the invoice only when this is above zero.
                    /// </summary>
                    public int distance;
                    /// <summary>
                    /// Sent as the invoice total as given; it is not recomputed from the items.
                    /// </summary>
                    public double bill_amount;
                    /// <summary>
                    /// Sent as the foreign-currency total, unless currency_code is blank or INR, in
                    /// which case 0 is sent.
                    /// </summary>
                    public double cur_bill_amount;
                    public double round_off;
                    public double discount_after_tax;
                    public double othchrg_after_tax;
                    public List<EInvoiceDataDetailInput> detail = new List<EInvoiceDataDetailInput>();
                }

                public class EInvoiceDataDetailInput
                {
                    public string item_description;
                    public bool is_service_item;
                    public string hsn_code;
                    public string barcode;
                    /// <summary>
                    /// Sent as its absolute value rounded to three places, so a negative quantity
                    /// goes out positive.
                    /// </summary>
                    public double qty;
                    public double free_qty;
                    public string unit_name;
                    public double mrp;
                    public double rate;
                    /// <summary>
                    /// Read as inclusive of tax when the voucher's inclusive_case is set and the
                    /// tax rate is not zero.
                    /// </summary>
                    public double amount;
                    public double discount_before_tax;
                    /// <summary>
                    /// Sent as the item's PreTaxVal.
                    /// </summary>
                    public double othchrg_before_tax;
                    /// <summary>
                    /// The after-tax discount and charge become the item's OthChrg, computed as
                    /// charge minus discount.
                    /// </summary>
                    public double discount_after_tax;
                    public double othchrg_after_tax;
                    /// <summary>
                    /// Sent as the assessable amount, and used as the base of the item total.
                    /// </summary>
                    public double taxable;
                    public double tax_rate;
                    public double tax_amount;
                    public double cgst_tax_amount;
                    public double sgst_tax_amount;
                    public double igst_tax_amount;
                    public double cess_rate;
                    public double cess_amount;
                    public string order_no;
                    /// <summary>
                    /// Batch details go only when this is not blank, with the batch name cut to 20
                    /// characters.
                    /// </summary>
                    public string batch_no;
                    /// <summary>
                    /// A year of 1900 or earlier counts as no expiry date.
                    /// </summary>
                    public DateTime batch_expiry_date;
                }

                #region The e-invoice schema

                public class TranDtls
                {
                    /// <summary>
                    /// Starts as GST, and GetEInvoice leaves it unchanged.
                    /// </summary>
                    public string TaxSch = "GST";
                    public string SupTyp;
                    /// <summary>
                    /// Y when reverse charge applies, N otherwise.
                    /// </summary>
                    public string RegRev;
                    public string EcmGstin;
                    /// <summary>
                    /// GetEInvoice sends N for every invoice.
                    /// </summary>
                    public string IgstOnIntra;
                }

                public class DocDtls
                {
                    public string Typ;
                    public string No;
                    /// <summary>
                    /// Date as dd/MM/yyyy text.
                    /// </summary>
                    public string Dt;
                }

                public class PartyDtls
                {
                    public string Gstin;
                    public string LglNm;
                    public string TrdNm;
                    /// <summary>
                    /// Place of supply; GetEInvoice fills it only for the buyer.
                    /// </summary>
                    public string Pos;
                    public string Addr1;
                    public string Loc;
                    public int Pin;
                    public string Stcd;
                    public string Ph;
                    public string Em;
                }

                public class DispDtls
                {
                    public string Nm;
                    public string Addr1;
                    public string Loc;
                    public int Pin;
                    public string Stcd;
                }

                public class BchDtls
                {
                    public string Nm;
                    /// <summary>
                    /// dd/MM/yyyy, or null when the batch has no set expiry date.
                    /// </summary>
                    public string ExpDt;
                }

                public class Item
                {
                    /// <summary>
                    /// The item's 1-based position in ItemList, as text.
                    /// </summary>
                    public string SlNo;
                    public string PrdDesc;
                    public string IsServc;
                    public string HsnCd;
                    public string Barcde;
                    public double Qty;
                    public double FreeQty;
                    public string Unit;
                    public double UnitPrice;
                    public double TotAmt;
                    public double Discount;
                    public double PreTaxVal;
                    public double AssAmt;
                    public double GstRt;
                    public double IgstAmt;
                    public double CgstAmt;
                    public double SgstAmt;
                    public double CesRt;
                    public double CesAmt;
                    /// <summary>
                    /// After-tax charges less after-tax discounts, for this item.
                    /// </summary>
                    public double OthChrg;
                    /// <summary>
                    /// AssAmt plus IGST, CGST, SGST, cess and OthChrg.
                    /// </summary>
                    public double TotItemVal;
                    public string OrdLineRef;
                    public BchDtls BchDtls;
                }

                public class ValDtls
                {
                    public double AssVal;
                    public double CgstVal;
                    public double SgstVal;
                    public double IgstVal;
                    public double CesVal;
                    public double Discount;
                    public double OthChrg;
                    public double RndOffAmt;
                    public double TotInvVal;
                    /// <summary>
                    /// 0 for rupee invoices.
                    /// </summary>
                    public double TotInvValFc;
                }

                public class ExpDtls
                {
                    public string ShipBNo;
                    public string ShipBDt;
                    public string Port;
                    public string ForCur;
                    public string CntCode;
                }

                public class EwbDtls
                {
                    public string TransId;
                    public string TransName;
                    public int Distance;
                    public string TransDocNo;
                    public string TransDocDt;
                    public string VehNo;
                    public string VehType;
                    public string TransMode;
                }

                /// <summary>
                /// One e-invoice as the invoice registration portal takes it. bill_id, the voucher
                /// it is made from, stays out of the JSON.
                /// </summary>
                public class UploadMain
                {
                    [IgnoreDataMember]
                    public string bill_id;
                    public string Version = "1.1";
                    public TranDtls TranDtls;
                    public DocDtls DocDtls;
                    public PartyDtls SellerDtls;
                    public PartyDtls BuyerDtls;
                    public DispDtls DispDtls;
                    public PartyDtls ShipDtls;
                    public List<Item> ItemList = new List<Item>();
                    public ValDtls ValDtls;
                    public ExpDtls ExpDtls;
                    public EwbDtls EwbDtls;
                }

                #endregion

                public class GetInfoInput
                {
                    public string userGstin;
                    /// <summary>
                    /// A session token from GetToken.
                    /// </summary>
                    public string token;
                    public string einv_user_name;
                    public string einv_password;
                    public List<DetailInfo> detail = new List<DetailInfo>();

                    public class DetailInfo
                    {
                        public string bill_id;
                        public string docNum;
                        public string docDate;
                    }
                }

                public class CancelInput
                {
                    public string userGstin;
                    public string token;
                    public string einv_user_name;
                    public string einv_password;
                    public string CancelReason;
                    /// <summary>
                    /// When set, this one e-way bill is cancelled before any IRN, and it is tied to
                    /// the first detail row.
                    /// </summary>
                    public string eway_bill_no;
                    public List<DetailInfo> detail = new List<DetailInfo>();

                    public class DetailInfo
                    {
                        public string bill_id;
                        public string irn;
                        public string vno;
                    }
                }

                /// <summary>
                /// Maps the supply type to the portal's code. Export splits on IGST: a total IGST
                /// of 180 gives EXPWP and 0 gives EXPWOP. Outward, and any value without its own
                /// case, gives B2B.
                /// </summary>
                static string SupplyCode(SupplyType type, double igst)
                {
                    switch (type)
                    {
                        case SupplyType.SEZWPAY: return "SEZWP";
                        case SupplyType.SEZWOPAY: return "SEZWOP";
                        case SupplyType.DEXP: return "DEXP";
                        case SupplyType.Export: return igst > 0 ? "EXPWP" : "EXPWOP";
                        default: return "B2B";
                    }
                }

                /// <summary>
                /// An empty code marks a document the portal does not take, and GetEInvoice refuses
                /// a voucher on that basis.
                /// </summary>
                static string DocCode(InvType type)
                {
                    switch (type)
                    {
                        case InvType.CREDIT_NOTE: return "CRN";
                        case InvType.DEBIT_NOTE: return "DBN";
                        case InvType.IMPORT: return "INV";
                        default: return "";
                    }
                }

                /// <summary>
                /// Zero-pads to two digits: 7 gives "07", and 29 stays "29".
                /// </summary>
                static string State(int code)
                {
                    return code.ToString("D2");
                }

                /// <summary>
                /// Trims and cuts to max characters, so "  Main Road " with max 4 gives "Main".
                /// Blank or null text becomes null, so an optional member holds null rather than
                /// empty text.
                /// </summary>
                static string Text(string value, int max)
                {
                    value = (value ?? "").Trim();
                    return value.Length == 0 ? null : IntegrationConvert.LeftString(value, max);
                }

                /// <summary>
                /// default(DateTime) has year 1, so an unset date fails this test; any date after
                /// 1900 counts as set.
                /// </summary>
                static bool IsSet(DateTime date)
                {
                    return date.Year > 1900;
                }

                /// <summary>
                /// Makes the e-invoices of the vouchers. A voucher the portal would refuse gets a
                /// row in dtResult (bill_no, response) and no invoice; error_message is set only
                /// when nothing can be made at all.
                /// </summary>
                public static List<UploadMain> GetEInvoice(List<EInvoiceDataInput> lstInput, DataTable dtResult, ProjectMode mode, ref string error_message)
                {
                    List<UploadMain> result = new List<UploadMain>();
                    // Null or empty input is the only case that sets error_message; problems with
                    // single vouchers never set it.
                    if (lstInput == null || lstInput.Count == 0)
                    {
                        error_message = "No voucher to make an e-invoice of";
                        return result;
                    }
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "mode: " + mode + ", vouchers: " + lstInput.Count, "EInvoice_");

                    foreach (EInvoiceDataInput v in lstInput)
                    {
                        // A null detail list is treated as empty and then refused below as "No
                        // item".
                        List<EInvoiceDataDetailInput> items = v.detail ?? new List<EInvoiceDataDetailInput>();
                        bool export = v.supply_type == SupplyType.Export;
                        string problem = null;
                        // The checks run in this order, and only the first one that fails is
                        // reported for a voucher.
                        if (!v.approved)
                            problem = "Voucher is not approved";
                        else if (!string.IsNullOrWhiteSpace(v.irn) && !IsSet(v.cancel_dt))
                            problem = "IRN already generated: " + v.irn;
                        else if (DocCode(v.invoice_type) == "")
                            problem = "This document is not an invoice, credit note or debit note";
                        else if ((v.location_gst_no ?? "").Trim().Length != 15)
                            problem = "Invalid GSTIN of seller: '" + v.location_gst_no + "'";
                        else if (!export && (v.party_gst_no ?? "").Trim().Length != 15)
                            problem = "Invalid GSTIN of buyer: '" + v.party_gst_no + "'";
                        else if (string.IsNullOrWhiteSpace(v.vno) || v.vno.Length > 16)
                            problem = "Document number must have 1 to 16 characters";
                        else if (items.Count == 0)
                            problem = "No item";
                        else if (items.Any(d => (d.hsn_code ?? "").Trim().Length < 4))
                            problem = "HSN code of at least 4 digits required on every item";
                        else if (!IsPin(v.location_pin) || (!export && !IsPin(v.party_pin)))
                            problem = "Invalid PIN of seller or buyer";
                        if (problem != null)
                        {
                            // A refused voucher gets a row with its number and the reason, and no
                            // entry in the result, so the result can be shorter than the input.
                            AddResult(dtResult, v.vno, "", problem);
                            continue;
                        }

                        UploadMain inv = new UploadMain();
                        inv.bill_id = v.vid;
                        // The IGST summed over all items decides between EXPWP and EXPWOP for an
                        // export.
                        double igst_total = items.Sum(d => d.igst_tax_amount);
                        inv.TranDtls = new TranDtls
                        {
                            SupTyp = SupplyCode(v.supply_type, igst_total),
                            RegRev = v.rcm_applicable ? "Y" : "N",
                            EcmGstin = v.e_commerce_supply ? Text(v.e_comm_party_gst, 15) : null,
                            IgstOnIntra = "N"
                        };
                        // The voucher number goes as it stands, untrimmed; the check above limits
                        // it to 16 characters.
                        inv.DocDtls = new DocDtls { Typ = DocCode(v.invoice_type), No = v.vno, Dt = v.vdate.ToString("dd/MM/yyyy") };
                        // The phone keeps only its digits, at most 12, so "+91 (22) 555" goes as
                        // "9122555"; the buyer's phone is treated the same way.
                        inv.SellerDtls = new PartyDtls
                        {
                            Gstin = v.location_gst_no.Trim().ToUpper(),
                            LglNm = Text(v.location_name, 100),
                            Addr1 = Text(v.location_address_1, 100),
                            Loc = Text(v.location_state_name, 50),
                            Pin = v.location_pin,
                            Stcd = State(v.location_state_code),
                            Ph = Text(new string((v.location_phone ?? "").Where(char.IsDigit).ToArray()), 12),
                            Em = Text(v.location_email, 100)
                        };
                        // A buyer abroad is "URP", in state 96 with PIN 999999.
                        inv.BuyerDtls = new PartyDtls
                        {
                            Gstin = export ? "URP" : v.party_gst_no.Trim().ToUpper(),
                            LglNm = Text(v.party_name, 100),
                            Pos = export ? "96" : State(v.place_of_supply_state_code == 0 ? v.party_state_code : v.place_of_supply_state_code),
                            Addr1 = Text(v.party_address_1, 100),
                            Loc = Text(export ? v.party_country : v.party_state_name, 50),
                            Pin = export ? 999999 : v.party_pin,
                            Stcd = export ? "96" : State(v.party_state_code),
                            Ph = Text(new string((v.party_phone ?? "").Where(char.IsDigit).ToArray()), 12),
                            Em = Text(v.party_email, 100)
                        };
                        // Dispatch details go only when both a name and an address are present; a
                        // null city falls back to the state name.
                        if (!string.IsNullOrWhiteSpace(v.dispatch_from_name) && !string.IsNullOrWhiteSpace(v.dispatch_from_address_1))
                        {
                            inv.DispDtls = new DispDtls
                            {
                                Nm = Text(v.dispatch_from_name, 100),
                                Addr1 = Text(v.dispatch_from_address_1, 100),
                                Loc = Text(v.dispatch_from_city_name ?? v.dispatch_from_state_name, 50),
                                Pin = v.dispatch_from_pin,
                                Stcd = State(v.dispatch_from_state_code)
                            };
                        }
                        // Shipping details need only an address; a blank shipping name takes the
                        // buyer's name instead.
                        if (!string.IsNullOrWhiteSpace(v.party_shipping_address_1))
                        {
                            inv.ShipDtls = new PartyDtls
                            {
                                Gstin = Text(v.party_shipping_gst_no, 15),
                                LglNm = Text(string.IsNullOrWhiteSpace(v.party_shipping_name) ? v.party_name : v.party_shipping_name, 100),
                                Addr1 = Text(v.party_shipping_address_1, 100),
                                Loc = Text(v.party_shipping_city_name ?? v.party_shipping_state_name, 50),
                                Pin = v.party_shipping_pin,
                                Stcd = State(v.party_shipping_state_code)
                            };
                        }

                        foreach (EInvoiceDataDetailInput d in items)
                        {
                            Item it = new Item();
                            // Numbered from 1, counting the items added so far.
                            it.SlNo = (inv.ItemList.Count + 1).ToString();
                            it.PrdDesc = Text(d.item_description, 300);
                            it.IsServc = d.is_service_item ? "Y" : "N";
                            // hsn_code cannot be null here, because the HSN check above refuses a
                            // voucher with a null or short code.
                            it.HsnCd = d.hsn_code.Trim();
                            it.Barcde = Text(d.barcode, 30);
                            // Taking the absolute value turns negative quantities positive, while
                            // FreeQty below keeps its sign.
                            it.Qty = Math.Round(Math.Abs(d.qty), 3);
                            it.FreeQty = Math.Round(d.free_qty, 3);
                            // Services send no unit.
                            it.Unit = d.is_service_item ? null : ToUQC(d.unit_name);
                            it.TotAmt = Math.Round(d.amount, 2);
                            // An amount booked inclusive of tax is priced here exclusive of it.
                            if (v.inclusive_case && d.tax_rate != 0)
                                it.TotAmt = Math.Round(d.amount * 100 / (100 + d.tax_rate), 2);
                            // With a quantity of zero, the unit price is the whole amount;
                            // otherwise 100.00 over a quantity of 4 gives 25.000.
                            it.UnitPrice = it.Qty == 0 ? it.TotAmt : Math.Round(it.TotAmt / it.Qty, 3);
                            it.Discount = Math.Round(d.discount_before_tax, 2);
                            it.PreTaxVal = Math.Round(d.othchrg_before_tax, 2);
                            // The assessable amount is taken from taxable as given, not derived
                            // from TotAmt less Discount.
                            it.AssAmt = Math.Round(d.taxable, 2);
                            it.GstRt = d.tax_rate;
                            it.IgstAmt = Math.Round(d.igst_tax_amount, 2);
                            it.CgstAmt = Math.Round(d.cgst_tax_amount, 2);
                            it.SgstAmt = Math.Round(d.sgst_tax_amount, 2);
                            it.CesRt = d.cess_rate;
                            it.CesAmt = Math.Round(d.cess_amount, 2);
                            // A 5.00 charge and a 2.00 discount give 3.00; a discount larger than
                            // the charge gives a negative value.
                            it.OthChrg = Math.Round(d.othchrg_after_tax - d.discount_after_tax, 2);
                            // Summed from the already rounded parts: 100.00 assessable, 18.00 IGST
                            // and 3.00 other charges give 121.00.
                            it.TotItemVal = Math.Round(it.AssAmt + it.IgstAmt + it.CgstAmt + it.SgstAmt + it.CesAmt + it.OthChrg, 2);
                            it.OrdLineRef = Text(d.order_no, 50);
                            if (!string.IsNullOrWhiteSpace(d.batch_no))
                                it.BchDtls = new BchDtls { Nm = Text(d.batch_no, 20), ExpDt = IsSet(d.batch_expiry_date) ? d.batch_expiry_date.ToString("dd/MM/yyyy") : null };
                            inv.ItemList.Add(it);
                        }

                        // The tax and assessable totals are sums of the rounded item values.
                        // Discount, other charges, round off and the invoice total come from the
                        // voucher as given and are not checked against the items.
                        inv.ValDtls = new ValDtls
                        {
                            AssVal = Math.Round(inv.ItemList.Sum(i => i.AssAmt), 2),
                            IgstVal = Math.Round(inv.ItemList.Sum(i => i.IgstAmt), 2),
                            CgstVal = Math.Round(inv.ItemList.Sum(i => i.CgstAmt), 2),
                            SgstVal = Math.Round(inv.ItemList.Sum(i => i.SgstAmt), 2),
                            CesVal = Math.Round(inv.ItemList.Sum(i => i.CesAmt), 2),
                            Discount = Math.Round(v.discount_after_tax, 2),
                            OthChrg = Math.Round(v.othchrg_after_tax, 2),
                            RndOffAmt = Math.Round(v.round_off, 2),
                            TotInvVal = Math.Round(v.bill_amount, 2),
                            TotInvValFc = string.IsNullOrWhiteSpace(v.currency_code) || v.currency_code == "INR" ? 0 : Math.Round(v.cur_bill_amount, 2)
                        };

                        if (export)
                        {
                            // The shipping bill date goes only with a shipping bill number and a
                            // set date; the country code is the first two characters of
                            // party_country.
                            inv.ExpDtls = new ExpDtls
                            {
                                ShipBNo = Text(v.export_transporter_doc_no, 20),
                                ShipBDt = string.IsNullOrWhiteSpace(v.export_transporter_doc_no) || !IsSet(v.export_transporter_doc_date) ? null : v.export_transporter_doc_date.ToString("dd/MM/yyyy"),
                                Port = Text(v.port_of_discharge, 10),
                                ForCur = Text(v.currency_code, 16),
                                CntCode = Text(v.party_country, 2)
                            };
                        }

                        // E-way bill details go along when the conveyance is known.
                        if (v.distance > 0 && (v.trans_mode != 0 || !string.IsNullOrWhiteSpace(v.transporter_gstn)))
                        {
                            // The vehicle number loses its spaces and hyphens and is upper-cased,
                            // so "ab 12-cd" goes as "AB12CD". VehType is R only for road, and
                            // TransMode is the enum's number.
                            inv.EwbDtls = new EwbDtls
                            {
                                TransId = Text(v.transporter_gstn, 15),
                                TransName = Text(v.transporter_name, 100),
                                Distance = v.distance,
                                TransDocNo = Text(v.transporter_doc_no, 15),
                                TransDocDt = string.IsNullOrWhiteSpace(v.transporter_doc_no) || !IsSet(v.transporter_doc_date) ? null : v.transporter_doc_date.ToString("dd/MM/yyyy"),
                                VehNo = Text((v.vehicle_no ?? "").Replace(" ", "").Replace("-", "").ToUpper(), 20),
                                VehType = v.trans_mode == EWay.TransMode.Road ? "R" : null,
                                TransMode = v.trans_mode == 0 ? null : ((int)v.trans_mode).ToString()
                            };
                        }
                        // Invoices are added in input order, with refused vouchers skipped.
                        result.Add(inv);
                    }
                    return result;
                }

                /// <summary>
                /// Opens an e-invoice session; Message is the token.
                /// </summary>
                public static IntegrationRetObject GetToken(string user_gstin, string einv_user_name, string einv_password)
                {
                    // Blank credentials are refused without making a request.
                    if (string.IsNullOrWhiteSpace(einv_user_name) || string.IsNullOrWhiteSpace(einv_password))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "E-Invoice user name or password is blank for " + user_gstin);
                    string error, message;
                    string reply = Send(Method.GET, "/eivital/v1.04/auth", new Dictionary<string, string> { { "Gstin", user_gstin }, { "user_name", einv_user_name }, { "eInvPwd", einv_password } }, null, null, out error);
                    JToken data = ParseEInvoiceReply(reply, error, "Authentication", out message);
                    if (data == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                    // The token comes back in Message, not in JsonDataTable.
                    string token = IntegrationConvert.ToString(data["AuthToken"]);
                    if (string.IsNullOrWhiteSpace(token))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "E-Invoice Authentication: no token in the response: " + reply);
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, token);
                }

                /// <summary>
                /// The GSTIN, user name and token that every call after GetToken passes to Send.
                /// </summary>
                static Dictionary<string, string> Session(string gstin, string user_name, string token)
                {
                    return new Dictionary<string, string> { { "Gstin", gstin }, { "user_name", user_name }, { "AuthToken", token } };
                }

                /// <summary>
                /// Registers each invoice. Message carries an EWayResponse per invoice (IRN,
                /// acknowledgement, signed invoice and QR code, and the e-way bill when one was
                /// made with it). Error only when no invoice was registered.
                /// </summary>
                public static IntegrationRetObject GenerateEInvoice(string user_gstin, string company_name, string token, List<UploadMain> lstInfo, string mail_to, string einv_user_name, string einv_password)
                {
                    if (lstInfo == null || lstInfo.Count == 0)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "No e-invoice to generate");

                    // A rate read from a setting, 0 when unset, and copied onto every response.
                    double rate = IntegrationConvert.ToDouble(IntegrationBaseURL.Setting("gsp_einvoice_rate", "0"));
                    List<EWayResponse> responses = new List<EWayResponse>();
                    List<string> errors = new List<string>();
                    foreach (UploadMain inv in lstInfo)
                    {
                        string doc_no = inv.DocDtls == null ? "" : inv.DocDtls.No;
                        EWayResponse r = new EWayResponse { bill_id = inv.bill_id, bill_no = doc_no, doc_no = doc_no, doc_date = inv.DocDtls == null ? "" : inv.DocDtls.Dt, rate = rate };
                        // A new 32-digit hex request id for each invoice, sent as the requestid
                        // header and kept on the response.
                        r.request_id = Guid.NewGuid().ToString("N");
                        Dictionary<string, string> headers = new Dictionary<string, string> { { "requestid", r.request_id } };
                        string error, message;
                        string reply = Send(Method.POST, "/eicore/v1.03/Invoice", Session(user_gstin, einv_user_name, token), headers, ToRequestJson(inv), out error);
                        JToken data = ParseEInvoiceReply(reply, error, "Generate " + doc_no, out message);
                        if (data == null)
                        {
                            // A failed invoice keeps its reason in both message and response, is
                            // listed in the result and in errors, and does not stop the rest.
                            r.message = r.response = message;
                            errors.Add(message);
                            responses.Add(r);
                            continue;
                        }
                        r.Success = true;
                        r.status = 1;
                        r.AckNo = IntegrationConvert.ToString(data["AckNo"]);
                        r.AckDt = IntegrationConvert.ToString(data["AckDt"]);
                        r.Irn = IntegrationConvert.ToString(data["Irn"]);
                        r.SignedInvoice = IntegrationConvert.ToString(data["SignedInvoice"]);
                        r.SignedQRCode = IntegrationConvert.ToString(data["SignedQRCode"]);
                        r.eway_bill_no = IntegrationConvert.ToString(data["EwbNo"]);
                        r.EwbDt = IntegrationConvert.ToString(data["EwbDt"]);
                        r.EwbValidTill = IntegrationConvert.ToString(data["EwbValidTill"]);
                        r.message = r.response = "IRN generated, acknowledgement " + r.AckNo + (string.IsNullOrWhiteSpace(r.eway_bill_no) ? "" : ", E-Way Bill " + r.eway_bill_no);
                        // A PDF and a mail text are prepared only when the portal made an e-way
                        // bill and a mail address is given.
                        if (!string.IsNullOrWhiteSpace(r.eway_bill_no) && !string.IsNullOrWhiteSpace(mail_to))
                        {
                            List<string> lines = new List<string> {
                                "E-Way Bill No: " + r.eway_bill_no, "Generated: " + r.EwbDt, "Valid upto: " + r.EwbValidTill,
                                "Document: " + doc_no + " dated " + r.doc_date, "IRN: " + r.Irn, "Acknowledgement: " + r.AckNo + " of " + r.AckDt,
                                "From: " + inv.SellerDtls.Gstin + " " + inv.SellerDtls.LglNm, "To: " + inv.BuyerDtls.Gstin + " " + inv.BuyerDtls.LglNm,
                                "Value: " + inv.ValDtls.TotInvVal.ToString("0.00") };
                            try
                            {
                                // Backslashes in the temp directory are turned into the platform's
                                // separator, and the directory is created if it is missing.
                                string dir = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.Temp).Replace('\\', System.IO.Path.DirectorySeparatorChar);
                                System.IO.Directory.CreateDirectory(dir);
                                r.eway_mail_pdfPath = System.IO.Path.Combine(dir, "EWayBill_" + r.eway_bill_no + ".pdf");
                                System.IO.File.WriteAllBytes(r.eway_mail_pdfPath, SimplePdf.Create("e-Way Bill", lines));
                            }
                            catch (System.IO.IOException ex)
                            {
                                // If the PDF cannot be written, the path is left empty, but the
                                // mail message below is still set.
                                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, "E-Way Bill PDF not written", "EInvoice_");
                                r.eway_mail_pdfPath = "";
                            }
                            r.eway_mail_message = "Dear Sir/Madam," + Environment.NewLine + "E-Way Bill No " + r.eway_bill_no + " dated " + r.EwbDt + " is generated by " + company_name
                                + " with e-invoice " + doc_no + " dated " + r.doc_date + ", valid upto " + r.EwbValidTill + ". The e-way bill is attached.";
                        }
                        responses.Add(r);
                    }

                    // Error only when every invoice failed. Otherwise the result is Ok, with all
                    // responses, the failed ones included, serialized into Message rather than
                    // JsonDataTable.
                    if (!responses.Any(x => x.Success))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, string.Join(Environment.NewLine, errors));
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(responses));
                }

                /// <summary>
                /// Fetches the IRN details of invoices already registered, by document number and
                /// date. JsonDataTable carries an EWayResponse per document; dtOut a row each.
                /// </summary>
                public static IntegrationRetObject GetEInvoiceInfo(GetInfoInput input, DataTable dtOut)
                {
                    if (input == null || input.detail == null || input.detail.Count == 0)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "No document to fetch");

                    List<EWayResponse> responses = new List<EWayResponse>();
                    foreach (GetInfoInput.DetailInfo d in input.detail)
                    {
                        EWayResponse r = new EWayResponse { bill_id = d.bill_id, bill_no = d.docNum, doc_no = d.docNum, doc_date = d.docDate };
                        // A new session dictionary is made for each document, because the query
                        // members are added to it.
                        Dictionary<string, string> query = Session(input.userGstin, input.einv_user_name, input.token);
                        // The lookup names the document by the type INV, its number and its date.
                        query.Add("doctype", "INV");
                        query.Add("docnum", d.docNum);
                        query.Add("docdate", d.docDate);
                        string error, message;
                        string reply = Send(Method.GET, "/eicore/v1.03/Invoice/irnbydocdetails", query, null, null, out error);
                        JToken data = ParseEInvoiceReply(reply, error, "Get IRN " + d.docNum, out message);
                        if (data == null)
                            r.message = message;
                        else
                        {
                            r.Success = true;
                            r.status = 1;
                            r.AckNo = IntegrationConvert.ToString(data["AckNo"]);
                            r.AckDt = IntegrationConvert.ToString(data["AckDt"]);
                            r.Irn = IntegrationConvert.ToString(data["Irn"]);
                            r.SignedInvoice = IntegrationConvert.ToString(data["SignedInvoice"]);
                            r.SignedQRCode = IntegrationConvert.ToString(data["SignedQRCode"]);
                            r.eway_bill_no = IntegrationConvert.ToString(data["EwbNo"]);
                            r.message = "IRN " + r.Irn;
                        }
                        r.response = r.message;
                        // Every document gets a row, whether found or not; the e-way bill column
                        // is empty when none came back.
                        AddResult(dtOut, d.docNum, r.eway_bill_no, r.message);
                        responses.Add(r);
                    }
                    // Ok even when nothing is found; Message gives the count, for example "2 of 3
                    // found".
                    IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Ok, responses.Count(x => x.Success) + " of " + responses.Count + " found");
                    ret.JsonDataTable = IntegrationConvert.ClassToJson(responses);
                    return ret;
                }

                /// <summary>
                /// The cancel reason code of the portal for a reason written as text: 1
                /// duplicate, 2 data entry mistake, 3 order cancelled, 4 others.
                /// </summary>
                static int CancelReasonCode(string reason)
                {
                    // The words are checked in order and the first match wins: "duplicate order"
                    // gives 1, "wrong order" 2, "order cancelled" 3, and blank or null text gives
                    // 4.
                    string r = (reason ?? "").ToLower();
                    if (r.Contains("duplicate"))
                        return 1;
                    if (r.Contains("mistake") || r.Contains("wrong") || r.Contains("error"))
                        return 2;
                    if (r.Contains("order") || r.Contains("cancel"))
                        return 3;
                    return 4;
                }

                /// <summary>
                /// Cancels the IRNs of the input. An e-way bill made with them is cancelled first,
                /// since the portal keeps an IRN with a live e-way bill. JsonDataTable carries an
                /// EWayResponse per document, AckDt the cancel date (dd/MM/yyyy); dtOut a row each.
                /// </summary>
                public static IntegrationRetObject CancelEInvoice(CancelInput input, DataTable dtOut)
                {
                    if (input == null || input.detail == null || input.detail.Count == 0)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "No e-invoice to cancel");

                    if (!string.IsNullOrWhiteSpace(input.eway_bill_no))
                    {
                        // The e-way bill session is opened with the e-invoice user name and
                        // password; if that login fails, its own result is returned and nothing is
                        // cancelled.
                        IntegrationRetObject ewayToken = EWay.GetToken(input.userGstin, input.einv_user_name, input.einv_password);
                        if (ewayToken.ReturnCode != IntegrationReturnCode.Ok)
                            return ewayToken;
                        EWay.CancelEWayInput ewb = new EWay.CancelEWayInput { userGstin = input.userGstin, token = ewayToken.Message, eway_user_name = input.einv_user_name, eway_password = input.einv_password };
                        // Only one e-way bill is cancelled, linked to the voucher of the first
                        // detail row.
                        ewb.detail.Add(new EWay.CancelEWayInput.DetailInfo { eway_bill_no = input.eway_bill_no, vid = input.detail[0].bill_id, vno = input.detail[0].vno });
                        DataTable dtEwb = new DataTable();
                        IntegrationRetObject ewbRet = EWay.CancelEWayBill(ewb, dtEwb);
                        // The e-way bill result is read back from its JSON; if it does not parse,
                        // the list is null and the step counts as failed.
                        List<EWayResponse> ewbResp = IntegrationConvert.JsonToClass(typeof(List<EWayResponse>), ewbRet.JsonDataTable) as List<EWayResponse>;
                        // Any failure here stops before any IRN is cancelled, reporting the first
                        // response's message or else the call's own message.
                        if (ewbRet.ReturnCode != IntegrationReturnCode.Ok || ewbResp == null || !ewbResp.All(x => x.Success))
                            return new IntegrationRetObject(IntegrationReturnCode.Error, ewbResp == null || ewbResp.Count == 0 ? ewbRet.Message : ewbResp[0].message);
                    }

                    // One reason code and one remark serve every document in the input.
                    int reason_code = CancelReasonCode(input.CancelReason);
                    List<EWayResponse> responses = new List<EWayResponse>();
                    foreach (CancelInput.DetailInfo d in input.detail)
                    {
                        EWayResponse r = new EWayResponse { bill_id = d.bill_id, bill_no = d.vno, doc_no = d.vno, Irn = d.irn };
                        // A row without an IRN is reported as failed without making a request.
                        if (string.IsNullOrWhiteSpace(d.irn))
                            r.message = "No IRN to cancel";
                        else
                        {
                            // The remark is the reason text cut to 100 characters.
                            JObject body = new JObject { { "Irn", d.irn }, { "CnlRsn", reason_code.ToString() }, { "CnlRem", IntegrationConvert.LeftString(input.CancelReason ?? "", 100) } };
                            string error, message;
                            string reply = Send(Method.POST, "/eicore/v1.03/Invoice/Cancel", Session(input.userGstin, input.einv_user_name, input.token), null, body.ToString(Formatting.None), out error);
                            JToken data = ParseEInvoiceReply(reply, error, "Cancel " + d.vno, out message);
                            if (data == null)
                                r.message = message;
                            else
                            {
                                r.Success = true;
                                r.status = 1;
                                DateTime cancelled = IntegrationConvert.ToDateTimeFromString(IntegrationConvert.ToString(data["CancelDate"]));
                                // When the reply has no readable cancel date, today's local date
                                // is used instead.
                                r.AckDt = (cancelled.Year > 1900 ? cancelled : DateTime.Now).ToString("dd/MM/yyyy");
                                r.message = "IRN cancelled on " + r.AckDt;
                            }
                        }
                        r.response = r.message;
                        // Every row carries the input's e-way bill number, whether or not that
                        // bill was part of this document.
                        AddResult(dtOut, d.vno, input.eway_bill_no, r.message);
                        responses.Add(r);
                    }
                    // Ok even when nothing was cancelled; Message gives the count.
                    IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Ok, responses.Count(x => x.Success) + " of " + responses.Count + " cancelled");
                    ret.JsonDataTable = IntegrationConvert.ClassToJson(responses);
                    return ret;
                }

                /// <summary>
                /// Whether the provider takes e-invoices of this GSTIN (a GSTIN must be enabled on
                /// the provider's account before its invoices can be registered).
                /// </summary>
                public static IntegrationRetObject GSTNAllowedForEInvoice(string user_gstin)
                {
                    // Single quotes are removed, and the GSTIN is trimmed and upper-cased before
                    // the 15-character check.
                    user_gstin = (user_gstin ?? "").Replace("'", "").Trim().ToUpper();
                    if (user_gstin.Length != 15)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid GSTIN: " + user_gstin);
                    string error, message;
                    string reply = Send(Method.GET, "/eivital/v1.04/gstin/allowed", new Dictionary<string, string> { { "Gstin", user_gstin } }, null, null, out error);
                    JToken data = ParseEInvoiceReply(reply, error, "GSTIN check", out message);
                    if (data == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                    // A success reply whose Allowed member does not read as true is still an
                    // error.
                    if (!IntegrationConvert.ToBool(IntegrationConvert.ToString(data["Allowed"])))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "GSTIN " + user_gstin + " is not enabled for e-invoice");
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, "");
                }
            }
        }
    }
}
