/*
 * Builds internal CRM reports. GetCRMReport checks the filter, normalises its date strings, then
 * switches on filter.report_type. Each case builds a SQL condition fragment and loads a DataSet in
 * one of two ways: inline SQL through FABDataService.GetMisc, or a named query through
 * DataAccess.GetData, where ReplaceInQuery parameters splice the fragment into the stored query
 * text. Some branches then rework the rows in memory, for example running balances, login counts
 * merged from per-tenant databases, or revenue and product tallies. The first table is serialised
 * to JSON on the returned object. ToSqlIntList and EscapeSqlValue shape caller-supplied values
 * before they are concatenated into SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ABGeneral;
using System.ServiceModel.Web;
using System.ServiceModel;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Reflection;
using Integration;
using SendGrid;
using System.Net.Http;

namespace ABServer
{
    internal static partial class FABInternalCRMService
    {
        /// <summary>
        /// Result cases: a null filter returns _InvalidInput; a non-blank dbErrorMsg after the
        /// switch returns _Error carrying that message; an empty DataSet returns _Success with
        /// "Data Not Exist"; otherwise ReturnOK wraps the object holding the JSON table. The passed
        /// filter is changed in place (dates, and user_id in some branches), so the caller sees
        /// those changes. A report_type with no case leaves dsNet null and goes straight to the
        /// empty-set check.
        /// </summary>
        internal static ABServiceRetObject GetCRMReport(ABCRMFilter filter)
        {
            // Every query call in the switch writes to this out variable. Only the value left by
            // the last call in the chosen branch is checked after the switch. Where a branch loops
            // over several calls, each call overwrites the previous message.
            string dbErrorMsg = "";

            if (filter == null)
                return new ABServiceRetObject(APIReturnCode._InvalidInput, "Invalid Input : filter");

            // Created before the switch so the lead and sales analysis branches can set
            // JsonDataTableExtn before the shared JSON step fills JsonDataTable.
            ABServiceRetObject o = new ABServiceRetObject(APIReturnCode._Error, "Error");

            // Every report except ageing analysis has its from/to strings rewritten to the start
            // and end of their days. Named queries bind filter.from_date and filter.to_date
            // directly, so this makes a to_date at midday cover the rest of that day. The ageing
            // analysis keeps the strings exactly as sent.
            if (filter.report_type != AbMenuMaster.CRMRpt_SupportAgeingAnalysis)
            {
                filter.from_date = ABConvert.ToDateTime_DayStart(filter.from_date);
                filter.to_date = ABConvert.ToDateTime_DayEnd(filter.to_date);
            }
            // Parsed DateTime copies of the range. Only the inline-SQL branches use them, and
            // those format them with fixed 00:00:00 and 23:59:59 time parts, so the time of day in
            // the filter never reaches their SQL.
            DateTime dtFromDate = ABConvert.ToDateTime_DayStart(ABConvert.ToDateTimeFromString(filter.from_date, ""));
            DateTime dtToDate = ABConvert.ToDateTime_DayEnd(ABConvert.ToDateTimeFromString(filter.to_date, ""));

            // DBMinimumDate acts as a sentinel. Both month bounds keep it unless year and month
            // are both non-zero. Only the SubscriptionEndingInRange and NewSubscribedInRange
            // options of the transactional analysis read these bounds. When either value is zero,
            // those options compare against the sentinel on both ends.
            DateTime dtMonthStart = ABConvert.DBMinimumDate;
            DateTime dtMonthEnd = ABConvert.DBMinimumDate;
            try
            {
            // new DateTime throws ArgumentOutOfRangeException for an invalid month such as 13 or a
            // year out of range. Because this is inside the try, the catch below turns that into
            // an _Error result.
            if (ABConvert.ToInt32(filter.year) != 0 && ABConvert.ToInt32(filter.month) != 0)
            {
                dtMonthStart = new DateTime(filter.year, filter.month, 1);
                // The end bound comes from ToMonthEndDate for the same year and month, so the pair
                // spans one calendar month.
                dtMonthEnd = ABConvert.ToMonthEndDate(filter.year, filter.month);
            }

                //Extra conditions
                string strConditions = "";

                // A reduced dashboard filter is passed to GetCRMCriteria, which builds the
                // manager/partner restriction fragment for several reports. Only user_type, and
                // user_id as ManagerIDs, are copied from the CRM filter.
                AbDashboardFilter df = new AbDashboardFilter();
                df.user_type = filter.user_type;
                df.ManagerIDs = filter.user_id;

                // Stays null if report_type matches no case, or if a branch only returns early.
                DataSet dsNet = null;

                // Each case appends to or resets strConditions. Most cases start from the empty
                // string, so a fragment never carries over between cases.
                switch (filter.report_type)
                {
                    // With pending_only false, accounts are filtered by their own updated_at and
                    // by the manager/partner criteria. With pending_only true, rows are filtered
                    // by the updated_at of the account's first demo-done communication instead.
                    // Both bounds are strict (> and <), so a row stamped exactly at 00:00:00 on
                    // the first day or 23:59:59 on the last day is left out.
                    case AbMenuMaster.CRMRpt_ConversionAnalysis:
                        if (filter.pending_only == false)
                        {
                            strConditions = strConditions + " and a.updated_at > '" + dtFromDate.ToString("yyyy-MM-dd 00:00:00") + "'";
                            strConditions = strConditions + " and a.updated_at < '" + dtToDate.ToString("yyyy-MM-dd 23:59:59") + "'";
                            // Aliases the CRM user table as u and names the account's manager and
                            // partner columns so the returned fragment fits this query's joins.
                            strConditions += GetCRMCriteria(df, "u", "a.accounts_manager_id", "a.partner_id");
                            if (df.partner_digital == ABCRMPartnerDigital.Digital)
                                strConditions += " and u.user_type = " + ABCRMUserType.Partner.GetHashCode();
                            else if (df.partner_digital == ABCRMPartnerDigital.NonDigital)
                                strConditions += " and u.user_type <> " + ABCRMUserType.Partner.GetHashCode();

                        }
                        else
                        {
                            strConditions = strConditions + " and demo.updated_at > '" + dtFromDate.ToString("yyyy-MM-dd 00:00:00") + "'";
                            strConditions = strConditions + " and demo.updated_at < '" + dtToDate.ToString("yyyy-MM-dd 23:59:59") + "'";
                        }
                        // Joins each account to its manager, its enterprise subscription, its
                        // first demo-done communication and its most recent communication. CASE
                        // expressions turn numeric status, product and closure-reason codes into
                        // labels, and Attempt counts all communications for the account. The base
                        // WHERE drops rows whose manager is partner-typed. Because u is outer
                        // joined, accounts with no manager row also fail that comparison, since a
                        // comparison with NULL is not true.
                        dsNet = FABDataService.GetMisc(null, "SELECT a.updated_at,  concat(a.first_name, ' ', a.last_name) as Enterprise, a.phone_no , u.name as manager, (case when a.enterprise_id is null then '' else 'Free Trial' end) as Tstatus, industry_name ,  utm_source, utm_medium, utm_campaign, utm_creative, a.state, ( case when ifnull(demo.demo_done, 0) = 0 then 'No' else 'Yes' end) as demo_done, demo.dated as demo_date,demo.remark as demo_remark,  LastC.remark as last_remark,LastC.updated_at as LastRemarkDate,  (case when status= 3 then 'Dead' when status = 4 then 'subscribed' else 'inProg' end) as AStaus,  (select count(*) from support.ab_accounts_communication where accounts_id = a.code) as Attempt,  (case when ifnull(a.target_product, 0) = 0 then 'Trial'  when ifnull(a.target_product,0)= 1 then 'CA_CPA'  when ifnull(a.target_product,0)= 2  then 'Basic'  when ifnull(a.target_product,0)= 3 then 'Premium'  when ifnull(a.target_product,0)= 4 then 'Ultima'  when ifnull(a.target_product,0)= 5 then 'Enterprise'  when ifnull(a.target_product,0)= 6 then 'Offline_Single'   when ifnull(a.target_product,0)= 7 then 'Offline_Multi' end) as TargetProd,  (case when sub.product_type = 0 then 'Trial'  when sub.product_type = 1 then 'CA_CPA'  when sub.product_type = 2  then 'Basic'  when sub.product_type = 3 then 'Premium'  when sub.product_type = 4 then 'Ultima'  when sub.product_type = 5 then 'Enterprise'  when sub.product_type = 6 then 'Offline_Single'   when sub.product_type = 7 then 'Offline_Multi' end) as productType,  (case when status= 4 then 'Subscribed' when status<>3 then 'InProg' when a.closure_reason = 0 then 'NotContactable' when a.closure_reason = 1 then 'DoNotRequire' when a.closure_reason = 2 then 'RequirementDoNotMeet' when a.closure_reason = 3 then 'TooComplicated'  when a.closure_reason = 4 then 'PriceHigh' when a.closure_reason = 5 then 'CA_AccountantDenied' when a.closure_reason = 6 then 'BroughtAnotherProduct' when a.closure_reason = 7 then 'Duplicate'  when a.closure_reason = 8 then 'TestAccount' when a.closure_reason = 9 then 'LanguageIssue' when a.closure_reason = 10 then 'CallNotPickedAfterDemo' when a.closure_reason = 11 then 'WrongNumber'  when a.closure_reason = 12 then 'DemoTaken_WillTakeLater' when a.closure_reason = 13 then 'DoNotRequire_AfterDemo' when a.closure_reason = 14 then 'NeedVisit' when a.closure_reason = 15 then 'NotContactableAfterDemo'  when a.closure_reason = 16 then 'JunkLead ' end) as CloseReason, u.user_type " +
                            " FROM ab_accounts a " +
                            " left outer join support.crm_user u on u.id = a.accounts_manager_id " +
                            " left outer join enterprise.ent_subscription sub " +
                            " on sub.enterprise_id = a.enterprise_id " +
                            " Left outer join support.ab_accounts_communication demo on demo.id = (select id from support.ab_accounts_communication where  accounts_id = a.code and ifnull(demo_done,0)= 1 limit 1)  Left outer join support.ab_accounts_communication LastC on LastC.id = (select id from support.ab_accounts_communication where  accounts_id = a.code order by updated_at desc limit 1)  where u.user_type <> " + ABCRMUserType.Partner.GetHashCode() + " " + strConditions + " order by a.updated_at ", DatabaseType.Support, out dbErrorMsg);
                        break;
                    // Call-log rows must lie wholly inside the range: the start is at or after the
                    // first day's start, and the end is at or before the last day's end.
                    case AbMenuMaster.CRMRpt_AgentActivityAnalysis:
                        strConditions = strConditions + " and l.start_time >= '" + dtFromDate.ToString("yyyy-MM-dd 00:00:00") + "'";
                        strConditions = strConditions + " and l.end_time <= '" + dtToDate.ToString("yyyy-MM-dd 23:59:59") + "'";
                        // None and ITDirector see every call. Each team-lead type sees its own
                        // role plus the roles under it, matched with IFNULL so a missing user type
                        // counts as 0. Any other user type is limited to calls matched to its own
                        // CRM user id, which is escaped before being quoted.
                        if (filter.user_type != ABCRMUserType.None && filter.user_type != ABCRMUserType.ITDirector)
                        {
                            if (filter.user_type == ABCRMUserType.TeamLeadSales)
                                strConditions += " and IFNULL(crm_user.user_type, 0) in (" + ABCRMUserType.TeamLeadSales.GetHashCode() + "," + ABCRMUserType.Sales.GetHashCode() + "," + ABCRMUserType.Presales.GetHashCode() + ")";
                            else if (filter.user_type == ABCRMUserType.TeamLeadSupport)
                                strConditions += " and IFNULL(crm_user.user_type, 0) in (" + ABCRMUserType.TeamLeadSupport.GetHashCode() + "," + ABCRMUserType.Support.GetHashCode() + ")";
                            else if (filter.user_type == ABCRMUserType.ITTeamLeadDevelopment)
                                strConditions += " and IFNULL(crm_user.user_type, 0) in (" + ABCRMUserType.ITTeamLeadDevelopment.GetHashCode() + "," + ABCRMUserType.Development.GetHashCode() + ")";
                            else if (filter.user_type == ABCRMUserType.ITTeamLeadInfra)
                                strConditions += " and IFNULL(crm_user.user_type, 0) in (" + ABCRMUserType.ITTeamLeadInfra.GetHashCode() + "," + ABCRMUserType.ItInfra.GetHashCode() + ")";
                            else
                                strConditions = strConditions + " and crm_user.id='" + EscapeSqlValue(filter.user_id) + "'";
                        }

                        // A call is matched to an active CRM user when the last ten digits of that
                        // user's phone equal the last ten digits of either the to or the from
                        // number. A call whose two numbers match two different users therefore
                        // appears once per user. GetEnumCaseQuery renders the user_type enum as a
                        // CASE expression for display.
                        dsNet = FABDataService.GetMisc(null, "select l.status,l.start_time, l.end_time, l.from_no, l.to_no, l.phone_no, l.duration, l.direction, l.recording_url, crm_user.name as user_name, " + DataAccess.GetEnumCaseQuery(typeof(ABCRMUserType), "IFNULL(crm_user.user_type, 0)") + " as user_type  from crm_ivr_call_log l  left outer join crm_user on ((right(crm_user.phone,10) = right(l.to_no,10) or right(crm_user.phone,10) = right(l.from_no,10)) and ifnull(crm_user.inactive,0)=0)  where 1 =1 " + strConditions + " Order by l.updated_at desc", DatabaseType.Support, out dbErrorMsg);
                        break;
                    // Status 0 keeps pending requests and 1 keeps closed ones; any other value
                    // adds no status filter. This report applies no date range.
                    case AbMenuMaster.CRMRpt_WebsiteCallbackRequest:
                        if (ABConvert.ToInt32(filter.status) == 0)
                            strConditions = strConditions + " and ifnull(status, 0) = 0 ";
                        else if (ABConvert.ToInt32(filter.status) == 1)
                            strConditions = strConditions + " and ifnull(status, 0) = 1 ";

                        dsNet = FABDataService.GetMisc(null, "select id, update_at, phone_no, email, first_name, remark, (case when status = 0 then 'Pending' else 'Closed' End)  as status  from callback_request_log  where 1 =1 " + strConditions + " Order by update_at desc", DatabaseType.Support, out dbErrorMsg);
                        break;
                    case AbMenuMaster.CRMRpt_CustomerTransactionalAnalysis:

                        // Product types left out of the low-activity option; the other options
                        // exclude only Trial.
                        string strNotIn = "(" + ABSubscriptionProductType.Trial.GetHashCode() + ", " +
                            ABSubscriptionProductType.EnterpriseCAACPremier.GetHashCode() + ", " +
                            ABSubscriptionProductType.Offline_Multi.GetHashCode() + ", " +
                            ABSubscriptionProductType.Offline_Multi_Location.GetHashCode() + ", " +
                            ABSubscriptionProductType.CA.GetHashCode() + ", " +
                            ABSubscriptionProductType.OffLine.GetHashCode() + ")";

                        // misc_num_1 chooses the subset. Active and Expired compare the
                        // subscription end to now and drop trials. NewSubscribed keeps running
                        // trials that started within the last 90 days. LowActivity keeps running
                        // subscriptions outside strNotIn whose last transaction is more than 25
                        // days old. The two range options test to_period or from_period against
                        // the month bounds. Any other value adds no condition.
                        if (filter.misc_num_1 == ABEnterpriseAnalysisOption.Active.GetHashCode())
                            strConditions += " and subs.to_period >= now() and subs.product_type not in (" + ABSubscriptionProductType.Trial.GetHashCode() + ") ";
                        else if (filter.misc_num_1 == ABEnterpriseAnalysisOption.Expired.GetHashCode())
                            strConditions += " and subs.to_period <= now() and subs.product_type not in (" + ABSubscriptionProductType.Trial.GetHashCode() + ") ";
                        else if (filter.misc_num_1 == ABEnterpriseAnalysisOption.NewSubscribed.GetHashCode())
                        {
                            strConditions += " and subs.to_period >= now() and subs.product_type in (" + ABSubscriptionProductType.Trial.GetHashCode() + ") ";
                            strConditions += " and subs.from_period > date_add(now(), interval - 90 day) ";
                        }
                        else if (filter.misc_num_1 == ABEnterpriseAnalysisOption.LowActivity.GetHashCode())
                            strConditions = strConditions + " and subs.to_period >= now() and subs.product_type not in " + strNotIn + " and s.last_transaction_date < date_add(now(), interval - 25 day) ";
                        else if (filter.misc_num_1 == ABEnterpriseAnalysisOption.SubscriptionEndingInRange.GetHashCode())
                            strConditions = strConditions + " and '" + dtMonthStart.ToString("yyyy-MM-dd HH:mm:ss") + "' <= subs.to_period and subs.to_period <= '" + dtMonthEnd.ToString("yyyy-MM-dd HH:mm:ss") + "' and subs.product_type not in (" + ABSubscriptionProductType.Trial.GetHashCode() + ") ";
                        else if (filter.misc_num_1 == ABEnterpriseAnalysisOption.NewSubscribedInRange.GetHashCode())
                            strConditions = strConditions + " and '" + dtMonthStart.ToString("yyyy-MM-dd HH:mm:ss") + "' <= subs.from_period and subs.from_period <= '" + dtMonthEnd.ToString("yyyy-MM-dd HH:mm:ss") + "' and subs.product_type not in (" + ABSubscriptionProductType.Trial.GetHashCode() + ") ";

                        // Reads precomputed per-company statistics and joins enterprise, company
                        // and subscription. The subscription join is on company, so a company with
                        // several subscription rows appears once per row. Each voucher count sums
                        // trans_count over a fixed set of voucher names for that company. No date
                        // range is applied here.
                        dsNet = FABDataService.GetMisc(null, "select s.use_batch,subs.from_period, subs.to_period, e.enterprise_name, c.company_name, c.code as company_code, s.invoice_count, s.last_invoice_date, s.last_login_date, s.login_count, s.last_transaction_date, s.transaction_count,  s.city, s.state, s.user_mobile, s.company_mobile, s.turnover, s.business_vertical, s.team_size, (case when ifnull(s.is_gst_registered, 0) = 1 then 'Yes' else 'No' end) as is_gst_registered,  s.usage_period, s.subscription_year, s.subscription_year_end, s.account_manager, s.product_type, (case when ifnull(s.is_discontinued, 0) = 1 then 'Yes' else 'No' end) as is_discontinued,  (case when ifnull(s.is_eway_used, 0) = 1 then 'Yes' else 'No' end) as is_eway_used, (case when ifnull(s.is_gst_used, 0) = 1 then 'Yes' else 'No' end) as is_gst_used, s.eway_count, s.einv_count,  s.gst_count, s.inv_transaction_count, " + DataAccess.GetEnumCaseQuery(typeof(ABConstitution), "ifnull(s.constitution,0)") + " as constitution, s.mob_log_count, s.dsk_log_count, s.aquired_in, s.eway_count_nos, s.registration_days, s.gst_no, s.amc_upto, s.location, s.users, s.dbname,  s.support_count, s.last_support_date, s.feedback_count, s.last_feedback_date, s.last_feedback_rem, s.last_auto_feedback_on, s.last_auto_feedback_rating, s.last_auto_feedback_rem, s.train_level,  s.train_duration, " + DataAccess.GetEnumCaseQuery(typeof(ABTrainingLevelStatus), "ifnull(s.train_status,0)") + " as train_status, s.sales_partner_code, s.item_count, s.customer_count, s.vendor_count, s.pos_customer_count, s.emp_count, s.b2b_inv_count, s.b2c_inv_count, s.b2b_inv_count_yearly,  s.b2c_inv_count_yearly, s.attendance_count, s.payroll_count, s.asset_count, s.tds_count, s.int_razorpay, s.int_paytm, s.int_icici, s.int_shopify, s.int_amazon, s.int_indiamart, s.int_gstexpress,  s.int_calveria, (case when ifnull(s.use_branch, 0) = 1 then 'Yes' else 'No' end) as use_branch, (case when ifnull(s.use_serial, 0) = 1 then 'Yes' else 'No' end) as use_serial,  (case when ifnull(s.use_garment, 0) = 1 then 'Yes' else 'No' end) as use_garment, (case when ifnull(s.use_multi_currency, 0) = 1 then 'Yes' else 'No' end) as use_multi_currency,  (case when ifnull(s.is_child_company, 0) = 1 then 'Yes' else 'No' end) as is_child_company, (case when ifnull(s.own_sms, 0) = 1 then 'Yes' else 'No' end) as own_sms,   (case when ifnull(s.own_whatsapp, 0) = 1 then 'Yes' else 'No' end) as own_whatsapp, (case when ifnull(s.use_markup, 0) = 1 then 'Yes' else 'No' end) as use_markup,  (case when ifnull(s.use_multi_unit, 0) = 1 then 'Yes' else 'No' end) as use_multi_unit, (case when ifnull(s.use_warehouse, 0) = 1 then 'Yes' else 'No' end) as use_warehouse,   " + DataAccess.GetEnumCaseQuery(typeof(ABItemDocumentAttributeInputAs), "ifnull(s.attribute_option,0)") + " as attribute_option,  (select sum(trans_count) from enterprise_stats_voucherwise_count where company_id = s.company_id and voucher_name in ('Et_PurchaseOrder', 'Et_SalesOrder', 'Et_POSOrder')) as order_count,  (select sum(trans_count) from enterprise_stats_voucherwise_count where company_id = s.company_id and voucher_name in ('Et_Dispatch')) as dispatch_count,  (select sum(trans_count) from enterprise_stats_voucherwise_count where company_id = s.company_id and voucher_name in ('Et_GoodsReceiptNote')) as grn_count,  (select sum(trans_count) from enterprise_stats_voucherwise_count where company_id = s.company_id and voucher_name in ('Et_MaterialIssueForJobWork', 'Et_MaterialReceivedForJobWork')) as jobwork_count,  (select sum(trans_count) from enterprise_stats_voucherwise_count where company_id = s.company_id and voucher_name in ('Et_Production_Assembling')) as prod_assembling_count,  (select sum(trans_count) from enterprise_stats_voucherwise_count where company_id = s.company_id and voucher_name in ('Et_MaterialIssueToProductionFloor')) as prod_process_base_count  from enterprise_stats s  left outer join enterprise.ent_enterprise e on e.id = s.enterprise_id  left outer join enterprise.ent_company c on c.id = s.company_id  left outer join enterprise.ent_subscription subs on subs.company_id = s.company_id  where 1=1 " + strConditions + "", DatabaseType.Support, out dbErrorMsg);
                        break;
                    case AbMenuMaster.CRMRpt_EnterpriseLoginAnalysis:
                        // Lists enterprises with a subscription still running now, read from the
                        // Static database together with their tenant database name and a feedback
                        // count from the support schema.
                        dsNet = FABDataService.GetMisc(null, "select distinct subs.enterprise_id, e.updated_at, e.enterprise_name, e.phone_no, e.email_user_id, e.db_name,  (select count(*) from support.feedback where enterprise_id = subs.enterprise_id) as feedback_count  from ent_subscription subs  left outer join ent_enterprise e on e.id = subs.enterprise_id  where subs.to_period > now() ", DatabaseType.Static, out dbErrorMsg);

                        // Six columns are added for per-client-type login counts and last-login
                        // times. Rows with no matching login data keep DBNull in them.
                        dsNet.Tables[0].Columns.Add("mobile_login_count", typeof(int));
                        dsNet.Tables[0].Columns.Add("mobile_last_login_on", typeof(DateTime));
                        dsNet.Tables[0].Columns.Add("desktop_login_count", typeof(int));
                        dsNet.Tables[0].Columns.Add("desktop_last_login_on", typeof(DateTime));
                        dsNet.Tables[0].Columns.Add("web_login_count", typeof(int));
                        dsNet.Tables[0].Columns.Add("web_last_login_on", typeof(DateTime));

                        // Records which tenant databases have been handled, so that each one is
                        // queried once however many enterprises share it.
                        List<string> dbNameList = new List<string>();
                        foreach (DataRow mainDr in dsNet.Tables[0].Rows)
                        {
                            string db1 = ABConvert.ToString(mainDr["db_name"]);
                            if (!dbNameList.Contains(db1))
                            {
                                dbNameList.Add(db1);
                                // Collects every enterprise row in the same tenant database. The
                                // one grouped log query below is then used to fill all of them.
                                DataRow[] mainDrArr = dsNet.Tables[0].Select("db_name = '" + db1 + "'");

                                // Runs against the Online database, with db_name set in the
                                // extended data and used to qualify log_login. One row comes back
                                // per enterprise and client type, so each pair of count/last-login
                                // columns is set at most once per enterprise.
                                DataSet dsLog = FABDataService.GetMisc(new APIExtendedData() { db_name = db1 }, "select enterprise_id, ifnull(client_type,0) as client_type,  count(*) as login_count, max(updated_at) as last_login_on  from " + db1 + ".log_login " + " group by enterprise_id, ifnull(client_type,0) " + "", DatabaseType.Online, out dbErrorMsg);
                                foreach (DataRow dr in mainDrArr)
                                {
                                    // Picks this enterprise's rows out of the tenant's grouped
                                    // results by enterprise_id.
                                    DataRow[] drsLog = dsLog.Tables[0].Select("enterprise_id = '" + ABConvert.ToString(dr["enterprise_id"]) + "'");
                                    if (drsLog != null && drsLog.Length > 0)
                                    {
                                        foreach (var itm in drsLog)
                                        {
                                            // client_type was read with ifnull(...,0) and is cast
                                            // to the enum here. Client types other than Mobile,
                                            // Dekstop and Web are skipped, so their logins do not
                                            // appear in the report.
                                            ABClientType cType = (ABClientType)ABConvert.ToInt32(itm["client_type"]);
                                            if (cType == ABClientType.Mobile)
                                            {
                                                dr["mobile_login_count"] = ABConvert.ToInt32(itm["login_count"]);
                                                dr["mobile_last_login_on"] = ABConvert.ToDateTimeString(itm["last_login_on"]);
                                            }
                                            else if (cType == ABClientType.Dekstop)
                                            {
                                                dr["desktop_login_count"] = ABConvert.ToInt32(itm["login_count"]);
                                                dr["desktop_last_login_on"] = ABConvert.ToDateTimeString(itm["last_login_on"]);
                                            }
                                            else if (cType == ABClientType.Web)
                                            {
                                                dr["web_login_count"] = ABConvert.ToInt32(itm["login_count"]);
                                                dr["web_last_login_on"] = ABConvert.ToDateTimeString(itm["last_login_on"]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case AbMenuMaster.CRMRpt_PartnerAnalysis:
                        // Named query bound to the normalised from/to strings as DateTime
                        // parameters; no extra conditions.
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_PartnerSupportAnalysis, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date));
                        break;
                    case AbMenuMaster.CRMRpt_PartnerTechnicalQueryRegister:
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_PartnerTechQueryRegister, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date));
                        break;
                    case AbMenuMaster.CRMRpt_PartnerOnboardingAnalysis:

                        // A partner user sees partners whose parent is that user's partner code,
                        // plus those one level further down, found by matching under_partner_code
                        // through a nested subquery. Other user types see all partners in the
                        // allowed categories.
                        if (filter.user_type == ABCRMUserType.Partner)
                        {
                            strConditions = strConditions + " and ( ifnull(p.under_partner_code, '') in (select partner_code from partner_onboarding where id = '" + EscapeSqlValue(filter.user_id) + "') "
                                + " OR ifnull(p.under_partner_code, '') in (select partner_code from partner_onboarding p1 where ifnull(p1.under_partner_code, '') in (select partner_code from partner_onboarding where id = '" + EscapeSqlValue(filter.user_id) + "') ) "
                                + " ) ";
                        }
                        // Only Referal and Alliance partners are listed. A self-join on
                        // under_partner_code supplies the parent's company name, which stays null
                        // for top-level partners.
                        dsNet = FABDataService.GetMisc(null, "select p.id, p.company_name, p.partner_code, p.first_name, p.email, p.phone_no, p.under_partner_code, parent.company_name as under_partner_name, (case when p.category = " + AbPartnerCategoryMode.Referal.GetHashCode() + " then 'Referal' else 'Alliance' end) as category  from partner_onboarding p  left outer join partner_onboarding parent on parent.partner_code = p.under_partner_code  where p.category in (" + AbPartnerCategoryMode.Referal.GetHashCode() + ", " + AbPartnerCategoryMode.Alliance.GetHashCode() + ")" + strConditions + " order by p.company_name ", DatabaseType.Support, out dbErrorMsg);
                        break;
                    case AbMenuMaster.CRMRpt_PartnerTrainingProgram:
                        // Uses the same two-level hierarchy restriction as the onboarding
                        // analysis.
                        if (filter.user_type == ABCRMUserType.Partner)
                        {
                            strConditions = strConditions + " and ( ifnull(p.under_partner_code, '') in (select partner_code from partner_onboarding where id = '" + EscapeSqlValue(filter.user_id) + "') "
                                + " OR ifnull(p.under_partner_code, '') in (select partner_code from partner_onboarding p1 where ifnull(p1.under_partner_code, '') in (select partner_code from partner_onboarding where id = '" + EscapeSqlValue(filter.user_id) + "') ) "
                                + " ) ";
                        }
                        // Lists Referal-category partners only, with commission and industry,
                        // sorted by company name.
                        dsNet = FABDataService.GetMisc(null, "select p.id,p.type_of_industry,p.commission_rate, p.company_name, p.partner_code, p.first_name, p.email, p.phone_no, p.under_partner_code " +
                            " from partner_onboarding p " +
                            " where p.category = " + AbPartnerCategoryMode.Referal.GetHashCode() + strConditions + " order by p.company_name ", DatabaseType.Support, out dbErrorMsg);
                        break;
                    case AbMenuMaster.CRMRpt_PartnerDirectoryService:
                        // Reset, so only the web-listing option below can add a condition.
                        strConditions = "";
                        if (filter.misc_str_1 == "PartnerListingonWeb")
                        {
                            // For the web listing, a fixed set of partner codes is left out; any
                            // other misc_str_1 value lists every approved partner.
                            strConditions = " and p.partner_code not in ('100215','100179','100311','100155','100317','100032','100038','100039','100031','100478','100169','100316','101086') ";
                        }
                        // Keeps active, finance-approved, non-Referal partners. Three outer joins
                        // to crm_user give the names of the facilitator, head and finance
                        // approvers, which are null where no approver id is set.
                        dsNet = FABDataService.GetMisc(null, "select p.company_name, p.partner_code, p.first_name, p.email, p.phone_no,  p.website, concat(p.first_name, ' ' , p.last_name) as contact, p.city, p.state, p.country, p.pincode, p.longitude, p.latitude, p.web_address, p.type_of_industry, p.office_address, p.gst_no, p.about_practice, p.accounting_service, p.product_service, p.about_clients, pext.partner_image, " + DataAccess.GetEnumCaseQuery(typeof(AbPartnerCategoryMode), " IFNULL(p.category, 0)") + " as category,  (case when ifnull(p.facilitator_approved, 0) = 0 then 'No' else 'Yes' end) as facilitator_approved, p.facilitator_approval_remark, facilitator_user.name as facilitator_approver_name,  (case when ifnull(p.head_approved, 0) = 0 then 'No' else 'Yes' end) as head_approved, p.head_approval_remark, head_user.name as head_approver_name,  (case when ifnull(p.finance_approved, 0) = 0 then 'No' else 'Yes' end) as finance_approved, p.finance_approval_remark, finance_user.name as finance_approver_name  from partner_onboarding p  left outer join partner_onboarding_extin pext on pext.id = p.id  left outer join crm_user facilitator_user on facilitator_user.id = p.facilitator_approver_id  left outer join crm_user head_user on head_user.id = p.head_approver_id  left outer join crm_user finance_user on finance_user.id = p.finance_approver_id  where ifnull(p.finance_approved, 0) = 1 and ifnull(p.inactive,0)= 0 and p.category <> " + AbPartnerCategoryMode.Referal.GetHashCode() + strConditions + " order by p.company_name ", DatabaseType.Support, out dbErrorMsg);
                        break;
                    case AbMenuMaster.CRMRpt_SalesTeamPerformance:
                        strConditions = "";

                        // Executive keeps active Sales and Presales managers; Manager keeps
                        // partner-typed managers; any other misc_num_1 adds nothing. The fragment
                        // uses the alias manager, so the stored performance query is expected to
                        // define it.
                        if (filter.misc_num_1 == ABInternalCRMSalesAnaysisSource.Executive.GetHashCode())
                            strConditions += " And ifnull(manager.inactive, 0)=0 And ifnull(manager.user_type, 0) in (" + ABCRMUserType.Sales.GetHashCode() + "," + ABCRMUserType.Presales.GetHashCode() + ")";
                        else if (filter.misc_num_1 == ABInternalCRMSalesAnaysisSource.Manager.GetHashCode())
                            strConditions += " And ifnull(manager.user_type, 0) = " + ABCRMUserType.Partner.GetHashCode();

                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_SalesTeamPerformance, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));

                        break;
                    case AbMenuMaster.CRMRpt_TechnicalQueryPerformance:
                        // Lists technical-query tasks not yet assigned to anyone.
                        // last_assigned_user is whoever most recently received a task raised by
                        // the same requester, which suggests a likely assignee. No date range is
                        // applied.
                        dsNet = FABDataService.GetMisc(null, "select t.id, t.updated_at, t.partner_code, t.description, " + DataAccess.GetEnumCaseQuery(typeof(ABSupportCategory), "IFNULL(t.category, 0)") + " as category, " + DataAccess.GetEnumCaseQuery(typeof(ABSupportType), "IFNULL(t.type, 0)") + " as type, " + DataAccess.GetEnumCaseQuery(typeof(ABApplicationType), "IFNULL(t.application, 0)") + " as application,  last_assigned_user.id as last_assigned_user_id, last_assigned_user.name as last_assigned_user_name, by_user.name as by_user_name  from partner_techquery_task t  left outer join crm_user by_user on by_user.id = t.by_user_id  left outer join crm_user last_assigned_user on last_assigned_user.id = (select for_user_id from partner_techquery_task where by_user_id = t.by_user_id and for_user_id is not null order by updated_at desc limit 1)  where t.for_user_id is null  order by t.updated_at ", DatabaseType.Support, out dbErrorMsg);
                        break;
                    case AbMenuMaster.CRMRpt_WebinarRegisterAnalysis:
                        strConditions = "";

                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_WebinarRegister, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));

                        break;
                    case AbMenuMaster.CRMRpt_AccountTrainingStatus:
                        // Only Sales users are limited to their own managed accounts; every other
                        // user type sees all accounts.
                        strConditions = "";

                        if (filter.user_type == ABCRMUserType.Sales)
                            strConditions = " and ac.accounts_manager_id = '" + EscapeSqlValue(filter.user_id) + "'";

                        dsNet = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.CRMRpt_AccountTrainingStatus, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        // Post-processes the loaded DataSet in place before the shared empty check
                        // and JSON step.
                        ModifyDataset_AccountTrainingStatus(dsNet);
                        break;
                    case AbMenuMaster.CRMRpt_TrainingSupportPerformance:
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_TrainingSupportPerformance, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date));
                        // This post-processing step also gets the filter, unlike the account
                        // training one.
                        ModifyDataset_TrainingSupportPerformance(dsNet, filter);
                        break;
                    case AbMenuMaster.CRMRpt_DiscontinuedSubscription:
                        strConditions = "";
                        // Partner users see accounts in their onboarding state, and region heads
                        // see accounts in their reporting state. Both drop accounts with a blank
                        // state. Other user types see everything. The schema-qualified support
                        // tables are needed because this query runs on the Static database.
                        if (filter.user_type == ABCRMUserType.Partner)
                        {
                            strConditions = " and ifnull(acc.state, '') <> '' and acc.state in (select state from support.partner_onboarding where id = '" + EscapeSqlValue(filter.user_id) + "') ";
                        }
                        else if (filter.user_type == ABCRMUserType.RegionHead)
                        {
                            strConditions = " and ifnull(acc.state, '') <> '' and acc.state in (select reporting_state from support.crm_user where id = '" + EscapeSqlValue(filter.user_id) + "') ";
                        }

                        // Only from_date is bound for this named query; to_date is not passed.
                        dsNet = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.CRMRpt_DiscontinuedSubscription, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_ExpenseClaimRegister:
                        strConditions = "";
                        // Pending keeps unapproved claims and Approved keeps approved ones; any
                        // other misc_num_1 shows both.
                        if (filter.misc_num_1 == AbPendingStatus.Pending.GetHashCode())
                        {
                            strConditions += " and ifnull(exp.approved, 0) = 0 ";
                        }
                        else if (filter.misc_num_1 == AbPendingStatus.Approved.GetHashCode())
                        {
                            strConditions += " and ifnull(exp.approved, 0) = 1 ";
                        }
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_ExpenseClaimRegister, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_DailyWorkReportRegister:
                        strConditions = "";
                        // Same pending/approved switch as the expense claims, applied to the daily
                        // work report alias.
                        if (filter.misc_num_1 == AbPendingStatus.Pending.GetHashCode())
                        {
                            strConditions += " and ifnull(drw.approved, 0) = 0 ";
                        }
                        else if (filter.misc_num_1 == AbPendingStatus.Approved.GetHashCode())
                        {
                            strConditions += " and ifnull(drw.approved, 0) = 1 ";
                        }
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_DailyWorkReportRegister, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_DiscontinuedLead:
                        strConditions = "";
                        // Same state restriction as the discontinued subscription report, but this
                        // query runs on the Support database, so the tables are not
                        // schema-qualified.
                        if (filter.user_type == ABCRMUserType.Partner)
                        {
                            strConditions = " and ifnull(acc.state, '') <> '' and acc.state in (select state from partner_onboarding where id = '" + EscapeSqlValue(filter.user_id) + "') ";
                        }
                        else if (filter.user_type == ABCRMUserType.RegionHead)
                        {
                            strConditions = " and ifnull(acc.state, '') <> '' and acc.state in (select reporting_state from crm_user where id = '" + EscapeSqlValue(filter.user_id) + "') ";
                        }
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_DiscontinuedLead, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_OrderCancellationAnalysis:
                        dsNet = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.OrderCancellationReport, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date));
                        break;
                    case AbMenuMaster.CRMRpt_ItemTrial:
                        // Both ReplaceInQuery slots of this query are filled with empty strings.
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_ItemTrial, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, ""), new QueryParamML(ParamTypeML.ReplaceInQuery, ""));
                        break;
                    case AbMenuMaster.CRMRpt_ItemLedger:
                        // strConditions is still empty here, because this case adds nothing before
                        // the call.
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_ItemLedger, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        // Two running-balance passes keyed on item_id: one over qty into
                        // Balance_Qty and one over amount into Balance_Amount.
                        FABReportModifyDataset.UpdateBalanceColumn(dsNet, "item_id", "qty", "Balance_Qty");
                        FABReportModifyDataset.UpdateBalanceColumn(dsNet, "item_id", "amount", "Balance_Amount");
                        break;
                    case AbMenuMaster.CRMRpt_PartnerIssueRegister:
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_PartnerIssueRegister, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date));
                        break;
                    case AbMenuMaster.CRMRpt_PartnerProcurementRegister:
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_PartnerProcurementRegister, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date));
                        break;
                    case AbMenuMaster.CRMRpt_AccountHistory:
                        // A valid partner GUID takes priority over the user GUID. Each value
                        // reaches the SQL only after passing the GUID check. With neither valid,
                        // the monthly account summary is unrestricted.
                        if (AbValidateData.IsValidGUID(filter.partner_id))
                        {
                            strConditions += " and partner_id = '" + filter.partner_id + "'";
                        }
                        else if (AbValidateData.IsValidGUID(filter.user_id))
                        {
                            strConditions += " and accounts_manager_id = '" + filter.user_id + "'";
                        }
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetMonthwiseAccountSummary, out dbErrorMsg, new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_SalesPartnerworkflow:
                        // The helper builds the whole DataSet itself. dbErrorMsg keeps its initial
                        // empty value, so only the empty-set check applies afterwards.
                        dsNet = CRM_ManageSalesPartner(filter);
                        break;
                    case AbMenuMaster.CRMRpt_SalesExecutiveTeamMapping:
                        {
                            // Lists non-Referal partners that have no manager assigned yet, which
                            // is what the mapping report works from.
                            dsNet = FABDataService.GetMisc(null, "Select p.id, p.updated_at as cdate, P.company_name, p.partner_code, p.under_partner_code,  p.website, p.first_name, p.last_name, p.office_address as address, p.pincode, p.country, p.state,  p.phone_no, p.email, " + DataAccess.GetEnumCaseQuery(typeof(AbPartnerCategoryMode), "IFNULL(p.category, 0)") + " as category  from partner_onboarding p  where p.category <> " + AbPartnerCategoryMode.Referal.GetHashCode() + " and p.manager_id is null ", DatabaseType.Support, out dbErrorMsg);
                            break;
                        }
                    case AbMenuMaster.CRMRpt_SalesPartnercontruducanalysis:
                        // Lists every non-Referal partner with the names of its manager, field
                        // manager and support manager. Each join is an outer join, so unassigned
                        // roles come back null.
                        dsNet = FABDataService.GetMisc(null, "Select p.id,p.state, p.updated_at as cdate, P.company_name, p.partner_code, p.under_partner_code,  p.first_name, p.last_name, p.phone_no, p.email, p.manager_id, manager.name as manager_name, p.field_manager_id, field_manager.name as field_manager_name, p.support_manager_id, support_manager.name as support_manager_name  from partner_onboarding p  left outer join crm_user manager on manager.id = p.manager_id  left outer join crm_user field_manager on field_manager.id = p.field_manager_id  left outer join crm_user support_manager on support_manager.id = p.support_manager_id  where p.category <> " + AbPartnerCategoryMode.Referal.GetHashCode() + " ", DatabaseType.Support, out dbErrorMsg);
                        break;
                    case AbMenuMaster.CRMRpt_CustomerHealthAnalysis:
                        // None, TeamLeadSupport and ITTeamLeadInfra see all accounts. Every other
                        // user type is restricted through GetCRMCriteria using the manager alias.
                        // Dates are bound as Date, not DateTime.
                        if (filter.user_type != ABCRMUserType.None
                            && filter.user_type != ABCRMUserType.TeamLeadSupport
                            && filter.user_type != ABCRMUserType.ITTeamLeadInfra)
                        {
                            strConditions += GetCRMCriteria(df, "manager", "acc.accounts_manager_id", "acc.partner_id");
                        }
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetAccountsStatus, out dbErrorMsg, new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_CustomerMeetingAnalysis:
                        // The enterprise restriction is added only for a valid GUID; otherwise
                        // visitor feedback for all enterprises is returned.
                        if (AbValidateData.IsValidGUID(filter.enterprise_id))
                        {
                            strConditions += " and f.enterprise_id = '" + filter.enterprise_id + "'";
                        }
                        // Keeps feedback entered by visitors only, with the rating shown through
                        // the ABRating CASE expression and the enterprise's contact details.
                        dsNet = FABDataService.GetMisc(null, "select f.updated_at, crm_user.name as crm_user_name, f.feedback as remark, " + DataAccess.GetEnumCaseQuery(typeof(ABRating), "IFNULL(f.rating, 0)") + "  as status,  ent.enterprise_name, ent.phone_no as enterprise_phone, ent.email_user_id as enterprise_email  from feedback f  left outer join crm_user on crm_user.id = f.crm_user_id  left outer join enterprise.ent_enterprise ent on ent.id = f.enterprise_id  where ifnull(f.feedback_from, 0) = " + ABFeedbackFrom.Visitor.GetHashCode() + " " + strConditions + " order by f.updated_at", DatabaseType.Support, out dbErrorMsg);
                        break;
                    case AbMenuMaster.CRMRpt_PartnerTrialSubscription:

                        // An empty alias is passed because the partner columns here are
                        // p.manager_id and p.id.
                        strConditions += GetCRMCriteria(df, "", "p.manager_id", "p.id");

                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetPartnerTrial, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_PartnerLedger:

                        strConditions += GetCRMCriteria(df, "", "p.manager_id", "p.id");

                        // For partner users the GetCRMCriteria fragment is replaced (=, not +=) by
                        // an explicit list of ids. The list comes from GetRecursiveIDs over all
                        // partner categories starting at the user's id.
                        if (df.user_type == ABCRMUserType.Partner)
                        {
                            string sList = FABReportService.GetRecursiveIDs(null, AbMasterListType.ParAllCategory, df.ManagerIDs);

                            // Strips quotes, escapes, then turns a comma list into quoted items.
                            // For example a,b becomes 'a','b', ready for the IN list.
                            sList = "'" + EscapeSqlValue(sList.Replace("'", "")).Replace(",", "','") + "'";
                            strConditions = " and p.id in (" + sList + ") ";
                        }

                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetPartnerLedger, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        // This branch returns early, so it repeats the error check here. An empty
                        // result gives _Success with an empty message rather than "Data Not
                        // Exist".
                        if (!string.IsNullOrWhiteSpace(dbErrorMsg))
                            return new ABServiceRetObject(APIReturnCode._Error, dbErrorMsg);

                        if (ABConvert.IsEmptyDataSet(dsNet))
                            return new ABServiceRetObject(APIReturnCode._Success, "");

                        // Running balance per partner. It relies on the query returning rows
                        // grouped by id. For ids A, A, B with Net 100, -30, 50, Balance becomes
                        // 100, 70 and 50, because the total resets when the id changes.
                        string id2 = "";
                        double d2 = 0;
                        foreach (DataRow itm in dsNet.Tables[0].Rows)
                        {
                            string id1 = ABConvert.ToString(itm["id"]);
                            if (id1 != id2)
                                d2 = 0;

                            d2 += ABConvert.ToDouble(itm["Net"]);
                            itm["Balance"] = d2;
                            id2 = id1;
                        }
                        break;

                    case AbMenuMaster.CRMRpt_CancellationTaskListManager:
                    case AbMenuMaster.CRMRpt_CancellationTaskListManageronly:
                        // A null user_id becomes an empty string before the GUID check. Both
                        // manager task-list types share this branch and query.
                        if (filter.user_id == null)
                            filter.user_id = "";
                        // Without a valid GUID the condition stays empty and pending tasks for
                        // every user are returned.
                        if (AbValidateData.IsValidGUID(filter.user_id))
                            strConditions = " and t.for_user_id = '" + filter.user_id + "'";
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetPendingTaskForManager, out dbErrorMsg, new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_AccountsCreatedByMyselfByMISTeam:
                        // Keeps only accounts that record a source employee. In this branch,
                        // MISWorkout and MISWorkoutSSM, the same query is called with the
                        // replacement parameter first and the dates after it.
                        strConditions += " and acc.source_emp_id is not null";
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetAccountsMISStatus, out dbErrorMsg, new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions), new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date));
                        break;

                    case AbMenuMaster.CRMRpt_MISWorkout:
                        // The MIS workout view is restricted by the same manager/partner criteria
                        // helper, using the manager alias.
                        strConditions += GetCRMCriteria(df, "manager", "acc.accounts_manager_id", "acc.partner_id");
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetAccountsMISStatus, out dbErrorMsg, new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions), new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date));
                        break;

                    case AbMenuMaster.CRMRpt_MonthwiseAccountManagerSummary:
                        strConditions = string.Empty;
                        // The summary gets an empty condition slot. Like the partner ledger, this
                        // branch returns early on error or on an empty result.
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetMonthwiseAccountManagerSummary, out dbErrorMsg, new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        if (!string.IsNullOrWhiteSpace(dbErrorMsg))
                            return new ABServiceRetObject(APIReturnCode._Error, dbErrorMsg);

                        if (ABConvert.IsEmptyDataSet(dsNet))
                            return new ABServiceRetObject(APIReturnCode._Success, "");

                        // Paid-subscription rows for the same range come from the Static database.
                        // If none are found, the summary rows are returned without the revenue and
                        // count columns filled.
                        DataSet dsSubs = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetPaidCustomerDetail2, out dbErrorMsg, new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date));
                        if (!ABConvert.IsEmptyDataSet(dsSubs))
                        {
                            foreach (DataRow itm in dsNet.Tables[0].Rows)
                            {
                                double revenue = 0;
                                int basicCount = 0, premiumCount = 0, ultimaCount = 0, offSingleCount = 0, enterpriseCAACount = 0, offMulticount = 0
                                    , offMultiCountLoc = 0, caCount = 0, enterpriseCount = 0;
                                double discount = 0;

                                // Matches subscription rows to the summary row by account manager
                                // and month, both taken from the summary row as strings.
                                DataRow[] dsGrp = dsSubs.Tables[0].Select("accounts_manager_id = '" + ABConvert.ToString(itm["accounts_manager_id"]) + "'"
                                    + "  And month = '" + ABConvert.ToString(itm["month"]) + "'");
                                foreach (DataRow subsDR in dsGrp)
                                {
                                    revenue += ABConvert.ToDouble(subsDR["net_amount"]);
                                    discount += ABConvert.ToDouble(subsDR["discount"]);

                                    ABSubscriptionProductType productType = (ABSubscriptionProductType)(ABConvert.ToInt32(subsDR["product_type"]));

                                    // Each matched subscription adds to revenue and discount
                                    // whatever its type. Only the listed product types bump a
                                    // count; other types, such as trials, are counted nowhere.
                                    switch (productType)
                                    {
                                        case ABSubscriptionProductType.Basic:
                                            basicCount++;
                                            break;
                                        case ABSubscriptionProductType.Premier:
                                            premiumCount++;
                                            break;
                                        case ABSubscriptionProductType.Premier5q:
                                            ultimaCount++;
                                            break;
                                        case ABSubscriptionProductType.OffLine:
                                            offSingleCount++;
                                            break;
                                        case ABSubscriptionProductType.Enterprise:
                                            enterpriseCount++;
                                            break;
                                        case ABSubscriptionProductType.EnterpriseCAACPremier:
                                            enterpriseCAACount++;
                                            break;
                                        case ABSubscriptionProductType.Offline_Multi:
                                            offMulticount++;
                                            break;
                                        case ABSubscriptionProductType.Offline_Multi_Location:
                                            offMultiCountLoc++;
                                            break;
                                        case ABSubscriptionProductType.CA:
                                            caCount++;
                                            break;
                                    }

                                }
                                itm["revenue"] = revenue;
                                itm["discount"] = discount;
                                // The discount percentage is based on net revenue, for example a
                                // discount of 200 on revenue of 1000 gives 20. Zero revenue gives
                                // 0 instead of dividing by zero.
                                if (revenue != 0)
                                    itm["discount_per"] = (discount / revenue) * 100;
                                else
                                    itm["discount_per"] = 0;

                                // These assignments need the named columns to exist in the summary
                                // table. The DataRow indexer throws for a missing column, and the
                                // catch then returns _Error.
                                itm["Basic"] = basicCount;
                                itm["Premium"] = premiumCount;
                                itm["Ultima"] = ultimaCount;
                                itm["Off_Single"] = offSingleCount;
                                itm["Off_Multi"] = offMulticount;
                                itm["Off_Multi_Location"] = offMultiCountLoc;
                                itm["Enterprise"] = enterpriseCount;

                            }
                        }
                        break;
                    case AbMenuMaster.CRMRpt_LandingPageVisit:
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetLandingPageVisitRegister, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date));

                        break;
                    case AbMenuMaster.CRMRpt_MISWorkoutSSM:
                        {
                            // Drops Dead accounts, and keeps only those linked to an enterprise
                            // with no log_login rows for any of its companies in the demo schema.
                            strConditions = strConditions + " and ifnull(acc.status, 0) <> " + ABAccountsStatus.Dead.GetHashCode() + "";

                            strConditions += " and e.id is not null and (select count(*) from demo.log_login where company_id in (Select ID from demo.ent_company where enterprise_id = e.id)) = 0 ";

                            // A null user_id becomes empty, so without a valid GUID no manager
                            // restriction is added.
                            if (filter.user_id == null)
                                filter.user_id = "";
                            if (AbValidateData.IsValidGUID(filter.user_id))
                                strConditions = strConditions + " and acc.accounts_manager_id='" + filter.user_id + "'";

                            dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetAccountsMISStatus, out dbErrorMsg, new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions), new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date));
                        }
                        break;
                    case AbMenuMaster.CRMRpt_SubscriptionEndingIn_N_Days:
                        // Restricted by the shared criteria helper. misc_num_1 is used as the day
                        // count and bound as an Int parameter, with no range check here.
                        strConditions += GetCRMCriteria(df, "manager", "acc.accounts_manager_id", "acc.partner_id");

                        int days = filter.misc_num_1;
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetSubscriptionExpiredInNext_N_Days, out dbErrorMsg, new QueryParamML(ParamTypeML.Int, days), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_CustomerSupportRating:

                        // Non-zero ratings are ordered by enterprise and then newest first, so
                        // each enterprise's ratings come back together, latest first.
                        dsNet = FABDataService.GetMisc(null, " Select ent.enterprise_name, c.enterprise_id, c.rating  from feedback c  left outer join enterprise.ent_enterprise ent on ent.id = c.enterprise_id  where ifnull(rating,0)<>0  order by ent.enterprise_name asc, c.enterprise_id asc, c.updated_at desc ", DatabaseType.Support, out dbErrorMsg);

                        DataTable dtRating = new DataTable();
                        dtRating.Columns.Add("enterprise_id");
                        dtRating.Columns.Add("enterprise_name");
                        dtRating.Columns.Add("rating_1");
                        dtRating.Columns.Add("rating_2");
                        dtRating.Columns.Add("rating_3");
                        dtRating.Columns.Add("rating_4");
                        dtRating.Columns.Add("rating_5");
                        dtRating.Columns.Add("rating_6");

                        string enterprise_id_1 = "";
                        DataRow drHead = null;

                        int ratIndex = 1;
                        foreach (DataRow dr in dsNet.Tables[0].Rows)
                        {
                            string enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
                            if (enterprise_id != enterprise_id_1)
                            {
                                drHead = dtRating.NewRow();
                                drHead["enterprise_id"] = dr["enterprise_id"];
                                drHead["enterprise_name"] = dr["enterprise_name"];
                                dtRating.Rows.Add(drHead);
                                enterprise_id_1 = enterprise_id;
                                ratIndex = 1;

                            }

                            if (ratIndex <= 6)
                            {
                                drHead["rating_" + ratIndex] = ((ABRating)ABConvert.ToInt32((dr["rating"]))).ToString();
                            }

                            ratIndex++;

                        }

                        break;
                    case AbMenuMaster.CRMRpt_SupportingRegisterAnalysis:
                        // filter.status may be a comma list; ToSqlIntList keeps only its integer
                        // parts, so "1, x,3" becomes 1,3 inside the IN list.
                        strConditions += " and a.status in (" + ToSqlIntList(ABConvert.ToString(filter.status)) + ") ";

                        // ITDirector, or an empty user_id, adds no manager restriction. Otherwise
                        // user_id is overwritten in the filter with a quoted, escaped IN list, so
                        // "u1,u2" becomes 'u1','u2'.
                        if (filter.user_type != ABCRMUserType.ITDirector
                            && !string.IsNullOrWhiteSpace(filter.user_id))
                        {
                            filter.user_id = filter.user_id.Replace("'", "");
                            filter.user_id = "'" + EscapeSqlValue(filter.user_id).Replace(",", "','") + "'";
                            strConditions = strConditions + " and s.manager_id in (" + filter.user_id + ")";
                        }

                        // The last replacement passes alias s when status parses to New and a
                        // otherwise. It uses ToInt32 on the whole status string, not on the list
                        // built above.
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetSupportRegister, out dbErrorMsg, new QueryParamML(ParamTypeML.DateTime, filter.from_date), new QueryParamML(ParamTypeML.DateTime, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions), new QueryParamML(ParamTypeML.ReplaceInQuery, (ABConvert.ToInt32(filter.status) == ABSupportStatus.New.GetHashCode()) ? "s" : "a"));
                        break;
                    case AbMenuMaster.CRMRpt_SupportRegister:
                        // Shows one enterprise's full support history. The date strings are
                        // replaced after the start/end-of-day normalisation with a fixed wide
                        // range, and are bound as Date.
                        strConditions = " and s.enterprise_id = '" + EscapeSqlValue(filter.enterprise_id) + "'";

                        filter.from_date = ABConvert.ToDateTimeString(new DateTime(2015, 1, 1));
                        filter.to_date = ABConvert.ToDateTimeString(new DateTime(2035, 12, 31));

                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetSupportRegister, out dbErrorMsg, new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions), new QueryParamML(ParamTypeML.ReplaceInQuery, "a"));
                        break;
                    case AbMenuMaster.CRMRpt_ChangeAccountManagerLog:
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetChangeAccountManagerLog, out dbErrorMsg, new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date));
                        break;
                    case AbMenuMaster.CRMRpt_IncreaseSubscriptionLog:
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetIncreaseSubscriptionLog, out dbErrorMsg, new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date));
                        break;
                    case AbMenuMaster.CRMRpt_TransferSubscriptionLog:
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetTransferSubscriptionLog, out dbErrorMsg, new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date));
                        break;
                    case AbMenuMaster.CRMRpt_AccountSubscribedButNotInUse:
                        // The restriction uses the crm_user alias and the ac account columns. The
                        // query runs on the Static database.
                        strConditions += GetCRMCriteria(df, "crm_user", "ac.accounts_manager_id", "ac.partner_id");
                        dsNet = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetAccountSubscribedButNotInUse, out dbErrorMsg, new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));

                        break;
                    case AbMenuMaster.CRMRpt_AccountsCreatedByPartners:
                        // Keeps accounts created through a partner. A status of Dead or Subscribed
                        // filters to exactly that status; any other value keeps accounts that are
                        // neither.
                        strConditions = " and acc.partner_id is not null ";

                        if (ABConvert.ToInt32(filter.status) == ABAccountsStatus.Dead.GetHashCode() || ABConvert.ToInt32(filter.status) == ABAccountsStatus.Subscribed.GetHashCode())
                        {
                            strConditions += "and acc.status in (" + ABConvert.ToInt32(filter.status) + ")";
                        }
                        else
                        {
                            strConditions += " and acc.status not in (" + ABAccountsStatus.Dead.GetHashCode() + ", " + ABAccountsStatus.Subscribed.GetHashCode() + ") ";
                        }



                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetAccountsForManager, out dbErrorMsg, new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;

                    case AbMenuMaster.CRMRpt_AccountsCreatedByOwnSalesTeam:
                        // Keeps in-progress accounts that have a partner and are flagged as part
                        // of the partner pool.
                        strConditions += " and acc.status not in (" + ABAccountsStatus.Dead.GetHashCode() + ", " + ABAccountsStatus.Subscribed.GetHashCode() + ") ";
                        strConditions += " and acc.partner_id is not null and ifnull(acc.is_partner_pool, 0) = 1 ";
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.GetAccountsForManager, out dbErrorMsg, new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_PartnerProspectActivityReport:
                        // strConditions is still empty at this point, so the replacement slot gets
                        // an empty fragment.
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_PartnerProspectActivityReport, out dbErrorMsg, new QueryParamML(ParamTypeML.Date, filter.from_date), new QueryParamML(ParamTypeML.Date, filter.to_date), new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_PartnerPendingApproval:
                        dsNet = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.CRMRpt_PartnerPendingApproval, out dbErrorMsg, new QueryParamML(ParamTypeML.ReplaceInQuery, strConditions));
                        break;
                    case AbMenuMaster.CRMRpt_LeadAnalysis:
                        {
                            string recordset = "";
                            // The lead analysis helper returns the DataSet directly. The extension
                            // field is set to the empty local string.
                            dsNet = GetCRMRpt_LeadAnalysisDataset(filter);
                            o.JsonDataTableExtn = recordset;
                            break;
                        }
                    case AbMenuMaster.CRMRpt_SalesAnalysis:
                    case AbMenuMaster.CRMRpt_ExecutiveKPI:
                        {
                            string recordset;
                            // Sales analysis and executive KPI share the helper. Its out recordset
                            // is stored in JsonDataTableExtn beside the main table that is
                            // serialised below.
                            dsNet = CRMRpt_SalesAnalysis(filter, out recordset);
                            o.JsonDataTableExtn = recordset;
                            break;
                        }
                }

                // The shared error check for every branch that did not return early.
                if (!string.IsNullOrWhiteSpace(dbErrorMsg))
                    return new ABServiceRetObject(APIReturnCode._Error, dbErrorMsg);

                if (ABConvert.IsEmptyDataSet(dsNet))
                    return new ABServiceRetObject(APIReturnCode._Success, "Data Not Exist");

                // Only the first table is serialised, even where a DataSet holds more.
                o.JsonDataTable = ABConvert.DataTableToJSon(dsNet.Tables[0]);

                return AbGeneralFunction.ReturnOK(o);
            }
            catch (Exception e)
            {
                // The exception is logged with the current method before the message goes back to
                // the caller, prefixed with the API name.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode._Error, "API: GetCRMReport" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Splits on commas, trims each part, and keeps only parts that parse as integers under the
        /// invariant culture, formatted back the same way. For example " 1, x,-3" gives "1,-3".
        /// Null, empty or fully non-numeric input gives an empty string.
        /// </summary>
        private static string ToSqlIntList(string value)
        {
            List<string> items = new List<string>();
            foreach (string part in (value ?? "").Split(','))
            {
                int n;
                if (int.TryParse(part.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out n))
                    items.Add(n.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// Returns an empty string for null or empty input. Otherwise it returns
        /// MySqlHelper.EscapeString output, which escapes quote and backslash characters. Callers
        /// then put the result between single quotes themselves.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";
            return MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }
    }
}
