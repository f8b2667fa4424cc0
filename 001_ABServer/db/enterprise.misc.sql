-- The enterprise database, miscellaneous area: client versions, offline logins, backup requests,
-- the licence manager. Written from DataAccess.Queries.Sync.cs / .Misc.cs.

-- A version of a client program published for download (client_type: ABClientType).
CREATE TABLE ab_version (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  client_type int NOT NULL DEFAULT 0,
  app_id varchar(100) NULL,
  file_name varchar(200) NULL,
  version_no varchar(20) NULL,
  release_note text NULL,
  KEY ix_ab_version_client (client_type, updated_at)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A login of an offline installation and how much it holds.
CREATE TABLE log_offline (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_name varchar(100) NULL,
  email varchar(100) NULL,
  phone varchar(45) NULL,
  version varchar(20) NULL,
  inv_count int NOT NULL DEFAULT 0,
  tra_count int NOT NULL DEFAULT 0,
  KEY ix_log_offline_enterprise (enterprise_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A backup of a company's data asked for (status: ABBackupRequestStatus).
CREATE TABLE log_backup_request (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  user_id char(36) NULL,
  status int NOT NULL DEFAULT 0,
  KEY ix_log_backup_request_status (status, updated_at)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A company deleted (DataMaintenance.DeleteCompany): which, of which enterprise, and by whom.
CREATE TABLE log_delete_company (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  delete_enterprise_id char(36) NULL,
  delete_company_id char(36) NULL,
  delete_company_code varchar(10) NULL,
  delete_company_name varchar(100) NULL,
  user_id char(36) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A crash of a desktop screen as the client reported it.
CREATE TABLE log_ui_crash (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  model varchar(50) NULL,
  exception varchar(500) NULL,
  ui_name varchar(50) NULL,
  function_name varchar(50) NULL,
  crash_date_time datetime NULL,
  value_on_watch text NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The licence last given to an offline installation of an enterprise (encrypted: its
-- subscriptions, licence mode and machine), kept so a later request is checked against it.
CREATE TABLE lic_license_manager (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NOT NULL,
  info blob NULL,
  UNIQUE KEY ux_lic_license_manager_enterprise (enterprise_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Licence orders of an enterprise (status 1 paid) and their lines: each line a product from
-- from_date, new or a renewal (read by the CRM reports and the not-using feedback schedule).
CREATE TABLE lic_order (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  vdate datetime NULL,
  enterprise_id char(36) NULL,
  status int NOT NULL DEFAULT 0,
  total decimal(20,6) NOT NULL DEFAULT 0,
  net_amount decimal(20,6) NOT NULL DEFAULT 0,
  discount decimal(20,6) NOT NULL DEFAULT 0,
  promo_discount decimal(20,6) NOT NULL DEFAULT 0,
  revenue decimal(20,6) NOT NULL DEFAULT 0,
  partner_code varchar(6) NULL,
  billing_state varchar(50) NULL,
  KEY ix_lic_order_enterprise (enterprise_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE lic_order_detail (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  order_id char(36) NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  product_type int NOT NULL DEFAULT 0,
  from_date date NULL,
  is_renewal int NOT NULL DEFAULT 0,
  amount decimal(20,6) NOT NULL DEFAULT 0,
  cancelled_on datetime NULL,
  KEY ix_lic_order_detail_order (order_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Postal codes with their city and state (the GST portal's addresses are completed from it).
CREATE TABLE ab_pincode (
  pincode varchar(10) NOT NULL,
  city varchar(100) NULL,
  state varchar(100) NULL,
  KEY ix_ab_pincode (pincode)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The contact and address of a partner enterprise (chartered accountant or partner registration), one row
-- an enterprise, replaced on save.
CREATE TABLE ent_partner_extension (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  first_name varchar(100) NULL,
  last_name varchar(100) NULL,
  email varchar(100) NULL,
  primary_phone varchar(50) NULL,
  company_name varchar(200) NULL,
  city varchar(100) NULL,
  state varchar(100) NULL,
  country varchar(100) NULL,
  pincode varchar(20) NULL,
  longitude varchar(50) NULL,
  latitude varchar(50) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The shared item catalogue GetItemForSalt searches without a company (by name, by salt, or the
-- items of the salt of items of a name): items with their group, category, salt and MRP; a new
-- company downloads items of its business from it (GetDownloadItemList, GetDownloadItemForSelectedIDs by numeric id).
CREATE TABLE mst_item (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  business varchar(100) NULL,
  name varchar(200) NULL,
  group_name varchar(200) NULL,
  category varchar(200) NULL,
  salt varchar(500) NULL,
  mrp decimal(20,6) NOT NULL DEFAULT 0,
  KEY ix_mst_item_name (name),
  KEY ix_mst_item_salt (salt)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
