namespace ABServer
{
    /// <summary>
    /// Bills outstanding: what is left of each bill of a party (et_bill_outstanding: the bill's
    /// own entry, the entries settling it, and a cancellation's turned-round entries, debit 0);
    /// the budget a posting is held to.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetOutstanding()
        {
            // The open bills of a party (@2) in a currency (@3, '' any) up to a date (@4), leaving
            // out what the voucher being entered (@5) settles, of a location (@6, none: all), as a
            // payment's bill lines read them; debit_credit the side left open.
            const string Signed = "(case when b.debit_credit = 0 then {0} else -{0} end)";
            // The bill's own row: the document's (vid is the bill) or, for a bill the books opened
            // with, the opening's (SaveOpeningBillsOutstanding: vid the party's openings, vno Opening).
            const string OwnRow = "(b.vid = b.bill_id or b.vno = 'Opening')";
            m_ListGetSubQuery.Add(GetQuerySubType.GetBillOutstanding, new Query(
                "select x.*, (case when x.balance_lc < 0 then 1 else 0 end) as debit_credit, abs(x.balance_lc) as outstanding_amount_lc, abs(x.balance_fc) as outstanding_amount_fc " +
                " from (select b.bill_id, max(b.bill_no) as bill_no, max(b.bill_date) as bill_date, max(case when " + OwnRow + " then b.due_date end) as due_date, " +
                " b.location_id as bill_location_id, (select l.name from mst_location l where l.id = b.location_id) as location_name, b.party_id, b.sub_party_id, " +
                " (select p.name from mst_party p where p.id = b.sub_party_id) as sub_party_name, max(b.salesman_id) as salesman_id, max(b.cur_code) as cur_code, " +
                " max(case when " + OwnRow + " then b.conv_rate end) as conv_rate, max(case when " + OwnRow + " then b.vtype end) as vtype, " +
                " max(case when " + OwnRow + " then 1 else 0 end) as is_bill, " +
                " abs(sum(case when " + OwnRow + " then " + string.Format(Signed, "b.amount") + " else 0 end)) as bill_amount_lc, " +
                " abs(sum(case when " + OwnRow + " then " + string.Format(Signed, "b.cur_amount") + " else 0 end)) as bill_amount_fc, " +
                " sum(" + string.Format(Signed, "b.amount") + ") as balance_lc, sum(" + string.Format(Signed, "b.cur_amount") + ") as balance_fc " +
                " from et_bill_outstanding b where b.enterprise_id = @0 and b.company_id = @1 and b.party_id = @2 and (ifnull(@3, '') = '' or ifnull(b.cur_code, '') in ('', @3)) " +
                " and date(b.vdate) <= date(@4) and (@5 is null or b.vid <> @5) and (@6 is null or b.location_id = @6) " +
                " group by b.bill_id, b.location_id, b.party_id, b.sub_party_id having round(sum(" + string.Format(Signed, "b.amount") + "), 2) <> 0) x " +
                " order by x.bill_date, x.bill_no"));

            // The budget of a ledger (@0, or of its group) for the period holding a date (@1), @2 the
            // caller's conditions (the location): what a document posting to it is held to.
            m_ListGetSubQuery.Add(GetQuerySubType.GetBudgetAtDisplay, new Query(
                "select ifnull(sum(amount), 0) as budget from con_budget_allocation where gl_id in (@0, (select l.under_ledger_group_id from mst_ledger l where l.id = @0)) " +
                " and date(@1) between date(from_date) and date(to_date) @2"));
        }
    }
}
