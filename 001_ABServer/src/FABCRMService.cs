/*
 * Reads and saves CRM records (contacts, prospect customers, leads, customer care tickets, tasks
 * and appointments) in the online database. Display methods follow one pattern: get request data,
 * check display permission, run one GetData query, and map the first row into an object. For
 * leads, every row also becomes a detail line; collaborators, attachments and a read-only reason
 * are then added before the object is serialised to JSON. Save methods validate through
 * FABDataService, queue the main statement, queue a delete-then-insert of collaborators, and hand
 * the list on for execution. GetStatusID turns numeric stage and status codes into mst_common ids,
 * and EscapeSql escapes client values spliced into hand-built SQL.
 */
using System;
using MySql.Data.MySqlClient;
using System.Data;
using System.Collections.Generic;
using System.Reflection;
using ABGeneral;
using System.ServiceModel.Web;
using System.ServiceModel;

namespace ABServer
{
    /// <summary>
    /// Holds no state: every method takes its tenant context from APIExtendedData (enterprise_id,
    /// company_id), which the queries here use as filters. Results travel as ABServiceRetObject.
    /// Throughout the file, a ReturnCode of ABErrorNoStrict is the value that lets a caller
    /// continue; any other code is passed back to the client unchanged.
    /// </summary>
    internal static class FABCRMService
    {
        #region Contact And Prospect Data

        /// <summary>
        /// Reads one contact by id within the caller's enterprise and company and returns it as
        /// JSON in JsonDataTable. It receives apiData from the caller and runs no permission check
        /// of its own. A null id is rejected before any query. An empty result gives
        /// ABNoRecordFound, and a reported SQL error message is returned as ABError.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject ABCRM_Display_Contact(APIExtendedData apiData, ABGeneral.AbMenuMaster master_type, string id)
        {
            if (id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Invalid Input : id");

            // serviceRet starts as a generic error and only becomes a success through ReturnOK
            // once JsonDataTable is filled; the early exits build fresh objects instead.
            ABGeneral.ABServiceRetObject serviceRet = new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "Error");
            AbCRM_Contact obj_master = new AbCRM_Contact();
            try
            {
                string sql_err_msg = string.Empty;
                // Parameters are positional (enterprise, company, then the contact id, all as
                // Guid), so the query behind ABCRM_Display_Contact must expect them in that order.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_Display_Contact,
                    out sql_err_msg, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
                // The error text is checked before the dataset, so a failed query is reported with
                // its SQL message rather than as a missing record.
                if (!string.IsNullOrWhiteSpace(sql_err_msg)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, sql_err_msg);
                if (ABGeneral.ABConvert.IsEmptyDataSet(ds)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABNoRecordFound, "No Record Found");

                // Only the first row is read. The id goes through ToGuid so the returned string is
                // in standard Guid form whatever the column type.
                DataRow dr = ds.Tables[0].Rows[0];
                obj_master.id = ABConvert.ToGuid(dr["id"]).ToString();
                obj_master.title = ABConvert.ToString(dr["title"]);
                obj_master.name = ABConvert.ToString(dr["name"]);
                // Stored integers are cast straight to the enums; a number with no matching member
                // still casts and yields an unnamed enum value rather than an error.
                obj_master.contact_type = (ABCRM_ContactType)ABConvert.ToInt32(dr["contact_type"]);
                obj_master.res_address = ABConvert.ToString(dr["res_address"]);
                obj_master.res_phone = ABConvert.ToString(dr["res_phone"]);
                obj_master.res_email = ABConvert.ToString(dr["res_email"]);
                obj_master.off_address = ABConvert.ToString(dr["off_address"]);
                obj_master.off_phone = ABConvert.ToString(dr["off_phone"]);
                obj_master.off_email = ABConvert.ToString(dr["off_email"]);
                obj_master.mailing_address_preference = (ABCRM_MailingPreference)ABConvert.ToInt32(dr["mailing_address_preference"]);
                // Dates are returned as strings via ToDateTimeString, the same string form that
                // ABCRM_SaveUpdate_Contact sends back as ParamTypeML.Date parameters.
                obj_master.dob = ABConvert.ToDateTimeString(dr["dob"]);
                obj_master.anniversary = ABConvert.ToDateTimeString(dr["anniversary"]);
                obj_master.whatsapp_no = ABConvert.ToString(dr["whatsapp_no"]);
                obj_master.spouse_name = ABConvert.ToString(dr["spouse_name"]);
                obj_master.spouse_dob = ABConvert.ToDateTimeString(dr["spouse_dob"]);
                obj_master.image_link = ABConvert.ToString(dr["image_link"]);
                // DisplayCode fills code_config by ref from this same row, giving the code that
                // ABCRM_SaveUpdate_Contact later stores from code_config.code.
                FABDataService.DisplayCode(ref obj_master.code_config, dr);

                serviceRet.JsonDataTable = ABGeneral.ABConvert.ClassToJson(obj_master);
                return ABGeneral.AbGeneralFunction.ReturnOK(serviceRet);
            }
            catch (Exception ex)
            {
                // Any exception, including a column missing from dr, is logged with the method and
                // returned as ABError with the API name prefixed to the message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "API: ABCRM_Display_Contact" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Records one communication against a contact or lead and, when a connected communication
        /// moves a lead to a new stage, updates that lead too. Every statement is queued into one
        /// list and passed to DataAccess.SetData in a single call at the end.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject ABCRM_Add_Communication(APIExtendedData apiData, ABGeneral.AbCRM_Communication info)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // stage.id carries a numeric stage code, not a row id. GetStatusID turns it into the
            // mst_common id; code 0 or an unmatched code gives an empty string, which is then sent
            // as the stage Guid parameter.
            string stage_id = GetStatusID(apiData, AbMenuMaster.ABCRMTaskLeadStage, ABConvert.ToInt32(info.stage.id));

            // Enum fields are written through GetHashCode, which gives these enums' integer
            // values. The remark is passed with a size of 300.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ABCRM_Add_Communication,
                new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.contact_lead_id),
                new QueryParamML(ParamTypeML.Int, info.source_type.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, info.mode.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, info.status.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, info.not_connected_raeson.GetHashCode()),
                new QueryParamML(ParamTypeML.String, info.remark, 300),
                new QueryParamML(ParamTypeML.Guid, stage_id),
                new QueryParamML(ParamTypeML.Guid, info.closure_reason.id)
                ));

            // The lead is only touched when four conditions hold: the status is Connected, the
            // stage differs from old_stage_id, a non-empty lead id was sent, and the source is a
            // lead. source_type and AbMenuMaster are different enums, so both are compared as
            // ints. Example: Connected, stage 3, old stage 1, source Lead gives the stage update
            // only.
            if (info.status == ABCRMCommunicationStatus.Connected && info.stage.id != info.old_stage_id
                && ABConvert.ToGuid(info.contact_lead_id) != Guid.Empty && (int)info.source_type == (int)AbMenuMaster.Lead)
            {
                // The whole statement text goes through the ReplaceInQuery parameter of
                // ExecuteMisc. The client-supplied lead id is escaped with EscapeSql; stage_id was
                // read from mst_common by GetStatusID.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                    new QueryParamML(ParamTypeML.ReplaceInQuery, "Update abcrm_tr_lead set lead_stage_id = '" + stage_id + "'  where id = '" + EscapeSql(info.contact_lead_id) + "'")));

                // Stage code 2 also stamps the lead with the closure reason, and the
                // communication's remark becomes closure_reason_remark. This sits inside the
                // guarded block, so it needs the same connected, changed-stage and lead
                // conditions.
                if (ABConvert.ToInt32(info.stage.id) == 2)
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update abcrm_tr_lead set closure_reason_id = '" + EscapeSql(info.closure_reason.id) + "', closure_reason_remark = '" + EscapeSql(info.remark) + "'  where id = '" + EscapeSql(info.contact_lead_id) + "'")));
                }
            }

            // Nothing is written before this call; SetData's result is returned unchanged.
            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Records an action on a task or appointment and carries its effect forward. A Completed
        /// or Cancelled status is copied onto the task row. The stage can be pushed to the lead or
        /// ticket the task or appointment relates to, found inside SQL by a subselect on
        /// related_to_id, so no extra read happens here.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject ABCRM_AddTask_Action(APIExtendedData apiData, ABGeneral.AbCRM_TaskAction info)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // Same code-to-id mapping as in ABCRM_Add_Communication. The raw stage code is reused
            // below for the ticket status lookup and for the closure check.
            string stage_id = GetStatusID(apiData, AbMenuMaster.ABCRMTaskLeadStage, ABConvert.ToInt32(info.stage.id));

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ABCRM_Add_TaskAction,
                new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.task_appointment_id),
                new QueryParamML(ParamTypeML.Int, info.source_type.GetHashCode()),
                new QueryParamML(ParamTypeML.String, info.remark, 300),
                new QueryParamML(ParamTypeML.Int, info.status.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, stage_id),
                new QueryParamML(ParamTypeML.Guid, info.closure_reason.id)
                ));

            // Only these two statuses are copied onto abcrm_tr_task; any other status stays on the
            // action row alone. The integer from GetHashCode is spliced unquoted, so it stays
            // numeric in SQL.
            if (info.status == ABTaskStatus.Completed || info.status == ABTaskStatus.Cancelled)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                    new QueryParamML(ParamTypeML.ReplaceInQuery, " Update abcrm_tr_task set status = " + info.status.GetHashCode() + " where id = '" + EscapeSql(info.task_appointment_id) + "'")));
            }

            // related_to_query holds a parenthesised subselect that returns the related_to_id of
            // the task or appointment, chosen by source_type; for any other source type it stays
            // empty. The statements below append it after "where id = ", so MySQL resolves the
            // related record within the same statement.
            string related_to_query = "";
            if ((int)info.source_type == (int)AbMenuMaster.Task)
            {
                related_to_query = "(select related_to_id from abcrm_tr_task where id = '" + EscapeSql(info.task_appointment_id) + "')";
            }
            else if ((int)info.source_type == (int)AbMenuMaster.Appointment)
            {
                related_to_query = "(select related_to_id from abcrm_tr_appointment where id = '" + EscapeSql(info.task_appointment_id) + "')";
            }

            // Both the lead stage and the ticket status are queued, and each changes only a row
            // whose id equals the related_to_id, so only the table holding that record is
            // affected. The ticket status reuses the stage's numeric code under
            // CustomerCareTicketStatus. Example: stage code 3 selects the mst_common row with that
            // master type and code_no 3.
            if (info.update_lead_status)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                    new QueryParamML(ParamTypeML.ReplaceInQuery, "Update abcrm_tr_lead set lead_stage_id = '" + stage_id + "'  where id = " + related_to_query)));
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                    new QueryParamML(ParamTypeML.ReplaceInQuery, "Update abcrm_tr_customer_care_ticket set status_id = '" + GetStatusID(apiData, AbMenuMaster.CustomerCareTicketStatus, ABConvert.ToInt32(info.stage.id)) + "'  where id = " + related_to_query)));
            }

            // This closure update is queued whenever the stage code is 2, whether or not
            // update_lead_status is set, and writes the action's remark as the lead's closure
            // remark.
            if (ABConvert.ToInt32(info.stage.id) == 2)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                    new QueryParamML(ParamTypeML.ReplaceInQuery, "Update abcrm_tr_lead set closure_reason_id = '" + EscapeSql(info.closure_reason.id) + "', closure_reason_remark = '" + EscapeSql(info.remark) + "'  where id = " + related_to_query)));
            }

            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Records an action on a customer care ticket. The action row always receives the mapped
        /// status id; the ticket itself is only updated when the status code is 2.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject ABCRM_AddCustomerCareTicket_Action(APIExtendedData apiData, ABGeneral.AbCRM_CustomerCareTicketAction info)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // info.status.id is a numeric status code resolved under CustomerCareTicketStatus; 0
            // or no match gives an empty id.
            string status_id = GetStatusID(apiData, AbMenuMaster.CustomerCareTicketStatus, ABConvert.ToInt32(info.status.id));

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ABCRM_AddCustomerCareTicket_Action,
                new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.ticket_id),
                new QueryParamML(ParamTypeML.String, info.remark, 300),
                new QueryParamML(ParamTypeML.Guid, status_id)
                ));

            // Any other code leaves the ticket's status_id unchanged. The ticket id is escaped
            // because it goes inside a quoted literal.
            if (ABConvert.ToInt32(info.status.id) == 2)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                    new QueryParamML(ParamTypeML.ReplaceInQuery, " Update abcrm_tr_customer_care_ticket set status_id = '" + status_id + "'  where id = '" + EscapeSql(info.ticket_id) + "'")));
            }

            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Maps a code_no within one master type to the ID of the matching mst_common row for the
        /// current company. Example: ABCRMTaskLeadStage with Code 2 queries code_no = 2 under that
        /// master type's integer value and returns the first row's ID. It returns an empty string
        /// for Code 0 or when no valid row comes back, and callers pass that on as an empty Guid
        /// parameter.
        /// </summary>
        internal static string GetStatusID(APIExtendedData apiData, ABGeneral.AbMenuMaster MasterType, int Code)
        {
            // Code 0 skips the query entirely, so an unset stage or status is stored as an empty
            // id.
            if (Code == 0) return "";

            string sql_err_msg = "";
            // MasterType and Code are integers, so they are concatenated unquoted; company_id is
            // taken from apiData.
            DataSet dsTemp = FABDataService.GetMisc(apiData, "select ID from mst_common where company_id = '" + apiData.company_id + "'" +
                " And master_type = " + MasterType.GetHashCode() + " and code_no = " + Code
                , DatabaseType.Online, out sql_err_msg, true);

            if (AbValidateData.IsNotValidDataSet(dsTemp)) return "";
            // If several rows share the code, the first row returned is used.
            return ABConvert.ToString(dsTemp.Tables[0].Rows[0]["ID"]);
        }

        /// <summary>
        /// Validates and saves a contact. It is called directly for contacts, and also from
        /// ABCRM_SaveUpdate_ProspectCustomer with a contact built from the prospect, so master_type
        /// decides whether master validation runs. Before saving it rejects a contact that has
        /// neither office phone nor office email, or an office phone already in use. It also reuses
        /// the id of an existing contact with the same name, code and type.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject ABCRM_SaveUpdate_Contact(APIExtendedData apiData, bool is_new_mode, ABGeneral.AbCRM_Contact master)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            // Only Contact-type records go through DataValidationMaster, which may change
            // code_config by ref and add statements to lstSetData. Contacts of other types keep
            // the code copied from their source.
            if (master.master_type == AbMenuMaster.Contact)
            {
                AbApprovalStatus approval_status = AbApprovalStatus.NotApplicable;
                ABServiceRetObject serviceRet = FABDataService.DataValidationMaster(apiData, AbMenuMaster.Contact, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, lstSetData);
                if (serviceRet.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRet;
            }

            // At least one of off_phone and off_email is required. For prospect-derived contacts
            // these come from the prospect's address phone and email.
            if (string.IsNullOrWhiteSpace(master.off_phone) && string.IsNullOrWhiteSpace(master.off_email))
                return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "Both Phone and Email are blank");

            string sql_query_result = "";
            DataSet dsTemp = null;

            // Looks for another contact in the same enterprise and company with this office phone.
            // Excluding master.id lets an edited contact keep its own phone.
            dsTemp = FABDataService.GetMisc(apiData, "select id from abcrm_mst_contact " +
                    " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and off_phone = '" + EscapeSql(master.off_phone) + "' and id <> '" + EscapeSql(master.id) + "'"
                    , DatabaseType.Online, out sql_query_result, true);
            // The lookup runs even for a blank phone, but the error is raised only when off_phone
            // is non-blank, so any number of contacts may leave it empty.
            if (!string.IsNullOrWhiteSpace(master.off_phone) && ABGeneral.AbValidateData.IsNotValidDataSet(dsTemp) == false) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "Phone No. already exist");

            // For OutsideParty the company filter is left out, so the identity match below spans
            // the whole enterprise; every other type is limited to the current company.
            string cond = "";
            if (master.master_type != AbMenuMaster.OutsideParty) cond += " and company_id = '" + apiData.company_id + "'";

            dsTemp = FABDataService.GetMisc(apiData, "select id from abcrm_mst_contact " +
                    " where enterprise_id = '" + apiData.enterprise_id + "' and name = '" + EscapeSql(master.name) + "' and code = '" + EscapeSql(master.code_config.code) + "' and contact_type = " + master.contact_type.GetHashCode() + cond
                    , DatabaseType.Online, out sql_query_result, true);

            // When a contact with the same name, code and contact_type already exists, master.id
            // takes that row's id (the first match). The save below is then keyed to the existing
            // contact instead of the id the caller sent.
            if (ABGeneral.AbValidateData.IsNotValidDataSet(dsTemp) == false) master.id = ABConvert.ToString(dsTemp.Tables[0].Rows[0]["id"]);

            // Parameter order must match the SaveABCRM_Contact statement. The code is sent twice,
            // as text with size 10 and as its ABConvert.ToInt32 value, and inactive is stored as 1
            // or 0.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveABCRM_Contact,
                new QueryParamML(ParamTypeML.Guid, master.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, master.title, 10),
                new QueryParamML(ParamTypeML.String, master.name, 100),
                new QueryParamML(ParamTypeML.String, master.code_config.code, 10),
                new QueryParamML(ParamTypeML.Int, ABGeneral.ABConvert.ToInt32(master.code_config.code)),
                new QueryParamML(ParamTypeML.Int, master.contact_type.GetHashCode()),
                new QueryParamML(ParamTypeML.String, master.res_address, 250),
                new QueryParamML(ParamTypeML.String, master.res_phone, 20),
                new QueryParamML(ParamTypeML.String, master.res_email, 100),
                new QueryParamML(ParamTypeML.String, master.off_address, 250),
                new QueryParamML(ParamTypeML.String, master.off_phone, 20),
                new QueryParamML(ParamTypeML.String, master.off_email, 100),
                new QueryParamML(ParamTypeML.Int, master.mailing_address_preference.GetHashCode()),
                new QueryParamML(ParamTypeML.Date, master.dob),
                new QueryParamML(ParamTypeML.Date, master.anniversary),
                new QueryParamML(ParamTypeML.String, master.whatsapp_no, 15),
                new QueryParamML(ParamTypeML.String, master.spouse_name, 100),
                new QueryParamML(ParamTypeML.Date, master.spouse_dob),
                new QueryParamML(ParamTypeML.String, master.image_link, 200),
                new QueryParamML(ParamTypeML.Int, master.master_type.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, master.inactive ? 1 : 0)
                ));

            // The queued list, including anything DataValidationMaster added, is executed here,
            // and its result is returned unchanged.
            return DataAccess.SetData(apiData, lstSetData);
        }


        /// <summary>
        /// Reads a prospect customer by id and returns it as JSON. It obtains apiData itself
        /// through GetExtendedData and applies no permission check. An empty result is reported as
        /// ABDataNotExist, unlike the ABNoRecordFound used by the other display methods here.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject ABCRM_Display_ProspectCustomer(ABGeneral.AbMenuMaster master_type, string id)
        {
            if (id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Invalid Input : id");

            ABGeneral.ABServiceRetObject serviceRet = new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "Error");
            try
            {
                // GetExtendedData receives serviceRet, so when it returns null the caller gets
                // that same object with whatever code and message it was left holding.
                APIExtendedData apiData = APIExtendedData.GetExtendedData(serviceRet, false);
                if (apiData == null) return serviceRet;

                string sql_err_msg = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_Display_ProspectCustomer,
                    out sql_err_msg, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(sql_err_msg)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, sql_err_msg);
                if (ABGeneral.ABConvert.IsEmptyDataSet(ds)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABDataNotExist, "Data Not Exist");

                ABCRM_ProspectCustomer obj_master = new ABCRM_ProspectCustomer();

                DataRow dr = ds.Tables[0].Rows[0];
                obj_master.id = ABConvert.ToGuid(dr["id"]).ToString();
                obj_master.name = ABConvert.ToString(dr["name"]);
                FABDataService.DisplayCode(ref obj_master.code_config, dr);
                obj_master.contact_person = ABConvert.ToString(dr["contact_person"]);
                // address is replaced by a fresh ABAddressInfo before filling. state and city go
                // through ToGuid while country stays text, mirroring how
                // ABCRM_SaveUpdate_ProspectCustomer writes them.
                obj_master.address = new ABAddressInfo();
                obj_master.address.address = ABConvert.ToString(dr["address"]);
                obj_master.address.country = ABConvert.ToString(dr["country"]);
                obj_master.address.state = ABConvert.ToGuid(dr["state_id"]).ToString();
                obj_master.address.city = ABConvert.ToGuid(dr["city_id"]).ToString();
                obj_master.address.pin = ABConvert.ToString(dr["pin"]);
                obj_master.address.phone = ABConvert.ToString(dr["phone"]);
                obj_master.address.email = ABConvert.ToString(dr["email"]);
                obj_master.address.longitude = ABConvert.ToString(dr["longitude"]);
                obj_master.address.latitude = ABConvert.ToString(dr["latitude"]);
                obj_master.gst = ABConvert.ToString(dr["gst"]);
                // Only the id is assigned, so category_master must already exist on a new
                // ABCRM_ProspectCustomer.
                obj_master.category_master.id = ABConvert.ToString(dr["category_id"]);
                obj_master.cin = ABConvert.ToString(dr["cin"]);
                obj_master.pan = ABConvert.ToString(dr["pan"]);
                obj_master.bank_name = ABConvert.ToString(dr["bank_name"]);
                obj_master.bank_branch = ABConvert.ToString(dr["bank_branch"]);
                obj_master.bank_account_no = ABConvert.ToString(dr["bank_account_no"]);
                obj_master.bank_rtgs_no = ABConvert.ToString(dr["bank_rtgs_no"]);
                obj_master.facebook = ABConvert.ToString(dr["facebook"]);
                obj_master.website = ABConvert.ToString(dr["website"]);
                obj_master.twitter = ABConvert.ToString(dr["twitter"]);
                obj_master.skype = ABConvert.ToString(dr["skype"]);
                obj_master.linkedin = ABConvert.ToString(dr["linkedin"]);
                obj_master.turn_over = ABConvert.ToDouble(dr["turn_over"]);
                obj_master.no_of_employee = ABConvert.ToInt32(dr["no_of_employee"]);
        
                // The flag is stored as 1 or 0; any other stored number reads as false.
                obj_master.inactive = ABConvert.ToInt32(dr["inactive"]) == 1;

                // Exactly five user-defined fields, udf1 to udf5, in order.
                // ABCRM_SaveUpdate_ProspectCustomer reads udf_list by index 0 to 4, so a client
                // must send the list back with at least five entries.
                obj_master.udf_list = new List<string>();
                obj_master.udf_list.Add(ABConvert.ToString(dr["udf1"]));
                obj_master.udf_list.Add(ABConvert.ToString(dr["udf2"]));
                obj_master.udf_list.Add(ABConvert.ToString(dr["udf3"]));
                obj_master.udf_list.Add(ABConvert.ToString(dr["udf4"]));
                obj_master.udf_list.Add(ABConvert.ToString(dr["udf5"]));

                // The as-cast leaves image null when the column is DBNull or not a byte array,
                // instead of throwing.
                obj_master.image = dr["image_data"] as byte[];

                serviceRet.JsonDataTable = ABGeneral.ABConvert.ClassToJson(obj_master);
                return ABGeneral.AbGeneralFunction.ReturnOK(serviceRet);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "API: ABCRM_Display_ProspectCustomer" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Validates and saves a prospect customer, then saves a contact that mirrors it. The
        /// prospect is written by its own SetData call before the contact is built, so the two are
        /// separate database calls. When the company's tax setting is GST, a supplied GST number is
        /// checked for length and for agreement with the party's state.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject ABCRM_SaveUpdate_ProspectCustomer(APIExtendedData apiData, ABGeneral.AbMenuMaster master_type, bool is_new_mode, ABGeneral.ABCRM_ProspectCustomer info)
        {
            // Runs before validation so that every check and the parameter list see the normalised
            // object. The list below reads address, category_master and udf_list[0] to [4]
            // directly, so they must be present after this call.
            info.SetDefaultValuesAndCleanData();
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NotApplicable;
            // DataValidationMaster may rewrite code_config and approval_status through ref and
            // queue statements ahead of the save. Any result other than ABErrorNoStrict stops
            // here.
            ABGeneral.ABServiceRetObject serviceRet = FABDataService.DataValidationMaster(apiData, master_type, is_new_mode, info, ref info.code_config, ref approval_status, info.id, info.name, null, lstSetData);
            if (serviceRet.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRet;

            // GST checks run only under the GST tax setting and only for a non-blank number; a
            // blank number passes.
            if (ServerStatic.GetCompanyGeneralSetup(apiData).tax_applicable_in_sales_purchase == ABTaxInSalesPurchase.GST && !string.IsNullOrWhiteSpace(info.gst))
            {
                // The length is checked first, so the two-character prefix below always exists.
                if (info.gst.Length != 15) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "GSTN No. should be 15 digit only");

                /// Check whether state code is coressponding to GSTN No 
                ABGeneral.ABNameCode abNameCode = FABDataService.GetMasterName(apiData, AbMenuMaster.GSTState, info.address.state);
                // The first two characters of the GST number must equal the code of the party's
                // GSTState master, compared as integers. Example: a GST number starting "07" with
                // a state code of "7" gives 7 on both sides and passes. If the state lookup
                // returns null, the check is skipped.
                if (abNameCode != null && ABGeneral.ABConvert.ToInt32(abNameCode.code) != ABGeneral.ABConvert.ToInt32(ABGeneral.ABConvert.LeftString(info.gst, 2)))
                {
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Party State Mismatch with GSTN No.");
                }
            }

            // code_num is the part of the code after its prefix. Example: code "PC0042" with
            // prefix "PC" gives Substring(2) = "0042", which is then passed to ToInt32. The code
            // must be at least as long as its prefix, or Substring throws and the method fails.
            int code_num = ABGeneral.ABConvert.ToInt32(info.code_config.code.Substring(info.code_config.code_prefix.Length));
            string sql_query_result = string.Empty;

            
            // Parameter order must match SaveABCRM_ProspectCustomer. The GST number is upper-cased
            // after ABConvert.ToString, and master_type is stored with the row.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveABCRM_ProspectCustomer,
                new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, info.name, 100),
                new QueryParamML(ParamTypeML.String, info.code_config.code),
                new QueryParamML(ParamTypeML.String, info.code_config.code_prefix),
                new QueryParamML(ParamTypeML.Int, code_num),
                new QueryParamML(ParamTypeML.String, info.contact_person, 50),
                new QueryParamML(ParamTypeML.String, info.address.address, 200),
                new QueryParamML(ParamTypeML.String, info.address.country),
                new QueryParamML(ParamTypeML.Guid, info.address.state),
                new QueryParamML(ParamTypeML.Guid, ABConvert.ToString(info.address.city)),
                new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.address.pin), 10),
                new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.address.phone), 50),
                new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.address.email), 100),
                new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.address.longitude), 20),
                new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.address.latitude), 20),
                new QueryParamML(ParamTypeML.String, ABConvert.ToString(info.gst).ToUpper(), 50),
                new QueryParamML(ParamTypeML.String, info.cin, 50),
                new QueryParamML(ParamTypeML.String, info.pan, 20),
                new QueryParamML(ParamTypeML.String, info.bank_name, 50),
                new QueryParamML(ParamTypeML.String, info.bank_branch, 50),
                new QueryParamML(ParamTypeML.String, info.bank_account_no, 20),
                new QueryParamML(ParamTypeML.String, info.bank_rtgs_no, 20),
                new QueryParamML(ParamTypeML.Binary, info.image),
                new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                new QueryParamML(ParamTypeML.String, info.website, 50),
                new QueryParamML(ParamTypeML.String, info.facebook, 50),
                new QueryParamML(ParamTypeML.String, info.skype, 50),
                new QueryParamML(ParamTypeML.String, info.twitter, 50),
                new QueryParamML(ParamTypeML.String, info.linkedin, 50),
                new QueryParamML(ParamTypeML.Decimal, info.turn_over),
                new QueryParamML(ParamTypeML.Int, info.no_of_employee),
                new QueryParamML(ParamTypeML.Guid, info.category_master.id),
                new QueryParamML(ParamTypeML.String, info.udf_list[0],50),
                new QueryParamML(ParamTypeML.String, info.udf_list[1], 50),
                new QueryParamML(ParamTypeML.String, info.udf_list[2], 50),
                new QueryParamML(ParamTypeML.String, info.udf_list[3], 50),
                new QueryParamML(ParamTypeML.String, info.udf_list[4], 50),
                new QueryParamML(ParamTypeML.Int, info.inactive ? 1 : 0)
                ));

            // The prospect is committed before the contact is built. A failure returns here, and
            // no contact is saved.
            serviceRet = DataAccess.SetData(apiData, lstSetData);
            if (serviceRet.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRet;

            // The contact takes the prospect's id and copies its address, phone and email into
            // both the residential and office fields. Its mailing preference is the office address
            // and its contact_type is Company. A fresh code_config is created and then filled by
            // CopyFrom, so the contact does not share the prospect's config object.
            AbCRM_Contact contact = new AbCRM_Contact() { id = info.id, 
                title = "", name = info.name, 
                code_config = new ABMasterCodeConfig(), contact_type = ABCRM_ContactType.Company, 
                res_address = info.address.address, res_phone = info.address.phone, res_email = info.address.email,
                off_address = info.address.address, off_phone = info.address.phone, off_email = info.address.email,
                mailing_address_preference = ABCRM_MailingPreference.OfficeAddress,
                dob = "", anniversary = "", whatsapp_no = "", spouse_name = "", spouse_dob = "", 
                image_link = "", 
                master_type = master_type,
                inactive = info.inactive };

            contact.code_config.CopyFrom(info.code_config);
            // master_type stays the prospect's type, so ABCRM_SaveUpdate_Contact skips master
            // validation. The method then returns the prospect save's result, whatever this call
            // reports.
            ABCRM_SaveUpdate_Contact(apiData, is_new_mode, contact);

            return ABGeneral.AbGeneralFunction.ReturnOK(serviceRet);
        }

        #endregion 

        #region Lead 

        /// <summary>
        /// Validates and saves a lead with its item lines and collaborators. The steps run in
        /// order: transaction validation, a reference number check, resolving or creating the
        /// prospect, then queueing the header, the lines and the collaborators. Transaction
        /// validation may change is_new_mode, location, voucher number and approval status. The
        /// queued list is finally handed to SaveTransactionList with the resulting approval status.
        /// </summary>
        internal static ABServiceRetObject ABCRM_SaveUpdate_Lead(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABCRMLead info)
        {
            if (info == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Invalid Input : info");

            AbCompanyGeneralSetup company_general_setup = ServerStatic.GetCompanyGeneralSetup(apiData);

            string sql_query_result = "";
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NotApplicable;

            string standard_currency_code = "NotApplicable";

            // The ref arguments let DataValidationTransaction assign the voucher number and
            // location and switch is_new_mode; every use below sees the values it leaves.
            // standard_currency_code is passed by ref, starting as "NotApplicable".
            ABGeneral.ABServiceRetObject serviceRetObj = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate, info.id,
            0, ref info.location.id, "", "", "", "", "", ref standard_currency_code, "", info.common_property, ref approval_status, ref info.voucher_number, info.attachments, lstSetData);

            if (serviceRetObj.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRetObj;

            // ref_no is checked through IsReferenceNoDuplicate with the voucher type, date,
            // location and the lead's own id.
            serviceRetObj = FABDataService.IsReferenceNoDuplicate(apiData, VType, info.ref_no, info.vdate, info.location.id, "", info.id);
            if (serviceRetObj.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRetObj;

            // On edit, the existing detail rows are deleted first. Because the delete is queued
            // before the inserts below, every line in item_detail is re-inserted, and lines the
            // client dropped disappear.
            if (is_new_mode == false)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteABCRMLeadDetail,
                  new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                  new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                  new QueryParamML(ParamTypeML.Guid, info.id)
                  ));
            }

            // When no valid prospect id is given, a prospect is found by phone or created.
            // info.prospect.id gets a new Guid first, so a created prospect and its mirrored
            // contact have a known id.
            if (AbValidateData.IsValidGUID(info.prospectID.id) == false)
            {
                info.prospect.id = Guid.NewGuid().ToString();

                // The phone lookup only runs for numbers of at least 10 characters. A shorter or
                // missing phone always leads to a new prospect.
                if (info.prospect.address.phone != null && info.prospect.address.phone != "" && info.prospect.address.phone.Length >= 10)
                {

                    DataSet dsTemp = FABDataService.GetMisc(apiData, "select ID from abcrm_mst_prospect " +
                        " where company_id = '" + apiData.company_id + "' " + " and phone = '" + EscapeSql(info.prospect.address.phone) + "' "
                        , DatabaseType.Online, out sql_query_result, true);

                    // A match reuses the first prospect in the company with that phone, and no new
                    // prospect is saved.
                    if (ABGeneral.AbValidateData.IsNotValidDataSet(dsTemp) == false) info.prospectID.id = ABConvert.ToString(dsTemp.Tables[0].Rows[0]["ID"]);
                }

                // The prospect is saved as new through its own method, which commits it and its
                // contact before the lead's statements are submitted. Its id then becomes the
                // lead's prospectID.
                if (AbValidateData.IsValidGUID(info.prospectID.id) == false)
                {
                    serviceRetObj = ABCRM_SaveUpdate_ProspectCustomer(apiData, AbMenuMaster.ProspectCustomer, true, info.prospect);
                    if (serviceRetObj.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRetObj;
                    info.prospectID.id = info.prospect.id;
                }
            }


            // Parameter order must match SaveEtABCRMLead. The stage code is mapped through
            // GetStatusID inline, and strings carry their column sizes, e.g. 500 for the
            // description.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtABCRMLead,
                 new QueryParamML(ParamTypeML.Guid, info.id),
                 new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                 new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                 new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                 new QueryParamML(ParamTypeML.Guid, info.location.id),
                 new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                 new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                 new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                 new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                 new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                 new QueryParamML(ParamTypeML.Date, info.vdate),
                 new QueryParamML(ParamTypeML.Guid, info.prospectID.id),
                 new QueryParamML(ParamTypeML.String, info.description, 500),
                 new QueryParamML(ParamTypeML.Decimal, info.expected_deal_value),
                 new QueryParamML(ParamTypeML.DateTime, info.expected_closure_date),
                 new QueryParamML(ParamTypeML.Guid, GetStatusID(apiData, AbMenuMaster.ABCRMTaskLeadStage, ABConvert.ToInt32(info.lead_stage.id))),
                 new QueryParamML(ParamTypeML.Guid, info.closure_reason.id),
                 new QueryParamML(ParamTypeML.String, info.closure_reason_remark, 200),

                 new QueryParamML(ParamTypeML.Guid, info.source.id),
                 new QueryParamML(ParamTypeML.Guid, info.partner.id),
                 new QueryParamML(ParamTypeML.Guid, info.owner.id),
                 new QueryParamML(ParamTypeML.String, info.utm_source, 20),
                 new QueryParamML(ParamTypeML.String, info.utm_medium, 20),
                 new QueryParamML(ParamTypeML.String, info.utm_campaign, 20),
                 new QueryParamML(ParamTypeML.String, info.utm_creative, 20),
                 new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                 new QueryParamML(ParamTypeML.String, info.from_source_id, 50),
                 new QueryParamML(ParamTypeML.String, info.from_source_name, 50),
                 new QueryParamML(ParamTypeML.String, info.ref_no, 30)
                 ));

            int line_num = 1; /// Start with 1 not 0 
            if (info.item_detail != null && info.item_detail.Count > 0)
            {
                // Each line is normalised before its values are read. line_num follows list order,
                // so the third line is stored as 3, and numbering starts fresh on every save
                // because the old rows were deleted.
                foreach (ABCRMLeadDetail row in info.item_detail)
                {
                    row.SetDefaultValuesAndCleanData();

                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtABCRMLeadDetail,
                         new QueryParamML(ParamTypeML.Guid, row.id),
                         new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                         new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                         new QueryParamML(ParamTypeML.Guid, info.id),
                         new QueryParamML(ParamTypeML.Guid, info.location.id),
                         new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                         new QueryParamML(ParamTypeML.Int, line_num),
                         new QueryParamML(ParamTypeML.Guid, row.item.id),
                         new QueryParamML(ParamTypeML.Guid, row.unit.id),
                         new QueryParamML(ParamTypeML.Decimal, row.qty),
                         new QueryParamML(ParamTypeML.Decimal, row.rate),
                         new QueryParamML(ParamTypeML.Decimal, row.amount),
                         new QueryParamML(ParamTypeML.Guid, row.attribute.sub_item.id),
                         new QueryParamML(ParamTypeML.Guid, row.attribute.attribute1.id),
                         new QueryParamML(ParamTypeML.Guid, row.attribute.attribute2.id),
                         new QueryParamML(ParamTypeML.Guid, row.attribute.attribute3.id),
                         new QueryParamML(ParamTypeML.Guid, row.attribute.attribute4.id),
                         new QueryParamML(ParamTypeML.Guid, row.attribute.attribute5.id),
                         new QueryParamML(ParamTypeML.String, row.remark, 250),
                         new QueryParamML(ParamTypeML.String, row.attribute.udf1, 50),
                         new QueryParamML(ParamTypeML.String, row.attribute.udf2, 50),
                         new QueryParamML(ParamTypeML.String, row.attribute.udf3, 50),
                         new QueryParamML(ParamTypeML.String, row.attribute.udf4, 50),
                         new QueryParamML(ParamTypeML.String, row.attribute.udf5, 50)
                         ));
                    line_num += 1;
                }
            }


            // The owner is always the first collaborator entry, with type Owner.
            List<ABCRMCollaborator> lstCollaborators = new List<ABCRMCollaborator>();
            lstCollaborators.Add(new ABCRMCollaborator(info.owner.id, ABCRM_Collaborator.Owner));

            // collaborators is a comma-separated list of contact ids, in the same form
            // GetCollaborators returns. Single quotes are stripped before splitting, and each
            // piece is added as a Collaborator. Example: "id1,id2" adds two entries after the
            // owner; ABCRM_SaveCollaborators later drops pieces that fail IsValidGUID.
            if (info.collaborators != null && info.collaborators.Trim() != "")
            {
                foreach (string s in info.collaborators.Replace("'","").Split(','))
                {
                    lstCollaborators.Add(new ABCRMCollaborator(s, ABCRM_Collaborator.Collaborator ));
                }
            }
            // This only queues statements into lstSetData; nothing is written until
            // SaveTransactionList.
            ABCRM_SaveCollaborators(apiData, VType, info.id, lstCollaborators, lstSetData);

            /// Update Approval Status in DataDemand Table 
            serviceRetObj = FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
            if (serviceRetObj.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRetObj;

            return ABGeneral.AbGeneralFunction.ReturnOK(serviceRetObj);
        }

        /// <summary>
        /// Reads a lead with its item lines for display. The header comes from the first row, and
        /// every row of the same table becomes one detail line, so each row is expected to carry
        /// both header and line columns. If edit rights fail, the lead is still returned, with the
        /// rights message in readonly_reason.
        /// </summary>
        internal static ABServiceRetObject ABCRM_Display_Lead(string id, AbMenuMaster vtype)
        {
            ABServiceRetObject serviceRet = new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "Error");
            if (id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Invalid Input : id");

            ABCRMLead obj_master = new ABGeneral.ABCRMLead();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(serviceRet, false);
                if (apiData == null) return serviceRet;
                // Display permission for the given vtype is checked before any data is read, and a
                // refusal is returned as is.
                serviceRet = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.Display);
                if (serviceRet.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRet;

                string sql_err_msg = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_Display_Lead,
                    out sql_err_msg, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(sql_err_msg)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, sql_err_msg);

                if (ABGeneral.ABConvert.IsEmptyDataSet(ds)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABNoRecordFound, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];

                obj_master.id = ABConvert.ToString(dr["id"]);
                obj_master.location.SetValue(dr["branch_id"], dr["branch_name"]);
                FABDataService.DisplayVoucherNumber(obj_master.voucher_number, dr);
                obj_master.vdate = ABConvert.ToDateTimeString(dr["vdate"]);
                obj_master.common_property = FABDataService.Display_CommonProperty(apiData, serviceRet, vtype, obj_master.id, 0,  dr);

                // References filled with an empty name, such as prospectID and lead_stage, carry
                // only their id or code. lead_stage holds the stage code, the same numeric form
                // the save maps through GetStatusID.
                obj_master.prospectID.SetValue(dr["contact_id"], "");
                obj_master.lead_stage.SetValue(dr["lead_stage_code"], "");
                obj_master.description = ABConvert.ToString(dr["description"]);
                obj_master.from_source_id = ABConvert.ToString(dr["from_source_id"]);
                obj_master.from_source_name = ABConvert.ToString(dr["from_source_name"]);
                obj_master.ref_no = ABConvert.ToString(dr["ref_no"]);
                obj_master.expected_deal_value = ABConvert.ToDouble(dr["expected_deal_value"]);
                obj_master.expected_closure_date = ABConvert.ToDateTimeString(dr["expected_closure_date"]);
                obj_master.closure_reason.SetValue(dr["closure_reason_id"], "");
                obj_master.closure_reason_remark = ABConvert.ToString(dr["closure_reason_remark"]);

                obj_master.source.SetValue(dr["source_id"], "");
                obj_master.partner.SetValue(dr["partner_id"], "");
                obj_master.owner.SetValue(dr["owner_id"], "");
                // Collaborators come from a separate query, as the same comma-separated id list
                // that ABCRM_SaveUpdate_Lead parses.
                obj_master.collaborators = GetCollaborators(apiData, id);

                obj_master.utm_source = ABConvert.ToString(dr["utm_source"]);
                obj_master.utm_medium = ABConvert.ToString(dr["utm_medium"]);
                obj_master.utm_campaign = ABConvert.ToString(dr["utm_campaign"]);
                obj_master.utm_creative = ABConvert.ToString(dr["utm_creative"]);

                // Every row, including the first, becomes a detail line, so a query returning one
                // row shows one line.
                foreach (DataRow dr_det in ds.Tables[0].Rows)
                {
                    ABCRMLeadDetail info_det = new ABGeneral.ABCRMLeadDetail();
                    info_det.id = ABConvert.ToString(dr_det["det_id"]);
                    info_det.item.SetValue(dr_det["item_id"], dr_det["item_name"]);
                    info_det.item_info = FABDataService.SetItemInfoForDisplay(apiData, dr_det, AbMenuMaster.Lead );
                    info_det.attribute.sub_item.SetValue(dr_det["sub_item_id"], dr_det["sub_item_name"]);
                    info_det.unit.SetValue(dr_det["unit_id"], dr_det["unit_name"]);
                    info_det.qty = ABConvert.ToDouble(dr_det["qty"]);
                    info_det.rate = ABConvert.ToDouble(dr_det["rate"]);
                    info_det.amount = ABConvert.ToDouble(dr_det["amount"]);
                    info_det.attribute.attribute1.SetValue(dr_det["attribute1_id"], dr_det["attribute1_name"]);
                    info_det.attribute.attribute2.SetValue(dr_det["attribute2_id"], dr_det["attribute2_name"]);
                    info_det.attribute.attribute3.SetValue(dr_det["attribute3_id"], dr_det["attribute3_name"]);
                    info_det.attribute.attribute4.SetValue(dr_det["attribute4_id"], dr_det["attribute4_name"]);
                    info_det.attribute.attribute5.SetValue(dr_det["attribute5_id"], dr_det["attribute5_name"]);
                    info_det.remark = ABConvert.ToString(dr_det["det_remark"]);
                    info_det.attribute.udf1 = ABConvert.ToString(dr_det["item_master_udf1"]);
                    info_det.attribute.udf2 = ABConvert.ToString(dr_det["item_master_udf2"]);
                    info_det.attribute.udf3 = ABConvert.ToString(dr_det["item_master_udf3"]);
                    info_det.attribute.udf4 = ABConvert.ToString(dr_det["item_master_udf4"]);
                    info_det.attribute.udf5 = ABConvert.ToString(dr_det["item_master_udf5"]);
                    obj_master.item_detail.Add(info_det);
                }
                
                // After the loop, the list-based SetItemInfoForDisplay overload runs over all the
                // lines with the lead's date.
                FABDataService.SetItemInfoForDisplay(apiData, null, obj_master.item_detail, AbMenuMaster.Lead, Guid.Empty, obj_master.vdate);

                obj_master.attachments = FABDataService.Display_DocumentAttachmentList(apiData, obj_master.id);

                /// Validate for Edit Rights 
                ABGeneral.ABServiceRetObject edit_rights_service_ret = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABGeneral.ABConvert.ToDateTimeFromString(obj_master.vdate), obj_master.id, 0, obj_master.location.id);
                // A failed rights check does not fail the display: its message goes into
                // readonly_reason and the lead is still returned through ReturnOK.
                if (edit_rights_service_ret.ReturnCode != APIReturnCode.ABErrorNoStrict) obj_master.common_property.readonly_reason = edit_rights_service_ret.Message;

                serviceRet.JsonDataTable = ABGeneral.ABConvert.ClassToJson(obj_master);
                return ABGeneral.AbGeneralFunction.ReturnOK(serviceRet);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "API: ABCRM_Display_Lead" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion Lead


        #region Customer Care Ticket 

        /// <summary>
        /// Validates and saves a customer care ticket and its collaborators. It follows the same
        /// order as ABCRM_SaveUpdate_Lead, but without the reference check, item lines or prospect
        /// step. The status code is mapped under CustomerCareTicketStatus.
        /// </summary>
        internal static ABServiceRetObject ABCRM_SaveUpdate_CustomerCareTicket(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABCRMCustomerCareTicket info)
        {
            if (info == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Invalid Input : info");
            AbCompanyGeneralSetup company_general_setup = ServerStatic.GetCompanyGeneralSetup(apiData);

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NotApplicable;

            string standard_currency_code = "NotApplicable";


            // Same ref contract as the lead save: voucher number, location, mode and approval
            // status may come back changed.
            ABGeneral.ABServiceRetObject serviceRetObj = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate, info.id,
            0, ref info.location.id, "", "", "", "", "", ref standard_currency_code, "", info.common_property, ref approval_status, ref info.voucher_number, info.attachments, lstSetData);

            if (serviceRetObj.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRetObj;

            // Parameter order must match SaveEtABCRMCustomerCareTicket. Urgency is written as its
            // integer value, and the status code is mapped inline through GetStatusID.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtABCRMCustomerCareTicket,
                 new QueryParamML(ParamTypeML.Guid, info.id),
                 new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                 new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                 new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                 new QueryParamML(ParamTypeML.Guid, info.location.id),
                 new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                 new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                 new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                 new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                 new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                 new QueryParamML(ParamTypeML.Date, info.vdate),
                 //11
                 new QueryParamML(ParamTypeML.Guid, info.customer.id),
                 new QueryParamML(ParamTypeML.String, info.subject, 100),
                 new QueryParamML(ParamTypeML.String, info.description, 200),
                 new QueryParamML(ParamTypeML.Int, info.urgency.GetHashCode()),
                 new QueryParamML(ParamTypeML.Guid, info.category.id),
                 new QueryParamML(ParamTypeML.Guid, info.sub_category.id),

                 new QueryParamML(ParamTypeML.Guid, info.product_group.id),
                 new QueryParamML(ParamTypeML.Guid, info.owner.id),
                 new QueryParamML(ParamTypeML.Guid, GetStatusID(apiData, AbMenuMaster.CustomerCareTicketStatus, ABConvert.ToInt32(info.status.id))),
                 new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                 new QueryParamML(ParamTypeML.Guid, info.project.id),
                 new QueryParamML(ParamTypeML.Guid, info.work_order.id),
                 new QueryParamML(ParamTypeML.Guid, info.site.id)
                 ));

            // Same collaborator handling as the lead save: the owner first, then the
            // comma-separated ids.
            List<ABCRMCollaborator> lstCollaborators = new List<ABCRMCollaborator>();
            lstCollaborators.Add(new ABCRMCollaborator(info.owner.id, ABCRM_Collaborator.Owner));

            if (info.collaborators != null && info.collaborators.Trim() != "")
            {
                foreach (string s in info.collaborators.Replace("'", "").Split(','))
                {
                    lstCollaborators.Add(new ABCRMCollaborator(s, ABCRM_Collaborator.Collaborator));
                }
            }
            ABCRM_SaveCollaborators(apiData, VType, info.id, lstCollaborators, lstSetData);

            /// Update Approval Status in DataDemand Table 
            serviceRetObj = FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
            if (serviceRetObj.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRetObj;

            return ABGeneral.AbGeneralFunction.ReturnOK(serviceRetObj);
        }

        /// <summary>
        /// Reads one customer care ticket for display after the display permission check.
        /// References here carry both ids and names from the joined columns, and status is filled
        /// with its code and name.
        /// </summary>
        internal static ABServiceRetObject ABCRM_Display_CustomerCareTicket(string id, AbMenuMaster vtype)
        {
            ABServiceRetObject serviceRet = new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "Error");
            if (id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Invalid Input : id");

            ABCRMCustomerCareTicket obj_master = new ABGeneral.ABCRMCustomerCareTicket();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(serviceRet, false);
                if (apiData == null) return serviceRet;
                serviceRet = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.Display);
                if (serviceRet.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRet;

                string sql_err_msg = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_Display_CustomerCareTicket,
                    out sql_err_msg, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(sql_err_msg)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, sql_err_msg);

                if (ABGeneral.ABConvert.IsEmptyDataSet(ds)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABNoRecordFound, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];

                obj_master.id = ABConvert.ToString(dr["id"]);
                obj_master.location.SetValue(dr["branch_id"], dr["branch_name"]);
                FABDataService.DisplayVoucherNumber(obj_master.voucher_number, dr);
                obj_master.vdate = ABConvert.ToDateTimeString(dr["vdate"]);
                obj_master.common_property = FABDataService.Display_CommonProperty(apiData, serviceRet, vtype, obj_master.id, 0, dr);
                
                obj_master.customer.SetValue(dr["customer_id"], dr["customer_name"]);
                obj_master.subject = ABConvert.ToString(dr["subject"]);
                obj_master.description = ABConvert.ToString(dr["description"]);
                obj_master.urgency = (ABCustomerCareUrgency)ABConvert.ToInt32(dr["urgency"]);
                obj_master.category.SetValue(dr["category_id"], dr["category_name"]);
                obj_master.sub_category.SetValue(dr["sub_category_id"], dr["sub_category_name"]);
                obj_master.product_group.SetValue(dr["product_group_id"], dr["product_group_name"]);
                obj_master.owner.SetValue(dr["owner_id"], dr["owner_name"]);
                obj_master.collaborators = GetCollaborators(apiData, id);
                obj_master.status.SetValue(dr["status_code"], dr["status_name"]);
                obj_master.project.SetValue(dr["project_id"], dr["project_name"]);
                obj_master.work_order.SetValue(dr["work_order_id"], dr["work_order_name"]);
                obj_master.site.SetValue(dr["site_id"], dr["site_name"]);

                obj_master.attachments = FABDataService.Display_DocumentAttachmentList(apiData, obj_master.id);

                /// Validate for Edit Rights 
                ABGeneral.ABServiceRetObject edit_rights_service_ret = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABGeneral.ABConvert.ToDateTimeFromString(obj_master.vdate), obj_master.id, 0, obj_master.location.id);
                if (edit_rights_service_ret.ReturnCode != APIReturnCode.ABErrorNoStrict) obj_master.common_property.readonly_reason = edit_rights_service_ret.Message;

                serviceRet.JsonDataTable = ABGeneral.ABConvert.ClassToJson(obj_master);
                return ABGeneral.AbGeneralFunction.ReturnOK(serviceRet);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "API: ABCRM_Display_CustomerCareTicket" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion


        #region Task 

        /// <summary>
        /// Reads a task for display after the permission check, using only the first row.
        /// task_type, owner, project, site, stage and activity come back with ids only, and
        /// priority and status are cast from their stored integers.
        /// </summary>
        internal static ABServiceRetObject ABCRM_Display_Task(string id, AbMenuMaster vtype)
        {
            ABServiceRetObject serviceRet = new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "Error");
            if (id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Invalid Input : id");

            ABCRMTask obj_master = new ABGeneral.ABCRMTask();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(serviceRet, false);
                if (apiData == null) return serviceRet;
                serviceRet = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.Display);
                if (serviceRet.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRet;

                string sql_err_msg = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_Display_Task,
                    out sql_err_msg, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(sql_err_msg)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, sql_err_msg);

                if (ABGeneral.ABConvert.IsEmptyDataSet(ds)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABNoRecordFound, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];

                obj_master.id = ABConvert.ToString(dr["id"]);
                obj_master.location.SetValue(dr["branch_id"], dr["branch_name"]);
                FABDataService.DisplayVoucherNumber(obj_master.voucher_number, dr);
                obj_master.vdate = ABConvert.ToDateTimeString(dr["vdate"]);
                obj_master.common_property = FABDataService.Display_CommonProperty(apiData, serviceRet, vtype, obj_master.id, 0, dr);

                obj_master.title = ABConvert.ToString(dr["title"]);
                obj_master.description = ABConvert.ToString(dr["description"]);
                obj_master.task_type.SetValue(dr["task_type_id"], "");
                obj_master.start_datetime = ABConvert.ToDateTimeString(dr["start_datetime"]);
                obj_master.due_datetime = ABConvert.ToDateTimeString(dr["due_datetime"]);
                obj_master.owner.SetValue(dr["owner_id"], "");
                obj_master.project.SetValue(dr["project_id"], "");
                obj_master.site.SetValue(dr["site_id"], "");
                obj_master.stage.SetValue(dr["stage_id"], "");
                obj_master.activity.SetValue(dr["activity_id"], "");
                obj_master.related_to_id = ABConvert.ToString(dr["related_to_id"]);
                obj_master.related_to_type = (ABCRMRelatedToType)ABConvert.ToInt32(dr["related_to_type"]);
                obj_master.priority = (ABTaskPriority)ABConvert.ToInt32(dr["priority"]);
                obj_master.status = (ABTaskStatus)ABConvert.ToInt32(dr["status"]);
                obj_master.collaborators = GetCollaborators(apiData, id);
                obj_master.attachments = FABDataService.Display_DocumentAttachmentList(apiData, obj_master.id);

                /// Validate for Edit Rights 
                ABGeneral.ABServiceRetObject edit_rights_service_ret = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABGeneral.ABConvert.ToDateTimeFromString(obj_master.vdate), obj_master.id, 0, obj_master.location.id);
                if (edit_rights_service_ret.ReturnCode != APIReturnCode.ABErrorNoStrict) obj_master.common_property.readonly_reason = edit_rights_service_ret.Message;

                serviceRet.JsonDataTable = ABGeneral.ABConvert.ClassToJson(obj_master);
                return ABGeneral.AbGeneralFunction.ReturnOK(serviceRet);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "API: ABCRM_Display_Task" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads an appointment into an ABCRMTask, the same type the task display uses, but from
        /// the ABCRM_Display_Appointment query. Project, site, stage and activity are not read;
        /// ABCRM_SaveUpdate_Appointment does not store them either.
        /// </summary>
        internal static ABServiceRetObject ABCRM_Display_Appointment(string id, AbMenuMaster vtype)
        {
            ABServiceRetObject serviceRet = new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "Error");
            if (id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Invalid Input : id");

            ABCRMTask obj_master = new ABGeneral.ABCRMTask();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(serviceRet, false);
                if (apiData == null) return serviceRet;
                serviceRet = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.Display);
                if (serviceRet.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRet;

                string sql_err_msg = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_Display_Appointment,
                    out sql_err_msg, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(sql_err_msg)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, sql_err_msg);

                if (ABGeneral.ABConvert.IsEmptyDataSet(ds)) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABNoRecordFound, "No Record Found");

                DataRow dr = ds.Tables[0].Rows[0];

                obj_master.id = ABConvert.ToString(dr["id"]);
                obj_master.location.SetValue(dr["branch_id"], dr["branch_name"]);
                FABDataService.DisplayVoucherNumber(obj_master.voucher_number, dr);
                obj_master.vdate = ABConvert.ToDateTimeString(dr["vdate"]);
                obj_master.common_property = FABDataService.Display_CommonProperty(apiData, serviceRet, vtype, obj_master.id, 0, dr);

                obj_master.title = ABConvert.ToString(dr["title"]);
                obj_master.description = ABConvert.ToString(dr["description"]);
                obj_master.task_type.SetValue(dr["task_type_id"], "");
                obj_master.start_datetime = ABConvert.ToDateTimeString(dr["start_datetime"]);
                obj_master.due_datetime = ABConvert.ToDateTimeString(dr["due_datetime"]);
                obj_master.owner.SetValue(dr["owner_id"], "");
                
                obj_master.related_to_id = ABConvert.ToString(dr["related_to_id"]);
                obj_master.related_to_type = (ABCRMRelatedToType)ABConvert.ToInt32(dr["related_to_type"]);
                obj_master.priority = (ABTaskPriority)ABConvert.ToInt32(dr["priority"]);
                obj_master.status = (ABTaskStatus)ABConvert.ToInt32(dr["status"]);
                obj_master.collaborators = GetCollaborators(apiData, id);
                obj_master.attachments = FABDataService.Display_DocumentAttachmentList(apiData, obj_master.id);

                /// Validate for Edit Rights 
                ABGeneral.ABServiceRetObject edit_rights_service_ret = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABGeneral.ABConvert.ToDateTimeFromString(obj_master.vdate), obj_master.id, 0, obj_master.location.id);
                if (edit_rights_service_ret.ReturnCode != APIReturnCode.ABErrorNoStrict) obj_master.common_property.readonly_reason = edit_rights_service_ret.Message;

                serviceRet.JsonDataTable = ABGeneral.ABConvert.ClassToJson(obj_master);
                return ABGeneral.AbGeneralFunction.ReturnOK(serviceRet);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.ABError, "API: ABCRM_Display_Appointment" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds the comma-separated list of contact ids stored with type Collaborator for one
        /// record, so the owner row (type Owner) is left out. Example: rows with ids A and B give
        /// "A,B," in the loop and "A,B" once the trailing comma is removed. An invalid dataset
        /// returns an empty string.
        /// </summary>
        private static string GetCollaborators(APIExtendedData apiData, string vid)
        {
            string sql = "";
           
            sql = "select abcrm_collaborators.contact_id, abcrm_mst_contact.name as contact_name  " +
            " from abcrm_collaborators " +
            " left outer join abcrm_mst_contact on abcrm_mst_contact.id = abcrm_collaborators.contact_id " +
            " where vid = '" + EscapeSql(vid) + "' and type = " + ABCRM_Collaborator.Collaborator.GetHashCode();

            string sql_err_msg;
            DataSet dsTemp = FABDataService.GetMisc(apiData, sql, DatabaseType.Online, out sql_err_msg, true);
            if (AbValidateData.IsNotValidDataSet(dsTemp)) return "";

            string result = "";
            foreach (DataRow dr in dsTemp.Tables[0].Rows)
            {
                result += ABConvert.ToString(dr["contact_id"]) +",";
            }
            // Removes the trailing comma, which relies on the loop having appended at least one
            // entry.
            result = result.Remove(result.Length - 1);
            return result;
        }

        /// <summary>
        /// Queues a replacement of a record's collaborator list. It first deletes all rows for vid
        /// within the enterprise and company, then inserts one row per entry whose id is a valid
        /// Guid. Nothing runs here; the caller executes lstSetData. The delete is queued first so
        /// it clears only the earlier rows, and each insert gets a new Guid as its own row id.
        /// </summary>
        internal static void ABCRM_SaveCollaborators(APIExtendedData apiData, AbMenuMaster VType, string vid, List<ABCRMCollaborator> contact_list, List<SetDataInfo> lstSetData)
        {
            /// Delete 
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteCollaborators,
                  new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                  new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                  new QueryParamML(ParamTypeML.Guid, vid)
                  ));

            /// Insert 
            foreach (ABCRMCollaborator info_c in contact_list)
            {
                // Entries that fail IsValidGUID are skipped without an error, so a bad id in the
                // list is simply not stored.
                if (AbValidateData.IsValidGUID(info_c.id))
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveCollaborators,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, vid),
                    new QueryParamML(ParamTypeML.Guid, info_c.id),
                    new QueryParamML(ParamTypeML.Int, info_c.type.GetHashCode())
                    ));
                }
            }
        }

        /// <summary>
        /// Validates and saves a task and its collaborators, in the same order as the lead save.
        /// stage.id and activity.id are sent as Guid parameters directly, not through GetStatusID.
        /// standard_currency_code is passed by ref starting as "INR".
        /// </summary>
        internal static ABServiceRetObject ABCRM_SaveUpdate_Task(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABCRMTask info)
        {
            if (info == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Invalid Input : info");
            AbCompanyGeneralSetup company_general_setup = ServerStatic.GetCompanyGeneralSetup(apiData);

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NotApplicable;

            string standard_currency_code = "INR";

            ABGeneral.ABServiceRetObject serviceRetObj = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate, info.id,
            0, ref info.location.id, "", "", "", "", "", ref standard_currency_code, "", info.common_property, ref approval_status, ref info.voucher_number, info.attachments, lstSetData);

            if (serviceRetObj.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRetObj;

            // Parameter order must match SaveEtABCRMTask; the inline numbers mark parameter
            // positions.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtABCRMTask,
                 new QueryParamML(ParamTypeML.Guid, info.id),
                 new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                 new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                 new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                 new QueryParamML(ParamTypeML.Guid, info.location.id),
                 new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                 new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                 new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                 new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                 new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                 new QueryParamML(ParamTypeML.Date, info.vdate),
                 //11
                 new QueryParamML(ParamTypeML.String, info.title, 100),
                 new QueryParamML(ParamTypeML.String, info.description, 200),
                 new QueryParamML(ParamTypeML.Guid, info.task_type.id),
                 new QueryParamML(ParamTypeML.DateTime, info.start_datetime),
                 new QueryParamML(ParamTypeML.DateTime, info.due_datetime),

                 new QueryParamML(ParamTypeML.Int, info.priority.GetHashCode()),
                 new QueryParamML(ParamTypeML.Guid, info.owner.id),
                 new QueryParamML(ParamTypeML.Guid, info.related_to_id),
                 new QueryParamML(ParamTypeML.Int, info.related_to_type.GetHashCode()),
                 new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),//20
                 new QueryParamML(ParamTypeML.Int, info.status.GetHashCode()),
                 new QueryParamML(ParamTypeML.Guid, info.project.id),//22
                 new QueryParamML(ParamTypeML.Guid, info.site.id),
                 new QueryParamML(ParamTypeML.Guid, info.stage.id),
                 new QueryParamML(ParamTypeML.Guid, info.activity.id)//25
                 ));
            
            List<ABCRMCollaborator> lstCollaborators = new List<ABCRMCollaborator>();
            lstCollaborators.Add(new ABCRMCollaborator(info.owner.id, ABCRM_Collaborator.Owner));

            if (info.collaborators != null && info.collaborators.Trim() != "")
            {
                foreach (string s in info.collaborators.Replace("'", "").Split(','))
                {
                    lstCollaborators.Add(new ABCRMCollaborator(s, ABCRM_Collaborator.Collaborator));
                }
            }
            ABCRM_SaveCollaborators(apiData, VType, info.id, lstCollaborators, lstSetData);

            /// Update Approval Status in DataDemand Table 
            serviceRetObj = FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
            if (serviceRetObj.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRetObj;

            return ABGeneral.AbGeneralFunction.ReturnOK(serviceRetObj);
        }

        /// <summary>
        /// Saves an appointment much like a task, with two differences. A due time that converts to
        /// DBMinimumDate is computed from the start time and duration. Project, site, stage and
        /// activity are not stored.
        /// </summary>
        internal static ABServiceRetObject ABCRM_SaveUpdate_Appointment(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABCRMTask info)
        {
            if (info == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.ABBadRequest, "Invalid Input : info");
            AbCompanyGeneralSetup company_general_setup = ServerStatic.GetCompanyGeneralSetup(apiData);

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.NotApplicable;

            string standard_currency_code = "INR";

            ABGeneral.ABServiceRetObject serviceRetObj = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate, info.id,
            0, ref info.location.id, "", "", "", "", "", ref standard_currency_code, "", info.common_property, ref approval_status, ref info.voucher_number, info.attachments, lstSetData);

            if (serviceRetObj.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRetObj;

            /// o Set Due Datetime as Start Datetime + Duration (if not already set )
            if (ABConvert.ToDateTimeFromString(info.due_datetime) == ABConvert.DBMinimumDate)
            {
                info.due_datetime = ABConvert.ToDateTimeString( ABConvert.ToDateTimeFromString(info.start_datetime).AddHours(info.duration_hour).AddMinutes(info.duration_minute)    );
            }

            // Same parameters as the task save up to status, without the project, site, stage and
            // activity ids.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtABCRMAppointment,
                new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.location.id),
                new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                new QueryParamML(ParamTypeML.Date, info.vdate),
                //11
                new QueryParamML(ParamTypeML.String, info.title, 100),
                new QueryParamML(ParamTypeML.String, info.description, 200),
                new QueryParamML(ParamTypeML.Guid, info.task_type.id),
                new QueryParamML(ParamTypeML.DateTime, info.start_datetime),
                new QueryParamML(ParamTypeML.DateTime, info.due_datetime),

                new QueryParamML(ParamTypeML.Int, info.priority.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, info.owner.id),
                new QueryParamML(ParamTypeML.Guid, info.related_to_id),
                new QueryParamML(ParamTypeML.Int, info.related_to_type.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),//20
                new QueryParamML(ParamTypeML.Int, info.status.GetHashCode())
                 ));

            List<ABCRMCollaborator> lstCollaborators = new List<ABCRMCollaborator>();
            lstCollaborators.Add(new ABCRMCollaborator(info.owner.id, ABCRM_Collaborator.Owner));

            if (info.collaborators != null && info.collaborators.Trim() != "")
            {
                foreach (string s in info.collaborators.Replace("'", "").Split(','))
                {
                    lstCollaborators.Add(new ABCRMCollaborator(s, ABCRM_Collaborator.Collaborator));
                }
            }
            ABCRM_SaveCollaborators(apiData, VType, info.id, lstCollaborators, lstSetData);

            /// Update Approval Status in DataDemand Table 
            serviceRetObj = FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
            if (serviceRetObj.ReturnCode != APIReturnCode.ABErrorNoStrict) return serviceRetObj;

            return ABGeneral.AbGeneralFunction.ReturnOK(serviceRetObj);
        }


        #endregion 

        /// <summary>
        /// Converts any value to text with ABConvert.ToString and escapes it with
        /// MySqlHelper.EscapeString for use inside single-quoted MySQL literals. Every call in this
        /// file places the result between quotes.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return MySqlHelper.EscapeString(ABConvert.ToString(value));
        }
    }

}
