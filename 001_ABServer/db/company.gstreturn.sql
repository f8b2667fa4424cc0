-- The company database, GST returns area: returns filed from here, the figures of a month's
-- return as the portal gave them, and the suppliers' invoices of GSTR-2A/2B. Written from
-- DataAccess.Queries.GST.cs and ABGSPIntegrationService*.cs.

-- A return (filing_type: GSTR-1, 3B, 4, ...) of a GSTIN for a period, prepared for filing.
CREATE TABLE gstr_filing (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  filing_type int NOT NULL DEFAULT 0,
  from_date datetime NULL,
  to_date datetime NULL,
  gstn varchar(45) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_gstr_filing_company (company_id, filing_type, gstn)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The figures of a GSTIN's return of a month (GSTRReturnFileFigure) and their totals.
CREATE TABLE gstr_return_file_figure (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  gstn varchar(45) NULL,
  ret_month int NOT NULL DEFAULT 0,
  ret_year int NOT NULL DEFAULT 0,
  output_taxable_register decimal(20,6) NOT NULL DEFAULT 0,
  output_taxable_zero_rate decimal(20,6) NOT NULL DEFAULT 0,
  output_taxable_nil decimal(20,6) NOT NULL DEFAULT 0,
  output_igst decimal(20,6) NOT NULL DEFAULT 0,
  output_cgst decimal(20,6) NOT NULL DEFAULT 0,
  output_sgst decimal(20,6) NOT NULL DEFAULT 0,
  output_cess decimal(20,6) NOT NULL DEFAULT 0,
  input_import_goods_taxable decimal(20,6) NOT NULL DEFAULT 0,
  input_import_goods_igst decimal(20,6) NOT NULL DEFAULT 0,
  input_import_service_taxable decimal(20,6) NOT NULL DEFAULT 0,
  input_import_service_igst decimal(20,6) NOT NULL DEFAULT 0,
  input_rev_taxable decimal(20,6) NOT NULL DEFAULT 0,
  input_rev_igst decimal(20,6) NOT NULL DEFAULT 0,
  input_rev_cgst decimal(20,6) NOT NULL DEFAULT 0,
  input_rev_sgst decimal(20,6) NOT NULL DEFAULT 0,
  input_rev_cess decimal(20,6) NOT NULL DEFAULT 0,
  other_input_taxable decimal(20,6) NOT NULL DEFAULT 0,
  other_input_igst decimal(20,6) NOT NULL DEFAULT 0,
  other_input_cgst decimal(20,6) NOT NULL DEFAULT 0,
  other_input_sgst decimal(20,6) NOT NULL DEFAULT 0,
  other_input_cess decimal(20,6) NOT NULL DEFAULT 0,
  taxable_totals decimal(20,6) NOT NULL DEFAULT 0,
  tax_amount_totals decimal(20,6) NOT NULL DEFAULT 0,
  input_taxable_totals decimal(20,6) NOT NULL DEFAULT 0,
  input_tax_amount_totals decimal(20,6) NOT NULL DEFAULT 0,
  cess_totals decimal(20,6) NOT NULL DEFAULT 0,
  gst_edit_cess_total decimal(20,6) NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_gstr_return_file_figure_period (company_id, gstn, ret_year, ret_month)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Suppliers' invoices (and notes) of a month's GSTR-2A and GSTR-2B, one row per rate line.
CREATE TABLE taxpro_gstr2a (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  gstin varchar(45) NULL,
  upload_month int NOT NULL DEFAULT 0,
  upload_year int NOT NULL DEFAULT 0,
  ctin varchar(50) NULL,
  csamt decimal(20,6) NOT NULL DEFAULT 0,
  samt decimal(20,6) NOT NULL DEFAULT 0,
  rt decimal(20,6) NOT NULL DEFAULT 0,
  txval decimal(20,6) NOT NULL DEFAULT 0,
  camt decimal(20,6) NOT NULL DEFAULT 0,
  iamt decimal(20,6) NOT NULL DEFAULT 0,
  val decimal(20,6) NOT NULL DEFAULT 0,
  inv_typ varchar(10) NULL,
  pos varchar(10) NULL,
  idt datetime NULL,
  rchrg varchar(5) NULL,
  inum varchar(50) NULL,
  chksum varchar(70) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_taxpro_gstr2a_period (company_id, gstin, upload_year, upload_month),
  KEY ix_taxpro_gstr2a_invoice (ctin, inum)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE taxpro_gstr2b (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  gstin varchar(45) NULL,
  upload_month int NOT NULL DEFAULT 0,
  upload_year int NOT NULL DEFAULT 0,
  ctin varchar(50) NULL,
  csamt decimal(20,6) NOT NULL DEFAULT 0,
  samt decimal(20,6) NOT NULL DEFAULT 0,
  rt decimal(20,6) NOT NULL DEFAULT 0,
  txval decimal(20,6) NOT NULL DEFAULT 0,
  camt decimal(20,6) NOT NULL DEFAULT 0,
  iamt decimal(20,6) NOT NULL DEFAULT 0,
  val decimal(20,6) NOT NULL DEFAULT 0,
  inv_typ varchar(10) NULL,
  pos varchar(10) NULL,
  idt datetime NULL,
  rchrg varchar(5) NULL,
  inum varchar(50) NULL,
  itcavl varchar(70) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_taxpro_gstr2b_period (company_id, gstin, upload_year, upload_month),
  KEY ix_taxpro_gstr2b_invoice (ctin, inum)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
