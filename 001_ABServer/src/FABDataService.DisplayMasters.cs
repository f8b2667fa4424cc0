/*
 * Serves read requests for single master records (city, expense head, investment, coupon, bank
 * reference, user role, work project, project stage, project revenue category and work activity)
 * and returns each as JSON inside an ABServiceRetObject. Every Display_ method follows the same
 * chain: reject a null id, fetch the request's extended data, check View permission for the master
 * type, and run one DataAccess query keyed by the enterprise, usually the company, and the record
 * id. It then copies the first row into a typed object and serializes it. DisplayCode is the
 * shared helper that fills the code prefix, number and code from whichever of those columns the
 * row has. Each failed step returns early with its own code, and exceptions are logged and turned
 * into an Error result that names the method.
 */
using System;
using ABGeneral;
using System.Reflection;
using System.Data;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace ABServer
{
    static internal partial class FABDataService
    {
        #region Display Master

        /// <summary>
        /// Returns one city as a single-line master with id, name, code fields, inactive flag and
        /// parent. A null id returns InvalidInput before any data access. An empty or malformed
        /// string is not checked here and goes straight into the Guid query parameter.
        /// </summary>
        internal static ABServiceRetObject Display_City(AbMenuMaster master_type, string id)
        {
            if (id == null)
            { 
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            // Starts as a generic Error result and is handed to GetExtendedData, so it is what the
            // caller gets if no extended data comes back. It is then replaced by the permission
            // result, and once that is OK it carries the JSON payload out.
            ABServiceRetObject service_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            AbISingleLineMaster city = new AbISingleLineMaster();
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(service_ret);

                // A null ext_data ends the request with service_ret, which is the preset Error
                // unless GetExtendedData changed it.
                if (ext_data == null)
                    return service_ret;

                // Permission is checked before any query, so a user without View rights on
                // master_type gets the permission result rather than data or a NoRecordFound
                // answer. master_type comes from the caller, so the check follows whichever menu
                // entry the caller passes.
                service_ret = FABConfigurationService.CheckForUserPermission(ext_data, master_type, AbDocumentRightBasedAction.View);

                if (service_ret.ReturnCode != APIReturnCode.OK)
                    return service_ret;

                // The empty initial value is never read, because GetData must assign an out
                // argument before it returns.
                string error_msg = string.Empty;
                // Three Guid parameters are passed by position: enterprise and company from
                // ext_data, then the requested id. Reordering them changes what the query receives
                // in each slot.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayCity, out error_msg, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                // A non-blank error message is checked before the dataset, so a failed query is
                // reported as Error with its message rather than as NoRecordFound. A
                // whitespace-only message counts as no error.
                if (!string.IsNullOrWhiteSpace(error_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                }

                // Guards the Rows[0] read below. Without it an empty result would throw there, and
                // the catch block would report a generic Error instead of NoRecordFound.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                // Only the first row is used, and any further rows returned by the query are
                // ignored.
                DataRow row = ds.Tables[0].Rows[0];
                // The id passes through a Guid, so the response carries the Guid's standard
                // hyphenated text form rather than the raw column value.
                city.id = ABConvert.ToGuid(row["id"]).ToString();
                city.name = ABConvert.ToString(row["name"]);
                // DisplayCode fills code_config only from the code columns that this query
                // returns, so absent columns leave those parts as they were.
                DisplayCode(ref city.code_config, row);
                city.inactive = ABConvert.ToBoolean(row["inactive"]);
                // parent is the parent_id column as text and is not passed through ToGuid, so it
                // keeps whatever form the column holds.
                city.parent = ABConvert.ToString(row["parent_id"]);
                
                // The serialized city goes into JsonDataTable on the permission result object, and
                // ReturnOK builds the final result from it.
                service_ret.JsonDataTable = ABConvert.ClassToJson(city);
                return AbGeneralFunction.ReturnOK(service_ret);
            }
            catch (Exception ex)
            {
                // Any exception in the try block is logged with the current method before it
                // becomes a result. This includes DataRow's ArgumentException for a column name
                // the query did not return.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                // The message is "API: " plus the method name, a newline and the exception text,
                // e.g. API: Display_City followed by the exception message on the next line.
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodInfo.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns an expense head in the same single-line shape as a city, but name is read from
        /// the description column and parent from ledger_id.
        /// </summary>
        internal static ABServiceRetObject Display_ExpenseHeadMaster(AbMenuMaster master_type, string id)
        {
            if (id == null)
            { 
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject service_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            AbISingleLineMaster itemExpenseHeadMaster = new AbISingleLineMaster();
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(service_ret);

                if (ext_data == null)
                    return service_ret;

                service_ret = FABConfigurationService.CheckForUserPermission(ext_data, master_type, AbDocumentRightBasedAction.View);

                if (service_ret.ReturnCode != APIReturnCode.OK)
                    return service_ret;

                string error_msg = string.Empty;
                // Uses the DisplayExpenseHead query with the same three positional Guid parameters
                // as the city lookup.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayExpenseHead, out error_msg, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                DataRow row = ds.Tables[0].Rows[0];
                itemExpenseHeadMaster.id = ABConvert.ToGuid(row["id"]).ToString();
                // The object's name field is filled from description, so the response shows the
                // description under name.
                itemExpenseHeadMaster.name = ABConvert.ToString(row["description"]);
                DisplayCode(ref itemExpenseHeadMaster.code_config, row);
                itemExpenseHeadMaster.inactive = ABConvert.ToBoolean(row["inactive"]);
                // The ledger_id text is placed in parent as is, with no Guid conversion.
                itemExpenseHeadMaster.parent = ABConvert.ToString(row["ledger_id"]);

                service_ret.JsonDataTable = ABConvert.ClassToJson(itemExpenseHeadMaster);
                return AbGeneralFunction.ReturnOK(service_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodInfo.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns an investment master with id, name, code fields, inactive flag and an investment
        /// type. This shape has no parent field.
        /// </summary>
        internal static ABServiceRetObject Display_Investment(AbMenuMaster master_type, string id)
        {
            if (id == null)
            { 
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject service_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            AbIInvestmentMaster invest = new AbIInvestmentMaster();
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(service_ret);

                if (ext_data == null)
                    return service_ret;

                service_ret = FABConfigurationService.CheckForUserPermission(ext_data, master_type, AbDocumentRightBasedAction.View);

                if (service_ret.ReturnCode != APIReturnCode.OK)
                    return service_ret;

                string error_msg = string.Empty;
                // Uses the DisplayInvestment query, keyed by enterprise, company and id in that
                // order.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayInvestment, out error_msg, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                DataRow row = ds.Tables[0].Rows[0];
                invest.id = ABConvert.ToGuid(row["id"]).ToString();
                invest.name = ABConvert.ToString(row["name"]);
                DisplayCode(ref invest.code_config, row);
                invest.inactive = ABConvert.ToBoolean(row["inactive"]);
                // The integer column is cast straight to AbInvestmentType. A C# enum cast does not
                // check that the number names a defined member, so an unlisted value passes
                // through as its number.
                invest.type = (AbInvestmentType)ABConvert.ToInt32(row["type"]);
                service_ret.JsonDataTable = ABConvert.ClassToJson(invest);
                return AbGeneralFunction.ReturnOK(service_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodInfo.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns a coupon master. Unlike the other methods here it reads its code directly from
        /// the code column and does not call DisplayCode.
        /// </summary>
        internal static ABServiceRetObject Display_Coupon(AbMenuMaster master_type, string id)
        {
            if (id == null)
            { 
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject service_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            AbICouponMaster coupon = new AbICouponMaster();
            
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(service_ret);

                if (ext_data == null)
                    return service_ret;

                service_ret = FABConfigurationService.CheckForUserPermission(ext_data, master_type, AbDocumentRightBasedAction.View);

                if (service_ret.ReturnCode != APIReturnCode.OK)
                    return service_ret;
                
                // error_msg is declared inline by the out argument. The effect is the same as the
                // separate declaration used in the city and expense head methods.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayCoupon, out string error_msg, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                DataRow row = ds.Tables[0].Rows[0];
                coupon.id = ABConvert.ToGuid(row["id"]).ToString();
                coupon.code = ABConvert.ToString(row["code"]);
                // valid_upto is sent as text produced by ABConvert.ToDateTimeString, not as a
                // DateTime value.
                coupon.valid_upto =  ABConvert.ToDateTimeString(row["valid_upto"]);
                // cusage and calculate_on are integer columns cast to their enums with no range
                // check, so an unlisted number passes through unchanged.
                coupon.usage =(ABCouponUsage) ABConvert.ToInt32(row["cusage"]);
                coupon.calculate_on = (ABCouponCalculateOn)ABConvert.ToInt32(row["calculate_on"]);
                // The row columns are cvalue and max_amount, while the object fields are value and
                // max_amount.
                coupon.value = ABConvert.ToDouble(row["cvalue"]);
                coupon.max_amount = ABConvert.ToDouble(row["max_amount"]);
                // The template reference is built from the raw id and name column values, with no
                // conversion in this method.
                coupon.item_set_template = new AbIIDValue(row["item_set_template_id"], row["item_set_template_name"]);
                // Only an exact 1 counts as selected: 1 gives true, while 0, 2 or any other number
                // gives false.
                coupon.selected_item = ABConvert.ToInt32(row["selected_item"]) == 1 ? true : false;

                service_ret.JsonDataTable = ABConvert.ClassToJson(coupon);
                return AbGeneralFunction.ReturnOK(service_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodInfo.GetCurrentMethod().Name + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Copies code_prefix, code_no and code from the row into code_config, each only when the
        /// row's table has that column. Queries that return only some of these columns still work,
        /// and the missing parts keep their current values. The ref parameter makes the assignments
        /// land on the caller's code_config field itself. For example, a row with code_prefix and
        /// code but no code_no sets those two and leaves code_no untouched.
        /// </summary>
        internal static void DisplayCode(ref ABMasterCodeConfig code_config, DataRow dr)
        {
            // Columns.Contains avoids the ArgumentException that DataRow's indexer throws for a
            // column the table lacks.
            if (dr.Table.Columns.Contains("code_prefix"))
            {
                code_config.code_prefix = ABConvert.ToString(dr["code_prefix"]);
            }
            if (dr.Table.Columns.Contains("code_no"))
            {
                code_config.code_no = ABConvert.ToInt32(dr["code_no"]);
            }
            if (dr.Table.Columns.Contains("code"))
            {
                code_config.code = ABConvert.ToString(dr["code"]);
            }

        }

        /// <summary>
        /// Returns a bank reference as a single-line master with id, name, code fields and inactive
        /// flag. The parent field is not set here.
        /// </summary>
        internal static ABServiceRetObject Display_BankRef(AbMenuMaster master_type, string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject service_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            AbISingleLineMaster ret_obj = new AbISingleLineMaster();

            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(service_ret);

                if (ext_data == null)
                    return service_ret;

                service_ret = FABConfigurationService.CheckForUserPermission(ext_data, master_type, AbDocumentRightBasedAction.View);

                if (service_ret.ReturnCode != APIReturnCode.OK)
                    return service_ret;

                // Uses the DisplayBankRef query with enterprise, company and id bound in that
                // order.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayBankRef, out string error_msg, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                DataRow row = ds.Tables[0].Rows[0];
                ret_obj.id = ABConvert.ToGuid(row["id"]).ToString();
                ret_obj.name = ABConvert.ToString(row["name"]);
                DisplayCode(ref ret_obj.code_config, row);
                ret_obj.inactive = ABConvert.ToBoolean(row["inactive"]);
                
                service_ret.JsonDataTable = ABConvert.ClassToJson(ret_obj);
                return AbGeneralFunction.ReturnOK(service_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodInfo.GetCurrentMethod().Name + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns a user role with id, name, code fields and inactive flag, using the
        /// role-specific AbIUserRoleMaster shape.
        /// </summary>
        internal static ABServiceRetObject Display_UserRole(AbMenuMaster master_type, string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject service_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            AbIUserRoleMaster role_ret_obj = new AbIUserRoleMaster();

            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(service_ret);

                if (ext_data == null)
                    return service_ret;

                service_ret = FABConfigurationService.CheckForUserPermission(ext_data, master_type, AbDocumentRightBasedAction.View);

                if (service_ret.ReturnCode != APIReturnCode.OK)
                    return service_ret;

                // Only two parameters are bound here, enterprise and record id, with no company
                // id. The DisplayUserRole query therefore receives one fewer positional value than
                // the company-level lookups.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayUserRole, out string error_msg, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), 
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                DataRow row = ds.Tables[0].Rows[0];
                role_ret_obj.id = ABConvert.ToGuid(row["id"]).ToString();
                role_ret_obj.name = ABConvert.ToString(row["name"]);
                DisplayCode(ref role_ret_obj.code_config, row);
                role_ret_obj.inactive = ABConvert.ToBoolean(row["inactive"]);

                service_ret.JsonDataTable = ABConvert.ClassToJson(role_ret_obj);
                return AbGeneralFunction.ReturnOK(service_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodInfo.GetCurrentMethod().Name + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region template definition

        /// <summary>
        /// Returns a work project with customer, currency, tender number, contract value, start and
        /// end dates, project manager, stage and common properties. It takes only the id, and its
        /// master type is fixed.
        /// </summary>
        internal static ABServiceRetObject Display_WorkProject(string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            // Because this is fixed, the permission check and the common property lookup both use
            // WorkProject, whatever route led here.
            AbMenuMaster master_type = AbMenuMaster.WorkProject;

            ABServiceRetObject service_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            AbProject ret_obj = new AbProject();

            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(service_ret);

                if (ext_data == null)
                    return service_ret;

                service_ret = FABConfigurationService.CheckForUserPermission(ext_data, master_type, AbDocumentRightBasedAction.View);

                if (service_ret.ReturnCode != APIReturnCode.OK)
                    return service_ret;

                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayWorkProject, out string error_msg, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                DataRow row = ds.Tables[0].Rows[0];
                ret_obj.id = ABConvert.ToGuid(row["id"]).ToString();
                ret_obj.name = ABConvert.ToString(row["name"]);
                DisplayCode(ref ret_obj.code_config, row);
                ret_obj.inactive = ABConvert.ToBoolean(row["inactive"]);
                // customer and project_manager are filled through SetValue with id and name pairs.
                // These members must already exist on a new AbProject, or the call throws and ends
                // in the catch block's Error result.
                ret_obj.customer.SetValue(ABConvert.ToString(row["party_id"]), ABConvert.ToString(row["party_name"]));
                ret_obj.currency_code = ABConvert.ToString(row["currency_code"]);
                ret_obj.tender_no = ABConvert.ToString(row["tender_no"]);
                ret_obj.contract_value = ABConvert.ToDouble(row["contract_value"]);
                // Both dates are returned as text from ToDateTimeString rather than as DateTime
                // values.
                ret_obj.start_date = ABConvert.ToDateTimeString(row["start_date"]);
                ret_obj.end_date = ABConvert.ToDateTimeString(row["end_date"]);
                ret_obj.project_manager.SetValue(ABConvert.ToString(row["project_manager_id"]), ABConvert.ToString(row["project_manager_name"]));

                // The stage number is cast to AbProjectStageOption without checking that it names
                // a defined member.
                ret_obj.stage = (AbProjectStageOption)ABConvert.ToInt32(row["stage"]);

                // Common properties are loaded after id is set, because
                // Display_CommonProperty_Master is given ret_obj.id together with ext_data, the
                // master type and the same row.
                ret_obj.common_property = Display_CommonProperty_Master(ext_data, master_type, ret_obj.id, row);

                service_ret.JsonDataTable = ABConvert.ClassToJson(ret_obj);
                return AbGeneralFunction.ReturnOK(service_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodInfo.GetCurrentMethod().Name + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns a work project stage with its project, category and sequence. Like
        /// Display_WorkProject it fixes its own master type, WorkProjectStage, and takes only the
        /// id.
        /// </summary>
        internal static ABServiceRetObject Display_WorkProjectStage(string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            AbMenuMaster master_type = AbMenuMaster.WorkProjectStage;

            ABServiceRetObject service_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            AbProjectStage ret_obj = new AbProjectStage();

            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(service_ret);

                if (ext_data == null)
                    return service_ret;

                service_ret = FABConfigurationService.CheckForUserPermission(ext_data, master_type, AbDocumentRightBasedAction.View);

                if (service_ret.ReturnCode != APIReturnCode.OK)
                    return service_ret;

                // The DisplayWorkProjectStage query gets the same enterprise, company and id
                // parameters as the project lookup.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayWorkProjectStage, out string error_msg, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                DataRow row = ds.Tables[0].Rows[0];
                ret_obj.id = ABConvert.ToGuid(row["id"]).ToString();
                ret_obj.name = ABConvert.ToString(row["name"]);
                DisplayCode(ref ret_obj.code_config, row);
                ret_obj.inactive = ABConvert.ToBoolean(row["inactive"]);

                // Project and category are each filled as an id and name pair from matching _id
                // and _name columns of the same row.
                ret_obj.project.SetValue(ABConvert.ToString(row["project_id"]), ABConvert.ToString(row["project_name"]));
                ret_obj.category.SetValue(ABConvert.ToString(row["category_id"]), ABConvert.ToString(row["category_name"]));
                ret_obj.sequence = ABConvert.ToInt32(row["sequence"]);

                service_ret.JsonDataTable = ABConvert.ClassToJson(ret_obj);
                return AbGeneralFunction.ReturnOK(service_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodInfo.GetCurrentMethod().Name + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns a project revenue category with four ledger references: sales_gl,
        /// unbilled_sales_gl, sales_return_gl and sales_inter_company_gl.
        /// </summary>
        internal static ABServiceRetObject Display_ProjectRevenueCategory(AbMenuMaster master_type, string id)
        {
            if (id == null)
            {
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject service_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            AbIProjectRevenueCategoryMaster ret_obj = new AbIProjectRevenueCategoryMaster();
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(service_ret);

                if (ext_data == null)
                    return service_ret;

                service_ret = FABConfigurationService.CheckForUserPermission(ext_data, master_type, AbDocumentRightBasedAction.View);

                if (service_ret.ReturnCode != APIReturnCode.OK)
                    return service_ret;

                string error_msg = string.Empty;
                // The query subtype for this method is named Display_ProjectRevenueCategory, which
                // follows a different naming pattern from the other subtypes.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.Display_ProjectRevenueCategory, out error_msg, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                DataRow row = ds.Tables[0].Rows[0];
                ret_obj.id = ABConvert.ToGuid(row["id"]).ToString();
                ret_obj.name = ABConvert.ToString(row["name"]);
                DisplayCode(ref ret_obj.code_config, row);
                ret_obj.inactive = ABConvert.ToBoolean(row["inactive"]);
                // Each reference takes its id and name from columns that share its prefix. For
                // example, sales_gl comes from sales_gl_id and sales_gl_name, and the other three
                // follow the same pattern.
                ret_obj.sales_gl.SetValue(ABConvert.ToString(row["sales_gl_id"]), ABConvert.ToString(row["sales_gl_name"]));
                ret_obj.unbilled_sales_gl.SetValue(ABConvert.ToString(row["unbilled_sales_gl_id"]), ABConvert.ToString(row["unbilled_sales_gl_name"]));
                ret_obj.sales_return_gl.SetValue(ABConvert.ToString(row["sales_return_gl_id"]), ABConvert.ToString(row["sales_return_gl_name"]));
                ret_obj.sales_inter_company_gl.SetValue(ABConvert.ToString(row["sales_inter_company_gl_id"]), ABConvert.ToString(row["sales_inter_company_gl_name"]));

                service_ret.JsonDataTable = ABConvert.ClassToJson(ret_obj);
                return AbGeneralFunction.ReturnOK(service_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodInfo.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns a work activity with its item, project and stage references, each as an id and
        /// name pair.
        /// </summary>
        internal static ABServiceRetObject Display_WorkActivity(AbMenuMaster master_type, string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject service_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            AbIWorkActivityMaster ret_obj = new AbIWorkActivityMaster();
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(service_ret);

                if (ext_data == null)
                    return service_ret;

                service_ret = FABConfigurationService.CheckForUserPermission(ext_data, master_type, AbDocumentRightBasedAction.View);

                if (service_ret.ReturnCode != APIReturnCode.OK)
                    return service_ret;

                string error_msg = string.Empty;
                // Uses the DisplayWorkActivity query with enterprise, company and id in that
                // order.
                DataSet ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayWorkActivity, out error_msg, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                    new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(error_msg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error_msg);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                }

                DataRow row = ds.Tables[0].Rows[0];
                ret_obj.id = ABConvert.ToGuid(row["id"]).ToString();
                ret_obj.name = ABConvert.ToString(row["name"]);
                DisplayCode(ref ret_obj.code_config, row);
                ret_obj.inactive = ABConvert.ToBoolean(row["inactive"]);
                // item, project and stage must already exist on ret_obj for SetValue to work. Each
                // is filled from its own _id and _name columns, so the response carries both the
                // key and the display name.
                ret_obj.item.SetValue(ABConvert.ToString(row["item_id"]), ABConvert.ToString(row["item_name"]));
                ret_obj.project.SetValue(ABConvert.ToString(row["project_id"]), ABConvert.ToString(row["project_name"]));
                ret_obj.stage.SetValue(ABConvert.ToString(row["stage_id"]), ABConvert.ToString(row["stage_name"]));
                service_ret.JsonDataTable = ABConvert.ClassToJson(ret_obj);
                return AbGeneralFunction.ReturnOK(service_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: " + MethodInfo.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion
    }
}
