-- The company database, approval area: the authorisation masters (user groups, level matrices,
-- criteria with their mappings, amount-range workflows, overrides) and the approval rows of
-- documents and masters. Written from DataAccess.Queries.Approval.cs and FABAuthorization.cs.

-- A range workflow: amount ranges of a document each mapped to a level matrix (module: AbModules).
CREATE TABLE auth_mst_workflow (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  name varchar(200) NULL,
  module int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_auth_mst_workflow_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE auth_mst_workflow_detail (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  master_id char(36) NULL,
  from_value decimal(20,6) NOT NULL DEFAULT 0,
  to_value decimal(20,6) NOT NULL DEFAULT 0,
  level_matrix_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_auth_mst_workflow_detail_master (master_id),
  KEY ix_auth_mst_workflow_detail_matrix (level_matrix_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A level matrix (master_id, with its name on every row): the user group of each level.
CREATE TABLE auth_mst_level_matrix (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  master_id char(36) NULL,
  name varchar(200) NULL,
  level int NOT NULL DEFAULT 0,
  user_group_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_auth_mst_level_matrix_master (master_id),
  KEY ix_auth_mst_level_matrix_group (user_group_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A user group (master_id, with its name on every row): its approvers. A group read back carries
-- the group's id on its rows, so id need not be unique; row_no keeps the order of the list.
CREATE TABLE auth_mst_user_group_detail (
  row_no bigint NOT NULL AUTO_INCREMENT PRIMARY KEY,
  id char(36) NOT NULL,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  master_id char(36) NULL,
  name varchar(200) NULL,
  user_id char(36) NULL,
  alternate_user_id char(36) NULL,
  criteria_id char(36) NULL,
  send_email int NOT NULL DEFAULT 0,
  send_sms int NOT NULL DEFAULT 0,
  send_whatsapp int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_auth_mst_user_group_detail_id (id),
  KEY ix_auth_mst_user_group_detail_master (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A criteria: the dimensions a user group covers (all_x = 1: every one; else the mapped ids).
CREATE TABLE auth_mst_criteria (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  name varchar(200) NULL,
  module int NOT NULL DEFAULT 0,
  all_branch int NOT NULL DEFAULT 0,
  all_brand int NOT NULL DEFAULT 0,
  all_document_category int NOT NULL DEFAULT 0,
  all_item_category int NOT NULL DEFAULT 0,
  all_item_group int NOT NULL DEFAULT 0,
  all_party_category int NOT NULL DEFAULT 0,
  all_project int NOT NULL DEFAULT 0,
  all_salesman int NOT NULL DEFAULT 0,
  all_warehouse int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_auth_mst_criteria_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- mapping_type: the AbMenuMaster of the dimension (branch, brand, ...); mapping_id: its id.
CREATE TABLE auth_mst_criteria_mapping (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  master_id char(36) NULL,
  mapping_type int NOT NULL DEFAULT 0,
  mapping_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_auth_mst_criteria_mapping_master (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- An approver stood in for by another user from from_date to to_date.
CREATE TABLE auth_mst_override (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  from_date datetime NULL,
  to_date datetime NULL,
  approver_id char(36) NULL,
  assigned_to_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_auth_mst_override_company (company_id, from_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One row per level of a document's approval; status 0 while waiting, then AbApprovalStatus.
CREATE TABLE con_approval (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0,
  vno varchar(100) NULL,
  vid char(36) NULL,
  vdate datetime NULL,
  auth_level int NOT NULL DEFAULT 0,
  approved_by_id char(36) NULL,
  approved_at datetime NULL,
  status int NOT NULL DEFAULT 0,
  approver_remark varchar(250) NULL,
  voucher_detail varchar(250) NULL,
  location_id char(36) NULL,
  document_category_id char(36) NULL,
  project_id char(36) NULL,
  salesman_id char(36) NULL,
  warehouse_id char(36) NULL,
  employee_id char(36) NULL,
  brand_id char(36) NULL,
  item_category_id char(36) NULL,
  item_group_id char(36) NULL,
  party_category_id char(36) NULL,
  amount decimal(20,6) NOT NULL DEFAULT 0,
  party_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_approval_vid (vid),
  KEY ix_con_approval_company (company_id, status)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The users who may act on a level of a document's approval.
CREATE TABLE con_approval_user (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  approval_id char(36) NULL,
  user_id char(36) NULL,
  vid char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_approval_user_approval (approval_id),
  KEY ix_con_approval_user_user (user_id),
  KEY ix_con_approval_user_vid (vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A master waiting for (or given) approval.
CREATE TABLE con_approval_master (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  master_type int NOT NULL DEFAULT 0,
  master_no varchar(200) NULL,
  code varchar(30) NULL,
  master_id char(36) NULL,
  approved_by_id char(36) NULL,
  approved_at datetime NULL,
  status int NOT NULL DEFAULT 0,
  approver_remark varchar(200) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_approval_master_master (master_id),
  KEY ix_con_approval_master_company (company_id, master_type, status)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
