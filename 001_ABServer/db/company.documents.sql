-- Documents: invoices, deliveries, orders and the other transactions, their lines and line details, the
-- stock, bill, TDS and tender postings. Loaded after company.sql (et_transaction_master is there).

-- Invoices of every kind (SaveEtInvoice; a POS sale keeps its record fields here too: the counter and POS customer are read as pos_counter_id and pos_customer_id).
-- No amount column: the invoice exports (FABExportService) read each line's amount after i.*, which a column of that name here would stand before.
CREATE TABLE tr_invoice (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), warehouse_id char(36),
  vtype int DEFAULT 0, category_id char(36), party_id char(36), party_email varchar(100), salesman_id char(36), prefix varchar(100), num int DEFAULT 0,
  suffix varchar(100), vno varchar(100), vdate datetime, ref_no varchar(100), ref_date datetime, agent_id char(36), billing_address varchar(250),
  party_gst_no varchar(100), party_contact_person varchar(100), shipping_address varchar(250), remark varchar(250), destination varchar(100),
  shipping_mode int DEFAULT 0, shipping_company_id char(36), shipping_tracking_no varchar(100), shipping_date datetime,
  shipping_charges decimal(20,6) DEFAULT 0, vehicle_no varchar(100), shipping_charge_type int DEFAULT 0, document_through varchar(100),
  port_of_landing varchar(100), port_of_discharge varchar(100), no_of_packet int DEFAULT 0, weight decimal(20,6) DEFAULT 0, udf1 varchar(100),
  udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), approval_status int DEFAULT 0, custom_duty decimal(20,6) DEFAULT 0,
  cha decimal(20,6) DEFAULT 0, freight decimal(20,6) DEFAULT 0, other_expense decimal(20,6) DEFAULT 0, place_of_supply_id char(36),
  gst_type int DEFAULT 0, tax_style int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0, bill_value decimal(20,6) DEFAULT 0,
  item_misc1_total decimal(20,6) DEFAULT 0, item_misc2_total decimal(20,6) DEFAULT 0, item_misc3_total decimal(20,6) DEFAULT 0,
  taxable_total decimal(20,6) DEFAULT 0, tax_amount_total decimal(20,6) DEFAULT 0, misc1_rate decimal(20,6) DEFAULT 0,
  misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0, misc3_rate decimal(20,6) DEFAULT 0,
  misc3_value decimal(20,6) DEFAULT 0, round_off decimal(20,6) DEFAULT 0, bill_amount decimal(20,6) DEFAULT 0, cur_bill_amount decimal(20,6) DEFAULT 0,
  cess_amount_total decimal(20,6) DEFAULT 0, distance decimal(20,6) DEFAULT 0, eway_bill_no varchar(100), eway_bill_date datetime,
  eway_valid_upto datetime, state_cess_amount_total decimal(20,6) DEFAULT 0, port_address varchar(250), port_id char(36), shipping_address_id char(36),
  eway_cancel_date datetime, ledger_attribute1_id char(36), ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36),
  ledger_attribute5_id char(36), due_date datetime, payment_term_id char(36), cash_bank_gl_id char(36), jobcard_id char(36), process_id char(36),
  type int DEFAULT 0, payment_stage int DEFAULT 0, rcm_applicable tinyint(1) DEFAULT 0, reason_for_issue_note int DEFAULT 0, ref_vno varchar(100),
  ag_bill_no varchar(100), ag_bill_date datetime, pick_pack_id char(36), tds_gl_id char(36), tds_section_id char(36), tds_rate decimal(20,6) DEFAULT 0,
  tds_gross_amount decimal(20,6) DEFAULT 0, tds_amount decimal(20,6) DEFAULT 0, gst_tds_taxable decimal(20,6) DEFAULT 0,
  gst_tds_tax_rate decimal(20,6) DEFAULT 0, gst_tds_tax_amount decimal(20,6) DEFAULT 0, tally_id varchar(50),
  item_PromoDiscount_total decimal(20,6) DEFAULT 0, less_adv_claimed_amt decimal(20,6) DEFAULT 0, less_ret1_claimed_amt decimal(20,6) DEFAULT 0,
  less_ret2_claimed_amt decimal(20,6) DEFAULT 0, less_ret3_claimed_amt decimal(20,6) DEFAULT 0, other_cess_amount_total decimal(20,6) DEFAULT 0,
  bill_of_entry_date datetime, bill_of_entry_no varchar(100), buyer_gst_in varchar(100), custom_expense decimal(20,6) DEFAULT 0, einv_ack_date datetime,
  einv_ack_no varchar(100), einv_cancel_date datetime, einv_cancel_reason varchar(250), einv_irn varchar(100), einv_qrcode text,
  insurance decimal(20,6) DEFAULT 0, loading decimal(20,6) DEFAULT 0, pur_bank_charges decimal(20,6) DEFAULT 0,
  pur_documentation decimal(20,6) DEFAULT 0, pur_handling decimal(20,6) DEFAULT 0, shipping_company_address varchar(250), document_status int DEFAULT 0,
  counter_id char(36), coupon varchar(100), delivery_type int DEFAULT 0, pos_party_id char(36), pos_party_gst_no varchar(100),
  user_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, invoice_number varchar(50),
  cbms_flag int DEFAULT 0, to_location_id char(36), to_party_id char(36), to_warehouse_id char(36), bill_id char(36),
  cess_amount decimal(20,6) DEFAULT 0, e_comm_party_gst varchar(20), gsp_id char(36), item_description varchar(250),
  item_promo_total decimal(20,6) DEFAULT 0, port_state_id char(36), state_cess_amount decimal(20,6) DEFAULT 0,
  `pos_counter_id` char(36) AS (counter_id) VIRTUAL, `pos_customer_id` char(36) AS (pos_party_id) VIRTUAL, KEY ix_tr_invoice_0 (company_id, vdate),
  KEY ix_tr_invoice_1 (party_id), KEY ix_tr_invoice_2 (vno)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of an invoice (SaveEtInvoiceDetail; the line number is read as sequence).
CREATE TABLE tr_invoice_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), branch_id char(36),
  vtype int DEFAULT 0, sr_no int DEFAULT 0, item_id char(36), sub_item_id char(36), print_description varchar(600), unit_id char(36),
  qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), pack_qty decimal(20,6) DEFAULT 0, attribute1_id char(36), attribute2_id char(36),
  attribute3_id char(36), attribute4_id char(36), attribute5_id char(36), service_date datetime, service_location varchar(100), remark varchar(250),
  gross decimal(20,6) DEFAULT 0, tare decimal(20,6) DEFAULT 0, item_master_udf1 varchar(100), item_master_udf2 varchar(100),
  item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100), rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, tax_id char(36), taxable decimal(20,6) DEFAULT 0, tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, effective_rate decimal(20,6) DEFAULT 0,
  doc_misc1_value decimal(20,6) DEFAULT 0, doc_misc2_value decimal(20,6) DEFAULT 0, doc_misc3_value decimal(20,6) DEFAULT 0,
  cgst_tax_rate decimal(20,6) DEFAULT 0, cgst_tax_amount decimal(20,6) DEFAULT 0, sgst_tax_rate decimal(20,6) DEFAULT 0,
  sgst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, igst_tax_amount decimal(20,6) DEFAULT 0,
  cess_rate decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, free_qty decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  state_cess_amount decimal(20,6) DEFAULT 0, barcode varchar(100), sales_rate decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, einvoice_description varchar(250),
  warehouse_id char(36), dealer_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, bundle_parent_id char(36), posting_gl_id char(36),
  salesman_id char(36), promo_discount_qty decimal(20,6) DEFAULT 0, promo_discount_value decimal(20,6) DEFAULT 0, advance decimal(20,6) DEFAULT 0,
  other_cess_rate decimal(20,6) DEFAULT 0, other_cess_amount decimal(20,6) DEFAULT 0, line_level_barcode varchar(100), sales_return int DEFAULT 0,
  bundle_qty decimal(20,6) DEFAULT 0, cgst_ledger_id char(36), dealer_markup_per decimal(20,6) DEFAULT 0, igst_ledger_id char(36),
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, project_id char(36), project_activity_id char(36), rev_cgst_ledger_id char(36),
  rev_cgst_tax_amount decimal(20,6) DEFAULT 0, rev_igst_ledger_id char(36), rev_igst_tax_amount decimal(20,6) DEFAULT 0, rev_sgst_ledger_id char(36),
  rev_sgst_tax_amount decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, sgst_ledger_id char(36), site_id char(36),
  wholesale_markup_per decimal(20,6) DEFAULT 0, work_order_id char(36), promo_discount_rate decimal(20,6) DEFAULT 0, warranty_month varchar(100),
  sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL, KEY ix_tr_invoice_detail_0 (company_id, vid), KEY ix_tr_invoice_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Delivery challans (SaveEtDelivery).
CREATE TABLE tr_delivery (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), warehouse_id char(36),
  vtype int DEFAULT 0, category_id char(36), party_id char(36), party_email varchar(100), salesman_id char(36), prefix varchar(100), num int DEFAULT 0,
  suffix varchar(100), vno varchar(100), vdate datetime, ref_no varchar(100), ref_date datetime, agent_id char(36), billing_address varchar(250),
  party_gst_no varchar(100), party_contact_person varchar(100), shipping_address varchar(250), remark varchar(250), destination varchar(100),
  shipping_mode int DEFAULT 0, shipping_company_id char(36), shipping_tracking_no varchar(100), shipping_date datetime,
  shipping_charges decimal(20,6) DEFAULT 0, vehicle_no varchar(100), shipping_charge_type int DEFAULT 0, document_through varchar(100),
  port_of_landing varchar(100), port_of_discharge varchar(100), no_of_packet int DEFAULT 0, weight decimal(20,6) DEFAULT 0, udf1 varchar(100),
  udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), approval_status int DEFAULT 0, custom_duty decimal(20,6) DEFAULT 0,
  cha decimal(20,6) DEFAULT 0, freight decimal(20,6) DEFAULT 0, other_expense decimal(20,6) DEFAULT 0, place_of_supply_id char(36),
  gst_type int DEFAULT 0, tax_style int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0, bill_value decimal(20,6) DEFAULT 0,
  item_misc1_total decimal(20,6) DEFAULT 0, item_misc2_total decimal(20,6) DEFAULT 0, item_misc3_total decimal(20,6) DEFAULT 0,
  taxable_total decimal(20,6) DEFAULT 0, tax_amount_total decimal(20,6) DEFAULT 0, misc1_rate decimal(20,6) DEFAULT 0,
  misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0, misc3_rate decimal(20,6) DEFAULT 0,
  misc3_value decimal(20,6) DEFAULT 0, round_off decimal(20,6) DEFAULT 0, bill_amount decimal(20,6) DEFAULT 0, cur_bill_amount decimal(20,6) DEFAULT 0,
  cess_amount_total decimal(20,6) DEFAULT 0, distance decimal(20,6) DEFAULT 0, eway_bill_no varchar(100), eway_bill_date datetime,
  eway_valid_upto datetime, state_cess_amount_total decimal(20,6) DEFAULT 0, port_address varchar(250), port_id char(36), shipping_address_id char(36),
  eway_cancel_date datetime, ledger_attribute1_id char(36), ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36),
  ledger_attribute5_id char(36), tally_id varchar(50), document_status int DEFAULT 0, cancel_flag int DEFAULT 0, sync_state int DEFAULT 0,
  KEY ix_tr_delivery_0 (company_id, vdate), KEY ix_tr_delivery_1 (party_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of a delivery challan (SaveEtDeliveryDetail).
CREATE TABLE tr_delivery_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), branch_id char(36),
  vtype int DEFAULT 0, sr_no int DEFAULT 0, item_id char(36), sub_item_id char(36), print_description varchar(600), unit_id char(36),
  qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), pack_qty decimal(20,6) DEFAULT 0, attribute1_id char(36), attribute2_id char(36),
  attribute3_id char(36), attribute4_id char(36), attribute5_id char(36), service_date datetime, service_location varchar(100), remark varchar(250),
  gross decimal(20,6) DEFAULT 0, tare decimal(20,6) DEFAULT 0, item_master_udf1 varchar(100), item_master_udf2 varchar(100),
  item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100), rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, tax_id char(36), taxable decimal(20,6) DEFAULT 0, tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, effective_rate decimal(20,6) DEFAULT 0,
  doc_misc1_value decimal(20,6) DEFAULT 0, doc_misc2_value decimal(20,6) DEFAULT 0, doc_misc3_value decimal(20,6) DEFAULT 0,
  cgst_tax_rate decimal(20,6) DEFAULT 0, cgst_tax_amount decimal(20,6) DEFAULT 0, sgst_tax_rate decimal(20,6) DEFAULT 0,
  sgst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, igst_tax_amount decimal(20,6) DEFAULT 0,
  cess_rate decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, free_qty decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  state_cess_amount decimal(20,6) DEFAULT 0, barcode varchar(100), sales_rate decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, einvoice_description varchar(250),
  warehouse_id char(36), dealer_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, bundle_parent_id char(36), salesman_id char(36),
  sync_state int DEFAULT 0, line_level_barcode varchar(100), `sequence` int AS (sr_no) VIRTUAL, KEY ix_tr_delivery_detail_0 (company_id, vid),
  KEY ix_tr_delivery_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Sales and purchase orders, POS orders (kept field by field).
CREATE TABLE tr_order (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, bill_amount decimal(20,6) DEFAULT 0,
  bill_value decimal(20,6) DEFAULT 0, cess_amount_total decimal(20,6) DEFAULT 0, item_misc1_total decimal(20,6) DEFAULT 0,
  item_misc2_total decimal(20,6) DEFAULT 0, item_misc3_total decimal(20,6) DEFAULT 0, item_PromoDiscount_total decimal(20,6) DEFAULT 0,
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, less_ret1_claimed_amt decimal(20,6) DEFAULT 0, less_ret2_claimed_amt decimal(20,6) DEFAULT 0,
  less_ret3_claimed_amt decimal(20,6) DEFAULT 0, misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0,
  misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0, misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0,
  other_cess_amount_total decimal(20,6) DEFAULT 0, round_off decimal(20,6) DEFAULT 0, state_cess_amount_total decimal(20,6) DEFAULT 0,
  tax_amount_total decimal(20,6) DEFAULT 0, taxable_total decimal(20,6) DEFAULT 0, bill_of_entry_date datetime, bill_of_entry_no varchar(100),
  buyer_gst_in varchar(100), cha decimal(20,6) DEFAULT 0, custom_duty decimal(20,6) DEFAULT 0, custom_expense decimal(20,6) DEFAULT 0,
  destination varchar(100), distance decimal(20,6) DEFAULT 0, document_through varchar(100), einv_ack_date datetime, einv_ack_no varchar(100),
  einv_cancel_date datetime, einv_cancel_reason varchar(250), einv_irn varchar(100), einv_qrcode text, eway_bill_date datetime,
  eway_bill_no varchar(100), eway_cancel_date datetime, eway_valid_upto datetime, freight decimal(20,6) DEFAULT 0, insurance decimal(20,6) DEFAULT 0,
  loading decimal(20,6) DEFAULT 0, no_of_packet int DEFAULT 0, other_expense decimal(20,6) DEFAULT 0, place_of_supply_id char(36), port_id char(36),
  port_address varchar(250), port_of_discharge varchar(100), port_of_landing varchar(100), pur_bank_charges decimal(20,6) DEFAULT 0,
  pur_documentation decimal(20,6) DEFAULT 0, pur_handling decimal(20,6) DEFAULT 0, shipping_charge_type int DEFAULT 0,
  shipping_charges decimal(20,6) DEFAULT 0, shipping_company_id char(36), shipping_company_address varchar(250), shipping_date datetime,
  shipping_mode int DEFAULT 0, shipping_tracking_no varchar(100), vehicle_no varchar(100), weight decimal(20,6) DEFAULT 0,
  advance_amount decimal(20,6) DEFAULT 0, advance_gl_id char(36), agent_id char(36), billing_address varchar(250), category_id char(36),
  delivery_date datetime, gst_type int DEFAULT 0, location_state_id char(36), party_id char(36), party_contact_person varchar(100),
  party_email varchar(100), party_gst_no varchar(100), party_state_id char(36), payment_stage_id char(36), payment_term_id char(36),
  progress_milestone_id char(36), project_id char(36), ref_date datetime, ref_no varchar(100), salesman_id char(36), shipping_address varchar(250),
  shipping_address_master_id char(36), tax_style int DEFAULT 0, advance decimal(20,6) DEFAULT 0, advance_tender_id char(36), cash_bank_id char(36),
  cheque_no varchar(100), counter_id char(36), coupon varchar(100), delivery_option int DEFAULT 0, latitude varchar(50), longitude varchar(50),
  misc_info_balance decimal(20,6) DEFAULT 0, misc_info_bill_qty decimal(20,6) DEFAULT 0, misc_info_pos_party_city varchar(200),
  misc_info_pos_party_phone varchar(200), misc_info_pos_party_state varchar(200), payment_mode int DEFAULT 0, pos_party_id char(36),
  warehouse_id char(36), tds_section_id char(36), order_status int DEFAULT 0, status_remark varchar(250), delivery_team_id char(36),
  courier_company_id char(36), docket_no decimal(20,6) DEFAULT 0, cash_bank_gl_id char(36), order_id char(36), shipping_address_id char(36),
  KEY ix_tr_order_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_order.
CREATE TABLE tr_order_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, branch_id char(36), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36), attribute4_id char(36),
  attribute5_id char(36), gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0,
  effective_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, advance_amount decimal(20,6) DEFAULT 0, barcode varchar(100),
  bundle_parent_id char(36), bundle_qty decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, cess_rate decimal(20,6) DEFAULT 0,
  cgst_ledger_id char(36), cgst_tax_amount decimal(20,6) DEFAULT 0, cgst_tax_rate decimal(20,6) DEFAULT 0, dealer_markup_per decimal(20,6) DEFAULT 0,
  dealer_rate decimal(20,6) DEFAULT 0, document_misc1_value decimal(20,6) DEFAULT 0, document_misc2_value decimal(20,6) DEFAULT 0,
  document_misc3_value decimal(20,6) DEFAULT 0, einvoice_description varchar(250), free_qty decimal(20,6) DEFAULT 0,
  grand_pack_qty decimal(20,6) DEFAULT 0, grand_pack_unit_id char(36), gross decimal(20,6) DEFAULT 0, igst_ledger_id char(36),
  igst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, item_id char(36), item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100),
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, line_level_barcode varchar(100), markup_percentage decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0, other_cess_amount decimal(20,6) DEFAULT 0,
  other_cess_rate decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), posting_gl_id char(36),
  print_description varchar(600), project_id char(36), project_activity_id char(36), promo_discount_qty decimal(20,6) DEFAULT 0,
  promo_discount_value decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0, remark varchar(250), rev_cgst_ledger_id char(36),
  rev_cgst_tax_amount decimal(20,6) DEFAULT 0, rev_igst_ledger_id char(36), rev_igst_tax_amount decimal(20,6) DEFAULT 0, rev_sgst_ledger_id char(36),
  rev_sgst_tax_amount decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, sales_return int DEFAULT 0,
  salesman_id char(36), service_date datetime, service_location varchar(100), sgst_ledger_id char(36), sgst_tax_amount decimal(20,6) DEFAULT 0,
  sgst_tax_rate decimal(20,6) DEFAULT 0, site_id char(36), state_cess_amount decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  sub_item_id char(36), tare decimal(20,6) DEFAULT 0, tax_id char(36), tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  taxable decimal(20,6) DEFAULT 0, unit_id char(36), warehouse_id char(36), wholesale_markup_per decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, work_order_id char(36), sync_state int DEFAULT 0, delivery_date datetime, detail_id char(36),
  doc_rate decimal(20,6) DEFAULT 0, party_id char(36), vdate datetime, vno varchar(100), `sequence` int AS (sr_no) VIRTUAL,
  KEY ix_tr_order_detail_0 (company_id, vid), KEY ix_tr_order_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Estimates and quotations.
CREATE TABLE tr_estimate (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, bill_amount decimal(20,6) DEFAULT 0,
  bill_value decimal(20,6) DEFAULT 0, cess_amount_total decimal(20,6) DEFAULT 0, item_misc1_total decimal(20,6) DEFAULT 0,
  item_misc2_total decimal(20,6) DEFAULT 0, item_misc3_total decimal(20,6) DEFAULT 0, item_PromoDiscount_total decimal(20,6) DEFAULT 0,
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, less_ret1_claimed_amt decimal(20,6) DEFAULT 0, less_ret2_claimed_amt decimal(20,6) DEFAULT 0,
  less_ret3_claimed_amt decimal(20,6) DEFAULT 0, misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0,
  misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0, misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0,
  other_cess_amount_total decimal(20,6) DEFAULT 0, round_off decimal(20,6) DEFAULT 0, state_cess_amount_total decimal(20,6) DEFAULT 0,
  tax_amount_total decimal(20,6) DEFAULT 0, taxable_total decimal(20,6) DEFAULT 0, bill_of_entry_date datetime, bill_of_entry_no varchar(100),
  buyer_gst_in varchar(100), cha decimal(20,6) DEFAULT 0, custom_duty decimal(20,6) DEFAULT 0, custom_expense decimal(20,6) DEFAULT 0,
  destination varchar(100), distance decimal(20,6) DEFAULT 0, document_through varchar(100), einv_ack_date datetime, einv_ack_no varchar(100),
  einv_cancel_date datetime, einv_cancel_reason varchar(250), einv_irn varchar(100), einv_qrcode text, eway_bill_date datetime,
  eway_bill_no varchar(100), eway_cancel_date datetime, eway_valid_upto datetime, freight decimal(20,6) DEFAULT 0, insurance decimal(20,6) DEFAULT 0,
  loading decimal(20,6) DEFAULT 0, no_of_packet int DEFAULT 0, other_expense decimal(20,6) DEFAULT 0, place_of_supply_id char(36), port_id char(36),
  port_address varchar(250), port_of_discharge varchar(100), port_of_landing varchar(100), pur_bank_charges decimal(20,6) DEFAULT 0,
  pur_documentation decimal(20,6) DEFAULT 0, pur_handling decimal(20,6) DEFAULT 0, shipping_charge_type int DEFAULT 0,
  shipping_charges decimal(20,6) DEFAULT 0, shipping_company_id char(36), shipping_company_address varchar(250), shipping_date datetime,
  shipping_mode int DEFAULT 0, shipping_tracking_no varchar(100), vehicle_no varchar(100), weight decimal(20,6) DEFAULT 0, agent_id char(36),
  billing_address varchar(250), category_id char(36), gst_type int DEFAULT 0, location_state_id char(36), party_id char(36),
  party_contact_person varchar(100), party_email varchar(100), party_gst_no varchar(100), party_state_id char(36), payment_link int DEFAULT 0,
  payment_term_id char(36), project_id char(36), ref_date datetime, ref_no varchar(100), salesman_id char(36), shipping_address varchar(250),
  shipping_address_master_id char(36), tax_style int DEFAULT 0, warehouse_id char(36), tds_section_id char(36), shipping_address_id char(36),
  KEY ix_tr_estimate_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_estimate.
CREATE TABLE tr_estimate_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, branch_id char(36), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36), attribute4_id char(36),
  attribute5_id char(36), gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0,
  effective_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, advance_amount decimal(20,6) DEFAULT 0, barcode varchar(100),
  bundle_parent_id char(36), bundle_qty decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, cess_rate decimal(20,6) DEFAULT 0,
  cgst_ledger_id char(36), cgst_tax_amount decimal(20,6) DEFAULT 0, cgst_tax_rate decimal(20,6) DEFAULT 0, dealer_markup_per decimal(20,6) DEFAULT 0,
  dealer_rate decimal(20,6) DEFAULT 0, document_misc1_value decimal(20,6) DEFAULT 0, document_misc2_value decimal(20,6) DEFAULT 0,
  document_misc3_value decimal(20,6) DEFAULT 0, einvoice_description varchar(250), free_qty decimal(20,6) DEFAULT 0,
  grand_pack_qty decimal(20,6) DEFAULT 0, grand_pack_unit_id char(36), gross decimal(20,6) DEFAULT 0, igst_ledger_id char(36),
  igst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, item_id char(36), item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100),
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, line_level_barcode varchar(100), markup_percentage decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0, other_cess_amount decimal(20,6) DEFAULT 0,
  other_cess_rate decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), posting_gl_id char(36),
  print_description varchar(600), project_id char(36), project_activity_id char(36), promo_discount_qty decimal(20,6) DEFAULT 0,
  promo_discount_value decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0, remark varchar(250), rev_cgst_ledger_id char(36),
  rev_cgst_tax_amount decimal(20,6) DEFAULT 0, rev_igst_ledger_id char(36), rev_igst_tax_amount decimal(20,6) DEFAULT 0, rev_sgst_ledger_id char(36),
  rev_sgst_tax_amount decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, sales_return int DEFAULT 0,
  salesman_id char(36), service_date datetime, service_location varchar(100), sgst_ledger_id char(36), sgst_tax_amount decimal(20,6) DEFAULT 0,
  sgst_tax_rate decimal(20,6) DEFAULT 0, site_id char(36), state_cess_amount decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  sub_item_id char(36), tare decimal(20,6) DEFAULT 0, tax_id char(36), tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  taxable decimal(20,6) DEFAULT 0, unit_id char(36), warehouse_id char(36), wholesale_markup_per decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, work_order_id char(36), sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL,
  KEY ix_tr_estimate_detail_0 (company_id, vid), KEY ix_tr_estimate_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Purchase requisitions.
CREATE TABLE tr_requisition (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, category_id char(36),
  requester_id char(36), bill_amount decimal(20,6) DEFAULT 0, bill_value decimal(20,6) DEFAULT 0, cess_amount_total decimal(20,6) DEFAULT 0,
  item_misc1_total decimal(20,6) DEFAULT 0, item_misc2_total decimal(20,6) DEFAULT 0, item_misc3_total decimal(20,6) DEFAULT 0,
  item_PromoDiscount_total decimal(20,6) DEFAULT 0, less_adv_claimed_amt decimal(20,6) DEFAULT 0, less_ret1_claimed_amt decimal(20,6) DEFAULT 0,
  less_ret2_claimed_amt decimal(20,6) DEFAULT 0, less_ret3_claimed_amt decimal(20,6) DEFAULT 0, misc1_rate decimal(20,6) DEFAULT 0,
  misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0, misc3_rate decimal(20,6) DEFAULT 0,
  misc3_value decimal(20,6) DEFAULT 0, other_cess_amount_total decimal(20,6) DEFAULT 0, round_off decimal(20,6) DEFAULT 0,
  state_cess_amount_total decimal(20,6) DEFAULT 0, tax_amount_total decimal(20,6) DEFAULT 0, taxable_total decimal(20,6) DEFAULT 0,
  bill_of_entry_date datetime, bill_of_entry_no varchar(100), buyer_gst_in varchar(100), cha decimal(20,6) DEFAULT 0,
  custom_duty decimal(20,6) DEFAULT 0, custom_expense decimal(20,6) DEFAULT 0, destination varchar(100), distance decimal(20,6) DEFAULT 0,
  document_through varchar(100), einv_ack_date datetime, einv_ack_no varchar(100), einv_cancel_date datetime, einv_cancel_reason varchar(250),
  einv_irn varchar(100), einv_qrcode text, eway_bill_date datetime, eway_bill_no varchar(100), eway_cancel_date datetime, eway_valid_upto datetime,
  freight decimal(20,6) DEFAULT 0, insurance decimal(20,6) DEFAULT 0, loading decimal(20,6) DEFAULT 0, no_of_packet int DEFAULT 0,
  other_expense decimal(20,6) DEFAULT 0, place_of_supply_id char(36), port_id char(36), port_address varchar(250), port_of_discharge varchar(100),
  port_of_landing varchar(100), pur_bank_charges decimal(20,6) DEFAULT 0, pur_documentation decimal(20,6) DEFAULT 0,
  pur_handling decimal(20,6) DEFAULT 0, shipping_charge_type int DEFAULT 0, shipping_charges decimal(20,6) DEFAULT 0, shipping_company_id char(36),
  shipping_company_address varchar(250), shipping_date datetime, shipping_mode int DEFAULT 0, shipping_tracking_no varchar(100), vehicle_no varchar(100),
  weight decimal(20,6) DEFAULT 0, party_id char(36), warehouse_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36),
  tds_section_id char(36), KEY ix_tr_requisition_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_requisition.
CREATE TABLE tr_requisition_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, branch_id char(36), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36), attribute4_id char(36),
  attribute5_id char(36), gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0,
  effective_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, advance_amount decimal(20,6) DEFAULT 0, barcode varchar(100),
  bundle_parent_id char(36), bundle_qty decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, cess_rate decimal(20,6) DEFAULT 0,
  cgst_ledger_id char(36), cgst_tax_amount decimal(20,6) DEFAULT 0, cgst_tax_rate decimal(20,6) DEFAULT 0, dealer_markup_per decimal(20,6) DEFAULT 0,
  dealer_rate decimal(20,6) DEFAULT 0, document_misc1_value decimal(20,6) DEFAULT 0, document_misc2_value decimal(20,6) DEFAULT 0,
  document_misc3_value decimal(20,6) DEFAULT 0, einvoice_description varchar(250), free_qty decimal(20,6) DEFAULT 0,
  grand_pack_qty decimal(20,6) DEFAULT 0, grand_pack_unit_id char(36), gross decimal(20,6) DEFAULT 0, igst_ledger_id char(36),
  igst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, item_id char(36), item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100),
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, line_level_barcode varchar(100), markup_percentage decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0, other_cess_amount decimal(20,6) DEFAULT 0,
  other_cess_rate decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), posting_gl_id char(36),
  print_description varchar(600), project_id char(36), project_activity_id char(36), promo_discount_qty decimal(20,6) DEFAULT 0,
  promo_discount_value decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0, remark varchar(250), rev_cgst_ledger_id char(36),
  rev_cgst_tax_amount decimal(20,6) DEFAULT 0, rev_igst_ledger_id char(36), rev_igst_tax_amount decimal(20,6) DEFAULT 0, rev_sgst_ledger_id char(36),
  rev_sgst_tax_amount decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, sales_return int DEFAULT 0,
  salesman_id char(36), service_date datetime, service_location varchar(100), sgst_ledger_id char(36), sgst_tax_amount decimal(20,6) DEFAULT 0,
  sgst_tax_rate decimal(20,6) DEFAULT 0, site_id char(36), state_cess_amount decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  sub_item_id char(36), tare decimal(20,6) DEFAULT 0, tax_id char(36), tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  taxable decimal(20,6) DEFAULT 0, unit_id char(36), warehouse_id char(36), wholesale_markup_per decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, work_order_id char(36), sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL,
  KEY ix_tr_requisition_detail_0 (company_id, vid), KEY ix_tr_requisition_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Job work issues and receipts.
CREATE TABLE tr_jobwork (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, bill_of_entry_date datetime,
  bill_of_entry_no varchar(100), buyer_gst_in varchar(100), cha decimal(20,6) DEFAULT 0, custom_duty decimal(20,6) DEFAULT 0,
  custom_expense decimal(20,6) DEFAULT 0, destination varchar(100), distance decimal(20,6) DEFAULT 0, document_through varchar(100),
  einv_ack_date datetime, einv_ack_no varchar(100), einv_cancel_date datetime, einv_cancel_reason varchar(250), einv_irn varchar(100), einv_qrcode text,
  eway_bill_date datetime, eway_bill_no varchar(100), eway_cancel_date datetime, eway_valid_upto datetime, freight decimal(20,6) DEFAULT 0,
  insurance decimal(20,6) DEFAULT 0, loading decimal(20,6) DEFAULT 0, no_of_packet int DEFAULT 0, other_expense decimal(20,6) DEFAULT 0,
  place_of_supply_id char(36), port_id char(36), port_address varchar(250), port_of_discharge varchar(100), port_of_landing varchar(100),
  pur_bank_charges decimal(20,6) DEFAULT 0, pur_documentation decimal(20,6) DEFAULT 0, pur_handling decimal(20,6) DEFAULT 0,
  shipping_charge_type int DEFAULT 0, shipping_charges decimal(20,6) DEFAULT 0, shipping_company_id char(36), shipping_company_address varchar(250),
  shipping_date datetime, shipping_mode int DEFAULT 0, shipping_tracking_no varchar(100), vehicle_no varchar(100), weight decimal(20,6) DEFAULT 0,
  billing_address varchar(250), category_id char(36), issue_no_id char(36), jobwork_type int DEFAULT 0, party_id char(36), process_id char(36),
  process_rate decimal(20,6) DEFAULT 0, ref_date datetime, ref_no varchar(100), warehouse_id char(36), bill_amount decimal(20,6) DEFAULT 0,
  bill_value decimal(20,6) DEFAULT 0, cess_amount_total decimal(20,6) DEFAULT 0, item_misc1_total decimal(20,6) DEFAULT 0,
  item_misc2_total decimal(20,6) DEFAULT 0, item_misc3_total decimal(20,6) DEFAULT 0, item_PromoDiscount_total decimal(20,6) DEFAULT 0,
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, less_ret1_claimed_amt decimal(20,6) DEFAULT 0, less_ret2_claimed_amt decimal(20,6) DEFAULT 0,
  less_ret3_claimed_amt decimal(20,6) DEFAULT 0, misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0,
  misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0, misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0,
  other_cess_amount_total decimal(20,6) DEFAULT 0, round_off decimal(20,6) DEFAULT 0, state_cess_amount_total decimal(20,6) DEFAULT 0,
  tax_amount_total decimal(20,6) DEFAULT 0, taxable_total decimal(20,6) DEFAULT 0, salesman_id char(36), agent_id char(36), payment_term_id char(36),
  tds_section_id char(36), shipping_address varchar(250), shipping_address_id char(36), KEY ix_tr_jobwork_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_jobwork.
CREATE TABLE tr_jobwork_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, branch_id char(36), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36), attribute4_id char(36),
  attribute5_id char(36), gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0,
  effective_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, advance_amount decimal(20,6) DEFAULT 0, barcode varchar(100),
  bundle_parent_id char(36), bundle_qty decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, cess_rate decimal(20,6) DEFAULT 0,
  cgst_ledger_id char(36), cgst_tax_amount decimal(20,6) DEFAULT 0, cgst_tax_rate decimal(20,6) DEFAULT 0, dealer_markup_per decimal(20,6) DEFAULT 0,
  dealer_rate decimal(20,6) DEFAULT 0, document_misc1_value decimal(20,6) DEFAULT 0, document_misc2_value decimal(20,6) DEFAULT 0,
  document_misc3_value decimal(20,6) DEFAULT 0, einvoice_description varchar(250), free_qty decimal(20,6) DEFAULT 0,
  grand_pack_qty decimal(20,6) DEFAULT 0, grand_pack_unit_id char(36), gross decimal(20,6) DEFAULT 0, igst_ledger_id char(36),
  igst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, item_id char(36), item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100),
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, line_level_barcode varchar(100), markup_percentage decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0, other_cess_amount decimal(20,6) DEFAULT 0,
  other_cess_rate decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), posting_gl_id char(36),
  print_description varchar(600), project_id char(36), project_activity_id char(36), promo_discount_qty decimal(20,6) DEFAULT 0,
  promo_discount_value decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0, remark varchar(250), rev_cgst_ledger_id char(36),
  rev_cgst_tax_amount decimal(20,6) DEFAULT 0, rev_igst_ledger_id char(36), rev_igst_tax_amount decimal(20,6) DEFAULT 0, rev_sgst_ledger_id char(36),
  rev_sgst_tax_amount decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, sales_return int DEFAULT 0,
  salesman_id char(36), service_date datetime, service_location varchar(100), sgst_ledger_id char(36), sgst_tax_amount decimal(20,6) DEFAULT 0,
  sgst_tax_rate decimal(20,6) DEFAULT 0, site_id char(36), state_cess_amount decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  sub_item_id char(36), tare decimal(20,6) DEFAULT 0, tax_id char(36), tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  taxable decimal(20,6) DEFAULT 0, unit_id char(36), warehouse_id char(36), wholesale_markup_per decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, work_order_id char(36), sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL,
  KEY ix_tr_jobwork_detail_0 (company_id, vid), KEY ix_tr_jobwork_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Goods sent from one branch to another.
CREATE TABLE tr_interbranch (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, bill_of_entry_date datetime,
  bill_of_entry_no varchar(100), buyer_gst_in varchar(100), cha decimal(20,6) DEFAULT 0, custom_duty decimal(20,6) DEFAULT 0,
  custom_expense decimal(20,6) DEFAULT 0, destination varchar(100), distance decimal(20,6) DEFAULT 0, document_through varchar(100),
  einv_ack_date datetime, einv_ack_no varchar(100), einv_cancel_date datetime, einv_cancel_reason varchar(250), einv_irn varchar(100), einv_qrcode text,
  eway_bill_date datetime, eway_bill_no varchar(100), eway_cancel_date datetime, eway_valid_upto datetime, freight decimal(20,6) DEFAULT 0,
  insurance decimal(20,6) DEFAULT 0, loading decimal(20,6) DEFAULT 0, no_of_packet int DEFAULT 0, other_expense decimal(20,6) DEFAULT 0,
  place_of_supply_id char(36), port_id char(36), port_address varchar(250), port_of_discharge varchar(100), port_of_landing varchar(100),
  pur_bank_charges decimal(20,6) DEFAULT 0, pur_documentation decimal(20,6) DEFAULT 0, pur_handling decimal(20,6) DEFAULT 0,
  shipping_charge_type int DEFAULT 0, shipping_charges decimal(20,6) DEFAULT 0, shipping_company_id char(36), shipping_company_address varchar(250),
  shipping_date datetime, shipping_mode int DEFAULT 0, shipping_tracking_no varchar(100), vehicle_no varchar(100), weight decimal(20,6) DEFAULT 0,
  category_id char(36), due_date datetime, party_id char(36), party_email varchar(100), party_state_id char(36), payment_term_id char(36),
  ref_date datetime, ref_no varchar(100), tax_style int DEFAULT 0, to_location_id char(36), to_party_id char(36), to_warehouse_id char(36),
  warehouse_id char(36), bill_amount decimal(20,6) DEFAULT 0, bill_value decimal(20,6) DEFAULT 0, cess_amount_total decimal(20,6) DEFAULT 0,
  item_misc1_total decimal(20,6) DEFAULT 0, item_misc2_total decimal(20,6) DEFAULT 0, item_misc3_total decimal(20,6) DEFAULT 0,
  item_PromoDiscount_total decimal(20,6) DEFAULT 0, less_adv_claimed_amt decimal(20,6) DEFAULT 0, less_ret1_claimed_amt decimal(20,6) DEFAULT 0,
  less_ret2_claimed_amt decimal(20,6) DEFAULT 0, less_ret3_claimed_amt decimal(20,6) DEFAULT 0, misc1_rate decimal(20,6) DEFAULT 0,
  misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0, misc3_rate decimal(20,6) DEFAULT 0,
  misc3_value decimal(20,6) DEFAULT 0, other_cess_amount_total decimal(20,6) DEFAULT 0, round_off decimal(20,6) DEFAULT 0,
  state_cess_amount_total decimal(20,6) DEFAULT 0, tax_amount_total decimal(20,6) DEFAULT 0, taxable_total decimal(20,6) DEFAULT 0, salesman_id char(36),
  agent_id char(36), tds_section_id char(36), KEY ix_tr_interbranch_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_interbranch.
CREATE TABLE tr_interbranch_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, branch_id char(36), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36), attribute4_id char(36),
  attribute5_id char(36), gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0,
  effective_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, advance_amount decimal(20,6) DEFAULT 0, barcode varchar(100),
  bundle_parent_id char(36), bundle_qty decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, cess_rate decimal(20,6) DEFAULT 0,
  cgst_ledger_id char(36), cgst_tax_amount decimal(20,6) DEFAULT 0, cgst_tax_rate decimal(20,6) DEFAULT 0, dealer_markup_per decimal(20,6) DEFAULT 0,
  dealer_rate decimal(20,6) DEFAULT 0, document_misc1_value decimal(20,6) DEFAULT 0, document_misc2_value decimal(20,6) DEFAULT 0,
  document_misc3_value decimal(20,6) DEFAULT 0, einvoice_description varchar(250), free_qty decimal(20,6) DEFAULT 0,
  grand_pack_qty decimal(20,6) DEFAULT 0, grand_pack_unit_id char(36), gross decimal(20,6) DEFAULT 0, igst_ledger_id char(36),
  igst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, item_id char(36), item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100),
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, line_level_barcode varchar(100), markup_percentage decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0, other_cess_amount decimal(20,6) DEFAULT 0,
  other_cess_rate decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), posting_gl_id char(36),
  print_description varchar(600), project_id char(36), project_activity_id char(36), promo_discount_qty decimal(20,6) DEFAULT 0,
  promo_discount_value decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0, remark varchar(250), rev_cgst_ledger_id char(36),
  rev_cgst_tax_amount decimal(20,6) DEFAULT 0, rev_igst_ledger_id char(36), rev_igst_tax_amount decimal(20,6) DEFAULT 0, rev_sgst_ledger_id char(36),
  rev_sgst_tax_amount decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, sales_return int DEFAULT 0,
  salesman_id char(36), service_date datetime, service_location varchar(100), sgst_ledger_id char(36), sgst_tax_amount decimal(20,6) DEFAULT 0,
  sgst_tax_rate decimal(20,6) DEFAULT 0, site_id char(36), state_cess_amount decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  sub_item_id char(36), tare decimal(20,6) DEFAULT 0, tax_id char(36), tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  taxable decimal(20,6) DEFAULT 0, unit_id char(36), warehouse_id char(36), wholesale_markup_per decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, work_order_id char(36), sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL,
  KEY ix_tr_interbranch_detail_0 (company_id, vid), KEY ix_tr_interbranch_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Material issued to, returned from or consumed on a production floor.
CREATE TABLE tr_production_floor_material (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, bom_id char(36),
  category_id char(36), finish_item_id char(36), finish_qty decimal(20,6) DEFAULT 0, is_closed tinyint(1) DEFAULT 0, issue_no_id char(36),
  production_floor_id char(36), ref_date datetime, ref_no varchar(100), warehouse_id char(36), bill_amount decimal(20,6) DEFAULT 0,
  bill_value decimal(20,6) DEFAULT 0, cess_amount_total decimal(20,6) DEFAULT 0, item_misc1_total decimal(20,6) DEFAULT 0,
  item_misc2_total decimal(20,6) DEFAULT 0, item_misc3_total decimal(20,6) DEFAULT 0, item_PromoDiscount_total decimal(20,6) DEFAULT 0,
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, less_ret1_claimed_amt decimal(20,6) DEFAULT 0, less_ret2_claimed_amt decimal(20,6) DEFAULT 0,
  less_ret3_claimed_amt decimal(20,6) DEFAULT 0, misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0,
  misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0, misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0,
  other_cess_amount_total decimal(20,6) DEFAULT 0, round_off decimal(20,6) DEFAULT 0, state_cess_amount_total decimal(20,6) DEFAULT 0,
  tax_amount_total decimal(20,6) DEFAULT 0, taxable_total decimal(20,6) DEFAULT 0, bill_of_entry_date datetime, bill_of_entry_no varchar(100),
  buyer_gst_in varchar(100), cha decimal(20,6) DEFAULT 0, custom_duty decimal(20,6) DEFAULT 0, custom_expense decimal(20,6) DEFAULT 0,
  destination varchar(100), distance decimal(20,6) DEFAULT 0, document_through varchar(100), einv_ack_date datetime, einv_ack_no varchar(100),
  einv_cancel_date datetime, einv_cancel_reason varchar(250), einv_irn varchar(100), einv_qrcode text, eway_bill_date datetime,
  eway_bill_no varchar(100), eway_cancel_date datetime, eway_valid_upto datetime, freight decimal(20,6) DEFAULT 0, insurance decimal(20,6) DEFAULT 0,
  loading decimal(20,6) DEFAULT 0, no_of_packet int DEFAULT 0, other_expense decimal(20,6) DEFAULT 0, place_of_supply_id char(36), port_id char(36),
  port_address varchar(250), port_of_discharge varchar(100), port_of_landing varchar(100), pur_bank_charges decimal(20,6) DEFAULT 0,
  pur_documentation decimal(20,6) DEFAULT 0, pur_handling decimal(20,6) DEFAULT 0, shipping_charge_type int DEFAULT 0,
  shipping_charges decimal(20,6) DEFAULT 0, shipping_company_id char(36), shipping_company_address varchar(250), shipping_date datetime,
  shipping_mode int DEFAULT 0, shipping_tracking_no varchar(100), vehicle_no varchar(100), weight decimal(20,6) DEFAULT 0, party_id char(36),
  salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36), wip_warehouse_id char(36),
  KEY ix_tr_production_floor_material_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_production_floor_material.
CREATE TABLE tr_production_floor_material_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, branch_id char(36), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36), attribute4_id char(36),
  attribute5_id char(36), gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0,
  effective_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, advance_amount decimal(20,6) DEFAULT 0, barcode varchar(100),
  bundle_parent_id char(36), bundle_qty decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, cess_rate decimal(20,6) DEFAULT 0,
  cgst_ledger_id char(36), cgst_tax_amount decimal(20,6) DEFAULT 0, cgst_tax_rate decimal(20,6) DEFAULT 0, dealer_markup_per decimal(20,6) DEFAULT 0,
  dealer_rate decimal(20,6) DEFAULT 0, document_misc1_value decimal(20,6) DEFAULT 0, document_misc2_value decimal(20,6) DEFAULT 0,
  document_misc3_value decimal(20,6) DEFAULT 0, einvoice_description varchar(250), free_qty decimal(20,6) DEFAULT 0,
  grand_pack_qty decimal(20,6) DEFAULT 0, grand_pack_unit_id char(36), gross decimal(20,6) DEFAULT 0, igst_ledger_id char(36),
  igst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, item_id char(36), item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100),
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, line_level_barcode varchar(100), markup_percentage decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0, other_cess_amount decimal(20,6) DEFAULT 0,
  other_cess_rate decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), posting_gl_id char(36),
  print_description varchar(600), project_id char(36), project_activity_id char(36), promo_discount_qty decimal(20,6) DEFAULT 0,
  promo_discount_value decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0, remark varchar(250), rev_cgst_ledger_id char(36),
  rev_cgst_tax_amount decimal(20,6) DEFAULT 0, rev_igst_ledger_id char(36), rev_igst_tax_amount decimal(20,6) DEFAULT 0, rev_sgst_ledger_id char(36),
  rev_sgst_tax_amount decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, sales_return int DEFAULT 0,
  salesman_id char(36), service_date datetime, service_location varchar(100), sgst_ledger_id char(36), sgst_tax_amount decimal(20,6) DEFAULT 0,
  sgst_tax_rate decimal(20,6) DEFAULT 0, site_id char(36), state_cess_amount decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  sub_item_id char(36), tare decimal(20,6) DEFAULT 0, tax_id char(36), tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  taxable decimal(20,6) DEFAULT 0, unit_id char(36), warehouse_id char(36), wholesale_markup_per decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, work_order_id char(36), sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL,
  KEY ix_tr_production_floor_material_detail_0 (company_id, vid), KEY ix_tr_production_floor_material_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Production by bill of materials.
CREATE TABLE tr_bom_production (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, bom_id char(36),
  byproduct_item_id char(36), byproduct_pack_qty decimal(20,6) DEFAULT 0, byproduct_qty decimal(20,6) DEFAULT 0, byproduct_sub_item_id char(36),
  category_id char(36), finish_attribute_1_id char(36), finish_attribute_2_id char(36), finish_attribute_3_id char(36), finish_attribute_4_id char(36),
  finish_attribute_5_id char(36), finish_barcode varchar(50), finish_batch_detail_barcode varchar(100),
  finish_batch_detail_batch_gpack_qty decimal(20,6) DEFAULT 0, finish_batch_detail_batch_no varchar(100),
  finish_batch_detail_batch_pack_qty decimal(20,6) DEFAULT 0, finish_batch_detail_batch_qty decimal(20,6) DEFAULT 0,
  finish_batch_detail_expiry_date datetime, finish_batch_detail_free_qty decimal(20,6) DEFAULT 0, finish_batch_detail_item_id char(36),
  finish_batch_detail_manufacturer_name varchar(100), finish_batch_detail_manufacturing_date datetime, finish_batch_detail_mrp decimal(20,6) DEFAULT 0,
  finish_batch_detail_sale_rate decimal(20,6) DEFAULT 0, finish_batch_detail_sub_item_id char(36), finish_batch_detail_warehouse_id char(36),
  finish_cost decimal(20,6) DEFAULT 0, finish_item_id char(36), finish_produced_pack_qty decimal(20,6) DEFAULT 0,
  finish_produced_qty decimal(20,6) DEFAULT 0, finish_qty decimal(20,6) DEFAULT 0, finish_warehouse_id char(36), overhead_amount decimal(20,6) DEFAULT 0,
  overhead_gl_id char(36), production_floor_id char(36), rm_warehouse_id char(36), total_rm_amount decimal(20,6) DEFAULT 0,
  bill_amount decimal(20,6) DEFAULT 0, bill_value decimal(20,6) DEFAULT 0, cess_amount_total decimal(20,6) DEFAULT 0,
  item_misc1_total decimal(20,6) DEFAULT 0, item_misc2_total decimal(20,6) DEFAULT 0, item_misc3_total decimal(20,6) DEFAULT 0,
  item_PromoDiscount_total decimal(20,6) DEFAULT 0, less_adv_claimed_amt decimal(20,6) DEFAULT 0, less_ret1_claimed_amt decimal(20,6) DEFAULT 0,
  less_ret2_claimed_amt decimal(20,6) DEFAULT 0, less_ret3_claimed_amt decimal(20,6) DEFAULT 0, misc1_rate decimal(20,6) DEFAULT 0,
  misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0, misc3_rate decimal(20,6) DEFAULT 0,
  misc3_value decimal(20,6) DEFAULT 0, other_cess_amount_total decimal(20,6) DEFAULT 0, round_off decimal(20,6) DEFAULT 0,
  state_cess_amount_total decimal(20,6) DEFAULT 0, tax_amount_total decimal(20,6) DEFAULT 0, taxable_total decimal(20,6) DEFAULT 0,
  bill_of_entry_date datetime, bill_of_entry_no varchar(100), buyer_gst_in varchar(100), cha decimal(20,6) DEFAULT 0,
  custom_duty decimal(20,6) DEFAULT 0, custom_expense decimal(20,6) DEFAULT 0, destination varchar(100), distance decimal(20,6) DEFAULT 0,
  document_through varchar(100), einv_ack_date datetime, einv_ack_no varchar(100), einv_cancel_date datetime, einv_cancel_reason varchar(250),
  einv_irn varchar(100), einv_qrcode text, eway_bill_date datetime, eway_bill_no varchar(100), eway_cancel_date datetime, eway_valid_upto datetime,
  freight decimal(20,6) DEFAULT 0, insurance decimal(20,6) DEFAULT 0, loading decimal(20,6) DEFAULT 0, no_of_packet int DEFAULT 0,
  other_expense decimal(20,6) DEFAULT 0, place_of_supply_id char(36), port_id char(36), port_address varchar(250), port_of_discharge varchar(100),
  port_of_landing varchar(100), pur_bank_charges decimal(20,6) DEFAULT 0, pur_documentation decimal(20,6) DEFAULT 0,
  pur_handling decimal(20,6) DEFAULT 0, shipping_charge_type int DEFAULT 0, shipping_charges decimal(20,6) DEFAULT 0, shipping_company_id char(36),
  shipping_company_address varchar(250), shipping_date datetime, shipping_mode int DEFAULT 0, shipping_tracking_no varchar(100), vehicle_no varchar(100),
  weight decimal(20,6) DEFAULT 0, party_id char(36), warehouse_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36),
  tds_section_id char(36), mrp decimal(20,6) DEFAULT 0, KEY ix_tr_bom_production_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_bom_production.
CREATE TABLE tr_bom_production_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, branch_id char(36), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36), attribute4_id char(36),
  attribute5_id char(36), gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0,
  effective_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, advance_amount decimal(20,6) DEFAULT 0, barcode varchar(100),
  bundle_parent_id char(36), bundle_qty decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, cess_rate decimal(20,6) DEFAULT 0,
  cgst_ledger_id char(36), cgst_tax_amount decimal(20,6) DEFAULT 0, cgst_tax_rate decimal(20,6) DEFAULT 0, dealer_markup_per decimal(20,6) DEFAULT 0,
  dealer_rate decimal(20,6) DEFAULT 0, document_misc1_value decimal(20,6) DEFAULT 0, document_misc2_value decimal(20,6) DEFAULT 0,
  document_misc3_value decimal(20,6) DEFAULT 0, einvoice_description varchar(250), free_qty decimal(20,6) DEFAULT 0,
  grand_pack_qty decimal(20,6) DEFAULT 0, grand_pack_unit_id char(36), gross decimal(20,6) DEFAULT 0, igst_ledger_id char(36),
  igst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, item_id char(36), item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100),
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, line_level_barcode varchar(100), markup_percentage decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0, other_cess_amount decimal(20,6) DEFAULT 0,
  other_cess_rate decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), posting_gl_id char(36),
  print_description varchar(600), project_id char(36), project_activity_id char(36), promo_discount_qty decimal(20,6) DEFAULT 0,
  promo_discount_value decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0, remark varchar(250), rev_cgst_ledger_id char(36),
  rev_cgst_tax_amount decimal(20,6) DEFAULT 0, rev_igst_ledger_id char(36), rev_igst_tax_amount decimal(20,6) DEFAULT 0, rev_sgst_ledger_id char(36),
  rev_sgst_tax_amount decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, sales_return int DEFAULT 0,
  salesman_id char(36), service_date datetime, service_location varchar(100), sgst_ledger_id char(36), sgst_tax_amount decimal(20,6) DEFAULT 0,
  sgst_tax_rate decimal(20,6) DEFAULT 0, site_id char(36), state_cess_amount decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  sub_item_id char(36), tare decimal(20,6) DEFAULT 0, tax_id char(36), tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  taxable decimal(20,6) DEFAULT 0, unit_id char(36), warehouse_id char(36), wholesale_markup_per decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, work_order_id char(36), sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL,
  KEY ix_tr_bom_production_detail_0 (company_id, vid), KEY ix_tr_bom_production_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- What links a line to the line of the document it came from (SaveEtLinkage; a cancellation adds the reversal with cancel_flag 1).
CREATE TABLE tr_linkage (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), vno varchar(100), vdate datetime,
  vtype int DEFAULT 0, detail_id char(36), qty decimal(20,6) DEFAULT 0, parent_vid char(36), parent_vno varchar(100), parent_vdate datetime,
  parent_vtype int DEFAULT 0, parent_detail_id char(36), parent_refno varchar(100), parent_refdate datetime, cancel_flag int DEFAULT 0,
  parent_bom_detail_id char(32), payment_stage int DEFAULT 0, KEY ix_tr_linkage_0 (company_id, vid), KEY ix_tr_linkage_1 (parent_vid),
  KEY ix_tr_linkage_2 (parent_detail_id), KEY ix_tr_linkage_3 (detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Stock movements (SaveEtStock): received (ri_tag 0) or issued (1) by document line.
CREATE TABLE et_stock (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), warehouse_id char(36),
  vtype int DEFAULT 0, party_id char(36), vid char(36), vno varchar(100), vdate datetime, item_id char(36), unit_id char(36), attribute1_id char(36),
  attribute2_id char(36), attribute3_id char(36), attribute4_id char(36), attribute5_id char(36), qty decimal(20,6) DEFAULT 0,
  pack_qty decimal(20,6) DEFAULT 0, doc_rate decimal(20,6) DEFAULT 0, effective_rate decimal(20,6) DEFAULT 0, cost_price decimal(20,6) DEFAULT 0,
  ri_tag int DEFAULT 0, remark varchar(250), approval_status int DEFAULT 0, sub_item_id char(36), amount decimal(20,6) DEFAULT 0, detail_id char(36),
  with_jobber int DEFAULT 0, cancel_flag int DEFAULT 0, line_level_barcode varchar(100), sales_rate decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, gpack_qty decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0, ref_no varchar(100), ref_date datetime,
  dealer_rate decimal(20,6) DEFAULT 0, project_id char(36), work_order_id char(36), site_id char(36), project_activity_id char(36),
  age decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0, KEY ix_et_stock_0 (company_id, vid), KEY ix_et_stock_1 (item_id, branch_id, warehouse_id),
  KEY ix_et_stock_2 (detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Serials of stock movements (SaveEtStockMultiDetail).
CREATE TABLE et_stock_multi_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, vid char(36),
  detail_id char(36), item_id char(36), sub_item_id char(36), value_1 varchar(180), value_2 varchar(45), value_3 varchar(45), ri_tag int DEFAULT 0,
  qty decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, stock_id char(36), cancel_flag int DEFAULT 0, grand_pack_qty decimal(20,6) DEFAULT 0,
  mrp decimal(20,6) DEFAULT 0, sales_price decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0, KEY ix_et_stock_multi_detail_0 (company_id, vid),
  KEY ix_et_stock_multi_detail_1 (item_id, value_1), KEY ix_et_stock_multi_detail_2 (stock_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Stock on hand by branch, warehouse and item, kept in step with et_stock (SaveEtStockBalance).
CREATE TABLE et_stock_balance (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), sync_state int DEFAULT 0, branch_id char(36), warehouse_id char(36),
  item_id char(36), qty decimal(20,6) DEFAULT 0, KEY ix_et_stock_balance_0 (company_id), KEY ix_et_stock_balance_1 (item_id, branch_id, warehouse_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Serials kept as runs of numbers (SaveEtMultiDetailRange): the code reads from_range/to_range and `from`/`to`.
CREATE TABLE tr_multi_detail_range (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, vid char(36),
  detail_id char(36), item_id char(36), from_range varchar(30), to_range varchar(30), qty decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, vdate datetime,
  branch_id char(36), warehouse_id char(36), sync_state int DEFAULT 0, `from` varchar(30) AS (from_range) VIRTUAL,
  `to` varchar(30) AS (to_range) VIRTUAL, KEY ix_tr_multi_detail_range_0 (company_id, vid), KEY ix_tr_multi_detail_range_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Batch movements (SaveEtBatch).
CREATE TABLE et_batch (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), branch_id char(36),
  warehouse_id char(36), vtype int DEFAULT 0, vno varchar(100), vdate datetime, item_id char(36), sub_item_id char(36), batch_no varchar(100),
  manufacturing_date datetime, expiry_date datetime, mrp decimal(20,6) DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, detail_id char(36),
  ri_tag int DEFAULT 0, qty decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, barcode varchar(100), manufacturer_name varchar(100),
  retailer_markup decimal(20,6) DEFAULT 0, wholesale_markup decimal(20,6) DEFAULT 0, wholesale_rate decimal(20,6) DEFAULT 0,
  dealer_markup decimal(20,6) DEFAULT 0, dealer_rate decimal(20,6) DEFAULT 0, remark varchar(250), scheme_on decimal(20,6) DEFAULT 0,
  free_qty decimal(20,6) DEFAULT 0, cost_price decimal(20,6) DEFAULT 0, approval_status int DEFAULT 0, pur_price decimal(20,6) DEFAULT 0,
  cancel_flag int DEFAULT 0, free_pack_qty decimal(20,6) DEFAULT 0, gpack_qty decimal(20,6) DEFAULT 0, free_gpack_qty decimal(20,6) DEFAULT 0,
  scheme_free_qty decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0, KEY ix_et_batch_0 (company_id, vid), KEY ix_et_batch_1 (item_id, batch_no),
  KEY ix_et_batch_2 (detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Batch detail of document lines as shown (SaveTrBatch; id is the line).
CREATE TABLE tr_batch (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, vid char(36), vdate datetime,
  item_id char(36), sub_item_id char(36), batch_no varchar(100), manufacturer_name varchar(100), manufacturing_date datetime, expiry_date datetime,
  qty decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, barcode varchar(100), mrp decimal(20,6) DEFAULT 0,
  sync_state int DEFAULT 0, detail_id char(36), KEY ix_tr_batch_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Barcodes moved by document lines (SaveEtBarcode).
CREATE TABLE et_barcode (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), warehouse_id char(36),
  vid char(36), detail_id char(36), vtype int DEFAULT 0, barcode varchar(100), item_id char(36), attrib_id_1 char(36),
  attrib_id_2 char(36), attrib_id_3 char(36), attrib_id_4 char(36), attrib_id_5 char(36),
  qty decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, gpack_qty decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, vdate datetime,
  sales_rate decimal(20,6) DEFAULT 0, wholesale_rate decimal(20,6) DEFAULT 0, dealer_rate decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0,
  pur_rate decimal(20,6) DEFAULT 0, markup_per decimal(20,6) DEFAULT 0, wholesales_markup_per decimal(20,6) DEFAULT 0,
  dealer_markup_per decimal(20,6) DEFAULT 0, payment_stage int DEFAULT 0, user_barcode varchar(50), garment_item_type int DEFAULT 0,
  sync_state int DEFAULT 0, KEY ix_et_barcode_0 (company_id, vid), KEY ix_et_barcode_1 (barcode), KEY ix_et_barcode_2 (detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Serial numbers of document lines (SaveEtMultiDetail).
CREATE TABLE tr_multi_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, vid char(36),
  detail_id char(36), item_id char(36), sub_item_id char(36), value_1 varchar(180), value_2 varchar(45), value_3 varchar(45),
  qty decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, grand_pack_qty decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0,
  sales_price decimal(20,6) DEFAULT 0, prefix varchar(100), num int DEFAULT 0, sync_state int DEFAULT 0, KEY ix_tr_multi_detail_0 (company_id, vid),
  KEY ix_tr_multi_detail_1 (value_1), KEY ix_tr_multi_detail_2 (detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Measured pieces of document lines (SaveEtDimensionDetail).
CREATE TABLE tr_dimension_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), sync_state int DEFAULT 0, vtype int DEFAULT 0, vid char(36),
  detail_id char(36), item_id char(36), description varchar(250), length decimal(20,6) DEFAULT 0, breadth decimal(20,6) DEFAULT 0,
  height decimal(20,6) DEFAULT 0, nos decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0, `sequence` int DEFAULT 0,
  KEY ix_tr_dimension_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Bundle items as sold, before their items replace them in the document (SaveEtInvoiceMainItem).
CREATE TABLE tr_invoice_main_item (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), sync_state int DEFAULT 0, vid char(36), vtype int DEFAULT 0,
  item_id char(36), qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0, unit_id char(36),
  `sequence` int DEFAULT 0, KEY ix_tr_invoice_main_item_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- What a document keeps beyond its header table (SaveEtDocumentExtin; id is the document).
CREATE TABLE tr_document_extin (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, vno varchar(100),
  vdate datetime, shipping_company_address varchar(250), bill_of_entry_no varchar(100), bill_of_entry_date datetime, buyer_gst_in varchar(100),
  insurance decimal(20,6) DEFAULT 0, loading decimal(20,6) DEFAULT 0, custom_expense decimal(20,6) DEFAULT 0, pur_handling decimal(20,6) DEFAULT 0,
  pur_documentation decimal(20,6) DEFAULT 0, pur_bank_charges decimal(20,6) DEFAULT 0, other_cess_amount_total decimal(20,6) DEFAULT 0,
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, less_ret1_claimed_amt decimal(20,6) DEFAULT 0, less_ret2_claimed_amt decimal(20,6) DEFAULT 0,
  less_ret3_claimed_amt decimal(20,6) DEFAULT 0, promo_discount_total decimal(20,6) DEFAULT 0, KEY ix_tr_document_extin_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Project, work order, site and activity of document lines (SaveEtDocumentExtinDetail; id is the line).
CREATE TABLE tr_document_extin_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), vtype int DEFAULT 0,
  vno varchar(100), vdate datetime, project_id char(36), work_order_id char(36), site_id char(36), project_activity_id char(36), salesman_id char(36),
  KEY ix_tr_document_extin_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Bills left open or settled (SaveEtBillOutstanding): amount in base currency, cur_amount in the bill currency.
CREATE TABLE et_bill_outstanding (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), detail_id char(36), vno varchar(100),
  vdate datetime, vtype int DEFAULT 0, location_id char(36), party_id char(36), sub_party_id char(36), bill_id char(36), bill_no varchar(100),
  bill_date datetime, debit_credit int DEFAULT 0, amount decimal(20,6) DEFAULT 0, cur_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  cur_amount decimal(20,6) DEFAULT 0, cash_discount decimal(20,6) DEFAULT 0, type int DEFAULT 0, fluctuation decimal(20,6) DEFAULT 0,
  remark varchar(250), approval_status int DEFAULT 0, cancel_flag int DEFAULT 0, salesman_id char(36), due_date datetime, sync_state int DEFAULT 0,
  KEY ix_et_bill_outstanding_0 (company_id, vid), KEY ix_et_bill_outstanding_1 (party_id, bill_id), KEY ix_et_bill_outstanding_2 (bill_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Tax deducted at source on documents (SaveEtTDSPosting).
CREATE TABLE et_tds (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), detail_id char(36),
  vtype int DEFAULT 0, vno varchar(100), vdate datetime, branch_id char(36), deductee_party_id char(36), tds_gl_id char(36), section_id char(36),
  rate decimal(20,6) DEFAULT 0, gross_amount decimal(20,6) DEFAULT 0, tds_amount decimal(20,6) DEFAULT 0, approval_status int DEFAULT 0,
  posted int DEFAULT 0, cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, KEY ix_et_tds_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Journal vouchers (SaveEtJournalVoucher).
CREATE TABLE tr_journal (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), category_id char(36),
  vtype int DEFAULT 0, prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, narration varchar(500),
  approval_status int DEFAULT 0, sub_type int DEFAULT 0, amount decimal(20,6) DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10),
  conv_rate decimal(20,6) DEFAULT 0, user_id char(36), remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100),
  udf5 varchar(100), ledger_attribute1_id char(36), ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36),
  ledger_attribute5_id char(36), cur_bill_amount decimal(20,6) DEFAULT 0, cancel_flag int DEFAULT 0, sync_state int DEFAULT 0,
  KEY ix_tr_journal_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Ledger lines of journal vouchers (SaveEtJournalVoucherDetail).
CREATE TABLE tr_journal_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), branch_id char(36),
  vtype int DEFAULT 0, sr_no int DEFAULT 0, gl_id char(36), party_id char(36), amount_fc decimal(20,6) DEFAULT 0, amount_lc decimal(20,6) DEFAULT 0,
  remark varchar(250), tender_no varchar(100), bank_ref_id char(36), bank_date datetime, beneficiary varchar(100), attribute1_id char(36),
  attribute2_id char(36), attribute3_id char(36), attribute4_id char(36), attribute5_id char(36), debit_credit int DEFAULT 0, pdc_detail_id char(36),
  payment_status int DEFAULT 0, tds_section_id char(36), tds_gl_id char(36), tds_gross_amount decimal(20,6) DEFAULT 0, tds_rate decimal(20,6) DEFAULT 0,
  tds_amount decimal(20,6) DEFAULT 0, on_behalf_of_branch_id char(36), project_id char(36), work_order_id char(36), site_id char(36),
  project_activity_id char(36), currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0,
  KEY ix_tr_journal_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Party payments and receipts (SaveEtPartyPayment).
CREATE TABLE tr_payment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), category_id char(36),
  vtype int DEFAULT 0, prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, remark varchar(250),
  approval_status int DEFAULT 0, party_id char(36), cash_bank_id char(36), currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  total_fc decimal(20,6) DEFAULT 0, total_lc decimal(20,6) DEFAULT 0, cash_discount_fc decimal(20,6) DEFAULT 0, cash_discount_lc decimal(20,6) DEFAULT 0,
  bank_charges_fc decimal(20,6) DEFAULT 0, bank_charges_lc decimal(20,6) DEFAULT 0, delay_interest_fc decimal(20,6) DEFAULT 0,
  delay_interest_lc decimal(20,6) DEFAULT 0, tds_fc decimal(20,6) DEFAULT 0, tds_lc decimal(20,6) DEFAULT 0, on_account_fc decimal(20,6) DEFAULT 0,
  on_account_lc decimal(20,6) DEFAULT 0, net_receipt_fc decimal(20,6) DEFAULT 0, net_receipt_lc decimal(20,6) DEFAULT 0,
  net_bank_receipt_fc decimal(20,6) DEFAULT 0, net_bank_receipt_lc decimal(20,6) DEFAULT 0, total_receipt_fc decimal(20,6) DEFAULT 0,
  total_receipt_lc decimal(20,6) DEFAULT 0, fluctuation decimal(20,6) DEFAULT 0, cheque_no varchar(100), bank_ref_id char(36), bank_ref_date datetime,
  salesman_id char(36), agent_id char(36), party_email varchar(100), payment_status int DEFAULT 0, tds_section_id char(36), tds_gl_id char(36),
  tds_rate decimal(20,6) DEFAULT 0, debit_credit int DEFAULT 0, ledger_attribute1_id char(36), ledger_attribute2_id char(36),
  ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0,
  document_status int DEFAULT 0, KEY ix_tr_payment_0 (company_id, vdate), KEY ix_tr_payment_1 (party_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- The amount of a collection, read by the sales app's list of customers with a route map (ShortList_CustomerWithRootMap).
ALTER TABLE tr_payment ADD COLUMN IF NOT EXISTS amount decimal(20,6) DEFAULT 0;

-- Receipt and payment vouchers (SaveEtPaymentVoucher).
CREATE TABLE tr_cash_bank (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), category_id char(36),
  vtype int DEFAULT 0, tender_posting_type int DEFAULT 0, tender_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100),
  vno varchar(100), vdate datetime, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0, narration varchar(500), approval_status int DEFAULT 0,
  payment_voucher_type int DEFAULT 0, ref_no varchar(100), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, remark varchar(250),
  document_status int DEFAULT 0, KEY ix_tr_cash_bank_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Ledger lines of receipt and payment vouchers (SaveEtPaymentVoucherDetail).
CREATE TABLE tr_cash_bank_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), branch_id char(36),
  vtype int DEFAULT 0, sr_no int DEFAULT 0, gl_id char(36), party_id char(36), amount_fc decimal(20,6) DEFAULT 0, amount_lc decimal(20,6) DEFAULT 0,
  remark varchar(250), tender_no varchar(100), bank_ref_id char(36), bank_date datetime, beneficiary varchar(100), attribute1_id char(36),
  attribute2_id char(36), attribute3_id char(36), attribute4_id char(36), attribute5_id char(36), debit_credit int DEFAULT 0, pdc_detail_id char(36),
  payment_status int DEFAULT 0, tds_section_id char(36), tds_gl_id char(36), tds_gross_amount decimal(20,6) DEFAULT 0, tds_rate decimal(20,6) DEFAULT 0,
  tds_amount decimal(20,6) DEFAULT 0, on_behalf_of_branch_id char(36), project_id char(36), work_order_id char(36), site_id char(36),
  project_activity_id char(36), currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0,
  KEY ix_tr_cash_bank_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Contra: money moved between cash and bank ledgers (SaveEtTransferJournalVoucher).
CREATE TABLE tr_transfer_journal (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), category_id char(36),
  vtype int DEFAULT 0, prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, narration varchar(500),
  approval_status int DEFAULT 0, from_tender_id char(36), to_tender_id char(36), amount decimal(20,6) DEFAULT 0, tender_no varchar(100),
  bank_ref_id char(36), dated datetime, cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, remark varchar(250), document_status int DEFAULT 0,
  KEY ix_tr_transfer_journal_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Expense journals (SaveEtExpenseJournalVoucher).
CREATE TABLE tr_expense_journal (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), category_id char(36),
  vtype int DEFAULT 0, prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, narration varchar(500),
  approval_status int DEFAULT 0, party_id char(36), ref_no varchar(100), ref_date datetime, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  taxable_fc decimal(20,6) DEFAULT 0, taxable_lc decimal(20,6) DEFAULT 0, tax_code_id char(36), tax_amount_fc decimal(20,6) DEFAULT 0,
  tax_amount_lc decimal(20,6) DEFAULT 0, igst_amount decimal(20,6) DEFAULT 0, cgst_amount decimal(20,6) DEFAULT 0, sgst_amount decimal(20,6) DEFAULT 0,
  round_off_fc decimal(20,6) DEFAULT 0, round_off_lc decimal(20,6) DEFAULT 0, bill_amount_fc decimal(20,6) DEFAULT 0,
  bill_amount_lc decimal(20,6) DEFAULT 0, net_amount_fc decimal(20,6) DEFAULT 0, net_amount_lc decimal(20,6) DEFAULT 0, item_id char(36),
  tds_gl_id char(36), tds_section_id char(36), tds_rate decimal(20,6) DEFAULT 0, tds_amount decimal(20,6) DEFAULT 0, cancel_flag int DEFAULT 0,
  sync_state int DEFAULT 0, remark varchar(250), document_status int DEFAULT 0, KEY ix_tr_expense_journal_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Ledger lines of expense journals (SaveEtExpenseJournalVoucherDetail).
CREATE TABLE tr_expense_journal_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), branch_id char(36),
  vtype int DEFAULT 0, sr_no int DEFAULT 0, gl_id char(36), party_id char(36), amount_fc decimal(20,6) DEFAULT 0, amount_lc decimal(20,6) DEFAULT 0,
  remark varchar(250), tender_no varchar(100), bank_ref_id char(36), bank_date datetime, beneficiary varchar(100), attribute1_id char(36),
  attribute2_id char(36), attribute3_id char(36), attribute4_id char(36), attribute5_id char(36), debit_credit int DEFAULT 0, pdc_detail_id char(36),
  payment_status int DEFAULT 0, tds_section_id char(36), tds_gl_id char(36), tds_gross_amount decimal(20,6) DEFAULT 0, tds_rate decimal(20,6) DEFAULT 0,
  tds_amount decimal(20,6) DEFAULT 0, on_behalf_of_branch_id char(36), project_id char(36), work_order_id char(36), site_id char(36),
  project_activity_id char(36), currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0,
  KEY ix_tr_expense_journal_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- GST input credit reversals (SaveEtGSTITCReversalVoucher).
CREATE TABLE tr_gst_itc_reverse (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), vtype int DEFAULT 0,
  prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, reversal_reason int DEFAULT 0,
  input_igst decimal(20,6) DEFAULT 0, input_cgst decimal(20,6) DEFAULT 0, input_sgst decimal(20,6) DEFAULT 0, input_cess decimal(20,6) DEFAULT 0,
  debit_ledger_id char(36), int_expense_debit_gl_id char(36), int_expense_debit_amount decimal(20,6) DEFAULT 0, int_payable_credit_gl_id char(36),
  int_payable_credit_amount decimal(20,6) DEFAULT 0, remarks varchar(250), approval_status int DEFAULT 0, cancel_flag int DEFAULT 0,
  sync_state int DEFAULT 0, remark varchar(250), document_status int DEFAULT 0, KEY ix_tr_gst_itc_reverse_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Tenders a POS document was paid by (SaveTenderDetail).
CREATE TABLE et_tender (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), vtype int DEFAULT 0,
  tender_id char(36), given decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0, bank_id char(36), tender_date datetime, card_type int DEFAULT 0,
  credit_note_id char(36), tender_no varchar(100), name_on_card varchar(100), approval_code varchar(50), loyalty_point decimal(20,6) DEFAULT 0,
  loyalty_rate decimal(20,6) DEFAULT 0, advance_order_id char(36), pos_party_id char(36), sdc int DEFAULT 0, KEY ix_et_tender_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Material adjustments (SaveEtMaterialAdjustment).
CREATE TABLE tr_material_adjustment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), warehouse_id char(36),
  vtype int DEFAULT 0, category_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), approval_status int DEFAULT 0,
  ledger_attribute1_id char(36), ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36),
  ledger_attribute5_id char(36), tally_id varchar(50), party_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0,
  document_status int DEFAULT 0, KEY ix_tr_material_adjustment_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of material adjustments (SaveEtMaterialAdjustmentDetail).
CREATE TABLE tr_material_adjustment_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), branch_id char(36),
  vtype int DEFAULT 0, sr_no int DEFAULT 0, item_id char(36), sub_item_id char(36), print_description varchar(600), unit_id char(36),
  qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), pack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, effective_rate decimal(20,6) DEFAULT 0, attribute1_id char(36), attribute2_id char(36), attribute3_id char(36),
  attribute4_id char(36), attribute5_id char(36), posting_gl_id char(36), remark varchar(250), ri_tag int DEFAULT 0, item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100), barcode varchar(100),
  line_level_barcode varchar(100), sales_rate decimal(20,6) DEFAULT 0, wholesale_rate decimal(20,6) DEFAULT 0, gpack_unit_id char(36),
  gpack_qty decimal(20,6) DEFAULT 0, dealer_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, bundle_parent_id char(36),
  salesman_id char(36), warehouse_id char(36), tax_id char(36), misc1_rate decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL,
  KEY ix_tr_material_adjustment_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Material moved to, between or from project sites (SaveEtMaterialSite).
CREATE TABLE tr_material_site (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), warehouse_id char(36),
  vtype int DEFAULT 0, category_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), approval_status int DEFAULT 0,
  ledger_attribute1_id char(36), ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36),
  ledger_attribute5_id char(36), tally_id varchar(50), project_id char(36), work_order_id char(36), site_id char(36), to_project_id char(36),
  to_work_order_id char(36), to_site_id char(36), project_activity_id char(36), to_project_activity_id char(36), party_id char(36),
  cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, document_status int DEFAULT 0, KEY ix_tr_material_site_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of material site documents (SaveEtMaterialSiteDetail).
CREATE TABLE tr_material_site_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), branch_id char(36),
  vtype int DEFAULT 0, sr_no int DEFAULT 0, item_id char(36), sub_item_id char(36), print_description varchar(600), unit_id char(36),
  qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), pack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, effective_rate decimal(20,6) DEFAULT 0, attribute1_id char(36), attribute2_id char(36), attribute3_id char(36),
  attribute4_id char(36), attribute5_id char(36), posting_gl_id char(36), remark varchar(250), ri_tag int DEFAULT 0, item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100), barcode varchar(100),
  line_level_barcode varchar(100), sales_rate decimal(20,6) DEFAULT 0, wholesale_rate decimal(20,6) DEFAULT 0, gpack_unit_id char(36),
  gpack_qty decimal(20,6) DEFAULT 0, dealer_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, bundle_parent_id char(36),
  salesman_id char(36), warehouse_id char(36), tax_id char(36), misc1_rate decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL, KEY ix_tr_material_site_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Post-dated cheques (SaveEtPDC).
CREATE TABLE tr_pdc (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), vtype int DEFAULT 0,
  prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, remark varchar(250), approval_status int DEFAULT 0,
  cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, document_status int DEFAULT 0, KEY ix_tr_pdc_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Cheques of a PDC entry (SaveEtPDCDetail).
CREATE TABLE tr_pdc_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), branch_id char(36),
  vtype int DEFAULT 0, sr_no int DEFAULT 0, party_id char(36), bank_id char(36), cheque_no varchar(100), dated datetime, amount decimal(20,6) DEFAULT 0,
  remark varchar(250), sync_state int DEFAULT 0, KEY ix_tr_pdc_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- GST set-off vouchers (SaveEtGSTAdjustment).
CREATE TABLE tr_gst_adjustment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  month int DEFAULT 0, year int DEFAULT 0, prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  available_integrated_tax decimal(20,6) DEFAULT 0, available_central_tax decimal(20,6) DEFAULT 0, available_state_tax decimal(20,6) DEFAULT 0,
  available_cess decimal(20,6) DEFAULT 0, narration varchar(500), approval_status int DEFAULT 0, gstn_no varchar(20), cancel_flag int DEFAULT 0,
  sync_state int DEFAULT 0, remark varchar(250), document_status int DEFAULT 0, KEY ix_tr_gst_adjustment_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Rows of GST set-off vouchers (SaveEtGSTAdjustmentDetail).
CREATE TABLE tr_gst_adjustment_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), row_type int DEFAULT 0,
  tax_payable decimal(20,6) DEFAULT 0, interest decimal(20,6) DEFAULT 0, late_fee decimal(20,6) DEFAULT 0, total_tax_payable decimal(20,6) DEFAULT 0,
  itc_integrated_tax decimal(20,6) DEFAULT 0, itc_central_tax decimal(20,6) DEFAULT 0, itc_state_tax decimal(20,6) DEFAULT 0,
  itc_cess decimal(20,6) DEFAULT 0, tax_paid decimal(20,6) DEFAULT 0, paid_in_cash decimal(20,6) DEFAULT 0, total_adjusted decimal(20,6) DEFAULT 0,
  reverse_charge_payable decimal(20,6) DEFAULT 0, reverse_charge_paid_in_cash decimal(20,6) DEFAULT 0,
  KEY ix_tr_gst_adjustment_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Items taken into fixed assets (SaveEtInventoryToAsset).
CREATE TABLE tr_inventory_to_asset (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), warehouse_id char(36),
  vtype int DEFAULT 0, inventory_item_id char(36), asset_item_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100),
  vdate datetime, cost decimal(20,6) DEFAULT 0, opening_depreciation decimal(20,6) DEFAULT 0, depreciation_month int DEFAULT 0,
  quantity decimal(20,6) DEFAULT 0, remark varchar(250), approval_status int DEFAULT 0, cancel_flag int DEFAULT 0, sync_state int DEFAULT 0,
  document_status int DEFAULT 0, KEY ix_tr_inventory_to_asset_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Assets made by inventory-to-asset documents (SaveEtInventoryToAssetDetail).
CREATE TABLE tr_inventory_to_asset_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), item_id char(36), vid char(36), asset_item_id char(36),
  asset_prefix varchar(20), asset_num int DEFAULT 0, asset_no varchar(50), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36),
  attribute4_id char(36), attribute5_id char(36), bill_no varchar(100), bill_date datetime, vendor_id char(36), branch_id char(36),
  cost decimal(20,6) DEFAULT 0, opening_depreciation decimal(20,6) DEFAULT 0, depreciation_month int DEFAULT 0, vtype int DEFAULT 0, vdate datetime,
  product_description varchar(250), remark varchar(250), sync_state int DEFAULT 0, party_id char(36),
  KEY ix_tr_inventory_to_asset_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Fixed assets taken back into inventory (SaveEtAssetToInventory).
CREATE TABLE tr_asset_to_inventory (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), warehouse_id char(36),
  vdate datetime, prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vtype int DEFAULT 0, asset_item_id char(36),
  asset_no varchar(50), inventory_item_id char(36), from_attribute1_id char(36), from_attribute2_id char(36), from_attribute3_id char(36),
  from_attribute4_id char(36), from_attribute5_id char(36), approval_status int DEFAULT 0, cancel_flag int DEFAULT 0, sync_state int DEFAULT 0,
  remark varchar(250), document_status int DEFAULT 0, KEY ix_tr_asset_to_inventory_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Advance receipts and payments with their tax (SaveEtAdvancePaymentDetail).
CREATE TABLE et_advance_payment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), detail_id char(36),
  vtype int DEFAULT 0, party_id char(36), item_id char(36), amount decimal(20,6) DEFAULT 0, igst decimal(20,6) DEFAULT 0, cgst decimal(20,6) DEFAULT 0,
  sgst decimal(20,6) DEFAULT 0, cess decimal(20,6) DEFAULT 0, taxable decimal(20,6) DEFAULT 0, advance_type int DEFAULT 0, branch_id char(36),
  vdate datetime, state_cess decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0, KEY ix_et_advance_payment_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Investments bought or sold through vouchers (SaveEtInvestmentDetail).
CREATE TABLE et_investment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), vtype int DEFAULT 0,
  branch_id char(36), vdate datetime, detail_id char(36), gl_id char(36), item_id char(36), amount decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0,
  rate decimal(20,6) DEFAULT 0, debit_credit int DEFAULT 0, charges decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0,
  KEY ix_et_investment_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Eye test figures of optical document lines (SaveEtOpticalDetail).
CREATE TABLE tr_optical_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), sync_state int DEFAULT 0, vtype int DEFAULT 0, vid char(36),
  detail_id char(36), item_id char(36), left_ucva varchar(20), left_sph varchar(20), left_cyl varchar(20), left_axis varchar(20), left_prism varchar(20),
  left_add varchar(20), left_cva varchar(20), right_ucva varchar(20), right_sph varchar(20), right_cyl varchar(20), right_axis varchar(20),
  right_prism varchar(20), right_add varchar(20), right_cva varchar(20), KEY ix_tr_optical_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Cashew production figures of document lines (SaveEtCashewDetail).
CREATE TABLE tr_cashew_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, vid char(36),
  detail_id char(36), item_id char(36), nut_count int DEFAULT 0, rcn_moisture decimal(20,6) DEFAULT 0, rbs_out_turn decimal(20,6) DEFAULT 0,
  projected_out_turn decimal(20,6) DEFAULT 0, KEY ix_tr_cashew_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Jewellery tags of document lines (SaveEtJwelleryDetail); image1..3 hold a tag picture where files are not kept apart (UpdateJwelleryTagImage).
-- tag_val is the other name of tag_no_val (the number after the dash) that the tag numbering reads.
CREATE TABLE tr_jwellery_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), sync_state int DEFAULT 0, vtype int DEFAULT 0, vid char(36),
  detail_id char(36), item_id char(36), tag_no varchar(50), tag_no_val int DEFAULT 0, tag_function int DEFAULT 0, gross_weight decimal(20,6) DEFAULT 0,
  rate decimal(20,6) DEFAULT 0, making_charges decimal(20,6) DEFAULT 0, other_charges decimal(20,6) DEFAULT 0, cost decimal(20,6) DEFAULT 0,
  mrp decimal(20,6) DEFAULT 0, diamond_total_nos decimal(20,6) DEFAULT 0, diamond_total_carat decimal(20,6) DEFAULT 0,
  diamond_total_weight decimal(20,6) DEFAULT 0, diamond_total_purchase_amount decimal(20,6) DEFAULT 0,
  diamond_total_sales_amount decimal(20,6) DEFAULT 0, other_weight decimal(20,6) DEFAULT 0, metal_weight decimal(20,6) DEFAULT 0, vdate datetime,
  vno varchar(100), image1_url varchar(250), image2_url varchar(250), image3_url varchar(250), hallmark varchar(50), image1 longblob, image2 longblob,
  image3 longblob, weight decimal(20,6) DEFAULT 0, tag_val int AS (tag_no_val) VIRTUAL, KEY ix_tr_jwellery_detail_0 (company_id, vid), KEY ix_tr_jwellery_detail_1 (tag_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Stones of jewellery tags (SaveEtJwelleryDiamondDetail).
CREATE TABLE tr_jwellery_diamond_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), sync_state int DEFAULT 0, vtype int DEFAULT 0, vid char(36),
  detail_id char(36), jwellery_detail_id char(36), item_id char(36), description varchar(250), nos decimal(20,6) DEFAULT 0,
  carat decimal(20,6) DEFAULT 0, weight decimal(20,6) DEFAULT 0, purchase_rate decimal(20,6) DEFAULT 0, purchase_amount decimal(20,6) DEFAULT 0,
  sales_rate decimal(20,6) DEFAULT 0, sales_amount decimal(20,6) DEFAULT 0, size varchar(50), color varchar(50), cut varchar(50), clarity varchar(50),
  certificate_no varchar(50), KEY ix_tr_jwellery_diamond_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Material a job worker consumed for a line (SaveEtJobberConsumptionDetail).
CREATE TABLE tr_jobber_consumption_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), sync_state int DEFAULT 0, vtype int DEFAULT 0, vid char(36),
  detail_id char(36), item_id char(36), sub_item_id char(36), unit_id char(36), qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, attribute1_id char(36), attribute2_id char(36), attribute3_id char(36), attribute4_id char(36), attribute5_id char(36),
  item_master_udf1 varchar(100), item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100),
  item_master_udf5 varchar(100), gpack_qty decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0,
  KEY ix_tr_jobber_consumption_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Who saved which document when (SaveLogTransaction; mode 0 new, 1 edit).
CREATE TABLE log_transaction (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), prefix varchar(100),
  num int DEFAULT 0, suffix varchar(100), vno varchar(100), vtype int DEFAULT 0, mode int DEFAULT 0, vdate datetime, branch_id char(36),
  user_id char(36), amount decimal(20,6) DEFAULT 0, remark varchar(250), party_id char(36), gl_id char(36), pos_party_id char(36),
  document_status int DEFAULT 0, salesman_id char(36), employee_id char(36), platform varchar(50), category_id char(36), sync_state int DEFAULT 0,
  KEY ix_log_transaction_0 (company_id, vid), KEY ix_log_transaction_1 (vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Alterations taken in at the POS counter.
CREATE TABLE tr_pos_alteration_order (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, charges decimal(20,6) DEFAULT 0,
  counter_id char(36), item_description varchar(250), pos_party_id char(36), qty decimal(20,6) DEFAULT 0, trial_date datetime, party_id char(36),
  warehouse_id char(36), category_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36),
  KEY ix_tr_pos_alteration_order_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Altered pieces handed back.
CREATE TABLE tr_pos_alteration_delivery (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, alteration_description varchar(250),
  charges decimal(20,6) DEFAULT 0, counter_id char(36), item_description varchar(250), pos_party_id char(36), party_id char(36), warehouse_id char(36),
  category_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36),
  KEY ix_tr_pos_alteration_delivery_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Money received from or paid to POS customers.
CREATE TABLE tr_pos_payment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, bank_id char(36),
  cheque_no varchar(100), contra_gl_id char(36), party_id char(36), pos_party_id char(36), rec_pay int DEFAULT 0, warehouse_id char(36),
  category_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36),
  KEY ix_tr_pos_payment_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Marketplace settlements.
CREATE TABLE tr_market_place_payment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, cash_bank_gl_id char(36),
  party_id char(36), ref_date datetime, ref_no varchar(100), warehouse_id char(36), category_id char(36), salesman_id char(36), agent_id char(36),
  payment_term_id char(36), tds_section_id char(36), KEY ix_tr_market_place_payment_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_market_place_payment.
CREATE TABLE tr_market_place_payment_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, item_id char(36), qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0, remark varchar(250),
  sync_state int DEFAULT 0, settlement_amount decimal(20,6) DEFAULT 0, tcs decimal(20,6) DEFAULT 0, total_charges decimal(20,6) DEFAULT 0,
  order_id varchar(100), KEY ix_tr_market_place_payment_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Cheques returned.
CREATE TABLE tr_cheque_return (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, party_id char(36),
  warehouse_id char(36), category_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36),
  KEY ix_tr_cheque_return_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Funds sent from one branch to another.
CREATE TABLE tr_interbranch_fund_transfer (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, party_id char(36),
  warehouse_id char(36), category_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36),
  tender_id char(36), to_location_id char(36), tender_no varchar(50), dated varchar(20), bank_ref varchar(100),
  KEY ix_tr_interbranch_fund_transfer_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Sales and purchase journals.
CREATE TABLE tr_sp_journal (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, party_id char(36),
  warehouse_id char(36), category_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36),
  KEY ix_tr_sp_journal_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_sp_journal.
CREATE TABLE tr_sp_journal_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, item_id char(36), qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0, remark varchar(250),
  sync_state int DEFAULT 0, KEY ix_tr_sp_journal_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Adjustment entries.
CREATE TABLE tr_mym_adjustment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, party_id char(36),
  warehouse_id char(36), category_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36),
  KEY ix_tr_mym_adjustment_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_mym_adjustment.
CREATE TABLE tr_mym_adjustment_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, item_id char(36), qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0, remark varchar(250),
  sync_state int DEFAULT 0, KEY ix_tr_mym_adjustment_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- POS tender settlements.
CREATE TABLE tr_tender_settlement (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, party_id char(36),
  warehouse_id char(36), category_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36),
  KEY ix_tr_tender_settlement_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_tender_settlement. tender_detail_id is the et_tender row a line settles.
CREATE TABLE tr_tender_settlement_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, item_id char(36), qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0, remark varchar(250),
  tender_detail_id char(36), sync_state int DEFAULT 0, KEY ix_tr_tender_settlement_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Fixed assets moved between branches or hands.
CREATE TABLE tr_asset_transfer (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, party_id char(36),
  warehouse_id char(36), category_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36),
  asset_item_id char(36), KEY ix_tr_asset_transfer_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Material bills of quantities of projects.
CREATE TABLE tr_project_boq (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(250), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, party_id char(36),
  warehouse_id char(36), category_id char(36), salesman_id char(36), agent_id char(36), payment_term_id char(36), tds_section_id char(36),
  project_id char(36), KEY ix_tr_project_boq_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_project_boq.
CREATE TABLE tr_project_boq_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, item_id char(36), qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0, remark varchar(250),
  sync_state int DEFAULT 0, KEY ix_tr_project_boq_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Bills open when the books start (SaveEtOpeningBillsOutstanding), under the opening entry (master_id).
CREATE TABLE tr_opening_bills_outstanding (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), master_id char(36), vtype int DEFAULT 0,
  location_id char(36), party_id char(36), bill_id char(36), bill_no varchar(100), bill_date datetime, due_date datetime, currency_code varchar(10),
  conv_rate decimal(20,6) DEFAULT 0, debit_credit int DEFAULT 0, outstanding_fc decimal(20,6) DEFAULT 0, outstanding_lc decimal(20,6) DEFAULT 0,
  salesman_id char(36), agent_id char(36), vdate datetime, sync_state int DEFAULT 0, KEY ix_tr_opening_bills_outstanding_0 (company_id, vdate),
  KEY ix_tr_opening_bills_outstanding_1 (party_id), KEY ix_tr_opening_bills_outstanding_2 (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- What the GST portal answered for an e-invoice (IRN, acknowledgement, signed invoice and QR code, cancellation).
CREATE TABLE tr_invoice_gsp_response (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), bill_id char(36), AckNo varchar(50),
  AckDt datetime, Irn varchar(100), SignedInvoice text, SignedQRCode text, cancel_rsn varchar(250), cancel_dt datetime,
  KEY ix_tr_invoice_gsp_response_0 (company_id), KEY ix_tr_invoice_gsp_response_1 (bill_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The status a POS order went through (SavePOSOrderStatus).
CREATE TABLE log_pos_order_status (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), order_id char(36), status decimal(20,6) DEFAULT 0,
  remark varchar(250), KEY ix_log_pos_order_status_0 (company_id), KEY ix_log_pos_order_status_1 (order_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Who received a delivered document (UpdateOrderReceivingDetail).
CREATE TABLE tr_order_receiving (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, vid char(36),
  received_by decimal(20,6) DEFAULT 0, receiver_mobile decimal(20,6) DEFAULT 0, receiver_id varchar(50), receiver_signature longblob,
  KEY ix_tr_order_receiving_0 (company_id, vid), KEY ix_tr_order_receiving_1 (vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Payments of POS orders settled on delivery (SavePOSOrderCancellationPayment).
CREATE TABLE et_order_cancellation_payment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), order_id char(36), remark varchar(250),
  amount decimal(20,6) DEFAULT 0, KEY ix_et_order_cancellation_payment_0 (company_id), KEY ix_et_order_cancellation_payment_1 (order_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Pieces of POS orders picked back on delivery (SavePOSOrderCancellationPickBack).
CREATE TABLE et_order_cancellation_pickback (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), order_id char(36), remark varchar(250),
  KEY ix_et_order_cancellation_pickback_0 (company_id), KEY ix_et_order_cancellation_pickback_1 (order_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Packing and dispatch of POS sales by line (UpdatePOSDispatch): the batch a courier takes, its receiver and the LR.
CREATE TABLE tr_invoice_dispatch (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), sync_state int DEFAULT 0, detail_id char(36), vtype int DEFAULT 0,
  vid char(36), item_id char(36), qty decimal(20,6) DEFAULT 0, dispatch_status int DEFAULT 0, lr_no varchar(50), transporter_id char(36),
  batch_prefix varchar(20), batch_num int DEFAULT 0, batch_no varchar(50), is_dispatch tinyint(1) DEFAULT 0, shipping_name varchar(100),
  shipping_phone varchar(50), shipping_city varchar(100), shipping_state varchar(100), shipping_address varchar(250), dispatch_date datetime,
  remark varchar(250), user_name varchar(50), KEY ix_tr_invoice_dispatch_0 (company_id, vid), KEY ix_tr_invoice_dispatch_1 (vid),
  KEY ix_tr_invoice_dispatch_2 (batch_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Extra cost of purchase lines booked to a purchase order (SaveExtraCost).
CREATE TABLE et_extra_cost (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, vid char(36), vdate datetime,
  detail_id char(36), item_id char(36), gl_id char(36), po_detail_id char(36), amount decimal(20,6) DEFAULT 0, debit_credit int DEFAULT 0,
  KEY ix_et_extra_cost_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Physical stock counted (Save_PhysicalStockTaking): one row per item counted under the count (master_id) of a location and warehouse on a date.
CREATE TABLE tr_physical_stock (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), master_id char(36), description varchar(100),
  location_id char(36), warehouse_id char(36), master_type int DEFAULT 0, as_on datetime, item_id char(36), sub_item_id char(36), serial_no varchar(50),
  qty decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, gpack_qty decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0,
  KEY ix_tr_physical_stock_0 (company_id), KEY ix_tr_physical_stock_1 (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Fixed assets by number (SaveEtAssetDetail): the document that made them (inventory to asset, opening), cost, depreciation to start from and months left.
CREATE TABLE et_asset_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), item_id char(36), vid char(36), vtype int DEFAULT 0,
  vno varchar(100), vdate datetime, asset_no varchar(50), asset_prefix varchar(20), asset_num int DEFAULT 0, asset_item_id char(36),
  cost decimal(20,6) DEFAULT 0, opening_depreciation decimal(20,6) DEFAULT 0, depreciation_month int DEFAULT 0, branch_id char(36), bill_no varchar(50),
  bill_date datetime, vendor_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, KEY ix_et_asset_detail_0 (company_id, vid),
  KEY ix_et_asset_detail_1 (asset_no), KEY ix_et_asset_detail_2 (asset_item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Who or where holds an asset (SaveEtAssetHandPosition): its attributes (mst_fixed_asset_attributes) from a date on.
CREATE TABLE et_asset_hand_position (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), item_id char(36), vid char(36), vtype int DEFAULT 0,
  vno varchar(100), vdate datetime, asset_no varchar(50), asset_item_id char(36), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36),
  attribute4_id char(36), attribute5_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, KEY ix_et_asset_hand_position_0 (company_id, vid),
  KEY ix_et_asset_hand_position_1 (asset_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The monthly depreciation of an asset, one row per month end (SaveEtAssetDepreciation).
CREATE TABLE et_asset_depreciation (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), item_id char(36), vid char(36), vtype int DEFAULT 0,
  asset_no varchar(50), asset_item_id char(36), amount decimal(20,6) DEFAULT 0, vdate datetime, cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, dated datetime,
  KEY ix_et_asset_depreciation_0 (company_id, vid), KEY ix_et_asset_depreciation_1 (asset_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Bills of material: the raw materials (rm_*) a quantity of a finished item (finish_*) is made of, one row per material under the bill (master_id).
-- rate, print_description and attribute1..5_id of a material are copied onto the lines of a process issue request (SaveProcessIssueRequest).
CREATE TABLE tr_bom (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), master_id char(36), vtype int DEFAULT 0,
  branch_id char(36), name varchar(200), finish_item_id char(36), finish_sub_item_id char(36), finish_unit_id char(36),
  finish_qty decimal(20,6) DEFAULT 0, rm_item_id char(36), rm_sub_item_id char(36), rm_unit_id char(36), rm_qty decimal(20,6) DEFAULT 0,
  `sequence` int DEFAULT 0, remark varchar(250), approval_status int DEFAULT 0, prefix varchar(100), num int DEFAULT 0, suffix varchar(100),
  vno varchar(100), vdate datetime, amount decimal(20,6) DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0, user_id char(36),
  document_status int DEFAULT 0, cancel_flag int DEFAULT 0, inactive int DEFAULT 0, sync_state int DEFAULT 0,
  rate decimal(20,6) DEFAULT 0, print_description varchar(500), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36),
  attribute4_id char(36), attribute5_id char(36), KEY ix_tr_bom_0 (company_id, vdate),
  KEY ix_tr_bom_1 (master_id), KEY ix_tr_bom_2 (finish_item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- TDS return ids the Express TDS service gave per deductor, year, quarter and form (SaveTDSReturnID).
CREATE TABLE log_tds_return (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), deductor_id varchar(40), return_year int DEFAULT 0,
  quarter int DEFAULT 0, form_type varchar(10), return_id varchar(40), KEY ix_log_tds_return_0 (company_id), KEY ix_log_tds_return_1 (deductor_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Sales rates of barcodes changed by hand (LogBarcodeRate): old and new rate, who changed them.
CREATE TABLE log_barcode_rate (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), sync_state int DEFAULT 0, user_id char(36), barcode varchar(45),
  item_id char(36), attrib_id_1 char(36), attrib_id_2 char(36), attrib_id_3 char(36), attrib_id_4 char(36), attrib_id_5 char(36),
  old_sales_rate decimal(20,6) DEFAULT 0, new_sales_rate decimal(20,6) DEFAULT 0, KEY ix_log_barcode_rate_0 (company_id),
  KEY ix_log_barcode_rate_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Certificates of tax a customer withheld from its payments (UpdateWithholdTaxCertificate): receipt, bill, certificate number, date and amount.
CREATE TABLE tr_withhold_tax_certificate (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), party_id char(36), receipt_id char(36),
  receipt_date datetime, bill_id char(36), certificate_no varchar(100), certificate_date datetime, certificate_amount decimal(20,6) DEFAULT 0,
  sync_state int DEFAULT 0, KEY ix_tr_withhold_tax_certificate_0 (company_id), KEY ix_tr_withhold_tax_certificate_1 (party_id, receipt_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Orders taken as text (a message with the customer, address and items) shown beside POS orders (GetTextOrder).
CREATE TABLE tr_text_order (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vdate datetime, party varchar(200),
  phone varchar(50), pin varchar(20), address varchar(500), item_name varchar(500), qty decimal(20,6) DEFAULT 0, order_status int DEFAULT 0,
  longitude varchar(50), latitude varchar(50), sync_state int DEFAULT 0, KEY ix_tr_text_order_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Cashew production plans of raw nut received (SaveEtCashewProductionPlanning; parent_detail_id the received stock line).
CREATE TABLE pbp_rcn_tr_prod_plan (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), vtype int DEFAULT 0,
  prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, parent_detail_id char(36),
  planned_qty decimal(20,6) DEFAULT 0, project_out_turn_cutting decimal(20,6) DEFAULT 0, cutting_section_pcs int DEFAULT 0,
  peeling_section_pcs int DEFAULT 0, husk_percentage decimal(20,6) DEFAULT 0, shortage decimal(20,6) DEFAULT 0,
  whites_percentage decimal(20,6) DEFAULT 0, project_out_turn_final decimal(20,6) DEFAULT 0, approval_status int DEFAULT 0, remark varchar(250),
  item_id char(36), document_status int DEFAULT 0, cancel_flag int DEFAULT 0, sync_state int DEFAULT 0,
  KEY ix_pbp_rcn_tr_prod_plan_0 (company_id, vdate), KEY ix_pbp_rcn_tr_prod_plan_1 (parent_detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Boiling of raw nut lots (SaveEtCashewProductionBoiling; parent_detail_id the received stock line, the lot is this row).
CREATE TABLE pbp_rcn_tr_prod_boil (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), vtype int DEFAULT 0,
  prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, parent_detail_id char(36),
  lot_qty decimal(20,6) DEFAULT 0, output_qty decimal(20,6) DEFAULT 0, open_rcn_per int DEFAULT 0, approval_status int DEFAULT 0, remark varchar(250),
  item_id char(36), boiler_id char(36), document_status int DEFAULT 0, cancel_flag int DEFAULT 0, sync_state int DEFAULT 0,
  KEY ix_pbp_rcn_tr_prod_boil_0 (company_id, vdate), KEY ix_pbp_rcn_tr_prod_boil_1 (parent_detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Cutting of boiled lots (SaveEtCashewProductionCutting; parent_detail_id the boiling row, grn_detail_id the received line).
CREATE TABLE pbp_rcn_tr_prod_cutting (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), vtype int DEFAULT 0,
  prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, parent_detail_id char(36),
  issue_qty decimal(20,6) DEFAULT 0, opening_uncut decimal(20,6) DEFAULT 0, opening_unscoop decimal(20,6) DEFAULT 0, whole_qty decimal(20,6) DEFAULT 0,
  split_qty decimal(20,6) DEFAULT 0, uncut_qty decimal(20,6) DEFAULT 0, unscoop_qty decimal(20,6) DEFAULT 0, rejection_qty decimal(20,6) DEFAULT 0,
  total_kernal_output decimal(20,6) DEFAULT 0, shell_qty decimal(20,6) DEFAULT 0, net_lot_qty decimal(20,6) DEFAULT 0,
  kernel_per decimal(20,6) DEFAULT 0, lbs decimal(20,6) DEFAULT 0, boys int DEFAULT 0, ladies int DEFAULT 0, approval_status int DEFAULT 0,
  remark varchar(250), item_id char(36), grn_detail_id char(36), ladies2 int DEFAULT 0, boiler_id char(36), document_status int DEFAULT 0,
  cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, KEY ix_pbp_rcn_tr_prod_cutting_0 (company_id, vdate),
  KEY ix_pbp_rcn_tr_prod_cutting_1 (parent_detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Drying (borma) of cut kernels (SaveEtCashewProductionHumidityBorma; parent_detail_id the cutting row, lot_id the boiling row).
CREATE TABLE pbp_rcn_tr_prod_humidity (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), vtype int DEFAULT 0,
  prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, parent_detail_id char(36), item_id char(36),
  grn_detail_id char(36), whole_qty decimal(20,6) DEFAULT 0, split_qty decimal(20,6) DEFAULT 0, whole_input decimal(20,6) DEFAULT 0,
  whole_output decimal(20,6) DEFAULT 0, whole_shortage decimal(20,6) DEFAULT 0, whole_shortage_per decimal(20,6) DEFAULT 0,
  split_input decimal(20,6) DEFAULT 0, split_output decimal(20,6) DEFAULT 0, split_shortage decimal(20,6) DEFAULT 0,
  split_shortage_per decimal(20,6) DEFAULT 0, approval_status int DEFAULT 0, remark varchar(250), lot_id char(36), document_status int DEFAULT 0,
  cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, KEY ix_pbp_rcn_tr_prod_humidity_0 (company_id, vdate),
  KEY ix_pbp_rcn_tr_prod_humidity_1 (parent_detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Peeling of dried kernels (SaveEtCashewProductionPeeling; parent_detail_id the humidity row).
CREATE TABLE pbp_rcn_tr_prod_peeling (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), vtype int DEFAULT 0,
  prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, parent_detail_id char(36), item_id char(36),
  grn_detail_id char(36), lot_id char(36), whole_input decimal(20,6) DEFAULT 0, whole_whole decimal(20,6) DEFAULT 0,
  whole_whole_per decimal(20,6) DEFAULT 0, whole_split decimal(20,6) DEFAULT 0, whole_split_per decimal(20,6) DEFAULT 0,
  whole_chura decimal(20,6) DEFAULT 0, whole_chura_per decimal(20,6) DEFAULT 0, whole_husk decimal(20,6) DEFAULT 0,
  whole_husk_per decimal(20,6) DEFAULT 0, split_input decimal(20,6) DEFAULT 0, split_split decimal(20,6) DEFAULT 0,
  split_split_per decimal(20,6) DEFAULT 0, split_chura decimal(20,6) DEFAULT 0, split_chura_per decimal(20,6) DEFAULT 0,
  split_husk decimal(20,6) DEFAULT 0, split_husk_per decimal(20,6) DEFAULT 0, approval_status int DEFAULT 0, remark varchar(250),
  document_status int DEFAULT 0, cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, KEY ix_pbp_rcn_tr_prod_peeling_0 (company_id, vdate),
  KEY ix_pbp_rcn_tr_prod_peeling_1 (parent_detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Grading of peeled kernels into bins (SaveEtCashewProductionNanoGrading; parent_detail_id the peeling row).
CREATE TABLE pbp_rcn_tr_prod_grading (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), branch_id char(36), vtype int DEFAULT 0,
  prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime, parent_detail_id char(36), item_id char(36),
  grn_detail_id char(36), lot_id char(36), whole_input decimal(20,6) DEFAULT 0, bin1_qty decimal(20,6) DEFAULT 0, bin1_per decimal(20,6) DEFAULT 0,
  bin2_qty decimal(20,6) DEFAULT 0, bin2_per decimal(20,6) DEFAULT 0, bin3_qty decimal(20,6) DEFAULT 0, bin3_per decimal(20,6) DEFAULT 0,
  bin4_qty decimal(20,6) DEFAULT 0, bin4_per decimal(20,6) DEFAULT 0, bin5_qty decimal(20,6) DEFAULT 0, bin5_per decimal(20,6) DEFAULT 0,
  bin6_qty decimal(20,6) DEFAULT 0, bin6_per decimal(20,6) DEFAULT 0, bin7_qty decimal(20,6) DEFAULT 0, bin7_per decimal(20,6) DEFAULT 0,
  bin8_qty decimal(20,6) DEFAULT 0, bin8_per decimal(20,6) DEFAULT 0, split_qty decimal(20,6) DEFAULT 0, split_per decimal(20,6) DEFAULT 0,
  chura_qty decimal(20,6) DEFAULT 0, chura_per decimal(20,6) DEFAULT 0, husk_qty decimal(20,6) DEFAULT 0, husk_per decimal(20,6) DEFAULT 0,
  loss_qty decimal(20,6) DEFAULT 0, loss_per decimal(20,6) DEFAULT 0, approval_status int DEFAULT 0, remark varchar(250), document_status int DEFAULT 0,
  cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, KEY ix_pbp_rcn_tr_prod_grading_0 (company_id, vdate),
  KEY ix_pbp_rcn_tr_prod_grading_1 (parent_detail_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of bank statements taken for reconciliation (SaveBankStatement; bank_id the bank ledger, trans_id the bank reference).
CREATE TABLE log_bank_statement (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), bank_id char(36), txn_date datetime,
  debit_credit int DEFAULT 0, amount decimal(20,6) DEFAULT 0, cheque_no varchar(50), value_date datetime, remark varchar(500), trans_id varchar(100),
  type varchar(50), branch_id char(36), sync_state int DEFAULT 0, KEY ix_log_bank_statement_0 (company_id),
  KEY ix_log_bank_statement_1 (bank_id, txn_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Loyalty points earned and redeemed by POS customers (SaveEtLoyaltyPoints; earn_redeem 0 earned, 1 redeemed; vid the invoice or, for the opening points, the customer).
CREATE TABLE et_loyalty_point (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, vid char(36),
  vno varchar(100), counter_id char(36), party_id char(36), card_type_id char(36), earn_redeem int DEFAULT 0, vdate datetime,
  points decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0, KEY ix_et_loyalty_point_0 (company_id, vid), KEY ix_et_loyalty_point_1 (party_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Items customers asked for that were not in stock (SaveWanting), until processed (ProcessWanting).
CREATE TABLE log_wanting (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), item_id char(36), item_name varchar(200),
  processed int DEFAULT 0, processed_at datetime, sync_state int DEFAULT 0, KEY ix_log_wanting_0 (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Requests to issue material to production for a day and category (SaveProcessIssueRequest): the item, the quantity asked and the quantity produced now.
CREATE TABLE tr_process_issue_request (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), for_date datetime, category_id char(36),
  item_id char(36), qty decimal(20,6) DEFAULT 0, produced_now decimal(20,6) DEFAULT 0, sync_state int DEFAULT 0,
  KEY ix_tr_process_issue_request_0 (company_id), KEY ix_tr_process_issue_request_1 (for_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Opening balances of POS customers by counter (SavePOSCustomerOpening).
CREATE TABLE et_pos_customer_opening (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), counter_id char(36), pos_party_id char(36),
  vdate datetime, amount decimal(20,6) DEFAULT 0, debit_credit int DEFAULT 0, remark varchar(500), sync_state int DEFAULT 0,
  KEY ix_et_pos_customer_opening_0 (company_id, vdate), KEY ix_et_pos_customer_opening_1 (counter_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Jobcards: an item brought in for service (service_item_id, what is wrong, what came with it), the services and parts on it (tr_jobcard_detail), closed when done.
CREATE TABLE tr_jobcard (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(500), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, accessories_received varchar(250),
  account_manager_id char(36), category_id char(36), closed int DEFAULT 0, customer_id char(36), description_of_item varchar(250),
  estimation_given decimal(20,6) DEFAULT 0, estimation_labour decimal(20,6) DEFAULT 0, expected_delivery_datetime datetime, issue_reported varchar(500),
  ref_date datetime, ref_no varchar(100), remark_on_item_condition varchar(250), salesman_id char(36), service_item_id char(36), warehouse_id char(36),
  closed_date datetime, KEY ix_tr_jobcard_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Services and parts of jobcards.
CREATE TABLE tr_jobcard_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, branch_id char(36), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36), attribute4_id char(36),
  attribute5_id char(36), gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0,
  effective_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, advance_amount decimal(20,6) DEFAULT 0, barcode varchar(45),
  bundle_parent_id char(36), bundle_qty decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, cess_rate decimal(20,6) DEFAULT 0,
  cgst_ledger_id char(36), cgst_tax_amount decimal(20,6) DEFAULT 0, cgst_tax_rate decimal(20,6) DEFAULT 0, dealer_markup_per decimal(20,6) DEFAULT 0,
  dealer_rate decimal(20,6) DEFAULT 0, document_misc1_value decimal(20,6) DEFAULT 0, document_misc2_value decimal(20,6) DEFAULT 0,
  document_misc3_value decimal(20,6) DEFAULT 0, einvoice_description varchar(250), free_qty decimal(20,6) DEFAULT 0,
  grand_pack_qty decimal(20,6) DEFAULT 0, grand_pack_unit_id char(36), gross decimal(20,6) DEFAULT 0, igst_ledger_id char(36),
  igst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, item_id char(36), item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100),
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, line_level_barcode varchar(100), markup_percentage decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0, other_cess_amount decimal(20,6) DEFAULT 0,
  other_cess_rate decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), posting_gl_id char(36),
  print_description varchar(600), project_id char(36), project_activity_id char(36), promo_discount_qty decimal(20,6) DEFAULT 0,
  promo_discount_value decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0, remark varchar(500), rev_cgst_ledger_id char(36),
  rev_cgst_tax_amount decimal(20,6) DEFAULT 0, rev_igst_ledger_id char(36), rev_igst_tax_amount decimal(20,6) DEFAULT 0, rev_sgst_ledger_id char(36),
  rev_sgst_tax_amount decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, sales_return int DEFAULT 0,
  salesman_id char(36), service_date datetime, service_location varchar(100), sgst_ledger_id char(36), sgst_tax_amount decimal(20,6) DEFAULT 0,
  sgst_tax_rate decimal(20,6) DEFAULT 0, site_id char(36), state_cess_amount decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  sub_item_id char(36), tare decimal(20,6) DEFAULT 0, tax_id char(36), tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  taxable decimal(20,6) DEFAULT 0, unit_id char(36), warehouse_id char(36), wholesale_markup_per decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, work_order_id char(36), sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL,
  KEY ix_tr_jobcard_detail_0 (company_id, vid), KEY ix_tr_jobcard_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Material issued to or taken back from jobcards (jobcard_id), and dismantled.
CREATE TABLE tr_jobcard_material (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, branch_id char(36),
  approval_status int DEFAULT 0, document_status int DEFAULT 0, currency_code varchar(10), conv_rate decimal(20,6) DEFAULT 0,
  amount decimal(20,6) DEFAULT 0, user_id char(36), prefix varchar(100), num int DEFAULT 0, suffix varchar(100), vno varchar(100), vdate datetime,
  remark varchar(500), udf1 varchar(100), udf2 varchar(100), udf3 varchar(100), udf4 varchar(100), udf5 varchar(100), ledger_attribute1_id char(36),
  ledger_attribute2_id char(36), ledger_attribute3_id char(36), ledger_attribute4_id char(36), ledger_attribute5_id char(36),
  cur_bill_amount decimal(20,6) DEFAULT 0, tds_gl_id char(36), cancel_flag int DEFAULT 0, sync_state int DEFAULT 0, jobcard_id char(36),
  party_id char(36), warehouse_id char(36), category_id char(36), salesman_id char(36), KEY ix_tr_jobcard_material_0 (company_id, vdate),
  KEY ix_tr_jobcard_material_1 (jobcard_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Lines of tr_jobcard_material.
CREATE TABLE tr_jobcard_material_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, branch_id char(36), attribute1_id char(36), attribute2_id char(36), attribute3_id char(36), attribute4_id char(36),
  attribute5_id char(36), gpack_unit_id char(36), gpack_qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0,
  effective_rate decimal(20,6) DEFAULT 0, mark_up decimal(20,6) DEFAULT 0, advance_amount decimal(20,6) DEFAULT 0, barcode varchar(45),
  bundle_parent_id char(36), bundle_qty decimal(20,6) DEFAULT 0, cess_amount decimal(20,6) DEFAULT 0, cess_rate decimal(20,6) DEFAULT 0,
  cgst_ledger_id char(36), cgst_tax_amount decimal(20,6) DEFAULT 0, cgst_tax_rate decimal(20,6) DEFAULT 0, dealer_markup_per decimal(20,6) DEFAULT 0,
  dealer_rate decimal(20,6) DEFAULT 0, document_misc1_value decimal(20,6) DEFAULT 0, document_misc2_value decimal(20,6) DEFAULT 0,
  document_misc3_value decimal(20,6) DEFAULT 0, einvoice_description varchar(250), free_qty decimal(20,6) DEFAULT 0,
  grand_pack_qty decimal(20,6) DEFAULT 0, grand_pack_unit_id char(36), gross decimal(20,6) DEFAULT 0, igst_ledger_id char(36),
  igst_tax_amount decimal(20,6) DEFAULT 0, igst_tax_rate decimal(20,6) DEFAULT 0, item_id char(36), item_master_udf1 varchar(100),
  item_master_udf2 varchar(100), item_master_udf3 varchar(100), item_master_udf4 varchar(100), item_master_udf5 varchar(100),
  less_adv_claimed_amt decimal(20,6) DEFAULT 0, line_level_barcode varchar(100), markup_percentage decimal(20,6) DEFAULT 0,
  misc1_rate decimal(20,6) DEFAULT 0, misc1_value decimal(20,6) DEFAULT 0, misc2_rate decimal(20,6) DEFAULT 0, misc2_value decimal(20,6) DEFAULT 0,
  misc3_rate decimal(20,6) DEFAULT 0, misc3_value decimal(20,6) DEFAULT 0, mrp decimal(20,6) DEFAULT 0, other_cess_amount decimal(20,6) DEFAULT 0,
  other_cess_rate decimal(20,6) DEFAULT 0, pack_qty decimal(20,6) DEFAULT 0, pack_unit_id char(36), posting_gl_id char(36),
  print_description varchar(600), project_id char(36), project_activity_id char(36), promo_discount_qty decimal(20,6) DEFAULT 0,
  promo_discount_value decimal(20,6) DEFAULT 0, qty decimal(20,6) DEFAULT 0, remark varchar(500), rev_cgst_ledger_id char(36),
  rev_cgst_tax_amount decimal(20,6) DEFAULT 0, rev_igst_ledger_id char(36), rev_igst_tax_amount decimal(20,6) DEFAULT 0, rev_sgst_ledger_id char(36),
  rev_sgst_tax_amount decimal(20,6) DEFAULT 0, ri_tag int DEFAULT 0, sales_rate decimal(20,6) DEFAULT 0, sales_return int DEFAULT 0,
  salesman_id char(36), service_date datetime, service_location varchar(100), sgst_ledger_id char(36), sgst_tax_amount decimal(20,6) DEFAULT 0,
  sgst_tax_rate decimal(20,6) DEFAULT 0, site_id char(36), state_cess_amount decimal(20,6) DEFAULT 0, state_cess_rate decimal(20,6) DEFAULT 0,
  sub_item_id char(36), tare decimal(20,6) DEFAULT 0, tax_id char(36), tax_amount decimal(20,6) DEFAULT 0, tax_rate decimal(20,6) DEFAULT 0,
  taxable decimal(20,6) DEFAULT 0, unit_id char(36), warehouse_id char(36), wholesale_markup_per decimal(20,6) DEFAULT 0,
  wholesale_rate decimal(20,6) DEFAULT 0, work_order_id char(36), sync_state int DEFAULT 0, `sequence` int AS (sr_no) VIRTUAL,
  KEY ix_tr_jobcard_material_detail_0 (company_id, vid), KEY ix_tr_jobcard_material_detail_1 (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Serial numbers of serial-range items written off as wastage (serial_no a number of the range).
CREATE TABLE tr_multi_detail_wastage (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vtype int DEFAULT 0, vid char(36),
  detail_id char(36), item_id char(36), serial_no bigint, branch_id char(36), warehouse_id char(36), vdate datetime, sync_state int DEFAULT 0,
  KEY ix_tr_multi_detail_wastage_0 (company_id, vid), KEY ix_tr_multi_detail_wastage_1 (item_id, serial_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Functions the inline SQL calls.
DELIMITER $$

-- Quantity of an item in stock on a date (receipts less issues; a cancelled document's reversal
-- nets out), at a branch and warehouse when given (''/empty id: all), without the document being
-- edited (p_vid) and without stock lying with job workers.
CREATE FUNCTION GetItemBalance(p_enterprise_id varchar(36), p_company_id varchar(36), p_item_id varchar(36), p_branch_id varchar(36),
  p_warehouse_id varchar(36), p_vid varchar(36), p_vdate datetime) RETURNS decimal(20,6) READS SQL DATA
BEGIN
  RETURN (SELECT ifnull(sum(case when s.ri_tag = 0 then s.qty else -s.qty end), 0) FROM et_stock s
    WHERE s.company_id = p_company_id AND s.item_id = p_item_id AND s.vdate <= p_vdate AND ifnull(s.with_jobber, 0) = 0
      AND (ifnull(p_branch_id, '') IN ('', '00000000-0000-0000-0000-000000000000') OR s.branch_id = p_branch_id)
      AND (ifnull(p_warehouse_id, '') IN ('', '00000000-0000-0000-0000-000000000000') OR s.warehouse_id = p_warehouse_id)
      AND (ifnull(p_vid, '') IN ('', '00000000-0000-0000-0000-000000000000') OR s.vid <> p_vid));
END$$

-- Rate of a quantity of an item in stock on a date by the company's valuation method (0 FIFO: the
-- latest receipts make up the stock; 1 LIFO: the receipts the issues left, each issue taking the latest;
-- 4 moving average: average carried through receipts and issues in date order; others: weighted average of receipts). Receipts are
-- valued at their cost price (the effective rate; a sales return's cost as the stock posting sets it), plus the extra cost booked on them
-- when p_with_extra_cost is 1. p_qty 0 values the whole balance. Job worker stock is valued when
-- p_with_jobber is 1 (of p_party_id when given).
CREATE FUNCTION GetStockValuationFinal(p_enterprise_id varchar(36), p_company_id varchar(36), p_item_id varchar(36), p_sub_item_id varchar(36),
  p_branch_id varchar(36), p_warehouse_id varchar(36), p_party_id varchar(36), p_with_jobber int, p_vid varchar(36), p_to_date datetime,
  p_method int, p_with_extra_cost int, p_qty decimal(20,6)) RETURNS decimal(20,6) READS SQL DATA
BEGIN
  DECLARE v_done int DEFAULT 0;
  DECLARE v_ri int; DECLARE v_qty decimal(20,6); DECLARE v_rate decimal(20,6);
  DECLARE v_need decimal(20,6); DECLARE v_take decimal(20,6);
  DECLARE v_total_qty decimal(20,6) DEFAULT 0; DECLARE v_total_value decimal(20,6) DEFAULT 0;
  DECLARE v_bal decimal(20,6); DECLARE v_low decimal(20,6);
  DECLARE cur_new CURSOR FOR SELECT qty, rate FROM tmp_valuation WHERE ri_tag = 0 ORDER BY vdate DESC, seq DESC;
  DECLARE cur_back CURSOR FOR SELECT ri_tag, qty, rate FROM tmp_valuation ORDER BY seq DESC;
  DECLARE cur_all CURSOR FOR SELECT ri_tag, qty, rate FROM tmp_valuation ORDER BY vdate, ri_tag, seq;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_done = 1;

  CREATE TEMPORARY TABLE IF NOT EXISTS tmp_valuation (seq int, vdate datetime, ri_tag int, qty decimal(20,6), rate decimal(20,6), stamp varchar(64));
  DELETE FROM tmp_valuation;
  INSERT INTO tmp_valuation (seq, vdate, ri_tag, qty, rate, stamp)
  SELECT 0, s.vdate, s.ri_tag, s.qty,
    (case when s.cost_price <> 0 then s.cost_price when s.effective_rate <> 0 then s.effective_rate when s.qty <> 0 then s.amount / s.qty else 0 end)
    + (case when p_with_extra_cost = 1 and s.ri_tag = 0 and s.qty <> 0 then ifnull((select sum(case when x.debit_credit = 0 then x.amount else -x.amount end)
        from et_extra_cost x where x.company_id = s.company_id and x.po_detail_id = s.detail_id), 0) / s.qty else 0 end), concat(s.updated_at, s.id)
  FROM et_stock s
  WHERE s.company_id = p_company_id AND s.item_id = p_item_id AND s.vdate <= p_to_date AND ifnull(s.cancel_flag, 0) = 0
    AND NOT EXISTS (SELECT 1 FROM et_stock c WHERE c.company_id = s.company_id AND c.vid = s.vid AND c.cancel_flag = 1)
    AND (ifnull(p_sub_item_id, '') IN ('', '00000000-0000-0000-0000-000000000000') OR s.sub_item_id = p_sub_item_id)
    AND (ifnull(p_branch_id, '') IN ('', '00000000-0000-0000-0000-000000000000') OR s.branch_id = p_branch_id)
    AND (ifnull(p_warehouse_id, '') IN ('', '00000000-0000-0000-0000-000000000000') OR s.warehouse_id = p_warehouse_id)
    AND (ifnull(p_party_id, '') IN ('', '00000000-0000-0000-0000-000000000000') OR s.party_id = p_party_id)
    AND ifnull(s.with_jobber, 0) = ifnull(p_with_jobber, 0)
    AND (ifnull(p_vid, '') IN ('', '00000000-0000-0000-0000-000000000000') OR s.vid <> p_vid);
  SET @valuation_seq = 0;
  -- A day's receipts, then its issues, each as recorded (GetStockValuation walks them alike).
  UPDATE tmp_valuation SET seq = (@valuation_seq := @valuation_seq + 1) ORDER BY vdate, ri_tag, stamp;

  SET v_need = ifnull(p_qty, 0);
  IF v_need <= 0 THEN
    SET v_need = (SELECT ifnull(sum(case when ri_tag = 0 then qty else -qty end), 0) FROM tmp_valuation);
  END IF;

  IF p_method = 4 THEN
    OPEN cur_all;
    moving: LOOP
      FETCH cur_all INTO v_ri, v_qty, v_rate;
      IF v_done = 1 THEN LEAVE moving; END IF;
      IF v_ri = 0 THEN
        SET v_total_value = v_total_value + v_qty * v_rate, v_total_qty = v_total_qty + v_qty;
      ELSEIF v_total_qty > 0 THEN
        SET v_total_value = v_total_value - v_qty * (v_total_value / v_total_qty), v_total_qty = v_total_qty - v_qty;
      END IF;
    END LOOP;
    CLOSE cur_all;
  ELSEIF p_method = 0 OR p_method = 1 THEN
    IF p_method = 0 THEN OPEN cur_new; ELSE
      OPEN cur_back;
      SET v_bal = (SELECT ifnull(sum(case when ri_tag = 0 then qty else -qty end), 0) FROM tmp_valuation), v_low = v_bal;
    END IF;
    layers: LOOP
      IF v_need <= 0 THEN LEAVE layers; END IF;
      IF p_method = 0 THEN FETCH cur_new INTO v_qty, v_rate; ELSE FETCH cur_back INTO v_ri, v_qty, v_rate; END IF;
      IF v_done = 1 THEN LEAVE layers; END IF;
      IF p_method = 1 THEN
        -- LIFO, from the last row back: a receipt is held for what the stock never fell below from it on over what stood before it.
        SET v_low = least(v_low, v_bal), v_bal = v_bal - case when v_ri = 0 then v_qty else -v_qty end;
        SET v_qty = case when v_ri = 0 then least(v_qty, greatest(v_low - v_bal, 0)) else 0 end;
      END IF;
      SET v_take = least(v_qty, v_need);
      SET v_total_value = v_total_value + v_take * v_rate, v_total_qty = v_total_qty + v_take, v_need = v_need - v_take;
    END LOOP;
    IF p_method = 0 THEN CLOSE cur_new; ELSE CLOSE cur_back; END IF;
  ELSE
    SELECT ifnull(sum(qty * rate), 0), ifnull(sum(qty), 0) INTO v_total_value, v_total_qty FROM tmp_valuation WHERE ri_tag = 0;
  END IF;
  DELETE FROM tmp_valuation;
  RETURN case when v_total_qty > 0 then round(v_total_value / v_total_qty, 6) else 0 end;
END$$

-- Month of a date as the monthly reports head their columns (Apr-24).
CREATE FUNCTION GetMonth(p_date datetime) RETURNS varchar(10) DETERMINISTIC
BEGIN
  RETURN date_format(p_date, '%b-%y');
END$$

DELIMITER ;
