/*
 * Loads HR payroll documents (employee tour, timesheet, expense claim, late/early rule) from the
 * online database and returns each as JSON, and builds write batches for holidays, roster
 * holidays, employee shifts and late/early rules. Each display method reads the request context,
 * checks edit permission, queries by enterprise, company and record id, fills the header from the
 * first row and one detail line from every row, then serializes the result. The holiday and
 * roster-holiday savers only append commands to a list the caller owns and executes, with a delete
 * always placed before the inserts. The shift and rule savers validate through
 * FABDataService.DataValidationMaster, build their own list and execute it with
 * DataAccess.SetData.
 */
using ABGeneral;
using Newtonsoft.Json;
using SendGrid;
using SendGrid.Helpers.Mail;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.ServiceModel.Web;
using static ABGeneral.ABConvert;

namespace ABServer
{
    internal static partial class FABHRPayroll
    {
        #region Employee Tour

        /// <summary>
        /// Returns the employee tour with the given id as JSON. The query result is read as
        /// denormalized: header fields come from the first row only, and every row, the first
        /// included, adds one tour detail line. A failed transaction-rights check does not block
        /// the display; it only sets a read-only reason.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject Display_EmployeeTour(string id, AbMenuMaster vtype)
        {
            ABGeneral.ABServiceRetObject ret_data = new ABGeneral.ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, "Error");
            // Only null is rejected before the try block; an empty or malformed id goes on to the
            // permission check and the query.
            if (id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.WRONG_DATA_FORMAT_RECEIVED, "Invalid Input : id");
            AbIEmployeeTour rs = new AbIEmployeeTour();

            try
            {
                // ret_data is passed in, and when no context comes back it is returned in whatever
                // state GetExtendedData left it.
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret_data, false);

                if (apiData == null) return ret_data;

                // Reading requires the Edit right for this menu type, and ret_data is replaced by
                // the permission result, so its OK state is what ReturnOK later builds on.
                ret_data = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.Edit);

                if (ret_data.ReturnCode != APIReturnCode.ABOK) return ret_data;

                string display_err_msg = String.Empty;
                // Parameter order is enterprise, company, record id; the query behind
                // Display_EmployeeTour depends on this order.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_EmployeeTour, out display_err_msg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                // A query error is checked before emptiness, so a failed query reports its message
                // instead of "No Record Found".
                if (!String.IsNullOrWhiteSpace(display_err_msg)) return new ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, display_err_msg);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NO_RECORD_FOUND, "No Record Found");

                // Header values are read from this first row; if later rows carried different
                // header values they would be ignored.
                DataRow dr = ds.Tables[0].Rows[0];

                rs.id = ABConvert.ToString(dr["id"]);
                rs.location.SetValue(dr["branch_id"], dr["branch_name"]);
                rs.employee.SetValue(dr["employee_id"], dr["emp_name"]);
                rs.vdate = ABConvert.ToDateTimeString(dr["vdate"]);
                FABDataService.DisplayVoucherNumber(rs.voucher_number, dr);
                // ret_data and the header row are handed over so the shared common properties are
                // built from the same row.
                rs.common_property = FABDataService.Display_CommonProperty(apiData, ret_data, vtype, rs.id, 0, dr);
                rs.attachments = FABDataService.Display_DocumentAttachmentList(apiData, rs.id, true);

                // Each row yields exactly one detail, so a record whose query returns N rows shows
                // N tour lines.
                foreach (DataRow drow in ds.Tables[0].Rows)
                {
                    AbIEmployeeTourDetail detail = new AbIEmployeeTourDetail();
                    detail.ID = ABConvert.ToString(drow["detail_id"]);
                    detail.VDate = ABConvert.ToString(drow["det_date"]);
                    detail.VistingPlace = ABConvert.ToString(drow["det_VistingPlace"]);
                    detail.Charges = ABConvert.ToDouble(drow["det_Charges"]);
                    // The integer is cast straight to AbTourExpenseCategory; C# enum casts do not
                    // range-check, so an unknown number passes through as an undefined enum value.
                    detail.Category = (AbTourExpenseCategory)ABConvert.ToInt32(drow["det_Category"]);
                    detail.remark = ABConvert.ToString(drow["det_remark"]);

                    rs.detail.Add(detail);
                }

                // The voucher date string is parsed back to a DateTime and, with the id and
                // branch, decides whether the document may still be changed.
                ABGeneral.ABServiceRetObject rTransRight = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABConvert.ToDateTimeFromString(rs.vdate, ""), rs.id, 0, rs.location.id);

                if (rTransRight.ReturnCode != APIReturnCode.ABOK)
                {
                    // The failure message becomes the read-only reason, and the method still
                    // returns OK with the data.
                    rs.common_property.readonly_reason = rTransRight.Message;
                }

                ret_data.JsonDataTable = ABGeneral.ABConvert.ClassToJson(rs);
                return AbGeneralFunction.ReturnOK(ret_data);
            }
            catch (Exception ex)
            {
                // Every exception is logged and turned into UNABLE_TO_PROCESS_REQUEST whose
                // message names the method followed by the exception text.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, "API: Display_EmployeeTour" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion Employee Tour



        #region Timesheet

        /// <summary>
        /// Returns a timesheet as JSON using the same permission, query and rights sequence as the
        /// tour display. The header carries its own timesheet date and remark, while each row adds
        /// a detail line with its own date, employee, customer, five attributes, project, work
        /// order, site, activity and hours.
        /// </summary>
        internal static ABServiceRetObject Display_Timesheet(string id, AbMenuMaster vtype)
        {
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, "Error");
            // As in the other display methods, only a null id is refused here.
            if (id == null) return new ABServiceRetObject(APIReturnCode.WRONG_DATA_FORMAT_RECEIVED, "Invalid Input : id");
            AbITimesheet rs = new AbITimesheet();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret_data, false);

                if (apiData == null) return ret_data;

                ret_data = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.Edit);

                if (ret_data.ReturnCode != APIReturnCode.ABOK) return ret_data;

                string display_err_msg = String.Empty;
                // Same parameter order as the other display queries: enterprise, company, record
                // id.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_Timesheet, out display_err_msg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!String.IsNullOrWhiteSpace(display_err_msg)) return new ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, display_err_msg);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NO_RECORD_FOUND, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];

                rs.id = ABConvert.ToString(dr["id"]);
                rs.location.SetValue(dr["branch_id"], dr["branch_name"]);
                // The timesheet query exposes the header employee as emp_id, not employee_id as in
                // the tour query.
                rs.employee.SetValue(dr["emp_id"], dr["emp_name"]);
                rs.vdate = ABConvert.ToDateTimeString(dr["vdate"]);
                rs.timesheet_date = ABConvert.ToDateTimeString(dr["timesheet_date"]);
                FABDataService.DisplayVoucherNumber(rs.voucher_number, dr);
                rs.remark = ABConvert.ToString(dr["remark"]);
                rs.common_property = FABDataService.Display_CommonProperty(apiData, ret_data, vtype, rs.id, 0, dr);

                // The detail list is created here rather than relying on what the constructor set,
                // so the result always holds only the lines from this query.
                rs.detail = new List<AbITimesheetDetail>();
                // The variable is reused across iterations, but a new instance is assigned each
                // pass, so every list entry is a separate object.
                AbITimesheetDetail detail = null;

                foreach (DataRow drow in ds.Tables[0].Rows)
                {
                    detail = new AbITimesheetDetail();
                    // Each line has its own det_timesheet_date, separate from the header
                    // timesheet_date read above.
                    detail.timesheet_date = ABConvert.ToDateTimeString(drow["det_timesheet_date"]);
                    // The line employee comes from det_emp_* columns and can differ from the
                    // header employee.
                    detail.employee.SetValue(drow["det_emp_id"], drow["det_emp_name"]);
                    detail.customer.SetValue(drow["customer_id"], drow["customer_name"]);
                    detail.attribute1.SetValue(drow["attribute1_id"], drow["attribute1_name"]);
                    detail.attribute2.SetValue(drow["attribute2_id"], drow["attribute2_name"]);
                    detail.attribute3.SetValue(drow["attribute3_id"], drow["attribute3_name"]);
                    detail.attribute4.SetValue(drow["attribute4_id"], drow["attribute4_name"]);
                    detail.attribute5.SetValue(drow["attribute5_id"], drow["attribute5_name"]);
                    detail.project.SetValue(drow["project_id"], drow["project_name"]);
                    detail.work_order.SetValue(drow["work_order_id"], drow["work_order_no"]);
                    detail.site.SetValue(drow["site_id"], drow["site_name"]);
                    detail.project_activity.SetValue(drow["project_activity_id"], drow["project_activity_name"]);
                    // Hours are read as a double with no range check here.
                    detail.hours = ABConvert.ToDouble(drow["hours"]);
                    detail.remark = ABConvert.ToString(drow["det_remark"]);
                    rs.detail.Add(detail);
                }

                // Same rights check as the tour: a failure only marks the timesheet read-only.
                ABGeneral.ABServiceRetObject rTransRight = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABConvert.ToDateTimeFromString(rs.vdate, ""), rs.id, 0, rs.location.id);

                if (rTransRight.ReturnCode != APIReturnCode.ABOK)
                {
                    rs.common_property.readonly_reason = rTransRight.Message;
                }

                ret_data.JsonDataTable = ABGeneral.ABConvert.ClassToJson(rs);
                return AbGeneralFunction.ReturnOK(ret_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, "API: Display_Timesheet" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion Timesheet

        #region Expense Claim

        /// <summary>
        /// Returns an expense claim as JSON: header with payment account, cheque number, processed
        /// flag, attachments and five header attributes, plus one detail line per row carrying
        /// expense heads, claimed and approved amounts, five attributes and per-line flags telling
        /// which attributes apply.
        /// </summary>
        internal static ABServiceRetObject Display_ExpenseClaim(string id, AbMenuMaster vtype)
        {
            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, "Error");
            if (id == null) return new ABServiceRetObject(APIReturnCode.WRONG_DATA_FORMAT_RECEIVED, "Invalid Input : id");
            AbIExpenseClaim rs = new AbIExpenseClaim();

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret_data, false);

                if (apiData == null) return ret_data;

                ret_data = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.Edit);

                if (ret_data.ReturnCode != APIReturnCode.ABOK) return ret_data;

                string display_err_msg = String.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_ExpenseClaim, out display_err_msg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!String.IsNullOrWhiteSpace(display_err_msg)) return new ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, display_err_msg);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NO_RECORD_FOUND, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];

                rs.id = ABConvert.ToString(dr["id"]);
                rs.location.SetValue(dr["branch_id"], dr["branch_name"]);
                rs.employee.SetValue(dr["emp_id"], dr["emp_name"]);
                rs.vdate = ABConvert.ToDateTimeString(dr["vdate"]);
                FABDataService.DisplayVoucherNumber(rs.voucher_number, dr);
                rs.remark = ABConvert.ToString(dr["remark"]);
                // Any positive value in processed counts as processed; zero or a negative value
                // gives false.
                rs.processed = ABConvert.ToInt32(dr["processed"]) > 0;
                rs.common_property = FABDataService.Display_CommonProperty(apiData, ret_data, vtype, rs.id, 0, dr);
                // The cash or bank ledger used for the claim is set as an id/name pair from the
                // header row.
                rs.cash_bank_gl.SetValue(dr["cash_bank_gl_id"], dr["cash_bank_gl_name"]);
                rs.cheque_no = ABConvert.ToString(dr["cheque_no"]);
                rs.attachments = FABDataService.Display_DocumentAttachmentList(apiData, rs.id, true);
                // Header attributes come from ex_-prefixed columns so they do not collide with the
                // detail attribute columns read in the loop below.
                rs.attribute1.SetValue(dr["ex_attribute1_id"], dr["ex_attribute1_name"]);
                rs.attribute2.SetValue(dr["ex_attribute2_id"], dr["ex_attribute2_name"]);
                rs.attribute3.SetValue(dr["ex_attribute3_id"], dr["ex_attribute3_name"]);
                rs.attribute4.SetValue(dr["ex_attribute4_id"], dr["ex_attribute4_name"]);
                rs.attribute5.SetValue(dr["ex_attribute5_id"], dr["ex_attribute5_name"]);

                rs.detail = new List<AbIExpenseClaimDetail>();
                AbIExpenseClaimDetail detail = null;

                foreach (DataRow drow in ds.Tables[0].Rows)
                {
                    detail = new AbIExpenseClaimDetail();
                    detail.id = ABConvert.ToString(drow["detail_id"]);
                    // The header's expense head and its master head are filled as separate id/name
                    // pairs.
                    detail.expese_head.SetValue(drow["expense_head_id"], drow["expense_head_name"]);
                    detail.expese_head_master.SetValue(drow["expense_head_master_id"], drow["expense_head_master_name"]);
                    detail.amount = ABConvert.ToDouble(drow["amount"]);
                    detail.remark = ABConvert.ToString(drow["det_remark"]);
                    // Approved amount and approval remark sit next to the claimed amount, so one
                    // line shows both the request and its approval.
                    detail.approved_amount = ABConvert.ToDouble(drow["approved_amount"]);
                    detail.approval_remark = ABConvert.ToString(drow["approval_remark"]);
                    detail.attribute1.SetValue(drow["attribute1_id"], drow["attribute1_name"]);
                    detail.attribute2.SetValue(drow["attribute2_id"], drow["attribute2_name"]);
                    detail.attribute3.SetValue(drow["attribute3_id"], drow["attribute3_name"]);
                    detail.attribute4.SetValue(drow["attribute4_id"], drow["attribute4_name"]);
                    detail.attribute5.SetValue(drow["attribute5_id"], drow["attribute5_name"]);

                    // The list is pre-sized to five entries so the indexed assignments below
                    // cannot go out of range; index 0 maps to attribute1 and index 4 to
                    // attribute5.
                    detail.ledger_info.attribute_applicable = new List<bool>() { false, false, false, false, false };
                    // Only a value of exactly 1 counts as applicable; a stored 2 or -1 gives
                    // false, the same as 0.
                    detail.ledger_info.attribute_applicable[0] = ABConvert.ToInt32(drow["attribute1_applicable"]) == 1;
                    detail.ledger_info.attribute_applicable[1] = ABConvert.ToInt32(drow["attribute2_applicable"]) == 1;
                    detail.ledger_info.attribute_applicable[2] = ABConvert.ToInt32(drow["attribute3_applicable"]) == 1;
                    detail.ledger_info.attribute_applicable[3] = ABConvert.ToInt32(drow["attribute4_applicable"]) == 1;
                    detail.ledger_info.attribute_applicable[4] = ABConvert.ToInt32(drow["attribute5_applicable"]) == 1;

                    rs.detail.Add(detail);
                }

                // The rights check uses the header vdate and branch; a failure leaves the claim
                // viewable but read-only.
                ABGeneral.ABServiceRetObject rTransRight = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABConvert.ToDateTimeFromString(rs.vdate, ""), rs.id, 0, rs.location.id);

                if (rTransRight.ReturnCode != APIReturnCode.ABOK)
                {
                    rs.common_property.readonly_reason = rTransRight.Message;
                }

                ret_data.JsonDataTable = ABGeneral.ABConvert.ClassToJson(rs);
                return AbGeneralFunction.ReturnOK(ret_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, "API: Display_ExpenseClaim" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion Expense Claim
        #region EmployeeLateEarlyRule

        /// <summary>
        /// Returns a late/early rule master as JSON. Unlike the voucher displays, its parameters
        /// come as (menu type, id), an empty result is reported as RECORD_NOT_EXIST, and no
        /// transaction-rights check is made because the record has no voucher date.
        /// </summary>
        internal static ABServiceRetObject Display_EmployeeLateEarlyRule(AbMenuMaster master_type, string id)
        {
            // The null check runs before ret_data exists, so it returns its own object.
            if (id == null) return new ABServiceRetObject(APIReturnCode.WRONG_DATA_FORMAT_RECEIVED, "Invalid Input : id");

            ABServiceRetObject ret_data = new ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret_data, false);
                if (apiData == null) return ret_data;

                // The caller's master_type is used for the permission check, so the same method
                // serves whatever menu type it is given.
                ret_data = FABConfigurationService.CheckForUserPermission(apiData, master_type, AbDocumentRightBasedAction.Edit);
                if (ret_data.ReturnCode != APIReturnCode.ABOK) return ret_data;

                string display_err_msg = String.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_EmployeeLateEarlyRule, out display_err_msg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!String.IsNullOrWhiteSpace(display_err_msg)) return new ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, display_err_msg);
                // An empty result gives RECORD_NOT_EXIST with "Data Not Exist", not the
                // NO_RECORD_FOUND that the voucher displays use.
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.RECORD_NOT_EXIST, "Data Not Exist");

                AbIEmployeeLateEarlyRule rs = new AbIEmployeeLateEarlyRule();
                DataRow dr = ds.Tables[0].Rows[0];

                // The id is passed through ABConvert.ToGuid and back to a string rather than
                // copied as text.
                rs.id = ABGeneral.ABConvert.ToGuid(dr["id"]).ToString();
                rs.name = ABConvert.ToString(dr["name"]);
                // Names in other languages are fetched in a separate call keyed by the id string
                // that was passed in.
                rs.fl_names = FABDataService.GetFLNames(apiData, ret_data, apiData.enterprise_id, apiData.company_id, id);
                // DisplayCode fills code_config from the row through a ref argument.
                FABDataService.DisplayCode(ref rs.code_config, dr);
                rs.inactive = ABConvert.ToBool(dr["inactive"]);
                rs.predefined = ABConvert.ToBool(dr["predefined"]);
                // The monthly points allowance and the points per one day deduction are read as
                // plain integers with no range check.
                rs.monthly_allowed_points = ABConvert.ToInt32(dr["monthly_allowed_points"]);
                rs.points_for_one_day_deduction = ABConvert.ToInt32(dr["points_for_one_day_deduction"]);
                // Four upto/points pairs form the rule's tiers, read in order 1 to 4; what each
                // upto value is measured in is not decided here.
                rs.upto_1 = ABConvert.ToInt32(dr["upto_1"]);
                rs.points_1 = ABConvert.ToInt32(dr["points_1"]);
                rs.upto_2 = ABConvert.ToInt32(dr["upto_2"]);
                rs.points_2 = ABConvert.ToInt32(dr["points_2"]);
                rs.upto_3 = ABConvert.ToInt32(dr["upto_3"]);
                rs.points_3 = ABConvert.ToInt32(dr["points_3"]);
                rs.upto_4 = ABConvert.ToInt32(dr["upto_4"]);
                rs.points_4 = ABConvert.ToInt32(dr["points_4"]);

                ret_data.JsonDataTable = ABGeneral.ABConvert.ClassToJson(rs);
                return AbGeneralFunction.ReturnOK(ret_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, "API: Display_EmployeeLateEarlyRule" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion EmployeeLateEarlyRule
        #region HolidayList


        /// <summary>
        /// Appends the commands that replace all holidays for for_year to lstSetData and returns OK
        /// without running them; the caller executes the batch. Each holiday becomes one header row
        /// plus one detail row per calendar day from from_date to to_date, both days included.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Holiday(APIExtendedData apiData, int for_year, List<AbIHolidays> holidays, List<SetDataInfo> lstSetData)
        {
            // An expired subscription is reported before anything is appended to lstSetData.
            if (FABDataService.IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");

            // The year's existing holidays are deleted first, so the saved set fully replaces it;
            // since this command comes before the inserts, the batch would otherwise delete the
            // rows it had just written.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteHolidaysForYear,
               new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
               new QueryParamML(ParamTypeML.Guid, apiData.company_id),
               new QueryParamML(ParamTypeML.Int, for_year)
           ));

            foreach (AbIHolidays holiday in holidays)
            {
                // Validation happens inside the loop, so when an error is returned lstSetData
                // already holds the delete command and the commands for the holidays before this
                // one.
                if (String.IsNullOrWhiteSpace(holiday.description)) return new ABServiceRetObject(APIReturnCode.WRONG_DATA_FORMAT_RECEIVED, "Description cannot be left blank");

                // A from_date that converts to DBMinimumDate is refused.
                if (ABConvert.ToDateTimeFromString(holiday.from_date, "") == ABConvert.DBMinimumDate) return new ABServiceRetObject(APIReturnCode.WRONG_DATA_FORMAT_RECEIVED, "Invalid Data: from_date");

                // to_date gets no DBMinimumDate check of its own, but one that converts to
                // DBMinimumDate is earlier than any valid from_date, so it is refused here.
                if (ABConvert.ToDateTimeFromString(holiday.from_date, "") > ABConvert.ToDateTimeFromString(holiday.to_date, ""))
                {
                    return new ABServiceRetObject(APIReturnCode.WRONG_DATA_FORMAT_RECEIVED, "From date cannot be greater than to date");
                }

                // One new id per holiday, shared by its header row and all of its day rows.
                Guid holiday_id = Guid.NewGuid();

                // The description is limited to 50 characters, and for_year is stored on each
                // header so the year delete above can find it again.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveHolidays,
                    new QueryParamML(ParamTypeML.Guid, holiday_id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.String, holiday.description, 50),
                    new QueryParamML(ParamTypeML.Date, holiday.from_date),
                    new QueryParamML(ParamTypeML.Date, holiday.to_date),
                    new QueryParamML(ParamTypeML.Int, for_year)
                ));

                // The loop runs from from_date to to_date inclusive, one step per day: a holiday
                // whose to_date is three days after from_date produces four detail commands, and
                // one whose dates are equal produces one.
                for (DateTime dt = ABConvert.ToDateTime(holiday.from_date); dt <= ABConvert.ToDateTime(holiday.to_date); dt = dt.AddDays(1))
                {
                    // Each day row gets its own new id and points back to its holiday through
                    // holiday_id.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveHolidays_detail,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, holiday_id),
                        new QueryParamML(ParamTypeML.Date, dt)
                    ));
                }
            }

            // OK here only means every holiday passed validation; nothing has been written yet.
            return new ABServiceRetObject(APIReturnCode.ABOK, "");
        }

        #endregion HolidayList

        #region RosterHoliday
        /// <summary>
        /// Appends commands that replace the roster holidays for one year, month and weekday with
        /// the dates listed for each employee, and returns OK without running them; the caller
        /// executes lstSetData.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_RosterHoliday(APIExtendedData apiData, int for_year, int for_month, int weekday, List<ABGeneral.ABRosterHoliday> lst_info, List<SetDataInfo> lstSetData)
        {
            if (FABDataService.IsSubscriptionExpired(apiData)) return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");

            // The delete command's parameters are enterprise, company, year, month and weekday
            // only, with no employee, and it comes before the inserts so the new rows survive it.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteRosterHolidaysForMonthWeekday,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Int, for_year),
                new QueryParamML(ParamTypeML.Int, for_month),
                new QueryParamML(ParamTypeML.Int, weekday)
            ));

            foreach (ABRosterHoliday info in lst_info)
            {
                // An entry with a null or empty date list adds nothing, so that employee ends up
                // with no rows for this weekday once the delete has run.
                if (info.date_list != null && info.date_list.Count > 0)
                {
                    // The date strings are sent as Date parameters without being parsed or checked
                    // here.
                    foreach (string date in info.date_list)
                    {
                        // Each employee and date pair becomes one row with a new id, and weekday
                        // is stored on every row so the matching delete can find it.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveRosterHolidays,
                           new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                           new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                           new QueryParamML(ParamTypeML.Guid, info.employee.id),
                           new QueryParamML(ParamTypeML.Date, date),
                           new QueryParamML(ParamTypeML.Int, weekday)
                       ));
                    }
                }
            }

            return new ABServiceRetObject(APIReturnCode.ABOK, "");
        }
        #endregion RosterHoliday


        #region EmployeeShift

        /// <summary>
        /// Saves an employee shift in a single batch that this method builds and executes. Master
        /// validation runs first and may add its own commands to the batch and update code_config;
        /// then the in and out times are checked, the shift row and the language names are
        /// appended, and everything is sent through one SetData call.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeShift(APIExtendedData apiData, bool is_new_mode, AbIEmployeeShift shift_info)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            AbApprovalStatus appr_status = AbApprovalStatus.Approved;
            // DataValidationMaster is handed the new batch and code_config by ref, so the code it
            // assigns is what gets saved below.
            ABGeneral.ABServiceRetObject ret_data = FABDataService.DataValidationMaster(
                                                        apiData,
                                                        AbMenuMaster.AbFSetup_EmployeeShift,
                                                        is_new_mode,
                                                        shift_info,
                                                        ref shift_info.code_config,
                                                        ref appr_status,
                                                        shift_info.id,
                                                        shift_info.name,
                                                        null,
                                                        lstSetData);

            // A validation failure returns before SetData, so nothing in the batch is written.
            if (ret_data.ReturnCode != APIReturnCode.ABOK) return ret_data;

            // In and out times are only checked after master validation has passed; either one
            // converting to DBMinimumDate stops the save.
            if (ABConvert.ToDateTimeFromString(shift_info.in_time, "") == ABConvert.DBMinimumDate) { return new ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, "Invalid Data: in_time"); }
            if (ABConvert.ToDateTimeFromString(shift_info.out_time, "") == ABConvert.DBMinimumDate) { return new ABServiceRetObject(APIReturnCode.UNABLE_TO_PROCESS_REQUEST, "Invalid Data: out_time"); }

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_EmployeeShift,
             new QueryParamML(ParamTypeML.Guid, shift_info.id),
             new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
             new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
             new QueryParamML(ParamTypeML.Guid, apiData.company_id),
             new QueryParamML(ParamTypeML.String, shift_info.name, 50),
             new QueryParamML(ParamTypeML.String, shift_info.code_config.code, 4),
             new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(shift_info.code_config.code)),
             new QueryParamML(ParamTypeML.Int, AbMenuMaster.AbFSetup_EmployeeShift.GetHashCode()),
             new QueryParamML(ParamTypeML.Bool, shift_info.inactive),
             new QueryParamML(ParamTypeML.Bool, shift_info.predefined),
             new QueryParamML(ParamTypeML.DateTime, shift_info.in_time),
             new QueryParamML(ParamTypeML.DateTime, shift_info.out_time)));

            // Language-specific names are appended after the shift row, so they go out in the same
            // SetData call.
            FABDataService.SaveFLNames(shift_info.fl_names, apiData.enterprise_id, apiData.company_id, shift_info.id.ToString(), AbMenuMaster.AbFSetup_EmployeeShift, lstSetData);
            return DataAccess.SetData(apiData, lstSetData);
        }



        #endregion EmployeeShift
        #region EmployeeLateEarlyRule

        /// <summary>
        /// Saves a late/early rule in one batch: master validation under the caller's master_type,
        /// then the rule row with its points settings and four upto/points tiers, then the language
        /// names, all run by a single SetData call.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeLateEarlyRule(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, AbIEmployeeLateEarlyRule rule)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus appr_status = AbApprovalStatus.Approved;

            ABGeneral.ABServiceRetObject ret_data = FABDataService.DataValidationMaster(
                                                        apiData,
                                                        master_type,
                                                        is_new_mode,
                                                        rule,
                                                        ref rule.code_config,
                                                        ref appr_status,
                                                        rule.id,
                                                        rule.name,
                                                        null,
                                                        lstSetData);

            // Returning here skips SetData, so nothing in the batch, including anything validation
            // appended, is written.
            if (ret_data.ReturnCode != APIReturnCode.ABOK) return ret_data;

            // The tier values are sent exactly as received; this method does not check their
            // ordering or ranges.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_EmployeeLateEarlyRule,
             new QueryParamML(ParamTypeML.Guid, rule.id),
             new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
             new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
             new QueryParamML(ParamTypeML.Guid, apiData.company_id),
             new QueryParamML(ParamTypeML.String, rule.name, 50),
             new QueryParamML(ParamTypeML.String, rule.code_config.code, 4),
             new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(rule.code_config.code)),
             new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
             new QueryParamML(ParamTypeML.Bool, rule.inactive),
             new QueryParamML(ParamTypeML.Bool, rule.predefined),
             new QueryParamML(ParamTypeML.Int, rule.monthly_allowed_points),
             new QueryParamML(ParamTypeML.Int, rule.points_for_one_day_deduction),
             new QueryParamML(ParamTypeML.Int, rule.upto_1),
             new QueryParamML(ParamTypeML.Int, rule.points_1),
             new QueryParamML(ParamTypeML.Int, rule.upto_2),
             new QueryParamML(ParamTypeML.Int, rule.points_2),
             new QueryParamML(ParamTypeML.Int, rule.upto_3),
             new QueryParamML(ParamTypeML.Int, rule.points_3),
             new QueryParamML(ParamTypeML.Int, rule.upto_4),
             new QueryParamML(ParamTypeML.Int, rule.points_4)));

            // The names are saved under the same master_type used for validation and for the row
            // above.
            FABDataService.SaveFLNames(rule.fl_names, apiData.enterprise_id, apiData.company_id, rule.id.ToString(), master_type, lstSetData);
            return DataAccess.SetData(apiData, lstSetData);
        }

        #endregion EmployeeLateEarlyRule

        #region LeaveInfo

        /// <summary>
        /// Holds one leave entry: the leave application and leave code ids, the leave type, the
        /// number of days as a double, and a LeaveIn value.
        /// </summary>
        private class LeaveInfo
        {
            internal AbLeaveType leave_type;
            internal double days;
            internal LeaveIn leaveIn;
            /// <summary>
            /// Both ids start as Guid.Empty, and the constructor then sets them from its arguments.
            /// </summary>
            internal Guid leave_app_id = Guid.Empty;
            internal Guid leave_code_id = Guid.Empty;

            /// <summary>
            /// The constructor sets all five fields directly, with no validation.
            /// </summary>
            public LeaveInfo(Guid _leave_app_id, Guid _leave_code_id, AbLeaveType _leave_type, double _days, LeaveIn _leaveIn)
            {
                leave_app_id = _leave_app_id;
                leave_code_id = _leave_code_id;
                leave_type = _leave_type;
                days = _days;
                leaveIn = _leaveIn;
            }
        }

        #endregion LeaveInfo

    }
}
