/*
 * Reshapes report datasets in place for two reports: the GSTR-3B grid and the cash flow statement.
 * The GSTR-3B method reads one summary row from the first table and per-state rows from the
 * second. It writes a fixed sequence of titled rows for sections 3.1, 3.2, 4 and 5 into a new
 * table, then replaces every table in the dataset with that one. The cash flow method keeps its
 * table's rows as they are and appends a closing row that nets debits against credits. When its
 * check finds no input rows, each method returns without changing the dataset, so the caller sees
 * either the reshaped result or the original data.
 */
using System;
using System.Data;
using ABGeneral;

namespace ABServer{
    static partial class FABReportModifyDataset{
        #region GSTR3BGrid
        /// <summary>
        /// Builds the GSTR-3B grid from ds. The dataset must hold at least two tables: table 0,
        /// whose first row carries the summed section columns (_31A_Taxable, _4A1_IGST and so on,
        /// plus gst_no), and table 1, with one row per nature and state for section 3.2. Rows are
        /// appended in display order, so moving a block changes the order of the grid. Title groups
        /// each row by section and Description names its line within that section.
        /// </summary>
        private static void ModifyDataset_GSTR3BGrid(DataSet ds){
            // RowType, ZoomType and voucher_id are added by name only, so they become string
            // columns, and the integer codes written into them later are stored as text.
            DataTable dtReturn = new DataTable();
            dtReturn.Columns.Add("RowType");
            dtReturn.Columns.Add("ZoomType");
            dtReturn.Columns.Add("voucher_id");
            dtReturn.Columns.Add(new DataColumn("Title", typeof(System.String)));
            dtReturn.Columns.Add(new DataColumn("Description", typeof(System.String)));
            dtReturn.Columns.Add(new DataColumn("PlaceOfSupply", typeof(System.String)));
            // The five amount columns are typed as double but can also hold DBNull, which the
            // group header rows use to leave their cells blank.
            dtReturn.Columns.Add(new DataColumn("Taxable", typeof(System.Double)));
            dtReturn.Columns.Add(new DataColumn("IGST", typeof(System.Double)));
            dtReturn.Columns.Add(new DataColumn("CGST", typeof(System.Double)));
            dtReturn.Columns.Add(new DataColumn("SGST", typeof(System.Double)));
            dtReturn.Columns.Add(new DataColumn("CESS", typeof(System.Double)));
            dtReturn.Columns.Add(new DataColumn("Remark", typeof(System.String)));
            // This check runs after the columns are built but before anything is written to ds. An
            // empty first table therefore leaves the dataset exactly as it came in, and dtReturn
            // is discarded.
            if(ds.Tables[0].Rows.Count <= 0) return;
            //Part Of 3.1
            DataRow rw = ds.Tables[0].Rows[0];
            // These remark strings are shown beside rows and spell out which voucher kinds and GST
            // types make up a figure; they are plain text and filter nothing here.
            string _SalesVoucherRemark = "[Sales Voucher(Sales Invoice, POS Invoice, Inv Against JobCard, Jobwork Inward Inv, Sales Return, Sales DN, Sales CN)]";
            string _PurchaseVoucherRemark = "[Purchase Voucher(Pur Bill, Jobwork Outward Inv, Exp Journal, Pur Return, Pur DN, Pur CN)]";
            // The same 3.1 title goes into Title on all five 3.1 rows, which is what keeps them
            // together as one section in the grid.
            string _3_1_Title = "3.1 Details of outward supplies and inward supplies liable to reverse charge";
            // One DataRow variable is reused throughout: each block calls NewRow, fills the row
            // and adds it before the next NewRow, so a row not added before drReturn is reassigned
            // is lost.
            DataRow drReturn = dtReturn.NewRow();
            drReturn["Title"] = _3_1_Title;
            // ZoomType holds the integer code of the menu entry to open when a row is drilled
            // into, and voucher_id carries gst_no as the key for that drill-down.
            drReturn["ZoomType"] = AbMenuMaster.SalesInvoice.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]);
            drReturn["Description"] = "(a) Outward taxable supplies (other than zero rated, nil rated and exempted)";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_31A_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_31A_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_31A_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_31A_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_31A_Cess"]);
            // Parts of a remark are joined with Environment.NewLine, so each bracketed condition
            // shows on its own line.
            drReturn["Remark"] = _SalesVoucherRemark+ Environment.NewLine + "[GST Type is Tax Invoice, Branch Transfer or ECommerce Supply]" + Environment.NewLine + "[Tax Rate not equal to zero]";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _3_1_Title;
            // The zero-rated row and the nil-rated row below use different menu codes from row
            // (a), so each of the three opens its own view on zoom.
            drReturn["ZoomType"] = AbMenuMaster.SaleCN.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]);
            drReturn["Description"] = "(b) Outward taxable supplies (zero rated)";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_31B_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_31B_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_31B_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_31B_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_31B_Cess"]);
            drReturn["Remark"] = _SalesVoucherRemark + Environment.NewLine + "[GST Type is Export Bonded or Export Non Bonded]";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _3_1_Title;
            drReturn["ZoomType"] = AbMenuMaster.SaleDN.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]);
            drReturn["Description"] = "(c) Other Outward supplies (Nil rated, exempted)";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_31C_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_31C_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_31C_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_31C_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_31C_Cess"]);
            drReturn["Remark"] = _SalesVoucherRemark + Environment.NewLine + "[GST Type is Bill of Supply   or   GST Type is Tax Invoice, Branch Transfer or ECommerce Supply with Tax Rate is zero]";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            // Rows (d) and (e) set no ZoomType or voucher_id, so both stay DBNull and these rows
            // have no drill-down target.
            drReturn["Title"] = _3_1_Title;
            drReturn["Description"] = "(d) Inward Supplies (liable to reverse charge)";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_31D_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_31D_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_31D_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_31D_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_31D_Cess"]);
            drReturn["Remark"] = _PurchaseVoucherRemark + Environment.NewLine + "[GST Type is Reverse Charge]" + Environment.NewLine + "[Tax Rate not equal to zero]";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _3_1_Title;
            drReturn["Description"] = "(e) Non GST Outward Supplies";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_31E_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_31E_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_31E_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_31E_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_31E_Cess"]);
            drReturn["Remark"] = "";
            dtReturn.Rows.Add(drReturn);
            //Part of 3.2
            string _3_2_Title = "3.2 Of the supplies shown in 3.1 (a) above, details of inter-state supplies made to unregistered persons, composition taxable persons and UIN holders.";
            // Section 3.2 comes from table 1, one row per nature and state. Reading Tables[1]
            // requires a second table in the dataset even when only section 3.1 has data.
            if (ds.Tables[1].Rows.Count > 0) {
                foreach (DataRow rw1 in ds.Tables[1].Rows) {
                    // Rows with a zero or negative taxable value are skipped. If table 1 has rows
                    // but all of them are skipped, no 3.2 row is added at all, unlike the
                    // empty-table branch below, which adds a zero placeholder.
                    if (ABConvert.ToDouble(rw1["taxable"]) <= 0)
                        continue;
                    drReturn = dtReturn.NewRow();
                    drReturn["Title"] = _3_2_Title;
                    drReturn["Description"] = ABConvert.ToString(rw1["nature"]);
                    drReturn["PlaceOfSupply"] = ABConvert.ToString(rw1["state_name"]);
                    drReturn["Taxable"] = ABConvert.ToDouble(rw1["taxable"]);
                    // The whole tax amount goes into IGST, while CGST, SGST and CESS are set to
                    // zero for every 3.2 row.
                    drReturn["IGST"] = ABConvert.ToDouble(rw1["tax_amount"]);
                    drReturn["CGST"] = 0;
                    drReturn["SGST"] = 0;
                    drReturn["CESS"] = 0;
                    drReturn["Remark"] = "";
                    dtReturn.Rows.Add(drReturn);
                }
            } else {
                // The placeholder keeps the 3.2 title visible in the grid with zero amounts; its
                // Remark is never set and stays DBNull.
                drReturn = dtReturn.NewRow();
                drReturn["Title"] = _3_2_Title;
                drReturn["Description"] = "";
                drReturn["PlaceOfSupply"] = "";
                drReturn["Taxable"] = 0;
                drReturn["IGST"] = 0;
                drReturn["CGST"] = 0;
                drReturn["SGST"] = 0;
                drReturn["CESS"] = 0;
                dtReturn.Rows.Add(drReturn);
            }
            //Part Of 4
            string _4_Title = "4. Eligible ITC";
            drReturn = dtReturn.NewRow();
            // Group rows carry the Group row-type code and DBNull amounts, so they act as
            // sub-headings inside section 4; data rows leave RowType as DBNull.
            drReturn["RowType"] = AbReportRowType.Group.GetHashCode();
            drReturn["Title"] = _4_Title;
            drReturn["Description"] = "(A) ITC Available (whether in full or part)";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = System.DBNull.Value;
            drReturn["IGST"] = System.DBNull.Value;
            drReturn["CGST"] = System.DBNull.Value;
            drReturn["SGST"] = System.DBNull.Value;
            drReturn["CESS"] = System.DBNull.Value;
            drReturn["Remark"] = "";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            // For section 4 rows, the drill-down key is gst_no, a pipe, then the integer code of
            // the ITC category. For example, a gst_no G with category code 2 gives "G|2", so one
            // ITC view can open filtered to a single category.
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._ImportsofGoods.GetHashCode();
            drReturn["Description"] = "      (1) Import of Goods";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_4A1_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_4A1_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_4A1_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_4A1_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_4A1_Cess"]);
            drReturn["Remark"] = _PurchaseVoucherRemark + Environment.NewLine + "[GST Type is Import]" + Environment.NewLine + "[Item Mode is Inventory and Type not equal to Service]";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._ImportsofService.GetHashCode();
            drReturn["Description"] = "      (2) Import of services";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_4A2_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_4A2_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_4A2_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_4A2_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_4A2_Cess"]);
            drReturn["Remark"] = _PurchaseVoucherRemark + Environment.NewLine + "[GST Type is Import]" + Environment.NewLine + "[Item Type is Service]";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._InwardSupplyliableReverseCharge.GetHashCode();
            drReturn["Description"] = "      (3) Inward Supplies liable to reverse charge (other than 1 & 2 above)";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_4A3_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_4A3_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_4A3_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_4A3_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_4A3_Cess"]);
            drReturn["Remark"] = _PurchaseVoucherRemark + Environment.NewLine + "[GST Type is Reverse Charge]" + Environment.NewLine + "[Tax Rate is not equal to zero]" + Environment.NewLine + "[Item GST Input Not Applicable is off]";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._InwardSuppliesfromISD.GetHashCode();
            drReturn["Description"] = "      (4) Inward Supplies from ISD ";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_4A4_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_4A4_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_4A4_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_4A4_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_4A4_Cess"]);
            drReturn["Remark"] = "";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._AllOtherITC.GetHashCode();
            drReturn["Description"] = "      (5) All Other ITC";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_4A5_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_4A5_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_4A5_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_4A5_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_4A5_Cess"]);
            // Row (5) spells out a shorter voucher list than _PurchaseVoucherRemark, leaving out
            // Pur Return and Pur DN.
            drReturn["Remark"] = "[Purchase Voucher(Pur Bill, Jobwork Outward Inv, Exp Journal, Pur CN)]" + Environment.NewLine + "[GST Type is Tax Invoice or Branch Transfer]" + Environment.NewLine + "[Item GST Input Not Applicable is off]";
            dtReturn.Rows.Add(drReturn);

            // _4_B_Title is used only as the Description of the (B) header. The row's Title stays
            // the section 4 title, so it groups with the rest of section 4.
            string _4_B_Title = "(B) ITC Reversed";
            drReturn = dtReturn.NewRow();
            drReturn["RowType"] = AbReportRowType.Group.GetHashCode();
            drReturn["Title"] = _4_Title;
            drReturn["Description"] = _4_B_Title;
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = System.DBNull.Value;
            drReturn["IGST"] = System.DBNull.Value;
            drReturn["CGST"] = System.DBNull.Value;
            drReturn["SGST"] = System.DBNull.Value;
            drReturn["CESS"] = System.DBNull.Value;
            drReturn["Remark"] = "";
            dtReturn.Rows.Add(drReturn);
            // Rows (B)(1) and (B)(2) differ only in the reversal-reason condition in their
            // remarks, their summary columns and the category code in voucher_id.
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._AsPerRules42_43.GetHashCode();
            drReturn["Description"] = "      (1) As per rules 42 & 43of CGST Rules";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_4B1_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_4B1_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_4B1_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_4B1_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_4B1_Cess"]);
            drReturn["Remark"] = "[Total Input IGST for the Period]" + Environment.NewLine + "[Reversal Reason in 7C, 7D]";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._Others.GetHashCode();
            drReturn["Description"] = "      (2) Others";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_4B2_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_4B2_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_4B2_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_4B2_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_4B2_Cess"]);
            drReturn["Remark"] = "[Total Input IGST for the Period]" + Environment.NewLine + "[Reversal Reason not equal to 7C or 7D]";
            dtReturn.Rows.Add(drReturn);
            // Row (C) is marked as a group row, yet unlike the other group rows it carries amounts
            // and a drill-down key.
            drReturn = dtReturn.NewRow();
            drReturn["RowType"] = AbReportRowType.Group.GetHashCode();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._NetITCAvailable.GetHashCode();
            drReturn["Description"] = "(C) Net ITC  Available (A)-(B)";
            drReturn["PlaceOfSupply"] = "";
            // Each net figure is the _4C column of the summary row minus the matching _4B2 column.
            // For example, a _4C_IGST of 1000 and a _4B2_IGST of 150 give 850.
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_4C_Taxable"]) - ABConvert.ToDouble(rw["_4B2_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_4C_IGST"]) - ABConvert.ToDouble(rw["_4B2_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_4C_CGST"]) - ABConvert.ToDouble(rw["_4B2_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_4C_SGST"]) - ABConvert.ToDouble(rw["_4B2_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_4C_Cess"]) - ABConvert.ToDouble(rw["_4B2_Cess"]);
            drReturn["Remark"] = _PurchaseVoucherRemark + Environment.NewLine + "[GST Type is Import   or   GST Type is Tax Invoice or Reverse charge  with Item GST Input Not Applicable is off]" + Environment.NewLine;
            dtReturn.Rows.Add(drReturn);
            // Row (D) is a group header with blank amounts but still carries the _Ineligible
            // drill-down key.
            drReturn = dtReturn.NewRow();
            drReturn["RowType"] = AbReportRowType.Group.GetHashCode();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._Ineligible.GetHashCode();
            drReturn["Description"] = "(D) Ineligible ITC";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = System.DBNull.Value;
            drReturn["IGST"] = System.DBNull.Value;
            drReturn["CGST"] = System.DBNull.Value;
            drReturn["SGST"] = System.DBNull.Value;
            drReturn["CESS"] = System.DBNull.Value;
            drReturn["Remark"] = "";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._asperSection17_5.GetHashCode();
            drReturn["Description"] = "      (1) As per section 17(5)";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_4D1_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_4D1_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_4D1_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_4D1_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_4D1_Cess"]);
            drReturn["Remark"] = "";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _4_Title;
            drReturn["ZoomType"] = AbMenuMaster.GstReport3BITC.GetHashCode();
            // Row (D)(2) reuses the _Ineligible code of the (D) header, so zooming on either row
            // opens the same category.
            drReturn["voucher_id"] = ABConvert.ToString(rw["gst_no"]) + "|" + ABGstr3BITC._Ineligible.GetHashCode();
            drReturn["Description"] = "      (2) Others";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_4D2_Taxable"]);
            drReturn["IGST"] = ABConvert.ToDouble(rw["_4D2_IGST"]);
            drReturn["CGST"] = ABConvert.ToDouble(rw["_4D2_CGST"]);
            drReturn["SGST"] = ABConvert.ToDouble(rw["_4D2_SGST"]);
            drReturn["CESS"] = ABConvert.ToDouble(rw["_4D2_Cess"]);
            drReturn["Remark"] = _PurchaseVoucherRemark + Environment.NewLine + "[GST Type is Tax Invoice or Reverse Charge]" + Environment.NewLine + "[Item GST Input Not Applicable is On]";
            dtReturn.Rows.Add(drReturn);
            //Part of 5
            string _5_Title = "5. Values of exempt, nil-rated and non-GST inward supplies";
            // Section 5 has two group headers, each followed by an inter-state row and an
            // intra-state row. Only the taxable value is filled, and the four tax columns are set
            // to zero.
            drReturn = dtReturn.NewRow();
            drReturn["RowType"] = AbReportRowType.Group.GetHashCode();
            drReturn["Title"] = _5_Title;
            drReturn["Description"] = "From a supplier under composition scheme, Exempt and NIL rated supply";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = System.DBNull.Value;
            drReturn["IGST"] = System.DBNull.Value;
            drReturn["CGST"] = System.DBNull.Value;
            drReturn["SGST"] = System.DBNull.Value;
            drReturn["CESS"] = System.DBNull.Value;
            drReturn["Remark"] = "";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _5_Title;
            drReturn["Description"] = "      Inter-State Supplies";
            drReturn["PlaceOfSupply"] = "";
            // The remarks describe the _5A columns as the composition, exempt and nil-rated
            // totals; each _5A and _5B pair is split by whether the state differs.
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_5A_InterState"]);
            drReturn["IGST"] = 0;
            drReturn["CGST"] = 0;
            drReturn["SGST"] = 0;
            drReturn["CESS"] = 0;
            drReturn["Remark"] = _PurchaseVoucherRemark + Environment.NewLine + "[State is different]" + Environment.NewLine + "[GST Type is Bill of supply Compounding, Exempted or Nil Rated    or   GST Type is Tax Invoice or Reverse Charge with Tax Rate Zero]";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _5_Title;
            drReturn["Description"] = "      Intra-State Supplies";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_5A_IntraState"]);
            drReturn["IGST"] = 0;
            drReturn["CGST"] = 0;
            drReturn["SGST"] = 0;
            drReturn["CESS"] = 0;
            drReturn["Remark"] = _PurchaseVoucherRemark + Environment.NewLine + "[State is same]" + Environment.NewLine + "[GST Type is Bill of supply Compounding, Exempted or Nil Rated    or   GST Type is Tax Invoice or Reverse Charge with Tax Rate Zero]";
            dtReturn.Rows.Add(drReturn);
            // This second header opens the non-GST block, whose two rows read the _5B columns.
            drReturn = dtReturn.NewRow();
            drReturn["RowType"] = AbReportRowType.Group.GetHashCode();
            drReturn["Title"] = _5_Title;
            drReturn["Description"] = "Non GST Supply";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = System.DBNull.Value;
            drReturn["IGST"] = System.DBNull.Value;
            drReturn["CGST"] = System.DBNull.Value;
            drReturn["SGST"] = System.DBNull.Value;
            drReturn["CESS"] = System.DBNull.Value;
            drReturn["Remark"] = "";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _5_Title;
            drReturn["Description"] = "      Inter-State Supplies";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_5B_InterState"]);
            drReturn["IGST"] = 0;
            drReturn["CGST"] = 0;
            drReturn["SGST"] = 0;
            drReturn["CESS"] = 0;
            drReturn["Remark"] = _PurchaseVoucherRemark + Environment.NewLine + "[State is different]" + Environment.NewLine + "[GST Type is Bill of supply Non GST]";
            dtReturn.Rows.Add(drReturn);
            drReturn = dtReturn.NewRow();
            drReturn["Title"] = _5_Title;
            drReturn["Description"] = "      Intra-State Supplies";
            drReturn["PlaceOfSupply"] = "";
            drReturn["Taxable"] = ABConvert.ToDouble(rw["_5B_IntraState"]);
            drReturn["IGST"] = 0;
            drReturn["CGST"] = 0;
            drReturn["SGST"] = 0;
            drReturn["CESS"] = 0;
            drReturn["Remark"] = _PurchaseVoucherRemark + Environment.NewLine + "[State is same]" + Environment.NewLine + "[GST Type is Bill of supply Non GST]";
            dtReturn.Rows.Add(drReturn);
            // Clearing the tables discards both source tables. After this call ds holds only the
            // grid table, so callers must not expect the summary or state tables.
            ds.Tables.Clear();
            ds.Tables.Add(dtReturn);
        }
        #endregion

        #region CashFlowStatement
        /// <summary>
        /// Appends a closing row to table 0 whose side code and amount are chosen so that all rows,
        /// closing row included, net to zero under the summing rule below.
        /// </summary>
        internal static void ModifyDataset_CashFlowStatement(DataSet ds) {
            if (ABConvert.IsEmptyDataSet(ds))
                return;
            // Running net of the table: a debit_credit of 0 adds the amount and any other value
            // subtracts it, so a positive result means the rows coded 0 outweigh the rest.
            Double Amount = 0.0;
            foreach (DataRow rw in ds.Tables[0].Rows) {
                if(ABConvert.ToInt32(rw["debit_credit"]) == 0) {
                    //Debit
                    Amount = Amount + ABConvert.ToDouble(rw["amount"]);
                } else {
                    //Credit
                    Amount = Amount - ABConvert.ToDouble(rw["amount"]);
                }
            }
            // NewRow uses the schema of table 0, so the table must already have name, code,
            // ZoomType, debit_credit and amount columns.
            DataRow rwClosing = ds.Tables[0].NewRow();
            rwClosing["name"] = "Closing";
            rwClosing["code"] = "";
            rwClosing["ZoomType"] = 0;
            // The closing row takes the side opposite the net. For example, rows coded 0 totalling
            // 500 and rows coded 1 totalling 800 give -300, so the closing row gets debit_credit 0
            // and amount 300, and summing again gives 0. A net of exactly 0 takes the else branch
            // and gives debit_credit 1 with amount 0.
            if (Amount < 0) {
                //Credit
                rwClosing["debit_credit"] = 0;
                rwClosing["amount"] = (Amount * -1);
            } else {
                //Debit
                rwClosing["debit_credit"] = 1;
                rwClosing["amount"] = Amount;
            }
            //For Adding Closing Amount at the End
            ds.Tables[0].Rows.Add(rwClosing);
        }
        #endregion
    }
}
