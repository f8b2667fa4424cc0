using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// GST and TDS: whether a supply crosses states (the states and countries of the company,
    /// branch and party), a party's GSTIN switched off and on, returns filed from here and the
    /// figures of a month's return, the suppliers' invoices of GSTR-2A and GSTR-2B, and the TDS
    /// dashboards (purchases against tax deducted, vendors whose purchases call for TDS).
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetGST()
        {
            // One row whatever is found: the company's, the branch's (@2) and the party's (@3, a
            // ledger party or a POS customer) country and state. A POS customer with no address
            // is taken to be at the branch. A company registered with a state name only is in
            // the state of that name.
            m_ListGetSubQuery.Add(GetQuerySubType.GetGSTMode, new Query(
                "select c.country as company_country, coalesce(nullif(c.state, ''), cs.id) as company_state, l.country as location_country, coalesce(l.state_id, l.state) as location_state, " +
                " p.billing_country as party_country, p.billing_state_id as party_state, " +
                " coalesce(nullif(pc.country, ''), l.country, c.country) as pos_party_country, coalesce(pc.state_id, l.state_id, l.state, nullif(c.state, ''), cs.id) as pos_party_state " +
                " from (select @0 as enterprise_id, @1 as company_id) x left outer join ent_company c on c.id = x.company_id " +
                " left outer join mst_state cs on cs.id = (select s.id from mst_state s where s.company_id = c.id and s.name = c.state_name limit 1) " +
                " left outer join mst_location l on l.id = @2 left outer join mst_party p on p.id = @3 left outer join mst_pos_customer pc on pc.id = @3"));

            #region TDS dashboards
            // Month by month over the year (@2..@3): purchases booked to the purchase ledger (@4)
            // and the tax deducted at source with what it was deducted on.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTDSDashboard_Summary, new Query(
                "select m.month_start, date_format(m.month_start, '%b-%Y') as month_name, " +
                " (select ifnull(sum(case when t.debit_credit = " + (int)AbDebitCredit.Debit + " then t.amount else -t.amount end), 0) from et_transaction_master t " +
                "  where t.enterprise_id = @0 and t.company_id = @1 and t.gl_id = @4 and ifnull(t.cancel_flag, 0) = 0 " +
                "  and t.vdate >= m.month_start and t.vdate < date_add(m.month_start, interval 1 month)) as purchase_amount, " +
                " (select ifnull(sum(d.gross_amount), 0) from et_tds d where d.enterprise_id = @0 and d.company_id = @1 and ifnull(d.cancel_flag, 0) = 0 " +
                "  and d.vdate >= m.month_start and d.vdate < date_add(m.month_start, interval 1 month)) as tds_gross_amount, " +
                " (select ifnull(sum(d.tds_amount), 0) from et_tds d where d.enterprise_id = @0 and d.company_id = @1 and ifnull(d.cancel_flag, 0) = 0 " +
                "  and d.vdate >= m.month_start and d.vdate < date_add(m.month_start, interval 1 month)) as tds_amount " +
                " from (with recursive mm (month_start) as (select date_format(@2, '%Y-%m-01') union all select date_add(month_start, interval 1 month) from mm " +
                "  where date_add(month_start, interval 1 month) <= @3) select cast(month_start as date) as month_start from mm) m order by m.month_start"));

            // Vendors bought from in the period (@2..@3) with their TDS section (its name and rate
            // the caller adds), what they were credited for and the tax deducted from them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTDSDashboard_IntelliVendor, new Query(
                "select p.id as party_id, p.name as party_name, p.code as party_code, p.pan, p.tds_applicable, p.tds_section_id, x.credit_amount, " +
                " (select ifnull(sum(d.tds_amount), 0) from et_tds d where d.company_id = @1 and d.deductee_party_id = p.id and ifnull(d.cancel_flag, 0) = 0 " +
                "  and date(d.vdate) between date(@2) and date(@3)) as tds_amount " +
                " from (select t.party_id, sum(case when t.debit_credit = " + (int)AbDebitCredit.Credit + " then t.amount else 0 end) as credit_amount " +
                "  from et_transaction_master t where t.enterprise_id = @0 and t.company_id = @1 and ifnull(t.cancel_flag, 0) = 0 " +
                "  and date(t.vdate) between date(@2) and date(@3) and t.party_id is not null group by t.party_id) x " +
                " inner join mst_party p on p.id = x.party_id where p.master_type = " + (int)AbMenuMaster.Vendor + " order by x.credit_amount desc"));

            // The vendors of every company of an enterprise.
            m_ListGetSubQuery.Add(GetQuerySubType.GetVendorForEnterprise, new Query(
                "select p.id, p.company_id, p.name, p.code, p.pan, p.party_gst_no as gst_no, p.billing_email as email, p.billing_phone as phone, p.tds_applicable, p.tds_section_id " +
                " from mst_party p where p.enterprise_id = @0 and p.master_type = " + (int)AbMenuMaster.Vendor + " and p.inactive = 0 order by p.name"));
            #endregion
        }

        static void PopulateSetGST()
        {
            // A party's GSTIN switched off (1) or on (0).
            m_ListSetSubQuery.Add(SetQuerySubType.MakeGSTNActiveInActive, new Query(
                "update mst_party set inactive_gstn = @1, updated_at = now(), sync_state = 0 where id = @0"));

            // A return prepared for filing (a later one for the same period only touches updated_at).
            m_ListSetSubQuery.Add(SetQuerySubType.SaveGSTRFiling, new Query(InsertText("gstr_filing",
                "id, updated_at, enterprise_id, company_id, filing_type, from_date, to_date, gstn")));

            // The figures of a GSTIN's return of a month (@3 year, @4 month), replaced.
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteGSTReturnFileFigure, new Query(
                "delete from gstr_return_file_figure where enterprise_id = @0 and company_id = @1 and gstn = @2 and ret_year = @3 and ret_month = @4"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveGSTReturnFileFigure, new Query(InsertText("gstr_return_file_figure",
                "id, updated_at, enterprise_id, company_id, gstn, ret_month, ret_year, output_taxable_register, output_taxable_zero_rate, output_taxable_nil, " +
                "output_igst, output_cgst, output_sgst, output_cess, input_import_goods_taxable, input_import_goods_igst, input_import_service_taxable, " +
                "input_import_service_igst, input_rev_taxable, input_rev_igst, input_rev_cgst, input_rev_sgst, input_rev_cess, other_input_taxable, other_input_igst, " +
                "other_input_cgst, other_input_sgst, other_input_cess, taxable_totals, tax_amount_totals, input_taxable_totals, input_tax_amount_totals, cess_totals, " +
                "gst_edit_cess_total")));

            // The suppliers' invoices of a GSTIN's GSTR-2A / 2B of a month (@3 month, @4 year),
            // replaced on each download.
            const string GSTR2Columns = "id, updated_at, enterprise_id, company_id, gstin, upload_month, upload_year, ctin, csamt, samt, rt, txval, camt, iamt, val, " +
                "inv_typ, pos, idt, rchrg, inum";
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteTaxproGSTR2A, new Query(
                "delete from taxpro_gstr2a where enterprise_id = @0 and company_id = @1 and gstin = @2 and upload_month = @3 and upload_year = @4"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTaxproGSTR2A, new Query(InsertText("taxpro_gstr2a", GSTR2Columns + ", chksum")));
            m_ListSetSubQuery.Add(SetQuerySubType.DeleteTaxproGSTR2B, new Query(
                "delete from taxpro_gstr2b where enterprise_id = @0 and company_id = @1 and gstin = @2 and upload_month = @3 and upload_year = @4"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveTaxproGSTR2B, new Query(InsertText("taxpro_gstr2b", GSTR2Columns + ", itcavl")));
        }
    }
}
