using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Views of a report: the columns its data has, the views the enterprise saved
    /// (con_report_view, con_report_view_column) and the filters offered for it.
    /// </summary>
    internal static partial class FABReportViews
    {
        private static readonly ConcurrentDictionary<string, List<AbIReportColumn>> dicReportColumns = new ConcurrentDictionary<string, List<AbIReportColumn>>();

        private static ABReportGridColumnType ColumnTypeOf(Type t)
        {
            if (t == typeof(DateTime)) return ABReportGridColumnType.date;
            if (t == typeof(bool)) return ABReportGridColumnType.bool_status;
            // Amounts are numbers (captioned with the base currency's symbol); _currency columns, the foreign
            // currency's, show only in a multi-currency company; whole numbers (types, levels, flags) are shown as they are.
            if (t == typeof(decimal) || t == typeof(double) || t == typeof(float)) return ABReportGridColumnType.number;
            return ABReportGridColumnType.text;
        }

        /// <summary>The report's columns are read afresh on the next call (a calculated column was saved).</summary>
        internal static void ForgetColumns(APIExtendedData apiData, AbMenuMaster report_type)
        {
            List<AbIReportColumn> columns;
            dicReportColumns.TryRemove((apiData == null ? "" : apiData.db_name) + "|" + report_type.GetHashCode(), out columns);
        }

        /// <summary>
        /// Every column a report's data has, in the order of its query: the report runs once for
        /// an empty period (kept per company database and report until a calculated column of it is saved) and each column gets its data
        /// type; amounts are captioned with the currency symbol and totalled.
        /// </summary>
        internal static AbIReportView GetAllColumnsForReport(APIExtendedData apiData, AbMenuMaster report_type, string currency_symbol)
        {
            AbIReportView view = new AbIReportView(report_type, Guid.Empty.ToString(), report_type.ToString(), ABConvertBusiness.ToMenuString(report_type).full_name, true, true, true, true);
            string key = (apiData == null ? "" : apiData.db_name) + "|" + report_type.GetHashCode();
            List<AbIReportColumn> columns;
            if (!dicReportColumns.TryGetValue(key, out columns))
            {
                columns = new List<AbIReportColumn>();
                AbIReportFilter filter = new AbIReportFilter();
                filter.period_from.value = "1900-01-01";
                filter.period_to.value = "1900-01-01";
                ABServiceRetObject ret = FABReportService.GetReportData(apiData, report_type.GetHashCode(), filter, false);
                if (ret.ReturnCode == APIReturnCode.OK && ret.objDataTable != null)
                {
                    int sequence = 0;
                    foreach (DataColumn dc in ret.objDataTable.Columns)
                    {
                        // The right side of a two-sided statement (ModifyDataset_Horizontal's twins, name_Right) as the left.
                        string name = System.Text.RegularExpressions.Regex.Replace(dc.ColumnName, "_Right$", "");
                        if (name == "RowType" || name == "voucher_id" || name == "ZoomType" || name.EndsWith("_id")) continue;
                        ABReportGridColumnType type = ColumnTypeOf(dc.DataType);
                        columns.Add(new AbIReportColumn
                        {
                            name = dc.ColumnName,
                            caption = System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase(dc.ColumnName.Replace("_", " ")),
                            column_type = type,
                            decimal_digit = type == ABReportGridColumnType.number ? 2 : 0,
                            total_type = type == ABReportGridColumnType.number ? 1 : 0,
                            visible = 1,
                            width = type == ABReportGridColumnType.text ? 150 : 100,
                            sequence = ++sequence,
                            group_index = -1,
                            sort_index = -1
                        });
                    }
                    dicReportColumns.TryAdd(key, columns);
                }
            }
            foreach (AbIReportColumn c in columns)
            {
                AbIReportColumn col = new AbIReportColumn(c);
                if (col.column_type == ABReportGridColumnType.number && !string.IsNullOrWhiteSpace(currency_symbol)) col.caption += " (" + currency_symbol + ")";
                view.column_detail.Add(col);
            }
            return view;
        }

        /// <summary>
        /// The views of a report by id: those the enterprise saved, with their columns; with none
        /// saved, one view of all the report's columns under the empty id.
        /// </summary>
        internal static Dictionary<string, AbIReportView> GetViewList(APIExtendedData apiData, AbMenuMaster report_type)
        {
            Dictionary<string, AbIReportView> views = new Dictionary<string, AbIReportView>();
            string error;
            DataSet ds = FABDataService.GetMiscParam(apiData,
                "select v.id as header_view_id, v.name as header_view_name, v.title as view_title, v.print_company_name, v.print_date_time, v.print_user_name, v.print_page_no, c.* " +
                " from con_report_view v left outer join con_report_view_column c on c.view_id = v.id " +
                " where v.enterprise_id = @1 and v.report_type = @2 order by v.name, c.sequence",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Int, report_type.GetHashCode()));
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                DataTable dt = ds.Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    string id = ABConvert.ToString(dr["header_view_id"]);
                    AbIReportView view;
                    if (!views.TryGetValue(id, out view))
                    {
                        view = new AbIReportView(report_type, id, ABConvert.ToString(dr["header_view_name"]), ABConvert.ToString(dr["view_title"]),
                            ABConvert.ToBoolean(dr["print_company_name"]), ABConvert.ToBoolean(dr["print_date_time"]), ABConvert.ToBoolean(dr["print_user_name"]), ABConvert.ToBoolean(dr["print_page_no"]));
                        views.Add(id, view);
                    }
                    if (!dt.Columns.Contains("name") || ABConvert.ToString(dr["name"]) == "") continue;
                    ABPivotColumnPosition position = ABPivotColumnPosition.NONE;
                    if (dt.Columns.Contains("visible")) position = (ABPivotColumnPosition)ABConvert.ToInt32(dr["visible"]);
                    AbIReportColumn col = view.AddColumn(ABConvert.ToString(dr["name"]), ABConvert.ToString(dr["band_caption"]), ABConvert.ToString(dr["caption"]),
                        (ABReportGridColumnType)ABConvert.ToInt32(dr["column_type"]), ABConvert.ToInt32(dr["width"]), (AbReportSpecificColumn)ABConvert.ToInt32(dr["specific_column"]),
                        ABConvert.ToInt32(dr["decimal_digit"]), ABConvert.ToInt32(dr["total_type"]) == 1, ABConvert.ToInt32(dr["group_index"]), ABConvert.ToInt32(dr["sort_index"]),
                        ABConvert.ToString(dr["merge_on"]), ABConvert.ToInt32(dr["wrap"]) == 1, position);
                    if (dt.Columns.Contains("visible")) col.visible = ABConvert.ToInt32(dr["visible"]);
                }
            }
            if (views.Count == 0)
            {
                AbIReportView all = GetAllColumnsForReport(apiData, report_type, "");
                all.is_fentemex_view = true;
                views.Add(all.id, all);
            }
            return views;
        }

        /// <summary>
        /// The filters every report offers: the period, and the location when the company keeps
        /// several; a report of items (its rows name the item) offers the item filters too. The
        /// enterprise's own list for the report (ab_report_filter) is read by the caller when it
        /// has one saved; this list stands when it has none.
        /// </summary>
        internal static List<AbIReportFilterItem> GetReportFilter(APIExtendedData apiData, AbMenuMaster ReportType)
        {
            string error;
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReportFilter, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Int, ReportType.GetHashCode()));
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                return null;
            }
            List<AbIReportFilterItem> lst = new List<AbIReportFilterItem>();
            lst.Add(new AbIReportFilterItem(AbReportControlType.PeriodFrom, "From", true));
            lst.Add(new AbIReportFilterItem(AbReportControlType.PeriodTo, "To", true));
            if (ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location)
            {
                AbIReportFilterItem location = new AbIReportFilterItem(AbReportControlType.LOCATION, "Location", true);
                location.master_list_type = AbMasterListType.mst_location;
                location.multi_select = true;
                lst.Add(location);
            }
            if (GetAllColumnsForReport(apiData, ReportType, "").column_detail.Any(c => c.name == "item_name"))
            {
                AddItemFilter(lst);
            }
            return lst;
        }
    }
}
