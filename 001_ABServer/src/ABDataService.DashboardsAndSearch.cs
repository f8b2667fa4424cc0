/*
 * Serves dashboard, search, report, import and OTP requests. Most public methods first resolve the
 * caller's context (enterprise, company, user, database) through APIExtendedData.GetExtendedData.
 * They then run one or more queries through FABDataService.GetMisc, DataAccess.GetData or the
 * widget and report helpers, and usually return the first result table as JSON in an
 * ABServiceRetObject. Each method starts from an OtherError "Error" object and returns early with
 * an InvalidInput, SubscriptionExpired or OtherError object when a check or query fails; success
 * usually goes through AbGeneralFunction.ReturnOK. GetVendorForEnterprise and the two pull methods
 * do not read the caller's context; they build a fresh context that holds only the database name
 * resolved from enterprise_id. Most methods log and return exception messages from a catch block,
 * but the TDS dashboard, both pull methods and OTP generation have none.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Returns non-zero cash and bank balances from approved transactions in two shapes: per
        /// ledger in JsonDataTable, and totalled per Cash/Bank label in JsonDataTableExtn. Both
        /// queries use the same filters, so the totals match the sum of the ledger rows. For
        /// example, a ledger debited 500 and credited 200 appears as 300, and a ledger that nets to
        /// 0 is dropped by the HAVING clause.
        /// </summary>
        public ABServiceRetObject GetDashboardDataCashBankDetail()
        {
            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            string error_message = "";
            try
            {
                // GetExtendedData is given ret_object, and when it yields null that same object is
                // returned, so whatever it carries reaches the caller.
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret_object);
                if (extended_data == null) return ret_object;
                // Subscription expiry is tested before any query runs and short-circuits with its
                // own return code.
                if (FABDataService.IsSubscriptionExpired(extended_data)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                // The branch ids are placed verbatim inside a NOT IN list, so the value must
                // already read as a comma-separated SQL list.
                string skip_branch_ids = FABDataService.GetSkipBranchID(extended_data);
                string qry_skip_branch_id = "";
                // A blank skip list adds no branch condition at all, so every branch of the
                // company is counted.
                if (!string.IsNullOrWhiteSpace(skip_branch_ids) )
                {
                    qry_skip_branch_id = " and tm.branch_id not in (" + skip_branch_ids + ") ";
                }

                // The CASE labels cash_bank_type Cash as 'Cash' and anything else as 'Bank'; this
                // is exact here because the WHERE clause keeps only those two types. debit_credit
                // 0 adds the amount and any other value subtracts it. ifnull(approval_status, 0) =
                // 1 keeps only approved rows, so a null status counts as unapproved. Rows whose
                // gl_id matches no ledger drop out, because the WHERE clause tests
                // mst_ledger.cash_bank_type.
                DataSet temp_ds = FABDataService.GetMisc(extended_data, "select (case when mst_ledger.cash_bank_type = " + (int)AbCashBankType.Cash +
                                                            " then 'Cash' else 'Bank' end) as type, tm.gl_id, mst_ledger.name as gl_name, " +
                                                            " sum(case when tm.debit_credit = 0 then tm.amount else -tm.amount end) as amount " +
                                                            " from et_transaction_master tm " +
                                                            " left outer join mst_ledger on mst_ledger.id = tm.gl_id " +
                                                            " where tm.enterprise_id = '" + extended_data.enterprise_id + "' and tm.company_id = '" + extended_data.company_id + "' " +
                                                            " and ifnull(tm.approval_status, 0) = 1 " + qry_skip_branch_id +     
                                                            " and mst_ledger.cash_bank_type in (" + (int)AbCashBankType.Cash + ", " + (int)AbCashBankType.Bank + ") " +
                                                            " group by (case when mst_ledger.cash_bank_type = " + (int)AbCashBankType.Cash +
                                                            " then 'Cash' else 'Bank' end), tm.gl_id, mst_ledger.name " + 
                                                            " having sum(case when tm.debit_credit = 0 then tm.amount else -tm.amount end) <> 0 " +
                                                            "", DatabaseType.Online, out error_message);
                // error_message is an out argument assigned by each GetMisc call, so this check
                // sees only the per-ledger query's outcome.
                if (!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }
                // An unusable data set leaves JsonDataTable unset rather than failing, and the
                // totals query still runs.
                if (!(AbValidateData.IsNotValidDataSet(temp_ds)))
                {
                    ret_object.JsonDataTable = ABConvert.DataTableToJSon(temp_ds.Tables[0]);
                }
                // Same filters, grouped only by the Cash/Bank label, so at most two rows come
                // back: one total over all cash ledgers and one over all bank ledgers, each
                // omitted when it nets to zero.
                temp_ds = FABDataService.GetMisc(extended_data, "select (case when mst_ledger.cash_bank_type = " + (int)AbCashBankType.Cash +
                                                            " then 'Cash' else 'Bank' end) as type, " +
                                                            " sum(case when tm.debit_credit = 0 then tm.amount else -tm.amount end) as amount " +
                                                            " from et_transaction_master tm " +
                                                            " left outer join mst_ledger on mst_ledger.id = tm.gl_id " +
                                                            " where tm.enterprise_id = '" + extended_data.enterprise_id + "' and tm.company_id = '" + extended_data.company_id + "' " +
                                                            " and ifnull(tm.approval_status, 0) = 1 " + qry_skip_branch_id +
                                                            " and mst_ledger.cash_bank_type in (" + (int)AbCashBankType.Cash + ", " + (int)AbCashBankType.Bank + ") " +
                                                            " group by (case when mst_ledger.cash_bank_type = " + (int)AbCashBankType.Cash +
                                                            " then 'Cash' else 'Bank' end) " +
                                                            " having sum(case when tm.debit_credit = 0 then tm.amount else -tm.amount end) <> 0 " +
                                                            "", DatabaseType.Online, out error_message);
                // This check now reflects only the totals query, because the out argument was
                // reassigned.
                if (!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }
                if (!(AbValidateData.IsNotValidDataSet(temp_ds)))
                {
                    ret_object.JsonDataTableExtn = ABConvert.DataTableToJSon(temp_ds.Tables[0]);
                }
                // Reaching here means both queries reported no error, even if either table was
                // left unset.
                return AbGeneralFunction.ReturnOK(ret_object);
            }
            catch (Exception ex)
            {
                // Logging receives a null context because extended_data is scoped inside the try;
                // the caller gets the method name and the exception message on separate lines.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message); 
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: GetDashboardDataCashBankDetail" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the CustomsOnWatch widget's data for the caller's company, using a default
        /// filter and the user's skipped branches.
        /// </summary>
        public ABServiceRetObject GetDataCustomerOnWatch()
        {
            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret_object);
                if (extended_data == null) return ret_object;
                if (FABDataService.IsSubscriptionExpired(extended_data)) return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                string error_message = "";
                string skip_branch_ids = FABDataService.GetSkipBranchID(extended_data);
                // The widget's Data is already JSON text and is copied into JsonDataTable without
                // further conversion.
                AbDashboardItem dbData = FABDataService.GetDashboardWidgetDataNew(extended_data, AbDashboardWidgetType.CustomsOnWatch, new AbIDashboardFilter(), skip_branch_ids, out error_message);
                if (!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }
                // A null widget result is not an error; the call still returns OK with
                // JsonDataTable unset.
                if (dbData != null)
                {
                    ret_object.JsonDataTable = dbData.Data;
                }

                return AbGeneralFunction.ReturnOK(ret_object);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message); 
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: GetDataCustomerOnWatch" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds the CVSS dashboard from three widgets that share one default filter. Retailer
        /// performance goes into JsonDataTable, executive productivity into JsonDataTableExtn, and
        /// the pending-payment outstanding amount into IDValue. Unlike the other dashboard methods
        /// here, it does not test subscription expiry. The first widget that reports an error ends
        /// the method, so the later widgets are not fetched.
        /// </summary>
        public ABServiceRetObject CVSS_Dashboard()
        {
            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret_object);
                if (extended_data == null) return ret_object;

                string error_message = string.Empty;
                AbIDashboardFilter filter = new AbIDashboardFilter();
                string skip_branch_ids = FABDataService.GetSkipBranchID(extended_data);
                AbDashboardItem dbData = FABDataService.GetDashboardWidgetDataNew(extended_data, AbDashboardWidgetType.CVSS_RetailerPerforming, filter, skip_branch_ids, out error_message);
                if(!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }
                if(dbData != null)
                {
                    ret_object.JsonDataTable = dbData.Data;
                }

                // dbData and error_message are reused, and each out call overwrites error_message,
                // so every check tests only the widget just fetched.
                dbData = FABDataService.GetDashboardWidgetDataNew(extended_data, AbDashboardWidgetType.CVSS_ExecutiveProductivity, filter, skip_branch_ids, out error_message);
                if(!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }
                if(dbData != null)
                {
                    ret_object.JsonDataTableExtn = dbData.Data;
                }
                dbData = FABDataService.GetDashboardWidgetDataNew(extended_data, AbDashboardWidgetType.CVSS_PendingPayment, filter, skip_branch_ids, out error_message);
                if (!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }
                if (dbData != null)
                {
                    // The pending-payment JSON is turned back into a table just to read row 0's
                    // "outstanding" column. That value is converted to double and then formatted
                    // with the current culture, so 1250.5 may appear as "1250.5". If the table has
                    // no rows, Rows[0] throws and the catch returns OtherError with the exception
                    // message.
                    DataTable source = ABConvert.JsonToDataTable(dbData.Data);
                    ret_object.IDValue = ABConvert.ToDouble(source.Rows[0]["outstanding"]).ToString();
                }
                return AbGeneralFunction.ReturnOK(ret_object);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message); 
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: CVSS_Dashboard" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Serves the TDS dashboard in the view chosen by type. Input checks run before the context
        /// lookup. There is no try/catch, so exceptions from the setup lookup or the queries reach
        /// the caller unhandled.
        /// </summary>
        public ABServiceRetObject GetTDSDashboard(AbTDSDashboardType type, int fin_year, string from_date, string to_date)
        {
            // Years before 2000 are rejected. Null dates are rejected for every type, even
            // Summary, which replaces them.
            if (fin_year < 2000) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: fin_year");
            if (from_date == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: from_date");
            if (to_date == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: to_date");

            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            string error_message = string.Empty;

            APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret_object);
            // A failed context lookup returns a new OtherError object that carries over only the
            // message left on ret_object.
            if (extended_data == null) return new ABServiceRetObject(APIReturnCode.OtherError, ret_object.Message);

            DataSet ds = null;
            // The company's default purchase ledger is fetched for every type, but only the
            // Summary query uses its id, as the fifth parameter.
            ABLedger purchase_gl = ServerStatic.GetCompanyFinanceSetup(extended_data).GetDefaultLedger(ABDefaultLedger.Purchase);
            switch (type)
            {
                case AbTDSDashboardType.Summary:
                    // Summary ignores the supplied dates and spans a fixed April-to-March year.
                    // For example, fin_year 2023 gives 2023-04-01 00:00:00 to 2024-03-31 23:59:59.
                    // The end is set to the last second so that entries time-stamped late on 31
                    // March are still inside the range.
                    from_date = ABConvert.ToDateTimeString(new DateTime(fin_year, 4, 1, 0, 0, 0));
                    to_date = ABConvert.ToDateTimeString(new DateTime(fin_year + 1, 3, 31, 23, 59, 59));
                    ds = DataAccess.GetData(extended_data, DatabaseType.Online, 
                                            DataAccess.GetQuerySubType.GetTDSDashboard_Summary, out error_message, 
                                            new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                                            new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                                            new QueryParamML(ParamTypeML.Date, from_date, 0),
                                            new QueryParamML(ParamTypeML.Date, to_date, 0),
                                            new QueryParamML(ParamTypeML.Guid, purchase_gl.id, 0)
                                            );
                    break;
                case AbTDSDashboardType.ByVouchers:
                    // ByVouchers enables both period bounds, fills them from the caller's dates,
                    // and returns the TDS vendor report result as is, skipping the serialization
                    // below.
                    AbIReportFilter filter = new AbIReportFilter();
                    filter.period_from.applicable = true;
                    filter.period_from.value = from_date;
                    filter.period_to.applicable = true;
                    filter.period_to.value = to_date;
                    return FABReportService.GetReportData(extended_data, AbMenuMaster.TDSReportVendor.GetHashCode(), filter);
                case AbTDSDashboardType.ByVendors:
                    ds = DataAccess.GetData(extended_data, DatabaseType.Online,
                                            DataAccess.GetQuerySubType.GetTDSDashboard_IntelliVendor, out error_message,
                                            new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                                            new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                                            new QueryParamML(ParamTypeML.Date, from_date, 0),
                                            new QueryParamML(ParamTypeML.Date, to_date, 0)
                                            );
                    // UpdateTDSInfo is given the vendor data set with the column names
                    // tds_section_id, tds_section_name and tds_rate. It runs before serialization,
                    // so anything it writes into ds appears in the returned JSON.
                    FABDataService.UpdateTDSInfo(extended_data, ds, "tds_section_id", "", "", "tds_section_name", "tds_rate");
                    break;
                // Expense and Anamoly run no query, leaving ds null and error_message empty, so
                // the empty-data check below decides their result.
                case AbTDSDashboardType.Expense:
                    break;
                case AbTDSDashboardType.Anamoly:
                    break;
            }

            // Only the Summary and ByVendors queries can set error_message at this point.
            if (!string.IsNullOrWhiteSpace(error_message))
            {
                return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
            }

            // An empty result still counts as success; the object returns OK with JsonDataTable
            // unset.
            if (ABConvert.IsEmptyDataSet(ds)) return AbGeneralFunction.ReturnOK(ret_object);

            ret_object.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
            return AbGeneralFunction.ReturnOK(ret_object);
        }

        /// <summary>
        /// Resolves the caller's context, then leaves validation and saving of the prefix master to
        /// FABDataService.SaveUpdate_Prefix and returns its result object unchanged. Only
        /// exceptions are handled here.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Prefix(bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret_object);
                if (extended_data == null) return ret_object;
                return FABDataService.SaveUpdate_Prefix(extended_data, is_new_mode, master);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message); 
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: SaveUpdate_Prefix" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns in IDValue the vid from the first row of the GetTopOneVIDForPrintPreview query
        /// for the given voucher type. AbMenuMaster.None is rejected before the context lookup.
        /// </summary>
        public ABServiceRetObject GetTopOneVIDForPrintPreview(AbMenuMaster vtype)
        {
            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            if (vtype == AbMenuMaster.None) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : Vtype");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret_object);
                if (extended_data == null) return ret_object;
                string error_message = string.Empty;
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetTopOneVIDForPrintPreview, out error_message,
                                                       new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                                                       new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                                                       new QueryParamML(ParamTypeML.Int, vtype)
                                                       );
                if (!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }

                // When no row comes back, IDValue stays unset but the result is still OK, so
                // callers must test IDValue rather than the return code.
                if (!ABConvert.IsEmptyDataSet(ds)) ret_object.IDValue = ABConvert.ToString(ds.Tables[0].Rows[0]["vid"]);
                return AbGeneralFunction.ReturnOK(ret_object);                
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message); 
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: GetTopOneVIDForPrintPreview" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Searches the voucher log. It builds an extra condition fragment from whichever search
        /// fields are set and passes it to the Rpt_VoucherLog query as replaced text. Each piece of
        /// the fragment begins with "And".
        /// </summary>
        public ABServiceRetObject SearchVoucher(AbISearchVoucher search_voucher)
        {
            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            if (search_voucher == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : search_voucher");

            // IsValid's result replaces the preset error object. From here on, ret_object holds
            // OK, and it is both what GetExtendedData receives and what is finally returned.
            ret_object = search_voucher.IsValid(AbMenuMaster.None, false);
            if (ret_object.ReturnCode != APIReturnCode.OK) return ret_object;

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret_object);
                if (extended_data == null) return ret_object;
                string error_message = string.Empty;
                string param_where = string.Empty;
                if (!string.IsNullOrWhiteSpace(search_voucher.search_value))
                {
                    // Single quotes are doubled so the value stays inside its string literal; for
                    // example, O'Brien becomes O''Brien. Outside MDB mode, backslashes are doubled
                    // as well so they are matched literally. The same text is matched as a
                    // substring of both vno and remark.
                    string search_value = search_voucher.search_value.Replace("'", "''");
                    if (!offlineparameters.isMDBDataModeforService()) search_value = search_value.Replace("\\", "\\\\");
                    param_where += " And (T.vno Like '%" + search_value + "%' OR T.remark Like '%" + search_value + "%')";
                }
                // A voucher_type of 0 means no type filter; any other value is appended as a
                // number.
                if (search_voucher.voucher_type != 0)
                {
                    param_where += " And T.Vtype = " + search_voucher.voucher_type;
                }

                // ToDateTimeFromString yields ABConvert.DBMinimumDate as its no-date value, and
                // each bound below is added only when the parsed date differs from it.
                DateTime date_from = ABConvert.ToDateTimeFromString(search_voucher.date_from, "");
                DateTime date_to = ABConvert.ToDateTimeFromString(search_voucher.date_to, "");
                // MDB mode wraps dates in # delimiters, as that SQL dialect expects for date
                // literals; the other mode quotes them. Both use the same yyyy-MM-dd HH:mm:ss
                // text.
                if (offlineparameters.isMDBDataModeforService())
                {
                    if (date_from != ABConvert.DBMinimumDate)
                        param_where += " And T.vdate >= #" + FormatQueryDate(date_from) + "#";
                    if (date_to != ABConvert.DBMinimumDate)
                        param_where += " And T.vdate <= #" + FormatQueryDate(date_to) + "#";
                }
                else
                {
                    if (date_from != ABConvert.DBMinimumDate)
                        param_where += " And T.vdate >= '" + FormatQueryDate(date_from) + "'";
                    if (date_to != ABConvert.DBMinimumDate)
                        param_where += " And T.vdate <= '" + FormatQueryDate(date_to) + "'";
                }
                // A bound of 0 is treated as absent; a non-zero bound is appended in its default
                // numeric string form.
                if (search_voucher.amount_from != 0)
                {
                    param_where += " And T.amount >= " + search_voucher.amount_from;
                }
                if (search_voucher.amount_to != 0)
                {
                    param_where += " And T.amount <= " + search_voucher.amount_to;
                }


                // In multi-location companies, results are limited to this company's branches that
                // are not listed for this user in con_user_permission_data_skip under the Branch
                // access type. Single-location companies get no branch condition.
                if (ServerStatic.GetCompanyGeneralSetup(extended_data).is_multi_location)
                {
                    param_where += " and T.branch_id in (Select id from mst_location where company_id = '" + extended_data.company_id + "' and id not in(select master_id from con_user_permission_data_skip where company_id = '" + extended_data.company_id + "' and type = " + (int)AbDataAccessRight.Branch + " and user_id = '" + extended_data.user_id + "')) ";
                }
                // param_where is spliced into the query text through the ReplaceInQuery parameter.
                // When no search field is set it is empty, and only enterprise and company
                // restrict the rows.
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_VoucherLog, out error_message,
                                                       new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id, 0),
                                                       new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, param_where, 0)
                                                       );
                if (!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }
                // UpdateMenuString runs before serialization, so the JSON includes vtype_name for
                // each row's vtype. Tables[0] is read here without an empty check.
                FABUtilityService.UpdateMenuString(extended_data, ds.Tables[0], "vtype_name", "vtype");
                ret_object.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_object);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message); 
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: SearchVoucher" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Formats with the invariant culture and a 24-hour clock, so the text does not depend on
        /// the server's regional settings. For example, 5 March 2024 2:07:09 PM becomes "2024-03-05
        /// 14:07:09".
        /// </summary>
        private static string FormatQueryDate(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Lists an enterprise's companies from the static database with no caller context; null is
        /// passed to GetData as the extended data.
        /// </summary>
        public ABServiceRetObject GetCompanyForEnterprise(string enterprise_id)
        {
            try
            {
                ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error"); 
                string error_message = string.Empty;
                DataSet ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetCompanyForEnterprise, out error_message,
                                                       new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)
                                                       );
                if (!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }
                // No rows is reported as OK with the message "Data Not Exist" and no table. The
                // code is set directly rather than through ReturnOK.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    ret_object.ReturnCode = APIReturnCode.OK;
                    ret_object.Message = "Data Not Exist";
                    return ret_object;
                }
                ret_object.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_object);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message); 
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: GetCompanyForEnterprise" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists an enterprise's vendors without the caller's context. A fresh APIExtendedData
        /// holds only db_name, which comes from GetDBName for enterprise_id, and the Online query
        /// runs against that database. As in GetCompanyForEnterprise, no rows gives OK with "Data
        /// Not Exist".
        /// </summary>
        public ABServiceRetObject GetVendorForEnterprise(string enterprise_id)
        {
            try
            {
                ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");

                APIExtendedData extended_data = new APIExtendedData();
                extended_data.db_name = FABDataService.GetDBName(extended_data, enterprise_id);
                string error_message = string.Empty;
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetVendorForEnterprise, out error_message,
                                                       new QueryParamML(ParamTypeML.Guid, enterprise_id, 0)
                                                       );
                if (!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    ret_object.ReturnCode = APIReturnCode.OK;
                    ret_object.Message = "Data Not Exist";
                    return ret_object;
                }
                ret_object.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_object);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message); 
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: GetVendorForEnterprise" + Environment.NewLine + ex.Message.ToString());
            }
        }

        
    
        /// <summary>
        /// Returns retailer rows for an enterprise, optionally only those updated on or after
        /// from_date. It builds its own context from the enterprise's database name and has no
        /// try/catch.
        /// </summary>
        public ABServiceRetObject PullRetailerFromFentemex(string enterprise_id, string from_date)
        {
            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            string error_message = string.Empty;

            APIExtendedData extended_data = new APIExtendedData();
            extended_data.db_name = FABDataService.GetDBName(extended_data, enterprise_id);

            string qry_where = "";
            // The update-date clause is added only when from_date is non-null and parses to a date
            // other than DBMinimumDate. from_date is still passed as the third parameter either
            // way.
            if (from_date != null && ABConvert.ToDateTimeFromString(from_date, "") != ABConvert.DBMinimumDate)
            {
                qry_where += " and p.updated_at >= @2 ";
            }

            DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.PullRetailerFromFentemex, out error_message,
                                                   new QueryParamML(ParamTypeML.Guid, enterprise_id, 0),
                                                   new QueryParamML(ParamTypeML.ReplaceInQuery, qry_where, 0),
                                                   new QueryParamML(ParamTypeML.Date, from_date, 0)
                                                   );

            if (!string.IsNullOrWhiteSpace(error_message))
            {
                return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
            }
            // An empty result counts as an error here, OtherError with "No retailer to import",
            // unlike the search and list methods, which return OK on no rows.
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.OtherError, "No retailer to import");
            }

            // Success is set directly on the object rather than through ReturnOK, so its message
            // stays "Error".
            ret_object.ReturnCode = APIReturnCode.OK;
            ret_object.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
            return ret_object;
        }

        /// <summary>
        /// Returns sales rows for an enterprise and a parent company between from_date and to_date,
        /// against the database resolved from enterprise_id. The dates are passed through without
        /// null checks, and there is no try/catch.
        /// </summary>
        public ABServiceRetObject PullSalesFromFentemex(string enterprise_id, string parent_company_id, string from_date, string to_date)
        {
            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            string error_message = string.Empty;

            APIExtendedData extended_data = new APIExtendedData();
            extended_data.db_name = FABDataService.GetDBName(extended_data, enterprise_id);

            DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.PullSalesFromFentemex, out error_message,
                                                   new QueryParamML(ParamTypeML.Guid, enterprise_id, 0),
                                                   new QueryParamML(ParamTypeML.Guid, parent_company_id, 0),
                                                   new QueryParamML(ParamTypeML.Date, from_date, 0),
                                                   new QueryParamML(ParamTypeML.Date, to_date, 0)
                                                   );

            if (!string.IsNullOrWhiteSpace(error_message))
            {
                return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
            }
            // No rows gives OtherError with the same "No retailer to import" message the retailer
            // pull uses.
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.OtherError, "No retailer to import");
            }

            ret_object.ReturnCode = APIReturnCode.OK;
            ret_object.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
            return ret_object;
        }
    
        /// <summary>
        /// Serves four CVSS reports. The query and the fifth parameter depend on report_type and on
        /// whether the caller's master_type is CVSS_Retailer.
        /// </summary>
        public ABServiceRetObject CVSS_Report(AbCVSS_ReportType report_type, string from_date, string to_date)
        {
            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            if (from_date == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : from_date");
            if (to_date == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : to_date");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret_object);
                if (extended_data == null) return ret_object;

                string error_message = string.Empty;

                string vtype = "";
                DataAccess.GetQuerySubType sub_type = DataAccess.GetQuerySubType.None;
                // Company, user, from date and to date are shared by every report. Each case below
                // appends its type-specific parameter after them.
                List<QueryParamML> qp = new List<QueryParamML>()
                {
                    new QueryParamML(ParamTypeML.Guid, extended_data.company_id, 0),
                    new QueryParamML(ParamTypeML.Guid, extended_data.user_id, 0),
                    new QueryParamML(ParamTypeML.Date, from_date, 0),
                    new QueryParamML(ParamTypeML.Date, to_date, 0)
                };
                switch (report_type)
                {
                    case AbCVSS_ReportType.PendingOrder:
                        sub_type = DataAccess.GetQuerySubType.CVSS_PendingOrder;
                        // A retailer sees pending SalesOrder vouchers; any other master type sees
                        // Order vouchers.
                        qp.Add(new QueryParamML(ParamTypeML.Int, (int)(extended_data.master_type == AbMenuMaster.CVSS_Retailer ? AbMenuMaster.SalesOrder : AbMenuMaster.Order)));
                        break;
                    case AbCVSS_ReportType.InvoiceList:
                        sub_type = DataAccess.GetQuerySubType.CVSS_InvoiceList;
                        if (extended_data.master_type == AbMenuMaster.CVSS_Retailer)
                        {
                            // The four voucher types are joined as a comma-separated list of enum
                            // integers and inserted into the query text rather than bound as a
                            // value.
                            vtype = ((int)AbMenuMaster.Sales) + "," + ((int)AbMenuMaster.SalesReturn) + "," + ((int)AbMenuMaster.Receipt) + "," + ((int)AbMenuMaster.Adjustment);
                        }
                        else
                        {
                            vtype = ((int)AbMenuMaster.Purchase) + "," + ((int)AbMenuMaster.PurchaseReturn) + "," + ((int)AbMenuMaster.Payment) + "," + ((int)AbMenuMaster.PurchaseAdjustment);
                        }
                        qp.Add(new QueryParamML( ParamTypeML.ReplaceInQuery, vtype, 0));
                        break;
                    case AbCVSS_ReportType.Ledger:
                        sub_type = DataAccess.GetQuerySubType.CVSS_Ledger;
                        // The ledger report passes the caller's own master_type as an integer.
                        qp.Add(new QueryParamML(ParamTypeML.Int, (int)extended_data.master_type));
                        break;
                    case AbCVSS_ReportType.BillOutstanding:
                        sub_type = DataAccess.GetQuerySubType.CVSS_BillOutstanding;
                        // Bill outstanding covers sales and sales opening balance for retailers.
                        // Any other master type gets purchase, purchase opening balance and
                        // purchase order opening balance.
                        if (extended_data.master_type == AbMenuMaster.CVSS_Retailer)
                        {
                            vtype = ((int)AbMenuMaster.Sales) + "," + ((int)AbMenuMaster.SalesOpeningBalance);
                        }
                        else
                        {
                            vtype = ((int)AbMenuMaster.Purchase) + "," + ((int)AbMenuMaster.PurchaseOpeningBalance) + "," + ((int)AbMenuMaster.PurchaseOrderOpeningBalance);
                        }
                        qp.Add(new QueryParamML(ParamTypeML.ReplaceInQuery, vtype, 0));
                        break;
                }

                // A report_type outside the four cases leaves sub_type at None with only the
                // shared parameters, and that combination is still sent to GetData.
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, sub_type, out error_message,
                                                                                    qp.ToArray()
                                                                                    );
                if (!string.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject(APIReturnCode.OtherError, error_message);
                }
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    // For ledgers, UpdateBalanceColumn is applied to the data set with the columns
                    // PartyID, Net and Balance. Invoice lists get voucher_name filled from vtype.
                    // Testing sub_type in the second branch selects the same case, because only
                    // InvoiceList sets CVSS_InvoiceList.
                    if (report_type == AbCVSS_ReportType.Ledger)
                    {
                        FABReportModifyDataset.UpdateBalanceColumn(ds, "PartyID", "Net", "Balance");
                    }
                    else if (sub_type == DataAccess.GetQuerySubType.CVSS_InvoiceList)
                    {
                        FABUtilityService.UpdateMenuString(extended_data, ds.Tables[0], "voucher_name", "vtype");
                    }
                    ret_object.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                }
                // An empty result still returns OK with JsonDataTable unset.
                return AbGeneralFunction.ReturnOK(ret_object);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message); 
                return new ABServiceRetObject(APIReturnCode.OtherError, "API: CVSS_Report" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Sends an OTP to mobile_no through ABEmailUtility.SendOTP and returns the generated code
        /// in IDValue. There is no try/catch.
        /// </summary>
        public ABServiceRetObject GenerateOTPForMobile(string mobile_no, int otp_for, string message, string website)
        {
            ABServiceRetObject ret_object = new ABServiceRetObject(APIReturnCode.OtherError, "Error");
            // Null, empty or whitespace-only numbers are rejected before any OTP is sent.
            if (mobile_no == null || string.IsNullOrWhiteSpace(mobile_no)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : mobile_no");

            // The lookup result is not checked; a null extended_data is still passed to SendOTP
            // and leads to the encrypted branch below.
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret_object);
            // otp_for is cast to AbOTPFor without a range check.
            string otp = ABEmailUtility.SendOTP(extended_data, mobile_no, (AbOTPFor)otp_for, message, website);
            // The code is returned as plain text only when the caller's api_key equals this fixed
            // string; otherwise it goes through ABConvert.EncryptWebRequest.
            if (extended_data != null && extended_data.api_key == "YOUR_TRUSTED_API_KEY")
            {
                ret_object.IDValue = otp;
            }
            else
            {
                ret_object.IDValue = ABConvert.EncryptWebRequest(otp);
            }

            // The result is OK even when SendOTP's outcome is not examined beyond the code it
            // returns.
            return AbGeneralFunction.ReturnOK(ret_object);
        }
    }
}
