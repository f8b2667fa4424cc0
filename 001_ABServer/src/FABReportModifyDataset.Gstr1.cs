/*
 * Reshapes report DataSets for GST return output and holds helpers for bill-of-materials expansion
 * and profit-and-loss rows. UpdateGSTR1 snapshots the first table and clears it. It sorts each
 * supply row into a per-voucher GSTR1Block slot through AddInGSTR1, then writes the slots back
 * followed by a computed Total row. UpdateGSTR1Annexure1 instead discards the first table and
 * refills it from the Annex1_* tables, with one labelled row per source row. GetBOM recursively
 * turns a finished item into raw-material lines, GetKeyFigure derives figures from balances keyed
 * by account code, and GetNewRow_ProfitLossStatement_WithTrading with GetSumofRowForSeq append a
 * zeroed row and fill it with signed sums of other rows.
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
        /// Expands a finished item into raw-material lines for a pending quantity by recursing
        /// through dtBOMAll, whose rows link finish_item_id to rm_item_id with per-batch
        /// quantities. The returned rm_detail is never empty: it holds either one leaf line or the
        /// lines gathered from each BOM row of this item.
        /// </summary>
        private static AbBOMInfo GetBOM(string fin_item_id, double pending_qty, DataTable dtBOMAll, int level, DataRow order_row, string item_name_field = "item_name", string item_code_field = "item_code")
        {
            AbBOMInfo bomObj = new AbBOMInfo();
            bomObj.finish_item.id = fin_item_id;
            bomObj.finish_qty = pending_qty;

            // Single quotes in the id are doubled so the value stays one literal inside the
            // DataTable.Select filter. A null id is searched as an empty string, and a null table
            // skips the lookup so the item becomes a leaf.
            DataRow[] BomRows = dtBOMAll == null ? null : dtBOMAll.Select("finish_item_id = '" + (fin_item_id ?? "").Replace("'", "''") + "'");

            // Leaf case: no table, no BOM rows, or depth 10. The depth cap ends recursion through
            // a BOM that refers back to itself; at level 10 the item is a leaf even if it has BOM
            // rows.
            if (BomRows == null || BomRows.Length == 0 || level == 10)
            {
                // The leaf line is built from order_row, the originating order's item, and not
                // from the item fin_item_id names. A caller one level up replaces a single-line
                // result with its own BOM row (see the Count check below), so order_row fields
                // reach the final result only when the top-level item is itself a leaf.
                AbItemDetail item_detail = new AbItemDetail();
                item_detail.item.SetValue(order_row["item_id"], order_row[item_name_field]);
                item_detail.item_info.item_code = ABConvert.ToString(order_row[item_code_field]);
                item_detail.sub_item.SetValue(order_row["sub_item_id"], order_row["sub_item_name"]);
                item_detail.item_info.minLevel = ABConvert.ToDouble(order_row["minimum_level"]);
                // promo_discount_qty carries the order row's stock_qty here and, for component
                // lines, bal_qty when that column exists.
                item_detail.promo_discount_qty = ABConvert.ToDouble(order_row["stock_qty"]);
                item_detail.qty = pending_qty;

                bomObj.rm_detail.Add(item_detail);
            }
            else
            {
                foreach (DataRow BomRow in BomRows)
                {
                    // Scales the component's per-batch quantity to the pending quantity. For
                    // example, rm_qty 2 for finish_qty 5 with pending_qty 10 gives 2 / 5 * 10 = 4.
                    // If finish_qty converts to 0, the double division yields infinity or NaN
                    // instead of throwing.
                    double bomQty = ABConvert.ToDouble(BomRow["rm_qty"]) / ABConvert.ToDouble(BomRow["finish_qty"]) * pending_qty;

                    // Recurses one level deeper with the scaled quantity, so quantities multiply
                    // down the chain. If the 4 units above need 3 of a further component per unit,
                    // that component gets 12.
                    AbBOMInfo bomInf = GetBOM(ABConvert.ToString(BomRow["rm_item_id"]), bomQty, dtBOMAll, level + 1, order_row,
                        item_name_field, item_code_field);
                    // A child result always has at least one line, so Count <= 1 means exactly
                    // one: a leaf, or a sub-BOM with a single component. In both cases the child
                    // line is dropped and this BOM row's own raw material is listed with bomQty,
                    // so a one-component sub-BOM is not expanded further. Results with two or more
                    // lines are taken as they are.
                    if (bomInf.rm_detail.Count <= 1)
                    {
                        AbItemDetail item_detail = new AbItemDetail();
                        item_detail.item.SetValue(BomRow["rm_item_id"], BomRow["rm_item_name"]);
                        item_detail.item_info.item_code = ABConvert.ToString(BomRow["rm_item_code"]);
                        item_detail.sub_item.SetValue(BomRow["rm_sub_item_id"], BomRow["rm_sub_item_name"]);
                        item_detail.item_info.minLevel = ABConvert.ToDouble(BomRow["rm_item_min_level"]);
                        item_detail.item_master_udf1 = ABConvert.ToString(BomRow["rm_item_master_udf1"]);
                        item_detail.item_master_udf2 = ABConvert.ToString(BomRow["rm_item_master_udf2"]);
                        item_detail.item_master_udf3 = ABConvert.ToString(BomRow["rm_item_master_udf3"]);
                        item_detail.item_master_udf4 = ABConvert.ToString(BomRow["rm_item_master_udf4"]);
                        item_detail.item_master_udf5 = ABConvert.ToString(BomRow["rm_item_master_udf5"]);


                        item_detail.qty = bomQty;
                        // bal_qty is optional in dtBOMAll; without that column promo_discount_qty
                        // keeps the value AbItemDetail starts with.
                        if (BomRow.Table.Columns.Contains("bal_qty"))
                        {
                            item_detail.promo_discount_qty = ABConvert.ToDouble(BomRow["bal_qty"]);
                        }

                        bomObj.rm_detail.Add(item_detail);
                    }
                    else
                    {
                        // Multi-line child results are flattened into this level, so the caller
                        // sees only the deeper components and not the intermediate item itself.
                        bomObj.rm_detail.AddRange(bomInf.rm_detail);
                    }
                }

            }

            return bomObj;
        }

        /// <summary>
        /// Maps a figure name to a signed combination of account-code balances in dicBalance. Some
        /// cases negate one balance or a sum, some add several codes, and Working Capital subtracts
        /// one code from another. Only the codes of the matched case are read, and any of them
        /// missing from the dictionary makes the indexer throw KeyNotFoundException. An
        /// unrecognised key returns 0 without reading the dictionary.
        /// </summary>
        private static double GetKeyFigure(Dictionary<string, double> dicBalance, string key)
        {
            switch (key)
            {
                case "Capital":
                    return -1 * dicBalance["11000000"];

                case "Working Capital":
                    return dicBalance["23000000"] - dicBalance["13000000"];

                case "Cash & Cash Equivalent":
                    return dicBalance["23100000"];

                case "Sundry Debtors":
                    return dicBalance["23200000"];

                case "Sundry Creditors":
                    return -1 * dicBalance["13100000"];

                case "Sales Accounts":
                    return -1 * dicBalance["31000000"];

                case "Purchase Accounts":
                    return dicBalance["41140000"] + dicBalance["41150000"] + dicBalance["41160000"] + dicBalance["41210000"];

                case "Closing Stock":
                    return -1 * (dicBalance["41350000"]
                        + dicBalance["41360000"]
                        + dicBalance["41370000"]
                        + dicBalance["41380000"]
                        + dicBalance["41170000"]
                        + dicBalance["41180000"]
                        + dicBalance["41190000"]);

                case "Liability - Loans":
                    return -1 * dicBalance["12000000"];

                case "Operating Cost":
                    return dicBalance["42000000"];

                case "Opening Stock":
                    return dicBalance["41110000"]
                        + dicBalance["41120000"]
                        + dicBalance["41130000"]
                        + dicBalance["41310000"]
                        + dicBalance["41320000"]
                        + dicBalance["41330000"]
                        + dicBalance["41340000"];

                default:
                    return 0;

            }
        }

        /// <summary>
        /// Appends a row to the first table with neutral starting values: 0 for int, long, double
        /// and decimal columns, an empty string for string columns and for any other type, and
        /// Guid.Empty for Guid columns. The row is already in the table when returned, so later
        /// writes, such as those from GetSumofRowForSeq, change the table directly.
        /// </summary>
        private static DataRow GetNewRow_ProfitLossStatement_WithTrading(DataSet ds)
        {
            DataRow newRow = ds.Tables[0].NewRow();

            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (dc.DataType == typeof(int) || dc.DataType == typeof(long) || dc.DataType == typeof(double) || dc.DataType == typeof(decimal))
                {
                    newRow[dc.ColumnName] = 0;
                }
                else if (dc.DataType == typeof(string))
                {
                    newRow[dc.ColumnName] = "";
                }
                else if (dc.DataType == typeof(Guid))
                {
                    newRow[dc.ColumnName] = Guid.Empty;
                }
                else
                {
                    newRow[dc.ColumnName] = "";
                }
            }

            // Adding before returning puts the row in the table's Rows, so a later pass over
            // ds.Tables[0].Rows also meets this row.
            ds.Tables[0].Rows.Add(newRow);

            return newRow;
        }

        /// <summary>
        /// Adds into NewRow the data2 to data6 columns of every row of the first table whose seq is
        /// listed in lstSeq. A plain entry adds the row and a "-" prefixed entry subtracts it, on
        /// top of whatever NewRow already holds. For example, lstSeq {"10", "-20"} with data3 of
        /// 100 on seq 10 and 30 on seq 20 adds 70 to NewRow's data3.
        /// </summary>
        private static void GetSumofRowForSeq(DataSet ds, DataRow NewRow, List<string> lstSeq)
        {
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string seq = ABConvert.ToString(dr["seq"]);
                double mul_frm = 0;
                // The plain check runs first, so a seq listed both plain and negated counts as +1.
                // Unlisted rows get 0 and are skipped; this includes NewRow itself when it sits in
                // the table and its seq is not listed.
                if (lstSeq.Contains(seq))
                {
                    mul_frm = 1;
                }
                else if (lstSeq.Contains("-" + seq))
                {
                    mul_frm = -1;
                }

                if (mul_frm != 0)
                {
                    // data2 is left unchanged whenever the first entry of lstSeq begins with "6";
                    // the prefixes of other entries don't matter. lstSeq[0] is read only after a
                    // match, so an empty list never reaches it.
                    if (!lstSeq[0].StartsWith("6"))
                    {
                        NewRow["data2"] = ABConvert.ToDouble(NewRow["data2"]) + (mul_frm * ABConvert.ToDouble(dr["data2"]));
                    }
                    NewRow["data3"] = ABConvert.ToDouble(NewRow["data3"]) + (mul_frm * ABConvert.ToDouble(dr["data3"]));
                    NewRow["data4"] = ABConvert.ToDouble(NewRow["data4"]) + (mul_frm * ABConvert.ToDouble(dr["data4"]));
                    NewRow["data5"] = ABConvert.ToDouble(NewRow["data5"]) + (mul_frm * ABConvert.ToDouble(dr["data5"]));
                    NewRow["data6"] = ABConvert.ToDouble(NewRow["data6"]) + (mul_frm * ABConvert.ToDouble(dr["data6"]));
                }
            }

        }

        /// <summary>
        /// Rebuilds the first table as one flat list from Annex1_3A, 3B, 3C, 3D, 3E, 3F, 3H, 3I,
        /// 3J, 3K and Annex1_4, in that order. Each source row yields one row with a section label
        /// in BlockType, its voucher_id and the section's report enum in ZoomType. Only that
        /// section's columns are copied and the rest stay unset. ds.Tables[name] returns null for a
        /// missing table, so every named table must exist or the loop throws.
        /// </summary>
        private static void UpdateGSTR1Annexure1(DataSet ds)
        {
            // The first table's old rows are dropped; only its column schema is used for the rows
            // built below.
            ds.Tables[0].Rows.Clear();

            foreach (DataRow dr in ds.Tables["Annex1_3A"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                newRow["BlockType"] = "3A. Supplies made to consumers and un-registered persons (Net of debit / credit notes)";
                newRow["voucher_id"] = dr["voucher_id"];
                // ZoomType holds the enum's GetHashCode value, the same form UpdateGSTR1 compares
                // ZoomType against, so drill-down values stay consistent across both methods.
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_3A.GetHashCode();

                // Columns are found by exact name, so place_of_suuply must match the first table's
                // column as spelled there.
                newRow["place_of_suuply"] = dr["party_state"];
                newRow["tax_rate"] = dr["tax_rate"];
                newRow["taxable"] = dr["taxable"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cgst"] = dr["cgst_tax_amount"];
                newRow["sgst"] = dr["sgst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                ds.Tables[0].Rows.Add(newRow);
            }

            foreach (DataRow dr in ds.Tables["Annex1_3B"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                newRow["BlockType"] = "3B. Supplies made to registered persons (other than those attracting reverse charge)(including edit/amendment)";
                newRow["voucher_id"] = dr["voucher_id"];
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_3B.GetHashCode();

                newRow["party_gst"] = dr["party_gst"];
                newRow["place_of_suuply"] = dr["party_state"];
                newRow["document_type"] = dr["document_type"];
                newRow["document_no"] = dr["vno"];
                newRow["document_date"] = dr["vdate"];
                newRow["document_value"] = dr["bill_total_amount"];
                newRow["hsn_code"] = dr["hsn_code"];
                newRow["tax_rate"] = dr["tax_rate"];
                newRow["taxable"] = dr["taxable"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cgst"] = dr["cgst_tax_amount"];
                newRow["sgst"] = dr["sgst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                ds.Tables[0].Rows.Add(newRow);
            }

            foreach (DataRow dr in ds.Tables["Annex1_3C"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                // The two export sections carry only igst and cess as tax, plus shipping tracking
                // number and date, with no party GSTIN or place of supply.
                newRow["BlockType"] = "3C. Exports with payment of tax";
                newRow["voucher_id"] = dr["voucher_id"];
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_3C.GetHashCode();

                newRow["document_type"] = dr["document_type"];
                newRow["document_no"] = dr["vno"];
                newRow["document_date"] = dr["vdate"];
                newRow["document_value"] = dr["bill_total_amount"];
                newRow["hsn_code"] = dr["hsn_code"];
                newRow["tax_rate"] = dr["tax_rate"];
                newRow["taxable"] = dr["taxable"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                newRow["ship_no"] = dr["shipping_tracking_no"];
                newRow["ship_date"] = dr["shipping_date"];
                ds.Tables[0].Rows.Add(newRow);
            }

            foreach (DataRow dr in ds.Tables["Annex1_3D"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                newRow["BlockType"] = "3D. Exports without payment of tax";
                newRow["voucher_id"] = dr["voucher_id"];
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_3D.GetHashCode();

                newRow["document_type"] = dr["document_type"];
                newRow["document_no"] = dr["vno"];
                newRow["document_date"] = dr["vdate"];
                newRow["document_value"] = dr["bill_total_amount"];
                newRow["hsn_code"] = dr["hsn_code"];
                newRow["tax_rate"] = dr["tax_rate"];
                newRow["taxable"] = dr["taxable"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                newRow["ship_no"] = dr["shipping_tracking_no"];
                newRow["ship_date"] = dr["shipping_date"];
                ds.Tables[0].Rows.Add(newRow);
            }

            foreach (DataRow dr in ds.Tables["Annex1_3E"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                newRow["BlockType"] = "3E. Supplies to SEZ units/developers with payment of tax (including edit/amendment)";
                newRow["voucher_id"] = dr["voucher_id"];
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_3E.GetHashCode();

                newRow["party_gst"] = dr["party_gst"];
                newRow["place_of_suuply"] = dr["party_state"];
                newRow["document_type"] = dr["document_type"];
                newRow["document_no"] = dr["vno"];
                newRow["document_date"] = dr["vdate"];
                newRow["document_value"] = dr["bill_total_amount"];
                newRow["hsn_code"] = dr["hsn_code"];
                newRow["tax_rate"] = dr["tax_rate"];
                newRow["taxable"] = dr["taxable"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                ds.Tables[0].Rows.Add(newRow);
            }

            foreach (DataRow dr in ds.Tables["Annex1_3F"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                newRow["BlockType"] = "3F. Supplies to SEZ units/developers without payment of tax (including edit/amendment)";
                newRow["voucher_id"] = dr["voucher_id"];
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_3F.GetHashCode();

                newRow["party_gst"] = dr["party_gst"];
                newRow["place_of_suuply"] = dr["party_state"];
                newRow["document_type"] = dr["document_type"];
                newRow["document_no"] = dr["vno"];
                newRow["document_date"] = dr["vdate"];
                newRow["document_value"] = dr["bill_total_amount"];
                newRow["hsn_code"] = dr["hsn_code"];
                newRow["tax_rate"] = dr["tax_rate"];
                newRow["taxable"] = dr["taxable"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                ds.Tables[0].Rows.Add(newRow);
            }

            foreach (DataRow dr in ds.Tables["Annex1_3H"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                newRow["BlockType"] = "3H. Inward supplies attracting reverse charge" +
                    "(to be reported by the recipient, GSTIN wise for every supplier, net of debit / credit notes and advances paid, if any) ";
                newRow["voucher_id"] = dr["voucher_id"];
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_3H.GetHashCode();

                newRow["party_gst"] = dr["party_gst"];
                newRow["place_of_suuply"] = dr["party_state"];
                newRow["hsn_code"] = dr["hsn_code"];
                newRow["tax_rate"] = dr["tax_rate"];
                newRow["taxable"] = dr["taxable"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cgst"] = dr["cgst_tax_amount"];
                newRow["sgst"] = dr["sgst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                ds.Tables[0].Rows.Add(newRow);
            }

            foreach (DataRow dr in ds.Tables["Annex1_3I"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                // Import of services copies no document number, date or value, only place, HSN,
                // rate and amounts.
                newRow["BlockType"] = "3I. Import of services (net of debit/ credit notes and advances paid, if any)";
                newRow["voucher_id"] = dr["voucher_id"];
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_3I.GetHashCode();

                newRow["place_of_suuply"] = dr["party_state"];
                newRow["hsn_code"] = dr["hsn_code"];
                newRow["tax_rate"] = dr["tax_rate"];
                newRow["taxable"] = dr["taxable"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                ds.Tables[0].Rows.Add(newRow);
            }

            foreach (DataRow dr in ds.Tables["Annex1_3J"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                newRow["BlockType"] = "3J. Import of goods";
                newRow["voucher_id"] = dr["voucher_id"];
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_3J.GetHashCode();

                newRow["place_of_suuply"] = dr["party_state"];
                // Import-of-goods rows take document number and date from the bill of entry and
                // not from vno and vdate.
                newRow["document_no"] = dr["bill_of_entry_no"];
                newRow["document_date"] = dr["bill_of_entry_date"];
                newRow["document_value"] = dr["bill_total_amount"];
                newRow["hsn_code"] = dr["hsn_code"];
                newRow["tax_rate"] = dr["tax_rate"];
                newRow["taxable"] = dr["taxable"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                ds.Tables[0].Rows.Add(newRow);
            }

            foreach (DataRow dr in ds.Tables["Annex1_3K"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                newRow["BlockType"] = "3K. Import of goods from SEZ units / developers on a Bill of Entry";
                newRow["voucher_id"] = dr["voucher_id"];
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_3K.GetHashCode();

                newRow["party_gst"] = dr["party_gst"];
                newRow["place_of_suuply"] = dr["party_state"];
                newRow["document_no"] = dr["bill_of_entry_no"];
                newRow["document_date"] = dr["bill_of_entry_date"];
                newRow["document_value"] = dr["bill_total_amount"];
                newRow["hsn_code"] = dr["hsn_code"];
                newRow["tax_rate"] = dr["tax_rate"];
                newRow["taxable"] = dr["taxable"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                ds.Tables[0].Rows.Add(newRow);
            }

            foreach (DataRow dr in ds.Tables["Annex1_4"].Rows)
            {
                DataRow newRow = ds.Tables[0].NewRow();
                // Table 4 reuses the generic columns: supply_made goes to document_value,
                // supply_return to tax_rate and supply_net to taxable. For rows of this block,
                // tax_rate therefore holds an amount, not a rate.
                newRow["BlockType"] = "4. Details of the supplies made through e-commerce operators liable to collect tax under section 52 " +
                    "(out of any outward supplies declared in table 3)";
                newRow["voucher_id"] = dr["voucher_id"];
                newRow["ZoomType"] = AbMenuMaster.Report_GST_R1_Annex1_4.GetHashCode();

                newRow["party_gst"] = dr["party_gst"];
                newRow["document_value"] = dr["supply_made"];
                newRow["tax_rate"] = dr["supply_return"];
                newRow["taxable"] = dr["supply_net"];
                newRow["igst"] = dr["igst_tax_amount"];
                newRow["cgst"] = dr["cgst_tax_amount"];
                newRow["sgst"] = dr["sgst_tax_amount"];
                newRow["cess"] = dr["cess_amount"];
                ds.Tables[0].Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Regroups the first table's rows by voucher_id into GSTR1 sections. Supply rows are
        /// classified and merged through AddInGSTR1 into one row per section per voucher. Advance,
        /// adjustment, HSN and document-summary rows are copied whole. When
        /// InvoiceFurnishingFacility is true, only supply rows are kept. ToDate selects the B2C
        /// Large threshold through FABReportService.GetB2CLarge.
        /// </summary>
        private static void UpdateGSTR1(DataSet ds, bool InvoiceFurnishingFacility, DateTime ToDate)
        {
            // The copy is what the loop reads. Clearing the live table lets rebuilt rows reuse its
            // schema; without the copy, the source rows would be lost by the Clear.
            DataTable dt = ds.Tables[0].Copy();

            ds.Tables[0].Rows.Clear();

            // Only these six columns are merged per section and summed into Total. A section row's
            // other columns hold only what AddInGSTR1 sets at creation (voucher_id, gst_no, Type,
            // ZoomType) and stay unset otherwise.
            List<string> lstAmountCol = new List<string>
            {
                "taxable", "amount", "tax_amount", "igst_tax_amount", "cgst_tax_amount", "sgst_tax_amount"
            };

            // One GSTR1Block per voucher id, each with at most one row per section, so repeated
            // rows of a voucher merge. A voucher whose rows match no branch still gets an entry,
            // which later writes nothing.
            Dictionary<string, GSTR1Block> dicGSTR1Block = new Dictionary<string, GSTR1Block>();

            foreach (DataRow dr in dt.Rows)
            {
                string voucher_id = ABConvert.ToString(dr["voucher_id"]);
                int ztype = ABConvert.ToInt32(dr["ZoomType"]);
                AbMenuMaster vType = (AbMenuMaster)ABConvert.ToInt32(dr["VType"]);

                // The supplies' rows are of DataAccess.Supplies: a return or note as the query classes it (by name), else a sale.
                bool creditDebitNote = (vType == AbMenuMaster.Sales_Bill || DataAccess.NameHas(vType, "return", "credit", "debit"));

                // sales is simply the complement, so every row is either a sale or a note and
                // never both; Sales_Bill falls on the note side.
                bool sales = !creditDebitNote;

                AbSalesGSTType gstType = (AbSalesGSTType)ABConvert.ToInt32(dr["gst_type"]);

                // localSales covers the Local, Undefined, Export, SEZ and SEZUnit types, and
                // InterState covers the two inter-state types. Any other type, NilRated among
                // them, is in neither group.
                bool localSales = (gstType == AbSalesGSTType.Local || gstType == AbSalesGSTType.Undefined || gstType == AbSalesGSTType.Export || gstType == AbSalesGSTType.SEZ || gstType == AbSalesGSTType.SEZUnit);

                bool InterState = (gstType == AbSalesGSTType.InterState_NonReg || gstType == AbSalesGSTType.InterState_Reg);
                double tax_rate = ABConvert.ToDouble(dr["tax_rate"]);

                AbPartyGSTCategory gstCategory = (AbPartyGSTCategory)ABConvert.ToInt32(dr["gst_category"]);

                // A buyer counts as registered only with a non-blank party_gst and inactive_gstn
                // of 0. Except on POS vouchers, the voucher date must also be on or after
                // gst_effective_from, so a bill dated one day before that date counts as
                // unregistered.
                bool isBuyerGstRegistered = (ABConvert.ToString(dr["party_gst"]).Trim() != "" && ABConvert.ToInt32(dr["inactive_gstn"]) == 0
                    && (vType == AbMenuMaster.POS || ABConvert.ToDateTime(dr["vdate"]) >= ABConvert.ToDateTime(dr["gst_effective_from"])));

                string state_name = ABConvert.ToString(dr["party_state"]).Trim();
                string location_state = ABConvert.ToString(dr["location_state"]).Trim();
                // IntraState is an exact, case-sensitive comparison of the trimmed party and
                // location state names, separate from the gst_type groups above.
                bool IntraState = state_name == location_state;

                double taxable_total = ABConvert.ToDouble(dr["taxable_total"]);
                double bill_amount = ABConvert.ToDouble(dr["bill_amount"]);

                if (!dicGSTR1Block.ContainsKey(voucher_id))
                {
                    dicGSTR1Block.Add(voucher_id, new GSTR1Block());
                }

                // The branches are tried in order and the first match wins. For example, a
                // registered local sale with tax_rate 0 fails B2B, which needs a nonzero rate for
                // local sales, skips both B2C branches because the buyer is registered, and lands
                // in Nil Rated when the facility is off.
                if (ztype == AbMenuMaster.Report_GST_R1_Summary_Supplies.GetHashCode())
                {
                    // B2B takes registered sales that are local and taxed, or inter-state to a
                    // composition party.
                    if ((sales && ((localSales && tax_rate != 0) ||
                        (InterState && gstCategory == AbPartyGSTCategory.Composition))) && isBuyerGstRegistered)
                    {
                        AddInGSTR1("B2B Invoice", AbMenuMaster.Report_GST_R1_Summary_B2B, ref dicGSTR1Block[voucher_id].B2BInv, ds.Tables[0], dr, lstAmountCol);
                    }
                    else if (sales && !InvoiceFurnishingFacility && localSales && !isBuyerGstRegistered && tax_rate != 0 && !IntraState && taxable_total > FABReportService.GetB2CLarge(ToDate))
                    {
                        // B2C Large needs an unregistered, taxed local-group sale whose party
                        // state differs from the location state and whose taxable_total exceeds
                        // the threshold for ToDate. At or below the threshold, or within the same
                        // state, the row falls to B2C Small.
                        AddInGSTR1("B2C Large", AbMenuMaster.Report_GST_R1_Summary_B2CL, ref dicGSTR1Block[voucher_id].B2CLarge, ds.Tables[0], dr, lstAmountCol);
                    }
                    else if ((sales || creditDebitNote) && localSales && !InvoiceFurnishingFacility && !isBuyerGstRegistered && tax_rate != 0 &&
                        (IntraState || taxable_total <= FABReportService.GetB2CLarge(ToDate)))
                    {
                        // Notes join sales here, so unregistered taxed notes merge into the same
                        // B2C Small row and AddInGSTR1 gives each its sign.
                        AddInGSTR1("B2C Small", AbMenuMaster.Report_GST_R1_Summary_B2CS, ref dicGSTR1Block[voucher_id].B2CSmall, ds.Tables[0], dr, lstAmountCol);
                    }
                    else if ((sales || creditDebitNote) && !InvoiceFurnishingFacility && ((localSales && tax_rate == 0) || gstType == AbSalesGSTType.NilRated))
                    {
                        // Nil Rated takes untaxed local-group rows and any NilRated-type row,
                        // whether sale or note, when the facility is off.
                        AddInGSTR1("Nil Rated Supply", AbMenuMaster.Report_GST_R1_Summary_NillRated, ref dicGSTR1Block[voucher_id].NillRated, ds.Tables[0], dr, lstAmountCol);
                    }
                    else if (sales && InterState && !InvoiceFurnishingFacility && gstCategory != AbPartyGSTCategory.Composition)
                    {
                        // Inter-state sales to non-composition parties go to Export; inter-state
                        // composition sales reach B2B only when the buyer is registered.
                        AddInGSTR1("Export", AbMenuMaster.Report_GST_R1_Summary_Export, ref dicGSTR1Block[voucher_id].Export, ds.Tables[0], dr, lstAmountCol);
                    }
                    else if (creditDebitNote && tax_rate != 0 && isBuyerGstRegistered)
                    {
                        double bill_total_amount = ABConvert.ToDouble(dr["taxable"]);

                        AddInGSTR1("Credit/Debit Note", AbMenuMaster.Report_GST_R1_Summary_CrDrR, ref dicGSTR1Block[voucher_id].CrDrNote, ds.Tables[0], dr, lstAmountCol);
                    }
                    else if (creditDebitNote &&
                        (!isBuyerGstRegistered || InterState || (localSales && bill_amount > FABReportService.GetB2CLarge(ToDate) && !IntraState)))
                    {
                        // This test uses bill_amount, unlike the B2C branches, which use
                        // taxable_total.
                        AddInGSTR1("Credit/Debit Note Unregister", AbMenuMaster.Report_GST_R1_Summary_CrDrUnR, ref dicGSTR1Block[voucher_id].CrDrNoteUnReg, ds.Tables[0], dr, lstAmountCol);
                    }
                    else
                    {
                        // The fallback shares the CrDrNoteUnReg slot. If both kinds occur for one
                        // voucher they merge into one row, whose Type is the title of whichever
                        // came first.
                        AddInGSTR1("Undefined", AbMenuMaster.Report_GST_R1_Summary_CrDrUnR, ref dicGSTR1Block[voucher_id].CrDrNoteUnReg, ds.Tables[0], dr, lstAmountCol);
                    }
                }
                else if (ztype == AbMenuMaster.Report_GST_R1_Advance_Summary.GetHashCode() && !InvoiceFurnishingFacility)
                {
                    // Advance rows are copied whole into a detached row. A later row with the same
                    // voucher and zoom type replaces it, so only the last survives. The ItemArray
                    // copy fits because the snapshot has the cleared table's columns.
                    dicGSTR1Block[voucher_id].TaxLiaAdv = ds.Tables[0].NewRow();
                    dicGSTR1Block[voucher_id].TaxLiaAdv.ItemArray = dr.ItemArray;
                }
                else if (ztype == AbMenuMaster.Report_GST_R1_HSN_Adjustment.GetHashCode() && !InvoiceFurnishingFacility)
                {
                    // Same replace-on-repeat rule as the advance row: the last adjustment row of a
                    // voucher wins.
                    dicGSTR1Block[voucher_id].AdvAdj = ds.Tables[0].NewRow();
                    dicGSTR1Block[voucher_id].AdvAdj.ItemArray = dr.ItemArray;
                }
                else if (ztype == AbMenuMaster.Report_GST_R1_HSN_Summery.GetHashCode() && !InvoiceFurnishingFacility)
                {
                    // The HSN summary row is kept per voucher, last one wins, and is written after
                    // Total.
                    dicGSTR1Block[voucher_id].HSNSumm = ds.Tables[0].NewRow();
                    dicGSTR1Block[voucher_id].HSNSumm.ItemArray = dr.ItemArray;
                }
                else if (ztype == AbMenuMaster.Report_GST_R1_Summary_Summary.GetHashCode() && !InvoiceFurnishingFacility)
                {
                    dicGSTR1Block[voucher_id].DocSumm = ds.Tables[0].NewRow();
                    dicGSTR1Block[voucher_id].DocSumm.ItemArray = dr.ItemArray;
                }
            }

            // Vouchers are written in the dictionary's enumeration order. Each voucher's sections
            // follow the fixed order below, then Total, HSN and document summary.
            foreach (var item in dicGSTR1Block.Keys)
            {
                bool addNew = false;
                GSTR1Block block = dicGSTR1Block[item];

                if (block.B2BInv != null)
                {
                    ds.Tables[0].Rows.Add(block.B2BInv);
                    addNew = true;
                }

                if (block.B2CLarge != null)
                {
                    ds.Tables[0].Rows.Add(block.B2CLarge);
                    addNew = true;
                }

                if (block.B2CSmall != null)
                {
                    ds.Tables[0].Rows.Add(block.B2CSmall);
                    addNew = true;
                }

                if (block.NillRated != null)
                {
                    ds.Tables[0].Rows.Add(block.NillRated);
                    addNew = true;
                }

                if (block.Export != null)
                {
                    ds.Tables[0].Rows.Add(block.Export);
                    addNew = true;
                }

                if (block.CrDrNote != null)
                {
                    ds.Tables[0].Rows.Add(block.CrDrNote);
                    addNew = true;
                }

                if (block.CrDrNoteUnReg != null)
                {
                    ds.Tables[0].Rows.Add(block.CrDrNoteUnReg);
                    addNew = true;
                }

                if (block.TaxLiaAdv != null)
                {
                    ds.Tables[0].Rows.Add(block.TaxLiaAdv);
                    addNew = true;
                }

                if (block.AdvAdj != null)
                {
                    ds.Tables[0].Rows.Add(block.AdvAdj);
                    addNew = true;
                }

                // A Total row is created only when some section or advance row was written. Its
                // gst_no holds the voucher id, and ZoomType 0 marks it as having no drill-down.
                if (addNew)
                {
                    block.Total = ds.Tables[0].NewRow();
                    block.Total["voucher_id"] = item;
                    block.Total["gst_no"] = item;
                    block.Total["Type"] = "Total";
                    block.Total["ZoomType"] = 0;
                }

                // Adds the five sale sections and subtracts the two note sections. TaxLiaAdv and
                // AdvAdj can trigger a Total row but are not summed. For example, B2BInv taxable
                // 1000 and CrDrNote taxable 200 give Total taxable 800. When no Total exists, the
                // sum is computed and discarded.
                foreach (string cnm in lstAmountCol)
                {
                    double amt = 0;

                    if (block.B2BInv != null)
                    {
                        amt += ABConvert.ToDouble(block.B2BInv[cnm]);
                    }

                    if (block.B2CLarge != null)
                    {
                        amt += ABConvert.ToDouble(block.B2CLarge[cnm]);
                    }

                    if (block.B2CSmall != null)
                    {
                        amt += ABConvert.ToDouble(block.B2CSmall[cnm]);
                    }

                    if (block.NillRated != null)
                    {
                        amt += ABConvert.ToDouble(block.NillRated[cnm]);
                    }

                    if (block.Export != null)
                    {
                        amt += ABConvert.ToDouble(block.Export[cnm]);
                    }

                    if (block.CrDrNote != null)
                    {
                        amt -= ABConvert.ToDouble(block.CrDrNote[cnm]);
                    }

                    if (block.CrDrNoteUnReg != null)
                    {
                        amt -= ABConvert.ToDouble(block.CrDrNoteUnReg[cnm]);
                    }

                    if (block.Total != null)
                    {
                        block.Total[cnm] = amt;
                    }
                }

                if (block.Total != null)
                {
                    ds.Tables[0].Rows.Add(block.Total);
                }

                // HSN and document summary rows follow the Total; they neither add to it nor
                // create one.
                if (block.HSNSumm != null)
                {
                    ds.Tables[0].Rows.Add(block.HSNSumm);
                }

                if (block.DocSumm != null)
                {
                    ds.Tables[0].Rows.Add(block.DocSumm);
                }
            }

        }

        /// <summary>
        /// Merges one source row into the section row held in the caller's block slot. The ref
        /// parameter lets it create that row on first use and store it back, so later rows of the
        /// same voucher accumulate there. The row comes from NewTable.NewRow but is not added;
        /// UpdateGSTR1 adds it. Title and ZoomType are set only at creation, so later calls with
        /// another title don't change them.
        /// </summary>
        private static void AddInGSTR1(string Title, AbMenuMaster ZoomType, ref DataRow dicRow, DataTable NewTable, DataRow dr, List<string> lstAmountCol)
        {
            if (dicRow == null)
            {
                dicRow = NewTable.NewRow();

                dicRow["voucher_id"] = dr["voucher_id"];
                dicRow["gst_no"] = dr["gst_no"];
                dicRow["Type"] = Title;
                dicRow["ZoomType"] = ZoomType.GetHashCode();
            }

            foreach (string cnm in lstAmountCol)
            {
                // In note categories, Sales_Bill and the debit notes (by name, as DataAccess.DebitNotes)
                // are added and the other voucher types are subtracted.
                if (ZoomType == AbMenuMaster.Report_GST_R1_Summary_CrDrR ||
                    ZoomType == AbMenuMaster.Report_GST_R1_Summary_CrDrUnR)
                {
                    if ((ABConvert.ToInt32(dr["VType"]) == AbMenuMaster.Sales_Bill.GetHashCode()) ||
                        DataAccess.NameHas((AbMenuMaster)ABConvert.ToInt32(dr["VType"]), "debit"))
                    {
                        dicRow[cnm] = ABConvert.ToDouble(dicRow[cnm]) + ABConvert.ToDouble(dr[cnm]);
                    }
                    else
                    {
                        dicRow[cnm] = ABConvert.ToDouble(dicRow[cnm]) - ABConvert.ToDouble(dr[cnm]);
                    }
                }
                else if (ZoomType == AbMenuMaster.Report_GST_R1_Summary_B2CS ||
                    ZoomType == AbMenuMaster.Report_GST_R1_Summary_NillRated)
                {
                    // In B2C Small and Nil Rated the signs run opposite to the note sections:
                    // Sales_Bill and debit-named rows subtract, and all other rows, including
                    // plain sales and returns, add. For example, a sale row with taxable 500
                    // followed by a Sales_Bill row with 100 leaves 400.
                    if ((ABConvert.ToInt32(dr["VType"]) == AbMenuMaster.Sales_Bill.GetHashCode()) ||
                        DataAccess.NameHas((AbMenuMaster)ABConvert.ToInt32(dr["VType"]), "debit"))
                    {
                        dicRow[cnm] = ABConvert.ToDouble(dicRow[cnm]) - ABConvert.ToDouble(dr[cnm]);
                    }
                    else
                    {
                        dicRow[cnm] = ABConvert.ToDouble(dicRow[cnm]) + ABConvert.ToDouble(dr[cnm]);
                    }
                }
                else
                {
                    // Every other section adds each row's amounts unchanged, regardless of voucher
                    // type.
                    dicRow[cnm] = ABConvert.ToDouble(dicRow[cnm]) + ABConvert.ToDouble(dr[cnm]);
                }
            }
        }
    }
}
