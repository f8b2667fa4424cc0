/*
 * These customer complaint endpoints display one complaint, propose the next complaint number and
 * list complaints within a date range. Each resolves the enterprise and company context, runs a
 * named query through DataAccess.GetData with those two ids as Guid parameters, and returns the
 * data as JSON in JsonDataTable. The display and register endpoints first require View permission
 * on the customer complaint menu. The register endpoint turns comma-separated filter lists into IN
 * clauses, and each list is first checked against the pattern in IsSafeSqlInList before it is
 * joined into the criteria text.
 */
namespace ABServer
{
    using ABGeneral;
    using System;
    using System.CodeDom;
    using System.Data;
    using System.Reflection;
    using System.ServiceModel.Web;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Customer Complaint
    /// </summary>
    public partial class ABDataService : IABDataService
    {
        public ABServiceRetObject Display_CustomerComplaint(string id)
        {
            ABServiceRetObject __result = new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "Error");
            // A null id is rejected before any context lookup or permission check.
            if (id == null) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : id"); }
            ABCustomerComplaint __return_info = new ABCustomerComplaint();
            try
            {
                APIExtendedData __extended_data = APIExtendedData.GetExtendedData(__result);
                if (__extended_data == null) { return __result; }

                // The permission result replaces __result, and any code other than OK is returned
                // to the caller unchanged.
                __result = FABConfigurationService.CheckForUserPermission(__extended_data, AbMenuMaster.m_customer_complaint, AbDocumentRightBasedAction.View);
                if (__result.ReturnCode != APIReturnCode.OK) { return __result; }

                string __msg;

                DataSet __returned_data = DataAccess.GetData(__extended_data
                    , DatabaseType.Online, DataAccess.GetQuerySubType.DisplayCustomerComplaint, out __msg
                    , new QueryParamML(ParamTypeML.Guid, __extended_data.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, __extended_data.company_id)
                    , new QueryParamML(ParamTypeML.Guid, id)
                    );
                if (!String.IsNullOrWhiteSpace(__msg)) { return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, __msg); }
                // An empty dataset is reported as ErrorNoRecordFound, unlike the list endpoints,
                // which return OK.
                if (ABConvert.IsEmptyDataSet(__returned_data)) { return new ABServiceRetObject(APIReturnCode.ErrorNoRecordFound, "No Record Found"); }

                // Only the first row is read, even if the query returns several.
                DataRow __dr = __returned_data.Tables[0].Rows[0];
                // The record's id column fills vid.
                __return_info.vid = ABConvert.ToString(__dr["id"]);
                __return_info.vno = ABConvert.ToString(__dr[nameof(ABCustomerComplaint.vno)]);
                __return_info.num = ABConvert.ToInt32(__dr[nameof(ABCustomerComplaint.num)]);
                __return_info.vdate = ABConvert.ToDateTimeString(__dr[nameof(ABCustomerComplaint.vdate)]);
                // Each lookup field is filled as an id and name pair taken from matching columns,
                // such as customer_id and customer_name.
                __return_info.customer.SetValue(ABConvert.ToString(__dr["customer_id"]), ABConvert.ToString(__dr["customer_name"]));
                __return_info.order_id = ABConvert.ToString(__dr[nameof(ABCustomerComplaint.order_id)]);
                __return_info.order_no = ABConvert.ToString(__dr[nameof(ABCustomerComplaint.order_no)]);
                __return_info.category.SetValue(ABConvert.ToString(__dr["category_id"]), ABConvert.ToString(__dr["category_name"]));
                __return_info.sub_category.SetValue(ABConvert.ToString(__dr["sub_category_id"]), ABConvert.ToString(__dr["sub_category_name"]));
                __return_info.remark = ABConvert.ToString(__dr[nameof(ABCustomerComplaint.remark)]);
                // The stored integer is cast directly to ABCustomerComplaintStatus.
                __return_info.status = (ABCustomerComplaintStatus)ABConvert.ToInt32(__dr[nameof(ABCustomerComplaint.status)]);

                // The whole complaint object is serialized into JsonDataTable rather than returned
                // as a table.
                __result.JsonDataTable = ABConvert.ClassToJson(__return_info);
                return AbGeneralFunction.ReturnOK(__result);
            }
            catch (Exception __ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), __ex, __ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "API: Display_CustomerComplaint" + System.Environment.NewLine + __ex.Message.ToString());
            }
        }

        /// <summary>
        /// Proposes the next complaint number from the current maximum for this enterprise and
        /// company.
        /// </summary>
        public ABServiceRetObject GetCustomerComplaintNumber()
        {
            ABServiceRetObject __result = new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "Error");
            try
            {
                APIExtendedData __extended_data = APIExtendedData.GetExtendedData(__result);
                if (__extended_data == null) { return __result; }

                string __msg;

                DataSet __returned_data = DataAccess.GetData(__extended_data
                    , DatabaseType.Online, DataAccess.GetQuerySubType.GetCustomerComplaintNumber, out __msg
                    , new QueryParamML(ParamTypeML.Guid, __extended_data.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, __extended_data.company_id)
                    );
                if (!String.IsNullOrWhiteSpace(__msg)) { return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, __msg); }
                // The number starts at 1 when the query returns no rows.
                int __return_num = 1;
                if (!ABConvert.IsEmptyDataSet(__returned_data))
                {
                    // For example, a max_num of 41 gives 42.
                    __return_num = ABConvert.ToInt32(__returned_data.Tables[0].Rows[0]["max_num"]) + 1;
                }

                // IDValue carries the plain number, such as "42".
                __result.IDValue = __return_num.ToString();
                // JsonDataTable carries the same number padded to at least six digits, such as
                // "000042". A seven-digit number like 1234567 stays unpadded.
                __result.JsonDataTable = __return_num.ToString("D6");
                return AbGeneralFunction.ReturnOK(__result);
            }
            catch (Exception __ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), __ex, __ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "API: GetCustomerComplaintNumber" + System.Environment.NewLine + __ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists complaints in a date range, with optional list filters. All six arguments must be
        /// non-null. An empty string means no filter for that field, or the full default range for
        /// a date.
        /// </summary>
        public ABServiceRetObject CustomerComplaint_Register(string customer_id, string order_id, string status, string from_date, string to_date, string category_id)
        {
            ABServiceRetObject __result = new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "Error");

            if (customer_id == null) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : customer_id"); }
            if (order_id == null) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : order_id"); }
            if (status == null) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : status"); }
            if (from_date == null) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : from_date"); }
            if (to_date == null) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : to_date"); }
            if (category_id == null) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : category_id"); }

            try
            {
                APIExtendedData __extended_data = APIExtendedData.GetExtendedData(__result);
                if (__extended_data == null) { return __result; }

                __result = FABConfigurationService.CheckForUserPermission(__extended_data, AbMenuMaster.m_customer_complaint, AbDocumentRightBasedAction.View);
                if (__result.ReturnCode != APIReturnCode.OK) { return __result; }
                // A blank from_date, or one that converts to DBMinimumDate, becomes 2000-01-01.
                // to_date is handled the same way and falls back to 2099-12-31.
                if (String.IsNullOrWhiteSpace(from_date) || ABConvert.ToDateTime(ABConvert.ToDateTimeFromString(from_date)) == ABConvert.DBMinimumDate)
                {
                    from_date = ABConvert.ToDateTimeString(new DateTime(2000, 01, 01));
                }
                if (String.IsNullOrWhiteSpace(to_date) || ABConvert.ToDateTime(ABConvert.ToDateTimeFromString(to_date)) == ABConvert.DBMinimumDate)
                {
                    to_date = ABConvert.ToDateTimeString(new DateTime(2099, 12, 31));
                }

                // Any non-blank list must match the IsSafeSqlInList pattern before it is placed
                // into the query text. A list that fails the check is rejected as an invalid
                // parameter.
                if (!string.IsNullOrWhiteSpace(customer_id) && !IsSafeSqlInList(customer_id)) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : customer_id"); }
                if (!string.IsNullOrWhiteSpace(order_id) && !IsSafeSqlInList(order_id)) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : order_id"); }
                if (!string.IsNullOrWhiteSpace(status) && !IsSafeSqlInList(status)) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : status"); }
                if (!string.IsNullOrWhiteSpace(category_id) && !IsSafeSqlInList(category_id)) { return new ABServiceRetObject(APIReturnCode.ErrorInvalidParameter, "Invalid Input : category_id"); }

                string __msg;
                string criteria = "";
                // Each non-blank list becomes an IN clause on alias c. For example, status "1,2"
                // adds " and c.status in (1,2) ".
                if (!string.IsNullOrWhiteSpace(customer_id)) { criteria += " and c.customer_id in (" + customer_id + ") "; }
                if (!string.IsNullOrWhiteSpace(order_id)) { criteria += " and c.order_id in (" + order_id + ") "; }
                if (!string.IsNullOrWhiteSpace(status)) { criteria += " and c.status in (" + status + ") "; }
                if (!string.IsNullOrWhiteSpace(category_id)) { criteria += " and c.category_id in (" + category_id + ") "; }

                DataSet __returned_data = DataAccess.GetData(__extended_data
                    , DatabaseType.Online, DataAccess.GetQuerySubType.CustomerComplaint_Register, out __msg
                    , new QueryParamML(ParamTypeML.Guid, __extended_data.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, __extended_data.company_id)
                    , new QueryParamML(ParamTypeML.Date, from_date)
                    , new QueryParamML(ParamTypeML.Date, to_date)
                    , new QueryParamML(ParamTypeML.ReplaceInQuery, criteria)
                    );
                if (!String.IsNullOrWhiteSpace(__msg)) { return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, __msg); }
                // No matching rows is still OK, with no data table attached.
                if (ABConvert.IsEmptyDataSet(__returned_data)) { return new ABServiceRetObject(APIReturnCode.OK, ""); }

                __result.JsonDataTable = ABConvert.DataTableToJSon(__returned_data.Tables[0]);
                return AbGeneralFunction.ReturnOK(__result);
            }
            catch (Exception __ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), __ex, __ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorInFrameWork, "API: CustomerComplaint_Register" + System.Environment.NewLine + __ex.Message.ToString());
            }
        }

        /// <summary>
        /// Matches one or more comma-separated items with optional surrounding whitespace. Each
        /// item is either a single-quoted run of letters, digits, underscores and hyphens, or an
        /// optionally negative integer. For example, "'a-1', 5" matches, while "'a b'" and the
        /// empty string do not.
        /// </summary>
        private static bool IsSafeSqlInList(string value)
        {
            return Regex.IsMatch(value, @"^\s*('[A-Za-z0-9_\-]*'|-?\d+)\s*(,\s*('[A-Za-z0-9_\-]*'|-?\d+)\s*)*$");
        }
    }
}
