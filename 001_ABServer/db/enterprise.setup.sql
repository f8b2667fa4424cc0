-- The enterprise database, setup area: the predefined print formats every enterprise may use
-- (the enterprise's own formats are ab_print_format of the company database).

CREATE TABLE ab_print_format (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  name varchar(100) NULL,
  new_name varchar(100) NULL,
  description varchar(200) NULL,
  vtype int NOT NULL DEFAULT 0,
  format_data longblob NULL,
  predefined int NOT NULL DEFAULT 1,
  print_type int NOT NULL DEFAULT 0,
  next_format_id char(36) NULL,
  inactive int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_ab_print_format_vtype (vtype)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The predefined format of each document the print data is made for and of each report printed from its menu
-- (vtype: the menu's number), laid out plainly: every table of the data under the format's name (print type 2, built in).
INSERT INTO ab_print_format (id, name, vtype) VALUES
('00000000-0000-4000-8000-000000000001', 'Sales Estimate', 1),
('00000000-0000-4000-8000-000000000003', 'POS Sales Invoice', 3),
('00000000-0000-4000-8000-000000000004', 'Purchase Order', 4),
('00000000-0000-4000-8000-000000000005', 'Sales', 5),
('00000000-0000-4000-8000-000000000006', 'Sales Invoice', 6),
('00000000-0000-4000-8000-000000000007', 'Sales Order', 7),
('00000000-0000-4000-8000-000000000010', 'Purchase Invoice', 10),
('00000000-0000-4000-8000-000000000013', 'POS Order', 13),
('00000000-0000-4000-8000-000000000016', 'Sales Credit Note', 16),
('00000000-0000-4000-8000-000000000017', 'Sales Debit Note', 17),
('00000000-0000-4000-8000-000000000031', 'Purchase Requisition', 31),
('00000000-0000-4000-8000-000000000035', 'Delivery Challan', 35),
('00000000-0000-4000-8000-000000000036', 'Export Invoice', 36),
('00000000-0000-4000-8000-000000000037', 'Expense Journal', 37),
('00000000-0000-4000-8000-000000000058', 'Jobcard', 58),
('00000000-0000-4000-8000-000000000059', 'Journal', 59),
('00000000-0000-4000-8000-000000000062', 'Payment', 62),
('00000000-0000-4000-8000-000000000064', 'POS Alteration Delivery', 64),
('00000000-0000-4000-8000-000000000065', 'POS Alteration Order', 65),
('00000000-0000-4000-8000-000000000066', 'Purchase Debit Note', 66),
('00000000-0000-4000-8000-000000000067', 'Purchase Credit Note', 67),
('00000000-0000-4000-8000-000000000069', 'Receipt Voucher', 69),
('00000000-0000-4000-8000-000000000097', 'Material Issue Challan', 97),
('00000000-0000-4000-8000-000000000112', 'Transfer Journal', 112),
('00000000-0000-4000-8000-000000000118', 'Journal Voucher', 118),
('00000000-0000-4000-8000-000000000125', 'Cash Payment', 125),
('00000000-0000-4000-8000-000000000126', 'Cash Receipt', 126),
('00000000-0000-4000-8000-000000000128', 'Closing Voucher', 128),
('00000000-0000-4000-8000-000000000130', 'Expense Claim', 130),
('00000000-0000-4000-8000-000000000143', 'Inter Branch Dispatch Challan', 143),
('00000000-0000-4000-8000-000000000145', 'Inventory To Asset', 145),
('00000000-0000-4000-8000-000000000150', 'CRM Lead', 150),
('00000000-0000-4000-8000-000000000162', 'POS Receipt Voucher', 162),
('00000000-0000-4000-8000-000000000170', 'Restaurant KOT', 170),
('00000000-0000-4000-8000-000000000185', 'Employee Timesheet', 185),
('00000000-0000-4000-8000-000000000187', 'GST ITC Reversal', 187),
('00000000-0000-4000-8000-000000000209', 'Jobwork Issue', 209),
('00000000-0000-4000-8000-000000000304', 'Jobcard Material', 304),
('00000000-0000-4000-8000-000000000321', 'Payment Voucher', 321),
('00000000-0000-4000-8000-000000000328', 'GST Adjustment Voucher', 328),
('00000000-0000-4000-8000-000000000333', 'Inter Branch Stock Transfer', 333),
('00000000-0000-4000-8000-000000000375', 'Job Invoice', 375),
('00000000-0000-4000-8000-000000000380', 'Jobwork Receipt', 380),
('00000000-0000-4000-8000-000000000420', 'Production Issue', 420),
('00000000-0000-4000-8000-000000000437', 'Floor Stock Transfer', 437),
('00000000-0000-4000-8000-000000000465', 'Service Invoice', 465),
('00000000-0000-4000-8000-000000000630', 'Asset To Item Transfer', 630),
('00000000-0000-4000-8000-000000000639', 'Bill Of Material', 639),
('00000000-0000-4000-8000-000000000644', 'Bank Payment', 644),
('00000000-0000-4000-8000-000000000645', 'Bank Receipt', 645),
('00000000-0000-4000-8000-000000000650', 'Contract Emp Remark', 650),
('00000000-0000-4000-8000-000000000653', 'Leave Encash Leave', 653),
('00000000-0000-4000-8000-000000000655', 'Gross Project BOQ', 655),
('00000000-0000-4000-8000-000000000658', 'Leave Application', 658),
('00000000-0000-4000-8000-000000000662', 'Gross Project Request', 662),
('00000000-0000-4000-8000-000000002101', 'Customer Master', 2101),
('00000000-0000-4000-8000-000000002102', 'Supplier Master', 2102),
('00000000-0000-4000-8000-000000002167', 'Employee Master', 2167),
('00000000-0000-4000-8000-000000002178', 'Item Master', 2178),
('00000000-0000-4000-8000-000000002317', 'Purchase Pricelist', 2317),
('00000000-0000-4000-8000-000000002318', 'Sales Pricelist', 2318),
('00000000-0000-4000-8000-000000002399', 'Item Weighment', 2399),
('00000000-0000-4000-8000-000000003041', 'Pay Slip', 3041),
('00000000-0000-4000-8000-000000003046', 'Stock Statement For Bank', 3046),
('00000000-0000-4000-8000-000000003210', 'Loan Account Confirmation', 3210),
('00000000-0000-4000-8000-000000003220', 'Party Account Confirmation', 3220),
('00000000-0000-4000-8000-000000003221', 'Payment Reminder', 3221),
('00000000-0000-4000-8000-000000004004', 'GSTR-3B', 4004);
UPDATE ab_print_format SET description = concat(name, ' (default)'), predefined = 1, print_type = 2,
  format_data = concat('<?xml version="1.0" encoding="utf-8"?>\n<XtraReportsLayoutSerializer Ref="1" ControlType="DevExpress.XtraReports.UI.XtraReport" Name="', replace(name, ' ', ''), '" PaperKind="A4" />')
WHERE enterprise_id IS NULL AND format_data IS NULL;

-- WhatsApp plans bought by a company (status: 1 when the payment went through).
CREATE TABLE log_whatsapp_purchase (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  plan_id varchar(100) NULL,
  status int NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The TDS sections of the Income Tax Act (shared by every company): the rate a deduction takes, the return form
-- it is filed in (24Q salary, 26Q other payments) and the nature of payment the TDS return service files it under.
CREATE TABLE mst_tds_section (
  id char(36) NOT NULL PRIMARY KEY,
  name varchar(50) NULL,
  description varchar(200) NULL,
  rate decimal(20,6) NULL DEFAULT 0,
  form_type varchar(10) NULL,
  nature_of_payment varchar(20) NULL,
  effective_from date NULL,
  inactive int NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
INSERT INTO mst_tds_section (id, name, description, rate, form_type, nature_of_payment) VALUES
  ('7d1f0192-0000-4000-8000-000000000192', '192', 'Salary', 0, '24Q', '192'),
  ('7d1f194a-0000-4000-8000-00000000194a', '194A', 'Interest other than on securities', 10, '26Q', '194A'),
  ('7d1f194c-0000-4000-8000-00000000194c', '194C', 'Payment to contractors', 2, '26Q', '194C'),
  ('7d1f194d-0000-4000-8000-00000000194d', '194H', 'Commission or brokerage', 2, '26Q', '194H'),
  ('7d1f194e-0000-4000-8000-00000000194e', '194I', 'Rent of land, building or furniture', 10, '26Q', '194I(b)'),
  ('7d1f194f-0000-4000-8000-00000000194f', '194J', 'Fees for professional services', 10, '26Q', '194J(b)');
