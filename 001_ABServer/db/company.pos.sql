-- The company database, POS area: promotions and the day start/close of counters. Written from
-- DataAccess.Queries.POS.cs, FABDataService.ReceiptPayment.cs and ABDataService_PosExtn.cs.

-- A promotion (promo_type: AbPromotionType; discount_on: line value or taxable; upto1..4 and
-- discount1..4 the bill value slabs; x/y_item_level: whether the lists name items, groups,
-- categories or brands). from_time/to_time: the hours of the day it runs.
CREATE TABLE mst_pos_promotion (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  name varchar(150) NULL,
  promo_type int NOT NULL DEFAULT 0,
  from_date datetime NULL,
  to_date datetime NULL,
  from_time datetime NULL,
  to_time datetime NULL,
  discount_on int NOT NULL DEFAULT 0,
  discount_rate decimal(20,6) NOT NULL DEFAULT 0,
  x_qty decimal(20,6) NOT NULL DEFAULT 0,
  y_qty decimal(20,6) NOT NULL DEFAULT 0,
  all_item int NOT NULL DEFAULT 0,
  upto1 decimal(20,6) NOT NULL DEFAULT 0,
  discount1 decimal(20,6) NOT NULL DEFAULT 0,
  upto2 decimal(20,6) NOT NULL DEFAULT 0,
  discount2 decimal(20,6) NOT NULL DEFAULT 0,
  upto3 decimal(20,6) NOT NULL DEFAULT 0,
  discount3 decimal(20,6) NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0,
  upto4 decimal(20,6) NOT NULL DEFAULT 0,
  discount4 decimal(20,6) NOT NULL DEFAULT 0,
  x_item_level int NOT NULL DEFAULT 0,
  y_item_level int NOT NULL DEFAULT 0,
  sequence int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_pos_promotion_company (company_id, from_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The X (set_seq 0) and Y (1) items (or groups, categories, brands) of a promotion.
CREATE TABLE mst_pos_promotion_item (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  promotion_id char(36) NULL,
  item_id char(36) NULL,
  set_seq int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_pos_promotion_item_promotion (promotion_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Locations (is_company 0) and companies (1) a promotion does not run at.
CREATE TABLE mst_pos_promotion_skip_location (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  promtion_id char(36) NULL,
  branch_id char(36) NULL,
  is_company int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_pos_promotion_skip_location_promotion (promtion_id),
  KEY ix_mst_pos_promotion_skip_location_branch (branch_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- For every x_qty of the X item bought, y_qty of the Y item free.
CREATE TABLE mst_pos_promotion_free_item (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  promotion_id char(36) NULL,
  x_item_id char(36) NULL,
  x_qty decimal(20,6) NOT NULL DEFAULT 0,
  y_item_id char(36) NULL,
  y_qty decimal(20,6) NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_pos_promotion_free_item_promotion (promotion_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The start (is_close 0) and close (1) of a counter's day, by the user at the counter, with the
-- cash counted.
CREATE TABLE tr_pos_day_start_close (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  counter_id char(36) NULL,
  user_id char(36) NULL,
  vdate datetime NULL,
  is_close int NOT NULL DEFAULT 0,
  opening_cash decimal(20,6) NOT NULL DEFAULT 0,
  closing_cash decimal(20,6) NOT NULL DEFAULT 0,
  cash_expense decimal(20,6) NOT NULL DEFAULT 0,
  remark varchar(250) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_tr_pos_day_start_close_counter (company_id, counter_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
