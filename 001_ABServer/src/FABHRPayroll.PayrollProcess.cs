/*
 * Builds the monthly payroll grid for one company. Display_PayrollProcess first validates the
 * month filter and checks view permission. It then loads the statutory, salary-component, overtime
 * and company setups and runs a display or a process query, chosen by filter.is_process. In
 * display mode the query rows come back with only a status column and an empty prof_tax_json
 * column added. In process mode each employee row is recomputed in place: prorated components,
 * outstanding advances, overtime, ESI, PF, LWF, profession tax and net payable, before the table
 * is serialised to JSON. GetHR_PFRule and GetHR_ITRule return rate objects filled from fixed
 * values picked by date, country code or year.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ABServer
{
    internal static partial class FABHRPayroll
    {
        #region Other Information

        /// <summary>
        /// Returns the payroll rows for filter.month/filter.year as JSON in ret.JsonDataTable. On a
        /// validation, permission, query or empty-result problem it returns early with a
        /// non-success code. Any exception inside the try is logged and returned as Failed with the
        /// method name and message, so a throw in one employee's calculation fails the whole month.
        /// </summary>
        internal static ABServiceRetObject Display_PayrollProcess(ABHRPayFilter filter)
        {
            // The checks run before anything else, so a bad filter never reaches the database.
            // Year 2000 itself is rejected, as is any month outside 1..12; for example, month 13
            // returns InvalidData naming filter.month.
            if (filter == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Data: filter"); }
            if (filter.year <= 2000) { return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Data: filter.year"); }
            if (filter.month < 1 || filter.month > 12) { return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Data: filter.month"); }
            // ret starts as Failed so that any early return before a successful step still reports
            // failure.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Failed, "Error"); try
            {
                // If GetExtendedData yields null, ret is returned as it stands, still carrying the
                // Failed code set above.
                APIExtendedData extData = APIExtendedData.GetExtendedData(ret, false, ""); if (extData == null) { return ret; }
                // ret is replaced by the permission result; only Success lets processing continue,
                // and any other code goes straight back to the caller.
                ret = FABConfigurationService.CheckForUserPermission(extData, AbMenuMaster.frm_hr_payroll_process, AbDocumentRightBasedAction.View); if (ret.ReturnCode != APIReturnCode.Success) { return ret; }

                // The statutory setup is requested for the month-end date of the filter month. If
                // that call does not succeed, statutory keeps the freshly constructed default
                // object, so every ESI/PF flag and rate read later comes from its defaults instead
                // of failing the call.
                AbIHRPayrollStatutory statutory = new AbIHRPayrollStatutory();  ret = FABConfigurationService.Display_HRStatutorySetup(extData, extData.company_id, ABConvert.ToDateTimeString(ABConvert.ToMonthEndDate(filter.year, filter.month))); if (ret.ReturnCode == APIReturnCode.Success) { statutory = ABConvert.JsonToClass(typeof(AbIHRPayrollStatutory), ret.JsonDataTable) as AbIHRPayrollStatutory; }
                // These setups are loaded once and shared by every employee row below. They are
                // dereferenced without null checks, so each call must return an object.
                List<AbIHRPayrollSalary> payrollsalary_misc = ServerStatic.GetHRPayrollSalarySetup(extData);
                AbIHRPayrollOvertime payrollovertime = ServerStatic.GetHRPayrollOvertimeSetup(extData);
                AbICompanyGeneralSetup generalSetup = ServerStatic.GetCompanyGeneralSetup(extData);
                AbICompanyBasicInformation basicSetup = ServerStatic.GetCompanyBasicSetup(extData);
                AbIFinanceSetup financeSetup = ServerStatic.GetCompanyFinanceSetup(extData);
                if (filter.is_process)
                {
                    // Guards the salary overtime formula below, which divides by hours_per_month.
                    // It applies only in process mode, because display mode computes no overtime.
                    if (payrollovertime.ot_applicable && payrollovertime.hours_per_month == 0) { return new ABServiceRetObject(APIReturnCode.Failed, "Overtime is applicable but Hours/Month is zero. can not continue"); }
                }

                string error = string.Empty;
                // The filter-specific criteria text is built here and passed to the query as a
                // ReplaceInQuery parameter rather than as a bound value.
                string h_critheader = GetHRPayFilterCrit(extData, filter);
                DateTime month_start_date = new DateTime(filter.year, filter.month, 1);
                // month_end_date is the last day of the filter month, for example 2024-02-29 for
                // February 2024.
                DateTime month_end_date = FABDataService.GetLastDate(month_start_date);
                // Steps back one month from the month end and takes the end of that day; only its
                // Month and Year are used. For example, filter 1/2024 gives month end 2024-01-31,
                // then 2023-12-31, so 12 and 2023 are passed.
                DateTime last15dayprevmonth = ABConvert.ToDateTime_DayEnd(month_end_date.AddMonths(-1));
                // An empty Guid here (no liability ledger configured) switches off the advance
                // lookup below.
                Guid liabilitygl = ABConvert.ToGuid(financeSetup.GetDefaultLedger(ABDefaultLedger.mst_gl_payroll_liability).id);
                // Scans the first five ledger document attribute slots for the one bound to the
                // employee master and stores its 1-based position. For example, a match at index 2
                // yields 3, so the advance query reads attribute3_id. Zero means no slot matched.
                int attribute_number_advance = 0; for (int l = 0; l < 5; l++) { if (financeSetup.ledger_document_attribute[l].field_master_type == ABAttributeMasterType.mst_employee) { attribute_number_advance = l + 1; break; } }

                // The same parameter array serves both query subtypes; its order is the order
                // DataAccess.GetData receives the values in.
                QueryParamML[] param = {
                    new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, extData.company_id),
                    new QueryParamML(ParamTypeML.Int, filter.month),
                    new QueryParamML(ParamTypeML.Int, filter.year),
                    new QueryParamML(ParamTypeML.Date, month_start_date),
                    new QueryParamML(ParamTypeML.Date, month_end_date),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, h_critheader),
                    new QueryParamML(ParamTypeML.Int, last15dayprevmonth.Month), new QueryParamML(ParamTypeML.Int, last15dayprevmonth.Year)
                };
                // Process mode runs a different query from display mode, and the columns the
                // process branch reads later (misc1..misc10, paid_factor, paid_days, statutory
                // flags, dob, tds_deduction, vpf_amount and so on) must come from that query.
                DataAccess.GetQuerySubType querytype = filter.is_process ? DataAccess.GetQuerySubType.HRPayrollProcess : DataAccess.GetQuerySubType.HRPayrollDisplay;
                DataSet gl = DataAccess.GetData(extData, DatabaseType.Online, querytype, out error, param);
                // A non-empty error string is checked before the dataset, so a query error is
                // reported as Failed rather than as RecordNotFound.
                if (!string.IsNullOrWhiteSpace(error)) { return new ABServiceRetObject(APIReturnCode.Failed, error); }
                if (ABConvert.IsEmptyDataSet(gl)) { return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found"); }

                // Added in both modes so the JSON always carries prof_tax_json, though only
                // process mode fills it.
                gl.Tables[0].Columns.Add("prof_tax_json");
                if (filter.is_process)
                {
                    // Calculated columns are appended to the query result;
                    // DataColumnCollection.Add throws if the query already returned a column with
                    // the same name. New cells start as DBNull until a step below assigns them.
                    gl.Tables[0].Columns.Add("ot_amount", typeof(Decimal));
                    gl.Tables[0].Columns.Add("leave_salary", typeof(Decimal));
                    gl.Tables[0].Columns.Add("indemnity", typeof(Decimal));
                    gl.Tables[0].Columns.Add("bonus", typeof(Decimal));
                    gl.Tables[0].Columns.Add("loan_deduction", typeof(Decimal));
                    gl.Tables[0].Columns.Add("finance_deduction", typeof(Decimal));

                    gl.Tables[0].Columns.Add("LWFAmount", typeof(Decimal));
                    gl.Tables[0].Columns.Add("LWFEmployerAmount", typeof(Decimal));
                    gl.Tables[0].Columns.Add("LWFPer", typeof(Decimal));
                    gl.Tables[0].Columns.Add("pf_deduction", typeof(Decimal));
                    gl.Tables[0].Columns.Add("lwf_deduction", typeof(Decimal));
                    gl.Tables[0].Columns.Add("pt_deduction", typeof(Decimal));

                    gl.Tables[0].Columns.Add("net_payable", typeof(Decimal));
                    gl.Tables[0].Columns.Add("employer_esi", typeof(Decimal));
                    gl.Tables[0].Columns.Add("employer_pf_total", typeof(Decimal));
                    gl.Tables[0].Columns.Add("employer_pf_ac1", typeof(Decimal));
                    gl.Tables[0].Columns.Add("pf_ac1", typeof(Decimal));
                    gl.Tables[0].Columns.Add("employer_pf_ac10", typeof(Decimal));
                    gl.Tables[0].Columns.Add("employer_pf_ac2", typeof(Decimal));
                    gl.Tables[0].Columns.Add("employer_pf_ac21", typeof(Decimal));
                    gl.Tables[0].Columns.Add("employer_pf_ac22", typeof(Decimal));
                    gl.Tables[0].Columns.Add("lwf_employer", typeof(Decimal));
                    gl.Tables[0].Columns.Add("esi_on", typeof(Decimal));
                    gl.Tables[0].Columns.Add("pf_on", typeof(Decimal));
                    gl.Tables[0].Columns.Add("esi_deduction", typeof(Decimal));
                }

                if (filter.is_process)
                {
                    //Advances
                    if (liabilitygl != Guid.Empty && attribute_number_advance > 0)
                    {
                        // Sums each employee's balance on the payroll liability ledger up to the
                        // month end, counting debit_credit = 0 as positive and the other side as
                        // negative, and keeps only positive balances. The two SQL texts express
                        // the same query; the second uses Access-style syntax (iif, &
                        // concatenation, #date# literals).
                        DataSet advancedset = FABDataService.GetMisc(extData, new Query("" +
                            " Select ifnull(attribute" + attribute_number_advance + "_id, '') as emp_id, " +
                            " sum(case when debit_credit = 0 then amount else -amount end) as advance " +
                            " from et_transaction_master " +
                            " where enterprise_id = '" + extData.enterprise_id + "' and company_id = '" + extData.company_id + "' and gl_id = '" + liabilitygl + "' and vdate <= '" + month_end_date.ToString("yyyy-MM-dd hh:mm:ss") + "' " +
                            " group by ifnull(attribute" + attribute_number_advance + "_id, '') " +
                            " having sum(case when debit_credit = 0 then amount else -amount end) > 0 " +
                            "", "" +
                            " Select (attribute" + attribute_number_advance + "_id & '') as emp_id, " +
                            " sum(iif(debit_credit = 0, amount, -amount)) as advance " +
                            " from et_transaction_master " +
                            " where enterprise_id = '" + extData.enterprise_id + "' and company_id = '" + extData.company_id + "' and gl_id = '" + liabilitygl + "' and vdate <= #" + month_end_date.ToString("MM/dd/yyyy hh:mm:ss") + "# " +
                            " group by (attribute" + attribute_number_advance + "_id & '') " +
                            " having sum(iif(debit_credit = 0, amount, -amount)) > 0 " +
                            ""), DatabaseType.Online, out error, true);
                        // If the advance query returns nothing usable, finance_deduction stays
                        // empty for every row.
                        if (!AbValidateData.IsNotValidDataSet(advancedset))
                        {
                            foreach (DataRow row in gl.Tables[0].Rows)
                            {
                                // Matches rows by employee_id against the attribute value. Only
                                // the first match is used; a row without a match keeps an empty
                                // finance_deduction.
                                DataRow[] found = advancedset.Tables[0].Select("emp_id = '" + row["employee_id"] + "'");
                                if (found != null && found.Length > 0)
                                {
                                    row["finance_deduction"] = found[0]["advance"];
                                }
                            }
                        }
                    }

                    // Each employee row is recomputed independently; the steps inside must run in
                    // this order because later ones read values written by earlier ones.
                    foreach (DataRow drprocess in gl.Tables[0].Rows)
                    {
                        // salary_wages decides the proration rule and the overtime divisor used
                        // below.
                        ABSalaryWages etp = (ABSalaryWages)ABConvert.ToInt32(drprocess["salary_wages"]);
                        double gross_amount = 0;
                        // This first pass adds every configured component into gross_amount before
                        // any proration, so gross_amount holds the full monthly amounts. Only the
                        // misc columns are prorated below, and the LWF slab lookup uses this
                        // unprorated gross; net pay is taken from the prorated total.
                        for (int i = 1; i <= 10; i++) //First calculate all.
                        {
                            // A seq with no matching setup entry adds nothing to gross_amount and
                            // is neither prorated nor counted in total later.
                            bool is_present_dependent = false;
                            foreach (AbIHRPayrollSalary misc1 in payrollsalary_misc)
                            {
                                if (misc1.seq == i)
                                {
                                    // A Deduct component is subtracted by its absolute value after
                                    // rounding to 2 decimals, so a stored 500 or -500 both lower
                                    // gross_amount by 500.
                                    if (misc1.add_deduct == ABBillSetupAddDeduct.Deduct) { gross_amount -= Math.Abs(Math.Round(ABConvert.ToDouble(drprocess["misc" + i]), 2)); }
                                    else { gross_amount += Math.Round(ABConvert.ToDouble(drprocess["misc" + i]), 2); }
                                    is_present_dependent = misc1.presence_dependent;
                                    break;
                                }
                            }
                            if (is_present_dependent)
                            {
                                // Salary rows scale by paid_factor, for example 30000 × 0.9 =
                                // 27000. Wages rows convert to a 26-day rate times paid_days, for
                                // example 5200 / 26 × 20 = 4000.
                                if (etp == ABSalaryWages.Salary) { drprocess["misc" + i] = ABConvert.ToDouble(drprocess["misc" + i]) * ABConvert.ToDouble(drprocess["paid_factor"]); }
                                else { drprocess["misc" + i] = ABConvert.ToDouble(drprocess["misc" + i]) / 26 * ABConvert.ToDouble(drprocess["paid_days"]); }/*Wages: Per Day Salary*/
                            }
                        }
                        // Rounds each configured component by its own roundoff rule, then forces
                        // the sign. Add components become positive and Deduct components negative;
                        // any other add_deduct value keeps the rounded sign.
                        foreach (AbIHRPayrollSalary misc in payrollsalary_misc)
                        {
                            // This reads misc values after proration, so rounding applies to the
                            // prorated amount.
                            double round_off_amount = ABConvertBusiness.ToRoundOff(ABConvert.ToDouble(drprocess["misc" + misc.seq]), misc.roundoff);
                            if (misc.add_deduct == ABBillSetupAddDeduct.Add)
                                round_off_amount = Math.Abs(round_off_amount);
                            else if (misc.add_deduct == ABBillSetupAddDeduct.Deduct)
                                round_off_amount = -Math.Abs(round_off_amount);
                            drprocess["misc" + misc.seq] = round_off_amount;
                        }

                        // total sums only configured components, each already prorated, rounded
                        // and signed. currentvalues maps each component's alias to that value for
                        // the statutory formulas.
                        double total = 0;
                        Dictionary<string, Double> currentvalues = new Dictionary<string, double>();
                        // Snapshot of misc1..misc10 after the rounding pass; the query must return
                        // all ten columns.
                        List<double> miscvalues = new List<double>() { ABConvert.ToDouble(drprocess["misc1"]), ABConvert.ToDouble(drprocess["misc2"]), ABConvert.ToDouble(drprocess["misc3"]), ABConvert.ToDouble(drprocess["misc4"]), ABConvert.ToDouble(drprocess["misc5"]), ABConvert.ToDouble(drprocess["misc6"]), ABConvert.ToDouble(drprocess["misc7"]), ABConvert.ToDouble(drprocess["misc8"]), ABConvert.ToDouble(drprocess["misc9"]), ABConvert.ToDouble(drprocess["misc10"]) };
                        foreach (AbIHRPayrollSalary misc in payrollsalary_misc)
                        {
                            // misc.seq must be 1..10 to index this list, and aliases must be
                            // distinct for Dictionary.Add. Otherwise an exception reaches the
                            // outer catch and the whole call fails.
                            double value = miscvalues[misc.seq - 1];
                            total += value;
                            currentvalues.Add(misc.alias, value);
                        }

                        // salary_amount is reused as the base for ESI, PF, LWF and PT in turn, so
                        // each section overwrites the previous value.
                        double salary_amount = 0; string wages_state_id = ""; int wages_state_code_no = 0; //For OT State Code 
                        // A single-location company takes the state from its basic setup address
                        // and looks up that state's code_no. A multi-location company reads
                        // state_id and state_code_no from each row. wages_state_code_no stays 0 if
                        // the lookup finds nothing.
                        if (!generalSetup.is_multi_location)
                        {
                            wages_state_id = basicSetup.address.state;
                            DataSet state = FABDataService.GetMisc(extData, "select code_no from mst_state where enterprise_id = '" + extData.enterprise_id + "' and company_id = '" + extData.company_id + "' and id = '" + (wages_state_id ?? "").Replace("'", "''") + "'", DatabaseType.Online, out error, true);
                            if (!AbValidateData.IsNotValidDataSet(state)) { wages_state_code_no = ABConvert.ToInt32(state.Tables[0].Rows[0]["code_no"]); }
                        }
                        else { wages_state_id = ABConvert.ToString(drprocess["state_id"]); wages_state_code_no = ABConvert.ToInt32(drprocess["state_code_no"]); }

                        // Overtime needs both the company setting and the row flag; otherwise
                        // ot_amount stays empty and no OT key is added.
                        if (payrollovertime.ot_applicable && ABConvert.ToInt32(drprocess["overtime_applicable"]) == 1)
                        {
                            double otHours = ABConvert.ToDouble(drprocess["ot_hours"]);
                            // Only the eMTouch and eSultan attendance modes keep ot_hours; every
                            // other mode uses ot_hours_monthly. The setup is fetched twice for the
                            // two comparisons.
                            if (ServerStatic.GetHRPayrollOthersSetup(extData).attendance != ABAttendance.eMTouch && ServerStatic.GetHRPayrollOthersSetup(extData).attendance != ABAttendance.eSultan) { otHours = ABConvert.ToDouble(drprocess["ot_hours_monthly"]); }//For Non eMtouch
                            if (etp == ABSalaryWages.Salary)
                            {
                                // The hourly rate is derived from total, which excludes overtime.
                                // A salary row divides by the configured hours_per_month; a wages
                                // row divides by 208. For example, 20800 / 208 × 10 hours = 1000
                                // before rounding.
                                drprocess["ot_amount"] = ABConvertBusiness.ToRoundOff(total / payrollovertime.hours_per_month * otHours, payrollovertime.roundoff);
                            }
                            else { drprocess["ot_amount"] = ABConvertBusiness.ToRoundOff(total / 208 * otHours, payrollovertime.roundoff); }
                            // Adds or overwrites an OT entry so the ESI, PF and PT formulas can
                            // refer to the overtime amount by that alias.
                            if (!currentvalues.ContainsKey("OT")) { currentvalues.Add("OT", 0); }
                            currentvalues["OT"] = ABConvert.ToDouble(drprocess["ot_amount"]);
                        }

                        //ESI ESTIMATE
                        if (statutory.esi_applicable && ABConvert.ToInt32(drprocess["esi_applicable"]) == 1 && ABConvert.ToDateTime(drprocess["esi_start_date"]) <= month_end_date)
                        {
                            // The ESI base comes from evaluating the configured esi_calculation
                            // expression over the component aliases in currentvalues.
                            salary_amount = ABConvert.ToDouble(ABConvert.StringEvaluation(statutory.esi_calculation, currentvalues));
                            // Above a non-zero ceiling, ESI is dropped entirely rather than
                            // capped. For example, with a 21000 ceiling, a 22000 base gives 0 for
                            // both employee and employer.
                            if (statutory.esi_max_amount != 0 && salary_amount > statutory.esi_max_amount)
                            { drprocess["esi_deduction"] = 0; drprocess["employer_esi"] = 0; }
                            else
                            {
                                // With employee 0.75% and employer 3.25%, a 20000 base gives 150
                                // and 650.
                                drprocess["esi_deduction"] = salary_amount * statutory.esi_rate_employee_per / 100;
                                drprocess["employer_esi"] = salary_amount * statutory.esi_rate_employer_per / 100;
                                // The minimum is applied to the employee share only, and before
                                // rounding.
                                if (statutory.esi_rate_minimum != 0 && ABConvert.ToDouble(drprocess["esi_deduction"]) < statutory.esi_rate_minimum) { drprocess["esi_deduction"] = statutory.esi_rate_minimum; }
                                drprocess["esi_deduction"] = ABConvertBusiness.ToRoundOff(ABConvert.ToDouble(drprocess["esi_deduction"]), statutory.esi_roundoff);
                                drprocess["employer_esi"] = ABConvertBusiness.ToRoundOff(ABConvert.ToDouble(drprocess["employer_esi"]), statutory.esi_roundoff);
                            }
                            // esi_on records the evaluated base even when the ceiling zeroed the
                            // amounts.
                            drprocess["esi_on"] = salary_amount;
                        }
                        else { drprocess["esi_applicable"] = 0; }

                        //PF ESTIMATE
                        if (statutory.pf_applicable && ABConvert.ToInt32(drprocess["pf_applicable"]) == 1 && ABConvert.ToDateTime(drprocess["pf_start_date"]) <= month_end_date)
                        {
                            // Unlike ESI, a PF base above a non-zero ceiling is capped, not
                            // zeroed. For example, 18000 with a 15000 ceiling becomes 15000, and
                            // 12% of that gives 1800.
                            salary_amount = ABConvert.ToDouble(ABConvert.StringEvaluation(statutory.pf_calculation, currentvalues));
                            if (statutory.pf_max_amount != 0 && salary_amount > statutory.pf_max_amount) { salary_amount = statutory.pf_max_amount; }
                            drprocess["pf_deduction"] = salary_amount * statutory.pf_employee_per / 100;
                            drprocess["employer_pf_total"] = salary_amount * statutory.pf_employer_per / 100;

                            //Ghana
                            drprocess["pf_ac1"] = salary_amount * statutory.pf_rate_accno1_employee_per / 100;
                            // These account-wise shares are computed from the same capped base and
                            // are not rounded; only pf_deduction and employer_pf_total are rounded
                            // further down.
                            drprocess["employer_pf_ac1"] = salary_amount * statutory.pf_rate_accno1_employer_per / 100;
                            drprocess["employer_pf_ac2"] = salary_amount * statutory.pf_rate_accno2_employer_per / 100;

                            // A dob equal to ABConvert.DBMinimumDate counts as unknown and skips
                            // the age test.
                            DateTime dob = ABConvert.ToDateTime(drprocess["dob"]);
                            double emp10 = salary_amount * statutory.pf_rate_accno10_employer_per / 100;
                            // Age is approximated as days since dob divided by 365, measured from
                            // the current clock rather than the payroll month. Over 58, the ac10
                            // share is moved into employer_pf_ac1 and ac10 is set to 0.
                            if (dob != ABConvert.DBMinimumDate && (DateTime.Now.Subtract(dob).TotalDays / 365) > 58)
                            {//Ghana
                                drprocess["employer_pf_ac10"] = 0;
                                drprocess["employer_pf_ac1"] = ABConvert.ToDouble(drprocess["employer_pf_ac1"]) + emp10;
                            }
                            else { drprocess["employer_pf_ac10"] = emp10; }

                            drprocess["employer_pf_ac21"] = salary_amount * statutory.pf_rate_accno21_employer_per / 100;
                            drprocess["employer_pf_ac22"] = salary_amount * statutory.pf_rate_accno22_employer_per / 100;

                            // Rounding happens after all shares are computed, so the unrounded
                            // base drives every split.
                            drprocess["pf_deduction"] = ABConvertBusiness.ToRoundOff(ABConvert.ToDouble(drprocess["pf_deduction"]), statutory.pf_roundoff);
                            drprocess["employer_pf_total"] = ABConvertBusiness.ToRoundOff(ABConvert.ToDouble(drprocess["employer_pf_total"]), statutory.pf_roundoff);
                            drprocess["pf_on"] = salary_amount;
                        }
                        else { drprocess["pf_applicable"] = 0; }

                        //LWF
                        if (ABConvert.ToInt32(drprocess["lwf_applicable"]) == 1 && ABConvert.ToDouble(drprocess["paid_days"]) != 0)
                        {
                            // The LWF rule is looked up with the state code padded to four digits
                            // (27 becomes "0027"), the month end and the unprorated gross_amount.
                            // A null result leaves LWFPer, LWFAmount and LWFEmployerAmount empty.
                            ABHR_LWFRule lwfobj = GetHR_LWFRule(wages_state_code_no.ToString("D4"), month_end_date, gross_amount);
                            if (lwfobj != null)
                            {
                                drprocess["LWFPer"] = lwfobj.employee_per;
                                drprocess["LWFAmount"] = lwfobj.employee_maximum_amount;
                                drprocess["LWFEmployerAmount"] = lwfobj.employer_maximum_amount;
                            }

                            // If LWFPer is zero, lwf stays 0 and the flat rule amounts are used.
                            double lwf = 0;
                            if (ABConvert.ToDouble(drprocess["LWFPer"]) != 0)
                            {
                                salary_amount = gross_amount;
                                lwf = salary_amount * (ABConvert.ToDouble(drprocess["LWFPer"]) / 100);
                            }
                            // A percentage result of 0 or above the employee cap falls back to the
                            // flat amounts. Otherwise the employer share is double the employee
                            // share; for example, 0.2% of 10000 gives 20 with a cap of 25, so the
                            // deduction is 20 and the employer amount 40.
                            if (lwf == 0 || lwf > ABConvert.ToDouble(drprocess["LWFAmount"]))
                            { drprocess["lwf_deduction"] = ABConvert.ToDouble(drprocess["LWFAmount"]); drprocess["lwf_employer"] = ABConvert.ToDouble(drprocess["LWFEmployerAmount"]); }
                            else
                            { drprocess["lwf_deduction"] = lwf; drprocess["lwf_employer"] = lwf * 2; }
                        }

                        if (ABConvert.ToInt32(drprocess["prof_tax_applicable"]) == 1)
                        {
                            // The profession tax base is the evaluated pt_calculation expression,
                            // which may include OT when present.
                            salary_amount = ABConvert.ToDouble(ABConvert.StringEvaluation(statutory.pt_calculation, currentvalues));
                            string json = "";
                            // The female flag compares the row's sex value with AbGender.Female's
                            // hash code. The helper also returns a JSON string through json, which
                            // is stored alongside the amount.
                            drprocess["pt_deduction"] = GetProfessionTaxAmountMmonthly(extData, month_end_date, filter.month, wages_state_code_no, wages_state_id, salary_amount, ABConvert.ToInt32(drprocess["sex"]) == AbGender.Female.GetHashCode(), out json);
                            drprocess["prof_tax_json"] = json;
                        }

                        // Every deduction is taken as an absolute value, so a deduction stored
                        // with either sign still reduces net pay. total (the prorated components)
                        // already includes Deduct components as negatives.
                        drprocess["net_payable"] = Math.Round(total + ABConvert.ToDouble(drprocess["ot_amount"]) + ABConvert.ToDouble(drprocess["leave_salary"]) + ABConvert.ToDouble(drprocess["indemnity"]) + ABConvert.ToDouble(drprocess["bonus"])
                            - Math.Abs(ABConvert.ToDouble(drprocess["loan_deduction"])) - Math.Abs(ABConvert.ToDouble(drprocess["finance_deduction"])) - Math.Abs(ABConvert.ToDouble(drprocess["tds_deduction"])) - Math.Abs(ABConvert.ToDouble(drprocess["esi_deduction"])) - Math.Abs(ABConvert.ToDouble(drprocess["pf_deduction"])) - Math.Abs(ABConvert.ToDouble(drprocess["vpf_amount"])) - Math.Abs(ABConvert.ToDouble(drprocess["lwf_deduction"])) - Math.Abs(ABConvert.ToDouble(drprocess["pt_deduction"])), 2);
                    }
                }

                // Added after processing in both modes, so it is present whether or not is_process
                // was set.
                gl.Tables[0].Columns.Add("status");

                foreach (DataRow workrow in gl.Tables[0].Rows)
                {
                    // Posted takes precedence over Processed; a row with neither flag is Pending.
                    if (ABConvert.ToInt32(workrow["is_posted"]) > 0)
                    { workrow["status"] = "Posted"; }
                    else if (ABConvert.ToInt32(workrow["is_processed"]) > 0)
                    { workrow["status"] = "Processed"; }
                    else { workrow["status"] = "Pending"; }
                }
                // Only the first table of the dataset is serialised; any other tables the query
                // returned are not sent.
                ret.JsonDataTable = ABConvert.DataTableToJSon(gl.Tables[0]);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                // No extended data is passed to the logger; the caller receives the exception
                // message prefixed with the method name.
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failed, "API: Display_PayrollProcess" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns PF and ESI rates from fixed values, not from setup. Outside the Ghana case,
        /// exactly one date band matches EffectiveFrom, because the bands are contiguous and do not
        /// overlap.
        /// </summary>
        internal static ABHR_PFRule GetHR_PFRule(DateTime EffectiveFrom, string country_code)
        {
            ABHR_PFRule drattendance = new ABHR_PFRule();

            // The Ghana case sets only the two ESI percentages (5.5 and 13); every other field
            // keeps the default of a new ABHR_PFRule.
            if (FABDataService.IsGhanaCase(country_code))
            {
                drattendance.esi_rate_employee_per = 5.5;
                drattendance.esi_rate_employer_per = 13;
            }
            else
            {
                // Any date before 2019-07-01 uses this band: ESI 1.75/4.75, PF ac1 12/3.67, ac22
                // 0.01 with minimum 200.
                if (EffectiveFrom < new DateTime(2019, 07, 01))//Default
                {
                    //ESI:
                    drattendance.esi_max_amount = 21000;
                    drattendance.esi_roundoff = AbRoundOffTypes.RoundToInteger;
                    drattendance.esi_rate_employee_per = 1.75;
                    drattendance.esi_rate_employer_per = 4.75;
                    drattendance.esi_rate_minimum = 0;
                    //LWF
                    drattendance.lwf_max_amount = 0;
                    //PF
                    drattendance.pf_max_amount = 15000;
                    drattendance.pf_roundoff = AbRoundOffTypes.RoundToInteger;
                    drattendance.pf_rate_accno1_employee_per = 12;
                    drattendance.pf_rate_accno1_employer_per = 3.67;
                    drattendance.pf_rate_accno1_minimum = 0;

                    drattendance.pf_rate_accno2_employer_per = 0.65;
                    drattendance.pf_rate_accno2_minimum = 0;

                    drattendance.pf_rate_accno10_employer_per = 8.33;
                    drattendance.pf_rate_accno10_minimum = 0;

                    drattendance.pf_rate_accno21_employer_per = 0.50;
                    drattendance.pf_rate_accno21_minimum = 0;

                    drattendance.pf_rate_accno22_employer_per = 0.01;
                    drattendance.pf_rate_accno22_minimum = 200;
                }
                else if (EffectiveFrom >= new DateTime(2019, 07, 01) && EffectiveFrom < new DateTime(2020, 05, 18))
                {
                    //ESI:
                    drattendance.esi_max_amount = 21000;
                    // From 2019-07-01 up to 2020-05-18, only the ESI percentages differ from the
                    // previous band (0.75/3.25).
                    drattendance.esi_roundoff = AbRoundOffTypes.RoundToInteger;
                    drattendance.esi_rate_employee_per = 0.75;
                    drattendance.esi_rate_employer_per = 3.25;
                    drattendance.esi_rate_minimum = 0;
                    //LWF
                    drattendance.lwf_max_amount = 0;
                    //PF
                    drattendance.pf_max_amount = 15000;
                    drattendance.pf_roundoff = AbRoundOffTypes.RoundToInteger;
                    drattendance.pf_rate_accno1_employee_per = 12;
                    drattendance.pf_rate_accno1_employer_per = 3.67;
                    drattendance.pf_rate_accno1_minimum = 0;

                    drattendance.pf_rate_accno2_employer_per = 0.65;
                    drattendance.pf_rate_accno2_minimum = 0;

                    drattendance.pf_rate_accno10_employer_per = 8.33;
                    drattendance.pf_rate_accno10_minimum = 0;

                    drattendance.pf_rate_accno21_employer_per = 0.50;
                    drattendance.pf_rate_accno21_minimum = 0;

                    drattendance.pf_rate_accno22_employer_per = 0.01;
                    drattendance.pf_rate_accno22_minimum = 200;
                }
                else if (EffectiveFrom >= new DateTime(2020, 05, 18) && EffectiveFrom < new DateTime(2020, 08, 01))
                {
                    //ESI:
                    drattendance.esi_max_amount = 21000;
                    // From 2020-05-18 up to 2020-08-01, the ac1 shares drop to 10 employee and
                    // 1.67 employer; everything else matches the previous band.
                    drattendance.esi_roundoff = AbRoundOffTypes.RoundToInteger;
                    drattendance.esi_rate_employee_per = 0.75;
                    drattendance.esi_rate_employer_per = 3.25;
                    drattendance.esi_rate_minimum = 0;
                    //LWF
                    drattendance.lwf_max_amount = 0;
                    //PF
                    drattendance.pf_max_amount = 15000;
                    drattendance.pf_roundoff = AbRoundOffTypes.RoundToInteger;
                    drattendance.pf_rate_accno1_employee_per = 10;
                    drattendance.pf_rate_accno1_employer_per = 1.67;
                    drattendance.pf_rate_accno1_minimum = 0;

                    drattendance.pf_rate_accno2_employer_per = 0.65;
                    drattendance.pf_rate_accno2_minimum = 0;

                    drattendance.pf_rate_accno10_employer_per = 8.33;
                    drattendance.pf_rate_accno10_minimum = 0;

                    drattendance.pf_rate_accno21_employer_per = 0.50;
                    drattendance.pf_rate_accno21_minimum = 0;

                    drattendance.pf_rate_accno22_employer_per = 0.01;
                    drattendance.pf_rate_accno22_minimum = 200;
                }
                else if (EffectiveFrom >= new DateTime(2020, 08, 01) && EffectiveFrom < new DateTime(2022, 09, 01))
                {
                    //ESI:
                    drattendance.esi_max_amount = 21000;
                    // From 2020-08-01, ac1 returns to 12/3.67, ac2 becomes 0.50 with a 500
                    // minimum, and ac22 becomes 0 with no minimum.
                    drattendance.esi_roundoff = AbRoundOffTypes.RoundToInteger;
                    drattendance.esi_rate_employee_per = 0.75;
                    drattendance.esi_rate_employer_per = 3.25;
                    drattendance.esi_rate_minimum = 0;
                    //LWF
                    drattendance.lwf_max_amount = 0;
                    //PF
                    drattendance.pf_max_amount = 15000;
                    drattendance.pf_roundoff = AbRoundOffTypes.RoundToInteger;
                    drattendance.pf_rate_accno1_employee_per = 12;
                    drattendance.pf_rate_accno1_employer_per = 3.67;
                    drattendance.pf_rate_accno1_minimum = 0;

                    drattendance.pf_rate_accno2_employer_per = 0.50;
                    drattendance.pf_rate_accno2_minimum = 500;

                    drattendance.pf_rate_accno10_employer_per = 8.33;
                    drattendance.pf_rate_accno10_minimum = 0;

                    drattendance.pf_rate_accno21_employer_per = 0.50;
                    drattendance.pf_rate_accno21_minimum = 0;

                    drattendance.pf_rate_accno22_employer_per = 0.00;
                    drattendance.pf_rate_accno22_minimum = 0;
                }
                else if (EffectiveFrom >= new DateTime(2022, 09, 01))
                {
                    //ESI:
                    drattendance.esi_max_amount = 21000;
                    // Every date from 2022-09-01 on uses values identical to the previous band.
                    drattendance.esi_roundoff = AbRoundOffTypes.RoundToInteger;
                    drattendance.esi_rate_employee_per = 0.75;
                    drattendance.esi_rate_employer_per = 3.25;
                    drattendance.esi_rate_minimum = 0;
                    //LWF
                    drattendance.lwf_max_amount = 0;
                    //PF
                    drattendance.pf_max_amount = 15000;
                    drattendance.pf_roundoff = AbRoundOffTypes.RoundToInteger;
                    drattendance.pf_rate_accno1_employee_per = 12;
                    drattendance.pf_rate_accno1_employer_per = 3.67;
                    drattendance.pf_rate_accno1_minimum = 0;

                    drattendance.pf_rate_accno2_employer_per = 0.50;
                    drattendance.pf_rate_accno2_minimum = 500;

                    drattendance.pf_rate_accno10_employer_per = 8.33;
                    drattendance.pf_rate_accno10_minimum = 0;

                    drattendance.pf_rate_accno21_employer_per = 0.50;
                    drattendance.pf_rate_accno21_minimum = 0;

                    drattendance.pf_rate_accno22_employer_per = 0.00;
                    drattendance.pf_rate_accno22_minimum = 0;
                }
            }
            return drattendance;
        }

        /// <summary>
        /// Returns income tax slab values for for_year. The 2016, 2017 and default branches assign
        /// identical numbers, so the year currently does not change the result.
        /// </summary>
        internal static ABHR_ITRule GetHR_ITRule(int for_year)
        {
            ABHR_ITRule drattendance = new ABHR_ITRule();

            // Male and female thresholds are set separately but hold the same amounts; for
            // example, both exempt up to 250000 at 0%.
            if (for_year == 2016)
            {
                drattendance.ExemptedMale = 2.5 * 100000;//Default1
                drattendance.ExemptedFemale = 2.5 * 100000;//Default1
                drattendance.ExemptedTaxPer = 0;//Default1

                drattendance.UptoSlab1Male = 5 * 100000;//Default1
                drattendance.UptoSlab1Female = 5 * 100000;//Default1
                drattendance.UptoSlab1TaxPer = 10;//Default1

                drattendance.UptoSlab2Male = 10 * 100000;//Default1
                drattendance.UptoSlab2Female = 10 * 100000;//Default1
                drattendance.UptoSlab2TaxPer = 20;//Default1

                // The third slab's upper bound is 9999999999, so it applies to any amount above
                // slab 2 (1000000) below that figure, at 30%.
                drattendance.UptoSlab3Male = 9999999999;//Default1
                drattendance.UptoSlab3Female = 9999999999;//Default1
                drattendance.UptoSlab3TaxPer = 30;//Default1

                drattendance.ExemptedMedicalAllowed = 15 * 1000;//Default1
                drattendance._80CDeductionAllow = 1.5 * 100000;//Default1
                drattendance._80CCD_DeductionAllow = 0;//Default1

                drattendance.ConveyanceExemption = 19200;//Default1
                drattendance.Section24Deduction = 200 * 1000;//Default1

                drattendance._87A_DeductionAllow = 10000;//Default1
                drattendance._87A_DeductionAmount = 10000;//Default1

            }
            else if (for_year == 2017)
            {
                drattendance.ExemptedMale = 2.5 * 100000;//Default1
                drattendance.ExemptedFemale = 2.5 * 100000;//Default1
                drattendance.ExemptedTaxPer = 0;//Default1

                drattendance.UptoSlab1Male = 5 * 100000;//Default1
                drattendance.UptoSlab1Female = 5 * 100000;//Default1
                drattendance.UptoSlab1TaxPer = 10;//Default1

                drattendance.UptoSlab2Male = 10 * 100000;//Default1
                drattendance.UptoSlab2Female = 10 * 100000;//Default1
                drattendance.UptoSlab2TaxPer = 20;//Default1

                drattendance.UptoSlab3Male = 9999999999;//Default1
                drattendance.UptoSlab3Female = 9999999999;//Default1
                drattendance.UptoSlab3TaxPer = 30;//Default1

                drattendance.ExemptedMedicalAllowed = 15 * 1000;//Default1
                drattendance._80CDeductionAllow = 1.5 * 100000;//Default1
                drattendance._80CCD_DeductionAllow = 0;//Default1

                drattendance.ConveyanceExemption = 19200;//Default1
                drattendance.Section24Deduction = 200 * 1000;//Default1

                drattendance._87A_DeductionAllow = 10000;//Default1
                drattendance._87A_DeductionAmount = 10000;//Default1
            }
            else//Default
            {
                // Any year other than 2016 or 2017 falls here, including years before 2016.
                drattendance.ExemptedMale = 2.5 * 100000;//Default1
                drattendance.ExemptedFemale = 2.5 * 100000;//Default1
                drattendance.ExemptedTaxPer = 0;//Default1

                drattendance.UptoSlab1Male = 5 * 100000;//Default1
                drattendance.UptoSlab1Female = 5 * 100000;//Default1
                drattendance.UptoSlab1TaxPer = 10;//Default1

                drattendance.UptoSlab2Male = 10 * 100000;//Default1
                drattendance.UptoSlab2Female = 10 * 100000;//Default1
                drattendance.UptoSlab2TaxPer = 20;//Default1

                drattendance.UptoSlab3Male = 9999999999;//Default1
                drattendance.UptoSlab3Female = 9999999999;//Default1
                drattendance.UptoSlab3TaxPer = 30;//Default1

                drattendance.ExemptedMedicalAllowed = 15 * 1000;//Default1
                drattendance._80CDeductionAllow = 1.5 * 100000;//Default1
                drattendance._80CCD_DeductionAllow = 0;//Default1

                drattendance.ConveyanceExemption = 19200;//Default1
                drattendance.Section24Deduction = 200 * 1000;//Default1

                drattendance._87A_DeductionAllow = 10000;//Default1
                drattendance._87A_DeductionAmount = 10000;//Default1
            }
            return drattendance;
        }
        #endregion Other Information
    }
}
