namespace ABServer
{
    /// <summary>
    /// Offline copies and backups: which tables are kept in step (every table of the company's
    /// database, or of the enterprise database, that has a sync_state column; rows with
    /// sync_state 0 are not yet taken by the offline copy), the rows not yet taken and their
    /// marking once taken, the opening documents apart, the table lists and rows a backup writes
    /// out, backup requests, the offline logins and the client versions.
    /// </summary>
    partial class DataAccess
    {
        // The tables of a schema (@schema: an SQL expression) that carry a sync_state column.
        static string SyncTablesOf(string schema)
        {
            return "select t.table_schema, t.table_name from information_schema.tables t where t.table_schema = " + schema + " and t.table_type = 'BASE TABLE' " +
                " and exists (select 1 from information_schema.columns c where c.table_schema = t.table_schema and c.table_name = t.table_name and c.column_name = 'sync_state')";
        }

        static string HasColumn(string column)
        {
            return " and exists (select 1 from information_schema.columns k where k.table_schema = t.table_schema and k.table_name = t.table_name and k.column_name = '" + column + "')";
        }

        static void PopulateGetSync()
        {
            #region Tables kept in step and their rows
            // The company database's tables (with company_id or enterprise_id) and the enterprise
            // tables the sync reads by enterprise, numbered (seq) so the caller can take them in
            // slices; table_type: ENT (enterprise), LIC (licences), SYS (logs), MST (masters and
            // setups), TRN (documents). @0: the caller's condition on them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTablesToBeSync, new Query(
                "select x.* from (select s.table_name, s.table_schema, " +
                "  case when s.table_schema = 'enterprise' then 'ENT' when s.table_name like 'lic\\_%' or s.table_name like 'ent\\_subscription%' then 'LIC' " +
                "   when s.table_name like 'log\\_%' or s.table_name like 'api\\_%' then 'SYS' when s.table_name like 'mst\\_%' or s.table_name like 'con\\_%' or s.table_name like 'ent\\_%' " +
                "   or s.table_name like 'map\\_%' then 'MST' else 'TRN' end as table_type, '' as primary_col, " +
                "  row_number() over (order by case when s.table_schema = 'enterprise' then 0 else 1 end, s.table_name) as seq " +
                "  from (" + SyncTablesOf("database()") + " union " + SyncTablesOf("'enterprise'") +
                "   and t.table_name in ('ent_enterprise', 'ent_company', 'ent_user', 'ent_user_password', 'ab_print_format')) s " +
                "  where s.table_schema = 'enterprise' or exists (select 1 from information_schema.columns c where c.table_schema = s.table_schema " +
                "   and c.table_name = s.table_name and c.column_name in ('company_id', 'enterprise_id'))) x where 1 = 1 @0 order by x.seq"));

            // Rows not yet taken: of a company table (@1: the caller's company and state
            // condition), of an enterprise table by enterprise (@1), of the enterprise itself.
            m_ListGetSubQuery.Add(GetQuerySubType.GetUnSynDataForCompanyFromTable, new Query("select * from @0 where 1 = 1 @1"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetUnSynDataForEnterpriseFromTable, new Query(
                "select * from @0 where enterprise_id = @1 and ifnull(sync_state, 0) = 0"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetUnSynDataForEnterpriseTable, new Query(
                "select * from @0 where id = @1 and ifnull(sync_state, 0) = 0"));
            // The opening rows (@2: their vtypes) of a company (@1) not yet taken.
            m_ListGetSubQuery.Add(GetQuerySubType.GetOpeningUnSynDataForCompanyFromTable, new Query(
                "select * from @0 where company_id = @1 and ifnull(sync_state, 0) = 0 @2"));

            // The tables with a sync_state column of the database named (@0) that keep a company's
            // rows (company_id), or an enterprise's (enterprise_id, of it and of the enterprise
            // database), to mark every row of the company (enterprise) for taking again.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSchemaCompanyExport, new Query(SyncTablesOf("@0") + HasColumn("company_id") + " order by t.table_name"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetSchemaEnterpriseExport, new Query(SyncTablesOf("@0") + HasColumn("enterprise_id") + " union " +
                SyncTablesOf("'enterprise'") + HasColumn("enterprise_id")));
            #endregion

            #region Backups
            // Of the tables named (@1: a bracketed quoted list), those the database @0 has.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTablesNames, new Query(
                "select t.table_name from information_schema.tables t where t.table_schema = '@0' and t.table_type = 'BASE TABLE' and t.table_name in @1 order by t.table_name"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetAllRecordsForTable, new Query("select * from @0 where 1 = 1 @1"));
            // Whether a record of the table (@0) has the id.
            m_ListGetSubQuery.Add(GetQuerySubType.IsIDExist, new Query("select id from @0 where id = @1 limit 1"));
            #endregion

            // The latest version published for a kind of client.
            m_ListGetSubQuery.Add(GetQuerySubType.GetVersionInDB, new Query(
                "select v.app_id, v.file_name, v.release_note, v.version_no from enterprise.ab_version v where v.client_type = @0 order by v.updated_at desc limit 1"));
        }

        static void PopulateSetSync()
        {
            // Rows taken by the offline copy (@1: their quoted ids).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateUnSyncIDToServer, new Query("update @0 set sync_state = 1 where id in (@1)"));
            // The opening bills of a company, taken; and its opening stock, taken.
            string opening_bills = (int)ABGeneral.AbMenuMaster.Opening_Bills_Outstanding + ", " + (int)ABGeneral.AbMenuMaster.YEOpening_Bills_Outstanding + ", " +
                (int)ABGeneral.AbMenuMaster.Opening_Bills_SecondCompany;
            string opening_stock = ((int)ABGeneral.AbMenuMaster.Stock_Opening).ToString();
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateOpeningFinUnSyncIDToServer, new Query(
                "update tr_opening_bills_outstanding set sync_state = 1 where company_id = @0; " +
                "update et_bill_outstanding set sync_state = 1 where company_id = @0 and vtype in (" + opening_bills + "); " +
                "update et_transaction_master set sync_state = 1 where company_id = @0 and vtype in (" + opening_bills + "); " +
                "update tr_invoice set sync_state = 1 where company_id = @0 and vtype in (" + opening_bills + ")"));
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateOpeningStockUnSyncIDToServer, new Query(
                "update et_stock set sync_state = 1 where company_id = @0 and vtype = " + opening_stock + "; " +
                "update et_stock_multi_detail set sync_state = 1 where company_id = @0 and vtype = " + opening_stock + "; " +
                "update et_batch set sync_state = 1 where company_id = @0 and vtype = " + opening_stock));

            // A backup asked for by a user of a company (its id made here), and its completion.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveLogBackupRequest, new Query(
                "insert into enterprise.log_backup_request (id, updated_at, user_id, company_id, enterprise_id, status) values (uuid(), now(), @0, @1, @2, @3)"));
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateLogBackupRequestStatus, new Query(
                "update enterprise.log_backup_request set status = @1, updated_at = now() where id = @0"));

            // A login of an offline installation, with its counts of invoices and documents.
            m_ListSetSubQuery.Add(SetQuerySubType.CreateOfflineLoginLog, new Query(
                "insert into enterprise.log_offline (id, updated_at, enterprise_id, company_name, email, phone, version, inv_count, tra_count) " +
                " values (uuid(), now(), @0, @1, @2, @3, @4, @5, @6)"));
        }
    }
}
