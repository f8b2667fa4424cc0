/*
 * Saves support tickets to the Support database and sends status notices by SMS or WhatsApp.
 * support_SaveSupportTicket validates a ticket and reads the enterprise's phone, first name and
 * suggested manager from the Static database. It then fetches a ticket number and queues a ticket
 * row, plus an action row for any status other than New, for a single SetData call.
 * support_SaveSupportTicketFromPhone builds a New ticket from a phone number, resolves enterprise,
 * user and company from ent_user, and passes the ticket to support_SaveSupportTicket. Notices go
 * out only for non-New statuses, and only after the write returns OK.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using ABGeneral;
using System.Collections.Generic;
using System.Reflection;
using SendGrid;
using SendGrid.Helpers.Mail;
using System.Dynamic;

namespace ABServer
{
    internal static partial class FABInternalCRMService
    {
        /// <summary>
        /// Returns the SetData result with IDValue set to the new ticket's GUID and JsonDataTable
        /// set to its ticket number. Validation failures and exceptions return early without those
        /// two fields.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject support_SaveSupportTicket(string user_id, string blank_enterprise_phone_no, ABGeneral.AbISupportTicket support_ticket)
        {
            // Only null is rejected here, so an empty user_id passes and is written as the
            // ticket's user.
            if (user_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : user_id");
            }
            if (support_ticket == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : support_ticket");
            }

            ABServiceRetObject retval = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // IsValid's result replaces the Error default. Any code other than OK is returned
            // unchanged, before any database access.
            retval = support_ticket.IsValid(AbMenuMaster.SupportTicket_SaveSupportTicket, false);
            if (retval.ReturnCode != APIReturnCode.OK)
            {
                return retval;
            }


            try
            {

                string return_message = string.Empty;
                string user_phone_no = string.Empty;
                string first_name = string.Empty;
                DataSet queryResult = DataAccess.GetData(null,
                    DatabaseType.Static, DataAccess.GetQuerySubType.GetEnterpriseInfoInSupportTicket, out return_message,
                    new QueryParamML(ParamTypeML.Guid, support_ticket.enterprise_id));

                // The row counts only when no error message came back and the set holds data.
                // Otherwise user_phone_no stays empty, which later suppresses every notice.
                if (string.IsNullOrWhiteSpace(return_message) && !ABConvert.IsEmptyDataSet(queryResult))
                {
                    DataRow row = queryResult.Tables[0].Rows[0];
                    user_phone_no = ABConvert.ToString(row["phone_no"]);
                    first_name = ABConvert.ToString(row["first_name"]);
                    // The suggested manager fills manager_id only when the ticket's manager_id is
                    // not a valid GUID and the enterprise is not the fixed id used by the phone
                    // path.
                    if (support_ticket.enterprise_id != "3d1d603d-c3c7-4401-ba8b-6390399e7a91" && !AbValidateData.IsValidGUID(support_ticket.manager_id)) support_ticket.manager_id = ABConvert.ToString(row["suggested_manager_id"]);
                }

                // The number falls back to 1 when the query yields no valid set. return_message is
                // reused here, so the enterprise lookup's message is overwritten.
                int ticket_no = 1;
                DataSet queryResult2 = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetSupportTicketNumber, out return_message, new QueryParamML(ParamTypeML.String, ""));
                if (!AbValidateData.IsNotValidDataSet(queryResult2))
                {
                    ticket_no = ABConvert.ToInt32(queryResult2.Tables[0].Rows[0]["ticket_no"]);
                }

                List<SetDataInfo> setDataInfoList = new List<SetDataInfo>();
                // The same GUID keys the ticket row and its action row, and is returned to the
                // caller as IDValue.
                Guid ticket_id = Guid.NewGuid();

                // The ticket phone is prefixed to the description: phone 12345 with description
                // "App crash" is stored as "12345 App crash". The same phone also fills
                // blank_enterprise_phone_no when the caller left it blank.
                if (!string.IsNullOrWhiteSpace(support_ticket.phone_no))
                {
                    support_ticket.description = support_ticket.phone_no + " " + support_ticket.description;
                    if (string.IsNullOrWhiteSpace(blank_enterprise_phone_no)) blank_enterprise_phone_no = support_ticket.phone_no;
                }
                // LeftString cuts the subject to 100 characters. file_name and
                // blank_enterprise_phone_no are passed with lengths 50 and 20.
                setDataInfoList.Add(new SetDataInfo(
                    DatabaseType.Support, DataAccess.SetQuerySubType.SaveSupportTicket,
                    new QueryParamML(ParamTypeML.Guid, ticket_id),
                        new QueryParamML(ParamTypeML.TimeStamp, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, support_ticket.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, support_ticket.company_id),
                        new QueryParamML(ParamTypeML.Guid, user_id),
                        new QueryParamML(ParamTypeML.String, ABConvert.LeftString(support_ticket.subject, 100)),
                        new QueryParamML(ParamTypeML.Int, (int)support_ticket.modules),
                        new QueryParamML(ParamTypeML.Int, (int)support_ticket.category),
                        new QueryParamML(ParamTypeML.String, support_ticket.description),
                        new QueryParamML(ParamTypeML.Int, (int)support_ticket.type),
                        new QueryParamML(ParamTypeML.Int, (int)support_ticket.status),
                        new QueryParamML(ParamTypeML.Int, (int)support_ticket.application),
                        new QueryParamML(ParamTypeML.Int, support_ticket.duration),
                        new QueryParamML(ParamTypeML.Int, ticket_no),
                        new QueryParamML(ParamTypeML.String, support_ticket.file_name, 50),
                        new QueryParamML(ParamTypeML.Binary, support_ticket.attachment),
                        new QueryParamML(ParamTypeML.DateTime, support_ticket.prefered_datetime),
                        new QueryParamML(ParamTypeML.DateTime, support_ticket.target_datetime),
                        new QueryParamML(ParamTypeML.Guid, support_ticket.manager_id),
                        new QueryParamML(ParamTypeML.String, blank_enterprise_phone_no, 20),
                        new QueryParamML(ParamTypeML.Int, (int)support_ticket.prefered_language),
                        new QueryParamML(ParamTypeML.DateTime, support_ticket.prefered_datetime_upto)));

                // For any status but New, an action row for the same ticket_id is queued and both
                // rows are written in this branch, so retval holds the write result before notices
                // are chosen.
                if (support_ticket.status != ABSupportStatus.New)
                {
                    setDataInfoList.Add(new SetDataInfo(DatabaseType.Support,
                        DataAccess.SetQuerySubType.SaveSupportTicketAction,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.TimeStamp, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, ticket_id),
                        new QueryParamML(ParamTypeML.String, support_ticket.closure_remark, 200),
                        new QueryParamML(ParamTypeML.Int, (int)support_ticket.status),
                        new QueryParamML(ParamTypeML.String, support_ticket.closure_remark, 200),
                        new QueryParamML(ParamTypeML.String, user_id),
                        new QueryParamML(ParamTypeML.DateTime, support_ticket.prefered_datetime),
                        new QueryParamML(ParamTypeML.Int, (int)support_ticket.application),
                        new QueryParamML(ParamTypeML.Int, (int)support_ticket.type),
                        new QueryParamML(ParamTypeML.Int, (int)support_ticket.duration),
                        new QueryParamML(ParamTypeML.DateTime, support_ticket.target_datetime)));

                    retval = DataAccess.SetData(null, setDataInfoList);
                    // Notices go only to the enterprise's phone from the lookup above, not to a
                    // phone supplied on the ticket, and only after the ticket is stored.
                    if (retval.ReturnCode == APIReturnCode.OK && !string.IsNullOrWhiteSpace(user_phone_no))
                    {
                        // template is filled by GetSMSString through its out parameter and passed
                        // on to SendGenericSMS.
                        string sms = "";
                        string template = "";
                        // Closed passes name, number and ticket id. Resolved, Escalated and
                        // InProgress pass name and number. Open passes only the name.
                        if (support_ticket.status == ABSupportStatus.Closed)
                            sms = ABEmailUtility.GetSMSString(ABSMSType.SMS_CRM_TICKETCLOSE, out template, first_name, ticket_no, ticket_id);
                        else if (support_ticket.status == ABSupportStatus.Resolved)
                            sms = ABEmailUtility.GetSMSString(ABSMSType.SMS_CRM_TICKETRESOLVE, out template, first_name, ticket_no);
                        else if (support_ticket.status == ABSupportStatus.Escalated)
                            sms = ABEmailUtility.GetSMSString(ABSMSType.SMS_CRM_TICKETESCALATE, out template, first_name, ticket_no);
                        else if (support_ticket.status == ABSupportStatus.InProgress)
                            sms = ABEmailUtility.GetSMSString(ABSMSType.SMS_CRM_TICKETCONFIRMED, out template, first_name, ticket_no);
                        else if (support_ticket.status == ABSupportStatus.Open)
                            sms = ABEmailUtility.GetSMSString(ABSMSType.SMS_CRM_TICKETGENERATED, out template, first_name);
                        else
                        {
                            // Any other non-New status gets this fixed acknowledgement text, sent
                            // by WhatsApp only. sms is cleared afterwards so the SMS step below is
                            // skipped.
                            sms = $"Dear Sir/ Ma'am{Environment.NewLine}{Environment.NewLine}Greetings of the day!{Environment.NewLine}We acknowledged the request for support, your support ticket no is {ticket_no}.{Environment.NewLine}Our executive will get in touch with you within 24 working hours{Environment.NewLine}Feel free to contact us on 000-0000-0000 between 10 AM to 7 PM from Monday to Saturday.{Environment.NewLine}Thanks for your patience.{Environment.NewLine}Team Calveria";
                            ABEmailUtility.SendWhatsAppMessage(null, user_phone_no, sms, ABMessageType.SMS_Alert, null);
                            sms = "";
                        }

                        if (!string.IsNullOrWhiteSpace(sms))
                        {
                            // A transactional SMS goes to the enterprise phone from the lookup.
                            ABEmailUtility.SendGenericSMS(null, user_phone_no, sms, ABMessageType.SMS_Transactional, template, true);
                            // The ticket's own phone gets a WhatsApp copy only when it has at
                            // least 10 characters and differs from the enterprise phone.
                            if (!string.IsNullOrEmpty(support_ticket.phone_no) && support_ticket.phone_no.Length >= 10 && support_ticket.phone_no != user_phone_no)
                            {
                                ABEmailUtility.SendWhatsAppMessage(null, support_ticket.phone_no, sms, ABMessageType.SMS_Alert, null);
                            }
                        }

                    }

                }


                // The ticket and its optional action row are written in one SetData call. For a
                // status other than New the write happens above, before any notice is sent.
                if (support_ticket.status == ABSupportStatus.New)
                    retval = DataAccess.SetData(null, setDataInfoList);
                // Both fields are set on whatever SetData returned, whether or not the write
                // succeeded.
                retval.IDValue = ticket_id.ToString();
                retval.JsonDataTable = ticket_no.ToString();


                return retval;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as Error with the method name and message.
                // Any rows already written by SetData are not reversed here.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "API: support_SaveSupportTicket" + Environment.NewLine + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Needs only a phone number; issue, when not blank, becomes the description, otherwise
        /// "Support Required" is used.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject support_SaveSupportTicketFromPhone(string phone_no, string contact_person, string issue = "")
        {

            string return_message = "";


            // The phone is escaped with MySqlHelper.EscapeString and a null phone becomes an empty
            // string. company_id comes from a subquery limited to one company of that enterprise.
            DataSet queryResult = FABDataService.GetMisc(null, "select enterprise_id,id as user_id,   (select id from ent_company where enterprise_id = u.enterprise_id limit 1) as company_id  from ent_user u  where u.phone_no = '" + MySqlHelper.EscapeString(phone_no ?? "") + "'", DatabaseType.Static, out return_message, true);
            string user_id = "";


            AbISupportTicket support_ticket = new AbISupportTicket();
            support_ticket.application = ABApplicationType.MobileApp;
            support_ticket.category = ABSupportCategory.New;
            support_ticket.phone_no = phone_no;
            support_ticket.description = (!string.IsNullOrWhiteSpace(issue)) ? issue : "Support Required";
            // Only the first matching user row is used when several users share the phone.
            if (!AbValidateData.IsNotValidDataSet(queryResult))
            {
                DataRow row = queryResult.Tables[0].Rows[0];
                support_ticket.enterprise_id = ABConvert.ToString(row["enterprise_id"]);
                user_id = ABConvert.ToString(row["user_id"]);
                support_ticket.company_id = ABConvert.ToString(row["company_id"]);
            }
            else
            {
                // With no matching user, the ticket falls back to the fixed enterprise id with an
                // empty company, and user_id stays empty.
                support_ticket.enterprise_id = "3d1d603d-c3c7-4401-ba8b-6390399e7a91";
                support_ticket.company_id = "";
            }
            support_ticket.modules = AbCommunicationModule.AccountingModule;
            // The preferred window runs from now to two hours later, for example 10:00 to 12:00.
            support_ticket.prefered_datetime = ABConvert.ToDateTimeString(DateTime.Now);
            support_ticket.prefered_datetime_upto = ABConvert.ToDateTimeString(DateTime.Now.AddHours(2));
            support_ticket.subject = "Support Required";
            support_ticket.type = ABSupportType.Service;
            // Status New means the save method writes only the ticket row, at its end, and sends
            // no notice.
            support_ticket.status = ABSupportStatus.New;
            support_ticket.prefered_language = AbSupportTicketLanguage.English;

            // The phone is passed as blank_enterprise_phone_no only for the fixed enterprise id,
            // whether it came from the fallback or the lookup. Otherwise "" is passed, and the
            // save method fills it from support_ticket.phone_no when that phone is not blank.
            return FABInternalCRMService.support_SaveSupportTicket(user_id, support_ticket.enterprise_id == "3d1d603d-c3c7-4401-ba8b-6390399e7a91" ? phone_no : "", support_ticket);


        }

    }

}
