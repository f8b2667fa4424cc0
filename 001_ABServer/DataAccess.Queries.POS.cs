using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// POS: promotions (the master with its X and Y items, the locations and companies it skips
    /// and its free item mapping; those in force for a bill), the tenders a counter takes, and
    /// the POS customers who still owe.
    /// </summary>
    partial class DataAccess
    {
        const string PromotionColumns = "id, updated_at, enterprise_id, company_id, name, promo_type, from_date, to_date, from_time, to_time, discount_on, discount_rate, " +
            "x_qty, y_qty, all_item, upto1, discount1, upto2, discount2, upto3, discount3, inactive, upto4, discount4, x_item_level, y_item_level, sequence";

        static void PopulateGetPOS()
        {
            #region Promotions
            // The promotion with one row per item of its lists (set_seq 0: X, 1: Y).
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstPromotion, new Query(
                "select p.*, i.item_id, i.set_seq from mst_pos_promotion p left outer join mst_pos_promotion_item i on i.promotion_id = p.id " +
                " where p.enterprise_id = @0 and p.company_id = @1 and p.id = @2 order by i.set_seq"));
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstPromotionSkipLocation, new Query(
                "select s.branch_id, s.is_company from mst_pos_promotion_skip_location s where s.enterprise_id = @0 and s.company_id = @1 and s.promtion_id = @2"));
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayMstPromotionFreeItemMapping, new Query(
                "select m.x_item_id, (select i.name from mst_item i where i.id = m.x_item_id) as x_item_name, m.x_qty, " +
                " m.y_item_id, (select i.name from mst_item i where i.id = m.y_item_id) as y_item_name, m.y_qty " +
                " from mst_pos_promotion_free_item m where m.enterprise_id = @0 and m.company_id = @1 and m.promotion_id = @2"));
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Promotions, new Query(
                "select id, name, promo_type, from_date, to_date, from_time, to_time, discount_rate, sequence, inactive, updated_at from mst_pos_promotion " +
                " where enterprise_id = @0 and company_id = @1 @2 order by sequence, name"));

            // Promotions of the company or its parents (@2: quoted ids) in force on the date (@3),
            // not skipped for the company (@4: the caller's condition on the counter's location),
            // each with its item list (item_id, item_role) and its free item mapping (map_*), in
            // their sequence.
            const string InForce = " from mst_pos_promotion p where p.enterprise_id = @0 and p.company_id in (@2) and ifnull(p.inactive, 0) = 0 " +
                " and date(@3) between date(p.from_date) and date(p.to_date) " +
                " and not exists (select 1 from mst_pos_promotion_skip_location s where s.promtion_id = p.id and s.is_company = 1 and s.branch_id = @1) @4";
            m_ListGetSubQuery.Add(GetQuerySubType.GetPromotionFullDetail, new Query(
                "select x.* from (" +
                " select p.*, i.item_id, i.set_seq as item_role, null as map_x_item_id, null as map_x_qty, null as map_y_item_id, null as map_y_qty " +
                "  from mst_pos_promotion p left outer join mst_pos_promotion_item i on i.promotion_id = p.id where p.id in (select p.id " + InForce + ") " +
                " union all select p.*, null, null, m.x_item_id, m.x_qty, m.y_item_id, m.y_qty " +
                "  from mst_pos_promotion p inner join mst_pos_promotion_free_item m on m.promotion_id = p.id where p.id in (select p.id " + InForce + ")) x " +
                " order by x.sequence, x.name, x.id"));

            // The names of the promotions in force today for a counter (@3), for its ticker.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPromotionDetail, new Query(
                "select p.id, p.name, p.from_date, p.to_date from mst_pos_promotion p where p.enterprise_id = @0 and p.company_id in (@2) and ifnull(p.inactive, 0) = 0 " +
                " and curdate() between date(p.from_date) and date(p.to_date) " +
                " and not exists (select 1 from mst_pos_promotion_skip_location s where s.promtion_id = p.id and s.is_company = 1 and s.branch_id = @1) " +
                " and not exists (select 1 from mst_pos_counter c inner join mst_pos_promotion_skip_location s on s.branch_id = c.location_id and ifnull(s.is_company, 0) = 0 " +
                "  where c.id = @3 and s.promtion_id = p.id) order by p.sequence, p.name"));
            #endregion

            // The tenders (@2: the caller's condition) with their posting ledger.
            m_ListGetSubQuery.Add(GetQuerySubType.GetAllTenderInfo, new Query(
                "select mst_tender_type.id, mst_tender_type.name, mst_tender_type.code, mst_tender_type.type, mst_tender_type.posting_gl_id, " +
                " (select g.name from mst_ledger g where g.id = mst_tender_type.posting_gl_id) as posting_gl_name, mst_tender_type.pine_lab_verification, mst_tender_type.inactive " +
                " from mst_tender_type where mst_tender_type.enterprise_id = @0 and mst_tender_type.company_id = @1 @2 order by mst_tender_type.name"));

            // POS customers who still owe (their openings at the counters and their postings,
            // leaving out the payment being edited, @2, and cancelled documents), with what they owe.
            m_ListGetSubQuery.Add(GetQuerySubType.ShortList_POSCustomerPendingForPayment, new Query(
                "select c.id as ID, c.name, c.code, c.phone, c.email, x.balance from (select t.pos_party_id, " +
                " sum(case when t.debit_credit = " + (int)AbDebitCredit.Debit + " then t.amount else -t.amount end) as balance from (" +
                " select t.pos_party_id, t.debit_credit, t.amount from et_transaction_master t " +
                " where t.enterprise_id = @0 and t.company_id = @1 and t.pos_party_id is not null and (@2 is null or t.vid <> @2) " +
                " and t.vid not in (select c.vid from et_transaction_master c where c.company_id = @1 and ifnull(c.cancel_flag, 0) = 1) " +
                " union all select o.pos_party_id, o.debit_credit, o.amount from et_pos_customer_opening o where o.enterprise_id = @0 and o.company_id = @1 and o.pos_party_id is not null) t " +
                " group by t.pos_party_id) x inner join mst_pos_customer c on c.id = x.pos_party_id where round(x.balance, 2) > 0 order by c.name"));
        }

        static void PopulateSetPOS()
        {
            m_ListSetSubQuery.Add(SetQuerySubType.SavePromotionMaster, new Query(UpsertText("mst_pos_promotion", "id = @0", PromotionColumns, "enterprise_id", "company_id")));
            // A save replaces the lists of the promotion.
            m_ListSetSubQuery.Add(SetQuerySubType.DeletePromotionMasterItem, new Query(
                "delete from mst_pos_promotion_item where enterprise_id = @0 and company_id = @1 and promotion_id = @2; " +
                "delete from mst_pos_promotion_skip_location where enterprise_id = @0 and company_id = @1 and promtion_id = @2; " +
                "delete from mst_pos_promotion_free_item where enterprise_id = @0 and company_id = @1 and promotion_id = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.SavePromotionMasterItem, new Query(InsertText("mst_pos_promotion_item",
                "id, updated_at, enterprise_id, company_id, promotion_id, item_id, set_seq")));
            m_ListSetSubQuery.Add(SetQuerySubType.SavePromotionMasterSkipLocation, new Query(InsertText("mst_pos_promotion_skip_location",
                "id, updated_at, enterprise_id, company_id, promtion_id, branch_id, is_company")));
            m_ListSetSubQuery.Add(SetQuerySubType.SavePromotionMasterFreeItemMapping, new Query(InsertText("mst_pos_promotion_free_item",
                "id, updated_at, enterprise_id, company_id, promotion_id, x_item_id, x_qty, y_item_id, y_qty")));
        }
    }
}
