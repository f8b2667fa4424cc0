/*
 * Post-processes report DataSets in place, working on the first table as it was loaded. Some
 * methods rebuild that table: they copy it, clear it, and refill it with summary rows built from
 * the copy. In those methods, new columns are added before the copy so that ItemArray transfers
 * line up. Other methods negate amounts on return and note vouchers so those vouchers subtract in
 * totals. Some fill added columns from a second query, either tender amounts or item attributes.
 * Because values are negated or rows are rebuilt in place, running a method twice on the same
 * dataset gives a different result.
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
        /// <summary>
        /// Replaces the voucher rows in ds.Tables[0] with VAT return lines numbered 1 to 20 in the
        /// row_index column. A first pass normalises the rows and collects keys. The summary rows
        /// are then built, and a second pass over a copy of the original rows adds each row's
        /// signed amounts into the matching line and its running total.
        /// </summary>
        private static void ModifyDatasetVATReturn_MiddleEast(APIExtendedData apiData, DataSet ds, DateTime from_date)
        {
            // An empty dataset is left as it is, and nothing else in the method runs.
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return;
            }
            List<string> state_names = new List<string>();
            List<string> country_names = new List<string>();

            // First pass. It edits the raw rows before they are copied, so the copy at the
            // snapshot step already has the moved adjustments and the normalised country names.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                AbMenuMaster a =  (AbMenuMaster)ABConvert.ToInt32(dr["vtype"]);
                if (a == AbMenuMaster.SALESRETURN || a == AbMenuMaster.SALESDEBITNOTE)
                {
                    DateTime refdate = ABConvert.ToDateTimeFromString(ABConvert.ToString(dr["ref_date"]));
                    // The minimum date means no original date was recorded. Such a row keeps its
                    // tax where it is.
                    if (refdate != ABConvert.DBMinimumDate) // Original Date Value available
                    {
                        // The referenced voucher falls before the period. Its tax becomes an
                        // adjustment instead of current tax. For example, tax_amount 50 with a
                        // ref_date before from_date ends as adjustment 50 and tax_amount 0.
                        if (refdate < from_date)
                        {
                            dr["adjustment"] = dr["tax_amount"];
                            dr["tax_amount"] = 0;
                        }
                    }
                }
                // This must run before country_name is read below. The collected names are later
                // used as dictionary keys, so they must match the value stored in the row.
                dr["country_name"] = FABUtilityService.GetCountryInfo(ABConvert.ToString(dr["country_name"])).name; // It Helps in adjusting Code and Name Mess along with Sorting
                string state_name = ABConvert.ToString(dr["state_name"]);
                string country_name = ABConvert.ToString(dr["country_name"]);
                // List.Contains keeps first-seen order and drops duplicates. That order becomes
                // the order of the per-state and per-country rows.
                if (!state_names.Contains(state_name)) state_names.Add(state_name);
                if (!country_names.Contains(country_name)) country_names.Add(country_name);
            }

            // Every country from the master list is added, so the per-country lines get a row even
            // for countries that had no transactions. Names already collected from the vouchers
            // are skipped.
            foreach (DataRow dr in FABDataService.GetMasterList(apiData, AbMasterListType.COUNTRIES).Rows)
            {
                string country_name = ABConvert.ToString(dr["name"]);
                if (!country_names.Contains(country_name)) country_names.Add(country_name);
            }

            // Index 0 is an empty placeholder. Indices 1 to 8 are the values that heading_index
            // selects.
            List<string> headings1 = new List<string>() { "", "01.VAT on Sales and all other Outputs", "02.VAT on Expenses and all other Inputs", "03.Net VAT due", "04.Goods transfered to GCC implementing states", "05.VAT paid on personal imports via Agents", "06.Transportation of own goods to the other GCC states", "07.Recoverable VAT paid in other GCC implementing states", "08.Tax Refunds for the Tourists Scheme provided" };

            // Index 0 is never used because the header loop starts at 1. Entries that end in "in "
            // or "the " have a state or country name appended when their rows are built.
            List<string> row_slab1_heads = new List<string>() { "", "Standard rated supplies in ", "Supplies subject to the reverse change provisions", "Zero rated supplies", "Supplies of goods and services to registered customers in other GCC implementing states", "Exempt supplies", "Import VAT accounted through UAE customs", "Amendments or corrections to Output figures", "Totals", "Standard rated expenses", "Supplies subject to the reverse change provisions", "Amendments or corrections to Input figures", "Totals", "Total value of due tax for the period", "Total value of recoverable tax for the period", "Net VAT due(or reclaimed) for the period", "Imported goods transferred to the ", "Imported goods transferred to the ", "Goods transferred to the ", "Recoverable VAT paid in the ", "Tax Refunds for Tourists Scheme paid in  " };

            // Widens the column so that the full country names written into the per-country rows
            // fit. A string longer than MaxLength is rejected when it is assigned.
            ds.Tables[0].Columns["country_name"].MaxLength = 100;

            // The snapshot keeps the source rows after the clear below. The new summary rows are
            // built on the same schema.
            DataTable original_dt = ds.Tables[0].Copy();

            ds.Tables[0].Rows.Clear();

            DataRow d = null;
            // Maps a line number to a key and then to its summary row. The key is a state name, a
            // country name, or "" for single-row lines. The accumulation blocks use it to find
            // their target row.
            Dictionary<int, Dictionary<string, DataRow>> dic = new Dictionary<int, Dictionary<string, DataRow>>();
            // Holds the "DEFAULT" state rows. They are dropped at the end if nothing taxable
            // landed in them.
            List<DataRow> rows_to_remove = new List<DataRow>();

            // Builds the rows in line order 1 to 20, so the table's row order follows the return
            // layout.
            for (int a = 1; a < row_slab1_heads.Count; a++) // header loop
            {
                int heading_index = 0;
                // Groups lines under section headings. For example, a=10 falls in 9 to 12 and gets
                // heading 2, and a=14 gets heading 3.
                if (a <= 8)
                    heading_index = 1;
                else if (a <= 12)
                    heading_index = 2;
                else if (a <= 15)
                    heading_index = 3;
                else if (a == 16)
                    heading_index = 4;
                else if (a == 17)
                    heading_index = 5;
                else if (a == 18)
                    heading_index = 6;
                else if (a == 19)
                    heading_index = 7;
                else if (a == 20)
                    heading_index = 8;

                dic.Add(a, new Dictionary<string, DataRow>());

                if (a == 1 || a == 20)
                {
                    foreach (string state_name in state_names)
                    {
                        d = ds.Tables[0].NewRow();
                        dic[a].Add(state_name, d);
                        d["heading1"] = headings1[heading_index];
                        d["heading2"] = row_slab1_heads[a] + state_name;
                        d["row_index"] = a;
                        d["state_name"] = state_name;
                        // The comparison ignores case because ToUpper is applied. Such a row is
                        // still added now and is removed later only if its taxable stays zero.
                        if (state_name.ToUpper() == "DEFAULT")
                        {
                            rows_to_remove.Add(d);
                        }
                        ds.Tables[0].Rows.Add(d);
                    }

                }
                else if (a == 16 || a == 17 || a == 18 || a == 19)
                {
                    foreach (string country_name in country_names)
                    {
                        d = ds.Tables[0].NewRow();
                        dic[a].Add(country_name, d);
                        d["heading1"] = headings1[heading_index];
                        d["heading2"] = row_slab1_heads[a] + country_name;
                        d["row_index"] = a;
                        d["country_name"] = country_name;
                        ds.Tables[0].Rows.Add(d);
                    }

                }
                else
                {
                    d = ds.Tables[0].NewRow();
                    d["heading1"] = headings1[heading_index];
                    d["heading2"] = row_slab1_heads[a];
                    d["row_index"] = a;
                    // The empty key is how the accumulation blocks reach these single rows,
                    // through dic[cc][""].
                    dic[a].Add("", d);
                    ds.Tables[0].Rows.Add(d);

                }

            }

            // cc picks the target line for each block below. A source row can add into several
            // lines in one pass.
            int cc = 0;
            // Second pass over the copied rows. Each row is tested against every line's rule in
            // turn.
            foreach (DataRow dr in original_dt.Rows)
            {
                AbMenuMaster vtype = (AbMenuMaster)ABConvert.ToInt32(dr["vtype"]);
                int gst_type = ABConvert.ToInt32(dr["gst_type"]);
                string state_name = ABConvert.ToString(dr["state_name"]);
                string country_name = ABConvert.ToString(dr["country_name"]);
                int sign = 1;

                // The rows are of the purchase side or of DataAccess.Supplies: a supply and its notes an output, a sales return or credit note (by name, as DataAccess) less.
                bool isOutput = vtype == AbMenuMaster.PURCHASERETURN || !DataAccess.IsPurchaseSide(vtype);

                // Sign -1 applies to purchase returns, purchase debit notes, and output types that
                // NameHas matches on "return" or "credit" but not on "debit". For example, a
                // purchase return with taxable 1000 adds -1000 to its lines.
                if (vtype == AbMenuMaster.PURCHASERETURN || vtype == AbMenuMaster.PURCHASEDEBITNOTE || (isOutput && DataAccess.NameHas(vtype, "return", "credit") && !DataAccess.NameHas(vtype, "debit")))
                {
                    sign = -1;
                }
                double taxable_amount = sign * ABConvert.ToDouble(dr["taxable"]); //it has to contain discount also
                double tax = sign * ABConvert.ToDouble(dr["tax_amount"]);
                double adjustment = sign * ABConvert.ToDouble(dr["adjustment"]);
                //* 1

                cc = 1;
                if (isOutput)
                {
                    if (gst_type == AbSalesGSTType.STANDARD.GetHashCode() && dic[cc].ContainsKey(state_name))
                    {
                        dic[cc][state_name]["taxable"] = ABConvert.ToDouble(dic[cc][state_name]["taxable"]) + taxable_amount;
                        dic[cc][state_name]["tax_amount"] = ABConvert.ToDouble(dic[cc][state_name]["tax_amount"]) + tax;
                        dic[cc][state_name]["adjustment"] = ABConvert.ToDouble(dic[cc][state_name]["adjustment"]) + adjustment;

                        dic[8][""]["tax_amount"] = ABConvert.ToDouble(dic[8][""]["tax_amount"]) + tax;
                        dic[8][""]["adjustment"] = ABConvert.ToDouble(dic[8][""]["adjustment"]) + adjustment;
                    }
                }

                //* 2
                cc = 2;
                if (!isOutput)
                {
                    if (gst_type == AbPurchaseGSTType.RCMEXPENSES.GetHashCode() && (Math.Round(ABConvert.ToDouble(dr["amount"]), 0) == Math.Round(ABConvert.ToDouble(dr["taxable"]), 0))) // If both are same then its Direct Expense 
                    {
                        dic[cc][""]["taxable"] = ABConvert.ToDouble(dic[cc][""]["taxable"]) + taxable_amount;
                        dic[cc][""]["tax_amount"] = ABConvert.ToDouble(dic[cc][""]["tax_amount"]) + tax;
                        dic[cc][""]["adjustment"] = ABConvert.ToDouble(dic[cc][""]["adjustment"]) + adjustment;

                        dic[8][""]["tax_amount"] = ABConvert.ToDouble(dic[8][""]["tax_amount"]) + tax;
                        dic[8][""]["adjustment"] = ABConvert.ToDouble(dic[8][""]["adjustment"]) + adjustment;
                    }
                }
                //* 3
                cc = 3;
                if (isOutput)
                {
                    if (gst_type == AbSalesGSTType.RCMSALES.GetHashCode())
                    {
                        dic[cc][""]["taxable"] = ABConvert.ToDouble(dic[cc][""]["taxable"]) + taxable_amount;
                        dic[cc][""]["tax_amount"] = ABConvert.ToDouble(dic[cc][""]["tax_amount"]) + tax;
                        dic[cc][""]["adjustment"] = ABConvert.ToDouble(dic[cc][""]["adjustment"]) + adjustment;
                        dic[8][""]["tax_amount"] = ABConvert.ToDouble(dic[8][""]["tax_amount"]) + tax;
                        dic[8][""]["adjustment"] = ABConvert.ToDouble(dic[8][""]["adjustment"]) + adjustment;
                    }
                }
                //* 4
                cc = 4;
                if (isOutput)
                {
                    if (gst_type == AbSalesGSTType.EXPORT.GetHashCode()) // If Option is for Zero Rated
                    {
                        dic[cc][""]["taxable"] = ABConvert.ToDouble(dic[cc][""]["taxable"]) + taxable_amount;
                        dic[cc][""]["tax_amount"] = ABConvert.ToDouble(dic[cc][""]["tax_amount"]) + tax;
                        dic[cc][""]["adjustment"] = ABConvert.ToDouble(dic[cc][""]["adjustment"]) + adjustment;

                        dic[8][""]["tax_amount"] = ABConvert.ToDouble(dic[8][""]["tax_amount"]) + tax;
                        dic[8][""]["adjustment"] = ABConvert.ToDouble(dic[8][""]["adjustment"]) + adjustment;
                    }
                }
                //* 5
                cc = 5;
                if (isOutput)
                {
                    if (gst_type == AbSalesGSTType.NONE.GetHashCode())
                    {
                        dic[cc][""]["taxable"] = ABConvert.ToDouble(dic[cc][""]["taxable"]) + taxable_amount;
                        dic[cc][""]["tax_amount"] = ABConvert.ToDouble(dic[cc][""]["tax_amount"]) + tax;
                        dic[cc][""]["adjustment"] = ABConvert.ToDouble(dic[cc][""]["adjustment"]) + adjustment;

                        dic[8][""]["tax_amount"] = ABConvert.ToDouble(dic[8][""]["tax_amount"]) + tax;
                        dic[8][""]["adjustment"] = ABConvert.ToDouble(dic[8][""]["adjustment"]) + adjustment;
                    }
                }
                //* 6
                cc = 6;
                if (!isOutput)
                {
                    if (gst_type == AbPurchaseGSTType.RCMEXPENSES.GetHashCode() && (Math.Round(ABConvert.ToDouble(dr["amount"]), 0) != Math.Round(ABConvert.ToDouble(dr["taxable"]), 0)))
                    {
                        dic[cc][""]["taxable"] = ABConvert.ToDouble(dic[cc][""]["taxable"]) + taxable_amount;
                        dic[cc][""]["tax_amount"] = ABConvert.ToDouble(dic[cc][""]["tax_amount"]) + tax;
                        dic[cc][""]["adjustment"] = ABConvert.ToDouble(dic[cc][""]["adjustment"]) + adjustment;
                        dic[8][""]["tax_amount"] = ABConvert.ToDouble(dic[8][""]["tax_amount"]) + tax;
                        dic[8][""]["adjustment"] = ABConvert.ToDouble(dic[8][""]["adjustment"]) + adjustment;
                    }
                }
                cc = 7;
                cc = 9;
                if (!isOutput)
                {
                    if (gst_type == AbPurchaseGSTType.STANDARD.GetHashCode())
                    {
                        dic[cc][""]["taxable"] = ABConvert.ToDouble(dic[cc][""]["taxable"]) + taxable_amount;
                        dic[cc][""]["tax_amount"] = ABConvert.ToDouble(dic[cc][""]["tax_amount"]) + tax;
                        dic[cc][""]["adjustment"] = ABConvert.ToDouble(dic[cc][""]["adjustment"]) + adjustment;
                        dic[12][""]["tax_amount"] = ABConvert.ToDouble(dic[12][""]["tax_amount"]) + tax;
                        dic[12][""]["adjustment"] = ABConvert.ToDouble(dic[12][""]["adjustment"]) + adjustment;
                    }
                }
                cc = 10;
                if (!isOutput)
                {
                    if (gst_type == AbPurchaseGSTType.RCMEXPENSES.GetHashCode())
                    {
                        dic[cc][""]["taxable"] = ABConvert.ToDouble(dic[cc][""]["taxable"]) + taxable_amount;
                        dic[cc][""]["tax_amount"] = ABConvert.ToDouble(dic[cc][""]["tax_amount"]) + tax;
                        dic[cc][""]["adjustment"] = ABConvert.ToDouble(dic[cc][""]["adjustment"]) + adjustment;
                        dic[12][""]["tax_amount"] = ABConvert.ToDouble(dic[12][""]["tax_amount"]) + tax;
                        dic[12][""]["adjustment"] = ABConvert.ToDouble(dic[12][""]["adjustment"]) + adjustment;
                    }
                }
                cc = 11;

                dic[13][""]["taxable"] = ABConvert.ToDouble(dic[8][""]["tax_amount"]) + ABConvert.ToDouble(dic[8][""]["adjustment"]);
                dic[14][""]["taxable"] = ABConvert.ToDouble(dic[12][""]["tax_amount"]) + ABConvert.ToDouble(dic[12][""]["adjustment"]);
                dic[15][""]["taxable"] = ABConvert.ToDouble(dic[13][""]["taxable"]) - ABConvert.ToDouble(dic[14][""]["taxable"]);

                //* 16
                cc = 16;
                if (!isOutput)
                {
                    if (gst_type == AbPurchaseGSTType.IMPORTEXPENSES.GetHashCode() && dic[cc].ContainsKey(country_name))
                    {
                        dic[cc][country_name]["taxable"] = ABConvert.ToDouble(dic[cc][country_name]["taxable"]) + taxable_amount;
                        dic[cc][country_name]["tax_amount"] = ABConvert.ToDouble(dic[cc][country_name]["tax_amount"]) + tax;
                        dic[cc][country_name]["adjustment"] = ABConvert.ToDouble(dic[cc][country_name]["adjustment"]) + adjustment;
                    }
                }

                cc = 17;
                cc = 18;

                //* 19
                cc = 19;
                if (!isOutput)
                {
                    if (gst_type == AbPurchaseGSTType.IMPORTOWNGOODS.GetHashCode() && dic[cc].ContainsKey(country_name))
                    {
                        dic[cc][country_name]["taxable"] = ABConvert.ToDouble(dic[cc][country_name]["taxable"]) + taxable_amount;
                        dic[cc][country_name]["tax_amount"] = ABConvert.ToDouble(dic[cc][country_name]["tax_amount"]) + tax;
                        dic[cc][country_name]["adjustment"] = ABConvert.ToDouble(dic[cc][country_name]["adjustment"]) + adjustment;
                    }
                }

                cc = 20;


            }

            // A "DEFAULT" state row stays only if some voucher gave it a non-zero taxable.
            foreach (var row in rows_to_remove)
            {
                if (ABConvert.ToDouble(row["taxable"]) == 0)
                {
                    ds.Tables[0].Rows.Remove(row);
                }
            }

        }
        /// <summary>
        /// Collapses the rows that share an id into one row per id. The new row carries a computed
        /// system cash figure and one column per tender type, filled from that id's rows.
        /// </summary>
        private static void ModifyDatasetPOSDayStartCloseRegister(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return;
            }
            //add cash as per system
            ds.Tables[0].Columns.Add("cash_as_per_system", typeof(double));
            //add payment type columns
            foreach (ABTenderType tender in Enum.GetValues(typeof(ABTenderType)))
            {
                // EMPLOYEE gets no column, so the loop below must skip it. Otherwise the indexer
                // would not find the column.
                if (tender != ABTenderType.EMPLOYEE)
                    ds.Tables[0].Columns.Add(tender.ToString(), typeof(decimal));
            }

            // The columns are added before this copy, so the copy and the target share a schema.
            // The ItemArray copy below depends on that matching column count and order.
            DataTable original_dt = ds.Tables[0].Copy();

            ds.Tables[0].Rows.Clear();

            // Only the first row seen for an id creates an output row. The Select below gathers
            // the others, so rows for one id need not be adjacent.
            List<string> ids_added = new List<string>();

            foreach (DataRow dr in original_dt.Rows)
            {
                string id = ABConvert.ToString(dr["id"]);
                if (!ids_added.Contains(id))
                {
                    ids_added.Add(id);
                    DataRow day_start_end_row = ds.Tables[0].NewRow();
                    day_start_end_row.ItemArray = dr.ItemArray;
                    // Taken from the first row of the id. For example, prev_balance 1000 + cash
                    // sales 500 - cash_expense 200 = 1300.
                    day_start_end_row["cash_as_per_system"] = ABConvert.ToDouble(dr["prev_balance"]) + ABConvert.ToDouble(dr["cash_sales_as_per_system"]) - ABConvert.ToDouble(dr["cash_expense"]);

                    DataRow[] all_rows = original_dt.Select("id = '" + id + "'");

                    // Each matching row writes its sales into its tender's column. If two rows
                    // share a tender type, the later one overwrites the earlier, because the value
                    // is assigned, not added.
                    foreach (DataRow row in all_rows)
                    {
                        ABTenderType tendor_type = (ABTenderType)ABConvert.ToInt32(row["tender_type"]);
                        if (tendor_type != ABTenderType.EMPLOYEE)
                            day_start_end_row[tendor_type.ToString()] = row["sales"];
                    }

                    ds.Tables[0].Rows.Add(day_start_end_row);
                }
            }
        }
        /// <summary>
        /// Merges runs of consecutive rows with the same id into one row. It sums tender_amount
        /// into one column per tender name and joins the approval codes.
        /// </summary>
        private static void ModifyDatasetPOSSalesRegisterTenderWise(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return;
            }
            //add payment type columns
            foreach (string tender in Enum.GetNames(typeof(ABTenderType)))
            {
                // Unlike the day-start register, this adds a column for every tender name,
                // EMPLOYEE included.
                ds.Tables[0].Columns.Add(tender, typeof(double));
            }

            DataTable original_dt = ds.Tables[0].Copy();

            ds.Tables[0].Rows.Clear();

            string current_id = string.Empty;

            DataRow day_start_end_row = null;

            foreach (DataRow dr in original_dt.Rows)
            {
                string id = ABConvert.ToString(dr["id"]);
                // Only consecutive rows are merged. If an id reappears after a different id, it
                // starts a second output row, so the input is expected to be ordered by id.
                if (id != current_id)
                {
                    //start new dr
                    day_start_end_row = ds.Tables[0].NewRow();
                    day_start_end_row.ItemArray = dr.ItemArray;
                    // Reset here, because the ItemArray copy brought in the first row's code. Each
                    // row then appends its own code.
                    day_start_end_row["approval_code"] = "";
                    ds.Tables[0].Rows.Add(day_start_end_row);
                    current_id = id;
                }
                //get tender type and add the sales amount to the column
                string col_name = ((ABTenderType)ABConvert.ToInt32(dr["tender_type"])).ToString();
                // A tender_type value with no enum name turns into a numeric string, which has no
                // column. That amount is skipped.
                if (original_dt.Columns.Contains(col_name))
                {
                    day_start_end_row[col_name] = ABConvert.ToDouble(day_start_end_row[col_name]) + ABConvert.ToDouble(dr["tender_amount"]);
                }

                //For Making Combined Approval Code:
                day_start_end_row["approval_code"] = ABConvert.ToString(day_start_end_row["approval_code"]) + ABConvert.ToString(dr["approval_code"]) + ", ";
            }
        }

        /// <summary>
        /// Reads up to tender_limit tender types for the enterprise and company, ordered by name.
        /// It adds the fixed columns Tender_1 to Tender_50 and sums each voucher's TenderDetail
        /// amounts into the column assigned to its tender id. It returns the tender names joined by
        /// "|", or "" when nothing is filled.
        /// </summary>
        private static string ModifyDatasetPOSSalesRegisterTenderWiseWithItem(APIExtendedData apiData, DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
            {

                return "";
            }

            string query_used;
            int tender_limit = 50;

            // The same query is passed once with LIMIT and once with TOP, so either SQL dialect
            // can be run.
            DataSet tender_ds = FABDataService.GetMisc(apiData,
                new Query("select id, name  from mst_tender_type  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' order by name  limit " + tender_limit + "",
                " select top " + tender_limit + " id, name  from mst_tender_type  where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' order by name "),
                    DatabaseType.Online, out query_used);

            // IsNotValidDataSet is negated here. Without tender types, no columns are added and ""
            // is returned.
            if (!AbValidateData.IsNotValidDataSet(tender_ds))
            {
                //Make Column by the number of tender types
                String TenderTypes = "";

                Dictionary<string, string> tenderIdOrder = new Dictionary<string, string>();

                int index = 1;
                foreach (DataRow dr in tender_ds.Tables[0].Rows)
                {
                    TenderTypes = TenderTypes + ABConvert.ToString(dr["name"]) + "|";
                    // Each distinct tender id gets the next Tender_n in name order. When the ids
                    // are distinct, the i-th name in the returned string labels Tender_i. For
                    // example, Card and Cash give "Card|Cash", and Card maps to Tender_1.
                    if (!tenderIdOrder.ContainsKey(ABConvert.ToString(dr["id"])))
                    {
                        tenderIdOrder.Add(ABConvert.ToString(dr["id"]), "Tender_" + index);
                        index++;
                    }
                }

                if (TenderTypes != "")
                {
                    // Drops the trailing "|" that the loop leaves after the last name.
                    TenderTypes = TenderTypes.Remove(TenderTypes.Length - 1);
                }

                // Always adds tender_limit columns, however many tenders exist. That keeps the
                // schema fixed for the caller.
                for (int tlcount = 1; tlcount <= tender_limit; tlcount++)
                {
                    ds.Tables[0].Columns.Add("Tender_" + tlcount, typeof(double));
                }

                // The dataset must contain a table named TenderDetail. When that table is empty,
                // the columns stay added but "" is returned.
                if (ds.Tables["TenderDetail"].Rows.Count <= 0)
                {
                    return "";
                }

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string vid = ABConvert.ToString(dr["id"]);
                    DataRow[] temp_tender_det = ds.Tables["TenderDetail"].Select("id = '" + vid + "'");

                    if (temp_tender_det != null && temp_tender_det.Length > 0)
                    {
                        foreach (DataRow tender_det_dr in temp_tender_det)
                        {
                            string tender_id = ABConvert.ToString(tender_det_dr["tender_id"]);
                            // Tender ids outside the fetched list have no column, so their amounts
                            // are left out.
                            if (tenderIdOrder.ContainsKey(tender_id))
                            {
                                dr[tenderIdOrder[tender_id]] = ABConvert.ToDouble(dr[tenderIdOrder[tender_id]]) + ABConvert.ToDouble(tender_det_dr["tender_amount"]);
                            }
                        }
                    }
                }

                return TenderTypes;
            }

            return "";
        }

        /// <summary>
        /// Negates the listed amount and quantity columns on sales return, purchase return,
        /// purchase debit note and sales credit note rows. That way those vouchers subtract in
        /// sums. For example, bill_value 1180 becomes -1180.
        /// </summary>
        private static void ModifyDatasetInvoiceSummary(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return;
            }
            // Every name here must exist as a column in the table, or the row indexer fails.
            List<String> ColumsToMultiplyWithNegative = new List<string> { "bill_value", "item_misc1_total", "item_misc2_total", "item_misc3_total", "taxable_total", "tax_amount_total", "voucher_misc1_value", "voucher_misc2_value", "voucher_misc3_value", "round_off", "bill_amount", "shipping_charges", "no_of_packet", "weight", "igst_tax_amount", "cgst_tax_amount", "sgst_tax_amount", "cess_amount", "total_qty", "cur_bill_amount" };

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                AbMenuMaster zoom_type = (AbMenuMaster)ABConvert.ToInt32(dr["ZoomType"]);
                if (zoom_type == AbMenuMaster.SALESRETURN || zoom_type == AbMenuMaster.PURCHASERETURN || zoom_type == AbMenuMaster.PURCHASEDEBITNOTE || zoom_type == AbMenuMaster.SALESCREDITNOTE)
                {
                    foreach (string cname in ColumsToMultiplyWithNegative)
                    { dr[cname] = -1 * ABConvert.ToDouble(dr[cname]); }
                }
            }
        }
        /// <summary>
        /// Negates gross_amount and tds_amount on purchase debit note and sales credit note rows,
        /// which are chosen by vtype rather than ZoomType.
        /// </summary>
        private static void ModifyDatasetTDSRegister(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return;
            }
            List<String> ColumsToMultiplyWithNegative = new List<string> { "gross_amount", "tds_amount" };


            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                AbMenuMaster zoom_type = (AbMenuMaster)ABConvert.ToInt32(dr["vtype"]);
                if (zoom_type == AbMenuMaster.PURCHASEDEBITNOTE || zoom_type == AbMenuMaster.SALESCREDITNOTE)
                {
                    foreach (string cname in ColumsToMultiplyWithNegative)
                    { dr[cname] = -1 * ABConvert.ToDouble(dr[cname]); }
                }
            }
        }
        /// <summary>
        /// Runs only when the service is in MDB data mode. It then adds five attribute-name columns
        /// and fills each row with the attribute names of its detail_id.
        /// </summary>
        private static void ModifyDatasetAddAttribute(APIExtendedData apiData, DataSet ds, string header_table, string detail_table, DateTime FromDate, DateTime ToDate)
        {
            if (!offlineparameters.isMDBDataModeforService())
                return;

            string query_used;
            // The nested parentheses around the joins and the #-delimited dates follow Access SQL.
            // The date range is inclusive at both ends.
            DataSet temp_ds = FABDataService.GetMisc(apiData,
                    "Select "
                    + "  det.id as detail_id, A1.name as detail_attribute1_name, A2.name as detail_attribute2_name, A3.name as detail_attribute3_name, "
                    + " A4.name as detail_attribute4_name, A5.name as detail_attribute5_name "
                    + " from "
                    + " ("
                    + " ("
                    + " (((" + header_table + " i "
                    + "  LEFT OUTER JOIN " + detail_table + " det on det.vid = i.id) "
                    + "  LEFT OUTER JOIN mst_item_attributes A1 ON A1.id = det.attribute1_id) "
                    + "  LEFT OUTER JOIN mst_item_attributes A2 ON A2.id = det.attribute2_id) "
                    + "  LEFT OUTER JOIN mst_item_attributes A3 ON A3.id = det.attribute3_id) "
                    + "  LEFT OUTER JOIN mst_item_attributes A4 ON A4.id = det.attribute4_id) "
                    + "  LEFT OUTER JOIN mst_item_attributes A5 ON A5.id = det.attribute5_id) "
                    + " where i.enterprise_id = '" + apiData.enterprise_id + "' And i.company_id = '" + apiData.company_id + "' and i.vdate >= #" + FromDate.ToString("MM/dd/yyyy HH:mm:ss") + "# and i.vdate <= #" + ToDate.ToString("MM/dd/yyyy HH:mm:ss") + "#"
                    , DatabaseType.Online, out query_used);

            // If the lookup returns nothing valid, no columns are added at all.
            if (!AbValidateData.IsNotValidDataSet(temp_ds))
            {
                List<string> attribute_columns = new List<string> { "detail_attribute1_name", "detail_attribute2_name", "detail_attribute3_name", "detail_attribute4_name", "detail_attribute5_name" };

                foreach (string cname in attribute_columns)
                {
                    // Columns added without a type default to string.
                    ds.Tables[0].Columns.Add(cname);
                }

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The first match for detail_id supplies the names. Rows with no match keep
                    // empty values in the new columns.
                    DataRow[] row2 = temp_ds.Tables[0].Select("detail_id = '" + ABConvert.ToString(dr["detail_id"]) + "'");
                    if (row2 != null && row2.Length > 0)
                    {
                        foreach (string cname in attribute_columns)
                        { dr[cname] = row2[0][cname]; }
                    }
                }
            }
        }
         /// <summary>
         /// Negates quantity and amount columns on return and note rows, then zeroes qty on some
         /// sales types. The order matters. For a sales return with qty 5 and taxable 1000, qty
         /// goes to -5 and then to 0, while taxable stays -1000.
         /// </summary>
         private static void ModifyDatasetNepaliSalesRegister(DataSet ds)
        {
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return;
            }
            List<String> ColumsToMultiplyWithNegative = new List<string> { "qty", "taxable", "non_taxable", "taxable_sales","tax_amount_sales", "taxable_export" };

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                AbMenuMaster zoom_type = (AbMenuMaster)ABConvert.ToInt32(dr["ZoomType"]);
                if (zoom_type == AbMenuMaster.SALESRETURN || zoom_type == AbMenuMaster.PURCHASERETURN || zoom_type == AbMenuMaster.PURCHASEDEBITNOTE || zoom_type == AbMenuMaster.SALESCREDITNOTE)
                {
                    foreach (string cname in ColumsToMultiplyWithNegative)
                    { dr[cname] = -1 * ABConvert.ToDouble(dr[cname]); }
                }
                // Sales orders and sales debit notes are not negated above, but their qty is still
                // zeroed here.
                if (zoom_type == AbMenuMaster.SALESRETURN || zoom_type == AbMenuMaster.SALESORDER || zoom_type == AbMenuMaster.SALESCREDITNOTE || zoom_type == AbMenuMaster.SALESDEBITNOTE)
                {
                    dr["qty"] = 0;
                }
            }
        }

         
    }
}
