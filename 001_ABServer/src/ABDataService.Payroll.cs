/*
 * Serves the payroll and HR endpoints of the data service. Methods that do their own work follow
 * one pattern: resolve the caller's context with APIExtendedData.GetExtendedData, check a menu
 * permission (write methods also check for an expired subscription), and then either run one
 * DataAccess.GetData query and return its first table as JSON in JsonDataTable, or build a list of
 * SetDataInfo write commands and send the whole list in a single DataAccess.SetData call.
 * Timesheet billing instead builds an invoice and hands it to the shared invoice save. Several
 * methods only forward to FABHRPayroll. Exceptions inside the try blocks are logged with ABLogger
 * and returned as an Error result whose message starts with "API: " and the method name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Data;
using Newtonsoft.Json;
using Integration;
using StackExchange.Redis;
using System.Windows.Forms;
using System.Drawing.Printing;
using RestSharp;
using ABGeneral;
using System.Reflection;
using System.Net.Http;
namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Payroll Device and Process
        /// <summary>
        /// Deletes salary review rows for filter.for_date after checking the Remove right on
        /// SalaryReview. It first runs the Display_SalaryReview query with the same parameters to
        /// find the matching rows, then issues one Delete_SalaryReview command scoped by
        /// enterprise, company, date and a criterion text. When the filter produced a criterion,
        /// that text is replaced by an explicit list of the employee IDs that were found, so the
        /// delete touches only the rows the display query returned.
        /// </summary>
        public ABServiceRetObject Delete_SalaryReview(ABHRPayFilter filter)
        {
            // Starts as a generic Error result; if GetExtendedData yields no context, this same
            // object is what the caller receives.
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {

                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null)
                {
                    return ret_info;
                }
                ret_info = FABConfigurationService.CheckForUserPermission(exData, AbMenuMaster.SalaryReview, AbDocumentRightBasedAction.Remove);
                if (ret_info.ReturnCode != APIReturnCode.OK)
                {
                    return ret_info;
                }

                string cErrorMessage = string.Empty;
                // The criterion is spliced into the query text through ReplaceInQuery rather than
                // bound as a value, so it must already be valid SQL.
                string filter_crit = FABHRPayroll.GetHRPayFilterCrit(exData, filter);
                QueryParamML[] query_params = new QueryParamML[]
                {
                            new QueryParamML ( ParamTypeML.Guid , exData.enterprise_id ),
                            new QueryParamML ( ParamTypeML.Guid , exData.company_id ),
                            new QueryParamML ( ParamTypeML.Date , filter.for_date ),
                            new QueryParamML ( ParamTypeML.ReplaceInQuery ,  filter_crit )
                };
                // The display query takes the same four parameters in the same order as the delete
                // below, so both see the same enterprise, company, date and criterion.
                DataSet ds1 = DataAccess.GetData(exData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_SalaryReview, out cErrorMessage, query_params);
                if (!string.IsNullOrWhiteSpace(cErrorMessage))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, cErrorMessage);
                }

                // When the display query finds nothing, no delete is issued and the call reports
                // OK with an empty message.
                if (AbValidateData.IsNotValidDataSet(ds1))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }
                // With a blank criterion the delete is scoped only by enterprise, company and
                // date, and the employee list is not built.
                if (!string.IsNullOrWhiteSpace(filter_crit))
                {
                    string lstEmpID = "";
                    foreach (DataRow dr in ds1.Tables[0].Rows)
                    {
                        // Each ID is wrapped in single quotes, with any embedded quote doubled so
                        // it stays a valid SQL string literal. For rows A and B this loop yields
                        // 'A','B', and the trailing comma is then removed.
                        lstEmpID += "'" + ABConvert.ToString(dr["employee_id"]).Replace("'", "''") + "',";
                    }
                    //Remove the last ','
                    lstEmpID = lstEmpID.Remove(lstEmpID.Length - 1);

                    // The criterion now names the emp_id column rather than the original filter
                    // text; for the two rows above it becomes " and emp_id in ('A','B')".
                    filter_crit = " and emp_id in (" + lstEmpID + ")";
                }
                List<SetDataInfo> lstQS = new List<SetDataInfo>();
                lstQS.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_SalaryReview,
                    new QueryParamML[]
                        {
                                    new QueryParamML ( ParamTypeML.Guid , exData.enterprise_id ),
                                    new QueryParamML ( ParamTypeML.Guid , exData.company_id ),
                                    new QueryParamML ( ParamTypeML.Date , filter.for_date ),
                                    new QueryParamML ( ParamTypeML.ReplaceInQuery ,  filter_crit ),
                        }
                ));

                // The single delete command goes through SetData, and its result is returned as
                // is.
                return DataAccess.SetData(exData, lstQS);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Delete_SalaryReview" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Returns opening leave balances pivoted to one row per employee, with one numeric column
        /// per leave_id holding that leave's balance. It needs the View right on EmployeeLeave, and
        /// the query is scoped only by enterprise and company.
        /// </summary>
        public ABServiceRetObject Display_OpeningLeave(ABHRPayFilter filter)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {

                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null)
                {
                    return ret_info;
                }
                ret_info = FABConfigurationService.CheckForUserPermission(exData, AbMenuMaster.EmployeeLeave, AbDocumentRightBasedAction.View);
                if (ret_info.ReturnCode != APIReturnCode.OK)
                {
                    return ret_info;
                }

                string cErrorMessage = string.Empty;
                // Only enterprise and company are passed, so every employee's opening balances for
                // the company come back.
                DataSet ds1 = DataAccess.GetData(exData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_OpeningLeave, out cErrorMessage,
            new QueryParamML[]
                        {
                                    new QueryParamML ( ParamTypeML.Guid , exData.enterprise_id ),
                                    new QueryParamML ( ParamTypeML.Guid , exData.company_id ),
                        });
                if (!string.IsNullOrWhiteSpace(cErrorMessage))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, cErrorMessage);
                }
                // An empty result is reported as OK with "No Record Found", whereas
                // Display_TDSProcess returns NoDataFound for the same case.
                if (ABConvert.IsEmptyDataSet(ds1))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");
                }
                // Copy keeps the source schema, and clearing the rows leaves an empty table that
                // the pivot then fills.
                DataTable dtcopy = ds1.Tables[0].Copy();
                dtcopy.Rows.Clear();
                // Adds one double column per distinct leave_id, named by that ID's string value.
                // Contains skips IDs that already have a column, so repeated leave IDs across
                // employees share one column.
                foreach (DataRow dr in ds1.Tables[0].Rows)
                {
                    if (!dtcopy.Columns.Contains(ABConvert.ToString(dr["leave_id"])))
                    {
                        dtcopy.Columns.Add(ABConvert.ToString(dr["leave_id"]), typeof(double));
                    }
                }
                // Output rows are grouped by comparing each employee_id with the one before it, so
                // the pivot relies on all rows of one employee arriving next to each other. If an
                // employee's rows are split apart, that employee gets a second output row.
                string lastEmpid = string.Empty;
                DataRow drnew = null;
                foreach (DataRow dr in ds1.Tables[0].Rows)
                {
                    string curEmpid = ABConvert.ToString(dr["employee_id"]);
                    if (curEmpid != lastEmpid)
                    {
                        // When a new employee starts, the source row's own column values are
                        // copied into the new output row before the balances are filled in.
                        drnew = dtcopy.NewRow();
                        drnew.ItemArray = dr.ItemArray;
                        dtcopy.Rows.Add(drnew);
                        lastEmpid = curEmpid;
                    }
                    // Writes this row's balance into the column named by its leave_id. For source
                    // rows (E1,L1,5), (E1,L2,3) and (E2,L1,2), the output is E1 with L1=5 and
                    // L2=3, and E2 with L1=2.
                    drnew[ABConvert.ToString(dr["leave_id"])] = dr["balance"];
                }
                ret_info.JsonDataTable = ABConvert.DataTableToJSon(dtcopy);
                return AbGeneralFunction.ReturnOK(ret_info);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_OpeningLeave" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the TDS process rows for filter.for_date and the filter criterion as one JSON
        /// table, after checking the View right on TDSProcess.
        /// </summary>
        public ABServiceRetObject Display_TDSProcess(ABHRPayFilter filter)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {

                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null)
                {
                    return ret_info;
                }
                ret_info = FABConfigurationService.CheckForUserPermission(exData, AbMenuMaster.TDSProcess, AbDocumentRightBasedAction.View);
                if (ret_info.ReturnCode != APIReturnCode.OK)
                {
                    return ret_info;
                }

                string cErrorMessage = string.Empty;
                string filter_crit = FABHRPayroll.GetHRPayFilterCrit(exData, filter);
                DataSet ds1 = DataAccess.GetData(exData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_TDSProcess, out cErrorMessage,
                    new QueryParamML[]
                        {
                                    new QueryParamML ( ParamTypeML.Guid , exData.enterprise_id ),
                                    new QueryParamML ( ParamTypeML.Guid , exData.company_id ),
                                    new QueryParamML ( ParamTypeML.Date , filter.for_date ),
                                    new QueryParamML ( ParamTypeML.ReplaceInQuery ,  filter_crit )
                        });
                if (!string.IsNullOrWhiteSpace(cErrorMessage))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, cErrorMessage);
                }
                if (ABConvert.IsEmptyDataSet(ds1))
                {
                    // Unlike Display_OpeningLeave, an empty result here is signalled with the
                    // NoDataFound code.
                    return new ABServiceRetObject(APIReturnCode.NoDataFound, "No Record Found");
                }
                ret_info.JsonDataTable = ABConvert.DataTableToJSon(ds1.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_info);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_TDSProcess" + Environment.NewLine + exc.Message.ToString());
            }
        }
        
        /// <summary>
        /// This wrapper makes no context or permission check of its own; all the work happens in
        /// FABHRPayroll.
        /// </summary>
        public ABServiceRetObject Display_PayrollProcess(ABHRPayFilter filter)
        {
            return FABHRPayroll.Display_PayrollProcess(filter);
        }
        public ABServiceRetObject SaveUpdate_OpeningLeave(List<ABOpeningLeave> lstOpeningLeave)
        {
            // Forwards the list with null as the second argument to the shared FABHRPayroll save.
            return FABHRPayroll.SaveUpdate_OpeningLeave(lstOpeningLeave, null);
        }
        /// <summary>
        /// Saves one payroll result row per employee for the given month and year. The null-list
        /// check runs before any context lookup, and the subscription check runs before the try
        /// block. Each employee becomes one SaveEtPayrollProcess command, and all commands go to
        /// the database in one SetData call. An empty list is not rejected here and reaches SetData
        /// with no commands.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PayrollProcess(int for_month, int for_year, List<ABHRPayInfo> lst_salary)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            #region Check for Invalid Input
            if (lst_salary == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lst_salary");
            }
            #endregion

            APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
            if (exData == null) { return ret_info; }

            if (FABDataService.IsSubscriptionExpired(exData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }

            try
            {
                // The Save right on PayrollProcess is checked once for the whole batch, not once
                // per employee.
                ret_info = FABConfigurationService.CheckForUserPermission(exData, AbMenuMaster.PayrollProcess, AbDocumentRightBasedAction.Save);
                if (ret_info.ReturnCode != APIReturnCode.OK)
                {
                    return ret_info;
                }
                List<SetDataInfo> lstQS = new List<SetDataInfo>();

                foreach (ABHRPayInfo emp in lst_salary)
                {
                    if (ret_info.ReturnCode != APIReturnCode.OK)
                    {
                        return ret_info;
                    }

                    // QueryParamML values carry no names, so the order here must match the
                    // placeholders of the SaveEtPayrollProcess query. Each row gets a fresh Guid
                    // and the current server time.
                    lstQS.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtPayrollProcess,
                        new QueryParamML[]
                        {
                                    new QueryParamML ( ParamTypeML.Guid , Guid.NewGuid() ),
                                    new QueryParamML ( ParamTypeML.DateTime , DateTime.Now ),
                                    new QueryParamML ( ParamTypeML.Guid , exData.enterprise_id ),
                                    new QueryParamML ( ParamTypeML.Guid , exData.company_id ),
                                    new QueryParamML ( ParamTypeML.Guid , emp.emp_id ),
                                    new QueryParamML ( ParamTypeML.Int , for_month ),
                                    new QueryParamML ( ParamTypeML.Int , for_year ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.paid_days ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.ctc ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.in_hand ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc1 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc2 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc3 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc4 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc5 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc6 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc7 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc8 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc9 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc10 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.ot_amount ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.leave_benefit ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.indemnity ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.bonus ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.loan ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.advance ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.tds ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.esi ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.lwf ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.prof_tax),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.net_payable ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.esi_employer ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf_employer ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf_ac1_employer ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf_ac1 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf_ac10 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf_ac2 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf_ac21 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf_ac22 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.lwf_employer ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.esi_on ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf_on ),
                                    new QueryParamML ( ParamTypeML.Decimal , ABConvert.ToDouble(emp.vpf) ),


                        }
                    ));
                }
                return DataAccess.SetData(exData, lstQS);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_PayrollProcess" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Posts salary after the subscription check and the Save right on SalaryPost; the posting
        /// itself is done by FABHRPayroll.SalaryPost with the resolved context.
        /// </summary>
        public ABServiceRetObject SalaryPost(AbISalaryPost info)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
            if (exData == null) { return ret_info; }

            if (FABDataService.IsSubscriptionExpired(exData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }

            try
            {
                ret_info = FABConfigurationService.CheckForUserPermission(exData, AbMenuMaster.SalaryPost, AbDocumentRightBasedAction.Save);
                if (ret_info.ReturnCode != APIReturnCode.OK)
                {
                    return ret_info;
                }
                return FABHRPayroll.SalaryPost(exData, info);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SalaryPost" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Removes payroll result rows for the given month and year, one DeleteEtPayrollProcess
        /// command per listed employee, all sent in one SetData call. Only emp_id is read from each
        /// entry; the amounts in ABHRPayInfo are ignored. It needs the Remove right on
        /// PayrollProcess.
        /// </summary>
        public ABServiceRetObject Delete_PayrollProcess(int for_month, int for_year, List<ABHRPayInfo> lst_salary)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            #region Check for Invalid Input
            if (lst_salary == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lst_salary");
            }
            #endregion

            APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
            if (exData == null) { return ret_info; }

            if (FABDataService.IsSubscriptionExpired(exData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }
            try
            {
                ret_info = FABConfigurationService.CheckForUserPermission(exData, AbMenuMaster.PayrollProcess, AbDocumentRightBasedAction.Remove);
                if (ret_info.ReturnCode != APIReturnCode.OK)
                {
                    return ret_info;
                }
                List<SetDataInfo> lstQS = new List<SetDataInfo>();

                foreach (ABHRPayInfo emp in lst_salary)
                {
                    if (ret_info.ReturnCode != APIReturnCode.OK)
                    {
                        return ret_info;
                    }

                    // Each delete is keyed by enterprise, company, employee, month and year, in
                    // that positional order.
                    lstQS.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtPayrollProcess,
                        new QueryParamML[]
                        {
                                    new QueryParamML ( ParamTypeML.Guid , exData.enterprise_id ),
                                    new QueryParamML ( ParamTypeML.Guid , exData.company_id ),
                                    new QueryParamML ( ParamTypeML.Guid , emp.emp_id ),
                                    new QueryParamML ( ParamTypeML.Int , for_month ),
                                    new QueryParamML ( ParamTypeML.Int , for_year ),
                        }
                    ));
                }
                return DataAccess.SetData(exData, lstQS);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Delete_PayrollProcess" + Environment.NewLine + exc.Message.ToString());
            }
        }

        /// <summary>
        /// Saves new salary review entries after checking the Edit right on SalaryReview. Each
        /// entry is cleaned and validated in turn, and the first invalid entry returns its error
        /// before anything is written, so a batch is either queued in full or not written at all.
        /// Every valid entry becomes one SaveEmployeeSalary command with a new Guid, and the list
        /// is written in one SetData call.
        /// </summary>
        public ABServiceRetObject SaveUpdate_SalaryReview(List<AbIEmployeeSalary> lstSalaryReview)
        {
            #region Check for Invalid Input

            if (lstSalaryReview == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstSalaryReview");
            }
            #endregion
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData exData = APIExtendedData.GetExtendedData(ret_data);
            if (exData == null) { return ret_data; }

            if (FABDataService.IsSubscriptionExpired(exData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }
            try
            {
                ret_data = FABConfigurationService.CheckForUserPermission(exData, AbMenuMaster.SalaryReview, AbDocumentRightBasedAction.Edit);
                if (ret_data.ReturnCode != APIReturnCode.OK)
                {
                    return ret_data;
                }

                List<SetDataInfo> lstQS = new List<SetDataInfo>();

                foreach (AbIEmployeeSalary emp in lstSalaryReview)
                {
                    // Cleaning runs before IsValid so validation sees the defaulted values.
                    emp.SetDefaultValuesAndCleanData();

                    // The validation result overwrites ret_data; on success it holds OK, which is
                    // why the loop can carry on.
                    ret_data = emp.IsValid(AbMenuMaster.SalaryReview, false);
                    if (ret_data.ReturnCode != APIReturnCode.OK)
                    {
                        return ret_data;
                    }

                    // Positional parameters: the order here must match the SaveEmployeeSalary
                    // query's placeholders.
                    lstQS.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmployeeSalary,
                        new QueryParamML[]
                        {
                                    new QueryParamML ( ParamTypeML.Guid , Guid.NewGuid() ),
                                    new QueryParamML ( ParamTypeML.DateTime , DateTime.Now ),
                                    new QueryParamML ( ParamTypeML.Guid , exData.enterprise_id ),
                                    new QueryParamML ( ParamTypeML.Guid , exData.company_id ),
                                    new QueryParamML ( ParamTypeML.Guid , emp.employee_id ),
                                    new QueryParamML ( ParamTypeML.Date , emp.effective_from),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc1 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc2),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc3),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc4),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc5 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc6 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc7),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc8),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc9),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.misc10 ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.esi_employee ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.esi_employer ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf_employee ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.pf_employer ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.lwf_employee ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.lwf_employer ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.professional_tax),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.tds),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.ctc ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.in_hand ),
                                    new QueryParamML ( ParamTypeML.Decimal , emp.vpf ),



                        }
                    ));
                }

                return DataAccess.SetData(exData, lstQS);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_SalaryReview" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the minutes from from_time to to_time by placing both times of day on the same
        /// fixed calendar date, so only the clock time counts. For "09:30" to "17:15" this gives
        /// 465. A to_time earlier than from_time gives a negative count, for example "22:00" to
        /// "01:00" gives -1260. Each string is parsed three times, once per component.
        /// </summary>
        int GetMinutes(string from_time, string to_time)
        {
            DateTime start = new DateTime(2001, 1, 1, ABConvert.ToDateTimeFromString(from_time, "").Hour, ABConvert.ToDateTimeFromString(from_time, "").Minute, ABConvert.ToDateTimeFromString(from_time, "").Second);
            DateTime end = new DateTime(2001, 1, 1, ABConvert.ToDateTimeFromString(to_time, "").Hour, ABConvert.ToDateTimeFromString(to_time, "").Minute, ABConvert.ToDateTimeFromString(to_time, "").Second);
            return ABConvert.ToInt32(end.Subtract(start).TotalMinutes);
        }
        /// <summary>
        /// Turns timesheet rows into one service-note invoice for a month and location, then saves
        /// it through FABDataService.SaveUpdate_Invoice. The invoice is dated the first day of that
        /// month, and its party is taken from the first detail row. Each detail row becomes one
        /// item line priced as hours times rate, with tax on top, and the invoice totals are summed
        /// line by line.
        /// </summary>
        public ABServiceRetObject SaveTimesheetBasedBilling(int month, int year, string location_id, List<AbTimesheetBasedBillingInfo> lstDetail, List<AbIIDValue> ledger_attribute_list)
        {
            // Month must be 1 to 12, and the year check below accepts only 2020 to 2050. Both also
            // keep new DateTime(year, month, 1) from throwing.
            if (month < 1 || month > 12)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: month " + month);
            }
            if (year < 2020 || year > 2050)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: year " + year);
            }
            if (location_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: location_id" + location_id);
            }

            // At least one detail row is required, because the invoice party is read from
            // lstDetail[0].
            if (lstDetail == null || lstDetail.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: lstDetail" + lstDetail);
            }

            #region Declaration
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.Error, "Error");
            #endregion
            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_data);
                if (exData == null) { return ret_data; }

                if (FABDataService.IsSubscriptionExpired(exData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }
                // Builds the invoice with a new ID, and the location and party set through the
                // nested id properties.
                AbIInvoice info = new AbIInvoice();
                info.id = Guid.NewGuid().ToString();
                info.location.id = location_id;
                // Only the first row's Customer is used; the Customer values on the other rows are
                // not read.
                info.party.id = lstDetail[0].Customer.id;
                info.type = AbInvoiceType.ServiceNote;
                info.payment_link = AbPaymentLink.None;
                info.reason_for_issue_note = ABReasonForIssueNote.OtherReasons;
                // For an int-backed enum, GetHashCode returns the underlying value, so gst_type
                // and tax_style store the numeric enum values.
                info.gst_type = AbSalesGSTType.CGST.GetHashCode();
                info.rcm_applicable = false;
                // The warehouse and category are looked up by the fixed name "Default".
                info.warehouse.id = FABImportService.GetID(exData, AbMenuMaster.Warehouse, "Default");
                info.category.id = FABImportService.GetID(exData, AbMenuMaster.Category, "Default");
                // The currency is the company's base currency, so the conversion rate is fixed at
                // 1.
                info.currency_code = ServerStatic.GetCompanyGeneralSetup(exData).base_currency_code;
                info.conversion_rate = 1d;
                info.voucher_number = new AbIVoucherNumbering();
                // Voucher date and due date are both the first day of the requested month.
                info.vdate = ABConvert.ToDateTimeString(new DateTime(year, month, 1));
                info.ref_no = "";
                info.due_date = info.vdate;
                info.tax_style = ABTaxStyle.TaxExcluded.GetHashCode();
                info.document_billing_charges = new AbIDocumentBillingCharges();
                // The remark shows the month without padding, while ref_vno below pads it to two
                // digits; for month 3 ref_vno ends in the year, a hyphen and 03.
                info.remark = "Timesheet Based billing For the Month: " + month + "-" + year;
                info.ledger_attribute_list = ledger_attribute_list;
                info.ref_vno = "Timesheet Based " + year.ToString() + "-" + month.ToString("D2");

                info.item_detail = new List<AbItemDetail>();

                foreach (var row in lstDetail)
                {
                    AbItemDetail itemdetail = new AbItemDetail();
                    // Defaults are applied first so the line has its nested objects and attribute
                    // slots before they are filled in.
                    itemdetail.SetDefaultValuesAndCleanData();
                    itemdetail.item.id = row.Item.id;
                    // The item master is fetched once per row. If it cannot be turned into
                    // AbIItemMaster, the line keeps its default posting GL instead of the item's
                    // sales GL.
                    AbIItemMaster itemInfo = ABConvert.JsonToClass(typeof(AbIItemMaster), FABDataService.Display_Item(exData, row.Item.id).JsonDataTable) as AbIItemMaster;
                    if (itemInfo != null) itemdetail.posting_gl.id = itemInfo.sales_gl_id;
                    // Attribute slot 0 carries the employee and slot 1 the activity, so both slots
                    // must exist after SetDefaultValuesAndCleanData.
                    itemdetail.attribute_list[0].id = row.Employee.id;
                    itemdetail.attribute_list[1].id = row.Activity.id;
                    itemdetail.qty = row.Hours;
                    itemdetail.rate = row.Rate;
                    // A row of 8 hours at rate 150 with a tax rate of 18 gives amount 1200 and
                    // tax_amount 1200 * 18 / 100 = 216.
                    itemdetail.amount = row.Rate * row.Hours;
                    itemdetail.tax.id = row.Taxcode.id;
                    itemdetail.tax_rate = row.TaxRate;
                    itemdetail.tax_amount = itemdetail.amount * row.TaxRate / 100;
                    // bill_value and taxable_total both add up the pre-tax amounts, and
                    // tax_amount_total adds up the line taxes.
                    info.document_billing_charges.bill_value += itemdetail.amount;
                    info.document_billing_charges.taxable_total += itemdetail.amount;
                    info.document_billing_charges.tax_amount_total += itemdetail.tax_amount;
                    info.item_detail.Add(itemdetail);
                }
                // The bill amount is the pre-tax value plus total tax; for the single row above it
                // comes to 1200 + 216 = 1416.
                info.document_billing_charges.bill_amount = info.document_billing_charges.bill_value + info.document_billing_charges.tax_amount_total;

                #region Save
                // Saving, including any checks the invoice save performs, is left to the shared
                // invoice routine under the Invoice menu.
                return FABDataService.SaveUpdate_Invoice(exData, AbMenuMaster.Invoice, true, info, "", 0);
                #endregion
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveTimesheetBasedBilling" + Environment.NewLine + exc.Message.ToString());
            }
        }
        public ABServiceRetObject Display_Timesheet(string id)
        {
            // Forwards to FABHRPayroll with the Timesheet menu and makes no context check here.
            return FABHRPayroll.Display_Timesheet(id, AbMenuMaster.Timesheet);
        }
        /// <summary>
        /// Resolves the caller's context and hands the save to FABHRPayroll with the Timesheet
        /// menu. This wrapper adds no permission or subscription check of its own.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Timesheet(bool is_new_mode, AbITimesheet timesheet)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null) { return ret_info; }

                return FABHRPayroll.SaveUpdate_Timesheet(exData, AbMenuMaster.Timesheet, is_new_mode, timesheet);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_Timesheet" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Same wrapper shape as SaveUpdate_Timesheet, passing the FormEmployeeLeaveApplication
        /// menu and the new/edit flag through to FABHRPayroll.
        /// </summary>
        public ABServiceRetObject SaveUpdate_LeaveApplication(bool is_new_mode, AbLeaveApplication application)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null) { return ret_info; }

                return FABHRPayroll.SaveUpdate_LeaveApplication(exData, AbMenuMaster.FormEmployeeLeaveApplication, is_new_mode, application);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_LeaveApplication" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Resolves context and delegates the leave encashment save with the
        /// FormEmployeeLeaveEncashment menu.
        /// </summary>
        public ABServiceRetObject SaveUpdate_LeaveEncashment(bool is_new_mode, AbLeaveEncashment encashment)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null) { return ret_info; }

                return FABHRPayroll.SaveUpdate_LeaveEncashment(exData, AbMenuMaster.FormEmployeeLeaveEncashment, is_new_mode, encashment);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_LeaveEncashment" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Resolves context and delegates the leave adjustment save with the
        /// FormEmployeeLeaveAdjustment menu.
        /// </summary>
        public ABServiceRetObject SaveUpdate_LeaveAdjustment(bool is_new_mode, AbLeaveAdjustment info)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null) { return ret_info; }

                return FABHRPayroll.SaveUpdate_LeaveAdjustment(exData, AbMenuMaster.FormEmployeeLeaveAdjustment, is_new_mode, info);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_LeaveAdjustment" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Resolves context and delegates the employee remark save with the FormEmployeeRemark
        /// menu.
        /// </summary>
        public ABServiceRetObject SaveUpdate_EmployeeRemark(bool is_new_mode, AbEmployeeRemark info)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null) { return ret_info; }

                return FABHRPayroll.SaveUpdate_EmployeeRemark(exData, AbMenuMaster.FormEmployeeRemark, is_new_mode, info);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_EmployeeRemark" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Resolves context and delegates the end-of-service save with the FormEmployeeEndOfService
        /// menu.
        /// </summary>
        public ABServiceRetObject SaveUpdate_EndOfService(bool is_new_mode, AbEndOfService end_of_service)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null) { return ret_info; }

                return FABHRPayroll.SaveUpdate_EndOfService(exData, AbMenuMaster.FormEmployeeEndOfService, is_new_mode, end_of_service);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_EndOfService" + Environment.NewLine + exc.Message.ToString());
            }
        }
        public ABServiceRetObject Display_EmployeeTour(string id)
        {
            // Forwards to FABHRPayroll with the EmployeeTour menu and makes no context check here.
            return FABHRPayroll.Display_EmployeeTour(id, AbMenuMaster.EmployeeTour);
        }
        /// <summary>
        /// Resolves context and delegates the tour save with the EmployeeTour menu.
        /// </summary>
        public ABServiceRetObject SaveUpdate_EmployeeTour(bool is_new_mode, AbIEmployeeTour info)
        {
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null) { return ret_info; }

                return FABHRPayroll.SaveUpdate_EmployeeTour(exData, AbMenuMaster.EmployeeTour, is_new_mode, info);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_EmployeeTour" + Environment.NewLine + exc.Message.ToString());
            }
        }
        /// <summary>
        /// Approves an expense claim. One command updates the claim header with its cash/bank GL,
        /// cheque number, date and five ledger attributes, and one command per detail row stores
        /// the approved amount and remark. The financial posting is prepared before anything is
        /// written, and the whole list is then sent in one SetData call. A posting failure returns
        /// before any write.
        /// </summary>
        public ABServiceRetObject UpdateExpenseClaimProcess(AbIExpenseClaimProcess info)
        {
            #region Check for Invalid Input
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }
            // A claim with no detail rows is rejected as invalid input.
            if (info.detail == null || info.detail.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info.detail");
            }
            #endregion
            ABServiceRetObject ret_info = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // IsValid runs before the context lookup and before cleaning, so structural errors are
            // returned even without a resolved context.
            ret_info = info.IsValid(AbMenuMaster.ExpenseClaimProcess, false);
            if (ret_info.ReturnCode != APIReturnCode.OK)
            {
                return ret_info;
            }

            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(ret_info);
                if (exData == null) { return ret_info; }

                ret_info = FABConfigurationService.CheckForUserPermission(exData, AbMenuMaster.ExpenseClaimProcess, AbDocumentRightBasedAction.Edit);
                if (ret_info.ReturnCode != APIReturnCode.OK)
                {
                    return ret_info;
                }

                List<SetDataInfo> lstQS = new List<SetDataInfo>();
                // Defaults are applied after the permission check and before the parameters are
                // read from info.
                info.SetDefaultValuesAndCleanData();

                lstQS.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateExpenseClaimProcess,
                    new QueryParamML[]
                    {
                                    new QueryParamML ( ParamTypeML.Guid , exData.enterprise_id ),
                                    new QueryParamML ( ParamTypeML.Guid , exData.company_id ),
                                    new QueryParamML ( ParamTypeML.Guid , info.claim_no.id ),
                                    new QueryParamML ( ParamTypeML.Guid , info.cash_bank_gl.id ),
                                    new QueryParamML ( ParamTypeML.String , info.cheque_no ),
                                    new QueryParamML ( ParamTypeML.Date , info.vdate ),
                                    new QueryParamML ( ParamTypeML.Guid , info.ledger_attribute_list[0].id ),
                                    new QueryParamML ( ParamTypeML.Guid , info.ledger_attribute_list[1].id ),
                                    new QueryParamML ( ParamTypeML.Guid , info.ledger_attribute_list[2].id ),
                                    new QueryParamML ( ParamTypeML.Guid , info.ledger_attribute_list[3].id ),
                                    new QueryParamML ( ParamTypeML.Guid , info.ledger_attribute_list[4].id ),
                    }
                ));

                foreach (AbIExpenseClaimProcessDetail row in info.detail)
                {

                    lstQS.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateExpenseClaimProcessDetail,
                        new QueryParamML[]
                        {
                                    new QueryParamML ( ParamTypeML.Guid , exData.enterprise_id ),
                                    new QueryParamML ( ParamTypeML.Guid , exData.company_id ),
                                    new QueryParamML ( ParamTypeML.Guid , row.id ),
                                    new QueryParamML ( ParamTypeML.Decimal , row.approved_amount ),
                                    new QueryParamML ( ParamTypeML.String , row.approval_remark ),

                        }
                    ));
                }
                // The posting receives the same lstQS, so any commands it adds to that list are
                // written together with the claim updates in the SetData call below. It posts the
                // claim as Approved.
                ABServiceRetObject financial_posting_ret_info = FABFinancePosting.SaveFinancialPosting(exData, AbMenuMaster.ExpenseClaimProcess, false, info.claim_no.id, info, AbApprovalStatus.Approved, lstQS);
                if (financial_posting_ret_info.ReturnCode != APIReturnCode.OK)
                {
                    return financial_posting_ret_info;
                }

                // The write result replaces ret_info; on failure it is returned without the
                // posting message.
                ret_info = DataAccess.SetData(exData, lstQS);

                if (ret_info.ReturnCode != APIReturnCode.OK)
                {
                    return ret_info;
                }
                // On success the posting's message is appended to the write's message.
                ret_info.Message += financial_posting_ret_info.Message;
                return ret_info;
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateExpenseClaimProcess" + Environment.NewLine + exc.Message.ToString());
            }
        }
        public ABServiceRetObject Display_ExpenseClaim(string id)
        {
            // Forwards to FABHRPayroll with the EmployeeExpenseClaim menu and makes no context
            // check here.
            return FABHRPayroll.Display_ExpenseClaim(id, AbMenuMaster.EmployeeExpenseClaim);
        }
        #endregion
    }
}
