/*
 * Validates and saves HR payroll documents: leave applications, leave encashments, leave
 * adjustments, employee remarks and end-of-service records, plus per-employee leave applicability
 * and opening leave balances. Each voucher method rejects null input, then calls
 * FABDataService.DataValidationTransaction, which can change the new-mode flag, the approval
 * status and the voucher number through ref parameters. It then runs its own checks, queues
 * SetDataInfo write commands in one list and passes that list to
 * FABDataService.SaveTransactionList, so a failure in a check means nothing is written. Commands
 * are queued in the order they must run, with each delete placed before the insert it replaces.
 * SaveUpdate_EmployeeLeave only appends to a list the caller owns, while SaveUpdate_OpeningLeave
 * builds its own list and writes it with DataAccess.SetData.
 */
using ABGeneral;
using Integration;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;
using SendGrid;
using SendGrid.Helpers.Mail;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Web;
using System.Xml.Serialization;

namespace ABServer
{
    internal static partial class FABHRPayroll
    {
        /// <summary>
        /// Turns any value into text with Convert.ToString and passes it through
        /// MySqlHelper.EscapeString, so it can sit between single quotes in the hand-built queries
        /// at the leave-type lookup and the end-of-service duplicate check. A null value becomes an
        /// empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return MySqlHelper.EscapeString(Convert.ToString(value));
        }

        /// <summary>
        /// Saves a leave application. The order is: input checks, shared voucher validation, a
        /// half-day overlap check, a leave-type lookup, and a balance check for balance-tracked
        /// types. It then queues, in this order: a detail delete (edit mode only), the header, the
        /// detail, one leave transaction and one summary row per calendar day. The whole list is
        /// saved together.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_LeaveApplication(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbLeaveApplication application)
        {
            if (application == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : application");
            }

            // application.detail is read by every later step, including the overlap query, the
            // balance check and all detail, transaction and summary commands. It has to be checked
            // before any of them run.
            if (application.detail == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : application.detail");
            }

            // NaN compares unequal to every number, including 0, so the == 0 test alone would let
            // it through. It needs its own IsNaN test.
            if (Double.IsNaN(application.detail.days) || application.detail.days == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Value for days");
            }

            // The list is created before validation because DataValidationTransaction also
            // receives it. Everything added below is appended after anything already in it.
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            // Starts as NotAvailable and is passed by ref to validation. The value validation
            // leaves is what gets written into the header and the leave transaction, and what goes
            // to SaveTransactionList.
            AbApprovalStatus approval_status = AbApprovalStatus.NotAvailable;
           
            // Leave documents have no bill. These placeholders exist only to fill the ref
            // parameters of the shared validation call.
            string bill_number = "NotApplicable";
            string bill_date = "NotApplicable";
            // is_new_mode and voucher_number are passed by ref. The edit-mode branch further down
            // and the prefix, num, suffix and vno written into the header use the values this call
            // leaves behind, not the caller's originals.
            ABServiceRetObject retData = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, application, application.vdate, application.id, 0, ref bill_number, "", "NotApplicable", "", "", "", ref bill_date, application.narration,
                application.common_property, ref approval_status, ref application.voucher_number, null, lstSetData, false, "", application.employee.id);

            if (retData.ReturnCode != APIReturnCode.Success)
            {
                return retData;
            }

            string sql = "";
            // The query receives the enterprise, company, employee, the from/to dates and this
            // application's own id. Only the first returned row is looked at below.
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.IsLeavesInPeriodHalfDayCase, out sql
                                , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                                , new QueryParamML(ParamTypeML.Guid, application.employee.id)
                                , new QueryParamML(ParamTypeML.Date, application.detail.from_date)
                                , new QueryParamML(ParamTypeML.Date, application.detail.to_date)
                                , new QueryParamML(ParamTypeML.Guid, application.id)
                                );

             if (!(ABConvert.IsEmptyDataSet(ds)))
             {
                 DataRow row = ds.Tables[0].Rows[0];

                 // A half-day request clashes only with an existing row for the same half or a
                 // full day. For example, an existing SecondHalf row still allows a new FirstHalf
                 // request. Any other leave_in value, such as FullDay, clashes with any existing
                 // row.
                 if (application.detail.leave_in == LeaveIn.FirstHalf.GetHashCode())
                 {
                     if (ABConvert.ToInt32(row["leave_in"]) == LeaveIn.FirstHalf.GetHashCode() || ABConvert.ToInt32(row["leave_in"]) == LeaveIn.FullDay.GetHashCode())
                     {
                         return new ABServiceRetObject(APIReturnCode.FailedDataValidation, "Leave already taken for the day");
                     }

                 }
                 else if (application.detail.leave_in == LeaveIn.SecondHalf.GetHashCode())
                 {
                     if (ABConvert.ToInt32(row["leave_in"]) == LeaveIn.SecondHalf.GetHashCode() || ABConvert.ToInt32(row["leave_in"]) == LeaveIn.FullDay.GetHashCode())
                     {
                         return new ABServiceRetObject(APIReturnCode.FailedDataValidation, "Leave already taken for the day");
                     }
                 }
                 else
                 {
                     return new ABServiceRetObject(APIReturnCode.FailedDataValidation, "Leave already taken for the day");
                 }
             }
            // Reads the leave type for the chosen leave code. The id is escaped by SqlText before
            // being placed in the quoted literal. An empty result means the code is unknown and
            // the save stops.
            ds = FABDataService.GetMisc( apiData, "Select leave_type from mst_employee_leave where id = '"+ SqlText(application.detail.leave_code.id)+"'", DatabaseType.Online, out sql, true);
            if(ABConvert.IsEmptyDataSet(ds))
            {
                  return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Leave ID");
            }
            AbLeaveType leave_type = (AbLeaveType)ABConvert.ToInt32( ds.Tables[0].Rows[0]["leave_type"]);

            // ShortLeave and Permission skip the balance check. Every other type must have at
            // least the requested days left as of from_date; this application's id is passed to
            // GetLeaveBalance as well. For example, a balance of 2 with days 2.5 is rejected with
            // "Balance for leave type is 2 only", while days 2 passes.
            if (leave_type != AbLeaveType.ShortLeave && leave_type != AbLeaveType.Permission)
            {
                double balance = FABHRPayroll.GetLeaveBalance(apiData, application.employee.id, application.detail.leave_code.id, application.detail.from_date, application.id);

                if (balance < application.detail.days)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Balance for leave type is " + balance+" only");
                }
            }

            // Only in edit mode, and queued before the new detail insert, the
            // DeleteEtLeaveApplicationDetail command keyed by the application id runs first in the
            // saved list.
            if (!is_new_mode)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtLeaveApplicationDetail
                        , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.Guid, application.id)
                        ));
            }

            // Header row. The narration and the finance remark are passed with a length of 100.
            // VType is stored through its enum hash code, which is its integer value.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveApplication
                    , new QueryParamML(ParamTypeML.Guid, application.id)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                    , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                    , new QueryParamML(ParamTypeML.Guid, application.employee.id)
                    , new QueryParamML(ParamTypeML.Int, VType.GetHashCode())
                    , new QueryParamML(ParamTypeML.String, application.voucher_number.prefix)
                    , new QueryParamML(ParamTypeML.Int, application.voucher_number.num)
                    , new QueryParamML(ParamTypeML.String, application.voucher_number.suffix)
                    , new QueryParamML(ParamTypeML.String, application.voucher_number.vno)
                    , new QueryParamML(ParamTypeML.Date, application.vdate)
                    , new QueryParamML(ParamTypeML.Date, application.resume_date)
                    , new QueryParamML(ParamTypeML.String, application.narration, 100)
                    , new QueryParamML(ParamTypeML.String, application.remark_to_finance, 100)
                    , new QueryParamML(ParamTypeML.Int, (int)approval_status)
                    ));

            // This runs after all the checks above and before any detail parameter is read. The
            // detail, transaction and summary commands therefore use the values as they stand
            // after this call.
            application.detail.SetDefaultValuesAndCleanData();
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveApplicationDetail
                    , new QueryParamML(ParamTypeML.Guid, application.detail.id)
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                    , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                    , new QueryParamML(ParamTypeML.Guid, application.id)
                    , new QueryParamML(ParamTypeML.Guid, application.detail.leave_code.id)
                    , new QueryParamML(ParamTypeML.Int, VType.GetHashCode())
                    , new QueryParamML(ParamTypeML.Date, application.detail.from_date)
                    , new QueryParamML(ParamTypeML.Date, application.detail.to_date)
                    , new QueryParamML(ParamTypeML.Decimal, application.detail.days)
                    , new QueryParamML(ParamTypeML.Int, application.detail.leave_in)
                    , new QueryParamML(ParamTypeML.Decimal, application.detail.rate)
                    , new QueryParamML(ParamTypeML.Decimal, application.detail.amount)
                    , new QueryParamML(ParamTypeML.String, application.detail.reason, 100)
                    
                    ));

            // One leave transaction per application, posted as Credit for the full days value. It
            // is dated from_date and linked back to the application id, with vno passed at a
            // length of 45. The adjustment and opening methods below post through the same command
            // type.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveTransaction
                , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid())
                , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                , new QueryParamML(ParamTypeML.Guid, application.employee.id)
                , new QueryParamML(ParamTypeML.Guid, application.detail.leave_code.id)
                , new QueryParamML(ParamTypeML.Date, application.detail.from_date)
                , new QueryParamML(ParamTypeML.Int, VType.GetHashCode())
                , new QueryParamML(ParamTypeML.Guid, application.id)
                , new QueryParamML(ParamTypeML.String, application.voucher_number.vno, 45)
                , new QueryParamML(ParamTypeML.Decimal, application.detail.days)
                , new QueryParamML(ParamTypeML.Int, AbDebitCredit.Credit.GetHashCode())
                , new QueryParamML(ParamTypeML.Int, 0)
                , new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode())
                ));

            // Both dates are parsed from their string form so the loop can step through them one
            // calendar day at a time.
            DateTime from_date = ABConvert.ToDateTimeFromString( application.detail.from_date);
            DateTime to_date = ABConvert.ToDateTimeFromString(application.detail.to_date);

            // One summary row per calendar day, both ends included. For example, from the 10th to
            // the 12th gives 3 rows. Each row carries 1 for FullDay and 0.5 for any other
            // leave_in; detail.days is not used here. If to_date is earlier than from_date, no
            // summary rows are queued.
            for (DateTime dt = from_date; dt <= to_date; dt = dt.AddDays(1))
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveApplicationSummary
                    , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid())
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                    , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                    , new QueryParamML(ParamTypeML.Guid, application.id)
                    , new QueryParamML(ParamTypeML.Guid, application.detail.id)
                    , new QueryParamML(ParamTypeML.Date, dt)
                    , new QueryParamML(ParamTypeML.Guid, application.employee.id)
                    , new QueryParamML(ParamTypeML.Decimal, application.detail.leave_in== LeaveIn.FullDay.GetHashCode()? 1:.5)
                ));
            }

            if (retData.ReturnCode != APIReturnCode.Success)
            {
                return retData;
            }
            else
            {                          
                // The queued commands are saved together. The call uses the is_new_mode and
                // approval_status left by validation, and the application id as the document key.
                return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, application.id, approval_status, lstSetData);
            }
        }

        /// <summary>
        /// Saves a leave encashment. After the shared voucher validation, it checks the requested
        /// days against the current balance for the leave code as of the voucher date. It then
        /// queues a single encashment row and saves it.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_LeaveEncashment(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbLeaveEncashment encashment)
        {
            if (encashment == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : encashment");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            AbApprovalStatus approval_status = AbApprovalStatus.NotAvailable;
           
            string bill_number = "NotApplicable";
            string bill_date = "NotApplicable";
            ABServiceRetObject retData = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, encashment, encashment.vdate
                    , encashment.id, 0, ref bill_number, "", "NotApplicable", "", "", "", ref bill_date, ""
                    , encashment.common_property, ref approval_status, ref encashment.voucher_number
                    , null, lstSetData, false, "", encashment.employee.id);

            if (retData.ReturnCode != APIReturnCode.Success)
            {
                return retData;
            }
            // This document's own id is passed along with the employee, leave code and voucher
            // date.
            double balance = FABHRPayroll.GetLeaveBalance(apiData, encashment.employee.id, encashment.leave_code.id, encashment.vdate, encashment.id);
            // Only a strictly greater value is rejected, so cashing in the whole balance is
            // allowed. With a balance of 5, days 5 passes and 5.5 fails.
            if (encashment.days > balance)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Days cannot be greater than balance leave " + balance);
            }

            // Only the encashment row is queued here. Unlike the leave application and adjustment,
            // no leave transaction or summary command is added in this method.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveEncashment
                        , new QueryParamML(ParamTypeML.Guid, encashment.id)
                        , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                        , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.Guid, encashment.employee.id)
                        , new QueryParamML(ParamTypeML.Guid, encashment.leave_code.id)
                        , new QueryParamML(ParamTypeML.Int, VType.GetHashCode())
                        , new QueryParamML(ParamTypeML.String, encashment.voucher_number.prefix)
                        , new QueryParamML(ParamTypeML.Int, encashment.voucher_number.num)
                        , new QueryParamML(ParamTypeML.String, encashment.voucher_number.suffix)
                        , new QueryParamML(ParamTypeML.String, encashment.voucher_number.vno)
                        , new QueryParamML(ParamTypeML.Date, encashment.vdate)
                        , new QueryParamML(ParamTypeML.Decimal, encashment.days)
                        , new QueryParamML(ParamTypeML.Decimal, encashment.rate)
                        , new QueryParamML(ParamTypeML.Decimal, encashment.amount)
                       
                        , new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode())
                        ));

            if (retData.ReturnCode != APIReturnCode.Success)
            {
                return retData;
            }
            else
            {
                // Saved with the is_new_mode and approval_status values left by validation.
                return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, encashment.id, approval_status, lstSetData);
            }
        }

        /// <summary>
        /// Saves a leave adjustment, which adds or removes days for an employee's leave code. There
        /// is no balance check. It queues the adjustment row, then the DeleteEtLeaveTransaction
        /// command for this adjustment id, then a fresh leave transaction.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_LeaveAdjustment(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbLeaveAdjustment info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            AbApprovalStatus approval_status = AbApprovalStatus.NotAvailable;

            string bill_number = "NotApplicable";
            string bill_date = "NotApplicable";
            ABServiceRetObject retData = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate
                    , info.id, 0, ref bill_number, "", "NotApplicable", "", "", "", ref bill_date, ""
                    , info.common_property, ref approval_status, ref info.voucher_number
                    , null, lstSetData, false, "", info.employee.id);

            if (retData.ReturnCode != APIReturnCode.Success)
            {
                return retData;
            }
           

            // accrued_deduct is stored as its integer value, and the remark is passed with a
            // length of 100.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveAdjustment
                        , new QueryParamML(ParamTypeML.Guid, info.id)
                        , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                        , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.Guid, info.employee.id)
                        , new QueryParamML(ParamTypeML.Guid, info.leave_code.id)
                        , new QueryParamML(ParamTypeML.Int, VType.GetHashCode())
                        , new QueryParamML(ParamTypeML.String, info.voucher_number.prefix)
                        , new QueryParamML(ParamTypeML.Int, info.voucher_number.num)
                        , new QueryParamML(ParamTypeML.String, info.voucher_number.suffix)
                        , new QueryParamML(ParamTypeML.String, info.voucher_number.vno)
                        , new QueryParamML(ParamTypeML.Date, info.vdate)
                        , new QueryParamML(ParamTypeML.Decimal, info.days)
                        , new QueryParamML(ParamTypeML.Int, (int) info.accrued_deduct)
                        , new QueryParamML(ParamTypeML.String, info.remark, 100)

                        , new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode())
                        ));

            // Queued in both new and edit mode, and always before the SaveEtLeaveTransaction
            // command below. Both are keyed by this adjustment's id.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtLeaveTransaction
                    , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                    , new QueryParamML(ParamTypeML.Guid, info.id)
                    ));

            // The direction follows accrued_deduct: Accrued posts Debit and anything else posts
            // Credit. This matches the Debit used for opening balances and the Credit used for
            // leave applications. The row is dated on the voucher date, not on a leave period.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveTransaction
                     , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid())
                     , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                     , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                     , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                     , new QueryParamML(ParamTypeML.Guid, info.employee.id)
                     , new QueryParamML(ParamTypeML.Guid, info.leave_code.id)                     
                     , new QueryParamML(ParamTypeML.Date, info.vdate)
                     , new QueryParamML(ParamTypeML.Int, VType.GetHashCode())
                     , new QueryParamML(ParamTypeML.Guid, info.id)
                     , new QueryParamML(ParamTypeML.String, info.voucher_number.vno, 45)
                     , new QueryParamML(ParamTypeML.Decimal, info.days)
                     , new QueryParamML(ParamTypeML.Int,  info.accrued_deduct == ABLeaveAccruedDeduct.Accrued ? AbDebitCredit.Debit.GetHashCode() : AbDebitCredit.Credit.GetHashCode())
                     , new QueryParamML(ParamTypeML.Int, 0)
                     , new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode())
                     ));

            if (retData.ReturnCode != APIReturnCode.Success)
            {
                return retData;
            }
            else
            {
                // Saved with the is_new_mode and approval_status values left by validation.
                return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
            }
        }

        /// <summary>
        /// Saves an employee remark voucher with its positive/negative flag, seriousness and
        /// description. Apart from the shared voucher validation, the only rule is that the
        /// description is not blank.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeRemark(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbEmployeeRemark info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            AbApprovalStatus approval_status = AbApprovalStatus.NotAvailable;

            string bill_number = "NotApplicable";
            string bill_date = "NotApplicable";
            ABServiceRetObject retData = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate
                    , info.id, 0, ref bill_number, "", "NotApplicable", "", "", "", ref bill_date, ""
                    , info.common_property, ref approval_status, ref info.voucher_number
                    , null, lstSetData, false, "", info.employee.id);

            if (retData.ReturnCode != APIReturnCode.Success)
            {
                return retData;
            }

            // This runs after DataValidationTransaction, so voucher validation has already been
            // done when a blank or whitespace-only description is rejected.
            if(String.IsNullOrWhiteSpace( info.Desription))
            {
             retData= new  ABServiceRetObject(APIReturnCode.FailedDataValidation,"Description Can not be left blank");
             return retData;
            }
            // Both enums are stored as their integer values, and the description is passed with a
            // length of 250.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtEmployeeRemark
                        , new QueryParamML(ParamTypeML.Guid, info.id)
                        , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                        , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.Guid, info.employee.id)
                        , new QueryParamML(ParamTypeML.Int, VType.GetHashCode())
                        , new QueryParamML(ParamTypeML.String, info.voucher_number.prefix)
                        , new QueryParamML(ParamTypeML.Int, info.voucher_number.num)
                        , new QueryParamML(ParamTypeML.String, info.voucher_number.suffix)
                        , new QueryParamML(ParamTypeML.String, info.voucher_number.vno)
                        , new QueryParamML(ParamTypeML.Date, info.vdate)
                        , new QueryParamML(ParamTypeML.Int, (int)info.Positive_Negative)
                        , new QueryParamML(ParamTypeML.Int, (int)info.Seriousness)
                        , new QueryParamML(ParamTypeML.String, info.Desription, 250)
                        

                        , new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode())
                        ));

            if (retData.ReturnCode != APIReturnCode.Success)
            {
                return retData;
            }
            else
            {
                return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
            }
        }

        /// <summary>
        /// Saves an end-of-service record for an employee. The record is refused if the same
        /// company already holds another end-of-service record for that employee. The employee's
        /// relieving date is updated in the same saved list.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EndOfService(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, AbEndOfService end_of_service)
        {
            if (end_of_service == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : end_of_service");
            }

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

      
            AbApprovalStatus approval_status = AbApprovalStatus.NotAvailable;

            string bill_number = "NotApplicable";
            string bill_date = "NotApplicable";

            ABServiceRetObject retData = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, end_of_service, end_of_service.vdate
                    , end_of_service.id, 0, ref bill_number, "", "NotApplicable", "", "", "", ref bill_date, ""
                    , end_of_service.common_property, ref approval_status, ref end_of_service.voucher_number
                    , null, lstSetData, false, "", end_of_service.employee.id);

            if (retData.ReturnCode != APIReturnCode.Success)
            {
                return retData;
            }
            string sql = "";
            // Searches for end-of-service rows for this company and employee, excluding this
            // document's own id. Editing an existing record therefore does not clash with itself.
            DataSet ds = FABDataService.GetMisc(apiData, "select vdate, vno  from tr_pay_end_of_service  where company_id = '" + SqlText(apiData.company_id) + "' and employee_id = '" + SqlText(end_of_service.employee.id) + "'  and id <> '"+ SqlText(end_of_service.id) +"'", DatabaseType.Online, out sql, true);
            // A valid, non-empty dataset means a different record exists. The first row's date,
            // formatted dd/MM/yyyy, and its voucher number are quoted in the error.
            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                DataRow row = ds.Tables[0].Rows[0];
                return new ABServiceRetObject(APIReturnCode.FailedDataValidation, "Employee already has end of service on date " + ABConvert.ToDateTime(row["vdate"]).ToString("dd/MM/yyyy") + " against voucher " + ABConvert.ToString(row["vno"])); ;
            }
            // Resignation date, relieving date and a reason passed with a length of 200 are stored
            // along with the voucher fields.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtEndOfService
                        , new QueryParamML(ParamTypeML.Guid, end_of_service.id)
                        , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                        , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.Guid, end_of_service.employee.id)
                        , new QueryParamML(ParamTypeML.Int, VType.GetHashCode())
                        , new QueryParamML(ParamTypeML.String, end_of_service.voucher_number.prefix)
                        , new QueryParamML(ParamTypeML.Int, end_of_service.voucher_number.num)
                        , new QueryParamML(ParamTypeML.String, end_of_service.voucher_number.suffix)
                        , new QueryParamML(ParamTypeML.String, end_of_service.voucher_number.vno)
                        , new QueryParamML(ParamTypeML.Date, end_of_service.vdate)

                        , new QueryParamML(ParamTypeML.Date, end_of_service.resignation_date)
                        , new QueryParamML(ParamTypeML.Date, end_of_service.releaving_date)
                        , new QueryParamML(ParamTypeML.String, end_of_service.reason, 200)
                       
                        , new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode())
                        ));

            // Queued after the end-of-service row in the same list, so the relieving date is
            // written to the employee in the same save as the record itself.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateReleavingDateInEmployee
                , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                , new QueryParamML(ParamTypeML.Guid, end_of_service.employee.id)
                , new QueryParamML(ParamTypeML.Date, end_of_service.releaving_date)
                ));
            if (retData.ReturnCode != APIReturnCode.Success)
            {
                return retData;
            }
            else
            {
                // Saved with the is_new_mode and approval_status values left by validation.
                return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, end_of_service.id, approval_status, lstSetData);
            }
        }



        /// <summary>
        /// Appends one SaveEmployeeLeave command per entry to the caller's lstSetData, each with a
        /// new id and the applicable flag, and returns Success. Nothing is written here; the caller
        /// must run the list. A null list gives InvalidInput, and an empty list gives Success with
        /// nothing added.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeLeave(APIExtendedData apiData, string emp_id, List<AbIEmployeeLeave> lstLeave, List<SetDataInfo> lstSetData)
        {
            try
            {
                if (lstLeave == null)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstQualification");
                }

                // Checked after the null test, so an expired subscription adds no commands to the
                // caller's list.
                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                foreach (AbIEmployeeLeave info in lstLeave)
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmployeeLeave
                        , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid())
                        , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                        , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.Guid, emp_id)
                        , new QueryParamML(ParamTypeML.Guid, info.leave_id)
                        , new QueryParamML(ParamTypeML.Bool, info.applicable)
                        ));
                }
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "SaveUpdate_EmployeeLeave " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces the company's opening leave balances. It resolves the request context when none
        /// is given, checks the subscription and the Edit right on the opening-leave menu, and
        /// queues the DeleteOpeningLeave command. It then queues one Debit leave transaction per
        /// non-zero entry and writes the list with DataAccess.SetData.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_OpeningLeave(List<ABOpeningLeave> lstOpeningLeave, APIExtendedData apiData = null)
        {
            // Starts as a generic Error so that, if GetExtendedData below yields no context, this
            // object is what is returned.
            ABServiceRetObject retData = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (lstOpeningLeave == null)
            {
                retData = new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstOpeningLeave");
                return retData;
            }

            if (apiData == null)
            {
                // retData is passed in, so when no context can be built, the result returned at
                // the null check below is the retData object as this call leaves it.
                apiData = APIExtendedData.GetExtendedData(retData, false);
            }

            if (apiData == null)
            {
                return retData;
            }

            if (FABDataService.IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
            }
            // Read before the try block, so an exception here is not caught by the handler below.
            // Its book_start_date sets the date of every opening entry.
            AbICompanyGeneralSetup sysInfo = ServerStatic.GetCompanyGeneralSetup(apiData);
            try
            {
                // Needs the Edit right on MenuEmployeeLeaveOpening. Any other result is returned
                // as it is, before anything is queued.
                retData = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.MenuEmployeeLeaveOpening, AbDocumentRightBasedAction.Edit);
                if (retData.ReturnCode != APIReturnCode.Success)
                {
                    return retData;
                }

                List<SetDataInfo> lstSetData = new List<SetDataInfo>();
                // Opening entries are dated one day before the books start. For example, books
                // starting on the 1st of a month give the last day of the previous month, so the
                // balances come before every voucher in the books.
                string vdate = ABConvert.ToDateTimeString(ABConvert.ToDateTimeFromString(sysInfo.book_start_date).AddDays(-1));
                // One document id and the fixed voucher number "open/0001" are shared by every
                // entry in this save.
                string id = Guid.NewGuid().ToString();
                string voucher_number = "open/0001";
                // Keyed only by enterprise and company, not by employee, and queued ahead of every
                // insert. The list therefore stands for the company's full set of opening
                // balances.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteOpeningLeave
                    , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                    ));

                foreach (ABOpeningLeave info in lstOpeningLeave)
                {
                    // Entries with zero days are skipped; any other value, negative included, is
                    // posted.
                    if (info.nos != 0)
                    {
                        // Each entry is posted as Debit, already Approved, under the opening-leave
                        // menu type. It does not go through voucher validation or an approval
                        // flow.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLeaveTransaction
                    , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid())
                    , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                    , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                    , new QueryParamML(ParamTypeML.Guid, info.emp_id)
                    , new QueryParamML(ParamTypeML.Guid, info.leave_code_id)
                    , new QueryParamML(ParamTypeML.Date, vdate)
                    , new QueryParamML(ParamTypeML.Int, AbMenuMaster.MenuEmployeeLeaveOpening.GetHashCode())
                    , new QueryParamML(ParamTypeML.Guid, id)
                    , new QueryParamML(ParamTypeML.String, voucher_number, 45)
                    , new QueryParamML(ParamTypeML.Decimal, info.nos)
                    , new QueryParamML(ParamTypeML.Int, AbDebitCredit.Debit.GetHashCode())
                    , new QueryParamML(ParamTypeML.Int, 0)
                    , new QueryParamML(ParamTypeML.Int, AbApprovalStatus.Approved.GetHashCode())
                    ));
                    }
                }

                // Written directly with DataAccess.SetData, not SaveTransactionList. Its result is
                // returned as it is.
                return DataAccess.SetData( apiData, lstSetData);
            }
            catch (Exception ex)
            {
                // The exception is logged with the current method before the error text is
                // returned, so the failure is recorded even though the caller only sees a message.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex
                    , ex.Message, "");

                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_OpeningLeave" + Environment.NewLine + ex.Message.ToString());
            }

        }

    }
}
