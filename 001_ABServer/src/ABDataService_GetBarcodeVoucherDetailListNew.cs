/*
 * Returns, as a JSON table, the label rows for barcode printing, built from one SQL query picked
 * by the requested barcode type and voucher type. The method first checks that voucher ids were
 * given where the chosen query needs them. It then loads the caller's enterprise and company
 * context and turns the comma-separated ids into a quoted SQL in-list. After that it runs exactly
 * one matching query through FABDataService.GetMisc. Every query returns the same 22 columns,
 * filling '' , 0 or null where its source has no such field, so the client always gets one row
 * shape. A server error, an empty result or an exception each end in a distinct return code
 * instead of data.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data;
using ABGeneral;
using Integration;
using SendGrid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;
using RestSharp;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Only location_id and warehouse_id matter for the Stock voucher type, and only when
        /// company setup turns on multi-location or warehouse management. voucher_ids is a
        /// comma-separated list of voucher (or, for BOM production, production) ids. The result is
        /// an ABServiceRetObject: InvalidInput, Error, NoRecordExists, or OK with JsonDataTable
        /// filled.
        /// </summary>
        public ABServiceRetObject GetVoucherDetailListNew(AbBarcodeTypeNew barcode_type, AbBarcodeVoucherType voucher_type, string voucher_ids, string location_id, string warehouse_id)
        {
            // Voucher ids are optional only for the Item and SubItem barcode types and for the
            // Stock, JewellerySoldOut and JewellerySoldIn voucher types. Those paths either read
            // master or stock tables or are exempted here. Every other combination filters on vid
            // in (...) and must have at least one id. For example, barcode_type Voucher with
            // voucher_type Delivery and a blank voucher_ids is rejected before any database work.
            if (barcode_type != AbBarcodeTypeNew.Item && barcode_type != AbBarcodeTypeNew.SubItem && voucher_type != AbBarcodeVoucherType.Stock && voucher_type != AbBarcodeVoucherType.JewellerySoldOut && voucher_type != AbBarcodeVoucherType.JewellerySoldIn)
            {
                // string.IsNullOrWhiteSpace already covers null, so the first test adds nothing
                // but keeps the intent plain. Whitespace-only input such as "  " is rejected just
                // like null.
                if (voucher_ids == null || string.IsNullOrWhiteSpace(voucher_ids))
                {
                    // Returned before retObj exists, so no extended data is loaded and nothing is
                    // logged for bad input.
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : voucher_ids");
                }
            }

            // Starts as a generic Error and is handed to GetExtendedData below. If that call
            // yields nothing, this same object is what the caller receives. It is only switched to
            // a success result at the end through ReturnOK.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // Filled by GetMisc through its out parameter. It is the only signal of a
            // database-side failure, since GetMisc does not throw for it here.
            string serverError = "";

            // Everything from context loading to JSON conversion is inside the try, so any
            // exception becomes an Error result with the method name instead of escaping the
            // service call.
            try
            {
                // Supplies enterprise_id and company_id for every WHERE clause and the company
                // setup used for the location filters. Every query below scopes its rows to these
                // two ids.
                var extDataObj = APIExtendedData.GetExtendedData(retObj, false, "");
                // With no context there is no enterprise or company to filter by, so the method
                // stops and returns retObj as it now stands.
                if (extDataObj == null) return retObj;

                // Stays null if no branch below matches, for example barcode_type Voucher with a
                // voucher_type that has no case. That null then reaches the empty-data check
                // further down.
                DataSet ds = null;

                // Single quotes and backslashes are removed from the raw list before it is wrapped
                // in quotes and spliced into the SQL text. An id such as ab'c becomes abc. A null
                // list is treated as empty, because the Item, SubItem and Stock paths may
                // legitimately pass no ids.
                voucher_ids = (voucher_ids ?? "").Replace("'", "").Replace("\\", "");
                // Wraps every comma-separated id in single quotes for use inside in (...). For
                // example, 10,20,30 becomes '10','20','30'. Spaces are kept, so "10, 20" becomes
                // '10',' 20' and the second id will not match a stored 20. An empty list becomes
                // the single literal '', which is built even on paths that never use it.
                voucher_ids = "'" + voucher_ids.Replace(",", "','") + "'";

                // The Stock voucher type is tested before any barcode_type case, so it takes
                // precedence. For example, barcode_type Item with voucher_type Stock runs the
                // et_stock query in the final else below, not the mst_item query further down.
                // Within this block, barcode_type picks between the et_barcode table, the
                // multi-MRP detail table and the et_stock table.
                if (voucher_type == AbBarcodeVoucherType.Stock)
                {
                    // Extra AND conditions appended to the Stock queries. It starts empty, so with
                    // neither setup option on, stock from every branch and warehouse of the
                    // company is returned.
                    string locationWhereClause = "";

                    // The branch filter is added only for multi-location companies.
                    // ABConvert.ToGuid normalises location_id before it is embedded, so the SQL
                    // compares against a GUID string rather than the raw argument.
                    if (ServerStatic.GetCompanyGeneralSetup(extDataObj).is_multi_location)
                    {
                        // Leading space and "and" let this be concatenated straight after the
                        // vtype condition in both SQL dialects.
                        locationWhereClause = locationWhereClause + " and st.branch_ID = '" + ABConvert.ToGuid(location_id) + "'";
                    }

                    // The warehouse filter is independent of the location filter: a company can
                    // get either one, both or neither. For example, multi-location on and
                    // warehouses None gives only the branch_ID condition.
                    if (ServerStatic.GetCompanyInventorySetup(extDataObj).manage_warehouse_option != ABWarehouseOption.None)
                    {
                        // Appended after any branch condition, so with both on the clause reads "
                        // and st.branch_ID = '...' and st.warehouse_ID = '...'".
                        locationWhereClause = locationWhereClause + " and st.warehouse_ID = '" + ABConvert.ToGuid(warehouse_id) + "'";
                    }

                    // For an enum, GetHashCode derives from its underlying value; for an
                    // int-backed enum this is the value itself. This number is compared with the
                    // vtype column of the stock tables. The Barcode case below does not use it and
                    // filters on the Stock code from AbMenuMaster instead.
                    int vtype_int = voucher_type.GetHashCode();

                    // Stock labels taken from the et_barcode table: per-barcode line data with up
                    // to five attribute names resolved from mst_item_attributes.
                    if (barcode_type == AbBarcodeTypeNew.Barcode)
                    {
                        // Each Query is given two texts for the same request in two SQL dialects.
                        // The first uses flat left joins and ifnull. The second uses parenthesised
                        // nested joins, iif and val(x & '') in the Access SQL style. Any change to
                        // the columns, joins or filters must be made in both. The
                        // ifnull(print_barcode, 0) = 1 test keeps only items flagged for barcode
                        // printing; a row whose item does not join gets null, which counts as 0
                        // and is dropped. The boolean passed last to GetMisc is the same in every
                        // call in this method.
                        ds = FABDataService.GetMisc(extDataObj, new Query(@"select st.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, '' as sub_item_name, '' as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, st.barcode as line_barcode, st.gpack_qty, st.pack_qty, st.qty, st.mrp, st.sales_rate, st.wholesale_rate, '' as batch_no, null as expiry_date, a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name " +
" from et_barcode st " +
" left outer join mst_item on mst_item.id = st.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_item_attributes a1 on a1.id = st.attrib_id_1 " +
" left outer join mst_item_attributes a2 on a2.id = st.attrib_id_2 " +
" left outer join mst_item_attributes a3 on a3.id = st.attrib_id_3 " +
" left outer join mst_item_attributes a4 on a4.id = st.attrib_id_4 " +
" left outer join mst_item_attributes a5 on a5.id = st.attrib_id_5 " +
" where st.enterprise_id = '" + extDataObj.enterprise_id + "' and st.company_id = '" + extDataObj.company_id + "' " +
" and st.vtype = " + AbMenuMaster.Stock.GetHashCode() + locationWhereClause + @" and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by mst_item.name ", @" select st.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, '' as sub_item_name, '' as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, st.barcode as line_barcode, st.gpack_qty, st.pack_qty, st.qty, st.mrp, st.sales_rate, st.wholesale_rate, '' as batch_no, null as expiry_date, a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name " +
" from (((((((et_barcode st " +
" left outer join mst_item on mst_item.id = st.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_item_attributes a1 on a1.id = st.attrib_id_1) " +
" left outer join mst_item_attributes a2 on a2.id = st.attrib_id_2) " +
" left outer join mst_item_attributes a3 on a3.id = st.attrib_id_3) " +
" left outer join mst_item_attributes a4 on a4.id = st.attrib_id_4) " +
" left outer join mst_item_attributes a5 on a5.id = st.attrib_id_5) " +
" where st.enterprise_id = '" + extDataObj.enterprise_id + "' and st.company_id = '" + extDataObj.company_id + "' " +
" and st.vtype = " + AbMenuMaster.Stock.GetHashCode() + locationWhereClause + " and val(mst_item.print_barcode & '') = 1 " +
" order by mst_item.name "), DatabaseType.Online, out serverError, true);
                    }
                    else if (barcode_type == AbBarcodeTypeNew.Mrp)
                    {
                        // Stock labels from the multi-MRP detail table: value_1 is returned as the
                        // line barcode and sales_price fills both the sales and wholesale rate
                        // columns. gpack_qty is fixed at 0 and attributes are blank. This query
                        // filters by vtype_int and print_barcode only; locationWhereClause is not
                        // appended here.
                        ds = FABDataService.GetMisc(extDataObj, new Query(@"select i.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, i.value_1 as line_barcode, 0 as gpack_qty, i.pack_qty, i.qty, i.mrp, i.sales_price as sales_rate, i.sales_price as wholesale_rate, '' as batch_no, null as expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from et_stock_multi_detail i " +
" left outer join et_stock st on st.id = i.stock_id " +
" left outer join mst_item on mst_item.id = i.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_sub_item on mst_sub_item.id = i.sub_item_id " +
" where i.enterprise_id = '" + extDataObj.enterprise_id + "' and i.company_id = '" + extDataObj.company_id + "' " +
" and i.vtype = " + vtype_int + @" and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by mst_item.name ", @" select i.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, i.value_1 as line_barcode, 0 as gpack_qty, i.pack_qty, i.qty, i.mrp, i.sales_price as sales_rate, i.sales_price as wholesale_rate, '' as batch_no, null as expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from ((((et_stock_multi_detail i " +
" left outer join et_stock st on st.id = i.stock_id) " +
" left outer join mst_item on mst_item.id = i.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_sub_item on mst_sub_item.id = i.sub_item_id) " +
" where i.enterprise_id = '" + extDataObj.enterprise_id + "' and i.company_id = '" + extDataObj.company_id + "' " +
" and i.vtype = " + vtype_int + @" and val(mst_item.print_barcode & '') = 1 " +
" order by mst_item.name "), DatabaseType.Online, out serverError, true);
                    }
                    else
                    {
                        // Default Stock case, for every barcode_type other than Barcode and Mrp.
                        // It reads et_stock, with optional batch data. The id is the batch id when
                        // a batch row joined and the stock row id otherwise. A stock row with
                        // several matching batches therefore yields one label row per batch, each
                        // with its own batch number and expiry date. MRP here comes from the item
                        // master, not the stock row.
                        ds = FABDataService.GetMisc(extDataObj, new Query(@"select (case when et_batch.id is not null then et_batch.id else st.id end) as id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, st.line_level_barcode as line_barcode, st.gpack_qty, st.pack_qty, st.qty, mst_item.mrp, st.sales_rate, st.wholesale_rate, et_batch.batch_no, et_batch.expiry_date, a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name " +
" from et_stock st " +
" left outer join mst_item on mst_item.id = st.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id " +
" left outer join et_batch on (et_batch.detail_id = st.detail_id and et_batch.item_id = st.item_id and ifnull(et_batch.sub_item_id, '') = ifnull(st.sub_item_id, '')) " +
" left outer join mst_item_attributes a1 on a1.id = st.attribute1_id " +
" left outer join mst_item_attributes a2 on a2.id = st.attribute2_id " +
" left outer join mst_item_attributes a3 on a3.id = st.attribute3_id " +
" left outer join mst_item_attributes a4 on a4.id = st.attribute4_id " +
" left outer join mst_item_attributes a5 on a5.id = st.attribute5_id " +
" where st.enterprise_id = '" + extDataObj.enterprise_id + "' and st.company_id = '" + extDataObj.company_id + "' " +
" and st.vtype = " + vtype_int + locationWhereClause + @" and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by mst_item.name ", @" select iif(et_batch.id is not null, et_batch.id, st.id) as id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, st.line_level_barcode as line_barcode, st.gpack_qty, st.pack_qty, st.qty, mst_item.mrp, st.sales_rate, st.wholesale_rate, et_batch.batch_no, et_batch.expiry_date, a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name " +
" from (((((((((et_stock st " +
" left outer join mst_item on mst_item.id = st.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_sub_item on mst_sub_item.id = st.sub_item_id) " +
" left outer join et_batch on et_batch.detail_id = st.detail_id) " +
" left outer join mst_item_attributes a1 on a1.id = st.attribute1_id) " +
" left outer join mst_item_attributes a2 on a2.id = st.attribute2_id) " +
" left outer join mst_item_attributes a3 on a3.id = st.attribute3_id) " +
" left outer join mst_item_attributes a4 on a4.id = st.attribute4_id) " +
" left outer join mst_item_attributes a5 on a5.id = st.attribute5_id) " +
" where st.enterprise_id = '" + extDataObj.enterprise_id + "' and st.company_id = '" + extDataObj.company_id + "' " +
" and st.vtype = " + vtype_int + locationWhereClause + " and val(mst_item.print_barcode & '') = 1 " +
" order by mst_item.name "), DatabaseType.Online, out serverError, true);
                    }
                }
                else if (barcode_type == AbBarcodeTypeNew.Item)
                {
                    // Item master labels with no voucher involved. Every company item flagged for
                    // barcode printing gives one row with qty fixed at 1 and wholesale_rate equal
                    // to sales_rate. Line, batch and attribute fields are blank, and rows are
                    // ordered by item name.
                    ds = FABDataService.GetMisc(extDataObj, new Query(@"select i.id, i.name as item_name, i.code as item_code, mst_item_group.name as group_name, '' as sub_item_name, '' as sub_item_code, i.barcode as item_barcode, i.packet_barcode as item_packet_barcode, '' as line_barcode, 0 as gpack_qty, 0 as pack_qty, 1 as qty, i.mrp, i.sales_rate, i.sales_rate as wholesale_rate, '' as batch_no, null as expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from mst_item i " +
" left outer join mst_item_group on mst_item_group.id = i.group_id " +
" where i.enterprise_id = '" + extDataObj.enterprise_id + "' and i.company_id = '" + extDataObj.company_id + "' " +
" and ifnull(i.print_barcode, 0) = 1 " +
" order by i.name ", @" select i.id, i.name as item_name, i.code as item_code, mst_item_group.name as group_name, '' as sub_item_name, '' as sub_item_code, i.barcode as item_barcode, i.packet_barcode as item_packet_barcode, '' as line_barcode, 0 as gpack_qty, 0 as pack_qty, 1 as qty, i.mrp, i.sales_rate, i.sales_rate as wholesale_rate, '' as batch_no, null as expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from mst_item i " +
" left outer join mst_item_group on mst_item_group.id = i.group_id " +
" where i.enterprise_id = '" + extDataObj.enterprise_id + "' and i.company_id = '" + extDataObj.company_id + "' " +
" and val(i.print_barcode & '') = 1 " +
" order by i.name "), DatabaseType.Online, out serverError, true);
                }
                else if (barcode_type == AbBarcodeTypeNew.SubItem)
                {
                    // Sub-item master labels. Unlike every other query here there is no
                    // print_barcode filter, so all sub-items of the company are returned. The
                    // parent item supplies the item name, code and group. The sub-item's own
                    // barcode fills item_barcode, and qty is fixed at 1.
                    ds = FABDataService.GetMisc(extDataObj, new Query(@"select i.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, i.name as sub_item_name, i.code as sub_item_code, i.barcode as item_barcode, '' as item_packet_barcode, '' as line_barcode, 0 as gpack_qty, 0 as pack_qty, 1 as qty, i.mrp, i.sales_rate, i.sales_rate as wholesale_rate, '' as batch_no, null as expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from mst_sub_item i " +
" left outer join mst_item on mst_item.id = i.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" where i.enterprise_id = '" + extDataObj.enterprise_id + "' and i.company_id = '" + extDataObj.company_id + "' " +
" order by i.name ", @" select i.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, i.name as sub_item_name, i.code as sub_item_code, i.barcode as item_barcode, '' as item_packet_barcode, '' as line_barcode, 0 as gpack_qty, 0 as pack_qty, 1 as qty, i.mrp, i.sales_rate, i.sales_rate as wholesale_rate, '' as batch_no, null as expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from ((mst_sub_item i " +
" left outer join mst_item on mst_item.id = i.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" where i.enterprise_id = '" + extDataObj.enterprise_id + "' and i.company_id = '" + extDataObj.company_id + "' " +
" order by i.name "), DatabaseType.Online, out serverError, true);
                }
                else if (barcode_type == AbBarcodeTypeNew.Mrp)
                {
                    // Multi-MRP lines limited to the given vouchers through vid in (...). The
                    // columns are the same as the Stock multi-MRP case above, but there is no
                    // et_stock join and no vtype filter.
                    ds = FABDataService.GetMisc(extDataObj, new Query(@"select i.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, i.value_1 as line_barcode, 0 as gpack_qty, i.pack_qty, i.qty, i.mrp, i.sales_price as sales_rate, i.sales_price as wholesale_rate, '' as batch_no, null as expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from et_stock_multi_detail i " +
" left outer join mst_item on mst_item.id = i.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_sub_item on mst_sub_item.id = i.sub_item_id " +
" where i.enterprise_id = '" + extDataObj.enterprise_id + "' and i.company_id = '" + extDataObj.company_id + "' " +
" and i.vid in (" + voucher_ids + @") and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by mst_item.name ", @" select i.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, i.value_1 as line_barcode, 0 as gpack_qty, i.pack_qty, i.qty, i.mrp, i.sales_price as sales_rate, i.sales_price as wholesale_rate, '' as batch_no, null as expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from (((et_stock_multi_detail i " +
" left outer join mst_item on mst_item.id = i.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_sub_item on mst_sub_item.id = i.sub_item_id) " +
" where i.enterprise_id = '" + extDataObj.enterprise_id + "' and i.company_id = '" + extDataObj.company_id + "' " +
" and i.vid in (" + voucher_ids + ") and val(mst_item.print_barcode & '') = 1 " +
" order by mst_item.name "), DatabaseType.Online, out serverError, true);
                }
                else if (barcode_type == AbBarcodeTypeNew.Jewellery)
                {
                    // Jewellery detail lines for the given vouchers. The tag number becomes the
                    // line barcode and the weight is returned in the qty column, so a client
                    // reading qty gets a weight for this type. The single rate fills both sales
                    // and wholesale columns.
                    ds = FABDataService.GetMisc(extDataObj, new Query(@" select i.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, '' as sub_item_name, '' as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, i.tag_no as line_barcode, 0 as gpack_qty, 0 as pack_qty, i.weight as qty, i.mrp, i.rate as sales_rate, i.rate as wholesale_rate, '' as batch_no, null as expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from tr_jwellery_detail i " +
" left outer join mst_item on mst_item.id = i.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" where i.enterprise_id = '" + extDataObj.enterprise_id + "' and i.company_id = '" + extDataObj.company_id + "' " +
" and i.vid in (" + voucher_ids + @") and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by mst_item.name ", @" select i.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, '' as sub_item_name, '' as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, i.tag_no as line_barcode, 0 as gpack_qty, 0 as pack_qty, i.weight as qty, i.mrp, i.rate as sales_rate, i.rate as wholesale_rate, '' as batch_no, null as expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from ((tr_jwellery_detail i " +
" left outer join mst_item on mst_item.id = i.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" where i.enterprise_id = '" + extDataObj.enterprise_id + "' and i.company_id = '" + extDataObj.company_id + "' " +
" and i.vid in (" + voucher_ids + ") and val(mst_item.print_barcode & '') = 1 " +
" order by mst_item.name "), DatabaseType.Online, out serverError, true);
                }
                else if (barcode_type == AbBarcodeTypeNew.Barcode)
                {
                    // Barcode records limited to the given vouchers. Barcode, qty and all three
                    // rates come from the et_barcode row, and the five attribute names are
                    // resolved from its attribute ids. Pack quantities are fixed at 0.
                    ds = FABDataService.GetMisc(extDataObj, new Query(@"select b.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, '' as sub_item_name, '' as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, b.barcode as line_barcode, 0 as gpack_qty, 0 as pack_qty, b.qty, b.mrp, b.sales_rate, b.wholesale_rate, '' as batch_no, null as expiry_date, a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name " +
" from et_barcode b " +
" left outer join mst_item on mst_item.id = b.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_item_attributes a1 on a1.id = b.attrib_id_1 " +
" left outer join mst_item_attributes a2 on a2.id = b.attrib_id_2 " +
" left outer join mst_item_attributes a3 on a3.id = b.attrib_id_3 " +
" left outer join mst_item_attributes a4 on a4.id = b.attrib_id_4 " +
" left outer join mst_item_attributes a5 on a5.id = b.attrib_id_5 " +
" where b.enterprise_id = '" + extDataObj.enterprise_id + "' and b.company_id = '" + extDataObj.company_id + "' " +
" and b.vid in (" + voucher_ids + @") and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by mst_item.name ", @" select b.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, '' as sub_item_name, '' as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, b.barcode as line_barcode, 0 as gpack_qty, 0 as pack_qty, b.qty, b.mrp, b.sales_rate, b.wholesale_rate, '' as batch_no, null as expiry_date, a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name " +
" from (((((((et_barcode b " +
" left outer join mst_item on mst_item.id = b.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_item_attributes a1 on a1.id = b.attrib_id_1) " +
" left outer join mst_item_attributes a2 on a2.id = b.attrib_id_2) " +
" left outer join mst_item_attributes a3 on a3.id = b.attrib_id_3) " +
" left outer join mst_item_attributes a4 on a4.id = b.attrib_id_4) " +
" left outer join mst_item_attributes a5 on a5.id = b.attrib_id_5) " +
" where b.enterprise_id = '" + extDataObj.enterprise_id + "' and b.company_id = '" + extDataObj.company_id + "' " +
" and b.vid in (" + voucher_ids + ") and val(mst_item.print_barcode & '') = 1 " +
" order by mst_item.name "), DatabaseType.Online, out serverError, true);
                }
                else if (barcode_type == AbBarcodeTypeNew.Voucher)
                {
                    // Voucher labels read from the detail table of the document kind named by
                    // voucher_type. These queries order by vid then sequence, so labels come out
                    // in voucher order and, within a voucher, in line order. The one exception is
                    // BOM production, ordered by item name. A voucher_type with no case here
                    // leaves ds null.
                    if (voucher_type == AbBarcodeVoucherType.Delivery)
                    {
                        // Delivery lines with batch data joined on the detail id. A line with
                        // several batch rows therefore appears once per batch. mrp and
                        // wholesale_rate come from the line, while sales_rate comes from the item
                        // master.
                        ds = FABDataService.GetMisc(extDataObj, new Query(@"select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, det.line_level_barcode as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, det.wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from tr_delivery_detail det " +
" left outer join mst_item on mst_item.id = det.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id " +
" left outer join tr_batch on tr_batch.detail_id = det.id " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + @") and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by det.vid, det.sequence ", @" select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, det.line_level_barcode as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, det.wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from ((((tr_delivery_detail det " +
" left outer join mst_item on mst_item.id = det.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id) " +
" left outer join tr_batch on tr_batch.detail_id = det.id) " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + ") and val(mst_item.print_barcode & '') = 1 " +
" order by det.vid, det.sequence "), DatabaseType.Online, out serverError, true);
                    }
                    else if (voucher_type == AbBarcodeVoucherType.MaterialAdjustment || voucher_type == AbBarcodeVoucherType.CreditNote)
                    {
                        // MaterialAdjustment and CreditNote share this table. The extra ri_tag = 0
                        // condition is the only filter here beyond vouchers, company and
                        // print_barcode. Rows whose ri_tag is anything other than 0 are left out.
                        ds = FABDataService.GetMisc(extDataObj, new Query(@"select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, det.line_level_barcode as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, det.wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from tr_material_adjustment_detail det " +
" left outer join mst_item on mst_item.id = det.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id " +
" left outer join tr_batch on tr_batch.detail_id = det.id " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + @") and ifnull(mst_item.print_barcode, 0) = 1 " +
" and ri_tag = 0 " +
" order by det.vid, det.sequence ", @" select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, det.line_level_barcode as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, det.wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from ((((tr_material_adjustment_detail det " +
" left outer join mst_item on mst_item.id = det.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id) " +
" left outer join tr_batch on tr_batch.detail_id = det.id) " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + ") and val(mst_item.print_barcode & '') = 1 " +
" and ri_tag = 0 " +
" order by det.vid, det.sequence "), DatabaseType.Online, out serverError, true);
                    }
                    else if (voucher_type == AbBarcodeVoucherType.Job)
                    {
                        // Job work lines: there is no line barcode, so line_barcode is '' and
                        // wholesale_rate is fixed at 0. sales_rate comes from the item master.
                        ds = FABDataService.GetMisc(extDataObj, new Query(@"select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, '' as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, 0 as wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from tr_jobwork_detail det " +
" left outer join mst_item on mst_item.id = det.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id " +
" left outer join tr_batch on tr_batch.detail_id = det.id " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + @") and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by det.vid, det.sequence ", @" select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, '' as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, 0 as wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from ((((tr_jobwork_detail det " +
" left outer join mst_item on mst_item.id = det.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id) " +
" left outer join tr_batch on tr_batch.detail_id = det.id) " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + ") and val(mst_item.print_barcode & '') = 1 " +
" order by det.vid, det.sequence "), DatabaseType.Online, out serverError, true);
                    }
                    else if (voucher_type == AbBarcodeVoucherType.BOMProduction)
                    {
                        // Filters on det.id rather than det.vid, so voucher_ids here must hold
                        // production record ids. The finished item and finish_qty supply the item
                        // and quantity. Batches join on tr_batch.vid = det.id rather than on a
                        // detail id, and sub-item and pack columns are fixed blanks or zeros.
                        ds = FABDataService.GetMisc(extDataObj, new Query(@"select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, '' as sub_item_name, '' as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, '' as line_barcode, 0 as gpack_qty, 0 as pack_qty, det.finish_qty as qty, det.mrp, mst_item.sales_rate, 0 as wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from tr_bom_production det " +
" left outer join mst_item on mst_item.id = det.finish_item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join tr_batch on tr_batch.vid = det.id " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.id in (" + voucher_ids + @") and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by mst_item.name ", @" select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, '' as sub_item_name, '' as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, '' as line_barcode, 0 as gpack_qty, 0 as pack_qty, det.finish_qty as qty, det.mrp, mst_item.sales_rate, 0 as wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from (((tr_bom_production det " +
" left outer join mst_item on mst_item.id = det.finish_item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join tr_batch on tr_batch.vid = det.id) " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.id in (" + voucher_ids + ") and val(mst_item.print_barcode & '') = 1 " +
" order by mst_item.name "), DatabaseType.Online, out serverError, true);
                    }
                    else if (voucher_type == AbBarcodeVoucherType.Order)
                    {
                        // Order lines: the line's own barcode column fills line_barcode, and the
                        // item master's sales_rate is returned as both the sales and wholesale
                        // rate.
                        ds = FABDataService.GetMisc(extDataObj, new Query(@"select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, det.barcode as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, mst_item.sales_rate as wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from tr_order_detail det " +
" left outer join mst_item on mst_item.id = det.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id " +
" left outer join tr_batch on tr_batch.detail_id = det.id " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + @") and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by det.vid, det.sequence ", @" select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, det.barcode as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, mst_item.sales_rate as wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from ((((tr_order_detail det " +
" left outer join mst_item on mst_item.id = det.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id) " +
" left outer join tr_batch on tr_batch.detail_id = det.id) " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + ") and val(mst_item.print_barcode & '') = 1 " +
" order by det.vid, det.sequence "), DatabaseType.Online, out serverError, true);
                    }
                    else if (voucher_type == AbBarcodeVoucherType.InvoiceCustomer || voucher_type == AbBarcodeVoucherType.DirectInvoiceSupplier || voucher_type == AbBarcodeVoucherType.InvoiceSupplier)
                    {
                        // Customer invoices, direct supplier invoices and supplier invoices all
                        // read tr_invoice_detail, so one query serves all three. Any further
                        // filtering by invoice kind would have to come from the voucher ids
                        // supplied.
                        ds = FABDataService.GetMisc(extDataObj, new Query(@"select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, det.line_level_barcode as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, det.wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from tr_invoice_detail det " +
" left outer join mst_item on mst_item.id = det.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id " +
" left outer join tr_batch on tr_batch.detail_id = det.id " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + @") and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by det.vid, det.sequence ", @" select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, det.line_level_barcode as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, det.wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from ((((tr_invoice_detail det " +
" left outer join mst_item on mst_item.id = det.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id) " +
" left outer join tr_batch on tr_batch.detail_id = det.id) " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + ") and val(mst_item.print_barcode & '') = 1 " +
" order by det.vid, det.sequence "), DatabaseType.Online, out serverError, true);
                    }
                    else if (voucher_type == AbBarcodeVoucherType.ProductionFloorMaterial)
                    {
                        // Production floor material lines: no line barcode and a fixed 0 wholesale
                        // rate, with the same item, sub-item and batch joins as the other voucher
                        // detail queries.
                        ds = FABDataService.GetMisc(extDataObj, new Query(@"select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, '' as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, 0 as wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from tr_production_floor_material_detail det " +
" left outer join mst_item on mst_item.id = det.item_id " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id " +
" left outer join tr_batch on tr_batch.detail_id = det.id " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + @") and ifnull(mst_item.print_barcode, 0) = 1 " +
" order by det.vid, det.sequence ", @" select det.id, mst_item.name as item_name, mst_item.code as item_code, mst_item_group.name as group_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code, mst_item.barcode as item_barcode, mst_item.packet_barcode as item_packet_barcode, '' as line_barcode, det.gpack_qty, det.pack_qty, det.qty, det.mrp, mst_item.sales_rate, 0 as wholesale_rate, tr_batch.batch_no, tr_batch.expiry_date, '' as attribute1_name, '' as attribute2_name, '' as attribute3_name, '' as attribute4_name, '' as attribute5_name " +
" from ((((tr_production_floor_material_detail det " +
" left outer join mst_item on mst_item.id = det.item_id) " +
" left outer join mst_item_group on mst_item_group.id = mst_item.group_id) " +
" left outer join mst_sub_item on mst_sub_item.id = det.sub_item_id) " +
" left outer join tr_batch on tr_batch.detail_id = det.id) " +
" where det.enterprise_id = '" + extDataObj.enterprise_id + "' and det.company_id = '" + extDataObj.company_id + "' " +
" and det.vid in (" + voucher_ids + ") and val(mst_item.print_barcode & '') = 1 " +
" order by det.vid, det.sequence "), DatabaseType.Online, out serverError, true);
                    }
                }

                // Checked before the empty-data test, so a failed query reports its own error text
                // rather than a misleading NoRecordExists.
                if (!string.IsNullOrWhiteSpace(serverError))
                {
                    // The database error text is passed to the client as the message, without the
                    // method name that the exception path adds.
                    return new ABServiceRetObject(APIReturnCode.Error, serverError);
                }

                // Reached with ds null when no branch matched, or with a result that has no rows.
                // Both cases give the same NoRecordExists reply to the caller.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    // NoRecordExists is a separate code from Error, so a client can tell "nothing
                    // to print" apart from a failure.
                    return new ABServiceRetObject(APIReturnCode.NoRecordExists, "Data Not Exist");
                }

                // Only the first table is serialised; every branch issues exactly one SELECT, so
                // that is the whole result.
                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                // Hands the filled retObj to ReturnOK. That helper produces the success reply,
                // replacing the Error code retObj was created with.
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // The exception is logged with the current method before a reply is built, so the
                // log keeps the full exception while the caller gets only its message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                // The method name is written as a literal here, so it must be updated by hand if
                // the method is renamed. The message puts that name and the exception message on
                // separate lines.
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + "GetVoucherDetailListNew" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
