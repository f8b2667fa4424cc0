/*
 * Builds the rows for barcode label printing and, when a print format is given, renders them to a
 * PDF. GetBarcodePrintData turns the requested ids or values into one quoted list. It picks a
 * single SQL query by voucher type and barcode type and runs it through FABDataService.GetMisc,
 * followed by a company details query. The matched rows are copied into a fresh table once per
 * requested label, in request order, and returned as JSON with a written schema. If format_id is a
 * valid GUID, the layout found by GetPrintFormatDetailNew is loaded into an XtraReport, bound to
 * the whole DataSet and exported to a PDF whose bytes go back in DocumentFile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RestSharp;
using Newtonsoft.Json;
using System.Reflection;
using System.IO;
using System.Data.SqlClient;
using ABGeneral;
using DevExpress.XtraReports.UI;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Serialization;

namespace ABServer
{
    internal static partial class FABUtilityService
    {
        /// <summary>
        /// apiData supplies enterprise_id and company_id, which scope every query this method runs.
        /// info supplies voucher_type, barcode_type, either the fix_detail or the detail list,
        /// per-entry copy counts and an optional format_id. The return codes used are INVALIDINPUT,
        /// ERROR, FILESIZEEXCEEDED and OK, or whatever code GetPrintFormatDetailNew reports.
        /// info.format_id can be overwritten from the format lookup, so the caller's input object
        /// may differ after the call.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject GetBarcodePrintData(APIExtendedData apiData, AbGetBarcodePrintDataInput info)
        {
            // A null request is rejected before any query is built.
            if (info == null)
            {
                // This return happens before the try block starts, so a missing request is not
                // logged. The message names the info argument, which lets a caller tell it apart
                // from the empty-list case further down.
                return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : info");
            }

            // The result stays ERROR until a success path sets OK.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ERROR, "Error");


            // Everything from here on runs inside this try: building the id list, running both
            // queries, copying rows, loading the layout and exporting the PDF. An exception at any
            // of these steps skips all remaining work, including PDF output, and ends in the catch
            // at the bottom of the method.
            try
            {
                // ds is null until one of the query branches assigns it. If voucher_type is not
                // the multi-level one and barcode_type matches none of the five tested values, no
                // branch runs. In that case ds stays null, the first ds.Tables access throws, and
                // the outer catch returns ERROR.
                DataSet ds = null;
                // error is filled through the out parameter of each GetMisc call. The company
                // query reuses the same variable, so the label query's error has to be checked
                // before the company query runs. Otherwise its message would be overwritten and
                // the label query failure would go unnoticed.
                string error = string.Empty;
                // This one list is shared by every query branch below. Some branches paste it into
                // two in (...) clauses, because they test the same values against two columns. The
                // string is rebuilt from scratch on each call and never trimmed beyond the final
                // comma.
                string detailIds = "";

                // Fixed barcode prints read info.fix_detail and ignore info.detail, while every
                // other voucher type reads info.detail and ignores fix_detail. The same
                // voucher_type test is repeated when the WHERE clauses are built and again when
                // rows are copied out, so all three places must agree. A null list on the chosen
                // side throws inside the loop and ends in the outer catch.
                if (info.voucher_type == AbMenuMaster.FIX_BARCODE_PRINT)
                {
                    // Example: the values 12'A and B7 give the list '12''A','B7', at this point.
                    // Duplicate values are kept, so the in list may repeat a literal. SQL ignores
                    // that repeat, but the copy loop later still prints each entry on its own.
                    foreach (FixBarcodeInfo d in info.fix_detail)
                    {
                        // Each value is quoted and any embedded quote is doubled, so the value
                        // stays one SQL string literal. Every entry gets a trailing comma; for
                        // values A and B the list becomes 'A','B', before the last comma is cut.
                        detailIds = detailIds + "'" + ABConvert.ToString(d.value).Replace("'", "''") + "',";
                    }
                }
                else
                {
                    // Only d.id is read here. The same entries are walked again later, where d.nos
                    // sets the number of copies and d.barcode_description fills the added column.
                    foreach (AbGetBarcodePrintDataInputDetail d in info.detail)
                    {
                        // For ordinary vouchers the list holds detail ids. For fixed barcode
                        // prints it holds the printed values, such as codes, serials, tags,
                        // barcodes or batch numbers, which each branch matches against its own
                        // column.
                        detailIds = detailIds + "'" + ABConvert.ToString(d.id).Replace("'", "''") + "',";
                    }
                }
                // Each entry always adds two quotes and a comma, so the length is zero only when
                // the chosen list had no entries at all. Entries whose value converts to an empty
                // string still pass this check and add '' to the list.
                if (detailIds.Length == 0)
                {
                    // This return happens inside the try, before any query runs. ret and its ERROR
                    // default are discarded, and this new object carries the INVALIDINPUT code.
                    return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : detail");
                }
                // Cuts the final comma so the list can sit inside "in (...)". For 'A','B', the
                // result is 'A','B'.
                detailIds = detailIds.Remove(detailIds.Length - 1);

                // The tr_batch and et_batch field lists use identical aliases, so a print format
                // reads batch data the same way whichever table supplied it.
                string batch_fields_ext = " tr_batch.batch_no, tr_batch.manufacturing_date as mfg_date, tr_batch.expiry_date as exp_date, " +
                                        " tr_batch.manufacturer_name, tr_batch.mrp as batch_mrp, tr_batch.sales_rate as batch_sales_rate, tr_batch.qty as batch_qty, " +
                                        " tr_batch.pack_qty as batch_pack_qty, tr_batch.barcode as batch_barcode, tr_batch.retailer_markup as batch_retailer_markup, " +
                                        " tr_batch.wholesale_markup as batch_wholesale_markup, tr_batch.wholesale_rate as batch_wholesale_rate, tr_batch.dealer_markup as batch_dealer_markup, " +
                                        " tr_batch.dealer_rate as batch_dealer_rate, tr_batch.remark as batch_remark, tr_batch.scheme_on as batch_scheme_on, " +
                                        " tr_batch.free_qty as batch_free_qty ";

                // This list is used only by the multi-level default branch, which joins et_batch.
                // Every other branch that returns batch columns uses the tr_batch list above. Both
                // lists must keep the same aliases in the same order for print formats to read
                // either source.
                string batch_fields_ext_et = " et_batch.batch_no, et_batch.manufacturing_date as mfg_date, et_batch.expiry_date as exp_date, " +
                                        " et_batch.manufacturer_name, et_batch.mrp as batch_mrp, et_batch.sales_rate as batch_sales_rate, et_batch.qty as batch_qty, " +
                                        " et_batch.pack_qty as batch_pack_qty, et_batch.barcode as batch_barcode, et_batch.retailer_markup as batch_retailer_markup, " +
                                        " et_batch.wholesale_markup as batch_wholesale_markup, et_batch.wholesale_rate as batch_wholesale_rate, et_batch.dealer_markup as batch_dealer_markup, " +
                                        " et_batch.dealer_rate as batch_dealer_rate, et_batch.remark as batch_remark, et_batch.scheme_on as batch_scheme_on, " +
                                        " et_batch.free_qty as batch_free_qty ";

                // This field list is shared by every query except the sub-item master one. Its
                // aliases, above all item_id and item_code, are what the fixed print filter later
                // matches on. Renaming an alias here therefore changes which rows the copy loop
                // finds. stock_vs_pack is listed here but not in item_fields_ssi, so sub-item
                // results carry no such column.
                string item_fields =
                                        " mst_item.id as item_id, mst_item.name as item_name, mst_item.rack_box, mst_item.code as item_code, " +
                                        " mst_item.udf1, mst_item.udf2, mst_item.udf3, mst_item.udf4, mst_item.udf5, mst_item.barcode, mst_item.packet_barcode, mst_item.sales_rate as item_sales_rate, " +
                                        " mst_item.mrp as item_mrp, mst_item.rate_per, mst_item.salt, mst_item.sales_description, mst_item.purchase_description, mst_item.dealer_rate, " +
                                        " mst_item.wholesale_rate, mst_item.purchase_rate, mst_item.purchase_misc_1, mst_item.purchase_misc_2, mst_item.purchase_misc_3, " +
                                        " mst_item.sales_misc_1, mst_item.sales_misc_2, mst_item.sales_misc_3, mst_item.stock_vs_pack ";

                // Columns that sub-items lack are filled with constants under the same aliases as
                // item_fields. Sales rate also stands in for the dealer and wholesale rates, and
                // the name stands in for both descriptions.
                string item_fields_ssi =
                                        " mst_sub_item.id as item_id, mst_sub_item.name as item_name, '' as rack_box, mst_sub_item.code as item_code, " +
                                        " '' as udf1, '' as udf2, '' as udf3, '' as udf4, '' as udf5, mst_sub_item.barcode, '' as packet_barcode, mst_sub_item.sales_rate as item_sales_rate, " +
                                        " mst_sub_item.mrp as item_mrp, 1 as rate_per, '' as salt, mst_sub_item.name as sales_description, mst_sub_item.name as purchase_description, mst_sub_item.sales_rate as dealer_rate, " +
                                        " mst_sub_item.sales_rate as wholesale_rate, mst_sub_item.purchase_rate, mst_sub_item.purchase_misc_1, mst_sub_item.purchase_misc_2, mst_sub_item.purchase_misc_3, " +
                                        " mst_sub_item.sales_misc_1, mst_sub_item.sales_misc_2, mst_sub_item.sales_misc_3 ";



                // For multi-level purchase receipt notes, barcode_type only picks which of three
                // queries runs. The other barcode types below apply to all remaining voucher
                // types.
                if (info.voucher_type == AbMenuMaster.MULTI_LEVEL_PURCHASE_RECEIPT_NOTE)
                {
                    // The multi-level voucher has a three-way choice. Serial rows come from
                    // et_stock_multi_detail, barcode rows from et_barcode, and any other barcode
                    // type, item master types included, runs the stock query with et_batch data.
                    // In the serial query each row's id is stmd.id. If several tr_batch or
                    // et_barcode rows share one detail_id, the joins repeat that id, and the copy
                    // loop later uses only the first of those rows.
                    if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ITEM_LEDGER_SERIALNO)
                    {
                        // Each Query carries two SQL texts for the same result. The first uses
                        // plain joins with ifnull and Date_format. The second uses parenthesised
                        // nested joins with iif, val and GetMonth. Both must return the same
                        // column names, because the rows are later filtered and bound by those
                        // names.
                        ds = FABDataService.GetMisc(apiData, new Query(" select '' as image_url, " + item_fields + ", stmd.id, st.vid, mst_item_unit.name as unit_name, " +
                                                    " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, stmd.mrp, " +
                                                    " ia1.name as item_attribute1_name, ia2.name as item_attribute2_name, ia3.name as item_attribute3_name, ia4.name as item_attribute4_name, ia5.name as item_attribute5_name, st.doc_rate, st.line_level_barcode as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, " +
                                                    " " + batch_fields_ext + ", stmd.value_1 as serial1, stmd.value_2 as serial2, stmd.value_3 as serial3, stmd.qty, stmd.pack_qty, stmd.grand_pack_qty as gpack_qty, st.vdate, " +
                                                    " mst_location.name as location_name, mst_location.code as location_code, pack_unit.name as pack_unit_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, Date_format(st.vdate, '%b-%y') as month_name, mst_brand.name as brand_name, stmd.sales_price as sales_rate, " +
                                                    " et_barcode.wholesale_rate as barcode_wholesale_rate, et_barcode.sales_rate as barcode_sales_rate,et_barcode.mrp as barcode_mrp, st.remark, st.remark as detail_remark, " +
                                                    " '' as parent_vno, null as parent_vdate, '' as parent_refno, null as parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, st.vno, " +
                                                    " sia1.name as sub_item_master_attribute1_name, sia2.name as sub_item_master_attribute2_name, sia3.name as sub_item_master_attribute3_name, sia4.name as sub_item_master_attribute4_name, sia5.name as sub_item_master_attribute5_name, 1 as conv_rate " +
                                                    " from et_stock_multi_detail stmd " +
                                                    " left outer join et_stock st on st.id = stmd.stock_id " +
                                                    " left outer join mst_party on mst_party.id = st.party_id " +
                                                    " left outer join mst_item on mst_item.id = st.item_id " +
                                                    " left outer join mst_item_unit on mst_item_unit.id = st.unit_id " +
                                                    " left outer join mst_item_unit pack_unit on pack_unit.id = mst_item.pack_unit_id " +
                                                    " left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
                                                    " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id " +
                                                    " left outer join mst_location on mst_location.id = st.branch_id " +
                                                    " left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id " +
                                                    " left outer join mst_item_attributes a1 on a1.id = st.attribute1_id " +
                                                    " left outer join mst_item_attributes a2 on a2.id = st.attribute2_id " +
                                                    " left outer join mst_item_attributes a3 on a3.id = st.attribute3_id " +
                                                    " left outer join mst_item_attributes a4 on a4.id = st.attribute4_id " +
                                                    " left outer join mst_item_attributes a5 on a5.id = st.attribute5_id " +
                                                    " left outer join mst_item_master_attributes ia1 on ia1.id = mst_item.attribute1_id " +
                                                    " left outer join mst_item_master_attributes ia2 on ia2.id = mst_item.attribute2_id " +
                                                    " left outer join mst_item_master_attributes ia3 on ia3.id = mst_item.attribute3_id " +
                                                    " left outer join mst_item_master_attributes ia4 on ia4.id = mst_item.attribute4_id " +
                                                    " left outer join mst_item_master_attributes ia5 on ia5.id = mst_item.attribute5_id " +
                                                    " left outer join mst_sub_item_master_attributes sia1 on sia1.id = mst_sub_item.attribute1_id " +
                                                    " left outer join mst_sub_item_master_attributes sia2 on sia2.id = mst_sub_item.attribute2_id " +
                                                    " left outer join mst_sub_item_master_attributes sia3 on sia3.id = mst_sub_item.attribute3_id " +
                                                    " left outer join mst_sub_item_master_attributes sia4 on sia4.id = mst_sub_item.attribute4_id " +
                                                    " left outer join mst_sub_item_master_attributes sia5 on sia5.id = mst_sub_item.attribute5_id " +
                                                    " left outer join tr_batch on tr_batch.detail_id = st.detail_id " +
                                                    " left outer join mst_brand on mst_brand.id = mst_item.brand_id " +
                                                    " left outer join et_barcode on et_barcode.detail_id = st.detail_id " +
                                                    " where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' " +
                                                    " and st.detail_id is not null and stmd.id in (" + detailIds + ") "
                                                    , "" +
                                                    " select  '' as image_url," + item_fields + ", stmd.id, st.vid, mst_item_unit.name as unit_name, " +
                                                        " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, stmd.mrp, " +
                                                        " ia1.name as item_attribute1_name, ia2.name as item_attribute2_name, ia3.name as item_attribute3_name, ia4.name as item_attribute4_name, ia5.name as item_attribute5_name, st.doc_rate, st.line_level_barcode as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, " +
                                                        " " + batch_fields_ext + ", stmd.value_1 as serial1, stmd.value_2 as serial2, stmd.value_3 as serial3, stmd.qty, stmd.pack_qty, stmd.grand_pack_qty as gpack_qty, st.vdate, " +
                                                        " mst_location.name as location_name, mst_location.code as location_code, pack_unit.name as pack_unit_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, GetMonth(st.vdate) as month_name, mst_brand.name as brand_name, stmd.sales_price as sales_rate, " +
                                                        " et_barcode.wholesale_rate as barcode_wholesale_rate, et_barcode.sales_rate as barcode_sales_rate,et_barcode.mrp as barcode_mrp, st.remark, st.remark as detail_remark, " +
                                                        " '' as parent_vno, null as parent_vdate, '' as parent_refno, null as parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, st.vno, " +
                                                        " '' as sub_item_master_attribute1_name, '' as sub_item_master_attribute2_name, '' as sub_item_master_attribute3_name, '' as sub_item_master_attribute4_name, '' as sub_item_master_attribute5_name, 1 as conv_rate " +
                                                    " from (((((((((((( ((((((((((et_stock_multi_detail stmd " +
                                                    " left outer join et_stock st on st.id = stmd.stock_id) " +
                                                    " left outer join mst_party on mst_party.id = st.party_id) " +
                                                    " left outer join mst_item on mst_item.id = st.item_id) " +
                                                    " left outer join mst_item_unit on mst_item_unit.id = st.unit_id) " +
                                                    " left outer join mst_item_unit pack_unit on pack_unit.id = mst_item.pack_unit_id) " +
                                                    " left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
                                                    " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id) " +
                                                    " left outer join mst_location on mst_location.id = st.branch_id) " +
                                                    " left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id) " +
                                                    " left outer join mst_item_attributes a1 on a1.id = st.attribute1_id) " +
                                                    " left outer join mst_item_attributes a2 on a2.id = st.attribute2_id) " +
                                                    " left outer join mst_item_attributes a3 on a3.id = st.attribute3_id) " +
                                                    " left outer join mst_item_attributes a4 on a4.id = st.attribute4_id) " +
                                                    " left outer join mst_item_attributes a5 on a5.id = st.attribute5_id) " +
                                                    " left outer join mst_item_master_attributes ia1 on ia1.id = mst_item.attribute1_id) " +
                                                    " left outer join mst_item_master_attributes ia2 on ia2.id = mst_item.attribute2_id) " +
                                                    " left outer join mst_item_master_attributes ia3 on ia3.id = mst_item.attribute3_id) " +
                                                    " left outer join mst_item_master_attributes ia4 on ia4.id = mst_item.attribute4_id) " +
                                                    " left outer join mst_item_master_attributes ia5 on ia5.id = mst_item.attribute5_id) " +
                                                    " left outer join tr_batch on tr_batch.detail_id = st.detail_id) " +
                                                    " left outer join mst_brand on mst_brand.id = mst_item.brand_id) " +
                                                    " left outer join et_barcode on et_barcode.detail_id = st.detail_id) " +
                                                    " where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' " +
                                                    " and st.detail_id is not null and stmd.id in (" + detailIds + ") "
                                                    ), DatabaseType.Online, out error, false);
                    }
                    else if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ET_BARCODE)
                    {
                        // This query has the same shape as the serial query, but its id column is
                        // et_barcode.id. mrp comes from the item master rather than the
                        // multi-detail row, the serial columns are empty, quantities come from
                        // et_stock, and an extra barcode_qty column is returned. et_barcode is
                        // left-joined, but the WHERE clause tests et_barcode.id, so only stock
                        // rows that have a matching barcode row survive.
                        ds = FABDataService.GetMisc(apiData, new Query(" select '' as image_url," + item_fields + ", et_barcode.id, st.vid, mst_item_unit.name as unit_name, " +
                                                    " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, mst_item.mrp, ia1.name as item_attribute1_name, ia2.name as item_attribute2_name, ia3.name as item_attribute3_name, ia4.name as item_attribute4_name, ia5.name as item_attribute5_name, st.doc_rate, et_barcode.barcode as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, " +
                                                    " " + batch_fields_ext + ", '' as serial1, '' as serial2, '' as serial3, st.qty, st.pack_qty, st.gpack_qty, st.vdate, " +
                                                    " mst_location.name as location_name, mst_location.code as location_code, pack_unit.name as pack_unit_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, Date_format(st.vdate, '%b-%y') as month_name, mst_brand.name as brand_name, st.sales_rate, " +
                                                    " et_barcode.wholesale_rate as barcode_wholesale_rate, et_barcode.qty as barcode_qty, et_barcode.sales_rate as barcode_sales_rate,et_barcode.mrp as barcode_mrp, st.remark, st.remark as detail_remark, " +
                                                    " '' as parent_vno, null as parent_vdate, '' as parent_refno, null as parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, st.vno, " +
                                                    " sia1.name as sub_item_master_attribute1_name, sia2.name as sub_item_master_attribute2_name, sia3.name as sub_item_master_attribute3_name, sia4.name as sub_item_master_attribute4_name, sia5.name as sub_item_master_attribute5_name, 1 as conv_rate " +
                                                    " from et_stock st " +
                                                    " left outer join mst_item on mst_item.id = st.item_id " +
                                                    " left outer join mst_party on mst_party.id = st.party_id " +
                                                    " left outer join mst_item_unit on mst_item_unit.id = st.unit_id " +
                                                    " left outer join mst_item_unit pack_unit on pack_unit.id = mst_item.pack_unit_id " +
                                                    " left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
                                                    " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id " +
                                                    " left outer join mst_location on mst_location.id = st.branch_id " +
                                                    " left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id " +
                                                    " left outer join mst_item_attributes a1 on a1.id = st.attribute1_id " +
                                                    " left outer join mst_item_attributes a2 on a2.id = st.attribute2_id " +
                                                    " left outer join mst_item_attributes a3 on a3.id = st.attribute3_id " +
                                                    " left outer join mst_item_attributes a4 on a4.id = st.attribute4_id " +
                                                    " left outer join mst_item_attributes a5 on a5.id = st.attribute5_id " +
                                                    " left outer join mst_item_master_attributes ia1 on ia1.id = mst_item.attribute1_id " +
                                                    " left outer join mst_item_master_attributes ia2 on ia2.id = mst_item.attribute2_id " +
                                                    " left outer join mst_item_master_attributes ia3 on ia3.id = mst_item.attribute3_id " +
                                                    " left outer join mst_item_master_attributes ia4 on ia4.id = mst_item.attribute4_id " +
                                                    " left outer join mst_item_master_attributes ia5 on ia5.id = mst_item.attribute5_id " +
                                                    " left outer join mst_sub_item_master_attributes sia1 on sia1.id = mst_sub_item.attribute1_id " +
                                                    " left outer join mst_sub_item_master_attributes sia2 on sia2.id = mst_sub_item.attribute2_id " +
                                                    " left outer join mst_sub_item_master_attributes sia3 on sia3.id = mst_sub_item.attribute3_id " +
                                                    " left outer join mst_sub_item_master_attributes sia4 on sia4.id = mst_sub_item.attribute4_id " +
                                                    " left outer join mst_sub_item_master_attributes sia5 on sia5.id = mst_sub_item.attribute5_id " +
                                                    " left outer join tr_batch on tr_batch.detail_id = st.detail_id " +
                                                    " left outer join mst_brand on mst_brand.id = mst_item.brand_id " +
                                                    " left outer join et_barcode on et_barcode.detail_id = st.detail_id " +
                                                    " where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' " +
                                                    " and et_barcode.id in (" + detailIds + ") "
                                                    , "" +
                                                    " select  '' as image_url," + item_fields + ", et_barcode.id, st.vid, mst_item_unit.name as unit_name, " +
                                                        " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, mst_item.mrp, ia1.name as item_attribute1_name, ia2.name as item_attribute2_name, ia3.name as item_attribute3_name, ia4.name as item_attribute4_name, ia5.name as item_attribute5_name, st.doc_rate, et_barcode.barcode as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, " +
                                                        " " + batch_fields_ext + ", '' as serial1, '' as serial2, '' as serial3, st.qty, st.pack_qty, st.gpack_qty, st.vdate, " +
                                                        " mst_location.name as location_name, mst_location.code as location_code, pack_unit.name as pack_unit_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, GetMonth(st.vdate) as month_name, mst_brand.name as brand_name, st.sales_rate, " +
                                                        " et_barcode.wholesale_rate as barcode_wholesale_rate, et_barcode.qty as barcode_qty, et_barcode.sales_rate as barcode_sales_rate,et_barcode.mrp as barcode_mrp, st.remark, st.remark as detail_remark, " +
                                                        " '' as parent_vno, null as parent_vdate, '' as parent_refno, null as parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, st.vno, " +
                                                        " '' as sub_item_master_attribute1_name, '' as sub_item_master_attribute2_name, '' as sub_item_master_attribute3_name, '' as sub_item_master_attribute4_name, '' as sub_item_master_attribute5_name, 1 as conv_rate " +
                                                    " from ((((((((((( ((((((((((et_stock st " +
                                                    " left outer join mst_item on mst_item.id = st.item_id) " +
                                                    " left outer join mst_party on mst_party.id = st.party_id) " +
                                                    " left outer join mst_item_unit on mst_item_unit.id = st.unit_id) " +
                                                    " left outer join mst_item_unit pack_unit on pack_unit.id = mst_item.pack_unit_id) " +
                                                    " left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
                                                    " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id) " +
                                                    " left outer join mst_location on mst_location.id = st.branch_id) " +
                                                    " left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id) " +
                                                    " left outer join mst_item_attributes a1 on a1.id = st.attribute1_id) " +
                                                    " left outer join mst_item_attributes a2 on a2.id = st.attribute2_id) " +
                                                    " left outer join mst_item_attributes a3 on a3.id = st.attribute3_id) " +
                                                    " left outer join mst_item_attributes a4 on a4.id = st.attribute4_id) " +
                                                    " left outer join mst_item_attributes a5 on a5.id = st.attribute5_id) " +
                                                    " left outer join mst_item_master_attributes ia1 on ia1.id = mst_item.attribute1_id) " +
                                                    " left outer join mst_item_master_attributes ia2 on ia2.id = mst_item.attribute2_id) " +
                                                    " left outer join mst_item_master_attributes ia3 on ia3.id = mst_item.attribute3_id) " +
                                                    " left outer join mst_item_master_attributes ia4 on ia4.id = mst_item.attribute4_id) " +
                                                    " left outer join mst_item_master_attributes ia5 on ia5.id = mst_item.attribute5_id) " +
                                                    " left outer join tr_batch on tr_batch.detail_id = st.detail_id) " +
                                                    " left outer join mst_brand on mst_brand.id = mst_item.brand_id) " +
                                                    " left outer join et_barcode on et_barcode.detail_id = st.detail_id) " +
                                                    " where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' " +
                                                    " and et_barcode.id in (" + detailIds + ") "
                                                    ), DatabaseType.Online, out error, false);
                    }
                    else // Default
                    {
                        // The id is the et_batch id when a batch row joins, otherwise the stock
                        // id. The where clause accepts either, so a caller may pass a batch id or
                        // a stock id, and the later filter on id finds the row both ways.
                        ds = FABDataService.GetMisc(apiData, new Query(" select '' as image_url," + item_fields + ", (case when et_batch.id is not null then et_batch.id else st.id end) as id, st.vid, mst_item_unit.name as unit_name, " +
                                                    " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, mst_item.mrp, ia1.name as item_attribute1_name, ia2.name as item_attribute2_name, ia3.name as item_attribute3_name, ia4.name as item_attribute4_name, ia5.name as item_attribute5_name, st.doc_rate, st.line_level_barcode as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, " +
                                                    " " + batch_fields_ext_et + ", '' as serial1, '' as serial2, '' as serial3, st.qty, st.pack_qty, st.gpack_qty, st.vdate, " +
                                                    " mst_location.name as location_name, mst_location.code as location_code, pack_unit.name as pack_unit_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, Date_format(st.vdate, '%b-%y') as month_name, mst_brand.name as brand_name, st.sales_rate, " +
                                                    " et_barcode.wholesale_rate as barcode_wholesale_rate, et_barcode.sales_rate as barcode_sales_rate,et_barcode.mrp as barcode_mrp, st.remark, st.remark as detail_remark, " +
                                                    " '' as parent_vno, null as parent_vdate, '' as parent_refno, null as parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, st.vno, " +
                                                    " sia1.name as sub_item_master_attribute1_name, sia2.name as sub_item_master_attribute2_name, sia3.name as sub_item_master_attribute3_name, sia4.name as sub_item_master_attribute4_name, sia5.name as sub_item_master_attribute5_name, 1 as conv_rate " +
                                                    " from et_stock st " +
                                                    " left outer join mst_item on mst_item.id = st.item_id " +
                                                    " left outer join mst_party on mst_party.id = st.party_id " +
                                                    " left outer join mst_item_unit on mst_item_unit.id = st.unit_id " +
                                                    " left outer join mst_item_unit pack_unit on pack_unit.id = mst_item.pack_unit_id " +
                                                    " left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
                                                    " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id " +
                                                    " left outer join mst_location on mst_location.id = st.branch_id " +
                                                    " left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id " +
                                                    " left outer join mst_item_attributes a1 on a1.id = st.attribute1_id " +
                                                    " left outer join mst_item_attributes a2 on a2.id = st.attribute2_id " +
                                                    " left outer join mst_item_attributes a3 on a3.id = st.attribute3_id " +
                                                    " left outer join mst_item_attributes a4 on a4.id = st.attribute4_id " +
                                                    " left outer join mst_item_attributes a5 on a5.id = st.attribute5_id " +
                                                    " left outer join mst_item_master_attributes ia1 on ia1.id = mst_item.attribute1_id " +
                                                    " left outer join mst_item_master_attributes ia2 on ia2.id = mst_item.attribute2_id " +
                                                    " left outer join mst_item_master_attributes ia3 on ia3.id = mst_item.attribute3_id " +
                                                    " left outer join mst_item_master_attributes ia4 on ia4.id = mst_item.attribute4_id " +
                                                    " left outer join mst_item_master_attributes ia5 on ia5.id = mst_item.attribute5_id " +
                                                    " left outer join mst_sub_item_master_attributes sia1 on sia1.id = mst_sub_item.attribute1_id " +
                                                    " left outer join mst_sub_item_master_attributes sia2 on sia2.id = mst_sub_item.attribute2_id " +
                                                    " left outer join mst_sub_item_master_attributes sia3 on sia3.id = mst_sub_item.attribute3_id " +
                                                    " left outer join mst_sub_item_master_attributes sia4 on sia4.id = mst_sub_item.attribute4_id " +
                                                    " left outer join mst_sub_item_master_attributes sia5 on sia5.id = mst_sub_item.attribute5_id " +
                                                    " left outer join et_batch on (et_batch.detail_id = st.detail_id and et_batch.item_id = st.item_id and ifnull(et_batch.sub_item_id, '') = ifnull(st.sub_item_id, '')) " +
                                                    " left outer join mst_brand on mst_brand.id = mst_item.brand_id " +
                                                    " left outer join et_barcode on et_barcode.detail_id = st.detail_id " +
                                                    " where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' " +
                                                    " and st.detail_id is not null " +
                                                    " and (st.id in (" + detailIds + ") OR et_batch.id in (" + detailIds + ") ) "
                                                    , "" +
                                                    " select  '' as image_url," + item_fields + ", iif(et_batch.id is not null, et_batch.id, st.id) as id, st.vid, mst_item_unit.name as unit_name, " +
                                                        " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, mst_item.mrp, ia1.name as item_attribute1_name, ia2.name as item_attribute2_name, ia3.name as item_attribute3_name, ia4.name as item_attribute4_name, ia5.name as item_attribute5_name, st.doc_rate, st.line_level_barcode as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, " +
                                                        " " + batch_fields_ext_et + ", '' as serial1, '' as serial2, '' as serial3, st.qty, st.pack_qty, st.gpack_qty, st.vdate, " +
                                                        " mst_location.name as location_name, mst_location.code as location_code, pack_unit.name as pack_unit_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, GetMonth(st.vdate) as month_name, mst_brand.name as brand_name, st.sales_rate, " +
                                                        " et_barcode.wholesale_rate as barcode_wholesale_rate, et_barcode.sales_rate as barcode_sales_rate,et_barcode.mrp as barcode_mrp, st.remark, st.remark as detail_remark, " +
                                                        " '' as parent_vno, null as parent_vdate, '' as parent_refno, null as parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, st.vno, " +
                                                        " '' as sub_item_master_attribute1_name, '' as sub_item_master_attribute2_name, '' as sub_item_master_attribute3_name, '' as sub_item_master_attribute4_name, '' as sub_item_master_attribute5_name, 1 as conv_rate " +
                                                    " from ((((((((((( ((((((((((et_stock st " +
                                                    " left outer join mst_item on mst_item.id = st.item_id) " +
                                                    " left outer join mst_party on mst_party.id = st.party_id) " +
                                                    " left outer join mst_item_unit on mst_item_unit.id = st.unit_id) " +
                                                    " left outer join mst_item_unit pack_unit on pack_unit.id = mst_item.pack_unit_id) " +
                                                    " left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
                                                    " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id) " +
                                                    " left outer join mst_location on mst_location.id = st.branch_id) " +
                                                    " left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id) " +
                                                    " left outer join mst_item_attributes a1 on a1.id = st.attribute1_id) " +
                                                    " left outer join mst_item_attributes a2 on a2.id = st.attribute2_id) " +
                                                    " left outer join mst_item_attributes a3 on a3.id = st.attribute3_id) " +
                                                    " left outer join mst_item_attributes a4 on a4.id = st.attribute4_id) " +
                                                    " left outer join mst_item_attributes a5 on a5.id = st.attribute5_id) " +
                                                    " left outer join mst_item_master_attributes ia1 on ia1.id = mst_item.attribute1_id) " +
                                                    " left outer join mst_item_master_attributes ia2 on ia2.id = mst_item.attribute2_id) " +
                                                    " left outer join mst_item_master_attributes ia3 on ia3.id = mst_item.attribute3_id) " +
                                                    " left outer join mst_item_master_attributes ia4 on ia4.id = mst_item.attribute4_id) " +
                                                    " left outer join mst_item_master_attributes ia5 on ia5.id = mst_item.attribute5_id) " +
                                                    " left outer join et_batch on (et_batch.detail_id = st.detail_id and et_batch.item_id = st.item_id and (et_batch.sub_item_id & '') = (st.sub_item_id & ''))) " +
                                                    " left outer join mst_brand on mst_brand.id = mst_item.brand_id) " +
                                                    " left outer join et_barcode on et_barcode.detail_id = st.detail_id) " +
                                                    " where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' " +
                                                    " and st.detail_id is not null " +
                                                    " and (st.id in (" + detailIds + ") OR et_batch.id in (" + detailIds + ") ) "
                                                    ), DatabaseType.Online, out error, false);
                    }
                }
                else if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ITEM_MASTER_ITEM)
                {
                    // itemId holds only the extra AND clause. Enterprise and company scoping stay
                    // in the query text itself, and the clause is appended straight after them,
                    // which is why it starts with a space.
                    string itemId = "";
                    // Only the column tested against the list differs between the two cases. The
                    // selected columns are identical, so the copy loop below sees the same schema
                    // either way.
                    if (info.voucher_type == AbMenuMaster.FIX_BARCODE_PRINT)
                    {
                        // Fixed prints identify items by code, while other vouchers pass item ids.
                        itemId = itemId + " and mst_item.code in (" + detailIds + ") ";
                    }
                    else
                    {
                        // Item ids are matched against mst_item.id. Each returned row exposes
                        // mst_item.id both as id, which the non-fixed copy loop matches on, and as
                        // vid, which the format lookup later receives. The a1 to a5 joins read
                        // item master attributes, so the same names fill both the item_attribute
                        // and attribute columns. hsn_code is returned only by this branch and the
                        // sub-item master branch.
                        itemId = itemId + " and mst_item.id in (" + detailIds + ") ";
                    }
                    // Item master rows have no voucher, so vdate is the current time and the
                    // quantity and rate fields are constants. This keeps the same column names the
                    // report expects from ledger-based rows.
                    ds = FABDataService.GetMisc(apiData, new Query(" select '' as image_url," + item_fields + ", mst_item.id, mst_item.id as vid, mst_item_unit.name as unit_name, " +
                                                " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, mst_item.mrp, " +
                                                " a1.name as item_attribute1_name, a2.name as item_attribute2_name, a3.name as item_attribute3_name, a4.name as item_attribute4_name, a5.name as item_attribute5_name,  " +
                                                "  0 as doc_rate, '' as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, '' as batch_no, " +
                                                " '' as mfg_date, '' as exp_date, '' as serial1, '' as serial2, '' as serial3, 0 as qty, 0 as pack_qty, 0 as gpack_qty, mst_gst_classification.name as hsn_code, now() as vdate, mst_brand.name as brand_name, '' as remark, '' as detail_remark, " +
                                                " '' as parent_vno, null as parent_vdate, '' as parent_refno, null as parent_refdate, '' as party_udf1, '' as party_udf2, '' as party_udf3, '' as party_udf4, '' as party_udf5, '' as vno, " +
                                                " '' as sub_item_master_attribute1_name, '' as sub_item_master_attribute2_name, '' as sub_item_master_attribute3_name, '' as sub_item_master_attribute4_name, '' as sub_item_master_attribute5_name, 1 as conv_rate " +
                                                " from mst_item " +
                                                " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id " +
                                                " left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
                                                " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id " +
                                                " LEFT OUTER JOIN mst_gst_classification on mst_gst_classification.id = mst_item.gst_classification_id " +
                                                " left outer join mst_item_master_attributes a1 on a1.id = mst_item.attribute1_id " +
                                                " left outer join mst_item_master_attributes a2 on a2.id = mst_item.attribute2_id " +
                                                " left outer join mst_item_master_attributes a3 on a3.id = mst_item.attribute3_id " +
                                                " left outer join mst_item_master_attributes a4 on a4.id = mst_item.attribute4_id " +
                                                " left outer join mst_item_master_attributes a5 on a5.id = mst_item.attribute5_id " +
                                                " left outer join mst_brand on mst_brand.id = mst_item.brand_id " +
                                                " where mst_item.enterprise_id = '" + apiData.enterprise_id + "' and mst_item.company_id = '" + apiData.company_id + "' " + itemId
                                                , "" +
                                                " select '' as image_url," + item_fields + ",  mst_item.id, mst_item.id as vid, mst_item_unit.name as unit_name, " +
                                                        " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, mst_item.mrp, a1.name as item_attribute1_name, a2.name as item_attribute2_name, a3.name as item_attribute3_name, a4.name as item_attribute4_name, a5.name as item_attribute5_name,  " +
                                                        "  0 as doc_rate, '' as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, '' as batch_no, " +
                                                        " '' as mfg_date, '' as exp_date, '' as serial1, '' as serial2, '' as serial3, 0 as qty, 0 as pack_qty, 0 as gpack_qty, mst_gst_classification.name as hsn_code, now() as vdate, mst_brand.name as brand_name, '' as remark, '' as detail_remark, " +
                                                        " '' as parent_vno, null as parent_vdate, '' as parent_refno, null as parent_refdate, '' as party_udf1, '' as party_udf2, '' as party_udf3, '' as party_udf4, '' as party_udf5, '' as vno, " +
                                                        " '' as sub_item_master_attribute1_name, '' as sub_item_master_attribute2_name, '' as sub_item_master_attribute3_name, '' as sub_item_master_attribute4_name, '' as sub_item_master_attribute5_name, 1 as conv_rate " +
                                                        " from ((((((((((mst_item " +
                                                        " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id) " +
                                                        " left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
                                                        " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id) " +
                                                        " LEFT OUTER JOIN mst_gst_classification on mst_gst_classification.id = mst_item.gst_classification_id) " +
                                                        " left outer join mst_item_master_attributes a1 on a1.id = mst_item.attribute1_id) " +
                                                        " left outer join mst_item_master_attributes a2 on a2.id = mst_item.attribute2_id) " +
                                                        " left outer join mst_item_master_attributes a3 on a3.id = mst_item.attribute3_id) " +
                                                        " left outer join mst_item_master_attributes a4 on a4.id = mst_item.attribute4_id) " +
                                                        " left outer join mst_item_master_attributes a5 on a5.id = mst_item.attribute5_id) " +
                                                        " left outer join mst_brand on mst_brand.id = mst_item.brand_id) " +
                                                        " where mst_item.enterprise_id = '" + apiData.enterprise_id + "' and mst_item.company_id = '" + apiData.company_id + "' " + itemId
                                                ), DatabaseType.Online, out error, false);
                }
                else if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ITEM_MASTER_SUB_ITEM)
                {
                    // subItemId holds only the extra AND clause and is appended after the scoping
                    // filter on mst_sub_item, in the same way as itemId above.
                    string subItemId = "";
                    // Both cases select the same columns and differ only in whether the list is
                    // matched against the sub-item code or the sub-item id.
                    if (info.voucher_type == AbMenuMaster.FIX_BARCODE_PRINT)
                    {
                        // Fixed prints identify sub-items by code, while other vouchers pass
                        // sub-item ids.
                        subItemId = subItemId + " and mst_sub_item.code in (" + detailIds + ") ";
                    }
                    else
                    {
                        // With sub-item ids, each returned row exposes mst_sub_item.id as both id
                        // and vid. The non-fixed copy loop therefore matches on the same id the
                        // caller passed in.
                        subItemId = subItemId + " and mst_sub_item.id in (" + detailIds + ") ";
                    }
                    // Sub-item rows borrow the parent item's unit, group, category, HSN
                    // classification, brand and item master attributes through
                    // mst_sub_item.item_id. They also add the parent's name and code as
                    // under_item_name and under_item_code, two columns no other branch returns.
                    // Unlike the item branch, both SQL texts here return the sub-item master
                    // attribute names.
                    ds = FABDataService.GetMisc(apiData, new Query(" select '' as image_url," + item_fields_ssi + ", mst_sub_item.id, mst_sub_item.id as vid, mst_item_unit.name as unit_name, " +
                                                " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, mst_sub_item.mrp, " +
                                                " a1.name as item_attribute1_name, a2.name as item_attribute2_name, a3.name as item_attribute3_name, a4.name as item_attribute4_name, a5.name as item_attribute5_name,  " +
                                                "  0 as doc_rate, '' as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, '' as batch_no, " +
                                                " '' as mfg_date, '' as exp_date, '' as serial1, '' as serial2, '' as serial3, 0 as qty, 0 as pack_qty, 0 as gpack_qty, mst_gst_classification.name as hsn_code, now() as vdate, mst_brand.name as brand_name, '' as remark, '' as detail_remark, " +
                                                " '' as parent_vno, null as parent_vdate, '' as parent_refno, null as parent_refdate, '' as party_udf1, '' as party_udf2, '' as party_udf3, '' as party_udf4, '' as party_udf5, '' as vno, " +
                                                " sia1.name as sub_item_master_attribute1_name, sia2.name as sub_item_master_attribute2_name, sia3.name as sub_item_master_attribute3_name, sia4.name as sub_item_master_attribute4_name, sia5.name as sub_item_master_attribute5_name, 1 as conv_rate, " +
                                                " mst_item.name as under_item_name, mst_item.code as under_item_code " +
                                                " from mst_sub_item " +
                                                " left outer join mst_item on mst_item.id = mst_sub_item.item_id " +
                                                " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id " +
                                                " left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
                                                " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id " +
                                                " LEFT OUTER JOIN mst_gst_classification on mst_gst_classification.id = mst_item.gst_classification_id " +
                                                " left outer join mst_item_master_attributes a1 on a1.id = mst_item.attribute1_id " +
                                                " left outer join mst_item_master_attributes a2 on a2.id = mst_item.attribute2_id " +
                                                " left outer join mst_item_master_attributes a3 on a3.id = mst_item.attribute3_id " +
                                                " left outer join mst_item_master_attributes a4 on a4.id = mst_item.attribute4_id " +
                                                " left outer join mst_item_master_attributes a5 on a5.id = mst_item.attribute5_id " +
                                                " left outer join mst_sub_item_master_attributes sia1 on sia1.id = mst_sub_item.attribute1_id " +
                                                " left outer join mst_sub_item_master_attributes sia2 on sia2.id = mst_sub_item.attribute2_id " +
                                                " left outer join mst_sub_item_master_attributes sia3 on sia3.id = mst_sub_item.attribute3_id " +
                                                " left outer join mst_sub_item_master_attributes sia4 on sia4.id = mst_sub_item.attribute4_id " +
                                                " left outer join mst_sub_item_master_attributes sia5 on sia5.id = mst_sub_item.attribute5_id " +
                                                " left outer join mst_brand on mst_brand.id = mst_item.brand_id " +
                                                " where mst_sub_item.enterprise_id = '" + apiData.enterprise_id + "' and mst_sub_item.company_id = '" + apiData.company_id + "' " + subItemId
                                                , "" +
                                                " select '' as image_url," + item_fields_ssi + ",  mst_sub_item.id, mst_sub_item.id as vid, mst_item_unit.name as unit_name, " +
                                                        " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, mst_sub_item.mrp, a1.name as item_attribute1_name, a2.name as item_attribute2_name, a3.name as item_attribute3_name, a4.name as item_attribute4_name, a5.name as item_attribute5_name,  " +
                                                        "  0 as doc_rate, '' as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, '' as batch_no, " +
                                                        " '' as mfg_date, '' as exp_date, '' as serial1, '' as serial2, '' as serial3, 0 as qty, 0 as pack_qty, 0 as gpack_qty, mst_gst_classification.name as hsn_code, now() as vdate, mst_brand.name as brand_name, '' as remark, '' as detail_remark, " +
                                                        " '' as parent_vno, null as parent_vdate, '' as parent_refno, null as parent_refdate, '' as party_udf1, '' as party_udf2, '' as party_udf3, '' as party_udf4, '' as party_udf5, '' as vno, " +
                                                        " sia1.name as sub_item_master_attribute1_name, sia2.name as sub_item_master_attribute2_name, sia3.name as sub_item_master_attribute3_name, sia4.name as sub_item_master_attribute4_name, sia5.name as sub_item_master_attribute5_name, 1 as conv_rate, " +
                                                        " mst_item.name as under_item_name, mst_item.code as under_item_code " +
                                                        " from ((((((((((((((((mst_sub_item " +
                                                        " left outer join mst_item on mst_item.id = mst_sub_item.item_id) " +
                                                        " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id) " +
                                                        " left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
                                                        " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id) " +
                                                        " LEFT OUTER JOIN mst_gst_classification on mst_gst_classification.id = mst_item.gst_classification_id) " +
                                                        " left outer join mst_item_master_attributes a1 on a1.id = mst_item.attribute1_id) " +
                                                        " left outer join mst_item_master_attributes a2 on a2.id = mst_item.attribute2_id) " +
                                                        " left outer join mst_item_master_attributes a3 on a3.id = mst_item.attribute3_id) " +
                                                        " left outer join mst_item_master_attributes a4 on a4.id = mst_item.attribute4_id) " +
                                                        " left outer join mst_item_master_attributes a5 on a5.id = mst_item.attribute5_id) " +
                                                        " left outer join mst_sub_item_master_attributes sia1 on sia1.id = mst_sub_item.attribute1_id) " +
                                                        " left outer join mst_sub_item_master_attributes sia2 on sia2.id = mst_sub_item.attribute2_id) " +
                                                        " left outer join mst_sub_item_master_attributes sia3 on sia3.id = mst_sub_item.attribute3_id) " +
                                                        " left outer join mst_sub_item_master_attributes sia4 on sia4.id = mst_sub_item.attribute4_id) " +
                                                        " left outer join mst_sub_item_master_attributes sia5 on sia5.id = mst_sub_item.attribute5_id) " +
                                                        " left outer join mst_brand on mst_brand.id = mst_item.brand_id) " +
                                                        " where mst_sub_item.enterprise_id = '" + apiData.enterprise_id + "' and mst_sub_item.company_id = '" + apiData.company_id + "' " + subItemId
                                                ), DatabaseType.Online, out error, false);
                }
                else if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ITEM_LEDGER_SERIALNO)
                {
                    // condn starts empty and receives exactly one AND clause. It is appended
                    // straight after the company filter on md, so the clause text begins with a
                    // space.
                    string condn = "";
                    // The two cases differ only in the column tested against the list. The
                    // selected columns, including search_val, are the same either way.
                    if (info.voucher_type == AbMenuMaster.FIX_BARCODE_PRINT)
                    {
                        // Fixed prints pass the serial value itself, while other vouchers pass the
                        // multi-detail row id.
                        condn = condn + " And md.value_1 in (" + detailIds + ") ";
                    }
                    else
                    {
                        // For other vouchers the ids are et_stock_multi_detail row ids, and each
                        // row exposes md.id as id for the copy loop. Parent voucher details come
                        // from tr_linkage, where only rows whose cancel_flag is null or 0 join.
                        // Item attribute names are returned empty, and no sub-item columns are
                        // selected in this branch.
                        condn = condn + " And md.id in (" + detailIds + ") ";
                    }
                    // value_1 is also exposed as search_val, because fixed prints look rows up by
                    // search_val rather than by id.
                    ds = FABDataService.GetMisc(apiData, new Query(" select '' as image_url,md.id, md.vid, md.value_1 as search_val, " + item_fields + ", mst_item_unit.name as unit_name, " +
                                                " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, md.mrp, md.sales_price as sales_rate, '' as item_attribute1_name, '' as item_attribute2_name, '' as item_attribute3_name, '' as item_attribute4_name, '' as item_attribute5_name, et_stock.doc_rate, '' as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, '' as batch_no, '' as mfg_date, '' as exp_date, md.value_1 as serial1, md.value_2 as serial2, md.value_3 as serial3, md.qty, md.pack_qty, md.grand_pack_qty as gpack_qty, et_stock.vdate, mst_brand.name as brand_name, et_stock.remark, et_stock.remark as detail_remark, " +
                                                " mst_location.name as location_name, mst_location.code as location_code, tr_linkage.parent_vno, tr_linkage.parent_vdate, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, et_stock.vno, 1 as conv_rate " +
                                                " from et_stock_multi_detail md " +
                                                " left outer join mst_item on mst_item.id = md.item_id " +
                                                " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id " +
                                                " left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
                                                " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id " +
                                                " left outer join et_stock on et_stock.id = md.stock_id " +
                                                " left outer join mst_location on mst_location.id = et_stock.branch_id " +
                                                " left outer join mst_party on mst_party.id = et_stock.party_id " +
                                                " left outer join mst_item_attributes a1 on a1.id = et_stock.attribute1_id " +
                                                " left outer join mst_item_attributes a2 on a2.id = et_stock.attribute2_id " +
                                                " left outer join mst_item_attributes a3 on a3.id = et_stock.attribute3_id " +
                                                " left outer join mst_item_attributes a4 on a4.id = et_stock.attribute4_id " +
                                                " left outer join mst_item_attributes a5 on a5.id = et_stock.attribute5_id " +
                                                " left outer join mst_brand on mst_brand.id = mst_item.brand_id " +
                                                " left outer join tr_linkage on (tr_linkage.detail_id = et_stock.detail_id and ifnull(tr_linkage.cancel_flag, 0) = 0) " +
                                                " where md.enterprise_id = '" + apiData.enterprise_id + "' and md.company_id = '" + apiData.company_id + "'" + condn
                                                , "" +
                                                " select '' as image_url,md.id, md.vid, md.value_1 as search_val, " + item_fields + ", mst_item_unit.name as unit_name, " +
                                                        " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, md.mrp, md.sales_price as sales_rate, '' as item_attribute1_name, '' as item_attribute2_name, '' as item_attribute3_name, '' as item_attribute4_name, '' as item_attribute5_name, et_stock.doc_rate, '' as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, '' as batch_no, '' as mfg_date, '' as exp_date, md.value_1 as serial1, md.value_2 as serial2, md.value_3 as serial3, md.qty, md.pack_qty, md.grand_pack_qty as gpack_qty, et_stock.vdate, mst_brand.name as brand_name, et_stock.remark, et_stock.remark as detail_remark, " +
                                                        " mst_location.name as location_name, mst_location.code as location_code, tr_linkage.parent_vno, tr_linkage.parent_vdate, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, et_stock.vno, 1 as conv_rate " +
                                                        " from ((((((((((((((et_stock_multi_detail md " +
                                                        " left outer join mst_item on mst_item.id = md.item_id) " +
                                                        " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id) " +
                                                        " left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
                                                        " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id) " +
                                                        " left outer join et_stock on et_stock.id = md.stock_id) " +
                                                        " left outer join mst_location on mst_location.id = et_stock.branch_id) " +
                                                        " left outer join mst_party on mst_party.id = et_stock.party_id) " +
                                                        " left outer join mst_item_attributes a1 on a1.id = et_stock.attribute1_id) " +
                                                        " left outer join mst_item_attributes a2 on a2.id = et_stock.attribute2_id) " +
                                                        " left outer join mst_item_attributes a3 on a3.id = et_stock.attribute3_id) " +
                                                        " left outer join mst_item_attributes a4 on a4.id = et_stock.attribute4_id) " +
                                                        " left outer join mst_item_attributes a5 on a5.id = et_stock.attribute5_id) " +
                                                        " left outer join mst_brand on mst_brand.id = mst_item.brand_id) " +
                                                        " left outer join tr_linkage on (tr_linkage.detail_id = et_stock.detail_id and val(tr_linkage.cancel_flag & '') = 0)) " +
                                                        " where md.enterprise_id = '" + apiData.enterprise_id + "' and md.company_id = '" + apiData.company_id + "'" + condn
                                                    ), DatabaseType.Online, out error, false);
                }
                else if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ITEM_LEDGER_TAGNO)
                {
                    // condn again receives a single AND clause, appended after the scoping filter
                    // on the tag rows.
                    string condn = "";
                    // The fixed print value is a tag number, and search_val exposes the same
                    // tag_no column. The copy loop can therefore match it without knowing which
                    // branch ran.
                    if (info.voucher_type == AbMenuMaster.FIX_BARCODE_PRINT)
                    {
                        // Fixed prints pass tag numbers, while other vouchers pass row ids.
                        condn = condn + " And j.tag_no in (" + detailIds + ") ";
                    }
                    else
                    {
                        // Row ids here are tr_jwellery_detail ids, and et_stock and tr_linkage are
                        // reached through the tag's detail_id. This is the only branch whose
                        // image_url comes from a table rather than an empty literal. It also adds
                        // the tag_no, weight, metal_weight, other_weight and cost columns.
                        condn = condn + " And j.id in (" + detailIds + ") ";
                    }
                    // The tag's weight is returned as qty, and pack quantities are fixed at 0, so
                    // the label's quantity field shows weight here.
                    ds = FABDataService.GetMisc(apiData, new Query(" select j.image1_url as image_url, j.id, j.vid, j.tag_no as search_val, " + item_fields + ", mst_item_unit.name as unit_name, " +
                                                " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, j.mrp, j.rate as sales_rate, '' as item_attribute1_name, '' as item_attribute2_name, '' as item_attribute3_name, '' as item_attribute4_name, '' as item_attribute5_name, et_stock.doc_rate, '' as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, '' as batch_no, '' as mfg_date, '' as exp_date, '' as serial1, '' as serial2, '' as serial3, j.weight as qty, 0 as pack_qty, 0 as gpack_qty, et_stock.vdate, mst_brand.name as brand_name, et_stock.remark, et_stock.remark as detail_remark, " +
                                                " tr_linkage.parent_vno, tr_linkage.parent_vdate, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, et_stock.vno, 1 as conv_rate, " +
                                                " mst_location.name as location_name, mst_location.code as location_code, j.tag_no, j.weight, j.metal_weight, j.other_weight, j.cost " +
                                                " from tr_jwellery_detail j " +
                                                " left outer join mst_item on mst_item.id = j.item_id " +
                                                " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id " +
                                                " left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
                                                " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id " +
                                                " left outer join et_stock on et_stock.detail_id = j.detail_id " +
                                                " left outer join mst_location on mst_location.id = et_stock.branch_id " +
                                                " left outer join mst_party on mst_party.id = et_stock.party_id " +
                                                " left outer join mst_item_attributes a1 on a1.id = et_stock.attribute1_id " +
                                                " left outer join mst_item_attributes a2 on a2.id = et_stock.attribute2_id " +
                                                " left outer join mst_item_attributes a3 on a3.id = et_stock.attribute3_id " +
                                                " left outer join mst_item_attributes a4 on a4.id = et_stock.attribute4_id " +
                                                " left outer join mst_item_attributes a5 on a5.id = et_stock.attribute5_id " +
                                                " left outer join mst_brand on mst_brand.id = mst_item.brand_id " +
                                                " left outer join tr_linkage on (tr_linkage.detail_id = j.detail_id and ifnull(tr_linkage.cancel_flag, 0) = 0) " +
                                                " where j.enterprise_id = '" + apiData.enterprise_id + "' and j.company_id = '" + apiData.company_id + "'" + condn
                                                , "" +
                                                " select j.image1_url as image_url, j.id, j.vid, j.tag_no as search_val, " + item_fields + ", mst_item_unit.name as unit_name, " +
                                                        " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, j.mrp, j.rate as sales_rate, '' as item_attribute1_name, '' as item_attribute2_name, '' as item_attribute3_name, '' as item_attribute4_name, '' as item_attribute5_name, et_stock.doc_rate, '' as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, '' as batch_no, '' as mfg_date, '' as exp_date, '' as serial1, '' as serial2, '' as serial3, j.weight as qty, 0 as pack_qty, 0 as gpack_qty, et_stock.vdate, mst_brand.name as brand_name, et_stock.remark, et_stock.remark as detail_remark, " +
                                                        " tr_linkage.parent_vno, tr_linkage.parent_vdate, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, et_stock.vno, 1 as conv_rate, " +
                                                        " mst_location.name as location_name, mst_location.code as location_code, j.tag_no, j.weight, j.metal_weight, j.other_weight, j.cost " +
                                                        " from ((((((((((((((tr_jwellery_detail j " +
                                                        " left outer join mst_item on mst_item.id = j.item_id) " +
                                                        " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id) " +
                                                        " left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
                                                        " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id) " +
                                                        " left outer join et_stock on et_stock.detail_id = j.detail_id) " +
                                                        " left outer join mst_location on mst_location.id = et_stock.branch_id) " +
                                                        " left outer join mst_party on mst_party.id = et_stock.party_id) " +
                                                        " left outer join mst_item_attributes a1 on a1.id = et_stock.attribute1_id) " +
                                                        " left outer join mst_item_attributes a2 on a2.id = et_stock.attribute2_id) " +
                                                        " left outer join mst_item_attributes a3 on a3.id = et_stock.attribute3_id) " +
                                                        " left outer join mst_item_attributes a4 on a4.id = et_stock.attribute4_id) " +
                                                        " left outer join mst_item_attributes a5 on a5.id = et_stock.attribute5_id) " +
                                                        " left outer join mst_brand on mst_brand.id = mst_item.brand_id) " +
                                                        " left outer join tr_linkage on (tr_linkage.detail_id = j.detail_id and val(tr_linkage.cancel_flag & '') = 0)) " +
                                                        " where j.enterprise_id = '" + apiData.enterprise_id + "' and j.company_id = '" + apiData.company_id + "'" + condn
                                                    ), DatabaseType.Online, out error, false);
                }
                else if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ET_BARCODE)
                {
                    //from et_barcode
                    string condn = "";
                    // The fixed print value is matched against the stored barcode text, which the
                    // query also returns as search_val and unique_barcode.
                    if (info.voucher_type == AbMenuMaster.FIX_BARCODE_PRINT)
                    {
                        // Fixed prints pass the barcode text, while other vouchers pass et_barcode
                        // ids.
                        condn = condn + " and et_barcode.barcode in (" + detailIds + ") ";
                    }
                    else
                    {
                        // Here the attributes come from et_barcode's own attrib_id columns rather
                        // than the stock row. vdate is taken from the barcode row, qty is the
                        // barcode row's quantity, and pack_qty and gpack_qty are fixed at 0.
                        // barcode_sales_rate and barcode_wholesale_rate come from et_barcode,
                        // while item rates come from item_fields.
                        condn = condn + " and et_barcode.id in (" + detailIds + ") ";
                    }
                    // Rows come back ordered by ri_tag. The final label order still follows the
                    // input list, because rows are copied out in the order of the request.
                    ds = FABDataService.GetMisc(apiData, new Query(" select '' as image_url,et_barcode.id, et_barcode.vid, et_barcode.vdate, et_barcode.barcode as search_val, " + item_fields + ", mst_item_unit.name as unit_name, " +
                                                " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, et_barcode.sales_rate as barcode_sales_rate, et_barcode.mrp, et_barcode.wholesale_rate as barcode_wholesale_rate, IA1.name as item_attribute1_name, IA2.name as item_attribute2_name, IA3.name as item_attribute3_name, IA4.name as item_attribute4_name, IA5.name as item_attribute5_name, " +
                                                " et_stock.doc_rate, et_barcode.barcode as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, '' as batch_no, '' as mfg_date, '' as exp_date, '' as serial1, '' as serial2, '' as serial3, et_barcode.qty, 0 as pack_qty, 0 as gpack_qty, mst_brand.name as brand_name, et_stock.remark, et_stock.remark as detail_remark, " +
                                                " mst_location.name as location_name, mst_location.code as location_code, tr_linkage.parent_vno, tr_linkage.parent_vdate, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, et_stock.vno, 1 as conv_rate " +
                                                " from et_barcode " +
                                                " left outer join mst_item on mst_item.id = et_barcode.item_id " +
                                                " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id " +
                                                " left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
                                                " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id " +
                                                " left outer join et_stock on et_stock.detail_id = et_barcode.detail_id " +
                                                " left outer join mst_location on mst_location.id = et_stock.branch_id " +
                                                " left outer join mst_party on mst_party.id = et_stock.party_id " +
                                                " left outer join mst_item_attributes a1 on a1.id = et_barcode.attrib_id_1 " +
                                                " left outer join mst_item_attributes a2 on a2.id = et_barcode.attrib_id_2 " +
                                                " left outer join mst_item_attributes a3 on a3.id = et_barcode.attrib_id_3 " +
                                                " left outer join mst_item_attributes a4 on a4.id = et_barcode.attrib_id_4 " +
                                                " left outer join mst_item_attributes a5 on a5.id = et_barcode.attrib_id_5 " +
                                                " LEFT OUTER JOIN mst_item_master_attributes IA1 ON IA1.id = mst_item.attribute1_id " +
                                                " LEFT OUTER JOIN mst_item_master_attributes IA2 ON IA2.id = mst_item.attribute2_id " +
                                                " LEFT OUTER JOIN mst_item_master_attributes IA3 ON IA3.id = mst_item.attribute3_id " +
                                                " LEFT OUTER JOIN mst_item_master_attributes IA4 ON IA4.id = mst_item.attribute4_id " +
                                                " LEFT OUTER JOIN mst_item_master_attributes IA5 ON IA5.id = mst_item.attribute5_id " +
                                                " left outer join mst_brand on mst_brand.id = mst_item.brand_id " +
                                                " left outer join tr_linkage on (tr_linkage.detail_id = et_stock.detail_id and ifnull(tr_linkage.cancel_flag, 0) = 0) " +
                                                " where et_barcode.enterprise_id = '" + apiData.enterprise_id + "' and et_barcode.company_id = '" + apiData.company_id + "' " + condn + " order by et_barcode.ri_tag "
                                                , "" +
                                                " select '' as image_url,et_barcode.id, et_barcode.vid, et_barcode.vdate, et_barcode.barcode as search_val, " + item_fields + ", mst_item_unit.name as unit_name, " +
                                                        " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, et_barcode.sales_rate as barcode_sales_rate, et_barcode.mrp, et_barcode.wholesale_rate as barcode_wholesale_rate, IA1.name as item_attribute1_name, IA2.name as item_attribute2_name, IA3.name as item_attribute3_name, IA4.name as item_attribute4_name, IA5.name as item_attribute5_name, " +
                                                        " mst_location.name as location_name, mst_location.code as location_code, et_stock.doc_rate, et_barcode.barcode as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, '' as batch_no, '' as mfg_date, '' as exp_date, '' as serial1, '' as serial2, '' as serial3, et_barcode.qty, 0 as pack_qty, 0 as gpack_qty, mst_brand.name as brand_name, et_stock.remark, et_stock.remark as detail_remark, " +
                                                        " tr_linkage.parent_vno, tr_linkage.parent_vdate, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, et_stock.vno, 1 as conv_rate " +
                                                        " from (((((((((((((((((((et_barcode " +
                                                        " left outer join mst_item on mst_item.id = et_barcode.item_id) " +
                                                        " left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id) " +
                                                        " left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
                                                        " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id) " +
                                                        " left outer join et_stock on et_stock.detail_id = et_barcode.detail_id) " +
                                                        " left outer join mst_location on mst_location.id = et_stock.branch_id) " +
                                                        " left outer join mst_party on mst_party.id = et_stock.party_id) " +
                                                        " left outer join mst_item_attributes a1 on a1.id = et_barcode.attrib_id_1) " +
                                                        " left outer join mst_item_attributes a2 on a2.id = et_barcode.attrib_id_2) " +
                                                        " left outer join mst_item_attributes a3 on a3.id = et_barcode.attrib_id_3) " +
                                                        " left outer join mst_item_attributes a4 on a4.id = et_barcode.attrib_id_4) " +
                                                        " left outer join mst_item_attributes a5 on a5.id = et_barcode.attrib_id_5) " +
                                                        " LEFT OUTER JOIN mst_item_master_attributes IA1 ON IA1.id = mst_item.attribute1_id) " +
                                                        " LEFT OUTER JOIN mst_item_master_attributes IA2 ON IA2.id = mst_item.attribute2_id) " +
                                                        " LEFT OUTER JOIN mst_item_master_attributes IA3 ON IA3.id = mst_item.attribute3_id) " +
                                                        " LEFT OUTER JOIN mst_item_master_attributes IA4 ON IA4.id = mst_item.attribute4_id) " +
                                                        " LEFT OUTER JOIN mst_item_master_attributes IA5 ON IA5.id = mst_item.attribute5_id) " +
                                                        " left outer join mst_brand on mst_brand.id = mst_item.brand_id) " +
                                                        " left outer join tr_linkage on (tr_linkage.detail_id = et_stock.detail_id and val(tr_linkage.cancel_flag & '') = 0)) " +
                                                        " where et_barcode.enterprise_id = '" + apiData.enterprise_id + "' and et_barcode.company_id = '" + apiData.company_id + "' " + condn + " order by et_barcode.ri_tag "
                                                    ), DatabaseType.Online, out error, false);
                }
                else if (info.barcode_type == AbBarcodeTypeNew.DEFAULT)
                {
                    // condnst filters the et_stock half of the union and condn_order the
                    // tr_order_detail half. Both are set together in each case, so each half
                    // always gets its own clause built from the same list.
                    string condnst = "";
                    // condn_order follows the second half's WHERE, so it filters order rows only.
                    // In that half doc_rate comes from the order line's rate and sales_rate is 0.
                    // vdate, vno, conv_rate, ref_no and ref_date come from the order header. The
                    // second SQL text reads attribute names through scalar subqueries instead of
                    // joins and leaves the sub-item master attribute names empty.
                    string condn_order = "";
                    // Both cases feed the same two halves of one UNION ALL query. They differ only
                    // in which columns the list values are tested against.
                    if (info.voucher_type == AbMenuMaster.FIX_BARCODE_PRINT)
                    {
                        // For fixed prints, stock rows match on batch number or line-level
                        // barcode. Order rows carry '' as unique_barcode, so only the batch number
                        // can match them.
                        condnst = condnst + " and (tr_batch.batch_no in (" + detailIds + ") OR st.line_level_barcode in (" + detailIds + ")) ";
                        // Order rows are matched only through their tr_batch join by batch number.
                        // A fixed print value that exists only as a line-level barcode therefore
                        // returns no order rows.
                        condn_order = condn_order + " and tr_batch.batch_no in (" + detailIds + ") ";
                    }
                    else
                    {
                        // Stock rows are picked by detail_id and order rows by their own id. The
                        // same id list is tested against both, and the filter later matches on the
                        // id column each half exposes.
                        condnst = condnst + " and st.detail_id is not null and st.detail_id in (" + detailIds + ") ";
                        // Example: the ids 'X','Y' match et_stock rows whose detail_id is X or Y,
                        // and order rows whose own id is X or Y. A stock row with detail_id X and
                        // an order row with id X would both come back with id X. drs[0] then takes
                        // whichever row the table lists first.
                        condn_order = condn_order + " and st.id in (" + detailIds + ") ";
                    }

                    // Rows from et_stock and tr_order_detail are joined with UNION ALL. Both
                    // halves must list the same columns in the same order, so a column added to
                    // one half has to be added to the other at the same place. Stock rows expose
                    // detail_id as id, while order rows expose their own st.id.
                    ds = FABDataService.GetMisc(apiData, new Query(" select '' as image_url," + item_fields + ", st.detail_id as id, st.vid, mst_item_unit.name as unit_name, " +
                                                    " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, st.mrp, ia1.name as item_attribute1_name, ia2.name as item_attribute2_name, ia3.name as item_attribute3_name, ia4.name as item_attribute4_name, ia5.name as item_attribute5_name, st.doc_rate, st.line_level_barcode as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, " +
                                                    " " + batch_fields_ext + ", '' as serial1, '' as serial2, '' as serial3, st.qty, st.pack_qty, st.gpack_qty, st.vdate, " +
                                                    " mst_location.name as location_name, mst_location.code as location_code, pack_unit.name as pack_unit_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_sub_item.sales_rate as sub_item_sales_rate, mst_sub_item.mrp as sub_item_mrp, Date_format(st.vdate, '%b-%y') as month_name, mst_brand.name as brand_name, st.sales_rate, st.remark, inv_det.remark as detail_remark, " +
                                                    " tr_linkage.parent_vno, tr_linkage.parent_vdate, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_party.name as party_name, mst_party.code as party_code, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, st.vno, " +
                                                    " sia1.name as sub_item_master_attribute1_name, sia2.name as sub_item_master_attribute2_name, sia3.name as sub_item_master_attribute3_name, sia4.name as sub_item_master_attribute4_name, sia5.name as sub_item_master_attribute5_name, inv.conv_rate, " +
                                                    " inv_det.item_master_udf1, inv_det.item_master_udf2, inv_det.item_master_udf3, inv_det.item_master_udf4, inv_det.item_master_udf5, inv.ref_no, inv.ref_date " +
                                                    " from et_stock st " +
                                                    " left outer join mst_item on mst_item.id = st.item_id " +
                                                    " left outer join mst_party on mst_party.id = st.party_id " +
                                                    " left outer join mst_item_unit on mst_item_unit.id = st.unit_id " +
                                                    " left outer join mst_item_unit pack_unit on pack_unit.id = mst_item.pack_unit_id " +
                                                    " left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
                                                    " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id " +
                                                    " left outer join mst_location on mst_location.id = st.branch_id " +
                                                    " left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id " +
                                                    " left outer join mst_item_attributes a1 on a1.id = st.attribute1_id " +
                                                    " left outer join mst_item_attributes a2 on a2.id = st.attribute2_id " +
                                                    " left outer join mst_item_attributes a3 on a3.id = st.attribute3_id " +
                                                    " left outer join mst_item_attributes a4 on a4.id = st.attribute4_id " +
                                                    " left outer join mst_item_attributes a5 on a5.id = st.attribute5_id " +
                                                    " left outer join mst_item_master_attributes ia1 on ia1.id = mst_item.attribute1_id " +
                                                    " left outer join mst_item_master_attributes ia2 on ia2.id = mst_item.attribute2_id " +
                                                    " left outer join mst_item_master_attributes ia3 on ia3.id = mst_item.attribute3_id " +
                                                    " left outer join mst_item_master_attributes ia4 on ia4.id = mst_item.attribute4_id " +
                                                    " left outer join mst_item_master_attributes ia5 on ia5.id = mst_item.attribute5_id " +
                                                    " left outer join mst_sub_item_master_attributes sia1 on sia1.id = mst_sub_item.attribute1_id " +
                                                    " left outer join mst_sub_item_master_attributes sia2 on sia2.id = mst_sub_item.attribute2_id " +
                                                    " left outer join mst_sub_item_master_attributes sia3 on sia3.id = mst_sub_item.attribute3_id " +
                                                    " left outer join mst_sub_item_master_attributes sia4 on sia4.id = mst_sub_item.attribute4_id " +
                                                    " left outer join mst_sub_item_master_attributes sia5 on sia5.id = mst_sub_item.attribute5_id " +
                                                    " left outer join tr_invoice_detail inv_det on inv_det.id = st.detail_id " +
                                                    " left outer join tr_invoice inv on inv.id = inv_det.vid " +
                                                    " left outer join tr_batch on tr_batch.detail_id = st.detail_id " +
                                                    " left outer join mst_brand on mst_brand.id = mst_item.brand_id " +
                                                    " left outer join tr_linkage on (tr_linkage.detail_id = st.detail_id and ifnull(tr_linkage.cancel_flag, 0) = 0) " +
                                                    " where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' " + condnst +
                                                    " UNION ALL " +
                                                    " select '' as image_url," + item_fields + ", st.id, st.vid, mst_item_unit.name as unit_name, " +
                                                        "  mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, st.mrp, " +
                                                        " ia1.name as item_attribute1_name, ia2.name as item_attribute2_name, ia3.name as item_attribute3_name, ia4.name as item_attribute4_name, ia5.name as item_attribute5_name, " +
                                                        " st.rate as doc_rate, '' as unique_barcode, a1.name as attribute1, a2.name as attribute2, a3.name as attribute3, a4.name as attribute4, a5.name as attribute5, " +
                                                        " " + batch_fields_ext + ", '' as serial1, '' as serial2, '' as serial3, st.qty, st.pack_qty, st.gpack_qty, tr_order.vdate, " +
                                                        " mst_location.name as location_name, mst_location.code as location_code, pack_unit.name as pack_unit_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_sub_item.sales_rate as sub_item_sales_rate, mst_sub_item.mrp as sub_item_mrp, Date_format(tr_order.vdate, '%b-%y') as month_name, mst_brand.name as brand_name, 0 as sales_rate, st.remark, st.remark as detail_remark, " +
                                                        " tr_linkage.parent_vno, tr_linkage.parent_vdate, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_party.name as party_name, mst_party.code as party_code, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, tr_order.vno, " +
                                                        " sia1.name as sub_item_master_attribute1_name, sia2.name as sub_item_master_attribute2_name, sia3.name as sub_item_master_attribute3_name, sia4.name as sub_item_master_attribute4_name, sia5.name as sub_item_master_attribute5_name, tr_order.conv_rate, " +
                                                        " st.item_master_udf1, st.item_master_udf2, st.item_master_udf3, st.item_master_udf4, st.item_master_udf5, tr_order.ref_no, tr_order.ref_date " +
                                                    " from tr_order_detail st " +
                                                    " left outer join tr_order on tr_order.id = st.vid " +
                                                    " left outer join mst_party on mst_party.id = tr_order.party_id " +
                                                    " left outer join mst_item on mst_item.id = st.item_id " +
                                                    " left outer join mst_item_unit on mst_item_unit.id = st.unit_id " +
                                                    " left outer join mst_item_unit pack_unit on pack_unit.id = st.pack_unit_id " +
                                                    " left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
                                                    " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id " +
                                                    " left outer join mst_location on mst_location.id = tr_order.branch_id " +
                                                    " left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id " +
                                                    " left outer join mst_item_attributes a1 on a1.id = st.attribute1_id " +
                                                    " left outer join mst_item_attributes a2 on a2.id = st.attribute2_id " +
                                                    " left outer join mst_item_attributes a3 on a3.id = st.attribute3_id " +
                                                    " left outer join mst_item_attributes a4 on a4.id = st.attribute4_id " +
                                                    " left outer join mst_item_attributes a5 on a5.id = st.attribute5_id " +
                                                    " left outer join mst_item_master_attributes ia1 on ia1.id = mst_item.attribute1_id " +
                                                    " left outer join mst_item_master_attributes ia2 on ia2.id = mst_item.attribute2_id " +
                                                    " left outer join mst_item_master_attributes ia3 on ia3.id = mst_item.attribute3_id " +
                                                    " left outer join mst_item_master_attributes ia4 on ia4.id = mst_item.attribute4_id " +
                                                    " left outer join mst_item_master_attributes ia5 on ia5.id = mst_item.attribute5_id " +
                                                    " left outer join mst_sub_item_master_attributes sia1 on sia1.id = mst_sub_item.attribute1_id " +
                                                    " left outer join mst_sub_item_master_attributes sia2 on sia2.id = mst_sub_item.attribute2_id " +
                                                    " left outer join mst_sub_item_master_attributes sia3 on sia3.id = mst_sub_item.attribute3_id " +
                                                    " left outer join mst_sub_item_master_attributes sia4 on sia4.id = mst_sub_item.attribute4_id " +
                                                    " left outer join mst_sub_item_master_attributes sia5 on sia5.id = mst_sub_item.attribute5_id " +
                                                    " left outer join tr_batch on tr_batch.detail_id = st.id " +
                                                    " left outer join mst_brand on mst_brand.id = mst_item.brand_id " +
                                                    " left outer join tr_linkage on (tr_linkage.detail_id = st.id and ifnull(tr_linkage.cancel_flag, 0) = 0) " +
                                                    " where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' " + condn_order
                                                    , "" +
                                                    " select '' as image_url," + item_fields + ", st.detail_id as id, st.vid, mst_item_unit.name as unit_name, " +
                                                        " mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, st.mrp, " +
                                                        " (select name from mst_item_master_attributes where id = mst_item.attribute1_id) as item_attribute1_name, " +
                                                        " (select name from mst_item_master_attributes where id = mst_item.attribute2_id) as item_attribute2_name, " +
                                                        " (select name from mst_item_master_attributes where id = mst_item.attribute3_id) as item_attribute3_name, " +
                                                        " (select name from mst_item_master_attributes where id = mst_item.attribute4_id) as item_attribute4_name, " +
                                                        " (select name from mst_item_master_attributes where id = mst_item.attribute5_id) as item_attribute5_name, " +
                                                        " st.doc_rate, st.line_level_barcode as unique_barcode, " +
                                                        " (select name from mst_item_attributes where id = st.attribute1_id) as attribute1, " +
                                                        " (select name from mst_item_attributes where id = st.attribute2_id) as attribute2, " +
                                                        " (select name from mst_item_attributes where id = st.attribute3_id) as attribute3, " +
                                                        " (select name from mst_item_attributes where id = st.attribute4_id) as attribute4, " +
                                                        " (select name from mst_item_attributes where id = st.attribute5_id) as attribute5, " +
                                                        " " + batch_fields_ext + ", '' as serial1, '' as serial2, '' as serial3, st.qty, st.pack_qty, st.gpack_qty, st.vdate, " +
                                                        " mst_location.name as location_name, mst_location.code as location_code, pack_unit.name as pack_unit_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_sub_item.sales_rate as sub_item_sales_rate, mst_sub_item.mrp as sub_item_mrp, GetMonth(st.vdate) as month_name, mst_brand.name as brand_name, st.sales_rate, st.remark, inv_det.remark as detail_remark, " +
                                                        " tr_linkage.parent_vno, tr_linkage.parent_vdate, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_party.name as party_name, mst_party.code as party_code, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, st.vno, " +
                                                        " '' as sub_item_master_attribute1_name, '' as sub_item_master_attribute2_name, '' as sub_item_master_attribute3_name, '' as sub_item_master_attribute4_name, '' as sub_item_master_attribute5_name, inv.conv_rate, " +
                                                        " inv_det.item_master_udf1, inv_det.item_master_udf2, inv_det.item_master_udf3, inv_det.item_master_udf4, inv_det.item_master_udf5, inv.ref_no, inv.ref_date " +
                                                        " from ((( ((((((((((et_stock st " +
                                                        " left outer join mst_item on mst_item.id = st.item_id) " +
                                                        " left outer join mst_party on mst_party.id = st.party_id) " +
                                                        " left outer join mst_item_unit on mst_item_unit.id = st.unit_id) " +
                                                        " left outer join mst_item_unit pack_unit on pack_unit.id = mst_item.pack_unit_id) " +
                                                        " left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
                                                        " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id) " +
                                                        " left outer join mst_location on mst_location.id = st.branch_id) " +
                                                        " left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id) " +
                                                        " left outer join tr_invoice_detail inv_det on inv_det.id = st.detail_id) " +
                                                        " left outer join tr_invoice inv on inv.id = inv_det.vid) " +
                                                        " left outer join tr_batch on tr_batch.detail_id = st.detail_id) " +
                                                        " left outer join mst_brand on mst_brand.id = mst_item.brand_id) " +
                                                        " left outer join tr_linkage on (tr_linkage.detail_id = st.detail_id and val(tr_linkage.cancel_flag & '') = 0)) " +
                                                        " where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' " + condnst +
                                                        " UNION ALL " +
                                                        " select '' as image_url," + item_fields + ", st.id, st.vid, mst_item_unit.name as unit_name, " +
                                                        "mst_item_group.name as group_name, mst_item_group.code as group_code, mst_item_category.name as item_category_name, st.mrp,  " +
                                                        " (select name from mst_item_master_attributes where id = mst_item.attribute1_id) as item_attribute1_name, " +
                                                        " (select name from mst_item_master_attributes where id = mst_item.attribute2_id) as item_attribute2_name, " +
                                                        " (select name from mst_item_master_attributes where id = mst_item.attribute3_id) as item_attribute3_name, " +
                                                        " (select name from mst_item_master_attributes where id = mst_item.attribute4_id) as item_attribute4_name, " +
                                                        " (select name from mst_item_master_attributes where id = mst_item.attribute5_id) as item_attribute5_name, " +
                                                        " st.rate as doc_rate, '' as unique_barcode, " +
                                                        " (select name from mst_item_attributes where id = st.attribute1_id) as attribute1, " +
                                                        " (select name from mst_item_attributes where id = st.attribute2_id) as attribute2, " +
                                                        " (select name from mst_item_attributes where id = st.attribute3_id) as attribute3, " +
                                                        " (select name from mst_item_attributes where id = st.attribute4_id) as attribute4, " +
                                                        " (select name from mst_item_attributes where id = st.attribute5_id) as attribute5, " +
                                                        " " + batch_fields_ext + ", '' as serial1, '' as serial2, '' as serial3, st.qty, st.pack_qty, st.gpack_qty, tr_order.vdate, " +
                                                        " mst_location.name as location_name, mst_location.code as location_code, pack_unit.name as pack_unit_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_sub_item.sales_rate as sub_item_sales_rate, mst_sub_item.mrp as sub_item_mrp, GetMonth(tr_order.vdate) as month_name, mst_brand.name as brand_name, 0 as sales_rate, st.remark, st.remark as detail_remark,  " +
                                                        " tr_linkage.parent_vno, tr_linkage.parent_vdate, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_party.name as party_name, mst_party.code as party_code, mst_party.udf1 as party_udf1, mst_party.udf2 as party_udf2, mst_party.udf3 as party_udf3, mst_party.udf4 as party_udf4, mst_party.udf5 as party_udf5, tr_order.vno, " +
                                                        " '' as sub_item_master_attribute1_name, '' as sub_item_master_attribute2_name, '' as sub_item_master_attribute3_name, '' as sub_item_master_attribute4_name, '' as sub_item_master_attribute5_name, tr_order.conv_rate, " +
                                                        " st.item_master_udf1, st.item_master_udf2, st.item_master_udf3, st.item_master_udf4, st.item_master_udf5, tr_order.ref_no, tr_order.ref_date " +
                                                        " from (( ((((((((((tr_order_detail st " +
                                                        " left outer join tr_order on tr_order.id = st.vid) " +
                                                        " left outer join mst_party on mst_party.id = tr_order.party_id) " +
                                                        " left outer join mst_item on mst_item.id = st.item_id) " +
                                                        " left outer join mst_item_unit on mst_item_unit.id = st.unit_id) " +
                                                        " left outer join mst_item_unit pack_unit on pack_unit.id = st.pack_unit_id) " +
                                                        " left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
                                                        " left outer join mst_item_category on mst_item_category.id = mst_item.item_category_id) " +
                                                        " left outer join mst_location on mst_location.id = tr_order.branch_id) " +
                                                        " left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id) " +
                                                        " left outer join tr_batch on tr_batch.detail_id = st.id) " +
                                                        " left outer join mst_brand on mst_brand.id = mst_item.brand_id) " +
                                                        " left outer join tr_linkage on (tr_linkage.detail_id = st.id and val(tr_linkage.cancel_flag & '') = 0)) " +
                                                        " where st.enterprise_id = '" + apiData.enterprise_id + "' and st.company_id = '" + apiData.company_id + "' " + condn_order
                                                    ), DatabaseType.Online, out error, false);
                }


                // Only an error from the main query aborts the call. If the company query fails,
                // the result simply has no CompanyData table.
                if (!string.IsNullOrWhiteSpace(error) == true)
                {
                    // When the label query fails, its message is returned as is and the company
                    // query never runs. Nothing has been serialised yet, and ret is dropped in
                    // favour of this new ERROR object.
                    return new ABServiceRetObject(APIReturnCode.ERROR, error);
                }

                // dtComp stays null unless the company query succeeds and returns data. Every
                // later use checks it for null before adding it to the result.
                DataTable dtComp = null;
                // A null vat_gst_status is treated as 0 and maps to 'Register'; values other than
                // 0, 1 or 2 give ''. The state code is looked up by matching the state name, not
                // an id.
                DataSet dsComp = FABDataService.GetMisc(apiData, " Select ifnull(ent_company.address, '') as address, ent_company.tan, ent_company.establishment_code, ent_company.custom_license_no, ent_company.pan, ent_company.cin, ent_company.company_logo, ent_company.company_name as company_name, ent_company.phone as CompanyPhone, ent_company.email as CompanyEmail," +
                                "ent_company.print_name as company_print_name, ent_company.short_name as company_short_name, ent_company.print_address as company_print_address," +
                                "(Case IFNULL(ent_company.vat_gst_status, 0) " +
                                " when 0 then 'Register' " +
                                " when 1 then 'Unregister' " +
                                " when 2 then 'CompositeScheme' " +
                                " else '' end) as vat_gst_status," +
                                "ent_company.id as company_id,  " +
                                " ent_company.vat_gst_no as gst_no, ent_company.state as state_name,  " +
                                " mst_company_state.code as state_code, " +
                                " ent_company.country as country_name, " +
                                " ent_company.website, ent_company.drug_license_no, ent_company.other_license_caption1, ent_company.other_license_caption2, ent_company.other_license_value1, ent_company.other_license_value2 " +
                                "From ent_company " +
                                "LEFT OUTER JOIN mst_state mst_company_state ON mst_company_state.name = ent_company.state " +
                                " where ent_company.enterprise_id = '" + apiData.enterprise_id + "' and ent_company.id = '" + apiData.company_id + "'", DatabaseType.Online, out error, false);
                // Both conditions are needed: an empty error string with an empty result still
                // leaves dtComp null, and the label data is returned without company details.
                if (string.IsNullOrWhiteSpace(error) == true && ABConvert.IsEmptyDataSet(dsComp) == false)
                {
                    // The loop rewrites every row returned, although the query filters on a single
                    // company id, so normally one row is touched.
                    foreach (DataRow dr in dsComp.Tables[0].Rows)
                    {
                        // The stored country value is replaced with the name returned by
                        // GetCountryInfo.
                        dr["country_name"] = GetCountryInfo(ABConvert.ToString(dr["country_name"])).name;
                    }
                    // The table is renamed before it is copied into the result. DataTable.Copy
                    // keeps the table name, so each copy carries the name CompanyData that layouts
                    // and JSON readers look for.
                    dsComp.Tables[0].TableName = "CompanyData";
                    // dtComp still belongs to dsComp, which is why every later add uses
                    // dtComp.Copy() instead of the table itself.
                    dtComp = dsComp.Tables[0];
                }

                // The label rows table is named MainData and the company table CompanyData.
                // barcode_description is added before the empty check, so even an empty result
                // carries that column in its schema.
                ds.Tables[0].TableName = "MainData";
                // Columns.Add with only a name creates a string column, and every existing row
                // starts with DBNull in it. The column sits last in the schema, after all the
                // columns the query returned.
                ds.Tables[0].Columns.Add("barcode_description");

                // When nothing matched, the schema and company data are still returned with OK,
                // and no PDF is produced.
                if (ABConvert.IsEmptyDataSet(ds) == true)
                {
                    // Company data is added only if its query succeeded. Otherwise the empty
                    // result holds the MainData table alone.
                    if (dtComp != null)
                    {
                        // A DataTable can belong to only one DataSet at a time. dtComp is still
                        // owned by dsComp, so adding it directly would throw, and a copy is added
                        // instead.
                        ds.Tables.Add(dtComp.Copy());
                    }
                    // The schema is written from the DataSet as it stands, so it lists MainData
                    // with its added column and, when present, CompanyData.
                    ret.WriteDatasetSchema(ds);
                    // The serialised DataSet holds the empty MainData table, so the caller still
                    // receives column names even with no label rows.
                    ret.JsonDataTable = ABConvert.ClassToJson(ds);
                    // An empty match is reported as success, not as an error. The caller has to
                    // inspect the row count to tell that nothing will print.
                    ret.ReturnCode = APIReturnCode.OK;
                    // This early return passes through the same AbGeneralFunction.ReturnOK call as
                    // the main success path at the end of the method.
                    return AbGeneralFunction.ReturnOK(ret);
                }

                // URLs are updated before the rows are copied out, so every repeated label carries
                // the updated values.
                ModifyDataset_PrintDocument_UpdateURL(apiData, ds);

                // Copying and then clearing keeps the column schema without the rows. Labels are
                // then appended in the order of the request, one row per copy.
                DataTable dt = ds.Tables[0].Copy();
                // dt is a standalone table named MainData with the added barcode_description
                // column. Clearing its rows does not affect ds.Tables[0], which stays intact for
                // the lookups below.
                dt.Rows.Clear();

                // The voucher_type test picks the same list the id string was built from. For
                // fixed prints, the lookup column depends on barcode_type; for other vouchers it
                // is always the id column.
                if (info.voucher_type == AbMenuMaster.FIX_BARCODE_PRINT)
                {
                    // Entries are walked in request order. Each one searches the full query result
                    // rather than the rows already copied, so a value requested several times is
                    // found each time.
                    foreach (FixBarcodeInfo d in info.fix_detail)
                    {
                        // The filter stays empty only when barcode_type matches none of the cases
                        // below. DataTable.Select with an empty expression returns every row, and
                        // in that case the first row of the result would be used.
                        string filter = "";
                        // Doubling single quotes keeps the value one literal in the DataTable
                        // filter expression, the same escaping rule used for the SQL list. For the
                        // value O'K the filter reads item_code = 'O''K'.
                        string filterValue = ABConvert.ToString(d.value).Replace("'", "''");

                        // The column chosen here must be the one the matching query exposes for
                        // the fixed print value. Otherwise no row matches, and the entry prints
                        // nothing.
                        if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ITEM_MASTER_ITEM)
                        {
                            // item_code is mst_item.code, the same column the item master query
                            // filtered on for fixed prints.
                            filter = "item_code = '" + filterValue + "'";
                        }
                        else if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ITEM_MASTER_SUB_ITEM)
                        {
                            // For sub-items, item_fields_ssi aliases mst_sub_item.code as
                            // item_code, so the same filter text works for this branch.
                            filter = "item_code = '" + filterValue + "'";
                        }
                        else if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ITEM_LEDGER_SERIALNO)
                        {
                            // search_val is md.value_1, the serial number the serial query
                            // filtered on.
                            filter = "search_val = '" + filterValue + "'";
                        }
                        else if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ITEM_LEDGER_TAGNO)
                        {
                            // search_val holds the tag number in the tag query.
                            filter = "search_val = '" + filterValue + "'";
                        }
                        else if (info.barcode_type == AbBarcodeTypeNew.BARCODE_FROM_ET_BARCODE)
                        {
                            // search_val holds et_barcode.barcode in the barcode query.
                            filter = "search_val = '" + filterValue + "'";
                        }
                        else if (info.barcode_type == AbBarcodeTypeNew.DEFAULT)
                        {
                            // The default type matches either the batch number or the line-level
                            // barcode, mirroring the condition used in the query.
                            filter = "batch_no = '" + filterValue + "' OR unique_barcode = '" + filterValue + "'";
                        }

                        // Only the first matching row is used, even if the filter matches several.
                        // If the same value is requested twice, its labels are printed twice.
                        DataRow[] drs = ds.Tables[0].Select(filter);
                        // An entry with no matching row is skipped. It adds no labels and does not
                        // shift the position of the labels that follow.
                        if (drs == null)
                        {
                            // continue moves on to the next requested value without touching dt.
                            continue;
                        }
                        // An empty array means the query returned no row for this value, for
                        // example a code that does not belong to the current company.
                        if (drs.Length <= 0)
                        {
                            // As with the null case, nothing is added and the remaining entries
                            // keep their order.
                            continue;
                        }
                        // One row is added per copy; for qty 3, three identical rows are added. A
                        // qty of zero or less adds nothing for that entry.
                        for (int j = 1; j <= d.qty; j++)
                        {
                            // NewRow gives a row with dt's schema. That schema matches the source
                            // table because dt was copied from it.
                            DataRow drNew = dt.NewRow();
                            // Assigning ItemArray copies every column value in order, including
                            // barcode_description, which is still empty in the source row.
                            drNew.ItemArray = drs[0].ItemArray;
                            // Rows are appended at the end, so labels appear in the order of the
                            // request and then of the copy count.
                            dt.Rows.Add(drNew);
                        }
                    }
                }
                else
                {
                    // Walks info.detail in request order. The match is on the exact id, so an id
                    // missing from the query result yields no labels for that entry.
                    foreach (AbGetBarcodePrintDataInputDetail d in info.detail)
                    {
                        // The match is on the id column each query exposes, so for the default
                        // type it is the stock detail_id or the order row id.
                        DataRow[] drs = ds.Tables[0].Select("id = '" + ABConvert.ToString(d.id).Replace("'", "''") + "'");
                        
                        // Entries whose id matched no row are skipped, and the loop moves on to
                        // the next requested id.
                        if (drs == null)
                        {
                            // Skipping here leaves dt unchanged for this entry.
                            continue;
                        }
                        // An empty match array means the query returned no row with this id for
                        // the current company.
                        if (drs.Length <= 0)
                        {
                            // The remaining entries still run, so one missing id does not stop the
                            // others from printing.
                            continue;
                        }

                        // nos gives the copy count. Only this path sets barcode_description; rows
                        // for fixed prints leave it empty.
                        for (int j = 1; j <= d.nos; j++)
                        {
                            // Example: nos 2 with the description Front gives two identical rows,
                            // both with barcode_description set to Front. A zero or negative nos
                            // adds no rows.
                            DataRow drNew = dt.NewRow();
                            // Each copy starts from a fresh row, so the rows are independent and
                            // can carry different values if later code changes them.
                            drNew.ItemArray = drs[0].ItemArray;
                            // The description is written after the copy, so it replaces the empty
                            // value taken from the source row.
                            drNew["barcode_description"] = d.barcode_description;
                            // The row joins dt, whose name is MainData, right after any earlier
                            // copies for the same entry.
                            dt.Rows.Add(drNew);
                        }
                    }
                }

                // The query result is replaced by the repeated rows, so the returned data and the
                // PDF show only the requested copies.
                ds.Tables.Clear();
                // dt is copied rather than added directly, and the copy keeps the name MainData.
                // The rebuilt DataSet therefore holds the label rows as its first table.
                ds.Tables.Add(dt.Copy());

                // Company data is appended only when its query succeeded, as on the empty-result
                // path.
                if (dtComp != null)
                {
                    // The company table goes in after the label table, so Tables[0] stays the
                    // label rows. The PDF check and the vid lookup below both rely on that
                    // position.
                    ds.Tables.Add(dtComp.Copy());
                }
                // The schema is written before JSON serialisation, so both describe the same
                // tables.
                ret.WriteDatasetSchema(ds);


                // The JSON is stored on ret before any PDF work starts. If the PDF part fails, ret
                // is not returned, and neither is this JSON.
                ret.JsonDataTable = ABConvert.ClassToJson(ds);


                // A PDF is rendered only when format_id is a valid GUID and at least one label
                // row exists. Otherwise only the data is returned.
                if (AbValidateData.IsValidGUID(info.format_id) == true && ds.Tables[0].Rows.Count > 0)
                {
                    // vid depends on the branch that ran. Ledger rows carry a voucher id, while
                    // item or sub-item master rows carry the item or sub-item id, which those
                    // queries alias as vid. Only the first row's value is used, even when the
                    // labels come from several vouchers.
                    string vid = ABConvert.ToString(ds.Tables[0].Rows[0]["vid"]);
                    // The format lookup always uses the fixed barcode print menu, whatever the
                    // voucher type. vid comes from the first label row.
                    ABServiceRetObject retX = GetPrintFormatDetailNew(AbMenuMaster.FIX_BARCODE_PRINT.GetHashCode(), vid, info.format_id, false);
                    // Any code other than OK stops the PDF step. The label JSON already stored on
                    // ret is then not returned.
                    if (retX.ReturnCode != APIReturnCode.OK)
                    {
                        // retX is handed back as is, with its own code and message, so the caller
                        // sees the format lookup's error rather than ERROR.
                        return retX;
                    }

                    // When format_id is empty and the lookup returned a message, that message is
                    // stored as format_id on the info object passed in.
                    if(info.format_id == "" && retX.Message != "")
                    {
                        // The stored value is not read again within this method.
                        info.format_id = retX.Message;
                    }
                    // IDValue holds the path for the temporary PDF, and JsonDataTableExtn holds
                    // the layout file to load.
                    string tmpfilename = retX.IDValue;
                    // formatid names a layout file path, not a GUID. It is passed straight to
                    // XtraReport.FromFile.
                    string formatid = retX.JsonDataTableExtn;

                    // Custom report functions are registered before the layout loads, so
                    // expressions in the layout can resolve them when the document is created.
                    AbReportCustomFunction.RegisterReportFunction();

                    // This first instance is created only so that BeginUpdate can be called on it.
                    XtraReport report = new XtraReport();
                    // BeginUpdate acts on this first instance only.
                    report.BeginUpdate();
                    // Disposing right after BeginUpdate discards this first instance. The variable
                    // is then replaced by the report loaded from the layout file, which is the one
                    // bound and exported.
                    report.Dispose();
                    // The second argument is passed as true to FromFile. If loading throws, the
                    // outer catch reports it as ERROR.
                    report = XtraReport.FromFile(formatid, true);
                    // A null report stops the call before any data is bound or any file is
                    // written.
                    if (report == null)
                    {
                        // This returns before anything is exported, so ret and its JSON are
                        // discarded.
                        return new ABServiceRetObject(APIReturnCode.ERROR, "report is null");
                    }
                    // The whole DataSet is bound, so the layout can reach both MainData and
                    // CompanyData by table name.
                    try
                    {
                        // Binding the whole DataSet rather than one table lets the layout pick
                        // MainData or CompanyData by name.
                        report.DataSource = ds;
                        // CreateDocument builds the pages from the bound rows, so ExportToPdf must
                        // come after it.
                        report.CreateDocument();
                        // The PDF is written to the temporary path from the format lookup. The
                        // size-capped read below reads it back from that path.
                        report.ExportToPdf(tmpfilename);
                        // EndUpdate is called only when creation and export both succeeded. On
                        // failure the catch below disposes the report instead.
                        report.EndUpdate();
                    }
                    catch
                    {
                        // The loaded report is disposed before the exception leaves this block, so
                        // the outer catch does not have to.
                        report.Dispose();
                        // A bare throw keeps the original exception and stack trace, so the outer
                        // catch logs the real cause.
                        throw;
                    }


                    // isExceeded is set by FileToByteArray through its out parameter.
                    bool isExceeded = false;
                    // The PDF is read back with a size cap. If it is larger than
                    // ABConvert.MaxArrayLength, the report is disposed and FILESIZEEXCEEDED is
                    // returned with no document.
                    ret.DocumentFile = ABConvert.FileToByteArray(tmpfilename, ABConvert.MaxArrayLength, out isExceeded);

                    // When the cap is exceeded, the bytes read so far are not returned.
                    if (isExceeded == true)
                    {
                        // The report is disposed on this path before returning.
                        if (report != null)
                        {
                            // Dispose releases the report's resources before the early return.
                            report.Dispose();
                            // Setting the variable to null keeps the dispose step below from
                            // running a second time on the same object.
                            report = null;
                        }

                        // This new object carries only the code and message, so the label JSON and
                        // any PDF bytes on ret are not returned.
                        return new ABServiceRetObject(APIReturnCode.FILESIZEEXCEEDED, "PDF File Size Exceeded");
                    }

                    // GetFileName keeps the part after the last directory separator. For
                    // dir\label.pdf it returns label.pdf.
                    string filename = Path.GetFileName(tmpfilename);

                    // The full temporary path goes in JsonDataTableExtn and the bare file name in
                    // IDValue.
                    ret.JsonDataTableExtn = tmpfilename;
                    // IDValue and JsonDataTableExtn have swapped roles compared with retX, where
                    // IDValue held the path and JsonDataTableExtn the layout file.
                    ret.IDValue = filename;

                    // On success the report is disposed here once its PDF has been read.
                    if (report != null)
                    {
                        // DocumentFile already holds the PDF bytes, so disposing the report does
                        // not affect the result.
                        report.Dispose();
                        // Clearing the reference matches the early-return path above.
                        report = null;
                    }
                }

                // OK is reached either with no PDF, when format_id was not a valid GUID or no
                // labels matched, or with DocumentFile filled.
                ret.ReturnCode = APIReturnCode.OK;

                // The result passes through AbGeneralFunction.ReturnOK on both this path and the
                // empty-result path.
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                // Every exception is logged and returned as ERROR with its message, so callers
                // never receive a thrown exception.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                // The message starts with the method name and a newline, followed by the exception
                // text, so callers can see where the failure happened.
                return new ABServiceRetObject(APIReturnCode.ERROR, "API: GetBarcodePrintData" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
