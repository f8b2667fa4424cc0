/*
 * Saves timesheets, employee tours, expense claims and daily attendance for the HR payroll module,
 * and builds employee lookups and report filter text. The three voucher saves run in one order.
 * First FABDataService.DataValidationTransaction validates the header and may change the mode,
 * location, voucher number and approval status passed by reference. In edit mode a delete of the
 * old detail rows is queued, then the header and detail commands are queued in a SetDataInfo list,
 * and SaveTransactionList writes them. Daily attendance queues rows per employee and day, lets
 * AccruedLeave_OffCompensate_OnAttendance add leave credits for work on off days that IsDayTypeOff
 * detects, and writes everything with one DataAccess.SetData call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using ABGeneral;
using System.ServiceModel.Web;
using System.ServiceModel;

namespace ABServer
{
    internal static partial class FABHRPayroll
    {
        /// <summary>
        /// Saves a new or edited timesheet voucher with its detail lines. It returns the validation
        /// result, the save result, or an error object when a detail line has no valid employee or
        /// date. In that error case SaveTransactionList is never reached, so nothing queued here is
        /// written.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Timesheet(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbITimesheet timesheet)
        {
            if (timesheet == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameters, "Invalid Input : timesheet");
            }
            // Cleaning runs before validation, so DataValidationTransaction and the parameters
            // queued below all work on the object as this call leaves it.
            timesheet.SetDefaultValuesAndCleanData();
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // Starts as pending, but DataValidationTransaction receives it by reference. The value
            // it leaves is both stored on the header row and passed to SaveTransactionList.
            AbApprovalStatus ApprovalStatus = AbApprovalStatus.Pending_Approval;
            // Passed by reference to the validation call; its returned value is not read again in
            // this method.
            string LastFinYearFlag = "NotApplicable";
            // The amount argument is 0 here, while the tour and claim saves pass their detail
            // totals. is_new_mode, the location id and the voucher number can be changed by this
            // call, and the header row below uses the updated values. lstSetData is passed in, so
            // this call can place commands ahead of the ones added here.
            ABServiceRetObject ret = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, timesheet, timesheet.vdate, timesheet.id, 0, ref timesheet.location.id, "", "NotApplicable", "", "", "", ref LastFinYearFlag, timesheet.remark,
                timesheet.common_property, ref ApprovalStatus, ref timesheet.voucher_number, null, lstSetData, false, "", timesheet.employee.id);
            // Any non-OK result is returned unchanged, before any header or detail command for
            // this voucher is queued.
            if (ret.ReturnCode != APIReturnCode.OK)
            {
                return ret;
            }
            // In edit mode every stored detail row of the voucher is deleted first, so the loop
            // below rewrites the full detail set instead of merging with old lines. This delete
            // must stay ahead of the detail inserts in the list.
            if (!is_new_mode)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtTimesheetDetail,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, timesheet.id)));
            }

            // Header row. Enum values such as VType and ApprovalStatus are stored as their integer
            // values through GetHashCode. The remark is limited to 250 characters in MDB data mode
            // and to 500 otherwise.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtTimesheet,
                  new QueryParamML(ParamTypeML.Guid, timesheet.id),
                  new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                  new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                  new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                  new QueryParamML(ParamTypeML.Guid, timesheet.location.id),
                  new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                  new QueryParamML(ParamTypeML.Guid, timesheet.employee.id),
                  new QueryParamML(ParamTypeML.String, timesheet.voucher_number.prefix),
                  new QueryParamML(ParamTypeML.Int, timesheet.voucher_number.num),
                  new QueryParamML(ParamTypeML.String, timesheet.voucher_number.suffix),
                  new QueryParamML(ParamTypeML.String, timesheet.voucher_number.vno),
                  new QueryParamML(ParamTypeML.Date, timesheet.vdate),
                  new QueryParamML(ParamTypeML.Date, timesheet.timesheet_date),
                  new QueryParamML(ParamTypeML.String, timesheet.remark, (offlineparameters.isMDBDataModeforService() == true) ? 250 : 500),
                  new QueryParamML(ParamTypeML.Int, ApprovalStatus.GetHashCode())));

            // The payroll setup's input mode decides, line by line, whether the employee and the
            // date come from the header or from the detail.
            ABTimesheetInputMode timesheetInputMode = ServerStatic.GetHRPayrollOthersSetup(apiData).timesheet_input_mode;
            foreach (AbITimesheetDetail detail in timesheet.detail)
            {
                detail.SetDefaultValuesAndCleanData();
                // OnlyEmployeeMultipleDays and OnlyEmployeeMultipleDays_Shift use the header
                // employee for every line. Any other mode, such as MultipleEmployeeMultipleDays,
                // uses each line's own employee.
                string empID = ((timesheetInputMode == ABTimesheetInputMode.OnlyEmployeeMultipleDays || timesheetInputMode == ABTimesheetInputMode.OnlyEmployeeMultipleDays_Shift) ? timesheet.employee.id : detail.employee.id);
                // One bad line rejects the whole voucher, even when the lines before it were
                // valid.
                if (!AbValidateData.IsValidGUID(empID))
                {
                    return new ABServiceRetObject(APIReturnCode.UnhandledException, "Employee ID not proper");
                }
                // MultipleEmployeeMultipleDays and OnlyEmployeeMultipleDays take the date from
                // each line, and the other modes take the header date. For example, under
                // OnlyEmployeeMultipleDays one employee gets a line per day. Under
                // OnlyEmployeeMultipleDays_Shift every line gets both the header employee and the
                // header date.
                string vDate = ((timesheetInputMode == ABTimesheetInputMode.MultipleEmployeeMultipleDays || timesheetInputMode == ABTimesheetInputMode.OnlyEmployeeMultipleDays) ? detail.timesheet_date : timesheet.timesheet_date);
                // A date that converts to DBMinimumDate counts as missing and rejects the whole
                // voucher.
                if (ABConvert.ToDateTimeFromString(vDate, "") == ABConvert.DBMinimumDate)
                {
                    return new ABServiceRetObject(APIReturnCode.UnhandledException, "Date not proper");
                }
                // Each detail row gets a fresh GUID on every save, so line ids change each time an
                // edited timesheet is saved again.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtTimesheetDetail,
                      new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                      new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                      new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                      new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                      new QueryParamML(ParamTypeML.Guid, timesheet.id),
                      new QueryParamML(ParamTypeML.Date, vDate),
                      new QueryParamML(ParamTypeML.Guid, empID),
                      new QueryParamML(ParamTypeML.Guid, detail.customer.id),
                      new QueryParamML(ParamTypeML.Guid, detail.attribute1.id),
                      new QueryParamML(ParamTypeML.Guid, detail.attribute2.id),
                      new QueryParamML(ParamTypeML.Guid, detail.attribute3.id),
                      new QueryParamML(ParamTypeML.Guid, detail.attribute4.id),
                      new QueryParamML(ParamTypeML.Guid, detail.attribute5.id),
                      new QueryParamML(ParamTypeML.Decimal, detail.hours),
                      new QueryParamML(ParamTypeML.String, detail.remark, 100),
                      new QueryParamML(ParamTypeML.Guid, detail.project.id),
                      new QueryParamML(ParamTypeML.Guid, detail.work_order.id),
                      new QueryParamML(ParamTypeML.Guid, detail.site.id),
                      new QueryParamML(ParamTypeML.Guid, detail.project_activity.id))
                    );
            }
            // Writes the queued list. is_new_mode and ApprovalStatus here are the values left by
            // validation, not necessarily those the caller sent.
            return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, timesheet.id, ApprovalStatus, lstSetData);
        }

        /// <summary>
        /// Saves an employee tour voucher with its lines. The sum of the line charges is the amount
        /// handed to validation, and the header and line rows are queued the same way as for
        /// timesheets.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeTour(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIEmployeeTour info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameters, "Invalid Input : EmployeeTour");
            }
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus ApprovalStatus = AbApprovalStatus.Pending_Approval;
            // Sums the charges before validation so the amount check sees the voucher total; for
            // example, charges of 1500 and 250.5 give 1750.5.
            double totalam = 0;
            foreach (AbIEmployeeTourDetail detail in info.detail)
            {
                totalam += detail.Charges;
            }

            string LastFinYearFlag = "NotApplicable";
            // Unlike the timesheet save, this call passes an empty remark and the voucher's
            // attachments. The location id, voucher number, approval status and mode may again be
            // changed by reference.
            ABServiceRetObject ret = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate, info.id, totalam, ref info.location.id, "", "NotApplicable", "", "", "", ref LastFinYearFlag, "",info.common_property,
                ref ApprovalStatus, ref info.voucher_number, info.attachments, lstSetData,false,"",info.employee.id);
            if (ret.ReturnCode != APIReturnCode.OK)
            {
                return ret;
            }
            // Editing clears all stored tour lines first, so the lines sent now replace them
            // completely.
            if (!is_new_mode)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtEmployeeTourDetail,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, info.id)));
            }

            // Tour header. The employee, approval status and VType are stored with the voucher
            // number parts; the voucher number is read after validation may have filled it.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtEmployeeTour,
                  new QueryParamML(ParamTypeML.Guid, info.id),
                  new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                  new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                  new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                  new QueryParamML(ParamTypeML.Guid, info.location.id),
                  new QueryParamML(ParamTypeML.Guid, info.employee.id),
                  new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                  new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                  new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                  new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                  new QueryParamML(ParamTypeML.Date, info.vdate),
                  new QueryParamML(ParamTypeML.Int, ApprovalStatus.GetHashCode()),
                  new QueryParamML(ParamTypeML.Int, VType.GetHashCode()))
                );

            // A line keeps the ID sent by the caller when it is a valid GUID. Only lines without
            // one get a new id, which is written back onto the detail object, so the caller's
            // object ends up holding the saved ids.
            foreach (AbIEmployeeTourDetail detail in info.detail)
            {
                if (!AbValidateData.IsValidGUID(detail.ID))
                {
                    detail.ID = Guid.NewGuid().ToString();
                }
                // Each line carries the header id as its last parameter. The visiting place is
                // capped at 100 characters and the remark at 500, and the category enum is stored
                // as an integer.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtEmployeeTourDetail,
                      new QueryParamML(ParamTypeML.Guid, detail.ID),
                      new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                      new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                      new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                      new QueryParamML(ParamTypeML.Date, detail.VDate),
                      new QueryParamML(ParamTypeML.String, detail.VistingPlace,100),
                      new QueryParamML(ParamTypeML.Int, detail.Category.GetHashCode()),
                      new QueryParamML(ParamTypeML.Decimal, detail.Charges),
                      new QueryParamML(ParamTypeML.String, detail.remark, 500),
                      new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                      new QueryParamML(ParamTypeML.Guid, info.id))
                    );

            }
            return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, ApprovalStatus, lstSetData);
        }

        /// <summary>
        /// Saves an expense claim with its lines. A null claim or a null detail list is rejected
        /// first, because the detail list is enumerated for the total before validation.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ExpenseClaim(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbIExpenseClaim expense_claim)
        {
            if (expense_claim == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameters, "Invalid Input : expense_claim");
            }
            if (expense_claim.detail == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameters, "Invalid Input : expense_claim.detail");
            }
            // The claim is cleaned before the total is summed, so any defaults this call sets on
            // the claim are already in place for the loop below.
            expense_claim.SetDefaultValuesAndCleanData();
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus ApprovalStatus = AbApprovalStatus.Pending_Approval;
            string LastFinYearFlag = "NotApplicable";
            // The total uses each line's claimed amount, not its approved amount; for example,
            // lines of 400 and 600 give 1000 for the validation check.
            double total_amnt = 0;
            foreach (AbIExpenseClaimDetail detail in expense_claim.detail)
            {
                total_amnt += detail.amount;
            }
            // Passes the claim remark and attachments together with the total. The location,
            // voucher number, approval status and mode come back by reference and are used for the
            // rows below.
            ABServiceRetObject ret = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, expense_claim, expense_claim.vdate, expense_claim.id, total_amnt, ref expense_claim.location.id, "", "NotApplicable", "", "", "", ref LastFinYearFlag, expense_claim.remark, 
                expense_claim.common_property, ref ApprovalStatus, ref expense_claim.voucher_number, expense_claim.attachments, lstSetData,false,"",expense_claim.employee.id);
            if (ret.ReturnCode != APIReturnCode.OK)
            {
                return ret;
            }
            // Editing removes all stored claim lines before the new ones are inserted.
            if (!is_new_mode)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtExpenseClaimDetail,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, expense_claim.id)));
            }

            // The claim header also stores the cash or bank ledger id and the cheque number (up to
            // 50 characters). The remark limit here is a fixed 250 characters, whatever the data
            // mode.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtExpenseClaim,
                  new QueryParamML(ParamTypeML.Guid, expense_claim.id),
                  new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                  new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                  new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                  new QueryParamML(ParamTypeML.Guid, expense_claim.location.id),
                  new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                  new QueryParamML(ParamTypeML.Guid, expense_claim.employee.id),
                  new QueryParamML(ParamTypeML.String, expense_claim.voucher_number.prefix),
                  new QueryParamML(ParamTypeML.Int, expense_claim.voucher_number.num),
                  new QueryParamML(ParamTypeML.String, expense_claim.voucher_number.suffix),
                  new QueryParamML(ParamTypeML.String, expense_claim.voucher_number.vno),
                  new QueryParamML(ParamTypeML.Date, expense_claim.vdate),
                  new QueryParamML(ParamTypeML.String, expense_claim.remark, 250),
                  new QueryParamML(ParamTypeML.Int, ApprovalStatus.GetHashCode()),
                  new QueryParamML(ParamTypeML.Guid, expense_claim.cash_bank_gl.id),
                  new QueryParamML(ParamTypeML.String, expense_claim.cheque_no, 50))
                );

            foreach (AbIExpenseClaimDetail detail in expense_claim.detail)
            {
                // Each line is cleaned inside this loop, which runs after the total above was
                // already summed from the line amounts.
                detail.SetDefaultValuesAndCleanData();
                // Each line gets a new GUID. The approval remark is capped at 50 characters and
                // the remark at 250, and the five attribute ids plus both expense head ids are
                // stored as GUIDs.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtExpenseClaimDetail,
                      new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                      new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                      new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                      new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                      new QueryParamML(ParamTypeML.Guid, expense_claim.id),
                      new QueryParamML(ParamTypeML.Guid, detail.expese_head.id),
                      new QueryParamML(ParamTypeML.Decimal, detail.amount),
                      new QueryParamML(ParamTypeML.String, detail.remark, 250),
                      new QueryParamML(ParamTypeML.Decimal, detail.approved_amount),
                      new QueryParamML(ParamTypeML.String, detail.approval_remark, 50),
                      new QueryParamML(ParamTypeML.Guid, detail.attribute1.id),
                      new QueryParamML(ParamTypeML.Guid, detail.attribute2.id),
                      new QueryParamML(ParamTypeML.Guid, detail.attribute3.id),
                      new QueryParamML(ParamTypeML.Guid, detail.attribute4.id),
                      new QueryParamML(ParamTypeML.Guid, detail.attribute5.id),
                      new QueryParamML(ParamTypeML.Guid, detail.expese_head_master.id))
                    );

            }
            return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, expense_claim.id, ApprovalStatus, lstSetData);
        }

        /// <summary>
        /// Returns the employee linked to the calling user in the current enterprise and company,
        /// taken from the first row of the result. When no row comes back, the new AbIIDValue is
        /// returned with id and name unset by this method.
        /// </summary>
        internal static AbIIDValue GetEmployeeIDForUser(APIExtendedData apiData)
        {
            string procInfo = string.Empty;
            DataSet ds = DataAccess.GetData(apiData, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.GetEmployeeIDForUser, out procInfo,
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.user_id));

            AbIIDValue obj = new AbIIDValue();
            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
            {
                DataRow row = ds.Tables[0].Rows[0];
                obj.id = ABGeneral.ABConvert.ToString(row["id"]);
                obj.name = ABGeneral.ABConvert.ToString(row["name"]);
            }
            return obj;
        }

        /// <summary>
        /// Runs the GetEmployeeIDForUser query with the same three parameters as
        /// GetEmployeeIDForUser, and reads id and name from the first row the same way, so both
        /// methods return the same pair.
        /// </summary>
        internal static AbIIDValue GetSalesmanIDForUser(APIExtendedData apiData)
        {
            string procInfo = string.Empty;
            DataSet ds = DataAccess.GetData(apiData, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.GetEmployeeIDForUser, out procInfo,
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.user_id));

            AbIIDValue obj = new AbIIDValue();
            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
            {
                DataRow row = ds.Tables[0].Rows[0];
                obj.id = ABGeneral.ABConvert.ToString(row["id"]);
                obj.name = ABGeneral.ABConvert.ToString(row["name"]);
            }
            return obj;
        }

        /// <summary>
        /// Saves a batch of attendance entries, one per employee and day. is_new_mode only chooses
        /// whether the Add or the Modify permission is checked. All commands for the batch go to a
        /// single SetData call at the end.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_DailyAttendence(bool is_new_mode, List<AbDailyAttendence> lst_attendence)
        {

            // Default result, passed into GetExtendedData and returned unchanged when that call
            // yields no data.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.UnhandledException, "Error");
            if (lst_attendence == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameters, "Invalid Input : lst_attendence");
            }
            string query = "";
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false, "");
            if (apiData == null)
            {
                return ret;
            }
            if (FABDataService.IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }
            try
            {
                // Permission is checked once for the whole batch against the Daily_Attendence
                // menu.
                ret = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.Daily_Attendence, (is_new_mode ? AbDocumentRightBasedAction.Add : AbDocumentRightBasedAction.Modify));
                if (ret.ReturnCode != APIReturnCode.OK)
                {
                    return ret;
                }
                // When the payroll setup uses DailyAuto attendance, the whole batch is refused,
                // whatever it contains.
                if (ServerStatic.GetHRPayrollOthersSetup(apiData).attendance == ABAttendance.DailyAuto)
                {
                    return new ABServiceRetObject(APIReturnCode.UnhandledException, "In case Daily Auto setup, attendance can be punched by employee from device only");
                }
                List<SetDataInfo> lstSetData = new List<SetDataInfo>();
                // The earned-leave id is looked up once for the batch; the first row by code is
                // used. It stays empty when there is none, and the accrual helper then repeats
                // this lookup on its own.
                DataSet dsMisc = FABDataService.GetMisc(apiData, "Select id from mst_employee_leave " +
                                                                 " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                                                                 " and leave_type = " + AbLeaveType.EarnedLeave.GetHashCode() +
                                                                 " order by code", DatabaseType.Online, out query, true);
                string EarnedLeaveID = "";
                if (!AbValidateData.IsNotValidDataSet(dsMisc))
                {
                    EarnedLeaveID = ABConvert.ToString(dsMisc. Tables[0].Rows[0]["id"]);
                }
                // A row that fails IsValid ends the whole batch without saving any row, because
                // the list is only executed after the loop.
                foreach (AbDailyAttendence dAtt in lst_attendence)
                {
                    dAtt.SetDefaultValuesAndCleanData();

                    ret = dAtt.IsValid(AbMenuMaster.Daily_Attendence, false);
                    if (ret.ReturnCode != APIReturnCode.OK)
                    {
                        return ret;
                    }

                    DateTime dtFor = ABConvert.ToDateTimeFromString(dAtt.for_date, "");
                    // Drops the time part, so every row and leave credit is keyed to midnight of
                    // the attendance day.
                    dtFor = new DateTime(dtFor.Year, dtFor.Month, dtFor.Day);
                    // An employee value that is not a GUID is resolved through
                    // FABImportService.GetID for the employee master. Rows that still have no
                    // valid id are skipped silently, without failing the batch.
                    if (!AbValidateData.IsValidGUID(dAtt.employee_id))
                    {
                        dAtt.employee_id =  FABImportService.GetID ( apiData, AbMenuMaster.Employee_Master , dAtt.employee_id);
                        if (!AbValidateData.IsValidGUID(dAtt.employee_id))
                        {
                            continue;
                        }
                    }

                    if (dAtt.present)
                    {
                        DateTime TInTime = ABConvert.ToDateTimeFromString(dAtt.in_time, "");
                        DateTime TOutTime = ABConvert.ToDateTimeFromString(dAtt.out_time, "");

                        // A punch that is missing or unparseable keeps the minimum date for the
                        // leave credit below, which then gives none.
                        bool noInTime = TInTime == ABConvert.DBMinimumDate, noOutTime = TOutTime == ABConvert.DBMinimumDate;
                        // Only the hour and minute of each punch are kept and placed on the
                        // attendance day; seconds and the punch's own date are dropped. A missing
                        // punch therefore becomes midnight of that day.
                        TInTime = new DateTime(dtFor.Year, dtFor.Month, dtFor.Day, TInTime.Hour, TInTime.Minute, 0);
                        TOutTime = new DateTime(dtFor.Year, dtFor.Month, dtFor.Day, TOutTime.Hour, TOutTime.Minute, 0);
                        // A punch out that falls before the punch in is a night shift. For
                        // example, in at 22:00 and out at 06:00 on the 10th give an out time of
                        // 06:00 on the 11th, eight hours later. Equal times, as when both punches
                        // are missing, stay on the same day.
                        if (TInTime > TOutTime)
                        {
                            TOutTime = TOutTime.AddDays(1);
                        }

                        DateTime TShiftIn = ABConvert.ToDateTimeFromString(dAtt.shift_in_time, "");
                        DateTime TShiftOut = ABConvert.ToDateTimeFromString(dAtt.shift_out_time, "");
                        // Shift times sent by the caller are used as parsed. Only a shift read
                        // from the posting is moved onto the attendance day below.
                        if (TShiftIn == ABConvert.DBMinimumDate)
                        {
                            // Reads the in and out times of the shift on the employee's newest
                            // posting, ordered by effective_from. When no posting row exists, the
                            // shift in time stays at DBMinimumDate.
                            DataSet dsShast = FABDataService.GetMisc(apiData, "select sh.in_time, sh.out_time " +
                                                                              " from mst_employee_posting p " +
                                                                              " left outer join mst_employee_shift sh on sh.id = p.shift_id " +
                                                                              " where p.emp_id = '" + dAtt.employee_id + "' " +
                                                                              "order by effective_from desc ", DatabaseType.Online, out query, true);
                            if (!AbValidateData.IsNotValidDataSet(dsShast))
                            {
                                TShiftIn = ABConvert.ToDateTime(dsShast.Tables[0].Rows[0]["in_time"]);
                                TShiftOut = ABConvert.ToDateTime(dsShast.Tables[0].Rows[0]["out_time"]);

                                TShiftIn = new DateTime(dtFor.Year, dtFor.Month, dtFor.Day, TShiftIn.Hour, TShiftIn.Minute, 0);
                                TShiftOut = new DateTime(dtFor.Year, dtFor.Month, dtFor.Day, TShiftOut.Hour, TShiftOut.Minute, 0);
                            }
                        }
                        // Like the punch out time, the shift out time is moved to the next day
                        // when it is earlier than shift-in, as for a night shift, whether the
                        // shift was sent or looked up.
                        if (TShiftIn > TShiftOut && TShiftOut != ABConvert.DBMinimumDate)
                        {
                            TShiftOut = TShiftOut.AddDays(1);
                        }

                        // Each present row gets a new GUID. The in and out system ids are stored
                        // exactly as sent.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtDailyAttendence,
                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                    new QueryParamML(ParamTypeML.Guid, dAtt.employee_id),
                                    new QueryParamML(ParamTypeML.Date, dtFor),
                                    new QueryParamML(ParamTypeML.DateTime, TInTime),
                                    new QueryParamML(ParamTypeML.DateTime, TOutTime),
                                    new QueryParamML(ParamTypeML.DateTime, TShiftIn),
                                    new QueryParamML(ParamTypeML.DateTime, TShiftOut),
                                    new QueryParamML(ParamTypeML.String, dAtt.in_system_id),
                                    new QueryParamML(ParamTypeML.String, dAtt.out_system_id)));

                        // A missing punch is passed as DBMinimumDate instead of the midnight value
                        // built above, so the accrual helper treats it as absent and gives no
                        // credit.
                        AccruedLeave_OffCompensate_OnAttendance(apiData, dAtt.employee_id, EarnedLeaveID, dtFor, noInTime ? ABConvert.DBMinimumDate : TInTime, noOutTime ? ABConvert.DBMinimumDate : TOutTime, TShiftIn, TShiftOut, lstSetData);
                    }
                    else
                    {
                        // An absent mark deletes any attendance row for that employee and day. The
                        // delete that follows also removes any automatic leave credit earned on
                        // that day, so marking a day absent undoes an earlier present entry.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtDailyAttendence,
                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                    new QueryParamML(ParamTypeML.Guid, dAtt.employee_id),
                                    new QueryParamML(ParamTypeML.Date, dtFor)));

                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteAutoAccrualLeave_OnAttendance,
                                      new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                      new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                      new QueryParamML(ParamTypeML.Guid, dAtt.employee_id),
                                      new QueryParamML(ParamTypeML.Int, dtFor.Year),
                                      new QueryParamML(ParamTypeML.Int, dtFor.Month),
                                      new QueryParamML(ParamTypeML.Int, dtFor.Day)));
                    }
                }
                // Executes every queued command together.
                return DataAccess.SetData(apiData, lstSetData);
            }
            catch (Exception exp)
            {
                // The exception is logged, and its message is returned together with the method
                // name in place of a save result.
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), exp, exp.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnhandledException, "API: SaveUpdate_DailyAttendence" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Queues leave-credit commands into lstSetData without running them; the caller writes
        /// them with its own batch. It does nothing unless the payroll setup's off-compensate mode
        /// is AccruedLeave.
        /// </summary>
        internal static void AccruedLeave_OffCompensate_OnAttendance(APIExtendedData apiData, string emp_id, string EarnedLeaveID, DateTime for_date, DateTime inTime, DateTime outTime, DateTime dtShiftIn, DateTime dtShiftOut, List<SetDataInfo> lstSetData)
        {
            if (ServerStatic.GetHRPayrollOthersSetup(apiData).off_compensate_mode != ABOffCompensateMode.AccruedLeave)
            {
                return;
            }
            string query = "";
            // An empty id triggers the same earned-leave lookup as the batch save, so the method
            // also works when called without a preloaded id.
            if (string.IsNullOrWhiteSpace(EarnedLeaveID))
            {
                DataSet dsMisc = FABDataService.GetMisc(apiData, "Select id from mst_employee_leave " +
                                                                 " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                                                                 " and leave_type = " + AbLeaveType.EarnedLeave.GetHashCode() +
                                                                 " order by code", DatabaseType.Online, out query, true);
                if (!AbValidateData.IsNotValidDataSet(dsMisc))
                {
                    EarnedLeaveID = ABConvert.ToString(dsMisc.Tables[0].Rows[0]["id"]);
                }

            }
            // Any earlier automatic credit for this employee and day is deleted first. Saving a
            // day again therefore replaces its credit instead of adding a second one, and a day
            // that no longer qualifies loses the credit it had.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteAutoAccrualLeave_OnAttendance,
                                                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                       new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                       new QueryParamML(ParamTypeML.Guid, emp_id),
                                                       new QueryParamML(ParamTypeML.Int, for_date.Year),
                                                       new QueryParamML(ParamTypeML.Int, for_date.Month),
                                                       new QueryParamML(ParamTypeML.Int, for_date.Day)));

            // A missing punch ends processing right after the delete, so such a day keeps no
            // credit.
            if (inTime == ABConvert.DBMinimumDate || outTime == ABConvert.DBMinimumDate)
            {
                return;
            }
            // A day with less than 240 minutes (four hours) between the punches, as GetMinutes
            // computes them, earns nothing.
            if (GetMinutes(outTime, inTime) < 240)
            {
                return;
            }
            // Only weekly off days, company holidays and the employee's roster holidays earn a
            // credit.
            if (!IsDayTypeOff(apiData, for_date, emp_id))
            {
                return;
            }

            // Adds the minutes between the shift and the punches at both ends of the day. A
            // combined total over 120 minutes (two hours) halves the credit; for example, 90
            // minutes gives 1 day, exactly 120 still gives 1 day, and 150 gives 0.5.
            int TotalMins = GetMinutes(inTime, dtShiftIn) + GetMinutes(dtShiftOut, outTime);
            double qty = 1;
            if (TotalMins > 120)
            {
                qty = 0.5;
            }
            // The credit is stored as an approved debit leave transaction on the earned leave,
            // tagged "AttendanceAuto" with the Daily_Attendence voucher type. It uses one new GUID
            // for the row and a second new GUID in the slot after the type.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveTransaction,
                              new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                              new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                              new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                              new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                              new QueryParamML(ParamTypeML.Guid, emp_id),
                              new QueryParamML(ParamTypeML.Guid, EarnedLeaveID),
                              new QueryParamML(ParamTypeML.Date, for_date),
                              new QueryParamML(ParamTypeML.Int, AbMenuMaster.Daily_Attendence.GetHashCode()),
                              new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                              new QueryParamML(ParamTypeML.String, "AttendanceAuto",45),
                              new QueryParamML(ParamTypeML.Decimal, qty),
                              new QueryParamML(ParamTypeML.Int, AbDebitCredit.Debit.GetHashCode()),
                              new QueryParamML(ParamTypeML.Int, 0),
                              new QueryParamML(ParamTypeML.Int, AbApprovalStatus.Approved.GetHashCode())));
        }

        /// <summary>
        /// Returns true when the date is a configured weekly off, a company holiday or a roster
        /// holiday of this employee. The checks stop at the first match, so the holiday queries run
        /// only when the weekday test fails.
        /// </summary>
        private static bool IsDayTypeOff(APIExtendedData apiData, DateTime for_date, string emp_id)
        {
            string query = "";
            AbIHRPayrollOthers info = ServerStatic.GetHRPayrollOthersSetup(apiData);
            // DayOfWeek runs from 0 for Sunday to 6 for Saturday, so adding 1 compares on a 1-to-7
            // scale. For example, a Wednesday (3) matches a weekly-off value of 4.
            if (for_date.DayOfWeek.GetHashCode() + 1 == info.first_weekly_off.GetHashCode() || for_date.DayOfWeek.GetHashCode() + 1 == info.second_weekly_off.GetHashCode())
            {
                return true;
            }
            // Company holidays match on the year, month and day of for_date separately, so a time
            // part on the stored date does not block a match.
            if (!AbValidateData.IsNotValidDataSet(FABDataService.GetMisc(apiData, "select id from mst_holidays_detail " +
                                                                                  " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                                                                                  " and year(for_date) = " + for_date.Year +
                                                                                  " and month(for_date) = " + for_date.Month +
                                                                                  " and day(for_date) = " + for_date.Day, DatabaseType.Online, out query, true)))
            {
                return true;
            }
            // Roster holidays use the same date match but are also limited to this employee.
            if (!AbValidateData.IsNotValidDataSet(FABDataService.GetMisc(apiData, "select id from mst_roster_holidays " +
                                                                                 " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                                                                                 " and emp_id = '" + emp_id + "' " +
                                                                                 " and year(for_date) = " + for_date.Year +
                                                                                 " and month(for_date) = " + for_date.Month +
                                                                                 " and day(for_date) = " + for_date.Day, DatabaseType.Online, out query, true)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds text of " and ..." conditions for HR pay queries. The caller appends it after an
        /// existing WHERE clause, and that query must use the aliases emp and posting.
        /// </summary>
        internal static string GetHRPayFilterCrit(APIExtendedData apiData, ABHRPayFilter filter)
        {
            AbICompanyGeneralSetup CompanyGeneralSetupInfo = ServerStatic.GetCompanyGeneralSetup(apiData);
            string query = string.Empty;
            // Adds the chosen employee ids first, then FABDataService's employee filter for the
            // current user on emp.id.
            query += FABDataService.AddCrit(" and emp.id IN ({0}) ", filter.employees_ids);
            query += FABDataService.GetEmployeeFilter(apiData,"emp.id");
            // The location filter is applied only for multi-location companies; otherwise
            // filter.location_ids is ignored.
            if (CompanyGeneralSetupInfo.is_multi_location)
            {
                query += FABDataService.AddCrit(" and posting.branch_id IN ({0}) ", filter.location_ids);
            }
            query += FABDataService.AddCrit(" and posting.department_id IN ({0}) ", filter.department_ids);
            query += FABDataService.AddCrit(" and posting.designation_id IN ({0}) ", filter.designation_ids);
            // Both adds no salary or wages condition. Any other value compares emp.salary_wages
            // with the enum's integer value.
            if (filter.salary_wages != ABSalaryWages.Both)
            {
                query += " and emp.salary_wages = " + filter.salary_wages.GetHashCode();
            }
            return query;
        }
    }
}
