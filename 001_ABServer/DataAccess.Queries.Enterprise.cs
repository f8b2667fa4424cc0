/*
 * Registers the enterprise-level SQL. PopulateGetEnterprise adds reads for sign-up, login and the
 * checks made on each call to m_ListGetSubQuery, and PopulateSetEnterprise adds the inserts and
 * updates for registration, users, company mappings and logs to m_ListSetSubQuery. Most tables are
 * qualified with the enterprise schema. The permission tables, the user copy, log_login and the
 * company table counted in CheckUserInDataDB are unqualified, so they resolve in the database the
 * connection is using. No password is held on the user row: CurrentPassword takes the newest row
 * of the password history, which SaveUserPassword appends to.
 */
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Registration, enterprise, company, user and subscription records, login and the checks
    /// GetExtendedData makes on every call.
    /// </summary>
    partial class DataAccess
    {
        // The user's current password is the newest row of his password history.
        static string CurrentPassword(string user_alias)
        {
            // user_alias is spliced in as raw text and must be the alias of ent_user in the outer
            // query ("u" in LoginUserCompanyID). Ties on password_date go to the later updated_at,
            // so of two passwords saved on the same date the one written last counts. A user with
            // no history yields null, and null in (@1, @2) is never true, so that login returns no
            // row.
            return " (select p.password from enterprise.ent_user_password p where p.user_id = " + user_alias + ".id order by p.password_date desc, p.updated_at desc limit 1) ";
        }

        /// <summary>
        /// Fills m_ListGetSubQuery with the enterprise reads. ValidateAccessType builds its
        /// AbUserAccessType numbers into the text at this point.
        /// </summary>
        static void PopulateGetEnterprise()
        {
            #region Registration
            // A sign-up still waiting for its e-mail verification, and one already registered.
            m_ListGetSubQuery.Add(GetQuerySubType.MstSelectSubscribingUserForUserName, new Query(
                "select u.id, u.login_name from enterprise.ent_user u where u.login_name = @0 and u.email_verified = 0"));
            // Differs from the subscribing-user query only in email_verified being 1, so the same
            // login name is found by exactly one of the two.
            m_ListGetSubQuery.Add(GetQuerySubType.MstSelectRegisteredUserForUserName, new Query(
                "select u.id, u.login_name from enterprise.ent_user u where u.login_name = @0 and u.email_verified = 1"));

            // @0 is compared with both login_name and email, so a value already used as anyone's
            // login name or as anyone's address counts as taken.
            m_ListGetSubQuery.Add(GetQuerySubType.IsEmailExist, new Query(
                "select u.id from enterprise.ent_user u where u.login_name = @0 or u.email = @0"));
            // A row comes back only for a verified user. An unknown id and an unverified one both
            // give no row.
            m_ListGetSubQuery.Add(GetQuerySubType.GetEmailVerificationForGuestUser, new Query(
                "select u.id from enterprise.ent_user u where u.id = @0 and u.email_verified = 1"));

            // The company's own code when it has one, and the highest code in use for a new one.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompanyCode, new Query(
                "select (select c.code from enterprise.ent_company c where c.id = @0) as company_code, " +
                " (select max(cast(c.code as unsigned)) from enterprise.ent_company c) as max_company_code"));

            // Companies, among those listed (@0, quoted ids), that already have as many other
            // active users as their current subscription allows. A company without a
            // subscription row has no such limit to reach (GetSubscriptionInfo also treats it as
            // not expired).
            m_ListGetSubQuery.Add(GetQuerySubType.UserCountForCompany, new Query(
                "select c.id, c.company_name from enterprise.ent_company c " +
                " where c.id in (@0) " +
                " and (select count(*) from enterprise.ent_user_company_mapping m inner join enterprise.ent_user u on u.id = m.user_id " +
                "      where m.company_id = c.id and m.user_id <> @1 and m.is_active = 1 and u.inactive = 0) " +
                "  >= (select s.allowed_users from enterprise.ent_subscription s where s.company_id = c.id order by s.to_period desc limit 1)"));
            #endregion

            #region Login and the checks of every call
            // Login by name and password (the header's password as sent or decrypted).
            m_ListGetSubQuery.Add(GetQuerySubType.LoginUserCompanyID, new Query(
                "select u.id as user_id, u.enterprise_id, u.default_company_id as DefCompanyID, u.login_name, e.db_name " +
                " from enterprise.ent_user u " +
                " inner join enterprise.ent_enterprise e on e.id = u.enterprise_id " +
                " where u.login_name = @0 and u.inactive = 0 " +
                " and" + CurrentPassword("u") + "in (@1, @2)"));

            // For a guest mapping, email_verified comes from the mapping's guest_email_verified
            // instead of the user's own flag. Inner joins drop the row when the user, enterprise
            // or company is missing, and an inactive user or company also returns nothing. The
            // mapping's is_active is not tested here; CheckUserCompanyMapping does that.
            m_ListGetSubQuery.Add(GetQuerySubType.LoginUserNew, new Query(
                "select u.id as user_id, u.login_name, u.enterprise_id, e.db_name, e.partner_code, c.code as company_code, m.is_guest, " +
                " (case when m.is_guest = 1 then m.guest_email_verified else u.email_verified end) as email_verified " +
                " from enterprise.ent_user_company_mapping m " +
                " inner join enterprise.ent_user u on u.id = m.user_id " +
                " inner join enterprise.ent_enterprise e on e.id = u.enterprise_id " +
                " inner join enterprise.ent_company c on c.id = m.company_id " +
                " where m.company_id = @0 and m.user_id = @1 and u.inactive = 0 and c.inactive = 0"));

            // A company by its code (self-service login) or by its id.
            m_ListGetSubQuery.Add(GetQuerySubType.GetcompanyInfoInLoginCVSS, new Query(
                "select c.id as company_id, c.enterprise_id, c.offline_db_name, c.code as company_code, c.company_name, e.db_name " +
                " from enterprise.ent_company c inner join enterprise.ent_enterprise e on e.id = c.enterprise_id " +
                " where c.code = @0 or c.id = @0"));

            // Always returns one row. MapCount is 0 when the user has no active mapping to the
            // company.
            m_ListGetSubQuery.Add(GetQuerySubType.CheckUserCompanyMapping, new Query(
                "select count(*) as MapCount from enterprise.ent_user_company_mapping m where m.company_id = @0 and m.user_id = @1 and m.is_active = 1"));

            // The company's current subscription (latest to_period); callers judge its dates.
            m_ListGetSubQuery.Add(GetQuerySubType.IsSubscriptionExpired, new Query(
                "select s.id, s.from_period, s.to_period, s.product_type, s.is_trial, s.allowed_users, s.allowed_invoice, s.allowed_item, " +
                " s.allowed_customer, s.allowed_pos_invoice, s.allowed_employee, s.allowed_location " +
                " from enterprise.ent_subscription s where s.enterprise_id = @0 and s.company_id = @1 " +
                " order by s.to_period desc limit 1"));

            // The key must belong to enterprise @1 and not be inactive. A key of another
            // enterprise gives no row.
            m_ListGetSubQuery.Add(GetQuerySubType.IsValidAPIKey, new Query(
                "select k.id from enterprise.api_key_data k where k.api_key = @0 and k.enterprise_id = @1 and k.inactive = 0"));

            // Whether the user may use the kind of client asking (@2: AbUserAccessType of the
            // key): marketplace users only through the marketplace, the others through the rest.
            m_ListGetSubQuery.Add(GetQuerySubType.ValidateAccessType, new Query(
                "select p.access_type, p.mobile_dashboard_type, p.disallow_desktop_access, p.disallow_web_access, p.disallow_mobile_access " +
                " from con_user_permission_others p " +
                " where p.company_id = @0 and p.user_id = @1 " +
                " and (case when @2 = " + (int)AbUserAccessType.MarketPlace + " then p.access_type = " + (int)AbUserAccessType.MarketPlace +
                " else p.access_type <> " + (int)AbUserAccessType.MarketPlace + " end) limit 1"));

            // The user as saved in the company's database, with his role and default location.
            m_ListGetSubQuery.Add(GetQuerySubType.CheckUserInDataDB, new Query(
                "select u.id, u.otp_based_login, u.phone_no, " +
                " (select count(*) from ent_company c where c.id = @0) as CompanyCount, " +
                " p.user_role_id, p.default_location_id " +
                " from ent_user u left outer join con_user_permission_others p on p.user_id = u.id and p.company_id = @0 " +
                " where u.id = @1"));

            // One row per allowed action, each carrying the permission itself.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_UserPermission, new Query(
                "select p.*, c.company_name, a.type as Type, a.action " +
                " from con_user_permission_others p " +
                " left outer join enterprise.ent_company c on c.id = p.company_id " +
                " left outer join con_user_permission_action a on a.user_id = p.user_id and a.company_id = p.company_id " +
                " where p.user_id = @0 and p.company_id = @1"));

            // Logins of the enterprise and of the company so far (log_login of the company database).
            m_ListGetSubQuery.Add(GetQuerySubType.GetEnterpriseCompanyLoginCount, new Query(
                "select (select count(*) from log_login l where l.enterprise_id = @0) as enterprise_login_count, " +
                " (select count(*) from log_login l where l.company_id = @1) as company_login_count"));
            #endregion
        }

        static void PopulateSetEnterprise()
        {
            #region Registration
            // Nine columns take @0..@8 in order, with no value left to the database.
            m_ListSetSubQuery.Add(SetQuerySubType.MstAddNewLink, new Query(
                "insert into enterprise.ent_link (id, user_id, ref_id, link_type, link_data, created_on, valid_from, status, updated_at) " +
                " values (@0, @1, @2, @3, @4, @5, @6, @7, @8)"));

            // Twenty-three columns match @0..@22 by position. The db_name stored here is the one
            // LoginUserCompanyID, LoginUserNew and GetcompanyInfoInLoginCVSS return for the
            // enterprise.
            m_ListSetSubQuery.Add(SetQuerySubType.ent_enterprise, new Query(
                "insert into enterprise.ent_enterprise (id, updated_at, enterprise_name, enterprise_creation_mode, title, first_name, last_name, email_user_id, " +
                " phone_no, city, state, country, pincode, business_name, business_type, db_name, product_type, partner_code, partner_type, " +
                " partner_ab_category, register_for, referred_by, referred_by_id) " +
                " values (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, @12, @13, @14, @15, @16, @17, @18, @19, @20, @21, @22)"));

            // code is the value GetcompanyInfoInLoginCVSS matches at login. GetCompanyCode
            // compares codes as unsigned numbers, so "10" ranks above "9".
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEntCompanyInEnterpriseDB, new Query(
                "insert into enterprise.ent_company (id, updated_at, enterprise_id, company_name, business_type, partner_type, code, offline_db_name, inactive) " +
                " values (@0, @1, @2, @3, @4, @5, @6, @7, @8)"));

            // Filters on both enterprise_id and id, so a company id from another enterprise
            // changes nothing. sync_state is reset to 0 as with the employee's left_date.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateCompanyBasicInformationInEnterprise, new Query(
                "update enterprise.ent_company set company_name = @2, country = @3, state = @4, city = @5, pin = @6, sync_state = 0 " +
                " where enterprise_id = @0 and id = @1"));

            // IsSubscriptionExpired and UserCountForCompany both read the row with the latest
            // to_period. A renewal inserted with a later to_period therefore becomes current
            // without the old row being changed, and its allowed_users sets the user limit.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveSubscription, new Query(
                "insert into enterprise.ent_subscription (id, updated_at, enterprise_id, company_id, from_period, to_period, product_type, partner_code, " +
                " is_trial, allowed_users, allowed_invoice, allowed_item, allowed_customer, allowed_pos_invoice, allowed_employee, allowed_location, is_international) " +
                " values (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, @12, @13, @14, @15, @16)"));
            #endregion

            #region Users
            // No password goes in here; SaveUserPassword adds it as a separate row. inactive must
            // be 0 and a password row must exist for LoginUserCompanyID to find the user.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUserInEnterprise, new Query(
                "insert into enterprise.ent_user (id, updated_at, enterprise_id, login_name, email, title, first_name, last_name, phone_no, partner_type, inactive, email_verified) " +
                " values (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11)"));

            // Leaves login_name and email_verified as they are, so neither the login name nor the
            // verification state changes here.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateUserInEnterpriseDB, new Query(
                "update enterprise.ent_user set updated_at = @1, title = @2, first_name = @3, last_name = @4, phone_no = @5, email = @6, inactive = @7 " +
                " where id = @0"));

            // Appends to the history instead of overwriting. The row with the newest password_date
            // becomes the current password for CurrentPassword, and older rows stay.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUserPassword, new Query(
                "insert into enterprise.ent_user_password (id, updated_at, enterprise_id, user_id, password_date, password) " +
                " values (@0, @1, @2, @3, @4, @5)"));

            // Removes every mapping of user @0 within enterprise @1. Until new mappings are
            // inserted, CheckUserCompanyMapping gives 0 for each company.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_map_user_company, new Query(
                "delete from enterprise.ent_user_company_mapping where user_id = @0 and enterprise_id = @1"));

            // is_active must be 1 for the mapping to pass CheckUserCompanyMapping and to count
            // toward a company's limit in UserCountForCompany.
            m_ListSetSubQuery.Add(SetQuerySubType.MstAddNewSubscribingUser_map_user_company, new Query(
                "insert into enterprise.ent_user_company_mapping (id, updated_at, user_id, company_id, enterprise_id, is_active, is_default, is_guest, guest_email_verified) " +
                " values (@0, @1, @2, @3, @4, @5, @6, @7, @8)"));

            // Sets the user's default and then flags the mappings to match. With mappings to
            // companies A, B and C and @2 = B, B gets is_default 1 while A and C get 0.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateDefaultCompany, new Query(
                "update enterprise.ent_user set default_company_id = @2 where enterprise_id = @0 and id = @1; " +
                "update enterprise.ent_user_company_mapping set is_default = (case when company_id = @2 then 1 else 0 end) where enterprise_id = @0 and user_id = @1"));

            #endregion

            #region Logs of calls and logins
            // Goes to the enterprise schema, while SaveLoginLog writes to the unqualified
            // log_login table.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAPICallLog, new Query(
                "insert into enterprise.api_call_log (id, updated_at, enterprise_id, company_id, api_key, api_name) values (@0, @1, @2, @3, @4, @5)"));

            // log_login is the table GetEnterpriseCompanyLoginCount counts, so each insert adds
            // one to both the enterprise count and the company count.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveLoginLog, new Query(
                "insert into log_login (id, updated_at, enterprise_id, company_id, user_id, client_type) values (@0, @1, @2, @3, @4, @5)"));

            // @1 names the counter: dsk_log_count or mob_log_count of the enterprise's account.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateLoginCount, new Query(
                "update support.ab_accounts set @1 = ifnull(@1, 0) + 1 where enterprise_id = @0"));
            #endregion
        }
    }
}
