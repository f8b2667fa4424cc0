/*
 * Serves master-data, company-mapping, document-log, version and maintenance requests for the data
 * service. Nearly every method seeds an Error result, resolves the caller's context with
 * APIExtendedData.GetExtendedData, and returns that seeded result unchanged when the context comes
 * back null. It then either runs a query through FABDataService.GetMisc or DataAccess.GetData, or
 * hands off to an FABDataService method, and serialises any table or object into JsonDataTable.
 * Writes are collected as SetDataInfo entries and committed in one DataAccess.SetData call.
 * Exceptions are logged with ABLogger and returned as Error results whose message starts with
 * "API: " and the method name.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using ABGeneral;
using MySql.Data;
using MySql.Data.MySqlClient;
using ABServer;
using Newtonsoft.Json;
using RestSharp;
using System.Net.Http;


namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Company To Pull 

        /// <summary>
        /// Builds an id/name list of companies that granted the caller's company pull access, by
        /// scanning every data database that AbDataSetUtility.GetDataDBList returns. Each name is
        /// the code and company name joined by " - ", so code "C01" and name "Alpha" give "C01 -
        /// Alpha". DISTINCT applies only within one database, and rows from all databases are
        /// appended with no de-duplication. A company authorised in two databases therefore appears
        /// twice.
        /// </summary>
        public ABServiceRetObject GetCompaniesWhoAuthorizeMeToPullData()
        {
            // GetExtendedData receives this object and may change it; when the context is null,
            // this object is what the caller gets back.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }

                // Result table with two untyped columns that are filled from company_id and the
                // composed code-and-name text.
                DataTable output = new DataTable();
                output.Columns.Add("id");
                output.Columns.Add("name");


                string error_message = string.Empty;

                // The same dataAPI instance is reused for every database, so after the loop its
                // db_name holds the last database in the list.
                foreach (string db_name in AbDataSetUtility.GetDataDBList())
                {
                    // Points the shared context at the current database before GetMisc runs, so
                    // each pass queries a different store.
                    dataAPI.db_name = db_name;

                    // The left outer join keeps mapping rows whose company has no ent_company
                    // match; their code and name then come from null columns.
                    DataSet data_set = FABDataService.GetMisc(dataAPI, "select distinct map.company_id, ent_company.code as company_code, ent_company.company_name " +
                                                                    " from con_auth_company_to_pull map " +
                                                                    " left outer join ent_company on ent_company.id = map.company_id " + 
                                                                    " where map.other_company_id = '"+ dataAPI.company_id + "'", DatabaseType.Online, out error_message, true);

                    // The first database that reports an error ends the whole call, and rows
                    // gathered from earlier databases are discarded.
                    if (!string.IsNullOrWhiteSpace(error_message)) { return new ABServiceRetObject(APIReturnCode.Error, error_message); }

                    // Rows are copied only when the result set has data, so a database with no
                    // grants adds nothing.
                    if (string.IsNullOrWhiteSpace(error_message) && !ABConvert.IsEmptyDataSet(data_set))
                    {
                        foreach (DataRow dr in data_set.Tables[0].Rows)
                        {
                            DataRow dr_ret = output.NewRow();
                            dr_ret["id"] = dr["company_id"];
                            dr_ret["name"] = ABConvert.ToString(dr["company_code"]) + " - " + ABConvert.ToString(dr["company_name"]);
                            output.Rows.Add(dr_ret);
                        }
                    }
                }
                // When no database has grants, or the database list is empty, the result is still
                // OK with an empty two-column table.
                ret.JsonDataTable = ABConvert.DataTableToJSon(output);
                return AbGeneralFunction.ReturnOK(ret);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetCompaniesWhoAuthorizeMeToPullData " + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Company to company Import Export mapping master

        /// <summary>
        /// Returns the mapping table that FABDataService.GetCommonMapping produces for the given
        /// mapping type and first id, as JSON.
        /// </summary>
        public ABServiceRetObject GetCommonMapping(ABMappingType mapping_type, string id1)
        {

            // Only null is rejected here; an empty id1 still reaches the lookup.
            if (id1 == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: id1"); }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                DataTable dt = FABDataService.GetCommonMapping(dataAPI, mapping_type, id1);

                // A null table is reported as OK with an empty message and no JsonDataTable, so
                // callers cannot tell "no mapping" apart from an empty mapping by return code.
                if (dt == null) { return new ABServiceRetObject(APIReturnCode.OK, ""); }


                ret.JsonDataTable = ABConvert.DataTableToJSon(dt);

                return AbGeneralFunction.ReturnOK(ret);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetCommonMapping " + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion


        #region Common Document Methods
        /// <summary>
        /// Compares the stored display data of two edit-log entries. It loads both log_edit_detail
        /// rows, restricted to the caller's enterprise and company. It matches each row back to its
        /// id and passes the two texts to FABDataService.GetDocumentJSONCompare, which returns the
        /// difference table.
        /// </summary>
        public ABServiceRetObject GetDocumentJSONCompare(string log_id1, string log_id2)
        {
            if (log_id1 == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: log_id1"); }
            if (log_id2 == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: log_id2"); }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                string error_message = string.Empty;
                // Both ids are escaped with MySqlHelper.EscapeString and fetched in one IN query;
                // the enterprise and company come from the resolved context.
                DataSet ds = FABDataService.GetMisc(dataAPI, "Select L.id, L.display_data " +
                                                                " From log_edit_detail L " +
                                                                " Where L.enterprise_id = '" + dataAPI.enterprise_id + "'" +
                                                                " and L.company_id = '" + dataAPI.company_id + "' " +
                                                                " and L.id in ('" + MySqlHelper.EscapeString(log_id1) + "', '" + MySqlHelper.EscapeString(log_id2) + "')", DatabaseType.Online, out error_message, true);

                if (!string.IsNullOrWhiteSpace(error_message)) { return new ABServiceRetObject(APIReturnCode.Error, error_message); }
                // When neither id exists for this company, the result is OK with no data, not an
                // error.
                if (ABConvert.IsEmptyDataSet(ds)) { return new ABServiceRetObject(APIReturnCode.OK, ""); }


                // Both texts default to empty, so an id that matched no row is compared as an
                // empty document.
                string data1 = "";
                string data2 = "";

                // Rows are matched by exact string equality between the returned id and the
                // argument; an id sent in another letter case or format matches nothing and keeps
                // its empty default.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The else-if means that when both ids are the same, only data1 is filled and
                    // data2 stays empty.
                    if (ABConvert.ToString(dr["id"]) == log_id1) { data1 = ABConvert.ToString(dr["display_data"]); }
                    else if (ABConvert.ToString(dr["id"]) == log_id2) { data2 = ABConvert.ToString(dr["display_data"]); }
                }



                DataTable dt = FABDataService.GetDocumentJSONCompare(data1, data2);
                // A null or empty difference table is returned as OK with an empty message.
                if (dt == null || dt.Rows.Count <= 0) { return new ABServiceRetObject(APIReturnCode.OK, ""); }

                ret.JsonDataTable = ABConvert.DataTableToJSon(dt);

                return AbGeneralFunction.ReturnOK(ret);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDocumentJSONCompare " + Environment.NewLine + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Lists every edit-log entry for one voucher in this enterprise and company, oldest first
        /// by updated_at, with the editing user's first name joined in from ent_user.
        /// </summary>
        public ABServiceRetObject GetDocumentHistory(string voucher_id)
        {
            if (voucher_id == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: voucher_id"); }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                string error_message = string.Empty;
                // voucher_type is selected as an empty constant column so that it exists in the
                // table for the step that fills it from vtype.
                DataSet ds = FABDataService.GetMisc(dataAPI, "Select L.id, L.vtype, '' as voucher_type, L.VNo, L.action_date, L.action_remark, U.first_name as user_name " +
                                                                " From log_edit L " +
                                                                " LEFT OUTER JOIN ent_user U ON U.ID = L.user_id " +
                                                                " Where L.enterprise_id = '" + dataAPI.enterprise_id + "'" +
                                                                " and L.company_id = '" + dataAPI.company_id + "' " +
                                                                " and L.vid = '" + MySqlHelper.EscapeString(voucher_id) + "'" +
                                                                " Order by L.updated_at ", DatabaseType.Online, out error_message, true);

                if (!string.IsNullOrWhiteSpace(error_message)) { return new ABServiceRetObject(APIReturnCode.Error, error_message); }
                // A voucher with no log entries yields OK with no JsonDataTable.
                if (ABConvert.IsEmptyDataSet(ds)) { return new ABServiceRetObject(APIReturnCode.OK, ""); }

                // Fills voucher_type from each row's vtype through
                // FABUtilityService.UpdateMenuString; this must run before serialisation or the
                // column stays empty in the JSON.
                FABUtilityService.UpdateMenuString(dataAPI, ds.Tables[0], "voucher_type", "vtype");

                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDocumentHistory " + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Usage Interface

        /// <summary>
        /// Records an offline client login in the Static database. It resolves no caller context
        /// and passes null to SetData as the context. The string arguments are null-checked, but
        /// inv_count and tra_count are value types and need no check.
        /// </summary>
        public ABServiceRetObject CreateOfflineLoginLog(string enterprise_id, string company_name, string version, int inv_count, int tra_count, string email, string phone)
        {
            if (enterprise_id == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: enterprise_id"); }
            if (company_name == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: company_name"); }
            if (version == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: version"); }
            if (email == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: email"); }
            if (phone == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: phone"); }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                List<SetDataInfo> listSDI = new List<SetDataInfo>();

                // Parameters are bound by position, in a different order from the method's
                // arguments: enterprise, company name, email, phone, version, then the two counts.
                // The string parameters carry sizes 100, 100, 45 and 20, and any reordering must
                // follow the query behind CreateOfflineLoginLog.
                listSDI.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.CreateOfflineLoginLog, new QueryParamML[] { 
                                                                                                                new QueryParamML(ParamTypeML.Guid, enterprise_id, 0),
                                                                                                                new QueryParamML(ParamTypeML.String, company_name, 100),
                                                                                                                new QueryParamML(ParamTypeML.String, email, 100),
                                                                                                                new QueryParamML(ParamTypeML.String, phone, 45),
                                                                                                                new QueryParamML(ParamTypeML.String, version, 20),
                                                                                                                new QueryParamML(ParamTypeML.Int, inv_count, 0),
                                                                                                                new QueryParamML(ParamTypeML.Int, tra_count, 0)}));
                return DataAccess.SetData(null, listSDI);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: CreateOfflineLoginLog" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region Update Version

        /// <summary>
        /// Reads the latest version record for a client type from the Static database, with no
        /// caller context and no try/catch, so exceptions from the data layer reach the caller.
        /// </summary>
        public ABServiceRetObject GetVersionInDB(ABClientType client_type)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            string error_message = string.Empty;
            // The enum is cast to int and passed as the only query parameter.
            DataSet ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetVersionInDB,
                                                            out error_message, new QueryParamML[] { new QueryParamML(ParamTypeML.Int, (int)client_type) });

            if (!string.IsNullOrWhiteSpace(error_message))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error_message);
            }

            ABVersion info = new ABVersion();
            // Only the first row is used. When there are no rows, an ABVersion with default fields
            // is still serialised and returned as OK.
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                DataRow dr = ds.Tables[0].Rows[0];
                info.app_id = ABConvert.ToString(dr["app_id"]);
                info.file_name = ABConvert.ToString(dr["file_name"]);
                info.release_note = ABConvert.ToString(dr["release_note"]);
                info.version_no = ABConvert.ToString(dr["version_no"]);
            }

            // The return code is set directly rather than through AbGeneralFunction.ReturnOK, and
            // the message keeps its seeded "Error" text.
            ret.ReturnCode = APIReturnCode.OK;
            ret.JsonDataTable = ABConvert.ClassToJson(info);
            return ret;
        }

        #endregion

        #region Country

        /// <summary>
        /// Pass-through to FABDataService with the Country menu id; this layer resolves no caller
        /// context.
        /// </summary>
        public ABServiceRetObject Display_Country(string id)
        {
            return FABDataService.Display_Country(AbMenuMaster.Country, id);
        }

        /// <summary>
        /// Resolves the caller context and hands the country and the new-or-update flag to
        /// FABDataService.SaveUpdate_Country, whose result is returned as is.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Country(bool is_new_mode, AbICountry country)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                return FABDataService.SaveUpdate_Country(dataAPI, is_new_mode, country);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_Country" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion




        #region Dashboard Configuration

        /// <summary>
        /// Returns the dashboard configuration of one user, always asking FABDataService for the
        /// "All" scope.
        /// </summary>
        public ABServiceRetObject DisplayDashboardConfiguration(string user_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // The seeded ret is not used for this check; a null user_id gets its own InvalidData
            // result.
            if (user_id == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : user_id"); }

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                return FABDataService.DisplayDashboardConfiguration(dataAPI, user_id,"All");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: DisplayDashboardConfiguration" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Deletes dashboard configuration for several users in the caller's enterprise. All
        /// deletes go into one list committed by a single SetData call.
        /// </summary>
        public ABServiceRetObject DeleteDashboardConfiguration(List<string> user_ids)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // A null or empty list is rejected before any context lookup; individual entries are
            // not checked, so a null id still becomes a parameter.
            if (user_ids == null || user_ids.Count <= 0) { return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : user_ids"); }
           

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }

                List<SetDataInfo> listSDI = new List<SetDataInfo>();
                // One delete statement per entry, so a duplicated user id produces a repeated
                // delete for the same key.
                foreach (string user_id in user_ids)
                {

                    listSDI.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteDashboardConfiguration, new QueryParamML[] { 
                                                                        new QueryParamML(ParamTypeML.Guid, dataAPI.enterprise_id), 
                                                                        new QueryParamML(ParamTypeML.Guid, user_id) }));

                }
                return DataAccess.SetData(dataAPI, listSDI);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: DisplayDashboardConfiguration" + Environment.NewLine + ex.Message.ToString());
            }
        }


        #endregion





        #region City

        /// <summary>
        /// Pass-through to FABDataService with the City menu id; this layer resolves no caller
        /// context.
        /// </summary>
        public ABServiceRetObject Display_City(string id)
        {
            return FABDataService.Display_City(AbMenuMaster.City, id);
        }

        /// <summary>
        /// Saves or updates a city through FABDataService.SaveUpdate_City.
        /// </summary>
        public ABServiceRetObject SaveUpdate_City(bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // The context is resolved outside the try so the catch can hand it to the logger. As a
            // result, an exception thrown by GetExtendedData itself is not caught here.
            APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false);

            try
            {
                if (dataAPI == null) { return ret; }

                return FABDataService.SaveUpdate_City(dataAPI, is_new_mode, master);
            }
            catch (Exception ex)
            {
                // Unlike most methods here, the log entry carries the context and the submitted
                // master serialised to JSON after the exception message.
                ABLogger.LogException(dataAPI, MethodBase.GetCurrentMethod(), ex, ex.Message + " " + ABConvert.ClassToJson(master));
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_City" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region User Role

        /// <summary>
        /// Pass-through to FABDataService with the UserRole menu id; this layer resolves no caller
        /// context.
        /// </summary>
        public ABServiceRetObject Display_UserRole(string id)
        {
            return FABDataService.Display_UserRole(AbMenuMaster.UserRole, id);
        }

        /// <summary>
        /// Saves or updates a user role, passing false as the fourth argument of
        /// FABDataService.SaveUpdate_UserRole.
        /// </summary>
        public ABServiceRetObject SaveUpdate_UserRole(bool is_new_mode, AbIUserRoleMaster master)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                return FABDataService.SaveUpdate_UserRole(dataAPI, is_new_mode, master, false);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_UserRole" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion


        #region Project

        /// <summary>
        /// Pass-through that, unlike the other Display methods, sends no menu id, only the record
        /// id.
        /// </summary>
        public ABServiceRetObject Display_WorkProject(string id)
        {
            return FABDataService.Display_WorkProject(id);
        }

        /// <summary>
        /// Resolves the caller context and delegates saving the project to
        /// FABDataService.SaveUpdate_WorkProject.
        /// </summary>
        public ABServiceRetObject SaveUpdate_WorkProject(bool is_new_mode, AbProject info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                return FABDataService.SaveUpdate_WorkProject(dataAPI, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_WorkProject" + Environment.NewLine + ex.Message.ToString());
            }
        }



        /// <summary>
        /// Pass-through to FABDataService for one project stage by id; this layer resolves no
        /// caller context.
        /// </summary>
        public ABServiceRetObject Display_WorkProjectStage(string id)
        {
            return FABDataService.Display_WorkProjectStage(id);
        }




        /// <summary>
        /// Resolves the caller context and delegates the activity completion update to
        /// FABDataService, returning its result unchanged.
        /// </summary>
        public ABServiceRetObject UpdateProjectActivityCompletion(AbIProjectActivityCompletion info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                return FABDataService.UpdateProjectActivityCompletion(dataAPI, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateProjectActivityCompletion" + Environment.NewLine + ex.Message.ToString());
            }
        }





        /// <summary>
        /// Resolves the caller context and delegates saving a project stage to
        /// FABDataService.SaveUpdate_WorkProjectStage.
        /// </summary>
        public ABServiceRetObject SaveUpdate_WorkProjectStage(bool is_new_mode, AbProjectStage info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                return FABDataService.SaveUpdate_WorkProjectStage(dataAPI, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_WorkProjectStage" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Work Activity

        /// <summary>
        /// Pass-through to FABDataService with the WorkActivity menu id.
        /// </summary>
        public ABServiceRetObject Display_WorkActivity(string id)
        {
            return FABDataService.Display_WorkActivity(AbMenuMaster.WorkActivity, id);
        }

        /// <summary>
        /// Resolves the caller context and delegates saving a work activity to
        /// FABDataService.SaveUpdate_WorkActivity.
        /// </summary>
        public ABServiceRetObject SaveUpdate_WorkActivity(bool is_new_mode, AbIWorkActivityMaster master)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                return FABDataService.SaveUpdate_WorkActivity(dataAPI, is_new_mode, master);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_WorkActivity" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Project Revenue Category
        /// <summary>
        /// Pass-through to FABDataService with the ProjectRevenueCategory menu id.
        /// </summary>
        public ABServiceRetObject Display_ProjectRevenueCategory(string id)
        {
            return FABDataService.Display_ProjectRevenueCategory(AbMenuMaster.ProjectRevenueCategory, id);
        }
        /// <summary>
        /// Resolves the caller context and delegates saving a revenue category to FABDataService.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ProjectRevenueCategory(bool is_new_mode, AbIProjectRevenueCategoryMaster info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }

                return FABDataService.SaveUpdate_ProjectRevenueCategory(dataAPI, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_ProjectRevenueCategory" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Work Site

        /// <summary>
        /// Pass-through to FABDataService with the Worksite menu id.
        /// </summary>
        public ABServiceRetObject Display_WorkSite(string id)
        {
            return FABDataService.Display_WorkSite(AbMenuMaster.Worksite, id);
        }

        /// <summary>
        /// Resolves the caller context and delegates saving a work site, a single-line master like
        /// City, to FABDataService.SaveUpdate_WorkSite.
        /// </summary>
        public ABServiceRetObject SaveUpdate_WorkSite(bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                return FABDataService.SaveUpdate_WorkSite(dataAPI, is_new_mode, master);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_WorkSite" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion



        #region Enterprise Admin - Update Permission
        /// <summary>
        /// Saving happens in two stages. FABDataService.Save_UserPermissionDataSkip fills list_sdi
        /// with the write statements, and this method commits that list only when the first stage
        /// returned OK.
        /// </summary>
        public ABServiceRetObject Save_UserPermissionDataSkip(ABUserPermissionDataSkip dataSkip)
        {
            List<SetDataInfo> list_sdi = new List<SetDataInfo>();
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                ret = FABDataService.Save_UserPermissionDataSkip(dataAPI, dataSkip, list_sdi);
                // A non-OK result from the building stage is returned without running any of the
                // statements it may have queued.
                if (ret.ReturnCode != APIReturnCode.OK) { return ret; }


                // All queued permission writes are committed in one SetData call under the
                // caller's context.
                return DataAccess.SetData(dataAPI, list_sdi);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Save_UserPermissionDataSkip" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Master Data Update
        
        
        /// <summary>
        /// Runs one maintenance task chosen by info.type. Unlike the other methods, a null info is
        /// reported as Error rather than InvalidData.
        /// </summary>
        public ABServiceRetObject DataMaintenance(ABDataMaintenanceInfo info)
        {
            if (info == null) { return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: info"); }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }

                // The list is used only by the stock-balance branch; the cost-price branch writes
                // through its own call.
                List<SetDataInfo> list_sdi = new List<SetDataInfo>();

                switch (info.type)
                {
                    case AbDataMaintenanceType.UpdateCostPriceInSales:
                        // FABDataService.UpdateCostPriceInSales does its own work and returns its
                        // own result; nothing is committed here.
                        return FABDataService.UpdateCostPriceInSales(dataAPI, info);

                    case AbDataMaintenanceType.UpdateStockBalance:
                        // UpdateAllStockBalance only queues statements into list_sdi; they take
                        // effect through the SetData call on the next line.
                        FABStockPosting.UpdateAllStockBalance(dataAPI, list_sdi);
                        return DataAccess.SetData(dataAPI, list_sdi);

                    // Any other maintenance type does nothing and still reports OK.
                    default: return new ABServiceRetObject(APIReturnCode.OK, "");
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: DataMaintenance" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region Enterprise Admin - Load Permission
        /// <summary>
        /// Loads the permission data-skip settings for a user through FABDataService. user_id is
        /// not null-checked at this layer.
        /// </summary>
        public ABServiceRetObject Display_UserPermissionDataSkip(string user_id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret,false); if (dataAPI == null) { return ret; }


                return FABDataService.Display_UserPermissionDataSkip(dataAPI, user_id);
                
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_UserPermissionDataSkip" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Port
        /// <summary>
        /// Returns one port master as JSON. The caller must hold Display rights on the FillPort
        /// menu, and the lookup is scoped to the caller's enterprise and company.
        /// </summary>
        public ABServiceRetObject Display_Port(string id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null) { return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id"); }

            AbPort info = new AbPort();
            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }

                // The permission result replaces ret, so a refusal returns
                // FABConfigurationService's own code and message before any query runs.
                ret = FABConfigurationService.CheckForUserPermission(dataAPI, AbMenuMaster.FillPort, AbDocumentRightBasedAction.Display);
                if (ret.ReturnCode != APIReturnCode.OK) { return ret; }


                string error_message = string.Empty;
                DataSet ds = DataAccess.GetData(dataAPI, DatabaseType.Online, DataAccess.GetQuerySubType.Display_PortMaster, out error_message,
                                                                        new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, dataAPI.enterprise_id),
                                                                            new QueryParamML(ParamTypeML.Guid, dataAPI.company_id),
                                                                            new QueryParamML(ParamTypeML.Guid, id)});

                if (!string.IsNullOrWhiteSpace(error_message)) { return new ABServiceRetObject(APIReturnCode.Error, error_message); }
                // A missing port returns DatabaseRecordNotFound, unlike the history and compare
                // methods, which report OK on no rows.
                if (ABConvert.IsEmptyDataSet(ds)) { return new ABServiceRetObject(APIReturnCode.DatabaseRecordNotFound, "No Record Found"); }

                // Only the first row is read.
                DataRow dr = ds.Tables[0].Rows[0];

                // The id is read through ToGuid and back to text, so it comes out in Guid's
                // standard string form whatever its stored form.
                info.id = ABConvert.ToGuid(dr["id"]).ToString();
                info.name = ABConvert.ToString(dr["name"]);
                // FABDataService.DisplayCode fills info.code_config in place from the same row.
                FABDataService.DisplayCode(ref info.code_config, dr);
                // inactive is true only when the stored integer equals the integer value of
                // ABConversion.True.
                info.inactive = ABConvert.ToInt32(dr["inactive"]) == (int)ABConversion.True;
                // A new address object is built on each call and filled field by field from the
                // row; state and city are read as Guid ids, and only the state also carries a
                // display name.
                info.address = new ABAddressInfo();
                info.address.address = ABConvert.ToString(dr["address"]);
                info.address.country = ABConvert.ToString(dr["country"]);
                info.address.state = ABConvert.ToGuid(dr["state_id"]).ToString();
                info.address.state_name = ABConvert.ToString(dr["state_name"]);
                info.address.city = ABConvert.ToGuid(dr["city_id"]).ToString();
                info.address.pin = ABConvert.ToString(dr["pin"]);
                info.address.phone = ABConvert.ToString(dr["phone"]);
                info.address.email = ABConvert.ToString(dr["email"]);
                info.address.longitude = ABConvert.ToString(dr["longitude"]);
                info.address.latitude = ABConvert.ToString(dr["latitude"]);

                ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_Port" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Resolves the caller context and delegates saving the port to
        /// FABDataService.SaveUpdate_Port, returning its result unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Port(bool is_new_mode, AbPort info)
        {
            List<SetDataInfo> list_SP = new List<SetDataInfo>();
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData dataAPI = APIExtendedData.GetExtendedData(ret, false); if (dataAPI == null) { return ret; }


                return FABDataService.SaveUpdate_Port(dataAPI, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_Port" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion


    }
}
