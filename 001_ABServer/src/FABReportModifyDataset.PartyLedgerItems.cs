/*
 * Fills in or adds derived columns on report DataSets in place, one method per report type, and
 * each returns at once when the DataSet is empty. The two party-ledger methods run a second detail
 * query for the same period and filters, group its rows by voucher, and write an HTML block padded
 * with &nbsp; into each voucher's item_description. The ageing method can drop negative bills,
 * adds debit and credit columns and fills the ageing buckets through PlaceAgeing. The loan method
 * works out delay days and interest per row and then hands off to UpdateBalanceColumn. The
 * profitability and requisition methods derive profit, rate and shortage figures from columns the
 * report query already returned.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ABServer
{
    static partial class FABReportModifyDataset
    {
        #region PartyLedgerWithItemDetail

        /// <summary>
        /// For each voucher row in the report, finds its item lines in the detail query by matching
        /// voucher_id to vid and builds one text block from them. A voucher with no matching lines
        /// keeps its existing item_description.
        /// </summary>
        private static void ModifyDatasetPartyLedgerWithItemDetail(APIExtendedData apiData, AbMenuMaster ReportType, DataSet ds, AbIReportFilter filter_data)
        {
            // An empty report has no voucher rows to annotate, so the detail query is not run at
            // all.
            if (ABConvert.IsEmptyDataSet(ds))
                return;

            string message = "";

            // menu_invoices lists the underlying integer values of the voucher menu types as
            // comma-separated text, for substitution into the query. Only the Sales report type
            // selects the sales list; any other report type gets the purchase list.
            string menu_invoices;
            if (ReportType == AbMenuMaster.ReportPartyLedgerWithItemDetail_Sales)
            {
                menu_invoices = $"{AbMenuMaster.SalesInvoice.GetHashCode()}, {AbMenuMaster.DeliveryChallan.GetHashCode()}, {AbMenuMaster.SalesChallan.GetHashCode()}, {AbMenuMaster.SalesReturn.GetHashCode()}";
            }
            else
            {
                menu_invoices = $"{AbMenuMaster.PurchaseInvoice.GetHashCode()}, {AbMenuMaster.PurchaseReceipt.GetHashCode()}, {AbMenuMaster.PurchaseChallan.GetHashCode()}, {AbMenuMaster.PurchaseReturn.GetHashCode()}";
            }

            // Each AddFilter result is appended as text and substituted into the query through
            // ReplaceInQuery. The clauses refer to the aliases inv and P, so the
            // Rpt_PartyLedgerWithItemDetail query has to define them.
            string sql_filter = "";
            sql_filter += FABReportService.AddFilter(apiData, ReportType, filter_data.location, " And inv.branch_id IN ({0}) ");
            sql_filter += FABReportService.AddFilter(apiData, ReportType, filter_data.party, " And P.id IN ({0}) ");

            // Parameters go in this order: enterprise, company, period from, period to, then the
            // two text replacements. The POS method below uses the same query sub-type with a
            // different menu list.
            DataSet ds_att_inv_details = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_PartyLedgerWithItemDetail, out message,
                new QueryParamML[]
                {
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Date, filter_data.period_from.value),
                    new QueryParamML(ParamTypeML.Date, filter_data.period_to.value),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, menu_invoices),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, sql_filter)
                }
            );

            // If the detail query returns nothing usable, ds is left exactly as it came in.
            if (AbValidateData.IsNotValidDataSet(ds_att_inv_details))
                return;

            // headerdetail is built once and reused at the top of every voucher's block.
            string headerdetail = "";
            string spacer = "&nbsp;";

            AbIInventorySetup inventory_setup = ServerStatic.GetCompanyInventorySetup(apiData);
            string selected_attributes = ABConvert.ToString(filter_data.chkcmbMisc1.value);
            List<int> attribute_sequences = new List<int>();

            // Only applicable attributes are considered. A blank chkcmbMisc1 selection takes every
            // applicable one.
            if (inventory_setup.item_document_attribute != null && inventory_setup.item_document_attribute.Count > 0)
            {
                foreach (ABCustomFields field in inventory_setup.item_document_attribute)
                {
                    if (field.is_applicable)
                    {
                        // The match is a substring test on the selection text. For a selection of
                        // "10", sequences 1, 0 and 10 all pass.
                        if (string.IsNullOrWhiteSpace(selected_attributes) || selected_attributes.Contains(field.sequence.ToString()))
                        {
                            // Captions are padded to 10 characters so the columns line up in HTML.
                            // The sequence is recorded so that each line reads
                            // attrib_name_<sequence> in the same order as the header.
                            headerdetail += ABConvert.PadLeft(field.caption, 10, spacer) + "  ";
                            attribute_sequences.Add(field.sequence);
                        }
                    }
                }
            }

            foreach (DataRow voucher_dr in ds.Tables[0].Rows)
            {
                // Sorting by detail_id keeps all lines of one item detail next to each other,
                // which the change test below depends on.
                DataRow[] rows = ds_att_inv_details.Tables[0].Select($"vid = '{voucher_dr["voucher_id"].ToString()}'", "detail_id");

                if (rows?.Length > 0)
                {
                    string item_amount = "";
                    item_amount += headerdetail + "<br><br>";
                    string dt_id = "";
                    foreach (DataRow dr in rows)
                    {
                        string dt_id_new = dr["detail_id"].ToString();
                        // dt_id holds the previous detail_id, so the bold heading with item name
                        // and qty, rate and amount rounded to 2 decimals is written only when the
                        // id changes. Example: ids A, A, B give two headings and three attribute
                        // lines.
                        if (dt_id != dt_id_new)
                        {
                            item_amount +=
                            "<b>" +
                            ABConvert.PadLeft(dr["item_name"].ToString(), 20, spacer) + "  " +
                            ABConvert.PadRight(Math.Round(ABConvert.ToDouble(dr["qty"]), 2).ToString(), 8, spacer) + "  " +
                            ABConvert.PadRight(Math.Round(ABConvert.ToDouble(dr["rate"]), 2).ToString(), 8, spacer) + "  " +
                            ABConvert.PadRight(Math.Round(ABConvert.ToDouble(dr["amount"]), 2).ToString(), 10, spacer) + "  " +
                            "</b><br>";

                            item_amount += "----------------------------------------------------------<br>";
                        }

                        dt_id = dt_id_new;

                        // Writes one column per selected attribute, in the header's order. Each
                        // must exist as an attrib_name_<n> column in the detail result.
                        foreach (int sequence in attribute_sequences)
                        {
                            item_amount += ABConvert.PadLeft(dr["attrib_name_" + sequence].ToString(), 10, spacer) + "  ";
                        }

                        item_amount +=
                            ABConvert.PadRight(dr["barcode_qty"].ToString(), 8, spacer) + "  " +
                            ABConvert.PadRight(dr["barcode_pack_qty"].ToString(), 8, spacer) + "  " +
                            ABConvert.PadRight(dr["barcode_gpack_qty"].ToString(), 8, spacer) + "  ";

                        // The last column shows the sales rate for the Sales report and the
                        // purchase rate for every other type.
                        if (ReportType == AbMenuMaster.ReportPartyLedgerWithItemDetail_Sales)
                            item_amount += ABConvert.PadRight(dr["sales_rate"].ToString(), 8, spacer) + "  ";
                        else
                            item_amount += ABConvert.PadRight(dr["pur_rate"].ToString(), 8, spacer) + "  ";

                        item_amount += "<br>";
                    }

                    // In MDB data mode the text goes through ABConvert.LeftString with a length of
                    // 250 before it is stored. Otherwise the whole block is kept.
                    if (offlineparameters.isMDBDataModeforService())
                        voucher_dr["item_description"] = ABConvert.LeftString(item_amount, Math.Min(250, 250));
                    else
                        voucher_dr["item_description"] = item_amount;
                }
            }
        }

        #endregion

        #region POSPartyLedgerWithItemDetail

        /// <summary>
        /// POS variant of the method above. It queries only POS sales vouchers, writes no attribute
        /// header, always prints five attribute columns and the sales rate, and stores the text
        /// without a length limit.
        /// </summary>
        private static void ModifyDatasetPOSPartyLedgerWithItemDetail(APIExtendedData apiData, AbMenuMaster ReportType, DataSet ds, AbIReportFilter filter_data)
        {
            if (ABConvert.IsEmptyDataSet(ds))
                return;

            string message = "";

            string menu_invoices;
            // A single menu value, so the substituted list has one entry.
            menu_invoices = $"{AbMenuMaster.POSSales.GetHashCode()}";

            string sql_filter = "";
            sql_filter += FABReportService.AddFilter(apiData, ReportType, filter_data.location, " And inv.branch_id IN ({0}) ");
            sql_filter += FABReportService.AddFilter(apiData, ReportType, filter_data.party, " And P.id IN ({0}) ");

            DataSet ds_att_inv_details = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_PartyLedgerWithItemDetail, out message,
                new QueryParamML[]
                {
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Date, filter_data.period_from.value),
                    new QueryParamML(ParamTypeML.Date, filter_data.period_to.value),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, menu_invoices),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, sql_filter)
                }
            );

            if (AbValidateData.IsNotValidDataSet(ds_att_inv_details))
                return;

            string spacer = "&nbsp;";


            foreach (DataRow voucher_dr in ds.Tables[0].Rows)
            {

                // Same voucher-to-detail match as the method above. The detail_id order again
                // groups each item's lines.
                DataRow[] rows = ds_att_inv_details.Tables[0].Select($"vid = '{voucher_dr["voucher_id"].ToString()}'", "detail_id");

                if (rows?.Length > 0)
                {
                    string item_amount = "";
                    string dt_id = "";
                    foreach (DataRow dr in rows)
                    {
                        string dt_id_new = dr["detail_id"].ToString();
                        // Prints a heading only when detail_id changes from the previous row. The
                        // first row always gets one because dt_id starts empty.
                        if (dt_id != dr["detail_id"].ToString())
                        {
                            item_amount +=
                            "<b>" +
                            ABConvert.PadLeft(dr["item_name"].ToString(), 20, spacer) + "  " +
                            ABConvert.PadRight(Math.Round(ABConvert.ToDouble(dr["qty"]), 2).ToString(), 8, spacer) + "  " +
                            ABConvert.PadRight(Math.Round(ABConvert.ToDouble(dr["rate"]), 2).ToString(), 8, spacer) + "  " +
                            ABConvert.PadRight(Math.Round(ABConvert.ToDouble(dr["amount"]), 2).ToString(), 10, spacer) + "  " +
                            "</b>";

                            item_amount += "<br>------------------------------------<br>";
                        }

                        dt_id = dt_id_new;

                        // Attribute columns 1 to 5 are fixed here, whatever the inventory setup
                        // says. The detail result therefore has to carry all five.
                        item_amount +=
                            ABConvert.PadLeft(dr["attrib_name_1"].ToString(), 10, spacer) + "  " +
                            ABConvert.PadLeft(dr["attrib_name_2"].ToString(), 10, spacer) + "  " +
                            ABConvert.PadLeft(dr["attrib_name_3"].ToString(), 10, spacer) + "  " +
                            ABConvert.PadLeft(dr["attrib_name_4"].ToString(), 10, spacer) + "  " +
                            ABConvert.PadLeft(dr["attrib_name_5"].ToString(), 10, spacer) + "  " +
                            ABConvert.PadRight(dr["barcode_qty"].ToString(), 8, spacer) + "  " +
                            ABConvert.PadRight(dr["barcode_pack_qty"].ToString(), 8, spacer) + "  " +
                            ABConvert.PadRight(dr["barcode_gpack_qty"].ToString(), 8, spacer) + "  " +
                            ABConvert.PadRight(dr["sales_rate"].ToString(), 8, spacer) + "  ";

                        item_amount += "<br>";

                    }

                    voucher_dr["item_description"] = item_amount;
                }
            }
        }

        #endregion

        #region CustomerVendorAgeingAnalyses_BilltoBill

        /// <summary>
        /// Prepares bill-to-bill ageing rows. It can remove negative bills, resets and refills the
        /// ageing buckets from date_diff and the outstanding amount, and splits the outstanding
        /// amount into debit and credit columns according to the report type.
        /// </summary>
        private static void ModifyDatasetCustomerVendorAgeingAnalyses_BilltoBill(APIExtendedData apiData, AbMenuMaster ReportType, DataSet ds, bool skip_negative_bill)
        {
            if (ABConvert.IsEmptyDataSet(ds))
                return;

            // Bucket boundaries come from the general setup. The customer list is used only for
            // the customer report type, and every other type uses the vendor list.
            List<int> ageings = null;
            if(ReportType == AbMenuMaster.ReportCustomeAgeingAnalysesBilltoBill)
                ageings = ServerStatic.GetCompanyGeneralSetup(apiData).customer_ageing;
            else
                ageings = ServerStatic.GetCompanyGeneralSetup(apiData).vendor_ageing;

            // Copy keeps the schema, Rows.Clear empties the copy, and only rows with bill_amount
            // of zero or more are added back by value. ds.Tables.Clear then removes every table in
            // ds, so only the filtered table is left.
            if (skip_negative_bill)
            {
                DataTable dt = ds.Tables[0].Copy();
                dt.Rows.Clear();
                foreach(DataRow dr in ds.Tables[0].Rows)
                {
                    if (ABConvert.ToDouble(dr["bill_amount"]) >= 0)
                    {
                        DataRow dr2 = dt.NewRow();
                        dr2.ItemArray = dr.ItemArray;
                        dt.Rows.Add(dr2);
                    }
                }

                ds.Tables.Clear();
                ds.Tables.Add(dt.Copy());
            }

            // Columns are added after the filtering so they exist on the replacement table.
            // Calling this twice on the same DataSet would fail with duplicate column names.
            ds.Tables[0].Columns.Add("bill_amount_debit", typeof(double));
            ds.Tables[0].Columns.Add("bill_amount_fc_debit", typeof(double));
            ds.Tables[0].Columns.Add("bill_amount_credit", typeof(double));
            ds.Tables[0].Columns.Add("bill_amount_fc_credit", typeof(double));

            ds.Tables[0].Columns.Add("outstanding_amount_debit", typeof(double));
            ds.Tables[0].Columns.Add("outstanding_amount_fc_debit", typeof(double));
            ds.Tables[0].Columns.Add("outstanding_amount_credit", typeof(double));
            ds.Tables[0].Columns.Add("outstanding_amount_fc_credit", typeof(double));


            foreach (DataRow dr in ds.Tables[0].Rows)
            {

                // Every bucket is reset to 0 before PlaceAgeing runs, so the table must already
                // have not_due and Ageing1 to Ageing7.
                dr["not_due"] = 0;
                dr["Ageing1"] = 0;
                dr["Ageing2"] = 0;
                dr["Ageing3"] = 0;
                dr["Ageing4"] = 0;
                dr["Ageing5"] = 0;
                dr["Ageing6"] = 0;
                dr["Ageing7"] = 0;

                // Passes the days from date_diff, the outstanding amount, the boundary list and
                // the "Ageing" column prefix.
                PlaceAgeing(dr, ABConvert.ToInt32(dr["date_diff"]), ABConvert.ToDouble(dr["outstanding_amount"]), ageings, true, "Ageing");


                // Payable: an outstanding amount of zero or less goes to debit as its absolute
                // value, and a positive one goes to credit. For example, -500 gives a debit of 500
                // and 300 gives a credit of 300. Report types other than the two checked here
                // leave all four outstanding columns as DBNull.
                if (ReportType == AbMenuMaster.ReportCustomerVendor_AgeingAnalyses_BilltoBill_Payable)
                {
                    if (ABConvert.ToDouble(dr["outstanding_amount"]) <= 0)
                    {
                        dr["outstanding_amount_debit"] = Math.Abs(ABConvert.ToDouble(dr["outstanding_amount"]));
                        dr["outstanding_amount_fc_debit"] = Math.Abs(ABConvert.ToDouble(dr["outstanding_amount_fc"]));
                    }
                    else
                    {
                        dr["outstanding_amount_credit"] = dr["outstanding_amount"];
                        dr["outstanding_amount_fc_credit"] = dr["outstanding_amount_fc"];
                    }
                }
                else if (ReportType == AbMenuMaster.ReportCustomeAgeingAnalysesBilltoBill)
                {
                    // Customer: an outstanding amount of zero or more is a debit, and a negative
                    // one becomes a positive credit. The fc columns follow the same split.
                    if (ABConvert.ToDouble(dr["outstanding_amount"]) >= 0)
                    {
                        dr["outstanding_amount_debit"] = dr["outstanding_amount"];
                        dr["outstanding_amount_fc_debit"] = dr["outstanding_amount_fc"];
                    }
                    else
                    {
                        dr["outstanding_amount_credit"] = Math.Abs(ABConvert.ToDouble(dr["outstanding_amount"]));
                        dr["outstanding_amount_fc_credit"] = Math.Abs(ABConvert.ToDouble(dr["outstanding_amount_fc"]));
                    }
                }
            }
        }

        #endregion

        #region LoanInterestDetail

        /// <summary>
        /// Works out delay days, the Dr./Cr. side, the unsigned amount and the signed interest for
        /// every row, and then updates the balance column.
        /// </summary>
        private static void ModifyDatasetLoanInterestDetail(DataSet ds, DateTime dtTo)
        {
            if (ABConvert.IsEmptyDataSet(ds))
                return;

            int i = 0;
            int drcr = 0;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                //Calculate Delay Days
                i = dtTo.Subtract(ABConvert.ToDateTime(dr["vdate"])).Days + 1;

                dr["delay_days"] = i;

                // The side is recorded before the amount is made positive. The interest formulas
                // then work on the magnitude, and the sign is put back at the end.
                drcr = ABConvert.ToDouble(dr["Amount"]) >= 0 ? 0 : 1;
                dr["drcr"] = drcr == 0 ? "Dr." : "Cr.";

                dr["Amount"] = Math.Abs(ABConvert.ToDouble(dr["Amount"]));

                //Calculate Amount
                double int_amount = 0;
                // The rate is stored as a percent and converted to a fraction. Delay is measured
                // on a 365-day year.
                double int_rate = ABConvert.ToDouble(dr["loan_roi"]) / 100;
                double delay_year = ((double)i) / 365;

                // Any loan_calculation other than Simple takes the compound branch. Simple
                // example: 10000 at 12% for 31 days gives 10000 × 0.12 × 31/365 ≈ 101.92.
                if (ABConvert.ToInt32(dr["loan_calculation"]) == AbLoanCalculation.Simple.GetHashCode())
                {
                    int_amount = ABConvert.ToDouble(dr["Amount"]) * int_rate * delay_year;
                }
                else
                {
                    // discount is the number of compounding periods per year. An unrecognised
                    // value keeps 1, which behaves as yearly.
                    double discount = 1;

                    switch ((AbLoanCompoundingOn)ABConvert.ToInt32(dr["loan_compounding_on"]))
                    {
                        case AbLoanCompoundingOn.Daily:         //Daily
                            discount = 365;
                            break;
                        case AbLoanCompoundingOn.Monthly:       //Monthly
                            discount = 12;
                            break;
                        case AbLoanCompoundingOn.Quaterly:      //Quaterly
                            discount = 4;
                            break;
                        case AbLoanCompoundingOn.Yearly:      //Yearly
                            discount = 1;
                            break;
                    }

                    // Computes A(1+r/n)^(n·t) − A. Example: 10000 at 12% compounded monthly for
                    // 365 days gives 10000 × 1.01^12 − 10000 ≈ 1268.25.
                    int_amount = ABConvert.ToDouble(dr["Amount"]) * Math.Pow((1 + (int_rate / discount)), (discount * delay_year));
                    int_amount -= ABConvert.ToDouble(dr["Amount"]);
                }

                // Interest on Cr. rows is stored as negative, so the balance nets credits against
                // debits.
                int_amount = (drcr == 0 ? int_amount : -int_amount);

                dr["int_amount"] = int_amount;
            }

            // Called only after every row has its final int_amount. The arguments are the
            // grouping, amount and balance column names.
            UpdateBalanceColumn(ds, "LedgerID", "int_amount", "Balance");
        }

        #endregion

        #region ModifyDatasetItemwiseProfitability

        /// <summary>
        /// Adds opening and closing stock values from the OpeningValuation and ClosingValuation
        /// tables, which must both be in ds, and derives profit and profit percent per item or
        /// group.
        /// </summary>
        private static void ModifyDatasetItemwiseProfitability(DataAccess.GetQuerySubType QueryType, DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
                return;

            // The valuation tables are keyed by group_id for the group-wise stock-based query and
            // by item_id for every other query. Either key is matched against the report row's id.
            string col_id = (QueryType == DataAccess.GetQuerySubType.Rpt_ItemGroupwiseProfitabilityStockBased ? "group_id" : "item_id");
            double amount = 0;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Defaults mean a row with no valuation rows reads 0 rather than DBNull.
                dr["opening_amount"] = 0;
                dr["closing_amount"] = 0;
                dr["profit_amount"] = 0;
                dr["profit_per"] = 0;

                DataRow[] rows_ov = ds.Tables["OpeningValuation"].Select($"{col_id} = '{dr["id"].ToString()}'");
                if (rows_ov?.Length > 0)
                {
                    // amount is shared across rows and tables, so it is reset before each sum.
                    amount = 0;
                    foreach (DataRow valid in rows_ov)
                    {
                        amount += ABConvert.ToDouble(valid["amount"]);
                    }

                    dr["opening_amount"] = amount;
                }

                DataRow[] rows_cv = ds.Tables["ClosingValuation"].Select($"{col_id} = '{dr["id"].ToString()}'");
                if (rows_cv?.Length > 0)
                {
                    amount = 0;
                    foreach (DataRow valid in rows_cv)
                    {
                        amount += ABConvert.ToDouble(valid["amount"]);
                    }

                    dr["closing_amount"] = amount;
                }

                // Profit is closing + issue − opening − received. Example: opening 1000, received
                // 5000, issue 4500 and closing 2000 give 500.
                dr["profit_amount"] = (ABConvert.ToDouble(dr["closing_amount"]) + ABConvert.ToDouble(dr["issue_amount"]) - ABConvert.ToDouble(dr["opening_amount"]) - ABConvert.ToDouble(dr["received_amount"]));

                // The percent is taken on issue_amount, so the example gives 500/4500 × 100 ≈
                // 11.11. An issue_amount of zero gives 0.
                if (ABConvert.ToDouble(dr["issue_amount"]) != 0)
                    dr["profit_per"] = ABConvert.ToDouble(dr["profit_amount"]) / ABConvert.ToDouble(dr["issue_amount"]) * 100;
                else
                    dr["profit_per"] = 0;
            }
        }

        #endregion

        #region Material Requisition Planning

        /// <summary>
        /// Keeps only rows whose shortage is positive. The rows are iterated from a copy because
        /// the original table is emptied first.
        /// </summary>
        private static void ModifyDatasetMaterialRequisitionPlanning(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
                return;

            DataTable dt = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();
            foreach (DataRow dr in dt.Rows)
            {
                // shortage is set on the copy's row before ItemArray is copied, so each kept row
                // carries it. Example: projected 100 + minimum 20 − closing 90 = 30 is kept, while
                // a closing stock of 150 gives −30 and the row is dropped.
                dr["shortage"] = (ABConvert.ToDouble(dr["projected_sales"]) + ABConvert.ToDouble(dr["minimum_level"]) - ABConvert.ToDouble(dr["closing_stock"]));
                if (ABConvert.ToDouble(dr["shortage"]) > 0)
                {
                    DataRow dr2 = ds.Tables[0].NewRow();
                    dr2.ItemArray = dr.ItemArray;
                    ds.Tables[0].Rows.Add(dr2);
                }
            }
        }

        #endregion

        #region Itemwise Profitability - Attribute Based

        /// <summary>
        /// Profit is sales minus cost, and the percent is taken on sales. Example: sales 800 and
        /// cost 600 give 200 and 25%. Zero sales gives a percent of 0.
        /// </summary>
        private static void ModifyDataset_ItemwiseProfitabilityAttributeBased(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
                return;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                double qty = ABConvert.ToDouble(dr["qty"]);
                double sales_amount = ABConvert.ToDouble(dr["sales_amount"]);
                dr["profit_amount"] = (sales_amount - ABConvert.ToDouble(dr["cost_amount"]));

                if (sales_amount != 0)
                    dr["profit_per"] = ABConvert.ToDouble(dr["profit_amount"]) / sales_amount * 100;
                else
                    dr["profit_per"] = 0;
            }
        }

        #endregion

        #region Itemwise Profitability - Sales Based

        /// <summary>
        /// Derives per-unit rates and profit when qty is non-zero. Example: qty 4, sales 800 and
        /// cost 600 give a sales rate of 200, a cost rate of 150, a profit of 200 and 25%.
        /// </summary>
        private static void ModifyDatasetItemwiseProfitabilitySalesBased(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
                return;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                double qty = ABConvert.ToDouble(dr["qty"]);
                double sales_amount = ABConvert.ToDouble(dr["sales_amount"]);
                if (qty != 0)
                {
                    dr["sales_rate"] = sales_amount / qty;
                    dr["cost_rate"] = ABConvert.ToDouble(dr["cost_amount"]) / qty;
                    dr["profit_amount"] = (sales_amount - ABConvert.ToDouble(dr["cost_amount"]));

                    if (sales_amount != 0)
                        dr["profit_per"] = ABConvert.ToDouble(dr["profit_amount"]) / sales_amount * 100;
                    else
                        dr["profit_per"] = 0;
                }
                else
                {
                    // With zero qty the rates cannot be divided out, so the rates, profit and
                    // percent are zeroed, and cost_amount is zeroed as well.
                    dr["sales_rate"] = 0;
                    dr["profit_amount"] = 0;
                    dr["profit_per"] = 0;
                    dr["cost_rate"] = 0;
                    dr["cost_amount"] = 0;
                }
            }
        }

        #endregion
    }
}
