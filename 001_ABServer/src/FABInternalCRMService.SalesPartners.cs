/// \file FABInternalCRMService.SalesPartners.cs
/// \brief Internal service class for CRM module.
///
/// It provides internal methods for CRM operations.
/// It includes methods for updating menu strings, managing chatbot info, managing sales partners, and sales analysis reports.

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using ABGeneral;
using static ABGeneral.ABEnum;
using static ABServer.DataAccess;
using static System.Collections.Specialized.BitVector32;

namespace ABServer
{
    /// \class FABInternalCRMService
    /// \brief Internal service class for CRM module.
    ///
    /// It provides internal methods for CRM operations.

    internal static partial class FABInternalCRMService
    {
        /// \fn UpdateMenuString(DataTable dt, string voucher_name_field, string vtype_field)
        /// \brief Updates menu string for vouchers in the data table.
        ///
        /// It fills the voucher names based on vtype for all rows where voucher name is empty.
        ///
        /// \param dt The data table containing voucher information.
        /// \param voucher_name_field The name of the field containing voucher name.
        /// \param vtype_field The name of the field containing voucher type.

        internal static void UpdateMenuString(DataTable dt, string voucher_name_field, string vtype_field)
        {
            // Blank field names end the call before the table is inspected, so no column lookup is
            // ever attempted with an empty name.
            if (String.IsNullOrWhiteSpace(voucher_name_field) || String.IsNullOrWhiteSpace(vtype_field))
                return;

            //all rows : to set voucher names based on vtypes
            if (dt == null || dt.Rows.Count <= 0)
                return;

            // Both columns must already exist. Otherwise the table is left unchanged rather than
            // failing on the column indexer further down.
            if (!dt.Columns.Contains(voucher_name_field) || !dt.Columns.Contains(vtype_field))
                return;

            // The name column's length limit is set to 100 before any row is written, so that the
            // full menu names assigned below are held to that limit.
            dt.Columns[voucher_name_field].MaxLength = 100;

            foreach (DataRow dr in dt.Rows)
            {
                // Only rows whose current name converts to an empty string and whose type is
                // non-zero are filled. For example, a row with name "" and type 5 gets a name,
                // while a row that already has a name, or has type 0, is left as it is.
                if (ABConvert.ToString(dr[voucher_name_field]) == String.Empty && ABConvert.ToInt32(dr[vtype_field]) != 0)
                {
                    // The stored integer type is cast to AbMenuMaster, and the full_name of the
                    // matching menu string becomes the row's name.
                    dr[voucher_name_field] = ABConvertBusiness.ToMenuString((ABGeneral.AbMenuMaster)ABConvert.ToInt32(dr[vtype_field])).full_name;
                }
            }
        }

        /// \fn ChatbotInfoUpdate(ABChatbotInputNew info_new)
        /// \brief Updates chatbot info and creates support ticket or lead.
        ///
        /// It saves chatbot info to database and either creates support ticket for support business type
        /// or saves lead for sales business type.
        ///
        /// \param info_new The new chatbot info.
        /// \return ABServiceRetObject Result of update operation.

        // Chatbot chat INFO API
        internal static ABServiceRetObject ChatbotInfoUpdate(ABChatbotInputNew info_new)
        {
            // Null input is rejected with UnknownError before anything is logged or saved.
            if (info_new == null)
                return new ABServiceRetObject(ABGeneral.APIReturnCode.UnknownError, "Invalid Input: info ");

            // The whole input is serialized to JSON and logged under the "Chatbot_" prefix before
            // any checks. This means requests that are later skipped for lack of a mobile number
            // are still recorded.
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), ABConvert.ClassToJson(info_new), "Chatbot_");

            // The mobile number is resolved in order: Mobile, then Existing_Mobile, then
            // Ticket_ID_Mobile_number, but the last only when it has at least 10 characters. For
            // example, with the first two blank, "9876543210" is used while "12345" is ignored and
            // the request ends below.
            string mob = info_new.Mobile;
            if (String.IsNullOrWhiteSpace(mob) && !String.IsNullOrWhiteSpace(info_new.Existing_Mobile))
                mob = info_new.Existing_Mobile;

            if (String.IsNullOrWhiteSpace(mob) && !String.IsNullOrWhiteSpace(info_new.Ticket_ID_Mobile_number) && info_new.Ticket_ID_Mobile_number.Length >= 10)
                mob = info_new.Ticket_ID_Mobile_number;

            // Email and name fall back to their Existing_ counterparts in the same way as the
            // mobile number, but they have no third source.
            string email = info_new.Email;
            if (String.IsNullOrWhiteSpace(email) && !String.IsNullOrWhiteSpace(info_new.Existing_Email))
                email = info_new.Existing_Email;

            string nm = info_new.Name;
            if (String.IsNullOrWhiteSpace(nm) && !String.IsNullOrWhiteSpace(info_new.Existing_Name))
                nm = info_new.Existing_Name;

            // The branch is picked by a case-insensitive substring test. "Tech Support" or
            // "support" leads to a ticket, while any other value, including a blank or null
            // business type, leads to a lead.
            bool isSupport = false;
            if (!String.IsNullOrWhiteSpace(info_new.Business_type) && info_new.Business_type.ToUpper().Contains("SUPPORT"))
                isSupport = true;

            // This default is replaced on every path inside the try block, so it is returned only
            // if it is never overwritten.
            ABServiceRetObject retValue = new ABServiceRetObject(ABGeneral.APIReturnCode.UnknownError, "Error");
            List<SetDataInfo> lsets = new List<SetDataInfo>();

            // The mobile number is the one required value. Without it, nothing is saved and
            // Success with an empty message is returned.
            if (String.IsNullOrWhiteSpace(mob))
                return new ABServiceRetObject(ABGeneral.APIReturnCode.Success, "");

            // Any exception from the save, the ticket or the lead is caught, logged, and then
            // falls through to the Success return at the end.
            try
            {
                //Save chatbot info
                lsets.Add(new SetDataInfo(DatabaseType.Support, DataAccess.SetQuerySubType.SaveChatbotInfo,
                            new QueryParamML[]{
                            new QueryParamML(ParamTypeML.String, info_new.Business_type, 50),
                            new QueryParamML(ParamTypeML.String, info_new.Other_interests, 50),
                            new QueryParamML(ParamTypeML.String, email, 50),
                            new QueryParamML(ParamTypeML.String, nm, 50),
                            new QueryParamML(ParamTypeML.String, mob, 50),

                            new QueryParamML(ParamTypeML.String, info_new.Software_needs, 100),
                            }));

                // The chatbot record is saved first, with the size limits given above (50, or 100
                // for software needs). If that save fails, its result is returned and neither a
                // ticket nor a lead is created.
                retValue = DataAccess.SetData(null, lsets);
                if (retValue.ReturnCode != APIReturnCode.Success)
                    return retValue;

                if (isSupport)
                {
                    // The suffix is added only to the name used for the ticket. The chatbot row
                    // has already been saved with the plain name.
                    nm += " (ChatBoat) ";
                    // The ticket text joins the mobile number, the issue description and the
                    // ticket/mobile field with spaces. The result of the call is returned
                    // unchanged; a failure is only logged.
                    retValue = support_SaveSupportTicketFromPhone(mob, nm, mob + " " + info_new.Issue_Description + " " + info_new.Ticket_ID_Mobile_number);
                    if (retValue.ReturnCode != APIReturnCode.Success)
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Support Created Error support_SaveSupportTicketFromPhone " + retValue.Message, "Chatbot_");

                    return retValue;
                }
                else
                {
                    // The lead is built from the resolved name, phone and email, stamped with the
                    // current time. Its utm fields are fixed values, so leads from this path share
                    // one recognisable source.
                    ABAccountsInfo info = new ABAccountsInfo();
                    info.dated = ABConvert.ToDateTimeString(DateTime.Now);
                    info.first_name = nm;
                    info.phone_no = mob;
                    info.email_id = email;
                    info.utm_source = "ChatBoat#";
                    info.utm_medium = "ChatBoat";
                    info.utm_creative = "ChatBoat";
                    // The remark joins other interests, team size and software needs with " # "
                    // separators, each passed through ABConvert.ToString first.
                    info.remark = ABConvert.ToString(info_new.Other_interests) + " # "
                                    + ABConvert.ToString(info_new.Team_Size) + " # "
                                    + ABConvert.ToString(info_new.Software_needs);

                    // The result of SaveLead is returned as is. A failure is logged under the same
                    // "Chatbot_" prefix but is not turned into an error here.
                    retValue = SaveLead(info, false);
                    if (retValue.ReturnCode != APIReturnCode.Success)
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Support Created Error SaveLead " + retValue.Message, "Chatbot_");

                    return retValue;
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the caller is not told about the failure.
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), e.Message, "Chatbot_");
            }

            // Every path inside the try block returns, so this line is reached only after an
            // exception has been caught.
            return new ABServiceRetObject(ABGeneral.APIReturnCode.Success, "");
        }

        /// \fn CRM_ManageSalesPartner(ABCRMFilter filter )
        /// \brief Manages sales partner information.
        ///
        /// This method queries sales partner data from database based on criteria and enriches it with metrics.
        ///
        /// \param filter Filter parameters for sales partner query.
        /// \return DataSet Sales partner data with metrics.

        private static DataSet CRM_ManageSalesPartner(ABCRMFilter filter)
        {
            // partner_criteria is appended to the WHERE clause of the partner query.
            // employee_criteria holds the quoted list of IDs that the filter is built from.
            string partner_criteria = "";
            string employee_criteria = "";

            // Field managers are limited to partners whose field_manager_id is in their ID tree.
            // Other users are matched on manager_id, except branch and accounts managers, who get
            // every non-dormant partner.
            if (filter.user_type == ABGeneral.ABCRMUserType.FieldManager)
            {
                // The ID string from GetRecursiveIDs has its quotes stripped and is escaped, then
                // each comma becomes "','" and the whole is wrapped in quotes. For example,
                // "12,15,20" becomes "'12','15','20'", ready for an SQL IN list.
                employee_criteria = FABReportService.GetRecursiveIDs(null, AbMasterListType.FieldManager, filter.user_id);
                employee_criteria = "'" + EscapeSqlValue(employee_criteria.Replace("'", "")).Replace(",", "','") + "'";

                partner_criteria += " and p.field_manager_id in (" + employee_criteria + ")";
            }
            else
            {
                employee_criteria = FABReportService.GetRecursiveIDs(null, AbMasterListType.FieldManager, filter.user_id);
                employee_criteria = "'" + EscapeSqlValue(employee_criteria.Replace("'", "")).Replace(",", "','") + "'";

                // Branch and accounts managers get no manager filter, so the ID list built just
                // above does not narrow their results.
                if (filter.user_type != ABCRMUserType.BranchManager && filter.user_type != ABCRMUserType.AccountsManager)
                    partner_criteria += " and p.manager_id in (" + employee_criteria + ") ";
            }

            // The current time is taken once. All three queries use it as their upper bound and it
            // defines the month and day buckets, so their figures line up with each other.
            DateTime date = DateTime.Now;

            // AddMonths handles the change of year: when the current month is 1, prev_month is 12
            // and prev_year is the current year minus one.
            DateTime previous = date.AddMonths(-1);

            int prev_month = previous.Month;
            int prev_year = previous.Year;
            int curr_day = date.Day;
            int curr_month = date.Month;
            int curr_year = date.Year;

            string cmdtext = "";

            // The partner query skips the Dormant category. It picks the newest communication, the
            // newest tech query and that query's newest action, each through a subquery ordered by
            // updated_at descending with limit 1. demo_done is 'Yes' if any Demo task for the
            // partner is InProgress. Category and action status are turned into expressions by
            // GetEnumCaseQuery from their enum types.
            DataSet ds = FABDataService.GetMisc(null, " Select P.updated_at as pdate, P.id, P.company_name, p.partner_code, p.under_partner_code,p.office_address , p.website, p.first_name, p.last_name, p.office_address as address, p.pincode, p.country, p.state, p.city,  p.phone_no, p.email, " + GetEnumCaseQuery(typeof(ABGeneral.AbPartnerCategoryMode), "IFNULL(p.category, 0)") + " as category,  p.manager_id, manager.name as manager_name,  c.description as last_communication_description, c.updated_at as last_communication_date, comm_user.name as last_communication_user,  t.description as last_techquery_description, t.updated_at as last_techquery_date, " +
                                                        GetEnumCaseQuery(typeof(ABGeneral.ABSupportStatus), "IFNULL(ta.status, 0)") + " as task_action_status,  (case when (select count(*) from partner_techquery_task where partner_code = p.partner_code and type = " + ABGeneral.ABSupportType.Demo.GetHashCode() + " and status = " + ABGeneral.ABSupportStatus.InProgress.GetHashCode() + ") > 0 then 'Yes' else 'No' end) as demo_done  from partner_onboarding p  left outer join crm_user manager on manager.id = p.manager_id  left outer join partner_communication c on c.id = (select id from partner_communication where partner_code = p.partner_code order by updated_at desc limit 1)  left outer join crm_user comm_user on comm_user.id = c.user_id  left outer join partner_techquery_task t on t.id = (select id from partner_techquery_task where partner_code = p.partner_code order by updated_at desc limit 1)  left outer join partner_techquery_task_action ta on ta.id = (select id from partner_techquery_task_action where task_id = t.id order by updated_at desc limit 1)  where p.category <> " + ABGeneral.AbPartnerCategoryMode.Dormant.GetHashCode() + " "
                                                        + partner_criteria, DatabaseType.Support, out cmdtext, true);

            // With no partners the method returns null, not an empty set, so callers must check
            // for null.
            if (AbValidateData.IsNotValidDataSet(ds))
                return null;

            // The metric columns start empty. Partners with no matching rows in the queries below
            // keep DBNull in them.
            ds.Tables[0].Columns.Add("business_ytd_nos", typeof(int));
            ds.Tables[0].Columns.Add("business_ytd_amount", typeof(double));

            ds.Tables[0].Columns.Add("business_prev_month_nos", typeof(int));
            ds.Tables[0].Columns.Add("business_prev_month_amount", typeof(double));

            ds.Tables[0].Columns.Add("business_mtd_nos", typeof(int));
            ds.Tables[0].Columns.Add("business_mtd_amount", typeof(double));

            ds.Tables[0].Columns.Add("business_ftd_nos", typeof(int));
            ds.Tables[0].Columns.Add("business_ftd_amount", typeof(double));

            // Order lines are grouped by partner code in the Static database, taking only orders
            // with status 1 and a partner code starting with '1'. Each line's amount is the order
            // revenue times the line's share of the order total. For example, revenue 900, total
            // 1000 and a line of 500 give 450. The ytd figures have no lower date bound, while the
            // other buckets compare month, year and, for ftd, day against today.
            DataSet ds2 = FABDataService.GetMisc(null, " select o.partner_code,  " +
                                                       " count(*) as business_ytd_nos, " +
                                                       " sum(O.Revenue * odet.Amount/O.total) as business_ytd_amount, " +

                                                       " sum(case when month(o.vdate) = " + prev_month + " and year(o.vdate) = " + prev_year + " then 1 else 0 end) as business_prev_month_nos, " +
                                                       " sum(case when month(o.vdate) = " + prev_month + " and year(o.vdate) = " + prev_year + " then (O.Revenue * odet.Amount/O.total) else 0 end) as business_prev_month_amount, " +

                                                       " sum(case when month(o.vdate) = " + curr_month + " and year(o.vdate) = " + curr_year + " then 1 else 0 end) as business_mtd_nos, " +
                                                       " sum(case when month(o.vdate) = " + curr_month + " and year(o.vdate) = " + curr_year + " then (O.Revenue * odet.Amount/O.total) else 0 end) as business_mtd_amount, " +

                                                       " sum(case when day(o.vdate) = " + curr_day + " and month(o.vdate) = " + curr_month + " and year(o.vdate) = " + curr_year + " then 1 else 0 end) as business_ftd_nos, " +
                                                       " sum(case when day(o.vdate) = " + curr_day + " and month(o.vdate) = " + curr_month + " and year(o.vdate) = " + curr_year + " then (O.Revenue * odet.Amount/O.total) else 0 end) as business_ftd_amount " +

                                                       " from lic_order_detail odet " +
                                                       " left outer join lic_order o on o.id = odet.order_id " +
                                                       " where ifnull(o.partner_code,'')<>'' and ifnull(o.partner_code,'') like '1%' and o.status = 1 " +

                                                       " and o.vdate <= '" + ABConvert.ToDateTimeString(date) + "' " +

                                                       " group by " +
                                                       " o.partner_code ", DatabaseType.Static, out cmdtext, true);

            // The order metrics are merged only when the query returned rows. For each partner,
            // the first row with the same partner_code is copied in.
            if (!AbValidateData.IsNotValidDataSet(ds2))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The partner code is placed inside quotes in a DataTable.Select filter
                    // expression. Each partner row scans the grouped result once.
                    DataRow[] drs = ds2.Tables[0].Select("partner_code = '" + ABConvert.ToString(dr["partner_code"]) + "'");
                    if (drs != null && drs.Length > 0)
                    {
                        dr["business_ytd_nos"] = drs[0]["business_ytd_nos"];
                        dr["business_ytd_amount"] = drs[0]["business_ytd_amount"];

                        dr["business_prev_month_nos"] = drs[0]["business_prev_month_nos"];
                        dr["business_prev_month_amount"] = drs[0]["business_prev_month_amount"];

                        dr["business_mtd_nos"] = drs[0]["business_mtd_nos"];
                        dr["business_mtd_amount"] = drs[0]["business_mtd_amount"];

                        dr["business_ftd_nos"] = drs[0]["business_ftd_nos"];
                        dr["business_ftd_amount"] = drs[0]["business_ftd_amount"];
                    }
                }
            }

            // These ledger columns are filled only for partners that have transactions up to now;
            // others stay DBNull.
            ds.Tables[0].Columns.Add("credit", typeof(double));
            ds.Tables[0].Columns.Add("debit", typeof(double));
            ds.Tables[0].Columns.Add("balance", typeof(double));

            // Transactions are summed per partner code. Credit counts flag 1 and debit counts flag
            // 0, while balance adds flag-1 amounts and subtracts every other amount. For example,
            // credits of 1000 and debits of 300 give a balance of 700.
            DataSet ds3 = FABDataService.GetMisc(null, " select p.partner_code,  " +
                                                       " sum(case when tm.debit_credit = 1 then tm.amount else 0 end) as credit, " +
                                                       " sum(case when tm.debit_credit = 0 then tm.amount else 0 end) as debit, " +
                                                       " sum(case when tm.debit_credit = 1 then tm.amount else -tm.amount end) as balance " +
                                                       " from tr_partner_transaction tm " +
                                                       " left outer join partner_onboarding p on p.id = tm.partner_id " +
                                                       " where tm.dated <= '" + ABConvert.ToDateTimeString(date) + "' " +
                                                       " group by p.partner_code ", DatabaseType.Support, out cmdtext, true);

            // The merge follows the same pattern as the order metrics: the first row with the same
            // partner code is copied in, and partners without transactions are left empty.
            if (!AbValidateData.IsNotValidDataSet(ds3))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    DataRow[] drs = ds3.Tables[0].Select("partner_code = '" + ABConvert.ToString(dr["partner_code"]) + "'");
                    if (drs != null && drs.Length > 0)
                    {
                        dr["credit"] = drs[0]["credit"];
                        dr["debit"] = drs[0]["debit"];
                        dr["balance"] = drs[0]["balance"];
                    }
                }
            }

            // These lead counters are filled from leads linked to a partner through
            // accounts_manager_id, which is joined to the partner's id.
            ds.Tables[0].Columns.Add("open_leads", typeof(int));
            ds.Tables[0].Columns.Add("ab_leads_total", typeof(int));
            ds.Tables[0].Columns.Add("ab_leads_open", typeof(int));
            ds.Tables[0].Columns.Add("ab_leads_subscribed", typeof(int));

            // Open leads are those whose status is neither Not_Interested nor Subscribed. The
            // three ab_leads_ counts apply the same status rules only to leads whose utm_creative
            // equals a fixed tag. Only leads updated up to now are counted.
            DataSet ds4 = FABDataService.GetMisc(null, " select p.partner_code, " +
                                                       " sum(case when L.status not in (" + ABAccountsStatus.Not_Interested.GetHashCode() + "," + ABAccountsStatus.Subscribed.GetHashCode() + ") then 1 else 0 end) as open_leads, " +
                                                       " sum(case when ifnull(L.utm_creative, '') = 'Calveria' then 1 else 0 end) as ab_leads_total, " +
                                                       " sum(case when ifnull(L.utm_creative, '') = 'Calveria' and L.status not in (" + ABAccountsStatus.Not_Interested.GetHashCode() + "," + ABAccountsStatus.Subscribed.GetHashCode() + ") then 1 else 0 end) as ab_leads_open, " +
                                                       " sum(case when ifnull(L.utm_creative, '') = 'Calveria' and L.status in (" + ABAccountsStatus.Subscribed.GetHashCode() + ") then 1 else 0 end) as ab_leads_subscribed " +
                                                       " from ab_accounts L " +
                                                       " left outer join partner_onboarding p on p.id = L.accounts_manager_id " +
                                                       " where L.updated_at <= '" + ABConvert.ToDateTimeString(date) + "' " +
                                                       " group by p.partner_code ", DatabaseType.Support, out cmdtext, true);

            // The lead counts are merged in the same way as the other metrics, by the partner's
            // code.
            if (!AbValidateData.IsNotValidDataSet(ds4))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    DataRow[] drs = ds4.Tables[0].Select("partner_code = '" + ABConvert.ToString(dr["partner_code"]) + "'");
                    if (drs != null && drs.Length > 0)
                    {
                        dr["open_leads"] = drs[0]["open_leads"];
                        dr["ab_leads_total"] = drs[0]["ab_leads_total"];
                        dr["ab_leads_open"] = drs[0]["ab_leads_open"];
                        dr["ab_leads_subscribed"] = drs[0]["ab_leads_subscribed"];
                    }
                }
            }

            // The result holds a single table of partner rows, with every metric column added
            // above; unmatched metrics are left empty.
            return ds;
        }

        /// \fn CRMRpt_SalesAnalysis(ABCRMFilter filter, out string Columns)
        /// \brief Generates CRM sales analysis report.
        ///
        /// This method analyzes CRM sales data and generates a report showing new sales and renewals by partner and file type.
        ///
        /// \param filter Filter parameters for CRM sales analysis report.
        /// \param Columns Output parameter for columns information.
        /// \return DataSet Sales analysis data with metrics.

        private static DataSet CRMRpt_SalesAnalysis(ABCRMFilter filter, out string Columns)
        {
            // Columns is filled only for the monthly report, as a comma-separated list of
            // yyyy_MM_Count and yyyy_MM_Amount names with a trailing comma. Otherwise it stays
            // empty.
            Columns = "";
            string sourcecriteria = "";
            string cmdText = "";

            // Both dates are escaped with MySqlHelper.EscapeString before they are placed between
            // quotes in the query text.
            string from_date = MySql.Data.MySqlClient.MySqlHelper.EscapeString(ABConvert.ToString(filter.from_date));
            string to_date = MySql.Data.MySqlClient.MySqlHelper.EscapeString(ABConvert.ToString(filter.to_date));

            // misc_num_2 picks the sales source. Digital means orders whose enterprise has no
            // sales partner, and Partner means those that have one. Any other value adds no source
            // filter, so both sources appear.
            if (filter.misc_num_2 == (int)ABInternalCRMSalesAnaysisSource.Digital_Sales)
            {
                sourcecriteria += " And ifnull(e.sales_partner_id, '') = ''";
            }
            else if (filter.misc_num_2 == (int)ABInternalCRMSalesAnaysisSource.Partner_Sales)
            {
                sourcecriteria += " And ifnull(e.sales_partner_id, '') <> ''";

                if (filter.user_type == ABCRMUserType.FieldManager)
                {
                    // For field managers on partner sales, a dashboard filter is built from their
                    // user type and user id and passed to GetCRMCriteria. That call adds a
                    // condition on e.sales_partner_id.
                    AbDashboardFilter fi = new AbDashboardFilter();
                    fi.user_type = filter.user_type;
                    fi.ManagerIDs = filter.user_id;

                    sourcecriteria += GetCRMCriteria(fi, "", "", "e.sales_partner_id");
                }
            }

            // Two grouped queries are joined with UNION ALL. Order lines, excluding cancelled
            // ones, split into New Sales and Renew Sales by product type. Upgrade lines split into
            // AMC (upgrade_type 0 or 1) and Upgrade, and their upgrade type is reported as
            // product_type. Digital discount is the order discount plus the promo discount, spread
            // over lines by their share of the total. Partner discount is the line amount minus
            // its share of revenue: a line of 500 with revenue 900 and total 1000 gives 50, so
            // NetAmount is 450.
            DataSet ds = FABDataService.GetMisc(null, " Select A.*, A.GrossAmt - A.Discount as NetAmount  From (" +

                                                        " SELECT P.company_name as partner_name, GetMonth(o.updated_at) as MonthName,concat(acc.utm_source,' ' , acc.utm_medium) as UTM, " + GetEnumCaseQuery(typeof(ABBusinessType), "IFNULL(acc.business_type, 0)") + " as Industry, " +

                                                        " (case when ifnull(e.sales_partner_id, '') = '' then 'Digital' else 'Partner' end) as source, " +
                                                        " (case when ifnull(OD.is_renewal, 0) = 0 then 'New Sales' else 'Renew Sales' end) as RowType, " +
                                                        " O.billing_state, acc_mgr.name as accounts_manager_name, " +
                                                        GetEnumCaseQuery(typeof(ABSubscriptionProductType), "IFNULL(OD.product_type, 0)") + " as product_type, " +
                                                        " sum(1) as Count, " +
                                                        " sum(OD.Amount) as GrossAmt, " +
                                                        " Sum(case when ifnull(e.sales_partner_id, '') = '' then ((ifnull(o.discount, 0) + ifnull(o.promo_discount, 0)) * OD.Amount / O.total) else (OD.Amount - (O.Revenue * OD.Amount/O.total)) end) as Discount " +


                                                        " FROM lic_order_detail OD " +
                                                        " left outer join lic_order O on O.id = OD.order_id " +
                                                        " left outer join ent_enterprise e on e.id = o.enterprise_id " +
                                                        " left outer join support.partner_onboarding P on P.id = e.sales_partner_id " +
                                                        " left outer join support.ab_accounts acc on acc.enterprise_id = o.enterprise_id " +
                                                        " left outer join support.crm_user acc_mgr on acc_mgr.id = acc.accounts_manager_id " +
                                                        " where o.status = 1 and OD.cancelled_on is null " +
                                                        " and o.updated_at >= '" + from_date + "' and o.updated_at <= '" + to_date + "' "
                                                        + sourcecriteria +
                                                        " Group by P.company_name, GetMonth(o.updated_at), (case when ifnull(e.sales_partner_id, '') = '' then 'Digital' else 'Partner' end), " +
                                                        " (case when ifnull(OD.is_renewal,0) = 0 then 'New Sales' else 'Renew Sales' end),concat(acc.utm_source,' ' , acc.utm_medium) , " + GetEnumCaseQuery(typeof(ABBusinessType), "IFNULL(acc.business_type, 0)") + ", O.billing_state, acc_mgr.name, " + GetEnumCaseQuery(typeof(ABSubscriptionProductType), "IFNULL(OD.product_type, 0)") + "  " +

                                                        " UNION ALL " +

                                                        " SELECT P.company_name as partner_name, GetMonth(o.updated_at) as MonthName,concat(acc.utm_source,' ' , acc.utm_medium) as UTM, " + GetEnumCaseQuery(typeof(ABBusinessType), "IFNULL(acc.business_type, 0)") + " as Industry, " +

                                                        " (case when ifnull(e.sales_partner_id, '') = '' then 'Digital' else 'Partner' end) as source, " +
                                                        " (case when ifnull(OD.upgrade_type,0) in (0, 1) then 'AMC' else 'Upgrade' end) as RowType, " +
                                                        " O.billing_state, acc_mgr.name as accounts_manager_name, " +
                                                        GetEnumCaseQuery(typeof(AbLicenseUpgradeType), "IFNULL(OD.upgrade_type, 0)") + " as product_type, " +
                                                        " sum(1) as Count, " +
                                                        " round(sum(OD.Amount), 0) as GrossAmt, " +
                                                        " Sum(case when ifnull(e.sales_partner_id, '') = '' then ((ifnull(o.discount, 0) + ifnull(o.promo_discount, 0)) * OD.Amount / O.total) else (OD.Amount - (O.Revenue * OD.Amount/O.total)) end) as Discount " +

                                                        " FROM lic_order_upgrade_detail OD " +
                                                        " left outer join lic_order O on O.id = OD.order_id " +
                                                        " left outer join ent_enterprise e on e.id = o.enterprise_id " +
                                                        " left outer join support.partner_onboarding P on P.id = e.sales_partner_id " +
                                                        " left outer join support.ab_accounts acc on acc.enterprise_id = o.enterprise_id " +
                                                        " left outer join support.crm_user acc_mgr on acc_mgr.id = acc.accounts_manager_id " +
                                                        " where o.status = 1 " +

                                                        " and o.updated_at >= '" + from_date + "' and o.updated_at <= '" + to_date + "' "

                                                        + sourcecriteria +
                                                        " group by P.company_name, GetMonth(o.updated_at), (case when ifnull(e.sales_partner_id, '') = '' then 'Digital' else 'Partner' end), " +
                                                        " (case when ifnull(OD.upgrade_type,0) in (0, 1) then 'AMC' else 'Upgrade' end),concat(acc.utm_source,' ' , acc.utm_medium), " +
                                                        " " + GetEnumCaseQuery(typeof(ABBusinessType), "IFNULL(acc.business_type, 0)") + ", O.billing_state, acc_mgr.name, " + GetEnumCaseQuery(typeof(AbLicenseUpgradeType), "IFNULL(OD.upgrade_type, 0)") + " " +

                                                        ") as A ", DatabaseType.Static, out cmdText, true);

            // With no rows in the date range, null is returned and Columns stays as set above:
            // empty, or already filled for the monthly report.
            if (AbValidateData.IsNotValidDataSet(ds))
                return null;

            // dtable is the pivoted output. Source, RowType and SubGroup identify each row, and
            // value columns are added below depending on the report type.
            DataTable dtable = new DataTable();

            dtable.Columns.Add(new DataColumn("Source"));
            dtable.Columns.Add(new DataColumn("RowType"));
            dtable.Columns.Add(new DataColumn("SubGroup"));

            // misc_num_1 chooses the sub-group. A value matching none of the branches below leaves
            // SubGroup empty, so rows collapse to one per source and row type.
            ABInternalCRMSalesAnaysisGroupOn groupon = (ABInternalCRMSalesAnaysisGroupOn)(filter.misc_num_1);


            Dictionary<string, string> columns = new Dictionary<string, string>();
            // The monthly report gets seven month columns, starting six months before to_date's
            // month and ending in it. For example, if to_date falls in month 7, the columns cover
            // months 1 to 7 as Mon1 to Mon7. The columns dictionary maps each yyyy_MM key to its
            // MonN name.
            if (filter.report_type == AbMenuMaster.CRM_Sales_Analysis_Monthly)
            {
                DateTime previous_date = ABConvert.ToDateTimeFromString(filter.to_date, "").AddMonths(-6); // 7 monthsonly

                for (int i = 1; i <= 7; i++)
                {
                    columns.Add(previous_date.ToString("yyyy_MM") + "_Count", "Mon" + i.ToString() + "_Count");
                    columns.Add(previous_date.ToString("yyyy_MM") + "_Amount", "Mon" + i.ToString() + "_Amount");

                    Columns += previous_date.ToString("yyyy_MM") + "_Count," + previous_date.ToString("yyyy_MM") + "_Amount,";

                    // The generic names Mon1 to Mon7 keep the table layout the same whatever the
                    // period. The Columns output tells the caller which month each one stands for.
                    dtable.Columns.Add(new DataColumn("Mon" + i.ToString() + "_Count", typeof(double)));
                    dtable.Columns.Add(new DataColumn("Mon" + i.ToString() + "_Amount", typeof(double)));

                    previous_date = previous_date.AddMonths(1);
                }
            }
            else
            {
                // Non-monthly reports hold one set of totals per row, plus DiscountPer, which is
                // computed after all rows are summed.
                dtable.Columns.Add(new DataColumn("Count", typeof(int)));
                dtable.Columns.Add(new DataColumn("GrossAmt", typeof(double)));
                dtable.Columns.Add(new DataColumn("Discount", typeof(double)));
                dtable.Columns.Add(new DataColumn("NetAmount", typeof(double)));
                dtable.Columns.Add(new DataColumn("DiscountPer", typeof(double)));
            }


            // result keeps one output row per key. The rows are built with NewRow and added to the
            // table only after all totals are complete.
            Dictionary<string, DataRow> result = new Dictionary<string, DataRow>();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // The key is source, row type and sub-group joined by "|". For example, ungrouped
                // AMC partner sales give "Partner|AMC|".
                string rec_key = ABConvert.ToString(dr["source"]) + "|" + ABConvert.ToString(dr["RowType"]) + "|";

                string sub_group = "";
                if (groupon == ABInternalCRMSalesAnaysisGroupOn.Product_Type)
                    sub_group = ABConvert.ToString(dr["product_type"]);
                else if (groupon == ABInternalCRMSalesAnaysisGroupOn.Partner_Name)
                    sub_group = ABConvert.ToString(dr["partner_name"]);
                else if (groupon == ABInternalCRMSalesAnaysisGroupOn.Managers_City)
                    sub_group = ABConvert.ToString(dr["billing_state"]);
                else if (groupon == ABInternalCRMSalesAnaysisGroupOn.Accounts_Manager)
                    sub_group = ABConvert.ToString(dr["accounts_manager_name"]);
                else if (groupon == ABInternalCRMSalesAnaysisGroupOn.UTM)
                    sub_group = ABConvert.ToString(dr["UTM"]);
                else if (groupon == ABInternalCRMSalesAnaysisGroupOn.Industry)
                    sub_group = ABConvert.ToString(dr["Industry"]);
                else
                    sub_group = "";

                rec_key += sub_group;

                // Several SQL rows can share one key, because the query groups more finely than
                // the chosen sub-group. Values are therefore added to what is already there rather
                // than overwritten.
                if (!result.ContainsKey(rec_key))
                    result.Add(rec_key, dtable.NewRow());

                result[rec_key]["Source"] = ABConvert.ToString(dr["source"]);
                result[rec_key]["RowType"] = ABConvert.ToString(dr["RowType"]);
                result[rec_key]["SubGroup"] = sub_group;

                if (filter.report_type == AbMenuMaster.CRM_Sales_Analysis_Monthly)
                {
                    // The first seven characters of MonthName, with '-' replaced by '_', must
                    // match a yyyy_MM key. Rows whose month falls outside the seven columns fail
                    // the ContainsKey check and are skipped.
                    string month_key = ABConvert.LeftString(ABConvert.ToString(dr["MonthName"]).Replace("-", "_"), 7);

                    if (columns.ContainsKey(month_key + "_Count"))
                    {
                        // The monthly amount uses NetAmount, so discounts are already taken off in
                        // the monthly columns.
                        result[rec_key][columns[month_key + "_Count"]] = ABConvert.ToDouble(result[rec_key][columns[month_key + "_Count"]]) + ABConvert.ToDouble(dr["Count"]);
                        result[rec_key][columns[month_key + "_Amount"]] = ABConvert.ToDouble(result[rec_key][columns[month_key + "_Amount"]]) + ABConvert.ToDouble(dr["NetAmount"]);
                    }
                }
                else
                {
                    // Count, gross, discount and net are added up across every SQL row that shares
                    // this key.
                    result[rec_key]["Count"] = ABConvert.ToDouble(result[rec_key]["Count"]) + ABConvert.ToDouble(dr["Count"]);
                    result[rec_key]["GrossAmt"] = ABConvert.ToDouble(result[rec_key]["GrossAmt"]) + ABConvert.ToDouble(dr["GrossAmt"]);
                    result[rec_key]["Discount"] = ABConvert.ToDouble(result[rec_key]["Discount"]) + ABConvert.ToDouble(dr["Discount"]);
                    result[rec_key]["NetAmount"] = ABConvert.ToDouble(result[rec_key]["NetAmount"]) + ABConvert.ToDouble(dr["NetAmount"]);
                }
            }

            foreach (string key in result.Keys)
            {
                // DiscountPer is Discount times 100 divided by GrossAmt, rounded to two places,
                // and 0 when gross is zero. For example, 50 over 500 gives 10.
                if (filter.report_type != AbMenuMaster.CRM_Sales_Analysis_Monthly)
                    result[key]["DiscountPer"] = ABConvert.ToDouble(result[key]["GrossAmt"]) == 0 ? 0 : Math.Round((ABConvert.ToDouble(result[key]["Discount"]) * 100 / ABConvert.ToDouble(result[key]["GrossAmt"])), 2);

                dtable.Rows.Add(result[key]);
            }

            // The query table is removed and replaced by the pivot table, so the caller receives a
            // DataSet holding only dtable.
            ds.Tables.Clear();
            ds.Tables.Add(dtable);

            return ds;
        }
    }
}
