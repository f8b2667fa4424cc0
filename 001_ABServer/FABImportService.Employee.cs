/*
 * Reads spreadsheet rows sent as JSON and saves each as an employee master or a leave application
 * through the FABHRPayroll save methods. Both routines follow one path: deserialize the rows, stop
 * with a single row-0 failure if they cannot be read, then build one object per row by turning
 * text dates into the application's date string and names or codes into ids with GetID. After each
 * save the caller's success_count goes up, or a failure is added to dtFailed with the 1-based row
 * number and the save message. One bad row never stops the rows after it.
 */
using System;
using System.Collections.Generic;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABImportService
    {
        /// <summary>
        /// Employees from import rows (AbIEmployeeMasterImport, the columns GetCalveRiaColumn offers
        /// for EMPLOYEE_MASTER): each row is saved as an employee master with its posting from
        /// effective_from and its salary structure (an employee of the same name or code is updated).
        /// Masters are named: location, department, designation, category, shift, late/early rules,
        /// skill set, bank, billing item, states and cities.
        /// </summary>
        private static void Import_EmployeeMaster(APIExtendedData apiData, string json_data, string date_format, System.Data.DataTable dtFailed, ref int success_count)
        {
            List<AbIEmployeeMasterImport> rows = ABConvert.JsonToClass(typeof(List<AbIEmployeeMasterImport>), json_data) as List<AbIEmployeeMasterImport>;
            // A null list, which the as cast gives when the JSON does not become a list of import
            // rows, ends the import here with one failure at row 0 and no rows saved.
            if (rows == null)
            {
                AbGeneralFunction.AddInFail(dtFailed, 0, "", "Invalid excel format");
                return;
            }
            // A blank cell becomes an empty string with no parse; any other cell is parsed with
            // the caller's date_format and written back in ABConvert's date-time form, so every
            // stored date has one form whatever the sheet used.
            Func<string, string> date = v => string.IsNullOrWhiteSpace(v) ? "" : ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(v, date_format));
            // A blank name gives an empty id with no lookup; any other name is resolved by GetID
            // within the given master list.
            Func<AbMasterListType, string, string> id = (list, name) => string.IsNullOrWhiteSpace(name) ? "" : GetID(apiData, list, name);
            // A row names no leaves: a new employee gets each leave of the company, as the employee master offers them.
            string leave_error;
            // Read once before the loop because every new employee gets the same list; when the
            // data set is empty, new employees get no leaves.
            System.Data.DataSet leaves = FABDataService.GetMiscParam(apiData, "select id from mst_employee_leave where company_id = @1 and ifnull(inactive, 0) = 0", DatabaseType.Online, out leave_error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id));
            // The index is zero-based, so failures record i + 1 and the first data row is row 1,
            // leaving row 0 for a format failure.
            for (int i = 0; i < rows.Count; i++)
            {
                AbIEmployeeMasterImport row = rows[i];
                if (string.IsNullOrWhiteSpace(row.name))
                {
                    AbGeneralFunction.AddInFail(dtFailed, i + 1, "", "Name cannot be left blank");
                    continue;
                }
                // The lookup takes the name and also the code as text. A valid GUID here decides
                // three things: the employee keeps that id, gets no default leaves, and is saved
                // as an update rather than an insert.
                string existing = GetID(apiData, AbMasterListType.Employee, row.name, "", false, "", null, AbMenuMaster.EmployeeMaster, ABConvert.ToString(row.code));
                AbIEmployeeMaster e = new AbIEmployeeMaster();
                e.id = AbValidateData.IsValidGUID(existing) ? existing : Guid.NewGuid().ToString();
                // Default leaves go only to new employees, each marked applicable.
                if (!AbValidateData.IsValidGUID(existing) && !ABConvert.IsEmptyDataSet(leaves))
                {
                    foreach (System.Data.DataRow leave in leaves.Tables[0].Rows) e.leaves.Add(new AbIEmployeeLeave { leave_id = ABConvert.ToString(leave["id"]), applicable = true });
                }
                // Only the name is trimmed; the other text fields are stored as the sheet gives
                // them.
                e.name = row.name.Trim();
                e.code_config.code = ABConvert.ToString(row.code);
                e.card_no = row.card_no;
                e.father_name = row.father_name;
                e.mother_name = row.mother_name;
                e.spouse_name = row.spouse_name;
                e.marital_status = ABConvert.ToInt32(row.marital_status);
                e.sex = ABConvert.ToInt32(row.sex);
                e.blood_group = ABConvert.ToInt32(row.blood_group);
                e.city_type = ABConvert.ToInt32(row.city_type);
                e.salary_wages = ABConvert.ToInt32(row.salary_wages);
                e.dob = date(row.dob);
                e.anniversary = date(row.anniversary);
                e.religion = row.religion;
                e.nationality = row.nationality;
                // States are resolved first because each city lookup takes the state id, so a city
                // name is looked up within its own state.
                string cur_state = id(AbMasterListType.State, row.current_state), per_state = id(AbMasterListType.State, row.permanent_state);
                // ImportAddress is given empty state and city, which the next lines fill from the
                // lookups.
                e.temp_address = ImportAddress(apiData, row.current_address, row.current_country, "", "", row.current_pin, row.current_phone, row.current_email);
                e.temp_address.state = cur_state;
                e.temp_address.city = string.IsNullOrWhiteSpace(row.current_city) ? "" : GetID(apiData, AbMasterListType.City, row.current_city, cur_state);
                e.temp_address.latitude = row.current_latitude;
                e.temp_address.longitude = row.current_longitude;
                e.permanent_address = ImportAddress(apiData, row.permanent_address, row.permanent_country, "", "", row.permanent_pin, row.permanent_phone, row.permanent_email);
                e.permanent_address.state = per_state;
                e.permanent_address.city = string.IsNullOrWhiteSpace(row.permanent_city) ? "" : GetID(apiData, AbMasterListType.City, row.permanent_city, per_state);
                e.permanent_address.latitude = row.permanent_latitude;
                e.permanent_address.longitude = row.permanent_longitude;
                e.emergency_contact_name = row.emergency_contact_name;
                e.relation = row.relation;
                e.cell_no = row.cell_no;
                e.phone_no = row.phone_no;
                e.emailid = row.email;
                e.joining_date = date(row.joining_date);
                e.confirmation_date = date(row.confirmation_date);
                e.left_date = date(row.left_date);
                e.probation_months = ABConvert.ToInt32(row.probation_months);
                e.notice_days = ABConvert.ToInt32(row.notice_days);
                e.sourcing = row.sourcing;
                e.skill_set.id = id(AbMasterListType.SkillSet, row.skill_set);
                e.billing_item.id = id(AbMasterListType.Item, row.billing_item);
                e.pan_no = row.pan_no;
                e.uan_no = row.uan_no;
                e.voter_card_no = row.voter_card_no;
                e.civil_id_no = row.civil_id_no;
                e.aadhar_card_no = row.aadhar_card_no;
                e.passport_no = row.passport_no;
                e.dl_no = row.dl_no;
                e.visa_valid_upto = date(row.visa_valid_upto);
                e.passport_valid_upto = date(row.passport_valid_upto);
                e.dl_valid_upto = date(row.dl_valid_upto);
                e.esi_no = row.esi_no;
                e.esi_start_date = date(row.esi_start_date);
                e.pf_no = row.pf_no;
                e.pf_start_date = date(row.pf_start_date);
                e.bank.id = id(AbMasterListType.LedgerBank, row.bank);
                e.bank_banrch = row.bank_banrch;
                e.bank_ac_no = row.bank_ac_no;
                e.swift_code = row.swift_code;
                e.ac_holder_name = row.ac_holder_name;
                e.allow_mobile_access = ABConvert.ToBoolean(row.allow_mobile_access);
                e.mobile_access_password = row.mobile_access_password;
                e.prof_tax_applicable = ABConvert.ToBoolean(row.prof_tax_applicable);
                e.lwf_applicable = ABConvert.ToBoolean(row.lwf_applicable);
                e.overtime_applicable = ABConvert.ToBoolean(row.overtime_applicable);
                // The list always has five entries in udf1 to udf5 order, blanks included, so each
                // value keeps its position.
                e.udf_list = new List<string> { row.udf1, row.udf2, row.udf3, row.udf4, row.udf5 };

                // A blank effective_from falls back to joining_date, so an employee's first
                // posting starts on the day they joined.
                e.posting.effective_from = date(string.IsNullOrWhiteSpace(row.effective_from) ? row.joining_date : row.effective_from);
                e.posting.branch.id = id(AbMasterListType.Location, row.branch);
                // Department and designation call GetID directly, so a blank name still goes to
                // the lookup, unlike the fields that go through id.
                e.posting.department.id = GetID(apiData, AbMasterListType.EmployeeDepartment, row.department);
                e.posting.designation.id = GetID(apiData, AbMasterListType.EmployeeDesignation, row.designation);
                e.posting.category.id = id(AbMasterListType.EmployeeCategory, row.category);
                e.posting.shift.id = id(AbMasterListType.EmployeeShift, row.shift);
                e.posting.late_in_rule.id = id(AbMasterListType.EmployeeLateEarlyRule_All, row.late_in_rule);
                e.posting.early_out_rule.id = id(AbMasterListType.EmployeeLateEarlyRule_All, row.early_out_rule);

                AbIEmployeeSalary s = e.salary;
                // The salary starts on the posting's effective date.
                s.effective_from = e.posting.effective_from;
                s.ctc = ABConvert.ToDouble(row.sal_ctc);
                s.in_hand = ABConvert.ToDouble(row.sal_in_hand);
                s.esi_employee = ABConvert.ToDouble(row.sal_esi_employee);
                s.esi_employer = ABConvert.ToDouble(row.sal_esi_employer);
                s.pf_employee = ABConvert.ToDouble(row.sal_pf_employee);
                s.pf_employer = ABConvert.ToDouble(row.sal_pf_employer);
                s.vpf = ABConvert.ToDouble(row.sal_vpf);
                s.lwf_employee = ABConvert.ToDouble(row.sal_lwf_employee);
                s.lwf_employer = ABConvert.ToDouble(row.sal_lwf_employer);
                s.professional_tax = ABConvert.ToDouble(row.sal_professional_tax);
                s.tds = ABConvert.ToDouble(row.sal_tds);
                s.misc1 = ABConvert.ToDouble(row.sal_misc1);
                s.misc2 = ABConvert.ToDouble(row.sal_misc2);
                s.misc3 = ABConvert.ToDouble(row.sal_misc3);
                s.misc4 = ABConvert.ToDouble(row.sal_misc4);
                s.misc5 = ABConvert.ToDouble(row.sal_misc5);
                s.misc6 = ABConvert.ToDouble(row.sal_misc6);
                s.misc7 = ABConvert.ToDouble(row.sal_misc7);
                s.misc8 = ABConvert.ToDouble(row.sal_misc8);
                s.misc9 = ABConvert.ToDouble(row.sal_misc9);
                s.misc10 = ABConvert.ToDouble(row.sal_misc10);

                // The second argument is true only when no existing employee was found, which
                // makes this save an insert.
                ABServiceRetObject ret = FABHRPayroll.SaveUpdate_EmployeeMaster(apiData, !AbValidateData.IsValidGUID(existing), e);
                if (ret.ReturnCode == APIReturnCode.Success) success_count++;
                else AbGeneralFunction.AddInFail(dtFailed, i + 1, row.name, ret.Message);
            }
        }

        /// <summary>
        /// Leave applications from import rows (AbILeaveApplicationImport, one leave code and period a
        /// row): the employee and the leave by name or code; the days are the period's, halved for a
        /// half day (leave_in: FullDay, FirstHalf, SecondHalf or their numbers). Each row is saved by
        /// FABHRPayroll.SaveUpdate_LeaveApplication, which checks the balance and overlapping leave.
        /// </summary>
        private static void Import_LeaveApplication(APIExtendedData apiData, AbMenuMaster vtype, string json_data, string date_format, System.Data.DataTable dtFailed, ref int success_count)
        {
            // Deserialized and checked the same way as the employee import.
            List<AbILeaveApplicationImport> rows = ABConvert.JsonToClass(typeof(List<AbILeaveApplicationImport>), json_data) as List<AbILeaveApplicationImport>;
            if (rows == null)
            {
                AbGeneralFunction.AddInFail(dtFailed, 0, "", "Invalid excel format");
                return;
            }
            Func<string, string> date = v => string.IsNullOrWhiteSpace(v) ? "" : ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(v, date_format));
            for (int i = 0; i < rows.Count; i++)
            {
                AbILeaveApplicationImport row = rows[i];
                // Every row gets a fresh id and is saved as new, so this import only adds
                // applications and never updates one.
                AbLeaveApplication a = new AbLeaveApplication();
                a.id = Guid.NewGuid().ToString();
                a.vdate = date(row.vdate);
                a.resume_date = date(row.resume_date);
                a.narration = ABConvert.ToString(row.narration);
                a.remark_to_finance = ABConvert.ToString(row.remark_to_finance);
                a.voucher_number.prefix = ABConvert.ToString(row.prefix);
                a.voucher_number.num = ABConvert.ToInt32(row.num);
                a.voucher_number.suffix = ABConvert.ToString(row.suffix);
                a.voucher_number.vno = ABConvert.ToString(row.vno);
                // The employee cell is passed as both name and code, so the sheet may hold either.
                a.employee.id = GetID(apiData, AbMasterListType.Employee, row.employee, "", false, "", null, AbMenuMaster.EmployeeMaster, row.employee);
                a.detail = new AbLeaveApplicationDetail();
                a.detail.id = Guid.NewGuid().ToString();
                // The leave code cell is likewise matched as name or code.
                a.detail.leave_code.id = GetID(apiData, AbMasterListType.LeaveMaster, row.leave_code, "", false, "", null, AbMenuMaster.None, row.leave_code);
                LeaveIn leave_in;
                // Spaces are removed and the match ignores case, so "first half" matches
                // FirstHalf; Enum.TryParse also takes a number, and a value it cannot parse
                // becomes 0.
                a.detail.leave_in = Enum.TryParse(ABConvert.ToString(row.leave_in).Replace(" ", ""), true, out leave_in) ? (int)leave_in : 0;
                a.detail.from_date = date(row.from_date);
                // A blank to_date makes the leave a single day on from_date.
                a.detail.to_date = date(string.IsNullOrWhiteSpace(row.to_date) ? row.from_date : row.to_date);
                // The count includes both ends: from the 10th to the 12th of a month gives 2 + 1 =
                // 3 days.
                double days = (ABConvert.ToDateTimeFromString(a.detail.to_date) - ABConvert.ToDateTimeFromString(a.detail.from_date)).TotalDays + 1;
                // Any leave_in other than FullDay halves the count: a three-day FirstHalf row
                // gives 1.5 days, and a single day gives 0.5.
                a.detail.days = a.detail.leave_in == (int)LeaveIn.FullDay ? days : days / 2;
                a.detail.rate = ABConvert.ToDouble(row.rate);
                a.detail.amount = ABConvert.ToDouble(row.amount);
                a.detail.reason = ABConvert.ToString(row.reason);
                // True marks the application as new, matching the fresh id above.
                ABServiceRetObject ret = FABHRPayroll.SaveUpdate_LeaveApplication(apiData, vtype, true, a);
                // A failure is reported with the employee cell as written, since the resolved id
                // may be empty.
                if (ret.ReturnCode == APIReturnCode.Success) success_count++;
                else AbGeneralFunction.AddInFail(dtFailed, i + 1, row.employee, ret.Message);
            }
        }
    }
}
