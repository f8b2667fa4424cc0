/*
 * Reshapes report DataSets in place after they are loaded, each method handling one report: it
 * reformats dates, computes currency gain or loss, flips signs on credit entries, derives rates
 * and day counts, and filters marketplace settlement rows. Most methods return at once when
 * AbValidateData rejects the DataSet and otherwise work on Tables[0] row by row. The voucher-type
 * summary and both stock-trial methods pivot rows into columns: they copy Tables[0], clear it, and
 * rebuild one row per group key from the copy. The stock-trial methods return the pipe-joined
 * names of the warehouses that received the numbered columns, so the caller can label them.
 */
#region Imports
using ABGeneral;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using SendGrid;
using SendGrid.Helpers.Mail;
using StackExchange.Redis;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
#endregion

namespace ABServer
{
    internal static partial class FABReportModifyDataset
    {
        // AB_SERVER
        #region AccountReports
        static void ModifyDataset_MfgExpDateAsPerSetup(APIExtendedData apiData, DataSet ds, string mfg_date_column, string exp_date_column)
        {
            // Also exits when the DataSet fails validation, before any column is touched.
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true)
                return;

            // Both source columns must exist, because they are read on every row and then removed;
            // if either is missing, the table is left unchanged.
            if (ds.Tables[0].Columns.Contains(mfg_date_column) == false
                || ds.Tables[0].Columns.Contains(exp_date_column) == false)
                return;

            // The new columns are added without a type, so they hold the formatted strings instead
            // of DateTime values.
            ds.Tables[0].Columns.Add("manufacturing_date_");
            ds.Tables[0].Columns.Add("expiry_date_");

            string dateFormat = "dd-MM-yyyy";
            // The inventory setup chooses the format: month-year companies get "MM-yyyy", and all
            // others get the full "dd-MM-yyyy".
            if (ServerStatic.GetCompanyInventorySetup(apiData).exp_man_date_format == ABExpManDateFormat.MonthYear)
                dateFormat = "MM-yyyy";

            foreach (DataRow dr in ds.Tables[0].Rows) {
                // A value equal to ABConvert.DBMinimumDate stands for no date and becomes an empty
                // string; any other value is formatted with dateFormat.
                dr["manufacturing_date_"] = ABConvert.ToDateTime(dr[mfg_date_column]) == ABConvert.DBMinimumDate ? "" : ABConvert.ToDateTime(dr[mfg_date_column]).ToString(dateFormat);

                dr["expiry_date_"] = ABConvert.ToDateTime(dr[exp_date_column]) == ABConvert.DBMinimumDate ? "" : ABConvert.ToDateTime(dr[exp_date_column]).ToString(dateFormat);
            }

            // remove old column
            ds.Tables[0].Columns.Remove(mfg_date_column);
            // Removing the originals before renaming avoids a duplicate column name, so callers
            // still find the same column names but now read text.
            ds.Tables[0].Columns.Remove(exp_date_column);

            // rename new column with old name
            ds.Tables[0].Columns["manufacturing_date_"].ColumnName = mfg_date_column;
            ds.Tables[0].Columns["expiry_date_"].ColumnName = exp_date_column;
        }
        /// <summary>
        /// Realised gain is payment_amount times the rate difference; for example, 100 paid at rate
        /// 82 against a bill at rate 80 gives a gain of 200.
        /// </summary>
        static void ModifyDataset_CVCurrencyFluctuationGainLossRealised(DataSet ds)
        {
            // The gain column is typed double and is added before the validity check runs.
            ds.Tables[0].Columns.Add("gain", typeof(double));

            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true)
                return;

            foreach (DataRow dr in ds.Tables[0].Rows) {
                double payment_conv_rate = ABConvert.ToDouble(dr["payment_conv_rate"]);
                // A zero rate is treated as 1 and written back to the row, so the report shows the
                // rate that was actually used.
                if (payment_conv_rate == 0)
                    payment_conv_rate = 1;
                dr["payment_conv_rate"] = payment_conv_rate;

                double bill_conv_rate = ABConvert.ToDouble(dr["bill_conv_rate"]);
                if (bill_conv_rate == 0)
                    bill_conv_rate = 1;
                dr["bill_conv_rate"] = bill_conv_rate;

                // Rounded to three decimals; a negative result is a loss.
                double gain = Math.Round(ABConvert.ToDouble(dr["payment_amount"]) * (payment_conv_rate - bill_conv_rate), 3);
                dr["gain"] = gain;
            }

        }
        /// <summary>
        /// Accrued gain compares the current rate with the booked conv_rate on the outstanding
        /// foreign-currency amount.
        /// </summary>
        static void ModifyDataset_CVCurrencyFluctuationGainLossAccrued(DataSet ds, AbMenuMaster ReportType)
        {
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true)
                return;

            foreach (DataRow dr in ds.Tables[0].Rows) {
                double current_conv_rate = ABConvert.ToDouble(dr["current_conv_rate"]);
                // Zero rates become 1 and are stored back, the same way as in the realised-gain
                // method.
                if (current_conv_rate == 0)
                    current_conv_rate = 1;
                dr["current_conv_rate"] = current_conv_rate;

                double conv_rate = ABConvert.ToDouble(dr["conv_rate"]);
                if (conv_rate == 0)
                    conv_rate = 1;
                dr["conv_rate"] = conv_rate;

                // For credit vouchers the stored outstanding_fc is negated. The gain is then
                // negated again, so it keeps the sign the positive amount would give. For example,
                // an outstanding 50 at rates 85 against 80 is stored as -50, the gain is computed
                // as -250 and saved as 250.
                if (ReportType == AbMenuMaster.CreditVoucher)
                    dr["outstanding_fc"] = (-1) * ABConvert.ToDouble(dr["outstanding_fc"]);

                double gain = Math.Round(ABConvert.ToDouble(dr["outstanding_fc"]) * (current_conv_rate - conv_rate), 3);
                if (ReportType == AbMenuMaster.CreditVoucher)
                    gain = (-1) * gain;
                dr["gain"] = gain;
            }
        }
        /// <summary>
        /// Pivots the monthly rows of each party and voucher type into a single row with twelve
        /// debit/credit column pairs.
        /// </summary>
        static void ModifyDataset_VoucherTypewisePartySummary(DataSet ds)
        {
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true)
                return;

            // Columns Mon01_debit through Mon12_credit use two-digit month numbers to match the
            // month key built from month_name below.
            for (int i = 1; i <= 12; i++) {
                ds.Tables[0].Columns.Add("Mon" + i.ToString("D2") + "_debit", typeof(double));
                ds.Tables[0].Columns.Add("Mon" + i.ToString("D2") + "_credit", typeof(double));
            }

            // The copy keeps the original rows to read from, while Tables[0] is emptied and
            // refilled with one row per group.
            DataTable dt_copy = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();

            List<string> ids = new List<string>();
            DataRow dr_new = null;

            foreach (DataRow dr in dt_copy.Rows) {
                // The key joins party and voucher type with a pipe; each key is processed the
                // first time it is seen, and later rows with that key are skipped.
                string key = ABConvert.ToString(dr["PartyID"]) + "|" + ABConvert.ToString(dr["voucher_type"]);
                if (ids.Contains(key) == false) {
                    ids.Add(key);
                    // Gathers every row of this party and voucher type, so the pivoted row holds
                    // all of its months.
                    DataRow[] drs = dt_copy.Select("PartyID = '" + ABConvert.ToString(dr["PartyID"]) + "' And voucher_type = '" + ABConvert.ToString(dr["voucher_type"]) + "'");

                    dr_new = ds.Tables[0].NewRow();
                    // The first row of the group supplies the non-month fields of the pivoted row.
                    dr_new.ItemArray = dr.ItemArray;

                    foreach (DataRow dr_tmp in drs) {
                        string mon = ABConvert.ToString(dr_tmp["month_name"]);
                        // month_name must contain a hyphen: the first two characters after it
                        // choose the column, so text beginning "04" after the hyphen maps to
                        // Mon04. If two rows fall in the same month, the later one overwrites the
                        // earlier.
                        mon = "Mon" + ABConvert.LeftString(mon.Split('-')[1], 2); // first two characters

                        dr_new[mon + "_debit"] = dr_tmp["debit"];
                        dr_new[mon + "_credit"] = dr_tmp["credit"];
                    }

                    ds.Tables[0].Rows.Add(dr_new);
                }
            }

            // The per-row month, debit and credit columns mean nothing once pivoted, so they are
            // dropped.
            ds.Tables[0].Columns.Remove("month_name");
            ds.Tables[0].Columns.Remove("debit");
            ds.Tables[0].Columns.Remove("credit");
        }
        /// <summary>
        /// Credit-note rows get their input and reverse-charge taxable and tax amounts negated, so
        /// that summing the column subtracts them.
        /// </summary>
        static void ModifyDataset_HSNWiseTaxSummary(DataSet ds)
        {
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true)
                return;

            foreach (DataRow dr in ds.Tables[0].Rows) {
                // vtype is stored as an integer and cast to AbMenuMaster for the comparison.
                AbMenuMaster vtype = (AbMenuMaster)ABConvert.ToInt32(dr["vtype"]);
                if (vtype == AbMenuMaster.CreditNote) {
                    dr["input_taxable"] = (-1) * ABConvert.ToDouble(dr["input_taxable"]);
                    dr["input_tax_amount"] = (-1) * ABConvert.ToDouble(dr["input_tax_amount"]);
                    dr["input_igst_tax_amount"] = (-1) * ABConvert.ToDouble(dr["input_igst_tax_amount"]);
                    dr["input_cgst_tax_amount"] = (-1) * ABConvert.ToDouble(dr["input_cgst_tax_amount"]);
                    dr["input_sgst_tax_amount"] = (-1) * ABConvert.ToDouble(dr["input_sgst_tax_amount"]);

                    dr["rcm_taxable"] = (-1) * ABConvert.ToDouble(dr["rcm_taxable"]);
                    dr["rcm_tax_amount"] = (-1) * ABConvert.ToDouble(dr["rcm_tax_amount"]);
                    dr["rcm_igst_tax_amount"] = (-1) * ABConvert.ToDouble(dr["rcm_igst_tax_amount"]);
                    dr["rcm_cgst_tax_amount"] = (-1) * ABConvert.ToDouble(dr["rcm_cgst_tax_amount"]);
                    dr["rcm_sgst_tax_amount"] = (-1) * ABConvert.ToDouble(dr["rcm_sgst_tax_amount"]);
                }
            }
        }
        /// <summary>
        /// Fills in per-unit sale rate, per-unit cost and the gain for each investment row.
        /// </summary>
        static void ModifyDataset_InvestmentGainLossStatment(DataSet ds)
        {
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true)
                return;

            foreach (DataRow dr in ds.Tables[0].Rows) {
                // A zero quantity gives a rate of 0 rather than dividing by zero; otherwise, for
                // example, 1000 over 4 units gives 250.
                if (ABConvert.ToDouble(dr["sales_qty"]) != 0)
                    dr["sales_rate"] = ABConvert.ToDouble(dr["sales_amount"]) / ABConvert.ToDouble(dr["sales_qty"]);
                else
                    dr["sales_rate"] = 0;
                if (ABConvert.ToDouble(dr["cost_qty"]) != 0)
                    dr["cost_price"] = ABConvert.ToDouble(dr["cost_amount"]) / ABConvert.ToDouble(dr["cost_qty"]);
                else
                    dr["cost_price"] = 0;
                // Gain is amount minus amount, independent of the per-unit figures computed above.
                dr["gain"] = ABConvert.ToDouble(dr["sales_amount"]) - ABConvert.ToDouble(dr["cost_amount"]);
            }
        }
        /// <summary>
        /// Sets days to the time elapsed since the party's last bill.
        /// </summary>
        static void ModifyDataset_PartyMaster(DataSet ds)
        {
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true)
                return;

            foreach (DataRow dr in ds.Tables[0].Rows) {
                DateTime last_bill_date = ABConvert.ToDateTime(dr["last_bill_date"]);
                // A DBMinimumDate means no bill was recorded, so days is 0.
                if (last_bill_date == ABConvert.DBMinimumDate)
                    dr["days"] = 0;
                else
                    dr["days"] = DateTime.Now.Subtract(last_bill_date).TotalDays;
            }
        }

        /// <summary>
        /// Joins each invoice in Tables[0] with its settlement in Tables[1] and, depending on
        /// status, drops invoices that are settled or that are still pending.
        /// </summary>
        static void ModifyDataset_MarketPlacePaymentSummary(DataSet ds, AbPendingStatus status)
        {
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true)
                return;

            foreach (DataRow dr in ds.Tables[0].Rows) {
                // Defaults are set first, so invoices without a matching settlement show zeros and
                // are never marked for removal.
                dr["total_sattelment_amount"] = 0;
                dr["total_charges"] = 0;
                dr["tcs"] = 0;
                dr["gross_pay"] = 0;
                dr["difference"] = 0;
                dr["courier_fee"] = 0;

                // Only the first settlement row whose order_id equals the invoice's order_no is
                // used.
                DataRow[] drs = ds.Tables[1].Select("order_id = '" + ABConvert.ToString(dr["order_no"]) + "'");
                if (drs != null && drs.Length > 0) {
                    dr["total_sattelment_amount"] = drs[0]["total_sattelment_amount"];
                    dr["total_charges"] = drs[0]["total_charges"];
                    dr["tcs"] = drs[0]["tcs"];
                    dr["courier_fee"] = drs[0]["courier_fee"];
                    // Courier fee is copied over but is not part of gross_pay. For example,
                    // settlement 1000, charges 100 and tcs 10 give a gross_pay of 890; with a bill
                    // of 900, difference is 10.
                    dr["gross_pay"] = ABConvert.ToDouble(dr["total_sattelment_amount"]) - ABConvert.ToDouble(dr["total_charges"]) - ABConvert.ToDouble(dr["tcs"]);
                    dr["difference"] = ABConvert.ToDouble(dr["bill_amount"]) - ABConvert.ToDouble(dr["gross_pay"]);

                    // Closed keeps only invoices whose bill exceeds the settlement; Yes_Pending
                    // keeps only those fully covered. The marker is written over invoice_no.
                    if (status == AbPendingStatus.Closed) {
                        if (ABConvert.ToDouble(dr["bill_amount"]) <= ABConvert.ToDouble(drs[0]["total_sattelment_amount"]))
                            dr["invoice_no"] = "Remove";
                    } else if (status == AbPendingStatus.Yes_Pending) {
                        if (ABConvert.ToDouble(dr["bill_amount"]) > ABConvert.ToDouble(drs[0]["total_sattelment_amount"]))
                            dr["invoice_no"] = "Remove";
                    }
                }
            }

            // Walking backwards lets RemoveAt drop rows without shifting the indexes still to be
            // visited.
            for (int i = ds.Tables[0].Rows.Count - 1; i >= 0; i--) {
                if (ABConvert.ToString(ds.Tables[0].Rows[i]["invoice_no"]) == "Remove")
                    ds.Tables[0].Rows.RemoveAt(i);
            }
        }

        /// <summary>
        /// Values stock per item and attribute combination from a rate query, then pivots
        /// warehouses into up to ten numbered column groups. It returns the pipe-joined warehouse
        /// names in column order, or an empty string when the DataSet is invalid.
        /// </summary>
        static string ModifyDataset_StockTrial_AttributewiseWarehouseColumnar(APIExtendedData apiData, DataSet ds, AbIReportFilter filter_data)
        {
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true)
                return "";

            // The value and rate columns are added only when the query did not already supply
            // them.
            if (ds.Tables[0].Columns.Contains("total_pur_value") == false)
                ds.Tables[0].Columns.Add("total_pur_value", typeof(double));
            if (ds.Tables[0].Columns.Contains("total_value") == false)
                ds.Tables[0].Columns.Add("total_value", typeof(double));
            if (ds.Tables[0].Columns.Contains("avg_rate") == false)
                ds.Tables[0].Columns.Add("avg_rate", typeof(double));

            // The report period runs from the start of the from-day to the end of the to-day and
            // is passed to the rate query.
            var start_date = ABConvert.ToDateTime_DayStart(ABConvert.ToDateTimeFromString(filter_data.period_from.value, ""));
            var end_date = ABConvert.ToDateTime_DayEnd(ABConvert.ToDateTimeFromString(filter_data.period_to.value, ""));

            var s2 = "";

            // The rate query is scoped by enterprise, company and the period. Its result is used
            // only when it passes validation; otherwise the rate and value columns stay empty.
            var ds_value = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_StockTrial_AttributewiseWarehouseColumnar_Rate, out s2, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.DateTime, start_date), new QueryParamML(ParamTypeML.DateTime, end_date));

            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds_value) == false) {
                foreach (DataRow dr in ds.Tables[0].Rows) {
                    // Rows with zero closing stock are not valued.
                    if (ABConvert.ToDouble(dr["closing"]) != 0) {
                        // voucher_id holds pipe-separated parts; the first one is the item id used
                        // to look up the rate.
                        var item_set_id = ABConvert.ToString(dr["voucher_id"]).Split('|');
                        var drs = ds_value.Tables[0].Select("item_id = '" + item_set_id[0] + "'"
                                                                + "  and attrib_id_1 = '" + ABConvert.ToString(dr["attribute1_id"]) + "'"
                                                                + "  and attrib_id_2 = '" + ABConvert.ToString(dr["attribute2_id"]) + "'"
                                                                + "  and attrib_id_3 = '" + ABConvert.ToString(dr["attribute3_id"]) + "'"
                                                                + "  and attrib_id_4 = '" + ABConvert.ToString(dr["attribute4_id"]) + "'"
                                                                + "  and attrib_id_5 = '" + ABConvert.ToString(dr["attribute5_id"]) + "' ");
                        // When no rate row matches, the row is left unvalued. Only the first match
                        // is used.
                        if (drs != null && drs.Length > 0) {
                            double value = ABConvert.ToDouble(drs[0]["value"]);
                            double totqty = ABConvert.ToDouble(drs[0]["totqty"]);
                            double rate = 0;
                            if (totqty != 0) {
                                // The rate is the average value per unit, rounded to five places;
                                // for example, value 1000 over 300 units gives 3.33333, and a
                                // closing of 12 then gives a total_pur_value of 40.
                                rate = Math.Round(value / totqty, 5);
                            }
                            dr["total_pur_value"] = Math.Round(ABConvert.ToDouble(dr["closing"]) * rate, 2);
                            dr["avg_rate"] = rate;
                        }
                    }
                }
            }

            // Ten slots, each with quantity, pack, gpack, rate and value columns. They must exist
            // before the copies below are taken, so copied ItemArrays line up with the schema of
            // the cleared table.
            for (int i = 1; i <= 10; i++) {
                if (ds.Tables[0].Columns.Contains("qty_" + i) == false)
                    ds.Tables[0].Columns.Add("qty_" + i, typeof(double));
                if (ds.Tables[0].Columns.Contains("gpack_qty_" + i) == false)
                    ds.Tables[0].Columns.Add("gpack_qty_" + i, typeof(double));
                if (ds.Tables[0].Columns.Contains("pack_qty_" + i) == false)
                    ds.Tables[0].Columns.Add("pack_qty_" + i, typeof(double));
                if (ds.Tables[0].Columns.Contains("rate_" + i) == false)
                    ds.Tables[0].Columns.Add("rate_" + i, typeof(double));
                if (ds.Tables[0].Columns.Contains("value_" + i) == false)
                    ds.Tables[0].Columns.Add("value_" + i, typeof(double));
            }

            Dictionary<string, int> ware_ids = new Dictionary<string, int>();
            int count = 1;
            string s = "";
            // Warehouses get slot numbers 1 to 10 in order of first appearance. After the tenth,
            // the loop stops, and rows from any further warehouse are left out of both the slots
            // and the totals.
            foreach (DataRow dr in ds.Tables[0].Rows) {
                string id = ABConvert.ToString(dr["warehouse_name"]);
                if (ware_ids.ContainsKey(id) == false) {
                    ware_ids.Add(id, count);
                    s = s + id + "|";
                    count++;

                    if (count > 10)
                        break;
                }
            }

            // Trims the trailing pipe left by the loop.
            s = s.Remove(s.Length - 1);
            // dt_copy supplies the rows to group and dt is searched for group members, while
            // Tables[0] is rebuilt.
            DataTable dt_copy = ds.Tables[0].Copy();
            DataTable dt = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();

            List<string> ids = new List<string>();
            foreach (DataRow dr in dt_copy.Rows) {
                // The group key concatenates voucher_id and five attribute ids without a
                // separator; each key becomes one output row.
                string key = ABConvert.ToString(dr["voucher_id"]) + ABConvert.ToString(dr["attribute1_id"]) + ABConvert.ToString(dr["attribute2_id"]) + ABConvert.ToString(dr["attribute3_id"]) + ABConvert.ToString(dr["attribute4_id"]) + ABConvert.ToString(dr["attribute5_id"]);
                if (ids.Contains(key) == false) {
                    ids.Add(key);
                    DataRow dr_new = ds.Tables[0].NewRow();
                    dr_new.ItemArray = dr.ItemArray;
                    // Totals are reset because the copied ItemArray still holds the first
                    // warehouse's figures; they are then re-summed across warehouses.
                    dr_new["opening"] = 0;
                    dr_new["closing"] = 0;
                    dr_new["during_issue"] = 0;
                    dr_new["during_received"] = 0;
                    dr_new["opening_pack"] = 0;
                    dr_new["opening_gpack"] = 0;
                    dr_new["closing_pack"] = 0;
                    dr_new["closing_gpack"] = 0;
                    dr_new["during_issue_pack"] = 0;
                    dr_new["during_issue_gpack"] = 0;
                    dr_new["during_received_pack"] = 0;
                    dr_new["during_received_gpack"] = 0;

                    // isnull maps null attribute ids to an empty string, so that rows without an
                    // attribute still match their group.
                    string filter_condition = "voucher_id = '" + ABConvert.ToString(dr["voucher_id"]) +
                                              "'  and isnull(attribute1_id,'') = '" + ABConvert.ToString(dr["attribute1_id"]) +
                                              "'  and isnull(attribute2_id,'') = '" + ABConvert.ToString(dr["attribute2_id"]) +
                                              "'  and isnull(attribute3_id,'') = '" + ABConvert.ToString(dr["attribute3_id"]) +
                                              "'  and isnull(attribute4_id,'') = '" + ABConvert.ToString(dr["attribute4_id"]) +
                                              "'  and isnull(attribute5_id,'') = '" + ABConvert.ToString(dr["attribute5_id"]) + "' ";

                    var drs = dt.Select(filter_condition);
                    double amount = 0;
                    foreach (DataRow dr_tmp in drs) {
                        string warehose_name = ABConvert.ToString(dr_tmp["warehouse_name"]);

                        if (ware_ids.ContainsKey(warehose_name)) {
                            // Slot columns take the warehouse's closing figures; if a group has
                            // several rows for one warehouse, the last one wins, while the totals
                            // below add up all of them.
                            dr_new["qty_" + ware_ids[warehose_name]] = dr_tmp["closing"];
                            dr_new["pack_qty_" + ware_ids[warehose_name]] = dr_tmp["closing_pack"];
                            dr_new["gpack_qty_" + ware_ids[warehose_name]] = dr_tmp["closing_gpack"];

                            dr_new["rate_" + ware_ids[warehose_name]] = dr_tmp["avg_rate"];
                            // The slot value is that warehouse's average rate times its closing
                            // quantity, rounded to two places.
                            dr_new["value_" + ware_ids[warehose_name]] = Math.Round(ABConvert.ToDouble(dr_tmp["avg_rate"]) * ABConvert.ToDouble(dr_tmp["closing"]), 2);

                            dr_new["opening"] = ABConvert.ToDouble(dr_new["opening"]) + ABConvert.ToDouble(dr_tmp["opening"]);
                            dr_new["closing"] = ABConvert.ToDouble(dr_new["closing"]) + ABConvert.ToDouble(dr_tmp["closing"]);

                            dr_new["during_issue"] = ABConvert.ToDouble(dr_new["during_issue"]) + ABConvert.ToDouble(dr_tmp["during_issue"]);
                            dr_new["during_received"] = ABConvert.ToDouble(dr_new["during_received"]) + ABConvert.ToDouble(dr_tmp["during_received"]);

                            dr_new["opening_pack"] = ABConvert.ToDouble(dr_new["opening_pack"]) + ABConvert.ToDouble(dr_tmp["opening_pack"]);
                            dr_new["closing_pack"] = ABConvert.ToDouble(dr_new["closing_pack"]) + ABConvert.ToDouble(dr_tmp["closing_pack"]);
                            dr_new["during_issue_pack"] = ABConvert.ToDouble(dr_new["during_issue_pack"]) + ABConvert.ToDouble(dr_tmp["during_issue_pack"]);
                            dr_new["during_received_pack"] = ABConvert.ToDouble(dr_new["during_received_pack"]) + ABConvert.ToDouble(dr_tmp["during_received_pack"]);

                            dr_new["opening_gpack"] = ABConvert.ToDouble(dr_new["opening_gpack"]) + ABConvert.ToDouble(dr_tmp["opening_gpack"]);
                            dr_new["closing_gpack"] = ABConvert.ToDouble(dr_new["closing_gpack"]) + ABConvert.ToDouble(dr_tmp["closing_gpack"]);
                            dr_new["during_issue_gpack"] = ABConvert.ToDouble(dr_new["during_issue_gpack"]) + ABConvert.ToDouble(dr_tmp["during_issue_gpack"]);
                            dr_new["during_received_gpack"] = ABConvert.ToDouble(dr_new["during_received_gpack"]) + ABConvert.ToDouble(dr_tmp["during_received_gpack"]);

                            // Sums the slot values into the group's total_value.
                            amount = amount + ABConvert.ToDouble(dr_new["value_" + ware_ids[warehose_name]]);
                        }
                    }
                    dr_new["total_value"] = amount;

                    ds.Tables[0].Rows.Add(dr_new);
                }
            }

            // The name order matches slot numbers 1 to 10, so the caller can label qty_1 and the
            // columns that follow it.
            return s;
        }

        /// <summary>
        /// Same warehouse pivot as the five-attribute version, but it groups on four attributes and
        /// carries only quantity, pack and gpack slots: no rate lookup and no value columns.
        /// </summary>
        static string ModifyDataset_StockTrial_4AttributewiseWarehouseColumnar(APIExtendedData apiData, DataSet ds, AbIReportFilter filter_data)
        {
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true)
                return "";

            var start_date = ABConvert.ToDateTime_DayStart(ABConvert.ToDateTimeFromString(filter_data.period_from.value, ""));
            var end_date = ABConvert.ToDateTime_DayEnd(ABConvert.ToDateTimeFromString(filter_data.period_to.value, ""));

            // Slot columns are ensured before the copies below, so ItemArray copies match the
            // rebuilt table.
            for (int i = 1; i <= 10; i++) {
                if (ds.Tables[0].Columns.Contains("qty_" + i) == false)
                    ds.Tables[0].Columns.Add("qty_" + i, typeof(double));
                if (ds.Tables[0].Columns.Contains("gpack_qty_" + i) == false)
                    ds.Tables[0].Columns.Add("gpack_qty_" + i, typeof(double));
                if (ds.Tables[0].Columns.Contains("pack_qty_" + i) == false)
                    ds.Tables[0].Columns.Add("pack_qty_" + i, typeof(double));
            }

            Dictionary<string, int> ware_ids = new Dictionary<string, int>();
            int count = 1;
            string s = "";
            // Up to ten warehouses, numbered in order of first appearance; any after the tenth are
            // skipped in both slots and totals.
            foreach (DataRow dr in ds.Tables[0].Rows) {
                string id = ABConvert.ToString(dr["warehouse_name"]);
                if (ware_ids.ContainsKey(id) == false) {
                    ware_ids.Add(id, count);
                    s = s + id + "|";
                    count++;

                    if (count > 10)
                        break;
                }
            }

            // Drops the final pipe separator.
            s = s.Remove(s.Length - 1);
            DataTable dt_copy = ds.Tables[0].Copy();
            DataTable dt = ds.Tables[0].Copy();
            ds.Tables[0].Rows.Clear();

            List<string> ids = new List<string>();
            foreach (DataRow dr in dt_copy.Rows) {
                // Key is voucher_id plus four attribute ids joined without a separator; attribute5
                // is neither in the key nor in the filter.
                string key = ABConvert.ToString(dr["voucher_id"]) + ABConvert.ToString(dr["attribute1_id"]) + ABConvert.ToString(dr["attribute2_id"]) + ABConvert.ToString(dr["attribute3_id"]) + ABConvert.ToString(dr["attribute4_id"]);
                if (ids.Contains(key) == false) {
                    ids.Add(key);
                    DataRow dr_new = ds.Tables[0].NewRow();
                    dr_new.ItemArray = dr.ItemArray;
                    // Totals restart at zero because the row copied from the group's first member
                    // still holds that warehouse's figures.
                    dr_new["opening"] = 0;
                    dr_new["closing"] = 0;
                    dr_new["during_issue"] = 0;
                    dr_new["during_received"] = 0;
                    dr_new["opening_pack"] = 0;
                    dr_new["opening_gpack"] = 0;
                    dr_new["closing_pack"] = 0;
                    dr_new["closing_gpack"] = 0;
                    dr_new["during_issue_pack"] = 0;
                    dr_new["during_issue_gpack"] = 0;
                    dr_new["during_received_pack"] = 0;
                    dr_new["during_received_gpack"] = 0;

                    // Null attributes compare as an empty string, matching groups whose attribute
                    // id is empty.
                    string filter_condition = "voucher_id = '" + ABConvert.ToString(dr["voucher_id"]) +
                                              "'  and isnull(attribute1_id,'') = '" + ABConvert.ToString(dr["attribute1_id"]) +
                                              "'  and isnull(attribute2_id,'') = '" + ABConvert.ToString(dr["attribute2_id"]) +
                                              "'  and isnull(attribute3_id,'') = '" + ABConvert.ToString(dr["attribute3_id"]) +
                                              "'  and isnull(attribute4_id,'') = '" + ABConvert.ToString(dr["attribute4_id"]) + "' ";

                    var drs = dt.Select(filter_condition);
                    foreach (DataRow dr_tmp in drs) {
                        string warehose_name = ABConvert.ToString(dr_tmp["warehouse_name"]);

                        if (ware_ids.ContainsKey(warehose_name)) {
                            // Each warehouse writes its closing quantity, pack and gpack into its
                            // own slot, while the running totals below add across warehouses.
                            dr_new["qty_" + ware_ids[warehose_name]] = dr_tmp["closing"];
                            dr_new["pack_qty_" + ware_ids[warehose_name]] = dr_tmp["closing_pack"];
                            dr_new["gpack_qty_" + ware_ids[warehose_name]] = dr_tmp["closing_gpack"];

                            dr_new["opening"] = ABConvert.ToDouble(dr_new["opening"]) + ABConvert.ToDouble(dr_tmp["opening"]);
                            dr_new["closing"] = ABConvert.ToDouble(dr_new["closing"]) + ABConvert.ToDouble(dr_tmp["closing"]);

                            dr_new["during_issue"] = ABConvert.ToDouble(dr_new["during_issue"]) + ABConvert.ToDouble(dr_tmp["during_issue"]);
                            dr_new["during_received"] = ABConvert.ToDouble(dr_new["during_received"]) + ABConvert.ToDouble(dr_tmp["during_received"]);

                            dr_new["opening_pack"] = ABConvert.ToDouble(dr_new["opening_pack"]) + ABConvert.ToDouble(dr_tmp["opening_pack"]);
                            dr_new["closing_pack"] = ABConvert.ToDouble(dr_new["closing_pack"]) + ABConvert.ToDouble(dr_tmp["closing_pack"]);
                            dr_new["during_issue_pack"] = ABConvert.ToDouble(dr_new["during_issue_pack"]) + ABConvert.ToDouble(dr_tmp["during_issue_pack"]);
                            dr_new["during_received_pack"] = ABConvert.ToDouble(dr_new["during_received_pack"]) + ABConvert.ToDouble(dr_tmp["during_received_pack"]);

                            dr_new["opening_gpack"] = ABConvert.ToDouble(dr_new["opening_gpack"]) + ABConvert.ToDouble(dr_tmp["opening_gpack"]);
                            dr_new["closing_gpack"] = ABConvert.ToDouble(dr_new["closing_gpack"]) + ABConvert.ToDouble(dr_tmp["closing_gpack"]);
                            dr_new["during_issue_gpack"] = ABConvert.ToDouble(dr_new["during_issue_gpack"]) + ABConvert.ToDouble(dr_tmp["during_issue_gpack"]);
                            dr_new["during_received_gpack"] = ABConvert.ToDouble(dr_new["during_received_gpack"]) + ABConvert.ToDouble(dr_tmp["during_received_gpack"]);
                        }
                    }
                    ds.Tables[0].Rows.Add(dr_new);
                }
            }

            // Pipe-joined warehouse names in slot order, used by the caller for column headings.
            return s;
        }
        #endregion
    }
}
