/*
 * Serves a set of service operations over shared helpers. They switch per-company query tracing on
 * and off and return its log file. They look up the server IP and report location data for it.
 * They store and read blog, webinar, test, question/answer and training records in the Support
 * database, capture enquiries as CRM leads, and register and check a WhatsApp integration. Writes
 * queue SetDataInfo entries in a list that one DataAccess.SetData call applies. Reads call
 * DataAccess.GetData and turn the first result table into JSON. Most operations catch exceptions,
 * log them through ABLogger and return an Error result that includes the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABGeneral;
using System.Xml.Serialization;
using System.IO;
using System.Data;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using System.ServiceModel.Channels;
using System.ServiceModel;
using Integration;
using Newtonsoft.Json.Linq;

namespace ABServer
{
    /// <summary>
    /// Implements IGenericService. It holds no fields, so each call works only from its arguments,
    /// the request's extended data and static helpers such as ServerStatic and
    /// ServerLocalStaticData.
    /// </summary>
    public class GenericService : IGenericService
    {
        /// <summary>
        /// Turns tracing on for a company code that exists in ent_company. The reply names the log
        /// file but does not create it. ShowQueryTracing builds the same path to read the file
        /// back.
        /// </summary>
        public ABServiceRetObject StartQueryTracing(string company_code)
        {
            string err = "";

            // Blank or whitespace codes are rejected before any database call is made.
            if (String.IsNullOrWhiteSpace(company_code))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: company_code");
            }

            // The code is quoted into inline SQL, so it goes through EscapeSqlValue first. The
            // lookup runs against the Static database, and the trailing true is passed through to
            // GetMisc.
            DataSet dsCompany = FABDataService.GetMisc(null, "select id from ent_company where code = '" + EscapeSqlValue(company_code) + "'", DatabaseType.Static, out err, true);
            // An invalid or empty result set means no company has this code, so tracing stays off
            // and InvalidData is returned.
            if (AbValidateData.IsNotValidDataSet(dsCompany))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "company_code not in Database");
            }

            // Path format is logs subdirectory + "\Query_" + code. Stop and Show repeat this exact
            // concatenation, so a change here has to be made in all three methods.
            string filePath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Logs_QueryTracing) + @"\" + "Query_" + company_code;
            // Enables tracing using the first matching row's id together with the code. The flag
            // lives in ServerLocalStaticData, not in this instance.
            ServerLocalStaticData.SetQueryTracing(ABConvert.ToString(dsCompany.Tables[0].Rows[0]["id"]), company_code, true);

            return new ABServiceRetObject(APIReturnCode.Pass, "Query Tracing Start in file: " + filePath);
        }

        /// <summary>
        /// Turns tracing off. Unlike StartQueryTracing, it returns Pass even when the code matches
        /// no company. In that case no flag is changed.
        /// </summary>
        public ABServiceRetObject StopQueryTracing(string company_code)
        {
            if (String.IsNullOrWhiteSpace(company_code))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: company_code");
            }

            string filePath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Logs_QueryTracing) + @"\" +"Query_" + company_code;
            string err = "";
            DataSet dsCompany = FABDataService.GetMisc(null, "select id from ent_company where code = '" + EscapeSqlValue(company_code) + "'", DatabaseType.Static, out err, true);
            // The flag is cleared only when the lookup returned a valid data set. Otherwise the
            // method goes straight to the Pass reply.
            if (!AbValidateData.IsNotValidDataSet(dsCompany)) ServerLocalStaticData.SetQueryTracing(ABConvert.ToString(dsCompany.Tables[0].Rows[0]["id"]), company_code, false);
            return new ABServiceRetObject(APIReturnCode.Pass, "Query Tracing Stop for Company: " + company_code);
        }

        /// <summary>
        /// Returns the whole tracing log for a company as the message text. It never queries the
        /// database, so any code that forms a valid file name is accepted.
        /// </summary>
        public ABServiceRetObject ShowQueryTracing(string company_code)
        {
            if (String.IsNullOrWhiteSpace(company_code))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: company_code");
            }

            // Rejects codes that contain characters invalid in a file name, such as path
            // separators. This keeps "Query_" + code a single file name inside the tracing
            // directory.
            if (company_code.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: company_code");
            }

            string filePath = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Logs_QueryTracing) + @"\" +"Query_" + company_code;
            // A missing file, for example when tracing was never started, gives an Error that
            // carries the path that was checked.
            if (!File.Exists(filePath))
            {
                return new ABServiceRetObject(APIReturnCode.Error, "file not found: " + filePath);
            }

            // The whole file is read into memory and returned as the message, so a large log gives
            // a large response.
            string ret=File.ReadAllText(filePath);
            return new ABServiceRetObject(APIReturnCode.Pass, ret);
        }

        /// <summary>
        /// Returns the IP string from FABUtilityService in IDValue and location JSON in
        /// JsonDataTable. The return code is always Pass, even when the remote lookup fails.
        /// </summary>
        public ABServiceRetObject GetIPAddress()
        {
            string ip_address = FABUtilityService.GetIPAddressString();

            string remote_value = string.Empty;
            try
            {
                // Fetches details from the IPInfo base URL with the address appended as a path
                // segment. The raw response text is passed back to the caller without parsing.
                remote_value = new WebClient().DownloadString(ServiceBaseURL.IPInfo + "/" + ip_address);
            }
            catch (Exception Ex)
            {
                // Any exception from the download is replaced by a fixed JSON object with ip,
                // hostname, city, region, country, loc, org, postal, timezone and readme fields.
                // The caller still receives JSON with these keys.
                dynamic jsonObj = new JObject();
                jsonObj.ip = "default";
                jsonObj.hostname = "default";
                jsonObj.city = "Delhi";
                jsonObj.region = "Delhi";
                jsonObj.country = "IN";
                jsonObj.loc = "28.6519,77.2315";
                jsonObj.org = "AS10029 SHYAM SPECTRA PVT LTD";
                jsonObj.postal = "110001";
                jsonObj.timezone = "Asia/Kolkata";
                jsonObj.readme = "https://ipinfo.io/missingauth";
                // Formatting.None serialises the object as compact single-line JSON.
                remote_value = jsonObj.ToString(Formatting.None);
            }

            return new ABServiceRetObject(APIReturnCode.Pass, "") { IDValue = ip_address, JsonDataTable = remote_value };
        }

        #region Public Apis

        /// <summary>
        /// Inserts one blog post through the SavePostBlog query on the Support database. The id and
        /// creation timestamp are generated on the server. All other values come from blog_info
        /// without validation.
        /// </summary>
        public ABServiceRetObject post_blog(AbIBlogInformation blog_info)
        {
            if (blog_info == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : blog_info");
            }

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
            try
            {
                // The parameters carry no names, so each value is matched by its position in this
                // array. Inserting or reordering an entry means the SavePostBlog query has to
                // change to match.
                ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.SavePostBlog, new[]{
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                            new QueryParamML(ParamTypeML.String, blog_info.title, 50),
                            new QueryParamML(ParamTypeML.String, blog_info.description, 0),
                            new QueryParamML(ParamTypeML.Binary, blog_info.image, 0),
                            new QueryParamML(ParamTypeML.String, blog_info.partner_code, 50),
                            new QueryParamML(ParamTypeML.String, blog_info.submitted_by, 50),
                            new QueryParamML(ParamTypeML.Date, blog_info.post_date, 0),
                            new QueryParamML(ParamTypeML.Int, blog_info.approval_status, 0),
                            new QueryParamML(ParamTypeML.Int, blog_info.type, 0),
                            new QueryParamML(ParamTypeML.Int, blog_info.read_count, 0),

                }));

                // The SetData result is returned as-is, so the caller sees the data layer's own
                // code and message.
                return DataAccess.SetData(null, ret_query_list);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: post_blog" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Passes blog_id to the UpdateBlogReadCounter query. Only null is rejected. Empty or
        /// non-GUID strings reach the data layer, and any exception there comes back as an Error
        /// result.
        /// </summary>
        public ABServiceRetObject UpdateBlogReadCounter(string blog_id)
        {
            if (blog_id == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : blog_id");
            }

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
            try
            {
            // The id is typed as a Guid parameter although it arrives as a string. Converting it
            // is left to QueryParamML and DataAccess.
            ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.UpdateBlogReadCounter, new[]{
                            new QueryParamML(ParamTypeML.Guid, blog_id, 0),

                }));

                return DataAccess.SetData(null, ret_query_list);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateBlogReadCounter" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Sets a blog's approval status. The integer is stored without any range check, so any
        /// value the caller sends reaches the UpdateBlogApprovalStatus query.
        /// </summary>
        public ABServiceRetObject UpdateBlogApprovalStatus(string blog_id, int approval_status)
        {
            if (blog_id == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : blog_id");
            }

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
            try
            {
            ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.UpdateBlogApprovalStatus, new[]{
                            new QueryParamML(ParamTypeML.Guid, blog_id, 0),
                            new QueryParamML(ParamTypeML.Int, approval_status, 0),

                }));

                return DataAccess.SetData(null, ret_query_list);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateBlogApprovalStatus" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists blogs of one type. It follows the read pattern used by the other list methods
        /// here: a data-layer error string becomes an Error result, no rows becomes Pass with "Data
        /// Not Exist", and otherwise the first table is returned as JSON.
        /// </summary>
        public ABServiceRetObject GetBlogList(int blog_type)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string err = string.Empty;
                DataSet listInfo = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetBlogList, out err, new[]{
                        new QueryParamML(ParamTypeML.Int, blog_type,0),
                           
                    });
                // A non-blank err is treated as failure even when a data set also came back.
                if ((!string.IsNullOrWhiteSpace(err)))
                {
                    return new ABServiceRetObject((APIReturnCode.Error), err);
                }

                // An empty result still returns Pass, but JsonDataTable is left unset. Callers
                // have to check for data, not only for the return code.
                if (ABConvert.IsEmptyDataSet(listInfo))
                {
                    return new ABServiceRetObject((APIReturnCode.Pass), "Data Not Exist");
                }

                // Only Tables[0] is serialised. Any further tables in the data set are ignored.
                retObj.JsonDataTable = ABConvert.DataTableToJSon(listInfo.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetBlogList" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns up to no_of_blog blogs of a type from the GetTopNBlogs query. Which blogs count
        /// as "top" is decided by that query, not here.
        /// </summary>
        public ABServiceRetObject GetTopNBlogs(int blog_type,int no_of_blog)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                // Counts of zero or less are raised to 1, so 0 or -5 asks for one blog. There is
                // no upper limit.
                if (no_of_blog <= 0)
                    no_of_blog = 1;

                string err = string.Empty;
                DataSet listInfo = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetTopNBlogs, out err, new[]{
                        new QueryParamML(ParamTypeML.Int, blog_type,0),
                        new QueryParamML(ParamTypeML.Int, no_of_blog,0),
                    });
                if ((!string.IsNullOrWhiteSpace(err)))
                {
                    return new ABServiceRetObject((APIReturnCode.Error), err);
                }

                if (ABConvert.IsEmptyDataSet(listInfo))
                {
                    return new ABServiceRetObject((APIReturnCode.Pass), "Data Not Exist");
                }

                retObj.JsonDataTable = ABConvert.DataTableToJSon(listInfo.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetTopNBlogs" + Environment.NewLine + Ex.Message.ToString());
            }
        }       
        
        /// <summary>
        /// Same flow as GetTopNBlogs, but it uses the GetLatestBlogs query. The count is clamped
        /// the same way, so a count of -2 asks for one blog.
        /// </summary>
        public ABServiceRetObject GetLatestBlogs(int blog_type, int no_of_blog)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                if (no_of_blog <= 0)
                    no_of_blog = 1;

                string err = string.Empty;
                DataSet listInfo = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetLatestBlogs, out err, new[]{
                        new QueryParamML(ParamTypeML.Int, blog_type,0),
                        new QueryParamML(ParamTypeML.Int, no_of_blog,0),
                    });
                if ((!string.IsNullOrWhiteSpace(err)))
                {
                    return new ABServiceRetObject((APIReturnCode.Error), err);
                }

                if (ABConvert.IsEmptyDataSet(listInfo))
                {
                    return new ABServiceRetObject((APIReturnCode.Pass), "Data Not Exist");
                }

                retObj.JsonDataTable = ABConvert.DataTableToJSon(listInfo.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetLatestBlogs" + Environment.NewLine + Ex.Message.ToString());
            }
        }       
        
        /// <summary>
        /// Fetches test questions for a partner. partner_id is sent as a Guid parameter with no
        /// null or format check. A bad value fails in the data layer and is returned as an Error
        /// result.
        /// </summary>
        public ABServiceRetObject GetTestQuestion(string partner_id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string err = string.Empty;
                DataSet listInfo = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetTestQuestion, out err, new[]{
                        new QueryParamML(ParamTypeML.Guid, partner_id,0),
                           
                    });
                if ((!string.IsNullOrWhiteSpace(err)))
                {
                    return new ABServiceRetObject((APIReturnCode.Error), err);
                }

                if (ABConvert.IsEmptyDataSet(listInfo))
                {
                    return new ABServiceRetObject((APIReturnCode.Pass), "Data Not Exist");
                }

                retObj.JsonDataTable = ABConvert.DataTableToJSon(listInfo.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetTestQuestion" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists webinar schedules. It takes no input. Its only parameter is the current time plus
        /// one day, typed as Date. For example, a call made on the 10th sends the 11th.
        /// </summary>
        public ABServiceRetObject GetWebnairsSchedule()
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string err = string.Empty;
                DataSet listInfo = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetWebnairsSchedule, out err, new[]{
                        new QueryParamML(ParamTypeML.Date, DateTime.Now.AddDays(1),0),
                           
                    });
                if ((!string.IsNullOrWhiteSpace(err)))
                {
                    return new ABServiceRetObject((APIReturnCode.Error), err);
                }

                if (ABConvert.IsEmptyDataSet(listInfo))
                {
                    return new ABServiceRetObject((APIReturnCode.Pass), "Data Not Exist");
                }

                retObj.JsonDataTable = ABConvert.DataTableToJSon(listInfo.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetWebnairsSchedule" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns one webinar registration by id as a JSON-serialised AbIWebnairsRegistration. A
        /// missing record returns NoRecord, where the list methods return Pass for no data.
        /// </summary>
        public ABServiceRetObject Display_WebnairsRegistration(string id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id");
            }

            AbIWebnairsRegistration rowInfo = new AbIWebnairsRegistration();
            try
            {
                string err = string.Empty;
                DataSet listInfo = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.Display_WebnairsRegistration, out err, new[]{
                        new QueryParamML(ParamTypeML.Guid, id,0),
                           
                    });
                if ((!string.IsNullOrWhiteSpace(err)))
                {
                    return new ABServiceRetObject((APIReturnCode.Error), err);
                }

                if (ABConvert.IsEmptyDataSet(listInfo))
                {
                    return new ABServiceRetObject((APIReturnCode.NoRecord), "No Record Found");
                }

                // Only the first row is read, even if the query returns several rows for the id.
                DataRow row = listInfo.Tables[0].Rows[0];

                // Six columns are copied as strings. If any of these column names is missing from
                // the query result, the row indexer throws and the catch turns it into an Error.
                rowInfo.id = ABConvert.ToString(row["id"]);
                rowInfo.schedule_id = ABConvert.ToString(row["schedule_id"]);
                rowInfo.name = ABConvert.ToString(row["name"]);
                rowInfo.business_name = ABConvert.ToString(row["business_name"]);
                rowInfo.email = ABConvert.ToString(row["email"]);
                rowInfo.phone = ABConvert.ToString(row["phone"]);

                // Here the JSON is the serialised class, not a table, so the reply is a single
                // object rather than an array of rows.
                retObj.JsonDataTable = ABConvert.ClassToJson(rowInfo); 
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_WebnairsRegistration" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Deletes a registration through one queued query. Only a null id is rejected before the
        /// call reaches the data layer.
        /// </summary>
        public ABServiceRetObject Delete_WebnairsRegistration(string id)
        {
            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id");
            }

            try
            {
            List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
            ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.Delete_WebnairsRegistration, new[]{
                            new QueryParamML(ParamTypeML.Guid, id, 0),
                }));

                return DataAccess.SetData(null, ret_query_list);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Delete_WebnairsRegistration" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists all webinar registrations. An empty ReplaceInQuery value adds nothing to the query
        /// text, so no filter is applied.
        /// </summary>
        public ABServiceRetObject GetList_WebnairsRegistration()
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string err = string.Empty;
                DataSet listInfo = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetList_WebnairsRegistration, out err, new[]{
                        new QueryParamML(ParamTypeML.ReplaceInQuery, "",0),
                           
                    });
                if ((!string.IsNullOrWhiteSpace(err)))
                {
                    return new ABServiceRetObject((APIReturnCode.Error), err);
                }

                // With no rows, this method returns Pass with an empty message, where the other
                // list methods return "Data Not Exist".
                if (ABConvert.IsEmptyDataSet(listInfo))
                {
                    return new ABServiceRetObject((APIReturnCode.Pass), "");
                }

                retObj.JsonDataTable = ABConvert.DataTableToJSon(listInfo.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetList_WebnairsRegistration" + Environment.NewLine + Ex.Message.ToString());
            }
        }        
        
        /// <summary>
        /// Saves a test attempt in a single SetData call. The call carries one SaveTestAnswer entry
        /// per answer plus one SaveTestResult entry, all linked by one generated result id. On
        /// success that id is returned in IDValue for use with GetTestResult.
        /// </summary>
        public ABServiceRetObject SaveTestAnswer(string partner_id, List<AbITestAnswer> answer_list)
        {
            if (partner_id == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : partner_id");
            }            

            if (answer_list == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : answer_list");
            }

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
            // The score stored with the result is always 60. The answers are not evaluated here.
            int resultGainPoint = 60;
            try
            {
                // One result id is shared by every answer row and by the result row. Each answer
                // row also gets its own new Guid.
                String resultId = Guid.NewGuid().ToString();
                // An empty answer_list is allowed and stores a result row with no answers. For
                // three answers, the list holds four entries: three answers followed by the
                // result.
                foreach (AbITestAnswer ans in answer_list)
                {
                    ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.SaveTestAnswer, new[]{
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString(), 0),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                            new QueryParamML(ParamTypeML.Guid, resultId, 0),
                            new QueryParamML(ParamTypeML.Guid, partner_id, 0),
                            new QueryParamML(ParamTypeML.Guid, ans.question_id, 0),
                            new QueryParamML(ParamTypeML.Int, ans.answer_option, 0),
 
                    }));
                }
                    // The result entry is added after the loop, so it always comes last in the
                    // list handed to SetData.
                    ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.SaveTestResult, new[]{
                            new QueryParamML(ParamTypeML.Guid, resultId, 0),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                            new QueryParamML(ParamTypeML.Guid, partner_id, 0),
                            new QueryParamML(ParamTypeML.Date, DateTime.Now, 0),
                            new QueryParamML(ParamTypeML.Int, resultGainPoint, 0),
                    })); 

                serv_ret = DataAccess.SetData(null, ret_query_list);

                // IDValue is set only on Pass. A failed save returns the data layer's object
                // unchanged and without the id.
                if (serv_ret.ReturnCode == APIReturnCode.Pass)
                {
                    serv_ret.IDValue = resultId;
                }
                return serv_ret;
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveTestAnswer" + Environment.NewLine + Ex.Message.ToString());
            }
        }      
        
        /// <summary>
        /// Reads a stored test result by the id that SaveTestAnswer returned. result_id is not
        /// checked for null.
        /// </summary>
        public ABServiceRetObject GetTestResult(string result_id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string err = string.Empty;
                DataSet listInfo = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetTestResult, out err, new[]{
                        new QueryParamML(ParamTypeML.Guid, result_id,0),
                           
                    });
                if ((!string.IsNullOrWhiteSpace(err)))
                {
                    return new ABServiceRetObject((APIReturnCode.Error), err);
                }

                if (ABConvert.IsEmptyDataSet(listInfo))
                {
                    return new ABServiceRetObject((APIReturnCode.Pass), "Data Not Exist");
                }

                retObj.JsonDataTable = ABConvert.DataTableToJSon(listInfo.Tables[0]);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetTestResult" + Environment.NewLine + Ex.Message.ToString());
            }
        }   
        
        /// <summary>
        /// Records a website enquiry and links it to a CRM account. It validates the description,
        /// queues the enquiry insert, then looks for an account matching the email or phone. It
        /// updates a matching lead, or queues a new account. It sends an acknowledgement SMS, then
        /// applies all queued queries in one SetData call.
        /// </summary>
        public ABServiceRetObject SaveEnquiry(AbIEnquiry Enquiry)
        {
            if (Enquiry == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : Enquiry");
            }            

            // ABConvert.ToString is applied before the checks, so a null description is treated as
            // blank and rejected rather than throwing.
            if (String.IsNullOrWhiteSpace(ABConvert.ToString(Enquiry.description))) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : Description cannot be left blank");
            }            

            // Limit is 1000 characters. A 1000-character description passes and 1001 is rejected.
            // The insert parameter below also carries 1000 for this field.
            if (ABConvert.ToString(Enquiry.description).Length > 1000) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : Description length cannot be more then 1000 char");
            }            

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
            try
            {
                ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.SaveEnquiry, new[]{
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString(), 0),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                            new QueryParamML(ParamTypeML.String, Enquiry.email, 50),
                            new QueryParamML(ParamTypeML.String, Enquiry.phone_no, 20),
                            new QueryParamML(ParamTypeML.String, Enquiry.name, 50),
                            new QueryParamML(ParamTypeML.String, Enquiry.description, 1000),
                            new QueryParamML(ParamTypeML.Bool, Enquiry.required_news_letter, 0),
                            new QueryParamML(ParamTypeML.String, Enquiry.company, 50),
                            new QueryParamML(ParamTypeML.Int, Enquiry.no_of_employee, 0),
                            new QueryParamML(ParamTypeML.Decimal, Enquiry.turnover, 0),
 
                }));

                //Create Lead if not exisits

                //Check if email or phone exists in accounts table 
                string err="";
                string sqlCommText="";
                if (!String.IsNullOrWhiteSpace(Enquiry.email))
                {
                    sqlCommText = sqlCommText + " where (ifnull(email_id,'') = '"+ EscapeSqlValue(Enquiry.email) + "'"
                        + (String.IsNullOrWhiteSpace(Enquiry.phone_no) ? "" : " OR phone_no like '%"+ EscapeSqlValue(ABConvert.RightString(Enquiry.phone_no,10)) + "'") + ")";
                }
                else
                {
                    // Without an email, the lookup uses only the phone suffix match.
                    sqlCommText = sqlCommText + " where phone_no like '%"+ EscapeSqlValue(ABConvert.RightString(Enquiry.phone_no, 10)) + "'";
                }

                // The ReplaceInQuery parameter places the built WHERE text into the
                // IsEmailorPhoneExistsInABAccounts query.
                DataSet retDataset=DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.IsEmailorPhoneExistsInABAccounts, out err,
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, sqlCommText, 0));
                if (!String.IsNullOrWhiteSpace(err))
                {
                    serv_ret = new ABServiceRetObject(APIReturnCode.Error, err);
                    return serv_ret;
                }

                // Only the first matching account row is passed on. The note text joins the
                // company and the four UTM values with "***" separators.
                if (!ABConvert.IsEmptyDataSet(retDataset))
                {
                    FABInternalCRMService.ActionOnExistingLead(retDataset.Tables[0].Rows[0],Enquiry.name,Enquiry.phone_no,Enquiry.email,
                        " Company Name : "+ Enquiry.company+Environment.NewLine+" UTM : "
                        +Enquiry.utm_campaign + "***" + Enquiry.utm_creative + "***" + Enquiry.utm_medium + "***" + Enquiry.utm_source+Environment.NewLine);
                }

                // This check is the complement of the one above, so exactly one of the two
                // branches runs for each enquiry.
                if (ABConvert.IsEmptyDataSet(retDataset))
                {
                    // A new account gets the enquiry's name, phone, email, company and UTM values.
                    // Title, address, location and manager are empty strings. The enum fields take
                    // fixed defaults, and their names are stored alongside them.
                    ABAccountsInfo acc_info = new ABAccountsInfo();
                    acc_info.dated = ABConvert.ToDateTimeString(DateTime.Now);
                    acc_info.title = "";
                    acc_info.first_name = Enquiry.name;
                    acc_info.last_name = "";
                    acc_info.address = "";
                    acc_info.city = "";
                    acc_info.state = "";
                    acc_info.country = "";
                    acc_info.phone_no = Enquiry.phone_no;
                    acc_info.email_id = Enquiry.email;
                    acc_info.enterprise_id = "";
                    acc_info.business_type = ABBusinessType.ConsumerDurableDealership;
                    acc_info.company_name = Enquiry.company;
                    acc_info.current_solution = ABAccountsCurrentSolution.Excel;
                    acc_info.current_solution_name = ABAccountsCurrentSolution.Excel.ToString();
                    acc_info.industry = ABAccountsIndustry.Other;
                    acc_info.industry_name = ABAccountsIndustry.Other.ToString();
                    acc_info.source = ABAccountsSource.Other;
                    acc_info.source_emp_id = "";
                    acc_info.source_name = ABAccountsSource.Other.ToString();
                    acc_info.status = ABAccountsStatus.OpenCustomer;
                    acc_info.accounts_manager_id = "";
                    acc_info.closure_remark = "";
                    acc_info.utm_source = Enquiry.utm_source;
                    acc_info.utm_campaign = Enquiry.utm_campaign;
                    acc_info.utm_medium = Enquiry.utm_medium;
                    acc_info.utm_creative = Enquiry.utm_creative;
                    // The pending query list is passed in with the account. A non-Pass result
                    // returns at once, so no SMS is sent and the queued enquiry insert is never
                    // applied.
                    serv_ret = FABInternalCRMService.SaveAB_Accounts("", acc_info, ret_query_list);
                    if (serv_ret.ReturnCode != APIReturnCode.Pass)
                    {
                        return serv_ret;
                    }
                }
                string msg="",smsText="";
                // The SMS is built and sent before SetData runs. It goes out even if the final
                // save fails afterwards.
                smsText=ABEmailUtility.GetSMSString(ABSMSType.EnquiryManualReceipt, out msg, Enquiry.name);
                ABEmailUtility.SendGenericSMS(null, Enquiry.phone_no, smsText, ABMessageType.Marketing, msg, true);

                // Applies every queued entry, starting with the enquiry insert added at the top of
                // the method.
                return DataAccess.SetData(null, ret_query_list);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveEnquiry" + Environment.NewLine + Ex.Message.ToString());
            }
        }   
        
        
        /// <summary>
        /// Inserts a question with a new id and timestamp. question.user must be non-null, because
        /// its id is read when the parameter array is built. A null user throws inside the try and
        /// comes back as an Error result.
        /// </summary>
        public ABServiceRetObject SaveQuestion(AbIQuestion question)
        {
            if (question == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : question");
            }

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
            try
            {
            ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.SaveQuestion, new[]{
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString(), 0),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                            new QueryParamML(ParamTypeML.String, question.subject, 50),
                            new QueryParamML(ParamTypeML.String, question.description, 0),
                            new QueryParamML(ParamTypeML.String, question.submitted_by, 50),
                            new QueryParamML(ParamTypeML.Date, question.question_date, 0),
                            new QueryParamML(ParamTypeML.Guid, question.user.id, 0),
 
                }));

                return DataAccess.SetData(null, ret_query_list);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveQuestion" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Inserts an answer linked to question_id. The question id is sent as a string parameter,
        /// not as a Guid, and its existence is not checked here.
        /// </summary>
        public ABServiceRetObject SaveAnswer(AbIAnswer answer)
        {
            if (answer == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : answer");
            }

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
            try
            {
            ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.SaveAnswer, new[]{
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString(), 0),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                            new QueryParamML(ParamTypeML.String, answer.question_id, 36),
                            new QueryParamML(ParamTypeML.String, answer.description, 0),
                            new QueryParamML(ParamTypeML.String, answer.submitted_by, 50),
                            new QueryParamML(ParamTypeML.Date, answer.answer_date, 0),
 
                }));

                return DataAccess.SetData(null, ret_query_list);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveAnswer" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Registers the calling company with the WhatsApp integration. It refuses when both the
        /// stored username and URL are set. It calls WebRegister, writes the returned id, username,
        /// expiry and channel plus the given password into con_setup_general, then clears the
        /// cached company setup.
        /// </summary>
        public ABServiceRetObject WhatsAppWeb_Register(WhatsAppIntegration.WebRegisterInfo info)
        {
            if (info == null)
            {
                // A null info gives Error here, where the other input checks in this class return
                // InvalidData.
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: info");
            }
            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                // GetExtendedData receives serv_ret. A null result returns that same object to the
                // caller, with whatever GetExtendedData put into it.
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(serv_ret);
                if (extended_data == null)
                {
                    return serv_ret;
                }

                AbICompanyGeneralSetup company_info = ServerStatic.GetCompanyGeneralSetup(extended_data);
                // Registration is refused only when neither field equals the empty string. If
                // either field is "", it goes ahead.
                if (company_info.whatsapp_user_name != "" && company_info.whatsapp_url != "")
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "WhatsApp already register");
                }

                IntegrationRetObject ret = WhatsAppIntegration.WebRegister(info);
                if (ret.ReturnCode != IntegrationReturnCode.Pass)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, ret.Message);
                }

                List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
                // The response is parsed dynamically. It must contain id, username, and non-empty
                // roles and channelIds arrays, because only their first elements are used. A
                // missing member throws and is caught below.
                dynamic obj = IntegrationConvert.JsonToDynamicObject(ret.JsonDataTable);
                // The whole UPDATE statement is passed as ReplaceInQuery text. Values from the
                // response and the password are escaped. The URL is the MessageAutoSender base
                // plus "/message/new".
                ret_query_list.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateWhatsAppRegisterInfo, new[]{
                    new QueryParamML(ParamTypeML.ReplaceInQuery, "update con_setup_general set " 
                        + " whatsapp_id = '" + EscapeSqlValue(ABConvert.ToString(obj.id)) +"'," 
                        + " whatsapp_url = '" + ServiceBaseURL.MessageAutoSender + "/message/new',"
                        + " whatsapp_user_name = '" + EscapeSqlValue(ABConvert.ToString(obj.username)) + "',"
                        + " whatsapp_password = '" + EscapeSqlValue(info.password) + "'," 
                        + " whatsapp_active_Upto = '" + EscapeSqlValue(ABConvert.ToString(obj.roles[0].activeUpto)) +"'," 
                        + " whatsapp_channel_id = '" + EscapeSqlValue(ABConvert.ToString(obj.channelIds[0]))+"'"
                        + " where company_id = '" +extended_data.company_id + "'",0), 
                }));
                // This write targets the Online database and uses the caller's extended_data. The
                // other writes in this class pass null.
                serv_ret = DataAccess.SetData(extended_data, ret_query_list);
                // Runs whether or not the update succeeded. The next GetCompanyGeneralSetup call
                // reloads the settings instead of reusing the cached copy.
                ServerStatic.ResetCompanyGeneralSetup(extended_data.company_id);
                return serv_ret;
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: WhatsAppWeb_Register" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Starts device linkage for the registered WhatsApp account, using the stored username and
        /// channel id. Both must be non-blank. An empty response is reported as an already linked
        /// device.
        /// </summary>
        public ABServiceRetObject WhatsAppWeb_MobileLinkage()
        {
            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(serv_ret);
                if (extended_data == null)
                {
                    return serv_ret;
                }

                AbICompanyGeneralSetup company_info = ServerStatic.GetCompanyGeneralSetup(extended_data);

                WhatsAppIntegration.WebMobileLinkageInfo info = new WhatsAppIntegration.WebMobileLinkageInfo();
                info.customerUsername = company_info.whatsapp_user_name;
                info.channelId = company_info.whatsapp_channel_id;

                if (string.IsNullOrWhiteSpace(info.customerUsername))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid credential: User Name is blank");
                }
                if (string.IsNullOrWhiteSpace(info.channelId))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Invalid credential: Channel ID is blank");
                }

                IntegrationRetObject ret = WhatsAppIntegration.MobileLinkage(info);
                if (ret.ReturnCode != IntegrationReturnCode.Pass)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, ret.Message);
                }

                // Null or empty JSON from MobileLinkage is the only signal for an already linked
                // device.
                if (ret.JsonDataTable == null || ret.JsonDataTable == "")
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Device Already Linked");
                }

                serv_ret = new ABServiceRetObject(APIReturnCode.Pass, "");
                // Strips every curly brace from the response text and returns the remainder in
                // IDValue. For example, "{abc}" becomes "abc".
                serv_ret.IDValue = ABConvert.ToString(ABConvert.ToString(ret.JsonDataTable).Replace("{","").Replace("}",""));
                return serv_ret;
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: WhatsAppWeb_MobileLinkage" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Checks WhatsApp status for the stored username and returns the integration's raw JSON
        /// text in IDValue. Unlike the linkage call, a blank username is passed through to
        /// CheckStatus.
        /// </summary>
        public ABServiceRetObject WhatsAppWeb_StatusChecking( )
        {
            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(serv_ret);
                if (extended_data == null)
                {
                    return serv_ret;
                }

                AbICompanyGeneralSetup company_info = ServerStatic.GetCompanyGeneralSetup(extended_data);

                WhatsAppIntegration.WebCheckStatusInfo info = new WhatsAppIntegration.WebCheckStatusInfo();
                info.customerUsername = company_info.whatsapp_user_name;

                IntegrationRetObject ret = WhatsAppIntegration.CheckStatus(info);
                if (ret.ReturnCode != IntegrationReturnCode.Pass)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, ret.Message);
                }

                serv_ret = new ABServiceRetObject(APIReturnCode.Pass, "");
                serv_ret.IDValue = ret.JsonDataTable;
                return serv_ret;
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: WhatsAppWeb_StatusChecking" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Inserts a training request with a new id and timestamp. The topic, slot, name, business,
        /// email and phone values go in as strings. The date is the only field typed as Date.
        /// </summary>
        public ABServiceRetObject SaveTrainingRegistration(AbITrainingInfo training_info)
        {
            if (training_info == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : training_info");
            }

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
            try
            {
            ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.SaveTrainingRegistration, new[]{
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString(), 0),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                            new QueryParamML(ParamTypeML.String, training_info.topic, 200),
                            new QueryParamML(ParamTypeML.Date, training_info.requested_date, 0),
                            new QueryParamML(ParamTypeML.String, training_info.requested_time_slot, 30),
                            new QueryParamML(ParamTypeML.String, training_info.requester_name, 45),
                            new QueryParamML(ParamTypeML.String, training_info.business_name, 45),
                            new QueryParamML(ParamTypeML.String, training_info.email, 45),
                            new QueryParamML(ParamTypeML.String, training_info.phone, 20),
 
                }));

                return DataAccess.SetData(null, ret_query_list);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveTrainingRegistration" + Environment.NewLine + Ex.Message.ToString());
            }
        }       
        
        /// <summary>
        /// Marks a training request as confirmed through the UpdateTrainingConfirmation query. Only
        /// a null id is rejected.
        /// </summary>
        public ABServiceRetObject UpdateTrainingConfirmation(string training_id)
        {
            if (training_id == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : training_id");
            }            

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            List<SetDataInfo> ret_query_list = new List<SetDataInfo>();
            try
            {
            ret_query_list.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.UpdateTrainingConfirmation, new[]{
                            new QueryParamML(ParamTypeML.Guid, training_id, 0),

                }));

                return DataAccess.SetData(null, ret_query_list);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateTrainingConfirmation" + Environment.NewLine + Ex.Message.ToString());
            }
        }        

        /// <summary>
        /// Returns a question and its answers as JSON, keyed by question id. The query returns one
        /// row per question/answer pair, and those rows are folded together here.
        /// </summary>
        public ABServiceRetObject GetQuestionWithAnswer(string question_id)
        {
            if (question_id == null) {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : question_id");
            }            

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string err = string.Empty;
                DataSet listInfo = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetQuestionWithAnswer, out err, new[]{
                        new QueryParamML(ParamTypeML.String, question_id,0),
                           
                    });
                if ((!string.IsNullOrWhiteSpace(err)))
                {
                    return new ABServiceRetObject((APIReturnCode.Error), err);
                }

                // No rows returns the initial Error "Error" object, unlike the blog reads, which
                // return Pass.
                if (ABConvert.IsEmptyDataSet(listInfo))
                {
                    return retObj;
                }

                // Groups rows by question id. For rows (Q1, A1), (Q1, A2) and (Q2, no answer), the
                // result has Q1 with two answers and Q2 with an empty answer list.
                Dictionary<string, AbIQuestionWithAnswer> qDic = new Dictionary<string, AbIQuestionWithAnswer>();
                foreach (DataRow row in listInfo.Tables[0].Rows)
                {
                    string que_id = ABConvert.ToString(row["question_id"]);
                    if (!qDic.ContainsKey(que_id))
                    {
                        qDic.Add(que_id,new AbIQuestionWithAnswer());
                        qDic[que_id].answer = new List<AbIAnswer>();
                    }
                    // The question fields are rebuilt from every row for the same id. The values
                    // from the last row win, and the answer list built so far is kept.
                    qDic[que_id].question_id = ABConvert.ToString(row["question_id"]);
                    qDic[que_id].question = new AbIQuestion();
                    qDic[que_id].question.description = ABConvert.ToString(row["question"]);
                    qDic[que_id].question.question_date = ABConvert.ToDateTimeString(row["question_date"]);
                    qDic[que_id].question.subject = ABConvert.ToString(row["subject"]);
                    qDic[que_id].question.submitted_by = ABConvert.ToString(row["question_submitted_by"]);
                    qDic[que_id].question.user.SetValue(ABConvert.ToString(row["user_id"]), ABConvert.ToString(row["user_name"]));                    

                    // A row whose answer_id converts to Guid.Empty adds no answer. This is how a
                    // question without answers still gets an entry.
                    if (ABConvert.ToGuid(row["answer_id"]) != Guid.Empty)
                    {
                        AbIAnswer ans = new AbIAnswer();
                        ans.answer_date = ABConvert.ToDateTimeString(row["answer_date"]);
                        ans.description = ABConvert.ToString(row["answer"]);
                        ans.question_id = ABConvert.ToString(row["question_id"]);
                        ans.submitted_by = ABConvert.ToString(row["answer_submitted_by"]);
                        qDic[que_id].answer.Add(ans);
                    } 
                }

                // The dictionary is serialised as a whole, so the JSON is an object keyed by
                // question id, not an array.
                retObj.JsonDataTable = ABConvert.ClassToJson(qDic);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetQuestionWithAnswer" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the balance from FABGenericService as a decimal string in JsonDataTable. The
        /// result is always Pass and company_id is not validated.
        /// </summary>
        public ABServiceRetObject GetSMSBalance(string company_id)
        {
            int smsBalance = FABGenericService.GetSMSBalance(company_id);
            return new ABServiceRetObject(APIReturnCode.Pass, "") { JsonDataTable = smsBalance.ToString() };
        }
        /// <summary>
        /// Forwards to FABGenericService and returns its result unchanged.
        /// </summary>
        public ABServiceRetObject UpdataSMSBalance(string company_id, int message_count)
        {
            return FABGenericService.UpdataSMSBalance(company_id, message_count);
        }
        /// <summary>
        /// Forwards plan purchase to FABGenericService with no checks here.
        /// </summary>
        public ABServiceRetObject WhatsAppWeb_PurchasePlan(string company_id, string plan_id)
        {
            return FABGenericService.WhatsAppWeb_PurchasePlan(company_id, plan_id);
        }

        /// <summary>
        /// The following CRM, chatbot and telephony operations only delegate to the FAB service
        /// classes, passing the arguments and results through unchanged.
        /// </summary>
        public ABServiceRetObject GetCRMReport(ABCRMFilter filter)
        {
            return FABInternalCRMService.GetCRMReport(filter);
        }
        public ABServiceRetObject CRMTrn_SaveTrainingFeedback(CRMTrn_TrainingFeedbackInfo info)
        {
            return FABInternalCRMService.CRMTrn_SaveTrainingFeedback(info);
        }
        public ABServiceRetObject CRMTrn_GetTopicForTrainingFeedback(string enterprise_id)
        {
            return FABInternalCRMService.CRMTrn_GetTopicForTrainingFeedback(enterprise_id);
        }
        public ABServiceRetObject ChatbotInfoUpdate(ABChatbotInputNew info_new)
        {
            return FABInternalCRMService.ChatbotInfoUpdate(info_new);
        }
        /// <summary>
        /// Forwards the click-to-call request to FABEnterpriseService, including the callback URL,
        /// without validating the phone numbers.
        /// </summary>
        public ABServiceRetObject IVR_ClickToCall(string user_id, string from_phone_no, string to_phone_no, string callback_url)
        {
            return FABEnterpriseService.IVR_ClickToCall(user_id, from_phone_no, to_phone_no, callback_url);
        }
        public ABServiceRetObject VerifyUserAgentID(string user_id)
        {
            return FABEnterpriseService.VerifyUserAgentID(user_id);
        }



        #endregion

        /// <summary>
        /// Prepares text for a single-quoted SQL literal. Backslashes are doubled, then single
        /// quotes are doubled. For example, a\'b becomes a\\''b. Null or empty input is returned
        /// as-is.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            // Doubling backslashes stops a trailing backslash from turning the closing quote into
            // a literal character in dialects that treat backslash as an escape.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

    }
}
