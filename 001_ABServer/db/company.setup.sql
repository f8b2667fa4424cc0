-- The company database, setup area: menus a user keeps at hand, shortcut keys, print formats and
-- their log, grid layouts, report views, filters, calculated columns and custom reports, the
-- per-document miscellaneous setup, digital signature, schedules, integrations and approvals.
-- Written from DataAccess.Queries.Setup.cs / .Reports.cs and the given files' inline SQL.

CREATE TABLE con_favourite_menu (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  object_id int NOT NULL DEFAULT 0,
  user_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_favourite_menu_user (user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One key combination per menu entry of the enterprise (modifier and keys: the client's key codes).
CREATE TABLE con_shortcut_keys (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  object_id int NOT NULL DEFAULT 0,
  modifier int NOT NULL DEFAULT 0,
  `keys` int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_shortcut_keys_enterprise (enterprise_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The miscellaneous setup of a document type, kept as the JSON of the setup class.
CREATE TABLE con_uisetup_misc (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0,
  config_value longtext NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_uisetup_misc_enterprise (enterprise_id, vtype)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Print formats the enterprise designed (the predefined ones live in enterprise.ab_print_format).
CREATE TABLE ab_print_format (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  name varchar(100) NULL,
  new_name varchar(100) NULL,
  description varchar(200) NULL,
  vtype int NOT NULL DEFAULT 0,
  format_data longblob NULL,
  predefined int NOT NULL DEFAULT 0,
  print_type int NOT NULL DEFAULT 0,
  next_format_id char(36) NULL,
  inactive int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_ab_print_format_enterprise (enterprise_id, vtype)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE log_print (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  user_id char(36) NULL,
  vid char(36) NULL,
  format_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0,
  KEY ix_log_print_vid (vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Grid layouts of a document type, one for the desktop/web (web_desktop 0) and one for mobile (1).
CREATE TABLE con_grid (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0,
  config_value longtext NULL,
  web_desktop int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_grid_enterprise (enterprise_id, vtype)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Views of a report (enterprise_id null: the system's own) and their columns.
CREATE TABLE con_report_view (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  name varchar(50) NULL,
  title varchar(100) NULL,
  print_company_name int NOT NULL DEFAULT 0,
  print_date_time int NOT NULL DEFAULT 0,
  print_user_name int NOT NULL DEFAULT 0,
  print_page_no int NOT NULL DEFAULT 0,
  report_type int NOT NULL DEFAULT 0,
  is_default int NOT NULL DEFAULT 0,
  type int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_report_view_report (report_type, enterprise_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE con_report_view_column (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  report_type int NOT NULL DEFAULT 0,
  view_name varchar(50) NULL,
  name varchar(100) NULL,
  band_caption varchar(100) NULL,
  caption varchar(100) NULL,
  sequence int NOT NULL DEFAULT 0,
  width int NOT NULL DEFAULT 0,
  total_type int NOT NULL DEFAULT 0,
  group_index int NOT NULL DEFAULT 0,
  wrap int NOT NULL DEFAULT 0,
  sort_index int NOT NULL DEFAULT 0,
  view_id char(36) NULL,
  type int NOT NULL DEFAULT 0,
  visible int NOT NULL DEFAULT 0,
  decimal_digit int NOT NULL DEFAULT 0,
  column_type int NOT NULL DEFAULT 0,
  `merge` int NOT NULL DEFAULT 0,
  merge_on varchar(100) NULL,
  specific_column int NOT NULL DEFAULT 0,
  sort_descending int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_report_view_column_view (view_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE con_report_view_default (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  report_type int NOT NULL DEFAULT 0,
  view_id varchar(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_report_view_default_report (enterprise_id, report_type)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Columns a user computes from a report's own columns (col_type: the column's data type).
CREATE TABLE con_report_calculative_column (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  report_type int NOT NULL DEFAULT 0,
  name varchar(100) NULL,
  col_expression text NULL,
  seq int NOT NULL DEFAULT 0,
  col_type int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_report_calculative_column_report (enterprise_id, report_type)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Reports the company writes itself: the statement in parts.
CREATE TABLE con_custom_report (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  report_type int NOT NULL DEFAULT 0,
  report_name varchar(100) NULL,
  report_module int NOT NULL DEFAULT 0,
  report_query longtext NULL,
  where_clause longtext NULL,
  group_by_clause text NULL,
  having_clause text NULL,
  order_by_clause text NULL,
  primary_table_alias varchar(50) NULL,
  view_type int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_custom_report_company (company_id, report_type)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The filters a report offers (master_list_type: the list a filter picks from).
CREATE TABLE ab_report_filter (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  report_type int NOT NULL DEFAULT 0,
  name varchar(50) NULL,
  caption varchar(50) NULL,
  multi_select int NOT NULL DEFAULT 0,
  sequence int NOT NULL DEFAULT 0,
  master_list_type int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_ab_report_filter_report (enterprise_id, report_type)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The company's signing certificate (file_data: base64 of the .pfx, file_pass encrypted).
CREATE TABLE con_setup_digi_sign (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  file_data longtext NULL,
  file_path varchar(200) NULL,
  file_pass varchar(200) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_setup_digi_sign_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Who approves a document type at a level beyond the setup's own approvers: by default one
-- approver, or one per location.
CREATE TABLE con_uisetup_approval_adv (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0,
  `level` int NOT NULL DEFAULT 0,
  approval_type int NOT NULL DEFAULT 0,
  default_approver_id char(36) NULL,
  location_id char(36) NULL,
  location_user_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_uisetup_approval_adv_vtype (company_id, vtype)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Recurring documents: one row per date a document (vid) is to be made again; status is the
-- post action taken on that date.
CREATE TABLE con_schedule_document (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0,
  vid char(36) NULL,
  party_id char(36) NULL,
  amount decimal(20,6) NOT NULL DEFAULT 0,
  description varchar(50) NULL,
  schedule_interval int NOT NULL DEFAULT 0,
  start_date datetime NULL,
  end_date datetime NULL,
  day_of_week int NOT NULL DEFAULT 0,
  day_of_month int NOT NULL DEFAULT 0,
  month int NOT NULL DEFAULT 0,
  schedule_on datetime NULL,
  status int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_schedule_document_vid (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Outside services a company is connected to (int_type: AbIntegrationType), one row per bank
-- account or user of the service; config_value is the service's own setup as JSON.
CREATE TABLE con_setup_integration (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  bank_id char(36) NULL,
  user_id varchar(250) NULL,
  int_type int NOT NULL DEFAULT 0,
  config_value longtext NULL,
  source varchar(50) NULL,
  status varchar(50) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_setup_integration_type (company_id, int_type)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE con_setup_razorpay (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  account_id varchar(50) NULL,
  stakeholder_id varchar(250) NULL,
  product_id varchar(250) NULL,
  tnc_accepted int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_setup_razorpay_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The attendance machine's database the payroll reads punches from.
CREATE TABLE con_setup_hr_att_int (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  db_type int NOT NULL DEFAULT 0,
  server_name varchar(50) NULL,
  user_name varchar(50) NULL,
  db_password varchar(50) NULL,
  db_name varchar(50) NULL,
  port_no varchar(50) NULL,
  file_path varchar(200) NULL,
  query varchar(1000) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_setup_hr_att_int_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Percentages of the ten miscellaneous salary components.
CREATE TABLE con_salary_component (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  misc1_per decimal(20,6) NOT NULL DEFAULT 0,
  misc2_per decimal(20,6) NOT NULL DEFAULT 0,
  misc3_per decimal(20,6) NOT NULL DEFAULT 0,
  misc4_per decimal(20,6) NOT NULL DEFAULT 0,
  misc5_per decimal(20,6) NOT NULL DEFAULT 0,
  misc6_per decimal(20,6) NOT NULL DEFAULT 0,
  misc7_per decimal(20,6) NOT NULL DEFAULT 0,
  misc8_per decimal(20,6) NOT NULL DEFAULT 0,
  misc9_per decimal(20,6) NOT NULL DEFAULT 0,
  misc10_per decimal(20,6) NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_salary_component_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Other companies this company lets pull its documents, and who each is here (customer, vendor).
CREATE TABLE con_auth_company_to_pull (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  other_company_id char(36) NULL,
  other_company_code varchar(10) NULL,
  customer_id char(36) NULL,
  vendor_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_auth_company_to_pull_company (company_id),
  KEY ix_con_auth_company_to_pull_other (other_company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Items of another company (from_item_id) and this company's item standing for each.
CREATE TABLE map_item_across_company (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  from_company_id char(36) NULL,
  from_item_id varchar(36) NULL,
  item_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_map_item_across_company_from (from_company_id, from_item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Notices published to the users of enterprises (enterprise_id null: to every enterprise; 0 in
-- enterprise_type/product_type and -1 in is_trial: to all of them), and who has read each.
CREATE TABLE ntr_notification (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  title varchar(200) NULL,
  message text NULL,
  link varchar(500) NULL,
  enterprise_type int NOT NULL DEFAULT 0,
  product_type int NOT NULL DEFAULT 0,
  is_trial int NOT NULL DEFAULT -1,
  valid_from datetime NULL,
  valid_upto datetime NULL,
  inactive int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE ntr_notification_read (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  notification_id char(36) NULL,
  user_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_ntr_notification_read_user (user_id, notification_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Mail, SMS and WhatsApp templates of a document type (mode: ABCommunicationMode).
CREATE TABLE con_setup_email_sms_template (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  name varchar(75) NULL,
  subject varchar(200) NULL,
  message text NULL,
  vtype int NOT NULL DEFAULT 0,
  mode int NOT NULL DEFAULT 0,
  dlt_approval_id varchar(50) NULL,
  send_on int NOT NULL DEFAULT 0,
  cc varchar(200) NULL,
  bcc varchar(200) NULL,
  attachment_required int NOT NULL DEFAULT 0,
  sms_template_id char(36) NULL,
  send_voucher_attachment int NOT NULL DEFAULT 0,
  waba_campaign_id char(36) NULL,
  whatsapp_send_type int NOT NULL DEFAULT 0,
  send_digitally_signed_document int NOT NULL DEFAULT 0,
  send_to varchar(50) NULL,
  print_format_id char(36) NULL,
  is_default int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_setup_email_sms_template_vtype (company_id, vtype)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Miscellaneous events the server notes (log_type: what happened).
CREATE TABLE log_misc (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  user_id char(36) NULL,
  log_type int NOT NULL DEFAULT 0,
  description text NULL,
  KEY ix_log_misc_company (company_id, updated_at)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Where the mobile users were (distance: from their previous point).
CREATE TABLE log_user_tracking (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  user_id char(36) NULL,
  longitude varchar(20) NULL,
  latitude varchar(20) NULL,
  distance decimal(20,6) NOT NULL DEFAULT 0,
  location varchar(200) NULL,
  party_id char(36) NULL,
  KEY ix_log_user_tracking_user (company_id, user_id, updated_at)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A notification one user sends another (Save_NotificationUserToUser): sender and addressee.
ALTER TABLE ntr_notification ADD COLUMN IF NOT EXISTS from_user_id char(36) NULL, ADD COLUMN IF NOT EXISTS to_user_id char(36) NULL;

-- Audit remarks and queries raised to a user (Save_AuditRemark) and the actions taken on them (Save_AuditRemarkAction).
CREATE TABLE IF NOT EXISTS audit_remark (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  user_id char(36) NULL,
  subject varchar(50) NULL,
  remark varchar(300) NULL,
  status int NOT NULL DEFAULT 0,
  type int NOT NULL DEFAULT 0,
  KEY ix_audit_remark_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS audit_remark_action (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  audit_id char(36) NULL,
  remark varchar(300) NULL,
  status int NOT NULL DEFAULT 0,
  user_id char(36) NULL,
  KEY ix_audit_remark_action_audit (audit_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
