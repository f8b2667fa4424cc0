/*
 * Fills the first table of a report DataSet with the rows of an annual GST return: basic details,
 * outward supplies, input tax credit, credit reversals, other credit information and tax paid. One
 * parameter array, built from the filter's company, period and optional location clause, goes to
 * every DataAccess.GetData call, and the first row of each result fills the amount columns of one
 * report row. Rows are appended strictly in display order. Sub-total rows hand GetSumofRowForSeq a
 * list of seq codes of rows that are already in the table, so moving a row can change a total.
 * Rows without a query get either "-" placeholders or only a description, and the tax-paid part
 * picks its rows from a single query by Description.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ABGeneral;

namespace ABServer
{
    partial class FABReportModifyDataset
    {
        /// <summary>
        /// Builds the annual return table in ds.Tables[0] row by row, in the order it is shown.
        /// Each row's "seq" is its table code and its "title" is the heading of the section it
        /// belongs to. Sub-total rows are summed from rows that were added earlier, so a sub-total
        /// row must stay below every seq it lists.
        /// </summary>
        static void ModifyDataset_GSTR9(APIExtendedData apiData, DataSet ds, AbIReportFilter filter_data)
        {
            // Receives the out value of every DataAccess.GetData call below. Each call replaces
            // whatever the previous call left in it.
            string err = string.Empty;

            // Clears the table first so that running the report again on the same DataSet does not
            // append a second copy of every row.
            ds.Tables[0].Rows.Clear();

            string base_currency_code = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;

            // Starts empty so that single-location companies pass an empty replacement text
            // through the last query parameter.
            string basic_filter = string.Empty;
            // The location filter is only added for companies with more than one location.
            // Otherwise basic_filter stays empty, and the ReplaceInQuery parameter adds no
            // location condition to the queries.
            if (ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location) basic_filter += FABReportService.AddFilter(apiData, AbMenuMaster.gstr9_report, filter_data.gstin, " And mst_location.gst_no IN ({0})");


            // Both period bounds come from the filter's string values. They feed the Date query
            // parameters and also the printed year text in row 1 and in the 8C description.
            var current_fy_from = ABConvert.ToDateTimeFromString(filter_data.period_from.value);
            // current_fy_to is used twice: as the upper Date parameter and, in 8C, through its
            // Year for the "-24" style suffix and the closing "April to September" year.
            var current_fy_to = ABConvert.ToDateTimeFromString(filter_data.period_to.value);

            // Every ledger query below receives this same array, so all sections share one
            // enterprise, company, date range and location filter. The order of the entries is the
            // order the queries expect.
            QueryParamML[] query_param = new QueryParamML[] {
                new QueryParamML(ParamTypeML.Guid,     apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid,     apiData.company_id),
                new QueryParamML(ParamTypeML.Date,     current_fy_from),
                new QueryParamML(ParamTypeML.Date,     current_fy_to),
                new QueryParamML(ParamTypeML.ReplaceInQuery,  basic_filter)
            };

            // ds1 is reassigned by each GetData call, so it only ever holds the result of the most
            // recent section query. The Part IV rows rely on this because they all read the one
            // result fetched just before them.
            DataSet ds1 = null;
            // row is reused for every report row. Each block creates a fresh row with NewRow
            // before writing to it, so values never carry over from the row before.
            DataRow row = null;
            // row1 holds the source result row that a section reads its amounts from: the first
            // row of ds1, or the first Description match in Part IV.
            DataRow row1 = null;
            // tmpseq holds the current section heading. Every row copies it into "title", so all
            // rows built between two reassignments share one heading.
            string tmpseq = string.Empty;
            // Used only in Part IV, where it receives the matches that DataTable.Select returns
            // for one Description.
            DataRow[] dr1 = null;


            // The GSTIN filter value is kept as it is and stored in voucher_id on rows that can be
            // drilled into, so the drill-down can reuse the same registration.
            String abGstinvalue = filter_data.gstin.value;
            tmpseq = "01.Basic Details";
            // NewRow gives a detached row with the table's schema. Every column written below
            // (seq, title, data1 to data7, Remark, ZoomType, voucher_id, RowType) must exist in
            // ds.Tables[0], or the DataRow indexer throws ArgumentException.
            row = ds.Tables[0].NewRow();
            // Seq codes are stored as text. Row 1 uses "1", while later rows use codes such as
            // "3A" or "4B", and the sub-total lists match on these exact strings.
            row["seq"] = "1";
            row["title"] = tmpseq;
            // Only the starting year is shown. For example, a period from 2023-04-01 to 2024-03-31
            // prints "Financial Year: 2023".
            row["data1"] = "Financial Year: " + current_fy_from.Year;
            // Rows.Add attaches the row to the table. From this point the row is visible to any
            // later GetSumofRowForSeq call that lists its seq.
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "2";
            row["title"] = tmpseq;
            // The filter value is used inside an IN (...) list, so it can carry single quotes.
            // They are removed here so the GSTIN prints without them.
            row["data1"] = "GSTIN: " + ABConvert.ToString(filter_data.gstin.value).Replace("'", "");
            ds.Tables[0].Rows.Add(row);

            // 3A and 3B both read GetCompanyBasicSetup(apiData).print_name. Each row makes its own
            // call to the setup method.
            row = ds.Tables[0].NewRow();
            row["seq"] = "3A";
            row["title"] = tmpseq;
            row["data1"] = "Legal Name: " + ServerStatic.GetCompanyBasicSetup(apiData).print_name;
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "3B";
            row["title"] = tmpseq;
            // Trade name and legal name both take print_name, so the two rows always show the same
            // text.
            row["data1"] = "Trade Name (if any): " + ServerStatic.GetCompanyBasicSetup(apiData).print_name;
            ds.Tables[0].Rows.Add(row);


            // This heading text is used only by the Part II header row. It is replaced immediately
            // afterwards by the longer heading that the 4A to 4N rows carry.
            tmpseq = "04.Details of Outward and inward supplies declared during the financial year";
            // The header row has no RowType, ZoomType, voucher_id or Remark. Its data columns hold
            // column captions instead of amounts.
            row = ds.Tables[0].NewRow();
            // Header row for Part II. Its data1 to data6 labels name the columns that the 4x and
            // 5x rows fill.
            row["seq"] = "Pt. II";
            // "Pt. II" is not named in any sub-total list, so its caption text never takes part in
            // a sum.
            row["title"] = tmpseq;
            row["data1"] = "Nature of Supplies";
            row["data2"] = "Taxable Value";
            row["data3"] = "Central Tax";
            row["data4"] = "State Tax / UT Tax";
            row["data5"] = "Integrated Tax";
            row["data6"] = "Cess";
            // The header must be added before 4A so that it shows above the amount rows, because
            // the table keeps rows in the order they are added.
            ds.Tables[0].Rows.Add(row);

            // Both headings begin with "04.", so the header row and the 4x rows sort together by
            // title while carrying different texts.
            tmpseq = "04.Details of advances, inward and outward supplies on which tax is payable as declared in returns filed during the financial year";
            row = ds.Tables[0].NewRow();
            // 4A sets no ZoomType or voucher_id, unlike 4B and most of the other query-backed rows
            // below. Anything that reads those columns for 4A gets whatever default the table
            // supplies.
            row["seq"] = "4A";
            row["title"] = tmpseq;
            row["data1"] = "Supplies made to un-registered persons (B2C)";

            // Every section query follows the same pattern. If the result set is not valid, the
            // amount cells are left unset rather than set to zero, so the row still appears with
            // blank amounts.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_4A, out err, query_param);
            // The amount cells are written only when AbValidateData.IsNotValidDataSet returns
            // false for ds1. In the other case the row keeps its description and remark and its
            // amount cells stay unset.
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                // Only the first row of the result is read, so each of these queries is expected
                // to return a single aggregate row.
                row1 = ds1.Tables[0].Rows[0];
                // Math.Round with two digits uses round-half-to-even by default. For example,
                // 0.125 becomes 0.12, not 0.13.
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
     
            // The remark lists, in words, the voucher types and conditions the 4A query selects,
            // so a user reading the report can see what makes up the figure. Keep it in step with
            // the query if the query changes.
            string remark = "[Sales Voucher(Sales inv, POS Inv)]" + Environment.NewLine +
                            "[GST Type is Tax Inv, Branch Transfer or EComm Supply]" + Environment.NewLine +
                            "[Unregistered Party]" + Environment.NewLine +
                            "[RCM Not applicable on bill]" + Environment.NewLine +
                            "[Tax code not in 'NA', 'Ex', 'NonGST']";
            // The remark is set outside the validity check, so it appears even when the query
            // result is not usable and the amounts are blank.
            row["Remark"] = remark;


            // 4A has to be in the table before 4H is built, because 4H lists "4A" among its seq
            // codes.
            ds.Tables[0].Rows.Add(row);

            // 4B differs from 4A only in the party condition: registered instead of unregistered.
            // Both read the same five result columns.
            row = ds.Tables[0].NewRow();
            row["seq"] = "4B";
            row["title"] = tmpseq;
            row["data1"] = "Supplies made to registered persons (B2B)";
            // ZoomType is set to 0 on the rows that carry voucher_id. The rows with no query and
            // the 4A, 5F, 6A, 6B Inputs and Part VII/VIII/IX rows leave it unset.
            row["ZoomType"] = 0;
            // Each row stores the raw filter value, which can still contain the single quotes that
            // were stripped from the printed GSTIN in row 2.
            row["voucher_id"] = abGstinvalue;
            // The same query_param array is passed again. GetData receives the identical
            // enterprise, company, dates and location text for every section.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_4B, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // remark is reassigned for each row rather than built up, so no remark text leaks from
            // one row to the next.
            remark = "[Sales Voucher(Sales inv, POS Inv)]" + Environment.NewLine +
                            "[GST Type is Tax Inv, Branch Transfer or EComm Supply]" + Environment.NewLine +
                            "[Registered Party]" + Environment.NewLine +
                            "[RCM Not applicable on bill]" + Environment.NewLine +
                            "[Tax code not in 'NA', 'Ex', 'NonGST']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 4C and 4D share the GST Type condition "Export Non Bonded" and differ only in
            // whether the party category is UIN/SEZ, so a sale lands in at most one of the two by
            // that condition.
            row = ds.Tables[0].NewRow();
            row["seq"] = "4C";
            row["title"] = tmpseq;
            row["data1"] = "Zero rated supply (Export) on payment of tax (except supplies to SEZs)";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            // The 4C query must still return taxable, igst and cess columns. cgst and sgst are not
            // read for this row.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_4C, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                // Export rows carry integrated tax only, so the central and state columns get "-"
                // instead of a number. The "-" is only written when the query returned data;
                // otherwise those cells stay empty.
                row["data3"] = "-";
                row["data4"] = "-";
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // Compared with 4D, this remark says "not equal to UIN/SEZ". Keep the two remarks
            // opposite if either query changes.
            remark = "[Sales Voucher(Sales inv, POS Inv)]" + Environment.NewLine +
                            "[GST Type is Export Non Bonded]" + Environment.NewLine +
                            "[Party GST Category not equal to UIN/SEZ]" + Environment.NewLine +
                            "[RCM Not applicable on bill]" + Environment.NewLine +
                            "[Tax code not in 'NA', 'Ex', 'NonGST']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "4D";
            row["title"] = tmpseq;
            row["data1"] = "Supply to SEZs on payment of tax";
            // Here the query runs before ZoomType and voucher_id are set. The order does not
            // matter because those cells are not touched by the query result.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_4D, out err, query_param);
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = "-";
                row["data4"] = "-";
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "[Sales Voucher(Sales inv, POS Inv)]" + Environment.NewLine +
                            "[GST Type is Export Non Bonded]" + Environment.NewLine +
                            "[Party GST Category is UIN/SEZ]" + Environment.NewLine +
                            "[RCM Not applicable on bill]" + Environment.NewLine +
                            "[Tax code not in 'NA', 'Ex', 'NonGST']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 4E and 4F run no query and set no Remark, ZoomType or voucher_id. They exist so that
            // the report shows every table code in sequence.
            row = ds.Tables[0].NewRow();
            row["seq"] = "4E";
            row["title"] = tmpseq;
            row["data1"] = "Deemed Exports";
            // 4E and 4F are not calculated. They always show "-" in every column.
            row["data2"] = "-";
            row["data3"] = "-";
            row["data4"] = "-";
            row["data5"] = "-";
            row["data6"] = "-";
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "4F";
            row["title"] = tmpseq;
            row["data1"] = "Advances on which tax has been paid but invoice has not been issued (not covered under (A) to (E) above)";
            row["data2"] = "-";
            row["data3"] = "-";
            row["data4"] = "-";
            row["data5"] = "-";
            row["data6"] = "-";
            ds.Tables[0].Rows.Add(row);

            // 4G covers inward reverse-charge supplies, taken from purchase vouchers, even though
            // it sits in the outward-supply section. 5N later lists it with a minus prefix.
            row = ds.Tables[0].NewRow();
            row["seq"] = "4G";
            row["title"] = tmpseq;
            row["data1"] = "Inward supplies on which tax is to be paid on reverse charge basis";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            // The 4G result feeds two totals: 4H includes it through the A to G list, and 5N lists
            // "-4G".
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_4G, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // This remark names only the voucher types and GST Type. It states no party or
            // tax-code condition, unlike the sales rows above.
            remark = "[Purchase Voucher(Purchase bill, Purchase CN, Expense Journal)]" + Environment.NewLine +
                            "[GST Type is Reverse Charge]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            // The row stores the hash code of AbReportRowType.Formula in RowType. 4H, 4M, 4N, 5G,
            // 5L, 5M and 5N set it, while the 6I, 6J, 6N, 6O, 7I, 8I and 8K totals do not.
            row["RowType"] = AbReportRowType.Formula.GetHashCode();
            row["seq"] = "4H";
            row["title"] = tmpseq;
            row["data1"] = "Sub-total (A to G above)";
            // 4H sums 4A to 4G. That includes 4E and 4F, whose cells only ever hold "-".
            GetSumofRowForSeq(ds, row, new List<String>() { "4A", "4B", "4C", "4D", "4E", "4F", "4G" });
            // The sub-total is added after GetSumofRowForSeq has filled it, so 4H is in the table
            // before 4N looks for it.
            ds.Tables[0].Rows.Add(row);

            // 4I takes credit notes against registered parties under the same GST types as 4B to
            // 4D. Its remark repeats the registered-party and tax-code conditions of 4B.
            row = ds.Tables[0].NewRow();
            row["seq"] = "4I";
            row["title"] = tmpseq;
            row["data1"] = "Credit Notes issued in respect of transactions specified in (B) to (E) above (-)";
            // The 4I query runs after the 4H sub-total is built, so 4I is not part of 4H.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_4I, out err, query_param);
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                // 4I is labelled as a deduction (-). Whether its amounts come back negative or are
                // subtracted later depends on the 4I query and on GetSumofRowForSeq.
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "[Sales Voucher(Sales Return - Sales Credit Note)]" + Environment.NewLine +
                           "[GST Type is Tax Inv, Branch Transfer, EComm Supply, Export Non Bonded]" + Environment.NewLine +
                           "[Registered Party]" + Environment.NewLine +
                           "[RCM Not applicable on bill]" + Environment.NewLine +
                           "[Tax code not in 'NA', 'Ex', 'NonGST']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 4J mirrors 4I for debit notes: same GST types, registered party and tax-code
            // conditions, different voucher type.
            row = ds.Tables[0].NewRow();
            row["seq"] = "4J";
            row["title"] = tmpseq;
            row["data1"] = "Debit Notes issued in respect of transactions specified in (B) to (E) above (+)";
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_4J, out err, query_param);
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "[Sales Voucher(Sales Debit Note)]" + Environment.NewLine +
                           "[GST Type is Tax Inv, Branch Transfer, EComm Supply, Export Non Bonded]" + Environment.NewLine +
                           "[Registered Party]" + Environment.NewLine +
                           "[RCM Not applicable on bill]" + Environment.NewLine +
                           "[Tax code not in 'NA', 'Ex', 'NonGST']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 4K and 4L have no query. Any amendment figures would have to be written into these
            // cells before 4M is summed.
            row = ds.Tables[0].NewRow();
            row["seq"] = "4K";
            row["title"] = tmpseq;
            row["data1"] = "Supplies / tax declared through Amendments (+)";
            row["data2"] = "-";
            row["data3"] = "-";
            row["data4"] = "-";
            row["data5"] = "-";
            row["data6"] = "-";
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "4L";
            row["title"] = tmpseq;
            row["data1"] = "Supplies / tax reduced through Amendments (-)";
            row["data2"] = "-";
            row["data3"] = "-";
            row["data4"] = "-";
            row["data5"] = "-";
            row["data6"] = "-";
            ds.Tables[0].Rows.Add(row);

            // Built after 4I to 4L have been added, since all four are in its list.
            row = ds.Tables[0].NewRow();
            row["RowType"] = AbReportRowType.Formula.GetHashCode();
            row["seq"] = "4M";
            row["title"] = tmpseq;
            row["data1"] = "Sub-total (I to L above)";
            // 4M combines the credit-note, debit-note and amendment rows. 4I is listed without a
            // minus prefix, unlike "-4G" in 5N.
            GetSumofRowForSeq(ds, row, new List<string>() { "4I", "4J", "4K", "4L" });
            // 4M has to be in the table before 4N, which lists it.
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["RowType"] = AbReportRowType.Formula.GetHashCode();
            row["seq"] = "4N";
            row["title"] = tmpseq;
            row["data1"] = "Supplies and advances on which tax is to be paid (H + M) above";
            // 4N uses the two sub-totals 4H and 4M, so it must be built after both of them.
            GetSumofRowForSeq(ds, row, new List<string>() { "4H", "4M" });
            // With 4N added, the Part II outward total is complete. 5N reads it at the end of
            // section 5.
            ds.Tables[0].Rows.Add(row);

            // All section 5 rows carry this heading. It is not changed again until the Part III
            // header.
            tmpseq = "05.Details of Outward supplies on which tax is not payable as declared in returns filed during the financial year";
            row = ds.Tables[0].NewRow();
            row["seq"] = "5A";
            row["title"] = tmpseq;
            // 5A is the "Export Bonded" counterpart of 4C. It has the same party-category
            // condition, but no tax is paid on it, so only taxable is read.
            row["data1"] = "Zero rated supply (Export) without payment of tax";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            // Only the taxable column is read from the 5A result. It must still return at least
            // one row to pass the validity check.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_5A, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                // Supplies that carry no tax fill only the taxable value. The tax columns get "-"
                // whenever the query returned data.
                row["data3"] = "-";
                row["data4"] = "-";
                row["data5"] = "-";
                row["data6"] = "-";
            }
            // 5A and 5B differ only in the UIN/SEZ party condition, mirroring 4C and 4D.
            remark = "[Sales Voucher(Sales Inv, POS Inv)]" + Environment.NewLine +
                           "[GST Type is Export Bonded]" + Environment.NewLine +
                           "[Party GST Category not equal to UIN/SEZ]" + Environment.NewLine +
                           "[RCM Not applicable on bill]" + Environment.NewLine +
                           "[Tax code not in 'NA', 'Ex', 'NonGST']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 5B pairs with 4D: supplies to UIN/SEZ parties, here under "Export Bonded" with no
            // tax.
            row = ds.Tables[0].NewRow();
            row["seq"] = "5B";
            row["title"] = tmpseq;
            row["data1"] = "Supply to SEZs without payment of tax";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_5B, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = "-";
                row["data4"] = "-";
                row["data5"] = "-";
                row["data6"] = "-";
            }
            remark = "[Sales Voucher(Sales Inv, POS Inv)]" + Environment.NewLine +
                           "[GST Type is Export Bonded]" + Environment.NewLine +
                           "[Party GST Category equal to UIN/SEZ]" + Environment.NewLine +
                           "[RCM Not applicable on bill]" + Environment.NewLine +
                           "[Tax code not in 'NA', 'Ex', 'NonGST']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "5C";
            row["title"] = tmpseq;
            row["data1"] = "Supplies on which tax is to be paid by the recipient on reverse charge basis";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            // 5C reads all five result columns, so its query must return cgst, sgst, igst and cess
            // as well as taxable.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_5C, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // The condition here is "RCM applicable on bill", the opposite of the "RCM Not
            // applicable" condition on the 4A to 4D rows.
            remark = "[Sales Voucher(Sales Inv, POS Inv)]" + Environment.NewLine +
                           "[RCM applicable on bill]" + Environment.NewLine +
                           "[Tax code not in 'NA', 'Ex', 'NonGST']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 5D, 5E and 5F split sales by tax code: 'Ex', 'NA' and 'NonGST'. These are the three
            // codes that the 4A to 4D remarks exclude.
            row = ds.Tables[0].NewRow();
            row["seq"] = "5D";
            row["title"] = tmpseq;
            row["data1"] = "Exempted";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_5D, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = "-";
                row["data4"] = "-";
                row["data5"] = "-";
                row["data6"] = "-";
            }
            // The 5D remark names only the voucher types and tax code. No party or GST Type
            // condition is stated.
            remark = "[Sales Voucher(Sales Inv, POS Inv)]" + Environment.NewLine +
                           "[Tax code is 'Ex']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "5E";
            row["title"] = tmpseq;
            row["data1"] = "Nil Rated";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_5E, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = "-";
                row["data4"] = "-";
                row["data5"] = "-";
                row["data6"] = "-";
            }
            remark = "[Sales Voucher(Sales Inv, POS Inv)]" + Environment.NewLine +
                           "[Tax code is 'NA']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 5F sets no ZoomType or voucher_id, unlike 5A to 5E.
            row = ds.Tables[0].NewRow();
            row["seq"] = "5F";
            row["title"] = tmpseq;
            row["data1"] = "Non-GST supply";
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_5F, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = "-";
                row["data4"] = "-";
                row["data5"] = "-";
                row["data6"] = "-";
            }
            remark = "[Sales Voucher(Sales Inv, POS Inv)]" + Environment.NewLine +
                           "[Tax code is 'NonGST']";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // Built after 5A to 5F are all in the table, since each is in its list.
            row = ds.Tables[0].NewRow();
            row["RowType"] = AbReportRowType.Formula.GetHashCode();
            row["seq"] = "5G";
            row["title"] = tmpseq;
            row["data1"] = "Sub-total (A to F above)";
            // 5G includes 5C, which is the only row in 5A to 5F that fills the tax columns with
            // numbers.
            GetSumofRowForSeq(ds, row, new List<string>() { "5A", "5B", "5C", "5D", "5E", "5F" });
            ds.Tables[0].Rows.Add(row);

            // 5H takes the credit notes that 4I leaves out: those on RCM bills, on the excluded
            // tax codes or on export GST types.
            row = ds.Tables[0].NewRow();
            row["seq"] = "5H";
            row["title"] = tmpseq;
            row["data1"] = "Credit Notes issued in respect of transactions specified in A to F above (-)";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_5H, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // The single bracketed condition joins its alternatives with "or", so a credit note
            // needs to meet only one of them to count here.
            remark = "[Sales Voucher(Sales Credit Note, Sales Return)]" + Environment.NewLine +
                           "[RCM Applicable on Bill or Tax code in 'NA', 'Ex', 'NonGST' or GST Type in Export Bonded or Export Non Bonded]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 5I is the debit-note counterpart of 5H and uses the same alternative conditions.
            row = ds.Tables[0].NewRow();
            row["seq"] = "5I";
            row["title"] = tmpseq;
            row["data1"] = "Debit Notes issued in respect of transactions specified in A to F above (+)";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_5I, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = Math.Round(ABConvert.ToDouble(row1["taxable"]), 2);
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "[Sales Voucher(Sales Debit Note)]" + Environment.NewLine +
                           "[RCM Applicable on Bill or Tax code in 'NA', 'Ex', 'NonGST' or GST Type in Export Bonded or Export Non Bonded]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 5J and 5K have no query and always show "-", like the amendment rows 4K and 4L.
            row = ds.Tables[0].NewRow();
            row["seq"] = "5J";
            row["title"] = tmpseq;
            row["data1"] = "Supplies declared through Amendments (+)";
            row["data2"] = "-";
            row["data3"] = "-";
            row["data4"] = "-";
            row["data5"] = "-";
            row["data6"] = "-";
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "5K";
            row["title"] = tmpseq;
            row["data1"] = "Supplies reduced through Amendments (-)";
            row["data2"] = "-";
            row["data3"] = "-";
            row["data4"] = "-";
            row["data5"] = "-";
            row["data6"] = "-";
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["RowType"] = AbReportRowType.Formula.GetHashCode();
            row["seq"] = "5L";
            row["title"] = tmpseq;
            row["data1"] = "Sub-Total (H to K above)";
            // Lists 5H to 5K. 5G is not in this list; it is combined with 5L only in 5M.
            GetSumofRowForSeq(ds, row, new List<String>() { "5H", "5I", "5J", "5K" });
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["RowType"] = AbReportRowType.Formula.GetHashCode();
            row["seq"] = "5M";
            row["title"] = tmpseq;
            row["data1"] = "Turnover on which tax is not to be paid  (G + L above)";
            // 5M depends on both 5G and 5L, so both must already have been added.
            GetSumofRowForSeq(ds, row, new List<String>() { "5G", "5L" });
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["RowType"] = AbReportRowType.Formula.GetHashCode();
            row["seq"] = "5N";
            row["title"] = tmpseq;
            row["data1"] = "Total Turnover (including advances) (4N + 5M - 4G above)";
            // The list follows the label's formula 4N + 5M - 4G. The "-4G" entry stands for the
            // term the label subtracts. Both 4N and 5M are themselves sub-totals and are added
            // above.
            GetSumofRowForSeq(ds, row, new List<String>() { "4N", "5M", "-4G" });
            // A worked case under the label's formula: 4N taxable 1,200.00, 5M taxable 300.00 and
            // 4G taxable 100.00 give 1,200.00 + 300.00 - 100.00 = 1,400.00.
            ds.Tables[0].Rows.Add(row);

            // This heading is used only by the Part III header row. 6A and the rows after it get
            // the "ITC availed" heading set next.
            tmpseq = "06.Details of ITC as declared in returns filed during the financial year";
            row = ds.Tables[0].NewRow();
            // Header row for Part III. Here data2 holds the credit type (Capital Goods, Input
            // Services or Inputs), not a taxable value, and the amounts start at data3.
            row["seq"] = "Pt. III";
            row["title"] = tmpseq;
            row["data1"] = "Description";
            // The "Type" caption labels data2, which holds Capital Goods, Input Services, Inputs
            // or an empty string on the rows below.
            row["data2"] = "Type";
            row["data3"] = "Central Tax";
            row["data4"] = "State Tax / UT Tax";
            row["data5"] = "Integrated Tax";
            row["data6"] = "Cess";
            ds.Tables[0].Rows.Add(row);

            // Every row from 6A to 6O carries this heading.
            tmpseq = "06.Details of ITC availed as declared in returns filed during the financial year";
            // 6A runs no query and sets no RowType, ZoomType or Remark.
            row = ds.Tables[0].NewRow();
            row["seq"] = "6A";
            row["title"] = tmpseq;
            // 6A has no query and no amounts, so 6J ("I - A") works from an empty 6A row.
            row["data1"] = "Total amount of input tax credit availed through FORM GSTR-3B (sum total of Table 4A of FORM GSTR-3B)";
            // 6A is shown as a single "Inputs" line rather than being split into the three credit
            // types like 6B.
            row["data2"] = "Inputs";
            ds.Tables[0].Rows.Add(row);

            // VarCIS holds the shared description for the group of rows that follow. It is
            // reassigned before each new group, so the text on a row is whatever was set most
            // recently above it.
            var VarCIS = "Inward supplies (other than imports and inward supplies liable to reverse charge but includes services received from SEZs)";
            row = ds.Tables[0].NewRow();
            // Three consecutive rows share seq "6B", one for each credit type. The 6I list names
            // "6B" once to cover that group.
            row["seq"] = "6B";
            row["title"] = tmpseq;
            // data1 repeats the same description on all three 6B rows. Only data2 tells them
            // apart.
            row["data1"] = VarCIS;
            row["data2"] = "Capital Goods";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            // The Part III queries fill only data3 to data6. No taxable value is read because
            // data2 holds the type text.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6B_Capital, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                // Only the first result row is read, so the query for each credit type must return
                // its totals as one row.
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);

            }
            // The leading "- Purchase DN" in this remark marks purchase debit notes as the
            // deducted item for 6B.
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, - Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Tax Inv, Branch Transfer]" + Environment.NewLine +
                           "[Item Type is Asset]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // The Input Services row adds "import with Party GST Category UIN/SEZ" as an
            // alternative condition, which the Capital Goods and Inputs rows do not have.
            row = ds.Tables[0].NewRow();
            row["seq"] = "6B";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "Input Services";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            // Each credit type has its own GetQuerySubType, so the three 6B rows come from three
            // separate queries.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6B_Service, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, - Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Tax Inv, Branch Transfer  or GST Type is import with Party GST Category UIN/SEZ]" + Environment.NewLine +
                           "[Item Type is Service]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // This Inputs row sets no ZoomType or voucher_id, unlike the other two 6B rows.
            row = ds.Tables[0].NewRow();
            row["seq"] = "6B";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "Inputs";
            // Unlike 6B's other rows, Inputs uses "Item Type not in Service, Asset", so any item
            // type other than those two lands here.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6B_Input, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // Unlike the other 6B rows, this remark leaves out Purchase CN.
            remark = "[Purchase Voucher(Purchase Bill, Expense Journal, - Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Tax Inv, Branch Transfer]" + Environment.NewLine +
                           "[Item Type not in Service, Asset]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // Section 6C starts here. Its three rows carry this text until VarCIS is reassigned
            // for 6D.
            VarCIS = "Inward supplies received from unregistered persons liable to reverse charge (other than B above) on which tax is paid & ITC availed";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6C";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "Capital Goods";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            // 6C is limited to unregistered parties under reverse charge. 6D runs the same split
            // for registered parties.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6C_Capital, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // Unlike the 6B remarks, Purchase DN appears here without a leading "-".
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Reverse Charge]" + Environment.NewLine +
                           "[Item Type in Asset]" + Environment.NewLine +
                           "[Unregistered Party]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "6C";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "Input Services";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6C_Service, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // As in 6B, only the Input Services row adds the UIN/SEZ import alternative.
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Reverse Charge   or  GST Type is import with Party GST Category is UIN/SEZ]" + Environment.NewLine +
                           "[Item Type in Service]" + Environment.NewLine +
                           "[Unregistered Party]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "6C";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "Inputs";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6C_Input, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Reverse Charge]" + Environment.NewLine +
                           "[Item Type not in Service, Asset]" + Environment.NewLine +
                           "[Unregistered Party]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 6D mirrors 6C row for row. Only the party condition in the remarks and the query
            // subtypes differ.
            VarCIS = "Inward supplies received from registered persons liable to reverse charge (other than B above) on which tax is paid and ITC availed";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6D";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "Capital Goods";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6D_Capital, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // "[Registered Party]" is the only condition that separates this remark from the 6C
            // Capital Goods remark.
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Reverse Charge]" + Environment.NewLine +
                           "[Item Type in Asset]" + Environment.NewLine +
                           "[Registered Party]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "6D";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "Input Services";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6D_Service, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Reverse Charge  or  GST Type Import with Party GST Category UIN/SEZ]" + Environment.NewLine +
                           "[Item Type in Service]" + Environment.NewLine +
                           "[Registered Party]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "6D";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "Inputs";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6D_Input, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Reverse Charge]" + Environment.NewLine +
                           "[Item Type not in Service, Asset]" + Environment.NewLine +
                           "[Registered Party]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 6E has only two rows, Capital Goods and Inputs. Imported services go to 6F.
            VarCIS = "Import of goods (including supplies from SEZs)";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6E";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "Capital Goods";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            // As with 4C and 4D, the "-" in data3 and data4 is written only inside the validity
            // check.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6E_Capital, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                // Import rows carry integrated tax and cess only, so the central and state columns
                // get "-".
                row["data3"] = "-";
                row["data4"] = "-";
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // The Import GST Type is shared with 6F. Item type (Asset, not Service/Asset, or
            // Service) decides which of the three import rows a purchase counts in.
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Import]" + Environment.NewLine +
                           "[Item Type in Asset]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // The second 6E row. Both 6E rows fall under the single "6E" entry in the 6I list.
            row = ds.Tables[0].NewRow();
            row["seq"] = "6E";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "Inputs";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6E_Input, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = "-";
                row["data4"] = "-";
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Import]" + Environment.NewLine +
                           "[Item Type not in Service, Asset]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 6F takes imported services from parties whose category is not UIN/SEZ. Services
            // imported from UIN/SEZ parties are counted under the 6B, 6C or 6D Input Services rows
            // instead.
            VarCIS = "Import of services (excluding inward supplies from SEZs)";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6F";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            // 6F is a single row with no credit-type split, so its type column is set to an empty
            // string.
            row["data2"] = "";
            row["ZoomType"] = 0;
            row["voucher_id"] = abGstinvalue;
            // Only igst and cess are read from the 6F result, matching the import rows in 6E.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_6F, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data3"] = "-";
                row["data4"] = "-";
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "[Purchase Voucher(Purchase Bill, Purchase CN, Expense Journal, Purchase DN)]" + Environment.NewLine +
                           "[GST Type in Import]" + Environment.NewLine +
                           "[Item Type in Service]" + Environment.NewLine +
                           "[Party GST Category not equal to UIN/SEZ]";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 6G and 6H set data2 to an empty string and have no query or Remark.
            VarCIS = "Input Tax credit received from ISD";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6G";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "";
            // 6G and 6H are not calculated and always show "-". They are still listed in the 6I
            // sum.
            row["data3"] = "-";
            row["data4"] = "-";
            row["data5"] = "-";
            row["data6"] = "-";
            ds.Tables[0].Rows.Add(row);
            // Reassigning VarCIS before each row keeps each row's description its own, as the
            // later single rows no longer share text.
            VarCIS = "Amount of ITC reclaimed (other than B above) under the provisions of the Act";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6H";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            row["data2"] = "";
            row["data3"] = "-";
            row["data4"] = "-";
            row["data5"] = "-";
            row["data6"] = "-";
            ds.Tables[0].Rows.Add(row);
            // 6I sets no RowType, unlike the section 4 and 5 sub-totals.
            VarCIS = "Sub-total (B to H above)";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6I";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            // 6I sums every row whose seq is 6B to 6H. This covers all three rows for each of 6B,
            // 6C and 6D, and both rows for 6E.
            GetSumofRowForSeq(ds, row, new List<String>() { "6B", "6C", "6D", "6E", "6F", "6G", "6H" });
            ds.Tables[0].Rows.Add(row);
            // The list order is 6I first, then the subtracted 6A, following "I - A" in the label.
            VarCIS = "Difference (I - A above)";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6J";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            // Difference I - A. The "-6A" entry is the subtracted term, and 6A is always empty
            // here.
            GetSumofRowForSeq(ds, row, new List<String>() { "6I", "-6A" });
            ds.Tables[0].Rows.Add(row);
            // 6K to 6M each show a description only. Any figures would have to be written into
            // them before 6N is built.
            VarCIS = "Transition Credit through TRAN-I (including revisions if any)";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6K";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            // 6K, 6L and 6M are added with a description only, so 6N and 6O are built from empty
            // rows.
            ds.Tables[0].Rows.Add(row);
            // Added between 6K and 6M so that the three transition and other rows stay in label
            // order ahead of 6N.
            VarCIS = "Transition Credit through TRAN-II";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6L";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            ds.Tables[0].Rows.Add(row);
            VarCIS = "Any other ITC availed but not specified above";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6M";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            ds.Tables[0].Rows.Add(row);
            // 6N is built only after 6K, 6L and 6M are all in the table.
            VarCIS = "Sub-total (K to M  above)";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6N";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            GetSumofRowForSeq(ds, row, new List<String>() { "6K", "6L", "6M" });
            ds.Tables[0].Rows.Add(row);
            // 6O is the last row under the "ITC availed" heading. Section 7 reassigns tmpseq right
            // after it.
            VarCIS = "Total ITC availed (I +  N above)";
            row = ds.Tables[0].NewRow();
            row["seq"] = "6O";
            row["title"] = tmpseq;
            row["data1"] = VarCIS;
            // 6O = 6I + 6N. Both are sub-totals added above, so this row must stay after them.
            GetSumofRowForSeq(ds, row, new List<String>() { "6I", "6N" });
            ds.Tables[0].Rows.Add(row);
            // All reversal rows 7A to 7I carry this heading.
            tmpseq = "07.Details of ITC Reversed and  Ineligible ITC as declared in returns filed during the financial year";
            row = ds.Tables[0].NewRow();
            // The reversal rows fill data2 to data6, but here data2 is "-" and data3 to data6 hold
            // the four tax amounts.
            row["seq"] = "7A";
            row["title"] = tmpseq;
            row["data1"] = "As per Rule 37";
            // Each of 7A to 7D and 7H has its own query subtype. 7E to 7G have none.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_7A, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                // Reversal rows have no taxable value, so data2 gets "-" when the query returned
                // data.
                row["data2"] = "-";
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            // Reversal remarks name a category code instead of voucher conditions, so the remark
            // mirrors the row's seq.
            remark = "ITC Reversal category is 7A";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 7B repeats the 7A pattern with its own query. Only the rule text, the subtype and
            // the category in the remark change.
            row = ds.Tables[0].NewRow();
            row["seq"] = "7B";
            row["title"] = tmpseq;
            row["data1"] = "As per Rule 39";
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_7B, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = "-";
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "ITC Reversal category is 7B";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 7C follows the same query, "-" and remark pattern as 7A.
            row = ds.Tables[0].NewRow();
            row["seq"] = "7C";
            row["title"] = tmpseq;
            row["data1"] = "As per Rule 42";
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_7C, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = "-";
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "ITC Reversal category is 7C";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 7D follows the same pattern. It is the last reversal row with a query before 7H.
            row = ds.Tables[0].NewRow();
            row["seq"] = "7D";
            row["title"] = tmpseq;
            row["data1"] = "As per Rule 43";
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_7D, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = "-";
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "ITC Reversal category is 7D";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 7E to 7G have no amounts, so their cells stay unset while their remarks are still
            // written.
            row = ds.Tables[0].NewRow();
            row["seq"] = "7E";
            row["title"] = tmpseq;
            row["data1"] = "As per section 17(5)";
            // 7E, 7F and 7G run no query. Their remark still names the reversal category the row
            // corresponds to.
            remark = "ITC Reversal category is 7E";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // Same description-and-remark-only layout as 7E.
            row = ds.Tables[0].NewRow();
            row["seq"] = "7F";
            row["title"] = tmpseq;
            row["data1"] = "Reversal of TRAN-I credit";
            remark = "ITC Reversal category is 7F";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "7G";
            row["title"] = tmpseq;
            row["data1"] = "Reversal of TRAN-II credit";
            remark = "ITC Reversal category is 7G";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 7H is the only row after 7D that runs a query. It uses the same "-" and four-tax
            // layout as 7A.
            row = ds.Tables[0].NewRow();
            row["seq"] = "7H";
            row["title"] = tmpseq;
            row["data1"] = "Other reversals (pl. specify)";
            // 7H is queried after 7E to 7G have been added, so the rows still appear in seq order.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_7H, out err, query_param);
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                row1 = ds1.Tables[0].Rows[0];
                row["data2"] = "-";
                row["data3"] = Math.Round(ABConvert.ToDouble(row1["cgst"]), 2);
                row["data4"] = Math.Round(ABConvert.ToDouble(row1["sgst"]), 2);
                row["data5"] = Math.Round(ABConvert.ToDouble(row1["igst"]), 2);
                row["data6"] = Math.Round(ABConvert.ToDouble(row1["cess"]), 2);
            }
            remark = "ITC Reversal category is 7H";
            row["Remark"] = remark;
            ds.Tables[0].Rows.Add(row);

            // 7I is added after all eight reversal rows, which its list needs.
            row = ds.Tables[0].NewRow();
            row["seq"] = "7I";
            row["title"] = tmpseq;
            row["data1"] = "Total ITC Reversed (A to H above)";
            // 7I sums all eight reversal rows, including 7E to 7G, which have no amounts.
            GetSumofRowForSeq(ds, row, new List<String>() { "7A", "7B", "7C", "7D", "7E", "7F", "7G", "7H" });
            ds.Tables[0].Rows.Add(row);
            // Section 8 rows have no query. Only their descriptions and the 8I and 8K sums are
            // set.
            tmpseq = "08.Other ITC related information";
            row = ds.Tables[0].NewRow();
            // 8A and 8B show descriptions only, and no sum in this method lists them.
            row["seq"] = "8A";
            row["title"] = tmpseq;
            row["data1"] = "ITC as per GSTR-2A (Table 3 & 5 thereof)";
            // Rows in section 8 are appended back to back with no blank line between them. Their
            // order is still their display order.
            ds.Tables[0].Rows.Add(row);
            row = ds.Tables[0].NewRow();
            row["seq"] = "8B";
            row["title"] = tmpseq;
            // 8B's description refers to 6(B) and 6(H), but the row itself is not summed from them
            // here.
            row["data1"] = "ITC as per sum total of 6(B) and 6(H) above";
            ds.Tables[0].Rows.Add(row);
            row = ds.Tables[0].NewRow();
            row["seq"] = "8C";
            row["title"] = tmpseq;
            // The period is written as the start year plus the last two digits of the end year.
            // For example, from 2023 and to 2024 gives "2023-24" and "April to September, 2024".
            // This only holds for end years from 2000 to 2099.
            row["data1"] = "ITC on inward supplies (other than imports and inward supplies liable to reverse charge but includes services received from SEZs) received during " + current_fy_from.Year + "-" + (current_fy_to.Year - 2000) + " but availed during April to September, " + current_fy_to.Year;
            ds.Tables[0].Rows.Add(row);
            row = ds.Tables[0].NewRow();
            row["seq"] = "8D";
            row["title"] = tmpseq;
            // 8D has no formula call, although its label describes A-(B+C).
            row["data1"] = "Difference [A-(B+C)]";
            ds.Tables[0].Rows.Add(row);
            row = ds.Tables[0].NewRow();
            row["seq"] = "8E";
            row["title"] = tmpseq;
            // 8E and 8F are listed by 8K, so they must stay above it.
            row["data1"] = "ITC available but not availed (out of D)";
            ds.Tables[0].Rows.Add(row);
            row = ds.Tables[0].NewRow();
            row["seq"] = "8F";
            row["title"] = tmpseq;
            row["data1"] = "ITC available but ineligible (out of D)";
            ds.Tables[0].Rows.Add(row);
            row = ds.Tables[0].NewRow();
            row["seq"] = "8G";
            row["title"] = tmpseq;
            // 8G and 8H are the two terms of 8I and must be added before it.
            row["data1"] = "IGST paid on import of goods (including supplies from SEZ)";
            ds.Tables[0].Rows.Add(row);
            row = ds.Tables[0].NewRow();
            row["seq"] = "8H";
            row["title"] = tmpseq;
            row["data1"] = "IGST credit availed on import of goods (as per 6(E) above)";
            ds.Tables[0].Rows.Add(row);
            row = ds.Tables[0].NewRow();
            row["seq"] = "8I";
            row["title"] = tmpseq;
            row["data1"] = "Difference (G-H)";
            // 8I = 8G - 8H. Neither 8G nor 8H is filled here.
            GetSumofRowForSeq(ds, row, new List<String>() { "8G", "-8H" });
            ds.Tables[0].Rows.Add(row);
            row = ds.Tables[0].NewRow();
            row["seq"] = "8J";
            row["title"] = tmpseq;
            // 8J's label says "Equal to I", but nothing copies 8I into it. It is added before 8K,
            // which lists it.
            row["data1"] = "ITC available but not availed on import of goods (Equal to I)";
            ds.Tables[0].Rows.Add(row);
            row = ds.Tables[0].NewRow();
            row["seq"] = "8K";
            row["title"] = tmpseq;
            row["data1"] = "Total ITC to be lapsed in current financial year (E + F + J)";
            // 8K adds 8E, 8F and 8J, which are all rows with a description only.
            GetSumofRowForSeq(ds, row, new List<String>() { "8E", "8F", "8J" });
            ds.Tables[0].Rows.Add(row);
            // Part IV heading. It stays on every remaining row, including the header and the
            // interest and fee rows.
            tmpseq = "09.Details of tax paid as declared in returns filed during the financial year";
            row = ds.Tables[0].NewRow();
            // Part IV uses seven data columns. data7 (Cess) exists only in this part.
            row["seq"] = "Pt. IV";
            row["title"] = tmpseq;
            row["data1"] = "Description";
            row["data2"] = "Tax Payable";
            row["data3"] = "Paid through cash";
            row["data4"] = "Central Tax";
            row["data5"] = "State Tax / UT Tax";
            row["data6"] = "Integrated Tax";
            row["data7"] = "Cess";
            ds.Tables[0].Rows.Add(row);


            // One query supplies every Part IV row. Each tax row picks its own line by
            // Description, so a missing Description leaves that row's amounts empty.
            ds1 = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_GSTR9_InputOutput_9, out err, query_param);

            // Part IV rows have an empty seq. No sub-total list refers to them, and they cannot be
            // picked by code.
            row = ds.Tables[0].NewRow();
            row["seq"] = "";
            row["title"] = tmpseq;
            row["data1"] = "Integrated Tax";
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                // The filter text must exactly match the Description value the query returns,
                // including spaces and the slash in "State/UT Tax".
                dr1 = ds1.Tables[0].Select("Description = 'Integrated Tax'");
                // The Length check means that when no row carries this Description, the tax row is
                // still added with only its data1 label.
                if (dr1 != null && dr1.Length > 0)
                {
                    // If more than one row matches, only the first one is used.
                    row1 = dr1[0];
                    // Part IV reads other result columns than the earlier sections: tax_payable,
                    // paid_in_cash and the itc_* credit columns.
                    row["data2"] = Math.Round(ABConvert.ToDouble(row1["tax_payable"]), 2);
                    row["data3"] = Math.Round(ABConvert.ToDouble(row1["paid_in_cash"]), 2);
                    // Integrated tax is the only tax row that fills all three credit columns
                    // (central, state and integrated).
                    row["data4"] = Math.Round(ABConvert.ToDouble(row1["itc_central_tax"]), 2);
                    row["data5"] = Math.Round(ABConvert.ToDouble(row1["itc_state_tax"]), 2);
                    row["data6"] = Math.Round(ABConvert.ToDouble(row1["itc_integrated_tax"]), 2);
                    // data7 holds cess credit, which applies only to the Cess row, so the tax rows
                    // put "-" there.
                    row["data7"] = "-";
                }
            }
            // The row is added even when ds1 is not valid or no Description matched. Part IV
            // always shows its four tax rows.
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "";
            row["title"] = tmpseq;
            row["data1"] = "Central Tax";
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                // Select is run again on the same ds1 table. No new query is made for each tax
                // row.
                dr1 = ds1.Tables[0].Select("Description = 'Central Tax'");
                if (dr1 != null && dr1.Length > 0)
                {
                    row1 = dr1[0];
                    row["data2"] = Math.Round(ABConvert.ToDouble(row1["tax_payable"]), 2);
                    row["data3"] = Math.Round(ABConvert.ToDouble(row1["paid_in_cash"]), 2);
                    row["data4"] = Math.Round(ABConvert.ToDouble(row1["itc_central_tax"]), 2);
                    // Central tax payable can be met from central or integrated credit, which is
                    // why the state column shows "-".
                    row["data5"] = "-";
                    // Integrated credit appears on all three of the Integrated, Central and
                    // State/UT rows, each read from its own matched result row.
                    row["data6"] = Math.Round(ABConvert.ToDouble(row1["itc_integrated_tax"]), 2);
                    row["data7"] = "-";
                }
            }
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "";
            row["title"] = tmpseq;
            row["data1"] = "State/UT Tax";
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                // The filter text has no spaces around the slash, unlike the "State Tax / UT Tax"
                // column caption.
                dr1 = ds1.Tables[0].Select("Description = 'State/UT Tax'");
                if (dr1 != null && dr1.Length > 0)
                {
                    row1 = dr1[0];
                    row["data2"] = Math.Round(ABConvert.ToDouble(row1["tax_payable"]), 2);
                    row["data3"] = Math.Round(ABConvert.ToDouble(row1["paid_in_cash"]), 2);
                    // State tax payable can be met from state or integrated credit, which is why
                    // the central column shows "-".
                    row["data4"] = "-";
                    // Only the state and integrated credit columns are read for this row.
                    row["data5"] = Math.Round(ABConvert.ToDouble(row1["itc_state_tax"]), 2);
                    row["data6"] = Math.Round(ABConvert.ToDouble(row1["itc_integrated_tax"]), 2);
                    row["data7"] = "-";
                }
            }
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row["seq"] = "";
            row["title"] = tmpseq;
            row["data1"] = "Cess";
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                // Cess is the last Description-matched row. The interest and fee rows after it
                // read the whole result instead.
                dr1 = ds1.Tables[0].Select("Description = 'Cess'");
                if (dr1 != null && dr1.Length > 0)
                {
                    row1 = dr1[0];
                    // tax_payable and paid_in_cash are read the same way as for the three tax
                    // rows.
                    row["data2"] = Math.Round(ABConvert.ToDouble(row1["tax_payable"]), 2);
                    row["data3"] = Math.Round(ABConvert.ToDouble(row1["paid_in_cash"]), 2);
                    // Cess is set only against cess credit (itc_cess). The other credit columns
                    // show "-".
                    row["data4"] = "-";
                    row["data5"] = "-";
                    row["data6"] = "-";
                    row["data7"] = Math.Round(ABConvert.ToDouble(row1["itc_cess"]), 2);
                }
            }
            // Added outside the validity check, like the other Part IV tax rows.
            ds.Tables[0].Rows.Add(row);

            // Starts at 0, so Interest shows 0 when ds1 is not valid or has no rows.
            double pperror_exception_charges_amount = 0;
            // Accumulates the late_fee column. Like the interest total, it stays 0 when no usable
            // result is returned.
            double salary_arrears_amount = 0;
            // Only read by the Penalty row below.
            double afe_fee_amount = 0;
            // Only read by the Other row below.
            double fee_fine_amount = 0;


            // Interest and late fee are added up across every row the Part IV query returns, not
            // taken from one Description.
            if (!AbValidateData.IsNotValidDataSet(ds1))
            {
                // Every returned row counts, whatever its Description. For example, interest
                // values of 10, 0 and 5 across three rows give 15.
                foreach (DataRow row2 in ds1.Tables[0].Rows)
                {
                    // The running total adds up unrounded values and is rounded once when written.
                    // For example, 0.004 + 0.004 = 0.008 prints as 0.01, whereas rounding each
                    // value first would give 0.
                    pperror_exception_charges_amount += ABConvert.ToDouble(row2["interest"]);
                    // late_fee is summed in the same pass and with the same rounding rule as
                    // interest.
                    salary_arrears_amount += ABConvert.ToDouble(row2["late_fee"]);
                }
            }

            // These four rows run no query of their own. They use only the totals computed above.
            row = ds.Tables[0].NewRow();
            row["seq"] = "";
            row["title"] = tmpseq;
            row["data1"] = "Interest";
            // data2 is the Tax Payable column for these rows. Interest goes there, and the credit
            // columns get "-".
            row["data2"] = Math.Round(pperror_exception_charges_amount, 2);
            // The cash column is written as 0 for the Interest, Late fee, Penalty and Other rows.
            row["data3"] = 0;
            // data4 to data7 are the credit columns, which do not apply to interest or fees.
            row["data4"] = "-"; ;
            row["data5"] = "-";
            row["data6"] = "-";
            row["data7"] = "-";
            ds.Tables[0].Rows.Add(row);

            // Late fee uses the same layout as Interest: the summed amount in data2, 0 in cash,
            // and "-" in data4 to data7.
            row = ds.Tables[0].NewRow();
            row["seq"] = "";
            row["title"] = tmpseq;
            row["data1"] = "Late fee";
            // Rounded to two places after the full sum, like Interest.
            row["data2"] = Math.Round(salary_arrears_amount, 2);
            row["data3"] = 0;
            row["data4"] = "-"; ;
            row["data5"] = "-";
            row["data6"] = "-";
            row["data7"] = "-";

            ds.Tables[0].Rows.Add(row);

            // Penalty and Other keep the same seven-column layout, so the Part IV table stays
            // rectangular.
            row = ds.Tables[0].NewRow();
            row["seq"] = "";
            row["title"] = tmpseq;
            row["data1"] = "Penalty";
            // afe_fee_amount and fee_fine_amount are never increased after they are declared, so
            // Penalty and Other always show 0.
            row["data2"] = Math.Round(afe_fee_amount, 2);
            row["data3"] = 0;
            row["data4"] = "-"; ;
            row["data5"] = "-";
            row["data6"] = "-";
            row["data7"] = "-";

            ds.Tables[0].Rows.Add(row);
            // The Other row is the last row added. The method ends once it is in the table.
            row = ds.Tables[0].NewRow();
            row["seq"] = "";
            row["title"] = tmpseq;
            row["data1"] = "Other";
            // Rounding 0 gives 0, so this cell shows 0 as long as fee_fine_amount is not changed.
            row["data2"] = Math.Round(fee_fine_amount, 2);
            row["data3"] = 0;
            row["data4"] = "-"; ;
            row["data5"] = "-";
            row["data6"] = "-";
            row["data7"] = "-";

            // After this Add, ds.Tables[0] holds the complete report in display order. Nothing is
            // returned, because the caller's DataSet is filled in place.
            ds.Tables[0].Rows.Add(row);
        }
    }
}
