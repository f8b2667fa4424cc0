/*
 * Reshapes report datasets after their queries run, rewriting ds in place or, for the mobile
 * rental register, the JSON on the return object. The GSTR-2A and GSTR-2B methods pivot per-party
 * rows into month columns, merge amounts fetched from taxpro_gstr2b into invoice rows, and colour
 * rows by their diff_ columns. The 2B colouring step reads the diff_ columns that the 2B detail
 * step writes, so where both are applied the detail step has to run first. Ratio analysis replaces
 * the whole dataset with one new table of figures and ratios. The stock, opening-balance and
 * loan-interest methods convert amounts, attach balances or tax codes, and fold rows per ledger.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace ABServer
{
    internal static partial class FABReportModifyDataset
    {
        #region GSTR2A&B

        /// <summary>
        /// Pivots rows of one party and one month into a single row per party, with three tax
        /// columns for each month of the filter period. Rows must arrive grouped by party_id,
        /// because a new output row starts whenever party_id differs from the previous row; a party
        /// split across non-adjacent rows yields two output rows. The non-month columns of each
        /// output row come from that party's first input row.
        /// </summary>
        private static void ModifyDatasetGSTR2AReconciliationPartyMonthSummary(DataSet ds, AbIReportFilter filter_data)
        {
            if (ABConvert.IsEmptyDataSet(ds)) return;

            var date_from = ABConvert.ToDateTimeFromString(filter_data.period_from.value);
            var date_to = ABConvert.ToDateTimeFromString(filter_data.period_to.value);

            // Column names use only the two-digit month, so a period from April to June adds the
            // 04_, 05_ and 06_ Align, GSTN and Diff columns. A period longer than twelve months
            // would repeat a name, and Columns.Add then throws DuplicateNameException.
            for (var i = date_from; i <= date_to; i = i.AddMonths(1))
            {
                var month_no = i.Month.ToString("D2");

                ds.Tables[0].Columns.Add(month_no + "_Align_Tax", typeof(double));
                ds.Tables[0].Columns.Add(month_no + "_GSTN_Tax", typeof(double));
                ds.Tables[0].Columns.Add(month_no + "_Diff_Tax", typeof(double));
            }

            // The copy is taken after the month columns are added, so its rows have the same
            // column count and ItemArray below copies every value by position. Clearing Rows keeps
            // the new schema for the rebuilt rows.
            var dtTemp = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();

            var temp_party_id = "";
            DataRow drNew = null;

            foreach (DataRow drTemp in dtTemp.Rows)
            {
                // temp_party_id starts empty, so the first row opens an output row as long as its
                // own party_id is not empty.
                if (ABConvert.ToString(drTemp["party_id"]) != temp_party_id)
                {
                    drNew = ds.Tables[0].NewRow();
                    drNew.ItemArray = drTemp.ItemArray;
                    ds.Tables[0].Rows.Add(drNew);

                    temp_party_id = ABConvert.ToString(drTemp["party_id"]);
                }

                // A for_month of 5 becomes "05". Rows whose month has no column, because it lies
                // outside the period, are skipped instead of failing.
                var column_name = ABConvert.ToInt32(drTemp["for_month"]).ToString("D2");
                if (ds.Tables[0].Columns.Contains(column_name + "_Align_Tax"))
                {
                    drNew[column_name + "_Align_Tax"] = drTemp["tax_amount"];
                    drNew[column_name + "_GSTN_Tax"] = drTemp["gstn_tax_amount"];
                    drNew[column_name + "_Diff_Tax"] = drTemp["diff_tax_amount"];
                }
            }
        }

        /// <summary>
        /// Applies the same pivot as the GSTR-2A version, with two differences: the copy is taken
        /// before the month columns exist, and month values are written without first checking that
        /// the column exists.
        /// </summary>
        private static void ModifyDatasetGSTR2BReconciliationPartyMonthSummary(DataSet ds, AbIReportFilter filter_data)
        {
            if (ABConvert.IsEmptyDataSet(ds)) return;

            // Because dtTemp lacks the month columns, its ItemArray is shorter than the target
            // row. Assigning it fills only the leading columns, and the month columns start as
            // DBNull.
            var dtTemp = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();

            var date_from = ABConvert.ToDateTimeFromString(filter_data.period_from.value);
            var date_to = ABConvert.ToDateTimeFromString(filter_data.period_to.value);

            for (var i = date_from; i <= date_to; i = i.AddMonths(1))
            {
                var month_no = i.Month.ToString("D2");

                ds.Tables[0].Columns.Add(month_no + "_Align_Tax", typeof(double));
                ds.Tables[0].Columns.Add(month_no + "_GSTN_Tax", typeof(double));
                ds.Tables[0].Columns.Add(month_no + "_Diff_Tax", typeof(double));
            }

            var temp_party_id = "";
            DataRow drNew = null;

            foreach (DataRow drTemp in dtTemp.Rows)
            {
                if (ABConvert.ToString(drTemp["party_id"]) != temp_party_id)
                {
                    drNew = ds.Tables[0].NewRow();
                    drNew.ItemArray = drTemp.ItemArray;
                    ds.Tables[0].Rows.Add(drNew);

                    temp_party_id = ABConvert.ToString(drTemp["party_id"]);
                }

                var column_name = ABConvert.ToInt32(drTemp["for_month"]).ToString("D2");
                // A for_month outside the filter period names a column that does not exist, and
                // the DataRow indexer then throws ArgumentException.
                drNew[column_name + "_Align_Tax"] = drTemp["tax_amount"];
                drNew[column_name + "_GSTN_Tax"] = drTemp["gstn_tax_amount"];
                drNew[column_name + "_Diff_Tax"] = drTemp["diff_tax_amount"];
            }
        }

        /// <summary>
        /// Marks a row Red when any of diff_camt, diff_samt or diff_iamt is non-zero, and Black
        /// otherwise; diff_csamt is not consulted. GetHashCode on an enum returns its underlying
        /// integer value, and that integer is what RowType stores.
        /// </summary>
        private static void ModifyDatasetGSTR2AReconciliation(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds)) return;

            foreach (DataRow dataRow in ds.Tables[0].Rows)
            {
                dataRow["RowType"] = ABConvert.ToDouble(dataRow["diff_camt"]) != 0
                    || ABConvert.ToDouble(dataRow["diff_samt"]) != 0
                    || ABConvert.ToDouble(dataRow["diff_iamt"]) != 0
                    ? AbReportRowType.Red.GetHashCode()
                    : AbReportRowType.Black.GetHashCode();
            }
        }

        /// <summary>
        /// Fills the gstn_ columns of each invoice row from the fetched 2B data, then recomputes
        /// the diff_ columns as the row's own amount minus the GSTN amount. The whole step is
        /// skipped when isMDBDataModeforService returns true, which leaves the dataset as queried.
        /// </summary>
        private static void ModifyDatasetGSTR2BReconciliationDetail(APIExtendedData apiData, DataSet ds, AbIReportFilter filter_data)
        {
            if (ABConvert.IsEmptyDataSet(ds)) return;
            string error_string = "";
            if (!ABGeneral.offlineparameters.isMDBDataModeforService())
            {
                // GSTN amounts are zeroed first, so rows with no match in the 2B data end with
                // gstn 0 and a diff equal to their own amount.
                foreach (DataRow dRow in ds.Tables[0].Rows)
                {
                    dRow["gstn_camt"] = 0;
                    dRow["gstn_samt"] = 0;
                    dRow["gstn_iamt"] = 0;
                    dRow["gstn_csamt"] = 0;
                }

                var from = ABConvert.ToDateTimeFromString(filter_data.period_from.value);
                var to = ABConvert.ToDateTimeFromString(filter_data.period_to.value);
                // str_to_date builds the first day of each upload month, so a month is included
                // only if that first day falls between the period bounds. A period starting on the
                // 15th leaves out that month's upload, while a period ending on the 15th still
                // includes its month.
                DataSet dsGSTR2B = FABDataService.GetMisc(apiData, "select *  " + 
                                                                  "from taxpro_gstr2b  " +
                                                                  "where enterprise_id = '" + apiData.enterprise_id + "' "  +
                                                                  "and Company_id = '" + apiData.company_id + "'  " +
                                                                  "and str_to_date(concat(upload_year, '-', upload_month, '-', '01'), '%Y-%m-%d') >= '" + from.ToString("yyyy-MM-dd 00:00:00") + "' " +
                                                                  "and str_to_date(concat(upload_year, '-', upload_month, '-', '01'), '%Y-%m-%d') <= '" + to.ToString("yyyy-MM-dd 00:00:00") + "'", DatabaseType.Online, out error_string, true);
                // If the fetch yields no usable data, the method returns after zeroing. The gstn_
                // columns then stay 0, but the diff_ columns keep their queried values.
                if (AbValidateData.IsNotValidDataSet(dsGSTR2B)) return;

      
 
                foreach (DataRow drAlign in ds.Tables[0].Rows)
                {
                    // Matches rows on ctin, and on ref_no against inum. Single quotes are doubled
                    // because Select parses a filter expression, where an unescaped quote would
                    // end the literal.
                    DataRow[] dr = dsGSTR2B.Tables[0].Select("ctin = '" + ABConvert.ToString(drAlign["ctin"]).Replace("'", "''") + "' and inum = '" + ABConvert.ToString(drAlign["ref_no"]).Replace("'", "''") + "'");
                    if (dr == null || dr.Length == 0) continue;

                    double camt = 0;
                    double samt = 0;
                    double iamt = 0;
                    double csamt = 0;

                    // EXPORT TYPE WILL BE CREDIT FOR CREDIT NOTE SO WE HAVE MINUS THE WHOLE VALUE WHICH HAS CREDIT IN IT
                    foreach (var drEach in dr)
                    {
                        // As a worked example, a matched row with camt 100 and a C-typed row with
                        // camt 30 give gstn_camt 100 - 30 = 70. When several rows match, their
                        // amounts are summed rather than overwritten.
                        camt += (ABConvert.ToString(drEach["inv_typ"]) == "C" ? -1 : 1) * ABConvert.ToDouble(drEach["camt"]);
                        samt += (ABConvert.ToString(drEach["inv_typ"]) == "C" ? -1 : 1) * ABConvert.ToDouble(drEach["samt"]);
                        iamt += (ABConvert.ToString(drEach["inv_typ"]) == "C" ? -1 : 1) * ABConvert.ToDouble(drEach["iamt"]);
                        csamt += (ABConvert.ToString(drEach["inv_typ"]) == "C" ? -1 : 1) * ABConvert.ToDouble(drEach["csamt"]);
                    }

                    drAlign["gstn_camt"] = camt;
                    drAlign["gstn_samt"] = samt;
                    drAlign["gstn_iamt"] = iamt;
                    drAlign["gstn_csamt"] = csamt;
                }

                // Runs over every row, matched or not, so each diff_ value is own minus gstn. For
                // example, camt 100 against gstn_camt 70 gives diff_camt 30.
                foreach (DataRow dRow in ds.Tables[0].Rows)
                {
                    dRow["diff_camt"] = ABConvert.ToDouble(dRow["camt"]) - ABConvert.ToDouble(dRow["gstn_camt"]); ;
                    dRow["diff_samt"] = ABConvert.ToDouble(dRow["samt"]) - ABConvert.ToDouble(dRow["gstn_samt"]); ;
                    dRow["diff_iamt"] = ABConvert.ToDouble(dRow["iamt"]) - ABConvert.ToDouble(dRow["gstn_iamt"]); ;
                    dRow["diff_csamt"] = ABConvert.ToDouble(dRow["csamt"]) - ABConvert.ToDouble(dRow["gstn_csamt"]); ;
                }
            }
        }

        /// <summary>
        /// Applies the same colouring rule as the GSTR-2A reconciliation to the 2B result: a
        /// non-zero diff_camt, diff_samt or diff_iamt turns the row Red.
        /// </summary>
        private static void ModifyDatasetGSTR2BReconciliation(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds)) return;

            foreach (DataRow dataRow in ds.Tables[0].Rows)
            {
                dataRow["RowType"] = ABConvert.ToDouble(dataRow["diff_camt"]) != 0
                    || ABConvert.ToDouble(dataRow["diff_samt"]) != 0
                    || ABConvert.ToDouble(dataRow["diff_iamt"]) != 0
                    ? AbReportRowType.Red.GetHashCode()
                    : AbReportRowType.Black.GetHashCode();
            }
        }

        #endregion

        /// <summary>
        /// Turns the flat rental booking table into a nested JSON list: groups, each holding
        /// delivery dates, each holding booking details. A null or failed result is returned
        /// untouched.
        /// </summary>
        internal static ABServiceRetObject ModifyDatasetRentalItemBookingRegisterForMobile(ABServiceRetObject retObject)
        {
            if (retObject == null || retObject.ReturnCode != APIReturnCode.Success)
                return retObject;

            // 27 dec 2017 we have done JSON DATA TABLE EXTN to again return the json depending on whether it is offline or on server
            retObject.JsonDataTableExtn = retObject.JsonDataTable;
            DataTable objDataTable = null;
            // In offline mode the DataTable is already on the object; otherwise it is rebuilt from
            // the JSON. A null table ends the method with JsonDataTable unchanged.
            if (offlineparameters.offlinemode)
            {
                objDataTable = retObject.objDataTable;
            }
            else
            {
                // 14 nov 2017, print service cannot return data table in this case, hence needs to regenerate it
                objDataTable = ABConvert.JsonToDataTable(retObject.JsonDataTable);
            }

            if (objDataTable == null)
                return retObject;
            // reorganize data accoring to group/delivery date/item
            // first of all assign all values to a dictionary
            // group_name/delivery_date/item_name

            Dictionary<string, Dictionary<string, List<RentalItemBookingDetail>>> groupDictionary = new Dictionary<string, Dictionary<string, List<RentalItemBookingDetail>>>();
            // this is group
            foreach (System.Data.DataRow drData in objDataTable.Rows)
            {
                // Keys are the raw string values, so delivery_date strings formatted differently
                // form separate date entries. Every row is added, so duplicate rows remain as
                // separate details.
                string group_name = ABConvert.ToString(drData["group_name"]);
                string delivery_date = ABConvert.ToString(drData["delivery_date"]);

                // if group is not defined, define it
                if (!groupDictionary.ContainsKey(group_name))
                {
                    groupDictionary.Add(group_name, new Dictionary<string, List<RentalItemBookingDetail>>());
                }

                if (!groupDictionary[group_name].ContainsKey(delivery_date))
                {
                    groupDictionary[group_name].Add(delivery_date, new List<RentalItemBookingDetail>());
                }

                // now add this items to the item list
                RentalItemBookingDetail drNew = new RentalItemBookingDetail();
                drNew.attribute1_name = ABConvert.ToString(drData["attribute1_name"]);
                drNew.delivery_date = ABConvert.ToString(drData["delivery_date"]);
                drNew.item_name = ABConvert.ToString(drData["item_name"]);
                drNew.group_name = ABConvert.ToString(drData["group_name"]);
                drNew.party_name = ABConvert.ToString(drData["party_name"]);
                drNew.ZoomType = ABConvert.ToInt32(drData["ZoomType"]);
                drNew.voucher_id = ABConvert.ToString(drData["voucher_id"]);
                drNew.Location = ABConvert.ToString(drData["Location"]);
                drNew.vdate = ABConvert.ToString(drData["vdate"]);
                groupDictionary[group_name][delivery_date].Add(drNew);
            }

            // The outer and inner lists follow the dictionaries' key enumeration, and each detail
            // list keeps the original row order within its group and date.
            List<RentalItemBookingInfo> lstGroupInfo = new List<RentalItemBookingInfo>();
            foreach (string groupKey in groupDictionary.Keys)
            {
                RentalItemBookingInfo groupInfo = new RentalItemBookingInfo();
                groupInfo.group_name = groupKey;

                groupInfo.delivery_date_list = new List<RentalItemBookingDateInfo>();
                foreach (string deliveryKey in groupDictionary[groupKey].Keys)
                {
                    RentalItemBookingDateInfo dateInfo = new RentalItemBookingDateInfo();
                    dateInfo.delivery_date = deliveryKey;
                    dateInfo.event_list = new List<RentalItemBookingDetail>();

                    foreach (RentalItemBookingDetail drNew in groupDictionary[groupKey][deliveryKey])
                    {
                        dateInfo.event_list.Add(drNew);
                    }
                    groupInfo.delivery_date_list.Add(dateInfo);
                }
                lstGroupInfo.Add(groupInfo);
            }

            // The nested list replaces JsonDataTable, while the flat table JSON stays in
            // JsonDataTableExtn.
            retObject.JsonDataTable = ABConvert.ClassToJson(lstGroupInfo);
            return retObject;
        }

        #region Ratio Analysis

        /// <summary>
        /// Totals ledger amounts for a fixed set of account codes and derives figures such as
        /// working capital, gross profit and net profit. It then replaces the whole dataset with a
        /// single table of figures and ratios.
        /// </summary>
        internal static void ModifyDatasetRatioAnalysis(DataSet ds)
        {
            // Every tracked code starts at 0, so codes absent from the data contribute 0 instead
            // of failing the later direct lookups such as keyFigures["41400000"].
            Dictionary<string, double> keyFigures = new Dictionary<string, double>();
            keyFigures.Add("11000000", 0); // Capital
            keyFigures.Add("13000000", 0); // A/P
            keyFigures.Add("23000000", 0); // A/R
            keyFigures.Add("23100000", 0); // Cash & Cash Equivalent
            keyFigures.Add("23200000", 0); // A/R
            keyFigures.Add("13100000", 0); // Sundry Creditors
            keyFigures.Add("12000000", 0); // Loans
            keyFigures.Add("31000000", 0); // Sales Account
            keyFigures.Add("41140000", 0); // Purchase Account
            keyFigures.Add("41150000", 0); // Purchase Account
            keyFigures.Add("41160000", 0); // Purchase Account
            keyFigures.Add("41210000", 0); // Purchase Account
            keyFigures.Add("42000000", 0); // Operating Cost
            keyFigures.Add("41110000", 0); // Opening Stock
            keyFigures.Add("41120000", 0); // Opening Stock
            keyFigures.Add("41130000", 0); // Opening Stock
            keyFigures.Add("41310000", 0); // Opening Stock
            keyFigures.Add("41320000", 0); // Opening Stock
            keyFigures.Add("41330000", 0); // Opening Stock
            keyFigures.Add("41340000", 0); // Opening Stock
            keyFigures.Add("41350000", 0); // Closing Stock
            keyFigures.Add("41360000", 0); // Closing Stock
            keyFigures.Add("41370000", 0); // Closing Stock
            keyFigures.Add("41380000", 0); // Closing Stock
            keyFigures.Add("41170000", 0); // Closing Stock
            keyFigures.Add("41180000", 0); // Closing Stock
            keyFigures.Add("41190000", 0); // Closing Stock
            keyFigures.Add("41400000", 0); // Direct Income
            keyFigures.Add("32000000", 0); // Other Income

            double stock_as_on_date = 0;

            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
            {
                if (ds.Tables.Contains("stock"))
                {
                    // Sums the optional stock table. The total is used only as a fallback for
                    // closing stock when the ledger-based closing stock is zero.
                    foreach (DataRow dr in ds.Tables["stock"].Rows)
                    {
                        stock_as_on_date += ABGeneral.ABConvert.ToDouble(dr["amount"]);
                    }
                }

                // Each row is checked at five hierarchy levels, p5 down to p1, and its amount is
                // added to every level whose code is tracked. A row with p3_code 23100000 and
                // p2_code 23000000 therefore adds to both totals.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string code_p5 = ABGeneral.ABConvert.ToString(dr["p5_code"]);
                    if (!string.IsNullOrWhiteSpace(code_p5))
                    {
                        if (keyFigures.ContainsKey(code_p5))
                        {
                            keyFigures[code_p5] += ABGeneral.ABConvert.ToDouble(dr["amount"]);
                        }
                    }

                    string code_p4 = ABGeneral.ABConvert.ToString(dr["p4_code"]);
                    if (!string.IsNullOrWhiteSpace(code_p4))
                    {
                        if (keyFigures.ContainsKey(code_p4))
                        {
                            keyFigures[code_p4] += ABGeneral.ABConvert.ToDouble(dr["amount"]);
                        }
                    }

                    string code_p3 = ABGeneral.ABConvert.ToString(dr["p3_code"]);
                    if (!string.IsNullOrWhiteSpace(code_p3))
                    {
                        if (keyFigures.ContainsKey(code_p3))
                        {
                            keyFigures[code_p3] += ABGeneral.ABConvert.ToDouble(dr["amount"]);
                        }
                    }

                    string code_p2 = ABGeneral.ABConvert.ToString(dr["p2_code"]);
                    if (!string.IsNullOrWhiteSpace(code_p2))
                    {
                        if (keyFigures.ContainsKey(code_p2))
                        {
                            keyFigures[code_p2] += ABGeneral.ABConvert.ToDouble(dr["amount"]);
                        }
                    }

                    string code_p1 = ABGeneral.ABConvert.ToString(dr["p1_code"]);
                    if (!string.IsNullOrWhiteSpace(code_p1))
                    {
                        if (keyFigures.ContainsKey(code_p1))
                        {
                            keyFigures[code_p1] += ABGeneral.ABConvert.ToDouble(dr["amount"]);
                        }
                    }
                }
            }

            // Figures and ratios share rows. Figures fill thirteen rows below, and the eight
            // ratios are written afterwards into rows 0 to 7 by position. Inserting or reordering
            // figure rows therefore changes which row each ratio lands on.
            DataTable resultDataTable = new DataTable();
            resultDataTable.Columns.Add("Figures_Description");
            resultDataTable.Columns.Add("Figures_Defination");
            resultDataTable.Columns.Add("Figures_Amount", typeof(double));
            resultDataTable.Columns.Add("Ratio_Description");
            resultDataTable.Columns.Add("Ratio_Defination");
            resultDataTable.Columns.Add("Ratio_Amount", typeof(double));
            resultDataTable.Columns.Add("RowType");
            resultDataTable.Columns.Add("voucher_id");
            resultDataTable.Columns.Add("ZoomType");

            DataRow dr_temp = null;

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Capital";
            dr_temp["Figures_Defination"] = "11000000";
            // GetKeyFigure receives the whole dictionary and the description text just assigned,
            // so that description string is its input for choosing the figure.
            var capital_amt = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            dr_temp["Figures_Amount"] = capital_amt;
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Working Capital";
            dr_temp["Figures_Defination"] = "23000000 - 13000000";
            var working_capital_amt = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            dr_temp["Figures_Amount"] = working_capital_amt;
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Cash & Cash Equivalent";
            dr_temp["Figures_Defination"] = "23100000";
            dr_temp["Figures_Amount"] = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Sundry Debtors";
            dr_temp["Figures_Defination"] = "23200000";
            dr_temp["Figures_Amount"] = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Sundry Creditors";
            dr_temp["Figures_Defination"] = "13100000";
            dr_temp["Figures_Amount"] = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Sales Accounts";
            dr_temp["Figures_Defination"] = "31000000";
            var sales_amt = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            dr_temp["Figures_Amount"] = sales_amt;
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Purchase Accounts";
            dr_temp["Figures_Defination"] = "41140000 + 41150000 + 41160000 + 41210000";
            var purchase_amt = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            dr_temp["Figures_Amount"] = purchase_amt;
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Closing Stock";
            dr_temp["Figures_Defination"] = "41350000 + 41360000 + 41370000 + 41380000 + 41170000 + 41180000 + 41190000";
            var closing_stock = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            // A zero ledger total falls back to the stock table sum, and the definition text is
            // changed to say so. That closing_stock value then feeds gross profit and the quick
            // ratio.
            if (closing_stock == 0)
            {
                dr_temp["Figures_Defination"] = "From Stock Valuation";
                closing_stock = stock_as_on_date;
            }
            dr_temp["Figures_Amount"] = closing_stock;
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Liability - Loans";
            dr_temp["Figures_Defination"] = "12000000";
            dr_temp["Figures_Amount"] = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Operating Cost";
            dr_temp["Figures_Defination"] = "42000000";
            var operating_cost = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            dr_temp["Figures_Amount"] = operating_cost;
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Opening Stock";
            dr_temp["Figures_Defination"] = "41110000 + 41120000 + 41130000 + 41310000 + 41320000 + 41330000 + 41340000";
            var opening_stock = GetKeyFigure(keyFigures, ABConvert.ToString(dr_temp["Figures_Description"]));
            dr_temp["Figures_Amount"] = opening_stock;
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Gross Profit";
            dr_temp["Figures_Defination"] = "Purchase + Opening - Closing - Sales + 41400000";
            // As a worked example, purchase 600, opening 100, closing 150, sales 1000 and 41400000
            // at 0 give 600 + 100 - 150 - 1000 = -450, which is negated to 450.
            var gross_profit = purchase_amt + opening_stock - closing_stock - sales_amt + keyFigures["41400000"];
            gross_profit = -1 * gross_profit;
            dr_temp["Figures_Amount"] = gross_profit;
            resultDataTable.Rows.Add(dr_temp);

            dr_temp = resultDataTable.NewRow();
            dr_temp["Figures_Description"] = "Net Profit";
            dr_temp["Figures_Defination"] = "Gross Profit + 32000000 - Operating Cost";
            // Continuing the example, other income 20 and operating cost 120 give 450 + 20 - 120 =
            // 350.
            var net_profit = gross_profit + keyFigures["32000000"] - operating_cost;
            dr_temp["Figures_Amount"] = net_profit;
            resultDataTable.Rows.Add(dr_temp);

            // rownum walks from row 0, so Current Ratio sits on the Capital row, Quick Ratio on
            // the Working Capital row, and so on through row 7.
            var rownum = 0;
            dr_temp = resultDataTable.Rows[rownum++];
            dr_temp["Ratio_Description"] = "Current Ratio";
            dr_temp["Ratio_Defination"] = "23000000 / 13000000";
            dr_temp["Ratio_Amount"] = (GetRatio(keyFigures["23000000"], keyFigures["13000000"]));

            dr_temp = resultDataTable.Rows[rownum++];
            dr_temp["Ratio_Description"] = "Quick Ratio";
            dr_temp["Ratio_Defination"] = "23000000 - Stock in Hand / 13000000";
            // Reduces 23000000 by closing_stock, which is the stock table sum when the fallback
            // above applied.
            dr_temp["Ratio_Amount"] = (GetRatio(keyFigures["23000000"] - closing_stock, keyFigures["13000000"]));

            dr_temp = resultDataTable.Rows[rownum++];
            dr_temp["Ratio_Description"] = "Debt/Equity Ratio";
            dr_temp["Ratio_Defination"] = "12000000 / (Capital Account + Net Profit)";
            dr_temp["Ratio_Amount"] = (GetRatio(keyFigures["12000000"], capital_amt + net_profit));

            dr_temp = resultDataTable.Rows[rownum++];
            dr_temp["Ratio_Description"] = "Gross Profit %";
            dr_temp["Ratio_Defination"] = "Gross Profit / Sales";
            // Percentages use plain double division, which does not throw; a zero sales total
            // yields Infinity or NaN here. With the example figures, 450 / 1000 * 100 gives 45.
            dr_temp["Ratio_Amount"] = Math.Round(gross_profit / sales_amt * 100, 2);

            dr_temp = resultDataTable.Rows[rownum++];
            dr_temp["Ratio_Description"] = "Net Profit %";
            dr_temp["Ratio_Defination"] = "Net Profit / Sales";
            dr_temp["Ratio_Amount"] = Math.Round(net_profit / sales_amt * 100, 2);

            dr_temp = resultDataTable.Rows[rownum++];
            dr_temp["Ratio_Description"] = "Operating Cost %";
            dr_temp["Ratio_Defination"] = "Operating Cost / Sales";
            dr_temp["Ratio_Amount"] = Math.Round(operating_cost / sales_amt * 100, 2);

            dr_temp = resultDataTable.Rows[rownum++];
            dr_temp["Ratio_Description"] = "Return On Investment %";
            dr_temp["Ratio_Defination"] = "Net Profit / (Capital Account + Net Profit)";
            // Uses capital plus net profit as the base. With capital 1000 and net profit 350, 350
            // / 1350 * 100 rounds to 25.93.
            dr_temp["Ratio_Amount"] = Math.Round(net_profit / (capital_amt + net_profit) * 100, 2);

            dr_temp = resultDataTable.Rows[rownum++];
            dr_temp["Ratio_Description"] = "Return On Working Capital %";
            dr_temp["Ratio_Defination"] = "Net Profit / Working Capital";
            dr_temp["Ratio_Amount"] = Math.Round(net_profit / working_capital_amt * 100, 2);

            // Clearing the tables drops the source rows and any stock table, which leaves the
            // result table as the dataset's only table.
            ds.Tables.Clear();
            ds.Tables.Add(resultDataTable);
        }

        #endregion


        #region Reports In Misc Table

        /// <summary>
        /// Converts the query's rate columns into per-unit averages. Unless isMDBDataModeforService
        /// returns true, it also fills tax_code_name for each item from a tax-info query bounded by
        /// the period end.
        /// </summary>
        private static void ModifyDatasetStockSummary(APIExtendedData apiData, AbMenuMaster ReportType, DataSet ds, AbIReportFilter filter_data)
        {
            if (ABConvert.IsEmptyDataSet(ds)) return;

            // AVG RATE = AMOUNT / QUANTITY INSTEAD OF QUANTITY/AMOUNT
            foreach (DataRow drTemp in ds.Tables[0].Rows)
            {
                // avg rate
                if (ABConvert.ToDouble(drTemp["during_issue"]) != 0)
                    drTemp["avg_sales_rate"] = ABConvert.ToDouble(drTemp["avg_sales_rate"]) / ABConvert.ToDouble(drTemp["during_issue"]);

                // avg_purchase_rate arrives holding an amount and is divided by the received
                // quantity, so an amount of 500 over 20 units gives 25. A zero quantity leaves the
                // column as the undivided amount, and avg_sales_rate above is handled the same way
                // against during_issue.
                if (ABConvert.ToDouble(drTemp["during_received"]) != 0)
                    drTemp["avg_purchase_rate"] = ABConvert.ToDouble(drTemp["avg_purchase_rate"]) / ABConvert.ToDouble(drTemp["during_received"]);
            }

            if (!ABGeneral.offlineparameters.isMDBDataModeforService())
            {
                string error_string = "";

                string item_id_list = "";
                // AddFilter builds the item restriction from the filter's item selection. The
                // resulting text is substituted into the query through a ReplaceInQuery parameter
                // instead of being bound as a value.
                item_id_list += FABReportService.AddFilter(apiData, ReportType,filter_data.item, " And mst_item.id IN ({0}) ");

                DataSet ds_tax_info = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_StockSummary_TaxInfo, out error_string,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Date, filter_data.period_to.value),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, item_id_list)
                );

                // Without tax info, the method returns with the rates already converted and
                // tax_code_name left as queried.
                if (AbValidateData.IsNotValidDataSet(ds_tax_info)) return;

                foreach (DataRow drAlign in ds.Tables[0].Rows)
                {
                    // Only the first matching tax row is used when an item has several.
                    DataRow[] dr = ds_tax_info.Tables[0].Select("item_id = '" + ABConvert.ToString(drAlign["item_id"]) + "'");
                    if (dr == null || dr.Length == 0) continue;

                    drAlign["tax_code_name"] = dr[0]["tax_code_name"];
                }
            }
        }

        #endregion


        #region Reports In General(General) Table

        /// <summary>
        /// Rebuilds each sub-ledger's opening amount and debit/credit flag from the balance rows in
        /// the second table.
        /// </summary>
        private static void ModifyDatasetOpeningBalanceSheetSubLedger(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds)) return;

            // Amounts are zeroed first, so rows with no matching balances, or an empty balance
            // table, report 0.
            foreach (DataRow dr in ds.Tables[0].Rows)
                dr["amount"] = 0;

            if (ds.Tables[1] == null) return;  // SHOULDNT COME
            if (ds.Tables[1].Rows.Count <= 0) return; // BALANCES ARE NOT THERE, that means unused ledger


            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                int subledger_party = ABConvert.ToInt32(dr["subledger_party"]);
                DataRow[] dr_balance = null;
                // subledger_party picks which id column of the balance table to match. A value
                // other than the four handled leaves dr_balance null, and the row keeps amount 0.
                if (subledger_party == (int)AbReportType.SubledgerWise)
                    dr_balance = ds.Tables[1].Select("sl_id = '" + ABConvert.ToGuid(dr["id"]) + "'");
                else if (subledger_party == (int)AbReportType.PartyWise)
                    dr_balance = ds.Tables[1].Select("party_id = '" + ABConvert.ToGuid(dr["id"]) + "'");
                else if (subledger_party == (int)AbReportType.SubPartyWise)
                    dr_balance = ds.Tables[1].Select("sub_party_id = '" + ABConvert.ToGuid(dr["id"]) + "'");
                else if (subledger_party == (int)AbReportType.WarehouseWise)
                    dr_balance = ds.Tables[1].Select("warehouse_id = '" + ABConvert.ToGuid(dr["id"]) + "'");

                if (dr_balance == null || dr_balance.Length == 0) continue;

                double amount = 0;
                // As a worked example, with main_parent_code 10000000, balances 50 and -80 sum to
                // -30, giving debit_credit 0 and amount 30. For any other code the sign flips, so
                // balances -300 and 100 give 200, debit_credit 0 and amount 200.
                double total_dr_cr = ((ABConvert.ToString(dr["main_parent_code"])) == "10000000") ? 1 : -1;
                foreach (DataRow dr1 in dr_balance)
                {
                    amount += total_dr_cr * ABConvert.ToDouble(dr1["balance"]);
                }

                if ((ABConvert.ToString(dr["main_parent_code"])) == "10000000")
                    dr["debit_credit"] = (amount >= 0) ? 1 : 0;
                else
                    dr["debit_credit"] = (amount >= 0) ? 0 : 1;
                dr["amount"] = Math.Abs(amount);
            }
        }

        #endregion

        /// <summary>
        /// Collapses loan interest rows into one row per LedgerID, with net Amount, net int_amount,
        /// a tds figure and a Dr./Cr. side. Grouping uses a dictionary, so a ledger's rows need not
        /// be adjacent.
        /// </summary>
        private static void ModifyDatasetLoanInterestSummary(APIExtendedData apiData, DataSet ds, DateTime ToDate)
        {
            if (ABConvert.IsEmptyDataSet(ds))
                return;
            // tds_rate is added before copying, so the copied rows can store the rate looked up
            // for each of them.
            ds.Tables[0].Columns.Add("tds_rate", typeof(double));
            var dtTemp = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();

            Dictionary<string, DataRow> ledgerDictionary = new Dictionary<string, DataRow>();
            DataRow ledgeDrEach = null;
            string tdsSection = string.Empty;

            foreach (DataRow drTemp in dtTemp.Rows)
            {
                var ledgerId = ABConvert.ToString(drTemp["LedgerID"]);
                var tds_section_id = ABConvert.ToString(drTemp["tds_section_id"]);
                // Looks up a rate for every input row, by its tds_section_id as of ToDate, so a
                // ledger with many rows makes that many lookups. The section name returned through
                // tdsSection is not used.
                double tds_rate = FABDataService.GetTDSInfo(apiData, tds_section_id, ABConvert.ToDateTimeString(ToDate), out tdsSection).rate;
                drTemp["tds_rate"] = tds_rate;
                if (!ledgerDictionary.ContainsKey(ledgerId))
                {
                    // The ledger's first row supplies every other column, including its tds_rate.
                    // Amount and int_amount are reset so the loop can accumulate them.
                    ledgeDrEach = ds.Tables[0].NewRow();
                    ledgeDrEach.ItemArray = drTemp.ItemArray;
                    ledgeDrEach["Amount"] = 0;
                    ledgeDrEach["int_amount"] = 0;
                    ds.Tables[0].Rows.Add(ledgeDrEach);
                    ledgerDictionary.Add(ledgerId, ledgeDrEach);
                }

                // Dr. rows add and all other rows subtract, so Dr. 1000 and Cr. 400 net to 600.
                if (ABConvert.ToString(drTemp["drcr"]) == "Dr.")
                {
                    ledgerDictionary[ledgerId]["Amount"] = ABConvert.ToDouble(ledgerDictionary[ledgerId]["Amount"]) + ABConvert.ToDouble(drTemp["Amount"]);
                    ledgerDictionary[ledgerId]["int_amount"] = ABConvert.ToDouble(ledgerDictionary[ledgerId]["int_amount"]) + ABConvert.ToDouble(drTemp["int_amount"]);
                }
                else
                {
                    ledgerDictionary[ledgerId]["Amount"] = ABConvert.ToDouble(ledgerDictionary[ledgerId]["Amount"]) - ABConvert.ToDouble(drTemp["Amount"]);
                    ledgerDictionary[ledgerId]["int_amount"] = ABConvert.ToDouble(ledgerDictionary[ledgerId]["int_amount"]) - ABConvert.ToDouble(drTemp["int_amount"]);
                }
                if (tds_rate != 0)
                {
                    // tds is recomputed after each row from the running signed int_amount. The
                    // value kept therefore comes from the last row with a non-zero rate, using
                    // that row's rate; net interest 500 at rate 10 gives 50.
                    ledgerDictionary[ledgerId]["tds"] = ABConvert.ToDouble(ledgerDictionary[ledgerId]["int_amount"]) * tds_rate / 100;
                }

            }

            foreach (string key in ledgerDictionary.Keys)
            {
                // A zero net counts as Dr. The side is taken from the signed total before Abs
                // removes the sign, so 600 stays Dr. 600 and -200 becomes Cr. 200.
                if (ABConvert.ToDouble(ledgerDictionary[key]["Amount"]) >= 0)
                {
                    ledgerDictionary[key]["drcr"] = "Dr.";
                }
                else
                    ledgerDictionary[key]["drcr"] = "Cr.";
                ledgerDictionary[key]["Amount"] = Math.Abs(ABConvert.ToDouble(ledgerDictionary[key]["Amount"]));
                ledgerDictionary[key]["int_amount"] = Math.Abs(ABConvert.ToDouble(ledgerDictionary[key]["int_amount"]));
            }
        }
    }
}
