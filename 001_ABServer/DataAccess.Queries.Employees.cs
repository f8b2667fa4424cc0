/*
 * Registers the SQL text behind each employee query key. PopulateGetEmployees fills
 * m_ListGetSubQuery with reads and PopulateSetEmployees fills m_ListSetSubQuery with writes, each
 * keyed by a GetQuerySubType or SetQuerySubType value. In most filters @0 is the enterprise and @1
 * the company, while the later numbers carry the employee, a date or a condition the caller
 * appends as text. PostingOn supplies the correlated subquery that several reads use to find the
 * posting in force on a date. The two column constants decide which columns the employee and
 * salary writes cover.
 */
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Employees as masters: the employee with its experience, qualifications, leaves that apply,
    /// salary structure and postings by date, the masters a posting names (department,
    /// designation, category, shift, late/early rules, skill sets, leaves) and the checks before
    /// an employee goes.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>
        /// Column list passed to UpsertText for SaveEmployeeMaster, so a column removed from it is
        /// no longer written on save. It has no left_date; that column is set only through
        /// UpdateReleavingDateInEmployee.
        /// </summary>
        const string EmployeeColumns = "id, updated_at, enterprise_id, company_id, name, code, code_prefix, code_no, father_name, mother_name, marital_status, dob, " +
            "spouse_name, sex, anniversary, blood_group, religion, nationality, current_address, current_country, current_state_id, current_city_id, current_pin, " +
            "current_phone, current_email, current_longitude, current_latitude, permanent_address, permanent_country, permanent_state_id, permanent_city_id, " +
            "permanent_pin, permanent_phone, permanent_email, permanent_longitude, permanent_latitude, emergency_contact_name, relation, cell_no, phone_no, emailid, " +
            "city_type, joining_date, confirmation_date, probation_months, notice_days, salary_wages, sourcing, skill_set_id, pan_no, uan_no, voter_card_no, " +
            "civil_id_no, aadhar_card_no, passport_no, dl_no, visa_valid_upto, passport_valid_upto, dl_valid_upto, esi_applicable, esi_no, esi_start_date, " +
            "pf_applicable, pf_no, pf_start_date, bank_id, bank_banrch, bank_ac_no, swift_code, ac_holder_name, image, master_type, allow_mobile_access, " +
            "mobile_access_password, prof_tax_applicable, lwf_applicable, udf1, udf2, udf3, udf4, udf5, card_no, billing_item_id, overtime_applicable";

        const string EmployeeSalaryColumns = "id, updated_at, enterprise_id, company_id, emp_id, effective_from, misc1, misc2, misc3, misc4, misc5, misc6, misc7, " +
            "misc8, misc9, misc10, esi_employee, esi_employer, pf_employee, pf_employer, lwf_employee, lwf_employer, professional_tax, tds, ctc, in_hand, vpf_amount";

        /// <summary>The posting of an employee (@n: the date) in force then: the latest from before it.</summary>
        static string PostingOn(string employee_column, string date)
        {
            // Both arguments are spliced in as raw SQL text, so a caller can pass a column
            // reference such as "E.id", a placeholder such as "@3", or "now()". A posting
            // qualifies if it has no effective_from or starts on or before the date, and the
            // latest start wins. MySQL sorts nulls last in a descending order, so a posting with
            // no date is picked only when no dated posting qualifies. Example: postings from day
            // 10, day 40 and one with no date, asked on day 25, give the day 10 posting; asked on
            // day 5, they give the undated one.
            return " (select p.id from mst_employee_posting p where p.emp_id = " + employee_column + " and (p.effective_from is null or p.effective_from <= " + date +
                ") order by p.effective_from desc limit 1) ";
        }

        /// <summary>
        /// PostingOn is evaluated while the strings are built here, so each stored query already
        /// contains its posting subquery and is fixed once this has run.
        /// </summary>
        static void PopulateGetEmployees()
        {
            #region Employee
            // The skill set, billing item and bank names come from scalar subqueries, so a missing
            // or dangling id gives a null name and the employee row is still returned.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayEmployeeMaster, new Query(
                "select E.*, (select s.name from mst_skill_set s where s.id = E.skill_set_id) as skill_set_name, (select i.name from mst_item i where i.id = E.billing_item_id) as billing_item_name, " +
                " (select b.name from mst_bank b where b.id = E.bank_id) as bank_name from mst_employee E where E.enterprise_id = @0 and E.company_id = @1 and E.id = @2"));
            // Ordered by from_date, so the oldest job comes first.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayEmployeeExperience, new Query(
                "select * from mst_employee_experience where enterprise_id = @0 and company_id = @1 and emp_id = @2 order by from_date"));
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayEmployeeQualification, new Query(
                "select * from mst_employee_qualification where enterprise_id = @0 and company_id = @1 and emp_id = @2 order by passing_year"));
            // Only ids and the applicable flag are returned, with no leave names joined. The
            // employee's rows are the ones SaveEmployeeLeave keeps to one per leave.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayEmployeeLeave, new Query(
                "select id, leave_id, applicable from mst_employee_leave_applicable where enterprise_id = @0 and company_id = @1 and emp_id = @2"));
            // The salary structure and the posting in force on a date (@3).
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayEmployeeSalary, new Query(
                "select * from mst_employee_salary where enterprise_id = @0 and company_id = @1 and emp_id = @2 " +
                " order by (effective_from is null or effective_from <= @3) desc, effective_from desc limit 1"));
            // Same ordering as DisplayEmployeeSalary. The boolean sorts postings in force on @3
            // (1) ahead of future ones (0), then the newest start comes first, so limit 1 gives
            // the posting in force then. If every posting starts after @3, it gives the latest
            // future one. Left joins keep the posting when any master it names is missing. The
            // late-in and early-out rules read the same table under two aliases.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayEmployeePosting, new Query(
                "select P.*, B.name as branch_name, DS.name as designation_name, DP.name as department_name, C.name as category_name, S.name as shift_name, " +
                " LR.name as late_in_rule_name, ER.name as early_out_rule_name, R.name as reporting_to_name from mst_employee_posting P " +
                " left outer join mst_location B on B.id = P.branch_id left outer join mst_employee_designation DS on DS.id = P.designation_id " +
                " left outer join mst_employee_department DP on DP.id = P.department_id left outer join mst_employee_category C on C.id = P.category_id " +
                " left outer join mst_employee_shift S on S.id = P.shift_id left outer join mst_employee_late_early_rule LR on LR.id = P.late_in_rule_id " +
                " left outer join mst_employee_late_early_rule ER on ER.id = P.early_out_rule_id left outer join mst_employee R on R.id = P.reporting_to_id " +
                " where P.enterprise_id = @0 and P.company_id = @1 and P.emp_id = @2 order by (P.effective_from is null or P.effective_from <= @3) desc, P.effective_from desc limit 1"));

            // Employees of a menu (@2), @3 the caller's condition on mst_employee.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_EmployeeMaster, new Query(
                "select mst_employee.id, mst_employee.code, mst_employee.name, mst_employee.card_no, mst_employee.current_phone, mst_employee.emailid, mst_employee.joining_date, " +
                " mst_employee.left_date, B.name as branch_name, DP.name as department_name, DS.name as designation_name, mst_employee.updated_at from mst_employee " +
                " left outer join mst_employee_posting P on P.id = " + PostingOn("mst_employee.id", "now()") +
                " left outer join mst_location B on B.id = P.branch_id left outer join mst_employee_department DP on DP.id = P.department_id " +
                " left outer join mst_employee_designation DS on DS.id = P.designation_id " +
                " where mst_employee.enterprise_id = @0 and mst_employee.company_id = @1 @3 order by mst_employee.name"));
            // Employees still in service in the month ending on @3 (@2: the caller's condition).
            m_ListGetSubQuery.Add(GetQuerySubType.fltEmployee, new Query(
                "select id as ID, name, code, card_no, current_phone as phone, joining_date, left_date, " +
                " (select p.branch_id from mst_employee_posting p where p.id = " + PostingOn("mst_employee.id", "@3") + ") as branch_id " +
                " from mst_employee where enterprise_id = @0 and company_id = @1 and (joining_date is null or joining_date <= @3) " +
                " and (left_date is null or left_date = '0000-00-00' or left_date >= date_format(@3, '%Y-%m-01')) @2 order by name"));
            // Same columns as fltEmployee but with no service-date test and no branch, so
            // employees who have left are listed too. fltEmployee instead keeps anyone whose
            // left_date is on or after the first of @3's month, taken from date_format(@3,
            // '%Y-%m-01'). There, someone who left on the 5th still shows for the month ending on
            // the 30th, and a left_date of '0000-00-00' counts as not left.
            m_ListGetSubQuery.Add(GetQuerySubType.fltEmployeeAll, new Query(
                "select id as ID, name, code, card_no, current_phone as phone, joining_date, left_date from mst_employee where enterprise_id = @0 and company_id = @1 @2 order by name"));
            // Employees in service on a date (@2) with the posting and shift of that day.
            m_ListGetSubQuery.Add(GetQuerySubType.GetEmployeeForDate, new Query(
                "select E.id, E.name, E.code, E.card_no, P.branch_id, P.department_id, P.designation_id, P.category_id, P.shift_id, S.name as shift_name, " +
                " S.in_time as shift_in_time, S.out_time as shift_out_time from mst_employee E left outer join mst_employee_posting P on P.id = " + PostingOn("E.id", "@2") +
                " left outer join mst_employee_shift S on S.id = P.shift_id where E.enterprise_id = @0 and E.company_id = @1 and (E.joining_date is null or E.joining_date <= @2) " +
                " and (E.left_date is null or E.left_date = '0000-00-00' or E.left_date >= @2) order by E.name"));
            // The employee a user is (its id or phone).
            m_ListGetSubQuery.Add(GetQuerySubType.GetEmployeeIDForUser, new Query(
                "select E.id, E.name from mst_employee E where E.enterprise_id = @0 and E.company_id = @1 and (E.id = @2 or (ifnull(E.current_phone, '') <> '' and " +
                " E.current_phone = (select u.phone_no from enterprise.ent_user u where u.id = @2))) order by (E.id = @2) desc limit 1"));
            // Documents and postings of the employee.
            m_ListGetSubQuery.Add(GetQuerySubType.IsEmployeeExistInTransaction, new Query(
                "select (select count(*) from et_transaction_master t where t.company_id = @1 and (t.sl_id = @2 or t.contra_sl_id = @2)) + " +
                " (select count(*) from mst_employee_posting p where p.company_id = @1 and p.reporting_to_id = @2 and p.emp_id <> @2) as tr_count"));
            #endregion

            #region Masters of a posting
            // These masters match company_id in (@company_ids), a named placeholder, so one list
            // can span several companies. Employee rows instead match the single company in @1. @2
            // and @3 are two condition fragments the caller appends as text.
            m_ListGetSubQuery.Add(GetQuerySubType.fltEmployeeCategory, new Query(
                "select id as ID, name, code, inactive from mst_employee_category where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));
            // Departments named by a posting's department_id, whose names DisplayEmployeePosting
            // and the employee edit list show.
            m_ListGetSubQuery.Add(GetQuerySubType.fltEmployeeDepartment, new Query(
                "select id as ID, name, code, inactive from mst_employee_department where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));
            // Designations named by a posting's designation_id, shown alongside the department in
            // the same reads.
            m_ListGetSubQuery.Add(GetQuerySubType.fltEmployeeDesignation, new Query(
                "select id as ID, name, code, inactive from mst_employee_designation where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));
            // Skill sets named by mst_employee.skill_set_id, whose name DisplayEmployeeMaster
            // looks up.
            m_ListGetSubQuery.Add(GetQuerySubType.fltSkillSet, new Query(
                "select id as ID, name, code, inactive from mst_skill_set where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));

            // One shift by id (@2) with its in and out times, the same times GetEmployeeForDate
            // reports for the shift of a day's posting. No caller condition is appended here.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_EmployeeShift, new Query(
                "select id, name, code, code_no, predefined, inactive, in_time, out_time from mst_employee_shift where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // Takes a single caller condition (@2) and adds predefined and updated_at for the edit
            // list.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Employee_Shift, new Query(
                "select id, code, name, in_time, out_time, predefined, inactive, updated_at from mst_employee_shift where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));
            // Returns in_time and out_time with each shift, so a picker can show the hours without
            // reading each shift.
            m_ListGetSubQuery.Add(GetQuerySubType.fltEmployeeShift, new Query(
                "select id as ID, name, code, in_time, out_time, inactive from mst_employee_shift where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));

            // select * returns every point band (upto_1..points_4) along with the monthly
            // allowance, the same columns SaveUpdate_EmployeeLateEarlyRule writes.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_EmployeeLateEarlyRule, new Query(
                "select * from mst_employee_late_early_rule where enterprise_id = @0 and company_id in (@company_ids) and id = @2"));
            // Lists the monthly allowance and the day-deduction points but not the bands, which
            // only Display_EmployeeLateEarlyRule returns.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Employee_LateEarlyRule, new Query(
                "select id, code, name, master_type, monthly_allowed_points, points_for_one_day_deduction, predefined, inactive, updated_at from mst_employee_late_early_rule " +
                " where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));
            // One table serves both late_in_rule_id and early_out_rule_id of a posting, so this
            // list feeds both choices.
            m_ListGetSubQuery.Add(GetQuerySubType.fltEmployeeLateEarlyRule, new Query(
                "select id as ID, name, code, master_type, inactive from mst_employee_late_early_rule where enterprise_id = @0 and company_id in (@company_ids) @2 @3 order by name"));

            // Leaves: all (@2 the caller's condition), those that can be cashed or carried on.
            m_ListGetSubQuery.Add(GetQuerySubType.fltLeaveMaster, new Query(
                "select id as ID, name, code, leave_type, applicable_for, carry_forward, encashable, inactive from mst_employee_leave where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));
            // ifnull(encashable, 0) = 1 treats a null flag as not encashable, so only leaves
            // explicitly marked 1 appear.
            m_ListGetSubQuery.Add(GetQuerySubType.fltLeaveCashable, new Query(
                "select id as ID, name, code, leave_type from mst_employee_leave where enterprise_id = @0 and company_id in (@company_ids) and ifnull(encashable, 0) = 1 @2 order by name"));
            // Same null handling for carry_forward: a leave with no value set is left out.
            m_ListGetSubQuery.Add(GetQuerySubType.fltLeaveTransferable, new Query(
                "select id as ID, name, code, leave_type from mst_employee_leave where enterprise_id = @0 and company_id in (@company_ids) and ifnull(carry_forward, 0) = 1 @2 order by name"));
            // Lists the flags and updated_at of each leave for the edit list; @2 is the caller's
            // condition.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_LeaveMaster, new Query(
                "select id, code, name, leave_type, applicable_for, carry_forward, encashable, inactive, updated_at from mst_employee_leave " +
                " where enterprise_id = @0 and company_id in (@company_ids) @2 order by name"));
            #endregion
        }

        /// <summary>
        /// Fills m_ListSetSubQuery with the employee writes. Several of them pair a delete with an
        /// insert, so a repeated save replaces rows instead of adding to them.
        /// </summary>
        static void PopulateSetEmployees()
        {
            #region Employee
            // Matches on "id = @0", which fits id being the first entry of EmployeeColumns. Here
            // @0 is the employee's id, not the enterprise as in the reads.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEmployeeMaster, new Query(UpsertText("mst_employee", "id = @0", EmployeeColumns, "enterprise_id", "company_id")));
            // The lists kept with the employee are written again on each save.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteMstEmployeeExtentions, new Query(
                "delete from mst_employee_experience where enterprise_id = @0 and company_id = @1 and emp_id = @2; " +
                "delete from mst_employee_qualification where enterprise_id = @0 and company_id = @1 and emp_id = @2"));
            // Run after DeleteMstEmployeeExtentions. Without that delete, each save would add a
            // second copy of every experience row already stored.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEmployeeMasterExperience, new Query(InsertText("mst_employee_experience",
                "id, updated_at, enterprise_id, company_id, emp_id, company_name, designation, place, reason_of_leaving, period_year, period_month, from_date, to_date")));
            // Rewritten together with experience by the same delete, so both lists must be re-sent
            // in full on each save.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEmployeeMasterQualification, new Query(InsertText("mst_employee_qualification",
                "id, updated_at, enterprise_id, company_id, emp_id, degree, passing_year, institute, score")));
            // A leave that applies to the employee (replaces the employee's row of that leave).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEmployeeLeave, new Query(
                "delete from mst_employee_leave_applicable where company_id = @3 and emp_id = @4 and leave_id = @5; " +
                InsertText("mst_employee_leave_applicable", "id, updated_at, enterprise_id, company_id, emp_id, leave_id, applicable")));
            // A posting from a date on: the one of the same day (@3 year, @4 month, @5 day) gives
            // way to it.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteMstEmployeePosting, new Query(
                "delete from mst_employee_posting where enterprise_id = @0 and company_id = @1 and emp_id = @2 " +
                " and year(effective_from) = @3 and month(effective_from) = @4 and day(effective_from) = @5"));
            // Pairs with DeleteMstEmployeePosting, which matches on the year, month and day of
            // effective_from, so a new posting for a day replaces one of the same day whatever its
            // time part. A posting with a null effective_from never matches that delete. Postings
            // of other days stay as the history PostingOn and DisplayEmployeePosting pick from.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEmployeePosting, new Query(InsertText("mst_employee_posting",
                "id, updated_at, enterprise_id, company_id, emp_id, branch_id, department_id, designation_id, category_id, effective_from, shift_id, " +
                "late_in_rule_id, early_out_rule_id, reporting_to_id")));
            // A salary structure from a date on (the one of the same date gives way to it).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEmployeeSalary, new Query(
                "delete from mst_employee_salary where company_id = @3 and emp_id = @4 and effective_from = @5; " + InsertText("mst_employee_salary", EmployeeSalaryColumns)));
            // left_date is what fltEmployee and GetEmployeeForDate test to drop an employee after
            // leaving. Setting it to a date earlier than the current month removes the employee
            // from fltEmployee.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateReleavingDateInEmployee, new Query(
                "update mst_employee set left_date = @3, sync_state = 0 where enterprise_id = @0 and company_id = @1 and id = @2"));
            // An employee with everything kept with it.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_EmployeeMaster, new Query(
                "delete from mst_employee_experience where enterprise_id = @0 and company_id = @1 and emp_id = @2; " +
                "delete from mst_employee_qualification where enterprise_id = @0 and company_id = @1 and emp_id = @2; " +
                "delete from mst_employee_leave_applicable where enterprise_id = @0 and company_id = @1 and emp_id = @2; " +
                "delete from mst_employee_salary where enterprise_id = @0 and company_id = @1 and emp_id = @2; " +
                "delete from mst_employee_posting where enterprise_id = @0 and company_id = @1 and emp_id = @2; " +
                "delete from mst_language_description where company_id = @1 and master_id = @2; " +
                "delete from mst_employee where enterprise_id = @0 and company_id = @1 and id = @2"));
            // Merges employee @2 into @3. Postings that report to @2 and transactions that name it
            // as sl_id or contra_sl_id move to @3 across the whole enterprise, with no company
            // filter. Then @2's own rows go as in Delete_EmployeeMaster. These are the references
            // IsEmployeeExistInTransaction counts, so once the merge has run @2 no longer shows
            // any. The updates run before the deletes, so postings of others that reported to @2
            // are kept and repointed, not lost.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_EmployeeMaster, new Query(
                "update mst_employee_posting set reporting_to_id = @3 where enterprise_id = @0 and reporting_to_id = @2; " +
                "update et_transaction_master set sl_id = @3 where enterprise_id = @0 and sl_id = @2; " +
                "update et_transaction_master set contra_sl_id = @3 where enterprise_id = @0 and contra_sl_id = @2; " +
                "delete from mst_employee_experience where company_id = @1 and emp_id = @2; delete from mst_employee_qualification where company_id = @1 and emp_id = @2; " +
                "delete from mst_employee_leave_applicable where company_id = @1 and emp_id = @2; delete from mst_employee_salary where company_id = @1 and emp_id = @2; " +
                "delete from mst_employee_posting where company_id = @1 and emp_id = @2; delete from mst_language_description where company_id = @1 and master_id = @2; " +
                "delete from mst_employee where enterprise_id = @0 and company_id = @1 and id = @2"));
            #endregion

            #region Rules
            // A rule holds four bands, each an upper limit (upto_n) and its points (points_n),
            // written with the monthly allowance and day-deduction points in one upsert keyed on
            // id = @0.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_EmployeeLateEarlyRule, new Query(UpsertText("mst_employee_late_early_rule", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, code, code_no, master_type, inactive, predefined, monthly_allowed_points, points_for_one_day_deduction, " +
                "upto_1, points_1, upto_2, points_2, upto_3, points_3, upto_4, points_4", "enterprise_id", "company_id")));
            #endregion
        }
    }
}
