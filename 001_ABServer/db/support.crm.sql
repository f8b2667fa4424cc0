-- The support database, internal CRM: the team (crm_user) and whom a coordinator looks after,
-- what was said to an account and the tasks on it, support tickets and their actions, partners'
-- technical queries, communications and ledger, trainings and their feedback, the team's expense
-- claims, daily work reports and the items given out, calls, callback requests and chatbot chats.
-- Written from DataAccess.Queries.CRMSupport.cs and read by the internal CRM's own queries.

CREATE TABLE crm_user (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, name varchar(100) NULL, code varchar(20) NULL, phone varchar(20) NULL,
  email varchar(100) NULL, user_type int NOT NULL DEFAULT 0, reporting_to_id char(36) NULL, reporting_state varchar(45) NULL,
  inactive int NOT NULL DEFAULT 0, ivr_agent_id varchar(50) NULL, KEY ix_crm_user_phone (phone)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE crm_cordinator_manager (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, cordinator_id char(36) NULL, manager_id char(36) NULL,
  KEY ix_crm_cordinator_manager_cordinator (cordinator_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A call or meeting with an account (accounts_id: ab_accounts.code); demo_done marks a demo given.
CREATE TABLE ab_accounts_communication (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, accounts_id int NOT NULL DEFAULT 0, user_id char(36) NULL, comm_mode int NOT NULL DEFAULT 0,
  comm_outcome int NOT NULL DEFAULT 0, closure_reason int NOT NULL DEFAULT 0, not_contactable_reason int NOT NULL DEFAULT 0, probablity int NOT NULL DEFAULT 0,
  remark varchar(500) NULL, demo_done int NOT NULL DEFAULT 0, dated datetime NULL, schedule_date datetime NULL,
  KEY ix_ab_accounts_communication_account (accounts_id, updated_at)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Tasks on an account for a team member (status: ABAccountsTaskStatus) and what was done on them.
CREATE TABLE ab_accounts_task (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, accounts_code int NOT NULL DEFAULT 0, company_code varchar(10) NULL,
  for_user_id char(36) NULL, created_by char(36) NULL, task_type int NOT NULL DEFAULT 0, description varchar(500) NULL, due_date datetime NULL,
  status int NOT NULL DEFAULT 0, KEY ix_ab_accounts_task_user (for_user_id, status)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE ab_accounts_task_action (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, task_id char(36) NULL, user_id char(36) NULL, remark varchar(500) NULL,
  status int NOT NULL DEFAULT 0, KEY ix_ab_accounts_task_action_task (task_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Support tickets of enterprises (ticket_no numbers them) and each action taken on one.
CREATE TABLE support_ticket (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, user_id char(36) NULL,
  subject varchar(100) NULL, modules int NOT NULL DEFAULT 0, category int NOT NULL DEFAULT 0, description text NULL, type int NOT NULL DEFAULT 0,
  status int NOT NULL DEFAULT 0, application int NOT NULL DEFAULT 0, duration int NOT NULL DEFAULT 0, ticket_no int NOT NULL DEFAULT 0,
  file_name varchar(50) NULL, attachment longblob NULL, prefered_datetime datetime NULL, target_datetime datetime NULL, manager_id char(36) NULL,
  phone_no varchar(20) NULL, prefered_language int NOT NULL DEFAULT 0, prefered_datetime_upto datetime NULL, rating int NOT NULL DEFAULT 0,
  KEY ix_support_ticket_enterprise (enterprise_id), KEY ix_support_ticket_updated (updated_at)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE support_ticket_action (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, ticket_id char(36) NULL, remark varchar(200) NULL, status int NOT NULL DEFAULT 0,
  closure_remark varchar(200) NULL, user_id char(36) NULL, prefered_datetime datetime NULL, application int NOT NULL DEFAULT 0,
  type int NOT NULL DEFAULT 0, duration int NOT NULL DEFAULT 0, target_datetime datetime NULL, KEY ix_support_ticket_action_ticket (ticket_id, updated_at)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Technical queries raised by partners (by_user_id: who raised it, for_user_id: to whom it is assigned), the actions on them,
-- and communications with partners.
CREATE TABLE partner_techquery_task (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, partner_id char(36) NULL, partner_code varchar(10) NULL, description text NULL,
  category int NOT NULL DEFAULT 0, type int NOT NULL DEFAULT 0, application int NOT NULL DEFAULT 0, status int NOT NULL DEFAULT 0,
  by_user_id char(36) NULL, for_user_id char(36) NULL, KEY ix_partner_techquery_task_partner (partner_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE partner_techquery_task_action (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, task_id char(36) NULL, user_id char(36) NULL, remark varchar(500) NULL,
  status int NOT NULL DEFAULT 0, KEY ix_partner_techquery_task_action_task (task_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE partner_communication (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, partner_id char(36) NULL, partner_code varchar(10) NULL, user_id char(36) NULL,
  mode int NOT NULL DEFAULT 0, status int NOT NULL DEFAULT 0, description varchar(500) NULL, KEY ix_partner_communication_partner (partner_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A partner's account: commission and payments (debit_credit 1 credit to the partner).
CREATE TABLE tr_partner_transaction (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, partner_id char(36) NULL, dated datetime NULL, debit_credit int NOT NULL DEFAULT 0,
  amount decimal(20,6) NOT NULL DEFAULT 0, ref_no varchar(50) NULL, remark varchar(200) NULL, KEY ix_tr_partner_transaction_partner (partner_id, dated)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Training topics by level, the training sessions of an enterprise, and the feedback on them.
CREATE TABLE crmtrn_training_topic (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, name varchar(100) NULL, level int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE crmtrn_training_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, level int NOT NULL DEFAULT 0, topic_id char(36) NULL,
  manager_id char(36) NULL, duration_in_minute int NOT NULL DEFAULT 0, level_status int NOT NULL DEFAULT 0, satisfaction_level int NOT NULL DEFAULT 0,
  internal_remark varchar(500) NULL, training_finished int NOT NULL DEFAULT 0, remark varchar(500) NULL, training_url varchar(500) NULL,
  dated datetime NULL, KEY ix_crmtrn_training_detail_enterprise (enterprise_id, level)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE crmtrn_feedback (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, trainer_id char(36) NULL, contact_person varchar(50) NULL,
  phone_no varchar(20) NULL, remark varchar(500) NULL, overall_satisfaction_level int NOT NULL DEFAULT 0, trainer_behaviour int NOT NULL DEFAULT 0,
  trainer_knowledge int NOT NULL DEFAULT 0, KEY ix_crmtrn_feedback_phone (phone_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE crmtrn_feedback_topic (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, feedback_id char(36) NULL, topic_id char(36) NULL,
  covered int NOT NULL DEFAULT 0, KEY ix_crmtrn_feedback_topic_feedback (feedback_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The team's expense claims and daily work reports (approved by their manager), and the items
-- (kits, devices) bought or given to partners.
CREATE TABLE crm_expense_claim (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, user_id char(36) NULL, dated datetime NULL, expense_type varchar(50) NULL,
  amount decimal(20,6) NOT NULL DEFAULT 0, remark varchar(500) NULL, approved int NOT NULL DEFAULT 0, approved_by char(36) NULL,
  KEY ix_crm_expense_claim_user (user_id, dated)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE crm_daily_work_report (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, user_id char(36) NULL, dated datetime NULL, work_done text NULL, plan_next text NULL,
  approved int NOT NULL DEFAULT 0, approved_by char(36) NULL, KEY ix_crm_daily_work_report_user (user_id, dated)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE crm_item_transaction (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, dated datetime NULL, item_id char(36) NULL, item_name varchar(100) NULL,
  partner_id char(36) NULL, in_out int NOT NULL DEFAULT 0, qty decimal(20,6) NOT NULL DEFAULT 0, rate decimal(20,6) NOT NULL DEFAULT 0,
  amount decimal(20,6) NOT NULL DEFAULT 0, remark varchar(200) NULL, KEY ix_crm_item_transaction_item (item_id, dated)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Calls through the phone system, callback requests from the website, and chatbot chats.
CREATE TABLE crm_ivr_call_log (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, status varchar(20) NULL, start_time datetime NULL, end_time datetime NULL,
  from_no varchar(20) NULL, to_no varchar(20) NULL, phone_no varchar(20) NULL, duration int NOT NULL DEFAULT 0, direction varchar(10) NULL,
  recording_url varchar(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A support agent's click-to-call on the product's own IVR account (IVR_ClickToCall): the call as the provider answered it.
CREATE TABLE ivr_call_log (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, sid varchar(100) NULL, parent_call_sid varchar(100) NULL, date_created datetime NULL,
  date_updated datetime NULL, to_phone varchar(50) NULL, from_phone varchar(50) NULL, phone_number_sid varchar(100) NULL, status varchar(20) NULL,
  start_time datetime NULL, end_time datetime NULL, duration int NOT NULL DEFAULT 0, price decimal(20,6) NOT NULL DEFAULT 0, direction varchar(20) NULL,
  answered_by varchar(50) NULL, forwarded_from varchar(50) NULL, caller_name varchar(100) NULL, uri varchar(500) NULL, recording_url varchar(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE callback_request_log (
  id char(36) NOT NULL PRIMARY KEY, update_at datetime NULL, phone_no varchar(20) NULL, email varchar(100) NULL, first_name varchar(50) NULL,
  remark varchar(500) NULL, status int NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE chatbot_info (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, business_type varchar(100) NULL, other_interests varchar(500) NULL,
  email varchar(100) NULL, name varchar(100) NULL, mobile varchar(20) NULL, software_needs varchar(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Figures of each company's use of the product, gathered for the customer analyses.
CREATE TABLE enterprise_stats (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
   account_manager varchar(100) NULL, amc_upto datetime NULL, aquired_in varchar(100) NULL, asset_count int NOT NULL DEFAULT 0,
   attendance_count int NOT NULL DEFAULT 0, attribute_option int NOT NULL DEFAULT 0, b2b_inv_count int NOT NULL DEFAULT 0,
   b2b_inv_count_yearly varchar(100) NULL, b2c_inv_count int NOT NULL DEFAULT 0, b2c_inv_count_yearly varchar(100) NULL,
   business_vertical varchar(100) NULL, city varchar(100) NULL, company_mobile varchar(100) NULL, constitution int NOT NULL DEFAULT 0,
   customer_count int NOT NULL DEFAULT 0, dbname varchar(100) NULL, dsk_log_count int NOT NULL DEFAULT 0, einv_count int NOT NULL DEFAULT 0,
   emp_count int NOT NULL DEFAULT 0, eway_count int NOT NULL DEFAULT 0, eway_count_nos int NOT NULL DEFAULT 0,
   feedback_count int NOT NULL DEFAULT 0, gst_count int NOT NULL DEFAULT 0, gst_no varchar(100) NULL, int_amazon int NOT NULL DEFAULT 0,
   int_calveria int NOT NULL DEFAULT 0, int_gstexpress int NOT NULL DEFAULT 0, int_icici int NOT NULL DEFAULT 0,
   int_indiamart int NOT NULL DEFAULT 0, int_paytm int NOT NULL DEFAULT 0, int_razorpay int NOT NULL DEFAULT 0,
   int_shopify int NOT NULL DEFAULT 0, inv_transaction_count int NOT NULL DEFAULT 0, invoice_count int NOT NULL DEFAULT 0,
   is_child_company int NOT NULL DEFAULT 0, is_discontinued int NOT NULL DEFAULT 0, is_eway_used int NOT NULL DEFAULT 0,
   is_gst_registered int NOT NULL DEFAULT 0, is_gst_used int NOT NULL DEFAULT 0, item_count int NOT NULL DEFAULT 0,
   last_auto_feedback_on datetime NULL, last_auto_feedback_rating int NOT NULL DEFAULT 0, last_auto_feedback_rem varchar(100) NULL,
   last_feedback_date datetime NULL, last_feedback_rem varchar(100) NULL, last_invoice_date datetime NULL, last_login_date datetime NULL,
   last_support_date datetime NULL, last_transaction_date datetime NULL, location int NOT NULL DEFAULT 0, login_count int NOT NULL DEFAULT 0,
   mob_log_count int NOT NULL DEFAULT 0, own_sms int NOT NULL DEFAULT 0, own_whatsapp int NOT NULL DEFAULT 0,
   payroll_count int NOT NULL DEFAULT 0, pos_customer_count int NOT NULL DEFAULT 0, product_type int NOT NULL DEFAULT 0,
   registration_days int NOT NULL DEFAULT 0, sales_partner_code varchar(100) NULL, state varchar(100) NULL, subscription_year datetime NULL,
   subscription_year_end datetime NULL, support_count int NOT NULL DEFAULT 0, tds_count int NOT NULL DEFAULT 0,
   team_size int NOT NULL DEFAULT 0, train_duration int NOT NULL DEFAULT 0, train_level int NOT NULL DEFAULT 0,
   train_status int NOT NULL DEFAULT 0, transaction_count int NOT NULL DEFAULT 0, turnover decimal(20,6) NOT NULL DEFAULT 0,
   usage_period int NOT NULL DEFAULT 0, use_batch int NOT NULL DEFAULT 0, use_branch int NOT NULL DEFAULT 0,
   use_garment int NOT NULL DEFAULT 0, use_markup int NOT NULL DEFAULT 0, use_multi_currency int NOT NULL DEFAULT 0,
   use_multi_unit int NOT NULL DEFAULT 0, use_serial int NOT NULL DEFAULT 0, use_warehouse int NOT NULL DEFAULT 0,
   user_mobile varchar(100) NULL, users int NOT NULL DEFAULT 0, vendor_count int NOT NULL DEFAULT 0, KEY ix_enterprise_stats_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE enterprise_stats_voucherwise_count (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, voucher_name varchar(100) NULL,
  trans_count int NOT NULL DEFAULT 0, KEY ix_enterprise_stats_voucherwise_count_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
