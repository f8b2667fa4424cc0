using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The report entry (FABReportService.GetReportData): the report's query,
    /// run for the company and period, narrowed by the filters, then worked over by
    /// FABReportModifyDataset.
    /// </summary>
    internal static partial class FABReportService
    {
        private static Dictionary<string, DataAccess.GetQuerySubType> dicReportQuery;

        private static string ReportKey(string name)
        {
            string n = ABConvert.ToString(name).ToLowerInvariant().Replace("_", "");
            foreach (string p in new[] { "rpt", "report" })
            {
                if (n.StartsWith(p)) { n = n.Substring(p.Length); break; }
            }
            return n;
        }

        /// <summary>
        /// The query of a report: the Rpt_ query named as the menu entry is (RPT_DAY_BOOK is
        /// Rpt_DayBook; spelling and underscores aside).
        /// </summary>
        internal static bool GetReportQuery(AbMenuMaster report_type, out DataAccess.GetQuerySubType query_type)
        {
            if (GetMenuReportQuery(report_type, out query_type)) return true;
            if (dicReportQuery == null)
            {
                Dictionary<string, DataAccess.GetQuerySubType> dic = new Dictionary<string, DataAccess.GetQuerySubType>();
                foreach (DataAccess.GetQuerySubType q in Enum.GetValues(typeof(DataAccess.GetQuerySubType)))
                {
                    string name = q.ToString();
                    if (!name.StartsWith("Rpt_", StringComparison.OrdinalIgnoreCase)) continue;
                    string key = ReportKey(name);
                    if (!dic.ContainsKey(key)) dic.Add(key, q);
                }
                dicReportQuery = dic;
            }
            foreach (string name in Enum.GetNames(typeof(AbMenuMaster)).Where(n => (AbMenuMaster)Enum.Parse(typeof(AbMenuMaster), n) == report_type))
            {
                if (dicReportQuery.TryGetValue(ReportKey(name), out query_type)) return true;
            }
            query_type = DataAccess.GetQuerySubType.GetMisc;
            return false;
        }

        // The column a filter narrows, in the order tried on the report's rows.
        private static readonly Dictionary<string, string[]> ReportFilterColumns = new Dictionary<string, string[]>
        {
            { "location", new[] { "branch_id", "location_id" } },
            { "party", new[] { "party_id", "customer_id", "vendor_id" } },
            { "ledger", new[] { "ledger_id", "gl_id" } },
            { "sub_ledger", new[] { "SubLedgerID" } },
            { "item", new[] { "item_id" } },
            { "item_group", new[] { "item_group_id", "group_id" } },
            { "item_category", new[] { "item_category_id" } },
            { "stock_location", new[] { "warehouse_id", "stock_location_id" } },
            { "salesman", new[] { "sales_executive_id", "salesman_id" } },
            { "employee", new[] { "employee_id" } },
            { "project", new[] { "project_id" } },
            { "counter", new[] { "counter_id", "pos_counter_id" } },
            { "department", new[] { "department_id" } },
            { "designation", new[] { "designation_id" } },
            { "agent", new[] { "agent_id" } },
            { "currency", new[] { "currency_id", "currency_code" } },
            { "document_categories", new[] { "category_id", "document_category_id" } },
            { "sub_item", new[] { "sub_item_id" } },
            { "territory", new[] { "territory_id" } },
        };

        /// <summary>
        /// Data of a custom report (con_custom_report, as SaveCustomReport keeps it): its select,
        /// where, group by, having and order by clauses run on the company's database, the report
        /// controls it names (@PeriodFrom, {...} blocks, under any name of the control) resolved by ModifyCustomQuery, each other
        /// filter it names (@name, the report's filter list) taking the value chosen in the filter
        /// of that name (quoted, a list for several), @enterprise_id and @company_id the caller's.
        /// </summary>
        private static ABServiceRetObject GetCustomReportData(APIExtendedData apiData, AbMenuMaster menu, AbIReportFilter filter_data)
        {
            ABCustomReportInfo info = DisplayCustomReport(apiData, (int)menu).FirstOrDefault();
            if (info == null || string.IsNullOrWhiteSpace(info.select_clause))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Report not available: " + menu);
            }
            Func<string, string> quoted = v => string.Join(", ", ABConvert.ToString(v).Split(',').Select(x => x.Trim().Trim('\'')).Where(x => x != "")
                .Select(x => "'" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(x) + "'").DefaultIfEmpty("''"));
            string sql = info.select_clause + " where 1=1 " + info.where_clause + " " + info.group_by_clause + " " + info.having_clause + " " + info.order_by_clause;
            // A control of two names (ITEM_GROUP, ModuleItemGroupLookup) is looked for by ModifyCustomQuery under the one the enum prints.
            foreach (string name in Enum.GetNames(typeof(AbReportControlType)))
                sql = System.Text.RegularExpressions.Regex.Replace(sql, "@" + name + @"(?![A-Za-z0-9_])", "@" + Enum.Parse(typeof(AbReportControlType), name));
            // A period left unset is "null" to ModifyCustomQuery, which takes it for today.
            foreach (AbIReportFilterItem p in new[] { filter_data.period_from, filter_data.period_to }.Where(p => string.IsNullOrWhiteSpace(p.value))) p.value = "null";
            List<QueryParamML> values = new List<QueryParamML>();
            sql = ModifyCustomQuery(apiData, sql, filter_data, values);
            foreach (AbIReportFilterItem f in (info.filter_list ?? new List<AbIReportFilterItem>()).Where(f => f != null && !string.IsNullOrWhiteSpace(f.name)).OrderByDescending(f => f.name.Length))
            {
                FieldInfo fi = typeof(AbIReportFilter).GetField(f.name);
                AbIReportFilterItem chosen = fi == null ? null : fi.GetValue(filter_data) as AbIReportFilterItem;
                sql = System.Text.RegularExpressions.Regex.Replace(sql, "@" + System.Text.RegularExpressions.Regex.Escape(f.name) + @"(?![A-Za-z0-9_])",
                    quoted(chosen != null && !string.IsNullOrWhiteSpace(chosen.value) ? chosen.value : f.value));
            }
            sql = sql.Replace("@enterprise_id", quoted(apiData.enterprise_id)).Replace("@company_id", quoted(apiData.company_id));
            string error;
            DataSet ds = FABDataService.GetMiscParam(apiData, sql, DatabaseType.Online, out error, values.ToArray());
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }
            if (ds == null || ds.Tables.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.NoDataFound, "Data Not Exist");
            }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, "");
            ret.objDataTable = ds.Tables[0];
            ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// Data of a report: the report's query runs with the enterprise, company, period and the
        /// location rights of the user; the filter items with a value keep the rows whose column
        /// holds one of the values; FABReportModifyDataset shapes the result (totals, running
        /// balances, menu names). JsonDataTable holds the rows, JsonDataTableExtn what the shaping
        /// adds.
        /// </summary>
        internal static ABServiceRetObject GetReportData(APIExtendedData apiData, int report_type, AbIReportFilter filter_data, bool ForDashBoard = false)
        {
            if (apiData == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : apiData");
            }
            if (filter_data == null) filter_data = new AbIReportFilter();
            // A client sends only the filter items the report uses; the others are read empty (as the voucher list of a report does).
            filter_data.SetDefaultAndCleanData();
            AbMenuMaster menu = (AbMenuMaster)report_type;
            DataAccess.GetQuerySubType query_type;
            ABServiceRetObject locations = ValidateLocationCount(apiData, menu, filter_data.location.value);
            if (locations.ReturnCode != APIReturnCode.OK)
            {
                return locations;
            }
            // The profit and loss by month, location or project: the account-wise statement run for each.
            if (menu == AbMenuMaster.ProfitLossStatement_MonthWise)
            {
                return GetProfitLossStatementMonthWise(apiData, ABConvert.ToDateTime(filter_data.period_from.value), ABConvert.ToDateTime(filter_data.period_to.value), filter_data, ForDashBoard);
            }
            if (menu == AbMenuMaster.ProfitLossStatement_LocationWise)
            {
                return GetProfitLossStatementLocationWise(apiData, filter_data, ForDashBoard);
            }
            if (menu == AbMenuMaster.ProfitLossStatement_ProjectWise)
            {
                return GetProfitLossStatementProjectWise(apiData, filter_data, ForDashBoard);
            }
            if (ABConvertBusiness.IsCustomReport(menu))
            {
                return GetCustomReportData(apiData, menu, filter_data);
            }
            if (!GetReportQuery(menu, out query_type))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Report not available: " + menu);
            }
            try
            {
                DateTime from = ABConvert.ToDateTime(filter_data.period_from == null ? "" : filter_data.period_from.value);
                DateTime to = ABConvert.ToDateTime(filter_data.period_to == null ? "" : filter_data.period_to.value);
                if (to == ABConvert.DBMinimumDate || to == DateTime.MinValue) to = DateTime.Today;
                // The filters are applied to the rows below, so the statement's own condition slot
                // stays empty whatever aliases the report's statement uses.
                string condition = "";
                // A sub-ledger's lines post under its ledger with it as sl_id (SaveFinancialPosting): a ledger statement or cash/bank
                // book asked for sub-ledgers only shows their lines as the sub-ledger statement does.
                string[] asked = ABConvert.ToString(filter_data.ledger.value).Split(',').Select(v => v.Trim().Trim('\'')).Where(v => AbValidateData.IsValidGUID(v)).ToArray();
                string sub_error;
                if ((query_type == DataAccess.GetQuerySubType.Rpt_GeneralLedger || query_type == DataAccess.GetQuerySubType.Rpt_CashBankBook) && asked.Length > 0
                    && ABConvert.ToInt32(FABDataService.GetMiscParam(apiData, "select count(*) from mst_ledger where company_id = @1 and is_subledger = 1 and find_in_set(id, @2)", DatabaseType.Online, out sub_error,
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.String, string.Join(",", asked))).Tables[0].Rows[0][0]) == asked.Length)
                {
                    query_type = DataAccess.GetQuerySubType.Rpt_SubLedger;
                    filter_data.sub_ledger.value = filter_data.ledger.value;
                    filter_data.ledger.value = "";
                }
                List<QueryParamML> parameters = new List<QueryParamML>
                {
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Date, from),
                    new QueryParamML(ParamTypeML.Date, to),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, condition)
                };
                parameters = GetReportParameters(apiData, menu, query_type, parameters, filter_data);
                string error;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, query_type, out error, parameters.ToArray());
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                if (ds == null || ds.Tables.Count == 0)
                {
                    return new ABServiceRetObject(APIReturnCode.NoDataFound, "Data Not Exist");
                }
                error = AddReportTables(apiData, query_type, ds, parameters);
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }

                DataTable dt = ds.Tables[0];
                string location_column = new[] { "branch_id", "location_id" }.FirstOrDefault(c => dt.Columns.Contains(c));
                if (location_column != null && ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location)
                {
                    // Locations the user has no right to are left out.
                    DataSet dsSkip = FABDataService.GetMiscParam(apiData, "select master_id from con_user_permission_data_skip where company_id = @1 and type = @2 and user_id = @3",
                        DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, (int)AbDataAccessRight.Branch), new QueryParamML(ParamTypeML.Guid, apiData.user_id));
                    if (!ABConvert.IsEmptyDataSet(dsSkip))
                    {
                        HashSet<string> skip = new HashSet<string>(dsSkip.Tables[0].Rows.Cast<DataRow>().Select(r => ABConvert.ToString(r[0]).ToLowerInvariant()));
                        foreach (DataRow dr in dt.Rows.Cast<DataRow>().ToList())
                        {
                            if (skip.Contains(ABConvert.ToString(dr[location_column]).ToLowerInvariant())) dt.Rows.Remove(dr);
                        }
                    }
                }
                foreach (KeyValuePair<string, string[]> f in ReportFilterColumns)
                {
                    FieldInfo fi = typeof(AbIReportFilter).GetField(f.Key);
                    AbIReportFilterItem item = fi == null ? null : fi.GetValue(filter_data) as AbIReportFilterItem;
                    if (item == null || string.IsNullOrWhiteSpace(item.value)) continue;
                    string column = f.Value.FirstOrDefault(c => dt.Columns.Contains(c));
                    if (column == null) continue;
                    HashSet<string> values = new HashSet<string>(item.value.Split(',').Select(v => v.Trim().Trim('\'').ToLowerInvariant()).Where(v => v != ""));
                    foreach (DataRow dr in dt.Rows.Cast<DataRow>().ToList())
                    {
                        if (!values.Contains(ABConvert.ToString(dr[column]).ToLowerInvariant())) dt.Rows.Remove(dr);
                    }
                }

                ABServiceRetObject modified = FABReportModifyDataset.ModifyDataset(apiData, menu, filter_data, query_type, ds, parameters);
                if (modified.ReturnCode != APIReturnCode.Success)
                {
                    return modified;
                }
                if (dt.Columns.Contains("voucher_name") && dt.Columns.Contains("ZoomType"))
                {
                    FABUtilityService.UpdateMenuString(apiData, dt, "voucher_name", "ZoomType");
                }

                // A shaping that rebuilds the report leaves its own table first; tables the report
                // keeps beside its rows (GSTR-3B's 3.2 and 6.1) go in the extensions.
                if (ds.Tables.Count > 0) dt = ds.Tables[0];
                ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, "");
                ret.objDataTable = dt;
                ret.JsonDataTable = ABConvert.DataTableToJSon(dt);
                ret.JsonDataTableExtn = modified.JsonDataTableExtn;
                if (string.IsNullOrEmpty(ret.JsonDataTableExtn) && query_type == DataAccess.GetQuerySubType.Rpt_GSTR3B && ds.Tables.Count > 2)
                {
                    ret.JsonDataTableExtn = ABConvert.DataTableToJSon(ds.Tables[1]);
                    ret.JsonDataTableExtn2 = ABConvert.DataTableToJSon(ds.Tables[2]);
                }
                // A pay slip is mailed headed by the company, with the employees' leave balances.
                if (query_type == DataAccess.GetQuerySubType.Rpt_GeneratePaySlip && ds.Tables.Contains("CompanyInfo"))
                {
                    ret.objDataTable2 = ds.Tables["CompanyInfo"];
                    if (ds.Tables["LeaveBalance"].Rows.Count > 0) ret.JsonDataTableExtn2 = ABConvert.DataTableToJSon(ds.Tables["LeaveBalance"]);
                }
                // The bank's stock statement: what customers owe, then what is owed to vendors.
                if (query_type == DataAccess.GetQuerySubType.Rpt_StockStatementForBank && ds.Tables.Contains("PartyBalance"))
                {
                    DataTable parties = ds.Tables["PartyBalance"];
                    Func<AbLedgerNature, string> of = n => ABConvert.DataTableToJSon(parties.Rows.Cast<DataRow>().Where(r => ABConvert.ToInt32(r["nature_type"]) == (int)n)
                        .Aggregate(parties.Clone(), (t, r) => { t.ImportRow(r); return t; }));
                    ret.JsonDataTableExtn = of(AbLedgerNature.Customer);
                    ret.JsonDataTableExtn2 = of(AbLedgerNature.Supplier);
                }
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetReportData " + menu + Environment.NewLine + ex.Message);
            }
        }
    }
}
