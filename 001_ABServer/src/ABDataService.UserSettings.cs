/*
 * Service endpoints that store and read per-enterprise user settings: mobile app banners, grid
 * layouts, email/SMS templates, dashboard layouts, and user-to-employee/salesman links by phone.
 * There are also maintenance jobs for print formats and feedback scheduling, plus a few read
 * helpers. Most endpoints start from an Error result and resolve the caller's context with
 * APIExtendedData.GetExtendedData, returning that result unchanged when no context comes back.
 * They then build a list of SetDataInfo statements and commit them with one DataAccess.SetData
 * call, or read through DataAccess.GetData / FABDataService.GetMisc. Exceptions are logged and
 * turned into an Error result that carries the endpoint name and the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Web;
using ABGeneral;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Master Methods

        /// <summary>
        /// Saves the banner images for the caller's company as attachments of a single document,
        /// typed by the mobile-app-banner menu value. A null or empty list is rejected before any
        /// database work.
        /// </summary>
        public ABServiceRetObject Save_MobileAppBanner(List<AbAttachment> lstBanner)
        {
            string query_string = "";
            if (lstBanner == null || lstBanner.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstBanner");
            }
            foreach (AbAttachment bannerInfo in lstBanner)
            {
                // Only an exact empty string is filled with the current time; a null vdate is left
                // as it is. The fill changes the caller's objects in place.
                if (bannerInfo.vdate == "") { bannerInfo.vdate = ABConvert.ToDateTimeString(DateTime.Now); }
            }
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            List<SetDataInfo> lstInfo = new List<SetDataInfo>();
            try
            {
                // When no caller context can be resolved, retObj is returned still holding its
                // initial Error code.
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (extendedData == null) return retObj;

                string document_no = "";

                // A fresh GUID is the document number only when the company has no banner document
                // yet. Otherwise the lookup below replaces it, so repeated saves go to the same
                // document.
                document_no = System.Guid.NewGuid().ToString();
                // GetHashCode on these enum values is used throughout as their integer code in SQL
                // and parameters. Only the first matching row's vid is used, so one document per
                // enterprise, company and banner type is assumed.
                DataSet dsAttach = FABDataService.GetMisc(extendedData, "Select vid From et_document_attachment  Where enterprise_id = '" + extendedData.enterprise_id + "' And company_id = '" + extendedData.company_id + "' And vtype = " + AbMenuMaster.kMobileAppBannerMenuTypeConstant.GetHashCode(), DatabaseType.Online, out query_string);
                if (!AbValidateData.IsNotValidDataSet(dsAttach))
                {
                    document_no = ABConvert.ToString(dsAttach.Tables[0].Rows[0]["vid"]);
                }

                // lstInfo is handed to SaveDocumentAttachment and then to SetData, so whatever
                // statements it gathers are committed by the one SetData call below. A non-OK
                // result stops the method before anything is written.
                retObj = FABDataService.SaveDocumentAttachment(extendedData, document_no, AbMenuMaster.kMobileAppBannerMenuTypeConstant.GetHashCode(), "Banner", lstBanner, lstInfo, false);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }

                return DataAccess.SetData(extendedData, lstInfo);

            }
            catch (Exception ex)
            {
                // The logger gets no caller context here. The client sees the endpoint name
                // followed by the exception message on a new line.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Save_MobileAppBanner" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Stores a grid layout string for one menu type. The row is keyed by enterprise, menu type
        /// and a mobile flag, so mobile and non-mobile clients keep separate layouts.
        /// </summary>
        public ABServiceRetObject Save_GridConfig(AbMenuMaster vtype, string config_value)
        {

            // Only null is rejected; an empty string is stored as a valid layout.
            if (config_value == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : config_value");
            }
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            List<SetDataInfo> lstInfo = new List<SetDataInfo>();
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (extendedData == null) return retObj;

                // Users whose permission has disallow_ui_config set may neither save nor delete
                // layouts. Display_GridConfig has no such check.
                if (ServerStatic.GetUserPermission(extendedData).disallow_ui_config)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Disallow UI Configuration");
                }

                int is_mobile = 0;
                // The flag is 1 only when the caller's api_key equals this constant and 0
                // otherwise. The same test appears in Display_GridConfig and Delete_GridConfig,
                // and all three must agree or a saved layout will not be found.
                if (extendedData.api_key == "MOBILE-APP-API-KEY-PLACEHOLDER") { is_mobile = 1; }

                // Each save sends a new GUID and the current time along with the key fields.
                // Whether an earlier row for the same key is replaced is decided by the
                // Save_GridConfig query.
                lstInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_GridConfig,
                               new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                               new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                               new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                               new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                               new QueryParamML(ParamTypeML.String, config_value),
                               new QueryParamML(ParamTypeML.Int, is_mobile)
                            )
                            );

                return DataAccess.SetData(extendedData, lstInfo);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Save_GridConfig" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the layout stored by Save_GridConfig for the caller's enterprise, the given menu
        /// type and the same mobile flag.
        /// </summary>
        public ABServiceRetObject Display_GridConfig(AbMenuMaster vtype)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (extendedData == null) return retObj;

                int is_mobile = 0;
                if (extendedData.api_key == "MOBILE-APP-API-KEY-PLACEHOLDER") { is_mobile = 1; }

                String query_string = "";
                DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_GridConfig,
                            out query_string,
                            new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                            new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                            new QueryParamML(ParamTypeML.Int, is_mobile)
                         );
                // A non-empty query_string from GetData is treated as an error text and returned
                // as the message.
                if (!String.IsNullOrWhiteSpace(query_string))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, query_string);
                }

                // No stored layout is not an error: the result is OK with an empty message and no
                // JsonDataTable.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                DataRow dr = ds.Tables[0].Rows[0];

                // The stored string is returned as is in JsonDataTable; only the first row is
                // read.
                retObj.JsonDataTable = ABConvert.ToString(dr["config_value"]);

                return AbGeneralFunction.ReturnOK(retObj);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_GridConfig" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Removes the layout for the same enterprise, menu type and mobile-flag key that
        /// Save_GridConfig writes.
        /// </summary>
        public ABServiceRetObject Delete_GridConfig(AbMenuMaster vtype)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            List<SetDataInfo> lstInfo = new List<SetDataInfo>();
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (extendedData == null) return retObj;

                if (ServerStatic.GetUserPermission(extendedData).disallow_ui_config)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Disallow UI Configuration");
                }

                int is_mobile = 0;
                if (extendedData.api_key == "MOBILE-APP-API-KEY-PLACEHOLDER") { is_mobile = 1; }

                lstInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_GridConfig,
                               new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                               new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                               new QueryParamML(ParamTypeML.Int, is_mobile)
                            )
                            );

                return DataAccess.SetData(extendedData, lstInfo);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Delete_GridConfig" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads one email/SMS template by id and returns it serialized to JSON. A null id is
        /// rejected, but an empty id is passed on to the lookup.
        /// </summary>
        public ABServiceRetObject Display_EmailSMSTemplate(string id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (extendedData == null) return retObj;

                string query_string = string.Empty;

                // query_string is filled by the lookup; when it is non-blank, its text becomes the
                // Error message.
                AbIEmailSMSTemplate emailTemplateInfo = FABDataService.Display_EmailSMSTemplate(extendedData, id, out query_string);

                if (!string.IsNullOrWhiteSpace(query_string))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, query_string);
                }

                // The template object is serialized whatever the lookup returned, including when
                // it found nothing.
                retObj.JsonDataTable = ABConvert.ClassToJson(emailTemplateInfo);

                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_EmailSMSTemplate" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region New Methods in Server Rebuild 2018-19

        /// <summary>
        /// Moves the print formats that have no enterprise_id from the Online database into the
        /// Static database, then deletes them from Online. This method has no try/catch, so any
        /// exception reaches the caller.
        /// </summary>
        public ABServiceRetObject InsertPrintFormatInEnterprise()
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObj, false);
            if (extendedData == null) return retObj;

            string query_string = "";
            // The final true argument to GetMisc is passed only here and in the other
            // cross-database reads of this file.
            DataSet ds = FABDataService.GetMisc(extendedData, "Select id,updated_at,name,vtype,format_data, print_type,sync_state,next_format_id  from ab_print_format where enterprise_id is null ", DatabaseType.Online, out query_string, true);
            // When no such rows exist, nothing is copied or deleted and the result is OK.
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }

            List<SetDataInfo> lstInfo = new List<SetDataInfo>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Each row is written with its own id and next_format_id, so links between formats
                // keep pointing at the same ids. The current time is used in place of the stored
                // updated_at.
                lstInfo.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SavePrintFormatInEnterprise
                                            , new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(dr["id"]))
                                            , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                                            , new QueryParamML(ParamTypeML.String, ABConvert.ToString(dr["name"]), 45)
                                            , new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["vtype"]))
                                            , new QueryParamML(ParamTypeML.Binary, dr["format_data"])
                                            , new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["print_type"]))
                                            , new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(dr["next_format_id"]))
                                           )
                                );

            }

            // The delete runs only after the copy reports OK, so a failed or null copy result
            // leaves the source rows in place and the job can be run again.
            ABServiceRetObject setRetObj = DataAccess.SetData(extendedData, lstInfo);
            if (setRetObj == null || setRetObj.ReturnCode != APIReturnCode.OK)
            {
                return setRetObj;
            }

            // The delete result is not checked; the method reports OK once the copy succeeded.
            FABDataService.ExecuteMisc(extendedData, "Delete From ab_print_format where enterprise_id is null", DatabaseType.Online, null);

            return AbGeneralFunction.ReturnOK(retObj);
        }

        /// <summary>
        /// Batch job that schedules automatic customer feedback for enterprises whose first
        /// non-renewal order line began exactly 45 or 90 days ago and that have few transactions.
        /// It then runs the Amazon report scheduling and returns that result.
        /// </summary>
        public ABServiceRetObject InsertFeedback_ForNotUsing30_90()
        {
            string query_string = "";

            // datediff gives the age in days, and the from_date filter keeps only ages of exactly
            // 45 or 90. It also keeps only non-renewal lines of orders with status 1 and product
            // types outside the offline set. Rows are distinct on days, enterprise and database
            // name.
            DataSet ds = FABDataService.GetMisc(null, "select distinct datediff(now(), od.from_date) as days, od.enterprise_id, e.db_name " +
                            " from lic_order_detail od " +
                            " left outer join ent_enterprise e on e.id = od.enterprise_id " +
                            " left outer join lic_order o on o.id = od.order_id  " +
                            " where ifnull(od.is_renewal, 0) = 0 and ifnull(o.status, 0) = 1 " +
                            " and od.product_type not in (" + ABConvertBusiness.GetOfflineProductType() + ") " +
                            " and(od.from_date = date(date_add(now(), interval - 45 day)) or od.from_date = date(date_add(now(), interval - 90 day))) "
                            , DatabaseType.Static, out query_string);
            // With no matching enterprise, the method returns OK here, and the Amazon scheduling
            // at the end is not reached.
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }

            List<SetDataInfo> lstInfo = new List<SetDataInfo>();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // A bare context holding only db_name and enterprise_id is built per row so that
                // GetMisc runs against that enterprise's own database.
                APIExtendedData extendedData = new APIExtendedData();

                extendedData.db_name = ABConvert.ToString(dr["db_name"]);
                extendedData.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);

                int no_of_days = ABConvert.ToInt32(dr["days"]);

                // If the count query fails, trans_count stays 0, which counts as low usage and
                // still schedules feedback.
                DataSet dsData = FABDataService.GetMisc(extendedData, "select count(*) as cnt from et_transaction_master where enterprise_id = '" + extendedData.enterprise_id + "'", DatabaseType.Online, out query_string);

                int trans_count = 0;
                if (!AbValidateData.IsNotValidDataSet(dsData))
                {
                    trans_count = ABConvert.ToInt32(dsData.Tables[0].Rows[0]["cnt"]);
                }

                // The cut-off is inclusive: for example, 500 transactions schedules feedback and
                // 501 does not.
                if (trans_count <= 500)
                {

                    AbCustomerFeedback_Type feedbackType;

                    // Only 45 is tested; any other age from the query, which can only be 90 here,
                    // falls to the 90-day type.
                    if (no_of_days == 45)
                    {
                        feedbackType = AbCustomerFeedback_Type.Not_Using_After_45_Day;
                    }
                    else
                    {
                        feedbackType = AbCustomerFeedback_Type.Not_Using_After_90_Days;
                    }

                    // The schedule entries are gathered in lstInfo across all enterprises and
                    // written together below.
                    FABInternalCRMService.InsertFeedbackSchedule(extendedData.enterprise_id, DateTime.Now, AbCustomerFeedback_AutoManual.Auto, feedbackType, lstInfo);
                }
            }

            // SetData runs with no caller context, and its result is not checked before moving on.
            DataAccess.SetData(null, lstInfo);

            // The returned result is the Amazon call's own, not the feedback write's.
            return ABServer.ABAmazonIntegration.AmazonScheduleReportRequest();
        }

        /// <summary>
        /// Writes nothing and always returns OK with an empty message.
        /// </summary>
        public ABServiceRetObject UpdateSampleCompanyDate()
        {
            string query_string = "";

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Lists every user linked to the caller's company with the employee and salesman whose
        /// phone matches the user's phone. This is the same phone link that
        /// SaveUserEmployeeSalesmanMapping writes.
        /// </summary>
        public ABServiceRetObject GetUserEmployeeSalesmanMapping()
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            List<AbIUserEmpSalesmanInfo> lstInfo = new List<AbIUserEmpSalesmanInfo>();

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (extendedData == null) return retObj;

                string query_string = string.Empty;

                // User ids come from the Static database, while the user, employee and salesman
                // details are read from the enterprise's Online database below.
                DataSet ds1 = FABDataService.GetMisc(null, "select user_id from ent_user_company_mapping where company_id = '" + extendedData.company_id + "'", DatabaseType.Static, out query_string, true);
                if (AbValidateData.IsNotValidDataSet(ds1))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                string user_id_list = "";

                foreach (DataRow dr1 in ds1.Tables[0].Rows)
                {
                    // Builds a quoted, comma-separated list; for example, ids a and b give
                    // "'a','b',".
                    user_id_list += "'" + ABConvert.ToString(dr1["user_id"]) + "',";
                }

                // Drops the trailing comma, giving "'a','b'". This is safe because an empty row
                // set has already returned above.
                user_id_list = user_id_list.Remove(user_id_list.Length - 1);

                // Each user gets at most one employee (by current_phone) and one salesman (by
                // phone), taking whichever row the subquery returns first under limit 1. The left
                // outer joins keep users with no match.
                DataSet ds = FABDataService.GetMisc(extendedData, "select u.id as user_id, concat(u.first_name, ' ', u.last_name) as user_name, u.phone_no, e.id as employee_id, e.name as employee_name,  s.id as salesman_id, s.name as salesman_name  from ent_user u  left outer join mst_employee e on e.id = (select id from mst_employee where company_id = '" + extendedData.company_id + "' and current_phone = u.phone_no limit 1)  left outer join mst_sales_executive s on s.id = (select id from mst_sales_executive where company_id = '" + extendedData.company_id + "' and phone = u.phone_no limit 1)  where u.id in (" + user_id_list + ")  Order by user_name ", DatabaseType.Online, out query_string, true);
                if (!string.IsNullOrWhiteSpace(query_string))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, query_string);
                }

                // An empty row set is reported as OK with an empty message and no JsonDataTable.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                // Each row becomes one entry holding the user's phone and three id/name pairs,
                // which are serialized to JSON as a list.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbIUserEmpSalesmanInfo info = new AbIUserEmpSalesmanInfo();
                    info.phone = ABConvert.ToString(dr["phone_no"]);
                    info.user.SetValue(ABConvert.ToString(dr["user_id"]), ABConvert.ToString(dr["user_name"]));
                    info.employee.SetValue(ABConvert.ToString(dr["employee_id"]), ABConvert.ToString(dr["employee_name"]));
                    info.salesman.SetValue(ABConvert.ToString(dr["salesman_id"]), ABConvert.ToString(dr["salesman_name"]));
                    lstInfo.Add(info);
                }

                retObj.JsonDataTable = ABConvert.ClassToJson(lstInfo);

                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetUserEmployeeSalesmanMapping" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Writes, or clears, the employee and salesman linked to each user's phone, all in one
        /// SetData call.
        /// </summary>
        public ABServiceRetObject SaveUserEmployeeSalesmanMapping(List<AbIUserEmpSalesmanInfo> lstInfo)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (extendedData == null) return retObj;

                List<SetDataInfo> dataSetInfo = new List<SetDataInfo>();

                // A null list throws here; the exception is caught below and returned as an Error.
                foreach (AbIUserEmpSalesmanInfo info in lstInfo)
                {
                    // Entries with a blank phone are skipped, because the phone is the only key
                    // the link statements use.
                    if (!string.IsNullOrWhiteSpace(info.phone))
                    {
                        // Every entry with a phone always adds two statements: one for the
                        // employee and one for the salesman. Each is either a save when the id is
                        // a valid GUID or a delete when it is not, so a cleared or malformed id
                        // removes the existing link.
                        if (AbValidateData.IsValidGUID(info.employee.id))
                        {
                            dataSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserEmployeeMapping,
                                        new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                                        new QueryParamML(ParamTypeML.Guid, info.employee.id),
                                        new QueryParamML(ParamTypeML.String, info.phone)
                                     ));
                        }
                        else
                        {
                            // A mapping cleared has no id to go by: the employee mapped is the one
                            // holding the user's phone (as GetUserEmployeeSalesmanMapping reads it).
                            dataSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteUserEmployeeMapping,
                                        new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                                        new QueryParamML(ParamTypeML.String, info.phone)
                                     ));
                        }

                        // For example, an entry with a valid employee id and an empty salesman id
                        // queues SaveUserEmployeeMapping and DeleteUserSalesmanMapping for that
                        // phone.
                        if (AbValidateData.IsValidGUID(info.salesman.id))
                        {
                            dataSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserSalesmanMapping,
                                        new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                                        new QueryParamML(ParamTypeML.Guid, info.salesman.id),
                                        new QueryParamML(ParamTypeML.String, info.phone)
                                     ));
                        }
                        else
                        {
                            dataSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteUserSalesmanMapping,
                                        new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                                        new QueryParamML(ParamTypeML.String, info.phone)
                                     ));
                        }
                    }
                }

                // An empty statement list, from an empty input list or all-blank phones, is still
                // passed to SetData.
                return DataAccess.SetData(extendedData, dataSetInfo);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUserEmployeeSalesmanMapping" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds a plain-text usage summary for the caller's company, one line per category,
        /// showing the current count against the subscription limit.
        /// </summary>
        public ABServiceRetObject GetTransactionStats()
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (extendedData == null) return retObj;

                string query_string = "";

                // The financial period containing today bounds only the two invoice counts; the
                // customer, location, employee and item counts are taken over all time.
                ABPeriod p = FABUtilityService.GetFinancialPeriodForDate(extendedData, DateTime.Now);

                // Six UNION ALL branches each return a type label, a count and the matching
                // allowed value from the subscription. B2B and B2C split sales, POS and challan
                // invoices on whether party_gst_no is non-empty or empty/null. Masters count only
                // active rows, and employees count only those without a left_date.
                DataSet ds = FABDataService.GetMisc(extendedData, " select 'B2B' as type, count(*) as type_count, " + extendedData.SubscriptionAllowed.allowed_b2b + " as type_allowed " +
                                                                 " from tr_invoice i " +
                                                                 " where i.company_id = '" + extendedData.company_id + "' and i.vtype in (" + AbMenuMaster.kSalesInvoiceMenuTypeConstant.GetHashCode() + ", " + AbMenuMaster.kSalesInvoicePOSMenuTypeConstant.GetHashCode() + ", " + AbMenuMaster.kSalesInvoiceChallanMenuTypeConstant.GetHashCode() + ") " +
                                                                 " and i.vdate >= '" + p.FromDate.ToString("yyyy-MM-dd") + "' and i.vdate <= '" + p.ToDate.ToString("yyyy-MM-dd") + "' " +
                                                                 " and ifnull(i.party_gst_no, '') <> '' " +
                                                                 " UNION ALL " +
                                                                 " select 'B2C' as type, count(*) as type_count, " + extendedData.SubscriptionAllowed.allowed_b2c + " as type_allowed " +
                                                                 " from tr_invoice i " +
                                                                 " where i.company_id = '" + extendedData.company_id + "' and i.vtype in (" + AbMenuMaster.kSalesInvoiceMenuTypeConstant.GetHashCode() + ", " + AbMenuMaster.kSalesInvoicePOSMenuTypeConstant.GetHashCode() + ", " + AbMenuMaster.kSalesInvoiceChallanMenuTypeConstant.GetHashCode() + ") " +
                                                                 " and i.vdate >= '" + p.FromDate.ToString("yyyy-MM-dd") + "' and i.vdate <= '" + p.ToDate.ToString("yyyy-MM-dd") + "' " +
                                                                 " and ifnull(i.party_gst_no, '') = '' " +
                                                                 " UNION ALL " +
                                                                 " select 'Customer' as type, count(*) as type_count, " + extendedData.SubscriptionAllowed.allowed_customer + " as type_allowed " +
                                                                 " from mst_party i " +
                                                                 " where i.company_id = '" + extendedData.company_id + "' and i.master_type in (" + AbMenuMaster.kCustomerMenuTypeConstant.GetHashCode() + ") " +
                                                                 " and inactive = 0 " +
                                                                 " UNION ALL " +
                                                                 " select 'Location' as type, count(*) as type_count, " + extendedData.SubscriptionAllowed.allowed_location + " as type_allowed " +
                                                                 " from mst_location i " +
                                                                 " where i.company_id = '" + extendedData.company_id + "' and i.master_type in (" + AbMenuMaster.kLocationMenuTypeConstant.GetHashCode() + ") " +
                                                                 " and inactive = 0 " +
                                                                 " UNION ALL " +
                                                                 " select 'Employee' as type, count(*) as type_count, " + extendedData.SubscriptionAllowed.allowed_employee + " as type_allowed " +
                                                                 " from mst_employee i " +
                                                                 " where i.company_id = '" + extendedData.company_id + "' " +
                                                                 " and i.left_date is null " +
                                                                 " UNION ALL " +
                                                                 " select 'Item' as type, count(*) as type_count, " + extendedData.SubscriptionAllowed.allowed_item + " as type_allowed " +
                                                                 " from mst_item i " +
                                                                 " where i.company_id = '" + extendedData.company_id + "' and i.master_type in (" + AbMenuMaster.kItemMenuTypeConstant.GetHashCode() + ") " +
                                                                 " and inactive = 0 "
                                                                 , DatabaseType.Online, out query_string);

                // The first line names the caller's product type and is followed by one line per
                // query row in UNION order.
                string output_string = "Product Type: " + extendedData.product_type + Environment.NewLine;

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string allowed = "";
                    // The allowed value is read as a code: 1 is shown as "Not Allowed", 0 as "No
                    // Limit", and any other number as the limit itself.
                    if (ABConvert.ToInt32(dr["type_allowed"]) == 1)
                    {
                        allowed = "Not Allowed";
                    }
                    else if (ABConvert.ToInt32(dr["type_allowed"]) == 0)
                    {
                        allowed = "No Limit";
                    }
                    else
                    {
                        allowed = ABConvert.ToInt32(dr["type_allowed"]).ToString();
                    }

                    // For example, a type of "B2B" with 120 invoices and an allowed value of 0
                    // gives the line "B2B: 120 / No Limit".
                    output_string += ABConvert.ToString(dr["type"]) + ": " + ABConvert.ToInt32(dr["type_count"]) + " / " + allowed + Environment.NewLine;
                }

                // JsonDataTable carries this plain text, not JSON.
                retObj.JsonDataTable = output_string;

                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetTransactionStats" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs a query supplied by the caller against the given database type, scoped to the
        /// caller's own company. It returns the DataSet as a string in the message.
        /// </summary>
        public ABServiceRetObject GetDataForDocumentPrintInDesktopOnline(string company_id, string query, DatabaseType dbType)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                string query_string = "";

                APIExtendedData callerData = APIExtendedData.GetExtendedData(retObj, false);
                if (callerData == null) return retObj;
                // The requested company must match the caller's company, ignoring case, before any
                // lookup is made.
                if (!string.Equals(callerData.company_id, company_id, StringComparison.OrdinalIgnoreCase))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : company_id");
                }

                // A new context is built, so the query runs with only this company, its enterprise
                // and the enterprise db_name, rather than the caller's full context.
                APIExtendedData extendedData = new APIExtendedData();
                extendedData.company_id = company_id;

                // A company id that is not a valid GUID, or one with no ent_company row below,
                // makes the method return null rather than a result object.
                if (!AbValidateData.IsValidGUID(company_id))
                {
                    return null;
                }

                DataSet ds = FABDataService.GetMisc(null, "select ent_company.enterprise_id, offline_db_name, ent_enterprise.db_name " +
                                " from ent_company " +
                                " left outer join ent_enterprise on ent_enterprise.id = ent_company.enterprise_id " +
                                " where ent_company.id = '" + company_id + "'", DatabaseType.Static, out query_string);
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return null;
                }

                DataRow dr = ds.Tables[0].Rows[0];

                // offline_db_name is read by the query but not copied into the context; only
                // db_name is set.
                extendedData.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
                extendedData.db_name = ABConvert.ToString(dr["db_name"]);

                // query_string is reused: after this call it holds any error text from running the
                // caller's query.
                DataSet dsData = FABDataService.GetMisc(extendedData, query, dbType, out query_string, true);

                if (!string.IsNullOrWhiteSpace(query_string))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, query_string);
                }
                // An empty or missing result set is reported as an Error with the message "Blank
                // Dataset", not as OK.
                if (AbValidateData.IsNotValidDataSet(dsData))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Blank Dataset");
                }

                // The serialized DataSet travels in the result's message, not in JsonDataTable.
                return new ABServiceRetObject(APIReturnCode.OK, ABConvert.DataSetToString(dsData, false));

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDataForDocumentPrintInDesktopOnline" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces the dashboard layout (key figure groups and widgets) for user_id and every user
        /// in replicate_for_users with the one layout in info. All of it is committed in one
        /// SetData call.
        /// </summary>
        public ABServiceRetObject SaveDashboardConfiguration(string user_id, List<string> replicate_for_users, ABIDashboardConfig info)
        {
            // Only info is checked here; a null replicate_for_users throws at Contains and comes
            // back as the caught Error.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: info");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (extendedData == null) return retObj;

                // user_id is added to the caller's list in place, so it is always included, and it
                // is added only once when already present.
                if (!replicate_for_users.Contains(user_id))
                {
                    replicate_for_users.Add(user_id);
                }

                List<SetDataInfo> dataSetInfo = new List<SetDataInfo>();

                foreach (string this_user_id in replicate_for_users)
                {
                    // Ids that are not valid GUIDs are skipped without any error, so the result
                    // can be OK even if some listed users were not updated.
                    if (AbValidateData.IsValidGUID(this_user_id))
                    {
                        // The delete for each user is queued before that user's inserts in the
                        // same batch, so the stored layout is replaced rather than added to.
                        dataSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteDashboardConfig,
                                            new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, this_user_id)
                                            ));

                        //Key Figures
                        foreach (ABIDashboardConfigKeyFigureGroupDetail kd in info.key_figure_groups)
                        {
                            // Groups of type None are left out; every other group gets a new row
                            // id and the current time, with its seq and zoom settings stored as
                            // enum codes.
                            if (kd.group_type != AbDashboardKeyFigureGroup.None)
                            {
                                dataSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveDashboardKeyFigures,
                                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, this_user_id),
                                                    new QueryParamML(ParamTypeML.Int, kd.seq),
                                                    new QueryParamML(ParamTypeML.Int, kd.group_type.GetHashCode()),
                                                    new QueryParamML(ParamTypeML.Int, kd.zoom_info.widget_type.GetHashCode()),
                                                    new QueryParamML(ParamTypeML.Int, kd.zoom_info.view_type.GetHashCode()),
                                                    new QueryParamML(ParamTypeML.Int, kd.zoom_info.color_pallet.GetHashCode())
                                                    ));
                            }
                        }

                        //Widgets
                        foreach (ABIDashboardConfigWidgetDetail wd in info.widgets)
                        {
                            // Widgets of type None are left out in the same way as empty key
                            // figure groups.
                            if (wd.widget_type != AbDashboardWidgetType.None)
                            {
                                dataSetInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveDashboardWidget,
                                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, this_user_id),
                                                    new QueryParamML(ParamTypeML.Int, wd.seq),
                                                    new QueryParamML(ParamTypeML.Int, wd.widget_type.GetHashCode()),
                                                    new QueryParamML(ParamTypeML.Int, wd.view_type.GetHashCode()),
                                                    new QueryParamML(ParamTypeML.Int, wd.color_pallet.GetHashCode())
                                                    ));
                            }
                        }
                    }

                }

                // With no valid user ids, only an empty statement list reaches SetData.
                return DataAccess.SetData(extendedData, dataSetInfo);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveDashboardConfiguration" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns a short list of masters for the given list type and menu type, looked up by
        /// new_id. A null new_id is rejected, while an empty one is passed on.
        /// </summary>
        public ABServiceRetObject ShortList(AbMasterListType master_list_type, string new_id, AbMenuMaster master_type)
        {
            if (new_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : new_id");
            }

            // The lookup runs with no caller context, blank strings for the three text filters,
            // and false for the final flag.
            return FABDataService.GetShortList(null, master_list_type, new_id, master_type, "", "", "", false);
        }

        /// <summary>
        /// Same lookup as ShortList but for report filters: no id, a blank menu type, and true for
        /// the final flag.
        /// </summary>
        public ABServiceRetObject ShortList_ForReportFilter(AbMasterListType list_type)
        {
            return FABDataService.GetShortList(null, list_type, "", AbMenuMaster.Blank, "", "", "", true);
        }

        #endregion
    }
}
