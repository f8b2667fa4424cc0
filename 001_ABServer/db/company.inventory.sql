-- The company database, inventory, production, project and POS masters the given code reads and
-- writes with no table of their own elsewhere: coupons, job-work rates, project activity
-- completions and pick/pack lists. Written from DataAccess.Queries.Inventory.cs,
-- FABDataService.SaveMasters.cs, FABDataService.OpeningStock.cs, ABDataService.Marketplaces.cs and the pick/pack reads
-- of ABDataService.PartyInfo.cs, ABDataService.PosLookups.cs and ABUtilityService.SyncAndMessaging.cs.

-- A coupon (cusage: ABCouponUsage; calculate_on: ABCouponCalculateOn; cvalue: the amount or the
-- per cent; item_set_template_id: the items a per cent coupon is worked on).
CREATE TABLE mst_coupon (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  code varchar(50) NULL,
  valid_upto datetime NULL,
  cusage int NOT NULL DEFAULT 0,
  calculate_on int NOT NULL DEFAULT 0,
  cvalue decimal(20,6) NOT NULL DEFAULT 0,
  max_amount decimal(20,6) NOT NULL DEFAULT 0,
  selected_item int NOT NULL DEFAULT 0,
  item_set_template_id char(36) NULL,
  master_type int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0,
  approval_status int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_coupon_company (company_id, code)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The rate of a job-work process (an item) for a finished item, per job-work document type.
CREATE TABLE mst_jobwork_rate (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  process_id char(36) NULL,
  finish_item_id char(36) NULL,
  rate decimal(20,6) NOT NULL DEFAULT 0,
  vtype int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_jobwork_rate_company (company_id, vtype)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The quantity of a project activity completed on a date (GetProjectTracking sums it).
CREATE TABLE tr_project_activity_complete (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  project_id char(36) NULL,
  site_id char(36) NULL,
  stage_id char(36) NULL,
  activity_id char(36) NULL,
  vdate datetime NULL,
  qty decimal(20,6) NOT NULL DEFAULT 0,
  remark varchar(250) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_tr_project_activity_complete (company_id, project_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A pick/pack list (the given reads name it by master_id) and its lines.
CREATE TABLE mst_pick_pack (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL, item_id char(36),
  name varchar(150) NULL,
  phone_no varchar(50) NULL,
  email varchar(100) NULL,
  party_id char(36) NULL,
  lot_qty decimal(20,6) NOT NULL DEFAULT 0,
  master_type int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0,
  approval_status int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  master_id char(36) AS (id) VIRTUAL,
  KEY ix_mst_pick_pack_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_pick_pack_detail (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  vid char(36) NULL,
  sr_no int NOT NULL DEFAULT 0,
  item_id char(36) NULL,
  sub_item_id char(36) NULL,
  pack_qty decimal(20,6) NOT NULL DEFAULT 0,
  qty decimal(20,6) NOT NULL DEFAULT 0,
  pack_unit_applicable int NOT NULL DEFAULT 0,
  sub_item_applicable int NOT NULL DEFAULT 0,
  stock_vs_pack decimal(20,6) NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_pick_pack_detail (company_id, vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;


-- The batch figures the barcode labels print from a document line's batch (GetBarcodePrintData
-- reads them from tr_batch under the same names as from et_batch).
ALTER TABLE tr_batch ADD retailer_markup decimal(20,6) DEFAULT 0, ADD wholesale_markup decimal(20,6) DEFAULT 0, ADD wholesale_rate decimal(20,6) DEFAULT 0,
  ADD dealer_markup decimal(20,6) DEFAULT 0, ADD dealer_rate decimal(20,6) DEFAULT 0, ADD remark varchar(250) NULL, ADD scheme_on decimal(20,6) DEFAULT 0,
  ADD free_qty decimal(20,6) DEFAULT 0;

-- The work order line a project's bill of quantities is for (GetWorkOrderDetail leaves out the
-- lines other bills of quantities took).
ALTER TABLE tr_project_boq ADD work_order_detail_id char(36) NULL;

-- The order line a production is made for (GetPendingOrderForProduction leaves what was
-- produced for a line out of its pending quantity).
ALTER TABLE tr_bom_production ADD order_detail_id char(36) NULL;

-- Item weighments: made in the desktop and synced up (UpdateServerFromClient writes the columns
-- the server has), printed by GetDocumentPrintData ITEM_WEIGHMENT; an item merge moves them.
CREATE TABLE tr_item_weighment (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  item_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_tr_item_weighment_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
