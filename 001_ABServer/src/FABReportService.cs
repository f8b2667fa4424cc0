/*
 * Holds the grid, banded view, pivot grid, form, report header and sheet-name list as static
 * fields that the class's members share.
 */
using ABGeneral;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Windows.Forms;

namespace ABServer
{
    internal static partial class FABReportService
    {
        #region Control
        /// <summary>
        /// These fields are static, so one set exists per application domain. Each stays null until
        /// something assigns it.
        /// </summary>
        internal static DevExpress.XtraGrid.GridControl gvDetail;
        internal static DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView;
        internal static DevExpress.XtraPivotGrid.PivotGridControl pvDetail;
        internal static Form form;
        /// <summary>
        /// Private, so only this class's own members can reach it.
        /// </summary>
        private static ABGeneral.ABReportHeader ReportHeader;
        internal static List<string> lstSheetName;
        #endregion
    }
}
