/*
 * Builds the SQL text of the HR and payroll queries and registers it once in two lookup lists:
 * PopulateGetHR adds the reads to m_ListGetSubQuery under GetQuerySubType members, and
 * PopulateSetHR adds the writes to m_ListSetSubQuery under SetQuerySubType members. Small static
 * helpers and local fragments return SQL pieces that are concatenated or put in with string.Format
 * on a table alias, so one condition or column set serves many statements. Most statements take @0
 * as the enterprise and @1 as the company. Some slots (HR filters, branch conditions) receive
 * whole condition text rather than a value. The leave documents, accruals and openings all write
 * postings to et_leave_transaction, which LeaveBalance sums. Documents are re-saved by deleting
 * their lines and postings first and then inserting them again.
 */
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// HR and payroll: leave postings and balances, the leave documents (application, encashment,
    /// adjustment), remarks and end of service, timesheets, tours and expense claims, daily and
    /// monthly attendance, holidays and rosters, salary review, the payroll process of a month and
    /// the employee self-service login. The employee masters themselves are in
    /// DataAccess.Queries.Employees.cs. Queries that take the caller's HR filter
    /// (FABHRPayroll.GetHRPayFilterCrit, on the aliases emp and posting) read the employee through
    /// EmpColumns/EmpJoining.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>The employee (alias) is in service at some time between from and to.</summary>
        static string InService(string alias, string from, string to)
        {
            // Compares the employee's joining and leaving dates with the caller's two SQL
            // expressions, which are usually parameter names such as "@2". The employee counts if
            // they joined on or before to (or have no joining date) and have not left before from.
            // A null left date, or one before 1900, means the employee has not left. Passing the
            // same day twice, as InService("emp", "@2", "@2"), tests a single day. Passing "@2"
            // and "@3" keeps anyone present on any day of that span, including people who joined
            // or left partway through.
            return " and (" + alias + ".joining_date is null or " + alias + ".joining_date <= " + to + ") and (" + alias + ".left_date is null or " +
                alias + ".left_date < '1900-01-01' or " + alias + ".left_date >= " + from + ") ";
        }

        /// <summary>
        /// The name of what an attribute column points at: a ledger, item or timesheet attribute value, or
        /// the employee, branch, project or party an attribute set up on a master takes.
        /// </summary>
        static string AttributeName(string column)
        {
            // Each of the seven scalar subqueries looks up the same id in a different master
            // table, and coalesce returns the name from the first table, in the order listed, that
            // has a row. When no table holds the id, or the column is null, the result is null.
            // The fragment starts and ends with a space so it can be placed between select-list
            // items.
            return " coalesce((select x.name from mst_ledger_attributes x where x.id = " + column + "), (select x.name from mst_item_attributes x where x.id = " + column + "), " +
                " (select x.name from mst_timesheet_attributes x where x.id = " + column + "), " +
                " (select x.name from mst_employee x where x.id = " + column + "), (select x.name from mst_location x where x.id = " + column + "), " +
                " (select x.name from mst_work_project x where x.id = " + column + "), (select x.name from mst_party x where x.id = " + column + ")) ";
        }

        /// <summary>A leave balance: debits (accrued) less credits (taken) of the postings t.</summary>
        const string LeaveBalance = " ifnull(sum(case when t.debit_credit = 0 then t.nos else -t.nos end), 0) ";

        /// <summary>The common voucher columns of an HR document (alias).</summary>
        static string VoucherColumns(string alias)
        {
            // Starts with a space, so callers write "select" + VoucherColumns(alias) with no space
            // of their own. The ten columns come first in every edit list, which gives all the HR
            // document lists the same leading shape.
            return " " + alias + ".id, " + alias + ".vtype, " + alias + ".prefix, " + alias + ".num, " + alias + ".suffix, " + alias + ".vno, " + alias + ".vdate, " +
                alias + ".approval_status, " + alias + ".document_status, " + alias + ".updated_at ";
        }

        /// <summary>
        /// An HR document's pseudo-upsert with the statements (no "then"/"else" in them) that
        /// follow on both the insert and the update.
        /// </summary>
        static string UpsertWith(string table, string columns, string after)
        {
            // Adds the after statements to the end of both branches, so they run whichever branch
            // the if takes. The insert and the update share one column list, and the parameters
            // are positional in that list's order. That is why the after text can refer to @0 as
            // the id and @3 as the company. The after text must not contain then or else, because
            // those words would split the if.
            return "if not exists (select count(*) from " + table + " where id = @0) then " + InsertText(table, columns) + "; " + after +
                " else " + UpdateText(table, "id = @0", columns, "enterprise_id", "company_id") + "; " + after;
        }

        /// <summary>
        /// Every read is added under its own GetQuerySubType member. The local string fragments are
        /// built once here and copied into the query text, so a change to a fragment affects every
        /// query that uses it.
        /// </summary>
        static void PopulateGetHR()
        {
            #region Leaves
            // The balance of a leave (@3) of an employee (@2) on a date (@4), the document @5 left out.
            m_ListGetSubQuery.Add(GetQuerySubType.GetLeaveBalance, new Query(
                "select " + LeaveBalance + " as balance from et_leave_transaction t where t.company_id = @1 and t.emp_id = @2 and t.leave_code_id = @3 " +
                " and t.vdate <= @4 and (t.vid is null or t.vid <> @5)"));
            // Leave the employee (@2) already has on a day from @3 to @4, the application @5 left
            // out; a whole day first.
            m_ListGetSubQuery.Add(GetQuerySubType.IsLeavesInPeriodHalfDayCase, new Query(
                "select d.leave_in, d.from_date, d.to_date, d.days, h.vno from tr_pay_leave_application_detail d inner join tr_pay_leave_application h on h.id = d.vid " +
                " where h.company_id = @1 and h.employee_id = @2 and h.id <> @5 and ifnull(h.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and ifnull(h.cancel_flag, 0) = 0 and d.from_date <= @4 and d.to_date >= @3 order by d.leave_in"));
            // The postings of a leave document (@2) that its cancellation turns round.
            m_ListGetSubQuery.Add(GetQuerySubType.GetReverseLeaveTransaction, new Query(
                "select emp_id, leave_code_id, vdate, vtype, vid, vno, nos, debit_credit, approval_status from et_leave_transaction " +
                " where company_id = @1 and vid = @2 and cancel_flag = 0"));
            // The opening balance of every leave of every employee in service (one row each,
            // by employee).
            m_ListGetSubQuery.Add(GetQuerySubType.Display_OpeningLeave, new Query(
                "select emp.id as employee_id, emp.code as employee_code, emp.name as employee_name, L.id as leave_id, L.name as leave_name, " +
                " (select " + LeaveBalance + " from et_leave_transaction t where t.company_id = emp.company_id and t.emp_id = emp.id and t.leave_code_id = L.id " +
                " and t.vtype = " + (int)AbMenuMaster.MenuEmployeeLeaveOpening + ") as balance " +
                " from mst_employee emp inner join mst_employee_leave L on L.company_id = emp.company_id and ifnull(L.inactive, 0) = 0 " +
                " where emp.enterprise_id = @0 and emp.company_id = @1 and (emp.left_date is null or emp.left_date < '1900-01-01') order by emp.name, emp.id, L.name"));
            #endregion

            #region Leave and HR documents: edit lists and prints
            // Edit lists: vtype @2, branch @3 ('' for all), period @4..@5, @6 the caller's
            // conditions, @7 the status (-1 for all).
            string status = " and (@7 = " + (int)AbDocumentStatus.unknown + " or ifnull({0}.document_status, 0) = @7) ";
            // The status and branch fragments carry a {0} that each edit list fills with its own
            // alias through string.Format. The status filter passes every row when @7 equals the
            // unknown status; otherwise it keeps documents whose status, with null read as 0,
            // equals @7. The branch filter passes every row when @3 is null or empty. Otherwise it
            // keeps documents of that branch and also documents with no branch, because the
            // document's branch, read through ifnull, is tested against both '' and @3.
            string branch = " and (ifnull(@3, '') = '' or ifnull({0}.branch_id, '') in ('', @3)) ";
            // The detail lines are joined with an outer join, so an application with several lines
            // appears once per line, with its voucher columns repeated. An application with no
            // lines still appears once, with null detail columns. The employee and leave joins are
            // outer joins too, so a missing master row leaves its name null and keeps the document
            // in the list.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_LeaveApplication, new Query(
                "select" + VoucherColumns("l") + ", l.employee_id, emp.code as employee_code, emp.name as employee_name, det.leave_code_id, lv.name as leave_name, " +
                " det.from_date, det.to_date, det.days, det.leave_in, det.reason, l.resume_date, l.narration, l.remark_to_finance " +
                " from tr_pay_leave_application l left outer join mst_employee emp on emp.id = l.employee_id " +
                " left outer join tr_pay_leave_application_detail det on det.vid = l.id left outer join mst_employee_leave lv on lv.id = det.leave_code_id " +
                " where l.enterprise_id = @0 and l.company_id = @1 and l.vtype = @2 " + string.Format(branch, "l") + " and l.vdate between @4 and @5 @6 " +
                string.Format(status, "l") + " order by l.vdate desc, l.num desc"));
            // An encashment holds one leave code and day count on its header, so each document
            // gives exactly one row. Rate and amount are returned as stored.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_LeaveEncashment, new Query(
                "select" + VoucherColumns("c") + ", c.employee_id, emp.code as employee_code, emp.name as employee_name, c.leave_code_id, lv.name as leave_name, " +
                " c.days, c.rate, c.amount from tr_pay_leave_encashment c left outer join mst_employee emp on emp.id = c.employee_id " +
                " left outer join mst_employee_leave lv on lv.id = c.leave_code_id where c.enterprise_id = @0 and c.company_id = @1 and c.vtype = @2 " +
                string.Format(branch, "c") + " and c.vdate between @4 and @5 @6 " + string.Format(status, "c") + " order by c.vdate desc, c.num desc"));
            // Like the encashment list, one row per document, with accrued_deduct and remark read
            // straight from the header.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_LeaveAdjustment, new Query(
                "select" + VoucherColumns("c") + ", c.employee_id, emp.code as employee_code, emp.name as employee_name, c.leave_code_id, lv.name as leave_name, " +
                " c.days, c.accrued_deduct, c.remark from tr_pay_leave_adjustment c left outer join mst_employee emp on emp.id = c.employee_id " +
                " left outer join mst_employee_leave lv on lv.id = c.leave_code_id where c.enterprise_id = @0 and c.company_id = @1 and c.vtype = @2 " +
                string.Format(branch, "c") + " and c.vdate between @4 and @5 @6 " + string.Format(status, "c") + " order by c.vdate desc, c.num desc"));
            // Remarks carry no leave, so only the employee is joined; positive_negative,
            // seriousness and description come from the header.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_EmployeeRemark, new Query(
                "select" + VoucherColumns("c") + ", c.employee_id, emp.code as employee_code, emp.name as employee_name, c.positive_negative, c.seriousness, c.description " +
                " from tr_pay_employee_remark c left outer join mst_employee emp on emp.id = c.employee_id where c.enterprise_id = @0 and c.company_id = @1 and c.vtype = @2 " +
                string.Format(branch, "c") + " and c.vdate between @4 and @5 @6 " + string.Format(status, "c") + " order by c.vdate desc, c.num desc"));
            // Returns the resignation and relieving dates and the reason alongside the employee
            // code and name, one row per end of service document.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_EndOfService, new Query(
                "select" + VoucherColumns("s") + ", s.employee_id, emp.code as employee_code, emp.name as employee_name, s.resignation_date, s.releaving_date, s.reason " +
                " from tr_pay_end_of_service s left outer join mst_employee emp on emp.id = s.employee_id where s.enterprise_id = @0 and s.company_id = @1 and s.vtype = @2 " +
                string.Format(branch, "s") + " and s.vdate between @4 and @5 @6 " + string.Format(status, "s") + " order by s.vdate desc, s.num desc"));
            // Tours, timesheets and claims: @3 the caller's branch condition.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_EmployeeTour, new Query(
                "select" + VoucherColumns("c") + ", c.branch_id, (select x.name from mst_location x where x.id = c.branch_id) as branch_name, c.employee_id, " +
                " emp.code as employee_code, emp.name as employee_name, (select ifnull(sum(d.charges), 0) from tr_employee_tour_detail d where d.vid = c.id) as amount " +
                " from tr_employee_tour c left outer join mst_employee emp on emp.id = c.employee_id where c.enterprise_id = @0 and c.company_id = @1 and c.vtype = @2 @3 " +
                " and c.vdate between @4 and @5 @6 order by c.vdate desc, c.num desc"));
            // Hours are summed in a correlated subquery rather than by joining the lines, so each
            // timesheet gives one row whatever its number of lines. A timesheet with no lines
            // shows 0 hours. Like the tour and claim lists, this list takes @3 as condition text
            // and has no status filter.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Timesheet, new Query(
                "select" + VoucherColumns("m") + ", m.branch_id, (select x.name from mst_location x where x.id = m.branch_id) as branch_name, m.emp_id, " +
                " emp.code as employee_code, emp.name as employee_name, m.timesheet_date, m.remark, (select ifnull(sum(d.hours), 0) from tr_timesheet_detail d where d.vid = m.id) as hours " +
                " from tr_timesheet m left outer join mst_employee emp on emp.id = m.emp_id where m.enterprise_id = @0 and m.company_id = @1 and m.vtype = @2 @3 " +
                " and m.vdate between @4 and @5 @6 order by m.vdate desc, m.num desc"));
            // The claimed and approved totals come from two separate subqueries over the lines, so
            // neither total is multiplied by a join. Each total is 0 when the claim has no lines.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_ExpenseClaim, new Query(
                "select" + VoucherColumns("E") + ", E.branch_id, (select x.name from mst_location x where x.id = E.branch_id) as branch_name, E.emp_id, " +
                " emp.code as employee_code, emp.name as employee_name, E.remark, E.processed, " +
                " (select ifnull(sum(d.amount), 0) from tr_expense_claim_detail d where d.vid = E.id) as amount, " +
                " (select ifnull(sum(d.approved_amount), 0) from tr_expense_claim_detail d where d.vid = E.id) as approved_amount " +
                " from tr_expense_claim E left outer join mst_employee emp on emp.id = E.emp_id where E.enterprise_id = @0 and E.company_id = @1 and E.vtype = @2 @3 " +
                " and E.vdate between @4 and @5 @6 order by E.vdate desc, E.num desc"));

            // Prints (@2 the quoted ids): the document with its employee's details.
            string employee = " left outer join mst_employee emp on emp.id = {0} " + EmpJoining.Replace("emp.ID", "emp.id");
            // The employee fragment joins mst_employee on the column given through string.Format
            // and then adds EmpJoining, with any "emp.ID" in it rewritten to "emp.id". EmpColumns
            // can therefore read the employee here exactly as the HR-filtered queries do. @2 is
            // placed inside in (...) as a list of quoted ids, so one call can print several
            // documents. Each application line gives its own row, ordered by date and then voucher
            // number.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_LeaveApplication, new Query(
                "select h.*, " + EmpColumns + ", det.id as detail_id, det.leave_code_id, lv.name as leave_name, lv.code as leave_code, det.from_date, det.to_date, det.days, " +
                " det.leave_in, det.rate, det.amount, det.reason from tr_pay_leave_application h " + string.Format(employee, "h.employee_id") +
                " left outer join tr_pay_leave_application_detail det on det.vid = h.id left outer join mst_employee_leave lv on lv.id = det.leave_code_id " +
                " where h.enterprise_id = @0 and h.company_id = @1 and h.id in (@2) order by h.vdate, h.vno"));
            // The leave is joined straight from the header's leave_code_id, because an encashment
            // has no detail table.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_LeaveEncashment, new Query(
                "select h.*, " + EmpColumns + ", lv.name as leave_name, lv.code as leave_code from tr_pay_leave_encashment h " + string.Format(employee, "h.employee_id") +
                " left outer join mst_employee_leave lv on lv.id = h.leave_code_id where h.enterprise_id = @0 and h.company_id = @1 and h.id in (@2) order by h.vdate, h.vno"));
            // The remark's own columns come from h.*, and the employee block comes from the shared
            // join.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_EmployeeRemark, new Query(
                "select h.*, " + EmpColumns + " from tr_pay_employee_remark h " + string.Format(employee, "h.employee_id") +
                " where h.enterprise_id = @0 and h.company_id = @1 and h.id in (@2) order by h.vdate, h.vno"));
            // Same shape as the remark print, over the end of service table.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_EndOfService, new Query(
                "select h.*, " + EmpColumns + " from tr_pay_end_of_service h " + string.Format(employee, "h.employee_id") +
                " where h.enterprise_id = @0 and h.company_id = @1 and h.id in (@2) order by h.vdate, h.vno"));
            // Prints only the first two line attributes through AttributeName, while
            // Display_Timesheet resolves all five. Rows are ordered by voucher and then by line
            // date.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Timesheet, new Query(
                "select h.*, " + EmpColumns + ", (select x.name from mst_location x where x.id = h.branch_id) as location_name, det.id as detail_id, " +
                " det.timesheet_date as det_timesheet_date, det.emp_id as det_emp_id, (select x.name from mst_employee x where x.id = det.emp_id) as det_emp_name, " +
                " det.customer_id, (select x.name from mst_party x where x.id = det.customer_id) as customer_name, det.project_id, " +
                " (select x.name from mst_work_project x where x.id = det.project_id) as project_name, det.hours, det.remark as det_remark, " +
                " det.attribute1_id, " + AttributeName("det.attribute1_id") + " as attribute1_name, det.attribute2_id, " + AttributeName("det.attribute2_id") + " as attribute2_name " +
                " from tr_timesheet h " + string.Format(employee, "h.emp_id") + " left outer join tr_timesheet_detail det on det.vid = h.id " +
                " where h.enterprise_id = @0 and h.company_id = @1 and h.id in (@2) order by h.vdate, h.vno, det.timesheet_date"));
            // The cash or bank ledger, expense head ledger and expense head master are each named
            // by a scalar subquery, so a missing master yields a null name rather than dropping
            // the line.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_ExpenseClaim, new Query(
                "select h.*, " + EmpColumns + ", (select x.name from mst_location x where x.id = h.branch_id) as location_name, " +
                " (select x.name from mst_ledger x where x.id = h.cash_bank_gl_id) as cash_bank_gl_name, det.id as detail_id, det.expense_head_id, " +
                " (select x.name from mst_ledger x where x.id = det.expense_head_id) as expense_head_name, det.expense_head_master_id, " +
                " (select x.name from mst_expense_head x where x.id = det.expense_head_master_id) as expense_head_master_name, det.amount, det.remark as det_remark, " +
                " det.approved_amount, det.approval_remark from tr_expense_claim h " + string.Format(employee, "h.emp_id") +
                " left outer join tr_expense_claim_detail det on det.vid = h.id where h.enterprise_id = @0 and h.company_id = @1 and h.id in (@2) order by h.vdate, h.vno"));
            // The employee master's print (@2 the quoted ids; @3 the day whose salary structure
            // and posting are shown).
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_Employee, new Query(
                "select emp.*, " + EmpColumns + ", (select x.name from mst_skill_set x where x.id = emp.skill_set_id) as skill_set_name, " +
                " (select x.name from mst_state x where x.id = emp.current_state_id) as current_state_name, (select x.name from mst_city x where x.id = emp.current_city_id) as current_city_name, " +
                " (select x.name from mst_state x where x.id = emp.permanent_state_id) as permanent_state_name, (select x.name from mst_city x where x.id = emp.permanent_city_id) as permanent_city_name " +
                " from mst_employee emp " + EmpJoining + " where emp.enterprise_id = @0 and emp.company_id = @1 and emp.id in (@2) order by emp.name"));
            // For each employee the subquery picks a single salary row. The ordering puts
            // structures in force on @3 first, meaning those with no start date or a start on or
            // before @3, and among them the latest start date. If every structure starts after @3,
            // the latest-starting one is taken instead. The outer query then keeps only that row
            // for each id in @2.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_EmployeeSalary, new Query(
                "select s.* from mst_employee_salary s where s.enterprise_id = @0 and s.company_id = @1 and s.emp_id in (@2) " +
                " and s.id = (select s2.id from mst_employee_salary s2 where s2.emp_id = s.emp_id order by (s2.effective_from is null or s2.effective_from <= @3) desc, s2.effective_from desc limit 1)"));
            // Chooses the posting by the same in-force ordering used for the salary print. The
            // branch, designation, department, category, shift and reporting-to names come from
            // outer joins, so a missing master leaves its name null.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_EmployeePosting, new Query(
                "select P.*, B.name as branch_name, DS.name as designation_name, DP.name as department_name, C.name as category_name, S.name as shift_name, " +
                " R.name as reporting_to_name from mst_employee_posting P left outer join mst_location B on B.id = P.branch_id " +
                " left outer join mst_employee_designation DS on DS.id = P.designation_id left outer join mst_employee_department DP on DP.id = P.department_id " +
                " left outer join mst_employee_category C on C.id = P.category_id left outer join mst_employee_shift S on S.id = P.shift_id " +
                " left outer join mst_employee R on R.id = P.reporting_to_id where P.enterprise_id = @0 and P.company_id = @1 and P.emp_id in (@2) " +
                " and P.id = (select p2.id from mst_employee_posting p2 where p2.emp_id = P.emp_id order by (p2.effective_from is null or p2.effective_from <= @3) desc, p2.effective_from desc limit 1)"));
            #endregion

            #region Timesheets, tours and expense claims
            // Returns one row per timesheet line, with the header columns repeated on each row,
            // for the single document @2. All five line attributes are named through
            // AttributeName. The work order is shown by its voucher number from tr_order. Rows are
            // sorted by line date and then by the line employee's name, using its select-list
            // alias.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Timesheet, new Query(
                "select h.*, (select x.name from mst_location x where x.id = h.branch_id) as branch_name, (select x.name from mst_employee x where x.id = h.emp_id) as emp_name, " +
                " det.id as detail_id, det.timesheet_date as det_timesheet_date, det.emp_id as det_emp_id, (select x.name from mst_employee x where x.id = det.emp_id) as det_emp_name, " +
                " det.customer_id, (select x.name from mst_party x where x.id = det.customer_id) as customer_name, " +
                " det.attribute1_id, " + AttributeName("det.attribute1_id") + " as attribute1_name, det.attribute2_id, " + AttributeName("det.attribute2_id") + " as attribute2_name, " +
                " det.attribute3_id, " + AttributeName("det.attribute3_id") + " as attribute3_name, det.attribute4_id, " + AttributeName("det.attribute4_id") + " as attribute4_name, " +
                " det.attribute5_id, " + AttributeName("det.attribute5_id") + " as attribute5_name, det.project_id, (select x.name from mst_work_project x where x.id = det.project_id) as project_name, " +
                " det.work_order_id, (select x.vno from tr_order x where x.id = det.work_order_id) as work_order_no, det.site_id, " +
                " (select x.name from mst_work_site x where x.id = det.site_id) as site_name, det.project_activity_id, " +
                " (select x.name from mst_work_activity x where x.id = det.project_activity_id) as project_activity_name, det.hours, det.remark as det_remark " +
                " from tr_timesheet h left outer join tr_timesheet_detail det on det.vid = h.id where h.enterprise_id = @0 and h.company_id = @1 and h.id = @2 " +
                " order by det.timesheet_date, det_emp_name"));
            // The tour's lines come back under det_ aliases, one row per line, sorted by the
            // line's date.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_EmployeeTour, new Query(
                "select h.*, (select x.name from mst_location x where x.id = h.branch_id) as branch_name, (select x.name from mst_employee x where x.id = h.employee_id) as emp_name, " +
                " det.id as detail_id, det.vdate as det_date, det.visiting_place as det_VistingPlace, det.charges as det_Charges, det.category as det_Category, det.remark as det_remark " +
                " from tr_employee_tour h left outer join tr_employee_tour_detail det on det.vid = h.id where h.enterprise_id = @0 and h.company_id = @1 and h.id = @2 order by det.vdate"));
            // The header's five ledger attributes are returned as ex_attribute*, which keeps them
            // apart from the line attributes. Each line also carries the five
            // attribute*_applicable flags of its expense head ledger. A flag is 0 when the flag is
            // null or the line has no matching ledger.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_ExpenseClaim, new Query(
                "select h.*, (select x.name from mst_location x where x.id = h.branch_id) as branch_name, (select x.name from mst_employee x where x.id = h.emp_id) as emp_name, " +
                " (select x.name from mst_ledger x where x.id = h.cash_bank_gl_id) as cash_bank_gl_name, " +
                " h.ledger_attribute1_id as ex_attribute1_id, " + AttributeName("h.ledger_attribute1_id") + " as ex_attribute1_name, " +
                " h.ledger_attribute2_id as ex_attribute2_id, " + AttributeName("h.ledger_attribute2_id") + " as ex_attribute2_name, " +
                " h.ledger_attribute3_id as ex_attribute3_id, " + AttributeName("h.ledger_attribute3_id") + " as ex_attribute3_name, " +
                " h.ledger_attribute4_id as ex_attribute4_id, " + AttributeName("h.ledger_attribute4_id") + " as ex_attribute4_name, " +
                " h.ledger_attribute5_id as ex_attribute5_id, " + AttributeName("h.ledger_attribute5_id") + " as ex_attribute5_name, " +
                " det.id as detail_id, det.expense_head_id, gl.name as expense_head_name, det.expense_head_master_id, " +
                " (select x.name from mst_expense_head x where x.id = det.expense_head_master_id) as expense_head_master_name, det.amount, det.remark as det_remark, " +
                " det.approved_amount, det.approval_remark, det.attribute1_id, " + AttributeName("det.attribute1_id") + " as attribute1_name, " +
                " det.attribute2_id, " + AttributeName("det.attribute2_id") + " as attribute2_name, det.attribute3_id, " + AttributeName("det.attribute3_id") + " as attribute3_name, " +
                " det.attribute4_id, " + AttributeName("det.attribute4_id") + " as attribute4_name, det.attribute5_id, " + AttributeName("det.attribute5_id") + " as attribute5_name, " +
                " ifnull(gl.attribute1_applicable, 0) as attribute1_applicable, ifnull(gl.attribute2_applicable, 0) as attribute2_applicable, " +
                " ifnull(gl.attribute3_applicable, 0) as attribute3_applicable, ifnull(gl.attribute4_applicable, 0) as attribute4_applicable, " +
                " ifnull(gl.attribute5_applicable, 0) as attribute5_applicable " +
                " from tr_expense_claim h left outer join tr_expense_claim_detail det on det.vid = h.id left outer join mst_ledger gl on gl.id = det.expense_head_id " +
                " where h.enterprise_id = @0 and h.company_id = @1 and h.id = @2"));
            // Claims with what was claimed and approved (@2: pending or cleared, on alias E).
            m_ListGetSubQuery.Add(GetQuerySubType.GetExpenseClaim, new Query(
                "select E.id, E.vno, E.vdate, E.emp_id, emp.code as employee_code, emp.name as employee_name, E.branch_id, E.remark, E.processed, E.approval_status, " +
                " (select ifnull(sum(d.amount), 0) from tr_expense_claim_detail d where d.vid = E.id) as amount, " +
                " (select ifnull(sum(d.approved_amount), 0) from tr_expense_claim_detail d where d.vid = E.id) as approved_amount " +
                " from tr_expense_claim E left outer join mst_employee emp on emp.id = E.emp_id where E.enterprise_id = @0 and E.company_id = @1 " +
                " and ifnull(E.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + " @2 order by E.vdate, E.vno"));
            #endregion

            #region Attendance
            // The attendance of a day (@2) of the employees then in service (@3 the HR filter).
            m_ListGetSubQuery.Add(GetQuerySubType.Display_DailyAttendence, new Query(
                "select " + EmpColumns + ", att.id, cast(@2 as datetime) as for_date, att.in_time, att.out_time, att.shift_in_time as att_shift_in_time, att.shift_out_time as att_shift_out_time, " +
                " att.in_system_id, att.out_system_id, att.in_location, att.out_location, case when att.in_time is null then 0 else 1 end as present, " +
                " (select count(*) from mst_holidays_detail h where h.company_id = emp.company_id and h.for_date = @2) as holiday, " +
                " (select count(*) from mst_roster_holidays r where r.company_id = emp.company_id and r.emp_id = emp.id and r.for_date = @2) as roster_holiday, " +
                " (select count(*) from tr_pay_leave_application_summary s where s.company_id = emp.company_id and s.emp_id = emp.id and s.on_leave_date = @2) as onleave, " +
                " cast(null as char(20)) as day_type from mst_employee emp " + EmpJoining +
                " left outer join tr_pay_attendence_daily att on att.id = (select a.id from tr_pay_attendence_daily a where a.company_id = emp.company_id and a.emp_id = emp.id and a.for_date = @2 limit 1) " +
                " where emp.enterprise_id = @0 and emp.company_id = @1 " + InService("emp", "@2", "@2") + " @3 order by emp.name"));
            // Employees in service on a day (@2; @3..@5 its year, month and day) whose punches
            // are not complete (@6 the employees the user sees).
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingAttendenceForApproval, new Query(
                "select emp.id as employee_id, emp.code as employee_code, emp.name as employee_name, emp.current_phone, att.id, cast(@2 as datetime) as for_date, att.in_time, att.out_time, " +
                " att.in_location, att.out_location, att.in_longitude, att.in_latitude, att.out_longitude, att.out_latitude, att.in_system_id, att.out_system_id, " +
                " S.in_time as shift_in_time, S.out_time as shift_out_time from mst_employee emp " +
                " left outer join mst_employee_posting P on P.id = " + PostingOn("emp.id", "@2") + " left outer join mst_employee_shift S on S.id = P.shift_id " +
                " left outer join tr_pay_attendence_daily att on att.id = (select a.id from tr_pay_attendence_daily a where a.company_id = emp.company_id and a.emp_id = emp.id " +
                " and year(a.for_date) = @3 and month(a.for_date) = @4 and day(a.for_date) = @5 limit 1) " +
                " where emp.enterprise_id = @0 and emp.company_id = @1 " + InService("emp", "@2", "@2") +
                " and (att.id is null or att.in_time is null or att.out_time is null) @6 order by emp.name"));
            // Only days with an in time are returned, ordered by employee and then date, so a
            // caller can walk each employee's punches in sequence.
            m_ListGetSubQuery.Add(GetQuerySubType.GetAttendenceForPeriod, new Query(
                "select emp_id, for_date, in_time, out_time from tr_pay_attendence_daily where company_id = @1 and for_date between @2 and @3 and in_time is not null order by emp_id, for_date"));
            // The holiday header is outer-joined, so a date whose header is gone still appears,
            // with a null description.
            m_ListGetSubQuery.Add(GetQuerySubType.GetHolidaysForPeriod, new Query(
                "select d.for_date, d.holiday_id, h.description from mst_holidays_detail d left outer join mst_holidays h on h.id = d.holiday_id " +
                " where d.company_id = @1 and d.for_date between @2 and @3 order by d.for_date"));
            // Returns every employee's roster days off in the span, with the weekday each was set
            // up for.
            m_ListGetSubQuery.Add(GetQuerySubType.GetRosterHolidaysForPeriod, new Query(
                "select emp_id, for_date, weekday from mst_roster_holidays where company_id = @1 and for_date between @2 and @3 order by emp_id, for_date"));

            // The month's attendance: @2..@3 the payroll period, @4 the HR filter, @5/@6 the
            // weekly offs (day of week, Sunday 1), @7 the weekly-off days of the month, @8/@9 its
            // year and month. Holidays are the weekly offs and the holidays of the period that fall on no weekly off.
            const string Days = "with recursive days as (select cast(@2 as date) as dt union all select dt + interval 1 day from days where dt < cast(@3 as date)) ";
            // Days is a recursive common table expression with one row per date from @2 to @3
            // inclusive. If @3 falls before @2, it holds only @2. For holidays, @7 counts the
            // weekly offs, and the subquery adds only the company holidays that fall on another
            // weekday, so a holiday on a weekly off is not counted twice. For example, @7 = 8 with
            // three holidays, one of them on a Sunday while @5 = 1, gives 8 + 2 = 10. month_days,
            // setup_days and working_days come back as 0.
            string monthly_head = "select " + EmpColumns + ", " +
                " cast(@7 + (select count(*) from mst_holidays_detail h where h.company_id = emp.company_id and h.for_date between @2 and @3 and dayofweek(h.for_date) not in (@5, @6)) as decimal(20,6)) as holidays, " +
                " (select count(*) from mst_roster_holidays r where r.company_id = emp.company_id and r.emp_id = emp.id and r.for_date between @2 and @3) as roster_holidays, " +
                " cast(0 as decimal(20,6)) as month_days, cast(0 as decimal(20,6)) as setup_days, cast(0 as decimal(20,6)) as working_days, " +
                " (select count(*) from tr_pay_process p where p.company_id = emp.company_id and p.emp_id = emp.id and p.tr_month = @9 and p.tr_year = @8) as is_salary_processed, " +
                " case when m.id is null then 0 else 1 end as is_attendance_processed, ";
            // The monthly row is picked by id through limit 1, so extra rows for the same employee
            // and month cannot multiply the employee's line. m stays null when the month has not
            // been kept, which turns is_attendance_processed to 0. The in-service test spans the
            // whole period @2..@3.
            string monthly_from = " from mst_employee emp " + EmpJoining +
                " left outer join tr_pay_attendence_monthly m on m.id = (select x.id from tr_pay_attendence_monthly x where x.company_id = emp.company_id and x.emp_id = emp.id " +
                " and x.tr_month = @9 and x.tr_year = @8 limit 1) where emp.enterprise_id = @0 and emp.company_id = @1 " + InService("emp", "@2", "@3") + " @4 order by emp.name";
            // A day of the period on which the employee is in service.
            const string InSpan = " days.dt >= date(ifnull(emp.joining_date, days.dt)) and (emp.left_date is null or emp.left_date < '1900-01-01' or days.dt <= date(emp.left_date)) ";
            // InSpan keeps the days from joining to leaving. A null joining date compares the day
            // with itself and so passes, and a null or pre-1900 left date leaves no end. Off marks
            // a day as a weekly off when its dayofweek, where Sunday is 1, is @5 or @6. It also
            // marks company holidays and the employee's roster days off. Holidays and roster days
            // are compared through date(), so a time part on the stored value does not stop the
            // match with the date-only CTE day.
            const string Off = " (dayofweek(days.dt) in (@5, @6) or exists (select 1 from mst_holidays_detail h where h.company_id = emp.company_id and date(h.for_date) = days.dt) " +
                " or exists (select 1 from mst_roster_holidays r where r.company_id = emp.company_id and r.emp_id = emp.id and date(r.for_date) = days.dt)) ";
            // A day counts as present as soon as any punch with an in time exists. OnLeave adds up
            // the leave days of non-cancelled applications on that date, so a half day gives 0.5.
            // For leave with pay, each in-service day adds least(1, leave), so overlapping
            // applications never count more than one day. Leave without pay covers working days
            // that are not off and have no punch, and adds greatest(0, 1 - leave). An absent
            // working day with half a day's leave therefore adds 0.5, and one with full leave adds
            // nothing.
            const string Present = " exists (select 1 from tr_pay_attendence_daily a where a.company_id = emp.company_id and a.emp_id = emp.id and date(a.for_date) = days.dt and a.in_time is not null) ";
            string OnLeave = " ifnull((select sum(s.days) from tr_pay_leave_application_summary s inner join tr_pay_leave_application l on l.id = s.vid " +
                " where s.company_id = emp.company_id and s.emp_id = emp.id and date(s.on_leave_date) = days.dt and ifnull(l.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + "), 0) ";
            // From the daily punches: leave with pay the leave taken, leave without pay each
            // working day without a punch or leave, overtime the time after the shift.
            m_ListGetSubQuery.Add(GetQuerySubType.MonthlyAttendanceProcess_InputDaily, new Query(Days + monthly_head +
                " (select ifnull(sum(least(1, " + OnLeave + ")), 0) from days where " + InSpan + ") as leave_with_pay, " +
                " (select ifnull(sum(greatest(0, 1 - " + OnLeave + ")), 0) from days where " + InSpan + " and not " + Off + " and not " + Present + ") as leave_without_pay, " +
                " cast(0 as decimal(20,6)) as paid_days, " +
                " (select ifnull(sum(greatest(0, timestampdiff(minute, a.shift_out_time, a.out_time))), 0) / 60 from tr_pay_attendence_daily a where a.company_id = emp.company_id " +
                " and a.emp_id = emp.id and a.for_date between @2 and @3 and a.shift_out_time is not null and a.out_time is not null) as ot_hours, " +
                " cast(0 as decimal(20,6)) as sys_leave_without_pay, cast(0 as decimal(20,6)) as sys_ot_hours " + monthly_from));
            // Monthly input: the figures kept for the month, if any.
            string monthly_kept = " ifnull(m.leave_with_pay, 0) as leave_with_pay, ifnull(m.leave_without_pay, 0) as leave_without_pay, ifnull(m.paid_days, 0) as paid_days, " +
                " ifnull(m.ot_hours, 0) as ot_hours, ifnull(m.sys_leave_without_pay, 0) as sys_leave_without_pay, ifnull(m.ot_hours, 0) as sys_ot_hours, m.paid_factor ";
            // The daily version works its figures out from the punches. For overtime it adds the
            // positive minutes between shift out and actual out, and divides by 60; leaving 30
            // minutes late on two days gives 1 hour. These two versions instead read the figures
            // kept in tr_pay_attendence_monthly. When no row was kept, every figure is 0 and
            // paid_factor is null.
            m_ListGetSubQuery.Add(GetQuerySubType.MonthlyAttendanceProcess_InputMonthly, new Query(monthly_head + monthly_kept + monthly_from));
            // Has the same text as the monthly input, so the display shows exactly the kept
            // figures the input loads.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_MonthlyAttendanceDisplay, new Query(monthly_head + monthly_kept + monthly_from));
            #endregion

            #region Salary review, TDS and payroll
            // The salary structure in force on a day (@2) of the employees in service then (@3
            // the HR filter).
            string salary_on = " left outer join mst_employee_salary sal on sal.id = (select s.id from mst_employee_salary s where s.emp_id = emp.id " +
                " order by (s.effective_from is null or s.effective_from <= {0}) desc, s.effective_from desc limit 1) ";
            // salary_on joins, for each employee, the structure that
            // PrintDocument_EmployeeSalary's ordering picks for the day filled into {0}. Every
            // amount in SalaryColumns defaults to 0, but salary_id and effective_from stay null
            // when the employee has no structure. HRPayrollProcess edits this text with
            // exact-match Replace calls to rename tds and vpf and to remove lwf_employer. If any
            // of those three pieces is reworded here, its Replace no longer matches and silently
            // leaves the column unchanged.
            const string SalaryColumns = " sal.id as salary_id, sal.effective_from, ifnull(sal.misc1, 0) as misc1, ifnull(sal.misc2, 0) as misc2, ifnull(sal.misc3, 0) as misc3, " +
                " ifnull(sal.misc4, 0) as misc4, ifnull(sal.misc5, 0) as misc5, ifnull(sal.misc6, 0) as misc6, ifnull(sal.misc7, 0) as misc7, ifnull(sal.misc8, 0) as misc8, " +
                " ifnull(sal.misc9, 0) as misc9, ifnull(sal.misc10, 0) as misc10, ifnull(sal.esi_employee, 0) as esi_employee, ifnull(sal.esi_employer, 0) as esi_employer, " +
                " ifnull(sal.pf_employee, 0) as pf_employee, ifnull(sal.pf_employer, 0) as pf_employer, ifnull(sal.lwf_employee, 0) as lwf_employee, " +
                " ifnull(sal.lwf_employer, 0) as lwf_employer, ifnull(sal.professional_tax, 0) as professional_tax, ifnull(sal.tds, 0) as tds, ifnull(sal.ctc, 0) as ctc, " +
                " ifnull(sal.in_hand, 0) as in_hand, ifnull(sal.vpf_amount, 0) as vpf ";
            // Shows each employee in service on @2 with the structure in force that day. The TDS
            // query that follows uses the same joins and also totals the last twelve payroll
            // months through a month key of year × 12 + month. For a day in month 3 of year Y, the
            // key is Y × 12 + 3. The window then runs from Y × 12 − 8, which is month 4 of year Y
            // − 1, through month 3 of year Y.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_SalaryReview, new Query(
                "select " + EmpColumns + ", " + SalaryColumns + " from mst_employee emp " + EmpJoining + string.Format(salary_on, "@2") +
                " where emp.enterprise_id = @0 and emp.company_id = @1 " + InService("emp", "@2", "@2") + " @3 order by emp.name"));
            // TDS: the salary in force on @2 and the TDS deducted by the payroll of the twelve
            // months up to it.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_TDSProcess, new Query(
                "select " + EmpColumns + ", emp.pan_no, " + SalaryColumns + ", " +
                " (select ifnull(sum(p.tds_deduction), 0) from tr_pay_process p where p.company_id = emp.company_id and p.emp_id = emp.id " +
                " and p.tr_year * 12 + p.tr_month between year(@2) * 12 + month(@2) - 11 and year(@2) * 12 + month(@2)) as tds_deducted, " +
                " (select ifnull(sum(p.misc1 + p.misc2 + p.misc3 + p.misc4 + p.misc5 + p.misc6 + p.misc7 + p.misc8 + p.misc9 + p.misc10), 0) from tr_pay_process p " +
                " where p.company_id = emp.company_id and p.emp_id = emp.id and p.tr_year * 12 + p.tr_month between year(@2) * 12 + month(@2) - 11 and year(@2) * 12 + month(@2)) as salary_paid " +
                " from mst_employee emp " + EmpJoining + string.Format(salary_on, "@2") +
                " where emp.enterprise_id = @0 and emp.company_id = @1 " + InService("emp", "@2", "@2") + " @3 order by emp.name"));

            // The payroll of a month: @2/@3 month and year, @4..@5 its days, @6 the HR filter.
            // is_posted: the month's salary journal exists; is_processed: the month was saved.
            string posted = " (select count(*) from tr_journal j where j.company_id = emp.company_id and j.vtype = " + (int)AbMenuMaster.SalaryPost +
                " and j.prefix = concat('AutoSalary', @3, '-', lpad(@2, 2, '0'))) as is_posted ";
            // Process: each employee in service with the structure in force at the month end and
            // the month's attendance (paid days and their share of the month, overtime). The
            // process works out the employer's LWF (lwf_employer) itself.
            m_ListGetSubQuery.Add(GetQuerySubType.HRPayrollProcess, new Query(
                "select " + EmpColumns + ", emp.esi_start_date, emp.pf_start_date, " + SalaryColumns.Replace("ifnull(sal.tds, 0) as tds", "ifnull(sal.tds, 0) as tds_deduction")
                    .Replace("ifnull(sal.vpf_amount, 0) as vpf", "ifnull(sal.vpf_amount, 0) as vpf_amount").Replace(" ifnull(sal.lwf_employer, 0) as lwf_employer,", "") + ", " +
                " ifnull(m.paid_days, 0) as paid_days, ifnull(m.paid_factor, 0) as paid_factor, ifnull(m.ot_hours, 0) as ot_hours_monthly, " +
                " (select ifnull(sum(greatest(0, timestampdiff(minute, a.shift_out_time, a.out_time))), 0) / 60 from tr_pay_attendence_daily a where a.company_id = emp.company_id " +
                " and a.emp_id = emp.id and a.for_date between @4 and @5 and a.shift_out_time is not null and a.out_time is not null) as ot_hours, " +
                " (select count(*) from tr_pay_process p where p.company_id = emp.company_id and p.emp_id = emp.id and p.tr_month = @2 and p.tr_year = @3) as is_processed, " + posted +
                " from mst_employee emp " + EmpJoining + string.Format(salary_on, "@5") +
                " left outer join tr_pay_attendence_monthly m on m.id = (select x.id from tr_pay_attendence_monthly x where x.company_id = emp.company_id and x.emp_id = emp.id " +
                " and x.tr_month = @2 and x.tr_year = @3 limit 1) where emp.enterprise_id = @0 and emp.company_id = @1 " + InService("emp", "@4", "@5") + " @6 order by emp.name"));
            // Display (and the salary posting): the payroll kept for the month.
            m_ListGetSubQuery.Add(GetQuerySubType.HRPayrollDisplay, new Query(
                "select " + EmpColumns + ", emp.esi_start_date, emp.pf_start_date, p.*, 1 as is_processed, " + posted +
                " from tr_pay_process p inner join mst_employee emp on emp.id = p.emp_id " + EmpJoining +
                " where p.enterprise_id = @0 and p.company_id = @1 and p.tr_month = @2 and p.tr_year = @3 @6 order by emp.name"));
            // Pay slips (RPT_PAY_SLIP_EMPLOYEE): the payroll kept for the month @5 of year @6 (the
            // year 1000 GeneratePaySlip sends without mail: every month kept), with the employee's
            // name, mail and posting the report's filters narrow; a mailed slip names the employee (id, code) and company.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GeneratePaySlip, new Query(
                "select " + EmpColumns + ", emp.id, emp.code, emp.name, emp.current_email, emp.pan_no, emp.uan_no, (select c.company_name from ent_company c where c.id = p.company_id) as company_name, " +
                " (select c.code from ent_company c where c.id = p.company_id) as company_code, p.* from tr_pay_process p inner join mst_employee emp on emp.id = p.emp_id " + EmpJoining +
                " where p.enterprise_id = @0 and p.company_id = @1 and (@6 = 1000 or (p.tr_month = @5 and p.tr_year = @6)) @4 order by emp.name, p.tr_year, p.tr_month"));
            // The PF return (RPT_ECR_EPF_R2, its ECR file): each member of the payroll kept for the months of @2..@3, with the
            // month's pay, PF wages and share, the pension share kept (split by the shaping) and the days without pay.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_PFReturnRegister, new Query(
                "select emp.id as employee_id, emp.code as employee_code, posting.branch_id, emp.uan_no, emp.name, p.tr_month, p.tr_year, " +
                " round(p.misc1 + p.misc2 + p.misc3 + p.misc4 + p.misc5 + p.misc6 + p.misc7 + p.misc8 + p.misc9 + p.misc10, 0) as gross_wages, round(p.pf_on, 0) as epf_wages, " +
                " round(p.pf_on, 0) as edli_wages, p.pf_deduction as epf_contri_remmited, p.employer_pf_ac10, ifnull(m.leave_without_pay, 0) as ncp_days, 0 as ref_of_advance " +
                " from tr_pay_process p inner join mst_employee emp on emp.id = p.emp_id " + EmpJoining +
                " left outer join tr_pay_attendence_monthly m on m.id = (select x.id from tr_pay_attendence_monthly x where x.company_id = p.company_id and x.emp_id = p.emp_id " +
                " and x.tr_month = p.tr_month and x.tr_year = p.tr_year limit 1) where p.enterprise_id = @0 and p.company_id = @1 and p.pf_on > 0 " +
                " and makedate(p.tr_year, 1) + interval (p.tr_month - 1) month between date_format(@2, '%Y-%m-01') and @3 @4 order by p.tr_year, p.tr_month, emp.name"));
            // The company a mailed pay slip heads, and each employee's leave balances at the end of the month (@5, @6).
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GeneratePaySlip_CompanyInfo, new Query(
                "select EC.id as company_id, ifnull(C.company_name, EC.company_name) as company_name, EC.code as company_code, C.print_name as company_print_name, " +
                " ifnull(C.print_address, C.address) as address, ifnull(C.city_name, EC.city) as city_name, ifnull(C.state_name, EC.state) as state_name, ifnull(C.pin, EC.pin) as pin, " +
                " C.phone, C.email, C.vat_gst_no as gst_no, C.pan, C.company_logo from enterprise.ent_company EC left outer join ent_company C on C.id = EC.id where EC.id = @1"));
            // makedate(@6, 1) is the first day of year @6, and adding @5 months gives the first
            // day of the month after @5. For @5 = 3, that is the first of month 4, so the balance
            // includes every posting up to the last day of month 3. The balances are grouped by
            // employee and leave and ordered by leave name.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GeneratePaySlip_LeaveBalance, new Query(
                "select t.emp_id, t.leave_code_id as leave_id, L.name as leave_name, " + LeaveBalance + " as balance from et_leave_transaction t " +
                " inner join mst_employee_leave L on L.id = t.leave_code_id where t.company_id = @1 and t.vdate < makedate(@6, 1) + interval @5 month " +
                " group by t.emp_id, t.leave_code_id, L.name order by L.name"));
            #endregion
        }

        /// <summary>
        /// Every write is added under its own SetQuerySubType member. Where a statement deletes and
        /// then inserts in one text, the delete has to come first so the insert replaces the row
        /// instead of adding a second one.
        /// </summary>
        static void PopulateSetHR()
        {
            #region Leave postings
            // The postings table that every leave document, opening and accrual writes to and that
            // LeaveBalance sums. vid links each posting back to the document that made it.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtLeaveTransaction, new Query(InsertText("et_leave_transaction",
                "id, updated_at, enterprise_id, company_id, emp_id, leave_code_id, vdate, vtype, vid, vno, nos, debit_credit, cancel_flag, approval_status")));
            // Removes every posting of one document (@2), whatever its leave code or employee.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtLeaveTransaction, new Query(
                "delete from et_leave_transaction where company_id = @1 and vid = @2"));
            // Deletes the opening postings of every employee of the company. The
            // DeleteAutoAccrualLeave statement below removes an employee's rows of vtype @5 in
            // month @4 of year @3, and also those on the day before the first of that month. For
            // @4 = 5, that is all of month 5 plus the last day of month 4. For @4 = 1, the
            // interval arithmetic reaches the last day of the previous year.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteOpeningLeave, new Query(
                "delete from et_leave_transaction where company_id = @1 and vtype = " + (int)AbMenuMaster.MenuEmployeeLeaveOpening));
            // The month's automatic accruals (@3/@4 the first day of the next month, @5 the
            // monthly attendance) and the lapse of the month before.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteAutoAccrualLeave, new Query(
                "delete from et_leave_transaction where company_id = @1 and emp_id = @2 and vtype = @5 and ((year(vdate) = @3 and month(vdate) = @4) " +
                " or date(vdate) = makedate(@3, 1) + interval (@4 - 1) month - interval 1 day)"));
            // The leave a worked day off earned (@3..@5 the day).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteAutoAccrualLeave_OnAttendance, new Query(
                "delete from et_leave_transaction where company_id = @1 and emp_id = @2 and vtype = " + (int)AbMenuMaster.Daily_Attendence +
                " and year(vdate) = @3 and month(vdate) = @4 and day(vdate) = @5"));
            #endregion

            #region Leave and HR documents
            // The lines of an application go with its leave postings before it is saved again.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtLeaveApplicationDetail, new Query(
                "delete from tr_pay_leave_application_detail where company_id = @1 and vid = @2; " +
                "delete from tr_pay_leave_application_summary where company_id = @1 and vid = @2; " +
                "delete from et_leave_transaction where company_id = @1 and vid = @2"));
            // The header alone; its lines, summary days and postings are inserted by separate
            // statements after DeleteEtLeaveApplicationDetail has cleared the old ones.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtLeaveApplication, new Query(UpsertText("tr_pay_leave_application", "id = @0",
                "id, updated_at, enterprise_id, company_id, employee_id, vtype, prefix, num, suffix, vno, vdate, resume_date, narration, remark_to_finance, approval_status",
                "enterprise_id", "company_id")));
            // One row per leave line, with its span, days, half-day choice (leave_in), rate and
            // amount.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtLeaveApplicationDetail, new Query(InsertText("tr_pay_leave_application_detail",
                "id, updated_at, enterprise_id, company_id, vid, leave_code_id, vtype, from_date, to_date, days, leave_in, rate, amount, reason")));
            // One row per day of leave, holding that day's share, which can be a fraction. The
            // attendance queries match on on_leave_date and add up days from these rows.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtLeaveApplicationSummary, new Query(InsertText("tr_pay_leave_application_summary",
                "id, updated_at, enterprise_id, company_id, vid, detail_id, on_leave_date, emp_id, days")));
            // Cashed leaves are taken off the balance (posted again on each save).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtLeaveEncashment, new Query(UpsertWith("tr_pay_leave_encashment",
                "id, updated_at, enterprise_id, company_id, employee_id, leave_code_id, vtype, prefix, num, suffix, vno, vdate, days, rate, amount, approval_status",
                "delete from et_leave_transaction where company_id = @3 and vid = @0; " +
                "insert into et_leave_transaction (id, updated_at, enterprise_id, company_id, emp_id, leave_code_id, vdate, vtype, vid, vno, nos, debit_credit, cancel_flag, approval_status) " +
                " values (uuid(), @1, @2, @3, @4, @5, @11, @6, @0, left(@10, 45), @12, " + (int)AbDebitCredit.Credit + ", 0, @15)")));
            // In the encashment upsert above, the posting takes its values by position in that
            // document's column list. @0 is the id, @3 the company, @4 the employee, @5 the leave,
            // @6 the vtype, @10 the vno (cut to 45 characters), @11 the vdate, @12 the days and
            // @15 the approval status. Moving a column in that list moves these numbers. The
            // adjustment below is a plain upsert that writes no posting.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtLeaveAdjustment, new Query(UpsertText("tr_pay_leave_adjustment", "id = @0",
                "id, updated_at, enterprise_id, company_id, employee_id, leave_code_id, vtype, prefix, num, suffix, vno, vdate, days, accrued_deduct, remark, approval_status",
                "enterprise_id", "company_id")));
            // The remark is a plain upsert with no postings or lines.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtEmployeeRemark, new Query(UpsertText("tr_pay_employee_remark", "id = @0",
                "id, updated_at, enterprise_id, company_id, employee_id, vtype, prefix, num, suffix, vno, vdate, positive_negative, seriousness, description, approval_status",
                "enterprise_id", "company_id")));
            // Saves the resignation and relieving dates; Delete_EndOfService clears the employee's
            // left date when the document is removed.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtEndOfService, new Query(UpsertText("tr_pay_end_of_service", "id = @0",
                "id, updated_at, enterprise_id, company_id, employee_id, vtype, prefix, num, suffix, vno, vdate, resignation_date, releaving_date, reason, approval_status",
                "enterprise_id", "company_id")));
            #endregion

            #region Timesheets, tours and expense claims
            // Clears a timesheet's lines so SaveEtTimesheetDetail can insert the full set again.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtTimesheetDetail, new Query("delete from tr_timesheet_detail where company_id = @1 and vid = @2"));
            // The header carries the timesheet's own date (timesheet_date) in addition to vdate;
            // each line carries its own date as well.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtTimesheet, new Query(UpsertText("tr_timesheet", "id = @0",
                "id, updated_at, enterprise_id, company_id, branch_id, vtype, emp_id, prefix, num, suffix, vno, vdate, timesheet_date, remark, approval_status",
                "enterprise_id", "company_id")));
            // The line's five attributes, customer, project, work order, site and activity are
            // stored as ids; the display queries name them.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtTimesheetDetail, new Query(InsertText("tr_timesheet_detail",
                "id, updated_at, enterprise_id, company_id, vid, timesheet_date, emp_id, customer_id, attribute1_id, attribute2_id, attribute3_id, attribute4_id, " +
                "attribute5_id, hours, remark, project_id, work_order_id, site_id, project_activity_id")));
            // Clears a tour's lines before the set is saved again.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtEmployeeTourDetail, new Query("delete from tr_employee_tour_detail where company_id = @1 and vid = @2"));
            // Delete_Document of a tour or a claim (@1 company, @2 the document's id): its lines, then itself.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_EmployeeTour, new Query("delete from tr_employee_tour_detail where company_id = @1 and vid = @2; " +
                "delete from tr_employee_tour where company_id = @1 and id = @2"));
            // Removes the lines before the claim itself, both within the company; the tour delete
            // above follows the same order.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ExpenseClaim, new Query("delete from tr_expense_claim_detail where company_id = @1 and vid = @2; " +
                "delete from tr_expense_claim where company_id = @1 and id = @2"));
            // Delete_Document of a leave application: the leave it took back to the balance, its days and lines, then itself.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_LeaveApplication, new Query("delete from et_leave_transaction where company_id = @1 and vid = @2; " +
                "delete from tr_pay_leave_application_summary where company_id = @1 and vid = @2; delete from tr_pay_leave_application_detail where company_id = @1 and vid = @2; " +
                "delete from tr_pay_leave_application where company_id = @1 and id = @2"));
            // Delete_Document of a leave encashment or adjustment (its leave posting goes with it), a
            // remark, and an end of service (the employee's relieving date it set is cleared).
            foreach (var document in new[] { new { Member = SetQuerySubType.Delete_LeaveEncashment, Table = "tr_pay_leave_encashment" },
                new { Member = SetQuerySubType.Delete_LeaveAdjustment, Table = "tr_pay_leave_adjustment" } })
            {
                // The loop registers one delete per document type, and only the table name
                // changes. Postings are removed by vid before the document, so the leave goes back
                // to the balance in the same call.
                m_ListSetSubQuery.Add(document.Member, new Query("delete from et_leave_transaction where company_id = @1 and vid = @2; " +
                    "delete from " + document.Table + " where company_id = @1 and id = @2"));
            }
            // A remark has no lines or postings, so one delete covers it.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_EmployeeRemark, new Query("delete from tr_pay_employee_remark where company_id = @1 and id = @2"));
            // The update has to run before the delete, because its subquery finds the employee
            // through the end of service row that the next statement removes. sync_state is set
            // back to 0 on the employee, as every other update here does for its row.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_EndOfService, new Query(
                "update mst_employee set left_date = null, sync_state = 0 where company_id = @1 and id = (select s.employee_id from tr_pay_end_of_service s where s.company_id = @1 and s.id = @2); " +
                "delete from tr_pay_end_of_service where company_id = @1 and id = @2"));
            // The tour header keeps branch, employee and voucher fields; its charges live on the
            // lines.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtEmployeeTour, new Query(UpsertText("tr_employee_tour", "id = @0",
                "id, updated_at, enterprise_id, company_id, branch_id, employee_id, prefix, num, suffix, vno, vdate, approval_status, vtype", "enterprise_id", "company_id")));
            // Each tour line has its own date, place, category and charges; the edit list sums
            // these charges.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtEmployeeTourDetail, new Query(InsertText("tr_employee_tour_detail",
                "id, updated_at, enterprise_id, company_id, vdate, visiting_place, category, charges, remark, vtype, vid")));
            // Clears a claim's lines so they can be saved again.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtExpenseClaimDetail, new Query("delete from tr_expense_claim_detail where company_id = @1 and vid = @2"));
            // The claim header stores the cash or bank ledger and cheque number, which
            // UpdateExpenseClaimProcess later overwrites when the claim is paid.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtExpenseClaim, new Query(UpsertText("tr_expense_claim", "id = @0",
                "id, updated_at, enterprise_id, company_id, branch_id, vtype, emp_id, prefix, num, suffix, vno, vdate, remark, approval_status, cash_bank_gl_id, cheque_no",
                "enterprise_id", "company_id")));
            // Each line keeps both the claimed and approved amount, and the list and
            // GetExpenseClaim totals read both.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtExpenseClaimDetail, new Query(InsertText("tr_expense_claim_detail",
                "id, updated_at, enterprise_id, company_id, vid, expense_head_id, amount, remark, approved_amount, approval_remark, attribute1_id, attribute2_id, " +
                "attribute3_id, attribute4_id, attribute5_id, expense_head_master_id")));
            // A claim paid (@3 cash/bank ledger, @4 cheque, @5 date, @6..@10 ledger attributes)
            // and what was approved of a line.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateExpenseClaimProcess, new Query(
                "update tr_expense_claim set processed = 1, cash_bank_gl_id = @3, cheque_no = left(@4, 50), process_date = @5, ledger_attribute1_id = @6, ledger_attribute2_id = @7, " +
                " ledger_attribute3_id = @8, ledger_attribute4_id = @9, ledger_attribute5_id = @10, sync_state = 0 where company_id = @1 and id = @2"));
            // The processing statement above marks the whole claim paid and cuts the cheque number
            // to 50 characters. This statement sets the approved amount of one line (@2) and cuts
            // its remark to 50 characters.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateExpenseClaimProcessDetail, new Query(
                "update tr_expense_claim_detail set approved_amount = @3, approval_remark = left(@4, 50), sync_state = 0 where company_id = @1 and id = @2"));
            #endregion

            #region Attendance
            // The punches of a day replace those kept for the employee and day.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtDailyAttendence, new Query(
                "delete from tr_pay_attendence_daily where company_id = @3 and emp_id = @4 and for_date = @5; " + InsertText("tr_pay_attendence_daily",
                "id, updated_at, enterprise_id, company_id, emp_id, for_date, in_time, out_time, shift_in_time, shift_out_time, in_system_id, out_system_id")));
            // Deletes the single day's punches of one employee; SaveEtDailyAttendence above does
            // the same delete before inserting the replacement row.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtDailyAttendence, new Query(
                "delete from tr_pay_attendence_daily where company_id = @1 and emp_id = @2 and for_date = @3"));
            // Keyed on the row id alone, not on employee and day.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAttendenceProcess, new Query(
                "update tr_pay_attendence_daily set in_time = @1, out_time = @2, in_system_id = @3, out_system_id = @4, sync_state = 0 where id = @0"));
            // A punch from the mobile (@6 the time, @7..@9 where, @10 the device): the day's row
            // with the employee's shift is made on the first punch in.
            string shift = "(select timestamp(date(@5), time(s.{0})) from mst_employee_posting p inner join mst_employee_shift s on s.id = p.shift_id " +
                " where p.emp_id = @4 and (p.effective_from is null or p.effective_from <= @5) order by p.effective_from desc limit 1)";
            // The shift fragment takes the shift's in or out time from the employee's latest
            // posting that started on or before @5, or has no start, and sets it on the date of @5
            // through timestamp. Only the insert branch stores these shift times. The update
            // branch changes the in punch and its location, device and time, and leaves the shift
            // times as they were.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateAttendenceInTime, new Query(
                "if not exists (select count(*) from tr_pay_attendence_daily where company_id = @3 and emp_id = @4 and for_date = @5) then " +
                " insert into tr_pay_attendence_daily (id, updated_at, enterprise_id, company_id, emp_id, for_date, in_time, in_longitude, in_latitude, in_location, in_system_id, " +
                " shift_in_time, shift_out_time) values (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, " + string.Format(shift, "in_time") + ", " + string.Format(shift, "out_time") + ") " +
                " else update tr_pay_attendence_daily set in_time = @6, in_longitude = @7, in_latitude = @8, in_location = @9, in_system_id = @10, updated_at = @1, sync_state = 0 " +
                " where company_id = @3 and emp_id = @4 and for_date = @5"));
            // The parameters are numbered from @0 here, unlike the in punch, and the row is
            // matched on employee (@0) and day (@1). out_updated_at records when the out punch was
            // sent.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateAttendenceOutTime, new Query(
                "update tr_pay_attendence_daily set out_time = @2, out_longitude = @3, out_latitude = @4, out_location = @5, out_updated_at = @6, out_system_id = @7, sync_state = 0 " +
                " where emp_id = @0 and for_date = @1"));
            // The in or out time of a day set by hand (@4 the time, @5 the device).
            foreach (var admin in new[] { new { Member = SetQuerySubType.UpdateAttendenceInTimeAdmin, Time = "in_time", System = "in_system_id" },
                new { Member = SetQuerySubType.UpdateAttendenceOutTimeAdmin, Time = "out_time", System = "out_system_id" } })
            {
                // One statement is built for in and one for out, and they differ only in the time
                // and device column names. The insert makes its id with uuid() and stamps the
                // server's now(). The update also stamps now() and resets sync_state.
                m_ListSetSubQuery.Add(admin.Member, new Query(
                    "if not exists (select count(*) from tr_pay_attendence_daily where company_id = @1 and emp_id = @2 and for_date = @3) then " +
                    " insert into tr_pay_attendence_daily (id, updated_at, enterprise_id, company_id, emp_id, for_date, " + admin.Time + ", " + admin.System + ") " +
                    " values (uuid(), now(), @0, @1, @2, @3, @4, @5) " +
                    " else update tr_pay_attendence_daily set " + admin.Time + " = @4, " + admin.System + " = @5, updated_at = now(), sync_state = 0 " +
                    " where company_id = @1 and emp_id = @2 and for_date = @3"));
            }
            // Removes the month's row so a fresh SaveEtMonthlyAttendence leaves one; the monthly
            // reads take just one row per employee and month through limit 1.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtMonthlyAttendence, new Query(
                "delete from tr_pay_attendence_monthly where company_id = @1 and emp_id = @2 and tr_month = @3 and tr_year = @4"));
            // Stores the month's figures as worked out or typed in, with paid_factor, which
            // HRPayrollProcess reads back to scale the month's pay.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtMonthlyAttendence, new Query(InsertText("tr_pay_attendence_monthly",
                "id, updated_at, enterprise_id, company_id, emp_id, tr_month, tr_year, holidays, leave_with_pay, leave_without_pay, paid_days, paid_factor, ot_hours, " +
                "sys_leave_without_pay, system_leave_without_pay")));
            #endregion

            #region Holidays and rosters
            // The holiday days are deleted first, since they are found through the headers of year
            // @2 that the second statement removes.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteHolidaysForYear, new Query(
                "delete from mst_holidays_detail where company_id = @1 and holiday_id in (select h.id from mst_holidays h where h.company_id = @1 and h.for_year = @2); " +
                "delete from mst_holidays where company_id = @1 and for_year = @2"));
            // A holiday header covers a from..to span within one year; its single days go to
            // mst_holidays_detail.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveHolidays, new Query(InsertText("mst_holidays",
                "id, updated_at, enterprise_id, company_id, description, from_date, to_date, for_year")));
            // One row per holiday date, linked to its header; every holiday count and Off test
            // reads these rows.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveHolidays_detail, new Query(InsertText("mst_holidays_detail",
                "id, updated_at, enterprise_id, company_id, holiday_id, for_date")));
            // Deletes, for all the company's employees, the roster days off in month @3 of year @2
            // that were set for weekday @4.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteRosterHolidaysForMonthWeekday, new Query(
                "delete from mst_roster_holidays where company_id = @1 and year(for_date) = @2 and month(for_date) = @3 and weekday = @4"));
            // One row per employee and day off, with the weekday kept so a month's days for one
            // weekday can be replaced together.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveRosterHolidays, new Query(InsertText("mst_roster_holidays",
                "id, updated_at, enterprise_id, company_id, emp_id, for_date, weekday")));
            #endregion

            // Scoped to both enterprise and company, so an id of another company is left alone.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEmployeeLateEarlyRule, new Query(
                "delete from mst_employee_late_early_rule where enterprise_id = @0 and company_id = @1 and id = @2"));

            #region Salary review and payroll
            // The salary structures of a date (@2) of the employees of @3.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_SalaryReview, new Query(
                "delete from mst_employee_salary where company_id = @1 and effective_from = @2 @3"));
            // Replaces the month's payroll row of one employee. @3..@6 in the delete are the
            // company, employee, month and year, in the same positions the insert's column list
            // gives them. HRPayrollDisplay, the pay slips and the PF return all read the rows this
            // statement writes.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEtPayrollProcess, new Query(
                "delete from tr_pay_process where company_id = @3 and emp_id = @4 and tr_month = @5 and tr_year = @6; " + InsertText("tr_pay_process",
                "id, updated_at, enterprise_id, company_id, emp_id, tr_month, tr_year, paid_days, ctc, in_hand, misc1, misc2, misc3, misc4, misc5, misc6, misc7, misc8, " +
                "misc9, misc10, ot_amount, leave_salary, indemnity, bonus, loan_deduction, finance_deduction, tds_deduction, esi_deduction, pf_deduction, lwf_deduction, " +
                "pt_deduction, net_payable, employer_esi, employer_pf_total, employer_pf_ac1, pf_ac1, employer_pf_ac10, employer_pf_ac2, employer_pf_ac21, employer_pf_ac22, " +
                "lwf_employer, esi_on, pf_on, vpf_amount")));
            // Removing the row turns is_processed back to 0 for that employee and month.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteEtPayrollProcess, new Query(
                "delete from tr_pay_process where company_id = @1 and emp_id = @2 and tr_month = @3 and tr_year = @4"));
            #endregion

            #region Employee self-service login
            // The employee's login to the mobile app (its phone and password), kept with the
            // enterprise so the app finds the employee's company.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveESSUser, new Query(UpsertText("enterprise.ent_user_employee", "id = @0",
                "id, updated_at, enterprise_id, company_id, phone_no, name, login_password, db_name", "enterprise_id")));
            // The self-service login is deleted by id alone. Like the save above, it works on the
            // enterprise schema table rather than the company's.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteESSUser, new Query("delete from enterprise.ent_user_employee where id = @0"));
            #endregion
        }
    }
}
