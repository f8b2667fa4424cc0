/*
 * Draws the company header at the top of printed reports, sets up the pivot or banded grid that
 * renders report data on a form, and builds an FTA VAT audit XML file. PrintCompanyNameAndAddress
 * uses the print_location_* flags to pick each field from either the location or the company
 * setup, then draws a two-column header for Middle East countries and a single full-width block
 * otherwise. ConfigurePivotControl and ConfigureGridControl assign the shared static fields
 * pvDetail, gvDetail and bandedGridView. The grid's event handlers read the class-level
 * ReportHeader and pass most of the work to AbGeneralFunction. DownloadFTAVATAuditFile runs the
 * purchase, supply and GL queries, joins their XML and totals into one string, and returns it with
 * a file name built from the dates.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ABGeneral;
using System.Data;
using System.Drawing;
using System.IO;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.BandedGrid;
using System.Windows.Forms;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPrinting;
using System.ServiceModel;

namespace ABServer
{
	internal static partial class FABReportService
	{
		/// <summary>
		/// The ReportHeader parameter hides the class-level ReportHeader that the grid handlers
		/// read, so this method uses only the value passed in. Each block is placed below the
		/// previous one through rect.Bottom, and the first rectangle has zero height so the first
		/// line starts exactly at top.
		/// </summary>
		private static void PrintCompanyNameAndAddress( ABReportHeader ReportHeader, CreateAreaEventArgs e, float top )
		{
			Font font = new Font( "Tahoma", 10, FontStyle.Bold );
			float w = e.Graph.ClientPageSize.Width;
			RectangleF rect = new RectangleF( 0, top, w, 0 );
			string str = string.Empty;
			// The country comes from the same source as the printed address, so
			// print_location_address decides both the layout and the address text.
			if ( ABConvertBusiness.IsMiddleEastCase( ReportHeader.print_location_address ? ReportHeader.location.address.country : ReportHeader.BasicSetup.address.country ) )
			{
				// The left half-column stacks three items: the tax number, the name, and the
				// combined multi-line address.
				str = ReportHeader.print_location_address ? ReportHeader.location.gst_no : ReportHeader.BasicSetup.vat_gst_no;
				e.Graph.StringFormat = new BrickStringFormat( StringAlignment.Near );
				e.Graph.Font = font;
				rect = new RectangleF( 0, rect.Bottom, w / 2, font.GetHeight() );
				e.Graph.DrawString( str, Color.Black, rect, BorderSide.None );
				// The left column falls back to company_name, not print_name, while the right
				// column below uses print_name.
				str = ReportHeader.print_location_name ? ReportHeader.location.name : ReportHeader.BasicSetup.company_name;
				e.Graph.StringFormat = new BrickStringFormat( StringAlignment.Near );
				e.Graph.Font = font;
				rect = new RectangleF( 0, rect.Bottom, w / 2, font.GetHeight() );
				e.Graph.DrawString( str, Color.Black, rect, BorderSide.None );

				str = CombineAddress( ReportHeader.print_location_address ? ReportHeader.location.address : ReportHeader.BasicSetup.address );
				e.Graph.StringFormat = BrickStringFormat.Create( TextAlignment.TopLeft, true );
				e.Graph.Font = new Font( "Tahoma", 8, FontStyle.Regular );
				// The address is measured wrapped to half the page width, so a long address gets a
				// rectangle tall enough for all its lines, plus one extra unit of height.
				SizeF size = e.Graph.MeasureString( str, ABConvert.ToInt32( w / 2 ), e.Graph.StringFormat.Value );
				rect = new RectangleF( 0, rect.Bottom, w / 2, size.Height + 1 );
				e.Graph.DrawString( str, Color.Black, rect, BorderSide.None );

				// Resetting to the zero-height rectangle at top makes the right column start level
				// with the left column's first line.
				rect = new RectangleF( 0, top, w, 0 );
				// The check and the printed text both follow print_location_name, so the tested
				// value is the one drawn.
				if ( !string.IsNullOrWhiteSpace( ReportHeader.print_location_name ? ReportHeader.location.name : ReportHeader.BasicSetup.print_name ) )
				{
					str = ReportHeader.print_location_name ? ReportHeader.location.name : ReportHeader.BasicSetup.print_name;
					e.Graph.StringFormat = new BrickStringFormat( StringAlignment.Far );
					e.Graph.Font = font;
					rect = new RectangleF( w / 2, rect.Bottom, w / 2, font.GetHeight() );
					e.Graph.DrawString( str, Color.Black, rect, BorderSide.None );
				}
				// The right column prints the raw address field, not CombineAddress. It is drawn
				// only when that field is non-blank, and it sits under the name row if that row
				// was drawn, or at top if it was not.
				if ( !string.IsNullOrWhiteSpace( ReportHeader.print_location_address ? ReportHeader.location.address.address : ReportHeader.BasicSetup.print_address ) )
				{
					str = ReportHeader.print_location_address ? ReportHeader.location.address.address : ReportHeader.BasicSetup.print_address;
					e.Graph.StringFormat = BrickStringFormat.Create( TextAlignment.TopRight, true );
					e.Graph.Font = new Font( "Tahoma", 8, FontStyle.Regular );
					size = e.Graph.MeasureString( str, ABConvert.ToInt32( w / 2 ), e.Graph.StringFormat.Value );
					rect = new RectangleF( w / 2, rect.Bottom, w / 2, size.Height + 1 );
					e.Graph.DrawString( str, Color.Black, rect, BorderSide.None );
				}
			}
			else
			{
				// For this report type the tax number is added after the name, so a name "Main"
				// with GST "123" prints "Main - 123". Without location printing, print_name is
				// used when non-blank and company_name otherwise.
				if ( ReportHeader.view.report_type == AbMenuMaster.AB_MENU_MASTER__ACCESS_ELEMENT )
				{
					str = ReportHeader.print_location_name ? ReportHeader.location.name + " - " + ReportHeader.location.gst_no : ( !string.IsNullOrWhiteSpace( ReportHeader.BasicSetup.print_name ) ? ReportHeader.BasicSetup.print_name : ReportHeader.BasicSetup.company_name ) + " - " + ReportHeader.BasicSetup.vat_gst_no;
				}
				else
				{
					str = ReportHeader.print_location_name ? ReportHeader.location.name : !string.IsNullOrWhiteSpace( ReportHeader.BasicSetup.print_name ) ? ReportHeader.BasicSetup.print_name : ReportHeader.BasicSetup.company_name;
				}
				e.Graph.StringFormat = new BrickStringFormat( StringAlignment.Near );
				e.Graph.Font = font;
				rect = new RectangleF( 0, rect.Bottom, w, font.GetHeight() );
				e.Graph.DrawString( str, Color.Black, rect, BorderSide.None );

				// When the chosen address is blank, the fallback is always the company setup's
				// combined address, even if print_location_address is true.
				str = ReportHeader.print_location_address ? ReportHeader.location.address.address : ReportHeader.BasicSetup.print_address;
				if ( string.IsNullOrWhiteSpace( str ) )
				{
					str = CombineAddress( ReportHeader.BasicSetup.address );
				}
				e.Graph.StringFormat = BrickStringFormat.Create( TextAlignment.TopLeft, true );
				e.Graph.Font = new Font( "Tahoma", 8, FontStyle.Regular );
				SizeF size = e.Graph.MeasureString( str, ABConvert.ToInt32( w ), e.Graph.StringFormat.Value );
				rect = new RectangleF( 0, rect.Bottom, w, size.Height + 1 );
				e.Graph.DrawString( str, Color.Black, rect, BorderSide.None );
			}
		}

		/// <summary>
		/// Blank city, state and pin are skipped, and address.address always comes first. With
		/// state present the pin joins the state line: "12 Road", "X", "S", "500" gives "12
		/// Road⏎X⏎S - 500". With no state it gives "12 Road⏎X⏎500".
		/// </summary>
		private static string CombineAddress( ABAddressInfo address )
		{
			string str = address.address;
			if ( !string.IsNullOrWhiteSpace( address.city_name ) )
			{
				str = str + Environment.NewLine + address.city_name;
			}
			if ( !string.IsNullOrWhiteSpace( address.state_name ) )
			{
				str = str + Environment.NewLine + address.state_name;
			}
			if ( !string.IsNullOrWhiteSpace( address.pin ) )
			{
				if ( !string.IsNullOrWhiteSpace( address.state_name ) )
					str = str + " - " + address.pin;
				else
					str = str + Environment.NewLine + address.pin;
			}
			return str;
		}

		/// <summary>
		/// Replaces the shared pvDetail with a new pivot grid. Only row headers are shown. The form
		/// is widened to 1000, and the grid fills it once added.
		/// </summary>
		private static void ConfigurePivotControl( Form form )
		{
			pvDetail = new PivotGridControl();
			( ( System.ComponentModel.ISupportInitialize ) ( pvDetail ) ).BeginInit();
			pvDetail.Name = "pivotGrid";
			pvDetail.OptionsView.ShowColumnHeaders = false;
			pvDetail.OptionsView.ShowDataHeaders = false;
			pvDetail.OptionsView.ShowRowHeaders = true;
			pvDetail.OptionsView.ShowFilterHeaders = false;
			pvDetail.OptionsView.HeaderFilterButtonShowMode = DevExpress.XtraEditors.Controls.FilterButtonShowMode.Button;
			pvDetail.OptionsMenu.EnableHeaderAreaMenu = true;
			( ( System.ComponentModel.ISupportInitialize ) ( pvDetail ) ).EndInit();
			form.Width = 1000;
			form.Controls.Add( pvDetail );
			pvDetail.Dock = System.Windows.Forms.DockStyle.Fill;
		}

		/// <summary>
		/// Replaces the shared gvDetail and bandedGridView with a fresh grid whose main view is a
		/// banded view with one band. Because the handlers are attached to the new view each time,
		/// events from older views no longer reach the static fields.
		/// </summary>
		private static void ConfigureGridControl( Form form, bool allow_merge )
		{
			gvDetail = new GridControl();
			bandedGridView = new BandedGridView();
			GridBand gridBand1 = new GridBand();
			( ( System.ComponentModel.ISupportInitialize ) ( gvDetail ) ).BeginInit();
			( ( System.ComponentModel.ISupportInitialize ) ( bandedGridView ) ).BeginInit();
			gvDetail.MainView = bandedGridView;
			gvDetail.Name = "gvDetail";
			gvDetail.ViewCollection.AddRange( new DevExpress.XtraGrid.Views.Base.BaseView[] {
                bandedGridView} );
			bandedGridView.Bands.AddRange( new GridBand[] {
                gridBand1} );
			bandedGridView.GridControl = gvDetail;
			bandedGridView.Name = "bandedGridView1";
			gridBand1.Caption = "gridBand1";
			gridBand1.Name = "gridBand1";
			gridBand1.VisibleIndex = 0;
			( ( System.ComponentModel.ISupportInitialize ) ( gvDetail ) ).EndInit();
			( ( System.ComponentModel.ISupportInitialize ) ( bandedGridView ) ).EndInit();
			// Cell merging is only enabled here. Which cells actually merge is decided by
			// BandedGridView_CellMerge.
			bandedGridView.OptionsView.AllowCellMerge = allow_merge;
			// The print appearances copy the grid's own font family and size, and UsePrintStyles
			// below makes printing use them.
			bandedGridView.AppearancePrint.HeaderPanel.Font = new System.Drawing.Font( gvDetail.Font.Name, gvDetail.Font.Size );
			bandedGridView.AppearancePrint.HeaderPanel.Options.UseFont = true;
			bandedGridView.AppearancePrint.GroupRow.Font = new System.Drawing.Font( gvDetail.Font.Name, gvDetail.Font.Size );
			bandedGridView.AppearancePrint.GroupRow.Options.UseFont = true;
			bandedGridView.AppearancePrint.Row.Font = new System.Drawing.Font( gvDetail.Font.Name, gvDetail.Font.Size );
			bandedGridView.AppearancePrint.Row.Options.UseFont = true;
			bandedGridView.AppearancePrint.GroupFooter.Font = new System.Drawing.Font( gvDetail.Font.Name, gvDetail.Font.Size );
			bandedGridView.AppearancePrint.GroupFooter.Options.UseFont = true;
			bandedGridView.AppearancePrint.FooterPanel.Font = new System.Drawing.Font( gvDetail.Font.Name, gvDetail.Font.Size );
			bandedGridView.AppearancePrint.FooterPanel.Options.UseFont = true;
			bandedGridView.OptionsPrint.UsePrintStyles = true;
			bandedGridView.OptionsBehavior.Editable = false;
			bandedGridView.OptionsBehavior.AutoExpandAllGroups = true;
			bandedGridView.LevelIndent = 0;
			// Auto width is off for both print and view, so columns keep their set widths instead
			// of being squeezed to fit the page.
			bandedGridView.OptionsPrint.AutoWidth = false;
			bandedGridView.OptionsView.ColumnAutoWidth = false;
			bandedGridView.OptionsView.RowAutoHeight = true;
			bandedGridView.CellMerge += new DevExpress.XtraGrid.Views.Grid.CellMergeEventHandler( BandedGridView_CellMerge );
			bandedGridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler( BandedGridView_CustomColumnDisplayText );
			bandedGridView.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler( BandedGridView_CustomSummaryCalculate );
			bandedGridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler( BandedGridView_RowCellStyle );
			form.Controls.Add( gvDetail );
			gvDetail.Dock = System.Windows.Forms.DockStyle.Fill;
		}

		/// <summary>
		/// Rows with no DataRow and calls made before a ReportHeader is set are left unstyled. When
		/// report_type is 0 the handler removes itself from the current bandedGridView, so later
		/// cells skip this work for that view.
		/// </summary>
		private static void BandedGridView_RowCellStyle( object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e )
		{
			DataRow dataRow = bandedGridView.GetDataRow( e.RowHandle );
			if ( dataRow == null )
				return;
			if ( ReportHeader == null )
				return;
			var report_type = ReportHeader.view.report_type;
			if ( report_type == 0 )
			{
				bandedGridView.RowCellStyle -= BandedGridView_RowCellStyle;
				return;
			}
			AbGeneralFunction.ApplyRowType( dataRow, report_type, e );
		}

		private static void BandedGridView_CustomColumnDisplayText( object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e )
		{
			AbGeneralFunction.Report_GridView_CustomColumnDisplayText( sender, e );
		}

		private static void BandedGridView_CellMerge( object sender, DevExpress.XtraGrid.Views.Grid.CellMergeEventArgs e )
		{
			AbGeneralFunction.Report_GridView_CellMerge( sender, e );
		}

		/// <summary>
		/// Summaries are computed per report type. With no header the event is left unhandled.
		/// </summary>
		private static void BandedGridView_CustomSummaryCalculate( object sender, DevExpress.Data.CustomSummaryEventArgs e )
		{
			if ( ReportHeader == null )
				return;
			AbGeneralFunction.Report_GridView_CustomSummaryCalculate( ReportHeader.view.report_type, sender, e );
		}

		/// <summary>
		/// Emits three elements named node_prefix plus each suffix, each on its own line with the
		/// indent space. Their values are the row's taxable, tax_amount and adjustment as doubles.
		/// For example, prefix "Box1" with suffix "a" and taxable 100 gives
		/// "&lt;Box1a&gt;100&lt;/Box1a&gt;".
		/// </summary>
		private static string GetVatReturnNode( string space, string node_prefix, string node_suffix1, string node_suffix2, string node_suffix3, DataRow dr )
		{
			string str = string.Empty;
			string name = node_prefix + node_suffix1;
			str += space + "<" + name + ">" + ABConvert.ToDouble( dr[ "taxable" ] ) + "</" + name + ">" + Environment.NewLine;

			name = node_prefix + node_suffix2;
			str += space + "<" + name + ">" + ABConvert.ToDouble( dr[ "tax_amount" ] ) + "</" + name + ">" + Environment.NewLine;

			name = node_prefix + node_suffix3;
			str += space + "<" + name + ">" + ABConvert.ToDouble( dr[ "adjustment" ] ) + "</" + name + ">" + Environment.NewLine;
			return str;
		}

		/// <summary>
		/// The result starts as an ERROR object and is returned unchanged if the extended request
		/// data cannot be read. Only the end of the method turns it into OK.
		/// </summary>
		internal static ABServiceRetObject DownloadFTAVATAuditFile( string from_date, string to_date )
		{
			ABServiceRetObject retValue = new ABServiceRetObject( APIReturnCode.ERROR, "Error" );
			APIExtendedData extendedInfo = APIExtendedData.GetExtendedData( retValue );
			if ( extendedInfo == null )
				return retValue;
			string errString = string.Empty;
			AbICompanyBasicInformation basicInformation = ServerStatic.GetCompanyBasicSetup( extendedInfo );
			AbICompanyGeneralSetup generalSetup = ServerStatic.GetCompanyGeneralSetup( extendedInfo );
			string retNode = string.Empty;

			retNode += "<FTA_VAT_Audit>" + Environment.NewLine;

			retNode += "<CompInfo>" + Environment.NewLine;
			// Field values are XML-escaped before concatenation, so characters such as '&' or '<'
			// keep the XML well formed.
			retNode += "     <TaxablePersonNameEn>" + System.Security.SecurityElement.Escape( basicInformation.company_name ) + "</TaxablePersonNameEn>" + Environment.NewLine;
			retNode += "     <TaxablePersonNameAr>" + System.Security.SecurityElement.Escape( basicInformation.print_name ) + "</TaxablePersonNameAr>" + Environment.NewLine;
			retNode += "     <TRN>" + System.Security.SecurityElement.Escape( basicInformation.vat_gst_no ) + "</TRN>" + Environment.NewLine;
			retNode += "     <TaxAgencyName>" + System.Security.SecurityElement.Escape( basicInformation.pan ) + "</TaxAgencyName>" + Environment.NewLine;
			retNode += "     <TAN>" + System.Security.SecurityElement.Escape( basicInformation.tan ) + "</TAN>" + Environment.NewLine;
			retNode += "     <TaxAgentName>" + System.Security.SecurityElement.Escape( basicInformation.esi_no ) + "</TaxAgentName>" + Environment.NewLine;
			retNode += "     <TAAN>" + System.Security.SecurityElement.Escape( basicInformation.pf_no ) + "</TAAN>" + Environment.NewLine;
			// Period dates are reparsed from the input strings and written as dd-MM-yyyy.
			retNode += "     <PeriodStart>" + ABConvert.ToDateTimeFromString( from_date ).ToString( "dd-MM-yyyy" ) + "</PeriodStart>" + Environment.NewLine;
			retNode += "     <PeriodEnd>" + ABConvert.ToDateTimeFromString( to_date ).ToString( "dd-MM-yyyy" ) + "</PeriodEnd>" + Environment.NewLine;
			retNode += "     <FAFCreationDate>" + DateTime.Now.ToString( "dd-MM-yyyy" ) + "</FAFCreationDate>" + Environment.NewLine;
			retNode += "     <ProductVersion>CalveRia Ver3.0</ProductVersion>" + Environment.NewLine;
			retNode += "     <FAFVersion>FAFv1.0.0</FAFVersion>" + Environment.NewLine;
			retNode += "</CompInfo>" + Environment.NewLine;

			double totalPurchase = 0;
			double totalVAT = 0;
			string curr = generalSetup.base_currency_code;
			// The same four parameters (enterprise, company, from date, to date) are reused for
			// all three queries.
			QueryParamML[] queryParams = new QueryParamML[ 4 ] { new QueryParamML( ParamTypeML.Guid, extendedInfo.enterprise_id, 0 ), new QueryParamML( ParamTypeML.Guid, extendedInfo.company_id, 0 ), new QueryParamML( ParamTypeML.Date, from_date, 0 ), new QueryParamML( ParamTypeML.Date, to_date, 0 ) };
			string cmdText = string.Empty;
			// Each section is added only when its query returns data. Renaming the DataSet and
			// table makes WriteXml emit a PurcData root with one Detail element per row.
			DataSet ds = DataAccess.GetData( extendedInfo, DatabaseType.Online, DataAccess.GetQuerySubType.GetFTAAudit_Purchase, out cmdText, queryParams );
			if ( !ABConvert.IsEmptyDataSet( ds ) )
			{
				ds.DataSetName = "PurcData";
				ds.Tables[ 0 ].TableName = "Detail";
				// Totals are column sums across every returned row.
				totalPurchase = ABConvert.ToDouble( ds.Tables[ 0 ].Compute( "SUM(PurchaseValueAED)", "" ) );
				totalVAT = ABConvert.ToDouble( ds.Tables[ 0 ].Compute( "SUM(VATValueAED)", "" ) );
				StringWriter sw = new StringWriter();
				ds.WriteXml( sw );
				retNode += sw.ToString();
				// The total element names include the base currency code, so currency "AED" gives
				// "<PurchaseTotalAED>".
				retNode += "<PurchaseTotal" + curr + ">" + totalPurchase + "</PurchaseTotal" + curr + ">" + Environment.NewLine;
				retNode += "<VATTotal" + curr + ">" + totalVAT + "</VATTotal" + curr + ">" + Environment.NewLine;
				retNode += "<TransactionCountTotal>" + ds.Tables[ 0 ].Rows.Count + "</TransactionCountTotal>" + Environment.NewLine;
			}

			// totalPurchase and totalVAT are reused here to hold the supply totals.
			ds = DataAccess.GetData( extendedInfo, DatabaseType.Online, DataAccess.GetQuerySubType.GetFTAAudit_Supply, out cmdText, queryParams );
			if ( !ABConvert.IsEmptyDataSet( ds ) )
			{
				foreach ( DataRow dr in ds.Tables[0].Rows )
				{
					// Each row's country value is replaced by the name from the country lookup
					// before it is written to XML.
					dr[ "Country" ] = FABUtilityService.GetCountryInfo( ABConvert.ToString( dr[ "Country" ] ) ).name;
				}

				ds.DataSetName = "SuppData";
				ds.Tables[ 0 ].TableName = "Detail";
				totalPurchase = ABConvert.ToDouble( ds.Tables[ 0 ].Compute( "SUM(SupplyValueAED)", "" ) );
				totalVAT = ABConvert.ToDouble( ds.Tables[ 0 ].Compute( "SUM(VATValueAED)", "" ) );
				StringWriter sw = new StringWriter();
				ds.WriteXml( sw );
				retNode += sw.ToString();
				retNode += "<SupplyTotal" + curr + ">" + totalPurchase + "</SupplyTotal" + curr + ">" + Environment.NewLine;
				retNode += "<VATTotal" + curr + ">" + totalVAT + "</VATTotal" + curr + ">" + Environment.NewLine;
				retNode += "<TransactionCountTotal>" + ds.Tables[ 0 ].Rows.Count + "</TransactionCountTotal>" + Environment.NewLine;
			}

			ds = DataAccess.GetData( extendedInfo, DatabaseType.Online, DataAccess.GetQuerySubType.GetFTAAudit_GL, out cmdText, queryParams );
			FABUtilityService.UpdateMenuString( extendedInfo, ds.Tables[ 0 ], "SourceType", "vtype" );
			if ( !ABConvert.IsEmptyDataSet( ds ) )
			{
				ds.DataSetName = "GLData";
				ds.Tables[ 0 ].TableName = "Detail";
				// The debit and credit sums let the GL section show whether it balances. The
				// currency is written as its own element instead of being part of the tag names.
				double debit = ABConvert.ToDouble( ds.Tables[ 0 ].Compute( "SUM(Debit)", "" ) );
				double credit = ABConvert.ToDouble( ds.Tables[ 0 ].Compute( "SUM(Credit)", "" ) );
				StringWriter sw = new StringWriter();
				ds.WriteXml( sw );
				retNode += sw.ToString();
				retNode += "<TotalDebit>" + debit + "</TotalDebit>" + Environment.NewLine;
				retNode += "<TotalCredit>" + credit + "</TotalCredit>" + Environment.NewLine;
				retNode += "<TransactionCountTotal>" + ds.Tables[ 0 ].Rows.Count + "</TransactionCountTotal>" + Environment.NewLine;
				retNode += "<GLTCurrency>" + curr + "</GLTCurrency>" + Environment.NewLine;
			}

			retNode += "</FTA_VAT_Audit>" + Environment.NewLine;
			// errString is never filled in, so the message stays empty on success.
			retValue.Message = errString;
			string fileName = string.Empty;
			DateTime dt = ABConvert.ToDateTimeFromString( from_date );
			// The name is the start and end dates, each written as year plus two-digit month and
			// day, followed by the suffix. For example, month 3 and day 7 become "03" and "07".
			fileName += dt.Year + dt.Month.ToString( "D2" ) + dt.Day.ToString( "D2" ) + "_";
			dt = ABConvert.ToDateTimeFromString( to_date );
			fileName += dt.Year + dt.Month.ToString( "D2" ) + dt.Day.ToString( "D2" ) + "_";
			fileName += "FTA_VAT_Audit.xml";
			// IDValue carries the file name, and JsonDataTable carries the XML text.
			retValue.IDValue = fileName;
			retValue.JsonDataTable = retNode;
			return AbGeneralFunction.ReturnOK( retValue );
		}
	}
}
