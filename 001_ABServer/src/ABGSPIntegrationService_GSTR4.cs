/*
 * Builds, uploads and files a GSTR-4 return through the TaxPro integration layer. GetGSTR4Json
 * runs six section reports with one shared filter and groups their rows into invoice or note
 * headers with numbered items. It then serialises the result to JSON and proposes a file name.
 * UploadGSTR4 gets a token, takes JSON either from the caller (when there is no apiData) or from
 * GetGSTR4Json, sends it, and logs the filing only on success. SubmitAndFileGSTR4 gets a token the
 * same way and hands the submit-and-file call to the integration layer; nothing is kept between
 * calls.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using static Integration.GSPIntegrationService;
using static Integration.GSPIntegrationService.TaxPro.GSTR4.GSTR4Json;
using GSTR4Json = Integration.GSPIntegrationService.TaxPro.GSTR4.GSTR4Json;

namespace ABServer
{
    internal static partial class ABGSPIntegrationService
    {
        internal partial class TaxPro
        {
            /// <summary>
            /// Groups the GSTR-4 operations as static methods that share no state; each call builds
            /// its own filter, token and result objects.
            /// </summary>
            [DataContract()]
            internal class GSTR4
            {
                /// <summary>
                /// Builds the GSTR-4 JSON for one GSTIN and period from six report sections. A
                /// failing section report is returned; a section with no rows is left unset in the
                /// JSON. IDValue carries the file name to use for the JSON.
                /// </summary>
                internal static ABServiceRetObject GetGSTR4Json(APIExtendedData apiData, string gstin, string from_date, string to_date)
                {
                    // apiReturn finally carries the JSON and file name; if a report call returns
                    // null, this error object is returned in its place.
                    ABServiceRetObject apiReturn = new ABServiceRetObject(APIReturnCode.ABError, "Error");
                    // Reused for all six section reports in turn, so each success check refers to
                    // the report call just made.
                    ABServiceRetObject taxproReturn = new ABServiceRetObject(APIReturnCode.ABError, "Error");
                    DataTable dtErrors = new DataTable();

                    // dtTo only feeds the filing period; the dates are parsed again further down
                    // for the file name.
                    DateTime dtTo = ABConvert.ToDateTimeFromString(to_date);
                    // Single quotes are stripped so the bare GSTIN goes into the JSON and the file
                    // name, while the report filter wraps it in quotes again below.
                    gstin = gstin.Replace("'", "");

                    AbIReportFilter reportFilter = new AbIReportFilter();
                    // All six reports share this one filter: the same period and GSTIN, plus the
                    // HSN code marked applicable with an empty value.
                    reportFilter.period_from.applicable = true; reportFilter.period_from.value = from_date;
                    reportFilter.period_to.applicable = true; reportFilter.period_to.value = to_date;
                    reportFilter.gstin.applicable = true; reportFilter.gstin.value = "'" + gstin + "'";
                    reportFilter.hsn_code.applicable = true; reportFilter.hsn_code.value = "";

                    GSTR4Json gstR4Json = new GSTR4Json();
                    gstR4Json.gstin = gstin;
                    // fp is the two-digit month followed by the four-digit year of to_date, so
                    // month 3 of year 2020 gives "032020".
                    gstR4Json.fp = dtTo.Month.ToString("D2") + dtTo.Year.ToString();
                    DataTable dt;

                    #region GSTR4 b2b (inward supply from regd person), b2bur (inward supply from unregd person)
                    // Pattern for every section: run its report, and if the result is null or not
                    // Success, return it at once, so later sections are never fetched after a
                    // failure.
                    taxproReturn = FABReportService.GetReportData(apiData, (int)AbMenuMaster.TAXPRO_B2B, reportFilter);
                    if (taxproReturn == null || taxproReturn.ReturnCode != APIReturnCode.Success) return taxproReturn ?? apiReturn;
                    // In offline mode the report result already holds a DataTable; otherwise its
                    // JSON is converted to one. Both paths are null-checked next.
                    dt = ABGeneral.offlineparameters.offlinemode ? taxproReturn.objDataTable : ABGeneral.ABConvert.JsonToDataTable(taxproReturn);
                    // With no rows the section property is never assigned, so that section is left
                    // as the JSON class defaults it.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Two-level grouping, first by counterparty GSTIN from the gst column and
                        // then by an invoice key; rows that share both become separate items of
                        // one invoice.
                        Dictionary<string, Dictionary<string, List<GSTR4_itm>>> B2Born = new Dictionary<string, Dictionary<string, List<GSTR4_itm>>>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            // An empty or missing gst value becomes its own GSTIN group, keyed by
                            // whatever ToString returns for it.
                            string GSTIN = ABGeneral.ABConvert.ToString(dr["gst"]);
                            if (!B2Born.ContainsKey(GSTIN))
                            {
                                B2Born.Add(GSTIN, new Dictionary<string, List<GSTR4_itm>>());
                            }

                            // The invoice header is packed into a pipe-separated key: number,
                            // GSTN-formatted date, bill value, first 2 chars of place of supply,
                            // first char of reverse charge, first char of invoice type, and the
                            // fixed flag "A". Rows that differ in any part become separate
                            // invoices. The split below reads fixed positions, so no part may
                            // contain '|'.
                            string inv = ABGeneral.ABConvert.ToString(ABGeneral.ABConvert.ToString(dr["ref_no"])) + "|" + ABGeneral.ABConvert.ToDateTimeStringGSTN(dr["VDate"]) + "|" + ABGeneral.ABConvert.ToDouble(dr["bill_value"]) + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["place_of_supply"]), 2) + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["reverse_charge"]), 1) + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["invoice_type"]), 1) + "|" + "A";
                            if (!B2Born[GSTIN].ContainsKey(inv))
                            {
                                B2Born[GSTIN].Add(inv, new List<GSTR4_itm>());
                            }

                            GSTR4_itm newItm = new GSTR4_itm();
                            // Every amount is rounded to 2 decimal places row by row; rate,
                            // taxable value and the four tax heads come straight from the report
                            // columns.
                            newItm.itm_det.rt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["tax_rate"]), 2);
                            newItm.itm_det.txval = Math.Round(ABGeneral.ABConvert.ToDouble(dr["taxable"]), 2);
                            newItm.itm_det.iamt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["igst"]), 2);
                            newItm.itm_det.camt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["cgst"]), 2);
                            newItm.itm_det.samt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["sgst"]), 2);
                            newItm.itm_det.csamt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["cess"]), 2);
                            // Item numbers restart at 1 for each invoice and follow row order, so
                            // the third row with the same GSTIN and key gets num 3.
                            newItm.num = B2Born[GSTIN][inv].Count + 1;

                            B2Born[GSTIN][inv].Add(newItm);
                        }

                        // Headers are rebuilt by splitting each key; the split indices must match
                        // the order used when the key was built.
                        gstR4Json.b2b = new List<GSTR4_b2b>();
                        foreach (string gstn in B2Born.Keys)
                        {
                            GSTR4_b2b b2bInv = new GSTR4_b2b();
                            b2bInv.ctin = gstn;
                            foreach (string inv in B2Born[gstn].Keys)
                            {
                                GSTR4_b2b.GSTR4_b2b_inv invDtls = new GSTR4_b2b.GSTR4_b2b_inv();
                                string[] invInfo = inv.Split('|');
                                invDtls.inum = invInfo[0];
                                invDtls.idt = invInfo[1];
                                // The bill value went into the key as a double's string form and
                                // is parsed back here and rounded to 2 places, so 1180.5 comes
                                // back as 1180.5.
                                invDtls.val = Math.Round(ABConvert.ToDouble(invInfo[2]), 2);
                                invDtls.pos = invInfo[3];
                                invDtls.rchrg = invInfo[4];
                                invDtls.inv_typ = invInfo[5];
                                // Index 6 is always "A", the constant appended to every invoice
                                // key.
                                invDtls.flag = invInfo[6];
                                invDtls.itms = new List<GSTR4_itm>();
                                foreach (GSTR4_itm itm in B2Born[gstn][inv])
                                {
                                    invDtls.itms.Add(itm);
                                }
                                b2bInv.inv.Add(invDtls);
                            }
                            gstR4Json.b2b.Add(b2bInv);
                        }
                    }

                    // The unregistered-supplier report uses the same filter and the same
                    // stop-on-failure rule as the registered one.
                    taxproReturn = FABReportService.GetReportData(apiData, (int)AbMenuMaster.TAXPRO_B2BUR, reportFilter);
                    if (taxproReturn == null || taxproReturn.ReturnCode != APIReturnCode.Success) return taxproReturn ?? apiReturn;
                    dt = ABGeneral.offlineparameters.offlinemode ? taxproReturn.objDataTable : ABGeneral.ABConvert.JsonToDataTable(taxproReturn);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // There is no counterparty GSTIN here, so grouping is one level, by
                        // invoice key alone.
                        Dictionary<string, List<GSTR4_itm>> B2Bur = new Dictionary<string, List<GSTR4_itm>>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Key parts are the number, the date, the bill value, 2 chars of place
                            // of supply, the supply type cut to 5 chars and uppercased, and "A".
                            // With no reverse-charge or invoice-type parts, the flag sits at index
                            // 5.
                            string inv = ABGeneral.ABConvert.ToString(ABGeneral.ABConvert.ToString(dr["ref_no"])) + "|" + ABGeneral.ABConvert.ToDateTimeStringGSTN(dr["VDate"]) + "|" + ABGeneral.ABConvert.ToDouble(dr["bill_value"]) + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["place_of_supply"]), 2) + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["supply_type"]), 5).ToUpper() + "|" + "A";
                            if (!B2Bur.ContainsKey(inv))
                            {
                                B2Bur.Add(inv, new List<GSTR4_itm>());
                            }

                            GSTR4_itm newItm = new GSTR4_itm();
                            newItm.itm_det.rt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["tax_rate"]), 2);
                            newItm.itm_det.txval = Math.Round(ABGeneral.ABConvert.ToDouble(dr["taxable"]), 2);
                            newItm.itm_det.iamt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["igst"]), 2);
                            newItm.itm_det.camt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["cgst"]), 2);
                            newItm.itm_det.samt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["sgst"]), 2);
                            newItm.itm_det.csamt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["cess"]), 2);
                            newItm.num = B2Bur[inv].Count + 1;

                            B2Bur[inv].Add(newItm);
                        }

                        gstR4Json.b2bur = new List<GSTR4_b2bur>();
                        foreach (string inv in B2Bur.Keys)
                        {
                            GSTR4_b2bur b2bur = new GSTR4_b2bur();
                            string[] invSplit = inv.Split('|');
                            b2bur.inum = invSplit[0];
                            b2bur.idt = invSplit[1];
                            b2bur.val = Math.Round(ABGeneral.ABConvert.ToDouble(invSplit[2]), 2);
                            b2bur.pos = invSplit[3];
                            // The supply type arrives already cut and uppercased: "inter-state"
                            // becomes "INTER".
                            b2bur.sply_ty = invSplit[4];
                            b2bur.flag = invSplit[5];

                            foreach (GSTR4_itm itm in B2Bur[inv])
                            {
                                b2bur.itms.Add(itm);
                            }

                            gstR4Json.b2bur.Add(b2bur);
                        }
                    }
                    #endregion

                    #region GSTR4 imp_s (imports)
                    // The imports report follows the same fetch, stop-on-failure and
                    // offline-or-JSON conversion steps as the sections before it.
                    taxproReturn = FABReportService.GetReportData(apiData, (int)AbMenuMaster.TAXPRO_B2B_IMPORTS, reportFilter);
                    if (taxproReturn == null || taxproReturn.ReturnCode != APIReturnCode.Success) return taxproReturn ?? apiReturn;
                    dt = ABGeneral.offlineparameters.offlinemode ? taxproReturn.objDataTable : ABGeneral.ABConvert.JsonToDataTable(taxproReturn);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Imports use their own item type and carry only IGST and cess; no CGST or
                        // SGST column is read for this section.
                        Dictionary<string, List<GSTR4_imp_s.GSTR4_imp_s_itm>> Imp_s = new Dictionary<string, List<GSTR4_imp_s.GSTR4_imp_s_itm>>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Five-part key (number, date, bill value, 2-char place of supply,
                            // "A"), so the flag is read from index 4 below.
                            string inv = ABGeneral.ABConvert.ToString(ABGeneral.ABConvert.ToString(dr["ref_no"])) + "|" + ABGeneral.ABConvert.ToDateTimeStringGSTN(dr["VDate"]) + "|" + ABGeneral.ABConvert.ToDouble(dr["bill_value"]) + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["place_of_supply"]), 2) + "|" + "A";
                            if (!Imp_s.ContainsKey(inv))
                            {
                                Imp_s.Add(inv, new List<GSTR4_imp_s.GSTR4_imp_s_itm>());
                            }

                            GSTR4_imp_s.GSTR4_imp_s_itm newItm = new GSTR4_imp_s.GSTR4_imp_s_itm();
                            newItm.itm_det.rt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["tax_rate"]), 2);
                            newItm.itm_det.txval = Math.Round(ABGeneral.ABConvert.ToDouble(dr["taxable"]), 2);
                            newItm.itm_det.iamt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["igst"]), 2);
                            newItm.itm_det.csamt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["cess"]), 2);
                            // Numbering again restarts at 1 for each import invoice key.
                            newItm.num = Imp_s[inv].Count + 1;

                            Imp_s[inv].Add(newItm);
                        }

                        gstR4Json.imp_s = new List<GSTR4_imp_s>();
                        foreach (string inv in Imp_s.Keys)
                        {
                            GSTR4_imp_s imp_s = new GSTR4_imp_s();
                            string[] invSplit = inv.Split('|');
                            imp_s.inum = invSplit[0];
                            imp_s.idt = invSplit[1];
                            imp_s.val = Math.Round(ABGeneral.ABConvert.ToDouble(invSplit[2]), 2);
                            imp_s.pos = invSplit[3];
                            imp_s.flag = invSplit[4];

                            foreach (GSTR4_imp_s.GSTR4_imp_s_itm itm in Imp_s[inv])
                            {
                                imp_s.itms.Add(itm);
                            }

                            gstR4Json.imp_s.Add(imp_s);
                        }
                    }
                    #endregion

                    #region GSTR4 cdnr (credit/debit notes from regd person), cdnur (from unregd person)
                    // Credit and debit notes from registered parties reuse the two-level grouping,
                    // first by GSTIN and then by a note key.
                    taxproReturn = FABReportService.GetReportData(apiData, (int)AbMenuMaster.TAXPRO_CDNR, reportFilter);
                    if (taxproReturn == null || taxproReturn.ReturnCode != APIReturnCode.Success) return taxproReturn ?? apiReturn;
                    dt = ABGeneral.offlineparameters.offlinemode ? taxproReturn.objDataTable : ABGeneral.ABConvert.JsonToDataTable(taxproReturn);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        Dictionary<string, Dictionary<string, List<GSTR4_itm>>> B2Born = new Dictionary<string, Dictionary<string, List<GSTR4_itm>>>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            string GSTIN = ABGeneral.ABConvert.ToString(dr["gst"]);
                            if (!B2Born.ContainsKey(GSTIN))
                            {
                                B2Born.Add(GSTIN, new Dictionary<string, List<GSTR4_itm>>());
                            }

                            // Nine-part note key: note number from vno, note date, original
                            // invoice number and date, first char of document type, supply type
                            // cut to 5 and uppercased, first char of reverse charge, bill value,
                            // and "A". The bill value sits at index 7 here, unlike in the invoice
                            // keys.
                            string inv = ABGeneral.ABConvert.ToString(ABGeneral.ABConvert.ToString(dr["vno"])) + "|" + ABGeneral.ABConvert.ToDateTimeStringGSTN(dr["VDate"]) + "|" + ABGeneral.ABConvert.ToString(dr["AgainstInvNo"]) + "|" + ABGeneral.ABConvert.ToDateTimeStringGSTN(dr["AgainstInvDate"]) + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["document_type"]), 1)
                                + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["supply_type"]), 5).ToUpper() + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["reverse_charge"]), 1) + "|" + ABGeneral.ABConvert.ToDouble(dr["bill_value"]) + "|" + "A";


                            if (!B2Born[GSTIN].ContainsKey(inv))
                            {
                                B2Born[GSTIN].Add(inv, new List<GSTR4_itm>());
                            }

                            GSTR4_itm newItm = new GSTR4_itm();
                            newItm.itm_det.rt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["tax_rate"]), 2);
                            newItm.itm_det.txval = Math.Round(ABGeneral.ABConvert.ToDouble(dr["taxable"]), 2);
                            newItm.itm_det.iamt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["igst"]), 2);
                            newItm.itm_det.camt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["cgst"]), 2);
                            newItm.itm_det.samt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["sgst"]), 2);
                            newItm.itm_det.csamt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["cess"]), 2);
                            // Items are numbered from 1 within each pair of GSTIN and note key.
                            newItm.num = B2Born[GSTIN][inv].Count + 1;

                            B2Born[GSTIN][inv].Add(newItm);
                        }

                        gstR4Json.cdnr = new List<GSTR4_cdnr>();
                        foreach (string gstn in B2Born.Keys)
                        {
                            GSTR4_cdnr cdnr = new GSTR4_cdnr();
                            cdnr.ctin = gstn;
                            foreach (string inv in B2Born[gstn].Keys)
                            {
                                GSTR4_cdnr.GSTR4_cdnr_nt nt = new GSTR4_cdnr.GSTR4_cdnr_nt();
                                string[] invInfo = inv.Split('|');
                                nt.nt_num = invInfo[0];
                                nt.nt_dt = invInfo[1];
                                nt.inum = invInfo[2];
                                nt.idt = invInfo[3];
                                // ntty holds only the first character of document_type, as cut
                                // when the key was built.
                                nt.ntty = invInfo[4];
                                nt.sply_ty = invInfo[5];
                                nt.rchrg = invInfo[6];
                                nt.val = Math.Round(ABConvert.ToDouble(invInfo[7]), 2);
                                nt.flag = invInfo[8];

                                foreach (GSTR4_itm itm in B2Born[gstn][inv])
                                {
                                    nt.itms.Add(itm);
                                }
                                cdnr.nt.Add(nt);
                            }
                            gstR4Json.cdnr.Add(cdnr);
                        }
                    }

                    // Notes from unregistered parties are fetched with the same filter and are
                    // grouped by note key alone.
                    taxproReturn = FABReportService.GetReportData(apiData, (int)AbMenuMaster.TAXPRO_CDNUR, reportFilter);
                    if (taxproReturn == null || taxproReturn.ReturnCode != APIReturnCode.Success) return taxproReturn ?? apiReturn;
                    dt = ABGeneral.offlineparameters.offlinemode ? taxproReturn.objDataTable : ABGeneral.ABConvert.JsonToDataTable(taxproReturn);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        Dictionary<string, List<GSTR4_itm>> B2Bur = new Dictionary<string, List<GSTR4_itm>>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Same nine-part layout as registered notes, except that the seventh
                            // part is inward_supply_type taken whole, without truncation, in place
                            // of reverse charge.
                            string inv = ABGeneral.ABConvert.ToString(ABGeneral.ABConvert.ToString(dr["vno"])) + "|" + ABGeneral.ABConvert.ToDateTimeStringGSTN(dr["VDate"]) + "|" + ABGeneral.ABConvert.ToString(dr["AgainstInvNo"]) + "|" + ABGeneral.ABConvert.ToDateTimeStringGSTN(dr["AgainstInvDate"]) + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["document_type"]), 1)
                                + "|" + ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(dr["supply_type"]), 5).ToUpper() + "|" + ABGeneral.ABConvert.ToString(dr["inward_supply_type"]) + "|" + ABGeneral.ABConvert.ToDouble(dr["bill_value"]) + "|" + "A";

                            if (!B2Bur.ContainsKey(inv))
                            {
                                B2Bur.Add(inv, new List<GSTR4_itm>());
                            }

                            GSTR4_itm newItm = new GSTR4_itm();
                            newItm.itm_det.rt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["tax_rate"]), 2);
                            newItm.itm_det.txval = Math.Round(ABGeneral.ABConvert.ToDouble(dr["taxable"]), 2);
                            newItm.itm_det.iamt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["igst"]), 2);
                            newItm.itm_det.camt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["cgst"]), 2);
                            newItm.itm_det.samt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["sgst"]), 2);
                            newItm.itm_det.csamt = Math.Round(ABGeneral.ABConvert.ToDouble(dr["cess"]), 2);
                            newItm.num = B2Bur[inv].Count + 1;

                            B2Bur[inv].Add(newItm);
                        }

                        gstR4Json.cdnur = new List<GSTR4_cdnur>();
                        foreach (string inv in B2Bur.Keys)
                        {
                            GSTR4_cdnur cdnur = new GSTR4_cdnur();
                            string[] invInfo = inv.Split('|');
                            cdnur.nt_num = invInfo[0];
                            cdnur.nt_dt = invInfo[1];
                            cdnur.inum = invInfo[2];
                            cdnur.idt = invInfo[3];
                            cdnur.ntty = invInfo[4];
                            cdnur.sply_ty = invInfo[5];
                            // typ receives that untruncated inward supply type from index 6.
                            cdnur.typ = invInfo[6];
                            cdnur.val = Math.Round(ABGeneral.ABConvert.ToDouble(invInfo[7]), 2);
                            cdnur.flag = invInfo[8];

                            foreach (GSTR4_itm itm in B2Bur[inv])
                            {
                                cdnur.itms.Add(itm);
                            }

                            gstR4Json.cdnur.Add(cdnur);
                        }
                    }
                    #endregion

                    #region GSTR4 txos (composition rate tax)

                    // Composition tax rows are not grouped: each row becomes one item under a
                    // single txos object.
                    taxproReturn = FABReportService.GetReportData(apiData, (int)AbMenuMaster.TAXPRO_TAX_RATES_QUALIFYING_FOR_OUTWRD, reportFilter);
                    if (taxproReturn == null || taxproReturn.ReturnCode != APIReturnCode.Success) return taxproReturn ?? apiReturn;
                    dt = ABGeneral.offlineparameters.offlinemode ? taxproReturn.objDataTable : ABGeneral.ABConvert.JsonToDataTable(taxproReturn);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        gstR4Json.txos = new GSTR4_txos();
                        foreach (DataRow dr in dt.Rows)
                        {
                            GSTR4_txos.GSTR4_txos_itm itm = new GSTR4_txos.GSTR4_txos_itm();

                            // The rate comes from rate_of_tax rather than tax_rate as in the other
                            // sections, and the turnover comes from taxable; only central and
                            // state tax amounts are carried.
                            itm.rt = Math.Round(ABConvert.ToDouble(dr["rate_of_tax"]), 2);
                            itm.trnovr = Math.Round(ABConvert.ToDouble(dr["taxable"]), 2);
                            itm.camt = Math.Round(ABConvert.ToDouble(dr["cgst"]), 2);
                            itm.samt = Math.Round(ABConvert.ToDouble(dr["sgst"]), 2);

                            gstR4Json.txos.itms.Add(itm);
                        }
                    }
                    #endregion

                    // Serialisation happens only after every section report succeeded, because any
                    // failure above returns before this point.
                    apiReturn.JsonDataTable = ABGeneral.ABConvert.ClassToJson(gstR4Json);
                    // Any rows in dtErrors are attached as JSON, and each row's Description and
                    // Reason are appended to Message, one line per row.
                    if (dtErrors.Rows.Count > 0)
                    {
                        apiReturn.JsonDataTableExtn = ABGeneral.ABConvert.DataTableToJSon(dtErrors);
                        foreach (DataRow dr in dtErrors.Rows)
                        {
                            apiReturn.Message += ABGeneral.ABConvert.ToString(dr["Description"]) + " "
                                + ABGeneral.ABConvert.ToString(dr["Reason"]) + Environment.NewLine;
                        }
                    }

                    // The name is the from-date as year, 2-digit month and 2-digit day, an
                    // underscore, the to-date in the same form, another underscore, then "GSTR4_",
                    // the GSTIN and ".json".
                    string ABGSPFileName = string.Empty;
                    DateTime fromDate = ABConvert.ToDateTimeFromString(from_date);
                    ABGSPFileName += fromDate.Year.ToString() + fromDate.Month.ToString("D2") + fromDate.Day.ToString("D2") + "_";
                    DateTime toDate = ABConvert.ToDateTimeFromString(to_date);
                    ABGSPFileName += toDate.Year.ToString() + toDate.Month.ToString("D2") + toDate.Day.ToString("D2") + "_";
                    ABGSPFileName += "GSTR4_" + gstin.Replace("'", "") + ".json";
                    apiReturn.IDValue = ABGSPFileName;

                    // The populated apiReturn, holding the JSON, any messages and the file name in
                    // IDValue, is passed through ReturnOK to form the result.
                    return AbGeneralFunction.ReturnOK(apiReturn);
                }

                /// <summary>
                /// Sends one GSTR-4 JSON for a GSTIN and period. It fills in a blank user name,
                /// gets a token, picks the JSON, uploads it, and logs the filing only when the
                /// upload succeeds; lanreria_json_data is used only when apiData is null.
                /// </summary>
                internal static ABServiceRetObject UploadGSTR4(APIExtendedData apiData, string gstin, string from_date, string to_date,
                    string otp, string gstn_user_name, string lanreria_json_data)
                {
                    // The user-name lookup needs apiData; with apiData null, gstn_user_name is
                    // passed on exactly as the caller gave it.
                    if (apiData != null && string.IsNullOrWhiteSpace(gstn_user_name))
                    {
                        gstn_user_name = GetABUserInfo(apiData, gstin).GSTNUserName;
                    }

                    // The token step comes first, so no JSON is built when it fails; its Message
                    // is later passed to the integration upload as the second argument.
                    ABServiceRetObject apiReturn = TaxPro.GetToken(apiData, gstin, otp, gstn_user_name);
                    if (apiReturn.ReturnCode != APIReturnCode.Success)
                    {
                        return apiReturn;
                    }

                    ABServiceRetObject gstr = null;
                    // Caller-supplied JSON is used as it is only when there is no apiData; with
                    // apiData present it is ignored and the JSON is rebuilt from the reports.
                    if (apiData == null && !string.IsNullOrWhiteSpace(lanreria_json_data))
                    {
                        gstr = new ABServiceRetObject(APIReturnCode.Success, "");
                        gstr.JsonDataTable = lanreria_json_data;
                    }
                    else
                    {
                        gstr = GetGSTR4Json(apiData, gstin, from_date, to_date);
                    }

                    // Any failure from building the JSON, including a failed section report, is
                    // replaced by a plain "No data available" error, so the report's own message
                    // does not reach the caller.
                    if (gstr == null || gstr.ReturnCode != ABGeneral.APIReturnCode.Success)
                    {
                        return new ABServiceRetObject(APIReturnCode.ABError, "No data available");
                    }

                    // Of the period, only to_date is passed to the upload, together with the token
                    // result's Message, the OTP, the user name and the JSON.
                    Integration.IntegrationRetObject integrationReturn = Integration.GSPIntegrationService.TaxPro.GSTR4.UploadGSTR4(gstin, apiReturn.Message, to_date,
                        otp, gstn_user_name, gstr.JsonDataTable);
                    if (integrationReturn == null || integrationReturn.ReturnCode != Integration.IntegrationReturnCode.Success)
                    {
                        return FABDataService.ReturnFromIntegration(integrationReturn);
                    }
                    else
                    {
                        // The filing log keeps the exact JSON that was sent, and is written only
                        // after the integration reports Success.
                        ABGSPIntegrationService.SaveGSTRFilingLog(apiData, GSTRFilingType.GSTR4, gstin, ABConvert.ToDateTimeFromString(from_date),
                            ABConvert.ToDateTimeFromString(to_date), gstr.JsonDataTable);
                    }

                    // Both branches convert the integration result the same way; the only
                    // difference is the log write on success.
                    return FABDataService.ReturnFromIntegration(integrationReturn);
                }

                /// <summary>
                /// Submit-and-file call for one GSTIN and period: the same user-name fill and token
                /// step as the upload, then a single integration call that sends no JSON.
                /// </summary>
                internal static ABServiceRetObject SubmitAndFileGSTR4(APIExtendedData apiData, string gstin, string from_date,
                    string to_date, string otp, string gstn_user_name)
                {
                    if (apiData != null && string.IsNullOrWhiteSpace(gstn_user_name))
                    {
                        gstn_user_name = GetABUserInfo(apiData, gstin).GSTNUserName;
                    }

                    // A failed token result is returned unchanged, so the integration call is
                    // never made.
                    ABServiceRetObject apiReturn = TaxPro.GetToken(apiData, gstin, otp, gstn_user_name);
                    if (apiReturn.ReturnCode != APIReturnCode.Success)
                    {
                        return apiReturn;
                    }

                    // Only to_date of the period is passed on, with the token result's Message,
                    // the OTP and the user name; the integration result is converted by the same
                    // helper the upload uses.
                    return FABDataService.ReturnFromIntegration(Integration.GSPIntegrationService.TaxPro.GSTR4.SubmitAndFileGSTR4(gstin, apiReturn.Message,
                        to_date, otp, gstn_user_name));
                }
            }
        }
    }
}
