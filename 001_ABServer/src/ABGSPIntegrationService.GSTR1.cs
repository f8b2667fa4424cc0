/*
 * Gathers a company's GSTR-1 sales data from internal GST reports, turns it into the return JSON,
 * and drives the OTP, upload, status and filing calls to the integration layer. GetGSTR1Json runs
 * eleven reports in a fixed order against one shared period and GSTIN filter. It copies each
 * result row into a typed list on a single input object, then has the integration layer serialize
 * and validate that object. UploadGSTR1 gets a token, then either takes supplied JSON or rebuilds
 * it through GetGSTR1Json, uploads it, and records a filing log only after success. The other
 * methods fill in a missing GSTN user name, get a token where needed and forward to the
 * integration layer.
 */
using ABGeneral;
using System;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;

namespace ABServer
{
    internal static partial class ABGSPIntegrationService
    {
        #region GST
        #region Tax Pro
        internal partial class TaxPro
        {
            /// <summary>
            /// Groups the server-side GSTR-1 steps. GetGSTR1Json is the only method here that reads
            /// report data. UploadGSTR1 depends on it, and the other methods only fetch tokens or
            /// user names and forward the call.
            /// </summary>
            [DataContract]
            internal class GSTR1
            {
                /// <summary>
                /// Builds the GSTR-1 JSON for one GSTIN and period. gt and cur_gt are copied
                /// unchanged onto the input object. The first report call that fails stops the
                /// build and returns that failure, so no partial JSON is ever produced. On success
                /// the returned object carries the JSON in JsonDataTable, the serialized input
                /// object in JsonDataTableExtn4, and validation errors and warnings as JSON tables.
                /// IDValue holds a suggested file name.
                /// </summary>
                internal static ABServiceRetObject GetGSTR1Json(APIExtendedData apiData, string gstin, string from_date, string to_date,
                    double gt, double cur_gt, bool use_iff)
                {
                    // The fallback result for a report call that returns null. Its Message is
                    // cleared just below, so that case comes back as GeneralError with an empty
                    // message.
                    ABServiceRetObject retJson = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
                    ABServiceRetObject retStatus = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
                    retJson.Message = "";
                    // Both tables are handed to GetGSTR1JSON, which fills them. Their row counts
                    // later decide whether errors and warnings are attached to the result.
                    DataTable tblMsg = new DataTable();
                    DataTable tblWarns = new DataTable();

                    // One filter object is reused unchanged for all eleven report calls, so every
                    // section covers exactly the same period and GSTIN.
                    AbIReportFilter filterInfo = new AbIReportFilter();
                    filterInfo.period_from.applicable = true;
                    filterInfo.period_from.value = from_date;
                    filterInfo.period_to.applicable = true;
                    filterInfo.period_to.value = to_date;
                    filterInfo.gstin.applicable = true;
                    // Embedded single quotes are stripped and the value is wrapped in single
                    // quotes as a literal. For example, AB'C becomes 'ABC'. The unquoted gstin is
                    // still used for the input object and the file name.
                    filterInfo.gstin.value = "'" + gstin.Replace("'", "") + "'";
                    filterInfo.hsn_code.applicable = true;
                    filterInfo.hsn_code.value = "";
                    // Reused by every section below. Each section overwrites it before reading it,
                    // so no rows carry over from one report to the next.
                    DataTable dtGot;

                    // The single object that collects every section's rows. GetGSTR1JSON turns it
                    // into the return JSON, and it is also serialized as-is into
                    // JsonDataTableExtn4.
                    Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input gst1TeJson = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input();
                    gst1TeJson.gstin = gstin;
                    gst1TeJson.from_date = from_date;
                    gst1TeJson.to_date = to_date;
                    gst1TeJson.gt = gt;
                    gst1TeJson.cur_gt = cur_gt;
                    gst1TeJson.use_iff = use_iff;
                    // Read from the company's basic setup on each call, not passed in by the
                    // caller.
                    gst1TeJson.turnover_lessthan_5cr = ServerStatic.GetCompanyBasicSetup(apiData).turnover_lessthan_5cr;


                    #region Nil Rate
                    // The report id is the hash code of the matching menu enum member. Every
                    // section uses the same three steps: fetch the report, stop on failure, then
                    // map each row onto one list item.
                    retStatus = FABReportService.GetReportData(apiData, AbMenuMaster.ABGST_GSTR1_Nil_Rated_Table.GetHashCode(), filterInfo);
                    // Returns the report's own failure object when it has one. Only a null result
                    // falls back to the generic error built at the top.
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;

                    // In offline mode the report hands back a DataTable directly. Otherwise the
                    // result holds JSON that is converted into a table. Either way, a null or
                    // empty table just skips the section and leaves its list untouched.
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.NilRatesSupplies gst1nilRate = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.NilRatesSupplies();
                            gst1nilRate.ExemptedAmount = ABConvert.ToDouble(drr["ExemptedAmount"]);
                            gst1nilRate.NonGSTSuppliesAmount = ABConvert.ToDouble(drr["NonGSTSuppliesAmount"]);
                            gst1nilRate.NillRatedAmount = ABConvert.ToDouble(drr["NillRatedAmount"]);
                            // The row's Seq value is kept on each nil-rated item along with the
                            // three amounts.
                            gst1nilRate.Seq = ABConvert.ToInt(drr["Seq"]);
                            gst1TeJson.nil_rates_supplies.Add(gst1nilRate);
                        }
                    }
                    #endregion

                    #region B2B
                    // Same fetch, stop-on-failure and map steps as the nil-rated section. Each row
                    // becomes one B2B invoice entry.
                    retStatus = FABReportService.GetReportData(apiData, AbMenuMaster.ABGST_GSTR1_B2B.GetHashCode(), filterInfo);
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.B2BInvoiceDetail gst1 = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.B2BInvoiceDetail();
                            gst1.place_of_supply = ABConvert.ToString(drr["place_of_supply"]);
                            // The location state code is cut to its rightmost two characters by
                            // RightString, while party_state_code on the next lines is copied
                            // as-is.
                            gst1.location_state = ABConvert.RightString(ABConvert.ToString(drr["location_state_code"]), 2);
                            gst1.gst = ABConvert.ToString(drr["gst"]);
                            gst1.InvNo = ABConvert.ToString(drr["InvNo"]);
                            gst1.voucher_id = ABConvert.ToString(drr["voucher_id"]);
                            gst1.e_commerce_gstin = ABConvert.ToString(drr["e_commerce_gstin"]);
                            gst1.party_state_code = ABConvert.ToString(drr["party_state_code"]);
                            gst1.taxable = ABConvert.ToDouble(drr["taxable"]);
                            gst1.invoice_value = ABConvert.ToDouble(drr["invoice_value"]);
                            gst1.InvDate = ABConvert.ToDateTime(drr["InvDate"]);
                            gst1.reverse_charge = ABConvert.ToString(drr["reverse_charge"]);
                            gst1.invoice_type = ABConvert.ToString(drr["invoice_type"]);
                            gst1.tax_rate = ABConvert.ToDouble(drr["tax_rate"]);
                            gst1.cgst_tax_amount = ABConvert.ToDouble(drr["cgst_tax_amount"]);
                            gst1.sgst_tax_amount = ABConvert.ToDouble(drr["sgst_tax_amount"]);
                            gst1.cess = ABConvert.ToDouble(drr["cess"]);
                            gst1TeJson.b2b.Add(gst1);
                        }
                    }
                    #endregion
                    #region B2CL
                    // B2C large invoices. These rows carry no party GSTIN or SGST amount, only
                    // CGST and cess alongside the invoice totals.
                    retStatus = FABReportService.GetReportData(apiData, AbMenuMaster.ABGST_GSTR1_B2CLarge.GetHashCode(), filterInfo);
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.B2CLarge gst1 = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.B2CLarge();
                            gst1.place_of_supply = ABConvert.ToString(drr["place_of_supply"]);
                            gst1.InvNo = ABConvert.ToString(drr["InvNo"]);
                            gst1.voucher_id = ABConvert.ToString(drr["voucher_id"]);
                            // Always set to 0 here instead of being read from the report row.
                            gst1.inactive_gstn = 0;
                            gst1.e_commerce_gstin = ABConvert.ToString(drr["e_commerce_gstin"]);
                            gst1.InvDate = ABConvert.ToDateTime(drr["InvDate"]);
                            gst1.invoice_value = ABConvert.ToDouble(drr["invoice_value"]);
                            gst1.tax_rate = ABConvert.ToDouble(drr["tax_rate"]);
                            gst1.taxable = ABConvert.ToDouble(drr["taxable"]);
                            gst1.cgst_tax_amount = ABConvert.ToDouble(drr["cgst_tax_amount"]);
                            gst1.cess = ABConvert.ToDouble(drr["cess"]);
                            gst1TeJson.b2cl.Add(gst1);
                        }
                    }
                    #endregion
                    #region B2CS
                    // B2C small entries. There is no invoice number or date; each row is a summary
                    // line keyed by type, supply type, rate and place of supply.
                    retStatus = FABReportService.GetReportData(apiData, AbMenuMaster.ABGST_GSTR1_B2CSmall.GetHashCode(), filterInfo);
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.B2CSmall gst1 = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.B2CSmall();
                            gst1.e_commerce_gstin = ABConvert.ToString(drr["e_commerce_gstin"]);
                            gst1.supply_type = ABConvert.ToString(drr["supply_type"]);
                            gst1.taxable = ABConvert.ToDouble(drr["taxable"]);
                            gst1.tax_rate = ABConvert.ToDouble(drr["tax_rate"]);
                            gst1.type = ABConvert.ToString(drr["type"]);
                            gst1.cgst_tax_amount = ABConvert.ToDouble(drr["cgst_tax_amount"]);
                            gst1.sgst_tax_amount = ABConvert.ToDouble(drr["sgst_tax_amount"]);
                            gst1.cess = ABConvert.ToDouble(drr["cess"]);
                            gst1.place_of_supply = ABConvert.ToString(drr["place_of_supply"]);
                            // Always set to 0, the same as in the B2C large section.
                            gst1.inactive_gstn = 0;
                            gst1TeJson.b2cs.Add(gst1);
                        }
                    }
                    #endregion
                    #region Exports
                    // Export invoices, with shipping bill number, date, port code and total
                    // taxable value taken from the Export report.
                    retStatus = FABReportService.GetReportData(apiData, AbMenuMaster.ABGST_GSTR1_Export.GetHashCode(), filterInfo);
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.ExportsSummary gst1 = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.ExportsSummary();
                            gst1.export_type = ABConvert.ToString(drr["export_type"]);
                            gst1.InvNo = ABConvert.ToString(drr["InvNo"]);
                            gst1.voucher_id = ABConvert.ToString(drr["voucher_id"]);
                            gst1.InvDate = ABConvert.ToDateTime(drr["InvDate"]);
                            gst1.invoice_value = ABConvert.ToDouble(drr["invoice_value"]);
                            gst1.shipping_tracking_no = ABConvert.ToString(drr["shipping_tracking_no"]);
                            // The shipping date goes through the same date conversion as the
                            // invoice date above.
                            gst1.shipping_date = ABConvert.ToDateTime(drr["shipping_date"]);
                            gst1.port_code = ABConvert.ToString(drr["port_code"]);
                            gst1.TotalTaxableValue = ABConvert.ToDouble(drr["TotalTaxableValue"]);
                            gst1.tax_rate = ABConvert.ToDouble(drr["tax_rate"]);
                            gst1.cess_amount = ABConvert.ToDouble(drr["cess_amount"]);
                            gst1TeJson.exp.Add(gst1);
                        }
                    }
                    #endregion
                    #region CreditDebitNoteRegistered
                    // Credit and debit notes for registered parties. Each row links back to the
                    // original invoice through AgainstInvNo and AgainstInvDate, and carries the
                    // party's gst_no.
                    retStatus = FABReportService.GetReportData(apiData, 
                        AbMenuMaster.ABGST_GSTR1_CreditDebitNoteRegistered.GetHashCode(), filterInfo);
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.CreditDebitNote gst1 = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.CreditDebitNote();
                            gst1.gst_no = ABConvert.ToString(drr["gst_no"]);
                            gst1.InvNo = ABConvert.ToString(drr["InvNo"]);
                            gst1.voucher_id = ABConvert.ToString(drr["voucher_id"]);
                            gst1.AgainstInvNo = ABConvert.ToString(drr["AgainstInvNo"]);
                            gst1.place_of_supply = ABConvert.ToString(drr["place_of_supply"]);
                            gst1.InvDate = ABConvert.ToDateTime(drr["InvDate"]);
                            gst1.AgainstInvDate = ABConvert.ToDateTime(drr["AgainstInvDate"]);
                            gst1.document_type = ABConvert.ToString(drr["document_type"]);
                            gst1.reason = ABConvert.ToString(drr["reason"]);
                            gst1.note_voucher_value = ABConvert.ToDouble(drr["note_voucher_value"]);
                            gst1.pre_gst = ABConvert.ToString(drr["pre_gst"]);
                            gst1.reverse_charge = ABConvert.ToString(drr["reverse_charge"]);
                            gst1.invoice_type = ABConvert.ToString(drr["invoice_type"]);
                            gst1.tax_rate = ABConvert.ToDouble(drr["tax_rate"]);
                            gst1.taxable = ABConvert.ToDouble(drr["taxable"]);
                            gst1.cgst_tax_amount = ABConvert.ToDouble(drr["cgst_tax_amount"]);
                            gst1.sgst_tax_amount = ABConvert.ToDouble(drr["sgst_tax_amount"]);
                            gst1.cess = ABConvert.ToDouble(drr["cess"]);
                            gst1TeJson.cdnr.Add(gst1);

                        }
                    }
                    #endregion
                    #region CreditDebitNoteUnRegistered
                    // Credit and debit notes for unregistered parties. Unlike the registered
                    // section there is no gst_no; ur_type is read from the row instead.
                    retStatus = FABReportService.GetReportData(apiData, 
                        AbMenuMaster.ABGST_GSTR1_CreditDebitNoteUnRegistered.GetHashCode(), filterInfo);
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.CreditDebitNoteUnReg gst1 = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.CreditDebitNoteUnReg();
                            gst1.InvNo = ABConvert.ToString(drr["InvNo"]);
                            gst1.voucher_id = ABConvert.ToString(drr["voucher_id"]);
                            gst1.AgainstInvNo = ABConvert.ToString(drr["AgainstInvNo"]);
                            gst1.place_of_supply = ABConvert.ToString(drr["place_of_supply"]);
                            gst1.InvDate = ABConvert.ToDateTime(drr["InvDate"]);
                            gst1.AgainstInvDate = ABConvert.ToDateTime(drr["AgainstInvDate"]);
                            gst1.document_type = ABConvert.ToString(drr["document_type"]);
                            gst1.reason = ABConvert.ToString(drr["reason"]);
                            gst1.note_voucher_value = ABConvert.ToDouble(drr["note_voucher_value"]);
                            gst1.pre_gst = ABConvert.ToString(drr["pre_gst"]);
                            gst1.ur_type = ABConvert.ToString(drr["ur_type"]);
                            gst1.reverse_charge = ABConvert.ToString(drr["reverse_charge"]);
                            gst1.invoice_type = ABConvert.ToString(drr["invoice_type"]);
                            gst1.tax_rate = ABConvert.ToDouble(drr["tax_rate"]);
                            gst1.taxable = ABConvert.ToDouble(drr["taxable"]);
                            gst1.cgst_tax_amount = ABConvert.ToDouble(drr["cgst_tax_amount"]);
                            gst1.sgst_tax_amount = ABConvert.ToDouble(drr["sgst_tax_amount"]);
                            gst1.cess = ABConvert.ToDouble(drr["cess"]);
                            gst1TeJson.cdnur.Add(gst1);

                        }
                    }
                    #endregion

                    #region HSNSummary
                    // HSN-wise summary. Quantity and unit come from the report along with IGST,
                    // CGST, SGST and cess totals per HSN code.
                    retStatus = FABReportService.GetReportData(apiData, AbMenuMaster.ABGST_GSTR1_HSN.GetHashCode(), filterInfo);
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.HSNSummary gst1 = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.HSNSummary();
                            gst1.HSNCode = ABConvert.ToString(drr["HSNCode"]);
                            gst1.Unit = ABConvert.ToString(drr["Unit"]);
                            gst1.HSNDescription = ABConvert.ToString(drr["HSNDescription"]);
                            // The stored integer is cast to the AbGSTMasterType enum and sent as
                            // the member name. By Enum.ToString rules, a value with no matching
                            // member comes out as its number in text.
                            gst1.HSNType = ((AbGSTMasterType)(ABConvert.ToInt32(drr["HSNType"]))).ToString();
                            gst1.Qty = ABConvert.ToDouble(drr["Qty"]);
                            gst1.TaxableValue = ABConvert.ToDouble(drr["TaxableValue"]);
                            gst1.TotalIGST = ABConvert.ToDouble(drr["TotalIGST"]);
                            gst1.Tax_Rate = ABConvert.ToDouble(drr["Tax_Rate"]);
                            gst1.TotalSGST = ABConvert.ToDouble(drr["TotalSGST"]);
                            gst1.TotalCGST = ABConvert.ToDouble(drr["TotalCGST"]);
                            gst1.cess = ABConvert.ToDouble(drr["cess"]);
                            gst1TeJson.hsn.Add(gst1);
                        }
                    }
                    #endregion
                    #region TaxLiability
                    // Tax liability rows. Unlike the invoice sections, IGST is read as a separate
                    // column together with CGST and SGST.
                    retStatus = FABReportService.GetReportData(apiData, 
                        AbMenuMaster.ABGST_GSTR1_TaxLiability.GetHashCode(), filterInfo);
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.TaxLiabilty gst1 = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.TaxLiabilty();
                            gst1.place_of_supply = ABConvert.ToString(drr["place_of_supply"]);
                            gst1.supply_type = ABConvert.ToString(drr["supply_type"]);
                            gst1.tax_rate = ABConvert.ToDouble(drr["tax_rate"]);
                            gst1.taxable = ABConvert.ToDouble(drr["taxable"]);
                            gst1.cess = ABConvert.ToDouble(drr["cess"]);
                            gst1.CGST = ABConvert.ToDouble(drr["CGST"]);
                            gst1.SGST = ABConvert.ToDouble(drr["SGST"]);
                            gst1.IGST = ABConvert.ToDouble(drr["IGST"]);
                            gst1TeJson.taxliab.Add(gst1);
                        }
                    }
                    #endregion
                    #region AdvanceAdjusted
                    // Advance adjusted rows. This section has the same shape as tax liability but
                    // reads lower-case cgst, sgst and igst columns.
                    retStatus = FABReportService.GetReportData(apiData,
                        AbMenuMaster.ABGST_GSTR1_AdvanceAdjusted.GetHashCode(), filterInfo);
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.AdvanceAdjusted gst1 = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.AdvanceAdjusted();
                            gst1.place_of_supply = ABConvert.ToString(drr["place_of_supply"]);
                            gst1.supply_type = ABConvert.ToString(drr["supply_type"]);
                            gst1.tax_rate = ABConvert.ToDouble(drr["tax_rate"]);
                            gst1.taxable = ABConvert.ToDouble(drr["taxable"]);
                            gst1.cess = ABConvert.ToDouble(drr["cess"]);
                            gst1.cgst = ABConvert.ToDouble(drr["cgst"]);
                            gst1.sgst = ABConvert.ToDouble(drr["sgst"]);
                            gst1.igst = ABConvert.ToDouble(drr["igst"]);
                            gst1TeJson.adv_adj.Add(gst1);
                        }
                    }
                    #endregion
                    #region DocSummary
                    // Document issue summary. min_num and max_num stay as strings, while total and
                    // cancelled are read as integers.
                    retStatus = FABReportService.GetReportData(apiData, AbMenuMaster.ABGST_GSTR1_Document.GetHashCode(), filterInfo);
                    if (retStatus == null || retStatus.ReturnCode != APIReturnCode.NoError) return retStatus ?? retJson;
                    dtGot = offlineparameters.offlinemode ? (System.Data.DataTable)retStatus.objDataTable : ABConvert.JsonToDataTable(retStatus);
                    if (dtGot != null && dtGot.Rows.Count > 0)
                    {
                        foreach (DataRow drr in dtGot.Rows)
                        {
                            Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.DocumentSummary gst1 = new Integration.GSPIntegrationService.TaxPro.GSTR1.GSTR1_JSON_Input.DocumentSummary();

                            gst1.type = ABConvert.ToString(drr["type"]);
                            gst1.min_num = ABConvert.ToString(drr["min_num"]);
                            gst1.max_num = ABConvert.ToString(drr["max_num"]);
                            // Converted with ToInt32, so fractional values in the report would not
                            // survive here.
                            gst1.total = ABConvert.ToInt32(drr["total"]);
                            gst1.cancelled = ABConvert.ToInt32(drr["cancelled"]);
                            gst1TeJson.doc_summ.Add(gst1);
                        }
                    }
                    #endregion

                    // This is the only place the collected data becomes return JSON. Validation
                    // problems are written into tblMsg and tblWarns and do not raise a failure, so
                    // the method still goes on to return a result.
                    retJson.JsonDataTable = Integration.GSPIntegrationService.TaxPro.GSTR1.GetGSTR1JSON(gst1TeJson, tblMsg, tblWarns);
                    retJson.JsonDataTableExtn4 = ABConvert.ClassToJson(gst1TeJson);
                    if (tblMsg.Rows.Count > 0)
                    {
                        // The full error table is kept as JSON for callers that want structured
                        // detail. The loop below also builds a readable summary in Message.
                        retJson.JsonDataTableExtn = ABConvert.DataTableToJSon(tblMsg);

                        foreach (DataRow drErr in tblMsg.Rows)
                        {
                            // Each error row adds "Description Reason" plus a line break. With two
                            // error rows, Message ends up as two such lines one after the other.
                            retJson.Message += ABConvert.ToString(drErr["Description"]) + " " +
                                ABConvert.ToString(drErr["Reason"]) + Environment.NewLine;
                        }
                    }
                    if (tblWarns.Rows.Count > 0)
                    {
                        // Warnings are attached only as JSON in JsonDataTableExtn2 and are never
                        // added to Message.
                        retJson.JsonDataTableExtn2 = ABConvert.DataTableToJSon(tblWarns);
                    }

                    // The name has the form yyyyMMdd_yyyyMMdd_GSTR1_<gstin>.json: the from date,
                    // the to date, then the GSTIN with quotes removed. Month and day are
                    // zero-padded to two digits by the D2 format.
                    string file_name = string.Empty;
                    DateTime dt = ABConvert.ToDateTimeFromString(from_date);
                    file_name += dt.Year.ToString() + dt.Month.ToString("D2") + dt.Day.ToString("D2") + "_";
                    dt = ABConvert.ToDateTimeFromString(to_date);
                    file_name += dt.Year.ToString() + dt.Month.ToString("D2") + dt.Day.ToString("D2") + "_";
                    file_name += "GSTR1_" + gstin.Replace("'", "") + ".json";
                    retJson.IDValue = file_name;

                    // Reached even when tblMsg has rows. In that case the errors travel only in
                    // Message and JsonDataTableExtn, not in a failure code.
                    return AbGeneralFunction.ReturnOK(retJson);
                }


                /// <summary>
                /// Starts the GSTN OTP step unless a token is already stored for this GSTIN. A
                /// cached token is returned at once as success with IDValue set to TOKEN= followed
                /// by the token, and no OTP request is made. Otherwise the request goes to the
                /// integration layer.
                /// </summary>
                internal static ABServiceRetObject GenerateOTPGSTR1(APIExtendedData apiData, string gstin, string gstn_user_name = "")
                {
                    #region Check If OTP Exists
                    // Quotes are removed before the token lookup and the OTP request, so a quoted
                    // GSTIN and a bare one map to the same cached token.
                    gstin = gstin.Replace("'", "");
                    string otp_or_token = ServerLocalStaticData.GetTaxProAccessToken(gstin, "gstn");
                    ABServiceRetObject retIntegrationToABReturn = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
                    if (!string.IsNullOrWhiteSpace(otp_or_token))
                    {
                        retIntegrationToABReturn.ReturnCode = APIReturnCode.NoError;
                        retIntegrationToABReturn.Message = "";
                        // The TOKEN= prefix in IDValue marks that a stored token was found, as
                        // opposed to an OTP having been sent.
                        retIntegrationToABReturn.IDValue = "TOKEN=" + otp_or_token;
                        return retIntegrationToABReturn;
                    }
                    // The user name is looked up only when apiData is present and no name was
                    // given. Without apiData the passed value, possibly blank, is forwarded
                    // unchanged.
                    if (apiData != null && string.IsNullOrWhiteSpace(gstn_user_name))
                    {
                        var gstn_user_info = ABGSPIntegrationService.GetABUserInfo(apiData, gstin);
                        gstn_user_name = gstn_user_info.GSTNUserName;
                    }

                    // The integration layer's result is converted by ReturnFromIntegration and
                    // returned as is.
                    return FABDataService.ReturnFromIntegration(Integration.GSPIntegrationService.TaxPro.GSTR1.GenerateOTPGSTR1(gstin, gstn_user_name));
                    #endregion
                }


                /// <summary>
                /// Uploads the GSTR-1 JSON. The steps run in this order: reject Offline Lite, fill
                /// in the user name, get a token, get the JSON, upload, then write the filing log.
                /// A failed token or upload ends the method before the log is written, so a log
                /// entry exists only for a successful upload.
                /// </summary>
                internal static ABServiceRetObject UploadGSTR1(APIExtendedData apiData
                    , string gstin, string from_date, string to_date, double gt, double cur_gt, string otp, string gstn_user_name,
                    string lanreria_json_data, bool use_iff)
                {
                    // Offline Lite subscriptions stop here, before any logging, token request or
                    // report query.
                    if (apiData != null && apiData.product_type == ABSubscriptionProductType.OfflineLite)
                        return new ABServiceRetObject(APIReturnCode.NotApplicableInOfflineLite, "Not applicable in Offline Lite");
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "gstin: " + gstin + " UploadGSTR1 Start ", "UploadGSTR1_");
                    if (apiData != null && string.IsNullOrWhiteSpace(gstn_user_name))
                    {
                        var gstn_user_info = ABGSPIntegrationService.GetABUserInfo(apiData, gstin);
                        gstn_user_name = gstn_user_info.GSTNUserName;
                    }
                    // Uses the given OTP to get a token. On success the token itself arrives in
                    // the result's Message, which is what the upload call below receives.
                    ABServiceRetObject retTokenNumber = TaxPro.GetToken(apiData, gstin, otp, gstn_user_name);

                    // A token failure is returned unchanged so the caller sees the real reason.
                    if (retTokenNumber.ReturnCode != APIReturnCode.NoError)
                        return retTokenNumber;
                    ABLogger.LogInfo(null, MethodInfo.GetCurrentMethod(), "gstin: " + gstin + " UploadGSTR1 Token Received",
                            "UploadGSTR1_");
                    ABServiceRetObject retGetJSon = null;
                    // Pre-built JSON is used only when there is no apiData. With apiData present,
                    // lanreria_json_data is ignored and the file is always rebuilt from reports.
                    if (apiData == null && !string.IsNullOrWhiteSpace(lanreria_json_data))
                    {
                        retGetJSon = new ABServiceRetObject(APIReturnCode.NoError, "");
                        retGetJSon.JsonDataTable = lanreria_json_data;
                    }
                    else
                    {
                        retGetJSon = GetGSTR1Json(apiData, gstin, from_date, to_date, gt, cur_gt, use_iff);
                    }
                    // Any failure from GetGSTR1Json, including a report error with its own
                    // message, is replaced here by a generic "No data available" result. The
                    // original error details are not passed back.
                    if (retGetJSon == null || retGetJSon.ReturnCode != APIReturnCode.NoError)
                        return new ABServiceRetObject(APIReturnCode.GeneralError, "No data available");
                    // Only to_date goes to the upload as the period, along with the token, OTP,
                    // user name and JSON text.
                    Integration.IntegrationRetObject retStatus = Integration.GSPIntegrationService.TaxPro.GSTR1.UploadGSTR1(gstin, retTokenNumber.Message, to_date, otp, gstn_user_name, retGetJSon.JsonDataTable);
                    if (retStatus == null || retStatus.ReturnCode != Integration.IntegrationReturnCode.Success)
                        return FABDataService.ReturnFromIntegration(retStatus);
                    // The log stores the exact JSON that was uploaded and both period dates. This
                    // runs only after the integration layer reported Success.
                    SaveGSTRFilingLog(apiData, Integration.GSPIntegrationService.GSTRFilingType.GSTR1, gstin, ABConvert.ToDateTimeFromString(
                           from_date), ABConvert.ToDateTimeFromString(to_date), retGetJSon.JsonDataTable);
                    return FABDataService.ReturnFromIntegration(retStatus);
                }

                /// <summary>
                /// Passes gstin and fy straight to the integration layer. No token, user name
                /// lookup or report data is involved here.
                /// </summary>
                internal static ABServiceRetObject GetGSTReturnStatus(APIExtendedData apiData, string gstin, string fy)
                {
                    return FABDataService.ReturnFromIntegration(Integration.GSPIntegrationService.TaxPro.GSTR1.GetGSTReturnStatus(gstin, fy));
                }

                /// <summary>
                /// Submits and files GSTR-1 with a fresh token. It does not rebuild or upload JSON;
                /// the integration call receives only the period, gt, cur_gt, OTP, user name and
                /// token.
                /// </summary>
                internal static ABServiceRetObject SubmitAndFileGSTR1(APIExtendedData apiData, string gstin, string from_date, string to_date,
                    double gt, double cur_gt, string otp, string gstn_user_name)
                {
                    // Same user name rule as the other methods: it is looked up only when apiData
                    // exists and no name was passed.
                    if (apiData != null && string.IsNullOrWhiteSpace(gstn_user_name))
                    {
                        var gstn_user_info = ABGSPIntegrationService.GetABUserInfo(apiData, gstin);
                        gstn_user_name = gstn_user_info.GSTNUserName;
                    }
                    // The token comes back in Message, as in UploadGSTR1. A failed token request
                    // is returned unchanged, before any filing call is made.
                    ABServiceRetObject retTokenNumber = TaxPro.GetToken(apiData, gstin, otp, gstn_user_name);
                    if (retTokenNumber.ReturnCode != APIReturnCode.NoError)
                        return retTokenNumber;

                    return FABDataService.ReturnFromIntegration(
                        Integration.GSPIntegrationService.TaxPro.GSTR1.SubmitAndFileGSTR1(gstin, retTokenNumber.Message, from_date, to_date, gt, cur_gt, otp, gstn_user_name));

                }
            }
            #endregion
        }
    }
    #endregion
}
