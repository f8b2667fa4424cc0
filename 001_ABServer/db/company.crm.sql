-- The company's CRM: prospects, leads with their items, tasks, appointments, customer care
-- tickets, what was said to a contact or lead (communication), the actions on a task or ticket,
-- the contacts that work on a document (collaborators); customer complaints and their masters.
-- Contacts are abcrm_mst_contact (company.sql); stages, statuses and categories are mst_common rows.

CREATE TABLE abcrm_mst_prospect (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, code varchar(50) NULL, code_prefix varchar(10) NULL, code_no int NOT NULL DEFAULT 0, contact_person varchar(50) NULL,
  address varchar(200) NULL, country varchar(10) NULL, state_id char(36) NULL, city_id char(36) NULL, pin varchar(10) NULL, phone varchar(50) NULL,
  email varchar(100) NULL, longitude varchar(20) NULL, latitude varchar(20) NULL, gst varchar(50) NULL, cin varchar(50) NULL, pan varchar(20) NULL,
  bank_name varchar(50) NULL, bank_branch varchar(50) NULL, bank_account_no varchar(20) NULL, bank_rtgs_no varchar(20) NULL, image longblob NULL,
  master_type int NOT NULL DEFAULT 0, website varchar(50) NULL, facebook varchar(50) NULL, skype varchar(50) NULL, twitter varchar(50) NULL,
  linkedin varchar(50) NULL, turn_over decimal(20,6) NOT NULL DEFAULT 0, no_of_employee int NOT NULL DEFAULT 0, category_id char(36) NULL,
  udf1 varchar(50) NULL, udf2 varchar(50) NULL, udf3 varchar(50) NULL, udf4 varchar(50) NULL, udf5 varchar(50) NULL,
  inactive int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_abcrm_mst_prospect_company (company_id), KEY ix_abcrm_mst_prospect_phone (phone)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Leads: contact_id the prospect (or contact) the lead is with, lead_stage_id its stage.
CREATE TABLE abcrm_tr_lead (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0, suffix varchar(100) NULL, vno varchar(100) NULL,
  vdate datetime NULL, contact_id char(36) NULL, description varchar(500) NULL, expected_deal_value decimal(20,6) NOT NULL DEFAULT 0,
  expected_closure_date datetime NULL, lead_stage_id char(36) NULL, closure_reason_id char(36) NULL, closure_reason_remark varchar(200) NULL,
  source_id char(36) NULL, partner_id char(36) NULL, owner_id char(36) NULL, utm_source varchar(20) NULL, utm_medium varchar(20) NULL,
  utm_campaign varchar(20) NULL, utm_creative varchar(20) NULL, approval_status int NOT NULL DEFAULT 0, from_source_id varchar(50) NULL,
  from_source_name varchar(50) NULL, ref_no varchar(30) NULL, document_status int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0,
  remark varchar(250) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_abcrm_tr_lead_0 (company_id, vdate), KEY ix_abcrm_tr_lead_contact (contact_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE abcrm_tr_lead_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, vid char(36) NULL,
  branch_id char(36) NULL, vtype int NOT NULL DEFAULT 0, sr_no int NOT NULL DEFAULT 0, item_id char(36) NULL, unit_id char(36) NULL,
  qty decimal(20,6) NOT NULL DEFAULT 0, rate decimal(20,6) NOT NULL DEFAULT 0, amount decimal(20,6) NOT NULL DEFAULT 0, sub_item_id char(36) NULL,
  attribute1_id char(36) NULL, attribute2_id char(36) NULL, attribute3_id char(36) NULL, attribute4_id char(36) NULL, attribute5_id char(36) NULL,
  remark varchar(250) NULL, item_master_udf1 varchar(50) NULL, item_master_udf2 varchar(50) NULL, item_master_udf3 varchar(50) NULL,
  item_master_udf4 varchar(50) NULL, item_master_udf5 varchar(50) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_abcrm_tr_lead_detail_vid (vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Tasks and appointments (related_to_id: the contact or lead they are about).
CREATE TABLE abcrm_tr_task (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0, suffix varchar(100) NULL, vno varchar(100) NULL,
  vdate datetime NULL, title varchar(100) NULL, description varchar(200) NULL, task_type_id char(36) NULL, start_datetime datetime NULL,
  due_datetime datetime NULL, priority int NOT NULL DEFAULT 0, owner_id char(36) NULL, related_to_id char(36) NULL, related_to_type int NOT NULL DEFAULT 0,
  approval_status int NOT NULL DEFAULT 0, status int NOT NULL DEFAULT 0, project_id char(36) NULL, site_id char(36) NULL, stage_id char(36) NULL,
  activity_id char(36) NULL, document_status int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0, remark varchar(250) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_abcrm_tr_task_0 (company_id, vdate), KEY ix_abcrm_tr_task_related (related_to_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE abcrm_tr_appointment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0, suffix varchar(100) NULL, vno varchar(100) NULL,
  vdate datetime NULL, title varchar(100) NULL, description varchar(200) NULL, task_type_id char(36) NULL, start_datetime datetime NULL,
  due_datetime datetime NULL, priority int NOT NULL DEFAULT 0, owner_id char(36) NULL, related_to_id char(36) NULL, related_to_type int NOT NULL DEFAULT 0,
  approval_status int NOT NULL DEFAULT 0, status int NOT NULL DEFAULT 0, document_status int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0,
  remark varchar(250) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_abcrm_tr_appointment_0 (company_id, vdate),
  KEY ix_abcrm_tr_appointment_related (related_to_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Customer care tickets (customer_id the customer's contact, status_id a ticket status) and the
-- actions taken on them.
CREATE TABLE abcrm_tr_customer_care_ticket (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0, suffix varchar(100) NULL, vno varchar(100) NULL,
  vdate datetime NULL, customer_id char(36) NULL, subject varchar(100) NULL, description varchar(200) NULL, urgency int NOT NULL DEFAULT 0,
  category_id char(36) NULL, sub_category_id char(36) NULL, product_group_id char(36) NULL, owner_id char(36) NULL, status_id char(36) NULL,
  approval_status int NOT NULL DEFAULT 0, project_id char(36) NULL, work_order_id char(36) NULL, site_id char(36) NULL,
  document_status int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0, remark varchar(250) NULL, sync_state int NOT NULL DEFAULT 0,
  KEY ix_abcrm_tr_customer_care_ticket_0 (company_id, vdate), KEY ix_abcrm_tr_customer_care_ticket_customer (customer_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE abcrm_tr_customer_care_ticket_action (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, ticket_id char(36) NULL,
  remark varchar(300) NULL, status_id char(36) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_abcrm_tr_customer_care_ticket_action_ticket (ticket_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A won lead of no closure reason, or a stage or ticket status of code 0, is set to '' by the given updates
-- (FABCRMService: ABCRM_Add_Communication, ABCRM_AddTask_Action, ABCRM_AddCustomerCareTicket_Action): kept as no id.
CREATE TRIGGER abcrm_tr_lead_bu BEFORE UPDATE ON abcrm_tr_lead FOR EACH ROW
  SET NEW.closure_reason_id = nullif(NEW.closure_reason_id, ''), NEW.lead_stage_id = nullif(NEW.lead_stage_id, '');
CREATE TRIGGER abcrm_tr_customer_care_ticket_bu BEFORE UPDATE ON abcrm_tr_customer_care_ticket FOR EACH ROW
  SET NEW.status_id = nullif(NEW.status_id, '');

-- A call, mail or visit with a contact or about a lead (contact_lead_id), and the actions on a
-- task or appointment.
CREATE TABLE abcrm_tr_communication (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, contact_lead_id char(36) NULL,
  source_type int NOT NULL DEFAULT 0, mode int NOT NULL DEFAULT 0, status int NOT NULL DEFAULT 0, not_connected_raeson int NOT NULL DEFAULT 0,
  remark varchar(300) NULL, stage_id char(36) NULL, closure_reason_id char(36) NULL, sync_state int NOT NULL DEFAULT 0,
  KEY ix_abcrm_tr_communication_lead (contact_lead_id, updated_at)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A CRM user's click-to-call through the IVR provider (ABCRM_IVR_ClickToCall): the call as the provider answered it.
CREATE TABLE ivr_call_log (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, user_id char(36) NULL,
  sid varchar(100) NULL, parent_call_sid varchar(100) NULL, date_created datetime NULL, date_updated datetime NULL, to_phone varchar(50) NULL,
  from_phone varchar(50) NULL, phone_number_sid varchar(100) NULL, status varchar(20) NULL, start_time datetime NULL, end_time datetime NULL,
  duration int NOT NULL DEFAULT 0, price decimal(20,6) NOT NULL DEFAULT 0, direction varchar(20) NULL, answered_by varchar(50) NULL,
  forwarded_from varchar(50) NULL, caller_name varchar(100) NULL, uri varchar(500) NULL, recording_url varchar(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE abcrm_tr_action (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, task_appointment_id char(36) NULL,
  source_type int NOT NULL DEFAULT 0, remark varchar(300) NULL, status int NOT NULL DEFAULT 0, stage_id char(36) NULL, closure_reason_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_abcrm_tr_action_task (task_appointment_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The contacts on a document (vid): its owner and its collaborators (type).
CREATE TABLE abcrm_collaborators (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, vtype int NOT NULL DEFAULT 0,
  vid char(36) NULL, contact_id char(36) NULL, type int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_abcrm_collaborators_vid (vid), KEY ix_abcrm_collaborators_contact (contact_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Complaints of customers, their categories and the complaints (sub categories) under a category.
CREATE TABLE mst_complaint_category (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, name varchar(50) NULL,
  master_type int NOT NULL DEFAULT 0, inactive int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_complaint_category_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_complaint_master (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, name varchar(50) NULL,
  master_type int NOT NULL DEFAULT 0, parent_id char(36) NULL, inactive int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_complaint_master_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE tr_customer_complaint (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, vno varchar(20) NULL,
  num int NOT NULL DEFAULT 0, vdate datetime NULL, vtype int NOT NULL DEFAULT 0, customer_id char(36) NULL, order_id char(36) NULL,
  order_no varchar(20) NULL, category_id char(36) NULL, sub_category_id char(36) NULL, remark varchar(200) NULL, status int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0, KEY ix_tr_customer_complaint_0 (company_id, vdate), KEY ix_tr_customer_complaint_customer (customer_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Sales/purchase target templates (SaveUpdate_TargetTemplate) and the targets allocated under them by
-- period, target-for, target-on and slab (SaveTargetAllocation; read by DisplayTargetAllocation/Evaluation).
CREATE TABLE IF NOT EXISTS mst_target_template (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  name varchar(200) NULL,
  code varchar(200) NULL,
  code_no int NOT NULL DEFAULT 0,
  master_type int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0,
  target_for int NOT NULL DEFAULT 0,
  common_target_for_all int NOT NULL DEFAULT 0,
  target_on int NOT NULL DEFAULT 0,
  target_of int NOT NULL DEFAULT 0,
  periodicity int NOT NULL DEFAULT 0,
  fix_slab int NOT NULL DEFAULT 0,
  incentive_calculation int NOT NULL DEFAULT 0,
  is_branch_specific int NOT NULL DEFAULT 0,
  branch_id char(36) NULL,
  KEY ix_mst_target_template_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tr_target_allocation (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0,
  template_id char(36) NULL,
  target_for_id char(36) NULL,
  target_on_id char(36) NULL,
  for_year int NOT NULL DEFAULT 0,
  period_index int NOT NULL DEFAULT 0,
  from_date datetime NULL,
  to_date datetime NULL,
  target decimal(20,6) NOT NULL DEFAULT 0,
  incentive decimal(20,6) NOT NULL DEFAULT 0,
  slab_index int NOT NULL DEFAULT 0,
  KEY ix_tr_target_allocation_template (company_id, template_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
