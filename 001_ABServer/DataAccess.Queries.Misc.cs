namespace ABServer
{
    /// <summary>
    /// What is left between the areas: the website's questions and answers and the partners'
    /// test, a login looked up for a forgotten password, mailed links (an invitation, a document),
    /// partners by code, the parent company's code, the fields of a document that its mail and
    /// SMS fill in, a customer's remark on a mailed document, crashes of the desktop screens, the
    /// support team's log, users mapped to employees and sales executives (by phone), each user's
    /// dashboard, and the licence of an offline installation.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetMisc()
        {
            #region Questions and the partners' test (support database)
            // A question (or every one, for an empty @0) with its answers, one row per answer.
            m_ListGetSubQuery.Add(GetQuerySubType.GetQuestionWithAnswer, new Query(
                "select q.id as question_id, q.description as question, q.question_date, q.subject, q.submitted_by as question_submitted_by, q.user_id, " +
                " (select concat_ws(' ', u.first_name, u.last_name) from enterprise.ent_user u where u.id = q.user_id) as user_name, " +
                " a.id as answer_id, a.answer_date, a.description as answer, a.submitted_by as answer_submitted_by " +
                " from support.ab_question q left outer join support.ab_answer a on a.question_id = q.id " +
                " where (ifnull(@0, '') = '' or q.id = @0) order by q.question_date desc, q.updated_at desc, a.answer_date, a.updated_at"));
            // The test's questions with their choices (not the right one); the partner (@0) sees
            // them in their order.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTestQuestion, new Query(
                "select q.id as question_id, q.question, q.option1, q.option2, q.option3, q.option4, q.sequence, @0 as partner_id " +
                " from support.ab_test_question q where q.inactive = 0 order by q.sequence, q.id"));
            // A test taken: the answers against the right ones and whether the points reached
            // the pass mark (points: the percentage of right answers).
            m_ListGetSubQuery.Add(GetQuerySubType.GetTestResult, new Query(
                "select r.id as result_id, r.partner_id, r.result_date, r.gain_point as pass_point, count(a.id) as total_questions, " +
                " sum(case when a.answer_option = q.right_option then 1 else 0 end) as right_answers, " +
                " round(100 * sum(case when a.answer_option = q.right_option then 1 else 0 end) / greatest(count(a.id), 1), 2) as points, " +
                " case when 100 * sum(case when a.answer_option = q.right_option then 1 else 0 end) / greatest(count(a.id), 1) >= r.gain_point then 'Pass' else 'Fail' end as result " +
                " from support.ab_test_result r left outer join support.ab_test_answer a on a.result_id = r.id " +
                " left outer join support.ab_test_question q on q.id = a.question_id where r.id = @0 " +
                " group by r.id, r.partner_id, r.result_date, r.gain_point"));
            #endregion

            #region Logins, links, partners
            // An active user by login name or mail, with the password in force.
            m_ListGetSubQuery.Add(GetQuerySubType.VerifyLoginUser, new Query(
                "select u.id, u.enterprise_id, u.phone_no, u.email as email_id, " +
                " (select p.password from enterprise.ent_user_password p where p.user_id = u.id order by p.password_date desc, p.updated_at desc limit 1) as password " +
                " from enterprise.ent_user u where (u.login_name = @0 or u.email = @0) and u.inactive = 0 order by case when u.login_name = @0 then 0 else 1 end limit 1"));
            // A mailed link (url_type 0 while open, 1 accepted, 2 rejected).
            m_ListGetSubQuery.Add(GetQuerySubType.GetURLInfo, new Query(
                "select l.url_type, l.enterprise_id, l.company_id, l.user_id, l.partner_type from enterprise.log_url l where l.id = @0"));
            // A mailed document link: the printed file it shows.
            m_ListGetSubQuery.Add(GetQuerySubType.GetDocumentURLInfo, new Query(
                "select t.enterprise_id, t.company_id, t.file_name, t.vid, t.vno, t.vtype from enterprise.log_url_transaction t where t.id = @0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetPartnerIDFromCode, new Query(
                "select e.id from enterprise.ent_enterprise e where e.partner_code = @0 and ifnull(@0, '') <> '' limit 1"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetParentCompanyCode, new Query(
                "select p.code from con_setup_general g inner join enterprise.ent_company p on p.id = g.parent_company_id where g.company_id = @0"));
            #endregion

            // The fields of a document (@3: its table, as doc) its mail, SMS and WhatsApp fill
            // in: whom to send to (@4: the document's own mail first, where it has one, as "when
            // ... then ..."), the party (or POS customer), its place and balance, the branch, the
            // amount posted (for a document that posts nothing, such as an order: party and
            // amount of its log), the document's Razorpay link; @5 adds the table's own fields.
            m_ListGetSubQuery.Add(GetQuerySubType.Get_Voucher_Email_SMS, new Query(
                "select doc.id, doc.vno as document_no, doc.vdate as document_date, doc.remark as document_narration, " +
                " coalesce(nullif(case @4 when 0 = 1 then '' end, ''), case when p.id is not null then p.billing_email when pc.id is not null then pc.email else '' end) as email_send_to, " +
                " coalesce(nullif(p.billing_phone, ''), pc.phone, '') as sms_send_to, p.name as party_name, p.code as party_code, pc.id as pos_party_id, " +
                " (select c.name from mst_city c where c.id = p.billing_city_id) as party_city_name, (select s.name from mst_state s where s.id = p.billing_state_id) as party_state_name, " +
                " round((select sum(case when t.debit_credit = " + (int)ABGeneral.AbDebitCredit.Debit + " then t.amount else -t.amount end) from et_transaction_master t " +
                "  where t.company_id = doc.company_id and t.party_id = p.id), 2) as party_balance, cast(0 as decimal(20,6)) as loyality_point_balance, " +
                " (select l.name from mst_location l where l.id = doc.branch_id) as location_name, (select l.phone from mst_location l where l.id = doc.branch_id) as location_phone, " +
                " (select c.company_name from ent_company c where c.id = @1) as company_name, (select c.phone from ent_company c where c.id = @1) as company_mobile, " +
                " round(coalesce((select sum(t.amount) from et_transaction_master t where t.vid = doc.id and t.debit_credit = " + (int)ABGeneral.AbDebitCredit.Debit + "), " +
                "  (select l.amount from log_transaction l where l.vid = doc.id order by l.updated_at desc limit 1)), 2) as document_amount, " +
                " (select pl.payment_link from log_payment_link pl where pl.vid = doc.id and pl.payment_link_type = " + (int)ABGeneral.AbPaymentLink.RazorPay +
                "  order by pl.updated_at desc limit 1) as razor_pay_link @5 " +
                " from @3 doc left outer join mst_party p on p.id = coalesce((select t.party_id from et_transaction_master t where t.vid = doc.id and t.party_id is not null limit 1), " +
                "  (select l.party_id from log_transaction l where l.vid = doc.id and l.party_id is not null order by l.updated_at desc limit 1)) " +
                " left outer join mst_pos_customer pc on pc.id = coalesce((select t.pos_party_id from et_transaction_master t where t.vid = doc.id and t.pos_party_id is not null limit 1), " +
                "  (select l.pos_party_id from log_transaction l where l.vid = doc.id and l.pos_party_id is not null order by l.updated_at desc limit 1)) " +
                " where doc.enterprise_id = @0 and doc.company_id = @1 and doc.id = @2"));
        }

        static void PopulateSetMisc()
        {
            #region Questions and the partners' test
            m_ListSetSubQuery.Add(SetQuerySubType.SaveQuestion, new Query(InsertText("support.ab_question",
                "id, updated_at, subject, description, submitted_by, question_date, user_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveAnswer, new Query(InsertText("support.ab_answer",
                "id, updated_at, question_id, description, submitted_by, answer_date")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTestAnswer, new Query(InsertText("support.ab_test_answer",
                "id, updated_at, result_id, partner_id, question_id, answer_option")));
            // gain_point: the points (percentage of right answers) that pass.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTestResult, new Query(InsertText("support.ab_test_result",
                "id, updated_at, partner_id, result_date, gain_point")));
            #endregion

            // A customer's remark on a document mailed to him.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCustomerRemark, new Query(InsertText("log_customer_remark",
                "id, updated_at, enterprise_id, company_id, vid, vno, vtype, remark")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveReportUICrash, new Query(InsertText("enterprise.log_ui_crash",
                "id, updated_at, model, exception, ui_name, function_name, crash_date_time, value_on_watch")));
            // The support team's own log (account manager changes, subscriptions extended, ...).
            m_ListSetSubQuery.Add(SetQuerySubType.InsertSupportLogMisc, new Query(InsertText("support.log_support_misc",
                "id, updated_at, log_type, crm_user_id, from_manager_id, to_manager_id, accounts_code, company_code, for_days, remark")));

            #region Users mapped to employees and sales executives (their phone is the user's)
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUserEmployeeMapping, new Query(
                "update mst_employee set current_phone = @3, updated_at = now(), sync_state = 0 where enterprise_id = @0 and company_id = @1 and id = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteUserEmployeeMapping, new Query(
                "update mst_employee set current_phone = null, updated_at = now(), sync_state = 0 where enterprise_id = @0 and company_id = @1 and current_phone = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUserSalesmanMapping, new Query(
                "update mst_sales_executive set phone = @3, updated_at = now(), sync_state = 0 where enterprise_id = @0 and company_id = @1 and id = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteUserSalesmanMapping, new Query(
                "update mst_sales_executive set phone = null, updated_at = now(), sync_state = 0 where enterprise_id = @0 and company_id = @1 and phone = @2"));
            #endregion

            #region A user's dashboard: key figure groups and widgets
            const string DeleteDashboard = "delete from con_user_dashboard_keyfigure where enterprise_id = @0 and user_id = @1; " +
                "delete from con_user_dashboard_widget where enterprise_id = @0 and user_id = @1";
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteDashboardConfig, new Query(DeleteDashboard));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteDashboardConfiguration, new Query(DeleteDashboard));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveDashboardKeyFigures, new Query(InsertText("con_user_dashboard_keyfigure",
                "id, updated_at, enterprise_id, user_id, seq, keyfigure_group_type, zoom_widget_type, zoom_view_type, zoom_color_pallet")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveDashboardWidget, new Query(InsertText("con_user_dashboard_widget",
                "id, updated_at, enterprise_id, user_id, seq, widget_type, view_type, color_pallet")));
            #endregion
        }

        static void PopulateGetLicence()
        {
            // The current subscription of each company of the enterprise (the row with the latest
            // to_period), with the enterprise's licence mode and maintenance end.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSubscriptionInfoForEnterprise, new Query(
                "select e.register_for, e.amc_upto, s.company_id, s.from_period, s.to_period, s.product_type, s.allowed_users " +
                " from enterprise.ent_enterprise e inner join enterprise.ent_subscription s on s.enterprise_id = e.id " +
                " where e.id = @0 and s.id = (select x.id from enterprise.ent_subscription x where x.company_id = s.company_id order by x.to_period desc, x.updated_at desc limit 1) " +
                " order by s.company_id"));
            // The licence last given to the enterprise (encrypted, as given).
            m_ListGetSubQuery.Add(GetQuerySubType.GetLicenseManager, new Query(
                "select l.id, l.info, l.updated_at from enterprise.lic_license_manager l where l.enterprise_id = @0"));
        }

        static void PopulateSetLicence()
        {
            m_ListSetSubQuery.Add(SetQuerySubType.SaveLicenseManager, new Query(InsertText("enterprise.lic_license_manager", "id, updated_at, enterprise_id, info")));
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateLicenseManager, new Query(
                "update enterprise.lic_license_manager set info = @1, updated_at = now() where enterprise_id = @0"));
        }
    }
}
