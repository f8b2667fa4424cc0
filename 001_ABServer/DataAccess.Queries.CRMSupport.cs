/*
 * Registers the SQL behind the support and CRM screens and reports. PopulateGetCRMSupport adds
 * read queries to m_ListGetSubQuery under GetQuerySubType keys, and PopulateSetCRMSupport adds
 * writes to m_ListSetSubQuery under SetQuerySubType keys. Shared fragments (CrmUserName,
 * AccountColumns, AccountFrom, LastCommunication, Subscription and the local SupportLog, TechQuery
 * and ItemLine) are joined into each query text once, when it is registered, so changing a
 * fragment changes every query built from it. Enum members are cast to int and written into the
 * SQL as literal numbers, so the stored codes must match those enum values. Positional
 * placeholders take either bound values or, where a comment says conditions, SQL text pasted in,
 * and their order differs from query to query.
 */
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The internal CRM of the support database: support tickets, trainings and their feedback,
    /// chatbot chats, the team's users, and the CRM reports on accounts (ab_accounts: the leads and
    /// customers), partners, subscriptions (enterprise.ent_subscription) and the team's own work.
    /// The reports take the caller's period and a condition pasted in on the aliases named at
    /// each query (acc/ac the account, manager/crm_user/u the team member, p the partner).
    /// Tables are named with their database, so a query answers on the support or the
    /// enterprise connection alike.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>The name of a team member the column points at.</summary>
        static string CrmUserName(string column)
        {
            // Builds a correlated subquery that looks the name up by id, so a query gets a name
            // column without adding a join. The column is pasted in as raw text and must be an
            // expression valid in the outer query. For example, "s.manager_id" gives " (select
            // x.name from support.crm_user x where x.id = s.manager_id) ". A null column or an id
            // with no user yields a null name and keeps the outer row. The spaces at both ends let
            // the result sit between other fragments without running words together.
            return " (select x.name from support.crm_user x where x.id = " + column + ") ";
        }

        /// <summary>The columns of an account (acc) with its manager (manager) and enterprise (e).</summary>
        const string AccountColumns = " acc.code, acc.dated, acc.updated_at, acc.company_name, concat(ifnull(acc.first_name, ''), ' ', ifnull(acc.last_name, '')) as contact_name, " +
            " acc.phone_no, acc.email_id, acc.city, acc.state, acc.country, acc.industry_name, acc.source_name, acc.utm_source, acc.utm_medium, acc.utm_campaign, " +
            " acc.utm_creative, acc.status, acc.status_name, acc.closure_reason, acc.closure_remark, acc.enterprise_id, e.enterprise_name, acc.partner_id, acc.partner_code, " +
            " acc.accounts_manager_id, manager.name as manager_name, manager.user_type as manager_user_type, acc.demo_done, acc.dsk_log_count, acc.mob_log_count ";

        /// <summary>
        /// Both joins are left outer joins, so an account with no manager or no enterprise still
        /// appears, with manager_name and enterprise_name null. AccountColumns reads the manager
        /// and e aliases declared here, so any query selecting AccountColumns needs this from
        /// clause. The Subscription join reads acc.enterprise_id, so it must be appended after
        /// AccountFrom and before the where clause. AccountFrom ends without a where clause, so
        /// each query adds its own. LastCommunication's subqueries on acc.code also work only
        /// inside this from.
        /// </summary>
        const string AccountFrom = " from support.ab_accounts acc left outer join support.crm_user manager on manager.id = acc.accounts_manager_id " +
            " left outer join enterprise.ent_enterprise e on e.id = acc.enterprise_id ";

        /// <summary>The latest communication with an account (acc).</summary>
        const string LastCommunication = " (select c.remark from support.ab_accounts_communication c where c.accounts_id = acc.code order by c.updated_at desc limit 1) as last_remark, " +
            " (select c.updated_at from support.ab_accounts_communication c where c.accounts_id = acc.code order by c.updated_at desc limit 1) as last_remark_date, " +
            " (select count(*) from support.ab_accounts_communication c where c.accounts_id = acc.code) as attempts ";

        /// <summary>The latest subscription of an account's enterprise.</summary>
        const string Subscription = " left outer join enterprise.ent_subscription sub on sub.id = (select s2.id from enterprise.ent_subscription s2 where s2.enterprise_id = acc.enterprise_id " +
            " order by s2.to_period desc limit 1) ";

        static void PopulateGetCRMSupport()
        {
            #region Support tickets, trainings and users
            // The account of an enterprise raising a ticket: who to tell and who looks after it.
            m_ListGetSubQuery.Add(GetQuerySubType.GetEnterpriseInfoInSupportTicket, new Query(
                "select a.phone_no, a.first_name, a.email_id, a.accounts_manager_id as suggested_manager_id from support.ab_accounts a where a.enterprise_id = @0 order by a.code desc limit 1"));
            // Gives the next ticket number as one more than the highest stored. For example, a
            // highest number of 41 gives 42, and an empty ticket table gives ifnull(null, 0) + 1 =
            // 1. The where clause keeps the ticket rows in play only when @0 is null or an empty
            // string, since ifnull turns a null into ''.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSupportTicketNumber, new Query(
                "select ifnull(max(ticket_no), 0) + 1 as ticket_no from support.support_ticket where ifnull(@0, '') = ''"));
            // Tickets (s) with their state after the latest action (a): @0..@1 the period of @3
            // (s: raised, a: acted on), @2 the caller's conditions.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSupportRegister, new Query(
                "select s.id, s.ticket_no, s.updated_at as ticket_date, s.enterprise_id, e.enterprise_name, e.phone_no as enterprise_phone, s.company_id, s.subject, s.description, " +
                " s.modules, s.category, s.type, s.application, s.duration, s.prefered_datetime, s.prefered_datetime_upto, s.target_datetime, s.prefered_language, s.phone_no, " +
                " s.manager_id, " + CrmUserName("s.manager_id") + " as manager_name, s.rating, a.status, " + GetEnumCaseQuery(typeof(ABSupportStatus), "a.status") + " as status_name, " +
                " a.remark as last_remark, a.updated_at as last_action_date, a.user_id as last_action_user_id, " + CrmUserName("a.user_id") + " as last_action_user_name " +
                " from support.support_ticket s inner join (select t.id as ticket_id, " +
                " coalesce((select x.status from support.support_ticket_action x where x.ticket_id = t.id order by x.updated_at desc limit 1), t.status) as status, " +
                " coalesce((select x.updated_at from support.support_ticket_action x where x.ticket_id = t.id order by x.updated_at desc limit 1), t.updated_at) as updated_at, " +
                " (select x.remark from support.support_ticket_action x where x.ticket_id = t.id order by x.updated_at desc limit 1) as remark, " +
                " (select x.user_id from support.support_ticket_action x where x.ticket_id = t.id order by x.updated_at desc limit 1) as user_id " +
                " from support.support_ticket t) a on a.ticket_id = s.id left outer join enterprise.ent_enterprise e on e.id = s.enterprise_id " +
                " where @3.updated_at between @0 and @1 @2 order by s.updated_at desc"));
            // The topics of training with whether the enterprise (@0) was trained on them.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMTrn_GetTopicForTrainingFeedback, new Query(
                "select t.id, t.name, t.level, t.sequence, (select count(*) from support.crmtrn_training_detail d where d.enterprise_id = @0 and d.topic_id = t.id) as trained " +
                " from support.crmtrn_training_topic t where ifnull(t.inactive, 0) = 0 order by t.level, t.sequence, t.name"));
            // Lists active team members for a filter; a null inactive flag counts as active. @0 is
            // pasted after the inactive test, so it must start with "and" and use the alias u. An
            // empty @0 lists every active user. The id is returned under the name ID.
            m_ListGetSubQuery.Add(GetQuerySubType.fltCRMUser, new Query(
                "select u.id as ID, u.name, u.code, u.phone, u.email, u.user_type from support.crm_user u where ifnull(u.inactive, 0) = 0 @0 order by u.name"));
            #endregion

            #region Accounts
            // Accounts of a period (@0..@1) with their manager, subscription and last
            // communication (@2 on acc, manager).
            m_ListGetSubQuery.Add(GetQuerySubType.GetAccountsStatus, new Query(
                "select" + AccountColumns + ", sub.product_type, sub.from_period, sub.to_period, " + LastCommunication + AccountFrom + Subscription +
                " where acc.dated between @0 and @1 @2 order by acc.dated desc"));
            // The same with the demo given (@0 the conditions on acc, manager, e; @1..@2 the period).
            m_ListGetSubQuery.Add(GetQuerySubType.GetAccountsMISStatus, new Query(
                "select" + AccountColumns + ", " + LastCommunication + ", (select min(c.dated) from support.ab_accounts_communication c where c.accounts_id = acc.code and c.demo_done = 1) as demo_date " +
                AccountFrom + " where acc.dated between @1 and @2 @0 order by acc.dated desc"));
            // Lists accounts with their manager and last communication, with no subscription
            // columns and no period. The where 1 = 1 gives the pasted @0 something to follow, so
            // its conditions must begin with "and". An empty @0 returns every account, newest date
            // first. The three LastCommunication subqueries run for each account row, so the cost
            // grows with the number of accounts returned.
            m_ListGetSubQuery.Add(GetQuerySubType.GetAccountsForManager, new Query(
                "select" + AccountColumns + ", " + LastCommunication + AccountFrom + " where 1 = 1 @0 order by acc.dated desc"));
            // Accounts by month of their date (@0 on the account's manager or partner).
            m_ListGetSubQuery.Add(GetQuerySubType.GetMonthwiseAccountSummary, new Query(
                "select date_format(dated, '%Y-%m') as month, count(*) as accounts, sum(case when status = " + (int)ABAccountsStatus.Subscribed + " then 1 else 0 end) as subscribed, " +
                " sum(case when status = " + (int)ABAccountsStatus.Dead + " then 1 else 0 end) as dead, sum(case when status not in (" + (int)ABAccountsStatus.Subscribed + ", " +
                (int)ABAccountsStatus.Dead + ") then 1 else 0 end) as in_progress, sum(case when ifnull(demo_done, 0) = 1 then 1 else 0 end) as demo_done " +
                " from support.ab_accounts where 1 = 1 @0 group by date_format(dated, '%Y-%m') order by month"));
            // Accounts of each manager by month (@0..@1; @2 the conditions), the sales figures
            // filled in by the caller.
            m_ListGetSubQuery.Add(GetQuerySubType.GetMonthwiseAccountManagerSummary, new Query(
                "select acc.accounts_manager_id, manager.name as manager_name, date_format(acc.dated, '%Y-%m') as month, count(*) as accounts, " +
                " sum(case when acc.status = " + (int)ABAccountsStatus.Subscribed + " then 1 else 0 end) as subscribed, " +
                " sum(case when acc.status = " + (int)ABAccountsStatus.Dead + " then 1 else 0 end) as dead, cast(0 as decimal(20,6)) as revenue, cast(0 as decimal(20,6)) as discount, " +
                " cast(0 as decimal(20,6)) as discount_per, 0 as Basic, 0 as Premium, 0 as Ultima, 0 as Off_Single, 0 as Off_Multi, 0 as Off_Multi_Location, 0 as Enterprise " +
                " from support.ab_accounts acc left outer join support.crm_user manager on manager.id = acc.accounts_manager_id where acc.dated between @0 and @1 @2 " +
                " group by acc.accounts_manager_id, manager.name, date_format(acc.dated, '%Y-%m') order by manager.name, month"));
            // Paid orders of a period (@0..@1) by the account's manager and month.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPaidCustomerDetail2, new Query(
                "select acc.accounts_manager_id, date_format(o.vdate, '%Y-%m') as month, o.id as order_id, o.vdate, o.net_amount, ifnull(o.total, 0) - ifnull(o.net_amount, 0) as discount, " +
                " (select s.product_type from enterprise.ent_subscription s where s.enterprise_id = o.enterprise_id order by s.to_period desc limit 1) as product_type " +
                " from enterprise.lic_order o inner join support.ab_accounts acc on acc.enterprise_id = o.enterprise_id where o.vdate between @0 and @1 order by o.vdate"));
            // Subscriptions ending in the next @0 days (@1 on acc, manager).
            m_ListGetSubQuery.Add(GetQuerySubType.GetSubscriptionExpiredInNext_N_Days, new Query(
                "select" + AccountColumns + ", sub.product_type, sub.from_period, sub.to_period, datediff(sub.to_period, now()) as days_left " + AccountFrom +
                " inner join enterprise.ent_subscription sub on sub.enterprise_id = acc.enterprise_id and sub.product_type <> " + (int)ABSubscriptionProductType.Trial +
                " where sub.to_period between now() and date_add(now(), interval @0 day) @1 order by sub.to_period"));
            // Subscribed in a period (@0..@1) and not logged in since (@2 on ac, crm_user).
            m_ListGetSubQuery.Add(GetQuerySubType.GetAccountSubscribedButNotInUse, new Query(
                "select ac.code, ac.company_name, concat(ifnull(ac.first_name, ''), ' ', ifnull(ac.last_name, '')) as contact_name, ac.phone_no, ac.email_id, ac.state, " +
                " ac.enterprise_id, ac.accounts_manager_id, crm_user.name as manager_name, sub.product_type, sub.from_period, sub.to_period " +
                " from support.ab_accounts ac inner join enterprise.ent_subscription sub on sub.enterprise_id = ac.enterprise_id and sub.product_type <> " + (int)ABSubscriptionProductType.Trial +
                " left outer join support.crm_user crm_user on crm_user.id = ac.accounts_manager_id where sub.from_period between @0 and @1 " +
                " and ifnull(ac.dsk_log_count, 0) + ifnull(ac.mob_log_count, 0) = 0 @2 order by sub.from_period"));
            // Subscriptions over by a date (@0) and not renewed (@1 on acc).
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_DiscontinuedSubscription, new Query(
                "select acc.code, acc.company_name, concat(ifnull(acc.first_name, ''), ' ', ifnull(acc.last_name, '')) as contact_name, acc.phone_no, acc.email_id, acc.state, " +
                " acc.accounts_manager_id, (select x.name from support.crm_user x where x.id = acc.accounts_manager_id) as manager_name, e.enterprise_name, sub.product_type, sub.from_period, sub.to_period " +
                " from enterprise.ent_subscription sub inner join support.ab_accounts acc on acc.enterprise_id = sub.enterprise_id left outer join enterprise.ent_enterprise e on e.id = sub.enterprise_id " +
                " where sub.product_type <> " + (int)ABSubscriptionProductType.Trial + " and sub.to_period < @0 " +
                " and not exists (select 1 from enterprise.ent_subscription s2 where s2.company_id = sub.company_id and s2.to_period >= @0) @1 order by sub.to_period desc"));
            // Accounts closed as dead in a period (@0..@1; @2 on acc).
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_DiscontinuedLead, new Query(
                "select" + AccountColumns + ", " + LastCommunication + AccountFrom + " where acc.status = " + (int)ABAccountsStatus.Dead + " and acc.updated_at between @0 and @1 @2 order by acc.updated_at desc"));
            // Subscribed accounts of a period (@0..@1; @2 on ac) whose training the caller adds.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_AccountTrainingStatus, new Query(
                "select ac.code, ac.company_name, concat(ifnull(ac.first_name, ''), ' ', ifnull(ac.last_name, '')) as contact_name, ac.phone_no, ac.email_id, ac.state, ac.enterprise_id, " +
                " ac.accounts_manager_id, (select x.name from support.crm_user x where x.id = ac.accounts_manager_id) as manager_name, sub.product_type, sub.from_period, sub.to_period " +
                " from support.ab_accounts ac inner join enterprise.ent_subscription sub on sub.enterprise_id = ac.enterprise_id and sub.product_type <> " + (int)ABSubscriptionProductType.Trial +
                " where sub.from_period between @0 and @1 @2 order by sub.from_period"));
            // Each team member's accounts, calls, demos and subscriptions of a period (@0..@1; @2 on manager).
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_SalesTeamPerformance, new Query(
                "select manager.id as user_id, manager.name as user_name, manager.user_type, " +
                " (select count(*) from support.ab_accounts a where a.accounts_manager_id = manager.id and a.dated between @0 and @1) as accounts, " +
                " (select count(*) from support.ab_accounts_communication c where c.user_id = manager.id and c.updated_at between @0 and @1) as communications, " +
                " (select count(*) from support.ab_accounts_communication c where c.user_id = manager.id and c.demo_done = 1 and c.updated_at between @0 and @1) as demos, " +
                " (select count(*) from support.ab_accounts a where a.accounts_manager_id = manager.id and a.status = " + (int)ABAccountsStatus.Subscribed + " and a.updated_at between @0 and @1) as subscribed, " +
                " (select count(*) from support.ab_accounts a where a.accounts_manager_id = manager.id and a.status = " + (int)ABAccountsStatus.Dead + " and a.updated_at between @0 and @1) as dead " +
                " from support.crm_user manager where 1 = 1 @2 order by manager.name"));
            // The accounts' tasks still pending (@0 on t).
            m_ListGetSubQuery.Add(GetQuerySubType.GetPendingTaskForManager, new Query(
                "select t.id, t.updated_at, t.accounts_code, t.company_code, t.task_type, t.description, t.due_date, t.for_user_id, " + CrmUserName("t.for_user_id") + " as for_user_name, " +
                " t.created_by, " + CrmUserName("t.created_by") + " as created_by_name, acc.company_name, concat(ifnull(acc.first_name, ''), ' ', ifnull(acc.last_name, '')) as contact_name, " +
                " acc.phone_no, acc.email_id from support.ab_accounts_task t left outer join support.ab_accounts acc on acc.code = t.accounts_code " +
                " where t.status = " + (int)ABAccountsTaskStatus.Pending + " @0 order by t.due_date, t.updated_at"));
            // The support team's log of a period (@0..@1): managers changed, subscriptions
            // extended (days) and moved.
            const string SupportLog = "select l.updated_at, l.crm_user_id, (select x.name from support.crm_user x where x.id = l.crm_user_id) as crm_user_name, l.from_manager_id, " +
                " (select x.name from support.crm_user x where x.id = l.from_manager_id) as from_manager_name, l.to_manager_id, (select x.name from support.crm_user x where x.id = l.to_manager_id) as to_manager_name, " +
                " l.accounts_code, (select a.company_name from support.ab_accounts a where a.code = l.accounts_code) as company_name, l.company_code, l.for_days, l.remark " +
                " from support.log_support_misc l where date(l.updated_at) between @0 and @1 ";
            // SupportLog stops inside its where clause, so each of the three log queries appends
            // further "and" tests and its own order by. date(l.updated_at) compares whole days, so
            // passing the same date as @0 and @1 returns every entry of that day. This log keeps
            // rows with a new manager. ifnull(..., '') <> '' treats a null and an empty id alike
            // as no change.
            m_ListGetSubQuery.Add(GetQuerySubType.GetChangeAccountManagerLog, new Query(SupportLog + " and ifnull(l.to_manager_id, '') <> '' order by l.updated_at desc"));
            // Keeps rows where days were added. Any nonzero for_days counts, including a negative
            // one, and a null counts as zero. A row that both changes the manager and adds days
            // appears here and in the manager log.
            m_ListGetSubQuery.Add(GetQuerySubType.GetIncreaseSubscriptionLog, new Query(SupportLog + " and ifnull(l.for_days, 0) <> 0 order by l.updated_at desc"));
            // A transfer is a row with a company code and neither days added nor a new manager, so
            // these rows never appear in the other two logs.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTransferSubscriptionLog, new Query(SupportLog +
                " and ifnull(l.company_code, '') <> '' and ifnull(l.for_days, 0) = 0 and ifnull(l.to_manager_id, '') = '' order by l.updated_at desc"));
            // Visits to the landing page in a period, each with the number of accounts whose
            // visit_id points at it. A visit that produced no account shows 0. Unlike the support
            // logs, the period here is compared on the full timestamp.
            m_ListGetSubQuery.Add(GetQuerySubType.GetLandingPageVisitRegister, new Query(
                "select v.id, v.updated_at, v.ip_address, v.utm_source, v.utm_medium, v.utm_campaign, v.utm_creative, " +
                " (select count(*) from support.ab_accounts a where a.visit_id = v.id) as accounts from support.ab_lending_page_visit v where v.updated_at between @0 and @1 order by v.updated_at desc"));
            // Licence orders cancelled in a period (@0..@1).
            m_ListGetSubQuery.Add(GetQuerySubType.OrderCancellationReport, new Query(
                "select o.id, o.vdate, o.updated_at, o.enterprise_id, e.enterprise_name, e.phone_no, e.email_user_id, o.total, o.net_amount, o.status " +
                " from enterprise.lic_order o left outer join enterprise.ent_enterprise e on e.id = o.enterprise_id " +
                " where o.updated_at between @0 and @1 and ifnull(o.status, 0) <> 0 order by o.updated_at desc"));
            // Webinar registrations of a period (@0..@1; @2 the conditions).
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_WebinarRegister, new Query(
                "select r.id, r.updated_at, r.name, r.business_name, r.email, r.phone, s.title, s.schedule_date, " +
                " (select count(*) from support.ab_accounts a where a.email_id = r.email or a.phone_no = r.phone) as accounts " +
                " from support.ab_webinar_registration r left outer join support.ab_webinar_schedule s on s.id = r.schedule_id where r.updated_at between @0 and @1 @2 order by r.updated_at desc"));
            // What each team member did each day of a period (@0..@1): ticket actions and
            // training sessions, one row per kind, member and day.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_TrainingSupportPerformance, new Query(
                "select 'Support' as type, a.user_id, (select x.name from support.crm_user x where x.id = a.user_id) as user_name, date_format(a.updated_at, '%d/%m/%Y') as dated, " +
                " count(*) as cnt, sum(a.duration) as duration from support.support_ticket_action a where a.updated_at between @0 and @1 " +
                " group by a.user_id, date_format(a.updated_at, '%d/%m/%Y') union all " +
                "select 'Training' as type, d.manager_id, (select x.name from support.crm_user x where x.id = d.manager_id) as user_name, date_format(d.updated_at, '%d/%m/%Y') as dated, " +
                " count(*) as cnt, sum(d.duration_in_minute) as duration from support.crmtrn_training_detail d where d.updated_at between @0 and @1 " +
                " group by d.manager_id, date_format(d.updated_at, '%d/%m/%Y') order by dated, user_name"));
            // Expense claims of a period (@0..@1), with @2 pasted as extra conditions on the alias
            // exp. Both the claimant's and the approver's names come from CrmUserName, so an unset
            // approved_by gives a null approved_by_name without dropping the claim. The order by
            // uses the computed user_name alias, sorting each day's claims by name.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_ExpenseClaimRegister, new Query(
                "select exp.id, exp.updated_at, exp.dated, exp.user_id, " + CrmUserName("exp.user_id") + " as user_name, exp.expense_type, exp.amount, exp.remark, exp.approved, " +
                " exp.approved_by, " + CrmUserName("exp.approved_by") + " as approved_by_name from support.crm_expense_claim exp where exp.dated between @0 and @1 @2 order by exp.dated, user_name"));
            // Daily work reports follow the expense-claim pattern. The period applies to dated and
            // @2 adds conditions on drw. Names are looked up for the writer and the approver, and
            // rows sort by day, then writer name.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_DailyWorkReportRegister, new Query(
                "select drw.id, drw.updated_at, drw.dated, drw.user_id, " + CrmUserName("drw.user_id") + " as user_name, drw.work_done, drw.plan_next, drw.approved, " +
                " drw.approved_by, " + CrmUserName("drw.approved_by") + " as approved_by_name from support.crm_daily_work_report drw where drw.dated between @0 and @1 @2 order by drw.dated, user_name"));
            #endregion

            #region Partners
            // Accounts brought by partners (p; @2 the conditions) in a period (@0..@1) with
            // their subscription.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPartnerTrial, new Query(
                "select p.id, p.partner_code, p.company_name as partner_name, acc.code, acc.dated, acc.company_name, concat(ifnull(acc.first_name, ''), ' ', ifnull(acc.last_name, '')) as contact_name, " +
                " acc.phone_no, acc.email_id, acc.status, acc.enterprise_id, e.enterprise_name, sub.product_type, sub.from_period, sub.to_period " +
                " from support.partner_onboarding p inner join support.ab_accounts acc on acc.partner_id = p.id left outer join enterprise.ent_enterprise e on e.id = acc.enterprise_id " +
                Subscription + " where acc.dated between @0 and @1 @2 order by p.company_name, acc.dated"));
            // Partners' postings of a period (@0..@1; @2 on p), the running balance filled in by
            // the caller from Net (credits less debits).
            m_ListGetSubQuery.Add(GetQuerySubType.GetPartnerLedger, new Query(
                "select p.id, p.partner_code, p.company_name, tm.dated, tm.ref_no, tm.remark, case when tm.debit_credit = 0 then tm.amount else 0 end as Debit, " +
                " case when tm.debit_credit = 1 then tm.amount else 0 end as Credit, case when tm.debit_credit = 1 then tm.amount else -tm.amount end as Net, cast(0 as decimal(20,6)) as Balance " +
                " from support.tr_partner_transaction tm inner join support.partner_onboarding p on p.id = tm.partner_id where tm.dated between @0 and @1 @2 order by p.company_name, p.id, tm.dated"));
            // Tickets of the enterprises each partner brought, by state, in a period (@0..@1).
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_PartnerSupportAnalysis, new Query(
                "select p.id, p.partner_code, p.company_name, count(s.id) as tickets, sum(case when s.status in (" + (int)ABSupportStatus.Closed + ", " + (int)ABSupportStatus.Resolved + ", " +
                (int)ABSupportStatus.ClosedwithBD + ", " + (int)ABSupportStatus.ClosedwithoutBD + ") then 1 else 0 end) as closed, " +
                " sum(case when s.status in (" + (int)ABSupportStatus.Closed + ", " + (int)ABSupportStatus.Resolved + ", " + (int)ABSupportStatus.ClosedwithBD + ", " +
                (int)ABSupportStatus.ClosedwithoutBD + ") then 0 else 1 end) as open, sum(s.duration) as duration " +
                " from support.partner_onboarding p inner join support.ab_accounts acc on acc.partner_id = p.id inner join support.support_ticket s on s.enterprise_id = acc.enterprise_id " +
                " where s.updated_at between @0 and @1 group by p.id, p.partner_code, p.company_name order by p.company_name"));
            // Column list shared by the two partner tech-query reports below. It has no from
            // clause, so each report appends its own tables and filters. The task's for_user_id is
            // returned as manager_id with its name. The partner's name is looked up by id, so a
            // task with an unknown partner keeps its row with a null partner_name.
            const string TechQuery = "select t.id, t.updated_at, t.partner_id, t.partner_code, (select x.company_name from support.partner_onboarding x where x.id = t.partner_id) as partner_name, " +
                " t.description, t.category, t.type, t.application, t.status, t.for_user_id as manager_id, (select x.name from support.crm_user x where x.id = t.for_user_id) as manager_name ";
            // One row per task, with the period measured on the task's own updated_at. Each row
            // carries the remark of the task's latest action. A task with no action has a null
            // last_remark.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_PartnerTechQueryRegister, new Query(TechQuery +
                ", (select a.remark from support.partner_techquery_task_action a where a.task_id = t.id order by a.updated_at desc limit 1) as last_remark " +
                " from support.partner_techquery_task t where t.updated_at between @0 and @1 order by t.updated_at desc"));
            // One row per action instead. Replace swaps the leading "select t.id," for the action
            // columns ending in "t.id as task_id,", and the rest of TechQuery's columns follow
            // unchanged. This depends on TechQuery starting with exactly that text. If that text
            // changes, Replace finds no match and returns the string as it was, and the action
            // columns silently drop out of the result. The period applies to the action's date,
            // while t.updated_at still gives the task's.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_PartnerIssueRegister, new Query(TechQuery.Replace("select t.id,", "select a.id as action_id, a.updated_at as action_date, a.remark, a.status as action_status, " +
                " a.user_id, (select x.name from support.crm_user x where x.id = a.user_id) as user_name, t.id as task_id,") +
                " from support.partner_techquery_task_action a inner join support.partner_techquery_task t on t.id = a.task_id where a.updated_at between @0 and @1 order by a.updated_at desc"));
            // Communications with partners in a period, compared by whole days, with @2 as extra
            // conditions on c or p. The inner join drops any communication whose partner_id has no
            // row in partner_onboarding.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_PartnerProspectActivityReport, new Query(
                "select c.id, c.updated_at, c.partner_id, p.partner_code, p.company_name, p.state, c.user_id, " + CrmUserName("c.user_id") + " as user_name, c.mode, c.status, c.description as remark " +
                " from support.partner_communication c inner join support.partner_onboarding p on p.id = c.partner_id where date(c.updated_at) between @0 and @1 @2 order by c.updated_at desc"));
            // Partners waiting for an approval (@0 the conditions on p).
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_PartnerPendingApproval, new Query(
                "select p.id, p.updated_at, p.partner_code, p.company_name, p.first_name, p.last_name, p.email, p.phone_no, p.state, p.city, p.category, " +
                " p.head_approved, p.finance_approved, p.facilitator_approved, p.manager_id, " + CrmUserName("p.manager_id") + " as manager_name from support.partner_onboarding p " +
                " where (ifnull(p.head_approved, 0) = 0 or ifnull(p.finance_approved, 0) = 0 or ifnull(p.facilitator_approved, 0) = 0) and ifnull(p.inactive, 0) = 0 @0 order by p.updated_at"));
            // Items bought and given out: each line of a period with the balance filled in by the
            // caller (@2 the conditions), the partners' purchases, and the item summary.
            const string ItemLine = "select t.id, t.dated, t.item_id, t.item_name, t.partner_id, (select x.company_name from support.partner_onboarding x where x.id = t.partner_id) as partner_name, " +
                " t.in_out, case when t.in_out = 0 then t.qty else -t.qty end as qty, t.rate, case when t.in_out = 0 then t.amount else -t.amount end as amount, t.remark ";
            // ItemLine gives each line a signed quantity and amount: in_out = 0 is inward and
            // positive, anything else outward and negative. Ordering by item and then date keeps
            // each item's lines together in time order, as a per-item running balance needs. For
            // example, an inward 10 followed by an outward 4 arrives as +10 and -4, for a balance
            // of 6. Balance_Qty and Balance_Amount are zero placeholders of type decimal(20,6) for
            // the caller to overwrite.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_ItemLedger, new Query(ItemLine +
                ", cast(0 as decimal(20,6)) as Balance_Qty, cast(0 as decimal(20,6)) as Balance_Amount from support.crm_item_transaction t where t.dated between @0 and @1 @2 order by t.item_id, t.dated"));
            // Only lines tied to a partner, over the period with no pasted conditions, in date
            // order across all items.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_PartnerProcurementRegister, new Query(ItemLine +
                " from support.crm_item_transaction t where t.partner_id is not null and t.dated between @0 and @1 order by t.dated"));
            // Summarises each item up to @1. Opening is the signed total before @0, in and out are
            // the period's unsigned quantities, and closing is the signed total of all lines up to
            // @1. For example, in 10 and out 3 before the period, then in 5 and out 2 within it,
            // give opening 7, in 5, out 2 and closing 10. @2 sits in the where clause and filters
            // lines before grouping. @3 follows group by, so it must be text valid there, such as
            // a having clause, or empty. item_name uses max because grouping is by item_id only.
            m_ListGetSubQuery.Add(GetQuerySubType.CRMRpt_ItemTrial, new Query(
                "select t.item_id, max(t.item_name) as item_name, sum(case when t.dated < @0 then (case when t.in_out = 0 then t.qty else -t.qty end) else 0 end) as opening_qty, " +
                " sum(case when t.dated between @0 and @1 and t.in_out = 0 then t.qty else 0 end) as in_qty, sum(case when t.dated between @0 and @1 and t.in_out <> 0 then t.qty else 0 end) as out_qty, " +
                " sum(case when t.in_out = 0 then t.qty else -t.qty end) as closing_qty, sum(case when t.in_out = 0 then t.amount else -t.amount end) as closing_amount " +
                " from support.crm_item_transaction t where t.dated <= @1 @2 group by t.item_id @3 order by item_name"));
            // A partner's certificate (@0 its id or code).
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_CRM_DownloadPartnerCertificate, new Query(
                "select p.*, concat(ifnull(p.first_name, ''), ' ', ifnull(p.last_name, '')) as contact_name from support.partner_onboarding p where p.id = @0 or p.partner_code = @0"));
            #endregion
        }

        static void PopulateSetCRMSupport()
        {
            // Stores a new ticket with its first status. GetSupportRegister falls back to this
            // row's status and updated_at until the ticket has an action. So this is the status
            // the register shows for a ticket nobody has acted on.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveSupportTicket, new Query(InsertText("support.support_ticket",
                "id, updated_at, enterprise_id, company_id, user_id, subject, modules, category, description, type, status, application, duration, ticket_no, file_name, " +
                "attachment, prefered_datetime, target_datetime, manager_id, phone_no, prefered_language, prefered_datetime_upto")));
            // An action on a ticket (@2) gives the ticket its status (@4).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveSupportTicketAction, new Query(InsertText("support.support_ticket_action",
                "id, updated_at, ticket_id, remark, status, closure_remark, user_id, prefered_datetime, application, type, duration, target_datetime") +
                "; update support.support_ticket set status = @4 where id = @2"));
            // Stores one feedback form with its ratings for the enterprise and trainer. The topics
            // it covered are saved separately under CRMTrn_SaveTrainingFeedbackTopic.
            m_ListSetSubQuery.Add(SetQuerySubType.CRMTrn_SaveTrainingFeedback, new Query(InsertText("support.crmtrn_feedback",
                "id, updated_at, enterprise_id, trainer_id, contact_person, phone_no, remark, overall_satisfaction_level, trainer_behaviour, trainer_knowledge")));
            // One row per topic of a feedback form. feedback_id must carry the id given to the
            // form's row in crmtrn_feedback, and enterprise_id is repeated on every topic row.
            m_ListSetSubQuery.Add(SetQuerySubType.CRMTrn_SaveTrainingFeedbackTopic, new Query(InsertText("support.crmtrn_feedback_topic",
                "id, updated_at, enterprise_id, feedback_id, topic_id, covered")));
            // A chat with the website's bot (@0 business type, @1 interests, @2 mail, @3 name,
            // @4 mobile, @5 software needed).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveChatbotInfo, new Query(
                "insert into support.chatbot_info (id, updated_at, business_type, other_interests, email, name, mobile, software_needs) values (uuid(), now(), @0, @1, @2, @3, @4, @5)"));
        }
    }
}
