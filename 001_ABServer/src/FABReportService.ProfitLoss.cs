/*
 * Provides GST and profit-and-loss reporting helpers that build SQL filter fragments, collect
 * several report tables into one set, and spread a profit-and-loss report across months, locations
 * or projects. The multi-column reports call GetReportData once for the base rows, then again for
 * each month, location or project. Each extra call rewrites fields on the shared filter_data
 * object, and each result's Closing value is copied into a numbered Closing_N column, matched by
 * voucher_id. Every report result is read from objDataTable in offline mode and from the
 * JsonDataTable string otherwise. The same switch on offlineparameters.offlinemode decides how the
 * finished table is handed back. The SQL fragments returned here are plain strings that callers
 * append to larger queries.
 */
using ABGeneral;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ABServer
{
    internal static partial class FABReportService
    {
        #region GST Related Methods

        /// <summary>
        /// Returns the invoice value threshold for the large B2C category, chosen by comparing the
        /// as-on date with one fixed cutoff.
        /// </summary>
        internal static double GetB2CLarge(DateTime dtAsOn)
        {
            // The comparison is inclusive and starts at midnight, so the cutoff day itself already
            // gets the lower threshold of 100000; any moment before it gets 250000.
            if (dtAsOn >= new DateTime(2024, 8, 1, 0, 0, 0))
            {
                return 100000;                              // Effective 01-08-2024
            }
            else
            {
                return 250000;                              // Till 31-07-2024
            }
        }

        #endregion

        #region Amazon

        /// <summary>
        /// Returns a comma-separated, single-quoted list of the distinct party ids on tax or cheque
        /// invoices whose ref_vno appears as an Invoice_Number in amazon_report_data for the given
        /// vendor type. The list is meant to be placed inside an SQL IN (...) clause.
        /// </summary>
        internal static string GetMarketPlaceParty(APIExtendedData apiData, AbECommerceVendorType vendor_type)
        {
            string strMsg = "";
            // The Query carries two forms of the same statement: one uses ifnull, the other uses
            // string concatenation with & and val() for the null handling. The "id is not null"
            // condition turns the left outer join into an inner join, and a missing vendor_type
            // counts as 0.
            System.Data.DataSet dsData = FABDataService.GetMisc(
                                            apiData,
                                            new Query("select distinct inv.party_id " +
                                                            " from tr_invoice inv " +
                                                            " left outer join amazon_report_data on amazon_report_data.Invoice_Number = inv.ref_vno " +
                                                            " where inv.enterprise_id = '" + apiData.enterprise_id + "' and inv.company_id = '" + apiData.company_id + "'" +
                                                                " and inv.vtype in (" + AbMenuMaster.Invoice_Tax.GetHashCode() + ", " + AbMenuMaster.Invoice_Cheque.GetHashCode() + ") " +
                                                                " and ifnull(amazon_report_data.Invoice_Number, '') <> '' " +
                                                                " and amazon_report_data.id is not null" +
                                                                " and ifnull(amazon_report_data.vendor_type, 0) = " + vendor_type.GetHashCode()
                                                   , "select distinct inv.party_id " +
                                                            " from tr_invoice inv " +
                                                            " left outer join amazon_report_data on amazon_report_data.Invoice_Number = inv.ref_vno " +
                                                            " where inv.enterprise_id = '" + apiData.enterprise_id + "' and inv.company_id = '" + apiData.company_id + "'" +
                                                                " and inv.vtype in (" + AbMenuMaster.Invoice_Tax.GetHashCode() + ", " + AbMenuMaster.Invoice_Cheque.GetHashCode() + ") " +
                                                                " and (amazon_report_data.Invoice_Number & '') <> '' " +
                                                                " and amazon_report_data.id is not null" +
                                                                " and val(amazon_report_data.vendor_type & '') = " + vendor_type.GetHashCode()),
                                            DatabaseType.Online,
                                            out strMsg, true);

            // When no data set comes back, the empty GUID is returned in quotes so the caller's IN
            // list still has one element and stays valid SQL.
            if (AbValidateData.IsNotValidDataSet(dsData))
            {
                return "'" + Guid.Empty + "'";
            }
            else
            {
                string strParty = "";
                foreach (DataRow drRow in dsData.Tables[0].Rows)
                {
                    // Each id is quoted and followed by a comma, so two rows build
                    // "'<id1>','<id2>',". The trailing comma is removed below.
                    strParty = strParty + "'" + drRow["party_id"].ToGuid() + "',";
                }
                strParty = strParty.TrimEnd(',');
                return strParty;
            }
        }

        #endregion
        #region GSTR2

        /// <summary>
        /// Runs seven GSTR2 report queries with the same filter and puts each result into one
        /// DataSet under a fixed table name. These are B2BInvoice, CreditDebitNotes, HSN, NilRated,
        /// ReverseChargeInput, TaxRegister and Import, in that order.
        /// </summary>
        internal static DataSet GetGSTR2_ExcelData(APIExtendedData apiData, AbIReportFilter filter_data)
        {
            //Getting data from all the required report

            DataTable objTable = null;
            DataSet objDataSet = new DataSet();

            // The return code of GetReportData is not checked here. Only a null table keeps a
            // section out of the set, so a failed section is simply absent from the result.
            ABServiceRetObject objServiceDetails = FABReportService.GetReportData(apiData, AbMenuMaster.GSTR2_ExcelDownload_B2BInvoice.GetHashCode(), filter_data);
            // Offline mode hands back a DataTable object directly, while online mode sends JSON
            // that has to be rebuilt into a table. The same branch repeats for every section
            // below.
            if (offlineparameters.offlinemode)
            {
                objTable = objServiceDetails.objDataTable;
            }
            else
            {
                objTable = objServiceDetails.JsonDataTable.JsonToDataTable();
            }
            if (objTable != null)
            {
                objTable.TableName = "B2BInvoice";
                // A copy is added because a DataTable can belong to only one DataSet, and adding
                // the table itself would throw if it were already owned elsewhere.
                objDataSet.Tables.Add(objTable.Copy());
            }
            objServiceDetails = FABReportService.GetReportData(apiData, AbMenuMaster.GSTR2_ExcelDownload_CreditDebitNotes.GetHashCode(), filter_data);
            if (offlineparameters.offlinemode)
            {
                objTable = objServiceDetails.objDataTable;
            }
            else
            {
                objTable = objServiceDetails.JsonDataTable.JsonToDataTable();
            }
            if (objTable != null)
            {
                objTable.TableName = "CreditDebitNotes";
                objDataSet.Tables.Add(objTable.Copy());
            }
            objServiceDetails = FABReportService.GetReportData(apiData, AbMenuMaster.GSTR2_ExcelDownload_HSN.GetHashCode(), filter_data);
            if (offlineparameters.offlinemode)
            {
                objTable = objServiceDetails.objDataTable;
            }
            else
            {
                objTable = objServiceDetails.JsonDataTable.JsonToDataTable();
            }
            if (objTable != null)
            {
                objTable.TableName = "HSN";
                objDataSet.Tables.Add(objTable.Copy());
            }
            objServiceDetails = FABReportService.GetReportData(apiData, AbMenuMaster.GSTR2_ExcelDownload_NilRated.GetHashCode(), filter_data);
            if (offlineparameters.offlinemode)
            {
                objTable = objServiceDetails.objDataTable;
            }
            else
            {
                objTable = objServiceDetails.JsonDataTable.JsonToDataTable();
            }
            if (objTable != null)
            {
                objTable.TableName = "NilRated";
                objDataSet.Tables.Add(objTable.Copy());
            }
            objServiceDetails = FABReportService.GetReportData(apiData, AbMenuMaster.GSTR2_ExcelDownload_ReverseChargeInput.GetHashCode(), filter_data);
            if (offlineparameters.offlinemode)
            {
                objTable = objServiceDetails.objDataTable;
            }
            else
            {
                objTable = objServiceDetails.JsonDataTable.JsonToDataTable();
            }
            if (objTable != null)
            {
                objTable.TableName = "ReverseChargeInput";
                objDataSet.Tables.Add(objTable.Copy());
            }
            objServiceDetails = FABReportService.GetReportData(apiData, AbMenuMaster.GSTR2_ExcelDownload_TaxRegister.GetHashCode(), filter_data);
            if (offlineparameters.offlinemode)
            {
                objTable = objServiceDetails.objDataTable;
            }
            else
            {
                objTable = objServiceDetails.JsonDataTable.JsonToDataTable();
            }
            if (objTable != null)
            {
                objTable.TableName = "TaxRegister";
                objDataSet.Tables.Add(objTable.Copy());
            }
            objServiceDetails = FABReportService.GetReportData(apiData, AbMenuMaster.GSTR2_ExcelDownload_ImportInvoice.GetHashCode(), filter_data);
            if (offlineparameters.offlinemode)
            {
                objTable = objServiceDetails.objDataTable;
            }
            else
            {
                objTable = objServiceDetails.JsonDataTable.JsonToDataTable();
            }
            if (objTable != null)
            {
                objTable.TableName = "Import";
                objDataSet.Tables.Add(objTable.Copy());
            }
            // The set holds only the sections that produced a table. Consumers should look tables
            // up by name, not by position.
            return objDataSet;
        }

        /// <summary>
        /// Builds the GSTR2 Excel output by collecting the section tables and passing them, with
        /// the GSTIN and the month and year of the period end, to the Excel generator.
        /// </summary>
        internal static ABServiceRetObject GetGSTR2_ExcelDetail(APIExtendedData apiData, string GSTN, string filename, AbIReportFilter filter_data)
        {
            var objData = FABReportService.GetGSTR2_ExcelData(apiData, filter_data);
            // Only period_to decides the return period. For example, a period ending on the last
            // day of March gives month 3 and that date's year, whatever period_from holds.
            DateTime dtDate = filter_data.period_to.value.ToDateTimeFromString();
            int intMonth = dtDate.Month;
            int intYear = dtDate.Year;
            ABServiceRetObject objAPIRetObj = ABExpressGSTIntegration.GenerateGSTR2ExcelFile(GSTN, intMonth, intYear, objData, false);
            return objAPIRetObj;
        }

        /// <summary>
        /// Guards the location-heavy reports (month-wise, location-wise and project-wise P&amp;L,
        /// inventory valuation, location-wise stock summary) against more than intMaxLocation
        /// locations. Every other report type passes straight through with OK.
        /// </summary>
        private static ABServiceRetObject ValidateLocationCount(APIExtendedData apiData, AbMenuMaster ReportType,string location_ids)
        {
            // The limit is checked with a strict greater-than: 50 locations pass and 51 are
            // rejected.
            int intMaxLocation = 50;
            switch (ReportType)
            {
                case AbMenuMaster.ProfitLossStatement_MonthWise:
                case AbMenuMaster.ProfitLossStatement_LocationWise:
                case AbMenuMaster.ProfitLossStatement_ProjectWise:
                case AbMenuMaster.Stock_Inventory_Valuation:
                case AbMenuMaster.Stock_Summary_LocationWise:
                    {
                        if (!string.IsNullOrWhiteSpace(location_ids))
                        {
                            // The selection is a comma-separated id string, so the count is the
                            // number of parts: "a,b,c" counts as 3. A trailing comma would add one
                            // empty part to the count.
                            if (location_ids.Split(',').Length > intMaxLocation)
                            {
                                return new ABServiceRetObject(APIReturnCode.Error, "Cannot select more than 15 locations");
                            }
                        }
                        else
                        {
                            string strM = "";
                            // With no explicit selection, all company locations count, minus those
                            // listed in con_user_permission_data_skip for this user as hidden
                            // location rights.
                            DataSet objData = FABDataService.GetMisc(apiData,
                                                                    "select count(*) as cnt " +
                                                                    " from mst_location " +
                                                                    " where enterprise_id = '" + apiData.enterprise_id + "' " +
                                                                    " and company_id = '" + apiData.company_id + "'" +
                                                                    " and id not in (select master_id from con_user_permission_data_skip where company_id = '" + apiData.company_id + "' and type = " + AbDataAccessRight.Location.GetHashCode() + " and user_id = '" + apiData.user_id + "') ",
                                                                    DatabaseType.Online,
                                                                    out strM, true);
                            // If the count query returns no valid data set, the check is skipped
                            // and OK is returned.
                            if (!AbValidateData.IsNotValidDataSet(objData))
                            {
                                if (ABConvert.ToInt32(objData.Tables[0].Rows[0]["cnt"]) > intMaxLocation)
                                {
                                    return new ABServiceRetObject(APIReturnCode.Error, "Cannot select more than 15 locations");
                                }
                            }
                        }
                        break;
                    }
            }
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Builds a month-by-month P&amp;L: it calls the account-level P&amp;L once per calendar
        /// month between dtFrom and dtTo and puts each month's closing in a Closing_&lt;month
        /// number&gt; column, then adds a row total. It overwrites period_from, period_to and
        /// skip_zero on the caller's filter_data.
        /// </summary>
        private static ABServiceRetObject GetProfitLossStatementMonthWise(APIExtendedData apiData
                                                                , DateTime dtFrom, DateTime dtTo
                                                                , AbIReportFilter filter_data, Boolean ForDashBoard = false)
        {
            ABServiceRetObject objAPIRetObj = new ABServiceRetObject(APIReturnCode.Error, "Error");    // By Default it is Error

            DateTime dtIterate = dtFrom;
            DataTable dtReturn = null;

            // The caller's skip-zero choice is read before the loop, because the loop forces
            // skip_zero to "0". The choice is applied once, at the end, across all months.
            bool skipzero = ABConvert.ToBool(filter_data.skip_zero.value);
            while (dtIterate <= dtTo)
            {
                // Each window runs from dtIterate to that month's end. For dtFrom on the 15th of
                // April, the first window covers the 15th to the 30th, and the next window starts
                // on the 1st of May.
                DateTime dtLocalTo = ABConvert.ToMonthEndDate(dtIterate);

                filter_data.period_from.value = ABConvert.ToDateTimeString(dtIterate);
                filter_data.period_to.value = ABConvert.ToDateTimeString(dtLocalTo);

                // Zero rows are kept in every monthly call, so an account that is zero in one
                // month still has a row to match against in the other months.
                filter_data.skip_zero.value = "0";
                var objData = FABReportService.GetReportData(apiData, AbMenuMaster.ProfitLossStatement_Account.GetHashCode(), filter_data, ForDashBoard);
                if ((objData != null) && (objData.ReturnCode == APIReturnCode.OK))
                {
                    DataTable dt = null;
                    if (offlineparameters.offlinemode)
                    {
                        dt = objData.objDataTable;

                    }
                    else
                    {
                        dt = (objData.JsonDataTable).JsonToDataTable();
                    }
                    if (dt != null)
                    {
                        // The column is chosen by calendar month number, not by position in the
                        // range. A financial year from April to March fills Closing_4 to
                        // Closing_12 first, then Closing_1 to Closing_3.
                        string strTargetColumn = "Closing_" + dtIterate.Month;
                        // The first month that returns a table supplies the row set for the whole
                        // report. Its Closing_1 to Closing_12 columns must exist and are reset to
                        // 0, because that month's own value is written back into its column by the
                        // loop below.
                        if (dtReturn == null)
                        {
                            dtReturn = dt;
                            foreach (DataRow dr in dtReturn.Rows)
                            {
                                for (int intI = 1; intI <= 12; intI++)
                                {
                                    dr["Closing_" + intI] = 0;
                                }
                            }
                        }

                        // Rows are matched on voucher_id, and the first match's Closing is copied.
                        // An account that appears only in a later month's result has no row in
                        // dtReturn, so it is not shown.
                        foreach (DataRow dr in dtReturn.Rows)
                        {
                            DataRow[] arrDr = dt.Select("voucher_id = '" + dr["voucher_id"].ToString() + "'");
                            if ((arrDr != null) && (arrDr.Length > 0))
                            {
                                dr[strTargetColumn] = arrDr[0]["Closing"];
                            }
                        }
                    }
                }

                // Starting the next window the day after the month end keeps the windows adjacent
                // with no overlap.
                dtIterate = dtLocalTo.AddDays(1);
            }

            // No month returned a table, so the default Error result is returned with no data.
            if (dtReturn == null)
            {
                return objAPIRetObj;
            }

            #region Adding Total

            // The column is typed Decimal while the sum is built as a double. Each row totals all
            // twelve month columns, and months outside the range are still 0.
            dtReturn.Columns.Add("Closing_Total", typeof(System.Decimal));       // For Total
            foreach (DataRow dr in dtReturn.Rows)
            {
                double dblTotal = 0;
                for (int intI = 1; intI <= 12; intI++)
                {
                    dblTotal = dblTotal + ABConvert.ToDouble(dr["Closing_" + intI]);
                }
                dr["Closing_Total"] = dblTotal;
            }

            #endregion

            #region Removing Blank Account

            // A row is removed only when all twelve month columns are zero. Rows are first
            // collected and then removed, because removing rows inside the foreach over Rows would
            // throw.
            if (skipzero)
            {
                List<DataRow> lstDataRow = new List<DataRow>();
                foreach (DataRow dr in dtReturn.Rows)                   // Removing Blank Data
                {
                    Boolean blnOK = true;
                    for (Int32 intJ = 1; intJ <= 12; intJ++)
                    {
                        if (ABConvert.ToDouble(dr["Closing_" + intJ]) != 0)
                        {
                            blnOK = false;
                            break;
                        }
                    }
                    if (blnOK)
                    {
                        lstDataRow.Add(dr);
                    }
                }

                foreach (var drRow in lstDataRow)
                {
                    dtReturn.Rows.Remove(drRow);
                }
            }

            #endregion

            // The table is handed back in the same form it arrived in: as the object in offline
            // mode, or as JSON online.
            if (offlineparameters.offlinemode)
            {
                objAPIRetObj.objDataTable = dtReturn;
            }
            else
            {

                objAPIRetObj.JsonDataTable = (dtReturn).DataTableToJSon();
            }
            return objAPIRetObj.ReturnOK();
        }

        /// <summary>
        /// Builds a location-wise P&amp;L. One overall call with the caller's filter gives the row
        /// set, then one call per selected location fills Closing_1 to Closing_10 in location-list
        /// order, and a row total is added. A pipe-separated list of the location names is returned
        /// in JsonDataTableExtn2 so the caller can label the columns.
        /// </summary>
        private static ABServiceRetObject GetProfitLossStatementLocationWise(APIExtendedData apiData
                                                                , AbIReportFilter filter_data, Boolean ForDashBoard = false)
        {
            ABServiceRetObject objAPIRetObj = new ABServiceRetObject(APIReturnCode.Error, "Error");    // By Default it is Error

            // The location list comes from the master short list. Its id and name columns drive
            // both the selection and the column headings.
            objAPIRetObj = FABDataService.GetShortList(apiData, AbMasterListType.Location, "");
            if (objAPIRetObj.ReturnCode != APIReturnCode.OK)
            {
                return objAPIRetObj;
            }

            DataTable dtLocation = null;
            if (offlineparameters.offlinemode)
            {
                dtLocation = objAPIRetObj.objDataTable;
            }
            else
            {

                dtLocation = (objAPIRetObj.JsonDataTable).JsonToDataTable();
            }

            DataTable dtReturn = null;
            // This unfiltered-by-location call decides which rows appear. Its table must already
            // carry Closing_1 to Closing_10, because those columns are reset to 0 and filled
            // below.
            ABServiceRetObject objReportData = FABReportService.GetReportData(apiData, AbMenuMaster.ProfitLossStatement_Account.GetHashCode(), filter_data, ForDashBoard);
            if (objReportData.ReturnCode != APIReturnCode.OK)
            {
                return objReportData;
            }
            if (offlineparameters.offlinemode)
            {
                dtReturn = objReportData.objDataTable;
            }
            else
            {
                dtReturn = (objReportData.JsonDataTable).JsonToDataTable();
            }

            foreach (DataRow dr in dtReturn.Rows)
            {
                for (int intI = 1; intI <= 10; intI++)
                {
                    dr["Closing_" + intI] = 0;
                }
            }
            // An empty location filter means every location in the short list is used. Otherwise a
            // location is selected when its id occurs as a substring of the stored filter string.
            string strPrvLocation = ABConvert.ToString(filter_data.location.value);
            int intCol = 1;
            string strNameCol = "";
            foreach (DataRow dr in dtLocation.Rows)
            {
                if (string.IsNullOrWhiteSpace(strPrvLocation) || (strPrvLocation.Contains(dr["id"].ToString())))
                {
                    // Names are joined with a trailing separator, so two locations give
                    // "North|South|".
                    strNameCol = strNameCol + dr["name"].ToString() + "|";
                }
            }
            foreach (DataRow dr in dtLocation.Rows)
            {
                if (string.IsNullOrWhiteSpace(strPrvLocation) || (strPrvLocation.Contains(dr["id"].ToString())))
                {
                    // The location filter is narrowed to a single id before each per-location
                    // call, which makes that call return figures for just that location.
                    filter_data.location.value = dr["id"].ToString();

                    var objData = FABReportService.GetReportData(apiData, AbMenuMaster.ProfitLossStatement_Account.GetHashCode(), filter_data, ForDashBoard);
                    if ((objData != null) && (objData.ReturnCode == APIReturnCode.OK))
                    {
                        DataTable dt = null;
                        if (offlineparameters.offlinemode)
                        {
                            dt = objData.objDataTable;
                        }
                        else
                        {
                            dt = (objData.JsonDataTable).JsonToDataTable();
                        }
                        // A column number is used up only when a location's data comes back, and
                        // at most ten columns are filled. Matched locations after the tenth are
                        // still queried, but their results are not written.
                        if ((dt != null) && (intCol <= 10))
                        {
                            string strTargetColumn = "Closing_" + intCol;
                            intCol = intCol + 1;

                            foreach (DataRow drReturn in dtReturn.Rows)
                            {
                                // As in the month-wise report, each base row takes the Closing of
                                // the first per-location row with the same voucher_id. Rows with
                                // no match keep 0.
                                DataRow[] arrDr = dt.Select("voucher_id = '" + drReturn["voucher_id"].ToString() + "'");
                                if ((arrDr != null) && (arrDr.Length > 0))
                                {
                                    drReturn[strTargetColumn] = arrDr[0]["Closing"];
                                }
                            }
                        }
                    }
                }
            }

            #region Adding Total

            // The total adds Closing_1 to Closing_10, so it covers only the locations that
            // received a column.
            dtReturn.Columns.Add("Closing_Total", typeof(System.Decimal));       // For Total
            foreach (DataRow dr in dtReturn.Rows)
            {
                double dblTotal = 0;
                for (int intI = 1; intI <= 10; intI++)
                {
                    dblTotal = dblTotal + ABConvert.ToDouble(dr["Closing_" + intI]);
                }
                dr["Closing_Total"] = dblTotal;
            }

            #endregion

            if (offlineparameters.offlinemode)
            {
                objAPIRetObj.objDataTable = dtReturn;
            }
            else
            {

                objAPIRetObj.JsonDataTable = (dtReturn).DataTableToJSon();
            }
            // The name list goes back alongside the table so a client can map Closing_1, Closing_2
            // and so on to location names in order.
            objAPIRetObj.JsonDataTableExtn2 = strNameCol;
            return objAPIRetObj.ReturnOK();
        }

        /// <summary>
        /// Builds a project-wise P&amp;L in the same way as the location-wise report. It uses the
        /// project short list and the project filter, fills up to ten Closing columns, and returns
        /// the project names in JsonDataTableExtn2.
        /// </summary>
        private static ABServiceRetObject GetProfitLossStatementProjectWise(APIExtendedData apiData
                                                                , AbIReportFilter filter_data, Boolean ForDashBoard = false)
        {
            ABServiceRetObject objAPIRetObj = new ABServiceRetObject(APIReturnCode.Error, "Error");    // By Default it is Error

            objAPIRetObj = FABDataService.GetShortList(apiData, AbMasterListType.Project, "");
            if (objAPIRetObj.ReturnCode != APIReturnCode.OK)
            {
                return objAPIRetObj;
            }

            DataTable dtProject = null;
            if (offlineparameters.offlinemode)
            {
                dtProject = objAPIRetObj.objDataTable;
            }
            else
            {

                dtProject = (objAPIRetObj.JsonDataTable).JsonToDataTable();
            }

            DataTable dtReturn = null;
            ABServiceRetObject objReportData = FABReportService.GetReportData(apiData, AbMenuMaster.ProfitLossStatement_Account.GetHashCode(), filter_data, ForDashBoard);
            if (objReportData.ReturnCode != APIReturnCode.OK)
            {
                return objReportData;
            }
            if (offlineparameters.offlinemode)
            {
                dtReturn = objReportData.objDataTable;
            }
            else
            {
                dtReturn = (objReportData.JsonDataTable).JsonToDataTable();
            }

            foreach (DataRow dr in dtReturn.Rows)
            {
                for (int intI = 1; intI <= 10; intI++)
                {
                    dr["Closing_" + intI] = 0;
                }
            }
            string strPrvProject = ABConvert.ToString(filter_data.project.value);
            int intCol = 1;
            string strNameCol = "";
            foreach (DataRow dr in dtProject.Rows)
            {
                if (string.IsNullOrWhiteSpace(strPrvProject) || (strPrvProject.Contains(dr["id"].ToString())))
                {
                    strNameCol = strNameCol + dr["name"].ToString() + "|";
                }
            }
            foreach (DataRow dr in dtProject.Rows)
            {
                if (string.IsNullOrWhiteSpace(strPrvProject) || (strPrvProject.Contains(dr["id"].ToString())))
                {
                    // The project filter is narrowed to one project id for each per-project call.
                    filter_data.project.value = dr["id"].ToString();

                    var objData = FABReportService.GetReportData(apiData, AbMenuMaster.ProfitLossStatement_Account.GetHashCode(), filter_data, ForDashBoard);
                    if ((objData != null) && (objData.ReturnCode == APIReturnCode.OK))
                    {
                        DataTable dt = null;
                        if (offlineparameters.offlinemode)
                        {
                            dt = objData.objDataTable;
                        }
                        else
                        {
                            dt = (objData.JsonDataTable).JsonToDataTable();
                        }
                        if ((dt != null) && (intCol <= 10))
                        {
                            string strTargetColumn = "Closing_" + intCol;
                            intCol = intCol + 1;

                            foreach (DataRow drReturn in dtReturn.Rows)
                            {
                                DataRow[] arrDr = dt.Select("voucher_id = '" + drReturn["voucher_id"].ToString() + "'");
                                if ((arrDr != null) && (arrDr.Length > 0))
                                {
                                    drReturn[strTargetColumn] = arrDr[0]["Closing"];
                                }
                            }
                        }
                    }
                }
            }

            // The caller's original project selection is written back, so filter_data leaves this
            // method with the same project value it came in with.
            filter_data.project.value = strPrvProject;

            #region Adding Total

            dtReturn.Columns.Add("Closing_Total", typeof(System.Decimal));       // For Total
            foreach (DataRow dr in dtReturn.Rows)
            {
                double dblTotal = 0;
                for (int intI = 1; intI <= 10; intI++)
                {
                    dblTotal = dblTotal + ABConvert.ToDouble(dr["Closing_" + intI]);
                }
                dr["Closing_Total"] = dblTotal;
            }

            #endregion

            if (offlineparameters.offlinemode)
            {
                objAPIRetObj.objDataTable = dtReturn;
            }
            else
            {

                objAPIRetObj.JsonDataTable = (dtReturn).DataTableToJSon();
            }
            objAPIRetObj.JsonDataTableExtn2 = strNameCol;
            return objAPIRetObj.ReturnOK();
        }

        /// <summary>
        /// Returns the voucher numbers that a sales-item or purchase-item report would cover under
        /// the given filter, using a predefined query. Any other report type returns OK with no
        /// data.
        /// </summary>
        internal static ABServiceRetObject GetVoucerListForFilter(APIExtendedData apiData, AbMenuMaster report_type, AbIReportFilter filter_data)
        {
            if (filter_data == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidValue, "Invalid Input : filter_data");
            }

            ABServiceRetObject objAPIRetObj = new ABServiceRetObject(APIReturnCode.Error, "Error");    // By Default it is Error

            // The filter is normalised first. The period is then widened to the start of the
            // from-day and the end of the to-day, so vouchers dated any time on the boundary days
            // are included.
            filter_data.SetDefaultAndCleanData();
            if (filter_data.period_from != null)
            {
                filter_data.period_from.value = ABConvert.ToDateTime_DayStart(filter_data.period_from.value);
            }
            if (filter_data.period_to != null)
            {
                filter_data.period_to.value = ABConvert.ToDateTime_DayEnd(filter_data.period_to.value);
            }
            string strM = String.Empty;
            DataSet ds = null;
            DataAccess.GetQuerySubType query_type = DataAccess.GetQuerySubType.None;
            // The parameters are positional. Enterprise id and company id must come first, then
            // the from date, the to date, and the replace-in-query filter text, in exactly that
            // order.
            List<QueryParamML> queryParam = new System.Collections.Generic.List<QueryParamML>
            {
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),                 //  for first paramter for 'enterprise_id'
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),                      //  for second paramter for 'company_id' 
            };
            string strAddFilter = String.Empty;
            // Only these two report types build a query. The date parameters are read here without
            // re-checking the period objects for null.
            if ((report_type == AbMenuMaster.Sales_Item) || (report_type == AbMenuMaster.Purchase_Item))
            {
                query_type = DataAccess.GetQuerySubType.Rpt_InvoiceSummary_VoucherNoList;
                queryParam.Add(new QueryParamML(ParamTypeML.DateTime, filter_data.period_from.value));                   // for third paramter for 'FromDate'
                queryParam.Add(new QueryParamML(ParamTypeML.DateTime, filter_data.period_to.value));                   // for fourth paramter for 'ToDate'
                if (report_type == AbMenuMaster.Sales_Item)
                {
                    // Sales are limited to the tax, retainer, cash, stock-transaction, challan,
                    // cheque and order invoice types, before any user-chosen voucher-type filter
                    // is appended.
                    strAddFilter = strAddFilter + " And i.vtype in (" + AbMenuMaster.Invoice_Tax.GetHashCode() + ", " + AbMenuMaster.Invoice_Retainer.GetHashCode() + ", " + AbMenuMaster.Invoice_Cash.GetHashCode() + ", "
                        + AbMenuMaster.Invoice_StockTransactions.GetHashCode() + ", " + AbMenuMaster.Invoice_Challan.GetHashCode() + ", " + AbMenuMaster.Invoice_Cheque.GetHashCode() + ", " + AbMenuMaster.Invoice_Order.GetHashCode() + ") ";
                    // Each AddFilter call gets a filter value and a template with a {0} slot for
                    // the ids, and its result is appended to the extra SQL.
                    strAddFilter += AddFilter(apiData, report_type, filter_data.vtype, " And i.vtype IN ({0})");
                }
                else if (report_type == AbMenuMaster.Purchase_Item)
                {
                    strAddFilter = strAddFilter + " And i.vtype in (" + AbMenuMaster.Purchase_Tax.GetHashCode() + ", " + AbMenuMaster.Purchase_Return.GetHashCode() + ", " + AbMenuMaster.Purchase_Cash.GetHashCode() + ", "
                        + AbMenuMaster.Purchase_Cheque.GetHashCode() + ", " + AbMenuMaster.Purchase_Retainer.GetHashCode() + ") ";
                    strAddFilter += AddFilter(apiData, report_type, filter_data.vtype, " And i.vtype IN ({0})");
                }
                // Party territory restrictions and the salesman restriction come from
                // FABDataService and are added after the base type filter.
                strAddFilter = strAddFilter + FABDataService.GetPartySkipForTerritoryFilter(apiData, "mst_party");
                strAddFilter += AddFilter(apiData, report_type, filter_data.location, " And i.branch_ID IN ({0})");
                strAddFilter += AddFilter(apiData, report_type, filter_data.party_ledger, " And mst_party.under_ledger_id IN ({0})");
                strAddFilter += AddFilter(apiData, report_type, filter_data.party, " And i.party_id IN ({0})");
                strAddFilter += AddFilter(apiData, report_type, filter_data.trans_salesman, " And i.salesman_id IN ({0})");
                strAddFilter += AddFilter(apiData, report_type, filter_data.salesman, " And mst_party.sales_executive_id IN ({0})");
                strAddFilter += AddFilter(apiData, report_type, filter_data.agent, " And i.agent_id IN ({0})");
                strAddFilter += AddFilter(apiData, report_type, filter_data.territory, " And mst_party.territory_id IN ({0})");
                strAddFilter = strAddFilter + AddFilter(apiData, report_type, filter_data.party_category, " And mst_party.party_category_id IN ({0})");
                strAddFilter = strAddFilter + AddFilter(apiData, report_type, filter_data.document_status, " And ifnull(i.document_status,0) IN ({0})");
                strAddFilter = strAddFilter + AddFilter(apiData, report_type, filter_data.approval_status, " And i.approval_status IN ({0})");
                strAddFilter = strAddFilter + FABDataService.GetSalesmanFilter(apiData, "i.salesman_id");


                // All the optional conditions reach the query as one text parameter that is
                // substituted into it.
                queryParam.Add(new QueryParamML(ParamTypeML.ReplaceInQuery, strAddFilter));                          // for fifth paramter for 'Additional Filter
            }
            else
            {
                // Other report types have no voucher list, so they return an OK result with an
                // empty message and no table.
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            if (query_type == DataAccess.GetQuerySubType.None)
            {
                return objAPIRetObj;
            }
            ds = DataAccess.GetData(apiData, DatabaseType.Online
                                            , query_type
                                            , out strM
                                            , queryParam.ToArray());
            // Any message from the data layer is treated as a failure and returned as an Error
            // carrying that text.
            if (!string.IsNullOrWhiteSpace(strM))
            {
                return new ABServiceRetObject(APIReturnCode.Error, strM);
            }
            // The schema is written even when the set is empty, but the JSON table is filled only
            // when there is data.
            objAPIRetObj.WriteDatasetSchema(ds);
            if (!ds.IsEmptyDataSet())
            {
                objAPIRetObj.JsonDataTable = ds.Tables[0].DataTableToJSon();
            }
            return objAPIRetObj.ReturnOK();
        }

        #region Gstr3B ITC filter
        /// <summary>
        /// Returns an SQL fragment that limits a GSTR-3B input-tax-credit query to one ITC
        /// category. The fragment uses the aliases B, det and mst_item, so the query it is appended
        /// to must define them.
        /// </summary>
        internal static string GetITCFilter(ABGstr3BITC itc_type)
        {
            switch (itc_type)
            {
                // Domestic tax purchases of goods across the purchase voucher types, excluding
                // job-work items.
                case (ABGstr3BITC.INVOICE_TAX):
                    return " and B.vtype in(" + AbMenuMaster.Purchase_Tax.GetHashCode() + ", " + AbMenuMaster.Purchase_Return.GetHashCode() + ", " + AbMenuMaster.Purchase_Payment.GetHashCode() + ", "
                        + AbMenuMaster.Purchase_Retainer.GetHashCode() + ", " + AbMenuMaster.Purchase_Cheque.GetHashCode() + ", " + AbMenuMaster.Purchase_Cash.GetHashCode() + ") " +
                        " and B.gst_type in (" + AbPurchaseGSTType.Tax_Purchase.GetHashCode() + ") "
                        + " and mst_item.item_mode in (" + AbItemMode.Goods.GetHashCode() + ") "
                        + " and mst_item.type <> " + AbItemType.JobWork.GetHashCode();
                // The same conditions as INVOICE_TAX, except that it keeps only job-work items, so
                // the two categories split the same purchases.
                case ABGstr3BITC.INVOICE_JOBWORK:
                    return " and B.vtype in(" + AbMenuMaster.Purchase_Tax.GetHashCode() + ", " + AbMenuMaster.Purchase_Return.GetHashCode() + ", " + AbMenuMaster.Purchase_Payment.GetHashCode() + ", "
                        + AbMenuMaster.Purchase_Retainer.GetHashCode() + ", " + AbMenuMaster.Purchase_Cheque.GetHashCode() + ", " + AbMenuMaster.Purchase_Cash.GetHashCode() + ") " +
                        " and B.gst_type in (" + AbPurchaseGSTType.Tax_Purchase.GetHashCode() + ") "
                        + " and mst_item.item_mode in (" + AbItemMode.Goods.GetHashCode() + ") "
                        + " and mst_item.type = " + AbItemType.JobWork.GetHashCode();
                // Import-of-service purchases with a non-zero tax rate whose items are not flagged
                // as GST input not applicable.
                case ABGstr3BITC.INVOICE_SERVICE:
                    return " and B.vtype in(" + AbMenuMaster.Purchase_Tax.GetHashCode() + ", " + AbMenuMaster.Purchase_Return.GetHashCode() + ", " + AbMenuMaster.Purchase_Payment.GetHashCode() + ", "
                        + AbMenuMaster.Purchase_Retainer.GetHashCode() + ", " + AbMenuMaster.Purchase_Cheque.GetHashCode() + ", " + AbMenuMaster.Purchase_Cash.GetHashCode() + ") " +
                        " and B.gst_type in (" + AbPurchaseGSTType.Import_Service.GetHashCode() + ") "
                        + " and det.tax_rate <> 0 "
                        + " and ifnull(mst_item.gst_input_not_applicable,0) = 0 ";
                // "and 1=2" is always false, so the query returns no rows for this category.
                case ABGstr3BITC.INVOICE_TAX_IMPORT_SERVICE:
                    return " and 1=2 ";
                // Goods imports, including SEZ, whose items are not flagged as GST input not
                // applicable.
                case ABGstr3BITC.INVOICE_TAX_IMPORT_GOODS:
                    return " and B.vtype in(" + AbMenuMaster.Purchase_Tax.GetHashCode() + ", " + AbMenuMaster.Purchase_Return.GetHashCode() + ", " + AbMenuMaster.Purchase_Payment.GetHashCode() + ", "
                        + AbMenuMaster.Purchase_Cheque.GetHashCode() + ", " + AbMenuMaster.Purchase_Cash.GetHashCode() + ", " + AbMenuMaster.Purchase_Retainer.GetHashCode() + ") " +
                        " and B.gst_type in (" + AbPurchaseGSTType.Import_Goods.GetHashCode() + ", " + AbPurchaseGSTType.Import_SEZ.GetHashCode() + ") "
                        + " and ifnull(mst_item.gst_input_not_applicable,0) = 0 ";
                // An empty fragment adds no restriction at all, which differs from the 1=2 cases
                // that return nothing.
                case ABGstr3BITC.INVOICE_TAX_EXPOBORT:
                    return "";
                case ABGstr3BITC.INVOICE_TAX_SEZ:
                    return "";
                // Combines domestic tax purchases with eligible imports of goods or services. The
                // OR is wrapped in parentheses so it does not escape the surrounding AND
                // conditions.
                case ABGstr3BITC.INVOICE_TAX_AND_CHEQUE:
                    return " and B.vtype in(" + AbMenuMaster.Purchase_Tax.GetHashCode() + ", " + AbMenuMaster.Purchase_Cheque.GetHashCode() + ", " + AbMenuMaster.Purchase_Return.GetHashCode() + ", " + AbMenuMaster.Purchase_Payment.GetHashCode() + ", "
                        + AbMenuMaster.Purchase_Retainer.GetHashCode() + ", " + AbMenuMaster.Purchase_Cash.GetHashCode() + ") " +
                        " and (B.gst_type = " + AbPurchaseGSTType.Tax_Purchase.GetHashCode() + " OR (B.gst_type in (" + AbPurchaseGSTType.Import_Service.GetHashCode() + ", " + AbPurchaseGSTType.Import_Goods.GetHashCode() + ") and ifnull(mst_item.gst_input_not_applicable,0) = 0)) ";
                // Another category forced to return no rows.
                case ABGstr3BITC.INVOICE_ADVANCE_PAYMENT:
                    return " and 1=2 ";
                // Imports of goods or services whose items are flagged as GST input not
                // applicable, which is the opposite of the eligible import cases above.
                case ABGstr3BITC.INVOICE_ITC_Not_applicable:
                    return " and B.vtype in(" + AbMenuMaster.Purchase_Tax.GetHashCode() + ", " + AbMenuMaster.Purchase_Return.GetHashCode() + ", " + AbMenuMaster.Purchase_Payment.GetHashCode() + ", "
                        + AbMenuMaster.Purchase_Retainer.GetHashCode() + ", " + AbMenuMaster.Purchase_Cheque.GetHashCode() + ", " + AbMenuMaster.Purchase_Cash.GetHashCode() + ") " +
                        " and B.gst_type in (" + AbPurchaseGSTType.Import_Goods.GetHashCode() + ", "
                        + AbPurchaseGSTType.Import_Service.GetHashCode() + ") "
                        + " and ifnull(mst_item.gst_input_not_applicable,0) = 1 ";
                // Any unlisted category returns an empty fragment, which leaves the query
                // unfiltered.
                default:
                    return "";
            }

        }

        #endregion



        #endregion
    }
}
