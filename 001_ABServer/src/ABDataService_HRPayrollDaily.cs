/*
 * Serves attendance, expense claim and leave lookups for HR payroll. Most calls follow one path:
 * resolve the caller's extended data, check the menu permission where one applies, build
 * parameters for DataAccess named queries or raw SQL for FABDataService.GetMisc, then read with
 * GetData or write every queued change in one SetData call. Raw SQL is kept in two dialect forms,
 * and text spliced into it passes through SqlTextValue first. Reads come back as a JSON data table
 * on ABServiceRetObject. Where a method has a try block, exceptions are logged and returned as
 * InError with the method name.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.ServiceModel;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Prepares a value for splicing between single quotes in raw SQL: each ' becomes '', and
        /// when escape_backslash is true each backslash is doubled as well. For example, O'Neil\A
        /// becomes O''Neil\\A with escaping and O''Neil\A without. Callers pass true for the query
        /// form written with limit and false for the other form.
        /// </summary>
        private static string SqlTextValue(object value, bool escape_backslash)
        {
            string text = ABConvert.ToString(value).Replace("'", "''");
            return escape_backslash ? text.Replace("\\", "\\\\") : text;
        }

        /// <summary>
        /// Deletes the daily attendance of each listed employee and date, together with the leave
        /// accrued automatically from that attendance. Both deletes for every entry are queued and
        /// written in one SetData call after the Delete permission check, so nothing is written
        /// when the check fails. A null list throws inside the try and comes back as an InError
        /// result.
        /// </summary>
        public ABServiceRetObject Delete_DailyAttedence(List<AbDailyAttendence> lst_attendence)
        {
            ABServiceRetObject ServRetObj = new ABServiceRetObject(APIReturnCode.InError, "Error");
            try
            {
                APIExtendedData ExtData = APIExtendedData.GetExtendedData(ServRetObj);
                if (ExtData == null)
                    return ServRetObj;
                ServRetObj = FABConfigurationService.CheckForUserPermission(ExtData, AbMenuMaster.DailyAttendence, AbDocumentRightBasedAction.Delete);
                if (ServRetObj.ReturnCode != APIReturnCode.OK)
                    return ServRetObj;

                List<SetDataInfo> ListSetData = new List<SetDataInfo>();
                foreach (var i in lst_attendence)
                {
                    DateTime dt = i.for_date.ToDateTimeFromString();
                    // Drops the time of day so the date parameter carries midnight of that day;
                    // the accrual delete below receives the same date split into year, month and
                    // day.
                    dt = new DateTime(dt.Year, dt.Month, dt.Day);

                    ListSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtDailyAttendence,
                        new QueryParamML(ParamTypeML.Guid, ExtData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, ExtData.company_id),
                        new QueryParamML(ParamTypeML.Guid, i.employee_id),
                        new QueryParamML(ParamTypeML.Date, dt)));

                    ListSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteAutoAccrualLeave_OnAttendance,
                        new QueryParamML(ParamTypeML.Guid, ExtData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, ExtData.company_id),
                        new QueryParamML(ParamTypeML.Guid, i.employee_id),
                        new QueryParamML(ParamTypeML.Int, dt.Year),
                        new QueryParamML(ParamTypeML.Int, dt.Month),
                        new QueryParamML(ParamTypeML.Int, dt.Day)));
                }
                return DataAccess.SetData(ExtData, ListSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.InError, "API: Delete_DailyAttedence" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists the day's attendance for the filtered employees and labels each row with a day
        /// type. The filter's salary_wages is overwritten with Both before the criteria text is
        /// built, so any value the caller set is ignored. The criteria text is substituted into the
        /// query and is also echoed in the NoRecordFound message.
        /// </summary>
        public ABServiceRetObject Display_DailyAttedence(ABHRPayFilter filter)
        {
            ABServiceRetObject ServRetObj = new ABServiceRetObject(APIReturnCode.InError, "Error");
            try
            {
                APIExtendedData ExtData = APIExtendedData.GetExtendedData(ServRetObj);
                if (ExtData == null)
                    return ServRetObj;
                ServRetObj = FABConfigurationService.CheckForUserPermission(ExtData, AbMenuMaster.DailyAttendence, AbDocumentRightBasedAction.Display);
                if (ServRetObj.ReturnCode != APIReturnCode.OK)
                    return ServRetObj;

                string ErrorString = string.Empty;
                filter.salary_wages = ABSalaryWages.Both;
                string crit = FABHRPayroll.GetHRPayFilterCrit(ExtData, filter);
                DataSet ds = DataAccess.GetData(ExtData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_DailyAttendence, out ErrorString,
                                       new QueryParamML(ParamTypeML.Guid, ExtData.enterprise_id),
                                       new QueryParamML(ParamTypeML.Guid, ExtData.company_id),
                                       new QueryParamML(ParamTypeML.Date, filter.for_date),
                                       new QueryParamML(ParamTypeML.ReplaceInQuery, crit));

                if (!string.IsNullOrWhiteSpace(ErrorString))
                    return new ABServiceRetObject(APIReturnCode.InError, ErrorString);

                if (ds.IsEmptyDataSet())
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found with Criteria " + crit);

                DateTime dt = filter.for_date.ToDateTimeFromString();
                Boolean is_weekly_off = false;
                // The date counts as a weekly off for everyone when its .NET DayOfWeek number plus
                // one equals either configured weekly off. Sunday (0) therefore matches a setup
                // value of 1, and Saturday (6) a value of 7. The GetHashCode calls compare the
                // enums by their numbers.
                if (ServerStatic.GetHRPayrollOthersSetup(ExtData).first_weekly_off.GetHashCode() == (dt.DayOfWeek.GetHashCode() + 1) ||
                    ServerStatic.GetHRPayrollOthersSetup(ExtData).second_weekly_off.GetHashCode() == (dt.DayOfWeek.GetHashCode() + 1))
                    is_weekly_off = true;

                foreach (DataRow d in ds.Tables[0].Rows)
                {
                    // Labels follow a fixed precedence: a weekly off date or a roster holiday wins
                    // over a holiday, which wins over leave, and only rows with none of these are
                    // Normal. A row with both holiday and onleave above zero is therefore shown as
                    // Holiday.
                    if (is_weekly_off || d["roster_holiday"].ToInt32() > 0)
                        d["day_type"] = "Weekly Off";
                    else if (d["holiday"].ToInt32() > 0)
                        d["day_type"] = "Holiday";
                    else if (d["onleave"].ToInt32() > 0)
                        d["day_type"] = "On Leave";
                    else
                        d["day_type"] = "Normal";
                }

                ServRetObj.JsonDataTable = ds.Tables[0].DataTableToJSon();
                return ServRetObj.ReturnOK();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.InError, "API: Display_DailyAttedence" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds or shows the monthly attendance sheet for a payroll period. Input is checked
        /// before any data access: a null filter, a year of 2015 or earlier, or a month outside 1
        /// to 12 returns InvalidInput. With is_process set and daily attendance configured,
        /// FABHRPayroll.ProcessMonthlyAttendance runs on the fetched rows and the same query is run
        /// again. The rows are then filled with holiday, paid-day and status columns.
        /// </summary>
        public ABServiceRetObject Display_MonthlyAttendanceProcess(ABHRPayFilter filter)
        {
            if (filter == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Data: filter");
            if (filter.year <= 2015)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Data: filter.year");
            if (filter.month < 1 || filter.month > 12)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Data: filter.month");
            ABServiceRetObject ServRetObj = new ABServiceRetObject(APIReturnCode.InError, "Error");
            try
            {
                APIExtendedData ExtData = APIExtendedData.GetExtendedData(ServRetObj);
                if (ExtData == null)
                    return ServRetObj;
                ServRetObj = FABConfigurationService.CheckForUserPermission(ExtData, AbMenuMaster.MonthlyAttendanceProcess, AbDocumentRightBasedAction.Display);
                if (ServRetObj.ReturnCode != APIReturnCode.OK)
                    return ServRetObj;

                string ErrorString = string.Empty;               
                string crit = FABHRPayroll.GetHRPayFilterCrit(ExtData, filter);
                ABPeriod payroll_period = FABHRPayroll.GetPayrollMonthPeriod(filter.month, filter.year,ExtData);

                AbIHRPayrollOthers Setup = ServerStatic.GetHRPayrollOthersSetup(ExtData);

                AbIHRPayrollOvertime OTSetup = ServerStatic.GetHRPayrollOvertimeSetup(ExtData);

                // Counts the dates in the calendar month of filter.year and filter.month, not in
                // payroll_period, that fall on a configured weekly off, using the same plus-one
                // mapping as the daily display. For a 30-day month starting on a Monday with only
                // Sunday set, the Sundays fall on the 7th, 14th, 21st and 28th, giving 4. When
                // both settings name the same day, each such date is counted twice. The count goes
                // to the query as its own parameter.
                int days_of_month = 0;
                {
                    int days = DateTime.DaysInMonth(filter.year, filter.month);
                    for (int i = 1; i <= days; i++)
                    {
                        DateTime checkdate = new DateTime(filter.year, filter.month, i);
                        if (Setup.first_weekly_off != ABDayOfWeek.None)
                        {
                            if (checkdate.DayOfWeek.GetHashCode() == Setup.first_weekly_off.GetHashCode() - 1)
                                days_of_month++;
                        }
                        if (Setup.second_weekly_off != ABDayOfWeek.None)
                        {
                            if (checkdate.DayOfWeek.GetHashCode() == Setup.second_weekly_off.GetHashCode() - 1)
                                days_of_month++;
                        }
                    }
                }
                
                // Every query chosen below, including the re-read after processing, receives this
                // same array, and the order here is the order they receive.
                QueryParamML[] QParam = new QueryParamML[]
                            {
                            new QueryParamML(ParamTypeML.Guid, ExtData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, ExtData.company_id),
                            new QueryParamML(ParamTypeML.Date, payroll_period.FromDate),
                            new QueryParamML(ParamTypeML.Date, payroll_period.ToDate),
                            new QueryParamML(ParamTypeML.ReplaceInQuery, crit),
                            new QueryParamML(ParamTypeML.Int,(int)Setup.first_weekly_off),
                            new QueryParamML(ParamTypeML.Int, (int)Setup.second_weekly_off),
                            new QueryParamML(ParamTypeML.Int,days_of_month),
                            new QueryParamML(ParamTypeML.Int, filter.year),
                            new QueryParamML(ParamTypeML.Int, filter.month)
                            };
                DataSet ds = null;
                // Processing reads input shaped by the attendance mode: Daily and
                // DailyOuttimeNotRequired read the daily input query, and every other mode reads
                // the monthly one. Without is_process only the display query runs.
                if (filter.is_process)
                {
                    if (Setup.attendance == ABAttendance.Daily || Setup.attendance == ABAttendance.DailyOuttimeNotRequired)
                    {
                        ds = DataAccess.GetData(ExtData, DatabaseType.Online, DataAccess.GetQuerySubType.MonthlyAttendanceProcess_InputDaily, out ErrorString, QParam);
                    }
                    else
                    {
                        ds = DataAccess.GetData(ExtData, DatabaseType.Online, DataAccess.GetQuerySubType.MonthlyAttendanceProcess_InputMonthly, out ErrorString, QParam);
                    }
                }
                else
                {
                    ds = DataAccess.GetData(ExtData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_MonthlyAttendanceDisplay, out ErrorString, QParam);
                }

                if (!string.IsNullOrWhiteSpace(ErrorString))
                    return new ABServiceRetObject(APIReturnCode.InError, ErrorString);

                if (ds.IsEmptyDataSet())
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");


                // Handed only to ProcessMonthlyAttendance. In the monthly-input mode and in
                // display nothing is added to it, so the unpaid_leave_reason column stays empty.
                Dictionary<string, string> dic_unpaid_leave_reason = new Dictionary<string, string>();
                if (filter.is_process)
                {
                    if (Setup.attendance == ABAttendance.Daily || Setup.attendance == ABAttendance.DailyOuttimeNotRequired)
                    {
                        FABHRPayroll.ProcessMonthlyAttendance(ExtData, ds, filter, dic_unpaid_leave_reason);
                        // Re-runs the daily input query with the same parameters so the rows
                        // filled below reflect what processing wrote.
                        ds = DataAccess.GetData(ExtData, DatabaseType.Online, DataAccess.GetQuerySubType.MonthlyAttendanceProcess_InputDaily, out ErrorString, QParam);
                    }
                }

                // DataTable.Columns.Add throws if a column of that name already exists, so the
                // queries' tables must not already hold these two columns.
                ds.Tables[0].Columns.Add("unpaid_leave_reason");
                ds.Tables[0].Columns.Add("status");
                foreach (DataRow d in ds.Tables[0].Rows)
                {                    
                    string emp_id = d["employee_id"].ToString();
                    if (dic_unpaid_leave_reason.ContainsKey(emp_id))
                        d["unpaid_leave_reason"] = dic_unpaid_leave_reason[emp_id];

                    int salary_wages = d["salary_wages"].ToInt32();

                    // The holiday count adds calendar and roster holidays. For rows whose
                    // salary_wages is 1 it is forced to 0, so month_days and working_days come out
                    // equal for them.
                    double holidays = d["holidays"].ToDouble() + d["roster_holidays"].ToDouble();
                    if (salary_wages == 1)
                        holidays = 0;
                    d["holidays"] = holidays;
                    
                    // setup_days is what paid_days starts from when processing. For a 31-day
                    // period with 5 holidays: LeaveMonth gives 31; EmployeeSetup with no_of_days
                    // 26 gives 26; EmployeeSetup with no_of_days 0, or any other setting, gives 31
                    // - 5 = 26.
                    double setup_days = 0;
                    if (Setup.leave_deduction_based_on == ABLeaveDeductionBasedOn.LeaveMonth)
                    {
                        setup_days = payroll_period.Days;
                    }                    
                    else if (Setup.leave_deduction_based_on == ABLeaveDeductionBasedOn.EmployeeSetup && Setup.no_of_days != 0)
                    {
                        setup_days = Setup.no_of_days;
                    }
                    else
                    {
                        setup_days = payroll_period.Days - holidays;
                    }
                    d["month_days"] = payroll_period.Days;
                    d["setup_days"] = setup_days;
                    d["working_days"] = payroll_period.Days - holidays;

                    // Counts the days outside employment in the period. Joining inside the period
                    // adds the days before joining, and leaving inside it adds the days after
                    // leaving. For a period from the 1st to the 30th, joining on the 11th adds 10
                    // and leaving on the 25th adds 5, giving 15. A date outside the period adds
                    // nothing.
                    int left_join_days = 0;
                    DateTime joining_date = d["joining_date"].ToDateTime();
                    DateTime left_date = d["left_date"].ToDateTime();
                    if (payroll_period.FromDate <= joining_date && joining_date <= payroll_period.ToDate)
                    {
                        left_join_days = left_join_days + ((joining_date.Date - payroll_period.FromDate.Date).Days);
                    }
                    if (payroll_period.FromDate <= left_date && left_date <= payroll_period.ToDate)                               
                    {
                        left_join_days = left_join_days + ((payroll_period.ToDate.Date - left_date.Date).Days);
                    }

                    // if it is attendence process, then only paid_days changed
                    if (filter.is_process)
                    {
                        // Continuing the examples, setup_days 26 with 2 days of leave without pay
                        // and 15 days outside employment gives 26 - 2 - 15 = 9 paid days. The
                        // result is not floored at zero.
                        d["paid_days"] = setup_days - d["leave_without_pay"].ToDouble() - left_join_days;
                    }
                    else
                    {
                        d["paid_days"] = d["paid_days"].ToDouble();
                    }

                    // A processed salary outranks processed attendance; a row with neither is
                    // Pending.
                    if (d["is_salary_processed"].ToInt32() > 0)
                        d["status"] = "Salary Processed";
                    else if (d["is_attendance_processed"].ToInt32() > 0)
                        d["status"] = "Attendance Processed";
                    else
                        d["status"] = "Pending";

                    // Overtime is rounded with the overtime setup's roundoff before it is copied,
                    // so sys_ot_hours receives the rounded figure.
                    d["ot_hours"] = ABConvertBusiness.ToRoundOff(d["ot_hours"].ToDouble(), OTSetup.roundoff);
                    if (filter.is_process)
                    {
                        // Processing also stores the computed leave without pay and overtime in
                        // the sys_ columns. On display those columns keep whatever the query
                        // returned.
                        d["sys_leave_without_pay"] = d["leave_without_pay"];
                        d["sys_ot_hours"] = d["ot_hours"];
                    }
                }
                
                ServRetObj.JsonDataTable = ds.Tables[0].DataTableToJSon();
                return ServRetObj.ReturnOK();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.InError, "API: Display_MonthlyAttendanceProcess" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject SaveUpdate_DailyAttendence(bool is_new_mode, List<AbDailyAttendence> lst_attendence)
        {            
            return FABHRPayroll.SaveUpdate_DailyAttendence(is_new_mode, lst_attendence);
        }
        /// <summary>
        /// Imports attendance punches keyed by employee code or card number. Each entry is looked
        /// up: known ones become present AbDailyAttendence rows carrying the employee's shift
        /// times, and unknown ones are recorded in ErrorTable by their 1-based input position. All
        /// known rows are then saved in one new-mode call. This method has no try block, so
        /// exceptions reach the caller instead of becoming an InError result.
        /// </summary>
        public ABServiceRetObject SaveUpdate_DailyAttendenceIntegration(List<AbDailyAttendenceIntegration> lst_attendence)
        {
            string Error = "";
            if (lst_attendence == null || lst_attendence.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lst_attendence");
            ABServiceRetObject ServRetObj = new ABServiceRetObject(APIReturnCode.InError, "Error");
            APIExtendedData ExtData = APIExtendedData.GetExtendedData(ServRetObj);
            if (ExtData == null)
                return ServRetObj;

            List<AbDailyAttendence> ListDailyAttendence = new List<AbDailyAttendence>();
            DataTable ErrorTable = new DataTable();
            int index = 1;
            foreach (var i in lst_attendence)
            {
                DataSet ds = null;
                // The lookup SQL depends on the data mode. The MDB form reads shift times from
                // mst_employee_posting_view. The other form joins the employee's posting with the
                // latest effective_from and that posting's shift. Either form matches the value
                // against both emp.code and emp.card_no, and only the first row returned is used.
                if (offlineparameters.isMDBDataModeforService())
                {
                    string employee_code = SqlTextValue(i.employee_code, false);
                    ds = FABDataService.GetMisc(ExtData, "select emp.id, posting.shift_in_time, posting.shift_out_time " +
                    "from mst_employee emp " +
                    "left outer join mst_employee_posting_view posting on posting.emp_id = Emp.id " +
                    "where emp.code = '" + employee_code + "' or emp.card_no = '" + employee_code + "'", DatabaseType.Online, out Error);
                }
                else
                {
                    string employee_code = SqlTextValue(i.employee_code, true);
                    ds = FABDataService.GetMisc(ExtData, "select emp.id, mst_employee_shift.in_time as shift_in_time, mst_employee_shift.out_time as shift_out_time " +
                    "from mst_employee emp " +
                    "left outer join mst_employee_posting posting ON posting.ID = (Select id From mst_employee_posting Where emp_id = emp.ID Order By effective_from Desc limit 1) " +
                    "left outer join mst_employee_shift on mst_employee_shift.id = posting.shift_id " +
                    "where emp.code = '" + employee_code + "' or emp.card_no = '" + employee_code + "'", DatabaseType.Online, out Error);
                }

                // A lookup error stops the import at once, so rows already resolved for earlier
                // entries are not saved.
                if (!string.IsNullOrWhiteSpace(Error))
                    return new ABServiceRetObject(APIReturnCode.InError, Error);
                // index advances for every entry, found or not, so the number stored in ErrorTable
                // is the entry's position in lst_attendence. With entries 1 and 3 unknown,
                // ErrorTable holds 1 and 3.
                if (ds.IsNotValidDataSet())
                {
                    ErrorTable.AddInFail(index, "", "Invalid Code");
                    index++;
                }
                else
                {
                    DataRow emp = ds.Tables[0].Rows[0];
                    AbDailyAttendence dailyAttden = new AbDailyAttendence();
                    dailyAttden.employee_id = emp["id"].ToString();
                    dailyAttden.for_date = i.for_date;
                    dailyAttden.in_time = i.in_time;
                    dailyAttden.out_time = i.out_time;
                    // present is set true for every imported entry, whatever its in and out times.
                    dailyAttden.present = true;
                    dailyAttden.shift_in_time = FABImportService.GetTime(dailyAttden.for_date, emp["shift_in_time"].ToString());
                    dailyAttden.shift_out_time = FABImportService.GetTime(dailyAttden.for_date, emp["shift_out_time"].ToString());
                    ListDailyAttendence.Add(dailyAttden);
                    index++;
                }
            }
            // The rows of known codes are saved; the rows of unknown codes are answered back.
            ABServiceRetObject SaveRetObj = FABHRPayroll.SaveUpdate_DailyAttendence(true, ListDailyAttendence);
            // Unknown codes turn an otherwise successful save into InvalidInput carrying
            // ErrorTable as JSON. When the save itself fails, its own result is returned and the
            // list of unknown codes is dropped.
            if (ErrorTable.Rows.Count > 0 && SaveRetObj.ReturnCode == APIReturnCode.OK)
            {
                SaveRetObj = new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Code");
                SaveRetObj.JsonDataTable = ErrorTable.DataTableToJSon();
            }
            return SaveRetObj;
        }
        /// <summary>
        /// Records a clock-in or clock-out for one employee and day. Null arguments other than
        /// system_id are rejected up front. in_out 0 inserts an in-time row. Any other value
        /// updates the out time and, when a posting row is found, also queues the leave accrual or
        /// off compensation for that day. Everything queued goes out in one SetData call.
        /// </summary>
        public ABServiceRetObject UpdateAttendenceTime(string emp_id, string for_date, string time, string longitude, string latitude, string location, int in_out, string system_id)
        {
            if (emp_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : emp_id");
            if (for_date == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : for_date");
            if (time == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : time");
            if (longitude == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : longitude");
            if (latitude == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : latitude");
            if (location == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : location");

            system_id = ABConvert.ToString(system_id);

            ABServiceRetObject ServRetObj = new ABServiceRetObject(APIReturnCode.InError, "Error");
            string Error = "";
            try
            {
                APIExtendedData ExtData = APIExtendedData.GetExtendedData(ServRetObj);
                if (ExtData == null)
                    return ServRetObj;

                List<SetDataInfo> ListSetData = new List<SetDataInfo>();


                DateTime d1 = for_date.ToDateTimeFromString();
                DateTime dtime = time.ToDateTimeFromString();
                // Keeps the clock time from time and the date from for_date. A time string
                // carrying 09:15:30 is therefore stored on the for_date day at 09:15:30, whatever
                // date it held.
                dtime = new DateTime(d1.Year, d1.Month, d1.Day, dtime.Hour, dtime.Minute, dtime.Second);

                //insert update data
                if (in_out == 0)
                {
                    // The in-time entry gets a fresh Guid and the current server time, ahead of
                    // the tenant and employee fields.
                    ListSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateAttendenceInTime,
                                             new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),                                             
                                             new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                             new QueryParamML(ParamTypeML.Guid, ExtData.enterprise_id),
                                             new QueryParamML(ParamTypeML.Guid, ExtData.company_id),
                                             new QueryParamML(ParamTypeML.Guid, emp_id),
                                             new QueryParamML(ParamTypeML.Date, for_date),
                                             new QueryParamML(ParamTypeML.DateTime, dtime),
                                             new QueryParamML(ParamTypeML.String, longitude),
                                             new QueryParamML(ParamTypeML.String, latitude),
                                             new QueryParamML(ParamTypeML.String, location.LeftString(100)),
                                             new QueryParamML(ParamTypeML.String,system_id,50)));
                }
                else
                {
                    ListSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateAttendenceOutTime,
                                             new QueryParamML(ParamTypeML.Guid, emp_id),
                                             new QueryParamML(ParamTypeML.Date, for_date),
                                             new QueryParamML(ParamTypeML.DateTime, dtime),
                                             new QueryParamML(ParamTypeML.String, longitude),
                                             new QueryParamML(ParamTypeML.String, latitude),
                                             new QueryParamML(ParamTypeML.String, location.LeftString(100)),
                                             new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                             new QueryParamML(ParamTypeML.String, system_id, 50)));

                    string emp_id_my = SqlTextValue(emp_id, true);
                    string emp_id_other = SqlTextValue(emp_id, false);
                    // Reads the shift times from the latest posting whose effective_from is not
                    // after for_date.ToDateTime_DayEnd(), plus the in_time already stored for that
                    // day. The two query texts carry the same logic in limit and top forms, each
                    // with the employee id escaped by SqlTextValue to match.
                    DataSet ds_attendence = FABDataService.GetMisc(ExtData, new Query("select s.in_time as shift_in_time, s.out_time as shift_out_time, " +
                        "(select in_time from tr_pay_attendence_daily " +
                        "where enterprise_id = '" + ExtData.enterprise_id + "' and company_id = '" + ExtData.company_id + "' " +
                        "and emp_id = '" + emp_id_my + "' and year(for_date) = " + d1.Year + " and month(for_date) = " + d1.Month + " and day(for_date) = " + d1.Day + " limit 1) as in_time " +
                        "from mst_employee_posting p " +
                        "left outer join mst_employee_shift s on s.id = p.shift_id " +
                        "where p.enterprise_id = '" + ExtData.enterprise_id + "' " +
                        "and p.company_id = '" + ExtData.company_id + "' " +
                        "and p.emp_id = '" + emp_id_my + "' and p.effective_from <= '" + for_date.ToDateTime_DayEnd() + "' order by p.effective_from desc " +
                        "limit 1 ",
                        " select top 1 s.in_time as shift_in_time, s.out_time as shift_out_time, " +
                        "(select top 1 in_time from tr_pay_attendence_daily " +
                        "where enterprise_id = '" + ExtData.enterprise_id + "' and company_id = '" + ExtData.company_id + "' " +
                        "and emp_id = '" + emp_id_other + "' and year(for_date) = " + d1.Year + " and month(for_date) = " + d1.Month + " and day(for_date) = " + d1.Day + " ) as in_time " +
                        "from mst_employee_posting p " +
                        "left outer join mst_employee_shift s on s.id = p.shift_id " +
                        "where p.enterprise_id = '" + ExtData.enterprise_id + "' " +
                        "and p.company_id = '" + ExtData.company_id + "' " +
                        "and p.emp_id = '" + emp_id_other + "' and p.effective_from <= '" + for_date.ToDateTime_DayEnd() + "' order by p.effective_from desc "),
                         DatabaseType.Online, out Error);

                    if (!string.IsNullOrWhiteSpace(Error))
                        return new ABServiceRetObject(APIReturnCode.InError, Error);
                    // Without a posting row, no accrual is queued and only the out-time update is
                    // written.
                    if (ds_attendence.IsNotValidDataSet() == false)
                    {
                        DataRow dr_att = ds_attendence.Tables[0].Rows[0];

                        DateTime sh_start_time = dr_att["shift_in_time"].ToDateTime();
                        // Shift start and end keep only their clock times and are moved onto the
                        // attendance date, like dtime above. The day's stored in_time is passed on
                        // as read, along with dtime.
                        sh_start_time = new DateTime(d1.Year, d1.Month, d1.Day, sh_start_time.Hour, sh_start_time.Minute, sh_start_time.Second);
                        DateTime sh_end_time = dr_att["shift_out_time"].ToDateTime();
                        sh_end_time = new DateTime(d1.Year, d1.Month, d1.Day, sh_end_time.Hour, sh_end_time.Minute, sh_end_time.Second);

                        DateTime total_hours_time = dr_att["in_time"].ToDateTime();

                        FABHRPayroll.AccruedLeave_OffCompensate_OnAttendance(ExtData, emp_id, "", d1, total_hours_time, dtime, sh_start_time, sh_end_time, ListSetData);
                    }
                }

                return DataAccess.SetData(ExtData, ListSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.InError, "API: UpdateAttendenceTime" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Lists expense claims split by approval. pending_clear 0 keeps claims with no detail line
        /// whose approved amount is above zero; any other value keeps claims with at least one such
        /// line. The criterion is written for both data modes, using val(approved_amount &amp; '')
        /// for MDB and ifnull(approved_amount,0) otherwise, and is substituted into the query text.
        /// </summary>
        public ABServiceRetObject GetExpenseClaim(int pending_clear)
        {
            ABServiceRetObject ServRetObj = new ABServiceRetObject(APIReturnCode.InError, "Error");
            string ErrorString = string.Empty;
            try
            {
                APIExtendedData ExtData = APIExtendedData.GetExtendedData(ServRetObj);
                if (ExtData == null)
                    return ServRetObj;

                string pc_crit = "";
                if (offlineparameters.isMDBDataModeforService())
                {
                    if(pending_clear == 0)
                        pc_crit = " and E.id not in (select distinct vid from tr_expense_claim_detail where val(approved_amount & '') > 0) ";
                    else
                        pc_crit = " and E.id in (select distinct vid from tr_expense_claim_detail where val(approved_amount & '') > 0) ";
                }
                else
                {
                    if (pending_clear == 0)
                        pc_crit = " and E.id not in (select distinct vid from tr_expense_claim_detail where ifnull(approved_amount,0) > 0) ";
                    else
                        pc_crit = " and E.id in (select distinct vid from tr_expense_claim_detail where ifnull(approved_amount,0) > 0) ";
                }

                DataSet ds = DataAccess.GetData(ExtData, DatabaseType.Online, DataAccess.GetQuerySubType.GetExpenseClaim, out ErrorString,
                                       new QueryParamML(ParamTypeML.Guid, ExtData.enterprise_id),
                                       new QueryParamML(ParamTypeML.Guid, ExtData.company_id),
                                       new QueryParamML(ParamTypeML.ReplaceInQuery, pc_crit));

                if (!string.IsNullOrWhiteSpace(ErrorString))
                    return new ABServiceRetObject(APIReturnCode.InError, ErrorString);
                // An empty result still returns OK, with the message Balance does not exist and no
                // JSON table, unlike the attendance reads, which answer NoRecordFound.
                if (ds.IsEmptyDataSet())
                {
                    ServRetObj.ReturnCode = APIReturnCode.OK;
                    ServRetObj.Message = "Balance does not exist";
                    return ServRetObj;
                }
                ServRetObj.JsonDataTable = ds.Tables[0].DataTableToJSon();
                return ServRetObj.ReturnOK();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.InError, "API: GetExpenseClaim" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Sets an employee's in or out time for a day on an administrator's behalf and logs the
        /// change. The employee's name and the previous time are read first, because the log needs
        /// them after the update has overwritten the stored value. An employee not found under the
        /// caller's company yields InError. The log is written only when SetData returns OK.
        /// </summary>
        public ABServiceRetObject UpdateAttendanceInfo(AbUpdateAttendanceInfo info)
        {
            ABServiceRetObject ServRetObj = new ABServiceRetObject(APIReturnCode.InError, "Error");
            try
            {
                APIExtendedData ExtData = APIExtendedData.GetExtendedData(ServRetObj);
                if (ExtData == null)
                    return ServRetObj;

                DateTime d1 = info.for_date.ToDateTimeFromString();

                string Error = "";
                // update_type InTime selects the in_time column; every other value selects
                // out_time, for both the lookup and the update query.
                string strtyp = (info.update_type == AbUpdateAttendanceType.InTime ? "in_time" : "out_time");
                string info_emp_id = SqlTextValue(info.emp_id, true);
                string info_emp_id_other = SqlTextValue(info.emp_id, false);
                DataSet ds = FABDataService.GetMisc(ExtData, new Query(
                                            "select emp.name, " +
                                            " (select " + strtyp + " from tr_pay_attendence_daily where enterprise_id = '" + ExtData.enterprise_id + "' and company_id = '" + ExtData.company_id + "' " +
                                            "and emp_id = '" + info_emp_id + "' and year(for_date) = " + d1.Year +
                                            " and month(for_date) = " + d1.Month +
                                            " and day(for_date) = " + d1.Day + " limit 1) as prev_time " +
                                            " from mst_employee emp " +
                                            " where emp.company_id = '" + ExtData.company_id + "' and emp.id = '" + info_emp_id + "' ",
                                            "select emp.name, " +
                                            " (select top 1 " + strtyp + " from tr_pay_attendence_daily where enterprise_id = '" + ExtData.enterprise_id + "' and company_id = '" + ExtData.company_id + "' " +
                                            "and emp_id = '" + info_emp_id_other + "' and year(for_date) = " + d1.Year +
                                            " and month(for_date) = " + d1.Month +
                                            " and day(for_date) = " + d1.Day + ") as prev_time " +
                                            " from mst_employee emp " +
                                            " where emp.company_id = '" + ExtData.company_id + "' and emp.id = '" + info_emp_id_other + "' "),
                                            DatabaseType.Online, out Error);
                if (ds.IsNotValidDataSet())
                {
                    return new ABServiceRetObject(APIReturnCode.InError, "Invalid Input: emp_id");
                }

                List<SetDataInfo> ListSetData = new List<SetDataInfo>();
                ListSetData.Add(new SetDataInfo(DatabaseType.Online, (info.update_type == AbUpdateAttendanceType.InTime ? DataAccess.SetQuerySubType.UpdateAttendenceInTimeAdmin : DataAccess.SetQuerySubType.UpdateAttendenceOutTimeAdmin),
                        new QueryParamML(ParamTypeML.Guid, ExtData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, ExtData.company_id),
                        new QueryParamML(ParamTypeML.Guid, info.emp_id),
                        new QueryParamML(ParamTypeML.Date, info.for_date),
                        new QueryParamML(ParamTypeML.DateTime, info.update_time),
                        new QueryParamML(ParamTypeML.String,info.system_id)
                        ));

                ServRetObj = DataAccess.SetData(ExtData, ListSetData);
                if (ServRetObj.ReturnCode == APIReturnCode.OK)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    string log = "Update attendance for employee " + ABConvert.ToString(dr["name"]) + ", for date: " + d1.ToString("dd/MM/yyyy");
                    // The log reads like "Update attendance for employee <name>, for date:
                    // dd/MM/yyyy from in_time 08:55 to <update_time>". A previous time equal to
                    // ABConvert.DBMinimumDate prints as NA.
                    log = log + " from " + strtyp + " " + (ABConvert.ToDateTime(dr["prev_time"]) != ABConvert.DBMinimumDate ? ABConvert.ToDateTime(dr["prev_time"]).ToString("HH:mm") : "NA");
                    log = log + " to " + info.update_time;
                    FABUtilityService.SaveMiscLog(ExtData, AbMiscLogType.AttendanceUpdate, log);
                }
                return ServRetObj;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.InError, "API: UpdateAttendanceInfo" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the leave short list for an employee. A null new_id is rejected, a null emp_id
        /// becomes an empty string, and no extended data is passed on.
        /// </summary>
        public ABServiceRetObject ShortList_LeaveMaster(string new_id, string emp_id)
        {
            if (new_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : new_id");
            if (emp_id == null)
                emp_id = "";
            
            return FABDataService.GetShortList(null, AbMasterListType.Leave, new_id, AbMenuMaster.NA, emp_id);
        }
    }
}
