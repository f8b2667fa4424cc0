/*
 * Builds SQL WHERE-clause fragments from report filter values and assembles a report's column
 * layout from a saved view. AddFilter is the core of the filter side: it takes a template
 * containing "{0}", checks company setup options and the user's permission-skip rows, and returns
 * either an empty string or the template filled with a cleaned, quoted id list or a subquery. The
 * item, attribute and project helpers call AddFilter once per filter field and concatenate the "
 * And ..." pieces it returns. Group filters are widened to their whole subtree by the recursive id
 * walkers. GetReportView merges the full column list with the chosen saved view, then orders the
 * visible columns by sequence and returns them as JSON.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace ABServer
{
    internal static partial class FABReportService
    {
        #region Support Methods
        /// <summary>
        /// Returns the distinct numeric values of an enum as a comma-separated list, e.g. "0,1,2".
        /// The loop unboxes each value as int, so the enum's underlying type must be int.
        /// </summary>
        private static string GetAllValuesString(Type EnumType)
        {
            Array arr = Enum.GetValues(EnumType).Cast<object>().Distinct().ToArray();
            string str = "";
            foreach (int value in arr)
                str += value + ",";
            // Drops the trailing comma. This runs unconditionally, so the enum needs at least one
            // member or Remove gets a negative index.
            str = str.Remove(str.Length - 1);
            return str;
        }

        /// <summary>
        /// Appends item-master conditions on the item id, group, category and type columns of the
        /// given table alias, followed by the item-master attribute conditions. Each piece is empty
        /// when its filter is absent or blank.
        /// </summary>
        internal static string AddFilterItemMaster(APIExtendedData apiData, AbMenuMaster report_type, AbIReportFilter filter_data, string item_table_name = "mst_item")
        {
            string query = "";
            query += AddFilter(apiData, report_type, filter_data.item, " And " + item_table_name + ".id IN ({0})");
            query += AddFilter(apiData, report_type, filter_data.item_group, " And " + item_table_name + ".group_id IN ({0})");
            query += AddFilter(apiData, report_type, filter_data.item_category, " And " + item_table_name + ".item_category_id IN ({0})");
            query += AddFilter(apiData, report_type, filter_data.item_type, " And " + item_table_name + ".type IN ({0})");

            // Passes mst_item_master, so AddAttributeFilter reads the item_master_attribute1..5
            // fields here, not item_attribute.
            query += AddAttributeFilter(apiData, report_type, filter_data, " And " + item_table_name + ".attribute1_id IN ({0}) ", AbMenuMaster.mst_item_master);

            return query;
        }

        /// <summary>
        /// Picks the five attribute filter fields belonging to attribute_type and renumbers the
        /// template for each. For example, "attribute1_id" becomes "attribute3_id" for the third
        /// field. An unmatched attribute_type yields an empty string.
        /// </summary>
        internal static string AddAttributeFilter(APIExtendedData apiData, AbMenuMaster ReportType, AbIReportFilter filter_data, string query, AbMenuMaster attribute_type)
        {
            if (filter_data == null)
                return string.Empty;

            string str = "";
            // Replace swaps every "1" in the template, so the digit may appear only in the
            // attribute column name. The table alias and any other part of the template must not
            // contain it.
            if (attribute_type == AbMenuMaster.mst_chart_of_account)
            {
                str += AddFilter(apiData, ReportType, filter_data.ledger_attribute1, query.Replace("1", "1"));
                str += AddFilter(apiData, ReportType, filter_data.ledger_attribute2, query.Replace("1", "2"));
                str += AddFilter(apiData, ReportType, filter_data.ledger_attribute3, query.Replace("1", "3"));
                str += AddFilter(apiData, ReportType, filter_data.ledger_attribute4, query.Replace("1", "4"));
                str += AddFilter(apiData, ReportType, filter_data.ledger_attribute5, query.Replace("1", "5"));
            }
            else if (attribute_type == AbMenuMaster.mst_item)
            {
                str += AddFilter(apiData, ReportType, filter_data.item_attribute1, query.Replace("1", "1"));
                str += AddFilter(apiData, ReportType, filter_data.item_attribute2, query.Replace("1", "2"));
                str += AddFilter(apiData, ReportType, filter_data.item_attribute3, query.Replace("1", "3"));
                str += AddFilter(apiData, ReportType, filter_data.item_attribute4, query.Replace("1", "4"));
                str += AddFilter(apiData, ReportType, filter_data.item_attribute5, query.Replace("1", "5"));
            }
            else if (attribute_type == AbMenuMaster.mst_fixed_asset)
            {
                str += AddFilter(apiData, ReportType, filter_data.fixed_asset_attribute1, query.Replace("1", "1"));
                str += AddFilter(apiData, ReportType, filter_data.fixed_asset_attribute2, query.Replace("1", "2"));
                str += AddFilter(apiData, ReportType, filter_data.fixed_asset_attribute3, query.Replace("1", "3"));
                str += AddFilter(apiData, ReportType, filter_data.fixed_asset_attribute4, query.Replace("1", "4"));
                str += AddFilter(apiData, ReportType, filter_data.fixed_asset_attribute5, query.Replace("1", "5"));
            }
            else if (attribute_type == AbMenuMaster.mst_item_master)
            {
                str += AddFilter(apiData, ReportType, filter_data.item_master_attribute1, query.Replace("1", "1"));
                str += AddFilter(apiData, ReportType, filter_data.item_master_attribute2, query.Replace("1", "2"));
                str += AddFilter(apiData, ReportType, filter_data.item_master_attribute3, query.Replace("1", "3"));
                str += AddFilter(apiData, ReportType, filter_data.item_master_attribute4, query.Replace("1", "4"));
                str += AddFilter(apiData, ReportType, filter_data.item_master_attribute5, query.Replace("1", "5"));
            }

            return str;
        }

        /// <summary>
        /// Adds project, work order and site conditions only when projects apply to the report. A
        /// null value in these columns compares as an empty string, so a filter value of '' can
        /// match rows that have no project.
        /// </summary>
        internal static string AddProjectFilter(Boolean IsProjectApplicable, APIExtendedData apiData, AbMenuMaster ReportType, AbIReportFilter filter_data, string project_field, string work_order_field, string site_field)
        {
            if (!IsProjectApplicable)
            {
                return "";
            }
            string str = "";
            // The MDB data mode concatenates the column with '' instead of calling ifnull. These
            // templates therefore bypass the ifnull-to-val rewrite inside AddFilter.
            if (offlineparameters.isMDBDataModeforService())
            {
                str += AddFilter(apiData, ReportType, filter_data.project, " And (" + project_field + " & '') IN ({0})");
                str += AddFilter(apiData, ReportType, filter_data.work_order, " And (" + work_order_field + " & '') IN ({0})");
                str += AddFilter(apiData, ReportType, filter_data.site, " And (" + site_field + " & '') IN ({0})");
            }
            else
            {
                str += AddFilter(apiData, ReportType, filter_data.project, " And ifnull(" + project_field + ", '') IN ({0})");
                str += AddFilter(apiData, ReportType, filter_data.work_order, " And ifnull(" + work_order_field + ", '') IN ({0})");
                str += AddFilter(apiData, ReportType, filter_data.site, " And ifnull(" + site_field + ", '') IN ({0})");
            }
            return str;
        }

        /// <summary>
        /// Turns one filter item into a clause by substituting into the "{0}" placeholder of the
        /// template. An empty string means the filter adds no condition. The checks run in order
        /// and the first one that returns decides the result. Setup switches can disable a filter
        /// entirely, and a blank value for some master types expands to a subquery of the ids the
        /// user may see. Any other blank value contributes nothing.
        /// </summary>
        internal static string AddFilter(APIExtendedData apiData, AbMenuMaster report_type, AbIReportFilterItem filter, string query)
        {
            if (filter == null)
                return string.Empty;

            // All four setups are loaded before the checks, even though most calls use only one or
            // two of them.
            AbICompanyGeneralSetup gsetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup inv_setup = ServerStatic.GetCompanyInventorySetup(apiData);
            AbISalesSetup sales_setup = ServerStatic.GetCompanySalesSetup(apiData);
            AbIPurchaseSetup purchase_setup = ServerStatic.GetCompanyPurchaseSetup(apiData);

            // Location filters are ignored entirely when the company does not use multiple
            // locations.
            if (filter.master_list_type == AbMasterListType.mst_location && !gsetup.is_multi_location)
            {
                return string.Empty;
            }
            // A blank location filter becomes a subquery of every location minus those in the
            // user's permission-skip rows of type location.
            if (filter.master_list_type == AbMasterListType.mst_location && IsBlank(filter.value))
            {
                // Group reports span companies, so their subquery leaves out the company_id
                // restriction on both the locations and the skip rows.
                if (ABConvertBusiness.IsGroupReport(report_type))
                    return query.Replace("{0}", "Select id from mst_location where id not in(select master_id from con_user_permission_data_skip where type = " + AbDataAccessRight.location.GetHashCode() + " and user_id = '" + apiData.user_id + "')");
                else
                    return query.Replace("{0}", "Select id from mst_location where company_id = '" + apiData.company_id + "' and id not in(select master_id from con_user_permission_data_skip where company_id = '" + apiData.company_id + "' and type = " + AbDataAccessRight.location.GetHashCode() + " and user_id = '" + apiData.user_id + "')");
            }
            // A blank POS counter filter becomes a subquery of the company's counters minus those
            // the user is skipped from.
            if (filter.master_list_type == AbMasterListType.mst_pos_counter && IsBlank(filter.value))
            {
                return query.Replace("{0}", "Select id from mst_pos_counter where company_id = '" + apiData.company_id + "' and id not in(select master_id from con_user_permission_data_skip where company_id = '" + apiData.company_id + "' and type = " + AbDataAccessRight.pos_counter.GetHashCode() + " and user_id = '" + apiData.user_id + "')");
            }

            // A blank company filter is replaced by the child-company list that FABDataService
            // returns for the current company, inserted exactly as returned.
            if (filter.master_list_type == AbMasterListType.mst_company && IsBlank(filter.value))
            {
                string str_companies = FABDataService.GetAllChildCompany(apiData, apiData.company_id);
                return query.Replace("{0}", str_companies);
            }

            // For brand and product category1, a blank value is restricted to the permitted brands
            // only when products are managed brandwise.
            if (filter.master_list_type == AbMasterListType.mst_brand || filter.master_list_type == AbMasterListType.mst_product_category1)
            {
                if (inv_setup.manage_product_brandwise && IsBlank(filter.value))
                {
                    string res_users = "";
                    // First runs the skip-row query directly and substitutes the subquery only
                    // when AbValidateData does not flag that result. Otherwise control falls
                    // through, and the later blank check returns an empty string.
                    if (!AbValidateData.IsNotValidDataSet(FABDataService.GetMisc(apiData, "select master_id from con_user_permission_data_skip where company_id = '" + apiData.company_id + "' and type = " + AbDataAccessRight.brand.GetHashCode() + " and user_id = '" + apiData.user_id + "'", DatabaseType.Online, out res_users)))
                    {
                        return query.Replace("{0}", "Select id from mst_brand where company_id = '" + apiData.company_id + "' and id not in(select master_id from con_user_permission_data_skip where company_id = '" + apiData.company_id + "' and type = " + AbDataAccessRight.brand.GetHashCode() + " and user_id = '" + apiData.user_id + "')");
                    }
                }
            }

            // Warehouse-type filters are dropped when warehouses are not managed. A blank value
            // becomes the user's permitted warehouses, and a non-blank value continues to the
            // normal id-list handling.
            if (filter.master_list_type == AbMasterListType.mst_warehouse || filter.master_list_type == AbMasterListType.mst_product_os_warehouse || filter.master_list_type == AbMasterListType.mst_service_os_warehouse)
            {
                if (inv_setup.manage_warehouse_option == ABWarehouseOption.no)
                {
                    return string.Empty;
                }
                if (IsBlank(filter.value))
                {
                    return query.Replace("{0}", "Select id from mst_warehouse where company_id = '" + apiData.company_id + "' and id not in(select master_id from con_user_permission_data_skip where company_id = '" + apiData.company_id + "' and type = " + AbDataAccessRight.warehouse.GetHashCode() + " and user_id = '" + apiData.user_id + "')");
                }
            }

            // Sales executive filters are dropped when the sales setup turns that option off.
            if (filter.master_list_type == AbMasterListType.mst_sales_executive && sales_setup.sales_executive_option == ABSalesExecutiveOption.no)
            {
                return string.Empty;
            }
            AbModules module_type_of_report = ABConvertBusiness.ToModuleType(report_type);

            // Ledger-account filters are dropped for sales or purchase reports whose setup has
            // required_agent off. Reports of other modules keep them.
            if (filter.master_list_type == AbMasterListType.mst_ledger_account)
            {
                if (module_type_of_report == AbModules.sales && !sales_setup.required_agent)
                {
                    return string.Empty;
                }
                else if (module_type_of_report == AbModules.purchase && !purchase_setup.required_agent)
                {
                    return string.Empty;
                }
            }

            // For process_type the query argument is a bare column expression rather than a "{0}"
            // template, and it is compared by equality with the integer value.
            if (filter.name == AbReportControlType.process_type.ToString())
            {
                // A value of 2 produces no condition at all.
                if (ABConvert.ToInt32(filter.value) == 2)
                {
                    return string.Empty;
                }
                if (offlineparameters.isMDBDataModeforService())
                {
                    return " And val(" + query + " & '') = " + ABConvert.ToInt32(filter.value) + "";
                }
                else
                {
                    return " And ifnull(" + query + ",0) = " + ABConvert.ToInt32(filter.value) + "";
                }
            }

            // Every remaining filter type adds nothing when its value is blank.
            if (IsBlank(filter.value))
            {
                return string.Empty;
            }
            // In MDB mode an ifnull template is rewritten to val. For example, " And ifnull(t.col,
            // '') IN ({0})" gives exp_str "t.col, ''", and the fragment becomes "val(t.col & '')".
            // Only the first ifnull, up to its first closing parenthesis, is rewritten.
            if (offlineparameters.isMDBDataModeforService() && query.Contains("ifnull"))
            {
                int index = query.IndexOf("ifnull(") + "ifnull(".Length;
                int index2 = query.IndexOf(")", index);
                string exp_str = query.Substring(index, index2 - index);
                string[] exs = exp_str.Split(',');
                query = query.Replace("ifnull(" + exp_str + ")", "val(" + exs[0] + " & '')");
            }

            // A trailing comma is trimmed first, so "a,b," becomes "a,b" before quoting.
            string str = filter.value;
            str = str.TrimEnd(',');
            // Single quotes and backslashes are stripped before the value is re-quoted below.
            str = str.Replace("'", "").Replace("\\", "");
            // Ordinary filters become a quoted list, so "a,b" becomes "'a','b'". The user-id and
            // price-reference names, and master_ids on checkpoint reports, instead keep only id
            // characters and stay unquoted, so "12, 34" becomes "12,34".
            if (filter.name != AbReportControlType.price_ref_id.ToString() &&
                filter.name != AbReportControlType.user_id.ToString() &&
                filter.name != AbReportControlType.user_creator_id.ToString() &&
                filter.name != AbReportControlType.user_avaliable_id.ToString() &&
                filter.name != AbReportControlType.user_modifier_id.ToString() &&
                filter.name != AbReportControlType.user_applied_by_id.ToString() &&
                filter.name != AbReportControlType.user_wos_id.ToString())
            {
                if (!(report_type == AbMenuMaster.mst_checkpoint && filter.name == AbReportControlType.master_ids.ToString()))
                {
                    str = "'" + str.Replace(",", "','") + "'";
                }
                else
                {
                    str = KeepIdListCharacters(str);
                }
            }
            else
            {
                str = KeepIdListCharacters(str);
            }

            // Group filters are widened to the selected groups plus all their descendants. Ledger
            // account groups also add their ancestors. The list is already quoted at this point,
            // and GetRecursiveIDs strips and re-adds the quotes.
            if (filter.name == AbReportControlType.group_ids.ToString())
            {
                str = GetRecursiveIDs(apiData, AbMasterListType.mst_item_group, str);
            }
            else if (filter.name == AbReportControlType.parent_group_ids.ToString())
            {
                str = GetRecursiveIDs(apiData, AbMasterListType.mst_ledger_account_group, str);
            }


            // Every "{0}" in the template receives the same list.
            return query.Replace("{0}", str);
        }

        /// <summary>
        /// Expands a comma-separated id list through the parent links of a master list and returns
        /// a quoted, comma-separated result. Blank input gives an empty string.
        /// </summary>
        internal static string GetRecursiveIDs(APIExtendedData apiData, AbMasterListType MasterListType, string values)
        {
            if (string.IsNullOrWhiteSpace(values))
            {
                return string.Empty;
            }

            DataTable dt = FABDataService.GetMasterList(apiData, MasterListType);

            // Without master rows to walk, the input list is returned unchanged.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return values;
            }

            string total_ids = string.Empty;
            string id_column = "id";
            string parent_id_column = "parent_id";
            // mst_hierarchy links rows through reporting_to_id instead of parent_id.
            if (MasterListType == AbMasterListType.mst_hierarchy)
            {
                parent_id_column = "reporting_to_id";
            }

            // Each id adds itself and its descendants. For ledger account groups, the chain of
            // ancestors is added as well. Every call shares total_ids, so an id reached twice is
            // added once.
            foreach (string id in values.Split(','))
            {
                GetRecursiveIDs(dt, id_column, parent_id_column, id, ref total_ids);
                if (MasterListType == AbMasterListType.mst_ledger_account_group)
                    GetRecursiveParentIDs(dt, id_column, parent_id_column, id, ref total_ids);
            }

            // Drops the trailing comma that each appended id leaves behind.
            if (!string.IsNullOrWhiteSpace(total_ids))
            {
                total_ids = total_ids.Remove(total_ids.Length - 1);
            }

            return total_ids;
        }

        /// <summary>
        /// Walks up from id one parent at a time and appends each parent in quotes. It stops at a
        /// missing row, a parent value that is not a valid GUID, or a parent already in the list.
        /// That last stop also ends any loop in the parent links.
        /// </summary>
        private static void GetRecursiveParentIDs(DataTable dt, string id_column, string parent_id_column, string id, ref string total_ids)
        {
            // Quotes are stripped and re-added so the DataTable.Select filter compares against a
            // string literal.
            id = "'" + id.Replace("'", "") + "'";
            DataRow[] drs = dt.Select(id_column + " = " + id);

            if (drs == null || drs.Length == 0)
            {
                return;
            }
            string parent_id = ABConvert.ToString(drs[0][parent_id_column]);
            if (!AbValidateData.IsValidGUID(parent_id))
                return;
            if (total_ids.Contains(parent_id))
            {
                return;
            }
            total_ids += "'" + parent_id + "'" + ",";
            GetRecursiveParentIDs(dt, id_column, parent_id_column, parent_id, ref total_ids);
        }

        /// <summary>
        /// Depth-first walk that appends the given id and then recurses into every row whose parent
        /// column equals it. The check against total_ids stops revisits, so a repeated id or a
        /// cycle cannot recurse forever.
        /// </summary>
        private static void GetRecursiveIDs(DataTable dt, string id_column, string parent_id_column, string parent_id, ref string total_ids)
        {
            // This is a substring test on the accumulated string, so an id that appears inside a
            // longer one already listed is also treated as seen.
            if (total_ids.Contains(parent_id))
            {
                return;
            }
            parent_id = "'" + parent_id.Replace("'", "") + "'";
            total_ids += parent_id + ",";
            // Children are found by matching the parent column against the quoted id just
            // appended.
            DataRow[] drs = dt.Select(parent_id_column + " = " + parent_id);

            if (drs == null || drs.Length == 0)
            {
                return;
            }
            foreach (DataRow dr in drs)
            {
                GetRecursiveIDs(dt, id_column, parent_id_column, ABConvert.ToString(dr[id_column]), ref total_ids);
            }
        }

        /// <summary>
        /// Keeps only letters, digits, comma, hyphen and underscore. Spaces, quotes and every other
        /// character are removed.
        /// </summary>
        private static string KeepIdListCharacters(string value)
        {
            return new string(ABConvert.ToString(value).Where(c => char.IsLetterOrDigit(c) || c == ',' || c == '-' || c == '_').ToArray());
        }

        /// <summary>
        /// Treats a value as blank when it is whitespace after every "''" pair is removed. For
        /// example, "''" is blank, but "'',''" leaves "," and is not.
        /// </summary>
        private static bool IsBlank(string value)
        {
            value = ABConvert.ToString(value).Replace("''", "");
            if (string.IsNullOrWhiteSpace(value))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region GetReportView
        /// <summary>
        /// Returns the report's full column set shaped by one saved view: captions, visibility,
        /// widths, sorting, totals and sequence. It keeps only the columns named in the view,
        /// ordered by their sequence, and serializes the result into reto.JsonDataTable.
        /// </summary>
        internal static ABServiceRetObject GetReportView(AbMenuMaster report_type, string view_id)
        {
            if (view_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.INVALID_REQUEST, "Invalid Input : view_id");
            }

            // Starts as a general error so that an early return from GetExtendedData carries an
            // error unless that call sets something else.
            ABServiceRetObject reto = new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "Error");

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(reto, false);
                if (apiData == null)
                {
                    return reto;
                }

                AbICompanyGeneralSetup gsetup = ServerStatic.GetCompanyGeneralSetup(apiData);
                AbIReportView ret = FABReportViews.GetAllColumnsForReport(apiData, report_type, gsetup.base_currency_symbol);

                // Every column starts hidden with sequence 0. Only columns matched by the view get
                // their settings back below.
                foreach (AbIReportColumn col in ret.column_detail)
                {
                    col.visible = 0;
                    col.sequence = 0;
                }

                List<string> columns_added = new List<string>();

                Dictionary<string, AbIReportView> ret_views = FABReportViews.GetViewList(apiData, report_type);

                // An empty or non-GUID view_id selects the first saved view. If no views exist,
                // the lookups below throw, and the catch returns a general error.
                if (ABConvert.ToGuid(view_id) == Guid.Empty && ret_views.Count > 0)
                {
                    KeyValuePair<string, AbIReportView> kvp = ret_views.ElementAt(0);
                    view_id = kvp.Key;
                }

                // A GUID that names no saved view is rejected before any lookup.
                if (ABConvert.ToGuid(view_id) != Guid.Empty && !ret_views.ContainsKey(view_id))
                {
                    return new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "Invalid view_id: " + view_id);
                }

                ret.name = ret_views[view_id].name;
                // Braces are removed from the stored title.
                ret.title = ret_views[view_id].title.Replace("{","").Replace("}","");
                ret.print_company_name = ret_views[view_id].print_company_name;
                ret.print_date_time = ret_views[view_id].print_date_time;
                ret.print_user_name = ret_views[view_id].print_user_name;
                ret.print_page_no = ret_views[view_id].print_page_no;

                int max_sq = 0;
                // Copies each column type from the full list onto the view's matching column.
                // AddNepaliDateColumns depends on this, because it picks date columns by
                // column_type.
                foreach (AbIReportColumn ex in ret.column_detail)
                {
                    foreach (AbIReportColumn dt in ret_views[view_id].column_detail)
                    {
                        if (dt.name == ex.name)
                        {
                            dt.column_type = ex.column_type;
                            break;
                        }
                    }
                }

                //Add Nepali Date Columns
                AddNepaliDateColumns(apiData, ret_views[view_id]);

                // Applies each view column to the full-list column of the same name. Only the
                // first view column with a given name is used, and later duplicates are skipped
                // through columns_added.
                foreach (AbIReportColumn dt in ret_views[view_id].column_detail)
                {
                    if (!columns_added.Contains(dt.name))
                    {
                        columns_added.Add(dt.name);
                        foreach (AbIReportColumn ex in ret.column_detail)
                        {
                            if (ex.name == dt.name)
                            {
                                ex.band_caption = dt.band_caption;
                                ex.caption = dt.caption;
                                // Number columns get the currency suffix, so "Amount" with "Rs"
                                // becomes "Amount(Rs)". Captions that already contain "(" are left
                                // alone.
                                if (ex.column_type == ABReportGridColumnType.number && !string.IsNullOrWhiteSpace(gsetup.base_currency_symbol) && !ex.caption.Contains("("))
                                {
                                    ex.caption = ex.caption + "(" + gsetup.base_currency_symbol + ")";
                                }

                                ex.visible = dt.visible;
                                ex.decimal_digit = dt.decimal_digit;
                                // Decimal digits are capped at 5.
                                if (ex.decimal_digit > 5)
                                {
                                    ex.decimal_digit = 5;
                                }
                                ex.group_index = dt.group_index;

                                // Hidden columns take sequence 0. max_sq tracks the highest
                                // sequence, which bounds the ordering loop below.
                                if (dt.visible == 0)
                                {
                                    ex.sequence = 0;
                                }
                                else
                                {
                                    ex.sequence = dt.sequence;
                                }
                                if (ex.sequence > max_sq)
                                {
                                    max_sq = ex.sequence;
                                }

                                ex.sort_index = dt.sort_index;
                                ex.sort_descending = dt.sort_descending;
                                ex.total_type = dt.total_type;
                                ex.width = dt.width;
                                ex.wrap = dt.wrap;
                                break;
                            }
                        }
                    }
                }

                if (ret.column_detail.Count > 0)
                {
                    foreach (AbIReportColumn col in ret.column_detail)
                    {
                        if (columns_added.Contains(col.name))
                        {
                            // Only columns present in the view get their specific-column settings
                            // applied.
                            ApplySpecificColumn(apiData, report_type, col, col.specific_column);
                        }
                    }

                    List<AbIReportColumn> columns = new List<AbIReportColumn>();
                    // Collects view columns by ascending sequence from 0 to max_sq. Columns that
                    // share a sequence keep their full-list order, and hidden ones come first at
                    // sequence 0. Columns not in the view are left out.
                    for (int i = 0; i <= max_sq; i++)
                    {
                        foreach (AbIReportColumn col in ret.column_detail)
                        {
                            if (columns_added.Contains(col.name) && col.sequence == i)
                            {
                                columns.Add(col);
                            }
                        }
                    }

                    // When the caller's api_key equals the value compared here, the remaining
                    // non-view columns are also returned, hidden, after the ordered ones.
                    if (apiData.api_key == "API_KEY_PLACEHOLDER")
                    {
                        foreach (AbIReportColumn col in ret.column_detail)
                        {
                            if (!columns_added.Contains(col.name))
                            {
                                col.visible = 0;
                                columns.Add(col);
                            }
                        }
                    }
                    ret.column_detail = columns;
                }

                reto.JsonDataTable = ABConvert.ClassToJson(ret);
                return AbGeneralFunction.ReturnOK(reto);
            }
            catch (Exception ex)
            {
                // Any exception is logged, and its message is returned with the report type.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GENERAL_ERROR, "API: GetReportView " + report_type.ToString() + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// For companies whose country counts as Nepal, adds a text copy of every date and
        /// date-time column to the view. Each copy is named "N_" plus the original name, has
        /// caption "N." plus the original caption, and keeps the same sequence, grouping, merge
        /// settings, visibility and width.
        /// </summary>
        internal static void AddNepaliDateColumns(APIExtendedData apiData, AbIReportView view)
        {
            if (view == null || view.column_detail.Count <= 0)
                return;

            if (!FABDataService.IsNepalCase(ServerStatic.GetCompanyBasicSetup(apiData).address.country))
                return;

            List<AbIReportColumn> columns = new List<AbIReportColumn>();
            foreach (AbIReportColumn col in view.column_detail)
            {
                if (col.column_type == ABReportGridColumnType.date || col.column_type == ABReportGridColumnType.date_time)
                    columns.Add(col);
            }
            // Views without date columns are left untouched.
            if (columns.Count <= 0)
                return;

            foreach (AbIReportColumn column in columns)
            {
                // Sorting is cleared on the copy, so only the original date column drives the sort
                // order.
                AbIReportColumn col = new AbIReportColumn(column);
                col.name = "N_" + column.name;
                col.column_type = ABReportGridColumnType.text;
                col.caption = "N." + column.caption;
                col.sequence = column.sequence;
                col.band_caption = column.band_caption;
                col.group_index = column.group_index;
                col.merge = column.merge;
                col.merge_on = column.merge_on;
                col.sort_index = 0;
                col.sort_descending = false;
                col.visible = column.visible;
                col.width = column.width;
                view.column_detail.Add(col);
            }
        }

        /// <summary>
        /// Maps a custom field onto a report column. The column is hidden when the field is not
        /// applicable, and it takes the field's caption and a grid type that matches the value
        /// type.
        /// </summary>
        private static void SetUDFColumn(AbIReportColumn col, ABCustomFields field)
        {
            col.visible = field.is_applicable ? col.visible : 0;
            col.caption = field.caption;
            if (field.field_type == ABCustomFieldValueType.Text)
            {
                col.column_type = ABReportGridColumnType.text;
            }
            else if (field.field_type == ABCustomFieldValueType.Bool)
            {
                col.column_type = ABReportGridColumnType.bool_status;
            }
            else if (field.field_type == ABCustomFieldValueType.Number)
            {
                col.column_type = ABReportGridColumnType.number;
            }
            else
            {
                col.column_type = ABReportGridColumnType.text;
            }
        }
        #endregion
    }
}
