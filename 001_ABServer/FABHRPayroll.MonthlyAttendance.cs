using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Payroll month period, minutes between two times and the check of daily attendance that the
    /// monthly attendance process reports.
    /// </summary>
    internal static partial class FABHRPayroll
    {
        /// <summary>
        /// The days a payroll month covers. With a cut-off day (payroll_cutoff_date of the HR setup,
        /// 1..27) the month runs from the day after the cut-off in the month before to the cut-off
        /// day; otherwise it is the calendar month.
        /// </summary>
        internal static ABPeriod GetPayrollMonthPeriod(int month, int year, APIExtendedData apiData)
        {
            DateTime first = new DateTime(year, month, 1);
            int cutoff = ServerStatic.GetHRPayrollOthersSetup(apiData).payroll_cutoff_date;
            if (cutoff >= 1 && cutoff < 28)
            {
                return new ABPeriod(first.AddMonths(-1).AddDays(cutoff), first.AddDays(cutoff - 1));
            }
            return new ABPeriod(first, first.AddMonths(1).AddDays(-1));
        }

        /// <summary>Minutes from the time of day of to_time to that of from_time (from_time minus to_time).</summary>
        private static int GetMinutes(DateTime from_time, DateTime to_time)
        {
            return (int)Math.Round((from_time.TimeOfDay - to_time.TimeOfDay).TotalMinutes);
        }

        /// <summary>
        /// Works through the daily attendance of the month's employees: a working day (not a weekly
        /// off, holiday or roster holiday) with no attendance and no leave taken is an absence; the
        /// days are listed per employee in dic_unpaid_leave_reason, which the process shows with
        /// the leave without pay.
        /// </summary>
        internal static void ProcessMonthlyAttendance(APIExtendedData apiData, DataSet ds, ABHRPayFilter filter, Dictionary<string, string> dic_unpaid_leave_reason)
        {
            if (ABConvert.IsEmptyDataSet(ds) || !ds.Tables[0].Columns.Contains("employee_id")) return;
            ABPeriod period = GetPayrollMonthPeriod(filter.month, filter.year, apiData);
            DateTime last = period.ToDate > DateTime.Today ? DateTime.Today : period.ToDate;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string emp_id = ABConvert.ToString(dr["employee_id"]);
                if (!AbValidateData.IsValidGUID(emp_id) || dic_unpaid_leave_reason.ContainsKey(emp_id)) continue;
                string error;
                DataSet dsDays = FABDataService.GetMiscParam(apiData,
                    "select for_date from tr_pay_attendence_daily where company_id = @1 and emp_id = @2 and for_date >= @3 and for_date <= @4 and in_time is not null " +
                    " union select on_leave_date from tr_pay_leave_application_summary where company_id = @1 and emp_id = @2 and on_leave_date >= @3 and on_leave_date <= @4",
                    DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, emp_id),
                    new QueryParamML(ParamTypeML.Date, period.FromDate), new QueryParamML(ParamTypeML.Date, period.ToDate));
                if (!string.IsNullOrWhiteSpace(error)) continue;
                HashSet<DateTime> present = new HashSet<DateTime>(ABConvert.IsEmptyDataSet(dsDays) ? Enumerable.Empty<DateTime>()
                    : dsDays.Tables[0].Rows.Cast<DataRow>().Select(r => ABConvert.ToDateTime(r[0]).Date));
                DateTime joining = dr.Table.Columns.Contains("joining_date") ? ABConvert.ToDateTime(dr["joining_date"]).Date : DateTime.MinValue;
                DateTime left = dr.Table.Columns.Contains("left_date") ? ABConvert.ToDateTime(dr["left_date"]).Date : DateTime.MinValue;
                List<string> absent = new List<string>();
                for (DateTime day = period.FromDate; day <= last; day = day.AddDays(1))
                {
                    if (day < joining || (left > ABConvert.DBMinimumDate && left > DateTime.MinValue && day > left)) continue;
                    if (present.Contains(day) || IsDayTypeOff(apiData, day, emp_id)) continue;
                    absent.Add(day.ToString("dd-MM"));
                }
                if (absent.Count > 0)
                {
                    dic_unpaid_leave_reason[emp_id] = "Absent (" + absent.Count + "): " + string.Join(", ", absent);
                }
            }
        }
    }
}
