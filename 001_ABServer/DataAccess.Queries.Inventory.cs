using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Inventory, production, projects and POS: coupons (the master, its use at billing), job-work
    /// rates and job card service items, the completion of project activities, the POS customer lookup at the counter, the
    /// POS invoices still to be dispatched (one row per invoice) and pick/pack lists.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetInventory()
        {
            #region Coupons
            // Another coupon of the company (@3: the one being saved) under the code @2.
            m_ListGetSubQuery.Add(GetQuerySubType.IsCouponExist, new Query(
                "select id from mst_coupon where enterprise_id = @0 and company_id = @1 and code = @2 and (@3 is null or id <> @3)"));
            m_ListGetSubQuery.Add(GetQuerySubType.DisplayCoupon, new Query(
                "select c.*, (select t.name from mst_itemset_template t where t.id = c.item_set_template_id) as item_set_template_name " +
                " from mst_coupon c where c.enterprise_id = @0 and c.company_id = @1 and c.id = @2"));
            // The coupon of the code @2 with the bills that used it already (other than the bill @3, and not cancelled).
            m_ListGetSubQuery.Add(GetQuerySubType.GetCouponInfo, new Query(
                "select c.*, (select count(*) from tr_invoice i where i.company_id = c.company_id and i.coupon = c.code and (@3 is null or i.id <> @3) " +
                " and ifnull(i.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled + ") as coupon_used_count " +
                " from mst_coupon c where c.enterprise_id = @0 and c.company_id = @1 and c.code = @2 and ifnull(c.inactive, 0) = 0"));
            // The coupons of the company (@2: one coupon's id, or nothing) for the edit list.
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_Coupon, new Query(
                "select c.id, c.code, c.valid_upto, c.cusage, c.calculate_on, c.cvalue, c.max_amount, c.item_set_template_id, " +
                " (select t.name from mst_itemset_template t where t.id = c.item_set_template_id) as item_set_template_name, c.inactive, c.updated_at " +
                " from mst_coupon c where c.enterprise_id = @0 and c.company_id = @1 @2 order by c.code"));
            #endregion

            // The job-work rates of a job-work document type (@2), with the process's and the
            // finished item's names.
            m_ListGetSubQuery.Add(GetQuerySubType.GetJobworkRate, new Query(
                "select r.id, r.process_id, (select i.name from mst_item i where i.id = r.process_id) as process_name, r.finish_item_id, " +
                " (select i.name from mst_item i where i.id = r.finish_item_id) as finish_item_name, r.rate, r.vtype " +
                " from mst_jobwork_rate r where r.enterprise_id = @0 and r.company_id = @1 and r.vtype = @2 order by process_name, finish_item_name"));
            // Item weighments (@2: their ids, quoted), as the desktop's weighments are synced up
            // (UpdateServerFromClient), with their item's name and code.
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_ItemWeighment, new Query(
                "select w.*, i.name as item_name, i.code as item_code from tr_item_weighment w left outer join mst_item i on i.id = w.item_id " +
                " where w.enterprise_id = @0 and w.company_id = @1 and w.id in (@2)"));
            m_ListGetSubQuery.Add(GetQuerySubType.PrintDocument_JobworkRate, new Query(
                "select r.id, r.process_id, (select i.name from mst_item i where i.id = r.process_id) as process_name, r.finish_item_id, " +
                " (select i.name from mst_item i where i.id = r.finish_item_id) as finish_item_name, r.rate, r.vtype " +
                " from mst_jobwork_rate r where r.enterprise_id = @0 and r.company_id = @1 order by process_name, finish_item_name"));

            // The POS customer found by the caller's condition (@2 on party.: id, e-mail, name,
            // card or phone) among the company and its parents (@4), with its loyalty card, the
            // points left and what it owes (its openings at the counters and its postings), leaving
            // out the bill @3 and cancelled documents.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPOSCustomerLookupInfo, new Query(
                "select party.*, ifnull((select c.name from mst_city c where c.id = party.city_id), party.city_name) as city_name1, " +
                " (select s.name from mst_state s where s.id = party.state_id) as state_name, lc.name as loyalty_card_type_name, " +
                " ifnull(lc.redeem_amount_per_point, 0) as redeem_amount_per_point, ifnull(lc.minimum_redeem_points, 0) as minimum_redeem_points, " +
                " ifnull((select sum(case when l.earn_redeem = 0 then l.points else -l.points end) from et_loyalty_point l where l.party_id = party.id and ifnull(l.vid, '') <> @3), 0) as balance_points, " +
                " ifnull((select sum(case when t.debit_credit = " + (int)AbDebitCredit.Debit + " then t.amount else -t.amount end) from et_transaction_master t " +
                "  where t.pos_party_id = party.id and t.vid <> @3 and t.vid not in (select c.vid from et_transaction_master c where c.pos_party_id = party.id and ifnull(c.cancel_flag, 0) = 1)), 0) " +
                " + ifnull((select sum(case when o.debit_credit = " + (int)AbDebitCredit.Debit + " then o.amount else -o.amount end) from et_pos_customer_opening o where o.pos_party_id = party.id), 0) as outstanding " +
                " from mst_pos_customer party left outer join mst_loyalty_card lc on lc.id = party.loyalty_card_type_id " +
                " where party.enterprise_id = @0 and party.company_id in (@4) @2 order by party.name limit 1"));

            // The POS invoices of a period (@2..@3, counter condition @4) with their quantities
            // billed and dispatched: those with something left to dispatch, or all of them when
            // the pending option (@5) is not 0; @7 searches the number, customer name or phone.
            m_ListGetSubQuery.Add(GetQuerySubType.GetPOSInvPendingForDispatchSummary, new Query(
                "select x.*, x.qty - x.dispatched_qty as pending_qty from (select inv.id as vid, inv.vno, inv.vdate, inv.counter_id, inv.pos_party_id, pc.name as pos_party_name, " +
                " pc.phone as pos_party_phone, inv.shipping_address, inv.bill_amount, sum(det.qty) as qty, " +
                " sum(ifnull((select sum(d.qty) from tr_invoice_dispatch d where d.company_id = det.company_id and d.detail_id = det.id), 0)) as dispatched_qty " +
                " from tr_invoice inv inner join tr_invoice_detail det on det.vid = inv.id left outer join mst_pos_customer pc on pc.id = inv.pos_party_id " +
                " where inv.enterprise_id = @0 and inv.company_id = @1 and inv.pos_counter_id is not null and inv.vdate between @2 and @3 @4 and ifnull(inv.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and (ifnull(@7, '') = '' or inv.vno like concat('%', @7, '%') or pc.name like concat('%', @7, '%') or pc.phone like concat('%', @7, '%')) " +
                " group by inv.id, inv.vno, inv.vdate, inv.counter_id, inv.pos_party_id, pc.name, pc.phone, inv.shipping_address, inv.bill_amount) x " +
                " where (@5 <> 0 or x.qty - x.dispatched_qty > 0) order by x.vdate, x.vno"));

            #region Pick/pack lists
            // A list with its lines (one row each) and the pack figures of their items.
            m_ListGetSubQuery.Add(GetQuerySubType.Display_PickPack, new Query(
                "select p.master_id, p.name, p.phone_no, p.email, p.party_id, p.lot_qty, p.inactive, d.item_id, i.name as item_name, d.sub_item_id as subitem_id, " +
                " s.name as subitem_name, d.pack_qty, d.qty, i.Separate_pack_unit, i.sub_item_applicable, i.stock_vs_pack " +
                " from mst_pick_pack p left outer join mst_pick_pack_detail d on d.vid = p.id left outer join mst_item i on i.id = d.item_id " +
                " left outer join mst_sub_item s on s.id = d.sub_item_id where p.enterprise_id = @0 and p.company_id = @1 and p.id = @2 order by d.sr_no"));
            const string PickPackParty = "ifnull((select c.name from mst_pos_customer c where c.id = p.party_id), (select c.name from mst_party c where c.id = p.party_id))";
            m_ListGetSubQuery.Add(GetQuerySubType.EditList_PickPack, new Query(
                "select p.id, p.master_id, p.name, p.phone_no, p.email, p.party_id, " + PickPackParty + " as party_name, p.lot_qty, p.inactive, p.updated_at " +
                " from mst_pick_pack p where p.enterprise_id = @0 and p.company_id = @1 @2 order by p.name"));
            m_ListGetSubQuery.Add(GetQuerySubType.fltPickPack, new Query(
                "select p.id as ID, p.name, p.phone_no, p.email, " + PickPackParty + " as party_name, p.lot_qty, p.inactive " +
                " from mst_pick_pack p where p.enterprise_id = @0 and p.company_id = @1 @2 order by p.name"));
            #endregion
        }

        static void PopulateSetInventory()
        {
            m_ListSetSubQuery.Add(SetQuerySubType.SaveCouponMaster, new Query(UpsertText("mst_coupon", "id = @0",
                "id, updated_at, enterprise_id, company_id, code, valid_upto, cusage, calculate_on, cvalue, max_amount, selected_item, item_set_template_id", "enterprise_id", "company_id")));

            // A save of the job-work rates replaces those of the document type (@2).
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteJobworkRate, new Query(
                "delete from mst_jobwork_rate where enterprise_id = @0 and company_id = @1 and vtype = @2"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveJobworkRateDetail, new Query(InsertText("mst_jobwork_rate",
                "id, updated_at, enterprise_id, company_id, process_id, finish_item_id, rate, vtype")));

            m_ListSetSubQuery.Add(SetQuerySubType.DeleteJobcardServiceItem, new Query(
                "delete from mst_jobcard_service_item where enterprise_id = @0 and company_id = @1 and id = @2"));

            m_ListSetSubQuery.Add(SetQuerySubType.UpdateProjectActivityCompletion, new Query(InsertText("tr_project_activity_complete",
                "id, updated_at, enterprise_id, company_id, project_id, site_id, stage_id, activity_id, vdate, qty, remark")));
        }
    }
}
