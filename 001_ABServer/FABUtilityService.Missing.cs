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
    /// Members of FABUtilityService that the given files call and no file holds: menu names in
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
        /// row), each column it gives keeps the layout already set for it, and new columns get a
        /// plain visible layout of their data type. Columns the query no longer gives are dropped.
        /// </summary>
        internal static ABServiceRetObject GetDataForQuery(APIExtendedData apiData, string query, List<AbIReportColumn> column_detail)
        {
            string error;
            DataSet ds = FABDataService.GetMisc(apiData, query, DatabaseType.Online, out error);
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
        /// The filters of a custom report's query: the query must run, and a filter is applicable
        /// when the query names it (as @name or as a column or word of the statement).
        /// </summary>
        internal static ABServiceRetObject GetFilterForQuery(APIExtendedData apiData, string query, List<AbIReportFilterItem> filter_detail)
        {
            string error;
            DataSet ds = FABDataService.GetMisc(apiData, query, DatabaseType.Online, out error);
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
        internal static void SetVoucherPrefix(APIExtendedData apiData, AbIVoucherConfiguration sconfig, AbIVoucherNumbering info, AbMenuMaster VType, string prefix, string location_id, string counter_id, string category_id)
        {
            string result = ABConvert.ToString(prefix);
            if (sconfig.prefix == AbVoucherPrefix.DateTime)
            {
                result = ABConvert.ToDateTime(DateTime.Now).ToString("yyMM");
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
            SetVoucherPrefix(apiData, sconfig, info, VType, prefix, location_id, counter_id, category_id);
            info.suffix = GetVoucherSuffix(apiData, ABConvert.ToDateTime(vdate), sconfig.re_initialize_series);

            string error;
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.OnlineData, DataAccess.GetQuerySubType.GetVoucherNumber, out error,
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
            ABMasterCodeConfig next = FABDataService.GetNextMasterCode(apiData, table, (AbMenuMaster)master_type);
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
            ret.JsonDataTable = ABConvert.ClassToJson(next);
            ret.IDValue = next.code;
            return ret;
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
