// Stand-in for DevExpress (XtraReports, XtraPrinting, XtraPrintingLinks, XtraGrid, XtraPivotGrid, Data,
// Data.Filtering, Utils, XtraEditors, Export), which no registry serves. Only the members the server calls are here.
// The grid, pivot and report objects keep what the code binds to them (a DataTable or DataSet, column captions,
// header and footer text) and lay it out in the plainest form: a monospaced table split into pages, written as a
// simple PDF, an XLSX workbook of the bound rows, or an image. Report layout files (.repx) are not read: a report
// prints the tables of its DataSource under the layout's file name. Expression functions are kept in a registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.PlainOutput;

namespace DevExpress.Data.Filtering
{
    public enum FunctionCategory { General, Math, Misc, Text }

    public interface ICustomFunctionOperator
    {
        string Name { get; }
        object Evaluate(params object[] operands);
        Type ResultType(params Type[] operands);
    }

    public interface ICustomFunctionOperatorBrowsable : ICustomFunctionOperator
    {
        FunctionCategory Category { get; }
        string Description { get; }
        int MinOperandCount { get; }
        int MaxOperandCount { get; }
        bool IsValidOperandCount(int count);
        bool IsValidOperandType(int operandIndex, int operandCount, Type type);
    }

    public interface ICustomFunctionOperatorFormattable : ICustomFunctionOperator
    {
        string Format(Type providerType, params string[] operands);
    }

    /// <summary>Registry of the expression functions that report layouts may call by name.</summary>
    public abstract class CriteriaOperator
    {
        private static readonly Dictionary<string, ICustomFunctionOperator> functions =
            new Dictionary<string, ICustomFunctionOperator>(StringComparer.OrdinalIgnoreCase);

        public static void RegisterCustomFunction(ICustomFunctionOperator function)
        {
            // Functions are only stored here and never called, because no report layout or
            // criteria expression is ever evaluated. In DevExpress, a registered function becomes
            // callable by name from filter and report expressions.
            lock (functions) functions[function.Name] = function;
        }

        public static bool UnregisterCustomFunction(ICustomFunctionOperator function)
        {
            lock (functions) return functions.Remove(function.Name);
        }
    }
}

namespace DevExpress.Data
{
    public class CustomSummaryEventArgs : EventArgs
    {
        public int RowHandle { get; set; }
        public object FieldValue { get; set; }
        public object TotalValue { get; set; }
    }
    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
}

namespace DevExpress.Utils.Drawing
{
    /// <summary>A Graphics to measure with; one is made from a small bitmap when none is given.</summary>
    public class GraphicsInfo
    {
        private Bitmap bitmap;
        public Graphics Graphics { get; private set; }

        public void AddGraphics(Graphics g)
        {
            if (g == null)
            {
                bitmap = new Bitmap(1, 1);
                g = Graphics.FromImage(bitmap);
            }
            Graphics = g;
        }

        public void ReleaseGraphics()
        {
            if (bitmap != null) { Graphics.Dispose(); bitmap.Dispose(); bitmap = null; }
            Graphics = null;
        }
    }
}

namespace DevExpress.Export
{
    public enum ExportType { Default, DataAware, WYSIWYG }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum FilterButtonShowMode { Default, Button, SmartTag }
}

namespace DevExpress.XtraGrid
{
    using DevExpress.XtraGrid.Views.Base;

    /// <summary>The grid control: holds the bound data and the view that shows it.</summary>
    public class GridControl : System.Windows.Forms.Control, ISupportInitialize, ITableSource
    {
        public const int InvalidRowHandle = int.MinValue;
        private BaseView mainView;

        public object DataSource { get; set; }
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public BaseView MainView
        {
            get { return mainView; }
            set { mainView = value; if (value != null) value.GridControl = this; }
        }

        public void BeginInit() { }
        public void EndInit() { }

        PlainTable ITableSource.GetTable(PrintingSystemState ps)
        {
            Views.Grid.GridView view = mainView as Views.Grid.GridView;
            return view != null ? view.BuildTable(ps) : PlainTable.FromData(PlainTable.AsTable(DataSource), null);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Visible and VisibleIndex are independent here. A column left at VisibleIndex -1 still
        /// prints, after the indexed ones. In DevExpress, Visible follows VisibleIndex, and -1
        /// hides the column.
        /// </summary>
        public bool Visible { get; set; } = true;
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; } = 75;
        public string GetCaption() { return string.IsNullOrEmpty(Caption) ? FieldName : Caption; }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn this[string fieldName]
        {
            get { return this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)); }
        }

        public GridColumn AddField(string fieldName)
        {
            // The new column gets the next VisibleIndex and so prints. In DevExpress, AddField
            // adds a hidden column, and AddVisible is the method that adds a shown one.
            GridColumn col = new GridColumn { FieldName = fieldName, Name = "col" + fieldName, VisibleIndex = Count };
            Add(col);
            return col;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    using DevExpress.XtraGrid.Columns;

    public class BaseView : Component, ISupportInitialize
    {
        public GridControl GridControl { get; set; }
        public string Name { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }
        public int ListSourceRowIndex { get; internal set; }
        public object Value { get; internal set; }
        public string DisplayText { get; set; }
    }
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.Data;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Printing;

    public class AppearanceOptions { public bool UseFont { get; set; } }

    public class AppearanceObject
    {
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class GridViewPrintAppearances
    {
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject GroupRow { get; } = new AppearanceObject();
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject GroupFooter { get; } = new AppearanceObject();
        public AppearanceObject FooterPanel { get; } = new AppearanceObject();
    }

    public class GridOptionsView
    {
        public bool RowAutoHeight { get; set; }
        public bool ColumnAutoWidth { get; set; } = true;
        public bool AllowCellMerge { get; set; }
    }

    public class GridOptionsPrint
    {
        /// <summary>
        /// Of these print options, only PrintBandHeader is read. No footer or summary row is
        /// printed, and CustomSummaryCalculate is never raised, whereas DevExpress prints the
        /// footer with its summaries when PrintFooter is set.
        /// </summary>
        public bool PrintFooter { get; set; } = true;
        public bool PrintBandHeader { get; set; } = true;
        public bool UsePrintStyles { get; set; }
        public bool AutoWidth { get; set; } = true;
    }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool AutoExpandAllGroups { get; set; }
    }

    public class RowCellStyleEventArgs : EventArgs
    {
        public int RowHandle { get; internal set; }
        public GridColumn Column { get; internal set; }
        public object CellValue { get; internal set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class CellMergeEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }
        public int RowHandle1 { get; internal set; }
        public int RowHandle2 { get; internal set; }
        public object CellValue1 { get; internal set; }
        public object CellValue2 { get; internal set; }
        public bool Merge { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void CellMergeEventHandler(object sender, CellMergeEventArgs e);

    /// <summary>A flat grid: one row per data row, no group rows; row handles are the row indexes.</summary>
    public class GridView : BaseView
    {
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridViewPrintAppearances AppearancePrint { get; } = new GridViewPrintAppearances();
        public int LevelIndent { get; set; }

        public event CancelPrintRowEventHandler BeforePrintRow;
        public event RowCellStyleEventHandler RowCellStyle;
        public event CellMergeEventHandler CellMerge;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event CustomSummaryEventHandler CustomSummaryCalculate;

        internal DataTable Data { get { return GridControl == null ? null : PlainTable.AsTable(GridControl.DataSource); } }

        public DataRow GetDataRow(int rowHandle)
        {
            DataTable dt = Data;
            return dt != null && rowHandle >= 0 && rowHandle < dt.Rows.Count ? dt.Rows[rowHandle] : null;
        }

        /// <summary>Makes a column for each field of the bound table that has none yet.</summary>
        public void PopulateColumns()
        {
            DataTable dt = Data;
            if (dt == null) return;
            // Existing columns are kept and only the missing fields are added. DevExpress
            // PopulateColumns first clears the collection and then creates a column for every
            // field.
            foreach (DataColumn dc in dt.Columns)
                if (Columns[dc.ColumnName] == null) Columns.AddField(dc.ColumnName).Caption = dc.Caption;
        }

        /// <summary>Sets each visible column's width to its widest text (about 7 units a character).</summary>
        public void BestFitColumns()
        {
            DataTable dt = Data;
            foreach (GridColumn col in Columns)
            {
                int len = col.GetCaption().Length;
                if (dt != null && dt.Columns.Contains(col.FieldName))
                    foreach (DataRow dr in dt.Rows) len = Math.Max(len, Convert.ToString(dr[col.FieldName], CultureInfo.CurrentCulture).Length);
                col.Width = len * 7 + 8;
            }
        }

        public bool IsGroupRow(int rowHandle) { return false; }   // the flat grid has no group rows
        public int GetRowLevel(int rowHandle) { return 0; }
        public int GetChildRowCount(int rowHandle) { return 0; }
        public int GetChildRowHandle(int rowHandle, int childIndex) { return GridControl.InvalidRowHandle; }
        /// <summary>
        /// A handle and its visible index are always the same here, because the stub keeps the
        /// bound row order with no sorting, filtering or grouping. In DevExpress they differ once
        /// rows are sorted or grouped.
        /// </summary>
        public int GetVisibleIndex(int rowHandle) { return GetDataRow(rowHandle) != null ? rowHandle : -1; }
        public object GetViewInfo() { return new ViewInfo.GridViewInfo(this); }

        internal List<GridColumn> PrintColumns()
        {
            if (Columns.Count == 0) PopulateColumns();
            return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex < 0 ? int.MaxValue : c.VisibleIndex).ToList();
        }

        internal string CellText(GridColumn col, DataRow dr, int rowHandle)
        {
            object value = dr.Table.Columns.Contains(col.FieldName) ? dr[col.FieldName] : null;
            CustomColumnDisplayTextEventArgs e = new CustomColumnDisplayTextEventArgs
            {
                Column = col, ListSourceRowIndex = rowHandle, Value = value,
                DisplayText = value == null || value == DBNull.Value ? "" : Convert.ToString(value, CultureInfo.CurrentCulture)
            };
            CustomColumnDisplayText?.Invoke(this, e);
            return e.DisplayText ?? "";
        }

        internal PlainTable BuildTable(PrintingSystemState ps)
        {
            DataTable dt = Data;
            List<GridColumn> cols = PrintColumns();
            PlainTable table = new PlainTable { Data = dt, Fields = cols.Select(c => c.FieldName).ToList() };
            DevExpress.XtraGrid.Views.BandedGrid.BandedGridView banded = this as DevExpress.XtraGrid.Views.BandedGrid.BandedGridView;
            if (banded != null && OptionsPrint.PrintBandHeader && banded.Bands.Count > 0)
                table.TopLine = string.Join("  ", banded.Bands.OrderBy(b => b.VisibleIndex).Select(b => b.Caption));
            table.Headers = cols.Select(c => c.GetCaption()).ToList();
            if (dt == null) return table;
            string[] previous = null;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Y here is the count of rows already added to the table, not a vertical position
                // in document units as DevExpress passes it.
                CancelPrintRowEventArgs pe = new CancelPrintRowEventArgs { RowHandle = i, Level = 0, PS = ps.System, Y = table.Rows.Count };
                BeforePrintRow?.Invoke(this, pe);
                if (pe.Cancel) continue;
                // A break requested through InsertPageBreak falls before the next row printed,
                // whatever position was passed. DevExpress breaks at the given position.
                if (ps.TakePageBreak()) table.PageBreaks.Add(table.Rows.Count);
                string[] cells = new string[cols.Count];
                bool bold = false;
                for (int c = 0; c < cols.Count; c++)
                {
                    cells[c] = CellText(cols[c], dt.Rows[i], i);
                    RowCellStyleEventArgs se = new RowCellStyleEventArgs { RowHandle = i, Column = cols[c], CellValue = dt.Rows[i][cols[c].FieldName] };
                    RowCellStyle?.Invoke(this, se);
                    // Only a bold font from the handler is kept. Colors, back colors and other
                    // font settings never reach the output, unlike DevExpress, which draws the
                    // cell with the full appearance.
                    if (se.Appearance.Font != null && se.Appearance.Font.Bold) bold = true;
                }
                string[] shown = (string[])cells.Clone();
                if (OptionsView.AllowCellMerge && previous != null)
                    for (int c = 0; c < cols.Count; c++)
                    {
                        CellMergeEventArgs me = new CellMergeEventArgs
                        {
                            Column = cols[c], RowHandle1 = i - 1, RowHandle2 = i,
                            CellValue1 = dt.Rows[i - 1][cols[c].FieldName], CellValue2 = dt.Rows[i][cols[c].FieldName]
                        };
                        me.Merge = Equals(me.CellValue1, me.CellValue2);
                        CellMerge?.Invoke(this, me);
                        // A merged cell prints blank under the first cell of its run. DevExpress
                        // draws one cell spanning the merged rows instead.
                        if (me.Merge) shown[c] = "";
                    }
                previous = cells;
                table.Rows.Add(shown);
                table.Bold.Add(bold);
            }
            return table;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridViewInfo
    {
        private readonly GridView view;
        internal GridViewInfo(GridView view) { this.view = view; }

        /// <summary>Height of a row: its tallest cell's line count times the print row font's height.</summary>
        public int CalcRowHeight(Graphics graphics, int rowHandle, int visibleIndex, int level)
        {
            DataRow dr = view.GetDataRow(rowHandle);
            Font font = view.AppearancePrint.Row.Font ?? view.GridControl?.Font;
            float lineHeight = font != null && graphics != null ? font.GetHeight(graphics) : 16f;
            // Only explicit line breaks add lines. Text is not wrapped at the column width, as
            // DevExpress does when it measures auto-height rows.
            int lines = 1;
            if (dr != null)
                foreach (var col in view.PrintColumns())
                    lines = Math.Max(lines, view.CellText(col, dr, rowHandle).Split('\n').Length);
            return (int)Math.Ceiling(lineHeight * lines);
        }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class GridBand
    {
        public string Caption { get; set; }
        public string Name { get; set; }
        public int VisibleIndex { get; set; }
    }

    public class GridBandCollection : List<GridBand> { }

    public class BandedGridView : Grid.GridView
    {
        public GridBandCollection Bands { get; } = new GridBandCollection();
    }
}

namespace DevExpress.XtraGrid.Views.Printing
{
    public class CancelPrintRowEventArgs : EventArgs
    {
        public int RowHandle { get; internal set; }
        public int Level { get; internal set; }
        public DevExpress.XtraPrinting.PrintingSystemBase PS { get; internal set; }
        public float Y { get; set; }
        public bool Cancel { get; set; }
    }
    public delegate void CancelPrintRowEventHandler(object sender, CancelPrintRowEventArgs e);
}

namespace DevExpress.XtraPivotGrid
{
    public class PivotGridOptionsView
    {
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowDataHeaders { get; set; } = true;
        public bool ShowRowHeaders { get; set; } = true;
        public bool ShowFilterHeaders { get; set; } = true;
        public DevExpress.XtraEditors.Controls.FilterButtonShowMode HeaderFilterButtonShowMode { get; set; }
    }

    public class PivotGridOptionsMenu { public bool EnableHeaderAreaMenu { get; set; } }

    /// <summary>Pivot control: prints its bound table as it is, a row per record.</summary>
    public class PivotGridControl : System.Windows.Forms.Control, ISupportInitialize, ITableSource
    {
        public object DataSource { get; set; }
        public PivotGridOptionsView OptionsView { get; } = new PivotGridOptionsView();
        public PivotGridOptionsMenu OptionsMenu { get; } = new PivotGridOptionsMenu();
        public void BeginInit() { }
        public void EndInit() { }

        PlainTable ITableSource.GetTable(PrintingSystemState ps)
        {
            return PlainTable.FromData(PlainTable.AsTable(DataSource), null);
        }
    }
}

namespace DevExpress.XtraPrinting
{
    public enum BorderSide { None, Left, Top, Right, Bottom, All }
    public enum BrickAlignment { None, Near, Center, Far }
    public enum PageInfo { None, Number, NumberOfTotal, DateTime }
    public enum TextAlignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
    public enum XlsxExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }
    public enum ImageExportMode { SingleFile }

    public class BrickStringFormat
    {
        public StringFormat Value { get; }
        public BrickStringFormat(StringAlignment alignment) { Value = new StringFormat { Alignment = alignment }; }
        private BrickStringFormat(StringFormat value) { Value = value; }

        public static BrickStringFormat Create(TextAlignment alignment, bool wordWrap)
        {
            string name = alignment.ToString();
            StringFormat f = new StringFormat(wordWrap ? 0 : StringFormatFlags.NoWrap);
            // Only the horizontal part of the alignment is applied. The top, middle or bottom part
            // is dropped, whereas DevExpress also sets LineAlignment.
            f.Alignment = name.EndsWith("Left") ? StringAlignment.Near : name.EndsWith("Right") ? StringAlignment.Far : StringAlignment.Center;
            return new BrickStringFormat(f);
        }
    }

    public class PageInfoBrick
    {
        internal PageInfo Kind;
        internal string Format;
        public BrickAlignment Alignment { get; set; }
        public BrickAlignment LineAlignment { get; set; }
        public bool AutoWidth { get; set; }
    }

    /// <summary>Records the text drawn into a page area, to be laid out as lines of the plain page.</summary>
    public class BrickGraphics
    {
        internal readonly List<HeaderItem> Items = new List<HeaderItem>();
        public SizeF ClientPageSize { get; internal set; }
        public BrickStringFormat StringFormat { get; set; } = new BrickStringFormat(StringAlignment.Near);
        public Font Font { get; set; }

        public void DrawString(string text, Color color, RectangleF rect, BorderSide sides)
        {
            // The color and border sides are ignored, and only the text, its rectangle, its
            // horizontal alignment and whether it is bold are recorded.
            Items.Add(new HeaderItem { Text = text ?? "", Rect = rect, Align = StringFormat.Value.Alignment, Bold = Font != null && Font.Bold });
        }

        public PageInfoBrick DrawPageInfo(PageInfo kind, string format, Color color, RectangleF rect, BorderSide sides)
        {
            PageInfoBrick brick = new PageInfoBrick { Kind = kind, Format = format, Alignment = BrickAlignment.Near };
            Items.Add(new HeaderItem { Rect = rect, Brick = brick });
            return brick;
        }

        /// <summary>Size of text wrapped at the given width, measured at about 0.6 em a character.</summary>
        public SizeF MeasureString(string text, int width, StringFormat format)
        {
            float size = Font != null ? Font.SizeInPoints : 8f;
            int perLine = Math.Max(1, (int)(width / (size * 0.6f)));
            int lines = (text ?? "").Split('\n').Sum(l => Math.Max(1, (l.TrimEnd('\r').Length + perLine - 1) / perLine));
            return new SizeF(width, lines * size * 1.2f);
        }
    }

    public class CreateAreaEventArgs : EventArgs
    {
        public BrickGraphics Graph { get; internal set; }
    }
    public delegate void CreateAreaEventHandler(object sender, CreateAreaEventArgs e);

    public class XlSheetCreatedEventArgs : EventArgs
    {
        public int Index { get; internal set; }
        public string SheetName { get; set; }
    }

    public class PrintDocumentEventArgs : EventArgs
    {
        public PrintDocument PrintDocument { get; internal set; }
    }

    public class XlsxExportOptionsEx
    {
        public bool RawDataMode { get; set; }
        public XlsxExportMode ExportMode { get; set; }
        public DevExpress.Export.ExportType ExportType { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowCellMerge { get; set; }
    }

    public class LinkCollection : List<object>
    {
        public void AddRange(object[] links) { base.AddRange(links); }
    }

    public class Document
    {
        /// <summary>
        /// Any value above zero shrinks the font so the table fits one page width, down to 4
        /// points, and anything still too wide is cut at the right margin. DevExpress scales to the
        /// given number of pages.
        /// </summary>
        public int AutoFitToPagesWidth { get; set; }
        internal PlainDocument Content = new PlainDocument();
    }

    public class PrintingSystemBase : Component
    {
        internal readonly PrintingSystemState State;
        public PrintingSystemBase() { State = new PrintingSystemState(this); }

        /// <summary>Starts a new page before the row being printed.</summary>
        public void InsertPageBreak(float y) { State.PageBreakPending = true; }
    }

    public class PrintingSystem : PrintingSystemBase
    {
        public LinkCollection Links { get; } = new LinkCollection();
        public Document Document { get; } = new Document();
        public event EventHandler<XlSheetCreatedEventArgs> XlSheetCreated;

        public void ExportToPdf(string path) { File.WriteAllBytes(path, PdfWriter.Write(Document.Content.Pages)); }

        public void ExportToXlsx(string path, XlsxExportOptionsEx options)
        {
            List<KeyValuePair<string, PlainTable>> sheets = new List<KeyValuePair<string, PlainTable>>();
            List<PlainTable> tables = Document.Content.Tables;
            // Only ExportMode and RawDataMode are read; ExportType and AllowCellMerge have no
            // effect. Every mode other than SingleFile gives one sheet per link table in a single
            // workbook, whereas DevExpress writes a sheet per page or separate files.
            if (options == null || options.ExportMode == XlsxExportMode.SingleFile)
                tables = new List<PlainTable> { PlainTable.Concat(tables) };
            for (int i = 0; i < tables.Count; i++)
            {
                XlSheetCreatedEventArgs e = new XlSheetCreatedEventArgs { Index = i, SheetName = "Sheet" + (i + 1) };
                XlSheetCreated?.Invoke(this, e);
                sheets.Add(new KeyValuePair<string, PlainTable>(e.SheetName, tables[i]));
            }
            File.WriteAllBytes(path, XlsxWriter.Write(sheets, options != null && options.RawDataMode));
        }
    }

    public class PrintableComponentLink
    {
        public object Component { get; set; }
        public PrintingSystemBase PrintingSystem { get; set; }
        public PrintingSystemBase PrintingSystemBase { get; set; }
    }
}

namespace DevExpress.XtraPrintingLinks
{
    using DevExpress.XtraPrinting;

    /// <summary>Prints its links one after another under the header and footer areas its events draw.</summary>
    public class CompositeLink : IDisposable
    {
        private bool pagePerLink;
        public LinkCollection Links { get; } = new LinkCollection();
        public PrintingSystem PrintingSystem { get; set; }
        public PrintingSystemBase PrintingSystemBase { get; set; }
        public PaperKind PaperKind { get; set; } = PaperKind.A4;
        public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);
        public bool Landscape { get; set; }

        public event CreateAreaEventHandler CreateReportHeaderArea;
        public event CreateAreaEventHandler CreateInnerPageHeaderArea;
        public event CreateAreaEventHandler CreateMarginalFooterArea;

        public void CreatePageForEachLink() { pagePerLink = true; CreateDocument(); }

        public void CreateDocument()
        {
            PrintingSystem ps = PrintingSystem ?? new PrintingSystem();
            PageGeometry page = PageGeometry.For(PaperKind, Landscape, Margins);
            List<HeaderItem> reportHeader = Area(CreateReportHeaderArea, page);
            List<HeaderItem> pageHeader = Area(CreateInnerPageHeaderArea, page);
            List<HeaderItem> footer = Area(CreateMarginalFooterArea, page);
            List<PlainTable> tables = new List<PlainTable>();
            foreach (object link in Links)
            {
                PrintableComponentLink pcl = link as PrintableComponentLink;
                // Only grid and pivot controls inside a PrintableComponentLink reach the document;
                // any other component or link type adds nothing. In DevExpress, every printable
                // component and every link type prints its content.
                ITableSource source = pcl == null ? null : pcl.Component as ITableSource;
                if (source != null) tables.Add(source.GetTable(ps.State));
            }
            ps.Document.Content = PlainLayout.Build(tables, page, reportHeader, pageHeader, footer, pagePerLink, ps.Document.AutoFitToPagesWidth > 0);
        }

        private List<HeaderItem> Area(CreateAreaEventHandler handler, PageGeometry page)
        {
            BrickGraphics g = new BrickGraphics { ClientPageSize = new SizeF(page.ContentWidth, page.ContentHeight) };
            handler?.Invoke(this, new CreateAreaEventArgs { Graph = g });
            return g.Items;
        }

        public void Dispose() { Links.Clear(); }
    }
}

namespace DevExpress.XtraReports.UI
{
    using DevExpress.XtraPrinting;

    public class XRWatermark
    {
        public string Text { get; set; } = "";
        public void CopyFrom(XRWatermark source) { if (source != null) Text = source.Text; }
    }

    public class Page
    {
        internal PlainPage Content;
        public void AssignWatermark(XRWatermark watermark) { Content.Watermark = watermark == null ? null : watermark.Text; }
    }

    public class PageList : IEnumerable<Page>
    {
        private readonly List<Page> pages = new List<Page>();
        public int Count { get { return pages.Count; } }
        public Page this[int index] { get { return pages[index]; } }
        public void Add(Page page) { pages.Add(page); }
        public void AddRange(IEnumerable<Page> range) { pages.AddRange(range.ToList()); }
        public void Clear() { pages.Clear(); }
        public IEnumerator<Page> GetEnumerator() { return pages.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return pages.GetEnumerator(); }
    }

    public class ImageExportOptions { public ImageExportMode ExportMode { get; set; } }
    public class ExportOptions { public ImageExportOptions Image { get; } = new ImageExportOptions(); }

    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ParameterCollection : List<Parameter>
    {
        /// <summary>
        /// Because no layout is read, the collection holds only the parameters that callers add. A
        /// parameter that only the layout file defines therefore gives null here.
        /// </summary>
        public Parameter this[string name] { get { return this.FirstOrDefault(p => p.Name == name); } }
    }

    /// <summary>A report: prints each table of its DataSource, titled with the layout file's name.</summary>
    public class XtraReport : Component
    {
        private string title = "";
        private bool created;
        public object DataSource { get; set; }
        public PageList Pages { get; } = new PageList();
        /// <summary>
        /// The watermark reaches a page only through Page.AssignWatermark. In DevExpress, the
        /// report's own watermark prints on its pages without that call.
        /// </summary>
        public XRWatermark Watermark { get; } = new XRWatermark();
        public ExportOptions ExportOptions { get; } = new ExportOptions();
        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public event PrintEventHandler BeforePrint;

        public static XtraReport FromFile(string path, bool loadState)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("Report layout not found.", path);
            return new XtraReport { title = Path.GetFileNameWithoutExtension(path) };
        }

        public void BeginUpdate() { }
        public void EndUpdate() { }

        public void CreateDocument()
        {
            BeforePrint?.Invoke(this, new PrintEventArgs());
            Pages.Clear();
            List<PlainTable> tables = new List<PlainTable>();
            DataSet ds = DataSource as DataSet;
            if (ds != null)
                foreach (DataTable dt in ds.Tables) tables.Add(PlainTable.FromData(dt, dt.TableName));
            else if (PlainTable.AsTable(DataSource) != null)
                tables.Add(PlainTable.FromData(PlainTable.AsTable(DataSource), null));
            if (tables.Count > 0)
            {
                List<HeaderItem> header = new List<HeaderItem> { new HeaderItem { Text = title, Align = StringAlignment.Center, Bold = true } };
                // Every report is laid out on A4 portrait with half-inch margins, whatever page
                // settings its layout file holds.
                PageGeometry page = PageGeometry.For(PaperKind.A4, false, new Margins(50, 50, 50, 50));
                foreach (PlainPage p in PlainLayout.Build(tables, page, header, new List<HeaderItem>(), new List<HeaderItem>(), false, true).Pages)
                    Pages.Add(new Page { Content = p });
            }
            created = true;
        }

        private List<PlainPage> Content()
        {
            if (!created) CreateDocument();
            return Pages.Select(p => p.Content).ToList();
        }

        public void ExportToPdf(string path) { File.WriteAllBytes(path, PdfWriter.Write(Content())); }

        public void ExportToImage(string path) { ImageWriter.Write(Content(), path); }

        public void ExportToXlsx(string path)
        {
            // Sheets come straight from DataSource, one per table of a DataSet, with values as
            // bound. BeforePrint is not raised, and the printed pages do not enter the workbook,
            // whereas DevExpress exports the report document it creates.
            List<KeyValuePair<string, PlainTable>> sheets = new List<KeyValuePair<string, PlainTable>>();
            DataSet ds = DataSource as DataSet;
            if (ds != null)
                foreach (DataTable dt in ds.Tables) sheets.Add(new KeyValuePair<string, PlainTable>(dt.TableName, PlainTable.FromData(dt, null)));
            else
                sheets.Add(new KeyValuePair<string, PlainTable>("Sheet1", PlainTable.FromData(PlainTable.AsTable(DataSource), null)));
            File.WriteAllBytes(path, XlsxWriter.Write(sheets, true));
        }
    }
}

namespace DevExpress.PlainOutput
{
    using DevExpress.XtraPrinting;

    internal interface ITableSource { PlainTable GetTable(PrintingSystemState ps); }

    internal sealed class PrintingSystemState
    {
        internal readonly PrintingSystemBase System;
        internal bool PageBreakPending;
        internal PrintingSystemState(PrintingSystemBase system) { System = system; }
        internal bool TakePageBreak() { bool b = PageBreakPending; PageBreakPending = false; return b; }
    }

    /// <summary>A table as printed (captions and cell texts) and as bound (the raw values behind the cells).</summary>
    internal sealed class PlainTable
    {
        internal string Title, TopLine;
        internal DataTable Data;
        internal List<string> Fields = new List<string>();
        internal List<string> Headers = new List<string>();
        internal List<string[]> Rows = new List<string[]>();
        internal List<bool> Bold = new List<bool>();
        internal List<int> PageBreaks = new List<int>();

        internal static DataTable AsTable(object source)
        {
            if (source is DataTable) return (DataTable)source;
            if (source is DataView) return ((DataView)source).ToTable();
            DataSet ds = source as DataSet;
            return ds != null && ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }

        internal static PlainTable FromData(DataTable dt, string title)
        {
            PlainTable t = new PlainTable { Title = title, Data = dt };
            if (dt == null) return t;
            foreach (DataColumn dc in dt.Columns) { t.Fields.Add(dc.ColumnName); t.Headers.Add(dc.Caption); }
            foreach (DataRow dr in dt.Rows)
            {
                t.Rows.Add(dr.ItemArray.Select(v => v == DBNull.Value ? "" : Convert.ToString(v, CultureInfo.CurrentCulture)).ToArray());
                t.Bold.Add(false);
            }
            return t;
        }

        internal static PlainTable Concat(List<PlainTable> tables)
        {
            PlainTable all = new PlainTable();
            foreach (PlainTable t in tables)
            {
                if (all.Headers.Count == 0) all.Headers = t.Headers;
                else { all.Rows.Add(t.Headers.ToArray()); all.Bold.Add(true); }
                all.Rows.AddRange(t.Rows);
                all.Bold.AddRange(t.Bold);
            }
            return all;
        }

        /// <summary>Raw value of a printed cell: the bound value where the row is the bound row, else its text.</summary>
        internal object Raw(int row, int col)
        {
            // Bound values come through only when the printed rows match the bound rows one for
            // one. Rows skipped by BeforePrintRow, or tables joined into one sheet, give the
            // printed text instead, whereas DevExpress raw data mode exports values.
            if (Data != null && Data.Rows.Count == Rows.Count && col < Fields.Count && Data.Columns.Contains(Fields[col]))
            {
                object v = Data.Rows[row][Fields[col]];
                return v == DBNull.Value ? null : v;
            }
            return Rows[row][col];
        }
    }

    internal sealed class HeaderItem
    {
        internal string Text = "";
        internal RectangleF Rect;
        internal StringAlignment Align;
        internal bool Bold;
        internal PageInfoBrick Brick;
    }

    internal sealed class PageGeometry
    {
        internal float Width, Height, Left, Top, Right, Bottom;
        internal float ContentWidth { get { return Width - Left - Right; } }
        internal float ContentHeight { get { return Height - Top - Bottom; } }

        /// <summary>Page size in points; margins are in hundredths of an inch.</summary>
        internal static PageGeometry For(PaperKind kind, bool landscape, Margins m)
        {
            // Any paper kind other than Letter and Legal gets the A4 size. DevExpress uses the
            // size of the kind chosen.
            float w = kind == PaperKind.Letter ? 612 : kind == PaperKind.Legal ? 612 : 595;
            float h = kind == PaperKind.Letter ? 792 : kind == PaperKind.Legal ? 1008 : 842;
            if (landscape) { float x = w; w = h; h = x; }
            m = m ?? new Margins(50, 50, 50, 50);
            return new PageGeometry { Width = w, Height = h, Left = Math.Max(18, m.Left * 0.72f), Right = Math.Max(18, m.Right * 0.72f), Top = Math.Max(18, m.Top * 0.72f), Bottom = Math.Max(18, m.Bottom * 0.72f) };
        }
    }

    internal sealed class PlainLine { internal string Text; internal float X, Y, Size; internal bool Bold; }

    internal sealed class PlainPage
    {
        internal float Width, Height;
        internal string Watermark;
        internal List<PlainLine> Lines = new List<PlainLine>();
    }

    internal sealed class PlainDocument
    {
        internal List<PlainPage> Pages = new List<PlainPage>();
        internal List<PlainTable> Tables = new List<PlainTable>();
    }

    /// <summary>Lays tables out in Courier: header areas on top, then the column captions and one line per row.</summary>
    internal static class PlainLayout
    {
        private const float CharWidth = 0.6f, LineFactor = 1.25f, HeaderSize = 9f;

        internal static PlainDocument Build(List<PlainTable> tables, PageGeometry g, List<HeaderItem> reportHeader,
            List<HeaderItem> pageHeader, List<HeaderItem> footer, bool pagePerTable, bool fitWidth)
        {
            PlainDocument doc = new PlainDocument { Tables = tables };
            int headerChars = Math.Max(20, (int)(g.ContentWidth / (HeaderSize * CharWidth)));
            List<Tuple<string, bool>> reportLines = AreaLines(reportHeader, g.ContentWidth, headerChars, 0, 0);
            List<Tuple<string, bool>> headerLines = AreaLines(pageHeader, g.ContentWidth, headerChars, 0, 0);
            float footerHeight = AreaLines(footer, g.ContentWidth, headerChars, 1, 1).Count * HeaderSize * LineFactor;

            PlainPage page = null;
            float y = 0, size = 8f;
            Action newPage = () =>
            {
                page = new PlainPage { Width = g.Width, Height = g.Height };
                doc.Pages.Add(page);
                y = g.Top;
                if (doc.Pages.Count == 1) foreach (var l in reportLines) Add(page, l.Item1, g.Left, ref y, HeaderSize, l.Item2);
                foreach (var l in headerLines) Add(page, l.Item1, g.Left, ref y, HeaderSize, l.Item2);
            };
            Func<bool> full = () => y + size * LineFactor > g.Height - g.Bottom - footerHeight;
            newPage();
            for (int t = 0; t < tables.Count; t++)
            {
                PlainTable table = tables[t];
                if (t > 0 && pagePerTable && y > g.Top + 0.1f) newPage();
                int[] widths = Widths(table);
                int chars = widths.Sum() + 2 * Math.Max(0, widths.Length - 1);
                size = fitWidth && chars > 0 ? Math.Max(4f, Math.Min(8f, g.ContentWidth / (chars * CharWidth))) : 8f;
                int maxChars = (int)(g.ContentWidth / (size * CharWidth));
                List<Tuple<string, bool>> captions = new List<Tuple<string, bool>>();
                if (!string.IsNullOrEmpty(table.TopLine)) captions.Add(Tuple.Create(table.TopLine, true));
                if (table.Headers.Count > 0)
                {
                    captions.Add(Tuple.Create(Row(table.Headers.ToArray(), widths), true));
                    captions.Add(Tuple.Create(new string('-', Math.Min(chars, maxChars)), false));
                }
                if (!string.IsNullOrEmpty(table.Title)) { if (full()) newPage(); Add(page, table.Title, g.Left, ref y, size + 1, true); }
                foreach (var c in captions) { if (full()) newPage(); Add(page, Cut(c.Item1, maxChars), g.Left, ref y, size, c.Item2); }
                for (int r = 0; r < table.Rows.Count; r++)
                {
                    if (full() || table.PageBreaks.Contains(r) && y > g.Top + 0.1f)
                    {
                        newPage();
                        foreach (var c in captions) Add(page, Cut(c.Item1, maxChars), g.Left, ref y, size, c.Item2);
                    }
                    Add(page, Cut(Row(table.Rows[r], widths), maxChars), g.Left, ref y, size, table.Bold[r]);
                }
                y += size * LineFactor;
            }
            for (int p = 0; p < doc.Pages.Count; p++)
            {
                float fy = g.Height - g.Bottom - footerHeight;
                foreach (var l in AreaLines(footer, g.ContentWidth, headerChars, p + 1, doc.Pages.Count))
                    Add(doc.Pages[p], l.Item1, g.Left, ref fy, HeaderSize, l.Item2);
            }
            return doc;
        }

        private static void Add(PlainPage page, string text, float x, ref float y, float size, bool bold)
        {
            page.Lines.Add(new PlainLine { Text = text, X = x, Y = y + size, Size = size, Bold = bold });
            y += size * LineFactor;
        }

        private static int[] Widths(PlainTable t)
        {
            int n = Math.Max(t.Headers.Count, t.Rows.Count > 0 ? t.Rows[0].Length : 0);
            int[] w = new int[n];
            for (int c = 0; c < n; c++)
            {
                w[c] = c < t.Headers.Count ? (t.Headers[c] ?? "").Length : 0;
                foreach (string[] row in t.Rows) if (c < row.Length) w[c] = Math.Max(w[c], Flat(row[c]).Length);
                // Columns print at their content width, capped at 40 characters, and longer text
                // is cut. GridColumn.Width, whether set by code or by BestFitColumns, has no
                // effect on the output, unlike in DevExpress.
                w[c] = Math.Min(w[c], 40);
            }
            return w;
        }

        private static string Flat(string s) { return (s ?? "").Replace("\r", "").Replace('\n', ' '); }

        private static string Cut(string s, int max) { return s.Length > max ? s.Substring(0, Math.Max(0, max)) : s; }

        private static string Row(string[] cells, int[] widths)
        {
            StringBuilder sb = new StringBuilder();
            for (int c = 0; c < widths.Length; c++)
            {
                string v = Cut(Flat(c < cells.Length ? cells[c] : ""), widths[c]);
                if (c > 0) sb.Append("  ");
                double d;
                bool numeric = double.TryParse(v, NumberStyles.Any, CultureInfo.CurrentCulture, out d) && v.Length > 0;
                sb.Append(numeric ? v.PadLeft(widths[c]) : v.PadRight(widths[c]));
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>Turns drawn area items into text lines: items at one height share a line, each placed by its
        /// rectangle and alignment. Page-info items print the page number or the date.</summary>
        private static List<Tuple<string, bool>> AreaLines(List<HeaderItem> items, float width, int chars, int pageNo, int pageCount)
        {
            List<Tuple<string, bool>> lines = new List<Tuple<string, bool>>();
            foreach (var row in items.GroupBy(i => (int)Math.Round(i.Rect.Y)).OrderBy(r => r.Key))
            {
                char[] buf = new string(' ', chars).ToCharArray();
                bool bold = false;
                foreach (HeaderItem item in row)
                {
                    string text = item.Text;
                    StringAlignment align = item.Align;
                    if (item.Brick != null)
                    {
                        // The brick's format string is used only for the date. Page numbers get
                        // fixed text, whereas DevExpress fills the format with the page number and
                        // count.
                        text = item.Brick.Kind == PageInfo.DateTime
                            ? string.Format(CultureInfo.CurrentCulture, string.IsNullOrEmpty(item.Brick.Format) ? "{0}" : item.Brick.Format, DateTime.Now)
                            : item.Brick.Kind == PageInfo.NumberOfTotal ? "Page " + pageNo + " of " + pageCount : pageNo.ToString();
                        align = item.Brick.Alignment == BrickAlignment.Far ? StringAlignment.Far
                            : item.Brick.Alignment == BrickAlignment.Center ? StringAlignment.Center : StringAlignment.Near;
                    }
                    text = Flat(text);
                    int from = width > 0 && item.Rect.Width > 0 ? (int)(item.Rect.X / width * chars) : 0;
                    int span = width > 0 && item.Rect.Width > 0 ? Math.Max(1, (int)(item.Rect.Width / width * chars)) : chars;
                    if (item.Brick != null && item.Brick.AutoWidth) { from = 0; span = chars; }
                    from = Math.Min(from, chars - 1);
                    span = Math.Min(span, chars - from);
                    text = Cut(text, span);
                    int start = from + (align == StringAlignment.Far ? span - text.Length : align == StringAlignment.Center ? (span - text.Length) / 2 : 0);
                    for (int k = 0; k < text.Length; k++) buf[start + k] = text[k];
                    bold |= item.Bold;
                }
                string line = new string(buf).TrimEnd();
                if (line.Length > 0) lines.Add(Tuple.Create(line, bold));
            }
            return lines;
        }
    }

    /// <summary>Writes pages as a PDF 1.4 file with the standard Courier fonts (no embedding), text in Latin-1.</summary>
    internal static class PdfWriter
    {
        internal static byte[] Write(List<PlainPage> pages)
        {
            if (pages.Count == 0) pages = new List<PlainPage> { new PlainPage { Width = 595, Height = 842 } };
            MemoryStream ms = new MemoryStream();
            List<long> offsets = new List<long>();
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            Action<string> raw = s => { byte[] b = latin1.GetBytes(s); ms.Write(b, 0, b.Length); };
            Action<int, string> obj = (n, body) => { offsets.Add(ms.Position); raw(n + " 0 obj\n" + body + "\nendobj\n"); };
            raw("%PDF-1.4\n");
            int n0 = 5;
            string kids = string.Join(" ", Enumerable.Range(0, pages.Count).Select(i => (n0 + 2 * i) + " 0 R"));
            obj(1, "<< /Type /Catalog /Pages 2 0 R >>");
            obj(2, "<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>");
            obj(3, "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>");
            obj(4, "<< /Type /Font /Subtype /Type1 /BaseFont /Courier-Bold /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < pages.Count; i++)
            {
                PlainPage p = pages[i];
                StringBuilder c = new StringBuilder();
                if (!string.IsNullOrWhiteSpace(p.Watermark))
                    c.AppendFormat(CultureInfo.InvariantCulture, "q 0.85 g BT /F2 40 Tf 0.7071 0.7071 -0.7071 0.7071 {0:0.##} {1:0.##} Tm ({2}) Tj ET Q\n",
                        p.Width / 2 - p.Watermark.Length * 8.5, p.Height / 2 - p.Watermark.Length * 8.5, Escape(p.Watermark));
                foreach (PlainLine l in p.Lines)
                    c.AppendFormat(CultureInfo.InvariantCulture, "BT /{0} {1:0.##} Tf {2:0.##} {3:0.##} Td ({4}) Tj ET\n", l.Bold ? "F2" : "F1", l.Size, l.X, p.Height - l.Y, Escape(l.Text));
                string content = c.ToString();
                obj(n0 + 2 * i, string.Format(CultureInfo.InvariantCulture, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] /Resources << /Font << /F1 3 0 R /F2 4 0 R >> >> /Contents {2} 0 R >>", p.Width, p.Height, n0 + 2 * i + 1));
                obj(n0 + 2 * i + 1, "<< /Length " + latin1.GetByteCount(content) + " >>\nstream\n" + content + "endstream");
            }
            long xref = ms.Position;
            // objects were written in order 1..N, so offsets[k] belongs to object k + 1 (object 5 onward skips none)
            StringBuilder x = new StringBuilder("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long o in offsets) x.Append(o.ToString("D10")).Append(" 00000 n \n");
            x.Append("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            raw(x.ToString());
            return ms.ToArray();
        }

        private static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in s ?? "")
            {
                // Characters beyond Latin-1 print as '?' and control characters as spaces, because
                // the standard Courier fonts are not embedded. DevExpress embeds its fonts and
                // keeps the full text.
                if (ch == '\\' || ch == '(' || ch == ')') sb.Append('\\').Append(ch);
                else sb.Append(ch < 32 ? ' ' : ch > 255 ? '?' : ch);
            }
            return sb.ToString();
        }
    }

    /// <summary>Writes sheets as an XLSX workbook (a zip of stored parts); numbers as numbers, the rest as text.</summary>
    internal static class XlsxWriter
    {
        internal static byte[] Write(List<KeyValuePair<string, PlainTable>> sheets, bool rawValues)
        {
            if (sheets.Count == 0) sheets.Add(new KeyValuePair<string, PlainTable>("Sheet1", new PlainTable()));
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            List<KeyValuePair<string, string>> parts = new List<KeyValuePair<string, string>>();
            StringBuilder types = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>");
            StringBuilder book = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><workbook xmlns=\"" + main + "\" xmlns:r=\"" + rel + "\"><sheets>");
            StringBuilder bookRels = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < sheets.Count; i++)
            {
                string name = SheetName(sheets[i].Key, i, names);
                types.Append("<Override PartName=\"/xl/worksheets/sheet" + (i + 1) + ".xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>");
                book.Append("<sheet name=\"" + Xml(name) + "\" sheetId=\"" + (i + 1) + "\" r:id=\"rId" + (i + 1) + "\"/>");
                bookRels.Append("<Relationship Id=\"rId" + (i + 1) + "\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet" + (i + 1) + ".xml\"/>");
                parts.Add(new KeyValuePair<string, string>("xl/worksheets/sheet" + (i + 1) + ".xml", Sheet(sheets[i].Value, rawValues, main)));
            }
            types.Append("</Types>");
            book.Append("</sheets></workbook>");
            bookRels.Append("</Relationships>");
            parts.Insert(0, new KeyValuePair<string, string>("[Content_Types].xml", types.ToString()));
            parts.Insert(1, new KeyValuePair<string, string>("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>"));
            parts.Insert(2, new KeyValuePair<string, string>("xl/workbook.xml", book.ToString()));
            parts.Insert(3, new KeyValuePair<string, string>("xl/_rels/workbook.xml.rels", bookRels.ToString()));
            return StoredZip.Write(parts.Select(p => new KeyValuePair<string, byte[]>(p.Key, Encoding.UTF8.GetBytes(p.Value))).ToList());
        }

        private static string SheetName(string name, int index, HashSet<string> used)
        {
            string n = new string((name ?? "").Where(ch => "[]:*?/\\".IndexOf(ch) < 0).ToArray()).Trim();
            if (n.Length == 0) n = "Sheet" + (index + 1);
            if (n.Length > 31) n = n.Substring(0, 31);
            string b = n;
            for (int k = 2; used.Contains(n); k++) n = (b.Length > 27 ? b.Substring(0, 27) : b) + " (" + k + ")";
            used.Add(n);
            return n;
        }

        private static string Sheet(PlainTable t, bool raw, string ns)
        {
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><worksheet xmlns=\"" + ns + "\"><sheetData>");
            int r = 0;
            if (t.Headers.Count > 0) AppendRow(sb, ++r, t.Headers.Cast<object>().ToList());
            for (int i = 0; i < t.Rows.Count; i++)
                AppendRow(sb, ++r, Enumerable.Range(0, t.Rows[i].Length).Select(c => raw ? t.Raw(i, c) : t.Rows[i][c]).ToList());
            return sb.Append("</sheetData></worksheet>").ToString();
        }

        private static void AppendRow(StringBuilder sb, int r, List<object> cells)
        {
            sb.Append("<row r=\"" + r + "\">");
            for (int c = 0; c < cells.Count; c++)
            {
                object v = cells[c];
                string refr = Column(c) + r;
                if (v == null) continue;
                if (v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong || v is float || v is double || v is decimal)
                    sb.Append("<c r=\"" + refr + "\"><v>" + Convert.ToString(v, CultureInfo.InvariantCulture) + "</v></c>");
                else
                {
                    // Dates and booleans go out as text cells, and no cell styles or number
                    // formats are written. DevExpress writes dates as date-typed cells with a
                    // display format.
                    string s = v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.CurrentCulture);
                    sb.Append("<c r=\"" + refr + "\" t=\"inlineStr\"><is><t xml:space=\"preserve\">" + Xml(s) + "</t></is></c>");
                }
            }
            sb.Append("</row>");
        }

        private static string Column(int c) { string s = ""; for (c++; c > 0; c = (c - 1) / 26) s = (char)('A' + (c - 1) % 26) + s; return s; }

        private static string Xml(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in s ?? "")
            {
                if (ch == '&') sb.Append("&amp;"); else if (ch == '<') sb.Append("&lt;"); else if (ch == '>') sb.Append("&gt;");
                else if (ch == '"') sb.Append("&quot;"); else if (ch < 32 && ch != '\t' && ch != '\n' && ch != '\r') sb.Append(' ');
                else sb.Append(ch);
            }
            return sb.ToString();
        }
    }

    /// <summary>A zip archive with stored (uncompressed) entries.</summary>
    internal static class StoredZip
    {
        private static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        private static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in data) c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        internal static byte[] Write(List<KeyValuePair<string, byte[]>> entries)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            MemoryStream dir = new MemoryStream();
            BinaryWriter d = new BinaryWriter(dir);
            DateTime now = DateTime.Now;
            ushort time = (ushort)((now.Hour << 11) | (now.Minute << 5) | (now.Second / 2));
            ushort date = (ushort)(((now.Year - 1980) << 9) | (now.Month << 5) | now.Day);
            foreach (var e in entries)
            {
                byte[] name = Encoding.UTF8.GetBytes(e.Key);
                uint crc = Crc(e.Value), offset = (uint)ms.Position;
                w.Write(0x04034b50u); w.Write((ushort)20); w.Write((ushort)0); w.Write((ushort)0); w.Write(time); w.Write(date);
                w.Write(crc); w.Write((uint)e.Value.Length); w.Write((uint)e.Value.Length); w.Write((ushort)name.Length); w.Write((ushort)0);
                w.Write(name); w.Write(e.Value);
                d.Write(0x02014b50u); d.Write((ushort)20); d.Write((ushort)20); d.Write((ushort)0); d.Write((ushort)0); d.Write(time); d.Write(date);
                d.Write(crc); d.Write((uint)e.Value.Length); d.Write((uint)e.Value.Length); d.Write((ushort)name.Length); d.Write((ushort)0);
                d.Write((ushort)0); d.Write((ushort)0); d.Write((ushort)0); d.Write(0u); d.Write(offset); d.Write(name);
            }
            d.Flush();
            uint dirOffset = (uint)ms.Position;
            w.Write(dir.ToArray());
            w.Write(0x06054b50u); w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)entries.Count); w.Write((ushort)entries.Count);
            w.Write((uint)dir.Length); w.Write(dirOffset); w.Write((ushort)0);
            w.Flush();
            return ms.ToArray();
        }
    }

    /// <summary>Draws all pages, one under another, into a single image; the file's extension picks the format.</summary>
    internal static class ImageWriter
    {
        internal static void Write(List<PlainPage> pages, string path)
        {
            if (pages.Count == 0) pages = new List<PlainPage> { new PlainPage { Width = 595, Height = 842 } };
            const float scale = 96f / 72f;
            int width = (int)(pages.Max(p => p.Width) * scale), height = (int)(pages.Sum(p => p.Height) * scale);
            using (Bitmap bmp = new Bitmap(Math.Max(1, width), Math.Max(1, height)))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                float top = 0;
                foreach (PlainPage p in pages)
                {
                    foreach (PlainLine l in p.Lines)
                        using (Font f = new Font(FontFamily.GenericMonospace, l.Size, l.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Point))
                            g.DrawString(l.Text, f, Brushes.Black, l.X * scale, (top + l.Y - l.Size) * scale);
                    top += p.Height;
                    g.DrawLine(Pens.LightGray, 0, top * scale - 1, width, top * scale - 1);
                }
                string ext = Path.GetExtension(path).ToLowerInvariant();
                System.Drawing.Imaging.ImageFormat format = ext == ".jpg" || ext == ".jpeg" ? System.Drawing.Imaging.ImageFormat.Jpeg
                    : ext == ".bmp" ? System.Drawing.Imaging.ImageFormat.Bmp : ext == ".gif" ? System.Drawing.Imaging.ImageFormat.Gif
                    : System.Drawing.Imaging.ImageFormat.Png;
                using (FileStream file = File.Create(path)) bmp.Save(file, format); // managed IO: the path's '\' is mapped as for every other file
            }
        }
    }
}
