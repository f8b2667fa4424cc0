-- HR and payroll: leave postings and the leave documents, attendance (daily punches, the month's
-- figures), holidays and weekly-off rosters, timesheets, tours, expense claims, the payroll of a
-- month. Every document header carries the common voucher columns (vtype, prefix, num, suffix, vno,
-- vdate, approval_status, document_status, cancel_flag, remark) the document functions read.

-- Leave postings of an employee by leave: debit_credit 0 (debit) accrues nos, 1 (credit) takes
-- them; the balance is debits less credits. vid/vno the document that posted them; cancel_flag 1
-- marks the turned-round postings of a cancelled document.
CREATE TABLE et_leave_transaction (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  emp_id char(36) NULL, leave_code_id char(36) NULL, vdate datetime NULL, vtype int NOT NULL DEFAULT 0, vid char(36) NULL,
  vno varchar(45) NULL, nos decimal(20,6) NOT NULL DEFAULT 0, debit_credit int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0,
  approval_status int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_et_leave_transaction_emp (company_id, emp_id, leave_code_id, vdate), KEY ix_et_leave_transaction_vid (vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Leave applications (SaveEtLeaveApplication), their leave (detail) and the days it covers
-- (summary: 1 or 0.5 a day).
CREATE TABLE tr_pay_leave_application (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  employee_id char(36) NULL, vtype int NOT NULL DEFAULT 0, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0, suffix varchar(100) NULL,
  vno varchar(100) NULL, vdate datetime NULL, resume_date datetime NULL, narration varchar(100) NULL, remark_to_finance varchar(100) NULL,
  approval_status int NOT NULL DEFAULT 0, document_status int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0, remark varchar(250) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_tr_pay_leave_application_0 (company_id, vdate), KEY ix_tr_pay_leave_application_1 (employee_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE tr_pay_leave_application_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, vid char(36) NULL,
  leave_code_id char(36) NULL, vtype int NOT NULL DEFAULT 0, from_date datetime NULL, to_date datetime NULL, days decimal(20,6) NOT NULL DEFAULT 0,
  leave_in int NOT NULL DEFAULT 0, rate decimal(20,6) NOT NULL DEFAULT 0, amount decimal(20,6) NOT NULL DEFAULT 0, reason varchar(100) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_tr_pay_leave_application_detail_vid (vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE tr_pay_leave_application_summary (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, vid char(36) NULL,
  detail_id char(36) NULL, on_leave_date datetime NULL, emp_id char(36) NULL, days decimal(20,6) NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_tr_pay_leave_application_summary_emp (company_id, emp_id, on_leave_date), KEY ix_tr_pay_leave_application_summary_vid (vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Leaves cashed (SaveEtLeaveEncashment), leaves accrued or deducted by hand (SaveEtLeaveAdjustment),
-- remarks on an employee (SaveEtEmployeeRemark) and the end of service (SaveEtEndOfService).
CREATE TABLE tr_pay_leave_encashment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  employee_id char(36) NULL, leave_code_id char(36) NULL, vtype int NOT NULL DEFAULT 0, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0,
  suffix varchar(100) NULL, vno varchar(100) NULL, vdate datetime NULL, days decimal(20,6) NOT NULL DEFAULT 0, rate decimal(20,6) NOT NULL DEFAULT 0,
  amount decimal(20,6) NOT NULL DEFAULT 0, approval_status int NOT NULL DEFAULT 0, document_status int NOT NULL DEFAULT 0,
  cancel_flag int NOT NULL DEFAULT 0, remark varchar(250) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_tr_pay_leave_encashment_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE tr_pay_leave_adjustment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  employee_id char(36) NULL, leave_code_id char(36) NULL, vtype int NOT NULL DEFAULT 0, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0,
  suffix varchar(100) NULL, vno varchar(100) NULL, vdate datetime NULL, days decimal(20,6) NOT NULL DEFAULT 0, accrued_deduct int NOT NULL DEFAULT 0,
  remark varchar(250) NULL, approval_status int NOT NULL DEFAULT 0, document_status int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0,
  sync_state int NOT NULL DEFAULT 0, KEY ix_tr_pay_leave_adjustment_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE tr_pay_employee_remark (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  employee_id char(36) NULL, vtype int NOT NULL DEFAULT 0, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0, suffix varchar(100) NULL,
  vno varchar(100) NULL, vdate datetime NULL, positive_negative int NOT NULL DEFAULT 0, seriousness int NOT NULL DEFAULT 0,
  description varchar(250) NULL, approval_status int NOT NULL DEFAULT 0, document_status int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0,
  remark varchar(250) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_tr_pay_employee_remark_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE tr_pay_end_of_service (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  employee_id char(36) NULL, vtype int NOT NULL DEFAULT 0, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0, suffix varchar(100) NULL,
  vno varchar(100) NULL, vdate datetime NULL, resignation_date datetime NULL, releaving_date datetime NULL, reason varchar(200) NULL,
  approval_status int NOT NULL DEFAULT 0, document_status int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0, remark varchar(250) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_tr_pay_end_of_service_0 (company_id, employee_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Timesheets (hours by employee, customer, project, site and the timesheet attributes 1..5).
CREATE TABLE tr_timesheet (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0, emp_id char(36) NULL, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0, suffix varchar(100) NULL,
  vno varchar(100) NULL, vdate datetime NULL, timesheet_date datetime NULL, remark varchar(500) NULL, approval_status int NOT NULL DEFAULT 0,
  document_status int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_tr_timesheet_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE tr_timesheet_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, vid char(36) NULL,
  timesheet_date datetime NULL, emp_id char(36) NULL, customer_id char(36) NULL, attribute1_id char(36) NULL, attribute2_id char(36) NULL,
  attribute3_id char(36) NULL, attribute4_id char(36) NULL, attribute5_id char(36) NULL, hours decimal(20,6) NOT NULL DEFAULT 0,
  remark varchar(100) NULL, project_id char(36) NULL, work_order_id char(36) NULL, site_id char(36) NULL, project_activity_id char(36) NULL,
  sync_state int NOT NULL DEFAULT 0, KEY ix_tr_timesheet_detail_vid (vid), KEY ix_tr_timesheet_detail_emp (company_id, emp_id, timesheet_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Tours of an employee and the charges of each day of it.
CREATE TABLE tr_employee_tour (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  employee_id char(36) NULL, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0, suffix varchar(100) NULL, vno varchar(100) NULL,
  vdate datetime NULL, approval_status int NOT NULL DEFAULT 0, vtype int NOT NULL DEFAULT 0, document_status int NOT NULL DEFAULT 0,
  cancel_flag int NOT NULL DEFAULT 0, remark varchar(250) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_tr_employee_tour_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE tr_employee_tour_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, vdate datetime NULL,
  visiting_place varchar(100) NULL, category int NOT NULL DEFAULT 0, charges decimal(20,6) NOT NULL DEFAULT 0, remark varchar(500) NULL,
  vtype int NOT NULL DEFAULT 0, vid char(36) NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_tr_employee_tour_detail_vid (vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Expense claims of employees; a processed claim (UpdateExpenseClaimProcess) keeps how it was paid
-- and what was approved of each line.
CREATE TABLE tr_expense_claim (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, branch_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0, emp_id char(36) NULL, prefix varchar(100) NULL, num int NOT NULL DEFAULT 0, suffix varchar(100) NULL,
  vno varchar(100) NULL, vdate datetime NULL, remark varchar(250) NULL, approval_status int NOT NULL DEFAULT 0, cash_bank_gl_id char(36) NULL,
  cheque_no varchar(50) NULL, processed int NOT NULL DEFAULT 0, process_date datetime NULL, ledger_attribute1_id char(36) NULL,
  ledger_attribute2_id char(36) NULL, ledger_attribute3_id char(36) NULL, ledger_attribute4_id char(36) NULL, ledger_attribute5_id char(36) NULL,
  document_status int NOT NULL DEFAULT 0, cancel_flag int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_tr_expense_claim_0 (company_id, vdate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE tr_expense_claim_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, vid char(36) NULL,
  expense_head_id char(36) NULL, amount decimal(20,6) NOT NULL DEFAULT 0, remark varchar(250) NULL, approved_amount decimal(20,6) NOT NULL DEFAULT 0,
  approval_remark varchar(50) NULL, attribute1_id char(36) NULL, attribute2_id char(36) NULL, attribute3_id char(36) NULL,
  attribute4_id char(36) NULL, attribute5_id char(36) NULL, expense_head_master_id char(36) NULL, sync_state int NOT NULL DEFAULT 0,
  KEY ix_tr_expense_claim_detail_vid (vid)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Attendance of a day: in and out punches (from a device, the mobile with its place, or keyed)
-- and the shift of the day.
CREATE TABLE tr_pay_attendence_daily (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, emp_id char(36) NULL,
  for_date datetime NULL, in_time datetime NULL, out_time datetime NULL, shift_in_time datetime NULL, shift_out_time datetime NULL,
  in_system_id varchar(50) NULL, out_system_id varchar(50) NULL, in_longitude varchar(50) NULL, in_latitude varchar(50) NULL,
  in_location varchar(100) NULL, out_longitude varchar(50) NULL, out_latitude varchar(50) NULL, out_location varchar(100) NULL,
  out_updated_at datetime NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_tr_pay_attendence_daily_emp (company_id, emp_id, for_date),
  KEY ix_tr_pay_attendence_daily_date (company_id, for_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Attendance worked out per day by an attendance device's process.
CREATE TABLE tr_pay_attendence_process (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, emp_id char(36) NULL,
  for_date datetime NULL, in_time datetime NULL, out_time datetime NULL, sync_state int NOT NULL DEFAULT 0,
  KEY ix_tr_pay_attendence_process_emp (company_id, emp_id, for_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The month's attendance of an employee as processed: paid_days the days paid for, paid_factor
-- the share of the month they are.
CREATE TABLE tr_pay_attendence_monthly (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, emp_id char(36) NULL,
  tr_month int NOT NULL DEFAULT 0, tr_year int NOT NULL DEFAULT 0, holidays decimal(20,6) NOT NULL DEFAULT 0,
  leave_with_pay decimal(20,6) NOT NULL DEFAULT 0, leave_without_pay decimal(20,6) NOT NULL DEFAULT 0, paid_days decimal(20,6) NOT NULL DEFAULT 0,
  paid_factor decimal(20,6) NOT NULL DEFAULT 0, ot_hours decimal(20,6) NOT NULL DEFAULT 0, sys_leave_without_pay decimal(20,6) NOT NULL DEFAULT 0,
  system_leave_without_pay decimal(20,6) NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_tr_pay_attendence_monthly_emp (company_id, tr_year, tr_month, emp_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The payroll of a month by employee (SaveEtPayrollProcess), under the names the process computes.
CREATE TABLE tr_pay_process (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, emp_id char(36) NULL,
  tr_month int NOT NULL DEFAULT 0, tr_year int NOT NULL DEFAULT 0, paid_days decimal(20,6) NOT NULL DEFAULT 0, ctc decimal(20,6) NOT NULL DEFAULT 0,
  in_hand decimal(20,6) NOT NULL DEFAULT 0, misc1 decimal(20,6) NOT NULL DEFAULT 0, misc2 decimal(20,6) NOT NULL DEFAULT 0,
  misc3 decimal(20,6) NOT NULL DEFAULT 0, misc4 decimal(20,6) NOT NULL DEFAULT 0, misc5 decimal(20,6) NOT NULL DEFAULT 0,
  misc6 decimal(20,6) NOT NULL DEFAULT 0, misc7 decimal(20,6) NOT NULL DEFAULT 0, misc8 decimal(20,6) NOT NULL DEFAULT 0,
  misc9 decimal(20,6) NOT NULL DEFAULT 0, misc10 decimal(20,6) NOT NULL DEFAULT 0, ot_amount decimal(20,6) NOT NULL DEFAULT 0,
  leave_salary decimal(20,6) NOT NULL DEFAULT 0, indemnity decimal(20,6) NOT NULL DEFAULT 0, bonus decimal(20,6) NOT NULL DEFAULT 0,
  loan_deduction decimal(20,6) NOT NULL DEFAULT 0, finance_deduction decimal(20,6) NOT NULL DEFAULT 0, tds_deduction decimal(20,6) NOT NULL DEFAULT 0,
  esi_deduction decimal(20,6) NOT NULL DEFAULT 0, pf_deduction decimal(20,6) NOT NULL DEFAULT 0, lwf_deduction decimal(20,6) NOT NULL DEFAULT 0,
  pt_deduction decimal(20,6) NOT NULL DEFAULT 0, net_payable decimal(20,6) NOT NULL DEFAULT 0, employer_esi decimal(20,6) NOT NULL DEFAULT 0,
  employer_pf_total decimal(20,6) NOT NULL DEFAULT 0, employer_pf_ac1 decimal(20,6) NOT NULL DEFAULT 0, pf_ac1 decimal(20,6) NOT NULL DEFAULT 0,
  employer_pf_ac10 decimal(20,6) NOT NULL DEFAULT 0, employer_pf_ac2 decimal(20,6) NOT NULL DEFAULT 0, employer_pf_ac21 decimal(20,6) NOT NULL DEFAULT 0,
  employer_pf_ac22 decimal(20,6) NOT NULL DEFAULT 0, lwf_employer decimal(20,6) NOT NULL DEFAULT 0, esi_on decimal(20,6) NOT NULL DEFAULT 0,
  pf_on decimal(20,6) NOT NULL DEFAULT 0, vpf_amount decimal(20,6) NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_tr_pay_process_emp (company_id, tr_year, tr_month, emp_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Holidays of a year (a span of days each) and their days; weekly offs of an employee by roster.
CREATE TABLE mst_holidays (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL,
  description varchar(50) NULL, from_date datetime NULL, to_date datetime NULL, for_year int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_holidays_year (company_id, for_year)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_holidays_detail (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, holiday_id char(36) NULL,
  for_date datetime NULL, sync_state int NOT NULL DEFAULT 0, KEY ix_mst_holidays_detail_date (company_id, for_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE mst_roster_holidays (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, company_id char(36) NULL, emp_id char(36) NULL,
  for_date datetime NULL, weekday int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_mst_roster_holidays_emp (company_id, emp_id, for_date)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
