/*
 * Builds an Excel export of invoice-like, POS, order and challan vouchers, or of the item and
 * party masters, and returns the workbook as bytes. ExportVoucher finds the template named for the
 * export type and checks the caller's extended data and subscription. It then hands the type to
 * one fetcher. That fetcher runs one SQL query scoped to the caller's enterprise and company, and
 * copies the result into a new table through a map from export column names to query columns. The
 * template is then copied into the export folder, the table is written into the copy, and the copy
 * is read back into the reply. Nothing is kept between calls except the files on disk, and the
 * output path depends only on the template name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using ABGeneral;

namespace ABServer
{
	internal static class FABExportService
	{
		/// <summary>
		/// Returns one of three results: an OK object carrying the filled workbook bytes, an OK
		/// object with no file when the fetcher finds nothing, or an error object. The order of
		/// steps matters. The template is checked before any query, the data is fetched before any
		/// file is touched, and the old export file is replaced only when there are rows to write.
		/// An empty period therefore leaves the previous output file as it was.
		/// </summary>
		internal static ABServiceRetObject ExportVoucher(AbExportVoucherType vtype, string from_date, string to_date)
		{
			// Starts as an Error result. It is handed to GetExtendedData and returned as it then
			// stands if no extended data comes back. Once the workbook is written it is replaced
			// by SetDataToExcel's result.
			ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
			// The same file name is used three ways: as the template name under the Import folder,
			// as the output name under the Export folder, and as the name sent back in
			// JsonDataTable. An empty or whitespace name means the type has no format, and it ends
			// the call before any date or file work.
			string excelFile = ABConvertBusiness.GetExcelFileName(vtype, "");
			if (string.IsNullOrWhiteSpace(excelFile))
				return new ABServiceRetObject(APIReturnCode.Error, "No format available for the voucher " + vtype.ToString());
			// Both dates are rewritten as strings here and parsed again inside each fetcher. The
			// invoice and POS queries then fix the day bounds themselves, while the order and
			// challan queries keep whatever time of day these strings carry. Item and party
			// exports ignore both dates.
			from_date = ABConvert.ToDateTime_DayStart(from_date);
			to_date = ABConvert.ToDateTime_DayEnd(to_date);
			// The template is looked for under the Import subdirectory. A type that has a file
			// name but no file there fails here, before any query runs.
			var formatExcelFile = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Import) + "\\" + excelFile;
			if (!File.Exists(formatExcelFile))
				return new ABServiceRetObject(APIReturnCode.Error, "Import file format not exist");

			// The output path depends only on the template name, so every export of the same type
			// writes to the same file and replaces the one before it.
			var exportFile = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Export) + "\\" + excelFile;
			// Supplies the enterprise and company ids that every query is scoped to, and the data
			// the subscription check reads.
			APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject, false);
			if (apiData == null)
				return retObject;
			// An expired subscription stops the export before any query runs, and it is reported
			// with its own return code rather than Error.
			if (FABDataService.IsSubscriptionExpired(apiData))
				return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
			DataTable dt = new DataTable();
			// Chooses the fetcher by export type. Except for challans, the export type is cast to
			// AbMenuMaster, which keeps its number. The fetchers write that number straight into
			// their SQL filter, so the number of each such export type must equal the vtype or
			// master_type stored on its records.
			switch (vtype)
			{
				case AbExportVoucherType.Invoice:
				case AbExportVoucherType.SalesReturn:
				case AbExportVoucherType.Debit_Note:
				case AbExportVoucherType.Sales_Jio_Invoice:
					// The four invoice-like kinds share one query over tr_invoice. They differ
					// only in the vtype number they filter on and in which GST enum names their
					// gst_type.
					dt = GetInvoiceData(apiData, (AbMenuMaster)vtype, from_date, to_date);
					break;
				case AbExportVoucherType.POSInvoice:
					// POS invoices read the same invoice tables, but through a separate query and
					// a column map of their own.
					dt = GetPOSInvoiceData(apiData, (AbMenuMaster)vtype, from_date, to_date);
					break;
				case AbExportVoucherType.SalesOrder:
				case AbExportVoucherType.POSEstimate:
					// Sales orders and POS estimates are read from tr_order and its detail table,
					// each filtered by its own vtype number.
					dt = GetOrderData(apiData, (AbMenuMaster)vtype, from_date, to_date);
					break;
				case AbExportVoucherType.ChallanSales:
				case AbExportVoucherType.ChallanPurchase:
				case AbExportVoucherType.CHALLAN_Transfer:
					// The challan kinds' numbers are no vtype, so each is filtered by its challan's own vtype,
					// and no other document is exported as a challan.
					dt = GetDispatchData(apiData, vtype == AbExportVoucherType.ChallanSales ? AbMenuMaster.DeliveryChallan : vtype == AbExportVoucherType.ChallanPurchase ? AbMenuMaster.PurchaseChallan : AbMenuMaster.InterbranchChallan, from_date, to_date);
					break;
				case AbExportVoucherType.Item:
					// Items are exported whole for the company, with no date filter; from_date and
					// to_date play no part here.
					dt = GetItemData(apiData, (AbMenuMaster)vtype);
					break;
				case AbExportVoucherType.Party:
				case AbExportVoucherType.LEAD_To_CUSTOMER:
					// Parties and leads share the party master table and are told apart only by
					// the master_type number passed through here.
					dt = GetPartyData(apiData, (AbMenuMaster)vtype);
					break;
				// An export type not listed above gets an error, even when a template exists for
				// it.
				default:
					return new ABServiceRetObject(APIReturnCode.Error, "Voucher Type case not considered");
			}
			// A fetcher returns null when its data set fails validation, so an invalid data set
			// and an empty one both end here as an OK result without a file. Nothing on disk has
			// been changed at this point.
			if (dt == null || dt.Rows.Count <= 0)
				return new ABServiceRetObject(APIReturnCode.OK, "No Data for given period");
			// Every export type writes its table under this one sheet name, whatever the template.
			var workSheet = "Sheet1$";
			// Resets the export folder's attributes to Normal, clearing flags such as ReadOnly on
			// the folder itself before files in it are deleted or created.
			new DirectoryInfo(Path.GetDirectoryName(exportFile)).Attributes = FileAttributes.Normal;
			FileAttributes attributes;
			// File.Delete throws on a read-only file, so the ReadOnly flag is cleared first. The
			// bit mask removes only that flag and keeps every other attribute as it was.
			if (File.Exists(exportFile))
			{
				attributes = File.GetAttributes(exportFile);
				if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					File.SetAttributes(exportFile, attributes & ~FileAttributes.ReadOnly);
				}
				File.Delete(exportFile);
			}
			// File.Copy carries the template's attributes over to the copy, so a read-only
			// template would give a read-only export; the flag is therefore cleared again before
			// the workbook is written. Overwrite is set even though the old file was just deleted,
			// so a file that appears in between does not make the copy fail.
			File.Copy(formatExcelFile, exportFile, true);
			attributes = File.GetAttributes(exportFile);
			if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				File.SetAttributes(exportFile, attributes & ~FileAttributes.ReadOnly);
			}
			// A failed write is returned as SetDataToExcel reported it. The partly written copy
			// stays in the export folder until a later export of this type with data deletes and
			// replaces it.
			retObject = ABExcelReader.SetDataToExcel(exportFile, workSheet, dt);
			if (retObject.ReturnCode != APIReturnCode.OK)
				return retObject;

			bool flush;
			// The whole workbook is read back into DocumentFile, so the reply carries the file
			// contents rather than a path.
			retObject.DocumentFile = ABConvert.FileToByteArray(exportFile, 0, out flush);
			// JsonDataTable is set to the file name, not to table data, so the caller receives the
			// bytes together with the name of the format they were built from.
			retObject.JsonDataTable = excelFile;
			return AbGeneralFunction.ReturnOK(retObject);
		}

        /// <summary>
        /// Reads POS invoices of one vtype in the date range and flattens them into one export row
        /// per query row, with header fields repeated on every line of the same voucher. The
        /// columns follow the POS layout: counter and POS customer stand in place of party.
        /// customer_phone, serial_detail, detail_free_qty and tender_detail are left blank.
        /// </summary>
        private static DataTable GetPOSInvoiceData(APIExtendedData apiData, AbMenuMaster vtype, string from_date, string to_date)
        {
            // option starts empty because it is passed as the second argument to
            // ToDateTimeFromString. It is then reused to hold the detail misc column list, and
            // finally receives GetMiscParam's out value, so these three uses must stay in this
            // order.
            string option = "";
            // The hour, minute and second digits are fixed text in these format strings, so the
            // range always spans whole days. from_date on any day gives that day at 00:00:00,
            // to_date gives its own day at 23:59:59, and both ends are included by >= and <=. The
            // values come from parsed DateTime objects, so only formatted digits and separators
            // enter the SQL text.
            string[] whereCondition = new string[] {
                " and i.vdate >= '",
                 ABConvert.ToDateTimeFromString(from_date, option).ToString("yyyy-MM-dd 00:00:00"),
                "' and i.vdate <= '",
                 ABConvert.ToDateTimeFromString(to_date, option).ToString("yyyy-MM-dd 23:59:59"),
                "'" };
            string strCond = string.Concat(whereCondition);
            // GetHashCode of the enum, which for an int-based enum is the number itself, is
            // written into the SQL as the vtype filter. For example, a vtype whose number is 7
            // appends " and i.vtype = 7".
            strCond += " and i.vtype = " + vtype.GetHashCode();
			// Detail misc columns are aliased with a det_ prefix so they stay apart from the
			// header misc columns that i.* brings in. The map reads the header ones for misc1_rate
			// and the aliased ones for detail_misc1_rate.
			option = " det.misc1_rate as det_misc1_rate,det.misc1_value as det_misc1_value, det.misc2_rate as det_misc2_rate,det.misc2_value as det_misc2_value, det.misc3_rate as det_misc3_rate,det.misc3_value as det_misc3_value ";

			// One row comes back for each detail line of each matching POS invoice, ordered by
			// voucher date and number. An invoice without lines still yields one row, with empty
			// detail fields. Every one-to-many left join multiplies rows, so a line with two
			// tr_batch rows, or two uncancelled tr_linkage rows, appears twice. Here tr_linkage
			// must match both the line and this invoice.
			DataSet dsExportData = FABDataService.GetMiscParam(apiData, " Select i.*, det.id as det_id, det.item_id, det.print_description, det.unit_id, det.qty, det.pack_unit_id, det.pack_qty, det.rate, det.amount, det.tax_id, det.taxable, det.tax_amount, det.tax_rate, " + option + ", det.gross, det.tare,  det.effective_rate, det.attribute1_id, det.attribute2_id, det.attribute3_id, det.attribute4_id, det.attribute5_id, det.service_date, det.service_location, det.posting_gl_id, det.remark as det_remark, tr_linkage.parent_vid, tr_linkage.parent_vno, tr_linkage.parent_vtype, tr_linkage.parent_vdate,  mst_document_category.name as category_name, tr_linkage.parent_detail_id, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_item_unit.name as unit_name, pack_unit.name as pack_unit_name, det.gpack_unit_id, det.gpack_qty, gpack_unit.name as gpack_unit_name, mst_tax_code.name as tax_name, A1.name as attribute1_name, A2.name as attribute2_name, A3.name as attribute3_name, A4.name as attribute4_name, A5.name as attribute5_name,  posting_gl.name as posting_gl_name, mst_location.name as branch_name, det.warehouse_id as det_warehouse_id, mst_warehouse.name as warehouse_name, mst_pos_counter.default_print_format_id, mst_party.name as party_name, det.salesman_id as det_salesman_id, mst_sales_executive.name as salesman_name, mst_agent_broker.name as agent_name,  mst_payment_terms.name as payment_term_name, mst_transporter.name as shipping_company_name, L1.name as ledger_attribute1_name, L2.name as ledger_attribute2_name, L3.name as ledger_attribute3_name, L4.name as ledger_attribute4_name, L5.name as ledger_attribute5_name,  det.mrp, mst_pos_counter.counter_no as pos_counter_name, det.promo_discount_rate, det.promo_discount_value, det.sales_return, det.sub_item_id, mst_pos_customer.name as pos_customer_name, pack_unit.decimal_digit as pack_unit_decimal_digit, gpack_unit.decimal_digit as gpack_unit_decimal_digit,  " + DataAccess.GetBatchColumns("batch") + ", " + option + ", tds_ledger.name as tds_gl_name, cash_bank_gl.name as cash_bank_gl_name, mst_sub_item.name as sub_item_name, mst_palce_of_supply.name as place_of_supply_name, det.item_master_udf1, det.item_master_udf2, det.item_master_udf3,  det.item_master_udf4, det.item_master_udf5, det.cess_rate as det_cess_rate, det.cess_amount as det_cess_amount, det.state_cess_rate as det_state_cess_rate, det.state_cess_amount as det_state_cess_amount, det.barcode, det.advance, det.igst_tax_rate, det.igst_tax_amount, det.cgst_tax_rate, det.cgst_tax_amount, det.sgst_tax_rate, det.sgst_tax_amount, mst_location.state_id as location_state_id, mst_party.billing_state_id as party_state_id,  det.free_qty, det.bundle_parent_id, (select qty from mst_item_bundle where master_item_id = (select item_id from tr_invoice_main_item where id = det.bundle_parent_id limit 1) and item_id = det.item_id limit 1) as bundle_qty, mst_process.name as process_name, mst_item.name as item_name,  einv.Irn as einv_irn, einv.SignedQRCode as einv_qrcode, einv.cancel_rsn as einv_cancel_reason, einv.cancel_dt as einv_cancel_date, einv.AckNo, einv.AckDt, mst_port.name as port_name, det.sales_rate as detail_sales_rate, det.line_level_barcode, det.wholesale_rate as detail_wholesale_rate, det.einvoice_description, det.dealer_rate as detail_dealer_rate, det.mark_up as detail_mark_up, det.warranty_month  From tr_invoice i  LEFT OUTER JOIN tr_invoice_detail det on det.vid = i.id  LEFT OUTER JOIN mst_item on mst_item.id = det.item_id  LEFT OUTER JOIN mst_sub_item on mst_sub_item.id = det.sub_item_id  LEFT OUTER JOIN mst_item_group on mst_item_group.id = mst_item.group_id  LEFT OUTER JOIN mst_item_unit on mst_item_unit.id = det.unit_id  LEFT OUTER JOIN mst_item_unit pack_unit on pack_unit.id = det.pack_unit_id  LEFT OUTER JOIN mst_item_unit gpack_unit on gpack_unit.id = det.gpack_unit_id  LEFT OUTER JOIN mst_tax_code ON mst_tax_code.id = det.tax_id  LEFT OUTER JOIN mst_item_attributes A1 ON A1.id = det.attribute1_id  LEFT OUTER JOIN mst_item_attributes A2 ON A2.id = det.attribute2_id  LEFT OUTER JOIN mst_item_attributes A3 ON A3.id = det.attribute3_id  LEFT OUTER JOIN mst_item_attributes A4 ON A4.id = det.attribute4_id  LEFT OUTER JOIN mst_item_attributes A5 ON A5.id = det.attribute5_id  LEFT OUTER JOIN mst_ledger posting_gl ON posting_gl.id = det.posting_gl_id  LEFT OUTER JOIN mst_location on mst_location.id = i.branch_id  LEFT OUTER JOIN mst_warehouse on mst_warehouse.id = det.warehouse_id  LEFT OUTER JOIN mst_party on mst_party.id = i.party_id  LEFT OUTER JOIN mst_document_category on mst_document_category.id = i.category_id  LEFT OUTER JOIN mst_sales_executive on mst_sales_executive.id = det.salesman_id  LEFT OUTER JOIN mst_agent_broker on mst_agent_broker.id = i.agent_id  LEFT OUTER JOIN mst_payment_terms on mst_payment_terms.id = i.payment_term_id  LEFT OUTER JOIN mst_transporter on mst_transporter.id = i.shipping_company_id  LEFT OUTER JOIN mst_state mst_palce_of_supply on mst_palce_of_supply.id = i.place_of_supply_id  LEFT OUTER JOIN mst_port on mst_port.id = i.port_id  LEFT OUTER JOIN tr_linkage ON (tr_linkage.detail_id = det.id and tr_linkage.vid = i.id and ifnull(tr_linkage.cancel_flag, 0) = 0)  LEFT OUTER JOIN mst_ledger_attributes L1 ON L1.id = i.ledger_attribute1_id  LEFT OUTER JOIN mst_ledger_attributes L2 ON L2.id = i.ledger_attribute2_id  LEFT OUTER JOIN mst_ledger_attributes L3 ON L3.id = i.ledger_attribute3_id  LEFT OUTER JOIN mst_ledger_attributes L4 ON L4.id = i.ledger_attribute4_id  LEFT OUTER JOIN mst_ledger_attributes L5 ON L5.id = i.ledger_attribute5_id  LEFT OUTER JOIN mst_pos_counter ON mst_pos_counter.id = i.pos_counter_id  LEFT OUTER JOIN mst_pos_customer ON mst_pos_customer.id = i.pos_customer_id  LEFT OUTER JOIN mst_ledger tds_ledger on tds_ledger.id = i.tds_gl_id  LEFT OUTER JOIN mst_ledger cash_bank_gl ON cash_bank_gl.id = i.cash_bank_gl_id  LEFT OUTER JOIN mst_item mst_process ON mst_process.id = i.process_id  LEFT OUTER JOIN tr_invoice_gsp_response einv ON einv.bill_id = i.id  LEFT OUTER JOIN tr_batch batch ON batch.detail_id = det.id  where i.enterprise_id = @1  and i.company_id = @2 " + strCond + " order by i.vdate, i.vno ", DatabaseType.Online, out option,
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));
			// Returning null here, rather than an empty table, is what ExportVoucher turns into
			// its no-data answer.
			if (AbValidateData.IsNotValidDataSet(dsExportData))
				return null;
			DataTable dtDataToExport = new DataTable();
            // Maps each export column name to the query column it copies. An empty source means
            // the column is filled by a branch in the loop below, or else left blank. Keys must be
            // unique: Add throws on a repeat, which would stop the export before any row is read.
            Dictionary<string, string> dataColumns = new Dictionary<string, string>();
            dataColumns.Add("prefix", "prefix");
            dataColumns.Add("num", "num");
            dataColumns.Add("suffix", "suffix");
            dataColumns.Add("vno", "vno");
            dataColumns.Add("vdate", "vdate");
            // counter and customer come from the POS counter and POS customer joins, not from the
            // party master.
            dataColumns.Add("counter", "pos_counter_name");
            dataColumns.Add("customer", "pos_customer_name");
            // customer_phone has no source and no branch, so it is always blank in this export.
            dataColumns.Add("customer_phone", "");
            dataColumns.Add("salesman", "salesman_name");
            dataColumns.Add("narration", "remark");
            dataColumns.Add("coupon", "coupon");
            dataColumns.Add("ref_no", "ref_no");
            dataColumns.Add("ref_date", "ref_date");
            dataColumns.Add("udf1", "udf1");
            dataColumns.Add("udf2", "udf2");
            dataColumns.Add("udf3", "udf3");
            dataColumns.Add("udf4", "udf4");
            dataColumns.Add("udf5", "udf5");
            // gst_type and tax_style have empty sources because the loop reads their raw numbers
            // itself and turns them into enum names.
            dataColumns.Add("gst_type", "");
            dataColumns.Add("bill_amount", "bill_amount"); 
            dataColumns.Add("bill_value", "bill_value");
            dataColumns.Add("misc1_rate", "misc1_rate");
            dataColumns.Add("misc1_value", "misc1_value");
            dataColumns.Add("misc2_rate", "misc2_rate");
            dataColumns.Add("misc2_value", "misc2_value");
            dataColumns.Add("misc3_rate", "misc3_rate");
            dataColumns.Add("misc3_value", "misc3_value");
            dataColumns.Add("round_off", "round_off");
            dataColumns.Add("tax_style", "");
            dataColumns.Add("ledger_attribute1", "ledger_attribute1_name");
            dataColumns.Add("ledger_attribute2", "ledger_attribute2_name");
            dataColumns.Add("ledger_attribute3", "ledger_attribute3_name");
            dataColumns.Add("ledger_attribute4", "ledger_attribute4_name");
            dataColumns.Add("ledger_attribute5", "ledger_attribute5_name");
            // detail_sequence is numbered by the loop, not read from the query.
            dataColumns.Add("detail_sequence", "");
            dataColumns.Add("detail_item", "item_name");
            dataColumns.Add("detail_sub_item", "sub_item_name");
            dataColumns.Add("detail_print_description", "print_description");
            dataColumns.Add("item_master_udf1", "item_master_udf1");
            dataColumns.Add("item_master_udf2", "item_master_udf2");
            dataColumns.Add("item_master_udf3", "item_master_udf3");
            dataColumns.Add("item_master_udf4", "item_master_udf4");
            dataColumns.Add("item_master_udf5", "item_master_udf5");
            dataColumns.Add("detail_unit", "unit_name");
            dataColumns.Add("detail_qty", "qty");
            dataColumns.Add("detail_pack_unit", "pack_unit_name");
            dataColumns.Add("detail_pack_qty", "pack_qty");
            dataColumns.Add("detail_grand_pack_unit", "gpack_unit_name");
            dataColumns.Add("detail_rate", "rate");
            dataColumns.Add("detail_amount", "amount");
            dataColumns.Add("detail_tax", "tax_name");
            dataColumns.Add("detail_taxable", "taxable");
            dataColumns.Add("detail_tax_amount", "tax_amount");
            dataColumns.Add("detail_cess_amount", "det_cess_amount");
            dataColumns.Add("detail_cess_rate", "det_cess_rate");
            dataColumns.Add("detail_tax_rate", "tax_rate");
            dataColumns.Add("detail_misc1_rate", "det_misc1_rate");
            dataColumns.Add("detail_misc1_value", "det_misc1_value");
            dataColumns.Add("detail_misc2_rate", "det_misc2_rate");
            dataColumns.Add("detail_misc2_value", "det_misc2_value");
            dataColumns.Add("detail_misc3_rate", "det_misc3_rate");
            dataColumns.Add("detail_misc3_value", "det_misc3_value");
            dataColumns.Add("detail_effective_rate", "effective_rate");
            dataColumns.Add("detail_attribute1", "attribute1_name");
            dataColumns.Add("detail_attribute2", "attribute2_name");
            dataColumns.Add("detail_attribute3", "attribute3_name");
            dataColumns.Add("detail_attribute4", "attribute4_name");
            dataColumns.Add("detail_attribute5", "attribute5_name");
            dataColumns.Add("detail_service_date", "service_date");
            dataColumns.Add("detail_service_location", "service_location");
            dataColumns.Add("detail_posting_gl", "posting_gl_name");
            dataColumns.Add("detail_remark", "det_remark");
            dataColumns.Add("detail_batch_no", "batch_no");
            dataColumns.Add("detail_expiry_date", "batch_exp_date");
            dataColumns.Add("detail_manufacturing_date", "batch_mfg_date");
            dataColumns.Add("detail_mrp", "batch_mrp");
            dataColumns.Add("detail_batch_sale_rate", "batch_sales_rate");
			// These three columns have no source and no branch, so they are exported empty.
			// detail_free_qty is blank here even though the query selects det.free_qty.
			dataColumns.Add("serial_detail", "");
			dataColumns.Add("detail_free_qty", "");
			dataColumns.Add("tender_detail", "");

			foreach (string key in dataColumns.Keys)
            {
                // Columns.Add with only a name creates a string column. Every value put in below,
                // numbers, dates and enums included, is therefore stored as its ToString text, and
                // an enum number with no named member shows as digits.
                dtDataToExport.Columns.Add(key);
            }
            // count runs over the whole result, not per voucher: two vouchers with two and three
            // lines get sequences 1 to 5.
            int count = 1;
            // On any exception in the loop, the remaining rows are skipped and the rows added so
            // far are returned as a normal table. A failure part-way through therefore shows up as
            // a shorter export rather than as an error.
            try
            {
                foreach (DataRow r in dsExportData.Tables[0].Rows)
                {
                    DataRow row = dtDataToExport.NewRow();
                    foreach (string key in dataColumns.Keys)
                    {
                        // gst_type is always named with AbSalesGSTType here; unlike the other
                        // voucher exports, there is no purchase choice. gst_type and tax_style are
                        // read by fixed column name, so both must be columns that i.* brings in
                        // from tr_invoice.
                        if (key == "detail_sequence")
                            row[key] = count;
                        else if (key == "gst_type")
                            row[key] = (AbSalesGSTType)ABConvert.ToInt32(r["gst_type"]);
                        else if (key == "tax_style")
                            row[key] = (ABTaxStyle)ABConvert.ToInt32(r["tax_style"]);
                         else if (!string.IsNullOrWhiteSpace(dataColumns[key]))
                            row[key] = r[dataColumns[key]];
                    }
                    dtDataToExport.Rows.Add(row);
                    ++count;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
            return dtDataToExport;
        }
		/// <summary>
		/// Reads invoice-like vouchers of one vtype in a date range, one export row per query row,
		/// with header values repeated on each line. Beyond the POS columns, it adds export,
		/// import, TDS and shipping header columns. It also turns the stored codes for type, return
		/// reason, shipping charge type, shipping mode, tax style and GST type into enum names.
		/// </summary>
		private static DataTable GetInvoiceData(APIExtendedData apiData, AbMenuMaster vtype, string from_date, string to_date)
		{
			string option = "";
			// As in the POS export, the day bounds are fixed in the format, so the range runs from
			// the start of from_date's day to the end of to_date's day.
			string[] whereCondition = new string[] {
                " and i.vdate >= '",
                 ABConvert.ToDateTimeFromString(from_date, option).ToString("yyyy-MM-dd 00:00:00"),
                "' and i.vdate <= '",
                 ABConvert.ToDateTimeFromString(to_date, option).ToString("yyyy-MM-dd 23:59:59"),
                "'" };
			string strCond = string.Concat(whereCondition);
			// The vtype number is the only clause that keeps SalesReturn and Debit_Note vouchers
			// apart from Invoice vouchers in the same table.
			strCond += " and i.vtype = " + vtype.GetHashCode();
			option = " det.misc1_rate as det_misc1_rate,det.misc1_value as det_misc1_value, det.misc2_rate as det_misc2_rate,det.misc2_value as det_misc2_value, det.misc3_rate as det_misc3_rate,det.misc3_value as det_misc3_value ";

			// Compared with the POS query, warehouse comes from the header's warehouse_id rather
			// than the line's, and tr_linkage is matched on the line alone. The same row
			// multiplication holds: a line with several tr_batch rows or uncancelled tr_linkage
			// rows appears once for each.
			DataSet dsExportData = FABDataService.GetMiscParam(apiData, " Select i.*, mst_location.name as branch_name, mst_warehouse.name as warehouse_name, mst_document_category.name as category_name, mst_party.name as party_name, mst_agent_broker.name as agent_name,  L1.name as ledger_attribute1_name, L2.name as ledger_attribute2_name, L3.name as ledger_attribute3_name, L4.name as ledger_attribute4_name, L5.name as ledger_attribute5_name, det.id as det_id, det.item_id,det.print_description, det.qty, det.pack_qty,det.rate,det.amount, det.taxable,det.tax_amount,det.tax_rate, det.gross, det.tare,  mst_item.name as item_name, " + option + ", det.effective_rate, det.service_date, det.service_location, det.remark as det_remark, tr_linkage.parent_vno, tr_linkage.parent_vtype, tr_linkage.parent_vdate,  tr_linkage.parent_detail_id, mst_item_unit.name as unit_name, pack_unit.name as pack_unit_name, mst_tax_code.name as tax_name, A1.name as attribute1_name, A2.name as attribute2_name, A3.name as attribute3_name, A4.name as attribute4_name, A5.name as attribute5_name,  " + DataAccess.GetBatchColumns("batch") + ", posting_gl.name as posting_gl_name, mst_sales_executive.name as salesman_name,  mst_payment_terms.name as payment_term_name, mst_transporter.name as shipping_company_name,  det.mrp, mst_pos_counter.counter_no as pos_counter_name, det.promo_discount_rate, det.promo_discount_value, det.sales_return, det.sub_item_id, mst_pos_customer.name as pos_customer_name,  tds_ledger.name as tds_gl_name, cash_bank_gl.name as cash_bank_gl_name, mst_sub_item.name as sub_item_name, mst_palce_of_supply.name as place_of_supply_name, det.item_master_udf1, det.item_master_udf2, det.item_master_udf3,  det.item_master_udf4, det.item_master_udf5, det.cess_rate as det_cess_rate, det.cess_amount as det_cess_amount,det.state_cess_rate as det_state_cess_rate, det.state_cess_amount as det_state_cess_amount, det.barcode, det.advance, det.igst_tax_rate, det.igst_tax_amount, det.cgst_tax_rate, det.cgst_tax_amount, det.sgst_tax_rate, det.sgst_tax_amount, mst_location.state_id as location_state_id, mst_party.billing_state_id as party_state_id,  det.free_qty, det.bundle_parent_id, (select qty from mst_item_bundle where master_item_id = (select item_id from tr_invoice_main_item where id = det.bundle_parent_id limit 1) and item_id = det.item_id limit 1) as bundle_qty, mst_process.name as process_name,  einv.Irn as einv_irn, einv.cancel_rsn as einv_cancel_reason, einv.cancel_dt as einv_cancel_date, mst_port.name as port_name, det.sales_rate as detail_sales_rate, det.line_level_barcode, det.wholesale_rate as detail_wholesale_rate  From tr_invoice i  LEFT OUTER JOIN tr_invoice_detail det on det.vid = i.id  LEFT OUTER JOIN mst_item on mst_item.id = det.item_id  LEFT OUTER JOIN mst_sub_item on mst_sub_item.id = det.sub_item_id  LEFT OUTER JOIN mst_item_group on mst_item_group.id = mst_item.group_id  LEFT OUTER JOIN mst_item_unit on mst_item_unit.id = det.unit_id  LEFT OUTER JOIN mst_item_unit pack_unit on pack_unit.id = det.pack_unit_id  LEFT OUTER JOIN mst_tax_code ON mst_tax_code.id = det.tax_id  LEFT OUTER JOIN mst_item_attributes A1 ON A1.id = det.attribute1_id  LEFT OUTER JOIN mst_item_attributes A2 ON A2.id = det.attribute2_id  LEFT OUTER JOIN mst_item_attributes A3 ON A3.id = det.attribute3_id  LEFT OUTER JOIN mst_item_attributes A4 ON A4.id = det.attribute4_id  LEFT OUTER JOIN mst_item_attributes A5 ON A5.id = det.attribute5_id  LEFT OUTER JOIN mst_ledger posting_gl ON posting_gl.id = det.posting_gl_id  LEFT OUTER JOIN mst_location on mst_location.id = i.branch_id  LEFT OUTER JOIN mst_warehouse on mst_warehouse.id = i.warehouse_id  LEFT OUTER JOIN mst_document_category on mst_document_category.id = i.category_id  LEFT OUTER JOIN mst_party on mst_party.id = i.party_id  LEFT OUTER JOIN mst_sales_executive on mst_sales_executive.id = det.salesman_id  LEFT OUTER JOIN mst_agent_broker on mst_agent_broker.id = i.agent_id  LEFT OUTER JOIN mst_payment_terms on mst_payment_terms.id = i.payment_term_id  LEFT OUTER JOIN mst_transporter on mst_transporter.id = i.shipping_company_id  LEFT OUTER JOIN mst_state mst_palce_of_supply on mst_palce_of_supply.id = i.place_of_supply_id  LEFT OUTER JOIN mst_port on mst_port.id = i.port_id  LEFT OUTER JOIN tr_linkage ON (tr_linkage.detail_id = det.id and ifnull(tr_linkage.cancel_flag, 0) = 0)  LEFT OUTER JOIN mst_ledger_attributes L1 ON L1.id = i.ledger_attribute1_id  LEFT OUTER JOIN mst_ledger_attributes L2 ON L2.id = i.ledger_attribute2_id  LEFT OUTER JOIN mst_ledger_attributes L3 ON L3.id = i.ledger_attribute3_id  LEFT OUTER JOIN mst_ledger_attributes L4 ON L4.id = i.ledger_attribute4_id  LEFT OUTER JOIN mst_ledger_attributes L5 ON L5.id = i.ledger_attribute5_id  LEFT OUTER JOIN tr_batch batch ON batch.detail_id = det.id  LEFT OUTER JOIN mst_pos_counter ON mst_pos_counter.id = i.pos_counter_id  LEFT OUTER JOIN mst_pos_customer ON mst_pos_customer.id = i.pos_customer_id  LEFT OUTER JOIN mst_ledger tds_ledger on tds_ledger.id = i.tds_gl_id  LEFT OUTER JOIN mst_ledger cash_bank_gl ON cash_bank_gl.id = i.cash_bank_gl_id  LEFT OUTER JOIN mst_item mst_process ON mst_process.id = i.process_id  LEFT OUTER JOIN tr_invoice_gsp_response einv ON einv.bill_id = i.id  where i.enterprise_id = @1  and i.company_id = @2 " + strCond + " order by i.vdate, i.vno ", DatabaseType.Online, out option,
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));
			if (AbValidateData.IsNotValidDataSet(dsExportData))
				return null;
			// Runs on the fetched data set before the map is applied, so any section name it
			// writes into tds_section_name is already there when the tds_section column is filled.
			FABDataService.UpdateTDSInfo(apiData, dsExportData, "tds_section_id", "", "", "tds_section_name", "");
			// Decided once from the vtype, and used only to pick the enum that names gst_type.
			bool customerCase = ABConvertBusiness.IsCustomerCase(vtype);
			DataTable dtDataToExport = new DataTable();
			Dictionary<string, string> dataColumns = new Dictionary<string, string>();
			// Header columns come first and detail_ columns after them. A key whose source is
			// empty is filled by a branch below or else left blank.
			dataColumns.Add("branch", "branch_name");
			dataColumns.Add("warehouse", "warehouse_name");
            dataColumns.Add("party_email", "party_email");
            dataColumns.Add("prefix", "prefix");
			dataColumns.Add("num", "num");
			dataColumns.Add("suffix", "suffix");
			dataColumns.Add("vno", "vno");
			dataColumns.Add("vdate", "vdate");
			dataColumns.Add("ref_no", "ref_no");
			dataColumns.Add("ref_date", "ref_date");
			dataColumns.Add("due_date", "due_date");
			dataColumns.Add("category", "category_name");
			dataColumns.Add("party", "party_name");
			dataColumns.Add("currency_code", "currency_code");
			dataColumns.Add("salesman", "salesman_name");
			dataColumns.Add("billing_address", "billing_address");
			dataColumns.Add("party_gst_no", "party_gst_no");
			dataColumns.Add("party_contact_person", "party_contact_person");
			dataColumns.Add("shipping_address", "shipping_address");
			dataColumns.Add("narration", "remark");
			dataColumns.Add("bill_value", "bill_value");
			dataColumns.Add("misc1_rate", "misc1_rate");
			dataColumns.Add("misc1_value", "misc1_value");
			dataColumns.Add("misc2_rate", "misc2_rate");
			dataColumns.Add("misc2_value", "misc2_value");
			dataColumns.Add("misc3_rate", "misc3_rate");
			dataColumns.Add("misc3_value", "misc3_value");
			dataColumns.Add("round_off", "round_off");
			dataColumns.Add("bill_amount", "bill_amount");
			dataColumns.Add("udf1", "udf1");
			dataColumns.Add("udf2", "udf2");
			dataColumns.Add("udf3", "udf3");
			dataColumns.Add("udf4", "udf4");
			dataColumns.Add("udf5", "udf5");
			dataColumns.Add("document_through", "document_through");
			dataColumns.Add("port_of_discharge", "port_of_discharge");
			dataColumns.Add("no_of_packet", "no_of_packet");
			dataColumns.Add("port_of_landing", "port_of_landing");
			dataColumns.Add("shipping_tracking_no", "shipping_tracking_no");
			dataColumns.Add("shipping_date", "shipping_date");
			dataColumns.Add("vehicle_no", "vehicle_no");
			dataColumns.Add("weight", "weight");
			dataColumns.Add("conv_rate", "conv_rate");
			dataColumns.Add("tds_gross_amount", "tds_gross_amount");
			dataColumns.Add("tds_rate", "tds_rate");
			dataColumns.Add("tds_amount", "tds_amount");
			dataColumns.Add("bill_of_entry_no", "bill_of_entry_no");
			dataColumns.Add("bill_of_entry_date", "bill_of_entry_date");
			dataColumns.Add("cha", "cha");
			dataColumns.Add("custom_duty", "custom_duty");
			dataColumns.Add("freight", "freight");
			// Export names and source names do not always match: other_overhead_exp copies
			// other_expense, and narration copies remark.
			dataColumns.Add("other_overhead_exp", "other_expense");
			dataColumns.Add("ag_bill_no", "ag_bill_no");
			dataColumns.Add("ag_bill_date", "ag_bill_date");
			dataColumns.Add("ref_vno", "ref_vno");
			dataColumns.Add("agent", "agent_name");
			dataColumns.Add("destination", "destination");
			dataColumns.Add("ledger_attribute1", "ledger_attribute1_name");
			dataColumns.Add("ledger_attribute2", "ledger_attribute2_name");
			dataColumns.Add("ledger_attribute3", "ledger_attribute3_name");
			dataColumns.Add("ledger_attribute4", "ledger_attribute4_name");
			dataColumns.Add("ledger_attribute5", "ledger_attribute5_name");
			dataColumns.Add("shipping_charges", "shipping_charges");
			dataColumns.Add("shipping_company", "shipping_company_name");
			dataColumns.Add("place_of_supply", "place_of_supply_name");
			dataColumns.Add("payment_term", "payment_term_name");
			dataColumns.Add("gst_tds_taxable", "gst_tds_taxable");
			dataColumns.Add("gst_tds_tax_rate", "gst_tds_tax_rate");
			dataColumns.Add("tds_section", "tds_section_name");
			dataColumns.Add("tds_gl", "tds_gl_name");
			dataColumns.Add("cash_bank_gl", "cash_bank_gl_name");
			// These keys are filled by the enum branches from fixed source columns; return_reason,
			// for one, reads reason_for_issue_note.
			dataColumns.Add("type", "");
			dataColumns.Add("return_reason", "");
			dataColumns.Add("shipping_charge_type", "");
			dataColumns.Add("shipping_mode", "");
			dataColumns.Add("tax_style", "");
			dataColumns.Add("gst_type", "");
			// buyer_gst_in has no source and no branch, and neither do detail_effective_rate,
			// serial_detail and tally_id further down, so all four are exported blank.
			dataColumns.Add("buyer_gst_in", "");
			dataColumns.Add("detail_sequence", "");
			dataColumns.Add("detail_item", "item_name");
			dataColumns.Add("detail_sub_item", "sub_item_name");
			dataColumns.Add("detail_print_description", "print_description");
			dataColumns.Add("item_master_udf1", "item_master_udf1");
			dataColumns.Add("item_master_udf2", "item_master_udf2");
			dataColumns.Add("item_master_udf3", "item_master_udf3");
			dataColumns.Add("item_master_udf4", "item_master_udf4");
			dataColumns.Add("item_master_udf5", "item_master_udf5");
			dataColumns.Add("detail_unit", "unit_name");
			dataColumns.Add("detail_qty", "qty");
			dataColumns.Add("detail_pack_unit", "pack_unit_name");
			dataColumns.Add("detail_pack_qty", "pack_qty");
			dataColumns.Add("detail_rate", "rate");
			dataColumns.Add("detail_amount", "amount");
			dataColumns.Add("detail_tax", "tax_name");
			dataColumns.Add("detail_taxable", "taxable");
			dataColumns.Add("detail_tax_amount", "tax_amount");
			dataColumns.Add("detail_cess_amount", "det_cess_amount");
			dataColumns.Add("detail_cess_rate", "det_cess_rate");
			dataColumns.Add("detail_tax_rate", "tax_rate");
			dataColumns.Add("detail_misc1_rate", "det_misc1_rate");
			dataColumns.Add("detail_misc1_value", "det_misc1_value");
			dataColumns.Add("detail_misc2_rate", "det_misc2_rate");
			dataColumns.Add("detail_misc2_value", "det_misc2_value");
			dataColumns.Add("detail_misc3_rate", "det_misc3_rate");
			dataColumns.Add("detail_misc3_value", "det_misc3_value");
			dataColumns.Add("detail_attribute1", "attribute1_name");
			dataColumns.Add("detail_attribute2", "attribute2_name");
			dataColumns.Add("detail_attribute3", "attribute3_name");
			dataColumns.Add("detail_attribute4", "attribute4_name");
			dataColumns.Add("detail_attribute5", "attribute5_name");
			dataColumns.Add("detail_service_date", "service_date");
			dataColumns.Add("detail_service_location", "service_location");
			dataColumns.Add("detail_posting_gl", "posting_gl_name");
			// detail_salesman and salesman both read salesman_name, which comes from the join on
			// the line's salesman_id, so the header column repeats the line's value.
			dataColumns.Add("detail_salesman", "salesman_name");
			dataColumns.Add("detail_remark", "det_remark");
			dataColumns.Add("detail_batch_no", "batch_no");
			dataColumns.Add("detail_expiry_date", "batch_exp_date");
			dataColumns.Add("detail_manufacturing_date", "batch_mfg_date");
			dataColumns.Add("detail_batch_sale_rate", "batch_sales_rate");
			dataColumns.Add("detail_mrp", "batch_mrp");
			dataColumns.Add("detail_line_level_barcode", "line_level_barcode");
			dataColumns.Add("detail_free_qty", "free_qty");
			dataColumns.Add("detail_sales_rate", "detail_sales_rate");
			dataColumns.Add("detail_effective_rate", "");
			dataColumns.Add("serial_detail", "");
			dataColumns.Add("tally_id", "");
			foreach (string key in dataColumns.Keys)
			{
				dtDataToExport.Columns.Add(key);
			}
			// count is shared by all rows, so detail_sequence numbers lines across the whole
			// export rather than restarting for each voucher.
			int count = 1;
			// Any exception, such as a fixed source column absent from i.*, ends the loop, and the
			// rows built so far are returned as if complete. ExportVoucher then writes that
			// shorter table.
			try
			{
				foreach (DataRow r in dsExportData.Tables[0].Rows)
				{
					DataRow row = dtDataToExport.NewRow();
					foreach (string key in dataColumns.Keys)
					{
						// Each enum branch reads its raw number from a fixed column name and casts
						// it. The stored result is the member name, or digits when no member has
						// that number.
						if (key == "detail_sequence")
							row[key] = count;
						else if (key == "type")
							row[key] = (AbInvoiceType)ABConvert.ToInt32(r["type"]);
						else if (key == "return_reason")
							row[key] = (ABReasonForIssueNote)ABConvert.ToInt32(r["reason_for_issue_note"]);
						else if (key == "shipping_charge_type")
							row[key] = (AbTransportationCharges)ABConvert.ToInt32(r["shipping_charge_type"]);
						else if (key == "shipping_mode")
							row[key] = (AbShippingMode)ABConvert.ToInt32(r["shipping_mode"]);
						else if (key == "tax_style")
							row[key] = (ABTaxStyle)ABConvert.ToInt32(r["tax_style"]);
						else if (key == "gst_type")
						{
							// With customerCase, a stored 1 is named by AbSalesGSTType; otherwise
							// the same 1 is named by AbPurchaseGSTType. One number can therefore
							// export as different text depending on the vtype.
							if (customerCase)
								row[key] = (AbSalesGSTType)ABConvert.ToInt32(r["gst_type"]);
							else
								row[key] = (AbPurchaseGSTType)ABConvert.ToInt32(r["gst_type"]);
						}
						else if (!string.IsNullOrWhiteSpace(dataColumns[key]))
							row[key] = r[dataColumns[key]];
					}
					dtDataToExport.Rows.Add(row);
					++count;
				}
			}
			catch (Exception ex)
			{
				var message = ex.Message;
			}
			return dtDataToExport;
		}
		/// <summary>
		/// Reads orders or POS estimates from tr_order and its lines in the range, one export row
		/// per query row, with header values repeated on each line. Its map carries order fields
		/// such as advance, cheque_no and detail_delivery_date, and converts only tax_style to an
		/// enum name.
		/// </summary>
		private static DataTable GetOrderData(APIExtendedData apiData, AbMenuMaster vtype, string from_date, string to_date)
		{
			string option = "";
			// Unlike the invoice queries, this format keeps hours, minutes and seconds, so the
			// bounds are exactly the times parsed from from_date and to_date.
			string[] whereCondition = new string[] {
                " and tr_order.vdate >= '",
                 ABConvert.ToDateTimeFromString(from_date, option).ToString("yyyy-MM-dd HH:mm:ss"),
                "' and tr_order.vdate <= '",
                 ABConvert.ToDateTimeFromString(to_date, option).ToString("yyyy-MM-dd HH:mm:ss"),
                "'" };
			string strCond = string.Concat(whereCondition);
			// The filter is the enum number compared with tr_order.vtype, so sales orders and POS
			// estimates never mix in one export.
			strCond += " and tr_order.vtype = " + vtype.GetHashCode();
			option = " det.misc1_rate as det_misc1_rate,det.misc1_value as det_misc1_value, det.misc2_rate as det_misc2_rate,det.misc2_value as det_misc2_value, det.misc3_rate as det_misc3_rate,det.misc3_value as det_misc3_value ";

			// Rows are ordered by det.sequence alone, so lines of different orders are sorted
			// together by their line sequence rather than grouped by date or voucher. There is no
			// batch join here, but a line with several uncancelled tr_linkage rows still appears
			// once for each. detail_amount later reads det_amount, the alias for the line amount.
			DataSet dsExportData = FABDataService.GetMiscParam(apiData, " Select tr_order.*, det.id as det_id, det.item_id,det.print_description,det.unit_id,det.qty,det.pack_unit_id,det.pack_qty,det.rate,det.amount as det_amount,det.tax_id,det.taxable,det.tax_amount,det.tax_rate," + option + ", det.mrp,  det.effective_rate, det.attribute1_id, det.attribute2_id, det.attribute3_id, det.attribute4_id, det.attribute5_id, det.service_date, det.service_location, det.posting_gl_id, det.remark as det_remark, tr_linkage.parent_vid, tr_linkage.parent_vno,tr_linkage.parent_vtype, tr_linkage.parent_vdate, tr_linkage.parent_detail_id, mst_item_unit.name as unit_name,  det.free_qty, pack_unit.name as pack_unit_name, mst_tax_code.name as tax_name, A1.name as attribute1_name, A2.name as attribute2_name, A3.name as attribute3_name, A4.name as attribute4_name, A5.name as attribute5_name, posting_gl.name as posting_gl_name, mst_location.name as branch_name, mst_pos_customer.name as pos_party_name, mst_sub_item.name as sub_item_name, mst_sub_item.code as sub_item_code,  mst_item_group.name as item_group_name, mst_pos_customer.gender as pos_party_gender, mst_pos_customer.dob as pos_party_dob, mst_pos_customer.address as pos_party_address, mst_pos_customer.pin as pos_party_pin, mst_pos_customer.phone as pos_party_phone, mst_pos_customer.email as pos_party_email, mst_pos_customer.shipping_address as pos_party_shipping_address,  mst_document_category.name as category_name, mst_party.name as party_name, det.sub_item_id, det.salesman_id as det_salesman_id, mst_sales_executive.name as salesman_name, mst_agent_broker.name as agent_name, mst_payment_terms.name as payment_term_name, cash_bank.name as cash_bank_gl_name, mst_pos_counter.counter_no, det.delivery_date,  det.barcode, det.item_master_udf1, det.item_master_udf2, det.item_master_udf3, det.item_master_udf4, det.item_master_udf5,det.cess_rate,det.cess_amount as det_cess_amount,det.state_cess_rate,det.state_cess_amount as det_state_cess_amount, det.igst_tax_rate, det.igst_tax_amount, det.cgst_tax_rate, det.cgst_tax_amount, det.sgst_tax_rate, det.sgst_tax_amount, mst_location.state_id as location_state_id, mst_party.billing_state_id as party_state_id, mst_item.name as item_name  From tr_order  LEFT OUTER JOIN tr_order_detail det on det.vid = tr_order.id  LEFT OUTER JOIN mst_location on mst_location.id = tr_order.branch_id  LEFT OUTER JOIN mst_document_category on mst_document_category.id = tr_order.category_id  LEFT OUTER JOIN mst_party on mst_party.id = tr_order.party_id  LEFT OUTER JOIN mst_pos_customer on mst_pos_customer.id = tr_order.pos_party_id  LEFT OUTER JOIN mst_sales_executive on mst_sales_executive.id = det.salesman_id  LEFT OUTER JOIN mst_agent_broker on mst_agent_broker.id = tr_order.agent_id  LEFT OUTER JOIN mst_payment_terms on mst_payment_terms.id = tr_order.payment_term_id  LEFT OUTER JOIN mst_ledger cash_bank ON cash_bank.id = tr_order.cash_bank_gl_id  LEFT OUTER JOIN mst_pos_counter ON mst_pos_counter.id = tr_order.counter_id  LEFT OUTER JOIN mst_item on mst_item.id = det.item_id  LEFT OUTER JOIN mst_sub_item on mst_sub_item.id = det.sub_item_id  LEFT OUTER JOIN mst_item_group on mst_item_group.id = mst_item.group_id  LEFT OUTER JOIN mst_item_unit on mst_item_unit.id = det.unit_id  LEFT OUTER JOIN mst_item_unit pack_unit on pack_unit.id = det.pack_unit_id  LEFT OUTER JOIN mst_tax_code ON mst_tax_code.id = det.tax_id  LEFT OUTER JOIN mst_item_attributes A1 ON A1.id = det.attribute1_id  LEFT OUTER JOIN mst_item_attributes A2 ON A2.id = det.attribute2_id  LEFT OUTER JOIN mst_item_attributes A3 ON A3.id = det.attribute3_id  LEFT OUTER JOIN mst_item_attributes A4 ON A4.id = det.attribute4_id  LEFT OUTER JOIN mst_item_attributes A5 ON A5.id = det.attribute5_id  LEFT OUTER JOIN mst_ledger posting_gl ON posting_gl.id = det.posting_gl_id  LEFT OUTER JOIN tr_linkage ON (tr_linkage.detail_id = det.id and ifnull(tr_linkage.cancel_flag, 0) = 0)  where tr_order.enterprise_id = @1  and tr_order.company_id = @2 " + strCond + " order by det.sequence ", DatabaseType.Online, out option,
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));
			if (AbValidateData.IsNotValidDataSet(dsExportData))
				return null;
			// Computed for the gst_type branch, which runs only if a gst_type key is added to this
			// map.
			bool customerCase = ABConvertBusiness.IsCustomerCase(vtype);
			DataTable dtDataToExport = new DataTable();
			Dictionary<string, string> dataColumns = new Dictionary<string, string>();
			dataColumns.Add("branch", "branch_name");
			dataColumns.Add("prefix", "prefix");
			dataColumns.Add("num", "num");
			dataColumns.Add("suffix", "suffix");
			dataColumns.Add("vno", "vno");
			dataColumns.Add("vdate", "vdate");
			dataColumns.Add("category", "category_name");
			dataColumns.Add("party", "party_name");
            dataColumns.Add("party_email", "party_email");
            // tally_id has no source and no branch, so it is exported blank.
            dataColumns.Add("tally_id", "");
			dataColumns.Add("currency_code", "currency_code");
			dataColumns.Add("salesman", "salesman_name");
			dataColumns.Add("ref_no", "ref_no");
			dataColumns.Add("ref_date", "ref_date");
			dataColumns.Add("agent", "agent_name");
			dataColumns.Add("billing_address", "billing_address");
			dataColumns.Add("party_gst_no", "party_gst_no");
			dataColumns.Add("party_contact_person", "party_contact_person");
			dataColumns.Add("shipping_address", "shipping_address");
			dataColumns.Add("payment_term", "payment_term_name");
			dataColumns.Add("narration", "remark");
			dataColumns.Add("bill_value", "bill_value");
			dataColumns.Add("misc1_rate", "misc1_rate");
			dataColumns.Add("misc1_value", "misc1_value");
			dataColumns.Add("misc2_rate", "misc2_rate");
			dataColumns.Add("misc2_value", "misc2_value");
			dataColumns.Add("misc3_rate", "misc3_rate");
			dataColumns.Add("misc3_value", "misc3_value");
			dataColumns.Add("round_off", "round_off");
			dataColumns.Add("bill_amount", "bill_amount");
			dataColumns.Add("udf1", "udf1");
			dataColumns.Add("udf2", "udf2");
			dataColumns.Add("udf3", "udf3");
			dataColumns.Add("udf4", "udf4");
			dataColumns.Add("udf5", "udf5");
			dataColumns.Add("conv_rate", "conv_rate");
			dataColumns.Add("tax_style", "");
			// advance and cheque_no have no source and no branch, so they are exported blank. The
			// same holds for detail_effective_rate and detail_delivery_date below, although the
			// query selects effective_rate and delivery_date for each line.
			dataColumns.Add("advance", "");
			dataColumns.Add("cash_bank_gl", "cash_bank_gl_name");
			dataColumns.Add("cheque_no", "");
			dataColumns.Add("detail_sequence", "");
			dataColumns.Add("detail_item", "item_name");
			dataColumns.Add("detail_sub_item", "sub_item_name");
			dataColumns.Add("detail_print_description", "print_description");
			dataColumns.Add("detail_unit", "unit_name");
			dataColumns.Add("detail_qty", "qty");
			dataColumns.Add("detail_pack_unit", "pack_unit_name");
			dataColumns.Add("detail_pack_qty", "pack_qty");
			dataColumns.Add("detail_rate", "rate");
			dataColumns.Add("detail_amount", "det_amount");
			dataColumns.Add("detail_tax", "tax_name");
			dataColumns.Add("detail_taxable", "taxable");
			dataColumns.Add("detail_tax_amount", "tax_amount");
			dataColumns.Add("detail_tax_rate", "tax_rate");
			dataColumns.Add("detail_misc1_rate", "det_misc1_rate");
			dataColumns.Add("detail_misc1_value", "det_misc1_value");
			dataColumns.Add("detail_misc2_rate", "det_misc2_rate");
			dataColumns.Add("detail_misc2_value", "det_misc2_value");
			dataColumns.Add("detail_misc3_rate", "det_misc3_rate");
			dataColumns.Add("detail_misc3_value", "det_misc3_value");
			dataColumns.Add("detail_effective_rate", "");
			dataColumns.Add("detail_attribute1", "attribute1_name");
			dataColumns.Add("detail_attribute2", "attribute2_name");
			dataColumns.Add("detail_attribute3", "attribute3_name");
			dataColumns.Add("detail_attribute4", "attribute4_name");
			dataColumns.Add("detail_attribute5", "attribute5_name");
			dataColumns.Add("detail_service_date", "service_date");
			dataColumns.Add("detail_service_location", "service_location");
			dataColumns.Add("detail_posting_gl", "posting_gl_name");
			dataColumns.Add("detail_remark", "det_remark");
			dataColumns.Add("detail_free_qty", "free_qty");
			dataColumns.Add("detail_delivery_date", "");
			foreach (string key in dataColumns.Keys)
			{
				dtDataToExport.Columns.Add(key);
			}

			int count = 1;
			// No try block wraps this loop, so an exception from any row leaves GetOrderData and
			// ExportVoucher before any file is written.
			foreach (DataRow r in dsExportData.Tables[0].Rows)
			{
				DataRow row = dtDataToExport.NewRow();
				foreach (string key in dataColumns.Keys)
				{
					// A branch acts only when its key is in dataColumns; in this map, that means
					// detail_sequence and tax_style. Adding a key such as type to the map turns
					// its branch on, and the branch then reads a column of that fixed name from
					// tr_order.*.
					if (key == "detail_sequence")
						row[key] = count;
					else if (key == "type")
						row[key] = (AbInvoiceType)ABConvert.ToInt32(r["type"]);
					else if (key == "return_reason")
						row[key] = (ABReasonForIssueNote)ABConvert.ToInt32(r["reason_for_issue_note"]);
					else if (key == "shipping_charge_type")
						row[key] = (AbTransportationCharges)ABConvert.ToInt32(r["shipping_charge_type"]);
					else if (key == "shipping_mode")
						row[key] = (AbShippingMode)ABConvert.ToInt32(r["shipping_mode"]);
					else if (key == "tax_style")
						row[key] = (ABTaxStyle)ABConvert.ToInt32(r["tax_style"]);
					else if (key == "gst_type")
					{
						if (customerCase)
							row[key] = (AbSalesGSTType)ABConvert.ToInt32(r["gst_type"]);
						else
							row[key] = (AbPurchaseGSTType)ABConvert.ToInt32(r["gst_type"]);
					}
					else if (!string.IsNullOrWhiteSpace(dataColumns[key]))
						row[key] = r[dataColumns[key]];
				}
				dtDataToExport.Rows.Add(row);
				++count;
			}
			return dtDataToExport;
		}
		/// <summary>
		/// Reads every party of one master_type for the company, sorted by name and with no date
		/// filter. It exports the master fields with related records shown by name, and firm_type
		/// is the only column converted to an enum name.
		/// </summary>
		private static DataTable GetPartyData(APIExtendedData apiData, AbMenuMaster master_type)
		{
			string option = "";
			// Each related id is resolved to a name through a left join, so a party with no
			// territory, state, city or ledger still appears, with that column empty. The
			// master_type number is written into the SQL in the same way as the vtype filter of
			// the voucher exports.
			DataSet dsExportData = FABDataService.GetMiscParam(apiData, " select p.*, under_party.name as under_party_name, mst_territory.name as territory_name, bill_state.name as billing_state_name, bill_city.name as billing_city_name, ship_state.name as shipping_state_name, ship_city.name as shipping_city_name,  mst_payment_terms.name as payment_term_name, mst_price_category.name as price_category_name, mst_sales_executive.name as sales_executive_name, mst_agent_broker.name as agent_name, mst_transporter.name as transporter_name,  mst_route_map.name as root_map_name, mst_party_category.name as party_category_name, under_ledger.name as under_ledger_name  FROM mst_party p  left outer join mst_party under_party on under_party.id = p.under_party_id  left outer join mst_territory on mst_territory.id = p.territory_id  left outer join mst_state bill_state on bill_state.id = p.billing_state_id  left outer join mst_city bill_city on bill_city.id = p.billing_city_id  left outer join mst_state ship_state on ship_state.id = p.shipping_state_id  left outer join mst_city ship_city on ship_city.id = p.shipping_city_id  left outer join mst_payment_terms on mst_payment_terms.id = p.payment_term_id  left outer join mst_price_category on mst_price_category.id = p.price_category_id  left outer join mst_sales_executive on mst_sales_executive.id = p.sales_executive_id  left outer join mst_agent_broker on mst_agent_broker.id = p.agent_id  left outer join mst_transporter on mst_transporter.id = p.transporter_id  left outer join mst_common mst_route_map on mst_route_map.id = p.root_map_id  left outer join mst_party_category on mst_party_category.id = p.party_category_id  left outer join mst_ledger under_ledger on under_ledger.id = p.under_ledger_id  Where p.enterprise_id = @1 and p.company_id = @2  and p.master_type = " + master_type.GetHashCode() + " order by p.name ", DatabaseType.Online, out option,
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));
			if (AbValidateData.IsNotValidDataSet(dsExportData))
				return null;
			// Adds TDS data to the data set before the map reads tds_section_name for the
			// tds_section column.
			FABDataService.UpdateTDSInfo(apiData, dsExportData, "tds_section_id", "", "", "tds_section_name", "");
			Dictionary<string, string> dataColumns = new Dictionary<string, string>();
			dataColumns.Add("under_party", "under_party_name");
			dataColumns.Add("territory", "territory_name");
			dataColumns.Add("billing_state", "billing_state_name");
			dataColumns.Add("billing_city", "billing_city_name");
			dataColumns.Add("shipping_state", "shipping_state_name");
			dataColumns.Add("shipping_city", "shipping_city_name");
			dataColumns.Add("tds_section", "tds_section_name");
			dataColumns.Add("payment_term", "payment_term_name");
			dataColumns.Add("price_category", "price_category_name");
			dataColumns.Add("sales_executive", "sales_executive_name");
			dataColumns.Add("agent", "agent_name");
			dataColumns.Add("transporter", "transporter_name");
			// root_map reads root_map_name, the alias the SELECT gives to the name from mst_common
			// joined as mst_route_map, so that alias and this source must keep the same spelling.
			dataColumns.Add("root_map", "root_map_name");
			dataColumns.Add("party_category", "party_category_name");
			dataColumns.Add("under_ledger", "under_ledger_name");
			dataColumns.Add("name", "name");
			dataColumns.Add("code", "code");
			dataColumns.Add("print_name", "print_name");
			dataColumns.Add("contact_person", "contact_person");
			dataColumns.Add("billing_address", "billing_address");
			dataColumns.Add("billing_country", "billing_country");
			dataColumns.Add("billing_pin", "billing_pin");
			dataColumns.Add("billing_phone", "billing_phone");
			dataColumns.Add("billing_email", "billing_email");
			dataColumns.Add("billing_longitude", "billing_longitude");
			dataColumns.Add("billing_latitude", "billing_latitude");
			dataColumns.Add("shipping_address", "shipping_address");
			dataColumns.Add("shipping_country", "shipping_country");
			dataColumns.Add("shipping_pin", "shipping_pin");
			dataColumns.Add("shipping_phone", "shipping_phone");
			dataColumns.Add("shipping_email", "shipping_email");
			dataColumns.Add("shipping_longitude", "shipping_longitude");
			dataColumns.Add("shipping_latitude", "shipping_latitude");
			dataColumns.Add("gst", "gst");
			dataColumns.Add("cin", "cin");
			dataColumns.Add("pan", "pan");
			dataColumns.Add("credit_limit", "credit_limit");
			dataColumns.Add("bank_name", "bank_name");
			dataColumns.Add("bank_branch", "bank_branch");
			dataColumns.Add("bank_account_no", "bank_account_no");
			dataColumns.Add("bank_rtgs_no", "bank_rtgs_no");
			dataColumns.Add("website", "website");
			dataColumns.Add("facebook", "facebook");
			dataColumns.Add("skype", "skype");
			dataColumns.Add("twitter", "twitter");
			dataColumns.Add("linkedin", "linkedin");
			dataColumns.Add("udf1", "udf1");
			dataColumns.Add("udf2", "udf2");
			dataColumns.Add("udf3", "udf3");
			dataColumns.Add("udf4", "udf4");
			dataColumns.Add("udf5", "udf5");
			// Several export names differ from their source columns; mobile_access_password reads
			// mobile_password, for one, and shipping_address_same reads shipping_same_as_billing.
			// Each source must match a column name in the query result exactly.
			dataColumns.Add("mobile_access_password", "mobile_password");
			dataColumns.Add("firm_type", "firm_type");
			dataColumns.Add("dl_no", "drug_license_no");
			dataColumns.Add("GSTEffectiveFrom", "gst_effective_from");
			dataColumns.Add("allow_mobile_access", "allow_mobile_access");
			dataColumns.Add("is_common", "is_common");
			dataColumns.Add("shipping_address_same", "shipping_same_as_billing");
			dataColumns.Add("customer_on_watch", "customer_on_watch");

			DataTable dtDataToExport = new DataTable();
			foreach (string key in dataColumns.Keys)
			{
				dtDataToExport.Columns.Add(key);
			}
			int count = 1;
			foreach (DataRow r in dsExportData.Tables[0].Rows)
			{
				DataRow row = dtDataToExport.NewRow();
				foreach (string key in dataColumns.Keys)
				{
					// firm_type reads r[key] rather than the mapped column. That works because
					// both are firm_type, and the raw number is cast to Integration.AbFirmType to
					// get its member name.
					if (key == "firm_type")
						row[key] = (Integration.AbFirmType)ABConvert.ToInt32(r[key]);
					else if (!string.IsNullOrWhiteSpace(dataColumns[key]))
						row[key] = r[dataColumns[key]];
				}
				dtDataToExport.Rows.Add(row);
				++count;
			}
			return dtDataToExport;
		}
		/// <summary>
		/// Exports every item of the company, sorted by name. Units, ledgers, attributes, brand and
		/// tax codes are shown by name, and several coded fields become enum names. There is no
		/// date or type filter, so the whole item master goes out each time.
		/// </summary>
		private static DataTable GetItemData(APIExtendedData apiData, AbMenuMaster master_type)
		{
			string option = "";
			// gst_classification_tax_code comes from the newest GST rate of the item's
			// classification. The subquery sorts that classification's mst_gst_tax rows by
			// effective_from, descending, and takes the first, so when two rates exist the tax
			// code name of the later-dated one is exported.
			DataSet dsExportData = FABDataService.GetMiscParam(apiData, " SELECT i.*, item_group.name as group_name, category.name as category_name, stock_unit.name as stock_unit_name, pack_unit.name as pack_unit_name, gpack_unit.name as gpack_unit_name,  gst.name as gst_classification_name, sales_gl.name as sales_gl_name, inventory_gl.name as inventory_gl_name, purchase_gl.name as purchase_gl_name, mst_sales_executive.name as salesman_name, gst_tax.name as gst_classification_tax_code,  a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name, mst_brand.name as brand_name, mst_tax_code.name as vat_tax_name, dep_gl.name as depreciation_gl_name  FROM mst_item i  left outer join mst_item_group item_group on item_group.id = i.group_id  left outer join mst_item_category category on category.id = i.item_category_id  left outer join mst_item_unit stock_unit on stock_unit.id = i.stock_unit_id  left outer join mst_item_unit pack_unit on pack_unit.id = i.pack_unit_id  left outer join mst_item_unit gpack_unit on gpack_unit.id = i.gpack_unit_id  left outer join mst_gst_classification gst on gst.id = i.gst_classification_id  left outer join mst_gst_tax on mst_gst_tax.id = (select id from mst_gst_tax t where t.master_id = i.gst_classification_id order by effective_from desc limit 1 )  left outer join mst_tax_code gst_tax on gst_tax.id = mst_gst_tax.tax_id  left outer join mst_ledger sales_gl on sales_gl.id = i.sales_gl_id  left outer join mst_ledger purchase_gl on purchase_gl.id = i.purchase_gl_id  left outer join mst_ledger inventory_gl on inventory_gl.id = i.inventory_gl_id  left outer join mst_item_master_attributes a1 on a1.id = i.attribute1_id  left outer join mst_item_master_attributes a2 on a2.id = i.attribute2_id  left outer join mst_item_master_attributes a3 on a3.id = i.attribute3_id  left outer join mst_item_master_attributes a4 on a4.id = i.attribute4_id  left outer join mst_item_master_attributes a5 on a5.id = i.attribute5_id  left outer join mst_brand on mst_brand.id = i.brand_id  left outer join mst_sales_executive on mst_sales_executive.id = i.salesman_id  left outer join mst_tax_code on mst_tax_code.id = i.vat_tax_id  left outer join mst_ledger dep_gl on dep_gl.id = i.depreciation_gl_id  Where i.enterprise_id = @1 and i.company_id = @2  order by i.name ", DatabaseType.Online, out option,
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));
			if (AbValidateData.IsNotValidDataSet(dsExportData))
				return null;
			Dictionary<string, string> dataColumns = new Dictionary<string, string>();
			// Keys are the export column names and can mean something other than the source:
			// vat_tax_id exports the tax code name, not an id.
			dataColumns.Add("gst_classification_tax_code", "gst_classification_tax_code");
			dataColumns.Add("depreciation_gl", "depreciation_gl_name");
			dataColumns.Add("vat_tax_id", "vat_tax_name");
			dataColumns.Add("salesman", "salesman_name");
			dataColumns.Add("brand", "brand_name");
			dataColumns.Add("item_mode", "item_mode");
            dataColumns.Add("ask_udf_in_document", "ask_udf_in_document");
            dataColumns.Add("SubItemApplicable", "sub_item_applicable");
            dataColumns.Add("gst_input_not_applicable", "gst_input_not_applicable");
            dataColumns.Add("serial_tracking", "serial_tracking");
            dataColumns.Add("input_dimension", "input_dimension");
            dataColumns.Add("batch_wise_rate", "batch_wise_rate");
            dataColumns.Add("type", "type");
            dataColumns.Add("procurement", "procurement");
            dataColumns.Add("batch_wise_inventory", "batch_wise_inventory");
            dataColumns.Add("garment_item_type", "garment_item_type");
            dataColumns.Add("purchase_gl", "purchase_gl_name");
            dataColumns.Add("name", "name");
            dataColumns.Add("code", "code");
            dataColumns.Add("group", "group_name");
            dataColumns.Add("item_category", "category_name");
            dataColumns.Add("stock_unit", "stock_unit_name");
            dataColumns.Add("pack_unit", "pack_unit_name");
            dataColumns.Add("gpack_unit", "gpack_unit_name");
            dataColumns.Add("stock_vs_pack", "stock_vs_pack");
            dataColumns.Add("gst_classification", "gst_classification_name");
            dataColumns.Add("sales_description", "sales_description");
            dataColumns.Add("sales_rate", "sales_rate");
            dataColumns.Add("mrp", "mrp");
            dataColumns.Add("sales_misc_1", "sales_misc_1");
            dataColumns.Add("sales_misc_2", "sales_misc_2");
            dataColumns.Add("sales_misc_3", "sales_misc_3");
            dataColumns.Add("sales_gl", "sales_gl_name");
            dataColumns.Add("purchase_description", "purchase_description");
            dataColumns.Add("salt", "salt");
            dataColumns.Add("rack_box", "rack_box");
            dataColumns.Add("purchase_rate", "purchase_rate");
            dataColumns.Add("purchase_misc_1", "purchase_misc_1");
            dataColumns.Add("barcode", "barcode");
            dataColumns.Add("purchase_misc_2", "purchase_misc_2");
            dataColumns.Add("purchase_misc_3", "purchase_misc_3");
            dataColumns.Add("attribute_1", "attribute1_name");
            dataColumns.Add("attribute_2", "attribute2_name");
            dataColumns.Add("attribute_3", "attribute3_name");
            dataColumns.Add("attribute_4", "attribute4_name");
            dataColumns.Add("attribute_5", "attribute5_name");
            dataColumns.Add("minimum_level", "minimum_level");
            dataColumns.Add("rate_per", "rate_per");
            dataColumns.Add("inventory_gl", "inventory_gl_name");
            dataColumns.Add("udf1", "udf1");
            dataColumns.Add("udf2", "udf2");
            dataColumns.Add("udf3", "udf3");
            dataColumns.Add("udf4", "udf4");
            dataColumns.Add("udf5", "udf5");
			dataColumns.Add("markup_percentage", "markup_percentage");
			dataColumns.Add("min_rate", "min_rate");
			DataTable dtDataToExport = new DataTable();
			foreach (string key in dataColumns.Keys)
			{
				dtDataToExport.Columns.Add(key);
			}
			// Items get no sequence column, so rows keep the query's name order and carry no
			// numbering.
			foreach (DataRow r in dsExportData.Tables[0].Rows)
			{
				DataRow row = dtDataToExport.NewRow();
				foreach (string key in dataColumns.Keys)
				{
					// The yes/no branch reads the mapped column. The other enum branches read
					// the result by the key itself, not by the mapped column, so each such key
					// must equal a column name in the query result.
					if (key == "SubItemApplicable" || key == "ask_udf_in_document" || key == "gst_input_not_applicable")
						row[key] = (AbYesNo)ABConvert.ToInt32(r[dataColumns[key]]);
					else if (key == "item_mode")
					{
						// item_mode, procurement, type and garment_item_type are read by their key
						// names from i.*. Each raw number becomes its enum member name, or digits
						// when no member has that number.
						row[key] = (AbItemMode)ABConvert.ToInt32(r[key]);
					}
                    else if (key == "procurement")
                        row[key] = (ABItemProcurementType)ABConvert.ToInt32(r[key]);
                    else if (key == "type")
                        row[key] = (AbItemType)ABConvert.ToInt32(r[key]);
                    else if (key == "garment_item_type")
                        row[key] = (ABBusinessItemType)ABConvert.ToInt32(r[key]);
                    else if (!string.IsNullOrWhiteSpace(dataColumns[key]))
						row[key] = r[dataColumns[key]];
				}
				dtDataToExport.Rows.Add(row);
			}
			return dtDataToExport;
		}
		/// <summary>
		/// Reads challans from the invoice tables by the challan's own vtype, and exports them with
		/// the same columns and conversions as GetInvoiceData. The query and the map are kept
		/// separate from the invoice ones, so a change made to one does not reach the other.
		/// </summary>
		private static DataTable GetDispatchData(APIExtendedData apiData, AbMenuMaster vtype, string from_date, string to_date)
		{
			// This overload of ToDateTimeFromString takes no option argument, and the format keeps
			// the time of day. As in the order export, the bounds are therefore the exact times
			// parsed from the two strings rather than whole days.
			string[] whereCondition = new string[] {
                " and i.vdate >= '",
                 ABConvert.ToDateTimeFromString(from_date).ToString("yyyy-MM-dd HH:mm:ss"),
                "' and i.vdate <= '",
                 ABConvert.ToDateTimeFromString(to_date).ToString("yyyy-MM-dd HH:mm:ss"),
                "'" };
			string strCond = string.Concat(whereCondition);
			// vtype here is DeliveryChallan, PurchaseChallan or InterbranchChallan, as chosen by
			// ExportVoucher, and its number becomes the filter.
			strCond += " and i.vtype = " + vtype.GetHashCode();
			// option is declared here only to hold the misc column list and then GetMiscParam's
			// out value.
			string option = "";
			option = " det.misc1_rate as det_misc1_rate,det.misc1_value as det_misc1_value, det.misc2_rate as det_misc2_rate,det.misc2_value as det_misc2_value, det.misc3_rate as det_misc3_rate,det.misc3_value as det_misc3_value ";

			// Same SELECT as GetInvoiceData, so header values repeat on each line, and a line with
			// several tr_batch rows or uncancelled tr_linkage rows appears once for each.
			DataSet dsExportData = FABDataService.GetMiscParam(apiData, " Select i.*, mst_location.name as branch_name, mst_warehouse.name as warehouse_name, mst_document_category.name as category_name, mst_party.name as party_name, mst_agent_broker.name as agent_name,  L1.name as ledger_attribute1_name, L2.name as ledger_attribute2_name, L3.name as ledger_attribute3_name, L4.name as ledger_attribute4_name, L5.name as ledger_attribute5_name, det.id as det_id, det.item_id,det.print_description, det.qty, det.pack_qty,det.rate,det.amount, det.taxable,det.tax_amount,det.tax_rate, det.gross, det.tare,  mst_item.name as item_name, " + option + ", det.effective_rate, det.service_date, det.service_location, det.remark as det_remark, tr_linkage.parent_vno, tr_linkage.parent_vtype, tr_linkage.parent_vdate,  tr_linkage.parent_detail_id, mst_item_unit.name as unit_name, pack_unit.name as pack_unit_name, mst_tax_code.name as tax_name, A1.name as attribute1_name, A2.name as attribute2_name, A3.name as attribute3_name, A4.name as attribute4_name, A5.name as attribute5_name,  " + DataAccess.GetBatchColumns("batch") + ", posting_gl.name as posting_gl_name, mst_sales_executive.name as salesman_name,  mst_payment_terms.name as payment_term_name, mst_transporter.name as shipping_company_name,  det.mrp, mst_pos_counter.counter_no as pos_counter_name, det.promo_discount_rate, det.promo_discount_value, det.sales_return, det.sub_item_id, mst_pos_customer.name as pos_customer_name,  tds_ledger.name as tds_gl_name, cash_bank_gl.name as cash_bank_gl_name, mst_sub_item.name as sub_item_name, mst_palce_of_supply.name as place_of_supply_name, det.item_master_udf1, det.item_master_udf2, det.item_master_udf3,  det.item_master_udf4, det.item_master_udf5, det.cess_rate as det_cess_rate, det.cess_amount as det_cess_amount,det.state_cess_rate as det_state_cess_rate, det.state_cess_amount as det_state_cess_amount, det.barcode, det.advance, det.igst_tax_rate, det.igst_tax_amount, det.cgst_tax_rate, det.cgst_tax_amount, det.sgst_tax_rate, det.sgst_tax_amount, mst_location.state_id as location_state_id, mst_party.billing_state_id as party_state_id,  det.free_qty, det.bundle_parent_id, (select qty from mst_item_bundle where master_item_id = (select item_id from tr_invoice_main_item where id = det.bundle_parent_id limit 1) and item_id = det.item_id limit 1) as bundle_qty, mst_process.name as process_name,  einv.Irn as einv_irn, einv.cancel_rsn as einv_cancel_reason, einv.cancel_dt as einv_cancel_date, mst_port.name as port_name, det.sales_rate as detail_sales_rate, det.line_level_barcode, det.wholesale_rate as detail_wholesale_rate  From tr_invoice i  LEFT OUTER JOIN tr_invoice_detail det on det.vid = i.id  LEFT OUTER JOIN mst_item on mst_item.id = det.item_id  LEFT OUTER JOIN mst_sub_item on mst_sub_item.id = det.sub_item_id  LEFT OUTER JOIN mst_item_group on mst_item_group.id = mst_item.group_id  LEFT OUTER JOIN mst_item_unit on mst_item_unit.id = det.unit_id  LEFT OUTER JOIN mst_item_unit pack_unit on pack_unit.id = det.pack_unit_id  LEFT OUTER JOIN mst_tax_code ON mst_tax_code.id = det.tax_id  LEFT OUTER JOIN mst_item_attributes A1 ON A1.id = det.attribute1_id  LEFT OUTER JOIN mst_item_attributes A2 ON A2.id = det.attribute2_id  LEFT OUTER JOIN mst_item_attributes A3 ON A3.id = det.attribute3_id  LEFT OUTER JOIN mst_item_attributes A4 ON A4.id = det.attribute4_id  LEFT OUTER JOIN mst_item_attributes A5 ON A5.id = det.attribute5_id  LEFT OUTER JOIN mst_ledger posting_gl ON posting_gl.id = det.posting_gl_id  LEFT OUTER JOIN mst_location on mst_location.id = i.branch_id  LEFT OUTER JOIN mst_warehouse on mst_warehouse.id = i.warehouse_id  LEFT OUTER JOIN mst_document_category on mst_document_category.id = i.category_id  LEFT OUTER JOIN mst_party on mst_party.id = i.party_id  LEFT OUTER JOIN mst_sales_executive on mst_sales_executive.id = det.salesman_id  LEFT OUTER JOIN mst_agent_broker on mst_agent_broker.id = i.agent_id  LEFT OUTER JOIN mst_payment_terms on mst_payment_terms.id = i.payment_term_id  LEFT OUTER JOIN mst_transporter on mst_transporter.id = i.shipping_company_id  LEFT OUTER JOIN mst_state mst_palce_of_supply on mst_palce_of_supply.id = i.place_of_supply_id  LEFT OUTER JOIN mst_port on mst_port.id = i.port_id  LEFT OUTER JOIN tr_linkage ON (tr_linkage.detail_id = det.id and ifnull(tr_linkage.cancel_flag, 0) = 0)  LEFT OUTER JOIN mst_ledger_attributes L1 ON L1.id = i.ledger_attribute1_id  LEFT OUTER JOIN mst_ledger_attributes L2 ON L2.id = i.ledger_attribute2_id  LEFT OUTER JOIN mst_ledger_attributes L3 ON L3.id = i.ledger_attribute3_id  LEFT OUTER JOIN mst_ledger_attributes L4 ON L4.id = i.ledger_attribute4_id  LEFT OUTER JOIN mst_ledger_attributes L5 ON L5.id = i.ledger_attribute5_id  LEFT OUTER JOIN tr_batch batch ON batch.detail_id = det.id  LEFT OUTER JOIN mst_pos_counter ON mst_pos_counter.id = i.pos_counter_id  LEFT OUTER JOIN mst_pos_customer ON mst_pos_customer.id = i.pos_customer_id  LEFT OUTER JOIN mst_ledger tds_ledger on tds_ledger.id = i.tds_gl_id  LEFT OUTER JOIN mst_ledger cash_bank_gl ON cash_bank_gl.id = i.cash_bank_gl_id  LEFT OUTER JOIN mst_item mst_process ON mst_process.id = i.process_id  LEFT OUTER JOIN tr_invoice_gsp_response einv ON einv.bill_id = i.id  where i.enterprise_id = @1  and i.company_id = @2 " + strCond + " order by i.vdate, i.vno ", DatabaseType.Online, out option,
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id));
			if (AbValidateData.IsNotValidDataSet(dsExportData))
				return null;
			// As for invoices, TDS data is added to the data set before the map reads
			// tds_section_name.
			FABDataService.UpdateTDSInfo(apiData, dsExportData, "tds_section_id", "", "", "tds_section_name", "");
			// Which GST enum names gst_type depends on IsCustomerCase for the challan kind, so the
			// same stored number can export as different text for different challan kinds.
			bool customerCase = ABConvertBusiness.IsCustomerCase(vtype);
			Dictionary<string, string> dataColumns = new Dictionary<string, string>();
			// This map has the same keys, order and sources as the invoice map, so challan and
			// invoice exports share one column layout.
			dataColumns.Add("branch", "branch_name");
			dataColumns.Add("warehouse", "warehouse_name");
            dataColumns.Add("party_email", "party_email");
            dataColumns.Add("prefix", "prefix");
			dataColumns.Add("num", "num");
			dataColumns.Add("suffix", "suffix");
			dataColumns.Add("vno", "vno");
			dataColumns.Add("vdate", "vdate");
			dataColumns.Add("ref_no", "ref_no");
			dataColumns.Add("ref_date", "ref_date");
			dataColumns.Add("due_date", "due_date");
			dataColumns.Add("category", "category_name");
			dataColumns.Add("party", "party_name");
			dataColumns.Add("currency_code", "currency_code");
			dataColumns.Add("salesman", "salesman_name");
			dataColumns.Add("billing_address", "billing_address");
			dataColumns.Add("party_gst_no", "party_gst_no");
			dataColumns.Add("party_contact_person", "party_contact_person");
			dataColumns.Add("shipping_address", "shipping_address");
			dataColumns.Add("narration", "remark");
			dataColumns.Add("bill_value", "bill_value");
			dataColumns.Add("misc1_rate", "misc1_rate");
			dataColumns.Add("misc1_value", "misc1_value");
			dataColumns.Add("misc2_rate", "misc2_rate");
			dataColumns.Add("misc2_value", "misc2_value");
			dataColumns.Add("misc3_rate", "misc3_rate");
			dataColumns.Add("misc3_value", "misc3_value");
			dataColumns.Add("round_off", "round_off");
			dataColumns.Add("bill_amount", "bill_amount");
			dataColumns.Add("udf1", "udf1");
			dataColumns.Add("udf2", "udf2");
			dataColumns.Add("udf3", "udf3");
			dataColumns.Add("udf4", "udf4");
			dataColumns.Add("udf5", "udf5");
			dataColumns.Add("document_through", "document_through");
			dataColumns.Add("port_of_discharge", "port_of_discharge");
			dataColumns.Add("no_of_packet", "no_of_packet");
			dataColumns.Add("port_of_landing", "port_of_landing");
			dataColumns.Add("shipping_tracking_no", "shipping_tracking_no");
			dataColumns.Add("shipping_date", "shipping_date");
			dataColumns.Add("vehicle_no", "vehicle_no");
			dataColumns.Add("weight", "weight");
			dataColumns.Add("conv_rate", "conv_rate");
			dataColumns.Add("tds_gross_amount", "tds_gross_amount");
			dataColumns.Add("tds_rate", "tds_rate");
			dataColumns.Add("tds_amount", "tds_amount");
			dataColumns.Add("bill_of_entry_no", "bill_of_entry_no");
			dataColumns.Add("bill_of_entry_date", "bill_of_entry_date");
			dataColumns.Add("cha", "cha");
			dataColumns.Add("custom_duty", "custom_duty");
			dataColumns.Add("freight", "freight");
			dataColumns.Add("other_overhead_exp", "other_expense");
			dataColumns.Add("ag_bill_no", "ag_bill_no");
			dataColumns.Add("ag_bill_date", "ag_bill_date");
			dataColumns.Add("ref_vno", "ref_vno");
			dataColumns.Add("agent", "agent_name");
			dataColumns.Add("destination", "destination");
			dataColumns.Add("ledger_attribute1", "ledger_attribute1_name");
			dataColumns.Add("ledger_attribute2", "ledger_attribute2_name");
			dataColumns.Add("ledger_attribute3", "ledger_attribute3_name");
			dataColumns.Add("ledger_attribute4", "ledger_attribute4_name");
			dataColumns.Add("ledger_attribute5", "ledger_attribute5_name");
			dataColumns.Add("shipping_charges", "shipping_charges");
			dataColumns.Add("shipping_company", "shipping_company_name");
			dataColumns.Add("place_of_supply", "place_of_supply_name");
			dataColumns.Add("payment_term", "payment_term_name");
			dataColumns.Add("gst_tds_taxable", "gst_tds_taxable");
			dataColumns.Add("gst_tds_tax_rate", "gst_tds_tax_rate");
			dataColumns.Add("tds_section", "tds_section_name");
			dataColumns.Add("tds_gl", "tds_gl_name");
			dataColumns.Add("cash_bank_gl", "cash_bank_gl_name");
			dataColumns.Add("type", "");
			dataColumns.Add("return_reason", "");
			dataColumns.Add("shipping_charge_type", "");
			dataColumns.Add("shipping_mode", "");
			dataColumns.Add("tax_style", "");
			dataColumns.Add("gst_type", "");
			dataColumns.Add("buyer_gst_in", "");
			dataColumns.Add("detail_sequence", "");
			dataColumns.Add("detail_item", "item_name");
			dataColumns.Add("detail_sub_item", "sub_item_name");
			dataColumns.Add("detail_print_description", "print_description");
			dataColumns.Add("item_master_udf1", "item_master_udf1");
			dataColumns.Add("item_master_udf2", "item_master_udf2");
			dataColumns.Add("item_master_udf3", "item_master_udf3");
			dataColumns.Add("item_master_udf4", "item_master_udf4");
			dataColumns.Add("item_master_udf5", "item_master_udf5");
			dataColumns.Add("detail_unit", "unit_name");
			dataColumns.Add("detail_qty", "qty");
			dataColumns.Add("detail_pack_unit", "pack_unit_name");
			dataColumns.Add("detail_pack_qty", "pack_qty");
			dataColumns.Add("detail_rate", "rate");
			dataColumns.Add("detail_amount", "amount");
			dataColumns.Add("detail_tax", "tax_name");
			dataColumns.Add("detail_taxable", "taxable");
			dataColumns.Add("detail_tax_amount", "tax_amount");
			dataColumns.Add("detail_cess_amount", "det_cess_amount");
			dataColumns.Add("detail_cess_rate", "det_cess_rate");
			dataColumns.Add("detail_tax_rate", "tax_rate");
			dataColumns.Add("detail_misc1_rate", "det_misc1_rate");
			dataColumns.Add("detail_misc1_value", "det_misc1_value");
			dataColumns.Add("detail_misc2_rate", "det_misc2_rate");
			dataColumns.Add("detail_misc2_value", "det_misc2_value");
			dataColumns.Add("detail_misc3_rate", "det_misc3_rate");
			dataColumns.Add("detail_misc3_value", "det_misc3_value");
			dataColumns.Add("detail_attribute1", "attribute1_name");
			dataColumns.Add("detail_attribute2", "attribute2_name");
			dataColumns.Add("detail_attribute3", "attribute3_name");
			dataColumns.Add("detail_attribute4", "attribute4_name");
			dataColumns.Add("detail_attribute5", "attribute5_name");
			dataColumns.Add("detail_service_date", "service_date");
			dataColumns.Add("detail_service_location", "service_location");
			dataColumns.Add("detail_posting_gl", "posting_gl_name");
			dataColumns.Add("detail_salesman", "salesman_name");
			dataColumns.Add("detail_remark", "det_remark");
			dataColumns.Add("detail_batch_no", "batch_no");
			dataColumns.Add("detail_expiry_date", "batch_exp_date");
			dataColumns.Add("detail_manufacturing_date", "batch_mfg_date");
			dataColumns.Add("detail_batch_sale_rate", "batch_sales_rate");
			dataColumns.Add("detail_mrp", "batch_mrp");
            dataColumns.Add("detail_line_level_barcode", "line_level_barcode");
            dataColumns.Add("detail_free_qty", "free_qty");
            dataColumns.Add("detail_sales_rate", "detail_sales_rate");
            dataColumns.Add("detail_effective_rate", "");
			dataColumns.Add("serial_detail", "");
			dataColumns.Add("tally_id", "");
			DataTable dtDataToExport = new DataTable();
			foreach (string key in dataColumns.Keys)
			{
				dtDataToExport.Columns.Add(key);
			}
			int count = 1;
			// No try block wraps this loop, unlike the one in GetInvoiceData. A fixed source
			// column such as reason_for_issue_note that is absent from the result therefore throws
			// out of ExportVoucher instead of cutting the table short.
			foreach (DataRow r in dsExportData.Tables[0].Rows)
			{
				DataRow row = dtDataToExport.NewRow();
				foreach (string key in dataColumns.Keys)
				{
					// count supplies detail_sequence across all rows of the export. The enum
					// branches read raw columns by fixed name and cast them, and gst_type uses the
					// sales or purchase enum according to customerCase.
					if (key == "detail_sequence")
						row[key] = count;
					else if (key == "type")
						row[key] = (AbInvoiceType)ABConvert.ToInt32(r["type"]);
					else if (key == "return_reason")
						row[key] = (ABReasonForIssueNote)ABConvert.ToInt32(r["reason_for_issue_note"]);
					else if (key == "shipping_charge_type")
						row[key] = (AbTransportationCharges)ABConvert.ToInt32(r["shipping_charge_type"]);
					else if (key == "shipping_mode")
						row[key] = (AbShippingMode)ABConvert.ToInt32(r["shipping_mode"]);
					else if (key == "tax_style")
						row[key] = (ABTaxStyle)ABConvert.ToInt32(r["tax_style"]);
					else if (key == "gst_type")
					{
						if (customerCase)
							row[key] = (AbSalesGSTType)ABConvert.ToInt32(r["gst_type"]);
						else
							row[key] = (AbPurchaseGSTType)ABConvert.ToInt32(r["gst_type"]);
					}
					else if (!string.IsNullOrWhiteSpace(dataColumns[key]))
						row[key] = r[dataColumns[key]];
				}
				dtDataToExport.Rows.Add(row);
				++count;
			}
			return dtDataToExport;
		}
	}
}
