/*
 * Builds a GSTR-4 summary in ds.Tables[0]. It clears the table, then appends 23 rows in a fixed
 * order: one row per return section (numbered 01 to 21 in the description text) and two
 * grand-total rows. Six queries (B2B, B2BUR, IMPS, CDNR, CDNUR, TXOS) all run with one shared
 * parameter array: enterprise, company, period dates and an optional location GSTIN filter. Each
 * queried section counts distinct suppliers, invoices and notes, adds bill value once per distinct
 * invoice and adds tax columns once per row. Those sums are written in the base currency format
 * and also feed running grand totals, where credit notes are subtracted and everything else is
 * added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABReportModifyDataset
    {
        /// <summary>
        /// Fills ds.Tables[0] in place and returns nothing. The table must already have these
        /// columns: description, sub_description, no_of_supplier, no_of_notes, no_of_invoice,
        /// invoice_value, taxable, igst, cgst, sgst, cess, ZoomType and voucher_id. filter_data
        /// must supply gstin, period_from and period_to.
        /// </summary>
        private static void ModifyDataset_GSTR4(APIExtendedData apiData, DataSet ds, AbIReportFilter filter_data)
        {
            // Receives the query text as the out argument of each GetData call and is overwritten
            // by every later call.
            string sql = String.Empty;

            // Any rows already in the table are removed first, so the 23 rows below are always the
            // whole content and their order matches the section numbering.
            ds.Tables[0].Rows.Clear();
            // Every formatted amount below goes through ToCurrencyFormat with this code and "," as
            // the separator, so all section rows share one currency format.
            string currency_code = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;
            string gstins = "";
            // For single-location companies gstins stays empty, so the ReplaceInQuery parameter
            // adds no location clause to any of the six queries.
            if (ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location)
            {
                // AddFilter builds the clause from filter_data.gstin and the " And
                // mst_location.gst_no IN ({0})" template. The result is appended to gstins, which
                // starts empty.
                gstins += FABReportService.AddFilter(apiData, AbMenuMaster.menu_gstr4_filing, filter_data.gstin, " And mst_location.gst_no IN ({0})");
            }
            // This one array is passed unchanged to all six GetData calls, so every section uses
            // the same company, the same period and the same location filter. The order is
            // enterprise, company, from date, to date, then replace-in-query text.
            QueryParamML[] queryParams = new[] {
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Date, filter_data.period_from.value),
                        new QueryParamML(ParamTypeML.Date, filter_data.period_to.value),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, gstins),
                    };

            // row is reused: each section first adds a new row and then fills it. Because the
            // DataRow object is already in the table, the later assignments still show up in the
            // report.
            DataRow row = null;
            List<string> supplierList = null;
            List<string> invoiceList = null;
            List<string> voucherList = null;
            DataRow[] rows = null;
            // Per-section accumulators. They are reset to zero before each section that sums rows,
            // so a section never carries over figures from the one before it.
            double totalBillValue = 0;
            double totalTaxable = 0;
            double totalIgst = 0;
            double totalCgst = 0;
            double totalSgst = 0;
            double totalCess = 0;
            // Running totals across sections, written to the "Normal Sections" grand-total row.
            // Credit-note sections subtract from them and all other sections add.
            double grandTotalBillValue = 0;
            double grandTotalTaxable = 0;
            double grandTotalIgst = 0;
            double grandTotalCgst = 0;
            double grandTotalSgst = 0;
            double grandTotalCess = 0;
            string GSTIN = filter_data.gstin.value.Replace("'", "");
            // One B2B query serves both the 4-A and 4-B rows. Its rows are split later by the
            // reverse_charge column.
            DataSet result = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR4_4A_B2B, out sql, queryParams);

            // The 4-A row is added before the data check, so it appears with its label even when
            // the query returns nothing. In that case only description, sub_description, ZoomType
            // and voucher_id are set.
            row = ds.Tables[0].NewRow();
            row["description"] = "01.Summary of 4-A(B2B)";
            row["sub_description"] = "";
            // ZoomType stores the hash code of the menu entry. Both B2B rows share menu_gstr4_b2b.
            // Sections that have no query leave ZoomType unset.
            row["ZoomType"] = AbMenuMaster.menu_gstr4_b2b.GetHashCode();
            row["voucher_id"] = "";
            ds.Tables[0].Rows.Add(row);
            // Figures are filled only when IsNotValidDataSet returns false. Otherwise the counts
            // and amounts stay empty and the grand totals are unchanged.
            if (AbValidateData.IsNotValidDataSet(result) == false)
            {
                // Only rows whose reverse_charge is exactly 'No' count here. Rows with any other
                // value fall outside both 4-A and 4-B.
                rows = result.Tables[0].Select("reverse_charge = 'No'");
                if (rows != null && rows.Length > 0)
                {
                    // Lists of keys already seen; Contains makes them distinct. Their counts
                    // become the supplier and invoice numbers shown on the row.
                    supplierList = new List<string>();
                    invoiceList = new List<string>();
                    totalBillValue = 0;
                    totalTaxable = 0;
                    totalIgst = 0;
                    totalCgst = 0;
                    totalSgst = 0;
                    totalCess = 0;
                    // A bill can span several rows, one per tax line. For example, two rows with
                    // ref_no "A", bill_value 1180 and taxable 500 each give 1 invoice,
                    // invoice_value 1180 and taxable 1000.
                    foreach (DataRow item in rows)
                    {
                        string SUPPLIER_GSTIN = ABConvert.ToString(item["gst"]);
                        string INVOICE_NO = ABConvert.ToString(item["ref_no"]);
                        if (!supplierList.Contains(SUPPLIER_GSTIN))
                        {
                            supplierList.Add(SUPPLIER_GSTIN);
                        }
                        // bill_value is added only on the first row of each ref_no, so an
                        // invoice's value is not multiplied by its number of lines. Rows with the
                        // same ref_no are assumed to carry the same bill_value.
                        if (!invoiceList.Contains(INVOICE_NO))
                        {
                            invoiceList.Add(INVOICE_NO);
                            totalBillValue += ABConvert.ToDouble(item["bill_value"]);
                        }
                        // Taxable value and each tax are summed on every row, unlike bill value,
                        // because each row holds a separate slice of the invoice.
                        totalTaxable += ABConvert.ToDouble(item["taxable"]);
                        totalIgst += ABConvert.ToDouble(item["igst"]);
                        totalCgst += ABConvert.ToDouble(item["cgst"]);
                        totalSgst += ABConvert.ToDouble(item["sgst"]);
                        totalCess += ABConvert.ToDouble(item["cess"]);
                    }
                    // Counts are stored as plain numbers, while amounts are stored as formatted
                    // strings from ToCurrencyFormat.
                    row["no_of_supplier"] = supplierList.Count;
                    // B2B sections have no note count, so "NA" is written instead of a number.
                    row["no_of_notes"] = "NA";
                    row["no_of_invoice"] = invoiceList.Count;
                    // Each amount is formatted from the raw double, and the raw double (not the
                    // formatted string) is then added to the grand total.
                    row["invoice_value"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalBillValue), currency_code, ",");
                    // Invoice sections add to the grand totals; compare the credit-note sections,
                    // which subtract.
                    grandTotalBillValue += totalBillValue;
                    row["taxable"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalTaxable), currency_code, ",");
                    grandTotalTaxable += totalTaxable;
                    row["igst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalIgst), currency_code, ",");
                    grandTotalIgst += totalIgst;
                    row["cgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCgst), currency_code, ",");
                    grandTotalCgst += totalCgst;
                    row["sgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalSgst), currency_code, ",");
                    grandTotalSgst += totalSgst;
                    row["cess"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCess), currency_code, ",");
                    grandTotalCess += totalCess;
                }
            }

            // Section 4-B is built the same way as 4-A and reuses the same result, filtered on the
            // opposite reverse_charge value.
            row = ds.Tables[0].NewRow();
            row["description"] = "02.Summary of 4-B(B2B)";
            row["sub_description"] = "";
            row["ZoomType"] = AbMenuMaster.menu_gstr4_b2b.GetHashCode();
            row["voucher_id"] = "";
            ds.Tables[0].Rows.Add(row);
            if (AbValidateData.IsNotValidDataSet(result) == false)
            {
                // Only rows with reverse_charge = 'Yes' count here.
                rows = result.Tables[0].Select("reverse_charge = 'Yes'");
                if (rows != null && rows.Length > 0)
                {
                    // The lists and totals are recreated so the 4-A counts and sums do not leak
                    // into this row.
                    supplierList = new List<string>();
                    invoiceList = new List<string>();
                    totalBillValue = 0;
                    totalTaxable = 0;
                    totalIgst = 0;
                    totalCgst = 0;
                    totalSgst = 0;
                    totalCess = 0;
                    foreach (DataRow item in rows)
                    {
                        string SUPPLIER_GSTIN = ABConvert.ToString(item["gst"]);
                        string INVOICE_NO = ABConvert.ToString(item["ref_no"]);
                        if (!supplierList.Contains(SUPPLIER_GSTIN))
                        {
                            supplierList.Add(SUPPLIER_GSTIN);
                        }
                        if (!invoiceList.Contains(INVOICE_NO))
                        {
                            invoiceList.Add(INVOICE_NO);
                            totalBillValue += ABConvert.ToDouble(item["bill_value"]);
                        }
                        totalTaxable += ABConvert.ToDouble(item["taxable"]);
                        totalIgst += ABConvert.ToDouble(item["igst"]);
                        totalCgst += ABConvert.ToDouble(item["cgst"]);
                        totalSgst += ABConvert.ToDouble(item["sgst"]);
                        totalCess += ABConvert.ToDouble(item["cess"]);
                    }
                    row["no_of_supplier"] = supplierList.Count;
                    row["no_of_notes"] = "NA";
                    row["no_of_invoice"] = invoiceList.Count;
                    row["invoice_value"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalBillValue), currency_code, ",");
                    grandTotalBillValue += totalBillValue;
                    row["taxable"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalTaxable), currency_code, ",");
                    grandTotalTaxable += totalTaxable;
                    row["igst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalIgst), currency_code, ",");
                    grandTotalIgst += totalIgst;
                    row["cgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCgst), currency_code, ",");
                    grandTotalCgst += totalCgst;
                    row["sgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalSgst), currency_code, ",");
                    grandTotalSgst += totalSgst;
                    row["cess"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCess), currency_code, ",");
                    grandTotalCess += totalCess;
                }
            }

            // 5A amendments have no query. The row carries only its labels and the NA note marker,
            // and adds nothing to the grand totals.
            row = ds.Tables[0].NewRow();
            row["description"] = "03.Summary of 5A(B2BA)";
            row["sub_description"] = "";
            row["no_of_notes"] = "NA";
            ds.Tables[0].Rows.Add(row);

            // result now points at the B2BUR data. The shared queryParams array is reused
            // unchanged.
            result = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR4_4C_B2BUR, out sql, queryParams);
            row = ds.Tables[0].NewRow();
            row["description"] = "04.Summary of 4C(B2BUR)";
            row["sub_description"] = "";
            // Unregistered-supplier rows have no supplier GSTIN to count, so the supplier column
            // is "NA".
            row["no_of_supplier"] = "NA";
            row["no_of_notes"] = "NA";
            row["ZoomType"] = AbMenuMaster.menu_gstr4_b2bur.GetHashCode();
            row["voucher_id"] = "";
            ds.Tables[0].Rows.Add(row);

            // The accumulators are reset before the data check, so when the query returns no data
            // the row's amount columns stay empty and the grand totals do not change.
            supplierList = new List<string>();
            invoiceList = new List<string>();
            totalBillValue = 0;
            totalTaxable = 0;
            totalIgst = 0;
            totalCgst = 0;
            totalSgst = 0;
            totalCess = 0;
            // Unlike B2B, there is no Select filter here: every returned row belongs to this
            // section.
            if (AbValidateData.IsNotValidDataSet(result) == false)
            {
                foreach (DataRow item in result.Tables[0].Rows)
                {
                    // Invoices are again made distinct by ref_no, so bill_value is counted once
                    // per invoice.
                    string INVOICE_NO = ABConvert.ToString(item["ref_no"]);
                    if (!invoiceList.Contains(INVOICE_NO))
                    {
                        invoiceList.Add(INVOICE_NO);
                        totalBillValue += ABConvert.ToDouble(item["bill_value"]);
                    }
                    // Taxable value and all four taxes are summed per row, just as in B2B.
                    totalTaxable += ABConvert.ToDouble(item["taxable"]);
                    totalIgst += ABConvert.ToDouble(item["igst"]);
                    totalCgst += ABConvert.ToDouble(item["cgst"]);
                    totalSgst += ABConvert.ToDouble(item["sgst"]);
                    totalCess += ABConvert.ToDouble(item["cess"]);
                }
                // Only the invoice count is written; no supplier list is kept for this section.
                row["no_of_invoice"] = invoiceList.Count;
                row["invoice_value"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalBillValue), currency_code, ",");
                grandTotalBillValue += totalBillValue;
                row["taxable"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalTaxable), currency_code, ",");
                grandTotalTaxable += totalTaxable;
                row["igst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalIgst), currency_code, ",");
                grandTotalIgst += totalIgst;
                row["cgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCgst), currency_code, ",");
                grandTotalCgst += totalCgst;
                row["sgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalSgst), currency_code, ",");
                grandTotalSgst += totalSgst;
                row["cess"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCess), currency_code, ",");
                grandTotalCess += totalCess;
            }

            row = ds.Tables[0].NewRow();
            row["description"] = "05.Summary of 5A(B2BURA)";
            row["sub_description"] = "";
            row["no_of_supplier"] = "NA";
            row["no_of_notes"] = "NA";
            ds.Tables[0].Rows.Add(row);

            // result is replaced by the IMPS data; B2BUR figures have already been written to
            // their row.
            result = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR4_4D_Imps, out sql, queryParams);
            row = ds.Tables[0].NewRow();
            row["description"] = "06.Summary of 4D(IMPS)";
            row["sub_description"] = "";
            row["no_of_supplier"] = "NA";
            row["no_of_notes"] = "NA";
            row["ZoomType"] = AbMenuMaster.menu_gstr4_imps.GetHashCode();
            row["voucher_id"] = "";
            ds.Tables[0].Rows.Add(row);

            // Reset before the check, so an empty result leaves this row's amount columns blank.
            supplierList = new List<string>();
            invoiceList = new List<string>();
            totalBillValue = 0;
            totalTaxable = 0;
            totalIgst = 0;
            totalCgst = 0;
            totalSgst = 0;
            totalCess = 0;
            if (AbValidateData.IsNotValidDataSet(result) == false)
            {
                // Every returned row counts toward the IMPS section, with invoices made distinct
                // by ref_no.
                foreach (DataRow item in result.Tables[0].Rows)
                {
                    string INVOICE_NO = ABConvert.ToString(item["ref_no"]);
                    if (!invoiceList.Contains(INVOICE_NO))
                    {
                        invoiceList.Add(INVOICE_NO);
                        totalBillValue += ABConvert.ToDouble(item["bill_value"]);
                    }
                    // Only taxable, IGST and cess are read for this section. CGST and SGST are
                    // never summed, so their grand totals get nothing from IMPS.
                    totalTaxable += ABConvert.ToDouble(item["taxable"]);
                    totalIgst += ABConvert.ToDouble(item["igst"]);
                    totalCess += ABConvert.ToDouble(item["cess"]);
                }
                row["no_of_invoice"] = invoiceList.Count;
                row["invoice_value"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalBillValue), currency_code, ",");
                grandTotalBillValue += totalBillValue;
                row["taxable"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalTaxable), currency_code, ",");
                grandTotalTaxable += totalTaxable;
                row["igst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalIgst), currency_code, ",");
                grandTotalIgst += totalIgst;
                // The "NA" markers for CGST and SGST are set only when data was returned. With an
                // empty result these cells stay blank.
                row["cgst"] = "NA";
                row["sgst"] = "NA";
                row["cess"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCess), currency_code, ",");
                grandTotalCess += totalCess;
            }

            // The IMPS amendment row writes "NA" for CGST and SGST up front, matching the IMPS
            // row's layout, and carries no figures.
            row = ds.Tables[0].NewRow();
            row["description"] = "07.Summary of 5A(IMPSA)";
            row["sub_description"] = "";
            row["no_of_supplier"] = "NA";
            row["no_of_notes"] = "NA";
            row["cgst"] = "NA";
            row["sgst"] = "NA";
            ds.Tables[0].Rows.Add(row);

            // One CDNR query serves both the credit-note row and the debit-note row, split by
            // document_type.
            result = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR4_5B_CDNR, out sql, queryParams);
            row = ds.Tables[0].NewRow();
            row["description"] = "08.Summary of 5B(CDNR)";
            // sub_description tells the two 5B(CDNR) rows apart; they share the same ZoomType.
            row["sub_description"] = "Credit Note";
            row["ZoomType"] = AbMenuMaster.menu_gstr4_cdnr.GetHashCode();
            row["voucher_id"] = "";
            ds.Tables[0].Rows.Add(row);
            if (AbValidateData.IsNotValidDataSet(result) == false)
            {
                // Only rows whose document_type is exactly 'Credit Note' count here.
                rows = result.Tables[0].Select("document_type = 'Credit Note'");
                if (rows != null && rows.Length > 0)
                {
                    supplierList = new List<string>();
                    invoiceList = new List<string>();
                    // voucherList makes the notes themselves distinct by vno, giving the
                    // no_of_notes count, while invoiceList tracks the invoices the notes refer to.
                    voucherList = new List<string>();
                    totalBillValue = 0;
                    totalTaxable = 0;
                    totalIgst = 0;
                    totalCgst = 0;
                    totalSgst = 0;
                    totalCess = 0;
                    foreach (DataRow item in rows)
                    {
                        string SUPPLIER_GSTIN = ABConvert.ToString(item["gst"]);
                        // The invoice key is AgainstInvNo, not ref_no, so bill_value is added once
                        // per referenced invoice. Two credit notes against the same invoice count
                        // its bill value once.
                        string INVOICE_NO = ABConvert.ToString(item["AgainstInvNo"]);
                        string VOUCHER_NO = ABConvert.ToString(item["vno"]);
                        if (!supplierList.Contains(SUPPLIER_GSTIN))
                        {
                            supplierList.Add(SUPPLIER_GSTIN);
                        }
                        if (!invoiceList.Contains(INVOICE_NO))
                        {
                            invoiceList.Add(INVOICE_NO);
                            totalBillValue += ABConvert.ToDouble(item["bill_value"]);
                        }
                        // A note with several rows is counted once, even if its lines cover
                        // different invoices.
                        if (!voucherList.Contains(VOUCHER_NO))
                        {
                            voucherList.Add(VOUCHER_NO);
                        }
                        totalTaxable += ABConvert.ToDouble(item["taxable"]);
                        totalIgst += ABConvert.ToDouble(item["igst"]);
                        totalCgst += ABConvert.ToDouble(item["cgst"]);
                        totalSgst += ABConvert.ToDouble(item["sgst"]);
                        totalCess += ABConvert.ToDouble(item["cess"]);
                    }
                    row["no_of_supplier"] = supplierList.Count;
                    // Here the note count is a real number, unlike the "NA" written in the invoice
                    // sections.
                    row["no_of_notes"] = voucherList.Count;
                    row["no_of_invoice"] = invoiceList.Count;
                    row["invoice_value"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalBillValue), currency_code, ",");
                    // Credit notes reduce the grand totals. For example, B2B invoice value 10000
                    // and a CDNR credit of 1000 leave grandTotalBillValue at 9000. The row itself
                    // still shows the positive amount 1000.
                    grandTotalBillValue -= totalBillValue;
                    row["taxable"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalTaxable), currency_code, ",");
                    grandTotalTaxable -= totalTaxable;
                    row["igst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalIgst), currency_code, ",");
                    grandTotalIgst -= totalIgst;
                    row["cgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCgst), currency_code, ",");
                    grandTotalCgst -= totalCgst;
                    row["sgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalSgst), currency_code, ",");
                    grandTotalSgst -= totalSgst;
                    row["cess"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCess), currency_code, ",");
                    grandTotalCess -= totalCess;
                }
            }

            // The debit-note row is built from the same CDNR result as the credit-note row, with
            // identical counting.
            row = ds.Tables[0].NewRow();
            row["description"] = "09.Summary of 5B(CDNR)";
            row["sub_description"] = "Debit Note";
            row["ZoomType"] = AbMenuMaster.menu_gstr4_cdnr.GetHashCode();
            row["voucher_id"] = "";
            ds.Tables[0].Rows.Add(row);
            if (AbValidateData.IsNotValidDataSet(result) == false)
            {
                // Only rows with document_type exactly 'Debit Note' count here; other document
                // types fall into neither CDNR row.
                rows = result.Tables[0].Select("document_type = 'Debit Note'");
                if (rows != null && rows.Length > 0)
                {
                    supplierList = new List<string>();
                    invoiceList = new List<string>();
                    voucherList = new List<string>();
                    totalBillValue = 0;
                    totalTaxable = 0;
                    totalIgst = 0;
                    totalCgst = 0;
                    totalSgst = 0;
                    totalCess = 0;
                    foreach (DataRow item in rows)
                    {
                        string SUPPLIER_GSTIN = ABConvert.ToString(item["gst"]);
                        string INVOICE_NO = ABConvert.ToString(item["AgainstInvNo"]);
                        string VOUCHER_NO = ABConvert.ToString(item["vno"]);
                        if (!supplierList.Contains(SUPPLIER_GSTIN))
                        {
                            supplierList.Add(SUPPLIER_GSTIN);
                        }
                        if (!invoiceList.Contains(INVOICE_NO))
                        {
                            invoiceList.Add(INVOICE_NO);
                            totalBillValue += ABConvert.ToDouble(item["bill_value"]);
                        }
                        if (!voucherList.Contains(VOUCHER_NO))
                        {
                            voucherList.Add(VOUCHER_NO);
                        }
                        totalTaxable += ABConvert.ToDouble(item["taxable"]);
                        totalIgst += ABConvert.ToDouble(item["igst"]);
                        totalCgst += ABConvert.ToDouble(item["cgst"]);
                        totalSgst += ABConvert.ToDouble(item["sgst"]);
                        totalCess += ABConvert.ToDouble(item["cess"]);
                    }
                    row["no_of_supplier"] = supplierList.Count;
                    row["no_of_notes"] = voucherList.Count;
                    row["no_of_invoice"] = invoiceList.Count;
                    row["invoice_value"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalBillValue), currency_code, ",");
                    // Debit notes add to the grand totals, the opposite of credit notes.
                    grandTotalBillValue += totalBillValue;
                    row["taxable"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalTaxable), currency_code, ",");
                    grandTotalTaxable += totalTaxable;
                    row["igst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalIgst), currency_code, ",");
                    grandTotalIgst += totalIgst;
                    row["cgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCgst), currency_code, ",");
                    grandTotalCgst += totalCgst;
                    row["sgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalSgst), currency_code, ",");
                    grandTotalSgst += totalSgst;
                    row["cess"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCess), currency_code, ",");
                    grandTotalCess += totalCess;
                }
            }

            // The two 5C(CDNRA) amendment rows have no query and no figures. Only their labels are
            // set.
            row = ds.Tables[0].NewRow();
            row["description"] = "10.Summary of 5C(CDNRA)";
            row["sub_description"] = "Credit Note";
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["description"] = "11.Summary of 5C(CDNRA)";
            row["sub_description"] = "Debit Note";
            ds.Tables[0].Rows.Add(row);

            // result now holds the CDNUR data, which is split by document_type the same way as
            // CDNR.
            result = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR4_5B_CDNUR, out sql, queryParams);
            row = ds.Tables[0].NewRow();
            row["description"] = "12.Summary of 5B(CDNUR)";
            row["sub_description"] = "Credit Note";
            // Unregistered-recipient note rows have no supplier count; no supplier list is built
            // for them.
            row["no_of_supplier"] = "NA";
            row["ZoomType"] = AbMenuMaster.menu_gstr4_cdnur.GetHashCode();
            row["voucher_id"] = "";
            ds.Tables[0].Rows.Add(row);
            if (AbValidateData.IsNotValidDataSet(result) == false)
            {
                // Only rows with document_type 'Credit Note' count toward this row.
                rows = result.Tables[0].Select("document_type = 'Credit Note'");
                if (rows != null && rows.Length > 0)
                {
                    invoiceList = new List<string>();
                    voucherList = new List<string>();
                    totalBillValue = 0;
                    totalTaxable = 0;
                    totalIgst = 0;
                    totalCgst = 0;
                    totalSgst = 0;
                    totalCess = 0;
                    foreach (DataRow item in rows)
                    {
                        // Notes are made distinct by vno and the invoices they reference by
                        // AgainstInvNo. Bill value is added once per distinct AgainstInvNo.
                        string INVOICE_NO = ABConvert.ToString(item["AgainstInvNo"]);
                        string VOUCHER_NO = ABConvert.ToString(item["vno"]);
                        if (!invoiceList.Contains(INVOICE_NO))
                        {
                            invoiceList.Add(INVOICE_NO);
                            totalBillValue += ABConvert.ToDouble(item["bill_value"]);
                        }
                        if (!voucherList.Contains(VOUCHER_NO))
                        {
                            voucherList.Add(VOUCHER_NO);
                        }
                        totalTaxable += ABConvert.ToDouble(item["taxable"]);
                        totalIgst += ABConvert.ToDouble(item["igst"]);
                        totalCgst += ABConvert.ToDouble(item["cgst"]);
                        totalSgst += ABConvert.ToDouble(item["sgst"]);
                        totalCess += ABConvert.ToDouble(item["cess"]);
                    }
                    row["no_of_notes"] = voucherList.Count;
                    row["no_of_invoice"] = invoiceList.Count;
                    row["invoice_value"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalBillValue), currency_code, ",");
                    // As with CDNR, credit notes here subtract from every grand total while the
                    // row shows positive figures.
                    grandTotalBillValue -= totalBillValue;
                    row["taxable"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalTaxable), currency_code, ",");
                    grandTotalTaxable -= totalTaxable;
                    row["igst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalIgst), currency_code, ",");
                    grandTotalIgst -= totalIgst;
                    row["cgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCgst), currency_code, ",");
                    grandTotalCgst -= totalCgst;
                    row["sgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalSgst), currency_code, ",");
                    grandTotalSgst -= totalSgst;
                    row["cess"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCess), currency_code, ",");
                    grandTotalCess -= totalCess;
                }
            }

            // The debit-note half of CDNUR reuses the same result, filtered to 'Debit Note'.
            row = ds.Tables[0].NewRow();
            row["description"] = "13.Summary of 5B(CDNUR)";
            row["sub_description"] = "Debit Note";
            row["no_of_supplier"] = "NA";
            row["ZoomType"] = AbMenuMaster.menu_gstr4_cdnur.GetHashCode();
            row["voucher_id"] = "";
            ds.Tables[0].Rows.Add(row);
            if (AbValidateData.IsNotValidDataSet(result) == false)
            {
                rows = result.Tables[0].Select("document_type = 'Debit Note'");
                if (rows != null && rows.Length > 0)
                {
                    invoiceList = new List<string>();
                    voucherList = new List<string>();
                    totalBillValue = 0;
                    totalTaxable = 0;
                    totalIgst = 0;
                    totalCgst = 0;
                    totalSgst = 0;
                    totalCess = 0;
                    foreach (DataRow item in rows)
                    {
                        string INVOICE_NO = ABConvert.ToString(item["AgainstInvNo"]);
                        string VOUCHER_NO = ABConvert.ToString(item["vno"]);
                        if (!invoiceList.Contains(INVOICE_NO))
                        {
                            invoiceList.Add(INVOICE_NO);
                            totalBillValue += ABConvert.ToDouble(item["bill_value"]);
                        }
                        if (!voucherList.Contains(VOUCHER_NO))
                        {
                            voucherList.Add(VOUCHER_NO);
                        }
                        totalTaxable += ABConvert.ToDouble(item["taxable"]);
                        totalIgst += ABConvert.ToDouble(item["igst"]);
                        totalCgst += ABConvert.ToDouble(item["cgst"]);
                        totalSgst += ABConvert.ToDouble(item["sgst"]);
                        totalCess += ABConvert.ToDouble(item["cess"]);
                    }
                    row["no_of_notes"] = voucherList.Count;
                    row["no_of_invoice"] = invoiceList.Count;
                    row["invoice_value"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalBillValue), currency_code, ",");
                    // Debit notes add to the grand totals.
                    grandTotalBillValue += totalBillValue;
                    row["taxable"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalTaxable), currency_code, ",");
                    grandTotalTaxable += totalTaxable;
                    row["igst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalIgst), currency_code, ",");
                    grandTotalIgst += totalIgst;
                    row["cgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCgst), currency_code, ",");
                    grandTotalCgst += totalCgst;
                    row["sgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalSgst), currency_code, ",");
                    grandTotalSgst += totalSgst;
                    row["cess"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCess), currency_code, ",");
                    grandTotalCess += totalCess;
                }
            }

            // The two 5C(CDNURA) amendment rows carry only labels and "NA" for supplier count.
            row = ds.Tables[0].NewRow();
            row["description"] = "14.Summary of 5C(CDNURA)";
            row["sub_description"] = "Credit Note";
            row["no_of_supplier"] = "NA";
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["description"] = "15.Summary of 5C(CDNURA)";
            row["sub_description"] = "Debit Note";
            row["no_of_supplier"] = "NA";
            ds.Tables[0].Rows.Add(row);

            // result now holds the TXOS data, which drives the section-6 row.
            result = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR4_6_TXOSA, out sql, queryParams);
            row = ds.Tables[0].NewRow();
            row["description"] = "16.Summary of 6(TXOS)";
            row["sub_description"] = "";
            row["no_of_supplier"] = "NA";
            row["no_of_notes"] = "NA";
            // This section has no invoices or notes, so every count column and the invoice value
            // are "NA", and grandTotalBillValue gets nothing from it.
            row["no_of_invoice"] = "NA";
            row["invoice_value"] = "NA";
            row["ZoomType"] = AbMenuMaster.menu_gstr4_txos.GetHashCode();
            row["voucher_id"] = "";
            ds.Tables[0].Rows.Add(row);

            // Only taxable, CGST and SGST are reset. The bill value, IGST and cess accumulators
            // are not used by this section.
            supplierList = new List<string>();
            invoiceList = new List<string>();
            totalTaxable = 0;
            totalCgst = 0;
            totalSgst = 0;
            // When the query returns no data, the three totals stay zero. The row then still shows
            // formatted zeros, because the writes below run outside this check.
            if (AbValidateData.IsNotValidDataSet(result) == false)
            {
                // Only the first returned row is read; its values are assigned, not summed, and
                // any later rows are ignored.
                DataRow item = result.Tables[0].Rows[0];
                totalTaxable = ABConvert.ToDouble(item["taxable"]);
                totalCgst = ABConvert.ToDouble(item["cgst"]);
                totalSgst = ABConvert.ToDouble(item["sgst"]);
            }
            // Written unconditionally, so this row always has amounts; TXOS taxable, CGST and SGST
            // are added to the grand totals.
            row["taxable"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalTaxable), currency_code, ",");
            grandTotalTaxable += totalTaxable;
            // IGST and cess do not apply to this section and are shown as "NA".
            row["igst"] = "NA";
            row["cgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalCgst), currency_code, ",");
            grandTotalCgst += totalCgst;
            row["sgst"] = ABConvert.ToCurrencyFormat(ABConvert.ToString(totalSgst), currency_code, ",");
            grandTotalSgst += totalSgst;
            row["cess"] = "NA";

            // The section-7 amendment row has the same "NA" layout as section 6 but no figures.
            row = ds.Tables[0].NewRow();
            row["description"] = "17.Summary of 7(TXOSA)";
            row["sub_description"] = "";
            row["no_of_supplier"] = "NA";
            row["no_of_notes"] = "NA";
            row["no_of_invoice"] = "NA";
            row["invoice_value"] = "NA";
            row["igst"] = "NA";
            row["cess"] = "NA";
            ds.Tables[0].Rows.Add(row);

            // Sections 8A through 8B-II have no query. Their rows have only labels and "NA" for
            // the count and invoice-value columns, and they add nothing to the grand totals.
            row = ds.Tables[0].NewRow();
            row["description"] = "18.Summary of 8A(AT)";
            row["sub_description"] = "";
            row["no_of_supplier"] = "NA";
            row["no_of_notes"] = "NA";
            row["no_of_invoice"] = "NA";
            row["invoice_value"] = "NA";
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["description"] = "19.Summary of 8A-II(ATA)";
            row["sub_description"] = "";
            row["no_of_supplier"] = "NA";
            row["no_of_notes"] = "NA";
            row["no_of_invoice"] = "NA";
            row["invoice_value"] = "NA";
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["description"] = "20.Summary of 8B(ATADJ)";
            row["sub_description"] = "";
            row["no_of_supplier"] = "NA";
            row["no_of_notes"] = "NA";
            row["no_of_invoice"] = "NA";
            row["invoice_value"] = "NA";
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["description"] = "21.Summary of 8B-II(ATADJA)";
            row["sub_description"] = "";
            row["no_of_supplier"] = "NA";
            row["no_of_notes"] = "NA";
            row["no_of_invoice"] = "NA";
            row["invoice_value"] = "NA";
            ds.Tables[0].Rows.Add(row);

            // The "Normal Sections" grand total takes the running sums from every section above:
            // invoice and debit-note sections added, credit-note sections subtracted.
            row = ds.Tables[0].NewRow();
            row["description"] = "22.Grand Total";
            row["sub_description"] = "Normal Sections";
            // Grand totals are stored as raw doubles and not passed through ToCurrencyFormat,
            // unlike the section rows. Their count columns are left empty.
            row["invoice_value"] = grandTotalBillValue;
            row["taxable"] = grandTotalTaxable;
            row["igst"] = grandTotalIgst;
            row["cgst"] = grandTotalCgst;
            row["sgst"] = grandTotalSgst;
            row["cess"] = grandTotalCess;
            ds.Tables[0].Rows.Add(row);

            // The "Amended Sections" total is fixed at 0 in every amount column, because no
            // amendment section above carries figures.
            row = ds.Tables[0].NewRow();
            row["description"] = "23.Grand Total";
            row["sub_description"] = "Amended Sections";
            row["invoice_value"] = 0d;
            row["taxable"] = 0d;
            row["igst"] = 0d;
            row["cgst"] = 0d;
            row["sgst"] = 0d;
            row["cess"] = 0d;
            ds.Tables[0].Rows.Add(row);
        }
    }
}
