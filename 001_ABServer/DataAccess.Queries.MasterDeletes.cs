using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Masters the chart of accounts, currency, country, location, prefix and small master
    /// screens read and write: ledger groups as a whole, a ledger or group as a document line
    /// takes it, sub items and job work lines, WhatsApp campaigns, custom report slots; and the
    /// deletes of single-line masters under their own names.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetMasterDeletes()
        {
            #region Ledger groups and ledgers
            const string GroupColumns = "select G.id, G.name, G.code, G.code_prefix, G.code_no, G.parent_id, (select p.name from mst_ledger_group p where p.id = G.parent_id) as parent_name, " +
                " G.nature_type, G.main_parent_code, G.predefined, G.inactive from mst_ledger_group G where G.enterprise_id = @0 and G.company_id = @1 ";
            // The groups of the chart a new company gets (predefined) and every group.
            m_ListGetSubQuery.Add(GetQuerySubType.GetReservedLedgerGroup, new Query(GroupColumns + " and G.predefined = 1 order by G.code"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetAllLedgerGroup, new Query(GroupColumns + " order by G.code"));
            m_ListGetSubQuery.Add(GetQuerySubType.GetLedgerGroupInfo, new Query(
                "select G.* from mst_ledger_group G where G.enterprise_id = @0 and G.company_id in (@company_ids) and G.id = @2"));
            // A ledger (@2, quoted) with its group's nature and its balance up to @3 without @4,
            // the document being entered.
            m_ListGetSubQuery.Add(GetQuerySubType.GetLedgerInfoWithBalance, new Query(
                "select L.*, G.nature_type, ifnull((select sum(case when t.debit_credit = " + (int)AbDebitCredit.Debit + " then t.amount else -t.amount end) " +
                " from et_transaction_master t where t.company_id = @1 and (t.gl_id = L.id or t.sl_id = L.id) and date(t.vdate) <= date(@3) " +
                " and ifnull(t.vid, '') <> ifnull(@4, '')" + NotCancelled("t") + "), 0) as balance " +
                " from mst_ledger L left outer join mst_ledger_group G on G.id = L.under_ledger_group_id " +
                " where L.enterprise_id = @0 and L.company_id in (@company_ids) and L.id = @2"));
            // One row per ledger a sub ledger (@1, @2) sits under.
            m_ListGetSubQuery.Add(GetQuerySubType.IsSubLedgerOfSameLedger, new Query(
                "select distinct ifnull(under_ledger_id, '') as under_ledger_id from mst_ledger where enterprise_id = @0 and id in (@1, @2)"));
            #endregion

            #region Item lines
            // A sub item (@3) of an item (@2) with the item's units, tax and rates; the sub item's
            // own rates where it has them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetSubItemInfo, new Query(
                "select S.id as sub_item_id, S.name as sub_item_name, i.id as item_id, i.name as item_name, " +
                " ifnull(nullif(S.sales_rate, 0), i.sales_rate) as sales_rate, ifnull(nullif(S.purchase_rate, 0), i.purchase_rate) as purchase_rate, " +
                " ifnull(nullif(S.mrp, 0), i.mrp) as mrp, i.wholesale_rate, i.dealer_rate, i.rate_per, i.stock_unit_id, i.stock_vs_pack, i.salesman_id, " +
                " case when @6 in (" + (int)AbMenuMaster.PurchaseInvoice + ", " + (int)AbMenuMaster.PurchaseOrder + ", " + (int)AbMenuMaster.PurchaseReturn + ") " +
                "  then i.purchase_misc_1 else i.sales_misc_1 end as misc1, " +
                " case when @6 in (" + (int)AbMenuMaster.PurchaseInvoice + ", " + (int)AbMenuMaster.PurchaseOrder + ", " + (int)AbMenuMaster.PurchaseReturn + ") " +
                "  then i.purchase_misc_2 else i.sales_misc_2 end as misc2, " +
                " case when @6 in (" + (int)AbMenuMaster.PurchaseInvoice + ", " + (int)AbMenuMaster.PurchaseOrder + ", " + (int)AbMenuMaster.PurchaseReturn + ") " +
                "  then i.purchase_misc_3 else i.sales_misc_3 end as misc3 " +
                " from mst_sub_item S inner join mst_item i on i.id = S.item_id " +
                " where S.enterprise_id = @0 and S.company_id in (@company_ids) and S.item_id = @2 and S.id = @3"));
            // An item (@2) at location @3 and warehouse @5 on @7 without the document @6: the
            // company's own stock and what the job worker (@4) holds of it, from any warehouse.
            m_ListGetSubQuery.Add(GetQuerySubType.GetItemInfoJobber, new Query(
                "select i.id as item_id, i.name as item_name, i.code as item_code, i.stock_unit_id, i.stock_vs_pack, " +
                " ifnull(sum(case when ifnull(s.with_jobber, 0) = 0 then " + SignedQty + " else 0 end), 0) as bal_qty, " +
                " ifnull(sum(case when s.with_jobber = 1 and s.party_id = @4 then " + SignedQty + " else 0 end), 0) as jobber_qty " +
                " from mst_item i left outer join et_stock s on s.company_id = @1 and s.item_id = i.id and (" + NoGuid("@3") + " or s.branch_id = @3) " +
                "  and (" + NoGuid("@5") + " or s.warehouse_id = @5 or s.with_jobber = 1) and date(s.vdate) <= date(@7) and ifnull(s.vid, '') <> ifnull(@6, '')" + NotCancelled("s", "et_stock") +
                " where i.enterprise_id = @0 and i.id = @2 group by i.id, i.name, i.code, i.stock_unit_id, i.stock_vs_pack"));
            #endregion

            #region WhatsApp campaigns, prefixes, custom reports
            m_ListGetSubQuery.Add(GetQuerySubType.fltWabaCampaign, new Query(
                "select id as ID, name, code, campaign_id, inactive from mst_waba_campaign where enterprise_id = @0 and company_id = @1 @2 order by name"));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_WABACampaign, new Query(
                "select id, code, name, campaign_id, inactive, updated_at from mst_waba_campaign where enterprise_id = @0 and company_id = @1 @2 order by name"));
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayWabaCampaign, new Query(
                "select * from mst_waba_campaign where enterprise_id = @0 and company_id = @1 and id = @2"));
            // The prefixes of a document type (@3).
            m_ListGetSubQuery.Add(GetQuerySubType.fltPrefix, new Query(
                "select id as ID, name, master_type, inactive from mst_prefix where enterprise_id = @0 and company_id = @1 and master_type = @3 @2 order by name"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltCustomReport, new Query(
                "select report_type, report_name from con_custom_report where enterprise_id = @0 and company_id = @1"));
            #endregion
        }

        static void PopulateSetMasterDeletes()
        {
            // The groups the user made (the predefined ones stay).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteAll_LedgerGroup, new Query(
                "delete from mst_ledger_group where enterprise_id = @0 and company_id = @1 and predefined = 0"));

            // A currency or country the company deals in, replaced by its code; the mappings of
            // a kind (@2) of one record (@3).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteApplicableCurrencies, new Query("delete from mst_currency where company_id = @1 and code = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveApplicableCurrencies, new Query(InsertText("mst_currency",
                "id, updated_at, enterprise_id, company_id, code, currency_symbol, name, decimal_digit")));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteApplicableCountry, new Query("delete from mst_applicable_country where company_id = @1 and country_code = @2"));
            // Countries are referred to by their code, so a merge only drops the merged one.
            m_ListSetSubQuery.Add(SetQuerySubType.MergeMaster_Country, new Query(MergeText("mst_applicable_country")));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteMapCommon, new Query("delete from map_common where company_id = @1 and mapping_type = @2 and id1 = @3"));
            // A prefix (@3) of a document type (@2).
            m_ListSetSubQuery.Add(SetQuerySubType.Delete_Prefix, new Query(
                "delete from mst_prefix where enterprise_id = @0 and company_id = @1 and master_type = @2 and name = @3"));

            // The delete of a master goes by the statement named after its menu: for the
            // single-line masters that is the statement they share.
            foreach (SetQuerySubType named in new[] { SetQuerySubType.Delete_Territory, SetQuerySubType.Delete_ItemCategory, SetQuerySubType.Delete_PriceCategory,
                SetQuerySubType.Delete_DocumentCategory, SetQuerySubType.Delete_CommonMaster, SetQuerySubType.Delete_PartyCategory, SetQuerySubType.Delete_ProductionFloor,
                SetQuerySubType.Delete_Location, SetQuerySubType.Delete_Warehouse, SetQuerySubType.Delete_DispatchFrom, SetQuerySubType.Delete_GSTClassification,
                SetQuerySubType.DeleteItemGroup, SetQuerySubType.DeleteSubItem, SetQuerySubType.Delete_Transporter, SetQuerySubType.DeleteState, SetQuerySubType.DeletePortMaster,
                SetQuerySubType.DeleteMappingCode, SetQuerySubType.DeleteItemSpecificationType, SetQuerySubType.DeleteItemSpecificationGroup,
                SetQuerySubType.DeleteItemSpecificationValues, SetQuerySubType.DeleteBankRef })
            {
                m_ListSetSubQuery.Add(named, m_ListSetSubQuery[SetQuerySubType.DeleteSingleLineMaster]);
            }
        }
    }
}
