/*
 * Builds the SQL text of the document reads and writes and registers it. PopulateGetDocuments
 * fills m_ListGetSubQuery under GetQuerySubType keys and PopulateSetDocuments fills
 * m_ListSetSubQuery under SetQuerySubType keys; each first calls its stock-and-assets counterpart.
 * The column-list constants fix the order of the positional parameters @0, @1 and so on, and
 * several extend another, so a save's values must come in list order. DisplayText builds the
 * displays, using Names and LineSelect to add master names and det_ aliases. PrintText rewrites a
 * display so it takes many ids, and EditListText, ShortListText and PendingLinesText build the
 * lists. Many texts leave @n slots that the caller fills with SQL fragments such as conditions,
 * quoted id lists or column lists.
 */
using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Documents: the saves of invoices, deliveries, vouchers and the other transactions (header
    /// rows upserted by id, lines inserted after the old lines of an edited document are deleted),
    /// their line details (links to parent lines, batches, serials, barcodes, dimensions, extended
    /// data), the stock, bill, TDS, tender and ledger postings, the deletes of documents, and the
    /// displays, lists and checks that read them. Column lists follow the order of the callers'
    /// QueryParamML lists.
    /// </summary>
    partial class DataAccess
    {
        const string DeliveryHeadColumns = "id, updated_at, enterprise_id, company_id, branch_id, warehouse_id, vtype, category_id, party_id, party_email, salesman_id, prefix, " +
            "num, suffix, vno, vdate, ref_no, ref_date, agent_id, billing_address, party_gst_no, party_contact_person, shipping_address, remark, " +
            "destination, shipping_mode, shipping_company_id, shipping_tracking_no, shipping_date, shipping_charges, vehicle_no, " +
            "shipping_charge_type, document_through, port_of_landing, port_of_discharge, no_of_packet, weight, udf1, udf2, udf3, udf4, udf5, " +
            "approval_status, custom_duty, cha, freight, other_expense, place_of_supply_id, gst_type, tax_style, currency_code, conv_rate, " +
            "bill_value, item_misc1_total, item_misc2_total, item_misc3_total, taxable_total, tax_amount_total, misc1_rate, misc1_value, " +
            "misc2_rate, misc2_value, misc3_rate, misc3_value, round_off, bill_amount, cur_bill_amount, cess_amount_total, distance, " +
            "eway_bill_no, eway_bill_date, eway_valid_upto, state_cess_amount_total, port_address, port_id, shipping_address_id, " +
            "eway_cancel_date, ledger_attribute1_id, ledger_attribute2_id, ledger_attribute3_id, ledger_attribute4_id, ledger_attribute5_id";
        /// <summary>
        /// Delivery line in save order, also the line list of Display_Delivery and
        /// PrintDocument_Dispatch. InvoiceLineColumns appends its own columns after
        /// bundle_parent_id, so the two line saves share positions up to there.
        /// </summary>
        const string DeliveryLineColumns = "id, updated_at, enterprise_id, company_id, vid, branch_id, vtype, sr_no, item_id, sub_item_id, print_description, unit_id, qty, " +
            "pack_unit_id, pack_qty, attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, service_date, service_location, " +
            "remark, gross, tare, item_master_udf1, item_master_udf2, item_master_udf3, item_master_udf4, item_master_udf5, rate, amount, " +
            "tax_id, taxable, tax_amount, tax_rate, misc1_rate, misc1_value, misc2_rate, misc2_value, misc3_rate, misc3_value, effective_rate, " +
            "doc_misc1_value, doc_misc2_value, doc_misc3_value, cgst_tax_rate, cgst_tax_amount, sgst_tax_rate, sgst_tax_amount, igst_tax_rate, " +
            "igst_tax_amount, cess_rate, cess_amount, free_qty, state_cess_rate, state_cess_amount, barcode, sales_rate, mrp, wholesale_rate, " +
            "gpack_unit_id, gpack_qty, einvoice_description, warehouse_id, dealer_rate, mark_up, bundle_parent_id";
        /// <summary>
        /// A link ties a line (detail_id of document vid) to the parent line it was taken from
        /// (parent_detail_id of parent_vid). The pending lists subtract the qty of these rows from
        /// the parent line. Rows with cancel_flag = 1 are reversals; the line deletes of an edit
        /// keep them by deleting only cancel_flag = 0.
        /// </summary>
        const string LinkageColumns = "id, updated_at, enterprise_id, company_id, vid, vno, vdate, vtype, detail_id, qty, parent_vid, parent_vno, parent_vdate, " +
            "parent_vtype, parent_detail_id, parent_refno, parent_refdate, cancel_flag, parent_bom_detail_id, payment_stage";
        /// <summary>
        /// Stock postings. The balance queries count ri_tag 0 as a receipt and any other value as
        /// an issue, so receipts of 10 and 5 with an issue of 4 give 11. with_jobber = 1 marks
        /// stock held at a job worker: GetSubItemBalance_WithJoober reads only those rows and
        /// GetSubItemBalance leaves them out.
        /// </summary>
        const string StockColumns = "id, updated_at, enterprise_id, company_id, branch_id, warehouse_id, vtype, party_id, vid, vno, vdate, item_id, unit_id, " +
            "attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, qty, pack_qty, doc_rate, effective_rate, cost_price, " +
            "ri_tag, remark, approval_status, sub_item_id, amount, detail_id, with_jobber, cancel_flag, line_level_barcode, sales_rate, " +
            "wholesale_rate, gpack_qty, mrp, ref_no, ref_date, dealer_rate, project_id, work_order_id, site_id, project_activity_id";
        /// <summary>
        /// Serial postings. stock_id is the id of the et_stock row the serial moved with;
        /// GetMultiDetailBalance joins on it to read that row's with_jobber and vdate.
        /// </summary>
        const string StockMdColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, detail_id, item_id, sub_item_id, value_1, value_2, value_3, ri_tag, qty, " +
            "pack_qty, stock_id, cancel_flag, grand_pack_qty, mrp, sales_price";
        /// <summary>
        /// Serial ranges of a line (from_range to to_range), stored in tr_multi_detail_range with
        /// the line's date, branch and warehouse.
        /// </summary>
        const string StockRangeColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, detail_id, item_id, from_range, to_range, qty, ri_tag, vdate, branch_id, " +
            "warehouse_id";
        /// <summary>
        /// A running balance per company, branch, warehouse and item. SaveEtStockBalance inserts
        /// with these columns or adds to the qty of the matching row.
        /// </summary>
        const string StockBalColumns = "id, updated_at, enterprise_id, company_id, branch_id, warehouse_id, item_id, qty";
        /// <summary>
        /// Batch postings to et_batch. GetBatchDetailBalance counts qty plus free_qty, so a receipt
        /// of 10 with 2 free and an issue of 5 leave 7. Its pack and grand-pack balances use
        /// pack_qty and gpack_qty alone.
        /// </summary>
        const string BatchColumns = "id, updated_at, enterprise_id, company_id, vid, branch_id, warehouse_id, vtype, vno, vdate, item_id, sub_item_id, batch_no, " +
            "manufacturing_date, expiry_date, mrp, sales_rate, detail_id, ri_tag, qty, pack_qty, barcode, manufacturer_name, retailer_markup, " +
            "wholesale_markup, wholesale_rate, dealer_markup, dealer_rate, remark, scheme_on, free_qty, cost_price, approval_status, pur_price, " +
            "cancel_flag, free_pack_qty, gpack_qty, free_gpack_qty, scheme_free_qty";
        /// <summary>
        /// Batch rows of a line as entered, in tr_batch. DisplayText joins tr_batch to a line where
        /// the batch row's id equals the line's id, so a line shows the batch row saved under its
        /// own id.
        /// </summary>
        const string TrBatchColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, vdate, item_id, sub_item_id, batch_no, manufacturer_name, " +
            "manufacturing_date, expiry_date, qty, pack_qty, sales_rate, barcode, mrp";
        // The MRP a batch row b counts under (the batch list's and the item analysis's): an issue
        // stored without one under the highest its batch was received under at its location and warehouse.
        const string BatchMrp = "if(b.ri_tag = 0 or b.mrp <> 0, b.mrp, ifnull((select max(r.mrp) from et_batch r where r.company_id = b.company_id and r.item_id = b.item_id " +
            " and r.batch_no = b.batch_no and r.branch_id <=> b.branch_id and r.warehouse_id <=> b.warehouse_id and r.ri_tag = 0), 0))";
        /// <summary>
        /// Serial numbers of a line (up to three values each) with their prefix and number, in
        /// tr_multi_detail. PrintDocument_MultiDetailData reads them in vid, detail_id, value_1
        /// order.
        /// </summary>
        const string MultiColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, detail_id, item_id, sub_item_id, value_1, value_2, value_3, qty, pack_qty, " +
            "grand_pack_qty, mrp, sales_price, prefix, num";
        /// <summary>
        /// Length, breadth, height and count of a line's pieces; sequence sets their order on the
        /// print.
        /// </summary>
        const string DimensionColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, detail_id, item_id, description, length, breadth, height, nos, qty, " +
            "sequence";
        /// <summary>
        /// Bundle items sold on an invoice. An invoice line's bundle_parent_id holds the id of the
        /// row here that it belongs to, and PrintDocument_BundleDetailDataItemBased joins on it.
        /// </summary>
        const string MainItemColumns = "id, updated_at, enterprise_id, company_id, vid, vtype, item_id, qty, rate, amount, unit_id, sequence";
        /// <summary>
        /// Extra import and purchase fields of a document. Delete_DocumentExtin deletes these rows
        /// by id, not by vid like the line details.
        /// </summary>
        const string ExtinColumns = "id, updated_at, enterprise_id, company_id, vtype, vno, vdate, shipping_company_address, bill_of_entry_no, bill_of_entry_date, " +
            "buyer_gst_in, insurance, loading, custom_expense, pur_handling, pur_documentation, pur_bank_charges, other_cess_amount_total, " +
            "less_adv_claimed_amt, less_ret1_claimed_amt, less_ret2_claimed_amt, less_ret3_claimed_amt, promo_discount_total";
        /// <summary>
        /// Project, work order, site, activity and salesman of a document, deleted by vid with
        /// DeleteEtDocumentExtinDetail.
        /// </summary>
        const string ExtinDetColumns = "id, updated_at, enterprise_id, company_id, vid, vtype, vno, vdate, project_id, work_order_id, site_id, project_activity_id, " +
            "salesman_id";
        /// <summary>
        /// Bill rows. A document's own open amount has bill_id equal to its vid; OpenFromPostings
        /// and SaveAdhocAdjustmentSelectedBill write it that way. A settling row carries the
        /// payer's vid and the settled bill's bill_id. OpenFromPostings inserts into exactly these
        /// columns with a fixed select list, so a change here needs the same change there.
        /// </summary>
        const string BillColumns = "id, updated_at, enterprise_id, company_id, vid, detail_id, vno, vdate, vtype, location_id, party_id, sub_party_id, bill_id, " +
            "bill_no, bill_date, debit_credit, amount, cur_code, conv_rate, cur_amount, cash_discount, type, fluctuation, remark, " +
            "approval_status, cancel_flag, salesman_id, due_date";
        /// <summary>
        /// TDS postings: deductee, TDS ledger and section, with the rate, gross amount and tax
        /// deducted.
        /// </summary>
        const string TdsColumns = "id, updated_at, enterprise_id, company_id, vid, detail_id, vtype, vno, vdate, branch_id, deductee_party_id, tds_gl_id, section_id, " +
            "rate, gross_amount, tds_amount, approval_status";
        /// <summary>
        /// The head every ledger voucher shares. JournalColumns, TransferColumns and ExpenseColumns
        /// append their own columns after approval_status.
        /// </summary>
        const string VoucherHeadColumns = "id, updated_at, enterprise_id, company_id, branch_id, category_id, vtype, prefix, num, suffix, vno, vdate, narration, " +
            "approval_status";
        /// <summary>
        /// Ledger line of journal, cash/bank and expense vouchers, in both currencies (amount_fc,
        /// amount_lc). pdc_detail_id ties a line to the post-dated cheque it takes in;
        /// GetPendingPDC uses it to leave out cheques already taken.
        /// </summary>
        const string LedgerLineColumns = "id, updated_at, enterprise_id, company_id, vid, branch_id, vtype, sr_no, gl_id, party_id, amount_fc, amount_lc, remark, tender_no, " +
            "bank_ref_id, bank_date, beneficiary, attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, debit_credit, " +
            "pdc_detail_id, payment_status, tds_section_id, tds_gl_id, tds_gross_amount, tds_rate, tds_amount, on_behalf_of_branch_id, " +
            "project_id, work_order_id, site_id, project_activity_id, currency_code, conv_rate";
        /// <summary>
        /// Cash/bank voucher head. It has no amount column, so EditList_PaymentVoucher sums the
        /// debit amount_lc of its lines instead.
        /// </summary>
        const string CashBankColumns = "id, updated_at, enterprise_id, company_id, branch_id, category_id, vtype, tender_posting_type, tender_id, prefix, num, suffix, vno, " +
            "vdate, currency_code, conv_rate, narration, approval_status, payment_voucher_type, ref_no";
        /// <summary>
        /// Tender lines of a sale. advance_order_id and credit_note_id name the POS order or the
        /// returning sale whose balance GetPOSOrderAdvance and GetPOSCreditNote reduce by the
        /// tender's amount.
        /// </summary>
        const string TenderColumns = "id, updated_at, enterprise_id, company_id, vid, vtype, tender_id, given, amount, bank_id, tender_date, card_type, credit_note_id, " +
            "tender_no, name_on_card, approval_code, loyalty_point, loyalty_rate, advance_order_id, pos_party_id, sdc";
        /// <summary>
        /// Material document head. MaterialAdjustmentColumns adds party_id, and MaterialSiteColumns
        /// adds the from and to project, work order, site and activity after tally_id.
        /// </summary>
        const string MaterialHeadColumns = "id, updated_at, enterprise_id, company_id, branch_id, warehouse_id, vtype, category_id, prefix, num, suffix, vno, vdate, remark, " +
            "udf1, udf2, udf3, udf4, udf5, approval_status, ledger_attribute1_id, ledger_attribute2_id, ledger_attribute3_id, " +
            "ledger_attribute4_id, ledger_attribute5_id, tally_id";
        /// <summary>
        /// Material lines. The adjustment's save and display append warehouse_id after
        /// bundle_parent_id; its print and the site document's texts use the list as it is.
        /// </summary>
        const string MaterialLineColumns = "id, updated_at, enterprise_id, company_id, vid, branch_id, vtype, sr_no, item_id, sub_item_id, print_description, unit_id, qty, " +
            "pack_unit_id, pack_qty, rate, mrp, amount, effective_rate, attribute1_id, attribute2_id, attribute3_id, attribute4_id, " +
            "attribute5_id, posting_gl_id, remark, ri_tag, item_master_udf1, item_master_udf2, item_master_udf3, item_master_udf4, " +
            "item_master_udf5, barcode, line_level_barcode, sales_rate, wholesale_rate, gpack_unit_id, gpack_qty, dealer_rate, mark_up, " +
            "bundle_parent_id";
        /// <summary>
        /// Post-dated cheque voucher head.
        /// </summary>
        const string PdcColumns = "id, updated_at, enterprise_id, company_id, branch_id, vtype, prefix, num, suffix, vno, vdate, remark, approval_status";
        const string PdcLineColumns = "id, updated_at, enterprise_id, company_id, vid, branch_id, vtype, sr_no, party_id, bank_id, cheque_no, dated, amount, remark";
        /// <summary>
        /// GST set-off voucher for a return month and year, with the credits available per tax.
        /// </summary>
        const string GstAdjColumns = "id, updated_at, enterprise_id, company_id, vtype, branch_id, month, year, prefix, num, suffix, vno, vdate, " +
            "available_integrated_tax, available_central_tax, available_state_tax, available_cess, narration, approval_status, gstn_no";
        /// <summary>
        /// One row per tax of a set-off, the tax given by row_type. Display_GSTAdjustmentVoucher
        /// skips the first six names (id to row_type) and shows the rest once per tax.
        /// </summary>
        const string GstAdjLineColumns = "id, updated_at, enterprise_id, company_id, vid, row_type, tax_payable, interest, late_fee, total_tax_payable, itc_integrated_tax, " +
            "itc_central_tax, itc_state_tax, itc_cess, tax_paid, paid_in_cash, total_adjusted, reverse_charge_payable, " +
            "reverse_charge_paid_in_cash";
        /// <summary>
        /// Inventory moved into assets: the head carries the cost, opening depreciation, months of
        /// depreciation and quantity.
        /// </summary>
        const string InvToAssetColumns = "id, updated_at, enterprise_id, company_id, branch_id, warehouse_id, vtype, inventory_item_id, asset_item_id, prefix, num, suffix, " +
            "vno, vdate, cost, opening_depreciation, depreciation_month, quantity, remark, approval_status";
        /// <summary>
        /// One asset per line, with its own number (asset_prefix, asset_num, asset_no) and purchase
        /// details. SaveEtInventoryToAssetDetail also copies asset_item_id into item_id.
        /// </summary>
        const string InvToAssetLineColumns = "id, updated_at, enterprise_id, company_id, vid, asset_item_id, asset_prefix, asset_num, asset_no, attribute1_id, attribute2_id, " +
            "attribute3_id, attribute4_id, attribute5_id, bill_no, bill_date, vendor_id, branch_id, cost, opening_depreciation, " +
            "depreciation_month, vtype, vdate, product_description, remark";
        /// <summary>
        /// An asset taken back into inventory, with the asset's attributes as from_attribute1_id to
        /// from_attribute5_id.
        /// </summary>
        const string AssetToInvColumns = "id, updated_at, enterprise_id, company_id, branch_id, warehouse_id, vdate, prefix, num, suffix, vno, vtype, asset_item_id, " +
            "asset_no, inventory_item_id, from_attribute1_id, from_attribute2_id, from_attribute3_id, from_attribute4_id, from_attribute5_id, " +
            "approval_status";
        /// <summary>
        /// Advance rows of a voucher line with their tax split. DeleteEtPaymentVoucherDetail
        /// deletes them with the voucher's lines.
        /// </summary>
        const string AdvanceColumns = "id, updated_at, enterprise_id, company_id, vid, detail_id, vtype, party_id, item_id, amount, igst, cgst, sgst, cess, taxable, " +
            "advance_type, branch_id, vdate, state_cess";
        /// <summary>
        /// Investment rows of a voucher line (ledger, item, qty, rate, side, charges), deleted with
        /// the voucher's lines.
        /// </summary>
        const string InvestmentColumns = "id, updated_at, enterprise_id, company_id, vid, vtype, branch_id, vdate, detail_id, gl_id, item_id, amount, qty, rate, " +
            "debit_credit, charges";
        /// <summary>
        /// Eye readings of a line, left and right.
        /// </summary>
        const string OpticalColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, detail_id, item_id, left_ucva, left_sph, left_cyl, left_axis, left_prism, " +
            "left_add, left_cva, right_ucva, right_sph, right_cyl, right_axis, right_prism, right_add, right_cva";
        /// <summary>
        /// Cashew quality figures of a line.
        /// </summary>
        const string CashewColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, detail_id, item_id, nut_count, rcn_moisture, rbs_out_turn, " +
            "projected_out_turn";
        /// <summary>
        /// Jewellery details of a line with diamond totals. Its diamonds sit in
        /// tr_jwellery_diamond_detail under jwellery_detail_id.
        /// </summary>
        const string JwelleryColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, detail_id, item_id, tag_no, tag_no_val, tag_function, gross_weight, rate, " +
            "making_charges, other_charges, cost, mrp, diamond_total_nos, diamond_total_carat, diamond_total_weight, " +
            "diamond_total_purchase_amount, diamond_total_sales_amount, other_weight, metal_weight, vdate, vno, image1_url, image2_url, " +
            "image3_url, hallmark";
        /// <summary>
        /// One diamond of a jewellery line (jwellery_detail_id), deleted together with the
        /// jewellery rows by DeleteEtJwelleryDetail.
        /// </summary>
        const string DiamondColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, detail_id, jwellery_detail_id, item_id, description, nos, carat, weight, " +
            "purchase_rate, purchase_amount, sales_rate, sales_amount, size, color, cut, clarity, certificate_no";
        /// <summary>
        /// What a job worker consumed for a line. Display_JobberConsumptionDetail names its ids
        /// through Names.
        /// </summary>
        const string JobberColumns = "id, updated_at, enterprise_id, company_id, vtype, vid, detail_id, item_id, sub_item_id, unit_id, qty, rate, amount, attribute1_id, " +
            "attribute2_id, attribute3_id, attribute4_id, attribute5_id, item_master_udf1, item_master_udf2, item_master_udf3, item_master_udf4, " +
            "item_master_udf5, gpack_qty, pack_qty";
        /// <summary>
        /// One log row per save of a document. The voucher-number reads work from these rows: the
        /// latest vno of an id, the highest num of a series, and duplicate numbers.
        /// </summary>
        const string LogTransactionColumns = "id, updated_at, enterprise_id, company_id, vid, prefix, num, suffix, vno, vtype, mode, vdate, branch_id, user_id, amount, remark, " +
            "party_id, gl_id, pos_party_id, document_status, salesman_id, employee_id, platform, category_id";
        /// <summary>
        /// ITC reversal voucher: the reversed input taxes, the ledger debited, and the interest
        /// expense and interest payable entries.
        /// </summary>
        const string ItcColumns = "id, updated_at, enterprise_id, company_id, branch_id, vtype, prefix, num, suffix, vno, vdate, reversal_reason, input_igst, " +
            "input_cgst, input_sgst, input_cess, debit_ledger_id, int_expense_debit_gl_id, int_expense_debit_amount, int_payable_credit_gl_id, " +
            "int_payable_credit_amount, remarks, approval_status";
        const string InvoiceHeadColumns = DeliveryHeadColumns + ", " + "due_date, payment_term_id, cash_bank_gl_id, jobcard_id, process_id, type, payment_stage, rcm_applicable, reason_for_issue_note, " +
            "ref_vno, ag_bill_no, ag_bill_date, pick_pack_id, tds_gl_id, tds_section_id, tds_rate, tds_gross_amount, tds_amount, " +
            "gst_tds_taxable, gst_tds_tax_rate, gst_tds_tax_amount, tally_id";
        /// <summary>
        /// Invoice line: the delivery line, then posting ledger, salesman, promo discount, advance,
        /// other cess, line barcode, sales_return and ri_tag.
        /// </summary>
        const string InvoiceLineColumns = DeliveryLineColumns + ", " + "posting_gl_id, salesman_id, promo_discount_qty, promo_discount_value, advance, other_cess_rate, other_cess_amount, " +
            "line_level_barcode, sales_return, ri_tag";
        /// <summary>
        /// Journal head: the shared voucher head plus sub_type and amount, both of which
        /// EditList_JournalVoucher shows.
        /// </summary>
        const string JournalColumns = VoucherHeadColumns + ", " + "sub_type, amount";
        /// <summary>
        /// Transfer between two tenders, with the amount, tender number, bank reference and date.
        /// </summary>
        const string TransferColumns = VoucherHeadColumns + ", " + "from_tender_id, to_tender_id, amount, tender_no, bank_ref_id, dated";
        /// <summary>
        /// Expense voucher head with amounts in both currencies, its GST split and its TDS.
        /// </summary>
        const string ExpenseColumns = VoucherHeadColumns + ", " + "party_id, ref_no, ref_date, currency_code, conv_rate, taxable_fc, taxable_lc, tax_code_id, tax_amount_fc, tax_amount_lc, " +
            "igst_amount, cgst_amount, sgst_amount, round_off_fc, round_off_lc, bill_amount_fc, bill_amount_lc, net_amount_fc, net_amount_lc, " +
            "item_id, tds_gl_id, tds_section_id, tds_rate, tds_amount";
        /// <summary>
        /// Party receipt or payment head. Each deduction (cash discount, bank charges, delay
        /// interest, TDS, on account) and each net figure comes in both currencies.
        /// </summary>
        const string PartyPaymentColumns = "id, updated_at, enterprise_id, company_id, branch_id, category_id, vtype, prefix, num, suffix, vno, vdate, remark, approval_status, " +
            "party_id, cash_bank_id, currency_code, conv_rate, total_fc, total_lc, cash_discount_fc, cash_discount_lc, bank_charges_fc, " +
            "bank_charges_lc, delay_interest_fc, delay_interest_lc, tds_fc, tds_lc, on_account_fc, on_account_lc, net_receipt_fc, " +
            "net_receipt_lc, net_bank_receipt_fc, net_bank_receipt_lc, total_receipt_fc, total_receipt_lc, fluctuation, cheque_no, bank_ref_id, " +
            "bank_ref_date, salesman_id, agent_id, party_email, payment_status, tds_section_id, tds_gl_id, tds_rate, debit_credit, " +
            "ledger_attribute1_id, ledger_attribute2_id, ledger_attribute3_id, ledger_attribute4_id, ledger_attribute5_id";
        /// <summary>
        /// Opening bills of a party as entered. master_id groups the bills of one opening entry,
        /// which EditList_OpeningOutstandingBills lists as one row.
        /// </summary>
        const string OpeningBillsColumns = "id, updated_at, enterprise_id, company_id, master_id, vtype, location_id, party_id, bill_id, bill_no, bill_date, due_date, " +
            "currency_code, conv_rate, debit_credit, outstanding_fc, outstanding_lc, salesman_id, agent_id, vdate";
        // et_transaction_master in the order of the cancellation's copy (47 columns).
        const string TransactionMasterColumns = "id, updated_at, enterprise_id, company_id, branch_id, vtype, vid, detail_id, vno, vdate, gl_id, sl_id, party_id, sub_party_id, " +
            "currency_code, amount, debit_credit, remark, attribute1_id, attribute2_id, attribute3_id, attribute4_id, attribute5_id, cheque_no, clearing_date, bank_ref, " +
            "beneficiary, conv_rate, cur_amount, contra_glid, contra_sl_id, contra_party_id, contra_sub_party_id, ref_doc_no, ref_doc_date, approval_status, pos_party_id, " +
            "sub_type, cancel_flag, bank_statement_id, salesman_id, agent_id, project_id, work_order_id, site_id, project_activity_id, cons_conv_rate";

        /// <summary>
        /// Material adjustment head: the material head plus the party.
        /// </summary>
        const string MaterialAdjustmentColumns = MaterialHeadColumns + ", party_id";
        /// <summary>
        /// Material site head: the material head plus the from and to project, work order, site and
        /// activity.
        /// </summary>
        const string MaterialSiteColumns = MaterialHeadColumns + ", project_id, work_order_id, site_id, to_project_id, to_work_order_id, to_site_id, project_activity_id, " +
            "to_project_activity_id";
        // The barcode rows (SaveEtBarcode = SaveBarcode, SaveStockItem), in the order the given callers pass.
        const string BarcodeColumns = "id, updated_at, enterprise_id, company_id, branch_id, warehouse_id, vid, detail_id, vtype, barcode, item_id, attrib_id_1, " +
            "attrib_id_2, attrib_id_3, attrib_id_4, attrib_id_5, qty, garment_item_type, sales_rate, wholesale_rate, mrp, vdate, markup_per, ri_tag, pack_qty, gpack_qty, " +
            "dealer_rate, pur_rate, wholesales_markup_per, dealer_markup_per";

        /// <summary>
        /// The document tables: header (by id) and lines (by vid).
        /// </summary>
        static readonly string[][] DocumentTables = {
            new[] { "tr_invoice", "tr_invoice_detail" }, new[] { "tr_delivery", "tr_delivery_detail" }, new[] { "tr_order", "tr_order_detail" },
            new[] { "tr_estimate", "tr_estimate_detail" }, new[] { "tr_requisition", "tr_requisition_detail" }, new[] { "tr_jobwork", "tr_jobwork_detail" },
            new[] { "tr_interbranch", "tr_interbranch_detail" }, new[] { "tr_production_floor_material", "tr_production_floor_material_detail" },
            new[] { "tr_bom_production", "tr_bom_production_detail" }, new[] { "tr_journal", "tr_journal_detail" }, new[] { "tr_cash_bank", "tr_cash_bank_detail" },
            new[] { "tr_payment", null }, new[] { "tr_transfer_journal", null }, new[] { "tr_expense_journal", "tr_expense_journal_detail" },
            new[] { "tr_gst_itc_reverse", null }, new[] { "tr_material_adjustment", "tr_material_adjustment_detail" }, new[] { "tr_material_site", "tr_material_site_detail" },
            new[] { "tr_pdc", "tr_pdc_detail" }, new[] { "tr_gst_adjustment", "tr_gst_adjustment_detail" }, new[] { "tr_inventory_to_asset", "tr_inventory_to_asset_detail" },
            new[] { "tr_asset_to_inventory", null }, new[] { "tr_pos_alteration_order", null }, new[] { "tr_pos_alteration_delivery", null }, new[] { "tr_pos_payment", null },
            new[] { "tr_market_place_payment", "tr_market_place_payment_detail" }, new[] { "tr_cheque_return", null }, new[] { "tr_interbranch_fund_transfer", null },
            new[] { "tr_sp_journal", "tr_sp_journal_detail" }, new[] { "tr_mym_adjustment", "tr_mym_adjustment_detail" },
            new[] { "tr_tender_settlement", "tr_tender_settlement_detail" }, new[] { "tr_asset_transfer", null }, new[] { "tr_project_boq", "tr_project_boq_detail" } };

        /// <summary>
        /// What a document leaves beside its own rows, by vid: postings of stock, ledgers, bills,
        /// TDS and tenders, and the details of its lines.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<string> DocumentHeaderTables { get { return DocumentTables.Select(t => t[0]); } }

        static readonly string[] DocumentPostingTables = { "et_transaction_master", "et_stock_multi_detail", "et_stock", "et_batch", "et_barcode", "et_bill_outstanding",
            "et_tds", "et_tender", "et_advance_payment", "et_investment", "tr_linkage", "tr_multi_detail", "tr_multi_detail_range", "tr_batch", "tr_dimension_detail",
            "tr_document_extin_detail", "tr_invoice_main_item", "tr_optical_detail", "tr_cashew_detail", "tr_jwellery_diamond_detail", "tr_jwellery_detail",
            "tr_jobber_consumption_detail", "log_transaction", "et_asset_detail" };

        /// <summary>
        /// delete from table where enterprise_id = @0 and company_id = @1 and column = @2 (the
        /// detail deletes of an edited document: enterprise, company, vid).
        /// </summary>
        static string DeleteByText(string table, string column = "vid", string extra = "")
        {
            // extra is appended as it stands, so it must begin with a space and an operator.
            // DeleteByText("et_tds", "vid", " and cancel_flag = 0") gives "delete from et_tds
            // where enterprise_id = @0 and company_id = @1 and vid = @2 and cancel_flag = 0".
            return "delete from " + table + " where enterprise_id = @0 and company_id = @1 and " + column + " = @2" + extra;
        }

        /// <summary>
        /// An empty id as the check of an upsert sees it (the statement itself gets NULL).
        /// </summary>
        const string NoId = "00000000-0000-0000-0000-000000000000";

        // The columns every line table of a document kept field by field has (an item line).
        const string RecordLineColumns = "id, updated_at, enterprise_id, company_id, vid, sr_no, vtype, branch_id, attribute1_id, attribute2_id, attribute3_id, " +
            "attribute4_id, attribute5_id, gpack_unit_id, gpack_qty, rate, amount, effective_rate, mark_up, advance_amount, barcode, " +
            "bundle_parent_id, bundle_qty, cess_amount, cess_rate, cgst_ledger_id, cgst_tax_amount, cgst_tax_rate, dealer_markup_per, " +
            "dealer_rate, document_misc1_value, document_misc2_value, document_misc3_value, einvoice_description, free_qty, grand_pack_qty, " +
            "grand_pack_unit_id, gross, igst_ledger_id, igst_tax_amount, igst_tax_rate, item_id, item_master_udf1, item_master_udf2, " +
            "item_master_udf3, item_master_udf4, item_master_udf5, less_adv_claimed_amt, line_level_barcode, markup_percentage, misc1_rate, " +
            "misc1_value, misc2_rate, misc2_value, misc3_rate, misc3_value, mrp, other_cess_amount, other_cess_rate, pack_qty, pack_unit_id, " +
            "posting_gl_id, print_description, project_id, project_activity_id, promo_discount_qty, promo_discount_value, qty, remark, " +
            "rev_cgst_ledger_id, rev_cgst_tax_amount, rev_igst_ledger_id, rev_igst_tax_amount, rev_sgst_ledger_id, rev_sgst_tax_amount, ri_tag, " +
            "sales_rate, sales_return, salesman_id, service_date, service_location, sgst_ledger_id, sgst_tax_amount, sgst_tax_rate, site_id, " +
            "state_cess_amount, state_cess_rate, sub_item_id, tare, tax_id, tax_amount, tax_rate, taxable, unit_id, warehouse_id, " +
            "wholesale_markup_per, wholesale_rate, work_order_id, sync_state";
        // The header columns of all document tables together: a line column of one of these names
        // is shown as det_ in the displays.
        const string HeadColumns = "id, updated_at, enterprise_id, company_id, branch_id, warehouse_id, vtype, category_id, party_id, party_email, salesman_id, prefix, " +
            "num, suffix, vno, vdate, ref_no, ref_date, agent_id, billing_address, party_gst_no, party_contact_person, shipping_address, remark, " +
            "destination, shipping_mode, shipping_company_id, shipping_tracking_no, shipping_date, shipping_charges, vehicle_no, " +
            "shipping_charge_type, document_through, port_of_landing, port_of_discharge, no_of_packet, weight, udf1, udf2, udf3, udf4, udf5, " +
            "approval_status, custom_duty, cha, freight, other_expense, place_of_supply_id, gst_type, tax_style, currency_code, conv_rate, " +
            "bill_value, item_misc1_total, item_misc2_total, item_misc3_total, taxable_total, tax_amount_total, misc1_rate, misc1_value, " +
            "misc2_rate, misc2_value, misc3_rate, misc3_value, round_off, bill_amount, cur_bill_amount, cess_amount_total, distance, " +
            "eway_bill_no, eway_bill_date, eway_valid_upto, state_cess_amount_total, port_address, port_id, shipping_address_id, " +
            "eway_cancel_date, ledger_attribute1_id, ledger_attribute2_id, ledger_attribute3_id, ledger_attribute4_id, ledger_attribute5_id, " +
            "due_date, payment_term_id, cash_bank_gl_id, jobcard_id, process_id, type, payment_stage, rcm_applicable, reason_for_issue_note, " +
            "ref_vno, ag_bill_no, ag_bill_date, pick_pack_id, tds_gl_id, tds_section_id, tds_rate, tds_gross_amount, tds_amount, " +
            "gst_tds_taxable, gst_tds_tax_rate, gst_tds_tax_amount, tally_id, item_PromoDiscount_total, less_adv_claimed_amt, " +
            "less_ret1_claimed_amt, less_ret2_claimed_amt, less_ret3_claimed_amt, other_cess_amount_total, bill_of_entry_date, bill_of_entry_no, " +
            "buyer_gst_in, custom_expense, einv_ack_date, einv_ack_no, einv_cancel_date, einv_cancel_reason, einv_irn, einv_qrcode, insurance, " +
            "loading, pur_bank_charges, pur_documentation, pur_handling, shipping_company_address, document_status, counter_id, coupon, " +
            "delivery_type, pos_party_id, pos_party_gst_no, amount, user_id, cancel_flag, sync_state, invoice_number, cbms_flag, to_location_id, " +
            "to_party_id, to_warehouse_id, bill_id, cess_amount, e_comm_party_gst, gsp_id, item_description, item_promo_total, port_state_id, " +
            "state_cess_amount, pos_counter_id, pos_customer_id, advance_amount, advance_gl_id, delivery_date, location_state_id, " +
            "party_state_id, payment_stage_id, progress_milestone_id, project_id, shipping_address_master_id, advance, advance_tender_id, " +
            "cash_bank_id, cheque_no, delivery_option, latitude, longitude, misc_info_balance, misc_info_bill_qty, misc_info_pos_party_city, " +
            "misc_info_pos_party_phone, misc_info_pos_party_state, payment_mode, order_id, payment_link, requester_id, issue_no_id, " +
            "jobwork_type, process_rate, bom_id, finish_item_id, finish_qty, is_closed, production_floor_id, wip_warehouse_id, " +
            "byproduct_item_id, byproduct_pack_qty, byproduct_qty, byproduct_sub_item_id, finish_attribute_1_id, finish_attribute_2_id, " +
            "finish_attribute_3_id, finish_attribute_4_id, finish_attribute_5_id, finish_barcode, finish_batch_detail_barcode, " +
            "finish_batch_detail_batch_gpack_qty, finish_batch_detail_batch_no, finish_batch_detail_batch_pack_qty, " +
            "finish_batch_detail_batch_qty, finish_batch_detail_expiry_date, finish_batch_detail_free_qty, finish_batch_detail_item_id, " +
            "finish_batch_detail_manufacturer_name, finish_batch_detail_manufacturing_date, finish_batch_detail_mrp, " +
            "finish_batch_detail_sale_rate, finish_batch_detail_sub_item_id, finish_batch_detail_warehouse_id, finish_cost, " +
            "finish_produced_pack_qty, finish_produced_qty, finish_warehouse_id, overhead_amount, overhead_gl_id, rm_warehouse_id, " +
            "total_rm_amount, mrp, narration, sub_type, total_fc, total_lc, cash_discount_fc, cash_discount_lc, bank_charges_fc, " +
            "bank_charges_lc, delay_interest_fc, delay_interest_lc, tds_fc, tds_lc, on_account_fc, on_account_lc, net_receipt_fc, " +
            "net_receipt_lc, net_bank_receipt_fc, net_bank_receipt_lc, total_receipt_fc, total_receipt_lc, fluctuation, bank_ref_id, " +
            "bank_ref_date, payment_status, debit_credit, tender_posting_type, tender_id, payment_voucher_type, from_tender_id, to_tender_id, " +
            "tender_no, dated, taxable_fc, taxable_lc, tax_code_id, tax_amount_fc, tax_amount_lc, igst_amount, cgst_amount, sgst_amount, " +
            "round_off_fc, round_off_lc, bill_amount_fc, bill_amount_lc, net_amount_fc, net_amount_lc, item_id, reversal_reason, input_igst, " +
            "input_cgst, input_sgst, input_cess, debit_ledger_id, int_expense_debit_gl_id, int_expense_debit_amount, int_payable_credit_gl_id, " +
            "int_payable_credit_amount, remarks, work_order_id, site_id, to_project_id, to_work_order_id, to_site_id, project_activity_id, " +
            "to_project_activity_id, month, year, available_integrated_tax, available_central_tax, available_state_tax, available_cess, gstn_no, " +
            "inventory_item_id, asset_item_id, cost, opening_depreciation, depreciation_month, quantity, asset_no, from_attribute1_id, " +
            "from_attribute2_id, from_attribute3_id, from_attribute4_id, from_attribute5_id, charges, qty, trial_date, alteration_description, " +
            "bank_id, contra_gl_id, rec_pay";

        /// <summary>
        /// The master an id column names, and the column that names it there.
        /// </summary>
        static readonly string[][] NameLookups = {
            new[] { "mst_location", "name", "branch_id", "to_location_id", "on_behalf_of_branch_id" },
            new[] { "mst_party", "name", "party_id", "to_party_id", "vendor_id", "requester_id", "customer_id" },
            new[] { "mst_document_category", "name", "category_id" },
            new[] { "mst_sales_executive", "name", "salesman_id", "account_manager_id" },
            new[] { "mst_jobcard_service_item", "name", "service_item_id" },
            new[] { "mst_agent_broker", "name", "agent_id" },
            new[] { "mst_warehouse", "name", "warehouse_id", "to_warehouse_id", "finish_warehouse_id", "rm_warehouse_id" },
            new[] { "mst_transporter", "name", "shipping_company_id" },
            new[] { "mst_state", "name", "place_of_supply_id" },
            new[] { "mst_port", "name", "port_id" },
            new[] { "mst_payment_terms", "name", "payment_term_id" },
            new[] { "mst_ledger", "name", "cash_bank_gl_id", "tds_gl_id", "gl_id", "ledger_id", "posting_gl_id", "cash_bank_id", "debit_ledger_id", "advance_gl_id",
                "overhead_gl_id", "contra_gl_id", "int_expense_debit_gl_id", "int_payable_credit_gl_id" },
            new[] { "mst_ledger_attributes", "name", "ledger_attribute1_id", "ledger_attribute2_id", "ledger_attribute3_id", "ledger_attribute4_id", "ledger_attribute5_id" },
            new[] { "mst_item_attributes", "name", "attribute1_id", "attribute2_id", "attribute3_id", "attribute4_id", "attribute5_id" },
            new[] { "mst_item", "name", "item_id", "finish_item_id", "asset_item_id", "inventory_item_id", "byproduct_item_id" },
            new[] { "mst_sub_item", "name", "sub_item_id", "byproduct_sub_item_id" },
            new[] { "mst_item_unit", "name", "unit_id", "pack_unit_id", "gpack_unit_id" },
            new[] { "mst_tax_code", "name", "tax_id", "tax_code_id" },
            new[] { "mst_pos_counter", "counter_no", "counter_id" },
            new[] { "mst_pos_customer", "name", "pos_party_id" },
            new[] { "mst_tender_type", "name", "tender_id", "from_tender_id", "to_tender_id", "advance_tender_id" },
            new[] { "mst_work_project", "name", "project_id" },
            new[] { "mst_production_floor", "name", "production_floor_id" },
            new[] { "mst_bank", "name", "bank_id" } };

        /// <summary>
        /// Ids and figures the line readers take under their own names only (never det_).
        /// </summary>
        static readonly string[] LineOwnColumns = { "item_id", "sub_item_id", "unit_id", "pack_unit_id", "gpack_unit_id", "tax_id", "posting_gl_id", "gl_id", "gpack_qty",
            "advance", "mark_up", "attribute1_id", "attribute2_id", "attribute3_id", "attribute4_id", "attribute5_id", "tds_gl_id", "tds_section_id", "tds_rate",
            "tds_gross_amount", "tds_amount", "beneficiary" };

        /// <summary>
        /// Turns a comma-separated column string into trimmed names, the form every helper here
        /// compares and joins.
        /// </summary>
        static string[] ColumnList(string columns)
        {
            // Empty pieces are dropped, so "a, b, " gives ["a", "b"] and a trailing comma adds no
            // blank column.
            return columns.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray();
        }

        /// <summary>
        /// The names of the masters the id columns of a row point at: ", (select x.name from
        /// master x where x.id = alias.party_id) as party_name", under prefix+the id's name less
        /// _id.
        /// </summary>
        static string Names(string alias, string columns, string prefix = "", string clash = null, string own_clash = "")
        {
            // Collects one subselect per id column that NameLookups knows; any other column adds
            // nothing.
            string text = "";
            // others holds the names that take det_. With no clash (a header) it is empty. For
            // lines it is the clash list less LineOwnColumns, plus own_clash, the same set
            // LineSelect builds.
            string[] others = clash == null ? new string[0] : ColumnList(clash).Except(LineOwnColumns).Concat(ColumnList(own_clash)).ToArray();
            foreach (string c in ColumnList(columns))
            {
                // An entry's ids start at index 2 (index 0 is the table, 1 its name column). The
                // first entry holding the column wins; a column in none, such as vid or
                // project_activity_id, gets no name.
                string[] lookup = NameLookups.FirstOrDefault(l => l.Skip(2).Contains(c));
                if (lookup == null) continue;
                // Drops the trailing "_id", which every id in NameLookups has. For a line,
                // branch_id is in HeadColumns and not in LineOwnColumns, so it becomes
                // det_branch_name, while item_id stays item_name.
                string name = (others.Contains(c) ? "det_" : prefix) + c.Substring(0, c.Length - 3) + "_name";
                // lookup[1] is counter_no for mst_pos_counter and name for every other master. The
                // master is read by id, so a null or unknown id gives a null name.
                text += ", (select x." + lookup[1] + " from " + lookup[0] + " x where x.id = " + alias + "." + c + ") as " + name;
            }
            return text;
        }

        /// <summary>
        /// The line columns of a display: under their own names, or det_ before the name when the
        /// header has a column of that name (and for the line's id). The stored names the line
        /// classes read under others (doc_misc1_value as document_misc1_value, tds_amount as
        /// tds_tds_amount) are given both.
        /// </summary>
        static string LineSelect(string alias, string line_columns, string header_columns, string own_clash = "")
        {
            // The names a line column must not take plainly: every header column except
            // LineOwnColumns, so item_id or tax_id keep their names. own_clash puts some back, as
            // the expense journal does with its tds columns.
            string[] header = ColumnList(header_columns).Except(LineOwnColumns).Concat(ColumnList(own_clash)).ToArray();
            // Bookkeeping columns left out of the line select; h.* already brings the header's
            // own.
            string[] skip = { "enterprise_id", "company_id", "updated_at", "vid", "sync_state" };
            string text = "";
            foreach (string c in ColumnList(line_columns).Where(c => !skip.Contains(c)))
            {
                // id always takes det_ so that det.id cannot shadow h.id from h.*. This gives
                // det.id as det_id and det.qty as det_qty, since qty is a header column, while
                // det.rate stays rate.
                string prefix = c == "id" || header.Contains(c) ? "det_" : "";
                // The as clause is written only when there is a prefix; any other column keeps its
                // stored name.
                text += ", " + alias + "." + c + (prefix.Length > 0 ? " as " + prefix + c : "");
                // Substring(4) drops "doc_", so doc_misc1_value is also read as
                // document_misc1_value, with det_ in front when the first name had it.
                if (c.StartsWith("doc_misc")) text += ", " + alias + "." + c + " as " + prefix + "document_" + c.Substring(4);
                // tds_amount is in LineOwnColumns, so it keeps its plain name unless own_clash
                // adds it. The expense journal does add it, and gets det_tds_amount and
                // det_tds_tds_amount.
                if (c == "tds_amount") text += ", " + alias + "." + c + " as " + prefix + "tds_tds_amount";
                // conv_rate is a header column, so a line's conv_rate comes both as det_conv_rate
                // and as det_conversion_rate.
                if (c == "conv_rate") text += ", " + alias + "." + c + " as det_conversion_rate";
            }
            return text;
        }

        /// <summary>
        /// A document as its display reads it: the header's columns and the names of what they
        /// point at, joined with its lines (one row per line, in order) with the names of what
        /// they point at; item lines also bring their batch (tr_batch) and the parent line they
        /// came from (tr_linkage). (enterprise_id, company_id, id)
        /// </summary>
        static string DisplayText(string header, string header_columns, string line = null, string line_columns = null, bool item_lines = false, string extra = "",
            string own_clash = "")
        {
            // Line columns are checked against HeadColumns, all header tables' columns together,
            // not this header's list. A given line column therefore gets the same alias in every
            // display.
            string clash_columns = HeadColumns;
            // h.* brings every header column. Names adds names only for the ids in header_columns,
            // with no prefix, and extra follows straight after.
            string text = "select h.*" + Names("h", header_columns) + extra;
            string from = " from " + header + " h";
            // Without a line table the query gives one row per document, from the header alone.
            if (line != null)
            {
                // Line columns and the names of their ids both use own_clash, so a column and its
                // name take the same prefix.
                text += LineSelect("det", line_columns, clash_columns, own_clash) + Names("det", line_columns, "", clash_columns, own_clash);
                // A left outer join, so a document without lines still gives one row, with null
                // line columns.
                from += " left outer join " + line + " det on det.company_id = h.company_id and det.vid = h.id";
                if (item_lines)
                {
                    // GetBatchColumns("b") brings the batch columns. The parent's number, date,
                    // type, line and reference come from the link joined below.
                    text += ", " + GetBatchColumns("b") + ", lk.parent_vid, lk.parent_vno, lk.parent_vdate, lk.parent_vtype, lk.parent_detail_id, lk.parent_refno, lk.parent_refdate";
                    // The link is the first uncancelled tr_linkage row of the line (limit 1). A
                    // line taken from several parents still yields one row and shows one parent.
                    from += " left outer join tr_batch b on b.id = det.id " +
                        " left outer join tr_linkage lk on lk.id = (select l2.id from tr_linkage l2 where l2.detail_id = det.id and l2.cancel_flag = 0 limit 1)";
                }
            }
            // The document is @2 under enterprise @0 and company @1. Lines are ordered by sr_no
            // only when the line list has it; InvToAssetLineColumns and the fund transfer's
            // posting columns do not, so those rows come in no set order.
            return text + from + " where h.enterprise_id = @0 and h.company_id = @1 and h.id = @2" + (line != null && ColumnList(line_columns).Contains("sr_no") ? " order by det.sr_no" : "");
        }


        /// <summary>
        /// The edit list of a document type: its documents of a period (enterprise_id, company_id,
        /// vtype, @3 the branch condition on alias, from, to, @6 the caller's conditions), newest
        /// first. With branch_as_text the branch is @3 itself ('' for all).
        /// </summary>
        static string EditListText(string table, string alias, string amount, bool party = true, string extra = "", bool branch_as_text = false)
        {
            // @3 is a SQL fragment supplied by the caller, unless branch_as_text makes it a branch
            // id, where null or '' lists every branch. amount is an expression, so a total can be
            // a subselect over the lines. Rows come newest date first and, within a day, highest
            // num first; @6 takes further conditions.
            return "select " + alias + ".id, " + alias + ".vtype, " + alias + ".vno, " + alias + ".prefix, " + alias + ".num, " + alias + ".vdate, " + alias + ".branch_id, " +
                " (select x.name from mst_location x where x.id = " + alias + ".branch_id) as branch_name, " +
                (party ? alias + ".party_id, mst_party.name as party_name, " : "") + amount + " as amount, " + alias + ".approval_status, " + alias + ".document_status, " +
                alias + ".remark, " + alias + ".updated_at" + extra +
                " from " + table + " " + alias + (party ? " left outer join mst_party on mst_party.id = " + alias + ".party_id" : "") +
                " where " + alias + ".enterprise_id = @0 and " + alias + ".company_id = @1 and " + alias + ".vtype = @2 " +
                (branch_as_text ? " and (ifnull(@3, '') = '' or " + alias + ".branch_id = @3)" : " @3 ") +
                " and " + alias + ".vdate between @4 and @5 @6 order by " + alias + ".vdate desc, " + alias + ".num desc";
        }

        /// <summary>
        /// A short list of documents (ID, name = the number) of a type: enterprise_id, company_id, @2
        /// the caller's conditions, @3 the type; party_id and party_name the party (of a POS
        /// document, its POS customer).
        /// </summary>
        static string ShortListText(string table, string alias, string vtype = "@3", string extra = "", string party = "party_id", string parties = "mst_party")
        {
            // vtype null drops the type filter; fltEstimate and the POS lists pass null. party and
            // parties pick the party column and its master, so the POS lists name the POS
            // customer. Cancelled documents are left out, a null status read as 0, and at most
            // max_records rows come back.
            return "select " + alias + ".id as ID, " + alias + ".vno as name, " + alias + ".vdate, " + alias + "." + party + " as party_id, (select x.name from " + parties + " x where x.id = " + alias +
                "." + party + ") as party_name, " + alias + ".branch_id from " + table + " " + alias + " where " + alias + ".enterprise_id = @0 and " + alias + ".company_id = @1 " +
                (vtype == null ? "" : " and " + alias + ".vtype = " + vtype) + " and ifnull(" + alias + ".document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @2 " + extra +
                " order by " + alias + ".vdate desc, " + alias + ".num desc limit " + max_records;
        }


        /// <summary>
        /// The lines of parent documents (header as parent, lines as det) with what later
        /// documents took of each: linked_qty (of the documents of type child_vtype, or of all),
        /// balance_qty what is left. Header columns under their names, line ones as the pulls
        /// read them (detail_id the line, det_ before a name the header has).
        /// </summary>
        /// <summary>
        /// Links of documents of the type p: a sales invoice is saved as Sales or SalesInvoice, a
        /// purchase invoice as Purchase or PurchaseInvoice, and what either took of a parent counts for both
        /// (and the edit list of either type lists both: alias is the documents' table there).
        /// </summary>
        internal static string LinkVtype(string p, string alias = "l")
        {
            // With p "@2" and alias "i" this gives "i.vtype in (@2, case @2 when S then SI when SI
            // then S when P then PI when PI then P else @2 end)". Here S, SI, P and PI are the
            // numbers of Sales, SalesInvoice, Purchase and PurchaseInvoice. Any other type matches
            // only itself.
            return alias + ".vtype in (" + p + ", case " + p + " when " + (int)AbMenuMaster.Sales + " then " + (int)AbMenuMaster.SalesInvoice + " when " + (int)AbMenuMaster.SalesInvoice +
                " then " + (int)AbMenuMaster.Sales + " when " + (int)AbMenuMaster.Purchase + " then " + (int)AbMenuMaster.PurchaseInvoice + " when " + (int)AbMenuMaster.PurchaseInvoice +
                " then " + (int)AbMenuMaster.Purchase + " else " + p + " end)";
        }

        /// <summary>
        /// Lines (alias: the challan's lines) not made from a bill's (their link's parent a sales or
        /// purchase bill, as AvoidPosting takes them): the bill billed them, the pulls and bulk bills leave them.
        /// </summary>
        internal static string OfBill(string alias)
        {
            // Matches the challan line's own id as detail_id. Any link from it to a Sales,
            // SalesInvoice, Purchase or PurchaseInvoice parent excludes the line, whatever that
            // link's qty or cancel_flag. The text starts with " and" so it can be appended to a
            // where clause.
            return " and not exists (select 1 from tr_linkage k where k.company_id = " + alias + ".company_id and k.detail_id = " + alias + ".id and k.parent_vtype in (" +
                string.Join(", ", new[] { AbMenuMaster.Sales, AbMenuMaster.SalesInvoice, AbMenuMaster.Purchase, AbMenuMaster.PurchaseInvoice }.Select(v => (int)v)) + "))";
        }

        /// <summary>
        /// where is appended after the status filter and must start with " and". columns goes in
        /// just before det.remark and must end with ", ", as "det.tax_rate, " does.
        /// </summary>
        static string PendingLinesText(string header, string detail, string child_vtype, string where, string columns = "")
        {
            // linked sums the qty of every link to the line. With child_vtype it sums only links
            // whose type matches through LinkVtype. ifnull gives 0 for a line never linked.
            string linked = "ifnull((select sum(l.qty) from tr_linkage l where l.company_id = det.company_id and l.parent_detail_id = det.id" +
                (child_vtype == null ? "" : " and " + LinkVtype(child_vtype)) + "), 0)";
            // qty is the quantity left and det_qty the line's full quantity. A line of 10 with
            // links of 4 and 3 has linked_qty 7, qty 3 and balance_qty 3. Cancelled and Close
            // parents are left out, a null status read as 0, and rows come by parent date, number
            // and line sr_no.
            return "select parent.*, (select x.name from mst_party x where x.id = parent.party_id) as party_name, " +
                " (select x.name from mst_location x where x.id = parent.branch_id) as branch_name, det.id as detail_id, det.sr_no, det.item_id, " +
                " (select x.name from mst_item x where x.id = det.item_id) as item_name, det.sub_item_id, (select x.name from mst_sub_item x where x.id = det.sub_item_id) as sub_item_name, " +
                " det.unit_id, det.pack_unit_id, det.gpack_unit_id, det.qty as det_qty, det.pack_qty as det_pack_qty, det.rate, det.mrp, det.barcode, det.print_description, " +
                " det.attribute1_id, det.attribute2_id, det.attribute3_id, det.attribute4_id, det.attribute5_id, det.item_master_udf1, det.item_master_udf2, det.item_master_udf3, " +
                " det.item_master_udf4, det.item_master_udf5, det.misc1_rate as det_misc1_rate, det.misc2_rate as det_misc2_rate, det.misc3_rate as det_misc3_rate, " +
                " det.salesman_id as det_salesman_id, det.warehouse_id as det_warehouse_id, det.tax_id, " + columns + "det.remark as det_remark, " +
                linked + " as linked_qty, det.qty - " + linked + " as qty, det.qty - " + linked + " as balance_qty " +
                " from " + header + " parent inner join " + detail + " det on det.company_id = parent.company_id and det.vid = parent.id " +
                " where parent.enterprise_id = @0 and parent.company_id = @1 and ifnull(parent.document_status, 0) not in (" +
                (int)AbDocumentStatus.Cancelled + ", " + (int)AbDocumentStatus.Close + ") " + where + " order by parent.vdate, parent.vno, det.sr_no";
        }


        /// <summary>
        /// Documents as their prints read them (enterprise_id, company_id, @2 the quoted ids, @3
        /// for an invoice the caller's extra columns): the display's rows with the party's
        /// details, the item's code and HSN, the line's id as detail_id, the document type's name
        /// (filled by the caller) and the parent line as tr_linkage.
        /// </summary>
        static string PrintText(string header, string header_columns, string line = null, string line_columns = null, bool item_lines = false, string extra = "", bool party = true,
            string own_clash = "")
        {
            // The party's name comes with its details.
            if (party) header_columns = string.Join(", ", ColumnList(header_columns).Where(c => c != "party_id"));
            // Builds on DisplayText. extra gains an empty voucher_type_name; with party, the
            // GetPartyFields columns of mst_party less its contact person plus both countries;
            // with item lines, the line id, item code and HSN from the item's GST classification.
            // The lk alias becomes tr_linkage, and h.id = @2 becomes h.id in (@2), so @2 takes a
            // list of quoted ids.
            string text = DisplayText(header, header_columns, line, line_columns, item_lines, extra + ", '' as voucher_type_name" +
                (party ? ", " + GetPartyFields("mst_party", "party_").Replace("mst_party.contact_person as party_contact_person, ", "") + ", mst_party.billing_country as billing_country_name, mst_party.shipping_country as shipping_country_name" : "") +
                (item_lines ? ", det.id as detail_id, (select x.code from mst_item x where x.id = det.item_id) as item_code, " +
                    " (select g.name from mst_item x inner join mst_gst_classification g on g.id = x.gst_classification_id where x.id = det.item_id) as hsn_code" : ""), own_clash)
                .Replace("lk.", "tr_linkage.").Replace(" lk on ", " tr_linkage on ")
                .Replace(" where h.enterprise_id = @0 and h.company_id = @1 and h.id = @2", " where h.enterprise_id = @0 and h.company_id = @1 and h.id in (@2)");
            // party_id was removed from header_columns above, so the party's name comes once, from
            // the mst_party join added here, not also from a Names subselect.
            if (party)
            {
                // The joins go right after the header table. The states are joined as
                // mst_billing_state and mst_shipping_state, from the party's billing and shipping
                // state ids.
                text = text.Replace(" from " + header + " h", " from " + header + " h left outer join mst_party on mst_party.id = h.party_id " +
                    " left outer join mst_state mst_billing_state on mst_billing_state.id = mst_party.billing_state_id " +
                    " left outer join mst_state mst_shipping_state on mst_shipping_state.id = mst_party.shipping_state_id");
            }
            // A display ordered by det.sr_no becomes ordered by h.vdate, h.vno, det.sr_no, which
            // keeps each document's lines together. A display with no order gets "order by
            // h.vdate, h.vno".
            return text.Contains(" order by ") ? text.Replace(" order by ", " order by h.vdate, h.vno, ") : text + " order by h.vdate, h.vno";
        }

        /// <summary>
        /// Registers every document read; PopulateGetStockAndAssets runs first. The regions then
        /// add displays, reversal reads, numbering, stock and batch balances, pending lines,
        /// prints, GST portal reads and lists.
        /// </summary>
        static void PopulateGetDocuments()
        {
            PopulateGetStockAndAssets();
            #region Displays of documents
            // Adding counter_id and pos_party_id to the invoice head list names those ids too.
            // extra repeats h.tds_amount as tds_tds_amount, a second name for the header's TDS.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Invoice, new Query(DisplayText("tr_invoice", InvoiceHeadColumns + ", counter_id, pos_party_id", "tr_invoice_detail", InvoiceLineColumns, true,
                ", h.tds_amount as tds_tds_amount")));
            // The same text as Display_Invoice without the tds_tds_amount column.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_POSInvoice, new Query(DisplayText("tr_invoice", InvoiceHeadColumns + ", counter_id, pos_party_id", "tr_invoice_detail", InvoiceLineColumns, true)));
            // Delivery display with item lines, so each line brings its batch and its first
            // uncancelled parent link.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Delivery, new Query(DisplayText("tr_delivery", DeliveryHeadColumns, "tr_delivery_detail", DeliveryLineColumns, true)));
            // The adjustment's lines carry warehouse_id as well, matching what
            // SaveEtMaterialAdjustmentDetail stores.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_MaterialAdjustment, new Query(DisplayText("tr_material_adjustment", MaterialAdjustmentColumns, "tr_material_adjustment_detail", MaterialLineColumns + ", warehouse_id", true)));
            // Site material display; its lines use MaterialLineColumns without the extra
            // warehouse_id.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_MaterialSite, new Query(DisplayText("tr_material_site", MaterialSiteColumns, "tr_material_site_detail", MaterialLineColumns, true)));
            // What a job worker consumed for the lines of a document (SaveEtJobberConsumptionDetail), with the names of its item, unit and attributes. (enterprise_id, company_id, vid)
            m_ListGetSubQuery.Add(GetQuerySubType.Display_JobberConsumptionDetail, new Query("select j.*" + Names("j", JobberColumns) +
                " from tr_jobber_consumption_detail j where j.enterprise_id = @0 and j.company_id = @1 and j.vid = @2"));
            // Documents kept field by field: their header ids, and the item lines of their line table.
            const string RecordIds = "branch_id, party_id, category_id, salesman_id, agent_id, warehouse_id, shipping_company_id, place_of_supply_id, port_id, payment_term_id, tds_gl_id, " +
                "ledger_attribute1_id, ledger_attribute2_id, ledger_attribute3_id, ledger_attribute4_id, ledger_attribute5_id";
            // Documents kept field by field pass only their id columns as header_columns. h.*
            // already brings every header column; header_columns only decides which ids get a
            // name. All of them use RecordLineColumns for lines.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Order, new Query(DisplayText("tr_order", RecordIds + ", counter_id, pos_party_id, project_id", "tr_order_detail", RecordLineColumns, true)));
            // A POS order also names its cash/bank ledger and the tender its advance was paid by.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_POSOrder, new Query(DisplayText("tr_order", RecordIds + ", counter_id, pos_party_id, cash_bank_id, advance_tender_id", "tr_order_detail", RecordLineColumns, true)));
            // Estimates name the project beside the shared ids.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Estimate, new Query(DisplayText("tr_estimate", RecordIds + ", project_id", "tr_estimate_detail", RecordLineColumns, true)));
            // Requisitions name the requester, looked up in mst_party.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Requisition, new Query(DisplayText("tr_requisition", RecordIds + ", requester_id", "tr_requisition_detail", RecordLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Jobwork, new Query(DisplayText("tr_jobwork", RecordIds, "tr_jobwork_detail", RecordLineColumns, true)));
            // Inter-branch documents also name the receiving location, party and warehouse.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_InterBranch, new Query(DisplayText("tr_interbranch", RecordIds + ", to_location_id, to_party_id, to_warehouse_id", "tr_interbranch_detail", RecordLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.Display_ProductionFloorMaterial, new Query(DisplayText("tr_production_floor_material", RecordIds + ", finish_item_id, production_floor_id",
                "tr_production_floor_material_detail", RecordLineColumns, true)));
            // max keeps a single bom_name when several tr_bom rows share the document's bom_id as
            // master_id.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_BOMBasedProduction, new Query(DisplayText("tr_bom_production", RecordIds + ", finish_item_id, finish_warehouse_id, rm_warehouse_id, " +
                "overhead_gl_id, production_floor_id, byproduct_item_id, byproduct_sub_item_id", "tr_bom_production_detail", RecordLineColumns, true,
                ", (select max(x.name) from tr_bom x where x.company_id = h.company_id and x.master_id = h.bom_id) as bom_name")));

            // Vouchers of ledger lines.
            const string VoucherIds = "branch_id, category_id, party_id, salesman_id, agent_id, tds_gl_id, cash_bank_id, tender_id, from_tender_id, to_tender_id, tax_code_id, " +
                "item_id, debit_ledger_id, int_expense_debit_gl_id, int_payable_credit_gl_id, ledger_attribute1_id, ledger_attribute2_id, ledger_attribute3_id, ledger_attribute4_id, " +
                "ledger_attribute5_id";
            // For ledger lines, gl_id, party_id and the attributes get names. Line columns that
            // are also header columns, like branch_id and vtype, come as det_branch_id and
            // det_vtype.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_JournalVoucher, new Query(DisplayText("tr_journal", "branch_id, category_id", "tr_journal_detail", LedgerLineColumns)));
            // The voucher's tender_id is named from mst_tender_type through NameLookups.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_PaymentVoucher, new Query(DisplayText("tr_cash_bank", "branch_id, category_id, tender_id", "tr_cash_bank_detail", LedgerLineColumns)));
            // own_clash returns the four tds columns to the det_ set, so the lines' TDS reads as
            // det_tds_gl_id through det_tds_amount, plus det_tds_tds_amount. extra gives the
            // header's tds_amount as tds_tds_amount.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_ExpenseJournalVoucher, new Query(DisplayText("tr_expense_journal", "branch_id, category_id, party_id, tax_code_id, item_id, tds_gl_id",
                "tr_expense_journal_detail", LedgerLineColumns, false, ", h.tds_amount as tds_tds_amount", "tds_gl_id, tds_section_id, tds_rate, tds_amount")));
            // No line table, so the row is the header alone, with the from and to tender names
            // built in extra.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_TransferJournalVoucher, new Query(DisplayText("tr_transfer_journal", "branch_id, category_id", extra:
                // A tender is a tender type or a cash/bank ledger itself (TransferPosting posts either).
                string.Concat(new[] { "from", "to" }.Select(t => ", ifnull((select x.name from mst_tender_type x where x.id = h." + t + "_tender_id), " +
                    " (select x.name from mst_ledger x where x.id = h." + t + "_tender_id)) as " + t + "_tender_name")))));
            // Header only; the three ledgers of the reversal are named through NameLookups.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_GSTITCReverse, new Query(DisplayText("tr_gst_itc_reverse", "branch_id, debit_ledger_id, int_expense_debit_gl_id, int_payable_credit_gl_id")));
            // A party payment with the bills it settled as its lines (the amount settled as
            // adjust_now, the bill's own amount and side beside it).
            m_ListGetSubQuery.Add(GetQuerySubType.Display_PartyPayment, new Query(DisplayText("tr_payment", "branch_id, category_id, party_id, cash_bank_id, salesman_id, agent_id, tds_gl_id, " +
                "ledger_attribute1_id, ledger_attribute2_id, ledger_attribute3_id, ledger_attribute4_id, ledger_attribute5_id",
                extra: ", det.id as det_id, det.bill_id, det.bill_no, det.bill_date, det.cur_amount as adjust_now, det.cash_discount, det.conv_rate as det_conv_rate, " +
                "1 - det.debit_credit as det_debit_credit, det.location_id as bill_location_id, det.party_id as det_party_id, det.sub_party_id, det.salesman_id as det_salesman_id, det.due_date, 1 as is_bill, " +
                "bill.cur_amount as bill_amount_fc, bill.amount as bill_amount_lc, bill.remark as ref_no, (select x.name from mst_location x where x.id = det.location_id) as location_name")
                .Replace(" where h.enterprise_id", " left outer join et_bill_outstanding det on det.company_id = h.company_id and det.vid = h.id and det.bill_id <> h.id and det.cancel_flag = 0 " +
                " left outer join et_bill_outstanding bill on bill.id = (select b2.id from et_bill_outstanding b2 where b2.company_id = det.company_id and (b2.vid = det.bill_id or b2.vno = 'Opening') " +
                " and b2.bill_id = det.bill_id and b2.cancel_flag = 0 limit 1) where h.enterprise_id")));
            // Cheque lines in sr_no order, each bank named through NameLookups.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_PDC, new Query(DisplayText("tr_pdc", "branch_id", "tr_pdc_detail", PdcLineColumns)));
            // The set-off of each tax (rows by GSTAdjustmentRowType) under its own prefix.
            string gst_rows = "";
            // Collects one join per tax, spliced in before the where clause below.
            string gst_joins = "";
            // Each pair is an alias, which also serves as the column prefix, and the row_type of
            // the rows it reads.
            string[][] gst_heads = { new[] { "cess", "0" }, new[] { "central_tax", "1" }, new[] { "integrated_tax", "2" }, new[] { "state_tax", "3" } };
            foreach (string[] g in gst_heads)
            {
                // For cess this adds ", cess.tax_payable as cess_tax_payable, cess.interest as
                // cess_interest" and so on through reverse_charge_paid_in_cash. Skip(6) leaves out
                // id, updated_at, enterprise_id, company_id, vid and row_type.
                gst_rows += string.Concat(ColumnList(GstAdjLineColumns).Skip(6).Select(c => ", " + g[0] + "." + c + " as " + g[0] + "_" + c));
                // Each tax's row is joined by vid and row_type, so a tax without a row gives nulls
                // in its columns.
                gst_joins += " left outer join tr_gst_adjustment_detail " + g[0] + " on " + g[0] + ".vid = h.id and " + g[0] + ".row_type = " + g[1];
            }
            // DisplayText takes no extra joins, so Replace splices the four joins in just before
            // its where clause.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_GSTAdjustmentVoucher, new Query(DisplayText("tr_gst_adjustment", "branch_id", extra: gst_rows)
                .Replace(" where h.enterprise_id", gst_joins + " where h.enterprise_id")));
            // Asset numbers show as det_vno, det_num and det_prefix. Replace switches every
            // mst_item_attributes lookup in the text to mst_fixed_asset_attributes, so the
            // attributes are named from there.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_InvnetoryToAsset, new Query(DisplayText("tr_inventory_to_asset", "branch_id, warehouse_id, inventory_item_id, asset_item_id",
                "tr_inventory_to_asset_detail", InvToAssetLineColumns, extra: ", det.asset_no as det_vno, det.asset_num as det_num, det.asset_prefix as det_prefix")
                .Replace("mst_item_attributes", "mst_fixed_asset_attributes")));
            // An asset's attributes are fixed asset attributes (as its holder rows keep them).
            m_ListGetSubQuery.Add(GetQuerySubType.Display_AssetToInventory, new Query(DisplayText("tr_asset_to_inventory", "branch_id, warehouse_id, asset_item_id, inventory_item_id",
                extra: string.Concat(Enumerable.Range(1, 5).Select(i => ", (select x.name from mst_fixed_asset_attributes x where x.id = h.from_attribute" + i + "_id) as from_attribute" + i + "_name")))));
            // The others kept field by field.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_POSAlterationOrder, new Query(DisplayText("tr_pos_alteration_order", "branch_id, counter_id, pos_party_id")));
            // Header only: the alteration's branch, counter and POS customer are named.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_POSAlterationDelivery, new Query(DisplayText("tr_pos_alteration_delivery", "branch_id, counter_id, pos_party_id")));
            // contra_gl_id is named from mst_ledger and bank_id from mst_bank through NameLookups.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_POSPaymentReceipt, new Query(DisplayText("tr_pos_payment", "branch_id, party_id, pos_party_id, bank_id, contra_gl_id")));
            // The line table is a derived table over et_transaction_master, joined by company and
            // vid like a line table, so each posting of the transfer becomes a line. It has no
            // sr_no, so these lines come in no set order.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_InterBranchFundTransfer, new Query(DisplayText("tr_interbranch_fund_transfer", "branch_id, party_id, to_location_id, tender_id",
                // Its ledger lines are kept only as its postings (one a line, detail_id the line).
                "(select t.detail_id as id, t.company_id, t.vid, t.gl_id, t.party_id, t.debit_credit, t.amount as amount_lc, t.cur_amount as amount_fc, t.conv_rate as conversion_rate, " +
                " t.currency_code, t.remark from et_transaction_master t)", "id, company_id, vid, gl_id, party_id, debit_credit, amount_lc, amount_fc, conversion_rate, currency_code, remark")));
            // Header only, naming the branch, party, warehouse and asset item.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_AssetTransfer, new Query(DisplayText("tr_asset_transfer", "branch_id, party_id, warehouse_id, asset_item_id")));
            // A short line list shared by the small document types below, each of which adds its
            // own columns.
            const string SimpleLineColumns = "id, updated_at, enterprise_id, company_id, vid, sr_no, vtype, item_id, qty, rate, amount, remark";
            // Marketplace payment lines add the order, settlement amount, charges and TCS.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_MarketPlacePayment, new Query(DisplayText("tr_market_place_payment", "branch_id, party_id, cash_bank_gl_id",
                "tr_market_place_payment_detail", SimpleLineColumns + ", order_id, settlement_amount, total_charges, tcs")));
            // Line list of the journal-like documents: SimpleLineColumns plus the ledger, party,
            // side and amounts in both currencies.
            const string JournalLineColumns = SimpleLineColumns + ", ledger_id, party_id, debit_credit, amount_lc, amount_fc, conversion_rate, currency_code";
            m_ListGetSubQuery.Add(GetQuerySubType.Display_SPJournal, new Query(DisplayText("tr_sp_journal", "branch_id, party_id", "tr_sp_journal_detail", JournalLineColumns)));
            m_ListGetSubQuery.Add(GetQuerySubType.Display_MYMAdjustmentEntry, new Query(DisplayText("tr_mym_adjustment", "branch_id, party_id", "tr_mym_adjustment_detail", JournalLineColumns)));
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayChequeReturn, new Query(DisplayText("tr_cheque_return", "branch_id, party_id", "tr_cheque_return_detail", JournalLineColumns)));
            // Settlement lines add tender_detail_id, the tender row each line settles.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_TenderSettlement, new Query(DisplayText("tr_tender_settlement", "branch_id", "tr_tender_settlement_detail", SimpleLineColumns + ", tender_detail_id")));
            m_ListGetSubQuery.Add(GetQuerySubType.Display_ProjectMaterialBOQ, new Query(DisplayText("tr_project_boq", "branch_id, party_id", "tr_project_boq_detail", SimpleLineColumns)));
            #endregion


            #region Postings a cancellation turns round, and what keeps a document from changing
            // The document's own postings (not its earlier reversals).
            m_ListGetSubQuery.Add(GetQuerySubType.GetReverseTransactionMaster, new Query(
                "select t.* from et_transaction_master t where t.enterprise_id = @0 and t.company_id = @1 and t.vid = @2 and t.cancel_flag = 0"));
            // Same form as the ledger read above, once per posting table: stock here, then
            // serials, bills, batches and links, all for document @2 and cancel_flag = 0.
            m_ListGetSubQuery.Add(GetQuerySubType.GetReverseStockTransaction, new Query(
                "select s.* from et_stock s where s.enterprise_id = @0 and s.company_id = @1 and s.vid = @2 and s.cancel_flag = 0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetReverseStockTransactionMultiDetail, new Query(
                "select m.* from et_stock_multi_detail m where m.enterprise_id = @0 and m.company_id = @1 and m.vid = @2 and m.cancel_flag = 0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetReverseBillOutstanding, new Query(
                "select b.* from et_bill_outstanding b where b.enterprise_id = @0 and b.company_id = @1 and b.vid = @2 and b.cancel_flag = 0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetReverseBatch, new Query(
                "select b.* from et_batch b where b.enterprise_id = @0 and b.company_id = @1 and b.vid = @2 and b.cancel_flag = 0"));
            // Only live links come back, so links a cancellation already reversed are not turned
            // round a second time.
            m_ListGetSubQuery.Add(GetQuerySubType.GetReverseLinkage, new Query(
                "select l.* from tr_linkage l where l.enterprise_id = @0 and l.company_id = @1 and l.vid = @2 and l.cancel_flag = 0"));

            // A later document made from this one (its links not turned round by a cancellation).
            m_ListGetSubQuery.Add(GetQuerySubType.IsVoucherExistInLinkage, new Query(
                "select l.vid, l.vtype, l.vno, l.vdate from tr_linkage l where l.enterprise_id = @0 and l.company_id = @1 and l.parent_vid = @2 and l.vid <> @2 " +
                " group by l.vid, l.vtype, l.vno, l.vdate having sum(l.qty) <> 0 or count(*) = sum(case when l.qty = 0 then 1 else 0 end) limit 1"));
            // Lines dropped from an edited document (@3: the ids of the lines it keeps) that later
            // documents were made from.
            m_ListGetSubQuery.Add(GetQuerySubType.IsDetailWithLinkage_Deleted, new Query(
                "select l.vid, l.vtype, l.vno from tr_linkage l where l.enterprise_id = @0 and l.company_id = @1 and l.parent_vid = @2 and l.vid <> @2 " +
                " and l.parent_detail_id not in (@3) group by l.vid, l.vtype, l.vno having sum(l.qty) <> 0"));
            // Bills of this document settled by other documents that stand (not cancelled).
            m_ListGetSubQuery.Add(GetQuerySubType.IsBillExistInOutstanding, new Query(
                "select count(distinct b.vid) as os_count from et_bill_outstanding b where b.enterprise_id = @0 and b.company_id = @1 and b.bill_id = @2 and b.vid <> @2 " +
                " and b.cancel_flag = 0 and not exists (select 1 from et_bill_outstanding c where c.company_id = b.company_id and c.vid = b.vid and c.cancel_flag = 1)"));
            #endregion

            #region Voucher numbers (every save of a document is logged in log_transaction)
            // The latest log row by updated_at, so a renumbered document gives its current number,
            // type and date.
            m_ListGetSubQuery.Add(GetQuerySubType.GetVNoForID, new Query(
                "select t.vno, t.vtype, t.vdate from log_transaction t where t.enterprise_id = @0 and t.company_id = @1 and t.vid = @2 order by t.updated_at desc limit 1"));
            // One row per id in @3 logged under type @2, with its highest vno. An id never logged
            // is missing from the result.
            m_ListGetSubQuery.Add(GetQuerySubType.GetVoucherNumberFromIDs, new Query(
                "select t.vid, max(t.vno) as vno from log_transaction t where t.enterprise_id = @0 and t.company_id = @1 and t.vtype = @2 and t.vid in (@3) group by t.vid"));
            // The highest number used in a series (type, prefix, suffix), the document itself
            // (@5) left out.
            m_ListGetSubQuery.Add(GetQuerySubType.GetVoucherNumber, new Query(
                "select ifnull(max(t.num), 0) as max_num from log_transaction t where t.enterprise_id = @0 and t.company_id = @1 and t.vtype = @2 " +
                " and ifnull(t.prefix, '') = ifnull(@3, '') and ifnull(t.suffix, '') = ifnull(@4, '') and (@5 is null or t.vid <> @5)"));
            // Counts other documents of type @2 whose prefix, suffix and num match; @3 is the
            // document being saved, null when it is new. ifnull makes a null prefix or suffix
            // match an empty one.
            m_ListGetSubQuery.Add(GetQuerySubType.IsVoucherNumberDuplicate, new Query(
                "select count(distinct t.vid) as DuplicateCount from log_transaction t where t.enterprise_id = @0 and t.company_id = @1 and t.vtype = @2 " +
                " and (@3 is null or t.vid <> @3) and ifnull(t.prefix, '') = ifnull(@4, '') and ifnull(t.suffix, '') = ifnull(@5, '') and t.num = @6"));
            // The latest document of a type, for a print preview.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTopOneVIDForPrintPreview, new Query(
                "select t.vid from log_transaction t where t.enterprise_id = @0 and t.company_id = @1 and t.vtype = @2 order by t.vdate desc, t.updated_at desc limit 1"));
            #endregion

            #region Stock, rates and items of a document save
            // Balance by item, sub item and warehouse on a date without the document itself (@4);
            // @5: the caller's conditions on the stock rows (branch, job worker, party). Each item
            // asked for (@2) also has a row of no balance in each warehouse of the company, so an
            // item not in stock where it is issued is named.
            const string BalanceSelect = "select st.item_id, st.sub_item_id, st.warehouse_id, (select x.name from mst_item x where x.id = st.item_id) as item_name, " +
                " (select x.name from mst_sub_item x where x.id = st.sub_item_id) as sub_item_name, sum(case when st.ri_tag = 0 then st.qty else -st.qty end) as balance " +
                " from et_stock st where st.enterprise_id = @0 and st.company_id = @1 ";
            // Groups by item, sub item and warehouse, so each balance row is one place.
            // GetItemBalanceNew unions its zero rows after this grouping.
            const string BalanceGroup = " group by st.item_id, st.sub_item_id, st.warehouse_id";
            // An item with 6 in warehouse A, in a company with warehouses A and B, returns (A, 6),
            // (A, 0) and (B, 0). The zero rows change no sum by warehouse and carry the item's
            // name even where no stock row exists.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemBalanceNew, new Query(BalanceSelect + " and st.item_id in (@2) and st.vdate <= @3 and (@4 is null or st.vid <> @4) @5" + BalanceGroup +
                " union all select i.id, null, w.id, i.name, null, 0 from mst_item i inner join mst_warehouse w on w.company_id = @1 where i.id in (@2)"));
            // The same at a branch (@3), @4 the caller's conditions, without @5 on @6.
            const string SubItemBalance = BalanceSelect + " and st.item_id in (@2) and (@3 is null or st.branch_id = @3) @4 and (@5 is null or st.vid <> @5) and st.vdate <= @6";
            // Leaves out stock held at a job worker, reading a null with_jobber as 0.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSubItemBalance, new Query(SubItemBalance + " and ifnull(st.with_jobber, 0) = 0" + BalanceGroup));
            // Only stock held at a job worker.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSubItemBalance_WithJoober, new Query(SubItemBalance + " and st.with_jobber = 1" + BalanceGroup));
            // Every stock row, at a job worker or not.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSubItemBalanceWithWarehouse, new Query(SubItemBalance + BalanceGroup));
            // The effective rate of the latest purchase of an item before a date (@4: the sub
            // item condition on det).
            m_ListGetSubQuery.Add(GetQuerySubType.GetLastPurchaseRate, new Query(
                "select det.effective_rate, h.vno, h.vdate from tr_invoice_detail det inner join tr_invoice h on h.id = det.vid " +
                " where det.enterprise_id = @0 and det.company_id = @1 and det.item_id = @2 and h.vdate < @3 and ifnull(h.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and h.vtype in (" + string.Join(", ", new[] { AbMenuMaster.PurchaseInvoice, AbMenuMaster.Purchase, AbMenuMaster.Cash_Purchase_Invoice, AbMenuMaster.FormInvoicePurchase,
                    AbMenuMaster.FormInvoiceImport, AbMenuMaster.FormInvoiceArrival }.Select(v => (int)v)) + ") @4 order by h.vdate desc, h.num desc limit 1"));
            // Items of a document (@3) in the companies whose items this one uses (@2), a bundle
            // item once per item it is made of.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemProperty, new Query(
                "select i.*, b.item_id as child_item_id, b.qty as child_qty, c.stock_unit_id as child_unit_id, b.cost_percentage as child_cost_percentage, " +
                " c.stock_vs_pack as child_item_stock_vs_pack from mst_item i left outer join mst_item_bundle b on b.master_item_id = i.id left outer join mst_item c on c.id = b.item_id " +
                " where i.company_id in (@2) and i.id in (@3) order by i.id, b.sequence"));
            // The ledger a party's bills go to.
            m_ListGetSubQuery.Add(GetQuerySubType.GetFinPostingSupportingData_Invoice, new Query(
                "select p.under_ledger_id, l.name as under_ledger_name from mst_party p left outer join mst_ledger l on l.id = p.under_ledger_id " +
                " where p.enterprise_id = @0 and p.company_id in (@company_ids) and p.id = @2"));
            #endregion


            #region Documents pending for a later document (pulls, bulk generation, force close)
            // The lines of the parent type (@2) the caller's conditions (@3 on parent) leave; of a
            // challan not those made from a bill's (OfBill).
            string ofBill = OfBill("det");
            // Each entry is the GetQuerySubType name, the parent header table and its line table.
            // Enum.Parse turns the name into the member and throws if no member has that name.
            string[][] pulls = {
                new[] { "GetLinkageOrder_FullDocument", "tr_order", "tr_order_detail" }, new[] { "GetLinkagePOSOrder_FullDocument", "tr_order", "tr_order_detail" },
                new[] { "GetLinkageEstimate_FullDocument", "tr_estimate", "tr_estimate_detail" }, new[] { "GetLinkageRequisition_FullDocument", "tr_requisition", "tr_requisition_detail" },
                new[] { "GetLinkageDispatch_FullDocument", "tr_delivery", "tr_delivery_detail" }, new[] { "GetLinkageInvoice_FullDocument", "tr_invoice", "tr_invoice_detail" },
                new[] { "GetLinkageInterbranch_FullDocument", "tr_interbranch", "tr_interbranch_detail" }, new[] { "GetLinkageJobwork_FullDocument", "tr_jobwork", "tr_jobwork_detail" },
                new[] { "GetLinkageProductionFloorMaterial_FullDocument", "tr_production_floor_material", "tr_production_floor_material_detail" },
                new[] { "GetLinkageMaterial_FullDocument", "tr_material_site", "tr_material_site_detail" } };
            foreach (string[] pull in pulls)
            {
                // child_vtype null: every link counts, whatever its type, both in linked_qty and
                // in the filter that keeps lines with quantity left. Delivery lines also leave out
                // those made from a bill (OfBill).
                m_ListGetSubQuery.Add((GetQuerySubType)System.Enum.Parse(typeof(GetQuerySubType), pull[0]), new Query(PendingLinesText(pull[1], pull[2], null,
                    " and parent.vtype = @2 @3 and det.qty - ifnull((select sum(l.qty) from tr_linkage l where l.company_id = det.company_id and l.parent_detail_id = det.id), 0) > 0" + (pull[1] == "tr_delivery" ? ofBill : ""))));
            }
            // Lines of the parent type (@3) a document of type @2 has not taken, of a period (@4,
            // @5), @6 the caller's conditions on parent: the force close offers them.
            string[][] closes = {
                new[] { "GetLinkageOrderForceClose", "tr_order", "tr_order_detail" }, new[] { "GetLinkagePOSOrderForceClose", "tr_order", "tr_order_detail" },
                new[] { "GetLinkageEstimateForceClose", "tr_estimate", "tr_estimate_detail" }, new[] { "GetLinkageRequisitionForceClose", "tr_requisition", "tr_requisition_detail" },
                new[] { "GetLinkageDispatchForceClose", "tr_delivery", "tr_delivery_detail" }, new[] { "GetLinkageInvoiceForceClose", "tr_invoice", "tr_invoice_detail" },
                new[] { "GetLinkageInterBranchIssueForceClose", "tr_interbranch", "tr_interbranch_detail" }, new[] { "GetLinkageJobworkForceClose", "tr_jobwork", "tr_jobwork_detail" },
                new[] { "GetLinkageJobwork_In_InvoiceForceClose", "tr_jobwork", "tr_jobwork_detail" },
                new[] { "GetLinkageProductionFloorMaterialForceClose", "tr_production_floor_material", "tr_production_floor_material_detail" },
                new[] { "GetLinkageMaterialForceClose", "tr_material_site", "tr_material_site_detail" } };
            foreach (string[] close in closes)
            {
                // Links count only when they are of type @2 or its sales or purchase twin. A line
                // taken by a document of another type therefore stays open for @2.
                m_ListGetSubQuery.Add((GetQuerySubType)System.Enum.Parse(typeof(GetQuerySubType), close[0]), new Query(PendingLinesText(close[1], close[2], "@2",
                    " and parent.vtype = @3 and parent.vdate between @4 and @5 @6 and det.qty - ifnull((select sum(l.qty) from tr_linkage l where l.company_id = det.company_id " +
                    " and l.parent_detail_id = det.id and " + LinkVtype("@2") + "), 0) > 0")));
            }
            // The lines of the chosen parents (@4 on parent: their ids) of type @3 left for type @2,
            // with their tax rate (a line whose item gives none keeps it), to make documents of them.
            m_ListGetSubQuery.Add(GetQuerySubType.GenerateBulkVoucherFromPendingOrderDetail, new Query(PendingLinesText("tr_order", "tr_order_detail", "@2",
                " and parent.vtype = @3 @4 and det.qty - ifnull((select sum(l.qty) from tr_linkage l where l.company_id = det.company_id and l.parent_detail_id = det.id and " + LinkVtype("@2") + "), 0) > 0", "det.tax_rate, ")));
            // Like the order's query but over delivery lines, with OfBill leaving out lines made
            // from a bill. Both bring each line's tax_rate through the columns slot.
            m_ListGetSubQuery.Add(GetQuerySubType.GenerateBulkVoucherFromPendingDispatchDetail, new Query(PendingLinesText("tr_delivery", "tr_delivery_detail", "@2",
                " and parent.vtype = @3 @4 and det.qty - ifnull((select sum(l.qty) from tr_linkage l where l.company_id = det.company_id and l.parent_detail_id = det.id and " + LinkVtype("@2") + "), 0) > 0" + ofBill, "det.tax_rate, ")));
            // Parents of type @3 of a period (@4, @5; @6 the caller's conditions) with lines a
            // document of type @2 has not taken (nor a bill made): one row each, with what is left.
            foreach (string[] bulk in new[] { new[] { "GenerateBulkVoucherFromPendingOrder", "tr_order", "tr_order_detail", "parent.amount" },
                new[] { "GenerateBulkVoucherFromPendingDispatch", "tr_delivery", "tr_delivery_detail", "parent.bill_amount" } })
            {
                // The derived table p gives each of the company's lines its vid, qty and balance,
                // and the outer query sums them per parent. Lines of 10 and 5 with balances 3 and
                // 0 give qty 15 and balance_qty 3; having keeps only parents with something left.
                m_ListGetSubQuery.Add((GetQuerySubType)System.Enum.Parse(typeof(GetQuerySubType), bulk[0]), new Query(
                    "select parent.id, parent.vtype, parent.vno, parent.vdate, parent.ref_no, parent.ref_date, parent.branch_id, (select x.name from mst_location x where x.id = parent.branch_id) as branch_name, " +
                    " parent.party_id, (select x.name from mst_party x where x.id = parent.party_id) as party_name, " + bulk[3] + " as amount, sum(p.qty) as qty, sum(p.balance_qty) as balance_qty " +
                    " from " + bulk[1] + " parent inner join (select det.vid, det.qty, det.qty - ifnull((select sum(l.qty) from tr_linkage l where l.company_id = det.company_id " +
                    " and l.parent_detail_id = det.id and " + LinkVtype("@2") + "), 0) as balance_qty from " + bulk[2] + " det where det.company_id = @1" + (bulk[1] == "tr_delivery" ? ofBill : "") + ") p on p.vid = parent.id " +
                    " where parent.enterprise_id = @0 and parent.company_id = @1 and parent.vtype = @3 and parent.vdate between @4 and @5 and ifnull(parent.document_status, 0) not in (" +
                    (int)AbDocumentStatus.Cancelled + ", " + (int)AbDocumentStatus.Close + ") @6 group by parent.id having sum(p.balance_qty) > 0 order by parent.vdate, parent.vno"));
            }
            #endregion


            #region Balances of batches, serials and barcodes
            // What is left of each batch and MRP of an item, free quantity with it and cancelled
            // documents left out, as the save check counts (@3: the document being edited, left
            // out; @4: the caller's conditions on b). An issue stored without an MRP counts against
            // the batch as received at its location and warehouse (the highest MRP where several);
            // what an MRP is short of is taken from the batch's next MRP down.
            m_ListGetSubQuery.Add(GetQuerySubType.GetBatchDetailBalance, new Query(
                "select * from (select b.item_id, b.sub_item_id, b.batch_no, " + BatchMrp + " as mrp, least(sum(case when b.ri_tag = 0 then b.qty + ifnull(b.free_qty, 0) else -(b.qty + ifnull(b.free_qty, 0)) end), " +
                " sum(sum(case when b.ri_tag = 0 then b.qty + ifnull(b.free_qty, 0) else -(b.qty + ifnull(b.free_qty, 0)) end)) " +
                " over (partition by b.item_id, b.sub_item_id, b.batch_no order by " + BatchMrp + " desc)) as balance, " +
                " sum(case when b.ri_tag = 0 then b.pack_qty else -b.pack_qty end) as pack_balance, sum(case when b.ri_tag = 0 then b.gpack_qty else -b.gpack_qty end) as gpack_balance " +
                " from et_batch b where b.enterprise_id = @0 and b.company_id = @1 and b.item_id = @2 and b.vid <> ifnull(@3, '')" + NotCancelled("b", "et_batch") + "@4 " +
                " group by b.item_id, b.sub_item_id, b.batch_no, " + BatchMrp + ") g where g.balance > 0 order by g.batch_no"));
            // The properties of the batches of an item as received (@5 = 0; 1: as moved anywhere).
            const string BatchProperties = "select b.batch_no, b.mrp, b.manufacturing_date, b.expiry_date, b.sales_rate, b.barcode, b.manufacturer_name, b.retailer_markup, " +
                " b.wholesale_markup, b.wholesale_rate, b.dealer_markup, b.dealer_rate, b.remark, b.scheme_on, b.scheme_free_qty, b.free_qty, b.cost_price, b.pur_price " +
                " from et_batch b where b.enterprise_id = @0 and b.company_id = @1 and b.item_id = @2 and b.vid <> ifnull(@3, '') and b.cancel_flag = 0 @4 ";
            // With @5 = 0 only receipts are read, with 1 every row; newest date first.
            m_ListGetSubQuery.Add(GetQuerySubType.GetBatchDetailBalanceAdditional, new Query(BatchProperties + " and (b.ri_tag = 0 or @5 = 1) order by b.vdate desc"));
            // The single newest row of any kind, receipt or issue.
            m_ListGetSubQuery.Add(GetQuerySubType.GetBatchDetailBalanceAdditional2, new Query(BatchProperties + " order by b.vdate desc limit 1"));
            // Serials of an item in stock, rows held at a jobber left out as the item analysis leaves them (@5: the caller's conditions on st and the serial rows).
            m_ListGetSubQuery.Add(GetQuerySubType.GetMultiDetailBalance, new Query(
                "select stmd.item_id, stmd.sub_item_id, stmd.value_1, stmd.value_2, stmd.value_3, max(stmd.mrp) as mrp, max(stmd.sales_price) as sales_price, " +
                " sum(case when stmd.ri_tag = 0 then stmd.qty else -stmd.qty end) as balance, sum(case when stmd.ri_tag = 0 then stmd.pack_qty else -stmd.pack_qty end) as pack_balance " +
                " from et_stock_multi_detail stmd inner join et_stock st on st.id = stmd.stock_id where stmd.enterprise_id = @0 and stmd.company_id = @1 and stmd.item_id = @2 " +
                " and (ifnull(@3, '') = '' or stmd.sub_item_id = @3) and stmd.vid <> ifnull(@4, '') and ifnull(st.with_jobber, 0) = 0 @5 group by stmd.item_id, stmd.sub_item_id, stmd.value_1, stmd.value_2, stmd.value_3 " +
                " having sum(case when stmd.ri_tag = 0 then stmd.qty else -stmd.qty end) > 0 order by stmd.value_1"));
            // One serial of an item (@4: its value in any of the three places) on a date, the
            // document @6 and rows held at a jobber left out; @3 the caller's conditions, @7 its having clause.
            m_ListGetSubQuery.Add(GetQuerySubType.GetMultiDetailInfo, new Query(
                "select stmd.item_id, stmd.value_1, stmd.value_2, stmd.value_3, max(stmd.qty) as qty, max(stmd.pack_qty) as pack_qty, max(stmd.mrp) as mrp, " +
                " max(stmd.sales_price) as sales_price from et_stock_multi_detail stmd inner join et_stock st on st.id = stmd.stock_id " +
                " where stmd.enterprise_id = @0 and stmd.company_id = @1 and stmd.item_id = @2 @3 and (stmd.value_1 = @4 or stmd.value_2 = @4 or stmd.value_3 = @4) " +
                " and st.vdate <= @5 and stmd.vid <> ifnull(@6, '') and ifnull(st.with_jobber, 0) = 0 group by stmd.item_id, stmd.value_1, stmd.value_2, stmd.value_3 @7"));
            // Barcodes in stock (@2: the caller's conditions on b).
            m_ListGetSubQuery.Add(GetQuerySubType.GetBarcodeBalance, new Query(
                "select b.barcode, b.item_id, (select x.name from mst_item x where x.id = b.item_id) as item_name, b.attrib_id_1, b.attrib_id_2, b.attrib_id_3, b.attrib_id_4, b.attrib_id_5, " +
                " max(b.sales_rate) as sales_rate, max(b.wholesale_rate) as wholesale_rate, max(b.dealer_rate) as dealer_rate, max(b.mrp) as mrp, max(b.pur_rate) as pur_rate, " +
                " sum(case when b.ri_tag = 0 then b.qty else -b.qty end) as balance, sum(case when b.ri_tag = 0 then b.pack_qty else -b.pack_qty end) as pack_balance, " +
                " sum(case when b.ri_tag = 0 then b.gpack_qty else -b.gpack_qty end) as gpack_balance from et_barcode b where b.enterprise_id = @0 and b.company_id = @1" + NotCancelled("b", "et_stock") + MovedStock("b") + "@2 " +
                " group by b.barcode, b.item_id, b.attrib_id_1, b.attrib_id_2, b.attrib_id_3, b.attrib_id_4, b.attrib_id_5 having sum(case when b.ri_tag = 0 then b.qty else -b.qty end) > 0"));
            // The rates of each barcode as last received (@2: the caller's conditions on b).
            m_ListGetSubQuery.Add(GetQuerySubType.GetBarcodeRate, new Query(
                "select b.barcode, b.item_id, b.sales_rate, b.wholesale_rate, b.dealer_rate, b.mrp, b.pur_rate, b.markup_per, b.wholesales_markup_per, b.dealer_markup_per " +
                " from et_barcode b where b.enterprise_id = @0 and b.company_id = @1 and b.ri_tag = 0 @2 and b.id = (select b2.id from et_barcode b2 where b2.company_id = b.company_id " +
                " and b2.barcode = b.barcode and b2.ri_tag = 0 order by b2.vdate desc, b2.updated_at desc limit 1) order by b.barcode"));
            // Barcodes entered as opening stock, dated before the books begin (@2: the opening is
            // kept the day before), @3 the caller's conditions on them (st: their branch and
            // warehouse, b: the rows).
            m_ListGetSubQuery.Add(GetQuerySubType.GetBarcodeOpeningStock, new Query(
                "select b.id, b.barcode, b.item_id, (select x.name from mst_item x where x.id = b.item_id) as item_name, b.attrib_id_1, b.attrib_id_2, b.attrib_id_3, b.attrib_id_4, " +
                " b.attrib_id_5, b.qty, b.pack_qty, b.gpack_qty, b.sales_rate, b.wholesale_rate, b.dealer_rate, b.mrp, b.pur_rate, b.markup_per, b.wholesales_markup_per, " +
                " b.dealer_markup_per, b.garment_item_type, b.vdate, b.branch_id, b.warehouse_id from et_barcode b inner join (select id, branch_id, warehouse_id from et_barcode) st on st.id = b.id " +
                " where b.enterprise_id = @0 and b.company_id = @1 and b.vdate < @2 @3 order by b.barcode"));
            // Items with stock moved in a period, cancelled documents and rows held at a jobber left out: what came in, went out and is left.
            m_ListGetSubQuery.Add(GetQuerySubType.GetMovedOnlyStock, new Query(
                "select st.item_id, i.name as item_name, i.code as item_code, sum(case when st.ri_tag = 0 then st.qty else 0 end) as receipt_qty, " +
                " sum(case when st.ri_tag = 1 then st.qty else 0 end) as issue_qty, (select ifnull(sum(case when b.ri_tag = 0 then b.qty else -b.qty end), 0) from et_stock b " +
                " where b.company_id = st.company_id and b.item_id = st.item_id and b.vdate <= @3 and ifnull(b.with_jobber, 0) = 0) as balance from et_stock st left outer join mst_item i on i.id = st.item_id " +
                " where st.enterprise_id = @0 and st.company_id = @1 and st.vdate between @2 and @3 and ifnull(st.with_jobber, 0) = 0" + NotCancelled("st", "et_stock") + "group by st.item_id, i.name, i.code order by i.name"));
            // Stock on hand of the items (@2: the caller's conditions on et_stock_balance).
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemBalanceForList, new Query(
                "select et_stock_balance.item_id, sum(et_stock_balance.qty) as balance from et_stock_balance where et_stock_balance.enterprise_id = @0 " +
                " and et_stock_balance.company_id = @1 @2 group by et_stock_balance.item_id"));
            #endregion


            #region Opening bills and the bills of a party
            // The bills of one opening entry (@2 is its master_id), oldest bill date first, with
            // the names of party, location, salesman and agent.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_OpeningBillsOutstanding, new Query(
                "select os.*, (select x.name from mst_party x where x.id = os.party_id) as party_name, (select x.name from mst_location x where x.id = os.location_id) as location_name, " +
                " (select x.name from mst_sales_executive x where x.id = os.salesman_id) as salesman_name, (select x.name from mst_agent_broker x where x.id = os.agent_id) as agent_name " +
                " from tr_opening_bills_outstanding os where os.enterprise_id = @0 and os.company_id = @1 and os.master_id = @2 order by os.bill_date, os.bill_no"));
            // The opening entries (@2: the caller's conditions on os), one row each.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_OpeningOutstandingBills, new Query(
                "select os.master_id as id, os.vtype, max(os.vdate) as vdate, count(*) as bills, sum(case when os.debit_credit = " + (int)AbDebitCredit.Debit +
                " then os.outstanding_lc else -os.outstanding_lc end) as amount, max(os.updated_at) as updated_at, min(os.party_id) as party_id, " +
                " (select x.name from mst_party x where x.id = min(os.party_id)) as party_name, count(distinct os.party_id) as parties " +
                " from tr_opening_bills_outstanding os where os.enterprise_id = @0 and os.company_id = @1 @2 group by os.master_id, os.vtype order by max(os.updated_at) desc"));
            // The party and location of an opening entry (or of one of its bills).
            m_ListGetSubQuery.Add(GetQuerySubType.GetOpeningBillOutstandingInfo, new Query(
                "select os.party_id, os.location_id, os.master_id from tr_opening_bills_outstanding os where os.enterprise_id = @0 and os.company_id = @1 and (os.master_id = @2 or os.id = @2) limit 1"));
            // Documents of a party whose bills were settled (@3: vid, vno, vdate of the payment or
            // of the bill; @4 the type column of the list).
            m_ListGetSubQuery.Add(GetQuerySubType.GetListForUnadjust, new Query(
                "select distinct @3, @4 as vtype from et_bill_outstanding os left outer join tr_invoice on tr_invoice.id = os.bill_id " +
                " where os.enterprise_id = @0 and os.company_id = @1 and os.party_id = @2 and os.vid <> os.bill_id and os.cancel_flag = 0 " +
                " and not exists (select 1 from et_bill_outstanding c where c.company_id = os.company_id and c.vid = os.vid and c.cancel_flag = 1) order by 3"));
            #endregion


            #region Prints of documents
            const string InvoiceIds = InvoiceHeadColumns + ", counter_id, pos_party_id";
            // @3 appends the caller's extra columns to the select, after the header's tds_amount
            // repeated as tds_tds_amount.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Invoice, new Query(PrintText("tr_invoice", InvoiceIds, "tr_invoice_detail", InvoiceLineColumns, true,
                ", h.tds_amount as tds_tds_amount @3")));
            // The POS prints share one text: the invoice print without the tds alias and without
            // the @3 slot.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_POSInvoice, new Query(PrintText("tr_invoice", InvoiceIds, "tr_invoice_detail", InvoiceLineColumns, true)));
            // The same text as PrintDocument_POSInvoice.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_POSInvoice_WithDispatchDetail, new Query(PrintText("tr_invoice", InvoiceIds, "tr_invoice_detail", InvoiceLineColumns, true)));
            // Delivery print with party details, item codes, HSN and the parent link of each line.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Dispatch, new Query(PrintText("tr_delivery", DeliveryHeadColumns, "tr_delivery_detail", DeliveryLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_MaterialAdjustment, new Query(PrintText("tr_material_adjustment", MaterialAdjustmentColumns, "tr_material_adjustment_detail",
                MaterialLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_ProjectMaterial, new Query(PrintText("tr_material_site", MaterialSiteColumns, "tr_material_site_detail", MaterialLineColumns, true)));
            // The order-type prints name only these ids; PrintText drops party_id from them and
            // joins the party for its details.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Order, new Query(PrintText("tr_order", RecordIds + ", project_id", "tr_order_detail", RecordLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_POSOrder, new Query(PrintText("tr_order", RecordIds + ", counter_id, pos_party_id", "tr_order_detail", RecordLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Estimate, new Query(PrintText("tr_estimate", RecordIds + ", project_id", "tr_estimate_detail", RecordLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_PurchaseRequisition, new Query(PrintText("tr_requisition", RecordIds + ", requester_id", "tr_requisition_detail", RecordLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_InterBranch, new Query(PrintText("tr_interbranch", RecordIds + ", to_location_id, to_party_id, to_warehouse_id", "tr_interbranch_detail",
                RecordLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Jobwork_RecIss, new Query(PrintText("tr_jobwork", RecordIds, "tr_jobwork_detail", RecordLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_ProductionFloorMaterial, new Query(PrintText("tr_production_floor_material", RecordIds + ", finish_item_id, production_floor_id",
                "tr_production_floor_material_detail", RecordLineColumns, true)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_BOMProduction, new Query(PrintText("tr_bom_production", RecordIds + ", finish_item_id, finish_warehouse_id, rm_warehouse_id, overhead_gl_id",
                "tr_bom_production_detail", RecordLineColumns, true)));
            // party false: no party join and no party fields. The journal print names only the
            // branch, the category and its lines' ids.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Journal, new Query(PrintText("tr_journal", "branch_id, category_id", "tr_journal_detail", LedgerLineColumns, false, "", false)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_CashBank, new Query(PrintText("tr_cash_bank", "branch_id, category_id, tender_id", "tr_cash_bank_detail", LedgerLineColumns, false, "", false)));
            // The same text as PrintDocument_CashBank.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_CashBank_Cheque, new Query(PrintText("tr_cash_bank", "branch_id, category_id, tender_id", "tr_cash_bank_detail", LedgerLineColumns, false, "", false)));
            // party true, with own_clash for the tds columns, matching
            // Display_ExpenseJournalVoucher.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_ExpenseJournal, new Query(PrintText("tr_expense_journal", "branch_id, category_id, party_id, tax_code_id, item_id, tds_gl_id",
                "tr_expense_journal_detail", LedgerLineColumns, false, ", h.tds_amount as tds_tds_amount", true, "tds_gl_id, tds_section_id, tds_rate, tds_amount")));
            // No line table, so one row per payment, with the party's details from the join.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_PaymentReceipt, new Query(PrintText("tr_payment", "branch_id, category_id, party_id, cash_bank_id, salesman_id, agent_id, tds_gl_id")));
            // The same text as PrintDocument_PaymentReceipt.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Payment_Cheque, new Query(PrintText("tr_payment", "branch_id, category_id, party_id, cash_bank_id, salesman_id, agent_id, tds_gl_id")));
            // The from and to tenders are named from mst_tender_type only, through NameLookups.
            // The display also falls back to the ledger name.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_TransferJournal, new Query(PrintText("tr_transfer_journal", "branch_id, category_id, from_tender_id, to_tender_id", party: false)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_GSTITCReversal, new Query(PrintText("tr_gst_itc_reverse", "branch_id, debit_ledger_id, int_expense_debit_gl_id, int_payable_credit_gl_id",
                party: false)));
            // The set-off rows print as ordinary lines, not in the four-tax layout of the display.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_GSTAdjustmentVoucher, new Query(PrintText("tr_gst_adjustment", "branch_id", "tr_gst_adjustment_detail", GstAdjLineColumns, false, "", false)));
            // Cheque lines with no party join; each line's party is named through Names.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_PDC, new Query(PrintText("tr_pdc", "branch_id", "tr_pdc_detail", PdcLineColumns, false, "", false)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_POSAlterationOrder, new Query(PrintText("tr_pos_alteration_order", "branch_id, counter_id, pos_party_id")));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_POSAlterationDelivery, new Query(PrintText("tr_pos_alteration_delivery", "branch_id, counter_id, pos_party_id")));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_POSPaymentReceipt, new Query(PrintText("tr_pos_payment", "branch_id, pos_party_id, bank_id")));
            // Marketplace lines with the shared short line list only.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_MarketPlace, new Query(PrintText("tr_market_place_payment", "branch_id, party_id, cash_bank_gl_id", "tr_market_place_payment_detail",
                SimpleLineColumns)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_InventoryToAsset, new Query(PrintText("tr_inventory_to_asset", "branch_id, warehouse_id, inventory_item_id, asset_item_id",
                "tr_inventory_to_asset_detail", InvToAssetLineColumns, false, "", false)));
            // Header only, with the asset and inventory items named and no party.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_AssetToInventory, new Query(PrintText("tr_asset_to_inventory", "branch_id, warehouse_id, asset_item_id, inventory_item_id", party: false)));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_AssetTransfer, new Query(PrintText("tr_asset_transfer", "branch_id, party_id")));

            // What the prints show beside the documents' rows (@2: the quoted ids).
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_DimensionDetailData, new Query(
                "select d.* from tr_dimension_detail d where d.enterprise_id = @0 and d.company_id = @1 and d.vid in (@2) order by d.vid, d.detail_id, d.sequence"));
            // Serial numbers of the documents' lines, with the item's name.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_MultiDetailData, new Query(
                "select m.*, (select x.name from mst_item x where x.id = m.item_id) as item_name from tr_multi_detail m where m.enterprise_id = @0 and m.company_id = @1 " +
                " and m.vid in (@2) order by m.vid, m.detail_id, m.value_1"));
            // Serials of raw material the documents issued (ri_tag Issue) that are not reversed.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_MultiDetailDataRawMaterial, new Query(
                "select m.*, (select x.name from mst_item x where x.id = m.item_id) as item_name from et_stock_multi_detail m where m.enterprise_id = @0 and m.company_id = @1 " +
                " and m.vid in (@2) and m.ri_tag = " + (int)AbReceiptIssue.Issue + " and m.cancel_flag = 0 order by m.vid, m.detail_id, m.value_1"));
            // Barcode rows of the documents with the item's name and code, in barcode order.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_BarcodeDetailData, new Query(
                "select b.*, (select x.name from mst_item x where x.id = b.item_id) as item_name, (select x.code from mst_item x where x.id = b.item_id) as item_code " +
                " from et_barcode b where b.enterprise_id = @0 and b.company_id = @1 and b.vid in (@2) order by b.vid, b.barcode"));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_OpticalData, new Query(
                "select o.* from tr_optical_detail o where o.enterprise_id = @0 and o.company_id = @1 and o.vid in (@2)"));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Jwellery, new Query(
                "select j.*, (select x.name from mst_item x where x.id = j.item_id) as item_name from tr_jwellery_detail j where j.enterprise_id = @0 and j.company_id = @1 and j.vid in (@2)"));
            // Job worker consumption with the item and unit names.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_JobworkConsuption, new Query(
                "select c.*, (select x.name from mst_item x where x.id = c.item_id) as item_name, (select x.name from mst_item_unit x where x.id = c.unit_id) as unit_name " +
                " from tr_jobber_consumption_detail c where c.enterprise_id = @0 and c.company_id = @1 and c.vid in (@2)"));
            // The documents' tenders with the tender type's name.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_TenderData, new Query(
                "select t.*, (select x.name from mst_tender_type x where x.id = t.tender_id) as tender_name from et_tender t where t.enterprise_id = @0 and t.company_id = @1 and t.vid in (@2)"));
            // Bundle items as sold, with the items they were made of (ItemBased: one row per item).
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_BundleDetailData, new Query(
                "select m.*, (select x.name from mst_item x where x.id = m.item_id) as item_name from tr_invoice_main_item m where m.enterprise_id = @0 and m.company_id = @1 " +
                " and m.vid in (@2) order by m.vid, m.sequence"));
            // One row per item of a bundle: each invoice line whose bundle_parent_id is the bundle
            // row's id, listed under the bundle's own item and qty.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_BundleDetailDataItemBased, new Query(
                "select m.id as main_id, m.vid, m.item_id as bundle_item_id, (select x.name from mst_item x where x.id = m.item_id) as bundle_item_name, m.qty as bundle_qty, " +
                " d.item_id, (select x.name from mst_item x where x.id = d.item_id) as item_name, d.qty, d.rate, d.amount from tr_invoice_main_item m " +
                " inner join tr_invoice_detail d on d.bundle_parent_id = m.id where m.enterprise_id = @0 and m.company_id = @1 and m.vid in (@2) order by m.vid, m.sequence, d.sr_no"));
            // The ledger entries of the documents.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_FinacialPosting, new Query(
                "select t.vid, t.vno, t.vdate, t.gl_id, (select x.name from mst_ledger x where x.id = t.gl_id) as gl_name, t.party_id, (select x.name from mst_party x where x.id = t.party_id) as party_name, " +
                " t.debit_credit, case when t.debit_credit = 0 then t.amount else 0 end as debit, case when t.debit_credit = 1 then t.amount else 0 end as credit, t.amount, t.remark " +
                " from et_transaction_master t where t.enterprise_id = @0 and t.company_id = @1 and t.vid in (@2) and t.cancel_flag = 0 order by t.vid, t.debit_credit, t.amount desc"));
            #endregion


            #region E-invoices and e-way bills
            // The documents (@2: quoted ids) as the e-invoice and e-way bill JSON takes them: one
            // row per line (its tax split, and the charges of the billing setup item-wise as
            // det_miscN_value, document-wise as doc_miscN_value_in_detail) with the seller's
            // location, the buyer, places of supply and dispatch,
            // the port, the transporter and the portal's answer (@3: the company's service/goods
            // kind for lines whose HSN has none). The distance is 0 while an e-way bill of the
            // document stands, so that the e-invoice made after it asks for no second one.
            const string GSTDocument = "select i.id, i.vtype, i.vno, i.vdate, i.ref_vno, i.currency_code, i.tax_style, i.gst_type, i.rcm_applicable, i.approval_status, i.round_off, " +
                " i.bill_amount, i.cur_bill_amount, case when ifnull(i.eway_bill_no, '') <> '' and i.eway_cancel_date is null then 0 else i.distance end as distance, i.shipping_date, i.shipping_mode, i.shipping_tracking_no, i.vehicle_no, i.port_of_discharge, i.party_gst_no, " +
                " i.e_comm_party_gst, i.eway_bill_no, i.eway_bill_date, i.eway_valid_upto, i.eway_cancel_date, " +
                " loc.address as location_address, loc.email as location_email, loc.gst_no as location_gst_no, loc.phone as location_phone, loc.pin as location_pin, " +
                " ls.code_no as location_state_code, ls.name as location_state_name, ls.code_no as company_state_code, loc.name as dispfrom_name, loc.address as dispfrom_address, " +
                " loc.city as dispfrom_city_name, loc.gst_no as dispfrom_gst_no, loc.pin as dispfrom_pin, ls.code_no as dispfrom_state_code, ls.name as dispfrom_state_name, " +
                " p.name as party_name, p.billing_address as party_billing_address, p.billing_email as party_billing_email, p.billing_phone as party_billing_phone, " +
                " p.billing_pin as party_billing_pin, pbs.code_no as party_billing_state_code, pbs.name as party_billing_state_name, p.billing_country as party_country, " +
                " p.gst_category, 0 as tax_from_party, pos.code_no as place_of_supply_state_code, " +
                " i.shipping_address as voucher_shipping_address, p.print_name as voucher_shipping_legal_name, i.party_gst_no as voucher_shipping_gstn, p.shipping_pin as voucher_shipping_pin, " +
                " pss.code_no as voucher_shipping_state_code, pss.name as voucher_shipping_state_name, p.shipping_city_id as voucher_shipping_city_name, " +
                " port.pin as port_pin, prs.code_no as port_state_code, prs.name as port_state_name, t.gst_no as transporter_id, t.name as transporter_name, " +
                " det.id as detail_id, det.qty, det.free_qty, det.mrp, det.barcode, det.amount, det.taxable, det.tax_amount, det.tax_rate, det.print_description as item_description, " +
                " det.cgst_tax_amount, det.sgst_tax_amount, det.igst_tax_amount, det.cess_rate, det.cess_amount, '' as parent_vno, '' as batch_no, null as batch_expiry_date, " +
                " det.misc1_value as det_misc1_value, det.misc2_value as det_misc2_value, det.misc3_value as det_misc3_value, " +
                " det.doc_misc1_value as doc_misc1_value_in_detail, det.doc_misc2_value as doc_misc2_value_in_detail, det.doc_misc3_value as doc_misc3_value_in_detail, " +
                " it.code as item_code, it.type as item_type, it.item_mode, g.name as hsn_code, ifnull(g.type, @3) as hsn_type, ifnull(u.uqc, u.name) as unit_name, gsp.Irn, gsp.cancel_dt " +
                " from tr_invoice i left outer join tr_invoice_detail det on det.vid = i.id left outer join mst_location loc on loc.id = i.branch_id " +
                " left outer join mst_state ls on ls.id = loc.state_id left outer join mst_party p on p.id = i.party_id left outer join mst_state pbs on pbs.id = p.billing_state_id " +
                " left outer join mst_state pss on pss.id = p.shipping_state_id left outer join mst_state pos on pos.id = i.place_of_supply_id left outer join mst_port port on port.id = i.port_id " +
                " left outer join mst_state prs on prs.id = port.state_id left outer join mst_transporter t on t.id = i.shipping_company_id left outer join mst_item it on it.id = det.item_id " +
                " left outer join mst_gst_classification g on g.id = it.gst_classification_id left outer join mst_item_unit u on u.id = det.unit_id " +
                " left outer join tr_invoice_gsp_response gsp on gsp.id = (select r.id from tr_invoice_gsp_response r where r.bill_id = i.id order by r.updated_at desc limit 1) " +
                " where i.enterprise_id = @0 and i.company_id = @1 and i.id in (@2) order by i.vdate, i.vno, det.sr_no";
            // The e-invoice JSON reads GSTDocument as it stands. hsn_type falls back to @3 when
            // the item's classification has no type, and unit_name to the unit's name when it has
            // no uqc. Irn and cancel_dt come from the latest portal response by updated_at.
            m_ListGetSubQuery.Add(GetQuerySubType.DownloadEInvoiceJson, new Query(GSTDocument));
            // The documents to ask the portal about or to cancel there (@2: quoted ids).
            const string GSTBills = "select i.id, i.id as bill_id, i.vtype, i.vno, i.vdate, loc.gst_no as location_gst_no, i.eway_bill_no, i.eway_cancel_date, " +
                " (select r.Irn from tr_invoice_gsp_response r where r.bill_id = i.id order by r.updated_at desc limit 1) as irn from tr_invoice i " +
                " left outer join mst_location loc on loc.id = i.branch_id where i.enterprise_id = @0 and i.company_id = @1 and i.id in (@2) order by i.vdate, i.vno";
            // The same bill list serves the IRN fetch and both cancellations.
            m_ListGetSubQuery.Add(GetQuerySubType.UpdateEInvoiceInfo, new Query(GSTBills));
            // An IRN is cancelled with its e-way bill only while that bill stands (not cancelled on its own before).
            m_ListGetSubQuery.Add(GetQuerySubType.CancelEInvoice, new Query(GSTBills.Replace(" i.eway_bill_no,", " case when i.eway_cancel_date is null then i.eway_bill_no end as eway_bill_no,")));
            // The e-way bill cancel reads eway_bill_no as stored, whether cancelled or not.
            m_ListGetSubQuery.Add(GetQuerySubType.CancelEWayBill, new Query(GSTBills));
            #endregion


            #region Other lists of documents
            // The lines of documents (@3: quoted ids) for their barcodes: orders' lines as ordered,
            // other documents' stock received (@2: the caller's kind of list).
            m_ListGetSubQuery.Add(GetQuerySubType.GetVoucherDetailList_Order, new Query(
                "select @2 as voucher_type, o.id as vid, o.vno, o.vdate, det.id as detail_id, det.item_id, i.name as item_name, i.code as item_code, i.barcode as item_barcode, " +
                " det.sub_item_id, (select x.name from mst_sub_item x where x.id = det.sub_item_id) as sub_item_name, det.attribute1_id, det.attribute2_id, det.attribute3_id, " +
                " det.attribute4_id, det.attribute5_id, det.qty, det.pack_qty, det.rate, det.mrp, det.sales_rate, det.wholesale_rate, det.dealer_rate, det.line_level_barcode " +
                " from tr_order o inner join tr_order_detail det on det.vid = o.id left outer join mst_item i on i.id = det.item_id " +
                " where o.enterprise_id = @0 and o.company_id = @1 and o.id in (@3) order by o.vdate, o.vno, det.sr_no"));
            // Receipts only (ri_tag Receipt), not reversed, with each posting's effective rate as
            // rate.
            m_ListGetSubQuery.Add(GetQuerySubType.GetVoucherDetailList_Stock, new Query(
                "select @2 as voucher_type, st.vid, st.vno, st.vdate, st.detail_id, st.item_id, i.name as item_name, i.code as item_code, i.barcode as item_barcode, " +
                " st.sub_item_id, (select x.name from mst_sub_item x where x.id = st.sub_item_id) as sub_item_name, st.attribute1_id, st.attribute2_id, st.attribute3_id, " +
                " st.attribute4_id, st.attribute5_id, st.qty, st.pack_qty, st.effective_rate as rate, st.mrp, st.sales_rate, st.wholesale_rate, st.dealer_rate, st.line_level_barcode " +
                " from et_stock st left outer join mst_item i on i.id = st.item_id where st.enterprise_id = @0 and st.company_id = @1 and st.vid in (@3) " +
                " and st.ri_tag = " + (int)AbReceiptIssue.Receipt + " and st.cancel_flag = 0 order by st.vdate, st.vno"));
            // The party's latest bill of a type before a date, with its lines.
            m_ListGetSubQuery.Add(GetQuerySubType.GetLastBillInfo, new Query(
                "select h.id, h.vno, h.vdate, h.bill_amount, h.cur_bill_amount, h.currency_code, det.item_id, (select x.name from mst_item x where x.id = det.item_id) as item_name, " +
                " det.qty, det.rate, det.amount, det.tax_id from tr_invoice h left outer join tr_invoice_detail det on det.vid = h.id " +
                " where h.id = (select l.id from tr_invoice l where l.enterprise_id = @0 and l.company_id = @1 and l.party_id = @2 and l.vtype = @4 and l.vdate <= @3 " +
                " and ifnull(l.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " order by l.vdate desc, l.num desc limit 1) order by det.sr_no"));
            // What a party was billed (or sent by challan) in a period.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPartyInvoiceTurnOver, new Query(
                "select ifnull(sum(h.bill_amount), 0) as turnover from tr_invoice h where h.enterprise_id = @0 and h.company_id = @1 and h.party_id = @2 " +
                " and h.vdate between @3 and @4 and ifnull(h.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled));
            // The same sum over deliveries, reading a null status as 0.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPartyDeliveryChallanTurnOver, new Query(
                "select ifnull(sum(h.bill_amount), 0) as turnover from tr_delivery h where h.enterprise_id = @0 and h.company_id = @1 and h.party_id = @2 " +
                " and h.vdate between @3 and @4 and ifnull(h.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled));
            // Post-dated cheques not yet taken into a receipt or payment (the voucher @3 left
            // out) and due by @4, with the party's ledger; @2 the caller's conditions on rec_det.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingPDC, new Query(
                "select rec_det.id, rec_det.vid, rec_det.vtype, rec_det.amount, rec_det.dated, rec_det.cheque_no, rec_det.remark, rec_det.party_id, p.name as party_name, " +
                " rec_det.bank_id, (select x.name from mst_bank x where x.id = rec_det.bank_id) as bank_name, l.id as gl_id, l.name as gl_name, l.code as gl_code, g.nature_type, " +
                " l.cash_bank_type, l.attribute1_applicable, l.attribute2_applicable, l.attribute3_applicable, l.attribute4_applicable, l.attribute5_applicable " +
                " from tr_pdc_detail rec_det inner join tr_pdc pdc on pdc.id = rec_det.vid left outer join mst_party p on p.id = rec_det.party_id " +
                " left outer join mst_ledger l on l.id = p.under_ledger_id left outer join mst_ledger_group g on g.id = l.under_ledger_group_id " +
                " where rec_det.enterprise_id = @0 and rec_det.company_id = @1 @2 and ifnull(pdc.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " and rec_det.dated <= @4 " +
                " and not exists (select 1 from tr_cash_bank_detail cb where cb.company_id = rec_det.company_id and cb.pdc_detail_id = rec_det.id and (@3 is null or cb.vid <> @3)) " +
                " order by rec_det.dated"));
            #endregion


            #region POS orders and sales
            // A POS order line's quantity not yet taken by a sale.
            const string POSOrderLeft = "det.qty - ifnull((select sum(l.qty) from tr_linkage l where l.company_id = det.company_id and l.parent_detail_id = det.id), 0)";
            // The POS orders of a counter (@4) of a period (@2, @3; @5: the order's date or the
            // line's delivery date) with lines left to sell, one row per line.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPOSOrderPendingForInvoice, new Query(
                "select tr_order.id, tr_order.counter_id, (select x.counter_no from mst_pos_counter x where x.id = tr_order.counter_id) as counter_no, tr_order.vdate, tr_order.vno, " +
                " tr_order.num, tr_order.prefix, tr_order.suffix, tr_order.pos_party_id, pc.name as pos_party_name, pc.phone as pos_party_phone, pc.city_name as pos_party_city, " +
                " (select x.name from mst_state x where x.id = pc.state_id) as pos_party_state, tr_order.advance, tr_order.ref_no, tr_order.currency_code, tr_order.ref_date, tr_order.delivery_date, tr_order.cash_bank_id as cash_bank_gl_id, " +
                " (select x.name from mst_ledger x where x.id = tr_order.cash_bank_id) as cash_bank_gl_name, tr_order.advance_tender_id, " +
                " (select x.name from mst_tender_type x where x.id = tr_order.advance_tender_id) as advance_tender_name, tr_order.salesman_id, " +
                " (select x.name from mst_sales_executive x where x.id = tr_order.salesman_id) as salesman_name, tr_order.cheque_no, tr_order.billing_address, tr_order.shipping_address, " +
                " tr_order.payment_mode, tr_order.delivery_option, tr_order.tax_style, tr_order.remark, tr_order.longitude, tr_order.latitude, tr_order.udf1, tr_order.udf2, tr_order.udf3, " +
                " tr_order.udf4, tr_order.udf5, tr_order.bill_amount, tr_order.bill_value, tr_order.cess_amount_total, tr_order.state_cess_amount_total, tr_order.other_cess_amount_total, " +
                " tr_order.item_misc1_total, tr_order.item_misc2_total, tr_order.item_misc3_total, tr_order.misc1_rate, tr_order.misc1_value, tr_order.misc2_rate, tr_order.misc2_value, " +
                " tr_order.misc3_rate, tr_order.misc3_value, tr_order.round_off, tr_order.tax_amount_total, tr_order.taxable_total, tr_order.conv_rate, tr_order.cur_bill_amount, " +
                " det.id as det_id, det.item_id, i.name as item_name, det.sub_item_id, (select x.name from mst_sub_item x where x.id = det.sub_item_id) as sub_item_name, det.print_description, " +
                " det.unit_id, (select x.name from mst_item_unit x where x.id = det.unit_id) as unit_name, " + POSOrderLeft + " as qty, det.pack_unit_id, " +
                " (select x.name from mst_item_unit x where x.id = det.pack_unit_id) as pack_unit_name, det.pack_qty, det.gpack_unit_id, " +
                " (select x.name from mst_item_unit x where x.id = det.gpack_unit_id) as gpack_unit_name, det.gpack_qty, det.rate, det.mrp, det.amount, det.tax_id, " +
                " (select x.name from mst_tax_code x where x.id = det.tax_id) as tax_name, det.taxable, det.tax_amount, det.tax_rate, det.igst_tax_rate, det.igst_tax_amount, det.cgst_tax_rate, " +
                " det.cgst_tax_amount, det.sgst_tax_rate, det.sgst_tax_amount, det.cess_rate, det.cess_amount as det_cess_amount, det.misc1_rate as det_misc1_rate, " +
                " det.misc1_value as det_misc1_value, det.misc2_rate as det_misc2_rate, det.misc2_value as det_misc2_value, det.misc3_rate as det_misc3_rate, det.misc3_value as det_misc3_value, " +
                " det.other_cess_rate, det.other_cess_amount as det_other_cess_amount, det.remark as det_remark, det.state_cess_rate, det.state_cess_amount as det_state_cess_amount, " +
                " det.effective_rate, det.item_master_udf1, det.item_master_udf2, det.item_master_udf3, det.item_master_udf4, det.item_master_udf5, det.posting_gl_id, " +
                " (select x.name from mst_ledger x where x.id = det.posting_gl_id) as posting_gl_name, det.service_date, det.service_location" + Names("det", "attribute1_id, attribute2_id, " +
                "attribute3_id, attribute4_id, attribute5_id") + ", det.attribute1_id, det.attribute2_id, det.attribute3_id, det.attribute4_id, det.attribute5_id, " +
                " lk.parent_vid, lk.parent_vno, lk.parent_vdate, lk.parent_vtype, lk.parent_detail_id, lk.parent_refno, lk.parent_refdate " +
                " from tr_order inner join tr_order_detail det on det.vid = tr_order.id left outer join mst_item i on i.id = det.item_id " +
                " left outer join mst_pos_customer pc on pc.id = tr_order.pos_party_id " +
                " left outer join tr_linkage lk on lk.id = (select l2.id from tr_linkage l2 where l2.detail_id = det.id and l2.cancel_flag = 0 limit 1) " +
                " where tr_order.enterprise_id = @0 and tr_order.company_id = @1 and tr_order.counter_id = @4 and @5 between @2 and @3 " +
                " and ifnull(tr_order.document_status, 0) not in (" + (int)AbDocumentStatus.Cancelled + ", " + (int)AbDocumentStatus.Close + ") and " + POSOrderLeft + " > 0 " +
                " order by tr_order.vdate, tr_order.vno, det.sr_no"));
            // Advances a POS customer (@2) paid on orders by a tender (@3) by a date (@5), less what
            // sales other than @4 (and not cancelled) took of them.
            string live_sale = " and t.vid not in (select x.id from tr_invoice x where x.company_id = t.company_id and x.document_status = " + (int)AbDocumentStatus.Cancelled + ")";
            // For an order with an advance of 1000 and tenders of 600 from other live sales, used
            // is 600 and balance 400. Sales in @4, the one being saved, and cancelled sales do not
            // count. having drops orders with nothing left.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPOSOrderAdvance, new Query(
                "select o.id, o.vno, o.vdate, o.advance, ifnull((select sum(t.amount) from et_tender t where t.company_id = o.company_id and t.advance_order_id = o.id and t.vid not in (@4)" + live_sale + "), 0) as used, " +
                " o.advance - ifnull((select sum(t.amount) from et_tender t where t.company_id = o.company_id and t.advance_order_id = o.id and t.vid not in (@4)" + live_sale + "), 0) as balance " +
                " from tr_order o where o.enterprise_id = @0 and o.company_id = @1 and o.pos_party_id = @2 and (@3 is null or o.advance_tender_id = @3) and o.vdate <= @5 and o.advance > 0 " +
                " and ifnull(o.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " having balance > 0 order by o.vdate"));
            // Goods a POS customer (@2) returned (the sales' return lines, entered with a negative quantity) by a date (@5), less
            // what sales other than @4 took of them as a tender (@3).
            m_ListGetSubQuery.Add(GetQuerySubType.GetPOSCreditNote, new Query(
                "select i.id, i.vno, i.vdate, sum(abs(d.amount)) as amount, ifnull((select sum(t.amount) from et_tender t where t.company_id = i.company_id and t.credit_note_id = i.id " +
                " and t.vid not in (@4) and (@3 is null or t.tender_id = @3)" + live_sale + "), 0) as used, sum(abs(d.amount)) - ifnull((select sum(t.amount) from et_tender t where t.company_id = i.company_id " +
                " and t.credit_note_id = i.id and t.vid not in (@4) and (@3 is null or t.tender_id = @3)" + live_sale + "), 0) as balance from tr_invoice i inner join tr_invoice_detail d on d.vid = i.id " +
                " and d.sales_return = " + (int)ABPOSSalesReturn.Return + " where i.enterprise_id = @0 and i.company_id = @1 and i.pos_party_id = @2 and i.vdate <= @5 " +
                " and ifnull(i.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " group by i.id, i.vno, i.vdate having balance > 0 order by i.vdate"));
            // What was paid on a POS order (its advance).
            m_ListGetSubQuery.Add(GetQuerySubType.GetOrderPaymentDetail, new Query(
                "select o.id, o.vno, o.advance, o.advance_tender_id, o.cash_bank_id from tr_order o where o.enterprise_id = @0 and o.company_id = @1 and o.id = @2 and o.advance <> 0"));
            // POS sales of a period (@2, @3; @4 the caller's conditions on inv) with lines not
            // packed in full.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPOSInvPendingForDispatch, new Query(
                "select inv.id as vid, inv.vno, inv.vdate, inv.pos_party_id, pc.name as pos_party_name, pc.phone as pos_party_phone, inv.shipping_address, det.id as detail_id, det.item_id, " +
                " i.name as item_name, det.qty, ifnull((select sum(x.qty) from tr_invoice_dispatch x where x.company_id = det.company_id and x.detail_id = det.id), 0) as dispatched_qty, " +
                " det.qty - ifnull((select sum(x.qty) from tr_invoice_dispatch x where x.company_id = det.company_id and x.detail_id = det.id), 0) as pending_qty " +
                " from tr_invoice inv inner join tr_invoice_detail det on det.vid = inv.id left outer join mst_item i on i.id = det.item_id left outer join mst_pos_customer pc on pc.id = inv.pos_party_id " +
                " where inv.enterprise_id = @0 and inv.company_id = @1 and inv.pos_counter_id is not null and inv.vdate between @2 and @3 @4 and ifnull(inv.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and det.qty - ifnull((select sum(x.qty) from tr_invoice_dispatch x where x.company_id = det.company_id and x.detail_id = det.id), 0) > 0 order by inv.vdate, inv.vno, det.sr_no"));
            // Packed batches not yet handed to the courier.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPOSInvPendingForCourier, new Query(
                "select d.batch_no, d.vid, inv.vno, inv.vdate, d.transporter_id, (select x.name from mst_transporter x where x.id = d.transporter_id) as transporter_name, d.lr_no, " +
                " max(d.shipping_name) as shipping_name, max(d.shipping_phone) as shipping_phone, max(d.shipping_city) as shipping_city, max(d.shipping_state) as shipping_state, " +
                " max(d.shipping_address) as shipping_address, sum(d.qty) as qty from tr_invoice_dispatch d left outer join tr_invoice inv on inv.id = d.vid " +
                " where d.enterprise_id = @0 and d.company_id = @1 and ifnull(d.batch_no, '') <> '' and ifnull(d.is_dispatch, 0) = 0 " +
                " group by d.batch_no, d.vid, inv.vno, inv.vdate, d.transporter_id, d.lr_no order by d.batch_no"));
            #endregion

            #region Edit lists and short lists of documents
            // Replace swaps the plain type filter for LinkVtype, so listing Sales also lists
            // SalesInvoice documents, and Purchase its twin. The branch comes in @3 as a fragment.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Invoice, new Query(EditListText("tr_invoice", "i", "i.bill_amount", true, ", i.ref_no, i.ref_date, i.currency_code, i.cur_bill_amount")
                .Replace("i.vtype = @2", LinkVtype("@2", "i"))));
            // branch_as_text makes @3 a branch id. The status condition goes before order by: @7
            // unknown lists every status, any other value only documents of that status, a null
            // status read as 0.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_POSInvoice, new Query(EditListText("tr_invoice", "i", "i.bill_amount", true,
                ", i.counter_id, (select x.counter_no from mst_pos_counter x where x.id = i.counter_id) as counter_name, i.pos_party_id, " +
                " (select x.name from mst_pos_customer x where x.id = i.pos_party_id) as pos_party_name", true).Replace(" order by", " and (@7 = " + (int)AbDocumentStatus.unknown +
                " or ifnull(i.document_status, 0) = @7) order by")));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Delivery, new Query(EditListText("tr_delivery", "d", "d.bill_amount", true, ", d.ref_no, d.ref_date")));
            // Orders show their amount and delivery_date; the branch comes in @3 as a fragment.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Order, new Query(EditListText("tr_order", "o", "o.amount", true, ", o.ref_no, o.ref_date, o.delivery_date")));
            // POS orders take the branch as text and show the advance and POS customer.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_POSOrder, new Query(EditListText("tr_order", "o", "o.amount", true, ", o.counter_id, o.pos_party_id, " +
                " (select x.name from mst_pos_customer x where x.id = o.pos_party_id) as pos_party_name, o.advance, o.delivery_date", true)));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Estimate, new Query(EditListText("tr_estimate", "e", "e.amount", true, ", e.ref_no, e.ref_date")));
            // No party join, so the list has no party columns.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Requisition, new Query(EditListText("tr_requisition", "r", "r.amount", false)));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Jobwork, new Query(EditListText("tr_jobwork", "m", "m.amount")));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_InterBranch, new Query(EditListText("tr_interbranch", "i", "i.amount", true, ", i.to_location_id, " +
                " (select x.name from mst_location x where x.id = i.to_location_id) as to_location_name")));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ProductionFloorMaterial, new Query(EditListText("tr_production_floor_material", "m", "m.amount", false)));
            // A production's amount is its finished cost.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_BOMBasedProduction, new Query(EditListText("tr_bom_production", "p", "p.finish_cost", false, ", p.finish_item_id, " +
                " (select x.name from mst_item x where x.id = p.finish_item_id) as finish_item_name, p.finish_produced_qty")));
            // MaterialHeadColumns has no amount, so the amount is the sum of the lines; the
            // adjustment keeps the party join.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_MaterialAdjustment, new Query(EditListText("tr_material_adjustment", "m",
                "(select sum(x.amount) from tr_material_adjustment_detail x where x.vid = m.id)")));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_MaterialSite, new Query(EditListText("tr_material_site", "m", "(select sum(x.amount) from tr_material_site_detail x where x.vid = m.id)", false)));
            // The same text as EditList_MaterialSite.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_MaterialSiteTransfer, new Query(EditListText("tr_material_site", "m", "(select sum(x.amount) from tr_material_site_detail x where x.vid = m.id)", false)));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ProjectMaterialBOQ, new Query(EditListText("tr_project_boq", "m", "m.amount")));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_InventoryToAsset, new Query(EditListText("tr_inventory_to_asset", "m", "m.cost", false)));
            // No amount column, so the list shows 0.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_AssetToInventory, new Query(EditListText("tr_asset_to_inventory", "m", "0", false)));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_AssetTransfer, new Query(EditListText("tr_asset_transfer", "m", "m.amount")));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ChequeReturn, new Query(EditListText("tr_cheque_return", "c", "c.amount")));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_MarketPlacePayment, new Query(EditListText("tr_market_place_payment", "i", "i.amount")));
            // A party payment's amount is total_lc, shown with its cash/bank ledger and cheque.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Payment, new Query(EditListText("tr_payment", "p", "p.total_lc", true, ", p.cash_bank_id, " +
                " (select x.name from mst_ledger x where x.id = p.cash_bank_id) as cash_bank_name, p.cheque_no")));
            // A cash/bank voucher's amount is the sum of amount_lc over its debit lines.
            string CashBankAmount = "(select sum(x.amount_lc) from tr_cash_bank_detail x where x.vid = p.id and x.debit_credit = " + (int)AbDebitCredit.Debit + ")";
            const string CashBankExtra = ", p.tender_id, (select x.name from mst_tender_type x where x.id = p.tender_id) as tender_name, p.narration, p.ref_no";
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_PaymentVoucher, new Query(EditListText("tr_cash_bank", "p", CashBankAmount, false, CashBankExtra)));
            // The same text as EditList_PaymentVoucher.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ReceiptPaymentVoucher, new Query(EditListText("tr_cash_bank", "p", CashBankAmount, false, CashBankExtra)));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_JournalVoucher, new Query(EditListText("tr_journal", "j", "j.amount", false, ", j.narration, j.sub_type")));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ExpenseJournalVoucher, new Query(EditListText("tr_expense_journal", "j", "j.bill_amount_lc", true, ", j.ref_no, j.ref_date, j.narration")));
            // Tender names from mst_tender_type only, so a tender that is a ledger shows a null
            // name here.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_TransferJournalVoucher, new Query(EditListText("tr_transfer_journal", "j", "j.amount", false, ", j.narration, " +
                " (select x.name from mst_tender_type x where x.id = j.from_tender_id) as from_tender_name, (select x.name from mst_tender_type x where x.id = j.to_tender_id) as to_tender_name")));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_InterBranchFundTransfer, new Query(EditListText("tr_interbranch_fund_transfer", "j", "j.amount")));
            // The reversed input taxes added together as the amount.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_GSTITCReverse, new Query(EditListText("tr_gst_itc_reverse", "j", "j.input_igst + j.input_cgst + j.input_sgst + j.input_cess", false)));
            // No amount: the list shows 0 with the return month, year and GSTIN.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_GSTAdjustmentVoucher, new Query(EditListText("tr_gst_adjustment", "E", "0", false, ", E.month, E.year, E.gstn_no, E.narration")));
            // The amount is the sum of the cheque lines.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_PDC, new Query(EditListText("tr_pdc", "pdc", "(select sum(x.amount) from tr_pdc_detail x where x.vid = pdc.id)", false)));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_MYMAdjustmentEntry, new Query(EditListText("tr_mym_adjustment", "a", "a.amount")));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_POSTenderSettlement, new Query(EditListText("tr_tender_settlement", "t", "t.amount", false)));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_POSPaymentReceipt, new Query(EditListText("tr_pos_payment", "p", "p.amount", true, ", p.pos_party_id, " +
                " (select x.name from mst_pos_customer x where x.id = p.pos_party_id) as pos_party_name, p.rec_pay", true)));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_POSAlterationOrder, new Query(EditListText("tr_pos_alteration_order", "o", "o.charges", false, ", o.pos_party_id, " +
                " (select x.name from mst_pos_customer x where x.id = o.pos_party_id) as pos_party_name, o.item_description, o.qty, o.trial_date", true)));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_POSAlterationDelivery, new Query(EditListText("tr_pos_alteration_delivery", "d", "d.charges", false, ", d.pos_party_id, " +
                " (select x.name from mst_pos_customer x where x.id = d.pos_party_id) as pos_party_name, d.item_description", true)));

            // Invoices, deliveries and orders filter by type @3 and name the party from mst_party.
            m_ListGetSubQuery.Add(GetQuerySubType.fltInvoice, new Query(ShortListText("tr_invoice", "i")));
            m_ListGetSubQuery.Add(GetQuerySubType.fltDelivery, new Query(ShortListText("tr_delivery", "d")));
            m_ListGetSubQuery.Add(GetQuerySubType.fltOrder, new Query(ShortListText("tr_order", "o")));
            // null vtype: estimates of every type.
            m_ListGetSubQuery.Add(GetQuerySubType.fltEstimate, new Query(ShortListText("tr_estimate", "e", null)));
            // POS documents of a POS customer (@3; '' for all).
            m_ListGetSubQuery.Add(GetQuerySubType.fltPOSOrder, new Query(ShortListText("tr_order", "o", null, " and (ifnull(@3, '') = '' or o.pos_party_id = @3) and o.counter_id is not null", "pos_party_id", "mst_pos_customer")));
            // POS alteration orders of a POS customer; no type filter.
            m_ListGetSubQuery.Add(GetQuerySubType.fltPOSAlterationOrder, new Query(ShortListText("tr_pos_alteration_order", "o", null, " and (ifnull(@3, '') = '' or o.pos_party_id = @3)", "pos_party_id", "mst_pos_customer")));
            m_ListGetSubQuery.Add(GetQuerySubType.fltPOSAlterationDelivery, new Query(ShortListText("tr_pos_alteration_delivery", "d", null, " and (ifnull(@3, '') = '' or d.pos_party_id = @3)", "pos_party_id", "mst_pos_customer")));
            #endregion
        }

        static void PopulateSetDocuments()
        {
            PopulateSetStockAndAssets();
            #region Headers of documents (upserted by id) and their lines
            // id is the first column of InvoiceHeadColumns, so the condition's @0 is the
            // document's own id.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtInvoice, new Query(UpsertText("tr_invoice", "id = @0", InvoiceHeadColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtInvoiceDetail, new Query(InsertText("tr_invoice_detail", InvoiceLineColumns)));
            // The lines of an edited document go with the links they made to parent lines (the
            // save makes them again); reversals of a cancellation stay.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtInvoiceDetail, new Query(DeleteByText("tr_invoice_detail") + "; " + DeleteByText("tr_linkage", "vid", " and cancel_flag = 0")));
            // Delivery header, same id = @0 condition.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtDelivery, new Query(UpsertText("tr_delivery", "id = @0", DeliveryHeadColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtDeliveryDetail, new Query(InsertText("tr_delivery_detail", DeliveryLineColumns)));
            // As with invoices, the lines go together with the uncancelled links they made.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtDeliveryDetail, new Query(DeleteByText("tr_delivery_detail") + "; " + DeleteByText("tr_linkage", "vid", " and cancel_flag = 0")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtInvoiceMainItem, new Query(InsertText("tr_invoice_main_item", MainItemColumns)));
            // The invoice's bundle rows, deleted by vid.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtInvoiceMainItem, new Query(DeleteByText("tr_invoice_main_item")));

            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtMaterialAdjustment, new Query(UpsertText("tr_material_adjustment", "id = @0", MaterialAdjustmentColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtMaterialAdjustmentDetail, new Query(InsertText("tr_material_adjustment_detail", MaterialLineColumns + ", warehouse_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtMaterialAdjustmentDetail, new Query(DeleteByText("tr_material_adjustment_detail") + "; " + DeleteByText("tr_linkage", "vid", " and cancel_flag = 0")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtMaterialSite, new Query(UpsertText("tr_material_site", "id = @0", MaterialSiteColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtMaterialSiteDetail, new Query(InsertText("tr_material_site_detail", MaterialLineColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtMaterialSiteDetail, new Query(DeleteByText("tr_material_site_detail") + "; " + DeleteByText("tr_linkage", "vid", " and cancel_flag = 0")));

            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtInventoryToAsset, new Query(UpsertText("tr_inventory_to_asset", "id = @0", InvToAssetColumns, "enterprise_id", "company_id")));
            // After the insert, the row just saved (id @0) gets item_id from its asset_item_id,
            // both statements in one text.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtInventoryToAssetDetail, new Query(InsertText("tr_inventory_to_asset_detail", InvToAssetLineColumns) + "; update tr_inventory_to_asset_detail set item_id = asset_item_id where id = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtAssetToInventory, new Query(UpsertText("tr_asset_to_inventory", "id = @0", AssetToInvColumns, "enterprise_id", "company_id")));
            #endregion

            #region Vouchers
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtJournalVoucher, new Query(UpsertText("tr_journal", "id = @0", JournalColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtJournalVoucherDetail, new Query(InsertText("tr_journal_detail", LedgerLineColumns)));
            // Only the journal's lines, unlike the cash/bank delete, which also takes advances and
            // investments.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtJournalVoucherDetail, new Query(DeleteByText("tr_journal_detail")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtPaymentVoucher, new Query(UpsertText("tr_cash_bank", "id = @0", CashBankColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtPaymentVoucherDetail, new Query(InsertText("tr_cash_bank_detail", LedgerLineColumns)));
            // A receipt or payment voucher's lines with their advances and investments.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtPaymentVoucherDetail, new Query(DeleteByText("tr_cash_bank_detail") + "; " + DeleteByText("et_advance_payment") + "; " +
                DeleteByText("et_investment")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtAdvancePaymentDetail, new Query(InsertText("et_advance_payment", AdvanceColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtInvestmentDetail, new Query(InsertText("et_investment", InvestmentColumns)));
            // Party payment header; its bill rows are removed by DeletePartyPaymentReceiptBillOS.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtPartyPayment, new Query(UpsertText("tr_payment", "id = @0", PartyPaymentColumns, "enterprise_id", "company_id")));
            // The bills a party payment or receipt settled or left on account.
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePartyPaymentReceiptBillOS, new Query(DeleteByText("et_bill_outstanding", "vid", " and cancel_flag = 0")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtTransferJournalVoucher, new Query(UpsertText("tr_transfer_journal", "id = @0", TransferColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtExpenseJournalVoucher, new Query(UpsertText("tr_expense_journal", "id = @0", ExpenseColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtExpenseJournalVoucherDetail, new Query(InsertText("tr_expense_journal_detail", LedgerLineColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtExpenseJournalVoucherDetail, new Query(DeleteByText("tr_expense_journal_detail")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtGSTITCReversalVoucher, new Query(UpsertText("tr_gst_itc_reverse", "id = @0", ItcColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtPDC, new Query(UpsertText("tr_pdc", "id = @0", PdcColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtPDCDetail, new Query(InsertText("tr_pdc_detail", PdcLineColumns)));
            // The voucher's cheque lines, deleted by vid.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtPDCDetail, new Query(DeleteByText("tr_pdc_detail")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtGSTAdjustment, new Query(UpsertText("tr_gst_adjustment", "id = @0", GstAdjColumns, "enterprise_id", "company_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtGSTAdjustmentDetail, new Query(InsertText("tr_gst_adjustment_detail", GstAdjLineColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtGSTAdjustmentDetail, new Query(DeleteByText("tr_gst_adjustment_detail")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTenderDetail, new Query(InsertText("et_tender", TenderColumns)));
            // All tender rows of the document, by vid.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteTenderDetail, new Query(DeleteByText("et_tender")));
            #endregion

            #region Line details
            // No tr_linkage delete stands alone: the line deletes remove a document's uncancelled
            // links together with its lines.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtLinkage, new Query(InsertText("tr_linkage", LinkageColumns)));

            m_ListSetSubQuery.Add(SetQuerySubType.SaveTrBatch, new Query(InsertText("tr_batch", TrBatchColumns)));
            // The line batch rows of the document, by vid.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteTrBatchDetail, new Query(DeleteByText("tr_batch")));
            // One statement with SaveBarcode (an alias): the order the company copy and the barcode opening pass.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtBarcode, new Query(InsertText("et_barcode", BarcodeColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtBarcode, new Query(DeleteByText("et_barcode")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtMultiDetail, new Query(InsertText("tr_multi_detail", MultiColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtMultiDetail, new Query(DeleteByText("tr_multi_detail")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtMultiDetailRange, new Query(InsertText("tr_multi_detail_range", StockRangeColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtMultiDetailRange, new Query(DeleteByText("tr_multi_detail_range")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtDimensionDetail, new Query(InsertText("tr_dimension_detail", DimensionColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtDimensionDetail, new Query(DeleteByText("tr_dimension_detail")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtDocumentExtin, new Query(InsertText("tr_document_extin", ExtinColumns)));
            // Deleted by id, with @2 taken as the row's id.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_DocumentExtin, new Query(DeleteByText("tr_document_extin", "id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtDocumentExtinDetail, new Query(InsertText("tr_document_extin_detail", ExtinDetColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtDocumentExtinDetail, new Query(DeleteByText("tr_document_extin_detail")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtOpticalDetail, new Query(InsertText("tr_optical_detail", OpticalColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtOpticalDetail, new Query(DeleteByText("tr_optical_detail")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtCashewDetail, new Query(InsertText("tr_cashew_detail", CashewColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtCashewDetail, new Query(DeleteByText("tr_cashew_detail")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtJwelleryDetail, new Query(InsertText("tr_jwellery_detail", JwelleryColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtJwelleryDiamondDetail, new Query(InsertText("tr_jwellery_diamond_detail", DiamondColumns)));
            // Jewellery rows and their diamonds go together, both by vid.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtJwelleryDetail, new Query(DeleteByText("tr_jwellery_detail") + "; " + DeleteByText("tr_jwellery_diamond_detail")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtJobberConsumptionDetail, new Query(InsertText("tr_jobber_consumption_detail", JobberColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtJobberConsumptionDetail, new Query(DeleteByText("tr_jobber_consumption_detail")));
            #endregion

            #region Postings
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtStock, new Query(InsertText("et_stock", StockColumns)));
            // Every et_stock row under the document's vid.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtStock, new Query(DeleteByText("et_stock")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtStockMultiDetail, new Query(InsertText("et_stock_multi_detail", StockMdColumns)));
            // The balance of a branch, warehouse and item moves by the quantity given (@7,
            // negative for an issue).
            const string BalanceKey = "company_id = @3 and ifnull(branch_id, '" + NoId + "') = ifnull(@4, '" + NoId + "') and ifnull(warehouse_id, '" + NoId + "') = ifnull(@5, '" + NoId + "') and item_id = @6";
            // The update adds @7 (negative for an issue) to the row BalanceKey finds. ifnull with
            // NoId lets a null branch or warehouse match a null parameter, since null = null is
            // not true in SQL.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtStockBalance, new Query("if not exists (select count(*) from et_stock_balance where " + BalanceKey + ") then " +
                InsertText("et_stock_balance", StockBalColumns) + " else update et_stock_balance set qty = qty + @7, updated_at = @1 where " + BalanceKey));
            // Here @0 is the company, not the enterprise: the text's only parameter, used to clear
            // the company's balances.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtStockBalanceForCompany, new Query("delete from et_stock_balance where company_id = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtBatch, new Query(InsertText("et_batch", BatchColumns)));
            // The same text as SaveEtBarcode.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveStockItem, new Query(InsertText("et_barcode", BarcodeColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtBillOutstanding, new Query(InsertText("et_bill_outstanding", BillColumns)));

            // Only rows that are not reversals; the cancel_flag = 1 rows of a cancellation stay.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtBillOutstanding, new Query(DeleteByText("et_bill_outstanding", "vid", " and cancel_flag = 0")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtTDSPosting, new Query(InsertText("et_tds", TdsColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtTDSPosting, new Query(DeleteByText("et_tds", "vid", " and cancel_flag = 0")));
            // Every ledger posting of a document goes through this insert; cancel_flag tells a
            // posting from its reversal.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTransactionMaster, new Query(InsertText("et_transaction_master", TransactionMasterColumns)));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveLogTransaction, new Query(InsertText("log_transaction", LogTransactionColumns)));
            #endregion


            #region Status of documents
            // The document's table (@0): its status (@1), remark (@2, kept when empty).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateDocumentStatus, new Query(
                "update @0 set document_status = @1, remark = case when ifnull(@2, '') = '' then remark else @2 end, updated_at = @3 where company_id = @4 and id = @5"));
            // A parent line closed without a document made from it: a link of the parent to
            // itself takes the quantity left (enterprise, company, parent line, current type, qty,
            // id, now, parent type, parent vid, vno, vdate).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateForceCloseQty, new Query(
                "insert into tr_linkage (id, updated_at, enterprise_id, company_id, vid, vno, vdate, vtype, detail_id, qty, parent_vid, parent_vno, parent_vdate, " +
                " parent_vtype, parent_detail_id, cancel_flag) values (@5, @6, @0, @1, @8, @9, @10, @3, @2, @4, @8, @11, @12, @7, @2, 0)"));
            // The approval of a document in its table (@5) and in what it posted.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateApprovalStatusInMainTable, new Query(
                "update @5 set approval_status = @4 where enterprise_id = @0 and company_id = @1 and id = @3; " +
                string.Join("; ", new[] { "et_transaction_master", "et_stock", "et_bill_outstanding", "et_batch", "et_tds" }.Select(t =>
                    "update " + t + " set approval_status = @4 where enterprise_id = @0 and company_id = @1 and vid = @3"))));
            // Only the invoice header; the postings keep their approval status, unlike
            // UpdateApprovalStatusInMainTable.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateApprovalStatusInInvoice, new Query(
                "update tr_invoice set approval_status = @4 where enterprise_id = @0 and company_id = @1 and id = @3"));
            #endregion


            #region Opening bills and stock, bills of a party undone
            // Opening bills as entered, grouped under master_id.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtOpeningBillsOutstanding, new Query(InsertText("tr_opening_bills_outstanding", OpeningBillsColumns)));
            // The opening bills of a party at a location (@3, '' for all) and their open rows.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtOpeningBillsOutstanding, new Query(
                "delete from et_bill_outstanding where enterprise_id = @0 and company_id = @1 and party_id = @2 and (ifnull(@3, '') = '' or location_id = @3) " +
                " and vid in (select os.master_id from tr_opening_bills_outstanding os where os.company_id = @1 and os.party_id = @2) " +
                " and bill_id in (select os.bill_id from tr_opening_bills_outstanding os where os.company_id = @1 and os.party_id = @2); " +
                "delete from tr_opening_bills_outstanding where enterprise_id = @0 and company_id = @1 and party_id = @2 and (ifnull(@3, '') = '' or location_id = @3)"));
            // A party's bills as its documents posted them, each open for its whole amount: the rows
            // of documents posted to the party go (from a date: @3), then each document posted to
            // the party opens one bill of its own for what it posted.
            const string PartyDocuments = " and exists (select 1 from et_transaction_master t where t.company_id = et_bill_outstanding.company_id " +
                " and t.vid = et_bill_outstanding.vid and t.party_id = @2)";
            // The exists test ties each row to its document's postings. A row goes only if its vid
            // has a ledger posting to the same party, so rows of documents without one stay.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteAllOutstanding, new Query(
                "delete from et_bill_outstanding where enterprise_id = @0 and company_id = @1 and party_id = @2" + PartyDocuments));
            // Only rows dated @3 or later, under the same test.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteAllOutstandingAfterPeriod, new Query(
                "delete from et_bill_outstanding where enterprise_id = @0 and company_id = @1 and party_id = @2 and vdate >= @3" + PartyDocuments));
            // The select fills BillColumns in order: a new uuid() and now(), a null detail_id, and
            // the document as both vid and bill_id, its highest vno and vdate as bill number and
            // date. Cash discount, type and fluctuation are 0. Debit less credit picks the side:
            // debits 1000 and credits 400 give debit_credit 0 and amount 600; credits ahead give 1
            // and the absolute value.
            const string OpenFromPostings = "insert into et_bill_outstanding (" + BillColumns + ") select uuid(), now(), t.enterprise_id, t.company_id, t.vid, null, max(t.vno), max(t.vdate), " +
                " max(t.vtype), max(t.branch_id), t.party_id, max(t.sub_party_id), t.vid, max(t.vno), max(t.vdate), " +
                " case when sum(case when t.debit_credit = 0 then t.amount else -t.amount end) >= 0 then 0 else 1 end, " +
                " abs(sum(case when t.debit_credit = 0 then t.amount else -t.amount end)), max(t.currency_code), max(t.conv_rate), " +
                " abs(sum(case when t.debit_credit = 0 then t.cur_amount else -t.cur_amount end)), 0, 0, 0, 'Unadjusted', max(t.approval_status), 0, max(t.salesman_id), max(t.vdate) " +
                " from et_transaction_master t where t.enterprise_id = @0 and t.company_id = @1 and t.party_id = @2 ";
            // having skips documents whose postings to the party net to zero, so they open no
            // bill.
            m_ListSetSubQuery.Add(SetQuerySubType.TransferTransactionInOutstanding, new Query(OpenFromPostings +
                " group by t.enterprise_id, t.company_id, t.vid, t.party_id having sum(case when t.debit_credit = 0 then t.amount else -t.amount end) <> 0"));
            // Only postings dated @3 or later, grouped the same way.
            m_ListSetSubQuery.Add(SetQuerySubType.TransferTransactionInOutstandingForPeriod, new Query(OpenFromPostings + " and t.vdate >= @3 " +
                " group by t.enterprise_id, t.company_id, t.vid, t.party_id having sum(case when t.debit_credit = 0 then t.amount else -t.amount end) <> 0"));
            // The settlements of the bills or payments chosen (@3: vid or bill_id) become open
            // amounts of the documents that made them.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAdhocAdjustmentSelectedBill, new Query(
                "update et_bill_outstanding set bill_id = vid, bill_no = vno, bill_date = vdate, type = " + (int)AbBillOutstandingType.BillOutstanding + ", remark = 'Unadjusted' " +
                " where enterprise_id = @0 and company_id = @1 and party_id = @2 and vid <> bill_id and cancel_flag = 0 @3"));
            // The adhoc adjustments of a party (@3: of a day).
            m_ListSetSubQuery.Add(SetQuerySubType.UndoAdhoc, new Query(
                "delete from et_bill_outstanding where enterprise_id = @0 and company_id = @1 and party_id = @2 and vtype = " + (int)AbMenuMaster.AdhocAdjustment + " @3"));
            // Opening stock (@2: the caller's conditions on the rows) and its ledger entries.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtOpeningStock, new Query(
                "delete from et_stock_multi_detail where stock_id in (select id from et_stock where enterprise_id = @0 and company_id = @1 and vtype = " + (int)AbMenuMaster.OpeningStock + " @2); " +
                "delete from et_batch where enterprise_id = @0 and company_id = @1 and vtype = " + (int)AbMenuMaster.OpeningStock + " @2; " +
                "delete from et_stock where enterprise_id = @0 and company_id = @1 and vtype = " + (int)AbMenuMaster.OpeningStock + " @2"));
            // The ledger rows of the opening stock, under the same @2 conditions as
            // DeleteEtOpeningStock.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteFinancialOfOpeningStock, new Query(
                "delete from et_transaction_master where enterprise_id = @0 and company_id = @1 and vtype = " + (int)AbMenuMaster.OpeningStock + " @2"));
            // Opening ledger balances (@2: of a branch).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtOpeningFinancial, new Query(
                "delete from et_transaction_master where enterprise_id = @0 and company_id = @1 and vtype = " + (int)AbMenuMaster.LedgerOpening + " @2"));
            // The same text as DeleteEtOpeningFinancial.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtOpeningFinancial_OnDeleteAPI, new Query(
                "delete from et_transaction_master where enterprise_id = @0 and company_id = @1 and vtype = " + (int)AbMenuMaster.LedgerOpening + " @2"));
            // The stock and barcodes of an opening (@2: its type, @3 the caller's conditions).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteStockItems, new Query("delete from et_stock where enterprise_id = @0 and company_id = @1 and vtype = @2 @3; " +
                "delete from et_barcode where enterprise_id = @0 and company_id = @1 and vtype = @2 @3"));
            #endregion


            #region E-invoices and e-way bills
            // The portal's answer for a document (its latest answer kept), on the document too: a new IRN
            // (a new acknowledgement) starts uncancelled, the IRN fetched again (GSPUpdateEInvoiceInfo) keeps its cancel.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateEInvoiceInfo, new Query(
                "delete from tr_invoice_gsp_response where company_id = @3 and bill_id = @4; " +
                InsertText("tr_invoice_gsp_response", "id, updated_at, enterprise_id, company_id, bill_id, AckNo, AckDt, Irn, SignedInvoice, SignedQRCode, cancel_rsn, cancel_dt") + "; " +
                "update tr_invoice set einv_cancel_date = case when einv_ack_no = @5 then einv_cancel_date end, einv_cancel_reason = case when einv_ack_no = @5 then einv_cancel_reason end, " +
                "einv_ack_no = @5, einv_ack_date = @6, einv_irn = @7, einv_qrcode = @9 where company_id = @3 and id = @4"));
            // Both statements match by id alone. Since UpdateEInvoiceInfo leaves one response row
            // per bill, the cancellation lands on that row and on the invoice.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateEInvoiceCancelBillInfo, new Query(
                "update tr_invoice_gsp_response set cancel_rsn = @1, cancel_dt = @2 where bill_id = @0; " +
                "update tr_invoice set einv_cancel_reason = @1, einv_cancel_date = @2 where id = @0"));
            // An e-way bill of an invoice or a delivery.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateEWayBillInfo, new Query(string.Join("; ", new[] { "tr_invoice", "tr_delivery" }.Select(t =>
                "update " + t + " set eway_bill_no = @3, eway_bill_date = @4, eway_valid_upto = @5, eway_cancel_date = null where enterprise_id = @0 and company_id = @1 and id = @2"))));
            // Sets only the cancel date, in whichever of the two tables holds id @2.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateEWayCancelBillInfo, new Query(string.Join("; ", new[] { "tr_invoice", "tr_delivery" }.Select(t =>
                "update " + t + " set eway_cancel_date = @3 where enterprise_id = @0 and company_id = @1 and id = @2"))));
            #endregion


            #region POS orders and sales
            // Matched by id alone, with no enterprise or company condition.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdatePOSOrderStatus, new Query("update tr_order set order_status = @1, status_remark = @2 where id = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.ManagePOSOrderStatus, new Query(
                "update tr_order set order_status = @1, delivery_team_id = @2, courier_company_id = @3, docket_no = @4 where id = @0"));
            // The status history and the receiver are kept for an order only (@4, @5 the order).
            m_ListSetSubQuery.Add(SetQuerySubType.SavePOSOrderStatus, new Query(InsertText("log_pos_order_status", "id, updated_at, enterprise_id, company_id, order_id, status, remark")
                .Replace(") values (", ") select ").TrimEnd(')') + " from tr_order where id = @4"));
            // The delete keeps one receiving row per order. Replace turns InsertText's values list
            // into a select from tr_order, and TrimEnd(')') removes the parenthesis that closed
            // it, so nothing is inserted when @5 names no order.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateOrderReceivingDetail, new Query(
                "delete from tr_order_receiving where company_id = @3 and vid = @5; " + InsertText("tr_order_receiving",
                "id, updated_at, enterprise_id, company_id, vtype, vid, received_by, receiver_mobile, receiver_id, receiver_signature")
                .Replace(") values (", ") select ").TrimEnd(')') + " from tr_order where id = @5"));
            // The order's advance settled, and its pieces picked back, when it is delivered.
            m_ListSetSubQuery.Add(SetQuerySubType.SavePOSOrderCancellationPayment, new Query(
                "insert into et_order_cancellation_payment (id, updated_at, enterprise_id, company_id, order_id, remark, amount) " +
                " select @0, @1, @2, @3, @4, @5, o.advance from tr_order o where o.id = @4"));
            // A pick-back row of the cancelled order, inserted as given.
            m_ListSetSubQuery.Add(SetQuerySubType.SavePOSOrderCancellationPickBack, new Query(InsertText("et_order_cancellation_pickback", "id, updated_at, enterprise_id, company_id, order_id, remark")));
            // A line packed (and its batch for the courier), once per line and batch; a dispatch
            // without a batch adds a row to the line's dispatched quantity.
            const string DispatchColumns = "id, updated_at, enterprise_id, company_id, detail_id, vtype, vid, item_id, qty, dispatch_status, lr_no, transporter_id, batch_prefix, batch_num, " +
                "batch_no, is_dispatch, shipping_name, shipping_phone, shipping_city, shipping_state, shipping_address, dispatch_date, remark, user_name";
            // @14 is batch_no's place in DispatchColumns (id is @0, batch_num @13). The condition
            // needs it non-empty, so rows match by company, line and batch.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdatePOSDispatch, new Query(UpsertText("tr_invoice_dispatch", "company_id = @3 and detail_id = @4 and ifnull(@14, '') <> '' and batch_no = @14",
                DispatchColumns, "enterprise_id", "company_id", "detail_id", "batch_no")));
            // Every dispatch row of the document, by vid.
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePOSDispatch, new Query(DeleteByText("tr_invoice_dispatch")));
            // Marks every row of batch @2 as handed over; GetPOSInvPendingForCourier lists only
            // rows with is_dispatch 0.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdatePOSCourierDispatchStatus, new Query(
                "update tr_invoice_dispatch set is_dispatch = 1, dispatch_date = @3 where enterprise_id = @0 and company_id = @1 and batch_no = @2"));
            #endregion

            #region Deletes of documents
            // Everything a document posted and every row of it: its header by id, its lines and
            // postings by vid, in whichever document table it is kept.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_TransactionTable, new Query(string.Join("; ",
                DocumentPostingTables.Select(t => DeleteByText(t))
                .Concat(DocumentTables.Where(t => t[1] != null).Select(t => DeleteByText(t[1])))
                .Concat(DocumentTables.Select(t => DeleteByText(t[0], "id"))))));
            // Only the order's lines and header; its postings and links are untouched, unlike
            // Delete_TransactionTable.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_Order, new Query(DeleteByText("tr_order_detail") + "; " + DeleteByText("tr_order", "id")));
            // Only the delivery's lines and header, lines first.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_Delivery, new Query(DeleteByText("tr_delivery_detail") + "; " + DeleteByText("tr_delivery", "id")));
            #endregion
        }
    }
}
