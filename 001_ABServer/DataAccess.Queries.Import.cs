namespace ABServer
{
    /// <summary>
    /// Imports: the Excel formats (the sheet's column for each field), the masters brought from
    /// the earlier desktop program with the ids they had there, mapping code masters, and the
    /// documents brought from or sent to Tally.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetImport()
        {
            // The formats the enterprise may use (its own and the common ones).
            m_ListGetSubQuery.Add(GetQuerySubType.fltExcelFormat, new Query(
                "select f.master_id as ID, max(f.name) as name, max(f.vtype) as vtype, max(case when f.enterprise_id is null then 0 else 1 end) as enterprise_specific " +
                " from mst_excel_format f where f.enterprise_id = @0 or f.enterprise_id is null group by f.master_id order by name"));

            // Masters brought from the earlier program: the id each had there (lanreria_mdb_id)
            // and the new one, by the kind of import that brought them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetOldVsNewID, new Query(
                "select l.id, l.lanreria_mdb_id, " + (int)ABGeneral.AbMenuMaster.LEDGER_MASTER_IMPORT_LANRERIA + " as master_type from mst_ledger l " +
                " where l.enterprise_id = @0 and l.company_id = @1 and ifnull(l.lanreria_mdb_id, '') <> '' " +
                " union all select p.id, p.lanreria_mdb_id, " + (int)ABGeneral.AbMenuMaster.PARTY_MASTER_IMPORT_LANRERIA + " from mst_party p " +
                " where p.enterprise_id = @0 and p.company_id = @1 and ifnull(p.lanreria_mdb_id, '') <> '' " +
                " union all select i.id, i.lanreria_mdb_id, " + (int)ABGeneral.AbMenuMaster.ITEM_MASTER_IMPORT_LANRERIA + " from mst_item i " +
                " where i.enterprise_id = @0 and i.company_id = @1 and ifnull(i.lanreria_mdb_id, '') <> ''"));

            // The items as the earlier desktop program's item save reads them back.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemInfoFromLANRERIA, new Query(
                "select i.id, i.group_id, i.item_category_id, i.stock_unit_id, i.pack_unit_id, i.gpack_unit_id, i.gst_classification_id, i.vat_tax_id, " +
                " i.stock_vs_pack, i.pack_vs_gpack from mst_item i where i.id = @0"));
            // The partner's BranchID of each company of the enterprise (@0) is the company's own code.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCompanyIDForLANRERIABranchID, new Query(
                "select c.id as company_id, c.code as lanreria_branch_id from ent_company c where c.enterprise_id = @0"));
            // The stock unit of every item of the enterprise, for its opening stock.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemInfoAtOpeningFromLANRERIA, new Query(
                "select i.id as item_id, i.stock_unit_id as unit_id from mst_item i where i.enterprise_id = @0"));

            // Documents brought from Tally (@2: their vtypes) with the Tally ids they had.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTallyImportLog, new Query(
                "select g.id, g.vid, g.vtype, g.tally_id, g.updated_at, " +
                " (select t.vno from et_transaction_master t where t.vid = g.vid limit 1) as vno, (select t.vdate from et_transaction_master t where t.vid = g.vid limit 1) as vdate " +
                " from log_tally_import g where g.enterprise_id = @0 and g.company_id = @1 and g.vtype in (@2) order by g.updated_at"));

            // The day book of a period as Tally takes it: each posting with its ledger (and the
            // Tally id of the ledger, when it came from Tally), its voucher and its party.
            m_ListGetSubQuery.Add(GetQuerySubType.GetDayBookForTally, new Query(
                "select t.vid, t.vtype, t.vno, t.vdate, t.branch_id, t.gl_id, g.name as ledger_name, g.code as ledger_code, " +
                " (select x.tally_id from log_tally_import x where x.company_id = t.company_id and x.vid = t.gl_id limit 1) as ledger_tally_id, " +
                " t.party_id, p.name as party_name, t.debit_credit, t.amount, t.currency_code, t.conv_rate, t.cur_amount, t.remark, t.cheque_no, t.ref_doc_no, t.ref_doc_date " +
                " from et_transaction_master t left outer join mst_ledger g on g.id = t.gl_id left outer join mst_party p on p.id = t.party_id " +
                " where t.enterprise_id = @0 and t.company_id = @1 and date(t.vdate) between date(@2) and date(@3)" + NotCancelled("t") +
                " order by t.vdate, t.vno, t.vid, t.debit_credit"));
        }

        static void PopulateSetImport()
        {
            // A format saved replaces its rows (@0: the menu, @1: the format).
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_ExcelColumnMapping, new Query("delete from mst_excel_format where vtype = @0 and master_id = @1"));
            m_ListSetSubQuery.Add(SetQuerySubType.Save_ExcelColumnMapping, new Query(InsertText("mst_excel_format",
                "id, updated_at, enterprise_id, master_id, name, vtype, ab_col_name, excel_col_name, default_value")));

            // SaveMappingCodeMaster (a mapping code master named by an import) is SaveMappingCode
            // under another name: DataAccess.Queries.DefaultMasters.cs holds it.

            // A document brought from (or passed on through) Tally, with its id there.
            m_ListSetSubQuery.Add(SetQuerySubType.LogImportTally, new Query(InsertText("log_tally_import",
                "id, updated_at, enterprise_id, company_id, vid, vtype, tally_id")));
        }
    }
}
