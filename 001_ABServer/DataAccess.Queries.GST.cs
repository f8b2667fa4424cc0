using System;
using System.Linq;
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

            // The invoices of a period (@4..@5) of one GSTIN (@6, every one when empty) in one section of
            // the portal's return (@3): of GSTR-1 (GSPGSTR1InvoiceType) for sales, of GSTR-2
            // (GSPGSTR2InvoiceType) for purchases (@2 the document kind asked). Registered: a GSTIN
            // on the document or the party (supplies to SEZ units among them); large B2C: an
            // inter-state invoice over the limit.
            string reg = " ifnull(nullif(H.party_gst_no, ''), ifnull(P.party_gst_no, '')) <> '' ", notes = " H.vtype in (" + ReturnsAndNotes + ") ";
            string exports = string.Join(", ", new[] { AbSalesGSTType.Export, AbSalesGSTType.GST_EXPORT_WithIGST, AbSalesGSTType.ExportWithOutPayment }.Select(v => (int)v));
            string imports = string.Join(", ", new[] { AbPurchaseGSTType.IMPORT, AbPurchaseGSTType.IMPORTEXPENSES, AbPurchaseGSTType.IMPORTOWNGOODS, AbPurchaseGSTType.Import_SEZ }.Select(v => (int)v));
            string b2cl = " not " + reg + " and ifnull(POS.id, LOC.state_id) <> LOC.state_id and H.bill_amount > case when H.vdate >= '2024-08-01' then 100000 else 250000 end ";
            m_ListGetSubQuery.Add(GetQuerySubType.GetGSTInterationInvoiceList, new Query(
                "select H.id as voucher_id, H.vtype, H.vno, H.vdate, H.party_id, P.name as party_name, ifnull(nullif(H.party_gst_no, ''), ifnull(P.party_gst_no, '')) as gst_no, " +
                " concat(lpad(ifnull(POS.code_no, ''), 2, '0'), '-', ifnull(POS.name, '')) as place_of_supply, H.gst_type, H.bill_amount as invoice_value, sum(D.taxable) as taxable, " +
                " sum(D.igst_tax_amount) as igst, sum(D.cgst_tax_amount) as cgst, sum(D.sgst_tax_amount) as sgst, sum(D.cess_amount) as cess " +
                " from tr_invoice H inner join tr_invoice_detail D on D.vid = H.id left outer join mst_party P on P.id = H.party_id left outer join mst_location LOC on LOC.id = H.branch_id " +
                " left outer join mst_state POS on POS.id = ifnull(H.place_of_supply_id, P.billing_state_id) " +
                " where H.enterprise_id = @0 and H.company_id = @1 and H.vdate >= @4 and H.vdate < date_add(@5, interval 1 day) and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and (@6 = '' or " + FABReportService.LocationGstin + " = @6) and case when @2 in (" + PurchaseSide + ") then H.vtype in (" + PurchaseSide + ") and case @3 " +
                "  when " + (int)GSPGSTR2InvoiceType.B2B + " then " + reg + " and not " + notes + " and H.gst_type not in (" + imports + ", " + (int)AbPurchaseGSTType.Import_Service + ") " +
                "  when " + (int)GSPGSTR2InvoiceType.B2BUR + " then not " + reg + " and not " + notes + " and H.gst_type not in (" + imports + ", " + (int)AbPurchaseGSTType.Import_Service + ") " +
                "  when " + (int)GSPGSTR2InvoiceType.CDNR + " then " + reg + " and " + notes + " when " + (int)GSPGSTR2InvoiceType.CDNUR + " then not " + reg + " and " + notes +
                "  when " + (int)GSPGSTR2InvoiceType.IMPG + " then H.gst_type in (" + imports + ") when " + (int)GSPGSTR2InvoiceType.IMPS + " then H.gst_type = " + (int)AbPurchaseGSTType.Import_Service +
                "  else 0 end else H.vtype in (" + Supplies + ") and case @3 " +
                "  when " + (int)GSPGSTR1InvoiceType.B2B + " then " + reg + " and not " + notes + " and H.gst_type not in (" + exports + ") " +
                "  when " + (int)GSPGSTR1InvoiceType.B2CL + " then " + b2cl + " and not " + notes + " and H.gst_type not in (" + exports + ") " +
                "  when " + (int)GSPGSTR1InvoiceType.B2CS + " then not " + reg + " and not (" + b2cl + ") and not " + notes + " and H.gst_type not in (" + exports + ") " +
                "  when " + (int)GSPGSTR1InvoiceType.CDNR + " then " + reg + " and " + notes + " when " + (int)GSPGSTR1InvoiceType.CDNUR + " then not " + reg + " and " + notes +
                "  when " + (int)GSPGSTR1InvoiceType.EXP + " then H.gst_type in (" + exports + ") and not " + notes + " else 0 end end " +
                " group by H.id order by H.vdate, H.vno"));

            #region TDS dashboards
            // Month by month over the year (@2..@3): purchases booked to the purchase ledger (@4)
            // and the tax deducted at source with what it was deducted on.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTDSDashboard_Summary, new Query(
                "select m.month_start, date_format(m.month_start, '%b-%Y') as month_name, " +
                " (select ifnull(sum(case when t.debit_credit = " + (int)AbDebitCredit.Debit + " then t.amount else -t.amount end), 0) from et_transaction_master t " +
                "  where t.enterprise_id = @0 and t.company_id = @1 and t.gl_id = @4" + NotCancelled("t") +
                "  and t.vdate >= m.month_start and t.vdate < date_add(m.month_start, interval 1 month)) as purchase_amount, " +
                " (select ifnull(sum(d.gross_amount), 0) from et_tds d where d.enterprise_id = @0 and d.company_id = @1" + NotCancelled("d") +
                "  and d.vdate >= m.month_start and d.vdate < date_add(m.month_start, interval 1 month)) as tds_gross_amount, " +
                " (select ifnull(sum(d.tds_amount), 0) from et_tds d where d.enterprise_id = @0 and d.company_id = @1" + NotCancelled("d") +
                "  and d.vdate >= m.month_start and d.vdate < date_add(m.month_start, interval 1 month)) as tds_amount " +
                " from (with recursive mm (month_start) as (select date_format(@2, '%Y-%m-01') union all select date_add(month_start, interval 1 month) from mm " +
                "  where date_add(month_start, interval 1 month) <= @3) select cast(month_start as date) as month_start from mm) m order by m.month_start"));

            // Vendors bought from in the period (@2..@3) with their TDS section (its name and rate
            // the caller adds), what they were credited for and the tax deducted from them.
            m_ListGetSubQuery.Add(GetQuerySubType.GetTDSDashboard_IntelliVendor, new Query(
                "select p.id as party_id, p.name as party_name, p.code as party_code, p.pan, p.tds_applicable, p.tds_section_id, x.credit_amount, " +
                " (select ifnull(sum(d.tds_amount), 0) from et_tds d where d.company_id = @1 and d.deductee_party_id = p.id" + NotCancelled("d") +
                "  and date(d.vdate) between date(@2) and date(@3)) as tds_amount " +
                " from (select t.party_id, sum(case when t.debit_credit = " + (int)AbDebitCredit.Credit + " then t.amount else 0 end) as credit_amount " +
                "  from et_transaction_master t where t.enterprise_id = @0 and t.company_id = @1" + NotCancelled("t") +
                "  and date(t.vdate) between date(@2) and date(@3) and t.party_id is not null group by t.party_id) x " +
                " inner join mst_party p on p.id = x.party_id where p.master_type = " + (int)AbMenuMaster.Vendor + " order by x.credit_amount desc"));

            // The vendors of every company of an enterprise.
            m_ListGetSubQuery.Add(GetQuerySubType.GetVendorForEnterprise, new Query(
                "select p.id, p.company_id, p.name, p.code, p.pan, p.party_gst_no as gst_no, p.billing_email as email, p.billing_phone as phone, p.tds_applicable, p.tds_section_id " +
                " from mst_party p where p.enterprise_id = @0 and p.master_type = " + (int)AbMenuMaster.Vendor + " and p.inactive = 0 order by p.name"));
            #endregion

            #region GSTR-9
            // The annual return (gstr9_report): its shaping builds every row, so the report's own
            // statement gives the columns only. Each section sums the lines of the year's documents
            // (Gstr9Lines, @4 the GSTIN's locations) as its remark describes: taxable value and the
            // central, state, integrated tax and cess, notes reducing what they amend.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR9, new Query(
                "select cast('' as char(20)) as seq, cast('' as char(200)) as title, cast('' as char(300)) as data1, cast('' as char(50)) as data2, cast('' as char(50)) as data3, " +
                " cast('' as char(50)) as data4, cast('' as char(50)) as data5, cast('' as char(50)) as data6, cast('' as char(50)) as data7, cast('' as char(1000)) as Remark, " +
                " 0 as RowType, 0 as ZoomType, cast('' as char(200)) as voucher_id from dual where 1 = 0"));
            string sales_taxed = " X.doc = 'S' and X.rcm = 0 and X.tax_code not in ('NA', 'Ex', 'NonGST') ";
            string non_export = " and X.gst_type not in (" + Gstr9Exports + ", " + Gstr9Bonded + ", " + Gstr9Sez + ") ";
            string notes_taxed = " X.reg = 1 and X.rcm = 0 and X.tax_code not in ('NA', 'Ex', 'NonGST') and X.gst_type not in (" + Gstr9Bonded + ", " + (int)AbSalesGSTType.SEZUnit + ") ";
            string notes_untaxed = " (X.rcm = 1 or X.tax_code in ('NA', 'Ex', 'NonGST') or X.gst_type in (" + Gstr9Exports + ", " + Gstr9Bonded + ")) ";
            string rcm = " (X.rcm = 1 or X.gst_type in (" + (int)AbPurchaseGSTType.RCMEXPENSES + ", " + (int)AbPurchaseGSTType.REVERSE_CHARGE_VIA_ISD + ", " +
                (int)AbPurchaseGSTType.Reverse_charge_URD + ", " + (int)AbPurchaseGSTType.Reverse_charge_registered + ")) ";
            string imported = " X.gst_type in (" + (int)AbPurchaseGSTType.IMPORT + ", " + (int)AbPurchaseGSTType.IMPORTEXPENSES + ", " + (int)AbPurchaseGSTType.IMPORTOWNGOODS + ", " +
                (int)AbPurchaseGSTType.Import_SEZ + ") ";
            string inward_taxed = " X.side = 'I' and not " + rcm + " and not " + imported + " and X.gst_type <> " + (int)AbPurchaseGSTType.Import_Service + " ";
            string asset = " X.item_type = " + (int)AbItemType.Asset + " ", service = " X.item_type in (" + (int)AbItemType.Service + ", " + (int)AbItemType.SERVICES + ") ";
            string goods = " X.item_type not in (" + (int)AbItemType.Asset + ", " + (int)AbItemType.Service + ", " + (int)AbItemType.SERVICES + ") ";
            Action<GetQuerySubType, string> nine = (q, condition) => m_ListGetSubQuery.Add(q, new Query(
                "select ifnull(round(sum(X.taxable), 2), 0) as taxable, ifnull(round(sum(X.cgst), 2), 0) as cgst, ifnull(round(sum(X.sgst), 2), 0) as sgst, " +
                " ifnull(round(sum(X.igst), 2), 0) as igst, ifnull(round(sum(X.cess), 2), 0) as cess from " + Gstr9Lines() + " where " + condition));
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_4A, sales_taxed + " and X.reg = 0 " + non_export);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_4B, sales_taxed + " and X.reg = 1 " + non_export);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_4C, sales_taxed + " and X.gst_type in (" + Gstr9Exports + ") ");
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_4D, sales_taxed + " and X.gst_type = " + (int)AbSalesGSTType.GST_SEZ_WithIGST);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_4G, " X.side = 'I' and " + rcm);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_4I, " X.doc = 'SCN' and " + notes_taxed);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_4J, " X.doc = 'SDN' and " + notes_taxed);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_5A, " X.doc = 'S' and X.rcm = 0 and X.gst_type in (" + Gstr9Bonded + ") ");
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_5B, " X.doc = 'S' and X.rcm = 0 and X.gst_type = " + (int)AbSalesGSTType.SEZUnit);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_5C, " X.doc = 'S' and X.rcm = 1 and X.tax_code not in ('NA', 'Ex', 'NonGST') ");
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_5D, " X.doc = 'S' and X.tax_code = 'Ex' ");
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_5E, " X.doc = 'S' and X.tax_code = 'NA' ");
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_5F, " X.doc = 'S' and X.tax_code = 'NonGST' ");
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_5H, " X.doc = 'SCN' and " + notes_untaxed);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_5I, " X.doc = 'SDN' and " + notes_untaxed);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_6B_Input, inward_taxed + " and " + goods);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_6B_Capital, inward_taxed + " and " + asset);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_6B_Service, " X.side = 'I' and " + service + " and (" + inward_taxed + " or X.gst_type = " + (int)AbPurchaseGSTType.Import_SEZ + ") ");
            foreach (var rc in new[] { new { reg = "0", i = GetQuerySubType.Rpt_GSTR9_InputOutput_6C_Input, c = GetQuerySubType.Rpt_GSTR9_InputOutput_6C_Capital, s = GetQuerySubType.Rpt_GSTR9_InputOutput_6C_Service },
                new { reg = "1", i = GetQuerySubType.Rpt_GSTR9_InputOutput_6D_Input, c = GetQuerySubType.Rpt_GSTR9_InputOutput_6D_Capital, s = GetQuerySubType.Rpt_GSTR9_InputOutput_6D_Service } })
            {
                nine(rc.i, " X.side = 'I' and X.reg = " + rc.reg + " and " + rcm + " and " + goods);
                nine(rc.c, " X.side = 'I' and X.reg = " + rc.reg + " and " + rcm + " and " + asset);
                nine(rc.s, " X.side = 'I' and X.reg = " + rc.reg + " and " + service + " and (" + rcm + " or X.gst_type = " + (int)AbPurchaseGSTType.Import_SEZ + ") ");
            }
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_6E_Input, " X.side = 'I' and " + imported + " and " + goods);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_6E_Capital, " X.side = 'I' and " + imported + " and " + asset);
            nine(GetQuerySubType.Rpt_GSTR9_InputOutput_6F, " X.side = 'I' and X.gst_type = " + (int)AbPurchaseGSTType.Import_Service);
            // 7: the credit reversed in the year (GST ITC reversals) under each reason.
            foreach (var r in new[] { new { q = GetQuerySubType.Rpt_GSTR9_InputOutput_7A, reason = ABGSTITCReversalReason.P7A }, new { q = GetQuerySubType.Rpt_GSTR9_InputOutput_7B, reason = ABGSTITCReversalReason.P7B },
                new { q = GetQuerySubType.Rpt_GSTR9_InputOutput_7C, reason = ABGSTITCReversalReason.P7C }, new { q = GetQuerySubType.Rpt_GSTR9_InputOutput_7D, reason = ABGSTITCReversalReason.P7D },
                new { q = GetQuerySubType.Rpt_GSTR9_InputOutput_7H, reason = ABGSTITCReversalReason.P7H } })
            {
                m_ListGetSubQuery.Add(r.q, new Query(
                    "select 0 as taxable, ifnull(round(sum(R.input_cgst), 2), 0) as cgst, ifnull(round(sum(R.input_sgst), 2), 0) as sgst, ifnull(round(sum(R.input_igst), 2), 0) as igst, " +
                    " ifnull(round(sum(R.input_cess), 2), 0) as cess from tr_gst_itc_reverse R left outer join mst_location mst_location on mst_location.id = R.branch_id " +
                    " where R.enterprise_id = @0 and R.company_id = @1 and " + InPeriod("R") + " and ifnull(R.cancel_flag, 0) = 0 and ifnull(R.document_status, 0) <> " +
                    (int)AbDocumentStatus.Cancelled + " and R.reversal_reason = " + (int)r.reason + " @4"));
            }
            // 9: the tax of each head and how it was paid, as GSTR-3B's 6.1 sets it off over the year.
            m_ListGetSubQuery.Add(GetQuerySubType.Rpt_GSTR9_InputOutput_9, new Query(
                "select Z.*, Z.paid_in_cash + Z.itc_integrated_tax + Z.itc_central_tax + Z.itc_state_tax + Z.itc_cess as tax_payable from (" +
                m_ListGetSubQuery[GetQuerySubType.Rpt_GSTR3B_3].MYSqlQuery.Replace(" left outer join mst_location LOC on LOC.id = H.branch_id ",
                    " left outer join mst_location LOC on LOC.id = H.branch_id left outer join mst_location mst_location on mst_location.id = H.branch_id ") + ") Z"));
            #endregion
        }

        // Exports on payment of tax, exports under bond and supplies to SEZ units without tax.
        static readonly string Gstr9Exports = (int)AbSalesGSTType.Export + ", " + (int)AbSalesGSTType.GST_EXPORT_WithIGST;
        static readonly string Gstr9Bonded = ((int)AbSalesGSTType.ExportWithOutPayment).ToString();
        static readonly string Gstr9Sez = (int)AbSalesGSTType.GST_SEZ_WithIGST + ", " + (int)AbSalesGSTType.SEZUnit;

        /// <summary>
        /// The lines of the year's documents for GSTR-9 (X), the supplies and the purchase side (no
        /// stock document): side O or I; doc S a sale, SCN its return or credit note, SDN its debit
        /// note, P a purchase or its note; reg whether the party is registered (a GSTIN on the
        /// document or the party); the document's GST type and
        /// reverse charge, the tax code's short code and the item's type; amounts signed so that
        /// notes reduce what they amend. @4 narrows the locations (mst_location).
        /// </summary>
        static string Gstr9Lines()
        {
            return " (select case when H.vtype in (" + PurchaseSide + ") then 'I' else 'O' end as side, " +
                " case when H.vtype in (" + PurchaseSide + ") then 'P' when H.vtype in (" + DebitNotes + ") then 'SDN' when H.vtype in (" + ReturnsAndNotes + ") then 'SCN' else 'S' end as doc, " +
                " case when ifnull(nullif(H.party_gst_no, ''), ifnull(P.party_gst_no, '')) = '' then 0 else 1 end as reg, ifnull(H.gst_type, 0) as gst_type, ifnull(H.rcm_applicable, 0) as rcm, " +
                " ifnull(TX.code, '') as tax_code, ifnull(I.type, 0) as item_type, " +
                " S.sign * D.taxable as taxable, S.sign * D.cgst_tax_amount as cgst, S.sign * D.sgst_tax_amount as sgst, S.sign * D.igst_tax_amount as igst, S.sign * D.cess_amount as cess " +
                " from tr_invoice H inner join (select 1 as sign union all select -1) S on S.sign = case when H.vtype in (" + ReturnsAndNotes + ") and (H.vtype in (" + PurchaseSide + ") or H.vtype not in (" + DebitNotes + ")) then -1 else 1 end " +
                " inner join tr_invoice_detail D on D.vid = H.id left outer join mst_party P on P.id = H.party_id left outer join mst_item I on I.id = D.item_id " +
                " left outer join mst_tax_code TX on TX.id = D.tax_id left outer join mst_location mst_location on mst_location.id = H.branch_id " +
                " where H.enterprise_id = @0 and H.company_id = @1 and " + InPeriod("H") + " and ifnull(H.document_status, 0) <> " + (int)AbDocumentStatus.Cancelled +
                " and (H.vtype in (" + PurchaseSide + ") or H.vtype in (" + Supplies + ")) @4) X ";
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
