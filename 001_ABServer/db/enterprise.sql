-- The enterprise database: tenants, their companies, users, subscriptions and the login/API logs.
-- Column names and types are those the server's queries read and write (DataAccess.Queries*.cs
-- and the inline SQL of the given files). Every query reaches these tables as enterprise.<table>,
-- so they answer whichever connection a caller's DatabaseType opens.

CREATE TABLE ent_enterprise (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_name varchar(100) NULL,
  enterprise_creation_mode int NOT NULL DEFAULT 0,
  title varchar(10) NULL,
  first_name varchar(50) NULL,
  last_name varchar(50) NULL,
  email_user_id varchar(50) NULL,
  phone_no varchar(50) NULL,
  city varchar(50) NULL,
  state varchar(50) NULL,
  country varchar(50) NULL,
  pincode varchar(10) NULL,
  business_name varchar(100) NULL,
  business_type int NOT NULL DEFAULT 0,
  db_name varchar(20) NULL,
  product_type int NOT NULL DEFAULT 0,
  partner_code varchar(6) NULL,
  partner_type int NOT NULL DEFAULT 0,
  partner_ab_category int NOT NULL DEFAULT 0,
  register_for int NOT NULL DEFAULT 0,
  referred_by varchar(10) NULL,
  referred_by_id char(36) NULL,
  sales_partner_id char(36) NULL,
  amc_upto datetime NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_ent_enterprise_email (email_user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One row per company of every enterprise (the company's own profile is ent_company of the
-- company database). code is the six-digit company code, unique over all enterprises.
CREATE TABLE ent_company (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NOT NULL,
  company_name varchar(100) NULL,
  business_type int NOT NULL DEFAULT 0,
  partner_type int NOT NULL DEFAULT 0,
  code varchar(10) NULL,
  offline_db_name varchar(20) NULL,
  inactive int NOT NULL DEFAULT 0,
  country varchar(50) NULL,
  state varchar(50) NULL,
  city varchar(50) NULL,
  pin varchar(10) NULL,
  express_gst_company varchar(50) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_ent_company_enterprise (enterprise_id),
  UNIQUE KEY ux_ent_company_code (code)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Login identities. email_verified is 1 for users made by a business (or by an administrator);
-- a self-registered user of a hosted site waits for the activation link (ent_link).
CREATE TABLE ent_user (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NOT NULL,
  login_name varchar(50) NOT NULL,
  email varchar(50) NULL,
  title varchar(10) NULL,
  first_name varchar(50) NULL,
  last_name varchar(50) NULL,
  phone_no varchar(50) NULL,
  partner_type int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0,
  email_verified int NOT NULL DEFAULT 0,
  default_company_id char(36) NULL,
  user_type int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  -- the user's e-mail as the backup reads it
  email_id varchar(50) AS (email) VIRTUAL,
  UNIQUE KEY ux_ent_user_login (login_name),
  KEY ix_ent_user_enterprise (enterprise_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Password history: a change adds a row, the newest row (password_date) is the valid one.
CREATE TABLE ent_user_password (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NOT NULL,
  user_id char(36) NOT NULL,
  password_date datetime NULL,
  password varchar(50) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_ent_user_password_user (user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE ent_user_company_mapping (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  user_id char(36) NOT NULL,
  company_id char(36) NOT NULL,
  enterprise_id char(36) NOT NULL,
  is_active int NOT NULL DEFAULT 1,
  is_default int NOT NULL DEFAULT 0,
  is_guest int NOT NULL DEFAULT 0,
  guest_email_verified int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_ent_ucm_user (user_id),
  KEY ix_ent_ucm_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A company's subscription periods; the one with the latest to_period is the current one.
CREATE TABLE ent_subscription (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NOT NULL,
  company_id char(36) NOT NULL,
  from_period datetime NULL,
  to_period datetime NULL,
  product_type int NOT NULL DEFAULT 0,
  partner_code varchar(50) NULL,
  is_trial int NOT NULL DEFAULT 0,
  allowed_users int NOT NULL DEFAULT 0,
  allowed_invoice int NOT NULL DEFAULT 0,
  allowed_item int NOT NULL DEFAULT 0,
  allowed_customer int NOT NULL DEFAULT 0,
  allowed_pos_invoice int NOT NULL DEFAULT 0,
  allowed_employee int NOT NULL DEFAULT 0,
  allowed_location int NOT NULL DEFAULT 0,
  is_international int NOT NULL DEFAULT 0,
  sms_balance_count int NOT NULL DEFAULT 0,
  KEY ix_ent_subscription_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Employees that log in to the self-service app with their phone number.
CREATE TABLE ent_user_employee (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NOT NULL,
  company_id char(36) NULL,
  name varchar(100) NULL,
  db_name varchar(20) NULL,
  phone_no varchar(50) NULL,
  login_password varchar(50) NULL,
  KEY ix_ent_user_employee_phone (phone_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Links mailed to users (activation and the like), valid for a day from valid_from.
CREATE TABLE ent_link (
  id char(36) NOT NULL PRIMARY KEY,
  user_id char(36) NULL,
  ref_id char(36) NULL,
  link_type int NOT NULL DEFAULT 0,
  link_data varchar(500) NULL,
  created_on datetime NULL,
  valid_from datetime NULL,
  status int NOT NULL DEFAULT 0,
  updated_at datetime NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- API keys given to an enterprise's own programs, and the calls made with them.
CREATE TABLE api_key_data (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NOT NULL,
  api_key varchar(36) NOT NULL,
  name varchar(100) NULL,
  inactive int NOT NULL DEFAULT 0,
  KEY ix_api_key_data_key (api_key)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE api_call_log (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  api_key varchar(36) NULL,
  api_name varchar(50) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Mails sent and the links they carry.
CREATE TABLE log_communication (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  user_id char(36) NULL,
  mail_type int NOT NULL DEFAULT 0,
  subject varchar(500) NULL,
  message longtext NULL,
  email_to varchar(500) NULL,
  email_from_name varchar(200) NULL,
  link_path varchar(500) NULL,
  cc varchar(500) NULL,
  bcc varchar(500) NULL,
  name varchar(200) NULL,
  status int NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE log_url (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  mail_type int NOT NULL DEFAULT 0,
  url_type int NOT NULL DEFAULT 0,
  user_id char(36) NULL,
  partner_type int NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE log_url_transaction (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  mail_type int NOT NULL DEFAULT 0,
  url_type int NOT NULL DEFAULT 0,
  voucher_token varchar(100) NULL,
  vid char(36) NULL,
  vtype int NOT NULL DEFAULT 0,
  vno varchar(100) NULL,
  -- the printed file the link shows (its name is what voucher_token holds)
  file_name varchar(100) AS (voucher_token) VIRTUAL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
