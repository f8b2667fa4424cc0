/*
 * Copies sales-side invoices from one company into another. A single query reads the source
 * company's invoices in a date range with their detail lines, and turns master references into
 * target-company ids by matching name, barcode or rate. Rows are grouped per invoice into an
 * AbIInvoice with item details. The remaining name-based references are resolved through
 * FABImportService.GetID, and the document is saved for the target company under new ids. Each
 * saved invoice is logged under the 'InterCompanySaleToSale' tag so later runs skip it, and the
 * result reports success and failure counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using ABGeneral;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// apiDataFrom names the source enterprise and company whose invoices are read. apiData
        /// names the target company, where lookups are made and documents are saved. info supplies
        /// the date range and the to_vtype, which is used both to filter and to write the transfer
        /// log. info.from_period and info.to_period are rewritten in place.
        /// </summary>
        internal static ABServiceRetObject InterCompanyDocumentTransfer_SaleToSale(APIExtendedData apiDataFrom, APIExtendedData apiData, AbInterCompanyDocumentTransferInfo info)
        {
            // Starts as UnknownError and only the end of the loop raises it to Success, so every
            // early exit, and every run with a failure, keeps this code.
            var retVal = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");

            // The detail misc columns get a det_ prefix because the query also selects the header
            // columns i.misc1_rate and the rest under their plain names. The detail loop reads
            // only the det_ aliases.
            var fieldList = " det.misc1_rate as det_misc1_rate,det.misc1_value as det_misc1_value, det.misc2_rate as det_misc2_rate,det.misc2_value as det_misc2_value, det.misc3_rate as det_misc3_rate,det.misc3_value as det_misc3_value ";
            var errorMsg = string.Empty;
            // The parent company is the second company whose items are accepted when a detail item
            // is matched by barcode in the query below.
            var parentCompanyID = ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id;
            // When the setup value does not convert to a non-empty Guid, it is replaced by the
            // empty Guid string, so the IN list always gets a value in Guid form.
            if (ABGeneral.ABConvert.ToGuid(parentCompanyID) == Guid.Empty) { parentCompanyID = Guid.Empty.ToString(); }
            // Widening to day start and day end makes both bounds cover whole days. A range from
            // the 5th to the 7th takes everything from the start of the 5th through the end of the
            // 7th. Because the values are written back to info, the caller sees the widened range.
            info.from_period = ABGeneral.ABConvert.ToDateTime_DayStart(info.from_period);
            info.to_period = ABGeneral.ABConvert.ToDateTime_DayEnd(info.to_period);

            // Reads from the source company but maps references to the target company. Warehouse,
            // category, agent, payment terms, transporter, cash/bank ledger, place of supply,
            // port, sales executive, location and dispatch-from are matched by name, parties by
            // id_name, tax codes by rate, and items by barcode in the target or parent company,
            // each taking the first match. Left joins give one row per detail line with the header
            // repeated, ordered by invoice then detail sequence. Drafts are excluded (a null
            // status counts as 0), and so are invoices already logged for this company and
            // to_vtype.
            var queryStr = @" Select i.id as vid, i.type, i.vtype, mst_location.id as branch_id, mst_location.state_id as location_state_id, 
                mst_party.id as party_id, mst_party.billing_state_id as party_state_id, i.party_email, i.currency_code, i.salesman_id, i.prefix, i.num, i.suffix, i.vno, i.vdate, i.ref_no, i.ref_date, 
                i.billing_address, i.party_gst_no, i.party_contact_person, i.shipping_address, i.due_date, i.remark, i.bill_value, i.item_misc1_total, i.item_misc2_total, i.item_misc3_total, i.taxable_total, 
                i.tax_amount_total, i.misc1_rate, i.misc1_value, i.misc2_rate, i.misc2_value, i.misc3_rate, i.misc3_value, i.round_off, i.bill_amount, i.destination, i.shipping_mode, i.shipping_tracking_no, i.shipping_date, 
                i.shipping_charges, i.vehicle_no, i.shipping_charge_type, i.document_through, i.port_of_landing, i.port_of_discharge, i.no_of_packet, i.weight, i.udf1, i.udf2, i.udf3, i.udf4, i.udf5, i.conv_rate, i.tax_style, 
                i.approval_status, i.document_status, i.ledger_attribute1_id, i.ledger_attribute2_id, i.ledger_attribute3_id, i.ledger_attribute4_id, i.ledger_attribute5_id, i.to_location_id, i.to_warehouse_id, i.to_party_id, i.pos_counter_id, i.item_promo_total, 
                i.pos_customer_id, i.tds_section_id, i.tds_gl_id, i.tds_gross_amount, i.tds_rate, i.tds_amount, 
                (select id from mst_warehouse a where a.company_id = '" + apiData.company_id + @"' and a.name = mst_warehouse.name limit 1) as det_warehouse_id, 
                (select id from mst_document_category a where a.company_id = '" + apiData.company_id + @"' and a.name = mst_document_category.name limit 1) as category_id, 
                (select id from mst_agent_broker a where a.company_id = '" + apiData.company_id + @"' and a.name = mst_agent_broker.name limit 1) as agent_id, 
                (select id from mst_payment_terms a where a.company_id = '" + apiData.company_id + @"' and a.name = mst_payment_terms.name limit 1) as payment_term_id, 
                (select id from mst_transporter a where a.company_id = '" + apiData.company_id + @"' and a.name = mst_transporter.name limit 1) as shipping_company_id, 
                (select id from mst_ledger a where a.company_id = '" + apiData.company_id + @"' and a.name = cash_bank_gl.name limit 1) as cash_bank_gl_id, 
                (select id from mst_state a where a.company_id = '" + apiData.company_id + @"' and a.name = mst_palce_of_supply.name limit 1) as place_of_supply_id, 
                (select id from mst_port a where a.company_id = '" + apiData.company_id + @"' and a.name = mst_port.name limit 1) as port_id, 
                (select id from mst_dispatch_from a where a.company_id = '" + apiData.company_id + @"' and a.name = (select name from mst_dispatch_from where id = i.shipping_address_id limit 1) limit 1) as shipping_address_id, 
                (select id from mst_tax_code a where a.company_id = '" + apiData.company_id + @"' and a.rate = mst_tax_code.rate limit 1) as tax_id, 
                (select id from mst_sales_executive a where a.company_id = '" + apiData.company_id + @"' and a.name = mst_sales_executive.name limit 1) as det_salesman_id, 
                i.gst_type, i.custom_duty, i.cha, i.freight, i.other_expense, i.bill_of_entry_no, i.bill_of_entry_date, i.gsp_id, i.cur_bill_amount, 
                i.rcm_applicable, i.e_comm_party_gst, i.reason_for_issue_note, i.cess_amount, i.sync_state, i.tally_id, i.distance, i.eway_bill_no, i.eway_bill_date, 
                i.eway_valid_upto, i.eway_cancel_date, i.item_description, i.coupon, i.ref_vno, i.gst_tds_taxable, i.gst_tds_tax_rate, i.gst_tds_tax_amount, i.ag_bill_no, i.ag_bill_date, i.jobcard_id, 
                i.state_cess_amount, i.port_address, i.port_state_id, i.pick_pack_id, 
                i.cbms_flag, i.delivery_type, 
                det.id as det_id, mst_item.id as item_id, det.print_description,det.unit_id,det.qty,det.pack_unit_id,det.pack_qty,det.rate,det.amount, 
                det.taxable,det.tax_amount,det.tax_rate, " + fieldList + @", det.gross, det.tare, 
                det.effective_rate, det.attribute1_id, det.attribute2_id, det.attribute3_id, det.attribute4_id, det.attribute5_id, det.service_date, det.service_location, det.posting_gl_id, det.remark as det_remark, tr_linkage.parent_vid, tr_linkage.parent_vno, tr_linkage.parent_vtype, tr_linkage.parent_vdate, 
                tr_linkage.parent_detail_id, tr_linkage.parent_refno, tr_linkage.parent_refdate, mst_item_unit.name as unit_name, pack_unit.name as pack_unit_name,det.gpack_unit_id,det.gpack_qty,gpack_unit.name as gpack_unit_name, mst_tax_code.name as tax_name, A1.name as attribute1_name, A2.name as attribute2_name, A3.name as attribute3_name, A4.name as attribute4_name, A5.name as attribute5_name, 
                posting_gl.name as posting_gl_name, mst_document_category.name as category_name, mst_document_category.default_print_format_id, 
                mst_agent_broker.name as agent_name, 
                mst_payment_terms.name as payment_term_name, mst_transporter.name as shipping_company_name, L1.name as ledger_attribute1_name, L2.name as ledger_attribute2_name, L3.name as ledger_attribute3_name, L4.name as ledger_attribute4_name, L5.name as ledger_attribute5_name, 
                det.mrp, mst_pos_counter.counter_no as pos_counter_name, det.promo_discount_rate, det.promo_discount_value, det.sales_return, det.sub_item_id, mst_pos_customer.name as pos_customer_name, " + DataAccess.GetItemInfoForDisplay("i", "mst_item") + @", i.tds_section_id, tds_ledger.name as tds_gl_name, cash_bank_gl.name as cash_bank_gl_name, mst_sub_item.name as sub_item_name, mst_palce_of_supply.name as place_of_supply_name, det.item_master_udf1, det.item_master_udf2, det.item_master_udf3, 
                det.item_master_udf4, det.item_master_udf5, det.cess_rate as det_cess_rate, det.cess_amount as det_cess_amount,det.state_cess_rate as det_state_cess_rate, det.state_cess_amount as det_state_cess_amount, det.barcode, det.advance, det.igst_tax_rate, det.igst_tax_amount, det.cgst_tax_rate, det.cgst_tax_amount, det.sgst_tax_rate, det.sgst_tax_amount, 
                det.free_qty, det.bundle_parent_id, (select qty from mst_item_bundle where master_item_id = (select item_id from tr_invoice_main_item where id = det.bundle_parent_id limit 1) and item_id = mst_item.id limit 1) as bundle_qty, 
                einv.Irn as einv_irn, einv.SignedQRCode as einv_qrcode, einv.cancel_rsn as einv_cancel_reason, einv.cancel_dt as einv_cancel_date, mst_port.name as port_name, det.sales_rate as detail_sales_rate, det.line_level_barcode, det.wholesale_rate as detail_wholesale_rate, det.einvoice_description, det.dealer_rate as detail_dealer_rate, det.mark_up as detail_mark_up, 
                ext.shipping_company_address 
                From tr_invoice i 
                LEFT OUTER JOIN tr_document_extin ext on ext.id = i.id 
                LEFT OUTER JOIN tr_invoice_detail det on det.vid = i.id 
                LEFT OUTER JOIN mst_item on mst_item.id = (select id from mst_item a where a.company_id in ('" + apiData.company_id + @"', '" + parentCompanyID + @"') and a.barcode = (select barcode from mst_item where id = det.item_id limit 1) limit 1) 
                LEFT OUTER JOIN mst_sub_item on mst_sub_item.id = det.sub_item_id 
                LEFT OUTER JOIN mst_item_group on mst_item_group.id = mst_item.group_id 
                LEFT OUTER JOIN mst_item_unit on mst_item_unit.id = det.unit_id 
                LEFT OUTER JOIN mst_item_unit pack_unit on pack_unit.id = det.pack_unit_id 
                LEFT OUTER JOIN mst_item_unit gpack_unit on gpack_unit.id = det.gpack_unit_id 
                LEFT OUTER JOIN mst_tax_code ON mst_tax_code.id = det.tax_id 
                LEFT OUTER JOIN mst_item_attributes A1 ON A1.id = det.attribute1_id 
                LEFT OUTER JOIN mst_item_attributes A2 ON A2.id = det.attribute2_id 
                LEFT OUTER JOIN mst_item_attributes A3 ON A3.id = det.attribute3_id 
                LEFT OUTER JOIN mst_item_attributes A4 ON A4.id = det.attribute4_id 
                LEFT OUTER JOIN mst_item_attributes A5 ON A5.id = det.attribute5_id 
                LEFT OUTER JOIN mst_ledger posting_gl ON posting_gl.id = det.posting_gl_id 
                LEFT OUTER JOIN mst_location on mst_location.id = (select id from mst_location a where a.company_id = '" + apiData.company_id + "' and a.name = (select name from mst_location where id = i.branch_id Limit 1) limit 1)  "
             + @" LEFT OUTER JOIN mst_warehouse on mst_warehouse.id = det.warehouse_id 
                LEFT OUTER JOIN mst_document_category on mst_document_category.id = i.category_id 
                LEFT OUTER JOIN mst_party on mst_party.id = (select id from mst_party a where a.company_id = '" + apiData.company_id + "' and a.id_name = (select id_name from mst_party where ifnull(id_name,'')<>'' and id = i.party_id Limit 1) Limit 1) "
             + @" LEFT OUTER JOIN mst_sales_executive on mst_sales_executive.id = det.salesman_id 
                LEFT OUTER JOIN mst_agent_broker on mst_agent_broker.id = i.agent_id 
                LEFT OUTER JOIN mst_payment_terms on mst_payment_terms.id = i.payment_term_id 
                LEFT OUTER JOIN mst_transporter on mst_transporter.id = i.shipping_company_id 
                LEFT OUTER JOIN mst_state mst_palce_of_supply on mst_palce_of_supply.id = i.place_of_supply_id 
                LEFT OUTER JOIN mst_port on mst_port.id = i.port_id 
                LEFT OUTER JOIN tr_linkage ON (tr_linkage.detail_id = det.id and ifnull(tr_linkage.cancel_flag, 0) = 0) 
                LEFT OUTER JOIN mst_ledger_attributes L1 ON L1.id = i.ledger_attribute1_id 
                LEFT OUTER JOIN mst_ledger_attributes L2 ON L2.id = i.ledger_attribute2_id 
                LEFT OUTER JOIN mst_ledger_attributes L3 ON L3.id = i.ledger_attribute3_id 
                LEFT OUTER JOIN mst_ledger_attributes L4 ON L4.id = i.ledger_attribute4_id 
                LEFT OUTER JOIN mst_ledger_attributes L5 ON L5.id = i.ledger_attribute5_id 
                LEFT OUTER JOIN mst_pos_counter ON mst_pos_counter.id = i.pos_counter_id 
                LEFT OUTER JOIN mst_pos_customer ON mst_pos_customer.id = i.pos_customer_id 
                LEFT OUTER JOIN mst_ledger tds_ledger on tds_ledger.id = i.tds_gl_id 
                LEFT OUTER JOIN mst_ledger cash_bank_gl ON cash_bank_gl.id = i.cash_bank_gl_id 
                LEFT OUTER JOIN tr_invoice_gsp_response einv ON einv.bill_id = i.id 
                where i.enterprise_id = '" + apiDataFrom.enterprise_id + @"' 
                and i.company_id = '" + apiDataFrom.company_id + @"' 
                and i.vtype in (" + ((int)AbMenuMaster.Sales).GetHashCode() + ", " + ((int)AbMenuMaster.POS_Sales).GetHashCode() + ", " + ((int)AbMenuMaster.Suspended_POS_Sales).GetHashCode() + ", " + ((int)AbMenuMaster.Purchase_Return).GetHashCode() + @") 
                and i.vdate >= '" + info.from_period + "' and i.vdate <= '" + info.to_period + "' and ifnull(i.document_status, 0) not in (" + ((int)AbDocumentStatus.Draft).GetHashCode() + @") 
                and i.id not in (select vid from log_tally_import where company_id = '" + apiData.company_id + "' and vtype = " + info.to_vtype.GetHashCode() + " and tally_id = 'InterCompanySaleToSale') " +
             @" order by i.id, det.sequence, det.id ";
            // The query runs against the source context. errorMsg is filled by the call and is
            // checked before the data set is used.
            var dsMain = GetMisc(apiDataFrom, new Query(queryStr), DatabaseType.Online, out errorMsg, true);
            // A failed query is returned with its error text. An empty or invalid result is
            // returned as return code 0 with a message. No counts are produced in either case.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                return new ABServiceRetObject(APIReturnCode.UnknownError, errorMsg);
            }
            if (AbValidateData.IsNotValidDataSet(dsMain))
            {
                return new ABServiceRetObject(0, "No pending invoce to transfer");
            }

            // Each invoice appears on as many rows as it has detail lines. vidList records the
            // invoices already handled, so only the first row seen for a vid builds a document.
            var vidList = new List<string>();
            // Run tallies: saved and failed invoices are counted, and the message of each failed
            // save is appended to errorContent.
            var failCount = 0;
            var errorContent = "";
            var successCount = 0;

            // Called once on the whole data set before any row is read, with tds_section_id as the
            // source column and tds_section_name as the display column.
            UpdateTDSInfo(apiData, dsMain, "tds_section_id", "", "", "tds_section_name", "");

            // Outer pass over every row. The vid check below turns it into one iteration per
            // invoice.
            foreach (var row in dsMain.Tables[0].Rows)
            {
                var vid = ABConvert.ToString(((DataRow)row)["vid"]);
                if (vidList.Contains(vid))
                {
                    continue;
                }
                vidList.Add(vid);
                // Gathers all rows of this invoice. Header fields are read from the first row
                // because they repeat on each row, and every row becomes one item detail.
                var rows = dsMain.Tables[0].Select("vid = '" + vid + "'");
                // rows holds at least the row this vid was read from, so rows[0] is present.
                var firstRow = rows[0];
                // The source vtype is kept and later passed to the save. Each of the four types
                // the query allows is therefore saved as the same type in the target.
                var vtype = (AbMenuMaster)ABConvert.ToInt32(firstRow["vtype"]);
                var doc = new AbIInvoice();

                // doc.id holds the source id while the attachment list is loaded by it. It is
                // replaced with a fresh Guid just before saving.
                doc.id = vid;
                // branch_id and det_warehouse_id are already target-company ids, mapped by name in
                // the query. The header warehouse is the first detail line's warehouse.
                doc.location.id = ABConvert.ToString(firstRow["branch_id"]);
                doc.warehouse.id = ABConvert.ToString(firstRow["det_warehouse_id"]);
                doc.type = (AbInvoiceType)ABConvert.ToInt32(firstRow["type"]);

                doc.reason_for_issue_note = (ABReasonForIssueNote)ABConvert.ToInt32(firstRow["reason_for_issue_note"]);
                doc.gst_type = ABConvert.ToInt32(firstRow["gst_type"]);
                // rcm_applicable is true only when the stored value is exactly 1.
                doc.rcm_applicable = ABConvert.ToInt32(firstRow["rcm_applicable"]) == 1;

                doc.category.id = ABConvert.ToString(firstRow["category_id"]);
                doc.gst_tds_tax_rate = ABConvert.ToDouble(firstRow["gst_tds_tax_rate"]);
                doc.gst_tds_taxable = ABConvert.ToDouble(firstRow["gst_tds_taxable"]);
                doc.gst_tds_tax_amount = ABConvert.ToDouble(firstRow["gst_tds_tax_amount"]);
                // party_id is the target party whose id_name equals the source party's. A source
                // party with an empty id_name finds no match in the query.
                doc.party.id = ABConvert.ToString(firstRow["party_id"]);
                doc.party_email = ABConvert.ToString(firstRow["party_email"]);
                doc.location_state_id = ABConvert.ToString(firstRow["location_state_id"]);
                doc.party_state_id = ABConvert.ToString(firstRow["party_state_id"]);
                doc.currency_code = ABConvert.ToString(firstRow["currency_code"]);
                doc.conversion_rate = ABConvert.ToDouble(firstRow["conv_rate"]);
                // The header salesman comes from det_salesman_id on the first row, which is the
                // first detail line's sales executive mapped by name. It does not come from the
                // header salesman_id column.
                doc.salesman.id = ABConvert.ToString(firstRow["det_salesman_id"]);
                doc.cash_bank_gl.id = ABConvert.ToString(firstRow["cash_bank_gl_id"]);
                doc.voucher_number.num = ABConvert.ToInt32(firstRow["num"]);
                doc.voucher_number.prefix = ABConvert.ToString(firstRow["prefix"]);
                doc.voucher_number.suffix = ABConvert.ToString(firstRow["suffix"]);
                doc.vdate = ABConvert.ToDateTimeString(firstRow["vdate"]);
                doc.ref_no = ABConvert.ToString(firstRow["ref_no"]);
                doc.ref_date = ABConvert.ToDateTimeString(firstRow["ref_date"]);
                doc.ag_bill_no = ABConvert.ToString(firstRow["ag_bill_no"]);
                doc.ag_bill_date = ABConvert.ToDateTimeString(firstRow["ag_bill_date"]);
                doc.agent.id = ABConvert.ToString(firstRow["agent_id"]);
                doc.billing_address = ABConvert.ToString(firstRow["billing_address"]);
                doc.party_gst_no = ABConvert.ToString(firstRow["party_gst_no"]);
                doc.party_contact_person = ABConvert.ToString(firstRow["party_contact_person"]);
                doc.shipping_address = ABConvert.ToString(firstRow["shipping_address"]);
                // shipping_address_id was mapped in the query by the name of the source
                // dispatch-from record. It is set here with an empty display value.
                doc.shipping_address_master.SetValue(ABConvert.ToString(firstRow["shipping_address_id"]), "");
                doc.payment_term.id = ABConvert.ToString(firstRow["payment_term_id"]);
                doc.due_date = ABConvert.ToDateTimeString(firstRow["due_date"]);
                doc.remark = ABConvert.ToString(firstRow["remark"]);
                doc.tax_style = ABConvert.ToInt32(firstRow["tax_style"]);
                doc.pick_pack_id = ABConvert.ToString(firstRow["pick_pack_id"]);

                // Fills the billing charge totals from the first row's header columns. Its
                // bill_amount is later passed to Display_CommonProperty.
                DisplayDocumentBillingCharges(doc.document_billing_charges, firstRow);

                // A new logistic object is created before the shipping, e-way bill and e-invoice
                // fields are copied onto it. DisplayDocumentExtin later receives this same object.
                doc.logistic = new AbILogistic();
                doc.logistic.destination = ABConvert.ToString(firstRow["destination"]);
                doc.logistic.buyer_gst_in = ABConvert.ToString(firstRow["e_comm_party_gst"]);
                doc.logistic.shipping_mode = ABConvert.ToInt32(firstRow["shipping_mode"]);
                doc.logistic.shipping_company.id = ABConvert.ToString(firstRow["shipping_company_id"]);
                doc.logistic.place_of_supply.id = ABConvert.ToString(firstRow["place_of_supply_id"]);
                doc.logistic.shipping_tracking_no = ABConvert.ToString(firstRow["shipping_tracking_no"]);
                doc.logistic.shipping_date = ABConvert.ToDateTimeString(firstRow["shipping_date"]);
                doc.logistic.bill_of_entry_no = ABConvert.ToString(firstRow["bill_of_entry_no"]);
                doc.logistic.bill_of_entry_date = ABConvert.ToDateTimeString(firstRow["bill_of_entry_date"]);
                doc.logistic.eway_bill_no = ABConvert.ToString(firstRow["eway_bill_no"]);
                doc.logistic.eway_bill_date = ABConvert.ToDateTimeString(firstRow["eway_bill_date"]);
                doc.logistic.eway_valid_upto = ABConvert.ToDateTimeString(firstRow["eway_valid_upto"]);
                doc.logistic.eway_cancel_date = ABConvert.ToDateTimeString(firstRow["eway_cancel_date"]);
                doc.logistic.einv_irn = ABConvert.ToString(firstRow["einv_irn"]);
                doc.logistic.einv_qrcode = ABConvert.ToString(firstRow["einv_qrcode"]);
                doc.logistic.einv_cancel_reason = ABConvert.ToString(firstRow["einv_cancel_reason"]);
                doc.logistic.einv_cancel_date = ABConvert.ToDateTimeString(firstRow["einv_cancel_date"]);
                doc.logistic.distance = ABConvert.ToDouble(firstRow["distance"]);
                doc.logistic.shipping_charges = ABConvert.ToDouble(firstRow["shipping_charges"]);
                doc.logistic.vehicle_no = ABConvert.ToString(firstRow["vehicle_no"]);
                doc.logistic.shipping_charge_type = ABConvert.ToInt32(firstRow["shipping_charge_type"]);
                doc.logistic.document_through = ABConvert.ToString(firstRow["document_through"]);
                doc.logistic.port_of_landing = ABConvert.ToString(firstRow["port_of_landing"]);
                doc.logistic.port_of_discharge = ABConvert.ToString(firstRow["port_of_discharge"]);
                doc.logistic.port_address = ABConvert.ToString(firstRow["port_address"]);
                doc.logistic.shipping_company_address = ABConvert.ToString(firstRow["shipping_company_address"]);
                // Port, TDS ledger, ledger attributes, units, sub-items, posting ledgers and line
                // attributes are matched by name through FABImportService.GetID against the target
                // company. Where the source name is empty or unmatched, the field follows whatever
                // GetID returns, but for an attribute a blank name stays blank.
                doc.logistic.port.id = FABImportService.GetID(apiData, AbMenuMaster.Port, ABConvert.ToString(firstRow["port_name"]));
                doc.logistic.no_of_packet = ABConvert.ToInt32(firstRow["no_of_packet"]);
                doc.logistic.weight = ABConvert.ToDouble(firstRow["weight"]);
                doc.logistic.custom_duty = ABConvert.ToDouble(firstRow["custom_duty"]);
                doc.logistic.cha = ABConvert.ToDouble(firstRow["cha"]);
                doc.logistic.freight = ABConvert.ToDouble(firstRow["freight"]);
                doc.logistic.other_expense = ABConvert.ToDouble(firstRow["other_expense"]);
                // Five udf slots, in order udf1 to udf5.
                doc.udf_list = new List<string>();
                doc.udf_list.Add(ABConvert.ToString(firstRow["udf1"]));
                doc.udf_list.Add(ABConvert.ToString(firstRow["udf2"]));
                doc.udf_list.Add(ABConvert.ToString(firstRow["udf3"]));
                doc.udf_list.Add(ABConvert.ToString(firstRow["udf4"]));
                doc.udf_list.Add(ABConvert.ToString(firstRow["udf5"]));

                doc.tds_info.section.id = ABConvert.ToString(firstRow["tds_section_id"]);
                // The TDS section id is copied unchanged, while the TDS ledger is looked up in the
                // target company by the source ledger name.
                doc.tds_info.ledger.id = FABImportService.GetID(apiData, AbMenuMaster.GL_Ledger, ABConvert.ToString(firstRow["tds_gl_name"]));
                doc.tds_info.gross_amount = ABConvert.ToDouble(firstRow["tds_gross_amount"]);
                doc.tds_info.rate = ABConvert.ToDouble(firstRow["tds_rate"]);
                doc.tds_info.tds_amount = ABConvert.ToDouble(firstRow["tds_amount"]);

                // Five slots are always added in order, so each list position lines up with
                // ledger_attribute1 to 5 even when some are blank.
                doc.ledger_attribute_list = new List<AbIIDValue>();
                doc.ledger_attribute_list.Add(new AbIIDValue(string.IsNullOrWhiteSpace(ABConvert.ToString(firstRow["ledger_attribute1_name"])) ? "" : FABImportService.GetID(apiData, AbMenuMaster.mst_ledger_consolidated, ABConvert.ToString(firstRow["ledger_attribute1_name"])), ""));
                doc.ledger_attribute_list.Add(new AbIIDValue(string.IsNullOrWhiteSpace(ABConvert.ToString(firstRow["ledger_attribute2_name"])) ? "" : FABImportService.GetID(apiData, AbMenuMaster.mst_ledger_consolidated, ABConvert.ToString(firstRow["ledger_attribute2_name"])), ""));
                doc.ledger_attribute_list.Add(new AbIIDValue(string.IsNullOrWhiteSpace(ABConvert.ToString(firstRow["ledger_attribute3_name"])) ? "" : FABImportService.GetID(apiData, AbMenuMaster.mst_ledger_consolidated, ABConvert.ToString(firstRow["ledger_attribute3_name"])), ""));
                doc.ledger_attribute_list.Add(new AbIIDValue(string.IsNullOrWhiteSpace(ABConvert.ToString(firstRow["ledger_attribute4_name"])) ? "" : FABImportService.GetID(apiData, AbMenuMaster.mst_ledger_consolidated, ABConvert.ToString(firstRow["ledger_attribute4_name"])), ""));
                doc.ledger_attribute_list.Add(new AbIIDValue(string.IsNullOrWhiteSpace(ABConvert.ToString(firstRow["ledger_attribute5_name"])) ? "" : FABImportService.GetID(apiData, AbMenuMaster.mst_ledger_consolidated, ABConvert.ToString(firstRow["ledger_attribute5_name"])), ""));
                // Loaded through the target context but keyed by the source invoice id, which
                // doc.id still holds. The attachment ids are regenerated before saving.
                doc.attachments = Display_DocumentAttachmentList(apiData, doc.id, true);
                // Reads the source company's extension data for this vid. It receives the
                // document_extin, logistic, billing charges and ledger attribute list built above,
                // so it must run after they are filled.
                DisplayDocumentExtin(apiDataFrom, vid, doc.document_extin, doc.logistic, doc.document_billing_charges, doc.ledger_attribute_list);

                // Builds one item detail for each row of this invoice.
                foreach (var row1 in rows)
                {
                    var detail = new AbItemDetail();

                    detail.id = ABConvert.ToString(row1["det_id"]);
                    detail.sales_return = (ABPOSSalesReturn)ABConvert.ToInt32(row1["sales_return"]);
                    // item_id is already the target or parent company item found by barcode in the
                    // query. The sub-item lookup on the next line is scoped to it, so it must be
                    // set first.
                    detail.item.id = ABConvert.ToString(row1["item_id"]);
                    detail.sub_item.id = FABImportService.GetID(apiData, AbMasterListType.SubItem, ABConvert.ToString(row1["sub_item_name"]), detail.item.id);
                    detail.print_description = ABConvert.ToString(row1["print_description"]);
                    // Units, pack units and grand pack units are resolved in the target company by
                    // the source unit names.
                    detail.unit.id = FABImportService.GetID(apiData, AbMenuMaster.Item_Unit, ABConvert.ToString(row1["unit_name"]));
                    detail.qty = ABConvert.ToDouble(row1["qty"]);
                    detail.free_qty = ABConvert.ToDouble(row1["free_qty"]);
                    detail.pack_unit.id = FABImportService.GetID(apiData, AbMenuMaster.Item_Unit, ABConvert.ToString(row1["pack_unit_name"]));
                    detail.warehouse.id = ABConvert.ToString(row1["det_warehouse_id"]);
                    detail.pack_qty = ABConvert.ToDouble(row1["pack_qty"]);
                    detail.grand_pack_unit.id = FABImportService.GetID(apiData, AbMenuMaster.Item_Unit, ABConvert.ToString(row1["gpack_unit_name"]));
                    detail.grand_pack_qty = ABConvert.ToDouble(row1["gpack_qty"]);
                    detail.gross = ABConvert.ToDouble(row1["gross"]);
                    detail.tare = ABConvert.ToDouble(row1["tare"]);
                    detail.rate = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["rate"]), doc.conversion_rate);
                    detail.mrp = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["mrp"]), doc.conversion_rate);
                    detail.effective_rate = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["effective_rate"]), doc.conversion_rate);
                    detail.sales_rate = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["detail_sales_rate"]), doc.conversion_rate);
                    detail.wholesale_rate = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["detail_wholesale_rate"]), doc.conversion_rate);
                    detail.dealer_rate = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["detail_dealer_rate"]), doc.conversion_rate);
                    detail.markup_percentage = ABConvert.ToDouble(row1["detail_mark_up"]);
                    detail.line_level_barcode = ABConvert.ToString(row1["line_level_barcode"]);
                    detail.einvoice_description = ABConvert.ToString(row1["einvoice_description"]);
                    detail.amount = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["amount"]), doc.conversion_rate);
                    // tax_id was picked in the query as a target tax code with the same rate as
                    // the source line's code. Two target codes sharing a rate resolve to whichever
                    // the database returns first.
                    detail.tax.id = ABConvert.ToString(row1["tax_id"]);
                    detail.taxable = ABConvert.ToDouble(row1["taxable"]);
                    detail.tax_amount = ABConvert.ToDouble(row1["tax_amount"]);
                    detail.tax_rate = ABConvert.ToDouble(row1["tax_rate"]);
                    detail.igst_tax_rate = ABConvert.ToDouble(row1["igst_tax_rate"]);
                    detail.igst_tax_amount = ABConvert.ToDouble(row1["igst_tax_amount"]);
                    detail.cgst_tax_rate = ABConvert.ToDouble(row1["cgst_tax_rate"]);
                    detail.cgst_tax_amount = ABConvert.ToDouble(row1["cgst_tax_amount"]);
                    detail.sgst_tax_rate = ABConvert.ToDouble(row1["sgst_tax_rate"]);
                    detail.sgst_tax_amount = ABConvert.ToDouble(row1["sgst_tax_amount"]);
                    detail.cess_amount = ABConvert.ToDouble(row1["det_cess_amount"]);
                    detail.cess_rate = ABConvert.ToDouble(row1["det_cess_rate"]);
                    detail.state_cess_amount = ABConvert.ToDouble(row1["det_state_cess_amount"]);
                    detail.state_cess_rate = ABConvert.ToDouble(row1["det_state_cess_rate"]);
                    detail.advance_amount = ABConvert.ToDouble(row1["advance"]);
                    detail.promo_discount_qty = ABConvert.ToDouble(row1["promo_discount_rate"]);
                    detail.promo_discount_value = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["promo_discount_value"]), doc.conversion_rate);
                    detail.misc1_rate = ABConvert.ToDouble(row1["det_misc1_rate"]);
                    detail.misc1_value = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["det_misc1_value"]), doc.conversion_rate);
                    detail.misc2_rate = ABConvert.ToDouble(row1["det_misc2_rate"]);
                    detail.misc2_value = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["det_misc2_value"]), doc.conversion_rate);
                    detail.misc3_rate = ABConvert.ToDouble(row1["det_misc3_rate"]);
                    detail.misc3_value = ABConvert.ToDocumentCurrency(ABConvert.ToDouble(row1["det_misc3_value"]), doc.conversion_rate);

                    detail.attribute_list = new List<AbIIDValue>();
                    // Line attributes are looked up by name among the item attribute masters
                    // (mst_item_attributes), where the source names come from. A blank name stays
                    // blank, since a master's code may be blank too.
                    detail.attribute_list.Add(new AbIIDValue(string.IsNullOrWhiteSpace(ABConvert.ToString(row1["attribute1_name"])) ? "" : FABImportService.GetID(apiData, AbMenuMaster.mst_item_consolidated, ABConvert.ToString(row1["attribute1_name"])), ""));
                    detail.attribute_list.Add(new AbIIDValue(string.IsNullOrWhiteSpace(ABConvert.ToString(row1["attribute2_name"])) ? "" : FABImportService.GetID(apiData, AbMenuMaster.mst_item_consolidated, ABConvert.ToString(row1["attribute2_name"])), ""));
                    detail.attribute_list.Add(new AbIIDValue(string.IsNullOrWhiteSpace(ABConvert.ToString(row1["attribute3_name"])) ? "" : FABImportService.GetID(apiData, AbMenuMaster.mst_item_consolidated, ABConvert.ToString(row1["attribute3_name"])), ""));
                    detail.attribute_list.Add(new AbIIDValue(string.IsNullOrWhiteSpace(ABConvert.ToString(row1["attribute4_name"])) ? "" : FABImportService.GetID(apiData, AbMenuMaster.mst_item_consolidated, ABConvert.ToString(row1["attribute4_name"])), ""));
                    detail.attribute_list.Add(new AbIIDValue(string.IsNullOrWhiteSpace(ABConvert.ToString(row1["attribute5_name"])) ? "" : FABImportService.GetID(apiData, AbMenuMaster.mst_item_consolidated, ABConvert.ToString(row1["attribute5_name"])), ""));
                    detail.service_date = ABConvert.ToDateTimeString(row1["service_date"]);
                    detail.service_location = ABConvert.ToString(row1["service_location"]);
                    detail.posting_gl.id = FABImportService.GetID(apiData, AbMenuMaster.GL_Ledger, ABConvert.ToString(row1["posting_gl_name"]));
                    // Uses the same det_salesman_id mapping as the header salesman, applied per
                    // line.
                    detail.salesman.id = ABConvert.ToString(row1["det_salesman_id"]);
                    detail.remark = ABConvert.ToString(row1["det_remark"]);
                    detail.item_master_udf1 = ABConvert.ToString(row1["item_master_udf1"]);
                    detail.item_master_udf2 = ABConvert.ToString(row1["item_master_udf2"]);
                    detail.item_master_udf3 = ABConvert.ToString(row1["item_master_udf3"]);
                    detail.item_master_udf4 = ABConvert.ToString(row1["item_master_udf4"]);
                    detail.item_master_udf5 = ABConvert.ToString(row1["item_master_udf5"]);
                    detail.barcode = ABConvert.ToString(row1["barcode"]);

                    // Copies the number, date, type and reference of the linked parent from the
                    // tr_linkage row whose cancel_flag is 0 or null.
                    detail.parent = new AbLinkageRow();
                    detail.parent.vno = ABConvert.ToString(row1["parent_vno"]);
                    detail.parent.date = ABConvert.ToDateTimeString(row1["parent_vdate"]);
                    detail.parent.vtype = ABConvert.ToInt32(row1["parent_vtype"]);
                    detail.parent.ref_no = ABConvert.ToString(row1["parent_refno"]);
                    detail.parent.ref_date = ABConvert.ToDateTimeString(row1["parent_refdate"]);

                    // Builds item information for each row using the source vtype. The list-level
                    // call after the loop then processes all details together.
                    detail.item_info = SetItemInfoForDisplay(apiData, row1, vtype);
                    doc.item_detail.Add(detail);
                }
                // Runs after every detail is added, passing the document date and the target party
                // id, with no lead list and an empty Guid.
                SetItemInfoForDisplay(apiData, doc.item_detail, (List<ABCRMLeadDetail>)null, vtype, Guid.Empty, doc.vdate, doc.party.id);
                // Runs while the details still carry their source ids, before those ids are
                // replaced below.
                DisplayDocumentDetailExtin(apiDataFrom, vid, doc.item_detail);
                // Reads by the source vid and vtype, and retVal is passed in as well.
                doc.common_property = Display_CommonProperty(apiDataFrom, retVal, vtype, vid, doc.document_billing_charges.bill_amount, firstRow);

                // New ids for the document, each detail and each attachment stop the copy from
                // sharing keys with the source rows. This step must follow every loader that reads
                // by the old ids.
                doc.id = Guid.NewGuid().ToString();
                foreach (var det in doc.item_detail)
                {
                    det.id = Guid.NewGuid().ToString();
                }
                // attachments may be null, so the loop is guarded.
                if (doc.attachments != null)
                {
                    foreach (var att in doc.attachments)
                    {
                        att.id = Guid.NewGuid().ToString();
                    }
                }
                // Saves into the target company with the source vtype. The true flag, empty string
                // and zero are the same for every invoice.
                var ret = SaveUpdate_Invoice(apiData, vtype, true, doc, "", 0);
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    // A failed invoice is counted and its message kept. The continue skips the log
                    // entry, so the invoice stays eligible and is picked up again on the next run.
                    failCount++;
                    errorContent += ret.Message + Environment.NewLine;
                    continue;
                }
                else
                {
                    // Only a successful save reaches the log entry below.
                    successCount++;
                }

                // The log row records the source vid (not the new doc.id), the target company and
                // to_vtype, under the 'InterCompanySaleToSale' tag. These are exactly the values
                // the query's NOT IN clause matches, which keeps the invoice from being copied
                // twice.
                var queryInfoList = new List<SetDataInfo>();
                queryInfoList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.LogImportTally
                    , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0)
                    , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0)
                    , new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0)
                    , new QueryParamML(ParamTypeML.Guid, vid, 0)
                    , new QueryParamML(ParamTypeML.Int, info.to_vtype.GetHashCode(), 0)
                    , new QueryParamML(ParamTypeML.String, "InterCompanySaleToSale", 0)));
                // Written per invoice right after its save, so an invoice saved before a later one
                // fails is still logged.
                DataAccess.SetData(apiData, queryInfoList);
            }
            // A per-invoice failure does not end the run. The return code is Success when no
            // invoice failed, and otherwise stays UnknownError from construction. The counts are
            // in Message. The failure messages, one per line, go into JsonDataTable as plain text.
            retVal.Message = "Success: " + successCount + ", Failed: " + failCount;
            if (failCount == 0)
            {
                retVal.ReturnCode = APIReturnCode.Success;
            }
            // errorContent is empty when nothing failed.
            retVal.JsonDataTable = errorContent;

            return retVal;
        }
    }
}
