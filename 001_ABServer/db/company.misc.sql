-- The company database, miscellaneous area: customers' remarks on mailed documents and each
-- user's dashboard. Written from DataAccess.Queries.Misc.cs and FABDataService.DisplayPartyRates.cs.

-- A remark a customer left on a document mailed to him (through its link).
CREATE TABLE log_customer_remark (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  vid char(36) NULL,
  vno varchar(50) NULL,
  vtype int NOT NULL DEFAULT 0,
  remark varchar(200) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_log_customer_remark_vid (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The key figure groups of a user's dashboard, in order, with how their zoom shows.
CREATE TABLE con_user_dashboard_keyfigure (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  user_id char(36) NULL,
  seq int NOT NULL DEFAULT 0,
  keyfigure_group_type int NOT NULL DEFAULT 0,
  zoom_widget_type int NOT NULL DEFAULT 0,
  zoom_view_type int NOT NULL DEFAULT 0,
  zoom_color_pallet int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_user_dashboard_keyfigure_user (enterprise_id, user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The widgets of a user's dashboard, in order.
CREATE TABLE con_user_dashboard_widget (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  user_id char(36) NULL,
  seq int NOT NULL DEFAULT 0,
  widget_type int NOT NULL DEFAULT 0,
  view_type int NOT NULL DEFAULT 0,
  color_pallet int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_con_user_dashboard_widget_user (enterprise_id, user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A dashboard area's figures (area: AbDashboardWidgetArea, type: the key figure) of a company as
-- worked out on data_date for the locations the user sees (skip_branch_ids: those left out), kept
-- as the answer's JSON; shown again that day until a refresh.
CREATE TABLE con_dashboard_static_data (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  area int NOT NULL DEFAULT 0,
  type int NOT NULL DEFAULT 0,
  skip_branch_ids text NULL,
  data_date date NULL,
  data longtext NULL,
  KEY ix_con_dashboard_static_data_company (company_id, area, type)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
