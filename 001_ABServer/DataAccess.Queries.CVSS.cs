using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// The customers' and vendors' portal (CVSS): a party given portal access logs in by its billing mail and
    /// password (or its phone, B2C) under the company's code, then reads its own ledger, open bills, documents and
    /// pending orders. @0 is the company and @1 the party logged in; the report queries take the period as @2, @3.
    /// </summary>
    partial class DataAccess
    {
        /// <summary>The party of a portal login: a customer logs in as a retailer, a vendor as a supplier.</summary>
        static readonly string CVSSLoginColumns = "select P.id, P.name, (case when P.master_type = " + (int)AbMenuMaster.Customer + " then " + (int)AbMenuMaster.CVSS_Retailer +
            " else " + (int)AbMenuMaster.CVSS + " end) as master_type, C.company_name " +
            " from mst_party P inner join enterprise.ent_company C on C.id = P.company_id " +
            " where P.enterprise_id = @0 and P.company_id = @1 and ifnull(P.allow_mobile_access, 0) = 1 and ifnull(P.inactive, 0) = 0 ";

        static void PopulateGetCVSS()
        {
            m_ListGetSubQuery.Add(GetQuerySubType.LoginCVSS, new Query(CVSSLoginColumns + " and P.billing_email = @2 and P.mobile_password = @3 limit 1"));
            m_ListGetSubQuery.Add(GetQuerySubType.LoginCVSS_B2C, new Query(CVSSLoginColumns + " and (ifnull(P.billing_phone, '') = @2 or ifnull(P.shipping_phone, '') = @2) limit 1"));

            // The parties to connect (@2: their quoted ids) with what their invitation mail tells them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetCustomerInfoForCVSS_Connect, new Query(
                "select P.id, P.name, P.billing_email, P.contact_person, P.mobile_password as mobile_access_password, C.company_name, C.code as company_code " +
                " from mst_party P inner join enterprise.ent_company C on C.id = P.company_id " +
                " where P.enterprise_id = @0 and P.company_id = @1 and P.id in (@2)"));

            // The party's postings: an opening row, then each posting of the period (@4: the portal's kind); the
            // report runs the balance down Net.
            m_ListGetSubQuery.Add(GetQuerySubType.CVSS_Ledger, new Query(
                "select @1 as PartyID, null as vid, 0 as vtype, '' as vno, @2 as vdate, 'Opening Balance' as remark, " +
                " greatest(ifnull(sum(" + Signed("TM") + "), 0), 0) as debit, greatest(-ifnull(sum(" + Signed("TM") + "), 0), 0) as credit, " +
                " ifnull(sum(" + Signed("TM") + "), 0) as Net, cast(0 as decimal(20,6)) as Balance " +
                " from et_transaction_master TM where TM.company_id = @0 and TM.party_id = @1 and TM.vdate < @2" + NotCancelled("TM") +
                " union all " +
                "select * from (select TM.party_id as PartyID, TM.vid, TM.vtype, TM.vno, TM.vdate, TM.remark, " + DebitOf("TM") + " as debit, " + CreditOf("TM") + " as credit, " +
                Signed("TM") + " as Net, cast(0 as decimal(20,6)) as Balance " +
                " from et_transaction_master TM where TM.company_id = @0 and TM.party_id = @1 and " + InPeriod("TM") + NotCancelled("TM") +
                " order by TM.vdate, TM.vno) x"));

            // The party's bills of the kinds @4 (quoted list) and its opening bills (vno Opening) still open, with what is paid of each.
            m_ListGetSubQuery.Add(GetQuerySubType.CVSS_BillOutstanding, new Query(
                "select x.* from (select b.bill_id, max(b.bill_no) as bill_no, max(b.bill_date) as bill_date, max(case when b.vid = b.bill_id or b.vno = 'Opening' then b.due_date end) as due_date, " +
                " abs(sum(case when b.vid = b.bill_id or b.vno = 'Opening' then (case when b.debit_credit = 0 then b.amount else -b.amount end) else 0 end)) as bill_amount, " +
                " abs(sum(case when b.debit_credit = 0 then b.amount else -b.amount end)) as outstanding_amount " +
                " from et_bill_outstanding b where b.company_id = @0 and b.party_id = @1" + NotCancelled("b", "et_bill_outstanding") + " and date(b.vdate) <= date(@3) " +
                " and b.bill_id in (select o.bill_id from et_bill_outstanding o where o.company_id = @0 and (o.vid = o.bill_id and o.vtype in (@4) or o.vno = 'Opening')) " +
                " group by b.bill_id having round(sum(case when b.debit_credit = 0 then b.amount else -b.amount end), 2) <> 0) x order by x.bill_date, x.bill_no"));

            // The party's documents of the kinds @4 (quoted list) in the period, one row each.
            m_ListGetSubQuery.Add(GetQuerySubType.CVSS_InvoiceList, new Query(
                "select TM.vid, TM.vtype, '' as voucher_name, max(TM.vno) as vno, max(TM.vdate) as vdate, sum(" + DebitOf("TM") + ") as debit, sum(" + CreditOf("TM") + ") as credit " +
                " from et_transaction_master TM where TM.company_id = @0 and TM.party_id = @1 and " + InPeriod("TM") + " and TM.vtype in (@4)" + NotCancelled("TM") +
                " group by TM.vid, TM.vtype order by vdate, vno"));

            // The party's orders of kind @4 in the period with each line's quantity still to be supplied.
            m_ListGetSubQuery.Add(GetQuerySubType.CVSS_PendingOrder, new Query(
                "select * from (select O.id as vid, O.vno, O.vdate, D.id as detail_id, D.item_id, I.name as item_name, D.qty, D.rate, " +
                " D.qty - ifnull((select sum(l.qty) from tr_linkage l where l.company_id = O.company_id and l.parent_detail_id = D.id), 0) as pending_qty " +
                " from tr_order O inner join tr_order_detail D on D.vid = O.id left outer join mst_item I on I.id = D.item_id " +
                " where O.company_id = @0 and O.party_id = @1 and O.vtype = @4 and " + InPeriod("O") +
                " and ifnull(O.document_status, 0) not in (" + (int)AbDocumentStatus.Cancelled + ", " + (int)AbDocumentStatus.Close + ")) x " +
                " where x.pending_qty > 0 order by x.vdate, x.vno"));
        }

        static void PopulateSetCVSS()
        {
            // Parties (@2: their quoted ids) given portal access; one without a password gets the one the invitation mail names.
            m_ListSetSubQuery.Add(SetQuerySubType.UpdatePartyForConnectToCVSS, new Query(
                "update mst_party set allow_mobile_access = 1, mobile_password = ifnull(nullif(mobile_password, ''), '123456') " +
                " where enterprise_id = @0 and company_id = @1 and id in (@2)"));
        }
    }
}
