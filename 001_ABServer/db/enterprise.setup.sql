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
