/*
 * Converts a company's monthly GSTR3B figures into the portal's two payloads, and reads a saved
 * payload back into a figure. GetData takes a GSTR3BData and rounds every amount to two places,
 * mostly through ToAmounts and Typed. It also groups the 3.2 lines by recipient kind and state,
 * derives the net credit, and serializes the save and offset payloads together into Message.
 * UploadGSTR3B and FileGSTR3B only normalize the GSTIN and turn to_date into the return period
 * before handing off to SaveReturn and FileReturn. UpdateReturnFileClass goes the other way: it
 * deserializes a save payload and copies its 3.1 and 4 (A) amounts into a GSTRReturnFileFigure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public static partial class TaxPro
        {
            /// <summary>
            /// The monthly summary return. GetData turns the company's figures into the portal's
            /// save and offset payloads; the upload sends the save payload.
            /// </summary>
            public static class GSTR3B
            {
                /// <summary>
                /// GetData sends CT lines to comp_details and UIN lines to uin_details; URP and any
                /// other value go to unreg_details.
                /// </summary>
                public enum GSTR3BInterSupplyMadeTo
                {
                    URP,
                    CT,
                    UIN
                }

                /// <summary>
                /// Taxable value and tax heads of one line of the return.
                /// </summary>
                public class GSTR3BTaxLine
                {
                    public double taxable;
                    public double igst;
                    public double cgst;
                    public double sgst;
                    public double cess;
                }

                /// <summary>
                /// One line of table 3.2: inter-state supplies to unregistered persons,
                /// composition dealers or UIN holders, per state.
                /// </summary>
                public class GSTR3BInterSupplyDet
                {
                    /// <summary>
                    /// GetData merges lines with the same mode and state code, grouping a null code
                    /// with an empty one, and the first line's code becomes the group's place of
                    /// supply.
                    /// </summary>
                    public string state_code;
                    public double taxable;
                    /// <summary>
                    /// Becomes iamt in the payload, the only tax head that InterStateSupply
                    /// carries.
                    /// </summary>
                    public double tax;
                    public GSTR3BInterSupplyMadeTo supplies_mode_to;
                }

                /// <summary>
                /// One line of table 6.1 (payment of tax) as the offset payload takes it.
                /// </summary>
                public class GSTR3BOffSetDet
                {
                    /// <summary>
                    /// Copied to the payload unchanged, while the amounts below are rounded to two
                    /// places.
                    /// </summary>
                    public string trans_typ;
                    public double paid_in_cash;
                    public double interest;
                    public double late_fee;
                    public double itc_integrated_tax;
                    public double itc_central_tax;
                    public double itc_state_tax;
                    public double itc_cess;
                }

                /// <summary>
                /// The figures of a month: 3.1 (A) to (E) outward and reverse charge supplies, 3.2,
                /// 4 (A)(1) to (5) eligible credit, 4 (B) reversed, 4 (C) net, 4 (D) ineligible,
                /// 5 exempt inward supplies and 6.1 the tax paid.
                /// </summary>
                public class GSTR3BData
                {
                    public string gst_no;
                    /// <summary>
                    /// ReturnPeriod turns this into the return period for both payloads; the upload
                    /// and file calls derive their period from to_date the same way.
                    /// </summary>
                    public string to_date;
                    public GSTR3BTaxLine _31A = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _31B = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _31C = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _31D = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _31E = new GSTR3BTaxLine();
                    /// <summary>
                    /// Groups appear in the payload in order of their first line, and that first
                    /// line also supplies the group's state code.
                    /// </summary>
                    public List<GSTR3BInterSupplyDet> InterSupplyDet = new List<GSTR3BInterSupplyDet>();
                    public GSTR3BTaxLine _4A1 = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _4A2 = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _4A3 = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _4A4 = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _4A5 = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _4B1 = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _4B2 = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _4C = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _4D1 = new GSTR3BTaxLine();
                    public GSTR3BTaxLine _4D2 = new GSTR3BTaxLine();
                    /// <summary>
                    /// Table 5 goes out as two rows, GST from the 5A pair and NONGST from the 5B
                    /// pair, each with an inter-state and an intra-state value.
                    /// </summary>
                    public double _5A_InterState;
                    public double _5A_IntraState;
                    public double _5B_InterState;
                    public double _5B_IntraState;
                    /// <summary>
                    /// Each entry becomes one OffsetLine in the same order; a null or empty list
                    /// gives an offset payload with no lines.
                    /// </summary>
                    public List<GSTR3BOffSetDet> offset_detail = new List<GSTR3BOffSetDet>();
                }

                #region Portal payloads

                public class Amounts
                {
                    public double txval;
                    public double iamt;
                    public double camt;
                    public double samt;
                    public double csamt;
                }

                /// <summary>
                /// ty tags each credit row. Rows built by GetData go through Typed, which never
                /// sets txval, so it stays 0.
                /// </summary>
                public class TypedAmounts : Amounts
                {
                    public string ty;
                }

                public class SupplyDetails
                {
                    public Amounts osup_det;
                    public Amounts osup_zero;
                    public Amounts osup_nil_exmp;
                    public Amounts isup_rev;
                    public Amounts osup_nongst;
                }

                public class InterStateSupply
                {
                    public string pos;
                    public double txval;
                    public double iamt;
                }

                public class InterStateSupplies
                {
                    public List<InterStateSupply> unreg_details = new List<InterStateSupply>();
                    public List<InterStateSupply> comp_details = new List<InterStateSupply>();
                    public List<InterStateSupply> uin_details = new List<InterStateSupply>();
                }

                public class ItcEligible
                {
                    /// <summary>
                    /// GetData always fills these lists with a fixed set of rows in a fixed order,
                    /// even when the amounts are zero.
                    /// </summary>
                    public List<TypedAmounts> itc_avl = new List<TypedAmounts>();
                    public List<TypedAmounts> itc_rev = new List<TypedAmounts>();
                    public Amounts itc_net;
                    public List<TypedAmounts> itc_inelg = new List<TypedAmounts>();
                }

                public class InwardSupply
                {
                    public string ty;
                    public double inter;
                    public double intra;
                }

                public class InwardSupplies
                {
                    public List<InwardSupply> isup_details = new List<InwardSupply>();
                }

                /// <summary>
                /// The save payload of GSTR3B as the portal takes it.
                /// </summary>
                public class GSTR3BSave
                {
                    public string gstin;
                    public string ret_period;
                    public SupplyDetails sup_details;
                    public InterStateSupplies inter_sup;
                    public ItcEligible itc_elg;
                    public InwardSupplies inward_sup;
                }

                public class OffsetLine
                {
                    public string trans_typ;
                    public double cash;
                    public double intr;
                    public double fee;
                    public double i_pdi;
                    public double c_pdc;
                    public double s_pds;
                    public double cs_pdcs;
                }

                /// <summary>
                /// The offset payload (payment of liability) of GSTR3B.
                /// </summary>
                public class GSTR3BOffset
                {
                    public string gstin;
                    public string ret_period;
                    public List<OffsetLine> pdcash = new List<OffsetLine>();
                }

                /// <summary>
                /// Both payloads leave GetData together as one JSON object in Message, under
                /// data_save and data_off.
                /// </summary>
                public class GSTR3BOutput
                {
                    public GSTR3BSave data_save;
                    public GSTR3BOffset data_off;
                }

                #endregion

                static Amounts ToAmounts(GSTR3BTaxLine line, bool withTaxable)
                {
                    // A null line counts as all zeros, so table fields left unset never throw.
                    line = line ?? new GSTR3BTaxLine();
                    // Math.Round rounds exact midpoints to even by default, so 0.125 becomes 0.12
                    // while 10.456 becomes 10.46. With withTaxable false, txval is 0 whatever the
                    // line holds.
                    return new Amounts
                    {
                        txval = withTaxable ? Math.Round(line.taxable, 2) : 0,
                        iamt = Math.Round(line.igst, 2),
                        camt = Math.Round(line.cgst, 2),
                        samt = Math.Round(line.sgst, 2),
                        csamt = Math.Round(line.cess, 2)
                    };
                }

                static TypedAmounts Typed(string ty, GSTR3BTaxLine line)
                {
                    // Goes through ToAmounts without the taxable value, so rounding matches the
                    // other tables and each credit row has txval 0.
                    Amounts a = ToAmounts(line, false);
                    return new TypedAmounts { ty = ty, iamt = a.iamt, camt = a.camt, samt = a.samt, csamt = a.csamt };
                }

                /// <summary>
                /// Computes the save and offset payloads of the month; Message carries them as
                /// GSTR3BOutput. Table 4 (C), the net credit, is 4 (A) less 4 (B).
                /// </summary>
                public static IntegrationRetObject GetData(GSTR3BData data)
                {
                    if (data == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: GSTR3B data");
                    // Quotes are stripped before the length test, so a 15-character GSTIN wrapped
                    // in single quotes passes, while a null gst_no fails as length 0.
                    string gstin = (data.gst_no ?? "").Replace("'", "");
                    if (gstin.Length != 15)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid GSTIN: " + data.gst_no);
                    // The same period is used by both the save and offset payloads.
                    string ret_period = ReturnPeriod(data.to_date);

                    GSTR3BSave save = new GSTR3BSave { gstin = gstin, ret_period = ret_period };
                    save.sup_details = new SupplyDetails
                    {
                        osup_det = ToAmounts(data._31A, true),
                        osup_zero = ToAmounts(data._31B, true),
                        osup_nil_exmp = ToAmounts(data._31C, true),
                        isup_rev = ToAmounts(data._31D, true),
                        osup_nongst = ToAmounts(data._31E, true)
                    };
                    // Zero rated supplies carry no central or state tax, nil rated and non-GST
                    // ones no tax at all.
                    save.sup_details.osup_zero.camt = save.sup_details.osup_zero.samt = 0;
                    // Amounts is a class, so zeroing through nil and nongst changes the objects
                    // inside save.sup_details; osup_det and isup_rev keep all their heads.
                    Amounts nil = save.sup_details.osup_nil_exmp;
                    nil.iamt = nil.camt = nil.samt = nil.csamt = 0;
                    Amounts nongst = save.sup_details.osup_nongst;
                    nongst.iamt = nongst.camt = nongst.samt = nongst.csamt = 0;

                    save.inter_sup = new InterStateSupplies();
                    // The key joins mode and state, for example "URP|27". Two URP lines for state
                    // 27 with taxable 100.10 and 50.25 merge into one with txval 150.35, because
                    // sums are rounded after adding, not per line.
                    foreach (var byKey in (data.InterSupplyDet ?? new List<GSTR3BInterSupplyDet>()).GroupBy(d => d.supplies_mode_to + "|" + (d.state_code ?? "")))
                    {
                        GSTR3BInterSupplyDet first = byKey.First();
                        InterStateSupply s = new InterStateSupply { pos = first.state_code, txval = Math.Round(byKey.Sum(d => d.taxable), 2), iamt = Math.Round(byKey.Sum(d => d.tax), 2) };
                        // The first line's mode picks the list, and every line in the group shares
                        // it because the mode is part of the key.
                        if (first.supplies_mode_to == GSTR3BInterSupplyMadeTo.CT)
                            save.inter_sup.comp_details.Add(s);
                        else if (first.supplies_mode_to == GSTR3BInterSupplyMadeTo.UIN)
                            save.inter_sup.uin_details.Add(s);
                        else
                            save.inter_sup.unreg_details.Add(s);
                    }

                    ItcEligible itc = new ItcEligible();
                    // Five availability rows are always added in this order, each carrying only
                    // tax heads.
                    itc.itc_avl.Add(Typed("IMPG", data._4A1));
                    itc.itc_avl.Add(Typed("IMPS", data._4A2));
                    itc.itc_avl.Add(Typed("ISRC", data._4A3));
                    itc.itc_avl.Add(Typed("ISD", data._4A4));
                    itc.itc_avl.Add(Typed("OTH", data._4A5));
                    itc.itc_rev.Add(Typed("RUL", data._4B1));
                    itc.itc_rev.Add(Typed("OTH", data._4B2));
                    // Net is computed from the already rounded rows and then rounded again.
                    // Integrated tax of 1000 available and 200 reversed gives 800. It goes
                    // negative when reversals exceed credit, and its txval stays 0.
                    itc.itc_net = new Amounts
                    {
                        iamt = Math.Round(itc.itc_avl.Sum(a => a.iamt) - itc.itc_rev.Sum(a => a.iamt), 2),
                        camt = Math.Round(itc.itc_avl.Sum(a => a.camt) - itc.itc_rev.Sum(a => a.camt), 2),
                        samt = Math.Round(itc.itc_avl.Sum(a => a.samt) - itc.itc_rev.Sum(a => a.samt), 2),
                        csamt = Math.Round(itc.itc_avl.Sum(a => a.csamt) - itc.itc_rev.Sum(a => a.csamt), 2)
                    };
                    // Table 4 (D) rows are only passed through; they take no part in the net.
                    itc.itc_inelg.Add(Typed("RUL", data._4D1));
                    itc.itc_inelg.Add(Typed("OTH", data._4D2));
                    save.itc_elg = itc;

                    save.inward_sup = new InwardSupplies();
                    // Both table 5 rows are always sent, even when all four values are zero.
                    save.inward_sup.isup_details.Add(new InwardSupply { ty = "GST", inter = Math.Round(data._5A_InterState, 2), intra = Math.Round(data._5A_IntraState, 2) });
                    save.inward_sup.isup_details.Add(new InwardSupply { ty = "NONGST", inter = Math.Round(data._5B_InterState, 2), intra = Math.Round(data._5B_IntraState, 2) });

                    GSTR3BOffset off = new GSTR3BOffset { gstin = gstin, ret_period = ret_period };
                    // A null offset list is treated as empty, so the offset payload still carries
                    // gstin and period.
                    foreach (GSTR3BOffSetDet d in data.offset_detail ?? new List<GSTR3BOffSetDet>())
                    {
                        off.pdcash.Add(new OffsetLine
                        {
                            trans_typ = d.trans_typ,
                            cash = Math.Round(d.paid_in_cash, 2),
                            intr = Math.Round(d.interest, 2),
                            fee = Math.Round(d.late_fee, 2),
                            i_pdi = Math.Round(d.itc_integrated_tax, 2),
                            c_pdc = Math.Round(d.itc_central_tax, 2),
                            s_pds = Math.Round(d.itc_state_tax, 2),
                            cs_pdcs = Math.Round(d.itc_cess, 2)
                        });
                    }

                    // Only builds the payloads; nothing is sent to the portal here.
                    return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(new GSTR3BOutput { data_save = save, data_off = off }));
                }

                /// <summary>
                /// Uploads the save payload of the period that ends on to_date.
                /// </summary>
                public static IntegrationRetObject UploadGSTR3B(string gst_no, string token, string json_data_save, string to_date, string otp, string gstn_user_name)
                {
                    // Derives only the GSTIN and the period here. json_data_save is passed on as
                    // given, and the period comes from to_date alone.
                    return SaveReturn("gstr3b", (gst_no ?? "").Replace("'", ""), token, ReturnPeriod(to_date), gstn_user_name, json_data_save);
                }

                /// <summary>
                /// Files the saved GSTR3B of the period with the EVC OTP.
                /// </summary>
                public static IntegrationRetObject FileGSTR3B(string gst_no, string token, string from_date, string to_date, string otp, string gstn_user_name)
                {
                    // The period comes from to_date alone, as for the upload, so both calls target
                    // the same month when given the same date.
                    return FileReturn("gstr3b", (gst_no ?? "").Replace("'", ""), token, ReturnPeriod(to_date), otp, gstn_user_name);
                }

                /// <summary>
                /// Fills the figure of a filed month from its save payload: the outward supplies of
                /// 3.1 and the credit of 4 (A), where imports of goods and services carry only
                /// integrated tax and reverse charge inputs come from 3.1 (d).
                /// </summary>
                public static void UpdateReturnFileClass(string json_data_save, GSTRReturnFileFigure figure)
                {
                    if (figure == null)
                        return;
                    // A null result from deserializing leaves the figure untouched, the same as a
                    // null figure above.
                    GSTR3BSave save = IntegrationConvert.JsonToClass(typeof(GSTR3BSave), json_data_save) as GSTR3BSave;
                    if (save == null)
                        return;
                    // Without sup_details, the output and reverse charge fields keep whatever
                    // values they already had.
                    if (save.sup_details != null)
                    {
                        Amounts det = save.sup_details.osup_det ?? new Amounts();
                        Amounts zero = save.sup_details.osup_zero ?? new Amounts();
                        Amounts nil = save.sup_details.osup_nil_exmp ?? new Amounts();
                        Amounts rev = save.sup_details.isup_rev ?? new Amounts();
                        // These fields are overwritten rather than added to, so repeating the call
                        // with the same payload gives the same values.
                        figure.output_taxable_register = det.txval;
                        figure.output_taxable_zero_rate = zero.txval;
                        figure.output_taxable_nil = nil.txval;
                        // Integrated tax and cess add the zero rated row to osup_det, while
                        // central and state tax come from osup_det alone. For example, 500 in
                        // osup_det and 120 in osup_zero give output_igst 620.
                        figure.output_igst = det.iamt + zero.iamt;
                        figure.output_cgst = det.camt;
                        figure.output_sgst = det.samt;
                        figure.output_cess = det.csamt + zero.csamt;
                        figure.input_rev_taxable = rev.txval;
                        figure.input_rev_igst = rev.iamt;
                        figure.input_rev_cgst = rev.camt;
                        figure.input_rev_sgst = rev.samt;
                        figure.input_rev_cess = rev.csamt;
                    }
                    // Rows are matched by exact, case-sensitive ty; ISRC rows and any unknown tag
                    // are skipped.
                    if (save.itc_elg != null && save.itc_elg.itc_avl != null)
                    {
                        foreach (TypedAmounts a in save.itc_elg.itc_avl)
                        {
                            if (a.ty == "IMPG")
                            {
                                // A repeated IMPG or IMPS row overwrites the earlier one. For
                                // payloads built by GetData, txval is 0 here.
                                figure.input_import_goods_igst = a.iamt;
                                figure.input_import_goods_taxable = a.txval;
                            }
                            else if (a.ty == "IMPS")
                            {
                                figure.input_import_service_igst = a.iamt;
                                figure.input_import_service_taxable = a.txval;
                            }
                            else if (a.ty == "ISD" || a.ty == "OTH")
                            {
                                // Unlike the fields above, these accumulate with +=. ISD and OTH
                                // rows of 50 and 150 add 200 to other_input_igst, and a second
                                // call on the same figure adds again, so the figure must start
                                // from the values wanted.
                                figure.other_input_taxable += a.txval;
                                figure.other_input_igst += a.iamt;
                                figure.other_input_cgst += a.camt;
                                figure.other_input_sgst += a.samt;
                                figure.other_input_cess += a.csamt;
                            }
                        }
                    }
                }
            }
        }
    }
}
