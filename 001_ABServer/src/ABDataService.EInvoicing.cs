/*
 * Serves tax and compliance integrations: GSTR-3B return figures, e-way bills, e-invoices, Nepal
 * CBMS posting, GSTR-1 and GSTR-4 JSON, taxpayer search, pin-code coordinates and posting bills to
 * Zoho. Most methods resolve the caller's extended data and hand it to ABGSPIntegrationService or
 * another helper, returning that helper's result. Return-figure lookups read stored figures first
 * and call the GSP only when none are stored. The generate calls collect bills, return any
 * per-bill failures, and upload only when none are found. NepalCBMS posts one row at a time and
 * updates cbms_flag in tr_invoice after each successful post. Many methods log exceptions and turn
 * them into an Error result.
 */
using ABGeneral;
using Integration;
using static Integration.GSPIntegrationService;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Returns the GSTR-3B figures for one GSTIN and month, taken from gstr_return_file_figure
        /// when a row is stored there and otherwise fetched from the GSP. The figures fetched from
        /// the GSP are not stored here; SaveGSTRReturnFileFigure does that.
        /// </summary>
        public ABServiceRetObject GetGSTRReturnFileFigure(string gstn, int year, int month)
        {
            // Only null is rejected here; an empty gstn goes on to the lookup.
            if (null == gstn)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : gstn");
            }
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj, false);
                if (null == extObject)
                    return retObj;

                // Get Ref figure from db
                DataSet ds_Loaded = null;
                string errorMsg = string.Empty;
                // Backslashes are doubled and single quotes doubled inside gstn because it is
                // placed inside a quoted SQL literal; year and month are written as plain numbers.
                ds_Loaded = FABDataService.GetMisc(extObject, " Select * from gstr_return_file_figure " +
                                        " where enterprise_id = '" + extObject.enterprise_id +
                                        "'  and company_id = '" + extObject.company_id +
                                        "' and gstn = '" + gstn.Replace("\\", "\\\\").Replace("'", "''") +
                                        "' and ret_year = " + year + " and ret_month = " + month,
                                        DatabaseType.Online, out errorMsg, true);

                GSTRReturnFileFigure info = new GSTRReturnFileFigure();
                // If not present in db then called GSP
                if (!AbValidateData.IsNotValidDataSet(ds_Loaded))
                {
                    DataRow dr_Loaded = ds_Loaded.Tables[0].Rows[0];
                    info.output_taxable_register = ABConvert.ToDouble(dr_Loaded["output_taxable_register"]);
                    info.output_taxable_zero_rate = ABConvert.ToDouble(dr_Loaded["output_taxable_zero_rate"]);
                    info.output_taxable_nil = ABConvert.ToDouble(dr_Loaded["output_taxable_nil"]);
                    info.output_igst = ABConvert.ToDouble(dr_Loaded["output_igst"]);
                    info.output_cgst = ABConvert.ToDouble(dr_Loaded["output_cgst"]);
                    info.output_sgst = ABConvert.ToDouble(dr_Loaded["output_sgst"]);
                    info.output_cess = ABConvert.ToDouble(dr_Loaded["output_cess"]);

                    info.input_import_goods_taxable = ABConvert.ToDouble(dr_Loaded["input_import_goods_taxable"]);
                    info.input_import_goods_igst = ABConvert.ToDouble(dr_Loaded["input_import_goods_igst"]);
                    info.input_import_service_taxable = ABConvert.ToDouble(dr_Loaded["input_import_service_taxable"]);
                    info.input_import_service_igst = ABConvert.ToDouble(dr_Loaded["input_import_service_igst"]);
                    info.input_rev_taxable = ABConvert.ToDouble(dr_Loaded["input_rev_taxable"]);
                    info.input_rev_igst = ABConvert.ToDouble(dr_Loaded["input_rev_igst"]);
                    info.input_rev_cgst = ABConvert.ToDouble(dr_Loaded["input_rev_cgst"]);
                    info.input_rev_sgst = ABConvert.ToDouble(dr_Loaded["input_rev_sgst"]);
                    info.input_rev_cess = ABConvert.ToDouble(dr_Loaded["input_rev_cess"]);
                    info.other_input_taxable = ABConvert.ToDouble(dr_Loaded["other_input_taxable"]);
                    info.other_input_igst = ABConvert.ToDouble(dr_Loaded["other_input_igst"]);
                    info.other_input_cgst = ABConvert.ToDouble(dr_Loaded["other_input_cgst"]);
                    info.other_input_sgst = ABConvert.ToDouble(dr_Loaded["other_input_sgst"]);
                    info.other_input_cess = ABConvert.ToDouble(dr_Loaded["other_input_cess"]);

                }
                else
                {
                    // The GSP is asked for the whole calendar month: from the 1st, for example
                    // 2024-03-01, to the date ToMonthEndDate gives for that month. A month outside
                    // 1 to 12 makes new DateTime throw, and the catch below turns that into an
                    // Error result.
                    retObj = ABGSPIntegrationService.TaxPro.GSTR3B.GetData(extObject, gstn, ABConvert.ToDateTimeString(new DateTime(year, month, 1)), ABConvert.ToDateTimeString(ABConvert.ToMonthEndDate(year, month)));
                    if (retObj.ReturnCode != APIReturnCode.OK)
                        return retObj;

                    // UpdateReturnFileClass fills the same info object from the GSP's JSON, so
                    // both branches produce the same shape of result.
                    TaxPro.GSTR3B.UpdateReturnFileClass(retObj.JsonDataTable, info);
                }
                retObj.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "GetGSTRReturnFileFigure" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Stores return figures through the GSP service once the caller and subscription are
        /// checked. An expired subscription here gives the SubscriptionExpired code. There is no
        /// try/catch, so exceptions from the save propagate to the caller.
        /// </summary>
        public ABServiceRetObject SaveGSTRReturnFileFigure(GSTRReturnFileFigure info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
            if (null == extObject)
                return retObj;
            if (FABDataService.IsSubscriptionExpired(extObject))
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            return ABGSPIntegrationService.TaxPro.GSTR3B.SaveGSTRReturnFileFigure(extObject, info);
        }

        /// <summary>
        /// Builds the e-way bill payload for the given bills and uploads it only when building
        /// produced neither an error text nor a failed row.
        /// </summary>
        public ABServiceRetObject GSPGenerateEWayBill(string bill_ids)
        {
            if (bill_ids == null || string.IsNullOrWhiteSpace(bill_ids))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "InvalidData: bill_ids");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            string errorMsg = string.Empty;
            try
            {
                APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
                if (null == extObject)
                    return retObj;

                errorMsg = "";
                DataTable failed = new DataTable();
                AbMenuMaster vType;
                // GetEWayBills fills the failed table with bills that could not be prepared and
                // reports the document type through vType, which is passed on to the upload.
                Integration.GSPIntegrationService.TaxPro.EWay.BillUploadMain ewayBill = ABGSPIntegrationService.TaxPro.EWay.GetEWayBills(extObject, bill_ids, failed, out errorMsg, out vType);

                // An error text wins over the failed table, so the caller sees only that message
                // in that case.
                if (!string.IsNullOrWhiteSpace(errorMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errorMsg);
                }
                else if (null != failed && failed.Rows.Count > 0)
                {
                    // The whole failed table goes back as JSON, but the message shows only the
                    // first row's bill_no and response.
                    retObj.JsonDataTable = ABConvert.DataTableToJSon(failed);
                    retObj.ReturnCode = APIReturnCode.Error;
                    retObj.Message = ABConvert.ToString(failed.Rows[0]["bill_no"]) + "  " + ABConvert.ToString(failed.Rows[0]["response"]);
                    return retObj;
                }

                // The company name and e-mail come from the company's basic setup; this call
                // passes 0, while the LANRERIA path below passes 1 with no extended data.
                retObj = ABGSPIntegrationService.TaxPro.EWay.GenerateEWayBill(extObject, ServerStatic.GetCompanyBasicSetup(extObject).company_name, ewayBill, 0, failed, ServerStatic.GetCompanyBasicSetup(extObject).address.email, "", "", vType);
                return retObj;

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
            }

        }

        public ABServiceRetObject GSPCancelEWayBill(string bill_ids)
        {
            if (bill_ids == null || string.IsNullOrWhiteSpace(bill_ids))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "InvalidData: bill_ids");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
                if (null == extObject)
                    return retObj;

                // Cancellation is handed over with the ids as given, with null for the table
                // argument and empty strings for both credential arguments.
                retObj = ABGSPIntegrationService.TaxPro.EWay.CancelEWayBill(extObject, bill_ids, null, "", "");
                return retObj;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Posts sales invoices or credit notes to Nepal CBMS one by one, depending on vtype. It
        /// marks each successful post in tr_invoice.cbms_flag, with 1 for a sale and 2 for a
        /// return. It returns a table of rows that failed.
        /// </summary>
        public ABServiceRetObject NepalCBMS(AbMenuMaster vtype, string bill_ids)
        {
            if (bill_ids == null || string.IsNullOrWhiteSpace(bill_ids))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "InvalidData: bill_ids");
            }

            string errorMsg = "";
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
                if (null == extObject)
                    return retObj;

                // Quotes and backslashes are removed and each id is then quoted, so "a,b" becomes
                // "'a','b'" for the IN clause.
                bill_ids = bill_ids.Replace("'", "").Replace("\\", "");
                bill_ids = "'" + bill_ids.Replace(",", "','") + "'";

                DataTable dt_failed = new DataTable();
                int rowNum = 1;
                // Two texts of the same select are given to Query, one using LIMIT 1 and one using
                // TOP 1 in the subquery. ref_invoice_number is the parent_vno of a Credit_Note
                // linkage whose vid is this invoice.
                DataSet ds_Invoices = FABDataService.GetMisc(extObject
                    , new Query("select inv.id, inv.vno, inv.cbms_flag, mst_party.pan as buyer_pan, mst_party.name as buyer_name, inv.vdate, inv.bill_amount, inv.taxable_total, inv.tax_amount_total, " +
                    " (select parent_vno from tr_linkage inv_vs_ret where inv_vs_ret.vtype = " + AbMenuMaster.Credit_Note.GetHashCode() + " and inv_vs_ret.vid = inv.id limit 1) as ref_invoice_number, " +
                    " inv.reason_for_issue_note " +
                    " from tr_invoice inv " +
                    " left outer join mst_party on mst_party.id = inv.party_id " +
                    " where inv.enterprise_id = '" + extObject.enterprise_id + "' and inv.company_id = '" + extObject.company_id + "' and inv.id in (" + bill_ids + ") "
                        , " select inv.id, inv.vno, inv.cbms_flag, mst_party.pan as buyer_pan, mst_party.name as buyer_name, inv.vdate, inv.bill_amount, inv.taxable_total, inv.tax_amount_total, " +
                    " (select top 1 parent_vno from tr_linkage inv_vs_ret where inv_vs_ret.vtype = " + AbMenuMaster.Credit_Note.GetHashCode() + " and inv_vs_ret.vid = inv.id) as ref_invoice_number, " +
                    " inv.reason_for_issue_note " +
                    " from tr_invoice inv " +
                    " left outer join mst_party on mst_party.id = inv.party_id " +
                    " where inv.enterprise_id = '" + extObject.enterprise_id + "' and inv.company_id = '" + extObject.company_id + "' and inv.id in (" + bill_ids + ") "), DatabaseType.Online, out errorMsg, true);

                // If none of the ids match an invoice of this enterprise and company, the call
                // fails and echoes the quoted id list.
                if (AbValidateData.IsNotValidDataSet(ds_Invoices))
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input bill_ids: " + bill_ids);

                string seller_pan = ServerStatic.GetCompanyBasicSetup(extObject).pan;

                // Get Setup of Company
                NepalCBMSIntegration.Setup setup = ABGSPIntegrationService.NepalCBMS.GetSetup(extObject, out errorMsg);
                // A null setup is checked before errorMsg, so it gives "Setup is null" even when
                // an error text is also set.
                if (null == setup)
                    return new ABServiceRetObject(APIReturnCode.Error, "Setup is null");
                else if (!string.IsNullOrWhiteSpace(errorMsg))
                    return new ABServiceRetObject(APIReturnCode.Error, errorMsg);
                foreach (DataRow dr in ds_Invoices.Tables[0].Rows)
                {
                    // Any non-zero cbms_flag counts as already posted, whether as a sale (1) or a
                    // return (2), so no invoice is sent twice from here.
                    if (ABConvert.ToInt32(dr["cbms_flag"]) != 0)
                    {
                        AbGeneralFunction.AddInFail(dt_failed, rowNum, ABConvert.ToString(dr["vno"]), "Already posted");
                        continue;
                    }

                    Integration.IntegrationRetObject ret;
                    // Only Sales and Credit_Note post anything; for any other vtype each row is
                    // passed over without a post or a failure entry.
                    if (vtype == AbMenuMaster.Sales)
                    {
                        ABPeriod fy = FABUtilityService.GetFinancialPeriodForDate(extObject, ABConvert.ToDateTime(dr["vdate"]));
                        NepalCBMSIntegration.BillInput bill = new NepalCBMSIntegration.BillInput
                        {
                            username = setup.username,
                            password = setup.password,
                            seller_pan = seller_pan,
                            buyer_pan = ABConvert.ToString(dr["buyer_pan"]),
                            buyer_name = ABConvert.ToString(dr["buyer_name"]),
                            datetimeClient = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                            excisable_amount = 0,
                            excise = 0,
                            taxable_sales_hst = 0,
                            hst = 0,
                            amount_for_esf = 0,
                            esf = 0,
                            export_sales = 0,
                            tax_exempted_sales = 0,
                            isrealtime = true,
                            fiscal_year = fy.FromDate.Year + 57 + "." + ((fy.ToDate.Year + 57) % 1000).ToString("D3"),
                            invoice_number = ABConvert.ToString(dr["vno"]),
                            invoice_date = ABConvert.EnglishToNepaliDateString(ABConvert.ToDateTime(dr["vdate"])),
                            total_sales = ABConvert.ToDouble(dr["bill_amount"]),
                            taxable_sales_vat = ABConvert.ToDouble(dr["taxable_total"]),
                            vat = ABConvert.ToDouble(dr["tax_amount_total"])
                        };
                        // A failed post is recorded with the service's message and leaves
                        // cbms_flag at 0, so the row can be sent again later.
                        ret = NepalCBMSIntegration.PostBill(bill);
                        if (ret.ReturnCode != IntegrationReturnCode.OK)
                        {
                            AbGeneralFunction.AddInFail(dt_failed, rowNum, ABConvert.ToString(dr["vno"]), ret.Message);
                        }
                        else
                        {
                            // The flag is set per invoice right after its post succeeds, so
                            // successes stay recorded even when later rows fail.
                            FABDataService.ExecuteMisc(extObject, "update tr_invoice set cbms_flag = 1 " +
                                " where enterprise_id = '" + extObject.enterprise_id +
                                "' and id = '" + ABConvert.ToString(dr["id"]) + "'", DatabaseType.Online);
                        }
                    }
                    else if (vtype == AbMenuMaster.Credit_Note)
                    {
                        ABPeriod fy = FABUtilityService.GetFinancialPeriodForDate(extObject, ABConvert.ToDateTime(dr["vdate"]));
                        NepalCBMSIntegration.ReturnInput ret_input = new NepalCBMSIntegration.ReturnInput
                        {
                            username = setup.username,
                            password = setup.password,
                            seller_pan = seller_pan,
                            buyer_pan = ABConvert.ToInt32(dr["buyer_pan"]),
                            buyer_name = ABConvert.ToString(dr["buyer_name"]),
                            datetimeClient = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                            excisable_amount = 0,
                            excise = 0,
                            taxable_sales_hst = 0,
                            hst = 0,
                            amount_for_esf = 0,
                            esf = 0,
                            export_sales = 0,
                            tax_exempted_sales = 0,
                            isrealtime = true,
                            fiscal_year = fy.FromDate.Year + 57 + "." + ((fy.ToDate.Year + 57) % 1000).ToString("D3"),
                            credit_note_number = ABConvert.ToString(dr["vno"]),
                            ref_invoice_number = ABConvert.ToString(dr["ref_invoice_number"]),
                            reason_for_return = ((ABReasonForIssueNote)ABConvert.ToInt32(dr["reason_for_issue_note"])).ToString(),
                            credit_note_date = ABConvert.EnglishToNepaliDateString(ABConvert.ToDateTime(dr["vdate"])),
                            total_sales = ABConvert.ToDouble(dr["bill_amount"]),
                            taxable_sales_vat = ABConvert.ToDouble(dr["taxable_total"]),
                            vat = ABConvert.ToDouble(dr["tax_amount_total"])
                        };

                        ret = NepalCBMSIntegration.PostReturn(ret_input);
                        if (ret.ReturnCode != IntegrationReturnCode.OK)
                        {
                            AbGeneralFunction.AddInFail(dt_failed, rowNum, ABConvert.ToString(dr["vno"]), ret.Message);
                        }
                        else
                        {
                            FABDataService.ExecuteMisc(extObject, "update tr_invoice set cbms_flag = 2 " +
                                " where enterprise_id = '" + extObject.enterprise_id +
                                "' and id = '" + ABConvert.ToString(dr["id"]) + "'", DatabaseType.Online);
                        }
                    }
                    rowNum++;
                }

                // Any failed row makes the whole call an Error with "Complete with Error" and the
                // failures as JSON, even when other rows were posted.
                if (dt_failed.Rows.Count > 0)
                {
                    retObj.JsonDataTable = ABConvert.DataTableToJSon(dt_failed);
                    retObj.Message = "Complete with Error";
                    retObj.ReturnCode = APIReturnCode.Error;
                }
                else
                {
                    retObj.Message = "";
                    retObj.ReturnCode = APIReturnCode.OK;
                }
                return retObj;

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Builds e-invoice payloads for the given bills and uploads them only when building
        /// produced neither an error text nor a failed row. Apart from the user GSTIN obtained
        /// during building, it follows the same steps as GSPGenerateEWayBill.
        /// </summary>
        public ABServiceRetObject GSPGenerateEInvoice(string bill_ids)
        {
            if (bill_ids == null || string.IsNullOrWhiteSpace(bill_ids))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "InvalidData: bill_ids");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            string errorMsg = string.Empty;
            try
            {
                APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
                if (null == extObject)
                    return retObj;

                errorMsg = "";
                DataTable failed = new DataTable();
                string userGstin;
                AbMenuMaster vType;
                // GetEInvoice also returns the GSTIN that the upload below is made under, through
                // userGstin.
                List<Integration.GSPIntegrationService.TaxPro.EInvoice.UploadMain> uploadMain = ABGSPIntegrationService.TaxPro.EInvoice.GetEInvoice(extObject, bill_ids, failed, out errorMsg, out userGstin, out vType);
                if (!string.IsNullOrWhiteSpace(errorMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errorMsg);
                }
                else if (null != failed && failed.Rows.Count > 0)
                {
                    retObj.JsonDataTable = ABConvert.DataTableToJSon(failed);
                    retObj.ReturnCode = APIReturnCode.Error;
                    // As with e-way bills, the message holds only the first failed row, while the
                    // JSON holds all of them.
                    retObj.Message = ABConvert.ToString(failed.Rows[0]["bill_no"]) + "  " + ABConvert.ToString(failed.Rows[0]["response"]);
                    return retObj;
                }

                retObj = ABGSPIntegrationService.TaxPro.EInvoice.GenerateEInvoice(extObject, userGstin, ServerStatic.GetCompanyBasicSetup(extObject).company_name, uploadMain, 0, ServerStatic.GetCompanyBasicSetup(extObject).address.email, "", "", vType);
                APIReturnCode returnCode = retObj.ReturnCode;

                return retObj;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Generates e-invoices from JSON given by the caller, using the caller's own GSTIN,
        /// company name, mail address and credentials instead of extended data. It returns the
        /// per-bill responses as a table.
        /// </summary>
        public ABServiceRetObject GSPGenerateEInvoiceForLANRERIA(string user_gstin, string company_name, string json, string mail_to, string lanreria_einv_user_name, string lanreria_einv_password)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // The GSTIN is checked first, outside the try block; anything but OK ends the call
            // with that result, and the OK message is kept to be appended at the end.
            retObj = FABDataService.ReturnFromIntegration(TaxPro.EInvoice.GSTNAllowedForEInvoice(user_gstin));
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            var is_all_supported = retObj.Message;

            try
            {
                // If the JSON does not deserialise to the list, the as-cast yields null and that
                // null is passed on to the upload.
                List<Integration.GSPIntegrationService.TaxPro.EInvoice.UploadMain> uploadMain = ABConvert.JsonToClass(typeof(List<Integration.GSPIntegrationService.TaxPro.EInvoice.UploadMain>), json) as List<Integration.GSPIntegrationService.TaxPro.EInvoice.UploadMain>;

                // Null extended data, 1 and the caller's credentials are passed here, where the
                // company-based flow passes 0 and empty credentials.
                retObj = ABGSPIntegrationService.TaxPro.EInvoice.GenerateEInvoice(null, user_gstin, company_name, uploadMain, 1, mail_to, lanreria_einv_user_name, lanreria_einv_password, default(AbMenuMaster));

                if (null == retObj || retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }

                // The upload's message is expected to be a JSON list of responses; if it does not
                // parse, the upload result is returned unchanged.
                List<EWayResponse> ewayResponse = ABConvert.JsonToClass(typeof(List<EWayResponse>), retObj.Message) as List<EWayResponse>;
                if (null == ewayResponse)
                {
                    return retObj;
                }

                // The table is named for failures but gets one row for every response, whatever
                // the outcome.
                DataTable dtFailed = new DataTable();
                dtFailed.Columns.Add("bill_no");
                dtFailed.Columns.Add("eway_bill_no");
                dtFailed.Columns.Add("response");

                foreach (EWayResponse eResp in ewayResponse)
                {
                    DataRow dr = dtFailed.NewRow();
                    dr["bill_no"] = eResp.bill_no;
                    dr["eway_bill_no"] = eResp.eway_bill_no;
                    dr["response"] = eResp.response;
                    dtFailed.Rows.Add(dr);
                }

                // The GSTIN check's message is appended after the response JSON already held in
                // Message.
                retObj.Message += is_all_supported;
                retObj.JsonDataTable = ABConvert.DataTableToJSon(dtFailed);
                return retObj;

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
            }

        }

        public ABServiceRetObject GSPUpdateEInvoiceInfo(string bill_ids)
        {
            if (bill_ids == null || string.IsNullOrWhiteSpace(bill_ids))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "InvalidData: bill_ids");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
                if (null == extObject)
                    return retObj;

                // Refreshes stored e-invoice details for the bills with the ids as given, with
                // null for the table argument and empty credential strings.
                retObj = ABGSPIntegrationService.TaxPro.EInvoice.UpdateEInvoiceInfo(extObject, bill_ids, null, "", "");
                return retObj;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
            }

        }

        public ABServiceRetObject GSPCancelEInvoice(string bill_ids, string CancelReason)
        {
            if (bill_ids == null || string.IsNullOrWhiteSpace(bill_ids))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "InvalidData: bill_ids");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
                if (null == extObject)
                    return retObj;

                // The cancel reason is passed before the bill ids, with null for the table
                // argument and empty credential strings.
                retObj = ABGSPIntegrationService.TaxPro.EInvoice.CancelEInvoice(extObject, CancelReason, bill_ids, null, "", "");
                return retObj;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Looks up coordinates for a pin code through GoogleIntegration and maps the integration
        /// result to a service result; no extended data is needed.
        /// </summary>
        public ABServiceRetObject GetCoodinates(string pin_code)
        {
            if (string.IsNullOrWhiteSpace(pin_code))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : pin_code");
            }
            try
            {
                return FABDataService.ReturnFromIntegration(Integration.GoogleIntegration.GetCoodinates(pin_code));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "GetCoodinates " + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Looks up a GSTIN through the GSP under the caller's extended data; a blank number is
        /// rejected before that.
        /// </summary>
        public ABServiceRetObject SearchTaxPayer(string gst_no)
        {
            if (string.IsNullOrWhiteSpace(gst_no))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : gst_no");
            }
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
                if (null == extObject)
                    return retObj;

                return ABGSPIntegrationService.TaxPro.SearchTaxPayer(extObject, gst_no);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "SearchTaxPayer " + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Builds the GSTR-1 JSON for a GSTIN and date range; gt, cur_gt and use_iff go to the
        /// builder unchanged. A blank GSTIN returns Error rather than InvalidInput.
        /// </summary>
        public ABServiceRetObject ValidateGSTR1Data(string gstin, string from_date, string to_date, double gt, double cur_gt, bool use_iff)
        {
            if (string.IsNullOrWhiteSpace(gstin))
            {
                return new ABServiceRetObject(APIReturnCode.Error, "GSTIN cannot be blank");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
            if (null == extObject)
                return retObj;

            retObj = ABGSPIntegrationService.TaxPro.GSTR1.GetGSTR1Json(extObject, gstin, from_date, to_date, gt, cur_gt, use_iff);
            // Any null or non-OK result is replaced by "No data available", so the builder's own
            // message does not reach the caller.
            if (null == retObj || retObj.ReturnCode != APIReturnCode.OK)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "No data available");
            }

            return retObj;
        }

        /// <summary>
        /// Builds the GSTR-4 JSON for a GSTIN and date range. As with GSTR-1, there is no try/catch
        /// and any non-OK result becomes "No data available".
        /// </summary>
        public ABServiceRetObject ValidateGSTR4Data(string gstin, string from_date, string to_date)
        {
            if (string.IsNullOrWhiteSpace(gstin))
            {
                return new ABServiceRetObject(APIReturnCode.Error, "GSTIN cannot be blank");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
            if (null == extObject)
                return retObj;

            retObj = ABGSPIntegrationService.TaxPro.GSTR4.GetGSTR4Json(extObject, gstin, from_date, to_date);
            if (null == retObj || retObj.ReturnCode != APIReturnCode.OK)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "No data available");
            }

            return retObj;
        }

        /// <summary>
        /// Posts the company's bills in a date range to Zoho for the given organisation and token.
        /// Both dates are parsed with ABConvert.ToDateTimeFromString before the Zoho helper is
        /// called.
        /// </summary>
        public ABServiceRetObject PostZohoBills(string from_date, string to_date, string organization_id, string auth_token)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extObject = APIExtendedData.GetExtendedData(retObj);
                if (null == extObject)
                    return retObj;

                ABOtherCompanyInteration.Zoho zcs = new ABOtherCompanyInteration.Zoho();

                DateTime fromDt = ABConvert.ToDateTimeFromString(from_date);
                DateTime toDt = ABConvert.ToDateTimeFromString(to_date);
                return zcs.PostBills(extObject, fromDt, toDt, organization_id, auth_token);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "PostZohoBills " + Environment.NewLine + ex.Message.ToString());
            }

        }

    }
}
