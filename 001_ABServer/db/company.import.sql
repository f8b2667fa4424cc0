-- The company database, import area: the Excel formats of imports (which column of the sheet
-- feeds which field). Written from DataAccess.Queries.Import.cs and ABImportService.cs.

-- One row per field of a format (master_id: the format, name its name; enterprise_id empty for
-- a format every enterprise may use).
CREATE TABLE mst_excel_format (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  master_id char(36) NULL,
  name varchar(50) NULL,
  vtype int NOT NULL DEFAULT 0,
  ab_col_name varchar(50) NULL,
  excel_col_name varchar(50) NULL,
  default_value varchar(100) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_excel_format_master (master_id),
  KEY ix_mst_excel_format_enterprise (enterprise_id, vtype)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
