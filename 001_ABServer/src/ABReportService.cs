/*
 * Exposes report operations as a service, mostly as thin entry points over FABReportService, the
 * TaxPro GST integration classes and DataAccess. Most public methods first resolve the caller's
 * context with APIExtendedData.GetExtendedData and return the prepared GeneralError object when
 * that yields null. Save and delete operations collect SetDataInfo commands, with any needed
 * delete queued ahead of its insert, and submit them in one DataAccess.SetData call. Print methods
 * load report data into a DataSet of named tables and render it with a DevExpress XtraReport to a
 * PDF whose bytes are returned, or send one file per party or employee. Grid-based exports share
 * static form and grid fields on FABReportService, so they run under one lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;


namespace ABServer
{
    public class ABReportService : IABReportService
    {
        /// <summary>
        /// Serialises every method that assigns and disposes FABReportService's static form, grid
        /// and sheet-name fields. These fields are shared by all requests, so two exports running
        /// at once would otherwise overwrite or dispose each other's controls mid-print.
        /// </summary>
        private static readonly object reportFormLock = new object();

        /// <summary>
        /// Delegates straight to FABReportService with the dates as given; no context lookup or
        /// input check happens at this level.
        /// </summary>
        public ABServiceRetObject DownloadFTAVATAuditFile(string from_date, string to_date)
        {
            return FABReportService.DownloadFTAVATAuditFile(from_date, to_date);
        }


        /// <summary>
        /// The filter object goes to the Middle East VAT return builder unchanged, with no context
        /// lookup here.
        /// </summary>
        public ABServiceRetObject GetVATReturn_MiddleEastJson(AbIReportFilter filter_data)
        {
            return FABReportService.GetVATReturn_MiddleEastJson(filter_data);
        }

        /// <summary>
        /// The context is obtained inline from a throwaway GeneralError object and handed to the
        /// GSTR1 JSON builder together with the turnover values gt and cur_gt and the use_iff
        /// switch.
        /// </summary>
        public ABServiceRetObject GetGSTR1Json(string gstin, string from_date, string to_date, double gt, double cur_gt, bool use_iff)
        {
            return ABGSPIntegrationService.TaxPro.GSTR1.GetGSTR1Json(APIExtendedData.GetExtendedData(new ABServiceRetObject(APIReturnCode.GeneralError, "Error"), false, ""), gstin, from_date, to_date, gt, cur_gt, use_iff);
        }

        /// <summary>
        /// Same pattern as GSTR1: the context is resolved inline and the GSTIN and period go to the
        /// GSTR4 JSON builder.
        /// </summary>
        public ABServiceRetObject GetGSTR4Json(string gstin, string from_date, string to_date)
        {
            return ABGSPIntegrationService.TaxPro.GSTR4.GetGSTR4Json(APIExtendedData.GetExtendedData(new ABServiceRetObject(APIReturnCode.GeneralError, "Error"), false, ""), gstin, from_date, to_date);
        }

        /// <summary>
        /// Fetches GSTR3B data and attaches a download file name derived from the period end and
        /// the GSTIN.
        /// </summary>
        public ABServiceRetObject GetGSTR3BJson(string gstin, string from_date, string to_date)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            // GetData replaces retObject entirely; any code other than Success is returned as is,
            // before a file name is attached.
            retObject = ABGSPIntegrationService.TaxPro.GSTR3B.GetData(APIExtendedData.GetExtendedData(retObject, false, ""), gstin, from_date, to_date);
            if (retObject.ReturnCode != APIReturnCode.Success)
            {
                return retObject;
            }
            // The file name is built from the period end: four-digit year, two-digit month, then
            // the GSTIN with apostrophes removed. A period ending in month 3 of year Y for GSTIN G
            // gives "Y03_GSTR3B_G.json".
            DateTime period_to = ABConvert.ToDateTimeFromString(to_date);
            string file_name = string.Empty;
            file_name = file_name + period_to.Year.ToString() + period_to.Month.ToString("D2") + "_";
            file_name = file_name + "GSTR3B_" + gstin.Replace("'", "") + ".json";
            // The name travels back in IDValue while the GST data itself stays in the fields
            // GetData filled.
            retObject.IDValue = file_name;
            return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
        }

        /// <summary>
        /// Returns the stored custom report definitions for one report type.
        /// </summary>
        public ABServiceRetObject DisplayCustomReport(int report_type)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }
                // The whole list of definitions is serialised into JsonDataTable; an exception
                // anywhere, the lookup included, is logged and returned as a GeneralError naming
                // this API.
                List<ABCustomReportInfo> data = FABReportService.DisplayCustomReport(extended_data, report_type);
                retObject.JsonDataTable = ABConvert.ClassToJson(data);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: DisplayCustomReport" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Validates a custom report definition, then replaces the stored one in a single SetData
        /// batch: delete of the old definition, the new definition, optional filters, and an
        /// optional print view with its visible columns.
        /// </summary>
        public ABServiceRetObject SaveCustomReport(ABCustomReportInfo info)
        {
            // Input errors return before any context lookup or database work, so a rejected
            // definition leaves everything stored untouched.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Invalid Input: info");
            }
            // Only report types accepted by IsCustomReport can be stored this way; the check runs
            // before any clause conversion.
            if (!ABGeneral.ABConvertBusiness.IsCustomReport(info.report_type))
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Invalid Input: info.report_type: " + info.report_type);
            }
            if (string.IsNullOrWhiteSpace(info.name))
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Invalid Input: name cannot be blank");
            }
            // The clauses are converted with StringToUnicode before validation, so the keyword
            // checks below and the stored text both see the converted form.
            info.select_clause = ABConvert.StringToUnicode(info.select_clause);
            info.group_by_clause = ABConvert.StringToUnicode(info.group_by_clause);
            info.where_clause = ABConvert.StringToUnicode(info.where_clause);
            info.having_clause = ABConvert.StringToUnicode(info.having_clause);
            info.order_by_clause = ABConvert.StringToUnicode(info.order_by_clause);
            // Select is the only required clause; a blank where, group by, having or order by
            // clause is stored as given.
            if (string.IsNullOrWhiteSpace(info.select_clause))
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Select Clause is empty");
            }
            // Each optional clause must contain its own keyword followed by a space, compared in
            // upper case. "group by a.x" passes, while "a.x" alone is rejected with this message.
            // The where clause has no keyword check.
            if (!string.IsNullOrWhiteSpace(info.group_by_clause) && !info.group_by_clause.ToUpper().Contains("GROUP BY "))
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Group By clause should contain 'Group By' word ");
            }
            if (!string.IsNullOrWhiteSpace(info.having_clause) && !info.having_clause.ToUpper().Contains("HAVING "))
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Having clause should contain 'Having' word ");
            }
            if (!string.IsNullOrWhiteSpace(info.order_by_clause) && !info.order_by_clause.ToUpper().Contains("ORDER BY "))
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Order By clause should contain 'Order By' word ");
            }
            // A blank primary table alias is rejected; the alias is stored as its own parameter of
            // the definition.
            if (string.IsNullOrWhiteSpace(info.primary_table_alias))
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Primary Table Alias is empty");
            }

            // From here on, failures are logged and returned as a GeneralError that names this API
            // and carries the exception message.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                // The delete keyed by enterprise, company and report type is queued first, so the
                // new definition replaces whatever was stored under that key instead of sitting
                // beside it.
                List<SetDataInfo> lstSetData = new List<SetDataInfo>();
                //delete 
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteCustomReports,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                        new QueryParamML(ParamTypeML.Int, info.report_type.GetHashCode())
                        ));
                //save
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveCustomReports,
                                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                //system fields
                                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                //parameters
                                                new QueryParamML(ParamTypeML.Int, info.report_type.GetHashCode()),
                                                new QueryParamML(ParamTypeML.String, info.name, 100),
                                                new QueryParamML(ParamTypeML.Int, info.module.GetHashCode()),
                                                new QueryParamML(ParamTypeML.String, info.select_clause.Replace("u000a", "\n")),
                                                new QueryParamML(ParamTypeML.String, info.where_clause.Replace("u000a", "\n")),
                                                new QueryParamML(ParamTypeML.String, info.group_by_clause.Replace("u000a", "\n")),
                                                new QueryParamML(ParamTypeML.String, info.having_clause.Replace("u000a", "\n")),
                                                new QueryParamML(ParamTypeML.String, info.order_by_clause.Replace("u000a", "\n")),
                                                new QueryParamML(ParamTypeML.String, info.primary_table_alias),
                                                new QueryParamML(ParamTypeML.Int, info.view_type.GetHashCode())

                                                ));

                // Filter commands are added to the same batch by SaveReportFilter, so they are
                // written in the same SetData call as the definition; with no filters, none are
                // queued.
                if (info.filter_list != null && info.filter_list.Count > 0)
                {
                    FABReportService.SaveReportFilter(extended_data, info.report_type, info.filter_list, lstSetData);
                }

                // A print view is stored only when it has at least one column. An id that ToGuid
                // reads as a real GUID is kept; one that yields Guid.Empty gets a new GUID.
                if (info.view != null && info.view.column_detail != null && info.view.column_detail.Count > 0)
                {
                    if (ABConvert.ToGuid(info.view.id) != Guid.Empty)
                    {
                        // The old view rows are deleted only when the id is among this report
                        // type's views and is not flagged is_alignbook_view; otherwise no delete
                        // is queued and the save below still uses the supplied id.
                        Dictionary<string, AbIReportView> all_views = FABReportViews.GetViewList(extended_data, info.report_type);
                        if (all_views.ContainsKey(info.view.id) && all_views[info.view.id].is_alignbook_view == false)
                        {
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteUserReportView,
                                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                    new QueryParamML(ParamTypeML.Int, info.report_type.GetHashCode()),
                                    new QueryParamML(ParamTypeML.Guid, info.view.id)
                                    ));
                        }
                    }
                    else
                    {
                        info.view.id = Guid.NewGuid().ToString();
                    }
                    // The view row is queued before its columns, and each column row repeats the
                    // view id and view name, which ties the columns to this view.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserReportView,
                            new QueryParamML(ParamTypeML.Guid, info.view.id),
                            //system fields
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            //primary key
                            new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                            //parameters
                            new QueryParamML(ParamTypeML.String, info.view.name, 50),
                            new QueryParamML(ParamTypeML.String, info.view.title, 50),
                            new QueryParamML(ParamTypeML.Int, info.view.print_company_name.GetHashCode()),
                            new QueryParamML(ParamTypeML.Int, info.view.print_date_time),
                            new QueryParamML(ParamTypeML.Int, info.view.print_user_name),
                            new QueryParamML(ParamTypeML.Int, info.view.print_page_no),
                            new QueryParamML(ParamTypeML.Int, info.report_type.GetHashCode()),

                            new QueryParamML(ParamTypeML.Int, 0),
                            new QueryParamML(ParamTypeML.Int, (int)AbReportViewType.Print)

                            ));
                    // Hidden columns (visible 0) are not stored at all. A width of 0 is saved as
                    // 100, so a column sent with width 0 comes back 100 wide; other widths are
                    // kept.
                    foreach (AbIReportColumn col in info.view.column_detail)
                    {
                        if (col.visible == 0)
                        {
                            continue;
                        }

                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserReportColumn,
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                //system fields
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                //primary key
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                new QueryParamML(ParamTypeML.Int, info.report_type.GetHashCode()),
                                new QueryParamML(ParamTypeML.String, info.view.name, 50),
                                new QueryParamML(ParamTypeML.String, col.name, 50),
                                //parameters
                                new QueryParamML(ParamTypeML.String, col.band_caption, 50),
                                new QueryParamML(ParamTypeML.String, col.caption, 50),
                                new QueryParamML(ParamTypeML.Int, col.sequence),
                                new QueryParamML(ParamTypeML.Int, col.width == 0 ? 100 : col.width),
                                new QueryParamML(ParamTypeML.Int, col.total_type),
                                new QueryParamML(ParamTypeML.Int, col.group_index),
                                new QueryParamML(ParamTypeML.Int, col.wrap),
                                new QueryParamML(ParamTypeML.Int, col.sort_index),
                                new QueryParamML(ParamTypeML.Guid, info.view.id),
                                new QueryParamML(ParamTypeML.Int, (int)AbReportViewType.Print),
                                new QueryParamML(ParamTypeML.Int, col.visible),
                                new QueryParamML(ParamTypeML.Int, col.decimal_digit),
                                new QueryParamML(ParamTypeML.Int, (int)col.column_type),
                                new QueryParamML(ParamTypeML.Int, col.merge ? 1 : 0),
                                new QueryParamML(ParamTypeML.String, col.merge_on, 50),
                                new QueryParamML(ParamTypeML.Int, (int)col.specific_column),
                                new QueryParamML(ParamTypeML.Int, col.sort_descending ? 1 : 0)
                                ));
                    }
                }

                // All commands go to SetData in the order they were queued: definition delete,
                // definition, filters, view delete, view, columns.
                retObject = DataAccess.SetData(extended_data, lstSetData);

                if (retObject.ReturnCode == APIReturnCode.Success)
                {
                    // ResetReportFilter runs only when the batch succeeds, so a failed save leaves
                    // the report type's filter data as it was.
                    ServerLocalStaticData.ResetReportFilter(extended_data, info.report_type);
                }

                return retObject;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: SaveCustomReport" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Requests an OTP for GSTR1 filing for the given GSTIN through the TaxPro integration once
        /// the caller's context resolves.
        /// </summary>
        public ABServiceRetObject GenerateOTPGSTR1(string gstin)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
            if (extended_data == null)
            {
                return retObject;
            }
            return ABGSPIntegrationService.TaxPro.GSTR1.GenerateOTPGSTR1(extended_data, gstin, "");
        }

        /// <summary>
        /// Same as the GSTR1 OTP request, for GSTR2B.
        /// </summary>
        public ABServiceRetObject GenerateOTPGSTR2B(string gstin)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
            if (extended_data == null)
            {
                return retObject;
            }
            return ABGSPIntegrationService.TaxPro.GSTR2B.GenerateOTPGSTR2B(extended_data, gstin, "");
        }

        /// <summary>
        /// Uploads GSTR1 for the GSTIN and period with the caller's OTP, passing turnover values gt
        /// and cur_gt and use_iff through to the integration.
        /// </summary>
        public ABServiceRetObject UploadGSTR1(string gstin, string from_date, string to_date, double gt, double cur_gt, string otp, bool use_iff)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
            if (extended_data == null)
            {
                return retObject;
            }
            return ABGSPIntegrationService.TaxPro.GSTR1.UploadGSTR1(extended_data, gstin, from_date, to_date, gt, cur_gt, otp, "", "", use_iff);
        }

        /// <summary>
        /// Uploads GSTR4 for the GSTIN and period with the caller's OTP once the context resolves.
        /// </summary>
        public ABServiceRetObject UploadGSTR4(string gstin, string from_date, string to_date, string otp)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
            if (extended_data == null)
            {
                return retObject;
            }
            return ABGSPIntegrationService.TaxPro.GSTR4.UploadGSTR4(extended_data, gstin, from_date, to_date, otp, "", "");
        }

        /// <summary>
        /// A null, empty or whitespace voucher id list is rejected as "No Bill Selected"; otherwise
        /// the string goes to the e-invoice JSON builder unchanged, with no context lookup here.
        /// </summary>
        public ABServiceRetObject DownloadEInvoiceJson(string voucher_ids)
        {
            if (string.IsNullOrWhiteSpace(voucher_ids))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : No Bill Selected");
            }
            return ABGSPIntegrationService.TaxPro.EInvoice.DownloadEInvoiceJson(voucher_ids);
        }

        /// <summary>
        /// Same check as the e-invoice download: a blank list is rejected, any other string goes to
        /// the e-way bill JSON builder as is.
        /// </summary>
        public ABServiceRetObject DownloadEWayBillJson(string voucher_ids)
        {
            if (string.IsNullOrWhiteSpace(voucher_ids))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : No Bill Selected");
            }
            return ABGSPIntegrationService.TaxPro.EWay.DownloadEWayBillJson(voucher_ids);
        }

        /// <summary>
        /// Builds no filter of its own; once the context resolves, the voucher list query is left
        /// entirely to FABReportService.
        /// </summary>
        public ABServiceRetObject GetVoucerListForFilter(AbMenuMaster report_type, AbIReportFilter filter_data)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
            if (extended_data == null)
            {
                return retObject;
            }
            return FABReportService.GetVoucerListForFilter(extended_data, report_type, filter_data);
        }

        /// <summary>
        /// Runs a report by its numeric type, subject to the maintenance switch below.
        /// </summary>
        public ABServiceRetObject GetReportData(int report_type, AbIReportFilter filter_data)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
            if (extended_data == null)
            {
                return retObject;
            }

            // The int is cast straight to AbMenuMaster for the comparisons; the original int is
            // what gets passed on to FABReportService.
            AbMenuMaster menu = (AbMenuMaster)report_type;
            // When StopAdvanceOperation reports advanced report operations as stopped, only the
            // report types named here and those in the ledger balance, receivables and payables
            // groups (per IsGroupReport) still run. Any other type gets the maintenance message.
            // When the switch is off, every type goes through.
            if (FABDataService.StopAdvanceOperation(AdvanceOperationType.Reports)
                && !ABConvertBusiness.IsGroupReport(menu, AbMenuMaster.RPT_LEDGER_BALANCE)
                && menu != AbMenuMaster.RPT_PARTY_LEDGER_DETAIL
                && menu != AbMenuMaster.RPT_PARTY_LEDGER
                && menu != AbMenuMaster.RPT_CUSTOMER_STATEMENT
                && menu != AbMenuMaster.RPT_VENDOR_STATEMENT
                && menu != AbMenuMaster.RPT_BALANCE_SHEET
                && menu != AbMenuMaster.RPT_PROFIT_AND_LOSS
                && !ABConvertBusiness.IsGroupReport(menu, AbMenuMaster.RPT_RECEIVABLES)
                && !ABConvertBusiness.IsGroupReport(menu, AbMenuMaster.RPT_PAYABLES)
                && menu != AbMenuMaster.RPT_ITEMLEDGER
                && menu != AbMenuMaster.RPT_ITEM_INVOICE_DETAIL_BY_PARTY
                && menu != AbMenuMaster.RPT_ITEM_INVOICE_SUMMARY_BY_PARTY
                && menu != AbMenuMaster.RPT_ITEM_PO_DETAIL_BY_PARTY
                && menu != AbMenuMaster.RPT_ITEM_PO_SUMMARY_BY_PARTY
                && menu != AbMenuMaster.RPT_SALES_BY_ITEM
                && menu != AbMenuMaster.RPT_SALES_REGISTER
                && menu != AbMenuMaster.RPT_SALES_ORDER_REGISTER
                && menu != AbMenuMaster.RPT_PURCHASE_ORDER_REGISTER
                && menu != AbMenuMaster.RPT_SALES_ORDER_PENDING_LIST
                && menu != AbMenuMaster.RPT_PURCHASE_ORDER_PENDING_LIST
                && menu != AbMenuMaster.RPT_SALES_ORDER_PENDING_SUMMARY
                && menu != AbMenuMaster.RPT_PURCHASE_ORDER_PENDING_SUMMARY
                && menu != AbMenuMaster.RPT_STOCK_REGISTER
                && menu != AbMenuMaster.RPT_ITEM_ORDER_DETAIL
                && menu != AbMenuMaster.RPT_SALES_ORDER_SUMMARY
                && menu != AbMenuMaster.RPT_PURCHASE_ORDER_SUMMARY
                && menu != AbMenuMaster.RPT_SALES_BY_PARTY
                && menu != AbMenuMaster.RPT_PURCHASE_BY_PARTY
                && menu != AbMenuMaster.RPT_DAY_BOOK
                && menu != AbMenuMaster.RPT_CASH_BOOK
                && menu != AbMenuMaster.RPT_SALES_RETURN_REGISTER
                && menu != AbMenuMaster.RPT_PURCHASE_BY_ITEM
                && menu != AbMenuMaster.RPT_RECEIPT_REGISTER
                && menu != AbMenuMaster.RPT_EXPENSE_REGISTER
                && menu != AbMenuMaster.RPT_BANK_BOOK
                && menu != AbMenuMaster.RPT_STOCK_VALUATION
                && menu != AbMenuMaster.RPT_TRIAL_BALANCE
                && menu != AbMenuMaster.RPT_INVOICE_AGEING
                && menu != AbMenuMaster.RPT_CASH_FLOW
                && menu != AbMenuMaster.RPT_BILL_AGEING
                && menu != AbMenuMaster.RPT_PURCHASE_REGISTER
                && menu != AbMenuMaster.RPT_ITEM_MOVEMENT
                && menu != AbMenuMaster.RPT_STOCK_AGEING
                && menu != AbMenuMaster.RPT_SALES_SUMMARY
                && menu != AbMenuMaster.RPT_STOCK_TRANSFER_REGISTER
                && menu != AbMenuMaster.RPT_PURCHASE_SUMMARY
                && menu != AbMenuMaster.RPT_GSTR1_Dashboard)
            {
                return new ABServiceRetObject(APIReturnCode.GeneralError, "Report under maintenance, will come back soon");
            }

            return FABReportService.GetReportData(extended_data, report_type, filter_data, false);
        }

        /// <summary>
        /// Builds an AbIReportFilter from flat mobile parameters for a fixed set of report types,
        /// runs the report, and reshapes the rental booking result for mobile.
        /// </summary>
        public ABServiceRetObject GetMobileReportData(AbMenuMaster report_type,
                                                             string from_date,
                                                             string to_date,
                                                             string location_id,
                                                             string party_id,
                                                             string item_id,
                                                             string ledger_id,
                                                             int month,
                                                             int year
                                                             )
        {
            // Each date and id must be non-null, but an empty string passes these checks; only
            // some report types below demand a non-blank id.
            if (from_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : from_date");
            }
            if (to_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : to_date");
            }
            if (location_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : location_id");
            }
            if (party_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : party_id");
            }
            if (item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : item_id");
            }
            if (ledger_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : ledger_id");
            }
            // Only report types whose workflow type is ReportsOtherOptions are accepted; all
            // others are refused before any filter is built.
            if (ABConvertBusiness.ToWorkFlowType(report_type.GetHashCode()) != AbMenuWorkFlowType.ReportsOtherOptions)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : report_type");
            }

            // The four id lists pass through getStringwithQuote before they go into filter values,
            // so the filters receive that method's output rather than the raw text.
            location_id = FABReportService.getStringwithQuote(location_id);
            party_id = FABReportService.getStringwithQuote(party_id);
            item_id = FABReportService.getStringwithQuote(item_id);
            ledger_id = FABReportService.getStringwithQuote(ledger_id);

            // A report type that passes the workflow check but has no case in the switch runs with
            // this new, unfilled filter.
            AbIReportFilter filter_data = new AbIReportFilter();
            switch (report_type)
            {
                case AbMenuMaster.RPT_Stock_Summary_AE:
                    {
                        filter_data.period_from.value = from_date;
                        filter_data.period_to.value = to_date;
                    }
                    break;
                // Ledger balance sets chk_misc_1 and skip_zero to "1", while the balance sheet
                // below sets skip_zero to "1" but chk_misc_1 to "0".
                case AbMenuMaster.RPT_LEDGER_BALANCE:
                    {
                        filter_data.period_from.value = from_date;
                        filter_data.period_to.value = to_date;
                        filter_data.chk_misc_1.value = "1";
                        filter_data.skip_zero.value = "1";
                        filter_data.location.value = location_id;
                    }
                    break;
                case AbMenuMaster.RPT_BALANCE_SHEET:
                    {
                        filter_data.period_from.value = from_date;
                        filter_data.period_to.value = to_date;
                        filter_data.location.value = location_id;
                        filter_data.skip_zero.value = "1";
                        filter_data.chk_misc_1.value = "0";
                    }
                    break;
                case AbMenuMaster.RPT_PARTY_LEDGER_DETAIL:
                // Both party ledger variants share one filter: period, location, party ledger from
                // ledger_id and party from party_id, with skip_zero on.
                case AbMenuMaster.RPT_PARTY_LEDGER:
                    {
                        filter_data.period_from.value = from_date;
                        filter_data.period_to.value = to_date;
                        filter_data.location.value = location_id;
                        filter_data.party_ledger.value = ledger_id;
                        filter_data.party.value = party_id;
                        filter_data.skip_zero.value = "1";
                    }
                    break;
                case AbMenuMaster.RPT_ITEMLEDGER:
                    {

                        // The item ledger case requires ledger_id, not item_id, and fills the
                        // ledger filter from it.
                        if (string.IsNullOrWhiteSpace(ledger_id))
                        {
                            return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : Ledger ID");
                        }

                        filter_data.period_from.value = from_date;
                        filter_data.period_to.value = to_date;
                        filter_data.location.value = location_id;
                        filter_data.ledger.value = ledger_id;
                    }
                    break;
                case AbMenuMaster.RPT_SALES_BY_ITEM:
                    {

                        // Sales by item requires a non-blank item id; the warehouse filter is
                        // explicitly set empty.
                        if (string.IsNullOrWhiteSpace(item_id))
                        {
                            return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : Item ID");
                        }

                        filter_data.period_from.value = from_date;
                        filter_data.period_to.value = to_date;
                        filter_data.location.value = location_id;
                        filter_data.warehouse.value = "";
                        filter_data.item.value = item_id;
                    }
                    break;
                case AbMenuMaster.RPT_ITEM_INVOICE_DETAIL_BY_PARTY:
                case AbMenuMaster.RPT_ITEM_PO_DETAIL_BY_PARTY:
                    {

                        // Party detail reports require a party id, and the party ledger filter is
                        // filled from ledger_id as well.
                        if (string.IsNullOrWhiteSpace(party_id))
                        {
                            return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : Party ID");
                        }

                        filter_data.period_from.value = from_date;
                        filter_data.period_to.value = to_date;
                        filter_data.location.value = location_id;
                        filter_data.party_ledger.value = ledger_id;
                        filter_data.party.value = party_id;
                    }
                    break;
                case AbMenuMaster.RPT_SALES_ORDER_PENDING_LIST:
                case AbMenuMaster.RPT_PURCHASE_ORDER_PENDING_LIST:
                    {
                        // Pending lists take only the end date, so period_from stays unset for
                        // them.
                        filter_data.period_to.value = to_date;
                        filter_data.location.value = location_id;
                        filter_data.party.value = party_id;
                    }
                    break;
                case AbMenuMaster.RPT_STOCK_REGISTER:
                case AbMenuMaster.RPT_ITEM_ORDER_DETAIL:
                    {
                        filter_data.period_from.value = from_date;
                        filter_data.period_to.value = to_date;
                        filter_data.location.value = location_id;
                        filter_data.party.value = party_id;
                        filter_data.item.value = item_id;
                        // Stock register and item order detail are limited to approved documents
                        // by putting the Approved status number, as text, in the approval filter.
                        filter_data.approval_status.value = ((int)AbApprovalStatus.Approved).ToString();
                    }
                    break;
                case AbMenuMaster.Rental_Item_Booking_Detail_Report:
                    {
                        // The rental report ignores from_date and to_date and builds the month
                        // from year and month: its first day and ToMonthEndDate. month must be 1
                        // to 12 for DateTime's constructor; month 2 of year Y covers the first of
                        // February to that month's end.
                        filter_data.period_from.value = ABConvert.ToDateTimeString(new DateTime(year, month, 1));
                        filter_data.period_to.value = ABConvert.ToDateTimeString(ABConvert.ToMonthEndDate(year, month));
                        filter_data.location.value = location_id;
                    }
                    break;
            }

            // The context is resolved only after the filter is built, so input errors above are
            // reported even when no context is available.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
            if (extended_data == null)
            {
                return retObject;
            }

            retObject = FABReportService.GetReportData(extended_data, report_type.GetHashCode(), filter_data, false);
            // Only the rental booking result passes through the mobile dataset modifier; every
            // other report returns as FABReportService produced it.
            if (report_type == AbMenuMaster.Rental_Item_Booking_Detail_Report)
            {
                retObject = FABReportModifyDataset.ModifyDatasetRentalItemBookingRegisterForMobile(retObject);
            }
            return retObject;
        }

        /// <summary>
        /// The int is cast to AbMenuMaster and its filter definition is fetched without a context
        /// lookup.
        /// </summary>
        public ABServiceRetObject GetReportFilter(int report_type)
        {
            return FABReportService.GetReportFilter((AbMenuMaster)report_type);
        }

        /// <summary>
        /// Produces the bank stock statement. In NoEmail mode it returns the report data only;
        /// otherwise it renders the data with the stored print format to a PDF and an Excel copy
        /// and returns the PDF bytes.
        /// </summary>
        public ABServiceRetObject GetStockStatementForBank(string from_date,
                                                                 string to_date,
                                                                  string view_id,
                                                                 PrintOption action)
        {
            // Null dates or view id are refused; empty strings pass on to the report query.
            if (from_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : from_date");
            }
            if (to_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : to_date");
            }
            if (view_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : view_id");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                string print_info = string.Empty;
                // The print format is needed only for rendering, so NoEmail skips the lookup. A
                // failed lookup returns its own result, and its JsonDataTableExtn is later given
                // to XtraReport.FromFile as the layout.
                if (action != PrintOption.NoEmail)
                {
                    AbMenuMaster report_type = AbMenuMaster.RPT_Stock_Statement_Bank;
                    ABServiceRetObject retFormat = FABUtilityService.GetPrintFormatDetailNew(report_type.GetHashCode(), "", view_id, false);
                    if (retFormat.ReturnCode != APIReturnCode.Success)
                    {
                        return retFormat;
                    }
                    print_info = retFormat.JsonDataTableExtn;
                }

                AbIReportFilter filter_data = new AbIReportFilter();
                // Month and year are marked applicable while the dates go into period_from and
                // period_to; the month and year values are not set here.
                filter_data.month.applicable = true;
                filter_data.period_from.value = from_date;
                filter_data.year.applicable = true;
                filter_data.period_to.value = to_date;

                if (action == PrintOption.NoEmail)
                {
                    // In NoEmail mode the end date is replaced by a fixed early date before the
                    // query, and the data is then returned without any rendering.
                    filter_data.period_to.value = ABConvert.ToDateTimeString(new DateTime(1980, 1, 1));
                }

                retObject = FABReportService.GetReportData(extended_data, (int)AbMenuMaster.RPT_Stock_Statement_Bank, filter_data, false);

                if (retObject.ReturnCode != APIReturnCode.Success)
                {
                    return retObject;
                }

                if (action == PrintOption.NoEmail)
                {
                    return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
                }

                // Offline mode returns the table as an object, online as JSON that is parsed back;
                // an empty result stops before any file is written.
                DataTable dtx = offlineparameters.offlinemode ? retObject.objDataTable : ABConvert.JsonToDataTable(retObject.JsonDataTable);

                if (dtx == null || dtx.Rows.Count <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.NRA, "Data does not exist with given criteria");
                }

                // The two extension tables are optional; each one present is renamed Customer or
                // Vendor before it is added for the layout.
                var dsRef1 = ABConvert.JsonToDataTable(retObject.JsonDataTableExtn);
                var dsRef2 = ABConvert.JsonToDataTable(retObject.JsonDataTableExtn2);

                // The period label reads month and year from the same filter object after
                // GetReportData has run with it; month 4 and year Y give GetMonthName(4, true)
                // followed by "-Y".
                string period = ABConvert.GetMonthName(ABConvert.ToInt32(filter_data.month.value), true) + "-" + ABConvert.ToInt32(filter_data.year.value);

                DevExpress.XtraReports.UI.XtraReport report = DevExpress.XtraReports.UI.XtraReport.FromFile(print_info, true);
                System.Data.DataSet ds = new System.Data.DataSet();
                // Copies are added because a DataTable can belong to only one DataSet, and the
                // tables taken from the result may already belong to another.
                ds.Tables.Add(dtx.Copy());
                if (dsRef1 != null)
                {
                    dsRef1.TableName = "Customer";
                    ds.Tables.Add(dsRef1.Copy());
                }
                if (dsRef2 != null)
                {
                    dsRef2.TableName = "Vendor";
                    ds.Tables.Add(dsRef2.Copy());
                }
                report.DataSource = ds;

                // File names use the period label and the first row's company_code. The PDF goes
                // to the document folder and is the one returned; the .xlsx is written to the temp
                // folder and not read back here.
                string pdf_file = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Document) + "\\StockStatementForBank_" + period + "_" + ABConvert.ToString(dtx.Rows[0]["company_code"]) + ".pdf";
                report.ExportToPdf(pdf_file);
                //Excel
                report.ExportToXlsx(FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.TempFolder) + "\\StockStatementForBank_" + period + "_" + ABConvert.ToString(dtx.Rows[0]["company_code"]) + ".xlsx");
                bool isBinarySizeExceeded = false;
                // The PDF is read with the MaxArrayLength cap; when the cap is exceeded the report
                // is disposed and BinarySizeIsExceeded is returned instead of the bytes.
                retObject.DocumentFile = ABConvert.FileToByteArray(pdf_file, ABConvert.MaxArrayLength, out isBinarySizeExceeded);
                if (isBinarySizeExceeded)
                {
                    if (report != null)
                    { report.Dispose(); }
                    return new ABServiceRetObject(APIReturnCode.BinarySizeIsExceeded, "PDF File Size Exceeded");
                }
                if (report != null)
                { report.Dispose(); }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetStockStatementForBank" + Environment.NewLine + ex.Message.ToString());
            }
            // Success wraps the retObject from GetReportData, now carrying DocumentFile.
            return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
        }

        /// <summary>
        /// Same flow as the bank stock statement, for the GSTR3B dashboard: NoEmail returns data,
        /// any other action renders a PDF and an Excel copy and returns the PDF bytes.
        /// </summary>
        public ABServiceRetObject GetGSTR3B(string from_date,
                                                                 string to_date,
                                                                  string gst_no,
                                                                  string view_id,
                                                                 PrintOption action)
        {
            // Only gst_no is null-checked here; the dates and view_id are passed on as they are.
            if (gst_no == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : gst_no");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                string print_info = string.Empty;
                if (action != PrintOption.NoEmail)
                {
                    AbMenuMaster report_type = AbMenuMaster.RPT_GSTR3B_Dashboard;
                    ABServiceRetObject retFormat = FABUtilityService.GetPrintFormatDetailNew(report_type.GetHashCode(), "", view_id, false);
                    if (retFormat.ReturnCode != APIReturnCode.Success)
                    {
                        return retFormat;
                    }
                    print_info = retFormat.JsonDataTableExtn;
                }

                AbIReportFilter filter_data = new AbIReportFilter();
                // Period and GSTIN are marked applicable here, unlike the bank statement, where
                // month and year are.
                filter_data.period_from.applicable = true;
                filter_data.period_from.value = ABConvert.ToString(from_date);
                filter_data.period_to.applicable = true;
                filter_data.period_to.value = ABConvert.ToString(to_date);
                filter_data.gstin.applicable = true;
                filter_data.gstin.value = gst_no;

                if (action == PrintOption.NoEmail)
                {
                    // The year flag is set only for NoEmail, so the rendering path queries with
                    // the year left as the filter's default.
                    filter_data.year.value = "1000"; // this is flag to call all reports 
                }

                retObject = FABReportService.GetReportData(extended_data, (int)AbMenuMaster.RPT_GSTR3B_Dashboard, filter_data, false);

                if (retObject.ReturnCode != APIReturnCode.Success)
                {
                    return retObject;
                }

                if (action == PrintOption.NoEmail)
                {
                    return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
                }

                DataTable dtx = offlineparameters.offlinemode ? retObject.objDataTable : ABConvert.JsonToDataTable(retObject.JsonDataTable);

                if (dtx == null || dtx.Rows.Count <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.NRA, "Data does not exist with given criteria");
                }

                var dsRef1 = ABConvert.JsonToDataTable(retObject.JsonDataTableExtn);
                var dsRef2 = ABConvert.JsonToDataTable(retObject.JsonDataTableExtn2);

                // The period label is the end date's month name and year; an end date in month 3
                // of year Y gives GetMonthName(3, true) + "-Y".
                DateTime period_to = ABConvert.ToDateTimeFromString(filter_data.period_to.value);

                string period = ABConvert.GetMonthName(period_to.Month, true) + "-" + period_to.Year;

                DevExpress.XtraReports.UI.XtraReport report = DevExpress.XtraReports.UI.XtraReport.FromFile(print_info, true);
                System.Data.DataSet ds = new System.Data.DataSet();
                ds.Tables.Add(dtx.Copy());
                // The extension tables are renamed Table2 and Table3 before being copied into the
                // DataSet for the layout.
                if (dsRef1 != null)
                {
                    dsRef1.TableName = "Table2";
                    ds.Tables.Add(dsRef1.Copy());
                }
                if (dsRef2 != null)
                {
                    dsRef2.TableName = "Table3";
                    ds.Tables.Add(dsRef2.Copy());
                }
                report.DataSource = ds;

                // GSTR3B files are named from the period label and the first row's company_code,
                // PDF in the document folder and .xlsx in the temp folder.
                string pdf_file = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Document) + "\\GSTR3B_" + period + "_" + ABConvert.ToString(dtx.Rows[0]["company_code"]) + ".pdf";
                report.ExportToPdf(pdf_file);
                report.ExportToXlsx(FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.TempFolder) + "\\GSTR3B_" + period + "_" + ABConvert.ToString(dtx.Rows[0]["company_code"]) + ".xlsx");
                bool isBinarySizeExceeded = false;
                retObject.DocumentFile = ABConvert.FileToByteArray(pdf_file, ABConvert.MaxArrayLength, out isBinarySizeExceeded);
                if (isBinarySizeExceeded)
                {
                    if (report != null)
                    { report.Dispose(); }
                    return new ABServiceRetObject(APIReturnCode.BinarySizeIsExceeded, "PDF File Size Exceeded");
                }
                if (report != null)
                { report.Dispose(); }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetGSTR3B" + Environment.NewLine + ex.Message.ToString());
            }
            return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
        }

        /// <summary>
        /// Adds one favourite row for the current enterprise, company and user; nothing here checks
        /// for an existing favourite of the same report.
        /// </summary>
        public ABServiceRetObject SaveReportInFavourite(string caption, int report_type)
        {
            if (caption == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : caption");
            }
            // report_type 0 is refused; any other int is stored as given.
            if (report_type == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : report_type");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                // An expired subscription blocks the write before any command is built.
                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                // Each favourite gets a new GUID and the current time; the caption is stored with
                // a length of 70.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveReportInFavourite,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),

                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                        new QueryParamML(ParamTypeML.Guid, extended_data.user_id),
                        new QueryParamML(ParamTypeML.Int, report_type),
                        new QueryParamML(ParamTypeML.String, caption, 70)
                        ));

                return DataAccess.SetData(extended_data, lstSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: SaveReportInFavourite" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Removes favourites for this report type scoped to the current enterprise, company and
        /// user, so other users' favourites stay.
        /// </summary>
        public ABServiceRetObject DeleteReportFromFavourite(int report_type)
        {
            if (report_type == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : report_type");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteReportFromFavourite,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                        new QueryParamML(ParamTypeML.Guid, extended_data.user_id),
                        new QueryParamML(ParamTypeML.Int, report_type)
                        ));

                return DataAccess.SetData(extended_data, lstSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: DeleteReportFromFavourite" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// The favourite menu itself is built by FABReportService; only the context lookup and
        /// exception handling happen here.
        /// </summary>
        public ABServiceRetObject GetFavouriteReportMenu()
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                return FABReportService.GetFavouriteReportMenu(extended_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetFavouriteReportMenu" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists the report type's views with exactly the chosen default flagged and sorted first.
        /// </summary>
        public ABServiceRetObject ListReportView(AbMenuMaster report_type)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }
                string SQL_COMMAND = string.Empty;
                Dictionary<string, AbIReportView> views = FABReportViews.GetViewList(extended_data, report_type);

                // A stored default for this enterprise and report type wins; the enterprise id and
                // the enum's number are placed directly into the query text.
                DataSet ds = FABDataService.GetMisc(extended_data, "select view_id  From con_report_view_default " +
                         " Where enterprise_id = '" + extended_data.enterprise_id + "' and report_type = " + report_type.GetHashCode() + ""
                        , DatabaseType.Online, out SQL_COMMAND, true);

                string default_id = "";
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    default_id = ABConvert.ToString(ds.Tables[0].Rows[0]["view_id"]);
                }
                else if (views.Count > 0)
                {
                    // Without a stored default, the view named "Default" in any letter case is
                    // chosen; with views "A" and "default", the second is picked.
                    foreach (string id in views.Keys)
                    {
                        if (views[id].name.ToUpper() == "Default".ToUpper())
                        {
                            default_id = id;
                            break;
                        }
                    }
                    // Only when no name matched does the first key become the default; with no
                    // views at all default_id stays empty and no row is flagged.
                    if (default_id == "")
                    {
                        default_id = views.Keys.ToList()[0];
                    }
                }
                DataTable dtq = new DataTable();
                dtq.Columns.Add("id");
                dtq.Columns.Add("name");
                dtq.Columns.Add("is_default", typeof(int));
                dtq.Columns.Add("is_alignbook_view", typeof(bool));
                if (views.Count > 0)
                {
                    foreach (string id in views.Keys)
                    {

                        DataRow dr = dtq.NewRow();
                        dr["id"] = id;
                        dr["name"] = views[id].name;
                        dr["is_alignbook_view"] = views[id].is_alignbook_view;
                        // Ids are compared in upper case, so a stored default in a different case
                        // still matches; a stored id that is not in the view list leaves every row
                        // at 0.
                        dr["is_default"] = (id.ToUpper() == default_id.ToUpper() ? 1 : 0);
                        dtq.Rows.Add(dr);
                    }
                }

                // Selecting with the sort "is_default desc" puts the flagged view first before the
                // table is serialised.
                dtq = ABConvert.ToDataTable(dtq.Select("", "is_default desc"));

                retObject.JsonDataTable = ABConvert.DataTableToJSon(dtq);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObject);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: ListReportView " + report_type.ToString() + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces all calculative columns for the enterprise and report type: one delete of the
        /// existing set, then an insert for each column that has both a name and an expression.
        /// </summary>
        public ABServiceRetObject SaveUserReportCalculativeColumn(AbMenuMaster report_type, List<ABGeneral.AbIReportCalculativeColumn> lst_columns)
        {
            if (lst_columns == null || lst_columns.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : lst_columns");
            }
            // A report type whose number is 0 is treated as not sent.
            if ((int)report_type == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : report_type");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteUserReportCalculativeColumns,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                        new QueryParamML(ParamTypeML.Int, report_type)
                        ));

                // Columns with a blank name or expression are skipped, and because the delete
                // already cleared the set, sending them removes them.
                foreach (ABGeneral.AbIReportCalculativeColumn col in lst_columns)
                {
                    if (string.IsNullOrWhiteSpace(col.name) || string.IsNullOrWhiteSpace(col.expression))
                    {
                        continue;
                    }

                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserReportCalculativeColumns,
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                new QueryParamML(ParamTypeML.Int, report_type.GetHashCode()),
                                new QueryParamML(ParamTypeML.String, col.name),
                                new QueryParamML(ParamTypeML.String, col.expression),
                                new QueryParamML(ParamTypeML.Int, col.seq),
                                new QueryParamML(ParamTypeML.Int, (int)col.col_type)
                                ));
                }

                ABServiceRetObject saved = DataAccess.SetData(extended_data, lstSetData);
                // ForgetColumns runs after SetData whether or not the save succeeded, and the
                // SetData result is what the caller gets.
                FABReportViews.ForgetColumns(extended_data, report_type);
                return saved;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: SaveUserReportCalculativeColumn" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves one print view and its visible columns for a report type, rewriting an existing
        /// user view with the same id.
        /// </summary>
        public ABServiceRetObject SaveUserReportColumn(int report_type, AbIReportView view)
        {
            if (view == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : view");
            }
            if (report_type == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : report_type");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                // An id that reads as a real GUID and exists for this report is deleted and
                // rewritten, but a view flagged is_alignbook_view is refused. An id that reads as
                // a GUID but is not found is saved as a new view under that id.
                if (ABConvert.ToGuid(view.id) != Guid.Empty)
                {
                    Dictionary<string, AbIReportView> all_views = FABReportViews.GetViewList(extended_data, (AbMenuMaster)report_type);
                    if (all_views.ContainsKey(view.id))
                    {
                        if (all_views[view.id].is_alignbook_view)
                        {
                            return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Align book views cannot be edit");
                        }
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteUserReportView,
                            new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                            new QueryParamML(ParamTypeML.Int, report_type),
                            new QueryParamML(ParamTypeML.Guid, view.id)
                            ));
                    }
                }
                else
                {
                    // A missing or unreadable id gets a new GUID, which is also written back into
                    // the caller's view object.
                    view.id = Guid.NewGuid().ToString();
                }
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserReportView,
                        new QueryParamML(ParamTypeML.Guid, view.id),
                        //system fields
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        //primary key
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                        //parameters
                        new QueryParamML(ParamTypeML.String, view.name, 50),
                        new QueryParamML(ParamTypeML.String, view.title, 50),
                        new QueryParamML(ParamTypeML.Int, view.print_company_name.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, view.print_date_time),
                        new QueryParamML(ParamTypeML.Int, view.print_user_name),
                        new QueryParamML(ParamTypeML.Int, view.print_page_no),
                        new QueryParamML(ParamTypeML.Int, report_type),

                        new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.Int, (int)AbReportViewType.Print)

                        ));
                // Only visible columns are stored, and unlike SaveCustomReport the width is saved
                // as sent, so 0 stays 0. column_detail is iterated directly, so it must not be
                // null.
                foreach (AbIReportColumn col in view.column_detail)
                {
                    if (col.visible == 0)
                    {
                        continue;
                    }

                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserReportColumn,
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                            //system fields
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            //primary key
                            new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                            new QueryParamML(ParamTypeML.Int, report_type),
                            new QueryParamML(ParamTypeML.String, view.name, 50),
                            new QueryParamML(ParamTypeML.String, col.name, 50),
                            //parameters
                            new QueryParamML(ParamTypeML.String, col.band_caption, 50),
                            new QueryParamML(ParamTypeML.String, col.caption, 50),
                            new QueryParamML(ParamTypeML.Int, col.sequence),
                            new QueryParamML(ParamTypeML.Int, col.width),
                            new QueryParamML(ParamTypeML.Int, col.total_type),
                            new QueryParamML(ParamTypeML.Int, col.group_index),
                            new QueryParamML(ParamTypeML.Int, col.wrap),
                            new QueryParamML(ParamTypeML.Int, col.sort_index),
                            new QueryParamML(ParamTypeML.Guid, view.id),
                            new QueryParamML(ParamTypeML.Int, (int)AbReportViewType.Print),
                            new QueryParamML(ParamTypeML.Int, col.visible),
                            new QueryParamML(ParamTypeML.Int, col.decimal_digit),
                            new QueryParamML(ParamTypeML.Int, (int)col.column_type),
                            new QueryParamML(ParamTypeML.Int, col.merge ? 1 : 0),
                            new QueryParamML(ParamTypeML.String, col.merge_on, 50),
                            new QueryParamML(ParamTypeML.Int, (int)col.specific_column),
                            new QueryParamML(ParamTypeML.Int, col.sort_descending ? 1 : 0)
                            ));
                }

                return DataAccess.SetData(extended_data, lstSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: SaveUserReportColumn" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Records view_id as the default view for the enterprise and report type, which
        /// ListReportView reads back. The id is not checked against the view list, and an empty
        /// string passes the null check.
        /// </summary>
        public ABServiceRetObject SetAsDefaultView(int report_type, string view_id)
        {
            if (view_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : view_id");
            }
            if (report_type == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : report_type");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                // The view id is stored as a string of length 36, the length of a GUID in its
                // standard text form.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SetAsDefaultView,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                        new QueryParamML(ParamTypeML.Int, report_type),
                        new QueryParamML(ParamTypeML.String, view_id, 36)
                        ));

                return DataAccess.SetData(extended_data, lstSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: SetAsDefaultView" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Deletes one user view after checking it exists and is not flagged is_alignbook_view.
        /// </summary>
        public ABServiceRetObject DeleteView(int report_type, string view_id)
        {
            if (view_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : view_id");
            }
            if (report_type == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : report_type");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                Dictionary<string, AbIReportView> views = FABReportViews.GetViewList(extended_data, (AbMenuMaster)report_type);
                // An unknown id returns GeneralError and a flagged view InvalidInputData; only a
                // known, unflagged view reaches the delete.
                if (!views.ContainsKey(view_id))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, "Invalid view_id");
                }
                else if (views[view_id].is_alignbook_view)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Align book views cannot be delete");
                }


                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteUserReportView,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                        new QueryParamML(ParamTypeML.Int, report_type),
                        new QueryParamML(ParamTypeML.Guid, view_id)
                        ));

                return DataAccess.SetData(extended_data, lstSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: DeleteView" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the calculative columns of a report type, ordered by seq, with col_expression
        /// exposed as expression.
        /// </summary>
        public ABServiceRetObject GetCalculativeColumns(AbMenuMaster report_type)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }
                string SQL_COMMAND = string.Empty;
                DataSet ds = FABDataService.GetMisc(extended_data, "select id, name, col_expression as expression, seq, col_type " +
                            " from con_report_calculative_column " +
                            " where enterprise_id = '" + extended_data.enterprise_id + "'" +
                            " and report_type = " + report_type.GetHashCode() + " order by seq ", DatabaseType.Online, out SQL_COMMAND, true);
                // An empty or invalid result is Success with no JSON, so callers must treat a
                // missing table as no columns.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "");
                }

                retObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObject);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetCalculativeColumns" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns every column the report can show, merged with the saved settings of view_id.
        /// </summary>
        public ABServiceRetObject GetUserReportColumn(int report_type, string view_id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                AbICompanyGeneralSetup com_gen_setup = ServerStatic.GetCompanyGeneralSetup(extended_data);

                AbIReportView aview = FABReportViews.GetAllColumnsForReport(extended_data, (AbMenuMaster)report_type, com_gen_setup.base_currency_symbol);
                // All columns start hidden, so only columns present in the saved view become
                // visible; an unknown view_id returns the full list with everything hidden and the
                // default names.
                foreach (AbIReportColumn acol in aview.column_detail)
                {
                    acol.visible = 0;
                }
                Dictionary<string, AbIReportView> all_views = FABReportViews.GetViewList(extended_data, (AbMenuMaster)report_type);
                if (all_views.ContainsKey(view_id))
                {
                    aview.name = all_views[view_id].name;
                    aview.title = all_views[view_id].title;

                    aview.print_company_name = all_views[view_id].print_company_name;
                    aview.print_date_time = all_views[view_id].print_date_time;
                    aview.print_user_name = all_views[view_id].print_user_name;
                    aview.print_page_no = all_views[view_id].print_page_no;

                    List<string> lstTranslated = new List<string>();
                    // Saved columns are matched to the full list by name. The first saved entry
                    // for a name wins and later duplicates are skipped; a saved column with no
                    // match in the full list is dropped.
                    foreach (AbIReportColumn amycol in all_views[view_id].column_detail)
                    {
                        if (lstTranslated.Contains(amycol.name))
                        {
                            continue;
                        }
                        lstTranslated.Add(amycol.name);
                        foreach (AbIReportColumn acol in aview.column_detail)
                        {
                            if (acol.name != amycol.name)
                            {
                                continue;
                            }
                            acol.band_caption = amycol.band_caption;
                            acol.caption = amycol.caption;
                            acol.visible = amycol.visible;
                            acol.decimal_digit = amycol.decimal_digit;
                            // Decimal digits are capped at 5: a saved value of 7 is returned as 5,
                            // while 5 or less is kept.
                            if (acol.decimal_digit > 5)
                            {
                                acol.decimal_digit = 5;
                            }
                            acol.group_index = amycol.group_index;
                            acol.sequence = amycol.sequence;
                            acol.sort_index = amycol.sort_index;
                            acol.sort_descending = amycol.sort_descending;
                            acol.total_type = amycol.total_type;
                            acol.width = amycol.width;
                            acol.wrap = amycol.wrap;
                            break;
                        }
                    }
                }

                retObject.JsonDataTable = ABConvert.ClassToJson(aview);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObject);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, "API: GetUserReportColumn" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject GetReportView(AbMenuMaster report_type, string view_id)
        {
            return FABReportService.GetReportView(report_type, view_id);
        }

        /// <summary>
        /// Renders a report to PDF through FABReportService's grid printing, using a new hidden
        /// form for the grids under reportFormLock.
        /// </summary>
        public ABServiceRetObject GetReportPrintPDF(AbMenuMaster report_type,
                                                          AbIReportFilter filter_data,
                                                          string view_id
                                                          )
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                var link = new DevExpress.XtraPrintingLinks.CompositeLink();
                // The lock covers creating the form, printing and disposing the shared statics, so
                // one request's cleanup cannot dispose controls another request is still printing
                // with.
                lock (reportFormLock)
                {
                    try
                    {
                        //create a dummy form on which the grid control will be placed on
                        FABReportService.form = new System.Windows.Forms.Form();

                        // A single report passes an empty path and sheet name and true; the Excel
                        // export below passes a path, a sheet name and false instead.
                        retObject = FABReportService.GetReportPrintPDF(extended_data,
                                                                            report_type,
                                                                            filter_data,
                                                                             view_id,
                                                                             "",
                                                                            "",
                                                                            link,
                                                                            true);
                    }
                    finally
                    {
                        // The finally block disposes the link and every shared grid and the form
                        // even when printing throws; the exception then reaches the outer catch,
                        // which logs it with the report type.
                        if (link != null)
                        { link.Dispose(); }
                        if (FABReportService.gvDetail != null)
                        { FABReportService.gvDetail.Dispose(); }
                        if (FABReportService.bandedGridView != null)
                        { FABReportService.bandedGridView.Dispose(); }
                        if (FABReportService.pvDetail != null)
                        { FABReportService.pvDetail.Dispose(); }
                        if (FABReportService.form != null)
                        { FABReportService.form.Dispose(); }
                    }
                }

                return retObject;

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, "report_type: " + report_type.ToString() + ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, ex.Message);
            }
        }

        /// <summary>
        /// Produces text lines for report types that have a text layout; only RPT_ECR_EPF_R2 has
        /// one here.
        /// </summary>
        public ABServiceRetObject GetReportPrintExportDetailToNotepad(AbMenuMaster report_type,
                                                          AbIReportFilter filter_data,
                                                          string view_id
                                                          )
        {

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }
                retObject = FABReportService.GetReportData(extended_data, report_type.GetHashCode(), filter_data, false);
                if (retObject.ReturnCode != APIReturnCode.Success)
                {
                    return retObject;
                }

                // As elsewhere, offline mode gives the table object and online mode JSON to parse;
                // no rows means NRA before any line is built.
                DataTable dt = offlineparameters.offlinemode ? retObject.objDataTable : ABConvert.JsonToDataTable(retObject.JsonDataTable);

                if (dt == null || dt.Rows.Count <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.NRA, "Data does not exist with given criteria");
                }

                List<string> lstData = new List<string>();
                string strFileName = "";
                if (report_type == AbMenuMaster.RPT_ECR_EPF_R2)
                {
                    // The file name is built from the company code and the end month as MM_yyyy.
                    strFileName = "PFReturnRegister_" + ServerStatic.GetCompanyBasicSetup(extended_data).code + "_" + ABConvert.ToDateTimeFromString(filter_data.period_to.value).ToString("MM_yyyy") + ".txt";
                    // Fields are joined with "#~#" in a fixed order of eleven columns, from uan_no
                    // to ref_of_advance; a row with UAN U and name N starts "U#~#N#~#".
                    string sep = "#~#";

                    foreach (DataRow dr in dt.Rows)
                    {
                        string str = ABConvert.ToString(dr["uan_no"]);
                        str = str + sep + ABConvert.ToString(dr["name"]);
                        str = str + sep + ABConvert.ToString(dr["gross_wages"]);
                        str = str + sep + ABConvert.ToString(dr["epf_wages"]);
                        str = str + sep + ABConvert.ToString(dr["eps_wages"]);
                        str = str + sep + ABConvert.ToString(dr["edli_wages"]);
                        str = str + sep + ABConvert.ToString(dr["epf_contri_remmited"]);
                        str = str + sep + ABConvert.ToString(dr["eps_contri_remmited"]);
                        str = str + sep + ABConvert.ToString(dr["epf_eps_diff"]);
                        str = str + sep + ABConvert.ToString(dr["ncp_days"]);
                        str = str + sep + ABConvert.ToString(dr["ref_of_advance"]);
                        lstData.Add(str);
                    }
                }
                // Any other report type, or an ECR report with no lines, returns Success with an
                // empty message and no lines; strFileName doubles as the mark that a supported
                // type was handled.
                if (string.IsNullOrWhiteSpace(strFileName) || lstData.Count <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "");
                }
                retObject.JsonDataTable = ABConvert.ClassToJson(lstData);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, ex.Message);
            }
        }

        /// <summary>
        /// Exports a GST dashboard to one workbook. GSTR2 is delegated wholesale; GSTR1 builds a
        /// map of section reports to sheet names and prints each section into the same file.
        /// </summary>
        public ABServiceRetObject GetReportPrintExportDetailToExcel(AbMenuMaster report_type,
                                                            AbIReportFilter filter_data,
                                                            string view_id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }
                Dictionary<AbMenuMaster, string> menuNameForSheets = new Dictionary<AbMenuMaster, string>();
                string strFileName = "";
                if (report_type == AbMenuMaster.RPT_GSTR1_Dashboard)
                {
                    // A GSTIN value containing a comma is refused, so the file covers one GSTIN.
                    // Its name carries that GSTIN without apostrophes and the end month as
                    // MM_yyyy.
                    if (filter_data.gstin.value.Contains(","))
                    {
                        return new ABServiceRetObject(APIReturnCode.GeneralError, "Select only one gstn");
                    }
                    string gstin = ABConvert.ToString(filter_data.gstin.value);
                    strFileName = "GSTR1_GSTN_" + gstin.Replace("'", "") + "_" + ABConvert.ToDateTimeFromString(filter_data.period_to.value).ToString("MM_yyyy");
                    // Each entry maps a GSTR1 section report to its sheet name string; the B2B
                    // entry's string holds three comma-separated names.
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_B2B, "b2b,sez,de");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_B2B_Amd, "b2ba");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_B2Large, "b2cl");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_B2Large_Amd, "b2cla");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_B2Small, "b2cs");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_B2Small_Amd, "b2csa");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_CDNR, "cdnr");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_CDNR_Amd, "cdnra");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_CDNUR, "cdnur");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_CDNUR_Amd, "cdnura");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_EXPORT, "exp");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_EXPORT_Amd, "expa");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_AT, "at");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_AT_Amd, "ata");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_AT_Adj, "atadj");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_AT_Adj_Amd, "atadja");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_Exemp, "exemp");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_HSN, "hsn");
                    menuNameForSheets.Add(AbMenuMaster.RPT_GSTR1_Docs, "docs");
                }
                else if (report_type == AbMenuMaster.RPT_GSTR2_Dashboard)
                {
                    if (filter_data.gstin.value.Contains(","))
                    {
                        return new ABServiceRetObject(APIReturnCode.GeneralError, "Select only one gstn");
                    }
                    string gstin = ABConvert.ToString(filter_data.gstin.value);
                    strFileName = "GSTR2_GSTN_" + gstin.Replace("'", "") + "_" + ABConvert.ToDateTimeFromString(filter_data.period_to.value).ToString("MM_yyyy");
                    // GSTR2 returns whatever GetGSTR2_ExcelDetail produces and never reaches the
                    // shared-grid block below.
                    return FABReportService.GetGSTR2_ExcelDetail(extended_data, gstin, strFileName, filter_data);
                }
                string strFilePath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.TempFolder) + @"\" + strFileName.ToString() + ".xlsx";

                lock (reportFormLock)
                {
                // The sheet name list is reset inside the lock, because it is a static field
                // shared by all callers.
                FABReportService.lstSheetName = new List<string>();
                var link = new DevExpress.XtraPrintingLinks.CompositeLink();
                //create a dummy form on which the grid control will be placed on
                FABReportService.form = new System.Windows.Forms.Form();
                foreach (AbMenuMaster menu in menuNameForSheets.Keys)
                {
                    Dictionary<string, AbIReportView> all_views = FABReportViews.GetViewList(extended_data, menu);
                    // Each section uses its first saved view, or "" when it has none, and all
                    // sections share one link and one file path, so they land in the same
                    // workbook.
                    FABReportService.GetReportPrintPDF(extended_data,
                                                                    menu,
                                                                    filter_data,
                                                                     all_views.Count == 0 ? "" : all_views.Keys.ToArray()[0],
                                                                     strFilePath,
                                                                    menuNameForSheets[menu],
                                                                    link,
                                                                    false);
                }
                // The shared link, grids and form are disposed after the last section, still
                // inside the lock.
                if (link != null)
                { link.Dispose(); }
                if (FABReportService.gvDetail != null)
                { FABReportService.gvDetail.Dispose(); }
                if (FABReportService.bandedGridView != null)
                { FABReportService.bandedGridView.Dispose(); }
                if (FABReportService.pvDetail != null)
                { FABReportService.pvDetail.Dispose(); }
                if (FABReportService.form != null)
                { FABReportService.form.Dispose(); }
                }

                bool isBinarySizeExceeded = false;
                // The workbook is read back with limit 0; its full path goes in JsonDataTable and
                // its file name with .xlsx in JsonDataTableExtn.
                retObject.DocumentFile = ABConvert.FileToByteArray(strFilePath, 0, out isBinarySizeExceeded);
                retObject.JsonDataTable = strFilePath;
                retObject.JsonDataTableExtn = strFileName.ToString() + ".xlsx";
                return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, ex.Message);
            }
        }


        /// <summary>
        /// Returns Success with no data for every input.
        /// </summary>
        public ABServiceRetObject GetReportPrintExportDetailToExcelNew(AbMenuMaster report_type, AbIReportFilter filter_data, string view_id)
        {
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Builds pay slips for the filtered employees and month: NoEmail returns data only,
        /// SendEmail mails one PDF per employee with an address, and any other action returns one
        /// PDF holding all slips.
        /// </summary>
        public ABServiceRetObject GeneratePaySlip(ABHRPayFilter filter_data,
                                                       string view_id,
                                                       PrintOption action)
        {
            if ((view_id) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : view_id");
            }
            if ((filter_data) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : filter_data");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                string print_info = string.Empty;
                if (action != PrintOption.NoEmail)
                {
                    AbMenuMaster report_type = AbMenuMaster.RPT_PAY_SLIP_EMPLOYEE;
                    ABServiceRetObject retFormat = FABUtilityService.GetPrintFormatDetailNew(report_type.GetHashCode(), "", view_id, false);
                    if (retFormat.ReturnCode != APIReturnCode.Success)
                    {
                        return retFormat;
                    }
                    // When view_id is empty and the format lookup reports a view id in its
                    // Message, that id is taken over.
                    if (view_id == "" && retFormat.Message != "")
                    {
                        view_id = retFormat.Message;
                    }
                    print_info = retFormat.JsonDataTableExtn;
                }

                AbIReportFilter filter_data_new = new AbIReportFilter();
                // The pay filter's id lists map straight onto the report filter; salary_wages goes
                // in as its enum's number written as text.
                filter_data_new.department.value = filter_data.department_ids;
                filter_data_new.designation.value = filter_data.designation_ids;
                filter_data_new.employee.value = filter_data.employees_ids;
                filter_data_new.location.value = filter_data.location_ids;

                filter_data_new.salary_wages.value = filter_data.salary_wages.GetHashCode().ToString();

                filter_data_new.month.value = filter_data.month.ToString();
                filter_data_new.year.value = filter_data.year.ToString();

                if (action == PrintOption.NoEmail)
                {
                    filter_data_new.year.value = "1000"; // this is flag to call all reports 
                }

                retObject = FABReportService.GetReportData(extended_data, AbMenuMaster.RPT_PAY_SLIP_EMPLOYEE.GetHashCode(), filter_data_new, false);
                if (retObject.ReturnCode != APIReturnCode.Success)
                {
                    return retObject;
                }

                if (action == PrintOption.NoEmail)
                {
                    return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
                }

                DataTable dtx = offlineparameters.offlinemode ? retObject.objDataTable : ABConvert.JsonToDataTable(retObject.JsonDataTable);

                if (dtx == null || dtx.Rows.Count <= 0)
                {
                    return new ABServiceRetObject(APIReturnCode.NRA, "Data does not exist with given criteria");
                }

                // objDataTable2 is copied without a check and named CompanyInfo, so the pay slip
                // data must carry that second table; the leave balance JSON is optional.
                var dsRef2 = retObject.objDataTable2.Copy();
                dsRef2.TableName = "CompanyInfo";

                var dsRef1 = ABConvert.JsonToDataTable(retObject.JsonDataTableExtn2);

                // The period label comes from the filter's month and year: month 4 of year Y gives
                // GetMonthName(4, true) + "-Y".
                string period = ABConvert.GetMonthName(ABConvert.ToInt32(filter_data_new.month.value), true) + "-" + ABConvert.ToInt32(filter_data_new.year.value);

                if (action == PrintOption.SendEmail)
                {

                    System.Data.DataSet ds = new System.Data.DataSet();
                    DataTable dt = new DataTable();
                    // dt is a copy of dtx with the same columns; on each pass it is emptied and
                    // given only the current employee's row, so each PDF holds one slip.
                    dt = dtx.Copy();

                    string emailAddressTo = "";
                    foreach (System.Data.DataRow dr in dtx.Rows)
                    {
                        emailAddressTo = ABConvert.ToString(dr["current_email"]);
                        // Employees without current_email are skipped and get no PDF.
                        if (string.IsNullOrWhiteSpace(emailAddressTo))
                        {
                            continue;
                        }

                        string subject = "Pay Slip for the month of " + period;
                        string body = "Dear " + ABConvert.ToString(dr["name"]) + "," + Environment.NewLine + Environment.NewLine +
                                        "Please find the attached pay slip for the month of " + period + "." + Environment.NewLine +
                                        Environment.NewLine + Environment.NewLine +
                                        "Regards," + Environment.NewLine + "Team-HR" + Environment.NewLine + ServerStatic.GetCompanyBasicSetup(extended_data).company_name;

                        MailDetail mailDetail = new MailDetail();
                        mailDetail.mailtype = mailtypes.Email;
                        mailDetail.emailAddressTo = emailAddressTo;
                        mailDetail.strSubject = subject;
                        mailDetail.strMessage = body;
                        mailDetail.cc = "";
                        mailDetail.bcc = "";
                        mailDetail.emailfromDisplayName = ABConvert.ToString(dr["company_name"]);
                        mailDetail.linkpath = string.Empty;

                        dt.Rows.Clear();
                        var drPayrolldata = dt.NewRow();
                        drPayrolldata.ItemArray = dr.ItemArray;
                        dt.Rows.Add(drPayrolldata);
                        // The DataSet is cleared before the tables are re-added, because a
                        // DataTable can be in only one DataSet at a time and the same dt and
                        // dsRef2 objects are reused for every employee.
                        ds.Tables.Clear();
                        ds.Tables.Add(dt);
                        ds.Tables.Add(dsRef2);

                        if (dsRef1 != null)
                        {
                            // Only leave rows whose emp_id equals this employee's id are attached;
                            // with none, that slip has no LeaveBalance table.
                            DataRow[] drs = dsRef1.Select("emp_id = '" + dr["id"] + "'");
                            if (drs != null && drs.Length > 0)
                            {
                                DataTable leaveBalanceTable = ABConvert.ToDataTable(drs);
                                leaveBalanceTable.TableName = "LeaveBalance";
                                ds.Tables.Add(leaveBalanceTable);
                            }
                        }

                        DevExpress.XtraReports.UI.XtraReport report = DevExpress.XtraReports.UI.XtraReport.FromFile(print_info, true);
                        report.DataSource = ds;
                        // Each PDF name adds the employee code to the period and company code, so
                        // slips of different employees get separate files.
                        string pdf_file = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Document) + "\\PaySlip_" + period + "_" + ABConvert.ToString(dr["company_code"]) + "_" + ABConvert.ToString(dr["code"]) + ".pdf";
                        report.ExportToPdf(pdf_file);
                        report.Dispose();
                        mailDetail.lstAttachmentPaths = new List<string>() { pdf_file };

                        // Each slip is handed to SendEmail right after its PDF is written; Success
                        // without a document is returned once all rows are done.
                        AbAsysncService.SendEmail(extended_data, mailDetail);
                    }
                    return new ABServiceRetObject(APIReturnCode.Success, "");

                }

                DevExpress.XtraReports.UI.XtraReport report1 = DevExpress.XtraReports.UI.XtraReport.FromFile(print_info, true);
                // In print mode a null layout ends with "Format not available" before any table is
                // copied.
                if (report1 == null)
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, "Format not available");
                }

                System.Data.DataSet ds1 = new System.Data.DataSet();
                ds1.Tables.Add(dtx.Copy());
                ds1.Tables.Add(dsRef2.Copy());

                // The printed batch gets the whole leave balance table, unlike the per-employee
                // mail path, which filters it to one employee.
                if (dsRef1 != null)
                {
                    dsRef1.TableName = "LeaveBalance";
                    ds1.Tables.Add(dsRef1.Copy());
                }


                report1.DataSource = ds1;
                string pdf_file1 = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Document) + "\\PaySlip_" + period + "_" + ABConvert.ToString(dtx.Rows[0]["company_code"]) + ".pdf";
                report1.ExportToPdf(pdf_file1);
                report1.Dispose();
                bool isBinarySizeExceeded = false;
                retObject.DocumentFile = ABConvert.FileToByteArray(pdf_file1, ABConvert.MaxArrayLength, out isBinarySizeExceeded);
                if (isBinarySizeExceeded)
                {
                    return new ABServiceRetObject(APIReturnCode.BinarySizeIsExceeded, "PDF File Size Exceeded");
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, ex.Message);
            }

            return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
        }

        /// <summary>
        /// Builds party account confirmations: a ledger statement when print_type is 1 and a
        /// balance summary otherwise, for customers when customer_vendor is 0 and for vendors on
        /// any other value.
        /// </summary>
        public ABServiceRetObject GeneratePartyAccountConfirmation(string period_from,
                                                            string period_to,
                                                           string party_ids,
                                                            int customer_vendor,
                                                            string view_id,
                                                            int print_type,
                                                            PrintOption action,
                                                            string branch_ids)
        {
            if ((period_from) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : period_from");
            }
            if ((period_to) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : period_to");
            }
            if ((party_ids) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : party_ids");
            }
            // branch_ids is optional and a null becomes empty; the other inputs must be non-null.
            if ((branch_ids) == null)
            {
                branch_ids = "";
            }
            if ((view_id) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : view_id");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            // A blank date defaults to the current date, so a call with both blank covers today
            // only.
            if (string.IsNullOrWhiteSpace(period_from))
            {
                period_from = ABConvert.ToDateTimeString(DateTime.Now);
            }
            if (string.IsNullOrWhiteSpace(period_to))
            {
                period_to = ABConvert.ToDateTimeString(DateTime.Now);
            }

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                AbICompanyGeneralSetup com_gen_setup = ServerStatic.GetCompanyGeneralSetup(extended_data);

                string print_info = string.Empty;
                if (action != PrintOption.NoEmail)
                {
                    AbMenuMaster report_type = AbMenuMaster.RPT_Party_Account_Confirmation;
                    ABServiceRetObject retFormat = FABUtilityService.GetPrintFormatDetailNew(report_type.GetHashCode(), "", view_id, false);
                    if (retFormat.ReturnCode != APIReturnCode.Success)
                    {
                        return retFormat;
                    }
                    print_info = retFormat.JsonDataTableExtn;
                }


                string sqlErrorMDB = string.Empty;

                string filCondition = "";
                // Doubled apostrophes are removed before ToQuotedIdList quotes each id; an empty
                // list adds no party condition and so covers every party.
                party_ids = party_ids.Replace("''", "");
                party_ids = ToQuotedIdList(party_ids);
                if (!string.IsNullOrWhiteSpace(party_ids))
                {
                    filCondition += " And P.id IN (" + (party_ids) + ")";
                }

                branch_ids = branch_ids.Replace("''", "");
                if (!string.IsNullOrWhiteSpace(branch_ids))
                {
                    AbIReportFilterItem filterItem = new AbIReportFilterItem();
                    filterItem.value = (branch_ids);
                    // The branch condition is built by AddFilter from the "IN ({0})" template,
                    // using the item-invoice-by-party report type as its context.
                    filCondition += FABReportService.AddFilter(extended_data, AbMenuMaster.RPT_ITEM_INVOICE_DETAIL_BY_PARTY, filterItem, " And TM.branch_id IN ({0}) ");
                }

                if (action == PrintOption.NoEmail)
                {
                    // " And 1=2" is always false in SQL, so in NoEmail mode the queries return
                    // tables with their columns but no rows.
                    filCondition += " And 1=2";
                }


                DataSet ds = null;

                if (print_type == 1)
                {
                    // The ledger statement path also applies the salesman filter and keeps only
                    // approved transactions.
                    filCondition += FABDataService.GetSalesmanFilter(extended_data, "P.sales_executive_id");

                    filCondition = filCondition + " And TM.approval_status = " + ((int)AbApprovalStatus.Approved).GetHashCode();

                    ds = DataAccess.GetData(extended_data,
                                                    DatabaseType.Online,
                                                    DataAccess.GetQuerySubType.Rpt_PartyLedger,
                                                    out sqlErrorMDB,
                                                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                    new QueryParamML(ParamTypeML.Date, period_from),
                                                    new QueryParamML(ParamTypeML.Date, period_to),
                                                    new QueryParamML(ParamTypeML.Int, (customer_vendor == 0 ? AbMenuMaster.Master_Customer : AbMenuMaster.Master_Vendor).GetHashCode()),
                                                    new QueryParamML(ParamTypeML.ReplaceInQuery, filCondition)
                                                    );

                    FABUtilityService.UpdateMenuString(extended_data, ds.Tables[0], "voucher_name", "ZoomType");

                    DataSet ds2 = DataAccess.GetData(extended_data,
                                                                   DatabaseType.Online,
                                                                   DataAccess.GetQuerySubType.Rpt_PartyLedgerOpeningClosingBalance,
                                                                   out sqlErrorMDB,
                                                                   new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                                   new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                                   new QueryParamML(ParamTypeML.Date, period_from),
                                                                   new QueryParamML(ParamTypeML.Date, period_to),
                                                                   new QueryParamML(ParamTypeML.Int, (customer_vendor == 0 ? AbMenuMaster.Master_Customer : AbMenuMaster.Master_Vendor).GetHashCode()),
                                                                   new QueryParamML(ParamTypeML.ReplaceInQuery, filCondition)
                                                                  );
                    // Opening and closing balances are added as an OpeningClosing table and
                    // passed, with the period start, to ModifyDataset_PartyLedgerInsertOpening.
                    ds2.Tables[0].TableName = "OpeningClosing";
                    ds.Tables.Add(ds2.Tables[0].Copy());
                    AbIReportFilter filter_data = new AbIReportFilter();
                    filter_data.period_from.value = period_from;
                    FABReportModifyDataset.ModifyDataset_PartyLedgerInsertOpening(ds, filter_data);
                    // RowType, voucher_id and ZoomType are added to any table lacking them before
                    // ModifyDataset_CashBankBook runs over the whole DataSet.
                    foreach (DataTable dt in ds.Tables)
                    {
                        if (!dt.Columns.Contains("RowType"))
                        {
                            dt.Columns.Add("RowType");
                        }
                        if (!dt.Columns.Contains("voucher_id"))
                        {
                            dt.Columns.Add("voucher_id");
                        }
                        if (!dt.Columns.Contains("ZoomType"))
                        {
                            dt.Columns.Add("ZoomType");
                        }
                    }
                    // ModifyDataset_CashBankBook receives PartyID, the party columns to carry, the
                    // voucher and date columns, Debit and Credit, and the Net/Balance and
                    // CurNet/CurBalance pairs.
                    FABReportModifyDataset.ModifyDataset_CashBankBook(ds, 
                                                                        DataAccess.GetQuerySubType.Rpt_PartyLedger,
                                                                        "PartyID", 
                                                                        new List<string>() { "Party", 
                                                                                                "party_print_name",
                                                                                                "PartyCode",
                                                                                                "CellNo",
                                                                                                "address",
                                                                                                "full_address"},
                                                                        "Voucher_no", 
                                                                        "ContraLedger",
                                                                        "voucher_id",
                                                                        "VDate",
                                                                        new List<string>() { "Debit", "Credit" },
                                                                        new List<FABReportModifyDataset.BalanceColumn>() 
                                                                        {
                                                                            new FABReportModifyDataset.BalanceColumn("Net", "Balance"),
                                                                            new FABReportModifyDataset.BalanceColumn("CurNet", "CurBalance")
                                                                        },
                                                                        filter_data);
                }
                else
                {
                    // The summary path passes the base currency code as an extra parameter.
                    ds = DataAccess.GetData(extended_data,
                                                DatabaseType.Online,
                                                DataAccess.GetQuerySubType.Rpt_Party_Account_Confirmation,
                                                out sqlErrorMDB,
                                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                new QueryParamML(ParamTypeML.Date, period_from),
                                                new QueryParamML(ParamTypeML.Date, period_to),
                                                new QueryParamML(ParamTypeML.Int, (customer_vendor == 0 ? AbMenuMaster.Master_Customer : AbMenuMaster.Master_Vendor).GetHashCode()),
                                                new QueryParamML(ParamTypeML.ReplaceInQuery, filCondition),
                                                new QueryParamML(ParamTypeML.String, com_gen_setup.base_currency_code)
                                                );
                }
                // The first table is returned as an object offline and as JSON online, before
                // company info is added.
                if (offlineparameters.offlinemode)
                {
                    retObject.objDataTable = ds.Tables[0];
                }
                else
                {
                    retObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                }

                // Company info for the period and user is fetched after the report data and
                // becomes the CompanyInfo table.
                DataSet val_company = DataAccess.GetData(extended_data,
                                                           DatabaseType.Online,
                                                           DataAccess.GetQuerySubType.Rpt_CompanyInfo,
                                                           out sqlErrorMDB,
                                                            new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                            new QueryParamML(ParamTypeML.Date, period_from),
                                                            new QueryParamML(ParamTypeML.Date, period_to),
                                                            new QueryParamML(ParamTypeML.Guid, extended_data.user_id)
                                                        );
                if (!string.IsNullOrWhiteSpace(sqlErrorMDB))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, sqlErrorMDB);
                }

                val_company.Tables[0].TableName = "CompanyInfo";
                // Rows[0] is read without a count check, so the company info query must return a
                // row.
                System.Data.DataRow drComany = val_company.Tables[0].Rows[0];

                retObject.JsonDataTableExtn = ABConvert.DataTableToJSon(val_company.Tables[0]);

                ds.Tables.Add(val_company.Tables[0].Copy());

                retObject.WriteDatasetSchema(ds);

                // NoEmail returns right after the schema is written, carrying the empty tables
                // produced by the 1=2 condition.
                if (action == PrintOption.NoEmail)
                {
                    return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
                }

                // date_to ends up holding the whole range text: the start and end short date
                // strings joined by "-".
                DateTime fromdate = ABConvert.ToDateTimeFromString(period_from);
                string date_from = fromdate.ToShortDateString();
                string dash = "-";
                fromdate = ABConvert.ToDateTimeFromString(period_to);
                string date_to = date_from + dash + fromdate.ToShortDateString();

                if (action == PrintOption.SendEmail)
                {
                    System.Data.DataSet dsMail = new System.Data.DataSet();
                    System.Data.DataTable dt = new DataTable();
                    List<string> lstPartyID = new List<string>();
                    // Mails go once per distinct PartyID that has an Email; later rows of the same
                    // party are skipped, and all of its rows are selected into its own table.
                    foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                    {


                        string emailAddressTo = ABConvert.ToString(dr["Email"]);
                        if (string.IsNullOrWhiteSpace(emailAddressTo))
                        {
                            continue;
                        }

                        string party_id = ABConvert.ToString(dr["PartyID"]);

                        if (lstPartyID.Contains(party_id))
                        {
                            continue;
                        }
                        lstPartyID.Add(party_id);

                        dt = ABConvert.ToDataTable(ds.Tables[0].Select("PartyID = '" + party_id + "'"));

                        string strMSG = "Party Account Confirmation for the Period " + date_to;

                        string body = "Dear Sir/Madam" + Environment.NewLine +
                                        "Please find the attached your account statement for the period  " + date_to +
                                        Environment.NewLine +
                                        "Request you to kindly confirm the same";

                        MailDetail mailDetail = new MailDetail();
                        mailDetail.mailtype = mailtypes.Email;
                        mailDetail.emailAddressTo = emailAddressTo;
                        mailDetail.strSubject = strMSG;
                        mailDetail.strMessage = body;
                        mailDetail.cc = "";
                        mailDetail.bcc = "";
                        mailDetail.emailfromDisplayName = ABConvert.ToString(drComany["company_name"]);
                        mailDetail.linkpath = string.Empty;

                        dsMail.Tables.Clear();
                        dsMail.Tables.Add(dt);
                        dsMail.Tables.Add(val_company.Tables[0].Copy());

                        DevExpress.XtraReports.UI.XtraReport report2 = DevExpress.XtraReports.UI.XtraReport.FromFile(print_info, true);
                        report2.DataSource = dsMail;
                        // PDF names combine the company code and the party's code, giving one file
                        // per party.
                        string pdf_file2 = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Document) + "\\PartyAccConfirmation_"   + ABConvert.ToString(drComany["company_code"])+ "_" + ABConvert.ToString(dr["PartyCode"]) + ".pdf";
                        report2.ExportToPdf(pdf_file2);
                        report2.Dispose();

                        mailDetail.lstAttachmentPaths = new List<string>() { pdf_file2 };
                        AbAsysncService.SendEmail(extended_data, mailDetail);
                    }
                    return new ABServiceRetObject(APIReturnCode.Success, "");

                }

                // Print mode renders every party into one PDF from the full DataSet,
                // OpeningClosing included when present.
                DevExpress.XtraReports.UI.XtraReport report1 = DevExpress.XtraReports.UI.XtraReport.FromFile(print_info, true);
                report1.DataSource = ds;
                string pdf_file1 = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Document) + "\\PartyAccConfirmation_" + ABConvert.ToString(drComany["company_code"]) + ".pdf";
                report1.ExportToPdf(pdf_file1);
                report1.Dispose();
                bool isBinarySizeExceeded = false;
                retObject.DocumentFile = ABConvert.FileToByteArray(pdf_file1, ABConvert.MaxArrayLength, out isBinarySizeExceeded);
                if (isBinarySizeExceeded)
                {
                    return new ABServiceRetObject(APIReturnCode.BinarySizeIsExceeded, "PDF File Size Exceeded");
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, ex.Message);
            }

            return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
        }

        /// <summary>
        /// Builds loan account confirmations for the given ledgers, detailed when print_type is 1
        /// and summarised otherwise. NoEmail returns data; any other action renders one PDF.
        /// </summary>
        public ABServiceRetObject GenerateLoanAccountConfirmation(string period_from,
                                                                        string period_to,
                                                                       string ledger_ids,
                                                                       string view_id,
                                                                       int print_type,
                                                                       PrintOption action)
        {
            if ((view_id) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : view_id");
            }
            if ((period_from) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : period_from");
            }
            if ((period_to) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : period_to");
            }
            if ((ledger_ids) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : ledger_ids");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            if (string.IsNullOrWhiteSpace(period_from))
            {
                period_from = ABConvert.ToDateTimeString(DateTime.Now);
            }
            if (string.IsNullOrWhiteSpace(period_to))
            {
                period_to = ABConvert.ToDateTimeString(DateTime.Now);
            }

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                AbICompanyGeneralSetup cmpsetup = ServerStatic.GetCompanyGeneralSetup(extended_data);

                string print_info = string.Empty;
                if (action != PrintOption.NoEmail)
                {
                    AbMenuMaster report_type = AbMenuMaster.RPT_Loan_Account_Confirmation;
                    ABServiceRetObject retFormat = FABUtilityService.GetPrintFormatDetailNew(report_type.GetHashCode(), "", view_id, false);
                    if (retFormat.ReturnCode != APIReturnCode.Success)
                    {
                        return retFormat;
                    }
                    print_info = retFormat.JsonDataTableExtn;
                }


                string sqlErrorMDB = string.Empty;

                string filCondition = "";
                ledger_ids = ledger_ids.Replace("''", "");
                // Ledger ids are cleaned and quoted the same way as party ids in the party
                // confirmation; an empty list adds no ledger condition.
                ledger_ids = ToQuotedIdList(ledger_ids);
                if (!string.IsNullOrWhiteSpace(ledger_ids))
                {
                    filCondition += " And tm.gl_id IN (" + (ledger_ids) + ")";
                }

                if (action == PrintOption.NoEmail)
                {
                    filCondition += " And 1=2";
                }


                DataSet ds = null;

                if (print_type == 1)
                {
                    ds = DataAccess.GetData(extended_data,
                                                    DatabaseType.Online,
                                                    DataAccess.GetQuerySubType.Rpt_LoanAccountsConfirmation,
                                                    out sqlErrorMDB,
                                                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                    new QueryParamML(ParamTypeML.Date, period_from),
                                                    new QueryParamML(ParamTypeML.Date, period_to),
                                                    new QueryParamML(ParamTypeML.ReplaceInQuery, filCondition)
                                                    );
                }
                else
                {
                    // The summary query also takes the base currency code.
                    ds = DataAccess.GetData(extended_data,
                                                                                       DatabaseType.Online,
                                                                                       DataAccess.GetQuerySubType.Rpt_LoanAccountsConfirmationSummary,
                                                                                       out sqlErrorMDB,
                                                                                       new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                                                       new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                                                       new QueryParamML(ParamTypeML.Date, period_from),
                                                                                       new QueryParamML(ParamTypeML.Date, period_to),
                                                                                       new QueryParamML(ParamTypeML.ReplaceInQuery, filCondition),
                                                                                       new QueryParamML(ParamTypeML.String, cmpsetup.base_currency_code)
                                                                                       );
                }
                if (offlineparameters.offlinemode)
                {
                    retObject.objDataTable = ds.Tables[0];
                }
                else
                {
                    retObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                }
                DataSet val_company = DataAccess.GetData(extended_data,
                                                           DatabaseType.Online,
                                                           DataAccess.GetQuerySubType.Rpt_CompanyInfo,
                                                           out sqlErrorMDB,
                                                            new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                            new QueryParamML(ParamTypeML.Date, period_from),
                                                            new QueryParamML(ParamTypeML.Date, period_to),
                                                            new QueryParamML(ParamTypeML.Guid, extended_data.user_id)
                                                        );
                if (!string.IsNullOrWhiteSpace(sqlErrorMDB))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, sqlErrorMDB);
                }

                val_company.Tables[0].TableName = "CompanyInfo";
                // The first company info row is read directly, so that query must return a row.
                System.Data.DataRow drComany = val_company.Tables[0].Rows[0];

                retObject.JsonDataTableExtn = ABConvert.DataTableToJSon(val_company.Tables[0]);

                ds.Tables.Add(val_company.Tables[0].Copy());

                retObject.WriteDatasetSchema(ds);

                if (action == PrintOption.NoEmail)
                {
                    return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
                }
                
                DevExpress.XtraReports.UI.XtraReport report1 = DevExpress.XtraReports.UI.XtraReport.FromFile(print_info, true);
                report1.DataSource = ds;
                string pdf_file1 = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Document) + "\\LoanAccConfirmation_" + ABConvert.ToString(drComany["company_code"]) + ".pdf";
                report1.ExportToPdf(pdf_file1);
                report1.Dispose();
                bool isBinarySizeExceeded = false;
                retObject.DocumentFile = ABConvert.FileToByteArray(pdf_file1, ABConvert.MaxArrayLength, out isBinarySizeExceeded);
                if (isBinarySizeExceeded)
                {
                    return new ABServiceRetObject(APIReturnCode.BinarySizeIsExceeded, "PDF File Size Exceeded");
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, ex.Message);
            }

            return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
        }

        /// <summary>
        /// Builds customer payment reminders: print_type 0 lists outstanding bills, 1 a ledger
        /// statement, 2 a balance statement with due-based outstanding. Results are returned as
        /// data, printed to one PDF, or sent per party by email or WhatsApp, or by SMS for type 2.
        /// </summary>
        public ABServiceRetObject GeneratePaymentReminder(string period_from,
                                                            string period_to,
                                                           string party_ids,
                                                           string view_id,
                                                            int print_type,
                                                            PrintOption action,
                                                            AbPaymentLink payment_link
                                                          , string cc_email,
                                                          string salesman_ids,
                                                          string territory_ids,
                                                          string party_category_ids)
        {
            if ((period_from) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : period_from");
            }
            if ((period_to) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : period_to");
            }
            if ((party_ids) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : party_ids");
            }
            if ((cc_email) == null)
            {
                cc_email = "";
            }
            if ((view_id) == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : view_id");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.GeneralError, "Error");
            if (string.IsNullOrWhiteSpace(period_from))
            {
                period_from = ABConvert.ToDateTimeString(DateTime.Now);
            }
            if (string.IsNullOrWhiteSpace(period_to))
            {
                period_to = ABConvert.ToDateTimeString(DateTime.Now);
            }

            // offline picks the SQL dialect below: the val/iif form when isMDBDataModeforService
            // is true, the ifnull/case form otherwise.
            bool offline = offlineparameters.isMDBDataModeforService();

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extended_data == null)
                {
                    return retObject;
                }

                AbICompanyGeneralSetup com_general_setup = ServerStatic.GetCompanyGeneralSetup(extended_data);
                AbIFinanceSetup finance_setup = ServerStatic.GetCompanyFinanceSetup(extended_data);

                string print_info = string.Empty;
                if (action != PrintOption.NoEmail)
                {
                    AbMenuMaster report_type = AbMenuMaster.RPT_Payment_Reminder;
                    ABServiceRetObject retFormat = FABUtilityService.GetPrintFormatDetailNew(report_type.GetHashCode(), "", view_id, false);
                    if (retFormat.ReturnCode != APIReturnCode.Success)
                    {
                        return retFormat;
                    }
                    print_info = retFormat.JsonDataTableExtn;
                }

                
                DataSet ds = null;
                DataSet ds3 = null;
                string val = string.Empty;
                string filCondition = "";
                string filCondition2 = "";
                if (action == PrintOption.NoEmail)
                {
                    // NoEmail adds the always-false condition before any branch builds its filter,
                    // so each branch queries with it.
                    filCondition += " And 1=2";
                }

                // Each id list has apostrophes and backslashes stripped, then is wrapped and split
                // into quoted items; "a,b" becomes "'a','b'", and an empty list becomes "''" and
                // then "", adding no condition.
                party_ids = party_ids.Replace("'", "").Replace("\\", "");
                party_ids = "'" + party_ids.Replace(",", "','") + "'";
                party_ids = party_ids.Replace("''", "");
                
                // Null salesman, territory and category lists are read as empty.
                salesman_ids = (salesman_ids ?? "").Replace("'", "").Replace("\\", "");
                salesman_ids = "'" + salesman_ids.Replace(",", "','") + "'";
                salesman_ids = salesman_ids.Replace("''", "");

                territory_ids = (territory_ids ?? "").Replace("'", "").Replace("\\", "");
                territory_ids = "'" + territory_ids.Replace(",", "','") + "'";
                territory_ids = territory_ids.Replace("''", "");

                party_category_ids = (party_category_ids ?? "").Replace("'", "").Replace("\\", "");
                party_category_ids = "'" + party_category_ids.Replace(",", "','") + "'";
                party_category_ids = party_category_ids.Replace("''", "");

                string fieldname = "";
                // Type 0 filters on the outstanding query's OS and mst_party aliases; types 1 and
                // 2 filter on P.
                if (print_type == 0)
                {
                    if (!string.IsNullOrWhiteSpace(party_ids))
                    {
                        filCondition += " And OS.party_id IN (" + (party_ids) + ")";
                    }
                    if (!string.IsNullOrWhiteSpace(salesman_ids))
                    {
                        filCondition += " And mst_party.sales_executive_id IN (" + (salesman_ids) + ")";
                    }
                    if (!string.IsNullOrWhiteSpace(territory_ids))
                    {
                        filCondition += " And mst_party.territory_id IN (" + (territory_ids) + ")";
                    }
                    if (!string.IsNullOrWhiteSpace(party_category_ids))
                    {
                        filCondition += " And mst_party.party_category_id IN (" + (party_category_ids) + ")";
                    }
                    if (offline)
                    { 
                    // The subquery keeps parties whose net, debit_credit 0 amounts minus the
                    // others, up to @2 (period_to in this query) is not zero. Debits 500 and
                    // credits 200 give 300 and are kept; equal sides give 0 and are dropped.
                    filCondition += " and OS.party_id in (Select distinct party_id from et_transaction_master as P where P.company_id = @1 and P.enterprise_id = @0 and vdate <= @2 group by P.party_id having val(sum(iif(P.debit_credit = 0, P.amount, -P.amount)) & '') <> 0) ";
                    // filCondition2 is a having clause that drops outstanding groups netting to
                    // zero.
                    filCondition2 = " having Sum(iif(OS.debit_credit = 0, OS.amount, - OS.amount)) <> 0 ";
                    }
                    else
                    {
                        // The online form of the same condition; ifnull turns a null sum into 0,
                        // which is dropped.
                        filCondition += " and OS.party_id in (Select distinct party_id from et_transaction_master as P where P.company_id = @1 and P.enterprise_id = @0 and vdate <= @2 group by P.party_id having ifnull(sum(case when P.debit_credit = 0 then P.amount else -P.amount end), 0) <> 0) ";
                        filCondition2 = " having Sum(case when OS.debit_credit = 0 then OS.amount else - OS.amount end) <> 0 ";
                    }


                    filCondition += FABDataService.GetSalesmanFilter(extended_data, "mst_party.sales_executive_id");

                    // IsOutStanding_SubPartyLevel picks the outstanding query with or without a
                    // party-wise break-up; period_to is its @2.
                    ds = DataAccess.GetData(extended_data,
                                                                DatabaseType.Online,
                                                                finance_setup.IsOutStanding_SubPartyLevel() ? DataAccess.GetQuerySubType.Rpt_OutStandings : DataAccess.GetQuerySubType.Rpt_OutStandingsWithoutPartyWiseBreakUp,
                                                                out val,
                                                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                                new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                                new QueryParamML(ParamTypeML.Date, period_to),
                                                                new QueryParamML(ParamTypeML.Int, AbLedgerNature.Customer.GetHashCode()),
                                                                new QueryParamML(ParamTypeML.ReplaceInQuery, filCondition),
                                                                new QueryParamML(ParamTypeML.ReplaceInQuery, filCondition2)
                                                                );

                    // fieldname names the party column used later to group rows per party:
                    // party_id here, PartyID for the other types.
                    fieldname = "party_id";
                }
                else if (print_type == 1)
                {
                    if (!string.IsNullOrWhiteSpace(party_ids))
                    {
                        filCondition += " And P.id IN (" + (party_ids) + ")";
                    }
                    if (!string.IsNullOrWhiteSpace(salesman_ids))
                    {
                        filCondition += " And P.sales_executive_id IN (" + (salesman_ids) + ")";
                    }
                    if (!string.IsNullOrWhiteSpace(territory_ids))
                    {
                        filCondition += " And P.territory_id IN (" + (territory_ids) + ")";
                    }
                    if (!string.IsNullOrWhiteSpace(party_category_ids))
                    {
                        filCondition += " And P.party_category_id IN (" + (party_category_ids) + ")";
                    }
                    if (offline)
                    {
                        // For types 1 and 2 the subquery uses @3, which is period_to because
                        // period_from is @2 in these queries, and keeps only nets above zero.
                        // Debits 200 and credits 500 give -300, so that party gets no reminder.
                        filCondition += " and P.ID in (Select distinct party_id from et_transaction_master as P where P.company_id = @1 and P.enterprise_id = @0 and vdate <= @3 group by P.party_id having val(sum(iif(P.debit_credit = 0, P.amount, -P.amount)) & '') > 0) ";
                    }
                    else
                    {
                        filCondition += " and P.ID in (Select distinct party_id from et_transaction_master as P where P.company_id = @1 and P.enterprise_id = @0 and vdate <= @3 group by P.party_id having ifnull(sum(case when P.debit_credit = 0 then P.amount else -P.amount end), 0) > 0) ";
                    }

                    filCondition += FABDataService.GetSalesmanFilter(extended_data, "P.sales_executive_id");

                    // Only approved transactions count in the ledger statement.
                    filCondition = filCondition + " And TM.approval_status = " + ((int)AbApprovalStatus.Approved).GetHashCode();

                    ds = DataAccess.GetData(extended_data,
                                                    DatabaseType.Online,
                                                    DataAccess.GetQuerySubType.Rpt_PartyLedger,
                                                    out val,
                                                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                    new QueryParamML(ParamTypeML.Date, period_from),
                                                    new QueryParamML(ParamTypeML.Date, period_to),
                                                    new QueryParamML(ParamTypeML.Int, AbMenuMaster.Master_Customer.GetHashCode()),
                                                    new QueryParamML(ParamTypeML.ReplaceInQuery, filCondition)
                                                    );
                    FABUtilityService.UpdateMenuString(extended_data, ds.Tables[0], "voucher_name", "ZoomType");

                    fieldname = "PartyID";

                    DataSet ds2 = DataAccess.GetData(extended_data,
                                                                  DatabaseType.Online,
                                                                  DataAccess.GetQuerySubType.Rpt_PartyLedgerOpeningClosingBalance,
                                                                  out val,
                                                                  new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                                  new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                                  new QueryParamML(ParamTypeML.Date, period_from),
                                                                  new QueryParamML(ParamTypeML.Date, period_to),
                                                                  new QueryParamML(ParamTypeML.Int, AbMenuMaster.Master_Customer.GetHashCode()),
                                                                  new QueryParamML(ParamTypeML.ReplaceInQuery, filCondition)
                                                                 );
                    ds2.Tables[0].TableName = "OpeningClosing";
                    ds.Tables.Add(ds2.Tables[0].Copy());
                    AbIReportFilter filter_data = new AbIReportFilter();
                    filter_data.period_from.value = period_from;
                    FABReportModifyDataset.ModifyDataset_PartyLedgerInsertOpening(ds, filter_data);
                    foreach (DataTable dt in ds.Tables)
                    {
                        if (!dt.Columns.Contains("RowType"))
                        {
                            dt.Columns.Add("RowType");
                        }
                        if (!dt.Columns.Contains("voucher_id"))
                        {
                            dt.Columns.Add("voucher_id");
                        }
                        if (!dt.Columns.Contains("ZoomType"))
                        {
                            dt.Columns.Add("ZoomType");
                        }
                    }
                    FABReportModifyDataset.ModifyDataset_CashBankBook(ds,
                                                                        DataAccess.GetQuerySubType.Rpt_PartyLedger,
                                                                        "PartyID",
                                                                        new List<string>() { "Party",
                                                                                                "party_print_name",
                                                                                                "PartyCode",
                                                                                                "CellNo",
                                                                                                "address",
                                                                                                "full_address"},
                                                                        "Voucher_no",
                                                                        "ContraLedger",
                                                                        "voucher_id",
                                                                        "VDate",
                                                                        new List<string>() { "Debit", "Credit" },
                                                                        new List<FABReportModifyDataset.BalanceColumn>()
                                                                        {
                                                                            new FABReportModifyDataset.BalanceColumn("Net", "Balance"),
                                                                            new FABReportModifyDataset.BalanceColumn("CurNet", "CurBalance")
                                                                        },
                                                                        filter_data);
                }
                else if (print_type == 2)
                {
                    // Balance statements use the same P filters and positive-net rule as the
                    // ledger statement but no salesman or approval condition.
                    if (!string.IsNullOrWhiteSpace(party_ids))
                    {
                        filCondition += " And P.id IN (" + (party_ids) + ")";
                    }
                    if (!string.IsNullOrWhiteSpace(salesman_ids))
                    {
                        filCondition += " And P.sales_executive_id IN (" + (salesman_ids) + ")";
                    }
                    if (!string.IsNullOrWhiteSpace(territory_ids))
                    {
                        filCondition += " And P.territory_id IN (" + (territory_ids) + ")";
                    }
                    if (!string.IsNullOrWhiteSpace(party_category_ids))
                    {
                        filCondition += " And P.party_category_id IN (" + (party_category_ids) + ")";
                    }
                    if (offline)
                    {
                        filCondition += " and P.ID in (Select distinct party_id from et_transaction_master as P where P.company_id = @1 and P.enterprise_id = @0 and vdate <= @3 group by P.party_id having val(sum(iif(P.debit_credit = 0, P.amount, -P.amount)) & '') > 0) ";
                    }
                    else
                    {
                        filCondition += " and P.ID in (Select distinct party_id from et_transaction_master as P where P.company_id = @1 and P.enterprise_id = @0 and vdate <= @3 group by P.party_id having ifnull(sum(case when P.debit_credit = 0 then P.amount else -P.amount end), 0) > 0) ";
                    }

                    ds = DataAccess.GetData(extended_data,
                                                    DatabaseType.Online,
                                                    DataAccess.GetQuerySubType.Rpt_Party_Account_Confirmation,
                                                    out val,
                                                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                    new QueryParamML(ParamTypeML.Date, period_from),
                                                    new QueryParamML(ParamTypeML.Date, period_to),
                                                    new QueryParamML(ParamTypeML.Int, AbMenuMaster.Master_Customer.GetHashCode()),
                                                    new QueryParamML(ParamTypeML.ReplaceInQuery, filCondition),
                                                    new QueryParamML(ParamTypeML.String, com_general_setup.base_currency_code)
                                                    );

                    // Due-based outstanding is looked up only when confirmation data exists; the
                    // decimal column is added first so every row has it.
                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        ds.Tables[0].Columns.Add("outstanding_due_based", typeof(decimal));
                        //outstanding due based
                        ds3 = DataAccess.GetData(extended_data,
                                                DatabaseType.Online,
                                                finance_setup.IsOutStanding_SubPartyLevel() ? DataAccess.GetQuerySubType.Rpt_OutStandingsDueBased : DataAccess.GetQuerySubType.Rpt_OutStandingsDueBasedWithoutPartyWiseBreakUp,
                                                out val,
                                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id),
                                                new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                new QueryParamML(ParamTypeML.Date, period_to),
                                                new QueryParamML(ParamTypeML.Int, AbLedgerNature.Customer.GetHashCode()),
                                                new QueryParamML(ParamTypeML.ReplaceInQuery, ""),
                                                new QueryParamML(ParamTypeML.ReplaceInQuery, "")
                                                );
                        // ds3 is fetched with empty filters for all customers up to period_to.
                        // Each row takes outstanding_lc of the first ds3 row with the same
                        // party_id, and a row without a match keeps a null in the new column.
                        if (!AbValidateData.IsNotValidDataSet(ds3))
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                DataRow[] drs = ds3.Tables[0].Select("party_id = '" + ABConvert.ToGuid(dr["PartyID"]) + "'");
                                if (drs != null && drs.Length > 0)
                                {
                                    dr["outstanding_due_based"] = drs[0]["outstanding_lc"];
                                }
                            }
                        }
                    }

                    fieldname = "PartyID";
                }


                // val holds the error text of the last query run in the chosen branch; a non-empty
                // value ends processing with that text.
                if (!string.IsNullOrWhiteSpace(val))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, val);
                }

                // The first table is renamed Table, the same name each per-party mail table gets
                // below.
                ds.Tables[0].TableName = "Table";

                if (offlineparameters.offlinemode)
                {
                    retObject.objDataTable = ds.Tables[0];
                }
                else
                {
                    retObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                }

                DataSet val_company = DataAccess.GetData(extended_data,
                                                           DatabaseType.Online,
                                                           DataAccess.GetQuerySubType.Rpt_CompanyInfo,
                                                           out val,
                                                            new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                                            new QueryParamML(ParamTypeML.Date, period_from),
                                                            new QueryParamML(ParamTypeML.Date, period_to),
                                                            new QueryParamML(ParamTypeML.Guid, extended_data.user_id)
                                                        );
                if (!string.IsNullOrWhiteSpace(val))
                {
                    return new ABServiceRetObject(APIReturnCode.GeneralError, val);
                }

                val_company.Tables[0].TableName = "CompanyInfo";
                System.Data.DataRow drComany = val_company.Tables[0].Rows[0];

                retObject.JsonDataTableExtn = ABConvert.DataTableToJSon(val_company.Tables[0]);

                ds.Tables.Add(val_company.Tables[0].Copy());

                retObject.WriteDatasetSchema(ds);

                if (action == PrintOption.NoEmail)
                {
                    return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
                }

                string currency = (ServerStatic.GetCompanyGeneralSetup(extended_data)).base_currency_code;

                // Update commands for each contacted party collect here and run in one SetData
                // call after the loop.
                List<SetDataInfo> lstSetData = new List<SetDataInfo>();

                if (action == PrintOption.SendEmail || action == PrintOption.SendWhatsapp)
                {
                    System.Data.DataSet dsMail = new System.Data.DataSet();
                    System.Data.DataTable dt = new DataTable();
                    List<string> lstPartyID = new List<string>();
                    foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                    {


                        string emailAddressTo = ABConvert.ToString(dr["Email"]);
                        string dialingCode = ABConvert.ToString(dr["CellNo"]);
                        // Email needs an Email value and WhatsApp a CellNo; rows without the one
                        // needed are skipped. Each party is then handled once, on its first usable
                        // row.
                        if (action == PrintOption.SendEmail && string.IsNullOrWhiteSpace(emailAddressTo))
                        {
                            continue;
                        }
                        if (action == PrintOption.SendWhatsapp && string.IsNullOrWhiteSpace(dialingCode))
                        {
                            continue;
                        }

                        string partyID = ABConvert.ToString(dr[fieldname]);

                        if (lstPartyID.Contains(partyID))
                        {
                            continue;
                        }
                        lstPartyID.Add(partyID);

                        // All rows of the party are selected into one table for its own PDF.
                        dt = ABConvert.ToDataTable(ds.Tables[0].Select(fieldname + " = '" + partyID + "'"));


                        string strMSG = "Outstanding Payment as on  " + ABConvert.ToDateTimeFromString(period_to).ToString("dd/MM/yyyy");
                        string body = "";
                        if (print_type == 0)
                        {
                            body = "Dear Sir/Madam" + Environment.NewLine +
                                            Environment.NewLine + "Please find enclosed herewith statement of Bills outstanding for payment as on date. " +
                                            Environment.NewLine +
                            Environment.NewLine + "We request you to kindly procees the same and release payment at the earliest. " +
                               Environment.NewLine +
                            Environment.NewLine + "Please call us if you find any discrepancy." +
                               Environment.NewLine +
                            Environment.NewLine + "Thanks for your support and co-operation " + Environment.NewLine +
                            Environment.NewLine + "for "
                            + ABConvert.ToString(drComany["company_name"]);

                            string url = "";
                            // For outstanding bills a payment link is requested for the first
                            // row's Balance under a new GUID. On Success the link text from
                            // Message is appended to the body; otherwise the message goes without
                            // it.
                            var output = FABDataService.InitiatePaymentLink(extended_data, AbMenuMaster.RPT_OUTSTANDING,
                                payment_link, Guid.NewGuid().ToString(), "",
                                ABConvert.ToDouble(dr["Balance"]), ABConvert.ToString(dr[fieldname]));

                            if (output.ReturnCode == APIReturnCode.Success)
                            {
                                url = output.Message;
                                body += System.Environment.NewLine + Environment.NewLine + "Please click on this link " + url + " to make payment";
                            }
                        }
                        else if (print_type == 1)
                        {
                            body = "Dear Sir/Madam " + Environment.NewLine + Environment.NewLine + "Please find enclosed herewith your ledger statement. Request you to process and release outstanding payment at the earliest " + Environment.NewLine +
                            Environment.NewLine + "Please call us if you find any discrepancy. " + Environment.NewLine +
                             Environment.NewLine + "Thanks for your support and co-operation. " + Environment.NewLine + Environment.NewLine + "for " + ABConvert.ToString(drComany["company_name"]);

                        }
                        else if (print_type == 2)
                        {
                            // The balance statement quotes the first row's Balance, formatted with
                            // the base currency code and "," separators.
                            body = "Dear Sir/Madam " + Environment.NewLine + Environment.NewLine + "Please note that as per our books of accounts , an sum of " + ABConvert.ToCurrencyFormat(ABConvert.ToString(dr["Balance"]), currency, ",") + " remains unpaid. " + Environment.NewLine +
                       Environment.NewLine + "We request you to kindly procees the balance and release payment at the earliest. " + Environment.NewLine +
                        Environment.NewLine + "Please call us if you find any discrepancy. " + Environment.NewLine +
                         Environment.NewLine + "Thanks for your support and co-operation " + Environment.NewLine + Environment.NewLine + "for " + ABConvert.ToString(drComany["company_name"]);

                        }

                        dt.TableName = "Table";

                        dsMail.Tables.Clear();
                        dsMail.Tables.Add(dt);
                        dsMail.Tables.Add(val_company.Tables[0].Copy());

                        DevExpress.XtraReports.UI.XtraReport report2 = DevExpress.XtraReports.UI.XtraReport.FromFile(print_info, true);
                        report2.DataSource = dsMail;
                        // Each party's PDF is named from the company code and PartyCode and is
                        // attached to whichever message is sent.
                        string pdf_file2 = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Document) + "\\AccountStatement_" + ABConvert.ToString(drComany["company_code"]) + "_" + ABConvert.ToString(dr["PartyCode"]) + ".pdf";
                        report2.ExportToPdf(pdf_file2);
                        report2.Dispose();

                        if (action == PrintOption.SendEmail)
                        {
                            MailDetail mailDetail = new MailDetail();
                            mailDetail.mailtype = mailtypes.Email;
                            mailDetail.emailAddressTo = emailAddressTo;
                            mailDetail.strSubject = strMSG;
                            mailDetail.strMessage = body;
                            mailDetail.cc =  cc_email;
                            mailDetail.bcc = "";
                            mailDetail.emailfromDisplayName = ABConvert.ToString(drComany["company_name"]);
                            mailDetail.linkpath = string.Empty;
                            mailDetail.lstAttachmentPaths = new List<string>() { pdf_file2 };
                            AbAsysncService.SendEmail(extended_data, mailDetail);
                        }
                        else if (action == PrintOption.SendWhatsapp)
                        {
                            // For WhatsApp, line-break and bold markers are replaced or removed
                            // from the body before it is sent with the PDF.
                            body = body.Replace("<\br>", Environment.NewLine).Replace("<\b>", "").Replace("<b>", "");
                            ABEmailUtility.SendWhatsAppMessage(extended_data, dialingCode, body, ABMessageType.SMS, new List<string>() { pdf_file2 });
                        }
                        // last_email_date is set for every party contacted, by email and WhatsApp
                        // alike.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                            new QueryParamML(ParamTypeML.ReplaceInQuery, "update mst_party set last_email_date = now() where id = '" + partyID + "' ")
                            ));
                    }
                    // Success is returned after the batched updates are submitted.
                    DataAccess.SetData(extended_data, lstSetData);
                    return new ABServiceRetObject(APIReturnCode.Success, "");

                }
                else if (action == PrintOption.SendSMS)
                {
                    // SMS is sent only for balance statements; other print types return the
                    // prepared data as success and send nothing.
                    if (print_type == 2)
                    {
                        foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                        {
                            string dialingCode = ABConvert.ToString(dr["CellNo"]);
                            // Rows without a CellNo or with a Balance of zero or less are skipped.
                            if (string.IsNullOrWhiteSpace(dialingCode) || ABConvert.ToDouble(dr["Balance"]) <= 0d)
                            {
                                continue;
                            }

                            string company_typeName = ABConvert.ToString(drComany["company_name"]);
                            // Company names longer than 31 characters are cut to their first 30: a
                            // 32-character name becomes 30 characters, while a 31-character name
                            // is kept whole.
                            if (company_typeName.Length > 31)
                            {
                                company_typeName = company_typeName.Substring(0, 30);
                            }

                            string company_template_id = "";
                            string currency_symbol = ABConvert.ToCurrencyFormat(ABConvert.ToString(dr["Balance"]), currency, ",");
                            // A non-zero due-based outstanding is appended to the amount text
                            // after " OS Due Based: ".
                            if (ABConvert.ToDouble(dr["outstanding_due_based"]) != 0d)
                            {
                                currency_symbol = currency_symbol + " OS Due Based: " + ABConvert.ToCurrencyFormat(ABConvert.ToString(dr["outstanding_due_based"]), currency, ",");
                            }

                            string message_body = ABEmailUtility.GetSMSString(ABSMSType.PaymentReminder, out company_template_id,
                                company_typeName,
                                currency_symbol);

                            string url = "";
                            // When a payment link is issued, the message switches to the template
                            // with the link, which carries only the Balance, so the due-based text
                            // is dropped.
                            var output = FABDataService.InitiatePaymentLink(extended_data, AbMenuMaster.RPT_OUTSTANDING,
                                payment_link, Guid.NewGuid().ToString(), "",
                                ABConvert.ToDouble(dr["Balance"]), ABConvert.ToString(dr[fieldname]));
                            if (output.ReturnCode == APIReturnCode.Success)
                            {
                                url = output.Message;
                                message_body = ABEmailUtility.GetSMSString(ABSMSType.PaymentReminderWithLink, out company_template_id,
                                    company_typeName,
                                    ABConvert.ToCurrencyFormat(ABConvert.ToString(dr["Balance"]), currency, ","),
                                    url);
                            }

                            // The template id chosen by GetSMSString is sent with the message, and
                            // last_sms_date is queued for the party.
                            ABEmailUtility.SendGenericSMS(extended_data,
                                                            dialingCode,
                                                            message_body,
                                                            ABMessageType.SMS,
                                                            company_template_id,
                                                            true);

                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                      new QueryParamML(ParamTypeML.ReplaceInQuery, "update mst_party set last_sms_date = now() where id = '" + ABConvert.ToString(dr[fieldname]) + "' ")
                      ));
                        }
                        DataAccess.SetData(extended_data, lstSetData);
                        return new ABServiceRetObject(APIReturnCode.Success, "");
                    }
                    return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
                }

                // Print mode renders all parties into one PaymentReminder PDF, read back under the
                // MaxArrayLength cap.
                DevExpress.XtraReports.UI.XtraReport report1 = DevExpress.XtraReports.UI.XtraReport.FromFile(print_info, true);
                report1.DataSource = ds;
                string pdf_file1 = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Document) + "\\PaymentReminder_" + ABConvert.ToString(drComany["company_code"]) + ".pdf";
                report1.ExportToPdf(pdf_file1);
                report1.Dispose();
                bool isBinarySizeExceeded = false;
                retObject.DocumentFile = ABConvert.FileToByteArray(pdf_file1, ABConvert.MaxArrayLength, out isBinarySizeExceeded);
                if (isBinarySizeExceeded)
                {
                    return new ABServiceRetObject(APIReturnCode.BinarySizeIsExceeded, "PDF File Size Exceeded");
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GeneralError, ex.Message);
            }

            return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
        }

        /// <summary>
        /// Turns a comma-separated id list into a quoted SQL list: each item loses apostrophes and
        /// backslashes, is trimmed, and is dropped when empty. "a, 'b',,c" gives "'a','b','c'", and
        /// an empty string gives "".
        /// </summary>
        private static string ToQuotedIdList(string ids)
        {
            List<string> lstIds = new List<string>();
            foreach (string id in ids.Split(','))
            {
                string clean = id.Replace("'", "").Replace("\\", "").Trim();
                if (clean != "")
                {
                    lstIds.Add("'" + clean + "'");
                }
            }
            return string.Join(",", lstIds);
        }
    }
}
