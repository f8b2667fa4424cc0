/*
 * Turns the company's GSTR1 report rows into the JSON the GST portal takes for an outward supplies
 * return, and makes the portal calls around that JSON. GetGSTR1JSON goes through the sections in a
 * fixed order. It groups rows by recipient, place of supply or document number, checks each group,
 * and either writes it into one JObject or logs the reason it was dropped in the caller's message
 * tables. The small converters below it normalise state codes, flags and type codes.
 * GenerateOTPGSTR1 asks for the OTP, UploadGSTR1 sends the JSON, and SubmitAndFileGSTR1 submits
 * and then files it. GetGSTReturnStatus reads back what was filed. Token, OTP and JSON are handed
 * from call to call by the caller, since the class keeps no state beyond two read-only lookup
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public static partial class TaxPro
        {
            /// <summary>
            /// The outward supplies return: built from the company's GSTR1 report sections into
            /// the portal's JSON, uploaded, submitted and filed.
            /// </summary>
            public static class GSTR1
            {
                /// <summary>
                /// The report rows of one GSTIN and period, section by section, as the return file
                /// is built from them.
                /// </summary>
                public class GSTR1_JSON_Input
                {
                    /// <summary>
                    /// Its first two characters, after quotes are removed, are taken as the filer's
                    /// own state code. Every section compares the place of supply with them to
                    /// choose between inter-state and intra-state tax.
                    /// </summary>
                    public string gstin;
                    public string from_date;
                    public string to_date;
                    /// <summary>
                    /// gt and cur_gt go into the file only when use_iff is false. They are rounded
                    /// to two decimals.
                    /// </summary>
                    public double gt;
                    public double cur_gt;
                    /// <summary>
                    /// When true, GetGSTR1JSON returns right after the B2B and CDNR sections, so
                    /// every other list here is ignored.
                    /// </summary>
                    public bool use_iff;
                    /// <summary>
                    /// Sets the minimum HSN code length: 4 digits when true, 6 when false.
                    /// </summary>
                    public bool turnover_lessthan_5cr;
                    public List<B2BInvoiceDetail> b2b = new List<B2BInvoiceDetail>();
                    public List<B2CLarge> b2cl = new List<B2CLarge>();
                    public List<B2CSmall> b2cs = new List<B2CSmall>();
                    public List<ExportsSummary> exp = new List<ExportsSummary>();
                    public List<CreditDebitNote> cdnr = new List<CreditDebitNote>();
                    public List<CreditDebitNoteUnReg> cdnur = new List<CreditDebitNoteUnReg>();
                    public List<HSNSummary> hsn = new List<HSNSummary>();
                    public List<TaxLiabilty> taxliab = new List<TaxLiabilty>();
                    public List<AdvanceAdjusted> adv_adj = new List<AdvanceAdjusted>();
                    public List<DocumentSummary> doc_summ = new List<DocumentSummary>();
                    public List<NilRatesSupplies> nil_rates_supplies = new List<NilRatesSupplies>();

                    /// <summary>
                    /// One row per invoice and tax rate. Rows with the same InvNo and voucher_id
                    /// become one invoice with one item per row. Header fields such as
                    /// invoice_value, reverse_charge and e_commerce_gstin are read only from the
                    /// first row of the group, so each row should carry the whole invoice's values.
                    /// </summary>
                    public class B2BInvoiceDetail
                    {
                        public string gst;
                        public string InvNo;
                        public string voucher_id;
                        public DateTime InvDate;
                        /// <summary>
                        /// The whole invoice value, not the row's. It is taken once per invoice
                        /// from the first row.
                        /// </summary>
                        public double invoice_value;
                        /// <summary>
                        /// Passed through StateCode, so text such as "27-Maharashtra" works. A
                        /// value that does not start with digits gets the invoice rejected.
                        /// </summary>
                        public string place_of_supply;
                        public string location_state;
                        public string party_state_code;
                        /// <summary>
                        /// Read through YesNo. Any value starting with Y, or "1" or "TRUE", gives
                        /// "Y", and everything else, including null, gives "N".
                        /// </summary>
                        public string reverse_charge;
                        public string invoice_type;
                        public string e_commerce_gstin;
                        /// <summary>
                        /// Used as a percentage. For inter-state supplies the IGST is computed as
                        /// taxable × tax_rate / 100, not read from a stored tax field.
                        /// </summary>
                        public double tax_rate;
                        public double taxable;
                        public double cgst_tax_amount;
                        public double sgst_tax_amount;
                        public double cess;
                    }

                    /// <summary>
                    /// Large unregistered invoices. They are grouped first by state code of the
                    /// place of supply and then by InvNo and voucher_id. All their items are
                    /// written as inter-state, with IGST computed from the rate.
                    /// </summary>
                    public class B2CLarge
                    {
                        public string InvNo;
                        public string voucher_id;
                        public DateTime InvDate;
                        public double invoice_value;
                        public string place_of_supply;
                        public int inactive_gstn;
                        public string e_commerce_gstin;
                        public double tax_rate;
                        public double taxable;
                        public double cgst_tax_amount;
                        public double cess;
                    }

                    /// <summary>
                    /// Rows are merged by state code, rate and e-commerce GSTIN into one portal
                    /// row. Taxable, CGST, SGST and cess are summed across the merged rows.
                    /// </summary>
                    public class B2CSmall
                    {
                        public string type;
                        public string supply_type;
                        public string place_of_supply;
                        public int inactive_gstn;
                        public string e_commerce_gstin;
                        public double tax_rate;
                        public double taxable;
                        public double cgst_tax_amount;
                        public double sgst_tax_amount;
                        public double cess;
                    }

                    /// <summary>
                    /// Grouped by the WPAY/WOPAY code that ExportType derives from export_type,
                    /// then by invoice.
                    /// </summary>
                    public class ExportsSummary
                    {
                        public string export_type;
                        public string InvNo;
                        public string voucher_id;
                        public DateTime InvDate;
                        public double invoice_value;
                        public string port_code;
                        /// <summary>
                        /// When this is blank, port code and shipping date are left out too, and a
                        /// warning is raised instead of an error.
                        /// </summary>
                        public string shipping_tracking_no;
                        public DateTime shipping_date;
                        public double tax_rate;
                        public double TotalTaxableValue;
                        public double cess_amount;
                    }

                    /// <summary>
                    /// Notes may carry negative amounts. The taxable, tax, cess and note values are
                    /// written as absolute values, while the rate is written as given.
                    /// </summary>
                    public class CreditDebitNote
                    {
                        public string gst_no;
                        public string InvNo;
                        public string voucher_id;
                        public DateTime InvDate;
                        public string AgainstInvNo;
                        public DateTime AgainstInvDate;
                        /// <summary>
                        /// NoteType gives "D" when this starts with D, ignoring case, and "C" for
                        /// anything else, including null.
                        /// </summary>
                        public string document_type;
                        public string reason;
                        public double note_voucher_value;
                        public string pre_gst;
                        public string place_of_supply;
                        public string reverse_charge;
                        public string invoice_type;
                        public double tax_rate;
                        public double taxable;
                        public double cgst_tax_amount;
                        public double sgst_tax_amount;
                        public double cess;
                    }

                    /// <summary>
                    /// Notes to unregistered persons. They are grouped by note number and voucher
                    /// only, without a party key.
                    /// </summary>
                    public class CreditDebitNoteUnReg
                    {
                        /// <summary>
                        /// Must be B2CL, EXPWP or EXPWOP after trimming and upper-casing; anything
                        /// else drops the note. EXPWP and EXPWOP notes are always written as
                        /// inter-state and carry no place of supply.
                        /// </summary>
                        public string ur_type;
                        public string InvNo;
                        public string voucher_id;
                        public DateTime InvDate;
                        public string AgainstInvNo;
                        public DateTime AgainstInvDate;
                        public string document_type;
                        public string reason;
                        public double note_voucher_value;
                        public string pre_gst;
                        public string place_of_supply;
                        public string reverse_charge;
                        public string invoice_type;
                        public double tax_rate;
                        public double taxable;
                        public double cgst_tax_amount;
                        public double sgst_tax_amount;
                        public double cess;
                    }

                    /// <summary>
                    /// Each row becomes one HSN line, numbered in list order after invalid codes
                    /// are skipped.
                    /// </summary>
                    public class HSNSummary
                    {
                        public string HSNCode;
                        public string HSNDescription;
                        /// <summary>
                        /// "Service" in any case, or a code starting with 99, makes the line a
                        /// service, written with UQC "NA" and quantity 0.
                        /// </summary>
                        public string HSNType;
                        public string Unit;
                        public double Qty;
                        public double TaxableValue;
                        public double Tax_Rate;
                        public double TotalIGST;
                        public double TotalCGST;
                        public double TotalSGST;
                        public double cess;
                    }

                    /// <summary>
                    /// Advance received in the period (tax liability on advances).
                    /// </summary>
                    public class TaxLiabilty
                    {
                        public string place_of_supply;
                        public string supply_type;
                        public double tax_rate;
                        public double taxable;
                        public double IGST;
                        public double CGST;
                        public double SGST;
                        public double cess;
                    }

                    /// <summary>
                    /// Advance of earlier periods adjusted against invoices of this one.
                    /// </summary>
                    public class AdvanceAdjusted
                    {
                        public string place_of_supply;
                        public string supply_type;
                        public double tax_rate;
                        public double taxable;
                        public double igst;
                        public double cgst;
                        public double sgst;
                        public double cess;
                    }

                    /// <summary>
                    /// Rows with the same type form one entry of table 13, numbered by the position
                    /// of that type in DocumentNatures.
                    /// </summary>
                    public class DocumentSummary
                    {
                        /// <summary>
                        /// Trimmed and matched against DocumentNatures ignoring case. Text that
                        /// matches no entry drops the whole group.
                        /// </summary>
                        public string type;
                        public string min_num;
                        public string max_num;
                        public int total;
                        public int cancelled;
                    }

                    /// <summary>
                    /// One line of the nil rated, exempted and non-GST table; Seq 1 to 4 are
                    /// inter-state to registered, intra-state to registered, inter-state to
                    /// unregistered and intra-state to unregistered persons.
                    /// </summary>
                    public class NilRatesSupplies
                    {
                        /// <summary>
                        /// Values 1 to 4 pick NilSupplyTypes[Seq - 1]. For example, Seq 3 gives
                        /// "INTRB2C".
                        /// </summary>
                        public int Seq;
                        public double NillRatedAmount;
                        public double ExemptedAmount;
                        public double NonGSTSuppliesAmount;
                    }
                }

                /// <summary>
                /// The natures of document of table 13, numbered as the portal numbers them.
                /// </summary>
                static readonly string[] DocumentNatures = {
                    "Invoices for outward supply", "Invoices for inward supply from unregistered person", "Revised Invoice", "Debit Note",
                    "Credit Note", "Receipt voucher", "Payment Voucher", "Refund voucher", "Delivery Challan for job work",
                    "Delivery Challan for supply on approval", "Delivery Challan in case of liquid gas", "Delivery Challan in cases other than by way of supply (excluding at S no. 9 to 11)" };

                /// <summary>
                /// The portal's supply-type codes for the nil table, in the Seq order described on
                /// NilRatesSupplies.
                /// </summary>
                static readonly string[] NilSupplyTypes = { "INTRB2B", "INTRAB2B", "INTRB2C", "INTRAB2C" };

                /// <summary>
                /// Builds the portal's GSTR1 JSON from the report sections. Every record the
                /// portal would refuse goes into tblMsg (Description, Reason) and stays out of
                /// the file; doubtful ones go into tblWarns and stay in. With use_iff only the
                /// sections the invoice furnishing facility takes (B2B and notes to registered
                /// persons) are written.
                /// </summary>
                public static string GetGSTR1JSON(GSTR1_JSON_Input input, DataTable tblMsg, DataTable tblWarns)
                {
                    // Adds the Description and Reason columns if they are missing, so the
                    // two-value Rows.Add calls below line up with them.
                    PrepareMessageTable(tblMsg);
                    PrepareMessageTable(tblWarns);
                    if (input == null)
                    {
                        tblMsg.Rows.Add("GSTR1", "No input");
                        return string.Empty;
                    }

                    // Used by every inter/intra choice below. It is compared with StateCode
                    // results, which are always two characters or "".
                    string own_state = Left2(input.gstin);
                    JObject root = new JObject();
                    // Quotes are removed from the GSTIN. The same treatment is given to the gstin
                    // in the upload and filing calls.
                    root["gstin"] = (input.gstin ?? "").Replace("'", "");
                    // The period is taken from to_date alone; from_date plays no part in the file.
                    root["fp"] = ReturnPeriod(input.to_date);
                    if (!input.use_iff)
                    {
                        root["gt"] = Math.Round(input.gt, 2);
                        root["cur_gt"] = Math.Round(input.cur_gt, 2);
                    }

                    #region B2B
                    JArray b2b = new JArray();
                    // Recipient GSTINs are trimmed and upper-cased before grouping, so " 27abc..."
                    // and "27ABC..." land in one ctin block. LINQ GroupBy keeps the order in which
                    // keys first appear.
                    foreach (var byParty in (input.b2b ?? new List<GSTR1_JSON_Input.B2BInvoiceDetail>()).GroupBy(r => (r.gst ?? "").Trim().ToUpper()))
                    {
                        // A key of any length other than 15, including the "" from a null GSTIN,
                        // rejects every row of that party with one message per row.
                        if (byParty.Key.Length != 15)
                        {
                            foreach (var row in byParty)
                                tblMsg.Rows.Add("B2B Invoice " + row.InvNo, "Invalid GSTIN of recipient: '" + byParty.Key + "'");
                            continue;
                        }
                        JArray invs = new JArray();
                        // The voucher_id is part of the key, so two vouchers with the same invoice
                        // number are written as two separate invoices.
                        foreach (var byInv in byParty.GroupBy(r => r.InvNo + "|" + r.voucher_id))
                        {
                            var first = byInv.First();
                            string pos = StateCode(first.place_of_supply);
                            // Checks run in order: blank number, then a number longer than 16
                            // characters, then a missing place of supply. The first failure writes
                            // one message and skips the whole invoice.
                            if (!CheckInvoice(tblMsg, "B2B Invoice", first.InvNo, pos))
                                continue;
                            // A supply to a SEZ with tax is inter-state whatever the states (its IGST stored).
                            bool inter = pos != own_state || InvoiceType(first.invoice_type) == "SEWP";
                            // Items are numbered from 1 by using the array's current count. For
                            // example, three rates at 5, 12 and 18 become num 1, 2 and 3.
                            JArray itms = new JArray();
                            foreach (var r in byInv)
                                itms.Add(Item(itms.Count + 1, r.tax_rate, r.taxable, inter, r.cgst_tax_amount, r.sgst_tax_amount, r.cess));
                            JObject inv = new JObject();
                            inv["inum"] = first.InvNo;
                            inv["idt"] = first.InvDate.ToString("dd-MM-yyyy");
                            inv["val"] = Math.Round(first.invoice_value, 2);
                            inv["pos"] = pos;
                            inv["rchrg"] = YesNo(first.reverse_charge);
                            inv["inv_typ"] = InvoiceType(first.invoice_type);
                            // etin is written only when present, because blank text is not a valid
                            // value for that field.
                            if (!string.IsNullOrWhiteSpace(first.e_commerce_gstin))
                                inv["etin"] = first.e_commerce_gstin;
                            inv["itms"] = itms;
                            invs.Add(inv);
                        }
                        // A party whose invoices were all rejected leaves no empty ctin block
                        // behind, and the b2b key is left out when nothing remains.
                        if (invs.Count > 0)
                            b2b.Add(new JObject { { "ctin", byParty.Key }, { "inv", invs } });
                    }
                    if (b2b.Count > 0)
                        root["b2b"] = b2b;
                    #endregion

                    #region CDNR
                    JArray cdnr = new JArray();
                    // Same grouping and GSTIN rule as B2B, applied to the gst_no of the note rows.
                    foreach (var byParty in (input.cdnr ?? new List<GSTR1_JSON_Input.CreditDebitNote>()).GroupBy(r => (r.gst_no ?? "").Trim().ToUpper()))
                    {
                        if (byParty.Key.Length != 15)
                        {
                            foreach (var row in byParty)
                                tblMsg.Rows.Add("Credit/Debit Note " + row.InvNo, "Invalid GSTIN of recipient: '" + byParty.Key + "'");
                            continue;
                        }
                        JArray nts = new JArray();
                        foreach (var byNote in byParty.GroupBy(r => r.InvNo + "|" + r.voucher_id))
                        {
                            var first = byNote.First();
                            string pos = StateCode(first.place_of_supply);
                            if (!CheckInvoice(tblMsg, "Credit/Debit Note", first.InvNo, pos))
                                continue;
                            bool inter = pos != own_state || InvoiceType(first.invoice_type) == "SEWP";
                            JArray itms = new JArray();
                            // Absolute values make a negative credit-note row such as taxable
                            // -1000 at 18% inter-state come out as txval 1000 and iamt 180.
                            foreach (var r in byNote)
                                itms.Add(Item(itms.Count + 1, r.tax_rate, Math.Abs(r.taxable), inter, Math.Abs(r.cgst_tax_amount), Math.Abs(r.sgst_tax_amount), Math.Abs(r.cess)));
                            JObject nt = new JObject();
                            nt["ntty"] = NoteType(first.document_type);
                            nt["nt_num"] = first.InvNo;
                            nt["nt_dt"] = first.InvDate.ToString("dd-MM-yyyy");
                            // The note's value, like the invoice value in B2B, comes from the
                            // first row of the group.
                            nt["val"] = Math.Round(Math.Abs(first.note_voucher_value), 2);
                            nt["pos"] = pos;
                            nt["rchrg"] = YesNo(first.reverse_charge);
                            nt["inv_typ"] = InvoiceType(first.invoice_type);
                            nt["itms"] = itms;
                            nts.Add(nt);
                        }
                        if (nts.Count > 0)
                            cdnr.Add(new JObject { { "ctin", byParty.Key }, { "nt", nts } });
                    }
                    if (cdnr.Count > 0)
                        root["cdnr"] = cdnr;
                    #endregion

                    // The invoice furnishing facility file ends here, holding only gstin, fp, b2b
                    // and cdnr.
                    if (input.use_iff)
                        return root.ToString(Formatting.None);

                    #region B2CL
                    JArray b2cl = new JArray();
                    // Rows without a readable place of supply share the "" key. Each of their
                    // invoices is then rejected by CheckInvoice.
                    foreach (var byPos in (input.b2cl ?? new List<GSTR1_JSON_Input.B2CLarge>()).GroupBy(r => StateCode(r.place_of_supply)))
                    {
                        JArray invs = new JArray();
                        foreach (var byInv in byPos.GroupBy(r => r.InvNo + "|" + r.voucher_id))
                        {
                            var first = byInv.First();
                            // The group's state code is passed as the place of supply, so it is
                            // checked once per invoice.
                            if (!CheckInvoice(tblMsg, "B2C Large Invoice", first.InvNo, byPos.Key))
                                continue;
                            // The limit is 1,00,000 for invoices from 1 August 2024 (FABReportService.GetB2CLarge), 2,50,000 before.
                            bool lakh = first.InvDate >= new DateTime(2024, 8, 1);
                            // A value at or below the limit is only warned about, and the invoice
                            // still goes into b2cl. For example, 2,00,000 dated before the
                            // cut-over is warned against the 2,50,000 limit.
                            if (first.invoice_value <= (lakh ? 100000 : 250000))
                                tblWarns.Rows.Add("B2C Large Invoice " + first.InvNo, "Invoice value " + first.invoice_value + " is not above " + (lakh ? "1,00,000" : "2,50,000"));
                            JArray itms = new JArray();
                            foreach (var r in byInv)
                                itms.Add(Item(itms.Count + 1, r.tax_rate, r.taxable, true, 0, 0, r.cess));
                            JObject inv = new JObject();
                            inv["inum"] = first.InvNo;
                            inv["idt"] = first.InvDate.ToString("dd-MM-yyyy");
                            inv["val"] = Math.Round(first.invoice_value, 2);
                            if (!string.IsNullOrWhiteSpace(first.e_commerce_gstin))
                                inv["etin"] = first.e_commerce_gstin;
                            inv["itms"] = itms;
                            invs.Add(inv);
                        }
                        if (invs.Count > 0)
                            b2cl.Add(new JObject { { "pos", byPos.Key }, { "inv", invs } });
                    }
                    if (b2cl.Count > 0)
                        root["b2cl"] = b2cl;
                    #endregion

                    #region B2CS
                    JArray b2cs = new JArray();
                    // The key joins state code, rate and operator GSTIN, so the same state and
                    // rate sold directly and through an operator make two rows.
                    foreach (var byKey in (input.b2cs ?? new List<GSTR1_JSON_Input.B2CSmall>()).GroupBy(r => StateCode(r.place_of_supply) + "|" + r.tax_rate + "|" + (r.e_commerce_gstin ?? "")))
                    {
                        var first = byKey.First();
                        string pos = StateCode(first.place_of_supply);
                        // The place of supply is rejected once for the whole merged group, which
                        // can hold many rows.
                        if (pos == "")
                        {
                            tblMsg.Rows.Add("B2C Small, rate " + first.tax_rate, "Invalid place of supply: '" + first.place_of_supply + "'");
                            continue;
                        }
                        bool inter = pos != own_state;
                        // For example, two rows of 1000 and 500 at 18% to another state give txval
                        // 1500 and iamt 270. The IGST is computed from the summed taxable value.
                        double txval = byKey.Sum(r => r.taxable);
                        JObject row = new JObject();
                        row["sply_ty"] = inter ? "INTER" : "INTRA";
                        row["pos"] = pos;
                        // typ "E" marks supplies through an e-commerce operator and "OE" all
                        // others. The operator GSTIN is written only with "E".
                        row["typ"] = string.IsNullOrWhiteSpace(first.e_commerce_gstin) ? "OE" : "E";
                        if (!string.IsNullOrWhiteSpace(first.e_commerce_gstin))
                            row["etin"] = first.e_commerce_gstin;
                        row["rt"] = first.tax_rate;
                        row["txval"] = Math.Round(txval, 2);
                        // Inter-state rows get IGST computed from the rate. Intra-state rows get
                        // the booked CGST and SGST totals, so their tax is not recomputed from the
                        // rate.
                        if (inter)
                            row["iamt"] = Math.Round(txval * first.tax_rate / 100, 2);
                        else
                        {
                            row["camt"] = Math.Round(byKey.Sum(r => r.cgst_tax_amount), 2);
                            row["samt"] = Math.Round(byKey.Sum(r => r.sgst_tax_amount), 2);
                        }
                        // Cess is summed and written for both kinds of supply.
                        row["csamt"] = Math.Round(byKey.Sum(r => r.cess), 2);
                        b2cs.Add(row);
                    }
                    if (b2cs.Count > 0)
                        root["b2cs"] = b2cs;
                    #endregion

                    #region EXP
                    JArray exp = new JArray();
                    // ExportType maps a blank or unrecognised export_type to "WPAY".
                    foreach (var byType in (input.exp ?? new List<GSTR1_JSON_Input.ExportsSummary>()).GroupBy(r => ExportType(r.export_type)))
                    {
                        JArray invs = new JArray();
                        foreach (var byInv in byType.GroupBy(r => r.InvNo + "|" + r.voucher_id))
                        {
                            var first = byInv.First();
                            // Only a blank number is checked here. Length and place of supply are
                            // not checked for exports.
                            if (string.IsNullOrWhiteSpace(first.InvNo))
                            {
                                tblMsg.Rows.Add("Export Invoice", "Invoice number is blank");
                                continue;
                            }
                            JArray itms = new JArray();
                            foreach (var r in byInv)
                            {
                                JObject itm = new JObject();
                                itm["rt"] = r.tax_rate;
                                itm["txval"] = Math.Round(r.TotalTaxableValue, 2);
                                // Exports without payment report 0 IGST. With payment, IGST is
                                // computed from the rate, for example 10000 at 18% gives 1800.
                                itm["iamt"] = byType.Key == "WPAY" ? Math.Round(r.TotalTaxableValue * r.tax_rate / 100, 2) : 0;
                                itm["csamt"] = Math.Round(r.cess_amount, 2);
                                itms.Add(itm);
                            }
                            JObject inv = new JObject();
                            inv["inum"] = first.InvNo;
                            inv["idt"] = first.InvDate.ToString("dd-MM-yyyy");
                            inv["val"] = Math.Round(first.invoice_value, 2);
                            // The three shipping bill fields are written together, and only when a
                            // tracking number is present.
                            if (!string.IsNullOrWhiteSpace(first.shipping_tracking_no))
                            {
                                inv["sbpcode"] = first.port_code;
                                inv["sbnum"] = first.shipping_tracking_no;
                                inv["sbdt"] = first.shipping_date.ToString("dd-MM-yyyy");
                            }
                            else
                                tblWarns.Rows.Add("Export Invoice " + first.InvNo, "Shipping bill not given");
                            inv["itms"] = itms;
                            invs.Add(inv);
                        }
                        if (invs.Count > 0)
                            exp.Add(new JObject { { "exp_typ", byType.Key }, { "inv", invs } });
                    }
                    if (exp.Count > 0)
                        root["exp"] = exp;
                    #endregion

                    #region CDNUR
                    JArray cdnur = new JArray();
                    // Each note is a top-level entry here, with no party grouping. The
                    // unregistered type is read from the note's first row.
                    foreach (var byNote in (input.cdnur ?? new List<GSTR1_JSON_Input.CreditDebitNoteUnReg>()).GroupBy(r => r.InvNo + "|" + r.voucher_id))
                    {
                        var first = byNote.First();
                        string typ = (first.ur_type ?? "").Trim().ToUpper();
                        if (typ != "B2CL" && typ != "EXPWP" && typ != "EXPWOP")
                        {
                            tblMsg.Rows.Add("Credit/Debit Note (Unregistered) " + first.InvNo, "Invalid UR type: '" + first.ur_type + "'");
                            continue;
                        }
                        string pos = StateCode(first.place_of_supply);
                        // Export notes are always inter-state. A B2CL note is inter-state only
                        // when its place of supply differs from the filer's state.
                        bool inter = typ != "B2CL" || pos != own_state;
                        JArray itms = new JArray();
                        foreach (var r in byNote)
                            itms.Add(Item(itms.Count + 1, r.tax_rate, Math.Abs(r.taxable), inter, Math.Abs(r.cgst_tax_amount), Math.Abs(r.sgst_tax_amount), Math.Abs(r.cess)));
                        JObject nt = new JObject();
                        nt["typ"] = typ;
                        nt["ntty"] = NoteType(first.document_type);
                        nt["nt_num"] = first.InvNo;
                        nt["nt_dt"] = first.InvDate.ToString("dd-MM-yyyy");
                        nt["val"] = Math.Round(Math.Abs(first.note_voucher_value), 2);
                        // Only B2CL notes carry a place of supply. The pos computed for export
                        // notes is used just for the inter decision above.
                        if (typ == "B2CL")
                            nt["pos"] = pos;
                        nt["itms"] = itms;
                        cdnur.Add(nt);
                    }
                    if (cdnur.Count > 0)
                        root["cdnur"] = cdnur;
                    #endregion

                    #region AT / TXPD
                    JArray at = new JArray();
                    // Advances received are grouped by state code. Each row becomes one item, with
                    // the booked IGST, CGST and SGST written as given rather than computed from
                    // the rate.
                    foreach (var byPos in (input.taxliab ?? new List<GSTR1_JSON_Input.TaxLiabilty>()).GroupBy(r => StateCode(r.place_of_supply)))
                    {
                        JArray itms = new JArray();
                        foreach (var r in byPos)
                            itms.Add(new JObject { { "rt", r.tax_rate }, { "ad_amt", Math.Round(r.taxable, 2) }, { "iamt", Math.Round(r.IGST, 2) }, { "camt", Math.Round(r.CGST, 2) }, { "samt", Math.Round(r.SGST, 2) }, { "csamt", Math.Round(r.cess, 2) } });
                        // sply_ty comes from comparing the group's state code with the filer's
                        // state. Tax amounts are written exactly as stored.
                        at.Add(new JObject { { "pos", byPos.Key }, { "sply_ty", byPos.Key == own_state ? "INTRA" : "INTER" }, { "itms", itms } });
                    }
                    if (at.Count > 0)
                        root["at"] = at;

                    JArray txpd = new JArray();
                    foreach (var byPos in (input.adv_adj ?? new List<GSTR1_JSON_Input.AdvanceAdjusted>()).GroupBy(r => StateCode(r.place_of_supply)))
                    {
                        JArray itms = new JArray();
                        foreach (var r in byPos)
                            itms.Add(new JObject { { "rt", r.tax_rate }, { "ad_amt", Math.Round(r.taxable, 2) }, { "iamt", Math.Round(r.igst, 2) }, { "camt", Math.Round(r.cgst, 2) }, { "samt", Math.Round(r.sgst, 2) }, { "csamt", Math.Round(r.cess, 2) } });
                        txpd.Add(new JObject { { "pos", byPos.Key }, { "sply_ty", byPos.Key == own_state ? "INTRA" : "INTER" }, { "itms", itms } });
                    }
                    if (txpd.Count > 0)
                        root["txpd"] = txpd;
                    #endregion

                    #region NIL
                    JArray nil = new JArray();
                    // Rows are written in list order with no grouping.
                    foreach (var r in input.nil_rates_supplies ?? new List<GSTR1_JSON_Input.NilRatesSupplies>())
                    {
                        // A Seq outside 1 to 4 would have no supply-type code, so the row is
                        // reported and skipped before the array is indexed.
                        if (r.Seq < 1 || r.Seq > 4)
                        {
                            tblMsg.Rows.Add("Nil Rated Supplies", "Unknown line " + r.Seq);
                            continue;
                        }
                        // A row whose three amounts are all zero is left out without any message.
                        if (r.NillRatedAmount == 0 && r.ExemptedAmount == 0 && r.NonGSTSuppliesAmount == 0)
                            continue;
                        // The amounts are rounded with Math.Round's default rule, which sends
                        // exact midpoints to the even digit.
                        nil.Add(new JObject { { "sply_ty", NilSupplyTypes[r.Seq - 1] }, { "expt_amt", Math.Round(r.ExemptedAmount, 2) }, { "nil_amt", Math.Round(r.NillRatedAmount, 2) }, { "ngsup_amt", Math.Round(r.NonGSTSuppliesAmount, 2) } });
                    }
                    if (nil.Count > 0)
                        root["nil"] = new JObject { { "inv", nil } };
                    #endregion

                    #region HSN
                    // Turnover under 5 crore needs 4 digits of HSN, above it 6.
                    int hsn_digits = input.turnover_lessthan_5cr ? 4 : 6;
                    JArray hsn = new JArray();
                    // Each row is checked and written independently. Duplicate codes are not
                    // merged.
                    foreach (var r in input.hsn ?? new List<GSTR1_JSON_Input.HSNSummary>())
                    {
                        string code = (r.HSNCode ?? "").Trim();
                        // The code must be all digits and at least the required length. For
                        // example, with the 4-digit rule "8471" passes, while "847" and "84A1" are
                        // rejected.
                        if (code.Length < hsn_digits || !code.All(char.IsDigit))
                        {
                            tblMsg.Rows.Add("HSN " + code, "HSN/SAC code must have at least " + hsn_digits + " digits");
                            continue;
                        }
                        JObject row = new JObject();
                        // Numbering counts only accepted lines, so rejected codes leave no gaps.
                        row["num"] = hsn.Count + 1;
                        row["hsn_sc"] = code;
                        // The description is cut to 30 characters by
                        // IntegrationConvert.LeftString.
                        row["desc"] = IntegrationConvert.LeftString(r.HSNDescription ?? "", 30);
                        // Services are reported without quantity.
                        bool service = string.Equals(r.HSNType, "Service", StringComparison.OrdinalIgnoreCase) || code.StartsWith("99");
                        // Goods units go through ToUQC.
                        row["uqc"] = service ? "NA" : ToUQC(r.Unit);
                        row["qty"] = service ? 0 : Math.Round(r.Qty, 2);
                        row["rt"] = r.Tax_Rate;
                        row["txval"] = Math.Round(r.TaxableValue, 2);
                        row["iamt"] = Math.Round(r.TotalIGST, 2);
                        row["camt"] = Math.Round(r.TotalCGST, 2);
                        row["samt"] = Math.Round(r.TotalSGST, 2);
                        row["csamt"] = Math.Round(r.cess, 2);
                        // The total value is taxable plus all taxes and cess. For example, 1000 +
                        // 0 + 90 + 90 + 0 gives 1180.
                        row["val"] = Math.Round(r.TaxableValue + r.TotalIGST + r.TotalCGST + r.TotalSGST + r.cess, 2);
                        hsn.Add(row);
                    }
                    if (hsn.Count > 0)
                        root["hsn"] = new JObject { { "data", hsn } };
                    #endregion

                    #region DOC
                    JArray doc_det = new JArray();
                    // Types are grouped by trimmed text, and each matched group becomes one
                    // doc_num entry.
                    foreach (var byType in (input.doc_summ ?? new List<GSTR1_JSON_Input.DocumentSummary>()).GroupBy(r => (r.type ?? "").Trim()))
                    {
                        // FindIndex returns -1 for no match, so adding 1 turns "not found" into 0
                        // and a match into the portal's 1-based number. For example, "Credit Note"
                        // at index 4 gives 5.
                        int doc_num = Array.FindIndex(DocumentNatures, n => string.Equals(n, byType.Key, StringComparison.OrdinalIgnoreCase)) + 1;
                        if (doc_num == 0)
                        {
                            tblMsg.Rows.Add("Documents Issued", "Unknown nature of document: '" + byType.Key + "'");
                            continue;
                        }
                        JArray docs = new JArray();
                        foreach (var r in byType)
                        {
                            // A range with more cancelled than total documents would give a
                            // negative net issue, so it is reported and dropped. Other ranges of
                            // the same type are kept.
                            if (r.cancelled > r.total)
                            {
                                tblMsg.Rows.Add("Documents Issued " + r.min_num + " - " + r.max_num, "Cancelled " + r.cancelled + " exceed total " + r.total);
                                continue;
                            }
                            // net_issue is total minus cancelled, for example 10 and 2 give 8.
                            // Ranges are numbered 1, 2… within each type.
                            docs.Add(new JObject { { "num", docs.Count + 1 }, { "from", r.min_num }, { "to", r.max_num }, { "totnum", r.total }, { "cancel", r.cancelled }, { "net_issue", r.total - r.cancelled } });
                        }
                        if (docs.Count > 0)
                            doc_det.Add(new JObject { { "doc_num", doc_num }, { "docs", docs } });
                    }
                    if (doc_det.Count > 0)
                        root["doc_issue"] = new JObject { { "doc_det", doc_det } };
                    #endregion

                    // Sections with nothing left after the checks have no key at all in the
                    // output.
                    return root.ToString(Formatting.None);
                }

                /// <summary>
                /// Columns are added only when missing, so passing the same table on later calls is
                /// harmless.
                /// </summary>
                static void PrepareMessageTable(DataTable table)
                {
                    if (table == null)
                        return;
                    if (!table.Columns.Contains("Description"))
                        table.Columns.Add("Description");
                    if (!table.Columns.Contains("Reason"))
                        table.Columns.Add("Reason");
                }

                /// <summary>
                /// Returns false after writing exactly one message to tblMsg. The callers skip the
                /// invoice or note when this happens.
                /// </summary>
                static bool CheckInvoice(DataTable tblMsg, string section, string number, string pos)
                {
                    if (string.IsNullOrWhiteSpace(number))
                    {
                        tblMsg.Rows.Add(section, "Invoice number is blank");
                        return false;
                    }
                    // Numbers longer than 16 characters are rejected. 16 characters are accepted.
                    if (number.Length > 16)
                    {
                        tblMsg.Rows.Add(section + " " + number, "Document number longer than 16 characters");
                        return false;
                    }
                    // An empty place of supply here means StateCode found no leading digits in the
                    // input.
                    if (pos == "")
                    {
                        tblMsg.Rows.Add(section + " " + number, "Invalid place of supply");
                        return false;
                    }
                    return true;
                }

                /// <summary>
                /// One item line; inter-state supplies carry integrated tax worked out from the
                /// rate, intra-state ones the central and state tax as booked.
                /// </summary>
                static JObject Item(int num, double rate, double taxable, bool inter, double cgst, double sgst, double cess)
                {
                    // Rate and cess go into every item. Which tax fields appear depends on inter.
                    JObject det = new JObject();
                    det["rt"] = rate;
                    det["txval"] = Math.Round(taxable, 2);
                    // For example, taxable 1000 at rate 18 gives iamt 180. The cgst and sgst
                    // arguments are ignored on this branch.
                    if (inter)
                        det["iamt"] = Math.Round(taxable * rate / 100, 2);
                    else
                    {
                        det["camt"] = Math.Round(cgst, 2);
                        det["samt"] = Math.Round(sgst, 2);
                    }
                    det["csamt"] = Math.Round(cess, 2);
                    // The portal item wraps the detail under itm_det, next to its number.
                    return new JObject { { "num", num }, { "itm_det", det } };
                }

                /// <summary>
                /// Returns the first two characters after removing quotes and trimming, or the
                /// whole string when it is shorter. A null GSTIN gives "", so every place of supply
                /// then counts as inter-state.
                /// </summary>
                static string Left2(string code)
                {
                    code = (code ?? "").Replace("'", "").Trim();
                    return code.Length >= 2 ? code.Substring(0, 2) : code;
                }

                /// <summary>
                /// The two-digit state code of a place of supply written as "27", "27-Maharashtra"
                /// or "27 Maharashtra"; "" when it does not start with one.
                /// </summary>
                internal static string StateCode(string place_of_supply)
                {
                    // Only the start of the text is read. For example, "7" gives "07",
                    // "27-Maharashtra" and "27 Maharashtra" give "27", and "Maharashtra" gives "".
                    string s = (place_of_supply ?? "").Trim();
                    if (s.Length == 1 && char.IsDigit(s[0]))
                        return "0" + s;
                    if (s.Length >= 2 && char.IsDigit(s[0]) && char.IsDigit(s[1]))
                        return s.Substring(0, 2);
                    return "";
                }

                /// <summary>
                /// Case is ignored after trimming. For example, "yes" and "True" give "Y", and
                /// "no", "" and null give "N".
                /// </summary>
                static string YesNo(string flag)
                {
                    string f = (flag ?? "").Trim().ToUpper();
                    return f.StartsWith("Y") || f == "1" || f == "TRUE" ? "Y" : "N";
                }

                /// <summary>
                /// For example, "Debit Note" gives "D", while "Credit Note", "" and null give "C".
                /// </summary>
                static string NoteType(string document_type)
                {
                    string t = (document_type ?? "").Trim().ToUpper();
                    return t.StartsWith("D") ? "D" : "C";
                }

                /// <summary>
                /// Invoice type code: R regular, SEWP/SEWOP supplies to SEZ with or without
                /// payment, DE deemed export, CBW intra-state supply through a bonded warehouse.
                /// </summary>
                static string InvoiceType(string invoice_type)
                {
                    // The checks run in order and the first match wins.
                    string t = (invoice_type ?? "").Trim().ToUpper();
                    // This test comes first because a text such as "SEZ without payment" also
                    // contains "SEZ" and would otherwise come out as "SEWP".
                    if (t.Contains("WITHOUT") || t == "SEWOP")
                        return "SEWOP";
                    if (t.Contains("SEZ") || t == "SEWP")
                        return "SEWP";
                    if (t.Contains("DEEMED") || t == "DE")
                        return "DE";
                    if (t.Contains("BONDED") || t == "CBW")
                        return "CBW";
                    return "R";
                }

                /// <summary>
                /// Any text containing WOPAY or WITHOUT, ignoring case, gives "WOPAY". Everything
                /// else, including blank, gives "WPAY".
                /// </summary>
                static string ExportType(string export_type)
                {
                    string t = (export_type ?? "").Trim().ToUpper();
                    return t.Contains("WOPAY") || t.Contains("WITHOUT") ? "WOPAY" : "WPAY";
                }

                /// <summary>
                /// Asks for the OTP that opens a GSTR1 session.
                /// </summary>
                public static IntegrationRetObject GenerateOTPGSTR1(string gstin, string gstn_user_name)
                {
                    // The GSTIN and user name are passed through unchanged to RequestOTP.
                    return RequestOTP(gstin, gstn_user_name);
                }

                /// <summary>
                /// Uploads the GSTR1 JSON of the period that ends on to_date.
                /// </summary>
                public static IntegrationRetObject UploadGSTR1(string gstin, string token, string to_date, string otp, string gstn_user_name, string json)
                {
                    // Quotes are removed so the GSTIN sent and logged matches the one written into
                    // the JSON root.
                    gstin = (gstin ?? "").Replace("'", "");
                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "gstin: " + gstin + ", period: " + ReturnPeriod(to_date), "UploadGSTR1_");
                    // The portal period is derived from to_date, the same way GetGSTR1JSON sets
                    // fp. This keeps the upload's period matching the file when both get the same
                    // date.
                    return SaveReturn("gstr1", gstin, token, ReturnPeriod(to_date), gstn_user_name, json);
                }

                /// <summary>
                /// Submits the uploaded GSTR1 (which freezes it), then files it with the EVC OTP.
                /// </summary>
                public static IntegrationRetObject SubmitAndFileGSTR1(string gstin, string token, string from_date, string to_date, double gt, double cur_gt, string otp, string gstn_user_name)
                {
                    // The otp parameter is used only for the filing step, not for the submit
                    // request.
                    gstin = (gstin ?? "").Replace("'", "");
                    string ret_period = ReturnPeriod(to_date);
                    // The submit body repeats gstin and period and adds gt and cur_gt rounded to
                    // two decimals.
                    JObject body = new JObject { { "gstin", gstin }, { "ret_period", ret_period }, { "gt", Math.Round(gt, 2) }, { "cur_gt", Math.Round(cur_gt, 2) } };
                    string error, message;
                    // The RETSUBMIT action and the period also travel as query values. The session
                    // headers carry the token and user name.
                    string reply = Send(Method.POST, "/taxpayerapi/v2.0/returns/gstr1", new Dictionary<string, string> { { "action", "RETSUBMIT" }, { "gstin", gstin }, { "ret_period", ret_period } },
                        SessionHeaders(gstin, token, gstn_user_name), body.ToString(Formatting.None), out error);
                    // A null result from ParseReturnReply counts as a failed submit, and the
                    // method returns that message without trying to file.
                    if (ParseReturnReply(reply, error, "GSTR1 Submit", out message) == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                    // Filing runs only after the submit reply has parsed successfully. Its result
                    // is returned as the result of the whole call.
                    return FileReturn("gstr1", gstin, token, ret_period, otp, gstn_user_name);
                }

                /// <summary>
                /// The returns the GSTIN filed in a financial year ("2023-24"), as a table of
                /// return type, period, filing date, mode, ARN and status.
                /// </summary>
                public static IntegrationRetObject GetGSTReturnStatus(string gstin, string fy)
                {
                    gstin = (gstin ?? "").Replace("'", "");
                    string error, message;
                    // This call sends no session headers and no body. Only the GSTIN and the
                    // financial year go in the query.
                    string reply = Send(Method.GET, "/commonapi/v1.0/returns", new Dictionary<string, string> { { "action", "RETTRACK" }, { "gstin", gstin }, { "fy", fy } }, null, null, out error);
                    JObject obj = ParseReturnReply(reply, error, "Return Status", out message);
                    if (obj == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, message);

                    DataTable dt = new DataTable();
                    foreach (string col in new[] { "return_type", "return_period", "date_of_filing", "mode_of_filing", "arn", "status", "valid" })
                        dt.Columns.Add(col);
                    // When the reply has no data.EFiledlist, the table keeps its seven columns and
                    // no rows.
                    JToken list = obj.SelectToken("data.EFiledlist");
                    // Each filed return becomes one row, with fields converted through
                    // IntegrationConvert.ToString in the column order above.
                    if (list != null)
                    {
                        foreach (JToken f in list)
                            dt.Rows.Add(IntegrationConvert.ToString(f["rtntype"]), IntegrationConvert.ToString(f["ret_prd"]), IntegrationConvert.ToString(f["dof"]),
                                IntegrationConvert.ToString(f["mof"]), IntegrationConvert.ToString(f["arn"]), IntegrationConvert.ToString(f["status"]), IntegrationConvert.ToString(f["valid"]));
                    }
                    // An empty list still gives Ok. The caller gets the table as JSON in
                    // JsonDataTable, with an empty message.
                    IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
                    ret.JsonDataTable = IntegrationConvert.DataTableToJSon(dt);
                    return ret;
                }
            }
        }
    }
}
