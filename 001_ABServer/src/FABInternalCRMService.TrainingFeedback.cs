/*
 * Server-side CRM helpers that forward a lead with campaign tracking fields to an external lead
 * endpoint, build SQL condition fragments that limit CRM dashboard data by the caller's user type,
 * save and read training feedback, and add per-day support-performance counts to a report table.
 * The criteria builder returns a string that callers append to their own queries, with table and
 * column names passed in by the caller. Saving feedback first validates the input and refuses a
 * phone number already on file. It then queues one feedback row and one row per topic, all sharing
 * a generated id, and runs them in a single SetData call. The performance helper runs three
 * grouped queries over ticket actions in a date range and folds their counts into new columns of
 * the caller's data set, matching rows on user and formatted day.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static partial class FABInternalCRMService
    {
        /// <summary>
        /// Sends the name, contact details and four campaign fields as one JSON object to the lead
        /// service. Nothing is returned and failures are only logged, so a caller cannot tell
        /// whether the lead arrived.
        /// </summary>
        private static void PostUTM(string name, string email, string phone, string utm_source, string utm_medium, string utm_campaign, string utm_creative) {
            // A lead without a source is not forwarded at all; medium, campaign and creative may
            // be empty.
            if (string.IsNullOrWhiteSpace(utm_source)) {
                return;
            }
            string _url = ServiceBaseURL.LeadService + "/api/lead/create/outside";
            HttpWebResponse response = null;
            Stream postStream = null;
            try {
                // These ServicePointManager settings are process-wide, so they also apply to later
                // requests made anywhere in the same process.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // Property names set on the dynamic JObject become the JSON keys the endpoint
                // receives, so utm_source goes out as "source".
                dynamic jsonObj = new JObject();
                jsonObj.name = name;
                jsonObj.email = email;
                jsonObj.phone = phone;
                jsonObj.source = utm_source;
                jsonObj.medium = utm_medium;
                jsonObj.campaign = utm_campaign;
                jsonObj.creative = utm_creative;
                string postData = jsonObj.ToString();
                var encoding = new UTF8Encoding();
                var postByte = encoding.GetBytes(postData);

                var req = WebRequest.Create(_url);
                // Timeout is in milliseconds: 12,000,000 ms is 12,000 seconds, or 200 minutes.
                req.Timeout = 12000000;
                req.ContentType = "application/json; charset=UTF-8";
                req.Method = "POST";
                // The body must be fully written and the request stream closed before GetResponse
                // is called.
                postStream = req.GetRequestStream();
                postStream.Write(postByte, 0, postByte.Length);
                postStream.Close();
                response = (HttpWebResponse)req.GetResponse();
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Lead Transfer Response " + response.ToString());
            }
            catch (Exception ex) {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Lead Transfer Exception Response " + ex.Message.ToString());
            }
            finally {
                if (postStream != null) {
                    postStream.Close();
                }

                if (response != null) {
                    response.Close();
                }
            }
        }
		/// <summary>
		/// Builds a SQL condition in which each piece starts with " and ", for the caller to append
		/// to an existing WHERE clause. Table and column names are inserted exactly as given, and
		/// an empty crm_user_table_name skips every user_type test.
		/// </summary>
		internal static string GetCRMCriteria(ABGeneral.AbDashboardFilter filter, string crm_user_table_name, string accounts_manager_id_field, string partner_id_field) {
            string AbqueryCondition = "";

            // CRM, BA and Presales users see only rows whose user record has the Enterprise type.
            // GetHashCode on an enum gives its underlying integer, which is what the column is
            // compared with.
            if (filter.user_type == ABCRMUserType.CRM || filter.user_type == ABCRMUserType.BA || filter.user_type == ABCRMUserType.Presales) {
                if (crm_user_table_name != "")
                    AbqueryCondition += " and " + crm_user_table_name + ".user_type = " + ABCRMUserType.Enterprise.GetHashCode();
            }
            else if (filter.user_type == ABCRMUserType.CRMAdmin) {
                // CRM admins get no restriction, so the fragment stays empty for them.
                AbqueryCondition = AbqueryCondition ?? "";
            }
            else if (filter.user_type == ABCRMUserType.CRMManager) {
                // ManagerIDs is treated here as one id and escaped once, not as a list.
                string manager_id = MySqlHelper.EscapeString(filter.ManagerIDs ?? "");
                // A manager sees the accounts of every manager linked to them as coordinator in
                // crm_cordinator_manager, plus accounts they manage directly. The two tests sit in
                // one parenthesised OR so they do not mix with the surrounding ANDs.
                AbqueryCondition += " and ( " + accounts_manager_id_field + " in (select manager_id from support.crm_cordinator_manager where cordinator_id = '" + manager_id + "') ";
                AbqueryCondition += "       OR " + accounts_manager_id_field + " = '" + manager_id + "')";
            }
            else if (filter.user_type == ABCRMUserType.Developer) {
                if (crm_user_table_name != "") {
                    // Developers get the opposite of the enterprise filter. Rows with a null
                    // user_type are kept explicitly, because "<>" alone never matches NULL.
                    AbqueryCondition += " and (" + crm_user_table_name + ".user_type <> " + ABCRMUserType.Enterprise.GetHashCode() + " or " + crm_user_table_name + ".user_type is null ) ";
                }
            }
            else if (filter.user_type == ABCRMUserType.Enterprise) {
                // With no ids, "1=2" is added, which makes the whole query return no rows rather
                // than all rows.
                if (string.IsNullOrWhiteSpace(filter.ManagerIDs)) {
                    AbqueryCondition += " and 1=2 ";
                }
                else {
                    // Expands the given ids through GetRecursiveIDs; the next line handles the
                    // result as a comma-separated list.
                    string ae_id_list = FABReportService.GetRecursiveIDs(null, ABGeneral.AbMasterListType.AccountManager, filter.ManagerIDs);
                    // Quotes are stripped, the list is escaped, and then each comma becomes a
                    // quoted separator: "a,b" turns into "'a','b'", ready to go inside IN (...).
                    ae_id_list = "'" + EscapeSqlValue(ae_id_list.Replace("'", "")).Replace(",", "','") + "'";
                    AbqueryCondition += " and " + accounts_manager_id_field + " in (" + ae_id_list + ") ";
                }
            }
            else if (filter.user_type == ABCRMUserType.Partner) {
                // Partners get the enterprise user-type limit here and, further down, a second
                // limit through partner_onboarding.
                if (crm_user_table_name != "")
                    AbqueryCondition += " and " + crm_user_table_name + ".user_type = " + ABCRMUserType.Enterprise.GetHashCode();

                if (string.IsNullOrWhiteSpace(filter.ManagerIDs)) {
                    AbqueryCondition += " and 1=2 ";
                }
                else {
                    string ae_id_list = FABReportService.GetRecursiveIDs(null, ABGeneral.AbMasterListType.AccountManager, filter.ManagerIDs);
                    ae_id_list = "'" + EscapeSqlValue(ae_id_list.Replace("'", "")).Replace(",", "','") + "'";
                    // Unlike the Enterprise branch, the ids are matched against field_manager_id
                    // of onboarding records, and partner_id_field must be one of those records'
                    // ids.
                    AbqueryCondition += " and " + partner_id_field + " in (select id from support.partner_onboarding where field_manager_id in (" + ae_id_list + "))";
                }
            }
            else if (!string.IsNullOrWhiteSpace(filter.ManagerIDs)) {
                string ae_id_list = FABReportService.GetRecursiveIDs(null, ABGeneral.AbMasterListType.AccountManager, filter.ManagerIDs);
                ae_id_list = "'" + EscapeSqlValue(ae_id_list.Replace("'", "")).Replace(",", "','") + "'";
                AbqueryCondition += " and " + accounts_manager_id_field + " in (" + ae_id_list + ") ";
            }

            // The partner/digital switch applies on top of the user-type branch, so a test can
            // repeat. For example, Partner with Partner_only adds the same enterprise test twice,
            // which does not change the result.
            if (crm_user_table_name != "")
            {
                // Partner_only keeps enterprise-type users and Digital_only keeps the rest.
                // Because Digital_only uses "<>", rows with a null user_type drop out here. Any
                // other value adds nothing.
                if (filter.partner_digital == ABCRMPartnerDigital.Partner_only)
                    AbqueryCondition += " and " + crm_user_table_name + ".user_type = " + ABCRMUserType.Enterprise.GetHashCode();
                else if (filter.partner_digital == ABCRMPartnerDigital.Digital_only)
                    AbqueryCondition += " and " + crm_user_table_name + ".user_type <> " + ABCRMUserType.Enterprise.GetHashCode();
            }

            return AbqueryCondition;
        }
        /// <summary>
        /// Checks the request and refuses a second feedback for the same phone number. It then
        /// writes the feedback and its topics together through one SetData call and returns that
        /// call's result.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject CRMTrn_SaveTrainingFeedback(ABGeneral.CRMTrn_TrainingFeedbackInfo info)
        {
            string result = "";
            if (info == null)
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Invalid Data: info");

            if (string.IsNullOrWhiteSpace(info.phone_no))
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Invalid Data: Phone No cannot be left blank");

            // Looks up crmtrn_feedback by the escaped phone number. When IsNotValidDataSet does
            // not reject the result, the save is refused as a duplicate.
            if (!AbValidateData.IsNotValidDataSet(FABDataService.GetMisc(null,"select id from crmtrn_feedback where phone_no = '" + MySqlHelper.EscapeString(info.phone_no) + "'",ABGeneral.DatabaseType.Support,out result)))
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Feedback already regsiter for phone number");

            // Queries are only collected here and nothing is written until SetData. An exception
            // while building the list, such as from a null enterprise, trainer or topic_list,
            // therefore saves neither the feedback nor any topic.
            System.Collections.Generic.List<SetDataInfo> lstSetQueries = new List<SetDataInfo>();

            try
            {
                // The same id is the key of the feedback row and the parent reference in every
                // topic row, which ties them together.
                string feedback_id = Guid.NewGuid().ToString();
                // Parameter order must match what the CRMTrn_SaveTrainingFeedback query expects.
                // Contact, phone and remark carry length limits of 50, 20 and 500, and the three
                // rating enums are stored as their integer values.
                lstSetQueries.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.CRMTrn_SaveTrainingFeedback, new ABGeneral.QueryParamML[] { new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Guid, feedback_id),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.TimeStamp, DateTime.Now),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Guid, info.enterprise.id),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Guid, info.trainer.id),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.String, info.contact_person, 50),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.String, info.phone_no, 20),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.String, info.remark_suggestion, 500),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Int,info.overall_satisfaction_level.GetHashCode()),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Int,info.trainer_behaviour.GetHashCode()),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Int,info.trainer_knowledge.GetHashCode())}));


                // Adds one topic row per list entry, each with its own new id; an empty list
                // stores only the feedback row.
                foreach(ABGeneral.CRMTrn_TrainingFeedbackTopic itm in info.topic_list)
                    lstSetQueries.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.CRMTrn_SaveTrainingFeedbackTopic, new ABGeneral.QueryParamML[] { new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Guid, Guid.NewGuid()),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.TimeStamp, DateTime.Now),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Guid, info.enterprise.id),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Guid, feedback_id),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Guid, itm.topic.id),
                                                                                                                                                            new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Int,itm.covered.GetHashCode())}));


                // The result object from SetData is passed straight back, whether it reports
                // success or failure.
                return DataAccess.SetData(null, lstSetQueries);
            }
            catch (Exception ex)
            {
                // Errors are logged and returned with an Error code, the method name and the
                // exception message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "API: CRMTrn_SaveTrainingFeedback" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the training topics for one enterprise and returns the first result table as JSON.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject CRMTrn_GetTopicForTrainingFeedback(string enterprise_id)
        {
            // Starts as an Error result; only the success path replaces it through ReturnOK.
            ABGeneral.ABServiceRetObject ret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Error");

            try
            {
                string errorMsg = string.Empty;
                DataSet dsTable = DataAccess.GetData(null, ABGeneral.DatabaseType.Support, DataAccess.GetQuerySubType.CRMTrn_GetTopicForTrainingFeedback, out errorMsg, new ABGeneral.QueryParamML[] { new ABGeneral.QueryParamML(ABGeneral.ParamTypeML.Guid, enterprise_id) });
                // A non-empty error message from GetData is returned as is, before any table is
                // read.
                if (!string.IsNullOrWhiteSpace(errorMsg))
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, errorMsg);

                // Only Tables[0] is converted to JSON; any further tables in the set are not
                // returned.
                ret.JsonDataTable = ABGeneral.ABConvert.DataTableToJSon(dsTable.Tables[0]);
                return ABGeneral.AbGeneralFunction.ReturnOK(ret);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "API: CRMTrn_GetTopicForTrainingFeedback" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #region Helper
        /// <summary>
        /// Turns a filter value into text and escapes it for use inside single quotes in SQL.
        /// </summary>
        private static string EscapeFilterValue(object value)
        {
            return MySqlHelper.EscapeString(Convert.ToString(value) ?? "");
        }

        /// <summary>
        /// Adds support-activity columns to the first table of ds and fills them for rows of type
        /// "Support". The figures come from three grouped queries over support_ticket_action
        /// between the filter's from and to dates.
        /// </summary>
        private static void ModifyDataset_TrainingSupportPerformance(DataSet ds, ABGeneral.ABCRMFilter filter)
        {
            // A data set that IsNotValidDataSet rejects is left unchanged.
            if (AbValidateData.IsNotValidDataSet(ds))
                return;

            string errorMsg = "";
            // Both dates go into the queries as quoted literals compared with >= and <=, so both
            // ends of the range are included as text comparison allows.
            string from_date = EscapeFilterValue(filter.from_date);
            string to_date = EscapeFilterValue(filter.to_date);
            // Columns are added before the lookups so every row has them. Rows that are skipped or
            // find no match keep these cells empty.
            ds.Tables[0].Columns.Add("dist_ent_count", typeof(int));
            ds.Tables[0].Columns.Add("rating", typeof(int));
            ds.Tables[0].Columns.Add("below3", typeof(int));
            ds.Tables[0].Columns.Add("above3", typeof(int));

            ds.Tables[0].Columns.Add("open", typeof(int));
            ds.Tables[0].Columns.Add("resolved", typeof(int));
            ds.Tables[0].Columns.Add("hold", typeof(int));
            ds.Tables[0].Columns.Add("roadmap", typeof(int));
            ds.Tables[0].Columns.Add("Denied", typeof(int));
            ds.Tables[0].Columns.Add("bug", typeof(int));
            ds.Tables[0].Columns.Add("requirement", typeof(int));
            ds.Tables[0].Columns.Add("forceclose", typeof(int));
            ds.Tables[0].Columns.Add("lead", typeof(int));
            ds.Tables[0].Columns.Add("followup", typeof(int));
            ds.Tables[0].Columns.Add("Partial", typeof(int));
            ds.Tables[0].Columns.Add("delivery", typeof(int));

            // Returns one row per enterprise, user and day, with days formatted as dd/mm/yyyy. The
            // number of rows per user and day is later used as the distinct enterprise count.
            DataSet dsDistEntCount = FABDataService.GetMisc(null, " select DATE_FORMAT(det.updated_at,'%d/%m/%Y') as dated , det.user_id, support_ticket.enterprise_id, count(*) as cnt " +
                                                                  " from support_ticket_action det " +
                                                                  " left outer join support_ticket on support_ticket.id = det.ticket_id " +
                                                                  " where det.updated_at >= '" + from_date + "' and det.updated_at <= '" + to_date + "' " +
                                                                  " group by support_ticket.enterprise_id, DATE_FORMAT(det.updated_at,'%d/%m/%Y'), det.user_id ", ABGeneral.DatabaseType.Support, out errorMsg);

            // Counts actions per user, day and status; the loop below spreads these counts over
            // the status columns.
            DataSet dsStatusCount = FABDataService.GetMisc(null, " select DATE_FORMAT(det.updated_at,'%d/%m/%Y') as dated, det.user_id, det.status, count(*) as cnt "+
                                                                  " from support_ticket_action det " +
                                                                  " where det.updated_at >= '" + from_date + "' and det.updated_at <= '" + to_date + "' " +
                                                                  " group by DATE_FORMAT(det.updated_at,'%d/%m/%Y'), det.user_id, det.status ", ABGeneral.DatabaseType.Support, out errorMsg);

            // Only actions with status 1 are counted here. trating sums ratings, below3 counts
            // ratings from 1 to 3, and above3 counts ratings over 3, so unrated tickets (null or
            // 0) fall in neither. For example, ratings 0, 2, 3 and 5 give trating 10, below3 2 and
            // above3 1.
            DataSet dsRatingCount = FABDataService.GetMisc(null, " SELECT DATE_FORMAT(ta.updated_at,'%d/%m/%Y') as dated , ta.user_id, sum(ifnull(t.rating,0)) as trating " +
                                                                 ", sum(case when (ifnull(t.rating,0)<>0 and ifnull(t.rating,0)<=3) then 1 else 0 end) as below3 " +
                                                                 ", sum(case when ifnull(t.rating,0)>3 then 1 else 0 end) as above3 " +
                                                                 " FROM support.support_ticket_action ta left outer join support.support_ticket t on t.id = ta.ticket_id " +
                                                                 " where ta.status = 1 and ta.updated_at >= '" + from_date + "' and ta.updated_at <= '" + to_date + "' group by DATE_FORMAT(ta.updated_at,'%d/%m/%Y'), ta.user_id ", ABGeneral.DatabaseType.Support, out errorMsg);

            // All per-row work depends on the first query returning a valid data set. If it does
            // not, no row is filled, even when the other two queries returned data.
            if (!AbValidateData.IsNotValidDataSet(dsDistEntCount))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Rows must have type, user_id and dated columns. dated must be the same
                    // dd/mm/yyyy text the queries produce, or Select finds nothing.
                    if (ABConvert.ToString(dr["type"]) != "Support")
                        continue;
                    // The user id and day are placed between single quotes in a DataTable.Select
                    // filter string.
                    DataRow[] drs = dsDistEntCount.Tables[0].Select("user_id = '" + ABConvert.ToString(dr["user_id"]) + "' and dated = '" + dr["dated"] + "'") ;
                    int cnt = 0;
                    // This counts the groups for the user and day. The query groups per
                    // enterprise, so with one enterprise holding 3 actions and another holding 2,
                    // the count is 2 distinct enterprises.
                    if (drs != null && drs.Length != 0) {
                        foreach (DataRow row in drs) {
                            cnt += 1;
                        }
                    }
                    dr["dist_ent_count"] = cnt;

                    // Every matching rating row adds its sums to the cell. With grouping by day
                    // and user there is normally only one such row.
                    if (dsRatingCount != null) {
                        drs = dsRatingCount.Tables[0].Select("user_id = '" + ABConvert.ToString(dr["user_id"]) + "' and dated = '" + dr["dated"] + "'");
                        if (drs != null && drs.Length != 0) {
                            foreach (DataRow row in drs) {
                                dr["rating"] = ABConvert.ToInt32(dr["rating"]) + ABConvert.ToInt32(row["trating"]);
                                dr["below3"] = ABConvert.ToInt32(dr["below3"]) + ABConvert.ToInt32(row["below3"]);
                                dr["above3"] = ABConvert.ToInt32(dr["above3"]) + ABConvert.ToInt32(row["above3"]);
                            }
                        }
                    }

                    if (dsStatusCount != null) {
                        drs = dsStatusCount.Tables[0].Select("user_id = '" + ABConvert.ToString(dr["user_id"]) + "' and dated = '" + dr["dated"] + "'");
                        if (drs != null && drs.Length != 0) {
                            // Each status row adds its count to one column: 0 open, 1 resolved, 2
                            // hold, 3 roadmap, 4 Denied, 5 bug, 6 requirement, 8 forceclose, 9
                            // followup, 10 Partial, 11 lead, 12 delivery. Any other status, such
                            // as 7, is not counted anywhere.
                            foreach (DataRow row in drs) {
                                if (ABConvert.ToInt32(row["status"]) == 0) {
                                    dr["open"] =  ABConvert.ToInt32(dr["open"]) + ABConvert.ToInt32(row["cnt"]);
                                }
                                else if (ABConvert.ToInt32(row["status"]) == 1) {
                                    dr["resolved"] = ABConvert.ToInt32(dr["resolved"]) + ABConvert.ToInt32(row["cnt"]);
                                }
                                else if (ABConvert.ToInt32(row["status"]) == 2) {
                                    dr["hold"] = ABConvert.ToInt32(dr["hold"]) + ABConvert.ToInt32(row["cnt"]);
                                }else
                                    if (ABConvert.ToInt32(row["status"]) == 3) {
                                    dr["roadmap"] = ABConvert.ToInt32(dr["roadmap"]) + ABConvert.ToInt32(row["cnt"]);
                                }
                                else if (ABConvert.ToInt32(row["status"]) == 4) {
                                    dr["Denied"] = ABConvert.ToInt32(dr["Denied"]) + ABConvert.ToInt32(row["cnt"]);
                                }
                                else if (ABConvert.ToInt32(row["status"]) == 5) {
                                    dr["bug"] = ABConvert.ToInt32(dr["bug"]) + ABConvert.ToInt32(row["cnt"]);
                                }else
                                    if (ABConvert.ToInt32(row["status"]) == 6) {
                                    dr["requirement"] = ABConvert.ToInt32(dr["requirement"]) + ABConvert.ToInt32(row["cnt"]);
                                }
                                else if (ABConvert.ToInt32(row["status"]) == 8) {
                                    dr["forceclose"] = ABConvert.ToInt32(dr["forceclose"]) + ABConvert.ToInt32(row["cnt"]);
                                }
                                else if (ABConvert.ToInt32(row["status"]) == 11) {
                                    dr["lead"] = ABConvert.ToInt32(dr["lead"]) + ABConvert.ToInt32(row["cnt"]);
                                }
                                else if (ABConvert.ToInt32(row["status"]) == 9) {
                                    dr["followup"] = ABConvert.ToInt32(dr["followup"]) + ABConvert.ToInt32(row["cnt"]);
                                }
                                else if (ABConvert.ToInt32(row["status"]) == 10) {
                                    dr["Partial"] = ABConvert.ToInt32(dr["Partial"]) + ABConvert.ToInt32(row["cnt"]);
                                }
                                else if (ABConvert.ToInt32(row["status"]) == 12) {
                                    dr["delivery"] = ABConvert.ToInt32(dr["delivery"]) + ABConvert.ToInt32(row["cnt"]);
                                }
                            }
                        }
                    }

                }
            }
        }
        #endregion
    }
}
