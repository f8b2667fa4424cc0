/*
 * Binds report tables to DevExpress grids and pivots, then lays them out by a saved report view.
 * ApplyView on a grid stores a ColumnFormat for each column it places, and the
 * CustomColumnDisplayText and CellMerge handlers look that entry up to format values and decide
 * merging. ApplyView must therefore run before the grid draws for those handlers to act. Columns
 * without an entry keep the grid's own text and are not merged by the handler. ApplyRowType and
 * CustomSummaryCalculate read each row's RowType column to style the row or to leave heading and
 * total rows out of sums.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPivotGrid;

namespace ABGeneral
{
    /// <summary>
    /// Report grids printed to PDF: the report's rows bound to a grid, laid out by the report's
    /// saved view (captions, order, widths, bands, merged columns) and formatted by column kind.
    /// </summary>
    public static partial class AbGeneralFunction
    {
        // How a column of a laid-out grid is shown (set by ApplyView, read by the grid's events).
        private sealed class ColumnFormat
        {
            /// <summary>
            /// The view's column entry; its column_type, decimal_digit, name, merge and merge_on
            /// drive formatting and merging.
            /// </summary>
            internal AbIReportColumn Column;
            /// <summary>
            /// One clone shared by all columns of a single ApplyView call; the display handler
            /// clones it again for each cell before changing digits and patterns.
            /// </summary>
            internal NumberFormatInfo Currency;
            /// <summary>
            /// Decimals for number columns whose name contains "rate" and that set no decimal_digit
            /// of their own.
            /// </summary>
            internal int RateDecimals;
            internal ABExpManDateFormat ExpManDateFormat;
        }

        /// <summary>
        /// Keyed weakly by column, so an entry goes away with its GridColumn and does not keep the
        /// grid alive; the table is static and shared by all grids.
        /// </summary>
        private static readonly ConditionalWeakTable<GridColumn, ColumnFormat> columnFormats = new ConditionalWeakTable<GridColumn, ColumnFormat>();

        /// <summary>
        /// Clearing and repopulating makes the grid's columns match the new table; a main view that
        /// is not a GridView only gets the new data source.
        /// </summary>
        public static void ShowReport(DataTable dt, GridControl grid)
        {
            grid.DataSource = dt;
            GridView view = grid.MainView as GridView;
            if (view == null) return;
            view.Columns.Clear();
            view.PopulateColumns();
        }

        public static void ShowReport(DataTable dt, PivotGridControl pivot)
        {
            pivot.DataSource = dt;
        }

        /// <summary>
        /// Lays the grid out by the view: each column of the view gets its caption, width, place
        /// and visibility; bound fields the view does not name are hidden; band captions become
        /// bands; merging is on when a column merges.
        /// </summary>
        public static void ApplyView(AbMenuMaster report_type, AbIReportView view, BaseView base_view, string base_currency_code, bool remove_currency_symbol,
            int item_rate_decimal, ABExpManDateFormat exp_man_date_format)
        {
            GridView grid = base_view as GridView;
            // With no GridView or no column detail, the grid is left as it is.
            if (grid == null || view == null || view.column_detail == null || view.column_detail.Count == 0) return;

            // Cloned so that clearing the symbol changes only this view's copy and not the cached
            // currency info.
            NumberFormatInfo currency = (NumberFormatInfo)ABConvert.GetCurrencyInfo(base_currency_code).CurrencyFormatInfo.Clone();
            if (remove_currency_symbol) currency.CurrencySymbol = string.Empty;

            // A missing grid column can only be added for a field that the bound DataTable holds;
            // otherwise that view column is skipped.
            DataTable data = grid.GridControl == null ? null : grid.GridControl.DataSource as DataTable;
            HashSet<string> named = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int index = 0;
            // Visible columns get indexes 0, 1, 2… in sequence order. For example, sequences 3
            // (visible), 1 (hidden) and 2 (visible) give index 0 to sequence 2, index 1 to
            // sequence 3, and -1 to the hidden one.
            foreach (AbIReportColumn col in view.column_detail.OrderBy(c => c.sequence))
            {
                if (string.IsNullOrWhiteSpace(col.name)) continue;
                named.Add(col.name);
                GridColumn gc = grid.Columns[col.name];
                if (gc == null)
                {
                    if (data == null || !data.Columns.Contains(col.name)) continue;
                    gc = grid.Columns.AddField(col.name);
                }
                gc.Caption = string.IsNullOrWhiteSpace(col.caption) ? col.name : col.caption;
                gc.Visible = col.visible != 0;
                gc.VisibleIndex = gc.Visible ? index++ : -1;
                if (col.width > 0) gc.Width = col.width;
                // Remove comes before Add because ConditionalWeakTable.Add throws when the key is
                // already present, as on a second ApplyView over the same grid.
                columnFormats.Remove(gc);
                columnFormats.Add(gc, new ColumnFormat { Column = col, Currency = currency, RateDecimals = item_rate_decimal, ExpManDateFormat = exp_man_date_format });
            }
            // The check ignores case, like the view's names, and columns with a blank view name
            // never enter the set, so they are hidden here too.
            foreach (GridColumn gc in grid.Columns)
            {
                if (!named.Contains(gc.FieldName)) { gc.Visible = false; gc.VisibleIndex = -1; }
            }

            // Merging is switched on for the whole view when any column merges; the CellMerge
            // handler then limits it to the marked columns.
            grid.OptionsView.AllowCellMerge = view.column_detail.Any(c => c.merge);

            BandedGridView banded = grid as BandedGridView;
            if (banded != null)
            {
                // Bands are rebuilt from scratch, one for each distinct caption of the visible
                // columns in sequence order, with a null caption counting as empty. For example,
                // captions A, A, B, A give two bands, A then B.
                banded.Bands.Clear();
                foreach (string caption in view.column_detail.Where(c => c.visible != 0).OrderBy(c => c.sequence)
                    .Select(c => c.band_caption ?? string.Empty).Distinct())
                {
                    // Names run band0, band1… because the count is read before the band is added.
                    banded.Bands.Add(new GridBand { Caption = caption, Name = "band" + banded.Bands.Count, VisibleIndex = banded.Bands.Count });
                }
            }
        }

        /// <summary>A pivot shows the view's visible columns of the bound table, in the view's order and under its captions.</summary>
        public static void ApplyView(AbMenuMaster report_type, AbIReportView view, PivotGridControl pivot, string base_currency_code, bool remove_currency_symbol,
            int item_rate_decimal, ABExpManDateFormat exp_man_date_format)
        {
            // Hidden view columns are removed from the bound table itself, not just hidden in the
            // pivot.
            DataTable dt = pivot == null ? null : pivot.DataSource as DataTable;
            if (dt == null || view == null || view.column_detail == null || view.column_detail.Count == 0) return;
            int ordinal = 0;
            foreach (AbIReportColumn col in view.column_detail.OrderBy(c => c.sequence))
            {
                if (string.IsNullOrWhiteSpace(col.name) || !dt.Columns.Contains(col.name)) continue;
                if (col.visible == 0)
                {
                    dt.Columns.Remove(col.name);
                    continue;
                }
                DataColumn dc = dt.Columns[col.name];
                dc.Caption = string.IsNullOrWhiteSpace(col.caption) ? col.name : col.caption;
                // The ordinal counts only the visible columns placed so far, and Math.Min keeps it
                // in range after removals shrink the table. For example, view columns a (visible),
                // b (hidden), c (visible) put a at 0 and c at 1.
                dc.SetOrdinal(Math.Min(ordinal++, dt.Columns.Count - 1));
            }
        }

        /// <summary>Styles a report row by its RowType: headings and totals bold, filled and highlighted rows shaded, red rows red.</summary>
        public static void ApplyRowType(DataRow dataRow, AbMenuMaster report_type, RowCellStyleEventArgs e)
        {
            // Rows from tables without a RowType column, or with a null RowType, keep the default
            // look.
            if (dataRow == null || e == null || !dataRow.Table.Columns.Contains("RowType") || dataRow["RowType"] == DBNull.Value) return;
            AbReportRowType row_type = (AbReportRowType)ABConvert.ToInt32(dataRow["RowType"]);
            switch (row_type)
            {
                case AbReportRowType.HEADINGROW:
                case AbReportRowType.HeadingOnly:
                case AbReportRowType.HeaderLine:
                case AbReportRowType.Group:
                case AbReportRowType.TotalLine:
                case AbReportRowType.TOTAL:
                case AbReportRowType.GROUP_TOTAL:
                case AbReportRowType.Formula:
                    // The new Font copies the current face in bold; when no font is set, the
                    // system default font is used.
                    e.Appearance.Font = new Font(e.Appearance.Font ?? SystemFonts.DefaultFont, FontStyle.Bold);
                    e.Appearance.Options.UseFont = true;
                    break;
                case AbReportRowType.Filled:
                    e.Appearance.BackColor = Color.LightGray;
                    break;
                case AbReportRowType.HighLight:
                    e.Appearance.BackColor = Color.LightYellow;
                    break;
                case AbReportRowType.Red:
                    e.Appearance.ForeColor = Color.Red;
                    break;
                case AbReportRowType.Black:
                    e.Appearance.ForeColor = Color.Black;
                    break;
            }
        }

        /// <summary>Writes a cell by its column's kind: amounts in the currency format, numbers with their decimals, dates as dates.</summary>
        public static void Report_GridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // Only columns that ApplyView registered are formatted here; any other column keeps
            // the grid's own text.
            ColumnFormat format;
            if (e == null || e.Column == null || !columnFormats.TryGetValue(e.Column, out format)) return;
            if (e.Value == null || e.Value == DBNull.Value)
            {
                e.DisplayText = string.Empty;
                return;
            }
            AbIReportColumn col = format.Column;
            switch (col.column_type)
            {
                case ABReportGridColumnType._currency:
                    // Cloned for each cell so that a column's own digits do not change the format
                    // shared by the view's other columns.
                    NumberFormatInfo nfi = (NumberFormatInfo)format.Currency.Clone();
                    nfi.CurrencyDecimalDigits = col.decimal_digit > 0 ? col.decimal_digit : nfi.CurrencyDecimalDigits;
                    // Pattern 2 puts the symbol before the number with a space ("$ n") and
                    // negative pattern 9 gives "-$ n". With the symbol cleared, the Trim below
                    // removes the leftover space.
                    nfi.CurrencyPositivePattern = 2;
                    nfi.CurrencyNegativePattern = 9;
                    double amount = ABConvert.ToDouble(e.Value);
                    // Zero amounts show blank; for example, 1234.5 with two digits and symbol "$"
                    // shows "$ 1,234.50" when the currency groups by comma.
                    e.DisplayText = amount == 0 ? string.Empty : amount.ToString("C", nfi).Trim();
                    break;
                case ABReportGridColumnType.number:
                    // Decimals come from the column, else from the item rate decimals when the
                    // name contains "rate", else zero, and are then held to 0–6. For example, a
                    // column "item_rate" with no decimal_digit and RateDecimals 8 shows 6
                    // decimals.
                    int digits = col.decimal_digit > 0 ? col.decimal_digit : (col.name.IndexOf("rate", StringComparison.OrdinalIgnoreCase) >= 0 ? format.RateDecimals : 0);
                    double number = ABConvert.ToDouble(e.Value);
                    // Invariant culture, so the number shows comma grouping and a point as the
                    // decimal mark; zero shows blank.
                    e.DisplayText = number == 0 ? string.Empty : number.ToString("N" + Math.Max(0, Math.Min(6, digits)), CultureInfo.InvariantCulture);
                    break;
                case ABReportGridColumnType.bool_status:
                    e.DisplayText = ABConvert.ToBoolean(e.Value) ? "Yes" : "No";
                    break;
                case ABReportGridColumnType.date:
                case ABReportGridColumnType.date_time:
                    DateTime dt = ABConvert.ToDateTime(e.Value);
                    // Dates at or before the database minimum date show blank.
                    if (dt <= ABConvert.DBMinimumDate) { e.DisplayText = string.Empty; break; }
                    // Names containing exp, mfg or man_date mark expiry and manufacture dates.
                    // Pure date columns of that kind show only month and year, while date_time
                    // columns keep the full format.
                    bool expiry = col.name.IndexOf("exp", StringComparison.OrdinalIgnoreCase) >= 0 || col.name.IndexOf("mfg", StringComparison.OrdinalIgnoreCase) >= 0
                        || col.name.IndexOf("man_date", StringComparison.OrdinalIgnoreCase) >= 0;
                    if (expiry && col.column_type == ABReportGridColumnType.date)
                        e.DisplayText = dt.ToString(format.ExpManDateFormat == ABExpManDateFormat.MonthYear ? "MMM yyyy" : "MM/yyyy", CultureInfo.InvariantCulture);
                    else
                        e.DisplayText = dt.ToString(col.column_type == ABReportGridColumnType.date ? "dd/MM/yyyy" : "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
                    break;
            }
        }

        /// <summary>Equal cells merge only in columns the view marks to merge, and, with merge_on, only within equal values of that column.</summary>
        public static void Report_GridView_CellMerge(object sender, CellMergeEventArgs e)
        {
            if (e == null || e.Column == null) return;
            ColumnFormat format;
            // Unregistered columns and columns not marked to merge never merge, because Handled is
            // set in every case past the null check.
            bool merge = columnFormats.TryGetValue(e.Column, out format) && format.Column.merge && Equals(e.CellValue1, e.CellValue2);
            if (merge && !string.IsNullOrWhiteSpace(format.Column.merge_on))
            {
                GridView view = sender as GridView;
                DataRow r1 = view == null ? null : view.GetDataRow(e.RowHandle1);
                DataRow r2 = view == null ? null : view.GetDataRow(e.RowHandle2);
                // If merge_on is missing from the table, or either row has no DataRow, the cells
                // do not merge.
                merge = r1 != null && r2 != null && r1.Table.Columns.Contains(format.Column.merge_on) && Equals(r1[format.Column.merge_on], r2[format.Column.merge_on]);
            }
            e.Merge = merge;
            e.Handled = true;
        }

        /// <summary>A custom summary is the total of the column's values (rows shown as headings or totals left out).</summary>
        public static void Report_GridView_CustomSummaryCalculate(AbMenuMaster report_type, object sender, CustomSummaryEventArgs e)
        {
            if (e == null) return;
            GridView view = sender as GridView;
            DataRow row = view == null ? null : view.GetDataRow(e.RowHandle);
            if (row != null && row.Table.Columns.Contains("RowType") && row["RowType"] != DBNull.Value)
            {
                AbReportRowType rt = (AbReportRowType)ABConvert.ToInt32(row["RowType"]);
                // Only Normal, Filled, HighLight, Red and Black rows count. Rows with no DataRow,
                // no RowType column or a null RowType are added too.
                if (rt != AbReportRowType.Normal && rt != AbReportRowType.Filled && rt != AbReportRowType.HighLight && rt != AbReportRowType.Red && rt != AbReportRowType.Black) return;
            }
            // Each call adds one row's field value to the running total.
            e.TotalValue = ABConvert.ToDouble(e.TotalValue) + ABConvert.ToDouble(e.FieldValue);
        }
    }
}
