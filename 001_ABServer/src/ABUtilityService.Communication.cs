/*
 * Runs uploaded SQL scripts, serves stored documents and video links, builds recipient lists for
 * automated mails and SMS, resends logged mails, records customer remarks and triggers voucher
 * email or SMS. Several methods follow one pattern: they start from an Error_Unknown result and
 * resolve the caller's APIExtendedData from it, returning early when none is found. They then
 * query through DataAccess or FABDataService and wrap the rows as JSON. The queries built here
 * read from the Static database, and writes are built as SetDataInfo lists and passed to
 * DataAccess.SetData. Every catch block logs through ABLogger and returns Error_Unknown carrying
 * the exception message.
 */
using ABGeneral;
using Integration;
using Newtonsoft.Json;
using SendGrid.Helpers.Mail;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;

namespace ABServer
{
    public partial class ABUtilityService : IABUtilityService
    {
        /// <summary>
        /// Runs a Base64-encoded script, one statement per line. The decoded bytes are written to a
        /// uniquely named .sql file in the temp upload folder, then read back with
        /// File.ReadAllLines, so each physical line is sent as a separate ExecuteMisc statement.
        /// The file is deleted once all lines have run. A failing statement does not stop the run:
        /// its message is added to error_list and the loop goes on. The method returns OK with the
        /// JSON list of messages, so callers must read JsonDataTable to learn whether any line
        /// failed; an empty list means every statement succeeded.
        /// </summary>
        public ABServiceRetObject RunScriptOnServer(string file_data, bool for_enterprise)
        {
            var ret_obj = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");
            try
            {
                // When no caller context is found, the method stops and returns ret_obj as
                // GetExtendedData left it.
                APIExtendedData ext = APIExtendedData.GetExtendedData(ret_obj);
                if (ext == null)
                {
                    return ret_obj;
                }

                // Invalid Base64 makes Convert.FromBase64String throw a FormatException, which the
                // catch below turns into an Error_Unknown result.
                byte[] aByte = Convert.FromBase64String(file_data);
                if (aByte == null)
                {
                    return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Unable to convert in byte array");
                }

                // A new Guid per call gives each upload its own file name, so two runs at the same
                // time do not write to the same script file.
                string file_name = FABUtilityService.GetServiceSubDirectoryPath((int)AbFilePath.temp_upload) + "\\" + Guid.NewGuid() + ".sql";
                FABUtilityService.SaveFile(file_name, aByte);

                // Confirms that SaveFile produced the file before it is read; a missing file
                // returns an error that includes the path.
                if (!File.Exists(file_name))
                {
                    return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Unable to create file on path " + file_name);
                }

                string[] x = File.ReadAllLines(file_name);
                List<string> error_list = new List<string>();

                // Enterprise scripts run against the Static database with a null context; other
                // scripts run against the Online database of the caller's context.
                if (for_enterprise)
                {
                    // Each line is sent verbatim, with no marker handling. ret_obj is overwritten
                    // per statement, and only failure messages are kept.
                    foreach (string q in x)
                    {
                        var set_data = new List<SetDataInfo>();
                        set_data.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML(ParamTypeML.ReplaceInQuery, q)));
                        ret_obj = DataAccess.SetData(null, set_data);
                        if (ret_obj.ReturnCode != (int)APIReturnCode.OK)
                        {
                            error_list.Add(ret_obj.Message);
                        }
                    }

                    File.Delete(file_name);
                    // The overall result is OK regardless of statement failures; failures travel
                    // in JsonDataTable as a JSON array of messages.
                    ret_obj = new ABServiceRetObject((int)APIReturnCode.OK, "");
                    ret_obj.JsonDataTable = ABConvert.ClassToJson(error_list);
                    return ret_obj;
                }
                else
                {
                    var set_data = new List<SetDataInfo>();
                    // Foreign key checks are switched off before the statements run, so rows can
                    // be inserted or deleted in any order; without this, a line inserting a child
                    // row before its parent would fail. They are switched back on after the loop.
                    set_data.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML(ParamTypeML.ReplaceInQuery, "SET foreign_key_checks = 0;")));
                    ret_obj = DataAccess.SetData(ext, set_data);

                    if (ret_obj.ReturnCode != (int)APIReturnCode.OK)
                    {
                        error_list.Add(ret_obj.Message);
                    }

                    foreach (string q in x)
                    {
                        // The file is split on line breaks, so a statement that needs real
                        // newlines carries them as the AB_NEW_LINE marker, and they are restored
                        // here before execution.
                        string q_new = q.Replace("AB_NEW_LINE", "\n");

                        // Binary values travel as Base64 text wrapped between two AB_BYTE_DATA
                        // markers. Splitting on the marker puts the text between the first and
                        // second marker at index 1. That text is decoded to bytes, the whole
                        // marker-wrapped token is replaced by the @1 placeholder, and the bytes
                        // are bound as a Binary parameter. Example: values (AB_BYTE_DATA + b64 +
                        // AB_BYTE_DATA), where b64 is Base64 text, becomes values (@1) with the
                        // decoded bytes as @1. Only the first wrapped value in a line is bound
                        // this way.
                        if (q_new.Contains("AB_BYTE_DATA"))
                        {
                            string aByteStr = q_new.Split(new string[] { "AB_BYTE_DATA" }, StringSplitOptions.None)[1];
                            byte[] aByte1 = ABConvert.Base64StringToByteArray(aByteStr);

                            q_new = q_new.Replace("AB_BYTE_DATA" + aByteStr + "AB_BYTE_DATA", "@1");

                            set_data = new List<SetDataInfo>();
                            set_data.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML(ParamTypeML.ReplaceInQuery, q_new),
                                               new QueryParamML(ParamTypeML.Binary, aByte1)));
                            ret_obj = DataAccess.SetData(ext, set_data);
                            if (ret_obj.ReturnCode != (int)APIReturnCode.OK)
                            {
                                error_list.Add(ret_obj.Message);
                            }
                        }
                        else
                        {
                            set_data = new List<SetDataInfo>();
                            set_data.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML(ParamTypeML.ReplaceInQuery, q_new)));
                            ret_obj = DataAccess.SetData(ext, set_data);

                            if (ret_obj.ReturnCode != (int)APIReturnCode.OK)
                            {
                                error_list.Add(ret_obj.Message);
                            }
                        }
                    }

                    // The script file is deleted before foreign key checks are restored; a failure
                    // of either SET statement is collected like a statement failure.
                    File.Delete(file_name);
                    set_data = new List<SetDataInfo>();
                    set_data.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML(ParamTypeML.ReplaceInQuery, "SET foreign_key_checks = 1;")));
                    ret_obj = DataAccess.SetData(ext, set_data);

                    if (ret_obj.ReturnCode != (int)APIReturnCode.OK)
                    {
                        error_list.Add(ret_obj.Message);
                    }

                    // Replaces the result of the last SET call; as in the enterprise branch, OK is
                    // returned and failures are reported only through the JSON error list.
                    ret_obj = new ABServiceRetObject((int)APIReturnCode.OK, "");
                    ret_obj.JsonDataTable = ABConvert.ClassToJson(error_list);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including Base64 or file errors, is logged and returned as
                // Error_Unknown prefixed with the method name.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                ret_obj = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "API: RunScriptOnServer" + Environment.NewLine + ex.Message.ToString());
            }
            return ret_obj;
        }

        /// <summary>
        /// Adds SMS credit for a company. A blank company_id or a count of zero or below is
        /// rejected before any database work. The company's context comes from
        /// FABUtilityService.GetAPIData, and the empty set_data list is passed to
        /// FABUtilityService.CreditSMS. Whatever the list holds afterwards is executed by a single
        /// DataAccess.SetData call, whose result is returned. There is no try/catch here, so
        /// exceptions propagate out of the method.
        /// </summary>
        public ABServiceRetObject CreditSMS(string company_id, int count)
        {
            if (String.IsNullOrWhiteSpace(company_id))
            {
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Invalid Input company_id");
            }

            if (count <= 0)
            {
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Invalid Input count");
            }

            var set_data = new List<SetDataInfo>();
            var ext = FABUtilityService.GetAPIData(company_id);

            FABUtilityService.CreditSMS(ext, count, set_data);
            return DataAccess.SetData(ext, set_data);
        }

        /// <summary>
        /// Returns a stored document and its metadata for a URL id. The id must be non-null and
        /// convert through ABConvert.ToGuid to a non-empty Guid. It is looked up in the Static
        /// database, only the first row is used, and the file named in that row is read from the
        /// temp_url_access_file folder. The bytes go in DocumentFile and the metadata (enterprise,
        /// company, file name, vid, vno) in JsonDataTable. A missing row gives VALN054, and an
        /// unreadable file gives Error_Unknown.
        /// </summary>
        public ABServiceRetObject GetDocumentURLInfo(string url_id)
        {
            if (url_id == null || ABConvert.ToGuid(url_id) == Guid.Empty)
            {
                return new ABServiceRetObject((int)APIReturnCode.Error_InputJson, "Invalid Input : url_id");
            }

            var ret = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");
            try
            {
                string error_info = string.Empty;

                DataSet ds = DataAccess.GetData(null, DatabaseType.Static,
                                                        DataAccess.GetQuerySubType.GetDocumentURLInfo, out error_info, new QueryParamML[]
                                                        {
                                                                    new QueryParamML(ParamTypeML.Guid, url_id),
                                                        });

                // A non-empty error_info means the query failed; it is checked before the data set
                // so that a failed query is reported as an error rather than as "Data Not Exist".
                if (!String.IsNullOrWhiteSpace(error_info))
                {
                    return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, error_info);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((int)APIReturnCode.VALN054, "Data Not Exist");
                }

                DataRow dr = ds.Tables[0].Rows[0];
                var file_info = new AbIDocumentURLInfo();

                file_info.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
                file_info.company_id = ABConvert.ToString(dr["company_id"]);
                file_info.file_name = ABConvert.ToString(dr["file_name"]);
                file_info.vid = ABConvert.ToString(dr["vid"]);
                file_info.vno = ABConvert.ToString(dr["vno"]);

                // The row's file_name is appended to the temp_url_access_file folder path after a
                // backslash.
                string file_full_path = FABUtilityService.GetServiceSubDirectoryPath((int)AbFilePath.temp_url_access_file) + "\\" + file_info.file_name;

                bool is_error = false;
                // FileToByteArray reports failure through is_error; either that flag or a null
                // result stops the method with Error_Unknown.
                byte[] aByte = ABConvert.FileToByteArray(file_full_path, 0, out is_error);
                if (is_error || aByte == null)
                {
                    return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Unable to read document file");
                }

                ret.DocumentFile = aByte;
                ret.JsonDataTable = ABConvert.ClassToJson(file_info);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "API: GetDocumentURLInfo" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Hands URL validation to FABEnterpriseService.ValidateURL and returns its result as is.
        /// </summary>
        public ABServiceRetObject ValidateURL(string url_id)
        {
            return FABEnterpriseService.ValidateURL(url_id);
        }

        /// <summary>
        /// Does no work: it returns OK with an empty message for any call.
        /// </summary>
        public ABServiceRetObject TestURL()
        {
            return new ABServiceRetObject((int)APIReturnCode.OK, "");
        }

        /// <summary>
        /// Lists help video links. In online mode, the ab_video_link rows are combined with the
        /// caller enterprise's training sessions that have a non-empty training_url. Each session
        /// row is shaped to the same columns: seq 0, an empty title, its remark as description and
        /// training_url in both link columns. In offline mode only ab_video_link is read. The rows
        /// come back as a JSON table.
        /// </summary>
        public ABServiceRetObject GetVideoLink()
        {
            var ret = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");
            try
            {
                APIExtendedData ext = APIExtendedData.GetExtendedData(ret);
                if (ext == null)
                {
                    return ret;
                }

                string error_message = string.Empty;
                string query = "";
                if (!offlineparameters.offlinemode)
                {
                    // Doubles each backslash and single quote in enterprise_id before it is placed
                    // inside the quoted literal below; a null id is treated as empty.
                    string enterprise_id = (ext.enterprise_id ?? "").Replace("\\", "\\\\").Replace("'", "''");
                    // UNION ALL needs both halves to return the same column count and order, which
                    // is why the training half aliases its columns to seq, title, description,
                    // hindi_link, english_link and updated_at. The order by applies to the whole
                    // union, sorting rows by seq and then by updated_at.
                    query = " Select seq, title, description, hindi_link, english_link, updated_at  from ab_video_link "
                            + " UNION ALL "
                            + " select 0 as seq, '' as title, remark as description, training_url as hindi_link, training_url as english_link, dated as updated_at "
                            + " from support.crmtrn_training_detail trn "
                            + " where trn.enterprise_id = '" + enterprise_id + "' and ifnull(training_url,'')<>''  order by seq, updated_at ";
                }
                else
                {
                    query = " Select seq, title, description, hindi_link, english_link, updated_at  from ab_video_link ";
                }


                DataSet ds = FABDataService.GetMisc(null, query, DatabaseType.Static, out error_message);

                if (!String.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, error_message);
                }

                // Both modes report VALN054 when no rows come back.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((int)APIReturnCode.VALN054, "Data Not Exist");
                }

                // Training rows are recognised only by seq 0. Each gets a title made of "Session
                // ", the updated_at date as day/month/year, " - " and the description. Any
                // ab_video_link row with seq 0 is retitled the same way. Offline mode has no
                // training rows, so this step is skipped.
                if (!offlineparameters.offlinemode)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        if (ABConvert.ToInt32(dr["seq"]) == 0)
                        {
                            dr["title"] = "Session " + ABConvert.ToDateTime(dr["updated_at"]).ToString("dd/MM/yyy") + " - " + ABConvert.ToString(dr["description"]);
                        }
                    }
                }

                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "API: GetVideoLink" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds the recipient list for one automated mail type. calveria_mismatch is handed
        /// straight to FABDataService.CheckCalveriaMismatch. Every other type selects one SQL
        /// query, which runs on the Static database and is returned as a JSON table, or as VALN054
        /// when it finds no rows. All queries except not_using_calveria alias their columns to one
        /// shape: status, updated_at, days, contact fields, enterprise details, and account manager
        /// name and phone. not_using_calveria returns only first_name, last_name and phone_no.
        /// </summary>
        public ABServiceRetObject GetDataForAutoMailer(AutoMailerType mailer_type)
        {
            var ret = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");
            try
            {
                string error_message = string.Empty;

                string query = "";

                if (mailer_type == AutoMailerType.calveria_mismatch)
                {
                    return FABDataService.CheckCalveriaMismatch();
                }
                else if (mailer_type == AutoMailerType.trial_to_paid || mailer_type == AutoMailerType.inactive_after_trial || mailer_type == AutoMailerType.inactive1_after_onboarding || mailer_type == AutoMailerType.inactive2_after_onboarding || mailer_type == AutoMailerType.inactive3_after_onboarding)
                {
                    // Picks accounts whose updated_at falls exactly 1, 3, 7, 10 or 14 calendar
                    // days ago; an account updated 8 days ago is skipped, and one updated 10 days
                    // ago is included. The manager columns take the partner's company name and
                    // phone when accounts_manager_id matches a partner_onboarding row, and
                    // otherwise the crm_user's name and phone. The five mailer types in this
                    // branch share the query and get the same rows.
                    query = @" select acc.status,acc.updated_at, datediff(now(), acc.updated_at) as days, acc.phone_no, acc.email_id, acc.first_name, acc.last_name, acc.enterprise_id, ent.enterprise_name, ent.email_user_id as enterprise_email, ent.phone_no as enterprise_phone, 
  (case when partner.id is not null then partner.company_name else acc_manager.name end) as accounts_manager_name, 
  (case when partner.id is not null then partner.phone_no else acc_manager.phone end) as accounts_manager_phone
  from support.ab_accounts acc 
  left outer join ent_enterprise ent on ent.id = acc.enterprise_id  
  left outer join support.crm_user acc_manager on acc_manager.id = acc.accounts_manager_id
  left outer join support.partner_onboarding partner on partner.id = acc.accounts_manager_id
  where datediff(now(), acc.updated_at) in (1, 3, 7, 10, 14) ";
                }
                else if (mailer_type == AutoMailerType.inprogress_cc || mailer_type == AutoMailerType.inprogress_ut || mailer_type == AutoMailerType.inprogress_se)
                {
                    // Selects subscriptions with product_type 6 or 7 whose enterprise amc_upto
                    // passed exactly 1, 10 or 20 days ago; the three inprogress types share it.
                    // status carries product_type, updated_at carries amc_upto, and the manager
                    // columns are empty strings.
                    query = @" Select sub.product_type as status,ent.amc_upto as updated_at,datediff(now(), ent.amc_upto) as days,ent.phone_no,ent.email_user_id as email_id,
                            ent.first_name, ent.last_name, ent.id as enterprise_id, ent.enterprise_name, ent.email_user_id as enterprise_email, ent.phone_no as enterprise_phone, '' as accounts_manager_name, '' as accounts_manager_phone
                            from ent_subscription sub 
                            left outer join ent_company comp on comp.id = sub.company_id 
                            left outer join ent_enterprise ent on ent.id = sub.enterprise_id 
                            where sub.product_type in (6,7) and datediff(now(), ent.amc_upto) in (1,10,20) ";
                }
                else if (mailer_type == AutoMailerType.inprogress_cc_rejected)
                {
                    // Has the same columns as the inprogress query, but any amc_upto at least one
                    // day in the past qualifies, not only the 1, 10 and 20 day marks.
                    query = @" Select sub.product_type as status,ent.amc_upto as updated_at,datediff(now(), ent.amc_upto) as days,ent.phone_no,ent.email_user_id as email_id,
                            ent.first_name, ent.last_name, ent.id as enterprise_id, ent.enterprise_name, ent.email_user_id as enterprise_email, ent.phone_no as enterprise_phone, '' as accounts_manager_name, '' as accounts_manager_phone
                            from ent_subscription sub 
                            left outer join ent_company comp on comp.id = sub.company_id 
                            left outer join ent_enterprise ent on ent.id = sub.enterprise_id 
                            where sub.product_type in (6,7) and datediff(now(), ent.amc_upto) > 0 ";
                }
                else if (mailer_type == AutoMailerType.not_using_calveria)
                {
                    // The day of the week chooses which subscriptions are checked, by the day of
                    // the month in from_period: Monday 1–5, Tuesday 6–10, and so on up to Saturday
                    // 26–31. On Sunday, "1 = 2" matches nothing, so the query returns no rows and
                    // the method answers VALN054. Example: on a Wednesday, only subscriptions
                    // whose from_period falls on the 11th to the 15th of a month are picked up.
                    string date_filter = "";
                    if (DateTime.Now.DayOfWeek == DayOfWeek.Monday)
                    {
                        date_filter += " and Day(sub.from_period) >= 1 and Day(sub.from_period) <= 5 ";
                    }
                    else if (DateTime.Now.DayOfWeek == DayOfWeek.Tuesday)
                    {
                        date_filter += " and Day(sub.from_period) >= 6 and Day(sub.from_period) <= 10 ";
                    }
                    else if (DateTime.Now.DayOfWeek == DayOfWeek.Wednesday)
                    {
                        date_filter += " and Day(sub.from_period) >= 11 and Day(sub.from_period) <= 15 ";
                    }
                    else if (DateTime.Now.DayOfWeek == DayOfWeek.Thursday)
                    {
                        date_filter += " and Day(sub.from_period) >= 16 and Day(sub.from_period) <= 20 ";
                    }
                    else if (DateTime.Now.DayOfWeek == DayOfWeek.Friday)
                    {
                        date_filter += " and Day(sub.from_period) >= 21 and Day(sub.from_period) <= 25 ";
                    }
                    else if (DateTime.Now.DayOfWeek == DayOfWeek.Saturday)
                    {
                        date_filter += " and Day(sub.from_period) >= 26 and Day(sub.from_period) <= 31 ";
                    }
                    else if (DateTime.Now.DayOfWeek == DayOfWeek.Sunday)
                    {
                        date_filter += " and 1 = 2 ";
                    }

                    // Lists active users (inactive null or 0) of enterprises that have no
                    // enterprise_stats row with a positive mob_log_count. Trial and offline
                    // subscriptions are kept only within 15 days of from_period; other product
                    // types pass regardless of age. Example: a trial begun 20 days ago fails both
                    // parts of the OR and is dropped, while one begun 10 days ago is kept.
                    query = " Select u.first_name, u.last_name, u.phone_no " +
                            " from ent_subscription sub " +
                            " left outer join ent_user u on u.enterprise_id = sub.enterprise_id " +
                            " where sub.enterprise_id Not in (select distinct enterprise_id from support.enterprise_stats where ifnull(mob_log_count, 0) > 0) " +
                            " and ifnull(u.inactive, 0) = 0 " + date_filter +
                            " And (" +
                            "       sub.product_type not in (" + (int)ABSubscriptionProductType.Trial + ", " + ABConvertBusiness.GetOfflineProductType() + ")  " +
                            "        OR datediff(now(), sub.from_period) <= 15 " +
                            "   ) ";
                }
                else
                {
                    // Fallback for the remaining types: subscriptions with product_type 2 to 5
                    // whose to_period passed exactly 1, 10 or 20 days ago, with to_period reported
                    // as updated_at.
                    query = " Select sub.product_type as status,Sub.to_period as updated_at,datediff(now(), Sub.to_period) as days,ent.phone_no,ent.email_user_id as email_id," +
                            " ent.first_name, ent.last_name, ent.id as enterprise_id, " +
                            " ent.enterprise_name, ent.email_user_id as enterprise_email, ent.phone_no as enterprise_phone, '' as accounts_manager_name, '' as accounts_manager_phone " +
                            " from ent_subscription sub  " +
                            " left outer join ent_company comp on comp.id = sub.company_id " +
                            " left outer join ent_enterprise ent on ent.id = sub.enterprise_id " +
                            " where sub.product_type in (2,3,4,5)  and datediff(now(), Sub.to_period) in (1,10,20) ";
                }

                DataSet ds = FABDataService.GetMisc(null, query, DatabaseType.Static, out error_message);

                if (!String.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, error_message);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((int)APIReturnCode.VALN054, "Data Not Exist");
                }

                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "API: GetDataForAutoMailer" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Hands the text to FABUtilityService.TextToSpeach and returns its result as is.
        /// </summary>
        public ABServiceRetObject TextToSpeech(string text)
        {
            return FABUtilityService.TextToSpeach(text);
        }

        /// <summary>
        /// Resolves the caller context and passes the query and column layout to
        /// FABUtilityService.GetDataForQuery; only a missing context or an exception is handled
        /// here.
        /// </summary>
        public ABServiceRetObject GetDataForQuery(string query, List<AbIReportColumn> column_detail)
        {
            var ret = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");
            try
            {
                APIExtendedData ext = APIExtendedData.GetExtendedData(ret);
                if (ext == null)
                {
                    return ret;
                }

                return FABUtilityService.GetDataForQuery(ext, query, column_detail);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "API: GetDataForQuery" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Follows the same pattern as GetDataForQuery, for filter items:
        /// FABUtilityService.GetFilterForQuery builds the result once the caller context is found.
        /// </summary>
        public ABServiceRetObject GetFilterForQuery(string query, List<AbIReportFilterItem> filter_detail)
        {
            var ret = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");
            try
            {
                APIExtendedData ext = APIExtendedData.GetExtendedData(ret);
                if (ext == null)
                {
                    return ret;
                }

                return FABUtilityService.GetFilterForQuery(ext, query, filter_detail);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "API: GetFilterForQuery" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists support accounts in the given status whose closure_date was exactly days calendar
        /// days ago; for example, days = 3 picks accounts closed three days ago. Enum values enter
        /// the SQL through GetHashCode, which yields the numeric value for an int-backed enum. For
        /// Closed, only the listed closure reasons are included, and closed accounts with any other
        /// reason are left out. Unlike the mailer lookup, an empty result returns OK with an empty
        /// message and no data, not VALN054.
        /// </summary>
        public ABServiceRetObject GetDataForAutoSMS(ABAccountsStatus status, int days)
        {
            var ret = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");
            try
            {
                string error_message = string.Empty;

                string query = " select company_name, title, first_name, last_name, phone_no, email_id, closure_reason " +
                               " from support.ab_accounts acc " +
                               " where status = " + status.GetHashCode() + " and datediff(now(), acc.closure_date) = " + days;

                if (status == ABAccountsStatus.Closed)
                {
                    query += " and closure_reason in (" + ABAccountsClosureReason.LesliesTrial.GetHashCode() + ", " + ABAccountsClosureReason.NoCallsAccepted.GetHashCode() +
                              ", " + ABAccountsClosureReason.NoSales.GetHashCode() + ", " + ABAccountsClosureReason.NotInteresting.GetHashCode() +
                              ", " + ABAccountsClosureReason.NotWorthy.GetHashCode() + ", " + ABAccountsClosureReason.CustomerNoIssue.GetHashCode() +
                              ", " + ABAccountsClosureReason.Other.GetHashCode() + ", " + ABAccountsClosureReason.NoCalls.GetHashCode() +
                              ", " + ABAccountsClosureReason.MergerWithOtherAccount.GetHashCode() + ", " + ABAccountsClosureReason.NotReachable.GetHashCode() +
                              ", " + ABAccountsClosureReason.PriceIssue.GetHashCode() + ") ";
                }

                DataSet ds = FABDataService.GetMisc(null, query, DatabaseType.Static, out error_message);

                if (!String.IsNullOrWhiteSpace(error_message))
                {
                    return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, error_message);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((int)APIReturnCode.OK, "");
                }

                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "API: GetDataForAutoSMS" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Resends a logged mail. The three ids must be valid Guids. The communication log in the
        /// Static database is searched by them and by the mail type, and only the first row found
        /// is used. Its subject, message, recipient, sender display name, cc, bcc and link path
        /// fill a MailDetail, which is sent through ABEmailUtility.SendEmail. OK is returned as
        /// soon as SendEmail returns without throwing.
        /// </summary>
        public ABServiceRetObject ResendCommunication(string enterprise_id, string company_id, string user_id, mailtypes mail_type)
        {
            if (!AbValidateData.IsValidGUID(enterprise_id))
            {
                return new ABServiceRetObject((int)APIReturnCode.Error_InputJson, "Invalid Input : enterprise_id");
            }

            if (!AbValidateData.IsValidGUID(company_id))
            {
                return new ABServiceRetObject((int)APIReturnCode.Error_InputJson, "Invalid Input : company_id");
            }

            if (!AbValidateData.IsValidGUID(user_id))
            {
                return new ABServiceRetObject((int)APIReturnCode.Error_InputJson, "Invalid Input : user_id");
            }

            var ret = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");;

            try
            {
                string error_info = string.Empty;

                DataSet ds = DataAccess.GetData(null, DatabaseType.Static,
                                                        DataAccess.GetQuerySubType.GetCommunicationLog, out error_info, new QueryParamML[]
                                                        {
                                                                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                                    new QueryParamML(ParamTypeML.Guid, company_id),
                                                                    new QueryParamML(ParamTypeML.Guid, user_id),
                                                                    new QueryParamML(ParamTypeML.Int, mail_type.GetHashCode()),
                                                        });

                if (!String.IsNullOrWhiteSpace(error_info))
                {
                    return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, error_info);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject((int)APIReturnCode.VALN054, "No pending communication found");
                }

                DataRow dr = ds.Tables[0].Rows[0];
                // The context carries only the enterprise, company and user ids taken from the
                // inputs; no db_name is set, unlike the context built in UpdateCustomerRemark.
                var ext = new APIExtendedData()
                {
                    enterprise_id = enterprise_id,
                    company_id = company_id,
                    user_id = user_id
                };

                var mailer = new MailDetail();
                mailer.mailtype = mail_type;
                mailer.name = ABConvert.ToString(dr["name"]);
                mailer.strSubject = ABConvert.ToString(dr["subject"]);
                mailer.strMessage = ABConvert.ToString(dr["message"]);
                mailer.emailAddressTo = ABConvert.ToString(dr["message_to"]);
                mailer.emailfromDisplayName = ABConvert.ToString(dr["message_from"]);
                mailer.bcc = ABConvert.ToString(dr["bcc"]);
                mailer.cc = ABConvert.ToString(dr["cc"]);
                mailer.linkpath = ABConvert.ToString(dr["linkpath"]);

                ABEmailUtility.SendEmail(ext, mailer, user_id);
                return new ABServiceRetObject((int)APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "API: ResendCommunication" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Records a customer remark for a shared document. The file name finds its
        /// log_url_transaction row, which supplies the enterprise, company, vid, vno and vtype. Two
        /// writes are queued in order: an edit log entry from FABDataService.SaveEditLog, then a
        /// SaveCustomerRemark row with a new id and the current time. Both go to one
        /// DataAccess.SetData call. A null file name is rejected, and a name with no matching row
        /// returns Error_Unknown naming it.
        /// </summary>
        public ABServiceRetObject UpdateCustomerRemark(string file_name, string remark)
        {
            if (file_name == null)
            {
                return new ABServiceRetObject((int)APIReturnCode.Error_InputJson, "Invalid Input : file_name");
            }

            string error_info = "";
            var ret_obj = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");;
            var set_data = new List<SetDataInfo>();

            try
            {
                // Doubles backslashes and single quotes so that the name sits inside the quoted
                // literal of the lookup query.
                string safe_file_name = file_name.Replace("\\", "\\\\").Replace("'", "''");
                DataSet ds = FABDataService.GetMisc(null, "select * from log_url_transaction where file_name = '" + safe_file_name + "'", DatabaseType.Static, out error_info);
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Invalid file_name: " + file_name);
                }

                DataRow dr = ds.Tables[0].Rows[0];
                string enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
                string company_id = ABConvert.ToString(dr["company_id"]);
                string vid = ABConvert.ToString(dr["vid"]);
                string vno = ABConvert.ToString(dr["vno"]);
                var ext_data = new APIExtendedData();
                ext_data.enterprise_id = enterprise_id;
                ext_data.company_id = company_id;
                // The hand-built context gets its db_name from the row's enterprise_id before it
                // is passed to SaveEditLog and SetData.
                ext_data.db_name = FABDataService.GetDBName(ext_data, enterprise_id);

                FABDataService.SaveEditLog(ext_data, (int)AbMenuMaster.Customer_URL, vid, vno, (int)ABTransactionActionType.RemarkUpdation, remark, "", set_data);
                
                // vno and remark are declared with sizes 50 and 200, and vtype is read from the
                // log row as an integer.
                set_data.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveCustomerRemark,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, company_id), new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.String, vno, 50),
                    new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["vtype"])), new QueryParamML(ParamTypeML.String, remark, 200)));

                return DataAccess.SetData(ext_data, set_data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "API: UpdateCustomerRemark" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Passes the voucher to ABEmailUtility.SendVoucherEmailSMS with ABCalledFrom.SendEmail;
        /// SendVoucherMailLink and SendVoucherSMS below differ only in that flag. OK is returned
        /// when the call completes without throwing. An exception returns Error_Unknown with the
        /// bare exception message, without the "API:" prefix the other methods add.
        /// </summary>
        public ABServiceRetObject SendVoucherEmail(AbMenuMaster vtype, string vid)
        {
            var ret_obj = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");
            try
            {
                APIExtendedData ext = APIExtendedData.GetExtendedData(ret_obj);
                if (ext == null)
                {
                    return ret_obj;
                }

                ABEmailUtility.SendVoucherEmailSMS(ext, vtype, vid, ABCalledFrom.SendEmail);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, ex.Message);
            }
            return new ABServiceRetObject((int)APIReturnCode.OK, "");
        }

        /// <summary>
        /// Same flow as SendVoucherEmail, with ABCalledFrom.SendEmailLink as the flag.
        /// </summary>
        public ABServiceRetObject SendVoucherMailLink(AbMenuMaster vtype, string vid)
        {
            var ret_obj = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");
            try
            {
                APIExtendedData ext = APIExtendedData.GetExtendedData(ret_obj);
                if (ext == null)
                {
                    return ret_obj;
                }

                ABEmailUtility.SendVoucherEmailSMS(ext, vtype, vid, ABCalledFrom.SendEmailLink);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, ex.Message);
            }
            return new ABServiceRetObject((int)APIReturnCode.OK, "");
        }

        /// <summary>
        /// Same flow as SendVoucherEmail, with ABCalledFrom.SendSMS as the flag.
        /// </summary>
        public ABServiceRetObject SendVoucherSMS(AbMenuMaster vtype, string vid)
        {
            var ret_obj = new ABServiceRetObject((int)APIReturnCode.Error_Unknown, "Error");
            try
            {
                APIExtendedData ext = APIExtendedData.GetExtendedData(ret_obj);
                if (ext == null)
                {
                    return ret_obj;
                }

                ABEmailUtility.SendVoucherEmailSMS(ext, vtype, vid, ABCalledFrom.SendSMS);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject((int)APIReturnCode.Error_Unknown, ex.Message);
            }
            return new ABServiceRetObject((int)APIReturnCode.OK, "");
        }
    }
}
