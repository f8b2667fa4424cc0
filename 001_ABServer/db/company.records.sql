-- Masters and settings saved field by field (FABDataService.RecordMapping.cs) whose tables the
-- other files lack.

-- Stages of a project's payment (advance, on delivery, ...) that milestones divide a bill into.
CREATE TABLE mst_payment_stage (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(200) NULL, master_type int NOT NULL DEFAULT 0, code varchar(200) NULL, code_no int NOT NULL DEFAULT 0, code_prefix varchar(20) NULL,
  description varchar(500) NULL, sequence int NOT NULL DEFAULT 0, inactive int NOT NULL DEFAULT 0, approval_status int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_payment_stage_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A progress milestone payment plan: its stages and the share of each (mst_progress_milestone_detail, vid the plan).
CREATE TABLE mst_progress_milestone (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(200) NULL, master_type int NOT NULL DEFAULT 0, code varchar(200) NULL, code_no int NOT NULL DEFAULT 0, code_prefix varchar(20) NULL,
  inactive int NOT NULL DEFAULT 0, approval_status int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_progress_milestone_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_progress_milestone_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  vid char(36) NULL, sr_no int NOT NULL DEFAULT 0, payment_stage_id char(36) NULL, percentage decimal(20,6) NOT NULL DEFAULT 0,
  remark varchar(250) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_progress_milestone_detail_vid (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Budgets: an amount for a ledger (or ledger group) over a period of a year, by branch, project and site.
CREATE TABLE con_budget_allocation (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_type int NOT NULL DEFAULT 0, branch_id char(36) NULL, for_year int NOT NULL DEFAULT 0, gl_id char(36) NULL,
  from_date datetime NULL, to_date datetime NULL, amount decimal(20,6) NOT NULL DEFAULT 0, project_id char(36) NULL, site_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_con_budget_allocation_0 (company_id, for_year), KEY ix_con_budget_allocation_1 (gl_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Templates of a document type and each user's draft of one (is_draft): the document as JSON.
CREATE TABLE con_document_template (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  user_id char(36) NULL, vtype int NOT NULL DEFAULT 0, name varchar(200) NULL, is_draft int NOT NULL DEFAULT 0, template_data longtext NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_con_document_template_0 (company_id, vtype, user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One row per call of an import API (LogAPI): the document and the outcome.
CREATE TABLE log_api (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, user_id char(36) NULL,
  api_name varchar(100) NULL, vtype int NOT NULL DEFAULT 0, document_no varchar(100) NULL, vdate datetime NULL, return_code int NOT NULL DEFAULT 0,
  message text NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_log_api_0 (company_id, updated_at)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The document as saved, under the id of its log_edit row (SaveEditLog), for comparing two versions.
CREATE TABLE log_edit_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  display_data longtext NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_log_edit_detail_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Constant tables the clients take from demo (GetConstantDataFromServer): the months, and the
-- tables a client keeps in step (GetTableNameForSync: those not of type SYS or LIC, by seq).
CREATE TABLE ab_months (
  id int NOT NULL PRIMARY KEY, name varchar(20) NULL, short_name varchar(5) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
INSERT INTO ab_months (id, name, short_name) VALUES (1, 'January', 'Jan'), (2, 'February', 'Feb'), (3, 'March', 'Mar'), (4, 'April', 'Apr'),
  (5, 'May', 'May'), (6, 'June', 'Jun'), (7, 'July', 'Jul'), (8, 'August', 'Aug'), (9, 'September', 'Sep'), (10, 'October', 'Oct'),
  (11, 'November', 'Nov'), (12, 'December', 'Dec');

CREATE VIEW ab_tables AS
  SELECT s.table_name, s.table_schema,
    CASE WHEN s.table_schema = 'enterprise' THEN 'ENT' WHEN s.table_name LIKE 'lic\_%' OR s.table_name LIKE 'ent\_subscription%' THEN 'LIC'
      WHEN s.table_name LIKE 'log\_%' OR s.table_name LIKE 'api\_%' THEN 'SYS'
      WHEN s.table_name LIKE 'mst\_%' OR s.table_name LIKE 'con\_%' OR s.table_name LIKE 'ent\_%' OR s.table_name LIKE 'map\_%' THEN 'MST' ELSE 'TRN' END AS table_type,
    row_number() OVER (ORDER BY CASE WHEN s.table_schema = 'enterprise' THEN 0 ELSE 1 END, s.table_name) AS seq
  FROM information_schema.tables s
  WHERE s.table_type = 'BASE TABLE' AND (s.table_schema = database() OR (s.table_schema = 'enterprise'
      AND s.table_name IN ('ent_enterprise', 'ent_company', 'ent_user', 'ent_user_password', 'ab_print_format')))
    AND EXISTS (SELECT 1 FROM information_schema.columns c WHERE c.table_schema = s.table_schema AND c.table_name = s.table_name AND c.column_name = 'sync_state')
    AND (s.table_schema = 'enterprise' OR EXISTS (SELECT 1 FROM information_schema.columns c WHERE c.table_schema = s.table_schema
      AND c.table_name = s.table_name AND c.column_name IN ('company_id', 'enterprise_id')));

-- The ledger lines of sales/purchase journals and adjustment entries (AbLedgerDetail): the
-- ledger, party and side of each line and its amount in local and document currency.
ALTER TABLE tr_sp_journal_detail ADD COLUMN ledger_id char(36) NULL, ADD COLUMN party_id char(36) NULL, ADD COLUMN debit_credit int DEFAULT 0,
  ADD COLUMN amount_lc decimal(20,6) DEFAULT 0, ADD COLUMN amount_fc decimal(20,6) DEFAULT 0, ADD COLUMN conversion_rate decimal(20,6) DEFAULT 0,
  ADD COLUMN currency_code varchar(10) NULL;
ALTER TABLE tr_mym_adjustment_detail ADD COLUMN ledger_id char(36) NULL, ADD COLUMN party_id char(36) NULL, ADD COLUMN debit_credit int DEFAULT 0,
  ADD COLUMN amount_lc decimal(20,6) DEFAULT 0, ADD COLUMN amount_fc decimal(20,6) DEFAULT 0, ADD COLUMN conversion_rate decimal(20,6) DEFAULT 0,
  ADD COLUMN currency_code varchar(10) NULL;
-- The ledger lines of cheque returns (AbChequeReturnInfo.ledger_detail), as those of adjustment entries.
CREATE TABLE tr_cheque_return_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), vid char(36), sr_no int DEFAULT 0,
  vtype int DEFAULT 0, item_id char(36), qty decimal(20,6) DEFAULT 0, rate decimal(20,6) DEFAULT 0, amount decimal(20,6) DEFAULT 0, remark varchar(250),
  sync_state int DEFAULT 0, ledger_id char(36) NULL, party_id char(36) NULL, debit_credit int DEFAULT 0, amount_lc decimal(20,6) DEFAULT 0,
  amount_fc decimal(20,6) DEFAULT 0, conversion_rate decimal(20,6) DEFAULT 0, currency_code varchar(10) NULL, KEY ix_tr_cheque_return_detail_0 (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The deletion of a progress milestone plan looks for orders naming it as progress_mile_stone_id;
-- the order keeps it in progress_milestone_id (its progress_milestone).
ALTER TABLE tr_order ADD COLUMN progress_mile_stone_id char(36) AS (progress_milestone_id) VIRTUAL;
