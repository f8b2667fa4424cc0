using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using ABGeneral;
using MySql.Data.MySqlClient;

namespace ABServer
{
    /// <summary>
    /// Members of FABUtilityService: menu names in
    /// lists, country and currency lookups, voucher numbering, master codes, the table copy helpers
    /// of the sync operations, SMS credit, query-based custom reports and the company clean-up.
    /// </summary>
    internal static partial class FABUtilityService
    {
        internal class AbCountryInfo
        {
            public string code = "";
            public string name = "";
            public string currency_code = "";
        }

        /// <summary>
        /// Fills the menu name of every row with an empty name from its menu type (the company's
        /// context is not needed: names come from the menu list).
        /// </summary>
        internal static void UpdateMenuString(APIExtendedData apiData, DataTable dt, string voucher_name_field, string vtype_field)
        {
            FABInternalCRMService.UpdateMenuString(dt, voucher_name_field, vtype_field);
        }

        /// <summary>
        /// A country by its two-letter code or by its name (stored addresses hold either): its
        /// code, English name and currency. An unknown value comes back as its own name.
        /// </summary>
        internal static AbCountryInfo GetCountryInfo(string code_or_name)
        {
            AbCountryInfo info = new AbCountryInfo();
            string value = ABConvert.ToString(code_or_name).Trim();
            info.code = value;
            info.name = value;
            if (value == string.Empty) return info;

            RegionInfo region = null;
            try
            {
                if (value.Length == 2) region = new RegionInfo(value.ToUpperInvariant());
            }
            catch (ArgumentException) { }
            if (region == null)
            {
                foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
                {
                    try
                    {
                        RegionInfo r = new RegionInfo(ci.Name);
                        if (string.Equals(r.EnglishName, value, StringComparison.OrdinalIgnoreCase) || string.Equals(r.ThreeLetterISORegionName, value, StringComparison.OrdinalIgnoreCase))
                        {
                            region = r;
                            break;
                        }
                    }
                    catch (ArgumentException) { }
                }
            }
            if (region != null)
            {
                info.code = region.TwoLetterISORegionName;
                info.name = region.EnglishName;
                info.currency_code = region.ISOCurrencySymbol;
            }
            return info;
        }

        /// <summary>
        /// A currency by its ISO code: name and symbol from the regions that use it, decimals from
        /// their number format, the fraction's name and the grouping style from ABConvert's formats.
        /// </summary>
        internal static AbCurrencyInfo GetCurrencyInfo(string currency_code)
        {
            string code = ABConvert.ToString(currency_code).Trim().ToUpperInvariant();
            AbCurrencyFormatInfo format = ABConvert.GetCurrencyInfo(code);
            AbCurrencyInfo info = new AbCurrencyInfo();
            info.code = format.code;
            info.name = format.code;
            info.currency_symbol = format.CurrencyFormatInfo.CurrencySymbol;
            info.decimal_digit = format.CurrencyFormatInfo.CurrencyDecimalDigits;
            info.hundredth_name = format.HundredSymbol;
            info.cur_style = format.currency_style;
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    RegionInfo r = new RegionInfo(ci.Name);
                    if (r.ISOCurrencySymbol != info.code) continue;
                    info.name = r.CurrencyEnglishName;
                    if (info.currency_symbol == info.code) info.currency_symbol = r.CurrencySymbol;
                    info.decimal_digit = ci.NumberFormat.CurrencyDecimalDigits;
                    break;
                }
                catch (ArgumentException) { }
            }
            return info;
        }

        /// <summary>
        /// A default SMS template id as the notification code reads it: the id in its one GUID
        /// spelling when it is a GUID (templates are looked up by it), else as given.
        /// </summary>
        internal static string GetReplacedSMSTemplate(string template_id)
        {
            Guid id;
            if (Guid.TryParse(ABConvert.ToString(template_id).Trim(), out id)) return id.ToString();
            return ABConvert.ToString(template_id);
        }

        /// <summary>
        /// The context of a company for work done on its behalf without a login (enterprise,
        /// company, database), from the enterprise database.
        /// </summary>
        internal static APIExtendedData GetAPIData(string company_id)
        {
            string error;
            return FABDataService.GetCompanyAPIData(company_id, out error);
        }

        /// <summary>
        /// Queues adding count SMS to the company's balance (ent_subscription.sms_balance_count).
        /// </summary>
        internal static void CreditSMS(APIExtendedData apiData, int count, List<SetDataInfo> lstSetData)
        {
            if (apiData == null || !AbValidateData.IsValidGUID(apiData.company_id) || count <= 0) return;
            lstSetData.Add(FABDataService.MiscSet(DatabaseType.Static,
                "update ent_subscription set sms_balance_count = ifnull(sms_balance_count, 0) + @1 where company_id = @2",
                new QueryParamML(ParamTypeML.Int, count),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id)));
        }

        #region Query based custom reports

        private static ABReportGridColumnType ColumnTypeOf(Type t)
        {
            if (t == typeof(DateTime)) return ABReportGridColumnType.date_time;
            if (t == typeof(bool)) return ABReportGridColumnType.bool_status;
            if (t == typeof(decimal) || t == typeof(double) || t == typeof(float)) return ABReportGridColumnType._currency;
            if (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(sbyte) || t == typeof(byte) || t == typeof(uint) || t == typeof(ulong)) return ABReportGridColumnType.number;
            return ABReportGridColumnType.text;
        }

        /// <summary>
        /// The columns of a custom report's query: the query runs (the caller makes it return no
        /// row; its {...} blocks dropped and its controls resolved by ModifyCustomQuery with no
        /// filter), each column it gives keeps the layout already set for it, and new columns get a
        /// plain visible layout of their data type. Columns the query no longer gives are dropped.
        /// </summary>
        internal static ABServiceRetObject GetDataForQuery(APIExtendedData apiData, string query, List<AbIReportColumn> column_detail)
        {
            string error;
            DataSet ds = FABDataService.GetMisc(apiData, FABReportService.ModifyCustomQuery(apiData, query, null), DatabaseType.Online, out error);
            if (!string.IsNullOrWhiteSpace(error) || ds == null || ds.Tables.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Error, string.IsNullOrWhiteSpace(error) ? "Invalid query" : error);
            }
            column_detail = column_detail ?? new List<AbIReportColumn>();
            List<AbIReportColumn> result = new List<AbIReportColumn>();
            int sequence = 0;
            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                AbIReportColumn col = column_detail.FirstOrDefault(c => c != null && string.Equals(c.name, dc.ColumnName, StringComparison.OrdinalIgnoreCase));
                if (col == null)
                {
                    col = new AbIReportColumn();
                    col.name = dc.ColumnName;
                    col.caption = dc.ColumnName.Replace("_", " ");
                    col.column_type = ColumnTypeOf(dc.DataType);
                    col.decimal_digit = col.column_type == ABReportGridColumnType._currency ? 2 : 0;
                    col.visible = 1;
                    col.width = 100;
                    col.sort_index = -1;
                    col.group_index = -1;
                }
                col.sequence = sequence++;
                result.Add(col);
            }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            ret.JsonDataTable = ABConvert.ClassToJson(result);
            return ret;
        }

        /// <summary>
        /// The filters of a custom report's query: the query must run (resolved as for its columns),
        /// and a filter is applicable when the query names it (as @name or as a column or word of
        /// the statement).
        /// </summary>
        internal static ABServiceRetObject GetFilterForQuery(APIExtendedData apiData, string query, List<AbIReportFilterItem> filter_detail)
        {
            string error;
            DataSet ds = FABDataService.GetMisc(apiData, FABReportService.ModifyCustomQuery(apiData, query, null), DatabaseType.Online, out error);
            if (!string.IsNullOrWhiteSpace(error) || ds == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, string.IsNullOrWhiteSpace(error) ? "Invalid query" : error);
            }
            filter_detail = filter_detail ?? new List<AbIReportFilterItem>();
            string text = ABConvert.ToString(query);
            foreach (AbIReportFilterItem filter in filter_detail.Where(f => f != null))
            {
                filter.applicable = !string.IsNullOrWhiteSpace(filter.name) &&
                    System.Text.RegularExpressions.Regex.IsMatch(text, @"(^|[^A-Za-z0-9_])@?" + System.Text.RegularExpressions.Regex.Escape(filter.name) + @"([^A-Za-z0-9_]|$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            ret.JsonDataTable = ABConvert.ClassToJson(filter_detail.OrderBy(f => f == null ? 0 : f.sequence).ToList());
            return ret;
        }

        #endregion

        #region Voucher numbering

        /// <summary>
        /// The suffix of a voucher number. A series that is never re-initialised has none; one that
        /// starts again every year carries the financial year of the voucher date (April to March),
        /// as "24-25", so numbers of different years never clash.
        /// </summary>
        internal static string GetVoucherSuffix(APIExtendedData apiData, DateTime vdate, AbVoucherReIntializeSeries re_initialize_series)
        {
            if (re_initialize_series == AbVoucherReIntializeSeries.NoRenitialization || re_initialize_series == AbVoucherReIntializeSeries.NoReset)
            {
                return string.Empty;
            }
            int start_year = vdate.Month >= 4 ? vdate.Year : vdate.Year - 1;
            return (start_year % 100).ToString("D2") + "-" + ((start_year + 1) % 100).ToString("D2");
        }

        /// <summary>
        /// The prefix of a new voucher: by date (yyMM of the voucher date), by the prefix mapped to
        /// the counter, location, category or user (in that order), else the default prefix or the
        /// one the caller gave.
        /// </summary>
        internal static void SetVoucherPrefix(APIExtendedData apiData, AbIVoucherConfiguration sconfig, AbIVoucherNumbering info, AbMenuMaster VType, string prefix, string location_id, string counter_id, string category_id, string vdate)
        {
            string result = ABConvert.ToString(prefix);
            if (sconfig.prefix == AbVoucherPrefix.DateTime)
            {
                result = ABConvert.ToDateTime(vdate).ToString("yyMM");
            }
            else if (sconfig.prefix == AbVoucherPrefix.Range)
            {
                string mapped = null;
                List<string> keys = new List<string> { counter_id, location_id, category_id };
                if (apiData != null) keys.Add(apiData.user_id);
                foreach (string key in keys)
                {
                    if (!AbValidateData.IsValidGUID(key) || sconfig.prefix_mapping == null) continue;
                    AbIIDValue m = sconfig.prefix_mapping.FirstOrDefault(p => p != null && ABConvert.ToGuid(p.id) == ABConvert.ToGuid(key));
                    if (m != null && !string.IsNullOrWhiteSpace(m.name))
                    {
                        mapped = m.name;
                        break;
                    }
                }
                result = mapped ?? (string.IsNullOrWhiteSpace(result) ? sconfig.default_prefix : result);
            }
            else if (string.IsNullOrWhiteSpace(result))
            {
                result = ABConvert.ToString(sconfig.default_prefix);
            }
            info.prefix = ABConvert.ToString(result).Trim();
        }

        /// <summary>
        /// The next number of a voucher series: prefix as SetVoucherPrefix gives it, the number one
        /// above the highest used under that prefix and suffix (the voucher itself left out). The
        /// result's JsonDataTable holds the AbIVoucherNumbering.
        /// </summary>
        internal static ABServiceRetObject GetVoucherNumber(APIExtendedData apiData, AbMenuMaster VType, string location_id, string counter_id, string category_id, string vid, string vdate, string prefix, AbIVoucherConfiguration sconfig)
        {
            if (sconfig == null) sconfig = ServerStatic.GetVoucherNumberingSetup(apiData, VType);
            AbIVoucherNumbering info = new AbIVoucherNumbering();
            info.digits = sconfig.digits;
            SetVoucherPrefix(apiData, sconfig, info, VType, prefix, location_id, counter_id, category_id, vdate);
            info.suffix = GetVoucherSuffix(apiData, ABConvert.ToDateTime(vdate), sconfig.re_initialize_series);

            string error;
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetVoucherNumber, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                new QueryParamML(ParamTypeML.String, info.prefix),
                new QueryParamML(ParamTypeML.String, info.suffix),
                new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(vid)));
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }
            info.num = (ABConvert.IsEmptyDataSet(ds) ? 0 : ABConvert.ToInt32(ds.Tables[0].Rows[0]["max_num"])) + 1;
            info.SetCombinedVNo(sconfig.seperator);
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            ret.JsonDataTable = ABConvert.ClassToJson(info);
            ret.IDValue = info.vno;
            return ret;
        }

        /// <summary>
        /// The next code of a master type (the master's table, one above its highest code number);
        /// JsonDataTable holds the ABMasterCodeConfig.
        /// </summary>
        internal static ABServiceRetObject GetMasterCode(APIExtendedData apiData, int master_type, string parent_id, bool is_subledger)
        {
            string table = GetTableName((AbMenuMaster)master_type);
            if (string.IsNullOrWhiteSpace(table))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : master_type");
            }
            ABMasterCodeConfig next = FABDataService.GetNextMasterCode(apiData, table, (AbMenuMaster)master_type, parent_id);
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            ret.JsonDataTable = ABConvert.ClassToJson(next);
            ret.IDValue = next.code;
            return ret;
        }

        #endregion

        #region Table copy of the sync operations

        /// <summary>
        /// The columns of a table and their MySQL data types, from information_schema: the
        /// enterprise database for the enterprise tables, else any company database (all company
        /// databases share one layout).
        /// </summary>
        internal static Dictionary<string, string> GetSchema(DatabaseType dbType, string table_name)
        {
            Dictionary<string, string> schema = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string table = ABConvert.ToString(table_name);
            if (table.Contains(".")) table = table.Substring(table.LastIndexOf('.') + 1);
            string error;
            DataSet ds = FABDataService.GetMiscParam(null,
                "select column_name, max(data_type) as data_type from information_schema.columns where table_name = @1" +
                (dbType == DatabaseType.Static ? " and table_schema = database()" : "") + " group by column_name",
                DatabaseType.Static, out error, new QueryParamML(ParamTypeML.String, table));
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    schema[ABConvert.ToString(dr["column_name"])] = ABConvert.ToString(dr["data_type"]).ToLowerInvariant();
                }
            }
            return schema;
        }

        private static QueryParamML SchemaParam(string data_type, object value)
        {
            if (value == null || value == DBNull.Value) return new QueryParamML(ParamTypeML.Any, DBNull.Value);
            switch (data_type)
            {
                case "int": case "tinyint": case "smallint": case "mediumint": case "bigint": case "bit":
                    return new QueryParamML(ParamTypeML.Any, value is bool ? ((bool)value ? 1 : 0) : (object)ABConvert.ToInt64(value));
                case "decimal": case "double": case "float":
                    return new QueryParamML(ParamTypeML.Any, (decimal)ABConvert.ToDouble(value));
                case "date": case "datetime": case "timestamp":
                    return new QueryParamML(ParamTypeML.DateTime, ABConvert.ToDateTime(value));
                case "blob": case "longblob": case "mediumblob": case "tinyblob": case "binary": case "varbinary":
                    return new QueryParamML(ParamTypeML.Binary, value as byte[] ?? ABConvert.Base64StringToByteArray(ABConvert.ToString(value)));
                default:
                    return new QueryParamML(ParamTypeML.Any, value is DateTime ? ABConvert.ToDateTimeString(value) : ABConvert.ToString(value));
            }
        }

        private static List<DataColumn> SchemaColumns(DataColumnCollection columns, Dictionary<string, string> schemaInfo)
        {
            return columns.Cast<DataColumn>().Where(c => schemaInfo == null || schemaInfo.Count == 0 || schemaInfo.ContainsKey(c.ColumnName)).ToList();
        }

        private static string SchemaType(Dictionary<string, string> schemaInfo, string column)
        {
            string t;
            return schemaInfo != null && schemaInfo.TryGetValue(column, out t) ? t : "";
        }

        /// <summary>
        /// An insert of the row into the table with its values as parameters (@0..@n), only the
        /// columns the table has, each value typed as its column.
        /// </summary>
        internal static DynamicQuery InsertCommand(string table_name, DataColumnCollection columns, DataRow dr, Dictionary<string, string> schemaInfo)
        {
            List<DataColumn> cols = SchemaColumns(columns, schemaInfo);
            List<QueryParamML> values = new List<QueryParamML>();
            foreach (DataColumn dc in cols) values.Add(SchemaParam(SchemaType(schemaInfo, dc.ColumnName), dr[dc]));
            string query = "insert into " + table_name + " (" + string.Join(", ", cols.Select(c => "`" + c.ColumnName + "`")) + ") values (" +
                string.Join(", ", Enumerable.Range(0, cols.Count).Select(i => "@" + i)) + ")";
            return new DynamicQuery(query, values);
        }

        /// <summary>
        /// An update of the row (found by its id) with its values as parameters.
        /// </summary>
        internal static DynamicQuery UpdateCommand(string table_name, DataColumnCollection columns, DataRow dr, Dictionary<string, string> schemaInfo)
        {
            List<DataColumn> cols = SchemaColumns(columns, schemaInfo).Where(c => !string.Equals(c.ColumnName, "id", StringComparison.OrdinalIgnoreCase)).ToList();
            List<QueryParamML> values = new List<QueryParamML>();
            foreach (DataColumn dc in cols) values.Add(SchemaParam(SchemaType(schemaInfo, dc.ColumnName), dr[dc]));
            values.Add(new QueryParamML(ParamTypeML.Any, ABConvert.ToString(dr["id"])));
            string query = "update " + table_name + " set " + string.Join(", ", cols.Select((c, i) => "`" + c.ColumnName + "` = @" + i)) + " where id = @" + cols.Count;
            return new DynamicQuery(query, values);
        }

        /// <summary>
        /// A column's value of a row as SQL text: quoted text, dates as yyyy-MM-dd HH:mm:ss,
        /// numbers in the invariant form, null as null.
        /// </summary>
        internal static string GetStringValue(DataColumn dc, DataRow dr)
        {
            object value = dr[dc];
            if (value == null || value == DBNull.Value) return "null";
            if (dc.DataType == typeof(DateTime)) return "'" + ABConvert.ToDateTimeString(value) + "'";
            if (dc.DataType == typeof(bool)) return (bool)value ? "1" : "0";
            if (dc.DataType == typeof(string) || dc.DataType == typeof(Guid)) return "'" + MySqlHelper.EscapeString(ABConvert.ToString(value)) + "'";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs the queued inserts in one transaction; on success every id of the batch is listed in
        /// dtOut. The queues are emptied for the next batch.
        /// </summary>
        internal static void ExecuteBulkCommand(APIExtendedData apiData, List<DynamicQuery> lstCommands, List<string> lstId, DataTable dtOut, string schemaName, string tableName)
        {
            ABServiceRetObject response = DataAccess.ExecuteCommands(apiData, lstCommands);
            if (response.ReturnCode == APIReturnCode.OK)
            {
                foreach (string id in lstId)
                {
                    DataRow nr = dtOut.NewRow();
                    nr["table_schema"] = schemaName;
                    nr["table_name"] = tableName;
                    nr["id_value"] = id;
                    dtOut.Rows.Add(nr);
                }
            }
            else
            {
                ABLogger.LogError(apiData, MethodBase.GetCurrentMethod(), tableName + ": " + response.Message);
            }
            lstCommands.Clear();
            lstId.Clear();
        }

        /// <summary>
        /// All rows of one table (name checked) of the caller's database of db_type, as JSON: of a table
        /// that keeps a company's (or an enterprise's) rows, those of the caller's company (enterprise).
        /// </summary>
        internal static ABServiceRetObject GetAllRecordsForTable(string table_name, DatabaseType db_type)
        {
            if (string.IsNullOrWhiteSpace(table_name) || !System.Text.RegularExpressions.Regex.IsMatch(table_name, @"^[A-Za-z0-9_]+$"))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : table_name");
            }
            ABServiceRetObject ret_ext = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret_ext, false);
            if (apiData == null) return ret_ext;
            string error;
            DataSet dsColumns = FABDataService.GetMisc(apiData, "select column_name from information_schema.columns where table_schema = database() and table_name = '" + table_name + "'", db_type, out error);
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            List<string> columns = ABConvert.IsEmptyDataSet(dsColumns) ? new List<string>() : dsColumns.Tables[0].Rows.Cast<DataRow>().Select(r => ABConvert.ToString(r[0]).ToLowerInvariant()).ToList();
            string condition = "";
            if (table_name == "ent_company") condition = " and id = '" + apiData.company_id + "'";
            else if (columns.Contains("company_id")) condition = " and company_id = '" + apiData.company_id + "'";
            else if (columns.Contains("enterprise_id")) condition = " and enterprise_id = '" + apiData.enterprise_id + "'";
            DataSet ds = DataAccess.GetData(apiData, db_type, DataAccess.GetQuerySubType.GetAllRecordsForTable, out error,
                new QueryParamML(ParamTypeML.ReplaceInQuery, table_name),
                new QueryParamML(ParamTypeML.ReplaceInQuery, condition));
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, "");
            ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
            return ret;
        }

        /// <summary>
        /// A script that replays the given documents (vtype, vid rows) on another database: for
        /// every table of db_name with a vid column, the document's rows are deleted and inserted
        /// again. JsonDataTable holds the script.
        /// </summary>
        internal static ABServiceRetObject GenerateScriptForDatabseMySQL(string db_name, SyncFor sync_for, string enterprise_id, string company_id, DataTable dtDocuments, bool for_mysql)
        {
            List<string> vids = dtDocuments.Rows.Cast<DataRow>().Select(r => ABConvert.ToString(r["vid"])).Where(v => AbValidateData.IsValidGUID(v)).Distinct().ToList();
            if (vids.Count == 0) return new ABServiceRetObject(APIReturnCode.OK, "");
            APIExtendedData apiData = new APIExtendedData();
            apiData.db_name = db_name;
            apiData.enterprise_id = enterprise_id;
            apiData.company_id = company_id;
            string error;
            DataSet dsTables = FABDataService.GetMiscParam(apiData, "select distinct table_name from information_schema.columns where table_schema = database() and column_name = 'vid' " +
                " and table_name in (select table_name from information_schema.tables where table_schema = database() and table_type = 'BASE TABLE') order by table_name", DatabaseType.Online, out error);
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            string vid_list = string.Join(",", vids.Select(v => "'" + v + "'"));
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SET FOREIGN_KEY_CHECKS = 0;");
            foreach (DataRow drTable in dsTables.Tables[0].Rows)
            {
                string table = ABConvert.ToString(drTable[0]);
                DataSet ds = FABDataService.GetMisc(apiData, "select * from " + table + " where vid in (" + vid_list + ")", DatabaseType.Online, out error);
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                sb.AppendLine("delete from " + table + " where vid in (" + vid_list + ");");
                if (ABConvert.IsEmptyDataSet(ds)) continue;
                string columns = string.Join(", ", ds.Tables[0].Columns.Cast<DataColumn>().Select(c => "`" + c.ColumnName + "`"));
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    sb.AppendLine("insert into " + table + " (" + columns + ") values (" +
                        string.Join(", ", ds.Tables[0].Columns.Cast<DataColumn>().Select(c => c.DataType == typeof(byte[]) && dr[c] != DBNull.Value ? "0x" + BitConverter.ToString((byte[])dr[c]).Replace("-", "") : GetStringValue(c, dr))) + ");");
                }
            }
            sb.AppendLine("SET FOREIGN_KEY_CHECKS = 1;");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, "");
            ret.JsonDataTable = sb.ToString();
            return ret;
        }

        /// <summary>
        /// The tables in the order a replay needs: a table after the tables its foreign keys name.
        /// </summary>
        internal static List<string> GetExportOrder(MySqlConnection conn, List<string> tableNameList)
        {
            Dictionary<string, HashSet<string>> parents = tableNameList.ToDictionary(t => t, t => new HashSet<string>(), StringComparer.OrdinalIgnoreCase);
            using (MySqlCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "select table_name, referenced_table_name from information_schema.key_column_usage where table_schema = database() and referenced_table_name is not null";
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string child = reader.GetString(0), parent = reader.GetString(1);
                        if (parents.ContainsKey(child) && parents.ContainsKey(parent) && !string.Equals(child, parent, StringComparison.OrdinalIgnoreCase)) parents[child].Add(parent);
                    }
                }
            }
            List<string> order = new List<string>();
            HashSet<string> done = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> visiting = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Action<string> visit = null;
            visit = t =>
            {
                if (done.Contains(t) || !visiting.Add(t)) return;
                foreach (string p in parents[t]) visit(p);
                visiting.Remove(t);
                done.Add(t);
                order.Add(t);
            };
            foreach (string t in tableNameList) visit(t);
            return order;
        }

        #endregion

        #region Small helpers

        /// <summary>A six-digit one-time password from a cryptographic random source.</summary>
        internal static string GenerateOTP()
        {
            byte[] b = new byte[4];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create()) rng.GetBytes(b);
            return (BitConverter.ToUInt32(b, 0) % 900000 + 100000).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The distance in kilometres between two points (haversine, earth radius 6371 km).</summary>
        internal static double GetDistanceBetweenPoints(double lat1, double lon1, double lat2, double lon2)
        {
            double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// A contact template with its placeholders (&lt;column&gt;, as the templates write them)
        /// replaced by the contact row's values.
        /// </summary>
        internal static string ParseMessageContactManagement(string message, DataRow dr)
        {
            string text = ABConvert.ToString(message);
            foreach (DataColumn dc in dr.Table.Columns)
            {
                text = System.Text.RegularExpressions.Regex.Replace(text, "<" + System.Text.RegularExpressions.Regex.Escape(dc.ColumnName) + ">", ABConvert.ToString(dr[dc]).Replace("$", "$$"), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            return text;
        }

        /// <summary>
        /// Drops what is cached for an enterprise and its companies (here and in Redis).
        /// </summary>
        internal static ABServiceRetObject ResetEnterpriseStatic(string enterprise_id)
        {
            if (!AbValidateData.IsValidGUID(enterprise_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : enterprise_id");
            }
            string error;
            DataSet ds = FABDataService.GetMiscParam(null, "select id from ent_company where enterprise_id = @1", DatabaseType.Static, out error,
                new QueryParamML(ParamTypeML.Guid, enterprise_id));
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string company_id = ABConvert.ToString(dr["id"]);
                    ServerLocalStaticData.DeleteAllKeysStartWith(company_id);
                    ServerStatic.ResetKeyContains(company_id);
                }
            }
            ServerLocalStaticData.ResetCompanyOfEnterprise(enterprise_id);
            ServerLocalStaticData.DeleteAllKeysStartWith(enterprise_id);
            ServerStatic.ResetKeyContains(enterprise_id);
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        private static ABServiceRetObject ClearCompanyTables(APIExtendedData apiData, string company_id, string table_condition)
        {
            if (!AbValidateData.IsValidGUID(company_id) || apiData == null || ABConvert.ToGuid(apiData.company_id) != ABConvert.ToGuid(company_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : company_id");
            }
            string error;
            DataSet ds = FABDataService.GetMiscParam(apiData, "select c.table_name, max(case when p.column_name is null then 0 else 1 end) as has_predefined " +
                " from information_schema.columns c " +
                " left outer join information_schema.columns p on p.table_schema = c.table_schema and p.table_name = c.table_name and p.column_name = 'predefined' " +
                " where c.table_schema = database() and c.column_name = 'company_id' and (" + table_condition + ") " +
                " and c.table_name in (select table_name from information_schema.tables where table_schema = database() and table_type = 'BASE TABLE') group by c.table_name", DatabaseType.Online, out error);
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.OtherError, error);
            List<SetDataInfo> lst = new List<SetDataInfo>();
            lst.Add(FABDataService.MiscSet(DatabaseType.Online, "SET foreign_key_checks = 0"));
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    lst.Add(FABDataService.MiscSet(DatabaseType.Online, "delete from " + ABConvert.ToString(dr["table_name"]) + " where company_id = @1" +
                        (ABConvert.ToInt32(dr["has_predefined"]) == 1 ? " and ifnull(predefined, 0) = 0" : ""), new QueryParamML(ParamTypeML.Guid, company_id)));
                }
            }
            lst.Add(FABDataService.MiscSet(DatabaseType.Online, "SET foreign_key_checks = 1"));
            ABServiceRetObject ret = DataAccess.SetData(apiData, lst);
            ServerLocalStaticData.DeleteAllKeysStartWith(company_id);
            ServerStatic.ResetKeyContains(company_id);
            if (ret.ReturnCode == APIReturnCode.Success) ret.ReturnCode = APIReturnCode.OK;
            return ret;
        }

        /// <summary>
        /// Deletes every document of the logged-in company: the rows of the transaction tables
        /// (tr_, et_, log_transaction and the posting logs) that carry its company_id.
        /// </summary>
        internal static ABServiceRetObject ClearCompanyTransaction(APIExtendedData apiData, string company_id)
        {
            return ClearCompanyTables(apiData, company_id, "c.table_name like 'tr\\_%' or c.table_name like 'et\\_%' or c.table_name in ('log_transaction', 'log_edit')");
        }

        /// <summary>
        /// Deletes the masters of the logged-in company that the user made (predefined rows stay).
        /// </summary>
        internal static ABServiceRetObject ClearCompanyMaster(APIExtendedData apiData, string company_id)
        {
            return ClearCompanyTables(apiData, company_id, "c.table_name like 'mst\\_%'");
        }

        /// <summary>
        /// Where a tag image of a jewellery document is kept: the attachment folder of the company
        /// and document type, under the tag's name.
        /// </summary>
        internal static string GetJwelleryTagPath(APIExtendedData apiData, AbMenuMaster VType, string name)
        {
            if (apiData == null || string.IsNullOrWhiteSpace(name)) return string.Empty;
            string folder = System.IO.Path.Combine(GetServiceSubDirectoryPath(AbFilePath.DocumentAttachement), ServerStatic.GetCompanyBasicSetup(apiData).code, VType.GetHashCode().ToString());
            System.IO.Directory.CreateDirectory(folder);
            return System.IO.Path.Combine(folder, System.IO.Path.GetFileName(name) + ".jpg");
        }

        #endregion

        #region Print formats and print data

        private static APIExtendedData RequestAPIData()
        {
            if (System.ServiceModel.Web.WebOperationContext.Current == null) return null;
            return APIExtendedData.GetExtendedData(new ABServiceRetObject(APIReturnCode.Error, "Error"), false);
        }

        /// <summary>
        /// A print format's row: the shared (predefined) formats of the enterprise database first,
        /// else the enterprise's own formats in the company database of the request.
        /// </summary>
        private static DataRow GetPrintFormatRow(APIExtendedData apiData, int vtype, string format_id)
        {
            string error;
            DataSet ds;
            if (AbValidateData.IsValidGUID(format_id))
            {
                ds = FABDataService.GetMiscParam(null, "select * from ab_print_format where id = @1", DatabaseType.Static, out error, new QueryParamML(ParamTypeML.Guid, format_id));
                if (ABConvert.IsEmptyDataSet(ds) && apiData != null)
                {
                    ds = FABDataService.GetMiscParam(apiData, "select * from ab_print_format where id = @1 and enterprise_id = @2", DatabaseType.Online, out error,
                        new QueryParamML(ParamTypeML.Guid, format_id), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id));
                }
                return ABConvert.IsEmptyDataSet(ds) ? null : ds.Tables[0].Rows[0];
            }
            // No format given: the company's default for the menu, else the first shared one.
            if (apiData != null)
            {
                ds = FABDataService.GetMiscParam(apiData, "select default_format_id from con_print_configuration where company_id = @1 and object_id = @2", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, vtype));
                if (!ABConvert.IsEmptyDataSet(ds) && AbValidateData.IsValidGUID(ABConvert.ToString(ds.Tables[0].Rows[0][0])))
                {
                    DataRow dr = GetPrintFormatRow(apiData, vtype, ABConvert.ToString(ds.Tables[0].Rows[0][0]));
                    if (dr != null) return dr;
                }
            }
            ds = FABDataService.GetMiscParam(null, "select * from ab_print_format where vtype = @1 and ifnull(inactive, 0) = 0 and enterprise_id is null order by name limit 1", DatabaseType.Static, out error,
                new QueryParamML(ParamTypeML.Int, vtype));
            return ABConvert.IsEmptyDataSet(ds) ? null : ds.Tables[0].Rows[0];
        }

        /// <summary>
        /// Makes a print format ready to lay out a document: the format (the given one, else the
        /// default of the menu) is written to the template folder. Message is the format's id,
        /// JsonDataTable its print type, IDValue the PDF to write, JsonDataTableExtn the template
        /// file and JsonDataTableExtn2 the next format of the chain.
        /// </summary>
        internal static ABServiceRetObject GetPrintFormatDetailNew(int vtype, string vid, string format_id, bool category_default = false)
        {
            APIExtendedData apiData = RequestAPIData();
            DataRow dr = GetPrintFormatRow(apiData, vtype, format_id);
            if (dr == null)
            {
                return new ABServiceRetObject(APIReturnCode.DataNotFound, "Print format not found");
            }
            byte[] data = dr["format_data"] as byte[];
            if (data == null || data.Length == 0)
            {
                return new ABServiceRetObject(APIReturnCode.DataNotFound, "Print format is empty");
            }
            string id = ABConvert.ToString(dr["id"]);
            string template = System.IO.Path.Combine(GetServiceSubDirectoryPath(AbFilePath.ABReportTemplatePath), id + ".repx");
            SaveFile(template, data);
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, id);
            ret.JsonDataTable = ABConvert.ToInt32(dr["print_type"]).ToString();
            ret.IDValue = System.IO.Path.Combine(GetServiceSubDirectoryPath(AbFilePath.ABTempPDFPath), (AbValidateData.IsValidGUID(vid) ? vid : Guid.NewGuid().ToString()) + ".pdf");
            ret.JsonDataTableExtn = template;
            ret.JsonDataTableExtn2 = AbValidateData.IsValidGUID(ABConvert.ToString(dr["next_format_id"])) ? ABConvert.ToString(dr["next_format_id"]) : "";
            return ret;
        }

        /// <summary>
        /// A print format as the format designer reads it: its row, with the layout as base64.
        /// </summary>
        internal static ABServiceRetObject GetPrintFormatDetail(int vtype, string vid, string format_id)
        {
            DataRow dr = GetPrintFormatRow(RequestAPIData(), vtype, format_id);
            if (dr == null)
            {
                return new ABServiceRetObject(APIReturnCode.DataNotFound, "Print format not found");
            }
            AbPrintFormat info = new AbPrintFormat();
            info.id = ABConvert.ToString(dr["id"]);
            info.name = ABConvert.ToString(dr["name"]);
            info.vtype = ABConvert.ToInt32(dr["vtype"]);
            info.print_type = ABConvert.ToInt32(dr["print_type"]);
            info.next_format_id = ABConvert.ToString(dr["next_format_id"]);
            info.predefined = dr.Table.Columns.Contains("enterprise_id") && ABConvert.ToGuid(dr["enterprise_id"]) == Guid.Empty;
            byte[] data = dr["format_data"] as byte[];
            info.format_data = data == null ? "" : Convert.ToBase64String(data);
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.OK, "");
            ret.JsonDataTable = ABConvert.ClassToJson(info);
            return ret;
        }

        /// <summary>
        /// A preview of a print format: a real document when a voucher is named, else the format laid
        /// out on sample data.
        /// </summary>
        internal static ABServiceRetObject GetSampleDocumentPreview(string format_id, string voucher_id, ABPrintMenuMaster vtype)
        {
            APIExtendedData apiData = RequestAPIData();
            if (apiData != null && AbValidateData.IsValidGUID(voucher_id))
            {
                return GetDocumentPrint(apiData, voucher_id, format_id, vtype, 1, AbFileTypes.PDF, false, false);
            }
            return GetSampleDocumentPrint(format_id, GetServiceSubDirectoryPath(AbFilePath.sample_rdlc) + System.IO.Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The company block of a printed document: the company's profile (its own database) with
        /// its state code and country name, and its print settings for the menu (remarks, terms,
        /// bank details, whether attachments print).
        /// </summary>
        internal static DataTable GetCompanyPrintData(APIExtendedData apiData, AbMenuMaster vtype, string voucher_id, out string error)
        {
            DataSet ds = FABDataService.GetMiscParam(apiData, "select c.id as company_id, c.company_name, c.print_name as company_print_name, c.short_name as company_short_name, " +
                " ifnull(c.address, '') as address, c.print_address as company_print_address, c.phone as CompanyPhone, c.email as CompanyEmail, c.website, c.pan, c.tan, c.cin, " +
                " c.vat_gst_no as gst_no, c.state_name, c.country as country_name, c.company_logo, c.drug_license_no, c.establishment_code, c.custom_license_no, " +
                " c.other_license_caption1, c.other_license_caption2, c.other_license_value1, c.other_license_value2 " +
                " from ent_company c where c.id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id));
            if (!string.IsNullOrWhiteSpace(error) || ds == null) return null;
            DataTable dt = ds.Tables[0];
            dt.TableName = "CompanyData";
            string err2;
            DataSet dsConfig = FABDataService.GetMiscParam(apiData, "select * from con_print_configuration where company_id = @1 order by case when object_id = @2 then 0 else 1 end",
                DatabaseType.Online, out err2, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()));
            DataSet dsState = FABDataService.GetMiscParam(apiData, "select code from mst_state where name = @1", DatabaseType.Online, out err2,
                new QueryParamML(ParamTypeML.String, dt.Rows.Count > 0 ? ABConvert.ToString(dt.Rows[0]["state_name"]) : ""));
            dt.Columns.Add("state_code");
            if (!ABConvert.IsEmptyDataSet(dsConfig))
            {
                foreach (DataColumn dc in dsConfig.Tables[0].Columns)
                {
                    if (!dt.Columns.Contains(dc.ColumnName)) dt.Columns.Add(dc.ColumnName, dc.DataType);
                }
            }
            if (!dt.Columns.Contains("print_document_attachment")) dt.Columns.Add("print_document_attachment", typeof(int));
            foreach (DataRow dr in dt.Rows)
            {
                dr["country_name"] = GetCountryInfo(ABConvert.ToString(dr["country_name"])).name;
                if (!ABConvert.IsEmptyDataSet(dsState)) dr["state_code"] = dsState.Tables[0].Rows[0][0];
                if (!ABConvert.IsEmptyDataSet(dsConfig))
                {
                    foreach (DataColumn dc in dsConfig.Tables[0].Columns)
                    {
                        if (dc.ColumnName != "company_id" && dc.ColumnName != "id") dr[dc.ColumnName] = dsConfig.Tables[0].Rows[0][dc];
                    }
                }
                if (dr["print_document_attachment"] == DBNull.Value) dr["print_document_attachment"] = 0;
            }
            return dt;
        }

        /// <summary>
        /// The attachments of the printed documents (the quoted id list the print query takes).
        /// </summary>
        internal static DataTable GetPrintDocumentAttachment(APIExtendedData apiData, string voucher_id, out string error)
        {
            List<string> ids = ABConvert.ToString(voucher_id).Split(',').Select(v => v.Trim().Trim('\'')).Where(v => AbValidateData.IsValidGUID(v)).ToList();
            error = "";
            if (ids.Count == 0) return new DataTable("DocumentAttachment");
            DataSet ds = FABDataService.GetMisc(apiData, "select vid, file_name, description, attachment from et_document_attachment where company_id = '" + ABConvert.ToGuid(apiData.company_id) +
                "' and vid in (" + string.Join(",", ids.Select(v => "'" + ABConvert.ToGuid(v) + "'")) + ")", DatabaseType.Online, out error);
            return ds == null ? null : ds.Tables[0];
        }

        /// <summary>Barcode lines go with the print of an item master.</summary>
        internal static bool isBarcodePrintDetailApplicable(APIExtendedData apiData, ABPrintMenuMaster vtype)
        {
            return vtype == ABPrintMenuMaster.ITEM_MASTER;
        }

        /// <summary>
        /// Rows of a label print get the address of their item's image.
        /// </summary>
        internal static void ModifyDataset_PrintDocument_UpdateURL(APIExtendedData apiData, DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds)) return;
            DataTable dt = ds.Tables[0];
            if (!dt.Columns.Contains("image_url") || !dt.Columns.Contains("item_id")) return;
            dt.Columns["image_url"].ReadOnly = false;
            dt.Columns["image_url"].MaxLength = -1;
            foreach (DataRow dr in dt.Rows)
            {
                string item_id = ABConvert.ToString(dr["item_id"]);
                if (AbValidateData.IsValidGUID(item_id) && ABConvert.ToString(dr["image_url"]) == "")
                {
                    dr["image_url"] = FABDataService.GetAttachmentURL(apiData, AbMenuMaster.Item, item_id, FABDataService.URLType.MasterImageCase);
                }
            }
        }

        /// <summary>
        /// The print data as a layout reads it: a payment or receipt from the table that keeps it, a
        /// line number within each document, the menu name of the document, image addresses of the
        /// items; a barcode print has a row for each label.
        /// </summary>
        internal static void ModifyDataset_PrintDocument(APIExtendedData apiData, DataSet ds, ABPrintMenuMaster vtype, ABPrintType print_type, DataAccess.GetQuerySubType iQuery, string voucher_id)
        {
            if (ds == null || ds.Tables.Count == 0) return;
            DataTable dt = ds.Tables[0];
            // Payments and receipts are saved as Payment and Receipt both by the cash/bank voucher
            // (tr_cash_bank) and by the party's payment (tr_payment): one the query of its print
            // (or cheque print) does not find is printed from the other table.
            DataAccess.GetQuerySubType[] cash_bank = { DataAccess.GetQuerySubType.PrintDocument_CashBank, DataAccess.GetQuerySubType.PrintDocument_CashBank_Cheque },
                payment = { DataAccess.GetQuerySubType.PrintDocument_PaymentReceipt, DataAccess.GetQuerySubType.PrintDocument_Payment_Cheque };
            int pair = Math.Max(Array.IndexOf(cash_bank, iQuery), Array.IndexOf(payment, iQuery));
            if (dt.Rows.Count == 0 && pair >= 0)
            {
                string error;
                DataSet other = DataAccess.GetData(apiData, DatabaseType.Online, cash_bank.Contains(iQuery) ? payment[pair] : cash_bank[pair], out error, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.ReplaceInQuery, voucher_id));
                if (!ABConvert.IsEmptyDataSet(other))
                {
                    ds.Tables.Clear();
                    ds.Tables.Add(dt = other.Tables[0].Copy());
                }
            }
            if (!dt.Columns.Contains("sr_no")) dt.Columns.Add("sr_no", typeof(int));
            string key = dt.Columns.Contains("vid") ? "vid" : (dt.Columns.Contains("id") ? "id" : null);
            Dictionary<string, int> counter = new Dictionary<string, int>();
            foreach (DataRow dr in dt.Rows)
            {
                string k = key == null ? "" : ABConvert.ToString(dr[key]);
                int n;
                counter.TryGetValue(k, out n);
                counter[k] = ++n;
                dr["sr_no"] = n;
            }
            if (dt.Columns.Contains("voucher_type_name") && dt.Columns.Contains("vtype"))
            {
                UpdateMenuString(apiData, dt, "voucher_type_name", "vtype");
            }
            ModifyDataset_PrintDocument_UpdateURL(apiData, ds);
            if (print_type == ABPrintType.BARCODE) CustomizeDatasetForBarcode(ds, vtype, print_type);
        }

        #endregion

        #region Reports sent by mail, SMS and WhatsApp

        /// <summary>
        /// Sends a report: laid out as PDF for the view and filter, then mailed (subject and text of
        /// the template, the PDF attached) or sent by SMS or WhatsApp to the given addresses and
        /// numbers, and to the user when the template says so.
        /// </summary>
        internal static ABServiceRetObject SendReport(APIExtendedData apiData, AbMenuMaster report_type, string view_id, AbIReportFilter filter_data,
            ABNotificationSendTo report_send_to, AbIEmailSMSTemplate template, string fix_email_phone)
        {
            List<string> recipients = ABConvert.ToString(fix_email_phone).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).Where(r => r != "").ToList();
            if (report_send_to == ABNotificationSendTo.updated_user)
            {
                string err;
                DataSet dsUser = FABDataService.GetMiscParam(null, "select email_id, phone_no from ent_user where id = @1", DatabaseType.Static, out err, new QueryParamML(ParamTypeML.Guid, apiData.user_id));
                if (!ABConvert.IsEmptyDataSet(dsUser))
                {
                    recipients.Add(ABConvert.ToString(dsUser.Tables[0].Rows[0][template.mode == ABNotificationMode.Email ? "email_id" : "phone_no"]));
                }
            }
            recipients = recipients.Where(r => r != "").Distinct().ToList();
            if (recipients.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "No recipient to send the report to");
            }
            ABServiceRetObject pdf = new ABReportService().GetReportPrintPDF(report_type, filter_data, view_id);
            if (pdf.ReturnCode != APIReturnCode.OK)
            {
                return pdf;
            }
            string pdf_path = pdf.JsonDataTableExtn;
            string message = ABConvert.ToString(template.message);
            foreach (string to in recipients)
            {
                if (template.mode == ABNotificationMode.Email)
                {
                    MailDetail md = new MailDetail();
                    md.mailtype = mailtypes.Generic;
                    md.emailAddressTo = to;
                    md.cc = template.cc;
                    md.bcc = template.bcc;
                    md.strSubject = string.IsNullOrWhiteSpace(template.subject) ? ABConvertBusiness.ToMenuString(report_type).full_name : template.subject;
                    md.strMessage = message;
                    if (System.IO.File.Exists(pdf_path)) md.lstAttachmentPaths.Add(pdf_path);
                    ABEmailUtility.SendEmail(apiData, md, apiData.user_id);
                }
                else if (template.mode == ABNotificationMode.SMS)
                {
                    ABEmailUtility.SendGenericSMS(apiData, to, message, ABMessageType.None, template.dlt_approval_id, false);
                }
                else
                {
                    ABEmailUtility.SendWhatsAppMessage(apiData, to, message, ABMessageType.None, System.IO.File.Exists(pdf_path) ? new List<string> { pdf_path } : null);
                }
            }
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        #endregion
    }
}

namespace ABGeneral
{
    public partial class AbCurrencyInfo
    {
        [System.Runtime.Serialization.DataMember]
        public string hundredth_name;
        [System.Runtime.Serialization.DataMember]
        public AbCurrencyStyle cur_style;
    }
}
