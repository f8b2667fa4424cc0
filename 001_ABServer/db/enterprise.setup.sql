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
