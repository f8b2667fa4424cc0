/*
 * Posts one month's payroll as journal vouchers, and saves HR master records and employee salary
 * and posting rows. SalaryPost builds the voucher number and reuses an existing voucher id when
 * one with the same prefix exists. It loads the payroll rows and builds one voucher per posting
 * location, adding ledger lines through AddInSalaryPost. DistributeSalaryAsPerTimesheet then
 * splits employee-tagged lines by timesheet hours, and MergeJVDetailInSalaryPost folds matching
 * lines together before the save. The designation, department and category savers validate first
 * and then run their queued set queries. The salary and posting savers only append queries to a
 * list the caller passes in and executes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Net.Http;
using Newtonsoft.Json;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Net.Mail;
using SendGrid.Helpers.Mail;
using SendGrid;

using ABGeneral;

namespace ABServer
{
    internal static partial class FABHRPayroll
    {
        #region Payroll
        /// <summary>
        /// Returns the first failing save result, or Success. An empty payroll result also returns
        /// Success, with the message "Nothing to post". Vouchers already saved for earlier
        /// locations in the loop stay saved when a later location fails.
        /// </summary>
        internal static ABServiceRetObject SalaryPost(APIExtendedData apiData, AbISalaryPost info)
        {
            // A null request is rejected before any query runs, because info supplies year, month,
            // location and vdate for everything below.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.AccessFail_InvalidInput, "Invalid Input : info");
            }
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.SqlError, "Error");
            string sql_error = String.Empty;

            // Replaces any voucher number sent by the caller, so the number depends only on year
            // and month. For month 3, D2 gives "03" and D4 turns num 1 into "0001", so vno reads
            // prefix "/0001/" suffix.
            info.voucher_number = new AbIVoucherNumbering();
            info.voucher_number.prefix = "AutoSalary" + info.year + "-" + info.month.ToString("D2");
            info.voucher_number.num = 1;
            info.voucher_number.vno = info.voucher_number.prefix + "/" + info.voucher_number.num.ToString("D4") + "/" + info.voucher_number.suffix;
            // Looks for an earlier salary-post general-entry journal with the same prefix in this
            // company. Posting the same month again therefore updates that voucher rather than
            // creating a second one.
            DataSet dsJournal = FABDataService.GetMisc(apiData, "select id, suffix from tr_journal "
                                                                +" where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' "
                                                                +" and vtype = " + AbMenuMaster.SalaryPost.GetHashCode() + " And prefix = '" + info.voucher_number.prefix + "' "
                                                                +" And sub_type = " + TransactionSubType.GeneralEntry.GetHashCode(),
                                                                DatabaseType.Online, out sql_error);

            // Defaults to a fresh id and insert mode. These are only replaced when the lookup
            // above returns a row.
            string id = Guid.NewGuid().ToString();
            bool is_new_mode = true;
            // When an earlier voucher exists, its id and stored suffix are reused and vno is
            // rebuilt so it carries that suffix.
            if (AbValidateData.IsNotValidDataSet(dsJournal) == false)
            {
                id = ABConvert.ToString(dsJournal.Tables[0].Rows[0]["id"]);
                is_new_mode = false;
                info.voucher_number.suffix = ABConvert.ToString(dsJournal.Tables[0].Rows[0]["suffix"]);
                info.voucher_number.vno = info.voucher_number.prefix + "/" + info.voucher_number.num.ToString("D4") + "/" + info.voucher_number.suffix;
            }

            string sql_ActiveEmployee = string.Empty;

            // The month's first day, its last day from GetLastDate, and the previous month are
            // passed to the payroll query. For month 1, AddMonths(-1) rolls back to month 12 of
            // the year before, which is why both Month and Year of dtPrevMonth are sent.
            DateTime dtStart = new DateTime(info.year, info.month, 1);
            DateTime dtEnd = FABDataService.GetLastDate(dtStart);
            DateTime dtPrevMonth = dtStart.AddMonths(-1);

            // dsJournal is reused to hold the payroll rows. The parameters are positional, so
            // their order must match what the PayrollDisplay query expects. Each row supplies the
            // branch_id, salary_wages, misc1..misc10 and deduction columns read below.
            dsJournal = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.PayrollDisplay, out sql_error
                            , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.Int, info.month)
                            , new QueryParamML(ParamTypeML.Int, info.year)
                            , new QueryParamML(ParamTypeML.Date, dtStart)
                            , new QueryParamML(ParamTypeML.Date, dtEnd)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, sql_ActiveEmployee)
                            , new QueryParamML(ParamTypeML.Int, dtPrevMonth.Month)
                            , new QueryParamML(ParamTypeML.Int, dtPrevMonth.Year));

            // A non-blank error from the payroll query ends the call before any voucher is built.
            if (string.IsNullOrWhiteSpace(sql_error) == false)
            {
                return new ABServiceRetObject(APIReturnCode.SqlError, sql_error);
            }

            // No payroll rows for the month counts as success, not an error.
            if (ABConvert.IsEmptyDataSet(dsJournal) == true)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "Nothing to post");
            }

            // The company's base currency code is handed to every AddInSalaryPost call, so all
            // lines are built in that currency.
            string company_CurrencyCode = ServerStatic.GetCompanyGeneralSetup(apiData).base_currency_code;

            // Holds the locations that each get their own voucher, in first-seen order with no
            // duplicates.
            List<string> lstPostingLocation = new List<string>();
            AbIHRPayrollOthers abHRPayrolOthers = ServerStatic.GetHRPayrollOthersSetup(apiData);
            List<AbIHRPayrollSalary> payrollSalarySetup = ServerStatic.GetHRPayrollSalarySetup(apiData);
            AbIFinanceSetup finSetupCompany = ServerStatic.GetCompanyFinanceSetup(apiData);

            // In single-branch mode, everything posts to the caller's info.location, whatever
            // branch_id the rows carry.
            if (abHRPayrolOthers.salary_posting_branch == ABSalaryPostingBranch.SingleBranch)
            {
                lstPostingLocation.Add(info.location.id);
            }
            else
            {
                // Otherwise each distinct branch_id from the payroll rows becomes a posting
                // location. For rows with branches A, B, A, the list is A, B.
                foreach (DataRow dr in dsJournal.Tables[0].Rows)
                {
                    string branchId = ABConvert.ToString(dr["branch_id"]);
                    if (lstPostingLocation.Contains(branchId) == false)
                    {
                        lstPostingLocation.Add(branchId);
                    }
                }

            }

            // Every location's voucher gets the same id, the same voucher_number instance and the
            // same is_new_mode value.
            foreach (string locationID in lstPostingLocation)
            {
                AbIJournalVoucher voucher = new AbIJournalVoucher();
                voucher.id = id;
                // The voucher is saved already Posted with document status Save, so the save call
                // receives it in its final state.
                voucher.common_property.approval_status = AbApprovalStatus.Posted;
                voucher.common_property.document_status = AbDocumentStatus.Save;
                voucher.location.id = locationID;
                voucher.sub_type = TransactionSubType.GeneralEntry;
                voucher.vdate = info.vdate;
                voucher.voucher_number = info.voucher_number;
                voucher.category.id = "NotApplicable";

                // Reused inside the misc loop below to hold the current component amount.
                double amount_lc = 0;

                //get attribute mst_ledger_detail::AttributeApplicableInfo in single query and pass it to SalaryPostSingleEntry

                DataSet dsLedgerAttributeApplicableInfo = FABDataService.GetMisc(apiData, "Select id, name, attribute1_applicable, attribute2_applicable, attribute3_applicable, attribute4_applicable, attribute5_applicable, project_attribute_tracking "
                                                                                + " from mst_ledger "
                                                                                + " Where enterprise_id = '" + apiData.enterprise_id + "'",
                                                            DatabaseType.Online, out sql_error);

                // Chooses which rows feed this location's voucher. Single-branch mode takes every
                // row; otherwise rows are filtered by branch_id equal to the current location.
                AbIIDValue ledging = null;
                DataRow[] rows = null;
                if (abHRPayrolOthers.salary_posting_branch == ABSalaryPostingBranch.SingleBranch)
                {
                    rows = dsJournal.Tables[0].Select();
                }
                else
                {
                    rows = dsJournal.Tables[0].Select("branch_id = '" + locationID + "'");
                }


                // Each payroll row adds its component lines, then its statutory and other lines,
                // to this location's ledger_detail.
                foreach (DataRow dr in rows)
                {
                    // The row's salary_wages value picks the counter ledger. Salary rows use the
                    // Salary default ledger and all other values use Wages.
                    ABSalaryWages salaryWages = (ABSalaryWages)ABConvert.ToInt32(dr["salary_wages"]);
                    AbIIDValue debitLedging = salaryWages == ABSalaryWages.Salary
                                                ? finSetupCompany.GetDefaultLedger(ABDefaultLedger.Salary)
                                                : finSetupCompany.GetDefaultLedger(ABDefaultLedger.Wages);

                    // Ensures TDS details are attached only to the first misc line posted for this
                    // row.
                    bool isTDSDeductionDone = false;
                    // misc1..misc10 map to payrollSalarySetup[0..9]. A nonzero misc column beyond
                    // the setup's count is skipped. For example, with 6 setup entries, misc8 is
                    // never posted.
                    for (int i = 1; i <= 10; i++)
                    {
                        amount_lc = ABConvert.ToDouble(dr["misc" + i]);
                        if (amount_lc != 0 && payrollSalarySetup.Count >= i)
                        {
                            // The setup entry supplies a separate GL for salary rows and for wages
                            // rows, matching the choice of debitLedging above.
                            ledging = salaryWages == ABSalaryWages.Salary
                                        ? payrollSalarySetup[i - 1].salary_posting_gl
                                        : payrollSalarySetup[i - 1].wages_posting_gl;

                            // A component whose posting GL id is not a valid GUID is left out of
                            // the voucher, even when its amount is nonzero.
                            if (AbValidateData.IsValidGUID(ledging.id))
                            {
                                // The first two arguments are the ledger pair for the line. How
                                // they become debit and credit is decided inside AddInSalaryPost,
                                // which also receives the row for its attribute values.
                                AddInSalaryPost(ledging, debitLedging, amount_lc, dr, finSetupCompany.ledger_document_attribute
                                                , dsLedgerAttributeApplicableInfo, voucher.ledger_detail
                                                , company_CurrencyCode);

                                if (isTDSDeductionDone == false)
                                {
                                    // The row's TDS deduction is recorded on the line that
                                    // AddInSalaryPost produced for the first posted component,
                                    // with that component's amount as the gross. The section id
                                    // and rate are fixed values set here.
                                    AbITDSInfo objTDSInfo = new AbITDSInfo();
                                    objTDSInfo.gross_amount = amount_lc;
                                    objTDSInfo.tds_amount = ABConvert.ToDouble(dr["tds_deduction"]);
                                    objTDSInfo.section.id = "3e3b7f58-abdc-11eb-ba4e-00505698b97d";
                                    objTDSInfo.ledger.id = finSetupCompany.GetDefaultLedger(ABDefaultLedger.TDS_Salary).id;
                                    objTDSInfo.rate = 10;
                                    // Targets the last entry of ledger_detail, which follows the
                                    // AddInSalaryPost call just made.
                                    voucher.ledger_detail[voucher.ledger_detail.Count - 1].tds_info = objTDSInfo;
                                    isTDSDeductionDone = true;
                                }

                            }

                        }
                    }

                    // From here on, each call posts one payroll column with a fixed ledger pair.
                    // Employee deductions pair debitLedging with the matching employee ledger.
                    // Employer contributions pair the employer ledger with the employee ledger.
                    // Overtime, leave salary and bonus put their own ledger first and debitLedging
                    // second. Amounts come straight from the row, whether zero or not.
                    AddInSalaryPost(debitLedging, finSetupCompany.GetDefaultLedger(ABDefaultLedger.ESI_EMPLOYEE)
                                    , ABConvert.ToDouble(dr["esi_deduction"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(finSetupCompany.GetDefaultLedger(ABDefaultLedger.ESI_EMPLOYER)
                                    , finSetupCompany.GetDefaultLedger(ABDefaultLedger.ESI_EMPLOYEE)
                                    , ABConvert.ToDouble(dr["employer_esi"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(debitLedging
                                    , finSetupCompany.GetDefaultLedger(ABDefaultLedger.PF_EMPLOYEE)
                                    , ABConvert.ToDouble(dr["pf_deduction"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(finSetupCompany.GetDefaultLedger(ABDefaultLedger.PF_EMPLOYER)
                                    , finSetupCompany.GetDefaultLedger(ABDefaultLedger.PF_EMPLOYEE)
                                    , ABConvert.ToDouble(dr["employer_pf_total"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(debitLedging
                                    , finSetupCompany.GetDefaultLedger(ABDefaultLedger.VPF_EMPLOYEE)
                                    , ABConvert.ToDouble(dr["vpf_amount"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(debitLedging
                                    , finSetupCompany.GetDefaultLedger(ABDefaultLedger.LWF_EMPLOYEE)
                                    , ABConvert.ToDouble(dr["lwf_deduction"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(finSetupCompany.GetDefaultLedger(ABDefaultLedger.LWF_EMPLOYER)
                                    , finSetupCompany.GetDefaultLedger(ABDefaultLedger.LWF_EMPLOYEE)
                                    , ABConvert.ToDouble(dr["lwf_employer"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(finSetupCompany.GetDefaultLedger(ABDefaultLedger.OT_Payment)
                                    , debitLedging
                                    , ABConvert.ToDouble(dr["ot_amount"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(debitLedging
                                    , finSetupCompany.GetDefaultLedger(ABDefaultLedger.Deduction_PT)
                                    , ABConvert.ToDouble(dr["pt_deduction"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(finSetupCompany.GetDefaultLedger(ABDefaultLedger.Salary_Leave)
                                    , debitLedging
                                    , ABConvert.ToDouble(dr["leave_salary"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    // Indemnity does not use debitLedging at all; it pairs the service ledger with
                    // the provision ledger.
                    AddInSalaryPost(finSetupCompany.GetDefaultLedger(ABDefaultLedger.Indemnity_Service)
                                    , finSetupCompany.GetDefaultLedger(ABDefaultLedger.Indemnity_Provision)
                                    , ABConvert.ToDouble(dr["indemnity"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(finSetupCompany.GetDefaultLedger(ABDefaultLedger.Bonus)
                                    , debitLedging
                                    , ABConvert.ToDouble(dr["bonus"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(debitLedging
                                    , finSetupCompany.GetDefaultLedger(ABDefaultLedger.Loan)
                                    , ABConvert.ToDouble(dr["loan_deduction"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);

                    AddInSalaryPost(debitLedging
                                    , finSetupCompany.GetDefaultLedger(ABDefaultLedger.Finance)
                                    , ABConvert.ToDouble(dr["finance_deduction"]), dr
                                    , finSetupCompany.ledger_document_attribute, dsLedgerAttributeApplicableInfo
                                    , voucher.ledger_detail
                                    , company_CurrencyCode);
                }

                // Distribution runs before merging. Lines split by project attributes can then be
                // combined with other lines that carry the same ledger, attributes and side, which
                // merging first would not catch.
                voucher.ledger_detail = DistributeSalaryAsPerTimesheet(apiData, info, voucher.ledger_detail, dsLedgerAttributeApplicableInfo);
                voucher.ledger_detail = MergeJVDetailInSalaryPost(voucher.ledger_detail);

                // Saves this location's voucher using the shared id and mode, and stops at the
                // first failure.
                ABServiceRetObject retObj_JV = FABDataService.SaveUpdate_JournalVoucher(apiData, AbMenuMaster.SalaryPost, is_new_mode, voucher);
                if (retObj_JV.ReturnCode != APIReturnCode.Success)
                {
                    return retObj_JV;
                }
            }

            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Splits employee-tagged ledger lines across the employee's timesheet hours for the month,
        /// copying the enabled project attributes onto each split. Several settings lead to the
        /// input list being returned as is: no configured allocation attributes, no document
        /// attributes, no attribute of employee type, or no timesheet rows. dsLedger is the
        /// mst_ledger lookup built in SalaryPost, and its project_attribute_tracking flag decides
        /// which ledgers are split.
        /// </summary>
        static List<AbLedgerDetail> DistributeSalaryAsPerTimesheet(APIExtendedData apiData, AbISalaryPost info, List<AbLedgerDetail> ledger_detail, DataSet dsLedger)
        {
            AbIHRPayrollOthers abHRPayrolOthers = ServerStatic.GetHRPayrollOthersSetup(apiData);
            if (string.IsNullOrWhiteSpace(abHRPayrolOthers.salary_allocation_project_attributes))
            {
                return ledger_detail;
            }

            List<ABCustomFields> ledger_document_attribute = ServerStatic.GetCompanyFinanceSetup(apiData).ledger_document_attribute;
            if (ledger_document_attribute == null || ledger_document_attribute.Count <= 0)
            {
                return ledger_detail;
            }

            // Finds the first document attribute of employee type. Its index is used to read the
            // employee id from each line's attribute_list.
            int idxSalaryEmployeeAttribtue = -1;
            for (int i = 0; i < ledger_document_attribute.Count; i++)
            {
                if (ledger_document_attribute[i].field_master_type == ABAttributeMasterType.MstEmployee)
                {
                    idxSalaryEmployeeAttribtue = i;
                    break;
                }
            }
            if (idxSalaryEmployeeAttribtue == -1)
            {
                return ledger_detail;
            }

            string sql_Error = "";
            // Builds one column fragment, used both in the select list and in the group by. Each
            // result row is then one employee combined with one set of enabled project attribute
            // values, holding that group's summed hours.
            string sql_ActiveProjectAttribute = "";

            if (abHRPayrolOthers.IsApplicableProjectAttributeInSalaryAllocation(ABProjectAttribute.Project))
            {
                sql_ActiveProjectAttribute += ", det.project_id ";
            }
            if (abHRPayrolOthers.IsApplicableProjectAttributeInSalaryAllocation(ABProjectAttribute.WorkOrder))
            {
                sql_ActiveProjectAttribute += ", det.work_order_id ";
            }
            if (abHRPayrolOthers.IsApplicableProjectAttributeInSalaryAllocation(ABProjectAttribute.Site))
            {
                sql_ActiveProjectAttribute += ", det.site_id ";
            }
            if (abHRPayrolOthers.IsApplicableProjectAttributeInSalaryAllocation(ABProjectAttribute.Activity))
            {
                sql_ActiveProjectAttribute += ", det.project_activity_id ";
            }

            // The timesheet query is limited to this company and to the posting year and month
            // through year() and month() on timesheet_date.
            DataSet dsEmp = FABDataService.GetMisc(apiData, "select det.emp_id " + sql_ActiveProjectAttribute + ",  sum(det.hours) as hours "
                                                            + " from tr_timesheet_detail det "
                                                            + " where det.enterprise_id = '" + apiData.enterprise_id + "' and det.company_id = '" + apiData.company_id + "'"
                                                            + " and year(det.timesheet_date) = " + info.year + " and month(det.timesheet_date) = " + info.month
                                                            + " group by det.emp_id " + sql_ActiveProjectAttribute + " ",
                                                            DatabaseType.Online, out sql_Error);

            // Without timesheet data nothing can be allocated, so every line passes through
            // unchanged.
            if (AbValidateData.IsNotValidDataSet(dsEmp) == true)
            {
                return ledger_detail;
            }

            // Collects the result, keeping the original line order. A split line's pieces sit
            // where the original line was.
            List<AbLedgerDetail> lstLedgerDetail = new List<AbLedgerDetail>();
            foreach (AbLedgerDetail detLedger in ledger_detail)
            {
                //if not ledger to distribute, immediately add to new list and continue with next ledger
                DataRow[] rowLedger = dsLedger.Tables[0].Select("id = '" + detLedger.ledger.id + "'");
                // Lines are kept unsplit when their ledger is not in the lookup, when the ledger
                // does not track project attributes, when the line has no employee id, or when
                // that employee has no timesheet rows.
                if (rowLedger == null || rowLedger.Length == 0)
                {
                    lstLedgerDetail.Add(detLedger);
                    continue;
                }

                if (ABConvert.ToInt32(rowLedger[0]["project_attribute_tracking"]) == 0)
                {
                    lstLedgerDetail.Add(detLedger);
                    continue;
                }

                Guid empId = ABConvert.ToGuid(detLedger.attribute_list[idxSalaryEmployeeAttribtue].id);
                if (empId == Guid.Empty)
                {
                    lstLedgerDetail.Add(detLedger);
                    continue;
                }

                DataRow[] rowEmp = dsEmp.Tables[0].Select("emp_id = '" + empId + "'");
                if (rowEmp == null || rowEmp.Length == 0)
                {
                    lstLedgerDetail.Add(detLedger);
                    continue;
                }

                // Sums hours over all of the employee's groups to get the denominator for the
                // shares below.
                double total_Hours = 0;
                foreach (DataRow drEmp in rowEmp)
                {
                    total_Hours += ABConvert.ToDouble(drEmp["hours"]);
                }

                foreach (DataRow drEmp in rowEmp)
                {
                    // Serialises the line to JSON and back to get an independent copy. Changing a
                    // split's attributes or amounts therefore never touches the original line or
                    // the other splits, and tds_info is copied into each split.
                    AbLedgerDetail item = ABConvert.JsonToClass(typeof(AbLedgerDetail), ABConvert.ClassToJson(detLedger)) as AbLedgerDetail;

                    // Only the attributes enabled for allocation are overwritten, matching the
                    // columns the timesheet query selected. Attributes that are not enabled keep
                    // the original line's values.
                    if (abHRPayrolOthers.IsApplicableProjectAttributeInSalaryAllocation(ABProjectAttribute.Project))
                    {
                        item.project.id = ABConvert.ToString(drEmp["project_id"]);
                    }
                    if (abHRPayrolOthers.IsApplicableProjectAttributeInSalaryAllocation(ABProjectAttribute.WorkOrder))
                    {
                        item.work_order.id = ABConvert.ToString(drEmp["work_order_id"]);
                    }
                    if (abHRPayrolOthers.IsApplicableProjectAttributeInSalaryAllocation(ABProjectAttribute.Site))
                    {
                        item.site.id = ABConvert.ToString(drEmp["site_id"]);
                    }
                    if (abHRPayrolOthers.IsApplicableProjectAttributeInSalaryAllocation(ABProjectAttribute.Activity))
                    {
                        item.project_activity.id = ABConvert.ToString(drEmp["project_activity_id"]);
                    }

                    // Each split takes its share of hours. For example, a 9000 line with groups of
                    // 30 and 60 hours (total 90) becomes 3000 and 6000. Both currency amounts use
                    // the same ratio.
                    item.amount_fc = (ABConvert.ToDouble(drEmp["hours"]) / total_Hours) * detLedger.amount_fc;
                    item.amount_lc = (ABConvert.ToDouble(drEmp["hours"]) / total_Hours) * detLedger.amount_lc;
                    lstLedgerDetail.Add(item);
                }
            }

            return lstLedgerDetail;
        }

        /// <summary>
        /// Combines lines that share a ledger, five attribute ids and a debit_credit side by adding
        /// their amounts into the first matching line. The first-seen order is kept. Every line
        /// must have at least five entries in attribute_list, since indexes 0–4 are read.
        /// </summary>
        static List<AbLedgerDetail> MergeJVDetailInSalaryPost(List<AbLedgerDetail> ledger_detail)
        {
            List<AbLedgerDetail> lstLedgerDetail = new List<AbLedgerDetail>();

            foreach (AbLedgerDetail detLedger in ledger_detail)
            {
                // The first line is always kept. Any line carrying a nonzero TDS amount is kept on
                // its own, so its tds_info is not summed into another line.
                if (lstLedgerDetail.Count == 0 || detLedger.tds_info.tds_amount != 0)
                {
                    lstLedgerDetail.Add(detLedger);
                    continue;
                }

                bool isFound = false;
                // Ids are compared as GUIDs through ABConvert.ToGuid, not as strings. Only the
                // incoming line's TDS amount is checked, so a line without TDS can still be added
                // into an earlier list entry that has TDS.
                foreach (AbLedgerDetail detLD in lstLedgerDetail)
                {
                    if (ABConvert.ToGuid(detLD.ledger.id) == ABConvert.ToGuid(detLedger.ledger.id)
                        && ABConvert.ToGuid(detLD.attribute_list[0].id) == ABConvert.ToGuid(detLedger.attribute_list[0].id)
                        && ABConvert.ToGuid(detLD.attribute_list[1].id) == ABConvert.ToGuid(detLedger.attribute_list[1].id)
                        && ABConvert.ToGuid(detLD.attribute_list[2].id) == ABConvert.ToGuid(detLedger.attribute_list[2].id)
                        && ABConvert.ToGuid(detLD.attribute_list[3].id) == ABConvert.ToGuid(detLedger.attribute_list[3].id)
                        && ABConvert.ToGuid(detLD.attribute_list[4].id) == ABConvert.ToGuid(detLedger.attribute_list[4].id)
                        && detLD.debit_credit == detLedger.debit_credit
                    )
                    {
                        // Modifies the kept entry in place. The list returned holds the same
                        // objects that were passed in, not copies.
                        detLD.amount_fc += detLedger.amount_fc;
                        detLD.amount_lc += detLedger.amount_lc;
                        isFound = true;
                        break;
                    }
                }

                // A line with no match becomes a new entry that later lines can merge into.
                if (isFound == false)
                {
                    lstLedgerDetail.Add(detLedger);
                }
            }

            return lstLedgerDetail;
        }
        #endregion

        #region HR Master
        /// <summary>
        /// Runs the shared master validation first. That call can change master.code_config through
        /// ref and may add queries to lstSetData, so the save query goes after anything it queued.
        /// SetData then runs the whole list.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeDesignation(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            AbApprovalStatus approval_status = new AbApprovalStatus();
            ABServiceRetObject retObj = FABDataService.DataValidationMaster(apiData, AbMenuMaster.HREMPLOYEEDESIGNATION, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.Success)
            {
                return retObj;
            }

            // The parameters are positional for the SaveEmployeeDesignation query. The code is
            // sent both as a string of up to 50 characters and as its ToInt32 value, and the menu
            // is sent as its integer value through GetHashCode.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmployeeDesignation
                , new QueryParamML(ParamTypeML.Guid, master.id)
                , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                , new QueryParamML(ParamTypeML.String, master.name, 50)
                , new QueryParamML(ParamTypeML.Int, AbMenuMaster.HREMPLOYEEDESIGNATION.GetHashCode())
                , new QueryParamML(ParamTypeML.String, master.code_config.code, 50)
                , new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(master.code_config.code))
                , new QueryParamML(ParamTypeML.Bool, master.inactive)
                ));

            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Follows the same validate, queue and SetData steps as the designation save, with the
        /// department menu and the SaveEmployeeDepartment query.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeDepartment(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            AbApprovalStatus approval_status = new AbApprovalStatus();
            ABServiceRetObject retObj = FABDataService.DataValidationMaster(apiData, AbMenuMaster.HREMPLOYEEDEPARTMENT, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.Success)
            {
                return retObj;
            }

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmployeeDepartment
                , new QueryParamML(ParamTypeML.Guid, master.id)
                , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                , new QueryParamML(ParamTypeML.String, master.name, 50)
                , new QueryParamML(ParamTypeML.Int, AbMenuMaster.HREMPLOYEEDEPARTMENT.GetHashCode())
                , new QueryParamML(ParamTypeML.String, master.code_config.code, 50)
                , new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(master.code_config.code))
                , new QueryParamML(ParamTypeML.Bool, master.inactive)
                ));

            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Follows the same steps again for categories, using the HREMPLOYEECATEGORY menu and the
        /// SaveEmployeeCategory query.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeCategory(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            AbApprovalStatus approval_status = new AbApprovalStatus();
            ABServiceRetObject retObj = FABDataService.DataValidationMaster(apiData, AbMenuMaster.HREMPLOYEECATEGORY, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.Success)
            {
                return retObj;
            }

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmployeeCategory
                , new QueryParamML(ParamTypeML.Guid, master.id)
                , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                , new QueryParamML(ParamTypeML.String, master.name, 50)
                , new QueryParamML(ParamTypeML.Int, AbMenuMaster.HREMPLOYEECATEGORY.GetHashCode())
                , new QueryParamML(ParamTypeML.String, master.code_config.code, 50)
                , new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(master.code_config.code))
                , new QueryParamML(ParamTypeML.Bool, master.inactive)
                ));

            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Only appends a SaveEmployeeSalary query to the caller's lstSetData, and the caller runs
        /// it. Success here means the query was queued, not stored. Any exception is returned as a
        /// SqlError result with the method name in front of its message.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeSalary(APIExtendedData apiData, string emp_id, AbIEmployeeSalary salary, List<SetDataInfo> lstSetData)
        {
            try
            {
                if (salary == null)
                {
                    return new ABServiceRetObject(APIReturnCode.AccessFail_InvalidInput, "Invalid Input : lstQualification");
                }
                // An expired subscription stops the queueing, after the null check and before
                // anything is added.
                if (FABDataService.IsSubscriptionExpired(apiData) == true)
                {
                    return new ABServiceRetObject(APIReturnCode.AccessFail_SubscriptionExpired, "SubscriptionExpired");
                }

                // Each call queues a row under a fresh GUID, stamped with the current time. The
                // components misc1..misc10 follow the same order as the misc columns that
                // SalaryPost reads, and then the statutory, CTC, in-hand and VPF amounts follow.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmployeeSalary
                    , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid())
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                    , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                    , new QueryParamML(ParamTypeML.Guid, emp_id)
                    , new QueryParamML(ParamTypeML.Date, salary.effective_from)
                    , new QueryParamML(ParamTypeML.Decimal, salary.misc1)
                    , new QueryParamML(ParamTypeML.Decimal, salary.misc2)
                    , new QueryParamML(ParamTypeML.Decimal, salary.misc3)
                    , new QueryParamML(ParamTypeML.Decimal, salary.misc4)
                    , new QueryParamML(ParamTypeML.Decimal, salary.misc5)
                    , new QueryParamML(ParamTypeML.Decimal, salary.misc6)
                    , new QueryParamML(ParamTypeML.Decimal, salary.misc7)
                    , new QueryParamML(ParamTypeML.Decimal, salary.misc8)
                    , new QueryParamML(ParamTypeML.Decimal, salary.misc9)
                    , new QueryParamML(ParamTypeML.Decimal, salary.misc10)
                    , new QueryParamML(ParamTypeML.Decimal, salary.esi_employee)
                    , new QueryParamML(ParamTypeML.Decimal, salary.esi_employer)
                    , new QueryParamML(ParamTypeML.Decimal, salary.pf_employee)
                    , new QueryParamML(ParamTypeML.Decimal, salary.pf_employer)
                    , new QueryParamML(ParamTypeML.Decimal, salary.lwf_employee)
                    , new QueryParamML(ParamTypeML.Decimal, salary.lwf_employer)
                    , new QueryParamML(ParamTypeML.Decimal, salary.professional_tax)
                    , new QueryParamML(ParamTypeML.Decimal, salary.tds)
                    , new QueryParamML(ParamTypeML.Decimal, salary.ctc)
                    , new QueryParamML(ParamTypeML.Decimal, salary.in_hand)
                    , new QueryParamML(ParamTypeML.Decimal, salary.vpf)
                ));

                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.SqlError, "SaveUpdate_EmployeeSalary " + ex.Message);
            }
        }

        /// <summary>
        /// Checks the posting, then queues a delete and an insert into the caller's lstSetData, and
        /// the caller runs them. The checks run in a fixed order: null input, an effective_from
        /// that converts to DBMinimumDate, an expired subscription, and reporting_to equal to the
        /// employee. Exceptions become SqlError results.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeePosting(APIExtendedData apiData, string emp_id, AbIEmployeePosting posting, List<SetDataInfo> lstSetData)
        {
            try
            {
                if (posting == null)
                {
                    return new ABServiceRetObject(APIReturnCode.AccessFail_InvalidInput, "Invalid Input : posting");
                }
                if (ABConvert.ToDateTimeFromString(posting.effective_from, "") == ABConvert.DBMinimumDate)
                {
                    return new ABServiceRetObject(APIReturnCode.AccessFail_InvalidInput, "Invalid Input : posting.effective_from");
                }
                if (FABDataService.IsSubscriptionExpired(apiData) == true)
                {
                    return new ABServiceRetObject(APIReturnCode.AccessFail_SubscriptionExpired, "SubscriptionExpired");
                }
                // Compares the employee id and reporting_to id as GUIDs, so different spellings of
                // the same id are still rejected.
                if (ABConvert.ToGuid(emp_id) == ABConvert.ToGuid(posting.reporting_to.id))
                {
                    return new ABServiceRetObject(APIReturnCode.SqlError, "Reporting to cannot be same as Employee");
                }

                DateTime dtEffFrom = ABConvert.ToDateTimeFromString(posting.effective_from, "");

                // The delete is queued before the insert, so an existing posting for this employee
                // with the same effective year, month and day is removed before the new one goes
                // in. Reordering these two would let the delete remove the new row.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteMstEmployeePosting
                                            , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                                            , new QueryParamML(ParamTypeML.Guid, emp_id)
                                            , new QueryParamML(ParamTypeML.Int, dtEffFrom.Year)
                                            , new QueryParamML(ParamTypeML.Int, dtEffFrom.Month)
                                            , new QueryParamML(ParamTypeML.Int, dtEffFrom.Day)
                                            ));

                // A fresh id is used for each posting row. The effective date is stored through
                // ToDateTime_DayStart, while the delete above matches on year, month and day only.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmployeePosting
                    , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid())
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                    , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                    , new QueryParamML(ParamTypeML.Guid, emp_id)
                    , new QueryParamML(ParamTypeML.Guid, posting.branch.id)
                    , new QueryParamML(ParamTypeML.Guid, posting.department.id)
                    , new QueryParamML(ParamTypeML.Guid, posting.designation.id)
                    , new QueryParamML(ParamTypeML.Guid, posting.category.id)
                    , new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTime_DayStart(posting.effective_from))
                    , new QueryParamML(ParamTypeML.Guid, posting.shift.id)
                    , new QueryParamML(ParamTypeML.Guid, posting.late_in_rule.id)
                    , new QueryParamML(ParamTypeML.Guid, posting.early_out_rule.id)
                    , new QueryParamML(ParamTypeML.Guid, posting.reporting_to.id)
                ));

                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.SqlError, "SaveUpdate_EmployeePosting " + ex.Message);
            }
        }
        #endregion
    }
}
