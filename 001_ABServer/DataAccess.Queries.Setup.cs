/*
 * Registers the SQL text for the reads and writes that a session needs around login and its
 * setups, and for the support database behind the website, each under a GetQuerySubType or
 * SetQuerySubType key. PopulateGetSetup and PopulateGetWebsite fill m_ListGetSubQuery, and
 * PopulateSetSetup and PopulateSetWebsite fill m_ListSetSubQuery. Each method only adds entries
 * and runs no query itself. The texts use positional placeholders @0, @1 and onward. Most
 * placeholders stand for values, while some, as their comments say, take whole conditions or a
 * statement spliced in by the caller. Many writes come in pairs, a delete and an insert over the
 * same keys, or build their statement from a table and a column list through InsertText and
 * UpsertText.
 */
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// What a session reads right after login and the setups around it: the companies and users
    /// of an enterprise, accounting periods, menu rights, favourite menus and shortcut keys, the
    /// stored setup of each document type (numbering, general, approval, mail/SMS, print,
    /// miscellaneous), print formats and grid layouts, and the HR setups.
    /// </summary>
    partial class DataAccess
    {
        // A company's row as the company lists show it.
        const string CompanyListColumns = "c.id as company_id, c.company_name, c.code as company_code, c.enterprise_id, c.business_type, c.partner_type, c.inactive";

        /// <summary>
        /// Adds the read queries. The accounting-period query builds its periods with a recursive
        /// CTE: the anchor is the book start date, and each step adds a year while the new start is
        /// not after now(). Books that began two years and three months ago give three period
        /// starts. Each period_to is the day before the next anniversary, book_from is the first
        /// start, and book_to is the last period's end, one year less a day after the third start.
        /// A company with no book start date gets no rows.
        /// </summary>
        static void PopulateGetSetup()
        {
            #region Companies, users and periods
            // The companies the user may open (@1), his default first.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompanySelectionList, new Query(
                "select " + CompanyListColumns + ", m.is_default from enterprise.ent_company c " +
                " inner join enterprise.ent_user_company_mapping m on m.company_id = c.id and m.user_id = @1 and m.is_active = 1 " +
                " where c.enterprise_id = @0 and c.inactive = 0 order by m.is_default desc, c.company_name"));

            // The sample company of a business type, shaped as a row of the selection list.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSampleCompany, new Query(
                "select " + CompanyListColumns + ", 0 as is_default from enterprise.ent_company c where c.enterprise_id = @0 and c.id = @1"));

            // Every company of the enterprise, with whether the user (@1) is mapped to it.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompaniesListofEnterprise, new Query(
                "select " + CompanyListColumns + ", " +
                " (select count(*) from enterprise.ent_user_company_mapping m where m.company_id = c.id and m.user_id = @1 and m.is_active = 1) as is_mapped " +
                " from enterprise.ent_company c where c.enterprise_id = @0 order by c.company_name"));

            // Every user of the enterprise, with whether he is mapped to the company (@1).
            m_ListGetSubQuery.Add(GetQuerySubType.GetUserListofEnterprise, new Query(
                "select u.id, u.id as user_id, u.login_name, concat_ws(' ', u.first_name, u.last_name) as name, u.first_name, u.last_name, u.email, u.phone_no, " +
                " u.user_type, u.inactive, " +
                " (select count(*) from enterprise.ent_user_company_mapping m where m.user_id = u.id and m.company_id = @1 and m.is_active = 1) as is_mapped " +
                " from enterprise.ent_user u where u.enterprise_id = @0 order by u.login_name"));

            // The books run from the book start date; each financial period is a year from there,
            // up to the one holding today (or the first, when the books start later).
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompanyAccountingPeriod, new Query(
                "with recursive p (period_from) as (" +
                "  select s.book_start_date from con_setup_general s where s.company_id = @0 and s.book_start_date is not null " +
                "  union all select date_add(p.period_from, interval 1 year) from p where date_add(p.period_from, interval 1 year) <= now()) " +
                " select (select min(x.period_from) from p x) as book_from, " +
                "  (select date_sub(date_add(max(x.period_from), interval 1 year), interval 1 day) from p x) as book_to, " +
                "  p.period_from, date_sub(date_add(p.period_from, interval 1 year), interval 1 day) as period_to " +
                " from p order by p.period_from"));
            #endregion

            #region Menu rights, favourite menus and shortcut keys
            // The rights of a user or a role: @2 names which (user_id or user_role_id).
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayUserMenuRights, new Query(
                "select r.menu_id, r.right_type, r.allowed, r.user_id, r.user_role_id from con_user_permission_object r " +
                " where r.enterprise_id = @0 and r.company_id = @1 @2"));

            // Favourites come back oldest-touched first, because SaveFavouriteMenu refreshes
            // updated_at. Only the object id is read from the table.
            m_ListGetSubQuery.Add(GetQuerySubType.GetFavouriteMenuObject, new Query(
                "select f.object_id as ID, '' as Name from con_favourite_menu f where f.user_id = @0 and f.enterprise_id = @1 order by f.updated_at"));

            // Shortcut keys are kept per enterprise, not per company or user. keys is a reserved
            // word in MySQL, which is why it is backquoted here and in SaveShortcutKeys.
            m_ListGetSubQuery.Add(GetQuerySubType.GetShortcutKeys, new Query(
                "select k.object_id, k.modifier, k.`keys` from con_shortcut_keys k where k.enterprise_id = @0"));
            #endregion

            #region Setup of each document type
            // Numbering setup is held per enterprise, company and document type (vtype), bound as
            // @0, @1 and @2. Its prefixes come from a separate table under the same three keys,
            // read by the next query.
            m_ListGetSubQuery.Add(GetQuerySubType.GetVoucherNumberConfiguration, new Query(
                "select n.* from con_uisetup_numbering n where n.enterprise_id = @0 and n.company_id = @1 and n.vtype = @2"));
            // Each prefix row ties a prefix to a master_id, selected by the same enterprise,
            // company and vtype as the numbering row.
            m_ListGetSubQuery.Add(GetQuerySubType.GetVoucherNumberConfigurationPrefixMapping, new Query(
                "select p.master_id, p.prefix from con_uisetup_numbering_prefix p where p.enterprise_id = @0 and p.company_id = @1 and p.vtype = @2"));

            // select g.* returns every column of the table, so a column added to
            // con_uisetup_general appears in the result without editing this text.
            m_ListGetSubQuery.Add(GetQuerySubType.GetDocumentGeneralConfiguration, new Query(
                "select g.* from con_uisetup_general g where g.enterprise_id = @0 and g.company_id = @1 and g.vtype = @2"));

            // user_1/user_2 are the approvers of levels 1 and 2, the _2 columns their alternates.
            m_ListGetSubQuery.Add(GetQuerySubType.GetDocumentApprovalConfiguration, new Query(
                "select a.vtype, a.approval_required_at as approval_level, a.auto_approval_amount_limit as auto_approve_amount_limit, " +
                " a.user_1_id as user_id_level_1, a.user_1_id_2 as alternate_user_id_level_1, a.user_2_id as user_id_level_2, a.user_2_id_2 as alternate_user_id_level_2, " +
                " a.skip_vouchers, a.work_flow_id " +
                " from con_uisetup_approval a where a.enterprise_id = @0 and a.company_id = @1 and a.vtype = @2"));

            // Mail, SMS and WhatsApp setup under the names the display reads; @2 may narrow it
            // to one document type.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_EmailSMSSetup, new Query(
                "select * from (select e.vtype, e.email_send_on as send_email_on, e.email_subject as subject, e.email_message as message, " +
                " e.email_cc as cc, e.email_bcc as bcc, e.email_attachment_option as attachment_required, e.email_send_voucher_attachment as send_voucher_attachment, " +
                " e.email_send_to, e.sms_send_on as send_sms_on, e.sms_template_id, e.sms_fix_number as fix_number, e.sms_send_to, " +
                " e.whatsapp_send_on as send_on_whatsapp, e.whatsapp_send_type, e.whatsapp_message, e.waba_campaign_id, e.whatsapp_send_to, " +
                " e.whatsapp_send_print_doc_attachment as send_print_document_as_attachment, e.send_digitally_signed_document, e.notification_system " +
                " from con_uisetup_email_sms e where e.enterprise_id = @0 and e.company_id = @1) x where 1 = 1 @2"));

            // @2: a condition on object_id (the document type), or nothing for all of them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPrintConfiguration, new Query(
                "select p.* from con_print_configuration p where p.enterprise_id = @0 and p.company_id = @1 @2"));

            // Misc setup is keyed by enterprise and vtype only, so one config_value is shared by
            // every company of the enterprise. SaveDocumentMiscConfiguration writes it under the
            // same two keys.
            m_ListGetSubQuery.Add(GetQuerySubType.GetDocumentMiscConfiguration, new Query(
                "select m.config_value from con_uisetup_misc m where m.enterprise_id = @0 and m.vtype = @1"));

            // Grid layouts are also kept per enterprise. web_desktop (@2) keeps a separate layout
            // for each of its values under one vtype, and Delete_GridConfig and Save_GridConfig
            // use the same three keys.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_GridConfig, new Query(
                "select g.config_value from con_grid g where g.enterprise_id = @0 and g.vtype = @1 and g.web_desktop = @2"));
            #endregion

            #region Company image and HR setups
            // The logo is read from ent_company without the enterprise schema prefix that the
            // company lists above use, so the name resolves against the connection's current
            // database.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompanyImage, new Query("select c.company_logo from ent_company c where c.id = @0"));

            // Statutory and overtime setup are keyed by company alone, and s.* hands back the full
            // row.
            m_ListGetSubQuery.Add(GetQuerySubType.GetHRPayrollStatutory, new Query("select s.* from con_setup_hr_statutory s where s.company_id = @0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetHRPayrollOvertime, new Query("select s.* from con_setup_hr_overtime s where s.company_id = @0"));
            // Both ledger joins are left outer joins, so a salary row with no posting ledger still
            // comes back, with a null name. Rows come in sequence order.
            m_ListGetSubQuery.Add(GetQuerySubType.GetHRPayrollSalary, new Query(
                "select s.*, sl.name as salary_posting_gl_name, wl.name as wages_posting_gl_name from con_setup_hr_salary s " +
                " left outer join mst_ledger sl on sl.id = s.salary_posting_gl_id " +
                " left outer join mst_ledger wl on wl.id = s.wages_posting_gl_id " +
                " where s.company_id = @0 order by s.sequence"));
            #endregion

            #region Users and roles
            // The user as the company keeps him, with the name of whom he reports to.
            m_ListGetSubQuery.Add(GetQuerySubType.GetUserInformation, new Query(
                "select u.*, r.name as reporting_to_name from ent_user u left outer join ent_user r on r.id = u.reporting_to_id where u.id = @0"));
            // Reads from the enterprise schema. The password column expression is produced by
            // CurrentPassword for the alias u and is returned as user_password.
            m_ListGetSubQuery.Add(GetQuerySubType.GetUserInformationFromEnterpriseDB, new Query(
                "select u.id, u.default_company_id, u.login_name," + CurrentPassword("u") + "as user_password from enterprise.ent_user u where u.id = @0"));
            // Only active mappings are listed. is_guest tells the user's own companies from those
            // he joins as a guest, and is_default marks the company that the selection list puts
            // first.
            m_ListGetSubQuery.Add(GetQuerySubType.GetUserMappingCompany, new Query(
                "select m.company_id, m.is_default, m.is_guest from enterprise.ent_user_company_mapping m where m.user_id = @0 and m.enterprise_id = @1 and m.is_active = 1"));
            // Returns the image and the signature together. GetUserSignature below reads the
            // signature alone.
            m_ListGetSubQuery.Add(GetQuerySubType.GetUserImage, new Query("select u.image, u.user_signature from ent_user u where u.id = @0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetUserSignature, new Query("select u.user_signature from ent_user u where u.id = @0"));

            // concat_ws skips null parts, so a user with no last name gets just his first name,
            // with no trailing space.
            m_ListGetSubQuery.Add(GetQuerySubType.GetAllUserForEnterprise, new Query(
                "select u.id, u.login_name, concat_ws(' ', u.first_name, u.last_name) as name, u.email, u.phone_no, u.user_type, u.inactive " +
                " from enterprise.ent_user u where u.enterprise_id = @0 order by u.login_name"));

            // Includes inactive companies. GetCompanyListForEnterprise below is the same list
            // without them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompanyForEnterprise, new Query(
                "select " + CompanyListColumns + " from enterprise.ent_company c where c.enterprise_id = @0 order by c.company_name"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompanyListForEnterprise, new Query(
                "select " + CompanyListColumns + " from enterprise.ent_company c where c.enterprise_id = @0 and c.inactive = 0 order by c.company_name"));

            // One row per user and company he is mapped to (user|company is the row's key; @1
            // narrows it to one). The second part lists the guests of other enterprises mapped to
            // the enterprise's companies; @3 may leave it out. access and is_super_admin are
            // filled by the caller.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_UserListofEnterprise, new Query(
                "select concat(U.id, '|', ifnull(map.company_id, '')) as id, U.id as user_id, map.company_id, c.company_name, U.login_name, U.name, U.email, U.phone_no, " +
                " U.inactive, (case when U.user_type = 0 then 'User' else 'Guest' end) as user_type, cast('' as char(20)) as access, cast('' as char(5)) as is_super_admin " +
                " from ent_user U " +
                " left outer join enterprise.ent_user_company_mapping map on map.user_id = U.id and map.enterprise_id = U.enterprise_id " +
                " left outer join enterprise.ent_company c on c.id = map.company_id " +
                " where U.enterprise_id = @0 @1 " +
                " union all " +
                "select concat(U.id, '|', map.company_id) as id, U.id as user_id, map.company_id, c.company_name, U.login_name, concat_ws(' ', U.first_name, U.last_name), U.email, U.phone_no, " +
                " U.inactive, 'Guest', '', '' " +
                " from enterprise.ent_user_company_mapping map " +
                " inner join enterprise.ent_user U on U.id = map.user_id " +
                " inner join enterprise.ent_company c on c.id = map.company_id " +
                " where map.enterprise_id = @0 and U.enterprise_id <> @0 and map.user_id <> @2 @3 " +
                " order by login_name, company_name"));

            // Reads one role by id. The enterprise id must also match, so an id from another
            // enterprise returns nothing.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayUserRole, new Query("select r.* from mst_user_role r where r.enterprise_id = @0 and r.id = @1"));

            // Lists to pick from: users of the company (@2: the caller's conditions on U), roles,
            // users of the enterprise, companies and child companies.
            m_ListGetSubQuery.Add(GetQuerySubType.fltUser, new Query(
                "select U.id, U.name, U.login_name as code from ent_user U where U.enterprise_id = @0 @2 order by U.name"));
            // As in fltUser, @1 and @2 stand between the enterprise filter and order by, so each
            // must be empty or a condition that begins with and.
            m_ListGetSubQuery.Add(GetQuerySubType.fltUserRole, new Query(
                "select mst_user_role.id, mst_user_role.name, mst_user_role.code from mst_user_role where mst_user_role.enterprise_id = @0 @1 @2 order by mst_user_role.name"));
            // This list reads enterprise.ent_user and builds the name with concat_ws, whereas
            // fltUser reads the company's ent_user.name. It is ordered by login name instead of
            // name.
            m_ListGetSubQuery.Add(GetQuerySubType.fltUserEnterpriseLevel, new Query(
                "select U.id, concat_ws(' ', U.first_name, U.last_name) as name, U.login_name as code from enterprise.ent_user U where U.enterprise_id = @0 @2 @3 order by U.login_name"));
            // Only active companies are offered.
            m_ListGetSubQuery.Add(GetQuerySubType.fltCompany, new Query(
                "select c.id, c.company_name as name, c.code from enterprise.ent_company c where c.enterprise_id = @0 and c.inactive = 0 order by c.company_name"));
            // A child is any company whose general setup names @1 as parent_company_id. The inner
            // join drops setup rows that have no matching company.
            m_ListGetSubQuery.Add(GetQuerySubType.fltChildCompany, new Query(
                "select c.id, c.company_name as name, c.code from con_setup_general ch inner join enterprise.ent_company c on c.id = ch.company_id " +
                " where ch.parent_company_id = @1 order by c.company_name"));
            #endregion

            #region Approvals, schedules, integrations and other configuration
            // The advancement of a document type's approval at a level: one row per location.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_ApprovalAdvancement, new Query(
                "select a.approval_type, a.default_approver_id, a.location_id, a.location_user_id, u.name as location_user_name " +
                " from con_uisetup_approval_adv a left outer join ent_user u on u.id = a.location_user_id " +
                " where a.enterprise_id = @0 and a.company_id = @1 and a.vtype = @2 and a.`level` = @3"));

            // The schedule of a document (its first row holds the schedule's setup).
            m_ListGetSubQuery.Add(GetQuerySubType.GetScheduleConfiguration, new Query(
                "select s.description, s.schedule_interval, s.start_date, s.end_date, s.day_of_week, s.day_of_month, s.month, s.schedule_on, s.status " +
                " from con_schedule_document s where s.enterprise_id = @0 and s.company_id = @1 and s.vtype = @2 and s.vid = @3 order by s.schedule_on"));
            // The party and the amount of a document (@1) from its postings (@0, its table, is not
            // needed: every document posts to et_transaction_master).
            m_ListGetSubQuery.Add(GetQuerySubType.GetMiscInfoForScheduler, new Query(
                "select max(t.party_id) as party_id, sum(abs(t.amount)) / 2 as amount from et_transaction_master t where t.vid = @1 and @0 = @0"));

            // @2: the bank and user conditions of the caller.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Integration_Config, new Query(
                "select i.config_value, i.status, i.bank_id, i.user_id, i.source from con_setup_integration i where i.company_id = @0 and i.int_type = @1 @2 order by i.updated_at desc"));

            // Returns one connection row per enterprise and company.
            // SaveUpdate_AttendanceIntegrationConnection matches its row on company_id.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_AttendanceIntegrationConnection, new Query(
                "select a.db_type, a.server_name, a.user_name, a.db_password, a.db_name, a.port_no, a.file_path, a.query " +
                " from con_setup_hr_att_int a where a.enterprise_id = @0 and a.company_id = @1"));

            // The misc1 to misc10 percentages come back as the one row per company that
            // SaveSalaryComponentsPercentage keeps.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSalaryComponentsPercentage, new Query(
                "select s.* from con_salary_component s where s.enterprise_id = @0 and s.company_id = @1"));

            // The three mapping types are cast from ABMappingType to int and written into the SQL
            // text when the query is registered, so the statement carries literal numbers. The
            // left join keeps a mapping whose tax code is gone, with a null name.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_GhanaTaxcodeMapping, new Query(
                "select m.mapping_type, m.id1 as tax_code_id, t.name as tax_code_name from map_common m left outer join mst_tax_code t on t.id = m.id1 " +
                " where m.company_id = @0 and m.mapping_type in (" + (int)ABMappingType.Ghana_Input_Taxcode + ", " + (int)ABMappingType.Ghana_Output_Taxcode + ", " +
                (int)ABMappingType.Ghana_Suspension + ")"));
            #endregion

            #region Notifications, attachments, templates and logs
            // Notices meant for the user (@0) or no one user, the user's enterprise, its type, product
            // and trial state, that are in force and that the user has not read yet.
            const string PendingNotification = " from ntr_notification n where n.inactive = 0 and (n.to_user_id = @0 or (n.to_user_id is null " +
                " and (n.enterprise_id is null or n.enterprise_id = @1) and (n.enterprise_type = 0 or n.enterprise_type = @2) " +
                " and (n.product_type = 0 or n.product_type = @3) and (n.is_trial = -1 or n.is_trial = @4))) " +
                " and (n.valid_from is null or n.valid_from <= now()) and (n.valid_upto is null or n.valid_upto >= now()) " +
                " and not exists (select 1 from ntr_notification_read r where r.notification_id = n.id and r.user_id = @0)";
            // A notice addressed to this user passes the targeting test directly. A notice with no
            // user is a broadcast that passes only if each target matches. Here 0 on
            // enterprise_type or product_type and -1 on is_trial mean any value, and a null
            // enterprise_id means every enterprise. Null validity bounds leave that end open. A
            // row in ntr_notification_read, written by MarkRead_Notification, removes the notice.
            // For example, a broadcast with product_type 0 and is_trial 1 is skipped for a user
            // whose @4 is 0.
            m_ListGetSubQuery.Add(GetQuerySubType.Get_PendingNotification, new Query(
                "select n.id, n.title, n.message, n.link, n.updated_at, n.valid_from, n.valid_upto" + PendingNotification + " order by n.updated_at desc"));
            // Shares the PendingNotification filter with the list above, so the count equals the
            // number of rows that the list returns.
            m_ListGetSubQuery.Add(GetQuerySubType.Get_PendingNotificationCount, new Query("select count(*) as notification_count" + PendingNotification));
            // The users (not guests) of the companies a guest user (@0) is mapped to, whom the guest's notices reach.
            m_ListGetSubQuery.Add(GetQuerySubType.GetUserListForGuestUserForNotification, new Query(
                "select distinct o.user_id, o.enterprise_id from enterprise.ent_user_company_mapping g inner join enterprise.ent_user_company_mapping o " +
                " on o.company_id = g.company_id and o.is_guest = 0 and o.is_active = 1 where g.user_id = @0 and g.is_guest = 1"));
            // Audit remarks and queries raised to a user (@2 the caller's filter on type, user and status), with their last action.
            const string AuditRemark = "select r.id, r.updated_at, r.user_id, concat(ifnull(u.first_name, ''), ' ', ifnull(u.last_name, '')) as user_name, r.subject, r.remark, " +
                " r.status, r.type, (select count(*) from audit_remark_action a where a.audit_id = r.id) as action_count, " +
                " (select a.remark from audit_remark_action a where a.audit_id = r.id order by a.updated_at desc limit 1) as last_action " +
                " from audit_remark r left outer join ent_user u on u.id = r.user_id where r.enterprise_id = @0 and r.company_id = @1 @2 ";
            // action_count and last_action come from correlated subqueries on audit_remark_action,
            // so a remark with no actions gets 0 and a null last_action. user_name wraps each part
            // in ifnull, so a missing name part becomes empty instead of making the whole name
            // null.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingAuditRemark, new Query(AuditRemark + " order by r.updated_at desc"));
            // The report orders by status descending, then by user name, then oldest first. The
            // pending list instead shows the newest first.
            m_ListGetSubQuery.Add(GetQuerySubType.GetAuditRemarkReport, new Query(AuditRemark + " order by r.status desc, user_name, r.updated_at"));

            // The attachments of a document type; url is filled by the caller.
            m_ListGetSubQuery.Add(GetQuerySubType.List_Attachment, new Query(
                "select a.id, a.vid, a.vtype, a.vno, a.category, a.vdate, a.description, a.file_name, a.attachment, cast('' as char(1000)) as url " +
                " from et_document_attachment a where a.enterprise_id = @0 and a.company_id = @1 and a.vtype = @2 order by a.vdate desc"));
            // An attachment by its own id or by the document it belongs to.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_Attachment, new Query(
                "select a.id, a.vid, a.vtype, a.vno, a.category, a.vdate, a.description, a.file_name, a.attachment " +
                " from et_document_attachment a where a.enterprise_id = @0 and a.company_id = @1 and (a.id = @2 or a.vid = @2) order by (a.id = @2) desc limit 1"));

            // This is the shared column list for showing a template. fltEmailSMSTemplate returns
            // only a few of these columns.
            const string TemplateColumns = "t.id, t.name, t.subject, t.message, t.vtype, t.mode, t.dlt_approval_id, t.send_on, t.cc, t.bcc, t.attachment_required, " +
                "t.sms_template_id, t.send_voucher_attachment, t.waba_campaign_id, t.whatsapp_send_type, t.send_digitally_signed_document, t.send_to, t.print_format_id, t.is_default";
            // Reads one template by its id. In fltEmailSMSTemplate, where 1 = 1 lets the caller's
            // conditions in @0 each begin with and, or be empty.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_EmailSMSTemplate, new Query("select " + TemplateColumns + " from con_setup_email_sms_template t where t.id = @0"));
            // @0: the caller's conditions (company, mode, document type).
            m_ListGetSubQuery.Add(GetQuerySubType.fltEmailSMSTemplate, new Query(
                "select t.id, t.name, t.mode, t.vtype, t.subject from con_setup_email_sms_template t where 1 = 1 @0 order by t.name"));

            // The user's points of a period (@4: the users asked for).
            m_ListGetSubQuery.Add(GetQuerySubType.GetUserTracking, new Query(
                "select t.user_id, u.name as user_name, t.updated_at, t.longitude, t.latitude, t.location, t.distance, t.party_id " +
                " from log_user_tracking t left outer join ent_user u on u.id = t.user_id " +
                " where t.enterprise_id = @0 and t.company_id = @1 and t.updated_at between @2 and @3 @4 order by t.user_id, t.updated_at"));

            // The mails of a kind sent to a user, newest first (to send one again).
            m_ListGetSubQuery.Add(GetQuerySubType.GetCommunicationLog, new Query(
                "select l.enterprise_id, l.company_id, l.subject, l.message, l.email_to as message_to, l.email_from_name as message_from, l.link_path as linkpath, " +
                " l.cc, l.bcc, l.name, t.vid, t.vno, t.vtype " +
                " from enterprise.log_communication l " +
                " left outer join enterprise.log_url_transaction t on t.id = (select x.id from enterprise.log_url_transaction x where x.company_id = l.company_id " +
                "   and x.mail_type = l.mail_type and x.updated_at <= l.updated_at order by x.updated_at desc limit 1) " +
                " where l.enterprise_id = @0 and l.company_id = @1 and l.user_id = @2 and l.mail_type = @3 order by l.updated_at desc"));
            #endregion
        }

        /// <summary>
        /// Adds the write queries to m_ListSetSubQuery. Replacing a set of rows is done in two
        /// separate entries: a delete over the keys, then inserts. This holds for menu rights,
        /// shortcut keys, grid layouts, approval advancement, schedules and pull authorisations.
        /// The delete has to run first, or the old and new rows stand side by side.
        /// </summary>
        static void PopulateSetSetup()
        {
            #region Users and roles
            // The role's id is bound as @2, next to the enterprise id in @0.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteMstUserRole, new Query("delete from mst_user_role where enterprise_id = @0 and id = @2"));
            // A user deleted from a company loses his access to it.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteUserFromEnterprise, new Query(
                "delete from enterprise.ent_user_company_mapping where enterprise_id = @0 and company_id = @1 and user_id = @2"));
            #endregion

            #region Menu rights, favourite menus and shortcut keys
            // Only granted rights are kept; the user or the role column is empty for the other.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUserMenuRights, new Query(InsertText("con_user_permission_object",
                "id, updated_at, enterprise_id, company_id, user_id, menu_id, right_type, allowed, user_role_id")));
            // @2: the user or role and the menu range being saved.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteUserMenuRights, new Query(
                "delete from con_user_permission_object where enterprise_id = @0 and company_id = @1 @2"));

            // A menu is a favourite of a user once.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveFavouriteMenu, new Query(
                "if not exists (select count(*) from con_favourite_menu where company_id = @3 and object_id = @4 and user_id = @5) then " +
                InsertText("con_favourite_menu", "id, updated_at, enterprise_id, company_id, object_id, user_id") +
                " else update con_favourite_menu set updated_at = @1 where company_id = @3 and object_id = @4 and user_id = @5"));
            // Removes one favourite, and all four keys must match.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteFavouriteMenu, new Query(
                "delete from con_favourite_menu where enterprise_id = @0 and company_id = @1 and object_id = @2 and user_id = @3"));

            // Clears every shortcut key of the enterprise, so the saves that follow rebuild the
            // whole set.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteShortcutKeys, new Query("delete from con_shortcut_keys where enterprise_id = @0"));
            // Inserts one row per object and key combination, with sync_state taken from @6.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveShortcutKeys, new Query(
                "insert into con_shortcut_keys (id, updated_at, enterprise_id, object_id, modifier, `keys`, sync_state) values (@0, @1, @2, @3, @4, @5, @6)"));
            #endregion

            #region Setups
            // Sets the lock date in the company's general setup, with @2 as the new
            // data_lock_upto.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateCompanyGeneralSetupLockUpto, new Query(
                "update con_setup_general set data_lock_upto = @2 where enterprise_id = @0 and company_id = @1"));

            // The placeholders in the condition line up with the column list: enterprise_id is the
            // third column (@2) and vtype the fourth (@3). These are the keys that
            // GetDocumentMiscConfiguration reads by.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveDocumentMiscConfiguration, new Query(UpsertText("con_uisetup_misc", "enterprise_id = @2 and vtype = @3",
                "id, updated_at, enterprise_id, vtype, config_value", "enterprise_id", "vtype")));

            // One approver (and alternate) of a master type.
            m_ListSetSubQuery.Add(SetQuerySubType.Save_MasterApprovalConfiguration, new Query(UpsertText("con_master_approval", "company_id = @3 and master_type = @4",
                "id, updated_at, enterprise_id, company_id, master_type, user_id, alternate_user_id", "enterprise_id", "company_id", "master_type")));

            // The company's signing certificate replaces the one kept.
            m_ListSetSubQuery.Add(SetQuerySubType.Save_DigitalSignatureSetup, new Query(UpsertText("con_setup_digi_sign", "company_id = @3",
                "id, updated_at, enterprise_id, company_id, file_data, file_path, file_pass", "enterprise_id", "company_id")));
            #endregion

            #region Print formats and grid layouts
            // Print formats are matched by id alone. The enterprise copy below writes to
            // enterprise.ab_print_format and has no enterprise_id or predefined column.
            m_ListSetSubQuery.Add(SetQuerySubType.SavePrintFormat, new Query(UpsertText("ab_print_format", "id = @0",
                "id, updated_at, enterprise_id, name, vtype, format_data, predefined, print_type, next_format_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SavePrintFormatInEnterprise, new Query(UpsertText("enterprise.ab_print_format", "id = @0",
                "id, updated_at, name, vtype, format_data, print_type, next_format_id")));
            // Enterprise, vtype and id must all match, so an id given with the wrong vtype deletes
            // nothing.
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePrintFormat, new Query(
                "delete from ab_print_format where enterprise_id = @0 and vtype = @1 and id = @2"));

            // The format a document type prints with unless another is chosen.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateDefaultPrintFormat, new Query(
                "if not exists (select count(*) from con_print_configuration where company_id = @2 and object_id = @3) then " +
                "insert into con_print_configuration (id, updated_at, enterprise_id, company_id, object_id, default_format_id, default_no_of_copies) values (@0, now(), @1, @2, @3, @4, 1)" +
                " else update con_print_configuration set default_format_id = @4, updated_at = now() where company_id = @2 and object_id = @3"));

            // Records one printing of a document together with the format it used.
            m_ListSetSubQuery.Add(SetQuerySubType.LogPrint, new Query(InsertText("log_print",
                "id, updated_at, enterprise_id, company_id, user_id, vid, format_id, vtype")));

            // Uses the same three keys that Display_GridConfig reads. Run ahead of
            // Save_GridConfig, it leaves a single layout for those keys.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_GridConfig, new Query(
                "delete from con_grid where enterprise_id = @0 and vtype = @1 and web_desktop = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.Save_GridConfig, new Query(InsertText("con_grid",
                "id, updated_at, enterprise_id, vtype, config_value, web_desktop")));
            #endregion

            #region Approvals, schedules, integrations and other configuration
            // Clears one level of a document type's advancement, after which
            // Save_ApprovalAdvancement adds one row per location. level is backquoted here and in
            // the reads.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ApprovalAdvancement, new Query(
                "delete from con_uisetup_approval_adv where enterprise_id = @0 and company_id = @1 and vtype = @2 and `level` = @3"));
            // Ten placeholders in column order: level is @5 and location_user_id is @9, the column
            // that Display_ApprovalAdvancement joins to ent_user.
            m_ListSetSubQuery.Add(SetQuerySubType.Save_ApprovalAdvancement, new Query(
                "insert into con_uisetup_approval_adv (id, updated_at, enterprise_id, company_id, vtype, `level`, approval_type, default_approver_id, location_id, location_user_id) " +
                " values (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9)"));

            // Removes every schedule row of document @2, whatever its vtype or date.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteScheduleConfiguration, new Query(
                "delete from con_schedule_document where enterprise_id = @0 and company_id = @1 and vid = @2"));
            // Inserts one row per schedule date and carries party_id and amount on each row.
            // GetMiscInfoForScheduler derives such values from the postings as sum(abs(amount)) /
            // 2. A document that posts 500 to one account and -500 to another gives 1000 / 2 =
            // 500, and max(party_id) picks one party when rows carry several. status is not
            // written here; UpdateScheduleDocumentStatus sets it.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveScheduleConfiguration, new Query(InsertText("con_schedule_document",
                "id, updated_at, enterprise_id, company_id, vtype, vid, party_id, amount, description, schedule_interval, start_date, end_date, day_of_week, " +
                "day_of_month, month, schedule_on")));
            // What was done with a scheduled document on its date.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateScheduleDocumentStatus, new Query(
                "update con_schedule_document set status = @5, updated_at = now(), sync_state = 0 where enterprise_id = @0 and company_id = @1 and vtype = @2 and vid = @3 " +
                " and date(schedule_on) = date(@4)"));

            // One row per service and user (and bank account); a save replaces its setup and
            // waits for the service's answer again.
            const string IntegrationColumns = "id, updated_at, enterprise_id, company_id, bank_id, user_id, int_type, config_value, source";
            // The @n in the condition are positions in IntegrationColumns: company_id is @3,
            // bank_id @4, user_id @5 and int_type @6. ifnull on both sides makes a null user_id
            // equal a null @5, so a setup with no user still finds its one row.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdateConIntegrationGeneralConfig, new Query(UpsertText("con_setup_integration",
                "company_id = @3 and int_type = @6 and ifnull(user_id, '') = ifnull(@5, '')", IntegrationColumns, "enterprise_id", "company_id", "int_type", "user_id")));
            // Adds bank_id = @4 to the match, so each bank account of a service keeps its own row.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdateConIntegrationBankAccount, new Query(UpsertText("con_setup_integration",
                "company_id = @3 and int_type = @6 and bank_id = @4 and ifnull(user_id, '') = ifnull(@5, '')", IntegrationColumns, "enterprise_id", "company_id", "int_type", "bank_id", "user_id")));
            // Same text as SaveUpdateConIntegrationGeneralConfig, registered under its own key.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_Integration_Config_Without_bank, new Query(UpsertText("con_setup_integration",
                "company_id = @3 and int_type = @6 and ifnull(user_id, '') = ifnull(@5, '')", IntegrationColumns, "enterprise_id", "company_id", "int_type", "user_id")));
            // These parameters are not in column order: @2 is bank_id, @3 user_id, @4 int_type and
            // @5 the new status. Both ifnull tests let null keys match, so the update reaches a
            // row with no bank as well as a bank row.
            m_ListSetSubQuery.Add(SetQuerySubType.Update_Integration_ConfigStatus, new Query(
                "update con_setup_integration set status = @5, updated_at = now() where enterprise_id = @0 and company_id = @1 and int_type = @4 " +
                " and ifnull(bank_id, '') = ifnull(@2, '') and ifnull(user_id, '') = ifnull(@3, '')"));
            // Razorpay setup is matched by its own id (@0).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_Integration_Razropay, new Query(UpsertText("con_setup_razorpay", "id = @0",
                "id, updated_at, enterprise_id, company_id, account_id, stakeholder_id, product_id, tnc_accepted", "enterprise_id", "company_id")));

            // The connection details are matched on company_id (@3), the fourth column in the
            // list.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUpdate_AttendanceIntegrationConnection, new Query(UpsertText("con_setup_hr_att_int", "company_id = @3",
                "id, updated_at, enterprise_id, company_id, db_type, server_name, user_name, db_password, db_name, port_no, file_path, query", "enterprise_id", "company_id")));

            // Ten miscellaneous percentages per company, matched on company_id (@3).
            // GetSalaryComponentsPercentage reads this row.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveSalaryComponentsPercentage, new Query(UpsertText("con_salary_component", "company_id = @3",
                "id, updated_at, enterprise_id, company_id, misc1_per, misc2_per, misc3_per, misc4_per, misc5_per, misc6_per, misc7_per, misc8_per, misc9_per, misc10_per",
                "enterprise_id", "company_id")));

            // Together with SaveAuthoriseCompanyToPullData this replaces the company's list: the
            // delete removes every row, and each insert adds one other company.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteAuthoriseCompanyToPullData, new Query(
                "delete from con_auth_company_to_pull where enterprise_id = @0 and company_id = @1"));
            // Each row names the other company by id and by code, with a customer_id and a
            // vendor_id.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAuthoriseCompanyToPullData, new Query(InsertText("con_auth_company_to_pull",
                "id, updated_at, enterprise_id, company_id, other_company_id, other_company_code, customer_id, vendor_id")));

            // Deletes every map_common row of one mapping type (@2) for the company. Rows of other
            // types in the same table, such as those Display_GhanaTaxcodeMapping reads, stay in
            // place.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteChildCompanyVsCustomerMapping, new Query(
                "delete from map_common where enterprise_id = @0 and company_id = @1 and mapping_type = @2"));

            // An item of the other company is mapped once; a new mapping replaces the old one.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUnmappedItemAccrossCompany, new Query(UpsertText("map_item_across_company",
                "company_id = @3 and from_company_id = @4 and from_item_id = @5",
                "id, updated_at, enterprise_id, company_id, from_company_id, from_item_id, item_id", "enterprise_id", "company_id", "from_company_id", "from_item_id")));
            #endregion

            #region Notifications, attachments, templates and logs
            // A new remark starts with the status given. UpdateAuditRemarkStatus changes it later,
            // and SaveAuditRemarkAction adds its follow-ups.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAuditRemark, new Query(InsertText("audit_remark",
                "id, updated_at, enterprise_id, company_id, user_id, subject, remark, status, type")));
            // Each action points at its remark through audit_id. The newest action's remark
            // becomes last_action in the audit lists.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAuditRemarkAction, new Query(InsertText("audit_remark_action",
                "id, updated_at, enterprise_id, company_id, audit_id, remark, status, user_id")));
            // Matched by id alone.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateAuditRemarkStatus, new Query("update audit_remark set status = @1 where id = @0"));
            // The columns line up with the condition: notification_id is @4 and user_id @5.
            // Marking a notice read a second time refreshes updated_at on its row. Once this row
            // exists, Get_PendingNotification and its count leave the notice out.
            m_ListSetSubQuery.Add(SetQuerySubType.MarkRead_Notification, new Query(
                "if not exists (select count(*) from ntr_notification_read where notification_id = @4 and user_id = @5) then " +
                InsertText("ntr_notification_read", "id, updated_at, enterprise_id, company_id, notification_id, user_id") +
                " else update ntr_notification_read set updated_at = @1 where notification_id = @4 and user_id = @5"));

            // Removes every attachment of document @0. DeleteGeneralAttachment below removes one
            // attachment by its own id within a company.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_AttachmentMobile, new Query("delete from et_document_attachment where vid = @0"));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteGeneralAttachment, new Query("delete from et_document_attachment where enterprise_id = @0 and company_id = @1 and id = @2"));

            // Templates are matched by their id (@0). is_default, which Display_EmailSMSTemplate
            // reads, is not among the columns written.
            m_ListSetSubQuery.Add(SetQuerySubType.Save_EmailSMSTemplate, new Query(UpsertText("con_setup_email_sms_template", "id = @0",
                "id, updated_at, enterprise_id, company_id, name, subject, message, vtype, mode, dlt_approval_id, send_on, cc, bcc, attachment_required, " +
                "sms_template_id, send_voucher_attachment, waba_campaign_id, whatsapp_send_type, send_digitally_signed_document, send_to, print_format_id",
                "enterprise_id", "company_id")));

            // Writes one free-text log line, classed by log_type.
            m_ListSetSubQuery.Add(SetQuerySubType.LogMisc, new Query(InsertText("log_misc", "id, updated_at, enterprise_id, company_id, user_id, log_type, description")));
            // Each tracked point is one row. GetUserTracking reads the rows back per user, in time
            // order, between two instants.
            m_ListSetSubQuery.Add(SetQuerySubType.Save_UserTracking, new Query(InsertText("log_user_tracking",
                "id, updated_at, enterprise_id, company_id, user_id, longitude, latitude, distance, location, party_id")));
            #endregion
        }

        /// <summary>
        /// The website's side (support database): blog, enquiries, webinars, training requests and
        /// the WhatsApp plans a company buys.
        /// </summary>
        static void PopulateGetWebsite()
        {
            // Approved posts of a blog, newest first; the top N by reads, the latest N by date.
            const string BlogColumns = "b.id, b.updated_at, b.title, b.description, b.image, b.partner_code, b.submitted_by, b.post_date, b.approval_status, b.type, b.read_count";
            // Lists every post of a type, whatever its approval_status, newest post first.
            m_ListGetSubQuery.Add(GetQuerySubType.GetBlogList, new Query(
                "select " + BlogColumns + " from support.ab_blog b where b.type = @0 order by b.post_date desc"));
            // Only approved posts (approval_status = 1) are returned. limit @1 needs a whole
            // number: @1 = 5 returns at most five posts, most read first, and at equal reads
            // newest first.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTopNBlogs, new Query(
                "select " + BlogColumns + " from support.ab_blog b where b.type = @0 and b.approval_status = 1 order by b.read_count desc, b.post_date desc limit @1"));
            // Uses the same approval filter but ranks by post date only.
            m_ListGetSubQuery.Add(GetQuerySubType.GetLatestBlogs, new Query(
                "select " + BlogColumns + " from support.ab_blog b where b.type = @0 and b.approval_status = 1 order by b.post_date desc limit @1"));

            // @0: the caller's condition on the account's e-mail and phone.
            m_ListGetSubQuery.Add(GetQuerySubType.IsEmailorPhoneExistsInABAccounts, new Query("select a.* from support.ab_accounts a @0 order by a.code desc limit 1"));

            // Registrations for the webinars from a date on.
            const string RegistrationColumns = "r.id, r.schedule_id, r.name, r.business_name, r.email, r.phone, s.title, s.schedule_date";
            // The inner join leaves out a registration without a schedule row. date(@0) drops the
            // time, so every webinar on that day is included.
            m_ListGetSubQuery.Add(GetQuerySubType.GetWebnairsSchedule, new Query(
                "select " + RegistrationColumns + " from support.ab_webinar_registration r inner join support.ab_webinar_schedule s on s.id = r.schedule_id " +
                " where s.schedule_date >= date(@0) order by s.schedule_date, r.name"));
            // The left join here shows a registration even when its schedule row is missing, with
            // a null title and schedule_date.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_WebnairsRegistration, new Query(
                "select " + RegistrationColumns + " from support.ab_webinar_registration r left outer join support.ab_webinar_schedule s on s.id = r.schedule_id where r.id = @0"));
            // where 1 = 1 lets @0 be empty or a run of conditions that each begin with and.
            // Results are ordered latest webinar first.
            m_ListGetSubQuery.Add(GetQuerySubType.GetList_WebnairsRegistration, new Query(
                "select " + RegistrationColumns + " from support.ab_webinar_registration r left outer join support.ab_webinar_schedule s on s.id = r.schedule_id " +
                " where 1 = 1 @0 order by s.schedule_date desc, r.name"));
        }

        /// <summary>
        /// Adds the website's write queries, most of them against the support schema.
        /// </summary>
        static void PopulateSetWebsite()
        {
            // A new post is inserted with the approval_status and read_count given.
            // UpdateBlogApprovalStatus and UpdateBlogReadCounter change these afterwards.
            m_ListSetSubQuery.Add(SetQuerySubType.SavePostBlog, new Query(InsertText("support.ab_blog",
                "id, updated_at, title, description, image, partner_code, submitted_by, post_date, approval_status, type, read_count")));
            // The database does the increment inside one update, so the caller never reads the
            // count first. An unknown id changes no row.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateBlogReadCounter, new Query("update support.ab_blog set read_count = read_count + 1 where id = @0"));
            // Only approval_status = 1 makes a post eligible for GetTopNBlogs and GetLatestBlogs.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateBlogApprovalStatus, new Query("update support.ab_blog set approval_status = @1, updated_at = now() where id = @0"));

            // Inserts one row per enquiry. Nothing here looks for an earlier enquiry with the same
            // e-mail.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEnquiry, new Query(InsertText("support.ab_enquiry",
                "id, updated_at, email, phone_no, name, description, required_news_letter, company, no_of_employee, turnover")));

            // Deletes one registration by id and leaves its webinar schedule in place.
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_WebnairsRegistration, new Query("delete from support.ab_webinar_registration where id = @0"));

            // is_confirmed and confirmed_on are not part of the insert; UpdateTrainingConfirmation
            // sets them.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTrainingRegistration, new Query(InsertText("support.ab_training_registration",
                "id, updated_at, topic, requested_date, requested_time_slot, requester_name, business_name, email, phone")));
            // confirmed_on takes the database's now(), not a time from the caller, so running this
            // twice moves confirmed_on forward.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateTrainingConfirmation, new Query(
                "update support.ab_training_registration set is_confirmed = 1, confirmed_on = now() where id = @0"));

            // The caller's whole statement (the company's WhatsApp login).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateWhatsAppRegisterInfo, new Query("@0"));
            // Logs each WhatsApp plan purchase, with its status, in the enterprise schema.
            m_ListSetSubQuery.Add(SetQuerySubType.LogWhatsAppPurchase, new Query(InsertText("enterprise.log_whatsapp_purchase",
                "id, updated_at, enterprise_id, company_id, plan_id, status")));
        }
    }
}
