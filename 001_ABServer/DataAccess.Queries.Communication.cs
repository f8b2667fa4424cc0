/*
 * Registers the SQL texts for enterprise accounts in the support database and for the
 * communication and failure logs. One lookup goes into m_ListGetSubQuery, and the account and log
 * writes go into m_ListSetSubQuery, each under its sub-type key. Most writes are built by
 * InsertText, so the caller's parameters follow the listed columns, with @0 first.
 */
namespace ABServer
{
    /// <summary>
    /// The account of an enterprise in the support database (ab_accounts) and the logs of mails,
    /// SMS, OTPs, links and failures.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetCommunication()
        {
            // Returns the code of every account whose email_id equals @0; an empty result means
            // the email is not in ab_accounts yet.
            m_ListGetSubQuery.Add(GetQuerySubType.IsEmailExistsInABAccounts, new Query(
                "select a.code from support.ab_accounts a where a.email_id = @0"));
        }

        static void PopulateSetCommunication()
        {
            #region The enterprise's account
            // The list starts at updated_at, so InsertText binds updated_at to @0, dated to @1 and
            // so on up to is_partner_pool at @33. This order is the order the caller's parameters
            // must follow.
            const string AccountColumns = "updated_at, dated, company_name, title, first_name, last_name, phone_no, email_id, address, city, state, country, " +
                "enterprise_id, business_type, industry, industry_name, current_solution, current_solution_name, source, source_name, source_emp_id, partner_id, " +
                "partner_code, status, status_name, closure_remark, closure_reason, accounts_manager_id, utm_source, utm_medium, utm_campaign, utm_creative, " +
                "visit_id, is_partner_pool";
            // code is numbered by the database.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAccount, new Query(InsertText("support.ab_accounts", AccountColumns)));
            // Both account keys get the same insert text.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAccountWithEmail, new Query(InsertText("support.ab_accounts", AccountColumns)));
            // The remark finds its account by email (@0), not by code, and takes the account's
            // updated_at as its date. An email with no account inserts nothing, and an email
            // shared by several accounts adds a remark to each of them.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAccountRemarkFromAccountCreation, new Query(
                "insert into support.ab_accounts_remark (accounts_code, user_id, remark, dated) select a.code, @1, @2, a.updated_at from support.ab_accounts a where a.email_id = @0"));
            // Links an account, found by its code (@0), to the enterprise @1.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateABAccountsAtEnterpriseCreation, new Query(
                "update support.ab_accounts set enterprise_id = @1 where code = @0"));
            // The match is on enterprise_id, so every account linked to the enterprise takes the
            // company's name and address.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateCompanyBasicInformationInABAccount, new Query(
                "update support.ab_accounts set company_name = @1, country = @2, state = @3, city = @4, address = @5 where enterprise_id = @0"));
            #endregion

            #region Logs
            // In this log and each log below, the row's own id is the first column and so is @0.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveFailLog, new Query(InsertText("log_fail",
                "id, updated_at, enterprise_id, company_id, user_id, log_type, description")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCommunicationLog, new Query(InsertText("enterprise.log_communication",
                "id, updated_at, enterprise_id, company_id, user_id, mail_type, subject, message, email_to, email_from_name, link_path, cc, bcc, name, status")));
            m_ListSetSubQuery.Add(SetQuerySubType.log_url, new Query(InsertText("enterprise.log_url",
                "id, updated_at, enterprise_id, company_id, mail_type, url_type, user_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.log_url_transaction, new Query(InsertText("enterprise.log_url_transaction",
                "id, updated_at, enterprise_id, company_id, mail_type, url_type, voucher_token, vid, vtype, vno")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveSMSLog, new Query(InsertText("log_sms",
                "id, updated_at, enterprise_id, company_id, vtype, message, to_number, message_count, status")));
            // The OTP log keeps only the phone number, the time and how long the OTP stays valid.
            m_ListSetSubQuery.Add(SetQuerySubType.log_otp, new Query(InsertText("log_otp", "id, updated_at, phone_no, valid_upto")));
            // The company's balance moves by the signed count given (SMS sent come negated, so they are taken off).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateSMSCount, new Query(
                "update enterprise.ent_subscription set sms_balance_count = sms_balance_count + @1 where company_id = @0"));
            #endregion
        }
    }
}
