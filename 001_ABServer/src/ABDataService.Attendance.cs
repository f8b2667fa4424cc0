/*
 * Service endpoints for HR payroll attendance. Writers save or delete monthly attendance and daily
 * punch records. Readers build a per-day attendance sheet, a pending-approval list and an absent
 * register. Each entry point first resolves the caller's APIExtendedData schema, whose
 * enterprise_id and company_id scope the queries. Most writers then check the subscription and the
 * menu permission before queuing SetDataInfo commands in a list. That list goes to a single
 * DataAccess.SetData call at the end, and readers return their rows as JSON in JsonDataTable.
 * Every method turns an exception into a logged Error_Unknown result that names the method.
 */
using System;
using System.Collections.Generic;


using System.Web;

using System.Data;
using System.Globalization;
using System.Reflection;

using System.ServiceModel.Web;


using System.ServiceModel;
using System.ServiceModel.Activation;


using MySql.Data.MySqlClient;

using System.Windows.Forms;


using System.Net.Http;
using SendGrid;
using ABGeneral;
using System.Net.Mail;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region AbHRPayroll

        /// <summary>
        /// Only the schema lookup happens at this level; validation and writing are delegated to
        /// FABHRPayroll.SaveUpdate_ExpenseClaim under the expense-claim menu code, whose result is
        /// returned unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ExpenseClaim(bool is_new_mode, AbIExpenseClaim expense_claim)
        {
            // This default result is handed to GetExtendedData, and it is what the caller gets
            // back when that call yields null.
            ABServiceRetObject AB_Value_Temp = new ABServiceRetObject(APIReturnCode.Error_Unknown, "Error");
            try
            {
                APIExtendedData AB_UserSchema = APIExtendedData.GetExtendedData(AB_Value_Temp, false, "");
                if (AB_UserSchema == null)
                    return AB_Value_Temp;

                return FABHRPayroll.SaveUpdate_ExpenseClaim(AB_UserSchema, AbMenuMaster.Tran_Alpha_ExpenseClaim, is_new_mode, expense_claim);
            }
            catch (Exception e)
            {
                // The exception is logged with the current method, then reported as Error_Unknown
                // whose message is the API name, a new line and the exception text; the other
                // methods here end the same way.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error_Unknown, "API: SaveUpdate_ExpenseClaim" + Environment.NewLine + e.Message.ToString());
            }
        }

        #region MonthlyAttendence
        //-----------------------------------------------------------------------
        public ABServiceRetObject SaveUpdate_MonthlyAttendence(bool is_new_mode, List<AbMonthlyAttendence> lst_attendence)
        {
            // Rebuilds each employee's monthly attendance record and its automatic leave entries.
            // For every entry it queues these steps in order: delete the old monthly row, insert a
            // new one with derived payable days and payroll fraction, delete earlier auto-accrual
            // leave for the following month, then add accrual and, in the financial year's last
            // month, lapse transactions. Nothing is written until the single SetData at the end.
            ABServiceRetObject AB_Value_Temp = new ABServiceRetObject(APIReturnCode.Error_Unknown, "Error");

            string AB_Temp = "";
            // A null or empty list is rejected before the schema lookup, so no database work
            // happens.
            if (lst_attendence == null || lst_attendence.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lst_attendence");

            APIExtendedData AB_UserSchema = APIExtendedData.GetExtendedData(AB_Value_Temp, false, "");
            if (AB_UserSchema == null)
                return AB_Value_Temp;

            // An expired subscription stops the save with SubscriptionExpired before permissions
            // are checked.
            if (FABDataService.IsSubscriptionExpired(AB_UserSchema))
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

            try
            {
                // is_new_mode only selects which right is checked, Add or Edit. The body below
                // overwrites either way, because a delete is always queued before the insert.
                AB_Value_Temp = FABConfigurationService.CheckForUserPermission(AB_UserSchema, (AbMenuMaster)AbMenuMaster.Tran_Alpha_MonthlyAttendance, (is_new_mode ? AbDocumentRightBasedAction.Add : AbDocumentRightBasedAction.Edit));
                if (AB_Value_Temp.ReturnCode != APIReturnCode.OK)
                    return AB_Value_Temp;

                List<SetDataInfo> lst_set_data_info = new List<SetDataInfo>();
                // Company HR payroll setup is read once. Its leave_deduction_based_on and
                // no_of_days set the working-day base for every entry.
                AbIHRPayrollOthers hr_payroll_others = ServerStatic.GetHRPayrollOthersSetup(AB_UserSchema);
                // The payroll period comes from the first entry's month and year and is reused for
                // every entry. Each entry's joining and leaving dates are therefore measured
                // against that one period.
                ABPeriod payroll_month_start_end_date = FABHRPayroll.GetPayrollMonthPeriod(lst_attendence[0].month, lst_attendence[0].year, AB_UserSchema);

                foreach (AbMonthlyAttendence attendence in lst_attendence)
                {
                    // Entries are defaulted and validated one at a time. The first invalid entry
                    // returns its error, and none of the commands queued so far are written.
                    attendence.SetDefaultValuesAndCleanData();
                    AB_Value_Temp = attendence.IsValid(AbMenuMaster.Tran_Alpha_MonthlyAttendance, false);
                    if (AB_Value_Temp.ReturnCode != APIReturnCode.OK)
                        return AB_Value_Temp;

                    // Reads the employee's joining and leaving dates. Rows[0] requires the
                    // employee row to exist; an unknown id throws, and the catch turns that into
                    // Error_Unknown.
                    DataSet AB_Data_Misc = FABDataService.GetMisc(AB_UserSchema, "select emp.joining_date, emp.left_date " +
                                                        " from mst_employee emp " +
                                                        " where emp.id = '" + ABConvert.ToGuid(attendence.employee_id) + "' ", DatabaseType.Online, out AB_Temp, true);
                    DataRow emp = AB_Data_Misc.Tables[0].Rows[0];
                    // Queuing removal of the existing record for this employee, month and year
                    // before the insert makes the save an overwrite, so saving the same month
                    // twice leaves one row.
                    lst_set_data_info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtMonthlyAttendence,
                                               new QueryParamML(ParamTypeML.Guid, AB_UserSchema.enterprise_id),
                                               new QueryParamML(ParamTypeML.Guid, AB_UserSchema.company_id),
                                               new QueryParamML(ParamTypeML.Guid, attendence.employee_id),
                                               new QueryParamML(ParamTypeML.Int, attendence.month),
                                               new QueryParamML(ParamTypeML.Int, attendence.year)));
                    // Base days: the period's Days under FullMonth, the configured no_of_days
                    // under FixedNoOfDays when it is non-zero, otherwise the period's Days minus
                    // the entry's holidays. For example, a 31-day period with 5 holidays gives a
                    // base of 26.
                    double attendance_portion_for_the_month = 0;
                    double no_of_leave_to_be_transferrred = 0;
                    double payroll_portion_to_be_set = 0;

                    //---------------- attendance_portion_for_the_month -------------
                    if (hr_payroll_others.leave_deduction_based_on == ABLeaveDeductionBasedOn.FullMonth)
                        attendance_portion_for_the_month = payroll_month_start_end_date.Days;
                    else if (hr_payroll_others.leave_deduction_based_on == ABLeaveDeductionBasedOn.FixedNoOfDays && hr_payroll_others.no_of_days != 0)
                        attendance_portion_for_the_month = hr_payroll_others.no_of_days;
                    else
                        attendance_portion_for_the_month = payroll_month_start_end_date.Days - attendence.holidays;

                    //----------- no_of_leave -----------------------
                    int temp_days = 0;
                    // temp_days counts period days on which the employee was not yet joined or had
                    // already left. A joining or leaving date outside the period adds nothing.
                    DateTime doj = ABConvert.ToDateTime(emp["joining_date"]);
                    DateTime lwd = ABConvert.ToDateTime(emp["left_date"]);
                    // Joining inside the period adds the days from period start to the joining
                    // day. For example, a period starting on the 1st with joining on the 11th adds
                    // 10.
                    if (payroll_month_start_end_date.FromDate <= doj && doj <= payroll_month_start_end_date.ToDate)
                    {
                        temp_days = temp_days + (doj.Date - payroll_month_start_end_date.FromDate.Date).Days;
                    }

                    // Leaving inside the period adds the days from the leaving day to period end.
                    // For example, leaving on the 25th of a period ending on the 30th adds 5.
                    if (payroll_month_start_end_date.FromDate <= lwd && lwd <= payroll_month_start_end_date.ToDate)
                    {
                        temp_days = temp_days + (payroll_month_start_end_date.ToDate.Date - lwd.Date).Days;
                    }

                    // Payable days are the base minus unpaid leave minus days outside employment.
                    // For example, base 30, leave_without_pay 2 and temp_days 10 give 18.
                    no_of_leave_to_be_transferrred = attendance_portion_for_the_month - attendence.leave_without_pay - temp_days;

                    // Fraction of the month to pay, e.g. 18 / 30 = 0.6. This is double division,
                    // so a zero base yields infinity or NaN instead of throwing.
                    payroll_portion_to_be_set = (no_of_leave_to_be_transferrred / attendance_portion_for_the_month);

                    bool is_financial_year_last_month = false;
                    DateTime from = DateTime.Now;

                    // The financial year's last month is the month before the company book start
                    // date. A book start in month 4 makes month 3 the last month. Only the month
                    // number is compared, not the year.
                    DateTime date = ABConvert.ToDateTimeFromString(ServerStatic.GetCompanyGeneralSetup(AB_UserSchema).book_start_date);
                    date = date.AddMonths(-1);
                    is_financial_year_last_month = (date.Month == attendence.month);

                    // Inserts the new monthly row with a fresh id and the current time. The
                    // entry's own holiday, leave and overtime figures are stored next to the
                    // derived payable days and payroll fraction.
                    lst_set_data_info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtMonthlyAttendence,
                                               new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                               new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                               new QueryParamML(ParamTypeML.Guid, AB_UserSchema.enterprise_id),
                                               new QueryParamML(ParamTypeML.Guid, AB_UserSchema.company_id),
                                               new QueryParamML(ParamTypeML.Guid, attendence.employee_id),
                                               new QueryParamML(ParamTypeML.Int, attendence.month),
                                               new QueryParamML(ParamTypeML.Int, attendence.year),
                                               new QueryParamML(ParamTypeML.Decimal, attendence.holidays),
                                               new QueryParamML(ParamTypeML.Decimal, attendence.leave_with_pay),
                                               new QueryParamML(ParamTypeML.Decimal, attendence.leave_without_pay),
                                               new QueryParamML(ParamTypeML.Decimal, no_of_leave_to_be_transferrred),
                                               new QueryParamML(ParamTypeML.Decimal, payroll_portion_to_be_set),
                                               new QueryParamML(ParamTypeML.Decimal, attendence.ot_hours),
                                               new QueryParamML(ParamTypeML.Decimal, attendence.system_leave_without_pay),
                                               new QueryParamML(ParamTypeML.Decimal, attendence.system_leave_without_pay)));

                    // Reads the leaves mapped to this employee and marked applicable, limited to
                    // the earned, others, marriage and paternity types. The enum values are
                    // embedded in the SQL as their integer codes via GetHashCode.
                    AB_Data_Misc = FABDataService.GetMisc(AB_UserSchema,
                                            "select L.applicable, L.no_of_leave, map.leave_id, L.transferable "
                                            + " from mst_employee_leave_applicable map "
                                            + " left outer join mst_employee_leave L on L.id = map.leave_id "
                                            + " where map.company_id = '" + AB_UserSchema.company_id + "' "
                                            + " and map.emp_id = '" + ABConvert.ToGuid(attendence.employee_id) + "' and map.applicable = 1 "
                                            + " and L.leave_type IN (" + AbLeaveType.Earned.GetHashCode() + ", " + AbLeaveType.Others.GetHashCode() + ", " + AbLeaveType.Marriage.GetHashCode() + ", " + AbLeaveType.Paternity.GetHashCode() + ")"
                                             , DatabaseType.Online, out AB_Temp, true);

                    // Automatic leave entries are dated to the day after the attendance month
                    // ends, at day start. For example, attendance for month 6 yields day one of
                    // month 7.
                    DateTime date1 = ABConvert.ToMonthEndDate(attendence.year, attendence.month);
                    from = ABConvert.ToDateTime_DayStart(date1.AddDays(1));
                    // Earlier auto-accrual entries for that following month, tagged with the
                    // monthly-attendance menu code, are queued for deletion before any new ones.
                    // Re-saving a month therefore replaces its accrual rather than adding to it.
                    // This delete is queued even when the employee has no applicable leave.
                    lst_set_data_info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteAutoAccrualLeave,
                                              new QueryParamML(ParamTypeML.Guid, AB_UserSchema.enterprise_id),
                                              new QueryParamML(ParamTypeML.Guid, AB_UserSchema.company_id),
                                              new QueryParamML(ParamTypeML.Guid, attendence.employee_id),
                                              new QueryParamML(ParamTypeML.Int, from.Year),
                                              new QueryParamML(ParamTypeML.Int, from.Month),
                                              new QueryParamML(ParamTypeML.Int, AbMenuMaster.Tran_Alpha_MonthlyAttendance.GetHashCode())));

                    // Accrual and lapse run only when the leave query returned usable rows.
                    if (!AbValidateData.IsNotValidDataSet(AB_Data_Misc))
                    {
                        foreach (DataRow leave in AB_Data_Misc.Tables[0].Rows)
                        {
                            double no_of_leave = 0;
                            // A leave set to Annually posts its full no_of_leave on each save. Any
                            // other applicability posts one twelfth, e.g. 18 becomes 1.5.
                            if (ABConvert.ToInt32(leave["applicable"]) == AbLeaveApplicable.Annually.GetHashCode())
                            {
                                no_of_leave = ABConvert.ToDouble(leave["no_of_leave"]);
                            }
                            else
                            {
                                no_of_leave = ABConvert.ToDouble(leave["no_of_leave"]) / 12;
                            }

                            // Zero amounts are skipped. The accrual is posted as an approved Debit
                            // with a new document id, and its text is "Auto" plus the short month
                            // name, passed with a length argument of 45.
                            if (no_of_leave != 0)
                            {
                                lst_set_data_info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveTransaction,
                                                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                            new QueryParamML(ParamTypeML.Guid, AB_UserSchema.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, AB_UserSchema.company_id),
                                                            new QueryParamML(ParamTypeML.Guid, attendence.employee_id),
                                                            new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(leave["leave_id"])),
                                                            new QueryParamML(ParamTypeML.Date, from),
                                                            new QueryParamML(ParamTypeML.Int, AbMenuMaster.Tran_Alpha_MonthlyAttendance.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                            new QueryParamML(ParamTypeML.String, "Auto" + ABConvert.GetMonthName(attendence.month, true), 45),
                                                            new QueryParamML(ParamTypeML.Decimal, no_of_leave),
                                                            new QueryParamML(ParamTypeML.Int, AbDebitCredit.Debit.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.Int, 0),
                                                            new QueryParamML(ParamTypeML.Int, AbApprovalStatus.Approved.GetHashCode())));
                            }

                            // Non-transferable leave in the financial year's last month has its
                            // remaining balance posted, dated at the attendance month's end.
                            if (is_financial_year_last_month && ABConvert.ToInt32(leave["transferable"]) == 0)
                            {
                                string leave_date = ABConvert.ToDateTimeString(ABConvert.ToMonthEndDate(attendence.year, attendence.month));
                                // The balance is read from the database at this point. It does not
                                // include the accrual queued just above in this same call.
                                double leave_balance = FABHRPayroll.GetLeaveBalance(AB_UserSchema, attendence.employee_id, ABConvert.ToString(leave["leave_id"]), leave_date, "");

                                // A zero balance posts nothing. Otherwise the absolute amount is
                                // posted as Credit for a positive balance and as Debit for a
                                // negative one; for example, a balance of -2 posts 2 as Debit.
                                if (leave_balance != 0)
                                {
                                    lst_set_data_info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveTransaction,
                                                           new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                           new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                           new QueryParamML(ParamTypeML.Guid, AB_UserSchema.enterprise_id),
                                                           new QueryParamML(ParamTypeML.Guid, AB_UserSchema.company_id),
                                                           new QueryParamML(ParamTypeML.Guid, attendence.employee_id),
                                                           new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(leave["leave_id"])),
                                                           new QueryParamML(ParamTypeML.Date, leave_date),
                                                           new QueryParamML(ParamTypeML.Int, AbMenuMaster.Tran_Alpha_MonthlyAttendance.GetHashCode()),
                                                           new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                           new QueryParamML(ParamTypeML.String, "Auto" + ABConvert.GetMonthName(attendence.month, true), 45),
                                                           new QueryParamML(ParamTypeML.Decimal, Math.Abs(leave_balance)),
                                                           new QueryParamML(ParamTypeML.Int, (leave_balance > 0 ? AbDebitCredit.Credit.GetHashCode() : AbDebitCredit.Debit.GetHashCode())),
                                                           new QueryParamML(ParamTypeML.Int, 0),
                                                           new QueryParamML(ParamTypeML.Int, AbApprovalStatus.Approved.GetHashCode())));
                                }  
                            }
                        }
                    }
                }
                // The queued deletes and inserts for all entries go to DataAccess.SetData in list
                // order, and its result becomes this method's result.
                return DataAccess.SetData(AB_UserSchema, lst_set_data_info);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error_Unknown, "API: SaveUpdate_MonthlyAttendence" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Deletes the monthly attendance rows for each entry's employee, month and year, after the
        /// Delete right is checked. Only the monthly rows are queued; the auto leave transactions
        /// written by SaveUpdate_MonthlyAttendence are not part of this batch.
        /// </summary>
        public ABServiceRetObject Delete_MonthlyAttendence(List<AbMonthlyAttendence> lst_attendence)
        {
            ABServiceRetObject AB_Value_Temp = new ABServiceRetObject(APIReturnCode.Error_Unknown, "Error");

            // Only null is rejected here. An empty list passes through and reaches SetData with
            // nothing queued.
            if (lst_attendence == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lst_attendence");

            APIExtendedData AB_UserSchema = APIExtendedData.GetExtendedData(AB_Value_Temp, false, "");
            if (AB_UserSchema == null)
                return AB_Value_Temp;

            if (FABDataService.IsSubscriptionExpired(AB_UserSchema))
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

            try
            {
                AB_Value_Temp = FABConfigurationService.CheckForUserPermission(AB_UserSchema, (AbMenuMaster)AbMenuMaster.Tran_Alpha_MonthlyAttendance, AbDocumentRightBasedAction.Delete);
                if (AB_Value_Temp.ReturnCode != APIReturnCode.OK)
                    return AB_Value_Temp;

                List<SetDataInfo> lst_set_data_info = new List<SetDataInfo>();
                // Entries are not validated here; only employee_id, month and year are read from
                // each one.
                foreach (AbMonthlyAttendence attendence in lst_attendence)
                {
                    lst_set_data_info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtMonthlyAttendence,
                                                new QueryParamML(ParamTypeML.Guid, AB_UserSchema.enterprise_id),
                                                new QueryParamML(ParamTypeML.Guid, AB_UserSchema.company_id),
                                                new QueryParamML(ParamTypeML.Guid, attendence.employee_id),
                                                new QueryParamML(ParamTypeML.Int, attendence.month),
                                                new QueryParamML(ParamTypeML.Int, attendence.year)));
                }
                return DataAccess.SetData(AB_UserSchema, lst_set_data_info);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error_Unknown, "API: Delete_MonthlyAttendence" + Environment.NewLine + e.Message.ToString());
            }
        }

        //-----------------------------------------------------------------------
        public ABServiceRetObject GetEmployeeMonthlyAttendenceSheet(string emp_id, int month)
        {
            // Builds one row per calendar day of the requested month for one employee. Each day is
            // labelled Weekly Off, Holiday, On Leave, Normal or Absent and carries its in and out
            // times when a daily attendance row exists.
            string AB_Temp = "";
            ABServiceRetObject AB_Value_Temp = new ABServiceRetObject(APIReturnCode.Error_Unknown, "Error");
            try
            {
                APIExtendedData AB_UserSchema = APIExtendedData.GetExtendedData(AB_Value_Temp, false, "");
                if (AB_UserSchema == null)
                    return AB_Value_Temp;

                // The year is inferred: the current year, unless month is later than the current
                // month, in which case the previous year is used. For example, asking for month 11
                // while the current month is 3 reads last year, so the sheet never covers a future
                // month.
                int year = DateTime.Now.Year;
                if (month > DateTime.Now.Month)
                {
                    year = DateTime.Now.Year - 1;
                }

                // emp_id is passed through ABConvert.ToGuid and back to text before it is placed
                // in the queries below.
                string safe_emp_id = ABConvert.ToGuid(emp_id).ToString();

                // Daily punches for the month. day_type is an empty placeholder column that the
                // per-day loop fills in.
                DataSet ds = FABDataService.GetMisc(AB_UserSchema, "select for_date, day(for_date) as d, in_time, out_time, '' as day_type " +
                                                    " from tr_pay_attendence_daily att " +
                                                    " where att.enterprise_id = '" + AB_UserSchema.enterprise_id + "' " +
                                                    " And att.company_id = '" + AB_UserSchema.company_id + "' " +
                                                    " and att.emp_id = '" + safe_emp_id + "' " +
                                                    " and month(for_date) = " + month +
                                                    " and year(for_date) = " + year + 
                                                    " order by for_date", DatabaseType.Online, out AB_Temp, true);

                // ds1 holds company-wide holidays, ds2 this employee's roster holidays and ds3
                // their leave days for the month. Each carries a day-of-month column d that is
                // used for matching.
                DataSet ds1 = FABDataService.GetMisc(AB_UserSchema, "Select for_date, day(for_date) as d " +
                                                                    " from mst_holidays_detail " +
                                                                    " Where enterprise_id = '" + AB_UserSchema.enterprise_id + "' and company_id = '" + AB_UserSchema.company_id + "'  " +
                                                                    " and month(for_date) = " + month +
                                                                    " and year(for_date) = " + year, DatabaseType.Online, out AB_Temp, true);

                DataSet ds2 = FABDataService.GetMisc(AB_UserSchema, "Select for_date, day(for_date) as d " +
                                                                    " from mst_roster_holidays " +
                                                                    " Where enterprise_id = '" + AB_UserSchema.enterprise_id + "' and company_id = '" + AB_UserSchema.company_id + "'  " +
                                                                    " and emp_id = '" + safe_emp_id + "'" +
                                                                    " and month(for_date) = " + month +
                                                                    " and year(for_date) = " + year, DatabaseType.Online, out AB_Temp, true);

                DataSet ds3 = FABDataService.GetMisc(AB_UserSchema, "Select on_leave_date as for_date, day(on_leave_date) as d " +
                                                                    " from tr_pay_leave_application_summary " +
                                                                    " Where enterprise_id = '" + AB_UserSchema.enterprise_id + "' and company_id = '" + AB_UserSchema.company_id + "'  " +
                                                                    " and emp_id = '" + safe_emp_id + "'" +
                                                                    " and month(on_leave_date) = " + month +
                                                                    " and year(on_leave_date) = " + year, DatabaseType.Online, out AB_Temp, true);

                // Copying and then clearing keeps the punch table's schema, including day_type,
                // with no rows. The days are rebuilt below so that days without a punch still
                // appear.
                DataTable dt_data = ds.Tables[0].Copy();
                dt_data.Rows.Clear();

                // An out-of-range month makes DaysInMonth throw, which ends in the Error_Unknown
                // result.
                int no_of_days = DateTime.DaysInMonth(year, month);
                DataRow new_row = null;
                for (int i=1; i <= no_of_days; i++)
                {
                    DateTime for_date = new DateTime(year, month, i);
                    bool is_weekoff = false;
                    // Weekly-off setup values are compared with DayOfWeek + 1, so Sunday
                    // (DayOfWeek 0) matches a setting of 1 and Saturday (6) matches 7. The setup
                    // is fetched twice for each day.
                    if (ServerStatic.GetHRPayrollOthersSetup(AB_UserSchema).first_weekly_off.GetHashCode() == (int)for_date.DayOfWeek + 1 || ServerStatic.GetHRPayrollOthersSetup(AB_UserSchema).second_weekly_off.GetHashCode() == (int)for_date.DayOfWeek + 1)
                    {
                        is_weekoff = true;
                    }

                    DataRow[] weekly_off = null;
                    if (!AbValidateData.IsNotValidDataSet(ds2))
                    {
                        // Each source is searched by day number with DataTable.Select. A null or
                        // invalid DataSet leaves its array null, which counts as no match.
                        weekly_off = ds2.Tables[0].Select("d = "+ i);
                    }

                    DataRow[] holiday = null;
                    if (!AbValidateData.IsNotValidDataSet(ds1))
                    {
                        holiday = ds1.Tables[0].Select("d = " + i);
                    }

                    DataRow[] onleave_day = null;
                    if (!AbValidateData.IsNotValidDataSet(ds3))
                    {
                        onleave_day = ds3.Tables[0].Select("d = " + i);
                    }

                    DataRow[] attendence = null;
                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        attendence = ds.Tables[0].Select("d = " + i);
                    }

                    // Labels follow a fixed priority: weekly or roster off, then holiday, then
                    // leave, then a punch (Normal), otherwise Absent. A punch on an off, holiday
                    // or leave day still supplies its times, but the higher label is kept.
                    new_row = dt_data.NewRow();

                    if (is_weekoff == true || (weekly_off != null && weekly_off.Length > 0))
                    {
                        if(attendence != null && attendence.Length > 0)
                        {
                            // Copying ItemArray takes every column of the first punch row for the
                            // day, including its empty day_type, which is overwritten right after.
                            new_row.ItemArray = attendence[0].ItemArray;
                        }

                        new_row["day_type"] = "Weekly Off";
                    }
                    else if (holiday != null && holiday.Length > 0)
                    {
                        if (attendence != null && attendence.Length > 0)
                        {
                            new_row.ItemArray = attendence[0].ItemArray;
                        }

                        new_row["day_type"] = "Holiday";
                    }
                    else if (onleave_day != null && onleave_day.Length > 0)
                    {
                        if (attendence != null && attendence.Length > 0)
                        {
                            new_row.ItemArray = attendence[0].ItemArray;
                        }

                        new_row["day_type"] = "On Leave";
                    }
                    else if (attendence != null && attendence.Length > 0)
                    {
                        // When the table holds more than one punch row for a day, only the first
                        // is used.
                        new_row.ItemArray = attendence[0].ItemArray;
                        new_row["day_type"] = "Normal";
                    }
                    else
                    {
                        new_row["day_type"] = "Absent";
                    }

                    // for_date and d are set last, so days without punches, whose other columns
                    // stay empty, still carry their date and day number.
                    new_row["for_date"] = for_date;
                    new_row["d"] = i;

                    dt_data.Rows.Add(new_row);
                }

                // The rebuilt table is returned as JSON in JsonDataTable through ReturnOK.
                AB_Value_Temp.JsonDataTable = ABConvert.DataTableToJSon(dt_data);
                return AbGeneralFunction.ReturnOK(AB_Value_Temp);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error_Unknown, "API: GetEmployeeMonthlyAttendenceSheet" + Environment.NewLine + e.Message.ToString());
            }
        }

        //-----------------------------------------------------------------------
        public ABServiceRetObject GetPendingAttendenceForApproval(string for_date)
        {
            // Lists attendance awaiting approval on one date using the stored
            // GetPendingAttendenceForApproval query. The date is passed along with its year, month
            // and day as separate parameters.
            ABServiceRetObject AB_Value_Temp = new ABServiceRetObject(APIReturnCode.Error_Unknown, "Error");
            try
            {
                APIExtendedData AB_UserSchema = APIExtendedData.GetExtendedData(AB_Value_Temp, false, "");
                if (AB_UserSchema == null)
                    return AB_Value_Temp;

                DateTime dt = ABConvert.ToDateTimeFromString(for_date);
                string AB_Temp = "";
                string criteria = "";
                // GetEmployeeFilter supplies extra conditions on emp.id. They are substituted into
                // the query text through the ReplaceInQuery parameter, not bound as a value.
                criteria = criteria + FABDataService.GetEmployeeFilter(AB_UserSchema, "emp.id");
                DataSet AB_Data_Misc = DataAccess.GetData(AB_UserSchema, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingAttendenceForApproval, out AB_Temp,
                                                    new QueryParamML(ParamTypeML.Guid, AB_UserSchema.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, AB_UserSchema.company_id),
                                                    new QueryParamML(ParamTypeML.Date, dt),
                                                    new QueryParamML(ParamTypeML.Int, dt.Year),
                                                    new QueryParamML(ParamTypeML.Int, dt.Month),
                                                    new QueryParamML(ParamTypeML.Int, dt.Day),
                                                    new QueryParamML(ParamTypeML.ReplaceInQuery, criteria));

                // No rows gives an OK result with an empty message and no JsonDataTable.
                if (ABConvert.IsEmptyDataSet(AB_Data_Misc))
                    return new ABServiceRetObject(APIReturnCode.OK, "");

                AB_Value_Temp.JsonDataTable = ABConvert.DataTableToJSon(AB_Data_Misc.Tables[0]);
                return AbGeneralFunction.ReturnOK(AB_Value_Temp);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error_Unknown, "API: GetPendingAttendenceForApproval" + Environment.NewLine + e.Message.ToString());
            }
        }

        //-----------------------------------------------------------------------
        public ABServiceRetObject GetAbsentRegisterForPeriod(ABHRPayFilter filter)
        {
           
            // Lists each employee-date pair in a range that has no in_time, and labels each date.
            // A null filter is reported as Error_Unknown, not InvalidInput as in the writers.
            if (filter == null)
                return new ABServiceRetObject(APIReturnCode.Error_Unknown, "Invalid Input: filter");

            string AB_Temp = "";
            ABServiceRetObject AB_Value_Temp = new ABServiceRetObject(APIReturnCode.Error_Unknown, "Error");
            try
            {
                APIExtendedData AB_UserSchema = APIExtendedData.GetExtendedData(AB_Value_Temp, false, "");
                if (AB_UserSchema == null)
                    return AB_Value_Temp;

                string criteria = "";
                // Restricts the result to the chosen employees through FABDataService.AddCrit,
                // using the employees_ids value and the emp.id IN placeholder.
                criteria += FABDataService.AddCrit(" and emp.id IN ({0}) ", filter.employees_ids);

                // Both range ends are parsed and re-formatted as invariant yyyy-MM-dd HH:mm:ss
                // text before going into the SQL, and the comparisons below include both ends.
                string safe_from_date = ABConvert.ToDateTimeFromString(filter.from_date).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                string safe_to_date = ABConvert.ToDateTimeFromString(filter.to_date).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

                // Candidate dates are only those with at least one daily attendance row in the
                // range, so a date on which nobody has a row never appears. Each date is
                // cross-joined with every employee of the company, and pairs whose left-joined
                // attendance has no in_time are kept. Three count subqueries flag a company
                // holiday, the employee's roster holiday and leave on that date.
                DataSet ds = FABDataService.GetMisc(AB_UserSchema, " select emp.id, emp.name, dt.for_date, '' as day_type, " +
                                                    " (Select count(*) from mst_holidays_detail Where enterprise_id = '" + AB_UserSchema.enterprise_id + "' and company_id = '" + AB_UserSchema.company_id + "' and for_date = dt.for_date) as holiday, " +
                                                    " (Select count(*) from mst_roster_holidays Where enterprise_id = '" + AB_UserSchema.enterprise_id + "' and company_id = '" + AB_UserSchema.company_id + "' and for_date = dt.for_date and emp_id = emp.id) as roster_holiday, " +
                                                    " (select count(*) from tr_pay_leave_application_summary Where enterprise_id = '" + AB_UserSchema.enterprise_id + "' and company_id = '" + AB_UserSchema.company_id + "' and emp_id = emp.id and on_leave_date = dt.for_date) as Onleave " +
                                                    " from mst_employee emp " +
                                                    " cross join (select distinct for_date " +
                                                        "         from tr_pay_attendence_daily att " +
                                                        "         where att.enterprise_id = '" + AB_UserSchema.enterprise_id + "' " +
                                                        "         and att.company_id = '" + AB_UserSchema.company_id + "' " +
                                                        "         and att.for_date >= '" + safe_from_date + "' " +
                                                        "         and att.for_date <= '" + safe_to_date + "') dt" +
                                                    "  left outer join tr_pay_attendence_daily att on(att.emp_id = emp.id and att.for_date = dt.for_date) " +
                                                    " where emp.enterprise_id = '" + AB_UserSchema.enterprise_id + "' " +
                                                    " and emp.company_id = '" + AB_UserSchema.company_id + "' " +
                                                    " and att.in_time is null " + criteria + 
                                                    " order by dt.for_date, emp.name ", DatabaseType.Online, out AB_Temp, true);

                // An empty result gives OK with an empty message and no table.
                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.OK, "");

                // Labels are written into the returned rows in place, with the same priority as
                // the monthly sheet. A date with no special status is labelled Normal here, not
                // Absent, because every row already lacks an in_time.
                foreach(DataRow dr in ds.Tables[0].Rows)
                {
                    DateTime for_date = ABConvert.ToDateTime(dr["for_date"]);
                    bool is_weekoff = false;
                    // Uses the same DayOfWeek + 1 comparison against the weekly-off setup as the
                    // monthly sheet.
                    if (ServerStatic.GetHRPayrollOthersSetup(AB_UserSchema).first_weekly_off.GetHashCode() == (int)for_date.DayOfWeek + 1 || ServerStatic.GetHRPayrollOthersSetup(AB_UserSchema).second_weekly_off.GetHashCode() == (int)for_date.DayOfWeek + 1)
                    {
                        is_weekoff = true;
                    }

                    if (is_weekoff == true || ABConvert.ToInt32(dr["roster_holiday"]) > 0)
                    {
                        dr["day_type"] = "Weekly Off";
                    }
                    else if (ABConvert.ToInt32(dr["holiday"]) > 0)
                    {
                        dr["day_type"] = "Holiday";
                    }
                    else if (ABConvert.ToInt32(dr["onleave"]) > 0)
                    {
                        dr["day_type"] = "On Leave";
                    }
                    else
                    {
                        dr["day_type"] = "Normal";
                    }
                }

                AB_Value_Temp.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(AB_Value_Temp);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.Error_Unknown, "API: GetAbsentRegisterForPeriod" + Environment.NewLine + e.Message.ToString());
            }
        }

        //-----------------------------------------------------------------------
        public ABServiceRetObject SaveAttendenceProcess(List<AbAttendenceProcess> lst_attendence)
        {
            // Saves processed daily punches. It creates daily attendance rows for entries without
            // an id and updates times and system ids for every kept entry. FABHRPayroll then adds
            // its accrued-leave or off-compensation work to the same batch.
            ABServiceRetObject AB_Value_Temp = new ABServiceRetObject(APIReturnCode.Error_Unknown, "Error");

            // A null list is rejected, while an empty list reaches SetData with nothing queued.
            if (lst_attendence == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lst_attendence");

            APIExtendedData AB_UserSchema = APIExtendedData.GetExtendedData(AB_Value_Temp, false, "");
            if (AB_UserSchema == null)
                return AB_Value_Temp;

            if (FABDataService.IsSubscriptionExpired(AB_UserSchema))
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

            try
            {
                // The Edit right on the attendance-process menu is required for both new and
                // existing rows.
                AB_Value_Temp = FABConfigurationService.CheckForUserPermission(AB_UserSchema, (AbMenuMaster)AbMenuMaster.Tran_Alpha_AttendenceProcess, AbDocumentRightBasedAction.Edit);
                if (AB_Value_Temp.ReturnCode != APIReturnCode.OK)
                    return AB_Value_Temp;

                List<SetDataInfo> lst_set_data_info = new List<SetDataInfo>();
                foreach (AbAttendenceProcess attendence in lst_attendence)
                {
                    // Entries whose for_date parses to a year before 2000 are skipped without any
                    // error being reported.
                    if (ABConvert.ToDateTimeFromString(attendence.for_date).Year < 2000)
                        continue;

                    // Entries with neither an in time nor an out time are skipped; either one
                    // alone is enough to keep the entry.
                    if (string.IsNullOrWhiteSpace(ABConvert.ToString(attendence.in_time)) && string.IsNullOrWhiteSpace(ABConvert.ToString(attendence.out_time)))
                        continue;

                    // Times are rebuilt by FABHRPayroll.GetDateTime from for_date and the entry's
                    // value, then written back into the entry. Both the queued parameters and the
                    // accrual call below use the rebuilt values.
                    attendence.in_time = FABHRPayroll.GetDateTime(attendence.for_date, attendence.in_time);
                    attendence.out_time = FABHRPayroll.GetDateTime(attendence.for_date, attendence.out_time);
                    attendence.shift_in_time = FABHRPayroll.GetDateTime(attendence.for_date, attendence.shift_in_time);
                    attendence.shift_out_time = FABHRPayroll.GetDateTime(attendence.for_date, attendence.shift_out_time);

                    // An id that ABConvert.ToGuid turns into Guid.Empty marks a new record. A GUID
                    // is assigned to the entry and an insert is queued first, so the update queued
                    // next finds that row by the same id.
                    if (ABConvert.ToGuid(attendence.id) == Guid.Empty)
                    {
                        attendence.id = Guid.NewGuid().ToString();
                        lst_set_data_info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtDailyAttendence,
                                                    new QueryParamML(ParamTypeML.Guid, attendence.id),
                                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                    new QueryParamML(ParamTypeML.Guid, AB_UserSchema.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, AB_UserSchema.company_id),
                                                    new QueryParamML(ParamTypeML.Guid, attendence.emp_id),
                                                    new QueryParamML(ParamTypeML.Date, attendence.for_date),
                                                    new QueryParamML(ParamTypeML.DateTime, attendence.in_time),
                                                    new QueryParamML(ParamTypeML.DateTime, attendence.out_time),
                                                    new QueryParamML(ParamTypeML.DateTime, attendence.shift_in_time),
                                                    new QueryParamML(ParamTypeML.DateTime, attendence.shift_out_time),
                                                    new QueryParamML(ParamTypeML.String, attendence.in_system_id),
                                                    new QueryParamML(ParamTypeML.String, attendence.out_system_id)
                                                    ));
                    }

                    // This update is queued for every kept entry, new or existing, and sets the in
                    // and out times and system ids by id.
                    lst_set_data_info.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveAttendenceProcess,
                                                    new QueryParamML(ParamTypeML.Guid, attendence.id),
                                                    new QueryParamML(ParamTypeML.DateTime, attendence.in_time),
                                                    new QueryParamML(ParamTypeML.DateTime, attendence.out_time),
                                                    new QueryParamML(ParamTypeML.String, attendence.in_system_id),
                                                    new QueryParamML(ParamTypeML.String, attendence.out_system_id)
                                                    ));

                    // The shared list is passed in, so any commands this call adds land in the
                    // same SetData batch, after this entry's own commands.
                    FABHRPayroll.AccruedLeave_OffCompensate_OnAttendance(AB_UserSchema, attendence.emp_id, "", ABConvert.ToDateTimeFromString(attendence.for_date), 
                                            ABConvert.ToDateTimeFromString(attendence.in_time), ABConvert.ToDateTimeFromString(attendence.out_time), 
                                            ABConvert.ToDateTimeFromString(attendence.shift_in_time), ABConvert.ToDateTimeFromString(attendence.shift_out_time), lst_set_data_info);
                }
                return DataAccess.SetData(AB_UserSchema, lst_set_data_info);
            }
            catch (Exception e)
            {
                // Besides the message, the log entry carries the whole input list serialized to
                // JSON.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message + " lst_attendence: " + ABConvert.ClassToJson(lst_attendence));
                return new ABServiceRetObject(APIReturnCode.Error_Unknown, "API: SaveAttendenceProcess" + Environment.NewLine + e.Message.ToString());
            }
        }
        //-----------------------------------------------------------------------
        #endregion

        #endregion AbHRPayroll
    }
}
