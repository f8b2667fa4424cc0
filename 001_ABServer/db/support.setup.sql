-- The support database, setup area: the website's blog, enquiries, webinars and training
-- requests.

-- Posts of the blog (type: the blog a post belongs to; approval_status: whether it is shown).
CREATE TABLE ab_blog (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  title varchar(50) NULL,
  description longtext NULL,
  image longblob NULL,
  partner_code varchar(50) NULL,
  submitted_by varchar(50) NULL,
  post_date datetime NULL,
  approval_status int NOT NULL DEFAULT 0,
  type int NOT NULL DEFAULT 0,
  read_count int NOT NULL DEFAULT 0,
  KEY ix_ab_blog_type (type, post_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE ab_enquiry (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  email varchar(50) NULL,
  phone_no varchar(20) NULL,
  name varchar(50) NULL,
  description varchar(1000) NULL,
  required_news_letter int NOT NULL DEFAULT 0,
  company varchar(50) NULL,
  no_of_employee int NOT NULL DEFAULT 0,
  turnover decimal(20,2) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Webinars on offer and who registered for each.
CREATE TABLE ab_webinar_schedule (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  title varchar(200) NULL,
  description text NULL,
  schedule_date datetime NULL,
  link varchar(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE ab_webinar_registration (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  schedule_id char(36) NULL,
  name varchar(50) NULL,
  business_name varchar(100) NULL,
  email varchar(50) NULL,
  phone varchar(20) NULL,
  KEY ix_ab_webinar_registration_schedule (schedule_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Training sessions asked for; confirmed once support fixes them.
CREATE TABLE ab_training_registration (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  topic varchar(200) NULL,
  requested_date datetime NULL,
  requested_time_slot varchar(30) NULL,
  requester_name varchar(45) NULL,
  business_name varchar(45) NULL,
  email varchar(45) NULL,
  phone varchar(20) NULL,
  is_confirmed int NOT NULL DEFAULT 0,
  confirmed_on datetime NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
