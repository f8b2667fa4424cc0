/*
 * Registers the SQL for report settings and for the log reports. Filters, calculated columns and
 * custom reports are each replaced as a set, with a delete for the whole report type (and company,
 * for custom reports) beside a per-row save; deleting a view also removes its columns. The log
 * reports take rows from @2 up to but not including the day after @3, and @4 is pasted in just
 * before the order by.
 */
namespace ABServer
{
    /// <summary>
    /// Reports: the views a user keeps of a report (columns, default view), the report's filters,
    /// calculated columns, custom reports and favourites, and the report statements themselves
    /// (Rpt_*: @0 enterprise, @1 company, @2 from date, @3 to date, @4 a condition pasted in).
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetReports()
        {
            #region Views, filters and favourites
            // Here @1 is the report type, not a company: filters are kept per enterprise and come
            // back in sequence order.
            m_ListGetSubQuery.Add(GetQuerySubType.GetReportFilter, new Query(
                "select f.name, f.caption, f.multi_select, f.sequence, f.master_list_type from ab_report_filter f " +
                " where f.enterprise_id = @0 and f.report_type = @1 order by f.sequence"));

            // Favourites belong to one user (@2) in one company, sorted by caption.
            m_ListGetSubQuery.Add(GetQuerySubType.GetFavouriteReportMenu, new Query(
                "select f.report_type, f.caption from con_favourite_report f where f.enterprise_id = @0 and f.company_id = @1 and f.user_id = @2 order by f.caption"));
            #endregion

            #region Log reports (@0 enterprise, @1 company, @2 from, @3 to, @4 condition)
            // The upper bound adds a day to @3 and uses <, so an entry made late on the to date is
            // still included: with a to date of day 5, entries up to midnight starting day 6
            // count. The user is left-joined, so entries without a user still appear.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_LogMisc, new Query(
                "select l.id, l.updated_at, l.log_type, l.description, l.user_id, u.name as user_name from log_misc l left outer join ent_user u on u.id = l.user_id " +
                " where l.enterprise_id = @0 and l.company_id = @1 and l.updated_at >= @2 and l.updated_at < date_add(@3, interval 1 day) @4 order by l.updated_at"));

            // Messages sent are taken off the balance (Debit), in the order they went out.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_SMSLog, new Query(
                "select s.id, s.updated_at, s.vtype, s.to_number, s.message, s.message_count, s.status, 'Debit' as debit_credit from log_sms s " +
                " where s.enterprise_id = @0 and s.company_id = @1 and s.updated_at >= @2 and s.updated_at < date_add(@3, interval 1 day) @4 order by s.updated_at"));

            // Attachments of the period's documents; attachment_url is added by the report.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_AttachmentLog, new Query(
                "select a.id, a.vid, a.vtype, a.vno, a.vdate, a.category, a.description, a.file_name, a.updated_at from et_document_attachment a " +
                " where a.enterprise_id = @0 and a.company_id = @1 and a.vdate >= @2 and a.vdate < date_add(@3, interval 1 day) @4 order by a.vdate, a.vno"));
            #endregion
        }

        /// <summary>
        /// Several texts hold two statements separated by a semicolon, which needs a connection
        /// that accepts more than one statement per command.
        /// </summary>
        static void PopulateSetReports()
        {
            #region Views, filters and favourites
            const string ViewColumns = "id, updated_at, enterprise_id, name, title, print_company_name, print_date_time, print_user_name, print_page_no, report_type, is_default, type";
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUserReportView, new Query(UpsertText("con_report_view", "id = @0", ViewColumns)));
            // A view goes with its columns.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteUserReportView, new Query(
                "delete from con_report_view_column where enterprise_id = @0 and report_type = @1 and view_id = @2; " +
                "delete from con_report_view where enterprise_id = @0 and report_type = @1 and id = @2"));
            // merge is back-quoted so it is read as a column name, not a keyword; view_id ties
            // each column to its view.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUserReportColumn, new Query(UpsertText("con_report_view_column", "id = @0",
                "id, updated_at, enterprise_id, report_type, view_name, name, band_caption, caption, sequence, width, total_type, group_index, wrap, sort_index, " +
                "view_id, type, visible, decimal_digit, column_type, `merge`, merge_on, specific_column, sort_descending")));

            // The view a report opens with, one per enterprise and report.
            m_ListSetSubQuery.Add(SetQuerySubType.SetAsDefaultView, new Query(
                "delete from con_report_view_default where enterprise_id = @1 and report_type = @2; " +
                "insert into con_report_view_default (id, updated_at, enterprise_id, report_type, view_id) values (@0, now(), @1, @2, @3)"));

            // Clears every filter of the report type at once, so following it with
            // SaveReportFilter for each row replaces the set.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteReportFilter, new Query(
                "delete from ab_report_filter where enterprise_id = @0 and report_type = @1"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveReportFilter, new Query(UpsertText("ab_report_filter", "id = @0",
                "id, updated_at, enterprise_id, report_type, name, caption, multi_select, sequence, master_list_type")));

            m_ListSetSubQuery.Add(SetQuerySubType.DeleteUserReportCalculativeColumns, new Query(
                "delete from con_report_calculative_column where enterprise_id = @0 and report_type = @1"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveUserReportCalculativeColumns, new Query(InsertText("con_report_calculative_column",
                "id, updated_at, enterprise_id, report_type, name, col_expression, seq, col_type")));

            // Unlike filters and calculated columns, custom reports are scoped by company as well.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteCustomReports, new Query(
                "delete from con_custom_report where enterprise_id = @0 and company_id = @1 and report_type = @2"));
            // A custom report's SQL is stored in pieces: the query, the where, group by, having
            // and order by clauses, and the primary table alias.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCustomReports, new Query(InsertText("con_custom_report",
                "id, updated_at, enterprise_id, company_id, report_type, report_name, report_module, report_query, where_clause, group_by_clause, " +
                "having_clause, order_by_clause, primary_table_alias, view_type")));

            // Removes one report from one user's favourites in one company.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteReportFromFavourite, new Query(
                "delete from con_favourite_report where enterprise_id = @0 and company_id = @1 and user_id = @2 and report_type = @3"));
            #endregion
        }
    }
}
