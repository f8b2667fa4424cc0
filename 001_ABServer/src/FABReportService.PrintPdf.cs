/*
 * Builds a printed report for one view of a report type and returns it as PDF bytes, or writes it
 * to an Excel file when a file name is given. GetReportPrintPDF loads the report data and view
 * definition, fills the static ReportHeader, and binds the data to the static grid or pivot
 * control. It then wraps that control in a PrintableComponentLink inside the caller's
 * CompositeLink and builds the document. The header, footer and row-break handlers read
 * ReportHeader and the static controls, so they are subscribed before CreateDocument and removed
 * after export. SaveReportFilter is separate: it queues statements that replace a report's stored
 * filter definitions.
 */
using ABGeneral;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Printing;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ABServer
{
    internal static partial class FABReportService
    {
        /// <summary>
        /// Grid that detail reports are bound to; its MainView is cast to both GridView and
        /// BandedGridView, and FABReportService_BeforePrintRow reads it while rows print.
        /// </summary>
        internal static GridControl gvDetail;
        /// <summary>
        /// Banded view whose columns are best-fitted when no column wraps, and whose merge,
        /// display-text, summary and cell-style handlers are removed after each export.
        /// </summary>
        internal static BandedGridView bandedGridView;
        /// <summary>
        /// Pivot control used when the report type maps to ReportViewType.Pivot.
        /// </summary>
        internal static PivotGridControl pvDetail;
        /// <summary>
        /// Form handed to ConfigureGridControl and ConfigurePivotControl before data is bound.
        /// </summary>
        internal static Form form;
        /// <summary>
        /// Header data for the current print, rebuilt on each call and read by the composite link's
        /// area handlers during CreateDocument; being static, it is shared by every call.
        /// </summary>
        private static ABReportHeader ReportHeader;

        /// <summary>
        /// Returns an ABServiceRetObject whose DocumentFile holds the PDF bytes and whose
        /// JsonDataTableExtn holds the PDF path. When ExportDetailToExcel_FileName is set, it
        /// writes an xlsx file instead and no PDF is produced. PrintFooter false hides both the
        /// grid footer and the band headers.
        /// </summary>
        internal static ABServiceRetObject GetReportPrintPDF(APIExtendedData apiData, AbMenuMaster report_type, AbIReportFilter filter_data, string view_id,
            string ExportDetailToExcel_FileName, string ExportDetailToExcel_SheetName, CompositeLink compositeLink, bool PrintFooter = true)
        {
            // A null view_id is rejected outright, while an empty one is replaced below by the
            // report's default view.
            if(view_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidFunctionUsage, "Invalid Input : view_id");
            }

            // Starts as a generic error so that any path reaching the end without a new result
            // still reports failure.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                if(view_id == "")
                {
                    view_id = GetDefaultViewForReport(apiData, report_type);
                }

                AbICompanyBasicInformation BasicSetup = ServerStatic.GetCompanyBasicSetup(apiData);
                string print_user_name = "";

                // Master and transaction menus print the login user name; every other report
                // prints the full name from ent_user. For example, "Mr", "A" and "B" become "Mr A
                // B", and the name stays empty when no row is found.
                if(apiData.master_type == AbMenuMaster.MasterMenu || apiData.master_type == AbMenuMaster.TransactionMenu)
                {
                    print_user_name = apiData.username;
                }
                else
                {
                    string sErrMessage = "";
                    string userCmd = "Select u.title, u.first_name, u.last_name  From ent_user u  where u.id = '" + apiData.user_id + "'";
                    DataSet ds = FABDataService.GetMisc(apiData, userCmd, DatabaseType.Online, out sErrMessage, true);

                    if(!AbValidateData.IsNotValidDataSet(ds))
                    {
                        DataRow dr = ds.Tables[0].Rows[0];

                        print_user_name = ABConvert.ToString(dr["title"]) + " " + ABConvert.ToString(dr["first_name"]) + " " + ABConvert.ToString(dr["last_name"]);
                    }
                }

                AbICompanyGeneralSetup GeneralSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
                AbIInventorySetup InventorySetup = ServerStatic.GetCompanyInventorySetup(apiData);

                // Currency formats are process-wide, so they are loaded from the company setup
                // only when nothing has been loaded yet.
                if(ABConvert.CurrencyNumberInfo == null || ABConvert.CurrencyNumberInfo.CurrencyFormatsDefinition == null || ABConvert.CurrencyNumberInfo.CurrencyFormatsDefinition.Count <= 0)
                {
                    ABConvert.CurrencyNumberInfo.LoadConfiguration(GeneralSetup.base_currency_code, GeneralSetup.currency_format_info_list, GeneralSetup.item_unit_format_info_list);
                }
                // GetHashCode on the enum passes its underlying integer value as the report id.
                ret = GetReportData(apiData, report_type.GetHashCode(), filter_data, false);
                if(ret.ReturnCode != APIReturnCode.OK)
                {
                    return ret;
                }

                // Offline mode returns a ready DataTable; online data arrives as JSON. Either way,
                // a null table falls back to JSON conversion.
                DataTable dt = offlineparameters.offlinemode ? ret.objDataTable : ABConvert.JsonToDataTable(ret);
                if(dt == null)
                {
                    dt = ABConvert.JsonToDataTable(ret);
                }

                // Reports over 100000 rows are refused before any layout work; 100001 rows is the
                // first count rejected, and the attempt is logged.
                if(dt != null && dt.Rows.Count > 100000)
                {
                    ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "report_type: " + report_type + ", company_id: " + apiData.company_id, "RptPDF_");
                    return new ABServiceRetObject(APIReturnCode.Error, "Record count: " + dt.Rows.Count + ", not able print this report");
                }

                ret = GetReportView(report_type, view_id);
                if(ret.ReturnCode != APIReturnCode.OK)
                {
                    return ret;
                }

                AbIReportView view = ABConvert.JsonToClass(typeof(AbIReportView), ret.JsonDataTable) as AbIReportView;

                if(view == null)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "View not defined");
                }

                // Fix with single & issue in reports title
                view.title = view.title.Replace("&&", "&");

                // A new header is built on each call, so location starts null and is filled only
                // by the branch below.
                ReportHeader = new ABReportHeader();
                ReportHeader.view = view;
                ReportHeader.BasicSetup = BasicSetup;
                ReportHeader.print_location_address = ServerStatic.GetCompanyGeneralSetup(apiData).print_location_address;
                ReportHeader.print_location_name = ServerStatic.GetCompanyGeneralSetup(apiData).print_location_name;
                ReportHeader.DateTimeAtClient = filter_data.date_time_at_client;
                ReportHeader.user_name = print_user_name;

                // The location block is printed only for multi-location companies, and only when
                // the report filters by location (or is the GST outward summary) and the view
                // prints the location address or name.
                if(ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location)
                {
                    if(filter_data.location.applicable || report_type == AbMenuMaster.IndiaGSTOutSummary)
                    {
                        if(ReportHeader.print_location_address || ReportHeader.print_location_name)
                        {
                            string sErrMessage = "";
                            string location_id = "";

                            if(report_type == AbMenuMaster.IndiaGSTOutSummary)
                            {
                                // Turns the comma-separated GSTIN filter into a quoted SQL list.
                                // For example, "A1, 'B2'" splits into "A1" and " 'B2'", is trimmed
                                // of spaces and quotes, and becomes 'A1','B2'; inner single quotes
                                // are doubled. A null value yields ''.
                                string gst_no_list = string.Join(",", (filter_data.gstin.value ?? "").Split(',')
                                    .Select(g => "'" + g.Trim().Trim('\'').Replace("\\", "").Replace("'", "''") + "'"));

                                string userCmd = "Select id  from mst_location  where company_id = '" + apiData.company_id + "'"
                                    + "  and gst_no in (" + gst_no_list + ")";
                                DataSet ds = FABDataService.GetMisc(apiData, userCmd, DatabaseType.Online, out sErrMessage, true);

                                if(!AbValidateData.IsNotValidDataSet(ds))
                                {
                                    // Only the first matching location is shown in the header,
                                    // even when several GSTINs match.
                                    location_id = ABConvert.ToString(ds.Tables[0].Rows[0]["id"]);
                                }
                            }
                            else if(IsBlank(filter_data.location.value))
                            {
                                // With no location chosen, the header uses the first location of
                                // the company that is not on the user's deny list.
                                string userCmd = "Select id  from mst_location  where company_id = '" + apiData.company_id + "'"
                                    + "  and id not in (select master_id from con_user_permission_data_skip where company_id = '" + apiData.company_id + "' and type = " + AbDataAccessRight.Deny.GetHashCode()
                                    + " and user_id = '" + apiData.user_id + "')";
                                DataSet ds = FABDataService.GetMisc(apiData, userCmd, DatabaseType.Online, out sErrMessage, true);

                                if(!AbValidateData.IsNotValidDataSet(ds))
                                {
                                    location_id = ABConvert.ToString(ds.Tables[0].Rows[0]["id"]);
                                }
                            }
                            else
                            {
                                // With locations chosen, the first one is used; for example
                                // "'x','y'" loses its quotes and becomes "x".
                                location_id = filter_data.location.value.Replace("'", "").Split(',')[0];
                            }

                            ReportHeader.location = FABDataService.Display_Location(apiData, location_id, out sErrMessage);
                        }
                    }
                }
                // An empty location object lets the header handlers read location fields without a
                // null check.
                if(ReportHeader.location == null)
                {
                    ReportHeader.location = new AbILocationInformation();
                }

                ReportHeader.sub_title = GetReportSubTile(apiData, filter_data);

                // total_width adds up only visible columns and decides orientation later. autofit
                // is turned off as soon as any column wraps, so wrapped widths are kept.
                int total_width = 0;
                bool autofit = true;
                foreach(AbIReportColumn column in view.column_detail)
                {
                    if(column.visible != 0)
                    {
                        total_width += column.width;
                    }

                    if(column.wrap)
                    {
                        autofit = false;
                    }
                }

                // A unique file name per call stops concurrent prints from overwriting each
                // other's PDF.
                string PrintFilePath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Files) + "\\" + Guid.NewGuid().ToString() + ".pdf";

                PrintingSystem ps = new PrintingSystem();

                PrintableComponentLink link = new PrintableComponentLink();


                // Page breaks per group are on only when the filter exists and its value is
                // exactly "1".
                bool PrintOnDifferentPage = filter_data.print_on_different_page != null && filter_data.print_on_different_page.value == "1" ? true : false;

                // The printing system owns both links, and the component link is then also added
                // to the composite link further down.
                ps.Links.AddRange(new object[] { link, compositeLink });

                link.PrintingSystem = ps;
                link.PrintingSystemBase = ps;

                if(ABConvertBusiness.GetReportControlType(report_type) == ReportViewType.Detail)
                {
                    // Cell merging is enabled for the grid when at least one view column asks for
                    // it.
                    bool MergeCell = false;
                    if(view != null && view.column_detail != null && view.column_detail.Count > 0)
                    {
                        foreach(AbIReportColumn col in view.column_detail)
                        {
                            if(col.merge)
                            {
                                MergeCell = true;
                                break;
                            }
                        }
                    }

                    ConfigureGridControl(form, MergeCell);

                    AbGeneralFunction.ShowReport(dt, gvDetail);

                    // The handler is attached before CreateDocument, because rows are printed and
                    // page breaks inserted during that call.
                    if(PrintOnDifferentPage)
                    {
                        ((GridView)gvDetail.MainView).BeforePrintRow += FABReportService_BeforePrintRow;
                    }

                    // Formatting is applied after ShowReport has bound the data, because it works
                    // on the columns that the binding created.
                    AbGeneralFunction.ApplyView(report_type, view, gvDetail.MainView, GeneralSetup.base_currency_code, GeneralSetup.remove_currency_symbol_in_report, InventorySetup.item_rate_decimal, InventorySetup.exp_man_date_format);

                    ((GridView)gvDetail.MainView).OptionsView.RowAutoHeight = true;
                    if(!PrintFooter)
                    {
                        ((GridView)gvDetail.MainView).OptionsPrint.PrintFooter = false;
                        ((BandedGridView)gvDetail.MainView).OptionsPrint.PrintBandHeader = false;
                    }

                    // Best-fit runs after the view is applied, so that it measures the final
                    // captions and formats.
                    if(autofit)
                    {
                        bandedGridView.BestFitColumns();
                    }

                    link.Component = gvDetail;
                }
                else if(ABConvertBusiness.GetReportControlType(report_type) == ReportViewType.Pivot)
                {
                    ConfigurePivotControl(form);

                    AbGeneralFunction.ShowReport(dt, pvDetail);

                    AbGeneralFunction.ApplyView(report_type, view, pvDetail, GeneralSetup.base_currency_code, GeneralSetup.remove_currency_symbol_in_report, InventorySetup.item_rate_decimal, InventorySetup.exp_man_date_format);

                    link.Component = pvDetail;
                }

                compositeLink.Links.AddRange(new object[] { link });
                compositeLink.PrintingSystem = ps;
                compositeLink.PrintingSystemBase = ps;
                compositeLink.PaperKind = PaperKind.A4;

                // Margins are left, right, top, bottom; the bottom is the widest, and that is
                // where the marginal footer is drawn.
                compositeLink.Margins = new Margins(10, 10, 10, 35);

                // Wide layouts switch to landscape; for example, visible widths of 400, 350 and
                // 300 total 1050 and turn the page.
                if(total_width > 1000)
                {
                    compositeLink.Landscape = true;
                }
                
                // Area handlers must be attached before CreateDocument, which raises them while
                // building the pages.
                compositeLink.CreateReportHeaderArea += CompositeLink_CreateReportHeaderArea;
                compositeLink.CreateInnerPageHeaderArea += CompositeLink_CreateInnerPageHeaderArea;
                compositeLink.CreateMarginalFooterArea += CompositeLink_CreateMarginalFooterArea;

                // Scales the content so the whole report fits within one page width.
                compositeLink.PrintingSystem.Document.AutoFitToPagesWidth = 1;
                compositeLink.CreateDocument();

                if(!string.IsNullOrWhiteSpace(ExportDetailToExcel_FileName))
                {
                    if(dt != null)
                    {
                        // The sheet name is appended so that its position lines up with the sheet
                        // index that PrintingSystem_XlSheetCreated later receives.
                        if(lstSheetName != null)
                        {
                            lstSheetName.Add(ExportDetailToExcel_SheetName);
                        }
                        compositeLink.CreatePageForEachLink();

                        // Data-aware raw export writes cell values rather than page layout, with
                        // merging off so that every row keeps its own cells.
                        XlsxExportOptionsEx xlsExportOptionsEx = new XlsxExportOptionsEx();
                        xlsExportOptionsEx.RawDataMode = true;
                        xlsExportOptionsEx.ExportMode = XlsxExportMode.SingleFilePageByPage;
                        xlsExportOptionsEx.ExportType = DevExpress.Export.ExportType.DataAware;
                        xlsExportOptionsEx.AllowCellMerge = DevExpress.Utils.DefaultBoolean.False;

                        compositeLink.PrintingSystem.XlSheetCreated += PrintingSystem_XlSheetCreated;
                        compositeLink.PrintingSystem.ExportToXlsx(ExportDetailToExcel_FileName, xlsExportOptionsEx);
                    }
                }
                else
                {
                    // The PDF is written to disk first and then read back into DocumentFile. The
                    // out flag is set when the file exceeds ABConvert.MaxArrayLength.
                    compositeLink.PrintingSystem.ExportToPdf(PrintFilePath);
                    bool lFileSize = false;
                    ret.DocumentFile = ABConvert.FileToByteArray(PrintFilePath, ABConvert.MaxArrayLength, out lFileSize);
                    ret.JsonDataTableExtn = PrintFilePath;

                    // This path returns early, so it repeats the handler removal done at the end
                    // and also deletes the oversized file before reporting ReportFileSizeExceeded.
                    if(lFileSize)
                    {
                        if(ABConvertBusiness.GetReportControlType(report_type) == ReportViewType.Detail)
                        {
                            bandedGridView.CellMerge -= BandedGridView_CellMerge;
                            bandedGridView.CustomColumnDisplayText -= BandedGridView_CustomColumnDisplayText;
                            bandedGridView.CustomSummaryCalculate -= BandedGridView_CustomSummaryCalculate;
                            bandedGridView.RowCellStyle -= BandedGridView_RowCellStyle;
                            if(PrintOnDifferentPage)
                            {
                                ((GridView)gvDetail.MainView).BeforePrintRow -= FABReportService_BeforePrintRow;
                            }
                        }

                        compositeLink.CreateReportHeaderArea -= CompositeLink_CreateReportHeaderArea;
                        compositeLink.CreateInnerPageHeaderArea -= CompositeLink_CreateInnerPageHeaderArea;
                        compositeLink.CreateMarginalFooterArea -= CompositeLink_CreateMarginalFooterArea;
                        if(System.IO.File.Exists(PrintFilePath))
                        {
                            System.IO.File.Delete(PrintFilePath);
                        }
                        return new ABServiceRetObject(APIReturnCode.ReportFileSizeExceeded, "PDF File Size Exceeded");
                    }
                }

                #region Events Unsubscribe

                // The views and the composite link outlive this call, so removing the handlers
                // keeps a later call from stacking duplicate subscriptions and drawing everything
                // twice.
                if(ABConvertBusiness.GetReportControlType(report_type) == ReportViewType.Detail)
                {
                    bandedGridView.CellMerge -= BandedGridView_CellMerge;
                    bandedGridView.CustomColumnDisplayText -= BandedGridView_CustomColumnDisplayText;
                    bandedGridView.CustomSummaryCalculate -= BandedGridView_CustomSummaryCalculate;
                    bandedGridView.RowCellStyle -= BandedGridView_RowCellStyle;
                    if(PrintOnDifferentPage)
                    {
                        ((GridView)gvDetail.MainView).BeforePrintRow -= FABReportService_BeforePrintRow;
                    }
                }

                compositeLink.CreateReportHeaderArea -= CompositeLink_CreateReportHeaderArea;
                compositeLink.CreateInnerPageHeaderArea -= CompositeLink_CreateInnerPageHeaderArea;
                compositeLink.CreateMarginalFooterArea -= CompositeLink_CreateMarginalFooterArea;
                #endregion

                return ABGeneral.AbGeneralFunction.ReturnOK(ret);
            }
            catch(System.Exception ex)
            {
                // Any failure during loading, layout or export becomes an Error result carrying
                // the exception message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, "report_type: " + report_type + ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
            }
        }

        /// <summary>
        /// Sheet names for the Excel export, in sheet order; it is filled by GetReportPrintPDF, and
        /// nothing is renamed while it is null.
        /// </summary>
        internal static List<string> lstSheetName;
        private static void PrintingSystem_XlSheetCreated(object sender, XlSheetCreatedEventArgs e)
        {
            // Sheets beyond the list's length keep the names the exporter gives them.
            if(lstSheetName != null && lstSheetName.Count > e.Index)
            {
                e.SheetName = lstSheetName[e.Index];
            }
        }

        /// <summary>
        /// Inserts a page break above every top-level group row except the first. Group row handles
        /// are negative and begin at -1, so "RowHandle &lt; -1" skips the first group and avoids an
        /// empty first page.
        /// </summary>
        private static void FABReportService_BeforePrintRow(object sender, CancelPrintRowEventArgs e)
        {
            BandedGridView gview = (BandedGridView)gvDetail.MainView;
            int topMargin = 0;

            if(gview.IsGroupRow(e.RowHandle) && e.Level == 0 && e.RowHandle < -1)
            {
                e.PS.InsertPageBreak(e.Y + topMargin);
                // Moves the row one unit below the break so that it prints on the new page.
                e.Y += 1;
            }
        }

        /// <summary>
        /// Only appends statements to lstSetData; nothing is executed here. The delete comes first,
        /// so the inserts that follow replace the report's saved filters instead of adding to them.
        /// </summary>
        internal static void SaveReportFilter(APIExtendedData apiData, AbMenuMaster report_type, List<AbIReportFilterItem> filter_list, List<SetDataInfo> lstSetData)
        {
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteReportFilter,
                   new QueryParamML[] 
                   {
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Int, report_type.GetHashCode())
                   }));

            foreach(AbIReportFilterItem filter in filter_list)
            {
                // Filters that are not applicable are dropped, so after the delete they are no
                // longer stored.
                if(filter.applicable)
                {
                    // Each row gets a new id and the current server time; name and caption are
                    // limited to 45 characters, and multi_select is stored as 1 or 0.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveReportFilter,
                           new QueryParamML[] 
                           {
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Int, report_type.GetHashCode()),
                                new QueryParamML(ParamTypeML.String, filter.name, 45), new QueryParamML(ParamTypeML.String, filter.caption, 45),
                                new QueryParamML(ParamTypeML.Int, filter.multi_select ? 1 : 0), 
                                new QueryParamML(ParamTypeML.Int, filter.sequence),
                                new QueryParamML(ParamTypeML.Int, filter.master_list_type.GetHashCode())
                           }));
                }
            }
        }

        #region Report Colors
        /// <summary>
        /// Measures a row through the view's layout info, using a temporary Graphics that is
        /// released once the height is known.
        /// </summary>
        private static int GetRowHeight(GridView view, int rowHandle)
        {
            GraphicsInfo gInfo = new GraphicsInfo();
            gInfo.AddGraphics(null);
            int res = (view.GetViewInfo() as GridViewInfo).CalcRowHeight(gInfo.Graphics, rowHandle, view.GetVisibleIndex(rowHandle), view.GetRowLevel(rowHandle));
            gInfo.ReleaseGraphics();
            return res;
        }

        /// <summary>
        /// Adds up the group row and its direct child rows; rows nested inside child groups are not
        /// visited.
        /// </summary>
        private static int GetGroupHeight(GridView view, int rowHandle)
        {
            int height = 0;
            height += GetRowHeight(view, rowHandle);

            for(int i = 0; i < view.GetChildRowCount(rowHandle); i++)
            {
                height += GetRowHeight(view, view.GetChildRowHandle(rowHandle, i));
            }
            return height;
        }
        #endregion

        #region Report Header

        /// <summary>
        /// Runs the same guards as the other area handlers and draws nothing.
        /// </summary>
        private static void CompositeLink_CreateReportHeaderArea(object sender, CreateAreaEventArgs e)
        {
            CompositeLink link = sender as CompositeLink;

            if(link == null || link.Links == null || link.Links.Count <= 0)
            {
                return;
            }

            if(!(link.Links[0] is PrintableComponentLink))
            {
                return;
            }

            if(ReportHeader == null)
            {
                return;
            }
        }

        /// <summary>
        /// Draws the page header on each page: a bold 10-pt centred title, then a 9-pt subtitle
        /// below it, then the company block when the view asks for it. Each item starts at the
        /// bottom of the one before, so a blank title makes the subtitle start at the top.
        /// </summary>
        private static void CompositeLink_CreateInnerPageHeaderArea(object sender, CreateAreaEventArgs e)
        {
            CompositeLink link = sender as CompositeLink;

            if(link == null || link.Links == null || link.Links.Count <= 0)
            {
                return;
            }

            // Drawing needs the composite link's first inner link to be a component link, and it
            // needs a header prepared by GetReportPrintPDF.
            if(!(link.Links[0] is PrintableComponentLink))
            {
                return;
            }

            if(ReportHeader == null)
            {
                return;
            }

            Font font = new Font("Tahoma", 10, FontStyle.Bold);

            float PageWidth = e.Graph.ClientPageSize.Width;
            RectangleF BrickBounds = new RectangleF(0, 0, PageWidth, 0);

            if(!string.IsNullOrWhiteSpace(ReportHeader.view.title))
            {
                e.Graph.StringFormat = new BrickStringFormat(StringAlignment.Center);
                e.Graph.Font = font;

                BrickBounds = new RectangleF(0, BrickBounds.Bottom, PageWidth, font.GetHeight());
                e.Graph.DrawString(ReportHeader.view.title, Color.Black, BrickBounds, BorderSide.None);
            }

            if(!string.IsNullOrWhiteSpace(ReportHeader.sub_title))
            {
                e.Graph.StringFormat = new BrickStringFormat(StringAlignment.Center);
                e.Graph.Font = new Font("Tahoma", 9, FontStyle.Regular);

                BrickBounds = new RectangleF(0, BrickBounds.Bottom, PageWidth, e.Graph.Font.GetHeight());
                e.Graph.DrawString(ReportHeader.sub_title, Color.Black, BrickBounds, BorderSide.None);
            }

            bool PrintCompanyName = ReportHeader.view.print_company_name;

            if(!PrintCompanyName)
            {
                return;
            }

            // The company name and address start below whatever the title and subtitle took up.
            PrintCompanyNameAndAddress(ReportHeader, e, BrickBounds.Bottom);
        }

        /// <summary>
        /// Draws each page footer from the view flags: a right-aligned page count, a print date and
        /// time, and the user name.
        /// </summary>
        private static void CompositeLink_CreateMarginalFooterArea(object sender, CreateAreaEventArgs e)
        {
            CompositeLink link = sender as CompositeLink;

            if(link == null || link.Links == null || link.Links.Count <= 0)
            {
                return;
            }

            if(!(link.Links[0] is PrintableComponentLink))
            {
                return;
            }

            if(ReportHeader == null)
            {
                return;
            }

            Font font = new Font("Tahoma", 8, FontStyle.Bold);

            if(ReportHeader.view.print_page_no)
            {
                PageInfoBrick pNo = e.Graph.DrawPageInfo(PageInfo.NumberOfTotal, "", Color.Black,
                new RectangleF(0, 0, 100, font.GetHeight()), BorderSide.None);
                pNo.LineAlignment = BrickAlignment.Center;
                pNo.Alignment = BrickAlignment.Far;
                pNo.AutoWidth = true;
            }

            if(ReportHeader.view.print_date_time)
            {
                // The client's own timestamp is printed only online, only for companies with a
                // country set other than "IN", and only when that timestamp parses to a real date.
                // Otherwise the print time comes from a date-time page-info brick in "f" format.
                if(!offlineparameters.offlinemode && ReportHeader.BasicSetup.address.country != "IN" && !string.IsNullOrWhiteSpace(ReportHeader.BasicSetup.address.country)
                    && ABConvert.ToDateTimeFromString(ReportHeader.DateTimeAtClient, "") != ABConvert.DBMinimumDate)
                {
                    e.Graph.StringFormat = new BrickStringFormat(StringAlignment.Near);
                    e.Graph.Font = font;
                    e.Graph.DrawString(ABConvert.ToDateTimeFromString(ReportHeader.DateTimeAtClient, "").ToString("dd-MM-yyyy HH:mm"), Color.Black, new RectangleF(0, 0, 150, font.GetHeight()), BorderSide.None);
                }
                else
                {
                    PageInfoBrick pDateTime = e.Graph.DrawPageInfo(PageInfo.DateTime, "{0:f}", Color.Black,
                    new RectangleF(0, 0, 200, font.GetHeight()), BorderSide.None);
                    pDateTime.LineAlignment = BrickAlignment.Center;
                    pDateTime.Alignment = BrickAlignment.Center;
                    pDateTime.AutoWidth = true;
                }
            }

            // The user name is the one resolved at the start of GetReportPrintPDF, and it may be
            // empty.
            if(ReportHeader.view.print_user_name)
            {
                e.Graph.StringFormat = new BrickStringFormat(StringAlignment.Near);
                e.Graph.Font = font;
                e.Graph.DrawString(ReportHeader.user_name, Color.Black, new RectangleF(0, 0, 150, font.GetHeight()), BorderSide.None);
            }
        }
        #endregion
    }
}
