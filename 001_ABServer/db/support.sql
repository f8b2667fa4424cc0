-- The support database: the account (lead) of every enterprise, partners, landing-page visits,
-- feedback and surveys. Queries reach these tables as support.<table>.

-- code numbers the accounts; enterprise_id links an account to the enterprise registered from it.
CREATE TABLE ab_accounts (
  code int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  updated_at datetime NULL,
  dated datetime NULL,
  company_name varchar(100) NULL,
  title varchar(45) NULL,
  first_name varchar(45) NULL,
  last_name varchar(45) NULL,
  phone_no varchar(100) NULL,
  email_id varchar(100) NULL,
  address varchar(200) NULL,
  city varchar(45) NULL,
  state varchar(45) NULL,
  country varchar(45) NULL,
  enterprise_id char(36) NULL,
  business_type int NOT NULL DEFAULT 0,
  industry int NOT NULL DEFAULT 0,
  industry_name varchar(100) NULL,
  current_solution int NOT NULL DEFAULT 0,
  current_solution_name varchar(100) NULL,
  source int NOT NULL DEFAULT 0,
  source_name varchar(45) NULL,
  source_emp_id char(36) NULL,
  partner_id char(36) NULL,
  partner_code varchar(45) NULL,
  status int NOT NULL DEFAULT 0,
  status_name varchar(45) NULL,
  closure_remark varchar(200) NULL,
  closure_reason int NOT NULL DEFAULT 0,
  closure_date datetime NULL,
  accounts_manager_id char(36) NULL,
  utm_source varchar(50) NULL,
  utm_medium varchar(50) NULL,
  utm_campaign varchar(50) NULL,
  utm_creative varchar(50) NULL,
  visit_id char(36) NULL,
  is_partner_pool int NOT NULL DEFAULT 0,
  demo_done int NOT NULL DEFAULT 0,
  dsk_log_count int NOT NULL DEFAULT 0,
  mob_log_count int NOT NULL DEFAULT 0,
  target_product int NOT NULL DEFAULT 0,
  KEY ix_ab_accounts_email (email_id),
  KEY ix_ab_accounts_enterprise (enterprise_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE ab_accounts_remark (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  accounts_code int NOT NULL,
  user_id char(36) NULL,
  remark varchar(200) NULL,
  dated datetime NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE ab_lending_page_visit (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  ip_address varchar(50) NULL,
  utm_source varchar(50) NULL,
  utm_medium varchar(50) NULL,
  utm_campaign varchar(50) NULL,
  utm_creative varchar(50) NULL,
  KEY ix_ab_lending_page_visit_ip (ip_address)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE partner_onboarding (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  partner_code varchar(10) NULL,
  manager_id char(36) NULL,
  rate_type int NOT NULL DEFAULT 0,
  company_name varchar(100) NULL,
  city varchar(50) NULL,
  office_address varchar(500) NULL,
  support_email varchar(100) NULL,
  support_contact_person varchar(100) NULL,
  last_name varchar(50) NULL,
  support_phone_no varchar(50) NULL,
  first_name varchar(50) NULL, email varchar(100) NULL, phone_no varchar(50) NULL, under_partner_code varchar(10) NULL,
  category int NOT NULL DEFAULT 0, state varchar(45) NULL, country varchar(45) NULL, pincode varchar(10) NULL, website varchar(100) NULL,
  web_address varchar(200) NULL, gst_no varchar(20) NULL, longitude varchar(30) NULL, latitude varchar(30) NULL, type_of_industry varchar(100) NULL,
  commission_rate decimal(20,6) NOT NULL DEFAULT 0, field_manager_id char(36) NULL, support_manager_id char(36) NULL, about_practice text NULL,
  about_clients text NULL, accounting_service text NULL, product_service text NULL, head_approved int NOT NULL DEFAULT 0, head_approver_id char(36) NULL,
  head_approval_remark varchar(200) NULL, finance_approved int NOT NULL DEFAULT 0, finance_approver_id char(36) NULL,
  finance_approval_remark varchar(200) NULL, facilitator_approved int NOT NULL DEFAULT 0, facilitator_approver_id char(36) NULL,
  facilitator_approval_remark varchar(200) NULL, inactive int NOT NULL DEFAULT 0,
  KEY ix_partner_onboarding_code (partner_code)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A partner's picture for the partner directory (id: partner_onboarding.id).
CREATE TABLE partner_onboarding_extin (
  id char(36) NOT NULL PRIMARY KEY,
  partner_image longblob NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE feedback (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  name varchar(100) NULL,
  email varchar(100) NULL,
  phone varchar(50) NULL,
  rating int NOT NULL DEFAULT 0,
  rating_web int NOT NULL DEFAULT 0,
  rating_mobile int NOT NULL DEFAULT 0,
  feedback varchar(1000) NULL,
  crm_user_id char(36) NULL,
  feedback_from int NOT NULL DEFAULT 0,
  KEY ix_feedback_enterprise (enterprise_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Feedback calls queued for the support team (an enterprise not using the product 45 or 90
-- days after its order, ...): auto or manual, its kind, status 0 until called.
CREATE TABLE ab_customer_feedback_schedule (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  schedule_date date NULL,
  auto_manual int NOT NULL DEFAULT 0,
  feedback_type int NOT NULL DEFAULT 0,
  status int NOT NULL DEFAULT 0,
  KEY ix_ab_customer_feedback_schedule_enterprise (enterprise_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE ab_survey_24_nov (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  user_id char(36) NULL,
  survey_index int NOT NULL DEFAULT 0,
  KEY ix_ab_survey_user (user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
