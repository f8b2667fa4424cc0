using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The vendor's own CRM (support database: ab_accounts and its communications, feedback
    /// schedules) and the partner details kept with an enterprise.
    /// </summary>
    internal static partial class FABInternalCRMService
    {
        /// <summary>
        /// The contact and address of a partner enterprise (ent_partner_extension, one row per
        /// enterprise: replaced on save).
        /// </summary>
        internal static ABServiceRetObject SavePartnerExtendedInfo(AbIPartnerExtension info, List<SetDataInfo> lstSetData)
        {
            if (info == null || !AbValidateData.IsValidGUID(info.id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : partner id");
            }
            lstSetData.Add(FABDataService.MiscSet(DatabaseType.Static, "delete from ent_partner_extension where id = @1", new QueryParamML(ParamTypeML.Guid, info.id)));
            lstSetData.Add(FABDataService.MiscSet(DatabaseType.Static,
                "insert into ent_partner_extension (id, updated_at, first_name, last_name, email, primary_phone, company_name, city, state, country, pincode, longitude, latitude) values (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, @12, @13)",
                new QueryParamML(ParamTypeML.Guid, info.id), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.String, info.first_name, 100),
                new QueryParamML(ParamTypeML.String, info.last_name, 100), new QueryParamML(ParamTypeML.String, info.email, 100), new QueryParamML(ParamTypeML.String, info.primary_phone, 50),
                new QueryParamML(ParamTypeML.String, info.company_name, 200), new QueryParamML(ParamTypeML.String, info.city, 100), new QueryParamML(ParamTypeML.String, info.state, 100),
                new QueryParamML(ParamTypeML.String, info.country, 100), new QueryParamML(ParamTypeML.String, info.pincode, 20), new QueryParamML(ParamTypeML.String, info.longitude, 50),
                new QueryParamML(ParamTypeML.String, info.latitude, 50)));
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// One contact with an account of the CRM (call, WhatsApp, mail): its outcome, what comes
        /// next and when (ab_accounts_communication).
        /// </summary>
        internal static ABServiceRetObject SaveAccountCommunication(ABAccountsCommunication info)
        {
            if (info == null || info.accounts_id == 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : accounts_id");
            }
            if (!AbValidateData.IsValidGUID(info.id)) info.id = Guid.NewGuid().ToString();
            return DataAccess.SetData(null, new List<SetDataInfo> { FABDataService.MiscSet(DatabaseType.Support,
                "insert into ab_accounts_communication (id, updated_at, accounts_id, dated, comm_mode, comm_outcome, closure_reason, not_contactable_reason, probablity, remark, schedule_date, user_id) values (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, @12)",
                new QueryParamML(ParamTypeML.Guid, info.id), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Int, info.accounts_id),
                new QueryParamML(ParamTypeML.DateTime, string.IsNullOrWhiteSpace(info.dated) ? DateTime.Now : ABConvert.ToDateTime(info.dated)),
                new QueryParamML(ParamTypeML.Int, info.comm_mode.GetHashCode()), new QueryParamML(ParamTypeML.Int, info.comm_outcome.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, info.closure_reason.GetHashCode()), new QueryParamML(ParamTypeML.Int, info.not_contactable_reason.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, info.probablity.GetHashCode()), new QueryParamML(ParamTypeML.Text, info.remark),
                new QueryParamML(ParamTypeML.DateTime, info.schedule_date), new QueryParamML(ParamTypeML.Guid, info.user_id)) });
        }

        /// <summary>
        /// A lead of the CRM (an enquiry of the web site, the chatbot): a new account, or, when the
        /// phone or mail is already an account and repeat_enquiry_as_remark is set, a remark on it.
        /// </summary>
        internal static ABServiceRetObject SaveLead(ABAccountsInfo info, bool repeat_enquiry_as_remark)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: account");
            }
            if (repeat_enquiry_as_remark && !string.IsNullOrWhiteSpace(info.phone_no))
            {
                string error;
                DataSet ds = FABDataService.GetMiscParam(null, "select * from ab_accounts where phone_no like @1 or (@2 <> '' and email_id = @2) limit 1", DatabaseType.Support, out error,
                    new QueryParamML(ParamTypeML.String, "%" + ABConvert.RightString(info.phone_no, 10)), new QueryParamML(ParamTypeML.String, info.email_id ?? ""));
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    ActionOnExistingLead(ds.Tables[0].Rows[0], info.first_name, info.phone_no, info.email_id, info.remark);
                    return new ABServiceRetObject(APIReturnCode.Success, "");
                }
            }
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject ret = SaveAB_Accounts("", info, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            return DataAccess.SetData(null, lstSetData);
        }

        /// <summary>
        /// An enquiry from someone who already is an account: the enquiry is kept as a remark of
        /// the account, so its manager sees the renewed interest.
        /// </summary>
        internal static void ActionOnExistingLead(DataRow account, string name, string phone_no, string email, string remark)
        {
            if (account == null || !account.Table.Columns.Contains("code")) return;
            SaveAccountCommunication(new ABAccountsCommunication
            {
                id = Guid.NewGuid().ToString(),
                accounts_id = ABConvert.ToInt32(account["code"]),
                dated = ABConvert.ToDateTimeString(DateTime.Now),
                remark = "Enquiry again from " + name + ", " + phone_no + (string.IsNullOrWhiteSpace(email) ? "" : ", " + email) + Environment.NewLine + remark,
                user_id = account.Table.Columns.Contains("accounts_manager_id") ? ABConvert.ToString(account["accounts_manager_id"]) : ""
            });
        }

        /// <summary>
        /// Queues a feedback call to a customer (after 45 or 90 days of no use, after a training,
        /// ...) for the support team (ab_customer_feedback_schedule).
        /// </summary>
        internal static void InsertFeedbackSchedule(string enterprise_id, DateTime schedule_date, AbCustomerFeedback_AutoManual auto_manual, AbCustomerFeedback_Type feedback_type, List<SetDataInfo> lstSetData)
        {
            lstSetData.Add(FABDataService.MiscSet(DatabaseType.Support,
                "insert into ab_customer_feedback_schedule (id, updated_at, enterprise_id, schedule_date, auto_manual, feedback_type, status) values (@1, @2, @3, @4, @5, @6, 0)",
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, enterprise_id),
                new QueryParamML(ParamTypeML.Date, schedule_date), new QueryParamML(ParamTypeML.Int, auto_manual.GetHashCode()), new QueryParamML(ParamTypeML.Int, feedback_type.GetHashCode())));
        }
    }
}
