/*
 * Rebuilds the first table of the supplied DataSet as a fixed-layout GSTR-9A style annual report,
 * working in place and returning nothing. Existing rows are cleared, then rows are appended in a
 * fixed order, section by section. Each row carries a seq label, the current section title and up
 * to eight display columns (data1–data8). Figures come from seven DataAccess.GetData calls that
 * all share one parameter array (enterprise, company, period dates and an optional GSTIN filter
 * fragment). Any non-empty error string from a call is thrown as an exception, so rows appended
 * before that point remain in the table. Five Double accumulators carry running totals into the
 * total rows, and many rows are labels whose value columns stay empty.
 */
using ABGeneral;
using ABServer;
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ABServer
{
    internal static partial class FABReportModifyDataset
    {

        #region 10.2 : Modify Report Dataset - GSTR_9A

        /// <summary>
        /// Preconditions: ds.Tables[0] must already define the columns seq, title, data1 to data8
        /// and RowType, because every assignment below is by column name. filter_data.period_from
        /// and period_to must hold date strings that ABConvert can parse. filter_data.gstin must be
        /// non-null, since its value is read for the Basic Details row whether or not the company
        /// is multi-location.
        /// </summary>
        private static void ModifyDataset_GSTR9A(APIExtendedData apiData, DataSet ds, AbIReportFilter filter_data)
        {
            // Filled through the out parameter of each GetData call. It is checked straight after
            // every call, so a failing query stops the build at that section.
            String error_string = String.Empty;

            // Only rows are removed; the column layout is kept. The table therefore ends up
            // holding exactly the rows added below, in the order they are added, with no leftovers
            // from a previous run.
            ds.Tables[0].Rows.Clear();

            #region -- Work Data 1 -- 

            // The company general setup supplies the multi-location flag that decides whether the
            // queries below are narrowed by GSTIN.
            var ABGST = ServerStatic.GetCompanyGeneralSetup(apiData);

            String base_Currency_code = ABGST.base_currency_code;
            // Stays empty for a single-location company. The ReplaceInQuery parameter then inserts
            // nothing, and every query covers the whole company for the period.
            String gstin_filter_data = String.Empty;

            if(ABGST.is_multi_location)
            {
                 // For a multi-location company, AddFilter builds query text from the selected
                 // GSTIN filter values around the " And mst_location.gst_no IN ({0})" template.
                 // That text is inserted into each query through the ReplaceInQuery parameter, so
                 // every figure below is restricted to locations whose gst_no is in the selection.
                 gstin_filter_data = FABReportService.AddFilter(apiData, AbMenuMaster.GSTFilters, filter_data.gstin, " And mst_location.gst_no IN ({0})");

            }
            


            // Both bounds come from the filter strings. The start year is printed as the financial
            // year, and both dates appear in row 4 and are passed to every query as Date
            // parameters.
            DateTime period_from1 = ABConvert.ToDateTimeFromString(filter_data.period_from.value);
            DateTime period_to1 = ABConvert.ToDateTimeFromString(filter_data.period_to.value);

            // One array is reused unchanged for every query in this method. Each query sub type
            // receives the same five values in this order: enterprise, company, period start,
            // period end, filter fragment. Reordering the entries would change what each query
            // receives.
            QueryParamML[] queryParamMLList1 = new QueryParamML[]
            {
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Date, period_from1),
                new QueryParamML(ParamTypeML.Date, period_to1),
                new QueryParamML(ParamTypeML.ReplaceInQuery, gstin_filter_data)
            };
            #endregion
            #region -- Work Data 2 -- 
            // Reassigned by each GetData call. Every section reads only the most recent result, so
            // a section's lookups must happen before the next query replaces it.
            DataSet DS_Data = null;
            DataRow dw_data = null;
            DataRow dw_data2 = null;
            // Holds the title written into every row of the current section. It is set once at the
            // start of each section and reused for each row of that section.
            String current_section = string.Empty;
            // Receives DataTable.Select results when a row is picked by its description. It is
            // reused across lookups and checked for null and length before use.
            DataRow[] drs = null;

            // Running totals for the taxable, central, state, integrated and cess columns. They
            // are zeroed before section 4, and d_taxable is later reused as a scratch sum for the
            // Interest and Late fee rows.
            Double d_taxable = 0;
            Double d_cgst = 0;
            Double d_sgst = 0;
            Double d_igst = 0;
            Double d_cess = 0;

            #endregion
            #region -- 1 Basic Deatils -- 
            //***********************************************************
            current_section = "01.Basic Details";
            //***********************************************************
            
                DataRow newRow = ds.Tables[0].NewRow();
                // seq holds display labels, not numbers, and they need not be unique. Later rows
                // share "9" and "14", so nothing should look rows up by seq.
                newRow["seq"] = "1";
                newRow["title"] = current_section;
                // Only the year of the period start is shown. A period that starts in one year and
                // ends in the next is labelled with the start year.
                newRow["data1"] = "Financial Year: " + period_from1.Year;
                ds.Tables[0].Rows.Add(newRow);
            
                newRow = ds.Tables[0].NewRow();
                newRow["seq"] = "2";
                newRow["title"] = current_section;
                // Single quotes are stripped from the filter value before display. This row reads
                // the filter even for a single-location company, where no GSTIN filter is applied
                // to the queries.
                newRow["data1"] = "GSTIN: " + ABConvert.ToString(filter_data.gstin.value).Replace("'", "");
                ds.Tables[0].Rows.Add(newRow);
            
                newRow = ds.Tables[0].NewRow();
                newRow["seq"] = "3A";
                newRow["title"] = current_section;
                // GetCompanyBasicSetup is called separately for this row and for row 3B, and both
                // rows show its print_name.
                newRow["data1"] = "Legal Name: " + ServerStatic.GetCompanyBasicSetup(apiData).print_name;
                ds.Tables[0].Rows.Add(newRow);
            
                newRow = ds.Tables[0].NewRow();
                newRow["seq"] = "3B";
                newRow["title"] = current_section;
                newRow["data1"] = "Trade Name (if any): " + ServerStatic.GetCompanyBasicSetup(apiData).print_name;
                ds.Tables[0].Rows.Add(newRow);
            
                newRow = ds.Tables[0].NewRow();
                newRow["seq"] = "4";
                newRow["title"] = current_section;
                // Time parts are dropped through .Date and the dates are formatted dd/MM/yyyy. The
                // row shows the same period used by the queries.
                newRow["data1"] = "Period of composition scheme during the year (From " + period_from1.Date.ToString("dd/MM/yyyy") +" To " + period_to1.Date.ToString("dd/MM/yyyy") + ")";
                ds.Tables[0].Rows.Add(newRow);
            
                newRow = ds.Tables[0].NewRow();
                newRow["seq"] = "5";
                newRow["title"] = current_section;
                // Label only: no query feeds this row, so data2 to data7 stay unset.
                newRow["data1"] = "Aggregate Turnover of Previous Financial Year";
                ds.Tables[0].Rows.Add(newRow);
            #endregion
            #region -- 2 Details of outward and inward supplies declared in returns filed during the financial year -- 
            //***********************************************************
            current_section = "02.Details of outward and inward supplies declared in returns filed during the financial year";
            //***********************************************************
            newRow = ds.Tables[0].NewRow();
            // Column headings for Part II. RowType receives the HEADINGROW enum's hash code as the
            // marker that distinguishes heading rows, while ordinary rows leave RowType at the
            // column default.
            newRow["seq"] = "Pt. II";
            newRow["title"] = current_section;
            newRow["data1"] = "Description";
            newRow["data2"] = "Turnover";
            newRow["data3"] = "Rate of Tax";
            newRow["data4"] = "Central Tax";
            newRow["data5"] = "State / UT Tax";
            newRow["data6"] = "Integrated tax";
            newRow["data7"] = "Cess";
            newRow["RowType"] = AbReportRowType.HEADINGROW.GetHashCode();
            ds.Tables[0].Rows.Add(newRow);
            #endregion
            // A single query (Rpt_GSTR9A_6) serves both the 6A and 6B rows, which are picked out
            // by description. It runs before any section 3 row is created, so a failure adds no
            // partial section 3 rows.
            DS_Data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9A_6, out error_string, queryParamMLList1);
            if (!String.IsNullOrEmpty(error_string)) throw new Exception(error_string);
            #region -- 3 Details of Outward supplies on which tax is payable as declared in returns filed during the financial year -- 
            //***********************************************************
            current_section = "03.Details of Outward supplies on which tax is payable as declared in returns filed during the financial year";
            //***********************************************************
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "6A";
            newRow["title"] = current_section;
            newRow["data1"] = "Taxable";
            // If the result passes the AbValidateData check, the first row whose description
            // matches 'Taxable' is used. If no row matches, the value columns stay empty, but the
            // row is still added after this block.
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                drs = DS_Data.Tables[0].Select("description = 'Taxable'");
                if (drs != null && drs.Length > 0)
                {
                    dw_data = drs[0];
                    // Each figure is rounded to two decimals before it is stored, and the
                    // accumulator adds the stored value read back rather than the raw one. Totals
                    // therefore equal the sum of the displayed numbers. Example: raw 100.004 and
                    // 50.004 display as 100 and 50, giving a total of 150, whereas the raw sum
                    // 150.008 would round to 150.01.
                    newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["taxable"]), 2);
                    d_taxable = d_taxable + ABConvert.ToDouble(newRow["data2"]);
                    // The tax rate is shown per row but is not accumulated, and the 6C total row
                    // leaves data3 empty.
                    newRow["data3"] = Math.Round(ABConvert.ToDouble(dw_data["rate_of_tax"]), 2);
                    newRow["data4"] = Math.Round(ABConvert.ToDouble(dw_data["cgst"]), 2);
                    d_cgst = d_cgst + ABConvert.ToDouble(newRow["data4"]);
                    newRow["data5"] = Math.Round(ABConvert.ToDouble(dw_data["sgst"]), 2);
                    d_sgst = d_sgst + ABConvert.ToDouble(newRow["data5"]);
                    // Integrated tax and cess are shown as "-" here. d_igst and d_cess are not
                    // changed in this section, so the 6C total shows 0 in those columns.
                    newRow["data6"] = "-";
                    newRow["data7"] = "-";
                }
            }
            // The row is added whether or not matching data was found, which keeps the layout
            // fixed with 6A, 6B and 6C always present.
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "6B";
            newRow["title"] = current_section;
            newRow["data1"] = "Exempted, Nil-rated";
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                // Same lookup as 6A with a different description. Its rounded values add onto the
                // same accumulators, so 6C combines both rows.
                drs = DS_Data.Tables[0].Select("description = 'Exempted, Nil-rated'");
                if (drs != null && drs.Length > 0)
                {
                    dw_data = drs[0];
                    newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["taxable"]), 2);
                    d_taxable = d_taxable + ABConvert.ToDouble(newRow["data2"]);
                    newRow["data3"] = Math.Round(ABConvert.ToDouble(dw_data["rate_of_tax"]), 2);
                    newRow["data4"] = Math.Round(ABConvert.ToDouble(dw_data["cgst"]), 2);
                    d_cgst = d_cgst + ABConvert.ToDouble(newRow["data4"]);
                    newRow["data5"] = Math.Round(ABConvert.ToDouble(dw_data["sgst"]), 2);
                    d_sgst = d_sgst + ABConvert.ToDouble(newRow["data5"]);
                    newRow["data6"] = "-";
                    newRow["data7"] = "-";
                }
            }
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "6C";
            newRow["title"] = current_section;
            newRow["data1"] = "Total";
            // The total row takes the accumulators as they stand after 6A and 6B. Example: 6A
            // taxable 1000 and 6B 200.5 give 1200.5. The row is also given the heading row marker.
            newRow["data2"] = d_taxable;
            newRow["data4"] = d_cgst;
            newRow["data5"] = d_sgst;
            newRow["data6"] = d_igst;
            newRow["data7"] = d_cess;
            newRow["RowType"] = AbReportRowType.HEADINGROW.GetHashCode();
            ds.Tables[0].Rows.Add(newRow);
            #endregion
            #region -- 4 Details of inward supplies on which tax is payable on reverse charge basis (net of debit/credit notes) declared in returns filed during the financial year -- 
            //***********************************************************
            current_section = "04.Details of inward supplies on which tax is payable on reverse charge basis (net of debit/credit notes) declared in returns filed during the financial year";
            //***********************************************************
            d_taxable = 0;
            d_cgst = 0;
            d_sgst = 0;
            d_igst = 0;
            d_cess = 0;
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "7";
            newRow["title"] = current_section;
            newRow["data1"] = "Description";
            newRow["data2"] = "Taxable Value";
            // data3 is set to an empty string rather than left null, so the rate column is blank
            // throughout section 4.
            newRow["data3"] = "";
            newRow["data4"] = "Central Tax";
            newRow["data5"] = "State / UT Tax";
            newRow["data6"] = "Integrated tax";
            newRow["data7"] = "Cess";
            newRow["RowType"] = AbReportRowType.HEADINGROW.GetHashCode();
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "7A";
            newRow["title"] = current_section;
            newRow["data1"] = "Inward supplies liable to reverse charge received from registered persons";
            // Each of 7A, 7B and 7C has its own query sub type. Only the first row of each result
            // is read, so each query is expected to return one summed row for the period.
            DS_Data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9A_7A, out error_string, queryParamMLList1);
            if (!String.IsNullOrEmpty(error_string)) throw new Exception(error_string);
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                // Only Rows[0] is used, and any further rows in the result are ignored. Unlike
                // section 3, this section does no description lookup, so the query's row order
                // decides which figures appear.
                dw_data = DS_Data.Tables[0].Rows[0];
                // The same round-then-accumulate pattern as section 3. Here integrated tax and
                // cess are also filled and added to d_igst and d_cess.
                newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["taxable"]), 2);
                d_taxable = d_taxable + ABConvert.ToDouble(newRow["data2"]);
                newRow["data3"] = "";
                newRow["data4"] = Math.Round(ABConvert.ToDouble(dw_data["cgst"]), 2);
                d_cgst = d_cgst + ABConvert.ToDouble(newRow["data4"]);
                newRow["data5"] = Math.Round(ABConvert.ToDouble(dw_data["sgst"]), 2);
                d_sgst = d_sgst + ABConvert.ToDouble(newRow["data5"]);
                newRow["data6"] = Math.Round(ABConvert.ToDouble(dw_data["igst"]), 2);
                d_igst = d_igst + ABConvert.ToDouble(newRow["data6"]);
                newRow["data7"] = Math.Round(ABConvert.ToDouble(dw_data["cess"]), 2);
                d_cess = d_cess + ABConvert.ToDouble(newRow["data7"]);
            }
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "7B";
            newRow["title"] = current_section;
            newRow["data1"] = "Inward supplies liable to reverse charge received from unregistered persons";
            // The query for unregistered suppliers runs only after the 7A row has been added, so
            // an error here leaves 7A in the table.
            DS_Data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9A_7B, out error_string, queryParamMLList1);
            if (!String.IsNullOrEmpty(error_string)) throw new Exception(error_string);
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                dw_data = DS_Data.Tables[0].Rows[0];
                newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["taxable"]), 2);
                d_taxable = d_taxable + ABConvert.ToDouble(newRow["data2"]);
                newRow["data3"] = "";
                newRow["data4"] = Math.Round(ABConvert.ToDouble(dw_data["cgst"]), 2);
                d_cgst = d_cgst + ABConvert.ToDouble(newRow["data4"]);
                newRow["data5"] = Math.Round(ABConvert.ToDouble(dw_data["sgst"]), 2);
                d_sgst = d_sgst + ABConvert.ToDouble(newRow["data5"]);
                newRow["data6"] = Math.Round(ABConvert.ToDouble(dw_data["igst"]), 2);
                d_igst = d_igst + ABConvert.ToDouble(newRow["data6"]);
                newRow["data7"] = Math.Round(ABConvert.ToDouble(dw_data["cess"]), 2);
                d_cess = d_cess + ABConvert.ToDouble(newRow["data7"]);
            }
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "7C";
            newRow["title"] = current_section;
            newRow["data1"] = "Import of services";
            // The 7C query reuses the same parameter array, and its figures are added to the
            // running totals.
            DS_Data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9A_7C, out error_string, queryParamMLList1);
            if (!String.IsNullOrEmpty(error_string)) throw new Exception(error_string);
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                dw_data = DS_Data.Tables[0].Rows[0];
                newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["taxable"]), 2);
                d_taxable = d_taxable + ABConvert.ToDouble(newRow["data2"]);
                newRow["data3"] = "";
                newRow["data4"] = Math.Round(ABConvert.ToDouble(dw_data["cgst"]), 2);
                d_cgst = d_cgst + ABConvert.ToDouble(newRow["data4"]);
                newRow["data5"] = Math.Round(ABConvert.ToDouble(dw_data["sgst"]), 2);
                d_sgst = d_sgst + ABConvert.ToDouble(newRow["data5"]);
                newRow["data6"] = Math.Round(ABConvert.ToDouble(dw_data["igst"]), 2);
                d_igst = d_igst + ABConvert.ToDouble(newRow["data6"]);
                newRow["data7"] = Math.Round(ABConvert.ToDouble(dw_data["cess"]), 2);
                d_cess = d_cess + ABConvert.ToDouble(newRow["data7"]);
            }
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "7D";
            newRow["title"] = current_section;
            // The net row is built from the accumulators rather than from a query. Example: 7A
            // taxable 1000, 7B 250.5 and 7C 0 give data2 1250.5, and the tax columns are summed
            // the same way from the rounded row values.
            newRow["data1"] = "Net Tax Payable on (A), (B) and (C) above";
            newRow["data2"] = d_taxable;
            newRow["data3"] = "";
            newRow["data4"] = d_cgst;
            newRow["data5"] = d_sgst;
            newRow["data6"] = d_igst;
            newRow["data7"] = d_cess;
            // Unlike 6C, this total row gets no RowType, so it keeps the column default.
            ds.Tables[0].Rows.Add(newRow);
            #endregion    
            #region -- 5 Details of other inward supplies as declared in returns filed during the financial year -- 
            //***********************************************************
            current_section = "05.Details of other inward supplies as declared in returns filed during the financial year";
            //***********************************************************
            newRow = ds.Tables[0].NewRow();
            // Section 5 rows each use their own query and read its first result row. The
            // accumulators are not reset before this section, so they keep adding from the section
            // 4 totals.
            newRow["seq"] = "8A";
            newRow["title"] = current_section;
            newRow["data1"] = "Inward supplies from registered persons (other than 7A above)";
            // The 8A query runs with the same parameters, and an error here stops the build after
            // section 4 is complete.
            DS_Data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9A_8A, out error_string, queryParamMLList1);
            if (!String.IsNullOrEmpty(error_string)) throw new Exception(error_string);
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                dw_data = DS_Data.Tables[0].Rows[0];
                newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["taxable"]), 2);
                d_taxable = d_taxable + ABConvert.ToDouble(newRow["data2"]);
                newRow["data3"] = "";
                newRow["data4"] = Math.Round(ABConvert.ToDouble(dw_data["cgst"]), 2);
                d_cgst = d_cgst + ABConvert.ToDouble(newRow["data4"]);
                newRow["data5"] = Math.Round(ABConvert.ToDouble(dw_data["sgst"]), 2);
                d_sgst = d_sgst + ABConvert.ToDouble(newRow["data5"]);
                newRow["data6"] = Math.Round(ABConvert.ToDouble(dw_data["igst"]), 2);
                d_igst = d_igst + ABConvert.ToDouble(newRow["data6"]);
                newRow["data7"] = Math.Round(ABConvert.ToDouble(dw_data["cess"]), 2);
                d_cess = d_cess + ABConvert.ToDouble(newRow["data7"]);

            }
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "8B";
            newRow["title"] = current_section;
            newRow["data1"] = "Import of Goods";
            // The 8B query follows the same single-row pattern as 8A.
            DS_Data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9A_8B, out error_string, queryParamMLList1);
            if (!String.IsNullOrEmpty(error_string)) throw new Exception(error_string);
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                dw_data = DS_Data.Tables[0].Rows[0];
                newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["taxable"]), 2);
                d_taxable = d_taxable + ABConvert.ToDouble(newRow["data2"]);
                newRow["data3"] = "";
                newRow["data4"] = Math.Round(ABConvert.ToDouble(dw_data["cgst"]), 2);
                d_cgst = d_cgst + ABConvert.ToDouble(newRow["data4"]);
                newRow["data5"] = Math.Round(ABConvert.ToDouble(dw_data["sgst"]), 2);
                d_sgst = d_sgst + ABConvert.ToDouble(newRow["data5"]);
                newRow["data6"] = Math.Round(ABConvert.ToDouble(dw_data["igst"]), 2);
                d_igst = d_igst + ABConvert.ToDouble(newRow["data6"]);
                newRow["data7"] = Math.Round(ABConvert.ToDouble(dw_data["cess"]), 2);
                d_cess = d_cess + ABConvert.ToDouble(newRow["data7"]);
            }
            // Section 5 ends without a total row; the accumulated values are not written out.
            ds.Tables[0].Rows.Add(newRow);
            #endregion      
            #region -- 6 Details of tax paid as declared in returns filed during the financial year -- 
            //***********************************************************
            current_section = "06.Details of tax paid as declared in returns filed during the financial year";
            //***********************************************************
            newRow = ds.Tables[0].NewRow();
            // The Part III heading fills only three columns: description, total payable and paid.
            newRow["seq"] = "Pt. III";
            newRow["title"] = current_section;
            newRow["data1"] = "Description";
            newRow["data2"] = "Total tax payable";
            newRow["data3"] = "Paid";
            newRow["RowType"] = AbReportRowType.HEADINGROW.GetHashCode();
            ds.Tables[0].Rows.Add(newRow);
            // One query (Rpt_GSTR9A_9) feeds all six figure rows below. The four tax rows each
            // pick one result row by description, while Interest and Late fee are summed across
            // every row of the result.
            DS_Data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9A_9, out error_string, queryParamMLList1);
            if (!String.IsNullOrEmpty(error_string)) throw new Exception(error_string);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "9";
            newRow["title"] = current_section;
            newRow["data1"] = "Integrated Tax";
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                // The filter text must match the description returned by the query. If it does
                // not, Payable and Paid stay empty for that tax head, and the row is still added.
                drs = DS_Data.Tables[0].Select("Description = 'Integrated Tax'");
                if (drs != null && drs.Length > 0)
                {
                    dw_data = drs[0];
                    newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["tax_payable"]), 2);
                    // paid_in_cash supplies the Paid column. Both values are rounded to two
                    // decimals and are not accumulated.
                    newRow["data3"] = Math.Round(ABConvert.ToDouble(dw_data["paid_in_cash"]), 2);
                }
            }
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "9";
            newRow["title"] = current_section;
            newRow["data1"] = "Central Tax";
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                // Same lookup for the central tax row, with seq "9" repeated for every row of this
                // section.
                drs = DS_Data.Tables[0].Select("Description = 'Central Tax'");
                if (drs != null && drs.Length > 0)
                {
                    dw_data = drs[0];
                    newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["tax_payable"]), 2);
                    newRow["data3"] = Math.Round(ABConvert.ToDouble(dw_data["paid_in_cash"]), 2);
                }
            }
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "9";
            newRow["title"] = current_section;
            newRow["data1"] = "State/UT Tax";
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                // The description here is 'State/UT Tax', written without spaces around the slash,
                // unlike the heading texts elsewhere.
                drs = DS_Data.Tables[0].Select("Description = 'State/UT Tax'");
                if (drs != null && drs.Length > 0)
                {
                    dw_data = drs[0];
                    newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["tax_payable"]), 2);
                    newRow["data3"] = Math.Round(ABConvert.ToDouble(dw_data["paid_in_cash"]), 2);
                }
            }
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "9";
            newRow["title"] = current_section;
            newRow["data1"] = "Cess";
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                drs = DS_Data.Tables[0].Select("Description = 'Cess'");
                if (drs != null && drs.Length > 0)
                {
                    dw_data = drs[0];
                    newRow["data2"] = Math.Round(ABConvert.ToDouble(dw_data["tax_payable"]), 2);
                    newRow["data3"] = Math.Round(ABConvert.ToDouble(dw_data["paid_in_cash"]), 2);
                }
            }
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "9";
            newRow["title"] = current_section;
            newRow["data1"] = "Interest";
            // d_taxable is reset and reused as a scratch sum, so whatever it held after section 5
            // is discarded here.
            d_taxable = 0;
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                // Every result row contributes, not only a matched one, so interest spread across
                // several tax heads is combined into one figure.
                foreach (DataRow DR in DS_Data.Tables[0].Rows)
                {
                    // Each row's interest is rounded before it is summed. Example: three rows of
                    // 0.004 each round to 0, giving a total of 0, whereas the raw sum 0.012 would
                    // round to 0.01.
                    d_taxable = d_taxable + Math.Round(ABConvert.ToDouble(DR["interest"]), 2);
                }
            }
            // The final rounding trims floating-point residue left by adding several two-decimal
            // Double values, such as 0.1 + 0.2 producing 0.30000000000000004.
            newRow["data2"] = Math.Round(d_taxable, 2);
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "9";
            newRow["title"] = current_section;
            newRow["data1"] = "Late fee";
            // The reset is needed because the interest sum is still in d_taxable; without it, Late
            // fee would include the interest.
            d_taxable = 0;
            if (!AbValidateData.IsNotValidDataSet(DS_Data))
            {
                foreach (DataRow DR in DS_Data.Tables[0].Rows)
                {
                    // Late fee follows the same per-row round-and-sum as interest. Its total goes
                    // into the Payable column only, leaving Paid empty.
                    d_taxable = d_taxable + Math.Round(ABConvert.ToDouble(DR["late_fee"]), 2);
                }
            }
            newRow["data2"] = Math.Round(d_taxable, 2);
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "9";
            newRow["title"] = current_section;
            // Label only: no penalty figure is read from the query result.
            newRow["data1"] = "Penalty";
            ds.Tables[0].Rows.Add(newRow);
            #endregion  
            #region -- 7 Particulars of the transactions for the previous FY declared in returns of April to September of current FY or upto date of filing of annual return of previous FY whichever is earlier -- 
            //***********************************************************
            current_section = "07.Particulars of the transactions for the previous FY declared in returns of April to September of current FY or upto date of filing of annual return of previous FY whichever is earlier";
            //***********************************************************
            newRow = ds.Tables[0].NewRow();
            // The Part IV heading leaves data3 unset, so there is no rate column in this part. The
            // value columns start at Turnover and then skip to Central Tax.
            newRow["seq"] = "Pt. IV";
            newRow["title"] = current_section;
            newRow["data1"] = "Description";
            newRow["data2"] = "Turnover";
            newRow["data4"] = "Central Tax";
            newRow["data5"] = "State Tax / UT Tax";
            newRow["data6"] = "Integrated Tax";
            newRow["data7"] = "Cess";
            newRow["RowType"] = AbReportRowType.HEADINGROW.GetHashCode();
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            // Rows 10 to 13 are labels with no query behind them, so all their value columns stay
            // empty.
            newRow["seq"] = "10";
            newRow["title"] = current_section;
            newRow["data1"] = "Supplies / tax (outward) declared through Amendments (+) (net of debit notes)";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "11";
            newRow["title"] = current_section;
            newRow["data1"] = "Inward supplies liable to reverse charge declared through Amendments (+) (net of debit notes)";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "12";
            newRow["title"] = current_section;
            newRow["data1"] = "Supplies / tax (outward) reduced through Amendments (-) (net of credit notes)";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "13";
            newRow["title"] = current_section;
            newRow["data1"] = "Inward supplies liable to reverse charge reduced through Amendments (-) (net of credit notes)";
            ds.Tables[0].Rows.Add(newRow);
            #endregion    
            #region -- 8 Differential tax paid on account of declaration made in 10, 11, 12 & 13 above -- 
            //***********************************************************
            current_section = "08.Differential tax paid on account of declaration made in 10, 11, 12 & 13 above";
            //***********************************************************
            newRow = ds.Tables[0].NewRow();
            // The section 8 heading and its five label rows all share seq "14". None of them reads
            // data.
            newRow["seq"] = "14";
            newRow["title"] = current_section;
            newRow["data1"] = "Description";
            newRow["data2"] = "Payable";
            newRow["data3"] = "Paid";
            newRow["RowType"] = AbReportRowType.HEADINGROW.GetHashCode();
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "14";
            newRow["title"] = current_section;
            newRow["data1"] = "Integrated Tax";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "14";
            newRow["title"] = current_section;
            newRow["data1"] = "Central Tax";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "14";
            newRow["title"] = current_section;
            newRow["data1"] = "State/UT Tax";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "14";
            newRow["title"] = current_section;
            newRow["data1"] = "Cess";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "14";
            newRow["title"] = current_section;
            newRow["data1"] = "Interest";
            ds.Tables[0].Rows.Add(newRow);
            #endregion  
            #region -- 9 Other Information - Particulars of Demands and Refunds -- 
            //***********************************************************
            current_section = "09.Other Information - Particulars of Demands and Refunds";
            //***********************************************************
            newRow = ds.Tables[0].NewRow();
            // The Part V heading is the only row that uses data8, so the table must define data8
            // even though no figure is ever written to it.
            newRow["seq"] = "Pt.V 15";
            newRow["title"] = current_section;
            newRow["data1"] = "Description";
            newRow["data2"] = "Central Tax";
            newRow["data3"] = "State Tax / UT Tax";
            newRow["data4"] = "Integrated Tax";
            newRow["data5"] = "Cess";
            newRow["data6"] = "Interest";
            newRow["data7"] = "Penalty";
            newRow["data8"] = "Late Fee / Others";
            newRow["RowType"] = AbReportRowType.HEADINGROW.GetHashCode();
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            // Rows 15A to 15G are fixed labels for refunds and demands, with no figures filled in.
            newRow["seq"] = "15A";
            newRow["title"] = current_section;
            newRow["data1"] = "Total Refund claimed";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "15B";
            newRow["title"] = current_section;
            newRow["data1"] = "Total Refund sanctioned";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "15C";
            newRow["title"] = current_section;
            newRow["data1"] = "Total Refund Rejected";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "15D";
            newRow["title"] = current_section;
            newRow["data1"] = "Total Refund Pending";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "15E";
            newRow["title"] = current_section;
            newRow["data1"] = "Total demand of taxes";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "15F";
            newRow["title"] = current_section;
            newRow["data1"] = "Total taxes paid in respect of E above";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "15G";
            newRow["title"] = current_section;
            newRow["data1"] = "Total demands pending out of E above";
            ds.Tables[0].Rows.Add(newRow);
            #endregion      
            #region -- 10 Details of credit reversed or availed -- 
            //***********************************************************
            current_section = "10.Details of credit reversed or availed";
            //***********************************************************
            newRow = ds.Tables[0].NewRow();
            // The section 10 heading uses four value columns, and the two label rows below it have
            // no figures.
            newRow["seq"] = "16";
            newRow["title"] = current_section;
            newRow["data1"] = "Description";
            newRow["data2"] = "Central Tax";
            newRow["data3"] = "State Tax / UT Tax";
            newRow["data4"] = "Integrated Tax";
            newRow["data5"] = "Cess";
            newRow["RowType"] = AbReportRowType.HEADINGROW.GetHashCode();
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "16A";
            newRow["title"] = current_section;
            newRow["data1"] = "Credit reversed on opting in the composition scheme (-)";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "16B";
            newRow["title"] = current_section;
            newRow["data1"] = "Credit availed on opting out of the composition scheme (+)";
            ds.Tables[0].Rows.Add(newRow);
            #endregion      
            #region -- 11 Late fee payable and paid -- 
            //***********************************************************
            current_section = "11.Late fee payable and paid";
            //***********************************************************
            newRow = ds.Tables[0].NewRow();
            // Section 11 is the last block. After its rows are added, ds.Tables[0] holds the
            // complete report, and there is no return value.
            newRow["seq"] = "17";
            newRow["title"] = current_section;
            newRow["data1"] = "Description";
            newRow["data2"] = "Payable";
            newRow["data3"] = "Paid";
            newRow["RowType"] = AbReportRowType.HEADINGROW.GetHashCode();
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            // Central and state late fee rows are labels only, and their Payable and Paid columns
            // stay empty.
            newRow["seq"] = "17A";
            newRow["title"] = current_section;
            newRow["data1"] = "Central Tax";
            ds.Tables[0].Rows.Add(newRow);
            newRow = ds.Tables[0].NewRow();
            newRow["seq"] = "17B";
            newRow["title"] = current_section;
            newRow["data1"] = "State Tax";
            ds.Tables[0].Rows.Add(newRow);
            #endregion      
        }
    }
    #endregion
}
