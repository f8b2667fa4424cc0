/*
 * Turns vouchers into e-way bills, sends them to the e-way bill service, and records the outcome
 * for each one. GetToken opens a session and returns a token. GenerateEWayBill and CancelEWayBill
 * send that token, together with the user name, on every call. GetEWayBills must run before
 * GenerateEWayBill, because it builds the BillUploadMain that GenerateEWayBill sends. Every reply
 * goes through ParseEWayReply, which separates a success from a refusal. AddResult writes one row
 * per document into the caller's table, so a voucher refused by the checks here, or a bill refused
 * by the service, is reported and the loop moves on to the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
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
        /// A reply of the e-way bill service: {"status":"1","data":{...}} for success,
        /// {"status":"0","error":...} for a refusal. Returns data, or null with the reason.
        /// </summary>
        internal static JToken ParseEWayReply(string reply, string error, string what, out string message)
        {
            // The transport error stands as the message until the reply proves otherwise. When no
            // reply came back at all, it is the only reason given.
            message = error;
            if (reply == null)
                return null;
            // When ParseObject gives null, the raw reply goes into the message so the caller sees
            // exactly what came back.
            JObject obj = ParseObject(reply);
            if (obj == null)
            {
                message = "E-Way Bill " + what + ": unable to read the response: " + reply;
                return null;
            }
            // Any status other than the text "1", including a missing status, counts as a refusal.
            if (IntegrationConvert.ToString(obj["status"]) != "1")
            {
                JToken err = obj["error"];
                // The error may be an object, whose message is taken, or its errorCodes when it
                // has no message; any other token is taken as its text. For example,
                // {"status":"0","error":{"message":"x"}} with what "Generate" gives "E-Way Bill
                // Generate: x".
                string errorText = err == null ? "" : (err.Type == JTokenType.Object ? IntegrationConvert.ToString(err["message"] ?? err["errorCodes"]) : err.ToString());
                // When the error yields nothing to show, the whole reply is shown instead, so the
                // message is never just the prefix.
                message = "E-Way Bill " + what + ": " + (string.IsNullOrWhiteSpace(errorText) ? reply : errorText);
                return null;
            }
            // A success clears the message, so callers can test either the message or the returned
            // token.
            message = string.Empty;
            // A success without a data member returns the whole object, so callers then read their
            // fields from the top level; the return is never null on success.
            return obj["data"] ?? obj;
        }

        /// <summary>
        /// A result table row per document: its number, the e-way bill number and what became
        /// of it.
        /// </summary>
        internal static void AddResult(DataTable table, string bill_no, string eway_bill_no, string response)
        {
            // With no table the row is dropped, so callers may pass null when they want no report.
            if (table == null)
                return;
            // The three columns are added on demand, so any DataTable works, even an empty one.
            // Columns that already exist, and any extra columns, are left as they are. Added
            // columns get the default type, string.
            foreach (string col in new[] { "bill_no", "eway_bill_no", "response" })
            {
                if (!table.Columns.Contains(col))
                    table.Columns.Add(col);
            }
            // One row per call: duplicate document numbers give duplicate rows, and nothing is
            // merged.
            DataRow row = table.NewRow();
            row["bill_no"] = bill_no;
            row["eway_bill_no"] = eway_bill_no;
            row["response"] = response;
            table.Rows.Add(row);
        }

        /// <summary>
        /// A PIN passes only with exactly six digits and no leading zero, from 100000 to 999999. So
        /// 0, the default of an unset int field, fails.
        /// </summary>
        static bool IsPin(int pin)
        {
            return pin >= 100000 && pin <= 999999;
        }

        public static partial class TaxPro
        {
            /// <summary>
            /// Holds the data shapes of the e-way bill flow (the voucher from the books, the bill
            /// and bulk file sent to the service, the cancel input) and the calls that use them.
            /// </summary>
            public static class EWay
            {
                /// <summary>
                /// Sub-type of supply, numbered as the e-way bill system numbers it.
                /// </summary>
                public enum SubSupplyType
                {
                    /// <summary>
                    /// The numeric value is sent as subSupplyType by a plain cast, so these numbers
                    /// must keep their values. Only others also sets subSupplyDesc to "Others".
                    /// </summary>
                    Supply = 1,
                    Export = 3,
                    Job_Work = 4,
                    For_Own_Use = 5,
                    Sales_Return = 7,
                    others = 8
                }

                /// <summary>
                /// Has no explicit numbers: DocTypeCode maps each member to a code, so the order of
                /// members never reaches the service.
                /// </summary>
                public enum DocType
                {
                    Invoice,
                    Bill_Of_Export,
                    Delivery_Challan,
                    Credit_Note,
                    Others
                }

                /// <summary>
                /// The number is sent as transMode. The upper-case names are aliases with the same
                /// values, so TransMode.ROAD equals TransMode.Road, and either gives vehicle type
                /// "R". Zero, the default, means no mode and leaves the conveyance part empty.
                /// </summary>
                public enum TransMode
                {
                    Road = 1,
                    Rail = 2,
                    Air = 3,
                    Ship = 4,
                    ROAD = Road,
                    RAIL = Rail,
                    AIR = Air,
                    SHIP = Ship
                }

                /// <summary>
                /// Sent as transactionType by value; 0, an unset field, is sent as Regular.
                /// </summary>
                public enum TransType
                {
                    Regular = 1,
                    Bill_To_Ship_To = 2,
                    Bill_From_Dispatch_From = 3,
                    Combination = 4
                }

                /// <summary>
                /// A voucher as the company books it, from which one e-way bill is made.
                /// </summary>
                public class EWayDataInput
                {
                    /// <summary>
                    /// Copied into Bill.bill_id, which ties a bill back to its voucher through to
                    /// the responses.
                    /// </summary>
                    public string vid;
                    /// <summary>
                    /// The document number must have 1 to 16 characters; it is the key of every
                    /// result row.
                    /// </summary>
                    public string vno;
                    public DateTime vdate;
                    public DocType docType;
                    public SubSupplyType subSupplyType;
                    public TransType trans_type;
                    /// <summary>
                    /// A non-blank eway_bill_no refuses a new bill unless eway_cancel_date is set
                    /// (year after 1900), in which case the voucher is made again.
                    /// </summary>
                    public string eway_bill_no;
                    public DateTime eway_cancel_date;
                    public string location_name;
                    public string location_gst_no;
                    public string location_address;
                    public string location_city_name;
                    /// <summary>
                    /// Checked by IsPin. An unset 0 refuses the voucher.
                    /// </summary>
                    public int location_pin;
                    public int location_state_code;
                    /// <summary>
                    /// 0 falls back to location_state_code.
                    /// </summary>
                    public int actual_from_state_code;
                    /// <summary>
                    /// Anything other than 15 characters after trimming sends "URP" as the
                    /// receiver.
                    /// </summary>
                    public string party_gst_no;
                    public string party_name;
                    public string party_address1;
                    public string party_country;
                    public int party_pin;
                    public int party_state_code;
                    /// <summary>
                    /// 0 falls back to party_state_code.
                    /// </summary>
                    public int actual_to_state_code;
                    /// <summary>
                    /// Replaces party_pin only for an export whose port PIN is valid;
                    /// port_state_code likewise replaces the state, when non-zero.
                    /// </summary>
                    public int port_pin;
                    public int port_state_code;
                    public string destination;
                    /// <summary>
                    /// Sent rounded to 2 places as totInvValue, independently of the item sums.
                    /// </summary>
                    public double bill_amount;
                    public TransMode trans_mode;
                    /// <summary>
                    /// Kilometres; 0 to 4000 inclusive passes.
                    /// </summary>
                    public int distance;
                    public string transporter_name;
                    public string transporter_gstn;
                    public string transporter_doc_no;
                    /// <summary>
                    /// Sent only when transporter_doc_no is given and the date is set.
                    /// </summary>
                    public DateTime transporter_doc_date;
                    public string vehicle_no;
                    public List<EWayDataInputDetail> detail = new List<EWayDataInputDetail>();
                }

                public class EWayDataInputDetail
                {
                    /// <summary>
                    /// 0 means take the next position in the bill's item list.
                    /// </summary>
                    public int sequence;
                    public string item_name;
                    public string item_description;
                    /// <summary>
                    /// Must be digits only after trimming; it is parsed into a long.
                    /// </summary>
                    public string hsn_code;
                    public double qty;
                    public string unit_name;
                    public double taxable;
                    public double tax_amount;
                    public double cgst_tax_rate;
                    public double cgst_tax_amount;
                    public double sgst_tax_rate;
                    public double sgst_tax_amount;
                    public double igst_tax_rate;
                    public double igst_tax_amount;
                    /// <summary>
                    /// The cess rate sent is derived from this amount and taxable.
                    /// </summary>
                    public double cess_amount;
                }

                public class BillItem
                {
                    public int itemNo;
                    public string productName;
                    public string productDesc;
                    /// <summary>
                    /// Numeric, so leading zeros of the HSN text cannot survive: "0101" is sent as
                    /// 101.
                    /// </summary>
                    public long hsnCode;
                    public double quantity;
                    public string qtyUnit;
                    public double taxableAmount;
                    public double cgstRate;
                    public double sgstRate;
                    public double igstRate;
                    public double cessRate;
                }

                /// <summary>
                /// One e-way bill as the e-way bill system takes it. bill_id, the voucher it is
                /// made from, stays out of the JSON.
                /// </summary>
                public class Bill
                {
                    [IgnoreDataMember]
                    public string bill_id;
                    /// <summary>
                    /// Set to the trimmed, upper-cased supplier GSTIN, the same value as fromGstin.
                    /// </summary>
                    public string userGstin;
                    /// <summary>
                    /// Always "O" as built in GetEWayBills.
                    /// </summary>
                    public string supplyType;
                    public int subSupplyType;
                    public string subSupplyDesc;
                    public string docType;
                    public string docNo;
                    /// <summary>
                    /// Dates go as dd/MM/yyyy text, like transDocDate.
                    /// </summary>
                    public string docDate;
                    public string fromGstin;
                    public string fromTrdName;
                    public string fromAddr1;
                    public string fromAddr2;
                    public string fromPlace;
                    public int fromPincode;
                    public int fromStateCode;
                    public int actFromStateCode;
                    public string toGstin;
                    public string toTrdName;
                    public string toAddr1;
                    public string toAddr2;
                    public string toPlace;
                    public int toPincode;
                    public int toStateCode;
                    public int actToStateCode;
                    public int transactionType;
                    public double totalValue;
                    public double cgstValue;
                    public double sgstValue;
                    public double igstValue;
                    public double cessValue;
                    public double totInvValue;
                    /// <summary>
                    /// Empty when no mode is given; vehicleType is "R" only for road.
                    /// </summary>
                    public string transMode;
                    public int transDistance;
                    public string transporterId;
                    public string transporterName;
                    public string transDocNo;
                    public string transDocDate;
                    public string vehicleNo;
                    public string vehicleType;
                    public List<BillItem> itemList = new List<BillItem>();
                }

                /// <summary>
                /// The bulk upload file of e-way bills.
                /// </summary>
                public class BillUploadMain
                {
                    public string version = "1.0.0621";
                    /// <summary>
                    /// One Bill per voucher that passed the checks. Refused vouchers are absent
                    /// here and show only in the result table.
                    /// </summary>
                    public List<Bill> billLists = new List<Bill>();
                }

                /// <summary>
                /// Every detail of one input is cancelled under one GSTIN, one token and one user
                /// name.
                /// </summary>
                public class CancelEWayInput
                {
                    public string userGstin;
                    public string token;
                    public string eway_user_name;
                    public string eway_password;
                    public List<DetailInfo> detail = new List<DetailInfo>();

                    public class DetailInfo
                    {
                        public string vid;
                        public string vno;
                        public string eway_bill_no;
                        /// <summary>
                        /// A set date (year after 1900) means the bill was already cancelled, so it
                        /// is skipped without a call.
                        /// </summary>
                        public DateTime eway_cancel_date;
                    }
                }

                /// <summary>
                /// Any value outside the four named members, Others included, maps to "OTH".
                /// </summary>
                static string DocTypeCode(DocType type)
                {
                    switch (type)
                    {
                        case DocType.Invoice: return "INV";
                        case DocType.Bill_Of_Export: return "BOE";
                        case DocType.Delivery_Challan: return "CHL";
                        case DocType.Credit_Note: return "CNT";
                        default: return "OTH";
                    }
                }

                /// <summary>
                /// A date counts as set only after the year 1900. So default(DateTime), which is
                /// year 1, and any date in 1900 or earlier read as unset.
                /// </summary>
                static bool IsSet(DateTime date)
                {
                    return date.Year > 1900;
                }

                /// <summary>
                /// Opens an e-way bill session for the GSTIN; Message is the token.
                /// </summary>
                public static IntegrationRetObject GetToken(string user_gstin, string eway_user_name, string eway_password)
                {
                    // Blank credentials fail before any call is made.
                    if (string.IsNullOrWhiteSpace(eway_user_name) || string.IsNullOrWhiteSpace(eway_password))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "E-Way Bill user name or password is blank for " + user_gstin);
                    string error, message;
                    // The credentials go in Send's first dictionary with the action, while the
                    // header dictionary and the body are null.
                    string reply = Send(Method.GET, "/ewaybillapi/v1.03/authenticate",
                        new Dictionary<string, string> { { "action", "ACCESSTOKEN" }, { "gstin", user_gstin }, { "username", eway_user_name }, { "ewbpwd", eway_password } }, null, null, out error);
                    JToken data = ParseEWayReply(reply, error, "Authentication", out message);
                    if (data == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                    // A success reply without a non-blank authtoken is still an error, and the raw
                    // reply is shown.
                    string token = IntegrationConvert.ToString(data["authtoken"]);
                    if (string.IsNullOrWhiteSpace(token))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "E-Way Bill Authentication: no token in the response: " + reply);
                    // The token comes back in Message, which callers pass on to the generate and
                    // cancel calls.
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, token);
                }

                /// <summary>
                /// Makes the e-way bills of the vouchers. A voucher the system would refuse gets
                /// a row in dtResult (bill_no, response) and no bill; error_message is set only
                /// when nothing can be made at all.
                /// </summary>
                public static BillUploadMain GetEWayBills(List<EWayDataInput> lstInput, DataTable dtResult, ProjectMode mode, ref string error_message)
                {
                    // An empty file is returned even on error, so callers never get null and must
                    // check error_message or billLists.Count.
                    BillUploadMain main = new BillUploadMain();
                    if (lstInput == null || lstInput.Count == 0)
                    {
                        error_message = "No voucher to make an e-way bill of";
                        return main;
                    }
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "mode: " + mode + ", vouchers: " + lstInput.Count, "EWay_");

                    foreach (EWayDataInput v in lstInput)
                    {
                        // problem holds the first failed check. The else-if chain stops there, so
                        // each voucher gets exactly one reason.
                        string problem = null;
                        // A null detail list is treated as empty and so fails the item check
                        // instead of throwing.
                        List<EWayDataInputDetail> items = v.detail ?? new List<EWayDataInputDetail>();
                        // A voucher with eway_bill_no set and no cancel date is refused; once it
                        // has a set cancel date, it is made again.
                        if (!string.IsNullOrWhiteSpace(v.eway_bill_no) && !IsSet(v.eway_cancel_date))
                            problem = "E-Way Bill " + v.eway_bill_no + " already generated";
                        else if ((v.location_gst_no ?? "").Trim().Length != 15)
                            problem = "Invalid GSTIN of supplier: '" + v.location_gst_no + "'";
                        else if (string.IsNullOrWhiteSpace(v.vno) || v.vno.Length > 16)
                            problem = "Document number must have 1 to 16 characters";
                        else if (!IsPin(v.location_pin))
                            problem = "Invalid PIN of dispatch place: " + v.location_pin;
                        else if (items.Count == 0)
                            problem = "No item";
                        else if (items.Any(d => string.IsNullOrWhiteSpace(d.hsn_code) || !d.hsn_code.Trim().All(char.IsDigit)))
                            problem = "HSN code missing or not numeric";
                        else if (v.distance < 0 || v.distance > 4000)
                            problem = "Distance must be between 0 and 4000 km";

                        // The destination check runs after the chain and only if it passed,
                        // because the receiver depends on the supply type.
                        bool export = v.subSupplyType == SubSupplyType.Export;
                        // An export, or a party without a 15-character GSTIN, goes to "URP".
                        // Otherwise the receiver is the trimmed, upper-cased party GSTIN.
                        string toGstin = export || (v.party_gst_no ?? "").Trim().Length != 15 ? "URP" : v.party_gst_no.Trim().ToUpper();
                        // An export with a valid port PIN uses the port. Otherwise, even for an
                        // export, the party PIN is used and must itself be valid.
                        int toPin = export && IsPin(v.port_pin) ? v.port_pin : v.party_pin;
                        if (problem == null && !IsPin(toPin))
                            problem = "Invalid PIN of destination: " + toPin;

                        // A refused voucher gets a row carrying its existing e-way bill number, if
                        // any, and no Bill is made.
                        if (problem != null)
                        {
                            AddResult(dtResult, v.vno, v.eway_bill_no, problem);
                            continue;
                        }

                        Bill b = new Bill();
                        b.bill_id = v.vid;
                        // location_gst_no is non-null here, since the length check passed.
                        b.userGstin = v.location_gst_no.Trim().ToUpper();
                        b.supplyType = "O";
                        b.subSupplyType = (int)v.subSupplyType;
                        b.subSupplyDesc = v.subSupplyType == SubSupplyType.others ? "Others" : "";
                        b.docType = DocTypeCode(v.docType);
                        b.docNo = v.vno;
                        b.docDate = v.vdate.ToString("dd/MM/yyyy");
                        b.fromGstin = b.userGstin;
                        b.fromTrdName = v.location_name;
                        // Addresses are cut to 120 characters, and null becomes empty. fromAddr2
                        // and toAddr2 are never set.
                        b.fromAddr1 = IntegrationConvert.LeftString(v.location_address ?? "", 120);
                        b.fromPlace = v.location_city_name;
                        b.fromPincode = v.location_pin;
                        b.fromStateCode = v.location_state_code;
                        // 0 means the goods leave from the registered state: location 5 with
                        // actual 0 gives actFromStateCode 5.
                        b.actFromStateCode = v.actual_from_state_code == 0 ? v.location_state_code : v.actual_from_state_code;
                        b.toGstin = toGstin;
                        b.toTrdName = v.party_name;
                        b.toAddr1 = IntegrationConvert.LeftString(v.party_address1 ?? "", 120);
                        b.toPlace = v.destination;
                        b.toPincode = toPin;
                        // An export goes to "other country" (99) and leaves through the port.
                        b.toStateCode = export ? 99 : v.party_state_code;
                        // For an export with a port state code, that code is used; otherwise
                        // actual_to_state_code, or party_state_code when it is 0. For example, an
                        // export with port 24 gives 24, and a domestic sale with actual 0 and
                        // party 9 gives 9.
                        b.actToStateCode = export && v.port_state_code != 0 ? v.port_state_code : (v.actual_to_state_code == 0 ? v.party_state_code : v.actual_to_state_code);
                        // An unset trans_type, 0, is sent as Regular, 1.
                        b.transactionType = v.trans_type == 0 ? (int)TransType.Regular : (int)v.trans_type;
                        // Totals are item sums rounded to 2 places after summing: taxable 100.005
                        // and 50.004 sum to 150.009 and give 150.01.
                        b.totalValue = Math.Round(items.Sum(d => d.taxable), 2);
                        b.cgstValue = Math.Round(items.Sum(d => d.cgst_tax_amount), 2);
                        b.sgstValue = Math.Round(items.Sum(d => d.sgst_tax_amount), 2);
                        b.igstValue = Math.Round(items.Sum(d => d.igst_tax_amount), 2);
                        b.cessValue = Math.Round(items.Sum(d => d.cess_amount), 2);
                        // The invoice total is taken from the voucher, not summed from the items.
                        b.totInvValue = Math.Round(v.bill_amount, 2);
                        // Part B (the conveyance) is given only when the mode of transport is.
                        b.transMode = v.trans_mode == 0 ? "" : ((int)v.trans_mode).ToString();
                        // The distance is sent even when no mode is given.
                        b.transDistance = v.distance;
                        b.transporterId = v.transporter_gstn;
                        b.transporterName = v.transporter_name;
                        b.transDocNo = v.transporter_doc_no;
                        // A transport document date is sent only with a document number and a set
                        // date; otherwise it is empty.
                        b.transDocDate = string.IsNullOrWhiteSpace(v.transporter_doc_no) || !IsSet(v.transporter_doc_date) ? "" : v.transporter_doc_date.ToString("dd/MM/yyyy");
                        // Spaces and hyphens are removed and the text upper-cased, so "ab 12-cd
                        // 3456" becomes "AB12CD3456".
                        b.vehicleNo = (v.vehicle_no ?? "").Replace(" ", "").Replace("-", "").ToUpper();
                        b.vehicleType = v.trans_mode == TransMode.Road ? "R" : "";
                        foreach (EWayDataInputDetail d in items)
                        {
                            // With sequence 0, itemNo is Count + 1 taken before this add, so
                            // unnumbered items get 1, 2, 3; explicit sequences are kept as given.
                            // The cess rate comes from amounts: cess 18 on taxable 1000 gives 1.8,
                            // and a zero taxable gives 0 instead of dividing by zero.
                            b.itemList.Add(new BillItem
                            {
                                itemNo = d.sequence == 0 ? b.itemList.Count + 1 : d.sequence,
                                productName = d.item_name,
                                productDesc = string.IsNullOrWhiteSpace(d.item_description) ? d.item_name : d.item_description,
                                hsnCode = IntegrationConvert.ToInt64(d.hsn_code.Trim()),
                                quantity = d.qty,
                                qtyUnit = ToUQC(d.unit_name),
                                taxableAmount = Math.Round(d.taxable, 2),
                                cgstRate = d.cgst_tax_rate,
                                sgstRate = d.sgst_tax_rate,
                                igstRate = d.igst_tax_rate,
                                cessRate = d.taxable == 0 ? 0 : Math.Round(d.cess_amount * 100 / d.taxable, 2)
                            });
                        }
                        main.billLists.Add(b);
                    }
                    return main;
                }

                /// <summary>
                /// Sends each bill to the e-way bill system. JsonDataTable carries an EWayResponse
                /// per bill, ListDocumentFile the PDF of each bill made, and dtResult a row per
                /// bill. Error only when no bill was made.
                /// </summary>
                public static IntegrationRetObject GenerateEWayBill(string company_name, string token, BillUploadMain info, DataTable dtResult, string mail_to, string eway_user_name, string eway_password)
                {
                    if (info == null || info.billLists == null || info.billLists.Count == 0)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "No e-way bill to generate");

                    // Responses and table rows are filled in bill order. pdfs gets an entry only
                    // for bills made, so its index does not match responses when some bills fail.
                    List<EWayResponse> responses = new List<EWayResponse>();
                    List<byte[]> pdfs = new List<byte[]>();
                    // The gsp_eway_rate setting, 0 when absent, is copied onto every response.
                    double rate = IntegrationConvert.ToDouble(IntegrationBaseURL.Setting("gsp_eway_rate", "0"));
                    List<string> errors = new List<string>();
                    foreach (Bill b in info.billLists)
                    {
                        // Each bill gets a fresh request id of 32 hex digits without hyphens; it
                        // is sent in the second dictionary and kept on the response.
                        string request_id = Guid.NewGuid().ToString("N");
                        string error, message;
                        // Each bill is its own POST with the bill's JSON as body; the token and
                        // request id travel in the second dictionary.
                        string reply = Send(Method.POST, "/ewaybillapi/v1.03/ewayapi", new Dictionary<string, string> { { "action", "GENEWAYBILL" }, { "gstin", b.userGstin }, { "username", eway_user_name } },
                            new Dictionary<string, string> { { "authtoken", token }, { "requestid", request_id } }, ToRequestJson(b), out error);
                        JToken data = ParseEWayReply(reply, error, "Generate", out message);

                        // bill_no and doc_no both hold the document number.
                        EWayResponse r = new EWayResponse { bill_id = b.bill_id, bill_no = b.docNo, doc_no = b.docNo, doc_date = b.docDate, request_id = request_id, rate = rate };
                        // A refused bill is recorded and the loop goes on. Its error is returned
                        // only if every bill fails.
                        if (data == null)
                        {
                            r.Success = false;
                            r.status = 0;
                            r.message = r.response = message;
                            errors.Add(b.docNo + ": " + message);
                            AddResult(dtResult, b.docNo, "", message);
                            responses.Add(r);
                            continue;
                        }
                        r.Success = true;
                        r.status = 1;
                        r.eway_bill_no = IntegrationConvert.ToString(data["ewayBillNo"]);
                        // AckDt and EwbDt hold the date text exactly as the service gave it,
                        // unparsed.
                        r.AckDt = r.EwbDt = IntegrationConvert.ToString(data["ewayBillDate"]);
                        r.EwbValidTill = IntegrationConvert.ToString(data["validUpto"]);
                        string alert = IntegrationConvert.ToString(data["alert"]);
                        // A non-blank alert from the service is appended to the success message.
                        r.message = r.response = "E-Way Bill " + r.eway_bill_no + " generated" + (string.IsNullOrWhiteSpace(alert) ? "" : ", " + alert);
                        AddResult(dtResult, b.docNo, r.eway_bill_no, r.response);

                        // The bill as a PDF: returned to the caller, and kept as a file for the
                        // mail to the party.
                        List<string> lines = new List<string> {
                            "E-Way Bill No: " + r.eway_bill_no, "Generated: " + r.EwbDt, "Valid upto: " + r.EwbValidTill,
                            "Document: " + b.docType + " " + b.docNo + " dated " + b.docDate,
                            "From: " + b.fromGstin + " " + b.fromTrdName + ", " + b.fromPlace + " " + b.fromPincode,
                            "To: " + b.toGstin + " " + b.toTrdName + ", " + b.toPlace + " " + b.toPincode,
                            "Value: " + b.totInvValue.ToString("0.00") + " (taxable " + b.totalValue.ToString("0.00") + ")",
                            "Transport: mode " + b.transMode + ", " + b.transDistance + " km, vehicle " + b.vehicleNo + ", transporter " + b.transporterName };
                        foreach (BillItem item in b.itemList)
                            lines.Add(item.itemNo + ". " + item.productName + " HSN " + item.hsnCode + " " + item.quantity + " " + item.qtyUnit + " taxable " + item.taxableAmount.ToString("0.00"));
                        // The PDF is built from the Bill as sent plus the number and dates
                        // returned, not from a copy fetched from the service.
                        byte[] pdf = SimplePdf.Create("e-Way Bill", lines);
                        pdfs.Add(pdf);
                        // Writing the file is best effort. An IOException is logged and leaves an
                        // empty path, while the PDF still goes back in ListDocumentFile.
                        try
                        {
                            // Backslashes become this platform's separator before the folder is
                            // created.
                            string dir = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.Temp).Replace('\\', Path.DirectorySeparatorChar);
                            Directory.CreateDirectory(dir);
                            // The file is named by e-way bill number, so a later file with the
                            // same number overwrites the earlier one.
                            r.eway_mail_pdfPath = Path.Combine(dir, "EWayBill_" + r.eway_bill_no + ".pdf");
                            File.WriteAllBytes(r.eway_mail_pdfPath, pdf);
                        }
                        catch (IOException ex)
                        {
                            ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, "E-Way Bill PDF not written", "EWay_");
                            r.eway_mail_pdfPath = "";
                        }
                        // The mail text is kept on the response for a mail step; nothing here
                        // sends it.
                        r.eway_mail_message = "Dear Sir/Madam," + Environment.NewLine + "E-Way Bill No " + r.eway_bill_no + " dated " + r.EwbDt + " is generated by " + company_name
                            + " for " + b.docNo + " dated " + b.docDate + ", valid upto " + r.EwbValidTill + ". The e-way bill is attached.";
                        responses.Add(r);
                    }

                    // Error is returned only when none succeeded, with one line per failed bill.
                    // Partial success is Ok with counts, such as "2 of 3 e-way bills generated".
                    if (!responses.Any(x => x.Success))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, string.Join(Environment.NewLine, errors));

                    IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Ok, responses.Count(x => x.Success) + " of " + responses.Count + " e-way bills generated");
                    // Responses of failed bills are included too, so callers check Success on
                    // each.
                    ret.JsonDataTable = IntegrationConvert.ClassToJson(responses);
                    ret.ListDocumentFile = pdfs;
                    return ret;
                }

                /// <summary>
                /// Cancels the e-way bills of the input. JsonDataTable carries an EWayResponse per
                /// bill, AckDt the cancel date (dd/MM/yyyy); dtStatus a row per bill.
                /// </summary>
                public static IntegrationRetObject CancelEWayBill(CancelEWayInput input, DataTable dtStatus)
                {
                    if (input == null || input.detail == null || input.detail.Count == 0)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "No e-way bill to cancel");

                    List<EWayResponse> responses = new List<EWayResponse>();
                    foreach (CancelEWayInput.DetailInfo d in input.detail)
                    {
                        // Each detail gets a response and a table row, whether skipped, refused or
                        // cancelled. Success is set only for a cancelled bill.
                        EWayResponse r = new EWayResponse { bill_id = d.vid, bill_no = d.vno, doc_no = d.vno, eway_bill_no = d.eway_bill_no };
                        // Skipped details make no call and carry no request id.
                        if (string.IsNullOrWhiteSpace(d.eway_bill_no))
                            r.message = "No e-way bill to cancel";
                        else if (IsSet(d.eway_cancel_date))
                            r.message = "E-Way Bill " + d.eway_bill_no + " already cancelled on " + d.eway_cancel_date.ToString("dd/MM/yyyy");
                        else
                        {
                            r.request_id = Guid.NewGuid().ToString("N");
                            // The bill number is sent as a number, and the remark names the GSTIN.
                            JObject body = new JObject { { "ewbNo", IntegrationConvert.ToInt64(d.eway_bill_no) }, { "cancelRsnCode", 2 }, { "cancelRmrk", "Cancelled by " + input.userGstin } };
                            string error, message;
                            string reply = Send(Method.POST, "/ewaybillapi/v1.03/ewayapi", new Dictionary<string, string> { { "action", "CANEWB" }, { "gstin", input.userGstin }, { "username", input.eway_user_name } },
                                new Dictionary<string, string> { { "authtoken", input.token }, { "requestid", r.request_id } }, body.ToString(Formatting.None), out error);
                            JToken data = ParseEWayReply(reply, error, "Cancel", out message);
                            if (data == null)
                                r.message = message;
                            else
                            {
                                r.Success = true;
                                r.status = 1;
                                // The cancel date is read as dd/MM/yyyy. If that gives an unset
                                // date (year 1900 or earlier), local today is used, so AckDt is
                                // always a date.
                                DateTime cancelled = IntegrationConvert.ToDateTimeFrom_DDMMYYYY(IntegrationConvert.ToString(data["cancelDate"]));
                                r.AckDt = (IsSet(cancelled) ? cancelled : DateTime.Now).ToString("dd/MM/yyyy");
                                r.message = "E-Way Bill " + d.eway_bill_no + " cancelled on " + r.AckDt;
                            }
                        }
                        // response mirrors message for every outcome, including skips.
                        r.response = r.message;
                        AddResult(dtStatus, d.vno, d.eway_bill_no, r.message);
                        responses.Add(r);
                    }

                    // The result is Ok even when nothing was cancelled, such as "0 of 2 e-way
                    // bills cancelled", so callers read the counts, the rows or each Success.
                    IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Ok, responses.Count(x => x.Success) + " of " + responses.Count + " e-way bills cancelled");
                    ret.JsonDataTable = IntegrationConvert.ClassToJson(responses);
                    return ret;
                }
            }
        }
    }
}
