-- Masters of a company (items and their groups' children, sub items, attributes, territories,
-- transporters, ports, production floors, banks, GST classifications, party contacts, rate
-- lists and charges, employees) and the views the print and report queries read masters
-- through. Loaded after company.sql, whose tables (mst_party, mst_item_group, mst_location,
-- mst_warehouse, ...) these refer to. Column names are those the server reads and writes.

-- ---------------------------------------------------------------- items
-- The item master (SaveMstItem writes the columns up to approval_status in its order).
CREATE TABLE mst_item (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(200) NULL, code varchar(50) NULL, code_prefix varchar(10) NULL, code_no int NOT NULL DEFAULT 0,
  master_type int NOT NULL DEFAULT 0, group_id char(36) NULL, type int NOT NULL DEFAULT 0, item_mode int NOT NULL DEFAULT 0,
  stock_unit_id char(36) NULL, pack_unit_id char(36) NULL, stock_vs_pack decimal(20,6) NOT NULL DEFAULT 1,
  gpack_unit_id char(36) NULL, pack_vs_gpack decimal(20,6) NOT NULL DEFAULT 1, unit_option int NOT NULL DEFAULT 0,
  gst_classification_id char(36) NULL, vat_tax_id char(36) NULL, sales_gl_id char(36) NULL, purchase_gl_id char(36) NULL,
  inventory_gl_id char(36) NULL, depreciation_gl_id char(36) NULL,
  sales_rate decimal(20,6) NOT NULL DEFAULT 0, purchase_rate decimal(20,6) NOT NULL DEFAULT 0, mrp decimal(20,6) NOT NULL DEFAULT 0,
  min_rate decimal(20,6) NOT NULL DEFAULT 0, markup_percentage decimal(20,6) NOT NULL DEFAULT 0, rate_per decimal(20,6) NOT NULL DEFAULT 1,
  minimum_level decimal(20,6) NOT NULL DEFAULT 0, maximum_level int NOT NULL DEFAULT 0,
  barcode varchar(50) NULL, packet_barcode varchar(50) NULL, weigh_scale_barcode varchar(50) NULL, brand_id char(36) NULL, item_category_id char(36) NULL, salesman_id char(36) NULL,
  sales_description varchar(500) NULL, purchase_description varchar(500) NULL, einvoice_description varchar(100) NULL,
  rack_box varchar(50) NULL, salt varchar(200) NULL,
  serial_tracking int NOT NULL DEFAULT 0, batch_wise_inventory int NOT NULL DEFAULT 0, batch_wise_rate int NOT NULL DEFAULT 0,
  sub_item_applicable int NOT NULL DEFAULT 0, input_dimension int NOT NULL DEFAULT 0, ask_udf_in_document int NOT NULL DEFAULT 0,
  skip_multi_mrp int NOT NULL DEFAULT 0, print_barcode int NOT NULL DEFAULT 0, gst_input_not_applicable int NOT NULL DEFAULT 0,
  exclude_in_cvss int NOT NULL DEFAULT 0, garment_item_type int NOT NULL DEFAULT 0, procurement int NOT NULL DEFAULT 0,
  rm_item_id char(36) NULL, metal_purity decimal(20,6) NOT NULL DEFAULT 0,
  free_template_id char(36) NULL, suggested_template_id char(36) NULL, specification_template_id char(36) NULL,
  sales_misc_1 decimal(20,6) NOT NULL DEFAULT 0, sales_misc_2 decimal(20,6) NOT NULL DEFAULT 0, sales_misc_3 decimal(20,6) NOT NULL DEFAULT 0,
  purchase_misc_1 decimal(20,6) NOT NULL DEFAULT 0, purchase_misc_2 decimal(20,6) NOT NULL DEFAULT 0, purchase_misc_3 decimal(20,6) NOT NULL DEFAULT 0,
  udf1 varchar(50) NULL, udf2 varchar(50) NULL, udf3 varchar(50) NULL, udf4 varchar(50) NULL, udf5 varchar(50) NULL,
  item_image longblob NULL, inactive int NOT NULL DEFAULT 0, predefined int NOT NULL DEFAULT 0, approval_status int NOT NULL DEFAULT 0,
  -- Read by the print, rate and asset queries; Separate_pack_unit is the given code's name of unit_option.
  print_name varchar(200) NULL, rate_per_purchase decimal(20,6) NOT NULL DEFAULT 1, Separate_pack_unit int AS (unit_option) VIRTUAL,
  attribute1_id char(36) NULL, attribute2_id char(36) NULL, attribute3_id char(36) NULL, attribute4_id char(36) NULL, attribute5_id char(36) NULL,
  wholesale_rate decimal(20,6) NOT NULL DEFAULT 0, dealer_rate decimal(20,6) NOT NULL DEFAULT 0, barcode_prefix varchar(20) NULL,
  project_revenue_category_id char(36) NULL, installation_required int NOT NULL DEFAULT 0, weight decimal(20,6) NOT NULL DEFAULT 0,
  id_name varchar(100) NULL, lanreria_mdb_id varchar(50) NULL, out_of_stock int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  -- The units under the names the delete check of a unit reads.
  stock_unit char(36) AS (stock_unit_id) VIRTUAL, pack_unit char(36) AS (pack_unit_id) VIRTUAL,
  KEY ix_mst_item_company (company_id), KEY ix_mst_item_code (company_id, code), KEY ix_mst_item_barcode (company_id, barcode), KEY ix_mst_item_group (group_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The items of a bundle item (master_item_id) with their share of its cost.
CREATE TABLE mst_item_bundle (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_item_id char(36) NULL, item_id char(36) NULL, qty decimal(20,6) NOT NULL DEFAULT 0, cost_percentage decimal(20,6) NOT NULL DEFAULT 0,
  sequence int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_item_bundle_master (master_item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The codes other parties or marketplaces (mst_mapping_code_master) give an item.
CREATE TABLE mst_item_mapping_code (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  item_id char(36) NULL, map_master_id char(36) NULL, mapping_code varchar(100) NULL, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_item_mapping_code_item (item_id), KEY ix_mst_item_mapping_code_code (company_id, mapping_code)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Sub items (sizes, shades, ... of an item), with their own barcode, rates and attributes.
CREATE TABLE mst_sub_item (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(200) NULL, code varchar(50) NULL, code_no int NOT NULL DEFAULT 0, code_prefix varchar(10) NULL, master_type int NOT NULL DEFAULT 0,
  approval_status int NOT NULL DEFAULT 0, item_id char(36) NULL, barcode varchar(50) NULL, sales_rate decimal(20,6) NOT NULL DEFAULT 0, purchase_rate decimal(20,6) NOT NULL DEFAULT 0,
  mrp decimal(20,6) NOT NULL DEFAULT 0, attribute1_id char(36) NULL, attribute2_id char(36) NULL, attribute3_id char(36) NULL,
  attribute4_id char(36) NULL, attribute5_id char(36) NULL, inactive int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  -- Read by the barcode labels of sub items (GetBarcodePrintData), as of items.
  sales_misc_1 decimal(20,6) NOT NULL DEFAULT 0, sales_misc_2 decimal(20,6) NOT NULL DEFAULT 0, sales_misc_3 decimal(20,6) NOT NULL DEFAULT 0,
  purchase_misc_1 decimal(20,6) NOT NULL DEFAULT 0, purchase_misc_2 decimal(20,6) NOT NULL DEFAULT 0, purchase_misc_3 decimal(20,6) NOT NULL DEFAULT 0,
  KEY ix_mst_sub_item_item (item_id), KEY ix_mst_sub_item_barcode (company_id, barcode)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The values of the attributes: of stock lines (item attributes 1..5, item_id when the value
-- belongs to one item), of the item master, of the sub item master, of fixed assets and of
-- timesheet lines. sequence is the attribute's number.
CREATE TABLE mst_item_attributes (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0, item_id char(36) NULL, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_item_attributes_company (company_id, sequence)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_item_master_attributes (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_item_master_attributes_company (company_id, sequence)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_sub_item_master_attributes (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_sub_item_master_attributes_company (company_id, sequence)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_fixed_asset_attributes (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_fixed_asset_attributes_company (company_id, sequence)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- small masters
-- The master head (id, updated_at, enterprise_id, company_id, name, master_type, code,
-- code_no, inactive) and the master's own columns.
CREATE TABLE mst_territory (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_territory_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_transporter (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, gst_no varchar(15) NULL, website_url varchar(200) NULL, predefined int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_transporter_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_production_floor (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_production_floor_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Ports of loading and discharge (export documents).
CREATE TABLE mst_port (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, address varchar(500) NULL, country varchar(10) NULL, state_id char(36) NULL, city_id char(36) NULL,
  pin varchar(20) NULL, phone varchar(50) NULL, email varchar(100) NULL, longitude varchar(30) NULL, latitude varchar(30) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_port_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Categories of employees (their postings name one).
CREATE TABLE mst_employee_category (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_employee_category_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Banks named on cheques and bank references.
CREATE TABLE mst_bank (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, predefined int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_bank_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The addresses goods are dispatched from or shipped to, of the company or of a party
-- (under_party_id).
CREATE TABLE mst_dispatch_from (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0, code_prefix varchar(10) NULL,
  inactive int NOT NULL DEFAULT 0, under_party_id char(36) NULL, contact_person varchar(100) NULL, address varchar(500) NULL, country varchar(10) NULL,
  state char(36) NULL, city char(36) NULL, pin varchar(20) NULL, phone varchar(50) NULL, email varchar(100) NULL, longitude varchar(30) NULL,
  latitude varchar(30) NULL, gst_no varchar(20) NULL, approval_status int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_dispatch_from_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Loyalty card kinds of POS customers: points earned per amount and their redemption.
CREATE TABLE mst_loyalty_card (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(50) NULL, per_amount decimal(20,6) NOT NULL DEFAULT 0, no_of_point decimal(20,6) NOT NULL DEFAULT 0,
  redeem_amount_per_point decimal(20,6) NOT NULL DEFAULT 0, minimum_redeem_points decimal(20,6) NOT NULL DEFAULT 0,
  birthday_discount decimal(20,6) NOT NULL DEFAULT 0, anniversary_discount decimal(20,6) NOT NULL DEFAULT 0, calculate_on int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_loyalty_card_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Each merge of one master into another (the ids and their numbers).
CREATE TABLE log_merge_master (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_type int NOT NULL DEFAULT 0, user_id char(36) NULL, from_master_id char(36) NULL, from_master_no varchar(100) NULL,
  to_master_id char(36) NULL, to_master_no varchar(100) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_log_merge_master_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The contact persons of a party.
CREATE TABLE mst_party_contact_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  party_id char(36) NULL, name varchar(100) NULL, phone varchar(50) NULL, email varchar(100) NULL, designation varchar(100) NULL,
  sequence int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_party_contact_detail_party (party_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- employees
CREATE TABLE mst_employee (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, code varchar(50) NULL, code_prefix varchar(10) NULL, code_no int NOT NULL DEFAULT 0,
  father_name text NULL, mother_name text NULL, marital_status int NOT NULL DEFAULT 0, dob datetime NULL, spouse_name text NULL,
  sex int NOT NULL DEFAULT 0, anniversary datetime NULL, blood_group int NOT NULL DEFAULT 0, religion text NULL, nationality text NULL,
  current_address text NULL, current_country varchar(10) NULL, current_state_id char(36) NULL, current_city_id char(36) NULL,
  current_pin text NULL, current_phone varchar(50) NULL, current_email varchar(100) NULL, current_longitude text NULL, current_latitude text NULL,
  permanent_address text NULL, permanent_country varchar(10) NULL, permanent_state_id char(36) NULL, permanent_city_id char(36) NULL,
  permanent_pin text NULL, permanent_phone text NULL, permanent_email text NULL, permanent_longitude text NULL,
  permanent_latitude text NULL, emergency_contact_name text NULL, relation text NULL, cell_no text NULL, phone_no text NULL,
  emailid varchar(50) NULL, city_type int NOT NULL DEFAULT 0, joining_date datetime NULL, confirmation_date datetime NULL, probation_months int NOT NULL DEFAULT 0,
  notice_days int NOT NULL DEFAULT 0, salary_wages int NOT NULL DEFAULT 0, sourcing text NULL, skill_set_id char(36) NULL,
  pan_no text NULL, uan_no text NULL, voter_card_no text NULL, civil_id_no text NULL, aadhar_card_no text NULL,
  passport_no text NULL, dl_no text NULL, visa_valid_upto datetime NULL, passport_valid_upto datetime NULL, dl_valid_upto datetime NULL,
  esi_applicable int NOT NULL DEFAULT 0, esi_no text NULL, esi_start_date datetime NULL, pf_applicable int NOT NULL DEFAULT 0, pf_no text NULL,
  pf_start_date datetime NULL, bank_id char(36) NULL, bank_banrch text NULL, bank_ac_no text NULL, swift_code text NULL,
  ac_holder_name text NULL, image longblob NULL, master_type int NOT NULL DEFAULT 0, allow_mobile_access int NOT NULL DEFAULT 0,
  mobile_access_password text NULL, prof_tax_applicable int NOT NULL DEFAULT 0, lwf_applicable int NOT NULL DEFAULT 0,
  udf1 text NULL, udf2 text NULL, udf3 text NULL, udf4 text NULL, udf5 text NULL, card_no varchar(50) NULL,
  billing_item_id char(36) NULL, overtime_applicable int NOT NULL DEFAULT 0, left_date datetime NULL, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_employee_company (company_id), KEY ix_mst_employee_phone (company_id, current_phone)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_employee_experience (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, emp_id char(36) NULL,
  company_name varchar(100) NULL, designation varchar(100) NULL, place varchar(100) NULL, reason_of_leaving varchar(100) NULL,
  period_year int NOT NULL DEFAULT 0, period_month int NOT NULL DEFAULT 0, from_date datetime NULL, to_date datetime NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_employee_experience_emp (emp_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_employee_qualification (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, emp_id char(36) NULL,
  degree varchar(100) NULL, passing_year int NOT NULL DEFAULT 0, institute varchar(100) NULL, score decimal(20,6) NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_employee_qualification_emp (emp_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The leaves (mst_employee_leave) that apply to an employee.
CREATE TABLE mst_employee_leave_applicable (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, emp_id char(36) NULL,
  leave_id char(36) NULL, applicable int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_employee_leave_applicable_emp (emp_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Where an employee works from a date on: branch, department, designation, category, shift,
-- late/early rules and the one reported to.
CREATE TABLE mst_employee_posting (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, emp_id char(36) NULL,
  branch_id char(36) NULL, department_id char(36) NULL, designation_id char(36) NULL, category_id char(36) NULL, effective_from datetime NULL,
  shift_id char(36) NULL, late_in_rule_id char(36) NULL, early_out_rule_id char(36) NULL, reporting_to_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_employee_posting_emp (emp_id, effective_from), KEY ix_mst_employee_posting_reporting (reporting_to_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- An employee's salary structure from a date on (misc1..10 the salary heads of the setup).
CREATE TABLE mst_employee_salary (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, emp_id char(36) NULL,
  effective_from datetime NULL, misc1 decimal(20,6) NOT NULL DEFAULT 0, misc2 decimal(20,6) NOT NULL DEFAULT 0, misc3 decimal(20,6) NOT NULL DEFAULT 0,
  misc4 decimal(20,6) NOT NULL DEFAULT 0, misc5 decimal(20,6) NOT NULL DEFAULT 0, misc6 decimal(20,6) NOT NULL DEFAULT 0, misc7 decimal(20,6) NOT NULL DEFAULT 0,
  misc8 decimal(20,6) NOT NULL DEFAULT 0, misc9 decimal(20,6) NOT NULL DEFAULT 0, misc10 decimal(20,6) NOT NULL DEFAULT 0,
  esi_employee decimal(20,6) NOT NULL DEFAULT 0, esi_employer decimal(20,6) NOT NULL DEFAULT 0, pf_employee decimal(20,6) NOT NULL DEFAULT 0,
  pf_employer decimal(20,6) NOT NULL DEFAULT 0, lwf_employee decimal(20,6) NOT NULL DEFAULT 0, lwf_employer decimal(20,6) NOT NULL DEFAULT 0,
  professional_tax decimal(20,6) NOT NULL DEFAULT 0, tds decimal(20,6) NOT NULL DEFAULT 0, ctc decimal(20,6) NOT NULL DEFAULT 0,
  in_hand decimal(20,6) NOT NULL DEFAULT 0, vpf_amount decimal(20,6) NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_employee_salary_emp (emp_id, effective_from)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Late-in and early-out rules (master_type tells which): points per late or early mark by
-- minutes (upto_n: the minutes, points_n: the points) and the points a day's pay stands for.
CREATE TABLE mst_employee_late_early_rule (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(50) NULL, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0, master_type int NOT NULL DEFAULT 0, inactive int NOT NULL DEFAULT 0,
  predefined int NOT NULL DEFAULT 0, monthly_allowed_points int NOT NULL DEFAULT 0, points_for_one_day_deduction int NOT NULL DEFAULT 0,
  upto_1 int NOT NULL DEFAULT 0, points_1 int NOT NULL DEFAULT 0, upto_2 int NOT NULL DEFAULT 0, points_2 int NOT NULL DEFAULT 0,
  upto_3 int NOT NULL DEFAULT 0, points_3 int NOT NULL DEFAULT 0, upto_4 int NOT NULL DEFAULT 0, points_4 int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_employee_late_early_rule_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- GST classification (HSN/SAC)
CREATE TABLE mst_gst_classification (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(50) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0, code_prefix varchar(10) NULL,
  id_name varchar(500) NULL, type int NOT NULL DEFAULT 0, inactive int NOT NULL DEFAULT 0, approval_status int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_gst_classification_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The taxes of a classification from a date on (master_id: the classification); the tax codes
-- are kept under the names the save writes and read under the names the queries read.
CREATE TABLE mst_gst_tax (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, effective_from datetime NULL, tax_code_id char(36) NULL, tax_code_purchase_id char(36) NULL,
  threshold_price decimal(20,6) NOT NULL DEFAULT 0, tax_code_below_threshold_id char(36) NULL,
  cess_rate decimal(20,6) NOT NULL DEFAULT 0, cess_calculation int NOT NULL DEFAULT 0, state_cess_rate decimal(20,6) NOT NULL DEFAULT 0,
  state_cess_calculation int NOT NULL DEFAULT 0, state_cess_on int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  tax_id char(36) AS (tax_code_id) VIRTUAL, purchase_tax_id char(36) AS (tax_code_purchase_id) VIRTUAL,
  tax_code_id_below_threshold char(36) AS (tax_code_below_threshold_id) VIRTUAL,
  KEY ix_mst_gst_tax_master (master_id, effective_from)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- one value under two names
-- A branch's state and city are state_id/city_id to the company setup and state/city to the
-- record save; an item group's grand pack unit is gpack_unit_id and grand_pack_unit_id. Each
-- write keeps both names equal.
CREATE TRIGGER mst_location_bi BEFORE INSERT ON mst_location FOR EACH ROW
  SET NEW.state_id = ifnull(NEW.state_id, NEW.state), NEW.state = ifnull(NEW.state, NEW.state_id),
      NEW.city_id = ifnull(NEW.city_id, NEW.city), NEW.city = ifnull(NEW.city, NEW.city_id);
CREATE TRIGGER mst_location_bu BEFORE UPDATE ON mst_location FOR EACH ROW
  SET NEW.state_id = IF(NEW.state <=> OLD.state, NEW.state_id, NEW.state), NEW.state = IF(NEW.state_id <=> OLD.state_id, NEW.state, NEW.state_id),
      NEW.city_id = IF(NEW.city <=> OLD.city, NEW.city_id, NEW.city), NEW.city = IF(NEW.city_id <=> OLD.city_id, NEW.city, NEW.city_id);
CREATE TRIGGER mst_item_group_bi BEFORE INSERT ON mst_item_group FOR EACH ROW
  SET NEW.gpack_unit_id = ifnull(NEW.gpack_unit_id, NEW.grand_pack_unit_id), NEW.grand_pack_unit_id = ifnull(NEW.grand_pack_unit_id, NEW.gpack_unit_id);
CREATE TRIGGER mst_item_group_bu BEFORE UPDATE ON mst_item_group FOR EACH ROW
  SET NEW.gpack_unit_id = IF(NEW.grand_pack_unit_id <=> OLD.grand_pack_unit_id, NEW.gpack_unit_id, NEW.grand_pack_unit_id),
      NEW.grand_pack_unit_id = IF(NEW.gpack_unit_id <=> OLD.gpack_unit_id, NEW.grand_pack_unit_id, NEW.gpack_unit_id);

-- ---------------------------------------------------------------- price lists and charges
-- A rate list (master_id) is its rows: an item's (or sub item's) rates from a date on, for a
-- price category, brand and branch. A list of no price category holds '' (Save_Rate_Master), which
-- DisplayItemPrice and GetLatestPriceList match by price_category_id = (varchar: '' is no Guid to read).
CREATE TABLE mst_rate (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, description varchar(50) NULL, price_category_id varchar(36) NULL, master_type int NOT NULL DEFAULT 0, effective_from datetime NULL,
  item_id char(36) NULL, rate decimal(20,6) NOT NULL DEFAULT 0, mrp decimal(20,6) NOT NULL DEFAULT 0, misc1 decimal(20,6) NOT NULL DEFAULT 0,
  misc2 decimal(20,6) NOT NULL DEFAULT 0, misc3 decimal(20,6) NOT NULL DEFAULT 0, min_rate decimal(20,6) NOT NULL DEFAULT 0, brand_id char(36) NULL,
  subitem_id char(36) NULL, wholesale_rate decimal(20,6) NOT NULL DEFAULT 0, dealer_rate decimal(20,6) NOT NULL DEFAULT 0, location_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_rate_master (master_id), KEY ix_mst_rate_item (company_id, item_id, effective_from)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Quantity slabs (upto: the quantity, value: the rate) and rate options of a list's items.
CREATE TABLE mst_rate_slab (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, master_type int NOT NULL DEFAULT 0, item_id char(36) NULL, upto decimal(20,6) NOT NULL DEFAULT 0,
  value decimal(20,6) NOT NULL DEFAULT 0, misc decimal(20,6) NOT NULL DEFAULT 0, subitem_id char(36) NULL, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_rate_slab_master (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_rate_option (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, master_type int NOT NULL DEFAULT 0, item_id char(36) NULL, value decimal(20,6) NOT NULL DEFAULT 0,
  misc decimal(20,6) NOT NULL DEFAULT 0, subitem_id char(36) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_rate_option_master (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Charges lists (master_id) by party, by brand or by party and brand, from a date on: the
-- item-level and document-level misc charges (retail, wholesale and dealer).
CREATE TABLE mst_partywise_charges (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, description varchar(50) NULL, master_type int NOT NULL DEFAULT 0, effective_from datetime NULL,
  party_id char(36) NULL, brand_id char(36) NULL, misc1_item decimal(20,6) NOT NULL DEFAULT 0, misc2_item decimal(20,6) NOT NULL DEFAULT 0,
  misc3_item decimal(20,6) NOT NULL DEFAULT 0, misc1_doc decimal(20,6) NOT NULL DEFAULT 0, misc2_doc decimal(20,6) NOT NULL DEFAULT 0,
  misc3_doc decimal(20,6) NOT NULL DEFAULT 0, misc1_item_wholesales decimal(20,6) NOT NULL DEFAULT 0, misc2_item_wholesales decimal(20,6) NOT NULL DEFAULT 0,
  misc3_item_wholesales decimal(20,6) NOT NULL DEFAULT 0, misc1_item_dealer decimal(20,6) NOT NULL DEFAULT 0, misc2_item_dealer decimal(20,6) NOT NULL DEFAULT 0,
  misc3_item_dealer decimal(20,6) NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_partywise_charges_master (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- item specifications and templates
CREATE TABLE mst_item_specification_group (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_item_specification_group_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A specification (a property items have) under its group (parent_id), typed or chosen from
-- its values.
CREATE TABLE mst_item_specification_type (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, parent_id char(36) NULL, input_type int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_item_specification_type_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_item_specification_value (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, specification_id char(36) NULL, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_item_specification_value_spec (specification_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The specifications of an item: the value chosen (value_id) or typed (value).
CREATE TABLE mst_item_specification_mapping (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_type int NOT NULL DEFAULT 0, item_id char(36) NULL, specification_id char(36) NULL, value_id char(36) NULL, value varchar(500) NULL,
  sequence int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_item_specification_mapping_item (item_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Templates are a row per line (master_id: the template): the specifications of a template,
-- and the items of a free item, suggested item, similar item or item set template.
CREATE TABLE mst_item_specification_template (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0,
  specification_id char(36) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_item_specification_template_master (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_free_item_template (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0,
  item_id char(36) NULL, qty decimal(20,6) NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_free_item_template_master (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_suggested_item_template (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0,
  item_id char(36) NULL, qty decimal(20,6) NOT NULL DEFAULT 0, rate decimal(20,6) NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_suggested_item_template_master (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_similar_item_template (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0,
  item_id char(36) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_similar_item_template_master (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_itemset_template (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0,
  item_id char(36) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_itemset_template_master (master_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- rates and projects
-- Currency conversion rate lists (master_id): a currency's rate from a date on.
CREATE TABLE mst_currency_conv_rate (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  master_id char(36) NULL, description varchar(50) NULL, effective_from datetime NULL, currency_code varchar(10) NULL,
  rate decimal(20,6) NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_currency_conv_rate_code (company_id, currency_code, effective_from)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Gold and silver rates from a date on.
CREATE TABLE mst_metal_rate (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  effective_from datetime NULL, gold_rate decimal(20,6) NOT NULL DEFAULT 0, silver_rate decimal(20,6) NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_metal_rate_company (company_id, effective_from)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The stages of a project (category_id: a common master), its activities (the item billed),
-- its sites (parent_id: the project) and the revenue categories with their ledgers.
CREATE TABLE mst_work_project_stage (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(50) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0, inactive int NOT NULL DEFAULT 0,
  project_id char(36) NULL, category_id char(36) NULL, sequence int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_work_project_stage_project (project_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_work_activity (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(50) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0, inactive int NOT NULL DEFAULT 0,
  item_id char(36) NULL, project_id char(36) NULL, stage_id char(36) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_work_activity_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_work_site (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(50) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0, inactive int NOT NULL DEFAULT 0,
  parent_id char(36) NULL, misc1 varchar(100) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_work_site_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A work site's project (SaveUpdate_WorkSite keeps it as the master's parent; GetWorkSiteList
-- lists the sites of a project by project_id).
ALTER TABLE mst_work_site ADD project_id char(36) AS (parent_id) VIRTUAL;

CREATE TABLE mst_project_revenue_category (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(50) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0, inactive int NOT NULL DEFAULT 0,
  sales_gl_id char(36) NULL, unbilled_sales_gl_id char(36) NULL, sales_return_gl_id char(36) NULL, sales_inter_company_gl_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_project_revenue_category_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- masters of single modules
-- Service items of job cards (a customer's machine or product, described in five lines).
CREATE TABLE mst_jobcard_service_item (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0, master_type int NOT NULL DEFAULT 0, customer_id char(36) NULL,
  description1 varchar(200) NULL, description2 varchar(200) NULL, description3 varchar(200) NULL, description4 varchar(200) NULL,
  description5 varchar(200) NULL, inactive int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_jobcard_service_item_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The values of the timesheet attributes (sequence: the attribute's number).
CREATE TABLE mst_timesheet_attributes (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  inactive int NOT NULL DEFAULT 0, sequence int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_timesheet_attributes_company (company_id, sequence)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Investments (shares, funds, ...) by type.
CREATE TABLE mst_investment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(50) NULL, type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_no int NOT NULL DEFAULT 0, inactive int NOT NULL DEFAULT 0,
  master_type int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_investment_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- WhatsApp campaigns: the provider's campaign id and the parameters it takes (their numbers,
-- comma separated, as Display_WabaCampaign reads them).
CREATE TABLE mst_waba_campaign (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  name varchar(100) NULL, master_type int NOT NULL DEFAULT 0, code varchar(20) NULL, code_prefix varchar(20) NULL, code_no int NOT NULL DEFAULT 0,
  approval_status int NOT NULL DEFAULT 0, campaign_id varchar(100) NULL, paramaters varchar(500) NULL, inactive int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0, KEY ix_mst_waba_campaign_company (company_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- views
-- An item with its group, category, brand and units by name.
CREATE VIEW mst_item_view AS
  SELECT i.*, g.name AS group_name, c.name AS category_name, b.name AS brand_name, su.name AS stock_unit_name,
         pu.name AS pack_unit_name, h.name AS hsn_code
  FROM mst_item i
  LEFT JOIN mst_item_group g ON g.id = i.group_id
  LEFT JOIN mst_item_category c ON c.id = i.item_category_id
  LEFT JOIN mst_brand b ON b.id = i.brand_id
  LEFT JOIN mst_item_unit su ON su.id = i.stock_unit_id
  LEFT JOIN mst_item_unit pu ON pu.id = i.pack_unit_id
  LEFT JOIN mst_gst_classification h ON h.id = i.gst_classification_id;

-- A branch with its state, city and party by name (the country is kept by its code).
CREATE VIEW mst_location_view AS
  SELECT l.*, l.country AS country_name, s.name AS state_name, s.code AS state_code, s.code_no AS state_code_no,
         c.name AS city_name, p.name AS party_name
  FROM mst_location l
  LEFT JOIN mst_state s ON s.id = l.state_id
  LEFT JOIN mst_city c ON c.id = l.city_id
  LEFT JOIN mst_party p ON p.id = l.party_id;

-- A warehouse with its state, city and branch by name.
CREATE VIEW mst_warehouse_view AS
  SELECT w.*, w.country AS country_name, s.name AS state_name, s.code AS state_code, c.name AS city_name,
         l.name AS branch_name, CAST(NULL AS char(200)) AS party_name
  FROM mst_warehouse w
  LEFT JOIN mst_state s ON s.id = w.state_id
  LEFT JOIN mst_city c ON c.id = w.city_id
  LEFT JOIN mst_location l ON l.id = w.branch_id;

-- The item catalogue's line of business and category (GetDownloadItemList, ABDataService.WarehouseAndStock.cs,
-- reads the catalogue itself from enterprise.mst_item, CompanyOLAP). No group_name: the item
-- export (FABExportService.GetItemData) reads the group's name as group_name after i.*, which a
-- column of that name here would stand before.
ALTER TABLE mst_item ADD business varchar(100) NULL, ADD category varchar(100) NULL;

-- A tax code's number (SaveUpdate_TaxCode sets code and code_no as every master does).
ALTER TABLE mst_tax_code ADD COLUMN IF NOT EXISTS code_no int NOT NULL DEFAULT 0;
-- IsDuplicateMasterName (FABGenericService.cs) checks locations and units by name within a sequence.
ALTER TABLE mst_location ADD COLUMN IF NOT EXISTS sequence int NOT NULL DEFAULT 0;
ALTER TABLE mst_item_unit ADD COLUMN IF NOT EXISTS sequence int NOT NULL DEFAULT 0;

-- The payments of an order (lines of their order: order_id); a party merge (Merge_Master) moves them to the party kept.
CREATE TABLE IF NOT EXISTS tr_order_payment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, enterprise_id char(36), company_id char(36), order_id char(36), party_id char(36),
  sync_state int DEFAULT 0,
  KEY ix_tr_order_payment_order (order_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- A country the company deals in shows its code (AbICountry.code) from country_code.
ALTER TABLE mst_applicable_country ADD COLUMN IF NOT EXISTS code varchar(10) AS (country_code) VIRTUAL;
