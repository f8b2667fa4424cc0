/*
 * Builds report-view settings for FABReportViews. One helper copies the report's default sort
 * columns into views flagged is_fentemex_view. The other helpers append filter items, in a fixed
 * order, to a list the caller supplies and changes in place. AddItemFilter adds four item lookups
 * and then, through AddAttributeFilter, five attribute lookups.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ABServer
{
    internal static partial class FABReportViews
    {
        #region Report Views Helper Functions

        /// <summary>
        /// Copies the report's default sort (index and direction) into each view flagged
        /// is_fentemex_view, overwriting sort on matching columns and appending any sorted column
        /// the view lacks.
        /// </summary>
        private static void AddColumnForSorting(APIExtendedData apiData, AbMenuMaster report_type, Dictionary<string, AbIReportView> dicViews)
        {
            // A null or empty dictionary returns before any columns are fetched, so the views are
            // left untouched.
            if (dicViews == null || dicViews.Count <= 0)
            {
                return;
            }

            // The full column list is fetched once, before the loops, and then compared against
            // every view.
            List<AbIReportColumn> lstAllColumns = GetAllColumnsForReport(apiData, report_type, "").column_detail;
            foreach (AbIReportColumn objColumns in lstAllColumns)
            {
                // Only columns with a positive sort_index are copied, so a zero or negative index
                // counts as unsorted.
                if (objColumns.sort_index > 0)
                {
                    foreach (string report_view_code in dicViews.Keys)
                    {
                        if (dicViews[report_view_code].is_fentemex_view)
                        {
                            bool found = false;
                            foreach(AbIReportColumn objColumn in dicViews[report_view_code].column_detail)
                            {
                                // Columns are matched by name. The break means only the first
                                // column with that name is updated.
                                if (objColumn.name == objColumns.name)
                                {
                                    objColumn.sort_index = objColumns.sort_index;
                                    objColumn.sort_descending = objColumns.sort_descending;
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                // The appended column takes its grouping, decimals, wrap and sort
                                // from the report column. Its total_type becomes a flag that is
                                // true only when the value is above zero, and its pivot position
                                // is set to NONE.
                                dicViews[report_view_code].AddColumnInView(objColumns.name, objColumns.band_caption, objColumns.caption, 0,
                                    objColumns.decimal_digit, objColumns.total_type > 0, objColumns.group_index, objColumns.sort_index,
                                    objColumns.wrap, ABPivotColumnPosition.NONE, objColumns.sort_descending);
                            }
                        }
                    }
                }
            }
        }

        private static void AddItemFilter(List<AbIReportFilterItem> lstFilter)
        {
            lstFilter.Add(new AbIReportFilterItem(AbReportControlType.ModuleItemLookup, "Item", true));
            lstFilter.Add(new AbIReportFilterItem(AbReportControlType.ModuleItemGroupLookup, "Item Group", true));
            lstFilter.Add(new AbIReportFilterItem(AbReportControlType.ModuleItemCategoryLookup, "Item Category", true));
            lstFilter.Add(new AbIReportFilterItem(AbReportControlType.ModuleItemTypeLookup, "Item Type", true));
            AddAttributeFilter(lstFilter, AbReportControlType.ModuleItemAttribute01Lookup, true);
        }

        private static void AddAttributeFilter(List<AbIReportFilterItem> lstFilter, AbReportControlType Attribute1, bool MultiSelect)
        {
            for (int i = 1; i <= 5; i++)
            {
                // Enum arithmetic assumes the five attribute control types are consecutive. For
                // example, when i is 3 the type is Attribute1 + 2 and the caption is "Attribute
                // 3".
                AbReportControlType AttributeID = Attribute1 + (i - 1);
                lstFilter.Add(new AbIReportFilterItem(AttributeID, "Attribute " + i, MultiSelect));
            }
        }

        private static void AddProjectFilter(bool IsProjectApplicable, List<AbIReportFilterItem> lstFilter)
        {
            // When projects don't apply, the list is returned unchanged and none of the three
            // lookups are added.
            if (!IsProjectApplicable)
            {
                return;
            }

            lstFilter.Add(new AbIReportFilterItem(AbReportControlType.ModuleProjectLookup, "Project", true));
            lstFilter.Add(new AbIReportFilterItem(AbReportControlType.ModuleWorkOrderLookup, "Work Order", true));
            lstFilter.Add(new AbIReportFilterItem(AbReportControlType.ModuleSiteLookup, "Site", true));
        }

        #endregion
    }
}
