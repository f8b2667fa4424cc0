using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The chart of accounts: ledger groups and ledgers (mst_ledger_group, mst_ledger) as a new
    /// company gets them, the ledger master's display, lists and delete checks, and the company
    /// defaults that point at ledgers.
    /// </summary>
    partial class DataAccess
    {
        const string LedgerColumns = "id, updated_at, enterprise_id, company_id, name, code, code_prefix, code_no, master_type, under_ledger_group_id, is_subledger, " +
            "under_ledger_id, inactive, tds_applicable, check_budget, project_attribute_tracking, attribute1_applicable, attribute2_applicable, predefined, cash_bank_type, " +
            "main_parent_code, classification, bank_acct_no, rtgs_no, loan_address, loan_pan, lanreria_mdb_id, acc_dep_gl_id, is_loan_account, tds_section_id, " +
            "approval_status, loan_calculation, loan_compounding_on";

        static void PopulateGetLedger()
        {
            #region Ledger master
            // The ledger of the company (or of the parent whose chart it uses), with its group.
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstLedger, new Query(
                "select L.*, G.name as under_ledger_group_name, G.nature_type, P.name as under_ledger_name " +
                " from mst_ledger L " +
                " left outer join mst_ledger_group G on G.id = L.under_ledger_group_id " +
                " left outer join mst_ledger P on P.id = L.under_ledger_id " +
                " where L.enterprise_id = @0 and L.company_id in (@company_ids) and L.id = @2"));

            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstLedgerGroup, new Query(
                "select G.*, P.name as parent_name, " +
                " (select count(*) from mst_ledger_group c where c.parent_id = G.id) + (select count(*) from mst_ledger l where l.under_ledger_group_id = G.id) as child_count " +
                " from mst_ledger_group G left outer join mst_ledger_group P on P.id = G.parent_id " +
                " where G.enterprise_id = @0 and G.company_id in (@company_ids) and G.id = @2"));

            // The ledgers of the company for its edit list; @2 narrows it to one ledger.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Ledger, new Query(
                "select L.id, L.code, L.name, L.under_ledger_group_id, G.name as under_ledger_group_name, G.nature_type, L.is_subledger, L.under_ledger_id, " +
                " P.name as under_ledger_name, L.cash_bank_type, L.classification, L.bank_acct_no, L.inactive, L.predefined, L.approval_status, L.updated_at " +
                " from mst_ledger L " +
                " left outer join mst_ledger_group G on G.id = L.under_ledger_group_id " +
                " left outer join mst_ledger P on P.id = L.under_ledger_id " +
                " where L.enterprise_id = @0 and L.company_id in (@company_ids) @2 " +
                " order by L.name"));

            // Short lists: @1 is the caller's condition on L (the ledger), G (its group) and ext
            // (its loan details).
            string ledger_short_list = "select L.id as ID, L.name, L.code, L.under_ledger_group_id, G.name as group_name, G.nature_type, L.cash_bank_type, L.inactive " +
                " from mst_ledger L " +
                " left outer join mst_ledger_group G on G.id = L.under_ledger_group_id " +
                " left outer join mst_ledger ext on ext.id = L.id " +
                " where L.enterprise_id = @0 {0} @1 " +
                " order by L.name";
            m_ListGetSubQuery.Add(GetQuerySubType.fltLedgerWithoutSubLedger, new Query(string.Format(ledger_short_list, "and ifnull(L.is_subledger, 0) = 0")));
            m_ListGetSubQuery.Add(GetQuerySubType.fltLedger, new Query(string.Format(ledger_short_list, "")));
            m_ListGetSubQuery.Add(GetQuerySubType.fltLedgerBankOnlinePayment, new Query(string.Format(ledger_short_list, "")));
            m_ListGetSubQuery.Add(GetQuerySubType.fltSubLedger, new Query(
                "select SL.id as ID, SL.name, SL.code, SL.under_ledger_id, P.name as under_ledger_name, SL.inactive " +
                " from mst_ledger SL left outer join mst_ledger P on P.id = SL.under_ledger_id " +
                " where SL.enterprise_id = @0 and SL.is_subledger = 1 @1 " +
                " order by SL.name"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltLedgerGroup, new Query(
                "select G.id as ID, G.name, G.code, G.parent_id, G.nature_type, G.main_parent_code, G.inactive " +
                " from mst_ledger_group G " +
                " where G.enterprise_id = @0 @1 " +
                " order by G.code"));
            #endregion

            #region What keeps a master from being deleted
            // A master the company uses as its default of its kind (@2: the menu).
            m_ListGetSubQuery.Add(GetQuerySubType.IsMasterInDefault, new Query(
                "select d.master_id from mst_default_master d where d.enterprise_id = @0 and d.company_id = @1 and d.master_type = @2 and d.master_id = @3"));

            m_ListGetSubQuery.Add(GetQuerySubType.IsDefaultLedger, new Query(
                "select L.predefined, L.is_parent, " +
                " ifnull((select d.type from con_setup_def_ledger d where d.company_id = L.company_id and d.gl_id = L.id limit 1), 0) as default_ledger_type " +
                " from mst_ledger L where L.enterprise_id = @0 and L.company_id = @1 and L.id = @2"));

            // A ledger posted to, or taken as the contra, sub or parent ledger of a posting.
            m_ListGetSubQuery.Add(GetQuerySubType.IsLedgerExistInTransaction, new Query(
                "select t.id, t.vtype, t.vno, t.vdate from et_transaction_master t " +
                " where t.enterprise_id = @0 and t.company_id = @1 and (t.gl_id = @2 or t.sl_id = @2 or t.contra_glid = @2 or t.contra_sl_id = @2) limit 1"));
            #endregion
        }

        static void PopulateSetLedger()
        {
            #region Chart of accounts of a new company
            m_ListSetSubQuery.Add(SetQuerySubType.SaveMstLedgerGroup, new Query(InsertText("mst_ledger_group",
                "id, updated_at, enterprise_id, company_id, name, code, code_prefix, code_no, parent_id, nature_type, predefined, inactive, master_type, main_parent_code, lanreria_mdb_id")));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveMstLedger, new Query(InsertText("mst_ledger", LedgerColumns)));

            // The company defaults that take a ledger of the chart: the cash tender, the cash party,
            // the tax ledgers of the tax codes (@3 names the column) and the salary and wages
            // ledgers of the salary heads (@3 again).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateDefaultCashTenderGL, new Query(
                "update mst_tender_type set posting_gl_id = @0 where enterprise_id = @1 and company_id = @2 and type = " + (int)ABTenderType.ALL));
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateDefaultPartyGL, new Query(
                "update mst_party set under_ledger_id = @0 where enterprise_id = @1 and company_id = @2 " +
                " and id in (select d.master_id from mst_default_master d where d.company_id = @2 and d.master_type = " + (int)AbMenuMaster.PARTY_MASTER + ")"));
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateDefaultTaxGL, new Query(
                "update mst_tax_code set @3 = @0 where enterprise_id = @1 and company_id = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.UpdateDefaultSalaryGL, new Query(
                "update con_setup_hr_salary set @3 = @0 where enterprise_id = @1 and company_id = @2"));
            #endregion

            #region Delete of a ledger
            // Only a ledger of the user's own (predefined ledgers of the chart stay).
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_Ledger, new Query(
                "delete from mst_ledger where enterprise_id = @0 and company_id = @1 and id = @2 and predefined = 0"));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteLedgerGroup, new Query(
                "delete from mst_ledger_group where enterprise_id = @0 and company_id = @1 and id = @2 and predefined = 0"));
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_LedgerAttribute, new Query(
                "delete from mst_ledger_attributes where enterprise_id = @0 and company_id = @1 and id = @2 and master_type = @3"));
            // The record's row in the Tally import log (@3: its menu).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteLogTallyImport, new Query(
                "delete from log_tally_import where enterprise_id = @0 and company_id = @1 and vid = @2 and vtype = @3"));
            #endregion
        }
    }
}
