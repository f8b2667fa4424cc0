-- The support database, miscellaneous area: the website's questions and answers, the partners'
-- test and the support team's own log. Written from DataAccess.Queries.Misc.cs.

CREATE TABLE ab_question (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  subject varchar(50) NULL,
  description text NULL,
  submitted_by varchar(50) NULL,
  question_date datetime NULL,
  user_id char(36) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE ab_answer (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  question_id char(36) NULL,
  description text NULL,
  submitted_by varchar(50) NULL,
  answer_date datetime NULL,
  KEY ix_ab_answer_question (question_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A question of the partners' test: four choices, right_option the right one (1..4).
CREATE TABLE ab_test_question (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  question text NULL,
  option1 varchar(250) NULL,
  option2 varchar(250) NULL,
  option3 varchar(250) NULL,
  option4 varchar(250) NULL,
  right_option int NOT NULL DEFAULT 0,
  sequence int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A test taken by a partner and the choice given to each question.
CREATE TABLE ab_test_result (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  partner_id char(36) NULL,
  result_date datetime NULL,
  gain_point int NOT NULL DEFAULT 0,
  KEY ix_ab_test_result_partner (partner_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE ab_test_answer (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  result_id char(36) NULL,
  partner_id char(36) NULL,
  question_id char(36) NULL,
  answer_option int NOT NULL DEFAULT 0,
  KEY ix_ab_test_answer_result (result_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The support team's log (log_type: AbMiscLogType_Support): account managers changed,
-- subscriptions extended or moved, with the account and company they concern.
CREATE TABLE log_support_misc (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  log_type int NOT NULL DEFAULT 0,
  crm_user_id char(36) NULL,
  from_manager_id char(36) NULL,
  to_manager_id char(36) NULL,
  accounts_code int NOT NULL DEFAULT 0,
  company_code varchar(10) NULL,
  for_days int NOT NULL DEFAULT 0,
  remark varchar(500) NULL,
  KEY ix_log_support_misc_type (log_type, updated_at)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
