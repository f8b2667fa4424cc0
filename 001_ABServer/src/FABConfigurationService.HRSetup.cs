/*
 * Reads and stores a company's payroll setup (other settings, overtime, statutory rules, salary
 * components), its logo and its integration configuration. Each Display_ method runs one
 * online-database query through DataAccess.GetData, keyed by company. It maps the first row into
 * an AbI object, or every row in the salary case, and returns that object as JSON inside an
 * ABServiceRetObject. Query errors come back as EXCEPTION with the error text, and thrown
 * exceptions are logged and returned with the method name. Each SaveUpdate_ method checks its
 * input and then only appends SetDataInfo statements to the caller's lstSetData, so a rejected
 * input queues nothing. The statutory, overtime and others saves then call a ServerStatic reset
 * for the company.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;
using System.Reflection;
using MySql.Data.MySqlClient;
using Integration;

namespace ABServer
{
    static partial class FABConfigurationService
    {
        #region AbConfiguration        
        /// <summary>
        /// Returns the company's stored logo bytes in DocumentFile. The result object starts as
        /// EXCEPTION with the text Error, and it only becomes OK through ReturnOK once the row has
        /// been read, so every early return builds its own result.
        /// </summary>
        internal static ABServiceRetObject Display_CompanyImage(APIExtendedData apiData, string company_id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.EXCEPTION, "Error");

            try
            {
                // This check sits inside the try, unlike in the other Display methods, but it
                // still returns before any query runs. Only null is rejected here; an empty or
                // malformed id goes on to the query.
                if (company_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }

                string error = String.Empty;
                // The id is bound as a Guid parameter. GetData reports failures through the out
                // error string, which is checked before the data set is used.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetCompanyImage, out error,
                    new QueryParamML(ParamTypeML.Guid, company_id));

                if (!String.IsNullOrWhiteSpace(error))
                { return new ABServiceRetObject(APIReturnCode.EXCEPTION, error); }

                // A missing row is not an error here: the call returns OK with the message
                // CompanyInformationNotExist and leaves DocumentFile unset.
                if (ABConvert.IsEmptyDataSet(ds))
                { return new ABServiceRetObject(APIReturnCode.OK, "CompanyInformationNotExist"); }

                DataRow dr = ds.Tables[0].Rows[0];

                // The as cast yields null when the column value is not a byte array, such as a
                // database NULL. In that case a company row without a logo still returns OK, with
                // a null DocumentFile.
                retObject.DocumentFile = dr["company_logo"] as byte[];

                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                // The log call passes null instead of apiData. The caller then receives EXCEPTION,
                // with the method name and the exception message on separate lines.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.EXCEPTION, "API: "
                  + nameof(Display_CompanyImage) + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion
        #region HR PayrollOthers
        /// <summary>
        /// Reads the company's single 'others' payroll row and its two custom-field lists into one
        /// AbIHRPayrollOthers, which is returned as JSON.
        /// </summary>
        internal static ABServiceRetObject Display_HROtherSetup(APIExtendedData apiData, string company_id)
        {
            // This check runs before the try, so a null id returns INVALIDINPUT without touching
            // the database or the logger.
            if (company_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.EXCEPTION, "Error");

            try
            {
                string error = String.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetHRPayrollOthers, out error,
                    new QueryParamML(ParamTypeML.Guid, company_id));

                if (!String.IsNullOrWhiteSpace(error))
                { return new ABServiceRetObject(APIReturnCode.EXCEPTION, error); }

                AbIHRPayrollOthers others = new AbIHRPayrollOthers();
                // When there is no row the method still answers OK. It returns a new
                // AbIHRPayrollOthers with its default values rather than a not-exist message, and
                // it does not load the custom fields.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    retObject.JsonDataTable = ABConvert.ClassToJson(others);
                    return AbGeneralFunction.ReturnOK(retObject);
                }

                DataRow dr = ds.Tables[0].Rows[0];

                // Integer columns are cast straight to their enums. A stored number with no
                // matching member passes through as that raw value rather than failing.
                others.attendance = (ABAttendance)ABConvert.ToInt32(dr["attendance"]);
                others.leave_deduction_based_on = (ABLeaveDeductionBasedOn)ABConvert.ToInt32(dr["leave_deduction_based_on"]);
                others.no_of_days = ABConvert.ToInt32(dr["no_of_days"]);
                others.suppress_wo_holiday_for = (ABPaySuppressHolidayWOffFor)ABConvert.ToInt32(dr["suppress_wo_holiday_for"]);
                others.payroll_cutoff_date = ABConvert.ToInt32(dr["payroll_cutoff_date"]);
                others.first_weekly_off = (ABDayOfWeek)ABConvert.ToInt32(dr["first_weekly_off"]);
                others.second_weekly_off = (ABDayOfWeek)ABConvert.ToInt32(dr["second_weekly_off"]);
                others.timesheet_input_mode = (ABTimesheetInputMode)ABConvert.ToInt32(dr["timesheet_input_mode"]);
                others.timesheet_billing_option = (ABTimesheetBillingOption)ABConvert.ToInt32(dr["timesheet_billing_option"]);
                others.off_compensate_mode = (ABOffCompensateMode)ABConvert.ToInt32(dr["off_compensate_mode"]);
                others.attendance_integration_db_type = (ABAttendanceIntegrationDBType)ABConvert.ToInt32(dr["attendance_integration_db_type"]);
                others.salary_posting_branch = (ABSalaryPostingBranch)ABConvert.ToInt32(dr["salary_posting_branch"]);
                others.salary_allocation_project_attributes = ABConvert.ToString(dr["salary_allocation_project_attributes"]);
                others.applicable_project_attributes_in_timesheet = ABConvert.ToString(dr["applicable_project_attributes_in_timesheet"]);
                // The Employee and Timesheet custom fields come from two separate GetCustomField
                // calls, made only after the main row was found.
                others.employee_master_udf = GetCustomField(apiData, retObject, company_id, ABCustomFieldsType.Employee);
                others.timesheet_attribute = GetCustomField(apiData, retObject, company_id, ABCustomFieldsType.Timesheet);

                retObject.JsonDataTable = ABConvert.ClassToJson(others);

                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.EXCEPTION, "API: "
                  + nameof(Display_HROtherSetup) + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #region HR PayrollOvertime
        /// <summary>
        /// Returns the company's overtime rules. Unlike the others and statutory reads, an empty
        /// result returns OK with the message HRPayrollOvertimeNotExist and no JsonDataTable, so
        /// the caller sees a message instead of a default object.
        /// </summary>
        internal static ABServiceRetObject Display_HROvertimeSetup(APIExtendedData apiData, string company_id)
        {
            if (company_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.EXCEPTION, "Error");

            try
            {
                string error = String.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetHRPayrollOvertime, out error,
                    new QueryParamML(ParamTypeML.Guid, company_id));

                if (!String.IsNullOrWhiteSpace(error))
                { return new ABServiceRetObject(APIReturnCode.EXCEPTION, error); }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    retObject.ReturnCode = APIReturnCode.OK;
                    retObject.Message = "HRPayrollOvertimeNotExist";
                    return retObject;
                }

                AbIHRPayrollOvertime overtime = new AbIHRPayrollOvertime();
                DataRow dr = ds.Tables[0].Rows[0];

                // Flags are stored as integers, and only exactly 1 maps to true, so 0, 2 or any
                // other value reads as false. minimum_ot_hours is read as a double, although
                // SaveUpdate_HROvertimeSetup binds it as a Decimal parameter.
                overtime.ot_applicable = ABConvert.ToInt32(dr["ot_applicable"]) == 1;
                overtime.minimum_ot_hours = ABConvert.ToDouble(dr["minimum_ot_hours"]);
                overtime.overtime_for = (ABOverTimeEnum)ABConvert.ToInt32(dr["overtime_for"]);
                overtime.negative_ot = (ABNegativeOverTimeEnum)ABConvert.ToInt32(dr["negative_ot"]);
                overtime.hours_per_month = ABConvert.ToInt32(dr["hours_per_month"]);
                overtime.roundoff = (AbRoundOffTypes)ABConvert.ToInt32(dr["roundoff"]);

                retObject.JsonDataTable = ABConvert.ClassToJson(overtime);

                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.EXCEPTION, "API: "
                  + nameof(Display_HROvertimeSetup) + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #region HR PayrollStatutory
        /// <summary>
        /// Combines two sources into one result. The company's own statutory switches and
        /// calculation strings come from the database. The ESI, PF and LWF rates come from the rule
        /// that applies on effective_from for the company's country.
        /// </summary>
        internal static ABServiceRetObject Display_HRStatutorySetup(APIExtendedData apiData, string company_id, string effective_from)
        {
            if (company_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.EXCEPTION, "Error");

            try
            {
                string error = String.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetHRPayrollStatutory, out error,
                    new QueryParamML(ParamTypeML.Guid, company_id));

                if (!String.IsNullOrWhiteSpace(error))
                { return new ABServiceRetObject(APIReturnCode.EXCEPTION, error); }

                AbIHRPayrollStatutory statutory = new AbIHRPayrollStatutory();

                // When no row is stored, the default object is returned as OK and the rule lookup
                // is skipped, so every rate field keeps its default.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    retObject.JsonDataTable = ABConvert.ClassToJson(statutory);
                    return AbGeneralFunction.ReturnOK(retObject);
                }

                DataRow dr = ds.Tables[0].Rows[0];
                // Each _applicable column becomes true only for the value 1, and the three
                // calculation columns are copied as strings.
                statutory.esi_applicable = ABConvert.ToInt32(dr["esi_applicable"]) == 1;
                statutory.esi_calculation = ABConvert.ToString(dr["esi_calculation"]);
                statutory.pf_applicable = ABConvert.ToInt32(dr["pf_applicable"]) == 1;
                statutory.pf_calculation = ABConvert.ToString(dr["pf_calculation"]);
                statutory.vpf_applicable = ABConvert.ToInt32(dr["vpf_applicable"]) == 1;
                statutory.pf_admin_charges_part_of_ctc = ABConvert.ToInt32(dr["pf_admin_charges_part_of_ctc"]) == 1;
                statutory.lwf_applicable = ABConvert.ToInt32(dr["lwf_applicable"]) == 1;
                statutory.tds_applicable = ABConvert.ToInt32(dr["tds_applicable"]) == 1;
                statutory.tds_roundoff = (AbRoundOffTypes)ABConvert.ToInt32(dr["tds_roundoff"]);
                statutory.pt_applicable = ABConvert.ToInt32(dr["pt_applicable"]) == 1;
                statutory.pt_roundoff = (AbRoundOffTypes)ABConvert.ToInt32(dr["pt_roundoff"]);
                statutory.pt_calculation = ABConvert.ToString(dr["pt_calculation"]);

                // The rule is chosen by two inputs: effective_from parsed as a date, and the
                // country from the company's basic setup read through ServerStatic. These rate
                // fields are only read here; SaveUpdate_HRStatutorySetup does not write them back.
                ABHR_PFRule rule = FABHRPayroll.GetHR_PFRule(ABConvert.ToDateTimeFromString(effective_from), ServerStatic.GetCompanyBasicSetup(apiData).address.country);
                statutory.esi_max_amount = rule.esi_max_amount;
                statutory.esi_roundoff = rule.esi_roundoff;
                statutory.esi_rate_employee_per = rule.esi_rate_employee_per;
                statutory.esi_rate_employer_per = rule.esi_rate_employer_per;
                statutory.esi_rate_minimum = rule.esi_rate_minimum;
                statutory.pf_max_amount = rule.pf_max_amount;
                statutory.pf_roundoff = rule.pf_roundoff;
                statutory.pf_rate_accno1_employee_per = rule.pf_rate_accno1_employee_per;
                statutory.pf_rate_accno1_employer_per = rule.pf_rate_accno1_employer_per;
                statutory.pf_rate_accno1_minimum = rule.pf_rate_accno1_minimum;
                statutory.pf_rate_accno2_employer_per = rule.pf_rate_accno2_employer_per;
                statutory.pf_rate_accno2_minimum = rule.pf_rate_accno2_minimum;
                statutory.pf_rate_accno10_employer_per = rule.pf_rate_accno10_employer_per;
                statutory.pf_rate_accno10_minimum = rule.pf_rate_accno10_minimum;
                statutory.pf_rate_accno21_employer_per = rule.pf_rate_accno21_employer_per;
                statutory.pf_rate_accno21_minimum = rule.pf_rate_accno21_minimum;
                statutory.pf_rate_accno22_employer_per = rule.pf_rate_accno22_employer_per;
                statutory.pf_rate_accno22_minimum = rule.pf_rate_accno22_minimum;
                statutory.lwf_max_amount = rule.lwf_max_amount;
                // The employee PF share is the account 1 employee rate alone. The employer share
                // is the sum of the employer rates for accounts 1, 2, 10, 21 and 22. For example,
                // rates of 3, 1, 8, 0.5 and 0 give pf_employer_per = 12.5.
                statutory.pf_employee_per = statutory.pf_rate_accno1_employee_per;
                statutory.pf_employer_per = statutory.pf_rate_accno1_employer_per + statutory.pf_rate_accno2_employer_per + statutory.pf_rate_accno10_employer_per +
                    statutory.pf_rate_accno21_employer_per + statutory.pf_rate_accno22_employer_per;

                retObject.JsonDataTable = ABConvert.ClassToJson(statutory);

                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.EXCEPTION, "API: "
                  + nameof(Display_HRStatutorySetup) + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion
        #region Integration config
        /// <summary>
        /// Looks up one stored integration configuration for the caller's company, taken from
        /// apiData.company_id rather than a parameter, and for the given integration type. It
        /// reports the stored value and a status of NotExist, Success or Fail.
        /// </summary>
        internal static ABServiceRetObject Display_Integration_Config(APIExtendedData apiData, string bank_id, string user_id, AbIntegrationType IntType)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.EXCEPTION, "Error");

            try
            {
                string error = String.Empty;
                // Holds the extra conditions added to the query text. It stays empty for any type
                // not listed below, so those types match on company and type only.
                string querySubType = "";

                // Unlike the company id and type, this fragment is passed as a ReplaceInQuery
                // parameter. Its values go through ABConvert.ToGuid and MySqlHelper.EscapeString
                // before joining the text. It starts with ' and' so that it follows the query's
                // existing conditions.
                if (IntType == AbIntegrationType.ICICI || IntType == AbIntegrationType.HDFC || IntType == AbIntegrationType.ICICI_BLACKBOX
                    || IntType == AbIntegrationType.AXIS || IntType == AbIntegrationType.AXIS_BLACKBOX)
                {
                    // Bank integrations always filter by both bank and user. A null user_id
                    // becomes an empty string, so the filter matches rows stored with an empty
                    // user rather than dropping the user condition. A setup saved without a bank
                    // (a company-wide payout account) is kept with no bank id.
                    querySubType += (string.IsNullOrWhiteSpace(bank_id) ? " and bank_id is null" : " and bank_id = '" + ABConvert.ToGuid(bank_id) + "'")
                        + " and user_id = '" + MySqlHelper.EscapeString(user_id ?? "") + "' ";
                }
                else if (IntType == AbIntegrationType.Tally || IntType == AbIntegrationType.Encryption
                    || IntType == AbIntegrationType.Shopify || IntType == AbIntegrationType.WooCommerce)
                {
                    // For these types a blank user_id adds no user filter at all, so the first row
                    // returned for the company and type is used. A shop's setup is kept under the
                    // shop's name as its user.
                    if (!String.IsNullOrWhiteSpace(user_id))
                    {
                        querySubType += " and user_id = '" + MySqlHelper.EscapeString(user_id) + "' ";
                    }
                }

                // The integration type is passed as the number returned by GetHashCode on the
                // enum.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_Integration_Config, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, IntType.GetHashCode()),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, querySubType));

                if (!String.IsNullOrWhiteSpace(error))
                { return new ABServiceRetObject(APIReturnCode.EXCEPTION, error); }

                // The response starts as NotExist with an empty config_value, and that is exactly
                // what an empty result returns.
                AbIIntegrationConfigResponse theClass = new AbIIntegrationConfigResponse();
                theClass.status = AbIntegrationConfigStatus.NotExist;
                theClass.config_value = "";

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    retObject.ReturnCode = APIReturnCode.OK;
                    retObject.JsonDataTable = ABConvert.ClassToJson(theClass);
                    return retObject;
                }

                // If several rows match, for example when no user filter was added, only the first
                // row returned is used.
                DataRow dr = ds.Tables[0].Rows[0];
                theClass.config_value = ABConvert.ToString(dr["config_value"]);
                // The status column is compared as text against the names of AbICICI_Text.Success
                // and Failure, for every integration type. Any other text, including an empty one,
                // leaves the status as NotExist even though a row and its config_value were found.
                if (ABConvert.ToString(dr["status"]) == AbICICI_Text.Success.ToString())
                {
                    theClass.status = AbIntegrationConfigStatus.Success;
                }
                else if (ABConvert.ToString(dr["status"]) == AbICICI_Text.Failure.ToString())
                {
                    theClass.status = AbIntegrationConfigStatus.Fail;
                }

                retObject.JsonDataTable = ABConvert.ClassToJson(theClass);

                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.EXCEPTION, "API: "
                  + nameof(Display_Integration_Config) + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region HR PayrollSalary
        /// <summary>
        /// Returns every salary component row for the company as a JSON list of AbIHRPayrollSalary,
        /// in the order the query returns them. An empty result gives OK with the message
        /// HRPayrollSalaryNotExist and no list.
        /// </summary>
        internal static ABServiceRetObject Display_HRSalarySetup(APIExtendedData apiData, string company_id)
        {
            if (company_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.EXCEPTION, "Error");

            try
            {
                string error = String.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetHRPayrollSalary, out error,
                    new QueryParamML(ParamTypeML.Guid, company_id));

                if (!String.IsNullOrWhiteSpace(error))
                { return new ABServiceRetObject(APIReturnCode.EXCEPTION, error); }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    retObject.ReturnCode = APIReturnCode.OK;
                    retObject.Message = "HRPayrollSalaryNotExist";
                    return retObject;
                }

                List<AbIHRPayrollSalary> salary = new List<AbIHRPayrollSalary>();

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbIHRPayrollSalary theClass = new AbIHRPayrollSalary();
                    theClass.add_deduct = (ABBillSetupAddDeduct)ABConvert.ToInt32(dr["add_deduct"]);
                    theClass.alias = ABConvert.ToString(dr["alias"]);
                    // seq is read from the sequence column, which SaveUpdate_HRSalarySetup fills
                    // with 1, 2, 3 and so on by list position.
                    theClass.seq = ABConvert.ToInt32(dr["sequence"]);
                    theClass.description = ABConvert.ToString(dr["description"]);
                    theClass.editable = ABConvert.ToInt32(dr["editable"]) == 1;
                    theClass.presence_dependent = ABConvert.ToInt32(dr["presence_dependent"]) == 1;
                    theClass.roundoff = (AbRoundOffTypes)ABConvert.ToInt32(dr["roundoff"]);
                    theClass.salary_component = (ABSalaryComoponentType)ABConvert.ToInt32(dr["salary_component"]);
                    theClass.taxable = ABConvert.ToInt32(dr["taxable"]) == 1;
                    // Each posting ledger is filled from an id column and a name column, while
                    // SaveUpdate_HRSalarySetup stores only the id.
                    theClass.salary_posting_gl.SetValue(ABConvert.ToString(dr["salary_posting_gl_id"]),
                        ABConvert.ToString(dr["salary_posting_gl_name"]));
                    theClass.wages_posting_gl.SetValue(ABConvert.ToString(dr["wages_posting_gl_id"]),
                        ABConvert.ToString(dr["wages_posting_gl_name"]));

                    salary.Add(theClass);
                }

                retObject.JsonDataTable = ABConvert.ClassToJson(salary);

                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.EXCEPTION, "API: "
                  + nameof(Display_HRSalarySetup) + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces a company's whole list of salary components. All checks finish before anything
        /// is queued, so a rejected list adds nothing to lstSetData.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_HRSalarySetup(APIExtendedData apiData, string enterprise_id,
            string company_id, List<AbIHRPayrollSalary> salary, List<SetDataInfo> lstSetData)
        {
            if (enterprise_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }
            if (company_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }
            if (salary == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : salary"); }
            // At most 10 components are accepted: a list of 10 passes and a list of 11 is
            // rejected. An empty list passes and queues only the delete, which clears the
            // company's components.
            if (salary.Count > 10) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "only 10 components allowed"); }

            List<string> aliases = new List<string>();

            // Aliases must be unique regardless of case because they are compared in upper case.
            // Basic followed by BASIC is rejected, and the message shows BASIC. The stored alias
            // keeps its original case.
            foreach (AbIHRPayrollSalary each in salary)
            {
                string AliasUpper = each.alias.ToUpper();
                if (aliases.Contains(AliasUpper))
                    return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, String.Format("Alias '{0}' Repeat in the list", AliasUpper));
                aliases.Add(AliasUpper);
            }

            // The delete for the enterprise and company is queued before the inserts. If the
            // caller runs the list in order, the new rows then replace the old ones instead of
            // being added to them.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteHRPayrollSalary,
                  new QueryParamML(ParamTypeML.Guid, enterprise_id), new QueryParamML(ParamTypeML.Guid, company_id)));

            // Sequence numbers come from list position, starting at 1, and any seq value on the
            // incoming items is ignored. For example, three items get 1, 2 and 3.
            int seq = 1;

            foreach (AbIHRPayrollSalary each in salary)
            {
                // Each row gets a new Guid and the current local time. The description is given
                // length 45 and the alias length 5. Enums go in as their GetHashCode numbers and
                // booleans as 1 or 0.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveHRPayrollSalary,
                  new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                  new QueryParamML(ParamTypeML.Guid, enterprise_id), new QueryParamML(ParamTypeML.Guid, company_id),
                  new QueryParamML(ParamTypeML.String, each.description, 45), new QueryParamML(ParamTypeML.String, each.alias, 5),
                  new QueryParamML(ParamTypeML.Int, each.add_deduct.GetHashCode()), new QueryParamML(ParamTypeML.Int, each.editable ? 1 : 0),
                  new QueryParamML(ParamTypeML.Int, each.presence_dependent ? 1 : 0), new QueryParamML(ParamTypeML.Int, each.roundoff.GetHashCode()),
                  new QueryParamML(ParamTypeML.Int, each.salary_component.GetHashCode()), new QueryParamML(ParamTypeML.Int, each.taxable ? 1 : 0),
                  new QueryParamML(ParamTypeML.Int, seq),
                  new QueryParamML(ParamTypeML.Guid, each.salary_posting_gl.id), new QueryParamML(ParamTypeML.Guid, each.wages_posting_gl.id)));

                seq++;
            }

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }
        #endregion

        /// <summary>
        /// Queues one insert of the company's statutory settings, with no delete queued before it.
        /// Only the _applicable flags, the TDS and PT round-off choices and the three calculation
        /// strings are written. The rate fields that Display_HRStatutorySetup fills from the PF
        /// rule are not stored.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_HRStatutorySetup(APIExtendedData apiData, string enterprise_id,
            string company_id, AbIHRPayrollStatutory statutory, List<SetDataInfo> lstSetData)
        {
            if (enterprise_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }
            if (company_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }
            if (statutory == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : statutory"); }

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveHRPayrollStatutory,
                  new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                  new QueryParamML(ParamTypeML.Guid, enterprise_id), new QueryParamML(ParamTypeML.Guid, company_id),
                   new QueryParamML(ParamTypeML.Int, statutory.esi_applicable ? 1 : 0),
                   new QueryParamML(ParamTypeML.String, statutory.esi_calculation, 45),
                   new QueryParamML(ParamTypeML.Int, statutory.pf_applicable ? 1 : 0),
                   new QueryParamML(ParamTypeML.String, statutory.pf_calculation, 45),
                   new QueryParamML(ParamTypeML.Int, statutory.lwf_applicable ? 1 : 0),
                   new QueryParamML(ParamTypeML.Int, statutory.tds_applicable ? 1 : 0),
                   new QueryParamML(ParamTypeML.Int, statutory.tds_roundoff.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, statutory.pt_applicable ? 1 : 0),
                   new QueryParamML(ParamTypeML.Int, statutory.pt_roundoff.GetHashCode()),
                   new QueryParamML(ParamTypeML.String, statutory.pt_calculation, 45),
                   new QueryParamML(ParamTypeML.Int, statutory.vpf_applicable ? 1 : 0),
                   new QueryParamML(ParamTypeML.Int, statutory.pf_admin_charges_part_of_ctc ? 1 : 0)));

            // This reset is called as soon as the insert is queued, before the caller has run the
            // list, and it takes only the company id.
            ServerStatic.ResetHRPayrollStatutorySetup(company_id);

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Queues one insert of the company's overtime rules, after checking that the ids and the
        /// overtime object are present.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_HROvertimeSetup(APIExtendedData apiData, string enterprise_id,
            string company_id, AbIHRPayrollOvertime overtime, List<SetDataInfo> lstSetData)
        {
            if (enterprise_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }
            if (company_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }
            if (overtime == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }

            // Hours per month must be non-zero when overtime applies. When ot_applicable is false,
            // a zero is accepted and stored as it is.
            if (overtime.ot_applicable && overtime.hours_per_month == 0)
            { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : Hours/Month cannot be zero if overtime applicable"); }

            // minimum_ot_hours is bound as a Decimal, the enums as their GetHashCode numbers and
            // ot_applicable as 1 or 0.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveHRPayrollOverTime,
                  new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                  new QueryParamML(ParamTypeML.Guid, enterprise_id), new QueryParamML(ParamTypeML.Guid, company_id),
                   new QueryParamML(ParamTypeML.Int, overtime.ot_applicable ? 1 : 0),
                   new QueryParamML(ParamTypeML.Decimal, overtime.minimum_ot_hours),
                   new QueryParamML(ParamTypeML.Int, overtime.overtime_for.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, overtime.negative_ot.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, overtime.hours_per_month),
                   new QueryParamML(ParamTypeML.Int, overtime.roundoff.GetHashCode())));

            ServerStatic.ResetHRPayrollOvertimeSetup(company_id);

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Queues the 'others' payroll row for the company and then its two custom-field lists, all
        /// onto the same lstSetData. It then calls ServerStatic.ResetHRPayrollOthersSetup for the
        /// company.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_HROtherSetup(APIExtendedData apiData, string enterprise_id,
            string company_id, AbIHRPayrollOthers others, List<SetDataInfo> lstSetData)
        {
            if (enterprise_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }
            if (company_id == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : company_id"); }
            if (others == null) { return new ABServiceRetObject(APIReturnCode.INVALIDINPUT, "Invalid Input : others"); }

            // The two project-attribute strings are bound without a length, unlike the
            // 45-character strings in the statutory and salary saves. Enums are bound as their
            // GetHashCode numbers.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveHRPayrollOthers,
                  new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                  new QueryParamML(ParamTypeML.Guid, enterprise_id), new QueryParamML(ParamTypeML.Guid, company_id),
                   new QueryParamML(ParamTypeML.Int, others.attendance.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, others.leave_deduction_based_on.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, others.no_of_days),
                   new QueryParamML(ParamTypeML.Int, others.suppress_wo_holiday_for.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, others.payroll_cutoff_date),
                   new QueryParamML(ParamTypeML.Int, others.first_weekly_off.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, others.second_weekly_off.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, others.timesheet_input_mode.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, others.off_compensate_mode.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, others.attendance_integration_db_type.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, others.timesheet_billing_option.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, others.salary_posting_branch.GetHashCode()),
                   new QueryParamML(ParamTypeML.String, others.salary_allocation_project_attributes),
                   new QueryParamML(ParamTypeML.String, others.applicable_project_attributes_in_timesheet)));

            // Employee custom fields are queued first and Timesheet fields second, both after the
            // others row and into the same lstSetData.
            SaveCustomField(apiData, enterprise_id, company_id, others.employee_master_udf, ABCustomFieldsType.Employee, lstSetData);
            SaveCustomField(apiData, enterprise_id, company_id, others.timesheet_attribute, ABCustomFieldsType.Timesheet, lstSetData);

            ServerStatic.ResetHRPayrollOthersSetup(company_id);

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        private partial class tax_info
        {
            /// <summary>
            /// These are the fields of a private nested holder of tax rates. It keeps separate
            /// central and state GST rates, three gh_ rates, and ghana_mapping_type as an
            /// ABMappingType.
            /// </summary>
            internal ABMappingType ghana_mapping_type;
            internal string name;
            internal string code;
            internal double rate;
            internal double central_gst_rate;
            internal double state_gst_rate;
            internal double gh_get_fund_rate;
            internal double gh_nhil_rate;
            internal double gh_covid_rate;
        }
    }
}
