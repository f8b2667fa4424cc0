-- Masters and settings saved field by field (FABDataService.Missing.Records.cs) whose tables the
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
